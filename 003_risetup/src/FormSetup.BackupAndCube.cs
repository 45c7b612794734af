/*
 * Runs four setup steps: collecting backups, deploying the cube, processing the cube and launching
 * a configuration tool. Each step first calls the tree-node selection delegate on the UI thread
 * and runs only when that call returns true. Collection sets the shared backup_location to a
 * time-stamped folder. The cube scripter, SMO procedure scripting, per-table XML exports, a
 * database backup, a folder copy and SSIS package exports all write into that folder and log their
 * own errors. Deployment rewrites IDs, names and the data source in an XMLA batch and sends it
 * over an XmlaClient session. Processing runs an external executable while trace events become
 * tree-node and output updates through BeginInvoke.
 */
using System;
using System.IO;
using System.Data;
using System.Drawing;
using System.Data.SqlClient;
using System.Collections.Generic;
using System.Diagnostics;
using System.Management;
using System.Windows.Forms;

using Microsoft.Win32;
using Microsoft.Web.Administration;
using Microsoft.AnalysisServices;
using Microsoft.AnalysisServices.Xmla;

using System.Xml;
using System.Xml.XPath;

using MRG.Controls.UI;

using Microsoft.SqlServer.Management.Smo;

using Microsoft.SqlServer.Dts.Runtime;

namespace risetup
{
    public partial class FormSetup : System.Windows.Forms.Form
    {
        /// <summary>
        /// Runs the external partition tool with a generate command against m_server_ri and
        /// m_olap_ri while a server trace reports progress. Any failure ends the trace and is
        /// rethrown to the caller.
        /// </summary>
        private void SetupProcess()
        {
            FormSetup.SetSelectedTreeNode ssn = new FormSetup.SetSelectedTreeNode(this.OnSetSelectedTreeNode);
            // The delegate runs on the UI thread and returns a bool; when it is false the whole
            // step is skipped.
            if ((bool)this.Invoke(ssn, "Proces Kubus RI"))
            {
                XmlaClient xmla = null;

                try
                {
                    GetInstanceAndMachineName(m_server_ri);
                    // FormProcess shows the server's progress events while the cube is processed.
                    this.Invoke(StartTraceDelegate);

                    // The staging folder sits on the system drive, so a SystemDrive of C: gives
                    // C:\ana. It is created when missing so the copies below have a target.
                    string pkg_dir = string.Format("{0}\\ana", System.Environment.GetEnvironmentVariable("SystemDrive"));
                    if (!System.IO.Directory.Exists(pkg_dir))
                    {
                        System.IO.Directory.CreateDirectory(pkg_dir);
                    }

                    string pkg = "ripartitions";
                    string pkg_exe = pkg + ".exe";

                    // SqlPathVersion picks the executable: "110" gives ripartitions2012.exe, "120"
                    // gives ripartitions2014.exe, and any other value keeps ripartitions.exe. The
                    // relative source name is resolved against the current working directory.
                    if (SqlPathVersion == "110")
                    {
                        pkg_exe = pkg + "2012.exe";
                    }
                    else if (SqlPathVersion == "120")
                    {
                        pkg_exe = pkg + "2014.exe";
                    }

                    string pkg_exe_dest = pkg_dir + "\\" + pkg_exe;

                    // Both copies overwrite any earlier file of the same name in the staging
                    // folder.
                    System.IO.File.Copy(pkg_exe, pkg_exe_dest, true);

                    pkg_exe_dest = pkg_dir + "\\MRG.Controls.UI.dll";
                    System.IO.File.Copy("MRG.Controls.UI.dll", pkg_exe_dest, true);

                    // The command line is the word generate followed by the quoted server and cube
                    // database names, e.g. generate "HOST\INST" "CubeDb".
                    string cmd = string.Format("generate \"{0}\" \"{1}\"",
                            m_server_ri,
                            m_olap_ri
                        );

                    // The tool is started from the fixed c:\ana path. A return value of 6 is
                    // logged and thrown as a failure, and any other value counts as success.
                    if (Run("c:\\ana\\"+pkg_exe, cmd, false, null)==6)
                    {
                        form.Invoke(form.SetOutputDelegate, new Object[] { "Processing FAILED.  Exception occured !" });
                        throw new Exception("Processing FAILED.  Exception occured !");
                    }

                    form.Invoke(form.SetOutputDelegate, new Object[] { "Processing Cube. done." });
                    // The trace is ended here on success and in the catch on failure, so it is not
                    // left running either way.
                    this.Invoke(EndTraceDelegate);
                }
                catch (Exception ex)
                {
                    this.Invoke(new EndTrace(this.OnEndTrace));
                    if (xmla != null && xmla.GetConnectionState(true) == ConnectionState.Open)
                    {
                        xmla.Disconnect();
                    }
                    xmla_session = null;
                    xmla = null;
                    throw ex;
                }
            }
        }

        /// <summary>
        /// Picks trace columns per event class so trc_OnEvent finds the values it reads. Each
        /// progress class gets subclass, object path, object name and text. Current and End also
        /// get IntegerData, which trc_OnEvent passes on for those two classes only. Error gets text
        /// alone, and other classes get no columns.
        /// </summary>
        private void AddAllTraceColumns(TraceEvent te, TraceEventClass tec)
        {
            // Select the columns to gather for each event.
            if (tec == TraceEventClass.ProgressReportBegin)
            {
                te.Columns.Add(TraceColumn.EventSubclass);
                te.Columns.Add(TraceColumn.ObjectPath);
                te.Columns.Add(TraceColumn.ObjectName);
                te.Columns.Add(TraceColumn.TextData);
            }
            if (tec == TraceEventClass.ProgressReportCurrent)
            {
                te.Columns.Add(TraceColumn.EventSubclass);
                te.Columns.Add(TraceColumn.ObjectPath);
                te.Columns.Add(TraceColumn.ObjectName);
                te.Columns.Add(TraceColumn.TextData);
                te.Columns.Add(TraceColumn.IntegerData);
            }
            if (tec == TraceEventClass.ProgressReportEnd)
            {
                te.Columns.Add(TraceColumn.EventSubclass);
                te.Columns.Add(TraceColumn.ObjectPath);
                te.Columns.Add(TraceColumn.ObjectName);
                te.Columns.Add(TraceColumn.TextData);
                te.Columns.Add(TraceColumn.IntegerData);
            }
            if (tec == TraceEventClass.ProgressReportError)
            {
                te.Columns.Add(TraceColumn.EventSubclass);
                te.Columns.Add(TraceColumn.ObjectPath);
                te.Columns.Add(TraceColumn.ObjectName);
                te.Columns.Add(TraceColumn.TextData);
            }
            if (tec == TraceEventClass.Error)
            {
                te.Columns.Add(TraceColumn.TextData);
            }
        }

        private void trc_Stopped(ITrace sender, TraceStoppedEventArgs e)
        {
        }

        /// <summary>
        /// Turns each trace event into UI updates. BeginInvoke queues the call on the form's thread
        /// without waiting, so the trace callback is not held up by the UI. SetNodeDelegate
        /// receives name, path, text, two flags and an integer, and the second flag is true only
        /// for ProgressReportError.
        /// </summary>
        private void trc_OnEvent(object sender, TraceEventArgs e)
        {
            if (e.EventClass == TraceEventClass.ProgressReportBegin)
            {
                // Begin carries an empty text, both flags false and 0 as the integer.
                form.BeginInvoke(form.SetNodeDelegate, new Object[] { e.ObjectName, e.ObjectPath, "", false, false, 0 });
            }
            else if (e.EventClass == TraceEventClass.ProgressReportCurrent)
            {
                // Current reports the event subclass as text together with the IntegerData value.
                form.BeginInvoke(form.SetNodeDelegate, new Object[] { e.ObjectName, e.ObjectPath, e.EventSubclass.ToString(), true, false, e.IntegerData });
            }
            else if (e.EventClass == TraceEventClass.ProgressReportEnd)
            {
                form.BeginInvoke(form.SetNodeDelegate, new Object[] { e.ObjectName, e.ObjectPath, e.TextData, true, false, e.IntegerData });
            }
            else if (e.EventClass == TraceEventClass.ProgressReportError)
            {
                // Progress errors mark the node and are also written to the output pane.
                form.BeginInvoke(form.SetNodeDelegate, new Object[] { e.ObjectName, e.ObjectPath, e.TextData, false, true, 0 });
                form.BeginInvoke(form.SetOutputDelegate, new Object[] { e.TextData });
            }
            else if (e.EventClass == TraceEventClass.Error)
            {
                form.BeginInvoke(form.SetOutputDelegate, new Object[] { e.TextData });
            }
        }

        /// <summary>
        /// Runs the tool variant matching SqlPathVersion with the quoted server and cube database
        /// names as arguments.
        /// </summary>
        private void SetupRitool()
        {
            FormSetup.SetSelectedTreeNode ssn = new FormSetup.SetSelectedTreeNode(this.OnSetSelectedTreeNode);
            if ((bool)this.Invoke(ssn, "Instellen Kubus RI"))
            {
                string cmd = string.Format("\"{0}\" \"{1}\"",
                            m_server_ri,
                            m_olap_ri
                    );
                string ritool = "ritool";

                // Uses the same mapping as SetupProcess: "110" gives ritool2012, "120" gives
                // ritool2014, and anything else gives ritool. The name is passed to Process.Start
                // without a path.
                if (SqlPathVersion == "110")
                {
                    ritool = "ritool2012";
                }
                else if (SqlPathVersion == "120")
                {
                    ritool = "ritool2014";
                }

                Process process = System.Diagnostics.Process.Start(ritool, cmd);
                // WaitForExit blocks the calling thread, so this step finishes only after the tool
                // closes.
                process.WaitForExit();
            }
        }

        /// <summary>
        /// Writes a create script of the cube database to Backup_&lt;cube&gt;.xmla in
        /// backup_location, so SetupVerzamelen must set that field first. A missing database is
        /// skipped without output. Any exception is logged and swallowed so collection goes on.
        /// </summary>
        private void ScriptSSAS()
        {
            try
            {
                string protection_level = "Pkt Privacy";

                // The protection level follows a case-insensitive check for HTTP in the server
                // name: an HTTP endpoint gets Connect, any other server gets Pkt Privacy.
                if (m_server_ri.ToUpper().Contains("HTTP"))
                {
                    protection_level = "Connect";
                }

                // Placeholder 0 leaves Initial Catalog empty, because the database is looked up by
                // name after connecting; placeholder 3 supplies the provider from MSOLAP.
                string cs = String.Format("Provider={3};Cache Authentication=False;Persist Security Info=True;User ID='';Initial Catalog={0};Data Source={1};Impersonation Level=Impersonate;Location=;Mode=ReadWrite;Protection Level={2};Auto Synch Period=20000;Default Isolation Mode=0;Default MDX Visual Mode=0;MDX Compatibility=0;MDX Unique Name Style=0;Non Empty Threshold=0;SQLQueryMode=Calculated;Safety Options=2;Secured Cell Value=0;SQL Compatibility=0;Compression Level=0;Real Time Olap=False;Packet Size=4096",
                                             "",
                                             m_server_ri,
                                             protection_level,
                                             MSOLAP);


                server = new Microsoft.AnalysisServices.Server();
                server.Connect(cs);

                // When m_olap_ri is not among the server's databases, the connection is closed and
                // nothing is written.
                if (!server.Databases.Contains(m_olap_ri))
                {
                    server.Disconnect();
                    server = null;
                    return;
                }

                string backup_file = String.Format("{0}\\Backup_{1}.xmla",
                                        backup_location,
                                        m_olap_ri
                                    );

                Microsoft.AnalysisServices.Database db = server.Databases[m_olap_ri];

                Microsoft.AnalysisServices.Scripter scr = new Microsoft.AnalysisServices.Scripter();

                XmlWriterSettings settings = new XmlWriterSettings();
                settings.OmitXmlDeclaration = true;
                settings.Indent = true;
                            
                // The script is written to a temp file first and then copied over the final file,
                // replacing an older backup of the same name.
                string tmp = System.IO.Path.GetTempFileName() + ".xmla";

                XmlWriter writer = XmlWriter.Create(tmp, settings);

                // ScriptCreate takes an array of objects, which here holds just the one database.
                MajorObject[] mo = new MajorObject[1]; 
                mo[0] = db;

                cs = String.Format("Scripting: {0}",
                                            backup_file
                                           );
                this.Invoke(this.SetOutputDelegate, new Object[] { cs });
                
                scr.ScriptCreate(
                                mo,
                                writer,
                                true
                                );

                // The writer is flushed and closed before the copy so the temp file is complete
                // and no longer held open.
                writer.Flush();
                writer.Close();

                System.IO.File.Copy(tmp, backup_file, true);

                server.Disconnect();
                server = null;
            }
            catch (Exception ex)
            {

                // server is a field, so it is disconnected and reset here to leave no open
                // connection behind for later steps.
                if (server != null)
                {
                    server.Disconnect();
                    server = null;
                }

                string exmsg = string.Format("Script SSAS: {0}",ex.Message);
                this.Invoke(this.SetOutputDelegate, new Object[] { exmsg});
            }
        }

        /// <summary>
        /// Dumps a whole table to Backup_&lt;table&gt;.xml, with its schema in
        /// Backup_&lt;table&gt;.xsd, under backup_location. Errors are logged rather than thrown,
        /// so one failing table does not stop the remaining exports.
        /// </summary>
        private void ExportTable(ref SqlConnection ri_conn, string table_name)
        {
            try
            {
                string backup_file = String.Format("{0}\\Backup_{1}.xml",
                                    backup_location,
                                    table_name
                                );

                string backup_file_schema = String.Format("{0}\\Backup_{1}.xsd",
                                        backup_location,
                                        table_name
                                    );

                string msg = string.Format("Scripting: {0}",
                                    backup_file
                                   );
                this.Invoke(this.SetOutputDelegate, new Object[] { msg });

                SqlDataAdapter da;
                SqlCommand cmd = new SqlCommand();
                // The name is bracket-quoted with each ] doubled, so a]b becomes [a]]b]; a null
                // name becomes [].
                cmd.CommandText = string.Format("select * from [{0}]", (table_name ?? "").Replace("]", "]]"));
                cmd.CommandType = CommandType.Text;
                cmd.Connection = ri_conn;
                da = new SqlDataAdapter(cmd);
                // The table name becomes the row element name that WriteXml uses in the output
                // file.
                DataTable dt = new DataTable(table_name);
                da.Fill(dt);

                // Both writers overwrite existing files. They are closed only after the data and
                // the schema have both been written.
                StreamWriter streamWriter = new StreamWriter(backup_file, false);
                dt.WriteXml(streamWriter);
                StreamWriter streamSchemaWriter = new StreamWriter(backup_file_schema, false);
                dt.WriteXmlSchema(streamSchemaWriter);
                streamWriter.Close();
                streamSchemaWriter.Close();
            }
            catch (Exception ex)
            {
                string exmsg = string.Format("ExportTable: {0}", ex.Message);
                this.Invoke(this.SetOutputDelegate, new Object[] { exmsg });
            }
        }

        /// <summary>
        /// Runs BACKUP DATABASE for db_name into Backup_&lt;name&gt;.bak in backup_location, on
        /// whichever server the given connection points to. Errors are logged and swallowed.
        /// </summary>
        private void BackupDb(ref SqlConnection ri_conn, string db_name)
        {
            try
            {
                // Dollar signs become underscores in the file name, so A$B gives Backup_A_B.bak.
                string backup_file = String.Format("{0}\\Backup_{1}.bak",
                                    backup_location,
                                    db_name.Replace("$","_")
                                );

                string msg = string.Format("Scripting: {0}",
                                    backup_file
                                   );
                this.Invoke(this.SetOutputDelegate, new Object[] { msg });

                SqlCommand cmd = new SqlCommand();
                cmd.Connection = ri_conn;
                cmd.CommandType = CommandType.Text;
                // The database name is bracket-quoted with ] doubled, and the disk path goes in as
                // a parameter rather than as text.
                cmd.CommandText = string.Format("BACKUP DATABASE [{0}] TO DISK = @disk", db_name.Replace("]", "]]"));
                cmd.Parameters.AddWithValue("@disk", backup_file);
                cmd.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                string exmsg = string.Format("BackupDb: {0}", ex.Message);
                this.Invoke(this.SetOutputDelegate, new Object[] { exmsg });
            }
        }

        /// <summary>
        /// Collects relational backups. Selected stored procedures from m_db_ri are scripted
        /// through SMO, fixed tables from both databases and the company's plan tables are
        /// exported, and one more database is backed up. Both connections are closed on success and
        /// on failure, and errors are logged, not rethrown.
        /// </summary>
        private void ScriptSSMS()
        {
            SqlConnection ri_conn = null;
            SqlConnection re_conn = null;

            try
            {
                // SQLConnectionString takes server, database and timeout as placeholders 0, 1 and
                // 2.
                ri_conn = new SqlConnection(string.Format(SQLConnectionString,
                                                        m_server_ri,
                                                        m_db_ri,
                                                        SQLConnectionTimeout
                                                      ));
                ri_conn.Open();
                re_conn = new SqlConnection(string.Format(SQLConnectionString,
                                                        m_server_re,
                                                        m_db_re,
                                                        SQLConnectionTimeout
                                                      ));
                re_conn.Open();

                string file_sql;
                string msg;

                file_sql = string.Format("{0}\\Backup_sp_create.sql", backup_location);

                msg = string.Format("Scripting: {0}",
                                        file_sql
                                       );
                this.Invoke(this.SetOutputDelegate, new Object[] { msg });

                List<SqlSmoObject> procedures = new List<SqlSmoObject>();
                // SMO connects by server name on its own, apart from ri_conn.
                Microsoft.SqlServer.Management.Smo.Server smoServer = new Microsoft.SqlServer.Management.Smo.Server(m_server_ri);
                Microsoft.SqlServer.Management.Smo.Database database = smoServer.Databases[m_db_ri];
                DataTable dt = database.EnumObjects(DatabaseObjectTypes.StoredProcedure);

                foreach (DataRow item in dt.Rows)
                {
                    // Each row's Urn is resolved to a full procedure object so its name and system
                    // flag can be checked.
                    Microsoft.SqlServer.Management.Smo.StoredProcedure sp = (Microsoft.SqlServer.Management.Smo.StoredProcedure)smoServer.GetSmoObject(new Microsoft.SqlServer.Management.Sdk.Sfc.Urn((String)item["Urn"]));
                    if (sp.IsSystemObject) continue;
                    // Only non-system procedures whose name starts with sp_create or equals
                    // sp_update exactly are kept, so a procedure named sp_update_x is skipped.
                    if (sp.Name.StartsWith("sp_create") || sp.Name == "sp_update")
                    {
                        procedures.Add(sp);
                    }
                }

                Microsoft.SqlServer.Management.Smo.Scripter scripter = new Microsoft.SqlServer.Management.Smo.Scripter(smoServer);
                scripter.Options.IncludeHeaders = true;
                scripter.Options.SchemaQualify = true;
                // ToFileOnly together with FileName writes every selected procedure into the one
                // .sql file.
                scripter.Options.ToFileOnly = true;
                scripter.Options.FileName = file_sql;
                scripter.Script(procedures.ToArray());

                // Three tables are read through the ri connection and two through the re
                // connection.
                ExportTable(ref ri_conn, "anaSettings");
                ExportTable(ref ri_conn, "anaPartitions");
                ExportTable(ref ri_conn, "anaSystem");
                ExportTable(ref re_conn, "anaArticles");
                ExportTable(ref re_conn, "anaCompany");
                
                List<string> tabs = new System.Collections.Generic.List<string>();
                SqlCommand cmd = ri_conn.CreateCommand();
                // Matches user tables named pln$<company>$… and leaves out names ending in
                // $Purchase vv or $ItemPlanGroupValue. A null m_company is sent as empty, which
                // gives the pattern pln$$%.
                cmd.CommandText = "select [name] from sysobjects where name like 'pln$' + @company + '$%' and xtype = 'U' and not [name] like '%$Purchase vv' and not [name] like '%$ItemPlanGroupValue'";
                cmd.Parameters.AddWithValue("@company", m_company ?? "");
                SqlDataReader rdr = cmd.ExecuteReader();
                while (rdr.Read())
                {
                    string tab_name = rdr[0] as string;
                    tabs.Add(tab_name);
                }
                // Names are gathered and the reader closed before exporting. An open reader blocks
                // further commands on the same connection unless multiple active result sets are
                // enabled, and every export reuses ri_conn.
                rdr.Close();

                foreach (string tab_name in tabs)
                {
                    ExportTable(ref ri_conn, tab_name);
                }

                // This backup goes through ri_conn, so it runs on the ri server.
                BackupDb(ref ri_conn, "ReportServer$LORROLIO");

                re_conn.Close();
                ri_conn.Close();
            }
            catch (Exception ex)
            {
                // Only open connections are closed, since either one may still be null or unopened
                // when the failure happened.
                if (re_conn != null && re_conn.State == ConnectionState.Open)
                {
                    re_conn.Close();
                }
                if (ri_conn != null && ri_conn.State == ConnectionState.Open)
                {
                    ri_conn.Close();
                }

                string exmsg = string.Format("Script SSMS: {0}", ex.Message);
                this.Invoke(this.SetOutputDelegate, new Object[] { exmsg });
            }
        }

        /// <summary>
        /// Builds the time-stamped backup folder and fills it in order: cube script, relational
        /// scripts and exports, program folder copy, then SSIS packages. ScriptSSAS, ScriptSSMS and
        /// the SSIS block each log their own errors, so a failure there does not stop the next
        /// part.
        /// </summary>
        private void SetupVerzamelen()
        {
            FormSetup.SetSelectedTreeNode ssn = new FormSetup.SetSelectedTreeNode(this.OnSetSelectedTreeNode);
            if ((bool)this.Invoke(ssn, "Verzamelen Backup & Info"))
            {
                // The folder name comes from the current local time in the current culture's
                // format. Colons, dots, slashes, dashes and spaces are replaced by underscores so
                // the result works as a single folder name.
                fmt_time = System.DateTime.Now.ToString().Replace(":", "_").Replace(".", "_").Replace("/", "_").Replace("-", "_").Replace(" ", "_");

                // The parent folder is created first, then the per-run subfolder. backup_location
                // ends up pointing at the subfolder, which the scripting methods below write into.
                backup_location = "C:\\ana\\backup";
                if (!System.IO.Directory.Exists(backup_location))
                {
                    System.IO.Directory.CreateDirectory(backup_location);
                }

                backup_location = string.Format("C:\\ana\\backup\\{0}", fmt_time);
                if (!System.IO.Directory.Exists(backup_location))
                {
                    System.IO.Directory.CreateDirectory(backup_location);
                }

                ScriptSSAS();
                ScriptSSMS();

                // The application folder under Program Files is copied into a subfolder of the
                // backup only when it exists.
                string f_source = System.Environment.GetFolderPath(System.Environment.SpecialFolder.ProgramFiles) + "\\lorrolio\\retailium intelligence";
                string f_dest = backup_location + "\\retailium intelligence";
                string msg = string.Format("Scripting: {0}", f_source);
                this.Invoke(this.SetOutputDelegate, new Object[] { msg });
                if (System.IO.Directory.Exists(f_source))
                {
                    if (!System.IO.Directory.Exists(f_dest))
                    {
                        System.IO.Directory.CreateDirectory(f_dest);
                    }

                    CopyFolder(f_source, f_dest);
                }

                try
                {
                    Microsoft.SqlServer.Dts.Runtime.Application dts = new Microsoft.SqlServer.Dts.Runtime.Application();
                    // The machine name is the part before the last backslash, so HOST\INST gives
                    // HOST. A name with no backslash makes Substring throw, and the catch below
                    // logs that.
                    string str_server = m_server_ri.Substring(0, m_server_ri.LastIndexOf('\\'));
                    // Lists the packages held in the MSDB store of that machine.
                    PackageInfos pkgs = dts.GetDtsServerPackageInfos("MSDB", str_server);
                    foreach (PackageInfo pkg in pkgs)
                    {
                        // Only packages with a nonzero Flags value are exported.
                        if (pkg.Flags != 0)
                        {
                            string file_pkg = string.Format("{0}\\{1}.dtsx", backup_location, pkg.Name);

                            msg = string.Format("Scripting SSIS: {0}",
                                                    file_pkg
                                                   );
                            this.Invoke(this.SetOutputDelegate, new Object[] { msg });

                            // Each package is loaded by folder and name and saved as .dtsx XML
                            // into the backup folder.
                            string pkg_path = string.Format("{0}\\{1}", pkg.Folder, pkg.Name);
                            Package package = dts.LoadFromDtsServer(pkg_path, str_server, null);
                            dts.SaveToXml(file_pkg, package, null);
                        }
                    }
                }
                catch (Exception ex)
                {
                    msg = string.Format("Script SSIS: {0}", ex.Message);
                    this.Invoke(this.SetOutputDelegate, new Object[] { msg });
                }

                // This message is shown even when parts above failed, since those failures were
                // only logged.
                msg = string.Format("Scripting Done.");
                this.Invoke(this.SetOutputDelegate, new Object[] { msg });
            }
        }

        /// <summary>
        /// Deploys the cube from the first NA*.xmla file in the working directory after pointing
        /// its database ID, name and data source at this installation. Exceptions are rethrown
        /// after any open XMLA connection is closed.
        /// </summary>
        private void SetupDeployCube()
        {
            FormSetup.SetSelectedTreeNode ssn = new FormSetup.SetSelectedTreeNode(this.OnSetSelectedTreeNode);
            if ((bool)this.Invoke(ssn, "Creatie Kubus RI"))
            {
                XmlaClient xmla = null;

                try
                {
                    GetInstanceAndMachineName(this.m_server_ri);

                    // With no matching file, files[0] throws and the catch rethrows; with several
                    // matches, the first one in the returned order is used.
                    string[] files = System.IO.Directory.GetFiles(".", "NA*.xmla");

                    XmlDocument document = new XmlDocument();
                    document.Load(files[0]);

                    XPathNavigator documentNode = document.CreateNavigator();
                    // Every XPath below uses the s prefix, so it must map to the engine namespace
                    // of the batch file.
                    XmlNamespaceManager nsmgr = new XmlNamespaceManager(documentNode.NameTable);
                    nsmgr.AddNamespace("s", "http://schemas.microsoft.com/analysisservices/2003/engine");
                    nsmgr.AddNamespace("xsd", "http://www.w3.org/2001/XMLSchema");
                    nsmgr.AddNamespace("xsi", "http://www.w3.org/2001/XMLSchema-instance");
                    nsmgr.AddNamespace("ddl2", "http://schemas.microsoft.com/analysisservices/2003/engine/2");
                    nsmgr.AddNamespace("ddl2_2", "http://schemas.microsoft.com/analysisservices/2003/engine/2/2");
                    nsmgr.AddNamespace("ddl100_100", "http://schemas.microsoft.com/analysisservices/2008/engine/100/100");

                    XPathNavigator aNode = documentNode.SelectSingleNode("/s:Batch/s:Alter/s:Object/s:DatabaseID", nsmgr);
                    if (aNode != null)
                    {
                        aNode.SetValue(m_olap_ri);
                    }
                    
                    // Without a Database definition under Batch/Alter, the method returns with
                    // nothing deployed and no message.
                    XPathNavigator dbNode = documentNode.SelectSingleNode("/s:Batch/s:Alter/s:ObjectDefinition/s:Database", nsmgr);
                    if (dbNode == null)
                    {
                        return;
                    }

                    // The definition's ID and Name are set to m_olap_ri so they match the
                    // DatabaseID set above.
                    aNode = dbNode.SelectSingleNode("s:ID", nsmgr);
                    if (aNode != null)
                    {
                        aNode.SetValue(m_olap_ri);
                    }

                    aNode = dbNode.SelectSingleNode("s:Name", nsmgr);
                    if (aNode != null)
                    {
                        aNode.SetValue(m_olap_ri);
                    }

                    string cs;
                    string server_cs;
                    // The cube reads from m_server_re for a stand-alone setup without replication
                    // and from m_server_ri otherwise; the catalog is m_db_ri in both cases.
                    if (m_type_server == RITypeServer.RIStandAloneWithoutReplication)
                    {
                        server_cs = m_server_re;
                    }
                    else
                    {
                        server_cs = m_server_ri;
                    }

                    // Uses Windows authentication via SSPI, with the provider taken from SQLNCLI.
                    cs = String.Format("Provider={2};Data Source={0};Integrated Security=SSPI;Initial Catalog={1}",
                                                server_cs,
                                                m_db_ri,
                                                SQLNCLI
                                            );
                    // SelectSingleNode returns the first match, so only the first data source's
                    // connection string is replaced.
                    aNode = dbNode.SelectSingleNode("s:DataSources/s:DataSource/s:ConnectionString", nsmgr);
                    if (aNode != null)
                    {
                        aNode.SetValue(cs);
                    }


                    // When editionNumber is 2, the cube with ID Logistics has its Name set to
                    // Logistics, and every translation and perspective block is removed from the
                    // document.
                    if (editionNumber == 2)
                    {
                        this.Invoke(this.SetOutputDelegate, new Object[] { "Prepare for Standard Edition :" });
                        this.Invoke(this.SetOutputDelegate, new Object[] { "Update Cube."});
                        aNode = documentNode.SelectSingleNode("//s:Cube[s:ID = \"Logistics\"]/s:Name", nsmgr);
                        if (aNode != null)
                        {
                            aNode.SetValue("Logistics");
                        }
                        this.Invoke(this.SetOutputDelegate, new Object[] { "Ripping Translations." });
                        XPathNodeIterator itNode = documentNode.Select("//s:Translations", nsmgr);
                        // DeleteSelf invalidates the iterator, so the query is run again after
                        // each deletion. The loop ends once the query finds no more nodes.
                        while (itNode.MoveNext())
                        {
                            itNode.Current.DeleteSelf();
                            itNode = documentNode.Select("//s:Translations", nsmgr);
                        }
                        itNode = documentNode.Select("//s:UnknownMemberTranslations", nsmgr);
                        while (itNode.MoveNext())
                        {
                            itNode.Current.DeleteSelf();
                            itNode = documentNode.Select("//s:UnknownMemberTranslations", nsmgr);
                        }
                        itNode = documentNode.Select("//s:AllMemberTranslations", nsmgr);
                        while (itNode.MoveNext())
                        {
                            itNode.Current.DeleteSelf();
                            itNode = documentNode.Select("//s:AllMemberTranslations", nsmgr);
                        }
                        this.Invoke(this.SetOutputDelegate, new Object[] { "Ripping Perspectives." });
                        itNode = documentNode.Select("//s:Perspectives", nsmgr);
                        while (itNode.MoveNext())
                        {
                            itNode.Current.DeleteSelf();
                            itNode = documentNode.Select("//s:Perspectives", nsmgr);
                        }
                        this.Invoke(this.SetOutputDelegate, new Object[] { "Prepare for Standard Edition.  Done." });
                    }

                    // The edited document is saved to a temp file and read back as text to form
                    // the command.
                    String tmp = System.IO.Path.GetTempFileName() + ".xmla";
                    document.Save(tmp);

                    xmla = new XmlaClient();
                    xmla.Connect(this.m_server_ri);
                    // The session ID is kept in the shared field while the batch runs and is
                    // cleared afterwards.
                    xmla_session = xmla.SessionID;

                    cs = String.Format("Deploying new project.");
                    this.Invoke(this.SetOutputDelegate, new Object[] { cs });

                    string cmd = File.ReadAllText(tmp);
                    string strResult = xmla.Send(cmd, null);
                    // A reply containing Error is shown in full but raises no exception, so the
                    // step still finishes normally.
                    if (strResult.Contains("Error"))
                    {
                        cs = strResult;
                    }
                    else
                    {
                        cs = String.Format("Deploying new project.  Done.");
                    }

                    this.Invoke(this.SetOutputDelegate, new Object[] { cs });
                    xmla_session = null;
                    xmla.Disconnect();

                }
                catch (Exception ex)
                {
                    // The client is disconnected only if it was created and is still open.
                    if (xmla != null && xmla.GetConnectionState(true) == ConnectionState.Open)
                    {
                        xmla.Disconnect();
                    }
                    throw ex;
                }
            }
        }
    }
}
