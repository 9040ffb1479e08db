/*
 * Appends a plain-text report of an exception to a log file and shows an error message box, either
 * separately or together. BuildExceptionInfo formats the current local time and the exception's
 * type, message, source and stack trace. Publish appends that text to the file.
 * PublishAndShowErrorMessage writes the log before it shows the modal box, so the entry is already
 * on disk while the user reads the message.
 */
using System;
using System.IO;
using System.Text;
using System.Windows.Forms;

namespace BelbeRel
{
    public class ExceptionPublisher
    {
        private static string BuildExceptionInfo(Exception exception)
        {
            StringBuilder buffer = new StringBuilder();

            // Both the date and the time use the current culture's formats, so the entry reads
            // differently on machines with different regional settings.
            buffer.Append($"DateTime: {DateTime.Now.ToShortDateString()} {DateTime.Now.ToLongTimeString()}{Environment.NewLine}");
            buffer.Append($"Type: {exception.GetType().FullName}{Environment.NewLine}");
            buffer.Append($"Message: {exception.Message}{Environment.NewLine}");
            buffer.Append($"Source: {exception.Source}{Environment.NewLine}");
            // StackTrace is null for an exception that was never thrown, and then no trace line is
            // written. Only the outer exception is written; InnerException is not followed.
            if (exception.StackTrace != null)
                buffer.AppendFormat("{0}{1}", exception.StackTrace.Replace("\n", Environment.NewLine), Environment.NewLine);

            return buffer.ToString();
        }

        public static void Publish(string filePath, Exception exception)
        {
            // FileMode.Append creates the file if it is missing and positions at its end. A
            // missing directory throws DirectoryNotFoundException.
            using (FileStream fileStream = File.Open(filePath, FileMode.Append, FileAccess.Write))
            {
                // Disposing the writer flushes its buffer to the file.
                using (StreamWriter streamWriter = new StreamWriter(fileStream))
                {
                    streamWriter.Write(BuildExceptionInfo(exception));
                }
            }
        }

        public static void ShowErrorMessage(IWin32Window owner, string text, string caption)
        {
            MessageBox.Show(
                owner,
                text,
                caption,
                MessageBoxButtons.OK,
                MessageBoxIcon.Error,
                MessageBoxDefaultButton.Button1);
        }

        public static void PublishAndShowErrorMessage(IWin32Window owner, Exception e, string logFile, string product, string errorMessage)
        {
            Publish(logFile, e);
            // The product string becomes the box caption.
            ShowErrorMessage(owner, errorMessage, product);
        }
    }
}
