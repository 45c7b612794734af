/*
 * Checks and prepares SQL Server replication between the RE and RI databases named in the form's
 * fields, and fills the form's server, database and company combo boxes. The schema check reads
 * article columns from both sides over two open connections and compares them in both directions.
 * Configure_sp_update_publication reads a procedure's text with sp_helptext, rewrites some
 * fragments and runs the result back as one batch. CreateDbRI and SetupSubscriptionRI fill SQL
 * format templates from the m_server_*, m_db_* and m_type_server fields and run them through
 * RunQuery. The agent lookups read machineName and instanceName as left by
 * GetInstanceAndMachineName, and progress text is written to the form through Invoke.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Sql;
using System.Data.SqlClient;
using System.Diagnostics;
using System.IO;
using System.Management;
using System.Security.AccessControl;
using System.Windows.Forms;

namespace risetup
{
    public partial class FormSetup : Form
    {
        /// <summary>
        /// Returns true only when no difference is found. result is rebuilt as a report, one
        /// CRLF-ended line per finding, ending with the verdict line without a trailing CRLF.
        /// filter is put into the SQLGetArticleColumns template for both full scans, and a null
        /// filter becomes an empty string. When output_to_console is true, each line is also shown
        /// on the form.
        /// </summary>
        public bool ReplicationCheckSchemas(string filter, ref string result, bool output_to_console)
        {
            SqlConnection con_re = null;
            SqlConnection con_ri = null;

            try
            {
                // Both connections stay open for both passes. Each nested lookup runs on the other
                // connection, so neither connection ever has two readers open at once.
                con_re = new SqlConnection(String.Format(SQLConnectionString, m_server_re, m_db_re, SQLConnectionTimeout));
                con_re.Open();
                con_ri = new SqlConnection(String.Format(SQLConnectionString, m_server_ri, m_db_ri, SQLConnectionTimeout));
                con_ri.Open();

                // Whatever the caller passed in through result is discarded here.
                result = "";
                // Set by any mismatch, missing column or extra column. It only decides the final
                // verdict, so every difference is still reported.
                bool fout = false;
                // stap 1 : zijn alle ingestelde publication/articles in de RI terug te vinden
                //   en overeenkomstig ?

                string q = "Controle article-schemas:";
                if (output_to_console)
                {
                    form.Invoke(new SetOutput(OnSetOutput), new object[] { q });
                }
                result += q + "\r\n";

                // First pass: each article column found on RE is looked up on RI by article and
                // column name.
                q = String.Format(SQLGetArticleColumns, (filter==null ? "" : filter));
                SqlCommand cmd = new SqlCommand(q, con_re);
                SqlDataReader reader = cmd.ExecuteReader();
                while (reader.Read())
                {
                    // Apostrophes are doubled so that names containing them still form valid SQL
                    // literals, e.g. O'Brien becomes 'O''Brien'. This where clause replaces the
                    // filter, so the filter only limits the outer scan.
                    string where = String.Format("where [article] = '{0}' and col.[name] = '{1}'",
                        ((string)reader["article"]).Replace("'", "''"), ((string)reader["name"]).Replace("'", "''"));
                    q = String.Format(SQLGetArticleColumns, where);
                    SqlCommand cmd2 = new SqlCommand(q, con_ri);
                    SqlDataReader reader2 = cmd2.ExecuteReader();
                    // Only the first matching RI row is compared.
                    if (reader2.Read())
                    {
                        string[] properties = { "length", "xprec", "coltype", "xscale" };
                        foreach (string prop in properties)
                        {
                            // For timestamp columns only the coltype comparison is skipped.
                            // Length, xprec and xscale are still compared.
                            if (prop=="coltype" && (string)reader[prop] == "timestamp")
                            {
                                continue;
                            }
                            // Equals compares the boxed values, so a length of 50 on RE against
                            // 100 on RI gives "... : 'length' RE=50, RI=100 !".
                            if (!reader[prop].Equals(reader2[prop]))
                            {
                                q = String.Format("Article [{0}], Column [{1}] : '{2}' RE={3}, RI={4} !", 
                                    (string)reader["article"], (string)reader["name"], prop, reader[prop], reader2[prop]);
                                if (output_to_console)
                                {
                                    form.Invoke(new SetOutputError(OnSetOutputError), new object[] { q, true });
                                }
                                result += q + "\r\n";
                                fout = true;
                            }
                        }
                    }
                    else
                    {
                        // The message lists RE's own values for the column, e.g. ", length=50,
                        // xprec=0, coltype=..., xscale=0", so the missing column can be recreated
                        // on RI.
                        q = String.Format("Article [{0}], Column [{1}] ontbreekt in RI : ", (string)reader["article"], (string)reader["name"]);
                        string[] properties = { "length", "xprec", "coltype", "xscale" };
                        foreach (string prop in properties)
                        {
                            q += String.Format(", {0}={1}", prop, reader[prop]);
                        }
                        q += " !";
                        if (output_to_console)
                        {
                            form.Invoke(new SetOutputError(OnSetOutputError), new object[] { q, true });
                        }
                        result += q + "\r\n";
                        fout = true;
                    }
                    // Closed on every iteration so that the next lookup can open a new reader on
                    // con_ri.
                    reader2.Close();
                }
                reader.Close();

                // Second pass in the other direction: RI columns that have no counterpart on RE
                // are reported for removal. Property differences were already reported by the
                // first pass and are not repeated.
                q = String.Format(SQLGetArticleColumns, (filter == null ? "" : filter));
                SqlCommand cmd3 = new SqlCommand(q, con_ri);
                SqlDataReader reader3 = cmd3.ExecuteReader();
                while (reader3.Read())
                {
                    string where = String.Format("where [article] = '{0}' and col.[name] = '{1}'",
                        ((string)reader3["article"]).Replace("'", "''"), ((string)reader3["name"]).Replace("'", "''"));
                    q = String.Format(SQLGetArticleColumns, where);
                    SqlCommand cmd4 = new SqlCommand(q, con_re);
                    SqlDataReader reader4 = cmd4.ExecuteReader();
                    if (!reader4.Read())
                    {
                        q = String.Format("Article [{0}], Column [{1}] : Verwijder in RI!", (string)reader3["article"], (string)reader3["name"]);
                        if (output_to_console)
                        {
                            form.Invoke(new SetOutputError(OnSetOutputError), new object[] { q, true });
                        }
                        result += q + "\r\n";
                        fout = true;
                    }
                    reader4.Close();
                }
                reader3.Close();

                // Closed before the verdict. On the error path, the catch block closes only the
                // connections that are still open.
                con_ri.Close();
                con_re.Close();

                // Any difference gives false plus a closing request to align the schemas, even
                // when the only finding was an extra column on RI.
                if (fout)
                {
                    q = "Maak deze schemas evenredig !";
                    if (output_to_console)
                    {
                        form.Invoke(new SetOutputError(OnSetOutputError), new object[] { q, true });
                    }
                    result += q;
                    return false;
                }

                q = "Succesvol !";
                if (output_to_console)
                {
                    form.Invoke(new SetOutput(OnSetOutput), new object[] { q });
                }
                result += q;
                return true;
            }
            catch (Exception e)
            {
                // Either connection may still be null if its constructor or Open failed, hence the
                // null checks before State.
                if (con_re != null && con_re.State == ConnectionState.Open)
                {
                    con_re.Close();
                }
                if (con_ri != null && con_ri.State == ConnectionState.Open)
                {
                    con_ri.Close();
                }

                throw e;
            }
        }

        /// <summary>
        /// Reads the script file at path sp and returns its text with the first "ALTER PROC"
        /// replaced by "CREATE PROC", which turns an alter script into a create script. The match
        /// ignores case, so "alter procedure dbo.X" becomes "CREATE PROCedure dbo.X", because only
        /// the ten matched characters are swapped. Later occurrences stay as they are. A file
        /// without a match comes back unchanged apart from its line endings.
        /// </summary>
        private string CreateSP(string sp)
        {
            StreamReader sr = File.OpenText(sp);

            // Read the stream in as a string.

            string line;
            string output = "";

            // zoeken naar eerste ALTER-fragment
            bool gevonden = false;
            // Every line is re-terminated with CRLF, whatever line endings the file used.
            while ((line = sr.ReadLine()) != null)
            {
                if (!gevonden)
                {
                    // zoek naar 'ALTER statement' en vervang
                    string tekst_te_zoeken = "ALTER PROC";
                    int index = line.IndexOf(tekst_te_zoeken, StringComparison.CurrentCultureIgnoreCase);
                    if (index != -1)
                    {
                        string origine = line.Remove(index, tekst_te_zoeken.Length);
                        line = origine.Insert(index, "CREATE PROC");
                        // Stops the search, so only the first line containing the text is changed.
                        gevonden = true;
                    }
                }
                output += line + "\r\n";
            }
            return output;
        }


        /// <summary>
        /// Reads the current body of sp_update_publication on re_conn with sp_helptext and edits it
        /// row by row. It then executes the whole text as a single batch, which alters the existing
        /// procedure. The procedure must already exist in the database of re_conn. The three flags
        /// make each kind of edit happen only once, at the first row that matches.
        /// </summary>
        private void Configure_sp_update_publication(SqlConnection re_conn)
        {
            string query = String.Format("sp_helptext [{0}]", "sp_update_publication");
            SqlCommand cmd = new SqlCommand(query, re_conn);
            SqlDataReader reader = cmd.ExecuteReader();

            string line = "";
            string output = "";
            string origine;
            string tekst_te_zoeken;
            bool company_in_sp_update_publication_gezet = false;
            bool database_in_sp_update_publication_gezet = false;
            bool use_replication_gezet_0 = false;
            // sp_helptext returns the definition in several rows. They are joined exactly as they
            // are, with nothing added between them, so any line breaks come from the rows
            // themselves.
            while (reader.Read())
            {
                line = (string)reader[0];

                // eerst create fragment vervangen door alter statement
                int index = line.IndexOf("sp_update_publication", StringComparison.CurrentCultureIgnoreCase);
                // CREATE is swapped for ALTER only on rows that also name the procedure. Running a
                // CREATE for a procedure that already exists would fail.
                if (index != -1)
                {
                    // zoek naar 'CREATE statement' en vervang
                    index = line.IndexOf("CREATE PROC", StringComparison.CurrentCultureIgnoreCase);
                    if (index != -1)
                    {
                        origine = line.Remove(index, "CREATE PROC".Length);
                        line = origine.Insert(index, "ALTER PROC");
                    }
                }

                // vervang tekst voor het industriekeuze fragment
                if (!company_in_sp_update_publication_gezet)
                {
                    // zoek naar 'insert [anaCompany]' en vervang
                    tekst_te_zoeken = "insert [anaCompany]";
                    // The row holding "insert [anaCompany]" keeps only the text before the match,
                    // then gets one insert statement per entry in m_company_collection, each on
                    // its own line and each starting with that same prefix. For a row "  insert
                    // [anaCompany] ..." and entries "A%" and "B", the row becomes two lines ending
                    // in like 'A%' and like 'B'. The entries are LIKE patterns, so % and _ act as
                    // wildcards. An empty collection turns the row into an empty string. Only the
                    // first matching row is rewritten; later matching rows are dropped.
                    index = line.IndexOf(tekst_te_zoeken, StringComparison.CurrentCultureIgnoreCase);
                    if (index != -1)
                    {
                        // Remove(index) keeps only the text before the match, so the leading
                        // whitespace of the original row is reused as the prefix of each generated
                        // statement.
                        origine = line.Remove(index);
                        line = "";
                        foreach (String str in m_company_collection)
                        {
                            // The generated insert stores company names with dots turned into
                            // underscores, e.g. "A.B" becomes "A_B". Apostrophes in the pattern
                            // are doubled so that the literal stays valid.
                            line += origine.Insert(index, String.Format("insert [anaCompany] select replace([Name], '.', '_') from Company where [Name] like '{0}'\r\n", str.Replace("'", "''")));
                        }
                        company_in_sp_update_publication_gezet = true;
                    }
                }
                else if (line.IndexOf("insert [anaCompany]", StringComparison.CurrentCultureIgnoreCase) != -1)
                {
                    line = "";
                }

                // vervang de text van de name van de database, naar boven deze die overeenkomt
                // met de m_db_re
                if (!database_in_sp_update_publication_gezet)
                {
                    // zoek naar 'set @publication_db_name = 'RE'' en vervang
                    tekst_te_zoeken = "set @publication_db_name = 'RE'";
                    // Only an exact "set @publication_db_name = 'RE'" matches. Case is ignored,
                    // but the spacing must be the same. With m_db_re "Sales", the row becomes "set
                    // @publication_db_name = 'Sales'".
                    index = line.IndexOf(tekst_te_zoeken, StringComparison.CurrentCultureIgnoreCase);
                    if (index != -1)
                    {
                        origine = line.Remove(index, tekst_te_zoeken.Length);
                        line = origine.Insert(index, String.Format("set @publication_db_name = '{0}'", m_db_re.Replace("'", "''")));
                        database_in_sp_update_publication_gezet = true;
                    }
                }

                // vervang de text voor het replication-fragment wanneer er maar 1 db-server aanwezig is,
                // dan mag er geen replication ingesteld worden op REPLICATION_DB_SERVER
                // dit moet enkel bij de eerste keer gebeuren
                if (m_type_server == RITypeServer.RERIDedicated ||
                    m_type_server == RITypeServer.RIStandAloneWithoutReplication)
                {
                    // Only the first "set @use_replication = 1" is turned into 0, and only for
                    // these two server types. Other types keep every occurrence at 1.
                    if (!use_replication_gezet_0)
                    {
                        // zoek naar 'set @use_replication = 1' en vervang
                        tekst_te_zoeken = "set @use_replication = 1";
                        index = line.IndexOf(tekst_te_zoeken, StringComparison.CurrentCultureIgnoreCase);
                        if (index != -1)
                        {
                            origine = line.Remove(index, tekst_te_zoeken.Length);
                            line = origine.Insert(index, String.Format("set @use_replication = 0"));
                            use_replication_gezet_0 = true;
                        }
                    }
                }

                output += line;
            }
            // The reader must be closed before re_conn can run the rewritten batch.
            reader.Close();

            // The whole rewritten text runs as one command. A malformed edit surfaces here as a
            // SqlException, which goes up to the caller.
            cmd = new SqlCommand(output, re_conn);
            cmd.ExecuteNonQuery();
        }

        /// <summary>
        /// Selects the "Instellen Subscription RI" tree node on the UI thread and stops when that
        /// call returns false. Only the RERIDedicated setup does any database work. Every other
        /// server type just changes the selected node.
        /// </summary>
        private void SetupSubscriptionRI()
        {
            // wijzig geselecteerde tree node
            SetSelectedTreeNode set_selected_node = new SetSelectedTreeNode(OnSetSelectedTreeNode);
            if ( !(bool)this.Invoke(set_selected_node, new object[] { "Instellen Subscription RI" }) )
            {
                return;
            }

            SqlConnection con = null;
            try
            {
                if (m_type_server == RITypeServer.RERIDedicated)
                {
                    con = new SqlConnection(String.Format(SQLConnectionString, m_server_re, m_db_re, SQLConnectionTimeout));
                    con.Open();

                    // bestaande subscription droppen
                    string query = String.Format(SQLDropSubscription, m_db_re, m_server_ri);
                    // The drop template takes the RE database and the RI server. It runs on the
                    // same RE connection before the configure template.
                    RunQuery(con, query);

                    // instellingen subscription
                    DateTime date = DateTime.Today;
                    // The date is passed as eight digits, year then month then day, so it does not
                    // depend on the machine's culture.
                    string datum = date.ToString("yyyyMMdd");
                    // m_init_subscription picks the sync type value given to the configure
                    // template: "automatic" for an initial data transfer, or "replication support
                    // only" for transactions only. The choice is echoed to the output.
                    string sync_type = m_init_subscription ? "automatic" : "replication support only";
                    this.Invoke(SetOutputDelegate, new object[] { "Sync Type = " + sync_type + 
                        (m_init_subscription ? " (Initiele data-overdracht)" : " (Niet initieel, enkel transactioneel)" ) } );

                    // Template placeholders in order: RE database, RI server, RI database, date,
                    // sync type.
                    query = String.Format(SQLConfigureSubscription, m_db_re, m_server_ri, m_db_ri, datum, sync_type);
                    RunQuery(con, query);
                    con.Close();
                }
            }
            catch (Exception e)
            {
                if (con.State == ConnectionState.Open)
                {
                    con.Close();
                }
                throw e;
            }
        }

        /// <summary>
        /// Adds an access rule for Account to the directory at FileName; despite the parameter
        /// name, the path is handled as a directory. ContainerInherit with ObjectInherit and no
        /// propagation flags makes the rule apply to the folder, its subfolders and its files. The
        /// rule is added to the existing security settings, which are then written back.
        /// </summary>
        public static void AddDirSecurity(string FileName, string Account, FileSystemRights Rights, AccessControlType ControlType)
        {
            // Create a new DirectoryInfo object.
            DirectoryInfo dInfo = new DirectoryInfo(FileName);

            // Get a DirectorySecurity object that represents the 
            // current security settings.
            DirectorySecurity dSecurity = dInfo.GetAccessControl();

            // Add the FileSystemAccessRule to the security settings.
            dSecurity.AddAccessRule(new FileSystemAccessRule(Account,
                Rights, InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit,
                PropagationFlags.None, ControlType));

            // Set the new access settings.
            dInfo.SetAccessControl(dSecurity);

        }

        /// <summary>
        /// Starts filename with arguments and blocks the calling thread until the process exits,
        /// then returns its exit code. By default the window is hidden. The working directory is
        /// set only when one is given.
        /// </summary>
        private int Run(string filename, string arguments, bool hidden = true,  string workingdirectory = null)
        {
            var processStartInfo = new ProcessStartInfo(filename, arguments);
            if (hidden)
            {
                processStartInfo.WindowStyle = ProcessWindowStyle.Hidden;
            }

            if (workingdirectory != null)
            {
                processStartInfo.WorkingDirectory = workingdirectory;
            }

            var process = Process.Start(processStartInfo);
            process.WaitForExit();
            return process.ExitCode;
        }

        /// <summary>
        /// Creates the folder if needed, gives Everyone full control on it with inheritance, then
        /// shares it through "net share". Errors are not rethrown: they are written to the output.
        /// EndOutput is invoked on both the success and the error path, so the BeginOutput at the
        /// start is always closed.
        /// </summary>
        protected void CreateShare(string path, string shareName)
        {
            string t = String.Format("Creating Share {1}={0} ...", shareName, path);
            form.Invoke(new BeginOutput(OnBeginOutput), new object[] { t });
            try
            {
                if (!Directory.Exists(path)) 
	            {
                    Directory.CreateDirectory(path);
                }
                
                // ALL subfolders & files have same security as the root
                AddDirSecurity(path, "Everyone", FileSystemRights.FullControl, AccessControlType.Allow);
                DirectoryInfo di = new DirectoryInfo(path);

                // With path D:\Share and shareName Olap, the arguments are: share Olap="D:\Share"
                // /GRANT:everyone,FULL.
                t = String.Format("share {1}=\"{0}\" /GRANT:everyone,FULL", path, shareName);
                Run("net", t);

                form.Invoke(new EndOutput(OnEndOutput));
            }
            catch (Exception e)
            {
                form.Invoke(new EndOutput(OnEndOutput));
                form.Invoke(new SetOutput(OnSetOutput), new object[] { "CreateShare: " + e.Message });
            }
        }

        /// <summary>
        /// Selects the "Creatie Database RI" tree node and stops when that call returns false.
        /// Otherwise it creates the RI database and then creates two helper procedures inside it.
        /// Any failure closes the open connection and is rethrown to the caller.
        /// </summary>
        private void CreateDbRI()
        {
            // wijzig geselecteerde tree node
            SetSelectedTreeNode set_selected_node = new SetSelectedTreeNode(OnSetSelectedTreeNode);
            if (!(bool)this.Invoke(set_selected_node, new object[] { "Creatie Database RI" }))
            {
                return;
            }

            // create var database
            SqlConnection con = null;
            try
            {
                string server;
                // A stand-alone setup without replication puts the RI database on the RE server.
                // Every other type uses the RI server.
                if (m_type_server == RITypeServer.RIStandAloneWithoutReplication)
                {
                    server = m_server_re;
                }
                else
                {
                    server = m_server_ri;
                }

                // An empty database name in the connection string, since the target database does
                // not exist yet.
                con = new SqlConnection(String.Format(SQLConnectionString, server, "", SQLConnectionTimeout));
                con.Open();

                string collation = "";

                if (m_type_server == RITypeServer.RERIDedicated || 
                    m_type_server == RITypeServer.RIStandAloneWithoutReplication)
                {
                    // collation overnemen van RE-tabel
                    string q = "select databasepropertyex(@db, 'COLLATION')";
                    SqlCommand cmd = new SqlCommand(q, con);
                    // The lookup runs on the server chosen above. A null m_db_re is sent as
                    // DBNull, so it never matches a database.
                    cmd.Parameters.AddWithValue("@db", (object)m_db_re ?? DBNull.Value);
                    SqlDataReader r = cmd.ExecuteReader();
                    // databasepropertyex gives NULL for an unknown database. In that case
                    // collation stays empty and the template gets no COLLATE clause. Otherwise a
                    // value such as Latin1_General_CI_AS becomes "COLLATE Latin1_General_CI_AS".
                    if (r.Read() && !r.IsDBNull(0))
                    {
                        collation = "COLLATE " + (string)r[0];
                    }
                    r.Close();
                }

                // Template placeholders in order: RI database name, data folder, log folder,
                // collation clause (possibly empty).
                string query = String.Format(SQLCreateDatabase, m_db_ri, m_data_location, m_log_location, collation);
                RunQuery(con, query);
                if (con.State == ConnectionState.Open)
                {
                    con.Close();
                }

                // spoel query
                con = new SqlConnection(String.Format(SQLConnectionString, server, m_db_ri, SQLConnectionTimeout));
                con.Open();

                // create procedures
                RunQuery(con, "if not OBJECT_ID('sp_JobRunState') is null drop proc [sp_JobRunState]");
                query = SQL_sp_JobRunState;
                RunQuery(con, query);

                RunQuery(con, "if not OBJECT_ID('sp_start_job_and_wait') is null drop proc [sp_start_job_and_wait]");
                query = SQL_sp_start_job_and_wait;
                RunQuery(con, query);
                
                con.Close();
            }
            catch (Exception e)
            {
                if (con != null && con.State == ConnectionState.Open)
                {
                    con.Close();
                }
                throw e;
            }          
        }

        private void tvSetup_BeforeSelect(object sender, TreeViewCancelEventArgs e)
        {
        }

        /// <summary>
        /// Rebuilds the list on every drop-down from sp_databases on the server typed in
        /// comboBoxServerRI. The list is cleared first, so a failed connection leaves it empty, and
        /// the error is shown in a message box. Column 0 is the database name.
        /// </summary>
        private void comboBoxDbRI_DropDown(object sender, EventArgs e)
        {
            SqlConnection con = null;

            try
            {
                comboBoxDbRI.Items.Clear();
                string connectionstring = String.Format(SQLConnectionString, comboBoxServerRI.Text, "", SQLConnectionTimeout);
                con = new SqlConnection(connectionstring);
                con.Open();

                SqlCommand cmd = new SqlCommand("sp_databases", con);
                cmd.CommandType = CommandType.StoredProcedure;
                SqlDataReader reader = cmd.ExecuteReader();
                while (reader.Read())
                {
                    comboBoxDbRI.Items.Add(reader[0]);
                }
                reader.Close();

                con.Close();
            }
            catch (Exception exp)
            {
                if (con.State == ConnectionState.Open)
                {
                    con.Close();
                }                
                MessageBox.Show(exp.Message);
            }
        }

        /// <summary>
        /// Enumerates the SQL Server instances on the network only while the list is empty. After
        /// that, the filled list is kept. An enumeration that finds nothing leaves the list empty,
        /// so the next drop-down tries again.
        /// </summary>
        private void comboBoxServerRE_DropDown(object sender, EventArgs e)
        {
            if (comboBoxServerRE.Items.Count > 0)
            {
                return;
            }

            Cursor.Current = Cursors.WaitCursor;
            try
            {
                SqlDataSourceEnumerator instance = SqlDataSourceEnumerator.Instance;
                DataTable dataSources = instance.GetDataSources();
                FillComboData(dataSources, comboBoxServerRE);

            }
            catch (Exception exp)
            {
                MessageBox.Show(exp.Message);
            }
            Cursor.Current = Cursors.Default;
        }

        /// <summary>
        /// Uses the first two columns of the table from GetDataSources, the server name and the
        /// instance name. A default instance has a DBNull instance name and shows as "SRV". A named
        /// instance shows as "SRV\SQL2".
        /// </summary>
        private void FillComboData(DataTable table, ComboBox comboBox)
        {
            comboBox.Items.Clear();
            foreach (DataRow row in table.Rows)
            {
                string str;
                if (row[1] is DBNull)
                {
                    str = string.Format("{0}", row[0]);
                }
                else
                {
                    str = string.Format("{0}\\{1}", row[0], row[1]);
                }

                comboBox.Items.Add(str);
            }
        }

        /// <summary>
        /// While comboBoxDedicated has index 1 selected, the RE server text follows every change to
        /// the RI server text.
        /// </summary>
        private void comboBoxServerRI_TextChanged(object sender, EventArgs e)
        {
            if (comboBoxDedicated.SelectedIndex == 1)
            {
                comboBoxServerRE.Text = comboBoxServerRI.Text;
            }
        }

        /// <summary>
        /// Same caching rule as the RE server list: the network is enumerated only while this list
        /// is empty.
        /// </summary>
        private void comboBoxServerRI_DropDown(object sender, EventArgs e)
        {
            if (comboBoxServerRI.Items.Count > 0)
            {
                return;
            }

            Cursor.Current = Cursors.WaitCursor;
            try
            {
                SqlDataSourceEnumerator instance = SqlDataSourceEnumerator.Instance;
                DataTable dataSources = instance.GetDataSources();
                FillComboData(dataSources, comboBoxServerRI);

            }
            catch (Exception exp)
            {
                MessageBox.Show(exp.Message);
            }
            Cursor.Current = Cursors.Default;
        }

        private void comboBoxDbRI_Leave(object sender, EventArgs e)
        {
        }

        private void comboBoxServerRI_Leave(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Looks up the logon account of the SQL Server Agent service on the machine that hosts
        /// ri_server, through WMI on that machine's root\cimv2. A default instance (empty
        /// instanceName) uses the service SQLSERVERAGENT, and a named instance uses SQLAgent$
        /// followed by the instance name. Only the first result is used. When no service matches,
        /// SQLAgentAccountName stays empty. Nothing changes when GetInstanceAndMachineName returns
        /// false.
        /// </summary>
        private void TryFindAgentAccount(string ri_server)
        {
            if (!GetInstanceAndMachineName(ri_server))
                return;

            var ms = new ManagementScope("\\\\" + machineName + "\\root\\cimv2");

            SQLAgentServiceName = "";
            if (instanceName == "")
            {
                SQLAgentServiceName = "SQLSERVERAGENT";
            }
            else
            {
                SQLAgentServiceName = "SQLAgent$" + instanceName;
            }

            SQLAgentAccountName = "";
            SelectQuery sq = new SelectQuery("select name, startname from Win32_Service where name='" + SQLAgentServiceName + "'");
            using (var searcher = new ManagementObjectSearcher(ms, sq))
            {
                foreach (ManagementObject service in searcher.Get())
                {
                    SQLAgentAccountName = (string)service["startname"];
                    break;
                }
            }
        }

        /// <summary>
        /// Returns the WMI Started flag of the agent service. It returns false when the server name
        /// cannot be resolved or no service matches. As a side effect it also resets
        /// SQLAgentServiceName and clears SQLAgentAccountName.
        /// </summary>
        private bool IsAgentStarted(string ri_server)
        {
            bool agent_started = false;
            if (!GetInstanceAndMachineName(ri_server))
                return agent_started;

            var ms = new ManagementScope("\\\\" + machineName + "\\root\\cimv2");

            SQLAgentServiceName = "";
            if (instanceName == "")
            {
                SQLAgentServiceName = "SQLSERVERAGENT";
            }
            else
            {
                SQLAgentServiceName = "SQLAgent$" + instanceName;
            }

            SQLAgentAccountName = "";
            SelectQuery sq = new SelectQuery("select Started from Win32_Service where name='" + SQLAgentServiceName + "'");
            using (var searcher = new ManagementObjectSearcher(ms, sq))
            {
                foreach (ManagementObject service in searcher.Get())
                {
                    agent_started = (bool)service["Started"];
                    return agent_started;
                }
            }
            return agent_started;
        }

        /// <summary>
        /// Returns true only when the service State is exactly "Running". States such as "Stopped"
        /// or "Start Pending" give false, as does a missing service. Like IsAgentStarted, it also
        /// clears SQLAgentAccountName.
        /// </summary>
        private bool IsAgentRunning(string ri_server)
        {
            bool agent_running = false;
            if (!GetInstanceAndMachineName(ri_server))
                return agent_running;

            var ms = new ManagementScope("\\\\" + machineName + "\\root\\cimv2");

            SQLAgentServiceName = "";
            if (instanceName == "")
            {
                SQLAgentServiceName = "SQLSERVERAGENT";
            }
            else
            {
                SQLAgentServiceName = "SQLAgent$" + instanceName;
            }

            SQLAgentAccountName = "";
            SelectQuery sq = new SelectQuery("select State from Win32_Service where name='" + SQLAgentServiceName + "'");
            using (var searcher = new ManagementObjectSearcher(ms, sq))
            {
                foreach (ManagementObject service in searcher.Get())
                {
                    string state = (string)service["State"];
                    agent_running = state == "Running";
                    return agent_running;
                }
            }
            return agent_running;
        }

        private void comboBoxServerRI_Enter(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Same as the RI database list, but uses the server typed in comboBoxServerRE.
        /// </summary>
        private void comboBoxDbRE_DropDown(object sender, EventArgs e)
        {
            SqlConnection con = null;

            try
            {
                comboBoxDbRE.Items.Clear();
                string connectionstring = String.Format(SQLConnectionString, comboBoxServerRE.Text, "", SQLConnectionTimeout);
                con = new SqlConnection(connectionstring);
                con.Open();

                SqlCommand cmd = new SqlCommand("sp_databases", con);
                cmd.CommandType = CommandType.StoredProcedure;
                SqlDataReader reader = cmd.ExecuteReader();
                while (reader.Read())
                {
                    comboBoxDbRE.Items.Add(reader[0]);
                }
                reader.Close();

                con.Close();
            }
            catch (Exception exp)
            {
                if (con.State == ConnectionState.Open)
                {
                    con.Close();
                }                
                MessageBox.Show(exp.Message);
            }

        }

        private void comboBoxServerRE_Enter(object sender, EventArgs e)
        {
        }

        private void comboBoxServerRE_Leave(object sender, EventArgs e)
        {
        }

        private void comboBoxServerRE_TextChanged(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Same agent lookup as TryFindAgentAccount, for the server typed in comboBoxServerRI, and
        /// shows the account it finds in textBoxAgentAccount. When no service matches, the text box
        /// keeps its old value. WMI errors are shown in a message box, and the cursor is reset on
        /// every path.
        /// </summary>
        private void buttonGetAgent_Click(object sender, EventArgs e)
        {
            Cursor.Current = Cursors.WaitCursor;

            if (!GetInstanceAndMachineName(comboBoxServerRI.Text))
            { 
                Cursor.Current = Cursors.Default;
                return; 
            }

            try
            {
                var ms = new ManagementScope("\\\\" + machineName + "\\root\\cimv2");

                SQLAgentServiceName = "";
                if (instanceName == "")
                {
                    SQLAgentServiceName = "SQLSERVERAGENT";
                }
                else
                {
                    SQLAgentServiceName = "SQLAgent$" + instanceName;
                }

                SQLAgentAccountName = "";
                SelectQuery sq = new SelectQuery("select name, startname from Win32_Service where name='" + SQLAgentServiceName + "'");
                using (var searcher = new ManagementObjectSearcher(ms, sq))
                {
                    foreach (ManagementObject service in searcher.Get())
                    {
                        SQLAgentAccountName = (string)service["startname"];

                        textBoxAgentAccount.Text = SQLAgentAccountName;
                        break;
                    }
                }
            }
            catch (Exception exp)
            {
                Cursor.Current = Cursors.Default;
                MessageBox.Show(exp.Message);
            }

            Cursor.Current = Cursors.Default;
        }                 

        /// <summary>
        /// Reads the RI server's default data and log folders through SQLDefaultLocations and
        /// copies them into m_ri_data_location and m_ri_log_location. One trailing backslash is
        /// removed, so "D:\Data\" becomes "D:\Data". With several rows, the last one wins. With no
        /// rows, the defaults stay empty and the m_ri_* fields keep their old values.
        /// </summary>
        public void GetSqlRILocations()
        {
            SqlConnection con = null;

            try
            {
                string connectionstring = String.Format(SQLConnectionString, m_server_ri, "", SQLConnectionTimeout);
                con = new SqlConnection(connectionstring);
                con.Open();

                default_data_location = "";
                default_log_location = "";

                using (SqlCommand cmd = new SqlCommand(SQLDefaultLocations, con))
                {
                    using (SqlDataReader reader = cmd.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            default_data_location = (string)reader[0];
                            default_log_location = (string)reader[1];

                            if (default_data_location[default_data_location.Length - 1] == '\\')
                            {
                                default_data_location = default_data_location.Remove(default_data_location.Length - 1);
                            }
                            if (default_log_location[default_log_location.Length - 1] == '\\')
                            {
                                default_log_location = default_log_location.Remove(default_log_location.Length - 1);
                            }

                            m_ri_data_location = default_data_location;
                            m_ri_log_location = default_log_location;
                        }
                        reader.Close();
                    }
                }

                con.Close();
            }
            catch (Exception e)
            {
                if (con.State == ConnectionState.Open)
                {
                    con.Close();
                }  
                MessageBox.Show(e.Message);
            }
        }

        /// <summary>
        /// Fills the location text boxes from the server defaults. Index 2 of comboBoxDedicated
        /// queries the RE server and fixes the replication folder at C:\Olap. Any other index
        /// queries the RI server and derives the replication folder from the data folder. For
        /// example, a data default of "E:\SQLData\" gives "E:\SQLData" and "E:\SQLData\ReplData".
        /// The backup folder comes from a third column and is trimmed in the same way.
        /// </summary>
        private void buttonGetCurrentLocations_Click(object sender, EventArgs e)
        {
            SqlConnection con = null;

            Cursor.Current = Cursors.WaitCursor;
            try
            {
                if (comboBoxDedicated.SelectedIndex == 2)
                {
                    // als InstallationType RI stand-alone
                    // then set replication location to C:\Olap
                    textBoxReplicationLocation.Text = "C:\\Olap";
                }

                string connectionstring;
                if (comboBoxDedicated.SelectedIndex == 2)
                {
                    connectionstring = String.Format(SQLConnectionString, comboBoxServerRE.Text, "", SQLConnectionTimeout);
                }
                else
                {
                    connectionstring = String.Format(SQLConnectionString, comboBoxServerRI.Text, "", SQLConnectionTimeout);
                }
                con = new SqlConnection(connectionstring);
                con.Open();

                default_data_location = "";
                default_log_location = "";

                using (SqlCommand cmd = new SqlCommand(SQLDefaultLocations, con))
                {
                    using (SqlDataReader reader = cmd.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            default_data_location = (string)reader[0];
                            default_log_location = (string)reader[1];
                            default_backup_location = (string)reader[2];

                            if (default_data_location[default_data_location.Length - 1] == '\\')
                            {
                                default_data_location = default_data_location.Remove(default_data_location.Length - 1);
                            }
                            if (default_log_location[default_log_location.Length - 1] == '\\')
                            {
                                default_log_location = default_log_location.Remove(default_log_location.Length - 1);
                            }
                            if (default_backup_location[default_backup_location.Length - 1] == '\\')
                            {
                                default_backup_location = default_backup_location.Remove(default_backup_location.Length - 1);
                            }

                            textBoxDataLocation.Text = default_data_location;
                            textBoxLogLocation.Text = default_log_location;
                            textBoxBackupLocation.Text = default_backup_location;
                            if (comboBoxDedicated.SelectedIndex != 2)
                            {
                                textBoxReplicationLocation.Text = default_data_location + "\\ReplData";
                            }
                        }
                        reader.Close();
                    }
                }

                con.Close();
            }
            catch (Exception exp)
            {
                if (con.State == ConnectionState.Open)
                {
                    con.Close();
                }                
                Cursor.Current = Cursors.Default;
                MessageBox.Show(exp.Message);
            }
            Cursor.Current = Cursors.Default;
        }

        private void tvSetup_AfterSelect(object sender, TreeViewEventArgs e)
        {
            // The node's Name, not its display text, is passed on to SelectNode.
            SelectNode(e.Node.Name);
        }

        /// <summary>
        /// Loads company names from the RE server and database typed in the form. When the first
        /// attempt fails, the loop runs once more with the query against [anaCompany] instead of
        /// [Company]. When that second attempt also fails, try_again is 2 and the error is shown.
        /// Both success and the shown error end the loop through the break at the bottom, so there
        /// are never more than two attempts.
        /// </summary>
        private void comboBoxCompany_DropDown(object sender, EventArgs e)
        {
            SqlConnection con = null;

            int try_again = 0;
            string query = "select Name from [Company]";

            for (;;)
            {
                try_again++;
                try
                {
                    comboBoxCompany.Items.Clear();
                    string connectionstring = String.Format(SQLConnectionString, comboBoxServerRE.Text, comboBoxDbRE.Text, SQLConnectionTimeout);
                    con = new SqlConnection(connectionstring);
                    con.Open();

                    using (SqlCommand cmd = new SqlCommand(query, con))
                    {
                        using (SqlDataReader reader = cmd.ExecuteReader())
                        {
                            while (reader.Read())
                            {
                                comboBoxCompany.Items.Add(reader[0]);
                            }
                            reader.Close();
                        }
                    }

                    con.Close();
                }
                catch (Exception exp)
                {
                    if (con.State == ConnectionState.Open)
                    {
                        con.Close();
                    }
                    if (try_again == 1)
                    {
                        query = "select Name from [anaCompany]";
                        continue;
                    }
                      
                    MessageBox.Show(exp.Message);
                }

                break;
            }
        }
    }
}
