/*
 * A settings dialog that loads Program.settings into its controls and, when the OK button is
 * clicked, writes them back and saves them. The database tab fills its server, database and
 * company lists on demand through SQL Server enumeration, sp_databases and company-table queries,
 * and fills the analysis list through Program.server. Selecting the XPRT tab opens xprt_connection
 * and fills dt through da from a setup table named after the company; the OK button later writes
 * grid edits back through the same adapter. Grid edits are saved only if that tab was opened
 * before OK. Outside user mode, OK also syncs linked-report properties in the SSRS database and
 * calls Program.ssrs.SetRoles.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using System.Data.SqlClient;
using System.Diagnostics;
using System.IO;
using Microsoft.AnalysisServices;

namespace LorvaTor
{
	public class FormReportSettings : Form
	{
		/// <summary>
		/// Opened by RefreshXPRTSettings and left open while the grid is shown; it is closed on the
		/// next refresh, on a failed refresh, or when the form closes.
		/// </summary>
		private SqlConnection xprt_connection;
		/// <summary>
		/// Stays null until the XPRT tab has been loaded, and buttonOK_Click skips the grid update
		/// while it is null.
		/// </summary>
		private SqlDataAdapter da;
		private DataTable dt;
		private IContainer components;
		private Button buttonOK;
		private Button buttonClose;
		private TabControl tabControl;
		private TabPage tabPageCommon;
		private TabPage tabPageDatabase;
		private Label label12;
		private Label label11;
		private Label label10;
		private Label labelShowParameters;
		private Label label6;
		private Label labelSaveScreen;
		private ComboBox comboBoxReportViewer;
		private ComboBox comboBoxShowParameters;
		private ComboBox comboBoxDateTimePicker;
		private ComboBox comboBoxRibbonStyle;
		private ComboBox comboBoxMonitor;
		private ComboBox comboBoxSaveScreen;
		private ComboBox comboBoxREServer;
		private ComboBox comboBoxRECompany;
		private Label label1;
		private ComboBox comboBoxREDatabase;
		private Label label8;
		private Label label9;
		private ComboBox comboBoxAnalysisDatabase;
		internal TextBox textBoxPasswordConfirm;
		private Label label2;
		internal TextBox textBoxSSRSTargetReportFolder;
		internal TextBox textBoxAnalysisServer;
		internal TextBox textBoxSubscriptionPassword;
		internal TextBox textBoxSubscriptionAccount;
		internal TextBox textBoxSSRSTargetServerUrl;
		private Label label3;
		private Label label4;
		private Label label13;
		private Label label14;
		private Label label15;
		private Label label16;
		private Label label17;
		private ComboBox comboBoxShutdown;
		private ComboBox comboBoxSSRSServer;
		private ComboBox comboBoxSSRSDatabase;
		private Label label5;
		private Label label7;
		private TabPage tabPageXPRT;
		private DataGridView dataGridViewXPRT;
		private Label labelVersion;
		private Label label18;
		private ComboBox comboBoxMaximize;
		private Label labelTempFiles;
		private ComboBox comboBoxTempFiles;
		/// <summary>
		/// {0} is the bracket-escaped setup table name. If the table is empty, one row is inserted
		/// with an empty Code, the executable path and today's date. Otherwise only rows whose
		/// Executable Name is empty get the path, so a path that is already set is kept.
		/// </summary>
		private string update_query_fmt = 
			"if not exists (select * from [{0}])\r\n" +
			"\tinsert [{0}] ([Code], [Executable Name], [Reference Date Age Composition]) values ('', @executable, convert(date, getdate()))\r\n" +
			"else\r\n" +
			"\tupdate [{0}] set [Executable Name] = @executable where [Executable Name] = ''";
		/// <summary>
		/// When Catalog rows are inserted or updated, copies the parent report's Property onto each
		/// affected linked report (LinkSourceID = parent ItemID) whose Property differs.
		/// </summary>
		private string SQLTrigger =
			"CREATE TRIGGER TR_Catalog_UpdatePropertyForLinkedReport \r\nON Catalog \r\n" +
			"FOR INSERT, UPDATE\r\nAS \r\nBEGIN\r\nSET NOCOUNT ON;\r\n\r\n" +
			"update linkedReport set Property = parentreport.Property \r\n" +
			"from Catalog parentreport \r\n" +
			"inner join Catalog linkedReport on parentreport.ItemID = linkedReport.LinkSourceID \r\n" +
			"where linkedReport.ItemID in (select ItemID from inserted) and not linkedReport.Property like parentreport.Property \r\n" +
			"END";
		/// <summary>
		/// Same statement as the trigger body, but the filter on inserted sits inside a SQL
		/// comment, so it syncs every linked report that already exists.
		/// </summary>
		private string SQLUpdateLinkedReports =
			"update linkedReport set Property = parentreport.Property \r\n" +
			"from Catalog parentreport \r\n" +
			"inner join Catalog linkedReport on parentreport.ItemID = linkedReport.LinkSourceID \r\n" +
			"where \r\n" +
			"--linkedReport.ItemID in (select ItemID from inserted) and \r\nnot linkedReport.Property like parentreport.Property ";
		internal int SQLConnectionTimeout = 60;
		/// <summary>
		/// {0} is the server, {1} the initial catalog (empty for server-level queries) and {2} the
		/// timeout in seconds. With pooling off, Close releases the physical connection.
		/// </summary>
		internal string SQLConnectionString = "Data Source={0};Integrated Security=SSPI;Initial Catalog={1};Connection Timeout={2};pooling=false";

		public FormReportSettings()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Fills every control from Program.settings. For each yes/no combo, index 0 stands for
		/// true and index 1 for false, and buttonOK_Click reads the combos back with the same rule.
		/// </summary>
		private void FormReportSettings_Load(object sender, EventArgs e)
		{
			Program.settings.Load();
			labelVersion.Text = string.Format("{0} - {1} - {2}", Application.CompanyName, Application.ProductName, Application.ProductVersion);
			textBoxSSRSTargetServerUrl.Text            = Program.settings.TargetServerUrl;
			textBoxSSRSTargetReportFolder.Text         = Program.settings.TargetReportFolder;
			textBoxAnalysisServer.Text                 = Program.settings.RIOlapServer;
			comboBoxAnalysisDatabase.Text              = Program.settings.RIOlapDatabase;
			textBoxSubscriptionAccount.Text            = Program.settings.Subscription_Account;
			textBoxSubscriptionPassword.Text           = Program.settings.Subscription_Password;
			textBoxPasswordConfirm.Text                = Program.settings.Subscription_Password;
			comboBoxREServer.Text                      = Program.settings.RESqlServer;
			comboBoxREDatabase.Text                    = Program.settings.RESqlDatabase;
			comboBoxRECompany.Text                     = Program.settings.RECompany;
			comboBoxSSRSServer.Text                    = Program.settings.SSRSSqlServer;
			comboBoxSSRSDatabase.Text                  = Program.settings.SSRSSqlDatabase;

			// Sets the default only in memory; it is written only if OK calls Save.
			if (Program.settings.RIDataSourceFolder.Length == 0)
				Program.settings.RIDataSourceFolder = "Data Sources";

			if (textBoxSSRSTargetServerUrl.Text.Length == 0)
				textBoxSSRSTargetServerUrl.Text = Program.settings.TargetServerUrl;

			if (textBoxAnalysisServer.Text.Length == 0)
				textBoxAnalysisServer.Text = Program.settings.RIOlapServer;

			if (textBoxSubscriptionAccount.Text.Length == 0)
				textBoxSubscriptionAccount.Text = string.Format(@"{0}\{1}", Environment.UserDomainName, Environment.UserName);

			comboBoxSaveScreen.SelectedIndex = Program.settings.SaveScreen ? 0 : 1;
			comboBoxMonitor.SelectedIndex = Program.settings.ReportMonitor ? 0 : 1;
			comboBoxReportViewer.SelectedIndex = Program.settings.ReportViewer ? 0 : 1;
			comboBoxShowParameters.SelectedIndex = Program.settings.ShowParameters ? 0 : 1;
			comboBoxDateTimePicker.SelectedIndex = Program.settings.dateTimePicker  ? 0 : 1;
			comboBoxMaximize.SelectedIndex = Program.settings.ReportMaximize ? 0 : 1;
			comboBoxTempFiles.SelectedIndex = Program.settings.LocalTempFiles ? 0 : 1;

			// Any other ribbon style leaves the combo with no selection, and buttonOK_Click then
			// keeps the stored style.
			switch (Program.settings.RibbonStyle)
			{
				case System.Windows.Forms.RibbonOrbStyle.Office_2007: comboBoxRibbonStyle.SelectedIndex = 0; break;
				case System.Windows.Forms.RibbonOrbStyle.Office_2010: comboBoxRibbonStyle.SelectedIndex = 1; break;
				case System.Windows.Forms.RibbonOrbStyle.Office_2013: comboBoxRibbonStyle.SelectedIndex = 2; break;
			}
			// Admin-only options stay hidden, as set in InitializeComponent, unless the program is
			// outside user mode. In user mode the whole database tab is disabled instead.
			if (!Program.UserModus)
			{
				labelShowParameters.Visible = true;
				comboBoxShowParameters.Visible = true;
				labelSaveScreen.Visible = true;
				comboBoxSaveScreen.Visible = true;
				dataGridViewXPRT.Enabled = true;
				labelTempFiles.Visible = true;
				comboBoxTempFiles.Visible = true;

				// The grid is editable only while an XPRT connection is open; RefreshXPRTSettings
				// sets ReadOnly again each time the tab is loaded.
				if (xprt_connection != null && xprt_connection.State == ConnectionState.Open)
					dataGridViewXPRT.ReadOnly = false;
				else
					dataGridViewXPRT.ReadOnly = true;
			}
			else
			{
				foreach (Control control in tabPageDatabase.Controls)
					control.Enabled = false;
			}
		}

		/// <summary>
		/// Reconnects to the RE database chosen in the combos and loads the company setup table
		/// into the grid. For company "A.B", the table is "A_B$RetRI Setup". Outside user mode, it
		/// first publishes the program folder as a share and stores the executable's UNC path in
		/// that table. Any exception closes the connection and disables the grid.
		/// </summary>
		private void RefreshXPRTSettings()
		{
			try
			{
				if (xprt_connection != null && xprt_connection.State == ConnectionState.Open)
					xprt_connection.Close();

				xprt_connection = new SqlConnection( string.Format( SQLConnectionString, comboBoxREServer.Text, comboBoxREDatabase.Text, SQLConnectionTimeout ));
				xprt_connection.Open();

				// Dots in the company name become underscores to form the table name.
				string table = string.Format("{0}$RetRI Setup", comboBoxRECompany.Text.Replace(".", "_"));

				if (!Program.UserModus)
				{
					// The share must exist before its UNC path is stored. For example, company
					// "Co" on machine PC1 gives \\PC1\LorvaTor Co\LorvaTor.exe.
					string path = Directory.GetCurrentDirectory();
					string name = string.Format("LorvaTor {0}", comboBoxRECompany.Text);
					CreateShare(path, name);

					string executable = Path.GetFileName(Application.ExecutablePath);
					string value = string.Format(@"\\{0}\{1}\{2}", Environment.MachineName, name, executable);

					// Doubling "]" keeps the name valid inside brackets; "X]Y" becomes [X]]Y].
					string query = string.Format(update_query_fmt, table.Replace("]", "]]"));

					SqlCommand update = new SqlCommand( query, xprt_connection);
					// The UNC path goes in as a parameter rather than into the SQL text.
					update.Parameters.AddWithValue("@executable", value);
					update.ExecuteNonQuery();
				}

				string sql = string.Format("select * from [{0}]", table.Replace("]", "]]"));
				da = new SqlDataAdapter(sql, xprt_connection);
				// The builder attaches to da and supplies the insert, update and delete commands
				// that da.Update in buttonOK_Click runs against this table.
				SqlCommandBuilder builder = new SqlCommandBuilder(da);

				// A new table replaces the previous one, so grid edits made before a re-selection
				// of the tab are discarded.
				dt = new DataTable(table);
				da.Fill(dt);
				// The timestamp column stays in dt for the builder commands and is hidden in the
				// grid so it does not show. If the table has no such column, the lookup fails and
				// the catch disables the grid.
				dataGridViewXPRT.DataSource = dt;
				dataGridViewXPRT.Columns["timestamp"].Visible = false;
				dataGridViewXPRT.Enabled = true;

				if (!Program.UserModus)
					dataGridViewXPRT.ReadOnly = false;
				else
					dataGridViewXPRT.ReadOnly = true;
			}
			catch (Exception)
			{
				if (xprt_connection != null && xprt_connection.State == ConnectionState.Open)
					xprt_connection.Close();

				dataGridViewXPRT.Enabled = false;
			}
		}

		/// <summary>
		/// Runs the one-off linked-report sync and then creates the trigger, in that order, so the
		/// update runs even if the CREATE TRIGGER step fails. Every error is swallowed after the
		/// connection is closed, so OK continues.
		/// </summary>
		private void ApplyLinkedReportTrigger()
		{
			SqlConnection ssrs_connection = null;

			try
			{
				ssrs_connection = new SqlConnection(string.Format( SQLConnectionString, comboBoxSSRSServer.Text, comboBoxSSRSDatabase.Text, SQLConnectionTimeout));
				ssrs_connection.Open();


				SqlCommand update = new SqlCommand(SQLUpdateLinkedReports, ssrs_connection);
				update.ExecuteNonQuery();

				update = new SqlCommand(SQLTrigger, ssrs_connection);
				update.ExecuteNonQuery();

				ssrs_connection.Close();
			}
			catch (Exception)
			{
				if (ssrs_connection != null && ssrs_connection.State == ConnectionState.Open)
					ssrs_connection.Close();
			}
		}

		private void buttonClose_Click(object sender, EventArgs e)
		{
			Close();
		}

		/// <summary>
		/// Starts the program and blocks the calling thread until it exits, then returns its exit
		/// code. The window is hidden by default.
		/// </summary>
		private int Run(String filename, String arguments, bool hidden = true, String workingdirectory = null)
		{
			ProcessStartInfo procStartInfo = new ProcessStartInfo(filename, arguments);

			if (hidden)
				procStartInfo.WindowStyle = ProcessWindowStyle.Hidden;

			if (workingdirectory != null)
				procStartInfo.WorkingDirectory = workingdirectory;

			Process p = System.Diagnostics.Process.Start(procStartInfo);
			p.WaitForExit();

			return p.ExitCode;
		}

		/// <summary>
		/// Runs, for example, net share "LorvaTor Co"="C:\App" /GRANT:everyone,READ. The exit code
		/// is ignored, and a failure to start net is swallowed.
		/// </summary>
		protected void CreateShare(string path, string shareName)
		{
			try
			{
				string arguments = string.Format("share \"{1}\"=\"{0}\" /GRANT:everyone,READ", path, shareName);
				Run("net", arguments);
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// A password mismatch shows a message and keeps the dialog open with nothing saved.
		/// </summary>
		private void buttonOK_Click(object sender, EventArgs e)
		{
			if (textBoxSubscriptionPassword.Text != textBoxPasswordConfirm.Text)
			{
				MessageBox.Show("Password does not match !");
			}
			else
			{
				Program.settings.TargetServerUrl = textBoxSSRSTargetServerUrl.Text;
				Program.settings.TargetReportFolder = textBoxSSRSTargetReportFolder.Text;
				Program.settings.RIOlapServer = textBoxAnalysisServer.Text;
				Program.settings.RIOlapDatabase = comboBoxAnalysisDatabase.Text;
				Program.settings.Subscription_Account = textBoxSubscriptionAccount.Text;
				Program.settings.Subscription_Password = textBoxSubscriptionPassword.Text;
				Program.settings.RESqlServer = comboBoxREServer.Text;
				Program.settings.RESqlDatabase = comboBoxREDatabase.Text;
				Program.settings.RECompany = comboBoxRECompany.Text;
				Program.settings.SSRSSqlServer = comboBoxSSRSServer.Text;
				Program.settings.SSRSSqlDatabase = comboBoxSSRSDatabase.Text;
				// Index 0 of each yes/no combo becomes true; for temp files, index 0 is the first
				// item.
				Program.settings.SaveScreen = comboBoxSaveScreen.SelectedIndex == 0;
				Program.settings.ReportMonitor = comboBoxMonitor.SelectedIndex == 0;
				Program.settings.ReportViewer = comboBoxReportViewer.SelectedIndex == 0;
				Program.settings.ShowParameters = comboBoxShowParameters.SelectedIndex == 0;
				Program.settings.dateTimePicker = comboBoxDateTimePicker.SelectedIndex == 0;
				Program.settings.ReportMaximize = comboBoxMaximize.SelectedIndex == 0;
				Program.settings.LocalTempFiles = comboBoxTempFiles.SelectedIndex == 0;

				switch (comboBoxRibbonStyle.SelectedIndex)
				{
					case 0: Program.settings.RibbonStyle = RibbonOrbStyle.Office_2007; break;
					case 1: Program.settings.RibbonStyle = RibbonOrbStyle.Office_2010; break;
					case 2: Program.settings.RibbonStyle = RibbonOrbStyle.Office_2013; break;
				}

				// Settings are saved before the database steps, so they persist even if those
				// steps fail.
				Program.settings.Save();

				if (!Program.UserModus)
				{
					// These are set only after the XPRT tab has been loaded.
					if (da != null && dt != null)
						da.Update(dt);
					ApplyLinkedReportTrigger();
					// DialogResult is set only after all earlier steps return.
					Program.ssrs.SetRoles();
				}

				DialogResult = System.Windows.Forms.DialogResult.OK;
				Close();
			}
		}

		private void textBoxAnalysisServer_Leave(object sender, EventArgs e)
		{

		}

		private void comboBoxAnalysisDatabase_DropDownClosed(object sender, EventArgs e)
		{

		}

		/// <summary>
		/// Connects Program.server to the typed server and lists its databases. Any earlier
		/// connection is dropped first.
		/// </summary>
		private void comboBoxAnalysisDatabase_DropDown(object sender, EventArgs e)
		{
			try
			{
				String strServer = textBoxAnalysisServer.Text;
				String strCatalog = "";
				String strProtection = "Pkt Privacy";
				
				if (strServer.ToUpper().Contains("HTTP"))
					strProtection = "Connect";

				String strConnectOLAP = string.Format("Provider=MSOLAP.6;Data Source={0};Integrated Security=SSPI;Protection Level={1};Initial Catalog={2}", strServer, strProtection, strCatalog);

				// Test if already connected !!
				if (Program.server.Connected)
					Program.server.Disconnect();

				Program.server.Connect(strConnectOLAP);

				// The list is cleared only after a successful connect, so a failed connect leaves
				// the previous items showing. All errors are swallowed silently.
				comboBoxAnalysisDatabase.Items.Clear();

				foreach (Database database in Program.server.Databases)
					comboBoxAnalysisDatabase.Items.Add(database.Name);
			}
			catch (Microsoft.AnalysisServices.ConnectionException)
			{
			}
			catch (Microsoft.AnalysisServices.OperationException)
			{
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Column 0 is the server name and column 1 the instance name. "SRV" with "SQL1" gives
		/// "SRV\SQL1"; "SRV" with DBNull gives "SRV".
		/// </summary>
		private void FillComboData(DataTable table, ComboBox comboBox)
		{
			comboBox.Items.Clear();
			foreach (DataRow row in table.Rows)
			{
				string serverinstance;
				if (row[1] is DBNull)
					serverinstance = string.Format("{0}", row[0]);
				else
					serverinstance = string.Format("{0}\\{1}", row[0], row[1]);
				comboBox.Items.Add(serverinstance);
			}
		}

		/// <summary>
		/// Lists the databases on the typed RE server through sp_databases on a connection with no
		/// initial catalog. Errors close the connection and are shown in a message box.
		/// </summary>
		private void comboBoxREDatabase_DropDown(object sender, EventArgs e)
		{
			SqlConnection connection = null;
			try
			{
				comboBoxREDatabase.Items.Clear();

				string strConnection = string.Format(SQLConnectionString, comboBoxREServer.Text, "", SQLConnectionTimeout);
				connection = new SqlConnection(strConnection);
				connection.Open();

				SqlCommand command = new SqlCommand("sp_databases", connection);
				command.CommandType = CommandType.StoredProcedure;

				SqlDataReader reader;
				reader = command.ExecuteReader();
				while (reader.Read())
				{
					comboBoxREDatabase.Items.Add(reader[0]);
				}
				reader.Close();
				connection.Close();
			}
			catch (Exception ex)
			{
				if (connection != null && connection.State == ConnectionState.Open)
					connection.Close();
				MessageBox.Show(ex.Message);
			}
		}

		/// <summary>
		/// Same as the RE database list, but for the typed SSRS server.
		/// </summary>
		private void comboBoxSSRSDatabase_DropDown(object sender, EventArgs e)
		{
			SqlConnection connection = null;
			try
			{
				comboBoxSSRSDatabase.Items.Clear();

				string strConnection = string.Format(SQLConnectionString, comboBoxSSRSServer.Text, "", SQLConnectionTimeout);
				connection = new SqlConnection(strConnection);
				connection.Open();

				SqlCommand command = new SqlCommand("sp_databases", connection);
				command.CommandType = CommandType.StoredProcedure;

				SqlDataReader reader;
				reader = command.ExecuteReader();
				while (reader.Read())
				{
					comboBoxSSRSDatabase.Items.Add(reader[0]);
				}
				reader.Close();
				connection.Close();
			}
			catch (Exception ex)
			{
				if (connection != null && connection.State == ConnectionState.Open)
					connection.Close();
				MessageBox.Show(ex.Message);
			}
		}

		/// <summary>
		/// Enumerating SQL Server instances on the network can be slow, so it runs only while the
		/// list is empty and shows a wait cursor. Errors are shown, and the list stays empty for
		/// the next try.
		/// </summary>
		private void comboBoxREServer_DropDown(object sender, EventArgs e)
		{
			if (comboBoxREServer.Items.Count > 0)
				return;

			Cursor.Current = Cursors.WaitCursor;
			try
			{
				System.Data.Sql.SqlDataSourceEnumerator sqlDataSourceEnumerator = System.Data.Sql.SqlDataSourceEnumerator.Instance;
				DataTable dataTable = sqlDataSourceEnumerator.GetDataSources();
				FillComboData(dataTable, comboBoxREServer);
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message);
			}
			Cursor.Current = Cursors.Default;
		}

		/// <summary>
		/// Same enumeration as for the RE server, cached in the SSRS server list.
		/// </summary>
		private void comboBoxSSRSServer_DropDown(object sender, EventArgs e)
		{
			if (comboBoxSSRSServer.Items.Count > 0)
				return;

			Cursor.Current = Cursors.WaitCursor;
			try
			{
				System.Data.Sql.SqlDataSourceEnumerator sqlDataSourceEnumerator = System.Data.Sql.SqlDataSourceEnumerator.Instance;
				DataTable dataTable = sqlDataSourceEnumerator.GetDataSources();
				FillComboData(dataTable, comboBoxSSRSServer);
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message);
			}
			Cursor.Current = Cursors.Default;
		}

		/// <summary>
		/// Queries [Company] first; if that throws, the second pass queries [anaCompany]. Only a
		/// second failure is shown to the user. A successful pass breaks out of the loop.
		/// </summary>
		private void comboBoxRECompany_DropDown(object sender, EventArgs e)
		{
			SqlConnection connection = null;
			int pass = 0;
			string sql = "select Name from [Company]";
			while (pass < 2)
			{
				pass++;
				try
				{
					comboBoxRECompany.Items.Clear();

					string strConnection = string.Format(SQLConnectionString, comboBoxREServer.Text, comboBoxREDatabase.Text, SQLConnectionTimeout);
					connection = new SqlConnection(strConnection);
					connection.Open();

					using (SqlCommand command = new SqlCommand(sql, connection))
					using (SqlDataReader reader = command.ExecuteReader())
					{
						while (reader.Read())
						{
							comboBoxRECompany.Items.Add(reader[0]);
						}
						reader.Close();
					}
					connection.Close();
					break;
				}
				catch (Exception ex)
				{
					if (connection != null && connection.State == ConnectionState.Open)
						connection.Close();

					if (pass == 1)
						sql = "select Name from [anaCompany]";
					else
						MessageBox.Show(ex.Message);
				}
			}
		}

		private void tabPageDatabase_Click(object sender, EventArgs e)
		{

		}

		/// <summary>
		/// Releases the connection that the XPRT tab left open.
		/// </summary>
		private void FormReportSettings_FormClosing(object sender, FormClosingEventArgs e)
		{
			if (xprt_connection != null && xprt_connection.State == ConnectionState.Open)
				xprt_connection.Close();		
		}

		private void tabPageXPRT_Click(object sender, EventArgs e)
		{

		}

		/// <summary>
		/// The XPRT table is reloaded each time its tab is selected, not once per dialog.
		/// </summary>
		private void tabControl_Selected(object sender, TabControlEventArgs e)
		{
			if (e.TabPage.Name == "tabPageXPRT")
				RefreshXPRTSettings();
		}

		/// <summary>
		/// Column widths are recomputed after each rebinding, because each refresh sets a new
		/// DataSource.
		/// </summary>
		private void dataGridViewXPRT_DataBindingComplete(object sender, DataGridViewBindingCompleteEventArgs e)
		{
			dataGridViewXPRT.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.DisplayedCells;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
				components.Dispose();
			base.Dispose(disposing);
		}

		/// <summary>
		/// Builds the three tab pages and wires the event handlers. The close button returns Cancel
		/// and is also the CancelButton, and the OK button is the AcceptButton. The yes/no combos
		/// list the true item first, which matches the index rule used in Load and the OK handler.
		/// </summary>
		private void InitializeComponent()
		{
			ComponentResourceManager resources = new ComponentResourceManager(typeof(FormReportSettings));
			this.buttonOK = new Button();
			this.buttonClose = new Button();
			this.tabControl = new TabControl();
			this.tabPageCommon = new TabPage();
			this.label18 = new Label();
			this.comboBoxMaximize = new ComboBox();
			this.label17 = new Label();
			this.label12 = new Label();
			this.label11 = new Label();
			this.label10 = new Label();
			this.labelShowParameters = new Label();
			this.label6 = new Label();
			this.labelSaveScreen = new Label();
			this.comboBoxReportViewer = new ComboBox();
			this.comboBoxShowParameters = new ComboBox();
			this.comboBoxShutdown = new ComboBox();
			this.comboBoxDateTimePicker = new ComboBox();
			this.comboBoxRibbonStyle = new ComboBox();
			this.comboBoxMonitor = new ComboBox();
			this.comboBoxSaveScreen = new ComboBox();
			this.tabPageDatabase = new TabPage();
			this.comboBoxSSRSServer = new ComboBox();
			this.comboBoxSSRSDatabase = new ComboBox();
			this.label5 = new Label();
			this.label7 = new Label();
			this.comboBoxREServer = new ComboBox();
			this.comboBoxRECompany = new ComboBox();
			this.label1 = new Label();
			this.comboBoxREDatabase = new ComboBox();
			this.label8 = new Label();
			this.label9 = new Label();
			this.comboBoxAnalysisDatabase = new ComboBox();
			this.textBoxPasswordConfirm = new TextBox();
			this.label2 = new Label();
			this.textBoxSSRSTargetReportFolder = new TextBox();
			this.textBoxAnalysisServer = new TextBox();
			this.textBoxSubscriptionPassword = new TextBox();
			this.textBoxSubscriptionAccount = new TextBox();
			this.textBoxSSRSTargetServerUrl = new TextBox();
			this.label3 = new Label();
			this.label4 = new Label();
			this.label13 = new Label();
			this.label14 = new Label();
			this.label15 = new Label();
			this.label16 = new Label();
			this.tabPageXPRT = new TabPage();
			this.dataGridViewXPRT = new DataGridView();
			this.labelVersion = new Label();
			this.labelTempFiles = new Label();
			this.comboBoxTempFiles = new ComboBox();
			this.tabControl.SuspendLayout();
			this.tabPageCommon.SuspendLayout();
			this.tabPageDatabase.SuspendLayout();
			this.tabPageXPRT.SuspendLayout();
			((ISupportInitialize)this.dataGridViewXPRT).BeginInit();
			this.SuspendLayout();
			// 
			// buttonOK
			// 
			this.buttonOK.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			this.buttonOK.Font = new Font("Microsoft Sans Serif", 10F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
			this.buttonOK.Location = new Point(333, 435);
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.Size = new Size(106, 31);
			this.buttonOK.TabIndex = 0;
			this.buttonOK.Text = "Toepassen";
			this.buttonOK.UseVisualStyleBackColor = true;
			this.buttonOK.Click += new EventHandler(this.buttonOK_Click);
			// 
			// buttonClose
			// 
			this.buttonClose.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			this.buttonClose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonClose.Font = new Font("Microsoft Sans Serif", 10F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
			this.buttonClose.Location = new Point(221, 435);
			this.buttonClose.Name = "buttonClose";
			this.buttonClose.Size = new Size(106, 31);
			this.buttonClose.TabIndex = 1;
			this.buttonClose.Text = "Sluiten";
			this.buttonClose.UseVisualStyleBackColor = true;
			this.buttonClose.Click += new EventHandler(this.buttonClose_Click);
			// 
			// tabControl
			// 
			this.tabControl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			this.tabControl.Appearance = TabAppearance.FlatButtons;
			this.tabControl.Controls.Add(this.tabPageCommon);
			this.tabControl.Controls.Add(this.tabPageDatabase);
			this.tabControl.Controls.Add(this.tabPageXPRT);
			this.tabControl.Font = new Font("Microsoft Sans Serif", 10F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
			this.tabControl.Location = new Point(12, 12);
			this.tabControl.Name = "tabControl";
			this.tabControl.SelectedIndex = 0;
			this.tabControl.Size = new Size(431, 414);
			this.tabControl.TabIndex = 12;
			this.tabControl.Selected += new TabControlEventHandler(this.tabControl_Selected);
			// 
			// tabPageCommon
			// 
			this.tabPageCommon.Controls.Add(this.labelTempFiles);
			this.tabPageCommon.Controls.Add(this.comboBoxTempFiles);
			this.tabPageCommon.Controls.Add(this.label18);
			this.tabPageCommon.Controls.Add(this.comboBoxMaximize);
			this.tabPageCommon.Controls.Add(this.label17);
			this.tabPageCommon.Controls.Add(this.label12);
			this.tabPageCommon.Controls.Add(this.label11);
			this.tabPageCommon.Controls.Add(this.label10);
			this.tabPageCommon.Controls.Add(this.labelShowParameters);
			this.tabPageCommon.Controls.Add(this.label6);
			this.tabPageCommon.Controls.Add(this.labelSaveScreen);
			this.tabPageCommon.Controls.Add(this.comboBoxReportViewer);
			this.tabPageCommon.Controls.Add(this.comboBoxShowParameters);
			this.tabPageCommon.Controls.Add(this.comboBoxShutdown);
			this.tabPageCommon.Controls.Add(this.comboBoxDateTimePicker);
			this.tabPageCommon.Controls.Add(this.comboBoxRibbonStyle);
			this.tabPageCommon.Controls.Add(this.comboBoxMonitor);
			this.tabPageCommon.Controls.Add(this.comboBoxSaveScreen);
			this.tabPageCommon.Location = new Point(4, 28);
			this.tabPageCommon.Name = "tabPageCommon";
			this.tabPageCommon.Padding = new Padding(3);
			this.tabPageCommon.Size = new Size(423, 382);
			this.tabPageCommon.TabIndex = 0;
			this.tabPageCommon.Text = "Algemeen";
			this.tabPageCommon.UseVisualStyleBackColor = true;
			// 
			// label18
			// 
			this.label18.AutoSize = true;
			this.label18.Location = new Point(16, 143);
			this.label18.Name = "label18";
			this.label18.Size = new Size(176, 17);
			this.label18.TabIndex = 13;
			this.label18.Text = "Rapporten Maximize tonen";
			// 
			// comboBoxMaximize
			// 
			this.comboBoxMaximize.DropDownStyle = ComboBoxStyle.DropDownList;
			this.comboBoxMaximize.FormattingEnabled = true;
			this.comboBoxMaximize.Items.AddRange(new object[] { "Ja", "Nee" });
			this.comboBoxMaximize.Location = new Point(204, 140);
			this.comboBoxMaximize.Name = "comboBoxMaximize";
			this.comboBoxMaximize.Size = new Size(121, 24);
			this.comboBoxMaximize.TabIndex = 12;
			// 
			// label17
			// 
			this.label17.AutoSize = true;
			this.label17.Location = new Point(16, 349);
			this.label17.Name = "label17";
			this.label17.Size = new Size(175, 17);
			this.label17.TabIndex = 11;
			this.label17.Text = "Alle werkplekken uitloggen";
			this.label17.Visible = false;
			// 
			// label12
			// 
			this.label12.AutoSize = true;
			this.label12.Location = new Point(16, 113);
			this.label12.Name = "label12";
			this.label12.Size = new Size(77, 17);
			this.label12.TabIndex = 11;
			this.label12.Text = "Ribbon stijl";
			// 
			// label11
			// 
			this.label11.AutoSize = true;
			this.label11.Location = new Point(16, 32);
			this.label11.Name = "label11";
			this.label11.Size = new Size(110, 17);
			this.label11.TabIndex = 10;
			this.label11.Text = "Rapport Monitor";
			// 
			// label10
			// 
			this.label10.AutoSize = true;
			this.label10.Location = new Point(16, 59);
			this.label10.Name = "label10";
			this.label10.Size = new Size(105, 17);
			this.label10.TabIndex = 9;
			this.label10.Text = "Rapport Viewer";
			// 
			// labelShowParameters
			// 
			this.labelShowParameters.AutoSize = true;
			this.labelShowParameters.Location = new Point(17, 173);
			this.labelShowParameters.Name = "labelShowParameters";
			this.labelShowParameters.Size = new Size(143, 17);
			this.labelShowParameters.TabIndex = 8;
			this.labelShowParameters.Text = "Parameters zichtbaar";
			this.labelShowParameters.Visible = false;
			// 
			// label6
			// 
			this.label6.AutoSize = true;
			this.label6.Location = new Point(16, 86);
			this.label6.Name = "label6";
			this.label6.Size = new Size(98, 17);
			this.label6.TabIndex = 7;
			this.label6.Text = "Datum browse";
			// 
			// labelSaveScreen
			// 
			this.labelSaveScreen.AutoSize = true;
			this.labelSaveScreen.Location = new Point(17, 200);
			this.labelSaveScreen.Name = "labelSaveScreen";
			this.labelSaveScreen.Size = new Size(177, 17);
			this.labelSaveScreen.TabIndex = 6;
			this.labelSaveScreen.Text = "Schermdefinitie onthouden";
			this.labelSaveScreen.Visible = false;
			// 
			// comboBoxReportViewer
			// 
			this.comboBoxReportViewer.DropDownStyle = ComboBoxStyle.DropDownList;
			this.comboBoxReportViewer.FormattingEnabled = true;
			this.comboBoxReportViewer.Items.AddRange(new object[] { "Ja", "Nee" });
			this.comboBoxReportViewer.Location = new Point(204, 56);
			this.comboBoxReportViewer.Name = "comboBoxReportViewer";
			this.comboBoxReportViewer.Size = new Size(121, 24);
			this.comboBoxReportViewer.TabIndex = 2;
			// 
			// comboBoxShowParameters
			// 
			this.comboBoxShowParameters.DropDownStyle = ComboBoxStyle.DropDownList;
			this.comboBoxShowParameters.FormattingEnabled = true;
			this.comboBoxShowParameters.Items.AddRange(new object[] { "Ja", "Nee" });
			this.comboBoxShowParameters.Location = new Point(205, 170);
			this.comboBoxShowParameters.Name = "comboBoxShowParameters";
			this.comboBoxShowParameters.Size = new Size(121, 24);
			this.comboBoxShowParameters.TabIndex = 3;
			this.comboBoxShowParameters.Visible = false;
			// 
			// comboBoxShutdown
			// 
			this.comboBoxShutdown.DropDownStyle = ComboBoxStyle.DropDownList;
			this.comboBoxShutdown.FormattingEnabled = true;
			this.comboBoxShutdown.Items.AddRange(new object[] { "Ja", "Nee" });
			this.comboBoxShutdown.Location = new Point(204, 346);
			this.comboBoxShutdown.Name = "comboBoxShutdown";
			this.comboBoxShutdown.Size = new Size(121, 24);
			this.comboBoxShutdown.TabIndex = 5;
			this.comboBoxShutdown.Visible = false;
			// 
			// comboBoxDateTimePicker
			// 
			this.comboBoxDateTimePicker.DropDownStyle = ComboBoxStyle.DropDownList;
			this.comboBoxDateTimePicker.FormattingEnabled = true;
			this.comboBoxDateTimePicker.Items.AddRange(new object[] { "Ja", "Nee" });
			this.comboBoxDateTimePicker.Location = new Point(204, 83);
			this.comboBoxDateTimePicker.Name = "comboBoxDateTimePicker";
			this.comboBoxDateTimePicker.Size = new Size(121, 24);
			this.comboBoxDateTimePicker.TabIndex = 4;
			// 
			// comboBoxRibbonStyle
			// 
			this.comboBoxRibbonStyle.DropDownStyle = ComboBoxStyle.DropDownList;
			this.comboBoxRibbonStyle.FormattingEnabled = true;
			this.comboBoxRibbonStyle.Items.AddRange(new object[] { "Office 2007", "Office 2010", "Office 2013" });
			this.comboBoxRibbonStyle.Location = new Point(204, 110);
			this.comboBoxRibbonStyle.Name = "comboBoxRibbonStyle";
			this.comboBoxRibbonStyle.Size = new Size(121, 24);
			this.comboBoxRibbonStyle.TabIndex = 5;
			// 
			// comboBoxMonitor
			// 
			this.comboBoxMonitor.DropDownStyle = ComboBoxStyle.DropDownList;
			this.comboBoxMonitor.FormattingEnabled = true;
			this.comboBoxMonitor.Items.AddRange(new object[] { "Ja", "Nee" });
			this.comboBoxMonitor.Location = new Point(204, 29);
			this.comboBoxMonitor.Name = "comboBoxMonitor";
			this.comboBoxMonitor.Size = new Size(121, 24);
			this.comboBoxMonitor.TabIndex = 1;
			// 
			// comboBoxSaveScreen
			// 
			this.comboBoxSaveScreen.DropDownStyle = ComboBoxStyle.DropDownList;
			this.comboBoxSaveScreen.FormattingEnabled = true;
			this.comboBoxSaveScreen.Items.AddRange(new object[] { "Ja", "Nee" });
			this.comboBoxSaveScreen.Location = new Point(205, 197);
			this.comboBoxSaveScreen.Name = "comboBoxSaveScreen";
			this.comboBoxSaveScreen.Size = new Size(121, 24);
			this.comboBoxSaveScreen.TabIndex = 0;
			this.comboBoxSaveScreen.Visible = false;
			// 
			// tabPageDatabase
			// 
			this.tabPageDatabase.Controls.Add(this.comboBoxSSRSServer);
			this.tabPageDatabase.Controls.Add(this.comboBoxSSRSDatabase);
			this.tabPageDatabase.Controls.Add(this.label5);
			this.tabPageDatabase.Controls.Add(this.label7);
			this.tabPageDatabase.Controls.Add(this.comboBoxREServer);
			this.tabPageDatabase.Controls.Add(this.comboBoxRECompany);
			this.tabPageDatabase.Controls.Add(this.label1);
			this.tabPageDatabase.Controls.Add(this.comboBoxREDatabase);
			this.tabPageDatabase.Controls.Add(this.label8);
			this.tabPageDatabase.Controls.Add(this.label9);
			this.tabPageDatabase.Controls.Add(this.comboBoxAnalysisDatabase);
			this.tabPageDatabase.Controls.Add(this.textBoxPasswordConfirm);
			this.tabPageDatabase.Controls.Add(this.label2);
			this.tabPageDatabase.Controls.Add(this.textBoxSSRSTargetReportFolder);
			this.tabPageDatabase.Controls.Add(this.textBoxAnalysisServer);
			this.tabPageDatabase.Controls.Add(this.textBoxSubscriptionPassword);
			this.tabPageDatabase.Controls.Add(this.textBoxSubscriptionAccount);
			this.tabPageDatabase.Controls.Add(this.textBoxSSRSTargetServerUrl);
			this.tabPageDatabase.Controls.Add(this.label3);
			this.tabPageDatabase.Controls.Add(this.label4);
			this.tabPageDatabase.Controls.Add(this.label13);
			this.tabPageDatabase.Controls.Add(this.label14);
			this.tabPageDatabase.Controls.Add(this.label15);
			this.tabPageDatabase.Controls.Add(this.label16);
			this.tabPageDatabase.Location = new Point(4, 28);
			this.tabPageDatabase.Name = "tabPageDatabase";
			this.tabPageDatabase.Padding = new Padding(3);
			this.tabPageDatabase.Size = new Size(423, 382);
			this.tabPageDatabase.TabIndex = 1;
			this.tabPageDatabase.Text = "Database";
			this.tabPageDatabase.UseVisualStyleBackColor = true;
			this.tabPageDatabase.Click += new EventHandler(this.tabPageDatabase_Click);
			// 
			// comboBoxSSRSServer
			// 
			this.comboBoxSSRSServer.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			this.comboBoxSSRSServer.FormattingEnabled = true;
			this.comboBoxSSRSServer.Location = new Point(204, 76);
			this.comboBoxSSRSServer.Name = "comboBoxSSRSServer";
			this.comboBoxSSRSServer.Size = new Size(206, 24);
			this.comboBoxSSRSServer.TabIndex = 35;
			this.comboBoxSSRSServer.DropDown += new EventHandler(this.comboBoxSSRSServer_DropDown);
			// 
			// comboBoxSSRSDatabase
			// 
			this.comboBoxSSRSDatabase.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			this.comboBoxSSRSDatabase.FormattingEnabled = true;
			this.comboBoxSSRSDatabase.Location = new Point(204, 101);
			this.comboBoxSSRSDatabase.Name = "comboBoxSSRSDatabase";
			this.comboBoxSSRSDatabase.Size = new Size(206, 24);
			this.comboBoxSSRSDatabase.TabIndex = 36;
			this.comboBoxSSRSDatabase.DropDown += new EventHandler(this.comboBoxSSRSDatabase_DropDown);
			// 
			// label5
			// 
			this.label5.AutoSize = true;
			this.label5.Location = new Point(16, 104);
			this.label5.Name = "label5";
			this.label5.Size = new Size(134, 17);
			this.label5.TabIndex = 38;
			this.label5.Text = "SSRS Sql Database";
			// 
			// label7
			// 
			this.label7.AutoSize = true;
			this.label7.Location = new Point(16, 79);
			this.label7.Name = "label7";
			this.label7.Size = new Size(115, 17);
			this.label7.TabIndex = 37;
			this.label7.Text = "SSRS Sql Server";
			// 
			// comboBoxREServer
			// 
			this.comboBoxREServer.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			this.comboBoxREServer.FormattingEnabled = true;
			this.comboBoxREServer.Location = new Point(204, 297);
			this.comboBoxREServer.Name = "comboBoxREServer";
			this.comboBoxREServer.Size = new Size(206, 24);
			this.comboBoxREServer.TabIndex = 28;
			this.comboBoxREServer.DropDown += new EventHandler(this.comboBoxREServer_DropDown);
			// 
			// comboBoxRECompany
			// 
			this.comboBoxRECompany.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			this.comboBoxRECompany.FormattingEnabled = true;
			this.comboBoxRECompany.Location = new Point(204, 347);
			this.comboBoxRECompany.Name = "comboBoxRECompany";
			this.comboBoxRECompany.Size = new Size(206, 24);
			this.comboBoxRECompany.TabIndex = 31;
			this.comboBoxRECompany.DropDown += new EventHandler(this.comboBoxRECompany_DropDown);
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new Point(16, 350);
			this.label1.Name = "label1";
			this.label1.Size = new Size(90, 17);
			this.label1.TabIndex = 34;
			this.label1.Text = "RE Company";
			// 
			// comboBoxREDatabase
			// 
			this.comboBoxREDatabase.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			this.comboBoxREDatabase.FormattingEnabled = true;
			this.comboBoxREDatabase.Location = new Point(204, 322);
			this.comboBoxREDatabase.Name = "comboBoxREDatabase";
			this.comboBoxREDatabase.Size = new Size(206, 24);
			this.comboBoxREDatabase.TabIndex = 29;
			this.comboBoxREDatabase.DropDown += new EventHandler(this.comboBoxREDatabase_DropDown);
			// 
			// label8
			// 
			this.label8.AutoSize = true;
			this.label8.Location = new Point(16, 325);
			this.label8.Name = "label8";
			this.label8.Size = new Size(116, 17);
			this.label8.TabIndex = 33;
			this.label8.Text = "RE Sql Database";
			// 
			// label9
			// 
			this.label9.AutoSize = true;
			this.label9.Location = new Point(16, 300);
			this.label9.Name = "label9";
			this.label9.Size = new Size(97, 17);
			this.label9.TabIndex = 32;
			this.label9.Text = "RE Sql Server";
			// 
			// comboBoxAnalysisDatabase
			// 
			this.comboBoxAnalysisDatabase.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			this.comboBoxAnalysisDatabase.FormattingEnabled = true;
			this.comboBoxAnalysisDatabase.Location = new Point(204, 166);
			this.comboBoxAnalysisDatabase.Name = "comboBoxAnalysisDatabase";
			this.comboBoxAnalysisDatabase.Size = new Size(206, 24);
			this.comboBoxAnalysisDatabase.TabIndex = 21;
			this.comboBoxAnalysisDatabase.DropDown += new EventHandler(this.comboBoxAnalysisDatabase_DropDown);
			this.comboBoxAnalysisDatabase.DropDownClosed += new EventHandler(this.comboBoxAnalysisDatabase_DropDownClosed);
			// 
			// textBoxPasswordConfirm
			// 
			this.textBoxPasswordConfirm.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			this.textBoxPasswordConfirm.Location = new Point(204, 256);
			this.textBoxPasswordConfirm.Name = "textBoxPasswordConfirm";
			this.textBoxPasswordConfirm.Size = new Size(206, 23);
			this.textBoxPasswordConfirm.TabIndex = 27;
			this.textBoxPasswordConfirm.UseSystemPasswordChar = true;
			// 
			// label2
			// 
			this.label2.AutoSize = true;
			this.label2.Location = new Point(16, 259);
			this.label2.Name = "label2";
			this.label2.Size = new Size(121, 17);
			this.label2.TabIndex = 30;
			this.label2.Text = "Confirm Password";
			// 
			// textBoxSSRSTargetReportFolder
			// 
			this.textBoxSSRSTargetReportFolder.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			this.textBoxSSRSTargetReportFolder.Location = new Point(204, 52);
			this.textBoxSSRSTargetReportFolder.Name = "textBoxSSRSTargetReportFolder";
			this.textBoxSSRSTargetReportFolder.Size = new Size(206, 23);
			this.textBoxSSRSTargetReportFolder.TabIndex = 17;
			// 
			// textBoxAnalysisServer
			// 
			this.textBoxAnalysisServer.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			this.textBoxAnalysisServer.Location = new Point(204, 142);
			this.textBoxAnalysisServer.Name = "textBoxAnalysisServer";
			this.textBoxAnalysisServer.Size = new Size(206, 23);
			this.textBoxAnalysisServer.TabIndex = 20;
			this.textBoxAnalysisServer.Leave += new EventHandler(this.textBoxAnalysisServer_Leave);
			// 
			// textBoxSubscriptionPassword
			// 
			this.textBoxSubscriptionPassword.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			this.textBoxSubscriptionPassword.Location = new Point(204, 232);
			this.textBoxSubscriptionPassword.Name = "textBoxSubscriptionPassword";
			this.textBoxSubscriptionPassword.Size = new Size(206, 23);
			this.textBoxSubscriptionPassword.TabIndex = 26;
			this.textBoxSubscriptionPassword.UseSystemPasswordChar = true;
			// 
			// textBoxSubscriptionAccount
			// 
			this.textBoxSubscriptionAccount.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			this.textBoxSubscriptionAccount.Location = new Point(204, 208);
			this.textBoxSubscriptionAccount.Name = "textBoxSubscriptionAccount";
			this.textBoxSubscriptionAccount.Size = new Size(206, 23);
			this.textBoxSubscriptionAccount.TabIndex = 24;
			// 
			// textBoxSSRSTargetServerUrl
			// 
			this.textBoxSSRSTargetServerUrl.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			this.textBoxSSRSTargetServerUrl.Location = new Point(204, 28);
			this.textBoxSSRSTargetServerUrl.Name = "textBoxSSRSTargetServerUrl";
			this.textBoxSSRSTargetServerUrl.Size = new Size(206, 23);
			this.textBoxSSRSTargetServerUrl.TabIndex = 15;
			// 
			// label3
			// 
			this.label3.AutoSize = true;
			this.label3.Location = new Point(16, 235);
			this.label3.Name = "label3";
			this.label3.Size = new Size(151, 17);
			this.label3.TabIndex = 25;
			this.label3.Text = "Subscription Password";
			// 
			// label4
			// 
			this.label4.AutoSize = true;
			this.label4.Location = new Point(16, 211);
			this.label4.Name = "label4";
			this.label4.Size = new Size(141, 17);
			this.label4.TabIndex = 23;
			this.label4.Text = "Subscription Account";
			// 
			// label13
			// 
			this.label13.AutoSize = true;
			this.label13.Location = new Point(16, 169);
			this.label13.Name = "label13";
			this.label13.Size = new Size(142, 17);
			this.label13.TabIndex = 22;
			this.label13.Text = "RI Analysis Database";
			// 
			// label14
			// 
			this.label14.AutoSize = true;
			this.label14.Location = new Point(16, 145);
			this.label14.Name = "label14";
			this.label14.Size = new Size(123, 17);
			this.label14.TabIndex = 19;
			this.label14.Text = "RI Analysis Server";
			// 
			// label15
			// 
			this.label15.AutoSize = true;
			this.label15.Location = new Point(16, 55);
			this.label15.Name = "label15";
			this.label15.Size = new Size(182, 17);
			this.label15.TabIndex = 18;
			this.label15.Text = "SSRS Target Report Folder";
			// 
			// label16
			// 
			this.label16.AutoSize = true;
			this.label16.Location = new Point(16, 31);
			this.label16.Name = "label16";
			this.label16.Size = new Size(159, 17);
			this.label16.TabIndex = 16;
			this.label16.Text = "SSRS Target Server Url";
			// 
			// tabPageXPRT
			// 
			this.tabPageXPRT.Controls.Add(this.dataGridViewXPRT);
			this.tabPageXPRT.Location = new Point(4, 28);
			this.tabPageXPRT.Name = "tabPageXPRT";
			this.tabPageXPRT.Padding = new Padding(3);
			this.tabPageXPRT.Size = new Size(423, 382);
			this.tabPageXPRT.TabIndex = 2;
			this.tabPageXPRT.Text = "XPRT";
			this.tabPageXPRT.UseVisualStyleBackColor = true;
			this.tabPageXPRT.Click += new EventHandler(this.tabPageXPRT_Click);
			// 
			// dataGridViewXPRT
			// 
			this.dataGridViewXPRT.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			this.dataGridViewXPRT.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			this.dataGridViewXPRT.Location = new Point(6, 6);
			this.dataGridViewXPRT.Name = "dataGridViewXPRT";
			this.dataGridViewXPRT.RowHeadersWidthSizeMode = DataGridViewRowHeadersWidthSizeMode.AutoSizeToAllHeaders;
			this.dataGridViewXPRT.Size = new Size(411, 370);
			this.dataGridViewXPRT.TabIndex = 0;
			this.dataGridViewXPRT.DataBindingComplete += new DataGridViewBindingCompleteEventHandler(this.dataGridViewXPRT_DataBindingComplete);
			// 
			// labelVersion
			// 
			this.labelVersion.AutoSize = true;
			this.labelVersion.Enabled = false;
			this.labelVersion.Font = new Font("Calibri", 8F, FontStyle.Italic, GraphicsUnit.Point, ((byte)(0)));
			this.labelVersion.Location = new Point(9, 456);
			this.labelVersion.Name = "labelVersion";
			this.labelVersion.Size = new Size(38, 13);
			this.labelVersion.TabIndex = 13;
			this.labelVersion.Text = "Versie: ";
			// 
			// labelTempFiles
			// 
			this.labelTempFiles.AutoSize = true;
			this.labelTempFiles.Location = new Point(17, 230);
			this.labelTempFiles.Name = "labelTempFiles";
			this.labelTempFiles.Size = new Size(135, 17);
			this.labelTempFiles.TabIndex = 15;
			this.labelTempFiles.Text = "Tijdelijke Bestanden";
			this.labelTempFiles.Visible = false;
			// 
			// comboBoxTempFiles
			// 
			this.comboBoxTempFiles.DropDownStyle = ComboBoxStyle.DropDownList;
			this.comboBoxTempFiles.FormattingEnabled = true;
			this.comboBoxTempFiles.Items.AddRange(new object[] { "Lokaal", "Server" });
			this.comboBoxTempFiles.Location = new Point(205, 227);
			this.comboBoxTempFiles.Name = "comboBoxTempFiles";
			this.comboBoxTempFiles.Size = new Size(121, 24);
			this.comboBoxTempFiles.TabIndex = 14;
			this.comboBoxTempFiles.Visible = false;
			// 
			// FormReportSettings
			// 
			this.AcceptButton = this.buttonOK;
			this.AutoScaleDimensions = new SizeF(6F, 13F);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.BackColor = SystemColors.Control;
			this.CancelButton = this.buttonClose;
			this.ClientSize = new Size(457, 478);
			this.Controls.Add(this.labelVersion);
			this.Controls.Add(this.tabControl);
			this.Controls.Add(this.buttonClose);
			this.Controls.Add(this.buttonOK);
			this.Icon = ((Icon)(resources.GetObject("$this.Icon")));
			this.Name = "FormReportSettings";
			this.StartPosition = FormStartPosition.CenterScreen;
			this.Text = "Rapporten Instellingen";
			this.FormClosing += new FormClosingEventHandler(this.FormReportSettings_FormClosing);
			this.Load += new EventHandler(this.FormReportSettings_Load);
			this.tabControl.ResumeLayout(false);
			this.tabPageCommon.ResumeLayout(false);
			this.tabPageCommon.PerformLayout();
			this.tabPageDatabase.ResumeLayout(false);
			this.tabPageDatabase.PerformLayout();
			this.tabPageXPRT.ResumeLayout(false);
			((ISupportInitialize)this.dataGridViewXPRT).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
