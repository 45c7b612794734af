/*
 * Shows a dialog where the user ticks replication articles in a checked list, which is internal so
 * the owning code can fill it and read the ticks. Check Schemas turns the ticked names into a SQL
 * filter, runs FormSetup.ReplicationCheckSchemas and opens its text output in Notepad. Apply
 * stores the initial-replication checkbox in init_replication and closes with OK, while Cancel
 * closes with Cancel.
 */
using System;
using System.Data.SqlClient;
using System.Windows.Forms;

namespace risetup
{
    public partial class FormArticles : Form
    {
        /// <summary>
        /// The owning setup form, used here only to run the schema check.
        /// </summary>
        private FormSetup formSetup;
        public bool init_replication = true;

        public FormArticles(FormSetup formSetup)
        {
            InitializeComponent();
            this.formSetup = formSetup;
        }

        private void buttonSelectAll_Click(object sender, EventArgs e)
        {
            try
            {
                for (int i = 0; i < checkedListBoxArticles.Items.Count; i++)
                {
                    checkedListBoxArticles.SetItemCheckState(i, CheckState.Checked);
                }
            }
            catch (Exception)
            {
            }
        }

        private void buttonDeselectAll_Click(object sender, EventArgs e)
        {
            try
            {
                for (int i = 0; i < checkedListBoxArticles.Items.Count; i++)
                {
                    checkedListBoxArticles.SetItemCheckState(i, CheckState.Unchecked);
                }
            }
            catch (Exception)
            {
            }
        }

        private void buttonClose_Click(object sender, EventArgs e)
        {
            // The checkbox value is copied into the public field before closing, so the caller can
            // read it after the dialog returns. Setting OK here overrides the Cancel result the
            // designer assigns to this button.
            init_replication = checkBoxInitieel.Checked;
            this.DialogResult = DialogResult.OK;
            Close();
        }

        private void buttonCheckSchemas_Click(object sender, EventArgs e)
        {
            string conditions = "";
            bool first = true;
            foreach (string item in checkedListBoxArticles.CheckedItems)
            {
                if (first)
                {
                    first = false;
                }
                else
                {
                    conditions += ", ";
                }
                // Single quotes are doubled so each name is a valid SQL literal. For example,
                // ticking x and o'y yields where [article] in ('x', 'o''y').
                conditions += string.Format("'{0}'", item.Replace("'", "''"));
            }
            // With nothing ticked, no filter is built and no check runs.
            if (conditions.Length > 0)
            {
                conditions = conditions.Insert(0, "where [article] in (");
                conditions += ")";

                string outputfulltext = "";
                formSetup.ReplicationCheckSchemas(conditions, ref outputfulltext, false);

                // The collected output is written to a new temp file, which Notepad then opens.
                string file = System.IO.Path.GetTempFileName();
                System.IO.File.WriteAllText(file, outputfulltext);
                System.Diagnostics.Process.Start("notepad", file);
            }
        }

        private void buttonCancel_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
            Close();
        }

        private void checkBoxInitieel_CheckedChanged(object sender, EventArgs e)
        {

        }

        private void FormArticles_Load(object sender, EventArgs e)
        {
            // Resets the initial-replication box to ticked each time the dialog loads, whatever
            // state it was left in.
            checkBoxInitieel.Checked = true;
        }
    }
}
