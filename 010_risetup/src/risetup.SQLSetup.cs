/*
 * Configures SQL Server pieces for the setup form. SetupSSIS copies helper executables and a
 * spreadsheet into an "ana" folder on the system drive and shares folders from it. It then
 * rewrites connections and task properties inside several SSIS packages and saves each one to its
 * .dtsx file and to the server m_server_ri. SetupSqlServerRE reads service executable paths over
 * WMI on the RE machine, replaces firewall rules through netsh and runs a sysadmin script. Other
 * members toggle form controls by server role, list Analysis Services databases and cap SQL Server
 * memory, sharing form fields such as m_server_ri, m_company, SqlPathVersion, machineName and
 * server.
 */
using System;
using System.Windows.Forms;
using System.IO;
using System.Management;
using Microsoft.Win32;
using System.Data.SqlClient;
using Microsoft.Web.Administration;

namespace risetup
{
    partial class FormSetup : System.Windows.Forms.Form
    {
        /// <summary>
        /// Builds and deploys the SSIS packages in a fixed order: Prijslinies, PostProcessing, the
        /// optional Export Benchmark, Urenregistratie, then Update Analysis. Update Analysis goes
        /// last because its tasks launch DTExec against the MSDB names saved by the earlier
        /// packages. Each package is loaded from the working directory, edited, written back over
        /// the same file and stored on m_server_ri. Any exception stops the remaining packages,
        /// disconnects an open Analysis Services connection and is rethrown to the caller.
        /// </summary>
        private void SetupSSIS()
        {
            // Invoke runs OnSetSelectedTreeNode on the UI thread; a false result ends this step
            // before anything is copied or deployed.
            if (!(bool) Invoke((SetSelectedTreeNode) OnSetSelectedTreeNode, new object[] {"Instellen Integration Services RI"} ))
                return;

            try
            {
                string fileAccessDatabasEngine = "SSIS\\AccessDatabaseEngine.exe";
                bool SetupACEOLEDB = false;

                // The Access engine installer is optional; only when it ships and is run does the
                // Excel connection below use the ACE provider instead of Jet.
                if (File.Exists(fileAccessDatabasEngine) == true)
                {
                    Run(fileAccessDatabasEngine, "/passive /norestart", false, null);
                    SetupACEOLEDB = true;
                }

                string dtsxSourceLocation;

                // Packages read SQL data from m_server_re only for the
                // standalone-without-replication type; every other type reads from m_server_ri.
                // This value feeds every OLEDB connection here and the Buildsnapshot and riratio
                // arguments.
                if (m_type_server == RITypeServer.RIStandAloneWithoutReplication)
                {
                    dtsxSourceLocation = m_server_re;
                }
                else
                {
                    dtsxSourceLocation = m_server_ri;
                }

                GetInstanceAndMachineName(m_server_ri);

                string fileSource;
                string fileName;
                string fileLocation;

                // Create BI Local directory
                //
                string path = System.Environment.GetEnvironmentVariable("SystemDrive") + "\\ana";
                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }
                CreateShare(path,"Prijslinies");
                
                // Create klantenteller local directory
                //
                string klantentellerPath = System.Environment.GetEnvironmentVariable("SystemDrive") + "\\ana\\klantenteller";
                if (!Directory.Exists(klantentellerPath))
                {
                    Directory.CreateDirectory(klantentellerPath);
                }
                CreateShare(klantentellerPath, "Klantenteller");


                // Overwritten in place, the third argument being true, so a rerun replaces an
                // older copy; this path becomes the Excel data source below.
                fileSource = @"prijsklasse.xls";
                fileLocation = path + "\\prijsklasse.xls";
                File.Copy(fileSource, fileLocation, true);

                fileSource = "Buildsnapshot";
                fileName = fileSource + ".exe";

                // Chooses the build matching SqlPathVersion, and any other value keeps the plain
                // name: "110" gives "Buildsnapshot2012.exe", "130" gives "Buildsnapshot.exe". The
                // same suffix rule is repeated for riratio and ripartitions and again when Update
                // Analysis task paths are set, so all of them must change together.
                if (SqlPathVersion == "110") // 2012
                    fileName = fileSource + "2012.exe";
                else if (SqlPathVersion == "120") // 2014
                    fileName = fileSource + "2014.exe";

                fileLocation = path + "\\" + fileName;
                // The source is the version-specific name in the working directory, so a file with
                // exactly that name has to be present.
                File.Copy(fileName, fileLocation, true);

                fileSource = "riratio";
                fileName = fileSource + ".exe";

                if (SqlPathVersion == "110") // 2012
                    fileName = fileSource + "2012.exe";
                else if (SqlPathVersion == "120") // 2014
                    fileName = fileSource + "2014.exe";

                fileLocation = path + "\\" + fileName;
                File.Copy(fileName, fileLocation, true);

                fileSource = "ripartitions";
                fileName = fileSource + ".exe";

                if (SqlPathVersion == "110") // 2012
                    fileName = fileSource + "2012.exe";
                else if (SqlPathVersion == "120") // 2014
                    fileName = fileSource + "2014.exe";

                fileLocation = path + "\\" + fileName;
                File.Copy(fileName, fileLocation, true);

                fileLocation = path + "\\" + "MRG.Controls.UI.dll";
                File.Copy("MRG.Controls.UI.dll", fileLocation, true);


                // Create uren local directory
                //
                string location = System.Environment.GetEnvironmentVariable("SystemDrive") + "\\ana\\uren";
                if (!Directory.Exists(location))
                {
                    Directory.CreateDirectory(location);
                }

                string archivedLocation = System.Environment.GetEnvironmentVariable("SystemDrive") + "\\ana\\uren\\archived";
                if (!Directory.Exists(archivedLocation))
                {
                    Directory.CreateDirectory(archivedLocation);
                }

                // A single DTS Application object loads and saves every package in this method.
                Microsoft.SqlServer.Dts.Runtime.Application app = new Microsoft.SqlServer.Dts.Runtime.Application();

                Microsoft.SqlServer.Dts.Runtime.Package package = app.LoadPackage("Prijslinies.dtsx", null);
                // Only connections whose CreationName is EXCEL or OLEDB are rewritten; any other
                // connection keeps what the file holds.
                foreach (Microsoft.SqlServer.Dts.Runtime.ConnectionManager cm in package.Connections)
                {
                    if (cm.CreationName == "EXCEL")
                    {
                        string ACEOLEDB = "Microsoft.Jet.OLEDB.4.0"; // Https://www.connectionstrings.com/microsoft-jet-oledb-4-0

                        if (SetupACEOLEDB)
                            ACEOLEDB = "Microsoft.ACE.OLEDB.12.0";

                        // With the installer present this gives
                        // "Provider=Microsoft.ACE.OLEDB.12.0;Data
                        // Source=C:\ana\prijsklasse.xls;Extended Properties="EXCEL 8.0;HDR=YES";",
                        // where HDR=YES treats the first sheet row as column names.
                        cm.ConnectionString = string.Format("Provider={1};Data Source={0};Extended Properties=\"EXCEL 8.0;HDR=YES\";", path + "\\prijsklasse.xls", ACEOLEDB);
                    }

                    if (cm.CreationName == "OLEDB")
                    {
                        // Integrated Security means the package connects with the Windows identity
                        // of whoever executes it.
                        cm.ConnectionString = string.Format("Data Source={0};Initial Catalog={1};Provider={2};Integrated Security=SSPI;Auto Translate=False;", dtsxSourceLocation, m_db_ri, SQLNCLI);
                    }
                }
                package.Name = "Prijslinies - " + m_olap_ri + " - " + m_company;
                // The name joins m_olap_ri and m_company, for example "Prijslinies - cube - co".
                // Update Analysis runs DTExec with "\MSDB\Prijslinies - {olap} - {company}", so
                // this name and that argument must stay in step.
                app.SaveToXml("Prijslinies.dtsx", package, null);
                // Stores the package in msdb on m_server_ri; no user name or password is passed.
                app.SaveToSqlServer(package, null, m_server_ri, null, null);

                package = app.LoadPackage("PostProcessing.dtsx", null);
                foreach (Microsoft.SqlServer.Dts.Runtime.ConnectionManager cm in package.Connections)
                {
                    if (cm.CreationName == "OLEDB")
                    {
                        cm.ConnectionString = string.Format("Data Source={0};Initial Catalog={1};Provider={2};Integrated Security=SSPI;Auto Translate=False;", dtsxSourceLocation, m_db_ri, SQLNCLI);
                    }
                }
                package.Name = "PostProcessing - " + m_olap_ri + " - " + m_company;
                app.SaveToXml("PostProcessing.dtsx", package, null);
                app.SaveToSqlServer(package, null, m_server_ri, null, null);

                {
                    // Export Benchmark is processed only when its .dtsx file is present in the
                    // working directory.
                    if (File.Exists("Export Benchmark.dtsx"))
                    {
                        // These default to the configured RE server and database; the query below
                        // may replace them.
                        string SQLServerRE = m_server_re;
                        string SQLDbRE = m_db_re;

                        // Try query to find real RE
                        try
                        {
                            // SQLConnectionString is formatted with server, database and timeout,
                            // here pointing at the RI database on the data-source server.
                            SqlConnection connectionTry = new SqlConnection(string.Format(SQLConnectionString, dtsxSourceLocation, m_db_ri, SQLConnectionTimeout));
                            connectionTry.Open();

                            SqlCommand myCommandTry = new SqlCommand(SQLGetRealRE, connectionTry);
                            SqlDataReader myReaderTry = myCommandTry.ExecuteReader();
                            if (myReaderTry.Read())
                            {
                                // Both columns must be non-null to be used. A row with either
                                // null, no row at all, or any exception leaves the defaults in
                                // place.
                                if (!(myReaderTry["RE_Server"] is System.DBNull) && !(myReaderTry["RE_Db"] is System.DBNull))
                                {
                                    SQLServerRE = (string)myReaderTry["RE_Server"];
                                    SQLDbRE = (string)myReaderTry["RE_Db"];
                                }

                            }
                            myReaderTry.Close();
                            connectionTry.Close();

                        }
                        catch (Exception)
                        {
                            // so can not find REPL DB, so use RE
                        }


                        package = app.LoadPackage("Export Benchmark.dtsx", null);
                        foreach (Microsoft.SqlServer.Dts.Runtime.ConnectionManager cm in package.Connections)
                        {
                            // Connections are matched by name: "RI" targets the RI database, "RE"
                            // the server and database settled above; other OLEDB connections in
                            // this package are left unchanged.
                            if (cm.CreationName == "OLEDB" && cm.Name == "RI")
                            {
                                cm.ConnectionString = string.Format("Data Source={0};Initial Catalog={1};Provider={2};Integrated Security=SSPI;Auto Translate=False;", dtsxSourceLocation, m_db_ri, SQLNCLI);
                            }
                            else if (cm.CreationName == "OLEDB" && cm.Name == "RE")
                            {
                                cm.ConnectionString = string.Format("Data Source={0};Initial Catalog={1};Provider={2};Integrated Security=SSPI;Auto Translate=False;", SQLServerRE, SQLDbRE, SQLNCLI);
                            }

                        }

                        // Unlike the other packages, this name uses a database name: m_db_ri for
                        // standalone without replication and m_db_re otherwise.
                        if (m_type_server == RITypeServer.RIStandAloneWithoutReplication)
                            package.Name = "Export Benchmark - " + m_db_ri + " - " + m_company;
                        else
                            package.Name = "Export Benchmark - " + m_db_re + " - " + m_company;

                        app.SaveToXml("Export Benchmark.dtsx", package, null);
                        app.SaveToSqlServer(package, null, m_server_ri, null, null);
                    }
                }

                package = app.LoadPackage("Urenregistratie.dtsx", null);
                foreach (Microsoft.SqlServer.Dts.Runtime.ConnectionManager cm in package.Connections)
                {
                    if (cm.CreationName == "OLEDB")
                    {
                        cm.ConnectionString = string.Format("Data Source={0};Initial Catalog={1};Provider={2};Integrated Security=SSPI;Auto Translate=False;", dtsxSourceLocation, m_db_ri, SQLNCLI);
                    }
                }

                // Tasks
                Microsoft.SqlServer.Dts.Runtime.Executable executable = package.Executables["Init Uren"];
                // The indexer throws when no executable is named "Init Uren", and the cast throws
                // when that executable is not a TaskHost.
                Microsoft.SqlServer.Dts.Runtime.TaskHost taskHost = (Microsoft.SqlServer.Dts.Runtime.TaskHost)executable;

                // The table name embeds the company, so m_company "X" gives [tmp$X$Timesheets].
                // The table is created only when object_id returns null, then truncated so each
                // run starts empty.
                String SqlStatementSource = string.Format("if object_id('tmp${0}$Timesheets') is null\r\n" +
                            "begin\r\n" +
                                "\tCREATE TABLE [tmp${0}$Timesheets](\r\n" +
                                "\t\t[Location] [varchar](50) NULL,\r\n"+
                                "\t\t[Salesperson Code] [varchar](50) NULL,\r\n"+
                                "\t\t[StartHour] [datetime] NULL,\r\n" +
                                "\t\t[Minutes] [bigint] NULL,\r\n" +
                                "\t\t[Type] [varchar](50) NULL,\r\n"+
                                "\t\t[Category] [varchar](50) NULL,\r\n"+
                                "\t\t[Salarycost] [decimal](28, 2) NULL\r\n" +
                                "\t)\r\n" +
                            "end\r\n\r\n" +
                            "truncate table [tmp${0}$Timesheets]", m_company);

                // Replaces the SQL text of the "Init Uren" task with the statement built above.
                taskHost.Properties["SqlStatementSource"].SetValue(taskHost, SqlStatementSource);
             


                // Foreach
                executable = package.Executables["Foreach File"];
                // "Pump Uren" lives inside the "Foreach File" loop, so it is looked up in the
                // loop's Executables rather than the package's.
                Microsoft.SqlServer.Dts.Runtime.ForEachLoop forEachLoop = (Microsoft.SqlServer.Dts.Runtime.ForEachLoop)executable;

                executable = forEachLoop.Executables["Pump Uren"];
                taskHost = (Microsoft.SqlServer.Dts.Runtime.TaskHost)executable;
                SqlStatementSource = string.Format("[dbo].[tmp${0}$Timesheets]", m_company);
                // The bulk-insert table is set twice, once through the task host property path and
                // once on the component metadata below, both to the same tmp table.
                taskHost.Properties["[SQL Server Destination].[BulkInsertTableName]"].SetValue(taskHost, SqlStatementSource);


                // A data flow task's InnerObject is its MainPipe; the as-cast yields null for any
                // other task, and the next line would then throw.
                Microsoft.SqlServer.Dts.Pipeline.Wrapper.MainPipe pipe = taskHost.InnerObject as Microsoft.SqlServer.Dts.Pipeline.Wrapper.MainPipe;
                Microsoft.SqlServer.Dts.Pipeline.Wrapper.IDTSComponentMetaData100 metaComponent = pipe.ComponentMetaDataCollection["SQL Server Destination"];
                SqlStatementSource = string.Format("[dbo].[tmp${0}$Timesheets]", m_company);
                metaComponent.CustomPropertyCollection["BulkInsertTableName"].Value = SqlStatementSource;


                // Update Tasks
                executable = package.Executables["Update Uren"];
                taskHost = (Microsoft.SqlServer.Dts.Runtime.TaskHost)executable;
                // The same UPDATE text is set here and on the OLE DB Command component below. Its
                // seven ? markers bind in order: Minutes, Salarycost, then the five key columns
                // Category, Location, Salesperson Code, StartHour and Type.
                SqlStatementSource = string.Format("UPDATE [dbo].[ana${0}$Timesheets] SET [Minutes] = ?,[Salarycost] = ? WHERE [Category] = ? AND [Location] = ? AND [Salesperson Code] = ? AND [StartHour] = ? AND [Type] = ?", m_company);
                taskHost.Properties["[OLE DB Command].[SqlCommand]"].SetValue(taskHost, SqlStatementSource);

                pipe = taskHost.InnerObject as Microsoft.SqlServer.Dts.Pipeline.Wrapper.MainPipe;
                // The source reads the tmp table filled by Pump Uren; the Slowly Changing
                // Dimension queries the ana table, and Insert Destination writes to that same ana
                // table.
                metaComponent = pipe.ComponentMetaDataCollection["OLE DB Source"];
                SqlStatementSource = string.Format("[dbo].[tmp${0}$Timesheets]", m_company);
                metaComponent.CustomPropertyCollection["OpenRowset"].Value = SqlStatementSource;

                metaComponent = pipe.ComponentMetaDataCollection["Slowly Changing Dimension"];
                SqlStatementSource = string.Format("SELECT [Category], [Location], [Minutes], [Salarycost], [Salesperson Code], [StartHour], [Type] FROM [dbo].[ana${0}$Timesheets]", m_company);
                metaComponent.CustomPropertyCollection["SqlCommand"].Value = SqlStatementSource;

                metaComponent = pipe.ComponentMetaDataCollection["Insert Destination"];
                SqlStatementSource = string.Format("[dbo].[ana${0}$Timesheets]", m_company);
                metaComponent.CustomPropertyCollection["OpenRowset"].Value = SqlStatementSource;

                metaComponent = pipe.ComponentMetaDataCollection["OLE DB Command"];
                SqlStatementSource = string.Format("UPDATE [dbo].[ana${0}$Timesheets] SET [Minutes] = ?,[Salarycost] = ? WHERE [Category] = ? AND [Location] = ? AND [Salesperson Code] = ? AND [StartHour] = ? AND [Type] = ?", m_company);
                metaComponent.CustomPropertyCollection["SqlCommand"].Value = SqlStatementSource;

                package.Variables["Location"].Value = location;

                package.Name = "Urenregistratie - " + m_olap_ri + " - " + m_company;
                app.SaveToXml("Urenregistratie.dtsx", package, null);
                app.SaveToSqlServer(package, null, m_server_ri, null, null);


                package = app.LoadPackage("Update Analysis.dtsx", null);
                foreach (Microsoft.SqlServer.Dts.Runtime.ConnectionManager cm in package.Connections)
                {
                    if (cm.CreationName == "OLEDB")
                    {
                        cm.ConnectionString = string.Format("Data Source={0};Initial Catalog={1};Provider={2};Integrated Security=SSPI;Auto Translate=False;", dtsxSourceLocation, m_db_ri, SQLNCLI);
                    }

                    // MSOLAP100 connections target the Analysis Services database m_olap_ri on
                    // m_server_ri, not the data-source server used by OLEDB.
                    if (cm.CreationName == "MSOLAP100")
                    {
                        cm.ConnectionString = string.Format("Data Source={0};Initial Catalog={1};Provider={2};Impersonation Level=Impersonate;", m_server_ri, m_olap_ri, MSOLAP);
                    }
                }


                // Tasks
                string SQLSecurity = "Pkt Privacy";
                // A server name containing "HTTP" in any letter case gets Protection Level
                // "Connect"; all others get "Pkt Privacy".
                if (m_server_ri.ToUpper().Contains("HTTP"))
                    SQLSecurity = "Connect";

                // Connection MSOLAP100 to set db
                string SQLMSOLAP100 = "Provider={3};Cache Authentication=False;Persist Security Info=True;User ID='';Initial Catalog={0};Data Source={1};Impersonation Level=Impersonate;Location=;Mode=ReadWrite;Protection Level={2};Auto Synch Period=20000;Default Isolation Mode=0;Default MDX Visual Mode=0;MDX Compatibility=0;MDX Unique Name Style=0;Non Empty Threshold=0;SQLQueryMode=Calculated;Safety Options=2;Secured Cell Value=0;SQL Compatibility=0;Compression Level=0;Real Time Olap=False;Packet Size=4096";
                // Placeholders are {0} catalog m_olap_ri, {1} server m_server_ri, {2} protection
                // level and {3} provider MSOLAP.
                string SystemAnalysisConnectionString = string.Format(SQLMSOLAP100, m_olap_ri, m_server_ri, SQLSecurity, MSOLAP);

                // Kept in the shared server field so the catch block can disconnect it if a later
                // step throws.
                server = new Microsoft.AnalysisServices.Server();
                server.Connect(SystemAnalysisConnectionString);
                Microsoft.AnalysisServices.Database db = server.Databases[m_olap_ri];

                // Uses the same version suffix rule as the copy step, so the Executable paths
                // point at files already copied into the ana folder.
                fileSource      = "ripartitions";
                fileLocation    = fileSource + ".exe";

                if (SqlPathVersion == "110") // 2012
                    fileLocation = fileSource + "2012.exe";
                else if (SqlPathVersion == "120") // 2014
                    fileLocation = fileSource + "2014.exe";

                executable = package.Executables["Processing Partitions Task"];
                taskHost = (Microsoft.SqlServer.Dts.Runtime.TaskHost)executable;
                taskHost.Properties["Executable"].SetValue(taskHost, path + "\\" + fileLocation);
                // ripartitions receives "generate" plus the quoted server and cube database, for
                // example: generate "srv" "cube".
                taskHost.Properties["Arguments"].SetValue(taskHost, string.Format("generate \"{0}\" \"{1}\"", m_server_ri, m_olap_ri));

                fileSource = "Buildsnapshot";
                fileLocation = fileSource + ".exe";

                if (SqlPathVersion == "110") // 2012
                    fileLocation = fileSource + "2012.exe";
                else if (SqlPathVersion == "120") // 2014
                    fileLocation = fileSource + "2014.exe";

                executable = package.Executables["Buildsnapshot"];
                taskHost = (Microsoft.SqlServer.Dts.Runtime.TaskHost)executable;
                taskHost.Properties["Executable"].SetValue(taskHost, path + "\\" + fileLocation);
                // Buildsnapshot and riratio both receive the quoted data-source server, RI
                // database and company.
                taskHost.Properties["Arguments"].SetValue(taskHost, string.Format("\"{0}\" \"{1}\" \"{2}\"", dtsxSourceLocation, m_db_ri, m_company) );

                fileSource = "riratio";
                fileLocation = fileSource + ".exe";

                if (SqlPathVersion == "110") // 2012
                    fileLocation = fileSource + "2012.exe";
                else if (SqlPathVersion == "120") // 2014
                    fileLocation = fileSource + "2014.exe";

                executable = package.Executables["riratio"];
                taskHost = (Microsoft.SqlServer.Dts.Runtime.TaskHost)executable;
                taskHost.Properties["Executable"].SetValue(taskHost, path + "\\" + fileLocation);
                taskHost.Properties["Arguments"].SetValue(taskHost, string.Format("\"{0}\" \"{1}\" \"{2}\"", dtsxSourceLocation, m_db_ri, m_company) );

                // Called again so machineName reflects m_server_ri before it becomes the /server
                // argument of DTExec.
                GetInstanceAndMachineName(m_server_ri);

                string value;

                executable = package.Executables["Prijslinies"];
                taskHost = (Microsoft.SqlServer.Dts.Runtime.TaskHost)executable;

                // m_architecture 0 selects Program Files and any other value Program Files (x86);
                // for example "120" gives C:\Program Files\Microsoft SQL
                // Server\120\DTS\Binn\DTExec.exe.
                if (m_architecture == 0)
                    value = string.Format("C:\\Program Files\\Microsoft SQL Server\\{0}\\DTS\\Binn\\DTExec.exe", SqlPathVersion);
                else
                    value = string.Format("C:\\Program Files (x86)\\Microsoft SQL Server\\{0}\\DTS\\Binn\\DTExec.exe", SqlPathVersion);

                taskHost.Properties["Executable"].SetValue(taskHost, value);
                // /server names the machine and /dt the package path in MSDB; the name must match
                // the one saved for Prijslinies. Post Processing and Urenregistratie reuse this
                // executable with their own names.
                taskHost.Properties["Arguments"].SetValue(taskHost, string.Format("/server {0} /dt \"\\MSDB\\Prijslinies - {1} - {2}\"", machineName, m_olap_ri, m_company));

                executable = package.Executables["Post Processing"];
                taskHost = (Microsoft.SqlServer.Dts.Runtime.TaskHost)executable;
                taskHost.Properties["Executable"].SetValue(taskHost, value);
                taskHost.Properties["Arguments"].SetValue(taskHost, string.Format("/server {0} /dt \"\\MSDB\\PostProcessing - {1} - {2}\"", machineName, m_olap_ri, m_company));
                


                executable = package.Executables["Urenregistratie"];
                taskHost = (Microsoft.SqlServer.Dts.Runtime.TaskHost)executable;
                taskHost.Properties["Executable"].SetValue(taskHost, value);
                taskHost.Properties["Arguments"].SetValue(taskHost, string.Format("/server {0} /dt \"\\MSDB\\Urenregistratie - {1} - {2}\"", machineName, m_olap_ri, m_company));

                // Disconnects before the final save and clears the field, so the catch block finds
                // nothing to close.
                server.Disconnect();
                server = null;

                package.Name = "Update Analysis - " + m_olap_ri + " - " + m_company;
                app.SaveToXml("Update Analysis.dtsx", package, null);
                app.SaveToSqlServer(package, null, m_server_ri, null, null);
            }
            catch (Exception ex)
            {
                // Only a connection still reported open is disconnected; the true argument asks
                // for the state to be checked against the server.
                if ((server != null) && (server.GetConnectionState(true) == System.Data.ConnectionState.Open))
                {
                    server.Disconnect();
                    server = null;
                }
                throw ex;
            }
        }

        /// <summary>
        /// Index 0 is RI, index 2 is OLAP and any other index is treated as RE. The label text and
        /// the data, log and backup fields are reset first, so each branch only changes what
        /// differs.
        /// </summary>
        private void comboBoxDedicated_SelectedIndexChanged(object sender, EventArgs e)
        {
            labelReplicationLocationStatic.Text = "SQL Replication Location";

            textBoxDataLocation.Enabled = true;
            textBoxLogLocation.Enabled = true;
            textBoxBackupLocation.Enabled = true;
            labelDataLocation.Enabled = true;
            labelLogLocation.Enabled = true;
            labelBackLocation.Enabled = true;

            // RI enables the replication location, the RE server picker and both initialisation
            // checkboxes on formReplication.
            if (comboBoxDedicated.SelectedIndex == 0) // RI
            {
                textBoxReplicationLocation.Enabled = true;
                comboBoxServerRE.Enabled = true;
                labelServerREStatic.Enabled = true;
                labelReplicationLocationStatic.Enabled = true;
                formReplication.checkBoxInitRepl.Enabled = true;
                formReplication.checkBoxInitSubscription.Enabled = true;
                labelReplSetup.Enabled = true;
                buttonReplSetup.Enabled = true;
            }
            else if (comboBoxDedicated.SelectedIndex == 2) // OLAP
            {
                // OLAP reuses the replication-location field under the label "SQL Olap Location"
                // and disables replication setup and the data, log and backup paths. The
                // formReplication checkboxes are not touched here, so they keep their previous
                // state.
                textBoxReplicationLocation.Enabled = true;
                comboBoxServerRE.Enabled = true;
                labelServerREStatic.Enabled = true;
                labelReplicationLocationStatic.Enabled = true;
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
            else // RE For RE
            {
                // RE copies the RI server text into the RE picker and disables the replication
                // fields, while replication setup stays available.
                textBoxReplicationLocation.Enabled = false;
                comboBoxServerRE.Enabled = false;
                comboBoxServerRE.Text = comboBoxServerRI.Text;
                labelServerREStatic.Enabled = false;
                labelReplicationLocationStatic.Enabled = false;
                formReplication.checkBoxInitRepl.Enabled=false;
                formReplication.checkBoxInitSubscription.Enabled=false;
                labelReplSetup.Enabled = true;
                buttonReplSetup.Enabled = true;
            }
        }

        private void comboBoxServerRI_SelectedIndexChanged(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Refills the Analysis Services database list each time the dropdown opens, connecting to
        /// the server typed in comboBoxServerRI with an empty Initial Catalog.
        /// </summary>
        private void comboBoxAnalysisRI_DropDown(object sender, EventArgs e)
        {
            string Security;
            Security = "Pkt Privacy";

            string dtsxSourceLocation = comboBoxServerRI.Text;
            if (dtsxSourceLocation.ToUpper().Contains("HTTP"))
                Security = "Connect";

            // Connection MSOLAP100 to set db
            string SQLMSOLAP100 = "Provider={2};Cache Authentication=False;Persist Security Info=True;User ID='';Initial Catalog=;Data Source={0};Impersonation Level=Impersonate;Location=;Mode=ReadWrite;Protection Level={1};Auto Synch Period=20000;Default Isolation Mode=0;Default MDX Visual Mode=0;MDX Compatibility=0;MDX Unique Name Style=0;Non Empty Threshold=0;SQLQueryMode=Calculated;Safety Options=2;Secured Cell Value=0;SQL Compatibility=0;Compression Level=0;Real Time Olap=False;Packet Size=4096";
            // Placeholders are {0} server, {1} protection level and {2} provider.
            string SystemAnalysisConnectionString = string.Format(SQLMSOLAP100, dtsxSourceLocation, Security, MSOLAP);

            server = new Microsoft.AnalysisServices.Server();
            server.Connect(SystemAnalysisConnectionString);
            // Cleared only after the connection succeeds, so a failed Connect throws out of the
            // handler and leaves the old list unchanged; clearing also stops repeated drop-downs
            // from duplicating names.
            comboBoxAnalysisRI.Items.Clear();
            foreach (Microsoft.AnalysisServices.Database db in server.Databases)
            {
                comboBoxAnalysisRI.Items.Add(db.Name);
            }
            server.Disconnect();
        }

        private void label3_Click(object sender, EventArgs e)
        {

        }

        private void comboBoxAnalysisRI_SelectedIndexChanged(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Reads TotalVisibleMemorySize from Win32_OperatingSystem, in kilobytes as WMI reports it.
        /// It returns 0 when the query yields no object, and the last object wins if there are
        /// several.
        /// </summary>
        private ulong GetSystemMemory()
        {
            ulong tot_size = 0;
            var mc = new ManagementObjectSearcher(new ObjectQuery("SELECT * FROM Win32_OperatingSystem "));
            foreach (var ob in mc.Get())
            {
                // The unboxing cast to ulong works because WMI returns this property as a UInt64.
                tot_size = (ulong)ob["TotalVisibleMemorySize"];
            }
            return (tot_size);
        }

        /// <summary>
        /// Does nothing when checkBoxMemory is checked; otherwise it sets max server memory on
        /// m_server_ri from textBoxMemory. Show advanced options must be switched on and
        /// reconfigured first, and the second RECONFIGURE applies the new cap.
        /// </summary>
        private void SetSqlMemory()
        {
            if (checkBoxMemory.Checked == true)
            {
                return;
            }

            string server = m_server_ri;

            // An empty Initial Catalog leaves the login on its default database.
            string connectionString = "Provider=" + SQLNCLI + ";Data Source=" + server + ";Integrated Security=SSPI;Initial Catalog=";

            // Connect to Sql Server
            System.Data.OleDb.OleDbConnection cn = new System.Data.OleDb.OleDbConnection(connectionString);
            cn.Open();

            // Run Sql Query to show option
            string SQLQ = "sp_configure 'show advanced options', 1";
            System.Data.OleDb.OleDbCommand cmd = new System.Data.OleDb.OleDbCommand(SQLQ, cn);
            cmd.ExecuteNonQuery();

            // Run Sql Query to Reconfigure
            SQLQ = "RECONFIGURE";
            cmd = new System.Data.OleDb.OleDbCommand(SQLQ, cn);
            cmd.ExecuteNonQuery();

            // Run Sql Query to set memory
            SQLQ = "sp_configure 'max server memory', ?";
            cmd = new System.Data.OleDb.OleDbCommand(SQLQ, cn);
            // OLE DB binds parameters by position, so the text is bound to the single ? and the
            // "?" name plays no part.
            cmd.Parameters.AddWithValue("?", textBoxMemory.Text);
            cmd.ExecuteNonQuery();

            // Run Sql Query to Reconfigure
            SQLQ = "RECONFIGURE";
            cmd = new System.Data.OleDb.OleDbCommand(SQLQ, cn);
            cmd.ExecuteNonQuery();

            cn.Close();
        }

        /// <summary>
        /// Opens inbound firewall rules on the RE machine for SQL Browser, SSAS, the SQL engine,
        /// SSRS on port 80 and SSIS, then runs SQLSysAdmin on m_server_re. Each rule is deleted by
        /// name before it is added, so repeated runs replace rules rather than pile them up.
        /// </summary>
        private void SetupSqlServerRE()
        {
            System.Data.SqlClient.SqlConnection connection = null;
            try
            {
                string SSASPath = "";
                string SQLPath = "";
                string SSISPath = "";

                //Get the MachineName
                GetInstanceAndMachineName(m_server_re);

                System.Management.ObjectGetOptions propertyOptions = new System.Management.ObjectGetOptions();
                // The WMI scope is the remote machine's root\cimv2 namespace, which must be
                // reachable for Connect to succeed.
                string ManagementScopePath = string.Format(@"\\{0}\root\cimv2", machineName);
                var scope = new ManagementScope(ManagementScopePath);
                scope.Connect();

                // https://msdn.microsoft.com/en-us/library/ms187467(v=sql.130).aspx
                string ManagementPath = string.Format("Win32_Service.Name='{0}'", SQLOlapServiceName);
                using (ManagementObject SQLOlapService = new ManagementObject(scope, new ManagementPath(ManagementPath), propertyOptions))
                {
                    // PathName is the service's command line; GetStringFromQuotes reduces it to
                    // the value used as the program in the SSAS firewall rule.
                    SSASPath = GetStringFromQuotes((string)SQLOlapService["PathName"]);
                }

                ManagementPath = string.Format("Win32_Service.Name='{0}'", SQLMSServiceName);
                using (ManagementObject SQLService = new ManagementObject(scope, new ManagementPath(ManagementPath), propertyOptions))
                {
                    SQLPath = GetStringFromQuotes((string)SQLService["PathName"]);
                }

                ManagementPath = string.Format("Win32_Service.Name='{0}'", SQLMSServiceName);
                using (ManagementObject SqlBrowserService = new ManagementObject(scope, new ManagementPath(ManagementPath), propertyOptions))
                {
                    SQLPath = GetStringFromQuotes((string)SqlBrowserService["PathName"]);
                }

                // Built from SqlPathVersion, so "120" gives %ProgramFiles%\Microsoft SQL
                // Server\120\DTS\Binn\MsDtsSrvr.exe; the variable is left unexpanded in the
                // string.
                SSISPath = string.Format("%ProgramFiles%\\Microsoft SQL Server\\{0}\\DTS\\Binn\\MsDtsSrvr.exe", SqlPathVersion);

                // Prepare firewall settings
                string netsh_service_body = "-r " + "\"" + machineName + "\"" + " advfirewall firewall del rule name=\"{0}\"";
                string netsh_service_add_program_body = "-r " + "\"" + machineName + "\"" + " advfirewall firewall add rule name=\"{0}\" dir=in action=allow program=\"{1}\" enable=yes";
                string netsh_service_add_port_body = "-r " + "\"" + machineName + "\"" + " advfirewall firewall add rule name=\"{0}\" dir=in action=allow protocol=tcp localport={1} enable=yes";

                string netsh_service = "";
                netsh_service = string.Format(netsh_service_body, "SQLBrowser");
                Run("netsh", netsh_service, true, null);

                // m_architecture 0 uses the plain %ProgramFiles% path for sqlbrowser.exe, any
                // other value the (x86) form.
                if (m_architecture == 0)
                    netsh_service = string.Format(netsh_service_add_program_body, "SQLBrowser", "%ProgramFiles%\\Microsoft SQL Server\\90\\Shared\\sqlbrowser.exe");
                else
                    netsh_service = string.Format(netsh_service_add_program_body, "SQLBrowser", "%ProgramFiles% (x86)\\Microsoft SQL Server\\90\\Shared\\sqlbrowser.exe");

                Run("netsh", netsh_service, true, null);

                netsh_service = string.Format(netsh_service_body, "SSAS");
                Run("netsh", netsh_service, true, null);

                netsh_service = string.Format(netsh_service_add_program_body, "SSAS", SSASPath);
                Run("netsh", netsh_service, true, null);

                netsh_service = string.Format(netsh_service_body, "SSMS");
                Run("netsh", netsh_service, true, null);

                netsh_service = string.Format(netsh_service_add_program_body, "SSMS", SQLPath);
                Run("netsh", netsh_service, true, null);

                netsh_service = string.Format(netsh_service_body, "SSRS");
                Run("netsh", netsh_service, true, null);

                // SSRS gets a TCP port rule for port 80 instead of a program rule.
                netsh_service = string.Format(netsh_service_add_port_body, "SSRS", 80);
                Run("netsh", netsh_service, true, null);
                //https://msdn.microsoft.com/en-us/library/ms159621.aspx
                //https://msdn.microsoft.com/en-us/library/ms159097.aspx

                netsh_service = string.Format(netsh_service_body, "SSIS");
                Run("netsh", netsh_service, true, null);

                netsh_service = string.Format(netsh_service_add_program_body, "SSIS", SSISPath);
                Run("netsh", netsh_service, true, null);

                connection = new System.Data.SqlClient.SqlConnection(string.Format(SQLConnectionString, m_server_re, "", SQLConnectionTimeout));
                // Opened with an empty database name; RunQuerySilent then runs SQLSysAdmin on this
                // connection before it is closed.
                connection.Open();

                //Setup of sql access files
                RunQuerySilent(connection, SQLSysAdmin, false);

                connection.Close();
            }
            catch (Exception ex)
            {
                // Closes the connection only if it is still open, then rethrows so the caller sees
                // the failure.
                if (connection != null)
                {
                    if (connection.State == System.Data.ConnectionState.Open)
                        connection.Close();
                }

                throw ex;
            }
        }
    }
        }
