/*
 * Runs several steps of the setup form. Backup writes an Analysis Services database script, SQL
 * procedures, tables, a SQL database backup, installed files and SSIS packages into a timestamped
 * folder. Cube deployment rewrites an XMLA template and sends it to the server, while processing
 * and tool configuration launch external executables. Each step first calls OnSetSelectedTreeNode
 * on the UI thread and runs only when it returns true. The backup_location field is set by
 * SetupVerzamelen and read by ScriptSSAS, ExportTable, BackupDb and ScriptSSMS, so those run only
 * after it is set. Progress text reaches the UI through SetOutputDelegate, and trace events
 * through trc_OnEvent.
 */
namespace risetup
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.SqlClient;
    using System.Diagnostics;
    using System.IO;
    using Microsoft.SqlServer.Dts.Runtime;
    using Microsoft.AnalysisServices;
    using Microsoft.AnalysisServices.Xmla;
    using System.Xml;
    using System.Xml.XPath;
    using System.Management;
    using Microsoft.Web.Administration;
    using Microsoft.SqlServer.Management.Smo;
    using Microsoft.SqlServer.Management.Sdk.Sfc;

    public partial class FormSetup: System.Windows.Forms.Form
    {

        #region Setup Process
        /// <summary>
        /// Copies the partitions executable that matches SqlPathVersion, plus a control DLL, into
        /// the ana folder and runs it with the generate argument. Any failure ends the trace, drops
        /// the XMLA session state and is rethrown to the caller.
        /// </summary>
        private void SetupProcess()
        {
            // ok, let's get the stuff from the screen
            SetSelectedTreeNode d1 = new SetSelectedTreeNode(OnSetSelectedTreeNode);
            // Invoke runs the node selection on the UI thread and unboxes its bool result; false
            // skips the whole step without output.
            if (!((bool)this.Invoke(d1, new object[] { "Proces Kubus RI" })))
            {
                return;
            }

            // let the process begin...
            XmlaClient xmla = null;

            try
            {
                // Called before any file work, so an exception here also reaches the catch block
                // below.
                GetInstanceAndMachineName(m_server_ri);
                // Built from the SystemDrive variable, so a SystemDrive of "C:" gives "C:\ana";
                // the folder is created when missing.
                String destFolder = string.Format("{0}\\ana", Environment.GetEnvironmentVariable("SystemDrive"));
                if (!Directory.Exists(destFolder))
                {
                    Directory.CreateDirectory (destFolder);
                }

                string destFilename = "ripartitions";
                string exename = destFilename + ".exe";
                // Picks the executable by SQL version: "110" gives ripartitions2012.exe, "120"
                // gives ripartitions2014.exe, and any other value keeps ripartitions.exe.
                if (SqlPathVersion == "110")
                {
                    exename = destFilename + "2012.exe";
                }
                else if (SqlPathVersion == "120")
                {
                    exename = destFilename + "2014.exe";
                }
                string destPath = destFolder + "\\" + exename;
                // The source is a relative path, so the executable must sit in the current working
                // directory; overwrite is true, so earlier copies are replaced.
                File.Copy(exename, destPath, true);
                destPath = destFolder + "\\" + "MRG.Controls.UI.dll";
                // The DLL is copied into the same folder as the executable, also from the working
                // directory and with overwrite.
                File.Copy("MRG.Controls.UI.dll", destPath, true);

                // Each name is quoted so that one containing spaces stays a single argument, e.g.
                // generate "SRV\INST" "RIOLAP".
                string args = string.Format("generate \"{0}\" \"{1}\"", m_server_ri, m_olap_ri);

                // Only an exit code of 6 counts as failure; every other value, nonzero ones
                // included, falls through to the done message.
                if (Run("c:\\ana\\" + exename, args, false, null) == 6)
                {
                    form.Invoke(SetOutputDelegate, new object[] { "Processing FAILED.  Exception occured !" });
                    throw (new Exception("Processing FAILED.  Exception occured !"));
                }
                form.Invoke(SetOutputDelegate, new object[] { "Processing Cube. done." });
            }
            // failure... destroy all that has been done to date and EXIT !
            catch (Exception e)
            {
                // also destroy the SOAP & xmla session objects
                this.Invoke(new EndTrace(OnEndTrace));
                // Disconnects only when a client exists and reports an open connection, so cleanup
                // does not throw over the original exception.
                if (xmla != null)
                {
                    if (xmla.GetConnectionState(true) == ConnectionState.Open)
                    {
                        xmla.Disconnect();
                    }
                }
                // Clears the shared session field so later steps do not see a stale session id.
                xmla_session = null;
                xmla = null;

                // Rethrown so the caller learns that this step failed.
                throw (e);
            }

        }
        #endregion

        #region Trace methods
        /// <summary>
        /// Chooses trace columns per event class. Begin and progress-error events get
        /// EventSubclass, ObjectPath, ObjectName and TextData, current and end events add
        /// IntegerData, Error gets only TextData, and any other class gets none. trc_OnEvent reads
        /// these columns.
        /// </summary>
        private void AddAllTraceColumns(TraceEvent te, TraceEventClass tec)
        {
            // progress begin
            if (tec == TraceEventClass.ProgressReportBegin)
            {
                te.Columns.Add(TraceColumn.EventSubclass);
                te.Columns.Add(TraceColumn.ObjectPath);
                te.Columns.Add(TraceColumn.ObjectName);
                te.Columns.Add(TraceColumn.TextData);
            }

            // progress current
            if (tec == TraceEventClass.ProgressReportCurrent)
            {
                te.Columns.Add(TraceColumn.EventSubclass);
                te.Columns.Add(TraceColumn.ObjectPath);
                te.Columns.Add(TraceColumn.ObjectName);
                te.Columns.Add(TraceColumn.TextData);
                te.Columns.Add(TraceColumn.IntegerData);
            }

            // progress end
            if (tec == TraceEventClass.ProgressReportEnd)
            {
                te.Columns.Add(TraceColumn.EventSubclass);
                te.Columns.Add(TraceColumn.ObjectPath);
                te.Columns.Add(TraceColumn.ObjectName);
                te.Columns.Add(TraceColumn.TextData);
                te.Columns.Add(TraceColumn.IntegerData);
            }

            // progress error
            if (tec == TraceEventClass.ProgressReportError)
            {
                te.Columns.Add(TraceColumn.EventSubclass);
                te.Columns.Add(TraceColumn.ObjectPath);
                te.Columns.Add(TraceColumn.ObjectName);
                te.Columns.Add(TraceColumn.TextData);
            }

            // error trace
            if (tec == TraceEventClass.Error)
            {
                te.Columns.Add(TraceColumn.TextData);
            }
        }

        private void trc_Stopped(ITrace sender, TraceStoppedEventArgs e)
        {

        }

        /// <summary>
        /// Relays trace events to the form with BeginInvoke, which queues the call and does not
        /// wait for the UI. SetNodeDelegate receives name, path, text, two flags and an integer.
        /// The first flag is true for current and end events, the second only for progress errors.
        /// Begin events pass empty text and 0, and Error events only write an output line. All
        /// other classes are ignored.
        /// </summary>
        private void trc_OnEvent(object sender, TraceEventArgs e)
        {
            if (e.EventClass == TraceEventClass.ProgressReportBegin)
            {
                form.BeginInvoke(form.SetNodeDelegate, new object[] { e.ObjectName, e.ObjectPath, "", false, false, 0 });
                return;
            }

            if (e.EventClass == TraceEventClass.ProgressReportCurrent)
            {
                // For current progress the subclass name is passed as text and IntegerData as the
                // progress value.
                form.BeginInvoke(form.SetNodeDelegate, new object[] {e.ObjectName, e.ObjectPath, e.EventSubclass.ToString(), true, false, e.IntegerData});
                return;
            }

            if (e.EventClass == TraceEventClass.ProgressReportEnd)
            {
                form.BeginInvoke(form.SetNodeDelegate, new object[] { e.ObjectName, e.ObjectPath, e.TextData, true, false, e.IntegerData });
                return;
            }
                
            if (e.EventClass == TraceEventClass.ProgressReportError)
            {
                // A progress error both marks the node and writes its text to the output, as two
                // separate queued calls.
                form.BeginInvoke(form.SetNodeDelegate, new object[] { e.ObjectName, e.ObjectPath, e.TextData, false, true, 0 });
                form.BeginInvoke(form.SetOutputDelegate, new object[] { e.TextData });
                return;
            }
            if (e.EventClass == TraceEventClass.Error)
            {
                form.BeginInvoke(form.SetOutputDelegate, new object[] { e.TextData });
                return;
            }
        }
        #endregion

        #region Setup Ritool
        /// <summary>
        /// Launches the ritool variant that matches SqlPathVersion, passing the quoted RI server
        /// and OLAP database names. It blocks until the tool exits.
        /// </summary>
        private void SetupRitool()
        {
            // ok, let's get the stuff from the screen
            SetSelectedTreeNode d1 = new SetSelectedTreeNode(OnSetSelectedTreeNode);
            if (!((bool)this.Invoke(d1, new object[] { "Instellen Kubus RI" })))
            {
                return;
            }

            // prepare RITool (EXE:launcher+args)
            string args = string.Format("\"{0}\" \"{1}\"",  m_server_ri, m_olap_ri);
            // "110" selects ritool2012, "120" selects ritool2014, and any other value keeps
            // ritool.
            string exename = "ritool";
            if (SqlPathVersion == "110")
            {
                exename = "ritool2012";
            }
            else if (SqlPathVersion == "120")
            {
                exename = "ritool2014";
            }
            Process p = Process.Start(exename, args);
            // Blocks the calling thread until the tool closes; its exit code is not read.
            p.WaitForExit();
        }
        #endregion

        // ==================================================================================
        // section 12.1:  BACKUP OLD CUBE AND TABLES
        // ==================================================================================

        #region Backup Methods
        private void ScriptSSAS()
        {
            // Writes a create script for the m_olap_ri database to Backup_<name>.xmla in
            // backup_location. When that database is absent, it disconnects and returns without
            // writing a file. Errors are reported to the output and not rethrown, so
            // SetupVerzamelen continues with ScriptSSMS.
            try
            {
                string dataSource = "Pkt Privacy";
                // ToUpper makes the check case-insensitive, so a server given as an http address
                // gets protection level "Connect" and any other gets "Pkt Privacy".
                if (m_server_ri.ToUpper().Contains("HTTP"))
                {
                    dataSource = "Connect";
                }
                string olapConn = "Provider={3};Cache Authentication=False;Persist Security Info=True;User ID='';Initial Catalog={0};Data Source={1};Impersonation Level=Impersonate;Location=;Mode=ReadWrite;Protection Level={2};Auto Synch Period=20000;Default Isolation Mode=0;Default MDX Visual Mode=0;MDX Compatibility=0;MDX Unique Name Style=0;Non Empty Threshold=0;SQLQueryMode=Calculated;Safety Options=2;Secured Cell Value=0;SQL Compatibility=0;Compression Level=0;Real Time Olap=False;Packet Size=4096";
                // Placeholders: {0} is Initial Catalog, left empty so no database is preselected;
                // {1} is the server; {2} is the protection level; {3} is the MSOLAP provider.
                string orgConn = string.Format(olapConn, "", m_server_ri, dataSource, MSOLAP);
                // server is a class field; it is set back to null after each disconnect so the
                // catch block can tell whether a connection is still open.
                server = new Microsoft.AnalysisServices.Server();
                server.Connect(orgConn);
                if (!server.Databases.Contains(m_olap_ri))
                {
                    server.Disconnect();
                    server = null;
                    return;
                }

                string oFileName = string.Format("{0}\\Backup_{1}.xmla", backup_location, m_olap_ri);
                Microsoft.AnalysisServices.Database orgDb = server.Databases[m_olap_ri];
                Microsoft.AnalysisServices.Scripter scr = new Microsoft.AnalysisServices.Scripter();
                var settings = new XmlWriterSettings();
                settings.OmitXmlDeclaration = true;
                settings.Indent = true;
                // GetTempFileName creates an empty file, and the appended ".xmla" yields a second,
                // unused name, to which the script is written before being copied.
                String tempfile = Path.GetTempFileName() + ".xmla";
                var writer = XmlWriter.Create(tempfile, settings);
                MajorObject[] objs = new MajorObject[1];
                objs[0] = orgDb;
                // Only the array keeps the database reference after this.
                orgDb = null;

                string result = string.Format("Scripting: {0}", oFileName);
                this.Invoke(SetOutputDelegate, result);

                scr.ScriptCreate(objs, writer, true);
                writer.Flush();
                writer.Close();

                // Overwrite is true, so running again into the same folder replaces the earlier
                // script.
                File.Copy(tempfile, oFileName, true);
                server.Disconnect();
                server = null;

            }
            catch (Exception oe)
            {
                if (server != null)
                {
                    server.Disconnect();
                    server = null;
                }
                string outstring = string.Format("Script SSAS: {0}", oe.Message);
                this.Invoke(SetOutputDelegate, outstring);
            }
        }

        /// <summary>
        /// Exports every row of a table to Backup_&lt;table&gt;.xml, with its schema in
        /// Backup_&lt;table&gt;.xsd. Errors are only reported, so one failing table does not stop
        /// the tables exported after it.
        /// </summary>
        private void ExportTable(ref SqlConnection ri_conn, string table_name)
        {
            try
            {
                string oFileName = string.Format("{0}\\Backup_{1}.xml", backup_location, table_name);
                string oSchemaFileName = string.Format("{0}\\Backup_{1}.xsd", backup_location, table_name);
                string result = string.Format("Scripting: {0}", oFileName);
                this.Invoke(SetOutputDelegate, result);

                SqlCommand cmd = new SqlCommand();
                // Any "]" in the name is doubled, so a table named a]b is queried as [a]]b].
                cmd.CommandText = string.Format("select * from [{0}]", table_name.Replace("]", "]]"));
                cmd.CommandType = CommandType.Text;
                cmd.Connection = ri_conn;
                SqlDataAdapter adapter = new SqlDataAdapter(cmd);
                DataTable table = new DataTable(table_name);

                // The connection is already open, so Fill leaves it open for the next export.
                adapter.Fill(table);

                StreamWriter oWriter = new StreamWriter(oFileName, false);
                table.WriteXml(oWriter);
                StreamWriter oSchemaWriter = new StreamWriter(oSchemaFileName, false);
                // The schema is written separately so the data can be reloaded with its column
                // types by reading the .xsd before the .xml.
                table.WriteXmlSchema(oSchemaWriter);
                oWriter.Close();
                oSchemaWriter.Close();
            }
            catch (Exception oe)
            {
                string outstring = string.Format("ExportTable: {0}", oe.Message);
                this.Invoke(SetOutputDelegate, outstring);
            }
        }

        /// <summary>
        /// Runs BACKUP DATABASE into Backup_&lt;db&gt;.bak. Errors are reported rather than thrown.
        /// </summary>
        private void BackupDb(ref SqlConnection ri_conn, string db_name)
        {
            try
            {
                // "$" is replaced only in the file name, e.g. database A$B goes to Backup_A_B.bak
                // while the statement still names [A$B].
                string oFileName = string.Format("{0}\\Backup_{1}.bak", backup_location, db_name.Replace ("$", "_"));
                string result = string.Format("Scripting: {0}", oFileName);
                this.Invoke(SetOutputDelegate, result);

                SqlCommand cmd = new SqlCommand();
                cmd.Connection = ri_conn;
                cmd.CommandType = CommandType.Text;
                // "]" is doubled in the name and "'" in the path. The SQL Server service runs the
                // backup, so the path is resolved on the server's machine.
                cmd.CommandText = string.Format("BACKUP DATABASE [{0}] TO DISK = '{1}'", db_name.Replace("]", "]]"), oFileName.Replace("'", "''"));
                cmd.ExecuteNonQuery();
            }
            catch (Exception oe)
            {
                string outstring = string.Format("BackupDb: {0}", oe.Message);
                this.Invoke(SetOutputDelegate, outstring);
            }
        }

        /// <summary>
        /// Opens connections to the RI and RE databases and writes non-system sp_create* and
        /// sp_update procedures to one script file through SMO. It then exports fixed tables from
        /// each database and the planning tables of m_company, and backs up a report-server
        /// database. Any exception closes the open connections and is reported, not rethrown.
        /// </summary>
        private void ScriptSSMS()
        {
            SqlConnection ri_conn = null;
            SqlConnection re_conn = null;

            try
            {
                ri_conn = new SqlConnection(string.Format(SQLConnectionString, m_server_ri, m_db_ri, SQLConnectionTimeout));
                ri_conn.Open();
                re_conn = new SqlConnection(string.Format(SQLConnectionString, m_server_re, m_db_re, SQLConnectionTimeout));
                re_conn.Open();

                string sp_filename = string.Format("{0}\\Backup_sp_create.sql", backup_location);
                string result = string.Format("Scripting: {0}", sp_filename);
                this.Invoke(SetOutputDelegate, result);

                // SMO opens its own connection by server name; ri_conn is not reused here.
                Microsoft.SqlServer.Management.Smo.Server server = new Microsoft.SqlServer.Management.Smo.Server(m_server_ri);
                Microsoft.SqlServer.Management.Smo.Database ri_database = server.Databases[m_db_ri];

 
                // Grab Procedures
                List<SqlSmoObject> smoObjs = new List<SqlSmoObject>();
                DataTable dt = ri_database.EnumObjects(DatabaseObjectTypes.StoredProcedure);
                foreach (DataRow dr in dt.Rows)
                {
                    // EnumObjects returns one row per procedure with a Urn column, which
                    // GetSmoObject resolves to the procedure object.
                    StoredProcedure sp = (StoredProcedure)server.GetSmoObject(new Urn((string)dr["Urn"]));
                    if (sp.IsSystemObject)
                    {
                        continue;
                    }
                    
                    // Both checks are case-sensitive: sp_create_x and sp_createFoo match, and only
                    // the exact name sp_update matches the second test.
                    if (sp.Name.StartsWith("sp_create") || sp.Name == "sp_update")
                    {
                        smoObjs.Add(sp);
                    }
                }

                Microsoft.SqlServer.Management.Smo.Scripter scripter = new Microsoft.SqlServer.Management.Smo.Scripter(server);
                scripter.Options.IncludeHeaders = true;
                scripter.Options.SchemaQualify = true;
                // ToFileOnly with FileName makes Script write all selected procedures into that
                // single file.
                scripter.Options.ToFileOnly = true;
                scripter.Options.FileName = sp_filename;
                scripter.Script(smoObjs.ToArray());

                // Grab Tables
                ExportTable(ref ri_conn, "anaSettings");
                ExportTable(ref ri_conn, "anaPartitions");
                ExportTable(ref ri_conn, "anaSystem");

                ExportTable(ref re_conn, "anaArticles");
                ExportTable(ref re_conn, "anaCompany");

                // get PLANNING tables...
                List<string> planningTables = new List<string>();
                SqlCommand c = ri_conn.CreateCommand();
                // For company X the pattern is 'pln$X$%', limited to user tables (xtype U) and
                // excluding names ending in $Purchase vv or $ItemPlanGroupValue. A null company
                // becomes "", giving 'pln$$%'. Any % or _ in the company name acts as a LIKE
                // wildcard.
                c.CommandText = "select [name] from sysobjects where name like 'pln$' + @company + '$%' and xtype = 'U' and not [name] like '%$Purchase vv' and not [name] like '%$ItemPlanGroupValue'";
                c.Parameters.AddWithValue("@company", m_company ?? "");
                // Names are gathered and the reader closed before any export, because ExportTable
                // issues new commands on this connection, which cannot run while a reader is still
                // open on it.
                SqlDataReader r = c.ExecuteReader();
                while (r.Read())
                {
                    string tablename = r[0] as string;
                    planningTables.Add(tablename);
                }
                r.Close();

                foreach (string tablename in planningTables)
                {
                    ExportTable(ref ri_conn, tablename);
                }

                BackupDb(ref ri_conn, "ReportServer$LORROLIO");

                // Connections are closed only on success here; the catch block closes them on
                // failure.
                re_conn.Close();
                ri_conn.Close();


            }
            catch (Exception se)
            {
                if (re_conn != null && re_conn.State == ConnectionState.Open)
                {
                    re_conn.Close();
                }
                if (ri_conn != null && ri_conn.State == ConnectionState.Open)
                {
                    ri_conn.Close();
                }

                string outstring = string.Format("Script SSMS: {0}", se.Message);
                this.Invoke(SetOutputDelegate, outstring);
            }
        }
        #endregion

        #region Backup & Collect
        /// <summary>
        /// Creates a timestamped folder under C:\ana\backup and points backup_location at it. It
        /// then scripts the cube and SQL objects, copies the installed program folder and saves
        /// SSIS packages listed in MSDB as .dtsx files. Failures in each part are reported, and the
        /// final done message is always written.
        /// </summary>
        private void SetupVerzamelen()
        {
            // ok, let's get the stuff from the screen
            SetSelectedTreeNode d1 = new SetSelectedTreeNode(OnSetSelectedTreeNode);
            if (!((bool)this.Invoke(d1, new object[] { "Verzamelen Backup & Info" })))
            {
                return;
            }

            // The current local time in the current culture's format, with ':', '.', '/', '-' and
            // ' ' replaced by '_'; any other separators the culture uses stay as they are.
            fmt_time = System.DateTime.Now.ToString().Replace(":", "_").Replace(".", "_").Replace("/", "_").Replace("-", "_").Replace(" ", "_");
            backup_location = "C:\\ana\\backup";
            if (!Directory.Exists(backup_location))
            {
                Directory.CreateDirectory(backup_location);
            }
            // Reassigned to the timestamp subfolder; ScriptSSAS and ScriptSSMS below write into
            // it.
            backup_location = string.Format("C:\\ana\\backup\\{0}", fmt_time);
            if (!Directory.Exists(backup_location))
            {
                Directory.CreateDirectory(backup_location);
            }

            // ScriptSSAS and ScriptSSMS must follow the assignment of backup_location, since both
            // build their file paths from it.
            ScriptSSAS();
            ScriptSSMS();

            // let's get the files from RI_INSTALLATION
            string ri_basepath = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles) + "\\lorrolio\\retailium intelligence";
            string newpath =  backup_location + "\\retailium intelligence";
            string result = string.Format("Scripting: {0}", ri_basepath);
            this.Invoke(SetOutputDelegate, result);
            // When the program folder does not exist, this copy is skipped without a message
            // beyond the scripting line.
            if (Directory.Exists(ri_basepath))
            {
                if (! Directory.Exists (newpath))
                {
                    Directory.CreateDirectory(newpath);
                }
                CopyFolder(ri_basepath, newpath);
            }

            // let's get the packages from the sever
            try
            {
                Microsoft.SqlServer.Dts.Runtime.Application app = new Microsoft.SqlServer.Dts.Runtime.Application();
                // Keeps the part before the last backslash, e.g. "SRV\INST" gives "SRV". Without a
                // backslash, LastIndexOf returns -1 and Substring throws; the catch below reports
                // this.
                string path = m_server_ri.Substring(0, m_server_ri.LastIndexOf('\\'));
                PackageInfos pkgInfos = app.GetDtsServerPackageInfos("MSDB", path);

                foreach (PackageInfo info in pkgInfos)
                {
                    // Only entries with nonzero Flags are loaded and saved; the others are
                    // skipped.
                    if (info.Flags != 0)
                    {
                        string filename = string.Format("{0}\\{1}.dtsx", backup_location, info.Name);
                        result = string.Format("Scripting SSIS: {0}", filename);
                        this.Invoke(SetOutputDelegate, result);

                        string pkgPath = string.Format("{0}\\{1}", info.Folder, info.Name);
                        // Loaded from the server by folder and name, then written as XML into the
                        // backup root.
                        Package package = app.LoadFromDtsServer(pkgPath, path, null);
                        app.SaveToXml(filename, package, null);
                    }
                }
            }
            catch (Exception pe)
            {
                // An exception ends the loop, so packages after the failing one are not saved.
                result = string.Format("Script SSIS: {0}", pe.Message);
                this.Invoke(SetOutputDelegate, result);
            }

            result = string.Format("Scripting Done.");
            this.Invoke(SetOutputDelegate, result);
        }
        #endregion

        #region Setup Deploy Cube
        /// <summary>
        /// Loads the first NA*.xmla file in the working directory and sets the database ID and name
        /// to m_olap_ri. It replaces the data source connection string and, when editionNumber is
        /// 2, strips translations and perspectives. The result is sent to m_server_ri through
        /// XmlaClient. Exceptions close an open client and are rethrown.
        /// </summary>
        private void SetupDeployCube()
        {
            // ok, let's get the stuff from the screen
            SetSelectedTreeNode d1 = new SetSelectedTreeNode(OnSetSelectedTreeNode);
            if (!((bool)this.Invoke(d1, new object[] { "Creatie Kubus RI" })))
            {
                return;
            }

            // let the process begin...
            XmlaClient xmla = null;

            try
            {
                GetInstanceAndMachineName(m_server_ri);

                // 1. ===================================
                // search the files that were copied and find the one that ends with File.XMLA
                // in this are all the specifications of the Cube to be built   
                // read the file
                // ...modify the source with the saved references and the current company
                // execute this script once something has been changed...

                string[] files = Directory.GetFiles(".", "NA*.xmla");
                XmlDocument document = new XmlDocument();
                // With no matching file, files[0] throws and the catch rethrows it. GetFiles does
                // not guarantee any order, so with several matches the chosen file is not fixed.
                document.Load(files[0]);

                XPathNavigator navigator = document.CreateNavigator();
                // The s: prefix and the other prefixes are bound to the engine namespaces; without
                // them the XPath queries would not match the namespaced elements.
                XmlNamespaceManager managerOld = new XmlNamespaceManager(navigator.NameTable);
                managerOld.AddNamespace("s", "http://schemas.microsoft.com/analysisservices/2003/engine");
                managerOld.AddNamespace("xsd", "http://www.w3.org/2001/XMLSchema");
                managerOld.AddNamespace("xsi", "http://www.w3.org/2001/XMLSchema-instance");
                managerOld.AddNamespace("ddl2", "http://schemas.microsoft.com/analysisservices/2003/engine/2");
                managerOld.AddNamespace("ddl2_2", "http://schemas.microsoft.com/analysisservices/2003/engine/2/2");
                managerOld.AddNamespace("ddl100_100", "http://schemas.microsoft.com/analysisservices/2008/engine/100/100");

                XPathNavigator navigatorOld;

                // first replace the name of the enclosing database
                navigatorOld = navigator.SelectSingleNode("/s:Batch/s:Alter/s:Object/s:DatabaseID", managerOld);
                // Retargets the Alter command itself at m_olap_ri; a template without this node is
                // left unchanged here.
                if (navigatorOld != null)
                {
                    navigatorOld.SetValue(m_olap_ri);
                }

                // DEPLOY
                // directly pass in the xmla
                XPathNavigator nav_db = navigator.SelectSingleNode("/s:Batch/s:Alter/s:ObjectDefinition/s:Database", managerOld);
                // Without a Database definition the method returns without deploying anything or
                // writing output.
                if (nav_db == null)
                {
                    return;
                }
                navigatorOld = nav_db.SelectSingleNode("s:ID", managerOld);
                if (navigatorOld != null)
                {
                    navigatorOld.SetValue(m_olap_ri);
                }
                navigatorOld = nav_db.SelectSingleNode("s:Name", managerOld);
                if (navigatorOld != null)
                {
                    navigatorOld.SetValue(m_olap_ri);
                }

                // replace the connectstring                
                // determine server for SSAS CUBE...
                string server;
                if (m_type_server == RITypeServer.RIStandAloneWithoutReplication)
                {
                    server = m_server_re;    // set SSAS to REContentExchange
                }
                else
                {
                    server = m_server_ri;    // we want the RI-server to set the SSAS
                }

                // E.g. Provider=<SQLNCLI>;Data Source=SRV;Integrated Security=SSPI;Initial
                // Catalog=RIDB. SelectSingleNode updates only the first DataSource's connection
                // string.
                string constr = string.Format("Provider={2};Data Source={0};Integrated Security=SSPI;Initial Catalog={1}", server, m_db_ri, SQLNCLI);

                navigatorOld = nav_db.SelectSingleNode("s:DataSources/s:DataSource/s:ConnectionString", managerOld);
                if (navigatorOld != null)
                {
                    navigatorOld.SetValue(constr);
                }

                // check if we are running Standard Edition : then create cube without Perspectives!
                if (editionNumber == 2)
                {
                    this.Invoke(SetOutputDelegate, new object[] { "Prepare for Standard Edition :" });

                    // nedd to cut the Perspective objects...
                    this.Invoke(SetOutputDelegate, new object[] { "Update Cube." });
                    // Sets the name of the cube whose ID is "Logistics" to "Logistics".
                    navigatorOld = navigator.SelectSingleNode("//s:Cube[s:ID = \"Logistics\"]/s:Name", managerOld);
                    if (navigatorOld != null)
                    {
                        navigatorOld.SetValue("Logistics");
                    }

                    // need to delete Translations for fields and levels!
                    this.Invoke(SetOutputDelegate, new object[] { "Ripping Translations." });
                    XPathNodeIterator ni = navigator.Select("//s:Translations", managerOld);
                    // Deleting the current node invalidates the iterator, so the query is rerun
                    // after each deletion until it finds none; the same holds for the three loops
                    // below.
                    while (ni.MoveNext())
                    {
                        ni.Current.DeleteSelf();
                        ni = navigator.Select("//s:Translations", managerOld);
                    }
                    ni = navigator.Select("//s:UnknownMemberTranslations", managerOld);
                    while (ni.MoveNext())
                    {
                        ni.Current.DeleteSelf();
                        ni = navigator.Select("//s:UnknownMemberTranslations", managerOld);
                    }
                    ni = navigator.Select("//s:AllMemberTranslations", managerOld);
                    while (ni.MoveNext())
                    {
                        ni.Current.DeleteSelf();
                        ni = navigator.Select("//s:AllMemberTranslations", managerOld);
                    }
                    this.Invoke(SetOutputDelegate, new object[] { "Ripping Perspectives." });
                    ni = navigator.Select("//s:Perspectives", managerOld);
                    while (ni.MoveNext())
                    {
                        ni.Current.DeleteSelf();
                        ni = navigator.Select("//s:Perspectives", managerOld);
                    }
                    this.Invoke(SetOutputDelegate, new object[] { "Prepare for Standard Edition.  Done." });
                }

                // we can now save this XMLA as a temporary file
                string tempFileName = Path.GetTempFileName() + ".xmla";
                // The edited document is saved to a temp file and read back as the text to send.
                document.Save(tempFileName);

                // CONS: 1. Deploys the XMLA-file to the host server
                xmla = new XmlaClient();
                // The client always connects to m_server_ri, whichever server was placed in the
                // data source above.
                xmla.Connect(m_server_ri);
                // The shared session field is set while connected and cleared before the
                // disconnect below.
                xmla_session = xmla.SessionID;

                string outstring = string.Format("Deploying new project.");
                this.Invoke(SetOutputDelegate, outstring);

                string scriptData = File.ReadAllText(tempFileName);
                var response = xmla.Send(scriptData, null);
                // A case-sensitive substring test: any occurrence of "Error" in the response shows
                // the whole response instead of the done message.
                if (response.Contains("Error"))
                {
                    outstring = response;
                }
                else
                {
                    outstring = string.Format("Deploying new project.  Done.");
                }
                this.Invoke(SetOutputDelegate, outstring);

                // remove session
                xmla_session = null;
                xmla.Disconnect();
            }
            // failure... destroy all that has been done to date and EXIT !
            catch (Exception e)
            {
                // Disconnects only an existing client with an open connection, then rethrows the
                // original exception.
                if (xmla != null)
                {
                    if (xmla.GetConnectionState(true) == ConnectionState.Open)
                    {
                        xmla.Disconnect();
                    }
                }
                throw (e);
            }
        }
        #endregion

    }
}
