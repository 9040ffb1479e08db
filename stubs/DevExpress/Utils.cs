// Stand-in for DevExpress (formats, appearances, summaries, export options): written from the callers in this project.
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace DevExpress.Utils
{
    public enum FormatType { None, Numeric }

    public class FormatInfo
    {
        private string _formatString = "";
        private FormatType _formatType;
        internal Action Changed;

        public string FormatString { get => _formatString; set { _formatString = value; Changed?.Invoke(); } }
        public FormatType FormatType { get => _formatType; set { _formatType = value; Changed?.Invoke(); } }

        public string Format(object value)
        {
            if (value == null || value is DBNull) return "";
            // FormatType is ignored here, so any FormatString is applied to any IFormattable
            // value. DevExpress applies it only when FormatType is not None.
            if (_formatString == "" || !(value is IFormattable)) return value.ToString();
            return ((IFormattable)value).ToString(_formatString, null);
        }
    }

    public class AppearanceOptions
    {
        public bool UseFont { get; set; }
        public bool UseForeColor { get; set; }
        public bool UseBackColor { get; set; }
        public bool UseBorderColor { get; set; }
    }

    /// <summary>Font and colours; those set on a control's appearance take effect on that control.</summary>
    public class AppearanceObject
    {
        private readonly Control _owner;
        private Font _font;
        private Color _foreColor, _backColor;

        public AppearanceObject(Control owner = null) { _owner = owner; }

        public AppearanceOptions Options { get; } = new AppearanceOptions();
        public Font Font { get => _font; set { _font = value; if (_owner != null) _owner.Font = value; } }
        public Color ForeColor { get => _foreColor; set { _foreColor = value; if (_owner != null) _owner.ForeColor = value; } }
        public Color BackColor { get => _backColor; set { _backColor = value; if (_owner != null) _owner.BackColor = value; } }
        public Color BackColor2 { get; set; }
        public Color BorderColor { get; set; }
    }
}

namespace DevExpress.Data
{
    public enum SummaryItemType { Sum, Average, None }
}

namespace DevExpress.XtraExport
{
    public class ExportTxtProvider
    {
        public ExportTxtProvider(Stream stream) { Stream = stream; }
        public Stream Stream { get; }
        public string Separator { get; set; } = "\t";
    }
}

namespace DevExpress.XtraPrinting
{
    public enum TextExportMode { Value }

    public class XlsExportOptions
    {
        /// <summary>The export writes raw values, as TextExportMode.Value asks.</summary>
        public XlsExportOptions(TextExportMode textExportMode) { }
    }
}
