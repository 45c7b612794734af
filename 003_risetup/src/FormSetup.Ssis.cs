/*
 * Configures an RI server installation. SetupSSIS copies helper files into shared folders under
 * %SystemDrive%\ana, rewrites the connections and SQL of several .dtsx packages, and saves each
 * one back to disk and into msdb on the RI server. The last package, Update Analysis, runs the
 * earlier ones through DTExec by the package names saved before it, so those names and the saved
 * packages must stay in step. SetupSqlServerRE opens netsh firewall rules on the RE machine. The
 * smaller handlers toggle form controls, list Analysis Services databases and set SQL Server
 * memory. The Analysis Services connection is kept in the shared server field, which SetupSSIS and
 * the database drop-down both use.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Security.AccessControl;
using System.Management;
using System.IO;
using System.Data.SqlClient;
using System.Data.OleDb;
using Microsoft.Web.Administration;     // r:%windir%\\system32\\inetsrv\\Microsoft.Web.Management.dll   | add ref manually ( on x86 aswell)  %windir%\\system32\\inetsrv\\Microsoft.Web.Administration.dll
using Microsoft.SqlServer.Dts.Runtime;  // r:"C:\Program Files\Microsoft SQL Server\110\SDK\Assemblies\Microsoft.SqlServer.ManagedDTS.dll"
using Microsoft.SqlServer.Management.Smo.Agent;
using Microsoft.SqlServer.Management.Common;
using Microsoft.SqlServer.Management.Smo;
using Microsoft.AnalysisServices;
using MRG.Controls.UI;
using Microsoft.SqlServer.Dts.Pipeline.Wrapper;
using ConnectionManager = Microsoft.SqlServer.Dts.Runtime.ConnectionManager;

namespace risetup
{
	public partial class FormSetup : System.Windows.Forms.Form
	{
        private void SetupSSIS()
        {
            // The delegate runs on the UI thread through Invoke, and its bool result decides
            // whether this step runs at all; false returns at once, before any file, share or
            // package is touched.
            if ((bool)this.Invoke(new SetSelectedTreeNode(this.OnSetSelectedTreeNode), new object[] { "Instellen Integration Services RI" })  == false)
            {
                return;
            }

            try
            {
                // The relative path is resolved against the working directory, like every package
                // and file name used below.
                string AccessDatabaseEngine = @"SSIS\AccessDatabaseEngine.exe";
                bool installed = false;

                if (File.Exists(AccessDatabaseEngine))
                {
                    Run(AccessDatabaseEngine, @"/passive /norestart", false, null);
                    // Whether the engine installer was present and run decides the Excel provider
                    // chosen later: ACE 12.0 if so, Jet 4.0 if not.
                    installed = true;
                }
                
                string source_server;
                // In a stand-alone setup without replication, every package reads from the RE
                // server; otherwise from the RI server. The database name stays m_db_ri in both
                // cases.
                if (m_type_server == RITypeServer.RIStandAloneWithoutReplication)
                {
                    source_server = m_server_re;
                }
                else
                {
                    source_server = m_server_ri;
                }

                // The method is called again before machineName is read for the DTExec arguments.
                GetInstanceAndMachineName(m_server_ri);

                // create prijslinies share

                String prijslinies_folder = string.Format(@"{0}\ana", Environment.GetEnvironmentVariable("SystemDrive"));
                // The folder is created only if missing, so running setup again reuses the
                // existing folder and share.
                if (!Directory.Exists(prijslinies_folder))
                {
                    Directory.CreateDirectory(prijslinies_folder);
                }
                CreateShare(prijslinies_folder, "Prijslinies");

                // create klantenteller share

                String klantenteller_folder = string.Format(@"{0}\ana\klantenteller", Environment.GetEnvironmentVariable("SystemDrive"));
                if (!Directory.Exists(klantenteller_folder))
                {
                    Directory.CreateDirectory(klantenteller_folder);
                }
                CreateShare(klantenteller_folder, "Klantenteller");

                // copy the prijslinies

                String file;
                String temp;

                file = prijslinies_folder + @"\prijsklasse.xls";
                // Copies with overwrite, so a rerun replaces older copies.
                File.Copy(@"prijsklasse.xls", file, true);

                file = "Buildsnapshot";
                temp = file + ".exe";
                // The file name depends on the SQL version folder: "110" picks
                // "Buildsnapshot2012.exe", "120" picks "Buildsnapshot2014.exe", and any other
                // value keeps "Buildsnapshot.exe". The same suffix must be picked again at the
                // Update Analysis tasks, which point at these copies.
                if (SqlPathVersion == "110")
                {
                    temp = file + "2012.exe";
                }
                else if (SqlPathVersion == "120")
                {
                    temp = file + "2014.exe";
                }

                file = prijslinies_folder + @"\" + temp;
                // The source is the version-specific file in the working directory, so that
                // variant must exist there. For example, with "120" it copies
                // "Buildsnapshot2014.exe" to "%SystemDrive%\ana\Buildsnapshot2014.exe".
                File.Copy(temp, file, true);

                file = "riratio";
                temp = file + ".exe";
                if (SqlPathVersion == "110")
                {
                    temp = file + "2012.exe";
                }
                else if (SqlPathVersion == "120")
                {
                    temp = file + "2014.exe";
                }
                file = prijslinies_folder + @"\" + temp;
                // Same suffix rule as above: with SqlPathVersion "110" the copy is
                // "riratio2012.exe" in the ana folder.
                File.Copy(temp, file, true);

                file = "ripartitions";
                temp = file + ".exe";
                if (SqlPathVersion == "110")
                {
                    temp = file + "2012.exe";
                }
                else if (SqlPathVersion == "120")
                {
                    temp = file + "2014.exe";
                }
                file = prijslinies_folder + @"\" + temp;
                // Same suffix rule for ripartitions.
                File.Copy(temp, file, true);

                file = prijslinies_folder + @"\MRG.Controls.UI.dll";
                // The helper executables copied above are placed next to this DLL in the ana
                // folder.
                File.Copy(@"MRG.Controls.UI.dll", file, true);

                // create uren folder
                String uren_folder = string.Format(@"{0}\ana\uren", Environment.GetEnvironmentVariable("SystemDrive"));
                if (!Directory.Exists(uren_folder))
                {
                    Directory.CreateDirectory(uren_folder);
                }
                String uren_folder_archived;
                // The archived folder sits inside uren, so the uren folder must be created first.
                uren_folder_archived = string.Format(@"{0}\ana\uren\archived", Environment.GetEnvironmentVariable("SystemDrive"));
                if (!Directory.Exists(uren_folder_archived))
                {
                    Directory.CreateDirectory(uren_folder_archived);
                }

                Microsoft.SqlServer.Dts.Runtime.Application pkgApplication = new Microsoft.SqlServer.Dts.Runtime.Application();
                // Loads the package file from the working directory. Each package below follows
                // the same cycle: load, rewrite connections, rename, save over the same .dtsx
                // file, then store it in msdb on the RI server.
                Package package = pkgApplication.LoadPackage("Prijslinies.dtsx", null);

                foreach (ConnectionManager cm in package.Connections)
                {
                    // Connection managers are matched by type, so every EXCEL and every OLEDB
                    // connection in the package gets the same target.
                    if (cm.CreationName == "EXCEL")
                    {
                        string provider = "Microsoft.Jet.OLEDB.4.0";
                        if (installed)
                        {
                            provider = "Microsoft.ACE.OLEDB.12.0";
                        }
                        // Format argument {0} is the copied workbook and {1} the provider. EXCEL
                        // 8.0 with HDR=YES reads the first sheet row as column names.
                        cm.ConnectionString = string.Format("Provider={1};Data Source={0};Extended Properties=\"EXCEL 8.0;HDR=YES\";", prijslinies_folder + @"\prijsklasse.xls", provider);
                    }
                    if (cm.CreationName == "OLEDB")
                    {
                        // Windows authentication against the chosen source server and the RI
                        // database, through the provider held in SQLNCLI.
                        cm.ConnectionString = string.Format("Data Source={0};Initial Catalog={1};Provider={2};Integrated Security=SSPI;Auto Translate=False;", source_server, m_db_ri, SQLNCLI);
                    }
                }
                package.Name = "Prijslinies - " + m_olap_ri + " - " + m_company;
                // The package name set just above is also its name in msdb; Update Analysis calls
                // it as "\MSDB\Prijslinies - <olap> - <company>", so both must change together.
                pkgApplication.SaveToXml("Prijslinies.dtsx", package, null);
                // The null folder argument stores the package at the msdb root, which is where the
                // /dt paths below look for it.
                pkgApplication.SaveToSqlServer(package, null, m_server_ri, null, null);

                package = pkgApplication.LoadPackage("PostProcessing.dtsx", null);
                foreach (ConnectionManager cm in package.Connections)
                {
                    if (cm.CreationName == "OLEDB")
                    {
                        cm.ConnectionString = string.Format("Data Source={0};Initial Catalog={1};Provider={2};Integrated Security=SSPI;Auto Translate=False;", source_server, m_db_ri, SQLNCLI);
                    }
                }
                package.Name = "PostProcessing - " + m_olap_ri + " - " + m_company;
                // Stored in msdb under the name the "Post Processing" task calls.
                pkgApplication.SaveToXml("PostProcessing.dtsx", package, null);
                pkgApplication.SaveToSqlServer(package, null, m_server_ri, null, null);

                // This package is optional; setup continues without it if the file is absent.
                if (File.Exists("Export Benchmark.dtsx"))
                {
                    string real_server_name = m_server_re;
                    string real_db_name = m_db_re;
                    try
                    {
                        // Looks up the real RE server and database in the RI database. If the
                        // query finds no row, either column is NULL, or any step throws, the
                        // defaults m_server_re and m_db_re stay in use.
                        SqlConnection sqlConnection = new SqlConnection(string.Format(SQLConnectionString, source_server, m_db_ri, SQLConnectionTimeout));
                        sqlConnection.Open();
                        SqlCommand cmd = new SqlCommand(SQLGetRealRE, sqlConnection);

                        SqlDataReader myReader = cmd.ExecuteReader();
                        if (myReader.Read())
                        {
                            if (!(myReader["RE_Server"] is DBNull) && !(myReader["RE_Db"] is DBNull))
                            {
                                real_server_name = (string)myReader["RE_Server"];
                                real_db_name = (string)myReader["RE_Db"];
                            }
                        }
                        myReader.Close();
                        sqlConnection.Close();
                    }
                    catch (Exception)
                    {
                    }

                    package = pkgApplication.LoadPackage("Export Benchmark.dtsx", null);
                    foreach (ConnectionManager cm in package.Connections)
                    {
                        // Only the two OLEDB connections named "RI" and "RE" are changed; any
                        // other connection keeps what the package file holds.
                        if (cm.CreationName == "OLEDB" && cm.Name == "RI")
                        {
                            cm.ConnectionString = string.Format("Data Source={0};Initial Catalog={1};Provider={2};Integrated Security=SSPI;Auto Translate=False;", source_server, m_db_ri, SQLNCLI);
                        }
                        else if (cm.CreationName == "OLEDB" && cm.Name == "RE")
                        {
                            cm.ConnectionString = string.Format("Data Source={0};Initial Catalog={1};Provider={2};Integrated Security=SSPI;Auto Translate=False;", real_server_name, real_db_name, SQLNCLI);
                        }
                    }

                    // The package name uses the RI database in stand-alone mode and the RE
                    // database in every other mode.
                    if (m_type_server == RITypeServer.RIStandAlone)
                    {
                        package.Name = "Export Benchmark - " + m_db_ri + " - " + m_company;
                    }
                    else
                    {
                        package.Name = "Export Benchmark - " + m_db_re + " - " + m_company;
                    }
                    pkgApplication.SaveToXml("Export Benchmark.dtsx", package, null);
                    pkgApplication.SaveToSqlServer(package, null, m_server_ri, null, null);
                }

                package = pkgApplication.LoadPackage("Urenregistratie.dtsx", null);
                foreach (ConnectionManager cm in package.Connections)
                {
                    if (cm.CreationName == "OLEDB")
                    {
                        cm.ConnectionString = string.Format("Data Source={0};Initial Catalog={1};Provider={2};Integrated Security=SSPI;Auto Translate=False;", source_server, m_db_ri, SQLNCLI);
                    }
                }
                // The task name must match the package exactly; an unknown name throws out of
                // setup.
                Executable executable = package.Executables["Init Uren"];
                TaskHost taskHost = (TaskHost)executable;
                // Creates the company's staging table only if it is missing, then empties it, so
                // each run starts from an empty table. For m_company "X" the table is
                // [tmp$X$Timesheets].
                String sqlStatement = string.Format("if object_id('tmp${0}$Timesheets') is null\r\nbegin\r\n\tCREATE TABLE [tmp${0}$Timesheets](\r\n\t\t[Location] [varchar](50) NULL,\r\n\t\t[Salesperson Code] [varchar](50) NULL,\r\n\t\t[StartHour] [datetime] NULL,\r\n\t\t[Minutes] [bigint] NULL,\r\n\t\t[Type] [varchar](50) NULL,\r\n\t\t[Category] [varchar](50) NULL,\r\n\t\t[Salarycost] [decimal](28, 2) NULL\r\n\t)\r\nend\r\n\r\ntruncate table [tmp${0}$Timesheets]", m_company);
                taskHost.Properties["SqlStatementSource"].SetValue(taskHost, sqlStatement);

                executable = package.Executables["Foreach File"];
                ForEachLoop foreachFile = (ForEachLoop)executable;
                executable = foreachFile.Executables["Pump Uren"];
                taskHost = (TaskHost)executable;
                sqlStatement = string.Format("[dbo].[tmp${0}$Timesheets]", m_company);
                // The bulk insert table is set on the task host's property path here and directly
                // on the component metadata below.
                taskHost.Properties["[SQL Server Destination].[BulkInsertTableName]"].SetValue(taskHost, sqlStatement);
                // "Pump Uren" lies inside the "Foreach File" loop, so it is reached through the
                // loop's own Executables collection and not the package's.
                MainPipe dataFlowPump = taskHost.InnerObject as MainPipe;
                IDTSComponentMetaData100 metaDataPump = dataFlowPump.ComponentMetaDataCollection["SQL Server Destination"];
                sqlStatement = string.Format("[dbo].[tmp${0}$Timesheets]", m_company);
                metaDataPump.CustomPropertyCollection["BulkInsertTableName"].Value = sqlStatement;

                executable = package.Executables["Update Uren"];
                taskHost = (TaskHost)executable;
                // The ? markers bind by position: Minutes and Salarycost, then the five key
                // columns Category, Location, Salesperson Code, StartHour and Type. Their order
                // must match the column mapping stored in the package.
                sqlStatement = string.Format("UPDATE [dbo].[ana${0}$Timesheets] SET [Minutes] = ?,[Salarycost] = ? WHERE [Category] = ? AND [Location] = ? AND [Salesperson Code] = ? AND [StartHour] = ? AND [Type] = ?", m_company);
                taskHost.Properties["[OLE DB Command].[SqlCommand]"].SetValue(taskHost, sqlStatement);
                dataFlowPump = taskHost.InnerObject as MainPipe;
                metaDataPump = dataFlowPump.ComponentMetaDataCollection["OLE DB Source"];
                sqlStatement = string.Format("[dbo].[tmp${0}$Timesheets]", m_company);
                // The source reads the staging table filled by "Pump Uren"; the Slowly Changing
                // Dimension below compares it against the company's ana table, and new rows go to
                // Insert Destination.
                metaDataPump.CustomPropertyCollection["OpenRowset"].Value = sqlStatement;
                metaDataPump = dataFlowPump.ComponentMetaDataCollection["Slowly Changing Dimension"];
                sqlStatement = string.Format("SELECT [Category], [Location], [Minutes], [Salarycost], [Salesperson Code], [StartHour], [Type] FROM [dbo].[ana${0}$Timesheets]", m_company);
                metaDataPump.CustomPropertyCollection["SqlCommand"].Value = sqlStatement;
                metaDataPump = dataFlowPump.ComponentMetaDataCollection["Insert Destination"];
                sqlStatement = string.Format("[dbo].[ana${0}$Timesheets]", m_company);
                metaDataPump.CustomPropertyCollection["OpenRowset"].Value = sqlStatement;
                metaDataPump = dataFlowPump.ComponentMetaDataCollection["OLE DB Command"];
                // The same UPDATE is written onto the OLE DB Command component, matching the
                // task-level property set above.
                sqlStatement = string.Format("UPDATE [dbo].[ana${0}$Timesheets] SET [Minutes] = ?,[Salarycost] = ? WHERE [Category] = ? AND [Location] = ? AND [Salesperson Code] = ? AND [StartHour] = ? AND [Type] = ?", m_company);

                metaDataPump.CustomPropertyCollection["SqlCommand"].Value = sqlStatement;

                package.Variables["Location"].Value = uren_folder;

                package.Name = "Urenregistratie - " + m_olap_ri + " - " + m_company;
                pkgApplication.SaveToXml("Urenregistratie.dtsx", package, null);
                pkgApplication.SaveToSqlServer(package, null, m_server_ri, null, null);

                package = pkgApplication.LoadPackage("Update Analysis.dtsx", null);
                foreach (ConnectionManager cm in package.Connections)
                {
                    if (cm.CreationName == "OLEDB")
                    {
                        cm.ConnectionString = string.Format("Data Source={0};Initial Catalog={1};Provider={2};Integrated Security=SSPI;Auto Translate=False;", source_server, m_db_ri, SQLNCLI);
                    }

                    // MSOLAP100 connections point at the RI Analysis Services database and use the
                    // caller's identity.
                    if (cm.CreationName == "MSOLAP100")
                    {
                        cm.ConnectionString = string.Format("Data Source={0};Initial Catalog={1};Provider={2};Impersonation Level=Impersonate;", m_server_ri, m_olap_ri, MSOLAP);
                    }
                }

                string protection_level = "Pkt Privacy";
                if (m_server_ri.ToUpper().Contains("HTTP"))
                {
                    protection_level = "Connect";
                }

                string connection = string.Format(
                    "Provider={3};" +
                    "Cache Authentication=False;" +
                    "Persist Security Info=True;" +
                    "User ID='';" +
                    "Initial Catalog={0};" +
                    "Data Source={1};" +
                    "Impersonation Level=Impersonate;" +
                    "Location=;" +
                    "Mode=ReadWrite;" +
                    "Protection Level={2};" +
                    "Auto Synch Period=20000;" +
                    "Default Isolation Mode=0;" +
                    "Default MDX Visual Mode=0;" +
                    "MDX Compatibility=0;" +
                    "MDX Unique Name Style=0;" +
                    "Non Empty Threshold=0;" +
                    "SQLQueryMode=Calculated;" +
                    "Safety Options=2;" +
                    "Secured Cell Value=0;" +
                    "SQL Compatibility=0;" +
                    "Compression Level=0;" +
                    "Real Time Olap=False;" +
                    "Packet Size=4096",
                    m_olap_ri, m_server_ri, protection_level, MSOLAP);

                // The connection goes into the shared server field, so the catch block below can
                // disconnect it if a later step throws.
                server = new Microsoft.AnalysisServices.Server();
                server.Connect(connection);
                Microsoft.AnalysisServices.Database olapDatabase = server.Databases[m_olap_ri];

                // partitions task
                file = "ripartitions";
                temp = file + ".exe";
                if (SqlPathVersion == "110")
                {
                    temp = file + "2012.exe";
                }
                else if (SqlPathVersion == "120")
                {
                    temp = file + "2014.exe";
                }
                executable = package.Executables["Processing Partitions Task"];
                taskHost = (TaskHost)executable;
                taskHost.Properties["Executable"].SetValue(taskHost, prijslinies_folder + @"\" + temp);
                // ripartitions is run from the ana folder with the arguments generate "<RI
                // server>" "<olap database>"; the file name uses the same version suffix as the
                // copy made earlier.
                taskHost.Properties["Arguments"].SetValue(taskHost, string.Format("generate \"{0}\" \"{1}\"", m_server_ri, m_olap_ri));

                // snapshot task
                file = "Buildsnapshot";
                temp = file + ".exe";
                if (SqlPathVersion == "110")
                {
                    temp = file + "2012.exe";
                }
                else if (SqlPathVersion == "120")
                {
                    temp = file + "2014.exe";
                }
                executable = package.Executables["Buildsnapshot"];
                taskHost = (TaskHost)executable;
                taskHost.Properties["Executable"].SetValue(taskHost, prijslinies_folder + @"\" + temp);
                // Both buildsnapshot and riratio get the source server, RI database and company,
                // each quoted so values with spaces stay one argument.
                taskHost.Properties["Arguments"].SetValue(taskHost, string.Format("\"{0}\" \"{1}\" \"{2}\"", source_server, m_db_ri, m_company));

                // ratio task
                file = "riratio";
                temp = file + ".exe";
                if (SqlPathVersion == "110")
                {
                    temp = file + "2012.exe";
                }
                else if (SqlPathVersion == "120")
                {
                    temp = file + "2014.exe";
                }
                executable = package.Executables["riratio"];
                taskHost = (TaskHost)executable;
                taskHost.Properties["Executable"].SetValue(taskHost, prijslinies_folder + @"\" + temp);
                taskHost.Properties["Arguments"].SetValue(taskHost, string.Format("\"{0}\" \"{1}\" \"{2}\"", source_server, m_db_ri, m_company));

                GetInstanceAndMachineName(m_server_ri);

                // package execution tasks
                executable = package.Executables["Prijslinies"];
                taskHost = (TaskHost)executable;
                string dtexec;
                // m_architecture 0 uses the "Program Files" path for DTExec; any other value uses
                // "Program Files (x86)". Both depend on SqlPathVersion, e.g. "110" gives
                // "...\110\DTS\Binn\DTExec.exe".
                if (m_architecture == 0)
                {
                    dtexec = string.Format(@"C:\Program Files\Microsoft SQL Server\{0}\DTS\Binn\DTExec.exe", SqlPathVersion);
                }
                else
                {
                    dtexec = string.Format(@"C:\Program Files (x86)\Microsoft SQL Server\{0}\DTS\Binn\DTExec.exe", SqlPathVersion);
                }
                taskHost.Properties["Executable"].SetValue(taskHost, dtexec);
                // Runs the stored Prijslinies package from msdb on machineName; the /dt path must
                // equal the package.Name saved earlier, e.g. "\MSDB\Prijslinies - Sales - X".
                taskHost.Properties["Arguments"].SetValue(taskHost, string.Format("/server {0} /dt \"\\MSDB\\Prijslinies - {1} - {2}\"", machineName, m_olap_ri, m_company));

                executable = package.Executables["Post Processing"];
                taskHost = (TaskHost)executable;
                taskHost.Properties["Executable"].SetValue(taskHost, dtexec);
                taskHost.Properties["Arguments"].SetValue(taskHost, string.Format("/server {0} /dt \"\\MSDB\\PostProcessing - {1} - {2}\"", machineName, m_olap_ri, m_company));

                executable = package.Executables["Urenregistratie"];
                taskHost = (TaskHost)executable;
                taskHost.Properties["Executable"].SetValue(taskHost, dtexec);
                taskHost.Properties["Arguments"].SetValue(taskHost, string.Format("/server {0} /dt \"\\MSDB\\Urenregistratie - {1} - {2}\"", machineName, m_olap_ri, m_company));

                // The Analysis Services connection is closed before the package is saved, and the
                // field is cleared so the catch block skips it.
                server.Disconnect();
                server = null;

                package.Name = "Update Analysis - " + m_olap_ri + " - " + m_company;
                pkgApplication.SaveToXml("Update Analysis.dtsx", package, null);
                // Update Analysis is saved last, after the packages it runs by name are already in
                // msdb.
                pkgApplication.SaveToSqlServer(package, null, m_server_ri, null, null);

            }
            catch (Exception ex)
            {
                // On any failure, an open Analysis Services connection is closed before the
                // exception is rethrown to the caller.
                if (server != null && server.GetConnectionState(true) == System.Data.ConnectionState.Open)
                {
                    server.Disconnect();
                    server = null;
                }
                throw ex;
            }
        }

		/// <summary>
		/// Every control is first reset to the default state, then the selected index changes part
		/// of it: index 0 enables the RE and replication controls, index 2 relabels the location as
		/// "SQL Olap Location" and disables the data, log and backup paths, and any other index
		/// disables the RE server and copies the RI server name into it.
		/// </summary>
		private void comboBoxDedicated_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			labelReplicationLocationStatic.Text = "SQL Replication Location";
			textBoxDataLocation.Enabled = true;
			textBoxLogLocation.Enabled = true;
			textBoxBackupLocation.Enabled = true;
			labelDataLocation.Enabled = true;
			labelLogLocation.Enabled = true;
			labelBackLocation.Enabled = true;

			if (comboBoxDedicated.SelectedIndex == 0)
			{
				textBoxReplicationLocation.Enabled = true;
				comboBoxServerRE.Enabled = true;
				labelServerREStatic.Enabled = true;
				labelReplicationLocationStatic.Enabled = true;
				formReplication.checkBoxInitRepl.Enabled= true;
				formReplication.checkBoxInitSubscription.Enabled = true;
				labelReplSetup.Enabled = true;
				buttonReplSetup.Enabled = true;
			}
			else if (comboBoxDedicated.SelectedIndex == 2)
			{
				textBoxReplicationLocation.Enabled = true;
				comboBoxServerRE.Enabled = true;
				labelServerREStatic.Enabled = true;
				labelReplicationLocationStatic.Enabled = true;
				// Index 2 leaves formReplication's checkboxes untouched, so they keep the state
				// set by an earlier selection.
				labelReplSetup.Enabled = false;
				buttonReplSetup.Enabled = false;
				labelReplicationLocationStatic.Text = "SQL Olap Location";
				textBoxDataLocation.Enabled = false;
				textBoxLogLocation.Enabled = false;
				textBoxBackupLocation.Enabled = false;
				labelDataLocation.Enabled = false;
				labelLogLocation.Enabled = false;
				labelBackLocation.Enabled = false;				
			}
			else
			{
				textBoxReplicationLocation.Enabled = false;
				comboBoxServerRE.Enabled = false;
				// With no separate RE server, the RE box mirrors the RI server text at the moment
				// of this change.
				comboBoxServerRE.Text = comboBoxServerRI.Text;
				labelServerREStatic.Enabled = false;
				labelReplicationLocationStatic.Enabled = false;
				formReplication.checkBoxInitRepl.Enabled= false;
				formReplication.checkBoxInitSubscription.Enabled = false;
				labelReplSetup.Enabled = true;
				buttonReplSetup.Enabled = true;

			}
		}

		private void comboBoxServerRI_SelectedIndexChanged(object sender, System.EventArgs e)
		{

		}

		/// <summary>
		/// Every drop-down opens a new Analysis Services connection to the typed RI server and
		/// refills the list with the server's database names. The empty Initial Catalog selects no
		/// database.
		/// </summary>
		private void comboBoxAnalysisRI_DropDown(object sender, System.EventArgs e)
		{			
			string protection_level = "Pkt Privacy";
			string server_name = comboBoxServerRI.Text;
			// Same rule as in SetupSSIS: any server string containing "HTTP" uses protection level
			// "Connect".
			if (server_name.ToUpper().Contains("HTTP"))
			{
				protection_level = "Connect";
			}

			string connection = string.Format(
				"Provider={2};" +
				"Cache Authentication=False;" +
				"Persist Security Info=True;" +
				"User ID='';" +
				"Initial Catalog=;" +
				"Data Source={0};" +
				"Impersonation Level=Impersonate;" +
				"Location=;" +
				"Mode=ReadWrite;" +
				"Protection Level={1};" +
				"Auto Synch Period=20000;" +
				"Default Isolation Mode=0;" +
				"Default MDX Visual Mode=0;" +
				"MDX Compatibility=0;" +
				"MDX Unique Name Style=0;" +
				"Non Empty Threshold=0;" +
				"SQLQueryMode=Calculated;" +
				"Safety Options=2;" +
				"Secured Cell Value=0;" +
				"SQL Compatibility=0;" +
				"Compression Level=0;" +
				"Real Time Olap=False;" +
				"Packet Size=4096",
				server_name, protection_level, MSOLAP);

			server = new Microsoft.AnalysisServices.Server();
			server.Connect(connection);
			// The list is cleared first so repeated drop-downs do not add duplicate names.
			comboBoxAnalysisRI.Items.Clear();
			foreach (Microsoft.AnalysisServices.Database database in server.Databases)
			{
				comboBoxAnalysisRI.Items.Add(database.Name);
			}
			server.Disconnect();
		}

		private void label3_Click(object sender, System.EventArgs e)
		{

		}

		private void comboBoxAnalysisRI_SelectedIndexChanged(object sender, System.EventArgs e)
		{

		}

		/// <summary>
		/// Reads TotalVisibleMemorySize, in kilobytes, from WMI. If several objects come back the
		/// last one wins; if none, 0 is returned.
		/// </summary>
		private UInt64 GetSystemMemory()
		{
			UInt64 return_value = 0;
			ObjectQuery query = new ObjectQuery("SELECT * FROM Win32_OperatingSystem ");
			ManagementObjectSearcher searcher = new ManagementObjectSearcher(query);

			foreach (ManagementObject mServices in searcher.Get())
			{
				return_value = (UInt64)(mServices["TotalVisibleMemorySize"]);
			}

			return return_value;
		}

		private void SetSqlMemory()
		{
			// A checked memory box leaves the server's memory setting unchanged.
			if (checkBoxMemory.Checked == true)
			{
				return;
			}

			// The connection uses Windows authentication with no initial catalog, against the RI
			// server.
			string ConnectStr = string.Format("Provider={0};Data Source={1};Integrated Security=SSPI;Initial Catalog=", SQLNCLI, m_server_ri);
			OleDbConnection cnn = new OleDbConnection(ConnectStr);
			cnn.Open();
			// "max server memory" is an advanced option, so advanced options are shown and applied
			// with RECONFIGURE before it can be set.
			string SQLStr = "sp_configure 'show advanced options', 1";
			OleDbCommand cmd = new OleDbCommand(SQLStr, cnn);
			cmd.ExecuteNonQuery();
			SQLStr = "RECONFIGURE";
			cmd = new OleDbCommand(SQLStr, cnn);
			cmd.ExecuteNonQuery();
			SQLStr = "EXEC sp_configure 'max server memory', ?";
			cmd = new OleDbCommand(SQLStr, cnn);
			// OLE DB binds ? by position, so the "@memory" name plays no part. The textbox text is
			// passed as is, and sp_configure reads the value in megabytes.
			cmd.Parameters.AddWithValue("@memory", textBoxMemory.Text);
			cmd.ExecuteNonQuery();
			SQLStr = "RECONFIGURE";
			cmd = new OleDbCommand(SQLStr, cnn);
			// The second RECONFIGURE applies the new memory limit.
			cmd.ExecuteNonQuery();
			cnn.Close();
		}

        private void SetupSqlServerRE()
        {
            SqlConnection sqlConnection = null;
            // fiddlefaddle with firewall..

            try
            {
                String path_ssas = "";
                String path_sqlservr = "";
                String path_ssis = "";
                // Sets up the RE server; the WMI scope and the netsh -r target below both use
                // machineName.
                GetInstanceAndMachineName(m_server_re);

                ObjectGetOptions options = new ObjectGetOptions();
                string svr = string.Format(@"\\{0}\root\cimv2", machineName);
                ManagementScope scope = new ManagementScope(svr);
                scope.Connect();
                string objstr = string.Format("Win32_Service.Name='{0}'", SQLOlapServiceName);
                // Reads the SSAS service's executable path from its WMI PathName;
                // GetStringFromQuotes takes the quoted path out of that command line.
                using (ManagementObject wmiService = new ManagementObject(scope, new ManagementPath(objstr), options))
                {
                    path_ssas = GetStringFromQuotes((String)wmiService["PathName"]);
                }
                objstr = string.Format("Win32_Service.Name='{0}'", SQLMSServiceName);
                using (ManagementObject wmiService = new ManagementObject(scope, new ManagementPath(objstr), options))
                {
                    path_sqlservr = GetStringFromQuotes((String)wmiService["PathName"]); 
                }
                objstr = string.Format("Win32_Service.Name='{0}'", SQLMSServiceName);
                using (ManagementObject wmiService = new ManagementObject(scope, new ManagementPath(objstr), options))
                {
                    path_sqlservr = GetStringFromQuotes((String)wmiService["PathName"]);
                }


                path_ssis = string.Format(@"%ProgramFiles%\Microsoft SQL Server\{0}\DTS\Binn\MsDtsSrvr.exe", SqlPathVersion);

                // Two-stage templates: the first Format fills {0} with the machine name and turns
                // {{0}} and {{1}} into {0} and {1}. For machine "SRV", "SQLBrowser" then gives -r
                // "SRV" advfirewall firewall del rule name="SQLBrowser".
                string cmd_del_rule = @"-r ""{0}"" advfirewall firewall del rule name=""{{0}}""";
                string cmd_add_rule = @"-r ""{0}"" advfirewall firewall add rule name=""{{0}}"" dir=in action=allow program=""{{1}}"" enable=yes";
                string cmd_add_rule_tcp = @"-r ""{0}"" advfirewall firewall add rule name=""{{0}}"" dir=in action=allow protocol=tcp localport={{1}} enable=yes";

                string cmd_del_rule_local = string.Format(cmd_del_rule, machineName);
                string cmd_add_rule_local = string.Format(cmd_add_rule, machineName);
                string cmd_add_rule_tcp_local = string.Format(cmd_add_rule_tcp, machineName);
                
                // Each rule is deleted before it is added, so running setup again does not leave
                // duplicate rules with the same name.
                string cmd_del_rule_instance = string.Format(cmd_del_rule_local, "SQLBrowser");
                Run("netsh", cmd_del_rule_instance, true, null);
                string cmd_add_rule_instance;
                // m_architecture 0 points the SQLBrowser rule at "%ProgramFiles%"; any other value
                // uses the "%ProgramFiles% (x86)" form written here.
                if (m_architecture == 0)
                {
                    cmd_add_rule_instance = string.Format(cmd_add_rule_local, "SQLBrowser", @"%ProgramFiles%\Microsoft SQL Server\90\Shared\sqlbrowser.exe");
                }
                else
                {
                    cmd_add_rule_instance = string.Format(cmd_add_rule_local, "SQLBrowser", @"%ProgramFiles% (x86)\Microsoft SQL Server\90\Shared\sqlbrowser.exe");
                }
                Run("netsh", cmd_add_rule_instance, true, null);

                cmd_del_rule_instance = string.Format(cmd_del_rule_local, "SSAS");
                Run("netsh", cmd_del_rule_instance, true, null);
                cmd_add_rule_instance = string.Format(cmd_add_rule_local, "SSAS", path_ssas);
                Run("netsh", cmd_add_rule_instance, true, null);

                cmd_del_rule_instance = string.Format(cmd_del_rule_local, "SSMS");
                Run("netsh", cmd_del_rule_instance, true, null);
                cmd_add_rule_instance = string.Format(cmd_add_rule_local, "SSMS", path_sqlservr);
                Run("netsh", cmd_add_rule_instance, true, null);

                cmd_del_rule_instance = string.Format(cmd_del_rule_local, "SSRS");
                Run("netsh", cmd_del_rule_instance, true, null);
                // SSRS gets a port rule for inbound TCP 80 instead of a program rule.
                cmd_add_rule_instance = string.Format(cmd_add_rule_tcp_local, "SSRS", 80);
                Run("netsh", cmd_add_rule_instance, true, null);

                cmd_del_rule_instance = string.Format(cmd_del_rule_local, "SSIS");
                Run("netsh", cmd_del_rule_instance, true, null);
                cmd_add_rule_instance = string.Format(cmd_add_rule_local, "SSIS", path_ssis);
                Run("netsh", cmd_add_rule_instance, true, null);

                // An empty database name is passed as the catalog for the RE server connection.
                sqlConnection = new SqlConnection(string.Format(SQLConnectionString, m_server_re, "", SQLConnectionTimeout));
                sqlConnection.Open();
                RunQuerySilent(sqlConnection, SQLSysAdmin, false);
                sqlConnection.Close();
            }
            catch (Exception ex)
            {
                // On failure, an open SQL connection is closed before the exception is rethrown.
                if (sqlConnection != null && sqlConnection.State == System.Data.ConnectionState.Open)
                {
                    sqlConnection.Close();
                }
                throw ex;
            }
        }
	}
}
