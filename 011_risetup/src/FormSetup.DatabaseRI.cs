/*
 * Runs setup steps against a SQL Server database and an Analysis Services database, reporting
 * progress to the form through Invoke. The four Setup methods first ask OnSetSelectedTreeNode
 * whether their step is selected and pick the RE or RI server from m_type_server. Those that open
 * a SqlConnection close it on an exception and rethrow. InstallSP installs stored procedures from
 * .sql files through ReadSP, and ReadSP and LoadCustomazationsSP build keys the same way for --[@@
 * lines and --@@begin/--@@end blocks. When the user must fix an error or indexes are built, a step
 * blocks on a fresh AutoResetEvent until it is signalled, then may repeat its work.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using System.Data.SqlClient;
using System.Data.SqlTypes;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using System.Xml.XPath;
using Microsoft.Win32;
using Microsoft.Web.Administration;
using Microsoft.AnalysisServices;
using System.Globalization;
using System.Management;

namespace risetup
{
    public partial class FormSetup : Form
    {
        /// <summary>
        /// Connects to the Analysis Services server m_server_ri and scripts database m_olap_ri to a
        /// temporary .xmla file, keeping a timestamped copy under C:\ana. It then finds every
        /// object carrying an Annotation named Maatwerk and copies it into nav_new, replacing the
        /// object with the same ID path or appending it under its parent. Returns false when the
        /// database is missing or anything throws; the exception message goes to the output.
        /// nav_new must be an editable navigator, because OuterXml is set and AppendChild is called
        /// on nodes it returns.
        /// </summary>
        private bool ScriptCurrentAndMergeWithNewProject(System.Xml.XPath.XPathNavigator nav_new)
        {
            System.Xml.XPath.XPathNavigator nav;
            System.Xml.XmlNamespaceManager ns;
            System.Xml.XPath.XPathNodeIterator nodes;
            XPathNavigator idnode;
            string path;
            string xpath, xpathcurrent, xpathnew;
            string s;
            string server_connectstring;
            string protocol;

            try
            {
                // The protection level depends on how the server is reached: a server string
                // containing HTTP in any case gets Connect, and any other string gets Pkt Privacy.
                protocol = "Pkt Privacy";
                if (m_server_ri.ToUpper().Contains("HTTP"))
                {
                    // XMLA - Web Service
                    protocol = "Connect";
                }

                // Placeholder {0} (Initial Catalog) gets an empty string, so no database is chosen
                // in the connection; the database is picked by name from server.Databases below.
                // {1} is the server, {2} the protection level chosen above and {3} the provider
                // name in MSOLAP.
                server_connectstring = string.Format("Provider={3};Cache Authentication=False;Persist Security Info=True;User ID='';Initial Catalog={0};Data Source={1};Impersonation Level=Impersonate;Location=;Mode=ReadWrite;Protection Level={2};Auto Synch Period=20000;Default Isolation Mode=0;Default MDX Visual Mode=0;MDX Compatibility=0;MDX Unique Name Style=0;Non Empty Threshold=0;SQLQueryMode=Calculated;Safety Options=2;Secured Cell Value=0;SQL Compatibility=0;Compression Level=0;Real Time Olap=False;Packet Size=4096", "", m_server_ri, protocol, MSOLAP);

                server = new Microsoft.AnalysisServices.Server();

                server.Connect(server_connectstring);

                // When the database is absent the connection is closed and the field cleared, so
                // later code and the catch block do not reuse a live connection.
                if (!this.server.Databases.Contains(m_olap_ri))
                {
                    this.server.Disconnect();
                    this.server = null;

                    return false;
                }

                Microsoft.AnalysisServices.Database db = this.server.Databases[m_olap_ri];

                Microsoft.AnalysisServices.Scripter scripter = new Scripter();

                System.Xml.XmlWriterSettings settings = new System.Xml.XmlWriterSettings();
                settings.OmitXmlDeclaration = true;
                settings.Indent = true;
                // The writer creates its own file at this name with .xmla appended; every later
                // read, and the backup copy, use this same path.
                string file = Path.GetTempFileName() + ".xmla";
                System.Xml.XmlWriter writer = System.Xml.XmlWriter.Create(file, settings);

                Microsoft.AnalysisServices.MajorObject[] db_scripter = { db };
                s = string.Format("Scripting current project.");
                this.Invoke(this.SetOutputDelegate, s);
                // The scripted output is a Create command whose ObjectDefinition wraps the
                // Database element; the path building below relies on Database being the topmost
                // element it climbs to.
                scripter.ScriptCreate(db_scripter, writer, true);
                writer.Flush();
                writer.Close();

                // DateTime.Now.ToString() depends on the current culture, so each of ':', '.',
                // '/', '-' and space is replaced by '_' to give a usable file name; a time such as
                // 14:05:09 becomes 14_05_09.
                string date = System.DateTime.Now.ToString().Replace(":", "_").Replace(".", "_").Replace("/", "_").Replace("-", "_").Replace(" ", "_");
                path = string.Format("C:\\ana\\Backup_NA_{0}.xmla", date);
                // Overwrites an existing backup of the same name. File.Copy throws when C:\ana
                // does not exist, and the catch below then returns false.
                File.Copy(file, path, true);

                // The connection is not needed past this point; the merge works only on the
                // scripted file.
                this.server.Disconnect();
                this.server = null;

                System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
                StringBuilder sb_paths = new StringBuilder();
                sb_paths.ToString();
                doc.Load(file);

                nav = doc.CreateNavigator();
                ns = new System.Xml.XmlNamespaceManager(nav.NameTable);
                // Every XPath expression below uses the s prefix for the engine namespace in which
                // scripted elements live.
                ns.AddNamespace("s", "http://schemas.microsoft.com/analysisservices/2003/engine");
                ns.AddNamespace("xsd", "http://www.w3.org/2001/XMLSchema");
                ns.AddNamespace("xsi", "http://www.w3.org/2001/XMLSchema-instance");
                ns.AddNamespace("ddl2", "http://schemas.microsoft.com/analysisservices/2003/engine/2");
                ns.AddNamespace("ddl2_2", "http://schemas.microsoft.com/analysisservices/2003/engine/2/2");
                ns.AddNamespace("ddl100_100", "http://schemas.microsoft.com/analysisservices/2008/engine/100/100");

                // Matches Annotation elements whose Name child has the text Maatwerk.
                nodes = nav.Select("//s:Annotation[s:Name = \"Maatwerk\"]", ns);
                if (nodes != null)
                {
                    while (nodes.MoveNext())
                    {
                        // find the exact path
                        nodes.Current.MoveToParent();
                        // Two parent steps lead from the Annotation through its Annotations
                        // container to the annotated object itself, which is what gets merged.
                        nodes.Current.MoveToParent();
                        // Climbing to the root happens on a copy, so nodes.Current stays on the
                        // annotated object that is read from the ID lookup onward.
                        System.Xml.XPath.XPathNodeIterator frompath = nodes.Clone();

                        // The object's own step gets its ID predicate later, once it is known the
                        // object has an ID.
                        xpath = string.Format("/s:{0}", frompath.Current.Name);
                        xpathcurrent = "";
                        // Prepends one step per ancestor, nearest first. An ancestor with an ID
                        // child gets an ID predicate, Database gets none, and one without ID gets
                        // only its name. Example: for a Dimension with ID X directly under
                        // Database, xpathcurrent becomes //s:Database and, once the ID is added,
                        // xpath is /s:Dimension[s:ID = "X"].
                        while (frompath.Current.MoveToParent())
                        {
                            // The document node has an empty name and adds no step.
                            if (frompath.Current.Name.Length > 0)
                            {
                                idnode = frompath.Current.SelectSingleNode("s:ID", ns);
                                if (idnode != null)
                                {
                                    if (frompath.Current.Name == "Database")
                                    {
                                        xpathcurrent = string.Format("/s:{0}{1}", frompath.Current.Name, xpathcurrent);
                                    }
                                    else
                                    {
                                        s = string.Format("/s:{0}[s:ID = \"{1}\"]", frompath.Current.Name, idnode.Value);
                                        xpathcurrent = s + xpathcurrent;
                                    }
                                }
                                else
                                {
                                    xpathcurrent = string.Format("/s:{0}{1}", frompath.Current.Name, xpathcurrent);   // root
                                }
                                if (frompath.Current.Name == "Database")
                                {
                                    // The extra slash turns the path into //s:Database..., so it
                                    // matches the Database element at whatever depth it sits in
                                    // nav_new, including under Create and ObjectDefinition
                                    // wrappers.
                                    xpathcurrent = "/" + xpathcurrent;   // root
                                    break;
                                }
                            }
                        }

                        // add ID part of @@begin[maatwerk][ID]
                        idnode = nodes.Current.SelectSingleNode("s:ID", ns);
                        // An annotated object without an ID child is skipped and nothing is merged
                        // for it.
                        if (idnode != null)
                        {
                            xpath += string.Format("[s:ID = \"{0}\"]", idnode.Value);
                            xpathnew = xpathcurrent + xpath;
                            // check if node exist in new db
                            idnode = nav_new.SelectSingleNode(xpathnew, ns);
                            // An object with the same ID path already in the new project is
                            // replaced whole, including its children.
                            if (idnode != null)
                            {
                                // modify node
                                idnode.OuterXml = nodes.Current.OuterXml;
                                s = string.Format("MERGE: Modify {0}.", xpathnew);
                                this.Invoke(this.SetOutputDelegate, s);
                            }
                            else
                            {
                                // Otherwise the object is appended under its parent path; if that
                                // parent is not present in nav_new either, the object is left out
                                // without a message.
                                idnode = nav_new.SelectSingleNode(xpathcurrent, ns);
                                if (idnode != null)
                                {
                                    idnode.AppendChild(nodes.Current.OuterXml);
                                    s = string.Format("MERGE: Append {0}.", xpathnew);
                                    this.Invoke(this.SetOutputDelegate, s);
                                }
                            }
                        }
                    }
                }

                s = string.Format("Scripting current project.  Done.");
                this.Invoke(this.SetOutputDelegate, s);
                return true;
            }
            catch (Exception e)
            {
                // A non-null field means Connect was reached in this call and has not yet been
                // undone by a Disconnect above.
                if (this.server != null)
                {
                    this.server.Disconnect();
                    this.server = null;
                }
                s = string.Format("ScriptCurrentASProject: {0}", e.Message);
                this.Invoke(this.SetOutputDelegate, s);
                return false;
            }
        }

        /// <summary>
        /// Runs the post-processing package with DTExec, then runs sp_update through a temporary
        /// copy of sp_create and sp_update and drops those copies. Exceptions close the connection
        /// and are rethrown to the caller.
        /// </summary>
        private void SetupPostProcessing()
        {
            FormSetup.SetSelectedTreeNode d = new FormSetup.SetSelectedTreeNode(this.OnSetSelectedTreeNode);
            // The delegate returns whether this step is selected; when it returns false the step
            // does nothing.
            if (!(bool)this.Invoke(d, "Uitvoeren Naverwerking RI"))
            {
                return;
            }

            SqlConnection conn = null;

            string server;
            // In a stand-alone setup without replication the RI database lives on the RE server;
            // in every other setup it lives on m_server_ri.
            if (this.m_type_server == RITypeServer.RIStandAloneWithoutReplication)
            {
                server = this.m_server_re;
            }
            else
            {
                server = this.m_server_ri;
            }

            try
            {
                // Has to run before the arguments are built, because machineName is read for the
                // /server argument.
                GetInstanceAndMachineName(m_server_ri);

                conn = new SqlConnection(String.Format(this.SQLConnectionString, server, this.m_db_ri, this.SQLConnectionTimeout));
                conn.Open();

                string path = this.SqlPathVersion;

                string file;
                // m_architecture 0 selects the Program Files tree and any other value the (x86)
                // tree; with SqlPathVersion 110 the path ends in \110\DTS\Binn\DTExec.exe.
                if (m_architecture == 0)
                {
                    file = string.Format("C:\\Program Files\\Microsoft SQL Server\\{0}\\DTS\\Binn\\DTExec.exe", path);
                }
                else
                {
                    file = string.Format("C:\\Program Files (x86)\\Microsoft SQL Server\\{0}\\DTS\\Binn\\DTExec.exe", path);
                }

                // The package is addressed in MSDB by database and company name, for example
                // \MSDB\PostProcessing - db - company; QuoteArgument escapes double quotes so a
                // name cannot end the quoted /dt value early.
                string arguments = string.Format("/server {0} /dt \"\\MSDB\\PostProcessing - {1} - {2}\"", machineName, QuoteArgument(this.m_db_ri), QuoteArgument(this.m_company));
                Run(file, arguments, false);

                string sqlcommand = this.SQLDropViews;
                RunQuery(conn, sqlcommand);

                // The _tmp copies have to exist before PrepareSP and the sp_update_tmp call in
                // query1 run; they are dropped again once RunQueryEdit has finished.
                CopySP(conn, "sp_create", "sp_create_tmp");
                
                CopySP(conn, "sp_update", "sp_update_tmp");

                PrepareSP(conn);

                string query1;
                string query2;
                // In dedicated and stand-alone-without-replication setups sp_update is passed the
                // RE server and database; in other setups it is passed the RI ones. SqlLiteral
                // doubles single quotes so each value stays inside its quoted literal.
                if (this.m_type_server == RITypeServer.RERIDedicated || this.m_type_server == RITypeServer.RIStandAloneWithoutReplication)
                {
                    query1 = string.Format("sp_update_tmp '{0}', '{1}', '{2}'", SqlLiteral(this.m_server_re), SqlLiteral(this.m_db_re), SqlLiteral(this.m_company));
                    query2 = string.Format("sp_update '{0}', '{1}', '{2}'", SqlLiteral(this.m_server_re), SqlLiteral(this.m_db_re), SqlLiteral(this.m_company));
                }
                else
                {
                    query1 = string.Format("sp_update_tmp '{0}', '{1}', '{2}'", SqlLiteral(this.m_server_ri), SqlLiteral(this.m_db_ri), SqlLiteral(this.m_company));
                    query2 = string.Format("sp_update '{0}', '{1}', '{2}'", SqlLiteral(this.m_server_ri), SqlLiteral(this.m_db_ri), SqlLiteral(this.m_company));
                }
                RunQueryEdit(conn, query1, query2);

                RunQuery(conn, "if not object_id('sp_create_tmp') is null drop proc [sp_create_tmp]");
                RunQuery(conn, "if not object_id('sp_update_tmp') is null drop proc [sp_update_tmp]");

                conn.Close();

                form.Invoke(this.SetOutputDelegate, "PostProcessing. done.");
            }
            catch (Exception e)
            {
                if (conn != null && conn.State == ConnectionState.Open)
                {
                    conn.Close();
                }

                throw (e);
            }
        }

        /// <summary>
        /// Runs the Buildsnapshot program with server, RI database and company as three quoted
        /// arguments and blocks until it exits.
        /// </summary>
        private void SetupBuildSnapshot()
        {
            FormSetup.SetSelectedTreeNode d = new FormSetup.SetSelectedTreeNode(this.OnSetSelectedTreeNode);
            if (!(bool)this.Invoke(d, "Aanmaken Voorraadketting RI"))
            {
                return;
            }

            // Same server choice as the other steps: RE server for a stand-alone setup without
            // replication, RI server otherwise.
            string server;
            if (this.m_type_server == RITypeServer.RIStandAloneWithoutReplication)
            {
                server = this.m_server_re;
            }
            else
            {
                server = this.m_server_ri;
            }

            string arguments = string.Format("\"{0}\" \"{1}\" \"{2}\"", QuoteArgument(server), QuoteArgument(this.m_db_ri), QuoteArgument(this.m_company));

            string exename = "Buildsnapshot";
            // The program name follows SqlPathVersion: 110 gives Buildsnapshot2012, 120 gives
            // Buildsnapshot2014, and any other value the plain Buildsnapshot.
            if (SqlPathVersion == "110")
            {
                exename = "Buildsnapshot2012";
            }
            else if (SqlPathVersion == "120")
            {
                exename = "Buildsnapshot2014";
            }

            Process p = Process.Start(exename, arguments);
            p.WaitForExit();

            form.Invoke(this.SetOutputDelegate, "Buildsnapshot. done.");
        }

        /// <summary>
        /// Returns the file's text with \r\n after each copied line. The first line containing from
        /// or to (any case) is rewritten so that it holds to: from is removed and to is put at the
        /// line's start, so ALTER PROC [dbo].[x] with from ALTER PROC and to CREATE PROC becomes
        /// CREATE PROC [dbo].[x]. When customizations is non-null, marked lines and blocks are
        /// replaced by stored text looked up by key.
        /// </summary>
        private string ReadSP(string path, string from, string to, Customizations customizations, bool checkunused = false)
        {
            string mw = "";
            string s = "";
            string d = "";
            string key;
            string message;
            bool maatwerk = false;

            StreamReader objReader = File.OpenText(path);

            // Stays true only until the first line with either keyword, so later ALTER PROC or
            // CREATE PROC text inside the procedure body is left as written.
            bool copylevel = true;
            while (objReader.Peek() >= 0)
            {
                s = objReader.ReadLine();
                if (copylevel)
                {
                    int pos1 = s.IndexOf(from, StringComparison.CurrentCultureIgnoreCase);
                    if (pos1 != -1)
                    {
                        copylevel = false;
                        s = to + s.Remove(pos1, from.Length);
                    }
                    // Also stops the search when the line already holds to, so a file written in
                    // the target form passes through unchanged.
                    pos1 = s.IndexOf(to, StringComparison.CurrentCultureIgnoreCase);
                    if (pos1 != -1)
                    {
                        copylevel = false;
                    }
                }

                if (customizations != null)
                {
                    // [@@xxx[ID]] 
                    int start, end;
                    start = s.IndexOf("--[@@", StringComparison.CurrentCultureIgnoreCase);
                    if (start != -1)
                    {
                        // The key runs from --[@@ up to and including the first ] after it, so
                        // --[@@abc[7]] gives --[@@abc[7]; LoadCustomazationsSP builds its keys the
                        // same way.
                        end = s.IndexOf("]", start, StringComparison.CurrentCultureIgnoreCase);
                        if (end != -1)
                        {
                            key = s.Substring(start, end - start + 1);
                            if (key != null)
                            {
                                mw = customizations.Get(key);
                                if (mw != null)
                                {
                                    // A known key replaces the whole line with its stored text,
                                    // and no \r\n is added here, so the stored text must bring its
                                    // own line break.
                                    d += mw;
                                    continue;
                                }
                                else
                                {
                                    message = string.Format("Waarschuwing.  Onbepaald maatwerk gevonden: {0}.", key);
                                    form.Invoke(new SetOutputError(OnSetOutputError), message, false);
                                }
                            }
                        }
                    }

                    // @@begin[maatwerk][ID] 
                    start = s.IndexOf("--@@begin", StringComparison.CurrentCultureIgnoreCase);
                    if (start != -1)
                    {
                        mw = "";
                        // Ex.: + "--@@begin[maatwerk][ID]" + "\r\n" + @"Yearreport with BO-values.";
                        start = s.IndexOf("[", StringComparison.CurrentCultureIgnoreCase);
                        if (start != -1)
                        {
                            end = s.IndexOf("]", StringComparison.CurrentCultureIgnoreCase);
                            if (end != -1)
                            {
                                key = s.Substring(start, end - start + 1);
                                if (key != null)
                                {
                                    mw = customizations.Get(key);
                                    if (mw != null)
                                    {
                                        // From here on every source line, the begin line included,
                                        // is dropped until the end marker, where the stored block
                                        // goes out instead.
                                        maatwerk = true;
                                    }
                                    else
                                    {
                                        message = string.Format("Waarschuwing.  Onbepaald maatwerk gevonden: {0}.", key);
                                        form.Invoke(new SetOutputError(OnSetOutputError), message, false);
                                    }
                                }
                            }
                        }
                    }

                    // @@end[maatwerk][ID] 
                    start = s.IndexOf("--@@end", StringComparison.CurrentCultureIgnoreCase);
                    if (start != -1)
                    {
                        maatwerk = false;
                        // Emits the stored block in place of the end line; a block loaded by
                        // LoadCustomazationsSP already holds its own begin and end lines.
                        s = mw;
                        mw = "";
                        d += s;
                        continue;
                    }

                    if (maatwerk)
                    {
                        continue;
                    }
                }

                d = d + s + "\r\n";
            }

            if (customizations != null)
            {
                // Once the whole file is read, customizations that were never used are reported as
                // a warning.
                if (checkunused)
                {
                    s = customizations.GetUnused();
                    if (s != null)
                    {
                        message = string.Format("Waarschuwing.  Onbepaald maatwerk gevonden: \r\n{0}.", s);
                        form.Invoke(new SetOutputError(OnSetOutputError), message, false);
                    }
                }
            }

            objReader.Close();

            return d;
        }

        /// <summary>
        /// Installs one stored procedure from file_sp under name_sp and returns false only when
        /// both the CREATE and the ALTER variant fail. An existing procedure is first renamed to
        /// sav_&lt;name&gt;_&lt;timestamp&gt;, except names containing _mw, which are kept as they
        /// are and count as installed. maatwerken stays null here, so ReadSP copies every line
        /// without marker substitution.
        /// </summary>
        private Boolean InstallSP(SqlConnection conn, string file_sp, string name_sp)
        {
            Customizations maatwerken = null;

            // Any row in sysobjects whose name matches name_sp counts as an existing object.
            bool exist = RunQueryCountRecords(conn, String.Format("select * from sysobjects where name like '{0}'", SqlLiteral(name_sp))) > 0;

            // oude SP hernoemen:
            if (exist)
            {
                if (name_sp.Contains("_mw"))
                {
                    // LET OP: _mw hebben geen prefix datum
                    return true;
                }
                // Same file-name-safe timestamp as the cube backup, so each rename gets a name of
                // its own.
                string date = System.DateTime.Now.ToString().Replace(":", "_").Replace(".", "_").Replace("/", "_").Replace("-", "_").Replace(" ", "_");
                RunQuery(conn, string.Format("sp_rename '{0}', 'sav_{0}_{1}'", SqlLiteral(name_sp), date));
            }

            // nieuwe SP's toevoegen:
            // LET OP: eerst de ALTER doen en dan pas CREATE, anders worden de SP's direct uitgevoerd
            string s1 = ReadSP(file_sp, "ALTER PROC", "CREATE PROC", maatwerken, true);

            // Because the old object was renamed away, the CREATE form can succeed. Running the
            // ALTER form next then also works on the new object. For a file that starts with
            // CREATE PROC, s1 is the file unchanged and s2 turns it into ALTER PROC; for a file
            // with ALTER PROC it is the other way round.
            bool bQ1 = RunQuerySilent(conn, s1, true);

            string s2 = ReadSP(file_sp, "CREATE PROC", "ALTER PROC", maatwerken);

            bool bQ2 = RunQuerySilent(conn, s2, true);

            if (!bQ1 && !bQ2)
            {
                return false;
            }

            return true;
        }

        private Customizations LoadCustomazationsSP(SqlConnection conn, string name_sp)
        {
            string s = string.Format("sp_helptext [{0}]", name_sp);
            SqlCommand run = new SqlCommand(s, conn);
            SqlDataReader dr = run.ExecuteReader();

            string sText = "";
            string sMW = "";
            string key = "";
            bool maatwerk = false;
            Customizations custom = new Customizations();

            while (dr.Read())
            {
                sText = (string)dr[0];

                // [@@xxx[ID]] 
                int start, end;
                start = sText.IndexOf("--[@@", StringComparison.CurrentCultureIgnoreCase);
                if (start != -1)
                {
                    end = sText.IndexOf("]", start, StringComparison.CurrentCultureIgnoreCase);
                    if (end != -1)
                    {
                        key = sText.Substring(start, end - start + 1);
                        custom.Add(key, sText);
                    }
                }

                // @@begin[maatwerk][ID] 
                start = sText.IndexOf("--@@begin", StringComparison.CurrentCultureIgnoreCase);
                if (start != -1)
                {
                    // From this line on, every row is added to sMW, so the stored block starts
                    // with the begin line itself.
                    maatwerk = true;
                    sMW = "";
                    // Ex.: "--@@begin[maatwerk][ID]" + "\r\n" + @"Yearreport with BO-values.";
                    start = sText.IndexOf("[", StringComparison.CurrentCultureIgnoreCase);
                    if (start != -1)
                    {
                        end = sText.IndexOf("]", StringComparison.CurrentCultureIgnoreCase);
                        if (end != -1)
                        {
                            key = sText.Substring(start, end - start + 1);
                        }
                    }
                }

                if (maatwerk)
                {
                    sMW += sText;
                }

                // @@end[maatwerk][ID] 
                start = sText.IndexOf("--@@end", StringComparison.CurrentCultureIgnoreCase);
                // The end line has already been added to sMW above, so the stored block ends with
                // it; the key is the one from the most recent begin line.
                if (start != -1)
                {
                    maatwerk = false;
                    custom.Add(key, sMW);
                    sMW = "";
                }
            }

            dr.Close();

            return custom;
        }

        /// <summary>
        /// Drops unused tables for m_company, then installs the stored procedures in a fixed order,
        /// followed by every other sp_create_*.sql file in the working directory. On the first
        /// failing file the user is told which file failed, and the method blocks until
        /// waitHandles[0] is signalled. It then starts the whole list again unless cancellation is
        /// pending. It returns once every file has installed.
        /// </summary>
        private void SetupSpRI()
        {
            FormSetup.SetSelectedTreeNode d = new FormSetup.SetSelectedTreeNode(this.OnSetSelectedTreeNode);
            if (!(bool)this.Invoke(d, "Instellen Stored Procedures RI"))
            {
                return;
            }

            SqlConnection conn = null;

            try
            {
                string server;
                if (this.m_type_server == RITypeServer.RIStandAloneWithoutReplication)
                {
                    server = this.m_server_re;
                }
                else
                {
                    server = this.m_server_ri;
                }

                conn = new SqlConnection(String.Format(this.SQLConnectionString, server, this.m_db_ri, this.SQLConnectionTimeout));
                conn.Open();

                string sql = string.Format(this.SQLDropUnusedTables, this.m_company);
                SqlCommand cmd = new SqlCommand(sql, conn);
                cmd.ExecuteNonQuery();

                while (true)
                {
                    {
                        string sqllocs;
                        string file = "";
                        string sp = "";

                        // A loop that runs once, so a break at any failed install jumps straight
                        // to the error report below, with file naming the failing script.
                        do
                        {

                            sp = "sp_create_pln";
                            file = sp + ".sql";
                            if (!InstallSP(conn, file, sp))
                            {
                                break;
                            }

                            sp = "sp_create_lts";
                            file = sp + ".sql";
                            if (!InstallSP(conn, file, sp))
                            {
                                break;
                            }

                            sp = "sp_create_indexes";
                            file = sp + ".sql";
                            if (!InstallSP(conn, file, sp))
                            {
                                break;
                            }

                            sp = "sp_create";
                            file = sp + ".sql";
                            if (!InstallSP(conn, file, sp))
                            {
                                break;
                            }

                            sp = "sp_update";
                            file = sp + ".sql";
                            if (!InstallSP(conn, file, sp))
                            {
                                break;
                            }

                            sp = "sp_create_mw";
                            file = sp + ".sql";
                            if (!InstallSP(conn, file, sp))
                            {
                                break;
                            }

                            sp = "sp_create_mw_dim";
                            file = sp + ".sql";
                            if (!InstallSP(conn, file, sp))
                            {
                                break;
                            }

                            sp = "sp_create_mw_indexes";
                            file = sp + ".sql";
                            if (!InstallSP(conn, file, sp))
                            {
                                break;
                            }

                            sp = "sp_create_benchmark";
                            file = sp + ".sql";
                            // sp_create_benchmark.sql is optional: when it is missing the step is
                            // treated as done and the extra files are installed.
                            if (!System.IO.File.Exists(file) || InstallSP(conn, file, sp))
                            {
                                bool failed = false;
                                string[] sp_all_files = Directory.GetFiles(".", "sp_create_*.sql");
                                foreach (string filename in sp_all_files)
                                {
                                    string f = filename.ToLower();
                                    // Directory.GetFiles(".") returns names as .\name, and the
                                    // names are lowercased, so this comparison matches the files
                                    // installed above whatever their case.
                                    if (f == ".\\sp_create_pln.sql" || f == ".\\sp_create_lts.sql" || f == ".\\sp_create_indexes.sql" || f == ".\\sp_create.sql" ||
                                        f == ".\\sp_create_mw.sql" || f == ".\\sp_create_mw_dim.sql" || f == ".\\sp_create_mw_indexes.sql" || f == ".\\sp_create_benchmark.sql")
                                    {
                                        // already installed
                                        continue;
                                    }
                                    file = filename;
                                    sp = Path.GetFileNameWithoutExtension(filename);
                                    if (!InstallSP(conn, filename, sp))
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
                        } while (false);

                        sqllocs = string.Format("Fout gevonden in {0}.\r\nLos de fout op.", file);

                        this.form.Invoke(this.form.SqlErrorDelegate, file, sqllocs);

                        // A new event is stored in waitHandles for each failure, so whatever
                        // signals it must use the current array; the retry starts only after that
                        // signal.
                        waitHandles = new WaitHandle[] {
                            new AutoResetEvent(false)
                        };

                        WaitHandle.WaitAll(waitHandles);
                    }

                    // Without cancellation the outer loop installs the whole list again from
                    // sp_create_pln.
                    if (backgroundWorker.CancellationPending)
                    {
                        break;
                    }
                }
            }
            catch (Exception e)
            {
                if (conn != null && conn.State == ConnectionState.Open)
                {
                    conn.Close();
                }
                throw (e);
            }
        }

        /// <summary>
        /// Prepares the RI database according to m_template. For Replicatie Artikelen Vrijgeven it
        /// only releases user-chosen articles of an RE publication and returns. Otherwise it sets
        /// up anaSettings, drops and recreates procedures through temporary copies, and builds
        /// indexes over an OLE DB connection. This repeats while index building reports errors and
        /// has not been stopped.
        /// </summary>
        private void SetupDbRI()
        {
            FormSetup.SetSelectedTreeNode d = new FormSetup.SetSelectedTreeNode(this.OnSetSelectedTreeNode);
            if (!(bool)this.Invoke(d, "Instellen Database RI"))
            {
                return;
            }

            // This template is only carried out when m_replication_articles_init is set; otherwise
            // the step ends without doing anything.
            if (this.m_template == "Replicatie Artikelen Herstellen" && !this.m_replication_articles_init)
            {
                return;
            }

            SqlConnection conn = null;
            SqlConnection conn_re = null;
            SqlDataReader dr = null;

            try
            {
                string server;
                if (this.m_type_server == RITypeServer.RIStandAloneWithoutReplication)
                {
                    server = this.m_server_re;
                }
                else
                {
                    server = this.m_server_ri;
                }

                conn = new SqlConnection(String.Format(this.SQLConnectionString, server, this.m_db_ri, this.SQLConnectionTimeout));
                conn.Open();

                if (this.m_template == "Replicatie Artikelen Vrijgeven")
                {
                    conn_re = new SqlConnection(String.Format(this.SQLConnectionString, this.m_server_re, this.m_db_re, this.SQLConnectionTimeout));
                    conn_re.Open();

                    // Releasing articles is allowed only in an RERIDedicated setup; both
                    // connections are closed before the early return.
                    if (this.m_type_server != RITypeServer.RERIDedicated)
                    {
                        form.Invoke(new SetOutput(OnSetOutput), "Geen stand-alone omgeving !");
                        conn_re.Close();
                        conn.Close();
                        return;
                    }

                    // Publications
                    this.publications_collection.Clear();
                    string sql = this.SQLGetPublications;
                    SqlCommand cmd = new SqlCommand(sql, conn_re);
                    dr = cmd.ExecuteReader();
                    while (dr.Read())
                    {
                        this.publications_collection.Add(dr[0] as string);
                    }
                    dr.Close();

                    // The user picks a publication from publications_collection; an empty string
                    // means nothing was picked and the step ends.
                    this.my_publication = form.Invoke(new GetPublications(OnGetPublications)) as string;
                    if (this.my_publication == "")
                    {
                        conn_re.Close();
                        conn.Close();
                        return;
                    }

                    sql = String.Format("Select publication [{0}]", this.my_publication);
                    form.Invoke(new SetOutput(OnSetOutput), sql);

                    // Articles
                    this.articles_collection.Clear();
                    sql = string.Format(this.SQLGetArticles, this.my_publication);
                    cmd = new SqlCommand(sql, conn_re);
                    dr = cmd.ExecuteReader();
                    while (dr.Read())
                    {
                        this.articles_collection.Add(dr[0] as string);
                    }
                    dr.Close();

                    // The dialog returns false when the selection is cancelled; the list below is
                    // built from whatever articles_collection holds after it.
                    bool selected = (bool)form.Invoke(new SetArticles(OnSetArticles), false);
                    if (!selected)
                    {
                        conn_re.Close();
                        conn.Close();
                        return;
                    }

                    string selected_articles_list = "";
                    // Despite its name, not_first is true for the first article, so no comma goes
                    // before it; with a and b the list becomes and [Name] in ('a', 'b').
                    bool not_first = true;
                    foreach (string a in this.articles_collection)
                    {
                        if (not_first)
                        {
                            not_first = false;
                        }
                        else
                        {
                            selected_articles_list = selected_articles_list + ", ";
                        }
                        selected_articles_list = selected_articles_list + String.Format("'{0}'", SqlLiteral(a));
                        sql = String.Format("Artikel: {0}", a);
                        form.Invoke(new SetOutput(OnSetOutput), sql);
                    }
                    // No statement runs when there are no articles.
                    if (selected_articles_list.Length > 0)
                    {
                        selected_articles_list = selected_articles_list.Insert(0, "and [Name] in (");
                        selected_articles_list = selected_articles_list + ")";

                        sql = string.Format(this.SQLDropArticles, this.my_publication, this.m_server_ri, selected_articles_list);
                        RunQuery(conn_re, sql);
                        form.Invoke(new SetOutput(OnSetOutput), String.Format("zijn vrijgegeven."));
                    }

                    conn_re.Close();
                    conn.Close();
                    return;
                }

                form.Invoke(this.form.SetOutputDelegate, "Deze procedure kan enige tijd duren.\r\nAanmaken views, stored procedures, indexes, ...");
                // 99 stays in place when the version query throws or returns no row, so an unknown
                // version takes the three-argument sp_update_tmp call.
                float anaversion = 99;
                dr = null;
                try
                {
                    SqlCommand cmd = new SqlCommand(this.SQLGetVersion, conn);
                    dr = cmd.ExecuteReader();

                    if (dr.Read())
                    {
                        string s = dr[0] as string;
                        // Parsed with the invariant culture so "3.3" reads as 3.3 whatever the
                        // machine's decimal separator; a null value throws and is caught, keeping
                        // 99.
                        anaversion = float.Parse(s, CultureInfo.InvariantCulture);
                    }
                    dr.Close();
                }
                catch (System.Exception)
                {
                    if (dr != null && !dr.IsClosed)
                    {
                        dr.Close();
                    }
                }

                while (true)
                {
                    // Reset on every pass, so only a stop requested during this pass ends the
                    // loop.
                    this.stop_build_indexes = false;

                    // SP anaSettings - START
                    RunQueryInFile(conn, "anaSettings.sql");
                    // For these two templates the user can edit the anaSettings rows in a grid
                    // before the procedures are rebuilt.
                    if (this.m_template == "Nieuwe Installatie" || this.m_template == "Settings Instellen")
                    {
                        // rutine om anaSetting intelligent te instellen
                        FormSettings f = new FormSettings();

                        SqlCommand select = new SqlCommand();

                        string tablename = "anaSettings";

                        string sql = string.Format("select * from [{0}]", tablename);

                        select.CommandText = sql;
                        select.CommandType = CommandType.Text;
                        select.Connection = conn;

                        SqlDataAdapter da = new SqlDataAdapter(sql, conn);
                        // The builder generates the insert, update and delete commands that
                        // da.Update uses; update and delete need a primary key or unique column on
                        // anaSettings.
                        SqlCommandBuilder cb = new SqlCommandBuilder(da);
                        DataTable dt = new System.Data.DataTable(tablename);

                        da.Fill(dt);
                        f.dataGridView.DataSource = dt;
                        if (f.ShowDialog() == DialogResult.OK)
                        {
                            da.Update(dt);
                        }
                        else
                        {
                            // A cancel ends the step only for Settings Instellen; a new
                            // installation goes on with the settings as they were.
                            if (this.m_template == "Settings Instellen")
                            {
                                conn.Close();
                                form.Invoke(this.SetOutputDelegate, "Settings Instellen NIET doorgevoerd.");
                                form.Invoke(this.SetOutputDelegate, "Instellen Database RI. done.");
                                return;
                            }
                        }
                    }
                    // SP anaSettings - END

                    // DROP stored procedures, triggers, user-defined functions, and views
                    RunQuery(conn, this.SQLDropViewsAndProcedures);

                    // Triggers live in the RE database, so a separate connection is opened just
                    // for dropping them.
                    conn_re = new SqlConnection(String.Format(this.SQLConnectionString, this.m_server_re, this.m_db_re, this.SQLConnectionTimeout));
                    conn_re.Open();

                    // DROP __BItrigger__
                    RunQuery(conn_re, this.SQLDropTriggers);

                    conn_re.Close();

                    // copy stored procedures
                    CopySP(conn, "sp_create_indexes", "sp_create_indexes_tmp");
                    CopySP(conn, "sp_create_mw_indexes", "sp_create_mw_indexes_tmp");
                    CopySP(conn, "sp_create", "sp_create_tmp");
                    CopySP(conn, "sp_update", "sp_update_tmp");

                    PrepareSP(conn);

                    string query1;
                    if (this.m_type_server == RITypeServer.RERIDedicated || this.m_type_server == RITypeServer.RIStandAloneWithoutReplication)
                    {
                        // Versions up to 3.3 take sp_update_tmp without the company argument:
                        // "3.3" gives the two-argument form and "4.0" the three-argument one. The
                        // server and database choice follows the same setup types as in
                        // SetupPostProcessing.
                        if (anaversion <= 3.3)
                        {
                            query1 = string.Format("sp_update_tmp '{0}', '{1}'", SqlLiteral(this.m_server_re), SqlLiteral(this.m_db_re));
                        }
                        else
                        {
                            query1 = string.Format("sp_update_tmp '{0}', '{1}', '{2}'", SqlLiteral(this.m_server_re), SqlLiteral(this.m_db_re), SqlLiteral(this.m_company));
                        }
                    }
                    else
                    {
                        if (anaversion <= 3.3)
                        {
                            query1 = string.Format("sp_update_tmp '{0}', '{1}'", SqlLiteral(this.m_server_ri), SqlLiteral(this.m_db_ri));
                        }
                        else
                        {
                            query1 = string.Format("sp_update_tmp '{0}', '{1}', '{2}'", SqlLiteral(this.m_server_ri), SqlLiteral(this.m_db_ri), SqlLiteral(this.m_company));
                        }
                    }

                    // When this returns false nothing below runs and the loop starts another pass,
                    // dialog included.
                    if (RunQueryEdit_sp_create(conn, query1))
                    {
                        if (this.stop_build_indexes)
                        {
                            break;
                        }

                        #region MultiThreading

                        ReadIndexes(conn, "sp_create_indexes_tmp", true);
                        ReadIndexes(conn, "sp_create_mw_indexes_tmp", false);

                        // Index building uses its own OLE DB connection with Windows
                        // authentication to the same server and RI database, kept in oledbconn so
                        // the catch block can close it.
                        string strConn = string.Format("Provider={2};Data Source={0};Integrated Security=SSPI;Initial Catalog={1}", server, this.m_db_ri, this.SQLNCLI);
                        this.oledbconn = new System.Data.OleDb.OleDbConnection(strConn);
                        this.oledbconn.Open();

                        // Index building is started through the form's thread, and this thread
                        // then blocks until waitIndexHandles[0] is signalled.
                        this.Invoke(new StartBuildIndex(OnStartBuildIndex));

                        waitIndexHandles = new WaitHandle[] {
                            new AutoResetEvent(false)
                        };

                        WaitHandle.WaitAll(waitIndexHandles);

                        this.oledbconn.Close();
                        #endregion

                        RunQuery(conn, "if not object_id('sp_create_indexes_tmp') is null drop proc [sp_create_indexes_tmp]");
                        RunQuery(conn, "if not object_id('sp_create_tmp') is null drop proc [sp_create_tmp]");
                        RunQuery(conn, "if not object_id('sp_update_tmp') is null drop proc [sp_update_tmp]");

                        // check stop button pressed / indexes errors
                        if (!this.stop_indexes_error || this.stop_build_indexes)
                        {
                            break;
                        }
                    }
                }

                conn.Close();

                this.form.Invoke(this.SetOutputDelegate, "Instellen Database RI. done.");
            }
            catch (Exception e)
            {
                if (conn != null && conn.State == ConnectionState.Open)
                {
                    conn.Close();
                }
                if (conn_re != null && conn_re.State == ConnectionState.Open)
                {
                    conn_re.Close();
                }
                // oledbconn is a field and may still be open from the index build when an
                // exception occurs.
                if (this.oledbconn != null && this.oledbconn.State == ConnectionState.Open)
                {
                    this.oledbconn.Close();
                }

                throw (e);
            }
        }

        /// <summary>
        /// Doubles single quotes for use inside a T-SQL string literal, so a'b becomes a''b; null
        /// stays null, which string.Format renders as empty.
        /// </summary>
        private static string SqlLiteral(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// Puts a backslash before each double quote so a value wrapped in quotes on a command line
        /// stays one argument, so a"b becomes a\"b; null stays null.
        /// </summary>
        private static string QuoteArgument(string value)
        {
            return value == null ? null : value.Replace("\"", "\\\"");
        }
    }
}
