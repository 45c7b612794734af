/*
 * Fills a checkbox list of the report server's jobs from Program.ssrs whenever the form turns
 * visible or Vernieuwen is clicked, and cancels the checked jobs by the JobID held in each row's
 * first column.
 */
using System;
using System.Windows.Forms;

namespace LorvaTor
{
    /// <summary>
    /// Lists the jobs running on the report server and cancels the checked ones. FormReports
    /// creates one instance before the server connection exists and shows it again each time,
    /// so the list is read when the form becomes visible and closing only hides it.
    /// </summary>
    public partial class FormMonitor : Form
    {
        public FormMonitor()
        {
            InitializeComponent();
        }

        private void FormMonitor_VisibleChanged(object sender, EventArgs e)
        {
            if (Visible)
                RefreshJobs();
        }

        private void RefreshJobs()
        {
            // Cleared before the call, so a failed or null result leaves an empty list rather than
            // stale rows.
            listViewJobs.Items.Clear();
            try
            {
                Program.ssrs.ListJobsAsync();
                ReportService.Job[] jobs = Program.ssrs.ListJobs();
                if (jobs != null)
                {
                    foreach (ReportService.Job job in jobs)
                    {
                        // The JobID becomes the item's Text, which buttonCancelJob_Click passes to
                        // CloseJob; the sub-items follow the designer's column order.
                        ListViewItem item = listViewJobs.Items.Add(job.JobID);
                        item.SubItems.Add(job.Name);
                        item.SubItems.Add(job.Path);
                        item.SubItems.Add(job.User);
                        item.SubItems.Add(job.StartDateTime.ToString());
                        item.SubItems.Add(job.Status.ToString());
                        item.SubItems.Add(job.Action.ToString());
                    }
                }
            }
            catch (Exception ex)
            {
                // The exception is logged and then shown, and the list stays empty.
                Program.Log(ex);
                MessageBox.Show(ex.Message, "Fout", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void buttonRefresh_Click(object sender, EventArgs e)
        {
            RefreshJobs();
        }

        private void buttonCancelJob_Click(object sender, EventArgs e)
        {
            // Only checked rows count, not the selected row; with none checked no prompt appears.
            if (listViewJobs.CheckedItems.Count == 0)
                return;
            if (MessageBox.Show("Geselecteerde jobs annuleren ?", "", MessageBoxButtons.OKCancel, MessageBoxIcon.Question) != DialogResult.OK)
                return;
            foreach (ListViewItem item in listViewJobs.CheckedItems)
            {
                Program.ssrs.CloseJob(item.Text);
            }
            // The list is read again so that the closed jobs no longer show.
            RefreshJobs();
        }

        private void buttonClose_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void FormMonitor_FormClosing(object sender, FormClosingEventArgs e)
        {
            // A user close, including buttonClose, is turned into Hide; other close reasons let
            // the form really close.
            if (e.CloseReason == CloseReason.UserClosing)
            {
                e.Cancel = true;
                Hide();
            }
        }
    }
}
