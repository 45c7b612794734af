using System;
using System.Windows.Forms;

namespace risetup
{
    /// <summary>
    /// The splash shown while FormSetup loads; it paints at once, as the load runs before the
    /// message loop gets to it.
    /// </summary>
    public partial class FormWait : Form
    {
        public FormWait()
        {
            InitializeComponent();
        }

        private void FormWait_VisibleChanged(object sender, EventArgs e)
        {
            if (Visible)
                Refresh();
        }
    }
}
