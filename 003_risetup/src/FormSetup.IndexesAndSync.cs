/*
 * Prepares and builds SQL Server indexes and drives replication synchronisation for the setup
 * form, then configures Analysis Services. Stored procedures are read back with sp_helptext,
 * rewritten row by row and either executed again, written to a file, or split into separate index
 * queries that fill indexes_collection. A timer then starts one index thread per tick, and the
 * threads and the tick share the counters aantal_threads and aantal_index_threads and the flag
 * stop_indexes_error. The synchronisation steps open a distributor connection into
 * global_distr_conn, start an agent, poll its status, and then block the worker thread on
 * waitHandles until a UI handler such as buttonRetry_Click sets it. Most steps first select a tree
 * node on the UI thread and are skipped when that call returns false.
 */
using System;
using System.Collections;
using System.Data;
using System.Data.SqlClient;
using System.Data.OleDb;
using System.Windows.Forms;
using System.IO;
using System.Security.Principal;
using System.Management;				// ManagementObject ....
using System.Security.AccessControl;	// Folder acl
using System.ComponentModel;			// background worker
using System.Threading;

using System.Text;						// String builder 

using Microsoft.Win32;
using System.Runtime.InteropServices;
using Microsoft.AnalysisServices;
using Microsoft.AnalysisServices.Xmla;	// XMLAClient
using Microsoft.Web.Administration;
using System.Xml.XPath;


using Microsoft.SqlServer.Management.Smo;

namespace risetup
{
    public partial class FormSetup : Form
    {
        /// <summary>
        /// Redefines sp_create_tmp so that it no longer runs the index procedures, and
        /// sp_update_tmp so that it calls sp_create_tmp. Each procedure's source is read back,
        /// edited row by row and executed again as ALTER PROC. Both procedures must already exist
        /// on ri_conn.
        /// </summary>
        private void PrepareSP(SqlConnection ri_conn)
        {
            string txt;
            SqlCommand cmd;
            SqlDataReader dr;

            // sp_helptext returns the procedure source as rows, each ending with its own line
            // break, so appending the rows in order rebuilds the full script.
            txt = string.Format("sp_helptext [{0}]", "sp_create_tmp");
            cmd = new SqlCommand(txt, ri_conn);
            cmd.CommandTimeout = 180;
            dr = cmd.ExecuteReader();

            string buf = "";
            string script = "";
            int pos;

            while (dr.Read())
            {
                buf = (string)dr[0];
                pos = buf.IndexOf("sp_create_tmp", StringComparison.CurrentCultureIgnoreCase);
                // CREATE PROC becomes ALTER PROC only on a row that also contains the procedure
                // name, so the rebuilt script redefines the existing procedure instead of failing
                // because it already exists.
                if (pos != -1)
                {
                    pos = buf.IndexOf("CREATE PROC", StringComparison.CurrentCultureIgnoreCase);
                    if (pos != -1)
                    {
                        txt = buf.Remove(pos, "CREATE PROC".Length);
                        buf = txt.Insert(pos, "ALTER PROC");
                    }
                }
                // exec sp_create_indexes uitschakelen
                pos = buf.IndexOf("exec sp_create_indexes", StringComparison.CurrentCultureIgnoreCase);
                if (pos != -1)
                {
                    // Inserting "--" at the match turns the rest of that source line into a
                    // comment, so the altered sp_create_tmp no longer runs that index call itself.
                    buf = buf.Insert(pos, "--");
                }
                pos = buf.IndexOf("exec sp_create_mw_indexes", StringComparison.CurrentCultureIgnoreCase);
                if (pos != -1)
                {
                    buf = buf.Insert(pos, "--");
                }
                script += buf;
            }
            dr.Close();
            // The rebuilt text runs as one batch with the connection's default timeout, unlike the
            // 180 seconds set for the read.
            cmd = new SqlCommand(script, ri_conn);
            cmd.ExecuteNonQuery();

            // sp_update_tmp
            txt = string.Format("sp_helptext [{0}]", "sp_update_tmp");
            cmd = new SqlCommand(txt, ri_conn);
            dr = cmd.ExecuteReader();

            buf = "";
            script = "";
            while (dr.Read())
            {
                buf = (string)dr[0];
                pos = buf.IndexOf("sp_update_tmp", StringComparison.CurrentCultureIgnoreCase);
                if (pos != -1)
                {
                    pos = buf.IndexOf("CREATE PROC", StringComparison.CurrentCultureIgnoreCase);
                    if (pos != -1)
                    {
                        txt = buf.Remove(pos, "CREATE PROC".Length);
                        buf = txt.Insert(pos, "ALTER PROC");
                    }
                }
                // Only the first "exec sp_create" on each row is rewritten. For example, "exec
                // sp_create @p" becomes "exec sp_create_tmp @p", so the altered sp_update_tmp
                // calls the procedure that was changed above.
                string s = "exec sp_create";
                pos = buf.IndexOf(s, StringComparison.CurrentCultureIgnoreCase);
                if (pos != -1)
                {
                    txt = buf.Remove(pos, s.Length);
                    buf = txt.Insert(pos, "exec sp_create_tmp");
                }
                script += buf;
            }
            dr.Close();
            cmd = new SqlCommand(script, ri_conn);
            cmd.ExecuteNonQuery();
        }

        /// <summary>
        /// Runs on the UI thread and starts at most one index thread per tick. Successive ticks
        /// therefore ramp up to MAX_INDEX_THREADS concurrent builds and then refill slots as
        /// threads finish.
        /// </summary>
        private void timer_indexes_Tick(object sender, EventArgs e)
        {
            IndexPara p;
            Thread t;

            // After a failure no new thread is started. The handler keeps returning until every
            // running thread has decremented aantal_threads, and only then passes the error file
            // name to OnSqlError and ends the build.
            if (stop_indexes_error)
            {
                if (aantal_threads <= 0)
                {
                    // sp_create_indexes wegschrijven !!!
                    this.Invoke(new SqlErrorEdit(OnSqlError), new Object[] { "sp_create_indexes.sql", "" });

                    this.Invoke(new EndBuildIndex(OnEndBuildIndex));
                    return;
                }
                return;
            }

            // Caps concurrency. With MAX_INDEX_THREADS of 4 and 10 queued indexes, ticks start
            // entries 0 to 3, and entry 4 starts only on a tick after one of those has finished.
            if (aantal_threads >= MAX_INDEX_THREADS)
            {
                return;
            }

            // start threads
            if (aantal_index_threads < indexes_collection.Count)
            {
                // aantal_index_threads is the next position in indexes_collection and is only
                // changed here on the UI thread, so each entry is handed out once, in list order.
                p = indexes_collection[aantal_index_threads];
                aantal_index_threads++;
                Interlocked.Increment(ref aantal_threads);

                t = new Thread(IndexThread);
                t.Start(p);
            }
            // alle indexes aangemaakt ?
            else if (aantal_threads <= 0)
            {
                // Reached only when every entry has been started and every thread has finished
                // without the error flag being set.
                this.Invoke(new EndBuildIndex(OnEndBuildIndex));
            }
        }

        /// <summary>
        /// Worker body for one index. It executes the query over the shared oledbconn and reports
        /// its start and end to the form on the UI thread.
        /// </summary>
        private void IndexThread(object p)
        {
            IndexPara indexpara = (IndexPara)p;
            string query;
            OleDbCommand cmd;

            form.Invoke(form.StartIndexThreadDelegate, indexpara);

            try
            {
                query = indexpara.query;

                cmd = new OleDbCommand(query, oledbconn);
                // A timeout of 0 removes the command time limit, so a long index build is not cut
                // off.
                cmd.CommandTimeout = 0;
                cmd.ExecuteNonQuery();

                // Counters here are shared with other index threads and the tick handler.
                Interlocked.Increment(ref aantal_aangemaakt);
            }
            catch (Exception ex)
            {
                // A failure is shown in the output and stops further launches through the flag.
                // The thread still reports its end and decrements the counter, so the tick handler
                // can see the count reach zero.
                form.Invoke(form.SetOutputDelegate, ex.Message);
                stop_indexes_error = true;
            }

            // gereedmelden
            form.Invoke(form.EndIndexThreadDelegate, indexpara);
            // The decrement comes after the end report, so the tick handler cannot see zero
            // running threads while a thread is still reporting.
            Interlocked.Decrement(ref aantal_threads);
        }

        /// <summary>
        /// Extracts an index name from a dynamic SQL query by reading the text between the doubled
        /// quote after "[name] = " and the next single quote. For example, "[name] = ''IX_a''"
        /// yields "IX_a". It returns an empty string when the marker is missing or no closing quote
        /// follows, and the search is case-sensitive.
        /// </summary>
        private string GetIndexName(string query)
        {
            // search for [name] = ''
            string s = "[name] = ''";
            int pos = query.IndexOf(s);
            if (pos == -1)
            {
                return "";
            }

            // pos now points just past the two opening quotes, at the first character of the name.
            pos += s.Length;
            string name = "";
            for (int i = pos; i<query.Length; i++)
            {
                if (query[i] == '\'')
                {
                    int len = i - pos;
                    return query.Substring(pos, len);
                }
            }

            return name;
        }

        /// <summary>
        /// Copies stored procedure from into a new procedure named to on the same connection,
        /// replacing any procedure that already has that name. On a row containing CREATE PROC, the
        /// first case-insensitive occurrence of from is replaced with to.
        /// </summary>
        private void CopySP(SqlConnection ri_conn, string from, string to)
        {
            string txt;
            SqlCommand cmd;
            SqlDataReader dr;

            txt = string.Format("sp_helptext [{0}]", from);
            cmd = new SqlCommand(txt, ri_conn);
            cmd.CommandTimeout = 180;
            dr = cmd.ExecuteReader();

            string buf = "";
            string script = "";
            int pos;

            while (dr.Read())
            {
                buf = (string)dr[0];
                pos = buf.IndexOf("CREATE PROC", StringComparison.CurrentCultureIgnoreCase);
                if (pos != -1)
                {
                    pos = buf.IndexOf(from, StringComparison.CurrentCultureIgnoreCase);
                    if (pos != -1)
                    {
                        txt = buf.Remove(pos, from.Length);
                        buf = txt.Insert(pos, to);
                    }
                }
                script += buf;
            }
            dr.Close();

            // proc verwijderen
            string drop_script = "if not object_id('{0}') is null\r\nbegin\r\n    drop proc [{0}]\r\nend";
            // The target is dropped only if object_id finds it, so the CREATE in the copied script
            // does not fail on an existing procedure.
            txt = string.Format(drop_script, to);
            cmd = new SqlCommand(txt, ri_conn);
            cmd.ExecuteNonQuery();

            cmd = new SqlCommand(script, ri_conn);
            cmd.ExecuteNonQuery();
        }



        /// <summary>
        /// Writes the source of procedure from to file as an ALTER PROC script that can be edited
        /// and run later. Any existing file is overwritten by WriteAllText.
        /// </summary>
        private void CopySP2File(SqlConnection ri_conn, string from, string file)
        {
            string txt;
            SqlCommand cmd;
            SqlDataReader dr;

            txt = string.Format("sp_helptext [{0}]", from);
            cmd = new SqlCommand(txt, ri_conn);
            dr = cmd.ExecuteReader();

            string buf = "";
            string script = "";
            int pos;
            bool first = true;

            while (dr.Read())
            {
                buf = (string)dr[0];

                // The first flag limits the rewrite to the first row containing CREATE PROC. Later
                // rows that contain the phrase are copied unchanged.
                if (first)
                {
                    string s = "CREATE PROC";
                    pos = buf.IndexOf(s, StringComparison.CurrentCultureIgnoreCase);
                    if (pos != -1)
                    {
                        if (pos != -1)
                        {
                            txt = buf.Remove(pos, s.Length);
                            buf = txt.Insert(pos, "ALTER PROC");
                            first = false;
                        }
                    }
                }
                script += buf;
            }
            dr.Close();

            System.IO.File.WriteAllText(file, script);
        }

        private void ReadIndexes(SqlConnection ri_conn, string p, bool clear)
        {
            if (clear)
            {
                indexes_collection.Clear();
            }

            string txt;
            SqlCommand cmd;
            SqlDataReader dr;

            txt = string.Format("sp_helptext [{0}]", p);
            cmd = new SqlCommand(txt, ri_conn);
            dr = cmd.ExecuteReader();

            string buf = "";
            string query = "";
            int pos;

            bool first = false;
            bool first_alinea = false;

            while (dr.Read())
            {
                buf = (string)dr[0];

                pos = buf.IndexOf("/*", StringComparison.CurrentCultureIgnoreCase);
                if (pos != -1)
                {
                    first_alinea = true;
                }

                pos = buf.IndexOf("*/", StringComparison.CurrentCultureIgnoreCase);
                if (pos != -1)
                {
                    first_alinea = false;
                }
                else if (!first_alinea)
                {
                    // A "set @query" row starts a new capture. The query is prefixed with
                    // declarations for @redb and @company, so the captured block can run on its
                    // own, outside the procedure that declared those variables.
                    pos = buf.IndexOf("set @query", StringComparison.CurrentCultureIgnoreCase);
                    if (pos != -1)
                    {
                        // A stand-alone RI server uses the RI database as @redb, and every other
                        // server type uses the RE database.
                        var redb = (m_type_server == RITypeServer.RIStandAlone) ? m_db_ri : m_db_re;

                        query = string.Format("declare @query varchar(max), @redb varchar(max), @company varchar(30)\r\nset @redb = '{0}'\r\nset @company = '{1}'\r\n", redb, m_company);
                        first = true;
                    }
                    if (first)
                    {
                        query += buf;
                    }
                    // The row containing "exec" is appended before capture stops, so each captured
                    // query ends with the statement that executes @query.
                    pos = buf.IndexOf("exec", StringComparison.CurrentCultureIgnoreCase);
                    if (pos != -1)
                    {
                        first = false;

                        IndexPara p2 = new IndexPara();
                        p2.query = query;
                        p2.name = GetIndexName(query);
                        // Entries whose name cannot be found are dropped, so every queued index
                        // carries a name for the progress display.
                        if (p2.name.Length > 0)
                        {
                            indexes_collection.Add(p2);
                        }
                    }
                }
            }
            dr.Close();
        }

        

        /// <summary>
        /// Returns an open connection to the distributor of the RE server, or null when
        /// sys.sp_get_distributor reports no distribution server. The caller owns the returned
        /// connection and must close it. The RE connection is closed before returning.
        /// </summary>
        private SqlConnection OpenDistrConnection()
        {
            SqlConnection conn= null;
            SqlConnection conn_distr = null;

            string distr_server = "";

            try
            {
                conn = new SqlConnection(string.Format(SQLConnectionString, m_server_re, m_db_re, SQLConnectionTimeout));
                conn.Open();

                string txt = "sys.sp_get_distributor";
                SqlCommand cmd = new SqlCommand(txt, conn);
                SqlDataReader dr = cmd.ExecuteReader();

                while (dr.Read())
                {
                    // If several rows come back, the last one wins.
                    distr_server = (string)dr["distribution server"];
                }
                dr.Close();

                if (distr_server.Length > 0)
                {
                    // The database argument is empty, so the connection opens the server's default
                    // database.
                    txt = string.Format(SQLConnectionString, distr_server, "", SQLConnectionTimeout);
                    conn_distr = new SqlConnection(txt);
                    conn_distr.Open();
                }

                conn.Close();
            }
            catch (Exception ex)
            {
                // On any failure both connections are closed if open before the exception is
                // rethrown, so no half-opened connection is left behind.
                if ((conn != null) && (conn.State == ConnectionState.Open))
                {
                    conn.Close();
                }
                if ((conn_distr != null) && (conn_distr.State == ConnectionState.Open))
                {
                    conn_distr.Close();
                }
                throw ex;
            }
            return conn_distr;
        }

        private void SetupSyncRE()
        {
            string txt;

            // The UI call returns false when this step is not selected, and the step is then
            // skipped without output.
            if ((bool)this.Invoke(new SetSelectedTreeNode(OnSetSelectedTreeNode), new Object[] { "Synchroniseren RE" }) == false)
            {
                return;
            }

            // In the "Replicatie Artikelen Herstellen" template the step runs only when
            // m_replication_articles_init is true. That template also switches the publication to
            // my_publication below.
            if (m_template == "Replicatie Artikelen Herstellen")
            {
                if (m_replication_articles_init == false)
                {
                    // niets doen
                    return;
                }
            }

            try
            {
                // Agent work happens only for a stand-alone RI server. Other server types only get
                // the "done" message.
                if (m_type_server == RITypeServer.RIStandAlone)
                {
                    global_distr_conn = OpenDistrConnection();

                    // Set publication
                    if (m_template == "Replicatie Artikelen Herstellen")
                    {
                        m_publication = my_publication;
                    }

                    txt = string.Format(SQLStartSnapshotAgent, m_server_re, m_db_re, m_publication);
                    RunQuery(global_distr_conn, txt);

                    // The snapshot agent status is polled once a second. A status of In progress,
                    // Start or Retry sets teller to 99 and ends the wait at once. Otherwise teller
                    // counts 0 to 31, giving at most 32 status queries and 31 seconds of sleep
                    // before the loop continues anyway.
                    int teller = 0;
                    while (true)
                    {
                        txt = string.Format(SQLAgentStatus, m_server_re, m_db_re, m_publication);
                        using (SqlCommand cmd = new SqlCommand(txt, global_distr_conn))
                        {
                            SqlDataReader dr = cmd.ExecuteReader();
                            while (dr.Read())
                            {
                                if ((dr["s_status"] is DBNull) == false)
                                {
                                    if ((string)dr["s_status"] == "In progress" || (string)dr["s_status"] == "Start" || (string)dr["s_status"] == "Retry")
                                    {
                                        teller = 99;
                                        break;
                                    }
                                }
                            }
                            dr.Close();
                        }
                        if (teller > 30)
                        {
                            break;
                        }
                        Thread.Sleep(1000);
                        teller++;
                    }

                    // OnStartSyncRE runs on the UI thread. The worker then blocks on a fresh
                    // AutoResetEvent until waitHandles[0] is set, for example by
                    // buttonRetry_Click.
                    form.Invoke(new StartSyncRE(OnStartSyncRE));
                    waitHandles = new WaitHandle[] { new AutoResetEvent(false) };
                    WaitHandle.WaitAll( waitHandles );



                    form.Invoke(new EndSync(OnEndSync));

                    txt = string.Format(SQLAgentStatus, m_server_re, m_db_re, m_publication);
                    SqlCommand cmd2 = new SqlCommand(txt, global_distr_conn);
                    using (cmd2)
                    {
                        SqlDataReader dr2 = cmd2.ExecuteReader();
                        // Only the first status row is checked. A snapshot failure (s_*) or log
                        // failure (l_*) raises an exception carrying the agent's comment text.
                        if (dr2.Read())
                        {
                            if ((dr2["s_status"] is System.DBNull) == false)
                            {
                                if ((string)dr2["s_status"] == "Fail")
                                {
                                    throw new Exception((string)dr2["s_comments"]);
                                }
                            }
                            if ((dr2["l_status"] is System.DBNull) == false)
                            {
                                if ((string)dr2["l_status"] == "Fail")
                                {
                                    throw new Exception((string)dr2["l_comments"]);
                                }
                            }
                        }
                        dr2.Close();
                    }

                    // The field is cleared after closing, so the catch below does not touch a
                    // connection that was already released.
                    global_distr_conn.Close();
                    global_distr_conn = null;
                }

                form.Invoke(SetOutputDelegate, "Synchroniseren RE. done.");
            }
            catch (Exception ex)
            {
                if ((global_distr_conn != null) && (global_distr_conn.State == System.Data.ConnectionState.Open))
                {
                    global_distr_conn.Close();
                }
                global_distr_conn = null;
                throw ex;
            }
        }

        /// <summary>
        /// Same sequence as SetupSyncRE, but for the distribution agent that pushes the publication
        /// from RE to RI. Status comes from SQLDistributionAgentStatus.
        /// </summary>
        private void SetupSyncRI()
        {
            string txt;

            if ((bool)this.Invoke(new SetSelectedTreeNode(OnSetSelectedTreeNode), new Object[] { "Synchroniseren RI" }) == false)
            {
                return;
            }

            if (m_template == "Replicatie Artikelen Herstellen")
            {
                if (m_replication_articles_init == false)
                {
                    // niets doen
                    return;
                }
            }
                                        
            try
            {
                if (m_type_server == RITypeServer.RIStandAlone)
                {
                    global_distr_conn = OpenDistrConnection();

                    // Set publication
                    if (m_template == "Replicatie Artikelen Herstellen")
                    {
                        m_publication = my_publication;
                    }

                    // A failure to start the distribution agent is only written to the output. The
                    // status polling and the wait still follow.
                    try
                    {
                        txt = string.Format(SQLStartDistributionAgent, m_server_re, m_db_re, m_publication, m_server_ri, m_db_ri);
                        RunQuery(global_distr_conn, txt);
                    }
                    catch (Exception ex)
                    {
                        form.Invoke(SetOutputDelegate, ex.Message);
                    }

                    int teller = 0;
                    while (true)
                    {
                        txt = string.Format(SQLDistributionAgentStatus, m_server_re, m_db_re, m_publication, m_server_ri, m_db_ri);
                        using (SqlCommand cmd = new SqlCommand(txt, global_distr_conn))
                        {
                            SqlDataReader dr = cmd.ExecuteReader();
                            while (dr.Read())
                            {
                                if ((dr["Status"] is DBNull) == false)
                                {
                                    if ((string)dr["Status"] == "In progress" || (string)dr["Status"] == "Start" || (string)dr["Status"] == "Retry")
                                    {
                                        teller = 99;
                                        break;
                                    }
                                }
                            }
                            dr.Close();
                        }
                        // Besides the 32-poll limit and an active status, the wait also ends when
                        // the background worker has been asked to cancel.
                        if (teller > 30 || backgroundWorker.CancellationPending)
                        {
                            break;
                        }
                        Thread.Sleep(1000);
                        teller++;
                    }

                    form.Invoke(new StartSyncRI(OnStartSyncRI));
                    waitHandles = new WaitHandle[] { new AutoResetEvent(false) };
                    WaitHandle.WaitAll(waitHandles);

                    form.Invoke(form.EndSyncDelegate);

                    txt = string.Format(SQLDistributionAgentStatus, m_server_re, m_db_re, m_publication, m_server_ri, m_db_ri);
                    SqlCommand cmd2 = new SqlCommand(txt, global_distr_conn);
                    using (cmd2)
                    {
                        SqlDataReader dr2 = cmd2.ExecuteReader();
                        if (dr2.Read())
                        {
                            if ((dr2["Status"] is System.DBNull) == false)
                            {
                                if ((string)dr2["Status"] == "Fail")
                                {
                                    // Only the first status row is checked, and a Fail status
                                    // raises an exception carrying that row's message column.
                                    throw new Exception((string)dr2["message"]);
                                }
                            }
                        }
                        dr2.Close();
                    }

                    global_distr_conn.Close();
                    global_distr_conn = null;
                }

                form.Invoke(SetOutputDelegate, "Synchroniseren RI. done.");
            }
            catch (Exception ex)
            {
                if ((global_distr_conn != null) && (global_distr_conn.State == System.Data.ConnectionState.Open))
                {
                    global_distr_conn.Close();
                }
                throw ex ;
            }
        }

        private void backgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
        }


        /// <summary>
        /// The agent account and password fields and their labels are usable only while the agent
        /// is not disabled.
        /// </summary>
        private void checkBoxAgentDisabled_CheckedChanged(object sender, EventArgs e)
        {
            textBoxAgentAccount.Enabled = ! checkBoxAgentDisabled.Checked;
            textBoxAgentPassword.Enabled = !checkBoxAgentDisabled.Checked;
            labelAgentAccountStatic.Enabled = !checkBoxAgentDisabled.Checked;
            labelAgentPasswordStatic.Enabled = !checkBoxAgentDisabled.Checked;
        }

        /// <summary>
        /// Saves the output box as plain text to a newly created temporary file and opens that file
        /// in notepad.
        /// </summary>
        private void buttonEditOutput_Click(object sender, EventArgs e)
        {
            string tempFile = System.IO.Path.GetTempFileName() ;
	        richTextBoxOutput.SaveFile(tempFile, RichTextBoxStreamType.PlainText );
	        System.Diagnostics.Process.Start("notepad", tempFile) ;
        }

        /// <summary>
        /// Releases the worker thread blocked in SetupSyncRE or SetupSyncRI, hides the retry and
        /// edit buttons, and restarts the common timer with the loading indicator. waitHandles[0]
        /// must already hold an AutoResetEvent, or the cast yields null and Set throws.
        /// </summary>
        private void buttonRetry_Click(object sender, EventArgs e)
        {
            (this.waitHandles[0] as AutoResetEvent).Set();
            buttonRetry.Visible = false;
            buttonEdit.Visible = false;
            SetLoadingCircle(true);
            timer_common.Enabled = true;
            timer_common.Start();
        }

        private void buttonEdit_Click(object sender, EventArgs e)
        {
            // Opens SQL Server Management Studio with SSMS_para, filled with the current error
            // file and the RI server and database.
            var s = string.Format(SSMS_para, current_error_file, m_server_ri, m_db_ri);
            System.Diagnostics.Process.Start("ssms", s);
        }

        
        /// <summary>
        /// Configures Analysis Services on the RI server. It sets its backup, data and log folders
        /// over XMLA, re-adds IUSR to the Administrators role, sets up the HTTP endpoint when IIS
        /// is present, and restarts the service. Failures in the IUSR and endpoint parts are only
        /// reported, while failures elsewhere are rethrown after the XMLA client is disconnected.
        /// </summary>
        private void SetupSSAS()
        {
            string txt;
            XmlaClient xmlaClient;

            if ((bool)this.Invoke(new SetSelectedTreeNode(OnSetSelectedTreeNode), new Object[] { "Instellen Analysis Services RI" }) == false)
            {
                return;
            }
                        
            xmlaClient = null;
            try
            {
                var backup_dir = m_backup_location + "\\" + "olap";
                var data_dir = m_data_location + "\\" + "olap";
                var log_dir = m_log_location + "\\" + "olap";

                // Without replication, the folders go under the replication location as backup,
                // data and log instead of olap subfolders of the three separate locations.
                if (m_type_server == RITypeServer.RIStandAloneWithoutReplication)
                {
                    backup_dir = m_replication_location + "\\" + "backup";
                    data_dir = m_replication_location + "\\" + "data";
                    log_dir = m_replication_location + "\\" + "log";
                }

                // Missing folders are created first, so the locations sent to the server exist.
                if (!System.IO.Directory.Exists(backup_dir))
                {
                    System.IO.Directory.CreateDirectory(backup_dir);
                }
                if (!System.IO.Directory.Exists(data_dir))
                {
                    System.IO.Directory.CreateDirectory(data_dir);
                }
                if (!System.IO.Directory.Exists(log_dir))
                {
                    System.IO.Directory.CreateDirectory(log_dir);
                }

                // locaties logs, etc..
                xmlaClient = new XmlaClient();
                xmlaClient.Connect(m_server_ri);
                // xmla_session holds the session ID only while the locations command is sent and
                // is cleared before disconnecting.
                xmla_session = xmlaClient.SessionID;
                txt = string.Format(XMLAUpdateLocations, m_server_ri, backup_dir, data_dir, log_dir);
                xmlaClient.Send(txt, (IDictionary)null);
                xmla_session = null;
                xmlaClient.Disconnect();

                // Administrators
                try
                {
                    form.Invoke(form.SetOutputDelegate, "Instellen IUSR.");
                    var prv = "Pkt Privacy";
                    // The check is case-insensitive through ToUpper. An address containing "http"
                    // uses the "Connect" protection level, and any other address uses packet
                    // privacy.
                    if (m_server_ri.ToUpper().Contains("HTTP"))
                    {
                        prv = "Connect";
                    }
                    txt = string.Format("Provider={3};Cache Authentication=False;Persist Security Info=True;User ID='';Initial Catalog={0};Data Source={1};Impersonation Level=Impersonate;Location=;Mode=ReadWrite;Protection Level={2};Auto Synch Period=20000;Default Isolation Mode=0;Default MDX Visual Mode=0;MDX Compatibility=0;MDX Unique Name Style=0;Non Empty Threshold=0;SQLQueryMode=Calculated;Safety Options=2;Secured Cell Value=0;SQL Compatibility=0;Compression Level=0;Real Time Olap=False;Packet Size=4096", "", m_server_ri, prv, MSOLAP);
                    server = new Microsoft.AnalysisServices.Server();
                    server.Connect(txt);

                    Microsoft.AnalysisServices.Role role = server.Roles["Administrators"];
                    string account = @"NT AUTHORITY\IUSR";
                    Microsoft.AnalysisServices.RoleMember rolemember = new Microsoft.AnalysisServices.RoleMember(account);
                    // An existing IUSR member is removed and a new one added, so the role ends up
                    // with exactly one entry for that account before Update sends the change.
                    foreach (Microsoft.AnalysisServices.RoleMember r in role.Members)
                    {
                        if (r.Name == account)
                        {
                            form.Invoke(form.SetOutputDelegate, "Removing IUSR.");
                            role.Members.Remove(r);
                            break;
                        };
                    }
                    form.Invoke(form.SetOutputDelegate, "Adding IUSR.");
                    role.Members.Add(rolemember);
                    role.Update(Microsoft.AnalysisServices.UpdateOptions.ExpandFull);
                    server.Disconnect();
                    server = null;
                    form.Invoke(form.SetOutputDelegate, "Instellen IUSR.  Done.");
                }
                catch (Exception ex)
                {
                    // Errors here are only shown, so setup continues with the HTTP endpoint and
                    // the service restart.
                    form.Invoke(form.SetOutputDelegate, ex.Message);
                }

                GetInstanceAndMachineName(m_server_ri);

                // msmdpump.dll
                try
                {
                    form.Invoke(form.SetOutputDelegate, "Instellen msmdpump.dll.");
                    txt = string.Format("Win32_Service.Name='{0}'", SQLOlapServiceName);
                    string pathName = "";
                    // The executable path of the OLAP service is read from its WMI Win32_Service
                    // PathName. GetStringFromQuotes extracts the quoted path, which CreateOlapSite
                    // then receives.
                    using (ManagementObject wmiService = new ManagementObject (new ManagementPath(txt)))
                    {
                        pathName = GetStringFromQuotes((string)wmiService["PathName"]);
                        // The presence of the InetStp registry key is taken as IIS being
                        // installed. Without it an error is reported and no site is created.
                        RegistryKey key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"Software\Microsoft\InetStp");
                        if (key == null)
                        {
                            form.Invoke(new SetOutputError(OnSetOutputError), "IIS7 is niet geinstalleerd.  Http-connectie kan niet worden ingesteld !", false);
                        }
                        else
                        {
                            key.Close();
                            CreateOlapSite(pathName);
                        }
                    }
                    form.Invoke(form.SetOutputDelegate, "Instellen msmdpump.dll.  Done.");
                }
                catch (Exception ex)
                {
                    form.Invoke(form.SetOutputDelegate, ex.Message);
                }

                // The service is restarted with net stop and net start, presumably so it picks up
                // the new folder locations. Run is called with true for both commands.
                form.Invoke(form.BeginOutputDelegate, "Restarting Analysis Server ...");
                txt = string.Format("stop {0}", SQLOlapServiceName);
                Run("net", txt, true, null);
                txt = string.Format("start {0}", SQLOlapServiceName);
                Run("net", txt, true, null);

                form.Invoke(form.EndOutputDelegate);
            }
            catch (Exception ex)
            {
                // The XMLA client is disconnected only if it was created and is still open.
                // Exceptions from the IUSR and endpoint parts never reach here because they are
                // caught above.
                if (xmlaClient != null && xmlaClient.GetConnectionState(true) == ConnectionState.Open)
                {
                    xmlaClient.Disconnect();
                }

                throw ex;
            }
        }

        /// <summary>
        /// Returns the all-users desktop folder path by calling SHGetFolderPath with
        /// CSIDL_COMMON_DESKTOPDIRECTORY into a buffer of MAX_PATH characters.
        /// </summary>
        public static string GetAllUsersDesktopFolderPath()
        {
            StringBuilder sPath = new StringBuilder(MAX_PATH);
            SHGetFolderPath(IntPtr.Zero, CSIDL_COMMON_DESKTOPDIRECTORY,
            IntPtr.Zero, 0, sPath);

            return sPath.ToString();
        }
    }
}
