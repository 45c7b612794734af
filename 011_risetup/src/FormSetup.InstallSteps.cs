/*
 * Holds the install steps and the start/cancel handling of the setup form. When the install button
 * reads "Installeer", a click checks and copies the control values into m_ fields, saves them in
 * the registry and starts backgroundWorker. The worker-side step methods read only those fields,
 * and they pass UI changes back through Invoke. Most steps first select their tree node and are
 * skipped when that call returns false. GetInstanceAndMachineName sets the service names, provider
 * names and tools folder that later steps depend on. A second click cancels: it sends an XMLA
 * cancel, stops replication agents where needed and signals waitHandles[0].
 */
using System;
using System.Windows.Forms;
using System.Data;
using System.Data.SqlClient;
using System.Management;
using System.Threading;
using System.Security.Cryptography;
using Microsoft.Win32;
using Microsoft.AnalysisServices;
using Microsoft.AnalysisServices.Xmla;
using Microsoft.AnalysisServices.AdomdClient;
using System.IO;
using System.Text.RegularExpressions;

namespace risetup
{
    public partial class FormSetup : Form
    {
        /// <summary>
        /// Splits on lines that hold only the text "GO", and runs each
        /// piece as its own batch with SQLCommandTimeout. An exception stops the remaining batches,
        /// but earlier batches have already run.
        /// </summary>
        private void RunQuery(SqlConnection conn, string query)
        {
            // RegexOptions.Multiline makes ^ and $ match at each line, so a split happens only
            // where "GO" stands alone on its line, with whitespace allowed around it. The match is
            // case-sensitive, so "go" does not split. Example: "A\nGO\nB" gives the batches "A\n"
            // and "\nB".
            string[] qs = Regex.Split(query, @"^\s*GO\s*$", RegexOptions.Multiline);
            foreach (string q in qs) {
                // Only zero-length pieces are skipped. A script that starts with "GO" yields such
                // an empty first piece.
                if (q.Length == 0) continue;
                // Every batch runs on the caller's connection. The connection must already be
                // open, and closing it is left to the caller.
                SqlCommand comm = new SqlCommand(q, conn);
                comm.CommandTimeout = SQLCommandTimeout;
                comm.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Splits and runs the batches the same way RunQuery does, but reads the script from a file
        /// first.
        /// </summary>
        private void RunQueryInFile(SqlConnection conn, string file)
        {
            // A missing file returns without error and without running anything, so callers cannot
            // tell it apart from an empty script.
            if (false == File.Exists(file)) return;

            string scriptsql = File.ReadAllText(file);

            string[] qs = Regex.Split(scriptsql, @"^\s*GO\s*$", RegexOptions.Multiline);
            foreach (string q in qs) {
                if (q.Length == 0) continue;
                SqlCommand comm = new SqlCommand(q, conn);
                comm.CommandTimeout = SQLCommandTimeout;
                comm.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// With false, locks the inputs while the worker runs; with true, unlocks them afterwards.
        /// buttonInstall stays pressable while locked, and its caption switches between the values
        /// that buttonInstall_Click tests to choose between starting and cancelling.
        /// </summary>
        private void EnableControls(bool enabled)
        {
            this.comboBoxDedicated.Enabled = enabled;
            this.tvSetup.Enabled = enabled;

            this.comboBoxServerRI.Enabled = enabled;
            if (true == this.checkBoxMemory.Checked) { // de waarde mag niet per ongeluk nog bewerkt worden.
            }
            else {
                this.textBoxMemory.Enabled = enabled;
                this.labelMemory.Enabled = enabled;
                this.labelMemoryStatic.Enabled = enabled;
            }
            this.checkBoxMemory.Enabled = enabled;
            this.buttonMemory.Enabled = enabled;
            this.comboBoxAnalysisRI.Enabled = enabled;
            this.comboBoxDbRI.Enabled = enabled;
            this.textBoxDataLocation.Enabled = enabled;
            this.textBoxLogLocation.Enabled = enabled;
            // Replication controls change only for dedicated index 0 or 2, which
            // buttonInstall_Click maps to RIStandAlone and RIStandAloneWithoutReplication. With
            // index 1 (RERIDedicated) they keep the state they already had.
            if (this.comboBoxDedicated.SelectedIndex == 0 ||
                this.comboBoxDedicated.SelectedIndex == 2) {
                this.textBoxReplicationLocation.Enabled = enabled;
                this.labelServerREStatic.Enabled = enabled;
                this.labelReplicationLocationStatic.Enabled = enabled;
            }
            this.textBoxBackupLocation.Enabled = enabled;
            this.buttonGetCurrentLocations.Enabled = enabled;
            if (true == this.checkBoxAgentDisabled.Checked) { // de waarde mag niet per ongeluk nog bewerkt worden.
            }
            else {
                this.textBoxAgentAccount.Enabled = enabled;
                this.textBoxAgentPassword.Enabled = enabled;
                this.labelAgentAccountStatic.Enabled = enabled;
                this.labelAgentPasswordStatic.Enabled = enabled;
            }
            this.buttonGetAgent.Enabled = enabled;
            if (this.comboBoxDedicated.SelectedIndex == 0 ||
                this.comboBoxDedicated.SelectedIndex == 2) {
                this.comboBoxServerRE.Enabled = enabled;
            }
            this.comboBoxDbRE.Enabled = enabled;
            this.comboBoxCompany.Enabled = enabled;
            if (this.comboBoxDedicated.SelectedIndex == 0 ||
                this.comboBoxDedicated.SelectedIndex == 2) {
                this.formReplication.checkBoxInitSubscription.Enabled = enabled;
                this.formReplication.checkBoxInitRepl.Enabled = enabled;
            }
            this.buttonExit.Enabled = enabled;
            this.checkBoxAgentDisabled.Enabled = enabled;
            this.buttonEditOutput.Enabled = enabled;
            this.labelStatic1.Enabled = enabled;
            this.labelStatic2.Enabled = enabled;
            this.labelStatic3.Enabled = enabled;
            this.labelStatic4.Enabled = enabled;
            this.labelDataLocation.Enabled = enabled;
            this.labelLogLocation.Enabled = enabled;
            this.labelBackLocation.Enabled = enabled;
            this.labelStatic8.Enabled = enabled;
            this.labelStatic9.Enabled = enabled;
            if (this.comboBoxDedicated.SelectedIndex == 0 ||
                this.comboBoxDedicated.SelectedIndex == 2) {
                this.buttonReplSetup.Enabled = enabled;
                this.labelReplSetup.Enabled = enabled;
            }
            this.comboBoxTemplate.Enabled = enabled;
            this.buttonInstallatie.Enabled = enabled;
            // The button is left enabled when locking, so that the "Onderbreek" caption can be
            // clicked to interrupt. Only the exact caption "Installeer" starts an install.
            if (enabled == true) {
                this.buttonInstall.Enabled = true;
                this.buttonInstall.Text = "Installeer";
            }
            else {
                this.buttonInstall.Text = "Onderbreek";
            }
        }

        /// <summary>
        /// Connects to ri_server with an empty database in SQLConnectionString and reads four
        /// SERVERPROPERTY values in one row. It then fills instance, machine, edition and version
        /// fields and derives service names, provider names and the ReplData share from them. Any
        /// exception returns false. Fields assigned before the failure keep their new values, and
        /// the others keep their previous values.
        /// </summary>
        private bool GetInstanceAndMachineName(String ri_server)
        {
            SqlConnection conn = null;
            try {
                String connection_string = String.Format(SQLConnectionString, ri_server, "", SQLConnectionTimeout);
                conn = new SqlConnection(connection_string);
                conn.Open();
                object oInstanceName = null;
                object oMachineName = null;
                object oEditionNumber = null;
                object oProductVersion = null;
                using (SqlCommand comm = new SqlCommand()) {
                    comm.Connection = conn;
                    comm.CommandType = CommandType.Text;
                    comm.CommandText = "select serverproperty('InstanceName'), serverproperty('MachineName'), serverproperty('EngineEdition'), serverproperty('ProductVersion')";
                    using (SqlDataReader reader = comm.ExecuteReader()) {
                        if (reader.Read()) {
                            oInstanceName = reader[0];
                            oMachineName = reader[1];
                            oEditionNumber = reader[2];
                            oProductVersion = reader[3];
                        }
                        reader.Close();
                    }
                }
                // InstanceName is NULL on a default instance, so instanceName becomes "". That
                // empty value selects the default service names below.
                instanceName = "";
                if (false == (oInstanceName is System.DBNull)) { instanceName = (String)oInstanceName; }
                machineName = "";
                if (false == (oMachineName is System.DBNull)) { machineName = (String)oMachineName; }
                editionNumber = -1;
                // EngineEdition arrives as an int. A value of -1 marks that it could not be read.
                if (false == (oEditionNumber is System.DBNull)) { editionNumber = (int)oEditionNumber; }
                sqlVersion = "";
                if (false == (oProductVersion is System.DBNull)) { sqlVersion = (String)oProductVersion; }
                // Maps the major version in ProductVersion to the tools folder number and the
                // provider names. Example: "12.0.2000.8" gives "120", "MSOLAP.6" and "SQLNCLI11".
                // Any other major version leaves SqlPathVersion at "100" and MSOLAP and SQLNCLI at
                // their earlier values.
                SqlPathVersion = "100";
                if (sqlVersion.StartsWith("10."))
                {
                    SqlPathVersion = "100";
                    MSOLAP = "MSOLAP.4";
                    SQLNCLI = "SQLNCLI10.1";
                }
                else if (sqlVersion.StartsWith("11."))
                {
                    SqlPathVersion = "110";
                    MSOLAP = "MSOLAP.5";
                    SQLNCLI = "SQLNCLI11";
                }
                else if (sqlVersion.StartsWith("12."))
                {
                    SqlPathVersion = "120";
                    MSOLAP = "MSOLAP.6";
                    SQLNCLI = "SQLNCLI11";
                }
                else if (sqlVersion.StartsWith("13.")) {
                    SqlPathVersion = "130";
                    MSOLAP = "MSOLAP.7";
                    SQLNCLI = "SQLNCLI11";
                }
                // A named instance X gives "MSSQL$X", "MSOLAP$X" and "SQLAgent$X".
                // RestartSQLServer and SetupReplicatieRI pass these to "net stop/start", and
                // SetupReplicatieRI also uses the agent name in its WMI path.
                if (instanceName == "")
                    SQLMSServiceName = "MSSQLSERVER";
                else
                    SQLMSServiceName = "MSSQL$" + instanceName;
                if (instanceName == "")
                    SQLOlapServiceName = "MSSQLServerOLAPService";
                else
                    SQLOlapServiceName = "MSOLAP$" + instanceName;
                if (instanceName == "")
                    SQLAgentServiceName = "SQLSERVERAGENT";
                else
                    SQLAgentServiceName = "SQLAgent$" + instanceName;
                // Builds the UNC path \\machine\ReplData. The name matches the share that
                // SetupReplicatieRI creates with CreateShare, and the path is passed to
                // SQLConfigureDistributorRI.
                m_replication_share = "\\\\" + machineName + "\\ReplData";
                conn.Close();
            }
            catch (Exception) {
                if (conn != null && conn.State == ConnectionState.Open)
                    conn.Close();
                return false;
            }
            return true;
        }

        /// <summary>
        /// Writes the current parameters under HKLM\Software\risetup\installed\&lt;n&gt;. It reuses
        /// the subkey whose six identifying values (both servers, both databases, company and OLAP
        /// database) all match; otherwise it creates max+1, so existing subkeys "1" and "3" with no
        /// match give "4". Any exception, including a missing right to write to HKLM, abandons the
        /// save silently.
        /// </summary>
        private void PersistParameters()
        {
            try {
                RegistryKey key = Registry.LocalMachine.CreateSubKey("Software\\risetup\\installed");
                if (key == null) return;
                bool newKey = true;
                int maxKeyValue = 0;
                String existingKey = "";
                foreach (String itemkey in key.GetSubKeyNames()) {
                    // Subkey names must parse as integers. A non-numeric name throws, and the
                    // catch then ends the save with nothing written.
                    int kval = int.Parse(itemkey);
                    if (kval > maxKeyValue)
                        maxKeyValue = kval;
                    InstalledItem itr = new InstalledItem(itemkey);
                    if ((itr.m_server_ri == m_server_ri) &&
                        (itr.m_server_re == m_server_re) &&
                        (itr.m_db_ri == m_db_ri) &&
                        (itr.m_db_re == m_db_re) &&
                        (itr.m_company == m_company) &&
                        (itr.m_olap_ri == m_olap_ri)) {
                        newKey = false;
                        existingKey = itemkey;
                        break;
                    }
                }
                // The increment happens even when a match was found, but the value is used only in
                // the new-key branch.
                maxKeyValue++;
                String keyName;
                if (newKey == true)
                    keyName = String.Format("Software\\risetup\\installed\\{0}", maxKeyValue);
                else
                    keyName = String.Format("Software\\risetup\\installed\\{0}", existingKey);
                key = Registry.LocalMachine.CreateSubKey(keyName);
                if (key == null) return;
                key.SetValue("m_server_ri", m_server_ri);
                key.SetValue("m_olap_ri", m_olap_ri);
                key.SetValue("m_db_ri", m_db_ri);
                key.SetValue("m_data_location", m_data_location);
                key.SetValue("m_log_location", m_log_location);
                key.SetValue("m_replication_location", m_replication_location);
                key.SetValue("m_backup_location", m_backup_location);
                key.SetValue("m_agent_account", m_agent_account);
                key.SetValue("m_agent_password", m_agent_password);
                key.SetValue("m_agent_disabled", m_agent_disabled);
                key.SetValue("m_memory_disabled", m_memory_disabled);
                key.SetValue("m_server_re", m_server_re);
                key.SetValue("m_db_re", m_db_re);
                key.SetValue("m_company", m_company);
                key.SetValue("m_publication", m_publication);
                // The enum is stored by its name. SetValue writes bool values as the strings
                // "True" and "False".
                key.SetValue("m_type_server", this.m_type_server.ToString());
                key.SetValue("m_sqlserver_restarted", this.m_sqlserver_restarted);
                key.SetValue("m_init_subscription", this.m_init_subscription);
                key.SetValue("m_init_repl", this.m_init_repl);
                key.SetValue("m_template", this.m_template);
                key.SetValue("textBoxMemory", textBoxMemory.Text);
                key.SetValue("labelMemory", labelMemory.Text);
                // SetValue cannot store null, so this value is skipped rather than written when it
                // is absent.
                if (m_foto_netwerk_lokatie != null) {
                    key.SetValue("m_foto_netwerk_lokatie", m_foto_netwerk_lokatie);
                }
                key.SetValue("m_foto_copycmd", m_foto_copycmd);

                // Only the top-level nodes are recorded, one value per node named "Node " plus the
                // node's Name.
                foreach (TreeNode node in this.tvSetup.Nodes) {
                    key.SetValue("Node " + node.Name, node.Checked);
                }

                // Deleting and recreating ReplCompanies drops companies saved by an earlier run
                // that are no longer selected. The false argument avoids an error when the subkey
                // does not exist.
                key.DeleteSubKey("ReplCompanies", false);
                {
                    RegistryKey Company = key.CreateSubKey("ReplCompanies");
                    if (Company != null) {
                        foreach (String replCompany in m_company_collection) {
                            // Each company is stored as a value name set to True. The value itself
                            // carries nothing beyond the company being present.
                            Company.SetValue(replCompany, true);
                        }
                        Company.Close();

                    }
                }

                key.Close();
            }
            catch (Exception) {
            }
        }

        /// <summary>
        /// Does two jobs depending on the button caption: "Installeer" starts an install, and any
        /// other caption cancels the one that is running.
        /// </summary>
        private void buttonInstall_Click(object sender, EventArgs e)
        {
            if (buttonInstall.Text == "Installeer") {
                // All six combo boxes must be non-empty. Only emptiness is checked here, not
                // whether the servers or databases exist.
                if (this.comboBoxServerRI.Text.Length == 0 || this.comboBoxAnalysisRI.Text.Length == 0 || this.comboBoxDbRI.Text.Length == 0 ||
                    this.comboBoxServerRE.Text.Length == 0 || this.comboBoxDbRE.Text.Length == 0 || this.comboBoxCompany.Text.Length == 0)
                {
                    MessageBox.Show("Sommige gegevens zijn niet correct ingevuld.");
                    return;
                }
                SelectNode(0);
                this.m_company_collection.Clear();
                // Companies checked in the replication form are taken unchanged. Otherwise the
                // single company from the combo box is used with "." replaced by "_", so "A.B"
                // becomes "A_B".
                if (this.formReplication.checkedListBoxCompany.CheckedItems.Count > 0) {
                    foreach (String companyItem in formReplication.checkedListBoxCompany.CheckedItems) {
                        this.m_company_collection.Add(companyItem);
                    }
                }
                else {
                    this.m_company_collection.Add(this.comboBoxCompany.Text.Replace(".", "_"));
                }
                this.m_server_ri = this.comboBoxServerRI.Text;
                this.m_olap_ri = this.comboBoxAnalysisRI.Text;
                this.m_db_ri = this.comboBoxDbRI.Text;
                this.m_data_location = this.textBoxDataLocation.Text;
                this.m_log_location = this.textBoxLogLocation.Text;
                this.m_replication_location = this.textBoxReplicationLocation.Text;
                this.m_backup_location = this.textBoxBackupLocation.Text;
                this.m_agent_account = this.textBoxAgentAccount.Text;
                this.m_agent_password = this.textBoxAgentPassword.Text;
                this.m_agent_disabled = this.checkBoxAgentDisabled.Checked;
                this.m_memory_disabled = this.checkBoxMemory.Checked;
                this.m_server_re = this.comboBoxServerRE.Text;
                this.m_db_re = this.comboBoxDbRE.Text;
                this.m_company = this.comboBoxCompany.Text.Replace(".", "_");
                // The publication name is derived from the RE database: m_db_re "Shop" gives "RERI
                // Shop". The stop-agent queries in the cancel path use this name too.
                this.m_publication = "RERI " + this.m_db_re;
                // Dedicated index 0, 1 and 2 map to the three server types. Any other index leaves
                // m_type_server unchanged from earlier.
                if (this.comboBoxDedicated.SelectedIndex == 0) {
                    m_type_server = RITypeServer.RIStandAlone;
                }
                else if (this.comboBoxDedicated.SelectedIndex == 1) {
                    m_type_server = RITypeServer.RERIDedicated;
                }
                else if (this.comboBoxDedicated.SelectedIndex == 2) {
                    m_type_server = RITypeServer.RIStandAloneWithoutReplication;
                }
                // Resetting this flag lets RestartSQLServer restart the services once in this run.
                this.m_sqlserver_restarted = false;
                this.m_init_subscription = formReplication.checkBoxInitSubscription.Checked;
                this.m_init_repl = formReplication.checkBoxInitRepl.Checked;
                this.m_template = (string)comboBoxTemplate.SelectedItem;

                // Parameters are saved before the worker starts, so they are kept even if the
                // install then fails.
                PersistParameters();
                this.backgroundWorker.RunWorkerAsync(this);
                return;
            }

            // Cancel path: the button is disabled and relabelled, so it cannot be clicked again
            // until EnableControls(true) restores it.
            buttonInstall.Text = "Onderbroken";
            buttonInstall.Enabled = false;
            buttonRetry.Visible = false;
            buttonEdit.Visible = false;
            if (formIndexes.Visible == true)
                formIndexes.Hide();
            // A non-null xmla_session means an Analysis Services session is active. A cancel for
            // that session id is formatted into CANCEL_TEMPLATE and sent over a separate
            // XmlaClient connection. Errors are shown to the user, and the rest of the cancel
            // still runs.
            if (xmla_session != null) {
                XmlaClient conn = new XmlaClient();
                try {
                    conn.Connect(this.m_server_ri);
                    String response = String.Empty;
                    String cancelCmd = String.Format(CANCEL_TEMPLATE, "<SessionID>" + xmla_session + "</SessionID>");
                    conn.Execute(cancelCmd, String.Empty, out response, false, true);
                }
                catch (Exception except) {
                    MessageBox.Show(except.Message);
                }
                finally {
                    try { conn.Disconnect(); } catch (Exception) { }
                }
            }
            // CancelAsync only raises the worker's cancellation flag; the worker code has to check
            // it. Every branch below, the catch included, sets waitHandles[0].
            this.backgroundWorker.CancelAsync();
            SqlConnection conn2 = null;
            try {
                // The step is chosen by the selected node's text. The two sync steps first stop
                // the snapshot or distribution agent through the distributor connection.
                // "Instellen Database RI" raises the two index stop flags. A null SelectedNode
                // throws into the catch, which still sets the handle.
                if (tvSetup.SelectedNode.Text == "Synchroniseren RE") {
                    conn2 = OpenDistrConnection();
                    String query = String.Format(SQLStopSnapshotAgent, this.m_server_re, this.m_db_re, this.m_publication);
                    RunQuery(conn2, query);
                    conn2.Close();
                    AutoResetEvent ar = (AutoResetEvent)waitHandles[0];
                    ar.Set();
                }
                else if (tvSetup.SelectedNode.Text == "Synchroniseren RI") {
                    conn2 = OpenDistrConnection();
                    String query = String.Format(SQLStopDistributionAgent, this.m_server_re, this.m_db_re, this.m_publication, this.m_server_ri, this.m_db_ri);
                    RunQuery(conn2, query);
                    conn2.Close();
                    AutoResetEvent ar = (AutoResetEvent)waitHandles[0];
                    ar.Set();
                }
                else if (tvSetup.SelectedNode.Text == "Instellen Database RI") {
                    stop_indexes_error = true;
                    stop_build_indexes = true;
                    AutoResetEvent ar = (AutoResetEvent)waitHandles[0];
                    ar.Set();
                }
                else {
                    AutoResetEvent ar = (AutoResetEvent)waitHandles[0];
                    ar.Set();
                }
            }
            catch (Exception except) {
                if (conn2 != null) {
                    if (conn2.State == ConnectionState.Open)
                        conn2.Close();
                }
                ((AutoResetEvent)waitHandles[0]).Set();
                MessageBox.Show(except.Message);
            }
        }

        /// <summary>
        /// Shows the time since startTime as hh:mm:ss. TimeSpan.Hours runs 0–23, so whole days are
        /// dropped from the display.
        /// </summary>
        void timer_common_Tick(object sender, EventArgs e)
        {
            TimeSpan tt = DateTime.Now - this.startTime;
            this.labelElapsedTime.Text = tt.Hours.ToString("00") + ":" + tt.Minutes.ToString("00") + ":" + tt.Seconds.ToString("00");
        }

        /// <summary>
        /// Runs the MDX in Version.mdx, read from the working directory, against m_olap_ri on
        /// m_server_ri. It returns the last field of the last row as text, or "" when the file, the
        /// connection or the query fails.
        /// </summary>
        private String GetVersion()
        {
            String CubeVersion = "";
            try {
                string mdx = File.ReadAllText("Version.mdx");

                // A server name containing "HTTP" in any letter case is given Protection Level
                // "Connect"; all other names get "Pkt Privacy".
                string protectionLevel = "Pkt Privacy";
                if (m_server_ri.ToUpper().Contains("HTTP"))
                {
                    protectionLevel = "Connect";
                }

                string connectionString = "Provider=" + MSOLAP + ";Cache Authentication=False;Persist Security Info=True;User ID='';" +
                    "Initial Catalog=" + m_olap_ri + ";" + "Data Source=" + m_server_ri + ";Impersonation Level=Impersonate;Location=;" +
                    "Mode=ReadWrite;Protection Level=" + protectionLevel + ";Auto Synch Period=20000;Default Isolation Mode=0;Default MDX Visual Mode=0;MDX Compatibility=0;MDX Unique Name Style=0;" +
                    "Non Empty Threshold=0;SQLQueryMode=Calculated;Safety Options=2;Secured Cell Value=0;SQL Compatibility=0;Compression Level=0;" +
                    "Real Time Olap=False;Packet Size=4096";
                AdomdConnection cube = new AdomdConnection(connectionString);
                cube.Open();
                int itemCount = 0;
                AdomdCommand cmd = new AdomdCommand(mdx, cube);
                AdomdDataReader reader = cmd.ExecuteReader();
                // Each field overwrites CubeVersion, so only the final value survives. Rows (a,b)
                // and (c,d) give "d".
                while (reader.Read()) {
                    for (int i = 0; i < reader.FieldCount; i++) {
                        System.Object pp = reader.GetValue(i);
                        CubeVersion = pp.ToString();
                    }
                    itemCount++;
                }
                reader.Close();
                cube.Close();
            }
            catch (Exception) {
            }
            return CubeVersion;
        }

        /// <summary>
        /// Final step: selects the "Versie" node and reads the cube version. It then ends through
        /// OnEndInstallException when errors is set, and through OnEndInstall otherwise.
        /// </summary>
        private void SetupVersie()
        {
            Invoke(new SetSelectedTreeNode(this.OnSetSelectedTreeNode), "Versie");
            CubeVersion = GetVersion();
            if (errors) {
                form.Invoke(new EndInstallException(this.OnEndInstallException));
            }
            else
                form.Invoke(new EndInstall(this.OnEndInstall));
        }

        /// <summary>
        /// Calls GetInstanceAndMachineName first so that SqlPathVersion reflects the server. A
        /// version of "130", for example, gives ...\130\Tools\Binn\RSConfigTool.exe.
        /// </summary>
        private void SetupSSRS()
        {
            if ((bool)Invoke(new SetSelectedTreeNode(this.OnSetSelectedTreeNode), "SSRS Configuration Manager") == false) return;
            GetInstanceAndMachineName(this.m_server_ri);
            string SqlPath = SqlPathVersion;
            String cmdName;
            if (m_architecture == 0)
                cmdName = String.Format("C:\\Program Files (x86)\\Microsoft SQL Server\\{0}\\Tools\\Binn\\RSConfigTool.exe", SqlPath);
            else
                cmdName = String.Format("C:\\Program Files (x86)\\Microsoft SQL Server\\{0}\\Tools\\Binn\\RSConfigTool.exe", SqlPath);
            Run(cmdName, "", false, null);
        }

        /// <summary>
        /// Starts LorvaTor2014.exe from the working directory when the "RI Reports" node is
        /// selected.
        /// </summary>
        private void SetupLorvaTor()
        {
            if ((bool)Invoke(new SetSelectedTreeNode(this.OnSetSelectedTreeNode), "RI Reports") == false) return;
            Run("LorvaTor2014.exe", "", false, "SSRS");
        }

        /// <summary>
        /// Ends the install through the exception path without reading the cube version.
        /// </summary>
        private void SetupVersieException()
        {
            Invoke(new SetSelectedTreeNode(this.OnSetSelectedTreeNode), "Versie");
            form.Invoke(new EndInstallException(this.OnEndInstallException));
        }

        /// <summary>
        /// Restarts the SQL Server and Agent services only for RIStandAlone, and at most once per
        /// install. The agent is stopped before the engine and started after it, because the agent
        /// service depends on the engine service.
        /// </summary>
        private void RestartSQLServer(String db)
        {
            GetInstanceAndMachineName(this.m_server_ri);
            if (this.m_type_server == RITypeServer.RIStandAlone && m_sqlserver_restarted == false) {
                Invoke(new BeginOutput(this.OnBeginOutput), "Restarting SQLServer ...");
                String args = String.Format("stop {0}", SQLAgentServiceName);
                Run("net", args, true, null);
                args = String.Format("stop {0}", SQLMSServiceName);
                Run("net", args, true, null);
                args = String.Format("start {0}", SQLMSServiceName);
                Run("net", args, true, null);
                args = String.Format("start {0}", SQLAgentServiceName);
                Run("net", args, true, null);

                Invoke(new EndOutput(this.OnEndOutput));
                this.m_sqlserver_restarted = true;
                // Polls until a connection opens and IsAgentRunning reports true. Counter values 0
                // to 30 each sleep one second, so the loop gives up after about 31 seconds plus
                // connect timeouts. It raises no error either way.
                int counter = 0;
                while (true) {
                    SqlConnection conn = null;
                    try {
                        conn = new SqlConnection(String.Format(SQLConnectionString, this.m_server_ri, db, SQLConnectionTimeout));
                        conn.Open();
                        conn.Close();
                        bool agentStarted = IsAgentRunning(m_server_ri);
                        if (agentStarted == true) break;
                        if (counter > 30) break;
                        counter++;
                        System.Threading.Thread.Sleep(1000); // Make sure SQL Agent is started
                    }
                    catch (Exception) {
                        if (counter > 30) break;
                        counter++;
                        System.Threading.Thread.Sleep(1000);
                    }
                }
            }
        }

        /// <summary>
        /// Prepares the RI side for replication and is skipped for RIStandAloneWithoutReplication.
        /// For RIStandAlone it recreates the replication folder and shares it as ReplData, matching
        /// m_replication_share. Unless the agent is disabled, it sets the agent's logon account and
        /// restarts the agent. The distributor setup then runs on the same connection in the retry
        /// loop.
        /// </summary>
        private void SetupReplicatieRI()
        {
            if ((bool)Invoke(new SetSelectedTreeNode(this.OnSetSelectedTreeNode), "Instellen Replicatie RI") == false) return;
            if (this.m_type_server == RITypeServer.RIStandAloneWithoutReplication) return;
            SqlConnection conn = null;
            RestartSQLServer(this.m_db_ri);
            try {
                conn = new SqlConnection(String.Format(SQLConnectionString, this.m_server_ri, this.m_db_ri, SQLConnectionTimeout));
                conn.Open();
                if (this.m_type_server == RITypeServer.RIStandAlone) {
                    // An existing replication folder is deleted with all its contents before it is
                    // created again.
                    if (Directory.Exists(m_replication_location))
                        Directory.Delete(m_replication_location, true);
                    Directory.CreateDirectory(m_replication_location);
                    CreateShare(m_replication_location, "ReplData");
                }
                if (m_agent_disabled == false) {
                    TryFindAgentAccount(m_server_ri);
                    string wmiPath = String.Format(@"Win32_Service.Name='{0}'", SQLAgentServiceName);
                    using (ManagementObject agentService = new ManagementObject(new ManagementPath(wmiPath))) {
                        // Win32_Service.Change takes 11 arguments. The 7th and 8th are the logon
                        // name and password, and the null arguments leave the other settings
                        // unchanged.
                        agentService.InvokeMethod("Change", new object[] { null, null, null, null, null, null, m_agent_account, m_agent_password, null, null, null });
                    }
                    // The agent is restarted so that the new logon account takes effect.
                    form.Invoke(form.BeginOutputDelegate, "Restarting SQLAgent ...");
                    String args = String.Format("stop {0}", SQLAgentServiceName);
                    Run("net", args, true, null);
                    args = String.Format("start {0}", SQLAgentServiceName);
                    Run("net", args, true, null);
                    form.Invoke(form.EndOutputDelegate);
                }
            }
            catch (Exception except) {
                if (conn != null && conn.State == ConnectionState.Open)
                    conn.Close();
                // On success the connection stays open and is reused by the loop below.
                throw except;
            }
            // Retries the whole block. An error raised from sp_is_sqlagent_starting means the
            // agent is still coming up; it is retried once a second, about 30 times at most.
            // Any other error ends the step.
            int retries = 0;
            for (; ; ) {
                try {
                    // For RIStandAlone, a batch holding only a procedure name runs that procedure
                    // without EXEC. sp_removedbreplication then acts on the connection's database,
                    // m_db_ri. When m_init_repl is set, the distributor is dropped and configured
                    // again, and the RI profile is applied.
                    if (this.m_type_server == RITypeServer.RIStandAlone) {
                        String query = "sp_removedbreplication";
                        RunQuery(conn, query);
                        if (m_init_repl) {
                            query = SQLDropDistributorRI;
                            RunQuery(conn, query);
                            query = String.Format(SQLConfigureDistributorRI, this.m_server_ri, this.m_data_location, this.m_log_location, this.m_replication_share, this.m_server_re, SQLPassword);
                            RunQuery(conn, query);
                            query = SQL_set_ri_profile;
                            RunQuery(conn, query);
                        }
                    }
                    // For RERIDedicated nothing runs here: the connection is closed and the step
                    // ends.
                    conn.Close();
                    break;
                }
                catch (SqlException e) {
                    if (e.Procedure == "sp_is_sqlagent_starting" && retries++ < 30) {
                        System.Threading.Thread.Sleep(1000);
                        continue;
                    }
                    if (conn.State == ConnectionState.Open)
                        conn.Close();
                    throw e;
                }
                catch (Exception e) {
                    if (conn.State == ConnectionState.Open)
                        conn.Close();
                    throw e;
                }
            }
        }

        /// <summary>
        /// Reads the whole file through File.OpenText, and the using block disposes the reader even
        /// if the read throws.
        /// </summary>
        private String ReadTextFile(String path)
        {
            using (StreamReader reader = File.OpenText(path))
            {
                string fileText = reader.ReadToEnd();
                return fileText;
            }
        }

        /// <summary>
        /// Works in two modes. With the template "Replicatie Artikelen Herstellen" it restores
        /// chosen articles of one publication, and only on RIStandAlone. Otherwise it configures
        /// distributor and publisher for RIStandAlone. In both other cases it then reinstalls
        /// sp_update_publication in m_db_re and runs it. Errors close the connection and are
        /// rethrown.
        /// </summary>
        private void SetupReplicatieRE()
        {
            if ((bool)Invoke(new SetSelectedTreeNode(this.OnSetSelectedTreeNode), "Instellen Replicatie RE") == false) return;
            SqlConnection conn = null;
            try {
                conn = new SqlConnection(String.Format(SQLConnectionString, this.m_server_re, this.m_db_re, SQLConnectionTimeout));
                conn.Open();
                if (m_template == "Replicatie Artikelen Herstellen") {
                    if (this.m_type_server != RITypeServer.RIStandAlone) {
                        form.Invoke(new SetOutput(this.OnSetOutput), "Geen stand-alone omgeving !");
                        conn.Close();
                        return;
                    }
                    // Publication names come from the first column of SQLGetPublications. The user
                    // picks one through OnGetPublications on the UI thread, and an empty result
                    // stops the step.
                    this.publications_collection.Clear();
                    String query = SQLGetPublications;
                    SqlCommand comm = new SqlCommand(query, conn);
                    SqlDataReader reader = comm.ExecuteReader();
                    while (reader.Read()) {
                        publications_collection.Add(reader[0] as String);
                    }
                    reader.Close();
                    this.my_publication = form.Invoke(new GetPublications(this.OnGetPublications)) as String;
                    if (this.my_publication == "") {
                        m_replication_articles_init = false;
                        conn.Close();
                        return;
                    }
                    query = String.Format("Select publication [{0}]", my_publication);
                    form.Invoke(new SetOutput(this.OnSetOutput), query);
                    // Article names come from SQLGetArticlesReset for the chosen publication.
                    // articles_collection is read after OnSetArticles returns, and a false result
                    // stops the step.
                    this.articles_collection.Clear();
                    query = String.Format(SQLGetArticlesReset, this.my_publication);
                    comm = new SqlCommand(query, conn);
                    reader = comm.ExecuteReader();
                    while (reader.Read()) {
                        articles_collection.Add(reader[0] as String);
                    }
                    reader.Close();
                    bool clicked = (bool)form.Invoke(new SetArticles(this.OnSetArticles), true);
                    if (clicked == false) {
                        m_replication_articles_init = false;
                        conn.Close();
                        return;
                    }
                    String article_in_clause = "";
                    bool first = true;
                    foreach (String article in this.articles_collection) {
                        if (first == true) {
                            first = false;
                        }
                        else
                            article_in_clause += ", ";
                        // Quotes each name and doubles its single quotes so that it is a valid
                        // T-SQL literal. Articles O'Hare and X give "'O''Hare', 'X'".
                        article_in_clause += String.Format("'{0}'", article == null ? article : article.Replace("'", "''"));

                        query = String.Format("Artikel: {0}", article);
                        form.Invoke(new SetOutput(this.OnSetOutput), query);
                    }
                    if (article_in_clause.Length > 0) {
                        // When m_replication_articles_init is false, ReplicationCheckSchemas
                        // checks the chosen articles first. A false result ends the step without
                        // adding any article.
                        if (this.m_replication_articles_init == false) {
                            String where_clause = article_in_clause.Insert(0, "where [article] in (");
                            where_clause += ")";
                            String schemaOption = "";
                            if (ReplicationCheckSchemas(where_clause, ref schemaOption, true) == false) {
                                m_replication_articles_init = false;
                                conn.Close();
                                return;
                            }
                        }
                        String all_clause = article_in_clause.Insert(0, "where [article] in (");
                        all_clause += ")";
                        // 1+"" is string concatenation. The first argument becomes "1" or "0"
                        // depending on m_replication_articles_init.
                        query = String.Format(SQLAddArticles, m_replication_articles_init == true ? 1+"" : 0+"", this.my_publication, this.m_server_ri, this.m_db_ri, all_clause);
                        RunQuery(conn, query);
                        form.Invoke(new SetOutput(this.OnSetOutput), "zijn hersteld.");
                    }
                    else {
                        // With no articles nothing is added, and the init flag is reset.
                        this.m_replication_articles_init = false;
                    }
                    conn.Close();
                    return;
                }

                // For RIStandAlone, replication is removed from the RE database. When m_init_repl
                // is set, the distributor is dropped through RunQuerySilent and m_server_ri is
                // configured as distributor with SQLPassword. The publisher is then configured for
                // m_db_re.
                if (this.m_type_server == RITypeServer.RIStandAlone) {
                    String query = "sp_removedbreplication";
                    RunQuery(conn, query);
                    if (m_init_repl) {
                        query = SQLDropDistributorRE;
                        RunQuerySilent(conn, query, false);

                        if (this.m_type_server == RITypeServer.RIStandAlone) {
                            query = String.Format(SQLConfigureDistributorRE, this.m_server_ri, SQLPassword);
                            RunQuery(conn, query);
                        }
                    }
                    query = String.Format(SQLConfigurePublisherRE, m_db_re);
                    RunQuery(conn, query);
                }

                // Makes m_db_re current so that the sysobjects lookup and the rename act on that
                // database.
                conn.ChangeDatabase(m_db_re);
                bool exists = RunQueryCountRecords(conn, "select * from sysobjects where name like 'sp_update_publication'") > 0;
                if (exists) {
                    // An existing procedure is renamed rather than dropped, so earlier copies are
                    // kept. ':', '.', '/', '-' and spaces in the local time text become '_' to
                    // form the name suffix.
                    String nowEndMarker = System.DateTime.Now.ToString().Replace(":", "_").Replace(".", "_").Replace("/", "_").Replace("-", "_").Replace(" ", "_");
                    RunQuery(conn, string.Format("sp_rename 'sp_update_publication', 'sp_update_publication_{0}'", nowEndMarker));
                }

                // The script from CreateSP goes through RunQuery, so it may hold several batches
                // separated by GO.
                String spUpdatePublication = CreateSP("sp_update_publication.sql");
                RunQuery(conn, spUpdatePublication);

                Configure_sp_update_publication(conn);
                String whereClause = String.Format("sp_update_publication");
                // String.Format with no arguments just returns the text. The lone procedure name
                // as a batch runs sp_update_publication.
                RunQuery(conn, whereClause);

                conn.Close();
            }
            catch (Exception except) {
                if (conn != null && conn.State == ConnectionState.Open)
                    conn.Close();
                throw except;
            }
        }
    }
}
