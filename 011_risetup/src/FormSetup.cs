/*
 * Declares the fields of a Windows Forms setup form: a Win32 folder-path import with its
 * buffer-size and folder constants, strings and flags that hold SQL Server instance and
 * configuration details, delegate-typed fields, an Analysis Services server and trace, database
 * connections, and the form's controls. Only state is declared here, so nothing is yet connected
 * or running. Every field starts at its language default except the Analysis Services server,
 * which is created with each form instance, and the form reference, which is explicitly null.
 */
using System;
using System.Data.SqlClient;
using System.ComponentModel;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Text;
using Microsoft.Win32;
using Microsoft.AnalysisServices;
using Microsoft.SqlServer.Management.Smo;
using System.Security.Principal;
using System.Management;
using Microsoft.Web.Administration;
using Microsoft.SqlServer.Management.Dts;
using System.Data.OleDb;
using System.Security.Cryptography.X509Certificates;

namespace risetup
{
    public partial class FormSetup : System.Windows.Forms.Form
    {
        #region Variabelen
        private const string TRACEID = "risetup";

        /// <summary>
        /// Win32 import that fills lpszPath with the path of the folder selected by nFolder (a
        /// CSIDL value) and returns an HRESULT, zero on success. The StringBuilder must have room
        /// for at least MAX_PATH characters. CharSet.Auto binds to the Unicode entry point on
        /// NT-based Windows.
        /// </summary>
        [DllImport("shfolder.dll", CharSet = CharSet.Auto)]
        private static extern int SHGetFolderPath(IntPtr hwndOwner, int nFolder, IntPtr hToken,int dwFlags, StringBuilder lpszPath);

        private string instanceName;
        private string sqlVersion;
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

        /// <summary>
        /// Delegate-typed fields are null until assigned, and invoking one while it is still null
        /// throws a NullReferenceException.
        /// </summary>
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
        /// Created with the form, but an AMO Server is not connected until Connect is called on it.
        /// </summary>
        private Microsoft.AnalysisServices.Server server = new Microsoft.AnalysisServices.Server();
        /// <summary>
        /// Null until a trace is assigned.
        /// </summary>
        private Microsoft.AnalysisServices.Trace trc;
        private System.Windows.Forms.Timer timer_indexes;
        private TimerType timertype;
        private int s_retry;
        /// <summary>
        /// Public, so code outside this class can read or change it.
        /// </summary>
        public bool errors;
        private ushort m_architecture;
        /// <summary>
        /// Windows path length limit, used as the minimum StringBuilder capacity for
        /// SHGetFolderPath.
        /// </summary>
        private const int MAX_PATH = 260;
        /// <summary>
        /// CSIDL value for the all-users desktop folder, passed as nFolder to SHGetFolderPath.
        /// </summary>
        private const int CSIDL_COMMON_DESKTOPDIRECTORY = 25;
        private string RunQuerySilentExceptionMessage;
        /// <summary>
        /// XMLA Cancel command; string.Format puts the inner elements in place of {0}. Any literal
        /// brace added to this template must be doubled, or Format throws a FormatException. The
        /// xmlns must stay as written, or the server will not recognise the command.
        /// </summary>
        private const string CANCEL_TEMPLATE = "<Cancel xmlns=\"http://schemas.microsoft.com/analysisservices/2003/engine\">{0}</Cancel>";

        //Settings REPORTING INSTANCE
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
        /// These flags all start false until set.
        /// </summary>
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

        //Settings REPORTING ENVIRONMENT
        public string xmla_session;

        private string fmt_time;
        private string backup_location;
        private bool stop_build_indexes;
        /// <summary>
        /// Null until a connection is created; an OleDbConnection holds a native connection until
        /// it is closed or disposed.
        /// </summary>
        private OleDbConnection oledbconn;
        private int aantal_index_threads;
        private int aantal_threads;
        private int aantal_aangemaakt;
        private bool stop_indexes_error;
        /// <summary>
        /// Null until assigned; as a SqlConnection it stays open until it is closed or disposed.
        /// </summary>
        private SqlConnection global_distr_conn;
        private string wwwfoto;
        private FormReplicationSetup formReplication;
        private FormProcess formProcess;

        /// <summary>
        /// Same type as this class; explicitly null, so any use must check it or assign it first.
        /// </summary>
        private FormSetup form = null;
       
        #endregion

        /// <summary>
        /// Container for designer-created components; the form is expected to dispose it along with
        /// itself.
        /// </summary>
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
        private System.Windows.Forms.RichTextBox richTextBoxOutput;
        private System.Windows.Forms.Label label10;
        private System.Windows.Forms.Label label11;
        private System.Windows.Forms.Label labelStatic9;
        /// <summary>
        /// Third-party control, not part of Windows Forms.
        /// </summary>
        private MRG.Controls.UI.LoadingCircle loadingCircle;
        /// <summary>
        /// A BackgroundWorker runs DoWork on a thread-pool thread, so controls must not be touched
        /// there directly. ProgressChanged and RunWorkerCompleted are raised on the thread that
        /// started it.
        /// </summary>
        private System.ComponentModel.BackgroundWorker backgroundWorker;
        private System.Windows.Forms.CheckBox checkBoxAgentDisabled;
        private System.Windows.Forms.Button buttonEditOutput;
        /// <summary>
        /// A Windows Forms Timer raises Tick on the UI thread, so its handler can update labels
        /// directly.
        /// </summary>
        private System.Windows.Forms.Timer timer;
        private System.Windows.Forms.Label labelElapsedTime;
        private System.Windows.Forms.Button buttonRetry;
        private System.Windows.Forms.Button buttonEdit;
        private System.Windows.Forms.Label labelBackLocation;
        private System.Windows.Forms.TextBox textBoxBackupLocation;
        private System.Windows.Forms.ComboBox comboBoxDedicated;
        private System.Windows.Forms.Label labelStatic1;
        private System.Windows.Forms.Label labelStatic3;
        private System.Windows.Forms.ComboBox comboBoxAnalysisRI;
        private System.Windows.Forms.TextBox textBoxMemory;
        private System.Windows.Forms.Label labelMemory;
        private System.Windows.Forms.Label labelMemoryStatic;
        private System.Windows.Forms.Button buttonMemory;
        private System.Windows.Forms.CheckBox checkBoxMemory;
        private System.Windows.Forms.ComboBox comboBoxTemplate;
        private System.Windows.Forms.Button buttonReplSetup;
        private System.Windows.Forms.Label labelReplSetup;
        /// <summary>
        /// These three combo boxes are internal rather than private, so other types in the same
        /// assembly can reach them.
        /// </summary>
        internal System.Windows.Forms.ComboBox comboBoxServerRE;
        internal System.Windows.Forms.ComboBox comboBoxDbRE;
        internal System.Windows.Forms.ComboBox comboBoxCompany;
        private System.Windows.Forms.Button buttonInstallatie;
        
    }
}
