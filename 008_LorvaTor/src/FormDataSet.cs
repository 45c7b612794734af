using System;
using System.Windows.Forms;

namespace LorvaTor
{
    /// <summary>
    /// Shows a data set's query for editing: the report's data set (rds) or a file of the datasets
    /// folder (DataSetFile). OK keeps the edited query in rds; Opslaan also writes the data set
    /// as a file of the datasets folder, for an export from the command line or a SQL job.
    /// </summary>
    public partial class FormDataSet : Form
    {
        public ReportDataSet rds;
        public string DataSetFile = "";

        public FormDataSet()
        {
            InitializeComponent();
        }

        private void FormDataSet_Load(object sender, EventArgs e)
        {
            if (rds == null)
            {
                rds = new ReportDataSet((ReportInstance)null);
                if (DataSetFile.Length > 0 && !rds.LoadDataSet(DataSetFile))
                {
                    MessageBox.Show(string.Format("DataSet {0} is niet aanwezig", DataSetFile), "", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
            textBoxName.Text = rds.Name;
            textBoxQuery.Text = (rds.DataSetQuery ?? "").Replace("\r\n", "\n").Replace("\n", "\r\n");
            textBoxFile.Text = DataSetFile.Length > 0 ? DataSetFile : rds.Name + ".xml";
        }

        private void buttonSave_Click(object sender, EventArgs e)
        {
            rds.DataSetQuery = textBoxQuery.Text;
            try
            {
                rds.SaveDataSet(textBoxFile.Text);
                MessageBox.Show(string.Format("DataSet {0} is opgeslagen.", textBoxFile.Text), "", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void buttonOK_Click(object sender, EventArgs e)
        {
            rds.DataSetQuery = textBoxQuery.Text;
        }
    }
}
