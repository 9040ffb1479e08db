/*
 * Static helpers that apply common actions, formats and summaries to DevExpress grid views and
 * columns. Toggle helpers invert a view option on each call, so an even number of calls leaves it
 * as it was. Column formatters set a display format string and, for some, a footer summary.
 * Group-summary helpers add one group-footer item per chosen column, picking columns either from a
 * caller's list or by numeric format type. Layout helpers round-trip a view's layout through a
 * byte array or an XML string; the XML helpers and the Excel export work through temporary files.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using DevExpress.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraExport;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Export;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.Data;
using DevExpress.XtraPrinting;

namespace EvnoNo
{
    /// <summary>
    /// Holds no state, so calls can be made in any order and on any number of views.
    /// </summary>
    public class DevExpressHelper
    {
        public static void ColumnsCustomization(GridView gridView)
        {
            gridView.ColumnsCustomization();
        }

        public static void ShowGroupPanel(GridView gridView)
        {
            // Inverts the current value rather than setting it, so the result depends on the state
            // before the call.
            gridView.OptionsView.ShowGroupPanel = !gridView.OptionsView.ShowGroupPanel;
        }

        public static void ShowPrintPreview(GridView gridView)
        {
            gridView.GridControl.ShowPrintPreview();
        }

        public static void Print(GridView gridView)
        {
            gridView.GridControl.Print();
        }

        /// <summary>
        /// Exports the view as tab-separated text into memory and places that text on the
        /// clipboard, so the rows paste as cells split by tabs.
        /// </summary>
        public static void CopyData(GridView gridView)
        {
            MemoryStream memoryStream = new MemoryStream();

            ExportTxtProvider exportTxtProvider = new ExportTxtProvider(memoryStream)
            {
                Separator = "\t"
            };

            GridViewExportLink exportLink = (GridViewExportLink)gridView.CreateExportLink(exportTxtProvider);
            exportLink.ExportTo(true);

            // The exported bytes are decoded as UTF-8; ToArray reads the buffer before the stream
            // is closed.
            Clipboard.SetDataObject(Encoding.UTF8.GetString(memoryStream.ToArray()));
            memoryStream.Close();
        }

        /// <summary>
        /// The cell format "c" uses the culture's default currency digits, while the footer total
        /// is fixed at two decimals. The summary shows only while the view's ShowFooter is on,
        /// which ShowSummaries toggles.
        /// </summary>
        public static void SetColumnAsCurrency(GridColumn gridColumn)
        {
            gridColumn.DisplayFormat.FormatString = "c";
            gridColumn.DisplayFormat.FormatType = FormatType.Numeric;
            gridColumn.SummaryItem.DisplayFormat = "{0:c2}";
            gridColumn.SummaryItem.SummaryType = SummaryItemType.Sum;
            gridColumn.SummaryItem.FieldName = gridColumn.FieldName;
        }

        /// <summary>
        /// Two decimals with group separators, and no summary: in en-US, 1234.5 shows as 1,234.50.
        /// </summary>
        public static void SetColumnAsNumeric(GridColumn gridColumn)
        {
            gridColumn.DisplayFormat.FormatString = "n2";
            gridColumn.DisplayFormat.FormatType = FormatType.Numeric;
        }

        /// <summary>
        /// No decimals, rounded for display: 1234.6 shows as 1,235. The footer sums the column.
        /// </summary>
        public static void SetColumnAsInteger(GridColumn gridColumn)
        {
            gridColumn.DisplayFormat.FormatString = "n0";
            gridColumn.DisplayFormat.FormatType = FormatType.Numeric;
            gridColumn.SummaryItem.DisplayFormat = "{0:n0}";
            gridColumn.SummaryItem.SummaryType = SummaryItemType.Sum;
            gridColumn.SummaryItem.FieldName = gridColumn.FieldName;
        }

        /// <summary>
        /// "p2" multiplies by 100, so a stored 0.125 shows as 12.50%. The footer averages rather
        /// than sums, keeping it on the same scale as the cells.
        /// </summary>
        public static void SetColumnAsPercentage(GridColumn gridColumn)
        {
            gridColumn.DisplayFormat.FormatString = "p2";
            gridColumn.DisplayFormat.FormatType = FormatType.Numeric;
            gridColumn.SummaryItem.DisplayFormat = "{0:p2}";
            gridColumn.SummaryItem.SummaryType = DevExpress.Data.SummaryItemType.Average;
            gridColumn.SummaryItem.FieldName = gridColumn.FieldName;
        }

        /// <summary>
        /// Adds a summing group-footer item under each view column that is also in the list; list
        /// entries that are not in the view are ignored. Nothing here removes earlier items, so
        /// repeated calls add more. Group footers appear only for expanded groups.
        /// </summary>
        public static void ShowGroupSummaryAsCurrency(GridView gridView, List<GridColumn> gridColumns)
        {
            gridView.GroupFooterShowMode = DevExpress.XtraGrid.Views.Grid.GroupFooterShowMode.VisibleIfExpanded;

            foreach (GridColumn gridColumn in gridView.Columns)
            {
                // The lookup goes through the list once per view column.
                if (!gridColumns.Contains(gridColumn))
                {
                    continue;
                }

                GridGroupSummaryItem gridGroupSummaryItem = new GridGroupSummaryItem
                {
                    ShowInGroupColumnFooter = gridColumn,
                    FieldName = gridColumn.FieldName,
                    DisplayFormat = "{0:c2}",
                    SummaryType = DevExpress.Data.SummaryItemType.Sum,
                };

                gridView.GroupSummary.Add(gridGroupSummaryItem);
            }
        }

        /// <summary>
        /// Chooses columns by format type instead of a list. Every column marked Numeric gets a
        /// currency sum, and that includes columns set up by SetColumnAsNumeric, SetColumnAsInteger
        /// and SetColumnAsPercentage.
        /// </summary>
        public static void ShowGroupSummaryAsCurrency(GridView gridView)
        {
            gridView.GroupFooterShowMode = DevExpress.XtraGrid.Views.Grid.GroupFooterShowMode.VisibleIfExpanded;

            foreach (GridColumn gridColumn in gridView.Columns)
            {
                // Columns whose format type is not Numeric, such as dates or unformatted columns,
                // get no group item.
                if (gridColumn.DisplayFormat.FormatType != FormatType.Numeric)
                {
                    continue;
                }

                GridGroupSummaryItem gridGroupSummaryItem = new GridGroupSummaryItem
                {
                    ShowInGroupColumnFooter = gridColumn,
                    FieldName = gridColumn.FieldName,
                    DisplayFormat = "{0:c2}",
                    SummaryType = DevExpress.Data.SummaryItemType.Sum,
                };

                gridView.GroupSummary.Add(gridGroupSummaryItem);
            }
        }

        /// <summary>
        /// Same column selection as the list overload for currency, but sums are shown with two
        /// decimals and group separators.
        /// </summary>
        public static void ShowGroupSummaryAsNumeric(GridView gridView, List<GridColumn> gridColumns)
        {
            gridView.GroupFooterShowMode = DevExpress.XtraGrid.Views.Grid.GroupFooterShowMode.VisibleIfExpanded;

            foreach (GridColumn gridColumn in gridView.Columns)
            {
                if (!gridColumns.Contains(gridColumn))
                {
                    continue;
                }

                GridGroupSummaryItem gridGroupSummaryItem = new GridGroupSummaryItem
                {
                    ShowInGroupColumnFooter = gridColumn,
                    FieldName = gridColumn.FieldName,
                    DisplayFormat = "{0:n2}",
                    SummaryType = DevExpress.Data.SummaryItemType.Sum,
                };

                gridView.GroupSummary.Add(gridGroupSummaryItem);
            }
        }

        /// <summary>
        /// "{0:0}" has no group separator, unlike "n0", so a sum of 12345 shows as 12345 rather
        /// than 12,345.
        /// </summary>
        public static void ShowGroupSummaryAsInteger(GridView gridView, List<GridColumn> gridColumns)
        {
            gridView.GroupFooterShowMode = DevExpress.XtraGrid.Views.Grid.GroupFooterShowMode.VisibleIfExpanded;

            foreach (GridColumn gridColumn in gridView.Columns)
            {
                if (!gridColumns.Contains(gridColumn))
                {
                    continue;
                }

                GridGroupSummaryItem gridGroupSummaryItem = new GridGroupSummaryItem
                {
                    ShowInGroupColumnFooter = gridColumn,
                    FieldName = gridColumn.FieldName,
                    DisplayFormat = "{0:0}",
                    SummaryType = DevExpress.Data.SummaryItemType.Sum,
                };

                gridView.GroupSummary.Add(gridGroupSummaryItem);
            }
        }

        /// <summary>
        /// Averages rather than sums each listed column per group; "p2" shows an average of 0.5 as
        /// 50.00%.
        /// </summary>
        public static void ShowGroupAverageAsPercentage(GridView gridView, List<GridColumn> gridColumns)
        {
            gridView.GroupFooterShowMode = DevExpress.XtraGrid.Views.Grid.GroupFooterShowMode.VisibleIfExpanded;

            foreach (GridColumn gridColumn in gridView.Columns)
            {
                if (!gridColumns.Contains(gridColumn))
                {
                    continue;
                }

                GridGroupSummaryItem gridGroupSummaryItem = new GridGroupSummaryItem
                {
                    ShowInGroupColumnFooter = gridColumn,
                    FieldName = gridColumn.FieldName,
                    DisplayFormat = "{0:p2}",
                    SummaryType = DevExpress.Data.SummaryItemType.Average,
                };

                gridView.GroupSummary.Add(gridGroupSummaryItem);
            }
        }

        /// <summary>
        /// Picks columns by Numeric format type as the currency overload does, showing each sum
        /// with two decimals.
        /// </summary>
        public static void ShowGroupSummaryAsNumeric(GridView gridView)
        {
            gridView.GroupFooterShowMode = DevExpress.XtraGrid.Views.Grid.GroupFooterShowMode.VisibleIfExpanded;

            foreach (GridColumn gridColumn in gridView.Columns)
            {
                if (gridColumn.DisplayFormat.FormatType != FormatType.Numeric)
                {
                    continue;
                }

                GridGroupSummaryItem gridGroupSummaryItem = new GridGroupSummaryItem
                {
                    ShowInGroupColumnFooter = gridColumn,
                    FieldName = gridColumn.FieldName,
                    DisplayFormat = "{0:n2}",
                    SummaryType = DevExpress.Data.SummaryItemType.Sum,
                };

                gridView.GroupSummary.Add(gridGroupSummaryItem);
            }
        }

        /// <summary>
        /// Toggles the view footer, where the column SummaryItems set by the formatters above
        /// appear.
        /// </summary>
        public static void ShowSummaries(GridView gridView)
        {
            gridView.OptionsView.ShowFooter = !gridView.OptionsView.ShowFooter;
        }

        /// <summary>
        /// Returns a byte[] for storage, holding only the layout data. ToArray still works after
        /// Close.
        /// </summary>
        public static object SaveLayoutToStream(GridView gridView)
        {
            using (MemoryStream memoryStream = new MemoryStream())
            {
                gridView.SaveLayoutToStream(memoryStream);
                memoryStream.Close();

                return memoryStream.ToArray();
            }
        }

        /// <summary>
        /// Accepts the value returned by SaveLayoutToStream. Anything other than a byte array, such
        /// as null or DBNull, and an empty array all leave the current layout unchanged.
        /// </summary>
        public static void RestoreLayoutFromStream(object value, GridView gridView)
        {
            if (!(value is byte[] layout)) return;
            if (layout.Length == 0) return;

            using (MemoryStream memoryStream = new MemoryStream(layout))
            {
                gridView.RestoreLayoutFromStream(memoryStream);
                memoryStream.Close();
            }
        }

        /// <summary>
        /// Returns the view's layout as a string that RestoreLayoutFromXml accepts.
        /// </summary>
        public static string SaveLayoutToXml(GridView gridView)
        {
            // The layout goes through a temp file named with the .xml extension. Both it and the
            // empty .tmp file that reserved its name are deleted afterwards.
            string tempFileName = System.IO.Path.GetTempFileName();
            tempFileName = System.IO.Path.ChangeExtension(tempFileName, ".xml");
            gridView.SaveLayoutToXml(tempFileName);

            XmlDocument xmlDocument = new XmlDocument();
            xmlDocument.Load(tempFileName);
            System.IO.File.Delete(tempFileName);
            System.IO.File.Delete(System.IO.Path.ChangeExtension(tempFileName, ".tmp"));

            return xmlDocument.InnerXml;
        }

        /// <summary>
        /// Reverses SaveLayoutToXml. The string is parsed before any file is written, so malformed
        /// XML throws first. Otherwise it is saved to a temp .xml file and applied, and then that
        /// file and the empty .tmp file created by GetTempFileName are both deleted.
        /// </summary>
        public static void RestoreLayoutFromXml(GridView gridView, string xmlLayout)
        {
            string tempFileName = System.IO.Path.GetTempFileName();
            tempFileName = System.IO.Path.ChangeExtension(tempFileName, ".xml");

            XmlDocument xmlDocument = new XmlDocument();
            xmlDocument.InnerXml = xmlLayout;
            xmlDocument.Save(tempFileName);

            gridView.RestoreLayoutFromXml(tempFileName);
            System.IO.File.Delete(tempFileName);
            System.IO.File.Delete(System.IO.Path.ChangeExtension(tempFileName, ".tmp"));
        }

        /// <summary>
        /// Writes the view to a temp .xls file, exporting cell values rather than display text
        /// (TextExportMode.Value), then opens it through the shell's default handler for that
        /// extension.
        /// </summary>
        public static void ExportToExcel(GridView gridView)
        {
            string tempFileName = System.IO.Path.GetTempFileName();
            tempFileName = System.IO.Path.ChangeExtension(tempFileName, ".xls");
            gridView.ExportToXls(tempFileName, new XlsExportOptions(TextExportMode.Value));

            System.Diagnostics.Process.Start(tempFileName);
        }

        /// <summary>
        /// Formats the column as a two-decimal number with a footer sum, turns the footer on, and
        /// paints negative cells red. The BeginInit/EndInit pairs batch these changes into a single
        /// update of the view and grid.
        /// </summary>
        public static void SetColumnAsNumericAndPaint(GridColumn column)
        {
            column.View.BeginInit();
            column.View.GridControl.BeginInit();

            // Views of other kinds skip this step, so their footer is left as it was.
            if (column.View is GridView gridView) gridView.OptionsView.ShowFooter = true;

            column.DisplayFormat.FormatString = "n2";
            column.DisplayFormat.FormatType = FormatType.Numeric;
            column.SummaryItem.DisplayFormat = "{0:n2}";
            column.SummaryItem.SummaryType = DevExpress.Data.SummaryItemType.Sum;
            column.SummaryItem.FieldName = column.FieldName;

            StyleFormatCondition condition = new StyleFormatCondition();

            condition.Appearance.ForeColor = Color.Red;
            condition.Appearance.Options.UseForeColor = true;
            condition.Condition = DevExpress.XtraGrid.FormatConditionEnum.Less;
            // Less with Value1 = 0 matches only cells below zero; zero itself keeps the default
            // colour.
            condition.Value1 = 0;

            column.View.FormatConditions.AddRange(new StyleFormatCondition[] { condition });

            // Sets which column's values are compared against Value1.
            condition.Column = column;

            column.View.EndInit();
            column.View.GridControl.EndInit();
        }

	    /// <summary>
	    /// Applies the same "c2" string as both edit mask and display format string; the display
	    /// FormatType is left unchanged.
	    /// </summary>
	    public static void SetAsCurrency(CalcEdit calcEdit)
	    {
		    calcEdit.Properties.EditMask = "c2";
		    calcEdit.Properties.DisplayFormat.FormatString = "c2";
	    }
    }
}
