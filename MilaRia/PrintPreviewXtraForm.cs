/*
 * Shows a report modally in a docked viewer with its close, group tree, refresh, text search and
 * zoom buttons hidden. The report is either a document the caller has already loaded or one the
 * form builds itself from a file and a DataSet. The form owns and disposes only the document it
 * builds.
 */
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using CrystalDecisions.CrystalReports.Engine;
using CrystalDecisions.Windows.Forms;
using DevExpress.XtraEditors;

namespace MilaRia
{
    public class PrintPreviewXtraForm : XtraForm
    {
        private System.ComponentModel.IContainer components = null;
        /// <summary>
        /// Set only by the file-based Setup and left null when a caller's document is shown, which
        /// keeps Dispose away from that document.
        /// </summary>
        private ReportDocument _ownReportDocument;

        /// <summary>
        /// Exposes the viewer so callers can adjust it after construction.
        /// </summary>
        public CrystalReportViewer CrystalReportViewer
        {
            get { return crystalReportViewer; }
        }

        public PrintPreviewXtraForm()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Builds its own report document from a file and data, independent of PrintManager. The
        /// form closes and disposes that document when it is disposed.
        /// </summary>
        public void Setup(DataSet data, string reportFilePath)
        {
            ReportDocument rep = _ownReportDocument = new ReportDocument();
            rep.Load(reportFilePath);
            rep.SetDataSource(data);
            crystalReportViewer.ReportSource = rep;
        }

        public void Setup(ReportDocument reportDocument)
        {
            // PrintManager's preview methods show the form modally and dispose it straight after,
            // while the document stays open for their later prints.
            crystalReportViewer.ReportSource = reportDocument;
        }

        /// <summary>
        /// Disposes the designer container and the report document built by Setup from a file.
        /// A caller's document given to Setup is not disposed here.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            if (disposing && (_ownReportDocument != null))
            {
                _ownReportDocument.Close();
                _ownReportDocument.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the docked viewer and sets the window size, icon and title; the viewer field must
        /// exist before either Setup overload is called.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PrintPreviewXtraForm));
            this.crystalReportViewer = new CrystalDecisions.Windows.Forms.CrystalReportViewer();
            this.SuspendLayout();
            // 
            // crystalReportViewer
            // 
            this.crystalReportViewer.ActiveViewIndex = -1;
            this.crystalReportViewer.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.crystalReportViewer.Dock = System.Windows.Forms.DockStyle.Fill;
            this.crystalReportViewer.Location = new System.Drawing.Point(0, 0);
            this.crystalReportViewer.Name = "crystalReportViewer";
            this.crystalReportViewer.SelectionFormula = "";
            this.crystalReportViewer.ShowCloseButton = false;
            this.crystalReportViewer.ShowGroupTreeButton = false;
            this.crystalReportViewer.ShowRefreshButton = false;
            this.crystalReportViewer.ShowTextSearchButton = false;
            this.crystalReportViewer.ShowZoomButton = false;
            this.crystalReportViewer.Size = new System.Drawing.Size(583, 455);
            this.crystalReportViewer.TabIndex = 0;
            this.crystalReportViewer.ViewTimeSelectionFormula = "";
            // 
            // PrintPreviewXtraForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(583, 455);
            this.Controls.Add(this.crystalReportViewer);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "PrintPreviewXtraForm";
            this.Text = "Previsão de Impressão";
            this.ResumeLayout(false);

        }
        private CrystalReportViewer crystalReportViewer;
    }
}
