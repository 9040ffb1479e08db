using System.Collections.Generic;

namespace EvnoNo
{
    public partial class LoadLayoutXtraForm : DevExpress.XtraEditors.XtraForm
    {
        /// <summary>
        /// Lists the saved layouts of a list; LayoutName is the one chosen, the first by default.
        /// </summary>
        public LoadLayoutXtraForm()
        {
            InitializeComponent();
        }

        public List<string> Layouts
        {
            set
            {
                this.layoutsListBox.DataSource = value;
            }
        }

        public string LayoutName
        {
            get { return (string)this.layoutsListBox.SelectedItem ?? ""; }
        }
    }
}
