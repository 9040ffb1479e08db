namespace EvnoNo
{
    partial class LoadLayoutXtraForm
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
            this.layoutsListBox = new System.Windows.Forms.ListBox();
            this.okSimpleButton = new DevExpress.XtraEditors.SimpleButton();
            this.cancelSimpleButton = new DevExpress.XtraEditors.SimpleButton();
            this.SuspendLayout();
            // 
            // layoutsListBox
            // 
            this.layoutsListBox.Location = new System.Drawing.Point(12, 12);
            this.layoutsListBox.Name = "layoutsListBox";
            this.layoutsListBox.Size = new System.Drawing.Size(260, 160);
            this.layoutsListBox.TabIndex = 0;
            // 
            // okSimpleButton
            // 
            this.okSimpleButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.okSimpleButton.Location = new System.Drawing.Point(116, 180);
            this.okSimpleButton.Name = "okSimpleButton";
            this.okSimpleButton.Size = new System.Drawing.Size(75, 23);
            this.okSimpleButton.TabIndex = 1;
            this.okSimpleButton.Text = "OK";
            // 
            // cancelSimpleButton
            // 
            this.cancelSimpleButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelSimpleButton.Location = new System.Drawing.Point(197, 180);
            this.cancelSimpleButton.Name = "cancelSimpleButton";
            this.cancelSimpleButton.Size = new System.Drawing.Size(75, 23);
            this.cancelSimpleButton.TabIndex = 2;
            this.cancelSimpleButton.Text = "Cancelar";
            // 
            // LoadLayoutXtraForm
            // 
            this.AcceptButton = this.okSimpleButton;
            this.CancelButton = this.cancelSimpleButton;
            this.ClientSize = new System.Drawing.Size(284, 215);
            this.Controls.Add(this.layoutsListBox);
            this.Controls.Add(this.okSimpleButton);
            this.Controls.Add(this.cancelSimpleButton);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "LoadLayoutXtraForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Abrir perfil";
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.ListBox layoutsListBox;
        private DevExpress.XtraEditors.SimpleButton okSimpleButton;
        private DevExpress.XtraEditors.SimpleButton cancelSimpleButton;
    }
}
