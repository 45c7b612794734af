/*
 * Declares the shared state that the FormSetup setup steps read and write. This covers provider
 * names, UI delegates, server and database parameters, SQL text templates, wait handles and the
 * replication collections.
 */
using System.Windows.Forms;
using System.Collections.Specialized;
using System.Data.SqlClient;
using System.Threading;
using MRG.Controls.UI;
using Microsoft.Win32;
using System.ComponentModel;
using System.Management;
using Microsoft.AnalysisServices;
using System.Xml.XPath;
using Microsoft.SqlServer.Management.Common;
using Microsoft.SqlServer.Management.Smo;
using Microsoft.SqlServer.Management.Sdk;
using Microsoft.SqlServer.Dts.Runtime.Wrapper;

namespace risetup
{
    public partial class FormSetup : Form
    {
        #region Definitions

        /// <summary>
        /// Provider name placed in the Analysis Services connection string.
        /// </summary>
        private string MSOLAP;
        /// <summary>
        /// Provider name used for the OLE DB connection for index building.
        /// </summary>
        private string SQLNCLI;

        #region delegates
        private delegate void SetOutput(string result);

        /// <summary>
        /// Invoked on the form with one message line to report progress.
        /// </summary>
        private FormSetup.SetOutput SetOutputDelegate;

        private delegate void SqlErrorEdit(string file, string msg);

        // Edit a SQL-script once it failed
        private FormSetup.SqlErrorEdit SqlErrorDelegate;

        #endregion delegates

        private string machineName;
        private Microsoft.AnalysisServices.Server server;

         #region Parameters

        /// <summary>
        /// 0 selects the "Program Files" DTExec path, any other value "Program Files (x86)".
        /// </summary>
        private ushort m_architecture;
        private string m_server_ri;
        private string m_olap_ri;
        private string m_db_ri;
        private string m_server_re;
        private string m_db_re;
        private string m_company;
        private string m_template;
        private RITypeServer m_type_server;
        #endregion

        /// <summary>
        /// Reset at the start of each rebuild pass; once set, the index build is skipped or the
        /// loop ends.
        /// </summary>
        private bool stop_build_indexes = false;
        private System.Data.OleDb.OleDbConnection oledbconn;
        private bool stop_indexes_error = false;

        private FormSetup form;
        private BackgroundWorker backgroundWorker;

        /// <summary>
        /// SQL Server folder version, e.g. "110" or "120", used for DTExec and to choose the
        /// snapshot tool.
        /// </summary>
        private string SqlPathVersion;
        internal int SQLConnectionTimeout;
        private string SQLGetVersion;
        private string SQLGetPublications;
        private string SQLGetArticles;
        private string SQLDropArticles;
        private string SQLDropUnusedTables;
        private string SQLDropTriggers;
        private string SQLDropViewsAndProcedures;
        private string SQLDropViews;
        internal string SQLConnectionString;

        private string my_publication;
        private string queryDropAnaTables;
        /// <summary>
        /// Holds the event that SetupSpRI waits on after a failed script.
        /// </summary>
        private WaitHandle[] waitHandles;
        private WaitHandle[] waitIndexHandles;

        private StringCollection publications_collection;
        private StringCollection articles_collection;

        public bool m_replication_articles_init = false;
        #endregion
    }
}
