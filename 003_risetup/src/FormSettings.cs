using System.Windows.Forms;

namespace risetup
{
    /// <summary>
    /// Edits the anaSettings rows bound to the grid; FormSetup writes the table back after OK.
    /// </summary>
    public partial class FormSettings : Form
    {
        public FormSettings()
        {
            InitializeComponent();
        }
    }
}
