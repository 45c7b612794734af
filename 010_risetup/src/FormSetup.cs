/*
 * Declares part of the main setup window: its WinForms controls, the state it keeps about a SQL
 * Server and Analysis Services installation, and its disposal of designer-owned components. A
 * native folder lookup and an XMLA cancel template are declared for use by the form's other
 * members. Many string fields hold server, database, path and account choices, and a set of
 * delegate fields holds callbacks of several delegate types. The BackgroundWorker, the two Windows
 * Forms timers and the LoadingCircle sit beside these as the form's controls for background work
 * and progress display.
 */
using System;
using System.Data.SqlTypes;
using System.Diagnostics;
using System.Diagnostics.Eventing.Reader;
using System.Net.Mail;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using System.Threading;
using System.Net.NetworkInformation;
using MRG.Controls.UI;
using Microsoft.AnalysisServices;
using Microsoft.Web.Administration;
using telrira;
using telrira.dal;
using telrira.repl;
using telrira.cdc;
using System.Management;
using Microsoft.SqlServer.Management.Smo;
using cyvivia.olap;

namespace risetup
{
	public partial class FormSetup : System.Windows.Forms.Form
	{

		/// <summary>
		/// Win32 shell call that writes a special folder's path into lpszPath and returns an
		/// HRESULT, where zero means success. The StringBuilder must be given a capacity of at
		/// least MAX_PATH characters before the call, because the function fills the caller's
		/// buffer and does not grow it.
		/// </summary>
		[DllImport("shfolder.dll", CharSet = CharSet.Auto)]
		static extern int SHGetFolderPath(IntPtr hwndOwner, int nFolder, IntPtr hToken, int dwFlags, StringBuilder lpszPath);

		const string TRACEID = "risetup";
		/// <summary>
		/// XMLA Cancel command in the Analysis Services engine namespace, used as a composite
		/// format string with a single {0} slot for the body. The doubled quotes are
		/// verbatim-string escapes, so the formatted result contains ordinary double quotes around
		/// the namespace.
		/// </summary>
		const string CANCEL_TEMPLATE = @"<Cancel xmlns=""http://schemas.microsoft.com/analysisservices/2003/engine"">{0}</Cancel>";

		private System.ComponentModel.IContainer components;

		private System.Windows.Forms.TreeView tvSetup;
		private System.Windows.Forms.Button buttonExit;

		private System.Windows.Forms.Label labelStatic2;
		private System.Windows.Forms.Label labelStatic4;
		private System.Windows.Forms.Button buttonInstall;

		private System.Windows.Forms.ComboBox comboBoxDbRI;
		private System.Windows.Forms.Label labelStatic8;
		private System.Windows.Forms.Label labelServerREStatic;
		private System.Windows.Forms.ComboBox comboBoxServerRI;
		private System.Windows.Forms.TextBox textBoxAgentAccount;
		private System.Windows.Forms.TextBox textBoxAgentPassword;
		private System.Windows.Forms.Label labelAgentAccountStatic;
		private System.Windows.Forms.Label labelAgentPasswordStatic;
		private System.Windows.Forms.Button buttonGetAgent;
		private System.Windows.Forms.TextBox textBoxDataLocation;
		private System.Windows.Forms.TextBox textBoxLogLocation;
		private System.Windows.Forms.TextBox textBoxReplicationLocation;
		private System.Windows.Forms.Label labelDataLocation;
		private System.Windows.Forms.Label labelLogLocation;
		private System.Windows.Forms.Label labelReplicationLocationStatic;
		private System.Windows.Forms.Button buttonGetCurrentLocations;
		private RichTextBox richTextBoxOutput;
		private System.Windows.Forms.Label label10;
        private System.Windows.Forms.Label label11;
		private Label labelStatic9;
		private LoadingCircle loadingCircle;
		private global::System.ComponentModel.BackgroundWorker backgroundWorker;
		private CheckBox checkBoxAgentDisabled;
		private Button buttonEditOutput;
		private global::System.Windows.Forms.Timer timer;
        private Label labelElapsedTime;
        private Button buttonRetry;
        private Button buttonEdit;
        private Label labelBackLocation;
        private TextBox textBoxBackupLocation;
		private ComboBox comboBoxDedicated;
		private Label labelStatic1;
		private Label labelStatic3;
        private ComboBox comboBoxAnalysisRI;
		private TextBox textBoxMemory;
		private Label labelMemory;
		private Label labelMemoryStatic;
		private Button buttonMemory;
		private CheckBox checkBoxMemory;
		private ComboBox comboBoxTemplate;
		private Button buttonReplSetup;
		private Label labelReplSetup;
		internal ComboBox comboBoxServerRE;
		internal ComboBox comboBoxDbRE;
		internal ComboBox comboBoxCompany;
		private Button buttonInstallatie;
		private string instanceName;
		private string sqlVersion;
		private bool IsSql2012;
		private string MSOLAP;
		private string SQLNCLI;
		private string machineName;
		private int editionNumber;
		private string SQLOlapServiceName;
		private string SQLMSServiceName;
		private string SQLAgentServiceName;
		private string SQLAgentAccountName;
		private string systemName;
		private string default_data_location;
		private string default_log_location;
		private string default_backup_location;
		private DateTime startTime;
		private StartInstall StartInstallDelegate;
		private EndInstall EndInstallDelegate;
		private InstallException InstallExceptionDelegate;
		private GetSelectedTreeNode GetSelectedTreeNodeDelegate;
		private SetSelectedTreeNode SetSelectedTreeNodeDelegate;
		private SetOutput SetOutputDelegate;
		private StartSyncRE StartSyncREDelegate;
		private StartSyncRI StartSyncRIDelegate;
		private EndSync EndSyncDelegate;
		private BeginOutput BeginOutputDelegate;
		private EndOutput EndOutputDelegate;
		private SqlErrorEdit SqlErrorDelegate;
		private StartIndexThread StartIndexThreadDelegate;
		private EndIndexThread EndIndexThreadDelegate;
		private StartBuildIndex StartBuildIndexDelegate;
		private EndBuildIndex EndBuildIndexDelegate;
		private StartTrace StartTraceDelegate;
		private EndTrace EndTraceDelegate;
		private SetNode SetNodeDelegate;
		/// <summary>
		/// Both Analysis Services objects start as null, so any code reading them must handle the
		/// case where no server or trace has been assigned yet.
		/// </summary>
		private Microsoft.AnalysisServices.Server server = null;
		private Microsoft.AnalysisServices.Trace ActiveTrace = null;
		private System.Windows.Forms.Timer timer_indexes;
		private TimerType timertype;
		private int s_retry = -1;
		public Boolean errors;
        private UInt16 m_architecture;
		private string RunQuerySilentExceptionMessage;
        private string m_server_ri;
		private string m_olap_ri;
        private string m_db_ri;
        private string m_data_location;
        private string m_log_location;
        private string m_replication_location;
        private string m_backup_location;
        private string m_replication_share;
        private string m_agent_account;
		private string m_agent_password;
		private bool m_agent_disabled;
		private bool m_memory_disabled;
		private string m_server_re;
        private string m_db_re;
		private string m_company;
        private string m_publication;
		/// <summary>
		/// Initial flags: the restart flag and m_init_repl start false, and m_init_subscription
		/// starts true, so the subscription flag is on unless other code clears it.
		/// </summary>
		private bool m_sqlserver_restarted = false;
        private bool m_init_subscription = true;
        private bool m_init_repl = false;
		private string m_template;
		private RITypeServer m_type_server;
		private string m_foto_netwerk_lokatie;
		private bool m_foto_copycmd;
		private string m_iis_foto_lokatie;
		private bool m_iisloc;
		private bool m_foto_sp_post_processing;
        FormReplicationSetup formReplication;
		FormProcess formProcess;
		public string xmla_session;
        /// <summary>
        /// Field initializers run once when the form is constructed, so this timestamp is taken at
        /// that moment, is shared by every later use within the same form instance, and does not
        /// advance as setup proceeds.
        /// </summary>
        private string fmt_time = MyDateTime.FormatTimeStampForFileName(DateTime.Now);
        string backup_location;
        bool stop_build_indexes;
		System.Data.OleDb.OleDbConnection oledbconn;
		int aantal_index_threads;
		int aantal_threads;
		int aantal_aangemaakt;
		bool stop_indexes_error;
        System.Data.SqlClient.SqlConnection global_distr_conn;
		/// <summary>
		/// Classic Windows path length limit in characters, including the terminating null. It is
		/// the buffer size SHGetFolderPath expects for lpszPath.
		/// </summary>
		const int MAX_PATH = 260;
		/// <summary>
		/// CSIDL value for the desktop folder shared by all users, meant as the nFolder argument to
		/// SHGetFolderPath.
		/// </summary>
		const int CSIDL_COMMON_DESKTOPDIRECTORY = 0x0019;
        private string wwwfoto;
        FormSetup form;
        
        /// <summary>
        /// Standard dispose pattern: managed components are released only when disposing is true,
        /// meaning a real Dispose call rather than finalization. components is null when the
        /// designer registered no components, and the null check skips the call in that case.
        /// base.Dispose runs on both paths, so the form's window handle and child controls are
        /// still released.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
			// Both conditions are needed, because on the finalizer path other managed objects may
			// already have been finalized and must not be touched.
			if( disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
        }
	}
}
