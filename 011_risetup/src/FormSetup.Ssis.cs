/*
 * Prepares a server for the Integration Services packages and handles some setup-form events.
 * SetupSSIS creates folders and shares under the system drive and copies helper executables and a
 * spreadsheet there. It then loads each .dtsx file and rewrites its connection strings, task
 * properties and name for the chosen server, database and company. Each package is saved back to
 * its file and to SQL Server. Other methods fill the Analysis Services database list, read
 * physical memory through WMI, set SQL Server's max memory, and open firewall rules and run a
 * sysadmin script on the RE server. They share form fields such as m_server_ri, m_company,
 * SqlPathVersion, machineName and the Analysis Services server field.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using System.Data.SqlClient;
using System.IO;
using System.Data.OleDb;
using Microsoft.AnalysisServices;
using System.Runtime.Serialization.Formatters.Binary;
using System.Management;
using System.Globalization;
using System.Xml.Serialization;
using Microsoft.AnalysisServices.AdomdClient;
using Microsoft.SqlServer.Dts.Runtime;
using Microsoft.SqlServer.Dts.Pipeline.Wrapper;

namespace risetup
{
    public partial class FormSetup : Form
    {
        /// <summary>
        /// Runs the whole package setup in one try block, so any missing file, package, task name
        /// or failed connection stops the rest and is rethrown to the caller. Paths such as
        /// "Prijslinies.dtsx" and "prijsklasse.xls" are relative, so they resolve against the
        /// process working directory.
        /// </summary>
        private void SetupSSIS()
        {
            // Invoke runs OnSetSelectedTreeNode on the form's UI thread with the step caption.
            // Setup continues only when that handler returns true.
            if ((bool)Invoke(new SetSelectedTreeNode(OnSetSelectedTreeNode), new object[] { "Instellen Integration Services RI" }))
            {
                // ---------------------------------------------
                // Setup SQL Server Integration Services package
                // ---------------------------------------------
                try
                {
                    string accessengine = "SSIS\\AccessDatabaseEngine.exe";
                    Boolean usingace = false;
                    // When the installer is present it is run and usingace is set. usingace later
                    // switches the Excel connection from the Jet provider to the ACE provider.
                    if (File.Exists(accessengine)) // If it uses excel 2010 then this provider is needed
                    {
                        Run(accessengine, "/passive /norestart", false);
                        usingace = true;
                    }

                    // Setup SSIS request

                    string ssisserver;
                    // Only the stand-alone-without-replication type reads its packages' data from
                    // the RE server. Every other type uses the RI server. Either way, packages are
                    // still saved to m_server_ri.
                    if (m_type_server == RITypeServer.RIStandAloneWithoutReplication)
                    {
                        ssisserver = m_server_re;
                    }
                    else
                    {
                        ssisserver = m_server_ri;
                    }

                    // Per the comment in SetupSqlServerRE, this finds the instance and machine
                    // name of the given server. machineName is used later in the dtexec job
                    // arguments.
                    GetInstanceAndMachineName(m_server_ri);

                    // Make directory and share and copy files
                    string targetpath;
                    // With SystemDrive "C:" this gives "C:\ana". That folder receives the
                    // spreadsheet and executables and is shared as "Prijslinies".
                    targetpath = string.Format("{0}\\ana", Environment.GetEnvironmentVariable("SystemDrive"));
                    if (Directory.Exists(targetpath) == false)
                    {
                        Directory.CreateDirectory(targetpath);
                    }
                    // CreateShare is called on every run. Whether an existing share is kept or
                    // replaced is up to that method.
                    CreateShare(targetpath, "Prijslinies");

                    // Create directory for client count
                    string clientcountpath;
                    clientcountpath = string.Format("{0}\\ana\\klantenteller", Environment.GetEnvironmentVariable("SystemDrive"));
                    if (Directory.Exists(clientcountpath) == false)
                    {
                        Directory.CreateDirectory(clientcountpath);
                    }
                    CreateShare(clientcountpath, "Klantenteller");


                    // Copy common files
                    string source = "prijsklasse.xls";
                    string target = targetpath + "\\prijsklasse.xls";
                    // Overwrite is true, so a rerun replaces earlier copies. If the source file is
                    // missing, File.Copy throws and the rest of the setup is skipped.
                    File.Copy(source, target, true);



                    // Add buildsnapshot executables for all 3 sql versions
                    string programname = "Buildsnapshot";
                    string exename = programname + ".exe";

                    // Picks one of three file names from SqlPathVersion. "110" gives
                    // Buildsnapshot2012.exe, "120" gives Buildsnapshot2014.exe, and any other
                    // value, such as "100", keeps Buildsnapshot.exe. The same choice is made again
                    // further down, when the Update Analysis tasks are pointed at these copies, so
                    // the two must stay in step.
                    if (SqlPathVersion == "110") exename = programname + "2012.exe";
                    if (SqlPathVersion == "120") exename = programname + "2014.exe";

                    source = exename;
                    target = targetpath + "\\" + exename;
                    File.Copy(source, target, true);


                    // Add riratio executables for all 3 sql versions
                    programname = "riratio";
                    exename = programname + ".exe";

                    // Same version rule as above. For example, "110" copies riratio2012.exe into
                    // the ana folder.
                    if (SqlPathVersion == "110") exename = programname + "2012.exe";
                    if (SqlPathVersion == "120") exename = programname + "2014.exe";

                    source = exename;
                    target = targetpath + "\\" + exename;
                    File.Copy(source, target, true);

                    // Add ripartitions executables for all 3 sql versions
                    programname = "ripartitions";
                    exename = programname + ".exe";

                    // Same version rule. The chosen ripartitions file is later set as the
                    // executable of the "Processing Partitions Task".
                    if (SqlPathVersion == "110") exename = programname + "2012.exe";
                    if (SqlPathVersion == "120") exename = programname + "2014.exe";

                    source = exename;
                    target = targetpath + "\\" + exename;
                    File.Copy(source, target, true);

                    // Add MRG UI, process uses it
                    source = "MRG.Controls.UI.dll";
                    target = targetpath + "\\" + source;
                    // The DLL goes next to the executables in the ana folder, because the copied
                    // programs load it from there.
                    File.Copy(source, target, true);


                    // Create directory for hours
                    string hourpath;
                    // Creates the hours folder and its archived subfolder. Its path is later
                    // stored in the Urenregistratie package variable "Location". CreateDirectory
                    // also builds any missing parent folders.
                    hourpath = string.Format("{0}\\ana\\uren", Environment.GetEnvironmentVariable("SystemDrive"));
                    if (Directory.Exists(hourpath) == false)
                    {
                        Directory.CreateDirectory(hourpath);
                    }

                    // Create subdirectory for hours
                    string hourpatharchived;
                    hourpatharchived = string.Format("{0}\\ana\\uren\\archived", Environment.GetEnvironmentVariable("SystemDrive"));
                    if (Directory.Exists(hourpatharchived) == false)
                    {
                        Directory.CreateDirectory(hourpatharchived);
                    }

                    // Setup ssis
                    Microsoft.SqlServer.Dts.Runtime.Application application = new Microsoft.SqlServer.Dts.Runtime.Application();
                    Package p;

                    // Setup prijslinie
                    p = application.LoadPackage("Prijslinies.dtsx", null);
                    // Connection managers are matched by type (CreationName), not by name. So
                    // every Excel connection gets the spreadsheet and every OLE DB connection gets
                    // the RI database.
                    foreach (ConnectionManager i in p.Connections)
                    {
                        if (i.CreationName == "EXCEL")
                        {
                            string excelsource = "Microsoft.Jet.OLEDB.4.0";
                            if (usingace == true) excelsource = "Microsoft.ACE.OLEDB.12.0";
                            // Argument {1} is the provider and {0} is the path. With ACE and drive
                            // C: this yields Provider=Microsoft.ACE.OLEDB.12.0;Data
                            // Source=C:\ana\prijsklasse.xls. HDR=YES makes the provider treat the
                            // first sheet row as column names.
                            i.ConnectionString = string.Format("Provider={1};Data Source={0};Extended Properties=\"EXCEL 8.0;HDR=YES\";", targetpath + "\\prijsklasse.xls", excelsource);
                        }
                        if (i.CreationName == "OLEDB")
                        {
                            // Uses integrated security against ssisserver and m_db_ri, with the
                            // provider name taken from SQLNCLI. No user name or password is stored
                            // in the package.
                            i.ConnectionString = string.Format("Data Source={0};Initial Catalog={1};Provider={2};Integrated Security=SSPI;Auto Translate=False;", ssisserver, m_db_ri, SQLNCLI);
                        }
                    }
                    // This name must match the "\MSDB\Prijslinies - {olap} - {company}" path built
                    // for the Update Analysis job step. If it doesn't, dtexec cannot find the
                    // stored package.
                    p.Name = "Prijslinies - " + m_olap_ri + " - " + m_company;
                    // Writes the edited package over the source .dtsx file. A later run therefore
                    // loads the already rewritten version, and its connections are simply replaced
                    // again.
                    application.SaveToXml("Prijslinies.dtsx", p, null);
                    // Stores the package on m_server_ri with null user and password, which relies
                    // on the installer's Windows login.
                    application.SaveToSqlServer(p, null, m_server_ri, null, null); // no password if we use integrated security

                    // Setup postprocessing
                    p = application.LoadPackage("PostProcessing.dtsx", null);
                    foreach (ConnectionManager i in p.Connections)
                    {
                        if (i.CreationName == "OLEDB")
                        {
                            i.ConnectionString = string.Format("Data Source={0};Initial Catalog={1};Provider={2};Integrated Security=SSPI;Auto Translate=False;", ssisserver, m_db_ri, SQLNCLI);
                        }
                    }
                    p.Name = "PostProcessing - " + m_olap_ri + " - " + m_company;
                    application.SaveToXml("PostProcessing.dtsx", p, null);
                    application.SaveToSqlServer(p, null, m_server_ri, null, null); // no password if we use integrated security

                    // Setup benchmark
                    if (File.Exists("Export Benchmark.dtsx") == true)
                    {
                        // Starts from the configured RE server and database. These are replaced
                        // only when the lookup query returns a first row in which both RE_Server
                        // and RE_Db are non-null.
                        string re_server = m_server_re;
                        string re_db = m_db_re;
                        try
                        {
                            // Any failure here, whether opening, querying or casting, falls into
                            // the empty catch, so the configured RE values are used instead.
                            SqlConnection conn = new SqlConnection(string.Format(SQLConnectionString, ssisserver, m_db_ri, SQLConnectionTimeout));
                            conn.Open();
                            SqlCommand cmd = new SqlCommand(SQLGetRealRE, conn);
                            SqlDataReader rdr = cmd.ExecuteReader();
                            if (rdr.Read())
                            {
                                if (!(rdr["RE_Server"] is System.DBNull) && !(rdr["RE_Db"] is System.DBNull))
                                {
                                    re_server = (string)rdr["RE_Server"];
                                    re_db = (string)rdr["RE_Db"];
                                }
                            }
                            rdr.Close();
                            conn.Close();
                        }
                        catch (Exception)
                        {
                        }
                        p = application.LoadPackage("Export Benchmark.dtsx", null);
                        foreach (ConnectionManager i in p.Connections)
                        {
                            // Matches by both type and connection name. "RI" points at the RI
                            // database and "RE" at the RE server and database found above. Other
                            // OLE DB connections are left untouched.
                            if (i.CreationName == "OLEDB" && i.Name == "RI")
                            {
                                i.ConnectionString = string.Format("Data Source={0};Initial Catalog={1};Provider={2};Integrated Security=SSPI;Auto Translate=False;", ssisserver, m_db_ri, SQLNCLI);
                            }
                            if (i.CreationName == "OLEDB" && i.Name == "RE")
                            {
                                i.ConnectionString = string.Format("Data Source={0};Initial Catalog={1};Provider={2};Integrated Security=SSPI;Auto Translate=False;", re_server, re_db, SQLNCLI);
                            }
                        }
                        // Server type zero names the package after m_db_ri and every other type
                        // after m_db_re. This package is named after a database, not the Analysis
                        // Services catalog used elsewhere.
                        if (m_type_server == 0)
                        {
                            p.Name = "Export Benchmark - " + m_db_ri + " - " + m_company;
                        }
                        else
                        {
                            p.Name = "Export Benchmark - " + m_db_re + " - " + m_company;
                        }
                        application.SaveToXml("Export Benchmark.dtsx", p, null);
                        application.SaveToSqlServer(p, null, m_server_ri, null, null); // no password if we use integrated security
                    }

                    // Setup updating hours
                    p = application.LoadPackage("Urenregistratie.dtsx", null);
                    foreach (ConnectionManager i in p.Connections)
                    {
                        if (i.CreationName == "OLEDB")
                        {
                            i.ConnectionString = string.Format("Data Source={0};Initial Catalog={1};Provider={2};Integrated Security=SSPI;Auto Translate=False;", ssisserver, m_db_ri, SQLNCLI);
                        }
                    }

                    Executable exec;
                    TaskHost taskhost;
                    string sqlstatement;

                    // Tasks are looked up by their names in the package. If a name is renamed in
                    // the .dtsx, the indexer throws and setup stops.
                    exec = p.Executables["Init Uren"];
                    taskhost = (TaskHost)exec; // Cast to a taskhost object
                    // For company "Demo" this creates [tmp$Demo$Timesheets] if it does not exist
                    // and then empties it. Each run of the package therefore loads into a fresh
                    // staging table.
                    sqlstatement = string.Format(@"if object_id('tmp${0}$Timesheets') is null
begin
	CREATE TABLE [tmp${0}$Timesheets](
		[Location] [varchar](50) NULL,
		[Salesperson Code] [varchar](50) NULL,
		[StartHour] [datetime] NULL,
		[Minutes] [bigint] NULL,
		[Type] [varchar](50) NULL,
		[Category] [varchar](50) NULL,
		[Salarycost] [decimal](28, 2) NULL
	)
end

truncate table [tmp${0}$Timesheets]", m_company);
                    // SqlStatementSource is the statement the "Init Uren" SQL task runs.
                    taskhost.Properties["SqlStatementSource"].SetValue(taskhost, sqlstatement);

                    exec = p.Executables["Foreach File"];
                    ForEachLoop foreachloop;
                    // "Pump Uren" sits inside the "Foreach File" loop, so it must be fetched from
                    // the loop's Executables rather than the package's.
                    foreachloop = (ForEachLoop)exec;

                    exec = foreachloop.Executables["Pump Uren"];
                    taskhost = (TaskHost)exec; // Cast to a taskhost object
                    sqlstatement = string.Format(@"[dbo].[tmp${0}$Timesheets]", m_company);
                    // The destination table is set twice: once through the task host's property
                    // path and once on the pipeline component's custom property. Both get the same
                    // per-company staging table.
                    taskhost.Properties["[SQL Server Destination].[BulkInsertTableName]"].SetValue(taskhost, sqlstatement);

                    // For a data flow task the host's InnerObject is the MainPipe. Components are
                    // then looked up by their names in the flow.
                    MainPipe thePipeline = (MainPipe)taskhost.InnerObject;
                    IDTSComponentMetaData100 theComponent;
                    theComponent = thePipeline.ComponentMetaDataCollection["SQL Server Destination"];
                    sqlstatement = string.Format(@"[dbo].[tmp${0}$Timesheets]", m_company);
                    theComponent.CustomPropertyCollection["BulkInsertTableName"].Value = sqlstatement;


                    exec = p.Executables["Update Uren"];
                    taskhost = (TaskHost)exec; // Cast to a taskhost object
                    // The seven ? markers are positional. Their order (Minutes, Salarycost,
                    // Category, Location, Salesperson Code, StartHour, Type) has to match the
                    // parameter mapping stored in the package.
                    sqlstatement = string.Format(@"UPDATE [dbo].[ana${0}$Timesheets] SET [Minutes] = ?,[Salarycost] = ? WHERE [Category] = ? AND [Location] = ? AND [Salesperson Code] = ? AND [StartHour] = ? AND [Type] = ?", m_company);
                    taskhost.Properties["[OLE DB Command].[SqlCommand]"].SetValue(taskhost, sqlstatement);

                    thePipeline = (MainPipe)taskhost.InnerObject;
                    sqlstatement = string.Format(@"[dbo].[tmp${0}$Timesheets]", m_company);
                    // Inside "Update Uren", the source reads the staging table and the
                    // slowly-changing-dimension lookup queries the ana$company$Timesheets table.
                    // New rows go to "Insert Destination", and rows that match but differ go to
                    // the "OLE DB Command" update. All four components are renamed per company
                    // here.
                    theComponent = thePipeline.ComponentMetaDataCollection["OLE DB Source"];
                    theComponent.CustomPropertyCollection["OpenRowset"].Value = sqlstatement;
                    theComponent = thePipeline.ComponentMetaDataCollection["Slowly Changing Dimension"];
                    sqlstatement = string.Format(@"SELECT [Category], [Location], [Minutes], [Salarycost], [Salesperson Code], [StartHour], [Type] FROM [dbo].[ana${0}$Timesheets]", m_company);
                    theComponent.CustomPropertyCollection["SqlCommand"].Value = sqlstatement;
                    theComponent = thePipeline.ComponentMetaDataCollection["Insert Destination"];
                    sqlstatement = string.Format(@"[dbo].[ana${0}$Timesheets]", m_company);
                    theComponent.CustomPropertyCollection["OpenRowset"].Value = sqlstatement;
                    theComponent = thePipeline.ComponentMetaDataCollection["OLE DB Command"];
                    sqlstatement = string.Format(@"UPDATE [dbo].[ana${0}$Timesheets] SET [Minutes] = ?,[Salarycost] = ? WHERE [Category] = ? AND [Location] = ? AND [Salesperson Code] = ? AND [StartHour] = ? AND [Type] = ?", m_company);
                    theComponent.CustomPropertyCollection["SqlCommand"].Value = sqlstatement;



                    // Points the package variable "Location" at the hours folder created above.
                    p.Variables["Location"].Value = hourpath;
                    p.Name = "Urenregistratie - " + m_olap_ri + " - " + m_company;
                    application.SaveToXml("Urenregistratie.dtsx", p, null);
                    application.SaveToSqlServer(p, null, m_server_ri, null, null); // no password if we use integrated security

                    // Setup update analysis
                    p = application.LoadPackage("Update Analysis.dtsx", null);
                    foreach (ConnectionManager i in p.Connections)
                    {
                        if (i.CreationName == "OLEDB")
                        {
                            i.ConnectionString = string.Format("Data Source={0};Initial Catalog={1};Provider={2};Integrated Security=SSPI;Auto Translate=False;", ssisserver, m_db_ri, SQLNCLI);
                        }
                        if (i.CreationName == "MSOLAP100")
                        {
                            i.ConnectionString = string.Format("Data Source={0};Initial Catalog={1};Provider={2};Impersonation Level=Impersonate;", m_server_ri, m_olap_ri, MSOLAP);
                        }
                    }
                    // The protection level is "Pkt Privacy" unless the server text contains "http"
                    // in any letter case, in which case it is "Connect". The same rule is used
                    // when filling the Analysis Services database list.
                    string attribute = "Pkt Privacy";
                    if (m_server_ri.ToUpper().Contains("HTTP")) attribute = "Connect";
                    string connstr = string.Format("Provider={3};Cache Authentication=False;Persist Security Info=True;User ID='';Initial Catalog={0};Data Source={1};Impersonation Level=Impersonate;Location=;Mode=ReadWrite;Protection Level={2};Auto Synch Period=20000;Default Isolation Mode=0;Default MDX Visual Mode=0;MDX Compatibility=0;MDX Unique Name Style=0;Non Empty Threshold=0;SQLQueryMode=Calculated;Safety Options=2;Secured Cell Value=0;SQL Compatibility=0;Compression Level=0;Real Time Olap=False;Packet Size=4096", m_olap_ri, m_server_ri, attribute, MSOLAP);
                    // The form-level server field is used so the catch block can disconnect it if
                    // a later step throws.
                    server = new Server();
                    server.Connect(connstr);
                    Database dwh = server.Databases[m_olap_ri];

                    // Setup ripartitions
                    programname = "ripartitions";
                    exename = programname + ".exe";

                    if (SqlPathVersion == "110") exename = programname + "2012.exe";
                    if (SqlPathVersion == "120") exename = programname + "2014.exe";

                    // Tasks in Update Analysis run the executables copied into the ana folder. The
                    // version-based name must equal the file copied earlier, or the task points at
                    // a file that does not exist.
                    exec = p.Executables["Processing Partitions Task"];
                    taskhost = (TaskHost)exec; // Cast to a taskhost object
                    taskhost.Properties["Executable"].SetValue(taskhost, targetpath + "\\" + exename);
                    // The arguments become: generate "RI server" "OLAP catalog", with each value
                    // quoted so names containing spaces stay one argument.
                    taskhost.Properties["Arguments"].SetValue(taskhost, string.Format(@"generate ""{0}"" ""{1}""", m_server_ri, m_olap_ri));

                    // Setup buildsnapshot
                    programname = "Buildsnapshot";
                    exename = programname + ".exe";

                    if (SqlPathVersion == "110") exename = programname + "2012.exe";
                    if (SqlPathVersion == "120") exename = programname + "2014.exe";

                    exec = p.Executables["Buildsnapshot"];
                    taskhost = (TaskHost)exec; // Cast to a taskhost object
                    taskhost.Properties["Executable"].SetValue(taskhost, targetpath + "\\" + exename);
                    // Buildsnapshot and riratio both receive the data server, RI database and
                    // company, each quoted.
                    taskhost.Properties["Arguments"].SetValue(taskhost, string.Format(@"""{0}"" ""{1}"" ""{2}""", ssisserver, m_db_ri, m_company));

                    // Setup riratio
                    programname = "riratio";
                    exename = programname + ".exe";

                    if (SqlPathVersion == "110") exename = programname + "2012.exe";
                    if (SqlPathVersion == "120") exename = programname + "2014.exe";

                    exec = p.Executables["riratio"];
                    taskhost = (TaskHost)exec; // Cast to a taskhost object
                    taskhost.Properties["Executable"].SetValue(taskhost, targetpath + "\\" + exename);
                    taskhost.Properties["Arguments"].SetValue(taskhost, string.Format(@"""{0}"" ""{1}"" ""{2}""", ssisserver, m_db_ri, m_company));



                    // Setup SQLAgent jobs
                    GetInstanceAndMachineName(m_server_ri);


                    exec = p.Executables["Prijslinies"];
                    taskhost = (TaskHost)exec; // Cast to a taskhost object
                    string dtexec; // Wich dtexec.exe is used by our jobs
                    // Architecture 0 uses C:\Program Files and any other value uses C:\Program
                    // Files (x86). For SqlPathVersion "110" on x86 this gives C:\Program
                    // Files\Microsoft SQL Server\110\DTS\Binn\DTExec.exe. The drive is fixed at C:
                    // here.
                    if (m_architecture == 0) // x86
                    {
                        dtexec = string.Format(@"C:\Program Files\Microsoft SQL Server\{0}\DTS\Binn\DTExec.exe", SqlPathVersion);
                    }
                    else
                    {
                        dtexec = string.Format(@"C:\Program Files (x86)\Microsoft SQL Server\{0}\DTS\Binn\DTExec.exe", SqlPathVersion);
                    }
                    taskhost.Properties["Executable"].SetValue(taskhost, dtexec);
                    // /server names the machine and /dt names the package stored in MSDB. The
                    // quoted name is built from the same olap and company values used when that
                    // package was saved.
                    taskhost.Properties["Arguments"].SetValue(taskhost, string.Format(@"/server {0} /dt ""\MSDB\Prijslinies - {1} - {2}""", machineName, m_olap_ri, m_company));

                    // Setup URP Jobs
                    exec = p.Executables["Post Processing"];
                    taskhost = (TaskHost)exec; // Cast to a taskhost object
                    taskhost.Properties["Executable"].SetValue(taskhost, dtexec);
                    taskhost.Properties["Arguments"].SetValue(taskhost, string.Format(@"/server {0} /dt ""\MSDB\PostProcessing - {1} - {2}""", machineName, m_olap_ri, m_company));

                    exec = p.Executables["Urenregistratie"];
                    taskhost = (TaskHost)exec; // Cast to a taskhost object
                    taskhost.Properties["Executable"].SetValue(taskhost, dtexec);
                    taskhost.Properties["Arguments"].SetValue(taskhost, string.Format(@"/server {0} /dt ""\MSDB\Urenregistratie - {1} - {2}""", machineName, m_olap_ri, m_company));

                    // Disconnects before the final save and clears the field, so the catch block
                    // does not try to disconnect it a second time.
                    server.Disconnect();
                    server = null;

                    p.Name = "Update Analysis - " + m_olap_ri + " - " + m_company;
                    application.SaveToXml("Update Analysis.dtsx", p, null);
                    application.SaveToSqlServer(p, null, m_server_ri, null, null); // no password if we use integrated security
                }
                catch (Exception e)
                {
                    // Only an open connection is disconnected. The original exception is then
                    // thrown again to the caller.
                    if (server != null) // Disconnect when needed
                    {
                        if (server.GetConnectionState(true) == System.Data.ConnectionState.Open)
                        {
                            server.Disconnect();
                            server = null;
                        }
                    }
                    throw e;
                }
            }
        }


        /// <summary>
        /// Resets the replication label and enables the data, log and backup locations first, then
        /// adjusts by selected index. Index 0 enables the RE server and replication controls. Index
        /// 2 enables the RE server, renames the label, and disables replication setup and the three
        /// locations. Any other index, including -1, disables the RE server and copies the RI
        /// server text into it.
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

            if (comboBoxDedicated.SelectedIndex == 0)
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
            else if (comboBoxDedicated.SelectedIndex == 2)
            {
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
            else
            {
                textBoxReplicationLocation.Enabled = false;
                comboBoxServerRE.Enabled = false;
                comboBoxServerRE.Text = comboBoxServerRI.Text;
                labelServerREStatic.Enabled = false;
                labelReplicationLocationStatic.Enabled = false;
                formReplication.checkBoxInitRepl.Enabled = false;
                formReplication.checkBoxInitSubscription.Enabled = false;
                labelReplSetup.Enabled = true;
                buttonReplSetup.Enabled = true;
            }
        }


        private void comboBoxServerRI_SelectedIndexChanged(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Each time the list opens, it connects to the server typed in comboBoxServerRI with an
        /// empty catalog and refills the list with every Analysis Services database name. A failed
        /// connect throws out of the event handler, and the list keeps its earlier items.
        /// </summary>
        private void comboBoxAnalysisRI_DropDown(object sender, EventArgs e)
        {
            // Check if setting the server is ok or do kerberos

            string attribute = "Pkt Privacy";
            string ri = comboBoxServerRI.Text;
            if (ri.ToUpper().Contains("HTTP")) attribute = "Connect";

            string connstr;

            // The placeholders are {0} server, {1} protection level and {2} provider. Initial
            // Catalog is left empty because only the database list is needed.
            connstr = string.Format("Provider={2};Cache Authentication=False;Persist Security Info=True;User ID='';Initial Catalog=;Data Source={0};Impersonation Level=Impersonate;Location=;Mode=ReadWrite;Protection Level={1};Auto Synch Period=20000;Default Isolation Mode=0;Default MDX Visual Mode=0;MDX Compatibility=0;MDX Unique Name Style=0;Non Empty Threshold=0;SQLQueryMode=Calculated;Safety Options=2;Secured Cell Value=0;SQL Compatibility=0;Compression Level=0;Real Time Olap=False;Packet Size=4096", ri, attribute, MSOLAP);
            server = new Server();
            server.Connect(connstr);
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
        /// Reads TotalVisibleMemorySize from Win32_OperatingSystem, which WMI reports in kilobytes.
        /// If several instances come back, the last one wins. If none come back, the result is 0.
        /// </summary>
        private ulong GetSystemMemory()
        {
            ulong memory = 0;
            ObjectQuery winQuery = new ObjectQuery("SELECT * FROM Win32_OperatingSystem ");
            ManagementObjectSearcher searcher = new ManagementObjectSearcher(winQuery);
            foreach (ManagementObject item in searcher.Get())
            {
                memory = (ulong)item["TotalVisibleMemorySize"];
            }
            return memory;
        }

        /// <summary>
        /// Does nothing when checkBoxMemory is checked. Otherwise it connects to the RI server
        /// through OLE DB and sets 'max server memory' from textBoxMemory.
        /// </summary>
        private void SetSqlMemory()
        {
            if (checkBoxMemory.Checked == true) return;

            string ri = m_server_ri;

            string connectionstring = string.Format("Provider={0};Data Source={1};Integrated Security=SSPI;Initial Catalog=", SQLNCLI, ri);
            OleDbConnection connection = new OleDbConnection(connectionstring);

            connection.Open();

            string sqlstatement;
            OleDbCommand command;

            // 'max server memory' is an advanced option, so 'show advanced options' has to be
            // enabled and RECONFIGURE run before the value can be set.
            sqlstatement = "sp_configure 'show advanced options', 1";
            command = new OleDbCommand(sqlstatement, connection);
            command.ExecuteNonQuery();
            sqlstatement = "RECONFIGURE";
            command = new OleDbCommand(sqlstatement, connection);
            command.ExecuteNonQuery();
            // Parsed with the invariant culture. Text " 4096 " becomes the statement sp_configure
            // 'max server memory', 4096, where SQL Server reads the value as megabytes.
            // Non-numeric text throws here, after advanced options have already been switched on.
            long maxmemory = long.Parse(textBoxMemory.Text.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture);
            sqlstatement = string.Format(CultureInfo.InvariantCulture, "sp_configure 'max server memory', {0}", maxmemory);
            command = new OleDbCommand(sqlstatement, connection);
            command.ExecuteNonQuery();
            sqlstatement = "RECONFIGURE";
            command = new OleDbCommand(sqlstatement, connection);
            command.ExecuteNonQuery();

            connection.Close();
        }

        /// <summary>
        /// Resolves the RE server's machine name, reads service executable paths over remote WMI,
        /// recreates named netsh firewall rules on that machine, and finally runs the SQLSysAdmin
        /// script against the RE server.
        /// </summary>
        private void SetupSqlServerRE()
        {
            SqlConnection j = null;
            try
            {
                // Figure out the paths for the RE server services
                string olapdaemonpath = "";
                string ssismgmtdaemonpath = "";
                string ssisdaemonpath = "";

                // Find out the instance and machinename of the re server
                GetInstanceAndMachineName(m_server_re);

                ObjectGetOptions options = new ObjectGetOptions();
                // Connects WMI to root\cimv2 on the RE machine, so the service lookups below read
                // that machine's services, not the local ones.
                string scope = string.Format(@"\\{0}\root\cimv2", machineName);
                ManagementScope managementScope = new ManagementScope(scope);
                managementScope.Connect();

                // Get name of olap db daemon path by checking service
                string p = string.Format(@"Win32_Service.Name='{0}'", SQLOlapServiceName);
                // PathName holds the service's command line. GetStringFromQuotes is applied to it
                // to get the path stored in the firewall rule.
                using (ManagementObject service = new ManagementObject(managementScope, new ManagementPath(p), options))
                {
                    olapdaemonpath = GetStringFromQuotes((string)service["PathName"]);
                }
                // Get name of ssis mgmt daemon path by checking service
                p = string.Format(@"Win32_Service.Name='{0}'", SQLMSServiceName);
                // Fetches the service named SQLMSServiceName and stores its path for the "SSMS"
                // firewall rule.
                using (ManagementObject service = new ManagementObject(managementScope, new ManagementPath(p), options))
                {
                    ssismgmtdaemonpath = GetStringFromQuotes((string)service["PathName"]);
                }
                // Get name of ssis mgmt daemon path by checking service
                p = string.Format(@"Win32_Service.Name='{0}'", SQLMSServiceName);
                using (ManagementObject service = new ManagementObject(managementScope, new ManagementPath(p), options))
                {
                    ssismgmtdaemonpath = GetStringFromQuotes((string)service["PathName"]);
                }

                // Get name of ssis daemon path by using version
                ssisdaemonpath = string.Format(@"%ProgramFiles%\Microsoft SQL Server\{0}\DTS\Binn\MsDtsSrvr.exe", SqlPathVersion);

                // Setup firewall exceptions
                string firewall1 = "-r \"" + machineName + "\" advfirewall firewall del rule name=\"{0}\"";
                string firewall2 = "-r \"" + machineName + "\" advfirewall firewall add rule name=\"{0}\" dir=in action=allow program=\"{1}\" enable=yes";
                string firewall3 = "-r \"" + machineName + "\" advfirewall firewall add rule name=\"{0}\" dir=in action=allow protocol=tcp localport={1} enable=yes";


                // SQLBrowser
                string arguments;
                arguments = string.Format(firewall1, "SQLBrowser");
                Run("netsh", arguments, true);
                // The browser path uses the fixed "90\Shared" folder. Only architecture 0 omits "
                // (x86)".
                if (m_architecture == 0) // x86
                {
                    arguments = string.Format(firewall2, "SQLBrowser", @"%ProgramFiles%\Microsoft SQL Server\90\Shared\sqlbrowser.exe");
                }
                else
                {
                    arguments = string.Format(firewall2, "SQLBrowser", @"%ProgramFiles% (x86)\Microsoft SQL Server\90\Shared\sqlbrowser.exe");
                }
                Run("netsh", arguments, true);


                // Olap
                arguments = string.Format(firewall1, "SSAS");
                Run("netsh", arguments, true);
                arguments = string.Format(firewall2, "SSAS", olapdaemonpath);
                Run("netsh", arguments, true);


                // Management studio
                arguments = string.Format(firewall1, "SSMS");
                Run("netsh", arguments, true);
                arguments = string.Format(firewall2, "SSMS", ssismgmtdaemonpath);
                Run("netsh", arguments, true);


                // IIS, standard port

                // Allow IIS
                arguments = string.Format(firewall1, "SSRS");
                Run("netsh", arguments, true);
                // The "SSRS" rule opens TCP port 80 by number rather than by program, matching the
                // standard IIS port noted above.
                arguments = string.Format(firewall3, "SSRS", 80);
                Run("netsh", arguments, true);

                // Allow ssis
                arguments = string.Format(firewall1, "SSIS");
                Run("netsh", arguments, true);
                arguments = string.Format(firewall2, "SSIS", ssisdaemonpath);
                Run("netsh", arguments, true);

                // Setup sql sysadmin
                j = new SqlConnection(string.Format(SQLConnectionString, m_server_re, "", SQLConnectionTimeout));
                j.Open();
                RunQuerySilent(j, SQLSysAdmin);
                j.Close();
            }
            catch (Exception e)
            {
                // Closes the SQL connection only if it was opened, then rethrows so the caller
                // sees the failure.
                if (j != null) if (j.State == System.Data.ConnectionState.Open) j.Close();
                throw e;
            }
        }

    }
}
