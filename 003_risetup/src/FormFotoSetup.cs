using System;
using System.Windows.Forms;

namespace risetup
{
    /// <summary>
    /// The foto module's settings. FormSetup sets the network location and the copy flag from
    /// the registry before showing it and reads all values back after OK.
    /// </summary>
    public partial class FormFotoSetup : Form
    {
        public string netwerk_lokatie = "";
        public bool copycmd;
        public string iis_lokatie = "";
        public bool iisloc;
        public bool foto_sp_post_processing;

        public FormFotoSetup()
        {
            InitializeComponent();
        }

        private void FormFotoSetup_Load(object sender, EventArgs e)
        {
            textBoxNetwerkLokatie.Text = netwerk_lokatie;
            checkBoxCopycmd.Checked = copycmd;
            textBoxIisLokatie.Text = iis_lokatie;
            checkBoxIisloc.Checked = iisloc;
            checkBoxSpPostProcessing.Checked = foto_sp_post_processing;
            textBoxIisLokatie.Enabled = iisloc;
        }

        private void checkBoxIisloc_CheckedChanged(object sender, EventArgs e)
        {
            textBoxIisLokatie.Enabled = checkBoxIisloc.Checked;
        }

        /// <summary>
        /// The values are copied back only here, so Cancel leaves them unchanged.
        /// </summary>
        private void buttonOK_Click(object sender, EventArgs e)
        {
            netwerk_lokatie = textBoxNetwerkLokatie.Text;
            copycmd = checkBoxCopycmd.Checked;
            iis_lokatie = textBoxIisLokatie.Text;
            iisloc = checkBoxIisloc.Checked;
            foto_sp_post_processing = checkBoxSpPostProcessing.Checked;
            DialogResult = DialogResult.OK;
        }
    }
}
