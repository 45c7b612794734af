/*
 * Loads the report list from the XML file into a tree, connects to the OLAP cube, and deploys
 * reports to SSRS on background workers. Refresh parses the Reports element; SelectFolder
 * recursively adds one tree node per report, tagging it with an RIReport and adding it to
 * lorvator. DistinctFolders then hands the distinct target folders to ssrs. Each worker thread
 * prepares SSRS, then drives the UI through Invoke callbacks that walk the tree in pre-order with
 * the shared cursor currentNode. The shared Cancel flag is checked between reports and is returned
 * to the build and deploy steps.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;
using System.Xml.XPath;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Diagnostics;
using LorvaTor.Report_Access;
using LorvaTor.Manage_Access;
using LorvaTor.Report_Execution;
using MRG.Controls.UI;
using System.Runtime.InteropServices;

namespace LorvaTor
{
    public partial class FormReports : Form
    {
        /// <summary>
        /// The constructor uses these two identifiers to create the COM security manager and obtain
        /// its interface.
        /// </summary>
        public static Guid CLSID_InternetSecurityManager = new Guid("7b8a2d94-0ac9-11d1-896c-00c04fb6bfc4");
        public static Guid IID_IInternetSecurityManager = new Guid("79eac9ee-baf9-11ce-8c82-00aa004ba90b");

        /// <summary>
        /// The zone values count up from 0 so they can index _strZone, e.g. URLZONE_INTRANET is 1
        /// and maps to "Intranet".
        /// </summary>
        public const uint URLZONE_LOCAL_MACHINE = 0;
        public const uint URLZONE_INTRANET = URLZONE_LOCAL_MACHINE + 1;
        public const uint URLZONE_TRUSTED = URLZONE_INTRANET + 1;
        public const uint URLZONE_INTERNET = URLZONE_TRUSTED + 1;
        public const uint URLZONE_UNTRUSTED = URLZONE_INTERNET + 1;

        public const uint URLZONE_ESC_FLAG = 0x100;

        /// <summary>
        /// setZoneMapping passes SZM_CREATE as the flags argument, so each call adds a mapping.
        /// </summary>
        public const uint SZM_CREATE = 0;
        public const uint SZM_DELETE = 1;

        /// <summary>
        /// SelectNode puts this prefix in front of a node's text. The prefix is later removed by
        /// searching for "--&gt; ", so every status prefix must end with that marker.
        /// </summary>
        private const string fmt_building = "Building --> ";

        string[] _strZone = new string[] { "Local Machine", "Intranet", "Trusted", "Internet", "Restricted" };

        /// <summary>
        /// Refresh replaces this with the database that the connected server holds under the
        /// configured name.
        /// </summary>
        Microsoft.AnalysisServices.Database db = new Microsoft.AnalysisServices.Database();

        /// <summary>
        /// Receives its folder set from DistinctFolders, which each worker needs before
        /// SSRSCreateFolders runs.
        /// </summary>
        public SSRS ssrs = new SSRS();

        /// <summary>
        /// Set from the RootLocation attribute of the Reports element and appended after
        /// TargetReportFolder to build every report's root path.
        /// </summary>
        public string RootLocation = "";

        /// <summary>
        /// Filled by SelectFolder in document order, one entry per report node in the tree.
        /// </summary>
        public Collection<RIReport> lorvator = new Collection<RIReport>();

        /// <summary>
        /// The colour a highlighted node is set back to once the highlight moves to the next
        /// report.
        /// </summary>
        private Color orgforecolor = Color.FromKnownColor(KnownColor.GrayText);
        private Color activecolor = Color.Black;

        /// <summary>
        /// Set by the Exit button during a deploy, or when the user answers Yes after a failed
        /// report. The worker loop reads it between reports, and OnSetBuildState returns it.
        /// </summary>
        private bool Cancel;

        public FormReports()
        {
            // The COM object is created from its CLSID, and the interface cast makes the runtime
            // query it for IInternetSecurityManager.
            InitializeComponent();
            Type t = Type.GetTypeFromCLSID(CLSID_InternetSecurityManager);
            _securityManager = Activator.CreateInstance(t);
            _ism = (IInternetSecurityManager)_securityManager;
        }

        /// <summary>
        /// Rebuilds the tree and report list from the XML file. It also reconnects to the cube,
        /// because ArtStruct levels are loaded from the cube database before the tree is filled.
        /// </summary>
        private void Refresh()
        {
            Wait wait = new Wait();
            // State is reset before the file check, so a missing file leaves lorvator empty.
            RootLocation = "";
            lorvator = new Collection<RIReport>();

            if (!File.Exists(Program.xmlfile))
            {
                String msg = string.Format("{0} niet aanwezig !", Program.xmlfile);
                MessageBox.Show(msg);
                return;
            }

            try
            {
                wait.labelWait.Text = "LorvaTor: Loading ...";
                // Centres the wait window over the form, e.g. X 100, form width 954, wait width
                // 300 gives 100 + 327 = 427.
                wait.Location = new Point(Location.X + (Width - wait.Width) / 2, Location.Y + (Height - wait.Height) / 2);
                wait.Show();

                XmlReaderSettings ReaderSettings = new XmlReaderSettings();
                ReaderSettings.IgnoreWhitespace = true;
                ReaderSettings.IgnoreComments = true;
                ReaderSettings.CloseInput = true;

                FileStream fs = File.Open(Program.xmlfile, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                XmlReader reader = XmlReader.Create(fs, ReaderSettings);
                XmlDocument doc = new XmlDocument();
                doc.Load(reader);
                XPathNavigator nav = doc.CreateNavigator();
                // The tree is cleared before the cube connection, so a failed connection leaves an
                // empty tree and no reports to deploy.
                treeView.Nodes.Clear();

                if (!connectToCube())
                {
                    wait.Hide(); return;
                }

                db = Program.server.Databases[Program.settings.RIOlapDatabase];

                Program.MerchStruct = new ArtStruct();
                Program.MerchStruct.LoadLevels(db, "SQL");

                // If the file has no Reports root, navReports is null, and the exception that
                // follows is shown by the catch below.
                XPathNavigator navReports = nav.SelectSingleNode("Reports");
                RootLocation = navReports.GetAttribute("RootLocation", "");

                TreeNode parent = treeView.Nodes.Add("Rapporten");
                SelectFolder(parent, navReports);
                // Must run after SelectFolder, because it reads the lorvator list that
                // SelectFolder fills.
                DistinctFolders();
                parent.ExpandAll();
                parent.EnsureVisible();
                wait.Hide();
            }
            catch (Exception ex)
            {
                wait.Hide();
                MessageBox.Show(ex.Message);
            }

        }

        /// <summary>
        /// Builds the set of target folders: for each distinct root plus folder it adds the folder
        /// and its Dynamisch and Statisch subscription twins. For example, root "/T/R" and folder
        /// "/Sales" give "/T/R/Sales", "/T/R/Subscriptions/Dynamisch/Sales" and
        /// "/T/R/Subscriptions/Statisch/Sales". A second report in the same folder adds nothing.
        /// </summary>
        private void DistinctFolders()
        {
           Dictionary<string, string> folders = new Dictionary<string, string> ();
           string folder;

            foreach (RIReport rireport in lorvator)
            {
                folder =  rireport.root + rireport.folder;
                if (!folders.ContainsKey(folder))
                {
                    folders.Add(folder, folder);
                    folder = string.Format("{0}/Subscriptions/Dynamisch{1}", rireport.root, rireport.folder);
                    folders.Add(folder, folder);
                    folder = string.Format("{0}/Subscriptions/Statisch{1}", rireport.root, rireport.folder);
                    folders.Add(folder, folder);
                }
            }
            ssrs.SetFolders(folders);
        }
        /// <summary>
        /// Exceptions are ignored, so updating the indicator never interrupts the caller, including
        /// the calls made from BuildAndDeployReport on the worker thread.
        /// </summary>
        private void SetLoadingCircle(bool start)
        {
            try
            {
                loadingCircle.Visible = start;
                loadingCircle.Active = start;
            }
            catch (Exception)
            {
            }
        }
        private void FormReports_Load(object sender, EventArgs e)
        {
            // With no OLAP server configured, the settings dialog is shown first so that Refresh
            // has a server to connect to.
            if (Program.settings.RIOlapServer.Length == 0)
            {
                FormSettings formSettings = new FormSettings();
                formSettings.ShowDialog();
            }

            loadingCircle.Visible = false;
            Refresh();
        }
        /// <summary>
        /// Adds this folder's reports as children of node, then recurses into each Folder element.
        /// Reports therefore come before subfolders, and the tree mirrors the XML nesting.
        /// </summary>
        private void SelectFolder(TreeNode node, XPathNavigator navFolder)
        {
            XPathNavigator attrib;

            if (navFolder == null)
                return;

            if (node == null)
                return;

            XPathNodeIterator nodeIterReport = navFolder.Select("Report");

            if (nodeIterReport != null)
            {
                while (nodeIterReport.MoveNext())
                {
                    string rdl = "";
                    string dynamisch = "";
                    string statisch = "";
                    string link = "";

                    // A report whose rdl element names a missing file is skipped entirely: it gets
                    // no tree node and no entry in lorvator.
                    attrib = nodeIterReport.Current.SelectSingleNode("rdl");
                    if (attrib != null)
                    {
                        rdl = attrib.Value;
                        if (!File.Exists(rdl))
                            continue;
                    }

                    // A link replaces any rdl value: the file name is the last path segment plus
                    // ".rdl". For example, "/A/B/Sales" has its last slash at 4, so pos 5 gives
                    // "Sales.rdl"; with no slash the whole link is used.
                    attrib = nodeIterReport.Current.SelectSingleNode("link");
                    if (attrib != null)
                    {
                        link = attrib.Value;
                        int pos = link.LastIndexOf("/");
                        if (pos == -1) pos = 0; else pos++;
                        rdl = link.Substring(pos) + ".rdl";
                    }

                    attrib = nodeIterReport.Current.SelectSingleNode("Subscription");
                    if (attrib != null)
                    {
                        // The attributes count only when their value is "yes" in any letter case;
                        // a missing attribute yields an empty string.
                        dynamisch = attrib.GetAttribute("dynamisch", "");
                        statisch = attrib.GetAttribute("statisch", "");
                    }

                    // The label is built from the flags, e.g. both set gives "x.rdl
                    // [Subscription: dyn, sta]" and only statisch gives "x.rdl  [Subscription: ,
                    // sta]".
                    string text = rdl;
                    if (dynamisch.ToLower() == "yes" || statisch.ToLower() == "yes")
                        text += "  [Subscription: ";

                    bool dyn = false;
                    bool sta = false;
                    if (dynamisch.ToLower() == "yes")
                    {
                        text += "dyn";
                        dyn = true;
                    }
                    if (dynamisch.ToLower() == "yes" || statisch.ToLower() == "yes")
                        text += ", ";
                    if (statisch.ToLower() == "yes")
                    {
                        text += "sta";
                        sta = true;
                    }
                    if (dynamisch.ToLower() == "yes" || statisch.ToLower() == "yes")
                        text += "]";

                    if (link.Length > 0)
                        text += string.Format("[Link: {0}]", link);

                    // Builds the folder path from the node's ancestors, leaving out the top
                    // "Rapporten" node. A report under A/B gets "/A/B"; one directly under the top
                    // node gets "".
                    string folder = "";
                    TreeNode n;
                    for (n = node; n != null; n = n.Parent)
                    {
                        if (n.Parent == null)
                            break;

                        folder = folder.Insert(0, "/" + n.Text);
                    }

                    string root = "";
                    // For example, TargetReportFolder "T" and RootLocation "R" give "/T/R"; when
                    // both are empty the root is "".
                    root += Program.settings.TargetReportFolder.Length > 0 ? "/" + Program.settings.TargetReportFolder : "";
                    root += RootLocation.Length > 0 ? "/" + RootLocation : "";

                    TreeNode newnode = node.Nodes.Add(text);
                    RIReport rireport = new RIReport(root, rdl, folder, link, dyn, sta);
                    newnode.Tag = rireport;
                    lorvator.Add(rireport);
                }
            }

            XPathNodeIterator nodeIterFolder = navFolder.Select("Folder");

            if (nodeIterFolder == null)
                return;

            while (nodeIterFolder.MoveNext())
            {
                // An empty spacer node goes before each folder. Spacers and folder nodes have no
                // Tag, so the report walks and the context menu pass over them.
                node.Nodes.Add("");
                string location = nodeIterFolder.Current.GetAttribute("Location", "");
                TreeNode newnode = node.Nodes.Add(location);
                newnode.NodeFont = new Font(treeView.Font.FontFamily, treeView.Font.Size, FontStyle.Bold);
                SelectFolder(newnode, nodeIterFolder.Current);
            }
        }

        /// <summary>
        /// A disabled Deploy button means a deploy is running (OnStartReport disables it). In that
        /// case Exit only sets Cancel, and the worker stops after the current report.
        /// </summary>
        private void buttonExit_Click(object sender, EventArgs e)
        {
            if (buttonDeploy.Enabled == true)
                Close();
            else
            {
                Cancel = true;
                buttonExit.Enabled = false;
                buttonExit.Text = "Canceled";
            }
        }

        private void buttonEdit_Click(object sender, EventArgs e)
        {
            // Blocks the UI until the editor closes, then reloads. The relative file name is
            // resolved against the process working directory.
            Process process = Process.Start("notepad", "LorvaTor.xml");
            process.WaitForExit();
            Refresh();
        }

        public delegate bool SetBuildStateReport(BuildState state);

        /// <summary>
        /// Runs on the UI thread through Invoke. It swaps the current node's status prefix, e.g.
        /// "Building --&gt; x.rdl" with DEPLOY becomes "Deploying --&gt; x.rdl". A state not listed
        /// gives an empty prefix and simply strips the old one. Returning Cancel lets the caller
        /// stop early.
        /// </summary>
        bool OnSetBuildState(BuildState state)
        {
            string st = "";
            switch (state)
            {
                case BuildState.DYNAMISCH:
                    st = "Building dynamisch --> ";
                    break;
                case BuildState.STATISCH:
                    st = "Building statisch --> ";
                    break;
                case BuildState.DEPLOY:
                    st = "Deploying --> ";
                    break;
                case BuildState.DEPLOY_DYNAMISCH:
                    st = "Deploying Subscription Dyn --> ";
                    break;
                case BuildState.DEPLOY_STATISCH:
                    st = "Deploying Subscription Sta --> ";
                    break;
            }
            int pos = currentNode.Text.IndexOf("--> ");
            if (pos != -1)
                currentNode.Text = currentNode.Text.Remove(0, pos + "--> ".Length);

            currentNode.Text = currentNode.Text.Insert(0, st);
            currentNode.EnsureVisible();
            return Cancel;
        }

        public delegate void StartReport();

        /// <summary>
        /// Locks every input except the Exit button, which now works as Cancel, and maps the report
        /// server into the Intranet zone before any deploy call.
        /// </summary>
        public void OnStartReport()
        {
            buttonDeploy.Enabled = false;
            buttonEdit.Enabled = false;
            buttonSettings.Enabled = false;
            treeView.Enabled = false;
            buttonExit.Text = "Cancel";
            setZoneMapping();

            SetLoadingCircle(true);
        }

        public delegate void ShowWait(bool show);
        /// <summary>
        /// The wait window shown during SSRS preparation, kept as a field so the later false call
        /// can hide it.
        /// </summary>
        Wait wait;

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

        public IInternetSecurityManager _ism;
        public object _securityManager;

        // Source: http://msdn.microsoft.com/en-us/library/ms537025(VS.85).aspx

        // Source: http://stackoverflow.com/questions/518039/c-sharp-how-to-make-iesecuritymanager-trust-a-url
        void setZoneMapping()
        {
            var pattern = Program.settings.TargetServerUrl;
            try
            {
                if (_ism.SetZoneMapping(URLZONE_INTRANET, "http://localhost", SZM_CREATE) == 0)
                    Console.WriteLine("Pattern \"http://localhost\" successfully added to " + _strZone[URLZONE_INTRANET] + " zone.");

                if (_ism.SetZoneMapping(URLZONE_INTRANET, pattern, SZM_CREATE) == 0)
                    Console.WriteLine("Pattern \"" + pattern + "\" successfully added to " + _strZone[URLZONE_INTRANET] + " zone.");
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        public delegate void EndReport();

        /// <summary>
        /// Runs on the UI thread after every deploy path: it strips the last node's status and
        /// highlight, reports done or canceled, re-enables the inputs and resets every node's
        /// colour in one pre-order walk.
        /// </summary>
        public void OnEndReport()
        {
            if (prevnode != null)
            {
                int pos = prevnode.Text.IndexOf("--> ");
                if (pos != -1)
                    prevnode.Text = prevnode.Text.Remove(0, pos + "--> ".Length);

                prevnode.NodeFont = prevfont;
                prevnode.ForeColor = orgforecolor;
                prevnode = null;
            }

            SetLoadingCircle(false);

            string msg = string.Format("Deploy {0}.", Cancel ? "canceled" : "done");

            MessageBox.Show(this, msg, "", MessageBoxButtons.OK, Cancel ? MessageBoxIcon.Warning : MessageBoxIcon.Information);

            if (treeView.Nodes.Count > 0)
                treeView.Nodes[0].EnsureVisible();
            buttonDeploy.Enabled = true;
            buttonEdit.Enabled = true;
            buttonSettings.Enabled = true;
            treeView.Enabled = true;

            // Walks every node in pre-order to reset its colour. An empty tree is passed over.
            TreeNode node = treeView.Nodes.Count > 0 ? treeView.Nodes[0] : null;
            while (node != null)
            {
                node.ForeColor = Color.FromKnownColor(KnownColor.ControlText);

                node = NextNode(node);
            }

            buttonExit.Text = "Exit";
            buttonExit.Enabled = true;
        }

        /// <summary>
        /// The node currently highlighted and the font it had before being bolded, so both can be
        /// restored.
        /// </summary>
        private TreeNode prevnode = null;
        private Font prevfont = null;

        /// <summary>
        /// Highlights currentNode, not the parameter; callers set currentNode first. It first
        /// restores the previously highlighted node's colour, font and text.
        /// </summary>
        private void SelectNode(TreeNode node)
        {
            if (prevnode != null)
            {
                prevnode.ForeColor = orgforecolor;
                prevnode.NodeFont = prevfont;

                int pos = prevnode.Text.IndexOf("--> ");
                if (pos != -1)
                    prevnode.Text = prevnode.Text.Remove(0, pos + "--> ".Length);
            }
            prevnode = currentNode;
            prevfont = currentNode.NodeFont;
            currentNode.NodeFont = new Font(treeView.Font.FontFamily, treeView.Font.Size, FontStyle.Bold);
            currentNode.ForeColor = activecolor;
            currentNode.EnsureVisible();

            currentNode.Text = currentNode.Text.Insert(0, fmt_building);
        }
        /// <summary>
        /// Returns the next node in pre-order: first child, else next sibling, else the next
        /// sibling of the nearest ancestor that has one. For example, the last report in folder A
        /// leads to A's next sibling; the last node overall gives null.
        /// </summary>
        private TreeNode NextNode(TreeNode node)
        {
            if (node == null)
                return null;

            if (node.Nodes.Count > 0)
                return node.Nodes[0];

            if (node.NextNode != null)
                return node.NextNode;

            while (node.Parent != null)
            {
                if (node.Parent.NextNode != null)
                    return node.Parent.NextNode;
                node = node.Parent;
            }

            return null;
        }

        public delegate RIReport SelectReport(TreeNode node);

        /// <summary>
        /// Clears prevnode first, so a single-report deploy never restores a node from an earlier
        /// run. An untagged node returns null and is not highlighted.
        /// </summary>
        public RIReport OnSelectReport(TreeNode node)
        {
            prevnode = null;
            currentNode = node;
            if (currentNode == null)
                return null;

            if (currentNode.Tag != null)
            {
                SelectNode(currentNode);
                return (RIReport)currentNode.Tag;
            }

            return null;

        }

        public delegate RIReport FirstReport();

        /// <summary>
        /// Starts at the top node and walks forward to the first node that carries a report. It
        /// returns null when the tree holds no reports.
        /// </summary>
        public RIReport OnFirstReport()
        {
            currentNode = null;

            if (treeView.Nodes.Count > 0)
                currentNode = treeView.Nodes[0];

            if (currentNode == null)
                return null;

            do
            {
                if (currentNode.Tag != null)
                {
                    SelectNode(currentNode);
                    return (RIReport)currentNode.Tag;
                }
                currentNode = NextNode(currentNode);

            }
            while (currentNode != null);

            return null;
        }

        public delegate RIReport NextReport();

        /// <summary>
        /// Continues the walk from currentNode, so it relies on OnFirstReport or an earlier call
        /// having set the cursor.
        /// </summary>
        public RIReport OnNextReport()
        {
            if (currentNode == null)
                return null;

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
                    break;

            }

            return null;
        }

        private void buttonDeployAll_Click(object sender, EventArgs e)
        {
            Cancel = false;
            backgroundWorker.RunWorkerAsync(this);
        }

        /// <summary>
        /// Worker thread: every UI change goes through Invoke. SSRS is prepared in order: init,
        /// shared data sources under the computed root, then folders. The loop checks Cancel before
        /// fetching each next report, so the report in progress always finishes.
        /// </summary>
        private void backgroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            Invoke(new StartReport(OnStartReport));
            Invoke(new ShowWait(OnShowWait), true);

            string root = "";
            root += Program.settings.TargetReportFolder.Length > 0 ? "/" + Program.settings.TargetReportFolder : "";
            root += RootLocation.Length > 0 ? "/" + RootLocation : "";

            ssrs.SSRSInit();
            ssrs.SSRSCreateSharedDataSources(root);
            ssrs.SSRSCreateFolders();

            Invoke(new ShowWait(OnShowWait), false);

            RIReport rireport = (RIReport)Invoke(new FirstReport(OnFirstReport));

            BuildAndDeployReport(rireport, DeploySelectType.DEPLOY);

            for (; ; )
            {
                if (Cancel)
                    break;

                rireport = (RIReport)Invoke(new NextReport(OnNextReport));

                if (rireport == null)
                    break;

                BuildAndDeployReport(rireport, DeploySelectType.DEPLOY);

            }

            Invoke(new EndReport(OnEndReport));
        }

        private void backgroundWorker_DoWork_Select(object sender, DoWorkEventArgs e)
        {
            // The argument is the selected node; the context menu enables this path only when that
            // node carries an RIReport.
            TreeNode node = (TreeNode)e.Argument;
            RIReport rireport = (RIReport)node.Tag;

            Invoke(new StartReport(OnStartReport));
            Invoke(new ShowWait(OnShowWait), true);

            string root = "";
            root += Program.settings.TargetReportFolder.Length > 0 ? "/" + Program.settings.TargetReportFolder : "";
            root += RootLocation.Length > 0 ? "/" + RootLocation : "";

            ssrs.SSRSInit();
            ssrs.SSRSCreateSharedDataSources(root);
            ssrs.SSRSCreateFolders();

            Invoke(new ShowWait(OnShowWait), false);

            // Only highlights the node; the report itself was already taken from its Tag.
            Invoke(new SelectReport(OnSelectReport), node);
            BuildAndDeployReport(rireport, DeploySelectType.DEPLOY);

            Invoke(new EndReport(OnEndReport));
        }
        private void backgroundWorkerSubscriptions_DoWork(object sender, DoWorkEventArgs e)
        {
            TreeNode node = (TreeNode)e.Argument;
            RIReport rireport = (RIReport)node.Tag;

            Invoke(new StartReport(OnStartReport));
            Invoke(new ShowWait(OnShowWait), true);

            string root = "";
            root += Program.settings.TargetReportFolder.Length > 0 ? "/" + Program.settings.TargetReportFolder : "";
            root += RootLocation.Length > 0 ? "/" + RootLocation : "";

            ssrs.SSRSInit();
            ssrs.SSRSCreateSharedDataSources(root);
            ssrs.SSRSCreateFolders();

            Invoke(new ShowWait(OnShowWait), false);

            Invoke(new SelectReport(OnSelectReport), node);
            // Same sequence as the single-report deploy, but with the subscriptions mode passed to
            // build and deploy.
            BuildAndDeployReport(rireport, DeploySelectType.DEPLOY_SUBSCRIPTIONS);

            Invoke(new EndReport(OnEndReport));
        }
        private void backgroundWorkerWithoutSubscriptions_DoWork(object sender, DoWorkEventArgs e)
        {
            TreeNode node = (TreeNode)e.Argument;
            RIReport rireport = (RIReport)node.Tag;

            Invoke(new StartReport(OnStartReport));
            Invoke(new ShowWait(OnShowWait), true);

            string root = "";
            root += Program.settings.TargetReportFolder.Length > 0 ? "/" + Program.settings.TargetReportFolder : "";
            root += RootLocation.Length > 0 ? "/" + RootLocation : "";

            ssrs.SSRSInit();
            ssrs.SSRSCreateSharedDataSources(root);
            ssrs.SSRSCreateFolders();

            Invoke(new ShowWait(OnShowWait), false);

            Invoke(new SelectReport(OnSelectReport), node);
            // Same sequence again, with the without-subscriptions mode.
            BuildAndDeployReport(rireport, DeploySelectType.DEPLOY_WITHOUT_SUBSCRIPTIONS);

            Invoke(new EndReport(OnEndReport));
        }
        /// <summary>
        /// Connects the shared server with an MSOLAP connection string. A data source containing
        /// "HTTP" in any case, such as an HTTP pump address, switches the protection level from
        /// "Pkt Privacy" to "Connect". It returns false on an exception or when the server does not
        /// report being connected.
        /// </summary>
        private bool connectToCube()
        {
            string catalog = Program.settings.RIOlapDatabase;
            string protectionLevel = "Pkt Privacy";
            string datasource = Program.settings.RIOlapServer;

            if (datasource.ToUpper().Contains("HTTP"))
                protectionLevel = "Connect";
 
            string connectionString = "Provider=MSOLAP.4;Cache Authentication=False;Persist Security Info=True;User ID='';Initial Catalog="
                                + catalog
                                + ";Data Source=" + datasource
                                + ";Impersonation Level=Impersonate;Location=;Mode=ReadWrite;Protection Level=" + protectionLevel
                                + ";Auto Synch Period=20000;Default Isolation Mode=0;Default MDX Visual Mode=0;MDX Compatibility=0;MDX Unique Name Style=0;Non Empty Threshold=0;SQLQueryMode=Calculated;Safety Options=2;Secured Cell Value=0;SQL Compatibility=0;Compression Level=0;Real Time Olap=False;Packet Size=4096";
            try
            {
                // An existing connection is dropped first so that changed settings take effect.
                if (Program.server.Connected)
                    Program.server.Disconnect();

                Program.server.Connect(connectionString);

                if (Program.server.Connected)              
                    return true;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                SetLoadingCircle(false);
            }
            return false;
        }

        /// <summary>
        /// Runs on the worker thread. Build receives the status callback, and the DEPLOY status is
        /// set before ssrs.Deploy. On any exception the user chooses: Yes sets Cancel so the loop
        /// ends; No restarts the indicator and the caller moves on.
        /// </summary>
        void BuildAndDeployReport(RIReport rireport, DeploySelectType type)
        {
            try
            {
                Console.WriteLine(rireport.rdl);
                rireport.Build(this, new SetBuildStateReport(OnSetBuildState), type);

                Invoke(new SetBuildStateReport(OnSetBuildState), BuildState.DEPLOY);
                ssrs.Deploy(rireport, this, new SetBuildStateReport(OnSetBuildState), type);
            }
            catch (Exception ex)
            {
                SetLoadingCircle(false);
                if (MessageBox.Show(ex.Message + "\r\n\r\nDo you want to cancel ?", "", MessageBoxButtons.YesNo) == DialogResult.Yes)
                {
                    Cancel = true;
                }
                else
                    SetLoadingCircle(true);
            }
        }
        private void buttonSettings_Click(object sender, EventArgs e)
        {
            FormSettings formSettings = new FormSettings();
            formSettings.ShowDialog();
            // Reloads afterwards so that changed server or folder settings are applied to the tree
            // and the cube connection.
            Refresh();
        }

        /// <summary>
        /// Shared cursor: set by the menu handlers and the report walks, then read by SelectNode
        /// and OnSetBuildState to know which node to update.
        /// </summary>
        TreeNode currentNode = null;

        private void toolStripMenuItem1_Click(object sender, EventArgs e)
        {
            Cancel = false;
            // The selection is stored before the worker starts, and the same node is passed to it
            // as its argument.
            currentNode = treeView.SelectedNode;

            backgroundWorkerSelect.RunWorkerAsync(currentNode);
        }

        private void ToolStripMenuItemDeploySubscriptions_Click(object sender, EventArgs e)
        {
            Cancel = false;
            currentNode = treeView.SelectedNode;

            backgroundWorkerSubscriptions.RunWorkerAsync(currentNode);
        }

        private void ToolStripMenuItemDeployWithoutSubscriptions_Click(object sender, EventArgs e)
        {
            Cancel = false;
            currentNode = treeView.SelectedNode;

            backgroundWorkerWithoutSubscriptions.RunWorkerAsync(currentNode);
        }

        /// <summary>
        /// Enables the items from the selected node's Tag. Folders, spacers and the top node have
        /// no Tag, so all items are disabled for them. The subscription items need dyn or sta. The
        /// first item's text shows the report file name.
        /// </summary>
        private void contextMenuStrip_Opening(object sender, CancelEventArgs e)
        {
            RIReport rireport = treeView.SelectedNode != null ? (RIReport)treeView.SelectedNode.Tag : null;
            if (rireport == null)
            {
                toolStripMenuItemDeploy.Enabled = false;
                ToolStripMenuItemDeploySubscriptions.Enabled = false;
                ToolStripMenuItemDeployWithoutSubscriptions.Enabled = false;
                return;
            }

            toolStripMenuItemDeploy.Enabled = true;

            if (!rireport.dyn && !rireport.sta)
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
}
