using System;
using System.Windows.Forms;

namespace risetup
{
    /// <summary>
    /// Shows the cube processing's progress: FormSetup fills the tree from the trace events and
    /// copies the latest node's title to the label.
    /// </summary>
    public partial class FormProcess : Form
    {
        private FormSetup formSetup;

        public FormProcess()
        {
            InitializeComponent();
        }

        public FormProcess(FormSetup formSetup)
            : this()
        {
            this.formSetup = formSetup;
        }

        /// <summary>
        /// Cancels the processing's XMLA session once; the button is enabled again when the
        /// trace ends.
        /// </summary>
        private void buttonCancel_Click(object sender, EventArgs e)
        {
            buttonCancel.Enabled = false;
            formSetup.CancelProcessing();
        }
    }
}
