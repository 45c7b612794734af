using System;
using System.Windows.Forms;

namespace risetup
{
    /// <summary>
    /// Chooses the publication whose articles are set; FormSetup fills the list before showing
    /// it and reads the chosen item after OK.
    /// </summary>
    public partial class FormPublications : Form
    {
        public FormPublications()
        {
            InitializeComponent();
        }

        private void FormPublications_Load(object sender, EventArgs e)
        {
            if (comboBoxPublication.Items.Count > 0)
                comboBoxPublication.SelectedIndex = 0;
        }
    }
}
