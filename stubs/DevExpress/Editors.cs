// Stand-in for DevExpress XtraEditors: Windows Forms controls on which the Appearance and Properties settings take effect.
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors.Controls;

namespace DevExpress.XtraEditors.Controls
{
    public enum BorderStyles { Default, NoBorder }
}

namespace DevExpress.XtraEditors
{
    public class XtraForm : Form
    {
    }

    public class SimpleButton : Button
    {
    }

    public class LabelControl : Label
    {
        public LabelControl()
        {
            AutoSize = true;
            BackColor = Color.Transparent;
            Appearance = new AppearanceObject(this);
        }

        public AppearanceObject Appearance { get; }
    }

    /// <summary>The Properties of an editor: its settings, applied to the control that owns them.</summary>
    public class RepositoryItem : ISupportInitialize
    {
        private readonly Action<BorderStyle> _setBorder;
        private BorderStyles _borderStyle;

        internal RepositoryItem(Control owner, Action<BorderStyle> setBorder)
        {
            _setBorder = setBorder;
            Appearance = new AppearanceObject(owner);
        }

        public AppearanceObject Appearance { get; }
        public AppearanceObject AppearanceFocused { get; } = new AppearanceObject();
        public bool AllowFocused { get; set; } = true;
        public string EditMask { get; set; }
        public FormatInfo DisplayFormat { get; } = new FormatInfo();

        public BorderStyles BorderStyle
        {
            get => _borderStyle;
            set { _borderStyle = value; _setBorder(value == BorderStyles.NoBorder ? System.Windows.Forms.BorderStyle.None : System.Windows.Forms.BorderStyle.Fixed3D); }
        }

        public void BeginInit() { }
        public void EndInit() { }
    }

    public class PictureEdit : PictureBox
    {
        private object _editValue;

        public PictureEdit()
        {
            SizeMode = PictureBoxSizeMode.Zoom;
            Properties = new RepositoryItem(this, b => BorderStyle = b);
        }

        public RepositoryItem Properties { get; }

        public object EditValue
        {
            get => _editValue;
            set
            {
                _editValue = value;
                Image = value as Image;
            }
        }
    }

    public class HyperLinkEdit : LinkLabel
    {
        public HyperLinkEdit()
        {
            Properties = new RepositoryItem(this, b => BorderStyle = b);
        }

        public RepositoryItem Properties { get; }

        public object EditValue { get => Text; set => Text = Convert.ToString(value); }
    }

    /// <summary>Shows its EditValue through Properties.DisplayFormat.</summary>
    public class CalcEdit : TextBox
    {
        private object _editValue;

        public CalcEdit()
        {
            Properties = new RepositoryItem(this, b => BorderStyle = b);
            Properties.DisplayFormat.Changed = () => Text = Properties.DisplayFormat.Format(_editValue);
        }

        public RepositoryItem Properties { get; }

        /// <summary>
        /// Typing here changes only Text, so EditValue keeps the last value set in code, and
        /// EditMask is never applied. A DevExpress CalcEdit parses edits into EditValue and offers
        /// a popup calculator.
        /// </summary>
        public object EditValue
        {
            get => _editValue;
            set { _editValue = value; Text = Properties.DisplayFormat.Format(value); }
        }
    }
}
