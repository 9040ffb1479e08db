/*
 * Prints a report template through the report engine with 30-unit margins and a chosen printer,
 * orientation and copy count. Data reaches the report in one of two ways: a DataSet set through
 * DataSource and pushed by Print, or a server logon applied to every table of the report and its
 * subreports by the DatabaseLogon methods, which can also preview in PrintPreviewXtraForm. When
 * several copies are allowed, each copy can go out as its own job with CopyNumber and CopyName
 * parameters set from 1 upward. Caller-supplied PrintManagerParameter values are written into
 * named fields the same way. The first print or preview loads the file named by ReportFile, and
 * later calls reuse that loaded document.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Drawing.Printing;
using CrystalDecisions.CrystalReports.Engine;
using CrystalDecisions.Shared;

namespace MilaRia
{
    /// <summary>
    /// Loads a report template once per instance and prints it, either from a pushed DataSet or by
    /// logging each table on to a database. Parameter lookups are cached per instance, so one
    /// instance is meant for one loaded report document, which Dispose closes.
    /// </summary>
    public class PrintManager : IDisposable
    {
        /// <summary>
        /// Set through DataSource and pushed to the report and its subreports only by the next
        /// Print.
        /// </summary>
        private DataSet _dataSource;
        private string _reportFile;
        private readonly PrinterSettings _printerSettings;
        private readonly PageSettings _pageSettings;
        private ReportDocument _reportDocument;
        /// <summary>
        /// Cache of parameter fields found by name in the loaded document; names the report lacks
        /// are never stored.
        /// </summary>
        private readonly Hashtable _parameters;
        private bool _allowMultipleCopies;
        /// <summary>
        /// Starts true so Print with no DataSource pushes no null DataSet; DataSource and
        /// ReportFile set it false, and SetReportDocument sets it back after pushing.
        /// </summary>
        private bool _dataSourcePushed = true;
        private PaperOrientation _paperOrientation = PaperOrientation.DefaultPaperOrientation;

        public PrintManager()
        {
            _printerSettings = new PrinterSettings();
            _pageSettings = _printerSettings.DefaultPageSettings;
            // Margins are in hundredths of an inch, so 30 gives 0.3 inch on each side.
            _pageSettings.Margins.Top = 30;
            _pageSettings.Margins.Left = 30;
            _pageSettings.Margins.Bottom = 30;
            _pageSettings.Margins.Right = 30;
            _parameters = new Hashtable();
        }

        public DataSet DataSource
        {
            set
            {
                // Debug.Assert runs only in debug builds, and only the first table is checked, so
                // release builds accept any value here.
                Debug.Assert(value != null, "Report data source can't be null.");
                Debug.Assert(value.Tables[0] != null, "Report data source must be filled.");
                Debug.Assert(value.Tables[0].Rows.Count > 0, "Must contain at least a row.");

                _dataSource = value;
                // Marks the new data to be pushed on the next Print.
                _dataSourcePushed = false;
            }
        }

        public string ReportFile
        {
            set
            {
                // Throws at once if the file is missing; the path is only stored, and loading
                // waits for the first print or preview.
                if (!(new System.IO.FileInfo(value)).Exists) throw new Exception("Report file must be specified.");
                _reportFile = value;
                _dataSourcePushed = false;
                // Clears the parameter cache and flags the data for a fresh push.
                _parameters.Clear();
            }
        }

        public string PrinterName
        {
            set
            {
                _printerSettings.PrinterName = value;
                // Validity is checked after assigning, so when this throws, the rejected name is
                // already stored in the settings.
                if (!_printerSettings.IsValid) throw new Exception("The printer name " + value + "is not valid");
            }
        }

        public bool AllowMultipleCopies
        {
            set { _allowMultipleCopies = value; }
        }

        public short NumberOfCopies
        {
            set
            {
                _printerSettings.Copies = value;
                // This also sets the multi-copy flag, so whichever of this and AllowMultipleCopies
                // is set last wins: NumberOfCopies = 3 followed by AllowMultipleCopies = false
                // prints one copy.
                _allowMultipleCopies = _printerSettings.Copies > 1;
            }
        }

        public PaperOrientation PaperOrientation
        {
            set { _paperOrientation = value; }
        }

        public void Print()
        {
            Debug.Assert(_dataSourcePushed || _dataSource != null, "Report data source can't be null, if not yet pushed to the report");
            Debug.Assert(_reportFile != string.Empty, "Report file must be specified.");
            Debug.Assert(_printerSettings != null, "The printer settings must be specified.");
            // Loads or reuses the document, pushes pending data and applies page settings before
            // parameters are filled.
            SetReportDocument();
            InitParameters();
            // Per-copy printing sends each copy as a separate job with its own copy number and
            // name, and returns. Otherwise the count is forced to 1, so a NumberOfCopies above 1
            // without multi-copy support prints a single copy.
            if (_allowMultipleCopies && CanPrintMultipleCopies())
            {
                PrintMultipleCopies();
                return;
            }
            // This overwrites the stored count, so a later Print on the same instance prints one
            // copy unless NumberOfCopies is set again.
            _printerSettings.Copies = 1;
            _reportDocument.PrintToPrinter(_printerSettings.Copies, _printerSettings.Collate,
                                           _printerSettings.FromPage, _printerSettings.ToPage);
        }

        /// <summary>
        /// Logs the report and every subreport on to the given server, then prints as Print does,
        /// but without pushing a DataSet or filling empty parameters.
        /// </summary>
        public void PrintDatabaseLogon(string user, string password, string server, string database)
        {
            Debug.Assert(_reportFile != string.Empty, "Report file must be specified.");
            Debug.Assert(_printerSettings != null, "The printer settings must be specified.");

            // Shares the lazily loaded document with Print and the preview methods.
            if (_reportDocument == null)
            {
                _reportDocument = new ReportDocument();
                _reportDocument.Load(_reportFile);
            }

            LogonToReport(_reportDocument, server, database, user, password);

            // Sets CopyNumber to 0 and CopyName to empty in the main document, which also caches
            // those fields for CanPrintMultipleCopies.
            ResetParameters();

            foreach (ReportDocument subRpt in _reportDocument.Subreports)
            {
                LogonToReport(subRpt, server, database, user, password);
                ResetParameters();
            }

            try
            {
                // Any error while applying orientation and printer settings is swallowed, so
                // printing goes on with the options the document already has.
                _pageSettings.Landscape = _paperOrientation == PaperOrientation.Landscape;
                _reportDocument.PrintOptions.CopyFrom(_printerSettings, _pageSettings);
            }
            catch (Exception)
            {
            }

            if (_allowMultipleCopies && CanPrintMultipleCopies())
            {
                PrintMultipleCopies();
                return;
            }
            _printerSettings.Copies = 1;
            _reportDocument.PrintToPrinter(_printerSettings.Copies, _printerSettings.Collate,
                                           _printerSettings.FromPage, _printerSettings.ToPage);
        }

        /// <summary>
        /// Same logon as PrintDatabaseLogon, then shows the document modally; printer, orientation
        /// and copy settings are not applied here.
        /// </summary>
        public void PrintPreviewDatabaseLogon(string user, string password, string server, string database)
        {
            Debug.Assert(_reportFile != string.Empty, "Report file must be specified.");
            Debug.Assert(_printerSettings != null, "The printer settings must be specified.");

            if (_reportDocument == null)
            {
                _reportDocument = new ReportDocument();
                _reportDocument.Load(_reportFile);
            }

            LogonToReport(_reportDocument, server, database, user, password);

            ResetParameters();

            foreach (ReportDocument subRpt in _reportDocument.Subreports)
            {
                LogonToReport(subRpt, server, database, user, password);
                ResetParameters();
            }

            using (PrintPreviewXtraForm pForm = new PrintPreviewXtraForm())
            {
                // The form only borrows the document, which stays loaded in this instance for
                // later calls until Dispose.
                pForm.Setup(_reportDocument);
                pForm.ShowDialog();
            }
        }

        public void Dispose()
        {
            // Nothing to release if no print or preview ever loaded the document.
            if (_reportDocument == null) return;
            _reportDocument.Close();
            _reportDocument.Dispose();
        }

        public string GetDefaultPrinterName()
        {
            // A new PrintDocument starts on the system default printer, independent of any
            // PrinterName set on this instance.
            PrintDocument pDoc = new PrintDocument();
            return pDoc.PrinterSettings.PrinterName;
        }

        private void SetReportDocument()
        {
            if (_reportDocument == null)
            {
                _reportDocument = new ReportDocument();
                _reportDocument.Load(_reportFile);
            }

            if (!_dataSourcePushed)
            {
                // The same DataSet is given to the main report and to every subreport.
                _reportDocument.SetDataSource(_dataSource);
                _dataSourcePushed = true;
                // Copy parameters start at 0 and empty after each push.
                ResetParameters();
                foreach (ReportDocument subRpt in _reportDocument.Subreports)
                {
                    subRpt.SetDataSource(_dataSource);
                    _dataSourcePushed = true;
                    ResetParameters();
                }
            }

            try
            {
                _pageSettings.Landscape = _paperOrientation == PaperOrientation.Landscape;
                _reportDocument.PrintOptions.CopyFrom(_printerSettings, _pageSettings);
            }
            catch (Exception)
            {
            }
        }

        private void SetCopyNumberParameter(int copyNumber)
        {
            // Does nothing when the report has no CopyNumber parameter.
            SetParameterField("CopyNumber", copyNumber);
        }

        private void SetCopyNameParameter(string copyName)
        {
            SetParameterField("CopyName", copyName);
        }

        private void SetCopyNumber(int copyNumber)
        {
            SetParameters(copyNumber, GetCopyName(copyNumber));
        }

        private void SetParameters(int copyNumber, string copyName)
        {
            SetCopyNumberParameter(copyNumber);
            SetCopyNameParameter(copyName);
        }

        private void ResetParameters()
        {
            SetParameters(0, string.Empty);
        }

        /// <summary>
        /// Copies 1 to 3 get a fixed name and any other number gets an empty one: copy 4 prints
        /// with CopyNumber 4 and an empty CopyName.
        /// </summary>
        private static string GetCopyName(int copyNumber)
        {
            switch (copyNumber)
            {
                case 1:
                    return "Original";
                case 2:
                    return "Duplicado";
                case 3:
                    return "Triplicado";
            }
            return string.Empty;
        }

        private bool CanPrintMultipleCopies()
        {
            // Needs more than one copy and either an empty parameter cache or a CopyName field. A
            // report with CopyNumber but no CopyName caches one entry and gives a null lookup, so
            // it prints as a single job.
            return _allowMultipleCopies && _printerSettings.Copies > 1 && (_parameters.Count == 0 || GetParameterField("CopyName") != null);
        }

        private void SetParameterField(string fieldName, object fieldValue)
        {
            IParameterField pField = GetParameterField(fieldName);
            if (pField == null) return;
            // Existing values are cleared first, so each call leaves exactly one current value.
            pField.CurrentValues.Clear();
            pField.CurrentValues.AddValue(fieldValue);
        }

        private IParameterField GetParameterField(string fieldName)
        {
            // Hits are served from the cache; a null lookup is not cached, so a missing field is
            // looked up again on every call.
            if (_parameters.ContainsKey(fieldName))
                return (IParameterField)_parameters[fieldName];
            IParameterField pField = _reportDocument.ParameterFields[fieldName];
            if (pField == null) return null;
            _parameters.Add(fieldName, pField);
            return pField;
        }

        private void PrintMultipleCopies()
        {
            // Copies is left as it is, so a later Print prints the same number of copies.
            short copies = _printerSettings.Copies;
            // With Copies = 3 this sends three one-copy jobs named Original, Duplicado and
            // Triplicado, then sets the copy parameters back to 0 and empty.
            for (short copyNumber = 1; copyNumber <= copies; copyNumber++)
            {
                SetCopyNumber(copyNumber);
                _reportDocument.PrintToPrinter(1, _printerSettings.Collate,
                                               _printerSettings.FromPage, _printerSettings.ToPage);
            }
            ResetParameters();
        }

        private void PrintMultipleCopies(PrintManagerParameter[] parameters)
        {
            short copies = _printerSettings.Copies;
            for (short copyNumber = 1; copyNumber <= copies; copyNumber++)
            {
                SetCopyNumber(copyNumber);
                // Caller parameters are written after the copy ones, so a caller value for
                // CopyNumber or CopyName replaces the per-copy value.
                if (parameters.Length > 0)
                    SetParameters(parameters);
                _reportDocument.PrintToPrinter(1, _printerSettings.Collate,
                                               _printerSettings.FromPage, _printerSettings.ToPage);
            }
            // Only the copy parameters are reset; caller values stay in the document for later
            // prints.
            ResetParameters();
        }

        private void SetParameters(IEnumerable<PrintManagerParameter> parameters)
        {
            foreach (var parameter in parameters)
                SetParameterField(parameter.FieldName, parameter.FieldValue);
        }

        private void InitParameters()
        {
            // One shared empty-string value is added to each parameter that has no current value;
            // parameters that already hold a value keep it.
            ParameterDiscreteValue val = new ParameterDiscreteValue { Value = "" };
            if (_reportDocument.ParameterFields.Count == 0) return;
            foreach (ParameterField par in _reportDocument.ParameterFields)
            {
                if (par.CurrentValues.Count == 0)
                    par.CurrentValues.Add(val);
            }
        }

        private static void LogonToReport(ReportDocument reportDocument, string server, string database, string id, string password)
        {
            // Every table of the given document gets the same server, database, user and password;
            // callers pass each subreport in separately.
            foreach (CrystalDecisions.CrystalReports.Engine.Table tab in reportDocument.Database.Tables)
            {
                TableLogOnInfo logoninfo = tab.LogOnInfo;
                logoninfo.ConnectionInfo.ServerName = server;
                logoninfo.ConnectionInfo.DatabaseName = database;
                logoninfo.ConnectionInfo.UserID = id;
                logoninfo.ConnectionInfo.Password = password;
                tab.ApplyLogOnInfo(logoninfo);
            }
        }

        /// <summary>
        /// Like the other PrintDatabaseLogon, but caller parameters are written into named fields:
        /// once per copy in the multi-copy path, or once before the single job.
        /// </summary>
        public void PrintDatabaseLogon(string user, string password, string server, string database, params PrintManagerParameter[] parameters)
        {
            Debug.Assert(_reportFile != string.Empty, "Report file must be specified.");
            Debug.Assert(_printerSettings != null, "The printer settings must be specified.");

            if (_reportDocument == null)
            {
                _reportDocument = new ReportDocument();
                _reportDocument.Load(_reportFile);
            }

            LogonToReport(_reportDocument, server, database, user, password);

            ResetParameters();

            foreach (ReportDocument subRpt in _reportDocument.Subreports)
            {
                LogonToReport(subRpt, server, database, user, password);
                ResetParameters();
            }

            try
            {
                _pageSettings.Landscape = _paperOrientation == PaperOrientation.Landscape;
                _reportDocument.PrintOptions.CopyFrom(_printerSettings, _pageSettings);
            }
            catch (Exception)
            {
            }

            if (_allowMultipleCopies && CanPrintMultipleCopies())
            {
                PrintMultipleCopies(parameters);
                return;
            }
            _printerSettings.Copies = 1;

            // Caller values are set after the copy reset, so they reach the single job.
            if (parameters.Length > 0)
                SetParameters(parameters);
            _reportDocument.PrintToPrinter(_printerSettings.Copies, _printerSettings.Collate,
                                           _printerSettings.FromPage, _printerSettings.ToPage);
        }

        /// <summary>
        /// Caller parameters are set after the copy reset, so the preview shows CopyNumber 0 and an
        /// empty CopyName unless the caller passes those fields.
        /// </summary>
        public void PrintPreviewDatabaseLogon(string user, string password, string server, string database, params PrintManagerParameter[] parameters)
        {
            Debug.Assert(_reportFile != string.Empty, "Report file must be specified.");
            Debug.Assert(_printerSettings != null, "The printer settings must be specified.");

            if (_reportDocument == null)
            {
                _reportDocument = new ReportDocument();
                _reportDocument.Load(_reportFile);
            }

            LogonToReport(_reportDocument, server, database, user, password);

            ResetParameters();

            foreach (ReportDocument subRpt in _reportDocument.Subreports)
            {
                LogonToReport(subRpt, server, database, user, password);
                ResetParameters();
            }

            if (parameters.Length > 0)
                SetParameters(parameters);

            using (PrintPreviewXtraForm pForm = new PrintPreviewXtraForm())
            {
                pForm.Setup(_reportDocument);
                pForm.ShowDialog();
            }
        }
    }
}
