/*
 * Sets up SQL Agent jobs and a desktop sync script for the RI database, and publishes an OLAP
 * ISAPI endpoint under IIS. SetupSQLAgent may first create the RI database and its helper
 * procedures. It then drops and recreates named Agent jobs, and chains every existing "Update
 * Analysis -" job into one master job as numbered steps. It ends by writing a command file that
 * runs jobs through sp_start_job_and_wait. The static IIS helpers pick site ids and create sites
 * and application pools, each through its own ServerManager. CreateOlapSite copies the ISAPI
 * files, edits their ini and rebuilds the OLAP pool, application, handler, ISAPI restriction and
 * authentication, reporting failures to the form instead of throwing.
 */
using System;
using System.Windows.Forms;
using System.Data.SqlClient;
using Microsoft.Win32;
using System.Xml;
using System.IO;
using Microsoft.Web.Administration;
using System.Xml.XPath;
using System.Data;
using Application = Microsoft.Web.Administration.Application;

namespace risetup
{
    public partial class FormSetup : Form
    {
        /// <summary>
        /// Failures in database, job, backup or price job creation close the open connections and
        /// rethrow. Failures in the file and folder steps, the job chaining loop and the desktop
        /// script are only reported or swallowed, so setup goes on.
        /// </summary>
        private void SetupSQLAgent()
        {
            SetSelectedTreeNode _setSelectedTreeNode = new SetSelectedTreeNode(OnSetSelectedTreeNode);

            // The tree-node selection runs on the form's thread through Invoke and returns a bool;
            // false ends this step before any connection is opened.
            if (!(bool)this.Invoke(_setSelectedTreeNode, new object[]
                {"Instellen SQL Agent RI"}))
            {
                return;
            }

            string sqlCmd;
            SqlConnection msdbConn = null;
            SqlConnection riConn = null;

            string sourceServer;

            // In the standalone-without-replication case the RE database's collation is read from
            // m_server_re; the other branch sets sourceServer to the RI server, but only the first
            // case reads it below.
            if (this.m_type_server == RITypeServer.RIStandAloneWithoutReplication)
            {
                sourceServer = this.m_server_re;
            }
            else
            {
                sourceServer = this.m_server_ri;
            }


            // Only standalone-without-replication installs create the RI database and the two
            // helper procedures here.
            if (this.m_type_server == RITypeServer.RIStandAloneWithoutReplication)
            {
                SqlConnection connection = null;
                string collation = "";
                try
                {
                    // No database name is given, so the collation lookup names its database
                    // through the query parameter instead.
                    connection = new System.Data.SqlClient.SqlConnection(string.Format(this.SQLConnectionString,
                        sourceServer, "", this.SQLConnectionTimeout));

                    connection.Open();

                    // The collation is read from the source database so that the new database is
                    // created with the same collation. When no collation comes back, the COLLATE clause
                    // is left empty and the server default applies.
                    string cmdText = @"select databasepropertyex(@databaseName, 'COLLATION')";
                    SqlCommand cmd = new SqlCommand(cmdText, connection);
                    // A null m_db_re is sent as an empty name; databasepropertyex then returns
                    // NULL and collation stays empty.
                    cmd.Parameters.AddWithValue("@databaseName", this.m_db_re ?? "");
                    SqlDataReader rdr = cmd.ExecuteReader();
                    if (rdr.Read() && !rdr.IsDBNull(0))
                    {
                        // Example: a result of Latin1_General_CI_AS gives "COLLATE
                        // Latin1_General_CI_AS", which becomes the fourth argument of
                        // SQLCreateDatabase.
                        collation = "COLLATE " + (string)rdr[0];
                    }
                    rdr.Close();
                    connection.Close();

                    // The first connection is closed before this reassignment, so the catch below
                    // only has to close whichever connection the variable holds at that moment.
                    connection = new System.Data.SqlClient.SqlConnection(string.Format(this.SQLConnectionString,
                        m_server_ri, "", this.SQLConnectionTimeout));

                    connection.Open();

                    // This runs before the format on the next line, which reads m_ri_data_location
                    // and m_ri_log_location only after it returns.
                    this.GetSqlRILocations();

                    sqlCmd = string.Format(SQLCreateDatabase, m_db_ri, m_ri_data_location, m_ri_log_location, collation);
                    RunQuery(connection, sqlCmd);

                    // Each procedure is dropped if present before it is created, because CREATE
                    // PROCEDURE fails when the name already exists; this lets the step be rerun.
                    RunQuery(connection, @"if not OBJECT_ID('sp_JobRunState') is null drop proc [sp_JobRunState]"); // April 2017
                    sqlCmd = SQL_sp_JobRunState;
                    RunQuery(connection, sqlCmd);
                    RunQuery(connection, @"if not OBJECT_ID('sp_start_job_and_wait') is null drop proc [sp_start_job_and_wait]"); // April 2017
                    sqlCmd = SQL_sp_start_job_and_wait;
                    RunQuery(connection, sqlCmd);

                    connection.Close();
                }
                catch (Exception e)
                {
                    // Closes the current connection if it is open, then rethrows so the caller
                    // sees the failure.
                    if (connection != null && connection.State == ConnectionState.Open)
                    {
                        connection.Close();
                    }

                    throw e;
                }
            }


            try
            {
                // Copyfoto.cmd en synch cmd
                try
                {
                    // The script lives in the ana folder of the system drive; an existing
                    // copyfoto.cmd is left untouched, and a newly created one holds a single echo
                    // line.
                    string copyFotoCmdPath = string.Format(@"{0}\ana\copyfoto.cmd",
                        Environment.GetEnvironmentVariable("SystemDrive"));

                    if (!File.Exists(copyFotoCmdPath))
                    {
                        StreamWriter copyFotoCmd = File.CreateText(copyFotoCmdPath);
                        if (copyFotoCmd == null) throw new Exception("Create [copyfoto.cmd] mislukt !");

                        string dataString = string.Format(@"echo copyfoto");
                        copyFotoCmd.WriteLine(dataString);
                        copyFotoCmd.Close();
                    }

                    // The olap folder sits under the backup location; after these checks both
                    // folders exist whether or not they did before.
                    string directory = this.m_backup_location + "\\olap";
                    if (!Directory.Exists(this.m_backup_location))
                    {
                        Directory.CreateDirectory(this.m_backup_location);
                    }
                    if (!Directory.Exists(directory))
                    {
                        Directory.CreateDirectory(directory);
                    }
                }
                catch (Exception e)
                {
                    // Errors from these file and folder steps are shown on the form with the false
                    // flag and do not stop job creation.
                    sqlCmd = string.Format(@"""RI synchroniseren"" plaatsen op desktop geeft fouten: {0}",
                        e.Message);

                    this.form.Invoke(new SetOutputError(OnSetOutputError),
                        new object[] { sqlCmd, false });
                }

                // We beginnen al met het aanmaken van Jobs, zodat de fouten direct in de DB gemeld kunnen worden.
                riConn = new System.Data.SqlClient.SqlConnection(string.Format(this.SQLConnectionString,
                    m_server_ri, this.m_db_ri, this.SQLConnectionTimeout));
                // riConn is opened on the RI database and carries every job command below,
                // including those issued while the msdb reader is open.
                riConn.Open();

                // Example: OLAP database X and company Y give "Update Analysis - X - Y"; the name
                // contains "Update Analysis -", so the loop below picks this job up as a step of
                // the master job.
                string olapTask = "Update Analysis - " + this.m_olap_ri + " - " + this.m_company;

                // The master job is dropped before it is created, so a rerun starts without a job
                // of that name. Its own name lacks " -", so the loop never adds it as a step of
                // itself.
                RunQuerySilent(riConn, string.Format(SQLDropJob, "Update Analysis"), false);

                // The job's start value defaults to 20000. On the JALBEVEL domain it is spread out
                // as 20000 + r*500 with r in 0..10, giving values from 20000 to 25000 in steps of
                // 500.
                int jobStartTime = 20000;
                string userDomainName = Environment.GetEnvironmentVariable("USERDOMAIN");
                if (userDomainName.ToUpper() == "JALBEVEL")
                {
                    Random rnd = new Random();
                    // Next(0, 11) excludes 11, so r runs from 0 to 10; for example r = 4 gives
                    // 20000 + 4 * 500 = 22000.
                    int r = rnd.Next(0, 11);
                    jobStartTime = 20000 + (r * 5 * 100);
                }
                sqlCmd = string.Format(SQLCreateJobUpdateAnalysis, this.m_server_ri, "Update Analysis", jobStartTime);
                this.RunQuery(riConn, sqlCmd);

                // The OLAP task job is recreated before sp_help_job runs, so it appears in that
                // listing and is chained like the others.
                RunQuerySilent(riConn, string.Format(SQLDropJob, olapTask), false);
                sqlCmd = string.Format(this.SQLCreateJob, this.m_server_ri, olapTask);
                this.RunQuery(riConn, sqlCmd);

                // msdbConn is used only for the sp_help_job reader and is closed at the end of the
                // method.
                msdbConn = new System.Data.SqlClient.SqlConnection(string.Format(this.SQLConnectionString,
                        m_server_ri, "msdb", this.SQLConnectionTimeout));
                msdbConn.Open();


                // This is a separate msdb connection, because msdbConn is still busy with the
                // sp_help_job reader while schedules are looked up.
                SqlConnection scheduleConn = new System.Data.SqlClient.SqlConnection(string.Format(this.SQLConnectionString,
                        m_server_ri, "msdb", this.SQLConnectionTimeout));
                scheduleConn.Open();
                SqlCommand cmd = new SqlCommand();
                // A timeout of zero lets sp_help_job run for as long as the server needs.
                cmd.CommandTimeout = 0;
                cmd.Connection = msdbConn;
                cmd.CommandText = string.Format(@"sp_help_job");

                try
                {
                    SqlDataReader rdr = cmd.ExecuteReader();
                    if (rdr != null)
                    {
                        int jobCounter = 0;
                        string jobname = "";
                        string keepJobName = "";
                        // Each row is one Agent job; jobs whose names contain "Update Analysis -"
                        // become steps 1, 2, 3 and so on, in the order sp_help_job returns them.
                        while (rdr.Read())
                        {
                            // Jobs are worked on while this reader is still open on msdbConn. Every
                            // other command in the loop therefore goes through riConn or
                            // scheduleConn, because a second command on a connection with an open
                            // reader fails.
                            jobname = (string)rdr["name"];

                            // job name opvangen om te gebruiken als de collection is afgesloten
                            // SqlClient Data Provider                     - The connection was not closed. There are open readers.
                            if (jobname.Contains("Update Analysis -"))
                            {
                                keepJobName = jobname;
                                jobCounter++;
                                // Example: the second matching job becomes step 2 of "Update
                                // Analysis"; after the loop, jobCounter equals the number of
                                // matched jobs.
                                sqlCmd = string.Format(this.SQLCreateJobStep, m_server_ri, "Update Analysis", jobname, m_db_ri, jobCounter);
                                RunQuery(riConn, sqlCmd);

                                // -1 marks that no schedule row was found, in which case nothing
                                // is detached.
                                int schedule_id = -1;
                                // check of schedule wordt gebruikt
                                SqlCommand schedulCmd = new SqlCommand();
                                schedulCmd.Connection = scheduleConn;
                                // Only the first schedule row is read, so a job with several
                                // schedules loses just one of them per run.
                                schedulCmd.CommandText = @"sp_help_jobschedule @job_name = @jobName";
                                schedulCmd.Parameters.AddWithValue("@jobName", jobname);

                                SqlDataReader scheduleRdr = schedulCmd.ExecuteReader();
                                if (scheduleRdr != null)
                                {
                                    if (scheduleRdr.Read())
                                    {
                                        //schedule_id bestaat, maar of schedule wordt gebruikt ?
                                        schedule_id = (int)scheduleRdr["schedule_id"];
                                    }
                                    scheduleRdr.Close();
                                }

                                if (schedule_id != -1)
                                {
                                    // Single quotes in the job name are doubled so it stays one
                                    // T-SQL string literal; after the detach, the matched job no
                                    // longer runs on that schedule and runs as a step of the
                                    // master job.
                                    sqlCmd = string.Format(@"sp_detach_schedule @job_name='{0}', @schedule_id = {1}",
                                        jobname.Replace("'", "''"), schedule_id);
                                    RunQuery(riConn, sqlCmd);
                                }
                            }
                        }

                        rdr.Close();

                        // Create Copy Foto Step after olap tasks
                        jobCounter++;
                        // With three matched jobs the photo step becomes step 4; with none it
                        // becomes step 1.
                        sqlCmd = string.Format(SQLCreateJobStepFoto, "Update Analysis", jobCounter);
                        RunQuery(riConn, sqlCmd);
                        
                        // Only when at least one job was chained does the last step get
                        // on_success_action 1 and on_fail_action 2, which for sp_update_jobstep
                        // mean quit reporting success and quit reporting failure.
                        if (keepJobName.Length > 0)
                        {
                            sqlCmd = string.Format(@"sp_update_jobstep @job_name='{0}', @step_id={1}, @on_success_action=1, @on_fail_action=2",
                                "Update Analysis", jobCounter);
                            RunQuery(riConn, sqlCmd);
                        }

                    }
                }
                catch (SqlException) { }
                catch (Exception) { }
                
                // The checks below run only for the RERIDedicated server type and, unlike the loop
                // above, let their errors reach the outer catch.
                if (this.m_type_server == RITypeServer.RERIDedicated)
                {
                    // The check is formatted with the RE database and company and runs before
                    // riConn is switched to the RI database.
                    sqlCmd = string.Format(SQLCheckRERIEstafette, m_db_re, m_company);
                    RunQuery(riConn, sqlCmd);

                    // Check Estafette for RERI
                    sqlCmd = string.Format(@"USE [{0}]", m_db_ri);
                    RunQuery(riConn, sqlCmd);

                    // The query joins job steps to jobs in the RE database's company tables and
                    // filters on one object type and number. The enabled conditions are commented
                    // out, so a disabled row is still returned and judged in the code below.
                    sqlCmd = string.Format(
                    @"SELECT JOB.[Enabled] as [JOB Enabled], STEP.[Enabled] as [STEP Enabled]
                    FROM   [{0}].[dbo].[{1}$RetJob Scheduler Job Step] STEP
                    JOIN   [{0}].[dbo].[{1}$RetJob Scheduler Job] JOB
                    ON     JOB.[Code] = STEP.[Job Code]
                    WHERE  
                        --JOB.[Enabled] = 1
                        --AND STEP.[Enabled] = 1
                        --AND    
                        STEP.[Object Type] = 5
                        AND STEP.[Object No_] = 11019454", m_db_re, m_company);

                    SqlCommand validateEstafetteEnabled = new SqlCommand(sqlCmd, riConn);
                    SqlDataReader validateEstafetteEnabledRdr = validateEstafetteEnabled.ExecuteReader();
                    // Both flags start at 0, so a missing row or a NULL column counts as disabled
                    // and no message is shown.
                    byte jobIsEnabled = 0;
                    byte jobStepIsEnabled = 0;
                    if (validateEstafetteEnabledRdr != null)
                    {
                        if (validateEstafetteEnabledRdr.Read())
                        {
                            // boxing and unboxing
                            if (!validateEstafetteEnabledRdr.IsDBNull(0))
                            {
                                // The unboxing cast needs the column to come back as tinyint; any
                                // other type throws InvalidCastException, which reaches the outer
                                // catch.
                                jobIsEnabled = (byte)validateEstafetteEnabledRdr[0];
                            }
                            if (!validateEstafetteEnabledRdr.IsDBNull(1))
                            {
                                jobStepIsEnabled = (byte)validateEstafetteEnabledRdr[1];
                            }
                            if (jobIsEnabled == 1 && jobStepIsEnabled == 1)
                            {
                                this.form.Invoke(new SetOutput(OnSetOutput),
                                    new object[] { "RERI Estafette ingeschakeld." });
                            }
                        }
                        validateEstafetteEnabledRdr.Close();
                    }
                }

                // Only the job loop uses the schedule connection, so it is closed before the
                // backup and price jobs are made.
                if (scheduleConn != null && scheduleConn.State == ConnectionState.Open)
                {
                    scheduleConn.Close();
                }

                // Like the other jobs, the backup job is dropped by name first, so the create
                // below does not meet an existing one.
                string olapBackUp = "RI Back Up Database - " + this.m_db_ri + " - " + this.m_company;
                RunQuerySilent(riConn, string.Format(SQLDropJob, olapBackUp), false);
                                
                // Switches riConn to msdb for job creation; a later USE on the same connection
                // switches it back for the subscription lookup.
                cmd = new SqlCommand("USE [msdb]", riConn);
                cmd.CommandTimeout = SQLCommandTimeout;
                cmd.ExecuteNonQuery();

                string compression = "";
                // editionNumber 3 adds ", COMPRESSION" to the backup job; every other value leaves
                // that format argument empty.
                if (this.editionNumber ==3)
                {
                    compression = ", COMPRESSION";
                }
                cmd = new SqlCommand(string.Format(SQLCreateBackupJobSSAS, m_server_ri, m_db_ri, m_backup_location, m_olap_ri, compression, olapBackUp), riConn);
                cmd.CommandTimeout = SQLCommandTimeout;
                cmd.ExecuteNonQuery();

                string olapPrices = "Process Prices - " + this.m_olap_ri + " - " + this.m_company;
                RunQuerySilent(riConn, string.Format(SQLDropJob, olapPrices), false);

                // The price job is dropped for every edition but recreated only when editionNumber
                // is not 2.
                if (this.editionNumber != 2)
                {
                    cmd = new SqlCommand("USE [msdb]", riConn);
                    cmd.CommandTimeout = SQLCommandTimeout;
                    cmd.ExecuteNonQuery();

                    sqlCmd = string.Format(SQLCreatePriceJob, m_server_ri, m_olap_ri, olapPrices);
                    cmd = new SqlCommand(sqlCmd, riConn);
                    cmd.CommandTimeout = SQLCommandTimeout;
                    cmd.ExecuteNonQuery();
                }

                try
                {
                    if (this.m_type_server == RITypeServer.RERIDedicated)
                    {
                        sqlCmd = string.Format(@"USE [{0}]", this.m_db_ri);
                        cmd = new SqlCommand(sqlCmd, riConn);
                        cmd.CommandTimeout = SQLCommandTimeout;
                        cmd.ExecuteNonQuery();

                        // The subscription row for the RE database names the distribution agent
                        // job that the first osql line of the desktop script starts.
                        sqlCmd = @"SELECT [distribution_agent] FROM [MSreplication_subscriptions] where [publisher_db] = @publisherDb";
                        cmd = new SqlCommand(sqlCmd, riConn);
                        cmd.Parameters.AddWithValue("@publisherDb", this.m_db_re ?? "");
                        SqlDataReader rdr = cmd.ExecuteReader();
                        string distributionAgent = "";

                        if (rdr != null)
                        {
                            if (rdr.Read())
                            {
                                // The as cast turns a DBNull value into null, and string.Format
                                // writes null as empty text, the same result as when no row
                                // exists.
                                distributionAgent = rdr[0] as string;
                            }
                            rdr.Close();
                        }

                        string userFolder = GetAllUsersDesktopFolderPath();
                        string userSynchFileName = userFolder + @"\RI synchroniseren " + m_company + ".cmd";

                        // File.CreateText overwrites an existing script of the same name, so each
                        // run rewrites the company's script with the current server and job names.
                        StreamWriter synchRIFile = File.CreateText(userSynchFileName);
                        string dataString = @"
@echo off
echo.
echo Synchronising... Please wait.
osql -S ""{0}"" -E -d {1} -Q ""EXEC dbo.sp_start_job_and_wait '{2}'"" -r 1 -o ""{3}\SynchRI.log""
echo Processing... Please wait.
osql -S ""{0}"" -E -d {1} -Q ""EXEC dbo.sp_start_job_and_wait '{4}'"" -r 1 -o ""{3}\SynchRI.log""
echo done.
echo.
echo.
pause
";
                        // The home-drive variables are written literally, so cmd expands them to
                        // the home folder of whoever runs the script, and both osql calls log to
                        // SynchRI.log there.
                        dataString = string.Format(dataString, m_server_ri, m_db_ri, distributionAgent, @"%HOMEDRIVE%%HOMEPATH%", olapTask);
                        synchRIFile.Write(dataString);
                        synchRIFile.Flush();
                        synchRIFile.Close();
                    }
                    else
                    {
                        // Alleen als de Synchronisatie/ StoredProcedures op server zijn geplaatst

                        string userFolder = GetAllUsersDesktopFolderPath();
                        string userSynchFileName = userFolder + @"\RI synchroniseren " + m_company + ".cmd";

                        StreamWriter synchRIFile = File.CreateText(userSynchFileName);
                        // Without a distribution step the script only starts the OLAP task job;
                        // here {2} is the log folder and {3} the job, so the argument order on the
                        // format line must match.
                        string dataString = @"
@echo off
echo.
echo Processing... Please wait.
osql -S ""{0}"" -E -d {1} -Q ""EXEC dbo.sp_start_job_and_wait '{3}'"" -r 1 -o ""{2}\SynchRI.log""
echo done.
echo.
echo.
pause
";
                        dataString = string.Format(dataString, m_server_ri, m_db_ri, @"%HOMEDRIVE%%HOMEPATH%", olapTask);
                        synchRIFile.Write(dataString);
                        synchRIFile.Flush();
                        synchRIFile.Close();
                    }
                }
                catch (Exception e)
                {
                    // Script errors are shown on the form but do not fail this step, and the
                    // connections are still closed below.
                    sqlCmd = string.Format(@"""RI synchroniseren"" plaatsen op desktop geeft fouten: {0}",
                        e.Message);

                    this.form.Invoke(new SetOutputError(OnSetOutputError),
                        new object[] { sqlCmd, false });
                }

                // On the normal path both connections are closed here; the catch below closes them
                // only if they are still open.
                msdbConn.Close();
                riConn.Close();
            }
            catch (Exception e)
            {
                // Either connection may still be null if the failure came before it was created.
                if (msdbConn != null && msdbConn.State == ConnectionState.Open)
                {
                    msdbConn.Close();
                }

                if (riConn != null && riConn.State == ConnectionState.Open)
                {
                    riConn.Close();
                }

                throw e;
            }
        }

        // IIS methods
        public static bool ExistsSiteId(ServerManager manager, int siteID)
        {
            // Linear scan over all sites; the name-based generator calls it once for each
            // candidate id.
            foreach (Site site in manager.Sites)
            {
                if (siteID == site.Id)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Returns the smallest positive id not used by any site. Slot 0 of ids holds 0 and sorts
        /// first, so ids[i] == i holds up to the first gap. Example: site ids 1, 2 and 4 give ids =
        /// {0,1,2,4}; at i = 3 the value is 4, so 3 is returned. With ids 1, 2 and 3 there is no
        /// gap, and numSites, which is 4, is returned.
        /// </summary>
        public static int GenerateNewSiteIDIncremental(ServerManager manager)
        {
            int numSites = manager.Sites.Count + 1;
            long[] ids = new long[numSites];
            int numIds = 1;
            for (int i = 1; i < numSites; i++)
            {
                long id = manager.Sites[i - 1].Id;
                // Sites with id 0 are skipped. Their unused slots stay 0 beyond numIds, so the
                // check below treats the first such slot as a gap.
                if (id != 0)
                {
                    ids[numIds++] = id;
                }
            }
            Array.Sort(ids, 0, numIds);
            for (int i = 1; i < numSites; i++)
            {
                if (ids[i] != i)
                {
                    return i;
                }
            }
            return numSites;
        }

        /// <summary>
        /// Returns true only when the IncrementalSiteIDCreation value under HKLM is 1. A missing
        /// key, a missing value (default 0), any other number, or a non-DWORD value all give false;
        /// in the last case the int cast throws and the catch returns false.
        /// </summary>
        public static bool IsIncrementalSiteIDCreationSet()
        {
            RegistryKey inetMgrKey = null;
            try
            {
                inetMgrKey = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\InetMgr\Parameters", false);
                if (inetMgrKey == null)
                {
                    return false;
                }
                int incrementalSiteIdCreation = (int)inetMgrKey.GetValue("IncrementalSiteIDCreation", 0);
                if (incrementalSiteIdCreation == 1)
                {
                    return true;
                }
            }
            catch
            {
                return false;
            }
            finally
            {
                // The key is closed on every return path, including the early false and the catch.
                if (inetMgrKey != null)
                {
                    inetMgrKey.Close();
                    inetMgrKey = null;
                }
            }
            return false;
        }

        /// <summary>
        /// Starts from the absolute hash of the name and counts upward until no site has that id,
        /// so a name yields the same starting id for as long as its hash stays the same.
        /// </summary>
        public static int GenerateNewSiteIDFromName(ServerManager manager, string siteName)
        {
            int newSiteID = Math.Abs(siteName.GetHashCode());
            while (ExistsSiteId(manager, newSiteID))
                newSiteID++;
            return newSiteID;
        }

        /// <summary>
        /// Follows the machine's IIS setting: lowest-gap ids when the registry value is 1,
        /// otherwise ids derived from the site name.
        /// </summary>
        public static int GenerateNewSiteID(ServerManager manager, string siteName)
        {
            if (IsIncrementalSiteIDCreationSet())
                return GenerateNewSiteIDIncremental(manager);
            else
                return GenerateNewSiteIDFromName(manager, siteName);
        }

        /// <summary>
        /// Adds a site that has only an id and a name and commits it. It returns true on success
        /// and otherwise throws, even for an empty name, because the argument check sits inside the
        /// try and is wrapped like any other failure.
        /// </summary>
        public static bool CreateWebSite(string siteName)
        {
            try
            {
                if (string.IsNullOrEmpty(siteName))
                    throw new ArgumentNullException("siteName", "CreateWebSite: siteName is null or empty.");

                using (ServerManager serverManager = new ServerManager())
                {
                    Site site = serverManager.Sites.CreateElement();
                    // The id is checked against the sites loaded by the same ServerManager that
                    // commits the new site.
                    site.Id = GenerateNewSiteID(serverManager, siteName);
                    site.SetAttributeValue("name", siteName);

                    serverManager.Sites.Add(site);
                    serverManager.CommitChanges();
                }
            }
            catch (Exception e)
            {
                // Trap exception and rethrow
                throw new Exception(e.Message, e);
            }
            return true;
        }

        /// <summary>
        /// Creates and commits one pool in its own ServerManager. Name, identity and password are
        /// checked only for SpecificUser. A queue length or memory limit of zero or less, and
        /// TimeSpan.MinValue for either time, keep the IIS default. Any other value is written, so
        /// a zero TimeSpan is applied as zero. Returns true or throws a wrapping Exception.
        /// </summary>
        public static bool CreateApplicationPool(string applicationPoolName, ProcessModelIdentityType identityType, string applicationPoolIdentity, string password, string managedRuntimeVersion,
            bool autoStart, bool enable32BitAppOnWin64, ManagedPipelineMode managedPipelineMode, long queueLength, TimeSpan idleTimeout, long periodicRestartPrivateMemory, TimeSpan periodicRestartTime)
        {
            try
            {
                if (identityType == ProcessModelIdentityType.SpecificUser)
                {
                    if (String.IsNullOrEmpty(applicationPoolName))
                        throw new ArgumentNullException("applicationPoolName", "CreateApplicationPool: applicationPoolName is null or empty.");
                    if (String.IsNullOrEmpty(applicationPoolIdentity))
                        throw new ArgumentNullException("applicationPoolIdentity", "CreateApplicationPool: applicationPoolIdentity is null or empty.");
                    if (String.IsNullOrEmpty(password))
                        throw new ArgumentNullException("password", "CreateApplicationPool: password is null or empty.");
                }

                using (ServerManager serverManager = new ServerManager())
                {
                    ApplicationPool newAppPool = serverManager.ApplicationPools.Add(applicationPoolName);
                    if (identityType == ProcessModelIdentityType.SpecificUser)
                    {
                        newAppPool.ProcessModel.IdentityType = ProcessModelIdentityType.SpecificUser;
                        newAppPool.ProcessModel.UserName = applicationPoolIdentity;
                        newAppPool.ProcessModel.Password = password;
                    }
                    else newAppPool.ProcessModel.IdentityType = identityType;
                    if (!String.IsNullOrEmpty(managedRuntimeVersion))
                        newAppPool.ManagedRuntimeVersion = managedRuntimeVersion;
                    newAppPool.AutoStart = autoStart;
                    newAppPool.Enable32BitAppOnWin64 = enable32BitAppOnWin64;
                    newAppPool.ManagedPipelineMode = managedPipelineMode;

                    if (queueLength > 0) newAppPool.QueueLength = queueLength;
                    if (idleTimeout != TimeSpan.MinValue) newAppPool.ProcessModel.IdleTimeout = idleTimeout;
                    if (periodicRestartPrivateMemory > 0) newAppPool.Recycling.PeriodicRestart.PrivateMemory = periodicRestartPrivateMemory;
                    if (periodicRestartTime != TimeSpan.MinValue) newAppPool.Recycling.PeriodicRestart.Time = periodicRestartTime;

                    serverManager.CommitChanges();
                }
            }
            catch (Exception e)
            {
                // Trap exception and rethrow
                throw new Exception(e.Message, e);
            }
            return true;
        }

        /// <summary>
        /// Reports each failure to the form and returns false, including a missing InetStp key or a
        /// path without a backslash; only a failed ISAPI copy is reported and passed over.
        /// </summary>
        public bool CreateOlapSite(string path_SSAS)
        {
            string message;
            try
            {
                RegistryKey reg = Registry.LocalMachine.OpenSubKey(@"Software\Microsoft\InetStp");
                if (reg == null)
                {
                    this.form.Invoke(new SetOutputError(OnSetOutputError),
                        new object[] { @"IIS7 is niet geinstalleerd.  Http-connectie kan niet worden ingesteld !", false });

                    return false;
                }

                string path_IIS = (string)reg.GetValue("PathWWWRoot");
                reg.Close();

                // The isapi folder is a sibling of the last path segment. Example: C:\A\OLAP\bin
                // gives C:\A\OLAP\isapi, while a trailing backslash, as in C:\A\bin\, gives
                // C:\A\bin\isapi.
                int i = path_SSAS.LastIndexOf('\\');
                if (i == -1)
                {
                    message = string.Format(@"Path SSAS is ongeldig ({0}).  Http-connectie kan niet worden ingesteld !", path_SSAS);

                    this.form.Invoke(new SetOutputError(OnSetOutputError),
                        new object[] { message, false });

                    return false;
                }

                string src_OlapIsapiFolder = path_SSAS.Substring(0, i + 1) + "isapi";
                string dest_OlapIsapiFolder = path_IIS + @"\olap";

                // CreateDirectory does nothing when the folder already exists, so a rerun still
                // reaches the copy below.
                Directory.CreateDirectory(dest_OlapIsapiFolder);

                try
                {
                    // A failed copy is reported and the method goes on; if msmdpump.ini is then
                    // missing, Load throws and the outer catch returns false.
                    CopyFolder(src_OlapIsapiFolder, dest_OlapIsapiFolder);
                }
                catch (Exception ex)
                {
                    this.form.Invoke(new SetOutputError(OnSetOutputError),
                        new object[] { ex.Message, false });
                }

                XmlWriterSettings settings = new System.Xml.XmlWriterSettings();
                settings.OmitXmlDeclaration = true;
                settings.Indent = true;

                XmlDocument doc = new XmlDocument();
                // With a null XmlResolver the ini is loaded without resolving external resources.
                doc.XmlResolver = null;
                string filename_Ini = string.Format(@"{0}\msmdpump.ini", dest_OlapIsapiFolder);
                string filename_Dll = string.Format(@"{0}\msmdpump.dll", dest_OlapIsapiFolder);
                doc.Load(filename_Ini);

                XPathNavigator nav = doc.CreateNavigator();
                // Each setting is changed only if its element is found somewhere in the file; a
                // missing element is skipped without error.
                XPathNavigator node = nav.SelectSingleNode(@".//ServerName");
                if (node != null) node.SetValue(m_server_ri);
                node = nav.SelectSingleNode(@".//SessionTimeout");
                if (node != null) node.SetValue("7200");
                doc.Save(filename_Ini);

                using (ServerManager serverManager = new ServerManager())
                {
                    string applicationName = "OLAP";

                    // An existing OLAP pool is removed and committed first, so the pool is rebuilt
                    // with the settings passed below instead of being kept as it was.
                    ApplicationPool applicationPool = serverManager.ApplicationPools[applicationName];
                    if (applicationPool != null)
                    {
                        serverManager.ApplicationPools.Remove(applicationPool);
                        serverManager.CommitChanges();
                    }

                    // The pool gets the built-in pool identity, runtime v2.0, autostart, no 32-bit
                    // mode, the Classic pipeline, a queue of 1000, a 20-minute idle timeout, the
                    // default memory recycling and a zero periodic restart time.
                    CreateApplicationPool(applicationName, ProcessModelIdentityType.ApplicationPoolIdentity, "", "", "v2.0",
                        true, false, ManagedPipelineMode.Classic, 1000, new TimeSpan(0, 20, 0), 0, new TimeSpan(0, 0, 0));

                    // If the Default Web Site is missing, site is null; the error in the try below
                    // is swallowed, the Add then throws and the outer catch reports it.
                    Site site = serverManager.Sites["Default Web Site"];
                    try
                    {
                        // Errors while removing the old /OLAP application are ignored, so a rerun
                        // still reaches the Add.
                        Application app = site.Applications["/OLAP"];
                        if (app != null)
                        {
                            site.Applications.Remove(app);
                        }
                    }
                    catch(Exception)
                    {

                    }
                    Application application = site.Applications.Add("/OLAP", dest_OlapIsapiFolder);
                    application.ApplicationPoolName = "OLAP";
                    serverManager.CommitChanges();

                    Configuration config = serverManager.GetApplicationHostConfiguration();
                    // The handler section is opened at the Default Web Site/OLAP location, so the
                    // change applies to that application only.
                    ConfigurationSection handlers = config.GetSection("system.webServer/handlers", "Default Web Site/OLAP");
                    ConfigurationElementCollection handlersCollection = handlers.GetCollection();
                    // The loop stops right after Remove, so the changed collection is not
                    // enumerated further, and only the first handler named OLAP is removed.
                    foreach (ConfigurationElement removeElement in handlersCollection)
                    {
                        if (string.Equals((string)removeElement["name"], "OLAP"))
                        {
                            handlersCollection.Remove(removeElement);
                            break;
                        }
                    }
                    ConfigurationElement addElement = handlersCollection.CreateElement("add");
                    addElement["name"] = @"OLAP";
                    addElement["path"] = @"*.dll";
                    addElement["verb"] = @"*";
                    addElement["type"] = @"";
                    addElement["modules"] = @"IsapiModule";
                    addElement["scriptProcessor"] = filename_Dll;
                    addElement["resourceType"] = @"File";
                    addElement["requireAccess"] = 3;
                    addElement["allowPathInfo"] = false;
                    addElement["preCondition"] = @"classicMode,runtimeVersionv2.0,bitness64";
                    addElement["responseBufferLimit"] = 4194304;
                    // AddAt(0) puts the handler first, so requests for *.dll in this application
                    // match it before any inherited handler.
                    handlersCollection.AddAt(0, addElement);
                    serverManager.CommitChanges();

                    config = serverManager.GetApplicationHostConfiguration();
                    // This restriction list is opened without a location, so it is server-wide;
                    // the entry with groupId OLAP is replaced so that the copied msmdpump.dll is
                    // listed as allowed.
                    ConfigurationSection isapiCgiRestriction = config.GetSection("system.webServer/security/isapiCgiRestriction");
                    ConfigurationElementCollection cgiRestrictionCollection = isapiCgiRestriction.GetCollection();
                    foreach (ConfigurationElement removeElement in cgiRestrictionCollection)
                    {
                        if (string.Equals((string)removeElement["groupId"], "OLAP"))
                        {
                            cgiRestrictionCollection.Remove(removeElement);
                            break;
                        }
                    }
                    addElement = cgiRestrictionCollection.CreateElement("add");
                    addElement["path"] = filename_Dll;
                    addElement["allowed"] = true;
                    addElement["groupId"] = "OLAP";
                    addElement["description"] = "OLAP";
                    cgiRestrictionCollection.Add(addElement);
                    serverManager.CommitChanges();

                    // Windows authentication is turned on for the OLAP location through the outer
                    // serverManager's configuration and committed there.
                    using (ServerManager serverManager_auth_win = new ServerManager())
                    {
                        config = serverManager.GetApplicationHostConfiguration();
                        ConfigurationSection authWindows = config.GetSection("system.webServer/security/authentication/windowsAuthentication", "Default Web Site/OLAP");
                        authWindows["enabled"] = true;
                        serverManager.CommitChanges();

                        serverManager_auth_win.CommitChanges();
                    }
                }
            }
            catch (Exception ex)
            {
                // Every failure in this method is shown on the form and returned as false rather
                // than thrown.
                this.form.Invoke(new SetOutputError(OnSetOutputError),
                    new object[] { ex.Message, false });

                return false;
            }
            return true;
        }
    }
}
