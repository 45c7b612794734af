/*
 * Drives the installer's setup steps and the setup form's event handlers. A background worker
 * reads the tree node the user selected, runs that step, and then runs every later step in a fixed
 * order. Each step first asks the UI thread, through Invoke, whether its own node is checked, and
 * returns early if it is not. The delegate types below let worker-thread code marshal those calls
 * onto the form's thread. A failure in any step stops the chain, releases the SyncRE wait handle
 * and reports the exception through the form.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Resources;
using System.Security.Principal;
using System.Threading;
using System.Windows.Forms;
using System.Management;
using System.Data.SqlClient;
using Microsoft.SqlServer.Dts.Tasks.ExecuteSQLTask;
using Microsoft.SqlServer.Dts.Runtime;
using System.Data.Sql;

using Microsoft.AnalysisServices;
using Microsoft.AnalysisServices.Xmla;

namespace risetup
{
    public partial class FormSetup : Form
    {
        /// <summary>
        /// Holds one index query with its display name, a retry counter and the list view row used
        /// to report its progress. The counter starts at zero in the constructor.
        /// </summary>
        public class IndexPara
        {
            public String query;
            public String name;
            public int retry;
            public ListViewItem lvi;
            public IndexPara()
            {
                this.retry = 0;
            }
        }

        /// <summary>
        /// One key/value customization. The used flag records whether Customizations.Get has ever
        /// returned this item.
        /// </summary>
        public class CustItem
        {
            public String key;
            public String value;
            public bool used;

            public CustItem(String key, String value)
            {
                this.key = key;
                this.value = value;
                this.used = false;
            }
        }

        /// <summary>
        /// Key/value store kept in a plain collection, so every lookup is a linear scan. Lookups
        /// also record which keys were read, so GetUnused can later list the entries nobody asked
        /// for.
        /// </summary>
        public class Customizations
        {
            public Collection<CustItem> customazations = new Collection<CustItem>();

            /// <summary>
            /// Duplicate keys are ignored, so the first value added for a key wins. Adding "a"="1"
            /// and then "a"="2" keeps "1".
            /// </summary>
            public void Add(String key, String value)
            {
                if (!Contains(key))
                {
                    customazations.Add(new CustItem(key, value));
                }
            }

            public bool Contains(String key)
            {
                foreach (CustItem citem in customazations)
                {
                    if (citem.key == key)
                        return true;
                }

                return false;
            }

            public void Clear()
            {
                customazations.Clear();
            }

            /// <summary>
            /// Marks the first matching item as used before returning its value. A key that is not
            /// present returns null and marks nothing.
            /// </summary>
            public String Get(String key)
            {
                foreach (CustItem citem in customazations)
                {
                    if (citem.key == key)
                    {
                        citem.used = true;
                        return citem.value;
                    }
                }
               
                return null;
            }

            /// <summary>
            /// Builds one "key --&gt; value" line for each item that was never read through Get,
            /// with lines joined by CRLF. For items a=1 (read) and b=2 and c=3 (unread) the result
            /// is "b --&gt; 2\r\nc --&gt; 3". When no item is unread it returns null rather than an
            /// empty string.
            /// </summary>
            public String GetUnused()
            {
                String result = "";
                bool first = true;

                foreach (CustItem citem in customazations)
                {
                    if (citem.used == false)
                    {
                        if(first == false)
                            result += "\r\n";

                        first = false;
                        result += String.Format("{0} --> {1}", citem.key, citem.value);
                    }
                }


                if (result.Length > 0)
                    return result;

                return null;
            }
        }

		/// <summary>
		/// Delegate signatures for the form methods that worker-thread code invokes on the UI
		/// thread through Control.Invoke.
		/// </summary>
		public delegate void BeginOutput( string text );
		public delegate void EndBuildIndex();
		public delegate void EndIndexThread(IndexPara para);
		public delegate void EndInstall();
		public delegate void EndInstallException();
		public delegate void EndOutput();
		public delegate void EndSync();
		public delegate void EndTrace();
		public delegate string GetPublications();
		public delegate TreeNode GetSelectedTreeNode();
		public delegate void InstallException( Exception ex );
		public delegate bool SetArticles( bool enable_init);
		public delegate void SetNode( string name, string key, string text, bool check, bool error, long integerdata  );
		public delegate void SetOutput(string text);
		public delegate void SetOutputError(string text, bool error );
		public delegate bool SetSelectedTreeNode(string name );
		public delegate void SqlErrorEdit( string file, string output );
		public delegate void StartBuildIndex();
		public delegate void StartIndexThread(IndexPara para);
		public delegate void StartInstall();
		public delegate void StartSyncRE();
		public delegate void StartSyncRI();
		public delegate void StartTrace();

		/// <summary>
		/// The underlying values of this enum index into waitHandles. SyncRE is 0 and SyncRI is 1.
		/// </summary>
		enum TimerType { SyncRE, SyncRI };


		/// <summary>
		/// The step runs only when its tree node is checked. The helper gets the node text, and a
		/// false reply from the UI thread skips the whole step.
		/// </summary>
		void SetupSQLServer()
		{
			SetSelectedTreeNode d = OnSetSelectedTreeNode;
            if (!(bool)Invoke(d, "Instellen SQL Server RI"))
                return;

            // Standalone server (no re)
            if (m_type_server == RITypeServer.RIStandAloneWithoutReplication)
                SetupSqlServerRE();
            
            // Declared outside the try so that the catch block can close the connection if a later
            // step throws.
            SqlConnection conn = null;
            try
			{
                string olap_service_path = "";
                string engine_service_path = "";
                string ssis_path = "";

                // Reads the service names from the registry entries. GetStringFromQuotes takes the
                // executable path from each service's quoted PathName.
                GetInstanceAndMachineName(m_server_ri);

				string query = string.Format("Win32_Service.Name='{0}'", SQLOlapServiceName);
                using (ManagementObject service = new ManagementObject(new ManagementPath(query)))
                    olap_service_path = GetStringFromQuotes((string)service["PathName"]); 

                query = string.Format("Win32_Service.Name='{0}'", SQLMSServiceName);
                using (ManagementObject service = new ManagementObject(new ManagementPath(query)))
                    engine_service_path = GetStringFromQuotes((string)service["PathName"]);

                query = string.Format("Win32_Service.Name='{0}'", SQLMSServiceName);
                using (ManagementObject service = new ManagementObject(new ManagementPath(query)))
                    engine_service_path = GetStringFromQuotes((string)service["PathName"]);

                ssis_path = string.Format(@"%ProgramFiles%\Microsoft SQL Server\{0}\DTS\Binn\MsDtsSrvr.exe", SqlPathVersion);

                // Every firewall rule is deleted by name before it is added again. This keeps
                // repeated runs from creating duplicate rules with the same name.
                string netsh_delete = @"advfirewall firewall del rule name=""{0}""";
                string netsh_add = @"advfirewall firewall add rule name=""{0}"" dir=in action=allow program=""{1}"" enable=yes";
                string netsh_add_localport = @"advfirewall firewall add rule name=""{0}"" dir=in action=allow protocol=tcp localport={1} enable=yes";
                string arguments = string.Format(netsh_delete, "SQLBrowser");
                
                Run("netsh", arguments, true, null);

                // An m_architecture of 0 uses the plain Program Files path. Any other value adds
                // the " (x86)" suffix to the sqlbrowser.exe path.
                if (m_architecture == 0) // x86
                    arguments = string.Format(netsh_add, "SQLBrowser", @"%ProgramFiles%\Microsoft SQL Server\90\Shared\sqlbrowser.exe");
                else
                    arguments = string.Format(netsh_add, "SQLBrowser", @"%ProgramFiles% (x86)\Microsoft SQL Server\90\Shared\sqlbrowser.exe");
                Run("netsh", arguments, true, null);

                arguments = string.Format(netsh_delete, "SSAS");
                Run("netsh", arguments, true, null);
                arguments = string.Format(netsh_add, "SSAS", engine_service_path);
                Run("netsh", arguments, true, null);

                arguments = string.Format(netsh_delete, "SSMS");
                Run("netsh", arguments, true, null);
                arguments = string.Format(netsh_add, "SSMS", olap_service_path);
                Run("netsh", arguments, true, null);

                arguments = string.Format(netsh_delete, "SSRS");
                Run("netsh", arguments, true, null);
                // The SSRS rule opens TCP port 80 instead of naming a program.
                arguments = string.Format(netsh_add_localport, "SSRS", 80);
                Run("netsh", arguments, true, null);

                arguments = string.Format(netsh_delete, "SSIS");
                Run("netsh", arguments, true, null);
                arguments = string.Format(netsh_add, "SSIS", ssis_path);
                Run("netsh", arguments, true, null);

                // The restart comes after the firewall changes and before the connection below is
                // opened.
                RestartSQLServer("");

				// The connection string template is filled with the RI server, an empty second
				// argument and the configured timeout.
				conn = new SqlConnection( string.Format(SQLConnectionString, m_server_ri, "", SQLConnectionTimeout ) );
				conn.Open();

                // RE en RI niet op zelfde server
                if (m_type_server != RITypeServer.RIStandAloneWithoutReplication)
                {
                    // The data, log, replication and backup folders are created only for server
                    // types other than RIStandAloneWithoutReplication. Folders that already exist
                    // are left alone.
                    if (!Directory.Exists(m_data_location))
                        Directory.CreateDirectory(m_data_location);
                    if (!Directory.Exists(m_log_location))
                        Directory.CreateDirectory(m_log_location);
                    if (!Directory.Exists(m_replication_location))
                        Directory.CreateDirectory(m_replication_location);
                    if (!Directory.Exists(m_backup_location))
                        Directory.CreateDirectory(m_backup_location);          
                }

                // SQL Server memory is set only when the memory option is not disabled.
                if(!m_memory_disabled)
                    SetSqlMemory();

				RunQuerySilent(conn, SQLSysAdmin, false);
				conn.Close();
			}
			catch (Exception ex)
			{
                // Closes the connection only if it was created and is still open, then rethrows
                // the exception to the worker. DoWork's catch block then handles it.
                if (conn != null && conn.State == ConnectionState.Open)
                    conn.Close();

				throw ex;
			}
		}

        /// <summary>
        /// Returns the text between the first pair of double quotes. For "\"C:\\x\\s.exe\" -s inst"
        /// the result is C:\x\s.exe. With no quote in the input the result is empty. If a quote
        /// opens but never closes, the result is everything after that quote.
        /// </summary>
        string GetStringFromQuotes(string p)
        {
            string result = "";
            bool start = false;

            for (int i = 0; i < p.Length; i++)
            {
                if (start)
                {
                    if (p[i] == '"')
                        return result;

                    result += p[i];
                }
                else if (p[i] == '"')
                    start = true;
            }

            return result;
        }

		/// <summary>
		/// Rewrites the PostProcessing.dtsx package so that its connections point at the chosen
		/// server and the RI database. The package is then saved both to the file and to SQL
		/// Server.
		/// </summary>
		void SetupSSISPostProcessing()
		{
			SetSelectedTreeNode d = OnSetSelectedTreeNode;
			if (!(bool)Invoke(d, "Instellen Naverwerking RI"))
                return;

            try
            {
                String server_name;
                // The OLEDB connections use the RE server when the server type is
                // RIStandAloneWithoutReplication, and the RI server otherwise.
                if (m_type_server == RITypeServer.RIStandAloneWithoutReplication)
                    server_name = m_server_re;
                else
                    server_name = m_server_ri;

				Microsoft.SqlServer.Dts.Runtime.Application app = new Microsoft.SqlServer.Dts.Runtime.Application();
				// The path is relative, so the package file is resolved against the process's
				// current working directory.
				Package package = app.LoadPackage("PostProcessing.dtsx", null);

				Microsoft.SqlServer.Dts.Runtime.ConnectionEnumerator connenum = package.Connections.GetEnumerator();

				while(connenum.MoveNext())
				{
                    ConnectionManager cm = connenum.Current;

                    // Only connection managers whose CreationName is "OLEDB" get the new
                    // connection string. Connections of any other type keep their existing
                    // settings.
                    if (cm.CreationName == "OLEDB")
                    {
                        cm.ConnectionString = String.Format("Data Source={0};Initial Catalog={1};Provider={2};Integrated Security=SSPI;Auto Translate=False;", server_name, m_db_ri, SQLNCLI);
                    }
				}

				package.Name = "PostProcessing - " + m_db_ri + " - " + m_company;

				// The rewritten package overwrites the local file and is also stored on
				// m_server_ri, whichever server the connections were pointed at.
				app.SaveToXml("PostProcessing.dtsx", package, null);
				app.SaveToSqlServer(package, null, m_server_ri, null, null);
			}
			catch (Exception ex)
			{
				throw ex;
			}
		}

		/// <summary>
		/// Does nothing unless an XMLA session id has been recorded. Otherwise it opens a separate
		/// XmlaClient connection to the RI server and executes the cancel template with that
		/// SessionID element.
		/// </summary>
		internal void CancelProcessing()
		{
			if ( xmla_session != null )
			{
				XmlaClient cx = new XmlaClient();
				cx.Connect( m_server_ri );
				string cxresult = String.Empty;
				string command = String.Format( CANCEL_TEMPLATE, "<SessionID>"+xmla_session+"</SessionID>" );
				cx.Execute( command, String.Empty, out cxresult, false, true );
				cx.Disconnect();
			}
		}

		/// <summary>
		/// Checking the box disables the manual memory text box and both of its labels. Unchecking
		/// enables them again.
		/// </summary>
		private void checkBoxMemory_CheckedChanged( object sender, System.EventArgs e )
		{
            textBoxMemory.Enabled = !checkBoxMemory.Checked;
            labelMemory.Enabled = !checkBoxMemory.Checked;
            labelMemoryStatic.Enabled = !checkBoxMemory.Checked;
		}

		/// <summary>
		/// Fills in the memory label and text box. The label shows a recommended value computed
		/// from system memory, and the text box shows the server's current max server memory
		/// run_value.
		/// </summary>
		private void buttonMemory_Click(object sender, System.EventArgs e)
		{
			System.Data.OleDb.OleDbConnection conn = null;
			Cursor.Current = Cursors.WaitCursor;
            try
            {
                // Integer arithmetic on UInt64. If memory_mb is 16384, then 16384/1000 = 16, 16/8
                // = 2 and 2*1024 = 2048. If memory_mb is 4096, then 4096/1000/8 = 0, which is
                // below 1024, so 4096*0.125 gives 512.
                UInt64 memory_mb = GetSystemMemory() / 1024;
                int ram_item = Convert.ToInt32(memory_mb / 1000 / 8) * 1024;
                if (ram_item < 1024)
                    ram_item = (int)(memory_mb * 0.125);

                int mem = 0;
                // Uses the server name typed in the RI combo box rather than a stored setting. The
                // empty catalog leaves the database choice to the login's default.
                String name = comboBoxServerRI.Text;
                String db = "";

                GetInstanceAndMachineName(name);
                string connstr = "Provider=" + this.SQLNCLI + ";Data Source=" + name + ";Integrated Security=SSPI;Initial Catalog=" + db;

                conn = new System.Data.OleDb.OleDbConnection(connstr);
                conn.Open();

                // The advanced options must be shown and RECONFIGURE must run before sp_configure
                // can report 'max server memory'.
                string sql = "sp_configure 'show advanced options', 1";
                System.Data.OleDb.OleDbCommand cmd = new System.Data.OleDb.OleDbCommand(sql, conn);
                cmd.ExecuteNonQuery();

                sql = "RECONFIGURE";
                cmd = new System.Data.OleDb.OleDbCommand(sql, conn);
                cmd.ExecuteNonQuery();

                sql = "sp_configure 'max server memory'";
                cmd = new System.Data.OleDb.OleDbCommand(sql, conn);

                System.Data.OleDb.OleDbDataReader rdr = cmd.ExecuteReader();
                if (rdr.Read())
                {
                    // run_value is cast directly to int. If no row is returned, mem stays 0 and
                    // the text box shows 0.
                    mem = (int)rdr["run_value"];
                }
                rdr.Close();

                labelMemory.Text = String.Format("MB   {0}/{1} MB Aanbevolen.", ram_item, memory_mb);
                textBoxMemory.Text = mem.ToString();
                conn.Close();
            }
            catch (System.Exception ex)
            {
                // Any failure closes an open connection and shows the message in a message box.
                // The cursor is then restored below in both the success and failure cases.
                if (conn != null && conn.State == System.Data.ConnectionState.Open)
                    conn.Close();
                System.Windows.Forms.MessageBox.Show(ex.Message);
            }
            Cursor.Current = Cursors.Default;
		}

		private void label1_Click(object sender, System.EventArgs e)
		{
		}

        /// <summary>
        /// Lets the user choose one entry from publications_collection in a modal dialog. Returns
        /// an empty string when the dialog does not end with OK.
        /// </summary>
        string OnGetPublications()
        {
            FormPublications form = new FormPublications();

            form.comboBoxPublication.Items.Clear();
            foreach (string publication in publications_collection)
                form.comboBoxPublication.Items.Add(publication);

            if (form.ShowDialog() != DialogResult.OK)
                return "";

            return (string)form.comboBoxPublication.SelectedItem;
        }

        /// <summary>
        /// Shows the article list in a dialog. The init checkbox is enabled only when enable_init
        /// is true.
        /// </summary>
        bool OnSetArticles(bool enable_init)
        {
            FormArticles form = new FormArticles(this);

            form.checkedListBoxArticles.Items.Clear();
            foreach(string article in articles_collection)
                form.checkedListBoxArticles.Items.Add(article);

            form.checkBoxInitieel.Enabled = enable_init;
            form.buttonCheckSchemas.Enabled = true;

            var dialog_result = form.ShowDialog();
            // The init flag and the checked article list are copied back even when the dialog is
            // cancelled. articles_collection always ends up holding only the checked items.
            m_replication_articles_init = form.init_replication;

            articles_collection.Clear();
            foreach (string article in form.checkedListBoxArticles.CheckedItems)
                articles_collection.Add(article);

            return dialog_result == DialogResult.OK;
        }

		/// <summary>
		/// Each template sets the check state of the top-level tree nodes, and so chooses which
		/// steps the worker will run. Child nodes are not touched, and a template name with no
		/// matching branch leaves every check as it was.
		/// </summary>
		private void comboBoxTemplate_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			string template = (string)comboBoxTemplate.SelectedItem;
			if (template == "Nieuwe Installatie")
			{
				foreach(TreeNode node in tvSetup.Nodes)
				{
                    if (node.Name == "Instellen Foto-module RI" || node.Name == "Verzamelen Backup & Info")
						node.Checked = false;
					else
            			node.Checked = true;
				}
			}
			else if (template == "Nieuwe Installatie Toevoegen")
			{
				foreach(TreeNode node in tvSetup.Nodes)
				{
                    if ( node.Name == "Instellen Foto-module RI" || node.Name == "Verzamelen Backup & Info") 
						node.Checked = false;
					else
            			node.Checked = true;
				}
			}
			else if (template == "Update Installatie")
			{
				foreach(TreeNode node in tvSetup.Nodes)
				{
                    if (node.Name == "Instellen Foto-module RI" || node.Name == "Creatie Database RI" || node.Name == "Instellen Analysis Services RI") 
						node.Checked = false;
					else
						node.Checked = true;
				}
			}
			else if (template == "Replicatie Herinstalleren")
			{
				foreach(TreeNode node in tvSetup.Nodes)
				{
					if (node.Name == "Instellen Replicatie RI")
						node.Checked = true;
					else if (node.Name == "Instellen Replicatie RE")
						node.Checked = true;
					else if (node.Name == "Instellen Subscription RI")
						node.Checked = true;
					else if (node.Name == "Synchroniseren RE")
						node.Checked = true;
					else if (node.Name == "Synchroniseren RI")
						node.Checked = true;
					else if (node.Name == "Instellen Database RI")
						node.Checked = true;
					else if (node.Name == "Aanmaken Voorraadketting RI")
						node.Checked = true;
					else
						node.Checked = false;
				}
			}
			else if (template == "Replicatie Herstellen")
			{
				foreach(TreeNode node in tvSetup.Nodes)
				{
					if (node.Name == "Instellen Subscription RI")
						node.Checked = true;
					else if (node.Name == "Synchroniseren RE")
						node.Checked = true;
					else if (node.Name == "Synchroniseren RI")
						node.Checked = true;
					else if (node.Name == "Instellen Database RI")
						node.Checked = true;
					else if (node.Name == "Aanmaken Voorraadketting RI")
						node.Checked = true;
					else
						node.Checked = false;
				}
			}
			else if (template == "Replicatie Artikelen Vrijgeven")
			{
				foreach(TreeNode node in tvSetup.Nodes)
				{
					if (node.Name == "Synchroniseren RE")
						node.Checked = true;
					else if (node.Name == "Synchroniseren RI")
						node.Checked = true;
					else if (node.Name == "Instellen Database RI")
						node.Checked = true;
					else
						node.Checked = false;
				}
			}
			else if (template == "Replicatie Artikelen Herstellen")
			{
				foreach(TreeNode node in tvSetup.Nodes)
				{
					if (node.Name == "Instellen Replicatie RE")
						node.Checked = true;
					else if (node.Name == "Synchroniseren RE")
						node.Checked = true;
					else if (node.Name == "Synchroniseren RI")
						node.Checked = true;
					else if (node.Name == "Instellen Database RI")
						node.Checked = true;
					else
						node.Checked = false;
				}
			}

            else if (template == "Settings Instellen")
            {
                foreach (TreeNode node in tvSetup.Nodes)
                {
                    if (node.Name == "Instellen Database RI")
                        node.Checked = true;
                    else
                        node.Checked = false;
                }
            }

            else if (template == "Views, Procs & Indexen herstellen")
            {
                foreach (TreeNode node in tvSetup.Nodes)
                {
                    if (node.Name == "Instellen Database RI")
                        node.Checked = true;
                    else
                        node.Checked = false;
                }
            }

			else if (template == "Synchroniseren")
			{
				foreach(TreeNode node in tvSetup.Nodes)
				{
					if (node.Name == "Synchroniseren RE")
						node.Checked = true;
					else if (node.Name == "Synchroniseren RI")
						node.Checked = true;
					else
						node.Checked = false;		
				}			
			}
            else if (template == "Synchroniseren & Processen")
            {
                foreach (TreeNode node in tvSetup.Nodes)
                {
                    if (node.Name == "Synchroniseren RE")
                        node.Checked = true;
                    else if (node.Name == "Synchroniseren RI")
                        node.Checked = true;
                    else if (node.Name == "Aanmaken Voorraadketting RI")
                        node.Checked = true;
                    else if (node.Name == "Uitvoeren Naverwerking RI")
                        node.Checked = true;
                    else if (node.Name == "Proces Kubus RI")
                        node.Checked = true;
                    else
                        node.Checked = false;
                }
            }
            else if (template == "Instellen Foto-module")
            {
                foreach (TreeNode node in tvSetup.Nodes)
                {
                    if (node.Name == "Instellen Foto-module RI")
                        node.Checked = true;
                    else
                        node.Checked = false;
                }
            }

            else if (template == "Alles Uitvinken")
			{
				foreach(TreeNode node in tvSetup.Nodes)
					node.Checked = false;
			}
		}

		/// <summary>
		/// Runs on the background worker's thread. Every UI access goes through form.Invoke, using
		/// the form instance passed in as the argument.
		/// </summary>
		private void backgroundWorker_DoWork(object sender, DoWorkEventArgs e)
		{
			form = (FormSetup)e.Argument;
			
			try
			{
				form.Invoke(form.StartInstallDelegate);

                GetInstanceAndMachineName(m_server_ri);

				// The selected node decides where the chain starts. Each case calls its step and
				// then jumps with goto case to the next one, so every step from the selection
				// through "Versie" is attempted. Each step still skips itself when its own node is
				// unchecked.
				TreeNode node = (TreeNode) form.Invoke(form.GetSelectedTreeNodeDelegate);
                switch (node.Name)
                {
                    case "Verzamelen Backup & Info":
                    // An unknown node name falls into the same branch as the first step, so the
                    // whole chain runs from the start.
                    default:
                        SetupVerzamelen();
                        goto case "Instellen SQL Server RI";
                    case "Instellen SQL Server RI":
                        SetupSQLServer();
                        goto case "Creatie Database RI";
                    case "Creatie Database RI":
                        CreateDbRI();
                        goto case "Instellen Replicatie RI";
                    case "Instellen Replicatie RI":
                        SetupReplicatieRI();
                        goto case "Instellen Replicatie RE";
                    case "Instellen Replicatie RE":
                        SetupReplicatieRE();
                        goto case "Instellen Subscription RI";
                    case "Instellen Subscription RI":
                        SetupSubscriptionRI();
                        goto case "Synchroniseren RE";
                    case "Synchroniseren RE":
                        SetupSyncRE();
                        goto case "Synchroniseren RI";
                    case "Synchroniseren RI":
                        SetupSyncRI();
                        goto case "Instellen Stored Procedures RI";
                    case "Instellen Stored Procedures RI":
                        SetupSpRI();
                        goto case "Instellen Database RI";
                    case "Instellen Database RI":
                        SetupDbRI();
                        goto case "Aanmaken Voorraadketting RI";
                    case "Aanmaken Voorraadketting RI":
                        SetupBuildSnapshot();
                        goto case "Instellen Naverwerking RI";
                    case "Instellen Naverwerking RI":
                        SetupSSISPostProcessing();
                        goto case "Uitvoeren Naverwerking RI";
                    case "Uitvoeren Naverwerking RI":
                        SetupPostProcessing();
                        goto case "Instellen Analysis Services RI";
                    case "Instellen Analysis Services RI":
                        SetupSSAS();
                        goto case "Creatie Kubus RI";
                    case "Creatie Kubus RI":
                        SetupDeployCube();
                        goto case "Instellen Kubus RI";
                    case "Instellen Kubus RI":
                        SetupRitool();
                        goto case "Proces Kubus RI";
                    case "Proces Kubus RI":
                        SetupProcess();
                        goto case "Instellen Integration Services RI";
                    case "Instellen Integration Services RI":
                        SetupSSIS();
                        goto case "Instellen SQL Agent RI";
                    case "Instellen SQL Agent RI":
                        SetupSQLAgent();
                        goto case "SSRS Configuration Manager";
                    case "SSRS Configuration Manager":
                        SetupSSRS();
                        goto case "RI Reports";
                    case "RI Reports":
                        SetupLorvaTor();
                        goto case "Instellen Foto-module RI";
                    case "Instellen Foto-module RI":
                        SetupFoto();
                        goto case "Versie";
                    case "Versie":
                        SetupVersie();
                        break;
                }
			}
			catch (Exception ex)
			{
				// Sets the SyncRE handle so that nothing waiting on it stays blocked after a
				// failure. Then the exception is passed to the UI thread and SetupVersieException
				// is called.
				var end_event = (AutoResetEvent)waitHandles[(int)TimerType.SyncRE];
				end_event.Set();

				form.Invoke( InstallExceptionDelegate, ex );
                SetupVersieException();
			}
		}

		private void buttonReplSetup_Click(object sender, EventArgs e)
		{
			formReplication.Show();
		}

		private void comboBoxDbRE_SelectionChangeCommitted(object sender, EventArgs e)
		{
		}

		private void comboBoxCompany_SelectedIndexChanged(object sender, EventArgs e)
		{
			// Refreshes the replication form with true whenever a different company is chosen.
			formReplication.Refresh( true );
		}

		private void buttonInstallatie_Click(object sender, EventArgs e)
		{
			FormInstalled formInstalled = new FormInstalled();
			// Persisted parameters are loaded only when the installed-items dialog ends with OK.
			if(formInstalled.ShowDialog() == DialogResult.OK)
			{
				LoadPersistedParameters(formInstalled.item);
			}
		}
	}

    /// <summary>
    /// Server layouts that steer the steps above. RIStandAloneWithoutReplication makes
    /// SetupSQLServer call SetupSqlServerRE, skips creating the data folders, and points the
    /// post-processing connections at the RE server.
    /// </summary>
    enum RITypeServer { RIStandAlone, RERIDedicated, RIStandAloneWithoutReplication }
}
