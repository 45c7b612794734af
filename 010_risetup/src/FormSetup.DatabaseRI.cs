/*
 * Runs the RI database and Analysis Services steps of the setup form.
 * ScriptCurrentAndMergeWithNewProject scripts the existing OLAP database to an XMLA file and keeps
 * a timestamped backup copy. It then copies every object marked with a "Maatwerk" annotation into
 * the new project's XML, either replacing the matching object or appending it under the same
 * parent path. Each Setup* method first asks the UI thread through the SetSelectedTreeNode
 * delegate whether its step should run, and skips the step when the answer is false. The methods
 * pick the RE server for a stand-alone install without replication and the RI server otherwise.
 * Stored procedures are installed through InstallSP and ReadSP, and sp_create and sp_update are
 * run through temporary copies that are dropped afterwards.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Drawing;
using System.Windows.Forms;
using System.Data;
using System.Diagnostics;
using System.Management;
using System.Threading;
using System.Text;
using System.Xml;
using System.Xml.XPath;
using Microsoft.AnalysisServices;
using Microsoft.SqlServer.Management;
using Microsoft.Web.Administration;
using System.Data.SqlClient;
using System.Data.Sql;
using System.Globalization;
using System.Linq;

namespace risetup
{
    public partial class FormSetup : Form
    {
        /// <summary>
        /// Returns false in two cases: when the OLAP database m_olap_ri does not exist on the
        /// server, and when any exception is caught. Returns true after the merge. nav_new must be
        /// an editable navigator over the new project, because matching nodes are overwritten or
        /// appended to in place.
        /// </summary>
        private bool ScriptCurrentAndMergeWithNewProject( XPathNavigator nav_new)
        {
			string text;

			string seckey;

			string query;
			string query_init;
			string query_current;
			string result;

			Database db_old;
			Scripter scripter;
			XmlWriterSettings writersettings;

			XmlWriter writerFile;

			string current;
			MajorObject[] mo_array;
			string timestamp;

			string xmloldmw;
			XmlDocument doc;
			StringBuilder temp;
			XPathNavigator oldnavigator;
			XmlNamespaceManager oldnsmgr;

			XPathNavigator temp_old_nav;
			XPathNodeIterator nodes_old;
			string query_tree_old;

			XPathNodeIterator clone_old_nodes;

			string XmlOldDWH;

			XPathNavigator tempnav;

			try
			{
				// The protection level is "Pkt Privacy" unless the server string contains HTTP in
				// any letter case, in which case "Connect" is used instead.
				text = "Pkt Privacy";
				if ( m_server_ri.ToUpper().Contains( "HTTP"))
				{
					text = "Connect";
				}

				// The placeholders are {0} Initial Catalog, which is filled with an empty string
				// so no catalog is chosen, {1} the RI OLAP server, {2} the protection level chosen
				// above, and {3} the provider held in MSOLAP.
				seckey = "Provider={3};Cache Authentication=False;Persist Security Info=True;User ID='';Initial Catalog={0};Data Source={1};Impersonation Level=Impersonate;Location=;Mode=ReadWrite;Protection Level={2};Auto Synch Period=20000;Default Isolation Mode=0;Default MDX Visual Mode=0;MDX Compatibility=0;MDX Unique Name Style=0;Non Empty Threshold=0;SQLQueryMode=Calculated;Safety Options=2;Secured Cell Value=0;SQL Compatibility=0;Compression Level=0;Real Time Olap=False;Packet Size=4096";
				seckey = string.Format( seckey, "", m_server_ri, text, MSOLAP);

				server = new Server();
				server.Connect( seckey);

				// A missing database means this is a new project, so there is nothing to merge.
				// The method disconnects and returns false without writing any message.
				if ( server.Databases.Contains( m_olap_ri) == false)
				{
					/// Nieuw project !
					server.Disconnect();
					server = null;
					return false;
				}

				db_old = server.Databases[ m_olap_ri];
				scripter = new Scripter();

				writersettings = new XmlWriterSettings();
				writersettings.OmitXmlDeclaration = true;
				writersettings.Indent = true;

				// Appending ".xmla" to the temp name gives the path that the scripted database is
				// written to and later loaded from.
				current = System.IO.Path.GetTempFileName() + ".xmla";
				writerFile = XmlWriter.Create( current, writersettings);

				mo_array = new MajorObject[ 1];
				mo_array[ 0] = db_old;
				query = string.Format( "Scripting current project.");
				Invoke( SetOutputDelegate, new object[]{ query});
				// Writes the create script for the whole existing database, passed as a
				// one-element MajorObject array, into the temp file.
				scripter.ScriptCreate( mo_array, writerFile, true);

				// The writer must be flushed and closed before the file is copied and loaded, or
				// the XML may be incomplete.
				writerFile.Flush();
				writerFile.Close();

				// Every colon, dot, slash, hyphen and space in the culture-dependent date-time
				// text becomes an underscore, so the timestamp can be used in a file name.
				timestamp = System.DateTime.Now.ToString().Replace(":","_").Replace(".","_").Replace("/","_").Replace("-","_").Replace(" ","_");
				// The backup always goes to the fixed folder C:\ana and overwrites a file with the
				// same name. If the folder is missing, File.Copy throws and the catch below
				// returns false.
				query_current = string.Format( "C:\\ana\\Backup_NA_{0}.xmla", timestamp);
				System.IO.File.Copy( current, query_current, true);

				// From here on only the scripted file is used. Setting server to null keeps the
				// catch block from disconnecting a second time.
				server.Disconnect();
				server = null;

				//open de xmla file
				doc = new XmlDocument();
				temp = new System.Text.StringBuilder();
				xmloldmw = temp.ToString();

				doc.Load( current);

				//voorbereiden om te kunnen querien (xpath)
				oldnavigator = doc.CreateNavigator();
				// These prefixes are also passed to nav_new.SelectSingleNode later, so the new
				// project must use the same namespace URIs for its lookups to match.
				oldnsmgr = new XmlNamespaceManager( oldnavigator.NameTable);
				oldnsmgr.AddNamespace( "s", "http://schemas.microsoft.com/analysisservices/2003/engine");
				oldnsmgr.AddNamespace( "xsd", "http://www.w3.org/2001/XMLSchema");
				oldnsmgr.AddNamespace( "xsi", "http://www.w3.org/2001/XMLSchema-instance");
				oldnsmgr.AddNamespace("ddl2","http://schemas.microsoft.com/analysisservices/2003/engine/2");
				oldnsmgr.AddNamespace("ddl2_2","http://schemas.microsoft.com/analysisservices/2003/engine/2/2");
				//added for SQL server 2008
				oldnsmgr.AddNamespace("ddl100_100", "http://schemas.microsoft.com/analysisservices/2008/engine/100/100");

				// query van Maatwerk items
        query = "//s:Annotation[s:Name = \"Maatwerk\"]/..[s:ID != \"Dim_Item$Bin Code\" and s:ID != \"Dim_Item$Dimension Type\" and s:ID != \"Dim_Item$Dimension Code_1\"]/../..[s:ID != \"Fact_Warehouse_Registration_Entry\" and s:ID != \"Dim_Source_Type\" and s:ID != \"Dim_Acc__Schedule_Line\" and s:ID != \"Dim_Dimension\" and s:ID != \"Dim_Dimension_Combination\" and s:ID != \"Dim_Inventory_posting_group\" and s:ID != \"Dim_Nonrecurring_Costs\" and s:ID != \"Fact_Planning_Table\"]";

				//// aanpassing SQL 2008
                bool isNewSetup = !(SqlPathVersion == "90" || SqlPathVersion == "100");
                // For any SqlPathVersion other than "90" or "100", every "s:" in the query is
                // rewritten to "ddl2:". For example, "//s:Annotation" becomes "//ddl2:Annotation".
                if (isNewSetup)
                {
                    query = query.Replace("s:", "ddl2:");
                }

				// For each Annotation named Maatwerk, the query selects an ancestor a few levels
				// up and leaves out the listed IDs at two of those levels.
				nodes_old = oldnavigator.Select( query, oldnsmgr);
				if(nodes_old!=null)
				{
					while(nodes_old.MoveNext())
					{
						// Moves two more levels up; the element reached there is the object copied
						// into the new project.
						nodes_old.Current.MoveToParent();
						nodes_old.Current.MoveToParent();

						// The ancestor walk runs on a clone, so nodes_old.Current stays on the
						// object, whose ID and OuterXml are needed further down.
						clone_old_nodes = nodes_old.Clone();

						// Uses the same prefix rule as the query, so the paths built here resolve
						// with oldnsmgr in both schema variants.
						var tmpPrefix = "s:";
                        if (isNewSetup)
                        {
                            tmpPrefix = "ddl2:";
                        }

						// query_init is the last path step, naming the object's own element. The
						// ID predicate is added to it later.
						query_init = "/" + tmpPrefix + clone_old_nodes.Current.Name;

						// XmlOldDWH is built from the leaf toward the root by prepending one step
						// per ancestor. For ancestors Dimensions (no ID) and then Database it ends
						// as "//s:Database/s:Dimensions".
						XmlOldDWH = "";
						while ( clone_old_nodes.Current.MoveToParent())
						{
							// Skips nameless nodes such as the document root. If no Database
							// ancestor is found, the path ends without the extra leading slash.
							if ( clone_old_nodes.Current.Name.Length > 0)
							{
								temp_old_nav = clone_old_nodes.Current.SelectSingleNode( tmpPrefix + "ID",oldnsmgr);
								if ( temp_old_nav != null)
								{
									// The Database step never gets an ID predicate, even when the
									// element has an ID child.
									if ( clone_old_nodes.Current.Name != "Database")
									{
										// Adds a predicate such as [s:ID = "X"], so a path only
										// matches the same object by ID in the new project.
										query = "/" + tmpPrefix + clone_old_nodes.Current.Name + string.Format("[" + tmpPrefix + "ID = \"{0}\"]", temp_old_nav.Value);
										XmlOldDWH = query + XmlOldDWH;
									}
									else
									{
										XmlOldDWH = "/" + tmpPrefix + clone_old_nodes.Current.Name + XmlOldDWH;
									}
								}
								else
								{
									XmlOldDWH = "/" + tmpPrefix + clone_old_nodes.Current.Name + XmlOldDWH;
								}

								if ( clone_old_nodes.Current.Name == "Database")
								{
									/// Database niveau actief
									XmlOldDWH = "/" + XmlOldDWH;
									break;
								}
							}
						}

						/// de laatste node is  MW object nu aan het verwerken

						temp_old_nav = nodes_old.Current.SelectSingleNode( tmpPrefix + "ID",oldnsmgr);
						// An object without an ID child of its own is skipped silently.
						if ( temp_old_nav != null)
						{
							query_init += string.Format("[" + tmpPrefix + "ID = \"{0}\"]", temp_old_nav.Value);

							query_tree_old = XmlOldDWH + query_init;
							// Looks for the full path in the new project, for example
							// "//s:Database/s:Dimensions/s:Dimension[s:ID = \"X\"]".
							tempnav = nav_new.SelectSingleNode( query_tree_old, oldnsmgr);
							if ( tempnav != null)
							{
								// Replaces the whole element in the new project with the
								// customized version from the old project.
								tempnav.OuterXml = nodes_old.Current.OuterXml;

								query = string.Format( "MERGE: Modify {0}.", query_tree_old);
								Invoke( SetOutputDelegate, new object[]{ query});
							}
							else
							{
								// When there is no matching object, the old one is appended under
								// its parent path. If the parent path is missing as well, nothing
								// is merged and nothing is logged.
								tempnav = nav_new.SelectSingleNode( XmlOldDWH, oldnsmgr);
								if ( tempnav != null)
								{
									tempnav.AppendChild( nodes_old.Current.OuterXml );
									query = string.Format( "MERGE: Append {0}.", query_tree_old);
									Invoke( SetOutputDelegate, new object[]{ query});
								}
							}
						}
					}
				}

				// This message is written even when no Maatwerk nodes matched.
				query = string.Format( "Scripting current project.  Done.");
				Invoke( SetOutputDelegate, new object[]{ query});
			}
			catch (Exception ex)
			{
				// The same false result is returned as for a new project, so the caller cannot
				// tell the two apart from the return value alone.
				if ( server != null)
				{
					server.Disconnect();
					server = null;
				}
				result = string.Format( "ScriptCurrentASProject: {0}", ex.Message);
				Invoke( SetOutputDelegate, new object[]{ result});
				return false;
			}

			return true;
        }

        /// <summary>
        /// Runs the post-processing SSIS package through DTExec, drops views, and then runs
        /// sp_update through a temporary copy of itself, with sp_create also copied. Both copies
        /// are dropped at the end. Any exception closes the connection and is thrown again to the
        /// caller.
        /// </summary>
        private void SetupPostProcessing()
        {
			SetSelectedTreeNode selecttreenode = new SetSelectedTreeNode( OnSetSelectedTreeNode);

			SqlConnection sqlConnection;
			string server;
			string path;

			string SqlPath;

			string args;

			// When the delegate returns false, the step is skipped entirely.
			if (!(bool)this.Invoke(selecttreenode, new object[] { "Uitvoeren Naverwerking RI" })) return;

			sqlConnection = null;
			if(this.m_type_server == RITypeServer.RIStandAloneWithoutReplication)
			{
				server = this.m_server_re;
			}
			else
			{
				server = this.m_server_ri;
			}
			try
			{
				// Sets machineName from m_server_ri, even in the stand-alone case where the SQL
				// connection goes to the RE server. machineName is used as the DTExec /server
				// argument.
				this.GetInstanceAndMachineName(this.m_server_ri);

				sqlConnection = new SqlConnection(string.Format(this.SQLConnectionString, server, this.m_db_ri, this.SQLConnectionTimeout));
				sqlConnection.Open();

				SqlPath = this.SqlPathVersion;

				// An m_architecture of 0 selects "Program Files"; any other value selects "Program
				// Files (x86)". With SqlPath "110" this gives ...\Microsoft SQL
				// Server\110\DTS\Binn\DTExec.exe.
				if (this.m_architecture == 0)
				{
					path = string.Format("C:\\Program Files\\Microsoft SQL Server\\{0}\\DTS\\Binn\\DTExec.exe", SqlPath);
				}
				else
				{
					path = string.Format("C:\\Program Files (x86)\\Microsoft SQL Server\\{0}\\DTS\\Binn\\DTExec.exe", SqlPath);
				}

				// The package is looked up in MSDB by name. For database D and company C it is
				// "\MSDB\PostProcessing - D - C".
				args = string.Format("/server {0} /dt \"\\MSDB\\PostProcessing - {1} - {2}\"", this.machineName, this.m_db_ri, this.m_company);
				this.Run(path, args, false, null);

				// The path variable is reused here to hold SQL text.
				path = this.SQLDropViews;
				this.RunQuery(sqlConnection, path);

				// The temporary copies are made before PrepareSP and the edited run, and they are
				// dropped only after RunQueryEdit has finished.
				this.CopySP(sqlConnection, "sp_create", "sp_create_tmp");
				this.CopySP(sqlConnection, "sp_update", "sp_update_tmp");

				this.PrepareSP(sqlConnection);

				// Dedicated and stand-alone installs pass the RE server and database as
				// parameters; any other server type passes the RI ones.
				if (this.m_type_server == RITypeServer.RERIDedicated || this.m_type_server == RITypeServer.RIStandAloneWithoutReplication)
				{
					path = string.Format("sp_update_tmp '{0}', '{1}', '{2}'", this.m_server_re, this.m_db_re, this.m_company);
					args = string.Format("sp_update '{0}', '{1}', '{2}'", this.m_server_re, this.m_db_re, this.m_company);
				}
				else
				{
					path = string.Format("sp_update_tmp '{0}', '{1}', '{2}'", this.m_server_ri, this.m_db_ri, this.m_company);
					args = string.Format("sp_update '{0}', '{1}', '{2}'", this.m_server_ri, this.m_db_ri, this.m_company);
				}

				// RunQueryEdit is given two calls: one to the temporary procedure and one with the
				// same arguments to the original procedure.
				this.RunQueryEdit( sqlConnection, path, args);

				// The object_id guards let these drops succeed even when a copy does not exist.
				this.RunQuery(sqlConnection, "if not object_id('sp_create_tmp') is null drop proc [sp_create_tmp]");
				this.RunQuery(sqlConnection, "if not object_id('sp_update_tmp') is null drop proc [sp_update_tmp]");

				sqlConnection.Close();

				this.form.Invoke(this.SetOutputDelegate, new object[] { "PostProcessing. done." });
			}
			catch (Exception e)
			{
				if (sqlConnection != null)
				{
					if (sqlConnection.State == System.Data.ConnectionState.Open)
					{
						sqlConnection.Close();
					}
				}
				throw e;
			}
        }

        /// <summary>
        /// Runs the external Buildsnapshot tool with the server, RI database and company, and
        /// blocks until the process exits. "done" is reported once the process has ended, whatever
        /// its exit code.
        /// </summary>
        private void SetupBuildSnapshot()
        {
			SetSelectedTreeNode selecttreenode = new SetSelectedTreeNode( OnSetSelectedTreeNode);

			string server;

			string args;
			string exe;

			Process proc;

			if (!(bool)this.Invoke(selecttreenode, new object[] { "Aanmaken Voorraadketting RI" })) return;

			if (this.m_type_server == RITypeServer.RIStandAloneWithoutReplication)
			{
				server = this.m_server_re;
			}
			else
			{
				server = this.m_server_ri;
			}

			// Each argument is wrapped in double quotes so that names containing spaces arrive as
			// single arguments.
			args = string.Format("\"{0}\" \"{1}\" \"{2}\"", server, this.m_db_ri, this.m_company);
			exe = "Buildsnapshot";

            // "110" selects Buildsnapshot2012 and "120" selects Buildsnapshot2014. Every other
            // version, including "90" and "100", uses plain Buildsnapshot.
            if ( this.SqlPathVersion == "110")
            {
                exe = "Buildsnapshot2012";
            }
            else if (this.SqlPathVersion == "120")
            {
                exe = "Buildsnapshot2014";
            }

			proc = Process.Start( exe, args);
			proc.WaitForExit();

			this.form.Invoke(this.SetOutputDelegate, new object[] { "Buildsnapshot. done." });
        }

        /// <summary>
        /// Reads a SQL file line by line and swaps the first occurrence of `from` for `to`. When
        /// customizations is non-null, it also replaces marked lines and marked blocks with stored
        /// text. Lines are returned joined with CRLF.
        /// </summary>
        private string ReadSP(string path, string from, string to, Customizations customizations, bool checkunused = false)
        {
            string supplement = "";
            string all_text = "";
            bool new_code = false;

            StreamReader file;

			file = File.OpenText(path);
			// Only the first line containing `from` or `to` is considered for the swap. After
			// either is seen, no later line is changed.
			bool active_from = true;
            while (file.Peek() >= 0)
            {
                string text;

				text = file.ReadLine();

				if ( active_from)
				{
					int i;
					//check from clause
					i = text.IndexOf( from, StringComparison.CurrentCultureIgnoreCase);
					if ( i != -1)
					{
						active_from = false;
						string newtext;
						// The new keyword is put at the start of the line and the old one is
						// removed from its place. "  ALTER PROC dbo.x" becomes "CREATE PROC
						// dbo.x".
						newtext = to + text.Remove( i, from.Length);
						text = newtext;
					}

					i = text.IndexOf( to, StringComparison.CurrentCultureIgnoreCase);
					if ( i != -1)
					{
						active_from = false;
					}
				}

                if (customizations != null)
                {
                    // An inline marker runs from "--[@@" up to the next "]", and the key includes
                    // both ends. For "x --[@@A1]" the index is 2, the closing bracket is at 9, and
                    // Substring(2, 8) gives "--[@@A1]".
                    int index = text.IndexOf("--[@@", StringComparison.CurrentCultureIgnoreCase);
                    if (index != -1)
                    {
                        int index2 = text.IndexOf("]", index, StringComparison.CurrentCultureIgnoreCase);
                        if (index2 != -1)
                        {
                            string CustomKey = text.Substring(index, index2 - (index - 1));
                            if (CustomKey != null)
                            {
                                supplement = customizations.Get(CustomKey);
								if ( supplement != null)
                                {
                                    // A found supplement replaces the marker line completely and
                                    // is appended with no added CRLF. A missing key only raises a
                                    // warning, and the original line is kept.
                                    all_text += supplement;

									continue;
                                }
                                string txt = string.Format("Waarschuwing.  Onbepaald maatwerk gevonden: {0}.", CustomKey);
                                form.Invoke(new SetOutputError(OnSetOutputError), new object[] { txt, false });
                            }
                        }
                    }
                    // The block key is taken from the first "[" on the line, not from the one
                    // after "--@@begin". "--@@begin [B]" gives the key "[B]".
                    index = text.IndexOf("--@@begin", StringComparison.CurrentCultureIgnoreCase);
                    if (index != -1)
                    {
                        supplement = "";
                        index = text.IndexOf("[", StringComparison.CurrentCultureIgnoreCase);
                        if (index != -1)
                        {
                            int i = text.IndexOf("]", StringComparison.CurrentCultureIgnoreCase);
                            if (i != -1)
                            {
                                string CustomKey = text.Substring(index, i - (index - 1));
                                if (CustomKey != null)
                                {
                                    supplement = customizations.Get(CustomKey);
									if ( supplement != null)
                                    {
 										// While new_code is true, the original lines of the block
 										// are dropped until "--@@end" is reached.
 										new_code = true;
                                   }
                                    else
                                    {
                                        string txt = string.Format("Waarschuwing.  Onbepaald maatwerk gevonden: {0}.", CustomKey);
                                        form.Invoke(new SetOutputError(OnSetOutputError), new object[] { txt, false });
                                    }
                                }
                            }
                        }
                    }
                    // The "--@@end" line itself is never written out. Only the supplement is
                    // appended in its place, and when the key was not found the supplement is
                    // null, which appends nothing.
                    index = text.IndexOf("--@@end", StringComparison.CurrentCultureIgnoreCase);
                    if (index != -1)
                    {
                        new_code = false;
						text = supplement;
						supplement = "";
						all_text += text;
						continue;
                    }
					if ( new_code)
					{
						continue;
					}
                }

                // Every line that is kept gets a CRLF, including lines read while customizations
                // is null.
                all_text = all_text + text + "\r\n";
            }
            if (customizations != null)
            {
				// Text returned by GetUnused is reported as a warning and does not stop the read.
				if (checkunused)
				{
					string unused = customizations.GetUnused();
					if (unused != null)
					{
						string txt = string.Format("Waarschuwing.  Onbepaald maatwerk gevonden: \r\n{0}.", unused);
						form.Invoke(new SetOutputError(OnSetOutputError), new object[] { txt, false });
					}
				}
            }
			file.Close();

            return all_text;
        }

        /// <summary>
        /// Doubles each single quote so the value can sit inside a '...' SQL literal. "a'b" becomes
        /// "a''b", and null is returned as null.
        /// </summary>
        private static string EscapeSqlLiteral(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// Returns true when an existing procedure with "_mw" in its name is found. Otherwise it
        /// renames any existing procedure and then runs the file text twice, once as CREATE and
        /// once as ALTER. It returns false only when both runs fail.
        /// </summary>
        private bool InstallSP(SqlConnection conn, string file_sp, string name_sp)
        {
            Customizations cus = null;
            string cmd;
			bool installed;

			bool val;
			bool val2;

			string my_text;


			cmd = string.Format("select * from sysobjects where name like '{0}'", EscapeSqlLiteral(name_sp));

			// The existence check counts rows in sysobjects whose name matches with LIKE.
			installed = this.RunQueryCountRecords(conn, cmd) > 0;

			if (installed)
			{
				// An existing procedure whose name contains "_mw" is left untouched and is not
				// reinstalled from the file.
				if (name_sp.Contains("_mw"))
				{
					/// Geen SAVE van maatwerk stored procedure !
					return true;
				}

				///SP bestaat ! Deze wordt bewaard !
                my_text = System.DateTime.Now.ToString().Replace(":", "_").Replace(".", "_").Replace("/", "_").Replace("-", "_").Replace(" ", "_");
				// Renames the current procedure to "sav_<name>_<timestamp>" so the CREATE run
				// below does not collide with it.
				cmd = string.Format("sp_rename '{0}', '{2}'", EscapeSqlLiteral(name_sp), file_sp, EscapeSqlLiteral("sav_" + name_sp + "_" + my_text));
				this.RunQuery(conn, cmd);
			}

            /// CREATE standaard SP
            my_text = this.ReadSP(file_sp, "ALTER PROC", "CREATE PROC", cus, true);
            val = this.RunQuerySilent(conn, my_text, true);

            // The second run turns the text into ALTER, so a procedure that already exists, which
            // makes CREATE fail, still gets the file's body.
            my_text = this.ReadSP(file_sp, "CREATE PROC", "ALTER PROC", cus);
            val2 = this.RunQuerySilent(conn, my_text, true);
            if (!val && !val2)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Builds a Customizations set from the text of an installed procedure, read through
        /// sp_helptext row by row. Keys are extracted the same way ReadSP extracts them, so what is
        /// stored here can be reinserted there.
        /// </summary>
        private Customizations LoadCustomazationsSP(SqlConnection conn, string name_sp)
        {
			string cmd = string.Format( "sp_helptext [{0}]", name_sp);
            SqlCommand sqlCommand = new SqlCommand( cmd, conn);
			SqlDataReader sqlReader = sqlCommand.ExecuteReader();

			string text = "";
			string supplement = "";
			string CustomKey = "";
			bool starting = false;

			Customizations customizations = new Customizations();

			while (sqlReader.Read())
			{
                    text = (string)sqlReader[0];
                    int index = text.IndexOf("--[@@", StringComparison.CurrentCultureIgnoreCase);
                    if (index != -1)
                    {
                        int index2 = text.IndexOf("]", index, StringComparison.CurrentCultureIgnoreCase);
                        if (index2 != -1)
                        {
                            CustomKey = text.Substring(index, index2 - (index - 1));

							// For an inline marker, the whole row, including the marker, is stored
							// under its key.
							customizations.Add( CustomKey, text);
                        }
                    }
                    index = text.IndexOf("--@@begin", StringComparison.CurrentCultureIgnoreCase);
                    if (index != -1)
					{
						starting = true;
                        supplement = "";
                        index = text.IndexOf("[", StringComparison.CurrentCultureIgnoreCase);
                        if (index != -1)
                        {
                            int i = text.IndexOf("]", StringComparison.CurrentCultureIgnoreCase);
                            if (i != -1)
                            {
                                // When a begin row has no brackets, CustomKey keeps the previous
                                // key, so the block is stored under that key.
                                CustomKey = text.Substring(index, i - (index - 1));
                            }
                        }
                    }
 					// The begin row and the end row are both included in the block text, because
 					// starting is set before appending and cleared after. Rows are concatenated
 					// exactly as returned.
 					if ( starting)
					{
						supplement += text;
					}
                    index = text.IndexOf("--@@end", StringComparison.CurrentCultureIgnoreCase);
                    if (index != -1)
                    {
						starting = false;

						customizations.Add( CustomKey, supplement);
						supplement = "";
                    }
            }
			sqlReader.Close();
            return customizations;
        }

        /// <summary>
        /// Drops unused tables for the company and then installs procedures in a fixed order, each
        /// only after the one before it succeeds. If any install fails, the error is reported and
        /// the thread waits to be signalled, then the whole chain is retried from the start until
        /// cancellation is pending.
        /// </summary>
        private void SetupSpRI()
        {
			SetSelectedTreeNode selecttreenode = new SetSelectedTreeNode( OnSetSelectedTreeNode);

			SqlConnection sqlConnection;
			string server;

			string path;
			string sqltext;
			SqlCommand sqlCommand;

			string file_sp;
			string name_sp;

			string[] sp_files;

			if (!(bool)this.Invoke(selecttreenode, new object[] { "Instellen Stored Procedures RI" })) return;

			sqlConnection = null;
			try
			{
				if(this.m_type_server == RITypeServer.RIStandAloneWithoutReplication)
				{
					server = this.m_server_re;
				}
				else
				{
					server = this.m_server_ri;
				}
				sqlConnection = new SqlConnection(string.Format(this.SQLConnectionString, server, this.m_db_ri, this.SQLConnectionTimeout));
				sqlConnection.Open();

				// SQLDropUnusedTables is a format string that receives the company name as {0}.
				sqltext = string.Format(this.SQLDropUnusedTables, this.m_company);
				sqlCommand = new SqlCommand(sqltext, sqlConnection);
				sqlCommand.ExecuteNonQuery();

				do
				{
					file_sp = "";
					name_sp = "";

					name_sp = "sp_create_pln";
					file_sp = name_sp + ".sql";
					if (this.InstallSP(sqlConnection, file_sp, name_sp))
					{
						name_sp = "sp_create_lts";
						file_sp = name_sp + ".sql";
						if (this.InstallSP(sqlConnection, file_sp, name_sp))
						{
							name_sp = "sp_create_indexes";
							file_sp = name_sp + ".sql";
							if (this.InstallSP(sqlConnection, file_sp, name_sp))
							{
								name_sp = "sp_create";
								file_sp = name_sp + ".sql";
								if (this.InstallSP(sqlConnection, file_sp, name_sp))
								{
									name_sp = "sp_update";
									file_sp = name_sp + ".sql";
									if (this.InstallSP(sqlConnection, file_sp, name_sp))
									{
										name_sp = "sp_create_mw";
										file_sp = name_sp + ".sql";
										if (this.InstallSP(sqlConnection, file_sp, name_sp))
										{
											name_sp = "sp_create_mw_dim";
											file_sp = name_sp + ".sql";
											if (this.InstallSP(sqlConnection, file_sp, name_sp))
											{
												name_sp = "sp_create_mw_indexes";
												file_sp = name_sp + ".sql";
												if (this.InstallSP(sqlConnection, file_sp, name_sp))
												{
													name_sp = "sp_create_benchmark";
													file_sp = name_sp + ".sql";
													// A missing sp_create_benchmark.sql counts as
													// success and is not attempted.
													if ( !File.Exists( file_sp) || this.InstallSP(sqlConnection, file_sp, name_sp))
													{
														bool sp_error = false;
														// Paths come back as ".\name.sql" and are compared
														// in lower case against the fixed list, so
														// procedures already installed above are not
														// installed twice.
														sp_files = System.IO.Directory.GetFiles(".", "sp_create_*.sql");
														foreach (var f in sp_files)
														{
															var n = f.ToLower();
															if (n != ".\\sp_create_pln.sql"
																&& n != ".\\sp_create_lts.sql"
																&& n != ".\\sp_create_indexes.sql"
																&& n != ".\\sp_create.sql"
																&& n != ".\\sp_create_mw.sql"
																&& n != ".\\sp_create_mw_dim.sql"
																&& n != ".\\sp_create_mw_indexes.sql"
																&& n != ".\\sp_create_benchmark.sql")
															{
																// The procedure name is the file name without its
																// extension, for example ".\sp_create_x.sql" gives
																// "sp_create_x".
																name_sp = System.IO.Path.GetFileNameWithoutExtension(f);
																file_sp = f;
																if (!this.InstallSP(sqlConnection, f, name_sp))
																{
																	sp_error = true;
																	break;
																}
															}
														}
														// Leaves the loop when no extra file failed, which
														// includes the case where there are no extra files.
														if (!sp_error)
														{
															break;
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

					// file_sp still holds the last file attempted, which is the one that failed.
					path = string.Format("Fout gevonden in {0}.\r\nLos de fout op.", file_sp);
					form.Invoke(form.SqlErrorDelegate, new object[] { file_sp, path });

					// A fresh event is stored in waitHandles on every retry, so the code that
					// releases the wait must signal this current instance.
					this.waitHandles = new WaitHandle[]{ new AutoResetEvent(false) }; 

					System.Threading.WaitHandle.WaitAll(this.waitHandles);
				} while (this.backgroundWorker.CancellationPending == false);
			}
			catch (Exception e)
			{
				if (sqlConnection != null)
				{
					if (sqlConnection.State == System.Data.ConnectionState.Open)
					{
						sqlConnection.Close();
					}
				}
				throw e;
			}
        }

        /// <summary>
        /// Behaves differently for each m_template value. "Update Installatie" first drops the ana
        /// tables. "Replicatie Artikelen Vrijgeven" only releases replication articles and returns.
        /// The remaining templates rebuild settings, views, procedures and indexes in a loop that
        /// repeats while index errors occur.
        /// </summary>
        private void SetupDbRI()
        {
			SetSelectedTreeNode selecttreenode = new SetSelectedTreeNode( OnSetSelectedTreeNode);

			SqlConnection sqlConnection;
			SqlConnection sqlConnection2;

			SqlCommand sqlCommand;
			SqlDataReader sqlReader;

			string server;
			string path;
			string xx;
			string args;

			int i;
			string query_get_version;
			SqlCommand sqlCommand_get_version;
			float sql_version;
			string value;
			
			SqlDataAdapter da;
			DataTable dt;
			string tablename;
			string sql_select;

			if (!(bool)this.Invoke(selecttreenode, new object[] { "Instellen Database RI" })) return;

			// This template skips the step unless m_replication_articles_init has been set.
			if (this.m_template == "Replicatie Artikelen Herstellen" && !this.m_replication_articles_init)
			{
				return;
			}

			sqlConnection = null;
			sqlConnection2 = null;
			sqlReader = null;

			try
			{
				if(this.m_type_server == RITypeServer.RIStandAloneWithoutReplication)
				{
					server = this.m_server_re;
				}
				else
				{
					server = this.m_server_ri;
				}
				sqlConnection = new SqlConnection(string.Format(this.SQLConnectionString, server, this.m_db_ri, this.SQLConnectionTimeout));
				sqlConnection.Open();

				if (this.m_template == "Update Installatie")
				{
					// A failure to drop the tables is only logged, and setup goes on.
					try
					{
						sqlCommand = sqlConnection.CreateCommand();
						sqlCommand.CommandText = queryDropAnaTables;
						sqlCommand.ExecuteNonQuery();

						form.Invoke(new SetOutput(OnSetOutput), new object[] { "[ana$...$*] tabellen verwijderd !" });
					}
					catch (Exception e)
					{
						form.Invoke(form.SetOutputDelegate, new object[] { e.Message });
					}
				}

				if (this.m_template == "Replicatie Artikelen Vrijgeven")
				{
					sqlConnection2 = new SqlConnection(string.Format(this.SQLConnectionString, this.m_server_re, this.m_db_re, this.SQLConnectionTimeout));
					sqlConnection2.Open();

					// Releasing articles is allowed only in a stand-alone install. Both
					// connections are already open at this point and are closed before returning.
					if (this.m_type_server != RITypeServer.RIStandAloneWithoutReplication)
					{
						form.Invoke(new SetOutput(OnSetOutput), new object[]{ "Geen stand-alone omgeving !"});
						sqlConnection2.Close();
						sqlConnection.Close();
						return;
					}
					/// Check aantal artikelen voor
					this.publications_collection.Clear();
					path = this.SQLGetPublications;
					sqlCommand = new SqlCommand(path, sqlConnection2);
					sqlReader = sqlCommand.ExecuteReader();

					while (sqlReader.Read())
					{
						this.publications_collection.Add(sqlReader[0] as string);
					}
					sqlReader.Close();

					my_publication = (string)form.Invoke(new GetPublications( OnGetPublications));
					// An empty publication name from the dialog means the user cancelled.
					if ( my_publication == "")
					{
						sqlConnection2.Close();
						sqlConnection.Close();
						return;
					}

					path = string.Format("Select publication [{0}]", my_publication);
					form.Invoke(new SetOutput(OnSetOutput), new object[] { path });

					this.articles_collection.Clear();
					path = string.Format(this.SQLGetArticles, my_publication);
					sqlCommand = new SqlCommand(path, sqlConnection2);
					sqlReader = sqlCommand.ExecuteReader();

					while (sqlReader.Read())
					{
						this.articles_collection.Add(sqlReader[0] as string);
					}
					sqlReader.Close();

					// A false result cancels. Otherwise articles_collection is used as it stands
					// after the dialog.
					bool article_select = (bool)form.Invoke(new SetArticles(OnSetArticles), new object[] { false });
					if (article_select == false) 
					{
						sqlConnection2.Close();
						sqlConnection.Close();
						return;
					}

					xx = "";
					// i only marks the first item so that commas go between names. Articles A and
					// B give "'A', 'B'", which becomes "and [Name] in ('A', 'B')".
					i = 1;
					foreach (var article in this.articles_collection)
					{
						if (i == 1)
						{
							i++;
						}
						else
						{
							xx += ", ";
						}
						xx += string.Format( "'{0}'", EscapeSqlLiteral(article));
						path = string.Format("Artikel: {0}", article);
						form.Invoke(new SetOutput(OnSetOutput), new object[] { path });
					}

					// With an empty collection nothing is dropped and no confirmation is written.
					if (xx.Length > 0)
					{
						xx = xx.Insert(0, "and [Name] in (");
						xx += ")";

						path = string.Format(this.SQLDropArticles, this.my_publication, this.m_server_ri, xx);
						this.RunQuery(sqlConnection2, path);

						form.Invoke(new SetOutput(OnSetOutput), new object[] { "zijn vrijgegeven." });
					}

					sqlConnection2.Close();
					sqlConnection.Close();
					return;
				}

				form.Invoke(form.SetOutputDelegate, new object[] { "Deze procedure kan enige tijd duren.\r\nAanmaken views, stored procedures, indexes, ..." });

				// 99 is the fallback when the version query fails, returns no row or returns null,
				// because float.Parse throws on null and the error is caught. The fallback selects
				// the three-parameter call below.
				sql_version = 99.0F;
				sqlReader = null;
				try
				{
					query_get_version = this.SQLGetVersion;
					sqlCommand_get_version = new SqlCommand(query_get_version, sqlConnection);
					sqlReader = sqlCommand_get_version.ExecuteReader();
					if (sqlReader.Read())
					{
						value = sqlReader[0] as string;
						// The value is parsed with the invariant culture, so "3.3" always reads as
						// 3.3, whatever the machine's locale.
						sql_version = float.Parse(value, CultureInfo.InvariantCulture);
					}
					sqlReader.Close();
				}
				catch(Exception)
				{
					if (sqlReader != null)
					{
						if (sqlReader.IsClosed == false)
						{
							sqlReader.Close();
						}
					}
				}

				// Each pass repeats the full rebuild. The loop ends only through one of the breaks
				// below or by an exception.
				while (true)
				{
					// Reset at the start of every pass; a true value later on means a stop was
					// requested during this pass.
					this.stop_build_indexes = false;

					this.RunQueryInFile(sqlConnection, "anaSettings.sql");
					if (this.m_template == "Nieuwe Installatie" || this.m_template == "Settings Instellen")
					{
						FormSettings fs = new FormSettings();

						sqlCommand = new SqlCommand();
						tablename = "anaSettings";
						sql_select = string.Format("select * from [{0}]", tablename);
						sqlCommand.CommandText = sql_select;
						sqlCommand.CommandType = CommandType.Text;
						sqlCommand.Connection = sqlConnection;

						da = new SqlDataAdapter(sql_select, sqlConnection);
						// SqlCommandBuilder derives insert, update and delete commands from the
						// select, so da.Update can write grid edits back. Updates and deletes need
						// a primary key on anaSettings.
						SqlCommandBuilder mycb = new SqlCommandBuilder(da);

						dt = new DataTable(tablename);
						da.Fill(dt);

						fs.dataGridView.DataSource = dt;

						// Cancelling the dialog stops the step only for "Settings Instellen".
						// "Nieuwe Installatie" goes on with the settings unchanged.
						if (fs.ShowDialog() == DialogResult.OK)
						{
							da.Update(dt);
						}
						else
						{
							if (this.m_template == "Settings Instellen")
							{
								sqlConnection.Close();
								this.form.Invoke(this.SetOutputDelegate, new object[] { "Settings Instellen NIET doorgevoerd." });
								this.form.Invoke(this.SetOutputDelegate, new object[] { "Instellen Database RI. done." });
								return;
							}
						}
					}

					this.RunQuery(sqlConnection, this.SQLDropViewsAndProcedures);

					///Drop trigger in database hosting the RE tables

					sqlConnection2 = new SqlConnection(string.Format(this.SQLConnectionString, this.m_server_re, this.m_db_re, this.SQLConnectionTimeout));
					sqlConnection2.Open();

					this.RunQuery(sqlConnection2, this.SQLDropTriggers);

					sqlConnection2.Close();

					// Copies are made before PrepareSP so that the edited runs and ReadIndexes
					// below work on the _tmp procedures.
					this.CopySP(sqlConnection, "sp_create_indexes", "sp_create_indexes_tmp");
					this.CopySP(sqlConnection, "sp_create_mw_indexes", "sp_create_mw_indexes_tmp");

					this.CopySP(sqlConnection, "sp_create", "sp_create_tmp");
					this.CopySP(sqlConnection, "sp_update", "sp_update_tmp");

					this.PrepareSP(sqlConnection);

					if (this.m_type_server == RITypeServer.RERIDedicated || this.m_type_server == RITypeServer.RIStandAloneWithoutReplication)
					{
						// sql_version 3.3 optie Company parameter
						if (sql_version <= 3.3f)
						{
							// For a version of 3.3 or lower the company parameter is left out: 3.2
							// gives "sp_update_tmp 'srv', 'db'", while 3.4 or the 99 fallback adds
							// the company.
							args = string.Format("sp_update_tmp '{0}', '{1}'", this.m_server_re, this.m_db_re);
						}
						else
						{
							args = string.Format("sp_update_tmp '{0}', '{1}', '{2}'", this.m_server_re, this.m_db_re, this.m_company);
						}
					}
					else
					{
						// sql_version 3.3 optie Company parameter
						if (sql_version <= 3.3f)
						{
							args = string.Format("sp_update_tmp '{0}', '{1}'", this.m_server_ri, this.m_db_ri);
						}
						else
						{
							args = string.Format("sp_update_tmp '{0}', '{1}', '{2}'", this.m_server_ri, this.m_db_ri, this.m_company);
						}
					}

					// When this returns false, nothing else in the pass runs and the loop starts
					// over from anaSettings.sql.
					if (this.RunQueryEdit_sp_create(sqlConnection, args))
					{
						// A stop requested during the sp_create run leaves the loop before any
						// index is built.
						if (this.stop_build_indexes)
						{
							break;
						}
						this.ReadIndexes(sqlConnection, "sp_create_indexes_tmp", true);
						this.ReadIndexes(sqlConnection, "sp_create_mw_indexes_tmp", false);

						// The OLE DB connection is kept in the oledbconn field so the index build
						// started on the UI thread can use it and the catch block can close it.
						xx = string.Format("Provider={2};Data Source={0};Integrated Security=SSPI;Initial Catalog={1}", server, this.m_db_ri, this.SQLNCLI);
						oledbconn = new System.Data.OleDb.OleDbConnection(xx);
						oledbconn.Open();

						// The index build is started on the UI thread, and this thread then blocks
						// on a fresh event in waitIndexHandles until that event is signalled.
						Invoke(new StartBuildIndex(OnStartBuildIndex));

						this.waitIndexHandles = new WaitHandle[] { new AutoResetEvent(false) };

						System.Threading.WaitHandle.WaitAll(this.waitIndexHandles);

						oledbconn.Close();

						this.RunQuery(sqlConnection, "if not object_id('sp_create_indexes_tmp') is null drop proc [sp_create_indexes_tmp]");
						this.RunQuery(sqlConnection, "if not object_id('sp_create_tmp') is null drop proc [sp_create_tmp]");
						this.RunQuery(sqlConnection, "if not object_id('sp_update_tmp') is null drop proc [sp_update_tmp]");

						// Leaves the loop when no index error was reported or when a stop was
						// requested. Otherwise the whole rebuild runs again.
						if (!this.stop_indexes_error || this.stop_build_indexes)
						{
							///stop_indexes_error = false => All Indexes OK
							///stop_indexes_error = true & stop_build_indexes = true => Stop
							///geen indexes fouten
							break;
						}
					}
				}

				sqlConnection.Close();

				this.form.Invoke(this.SetOutputDelegate, new object[] { "Instellen Database RI. done." });
			}
			catch (Exception e)
			{
				// Each of the three connections is closed only if it is still open, and then the
				// exception is passed on.
				if (sqlConnection != null)
				{
					if (sqlConnection.State == System.Data.ConnectionState.Open)
					{
						sqlConnection.Close();
					}
				}
				if (sqlConnection2 != null)
				{
					if (sqlConnection2.State == System.Data.ConnectionState.Open)
					{
						sqlConnection2.Close();
					}
				}
				if (this.oledbconn != null)
				{
					if (this.oledbconn.State == System.Data.ConnectionState.Open)
					{
						this.oledbconn.Close();
					}
				}
				throw e;
			}
        }
    }
}
