/*
 * A dialog that closes on OK only through its click handler, because the OK button has no
 * DialogResult of its own. Setting DialogResult to OK ends ShowDialog. Returning without setting
 * it leaves the form open after the warning.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace EvnoNo
{
    public partial class SaveLayoutXtraForm : DevExpress.XtraEditors.XtraForm
    {
        /// <summary>
        /// Offers the existing layouts and takes a name; an empty name is refused and the dialog
        /// stays open.
        /// </summary>
        public SaveLayoutXtraForm()
        {
            InitializeComponent();
        }

        public IWin32Window OwnerWindow { get; set; }

        public List<string> Layouts
        {
            set
            {
                // Clearing first lets a second assignment replace the names rather than add to
                // them.
                this.nameComboBox.Items.Clear();
                this.nameComboBox.Items.AddRange(value.ToArray());
            }
        }

        public string LayoutName
        {
            // Trimmed, so a name made only of spaces counts as empty and " A " is saved as "A".
            get { return this.nameComboBox.Text.Trim(); }
        }

        private void okSimpleButton_Click(object sender, EventArgs e)
        {
            if (LayoutName != "")
            {
                this.DialogResult = DialogResult.OK;
                return;
            }

            // OwnerWindow is the message box's owner; if it was never set, the box is shown
            // without one.
            MessageBox.Show(OwnerWindow, "Indique o nome do perfil.", this.Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }
    }
}
