// Stand-in for the Crystal Reports engine and viewer. A report file is a plain text template: its lines print as they
// are, {?Name} prints the current value of the parameter Name, and a line holding {Table.Field} prints once per row
// of Table. Rows come from the DataSet given to SetDataSource or, for a table whose logon info was applied, from the
// database of that logon. Pages print through System.Drawing.Printing.
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using CrystalDecisions.Shared;

namespace CrystalDecisions.Shared
{
    public enum PaperOrientation { DefaultPaperOrientation, Landscape }

    public class ConnectionInfo
    {
        public string ServerName { get; set; }
        public string DatabaseName { get; set; }
        public string UserID { get; set; }
        public string Password { get; set; }
    }

    public class TableLogOnInfo
    {
        public ConnectionInfo ConnectionInfo { get; } = new ConnectionInfo();
    }

    public class ParameterDiscreteValue
    {
        public object Value { get; set; }
    }

    public class ParameterValues : List<ParameterDiscreteValue>
    {
        public void AddValue(object value) => Add(new ParameterDiscreteValue { Value = value });
    }

    public interface IParameterField
    {
        ParameterValues CurrentValues { get; }
    }

    public class ParameterField : IParameterField
    {
        public string Name { get; internal set; }
        public ParameterValues CurrentValues { get; } = new ParameterValues();
    }

    public class ParameterFields : List<ParameterField>
    {
        public ParameterField this[string name] => this.FirstOrDefault(p => p.Name == name);
    }
}

namespace CrystalDecisions.CrystalReports.Engine
{
    public class Table
    {
        public string Name { get; internal set; }
        public TableLogOnInfo LogOnInfo { get; private set; } = new TableLogOnInfo();
        internal bool LoggedOn { get; private set; }

        public void ApplyLogOnInfo(TableLogOnInfo logOnInfo)
        {
            LogOnInfo = logOnInfo;
            LoggedOn = true;
        }
    }

    public class Database
    {
        public List<Table> Tables { get; } = new List<Table>();
    }

    public class PrintOptions
    {
        internal PrinterSettings PrinterSettings { get; private set; } = new PrinterSettings();
        internal bool Landscape { get; private set; }

        public void CopyFrom(PrinterSettings printerSettings, PageSettings pageSettings)
        {
            PrinterSettings = (PrinterSettings)printerSettings.Clone();
            Landscape = pageSettings.Landscape;
        }
    }

    public class ReportDocument : IDisposable
    {
        private static readonly Regex Field = new Regex(@"\{(\w+)\.(\w+)\}");
        private static readonly Regex Parameter = new Regex(@"\{\?(\w+)\}");
        private string[] _lines = new string[0];
        private string _name = "";
        private DataSet _dataSource;

        public List<ReportDocument> Subreports { get; } = new List<ReportDocument>();
        public ParameterFields ParameterFields { get; } = new ParameterFields();
        public Database Database { get; } = new Database();
        public PrintOptions PrintOptions { get; } = new PrintOptions();
        public bool IsLoaded { get; private set; }

        /// <summary>Reads the template; the parameters and tables it names become its ParameterFields and Database.Tables.</summary>
        public void Load(string filename)
        {
            // Takes the file as plain text lines. Crystal Reports instead loads a compiled .rpt
            // report file.
            _lines = File.ReadAllLines(filename);
            _name = Path.GetFileNameWithoutExtension(filename);
            IsLoaded = true;
            foreach (string name in _lines.SelectMany(l => Parameter.Matches(l).Cast<Match>()).Select(m => m.Groups[1].Value).Distinct())
                ParameterFields.Add(new ParameterField { Name = name });
            foreach (string name in _lines.SelectMany(l => Field.Matches(l).Cast<Match>()).Select(m => m.Groups[1].Value).Distinct())
                Database.Tables.Add(new Table { Name = name });
        }

        public void SetDataSource(DataSet dataSet) => _dataSource = dataSet;

        /// <summary>Lets go of the template and its data.</summary>
        public void Close()
        {
            _lines = new string[0];
            _dataSource = null;
            IsLoaded = false;
        }

        public void Dispose() => Close();

        private DataTable Rows(Table table)
        {
            if (!table.LoggedOn) return _dataSource?.Tables[table.Name] ?? new DataTable();
            ConnectionInfo info = table.LogOnInfo.ConnectionInfo;
            var builder = new SqlConnectionStringBuilder { DataSource = info.ServerName, InitialCatalog = info.DatabaseName, UserID = info.UserID, Password = info.Password };
            var rows = new DataTable();
            using (var adapter = new SqlDataAdapter("select * from " + table.Name, builder.ConnectionString)) adapter.Fill(rows);
            return rows;
        }

        /// <summary>The report's text: parameters replaced, and each line that names a table once per row of it.</summary>
        internal List<string> Render()
        {
            var tables = Database.Tables.ToDictionary(t => t.Name, Rows);
            string Values(string line) => Parameter.Replace(line, m => Convert.ToString(ParameterFields[m.Groups[1].Value].CurrentValues.FirstOrDefault()?.Value));
            var text = new List<string>();
            foreach (string line in _lines)
            {
                Match field = Field.Match(line);
                if (!field.Success) { text.Add(Values(line)); continue; }
                foreach (DataRow row in tables[field.Groups[1].Value].Rows)
                    text.Add(Values(Field.Replace(line, m => m.Groups[1].Value == field.Groups[1].Value ? Convert.ToString(row[m.Groups[2].Value]) : m.Value)));
            }
            return text;
        }

        /// <summary>Prints the rendered pages once per copy, on the printer and page settings that PrintOptions took.</summary>
        public void PrintToPrinter(int nCopies, bool collated, int startPageN, int endPageN)
        {
            // collated and the page range startPageN to endPageN are ignored here, so every page
            // of every copy prints. Crystal Reports honours them.
            List<string> text = Render();
            for (int copy = 0; copy < nCopies; copy++)
            {
                var document = new PrintDocument { DocumentName = _name, PrinterSettings = PrintOptions.PrinterSettings };
                document.DefaultPageSettings.Landscape = PrintOptions.Landscape;
                int next = 0;
                document.PrintPage += (s, e) =>
                {
                    using (var font = new Font(FontFamily.GenericMonospace, 10))
                    {
                        float y = e.MarginBounds.Top;
                        for (; next < text.Count && y + font.GetHeight(e.Graphics) <= e.MarginBounds.Bottom; next++, y += font.GetHeight(e.Graphics))
                            e.Graphics.DrawString(text[next], font, Brushes.Black, e.MarginBounds.Left, y);
                    }
                    e.HasMorePages = next < text.Count;
                };
                document.Print();
            }
        }
    }
}

namespace CrystalDecisions.Windows.Forms
{
    /// <summary>Shows the rendered report as text.</summary>
    public class CrystalReportViewer : TextBox
    {
        private object _reportSource;

        public CrystalReportViewer()
        {
            Multiline = true;
            ReadOnly = true;
            ScrollBars = ScrollBars.Both;
            BackColor = Color.White;
            Font = new Font(FontFamily.GenericMonospace, 10);
        }

        public object ReportSource
        {
            get => _reportSource;
            set
            {
                _reportSource = value;
                // Casts the value to ReportDocument, so a report file path, which the Crystal
                // Reports viewer also accepts as ReportSource, throws InvalidCastException here.
                Text = string.Join(Environment.NewLine, ((CrystalDecisions.CrystalReports.Engine.ReportDocument)value).Render());
            }
        }

        /// <summary>
        /// These view, selection formula and toolbar settings are only stored in this stub. In
        /// Crystal Reports they choose the view, filter the records and show or hide toolbar
        /// buttons.
        /// </summary>
        public int ActiveViewIndex { get; set; }
        public string SelectionFormula { get; set; }
        public string ViewTimeSelectionFormula { get; set; }
        public bool ShowCloseButton { get; set; }
        public bool ShowGroupTreeButton { get; set; }
        public bool ShowRefreshButton { get; set; }
        public bool ShowTextSearchButton { get; set; }
        public bool ShowZoomButton { get; set; }
    }
}
