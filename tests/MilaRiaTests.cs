/*
 * Prints Crystal Reports templates through PrintManager and checks the result by reading the PDFs
 * that the PDF printer writes to the user's PDF folder. Templates are text written to temp files,
 * using {?Name} for parameters and {Table.Column} for fields. Printed snapshots the folder, runs
 * the print, waits for new files, orders them by the number in their name and extracts their text
 * with pdftotext. The database test rewrites the ObdaZo table through
 * DatabaseTests.ConnectionString.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using MilaRia;
using Xunit;

namespace Tests
{
    public class MilaRiaTests
    {
        /// <summary>
        /// Only files appearing here during a print call count as its output.
        /// </summary>
        private static readonly string Pdfs = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "PDF");

        private static string Template(string text)
        {
            // The temp file is left in place after the test.
            string file = Path.GetTempFileName();
            File.WriteAllText(file, text);
            return file;
        }

        /// <summary>The text of each PDF that the CUPS PDF printer writes while print runs, in job order.</summary>
        public static List<string> Printed(int expected, Action print)
        {
            // Created so that GetFiles has a folder to read before any job has been printed.
            Directory.CreateDirectory(Pdfs);
            var before = Directory.GetFiles(Pdfs);
            print();
            List<string> files = null;
            // Polls every 100 ms for up to 300 rounds (30 s) until the expected number of new
            // files exists; on timeout it goes on with what it found.
            for (int i = 0; i < 300 && (files = Directory.GetFiles(Pdfs).Except(before).ToList()).Count < expected; i++) Thread.Sleep(100);
            // The extra second lets the last file finish writing and lets unexpected extra jobs
            // show up in the count.
            Thread.Sleep(1000);
            // Ordering by the trailing number puts job-9.pdf before job-10.pdf, which string order
            // would reverse; a name without that number makes int.Parse throw.
            files = Directory.GetFiles(Pdfs).Except(before).OrderBy(f => int.Parse(System.Text.RegularExpressions.Regex.Match(f, @"(\d+)\.pdf$").Groups[1].Value)).ToList();
            return files.Select(f =>
            {
                var process = Process.Start(new ProcessStartInfo("pdftotext", "-layout \"" + f + "\" -") { UseShellExecute = false, RedirectStandardOutput = true });
                // Output is read to the end before WaitForExit so a full pipe can't stall the
                // process.
                string text = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                return text;
            }).ToList();
        }

        private static DataSet Items()
        {
            var table = new DataTable("Items");
            table.Columns.Add("Name");
            table.Rows.Add("Apple");
            table.Rows.Add("Pear");
            var data = new DataSet();
            data.Tables.Add(table);
            return data;
        }

        [Fact]
        public void PrintsACopyPerNumberWithItsName()
        {
            // With copies allowed, each copy is its own job with its number and copy name, and the
            // third copy still lists every item.
            var manager = new PrintManager { ReportFile = Template("Copy {?CopyNumber} {?CopyName}\nItem {Items.Name}\n"), DataSource = Items(), NumberOfCopies = 3, AllowMultipleCopies = true };
            var pdfs = Printed(3, manager.Print);
            Assert.Equal(3, pdfs.Count);
            Assert.Contains("Copy 1 Original", pdfs[0]);
            Assert.Contains("Copy 2 Duplicado", pdfs[1]);
            Assert.Contains("Copy 3 Triplicado", pdfs[2]);
            Assert.Contains("Item Pear", pdfs[2]);
            // Printing again on the same manager yields three jobs once more.
            Assert.Equal(3, Printed(3, manager.Print).Count);

            // Without AllowMultipleCopies one job prints with CopyNumber 0 and an empty CopyName,
            // hence the space before the period.
            manager = new PrintManager { ReportFile = Template("Copy {?CopyNumber} {?CopyName}.\nItem {Items.Name}\n"), DataSource = Items(), NumberOfCopies = 1, PaperOrientation = CrystalDecisions.Shared.PaperOrientation.Landscape };
            pdfs = Printed(1, manager.Print);
            Assert.Contains("Copy 0 .", pdfs.Single());
            Assert.Contains("Item Apple", pdfs.Single());
        }

        [Fact]
        public void MultipleCopiesOnATemplateWithoutCopyNamePrintOnce()
        {
            // A template lacking CopyName prints once with number 0 even with two copies allowed.
            var manager = new PrintManager { ReportFile = Template("Copy {?CopyNumber}\nItem {Items.Name}\n"), DataSource = Items(), NumberOfCopies = 2, AllowMultipleCopies = true };
            Assert.Contains("Copy 0", Printed(1, manager.Print).Single());
        }

        [Fact]
        public void PrintDatabaseLogonReadsTheRowsWithOrWithoutParameters()
        {
            var connection = new SqlConnectionStringBuilder(DatabaseTests.ConnectionString);
            using (var sql = new SqlConnection(connection.ConnectionString))
            {
                sql.Open();
                // Resets the table to a single known row so the report text is predictable.
                new SqlCommand("delete from ObdaZo; insert into ObdaZo(Info, KeyValue) values (7, 'seven')", sql).ExecuteNonQuery();
            }
            string report = Template("{?Title}\nKey {ObdaZo.Info} {ObdaZo.KeyValue}\n");
            Assert.Contains("Key 7 seven", Printed(1, () => new PrintManager { ReportFile = report }.PrintDatabaseLogon(connection.UserID, connection.Password, connection.DataSource, connection.InitialCatalog)).Single());
            // A parameter the template lacks, like Unknown, is expected not to stop the print.
            string pdf = Printed(1, () => new PrintManager { ReportFile = report }.PrintDatabaseLogon(connection.UserID, connection.Password, connection.DataSource, connection.InitialCatalog,
                new PrintManagerParameter("Title", "Keys"), new PrintManagerParameter("Unknown", 1))).Single();
            Assert.Contains("Keys", pdf);
            Assert.Contains("Key 7 seven", pdf);

            string shown = null;
            object document = null;
            var manager = new PrintManager { ReportFile = report };
            // The answer reads the viewer's text and report source before closing the preview.
            Ui.Answer(() => manager.PrintPreviewDatabaseLogon(connection.UserID, connection.Password, connection.DataSource, connection.InitialCatalog,
                new PrintManagerParameter("Title", "Preview")), form => { shown = ((PrintPreviewXtraForm)form).CrystalReportViewer.Text; document = ((PrintPreviewXtraForm)form).CrystalReportViewer.ReportSource; form.Close(); });
            Assert.Equal("Preview" + Environment.NewLine + "Key 7 seven", shown);
            // Disposing the manager is expected to unload the report the preview showed.
            manager.Dispose();
            Assert.False(((CrystalDecisions.CrystalReports.Engine.ReportDocument)document).IsLoaded);
        }

        [Fact]
        public void PreviewShowsTheData()
        {
            var form = new PrintPreviewXtraForm();
            form.Setup(Items(), Template("Items\n- {Items.Name}\n"));
            Assert.Equal("Items" + Environment.NewLine + "- Apple" + Environment.NewLine + "- Pear", form.CrystalReportViewer.Text);
            form.Dispose();
            // Disposing the form is expected to unload its report.
            Assert.False(((CrystalDecisions.CrystalReports.Engine.ReportDocument)form.CrystalReportViewer.ReportSource).IsLoaded);
        }

        [Fact]
        public void NamesTheDefaultPrinterAndRefusesWhatDoesNotExist()
        {
            var manager = new PrintManager();
            Assert.Equal("PDF", manager.GetDefaultPrinterName());
            manager.PrinterName = "PDF";
            Assert.ThrowsAny<Exception>(() => manager.PrinterName = "Nowhere");
            // A report path that doesn't exist is refused with this exact message.
            Assert.Equal("Report file must be specified.", Assert.Throws<Exception>(() => manager.ReportFile = "/nowhere/report.rpt").Message);
        }
    }
}
