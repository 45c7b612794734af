using System.Windows.Forms;

namespace risetup
{
    /// <summary>
    /// Shows the parallel index build: FormSetup lists each running index operation and
    /// counts them in the label.
    /// </summary>
    public partial class FormIndexes : Form
    {
        public FormIndexes()
        {
            InitializeComponent();
        }
    }
}
