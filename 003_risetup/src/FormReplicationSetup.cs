/*
 * Reads company names from the [Company] table of the database picked on the owning FormSetup and
 * shows them in a checked list. The list is used to choose companies for replication. Refresh
 * builds the connection from the setup form's server, database and timeout, then fills the list.
 * It pre-checks the setup form's current company and every name in its company collection,
 * comparing with dots turned into underscores. Showing or hiding the form loads the list only
 * while it is empty, the Refresh button always reloads it, and the ItemCheck handler keeps the
 * current company ticked.
 */
using System;
using System.Data;
using System.Linq;
using System.Windows.Forms;

namespace risetup
{
    public partial class FormReplicationSetup : Form
    {
        FormSetup formSetup;

        public FormReplicationSetup(FormSetup formSetup)
        {
            this.formSetup = formSetup;
            InitializeComponent();
        }

        private void buttonApply_Click(object sender, EventArgs e)
        {
            // Hiding instead of closing keeps this instance and its ticked items for the next time
            // it is shown.
            this.Hide();
        }

        private void FormReplicationSetup_VisibleChanged(object sender, EventArgs e)
        {
            Refresh(false);
        }

        //=============================================================================================
        public void Refresh(bool full)
        //=============================================================================================
        {
            // Without both a server and a database no connection string can be built, so the list
            // is left as it is.
            if (this.formSetup.comboBoxServerRE.Text.Length == 0 || this.formSetup.comboBoxDbRE.Text.Length == 0)
            {
                return;
            }

            //Check for Prevent Refresh;
            if (!full)
            {
                // A non-full refresh keeps the existing items and the user's ticks, so re-showing
                // the form loses nothing.
                if (this.checkedListBoxCompany.Items.Count > 0)
                {
                    return;
                }
            }

            System.Data.SqlClient.SqlConnection cnn = null;
            string query = "select Name from [Company]";

            try
            {
                // Clearing first stops a forced refresh from adding duplicates, but user ticks are
                // replaced by the default ones.
                this.checkedListBoxCompany.Items.Clear();

                //Company
                string strConnectionCompany = 
                    string.Format(this.formSetup.SQLConnectionString, 
                        this.formSetup.comboBoxServerRE.Text, 
                        this.formSetup.comboBoxDbRE.Text,
                        this.formSetup.SQLConnectionTimeout);

                cnn = new System.Data.SqlClient.SqlConnection(strConnectionCompany);
                cnn.Open();
                using (System.Data.SqlClient.SqlCommand sqlCom = new System.Data.SqlClient.SqlCommand(query, cnn))
                {
                    using (System.Data.SqlClient.SqlDataReader dtr = sqlCom.ExecuteReader())
                    {
                        while (dtr.Read())
                        {
                            string companyName = dtr[0] as string;

                            // Items are stored with dots as underscores, e.g. "A.B" shows as
                            // "A_B", which is the form every comparison here uses.
                            int index = this.checkedListBoxCompany.Items.Add(companyName.Replace(".", "_"));

                            //Check default Company
                            if (companyName.Replace(".", "_") == this.formSetup.comboBoxCompany.Text.Replace(".", "_"))
                            {
                                this.checkedListBoxCompany.SetItemChecked(index, true);
                            }
                            //Check from Collection
                            foreach (string checkCompany in this.formSetup.m_company_collection)
                            {
                                if (companyName.Replace(".", "_") == checkCompany.Replace(".", "_"))
                                {
                                    this.checkedListBoxCompany.SetItemChecked(index, true);
                                }
                            }
                        }

                        dtr.Close();
                    }
                }

                cnn.Close();
            }
            catch (Exception ex)
            {
                // On any failure the connection is closed if still open and the message is shown,
                // and the list may stay partly filled.
                if (cnn != null && cnn.State == ConnectionState.Open)
                {
                    cnn.Close();
                }

                MessageBox.Show(ex.Message);
            }
        }

        //=============================================================================================
        private void buttonRefresh_Click(object sender, EventArgs e)
        //=============================================================================================
        {
            Refresh(true);
        }

        private void checkedListBoxCompany_ItemCheck(object sender, ItemCheckEventArgs e)
        {
            // ItemCheck fires before the state changes, so forcing e.NewValue back to Checked
            // cancels an untick of the current company.
            string sel_item = this.checkedListBoxCompany.GetItemText(this.checkedListBoxCompany.Items[e.Index]);

            if (sel_item == this.formSetup.comboBoxCompany.Text.Replace(".", "_"))
            {
                if (e.NewValue != CheckState.Checked)
                {
                    MessageBox.Show("Een geselecteerd RE-Company kun je niet uitvinken !");
                }

                e.NewValue = CheckState.Checked;
            }
        }
    }
}
