/*
 * Main window that reads an XML report catalogue into two trees and deploys, fetches and opens
 * reports against a report server, using an Analysis Services cube in admin mode. Refresh parses
 * the catalogue: SelectFolder builds the admin tree and fills lorvator with one RIReport per
 * Report element, then SelectMenu builds the user menu tree, whose nodes point at those same
 * objects. Deploy and get runs start on BackgroundWorkers, which call back to the UI thread
 * through Invoke with the delegates declared here. OnFirstReport and OnNextReport walk the admin
 * tree with NextNode, using currentNode and prevnode as a shared cursor. The Cancel flag is set by
 * the exit and close buttons or by an error prompt; workers read it between reports, and
 * OnSetBuildState hands it back to the build and deploy code. A checkbox and F12 switch between
 * the menu view and the admin view.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.AnalysisServices;
using System.IO;
using Microsoft.AnalysisServices.AdomdClient;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Xml;

namespace LorvaTor
{
    public class FormReports : Form
    {
        //const
        public const uint URLZONE_LOCAL_MACHINE = 0;
        /// <summary>
        /// Zone ids count up from URLZONE_LOCAL_MACHINE: intranet 1, trusted 2, internet 3,
        /// untrusted 4. Each value doubles as an index into _strZone, so _strZone[URLZONE_INTRANET]
        /// yields "Intranet".
        /// </summary>
        public const uint URLZONE_INTRANET = URLZONE_LOCAL_MACHINE + 1;
        public const uint URLZONE_TRUSTED = URLZONE_INTRANET + 1;
        public const uint URLZONE_INTERNET = URLZONE_TRUSTED + 1;
        public const uint URLZONE_UNTRUSTED = URLZONE_INTERNET + 1;

        public const uint URLZONE_ESC_FLAG = 0x00000100;

        /// <summary>
        /// Mode flags passed as the third argument of SetZoneMapping. setZoneMapping only ever
        /// passes SZM_CREATE, which adds a pattern to a zone.
        /// </summary>
        public const uint SZM_CREATE = 0;
        public const uint SZM_DELETE = 1;

        /// <summary>
        /// Prefix that SelectNode puts in front of a node's text. OnSetBuildState, SelectNode and
        /// OnEndReport strip everything up to and including "--&gt; ", so every status prefix must
        /// keep ending in that marker.
        /// </summary>
        private const string fmt_building = "Building --> ";

        /// <summary>
        /// Class id and interface id of the COM security manager. The constructor creates the
        /// object from the class id, and setZoneMapping calls it through _ism.
        /// </summary>
        public static Guid CLSID_InternetSecurityManager = new Guid("7b8a2d94-0ac9-11d1-896c-00c04fb6bfc4");
        public static Guid IID_IInternetSecurityManager = new Guid("79eac9ee-baf9-11ce-8c82-00aa004ba90b");

        /// <summary>
        /// Stays null when the process is not on Win32NT. Any SetZoneMapping call then throws
        /// inside setZoneMapping's try block and ends up in its message box.
        /// </summary>
        public IInternetSecurityManager _ism = null;
        public object _securityManager = null;

        /// <summary>
        /// Refresh replaces this with the cube database named in the settings, but only when
        /// Program.UserModus is false; in user mode it keeps this empty instance.
        /// </summary>
        private Database db = new Database();

        System.ComponentModel.IContainer components;
        private TreeView treeViewSSRS;
        private TreeView treeViewReports;
        private BackgroundWorker backgroundWorker;
        internal Button buttonExit;
        internal Button buttonDeploy;
        internal Button buttonEdit;
        private Button buttonSettings;
        private MRG.Controls.UI.LoadingCircle loadingCircle;
        private BackgroundWorker backgroundWorkerSelect;
        private BackgroundWorker backgroundWorkerSubscriptions;
        private BackgroundWorker backgroundWorkerWithoutSubscriptions;
        private BackgroundWorker backgroundWorkerOpenReport;
        internal Button buttonGetAll;
        private BackgroundWorker backgroundWorkerGetAll;
        private BackgroundWorker backgroundWorkerGet;
        internal Button buttonReplace;
        private CheckBox checkBoxModus;
        internal Button buttonOpenReport;
        private ContextMenuStrip contextMenuStripReports;
        private ToolStripMenuItem weergevenRapportToolStripMenuItem;
        private Ribbon ribbon;
        private RibbonOrbMenuItem ribbonOrbMenuItemMonitor;
        private RibbonOrbMenuItem ribbonOrbMenuItemSettings;
        private RibbonTab ribbonTab1;
        private RibbonPanel ribbonPanel1;
        private RibbonTab ribbonTab2;
        private RibbonButton ribbonButtonClose;
        private RibbonButton ribbonButtonSubscrClose;
        private RibbonButton ribbonButtonSysteemClose;
        private RibbonButton ribbonButton2;
        private RibbonButton ribbonButton3;
        private RibbonButton ribbonButton4;
        private RibbonSeparator ribbonSeparator1;
        private RibbonSeparator ribbonSeparatorSubscr;
        private RibbonSeparator ribbonSeparatorSysteem;
        private RibbonButton ribbonButtonOpen;
        private RibbonPanel ribbonPanel;
        private RibbonButton ribbonButtonMonitor;
        private RibbonButton ribbonButtonSettings;
        private ContextMenuStrip contextMenuStrip;
        private ToolStripMenuItem toolStripMenuItemDeploy;
        private ToolStripMenuItem ToolStripMenuItemDeploySubscriptions;
        private ToolStripMenuItem ToolStripMenuItemDeployWithoutSubscriptions;
        private ToolStripMenuItem openReportToolStripMenuItem;
        private ToolStripMenuItem getReportToolStripMenuItem;
        private RibbonButton ribbonButtonSubscribe;
        private RibbonButton ribbonButtonDynamic;
        private RibbonButton ribbonButtonStatic;
        private RibbonTab ribbonTabSubscriptions;
        private RibbonPanel ribbonPanelSubscriptions;
        private RibbonButton ribbonButton1;
        private RibbonPanel ribbonPanel3;
        private RibbonButton ribbonButtonModifySubscription;
        private ToolStripMenuItem subscriptionsWeergevenToolStripMenuItem;
        private RibbonButton ribbonButtonSubscriptions;
        private ToolStripMenuItem reportBuilderToolStripMenuItem;
        private RibbonButton ribbonButtonAlgemeen;

        /// <summary>
        /// Display names in zone-id order, used only to build the console messages in
        /// setZoneMapping.
        /// </summary>
        string[] _strZone = { "Local Machine", "Intranet", "Trusted", "Internet", "Restricted" };
        /// <summary>
        /// Catalogue attribute set by Refresh. Together with TargetReportFolder it forms the server
        /// root path "/{TargetReportFolder}/{RootLocation}", and an empty part is left out together
        /// with its slash.
        /// </summary>
        public string RootLocation = "";
        /// <summary>
        /// Every RIReport parsed from the catalogue, in document order. Refresh rebuilds it each
        /// time, and DistinctFolders and FindReport read it.
        /// </summary>
        public Collection<RIReport> lorvator = new Collection<RIReport>();
        /// <summary>
        /// Started only in user mode, either from Load or when F12 switches into user mode. Each
        /// tick asks the report server whether a shutdown is requested.
        /// </summary>
        System.Windows.Forms.Timer timerShutdown = new System.Windows.Forms.Timer();
        System.Windows.Forms.Timer timerBringToFront = new System.Windows.Forms.Timer();

        Color orgforecolor = Color.FromKnownColor(KnownColor.GrayText);
        Color activecolor = Color.Black;

        FormShutdown shutdown;
        Wait wait;
        FormOpenReport OpenRpt;
        /// <summary>
        /// Created once together with the form, so every Show call from the monitor handlers reuses
        /// this same window.
        /// </summary>
        FormMonitor monitor = new FormMonitor();
        FormOpenReport SubscribeDynRpt;
        FormOpenReport SubscribeStaRpt;
        FormOpenReport SubscribeAlgRpt;
        FormSubscriptions formSubscriptions;

        /// <summary>
        /// Traversal cursor over treeViewSSRS, shared by OnFirstReport, OnNextReport and
        /// OnSelectReport. OnSetBuildState writes status text into whichever node it currently
        /// points at, so it must be set before any build callback fires.
        /// </summary>
        System.Windows.Forms.TreeNode currentNode;
        /// <summary>
        /// The node highlighted by the last SelectNode call. prevfont holds that node's font from
        /// before it was made bold, so the next selection or OnEndReport can restore its look.
        /// </summary>
        System.Windows.Forms.TreeNode prevnode = null;
        Font prevfont;

        /// <summary>
        /// Stop request for a running batch. The exit and close buttons set it on the UI thread,
        /// the error prompts set it on a worker thread, and every handler that starts a run resets
        /// it to false.
        /// </summary>
        bool Cancel;
        /// <summary>
        /// Set once the user answers Yes to the overwrite prompt in GetReport, so later existing
        /// files in the same Get run are saved without asking. Each Get run starts with it false.
        /// </summary>
        bool overwrite;
        /// <summary>
        /// Find and replace texts kept from the last FormReplace dialog. They are passed into every
        /// RIReport.Build call until the dialog changes them.
        /// </summary>
        string search;
        string replace;

        /// <summary>
        /// Signatures for methods that worker threads run on the UI thread through Invoke.
        /// FirstReport, NextReport and SelectReport return the chosen RIReport through Invoke's
        /// return value, and SetBuildStateReport returns the Cancel flag to its caller.
        /// </summary>
        public delegate void StartReport();
        public delegate void EndReport();
        public delegate void ShowWait(bool show);
        public delegate RIReport FirstReport();
        public delegate RIReport NextReport();
        public delegate void OpenReport(System.Windows.Forms.TreeNode node);
        public delegate RIReport SelectReport(System.Windows.Forms.TreeNode node);
        public delegate bool SetBuildStateReport(BuildState state);

        public FormReports()
        {
            InitializeComponent();

            //--Internet Explorer Configuration--
            // The zone manager is a Windows COM object; elsewhere (Mono) it isn't created and
            // setZoneMapping reports the missing manager its own way.
            if (Environment.OSVersion.Platform == PlatformID.Win32NT)
            {
                // GetTypeFromCLSID yields a COM-backed type for the class id, and CreateInstance
                // starts the object. The interface cast lets setZoneMapping call SetZoneMapping on
                // it directly.
                Type typeIsm = Type.GetTypeFromCLSID(CLSID_InternetSecurityManager);
                _securityManager = Activator.CreateInstance(typeIsm);
                _ism = (IInternetSecurityManager)_securityManager;
            }
        }

        #region Windows Forms Designer generated code
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Only a disposing call releases the container, which holds the two context menus. The
            // base class then releases the controls.
            if (disposing)
                if (components != null) components.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates every control and hooks up its handlers. All three "Sluiten" ribbon buttons
        /// share ribbonButtonClose_Click and the same dropdown items. AcceptButton is buttonDeploy,
        /// so Enter starts a full deploy, and CancelButton is buttonExit, so Esc goes through
        /// buttonExit_Click. KeyPreview lets F12 reach FormReports_KeyDown whichever control has
        /// focus.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormReports));
            this.treeViewSSRS = new System.Windows.Forms.TreeView();
            this.contextMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.toolStripMenuItemDeploy = new System.Windows.Forms.ToolStripMenuItem();
            this.ToolStripMenuItemDeploySubscriptions = new System.Windows.Forms.ToolStripMenuItem();
            this.ToolStripMenuItemDeployWithoutSubscriptions = new System.Windows.Forms.ToolStripMenuItem();
            this.openReportToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.getReportToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.reportBuilderToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.treeViewReports = new System.Windows.Forms.TreeView();
            this.contextMenuStripReports = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.weergevenRapportToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.subscriptionsWeergevenToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.buttonExit = new System.Windows.Forms.Button();
            this.buttonDeploy = new System.Windows.Forms.Button();
            this.buttonEdit = new System.Windows.Forms.Button();
            this.backgroundWorker = new System.ComponentModel.BackgroundWorker();
            this.buttonSettings = new System.Windows.Forms.Button();
            this.backgroundWorkerSelect = new System.ComponentModel.BackgroundWorker();
            this.backgroundWorkerSubscriptions = new System.ComponentModel.BackgroundWorker();
            this.backgroundWorkerWithoutSubscriptions = new System.ComponentModel.BackgroundWorker();
            this.backgroundWorkerOpenReport = new System.ComponentModel.BackgroundWorker();
            this.buttonGetAll = new System.Windows.Forms.Button();
            this.backgroundWorkerGetAll = new System.ComponentModel.BackgroundWorker();
            this.backgroundWorkerGet = new System.ComponentModel.BackgroundWorker();
            this.buttonReplace = new System.Windows.Forms.Button();
            this.checkBoxModus = new System.Windows.Forms.CheckBox();
            this.buttonOpenReport = new System.Windows.Forms.Button();
            this.loadingCircle = new MRG.Controls.UI.LoadingCircle();
            this.ribbon = new System.Windows.Forms.Ribbon();
            this.ribbonOrbMenuItemMonitor = new System.Windows.Forms.RibbonOrbMenuItem();
            this.ribbonOrbMenuItemSettings = new System.Windows.Forms.RibbonOrbMenuItem();
            this.ribbonTab1 = new System.Windows.Forms.RibbonTab();
            this.ribbonPanel1 = new System.Windows.Forms.RibbonPanel();
            this.ribbonButtonClose = new System.Windows.Forms.RibbonButton();
            this.ribbonButton2 = new System.Windows.Forms.RibbonButton();
            this.ribbonButton3 = new System.Windows.Forms.RibbonButton();
            this.ribbonButton4 = new System.Windows.Forms.RibbonButton();
            this.ribbonSeparator1 = new System.Windows.Forms.RibbonSeparator();
            this.ribbonButtonOpen = new System.Windows.Forms.RibbonButton();
            this.ribbonTabSubscriptions = new System.Windows.Forms.RibbonTab();
            this.ribbonPanelSubscriptions = new System.Windows.Forms.RibbonPanel();
            this.ribbonButtonSubscrClose = new System.Windows.Forms.RibbonButton();
            this.ribbonSeparatorSubscr = new System.Windows.Forms.RibbonSeparator();
            this.ribbonButtonSubscribe = new System.Windows.Forms.RibbonButton();
            this.ribbonButtonDynamic = new System.Windows.Forms.RibbonButton();
            this.ribbonButtonStatic = new System.Windows.Forms.RibbonButton();
            this.ribbonButtonModifySubscription = new System.Windows.Forms.RibbonButton();
            this.ribbonTab2 = new System.Windows.Forms.RibbonTab();
            this.ribbonPanel = new System.Windows.Forms.RibbonPanel();
            this.ribbonButtonSysteemClose = new System.Windows.Forms.RibbonButton();
            this.ribbonSeparatorSysteem = new System.Windows.Forms.RibbonSeparator();
            this.ribbonButtonMonitor = new System.Windows.Forms.RibbonButton();
            this.ribbonButtonSettings = new System.Windows.Forms.RibbonButton();
            this.ribbonButtonSubscriptions = new System.Windows.Forms.RibbonButton();
            this.ribbonButton1 = new System.Windows.Forms.RibbonButton();
            this.ribbonButtonAlgemeen = new System.Windows.Forms.RibbonButton();
            this.contextMenuStrip.SuspendLayout();
            this.contextMenuStripReports.SuspendLayout();
            this.SuspendLayout();
            // 
            // treeViewSSRS
            // 
            this.treeViewSSRS.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.treeViewSSRS.BackColor = System.Drawing.SystemColors.Window;
            this.treeViewSSRS.ContextMenuStrip = this.contextMenuStrip;
            this.treeViewSSRS.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.treeViewSSRS.ForeColor = System.Drawing.Color.Black;
            this.treeViewSSRS.FullRowSelect = true;
            this.treeViewSSRS.HideSelection = false;
            this.treeViewSSRS.Location = new System.Drawing.Point(12, 138);
            this.treeViewSSRS.Name = "treeViewSSRS";
            this.treeViewSSRS.ShowLines = false;
            this.treeViewSSRS.ShowPlusMinus = false;
            this.treeViewSSRS.Size = new System.Drawing.Size(360, 331);
            this.treeViewSSRS.TabIndex = 4;
            this.treeViewSSRS.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.treeViewSSRS_AfterSelect);
            // 
            // contextMenuStrip
            // 
            this.contextMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripMenuItemDeploy,
            this.ToolStripMenuItemDeploySubscriptions,
            this.ToolStripMenuItemDeployWithoutSubscriptions,
            this.openReportToolStripMenuItem,
            this.getReportToolStripMenuItem,
            this.reportBuilderToolStripMenuItem});
            this.contextMenuStrip.Name = "contextMenuStrip";
            this.contextMenuStrip.Size = new System.Drawing.Size(232, 136);
            this.contextMenuStrip.Opening += new System.ComponentModel.CancelEventHandler(this.contextMenuStrip_Opening);
            // 
            // toolStripMenuItemDeploy
            // 
            this.toolStripMenuItemDeploy.Name = "toolStripMenuItemDeploy";
            this.toolStripMenuItemDeploy.Size = new System.Drawing.Size(231, 22);
            this.toolStripMenuItemDeploy.Text = "Deploy";
            this.toolStripMenuItemDeploy.Click += new System.EventHandler(this.toolStripMenuItem1_Click);
            // 
            // ToolStripMenuItemDeploySubscriptions
            // 
            this.ToolStripMenuItemDeploySubscriptions.Name = "ToolStripMenuItemDeploySubscriptions";
            this.ToolStripMenuItemDeploySubscriptions.Size = new System.Drawing.Size(231, 22);
            this.ToolStripMenuItemDeploySubscriptions.Text = "Deploy Subscriptions";
            this.ToolStripMenuItemDeploySubscriptions.Click += new System.EventHandler(this.ToolStripMenuItemDeploySubscriptions_Click);
            // 
            // ToolStripMenuItemDeployWithoutSubscriptions
            // 
            this.ToolStripMenuItemDeployWithoutSubscriptions.Name = "ToolStripMenuItemDeployWithoutSubscriptions";
            this.ToolStripMenuItemDeployWithoutSubscriptions.Size = new System.Drawing.Size(231, 22);
            this.ToolStripMenuItemDeployWithoutSubscriptions.Text = "Deploy Without Subscriptions";
            this.ToolStripMenuItemDeployWithoutSubscriptions.Click += new System.EventHandler(this.ToolStripMenuItemDeployWithoutSubscriptions_Click);
            // 
            // openReportToolStripMenuItem
            // 
            this.openReportToolStripMenuItem.Name = "openReportToolStripMenuItem";
            this.openReportToolStripMenuItem.Size = new System.Drawing.Size(231, 22);
            this.openReportToolStripMenuItem.Text = "Open Report";
            this.openReportToolStripMenuItem.Click += new System.EventHandler(this.openReportToolStripMenuItem_Click);
            // 
            // getReportToolStripMenuItem
            // 
            this.getReportToolStripMenuItem.Name = "getReportToolStripMenuItem";
            this.getReportToolStripMenuItem.Size = new System.Drawing.Size(231, 22);
            this.getReportToolStripMenuItem.Text = "Get Report";
            this.getReportToolStripMenuItem.Click += new System.EventHandler(this.getReportToolStripMenuItem_Click);
            // 
            // reportBuilderToolStripMenuItem
            // 
            this.reportBuilderToolStripMenuItem.Name = "reportBuilderToolStripMenuItem";
            this.reportBuilderToolStripMenuItem.Size = new System.Drawing.Size(231, 22);
            this.reportBuilderToolStripMenuItem.Text = "ReportBuilder";
            this.reportBuilderToolStripMenuItem.Click += new System.EventHandler(this.reportBuilderToolStripMenuItem_Click);
            // 
            // treeViewReports
            // 
            this.treeViewReports.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.treeViewReports.BackColor = System.Drawing.SystemColors.Window;
            this.treeViewReports.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.treeViewReports.ContextMenuStrip = this.contextMenuStripReports;
            this.treeViewReports.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.treeViewReports.ForeColor = System.Drawing.Color.Black;
            this.treeViewReports.FullRowSelect = true;
            this.treeViewReports.HideSelection = false;
            this.treeViewReports.Location = new System.Drawing.Point(0, 134);
            this.treeViewReports.Name = "treeViewReports";
            this.treeViewReports.ShowLines = false;
            this.treeViewReports.Size = new System.Drawing.Size(360, 385);
            this.treeViewReports.TabIndex = 5;
            this.treeViewReports.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.treeViewReports_AfterSelect);
            this.treeViewReports.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.treeViewReports_MouseDoubleClick);
            // 
            // contextMenuStripReports
            // 
            this.contextMenuStripReports.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.weergevenRapportToolStripMenuItem,
            this.subscriptionsWeergevenToolStripMenuItem});
            this.contextMenuStripReports.Name = "contextMenuStripReports";
            this.contextMenuStripReports.Size = new System.Drawing.Size(206, 48);
            this.contextMenuStripReports.Opening += new System.ComponentModel.CancelEventHandler(this.contextMenuStripReports_Opening);
            // 
            // weergevenRapportToolStripMenuItem
            // 
            this.weergevenRapportToolStripMenuItem.Name = "weergevenRapportToolStripMenuItem";
            this.weergevenRapportToolStripMenuItem.Size = new System.Drawing.Size(205, 22);
            this.weergevenRapportToolStripMenuItem.Text = "Rapport weergeven";
            this.weergevenRapportToolStripMenuItem.Click += new System.EventHandler(this.weergevenRapportToolStripMenuItem_Click);
            // 
            // subscriptionsWeergevenToolStripMenuItem
            // 
            this.subscriptionsWeergevenToolStripMenuItem.Name = "subscriptionsWeergevenToolStripMenuItem";
            this.subscriptionsWeergevenToolStripMenuItem.Size = new System.Drawing.Size(205, 22);
            this.subscriptionsWeergevenToolStripMenuItem.Text = "Subscriptions weergeven";
            this.subscriptionsWeergevenToolStripMenuItem.Click += new System.EventHandler(this.subscriptionsWeergevenToolStripMenuItem_Click);
            // 
            // buttonExit
            // 
            this.buttonExit.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonExit.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonExit.Location = new System.Drawing.Point(302, 525);
            this.buttonExit.Name = "buttonExit";
            this.buttonExit.Size = new System.Drawing.Size(70, 23);
            this.buttonExit.TabIndex = 1;
            this.buttonExit.Text = "Sluiten";
            this.buttonExit.UseVisualStyleBackColor = true;
            this.buttonExit.Click += new System.EventHandler(this.buttonExit_Click);
            // 
            // buttonDeploy
            // 
            this.buttonDeploy.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonDeploy.Location = new System.Drawing.Point(74, 525);
            this.buttonDeploy.Name = "buttonDeploy";
            this.buttonDeploy.Size = new System.Drawing.Size(118, 23);
            this.buttonDeploy.TabIndex = 0;
            this.buttonDeploy.Text = "Deploy";
            this.buttonDeploy.UseVisualStyleBackColor = true;
            this.buttonDeploy.Click += new System.EventHandler(this.buttonDeployAll_Click);
            // 
            // buttonEdit
            // 
            this.buttonEdit.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.buttonEdit.Location = new System.Drawing.Point(184, 526);
            this.buttonEdit.Name = "buttonEdit";
            this.buttonEdit.Size = new System.Drawing.Size(59, 23);
            this.buttonEdit.TabIndex = 3;
            this.buttonEdit.Text = "Edit ";
            this.buttonEdit.UseVisualStyleBackColor = true;
            this.buttonEdit.Click += new System.EventHandler(this.buttonEdit_Click);
            // 
            // backgroundWorker
            // 
            this.backgroundWorker.DoWork += new System.ComponentModel.DoWorkEventHandler(this.backgroundWorker_DoWork);
            // 
            // buttonSettings
            // 
            this.buttonSettings.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.buttonSettings.Location = new System.Drawing.Point(101, 526);
            this.buttonSettings.Name = "buttonSettings";
            this.buttonSettings.Size = new System.Drawing.Size(70, 23);
            this.buttonSettings.TabIndex = 2;
            this.buttonSettings.Text = "Instellingen";
            this.buttonSettings.UseVisualStyleBackColor = true;
            this.buttonSettings.Click += new System.EventHandler(this.buttonSettings_Click);
            // 
            // backgroundWorkerSelect
            // 
            this.backgroundWorkerSelect.DoWork += new System.ComponentModel.DoWorkEventHandler(this.backgroundWorker_DoWork_Select);
            // 
            // backgroundWorkerSubscriptions
            // 
            this.backgroundWorkerSubscriptions.DoWork += new System.ComponentModel.DoWorkEventHandler(this.backgroundWorkerSubscriptions_DoWork);
            // 
            // backgroundWorkerWithoutSubscriptions
            // 
            this.backgroundWorkerWithoutSubscriptions.DoWork += new System.ComponentModel.DoWorkEventHandler(this.backgroundWorkerWithoutSubscriptions_DoWork);
            // 
            // backgroundWorkerOpenReport
            // 
            this.backgroundWorkerOpenReport.DoWork += new System.ComponentModel.DoWorkEventHandler(this.backgroundWorkerOpenReport_DoWork);
            // 
            // buttonGetAll
            // 
            this.buttonGetAll.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonGetAll.Location = new System.Drawing.Point(-50, 525);
            this.buttonGetAll.Name = "buttonGetAll";
            this.buttonGetAll.Size = new System.Drawing.Size(118, 23);
            this.buttonGetAll.TabIndex = 8;
            this.buttonGetAll.Text = "Get";
            this.buttonGetAll.UseVisualStyleBackColor = true;
            this.buttonGetAll.Click += new System.EventHandler(this.buttonGetAll_Click);
            // 
            // backgroundWorkerGetAll
            // 
            this.backgroundWorkerGetAll.DoWork += new System.ComponentModel.DoWorkEventHandler(this.backgroundWorkerGetAll_DoWork);
            // 
            // backgroundWorkerGet
            // 
            this.backgroundWorkerGet.DoWork += new System.ComponentModel.DoWorkEventHandler(this.backgroundWorkerGet_DoWork);
            // 
            // buttonReplace
            // 
            this.buttonReplace.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.buttonReplace.Location = new System.Drawing.Point(249, 526);
            this.buttonReplace.Name = "buttonReplace";
            this.buttonReplace.Size = new System.Drawing.Size(59, 23);
            this.buttonReplace.TabIndex = 9;
            this.buttonReplace.Text = "Replace";
            this.buttonReplace.UseVisualStyleBackColor = true;
            this.buttonReplace.Click += new System.EventHandler(this.buttonReplace_Click);
            // 
            // checkBoxModus
            // 
            this.checkBoxModus.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.checkBoxModus.AutoSize = true;
            this.checkBoxModus.Checked = true;
            this.checkBoxModus.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBoxModus.Location = new System.Drawing.Point(12, 529);
            this.checkBoxModus.Name = "checkBoxModus";
            this.checkBoxModus.Size = new System.Drawing.Size(83, 17);
            this.checkBoxModus.TabIndex = 10;
            this.checkBoxModus.Text = "Overzichten";
            this.checkBoxModus.UseVisualStyleBackColor = true;
            this.checkBoxModus.CheckedChanged += new System.EventHandler(this.checkBoxModus_CheckedChanged);
            // 
            // buttonOpenReport
            // 
            this.buttonOpenReport.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonOpenReport.Location = new System.Drawing.Point(198, 525);
            this.buttonOpenReport.Name = "buttonOpenReport";
            this.buttonOpenReport.Size = new System.Drawing.Size(98, 23);
            this.buttonOpenReport.TabIndex = 11;
            this.buttonOpenReport.Text = "Rapport openen";
            this.buttonOpenReport.UseVisualStyleBackColor = true;
            this.buttonOpenReport.Click += new System.EventHandler(this.buttonOpenReport_Click);
            // 
            // loadingCircle
            // 
            this.loadingCircle.Active = false;
            this.loadingCircle.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.loadingCircle.Color = System.Drawing.Color.Green;
            this.loadingCircle.InnerCircleRadius = 5;
            this.loadingCircle.Location = new System.Drawing.Point(12, 475);
            this.loadingCircle.Name = "loadingCircle";
            this.loadingCircle.NumberSpoke = 12;
            this.loadingCircle.OuterCircleRadius = 11;
            this.loadingCircle.RotationSpeed = 100;
            this.loadingCircle.Size = new System.Drawing.Size(32, 31);
            this.loadingCircle.SpokeThickness = 2;
            this.loadingCircle.StylePreset = MRG.Controls.UI.LoadingCircle.StylePresets.MacOSX;
            this.loadingCircle.TabIndex = 7;
            this.loadingCircle.Text = "loadingCircle";
            // 
            // ribbon
            // 
            this.ribbon.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.ribbon.BorderMode = System.Windows.Forms.RibbonWindowMode.InsideWindow;
            this.ribbon.CaptionBarVisible = false;
            this.ribbon.Font = new System.Drawing.Font("Segoe UI", 11.25F);
            this.ribbon.Location = new System.Drawing.Point(0, 0);
            this.ribbon.Minimized = false;
            this.ribbon.Name = "ribbon";
            // 
            // 
            // 
            this.ribbon.OrbDropDown.BorderRoundness = 8;
            this.ribbon.OrbDropDown.Location = new System.Drawing.Point(0, 0);
            this.ribbon.OrbDropDown.MenuItems.Add(this.ribbonOrbMenuItemMonitor);
            this.ribbon.OrbDropDown.MenuItems.Add(this.ribbonOrbMenuItemSettings);
            this.ribbon.OrbDropDown.Name = "";
            this.ribbon.OrbDropDown.Size = new System.Drawing.Size(527, 160);
            this.ribbon.OrbDropDown.TabIndex = 0;
            this.ribbon.OrbImage = null;
            this.ribbon.OrbStyle = System.Windows.Forms.RibbonOrbStyle.Office_2013;
            this.ribbon.OrbVisible = false;
            this.ribbon.RibbonTabFont = new System.Drawing.Font("Trebuchet MS", 9F);
            this.ribbon.Size = new System.Drawing.Size(384, 132);
            this.ribbon.TabIndex = 13;
            this.ribbon.Tabs.Add(this.ribbonTab1);
            this.ribbon.Tabs.Add(this.ribbonTabSubscriptions);
            this.ribbon.Tabs.Add(this.ribbonTab2);
            this.ribbon.TabsMargin = new System.Windows.Forms.Padding(12, 2, 20, 0);
            this.ribbon.Text = "ribbon1";
            this.ribbon.ThemeColor = System.Windows.Forms.RibbonTheme.Blue;
            this.ribbon.ActiveTabChanged += new System.EventHandler(this.ribbon_ActiveTabChanged);
            // 
            // ribbonOrbMenuItemMonitor
            // 
            this.ribbonOrbMenuItemMonitor.DropDownArrowDirection = System.Windows.Forms.RibbonArrowDirection.Left;
            this.ribbonOrbMenuItemMonitor.Image = ((System.Drawing.Image)(resources.GetObject("ribbonOrbMenuItemMonitor.Image")));
            this.ribbonOrbMenuItemMonitor.SmallImage = ((System.Drawing.Image)(resources.GetObject("ribbonOrbMenuItemMonitor.SmallImage")));
            this.ribbonOrbMenuItemMonitor.Text = "Rapport Monitor";
            // 
            // ribbonOrbMenuItemSettings
            // 
            this.ribbonOrbMenuItemSettings.DropDownArrowDirection = System.Windows.Forms.RibbonArrowDirection.Left;
            this.ribbonOrbMenuItemSettings.Image = ((System.Drawing.Image)(resources.GetObject("ribbonOrbMenuItemSettings.Image")));
            this.ribbonOrbMenuItemSettings.SmallImage = ((System.Drawing.Image)(resources.GetObject("ribbonOrbMenuItemSettings.SmallImage")));
            this.ribbonOrbMenuItemSettings.Text = "Instellingen";
            // 
            // ribbonTab1
            // 
            this.ribbonTab1.Panels.Add(this.ribbonPanel1);
            this.ribbonTab1.Text = "RAPPORTEN";
            // 
            // ribbonPanel1
            // 
            this.ribbonPanel1.Items.Add(this.ribbonButtonClose);
            this.ribbonPanel1.Items.Add(this.ribbonSeparator1);
            this.ribbonPanel1.Items.Add(this.ribbonButtonOpen);
            this.ribbonPanel1.Text = "";
            // 
            // ribbonButtonClose
            // 
            this.ribbonButtonClose.DropDownItems.Add(this.ribbonButton2);
            this.ribbonButtonClose.DropDownItems.Add(this.ribbonButton3);
            this.ribbonButtonClose.DropDownItems.Add(this.ribbonButton4);
            this.ribbonButtonClose.Image = ((System.Drawing.Image)(resources.GetObject("ribbonButtonClose.Image")));
            this.ribbonButtonClose.SmallImage = ((System.Drawing.Image)(resources.GetObject("ribbonButtonClose.SmallImage")));
            this.ribbonButtonClose.Text = "Sluiten";
            this.ribbonButtonClose.Click += new System.EventHandler(this.ribbonButtonClose_Click);
            // 
            // ribbonButton2
            // 
            this.ribbonButton2.Image = ((System.Drawing.Image)(resources.GetObject("ribbonButton2.Image")));
            this.ribbonButton2.SmallImage = ((System.Drawing.Image)(resources.GetObject("ribbonButton2.SmallImage")));
            this.ribbonButton2.Text = "ribbonButton2";
            // 
            // ribbonButton3
            // 
            this.ribbonButton3.Image = ((System.Drawing.Image)(resources.GetObject("ribbonButton3.Image")));
            this.ribbonButton3.SmallImage = ((System.Drawing.Image)(resources.GetObject("ribbonButton3.SmallImage")));
            this.ribbonButton3.Text = "ribbonButton3";
            // 
            // ribbonButton4
            // 
            this.ribbonButton4.Image = ((System.Drawing.Image)(resources.GetObject("ribbonButton4.Image")));
            this.ribbonButton4.SmallImage = ((System.Drawing.Image)(resources.GetObject("ribbonButton4.SmallImage")));
            this.ribbonButton4.Text = "ribbonButton4";
            // 
            // ribbonButtonOpen
            // 
            this.ribbonButtonOpen.Image = ((System.Drawing.Image)(resources.GetObject("ribbonButtonOpen.Image")));
            this.ribbonButtonOpen.SmallImage = ((System.Drawing.Image)(resources.GetObject("ribbonButtonOpen.SmallImage")));
            this.ribbonButtonOpen.Text = "Weergeven";
            this.ribbonButtonOpen.Click += new System.EventHandler(this.ribbonButtonOpen_Click);
            // 
            // ribbonTabSubscriptions
            // 
            this.ribbonTabSubscriptions.Panels.Add(this.ribbonPanelSubscriptions);
            this.ribbonTabSubscriptions.Text = "SUBSCRIPTIONS";
            this.ribbonTabSubscriptions.ActiveChanged += new System.EventHandler(this.ribbonTabSubscriptions_ActiveChanged);
            // 
            // ribbonPanelSubscriptions
            // 
            this.ribbonPanelSubscriptions.Items.Add(this.ribbonButtonSubscrClose);
            this.ribbonPanelSubscriptions.Items.Add(this.ribbonSeparatorSubscr);
            this.ribbonPanelSubscriptions.Items.Add(this.ribbonButtonSubscribe);
            this.ribbonPanelSubscriptions.Items.Add(this.ribbonButtonModifySubscription);
            this.ribbonPanelSubscriptions.Text = "";
            // 
            // ribbonButtonSubscrClose
            // 
            this.ribbonButtonSubscrClose.DropDownItems.Add(this.ribbonButton2);
            this.ribbonButtonSubscrClose.DropDownItems.Add(this.ribbonButton3);
            this.ribbonButtonSubscrClose.DropDownItems.Add(this.ribbonButton4);
            this.ribbonButtonSubscrClose.Image = ((System.Drawing.Image)(resources.GetObject("ribbonButtonSubscrClose.Image")));
            this.ribbonButtonSubscrClose.SmallImage = ((System.Drawing.Image)(resources.GetObject("ribbonButtonSubscrClose.SmallImage")));
            this.ribbonButtonSubscrClose.Text = "Sluiten";
            this.ribbonButtonSubscrClose.Click += new System.EventHandler(this.ribbonButtonClose_Click);
            // 
            // ribbonButtonSubscribe
            // 
            this.ribbonButtonSubscribe.DropDownItems.Add(this.ribbonButtonDynamic);
            this.ribbonButtonSubscribe.DropDownItems.Add(this.ribbonButtonStatic);
            this.ribbonButtonSubscribe.DropDownItems.Add(this.ribbonButtonAlgemeen);
            this.ribbonButtonSubscribe.Image = ((System.Drawing.Image)(resources.GetObject("ribbonButtonSubscribe.Image")));
            this.ribbonButtonSubscribe.SmallImage = ((System.Drawing.Image)(resources.GetObject("ribbonButtonSubscribe.SmallImage")));
            this.ribbonButtonSubscribe.Style = System.Windows.Forms.RibbonButtonStyle.DropDown;
            this.ribbonButtonSubscribe.Text = "Aanmaken";
            // 
            // ribbonButtonDynamic
            // 
            this.ribbonButtonDynamic.DropDownArrowDirection = System.Windows.Forms.RibbonArrowDirection.Left;
            this.ribbonButtonDynamic.Image = ((System.Drawing.Image)(resources.GetObject("ribbonButtonDynamic.Image")));
            this.ribbonButtonDynamic.SmallImage = ((System.Drawing.Image)(resources.GetObject("ribbonButtonDynamic.SmallImage")));
            this.ribbonButtonDynamic.Text = "Dynamisch";
            this.ribbonButtonDynamic.Click += new System.EventHandler(this.ribbonButtonDynamic_Click);
            // 
            // ribbonButtonStatic
            // 
            this.ribbonButtonStatic.DropDownArrowDirection = System.Windows.Forms.RibbonArrowDirection.Left;
            this.ribbonButtonStatic.Image = ((System.Drawing.Image)(resources.GetObject("ribbonButtonStatic.Image")));
            this.ribbonButtonStatic.SmallImage = ((System.Drawing.Image)(resources.GetObject("ribbonButtonStatic.SmallImage")));
            this.ribbonButtonStatic.Text = "Statisch";
            this.ribbonButtonStatic.Click += new System.EventHandler(this.ribbonButtonStatic_Click);
            // 
            // ribbonButtonModifySubscription
            // 
            this.ribbonButtonModifySubscription.Image = ((System.Drawing.Image)(resources.GetObject("ribbonButtonModifySubscription.Image")));
            this.ribbonButtonModifySubscription.SmallImage = ((System.Drawing.Image)(resources.GetObject("ribbonButtonModifySubscription.SmallImage")));
            this.ribbonButtonModifySubscription.Text = "Bewerken";
            this.ribbonButtonModifySubscription.Click += new System.EventHandler(this.ribbonButtonModifySubscription_Click);
            // 
            // ribbonTab2
            // 
            this.ribbonTab2.Panels.Add(this.ribbonPanel);
            this.ribbonTab2.Text = "SYSTEEM";
            // 
            // ribbonPanel
            // 
            this.ribbonPanel.Items.Add(this.ribbonButtonSysteemClose);
            this.ribbonPanel.Items.Add(this.ribbonSeparatorSysteem);
            this.ribbonPanel.Items.Add(this.ribbonButtonMonitor);
            this.ribbonPanel.Items.Add(this.ribbonButtonSettings);
            this.ribbonPanel.Items.Add(this.ribbonButtonSubscriptions);
            this.ribbonPanel.Text = "";
            // 
            // ribbonButtonSysteemClose
            // 
            this.ribbonButtonSysteemClose.DropDownItems.Add(this.ribbonButton2);
            this.ribbonButtonSysteemClose.DropDownItems.Add(this.ribbonButton3);
            this.ribbonButtonSysteemClose.DropDownItems.Add(this.ribbonButton4);
            this.ribbonButtonSysteemClose.Image = ((System.Drawing.Image)(resources.GetObject("ribbonButtonSysteemClose.Image")));
            this.ribbonButtonSysteemClose.SmallImage = ((System.Drawing.Image)(resources.GetObject("ribbonButtonSysteemClose.SmallImage")));
            this.ribbonButtonSysteemClose.Text = "Sluiten";
            this.ribbonButtonSysteemClose.Click += new System.EventHandler(this.ribbonButtonClose_Click);
            // 
            // ribbonButtonMonitor
            // 
            this.ribbonButtonMonitor.Image = ((System.Drawing.Image)(resources.GetObject("ribbonButtonMonitor.Image")));
            this.ribbonButtonMonitor.SmallImage = ((System.Drawing.Image)(resources.GetObject("ribbonButtonMonitor.SmallImage")));
            this.ribbonButtonMonitor.Text = "Monitor";
            this.ribbonButtonMonitor.Click += new System.EventHandler(this.ribbonButtonMonitor_Click);
            // 
            // ribbonButtonSettings
            // 
            this.ribbonButtonSettings.Image = ((System.Drawing.Image)(resources.GetObject("ribbonButtonSettings.Image")));
            this.ribbonButtonSettings.SmallImage = ((System.Drawing.Image)(resources.GetObject("ribbonButtonSettings.SmallImage")));
            this.ribbonButtonSettings.Text = "Instellingen";
            this.ribbonButtonSettings.Click += new System.EventHandler(this.ribbonButtonSettings_Click);
            // 
            // ribbonButtonSubscriptions
            // 
            this.ribbonButtonSubscriptions.Image = ((System.Drawing.Image)(resources.GetObject("ribbonButtonSubscriptions.Image")));
            this.ribbonButtonSubscriptions.SmallImage = ((System.Drawing.Image)(resources.GetObject("ribbonButtonSubscriptions.SmallImage")));
            this.ribbonButtonSubscriptions.Text = "Subscriptions";
            this.ribbonButtonSubscriptions.Visible = false;
            this.ribbonButtonSubscriptions.Click += new System.EventHandler(this.ribbonButtonSubscriptions_Click);
            // 
            // ribbonButton1
            // 
            this.ribbonButton1.Image = ((System.Drawing.Image)(resources.GetObject("ribbonButton1.Image")));
            this.ribbonButton1.SmallImage = ((System.Drawing.Image)(resources.GetObject("ribbonButton1.SmallImage")));
            // 
            // ribbonButtonAlgemeen
            // 
            this.ribbonButtonAlgemeen.DropDownArrowDirection = System.Windows.Forms.RibbonArrowDirection.Left;
            this.ribbonButtonAlgemeen.Image = ((System.Drawing.Image)(resources.GetObject("ribbonButtonAlgemeen.Image")));
            this.ribbonButtonAlgemeen.SmallImage = ((System.Drawing.Image)(resources.GetObject("ribbonButtonAlgemeen.SmallImage")));
            this.ribbonButtonAlgemeen.Text = "Algemeen";
            this.ribbonButtonAlgemeen.Click += new System.EventHandler(this.ribbonButtonAlgemeen_Click);
            // 
            // FormReports
            // 
            this.AcceptButton = this.buttonDeploy;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.Window;
            this.CancelButton = this.buttonExit;
            this.ClientSize = new System.Drawing.Size(384, 561);
            this.Controls.Add(this.ribbon);
            this.Controls.Add(this.checkBoxModus);
            this.Controls.Add(this.buttonReplace);
            this.Controls.Add(this.buttonGetAll);
            this.Controls.Add(this.loadingCircle);
            this.Controls.Add(this.buttonSettings);
            this.Controls.Add(this.buttonEdit);
            this.Controls.Add(this.buttonExit);
            this.Controls.Add(this.treeViewReports);
            this.Controls.Add(this.buttonOpenReport);
            this.Controls.Add(this.treeViewSSRS);
            this.Controls.Add(this.buttonDeploy);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.KeyPreview = true;
            this.Name = "FormReports";
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "RI Report Manager";
            this.Load += new System.EventHandler(this.FormReports_Load);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.FormReports_KeyDown);
            this.contextMenuStrip.ResumeLayout(false);
            this.contextMenuStripReports.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion

        /// <summary>
        /// Rebuilds all catalogue state: it empties RootLocation and lorvator, loads the XML and
        /// refills both trees. In admin mode it first reconnects to the cube and loads levels from
        /// its database. Errors after the wait window appears are shown, logged and hide the
        /// window, leaving whatever part of the trees was already built.
        /// </summary>
        private void Refresh()
        {
            Wait wait = new Wait();

            RootLocation = "";
            lorvator = new Collection<RIReport>();

            // A missing catalogue is reported before the wait window appears. Both trees keep
            // their old nodes, but lorvator is already empty.
            if (!File.Exists(Program.xmlfile))
            {
                string msg = string.Format("{0} niet aanwezig !", Program.xmlfile);
                MessageBox.Show(msg);
                return;
            }

            try
            {
                wait.labelWait.Text = "Opstarten RI Report Manager ...";
                // Centres the wait window on this form. For example, X = 100, Width = 400 and a
                // wait Width of 200 give (400 − 200) / 2 + 100 = 200.
                wait.Location = new Point(Location.X + (Width - wait.Width) / 2, Location.Y + (Height - wait.Height) / 2);
                wait.Show();
                // Lets the wait window paint before the blocking XML load and cube connect.
                Application.DoEvents();

                XmlReaderSettings settings = new XmlReaderSettings();
                settings.IgnoreWhitespace = true;
                settings.IgnoreComments = true;
                settings.CloseInput = true;
                // Opened with FileShare.ReadWrite so the file can still be read while another
                // process, such as the Notepad started by buttonEdit, holds it open.
                var xmlfilestream = File.Open(Program.xmlfile, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                XmlReader reader = XmlReader.Create(xmlfilestream, settings);
                XmlDocument xmldocument = new XmlDocument();
                xmldocument.Load(reader);
                System.Xml.XPath.XPathNavigator navXML = xmldocument.CreateNavigator();

                treeViewSSRS.Nodes.Clear();

                // The cube work runs only in admin mode. A failed connection returns after
                // treeViewSSRS was cleared, so the admin tree stays empty until the next
                // successful Refresh.
                if (!Program.UserModus)
                {
                    if (!connectToCube())
                    {
                        wait.Hide();
                        return;
                    }
                    db = Program.server.Databases[Program.settings.RIOlapDatabase];

                    Program.MerchStruct = new ArtStruct();
                    Program.MerchStruct.LoadLevels(db, "SQL");
                }

                System.Xml.XPath.XPathNavigator navReports = navXML.SelectSingleNode("Reports");

                // GetAttribute returns an empty string when the attribute is absent, which drops
                // the RootLocation part from every root path.
                RootLocation = navReports.GetAttribute("RootLocation", "");

                System.Windows.Forms.TreeNode root = treeViewSSRS.Nodes.Add("Rapporten");
                // SelectFolder must fill lorvator before DistinctFolders and SelectMenu run,
                // because both of them read that collection.
                SelectFolder(root, navReports);
                DistinctFolders();
                root.ExpandAll();
                root.EnsureVisible();

                treeViewReports.Nodes.Clear();
                // The menu tree's root label carries the company name from the settings.
                // SelectMenu hangs Menu and Menus nodes under it.
                System.Windows.Forms.TreeNode rootMenu = treeViewReports.Nodes.Add(string.Format("Rapporten {0}", Program.settings.RECompany));
                // Must run after SelectFolder, because FindReport only searches the lorvator list
                // that SelectFolder filled.
                SelectMenu(rootMenu, navReports);
                rootMenu.Expand();
                rootMenu.EnsureVisible();

                wait.Hide();
            }
            catch (Exception e)
            {
                wait.Hide();
                MessageBox.Show(e.Message);
                Program.Log(e);
            }
        }

        /// <summary>
        /// Builds the set of report-server folder paths from lorvator and passes it to
        /// Program.ssrs.SetFolders. Each distinct root plus folder yields five paths: the folder
        /// itself, its Flat mirror, and its Dynamisch, Statisch and Algemeen mirrors under
        /// Subscriptions.
        /// </summary>
        private void DistinctFolders()
        {
            Dictionary<string, string> dictFolders = new Dictionary<string, string>();
            string url, urlsubs;
            foreach (RIReport rireport in lorvator)
            {
                url = rireport.root + rireport.folder;
                // Only the plain path is checked, so reports sharing a folder add the five paths
                // once. For example, root "/RI" and folder "/Sales" give "/RI/Sales",
                // "/RI/Flat/Sales" and "/RI/Subscriptions/Dynamisch/Sales", plus the Statisch and
                // Algemeen variants.
                if (!dictFolders.ContainsKey(url))
                {
                    dictFolders.Add(url, url);

                    url = string.Format("{0}/Flat{1}", rireport.root, rireport.folder);
                    dictFolders.Add(url, url);

                    urlsubs = string.Format("{0}/Subscriptions/Dynamisch{1}", rireport.root, rireport.folder);
                    dictFolders.Add(urlsubs, urlsubs);

                    urlsubs = string.Format("{0}/Subscriptions/Statisch{1}", rireport.root, rireport.folder);
                    dictFolders.Add(urlsubs, urlsubs);

                    urlsubs = string.Format("{0}/Subscriptions/Algemeen{1}", rireport.root, rireport.folder);
                    dictFolders.Add(urlsubs, urlsubs);
                }
            }
            Program.ssrs.SetFolders(dictFolders);
        }

        /// <summary>
        /// Shows and spins the progress circle, or stops and hides it. Worker threads call this
        /// too, from BuildAndDeployReport, GetReport and connectToCube. Any exception from the
        /// control is swallowed, so a failed update never interrupts the caller.
        /// </summary>
        private void SetLoadingCircle(bool start)
        {
            try
            {
                loadingCircle.Visible = start;
                loadingCircle.Active = start;
            }
            catch (Exception e)
            {
            }
        }

        /// <summary>
        /// Startup order matters here. Settings load before setZoneMapping and SSRSInit, which read
        /// them, and a shutdown request exits before any tree is built. Refresh runs only after the
        /// splash wait is hidden, and the shutdown poll timer starts only in user mode.
        /// </summary>
        private void FormReports_Load(object sender, EventArgs e)
        {
            BringToFront();
            // Switching TopMost on and straight off raises the window above others once without
            // pinning it there.
            TopMost = true;
            TopMost = false;

            Program.settings.Load();

            setZoneMapping();

            // If the report server already signals a shutdown right after initialisation, the
            // application exits at once.
            Program.ssrs.SSRSInit(true, 5000);

            if (Program.ssrs.IsShutdown())
            {
                Application.Exit();
                return;
            }

            // ribbonButtonMonitor is shown only when ReportMonitor is enabled in the settings.
            ribbon.OrbStyle = Program.settings.RibbonStyle;
            if (Program.settings.ReportMonitor)
            {
                ribbonButtonMonitor.Visible = true;
            }
            else
            {
                ribbonButtonMonitor.Visible = false;
            }
            loadingCircle.Visible = false;
            checkBoxModus.Checked = true;
            // Load always starts in the menu view. checkBoxModus itself becomes visible only in
            // admin mode, further down.
            SetModus(checkBoxModus.Checked);
            // Program.wait is hidden before Refresh, which shows its own wait window.
            Program.wait.Hide();
            Application.DoEvents();

            Refresh();

            if (!Program.UserModus)
            {
                checkBoxModus.Visible = true;
            }
            else
            {
                checkBoxModus.Visible = false;

                timerShutdown.Tick += new System.EventHandler(timerShutdown_Tick);
                // Interval of 60000 ms, so a shutdown request is noticed at most about a minute
                // after the server sets it.
                timerShutdown.Interval = 60000;  // Every minute
                timerShutdown.Start();
            }

            timerBringToFront.Tick += new EventHandler(timerBringToFront_Tick);
            // Fires once, 2 s after load, to bring the window forward again after the startup
            // dialogs.
            timerBringToFront.Interval = 2000;
            timerBringToFront.Start();
        }

        private void timerBringToFront_Tick(object sender, EventArgs e)
        {
            // Stops itself on the first tick, which makes this a one-shot timer.
            timerBringToFront.Stop();
            timerBringToFront.Enabled = false;
            BringToFront();
            System.Diagnostics.Trace.TraceInformation("timerBringToFront_Tick");
        }

        private void timerShutdown_Tick(object sender, EventArgs e)
        {
            // Stops polling before showing FormShutdown, so only one shutdown window ever opens.
            if (Program.ssrs.IsShutdown())
            {
                timerShutdown.Stop();
                shutdown = new FormShutdown();
                shutdown.Show();
            }
        }

        /// <summary>
        /// Recursively turns the Report and Folder children of one catalogue element into child
        /// nodes of node. Each Report becomes a node tagged with a new RIReport that is also added
        /// to lorvator. Each Folder becomes a bold node that is filled by a recursive call. A null
        /// element or node returns without changes.
        /// </summary>
        private void SelectFolder(System.Windows.Forms.TreeNode node, System.Xml.XPath.XPathNavigator navFolder)
        {
            if (navFolder == null || node == null) return;

            System.Xml.XPath.XPathNavigator nodenav;
            System.Xml.XPath.XPathNodeIterator items = navFolder.Select("Report");
            if (items != null)
            {
                while (items.MoveNext())
                {
                    string rdl = "";
                    string dynamisch = "";
                    string statisch = "";
                    string algemeen = "";
                    string link = "";

                    nodenav = items.Current.SelectSingleNode("rdl");
                    if (nodenav != null)
                    {
                        rdl = nodenav.Value;
                    }
                    nodenav = items.Current.SelectSingleNode("link");
                    if (nodenav != null)
                    {
                        link = nodenav.Value;
                        // A link replaces any rdl element and names the file after its last path
                        // segment. "/Sales/Omzet" gives p = 7, so the file is "Omzet.rdl"; a link
                        // without a slash, such as "Omzet", gives p = 0 and also "Omzet.rdl".
                        int p = link.LastIndexOf("/");
                        if (p == -1)
                        {
                            p = 0;
                        }
                        else
                        {
                            p++;
                        }
                        rdl = link.Substring(p) + ".rdl";
                    }

                    nodenav = items.Current.SelectSingleNode("Subscription");
                    if (nodenav != null)
                    {
                        dynamisch = nodenav.GetAttribute("dynamisch", "");
                        statisch = nodenav.GetAttribute("statisch", "");
                        algemeen = nodenav.GetAttribute("algemeen", "");
                    }

                    nodenav = items.Current.SelectSingleNode("Rubric");
                    if (nodenav != null)
                    {
                        string rubric = nodenav.Value;
                    }

                    nodenav = items.Current.SelectSingleNode("Title");
                    if (nodenav != null)
                    {
                        string title = nodenav.Value;
                    }

                    string nodetext = rdl;
                    // Flags count as set only for the text "yes", compared in lower case, so "Yes"
                    // and "YES" match too. An absent Subscription element leaves all three flags
                    // false.
                    if (dynamisch.ToLower() == "yes" || statisch.ToLower() == "yes" || algemeen.ToLower() == "yes")
                        nodetext += "  [Subscription: ";

                    bool dyn = false;
                    bool sta = false;
                    bool alg = false;

                    if (dynamisch.ToLower() == "yes")
                    {
                        nodetext += "dyn";
                        dyn = true;
                    }
                    if (dynamisch.ToLower() == "yes" || statisch.ToLower() == "yes" || algemeen.ToLower() == "yes")
                        nodetext += ", ";

                    if (statisch.ToLower() == "yes")
                    {
                        nodetext += "sta";
                        sta = true;
                    }
                    if (dynamisch.ToLower() == "yes" || statisch.ToLower() == "yes" || algemeen.ToLower() == "yes")
                        nodetext += ", ";

                    if (algemeen.ToLower() == "yes")
                    {
                        nodetext += "alg";
                        alg = true;
                    }
                    if (dynamisch.ToLower() == "yes" || statisch.ToLower() == "yes" || algemeen.ToLower() == "yes")
                        nodetext += "]";

                    if (link.Length > 0)
                        nodetext += string.Format("[Link: {0}]", link);

                    // Report folder
                    string folder = "";
                    // Builds the folder path from the tree, skipping the root node because it has
                    // no parent. A report under "Sales" inside "Finance" inside "Rapporten" gets
                    // "/Finance/Sales"; a report directly under the root gets "".
                    for (System.Windows.Forms.TreeNode n = node; n != null; n = n.Parent)
                    {
                        if (n.Parent == null) break;

                        folder = folder.Insert(0, "/" + n.Text);
                    }
                    string root = "";
                    // Root path example: TargetReportFolder "RI" and RootLocation "Prod" give
                    // "/RI/Prod"; both empty give "".
                    root += Program.settings.TargetReportFolder.Length > 0 ? "/" + Program.settings.TargetReportFolder : "";
                    root += RootLocation.Length > 0 ? "/" + RootLocation : "";

                    System.Windows.Forms.TreeNode newnode = node.Nodes.Add(nodetext);
                    // The same RIReport instance goes both on the node Tag and into lorvator.
                    // SelectMenu later finds it there and sets caption on this shared object.
                    RIReport ssrsreport = new RIReport(root, rdl, folder, link, dyn, sta, alg);
                    newnode.Tag = ssrsreport;

                    lorvator.Add(ssrsreport);
                }
            }

            // Folders are handled after the Report elements at each level. Reports therefore sit
            // above subfolders in the tree, and NextNode visits them first during a full deploy.
            System.Xml.XPath.XPathNodeIterator folders = navFolder.Select("Folder");
            if (folders != null)
            {
                while (folders.MoveNext())
                {
                    // Nodig om feilende subtree te voorkomen
                    // treeview laat namelijk geen + toe als er geen children zicht
                    node.Nodes.Add("");

                    // The placeholder added just before has no Tag, so traversals and context
                    // menus treat it like a folder node. Location becomes both the folder node's
                    // text and, through the parent walk above, a segment of each contained
                    // report's folder path.
                    string location = folders.Current.GetAttribute("Location", "");
                    System.Windows.Forms.TreeNode childnode = node.Nodes.Add(location);
                    childnode.NodeFont = new Font(treeViewSSRS.Font.FontFamily, treeViewSSRS.Font.Size, FontStyle.Bold);

                    SelectFolder(childnode, folders.Current);
                }
            }
        }

        /// <summary>
        /// Recursively builds the user menu tree from Menu and Menus elements. Each Menu becomes a
        /// node tagged with the RIReport from lorvator that FindReport matches; each Menus becomes
        /// a bold submenu that is filled by a recursive call.
        /// </summary>
        private void SelectMenu(System.Windows.Forms.TreeNode node, System.Xml.XPath.XPathNavigator navMenu)
        {
            if (navMenu == null || node == null) return;

            System.Xml.XPath.XPathNodeIterator menu = navMenu.Select("Menu");
            if (menu != null)
            {
                while (menu.MoveNext())
                {
                    string text = menu.Current.GetAttribute("Name", "");
                    string rdl = menu.Current.GetAttribute("rdl", "");
                    string link = menu.Current.GetAttribute("link", "");

                    // Same link rule as SelectFolder, so FindReport can match by link while rdl
                    // stays consistent with the admin tree.
                    if (link.Length > 0)
                    {
                        int p = link.LastIndexOf("/");
                        if (p == -1)
                        {
                            p = 0;
                        }
                        else
                        {
                            p++;
                        }
                        rdl = link.Substring(p) + ".rdl";
                    }

                    System.Windows.Forms.TreeNode newnode = node.Nodes.Add(text);
                    // The menu node gets the very object SelectFolder put in lorvator, so the
                    // caption set here is also seen through the admin tree. A report listed in two
                    // menus keeps the caption of the last one.
                    RIReport rireport = FindReport(rdl, link);
                    if (text.Length > 0)
                    {
                        rireport.caption = text;
                    }
                    else
                    {
                        // An empty Name falls back to the file name without its extension, so
                        // "Omzet.rdl" becomes the caption "Omzet".
                        rireport.caption = rireport.rdl.Replace(".rdl", "");
                    }

                    newnode.Tag = rireport;
                }
            }

            System.Xml.XPath.XPathNodeIterator menus = navMenu.Select("Menus");
            if (menus != null)
            {
                while (menus.MoveNext())
                {
                    string location = menus.Current.GetAttribute("Name", "");
                    System.Windows.Forms.TreeNode childnode = node.Nodes.Add(location);
                    // Submenu nodes are bold, mirroring the folder nodes of the admin tree.
                    childnode.NodeFont = new Font(treeViewReports.Font.FontFamily, treeViewSSRS.Font.Size, FontStyle.Bold);

                    SelectMenu(childnode, menus.Current);
                }
            }
        }
        /// <summary>
        /// Linear search over lorvator that returns the first match. A non-empty link is matched on
        /// link only and never on rdl; an empty link matches on rdl. Returns null when nothing
        /// matches.
        /// </summary>
        private RIReport FindReport(string rdl, string link)
        {
            foreach (RIReport report in lorvator)
            {
                if (link.Length > 0)
                {
                    if (report.link == link)
                    {
                        return report;
                    }
                }
                else
                {
                    if (report.rdl == rdl)
                    {
                        return report;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// buttonDeploy.Enabled serves as the idle flag: OnStartReport clears it and OnEndReport
        /// sets it. When idle the form closes; during a run this only raises Cancel, which the
        /// worker reads before its next report.
        /// </summary>
        private void buttonExit_Click(object sender, EventArgs e)
        {
            if (buttonDeploy.Enabled)
            {
                Close();
                return;
            }
            Cancel = true;
            buttonExit.Enabled = false;
            buttonExit.Text = "Canceled";
        }

        /// <summary>
        /// Blocks the UI thread until Notepad exits, then reloads the catalogue so the edits show
        /// up.
        /// </summary>
        private void buttonEdit_Click(object sender, EventArgs e)
        {
            Process notepad = Process.Start("notepad", Program.xmlfile);
            notepad.WaitForExit();

            Refresh();
        }

        /// <summary>
        /// Runs on the UI thread via Invoke and swaps the status prefix of currentNode. Everything
        /// up to "--&gt; " is removed and the new message is inserted. For example, "Building
        /// --&gt; Omzet.rdl" with DEPLOY becomes "Deploying --&gt; Omzet.rdl". An unlisted state
        /// leaves the text with no prefix.
        /// </summary>
        bool OnSetBuildState(BuildState state)
        {
            string msg = "";
            switch (state)
            {
                case BuildState.DYNAMISCH:
                    msg = "Building dynamisch --> ";
                    break;
                case BuildState.STATISCH:
                    msg = "Building statisch --> ";
                    break;
                case BuildState.DEPLOY:
                    msg = "Deploying --> ";
                    break;
                case BuildState.DEPLOY_FLAT:
                    msg = "Deploying Flat --> ";
                    break;
                case BuildState.DEPLOY_DYNAMISCH:
                    msg = "Deploying Subscription Dyn --> ";
                    break;
                case BuildState.DEPLOY_STATISCH:
                    msg = "Deploying Subscription Sta --> ";
                    break;
                case BuildState.DEPLOY_ALGEMEEN:
                    msg = "Deploying Subscription Alg --> ";
                    break;
                case BuildState.GET:
                    msg = "Getting --> ";
                    break;
                case BuildState.FINDANDREPLACED:
                    msg = "Replaced --> ";
                    break;
                default:
                    break;
            }
            int p = currentNode.Text.IndexOf("--> ");
            if (p != -1)
            {
                currentNode.Text = currentNode.Text.Remove(0, p + "--> ".Length);
            }
            currentNode.Text = currentNode.Text.Insert(0, msg);
            currentNode.EnsureVisible();

            // Returning Cancel lets the build and deploy code that calls back here see a stop
            // request in the middle of a report.
            return Cancel;
        }

        /// <summary>
        /// Callers check that node.Tag is set before invoking this. The report window opens
        /// modeless, with no subscription mode.
        /// </summary>
        public void OnOpenReport(System.Windows.Forms.TreeNode node)
        {
            RIReport ssrsreport = (RIReport)node.Tag;
            OpenRpt = new FormOpenReport(ssrsreport);
            OpenRpt.Subscribe = SubscribeType.None;
            OpenRpt.Show();
        }

        /// <summary>
        /// Refuses reports whose catalogue entry did not enable dynamic subscriptions. Otherwise it
        /// opens the report window in Dynamisch mode. The Sta and Alg variants below follow the
        /// same pattern with their own flag.
        /// </summary>
        public void OnSubscribeDynReport(System.Windows.Forms.TreeNode node)
        {
            RIReport ssrsreport = (RIReport)node.Tag;
            if (!ssrsreport.dyn)
            {
                MessageBox.Show("Dit rapport is niet ingesteld voor dynamische subscriptions !", "", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return;
            }
            SubscribeDynRpt = new FormOpenReport(ssrsreport);
            SubscribeDynRpt.Subscribe = SubscribeType.Dynamisch;
            SubscribeDynRpt.Show();
        }

        public void OnSubscribeStaReport(System.Windows.Forms.TreeNode node)
        {
            RIReport ssrsreport = (RIReport)node.Tag;
            if (!ssrsreport.sta)
            {
                MessageBox.Show("Dit rapport is niet ingesteld voor statische subscriptions !", "", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return;
            }
            SubscribeStaRpt = new FormOpenReport(ssrsreport);
            SubscribeStaRpt.Subscribe = SubscribeType.Statisch;
            SubscribeStaRpt.Show();
        }

        public void OnSubscribeAlgReport(System.Windows.Forms.TreeNode node)
        {
            RIReport ssrsreport = (RIReport)node.Tag;
            if (!ssrsreport.alg)
            {
                MessageBox.Show("Dit rapport is niet ingesteld voor algemene subscriptions !", "", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return;
            }
            SubscribeAlgRpt = new FormOpenReport(ssrsreport);
            SubscribeAlgRpt.Subscribe = SubscribeType.Algemeen;
            SubscribeAlgRpt.Show();
        }

        /// <summary>
        /// Opens the subscription list only for reports with at least one subscription flag. The
        /// window title uses the caption that SelectMenu set.
        /// </summary>
        public void OnSubscriptionsReport(System.Windows.Forms.TreeNode node)
        {
            RIReport ssrsreport = (RIReport)node.Tag;
            if (!ssrsreport.dyn && !ssrsreport.sta && !ssrsreport.alg)
            {
                MessageBox.Show("Dit rapport is niet ingesteld voor subscriptions !", "", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return;
            }

            formSubscriptions = new FormSubscriptions(ssrsreport);
            formSubscriptions.Text = "Subscriptions " + ssrsreport.caption;
            formSubscriptions.Show();
        }

        /// <summary>
        /// Locks every control that could start a second run or edit the catalogue, and relabels
        /// buttonExit as the cancel control.
        /// </summary>
        public void OnStartReport()
        {
            buttonDeploy.Enabled = false;
            buttonEdit.Enabled = false;
            buttonSettings.Enabled = false;
            buttonGetAll.Enabled = false;
            buttonReplace.Enabled = false;
            buttonOpenReport.Enabled = false;
            ribbon.Enabled = false;
            treeViewSSRS.Enabled = false;
            buttonExit.Text = "Cancel";

            //--Internet Explorer Configuration--
            setZoneMapping();

            SetLoadingCircle(true);
        }

        /// <summary>
        /// Each show creates and centres a new Wait window owned by this form. Hiding only touches
        /// the latest one and does nothing when none was shown yet.
        /// </summary>
        public void OnShowWait(bool show)
        {
            if (show)
            {
                wait = new Wait();
                wait.Location = new Point(Location.X + (Width - wait.Width) / 2, Location.Y + (Height - wait.Height) / 2);
                wait.Show(this);
            }
            else
            {
                if (wait != null)
                    wait.Hide();
            }
        }

        /// <summary>
        /// Adds three patterns to the intranet zone: localhost, the configured target server URL
        /// and this executable's path. A return value of 0 counts as success and is written to the
        /// console; other return codes are ignored. Exceptions are shown in a message box and not
        /// rethrown.
        /// </summary>
        private void setZoneMapping()
        {
            string url = Program.settings.TargetServerUrl;
            try
            {
                int hr;

                // URLZONE_INTRANET is 1, so the console message reads "... added to Intranet
                // zone."
                if ((hr = _ism.SetZoneMapping(URLZONE_INTRANET, "http://localhost", SZM_CREATE)) == 0)
                {
                    Console.WriteLine("Pattern \"http://localhost\" successfully added to " + _strZone[URLZONE_INTRANET] + " zone.");
                }
                if ((hr = _ism.SetZoneMapping(URLZONE_INTRANET, url, SZM_CREATE)) == 0)
                {
                    Console.WriteLine("Pattern \"" + url + "\" successfully added to " + _strZone[URLZONE_INTRANET] + " zone.");
                }
                // url is reused for the third pattern, the full path of the running executable.
                url = System.Windows.Forms.Application.ExecutablePath;
                if ((hr = _ism.SetZoneMapping(URLZONE_INTRANET, url, SZM_CREATE)) == 0)
                {
                    Console.WriteLine("Pattern \"" + url + "\" successfully added to " + _strZone[URLZONE_INTRANET] + " zone.");
                }
            }
            catch (Exception e)
            {
                System.Windows.Forms.MessageBox.Show(e.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Runs on the UI thread at the end of every run, whether deploy or get. It restores the
        /// last highlighted node, reports "Deploy done." or "Deploy canceled." depending on Cancel,
        /// unlocks the controls and sets every node's colour back to ControlText.
        /// </summary>
        public void OnEndReport()
        {
            int p;
            if (prevnode != null)
            {
                // A "Replaced --> " prefix is left in place so the user can see which reports had
                // text replaced. Any other status prefix is removed.
                if (!prevnode.Text.Contains("Replaced --> "))
                {
                    p = prevnode.Text.IndexOf("--> ");
                    if (p != -1)
                    {
                        prevnode.Text = prevnode.Text.Remove(0, p + "--> ".Length);
                    }
                }
                prevnode.NodeFont = prevfont;
                prevnode.ForeColor = orgforecolor;
                prevnode = null;
            }
            SetLoadingCircle(false);
            // The same wording is used for Get runs as well as deploys.
            string msg = string.Format("Deploy {0}.", Cancel ? "canceled" : "done");
            MessageBox.Show(this, msg, "", MessageBoxButtons.OK, Cancel ? MessageBoxIcon.Warning : MessageBoxIcon.Information);
            buttonDeploy.Enabled = true;
            buttonEdit.Enabled = true;
            buttonSettings.Enabled = true;
            buttonGetAll.Enabled = true;
            buttonReplace.Enabled = true;
            treeViewSSRS.Enabled = true;
            buttonOpenReport.Enabled = true;
            ribbon.Enabled = true;

            // Resets the colour of every node with a depth-first walk from the first root node.
            // An empty tree, left by a failed cube connection, is passed over.
            System.Windows.Forms.TreeNode node = treeViewSSRS.Nodes.Count > 0 ? treeViewSSRS.Nodes[0] : null;
            while (node != null)
            {
                node.ForeColor = Color.FromKnownColor(KnownColor.ControlText);
                node = NextNode(node);
            }

            buttonExit.Text = "Exit";
            buttonExit.Enabled = true;
        }

        /// <summary>
        /// Moves the highlight to currentNode. The previous node gets back its grey colour and
        /// original font, and loses its prefix unless that prefix is "Replaced --&gt; ". Then
        /// currentNode is stored as the new previous node, made bold and black, scrolled into view
        /// and prefixed with "Building --&gt; ".
        /// </summary>
        private void SelectNode(System.Windows.Forms.TreeNode node)
        {
            int p;
            if (prevnode != null)
            {
                prevnode.ForeColor = orgforecolor;
                prevnode.NodeFont = prevfont;
                if (!prevnode.Text.Contains("Replaced --> "))
                {
                    p = prevnode.Text.IndexOf("--> ");
                    if (p != -1)
                    {
                        prevnode.Text = prevnode.Text.Remove(0, p + "--> ".Length);
                    }
                }
            }
            // The font is captured before bolding, so restoring it returns the node to its
            // catalogue look: bold for folders, null (the tree font) for reports.
            prevnode = currentNode;
            prevfont = currentNode.NodeFont;

            currentNode.NodeFont = new Font(treeViewSSRS.Font.FontFamily, treeViewSSRS.Font.Size, FontStyle.Bold);
            currentNode.ForeColor = activecolor;
            currentNode.EnsureVisible();

            p = prevnode.Text.IndexOf("--> ");
            if (p != -1)
            {
                prevnode.Text = prevnode.Text.Remove(0, p + "--> ".Length);
            }
            currentNode.Text = currentNode.Text.Insert(0, fmt_building);
        }

        /// <summary>
        /// Pre-order walk: first child, else next sibling, else the next sibling of the nearest
        /// ancestor that has one. For root → [A, F → [B]], after A comes F, after F comes B, and
        /// after B the climb through F and the root finds no sibling, so the result is null.
        /// </summary>
        private System.Windows.Forms.TreeNode NextNode(System.Windows.Forms.TreeNode node)
        {
            if (node == null) return null;

            if (node.Nodes.Count > 0)
            {
                return node.Nodes[0];
            }
            else if (node.NextNode != null)
            {
                return node.NextNode;
            }
            else
            {
                for (; ; )
                {
                    if (node.Parent == null)
                        break;

                    if (node.Parent.NextNode != null)
                    {
                        return node.Parent.NextNode;
                    }
                    else
                    {
                        node = node.Parent;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Used for single-report runs. It clears prevnode so no earlier highlight gets touched,
        /// then highlights node if it carries a report. A node without a Tag yields null.
        /// </summary>
        public RIReport OnSelectReport(System.Windows.Forms.TreeNode node)
        {
            prevnode = null;
            currentNode = node;
            if (currentNode == null) return null;

            if (currentNode.Tag != null)
            {
                SelectNode(currentNode);
                return (RIReport)currentNode.Tag;
            }
            return null;
        }

        /// <summary>
        /// Starts a full traversal at the first root node and returns the first tagged node,
        /// highlighting it. Folder and placeholder nodes have no Tag and are passed over. An empty
        /// tree yields null.
        /// </summary>
        public RIReport OnFirstReport()
        {
            currentNode = null;
            if (treeViewSSRS.Nodes.Count > 0)
            {
                currentNode = treeViewSSRS.Nodes[0];
            }
            if (currentNode == null) return null;

            do
            {
                if (currentNode.Tag != null)
                {
                    SelectNode(currentNode);
                    return (RIReport)currentNode.Tag;
                }
                currentNode = NextNode(currentNode);
            } while (currentNode != null);

            return null;
        }

        /// <summary>
        /// Continues the walk from currentNode to the next tagged node. Null means the tree is
        /// exhausted, which ends the worker loops.
        /// </summary>
        public RIReport OnNextReport()
        {
            if (currentNode == null) return null;

            for (; ; )
            {
                currentNode = NextNode(currentNode);
                if (currentNode != null)
                {
                    if (currentNode.Tag != null)
                    {
                        SelectNode(currentNode);
                        return (RIReport)currentNode.Tag;
                    }
                }
                else
                {
                    break;
                }
            }
            return null;
        }

        /// <summary>
        /// Cancel is reset before starting. The worker gets the form only as an argument it does
        /// not read.
        /// </summary>
        private void buttonDeployAll_Click(object sender, EventArgs e)
        {
            Cancel = false;
            backgroundWorker.RunWorkerAsync(this);
        }

        /// <summary>
        /// Full deploy on a worker thread. UI work goes through Invoke. Shared data sources and
        /// folders are created once up front, then every tagged node is deployed in tree order.
        /// Cancel is checked before each next report.
        /// </summary>
        private void backgroundWorker_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            Invoke(new StartReport(this.OnStartReport));
            Invoke(new ShowWait(this.OnShowWait), new object[] { true });

            // Root report folder
            string root = "";
            root += Program.settings.TargetReportFolder.Length > 0 ? "/" + Program.settings.TargetReportFolder : "";
            root += RootLocation.Length > 0 ? "/" + RootLocation : "";

            // Data sources and folders must exist on the server before any report is deployed into
            // them.
            Program.ssrs.SSRSCreateSharedDataSources(root);
            Program.ssrs.SSRSCreateFolders();

            Invoke(new ShowWait(this.OnShowWait), new object[] { false });

            RIReport rireport = (RIReport)this.Invoke(new FirstReport(this.OnFirstReport));
            BuildAndDeployReport(rireport, DeploySelectType.DEPLOY);

            for (; ; )
            {
                if (Cancel)
                    break;

                // The traversal runs on the UI thread, because it touches tree nodes; Invoke hands
                // back the RIReport it found.
                rireport = (RIReport)this.Invoke(new NextReport(this.OnNextReport));
                if (rireport == null)
                    break;

                BuildAndDeployReport(rireport, DeploySelectType.DEPLOY);
            };
            Invoke(new EndReport(this.OnEndReport));
        }

        /// <summary>
        /// Deploys only the node passed as argument, with the same preparation as a full deploy:
        /// lock the UI, create data sources and folders, highlight, deploy and unlock. The two
        /// workers that follow differ only in the DeploySelectType they pass.
        /// </summary>
        private void backgroundWorker_DoWork_Select(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            System.Windows.Forms.TreeNode node = (System.Windows.Forms.TreeNode)e.Argument;
            RIReport rireport = (RIReport)node.Tag;

            Invoke(new StartReport(this.OnStartReport));
            Invoke(new ShowWait(this.OnShowWait), new object[] { true });

            // Root report folder
            string root = "";
            root += Program.settings.TargetReportFolder.Length > 0 ? "/" + Program.settings.TargetReportFolder : "";
            root += RootLocation.Length > 0 ? "/" + RootLocation : "";

            Program.ssrs.SSRSCreateSharedDataSources(root);
            Program.ssrs.SSRSCreateFolders();

            Invoke(new ShowWait(this.OnShowWait), new object[] { false });

            Invoke(new SelectReport(this.OnSelectReport), new object[] { node });
            BuildAndDeployReport(rireport, DeploySelectType.DEPLOY);

            Invoke(new EndReport(this.OnEndReport));
        }

        private void backgroundWorkerSubscriptions_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            System.Windows.Forms.TreeNode node = (System.Windows.Forms.TreeNode)e.Argument;
            RIReport rireport = (RIReport)node.Tag;

            Invoke(new StartReport(this.OnStartReport));
            Invoke(new ShowWait(this.OnShowWait), new object[] { true });

            // Root report folder
            string root = "";
            root += Program.settings.TargetReportFolder.Length > 0 ? "/" + Program.settings.TargetReportFolder : "";
            root += RootLocation.Length > 0 ? "/" + RootLocation : "";

            Program.ssrs.SSRSCreateSharedDataSources(root);
            Program.ssrs.SSRSCreateFolders();

            Invoke(new ShowWait(this.OnShowWait), new object[] { false });

            Invoke(new SelectReport(this.OnSelectReport), new object[] { node });
            BuildAndDeployReport(rireport, DeploySelectType.DEPLOY_SUBSCRIPTIONS);

            Invoke(new EndReport(this.OnEndReport));
        }

        private void backgroundWorkerWithoutSubscriptions_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            System.Windows.Forms.TreeNode node = (System.Windows.Forms.TreeNode)e.Argument;
            RIReport rireport = (RIReport)node.Tag;

            Invoke(new StartReport(this.OnStartReport));
            Invoke(new ShowWait(this.OnShowWait), new object[] { true });

            // Root report folder
            string root = "";
            root += Program.settings.TargetReportFolder.Length > 0 ? "/" + Program.settings.TargetReportFolder : "";
            root += RootLocation.Length > 0 ? "/" + RootLocation : "";

            Program.ssrs.SSRSCreateSharedDataSources(root);
            Program.ssrs.SSRSCreateFolders();

            Invoke(new ShowWait(this.OnShowWait), new object[] { false });

            Invoke(new SelectReport(this.OnSelectReport), new object[] { node });
            BuildAndDeployReport(rireport, DeploySelectType.DEPLOY_WITHOUT_SUBSCRIPTIONS);
 
            Invoke(new EndReport(this.OnEndReport));
        }

        /// <summary>
        /// Connects Program.server to the configured cube catalogue with integrated security. Any
        /// existing connection is dropped first, so new settings take effect. Returns true only
        /// when the server reports itself connected; an exception is shown, logged and stops the
        /// progress circle.
        /// </summary>
        private bool connectToCube()
        {
            string catalog = Program.settings.RIOlapDatabase;
            string protectionLevel = "Pkt Privacy";
            string server = Program.settings.RIOlapServer;
            // A server value containing "http" in any case uses Protection Level=Connect; any
            // other server gets Pkt Privacy.
            if (server.ToUpper().Contains("HTTP"))
            {
                protectionLevel = "Connect";
            }
            string strConn = string.Format("Provider=MSOLAP.6;Data Source={0};Integrated Security=SSPI;Protection Level={1};Initial Catalog={2}",
                server,
                protectionLevel,
                catalog);

            try
            {
                if (Program.server.Connected)
                {
                    Program.server.Disconnect();
                };
                Program.server.Connect(strConn);

                if (Program.server.Connected)
                {
                    return true;
                }
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                SetLoadingCircle(false);
                Program.Log(e);
            }
            return false;  // Server not connected
        }

        /// <summary>
        /// Runs on a worker thread. Build first gets the callback, mode and find/replace texts;
        /// then the node shows the deploy status, and Deploy uploads the report. A successful
        /// replacement finally marks the node "Replaced --&gt; ". Errors are logged and turned into
        /// a prompt instead of being rethrown.
        /// </summary>
        private void BuildAndDeployReport(RIReport rireport, DeploySelectType type)
        {
            try
            {
                Console.WriteLine(rireport.rdl);

                rireport.Build(this, new SetBuildStateReport(this.OnSetBuildState), type, search, replace);
                Invoke(new SetBuildStateReport(this.OnSetBuildState), new object[] { BuildState.DEPLOY });
                Program.ssrs.Deploy(rireport, this, new SetBuildStateReport(this.OnSetBuildState), type);
                if (rireport.FindAndReplaced)
                {
                    Invoke(new SetBuildStateReport(this.OnSetBuildState), new object[] { BuildState.FINDANDREPLACED });
                }
            }
            catch (Exception e)
            {
                SetLoadingCircle(false);
                // Answering Yes sets Cancel, so a batch loop stops before its next report. No
                // restarts the progress circle and the run continues.
                if (MessageBox.Show(e.Message + "\r\n\r\nDo you want to cancel ?", "", MessageBoxButtons.YesNo) == DialogResult.Yes)
                {
                    Cancel = true;
                }
                else
                {
                    SetLoadingCircle(true);
                }
                Program.Log(e);
            }
        }

        /// <summary>
        /// The catalogue is reloaded only when the settings dialog returns OK.
        /// </summary>
        private void buttonSettings_Click(object sender, EventArgs e)
        {
            FormReportSettings settings = new FormReportSettings();
            if (settings.ShowDialog() == DialogResult.OK)
            {
                Refresh();
            }
        }


        /// <summary>
        /// Deploys the selected admin node. currentNode is set here too, although OnSelectReport
        /// sets it again in the worker.
        /// </summary>
        private void toolStripMenuItem1_Click(object sender, EventArgs e)
        {
            Cancel = false;
            currentNode = treeViewSSRS.SelectedNode;

            backgroundWorkerSelect.RunWorkerAsync(currentNode);
        }

        private void ToolStripMenuItemDeploySubscriptions_Click(object sender, EventArgs e)
        {
            Cancel = false;
            currentNode = treeViewSSRS.SelectedNode;
            backgroundWorkerSubscriptions.RunWorkerAsync(currentNode);
        }

        private void ToolStripMenuItemDeployWithoutSubscriptions_Click(object sender, EventArgs e)
        {
            Cancel = false;
            currentNode = treeViewSSRS.SelectedNode;
            backgroundWorkerWithoutSubscriptions.RunWorkerAsync(currentNode);
        }

        /// <summary>
        /// Enables the deploy items only for a node tagged with a report, and the two subscription
        /// deploy items only when one of its flags is set. The Deploy item's text names the
        /// report's rdl.
        /// </summary>
        private void contextMenuStrip_Opening(object sender, System.ComponentModel.CancelEventArgs e)
        {
            RIReport rireport = treeViewSSRS.SelectedNode == null ? null : (RIReport)treeViewSSRS.SelectedNode.Tag;
            if (rireport == null)
            {
                toolStripMenuItemDeploy.Enabled = false;
                ToolStripMenuItemDeploySubscriptions.Enabled = false;
                ToolStripMenuItemDeployWithoutSubscriptions.Enabled = false;
            }
            else
            {
                toolStripMenuItemDeploy.Enabled = true;

                if (!rireport.dyn && !rireport.sta && !rireport.alg)
                {
                    ToolStripMenuItemDeploySubscriptions.Enabled = false;
                    ToolStripMenuItemDeployWithoutSubscriptions.Enabled = false;
                }
                else
                {
                    ToolStripMenuItemDeploySubscriptions.Enabled = true;
                    ToolStripMenuItemDeployWithoutSubscriptions.Enabled = true;
                }
                toolStripMenuItemDeploy.Text = string.Format("Deploy {0}", rireport.rdl);
            }
        }

        /// <summary>
        /// The worker only checks the node and Invokes OnOpenReport, so the report window itself is
        /// created on the UI thread.
        /// </summary>
        private void openReportToolStripMenuItem_Click(object sender, System.EventArgs e)
        {
            Cancel = false;
            currentNode = treeViewSSRS.SelectedNode;

            backgroundWorkerOpenReport.RunWorkerAsync(currentNode);
        }

        /// <summary>
        /// Invoke called from the UI thread runs OnOpenReport at once. This path has no check on
        /// the node or its Tag.
        /// </summary>
        private void weergevenRapportToolStripMenuItem_Click(object sender, System.EventArgs e)
        {
            currentNode = treeViewReports.SelectedNode;
            Invoke(new OpenReport(this.OnOpenReport), new object[] { currentNode });
        }

        private void backgroundWorkerOpenReport_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            System.Windows.Forms.TreeNode node = (System.Windows.Forms.TreeNode)e.Argument;
            if (node == null)
                return;

            if (node.Tag == null)
                return;

            Invoke(new OpenReport(this.OnOpenReport), new object[] { node });
        }

        /// <summary>
        /// Cancel is reset before the Get run starts.
        /// </summary>
        private void buttonGetAll_Click(object sender, System.EventArgs e)
        {
            Cancel = false;
            backgroundWorkerGetAll.RunWorkerAsync(this);
        }

        /// <summary>
        /// Downloads every report definition into local files, in tree order. Linked reports (those
        /// with a link) are skipped. A GetReport result of false, from Cancel on the overwrite
        /// prompt, ends the run; a Yes on an error prompt ends it through Cancel.
        /// </summary>
        private void backgroundWorkerGetAll_DoWork(object sender, DoWorkEventArgs e)
        {
            Invoke(new StartReport(this.OnStartReport));
            Invoke(new ShowWait(this.OnShowWait), new object[] { true });

            // Root report folder
            string root = "";
            root += Program.settings.TargetReportFolder.Length > 0 ? "/" + Program.settings.TargetReportFolder : "";
            root += RootLocation.Length > 0 ? "/" + RootLocation : "";

            Invoke(new ShowWait(this.OnShowWait), new object[] { false });

            overwrite = false;
            RIReport rireport = (RIReport)this.Invoke(new FirstReport(this.OnFirstReport));
            // overwrite was reset just before, so each Get run asks again at the first existing
            // file.
            if (rireport.link.Length == 0 && !GetReport(rireport))
            {
                Invoke(new EndReport(this.OnEndReport));
                return;
            }

            for (; ; )
            {
                if (Cancel)
                    break;

                rireport = (RIReport)this.Invoke(new NextReport(this.OnNextReport));
                if (rireport == null)
                    break;

                if (rireport.link.Length == 0 && !GetReport(rireport))
                    break;
            };
            Invoke(new EndReport(this.OnEndReport));
        }

        /// <summary>
        /// Loads the report definition from the server and saves it under rireport.rdl, a path
        /// relative to the working directory. Returns false only when the user picks Cancel on the
        /// overwrite prompt; a missing report, a skipped file and an exception all return true.
        /// </summary>
        private bool GetReport(RIReport rireport)
        {
            try
            {
                Console.WriteLine(rireport.rdl);

                Invoke(new SetBuildStateReport(this.OnSetBuildState), new object[] { BuildState.GET });

                XmlDocument xmldoc = Program.ssrs.Load(rireport, SubscribeType.None);

                if (xmldoc == null)
                {
                    System.Windows.Forms.MessageBox.Show(rireport.rdl + " not found !");
                }
                else if (File.Exists(rireport.rdl) && !overwrite)
                {
                    // Yes saves this file and every later one in the run without asking. No skips
                    // only this file, so the next existing file asks again. Cancel stops the run.
                    DialogResult res = System.Windows.Forms.MessageBox.Show("Bestaat reeds.  Alle rapporten overschrijven ?", "", MessageBoxButtons.YesNoCancel);
                    if (res == DialogResult.Cancel)
                    {
                        return false;
                    }
                    else if (res == DialogResult.Yes)
                    {
                        overwrite = true;
                        xmldoc.Save(rireport.rdl);
                    }
                }
                else
                {
                    xmldoc.Save(rireport.rdl);
                }
            }
            catch (Exception e)
            {
                SetLoadingCircle(false);
                if (MessageBox.Show(e.Message + "\r\n\r\nDo you want to cancel ?", "", MessageBoxButtons.YesNo) == DialogResult.Yes)
                {
                    Cancel = true;
                }
                else
                {
                    SetLoadingCircle(true);
                }
                Program.Log(e);
            }
            return true;
        }

        private void getReportToolStripMenuItem_Click(object sender, System.EventArgs e)
        {
            Cancel = false;
            currentNode = treeViewSSRS.SelectedNode;

            backgroundWorkerGet.RunWorkerAsync(currentNode);
        }

        /// <summary>
        /// Single-report Get: highlights the node, then fetches it unless it is a linked report.
        /// Both branches end with OnEndReport.
        /// </summary>
        private void backgroundWorkerGet_DoWork(object sender, DoWorkEventArgs e)
        {
            System.Windows.Forms.TreeNode node = (System.Windows.Forms.TreeNode)e.Argument;
            RIReport rireport = (RIReport)node.Tag;

            Invoke(new StartReport(this.OnStartReport));
            Invoke(new ShowWait(this.OnShowWait), new object[] { true });

            // Root report folder
            string root = "";
            root += Program.settings.TargetReportFolder.Length > 0 ? "/" + Program.settings.TargetReportFolder : "";
            root += RootLocation.Length > 0 ? "/" + RootLocation : "";

            Invoke(new ShowWait(this.OnShowWait), new object[] { false });

            Invoke(new SelectReport(this.OnSelectReport), new object[] { node });
            overwrite = false;
            if (rireport.link.Length == 0 && !GetReport(rireport))
            {
                Invoke(new EndReport(this.OnEndReport));
                return;
            }
            Invoke(new EndReport(this.OnEndReport));
        }

        /// <summary>
        /// The texts are copied back however the dialog was closed, and they take effect at the
        /// next Build.
        /// </summary>
        private void buttonReplace_Click(object sender, System.EventArgs e)
        {
            FormReplace replacedlg = new FormReplace();
            replacedlg.search = search;
            replacedlg.replace = replace;
            replacedlg.ShowDialog();

            search = replacedlg.search;
            replace = replacedlg.replace;
        }

        /// <summary>
        /// Checked (Overzichten) shows the menu tree, hides the admin controls and shrinks the form
        /// to 400×600. Unchecked shows the admin tree and buttons at 970×715.
        /// </summary>
        private void SetModus(bool overzichten)
        {
            if (overzichten)
            {
                treeViewReports.Visible = true;
                treeViewSSRS.Visible = false;
                buttonDeploy.Visible = false;
                buttonEdit.Visible = false;
                buttonGetAll.Visible = false;
                buttonReplace.Visible = false;
                buttonSettings.Visible = false;
                buttonOpenReport.Visible = false;
                buttonExit.Visible = false;
                // programmatically
                Width = 400;
                Height = 600;
                treeViewReports.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            }
            else
            {
                treeViewReports.Visible = false;
                treeViewSSRS.Visible = true;
                buttonDeploy.Visible = true;
                buttonEdit.Visible = true;
                buttonGetAll.Visible = true;
                buttonReplace.Visible = true;
                buttonSettings.Visible = true;
                buttonOpenReport.Visible = true;
                buttonExit.Visible = true;
                // programmatically
                Width = 970;
                Height = 715;
            }
        }

        private void checkBoxModus_CheckedChanged(object sender, EventArgs e)
        {
            SetModus(checkBoxModus.Checked);
        }

        /// <summary>
        /// Takes the selected node from whichever tree the current mode shows. It does nothing for
        /// no selection or for a folder node.
        /// </summary>
        private void buttonOpenReport_Click(object sender, EventArgs e)
        {
            TreeNode node = null;
            if (checkBoxModus.Checked)
            {
                node = treeViewReports.SelectedNode;
            }
            else
            {
                node = treeViewSSRS.SelectedNode;
            }
            if (node == null)
                return;

            if (node.Tag == null)
                return;

            Invoke(new OpenReport(this.OnOpenReport), new object[] { node });
        }

        /// <summary>
        /// Disables both items for a missing selection or a folder node. The subscriptions item is
        /// enabled only when the report has at least one subscription flag.
        /// </summary>
        private void contextMenuStripReports_Opening(object sender, CancelEventArgs e)
        {
            if (treeViewReports.SelectedNode == null || treeViewReports.SelectedNode.Tag == null)
            {
                weergevenRapportToolStripMenuItem.Enabled = false;
                subscriptionsWeergevenToolStripMenuItem.Enabled = false;
                return;
            }

            RIReport rireport = (RIReport)treeViewReports.SelectedNode.Tag;
            if (rireport == null)
            {
                weergevenRapportToolStripMenuItem.Enabled = false;
                subscriptionsWeergevenToolStripMenuItem.Enabled = false;
                return;
            }

            weergevenRapportToolStripMenuItem.Enabled = true;
            subscriptionsWeergevenToolStripMenuItem.Enabled = true;
            if (!rireport.dyn && !rireport.sta && !rireport.alg)
            {
                subscriptionsWeergevenToolStripMenuItem.Enabled = false;
            }
        }

        private void treeViewSSRS_AfterSelect(object sender, TreeViewEventArgs e)
        {
        }

        /// <summary>
        /// Updates the ribbon buttons for the new selection: a folder node disables them all. On
        /// the SUBSCRIPTIONS tab the subscribe buttons also follow the report's flags, with one
        /// dropdown entry per flag.
        /// </summary>
        private void treeViewReports_AfterSelect(object sender, TreeViewEventArgs e)
        {
            if (e == null || e.Node == null)
                return;

            if (e.Node.Tag == null)
            {
                ribbonButtonSubscribe.Enabled = false;
                ribbonButtonModifySubscription.Enabled = false;
                ribbonButtonOpen.Enabled = false;
            }
            else
            {
                ribbonButtonSubscribe.Enabled = true;
                ribbonButtonModifySubscription.Enabled = true;
                ribbonButtonOpen.Enabled = true;

                // Off the SUBSCRIPTIONS tab the subscribe buttons stay enabled for any report.
                // ribbon_ActiveTabChanged repeats this check when the tab changes without a new
                // selection.
                if (ribbonTabSubscriptions.Active)
                {
                    RIReport rireport = e.Node.Tag as RIReport;
                    if (!rireport.dyn && !rireport.sta && !rireport.alg)
                    {
                        ribbonButtonSubscribe.Enabled = false;
                        ribbonButtonModifySubscription.Enabled = false;
                    }
                    else
                    {
                        ribbonButtonSubscribe.Enabled = true;
                        ribbonButtonModifySubscription.Enabled = true;
                        ribbonButtonDynamic.Enabled = rireport.dyn;
                        ribbonButtonStatic.Enabled = rireport.sta;
                        ribbonButtonAlgemeen.Enabled = rireport.alg;
                    }
                }
            }
        }

        /// <summary>
        /// Double-clicking a report node in the menu tree opens it; folder nodes are ignored.
        /// </summary>
        private void treeViewReports_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            TreeNode node = treeViewReports.SelectedNode;
            if (node == null)
                return;

            if (node.Tag == null)
                return;

            Invoke(new OpenReport(this.OnOpenReport), new object[] { node });
        }

        /// <summary>
        /// F12 toggles between user and admin mode, but only for an administrator. The visible
        /// checkbox tells which mode is active. Refresh then reconnects to the cube, or skips it,
        /// to match the new mode.
        /// </summary>
        private void FormReports_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.F12)
            {
                if (!Program.IsAdministrator())
                {
                    MessageBox.Show("Administrator rechten zijn vereist !", "", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    return;
                }
                // Entering user mode hides the mode checkbox and the system subscriptions button
                // and starts the shutdown poll; leaving it does the reverse.
                if (checkBoxModus.Visible)
                {
                    Program.UserModus = true;
                    checkBoxModus.Visible = false;
                    ribbonButtonSubscriptions.Visible = false;
                    timerShutdown.Start();
                }
                else
                {
                    Program.UserModus = false;
                    checkBoxModus.Visible = true;
                    ribbonButtonSubscriptions.Visible = true;
                    timerShutdown.Stop();
                }
                Refresh();
            }
        }

        /// <summary>
        /// Shows the single FormMonitor created with this form.
        /// </summary>
        private void rapportenMonitorToolStripMenuItem_Click(object sender, EventArgs e)
        {
            monitor.Show();
        }

        private void instellingenToolStripMenuItem_Click(object sender, EventArgs e)
        {
            FormReportSettings settings = new FormReportSettings();
            if (settings.ShowDialog() == DialogResult.OK)
            {
                Refresh();
            }
        }

        private void ribbonButtonSettings_Click(object sender, EventArgs e)
        {
            FormReportSettings settings = new FormReportSettings();
            if (settings.ShowDialog() == DialogResult.OK)
            {
                Refresh();
            }
        }

        private void ribbonButtonMonitor_Click(object sender, EventArgs e)
        {
            monitor.Show();
        }

        /// <summary>
        /// Same node choice as buttonOpenReport_Click, but with no selection or a folder node it
        /// asks the user to select a report.
        /// </summary>
        private void ribbonButtonOpen_Click(object sender, EventArgs e)
        {
            TreeNode node = null;
            if (checkBoxModus.Checked)
            {
                node = treeViewReports.SelectedNode;
            }
            else
            {
                node = treeViewSSRS.SelectedNode;
            }
            if (node == null || node.Tag == null)
            {
                MessageBox.Show("Selecteer een rapport", "", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return;
            }

            Invoke(new OpenReport(this.OnOpenReport), new object[] { node });
        }

        /// <summary>
        /// Shared by all three "Sluiten" ribbon buttons, with the same idle check and cancel
        /// behaviour as buttonExit_Click.
        /// </summary>
        private void ribbonButtonClose_Click(object sender, EventArgs e)
        {
            if (buttonDeploy.Enabled)
            {
                Close();
                return;
            }
            Cancel = true;
            buttonExit.Enabled = false;
            buttonExit.Text = "Canceled";
        }

        /// <summary>
        /// Picks the node by mode and requires a report. OnSubscribeDynReport then checks the dyn
        /// flag. The Statisch and Algemeen handlers differ only in the method they invoke.
        /// </summary>
        private void ribbonButtonDynamic_Click(object sender, EventArgs e)
        {
            TreeNode node = null;
            if (checkBoxModus.Checked)
            {
                node = treeViewReports.SelectedNode;
            }
            else
            {
                node = treeViewSSRS.SelectedNode;
            }
            if (node == null || node.Tag == null)
            {
                MessageBox.Show("Selecteer een rapport", "", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return;
            }

            Invoke(new OpenReport(this.OnSubscribeDynReport), new object[] { node });
        }

        private void ribbonButtonStatic_Click(object sender, EventArgs e)
        {
            TreeNode node = null;
            if (checkBoxModus.Checked)
            {
                node = treeViewReports.SelectedNode;
            }
            else
            {
                node = treeViewSSRS.SelectedNode;
            }
            if (node == null || node.Tag == null)
            {
                MessageBox.Show("Selecteer een rapport", "", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return;
            }

            Invoke(new OpenReport(this.OnSubscribeStaReport), new object[] { node });
        }

        private void ribbonButtonAlgemeen_Click(object sender, EventArgs e)
        {
            TreeNode node = null;
            if (checkBoxModus.Checked)
            {
                node = treeViewReports.SelectedNode;
            }
            else
            {
                node = treeViewSSRS.SelectedNode;
            }
            if (node == null || node.Tag == null)
            {
                MessageBox.Show("Selecteer een rapport", "", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return;
            }

            Invoke(new OpenReport(this.OnSubscribeAlgReport), new object[] { node });
        }

        /// <summary>
        /// Opens the subscription list for the chosen report; OnSubscriptionsReport refuses reports
        /// with no subscription flag.
        /// </summary>
        private void ribbonButtonModifySubscription_Click(object sender, EventArgs e)
        {
            TreeNode node = null;
            if (checkBoxModus.Checked)
            {
                node = treeViewReports.SelectedNode;
            }
            else
            {
                node = treeViewSSRS.SelectedNode;
            }
            if (node == null || node.Tag == null)
            {
                MessageBox.Show("Selecteer een rapport", "", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return;
            }

            Invoke(new OpenReport(this.OnSubscriptionsReport), new object[] { node });
        }

        private void ribbonTabSubscriptions_ActiveChanged(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Unlike the ribbon path, this only returns on a missing node. The context menu's Opening
        /// handler already disabled this item for folder nodes.
        /// </summary>
        private void subscriptionsWeergevenToolStripMenuItem_Click(object sender, EventArgs e)
        {
            currentNode = treeViewReports.SelectedNode;
            if (currentNode == null) return;

            Invoke(new OpenReport(this.OnSubscriptionsReport), new object[] { currentNode });
        }

        /// <summary>
        /// Repeats the selection logic of treeViewReports_AfterSelect when the tab changes, because
        /// switching tabs fires no selection event.
        /// </summary>
        private void ribbon_ActiveTabChanged(object sender, EventArgs e)
        {
            TreeNode node = treeViewReports.SelectedNode;
            if (node == null)
                return;

            if (node.Tag == null)
            {
                ribbonButtonSubscribe.Enabled = false;
                ribbonButtonModifySubscription.Enabled = false;
                ribbonButtonOpen.Enabled = false;
            }
            else
            {
                ribbonButtonSubscribe.Enabled = true;
                ribbonButtonModifySubscription.Enabled = true;
                ribbonButtonOpen.Enabled = true;

                if (ribbonTabSubscriptions.Active)
                {
                    RIReport rireport = node.Tag as RIReport;
                    if (!rireport.dyn && !rireport.sta && !rireport.alg)
                    {
                        ribbonButtonSubscribe.Enabled = false;
                        ribbonButtonModifySubscription.Enabled = false;
                    }
                    else
                    {
                        ribbonButtonSubscribe.Enabled = true;
                        ribbonButtonModifySubscription.Enabled = true;
                        ribbonButtonDynamic.Enabled = rireport.dyn;
                        ribbonButtonStatic.Enabled = rireport.sta;
                        ribbonButtonAlgemeen.Enabled = rireport.alg;
                    }
                }
            }
        }

        /// <summary>
        /// Opens the system-wide subscriptions window modally.
        /// </summary>
        private void ribbonButtonSubscriptions_Click(object sender, EventArgs e)
        {
            FormSystemSubscriptions subscriptions = new FormSystemSubscriptions();
            subscriptions.ShowDialog();
        }

        /// <summary>
        /// Asks Program.ssrs.GetReport for the report's reference, appends it as the query string
        /// of the ReportBuilder application path under TargetServerUrl, and starts IExplore.exe
        /// with that URL. Only a Win32Exception from Process.Start is caught and shown.
        /// </summary>
        private void reportBuilderToolStripMenuItem_Click(object sender, EventArgs e)
        {
            RIReport rireport = (RIReport)treeViewSSRS.SelectedNode.Tag;
            if (rireport == null) return;

            string rdlurl = Program.ssrs.GetReport(rireport, SubscribeType.None);
            string url = string.Format("{0}/ReportBuilder/ReportBuilder_3_0_0_0.application?{1}", Program.settings.TargetServerUrl, rdlurl);

            try
            {
                Process proc = Process.Start("IExplore.exe", url); 
            }
            catch (Win32Exception e1)
            {
                MessageBox.Show(e1.Message);
            }
        }
    }
}
