/*
 * Callbacks and helpers for the setup form: a trace progress tree, an Analysis Services trace, an
 * index-building window, replication sync polling, a timestamped output log, install start and end
 * handling, form loading and registry settings, plus SQL script runners. The script runners split
 * scripts on GO lines; on a SQL error the editing variants reach the UI thread through form.Invoke
 * and then block on an AutoResetEvent in waitHandles until another handler sets it. timer_Tick and
 * OnEndBuildIndex use the same pattern, setting waitHandles[0] or waitIndexHandles[0] to release
 * the thread that waits on it. OnStartTrace creates formProcess before OnSetNode can use it, and
 * OnStartInstall creates timer_common, which OnSqlError and the end-of-install handlers stop.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Management;
using System.Security.Cryptography;
using System.Security.Principal;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;

using Microsoft.AnalysisServices;
using Microsoft.AnalysisServices.AdomdClient;
using Microsoft.Win32;
using Microsoft.Web.Administration;

namespace risetup {
	public partial class FormSetup : Form {

		/// <summary>
		/// Finds or creates the node path named by the dotted key in the progress tree, then labels
		/// and marks the last node. For example, key "a.b.c" reuses or adds root "a", then "b"
		/// under it, then "c" under "b". Nodes are matched on Name, not Text. The final node's text
		/// becomes name, or "name - text" when text is non-empty, and integerdata is appended when
		/// positive. text must not be null, because its Length is read.
		/// </summary>
		private void OnSetNode(string name, string key, string text, bool check, bool error, long integerdata) {

			if (key == null) {
				// A null key returns before BeginUpdate, so no EndUpdate is left unmatched.
				return;
			}

			TreeView treeView = formProcess.treeView;

			treeView.BeginUpdate();

			TreeNode newNode = null;
			string[] parts;

			parts = key.Split('.');

			foreach (string part in parts) {
				// A fresh node is built for every part, but it is only added when no sibling
				// already has that Name.
				TreeNode temp = new TreeNode();
				temp.Name = part;

				if (newNode == null) {
					// first non-null element
					if (treeView.Nodes.ContainsKey(part)) {
						newNode = treeView.Nodes[treeView.Nodes.IndexOfKey(part)];
					} else {
						treeView.Nodes.Add(temp);
						newNode = temp;
					}
				} else {
					if (!newNode.Nodes.ContainsKey(part)) {
						newNode.Nodes.Add(temp);
						newNode = temp;
					} else {
						newNode = newNode.Nodes[newNode.Nodes.IndexOfKey(part)];
					}
				}
				// Only levels 0 and 1 are expanded and labelled with the key part. Deeper nodes
				// keep the empty text of a new TreeNode until name is applied below.
				if (newNode.Level < 2) {
					newNode.Expand();
					newNode.Text = part;
				}
			}

			if (newNode != null) {
				// An existing deep node already has text, so name is applied only to a newly
				// created one.
				if (newNode.Text.Length == 0) {
					newNode.Text = name;
				}
				newNode.Checked = check;
				if (error) {
					// Red is only ever set here, never cleared, so an error on a node stays
					// visible after later updates.
					newNode.ForeColor = Color.Red;
				}
				if (text.Length > 0) {
					newNode.Text = name + " - " + text;
				}
				if (integerdata > 0) {
					newNode.Text += String.Format(" - {0}", integerdata);
				}

				// Read by tree_timer_Tick, which shows it in formProcess.label every 2000 ms
				// rather than on each event.
				lastNodeText = newNode.Text;
			}
			
			treeView.EndUpdate();
		}

		private void OnStartTrace() {
			// A server name containing HTTP, in any case, switches the protection level from Pkt
			// Privacy to Connect.
			string protection_level = "Pkt Privacy";
			if (m_server_ri.ToUpper().Contains("HTTP")) {
				protection_level = "Connect";
			}
			string connstr = "Provider={3};Cache Authentication=False;Persist Security Info=True;User ID='';Initial Catalog={0};Data Source={1};Impersonation Level=Impersonate;Location=;Mode=ReadWrite;Protection Level={2};Auto Synch Period=20000;Default Isolation Mode=0;Default MDX Visual Mode=0;MDX Compatibility=0;MDX Unique Name Style=0;Non Empty Threshold=0;SQLQueryMode=Calculated;Safety Options=2;Secured Cell Value=0;SQL Compatibility=0;Compression Level=0;Real Time Olap=False;Packet Size=4096";
			// Placeholders: {0} is the catalog m_olap_ri, {1} is the data source m_server_ri, {2}
			// is the protection level chosen above, and {3} is the MSOLAP provider.
			connstr = String.Format(connstr, m_olap_ri, m_server_ri, protection_level, MSOLAP);

			server = new Microsoft.AnalysisServices.Server();
			server.Connect(connstr);

			// Drops any trace already registered under TRACEID, so the Add below creates the only
			// trace with that name and ID.
			trc = server.Traces.FindByName(TRACEID);
			if (trc != null) {
				trc.Drop();
			}

			trc = server.Traces.Add(TRACEID, TRACEID);

			trc.OnEvent += new TraceEventHandler(trc_OnEvent);
			trc.Stopped += new TraceStoppedEventHandler(trc_Stopped);

			// With AutoRestart off, the trace does not start again by itself if the Analysis
			// Services service restarts.
			trc.AutoRestart = false;

			//   ProgressBegin
			TraceEvent e1 = trc.Events.Add(TraceEventClass.ProgressReportBegin);
			AddAllTraceColumns(e1, TraceEventClass.ProgressReportBegin);

			//   ProgressCurrent
			TraceEvent e2 = trc.Events.Add(TraceEventClass.ProgressReportCurrent);
			AddAllTraceColumns(e2, TraceEventClass.ProgressReportCurrent);

			//   ProgressEnd
			TraceEvent e3 = trc.Events.Add(TraceEventClass.ProgressReportEnd);
			AddAllTraceColumns(e3, TraceEventClass.ProgressReportEnd);

			//   ProgressError
			TraceEvent e4 = trc.Events.Add(TraceEventClass.ProgressReportError);
			AddAllTraceColumns(e4, TraceEventClass.ProgressReportError);

			//   ErrorEvent
			TraceEvent e5 = trc.Events.Add(TraceEventClass.Error);
			AddAllTraceColumns(e5, TraceEventClass.Error);
			
			// Events added above exist only locally until Update sends the trace definition to the
			// server. Start must come after it.
			trc.Update();

			trc.Start();
			formProcess = new FormProcess(this);
			formProcess.Show();

			// The progress label is refreshed from lastNodeText every 2000 ms instead of on each
			// trace event.
			tree_timer.Interval = 2000;
			tree_timer.Enabled = true;
			tree_timer.Tick += new EventHandler(tree_timer_Tick);
			tree_timer.Start();
		}

		private void tree_timer_Tick(object sender, EventArgs e) {
			formProcess.label.Text = lastNodeText;
		}

		private void OnEndTrace() {
			formProcess.Hide();
			formProcess.buttonCancel.Enabled = true;
			tree_timer.Enabled = false;
			tree_timer.Stop();

			// Looks the trace up again by name instead of using the trc field. When server is null
			// the lookup is skipped and only the UI is reset.
			trc = server == null ? null : server.Traces.FindByName(TRACEID);
			if (trc != null) {
				trc.Drop();
				trc = null;
			}
			if (server != null) {
				server.Disconnect();
				server = null;
			}
		}

		private void OnStartBuildIndex() {
			formIndexes.Show(this);
			// Resets the counters that OnStartIndexThread and OnEndIndexThread show in
			// labelIndexes.
			aantal_index_threads = 0;
			aantal_threads = 0;
			aantal_aangemaakt = 0;
			stop_indexes_error = false;

			// A new timer is created on each start; its Tick runs timer_indexes_Tick every 100 ms
			// until OnEndBuildIndex stops it.
			timer_indexes = new System.Windows.Forms.Timer();
			timer_indexes.Enabled = true;
			timer_indexes.Interval = 100;
			timer_indexes.Tick += new System.EventHandler(timer_indexes_Tick);
		}

		private void OnEndBuildIndex() {
			formIndexes.Hide();
			timer_indexes.Stop();
			timer_indexes.Enabled = false;
			// Releases the thread blocked on waitIndexHandles, which must hold an AutoResetEvent
			// at index 0 before this runs.
			AutoResetEvent autoEvent = (AutoResetEvent)waitIndexHandles[0];
			autoEvent.Set();
		}

		private void OnStartIndexThread(IndexPara para) {
			// The list item is kept in para.lvi so OnEndIndexThread can remove that exact item
			// later.
			para.lvi = formIndexes.listView.Items.Add(para.name);
			// The first number is the list item count, which these two handlers keep equal to the
			// number of threads running. For example, 3 items, aantal_aangemaakt 10 and 40
			// collected indexes give "…3, aangemaakt 10/40".
			formIndexes.labelIndexes.Text = String.Format("Aantal parallelle bewerkingen {0}, aangemaakt {1}/{2}", formIndexes.listView.Items.Count, aantal_aangemaakt, indexes_collection.Count);
		}

		private void OnEndIndexThread(IndexPara para) {
			formIndexes.listView.Items.Remove(para.lvi);
			formIndexes.labelIndexes.Text = String.Format("Aantal parallelle bewerkingen {0}, aangemaakt {1}/{2}", formIndexes.listView.Items.Count, aantal_aangemaakt, indexes_collection.Count);
		}

		/// <summary>
		/// Reached through form.Invoke from the script runners. The worker stays blocked on
		/// waitHandles after this returns, so only the buttons shown here lead on. The failing
		/// script's temp file path is kept in current_error_file.
		/// </summary>
		private void OnSqlError(string file, string output) {
			current_error_file = file;
			timer_common.Enabled = false;
			timer_common.Stop();
			SetLoadingCircle(false);
			tvSetup.SelectedNode.ForeColor = Color.Red;

			buttonRetry.Visible = true;
			buttonEdit.Visible = true;
			buttonRetry.Select();

			AddOutput(output);
		}

		private void OnBeginOutput(string text) {
			// Saves the log so OnEndOutput can put it back after the temporary text. A second call
			// before OnEndOutput overwrites the saved copy.
			output_save = richTextBoxOutput.Text;
			richTextBoxOutput.Text = text;
		}

		private void OnEndOutput() {
			richTextBoxOutput.Text = output_save;
		}

		private void OnStartSyncRI() {
			// Resets the retry counter and sets timertype, which tells timer_Tick which status
			// query to run. Polling runs every 5000 ms.
			s_retry = 0;
			timertype = TimerType.SyncRI;
			output_save = richTextBoxOutput.Text;
			timer.Interval = 5000;
			timer.Enabled = true;
			timer.Start();
		}

		private void OnStartSyncRE() {
			s_retry = 0;
			timertype = TimerType.SyncRE;
			output_save = richTextBoxOutput.Text;
			timer.Interval = 5000;
			timer.Enabled = true;
			timer.Start();
		}
		
		private void OnEndSync() {
			timer.Stop();
			timer.Enabled = false;
			AddOutput("End Sync");
		}

		/// <summary>
		/// For SyncRE the snapshot agent status takes precedence. The log reader status is only
		/// looked at once the snapshot agent is neither active (In progress, Start, Retry) nor
		/// failed. Any other state ends polling, restores the saved output and releases the thread
		/// waiting on waitHandles[0].
		/// </summary>
		private void timer_Tick(object sender, EventArgs e) {

			// Without a distributor connection the tick does nothing, and the timer keeps polling.
			if (global_distr_conn == null) {
				return;
			}

			SqlDataReader sqlReader = null;

			try {
				if (timertype == TimerType.SyncRE) {
					// Placeholders are the RE server, the RE database and the publication. Each
					// row is judged on its own, so any row that is not active releases the worker.
					String query = String.Format(SQLAgentStatus, m_server_re, m_db_re, m_publication);
					using (SqlCommand distr_command = new SqlCommand(query, global_distr_conn)) {
						sqlReader = distr_command.ExecuteReader();
						while (sqlReader.Read()) {
							if (!(sqlReader["s_status"] is DBNull) && (
								(string)sqlReader["s_status"] == "In progress" ||
								(string)sqlReader["s_status"] == "Start" ||
								(string)sqlReader["s_status"] == "Retry")) {
								if (!(sqlReader["s_comments"] is DBNull)) {
									richTextBoxOutput.Text = "Snapshot Agent Status :\r\n" + (string)sqlReader["s_comments"];
								}
							} else if (!(sqlReader["s_status"] is DBNull) && ((string)sqlReader["s_status"] == "Fail")) {
								richTextBoxOutput.Text = "Snapshot Agent Status :\r\n" + sqlReader["s_comments"].ToString();
								timer.Stop();
								timer.Enabled = false;
								richTextBoxOutput.Text = output_save;
								// The timer is stopped before the event is set, so no later tick
								// can release the worker a second time.
								AutoResetEvent autoEvent = ((AutoResetEvent)waitHandles[0]);
								autoEvent.Set();
							} else if (!(sqlReader["l_status"] is DBNull) && (
								(string)sqlReader["l_status"] == "In progress" ||
								(string)sqlReader["l_status"] == "Start" ||
								(string)sqlReader["l_status"] == "Retry")) {
								if (!(sqlReader["l_comments"] is DBNull)) {
									richTextBoxOutput.Text = "Log Reader Agent Status :\r\n" + (string)sqlReader["l_comments"];
								}
							} else {
								if (!(sqlReader["s_status"] is DBNull) && ((string)sqlReader["s_status"] == "Fail")) {
									richTextBoxOutput.Text = "Snapshot Agent Status :\r\n" + (string)sqlReader["s_comments"];
								}
								if (!(sqlReader["l_status"] is DBNull) && ((string)sqlReader["l_status"] == "Fail")) {
									richTextBoxOutput.Text = "Log Reader Agent Status :\r\n" + sqlReader["l_comments"].ToString();
								}
								timer.Stop();
								timer.Enabled = false;
								richTextBoxOutput.Text = output_save;
								AutoResetEvent autoEvent = ((AutoResetEvent)waitHandles[0]);
								autoEvent.Set();
							}
						}
						sqlReader.Close();
					}
				} else if (timertype == TimerType.SyncRI) {
					// Placeholders are the RE server, the RE database, the publication, the RI
					// server and the RI database.
					String query = String.Format(SQLDistributionAgentStatus, m_server_re, m_db_re, m_publication, m_server_ri, m_db_ri);
					using (SqlCommand distr_command = new SqlCommand(query, global_distr_conn)) {
						sqlReader = distr_command.ExecuteReader();
						while (sqlReader.Read()) {
							if (!(sqlReader["Status"] is DBNull) && ((string)sqlReader["Status"] == "In progress" ||
								(string)sqlReader["Status"] == "Start" || (string)sqlReader["Status"] == "Retry")) {
								richTextBoxOutput.Text = "Synchronisation Status :\r\n" + (string)sqlReader["message"];
							} else if (!(sqlReader["Status"] is DBNull) && ((string)sqlReader["Status"] == "Fail")) {
								richTextBoxOutput.Text = "Snapshot Agent Status :\r\n" + sqlReader["message"].ToString();
								timer.Stop();
								timer.Enabled = false;
								richTextBoxOutput.Text = output_save;
								AutoResetEvent autoEvent = ((AutoResetEvent)waitHandles[0]);
								autoEvent.Set();
							} else {
								if (!(sqlReader["Status"] is DBNull) && ((string)sqlReader["Status"] == "Fail")) {
									richTextBoxOutput.Text = "Snapshot Agent Status :\r\n" + sqlReader["message"].ToString();
								}
								timer.Stop();
								timer.Enabled = false;
								richTextBoxOutput.Text = output_save;
								AutoResetEvent autoEvent = ((AutoResetEvent)waitHandles[0]);
								autoEvent.Set();
							}
						}
						sqlReader.Close();
					}
				}
			} catch (Exception exception) {
				// On any error the reader is closed, polling stops, the saved output comes back
				// and the worker is released before the exception goes on to the Tick caller.
				if (sqlReader != null && !sqlReader.IsClosed) {
					sqlReader.Close();
				}
				timer.Stop();
				richTextBoxOutput.Text = output_save;
				AutoResetEvent autoEvent = ((AutoResetEvent)waitHandles[0]);
				autoEvent.Set();
				throw exception;
			}
		}

		/// <summary>
		/// Appends a line stamped HH:mm:ss to the log and starts a new group whenever the selected
		/// node differs from the last call. For example, with an empty log, node "Database" and
		/// text "Start." at 09:05:07 the result is "\nDatabase : \n09:05:07 Start."; a second call
		/// for the same node adds "\n09:05:08 …". tvSetup.SelectedNode must not be null.
		/// </summary>
		public void AddOutput(String text, bool error = false) {
			DateTime dt = System.DateTime.Now;

			String ct = dt.Hour.ToString("00") + ":" + dt.Minute.ToString("00") + ":" + dt.Second.ToString("00") + " ";
			string pre = "";
			string key = "";
			string val = "";
			// The two branches differ only in pre: the old text plus a newline when the log
			// already has content.
			if (richTextBoxOutput.Text.Length == 0) {
				key = tvSetup.SelectedNode.Text + " : ";
				val = ct + text;
			} else {
				pre = richTextBoxOutput.Text + "\n";
				key = tvSetup.SelectedNode.Text + " : ";
				val = ct + text;
			}

			if (prev_selected_node != key) {
				richTextBoxOutput.Text = pre + "\n" + key + "\n" + val;
			} else {
				richTextBoxOutput.Text = pre + val;
			}

			prev_selected_node = key;
			richTextBoxOutput.SelectionStart = richTextBoxOutput.Text.Length;
			richTextBoxOutput.ScrollToCaret();

			// Marks the node red and sets the errors flag, which OnStartInstall clears for the
			// next run.
			if (error) {
				tvSetup.SelectedNode.ForeColor = Color.Red;
				errors = true;
			}
		}

		public void OnSetOutputError(string text, bool error = false) {
			AddOutput(text, error);
		}

		public void OnSetOutput(string text) {
			AddOutput(text);
		}

		/// <summary>
		/// Returns false without selecting anything once cancellation is pending. Otherwise it
		/// returns the node's checkbox state and logs "Start." only for a checked node.
		/// </summary>
		public bool OnSetSelectedTreeNode(string name) {
			if (backgroundWorker.CancellationPending) {
				return false;
			}

			bool onOff = SelectNode(name);
			if (onOff) {
				AddOutput("Start.");
			}
			return onOff;
		}

		public TreeNode OnGetSelectedTreeNode() {
			return tvSetup.SelectedNode;
		}

		public void OnStartInstall() {
			
			// Also clears red from earlier runs, which SelectNode deliberately keeps.
			foreach (TreeNode node in tvSetup.Nodes) {
				node.BackColor = Color.FromKnownColor(KnownColor.Control);
				node.ForeColor = Color.Black;
			}
			EnableControls(false);
			errors = false;
			SetLoadingCircle(true);
			richTextBoxOutput.Clear();
			startTime = DateTime.Now;

			// A new timer_common is created for each install, with timer_common_Tick every 100 ms.
			// OnSqlError and the end handlers stop it.
			timer_common = new System.Windows.Forms.Timer();
			timer_common.Interval = 100;
			timer_common.Enabled = true;
			timer_common.Tick += new System.EventHandler(timer_common_Tick);
			
		}

		private void SetLoadingCircle(bool start) {
			loadingCircle.Visible = start;
			loadingCircle.Active = start;
		}

		public void OnEndInstall() {
			SetLoadingCircle(false);
			SelectNode("Versie");
			EnableControls(true);
			timer_common.Enabled = false;
			timer_common.Stop();

			// Selecting "Versie" again through OnSetSelectedTreeNode logs "Start." and shows the
			// finish message only when that node is checked and no cancellation is pending.
			if (OnSetSelectedTreeNode("Versie")) {
				string message = String.Format("Installie is afgerond.\nCubeVersion : {0}", CubeVersion);
				MessageBox.Show(this, message, "RI-Installatie",
					MessageBoxButtons.OK, MessageBoxIcon.Information);
			}
		}

		public void OnEndInstallException() {
			SetLoadingCircle(false);
			SelectNode("Versie");
			EnableControls(true);
			timer_common.Enabled = false;
			timer_common.Stop();

			// Unlike OnEndInstall, this message is shown whether or not the "Versie" node is
			// checked.
			string message = "Installie is afgerond met fouten !\n";
			MessageBox.Show(this, message, "RI-Installatie",
				MessageBoxButtons.OK, MessageBoxIcon.Information);
		}

		public void OnInstallException(Exception ex) {
			SetLoadingCircle(false);
			EnableControls(true);
			timer.Enabled = false;
			// The message is logged under the node that is selected when the exception arrives.
			AddOutput(ex.Message);
		}

		private void buttonExit_Click(object sender, EventArgs e) {
			Close();
		}

		private void buttonNext_Click(object sender, EventArgs e) {
			tvSetup.SelectedNode = tvSetup.SelectedNode.NextNode;
		}

		private void buttonPrev_Click(object sender, EventArgs e) {
			tvSetup.SelectedNode = tvSetup.SelectedNode.PrevNode;
		}

		private void SelectNode(int index) {
			SelectNode(tvSetup.Nodes[index].Name);
		}

		/// <summary>
		/// Reports the checkbox state, not the selection. A name missing from the top-level nodes
		/// gives false.
		/// </summary>
		private bool IsNodeSelected(string name) {
			TreeNode node = tvSetup.Nodes[name];
			if (node == null) {
				return false;
			}
			return node.Checked;
		}

		/// <summary>
		/// Resets every top-level node that is not red, then highlights the target blue on white
		/// unless it is red, so error marks survive navigation. name must match a top-level node,
		/// because the indexer returns null otherwise. Returns the node's Checked state.
		/// </summary>
		private bool SelectNode(string name) {
			tvSetup.BeginUpdate();
			foreach (TreeNode node in tvSetup.Nodes) {
				if (node.ForeColor != Color.Red) {
					node.BackColor = Color.FromKnownColor(KnownColor.Control);
					node.ForeColor = Color.Black;
				}
			}

			tvSetup.SelectedNode = tvSetup.Nodes[name];
			if (tvSetup.SelectedNode.ForeColor != Color.Red) {
				tvSetup.SelectedNode.BackColor = Color.Blue;
				tvSetup.SelectedNode.ForeColor = Color.White;
			}
			tvSetup.EndUpdate();
			tvSetup.Refresh();
			return tvSetup.SelectedNode.Checked;
		}

		private void FormSetup_Load(object sender, EventArgs e) {
			FormWait formWait = new FormWait();
			formWait.Show();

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

			// Sets the default RI server to the WMI computer name followed by "\ACA".
			string selectQuery = "select * from Win32_ComputerSystem";
			ManagementScope scope = new ManagementScope(@"root\cimv2");
			SelectQuery query = new SelectQuery(selectQuery);
			ManagementObjectSearcher searcher = new ManagementObjectSearcher(scope, query);
			ManagementObjectCollection collection = searcher.Get();
			foreach (ManagementObject computerSystem in collection) {
				systemName = (string)computerSystem["Name"];
				comboBoxServerRI.Text = systemName + "\\ACA";
			}

			systemName = "";
			selectQuery = "select * from Win32_Processor";
			scope = new ManagementScope(@"root\cimv2");
			query = new SelectQuery(selectQuery);
			searcher = new ManagementObjectSearcher(scope, query);
			collection = searcher.Get();
			// With several processors the last one's Architecture is kept in m_architecture.
			foreach (ManagementObject processor in collection) {
				m_architecture = (UInt16)processor["Architecture"];
			}

			//================================= IPV6 Reporting
			object value = Microsoft.Win32.Registry.GetValue("HKEY_LOCAL_MACHINE\\SYSTEM\\CurrentControlSet\\Services\\Tcpip6\\Parameters", "DisabledComponents", null);
			// The question is asked only when the DisabledComponents value is absent. Once the
			// value is written, later starts skip it.
			if (value == null) {
				formWait.Hide();
				if (MessageBox.Show(
					"De IPv6 Components hebben invloed op de performance van Reporting Services.\nHet is aangeraden deze uit te schakelen op een Windows Server 2008.\nUitschakelen ?",
						"Melding", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes) {
					Microsoft.Win32.Registry.SetValue("HKEY_LOCAL_MACHINE\\SYSTEM\\CurrentControlSet\\Services\\Tcpip6\\Parameters", "DisabledComponents", 32, Microsoft.Win32.RegistryValueKind.DWord);

					if (MessageBox.Show("Het systeem moet herstart worden.  Herstarten ?",
							"Melding", MessageBoxButtons.OKCancel, MessageBoxIcon.Question) == DialogResult.OK) {
						Reboot();
					}
				}
			}
			formWait.Hide();

			FormInstalled formInstalled = new FormInstalled();
			// Cancelling the choice of installation closes the form. Otherwise the chosen item
			// selects the registry key to load.
			if (formInstalled.ShowDialog() == DialogResult.OK) {
				LoadPersistedParameters(formInstalled.item);
			} else {
				Close();
			}
			SelectNode(0);
			comboBoxDedicated.Focus();
		}

		/// <summary>
		/// An empty item reads Software\risetup, anything else reads
		/// Software\risetup\installed\&lt;item&gt;, both under HKLM. CreateSubKey creates the key
		/// when it is missing. Each missing value resets its control to a default: empty text,
		/// checked boxes, or false for copycmd. Any exception, for example Boolean.Parse on a
		/// malformed value, silently stops loading, so controls after that value keep their current
		/// state.
		/// </summary>
		private void LoadPersistedParameters(string item) {
			try {

				string path;
				if (item.Length == 0) {
					path = String.Format("Software\\risetup");
				} else {
					path = String.Format("Software\\risetup\\installed\\{0}", item);
				}
				RegistryKey registry = Registry.LocalMachine.CreateSubKey(path);
				if (registry == null) {
					return;
				}

				object read;

				read = registry.GetValue("m_server_ri");
				if (read != null) {
					comboBoxServerRI.Text = read as string;
				} else {
					comboBoxServerRI.Text = "";
				}

				read = registry.GetValue("m_olap_ri");
				if (read != null) {
					comboBoxAnalysisRI.Text = read as string;
				} else {
					comboBoxAnalysisRI.Text = "";
				}

				read = registry.GetValue("m_db_ri");
				if (read != null) {
					comboBoxDbRI.Text = read as string;
				} else {
					comboBoxDbRI.Text = "";
				}

				read = registry.GetValue("m_data_location");
				if (read != null) {
					textBoxDataLocation.Text = read as string;
				} else {
					textBoxDataLocation.Text = "";
				}

				read = registry.GetValue("m_log_location");
				if (read != null) {
					textBoxLogLocation.Text = read as string;
				} else {
					textBoxLogLocation.Text = "";
				}

				read = registry.GetValue("m_replication_location");
				if (read != null) {
					textBoxReplicationLocation.Text = read as string;
				} else {
					textBoxReplicationLocation.Text = "";
				}

				read = registry.GetValue("m_backup_location");
				if (read != null) {
					textBoxBackupLocation.Text = read as string;
				} else {
					textBoxBackupLocation.Text = "";
				}

				read = registry.GetValue("m_agent_account");
				if (read != null) {
					textBoxAgentAccount.Text = read as string;
				} else {
					textBoxAgentAccount.Text = "";
				}

				read = registry.GetValue("m_agent_password");
				if (read != null) {
					textBoxAgentPassword.Text = read as string;
				} else {
					textBoxAgentPassword.Text = "";
				}

				read = registry.GetValue("m_agent_disabled");
				if (read != null) {
					// Booleans are stored as strings and parsed with Boolean.Parse, so only "True"
					// or "False" in any case are accepted.
					checkBoxAgentDisabled.Checked = Boolean.Parse(read as string);
				} else {
					checkBoxAgentDisabled.Checked = true;
				}

				read = registry.GetValue("m_memory_disabled");
				if (read != null) {
					checkBoxMemory.Checked = Boolean.Parse(read as string);
				} else {
					checkBoxMemory.Checked = true;
				}

				read = registry.GetValue("m_server_re");
				if (read != null) {
					comboBoxServerRE.Text = read as string;
				} else {
					comboBoxServerRE.Text = "";
				}

				read = registry.GetValue("m_db_re");
				if (read != null) {
					comboBoxDbRE.Text = read as string;
				} else {
					comboBoxDbRE.Text = "";
				}

				read = registry.GetValue("m_company");
				if (read != null) {
					comboBoxCompany.Text = read as string;
				} else {
					comboBoxCompany.Text = "";
				}

				read = registry.GetValue("m_type_server");
				if (read != null) {
					// The stored text is compared with RITypeServer names and mapped to combo
					// indexes 0, 1 or 2. Any other text leaves the current index in place.
					if ((string)read == RITypeServer.RIStandAlone.ToString()) {
						comboBoxDedicated.SelectedIndex = 0;
					} else if ((string)read == RITypeServer.RERIDedicated.ToString()) {
						comboBoxDedicated.SelectedIndex = 1;
					} else if ((string)read == RITypeServer.RIStandAloneWithoutReplication.ToString()) {
						comboBoxDedicated.SelectedIndex = 2;
					} 
				}

				read = registry.GetValue("m_init_subscription");
				if (read != null) {
					formReplication.checkBoxInitSubscription.Checked = Boolean.Parse(read as string);
				} else {
					formReplication.checkBoxInitSubscription.Checked = true;
				}

				read = registry.GetValue("m_init_repl");
				if (read != null) {
					formReplication.checkBoxInitRepl.Checked = Boolean.Parse(read as string);
				} else {
					formReplication.checkBoxInitRepl.Checked = true;
				}

				read = registry.GetValue("m_template");
				if (read != null) {
					comboBoxTemplate.SelectedItem = read;
				} else {
					comboBoxTemplate.SelectedIndex = 0;
				}

				read = registry.GetValue("textBoxMemory");
				if (read != null) {
					textBoxMemory.Text = read as string;
				} else {
					textBoxMemory.Text = "";
				}

				read = registry.GetValue("labelMemory");
				if (read != null) {
					labelMemory.Text = read as string;
				} else {
					labelMemory.Text = "";
				}

				read = registry.GetValue("m_foto_netwerk_lokatie");
				if (read != null) {
					formFoto.netwerk_lokatie = read as string;
				} else {
					formFoto.netwerk_lokatie = "";
				}

				read = registry.GetValue("m_foto_copycmd");
				if (read != null) {
					formFoto.copycmd = Boolean.Parse(read as string);
				} else {
					formFoto.copycmd = false;
				}

				foreach (TreeNode node in tvSetup.Nodes) {
					// Each top-level node's checkbox is stored under "Node " plus its Name. Nodes
					// without a stored value keep their state.
					read = registry.GetValue("Node " + node.Name);
					if (read != null) {
						node.Checked = Boolean.Parse(read as string);
					}
				}

				RegistryKey subkey = registry.CreateSubKey("ReplCompanies");
				if (subkey != null) {
					formReplication.checkedListBoxCompany.Items.Clear();
					string[] values = subkey.GetValueNames();
					// In ReplCompanies only the value names are used: each is a company added to
					// m_company_collection and listed as checked.
					foreach (string value in values) {
						m_company_collection.Add(value);
						formReplication.checkedListBoxCompany.Items.Add(value, true);
					}
				}

				registry.Close();
			} catch (Exception) {
			}
		}

		private void Reboot() {
			try {
				// shutdown /r /t 0 restarts at once. Only a failure to start the process is
				// reported.
				ProcessStartInfo procStartInfo = new ProcessStartInfo("shutdown", "/r /t 0");
				procStartInfo.RedirectStandardInput = true;
				procStartInfo.RedirectStandardOutput = true;
				procStartInfo.RedirectStandardError = true;
				procStartInfo.UseShellExecute = false;
				procStartInfo.CreateNoWindow = true;
				procStartInfo.WindowStyle = ProcessWindowStyle.Hidden;
				Process.Start(procStartInfo);
			} catch (Exception ex) {
				MessageBox.Show(ex.Message);
			}
		}

		/// <summary>
		/// Returns false instead of throwing and leaves the error text in
		/// RunQuerySilentExceptionMessage, which is cleared at the start so no old message remains.
		/// With no_separators the query runs as a single command, and an empty query returns true
		/// without running.
		/// </summary>
		private bool RunQuerySilent(SqlConnection conn, string query, bool no_separators = false) {
			try {
				RunQuerySilentExceptionMessage = "";
				if (no_separators) {
					if (query.Length == 0) {
						return true;
					}
					SqlCommand command = new SqlCommand(query, conn);
					command.CommandTimeout = SQLCommandTimeout;
					command.ExecuteNonQuery();
				} else {
					// The split is on the lines holding only GO. Empty pieces are skipped. The
					// first failing batch stops the rest, stores its message in
					// RunQuerySilentExceptionMessage and returns false.
					string[] commands = Regex.Split(query, @"^\s*GO\s*$", RegexOptions.Multiline);
					foreach (string node in commands) {
						if (node.Length == 0) {
							continue;
						}
						SqlCommand command = new SqlCommand(node, conn);
						command.CommandTimeout = SQLCommandTimeout;
						command.ExecuteNonQuery();
					}
				}
			} catch (Exception ex) {
				RunQuerySilentExceptionMessage = ex.Message;
				return false;
			}
			return true;
		}

		private void RunQueryEdit(SqlConnection conn, string query) {
			RunQueryEdit(conn, query, null);
		}

		/// <summary>
		/// Repeats the whole script until it runs without a SqlException, restarting at the first
		/// batch, so batches before the failing one run again. Multiline makes ^ and $ match at
		/// line ends, and the match is case-sensitive, so only upper-case GO separates batches.
		/// Exceptions that are not SqlException propagate unhandled.
		/// </summary>
		private void RunQueryEdit(SqlConnection conn, string query, string surrogateQuery) {
			while (true) {
				try {
					string[] commands = Regex.Split(query, @"^\s*GO\s*$", RegexOptions.Multiline);
					foreach (string node in commands) {
						if (node.Length == 0) {
							continue;
						}
						SqlCommand command = new SqlCommand(node, conn);
						command.CommandTimeout = SQLCommandTimeout;
						command.ExecuteNonQuery();
					}
				} catch (SqlException ex) {
					// The text written is surrogateQuery when given, otherwise the query itself.
					// ".sql" is appended to a temp file name.
					string file = Path.GetTempFileName() + ".sql";
					StreamWriter wtr = File.CreateText(file);
					if (surrogateQuery == null) {
						wtr.Write(query);
					} else {
						wtr.Write(surrogateQuery);
					}
					wtr.Close();
					string message = String.Format("Fout gevonden in {0}.\r\nLos de fout op.\r\n{1}", ex.Procedure, ex.Message);
					// Invoke is synchronous, so the UI has already shown the error when the new
					// event is created and the worker blocks on it.
					form.Invoke(new SqlErrorEdit(OnSqlError), file, message);
					waitHandles = new WaitHandle[] { new AutoResetEvent(false) };
					WaitHandle.WaitAll(waitHandles);
					if (backgroundWorker.CancellationPending) {
						// Cancellation rethrows the SQL error instead of retrying.
						throw ex;
					}
					continue;
				}
				break;
			}
		}

		/// <summary>
		/// Runs the script once. On a SqlException it writes the sp_create text from the server to
		/// a temp file via CopySP2File, reports it through form.SqlErrorDelegate and waits like
		/// RunQueryEdit. It then returns false so the caller decides whether to retry, or rethrows
		/// if cancellation is pending.
		/// </summary>
		private bool RunQueryEdit_sp_create(SqlConnection conn, string query) {
			try {
				string[] commands = Regex.Split(query, @"^\s*GO\s*$", RegexOptions.Multiline);
				foreach (string node in commands) {
					if (node.Length == 0) {
						continue;
					}
					SqlCommand command = new SqlCommand(node, conn);
					command.CommandTimeout = SQLCommandTimeout;
					command.ExecuteNonQuery();
				}
			} catch (SqlException ex) {
				string file = Path.GetTempFileName() + ".sql";
				CopySP2File(conn, "sp_create", file);
				string message = String.Format("Fout gevonden in {0}.\r\nLos de fout op.\r\n{1}", ex.Procedure, ex.Message);
				form.Invoke(form.SqlErrorDelegate, file, message);
				waitHandles = new WaitHandle[] { new AutoResetEvent(false) };
				WaitHandle.WaitAll(waitHandles);
				if (backgroundWorker.CancellationPending) {
					throw ex;
				}
				return false;
			}
			return true;
		}

		/// <summary>
		/// Sums the rows of the first result set of each batch. For example, batches returning 3
		/// and 2 rows give 5. Errors propagate to the caller.
		/// </summary>
		private int RunQueryCountRecords(SqlConnection conn, string query) {
			int ret = 0;
			string[] commands = Regex.Split(query, @"^\s*GO\s*$", RegexOptions.Multiline);
			foreach (string node in commands) {
				if (node.Length == 0) {
					continue;
				}
				SqlCommand command = new SqlCommand(node, conn);
				command.CommandTimeout = SQLCommandTimeout;
				SqlDataReader rdr = command.ExecuteReader();
				while (rdr.Read()) {
					ret++;
				}
				rdr.Close();
			}
			return ret;
		}
	}
}
