/*
 * Exercises the grid, about-box and layout helpers against small in-memory grids, judging each
 * helper only by what the grid view, its columns or the resulting file, clipboard or printer
 * output report back. Each test builds its own view with Grid, so formats, footers and group
 * summaries set in one test don't carry into another. Calls that block on a window rely on Ui to
 * close it, and the print test reuses MilaRiaTests.Printed to read the PDF printer output.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using BelbeRel;
using DevExpress.XtraEditors;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Grid;
using EvnoNo;
using Xunit;

namespace Tests
{
    public class EvnoNoTests
    {
        /// <summary>
        /// Builds a two-row table with a string, decimal, int and double column, binds it to a new
        /// GridControl and returns its main view; the first row's values show visible separators
        /// and fractions when formatted, and the second row holds a negative amount for the
        /// red-paint check.
        /// </summary>
        public static GridView Grid()
        {
            var table = new DataTable();
            table.Columns.Add("Name", typeof(string));
            table.Columns.Add("Amount", typeof(decimal));
            table.Columns.Add("Quantity", typeof(int));
            table.Columns.Add("Rate", typeof(double));
            table.Rows.Add("Ana", 1234.5m, 12345, 0.125);
            table.Rows.Add("Rui", -20m, 3, 0.5);
            // The tests index the view's columns by the table's column names, which relies on the
            // view taking its columns from the bound table.
            return new GridControl { DataSource = table }.MainView;
        }

        [Fact]
        public void AboutBoxShowsProductSymbolAndVersion()
        {
            var about = new AboutXtraForm
            {
                Product = new AboutLabelControl("Takeaway", new Font("Tahoma", 14F), Color.Navy, new Point(128, 60)),
                ProductSymbol = new AboutLabelControl("T", new Font("Tahoma", 24F), Color.Orange, new Point(288, 30)),
                Version = "1.2.3"
            };
            // Labels are picked by their text, so each expected text must sit on exactly one label
            // for Single to pass.
            var labels = about.Controls.OfType<LabelControl>().ToList();
            var product = labels.Single(l => l.Text == "Takeaway");
            Assert.Equal(Color.Navy, product.ForeColor);
            Assert.Equal(14F, product.Font.Size);
            Assert.Equal(new Point(128, 60), product.Location);
            Assert.Equal(Color.Orange, labels.Single(l => l.Text == "T").ForeColor);
            Assert.Contains(labels, l => l.Text == "Versão 1.2.3");
            // ShowDialog blocks until Ui's timer closes the form, and exactly one visible form is
            // expected to have opened.
            Assert.Single(Ui.Answer(() => about.ShowDialog()));
        }

        [Fact]
        public void ColumnFormatsAndTotals()
        {
            GridView view = Grid();
            DevExpressHelper.SetColumnAsCurrency(view.Columns["Amount"]);
            DevExpressHelper.SetColumnAsInteger(view.Columns["Quantity"]);
            DevExpressHelper.SetColumnAsPercentage(view.Columns["Rate"]);
            // Expected texts use the same format strings under the current culture, so the checks
            // hold on any locale.
            Assert.Equal(1234.5m.ToString("c"), view.GetRowCellDisplayText(0, view.Columns["Amount"]));
            Assert.Equal(12345.ToString("n0"), view.GetRowCellDisplayText(0, view.Columns["Quantity"]));
            Assert.Equal(0.125.ToString("p2"), view.GetRowCellDisplayText(0, view.Columns["Rate"]));
            // Percentage columns total by average rather than sum, e.g. (0.125 + 0.5) / 2 = 0.3125
            // here instead of 0.625.
            Assert.Equal(DevExpress.Data.SummaryItemType.Average, view.Columns["Rate"].SummaryItem.SummaryType);
            Assert.Equal("{0:n0}", view.Columns["Quantity"].SummaryItem.DisplayFormat);

            // Switching Quantity to numeric gives cells two decimals but keeps the n0 footer
            // format set by SetColumnAsInteger.
            DevExpressHelper.SetColumnAsNumeric(view.Columns["Quantity"]);
            Assert.Equal(12345.ToString("n2"), view.GetRowCellDisplayText(0, view.Columns["Quantity"]));
            Assert.Equal("{0:n0}", view.Columns["Quantity"].SummaryItem.DisplayFormat);

            // ShowSummaries toggles the footer, so the first call shows it and the second hides
            // it.
            DevExpressHelper.ShowSummaries(view);
            Assert.True(view.OptionsView.ShowFooter);
            DevExpressHelper.ShowSummaries(view);
            Assert.False(view.OptionsView.ShowFooter);

            // Expected to show the footer again and add exactly one format condition, on Amount,
            // painting text red; row 1 holds the -20 amount.
            DevExpressHelper.SetColumnAsNumericAndPaint(view.Columns["Amount"]);
            Assert.True(view.OptionsView.ShowFooter);
            Assert.Equal((-20m).ToString("n2"), view.GetRowCellDisplayText(1, view.Columns["Amount"]));
            var condition = view.FormatConditions.Single();
            Assert.Same(view.Columns["Amount"], condition.Column);
            Assert.Equal(Color.Red, condition.Appearance.ForeColor);

            var calcEdit = new CalcEdit { EditValue = 10.5m };
            DevExpressHelper.SetAsCurrency(calcEdit);
            Assert.Equal(10.5m.ToString("c2"), calcEdit.Text);
            Assert.Equal("c2", calcEdit.Properties.EditMask);
        }

        [Fact]
        public void GroupTotalsPickTheListedOrTheNumericColumns()
        {
            GridView view = Grid();
            var amount = view.Columns["Amount"];
            var other = Grid().Columns["Rate"];
            DevExpressHelper.ShowGroupSummaryAsCurrency(view, new List<GridColumn> { amount, other });
            DevExpressHelper.ShowGroupSummaryAsNumeric(view, new List<GridColumn> { amount });
            DevExpressHelper.ShowGroupSummaryAsInteger(view, new List<GridColumn> { view.Columns["Quantity"] });
            DevExpressHelper.ShowGroupAverageAsPercentage(view, new List<GridColumn> { view.Columns["Rate"] });
            // Each group summary is identified by the footer column, format and aggregate, in the
            // order the calls added them; the other grid's Rate column gets no entry, and integer
            // totals use {0:0}.
            Assert.Equal(new[] { "Amount {0:c2} Sum", "Amount {0:n2} Sum", "Quantity {0:0} Sum", "Rate {0:p2} Average" },
                view.GroupSummary.Select(s => s.ShowInGroupColumnFooter.FieldName + " " + s.DisplayFormat + " " + s.SummaryType));

            // With no column list, the expected summaries cover only Amount and Rate, not Name or
            // Quantity.
            view = Grid();
            DevExpressHelper.SetColumnAsCurrency(view.Columns["Amount"]);
            DevExpressHelper.SetColumnAsPercentage(view.Columns["Rate"]);
            DevExpressHelper.ShowGroupSummaryAsCurrency(view);
            DevExpressHelper.ShowGroupSummaryAsNumeric(view);
            // Rate gets a currency format here even though its column was set to percentage.
            Assert.Equal(new[] { "Amount {0:c2}", "Rate {0:c2}", "Amount {0:n2}", "Rate {0:n2}" },
                view.GroupSummary.Select(s => s.FieldName + " " + s.DisplayFormat));
            Assert.Equal(GroupFooterShowMode.VisibleIfExpanded, view.GroupFooterShowMode);
        }

        [Fact]
        public void GroupPanelTogglesAndTheColumnChooserShowsAHiddenColumn()
        {
            GridView view = Grid();
            Assert.True(view.OptionsView.ShowGroupPanel);
            DevExpressHelper.ShowGroupPanel(view);
            Assert.False(view.OptionsView.ShowGroupPanel);
            DevExpressHelper.ShowGroupPanel(view);
            Assert.True(view.OptionsView.ShowGroupPanel);

            view.Columns["Rate"].Visible = false;
            // The customization form stays open after the call returns, so it is taken as the last
            // open form; its list holds only the hidden column.
            DevExpressHelper.ColumnsCustomization(view);
            Form chooser = Application.OpenForms.Cast<Form>().Last();
            Assert.Equal(new[] { "Rate" }, Ui.Find<ListBox>(chooser).Items.Cast<string>());
            // Clicking the form's first button found is expected to show Rate again at index 3,
            // after Name, Amount and Quantity.
            Ui.Find<Button>(chooser).PerformClick();
            chooser.Close();
            Assert.True(view.Columns["Rate"].Visible);
            Assert.Equal(3, view.Columns["Rate"].VisibleIndex);
        }

        [Fact]
        public void CopyDataPutsTabSeparatedTextOnTheClipboard()
        {
            GridView view = Grid();
            view.Columns["Quantity"].Visible = false;
            // Only visible columns are copied, header row first, with every row ending in a
            // newline and values given without column formatting.
            DevExpressHelper.CopyData(view);
            string text = Clipboard.GetText();
            Assert.Equal("Name\tAmount\tRate" + Environment.NewLine + "Ana\t1234.5\t0.125" + Environment.NewLine + "Rui\t-20\t0.5" + Environment.NewLine, text);
        }

        [Fact]
        public void ExportToExcelWritesTheRawValuesToASheetFile()
        {
            // Start is set one second back so the exported file passes the time filter even with
            // coarse file timestamps.
            DateTime start = DateTime.Now.AddSeconds(-1);
            GridView view = Grid();
            DevExpressHelper.SetColumnAsCurrency(view.Columns["Amount"]);
            // Mono 6.8 finds xdg-open but then fails its shell-execute with the first error (README).
            Exception opening = Record.Exception(() => DevExpressHelper.ExportToExcel(view));
            Assert.True(opening == null || opening is System.ComponentModel.Win32Exception);
            // Single needs exactly one .xls in the temp folder written since start, so another
            // export in that window makes it fail.
            string sheet = new DirectoryInfo(Path.GetTempPath()).GetFiles("*.xls").Where(f => f.LastWriteTime >= start).Single().FullName;
            // Amount appears as 1234.5 though its column was set to currency, so the sheet holds
            // raw values in HTML table cells.
            Assert.Contains("<td>Ana</td><td>1234.5</td><td>12345</td><td>0.125</td>", File.ReadAllText(sheet));
        }

        [Fact]
        public void PrintWritesTheRowsToThePrinterAndPreviewShowsThem()
        {
            GridView view = Grid();
            var form = new Form();
            form.Controls.Add(view.GridControl);
            // Waits for exactly one new PDF from the printer and returns its text.
            string pdf = MilaRiaTests.Printed(1, () => DevExpressHelper.Print(view)).Single();
            Assert.Contains("Amount", pdf);
            Assert.Contains("Rui", pdf);

            DevExpressHelper.ShowPrintPreview(view);
            Form preview = Application.OpenForms.Cast<Form>().Last();
            Assert.IsType<PrintPreviewDialog>(preview);
            preview.Close();
        }

        [Fact]
        public void LayoutComesBackFromBytesAndFromXml()
        {
            GridView view = Grid();
            view.Columns["Amount"].Width = 140;
            view.Columns["Rate"].Visible = false;
            // Both saves capture the same state: Amount 140 wide, Rate hidden, default order and
            // group panel shown.
            object bytes = DevExpressHelper.SaveLayoutToStream(view);
            string xml = DevExpressHelper.SaveLayoutToXml(view);

            // Each restore runs after the same state is scrambled, so both the byte form and the
            // XML form must bring back every saved property.
            foreach (Action restore in new Action[] { () => DevExpressHelper.RestoreLayoutFromStream(bytes, view), () => DevExpressHelper.RestoreLayoutFromXml(view, xml) })
            {
                view.Columns["Amount"].Width = 60;
                view.Columns["Rate"].Visible = true;
                // Index 5 pushes Name past the other columns; restoring must return it to 0.
                view.Columns["Name"].VisibleIndex = 5;
                view.OptionsView.ShowGroupPanel = false;
                restore();
                Assert.Equal(140, view.Columns["Amount"].Width);
                Assert.False(view.Columns["Rate"].Visible);
                Assert.Equal(0, view.Columns["Name"].VisibleIndex);
                Assert.True(view.OptionsView.ShowGroupPanel);
            }
        }

        [Fact]
        public void RestoreLeavesTheLayoutAloneOnNoValueAndThrowsOnInvalidXml()
        {
            GridView view = Grid();
            view.Columns["Amount"].Width = 140;
            // Each of null, DBNull (what a null database field yields) and an empty array counts
            // as no layout and leaves the width alone.
            foreach (object value in new object[] { null, DBNull.Value, new byte[0] })
                DevExpressHelper.RestoreLayoutFromStream(value, view);
            // Unterminated XML raises XmlException, and the failed restore also leaves the width
            // at 140.
            Assert.Throws<XmlException>(() => DevExpressHelper.RestoreLayoutFromXml(view, "<Layout"));
            Assert.Equal(140, view.Columns["Amount"].Width);
        }
    }
}
