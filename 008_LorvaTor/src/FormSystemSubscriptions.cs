/*
 * Lists report-server subscriptions read straight from the SSRS SQL database named in
 * Program.settings, and acts on the rows the user has checked: change the owner, start the SQL
 * Agent job named by the schedule ID, delete, reactivate through the SSRS wrapper, or edit one
 * row's parameters by double-click. Each database action opens its own connection from the same
 * settings-based string, runs one command per checked row, and then calls ReloadSubscriptions,
 * which rebuilds the list and re-checks the previously checked IDs. Reactivation runs a
 * WaitProgress window on its own STA thread and one worker thread per checked row; workers report
 * progress through Invoke and each signals an AutoResetEvent that the UI thread blocks on.
 */
using System;
using System.Collections;
using System.Data;
using System.Data.SqlClient;
using System.Diagnostics;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;

namespace LorvaTor
{
    public partial class FormSystemSubscriptions : Form
    {
        /// <summary>
        /// Installed as the list's ListViewItemSorter in the constructor; listView_ColumnClick
        /// changes its column and order, and ReloadSubscriptions re-applies it after each refill.
        /// </summary>
        ListViewColumnSorter lvwColumnSorter;

        /// <summary>
        /// Progress window created and run on threadWait by worker_Wait; every other thread reaches
        /// it only through Invoke.
        /// </summary>
        WaitProgress wait;
        /// <summary>
        /// Incremented by each reactivation worker as it finishes and shown as the first number of
        /// the progress text.
        /// </summary>
        int threads_done;
        /// <summary>
        /// Number of checked rows at the start of a reactivation, shown by workers as the total.
        /// </summary>
        int max_threads;
        /// <summary>
        /// Set by worker_Wait once the progress window object exists; the reactivation handler
        /// spins on it before its first Invoke.
        /// </summary>
        bool WaitCreated;

        ThreadStart workerWait;
        Thread threadWait;

        public FormSystemSubscriptions()
        {
            InitializeComponent();

            // The sorter can only be attached after InitializeComponent, because the listView is
            // created there.
            lvwColumnSorter = new ListViewColumnSorter();
            this.listView.ListViewItemSorter = lvwColumnSorter;
        }

        private void refreshToolStripMenuItem_Click(object sender, EventArgs e)
        {
            ReloadSubscriptions();
        }

        private void FormSystemSubscriptions_Load(object sender, EventArgs e)
        {
            // Column order fixes the sub-item indexes used elsewhere: 0 is SubscriptionID (also
            // the item Text), 4 is ScheduleID and 7 is Parameters.
            this.listView.Columns.Add("SubscriptionID", 200);
            this.listView.Columns.Add("Path", 200);
            this.listView.Columns.Add("LastStatus", 80);
            this.listView.Columns.Add("LastRunTime", 80);
            this.listView.Columns.Add("ScheduleID", 200);
            this.listView.Columns.Add("StartDate", 80);
            this.listView.Columns.Add("Owner", 80);
            this.listView.Columns.Add("Parameters", 80);

            // With either setting empty the method returns before the owner submenu is filled and
            // before any reload, so the list stays empty.
            if (Program.settings.SSRSSqlDatabase.Length == 0 ||
                Program.settings.SSRSSqlServer.Length == 0)
            {
                MessageBox.Show("SSRS Sql Database/Server is niet ingesteld !", "", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            try
            {
                int connectionTimeout = 60;
                // Windows authentication with a 60-second connect timeout; pooling is off, so each
                // Close ends the physical connection.
                string connectionStringFormat = @"Data Source={0};Integrated Security=SSPI;Initial Catalog={1};Connection Timeout={2};pooling=false";
                string connectionString = String.Format(connectionStringFormat, Program.settings.SSRSSqlServer, Program.settings.SSRSSqlDatabase, connectionTimeout);
                SqlConnection con = new SqlConnection(connectionString);
                con.Open();

                // Each user name becomes a submenu item under the owner menu, all sharing
                // tsi_Click; the item's text is later passed as @owner.
                string sql = @"select [UserName] from [Users] order by 1";
                SqlCommand cmd = new SqlCommand(sql, con);
                cmd.CommandType = System.Data.CommandType.Text;
                SqlDataReader rdr = cmd.ExecuteReader();
                while (rdr.Read())
                {
                    ToolStripItem tsi = this.ToolStripMenuItemOwner.DropDownItems.Add(rdr[0].ToString());
                    tsi.Click += tsi_Click;
                }
                rdr.Close();

                con.Close();

                foreach (ColumnHeader ch in this.listView.Columns)
                {
                    // A width of -2 sizes each column to fit the larger of its header and its
                    // contents.
                    ch.Width = -2;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Fout", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

            // Reached after a failed owner query too, so the list is still loaded when only the
            // user lookup fails.
            ReloadSubscriptions();
        }

        /// <summary>
        /// Runs when a user name in the owner submenu is clicked: sets that user as owner of every
        /// checked subscription, looking the UserID up by name inside the update statement, then
        /// reloads.
        /// </summary>
        void tsi_Click(object sender, EventArgs e)
        {
            ToolStripItem toolItem = sender as ToolStripItem;
            try
            {
                int connectionTimeout = 60;
                string connectionStringFormat = @"Data Source={0};Integrated Security=SSPI;Initial Catalog={1};Connection Timeout={2};pooling=false";
                string connectionString = String.Format(connectionStringFormat, Program.settings.SSRSSqlServer, Program.settings.SSRSSqlDatabase, connectionTimeout);
                SqlConnection con = new SqlConnection(connectionString);
                con.Open();

                // One update per checked row on a single open connection; an exception stops the
                // loop with earlier rows already updated and shows the message.
                foreach (ListViewItem v in listView.CheckedItems)
                {
                    SqlCommand cmd = new SqlCommand(queryUpdateOwner, con);
                    cmd.CommandType = System.Data.CommandType.Text;
                    cmd.Parameters.AddWithValue("@owner", toolItem.Text);
                    cmd.Parameters.AddWithValue("@id", v.SubItems[0].Text);
                    cmd.ExecuteNonQuery();
                }
                con.Close();

                ReloadSubscriptions();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Fout", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

        }

        /// <summary>
        /// Remembers the checked subscription IDs, clears and refills the list from
        /// querySubscriptions, sorts it and re-checks those IDs; for example if rows A and C were
        /// checked and C no longer exists, only A comes back checked.
        /// </summary>
        void ReloadSubscriptions()
        {
            string[] items = null;
            if (listView.CheckedItems.Count > 0)
            {
                items = new string[listView.CheckedItems.Count];
                int i = 0;
                foreach (ListViewItem v in listView.CheckedItems)
                {
                    items[i++] = v.Text;
                }
            }
            // Cleared before the query runs, so on a connection or query failure the list is left
            // empty.
            listView.Items.Clear();
            try
            {
                int connectionTimeout = 60;
                string connectionStringFormat = @"Data Source={0};Integrated Security=SSPI;Initial Catalog={1};Connection Timeout={2};pooling=false";
                string connectionString = String.Format(connectionStringFormat, Program.settings.SSRSSqlServer, Program.settings.SSRSSqlDatabase, connectionTimeout);
                SqlConnection con = new SqlConnection(connectionString);
                con.Open();
                SqlCommand cmd = new SqlCommand(querySubscriptions, con);
                cmd.CommandType = System.Data.CommandType.Text;
                SqlDataReader rdr = cmd.ExecuteReader();
                while (rdr.Read())
                {
                    string subscriptionID = rdr["SubscriptionID"].ToString();
                    var item = listView.Items.Add(subscriptionID);
                    item.SubItems.Add(rdr["Path"].ToString());
                    item.SubItems.Add(rdr["LastStatus"].ToString());
                    // The query turns a NULL LastRunTime into '' inside isnull on a datetime
                    // column, which SQL Server converts to 1900-01-01, so the cast succeeds and
                    // such rows show that date.
                    item.SubItems.Add(((DateTime)rdr["LastRunTime"]).ToString());
                    item.SubItems.Add(rdr["ScheduleID"].ToString());
                    item.SubItems.Add(((DateTime)rdr["StartDate"]).ToString());
                    item.SubItems.Add(rdr["Owner"].ToString());
                    item.SubItems.Add(rdr["Parameters"].ToString());
                }
                rdr.Close();

                con.Close();

                foreach (ColumnHeader ch in this.listView.Columns)
                {
                    ch.Width = -2;
                }
                // Re-applies the sorter's current column and order so a chosen sort survives a
                // refresh.
                listView.Sort();

                // herstel selectie
                if (items != null)
                {
                    foreach (string item in items)
                    {
                        // FindItemWithText matches the first item whose text starts with the given
                        // string; full IDs are passed, so it finds the row with that ID.
                        ListViewItem v = listView.FindItemWithText(item);
                        if (v != null)
                        {
                            v.Checked = true;
                        }
                    }
                    if (listView.CheckedItems.Count > 0)
                    {
                        // Scrolls to the checked row that comes last in the current sort order.
                        int index = listView.CheckedItems[listView.CheckedItems.Count - 1].Index;
                        listView.EnsureVisible(index);
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Fout", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void buttonClose_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void listView_ColumnClick(object sender, ColumnClickEventArgs e)
        {
            // Determine if clicked column is already the column that is being sorted.
            if (e.Column == lvwColumnSorter.SortColumn)
            {
                // Reverse the current sort direction for this column.
                if (lvwColumnSorter.Order == System.Windows.Forms.SortOrder.Ascending)
                {
                    lvwColumnSorter.Order = System.Windows.Forms.SortOrder.Descending;
                }
                else
                {
                    lvwColumnSorter.Order = System.Windows.Forms.SortOrder.Ascending;
                }
            }
            else
            {
                // Set the column number that is to be sorted; default to ascending.
                lvwColumnSorter.SortColumn = e.Column;
                lvwColumnSorter.Order = System.Windows.Forms.SortOrder.Ascending;
            }

            // Perform the sort with these new sort options.
            this.listView.Sort();
        }

        /// <summary>
        /// Starts, for each checked row, the SQL Agent job named by its ScheduleID through
        /// msdb.dbo.sp_start_job, then reloads to show the new status.
        /// </summary>
        private void ToolStripMenuItemOpstarten_Click(object sender, EventArgs e)
        {
            try
            {
                int connectionTimeout = 60;
                string connectionStringFormat = @"Data Source={0};Integrated Security=SSPI;Initial Catalog={1};Connection Timeout={2};pooling=false";
                string connectionString = String.Format(connectionStringFormat, Program.settings.SSRSSqlServer, Program.settings.SSRSSqlDatabase, connectionTimeout);
                SqlConnection con = new SqlConnection(connectionString);
                con.Open();

                foreach (ListViewItem v in listView.CheckedItems)
                {
                    string sql;
                    // The three-part name reaches msdb although the connection's initial catalog
                    // is the SSRS database.
                    sql = "Execute msdb.dbo.sp_start_job @job";
                    SqlCommand cmd = new SqlCommand(sql, con);
                    cmd.CommandType = System.Data.CommandType.Text;
                    // SubItems[4] is the ScheduleID column.
                    cmd.Parameters.AddWithValue("@job", v.SubItems[4].Text);
                    cmd.ExecuteNonQuery();
                }
                con.Close();

                ReloadSubscriptions();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Fout", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void FormSystemSubscriptions_KeyDown(object sender, KeyEventArgs e)
        {
            // The form has KeyPreview on, so F5 reaches this handler even when the list has focus.
            if (e.KeyCode == Keys.F5)
            {
                ReloadSubscriptions();
            }
        }

        private void sluitenToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void verwijderenToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // One confirmation covers all checked rows; Cancel returns before any connection is
            // opened.
            if (MessageBox.Show("Verwijderen ?", "", MessageBoxButtons.OKCancel, MessageBoxIcon.Question) != DialogResult.OK)
            {
                return;
            }
            try
            {
                int connectionTimeout = 60;
                string connectionStringFormat = @"Data Source={0};Integrated Security=SSPI;Initial Catalog={1};Connection Timeout={2};pooling=false";
                string connectionString = String.Format(connectionStringFormat, Program.settings.SSRSSqlServer, Program.settings.SSRSSqlDatabase, connectionTimeout);
                SqlConnection con = new SqlConnection(connectionString);
                con.Open();

                foreach (ListViewItem v in listView.CheckedItems)
                {
                    string sql;
                    // Deletes only the row in Subscriptions; no other table is touched by this
                    // statement.
                    sql = "delete from [Subscriptions] where [SubscriptionID] = @id";
                    SqlCommand cmd = new SqlCommand(sql, con);
                    cmd.CommandType = System.Data.CommandType.Text;
                    cmd.Parameters.AddWithValue("@id", v.SubItems[0].Text);
                    cmd.ExecuteNonQuery();
                }
                con.Close();

                ReloadSubscriptions();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Fout", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void menuStrip1_ItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {
            // Runs when a top-level menu item is clicked, before its dropdown shows, so the three
            // row actions are enabled only while at least one row is checked; Refresh and
            // reactivation are not gated here.
            bool anyChecked = listView.CheckedItems.Count > 0;
            ToolStripMenuItemOpstarten.Enabled = anyChecked;
            ToolStripMenuItemVerwijderen.Enabled = anyChecked;
            ToolStripMenuItemOwner.Enabled = anyChecked;
        }

        private void ToolStripMenuItemOwner_Click(object sender, EventArgs e)
        {
        }

        private void ToolStripMenuItemOwner_DropDownOpened(object sender, EventArgs e)
        {
            // Writes a trace message each time the owner submenu opens.
            Trace.TraceInformation("dropdown");
        }

        private void buttonSelectAll_Click(object sender, EventArgs e)
        {
            foreach (ListViewItem li in listView.Items)
            {
                li.Checked = true;
            }
        }

        private void buttonDeselectAll_Click(object sender, EventArgs e)
        {
            foreach (ListViewItem li in listView.Items)
            {
                li.Checked = false;
            }
        }

        /// <summary>
        /// Runs on threadWait: builds the progress window centred over this form, raises
        /// WaitCreated, then Application.Run gives the window its own message loop until OnClose
        /// ends it. Centring example: form at X 100, width 800, window width 300 gives X = 100 +
        /// 250 = 350.
        /// </summary>
        void worker_Wait()
        {
            try
            {
                wait = new WaitProgress();
                wait.cancel = false;
                wait.Location = new Point(this.Location.X + (this.Width - wait.Width) / 2, this.Location.Y + (this.Height - wait.Height) / 2);
            }
            catch
            {
            }
            WaitCreated = true;
            Application.Run(wait);
        }

        /// <summary>
        /// Per-worker record: the thread, the event it signals when finished, the subscription it
        /// handles and its error text, empty meaning success.
        /// </summary>
        class SubscriptionWorkerInfo
        {
            public Thread thread;
            public AutoResetEvent are;
            public string error = "";
            public string SubscriptionID = "";
        }

        /// <summary>
        /// Reads the subscription's current properties through a new SSRS instance and writes them
        /// back unchanged with SetSubscription, after converting the extension settings' parameter
        /// values to a ParameterValue array.
        /// </summary>
        void worker_ReactivateSubscription(object parameter)
        {
            SubscriptionWorkerInfo wi = parameter as SubscriptionWorkerInfo;
            try
            {
                string subscriptionID = wi.SubscriptionID;

                SSRS ssrs = new SSRS();
                ssrs.SSRSInit(false, 5 * 60000);
                // retrieve current subscription parameters
                ReportService.ExtensionSettings extensionSettings;
                string description;
                ReportService.ActiveState activeState;
                string status;
                string eventType;
                string matchData;
                ReportService.ParameterValue[] parameters;
                ssrs.GetSubscriptionProperties(subscriptionID, out extensionSettings, out description, out activeState, out status, out eventType, out matchData, out parameters);

                ReportService.ParameterValue[] values = new ReportService.ParameterValue[extensionSettings.ParameterValues.Length];
                int i = 0;
                foreach (ReportService.ParameterValueOrFieldReference p in extensionSettings.ParameterValues)
                    values[i++] = p as ReportService.ParameterValue;
                // The properties are read and written back through this thread's own SSRS
                // instance.
                ssrs.SetSubscription(subscriptionID, description, values, matchData, parameters, extensionSettings);
            }
            catch (Exception ex)
            {
                // The error is stored rather than rethrown so the thread still counts itself and
                // signals its event; the trailing CRLF puts each worker's message on its own line
                // when joined.
                wi.error = ex.Message + "\r\n";
            }
            threads_done++;
            {
                string message = string.Format("Heractiveren subscription ({0}/{1}) ...", threads_done, max_threads);
                // Invoke runs the text update on the progress window's thread and blocks this
                // worker until it is done.
                wait.Invoke(new WaitProgress.SetText(wait.OnSetText), new Object[] { message });
            }

            // Must be reached for the UI thread's WaitOne loop to finish; it is the last step on
            // both the success and the error path.
            wi.are.Set();
        }

        /// <summary>
        /// Shows the progress window, starts one reactivation worker per checked row, waits for all
        /// of them, reports any collected errors and reloads the list.
        /// </summary>
        private void ToolStripMenuItemHeractiveren_Click(object sender, EventArgs e)
        {
            // Cleared before the window thread starts so the spin loop below waits for this run's
            // window, not a previous one.
            WaitCreated = false;
            string message = string.Format("Heractiveren subscription(s) ...");
            workerWait = new ThreadStart(worker_Wait);
            threadWait = new Thread(workerWait.Invoke);
            // WinForms windows need an STA thread for their message loop.
            threadWait.SetApartmentState(ApartmentState.STA);
            threadWait.Start();
            Thread.Sleep(1000);
            // volgende is nodig om te voorkomen dat bij "Queued Invoke Attempt" (call overlapping) melding verschijnt
            do { } while (WaitCreated == false);
            // Invoke needs the window's handle, which exists only after Application.Run has begun
            // showing it.
            do { } while (wait != null && !wait.IsHandleCreated);
            wait.Invoke(new WaitProgress.SetText(wait.OnSetText), new Object[] { message });
            // The marquee runs while the count of workers is still unknown to the window.
            wait.Invoke(new WaitProgress.SetMarquee(wait.OnSetMarquee), new Object[] { true });

            try
            {
                string error = "";

                threads_done = 0;
                // Read by the workers when they format their progress text.
                max_threads = listView.CheckedItems.Count;
                ArrayList arrSubscriptionWorkerInfo = new ArrayList();

                // One event per checked row; the counter m pairs each row's worker with its event.
                AutoResetEvent[] autoEvents = new AutoResetEvent[listView.CheckedItems.Count];
                for (int i = 0; i < autoEvents.Length; i++)
                    autoEvents[i] = new AutoResetEvent(false);

                int m = 0;
                foreach (ListViewItem v in listView.CheckedItems)
                {
                    var id = v.SubItems[0].Text;

                    SubscriptionWorkerInfo swi = new SubscriptionWorkerInfo();
                    swi.thread = new Thread(worker_ReactivateSubscription);
                    swi.SubscriptionID = id;
                    swi.are = autoEvents[m];
                    // Each worker starts at once, and the one-second pause below spaces the starts
                    // out, so five checked rows take about five seconds before the wait begins.
                    swi.thread.Start(swi);

                    arrSubscriptionWorkerInfo.Add(swi);

                    m++;

                    // Shows finished over started so far, e.g. (1/3) means one of three started
                    // workers has finished.
                    message = string.Format("Heractiveren subscription ({0}/{1}) ...", threads_done, m);
                    wait.Invoke(new WaitProgress.SetText(wait.OnSetText), new Object[] { message });

                    System.Threading.Thread.Sleep(1000);
                }

                // Wait for all threads to execute
                foreach (AutoResetEvent autoEvent in autoEvents)
                {
                    // An AutoResetEvent stays signalled until waited on, so waiting in array order
                    // still returns once every worker has called Set, whatever order they finish
                    // in.
                    autoEvent.WaitOne();
                }

                // check error
                foreach (SubscriptionWorkerInfo w in arrSubscriptionWorkerInfo)
                {
                    if (w.error.Length > 0)
                        error += w.error;
                }

                // The progress window is closed before any error box, so the message box is not
                // hidden behind it.
                wait.Invoke(new WaitProgress.SetClose(wait.OnClose));

                if (error.Length > 0)
                {
                    MessageBox.Show(error, "", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }

                // refresh ...
                ReloadSubscriptions();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Fout", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        string queryUpdateOwner = @"update [dbo].[Subscriptions]
set OwnerID = (select UserID from [dbo].[Users] where UserName = @owner) -- nieuwe owner naam
where [SubscriptionID] = @id";

        string querySubscriptions = @"declare @IdRpt as uniqueidentifier;                                          -- alle subscriptions
-- declare @IdRpt as uniqueidentifier = 'B1BC959B-1F62-42A1-90FD-BF0234D1E2D8'; -- met rapport ID

select
  isnull(c.[ItemID], '') as [ItemID]
, isnull(c.[Path], '') as [Path]
, isnull(s.[LastStatus], '') as [LastStatus]
, isnull(s.[LastRunTime], '') as [LastRunTime]
, isnull(s.[SubscriptionID], '') as [SubscriptionID]
, isnull(rj.[ScheduleID], '') as [ScheduleID]
, isnull(sj.[StartDate], '') as [StartDate]
, isnull(s.[MatchData], '') as [MatchData]
, isnull(s.[Parameters], '') as [Parameters]
, isnull(u.[UserName], '') as [Owner]
from  [dbo].[Subscriptions] as s
inner join [dbo].Catalog as c
on s.[Report_OID] = c.[ItemID]
inner join [dbo].[ReportSchedule] as rj
on s.[SubscriptionID] = rj.[SubscriptionID]
inner join [dbo].[Schedule] as sj
on rj.[ScheduleID] = sj.[ScheduleID]
inner join [dbo].[Users] as u
on u.[UserID] = s.[OwnerID]
where c.[Path] like '%Subscriptions%' and (@IdRpt is null or (s.[Report_OID] = @IdRpt and rj.[ReportID] = @IdRpt))";

        private void listView_SelectedIndexChanged(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Double-click edits the Parameters of the highlighted row, not the checked ones: the
        /// dialog opens with the current text, and OK writes it to the database and updates the
        /// cell in place without a full reload.
        /// </summary>
        private void listView_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            if (listView.SelectedItems.Count == 0)
            {
                return;
            }

            ListViewItem li = listView.SelectedItems[0];
            var id = li.SubItems[0].Text; // subscription id

            try
            {
                FormSubscriptionParameters dialog = new FormSubscriptionParameters();
                dialog.textBoxParameters.Text = li.SubItems[7].Text;
                if (dialog.ShowDialog() == DialogResult.OK)
                {
                    try
                    {
                        int connectionTimeout = 60;
                        string connectionStringFormat = @"Data Source={0};Integrated Security=SSPI;Initial Catalog={1};Connection Timeout={2};pooling=false";
                        string connectionString = String.Format(connectionStringFormat, Program.settings.SSRSSqlServer, Program.settings.SSRSSqlDatabase, connectionTimeout);
                        SqlConnection con = new SqlConnection(connectionString);
                        con.Open();

                        SqlCommand cmd = new SqlCommand(queryUpdateParameters, con);
                        cmd.CommandType = System.Data.CommandType.Text;
                        cmd.Parameters.AddWithValue("@id", id);
                        cmd.Parameters.AddWithValue("@parameters", dialog.textBoxParameters.Text);
                        cmd.ExecuteNonQuery();
                        con.Close();

                        // The cell is updated only after ExecuteNonQuery succeeds, so a failed
                        // update leaves the old text shown.
                        li.SubItems[7].Text = dialog.textBoxParameters.Text;
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show(ex.Message, "Fout", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

        }

        /// <summary>
        /// Stores the dialog text exactly as edited for the given SubscriptionID.
        /// </summary>
        string queryUpdateParameters = @"update [Subscriptions] set [Parameters] = @parameters where [SubscriptionID] = @id";
    }
}
