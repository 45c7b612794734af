/*
 * Brings a reporting database and its Analysis Services project up to date. It carries customized
 * objects from the existing cube database into a new project definition. It installs stored
 * procedures from .sql files, runs a post-processing package and a snapshot tool, and rebuilds
 * views, procedures and indexes. Each Setup step first asks the UI thread through Invoke to select
 * its tree node and stops if that returns false. Progress and errors go back to the form through
 * its delegates. Procedures are copied to _tmp names by CopySP and PrepareSP, run from there and
 * then dropped. Connections are closed on the exception path before the exception is rethrown.
 */
using System;
using System.Windows.Forms;
using System.Threading;
using System.IO;
using System.Text;
using System.Data.SqlClient;
using Microsoft.AnalysisServices;
using System.Xml;
using System.Xml.XPath;
using MRG.Controls.UI;
using System.Data;
using Microsoft.Win32;
using System.Diagnostics;
using System.Management;

namespace risetup
{
    partial class FormSetup
    {
        #region Definitions
        /// <summary>
        /// Scripts the existing cube database m_olap_ri to a temporary XMLA file and keeps a
        /// timestamped copy of it. Every element annotated with an Annotation named "Maatwerk" is
        /// then copied into nav_new: a node with the same ID path is replaced, or the element is
        /// appended under its parent path. Returns false if the database is absent or anything
        /// throws, and true otherwise. nav_new must be editable, because OuterXml is assigned and
        /// AppendChild is called on nodes selected from it.
        /// </summary>
        private bool ScriptCurrentAndMergeWithNewProject(XPathNavigator nav_new)
        {
            string conn_str;

            try
            {
                // Geen Integratid security denemen bij HTTP
                string privacy_level = "Pkt Privacy";
                if (m_server_ri.ToUpper().Contains("HTTP"))
                {
                    privacy_level = "Connect";
                }

                // Placeholders: {0} catalog, {1} data source, {2} protection level, {3} provider
                // name held in MSOLAP.
                const string conn_temp = @"Provider={3};Cache Authentication=False;Persist Security Info=True;User ID='';Initial Catalog={0};Data Source={1};Impersonation Level=Impersonate;Location=;Mode=ReadWrite;Protection Level={2};Auto Synch Period=20000;Default Isolation Mode=0;Default MDX Visual Mode=0;MDX Compatibility=0;MDX Unique Name Style=0;Non Empty Threshold=0;SQLQueryMode=Calculated;Safety Options=2;Secured Cell Value=0;SQL Compatibility=0;Compression Level=0;Real Time Olap=False;Packet Size=4096";
                // Initial Catalog is left empty.
                conn_str = string.Format(conn_temp, "", m_server_ri, privacy_level, MSOLAP);

                // Kept in the shared server field so the catch block can disconnect it whichever
                // step fails.
                server = new Server();
                server.Connect(conn_str);

                // If the database does not exist, nothing is scripted and nav_new is left
                // untouched.
                if (server.Databases.Contains(m_olap_ri))
                {
                    Database sourcedatabase = server.Databases[m_olap_ri];

                    Scripter scripter = new Scripter();

                    // specify where to write the script and what its going to look like...
                    XmlWriterSettings settings = new XmlWriterSettings();
                    settings.OmitXmlDeclaration = true;
                    settings.Indent = true;

                    // The script is written to the temp name with ".xmla" appended; this same path
                    // is loaded again below for the merge.
                    string file = Path.GetTempFileName() + ".xmla";
                    XmlWriter writer = XmlWriter.Create(file, settings);

                    MajorObject[] objs = new MajorObject[] { sourcedatabase };
                    // first lets script out the structure...

                    conn_str = string.Format("Scripting current project.");
                    this.Invoke(SetOutputDelegate, new object[] { conn_str });

                    // Writes a Create script for the whole database, which becomes the source of
                    // the customized elements.
                    scripter.ScriptCreate(objs, writer, true);
                    writer.Flush();
                    writer.Close();

                    // Turns the culture-formatted current time into a file-name-safe string by
                    // replacing ':', '.', '/', '-' and spaces with underscores.
                    string d_str = DateTime.Now.ToString().Replace(":", "_").Replace(".", "_").Replace("/", "_").Replace("-", "_").Replace(" ", "_");
                    conn_str = string.Format("C:\\ana\\Backup_NA_{0}.xmla", d_str);
                    // The folder C:\ana must exist; otherwise File.Copy throws, the catch reports
                    // the message and the method returns false before any merge.
                    File.Copy(file, conn_str, true);

                    // The server is released before merging, because the merge works only on the
                    // scripted file.
                    server.Disconnect();
                    server = null;

                    // now check for changes ...
                    XmlDocument doc = new XmlDocument();

                    StringBuilder results = new StringBuilder();
                    results.ToString();
                    doc.Load(file);
                    XPathNavigator nav_current = doc.CreateNavigator();

                    XmlNamespaceManager nsmgr = new System.Xml.XmlNamespaceManager(nav_current.NameTable);
                    // The "s" prefix binds the engine namespace that every XPath query in the
                    // merge uses.
                    nsmgr.AddNamespace("s", "http://schemas.microsoft.com/analysisservices/2003/engine");
                    nsmgr.AddNamespace("xsd", "http://www.w3.org/2001/XMLSchema");
                    nsmgr.AddNamespace("xsi", "http://www.w3.org/2001/XMLSchema-instance");
                    nsmgr.AddNamespace("ddl2", "http://schemas.microsoft.com/analysisservices/2003/engine/2");
                    nsmgr.AddNamespace("ddl2_2", "http://schemas.microsoft.com/analysisservices/2003/engine/2/2");
                    nsmgr.AddNamespace("ddl100_100", "http://schemas.microsoft.com/analysisservices/2008/engine/100/100");

                    // Finds each Annotation whose Name child is "Maatwerk"; the annotated object
                    // is two levels up, Annotation inside Annotations inside the object.
                    XPathNodeIterator iter_changes = nav_current.Select("//s:Annotation[s:Name = \"Maatwerk\"]", nsmgr);
                    if (iter_changes != null)
                    {
                        while (iter_changes.MoveNext())
                        {
                            // Climbs from the Annotation element through its Annotations container
                            // to the annotated object itself.
                            iter_changes.Current.MoveToParent();
                            iter_changes.Current.MoveToParent();
                            // The clone is walked upward to build the ancestor path, while
                            // iter_changes.Current stays on the annotated object that is copied
                            // below.
                            XPathNodeIterator iter_changes_index = iter_changes.Clone();
                            string select_path = "/s:" + iter_changes_index.Current.Name;
                            string xpath_current = "";
                            // Prepends one step per ancestor until Database is reached. Example: a
                            // Cube with ID "C1" inside Cubes inside Database gives
                            // "//s:Database/s:Cubes" as the parent path and
                            // "//s:Database/s:Cubes/s:Cube[s:ID = "C1"]" as the full path.
                            while (iter_changes_index.Current.MoveToParent())
                            {
                                // The root node has an empty name and adds no step.
                                if (iter_changes_index.Current.Name.Length > 0)
                                {
                                    XPathNavigator node = iter_changes_index.Current.SelectSingleNode("s:ID", nsmgr);
                                    // Database gets no ID predicate, so the path matches the new
                                    // project's database whatever its ID; ancestors without an ID
                                    // child also get a bare step.
                                    if (node != null && iter_changes_index.Current.Name != "Database")
                                    {
                                        string select = "/s:" + iter_changes_index.Current.Name + string.Format("[s:ID = \"{0}\"]", node.Value);
                                        xpath_current = select + xpath_current;
                                    }
                                    else
                                    {
                                        xpath_current = "/s:" + iter_changes_index.Current.Name + xpath_current;
                                    }
                                    if (iter_changes_index.Current.Name == "Database")
                                    {
                                        // The extra slash makes the path start with "//", so
                                        // Database is found at any depth inside the scripted
                                        // Batch/Create wrapper.
                                        xpath_current = "/" + xpath_current;
                                        break;
                                    }
                                }
                            }

                            // Annotated objects without an s:ID child are skipped and not merged.
                            XPathNavigator node_current = iter_changes.Current.SelectSingleNode("s:ID", nsmgr);
                            if (node_current != null)
                            {
                                select_path += string.Format("[s:ID = \"{0}\"]", node_current.Value);
                                string xpath_select = xpath_current + select_path;

                                // The object already exists in the new project, so its whole
                                // element is overwritten with the customized current version.
                                node_current = nav_new.SelectSingleNode(xpath_select, nsmgr);
                                if (node_current != null)
                                {
                                    node_current.OuterXml = iter_changes.Current.OuterXml;
                                    conn_str = string.Format("MERGE: Modify {0}.", xpath_select);
                                    this.Invoke(SetOutputDelegate, new object[] { conn_str });
                                }
                                else
                                {
                                    // If the object is new, it is appended under the parent path;
                                    // if that parent is also missing in nav_new, the element is
                                    // not carried over.
                                    node_current = nav_new.SelectSingleNode(xpath_current, nsmgr);
                                    if (node_current != null)
                                    {
                                        node_current.AppendChild(iter_changes.Current.OuterXml);
                                        conn_str = string.Format("MERGE: Append {0}.", xpath_select);
                                        this.Invoke(SetOutputDelegate, new object[] { conn_str });
                                    }
                                }
                            }
                        }
                    }

                    conn_str = string.Format("Scripting current project.  Done.");
                    this.Invoke(SetOutputDelegate, new object[] { conn_str });
                }
                else
                {
                    if (server != null)
                    {
                        server.Disconnect();
                        server = null;
                    }
                    return false;
                }
            }
            catch (Exception ex)
            {
                // Reached on connect failures, a missing backup folder, or an edit on a navigator
                // that cannot be changed; the message is reported and false is returned.
                if (server != null)
                {
                    server.Disconnect();
                    server = null;
                }
                conn_str = string.Format("ScriptCurrentASProject: {0}", ex.Message);
                this.Invoke(SetOutputDelegate, new object[] { conn_str });
                return false;
            }

            return true;
        }

        /// <summary>
        /// Doubles single quotes so the value can sit inside a '...' T-SQL literal, e.g. a'b
        /// becomes a''b. Null stays null, which string.Format renders as an empty string.
        /// </summary>
        private static string EscapeSqlLiteral(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// Runs the company's post-processing SSIS package from msdb through DTExec, drops views,
        /// and runs sp_update through temporary copies that are dropped afterwards. Exceptions
        /// close the connection and are rethrown to the caller.
        /// </summary>
        private void SetupPostProcessing()
        {
            SetSelectedTreeNode handler = new SetSelectedTreeNode(OnSetSelectedTreeNode);
            if (!(bool)this.Invoke(handler, new Object[] { "Uitvoeren Naverwerking RI" }))
            {
                return;
            }

            SqlConnection conn = null;

            // In stand-alone mode without replication, the RI database is reached through the RE
            // server name; the other Setup steps choose the server the same way.
            string ri_server_name = m_server_ri;
            if (m_type_server == RITypeServer.RIStandAloneWithoutReplication)
            {
                ri_server_name = m_server_re;
            }

            try
            {
                GetInstanceAndMachineName(m_server_ri);

                // Format arguments are the server, the database and the timeout, in that order.
                string conn_str = String.Format(SQLConnectionString, ri_server_name, m_db_ri, SQLConnectionTimeout);
                conn = new SqlConnection(conn_str);
                conn.Open();

                string version = SqlPathVersion;

                string DTExec;
                // m_architecture 0 selects "Program Files", any other value "Program Files (x86)";
                // with SqlPathVersion "110" the path ends in \110\DTS\Binn\DTExec.exe.
                if (m_architecture == 0)
                {
                    DTExec = string.Format(@"C:\Program Files\Microsoft SQL Server\{0}\DTS\Binn\DTExec.exe", version);
                }
                else
                {
                    DTExec = string.Format(@"C:\Program Files (x86)\Microsoft SQL Server\{0}\DTS\Binn\DTExec.exe", version);
                }

                string dts;
                // Example: database "RI" and company "C1" give /dt "\MSDB\PostProcessing - RI -
                // C1" on the server named by machineName.
                dts = string.Format("/server {0} /dt \"\\MSDB\\PostProcessing - {1} - {2}\"", machineName, m_db_ri, m_company);
                Run(@DTExec, dts, false, null);

                string query = SQLDropViews;
                RunQuery(conn, query);

                // The _tmp copies are what RunQueryEdit runs first; both are dropped again once it
                // returns.
                CopySP(conn, "sp_create", "sp_create_tmp");
                CopySP(conn, "sp_update", "sp_update_tmp");
                PrepareSP(conn);

                string query_tmp = "";
                query = "";
                // Dedicated and stand-alone setups pass the RE server and database to sp_update;
                // the other types pass the RI ones. The company is always the third argument.
                if (m_type_server == RITypeServer.RERIDedicated || m_type_server == RITypeServer.RIStandAloneWithoutReplication)
                {
                    query_tmp = string.Format("sp_update_tmp '{0}', '{1}', '{2}'", EscapeSqlLiteral(m_server_re), EscapeSqlLiteral(m_db_re), EscapeSqlLiteral(m_company));
                    query = string.Format("sp_update '{0}', '{1}', '{2}'", EscapeSqlLiteral(m_server_re), EscapeSqlLiteral(m_db_re), EscapeSqlLiteral(m_company));
                }
                else
                {
                    query_tmp = string.Format("sp_update_tmp '{0}', '{1}', '{2}'", EscapeSqlLiteral(m_server_ri), EscapeSqlLiteral(m_db_ri), EscapeSqlLiteral(m_company));
                    query = string.Format("sp_update '{0}', '{1}', '{2}'", EscapeSqlLiteral(m_server_ri), EscapeSqlLiteral(m_db_ri), EscapeSqlLiteral(m_company));
                }

                RunQueryEdit(conn, query_tmp, query);
                RunQuery(conn, "if not object_id('sp_create_tmp') is null drop proc [sp_create_tmp]");
                RunQuery(conn, "if not object_id('sp_update_tmp') is null drop proc [sp_update_tmp]");
                conn.Close();

                form.Invoke(this.SetOutputDelegate, new Object[] { "PostProcessing. done." });
            }
            catch (Exception e)
            {
                // Only an open connection is closed, because the failure may have happened before
                // or during Open.
                if (conn != null && conn.State == System.Data.ConnectionState.Open)
                {
                    conn.Close();
                }
                throw e;
            }
        }

        /// <summary>
        /// Runs an external snapshot builder for the RI database and blocks the background thread
        /// until it exits. SqlPathVersion "110" selects Buildsnapshot2012, "120" selects
        /// Buildsnapshot2014, and any other value selects Buildsnapshot.
        /// </summary>
        private void SetupBuildSnapshot()
        {
            SetSelectedTreeNode handler = new SetSelectedTreeNode(OnSetSelectedTreeNode);
            if (!(bool)this.Invoke(handler, new Object[] { "Aanmaken Voorraadketting RI" }))
            {
                return;
            }

            string ri_server_name = m_server_ri;
            if (m_type_server == RITypeServer.RIStandAloneWithoutReplication)
            {
                ri_server_name = m_server_re;
            }

            // Each argument is quoted so that server, database or company names containing spaces
            // reach the tool as single arguments.
            string param = string.Format("\"{0}\" \"{1}\" \"{2}\"", ri_server_name, m_db_ri, m_company);
            string  exe = "Buildsnapshot";
            if (SqlPathVersion == "110")
            {
                exe = "Buildsnapshot2012";
            }
            else if (SqlPathVersion == "120")
            {
                exe = "Buildsnapshot2014";
            }

            // Started by bare name, so the executable must be found in the working directory or on
            // the search path.
            Process p = Process.Start(exe, param);
            p.WaitForExit();

            form.Invoke(this.SetOutputDelegate, new Object[] { "Buildsnapshot. done." });
        }

        /// <summary>
        /// Reads a .sql file into one CRLF-joined string. The first line containing from
        /// (case-insensitive) has it removed and to put at the start of the line, so "ALTER PROC
        /// dbo.x" with from "ALTER PROC" and to "CREATE PROC" becomes "CREATE PROC dbo.x". With
        /// customizations given, marker lines and blocks are replaced by stored text, and unknown
        /// keys raise a warning on the form.
        /// </summary>
        private string ReadSP(string path, string from, string to, Customizations customizations, bool checkunused = false)
        {
            string result = "";
            string custom = "";
            bool bCustomContinue = false;

            StreamReader fileReader = File.OpenText(path);
            bool bReplace = true;

            while (fileReader.Peek() >= 0)
            {
                string line = fileReader.ReadLine();
                // Replacement stops after the first line containing either from or to, so only the
                // procedure header is switched.
                if (bReplace)
                {
                    int pos = line.IndexOf(from, StringComparison.CurrentCultureIgnoreCase);
                    if (pos != -1)
                    {
                        bReplace = false;
                        line = to + line.Remove(pos, from.Length);
                    }
                    pos = line.IndexOf(to, StringComparison.CurrentCultureIgnoreCase);
                    if (pos != -1)
                    {
                        bReplace = false;
                    }
                }

                if (customizations != null)
                {
                    // A "--[@@...]" marker line is replaced wholesale by the stored line for the
                    // same key; the key runs from "--[@@" up to and including the next "]".
                    int pos = line.IndexOf("--[@@", StringComparison.CurrentCultureIgnoreCase);
                    if (pos != -1)
                    {
                        int endpos = line.IndexOf("]", pos, StringComparison.CurrentCultureIgnoreCase);
                        if (endpos != -1)
                        {
                            string key = line.Substring(pos, endpos - pos + 1);
                            if (key != null)
                            {
                                if ((custom = customizations.Get(key)) != null)
                                {
                                    // Stored text is added as is, with no line break appended.
                                    result += custom;
                                    continue;
                                }
                                else
                                {
                                    string msg = string.Format("Waarschuwing.  Onbepaald maatwerk gevonden: {0}.", key);
                                    form.Invoke(new SetOutputError(OnSetOutputError), new object[] { msg, false });
                                }
                            }
                        }
                    }
                    // For a "--@@begin" line, the key runs from the first "[" to the first "]". If
                    // stored text exists, the file's own block lines are skipped until "--@@end".
                    pos = line.IndexOf("--@@begin", StringComparison.CurrentCultureIgnoreCase);
                    if (pos != -1)
                    {
                        custom = "";
                        string key;
                        pos = line.IndexOf("[", StringComparison.CurrentCultureIgnoreCase);
                        if (pos != -1)
                        {
                            int endpos = line.IndexOf("]", StringComparison.CurrentCultureIgnoreCase);
                            if (endpos != -1)
                            {
                                key = line.Substring(pos, endpos - pos + 1);
                                if (key != null)
                                {
                                    if ((custom = customizations.Get(key)) != null)
                                    {
                                        bCustomContinue = true;
                                    }
                                    else
                                    {
                                        string msg = string.Format("Waarschuwing.  Onbepaald maatwerk gevonden: {0}.", key);
                                        form.Invoke(new SetOutputError(OnSetOutputError), new object[] { msg, false });
                                    }
                                }
                            }
                        }
                    }

                    pos = line.IndexOf("--@@end", StringComparison.CurrentCultureIgnoreCase);
                    if (pos != -1)
                    {
                        bCustomContinue = false;
                        // At the end marker the stored block, which holds its own begin and end
                        // lines, takes the place of the skipped block.
                        line = custom;
                        custom = "";
                        result += line;
                        continue;
                    }

                    if (bCustomContinue)
                    {
                        continue;
                    }
                }

                result += line + "\r\n";
            }
            if (customizations != null)
            {
                // With checkunused, keys that were loaded but never matched are reported as one
                // warning.
                if (checkunused)
                {
                    string unused = customizations.GetUnused();
                    if (unused != null) 
                    {
                        string msg = string.Format("Waarschuwing.  Onbepaald maatwerk gevonden: \r\n{0}.", unused);
                        form.Invoke(new SetOutputError(OnSetOutputError), new object[] { msg, false });
                    }
                }
            }

            fileReader.Close();
            return result;
        }

        /// <summary>
        /// Installs one procedure from file_sp. An existing procedure whose name contains "_mw" is
        /// kept as is and counts as success; any other existing one is renamed to
        /// sav_&lt;name&gt;_&lt;timestamp&gt;, e.g. sav_sp_create_&lt;timestamp&gt;. The file is
        /// then run twice, once with ALTER PROC turned into CREATE PROC and once the other way
        /// round, so it installs whichever keyword the file uses. The result is false only if both
        /// runs fail.
        /// </summary>
        private bool InstallSP(SqlConnection conn, string file_sp, string name_sp)
        {
            Customizations customizations = null;

            string query = string.Format("select * from sysobjects where name like '{0}'", EscapeSqlLiteral(name_sp));
            bool exists = RunQueryCountRecords(conn, query) > 0;
            if (exists)
            {
                if (name_sp.Contains("_mw"))
                {
                    return true;
                }
                string d_str = DateTime.Now.ToString().Replace(":", "_").Replace(".", "_").Replace("/", "_").Replace("-", "_").Replace(" ", "_");
                // Uses the same underscore timestamp format as the XMLA backup, so each rename
                // gets a distinct name.
                RunQuery(conn, string.Format("sp_rename '{0}', 'sav_{0}_{1}'", EscapeSqlLiteral(name_sp), d_str));
            }

            string spins = ReadSP(file_sp, "ALTER PROC", "CREATE PROC", customizations, true);
            bool resInsAlt = RunQuerySilent(conn, spins);

            spins = ReadSP(file_sp, "CREATE PROC", "ALTER PROC", customizations);
            bool resInsCre = RunQuerySilent(conn, spins);

            // geen fout bij ALTER of CREATE.
            if (!resInsAlt && !resInsCre)
            {
                return false;
            }
            return true;
        }

        private Customizations LoadCustomazationsSP(SqlConnection conn, string name_sp)
        {
            // Closing brackets are doubled so the name stays one bracketed identifier.
            string query = string.Format("sp_helptext [{0}]", name_sp == null ? null : name_sp.Replace("]", "]]"));

            SqlCommand comm = new SqlCommand(query, conn);
            SqlDataReader reader = comm.ExecuteReader();

            string line = "";
            string custom = "";
            bool bCustom = false;

            string key = "";

            Customizations customizations = new Customizations();
            while (reader.Read())
            {
                line = (string)reader[0];

                int pos = line.IndexOf("--[@@", StringComparison.CurrentCultureIgnoreCase);
                if (pos != -1)
                {
                    int endpos = line.IndexOf("]", pos, StringComparison.CurrentCultureIgnoreCase);
                    if (endpos != -1)
                    {
                        key = line.Substring(pos, endpos - pos + 1);
                        customizations.Add(key, line);
                    }
                }

                pos = line.IndexOf("--@@begin", StringComparison.CurrentCultureIgnoreCase);
                if (pos != -1)
                {
                    bCustom = true;
                    custom = "";
                    pos = line.IndexOf("[", StringComparison.CurrentCultureIgnoreCase);
                    if (pos != -1)
                    {
                        // The first "]" on the line is taken; if the line has no brackets, the key
                        // from an earlier marker is kept.
                        int endpos = line.IndexOf("]", StringComparison.CurrentCultureIgnoreCase);
                        if (endpos != -1)
                        {
                            key = line.Substring(pos, endpos - pos + 1);
                        }
                    }
                }
                // Checked after the begin test and before the end test, so both marker lines end
                // up in the stored block.
                if (bCustom)
                {
                    custom += line;
                }

                pos = line.IndexOf("--@@end", StringComparison.CurrentCultureIgnoreCase);
                if (pos != -1)
                {
                    bCustom = false;
                    customizations.Add(key, custom);
                    custom = "";
                }
            }
            reader.Close();
            return customizations;
        }

        /// <summary>
        /// Drops leftover tables, then installs the procedures in a fixed order, each only if the
        /// one before succeeded. sp_create_benchmark is skipped when its file is missing, and any
        /// other sp_create_*.sql file in the working directory is installed afterwards. On the
        /// first failure the file and message go to SqlErrorDelegate, the thread waits, and the
        /// whole chain is retried from the start. The method returns only on full success, or after
        /// a wait once the background worker has a cancellation pending.
        /// </summary>
        private void SetupSpRI()
        {
            SetSelectedTreeNode handler = new SetSelectedTreeNode(OnSetSelectedTreeNode);
            if (!(bool) this.Invoke(handler, new Object[] { "Instellen Stored Procedures RI" }))
            {
                return;
            }

            SqlConnection conn = null;
            
            try
            {
                string ri_server_name = m_server_ri;
                if (m_type_server == RITypeServer.RIStandAloneWithoutReplication)
                {
                    ri_server_name = m_server_re;
                }

                string conn_str = String.Format(SQLConnectionString, ri_server_name, m_db_ri, SQLConnectionTimeout);
                conn = new SqlConnection(conn_str);
                conn.Open();

                // verwijder nog de meldingstabel vanuit de oude SSIS-packages
                string qry = string.Format(SQLDropUnusedTables, m_company);
                SqlCommand comm = new SqlCommand(qry, conn);
                comm.ExecuteNonQuery();

                string file = "";
                string spname = "";
                do
                {
                    spname = "sp_create_pln"; file = spname + ".sql";
                    if (InstallSP(conn, file, spname))
                    {
                        spname = "sp_create_lts"; file = spname + ".sql";
                        if (InstallSP(conn, file, spname))
                        {
                            spname = "sp_create_indexes"; file = spname + ".sql";
                            if (InstallSP(conn, file, spname))
                            {
                                spname = "sp_create"; file = spname + ".sql";
                                if (InstallSP(conn, file, spname))
                                {
                                    spname = "sp_update"; file = spname + ".sql";
                                    if (InstallSP(conn, file, spname))
                                    {
                                        spname = "sp_create_mw"; file = spname + ".sql";
                                        if (InstallSP(conn, file, spname))
                                        {
                                            spname = "sp_create_mw_dim"; file = spname + ".sql";
                                            if (InstallSP(conn, file, spname))
                                            {
                                                spname = "sp_create_mw_indexes"; file = spname + ".sql";
                                                if (InstallSP(conn, file, spname))
                                                {
                                                    spname = "sp_create_benchmark"; file = spname + ".sql";
                                                    if (!File.Exists(file) || InstallSP(conn, file, spname))
                                                    {
                                                        bool failed = false;
                                                        // GetFiles with "." returns paths like
                                                        // ".\sp_create_x.sql", which is why the skip list
                                                        // compares lowercased names with that prefix.
                                                        string[] fileEntries = Directory.GetFiles(".", "sp_create_*.sql");
                                                        foreach (string s in fileEntries)
                                                        {
                                                            string low = s.ToLower();
                                                            if (low == ".\\sp_create_pln.sql" || low == ".\\sp_create_lts.sql" || low == ".\\sp_create_indexes.sql" || low == ".\\sp_create.sql"
                                                                || low == ".\\sp_create_mw.sql" || low == ".\\sp_create_mw_dim.sql" || low == ".\\sp_create_mw_indexes.sql"
                                                                || low == ".\\sp_create_benchmark.sql")
                                                            {
                                                                continue;
                                                            }
                                                            file = s;
                                                            // The procedure name is the file name without the ".\" prefix.
                                                            spname = Path.GetFileNameWithoutExtension(file);
                                                            if (!InstallSP(conn, file, spname))
                                                            {
                                                                failed = true;
                                                                break;
                                                            }
                                                        }
                                                        if (!failed)
                                                        {
                                                            return;
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }

                    // file still names the script whose InstallSP call failed, because it is set
                    // before each call.
                    conn_str = string.Format("Fout gevonden in {0}.\r\nLos de fout op.", file);
                    form.Invoke(form.SqlErrorDelegate, new Object[] { file, conn_str });

                    // A fresh event is created for each failure and published in the shared
                    // waitHandles field; the wait ends only when something sets it through that
                    // field.
                    waitHandles = new WaitHandle[]
                        {
                            new AutoResetEvent(false)
                        };
                    WaitHandle.WaitAll(waitHandles);
                } while (!backgroundWorker.CancellationPending);
            }
            catch (Exception e)
            {
                if (conn != null && conn.State == System.Data.ConnectionState.Open)
                {
                    conn.Close();
                }
                throw e;
            }
        }

        /// <summary>
        /// Does the main database build chosen by m_template. "Replicatie Artikelen Herstellen"
        /// stops unless m_replication_articles_init is set. "Update Installatie" first drops the
        /// ana tables, reporting errors without stopping. "Replicatie Artikelen Vrijgeven" releases
        /// chosen replication articles on the RE server and returns. Every other template runs the
        /// rebuild loop over settings, views, procedures and indexes.
        /// </summary>
        private void SetupDbRI()
        {
            SetSelectedTreeNode handler = new SetSelectedTreeNode(OnSetSelectedTreeNode);
            if (!(bool)this.Invoke(handler, new Object[] { "Instellen Database RI" }))
            {
                return;
            }

            if (m_template == "Replicatie Artikelen Herstellen" && !m_replication_articles_init)
            {
                return;
            }

            SqlConnection conn = null;
            SqlConnection connre = null;
            SqlDataReader sqlreader = null;
            try
            {
                string ri_server_name = m_server_ri;
                if (m_type_server == RITypeServer.RIStandAloneWithoutReplication)
                {
                    ri_server_name = m_server_re;
                }

                string conn_str = String.Format(SQLConnectionString, ri_server_name, m_db_ri, SQLConnectionTimeout);
                conn = new SqlConnection(conn_str);
                conn.Open();

                if (m_template == "Update Installatie")
                {
                    try
                    {
                        SqlCommand sqlComm = conn.CreateCommand();
                        sqlComm.CommandText = queryDropAnaTables;
                        sqlComm.ExecuteNonQuery();
                        form.Invoke(new SetOutput(OnSetOutput), new Object[] { "[ana$...$*] tabellen verwijderd !" });
                    }
                    catch (Exception ex)
                    {
                        form.Invoke(form.SetOutputDelegate, new Object[] { ex.Message });
                    }
                }

                if (m_template == "Replicatie Artikelen Vrijgeven")
                {
                    // The RE connection is opened before the type check and closed on every early
                    // return below.
                    connre = new SqlConnection(String.Format(SQLConnectionString, m_server_re, m_db_re, SQLConnectionTimeout));
                    connre.Open();

                    if (m_type_server != RITypeServer.RIStandAloneWithoutReplication)
                    {
                        form.Invoke(new SetOutput(OnSetOutput), new Object[] { "Geen stand-alone omgeving !" });
                        connre.Close();
                        conn.Close();
                        return;
                    }

                    publications_collection.Clear();
                    conn_str = SQLGetPublications;
                    SqlCommand sqlComm = new SqlCommand(conn_str, connre);
                    sqlreader = sqlComm.ExecuteReader();

                    while (sqlreader.Read())
                    {
                        publications_collection.Add(sqlreader[0] as string);
                    }
                    sqlreader.Close();

                    // An empty string from the publication dialog ends the step without changes.
                    my_publication = form.Invoke(new GetPublications(OnGetPublications)) as string;
                    if (my_publication == "")
                    {
                        // weg ermee
                        connre.Close();
                        conn.Close();
                        return;
                    }

                    conn_str = String.Format("Select publication [{0}]", my_publication);
                    form.Invoke(new SetOutput(OnSetOutput), new Object[] { conn_str });

                    articles_collection.Clear();
                    conn_str = string.Format(SQLGetArticles, my_publication);
                    sqlComm = new SqlCommand(conn_str, connre);
                    sqlreader = sqlComm.ExecuteReader();

                    while (sqlreader.Read())
                    {
                        articles_collection.Add(sqlreader[0] as string);
                    }
                    sqlreader.Close();


                    // The loop below uses articles_collection as it stands after this call; false
                    // ends the step.
                    bool bResult = (bool)form.Invoke(new SetArticles(OnSetArticles), new object[] { false });
                    if (bResult == false)
                    {
                        // weg ermee
                        connre.Close();
                        conn.Close();
                        return;
                    }

                    // With articles a and b, the filter becomes "and [Name] in ('a', 'b')"; with
                    // no articles, no drop query runs.
                    string filt = "";
                    bool bFirst = true;
                    foreach (string item in articles_collection)
                    {
                        if (bFirst)
                        {
                            bFirst = false;
                        }
                        else
                        {
                            filt += ", ";
                        }
                        filt += String.Format("'{0}'", EscapeSqlLiteral(item));

                        conn_str = String.Format("Artikel: {0}", item);
                        form.Invoke(new SetOutput(OnSetOutput), new Object[] { conn_str });
                    }
                    if (filt.Length > 0)
                    {
                        filt = filt.Insert(0, "and [Name] in (");
                        filt = filt + ")";

                        // Placeholders: {0} publication, {1} RI server, {2} filter clause.
                        conn_str = string.Format(SQLDropArticles, my_publication, m_server_ri, filt);
                        RunQuery(connre, conn_str);
                        
                        form.Invoke(new SetOutput(OnSetOutput), new Object[] { "zijn vrijgegeven." });
                    }
                    
                    connre.Close();
                    conn.Close();
                    return;
                }

                form.Invoke(form.SetOutputDelegate, new Object[] { "Deze procedure kan enige tijd duren.\r\nAanmaken views, stored procedures, indexes, ..." });

                // Stays 99 if the version query fails or returns no row, which selects the
                // three-argument sp_update_tmp call. "3.3" parses to a float just below the double
                // 3.3, so it takes the two-argument form, while "3.4" takes three arguments.
                float version = 99;
                try 
                {
                    sqlreader = null;
                    SqlCommand comm = new SqlCommand(SQLGetVersion, conn);
                    sqlreader = comm.ExecuteReader();
                    if (sqlreader.Read())
                    {
                        string str_version = sqlreader[0] as string;
                        version = float.Parse(str_version, System.Globalization.CultureInfo.InvariantCulture);
                    }
                    sqlreader.Close();

                }
                catch (Exception)
                {
                    if (sqlreader != null && !sqlreader.IsClosed)
                    {
                        sqlreader.Close();
                    }
                }

                // Repeats the whole rebuild if RunQueryEdit_sp_create returns false, or if index
                // building ends with stop_indexes_error set and stop_build_indexes clear.
                while (true)
                {
                    stop_build_indexes = false;

                    RunQueryInFile(conn, "anaSettings.sql");

                    // SqlCommandBuilder derives the update commands from the select, so
                    // adapter.Update saves grid edits only if anaSettings has a primary key.
                    // Cancel aborts only "Settings Instellen"; a new installation continues with
                    // unchanged settings.
                    if (m_template == "Nieuwe Installatie" || m_template == "Settings Instellen")
                    {
                        FormSettings formsettings = new FormSettings();

                        SqlCommand cmd = new SqlCommand();
                        string tableName = "anaSettings";
                        string commandText = string.Format("select * from [{0}]", tableName);
                        cmd.CommandText = commandText;
                        cmd.CommandType = CommandType.Text;
                        cmd.Connection = conn;

                        SqlDataAdapter adapter = new SqlDataAdapter(commandText, conn);
                        SqlCommandBuilder builder = new SqlCommandBuilder(adapter);

                        // Populate a new data table and bind it to the grid.
                        DataTable table = new DataTable(tableName);
                        adapter.Fill(table);

                        formsettings.dataGridView.DataSource = table;

                        if (formsettings.ShowDialog() == DialogResult.OK)
                        {
                            adapter.Update(table);
                        }
                        else if (m_template == "Settings Instellen")
                        {
                            conn.Close();
                            form.Invoke(this.SetOutputDelegate, new Object[] { "Settings Instellen NIET doorgevoerd." });
                            form.Invoke(this.SetOutputDelegate, new Object[] { "Instellen Database RI. done."});
                            return ;
                        }
                    }

                    // Views and procedures are dropped on RI and triggers on RE before the _tmp
                    // copies are made, so the build starts from a cleared schema.
                    RunQuery(conn, SQLDropViewsAndProcedures);
                    connre = new SqlConnection(String.Format(SQLConnectionString, m_server_re, m_db_re, SQLConnectionTimeout));
                    connre.Open();
                    RunQuery(connre, SQLDropTriggers);
                    connre.Close();
                    CopySP(conn, "sp_create_indexes", "sp_create_indexes_tmp");
                    CopySP(conn, "sp_create_mw_indexes", "sp_create_mw_indexes_tmp");
                    CopySP(conn, "sp_create", "sp_create_tmp");
                    CopySP(conn, "sp_update", "sp_update_tmp");
                    PrepareSP(conn);

                    string query = "";
                    if (m_type_server == RITypeServer.RERIDedicated || m_type_server == RITypeServer.RIStandAloneWithoutReplication)
                    {
                        if (version <= 3.3)
                        {
                            query = string.Format("sp_update_tmp '{0}', '{1}'", EscapeSqlLiteral(m_server_re), EscapeSqlLiteral(m_db_re));
                        }
                        else
                        {
                            query = string.Format("sp_update_tmp '{0}', '{1}', '{2}'", EscapeSqlLiteral(m_server_re), EscapeSqlLiteral(m_db_re), EscapeSqlLiteral(m_company));
                        }
                    }
                    else
                    {
                        if (version <= 3.3)
                        {
                            query = string.Format("sp_update_tmp '{0}', '{1}'", EscapeSqlLiteral(m_server_ri), EscapeSqlLiteral(m_db_ri));
                        }
                        else
                        {
                            query = string.Format("sp_update_tmp '{0}', '{1}', '{2}'", EscapeSqlLiteral(m_server_ri), EscapeSqlLiteral(m_db_ri), EscapeSqlLiteral(m_company));
                        }
                    }

                    if (RunQueryEdit_sp_create(conn, query))
                    {
                        // If stop_build_indexes is set by the time sp_create succeeds, index
                        // building is skipped and the loop ends.
                        if (stop_build_indexes)
                        {
                            break;
                        }

                        ReadIndexes(conn, "sp_create_indexes_tmp", true);
                        ReadIndexes(conn, "sp_create_mw_indexes_tmp", false);

                        // Index creation runs over a separate OLE DB connection with integrated
                        // security, kept in the shared oledbconn field.
                        String cnnStr = String.Format("Provider={2};Data Source={0};Integrated Security=SSPI;Initial Catalog={1}", ri_server_name, m_db_ri, SQLNCLI);

                        oledbconn = new System.Data.OleDb.OleDbConnection(cnnStr);
                        oledbconn.Open();

                        // The index build is started on the UI thread, and this thread then blocks
                        // on a fresh event published in waitIndexHandles until something sets it.
                        this.Invoke(new StartBuildIndex(OnStartBuildIndex));

                        waitIndexHandles = new WaitHandle[]
                        {
                            new AutoResetEvent(false)
                        };

                        WaitHandle.WaitAll(waitIndexHandles);

                        oledbconn.Close();

                        RunQuery(conn, "if not object_id('sp_create_indexes_tmp') is null drop proc [sp_create_indexes_tmp]");
                        RunQuery(conn, "if not object_id('sp_create_tmp') is null drop proc [sp_create_tmp]");
                        RunQuery(conn, "if not object_id('sp_update_tmp') is null drop proc [sp_update_tmp]");
                        // Leaves the loop unless the index build reported an error without being
                        // stopped; in that case the full rebuild runs again.
                        if (!stop_indexes_error || stop_build_indexes)
                        {
                            break;
                        }
                    }

                } // while
                conn.Close();

                form.Invoke(this.SetOutputDelegate, new Object[] { "Instellen Database RI. done." });
            }
            catch (Exception e)
            {
                if (conn != null && conn.State == System.Data.ConnectionState.Open)
                {
                    conn.Close();
                }
                if (connre != null && connre.State == System.Data.ConnectionState.Open)
                {
                    connre.Close();
                }
                // oledbconn may still hold a connection from an earlier pass, so its State is
                // checked before closing.
                if (oledbconn != null && oledbconn.State == System.Data.ConnectionState.Open)
                {
                    oledbconn.Close();
                }
                throw e;
            }
        }

        #endregion
    }
}
