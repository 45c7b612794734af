using System;
using System.Windows.Forms;

namespace LorvaTor
{
    /// <summary>
    /// Asks the name of the SQL Server Agent job that FormExport creates for an export.
    /// </summary>
    public partial class FormSqlJob : Form
    {
        public string SqlJobName;

        public FormSqlJob()
        {
            InitializeComponent();
        }

        private void buttonOK_Click(object sender, EventArgs e)
        {
            SqlJobName = textBoxJobName.Text;
        }
    }
}
