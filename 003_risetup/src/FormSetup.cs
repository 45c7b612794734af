/*
 * Declares the state of a Windows Forms setup window as a partial class, so every method of the
 * class works on these same fields. Most settings are strings and flags that start as null or
 * false until assigned. A few get starting values here: a time format, a backup folder path,
 * aantal_index_threads at 10 and two counters at zero. An Analysis Services Server and Trace, an
 * OleDb connection and a SqlConnection are held as fields, so one form instance keeps them across
 * calls. The shell function SHGetFolderPath is imported, and its folder id and buffer size are
 * declared as constants.
 */
using System;
using System.Data.OleDb;
using System.Data.SqlClient;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;

namespace risetup
{  
    public partial class FormSetup : System.Windows.Forms.Form
    {
    	private const string  TRACEID = "risetup";
      /// <summary>
      /// Composite format string with one placeholder, giving an XMLA Cancel element in the
      /// Analysis Services engine namespace. String.Format inserts the {0} argument verbatim, so
      /// that argument must already be valid XML content.
      /// </summary>
      private const string  CANCEL_TEMPLATE = "<Cancel xmlns=\"http://schemas.microsoft.com/analysisservices/2003/engine\">{0}</Cancel>";
   	  /// <summary>
   	  /// The Windows path length limit, used to size the character buffer that SHGetFolderPath
   	  /// writes into; the StringBuilder passed to it needs at least this capacity.
   	  /// </summary>
   	  private const Int32   MAX_PATH = 260;
  	  /// <summary>
  	  /// CSIDL id of the all-users desktop folder, for the nFolder argument of SHGetFolderPath.
  	  /// </summary>
  	  private const Int32   CSIDL_COMMON_DESKTOPDIRECTORY = 25;
     	private string        instanceName;
    	private string        sqlVersion;
      private bool IsSql2012; 
      private string        MSOLAP;
      private string        SQLNCLI;
    	private string        machineName;
    	private Int32         editionNumber;
    	private string        SQLOlapServiceName;
      private string        SQLMSServiceName;
      private string        SQLAgentServiceName;
      private string        SQLAgentAccountName;
      private string        systemName;
      private string        default_data_location;
      private string        default_log_location;
      private string        default_backup_location;
      private DateTime      startTime;        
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
		  /// Analysis Services connection and trace objects; both stay null until a method of this
		  /// class creates them.
		  /// </summary>
		  private Microsoft.AnalysisServices.Server server;
		  private Microsoft.AnalysisServices.Trace trc;
      private Timer timer_indexes;
      private TimerType timertype;
      private int s_retry;
      /// <summary>
      /// Public and starting false, so other code can read or set it.
      /// </summary>
      public bool errors;
      private ushort  m_architecture;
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
      private bool m_sqlserver_restarted;
      private bool m_init_subscription;
      private bool m_init_repl;
      private string m_template;
      private RITypeServer m_type_server;
      private string m_foto_netwerk_lokatie;
      private bool m_foto_copycmd;
      private string m_iis_foto_lokatie;
      private bool m_iisloc;
      private bool m_foto_sp_post_processing;
      /// <summary>
      /// CharSet.Auto selects the wide-character entry point on Unicode Windows. The function
      /// returns an HRESULT, where 0 means success, and writes the folder path into lpszPath, e.g.
      /// after new StringBuilder(MAX_PATH).
      /// </summary>
      [DllImport("shfolder.dll", CharSet = CharSet.Auto)]
      static extern Int32 SHGetFolderPath(
        IntPtr hwndOwner,
        Int32 nFolder,
        IntPtr hToken,
        Int32 dwFlags,
        StringBuilder lpszPath);

      /// <summary>
      /// Unlike formProcess on the next line, this field has no initializer and stays null until
      /// assigned; formProcess is created together with each FormSetup.
      /// </summary>
      private FormReplicationSetup formReplication; 
      private FormProcess    formProcess   = new FormProcess();
      public string          xmla_session;
      /// <summary>
      /// As a DateTime format this gives a 12-hour clock without a leading zero or AM/PM marker:
      /// 13:05:09 prints as "1:05:09".
      /// </summary>
      private string fmt_time = "h:mm:ss";
      /// <summary>
      /// Verbatim string, so the backslash is a literal path separator. This starting value is
      /// separate from m_backup_location and default_backup_location.
      /// </summary>
      private string backup_location = @"C:\Backup";
      private bool stop_build_indexes = false;
      private OleDbConnection oledbconn;
      /// <summary>
      /// Starts at 10, while aantal_threads and aantal_aangemaakt start at zero.
      /// </summary>
      private int aantal_index_threads = 10;
      private int aantal_threads = 0;
      private int aantal_aangemaakt = 0;
      private bool stop_indexes_error = false;
      private SqlConnection global_distr_conn;
      private string wwwfoto;

      /// <summary>
      /// Holds a reference of this class's own type; it is null until assigned.
      /// </summary>
      private FormSetup form;

      private System.ComponentModel.IContainer components;
      private TreeView tvSetup;
      private Button buttonExit;
      private Label labelStatic2;
      private Label labelStatic4;
      private Button buttonInstall;
      private ComboBox comboBoxDbRI;
      private Label labelStatic8;
      private Label labelServerREStatic;
      private ComboBox comboBoxServerRI;
      private TextBox textBoxAgentAccount;
      private TextBox textBoxAgentPassword;
      private Label labelAgentAccountStatic;
      private Label labelAgentPasswordStatic;
      private Button buttonGetAgent;
      private TextBox textBoxDataLocation;
      private TextBox textBoxLogLocation;
      private TextBox textBoxReplicationLocation;
      private Label labelDataLocation;
      private Label labelLogLocation;
      private Label labelReplicationLocationStatic;
      private Button buttonGetCurrentLocations;
      private RichTextBox richTextBoxOutput;
      private Label label10;
      private Label label11;
      private Label labelStatic9;
      private MRG.Controls.UI.LoadingCircle loadingCircle;
      private System.ComponentModel.BackgroundWorker backgroundWorker;
      private CheckBox checkBoxAgentDisabled;
      private Button buttonEditOutput;
      private Timer timer;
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
      /// <summary>
      /// Internal instead of private, so other types in the same assembly can read and fill these
      /// three combo boxes.
      /// </summary>
      internal ComboBox comboBoxServerRE;
      internal ComboBox comboBoxDbRE;
      internal ComboBox comboBoxCompany;
      private Button buttonInstallatie;
    }
}
