namespace EvnoNo
{
    partial class AboutXtraForm
    {
        /// <summary> 
        /// Variável de designer necessária.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Limpar os recursos que estão sendo usados.
        /// </summary>
        /// <param name="disposing">true se for necessário descartar os recursos gerenciados; caso contrário, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Código gerado pelo Windows Form Designer

        /// <summary> 
        /// Método necessário para suporte do Designer - não modifique 
        /// o conteúdo deste método com o editor de código.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AboutXtraForm));
            this.pictureEdit = new DevExpress.XtraEditors.PictureEdit();
            this.okSimpleButton = new DevExpress.XtraEditors.SimpleButton();
            this.siteHyperLinkEdit = new DevExpress.XtraEditors.HyperLinkEdit();
            this.emailHyperLinkEdit = new DevExpress.XtraEditors.HyperLinkEdit();
            this.versionLabelControl = new DevExpress.XtraEditors.LabelControl();
            this.copyrightLabelControl = new DevExpress.XtraEditors.LabelControl();
            this.productLabelControl = new DevExpress.XtraEditors.LabelControl();
            this.productSymbolLabelControl = new DevExpress.XtraEditors.LabelControl();
            ((System.ComponentModel.ISupportInitialize)(this.pictureEdit.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.siteHyperLinkEdit.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.emailHyperLinkEdit.Properties)).BeginInit();
            this.SuspendLayout();
            // 
            // pictureEdit
            // 
            this.pictureEdit.EditValue = ((object)(resources.GetObject("pictureEdit.EditValue")));
            this.pictureEdit.Location = new System.Drawing.Point(12, 12);
            this.pictureEdit.Name = "pictureEdit";
            this.pictureEdit.Properties.Appearance.BackColor = System.Drawing.Color.Transparent;
            this.pictureEdit.Properties.Appearance.Options.UseBackColor = true;
            this.pictureEdit.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.pictureEdit.Size = new System.Drawing.Size(110, 164);
            this.pictureEdit.TabIndex = 7;
            // 
            // okSimpleButton
            // 
            this.okSimpleButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.okSimpleButton.Location = new System.Drawing.Point(266, 153);
            this.okSimpleButton.Name = "okSimpleButton";
            this.okSimpleButton.Size = new System.Drawing.Size(75, 23);
            this.okSimpleButton.TabIndex = 8;
            this.okSimpleButton.Text = "OK";
            // 
            // siteHyperLinkEdit
            // 
            this.siteHyperLinkEdit.EditValue = "www.vendor.example";
            this.siteHyperLinkEdit.Location = new System.Drawing.Point(128, 125);
            this.siteHyperLinkEdit.Name = "siteHyperLinkEdit";
            this.siteHyperLinkEdit.Properties.AllowFocused = false;
            this.siteHyperLinkEdit.Properties.Appearance.BackColor = System.Drawing.Color.Transparent;
            this.siteHyperLinkEdit.Properties.Appearance.Options.UseBackColor = true;
            this.siteHyperLinkEdit.Properties.AppearanceFocused.BackColor = System.Drawing.Color.Transparent;
            this.siteHyperLinkEdit.Properties.AppearanceFocused.BorderColor = System.Drawing.Color.Transparent;
            this.siteHyperLinkEdit.Properties.AppearanceFocused.Options.UseBackColor = true;
            this.siteHyperLinkEdit.Properties.AppearanceFocused.Options.UseBorderColor = true;
            this.siteHyperLinkEdit.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.siteHyperLinkEdit.Size = new System.Drawing.Size(100, 18);
            this.siteHyperLinkEdit.TabIndex = 18;
            // 
            // emailHyperLinkEdit
            // 
            this.emailHyperLinkEdit.EditValue = "mailto:info@vendor.example";
            this.emailHyperLinkEdit.Location = new System.Drawing.Point(231, 125);
            this.emailHyperLinkEdit.Name = "emailHyperLinkEdit";
            this.emailHyperLinkEdit.Properties.AllowFocused = false;
            this.emailHyperLinkEdit.Properties.Appearance.BackColor = System.Drawing.Color.Transparent;
            this.emailHyperLinkEdit.Properties.Appearance.Options.UseBackColor = true;
            this.emailHyperLinkEdit.Properties.AppearanceFocused.BackColor = System.Drawing.Color.Transparent;
            this.emailHyperLinkEdit.Properties.AppearanceFocused.BackColor2 = System.Drawing.Color.Transparent;
            this.emailHyperLinkEdit.Properties.AppearanceFocused.BorderColor = System.Drawing.Color.Transparent;
            this.emailHyperLinkEdit.Properties.AppearanceFocused.Options.UseBackColor = true;
            this.emailHyperLinkEdit.Properties.AppearanceFocused.Options.UseBorderColor = true;
            this.emailHyperLinkEdit.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.emailHyperLinkEdit.Size = new System.Drawing.Size(110, 18);
            this.emailHyperLinkEdit.TabIndex = 17;
            this.emailHyperLinkEdit.TabStop = false;
            // 
            // versionLabelControl
            // 
            this.versionLabelControl.Location = new System.Drawing.Point(128, 87);
            this.versionLabelControl.Name = "versionLabelControl";
            this.versionLabelControl.Size = new System.Drawing.Size(74, 13);
            this.versionLabelControl.TabIndex = 16;
            this.versionLabelControl.Text = "Version 0.0.0.0";
            // 
            // copyrightLabelControl
            // 
            this.copyrightLabelControl.Location = new System.Drawing.Point(128, 106);
            this.copyrightLabelControl.Name = "copyrightLabelControl";
            this.copyrightLabelControl.Size = new System.Drawing.Size(213, 13);
            this.copyrightLabelControl.TabIndex = 15;
            this.copyrightLabelControl.Text = "Copyright © 2010 BRATAZA. All rights reserved.";
            // 
            // productLabelControl
            // 
            this.productLabelControl.Appearance.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.productLabelControl.Appearance.ForeColor = System.Drawing.Color.Black;
            this.productLabelControl.Appearance.Options.UseFont = true;
            this.productLabelControl.Appearance.Options.UseForeColor = true;
            this.productLabelControl.Location = new System.Drawing.Point(128, 68);
            this.productLabelControl.Name = "productLabelControl";
            this.productLabelControl.Size = new System.Drawing.Size(37, 13);
            this.productLabelControl.TabIndex = 14;
            this.productLabelControl.Text = "Product";
            // 
            // productSymbolLabelControl
            // 
            this.productSymbolLabelControl.Appearance.Font = new System.Drawing.Font("Webdings", 24F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(2)));
            this.productSymbolLabelControl.Appearance.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(227)))), ((int)(((byte)(108)))), ((int)(((byte)(10)))));
            this.productSymbolLabelControl.Appearance.Options.UseFont = true;
            this.productSymbolLabelControl.Appearance.Options.UseForeColor = true;
            this.productSymbolLabelControl.Location = new System.Drawing.Point(288, 38);
            this.productSymbolLabelControl.Name = "productSymbolLabelControl";
            this.productSymbolLabelControl.Size = new System.Drawing.Size(0, 33);
            this.productSymbolLabelControl.TabIndex = 19;
            // 
            // AboutXtraForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(353, 188);
            this.Controls.Add(this.productSymbolLabelControl);
            this.Controls.Add(this.siteHyperLinkEdit);
            this.Controls.Add(this.emailHyperLinkEdit);
            this.Controls.Add(this.versionLabelControl);
            this.Controls.Add(this.copyrightLabelControl);
            this.Controls.Add(this.productLabelControl);
            this.Controls.Add(this.okSimpleButton);
            this.Controls.Add(this.pictureEdit);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "AboutXtraForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Sobre";
            ((System.ComponentModel.ISupportInitialize)(this.pictureEdit.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.siteHyperLinkEdit.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.emailHyperLinkEdit.Properties)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private DevExpress.XtraEditors.PictureEdit pictureEdit;
        private DevExpress.XtraEditors.SimpleButton okSimpleButton;
        private DevExpress.XtraEditors.HyperLinkEdit siteHyperLinkEdit;
        private DevExpress.XtraEditors.HyperLinkEdit emailHyperLinkEdit;
        private DevExpress.XtraEditors.LabelControl versionLabelControl;
        private DevExpress.XtraEditors.LabelControl copyrightLabelControl;
        private DevExpress.XtraEditors.LabelControl productLabelControl;
        private DevExpress.XtraEditors.LabelControl productSymbolLabelControl;
    }
}
