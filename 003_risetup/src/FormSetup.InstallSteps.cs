/*
 * Drives a SQL Server and Analysis Services installer form. Clicking Install copies the form's
 * settings into fields, saves them under HKLM\Software\risetup\installed and starts the background
 * worker. The setup steps run outside the UI thread: each one selects its tree node through
 * Invoke, skips its work when that call returns false, and then reads the shared fields.
 * GetInstanceAndMachineName fills the service names, provider strings and replication share path
 * that later steps use, so it runs before them. Clicking the same button while a step runs cancels
 * the Analysis Services session, stops the active agent and signals waitHandles[0] so the waiting
 * worker can resume.
 */
using System;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using System.Threading;
using System.IO;
using System.Text.RegularExpressions;
using System.Runtime.InteropServices;
using Microsoft.Win32;

using System.Data.Sql;
using Microsoft.Web.Administration;

using Microsoft.AnalysisServices;
using Microsoft.AnalysisServices.AdomdClient;

using Microsoft.AnalysisServices.Xmla;

using System.Data.SqlClient;

using System.Management;


namespace risetup
{
  public partial class FormSetup
  {

  /// <summary>
  /// Splits the script on the lines that hold only the text "GO", then runs each batch in order on
  /// the caller's open connection. A section that is
  /// empty is skipped, but one holding only whitespace or line breaks is still sent. The first
  /// failing batch throws, and the batches after it are not run.
  /// </summary>
  private void RunQuery(SqlConnection conn, String query)
  {

    // Multiline lets ^ and $ match at every line break, and \s* lets spaces surround GO. The match
    // is case-sensitive, and a line such as "GO 5" is not a separator. For example, "A\nGO\nB"
    // splits into "A\n" and "\nB".
    String[] querySections = Regex.Split(query, @"^\s*GO\s*$", RegexOptions.Multiline);

    foreach (String strTxt in querySections)
    {
      // An empty section appears when GO is the very first or very last text in the script, or
      // when two GO lines are directly adjacent.
      if (strTxt.Length == 0) continue;

      SqlCommand cmd = new SqlCommand(strTxt, conn);
      // The timeout applies to each batch separately, not to the whole script.
      cmd.CommandTimeout = SQLCommandTimeout;
      cmd.ExecuteNonQuery();
    }
  }

    /// <summary>
    /// Works the same way as RunQuery, but the script text comes from a file. A file that does not
    /// exist is skipped without any error.
    /// </summary>
    private void RunQueryInFile(SqlConnection conn, String file)
    {
      if (!File.Exists(file))
        return;

      string query = File.ReadAllText(file);
      String[] querySections = Regex.Split(query, @"^\s*GO\s*$", RegexOptions.Multiline);

      foreach (String strTxt in querySections)
      {
        if (strTxt.Length == 0) continue;

        SqlCommand cmd = new SqlCommand(strTxt, conn);
        cmd.CommandTimeout = SQLCommandTimeout;
        cmd.ExecuteNonQuery();
      }
    }
    /// <summary>
    /// Switches the form's inputs on or off as a group around an install run. Controls that depend
    /// on a checkbox are changed only while that box is unchecked, so a checked memory or agent box
    /// leaves its dependent fields as they were.
    /// </summary>
    private void EnableControls(bool enabled)
    {
      comboBoxDedicated.Enabled = enabled;
      tvSetup.Enabled = enabled;
      comboBoxServerRI.Enabled = enabled;

      if (!checkBoxMemory.Checked)
      {
        textBoxMemory.Enabled = enabled;
        labelMemory.Enabled = enabled;
        labelMemoryStatic.Enabled = enabled;
      }
      checkBoxMemory.Enabled = enabled;
      buttonMemory.Enabled = enabled;

      comboBoxAnalysisRI.Enabled = enabled;

      comboBoxDbRI.Enabled = enabled;

      textBoxDataLocation.Enabled = enabled;

      textBoxLogLocation.Enabled = enabled;

      // Indices 0 and 2 are the choices that buttonInstall_Click maps to the two stand-alone
      // server types, so the replication-location controls are changed only for those.
      if (comboBoxDedicated.SelectedIndex == 0 || comboBoxDedicated.SelectedIndex == 2)
      {
        textBoxReplicationLocation.Enabled = enabled;
        labelServerREStatic.Enabled = enabled;
        labelReplicationLocationStatic.Enabled = enabled;
      }

      textBoxBackupLocation.Enabled = enabled;

      buttonGetCurrentLocations.Enabled = enabled;

      if (!checkBoxAgentDisabled.Checked)
      {
        textBoxAgentAccount.Enabled = enabled;
        textBoxAgentPassword.Enabled = enabled;
        labelAgentAccountStatic.Enabled = enabled;
        labelAgentPasswordStatic.Enabled = enabled;
      }

      buttonGetAgent.Enabled = enabled;

      if (comboBoxDedicated.SelectedIndex == 0 || comboBoxDedicated.SelectedIndex == 2)
      {
        comboBoxServerRE.Enabled = enabled;
      }

      comboBoxDbRE.Enabled = enabled;

      comboBoxCompany.Enabled = enabled;

      if (comboBoxDedicated.SelectedIndex == 0 || comboBoxDedicated.SelectedIndex == 2)
      {
        formReplication.checkBoxInitSubscription.Enabled = enabled;
        formReplication.checkBoxInitRepl.Enabled = enabled;
      }

      buttonExit.Enabled = enabled;

      checkBoxAgentDisabled.Enabled = enabled;

      buttonEditOutput.Enabled = enabled;

      labelStatic1.Enabled = enabled;
      labelStatic2.Enabled = enabled;
      labelStatic3.Enabled = enabled;
      labelStatic4.Enabled = enabled;

      labelDataLocation.Enabled = enabled;
      labelLogLocation.Enabled = enabled;
      labelBackLocation.Enabled = enabled;

      labelStatic8.Enabled = enabled;
      labelStatic9.Enabled = enabled;

      if (comboBoxDedicated.SelectedIndex == 0 || comboBoxDedicated.SelectedIndex == 2)
      {
        buttonReplSetup.Enabled = enabled;
        labelReplSetup.Enabled = enabled;
      }

      comboBoxTemplate.Enabled = enabled;

      buttonInstallatie.Enabled = enabled;

      // The install button also acts as the stop button. When the form is disabled the button
      // stays usable, and its caption is what buttonInstall_Click tests to choose between
      // installing and interrupting.
      if (enabled)
      {
        buttonInstall.Enabled = true;
        buttonInstall.Text = "Installeer";
      }
      else
        buttonInstall.Text = "Onderbreek";
    }

    /// <summary>
    /// Opens a connection to the given server without naming a database and reads four
    /// SERVERPROPERTY values in one row. From these it derives the version-specific provider names
    /// and the Windows service names. Any failure returns false, and fields already assigned before
    /// the failure keep their new values.
    /// </summary>
    private bool GetInstanceAndMachineName(String ri_server)
    {

      SqlConnection conn = null;
      try
      {
        // The second format argument is the database, left empty here so the server's default
        // database is used.
        string connectionString = string.Format(SQLConnectionString, ri_server, "", SQLConnectionTimeout);
        conn = new SqlConnection(connectionString);
        conn.Open();
        object instance = null;
        object machine = null;
        object editionobject = null;
        object productversion = null;
        using (SqlCommand cmd = new SqlCommand())
        {
          cmd.Connection = conn;

          cmd.CommandType = CommandType.Text;
          cmd.CommandText = "select serverproperty('InstanceName'), serverproperty('MachineName'), serverproperty('EngineEdition'), serverproperty('ProductVersion')";

          using (SqlDataReader reader = cmd.ExecuteReader())
          {
            if (reader.Read())
            {
              instance = reader[0];
              machine = reader[1];
              editionobject = reader[2];
              productversion = reader[3];
            }
            reader.Close();
          }
        }
        // A DBNull value leaves the default. InstanceName is NULL on a default instance, which
        // gives an empty instanceName and the default service names below.
        instanceName = "";
        if (!(instance is System.DBNull))
          instanceName = (string)instance;

        machineName = "";
        if (!(machine is System.DBNull))
          machineName = (string)machine;

        editionNumber = -1;
        if (!(editionobject is System.DBNull))
          editionNumber = (int)editionobject;

        sqlVersion = "";
        if (!(productversion is System.DBNull))
          sqlVersion = (string)productversion;

        if (sqlVersion.StartsWith("11."))
          IsSql2012 = true;
        else
          IsSql2012 = false;

        // A version that matches none of the branches, such as "13.x", keeps SqlPathVersion at
        // "100" and leaves MSOLAP and SQLNCLI with whatever values they held before.
        SqlPathVersion = "100";

        if (sqlVersion.StartsWith("10."))
        {
          SqlPathVersion = "100";
          MSOLAP = "MSOLAP.4";
          SQLNCLI = "SQLNCLI10.1";
        }
        else if (sqlVersion.StartsWith("11."))
        {
          SqlPathVersion = "110";
          MSOLAP = "MSOLAP.5";
          SQLNCLI = "SQLNCLI11";
        }
        else if (sqlVersion.StartsWith("12."))
        {
          SqlPathVersion = "120";
          MSOLAP = "MSOLAP.6";
          SQLNCLI = "SQLNCLI11";
        }

        // For an instance named RI, this yields MSSQL$RI, MSOLAP$RI and SQLAgent$RI. A default
        // instance gets MSSQLSERVER, MSSQLServerOLAPService and SQLSERVERAGENT.
        if (instanceName == "")
          SQLMSServiceName = "MSSQLSERVER";
        else
          SQLMSServiceName = "MSSQL$" + instanceName;

        if (instanceName == "")
          SQLOlapServiceName = "MSSQLServerOLAPService";
        else
          SQLOlapServiceName = "MSOLAP$" + instanceName;

        if (instanceName == "")
          SQLAgentServiceName = "SQLSERVERAGENT";
        else
          SQLAgentServiceName = "SQLAgent$" + instanceName;

        // This UNC path points to the ReplData share that SetupReplicatieRI creates on the
        // stand-alone server.
        m_replication_share = @"\\" + machineName + @"\ReplData";

        conn.Close();
      }
      catch (Exception xc)
      {
        if (conn.State == ConnectionState.Open)
          conn.Close();
        return false;
      }
      return true;
    }

    /// <summary>
    /// Each install is stored as a numbered subkey. If an existing subkey matches all six identity
    /// fields (both servers, both databases, company and cube), it is overwritten. Otherwise a new
    /// subkey is created, numbered one above the highest existing number. Every exception is
    /// swallowed, so a failure here never stops the install.
    /// </summary>
    private void PersistParameters()
    {
      try
      {
        RegistryKey rk = Registry.LocalMachine.CreateSubKey("Software\\risetup\\installed");
        if (rk == null)
          return;

        Boolean inserting = true;
        Int32 lastinstalled = 0;
        String installedkey = "";

        string[] names = rk.GetSubKeyNames();
        foreach (string name in names)
        {
          // A subkey name that is not an integer makes int.Parse throw, and the empty catch below
          // then skips the whole save.
          int iname = int.Parse(name);
          if (iname > lastinstalled)
            lastinstalled = iname;
          InstalledItem ii = new InstalledItem(name);
          if (ii.m_server_ri == m_server_ri &&
                ii.m_server_re == m_server_re &&
                ii.m_db_ri == m_db_ri &&
                ii.m_db_re == m_db_re &&
                ii.m_company == m_company &&
                  ii.m_olap_ri == m_olap_ri)
          {
            inserting = false;
            installedkey = name;
            break;
          }
        }
        // The incremented number is used only when no match was found. For example, existing
        // subkeys "1" and "3" with no match lead to a new subkey "4".
        lastinstalled++;
        String installedsubkey = "";
        if (inserting)
          installedsubkey = string.Format("Software\\risetup\\installed\\{0}", "" + lastinstalled);
        else
          installedsubkey = string.Format("Software\\risetup\\installed\\{0}", installedkey);

        rk = Registry.LocalMachine.CreateSubKey(installedsubkey);
        if (rk == null)
          return;

        rk.SetValue("m_server_ri", m_server_ri);
        rk.SetValue("m_olap_ri", m_olap_ri);
        rk.SetValue("m_db_ri", m_db_ri);
        rk.SetValue("m_data_location", m_data_location);
        rk.SetValue("m_log_location", m_log_location);
        rk.SetValue("m_replication_location", m_replication_location);
        rk.SetValue("m_backup_location", m_backup_location);
        rk.SetValue("m_agent_account", m_agent_account);
        rk.SetValue("m_agent_password", m_agent_password);
        // RegistryKey.SetValue stores a bool as the string "True" or "False".
        rk.SetValue("m_agent_disabled", m_agent_disabled);
        rk.SetValue("m_memory_disabled", m_memory_disabled);

        rk.SetValue("m_server_re", m_server_re);
        rk.SetValue("m_db_re", m_db_re);
        rk.SetValue("m_company", m_company);
        rk.SetValue("m_publication", m_publication);
        // The enum is stored by its member name.
        rk.SetValue("m_type_server", m_type_server.ToString());
        rk.SetValue("m_sqlserver_restarted", m_sqlserver_restarted);

        rk.SetValue("m_init_subscription", m_init_subscription);
        rk.SetValue("m_init_repl", m_init_repl);
        rk.SetValue("m_template", m_template);

        rk.SetValue("textBoxMemory", textBoxMemory.Text);
        rk.SetValue("labelMemory", labelMemory.Text);

        // SetValue throws on a null value, which is why this one value is written only when it is
        // set.
        if (m_foto_netwerk_lokatie != null)
          rk.SetValue("m_foto_netwerk_lokatie", m_foto_netwerk_lokatie);
        rk.SetValue("m_foto_copycmd", m_foto_copycmd);

        // Only the top-level nodes are saved, each under the value name "Node " plus the node's
        // Name.
        foreach (TreeNode node in tvSetup.Nodes)
          rk.SetValue("Node " + node.Name, node.Checked);

        // The key is deleted and recreated so that companies dropped since the last run do not
        // remain. The false argument makes a missing key no error.
        rk.DeleteSubKey("ReplCompanies", false);
        RegistryKey rk2 = rk.CreateSubKey("ReplCompanies");
        if (rk2 != null)
        {
          foreach (string rcompany in m_company_collection)
            rk2.SetValue(rcompany, true);
          rk2.Close();
        }
        rk.Close();

      }
      catch (Exception e)
      {
      }
    }

    #region InstallProcedures



    /// <summary>
    /// The button's caption selects the mode. With "Installeer" it validates the input, copies the
    /// form into the fields, persists them and starts the worker. Otherwise it interrupts the step
    /// that is currently running.
    /// </summary>
    private void buttonInstall_Click(object sender, EventArgs e)
    {
      if (buttonInstall.Text == "Installeer")
      {
        // All six server, database and company fields must be filled in before anything is
        // changed.
        if (comboBoxServerRI.Text.Length == 0 ||
              comboBoxAnalysisRI.Text.Length == 0 ||
                comboBoxDbRI.Text.Length == 0 ||
                  comboBoxServerRE.Text.Length == 0 ||
                    comboBoxDbRE.Text.Length == 0 ||
                      comboBoxCompany.Text.Length == 0)
        {
          MessageBox.Show("Sommige gegevens zijn niet correct ingevuld.");
          return;
        }

        SelectNode(0);

        m_company_collection.Clear();
        // Companies ticked in the replication form take precedence. With none ticked, the single
        // company from the combo box is used.
        if (formReplication.checkedListBoxCompany.CheckedItems.Count > 0)
        {
          foreach (string rcompany in formReplication.checkedListBoxCompany.CheckedItems)
            m_company_collection.Add(rcompany);
        }
        else
        {
          // The company is taken from the combo box here, in the same form m_company gets further
          // down.
          m_company_collection.Add(comboBoxCompany.Text.Replace(".", "_"));
        }

        m_server_ri = comboBoxServerRI.Text;
        m_olap_ri = comboBoxAnalysisRI.Text;
        m_db_ri = comboBoxDbRI.Text;
        m_data_location = textBoxDataLocation.Text;
        m_log_location = textBoxLogLocation.Text;
        m_replication_location = textBoxReplicationLocation.Text;
        m_backup_location = textBoxBackupLocation.Text;
        m_agent_account = textBoxAgentAccount.Text;
        m_agent_password = textBoxAgentPassword.Text;
        m_agent_disabled = checkBoxAgentDisabled.Checked;
        m_memory_disabled = checkBoxMemory.Checked;
        m_server_re = comboBoxServerRE.Text;
        m_db_re = comboBoxDbRE.Text;
        m_company = comboBoxCompany.Text.Replace(".", "_"); // make it valid in dts
        // For example, an RE database named Sales gives the publication name "RERI Sales".
        m_publication = "RERI " + m_db_re;

        // Any other index leaves m_type_server at its previous value.
        if (comboBoxDedicated.SelectedIndex == 0)
          m_type_server = RITypeServer.RIStandAlone;
        else if (comboBoxDedicated.SelectedIndex == 1)
          m_type_server = RITypeServer.RERIDedicated;
        else if (comboBoxDedicated.SelectedIndex == 2)
          m_type_server = RITypeServer.RIStandAloneWithoutReplication;

        // RestartSQLServer uses this flag so that the engine is restarted at most once per run.
        m_sqlserver_restarted = false;

        m_init_subscription = formReplication.checkBoxInitSubscription.Checked;
        m_init_repl = formReplication.checkBoxInitRepl.Checked;
        m_template = (string)comboBoxTemplate.SelectedItem;

        // The settings are saved before the worker starts, so they are kept even if the install
        // later fails.
        PersistParameters();

        backgroundWorker.RunWorkerAsync(this);
      }
      else
      {
        // The caption no longer equals "Installeer" and the button is disabled, so the button
        // cannot start another install or another interrupt until EnableControls(true) resets it.
        buttonInstall.Text = "Onderbroken";
        buttonInstall.Enabled = false;
        buttonRetry.Visible = false;
        buttonEdit.Visible = false;

        if (formIndexes.Visible)
          formIndexes.Hide();

        // A running XMLA command is cancelled through a separate client on the RI server, using
        // the session ID that was recorded for it.
        if (xmla_session != null)
        {
          XmlaClient c = new XmlaClient();
          try
          {
            c.Connect(m_server_ri);
            string serror = string.Empty;
            string scmd = string.Format(CANCEL_TEMPLATE, "<SessionID>" + xmla_session + "</SessionID>");
            c.Execute(scmd, string.Empty, out serror, false, true);
          }
          catch (Exception ex)
          {
            MessageBox.Show(ex.Message);
          }
          finally
          {
            // Errors from Disconnect are ignored so they cannot hide the cancel result or stop the
            // rest of the interrupt.
            try { c.Disconnect(); } catch (Exception) { }
          }
        }
        // CancelAsync only raises the worker's cancellation flag. The worker stops only where it
        // checks that flag or where it is released through waitHandles[0].
        backgroundWorker.CancelAsync();

        SqlConnection conn = null;

        try
        {
          // stop latest running process (and give back control to the main thread)
          if (tvSetup.SelectedNode.Text == "Synchroniseren RE")
          {
            // While replication is being synchronized, the matching snapshot or distribution agent
            // is stopped on the distributor before the waiting worker is released.
            conn = OpenDistrConnection();
            String sql = string.Format(SQLStopSnapshotAgent, m_server_re, m_db_re, m_publication);
            RunQuery(conn, sql);
            conn.Close();

            AutoResetEvent waitHandle = (AutoResetEvent)waitHandles[0];
            waitHandle.Set();

            return;
          }
          else if (tvSetup.SelectedNode.Text == "Synchroniseren RI")
          {
            conn = OpenDistrConnection();
            String sql = string.Format(SQLStopDistributionAgent, m_server_re, m_db_re, m_publication, m_server_ri, m_db_ri);
            RunQuery(conn, sql);
            conn.Close();

            AutoResetEvent waitHandle = (AutoResetEvent)waitHandles[0];
            waitHandle.Set();

            return;
          }
          else if (tvSetup.SelectedNode.Text == "Instellen Database RI")
          {
            // During the RI database step, these flags are set to stop the index build, and no SQL
            // is sent.
            stop_indexes_error = true;
            stop_build_indexes = true;

            AutoResetEvent waitHandle = (AutoResetEvent)waitHandles[0];
            waitHandle.Set();

            return;
          }

          else
          {
            // Every other step is interrupted only by waking the worker.
            AutoResetEvent waitHandle = (AutoResetEvent)waitHandles[0];
            waitHandle.Set();
          }



        }
        catch (Exception ex)
        {
          // The wait handle is still set when stopping an agent fails, so the worker is not left
          // waiting forever.
          if (conn != null && conn.State == ConnectionState.Open)
            conn.Close();

          ((AutoResetEvent)waitHandles[0]).Set();
          MessageBox.Show(ex.Message);
        }
      }
    }
    #endregion

    private void timer_common_Tick(object sender, EventArgs e)
    {
      TimeSpan elapsed = DateTime.Now - startTime;
      // Only the Hours component is shown, so a run longer than a day wraps around. For example,
      // 25 hours is displayed as "01".
      labelElapsedTime.Text = elapsed.Hours.ToString("00") + ":" + elapsed.Minutes.ToString("00") + ":" + elapsed.Seconds.ToString("00");
    }


    /// <summary>
    /// Runs the MDX query stored in Version.mdx, read from the working directory, against the RI
    /// cube. It returns the string form of the last cell of the last row. On any error it returns
    /// an empty string, or the value read before the failure.
    /// </summary>
    private string GetVersion()
    {
      String result = "";
      try
      {
        string mdxText = System.IO.File.ReadAllText("Version.mdx");

        string protectionlevel = "Pkt Privacy";
        // A server address containing HTTP means a connection over HTTP, for which the "Connect"
        // protection level is used instead of packet privacy.
        if (m_server_ri.ToUpper().Contains("HTTP"))
        {
          protectionlevel = "Connect";
        }
        // MSOLAP is the provider version chosen in GetInstanceAndMachineName.
        string connectString = "Provider=" + MSOLAP + ";Cache Authentication=False;Persist Security Info=True;User ID='';Initial Catalog=" + m_olap_ri +
                                ";Data Source=" + m_server_ri + ";Impersonation Level=Impersonate;Location=;Mode=ReadWrite;Protection Level=" +
                                protectionlevel + ";Auto Synch Period=20000;Default Isolation Mode=0;Default MDX Visual Mode=0;MDX Compatibility=0;" +
                                "MDX Unique Name Style=0;Non Empty Threshold=0;SQLQueryMode=Calculated;Safety Options=2;Secured Cell Value=0;" +
                                "SQL Compatibility=0;Compression Level=0;Real Time Olap=False;Packet Size=4096";

        AdomdConnection conn = new AdomdConnection(connectString);

        conn.Open();

        int rc = 0;
        AdomdCommand cmd = new AdomdCommand(mdxText, conn);
        AdomdDataReader dataReader = cmd.ExecuteReader();

        while (dataReader.Read())
        {
          for (int i = 0; i < dataReader.FieldCount; i++)
          {
            object value = dataReader.GetValue(i);
            // Each cell overwrites the previous one, so only the last cell read is kept.
            result = value.ToString();
          }
          rc++;
        }
        dataReader.Close();

        conn.Close();
      }
      catch (Exception)
      {
      }
      return result;
    }

    private void SetupVersie()
    {
      SetSelectedTreeNode ssn = new SetSelectedTreeNode(OnSetSelectedTreeNode);
      // Unlike the other steps, the result of selecting the node is ignored here, so the version
      // is always read.
      this.Invoke(ssn, "Versie");

      CubeVersion = GetVersion();
      if (errors)
      {
        form.Invoke(new EndInstallException(OnEndInstallException));
        return;
      }
      form.Invoke(new EndInstall(OnEndInstall));
    }

    private void SetupSSRS()
    {
      SetSelectedTreeNode ssn = new SetSelectedTreeNode(OnSetSelectedTreeNode);
      if (!(bool)this.Invoke(ssn, "SSRS Configuration Manager"))
        return;

      // Called again to refresh SqlPathVersion. Its result is ignored, so a failed connection
      // leaves the earlier values in place.
      GetInstanceAndMachineName(m_server_ri);
      string sqlpath = SqlPathVersion;

      String file = "";
      // Builds the path to RSConfigTool.exe from the version folder. For SQL Server 2012 this
      // gives ...\Microsoft SQL Server\110\Tools\Binn\RSConfigTool.exe.
      if (m_architecture == 0)
        file = string.Format("C:\\Program Files (x86)\\Microsoft SQL Server\\{0}\\Tools\\Binn\\RSConfigTool.exe", sqlpath);
      else
        file = string.Format("C:\\Program Files (x86)\\Microsoft SQL Server\\{0}\\Tools\\Binn\\RSConfigTool.exe", sqlpath);

      Run(file, "", false, null);

    }

    private void SetupLorvaTor()
    {
      SetSelectedTreeNode ssn = new SetSelectedTreeNode(OnSetSelectedTreeNode);
      if (!(bool)this.Invoke(ssn, "RI Reports"))
        return;

      string file = "LorvaTor2014.exe";

      Run(file, "", false, "SSRS");
    }



    private void SetupVersieException()
    {
      SetSelectedTreeNode ssn = new SetSelectedTreeNode(OnSetSelectedTreeNode);
      this.Invoke(ssn, "Versie");

      form.Invoke(new EndInstallException(OnEndInstallException));
    }

    /// <summary>
    /// Restarts SQL Server only on a stand-alone RI server, and only once per install run. It then
    /// waits until the given database accepts a connection and the agent reports as running, or
    /// until the retry limit is reached. It does not report a timeout.
    /// </summary>
    private void RestartSQLServer(string db)
    {
      GetInstanceAndMachineName(m_server_ri);
      if (m_type_server == RITypeServer.RIStandAlone)
      {
        if (m_sqlserver_restarted == false)
        {
          {
            BeginOutput bo = new BeginOutput(OnBeginOutput);
            this.Invoke(bo, "Restarting SQLServer ...");

            String arguments = "";

            // The agent is stopped before the engine and started after it, because the SQL Server
            // Agent service depends on the engine service. The exit codes are not checked.
            arguments = string.Format("stop {0}", SQLAgentServiceName);
            int rc = Run("net", arguments, true, null);

            arguments = string.Format("stop {0}", SQLMSServiceName);
            rc = Run("net", arguments, true, null);

            arguments = string.Format("start {0}", SQLMSServiceName);
            rc = Run("net", arguments, true, null);

            arguments = string.Format("start {0}", SQLAgentServiceName);
            rc = Run("net", arguments, true, null);

            this.Invoke(new EndOutput(OnEndOutput));
          }
          m_sqlserver_restarted = true;

          // The checks below test rcount before incrementing it, so the loop gives up after 32
          // attempts and 31 one-second sleeps, about half a minute.
          int rcount = 0;

          while (true)
          {
            SqlConnection conn = null;
            try
            {
              conn = new SqlConnection(string.Format(SQLConnectionString, m_server_ri, db, SQLConnectionTimeout));
              conn.Open();
              conn.Close();

              Boolean agentrunning = IsAgentRunning(m_server_ri);

              if (agentrunning)
                break;

              if (rcount > 30)
                break;

              rcount++;
              Thread.Sleep(1000);
            }
            catch (Exception xc)
            {
              if (rcount > 30)
                break;

              rcount++;
              Thread.Sleep(1000);

            }

          }
        }
      }
    }

    private void SetupReplicatieRI()
    {
      SetSelectedTreeNode ssn = new SetSelectedTreeNode(OnSetSelectedTreeNode);
      if (!(bool)this.Invoke(ssn, "Instellen Replicatie RI"))
        return;

      // Replication is skipped entirely for the stand-alone type without replication, after its
      // tree node has been selected.
      if (m_type_server == RITypeServer.RIStandAloneWithoutReplication) return;

      SqlConnection conn = null;

      RestartSQLServer(m_db_ri);    // ReplData folder needs be access

      try
      {
        conn = new SqlConnection(string.Format(SQLConnectionString, m_server_ri, m_db_ri, SQLConnectionTimeout));
        conn.Open();

        // The replication folder is deleted with all its contents, recreated empty and shared as
        // ReplData, which is the share that m_replication_share points to.
        if (m_type_server == RITypeServer.RIStandAlone)
        {
          // cleanup replication share
          if (System.IO.Directory.Exists(m_replication_location))
            System.IO.Directory.Delete(m_replication_location, true);
          System.IO.Directory.CreateDirectory(m_replication_location);
          CreateShare(m_replication_location, "ReplData");
        }


        if (!m_agent_disabled)
        {
          TryFindAgentAccount(m_server_ri);

          // change SQLAgent to use domain user
          string path = string.Format("Win32_Service.Name='{0}'", SQLAgentServiceName);
          using (ManagementObject svc = new ManagementObject(new ManagementPath(path)))
          {
            // In WMI's Win32_Service.Change, the seventh and eighth arguments are StartName and
            // StartPassword, and null leaves every other setting unchanged. The method's return
            // value is not checked.
            svc.InvokeMethod("Change",
                              new Object[] { null, null, null, null, null, null, 
                                             m_agent_account, m_agent_password, 
                                             null, null, null});
          }

          form.Invoke(form.BeginOutputDelegate, "Restarting SQLAgent ...");
          String arguments = string.Format("stop {0}", SQLAgentServiceName);
          // The agent is restarted so that it runs under the new account.
          Run("net", arguments, true, null);

          arguments = string.Format("start {0}", SQLAgentServiceName);
          Run("net", arguments, true, null);
          form.Invoke(form.EndOutputDelegate);
        }

      }
      catch (Exception e)
      {
        if (conn.State == ConnectionState.Open)
          conn.Close();
        throw (e);
      }

      // don't stop when fail: an agent still starting is retried once a second, about 30 times at most
      int retries = 0;
      // A failed attempt repeats every statement from the beginning, including
      // sp_removedbreplication.
      while(true)
      {
        try
        {
          if (m_type_server == RITypeServer.RIStandAlone)
          {
            // create distributor (who knows orignal installation)
            String sql = string.Format("sp_removedbreplication");
            RunQuery(conn, sql);
            if (m_init_repl)
            {
              sql = SQLDropDistributorRI;
              RunQuery(conn, sql);


              // Configures RI as its own distributor, using the data and log folders, the ReplData
              // share, the RE server as publisher and the shared password.
              sql = string.Format(SQLConfigureDistributorRI, m_server_ri, m_data_location, m_log_location, m_replication_share, m_server_re, SQLPassword);
              RunQuery(conn, sql);

              // prevent applying script
              sql = SQL_set_ri_profile;
              RunQuery(conn, sql);
            }
          }

          conn.Close();
        }
        catch (SqlException sql)
        {
          // Because retries is post-incremented, there are 30 retries, and the 31st failure is
          // rethrown.
          if (sql.Procedure == "sp_is_sqlagent_starting" && retries++ < 30)
          {
            Thread.Sleep(1000);
            continue; // SQL Server may be restarted
          }

          if (conn.State == ConnectionState.Open)
            conn.Close();

          throw (sql);
        }
        catch (Exception e)
        {
          if (conn.State == ConnectionState.Open)
            conn.Close();

          throw (e);
        }
        break;
      }

    }

    /// <summary>
    /// The reader is disposed even when reading fails.
    /// </summary>
    string ReadTextFile(string path)
    {
      using (StreamReader sr = File.OpenText(path))
      {
        return sr.ReadToEnd();
      }
    }

    /// <summary>
    /// Works in two modes. With the "Replicatie Artikelen Herstellen" template, it restores the
    /// articles of a publication the user picks and then returns. Otherwise it makes RE the
    /// publisher for RI and installs a fresh sp_update_publication in the RE database, which it
    /// then runs.
    /// </summary>
    private void SetupReplicatieRE()
    {
      SetSelectedTreeNode ssn = new SetSelectedTreeNode(OnSetSelectedTreeNode);
      if (!(bool)this.Invoke(ssn, "Instellen Replicatie RE"))
        return;


      SqlConnection conn = null;

      try
      {
        conn = new SqlConnection(string.Format(SQLConnectionString, m_server_re, m_db_re, SQLConnectionTimeout));
        conn.Open();

        if (m_template == "Replicatie Artikelen Herstellen")
        {

          // Restoring articles is only allowed on a stand-alone setup. Any other type only prints
          // a message.
          if (m_type_server != RITypeServer.RIStandAlone)
          {
            form.Invoke(new SetOutput(OnSetOutput), "Geen stand-alone omgeving !");

            conn.Close();
            return;
          }

          // Haal publicaties op
          publications_collection.Clear();
          String sql = SQLGetPublications;
          SqlCommand cmd = new SqlCommand(sql, conn);
          SqlDataReader reader = cmd.ExecuteReader();
          while (reader.Read())
          {
            publications_collection.Add(reader[0] as string);
          }
          reader.Close();

          // The user picks a publication from the collected list. An empty answer cancels the
          // restore.
          my_publication = form.Invoke(new GetPublications(OnGetPublications)) as string;
          if (my_publication == "")
          {
            m_replication_articles_init = false;
            conn.Close();
            return;
          }


          sql = string.Format("Select publication [{0}]", my_publication);
          form.Invoke(new SetOutput(OnSetOutput), sql);

          // Haal artikelen op
          articles_collection.Clear();
          sql = string.Format(SQLGetArticlesReset, my_publication);
          cmd = new SqlCommand(sql, conn);
          reader = cmd.ExecuteReader();
          while (reader.Read())
          {
            articles_collection.Add(reader[0] as string);
          }
          reader.Close();


          // A false result from the articles dialog cancels the restore.
          bool rc = (bool)form.Invoke(new SetArticles(OnSetArticles), true);
          if (rc == false)
          {
            m_replication_articles_init = false;
            conn.Close();
            return;
          }


          // Builds a quoted list. For example, articles A and B become "'A', 'B'", which below
          // turns into "where [article] in ('A', 'B')".
          String str_articles = "";

          Boolean first = true;
          foreach (string article in articles_collection)
          {
            if (first)
              first = false;
            else
              str_articles += ", ";
            str_articles += string.Format("'{0}'", article);

            sql = string.Format("Artikel: {0}", article);
            form.Invoke(new SetOutput(OnSetOutput), sql);
          }


          if (str_articles.Length > 0)
          {
            // When the articles are not being re-initialized, the schemas are checked first, and a
            // failed check cancels the restore.
            if (m_replication_articles_init == false)
            {
              sql = str_articles.Insert(0, "where [article] in (");
              sql = sql + ")";
              string repl_source = "";
              if (ReplicationCheckSchemas(sql, ref repl_source, true) == false)
              {
                m_replication_articles_init = false;
                conn.Close();
                return;
              }
            }

            String articles_where = str_articles.Insert(0, "where [article] in (");
            articles_where = articles_where + ")";

            // The flag is passed to the script as "1" or "0", together with the publication, the
            // RI subscriber and the article filter.
            sql = string.Format(SQLAddArticles, m_replication_articles_init ? "1" : "0", my_publication, m_server_ri, m_db_ri, articles_where);
            RunQuery(conn, sql);

            form.Invoke(new SetOutput(OnSetOutput), "zijn hersteld.");
          }
          else
            m_replication_articles_init = false;

          conn.Close();
          return;
        }


        // RE initialiseren
        if (m_type_server == RITypeServer.RIStandAlone)
        {
          // Removes all existing replication from the database before the distributor and
          // publisher are set up again.
          string sql = "sp_removedbreplication";
          RunQuery(conn, sql);

          // configure distributor op RE
          if (m_init_repl)
          {
            sql = SQLDropDistributorRE;
            RunQuerySilent(conn, sql, false);

            if (m_type_server == RITypeServer.RIStandAlone)
            {
              sql = string.Format(SQLConfigureDistributorRE, m_server_ri, SQLPassword);
              RunQuery(conn, sql);
            }
          }

          // Activeer Publisher op RE
          sql = string.Format(SQLConfigurePublisherRE, m_db_re);
          RunQuery(conn, sql);
        }

        // aanmaken of bijwerken sp_update_publication
        conn.ChangeDatabase(m_db_re);
        // LIKE without wildcards behaves as an exact name match here.
        Boolean exists = RunQueryCountRecords(conn, "select * from sysobjects where name like 'sp_update_publication'") > 0;
        if (exists)
        {
          // An existing procedure is kept under a new name with a timestamp suffix. Separators are
          // replaced so the name stays valid; for example, a time of 14:05:09 becomes 14_05_09.
          string rendate = DateTime.Now.ToString().Replace(":", "_").Replace(".", "_").Replace("/", "_").Replace("-", "_").Replace(" ", "_");
          RunQuery(conn, string.Format("sp_rename 'sp_update_publication', 'sp_update_publication_{0}'", rendate));
        }
        String script = CreateSP("sp_update_publication.sql");
        RunQuery(conn, script);
        Configure_sp_update_publication(conn);

        // This call is not guarded, so an error from it goes to the catch below and is rethrown to
        // the caller.
        RunQuery(conn, "sp_update_publication"); // may fail

        conn.Close();
      }
      catch (Exception e)
      {
        if (conn.State == ConnectionState.Open)
          conn.Close();
        throw (e);
      }
    }





  }
}
