/*
 * Drives the setup of the RI server environment and supplies the UI handlers that decide what gets
 * run. backgroundWorker_DoWork turns the chosen tree node into a start step, then calls each later
 * step method in a fixed order until one throws. The shown steps first pass their node name to
 * OnSetSelectedTreeNode on the UI thread and stop at once if that returns false. SetupSQLServer
 * opens firewall rules, restarts SQL Server and prepares folders, memory and sysadmin rights.
 * SetupSSISPostProcessing retargets and stores an SSIS package, and CancelProcessing cancels a
 * running Analysis Services session over XMLA. The steps share the m_ fields for servers, paths
 * and server type, which they read but do not assign here.
 */
using System;
using System.ComponentModel;
using System.Collections.Specialized;
using System.Data;
using System.Windows.Forms;
using System.IO;
using System.Data.OleDb;
using System.Data.SqlClient;
using System.Threading;

using Microsoft.Win32;
using Microsoft.Web.Administration;
using Microsoft.AnalysisServices;
using Microsoft.AnalysisServices.Xmla;
using Microsoft.SqlServer.Dts.Runtime;
using Microsoft.SqlServer.Dts.Tasks.ExecuteSQLTask;
using Microsoft.SqlServer.Dts.Tasks.ExecutePackageTask;

using Microsoft.SqlServer.Replication;
using Microsoft.SqlServer.Management.Common;
using Microsoft.SqlServer.Management.Smo;
using System.Management;
using MRG.Controls.UI;

namespace risetup
{
    public partial class FormSetup : Form
    {
        /// <summary>
        /// XMLA Cancel command in the Analysis Services engine namespace; CancelProcessing fills
        /// {0} with a SessionID element.
        /// </summary>
        private const string CANCEL_TEMPLATE = "<Cancel xmlns=\"http://schemas.microsoft.com/analysisservices/2003/engine\">{0}</Cancel>";

        /// <summary>
        /// Used as the OLE DB Provider value in the connection strings built by
        /// SetupSSISPostProcessing and buttonMemory_Click.
        /// </summary>
        string SQLNCLI;
        /// <summary>
        /// The two service names are put into Win32_Service WMI paths in SetupSQLServer to find
        /// each service's executable.
        /// </summary>
        string SQLOlapServiceName;
        string SQLMSServiceName;

        /// <summary>
        /// These delegates are passed to Control.Invoke so the background worker can run code on
        /// the UI thread that owns the form's controls.
        /// </summary>
        delegate void StartInstall();
        StartInstall StartInstallDelegate;

        delegate void InstallException(Exception o);
        InstallException InstallExceptionDelegate;

        delegate Object GetSelectedTreeNode();
        GetSelectedTreeNode GetSelectedTreeNodeDelegate;

        Microsoft.AnalysisServices.Server server;
        /// <summary>
        /// In SetupSQLServer, 0 picks the %ProgramFiles% path for sqlbrowser.exe and any other
        /// value picks the "%ProgramFiles% (x86)" path.
        /// </summary>
        ushort m_architecture;
        string m_server_ri;
        string m_db_ri;
        /// <summary>
        /// SetupSQLServer creates these four folders when they do not exist, but only when the
        /// server type is not RIStandAloneWithoutReplication.
        /// </summary>
        string m_data_location;
        string m_log_location;
        string m_replication_location;
        string m_backup_location;
        /// <summary>
        /// When true, SetupSQLServer skips SetSqlMemory and leaves the SQL Server memory setting as
        /// it is.
        /// </summary>
        bool m_memory_disabled;
        string m_server_re;
        string m_company;
        /// <summary>
        /// RIStandAloneWithoutReplication makes SetupSQLServer run SetupSqlServerRE first and skip
        /// folder creation, and makes the post-processing package connect to m_server_re instead of
        /// m_server_ri.
        /// </summary>
        RITypeServer m_type_server;

        private void SetupSQLServer()
        {
            SetSelectedTreeNode s = new SetSelectedTreeNode(OnSetSelectedTreeNode);
            // Invoke waits for the UI thread and returns the handler's result boxed as object; a
            // false result ends this step before anything is changed.
            if (!((bool)this.Invoke(s, new object[] { "Instellen SQL Server RI" })))
                return;

            if (m_type_server == RITypeServer.RIStandAloneWithoutReplication)
                SetupSqlServerRE();

            SqlConnection cn = null;
            try
            {
                string sqlOlapPath = "";
                string sqlMssqlPath = "";
                string sqlSSISPath = "";
                GetInstanceAndMachineName(m_server_ri);
                // A WMI path keyed on Name binds straight to one service instance; its PathName is
                // the full command line, so only the quoted executable part is kept.
                string mpath = string.Format("Win32_Service.Name='{0}'", SQLOlapServiceName);
                using (ManagementObject o = new ManagementObject(new ManagementPath(mpath)))
                {
                    sqlOlapPath = GetStringFromQuotes((string)o["PathName"]);
                }
                mpath = string.Format("Win32_Service.Name='{0}'", SQLMSServiceName);
                using(ManagementObject o = new ManagementObject(new ManagementPath(mpath)))
                {
                    sqlMssqlPath = GetStringFromQuotes((string)o["PathName"]);
                }
                mpath = string.Format("Win32_Service.Name='{0}'", SQLMSServiceName);
                using (ManagementObject o = new ManagementObject(new ManagementPath(mpath)))
                {
                    sqlMssqlPath = GetStringFromQuotes((string)o["PathName"]);
                }
                // %ProgramFiles% stays in the string as written and goes into the firewall rule
                // that way.
                sqlSSISPath = string.Format("%ProgramFiles%\\Microsoft SQL Server\\{0}\\DTS\\Binn\\MsDtsSrvr.exe", SqlPathVersion);
                string cmd;
                // Each rule is deleted by name before it is added again, so running setup more
                // than once leaves one rule per name instead of piling up duplicates.
                string cmd_del_rule = "advfirewall firewall del rule name=\"{0}\"";
                string cmd_add_exe_rule = "advfirewall firewall add rule name=\"{0}\" dir=in action=allow program=\"{1}\" enable=yes";
                string cmd_add_proto_rule = "advfirewall firewall add rule name=\"{0}\" dir=in action=allow protocol=tcp localport={1} enable=yes";
                cmd = string.Format(cmd_del_rule, "SQLBrowser");
                Run("netsh", cmd, true, null);
                if (m_architecture == 0)
                    cmd = string.Format(cmd_add_exe_rule, "SQLBrowser", "%ProgramFiles%\\Microsoft SQL Server\\90\\Shared\\sqlbrowser.exe");
                else
                    cmd = string.Format(cmd_add_exe_rule, "SQLBrowser", "%ProgramFiles% (x86)\\Microsoft SQL Server\\90\\Shared\\sqlbrowser.exe");
                Run("netsh", cmd, true, null);
                cmd = string.Format(cmd_del_rule, "SSAS");
                Run("netsh", cmd, true, null);
                cmd = string.Format(cmd_add_exe_rule, "SSAS", sqlOlapPath);
                Run("netsh", cmd, true, null);
                cmd = string.Format(cmd_del_rule, "SSMS");
                Run("netsh", cmd, true, null);
                cmd = string.Format(cmd_add_exe_rule, "SSMS", sqlMssqlPath);
                Run("netsh", cmd, true, null);
                cmd = string.Format(cmd_del_rule, "SSRS");
                Run("netsh", cmd, true, null);
                // Unlike the other rules, which allow a program, the SSRS rule opens inbound TCP
                // port 80.
                cmd = string.Format(cmd_add_proto_rule, "SSRS", 80);
                Run("netsh", cmd, true, null);
                cmd = string.Format(cmd_del_rule, "SSIS");
                Run("netsh", cmd, true, null);
                cmd = string.Format(cmd_add_exe_rule, "SSIS", sqlSSISPath);
                Run("netsh", cmd, true, null);
                // The restart comes after the firewall changes and before the connection below is
                // opened.
                RestartSQLServer("");

                // The three format arguments fill placeholders {0}, {1} and {2} of
                // SQLConnectionString with the RI server, an empty string and the timeout.
                cn = new SqlConnection(string.Format(SQLConnectionString, m_server_ri, "", SQLConnectionTimeout));
                cn.Open();
                if (m_type_server != RITypeServer.RIStandAloneWithoutReplication)
                {
                    if (!Directory.Exists(m_data_location))
                        Directory.CreateDirectory(m_data_location);
                    if (!Directory.Exists(m_log_location))
                        Directory.CreateDirectory(m_log_location);
                    if (!Directory.Exists(m_replication_location))
                        Directory.CreateDirectory(m_replication_location);
                    if (!Directory.Exists(m_backup_location))
                        Directory.CreateDirectory(m_backup_location);
                }
                if (!m_memory_disabled)
                {
                    SetSqlMemory();
                }
                // Runs the SQLSysAdmin statement on the open connection; its exact effect lies in
                // that query text.
                RunQuerySilent(cn, SQLSysAdmin, false);
                cn.Close();
            }
            catch (Exception p)
            {
                // Closes the connection only if it got opened, then rethrows so
                // backgroundWorker_DoWork stops the step chain and reports the failure.
                if (cn!=null && cn.State == ConnectionState.Open)
                    cn.Close();
                throw p;
            }
        }

        /// <summary>
        /// Returns the text between the first pair of double quotes. For "\"C:\\a b\\x.exe\" -s" it
        /// returns C:\a b\x.exe. With no quote at all it returns an empty string, and with an
        /// opening quote but no closing one it returns everything after that quote. A null argument
        /// throws at p.Length.
        /// </summary>
        private string GetStringFromQuotes(string p)
        {
            string s = "";
            bool start = false;
            for (int i = 0; i < p.Length; i++)
            {
                if (!start)
                {
                    if (p[i] == '\"')
                        start = true;
                }
                else
                {
                    if (p[i] == '\"')
                        return s;
                    s += p[i];
                }
            }
            return s;
        }

        /// <summary>
        /// Loads PostProcessing.dtsx from a path relative to the current directory and points every
        /// OLEDB connection manager at the RI database. It renames the package, writes it back to
        /// the same file and then saves it to SQL Server on m_server_ri. The connections go to
        /// m_server_re for a stand-alone server without replication, but the package is always
        /// stored on m_server_ri.
        /// </summary>
        private void SetupSSISPostProcessing()
        {
            SetSelectedTreeNode s = new SetSelectedTreeNode(OnSetSelectedTreeNode);
            if (!((bool)this.Invoke(s, new object[] { "Instellen Naverwerking RI" })))
                return;
            try
            {
                string server;
                if (m_type_server == RITypeServer.RIStandAloneWithoutReplication)
                    server = m_server_re;
                else
                    server = m_server_ri;
                Microsoft.SqlServer.Dts.Runtime.Application app = new Microsoft.SqlServer.Dts.Runtime.Application();
                Package pkg = app.LoadPackage("PostProcessing.dtsx", null);
                ConnectionEnumerator e = pkg.Connections.GetEnumerator();
                while (e.MoveNext())
                {
                    ConnectionManager mgr = e.Current;
                    // Only connection managers whose CreationName is "OLEDB" are rewritten; all
                    // other connection types in the package stay as they were.
                    if (mgr.CreationName == "OLEDB")
                    {
                        mgr.ConnectionString = string.Format("Data Source={0};Initial Catalog={1};Provider={2};Integrated Security=SSPI;Auto Translate=False;", server, m_db_ri, SQLNCLI);
                    }
                }
                // With m_db_ri "RI" and m_company "X" the package is named "PostProcessing - RI -
                // X", so packages for different databases and companies get different names.
                pkg.Name = "PostProcessing - " + m_db_ri + " - " + m_company;
                app.SaveToXml("PostProcessing.dtsx", pkg, null);
                app.SaveToSqlServer(pkg, null, m_server_ri, null, null);
            }
            catch (Exception o)
            {
                // Rethrows so the failure reaches the catch in backgroundWorker_DoWork.
                throw o;
            }
        }

        /// <summary>
        /// Does nothing while xmla_session is null. Otherwise it opens a separate XMLA connection
        /// to m_server_ri and sends a Cancel for that session ID, so the cancel does not go through
        /// the connection that is busy with the work. Any messages returned in exceptionMessages
        /// are ignored.
        /// </summary>
        internal void CancelProcessing()
        {
            if (xmla_session != null)
            {
                XmlaClient xmla = new XmlaClient();
                xmla.Connect(m_server_ri);
                string exceptionMessages = string.Empty;
                // For session "abc" the body becomes the Cancel element wrapping
                // <SessionID>abc</SessionID>.
                string commandBody = string.Format(CANCEL_TEMPLATE, "<SessionID>" + xmla_session + "</SessionID>");
                xmla.Execute(commandBody, string.Empty, out exceptionMessages, false, true);
                xmla.Disconnect();
            }
        }

        
        /// <summary>
        /// A checked box disables the manual memory field and its labels, and an unchecked box
        /// enables them again.
        /// </summary>
        private void checkBoxMemory_CheckedChanged(object sender, EventArgs e)
        {
            textBoxMemory.Enabled = !checkBoxMemory.Checked;
            labelMemory.Enabled = !checkBoxMemory.Checked;
            labelMemoryStatic.Enabled = !checkBoxMemory.Checked;
        }

        /// <summary>
        /// Shows a recommended memory figure and the server's current 'max server memory' run
        /// value. Errors are shown in a message box instead of being passed on, and the wait cursor
        /// is reset in both cases.
        /// </summary>
        private void buttonMemory_Click(object sender, EventArgs e)
        {
            OleDbConnection cn = null;
            System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
            try
            {
                ulong freememkb = GetSystemMemory() / 1024;
                // Integer steps: freememkb 8,000,000 gives 8000, then 1000, then 1,024,000. Any
                // freememkb below 8000 divides down to 0, so the check below catches it.
                int recommended = ((int)(freememkb / 1000 / 8)) * 1024;
                if (recommended < 1024)
                    recommended = (int)(freememkb * 0.125);
                int max_memory = 0;
                // The server name is read from comboBoxServerRI even though the local variable is
                // named server_re.
                string server_re = comboBoxServerRI.Text;
                string model_re = "";
                GetInstanceAndMachineName(server_re);
                // Initial Catalog is left empty because model_re is an empty string, so the
                // login's default database is used.
                string cnString = "Provider=" + SQLNCLI + ";Data Source=" + server_re + ";Integrated Security=SSPI;Initial Catalog=" + model_re;
                cn = new OleDbConnection(cnString);
                cn.Open();
                // 'max server memory' is an advanced option, so sp_configure returns it only after
                // 'show advanced options' is set to 1 and RECONFIGURE has run. That setting stays
                // on afterwards.
                string sql = "sp_configure 'show advanced options', 1";
                OleDbCommand cm = new OleDbCommand(sql, cn);
                cm.ExecuteNonQuery();
                sql = "RECONFIGURE";
                cm = new OleDbCommand(sql, cn);
                cm.ExecuteNonQuery();
                sql = "sp_configure 'max server memory'";
                cm = new OleDbCommand(sql, cn);
                // sp_configure with an option name returns one row whose run_value column holds
                // the value now in effect.
                OleDbDataReader reader = cm.ExecuteReader();
                if (reader.Read())
                {
                    max_memory = (int)reader["run_value"];
                }
                reader.Close();
                labelMemory.Text = string.Format("MB   {0}/{1} MB Aanbevolen.", recommended, freememkb);
                textBoxMemory.Text = max_memory.ToString();
                cn.Close();
            }
            catch (Exception o)
            {
                // The connection is closed only if it is open, so a failure before or during Open
                // does not lead to a second error here.
                if (cn != null)
                    if (cn.State == ConnectionState.Open)
                        cn.Close();
                MessageBox.Show(o.Message);
            }
            System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
        }

        private void label1_Click(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Lists publications_collection in a dialog and returns the chosen publication. It returns
        /// "" when the dialog is not confirmed with OK, and null when OK is pressed with nothing
        /// selected, because the as cast turns a null SelectedItem into null.
        /// </summary>
        private string OnGetPublications()
        {
            FormPublications form = new FormPublications();
            form.comboBoxPublication.Items.Clear();
            foreach (string s in publications_collection)
                form.comboBoxPublication.Items.Add(s);
            if (form.ShowDialog() != System.Windows.Forms.DialogResult.OK)
                return "";
            return (form.comboBoxPublication.SelectedItem as string);
        }

        /// <summary>
        /// publications_collection feeds the publication picker; articles_collection is both the
        /// list shown in the article dialog and where the checked articles are stored afterwards.
        /// </summary>
        StringCollection publications_collection;
        StringCollection articles_collection;
        public bool m_replication_articles_init;
        /// <summary>
        /// Shows the articles in a checklist, with the initial-replication checkbox enabled only
        /// when enable_init is true. Whatever the dialog result, articles_collection is replaced by
        /// the checked items and m_replication_articles_init is copied from the form. The return
        /// value only says whether the dialog ended with OK.
        /// </summary>
        private bool OnSetArticles(bool enable_init)
        {
            FormArticles form = new FormArticles(this);
            form.checkedListBoxArticles.Items.Clear();
            foreach (string s in articles_collection)
                form.checkedListBoxArticles.Items.Add(s);
            form.checkBoxInitieel.Enabled = enable_init;
            form.buttonCheckSchemas.Enabled = true;
            bool result = (form.ShowDialog() == System.Windows.Forms.DialogResult.OK);
            m_replication_articles_init = form.init_replication;
            articles_collection.Clear();
            foreach (string s in form.checkedListBoxArticles.CheckedItems)
                articles_collection.Add(s);
            return result;
        }

        /// <summary>
        /// SqlPathVersion is the folder inserted into the SSIS executable path used for its
        /// firewall rule.
        /// </summary>
        string SqlPathVersion;
        internal int SQLConnectionTimeout;
        /// <summary>
        /// Format string with three placeholders: server, a second value passed as an empty string,
        /// and the connection timeout.
        /// </summary>
        internal string SQLConnectionString;
        string SQLSysAdmin;
        FormReplicationSetup formReplication;

        /// <summary>
        /// Sets the checkmarks of the top-level nodes of tvSetup, matched by TreeNode.Name, for the
        /// chosen template; child nodes are never touched. An unknown item leaves every checkmark
        /// as it was.
        /// </summary>
        private void comboBoxTemplate_SelectedIndexChanged(object sender, EventArgs e)
        {
            switch((string)comboBoxTemplate.SelectedItem)
            {
                // This template and "Nieuwe Installatie Toevoegen" give the same result: every
                // node checked except the photo module and the backup-and-info node.
                case "Nieuwe Installatie":
                    foreach (TreeNode t in tvSetup.Nodes)
                    {
                        if (t.Name == "Instellen Foto-module RI" || t.Name == "Verzamelen Backup & Info")
                            t.Checked = false;
                        else
                            t.Checked = true;
                    }
                    break;
                case "Nieuwe Installatie Toevoegen":
                    foreach (TreeNode t in tvSetup.Nodes)
                    {
                        if (t.Name == "Instellen Foto-module RI" || t.Name == "Verzamelen Backup & Info")
                            t.Checked = false;
                        else
                            t.Checked = true;
                    }
                    break;
                // Same as a new installation, except that database creation and Analysis Services
                // setup are also left unchecked, while the backup-and-info node is checked.
                case "Update Installatie":
                    foreach (TreeNode t in tvSetup.Nodes)
                    {
                        if (t.Name == "Instellen Foto-module RI" || t.Name == "Creatie Database RI" || t.Name == "Instellen Analysis Services RI")
                            t.Checked = false;
                        else
                            t.Checked = true;
                    }
                    break;
                // Checks the two replication nodes, the subscription node, both sync nodes,
                // database setup and the stock-chain node, and unchecks every other node.
                case "Replicatie Herinstalleren":
                    foreach (TreeNode t in tvSetup.Nodes)
                    {

                        if (t.Name == "Instellen Replicatie RI")
                            t.Checked = true;
                        else if (t.Name == "Instellen Replicatie RE")
                            t.Checked = true;
                        else if (t.Name == "Instellen Subscription RI")
                            t.Checked = true;
                        else if (t.Name == "Synchroniseren RE")
                            t.Checked = true;
                        else if (t.Name == "Synchroniseren RI")
                            t.Checked = true;
                        else if (t.Name == "Instellen Database RI")
                            t.Checked = true;
                        else if (t.Name == "Aanmaken Voorraadketting RI")
                            t.Checked = true;
                        else
                            t.Checked = false;
                    }
                    break;
                // Same as the reinstall template without the two replication setup nodes.
                case "Replicatie Herstellen":
                    foreach (TreeNode t in tvSetup.Nodes)
                    {

                        if (t.Name == "Instellen Subscription RI")
                            t.Checked = true;
                        else if (t.Name == "Synchroniseren RE")
                            t.Checked = true;
                        else if (t.Name == "Synchroniseren RI")
                            t.Checked = true;
                        else if (t.Name == "Instellen Database RI")
                            t.Checked = true;
                        else if (t.Name == "Aanmaken Voorraadketting RI")
                            t.Checked = true;
                        else
                            t.Checked = false;
                    }
                    break;
                case "Replicatie Artikelen Vrijgeven":
                    foreach (TreeNode t in tvSetup.Nodes)
                    {
                        if (t.Name == "Synchroniseren RE")
                            t.Checked = true;
                        else if (t.Name == "Synchroniseren RI")
                            t.Checked = true;
                        else if (t.Name == "Instellen Database RI")
                            t.Checked = true;
                        else
                            t.Checked = false;
                    }
                    break;
                case "Replicatie Artikelen Herstellen":
                    foreach (TreeNode t in tvSetup.Nodes)
                    {
                        if (t.Name == "Instellen Replicatie RE")
                            t.Checked = true;
                        else if (t.Name == "Synchroniseren RE")
                            t.Checked = true;
                        else if (t.Name == "Synchroniseren RI")
                            t.Checked = true;
                        else if (t.Name == "Instellen Database RI")
                            t.Checked = true;
                        else
                            t.Checked = false;
                    }
                    break;
                // This template and "Views, Procs & Indexen herstellen" both check only "Instellen
                // Database RI".
                case "Settings Instellen":
                    foreach (TreeNode t in tvSetup.Nodes)
                    {
                        if (t.Name == "Instellen Database RI")
                            t.Checked = true;
                        else
                            t.Checked = false;
                    }
                    break;
                case "Views, Procs & Indexen herstellen":
                    foreach (TreeNode t in tvSetup.Nodes)
                    {
                        if (t.Name == "Instellen Database RI")
                            t.Checked = true;
                        else
                            t.Checked = false;
                    }
                    break;
                case "Synchroniseren":
                    foreach (TreeNode t in tvSetup.Nodes)
                    {
                        if (t.Name == "Synchroniseren RE")
                            t.Checked = true;
                        else if (t.Name == "Synchroniseren RI")
                            t.Checked = true;
                        else
                            t.Checked = false;
                    }
                    break;
                case "Synchroniseren & Processen":
                    foreach (TreeNode t in tvSetup.Nodes)
                    {
                        if (t.Name == "Synchroniseren RE")
                            t.Checked = true;
                        else if (t.Name == "Synchroniseren RI")
                            t.Checked = true;
                        else if (t.Name == "Aanmaken Voorraadketting RI")
                            t.Checked = true;
                        else if (t.Name == "Uitvoeren Naverwerking RI")
                            t.Checked = true;
                        else if (t.Name == "Proces Kubus RI")
                            t.Checked = true;
                        else
                            t.Checked = false;
                    }
                    break;
                case "Instellen Foto-module":
                    foreach (TreeNode t in tvSetup.Nodes)
                    {
                        if (t.Name == "Instellen Foto-module RI")
                            t.Checked = true;
                        else
                            t.Checked = false;
                    }
                    break;
                // Unchecks every top-level node.
                case "Alles Uitvinken":
                    foreach (TreeNode t in tvSetup.Nodes)
                    {
                        t.Checked = false;
                    }
                    break;
                default:
                    break;
            }
        }

        IContainer components;
        TreeView tvSetup;
        ComboBox comboBoxServerRI;
        TextBox textBoxMemory;
        Label labelMemory;
        Label labelMemoryStatic;
        CheckBox checkBoxMemory;
        ComboBox comboBoxTemplate;

        /// <summary>
        /// When this is not null, CancelProcessing sends an XMLA Cancel for this session ID.
        /// </summary>
        public string xmla_session;

        private FormSetup form; //Het ouder object om naar toe te kunnen callen.

        /// <summary>
        /// Only the first element is used here: it is cast to AutoResetEvent and signalled when the
        /// install fails.
        /// </summary>
        WaitHandle[] waitHandles;

        /// <summary>
        /// Runs on the worker thread with the form as argument. The selected node's name is turned
        /// into a step index from 0 to 22, and each step whose index is at least that value runs in
        /// order, so choosing a node resumes the install from there. For example, "Synchroniseren
        /// RE" gives 6, which skips steps 0 to 5 and runs SetupSyncRE through SetupFoto. Unknown
        /// names give 0, which is a full run. SetupVersie runs at the end of every run that does
        /// not fail.
        /// </summary>
        private void backgroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            form = (FormSetup)e.Argument; //Kopieeren van de parameter (ouder object).
            try
            {
                // Runs the start handler on the UI thread and waits for it to finish before any
                // step starts.
                form.Invoke(form.StartInstallDelegate);
                GetInstanceAndMachineName(m_server_ri);
                // The tree view may only be read on its own thread, so the selected node is
                // fetched through Invoke and returned boxed as object.
                TreeNode n = (TreeNode)form.Invoke(form.GetSelectedTreeNodeDelegate);
                int step;
                switch (n.Name)
                {
                    case "Verzamelen Backup & Info":
                        step = 0;
                        break;
                    case "Instellen SQL Server RI":
                        step = 1;
                        break;
                    case "Creatie Database RI":
                        step = 2;
                        break;
                    case "Instellen Replicatie RI":
                        step = 3;
                        break;
                    case "Instellen Replicatie RE":
                        step = 4;
                        break;
                    case "Instellen Subscription RI":
                        step = 5;
                        break;
                    case "Synchroniseren RE":
                        step = 6;
                        break;
                    case "Synchroniseren RI":
                        step = 7;
                        break;
                    case "Instellen Stored Procedures RI":
                        step = 8;
                        break;
                    case "Instellen Database RI":
                        step = 9;
                        break;
                    case "Aanmaken Voorraadketting RI":
                        step = 10;
                        break;
                    case "Instellen Naverwerking RI":
                        step = 11;
                        break;
                    case "Uitvoeren Naverwerking RI":
                        step = 12;
                        break;
                    case "Instellen Analysis Services RI":
                        step = 13;
                        break;
                    case "Creatie Kubus RI":
                        step = 14;
                        break;
                    case "Instellen Kubus RI":
                        step = 15;
                        break;
                    case "Proces Kubus RI":
                        step = 16;
                        break;
                    case "Instellen Integration Services RI":
                        step = 17;
                        break;
                    case "Instellen SQL Agent RI":
                        step = 18;
                        break;
                    case "SSRS Configuration Manager":
                        step = 19;
                        break;
                    case "RI Reports":
                        step = 20;
                        break;
                    case "Instellen Foto-module RI":
                        step = 21;
                        break;
                    case "Versie":
                        step = 22;
                        break;
                    default:
                        step = 0;
                        break;
                }

                // The order of these calls is the install order; an exception in any step skips
                // all the later ones, including SetupVersie.
                if (step <= 0)
                    SetupVerzamelen();
                if (step <= 1)
                    SetupSQLServer();
                if (step <= 2)
                    CreateDbRI();
                if (step <= 3)
                    SetupReplicatieRI();
                if (step <= 4)
                    SetupReplicatieRE();
                if (step <= 5)
                    SetupSubscriptionRI();
                if (step <= 6)
                    SetupSyncRE();
                if (step <= 7)
                    SetupSyncRI();
                if (step <= 8)
                    SetupSpRI();
                if (step <= 9)
                    SetupDbRI();
                if (step <= 10)
                    SetupBuildSnapshot();
                if (step <= 11)
                    SetupSSISPostProcessing();
                if (step <= 12)
                    SetupPostProcessing();
                if (step <= 13)
                    SetupSSAS();
                if (step <= 14)
                    SetupDeployCube();
                if (step <= 15)
                    SetupRitool();
                if (step <= 16)
                    SetupProcess();
                if (step <= 17)
                    SetupSSIS();
                if (step <= 18)
                    SetupSQLAgent();
                if (step <= 19)
                    SetupSSRS();
                if (step <= 20)
                    SetupLorvaTor();
                if (step <= 21)
                    SetupFoto();
                SetupVersie();
            }
            catch (Exception o)
            {
                // On failure, the first wait handle is signalled, the exception is passed to the
                // UI thread, and then SetupVersieException runs. The exception is not rethrown, so
                // the BackgroundWorker sees the work as ended without an error.
                AutoResetEvent base_signal = (AutoResetEvent)waitHandles[0];
                base_signal.Set();
                form.Invoke(InstallExceptionDelegate, o);
                SetupVersieException();
            }
        }
        
        private void buttonReplSetup_Click(object sender, EventArgs e)
        {
            // Shows the replication form without a modal dialog and does not wait for it to close.
            formReplication.Show();
        }

        private void comboBoxDbRE_SelectionChangeCommitted(object sender, EventArgs e)
        {
        }

        private void comboBoxCompany_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Changing the company makes the replication form refresh, with true as its argument.
            formReplication.Refresh(true);
        }

        /// <summary>
        /// Opens the list of installations, and on OK loads the chosen item's saved parameters into
        /// the form.
        /// </summary>
        private void buttonInstallatie_Click(object sender, EventArgs e)
        {
            FormInstalled installed = new FormInstalled();
            if (installed.ShowDialog() == DialogResult.OK)
            {
                LoadPersistedParameters(installed.item);
            }
        }

        /// <summary>
        /// Standard Form disposal: the components container is disposed only when managed resources
        /// are released and it exists, and the base class handles the rest.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
