/*
 * Lets a caller restyle the about dialog before showing it. Write-only properties copy text, font,
 * colour and position from an AboutLabelControl onto the product and symbol labels, and build the
 * version label text, overwriting the placeholders that InitializeComponent set.
 */
using System.Drawing;
using System.Windows.Forms;
using Microsoft.Win32;
using BelbeRel;
using System;

namespace EvnoNo
{
    public partial class AboutXtraForm : DevExpress.XtraEditors.XtraForm
    {
        public AboutXtraForm()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Write-only. Set it after construction, because the constructor's InitializeComponent
        /// would otherwise reset these four values; a null value throws on its first read.
        /// </summary>
        public AboutLabelControl Product
        {
            set
            {
                this.productLabelControl.Text = value.Text;
                this.productLabelControl.Appearance.Font = value.Font;
                this.productLabelControl.Appearance.ForeColor = value.ForeColor;
                this.productLabelControl.Location = value.Location;
            }
        }

        public AboutLabelControl ProductSymbol
        {
            set
            {
                this.productSymbolLabelControl.Text = value.Text;
                this.productSymbolLabelControl.Appearance.Font = value.Font;
                this.productSymbolLabelControl.Appearance.ForeColor = value.ForeColor;
                this.productSymbolLabelControl.Location = value.Location;
            }
        }

        public string Version
        {
            set
            {
                this.versionLabelControl.Text = "Versão " + value;
            }
        }
    }
}
