/*
 * Runs setup steps against SQL Server, replication and Analysis Services for the setup form.
 * Stored procedures are edited through their sp_helptext source: renamed, switched from CREATE to
 * ALTER, partly commented out, or written to a file. ReadIndexes splits a procedure into separate
 * index queries in indexes_collection. timer_indexes_Tick starts those queries on worker threads
 * running IndexThread, coordinated through aantal_index_threads, aantal_threads and
 * stop_indexes_error. SetupSyncRE and SetupSyncRI start replication agents through the connection
 * from OpenDistrConnection, kept in global_distr_conn, and block on waitHandles until
 * buttonRetry_Click releases them. SetupSSAS sets the Analysis Services folders, the role
 * membership and HTTP access, then restarts the service.
 */
using System;
using System.Collections.Generic;
using System.Timers;
using System.ComponentModel;
using System.Data;
using System.Data.OleDb;
using System.Data.SqlClient;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using Microsoft.AnalysisServices;
using Microsoft.AnalysisServices.Xmla;
using System.Text;
using System.IO;
using System.Diagnostics;
using System.Management;
using Microsoft.Win32;

namespace risetup
{
    public partial class FormSetup : Form
    {
        /// <summary>
        /// Alters sp_create_tmp and sp_update_tmp in place. Each body is read with sp_helptext,
        /// edited row by row and executed as one batch. sp_helptext returns the source split into
        /// rows, so each edit changes only the first match within a single row; all other rows are
        /// concatenated unchanged. Both procedures must already exist, because the rewritten text
        /// uses ALTER PROC.
        /// </summary>
        void PrepareSP(SqlConnection ri_conn)
        {
            String strSql = String.Format("sp_helptext [{0}]", "sp_create_tmp");
            SqlCommand SQLDistributorCmd = new SqlCommand(strSql, ri_conn);
            SQLDistributorCmd.CommandTimeout = 180;
            SqlDataReader SQLReader = SQLDistributorCmd.ExecuteReader();
            String create_proc = "";
            String create_proc_all = "";
            while (SQLReader.Read())
            {
                create_proc = (string)SQLReader[0];
                // The CREATE PROC header is rewritten only on a row that also names the procedure,
                // so any "create proc" text in other rows of the body stays as it is.
                int n = create_proc.IndexOf("sp_create_tmp", StringComparison.CurrentCultureIgnoreCase);
                if (n != -1)
                {
                    n = create_proc.IndexOf("CREATE PROC", StringComparison.CurrentCultureIgnoreCase);
                    if (n != -1)
                    {
                        // Removing the keyword and inserting the new one at the same index keeps
                        // the rest of the row intact. For example, "CREATE PROC sp_create_tmp"
                        // becomes "ALTER PROC sp_create_tmp". The case-insensitive match also
                        // catches "create proc" in lower case.
                        strSql = create_proc.Remove(n, "CREATE PROC".Length);
                        create_proc = strSql.Insert(n, "ALTER PROC");
                    }
                }
                n = create_proc.IndexOf("exec sp_create_indexes", StringComparison.CurrentCultureIgnoreCase);
                if (n != -1)
                {
                    // Prefixing "--" at the match turns the call, and everything after it on that
                    // row, into a T-SQL line comment. For example, "   exec sp_create_indexes"
                    // becomes "   --exec sp_create_indexes", so the altered procedure no longer
                    // runs that call.
                    strSql = create_proc.Insert(n, "--");
                    create_proc = strSql;
                }
                n = create_proc.IndexOf("exec sp_create_mw_indexes", StringComparison.CurrentCultureIgnoreCase);
                if (n != -1)
                {
                    strSql = create_proc.Insert(n, "--");
                    create_proc = strSql;
                }

                // Rows keep their own line endings from sp_helptext, so plain concatenation
                // rebuilds the full procedure text.
                create_proc_all += create_proc;
            }
            SQLReader.Close();

            // The whole rewritten definition runs as a single ALTER PROC batch. A syntax error in
            // the edited text throws here, and the stored procedure keeps its previous definition.
            SQLDistributorCmd = new SqlCommand(create_proc_all, ri_conn);
            SQLDistributorCmd.ExecuteNonQuery();

            // neem tmp sp


            strSql = String.Format("sp_helptext [{0}]", "sp_update_tmp");
            SQLDistributorCmd = new SqlCommand(strSql, ri_conn);
            SQLReader = SQLDistributorCmd.ExecuteReader();
            create_proc = "";
            create_proc_all = "";
            while (SQLReader.Read())
            {
                create_proc = (string)SQLReader[0];
                int n = create_proc.IndexOf("sp_update_tmp", StringComparison.CurrentCultureIgnoreCase);
                if (n != -1)
                {
                    n = create_proc.IndexOf("CREATE PROC", StringComparison.CurrentCultureIgnoreCase);
                    if (n != -1)
                    {
                        strSql = create_proc.Remove(n, "CREATE PROC".Length);
                        create_proc = strSql.Insert(n, "ALTER PROC");
                    }
                }

                // Replaces the first "exec sp_create" in each row with "exec sp_create_tmp". For
                // example, "exec sp_create @a" becomes "exec sp_create_tmp @a", so the altered
                // update procedure calls the procedure altered above.
                String Query = "exec sp_create";
                n = create_proc.IndexOf(Query, StringComparison.CurrentCultureIgnoreCase);
                if (n != -1)
                {
                    strSql = create_proc.Remove(n,Query.Length );
                    create_proc = strSql.Insert(n, "exec sp_create_tmp");
                }

                create_proc_all += create_proc;
            }
            SQLReader.Close();

            SQLDistributorCmd = new SqlCommand(create_proc_all, ri_conn);
            SQLDistributorCmd.ExecuteNonQuery();



        }

        /// <summary>
        /// Dispatches the queries in indexes_collection, starting at most one worker thread per
        /// tick and never more than MAX_INDEX_THREADS at once. aantal_index_threads is the position
        /// of the next query to start, and aantal_threads is the number of running workers. Example
        /// with MAX_INDEX_THREADS 4 and 10 queries: the first four ticks start queries 0 to 3.
        /// Later ticks start one more each time a worker has finished. Once all ten are started and
        /// aantal_threads drops to 0, the build is ended.
        /// </summary>
        private void timer_indexes_Tick(object sender, EventArgs e)
        {
            // After a worker failure no new queries are started. The error is reported only after
            // every running worker has finished, so the end handler never runs while index
            // statements are still executing.
            if (this.stop_indexes_error)
            {
                if (this.aantal_threads <= 0)
                {
                    this.Invoke(new SqlErrorEdit(this.OnSqlError), new object[] { "sp_create_indexes.sql", "" });
                    this.Invoke(new EndBuildIndex(this.OnEndBuildIndex));
                }
            }
            else
            {
                if (this.aantal_threads < MAX_INDEX_THREADS)
                {
                    if (this.aantal_index_threads < indexes_collection.Count)
                    {
                        IndexPara p = indexes_collection[this.aantal_index_threads];
                        this.aantal_index_threads++;
                        // The counter is raised before the thread starts. A tick that comes before
                        // the worker begins therefore already counts it and cannot take the end
                        // branch early.
                        Interlocked.Increment(ref this.aantal_threads);
                        // p is a new local on every tick, so each thread's delegate captures its
                        // own IndexPara.
                        ThreadStart job = new ThreadStart(delegate { IndexThread(p); });
                        Thread thread = new Thread(job);
                        thread.Start(); 
                    }
                    else
                        if (this.aantal_threads <= 0)
                        {
                            this.Invoke(new EndBuildIndex(this.OnEndBuildIndex));
                        }
                }
            }
        }


        /// <summary>
        /// Runs one index query on a worker thread and reports its start, any error and its end to
        /// the form through Invoke. A failure sets stop_indexes_error, which stops
        /// timer_indexes_Tick from starting further queries. aantal_aangemaakt counts only
        /// successful queries.
        /// </summary>
        private void IndexThread(object p)
        {
            IndexPara indexPara = ((IndexPara)p);
            String sql;
            OleDbCommand oledbcmd;
            string q = indexPara.query;
            form.Invoke(form.StartIndexThreadDelegate, indexPara);

            try
            {
                sql = q;
                // All workers share this.oledbconn. A CommandTimeout of 0 means no time limit, so
                // the client never cancels a long index build.
                oledbcmd = new OleDbCommand(sql, this.oledbconn);
                oledbcmd.CommandTimeout = 0;
                oledbcmd.ExecuteNonQuery();
                Interlocked.Increment(ref aantal_aangemaakt);
            }
            catch (Exception e)
            {
                form.Invoke(form.SetOutputDelegate, e.Message);
                this.stop_indexes_error = true;
            }


            // The end notification and the decrement come after the try/catch, so they happen on
            // success and failure alike. The decrement is last, so timer_indexes_Tick sees zero
            // running threads only after the form has handled the end of this index.
            form.Invoke(form.EndIndexThreadDelegate, indexPara);
            Interlocked.Decrement(ref aantal_threads);

        }

        private string GetIndexName(string query)
        {

            String str1 = "[name] = ''";
            int n = query.IndexOf(str1);
            if (n == -1)
                return "";
            n += str1.Length;
            string name = "";

            for (int i = n; i < query.Length; i++)
            {
                if (query[i] == '\'')
                {
                    int l = i - n;
                    return query.Substring(n, l);
                }
            }
            return name;
        }
        private void CopySP(SqlConnection ri_conn, String from, String to)
        {
            String strSql = String.Format("sp_helptext [{0}]", from);

            SqlCommand SQLDistributorCmd = new SqlCommand(strSql, ri_conn);
            SQLDistributorCmd.CommandTimeout = 180;
            SqlDataReader SQLReader = SQLDistributorCmd.ExecuteReader();
            String create_proc = "";
            String create_proc_all = "";
            int n;
            while (SQLReader.Read())
            {
                create_proc = (string)SQLReader[0];
                n = create_proc.IndexOf("CREATE PROC", StringComparison.CurrentCultureIgnoreCase);
                if (n != -1)
                {
                    n = create_proc.IndexOf(from, StringComparison.CurrentCultureIgnoreCase);
                    if (n != -1)
                    {
                        strSql = create_proc.Remove(n, from.Length);
                        create_proc = strSql.Insert(n, to);
                    }
                }
                create_proc_all += create_proc;
            }

            SQLReader.Close();

            // The drop has to come first, because the copied text still says CREATE PROC, which
            // fails if to already exists. object_id returns null when to does not exist, and the
            // drop is then skipped.
            String dropSQL = 
        "if not object_id('{0}') is null\r\n"+
        "begin\r\n"+
        "    drop proc [{0}]\r\n"+
        "end" ;

            strSql = String.Format(dropSQL, to);
            SQLDistributorCmd = new SqlCommand(strSql, ri_conn);
            SQLDistributorCmd.ExecuteNonQuery();


            // neem tmp sp

            SQLDistributorCmd = new SqlCommand(create_proc_all, ri_conn);
            SQLDistributorCmd.ExecuteNonQuery();


        }

        /// <summary>
        /// Writes the source of procedure from to file as an ALTER PROC script, overwriting any
        /// existing file. Only the first row containing CREATE PROC is rewritten. Rows before it
        /// are copied as they are, and first_time stays true until such a row is found. Running the
        /// script later requires the procedure to exist.
        /// </summary>
        private void CopySP2File(SqlConnection ri_conn, String from, String file)
        {
            String strSql = String.Format("sp_helptext [{0}]", from);

            SqlCommand SQLDistributorCmd = new SqlCommand(strSql, ri_conn);
            SqlDataReader SQLReader = SQLDistributorCmd.ExecuteReader();
            
            string create_proc = "";
            string create_proc_all = "";
            bool first_time = true;
            while (SQLReader.Read())
            {
                create_proc = (string)SQLReader[0];
                if (first_time)
                {
                    string create_str = "CREATE PROC";
                    int n = create_proc.IndexOf(create_str, StringComparison.CurrentCultureIgnoreCase);
                    if (n != -1)
                    {
                        if (n != -1)
                        {
                            strSql = create_proc.Remove(n, create_str.Length);
                            create_proc = strSql.Insert(n, "ALTER PROC");
                            first_time = false;
                        }
                    }
                }
                create_proc_all += create_proc;
            }

            SQLReader.Close();
                        
            System.IO.File.WriteAllText(file, create_proc_all);
        }


        private void ReadIndexes(SqlConnection ri_conn, String p, bool clear)
        {
            if (clear)
                indexes_collection.Clear();
            String sp_helptext = String.Format("sp_helptext [{0}]", p);

            SqlCommand SQLDistributorCmd = new SqlCommand(sp_helptext, ri_conn);
            SqlDataReader SQLReader = SQLDistributorCmd.ExecuteReader();

            String create_proc = "";

            String create_proc_all = "";
            bool add_query = false;
            bool comment = false;
            while (SQLReader.Read())
            {
                create_proc = (string)SQLReader[0];
                int n = create_proc.IndexOf("/*", StringComparison.CurrentCultureIgnoreCase);
                if (n != -1)
                {
                    comment = true;
                }
                n = create_proc.IndexOf("*/", StringComparison.CurrentCultureIgnoreCase);
                if (n != -1)
                {
                    comment = false;
                }
                else
                    if (comment == false)
                {
                    n = create_proc.IndexOf("set @query", StringComparison.CurrentCultureIgnoreCase);
                    if (n != -1)
                    {
                        // Each query gets its own declaration header, because IndexThread runs it
                        // as a separate command. @redb is the RI database for distribution setups
                        // and the RE database otherwise. Single quotes are doubled so the values
                        // stay valid T-SQL literals; for example, a'b is written as 'a''b'. A null
                        // value becomes an empty string.
                        string redb = m_type_server == RITypeServer.RIDistribution ? m_db_ri : m_db_re;
                        create_proc_all = String.Format("declare @query varchar(max), @redb varchar(max), @company varchar(30)\r\n" +
                                              "set @redb = '{0}'\r\n" +
                                              "set @company = '{1}'\r\n",
                                              (redb ?? "").Replace("'", "''"),
                                              (m_company ?? "").Replace("'", "''"));
                        add_query = true;
                    }
                    // The set @query row itself is appended right after the header, since
                    // add_query is already true at this point.
                    if(add_query)
                        create_proc_all += create_proc;

                    // When add_query is true, the exec row has already been appended above, so the
                    // query ends with that call. The match ignores case.
                    n = create_proc.IndexOf("exec", StringComparison.CurrentCultureIgnoreCase);
                    if(n != -1)
                    {
                        add_query = false;

                        IndexPara p1 = new IndexPara();
                        p1.query = create_proc_all;
                        p1.name = GetIndexName(create_proc_all);
                        // Queries for which GetIndexName finds no name are not added.
                        if(p1.name.Length > 0)
                            indexes_collection.Add(p1);
                    }
                }
            }
            SQLReader.Close();
        }

        /// <summary>
        /// Finds the distributor of the RE server and opens a connection to it.
        /// sys.sp_get_distributor is read on a short-lived connection to the RE database, and the
        /// distribution server column of the last row read is used. Returns null when that value is
        /// empty; otherwise the caller owns the open connection and must close it. On any failure,
        /// both connections are closed and the exception is rethrown.
        /// </summary>
        private SqlConnection OpenDistrConnection()
        {
        // distributie server open connectie
            SqlConnection con = null;
            SqlConnection con_distr = null;

            try
            {
                con = new SqlConnection(String.Format(SQLConnectionString, m_server_re, m_db_re, SQLConnectionTimeout));
                con.Open();
                string distserver = "";

                String sqlDist = "sys.sp_get_distributor";
                SqlCommand SQLDistributorCmd = new SqlCommand(sqlDist, con);
                SqlDataReader SQLReader = SQLDistributorCmd.ExecuteReader();

                while (SQLReader.Read())
                    distserver = (string)SQLReader["distribution server"];
                SQLReader.Close();

                if (distserver.Length > 0)
                {
             // distributie server
                    String SQLDistr = String.Format(SQLConnectionString, distserver, "", SQLConnectionTimeout);
                    con_distr = new SqlConnection(SQLDistr);
                    con_distr.Open();
                }
                con.Close();
            }
            catch (Exception err)
            {
                if (con != null && con.State == ConnectionState.Open)
                    con.Close();

                if (con_distr != null && con_distr.State == ConnectionState.Open)
                    con_distr.Close();

                throw err;
            }
            return con_distr;
        }

        /// <summary>
        /// For distribution setups, this starts the publication's snapshot agent through the
        /// distributor and polls until the agent reports activity. It then hands control to the
        /// form and blocks until the wait handle is set. Finally it throws if s_status or l_status
        /// is Fail. Other server types only print the done message. The method returns at once when
        /// the tree node selection returns false, or for the "Replicatie Artikelen Herstellen"
        /// template when m_replication_articles_init is false.
        /// </summary>
        private void SetupSyncRE()
        {
            if ((bool)this.Invoke(new SetSelectedTreeNode(this.OnSetSelectedTreeNode), new object[] { "Synchroniseren RE" }) == false)
                return;
            if (m_template == "Replicatie Artikelen Herstellen" && m_replication_articles_init == false)
                return;
            try
            {
                String strSql;
                int cnt;
                //replicatie sync
                if (m_type_server == RITypeServer.RIDistribution)
                {
                    global_distr_conn = OpenDistrConnection();
                    // For that template, the publication name is taken from my_publication before
                    // any agent query is formatted.
                    if (m_template == "Replicatie Artikelen Herstellen")
                        m_publication = my_publication;

                    strSql = String.Format(SQLStartSnapshotAgent,
                               m_server_re,
                               m_db_re,
                               m_publication);

       // snapshot agent start
                    RunQuery(global_distr_conn, strSql);
                    // A status of In progress, Start or Retry sets cnt to 99, which leaves the
                    // loop at once. Otherwise the loop sleeps one second per pass and gives up
                    // once cnt passes 30, after about 31 passes. A DBNull status counts as not yet
                    // active.
                    cnt = 0;
                    while (true)
                    {
                        strSql = String.Format(SQLAgentStatus, m_server_re, m_db_re, m_publication);
                        using (SqlCommand SQLDistributorCmd1 = new SqlCommand(strSql, global_distr_conn))
                        {
                            SqlDataReader SQLReader1 = SQLDistributorCmd1.ExecuteReader();
                            while (SQLReader1.Read())
                            {
                                if (SQLReader1["s_status"] is System.DBNull == false)
                                    if ((string)SQLReader1["s_status"] == "In progress" ||
                                    (string)SQLReader1["s_status"] == "Start" ||
                                    (string)SQLReader1["s_status"] == "Retry")
                                    {
                                        cnt = 99;
                                        break;
                                    }
                            }
                            SQLReader1.Close();
                        }
                        if (cnt > 30)
                            break; // we can take not longer than 30 seconds
                        Thread.Sleep(1000);
                        cnt++;
                    } // while(true)

                    form.Invoke(new StartSyncRE(this.OnStartSyncRE));

                    // A new unsignalled AutoResetEvent is stored in waitHandles, and this thread
                    // blocks on it. buttonRetry_Click sets waitHandles[0] to release it.
                    waitHandles = new WaitHandle[]{
                        new AutoResetEvent(false)
                     };

                    WaitHandle.WaitAll(waitHandles);
                    form.Invoke(new EndSync(this.OnEndSync));

            // status
                    strSql = String.Format(SQLAgentStatus, m_server_re, m_db_re, m_publication);
                    // Only the first status row is checked. A Fail in s_status throws with
                    // s_comments, and a Fail in l_status throws with l_comments. The catch below
                    // closes the distributor connection and passes the exception on.
                    using (SqlCommand SQLDistributorCmd = new SqlCommand(strSql, global_distr_conn))
                    {
                        SqlDataReader SQLReader = SQLDistributorCmd.ExecuteReader();
                        if (SQLReader.Read())
                        {
                            if (SQLReader["s_status"] is System.DBNull == false)
                                if ((string)SQLReader["s_status"] == "Fail")
                                    throw new Exception((string)SQLReader["s_comments"]);
                            if (SQLReader["l_status"] is System.DBNull == false)
                                if ((string)SQLReader["l_status"] == "Fail")
                                    throw new Exception((string)SQLReader["l_comments"]);
                        }
                        SQLReader.Close();
                    }
                    global_distr_conn.Close();
                    global_distr_conn = null;
                }
                form.Invoke(this.SetOutputDelegate, "Synchroniseren RE. done.");
            }
            catch (Exception err)
            {
                // The shared connection is closed and cleared before rethrowing, so
                // global_distr_conn is null afterwards.
                if (global_distr_conn != null && global_distr_conn.State == ConnectionState.Open)
                    global_distr_conn.Close();
                global_distr_conn = null;
                throw err;
            }
        }

        /// <summary>
        /// Works like SetupSyncRE, but drives the distribution agent, whose start and status
        /// queries are formatted with both the RE and the RI server and database. A failure to
        /// start the agent is only written to the output, and the method goes on to poll. After the
        /// wait, only the Status column is checked, and a Fail throws with the message column.
        /// </summary>
        private void SetupSyncRI()
        {
            if ((bool)this.Invoke(new SetSelectedTreeNode(this.OnSetSelectedTreeNode), new object[] { "Synchroniseren RI" }) == false)
                return;
            if (m_template == "Replicatie Artikelen Herstellen" && m_replication_articles_init == false)
                return;
            try
            {
                String strSql;
                int cnt;
                // replicatie sync
                if (m_type_server == RITypeServer.RIDistribution)
                {
                    global_distr_conn = OpenDistrConnection();
                    if (m_template == "Replicatie Artikelen Herstellen")
                        m_publication = my_publication;
                    try
                    {
                        strSql = String.Format(SQLStartDistributionAgent,
                            m_server_re,
                            m_db_re,
                            m_publication,
                            m_server_ri,
                            m_db_ri);
                        // distribution agent start
                        RunQuery(global_distr_conn, strSql);
                    }
                    catch (Exception e1)
                    {
                        form.Invoke(SetOutputDelegate, e1.Message);
                    }
                    cnt = 0;
                    while (true)
                    {
                        strSql = String.Format(SQLDistributionAgentStatus,
                             m_server_re,
                             m_db_re,
                             m_publication,
                             m_server_ri,
                             m_db_ri);
                        using (SqlCommand SQLDistributorCmd1 = new SqlCommand(strSql, global_distr_conn))
                        {
                            SqlDataReader SQLReader1 = SQLDistributorCmd1.ExecuteReader();
                            while (SQLReader1.Read())
                            {
                                if (SQLReader1["Status"] is System.DBNull == false)
                                    if ((string)SQLReader1["Status"] == "In progress" ||
                                    (string)SQLReader1["Status"] == "Start" ||
                                    (string)SQLReader1["Status"] == "Retry")
                                    {
                                        cnt = 99;
                                        break;
                                    }
                            }
                            SQLReader1.Close();

                        }
                        // A pending cancellation only shortens this poll. The wait on waitHandles
                        // below still blocks until the event is set.
                        if (cnt > 30 || backgroundWorker.CancellationPending)
                            break; // we can take not longer than 30 seconds
                        Thread.Sleep(1000);
                        cnt++;
                    } // while(true)
                    form.Invoke(new StartSyncRI(this.OnStartSyncRI));

                    waitHandles = new WaitHandle[]{
                        new AutoResetEvent(false)
                     };

                    WaitHandle.WaitAll(waitHandles);
                    form.Invoke(form.EndSyncDelegate);

            // status
                    strSql = String.Format(SQLDistributionAgentStatus,
                         m_server_re,
                         m_db_re,
                         m_publication,
                         m_server_ri,
                         m_db_ri);
                    using (SqlCommand SQLDistributorCmd = new SqlCommand(strSql, global_distr_conn))
                    {
                        SqlDataReader SQLReader = SQLDistributorCmd.ExecuteReader();
                        if (SQLReader.Read())
                        {
                            if (SQLReader["Status"] is System.DBNull == false)
                                if ((string)SQLReader["Status"] == "Fail")
                                    throw new Exception((string)SQLReader["message"]);
                        }
                        SQLReader.Close();
                    }
                    global_distr_conn.Close();
                    global_distr_conn = null;
                }
                form.Invoke(this.SetOutputDelegate, "Synchroniseren RI. done.");
            }
            catch (Exception err)
            {
                if (global_distr_conn != null && global_distr_conn.State == ConnectionState.Open)
                    global_distr_conn.Close();
                throw err;
            }
        }


        private void backgroundWorker_RunWorkerCompleted(
            object sender,
            RunWorkerCompletedEventArgs e)
        {
        }


        /// <summary>
        /// The account and password fields can be edited only while the agent is not marked as
        /// disabled.
        /// </summary>
        private void checkBoxAgentDisabled_CheckedChanged(object sender, EventArgs e)
        {
            textBoxAgentAccount.Enabled = !checkBoxAgentDisabled.Checked;
            textBoxAgentPassword.Enabled = !checkBoxAgentDisabled.Checked;
            labelAgentAccountStatic.Enabled = !checkBoxAgentDisabled.Checked;
            labelAgentPasswordStatic.Enabled = !checkBoxAgentDisabled.Checked;
        }

        private void buttonEditOutput_Click(object sender, EventArgs e)
        {
            // GetTempFileName creates an empty temporary file. SaveFile then overwrites it with
            // the output pane as plain text, and Notepad opens it.
            String File = System.IO.Path.GetTempFileName();

            richTextBoxOutput.SaveFile(File, RichTextBoxStreamType.PlainText);
            System.Diagnostics.Process.Start("notepad", File);
        }

        /// <summary>
        /// Releases the worker thread waiting on waitHandles[0], as in SetupSyncRE or SetupSyncRI.
        /// It then hides the retry and edit buttons, shows the loading indicator and restarts
        /// timer_common. waitHandles[0] must hold the AutoResetEvent created by such a method,
        /// because it is cast to that type here.
        /// </summary>
        private void buttonRetry_Click(object sender, EventArgs e)
        {
            AutoResetEvent a_event = (AutoResetEvent)waitHandles[0];
            a_event.Set();
            this.buttonRetry.Visible = false;
            this.buttonEdit.Visible = false;
            this.SetLoadingCircle(true);
            this.timer_common.Enabled = true;
            this.timer_common.Start();
        }

        private void buttonEdit_Click(object sender, EventArgs e)
        {
            // Starts the ssms program with arguments formatted from SSMS_para with
            // current_error_file, the RI server and the RI database.
            String ssms_parameter = String.Format(SSMS_para, current_error_file, m_server_ri, m_db_ri);
            System.Diagnostics.Process.Start("ssms", ssms_parameter);
        }
        /// <summary>
        /// Configures Analysis Services on the RI server in steps. It creates the backup, data and
        /// log folders and sends them to the server over XMLA. It then adds NT AUTHORITY\IUSR to
        /// the Administrators role and sets up HTTP access through msmdpump.dll when IIS is
        /// present. Last, it restarts the service with net stop and net start. The role and
        /// msmdpump steps only report their own errors; any other failure disconnects the XMLA
        /// client and is rethrown.
        /// </summary>
        private void SetupSSAS()
        {
            if ((bool)this.Invoke(new SetSelectedTreeNode(this.OnSetSelectedTreeNode), new object[] { "Instellen Analysis Services RI" }) == false)
                return;

            Microsoft.AnalysisServices.Xmla.XmlaClient c = null;

            try
            {
                // The default folders are olap subfolders of the configured locations; for
                // example, m_data_location D:\sql gives D:\sql\olap. A standalone server without
                // replication uses backup, data and log folders under m_replication_location
                // instead.
                string backup_location = m_backup_location + "\\olap";
                string data_location = m_data_location + "\\olap";
                string log_location =  m_log_location + "\\olap";

                if( m_type_server == RITypeServer.RIStandAloneWithoutReplication)
                {
                    backup_location = m_replication_location +"\\backup";
                    data_location = m_replication_location +"\\data";
                    log_location = m_replication_location +"\\log";
                }

                // Missing folders are created before the server is pointed at them.
                // CreateDirectory also creates any missing parent folders.
                if (System.IO.Directory.Exists(backup_location) == false) 
                    System.IO.Directory.CreateDirectory(backup_location);
                if (System.IO.Directory.Exists(data_location) == false)
                    System.IO.Directory.CreateDirectory(data_location);
                if (System.IO.Directory.Exists(log_location) == false)
                    System.IO.Directory.CreateDirectory(log_location);
                
                
                c = new XmlaClient();
                c.Connect(m_server_ri);
                // xmla_session holds the session ID only while the location update is sent, and is
                // cleared right after.
                xmla_session = c.SessionID;
                String update_locations = String.Format(XMLAUpdateLocations, m_server_ri,
                    backup_location, data_location, log_location);
                c.Send(update_locations, null);
                xmla_session = null;
                c.Disconnect();

                try
                {

                    form.Invoke(this.SetOutputDelegate, "Instellen IUSR.");
                    // Protection Level is Pkt Privacy by default. A server string containing HTTP
                    // in any letter case uses Connect instead. The format arguments are an empty
                    // catalog, the RI server, this level and the provider name in MSOLAP.
                    string integrated_security = "Pkt Privacy";
                    if (m_server_ri.ToUpper().Contains("HTTP"))
                        integrated_security = "Connect";
                    String conn_str = String.Format("Provider={3};" +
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
                        "", m_server_ri, integrated_security, MSOLAP);

                    server = new Server();
                    server.Connect(conn_str);
                    Role ro = server.Roles["Administrators"];
                    string iusr = "NT AUTHORITY\\IUSR";

                    RoleMember rm = new RoleMember(iusr);
                    // An existing IUSR member is removed before the new one is added, so the role
                    // ends with a single entry for it. The break is required because the
                    // collection must not change while foreach is still enumerating it.
                    foreach (RoleMember r in ro.Members)
                    {
                        if (r.Name == iusr)
                        {
                            form.Invoke(this.SetOutputDelegate, "Removing IUSR.");
                            ro.Members.Remove(r);
                            break;
                        }
                    }
                    form.Invoke(this.SetOutputDelegate, "Adding IUSR.");
                    ro.Members.Add(rm);
                    // Update with ExpandFull sends the membership change to the server; until then
                    // it exists only in the local Role object.
                    ro.Update(UpdateOptions.ExpandFull);
                    server.Disconnect();
                    server = null;
                    form.Invoke(this.SetOutputDelegate, "Instellen IUSR.  Done.");
                }
                catch (Exception err)
                {
                    // Errors in the role step are only written to the output, so the msmdpump step
                    // and the service restart still run.
                    form.Invoke(this.SetOutputDelegate, err.Message);
                }


                GetInstanceAndMachineName(m_server_ri);
                try
                {
                    form.Invoke(this.SetOutputDelegate, "Instellen msmdpump.dll.");

                    // The WMI Win32_Service PathName holds the service's command line.
                    // GetStringFromQuotes takes the quoted part of it, which is passed to
                    // CreateOlapSite.
                    String objPath = String.Format("Win32_Service.Name='{0}'", SQLOlapServiceName);
                    string PathName = "";

                    using (ManagementObject o = new ManagementObject(new ManagementPath(objPath)))
                    {
                        PathName = GetStringFromQuotes((string)o["PathName"]);
                        // The InetStp key under HKLM serves as the test for an IIS installation.
                        // Without it, the HTTP site setup is skipped and an error message is
                        // shown.
                        RegistryKey informationKey = Registry.LocalMachine.OpenSubKey(@"Software\Microsoft\InetStp");
                        if (informationKey == null)
                        {
                            form.Invoke(new SetOutputError(this.OnSetOutputError),
                             new object[] { "IIS7 is niet geinstalleerd.  Http-connectie kan niet worden ingesteld !", false });
                        }
                        else
                        {
                            informationKey.Close();
                            CreateOlapSite(PathName);
                        }
                    }
                    form.Invoke(this.SetOutputDelegate, "Instellen msmdpump.dll.  Done.");
                }
                catch (Exception err)
                {
                    form.Invoke(this.SetOutputDelegate, err.Message);
                }
                // The service is stopped and started with net after all the changes above, even
                // when the IUSR or msmdpump step failed.
                form.Invoke(this.BeginOutputDelegate, "Restarting Analysis Server ...");
                // server control restart
                String parameter = String.Format("stop {0}", SQLOlapServiceName);
                Run("net", parameter, true, null);

                parameter = String.Format("start {0}", SQLOlapServiceName);
                Run("net", parameter, true, null);

                form.Invoke(this.EndOutputDelegate);
            }
            catch (Exception e)
            {
                // On failure, an open XMLA connection is closed before the exception is rethrown.
                if (c != null && c.GetConnectionState(true) == ConnectionState.Open)
                    c.Disconnect();
                throw e;
            }
        }

        /// <summary>
        /// Asks SHGetFolderPath for the desktop folder shared by all users. The StringBuilder gets
        /// MAX_PATH capacity because the API writes the path into a caller-supplied buffer of that
        /// size.
        /// </summary>
        public static string GetAllUsersDesktopFolderPath()
        {
            StringBuilder sb = new StringBuilder(MAX_PATH);
            SHGetFolderPath(IntPtr.Zero, CSIDL_COMMON_DESKTOPDIRECTORY, IntPtr.Zero, 0, sb);
            return sb.ToString();
        }

    }
}
