namespace EvnoNo
{
    partial class SaveLayoutXtraForm
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Código gerado pelo Windows Form Designer

        private void InitializeComponent()
        {
            this.nameComboBox = new System.Windows.Forms.ComboBox();
            this.okSimpleButton = new DevExpress.XtraEditors.SimpleButton();
            this.cancelSimpleButton = new DevExpress.XtraEditors.SimpleButton();
            this.SuspendLayout();
            // 
            // nameComboBox
            // 
            this.nameComboBox.Location = new System.Drawing.Point(12, 12);
            this.nameComboBox.Name = "nameComboBox";
            this.nameComboBox.Size = new System.Drawing.Size(260, 21);
            this.nameComboBox.TabIndex = 0;
            // 
            // okSimpleButton
            // 
            this.okSimpleButton.Click += new System.EventHandler(this.okSimpleButton_Click);
            this.okSimpleButton.Location = new System.Drawing.Point(116, 45);
            this.okSimpleButton.Name = "okSimpleButton";
            this.okSimpleButton.Size = new System.Drawing.Size(75, 23);
            this.okSimpleButton.TabIndex = 1;
            this.okSimpleButton.Text = "OK";
            // 
            // cancelSimpleButton
            // 
            this.cancelSimpleButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelSimpleButton.Location = new System.Drawing.Point(197, 45);
            this.cancelSimpleButton.Name = "cancelSimpleButton";
            this.cancelSimpleButton.Size = new System.Drawing.Size(75, 23);
            this.cancelSimpleButton.TabIndex = 2;
            this.cancelSimpleButton.Text = "Cancelar";
            // 
            // SaveLayoutXtraForm
            // 
            this.AcceptButton = this.okSimpleButton;
            this.CancelButton = this.cancelSimpleButton;
            this.ClientSize = new System.Drawing.Size(284, 80);
            this.Controls.Add(this.nameComboBox);
            this.Controls.Add(this.okSimpleButton);
            this.Controls.Add(this.cancelSimpleButton);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SaveLayoutXtraForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Gravar perfil";
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.ComboBox nameComboBox;
        private DevExpress.XtraEditors.SimpleButton okSimpleButton;
        private DevExpress.XtraEditors.SimpleButton cancelSimpleButton;
    }
}
