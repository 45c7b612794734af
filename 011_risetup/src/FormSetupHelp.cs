/*
 * Helpers for the setup form that work on SQL Server stored procedures, build indexes in parallel,
 * drive replication agents and configure Analysis Services. Procedure text is read row by row
 * through sp_helptext, edited with case-insensitive string matches and then run again or written
 * to a file. ReadIndexes fills indexes_collection with IndexPara entries. timer_indexes_Tick hands
 * them one per tick to IndexThread workers, which share the aantal_threads counter, the
 * stop_indexes_error flag and the oledbconn connection. The two sync methods start an agent, poll
 * its status, then block on an AutoResetEvent held in waitHandles until buttonRetry_Click sets it,
 * and finally check the agent's last status.
 */
using Microsoft.AnalysisServices.Xmla;
using Microsoft.Win32;
using MRG.Controls.UI;
using System;
using System.ComponentModel;
using System.Data;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using System.IO;


namespace risetup
{
    partial class FormSetup
    {
        /// <summary>
        /// Rewrites sp_create_tmp and sp_update_tmp in place. Each is read with sp_helptext, edited
        /// line by line, and the joined text is run as a single batch. In sp_create_tmp, the header
        /// becomes ALTER PROC and the exec sp_create_indexes and exec sp_create_mw_indexes calls
        /// are commented out. In sp_update_tmp, calls to sp_create are redirected to sp_create_tmp.
        /// </summary>
        void PrepareSP(System.Data.SqlClient.SqlConnection ri_conn)
        {
            string sqlCommandText = string.Format("sp_helptext [{0}]", "sp_create_tmp");

            System.Data.SqlClient.SqlCommand myCommand = new System.Data.SqlClient.SqlCommand(sqlCommandText, ri_conn);
            myCommand.CommandTimeout = 180;
            System.Data.SqlClient.SqlDataReader myReader = myCommand.ExecuteReader();
            string line = "";
            string lines = "";
            while (myReader.Read())
            {
                line = (string)myReader[0];
                int p = line.IndexOf("sp_create_tmp", StringComparison.CurrentCultureIgnoreCase);
                // The CREATE PROC to ALTER PROC swap is only tried on lines that also name the
                // procedure. The altered text can then be run against the procedure that already
                // exists.
                if (p != -1)
                {
                    p = line.IndexOf("CREATE PROC", StringComparison.CurrentCultureIgnoreCase);
                    if (p != -1)
                    {
                        // Only the matched prefix is replaced, so the rest of the keyword
                        // survives. For example, "CREATE PROCEDURE [dbo].[sp_create_tmp]" becomes
                        // "ALTER PROCEDURE [dbo].[sp_create_tmp]".
                        sqlCommandText = line.Remove(p, "CREATE PROC".Length);
                        line = sqlCommandText.Insert(p, "ALTER PROC");
                    }
                }
                p = line.IndexOf("exec sp_create_indexes", StringComparison.CurrentCultureIgnoreCase);
                if (p != -1)
                {
                    // Inserting "--" in front of the call turns the rest of that line into a T-SQL
                    // comment. The index creation is left out of the procedure body.
                    sqlCommandText = line.Insert(p, "--");
                    line = sqlCommandText;
                }
                p = line.IndexOf("exec sp_create_mw_indexes", StringComparison.CurrentCultureIgnoreCase);
                if (p != -1)
                {
                    sqlCommandText = line.Insert(p, "--");
                    line = sqlCommandText;
                }
                lines += line;
            }
            myReader.Close();

            // The edited text is sent as a single batch on the same connection. The reader must
            // already be closed, because a connection allows only one open reader here.
            myCommand = new System.Data.SqlClient.SqlCommand(lines, ri_conn);
            myCommand.ExecuteNonQuery();


            sqlCommandText = string.Format("sp_helptext [{0}]", "sp_update_tmp");

            myCommand = new System.Data.SqlClient.SqlCommand(sqlCommandText, ri_conn);
            myReader = myCommand.ExecuteReader();
            line = "";
            lines = "";
            while (myReader.Read())
            {
                line = (string)myReader[0];
                int p = line.IndexOf("sp_update_tmp", StringComparison.CurrentCultureIgnoreCase);
                if (p != -1)
                {
                    p = line.IndexOf("CREATE PROC", StringComparison.CurrentCultureIgnoreCase);
                    if (p != -1)
                    {
                        sqlCommandText = line.Remove(p, "CREATE PROC".Length);
                        line = sqlCommandText.Insert(p, "ALTER PROC");
                    }
                }
                // Only the first match on each line is changed. For example, "exec sp_create @x"
                // becomes "exec sp_create_tmp @x".
                string s = "exec sp_create";
                p = line.IndexOf(s, StringComparison.CurrentCultureIgnoreCase);
                if (p != -1)
                {
                    sqlCommandText = line.Remove(p, s.Length);
                    line = sqlCommandText.Insert(p, "exec sp_create_tmp");
                }
                lines += line;
            }
            myReader.Close();

            myCommand = new System.Data.SqlClient.SqlCommand(lines, ri_conn);
            myCommand.ExecuteNonQuery();
        }

        public static string GetAllUsersDesktopFolderPath()
        {
            // The buffer is sized to MAX_PATH before SHGetFolderPath fills it with the common (all
            // users) desktop folder. The filled text is returned as is.
            System.Text.StringBuilder szPath = new System.Text.StringBuilder(MAX_PATH);
            SHGetFolderPath(IntPtr.Zero, CSIDL_COMMON_DESKTOPDIRECTORY, IntPtr.Zero, 0, szPath);
            return szPath.ToString();
        }

        #region Indexes MW


        /// <summary>
        /// Starts at most one index worker per tick, as long as fewer than MAX_INDEX_THREADS are
        /// running. Once every entry of indexes_collection has been handed out and the running
        /// count is zero, the build is ended through OnEndBuildIndex.
        /// </summary>
        void timer_indexes_Tick(object sender, EventArgs e)
        {
            // After any worker fails, no new work is started. The error for sp_create_indexes.sql
            // is only reported once the running workers have drained to zero.
            if (stop_indexes_error)
            {
                if (aantal_threads <= 0)
                {
                    object[] parms_error = { "sp_create_indexes.sql", "" };
                    this.Invoke(new SqlErrorEdit(OnSqlError), parms_error);

                    this.Invoke(new EndBuildIndex(OnEndBuildIndex));
                }
                return;
            }

            if (aantal_threads < MAX_INDEX_THREADS)
            {
                if (aantal_index_threads < indexes_collection.Count)
                {
                    // aantal_index_threads is the position of the next entry to hand out. It is
                    // only advanced here, once per started thread.
                    IndexPara i = indexes_collection[aantal_index_threads];
                    aantal_index_threads++;
                    // The running count is raised before the thread starts, so a later tick cannot
                    // see zero while this worker is still pending. IndexThread lowers it again at
                    // its end.
                    System.Threading.Interlocked.Increment(ref aantal_threads);

                    System.Threading.Thread t = new System.Threading.Thread(new System.Threading.ParameterizedThreadStart(IndexThread));
                    t.Start(i);
                }
                else
                {
                    if (aantal_threads <= 0)
                    {

                        this.Invoke(new EndBuildIndex(OnEndBuildIndex));
                    }
                }
            }
        }

        /// <summary>
        /// Worker body for one IndexPara. It tells the form the index has started, runs the query
        /// on the shared oledbconn and counts successes in aantal_aangemaakt. On failure it shows
        /// the message and sets stop_indexes_error. Form.Invoke waits until the UI thread has
        /// handled each call.
        /// </summary>
        void IndexThread(object p)
        {

            IndexPara i = (IndexPara)p;


            form.Invoke(form.StartIndexThreadDelegate, i);

            try
            {
                string query = i.query;
                System.Data.OleDb.OleDbCommand ocmd = new System.Data.OleDb.OleDbCommand(query, oledbconn);
                // A CommandTimeout of 0 lets the OleDb command wait without a time limit, since
                // index builds can run long.
                ocmd.CommandTimeout = 0;
                
                ocmd.ExecuteNonQuery();
                System.Threading.Interlocked.Increment(ref aantal_aangemaakt);
            }
            catch (Exception ex)
            {
                form.Invoke(form.SetOutputDelegate, ex.Message);
                // Setting this flag stops timer_indexes_Tick from starting further workers.
                // Workers that are already running still finish.
                stop_indexes_error = true;
            }
            form.Invoke(form.EndIndexThreadDelegate, i);
            // The running count is lowered only after the end notice has been handled by the form.
            // timer_indexes_Tick therefore ends the build only after the UI has seen every
            // finished worker.
            System.Threading.Interlocked.Decrement(ref aantal_threads);
        }

        /// <summary>
        /// Returns the text between the marker "[name] = ''" and the next single quote. The marker
        /// is the escaped quote pair found inside a dynamic SQL string. For example, "... [name] =
        /// ''IX_A'' ..." yields "IX_A". If there is no marker or no closing quote, the result is
        /// the empty string.
        /// </summary>
        string GetIndexName(string query)
        {
            string q = "[name] = ''";

            int begin = query.IndexOf(q);
            if (begin == -1)
                return "";

            begin = begin + q.Length;

            string ret = "";

            for (int i = begin; i < query.Length; i++)
            {
                char c = query[i];
                if (c == '\'')
                {
                    int breakLength = i - begin;
                    return query.Substring(begin, breakLength);
                }
            }
            return ret;
        }

        /// <summary>
        /// Copies procedure "from" to a new procedure "to". The source text is read with
        /// sp_helptext, the name is replaced on lines that hold CREATE PROC, any existing "to" is
        /// dropped, and the edited text is run to create it.
        /// </summary>
        void CopySP(System.Data.SqlClient.SqlConnection ri_conn, string from, string to)
        {

            string sqlCommandText = string.Format("sp_helptext [{0}]", from);

            System.Data.SqlClient.SqlCommand myCommand = new System.Data.SqlClient.SqlCommand(sqlCommandText, ri_conn);
            myCommand.CommandTimeout = 180;
            System.Data.SqlClient.SqlDataReader myReader = myCommand.ExecuteReader();

            string line = "";
            string lines = "";
            while (myReader.Read())
            {
                line = (string)myReader[0];
                int p = line.IndexOf("CREATE PROC", StringComparison.CurrentCultureIgnoreCase);
                if (p != -1)
                {
                    // Only the first case-insensitive match of the old name on the header line is
                    // replaced. For example, with from "sp_a" and to "sp_b", "CREATE PROC
                    // [dbo].[sp_a]" becomes "CREATE PROC [dbo].[sp_b]".
                    p = line.IndexOf(from, StringComparison.CurrentCultureIgnoreCase);
                    if (p != -1)
                    {
                        sqlCommandText = line.Remove(p, from.Length);
                        line = sqlCommandText.Insert(p, to);
                    }
                }
                lines += line;
            }
            myReader.Close();

            // The drop is guarded by object_id, so it only runs when "to" exists. The create that
            // follows then does not fail on an existing object.
            string dropsp = "if not object_id('{0}') is null\r\nbegin\r\n    drop proc [{0}]\r\nend";

            sqlCommandText = string.Format(dropsp, to);

            myCommand = new System.Data.SqlClient.SqlCommand(sqlCommandText, ri_conn);
            myCommand.ExecuteNonQuery();

            myCommand = new System.Data.SqlClient.SqlCommand(lines, ri_conn);
            myCommand.ExecuteNonQuery();

        }
        /// <summary>
        /// Writes the text of procedure "from" to a file, with the header turned into ALTER PROC.
        /// The file can then be run against the existing procedure. The no_alter flag limits the
        /// swap to the first line that holds CREATE PROC.
        /// </summary>
        void CopySP2File(System.Data.SqlClient.SqlConnection ri_conn, string from, string file)
        {
            string sqlCommandText = string.Format("sp_helptext [{0}]", from);

            System.Data.SqlClient.SqlCommand myCommand = new System.Data.SqlClient.SqlCommand(sqlCommandText, ri_conn);
            System.Data.SqlClient.SqlDataReader myReader = myCommand.ExecuteReader();

            string line = "";
            string lines = "";
            bool no_alter = true;
            while (myReader.Read())
            {
                line = (string)myReader[0];
                if (no_alter)
                {
                    string s = "CREATE PROC";
                    int p = line.IndexOf(s, StringComparison.CurrentCultureIgnoreCase);
                    if (p != -1)
                    {
                        if (p != -1)
                        {
                            sqlCommandText = line.Remove(p, s.Length);
                            line = sqlCommandText.Insert(p, "ALTER PROC");
                        }
                        no_alter = false;
                    }

                }
                lines += line;
            }
            myReader.Close();

            // File.WriteAllText creates the file or overwrites it with the joined text.
            System.IO.File.WriteAllText(file, lines);

        }
        void ReadIndexes(System.Data.SqlClient.SqlConnection ri_conn, string p, bool clear)
        {
            if (clear)
            {
                indexes_collection.Clear();
            }
            string sqlCommandText = string.Format("sp_helptext [{0}]", p);

            System.Data.SqlClient.SqlCommand myCommand = new System.Data.SqlClient.SqlCommand(sqlCommandText, ri_conn);
            System.Data.SqlClient.SqlDataReader myReader = myCommand.ExecuteReader();
            string line = "";
            string query_para = "";
            bool reading_query = false;
            bool reading_comments = false;
            while (myReader.Read())
            {
                line = (string)myReader[0];

                int p_comment = line.IndexOf("/*", StringComparison.CurrentCultureIgnoreCase);
                if (p_comment != -1)
                {
                    reading_comments = true;
                }
                p_comment = line.IndexOf("*/", StringComparison.CurrentCultureIgnoreCase);

                if (p_comment != -1)
                {
                    reading_comments = false;
                    continue;
                }
                if (reading_comments)
                    continue;

                int p2 = line.IndexOf("set @query", StringComparison.CurrentCultureIgnoreCase);
                if (p2 != -1)
                {
                    // The header declares the variables the query text expects. @redb is the RI or
                    // RE database, depending on the server type, and @company is the company.
                    // Single quotes are doubled so the values stay valid literals; for example,
                    // O'Neil becomes 'O''Neil'. A null value becomes an empty literal.
                    string db = m_type_server == RITypeServer.RI ? m_db_ri : m_db_re;
                    query_para = string.Format("declare @query varchar(max), @redb varchar(max), @company varchar(30)\r\nset @redb = '{0}'\r\nset @company = '{1}'\r\n", (db ?? "").Replace("'", "''"), (m_company ?? "").Replace("'", "''"));
                    reading_query = true;
                }

                if (reading_query)
                {
                    // The "set @query" line and every following line, including the closing "exec"
                    // line, are appended to the current query.
                    query_para += line;
                }
                // The match is a case-insensitive substring, so any line containing "exec" ends
                // the block and produces a candidate entry.
                int p1 = line.IndexOf("exec", StringComparison.CurrentCultureIgnoreCase);
                if (p1 != -1)
                {
                    reading_query = false;

                    IndexPara i = new IndexPara();
                    i.query = query_para;
                    i.name = GetIndexName(query_para);
                    if (i.name.Length > 0)
                    {
                        indexes_collection.Add(i);
                    }
                }
            }
            myReader.Close();

        }

        #endregion

        #region Replication MW
        /// <summary>
        /// Opens a connection to the distribution server of the RE publisher. The RE database is
        /// asked through sys.sp_get_distributor, then the returned server is opened with an empty
        /// database name. If no distributor is returned, the result is null. On any failure both
        /// connections are closed and the exception is rethrown.
        /// </summary>
        private System.Data.SqlClient.SqlConnection OpenDistrConnection()
        {
            System.Data.SqlClient.SqlConnection ri_conn = null;
            System.Data.SqlClient.SqlConnection distr_conn = null;
            try
            {
                ri_conn = new System.Data.SqlClient.SqlConnection(string.Format(SQLConnectionString, m_server_re, m_db_re, SQLConnectionTimeout));
                ri_conn.Open();

                string distributionServer = "";
                string sp_gd = "sys.sp_get_distributor";

                System.Data.SqlClient.SqlCommand command_gd = new System.Data.SqlClient.SqlCommand(sp_gd, ri_conn);
                System.Data.SqlClient.SqlDataReader reader_gd = command_gd.ExecuteReader();
                while (reader_gd.Read())
                {
                    // If several rows come back, the last row's value is the one used.
                    distributionServer = (string)reader_gd["distribution server"];
                }
                reader_gd.Close();

                if (distributionServer.Length > 0)
                {
                    sp_gd = string.Format(SQLConnectionString, distributionServer, "", SQLConnectionTimeout);
                    distr_conn = new System.Data.SqlClient.SqlConnection(sp_gd);
                    // Connect to the database
                    distr_conn.Open();
                }
                // The publisher connection is only needed for the lookup and is closed before
                // returning. The caller owns and closes the distributor connection.
                ri_conn.Close();
            }
            catch (Exception e)
            {
                if (ri_conn != null && ri_conn.State == System.Data.ConnectionState.Open)
                {
                    ri_conn.Close();
                }
                if (distr_conn != null && distr_conn.State == System.Data.ConnectionState.Open)
                {
                    distr_conn.Close();
                }
                throw e;
            }
            return distr_conn;
        }

        /// <summary>
        /// Runs the snapshot agent for the RE publication and waits for the user to go on. This
        /// only happens for the RI server type; other types just report done. The status is polled
        /// until it shows In progress, Start or Retry, or about 31 one-second waits have passed.
        /// After that, OnStartSyncRE is raised, the method blocks until buttonRetry_Click sets the
        /// event, and then it fails if the agent's final status is Fail.
        /// </summary>
        private void SetupSyncRE()
        {
            // OnSetSelectedTreeNode returns false when this step should not run, and then the
            // method does nothing.
            if (!(bool)this.Invoke(new SetSelectedTreeNode(OnSetSelectedTreeNode), "Synchroniseren RE"))
            {
                return;
            }

            // For this template, the step only runs after the articles have been initialized, and
            // it uses my_publication as the publication.
            if (m_template == "Replicatie Artikelen Herstellen")
            {
                if (!m_replication_articles_init)
                {
                    return;
                }
            }
            try
            {
                string sqlCommandText;
                if (m_type_server == RITypeServer.RI)
                {
                    global_distr_conn = OpenDistrConnection();

                    if (m_template == "Replicatie Artikelen Herstellen")
                    {
                        m_publication = my_publication;
                    }
                    sqlCommandText = string.Format(SQLStartSnapshotAgent, m_server_re, m_db_re, m_publication);
                    RunQuery(global_distr_conn, sqlCommandText);

                    int aantal_waits = 0;
                    while (true)
                    {
                        sqlCommandText = string.Format(SQLAgentStatus, m_server_re, m_db_re, m_publication);
                        using (System.Data.SqlClient.SqlCommand myCommand = new System.Data.SqlClient.SqlCommand(sqlCommandText, global_distr_conn))
                        {
                            System.Data.SqlClient.SqlDataReader myReader = myCommand.ExecuteReader();
                            while (myReader.Read())
                            {
                                if (!(myReader["s_status"] is DBNull))
                                {
                                    if ((string)myReader["s_status"] == "In progress" ||
                                        (string)myReader["s_status"] == "Start" ||
                                        (string)myReader["s_status"] == "Retry")
                                    {
                                        // Setting the counter to 99 pushes it past the limit of
                                        // 30, so the outer loop ends right after this poll.
                                        aantal_waits = 99;
                                        break;
                                    }
                                }
                            }
                            myReader.Close();
                        }
                        if (aantal_waits > 30)
                        {
                            break;
                        }
                        System.Threading.Thread.Sleep(1000);
                        aantal_waits++;
                    }
                    form.Invoke(new StartSyncRE(OnStartSyncRE));

                    // A fresh unsignaled event is stored in waitHandles so that buttonRetry_Click
                    // can release it. WaitAll blocks this thread until that happens.
                    waitHandles = new WaitHandle[]
                    {
                        new AutoResetEvent(false)
                    };

                    System.Threading.WaitHandle.WaitAll(waitHandles);
                    form.Invoke(new EndSync(OnEndSync));

                    sqlCommandText = string.Format(SQLAgentStatus, m_server_re, m_db_re, m_publication);
                    using (System.Data.SqlClient.SqlCommand myCommand = new System.Data.SqlClient.SqlCommand(sqlCommandText, global_distr_conn))
                    {
                        System.Data.SqlClient.SqlDataReader myReader = myCommand.ExecuteReader();
                        // Only the first status row is checked. A snapshot failure (s_status) is
                        // reported before a log failure (l_status), each with its own comment
                        // text.
                        if (myReader.Read())
                        {
                            if (!(myReader["s_status"] is DBNull) && (string)myReader["s_status"] == "Fail")
                            {
                                throw new Exception((string)myReader["s_comments"]);
                            }
                            if (!(myReader["l_status"] is DBNull) && (string)myReader["l_status"] == "Fail")
                            {
                                throw new Exception((string)myReader["l_comments"]);
                            }
                        }
                        myReader.Close();
                    }
                    global_distr_conn.Close();
                    global_distr_conn = null;
                }
                form.Invoke(SetOutputDelegate, "Synchroniseren RE. done.");
            }
            catch (Exception e)
            {
                // The shared distributor connection is closed and cleared before rethrowing, so a
                // later step starts without a stale connection.
                if (global_distr_conn != null && global_distr_conn.State == System.Data.ConnectionState.Open)
                {
                    global_distr_conn.Close();
                }
                global_distr_conn = null;

                throw e;
            }
        }
        /// <summary>
        /// Runs the distribution agent from the RE publication to the RI database, following the
        /// same start, poll, wait and check sequence as SetupSyncRE. A failure to start the agent
        /// is only reported, and polling also stops when the background worker has a cancellation
        /// pending.
        /// </summary>
        private void SetupSyncRI()
        {
            if (!(bool)this.Invoke(new SetSelectedTreeNode(OnSetSelectedTreeNode), "Synchroniseren RI"))
            {
                return;
            }

            if (m_template == "Replicatie Artikelen Herstellen")
            {
                if (!m_replication_articles_init)
                {
                    return;
                }
            }
            try
            {
                string sqlCommandText;
                if (m_type_server == RITypeServer.RI)
                {
                    global_distr_conn = OpenDistrConnection();

                    if (m_template == "Replicatie Artikelen Herstellen")
                    {
                        m_publication = my_publication;
                    }

                    try
                    {
                        sqlCommandText = string.Format(SQLStartDistributionAgent, m_server_re, m_db_re, m_publication, m_server_ri, m_db_ri);
                        RunQuery(global_distr_conn, sqlCommandText);
                    }
                    catch (Exception ex)
                    {
                        form.Invoke(SetOutputDelegate, ex.Message);
                    }
                    int aantal_waits = 0;
                    while (true)
                    {
                        sqlCommandText = string.Format(SQLDistributionAgentStatus, m_server_re, m_db_re, m_publication, m_server_ri, m_db_ri);
                        using (System.Data.SqlClient.SqlCommand myCommand = new System.Data.SqlClient.SqlCommand(sqlCommandText, global_distr_conn))
                        {
                            System.Data.SqlClient.SqlDataReader myReader = myCommand.ExecuteReader();
                            while (myReader.Read())
                            {
                                if (!(myReader["Status"] is DBNull))
                                {
                                    if ((string)myReader["Status"] == "In progress" ||
                                        (string)myReader["Status"] == "Start" ||
                                        (string)myReader["Status"] == "Retry")
                                    {
                                        aantal_waits = 99;
                                        break;
                                    }
                                }
                            }
                            myReader.Close();
                        }
                        // Polling ends when a running state is seen, after about 31 one-second
                        // waits, or on cancellation. The wait for the user then follows in every
                        // case.
                        if (aantal_waits > 30 || backgroundWorker.CancellationPending)
                        {
                            break;
                        }
                        System.Threading.Thread.Sleep(1000);
                        aantal_waits++;
                    }
                    form.Invoke(new StartSyncRI(OnStartSyncRI));

                    waitHandles = new WaitHandle[]
                    {
                        new AutoResetEvent(false)
                    };

                    System.Threading.WaitHandle.WaitAll(waitHandles);
                    form.Invoke(form.EndSyncDelegate);

                    sqlCommandText = string.Format(SQLDistributionAgentStatus, m_server_re, m_db_re, m_publication, m_server_ri, m_db_ri);
                    using (System.Data.SqlClient.SqlCommand myCommand = new System.Data.SqlClient.SqlCommand(sqlCommandText, global_distr_conn))
                    {
                        System.Data.SqlClient.SqlDataReader myReader = myCommand.ExecuteReader();
                        if (myReader.Read())
                        {
                            // Only the first status row is checked. A Fail status raises its
                            // message column as the exception text.
                            if (!(myReader["Status"] is DBNull) && (string)myReader["Status"] == "Fail")
                            {
                                throw new Exception((string)myReader["message"]);
                            }
                        }
                        myReader.Close();
                    }
                    global_distr_conn.Close();
                    global_distr_conn = null;
                }
                form.Invoke(SetOutputDelegate, "Synchroniseren RI. done.");
            }
            catch (Exception e)
            {
                if (global_distr_conn != null && global_distr_conn.State == System.Data.ConnectionState.Open)
                {
                    global_distr_conn.Close();
                }
                throw e;
            }
        }
        #endregion

        private void backgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
        }
        private void checkBoxAgentDisabled_CheckedChanged(object sender, EventArgs e)
        {
            // When the agent is disabled, the account and password inputs and their labels are
            // disabled, and they are enabled again when it is unchecked.
            textBoxAgentAccount.Enabled = !checkBoxAgentDisabled.Checked;
            textBoxAgentPassword.Enabled = !checkBoxAgentDisabled.Checked;
            labelAgentAccountStatic.Enabled = !checkBoxAgentDisabled.Checked;
            labelAgentPasswordStatic.Enabled = !checkBoxAgentDisabled.Checked;
        }
        private void buttonEditOutput_Click(object sender, System.EventArgs e)
        {
            // GetTempFileName creates a new empty file with a unique name. The output is saved
            // there as plain text so Notepad can open it.
            string tempfile = System.IO.Path.GetTempFileName();
            richTextBoxOutput.SaveFile(tempfile, RichTextBoxStreamType.PlainText);
            System.Diagnostics.Process.Start("notepad", tempfile);
        }


        /// <summary>
        /// Signals the event that SetupSyncRE or SetupSyncRI is blocked on, which lets that thread
        /// check the agent status and go on. It then hides the retry and edit buttons, shows the
        /// loading circle and restarts timer_common.
        /// </summary>
        private void buttonRetry_Click(object sender, EventArgs e)
        {
            // waitHandles[0] must already hold the AutoResetEvent created by a sync method, since
            // it is cast and set here without a check.
            AutoResetEvent are = (AutoResetEvent)waitHandles[0];
            are.Set();
            buttonRetry.Visible = false;
            buttonEdit.Visible = false;
            this.SetLoadingCircle(true);
            timer_common.Enabled = true;
            timer_common.Start();
        }

        private void buttonEdit_Click(object sender, EventArgs e)
        {
            // Opens SSMS with the arguments from SSMS_para, filled with the failing script file,
            // the RI server and the RI database.
            string args = string.Format(SSMS_para, current_error_file, m_server_ri, m_db_ri);
            System.Diagnostics.Process.Start("ssms", args);
        }

        /// <summary>
        /// Configures Analysis Services on the RI server. It creates the backup, data and log
        /// folders and sends them to the server through XMLA, re-adds IUSR to the Administrators
        /// role, sets up the HTTP pump site and restarts the OLAP service. Failures in the IUSR and
        /// pump steps are only reported, so setup goes on. Failures elsewhere disconnect XMLA and
        /// are rethrown.
        /// </summary>
        private void SetupSSAS()
        {
            if (!(bool)this.Invoke(new SetSelectedTreeNode(OnSetSelectedTreeNode), "Instellen Analysis Services RI"))
            {
                return;
            }

            XmlaClient xmlaConnection = null;
            try
            {
                string backupDeviceDirectory = m_backup_location + @"\olap";
                string dataDirectory = m_data_location + @"\olap";
                string logDirectory = m_log_location + @"\olap";

                // A stand-alone server without replication keeps its backup, data and log folders
                // under the replication location instead of the olap subfolders.
                if (m_type_server == RITypeServer.RIStandAloneWithoutReplication)
                {
                    backupDeviceDirectory = m_replication_location + @"\backup";
                    dataDirectory = m_replication_location + @"\data";
                    logDirectory = m_replication_location + @"\log";
                }

                if (!System.IO.Directory.Exists(backupDeviceDirectory))
                    System.IO.Directory.CreateDirectory(backupDeviceDirectory);
                if (!System.IO.Directory.Exists(dataDirectory))
                    System.IO.Directory.CreateDirectory(dataDirectory);
                if (!System.IO.Directory.Exists(logDirectory))
                    System.IO.Directory.CreateDirectory(logDirectory);


                xmlaConnection = new XmlaClient();
                xmlaConnection.Connect(m_server_ri);
                // xmla_session holds the session id only while the XMLA command runs, and it is
                // cleared right after Send.
                xmla_session = xmlaConnection.SessionID;

                string XMLA = string.Format(XMLAUpdateLocations, m_server_ri, backupDeviceDirectory, dataDirectory, logDirectory);
                xmlaConnection.Send(XMLA, null);
                xmla_session = null;
                xmlaConnection.Disconnect();

                try
                {
                    form.Invoke(SetOutputDelegate, "Instellen IUSR.");

                    string pkt_privacy = "Pkt Privacy";
                    if (m_server_ri.ToUpper().Contains("HTTP"))
                    {
                        pkt_privacy = "Connect";
                    }

                    string ssas_connection_format = "Provider={3};Cache Authentication=False;Persist Security Info=True;User ID='';Initial Catalog={0};Data Source={1};Impersonation Level=Impersonate;Location=;Mode=ReadWrite;Protection Level={2};Auto Synch Period=20000;Default Isolation Mode=0;Default MDX Visual Mode=0;MDX Compatibility=0;MDX Unique Name Style=0;Non Empty Threshold=0;SQLQueryMode=Calculated;Safety Options=2;Secured Cell Value=0;SQL Compatibility=0;Compression Level=0;Real Time Olap=False;Packet Size=4096";
                    // The placeholders are filled as follows: {0} is the catalog, left empty; {1}
                    // is the RI server; {2} is the protection level; {3} is the MSOLAP provider.
                    string ri_connection_string = string.Format(ssas_connection_format, "", m_server_ri, pkt_privacy, MSOLAP);
                    server = new Microsoft.AnalysisServices.Server();
                    server.Connect(ri_connection_string);

                    Microsoft.AnalysisServices.Role r = server.Roles["Administrators"];
                    string iusr = "NT AUTHORITY\\IUSR";
                    Microsoft.AnalysisServices.RoleMember rm_new = new Microsoft.AnalysisServices.RoleMember(iusr);
                    // An existing IUSR member is removed before a new one is added, so the role
                    // never ends up with the entry twice. The loop breaks right after Remove and
                    // does not go on over a changed collection.
                    foreach (Microsoft.AnalysisServices.RoleMember rm in r.Members)
                    {
                        if (rm.Name == iusr)
                        {
                            form.Invoke(form.SetOutputDelegate, "Removing IUSR.");
                            r.Members.Remove(rm);
                            break;
                        }
                    }
                    form.Invoke(form.SetOutputDelegate, "Adding IUSR.");
                    r.Members.Add(rm_new);

                    // ExpandFull sends the role together with its changed member list to the
                    // server.
                    r.Update(Microsoft.AnalysisServices.UpdateOptions.ExpandFull);

                    server.Disconnect();
                    server = null;
                    form.Invoke(form.SetOutputDelegate, "Instellen IUSR.  Done.");
                }
                catch (Exception e)
                {
                    form.Invoke(form.SetOutputDelegate, e.Message);
                }

                GetInstanceAndMachineName(m_server_ri);

                try
                {
                    form.Invoke(form.SetOutputDelegate, "Instellen msmdpump.dll.");

                    // The OLAP service is looked up through WMI as Win32_Service by its name. Its
                    // PathName is reduced by GetStringFromQuotes to the path passed to
                    // CreateOlapSite.
                    string query = string.Format("Win32_Service.Name='{0}'", SQLOlapServiceName);
                    string path = "";
                    using (System.Management.ManagementObject mObject =
                        new System.Management.ManagementObject(new System.Management.ManagementPath(query)))
                    {
                        path = GetStringFromQuotes((string)mObject["PathName"]);

                        // The InetStp registry key is used as the sign that IIS is installed.
                        // Without it, only an error is shown and the site is not created.
                        RegistryKey iisKey = Registry.LocalMachine.OpenSubKey("Software\\Microsoft\\InetStp");
                        if (iisKey == null)
                        {
                            form.Invoke(new SetOutputError(OnSetOutputError), "IIS7 is niet geinstalleerd.  Http-connectie kan niet worden ingesteld !", false);
                        }
                        else
                        {
                            iisKey.Close();
                            this.CreateOlapSite(path);
                        }
                    }

                    form.Invoke(form.SetOutputDelegate, "Instellen msmdpump.dll.  Done.");
                }
                catch (Exception e)
                {
                    form.Invoke(form.SetOutputDelegate, e.Message);
                }

                form.Invoke(form.BeginOutputDelegate, "Restarting Analysis Server ...");

                // The service is restarted with net stop followed by net start, so the new folder
                // locations and role changes are applied.
                string cmd_options = string.Format("stop {0}", SQLOlapServiceName);
                Run("net", cmd_options, true, null);
                cmd_options = string.Format("start {0}", SQLOlapServiceName);
                Run("net", cmd_options, true, null);

                form.Invoke(form.EndOutputDelegate);
            }
            catch (Exception e)
            {
                // The XMLA connection is only disconnected here if it is still open, which is the
                // case when the failure happened between Connect and Disconnect.
                if (xmlaConnection != null && xmlaConnection.GetConnectionState(true) == System.Data.ConnectionState.Open)
                {
                    xmlaConnection.Disconnect();
                }
                throw e;
            }
        }
    }
}
