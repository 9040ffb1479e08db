// Stand-in for DevExpress XtraGrid: a grid that shows the rows of a DataTable through its GridView.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Windows.Forms;
using System.Xml.Linq;
using DevExpress.Data;
using DevExpress.Utils;
using DevExpress.XtraExport;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Export;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraPrinting;

namespace DevExpress.XtraGrid
{
    public enum FormatConditionEnum { None, Less }

    public class GridSummaryItem
    {
        public string FieldName { get; set; }
        public string DisplayFormat { get; set; }
        public SummaryItemType SummaryType { get; set; } = SummaryItemType.None;
    }

    public class GridGroupSummaryItem : GridSummaryItem
    {
        public GridColumn ShowInGroupColumnFooter { get; set; }
    }

    public class StyleFormatCondition
    {
        public AppearanceObject Appearance { get; } = new AppearanceObject();
        public FormatConditionEnum Condition { get; set; }
        public object Value1 { get; set; }
        public GridColumn Column { get; set; }
    }

    /// <summary>A group panel above a table of the view's visible columns, in their order.</summary>
    public class GridControl : UserControl, ISupportInitialize
    {
        private readonly DataGridView _table = new DataGridView();
        private readonly Label _groupPanel = new Label();
        private object _dataSource;

        public GridControl()
        {
            _table.Dock = DockStyle.Fill;
            _table.ReadOnly = true;
            _table.AllowUserToAddRows = false;
            _table.AutoGenerateColumns = false;
            _table.CellFormatting += (s, e) =>
            {
                if (e.RowIndex < 0) return;
                e.Value = MainView.GetRowCellDisplayText(e.RowIndex, MainView.Columns[_table.Columns[e.ColumnIndex].Name]);
                e.FormattingApplied = true;
            };
            _table.ColumnWidthChanged += (s, e) => MainView.Columns[e.Column.Name].SetWidth(e.Column.Width);
            // The group panel is only a label. Dragging a header onto it does nothing here,
            // whereas the real grid groups rows by that column.
            _groupPanel.Dock = DockStyle.Top;
            _groupPanel.Text = "Arraste um cabeçalho de coluna para aqui para agrupar por essa coluna";
            _groupPanel.BackColor = SystemColors.ControlDark;
            Controls.Add(_table);
            Controls.Add(_groupPanel);
            MainView = new GridView { GridControl = this };
            RefreshView();
        }

        public GridView MainView { get; }

        public object DataSource
        {
            get => _dataSource;
            set
            {
                _dataSource = value;
                if (MainView.Columns.Count == 0 && value is DataTable table)
                    foreach (DataColumn column in table.Columns)
                        MainView.Columns.Add(new GridColumn { FieldName = column.ColumnName, VisibleIndex = column.Ordinal });
                RefreshView();
            }
        }

        public void BeginInit() { }

        public void EndInit() => RefreshView();

        internal void RefreshView()
        {
            _groupPanel.Visible = MainView.OptionsView.ShowGroupPanel;
            _table.DataSource = null;
            _table.Columns.Clear();
            foreach (GridColumn column in MainView.VisibleColumns)
                _table.Columns.Add(new DataGridViewTextBoxColumn { Name = column.FieldName, DataPropertyName = column.FieldName, HeaderText = column.FieldName, Width = column.Width });
            _table.DataSource = _dataSource;
        }

        /// <summary>
        /// Printing and the preview go through a WinForms PrintDocument on the default printer,
        /// where the real grid uses the XtraPrinting printing system and its own preview form.
        /// </summary>
        public void Print() => CreateDocument().Print();

        public void ShowPrintPreview() => new PrintPreviewDialog { Document = CreateDocument(), Width = 800, Height = 600 }.Show();

        /// <summary>The visible columns and rows as a table of text, a page at a time, on the default printer.</summary>
        private PrintDocument CreateDocument()
        {
            var document = new PrintDocument();
            int next = 0;
            document.BeginPrint += (s, e) => next = 0;
            document.PrintPage += (s, e) =>
            {
                var columns = MainView.VisibleColumns.ToList();
                float y = e.MarginBounds.Top, height = Font.GetHeight(e.Graphics) + 4;
                void Line(Func<GridColumn, string> text, Font font)
                {
                    float x = e.MarginBounds.Left;
                    foreach (GridColumn column in columns)
                    {
                        e.Graphics.DrawString(text(column), font, Brushes.Black, x, y);
                        x += column.Width;
                    }
                    y += height;
                }
                using (var bold = new Font(Font, FontStyle.Bold))
                    Line(column => column.FieldName, bold);
                for (; next < MainView.RowCount && y + height <= e.MarginBounds.Bottom; next++)
                    Line(column => MainView.GetRowCellDisplayText(next, column), Font);
                e.HasMorePages = next < MainView.RowCount;
            };
            return document;
        }
    }
}

namespace DevExpress.XtraGrid.Columns
{
    public class GridColumn
    {
        private int _visibleIndex = -1;
        private int _width = 75;

        public GridColumn()
        {
            DisplayFormat.Changed = () => View?.Changed();
        }

        public string FieldName { get; set; }
        public GridView View { get; internal set; }
        public FormatInfo DisplayFormat { get; } = new FormatInfo();
        public GridSummaryItem SummaryItem { get; } = new GridSummaryItem();

        public int VisibleIndex
        {
            get => _visibleIndex;
            set { _visibleIndex = value; View?.Changed(); }
        }

        /// <summary>A column shown again goes to the end of the visible ones.</summary>
        public bool Visible
        {
            get => _visibleIndex >= 0;
            set
            {
                if (value == Visible) return;
                VisibleIndex = value ? View?.VisibleColumns.Count() ?? 0 : -1;
            }
        }

        public int Width
        {
            get => _width;
            set { _width = value; View?.Changed(); }
        }

        internal void SetWidth(int width) => _width = width;
    }

    public class GridColumnCollection : Collection<GridColumn>
    {
        private readonly GridView _view;

        internal GridColumnCollection(GridView view) { _view = view; }

        public GridColumn this[string fieldName] => this.FirstOrDefault(c => c.FieldName == fieldName);

        protected override void InsertItem(int index, GridColumn item)
        {
            item.View = _view;
            base.InsertItem(index, item);
            _view.Changed();
        }
    }
}

namespace DevExpress.XtraGrid.Export
{
    /// <summary>Writes the view as text: a header line and a line per row, fields joined by the provider's separator.</summary>
    public class GridViewExportLink
    {
        private readonly GridView _view;
        private readonly ExportTxtProvider _provider;

        internal GridViewExportLink(GridView view, ExportTxtProvider provider)
        {
            _view = view;
            _provider = provider;
        }

        public void ExportTo(bool closeStream)
        {
            var columns = _view.VisibleColumns.ToList();
            var writer = new StreamWriter(_provider.Stream, new UTF8Encoding(false), 1024, !closeStream);
            writer.WriteLine(string.Join(_provider.Separator, columns.Select(c => c.FieldName)));
            for (int row = 0; row < _view.RowCount; row++)
                writer.WriteLine(string.Join(_provider.Separator, columns.Select(c => _view.GetRowCellDisplayText(row, c))));
            writer.Flush();
        }
    }
}

namespace DevExpress.XtraGrid.Views.Grid
{
    public enum GroupFooterShowMode { Hidden, VisibleIfExpanded }

    public class GridOptionsView
    {
        private readonly GridView _view;
        private bool _showGroupPanel = true;
        private bool _showFooter;

        internal GridOptionsView(GridView view) { _view = view; }

        public bool ShowGroupPanel { get => _showGroupPanel; set { _showGroupPanel = value; _view.Changed(); } }
        public bool ShowFooter { get => _showFooter; set { _showFooter = value; _view.Changed(); } }
    }

    public class GridView : ISupportInitialize
    {
        private int _initCount;

        public GridView()
        {
            Columns = new GridColumnCollection(this);
            OptionsView = new GridOptionsView(this);
        }

        public GridControl GridControl { get; internal set; }
        public GridColumnCollection Columns { get; }
        public GridOptionsView OptionsView { get; }
        public GroupFooterShowMode GroupFooterShowMode { get; set; }
        /// <summary>
        /// GroupSummary, FormatConditions and each column's SummaryItem are stored but never read
        /// here. No footer or group summaries are drawn and no condition changes a cell's look,
        /// unlike in the real GridView.
        /// </summary>
        public List<GridGroupSummaryItem> GroupSummary { get; } = new List<GridGroupSummaryItem>();
        public List<StyleFormatCondition> FormatConditions { get; } = new List<StyleFormatCondition>();

        internal IEnumerable<GridColumn> VisibleColumns => Columns.Where(c => c.Visible).OrderBy(c => c.VisibleIndex);

        /// <summary>
        /// Only a DataTable source gives rows here. A DataView, a list or any other source leaves
        /// the grid empty, whereas the real grid binds to those as well.
        /// </summary>
        private DataView Rows => (GridControl?.DataSource as DataTable)?.DefaultView;

        internal int RowCount => Rows?.Count ?? 0;

        public string GetRowCellDisplayText(int rowHandle, GridColumn column) => column.DisplayFormat.Format(Rows[rowHandle][column.FieldName]);

        public void BeginInit() => _initCount++;

        public void EndInit()
        {
            _initCount--;
            Changed();
        }

        internal void Changed()
        {
            if (_initCount == 0) GridControl?.RefreshView();
        }

        public GridViewExportLink CreateExportLink(ExportTxtProvider provider) => new GridViewExportLink(this, provider);

        /// <summary>Lists the hidden columns; the selected one can be shown again.</summary>
        public void ColumnsCustomization()
        {
            // The real view opens a customization form from which hidden columns are dragged back
            // onto the headers. Here a list and a Mostrar button do that.
            var form = new Form { Text = "Personalização", Width = 220, Height = 300, FormBorderStyle = FormBorderStyle.SizableToolWindow };
            var list = new ListBox { Dock = DockStyle.Fill };
            var show = new Button { Text = "Mostrar", Dock = DockStyle.Bottom };
            void Fill() => list.DataSource = Columns.Where(c => !c.Visible).Select(c => c.FieldName).ToList();
            show.Click += (s, e) =>
            {
                if (list.SelectedItem == null) return;
                Columns[(string)list.SelectedItem].Visible = true;
                Fill();
            };
            form.Controls.Add(list);
            form.Controls.Add(show);
            Fill();
            form.Show(GridControl?.FindForm());
        }

        /// <summary>Each column's visibility, order and width, and the group panel and footer flags, as XML.</summary>
        public void SaveLayoutToStream(Stream stream)
        {
            // The real view writes its own serializer's XML with many more properties, so its
            // layout files differ from this format.
            new XElement("Layout",
                new XAttribute("ShowGroupPanel", OptionsView.ShowGroupPanel),
                new XAttribute("ShowFooter", OptionsView.ShowFooter),
                Columns.Select(c => new XElement("Column", new XAttribute("FieldName", c.FieldName),
                    new XAttribute("VisibleIndex", c.VisibleIndex), new XAttribute("Width", c.Width)))).Save(stream);
        }

        /// <summary>Reads what SaveLayoutToStream wrote.</summary>
        public void RestoreLayoutFromStream(Stream stream)
        {
            XElement layout = XElement.Load(stream);
            BeginInit();
            OptionsView.ShowGroupPanel = (bool)layout.Attribute("ShowGroupPanel");
            OptionsView.ShowFooter = (bool)layout.Attribute("ShowFooter");
            foreach (XElement element in layout.Elements("Column"))
            {
                GridColumn column = Columns[(string)element.Attribute("FieldName")];
                if (column == null) continue;
                column.VisibleIndex = (int)element.Attribute("VisibleIndex");
                column.Width = (int)element.Attribute("Width");
            }
            EndInit();
        }

        public void SaveLayoutToXml(string xmlFile)
        {
            using (var stream = File.Create(xmlFile)) SaveLayoutToStream(stream);
        }

        public void RestoreLayoutFromXml(string xmlFile)
        {
            using (var stream = File.OpenRead(xmlFile)) RestoreLayoutFromStream(stream);
        }

        /// <summary>An HTML table of the visible columns and raw values, which spreadsheet programs open as a sheet.</summary>
        public void ExportToXls(string filePath, XlsExportOptions options)
        {
            // The real method writes an Excel workbook in the binary XLS format.
            var columns = VisibleColumns.ToList();
            var html = new StringBuilder("<html><head><meta charset=\"utf-8\"></head><body><table>\n<tr>");
            foreach (GridColumn column in columns) html.Append("<th>" + WebUtility.HtmlEncode(column.FieldName) + "</th>");
            for (int row = 0; row < RowCount; row++)
            {
                html.Append("</tr>\n<tr>");
                foreach (GridColumn column in columns)
                {
                    string text = Convert.ToString(Rows[row][column.FieldName], System.Globalization.CultureInfo.InvariantCulture);
                    html.Append("<td>" + WebUtility.HtmlEncode(text) + "</td>");
                }
            }
            html.Append("</tr>\n</table></body></html>\n");
            File.WriteAllText(filePath, html.ToString());
        }
    }
}
