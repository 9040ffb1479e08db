/*
 * Checks three BelbeRel pieces. ExceptionPublisher must add one entry to a log file on each call.
 * PublishAndShowErrorMessage must write its entry before the message box appears and must caption
 * that box with the product. Result must keep its errors in order, duplicates included, until
 * Reset.
 */
using System;
using System.IO;
using System.Linq;
using BelbeRel;
using Xunit;

namespace Tests
{
    public class BelbeRelTests
    {
        [Fact]
        public void PublishAppendsAnEntryPerCall()
        {
            string log = Path.GetTempFileName();
            ExceptionPublisher.Publish(log, new InvalidOperationException("first"));
            ExceptionPublisher.Publish(log, new ArgumentException("second"));
            string text = File.ReadAllText(log);
            // Splitting on the entry label "DateTime: " and counting the pieces after the first
            // gives the number of entries. Two calls must give two, so the second call adds to the
            // file rather than overwriting it.
            Assert.Equal(2, text.Split(new[] { "DateTime: " }, StringSplitOptions.None).Length - 1);
            Assert.Contains("Type: System.InvalidOperationException", text);
            Assert.True(text.IndexOf("Message: first") < text.IndexOf("Message: second"));
        }

        [Fact]
        public void PublishAndShowErrorMessageLogsThenShowsTheBoxWithTheProductAsCaption()
        {
            string log = Path.GetTempFileName();
            bool loggedFirst = false;
            // The log is read while the box is still open, so loggedFirst can only be true if the
            // entry was written before the box showed. Closing the box lets the call return.
            var boxes = Ui.Answer(
                () => ExceptionPublisher.PublishAndShowErrorMessage(null, new Exception("boom"), log, "Takeaway", "Não foi possível."),
                box => { loggedFirst = File.ReadAllText(log).Contains("Message: boom"); box.Close(); });
            Assert.Equal("Takeaway", boxes.Single().Text);
            Assert.True(loggedFirst);
        }

        [Fact]
        public void ResultCollectsErrorsInOrderAndResetClearsThem()
        {
            var result = new Result();
            Assert.False(result.Failed);
            result.Add("A", "first");
            // The same reference and message added twice are both kept, as the expected sequence
            // A, A, B shows.
            result.Add("A", "first");
            result.Add("B", "second");
            Assert.True(result.Failed);
            Assert.Equal(new[] { "A", "A", "B" }, result.Errors.Select(e => e.Reference));
            Assert.Equal("second", result.Errors[2].Message);
            result.Reset();
            Assert.False(result.Failed);
            Assert.Empty(result.Errors);
            // The two-argument constructor starts with one error already recorded.
            Assert.True(new Result("C", "third").Failed);
        }
    }
}
