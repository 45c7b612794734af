/*
 * Drives the setup form while installation steps run. It updates a tree of progress nodes from a
 * trace on the Analysis Services server and tracks parallel index jobs. It polls replication agent
 * status and writes time-stamped output per step. It also moves the step highlight, restores saved
 * settings from the registry and runs SQL scripts split on GO lines. Several steps block on an
 * AutoResetEvent held in waitHandles or waitIndexHandles until a UI-side method sets it.
 * timer_Tick and OnEndBuildIndex do that setting, while RunQueryEdit hands errors to the UI
 * through form.Invoke before it waits. Pairs such as OnStartTrace/OnEndTrace,
 * OnBeginOutput/OnEndOutput and OnStartInstall/OnEndInstall share fields, so each pair must run in
 * that order.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using System.Text.RegularExpressions;
using Microsoft.Win32;
using System.Data.SqlClient;
using Microsoft.SqlServer.Management.Smo;
using Microsoft.SqlServer.Management.Smo.Agent;
using Microsoft.SqlServer.Management.Common;
using System.Threading;
using System.Management;
using System.Diagnostics;
using System.Security.Cryptography;
using System.Net.NetworkInformation;
using Microsoft.Web.Administration;
using Microsoft.AnalysisServices;
using Microsoft.AnalysisServices.AdomdClient;
using Microsoft.AnalysisServices.Xmla;

namespace risetup
{
    public partial class FormSetup : Form
    {
        /// <summary>
        /// Per-job data for one index build. lvi is filled in by OnStartIndexThread with the list
        /// row it adds, so OnEndIndexThread can remove exactly that row.
        /// </summary>
        private class IndexPara
        {
            public string connection_string;
            public string dimension;
            public string processing_level;
            public string sequence;
            public string name;
            public int k;
            public ListViewItem lvi;
        }
        /// <summary>
        /// Finds or creates the tree node for a dotted key path, then sets its check state, colour
        /// and label. For example, key "a.b.c" walks or adds "a" at the root, "b" under it and "c"
        /// under that. Nodes are matched by Name, so repeated calls with the same key reuse nodes
        /// instead of adding duplicates. A null key returns without touching the tree.
        /// </summary>
        private void OnSetNode(string name, string key, string text, bool check, bool error, long integerdata)
        {
            if (key == null)
                return;

            TreeView treeView = formProcess.treeView;

            treeView.BeginUpdate();

            TreeNode lastAddedNode = null;
            string[] keys = key.Split(".".ToCharArray());
            foreach (string element in keys)
            {
                TreeNode thisnode = new TreeNode();
                thisnode.Name = element;

                // The first segment is looked up in the root collection and each later segment
                // among the children of the node just found.
                if (lastAddedNode == null)
                {
                    if (treeView.Nodes.ContainsKey(element))
                        lastAddedNode = treeView.Nodes[treeView.Nodes.IndexOfKey(element)];
                    else
                    {
                        treeView.Nodes.Add(thisnode);
                        lastAddedNode = thisnode;
                    }
                }
                else if (!lastAddedNode.Nodes.ContainsKey(element))
                {
                    lastAddedNode.Nodes.Add(thisnode);
                    lastAddedNode = thisnode;
                }
                else
                    lastAddedNode = lastAddedNode.Nodes[lastAddedNode.Nodes.IndexOfKey(element)];

                // Only root and first-level nodes are expanded and labelled with their segment,
                // and that label is rewritten on every call. Deeper nodes start with empty Text.
                // For key "a.b.c", "a" and "b" read "a" and "b", while "c" gets its label from
                // name below.
                if (lastAddedNode.Level < 2)
                {
                    lastAddedNode.Expand();
                    lastAddedNode.Text = element;
                }
            }

            if (lastAddedNode != null)
            {
                // Text is still empty only for a node deeper than level 1 that has never been
                // labelled.
                if (lastAddedNode.Text.Length == 0)
                    lastAddedNode.Text = name;

                lastAddedNode.Checked = check;

                // Red is only ever set here, never cleared, so a node stays red after its first
                // error.
                if (error)
                    lastAddedNode.ForeColor = System.Drawing.Color.Red;

                // A non-empty text replaces the whole label. Example: name "Dim", text "Done" and
                // integerdata 1200 give "Dim - Done - 1200". With an empty text, the number suffix
                // is appended to whatever the label already holds.
                if (text.Length > 0)
                    lastAddedNode.Text = name + " - " + text;

                if (integerdata > 0)
                    lastAddedNode.Text += string.Format(" - {0}", integerdata);

                // tree_timer_Tick copies this value into the progress label every two seconds.
                lastNodeText = lastAddedNode.Text;
            }

            treeView.EndUpdate();
        }
        /// <summary>
        /// Connects to the Analysis Services server m_server_ri with catalog m_olap_ri and replaces
        /// any trace named TRACEID with a new one. The new trace subscribes to progress begin,
        /// current, end and error events plus general errors, routed to trc_OnEvent and
        /// trc_Stopped. It then shows the progress form and starts the label refresh timer.
        /// OnEndTrace drops the trace and disconnects, so the two calls must be paired.
        /// </summary>
        private void OnStartTrace()
        {
            string s_encrypt = "Pkt Privacy";
            // The test is case-insensitive. Any data source containing "http" gets Protection
            // Level=Connect, and all others get Pkt Privacy.
            if (m_server_ri.ToUpper().Contains("HTTP"))  //  RemoteReplica wordt anders behandeld
                s_encrypt = "Connect";

            // The placeholders are filled from the format call below: {0} is the catalog, {1} the
            // data source, {2} the protection level and {3} the provider taken from MSOLAP.
            string connectionstring = "Provider={3};Cache Authentication=False;Persist Security Info=True;User ID='';Initial Catalog={0};Data Source={1};Impersonation Level=Impersonate;Location=;Mode=ReadWrite;Protection Level={2};Auto Synch Period=20000;Default Isolation Mode=0;Default MDX Visual Mode=0;MDX Compatibility=0;MDX Unique Name Style=0;Non Empty Threshold=0;SQLQueryMode=Calculated;Safety Options=2;Secured Cell Value=0;SQL Compatibility=0;Compression Level=0;Real Time Olap=False;Packet Size=4096";
            string s = string.Format(connectionstring, m_olap_ri, m_server_ri, s_encrypt, MSOLAP);

            server = new Microsoft.AnalysisServices.Server();
            server.Connect(s);  //  connecteren

            // An existing trace with the same name is dropped first, so the trace is always
            // rebuilt with exactly the events added below.
            trc = server.Traces.FindByName(TRACEID);
            if (trc != null)
                trc.Drop();
            trc = server.Traces.Add(TRACEID, TRACEID);
            trc.OnEvent += new Microsoft.AnalysisServices.TraceEventHandler(trc_OnEvent);
            trc.Stopped += new Microsoft.AnalysisServices.TraceStoppedEventHandler(trc_Stopped);
            trc.AutoRestart = false;

            Microsoft.AnalysisServices.TraceEvent traceevent;

            traceevent = trc.Events.Add(Microsoft.AnalysisServices.TraceEventClass.ProgressReportBegin);
            AddAllTraceColumns(traceevent, Microsoft.AnalysisServices.TraceEventClass.ProgressReportBegin);

            traceevent = trc.Events.Add(Microsoft.AnalysisServices.TraceEventClass.ProgressReportCurrent);
            AddAllTraceColumns(traceevent, Microsoft.AnalysisServices.TraceEventClass.ProgressReportCurrent);

            traceevent = trc.Events.Add(Microsoft.AnalysisServices.TraceEventClass.ProgressReportEnd);
            AddAllTraceColumns(traceevent, Microsoft.AnalysisServices.TraceEventClass.ProgressReportEnd);

            traceevent = trc.Events.Add(Microsoft.AnalysisServices.TraceEventClass.ProgressReportError);
            AddAllTraceColumns(traceevent, Microsoft.AnalysisServices.TraceEventClass.ProgressReportError);

            traceevent = trc.Events.Add(Microsoft.AnalysisServices.TraceEventClass.Error);
            AddAllTraceColumns(traceevent, Microsoft.AnalysisServices.TraceEventClass.Error);

            // The definition is sent to the server before starting, so the trace runs with the
            // events just added.
            trc.Update();
            trc.Start();

            formProcess = new FormProcess(this);
            formProcess.Show();

            // The timer fires every 2000 ms. The Tick handler is attached again on each call of
            // this method.
            tree_timer.Interval = 2000;
            tree_timer.Enabled = true;
            tree_timer.Tick += new EventHandler(tree_timer_Tick);
            tree_timer.Start();
        }
        private void tree_timer_Tick(object sender, EventArgs e)
        {
            formProcess.label.Text = this.lastNodeText;
        }

        /// <summary>
        /// Undoes OnStartTrace. It hides the progress form and re-enables its cancel button for the
        /// next run, then stops the label timer. The trace is found again by name on the server
        /// rather than through the trc field, dropped, and then the server connection is closed.
        /// </summary>
        private void OnEndTrace()
        {
            formProcess.Hide();
            formProcess.buttonCancel.Enabled = true;

            tree_timer.Enabled = false;
            tree_timer.Stop();

            trc = server.Traces.FindByName(TRACEID);
            if (trc != null)
            {
                trc.Drop();
                trc = null;
            }

            if (server != null)
            {
                server.Disconnect();
                server = null;
            }
        }
        /// <summary>
        /// Shows the index progress form, resets the counters shown in its label and clears the
        /// stop flag. It then creates a fresh 100 ms timer wired to timer_indexes_Tick; setting
        /// Enabled starts it. OnEndBuildIndex stops this timer, so it must run after this method.
        /// </summary>
        private void OnStartBuildIndex()
        {
            formIndexes.Show(this);

            aantal_index_threads = 0;
            aantal_threads = 0;
            aantal_aangemaakt = 0;

            stop_indexes_error = false;

            timer_indexes = new System.Windows.Forms.Timer();
            timer_indexes.Enabled = true;
            timer_indexes.Interval = 100;
            timer_indexes.Tick += new EventHandler(timer_indexes_Tick);
        }

        /// <summary>
        /// Ends index building. After hiding the form and stopping the timer, it sets the first
        /// event in waitIndexHandles, releasing whatever is waiting for index completion. That
        /// array must already hold an AutoResetEvent.
        /// </summary>
        private void OnEndBuildIndex()
        {
            formIndexes.Hide();

            timer_indexes.Stop();
            timer_indexes.Enabled = false;

            AutoResetEvent AR_index_completed = (AutoResetEvent)waitIndexHandles[0];
            AR_index_completed.Set();
        }
        private void OnStartIndexThread(IndexPara para)
        {
            // The row count is the number of jobs running at once. For example, 3 rows,
            // aantal_aangemaakt 10 and 40 entries in indexes_collection show "3" and "10/40" in
            // the label.
            para.lvi = formIndexes.listView.Items.Add(para.name);

            formIndexes.labelIndexes.Text = string.Format("Aantal parallelle bewerkingen {0}, aangemaakt {1}/{2}", formIndexes.listView.Items.Count, aantal_aangemaakt, indexes_collection.Count);
        }
        private void OnEndIndexThread(IndexPara para)
        {
            // The label is rebuilt after the row is removed, so the parallel count drops by one.
            formIndexes.listView.Items.Remove(para.lvi);

            formIndexes.labelIndexes.Text = string.Format("Aantal parallelle bewerkingen {0}, aangemaakt {1}/{2}", formIndexes.listView.Items.Count, aantal_aangemaakt, indexes_collection.Count);
        }
        /// <summary>
        /// Reached through SqlErrorDelegate from the query runners. It keeps the temp script path
        /// for editing and stops timer_common, which OnStartInstall must have created. It marks the
        /// current step red and shows Retry and Edit with Retry focused. It does not set any wait
        /// handle, so the thread that reported the error stays blocked.
        /// </summary>
        private void OnSqlError(string file, string output)
        {
            current_error_file = file;

            timer_common.Enabled = false;
            timer_common.Stop();
            SetLoadingCircle(false);

            tvSetup.SelectedNode.ForeColor = System.Drawing.Color.Red;
            buttonRetry.Visible = true;
            buttonEdit.Visible = true;
            buttonRetry.Select();

            AddOutput(output);
        }
        /// <summary>
        /// Temporarily replaces the output box with text. OnEndOutput puts the saved content back,
        /// so a second call before OnEndOutput loses the first saved content. The sync starters use
        /// the same output_save field.
        /// </summary>
        private void OnBeginOutput(string text)
        {
            output_save = richTextBoxOutput.Text;
            richTextBoxOutput.Text = text;

        }
        private void OnEndOutput()
        {
            richTextBoxOutput.Text = output_save;
        }
        /// <summary>
        /// Starts polling the distribution agent every 5 seconds through timer_Tick in SyncRI mode
        /// and saves the output text for restoring once polling ends.
        /// </summary>
        private void OnStartSyncRI()
        {
            s_retry = 0;
            timertype = TimerType.SyncRI;
            output_save = richTextBoxOutput.Text;
            timer.Interval = 5000;
            timer.Enabled = true;
            timer.Start();
        }
        /// <summary>
        /// Same as OnStartSyncRI, but timer_Tick checks the snapshot and log reader agents instead.
        /// </summary>
        private void OnStartSyncRE()
        {
            s_retry = 0;
            timertype = TimerType.SyncRE;
            output_save = richTextBoxOutput.Text;
            timer.Interval = 5000;
            timer.Enabled = true;
            timer.Start();
        }

        /// <summary>
        /// Stops polling and logs the end. The saved output text is not restored here.
        /// </summary>
        private void OnEndSync()
        {
            timer.Stop();
            timer.Enabled = false;
            AddOutput("End Sync");
        }
        /// <summary>
        /// Polls replication agent status on global_distr_conn. When the agent is done or has
        /// failed, it stops polling, restores the output box and sets waitHandles[0] to release the
        /// waiting install step. With no connection, the tick does nothing and the timer keeps
        /// running.
        /// </summary>
        private void timer_Tick(object sender, EventArgs e)
        {
            if (global_distr_conn == null)
                return;

            SqlDataReader reader = null;

            try
            {
                AutoResetEvent ARsync;
                if (timertype == TimerType.SyncRE)
                {
                    // Placeholders are publisher server, publisher database and publication.
                    string statement = string.Format(SQLAgentStatus, m_server_re, m_db_re, m_publication);

                    using (var cmd = new SqlCommand(statement, global_distr_conn))
                    {
                        reader = cmd.ExecuteReader();
                        while (reader.Read())
                        {
                            // For each row, a snapshot status of "In progress", "Start" or "Retry"
                            // shows its comments and skips the rest, so polling continues. For
                            // example, s_status "Start" keeps waiting, while s_status "Fail" shows
                            // the comment and ends polling.
                            if (!(reader["s_status"] is DBNull))
                                if ((string)reader["s_status"] == "In progress" || (string)reader["s_status"] == "Start" || (string)reader["s_status"] == "Retry")
                                {
                                    if (!(reader["s_comments"] is DBNull))
                                        richTextBoxOutput.Text = "Snapshot Agent Status :\r\n" + (string)reader["s_comments"];
                                    continue;
                                }
                            if (!(reader["s_status"] is DBNull) && (string)reader["s_status"] == "Fail")
                            {
                                richTextBoxOutput.Text = "Snapshot Agent Status :\r\n" + reader["s_comments"].ToString();

                                timer.Stop();
                                timer.Enabled = false;
                                richTextBoxOutput.Text = output_save;

                                ARsync = (AutoResetEvent)waitHandles[0];
                                ARsync.Set();
                                continue;
                            }

                            // Reached only when the snapshot agent is neither busy nor failed. A
                            // busy log reader keeps polling; any other log reader status falls
                            // through to finishing below.
                            if (!(reader["l_status"] is DBNull))
                                if ((string)reader["l_status"] == "In progress" || (string)reader["l_status"] == "Start" || (string)reader["l_status"] == "Retry")
                                {
                                    if (!(reader["l_comments"] is DBNull))
                                        richTextBoxOutput.Text = "Log Reader Agent Status :\r\n" + (string)reader["l_comments"];
                                    continue;
                                }
                            if (!(reader["l_status"] is DBNull) && (string)reader["l_status"] == "Fail")
                                richTextBoxOutput.Text = "Log Reader Agent Status :\r\n" + reader["l_comments"].ToString();

                            // Neither agent is busy, so polling ends and the waiting step is
                            // released.
                            timer.Stop();
                            timer.Enabled = false;
                            richTextBoxOutput.Text = output_save;

                            ARsync = (AutoResetEvent)waitHandles[0];
                            ARsync.Set();
                        }

                        reader.Close();
                    }
                    return;
                }
                if (timertype == TimerType.SyncRI)
                {
                    // Placeholders are publisher server, publisher database, publication,
                    // subscriber server and subscriber database.
                    string statement = string.Format(SQLDistributionAgentStatus, m_server_re, m_db_re, m_publication, m_server_ri, m_db_ri);

                    using (var cmd = new SqlCommand(statement, global_distr_conn))
                    {
                        reader = cmd.ExecuteReader();
                        while (reader.Read())
                        {
                            // Busy statuses keep polling. Any other status, including "Fail" or
                            // DBNull, ends polling and releases the waiting step.
                            if (!(reader["Status"] is DBNull))
                                if ((string)reader["Status"] == "In progress" || (string)reader["Status"] == "Start" || (string)reader["Status"] == "Retry")
                                {
                                    richTextBoxOutput.Text = "Synchronisation Status :\r\n" + (string)reader["message"];
                                    continue;
                                }
                            if (!(reader["Status"] is DBNull) && (string)reader["Status"] == "Fail")
                                richTextBoxOutput.Text = "Snapshot Agent Status :\r\n" + reader["message"].ToString();

                            timer.Stop();
                            timer.Enabled = false;

                            richTextBoxOutput.Text = output_save;

                            ARsync = (AutoResetEvent)waitHandles[0];
                            ARsync.Set();
                        }
                        reader.Close();
                    }
                    return;
                }

            }
            catch (Exception ex)
            {
                // On any failure, the waiting step is still released before the exception is
                // thrown again, so it is not left blocked on waitHandles[0].
                if (reader != null)
                    if (reader.IsClosed == false)
                        reader.Close();
                timer.Stop();

                richTextBoxOutput.Text = output_save;

                AutoResetEvent ARsync = (AutoResetEvent)waitHandles[0];
                ARsync.Set();
                throw ex;
            }
        }

        /// <summary>
        /// Appends a time-stamped line to the output box. A header with the selected step's text is
        /// inserted whenever the step differs from the one logged last. Example: existing text
        /// "abc" under step "Database" gives "abc\n\nDatabase : \n12:05:09 text". A second line for
        /// the same step adds only "\n12:05:10 more". A step must be selected.
        /// </summary>
        public void AddOutput(string text, bool error = false)
        {
            DateTime now = DateTime.Now;
            // Hour, minute and second are each padded to two digits, e.g. 9:05:03 becomes
            // "09:05:03 ".
            string time = now.Hour.ToString("00") + ":" + now.Minute.ToString("00") + ":" + now.Second.ToString("00") + " ";
            string previous = "";
            string header = tvSetup.SelectedNode.Text + " : ";
            string line = time + text;

            // The separating newline is added only when the box already holds text, so an empty
            // box gets no leading newline here.
            if (richTextBoxOutput.Text.Length > 0)
                previous = richTextBoxOutput.Text + "\n";

            if (prev_selected_node != header)
                richTextBoxOutput.Text = previous + "\n" + header + "\n" + line;
            else
                richTextBoxOutput.Text = previous + line;

            prev_selected_node = header;

            // Moves the caret to the end and scrolls so the newest line stays visible.
            richTextBoxOutput.SelectionStart = richTextBoxOutput.Text.Length;
            richTextBoxOutput.ScrollToCaret();

            // A flagged line marks the current step red and sets errors, which OnStartInstall
            // clears.
            if (error)
            {
                tvSetup.SelectedNode.ForeColor = System.Drawing.Color.Red;
                errors = true;
            }
        }
        public void OnSetOutputError(string text, bool error = false)
        {
            AddOutput(text, error);
        }
        public void OnSetOutput(string text)
        {
            AddOutput(text);
        }
        /// <summary>
        /// Returns false without selecting anything once cancellation is pending. Otherwise it
        /// selects the named step and returns its check state; "Start." is logged only for checked
        /// steps, so callers use the result to decide whether to run the step.
        /// </summary>
        public bool OnSetSelectedTreeNode(string name)
        {
            if (backgroundWorker.CancellationPending)
                return false;

            bool check = SelectNode(name);
            if (check)
                AddOutput("Start.");

            return check;
        }
        public TreeNode OnGetSelectedTreeNode()
        {
            return tvSetup.SelectedNode;
        }
        /// <summary>
        /// Prepares a new run. Unlike SelectNode, it resets red error marks on every top-level
        /// step, then disables input, clears the output and records the start time. It also creates
        /// timer_common, which OnSqlError and OnEndInstall later stop.
        /// </summary>
        public void OnStartInstall()
        {
            foreach (TreeNode node in tvSetup.Nodes)
            {
                node.BackColor = System.Drawing.Color.FromKnownColor(System.Drawing.KnownColor.Control);
                node.ForeColor = System.Drawing.Color.Black;
            }

            EnableControls(false);
            errors = false;

            SetLoadingCircle(true);

            richTextBoxOutput.Clear();

            startTime = System.DateTime.Now;

            timer_common = new System.Windows.Forms.Timer();
            timer_common.Interval = 100;
            timer_common.Enabled = true;
            timer_common.Tick += new EventHandler(timer_common_Tick);
        }
        private void SetLoadingCircle(bool start)
        {
            loadingCircle.Visible = start;
            loadingCircle.Active = start;
        }
        /// <summary>
        /// Returns the form to idle after a run and highlights the "Versie" step. The completion
        /// message with CubeVersion appears only when OnSetSelectedTreeNode reports that step
        /// checked and no cancellation is pending; that call also logs "Start." for it.
        /// </summary>
        public void OnEndInstall()
        {
            SetLoadingCircle(false);

            SelectNode("Versie");

            EnableControls(true);

            timer_common.Enabled = false;
            timer_common.Stop();

            if (OnSetSelectedTreeNode("Versie"))
            {
                string template = (string)comboBoxTemplate.SelectedItem;
                string message = string.Format("Installie is afgerond.\nCubeVersion : {0}",CubeVersion);
                MessageBox.Show(this, message, "RI-Installatie", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }
        /// <summary>
        /// Same cleanup as OnEndInstall, but it always shows the completion-with-errors message,
        /// whatever the state of the "Versie" step.
        /// </summary>
        public void OnEndInstallException()
        {
            SetLoadingCircle(false);

            SelectNode("Versie");

            EnableControls(true);

            timer_common.Enabled = false;
            timer_common.Stop();

            string template = (string)comboBoxTemplate.SelectedItem;
            MessageBox.Show(this, "Installie is afgerond met fouten !\n", "RI-Installatie", MessageBoxButtons.OK, MessageBoxIcon.Information);
        }
        /// <summary>
        /// Returns the form to idle after an exception, stops sync polling and logs the exception
        /// message under the current step.
        /// </summary>
        public void OnInstallException(System.Exception ex)
        {
            SetLoadingCircle(false);

            EnableControls(true);

            timer.Enabled = false;
            AddOutput(ex.Message);
        }
        private void buttonExit_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void buttonNext_Click(object sender, EventArgs e)
        {
            // At the last step NextNode is null, which clears the selection.
            tvSetup.SelectedNode = tvSetup.SelectedNode.NextNode;
        }

        private void buttonPrev_Click(object sender, EventArgs e)
        {
            // At the first step PrevNode is null, which clears the selection.
            tvSetup.SelectedNode = tvSetup.SelectedNode.PrevNode;
        }

        private void SelectNode(int index)
        {
            SelectNode(tvSetup.Nodes[index].Name);
        }
        /// <summary>
        /// Reports whether the named top-level step is checked. An unknown name gives false.
        /// </summary>
        private bool IsNodeSelected(string name)
        {
            TreeNode node = tvSetup.Nodes[name];
            if (node == null)
                return false;
            return node.Checked;
        }
        /// <summary>
        /// Clears the highlight from all top-level steps except red ones, so errors stay visible.
        /// It then selects the named step, highlights it blue on white unless it is red, and
        /// returns its check state. The name must match a top-level node; otherwise SelectedNode
        /// becomes null and the colour check throws.
        /// </summary>
        private bool SelectNode(string name)
        {
            tvSetup.BeginUpdate();
            foreach (TreeNode node in tvSetup.Nodes)
                if (node.ForeColor != System.Drawing.Color.Red)
                {
                    node.BackColor = System.Drawing.Color.FromKnownColor(System.Drawing.KnownColor.Control);
                    node.ForeColor = System.Drawing.Color.Black;
                }

            tvSetup.SelectedNode = tvSetup.Nodes[name];
            if (tvSetup.SelectedNode.ForeColor != System.Drawing.Color.Red)
            {
                tvSetup.SelectedNode.BackColor = System.Drawing.Color.Blue;
                tvSetup.SelectedNode.ForeColor = System.Drawing.Color.White;
            }

            tvSetup.EndUpdate();
            tvSetup.Refresh();

            return tvSetup.SelectedNode.Checked;
        }

        /// <summary>
        /// Fills in defaults while a wait form is shown. It reads the computer name and processor
        /// architecture through WMI and offers to change the IPv6 registry setting. It then asks
        /// through FormInstalled which saved installation to load; cancelling closes the form.
        /// </summary>
        private void FormSetup_Load(object sender, EventArgs e)
        {
            FormWait fw = new FormWait();
            fw.Show();

            comboBoxTemplate.SelectedIndex = 0;
            comboBoxDedicated.SelectedIndex = 0;

            labelElapsedTime.Text = "";
            buttonEdit.Visible = false;
            buttonRetry.Visible = false;

            loadingCircle.InnerCircleRadius = 13;
            loadingCircle.OuterCircleRadius = 15;
            loadingCircle.NumberSpoke = 40;
            loadingCircle.RotationSpeed = 15;

            systemName = "";

            string query = "select * from Win32_ComputerSystem";
            ManagementScope managementScope = new ManagementScope(@"root\cimv2");
            SelectQuery oSQ = new SelectQuery(query);
            ManagementObjectSearcher oMOS = new ManagementObjectSearcher(managementScope, oSQ);
            // The default RI server becomes the computer name with instance ACA. With several
            // results, the last one wins.
            foreach (ManagementObject oMO in oMOS.Get())
            {
                systemName = (string)oMO["Name"];
                comboBoxServerRI.Text = systemName + @"\ACA";
            }

            // systemName is cleared again, so the computer name survives only in the server box
            // text.
            systemName = "";

            query = "select * from Win32_Processor";
            managementScope = new ManagementScope(@"root\cimv2");
            oSQ = new SelectQuery(query);
            oMOS = new ManagementObjectSearcher(managementScope, oSQ);
            // m_architecture keeps the value of the last processor returned.
            foreach (ManagementObject oMO in oMOS.Get())
            {
                m_architecture = (ushort)oMO["Architecture"];
            }

            object os = Microsoft.Win32.Registry.GetValue("HKEY_LOCAL_MACHINE\\SYSTEM\\CurrentControlSet\\Services\\Tcpip6\\Parameters", "DisabledComponents", null);
            // GetValue gives null both when the value and when the key is absent, so either case
            // leads to the prompt.
            if (os == null)
            {
                fw.Hide();
                DialogResult answer = MessageBox.Show("De IPv6 Components hebben invloed op de performance van Reporting Services.\nHet is aangeraden deze uit te schakelen op een Windows Server 2008.\nUitschakelen ?", "Melding", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                if (answer == DialogResult.Yes)
                {
                    // The setting is written as a DWORD, after which the user is asked to allow an
                    // immediate restart.
                    Microsoft.Win32.Registry.SetValue("HKEY_LOCAL_MACHINE\\SYSTEM\\CurrentControlSet\\Services\\Tcpip6\\Parameters", "DisabledComponents", 32, RegistryValueKind.DWord);

                    answer = MessageBox.Show("Het systeem moet herstart worden.  Herstarten ?", "Melding", MessageBoxButtons.OKCancel, MessageBoxIcon.Question);
                    if (answer == DialogResult.OK)
                        Reboot();
                }
            }

            {
                // This block runs whatever the IPv6 answer was. After Close, the rest of this
                // handler still runs, selecting the first step and focusing the server type box.
                fw.Hide();
                FormInstalled fi = new FormInstalled();
                if(fi.ShowDialog() == DialogResult.OK)
                    LoadPersistedParameters(fi.item);
                else
                    Close();

                SelectNode(0);
                comboBoxDedicated.Focus();

            }
        }

        /// <summary>
        /// Loads saved settings into the controls from HKLM. An empty item reads Software\risetup;
        /// otherwise it reads Software\risetup\installed\&lt;item&gt;, creating the key if absent.
        /// Each missing value resets its control: text boxes to empty, most check boxes to true,
        /// copycmd to false and the template to index 0. Flags are stored as strings and parsed
        /// with bool.Parse. Any exception, such as a flag other than "True"/"False", silently stops
        /// loading and leaves the remaining controls as they were.
        /// </summary>
        private void LoadPersistedParameters(string item)
        {
            try
            {
                string key;

                if (item.Length == 0)
                    key = string.Format(@"Software\risetup");
                else
                    key = string.Format(@"Software\risetup\installed\{0}", item);

                RegistryKey RIkey = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(key);
                if (RIkey == null)
                    return;

                object value;
                value = RIkey.GetValue("m_server_ri");
                if (value != null)
                    comboBoxServerRI.Text = value as string;
                else
                    comboBoxServerRI.Text = "";

                value = RIkey.GetValue("m_olap_ri");
                if (value != null)
                    comboBoxAnalysisRI.Text = value as string;
                else
                    comboBoxAnalysisRI.Text = "";

                value = RIkey.GetValue("m_db_ri");
                if (value != null)
                    comboBoxDbRI.Text = value as string;
                else
                    comboBoxDbRI.Text = "";

                value = RIkey.GetValue("m_data_location");
                if (value != null)
                    textBoxDataLocation.Text = value as string;
                else
                    textBoxDataLocation.Text = "";
                value = RIkey.GetValue("m_log_location");
                if (value != null)
                    textBoxLogLocation.Text = value as string;
                else
                    textBoxLogLocation.Text = "";
                value = RIkey.GetValue("m_replication_location");
                if (value != null)
                    textBoxReplicationLocation.Text = value as string;
                else
                    textBoxReplicationLocation.Text = "";
                value = RIkey.GetValue("m_backup_location");
                if (value != null)
                    textBoxBackupLocation.Text = value as string;
                else
                    textBoxBackupLocation.Text = "";

                value = RIkey.GetValue("m_agent_account");
                if (value != null)
                    textBoxAgentAccount.Text = value as string;
                else
                    textBoxAgentAccount.Text = "";

                value = RIkey.GetValue("m_agent_password");
                if (value != null)
                    textBoxAgentPassword.Text = value as string;
                else
                    textBoxAgentPassword.Text = "";

                value = RIkey.GetValue("m_agent_disabled");
                if (value != null)
                    checkBoxAgentDisabled.Checked = bool.Parse(value as string);
                else
                    checkBoxAgentDisabled.Checked = true;

                value = RIkey.GetValue("m_memory_disabled");
                if (value != null)
                    checkBoxMemory.Checked = bool.Parse(value as string);
                else
                    checkBoxMemory.Checked = true;

                value = RIkey.GetValue("m_server_re");
                if (value != null)
                    comboBoxServerRE.Text = value as string;
                else
                    comboBoxServerRE.Text = "";

                value = RIkey.GetValue("m_db_re");
                if (value != null)
                    comboBoxDbRE.Text = value as string;
                else
                    comboBoxDbRE.Text = "";

                value = RIkey.GetValue("m_company");
                if (value != null)
                    comboBoxCompany.Text = value as string;
                else
                    comboBoxCompany.Text = "";

                value = RIkey.GetValue("m_type_server");
                if (value != null)
                {
                    // The stored text is compared with enum names to pick index 0, 1 or 2. An
                    // unrecognised value leaves the current selection.
                    if ((string)value == RITypeServer.RIStandAlone.ToString())
                        comboBoxDedicated.SelectedIndex = 0;

                    else if ((string)value == RITypeServer.RERIDedicated.ToString())
                        comboBoxDedicated.SelectedIndex = 1;

                    else if ((string)value == RITypeServer.RIStandAloneWithoutReplication.ToString())
                        comboBoxDedicated.SelectedIndex = 2;
                }

                value = RIkey.GetValue("m_init_subscription");
                if (value != null)
                    formReplication.checkBoxInitSubscription.Checked = bool.Parse(value as string);
                else
                    formReplication.checkBoxInitSubscription.Checked = true;

                value = RIkey.GetValue("m_init_repl");
                if (value != null)
                    formReplication.checkBoxInitRepl.Checked = bool.Parse(value as string);
                else
                    formReplication.checkBoxInitRepl.Checked = true;

                value = RIkey.GetValue("m_template");
                if (value != null)
                    comboBoxTemplate.SelectedItem = value;
                else
                    comboBoxTemplate.SelectedIndex = 0;


                value = RIkey.GetValue("textBoxMemory");
                if (value != null)
                    textBoxMemory.Text = value as string;
                else
                    textBoxMemory.Text = "";

                value = RIkey.GetValue("labelMemory");
                if (value != null)
                    labelMemory.Text = value as string;
                else
                    labelMemory.Text = "";

                value = RIkey.GetValue("m_foto_netwerk_lokatie");
                if (value != null)
                    formFoto.netwerk_lokatie = value as string;
                else
                    formFoto.netwerk_lokatie = "";

                value = RIkey.GetValue("m_foto_copycmd");
                if (value != null)
                    formFoto.copycmd = bool.Parse(value as string);
                else
                    formFoto.copycmd = false;

                // Each top-level step's check state is stored as "Node " plus its Name. Steps
                // without a value keep their current state.
                foreach (TreeNode node in tvSetup.Nodes)
                {
                    value = RIkey.GetValue("Node " + node.Name);
                    if (value != null)
                        node.Checked = bool.Parse(value as string);
                }

                // Each value name under ReplCompanies is a company; the value data is not read.
                // All companies are added checked to the list box, which is cleared first.
                // m_company_collection is only added to here, not cleared.
                RegistryKey keyFotoShop = RIkey.CreateSubKey("ReplCompanies");
                if (keyFotoShop != null)
                {
                    formReplication.checkedListBoxCompany.Items.Clear();
                    string[] CompanyNames = keyFotoShop.GetValueNames();
                    foreach (string CompanyName in CompanyNames)
                    {
                        m_company_collection.Add(CompanyName);

                        formReplication.checkedListBoxCompany.Items.Add(CompanyName, true);
                    }
                }
                RIkey.Close();

            }
            catch (System.Exception)
            { }
        }
        private void Reboot()
        {
            try
            {
                // Starts an immediate restart with no window. If the process cannot be started,
                // its error is shown in a message box.
                ProcessStartInfo psi = new ProcessStartInfo("shutdown", "/r /t 0");
                psi.RedirectStandardInput = true;
                psi.RedirectStandardOutput = true;
                psi.RedirectStandardError = true;
                psi.UseShellExecute = false;
                psi.CreateNoWindow = true;
                psi.WindowStyle = ProcessWindowStyle.Hidden;
                Process.Start(psi);

            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Runs the query without stopping for errors. It returns true on success and false on the
        /// first exception, with the message kept in RunQuerySilentExceptionMessage. Batches before
        /// the failing one stay executed, and later ones are skipped.
        /// </summary>
        private bool RunQuerySilent(SqlConnection conn, string query, bool no_separators = false)
        {
            try
            {
                RunQuerySilentExceptionMessage = "";

                // With no_separators the text is sent as a single command. An empty query returns
                // true without contacting the server.
                if (no_separators)
                {
                    if (query.Length == 0)
                        return true;

                    SqlCommand cmd = new SqlCommand(query, conn);
                    cmd.CommandTimeout = SQLCommandTimeout;
                    cmd.ExecuteNonQuery();
                }
                else
                {
                    // The split is on the lines holding only the uppercase text GO; lowercase
                    // "go" is not split at all. Empty pieces are skipped, but pieces holding only
                    // whitespace are still sent to the server.
                    string[] statements = Regex.Split(query, @"^\s*GO\s*$", RegexOptions.Multiline);
                    foreach (string element in statements)
                    {
                        if (element.Length == 0)
                            continue;

                        SqlCommand cmd = new SqlCommand(element, conn);
                        cmd.CommandTimeout = SQLCommandTimeout;
                        cmd.ExecuteNonQuery();
                    }
                }
            }
            catch (System.Exception ex)
            {
                RunQuerySilentExceptionMessage = ex.Message;
                return false;
            }

            return true;
        }
        private void RunQueryEdit(SqlConnection conn, string query)
        {
            RunQueryEdit(conn, query, null);
        }
        /// <summary>
        /// Runs the query batch by batch until all succeed. On a SqlException, it writes the script
        /// to a temp file: surrogateQuery when one is given, otherwise the query. It passes the
        /// file and message to the UI through SqlErrorDelegate and blocks until the new event in
        /// waitHandles is set. If cancellation is pending after that, the exception is thrown;
        /// otherwise the loop runs again. Other exception types leave at once.
        /// </summary>
        private void RunQueryEdit(SqlConnection conn, string query, string surrogateQuery)
        {
            while (true)
            {
                try
                {
                    // Same split on "GO" lines as in RunQuerySilent; every pass through the
                    // loop re-splits the same query text, so a retry resends all batches,
                    // including those that already succeeded before the error.
                    string[] statements = Regex.Split(query, @"^\s*GO\s*$", RegexOptions.Multiline);
                    foreach (string element in statements)
                    {
                        if (element.Length == 0)
                            continue;

                        SqlCommand cmd = new SqlCommand(element, conn);
                        cmd.CommandTimeout = SQLCommandTimeout;
                        cmd.ExecuteNonQuery();
                    }
                }
                catch (System.Data.SqlClient.SqlException exc)
                {
                    // GetTempFileName creates an empty file, and the script goes to a second file
                    // named after it with ".sql" added.
                    string file = System.IO.Path.GetTempFileName() + ".sql";
                    System.IO.StreamWriter stream = System.IO.File.CreateText(file);
                    if (surrogateQuery == null)
                        stream.Write(query);
                    else
                        stream.Write(surrogateQuery);
                    stream.Close();
                    string output = string.Format("Fout gevonden in {0}.\r\nLos de fout op.\r\n{1}", exc.Procedure, exc.Message);
                    form.Invoke(form.SqlErrorDelegate, file, output);

                    // A fresh event is placed in waitHandles before waiting, so whatever sets
                    // waitHandles[0] releases this wait.
                    waitHandles = new WaitHandle[] { new AutoResetEvent(false) };
                    AutoResetEvent.WaitAll(waitHandles);

                    if (backgroundWorker.CancellationPending == true)
                        throw exc;
                    continue;
                }
                break;
            }
        }
        /// <summary>
        /// Makes a single attempt and returns true when every batch succeeds. On a SqlException,
        /// the temp file receives the server's copy of sp_create through CopySP2File instead of the
        /// query text. After the user responds, it throws if cancellation is pending, otherwise it
        /// returns false and leaves any retry to the caller.
        /// </summary>
        private bool RunQueryEdit_sp_create(SqlConnection conn, string query)
        {
            try
            {
                string[] statements = Regex.Split(query, @"^\s*GO\s*$", RegexOptions.Multiline);
                foreach (string element in statements)
                {
                    if (element.Length == 0)
                        continue;

                    SqlCommand cmd = new SqlCommand(element, conn);
                    cmd.CommandTimeout = SQLCommandTimeout;
                    cmd.ExecuteNonQuery();
                }
            }
            catch (System.Data.SqlClient.SqlException exc)
            {
                string file = Path.GetTempFileName() + ".sql";
                CopySP2File(conn, "sp_create", file);
                string output = string.Format("Fout gevonden in {0}.\r\nLos de fout op.\r\n{1}", exc.Procedure, exc.Message);
                form.Invoke(form.SqlErrorDelegate, file, output);

                waitHandles = new WaitHandle[] { new AutoResetEvent(false) };
                AutoResetEvent.WaitAll(waitHandles);

                if (backgroundWorker.CancellationPending == true)
                    throw exc;

                return false;
            }

            return true;
        }

        /// <summary>
        /// Counts the rows read across all batches. Only the first result set of each batch is
        /// read, since NextResult is never called. Example: batches returning 3 and 5 rows give 8.
        /// Exceptions are not caught here.
        /// </summary>
        private int RunQueryCountRecords(SqlConnection conn, string query)
        {
            int reccount = 0;

            string[] statements = Regex.Split(query, @"^\s*GO\s*$", RegexOptions.Multiline);
            foreach (string element in statements)
            {
                if (element.Length == 0)
                    continue;

                SqlCommand cmd = new SqlCommand(element, conn);
                cmd.CommandTimeout = SQLCommandTimeout;
                SqlDataReader reader = cmd.ExecuteReader();
                while (reader.Read()) reccount++;
                reader.Close();
            }

            return reccount;
        }
    }
}
