/*
 * Runs LorvaTor's start-up, settings dialog, report build and deploy against copies of the test
 * reports in a new temporary folder, which is the current directory during each test. The
 * constructor copies the data, loads Settings.xml into Program.settings and sets a merchandise
 * structure of three levels, which the build turns into fields and query levels; Dispose restores
 * the directory and deletes the folder. Build drives RIReport.Build as FormReports does and
 * collects the build states it reports. The built files under the report's BIN folders are read
 * back as XML with the RDL namespace bound to the prefix "d". ReportServer is an HTTP listener in
 * the test process that records SOAP requests and answers with a canned response or a fault, so
 * the deploy tests can check the calls made.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using LorvaTor;
using Xunit;

// LorvaTor's start (LorvaTor.xml and Settings.xml into the trees and settings), the settings round trip,
// the build of a report into its variants (RIReport through RdlReport), search and replace, and the deploy
// up to its SOAP calls, which a listener on this machine records and answers (with a fault, unless a test gives an answer).
// Data: tests/lorvator/reports (LorvaTor.xml, Settings.xml, Verkoop.rdl, Voorraad.rdl).
[Collection("Console")]
public class LorvaTorTests : IDisposable
{
    /// <summary>
    /// A unique folder per instance, so no test sees the built files of another.
    /// </summary>
    readonly string folder = Path.Combine(Path.GetTempPath(), "lorvator-" + Guid.NewGuid().ToString("N"));
    readonly string current = Directory.GetCurrentDirectory();

    public LorvaTorTests()
    {
        // Walks up from the output folder until the test data is found; TrimEnd makes
        // GetDirectoryName drop the last folder instead of just the trailing slash.
        string root = AppDomain.CurrentDomain.BaseDirectory;
        while (!Directory.Exists(Path.Combine(root, "tests", "lorvator", "reports")))
            root = Path.GetDirectoryName(root.TrimEnd('/'));
        Directory.CreateDirectory(folder);
        foreach (string file in Directory.GetFiles(Path.Combine(root, "tests", "lorvator", "reports")))
            File.Copy(file, Path.Combine(folder, Path.GetFileName(file)));
        // The relative names used below, such as "Verkoop.rdl" and "bin", resolve against this
        // folder.
        Directory.SetCurrentDirectory(folder);

        Program.settings = new XmlSettings();
        Program.settings.Load();
        Program.ssrs = new SSRS();
        Program.UserModus = true;
        // Three levels in this order; the deploy asserts expect a field per level and the body on
        // the last one, Subgroep.
        Program.MerchStruct = new ArtStruct();
        foreach (string level in new[] { "Sector", "Hoofdgroep", "Subgroep" })
        {
            ArtStruct art = new ArtStruct();
            art.description = level;
            Program.MerchStruct.Levels.Add(art);
        }
    }

    public void Dispose()
    {
        // The working directory is restored before the folder goes, so the process is not left in
        // a deleted directory.
        Directory.SetCurrentDirectory(current);
        Directory.Delete(folder, true);
    }

    static object Field(object o, string name)
    {
        return o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);
    }

    /// <summary>
    /// DeclaredOnly with NonPublic finds the type's own private method, so "Refresh" reaches the
    /// form's method and not the public Control.Refresh; an overloaded name would throw
    /// AmbiguousMatchException.
    /// </summary>
    static object Call(object o, string name, params object[] args)
    {
        return o.GetType().GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly).Invoke(o, args);
    }

    static XmlDocument Rdl(string file)
    {
        XmlDocument doc = new XmlDocument();
        doc.Load(file);
        return doc;
    }

    /// <summary>
    /// RDL elements sit in a default namespace, and XPath needs a prefix to match them; taking the
    /// URI from the root element works for any RDL schema version.
    /// </summary>
    static XmlNamespaceManager Ns(XmlDocument doc)
    {
        XmlNamespaceManager ns = new XmlNamespaceManager(doc.NameTable);
        ns.AddNamespace("d", doc.DocumentElement.NamespaceURI);
        return ns;
    }

    /// <summary>
    /// The names come in document order; an element without a Name attribute adds an empty string.
    /// </summary>
    static List<string> Names(XmlDocument doc, string xpath)
    {
        List<string> names = new List<string>();
        foreach (XmlElement e in doc.SelectNodes(xpath, Ns(doc)))
            names.Add(e.GetAttribute("Name"));
        return names;
    }

    /// <summary>Builds a report the way FormReports does: the form answers the build states (false: go on).</summary>
    static List<BuildState> Build(RIReport report, DeploySelectType type, string search = null, string replace = null)
    {
        List<BuildState> states = new List<BuildState>();
        using (Form form = new Form())
        {
            // Reading Handle forces the form's window to be created before Build receives the
            // form.
            IntPtr handle = form.Handle;
            // Each state is recorded and false is returned, so the build always goes on.
            report.Build(form, new FormReports.SetBuildStateReport(s => { states.Add(s); return false; }), type, search, replace);
        }
        return states;
    }

    static RIReport Verkoop()
    {
        // Dynamic and static flags set, general not, so a full deploy builds the dynamic and
        // static variants.
        return new RIReport("/RI/Winkel", "Verkoop.rdl", "/Verkoop", "", true, true, false);
    }

    [Fact]
    public void StartReadsCatalogueAndSettingsIntoTheTrees()
    {
        // Values from the copied Settings.xml, read by the constructor's Load.
        Assert.Equal("http://localhost:1/ReportServer", Program.settings.TargetServerUrl);
        Assert.Equal(RibbonOrbStyle.Office_2013, Program.settings.RibbonStyle);
        Assert.False(Program.settings.ReportMonitor);
        Assert.Equal(32768, Program.settings.RequestLength);

        using (FormReports form = new FormReports())
        {
            // The private Refresh fills both trees from LorvaTor.xml and the report catalogue.
            Call(form, "Refresh");
            TreeView menus = (TreeView)Field(form, "treeViewReports");
            TreeView catalogue = (TreeView)Field(form, "treeViewSSRS");

            TreeNode menuRoot = menus.Nodes[0];
            Assert.Equal("Rapporten LORROLIO", menuRoot.Text);
            Assert.Equal(new[] { "Verkoop", "Logistiek" }, new[] { menuRoot.Nodes[0].Text, menuRoot.Nodes[1].Text });
            RIReport oost = (RIReport)menuRoot.Nodes[0].Nodes[1].Tag;
            Assert.Equal("Verkoop Oost", oost.caption);
            Assert.Equal("/Verkoop/Verkoop", oost.link);
            Assert.Equal("/Oost", oost.folder);
            // Without a Name, the menu shows the file name without ".rdl".
            Assert.Equal("Voorraad", ((RIReport)menuRoot.Nodes[1].Nodes[0].Tag).caption);

            TreeNode verkoop = catalogue.Nodes[0].Nodes[1].Nodes[0];
            // Each set subscription flag is listed with a trailing ", ", so the text ends in ",
            // ]".
            Assert.Equal("Verkoop.rdl  [Subscription: dyn, sta, ]", verkoop.Text);
            RIReport report = (RIReport)verkoop.Tag;
            Assert.Equal("/RI/Winkel", report.root);
            Assert.True(report.dyn && report.sta && !report.alg);
            Assert.Equal("Verkoop per artikelgroep", report.caption);
            Collection<RIReport> reports = (Collection<RIReport>)form.GetType().GetField("lorvator").GetValue(form);
            // Three reports in all, which includes the linked Verkoop Oost.
            Assert.Equal(3, reports.Count);
        }
    }

    [Fact]
    public void SettingsDialogSavesWhatTheNextStartReads()
    {
        using (FormReportSettings dialog = new FormReportSettings())
        {
            // Show runs the dialog's load, which fills the controls from Program.settings.
            dialog.Show();
            Assert.Equal("localhost\\ACA", dialog.textBoxAnalysisServer.Text);
            ComboBox style = (ComboBox)Field(dialog, "comboBoxRibbonStyle");
            Assert.Equal(2, style.SelectedIndex);
            style.SelectedIndex = 1;
            dialog.textBoxSSRSTargetReportFolder.Text = "Rapporten";
            // The OK handler writes Settings.xml, which the next XmlSettings reads back.
            Call(dialog, "buttonOK_Click", dialog, EventArgs.Empty);
        }

        XmlSettings next = new XmlSettings();
        Assert.True(next.Load());
        // Index 1 in the style list gives Office_2010, just as index 2 gave Office_2013.
        Assert.Equal(RibbonOrbStyle.Office_2010, next.RibbonStyle);
        Assert.Equal("Rapporten", next.TargetReportFolder);
        // Settings the dialog left alone survive the round trip.
        Assert.Equal("NA Retail", next.RIOlapDatabase);
        Assert.Equal(32768, next.RequestLength);
    }

    [Fact]
    public void DeployBuildsEveryVariantOfTheReport()
    {
        RIReport report = Verkoop();
        // States come in the order the variants are built, dynamic before static, and none for
        // general.
        Assert.Equal(new List<BuildState> { BuildState.DYNAMISCH, BuildState.STATISCH }, Build(report, DeploySelectType.DEPLOY));

        // The report: data sources on the configured servers, a field and a member property per
        // merchandise level, the body on the lowest level.
        XmlDocument built = Rdl(Path.Combine(report.BIN, "Verkoop.rdl"));
        XmlNamespaceManager ns = Ns(built);
        Assert.Equal("Data Source=localhost\\ACA;Initial Catalog=\"NA Retail\"",
            built.SelectSingleNode("//d:DataSource[@Name='DataSource1']//d:ConnectString", ns).InnerText);
        Assert.Equal("Data Source=localhost\\RE;Initial Catalog=\"RE Retail\"",
            built.SelectSingleNode("//d:DataSource[@Name='RE']//d:ConnectString", ns).InnerText);
        Assert.Equal(new List<string> { "Sector", "Hoofdgroep", "Subgroep", "Omzet" }, Names(built, "//d:DataSet[@Name='DataSet1']//d:Field"));
        string query = built.SelectSingleNode("//d:DataSet[@Name='DataSet1']//d:CommandText", ns).InnerText;
        Assert.Contains("[Brand Model].[Merchandise Structure].[Hoofdgroep].[Omschrijving],", query);
        Assert.DoesNotContain("[Artikelgroep].[Omschrijving]", query);
        Assert.Equal("=Fields!Subgroep.Value", built.SelectSingleNode("//d:Textbox[@Name='Groep']/d:Value", ns).InnerText);
        // The flat variant is a byte-for-byte copy of the regular build.
        Assert.Equal(File.ReadAllText(Path.Combine(report.BIN, "Verkoop.rdl")), File.ReadAllText(Path.Combine(report.BINFLAT, "Verkoop.rdl")));

        // Dynamic: the dynamic period parameters and data sets, DataSet1 filtered on the period.
        XmlDocument dyn = Rdl(Path.Combine(report.BINDYN, "Verkoop.rdl"));
        Assert.Equal(new List<string> { "FilterDynPeriod", "DynPeriod", "vadatum", "tmdatum" }, Names(dyn, "//d:ReportParameter"));
        Assert.Equal(new List<string> { "Vestigingen", "DataSet1", "TmDefault", "VaDefault", "DynPeriod" }, Names(dyn, "//d:DataSet"));
        Assert.Equal(new List<string> { "vadatum", "tmdatum", "DynPeriod" }, Names(dyn, "//d:DataSet[@Name='DataSet1']//d:QueryParameter"));
        Assert.Equal(new List<string> { "company" }, Names(dyn, "//d:DataSet[@Name='Vestigingen']//d:QueryParameter"));
        string dynquery = dyn.SelectSingleNode("//d:DataSet[@Name='DataSet1']//d:CommandText", Ns(dyn)).InnerText;
        Assert.Contains("STRTOSET(@DynPeriod, CONSTRAINED)", dynquery);
        // The begin marker of the source query is gone once the period filter is put in.
        Assert.DoesNotContain("--@@Begin", dynquery);

        // Static: the end date is today's date as text, from the report's DateDefault function.
        XmlDocument sta = Rdl(Path.Combine(report.BINSTA, "Verkoop.rdl"));
        XmlNamespaceManager sns = Ns(sta);
        Assert.Contains("Function DateDefault() As DateTime", sta.SelectSingleNode("//d:Code", sns).InnerText);
        Assert.Equal("String", sta.SelectSingleNode("//d:ReportParameter[@Name='tmdatum']/d:DataType", sns).InnerText);
        Assert.StartsWith("=DateValue(", sta.SelectSingleNode("//d:QueryParameter[@Name='tmdatum']/d:Value", sns).InnerText);
        Assert.Equal("=\"Tot \" & Parameters!tmdatum.Value", sta.SelectSingleNode("//d:Textbox[@Name='Tot']/d:Value", sns).InnerText);
    }

    [Fact]
    public void DeployWithOrWithoutSubscriptionsBuildsOnlyItsVariants()
    {
        RIReport report = Verkoop();
        // Without subscriptions no build state is reported and no Subscriptions folder is made.
        Assert.Empty(Build(report, DeploySelectType.DEPLOY_WITHOUT_SUBSCRIPTIONS));
        Assert.True(File.Exists(Path.Combine(report.BIN, "Verkoop.rdl")));
        Assert.True(File.Exists(Path.Combine(report.BINFLAT, "Verkoop.rdl")));
        Assert.False(Directory.Exists(Path.Combine("bin", "Subscriptions")));

        // A general subscription uploads the report itself, so it is built; Flat is not.
        RIReport voorraad = new RIReport("/RI/Winkel", "Voorraad.rdl", "/Logistiek", "", false, false, true);
        Assert.Empty(Build(voorraad, DeploySelectType.DEPLOY_SUBSCRIPTIONS));
        Assert.True(File.Exists(Path.Combine(voorraad.BIN, "Voorraad.rdl")));
        Assert.False(Directory.Exists(voorraad.BINFLAT));

        // A linked report has no definition of its own.
        Assert.Empty(Build(new RIReport("/RI/Winkel", "Verkoop.rdl", "/Oost", "/Verkoop/Verkoop", false, false), DeploySelectType.DEPLOY));
        Assert.False(Directory.Exists(Path.Combine("bin", "Oost")));
    }

    [Fact]
    public void SearchAndReplaceChangesTheBuiltFilesOnly()
    {
        FormReplace dialog = new FormReplace();
        dialog.search = "Omzet";
        dialog.replace = "";
        dialog.Show();
        ((TextBox)Field(dialog, "textBoxReplace")).Text = "Verkoopwaarde";
        ((Button)Field(dialog, "buttonOK")).PerformClick();
        // OK copies the text box into replace and leaves search as set.
        Assert.Equal("Omzet", dialog.search);
        Assert.Equal("Verkoopwaarde", dialog.replace);

        RIReport report = Verkoop();
        Build(report, DeploySelectType.DEPLOY_WITHOUT_SUBSCRIPTIONS, dialog.search, dialog.replace);
        Assert.True(report.FindAndReplaced);
        string built = File.ReadAllText(Path.Combine(report.BIN, "Verkoop.rdl"));
        Assert.DoesNotContain("Omzet", built);
        Assert.Contains("[Measures].[Verkoopwaarde]", built);
        // The source report in the working folder keeps the original measure; only the built
        // copies change.
        Assert.Contains("[Measures].[Omzet]", File.ReadAllText("Verkoop.rdl"));

        // FindAndReplaced is false here, as the search term is not in the report.
        Build(report, DeploySelectType.DEPLOY_WITHOUT_SUBSCRIPTIONS, "Winst", "Marge");
        Assert.False(report.FindAndReplaced);
    }

    [Fact]
    public void BuildGoesOnAfterAFilterDataSet()
    {
        RIReport report = new RIReport("/RI/Winkel", "Voorraad.rdl", "/Logistiek", "", false, false, true);
        Build(report, DeploySelectType.DEPLOY);
        XmlDocument built = Rdl(Path.Combine(report.BIN, "Voorraad.rdl"));
        XmlNamespaceManager ns = Ns(built);
        Assert.Contains("[Brand Model].[Merchandise Structure].[Subgroep], SELF_AND_BEFORE",
            built.SelectSingleNode("//d:DataSet[@Name='Filter']//d:CommandText", ns).InnerText);
        // The data set after the filter gets the company and the levels too.
        Assert.Contains("--@@Company [LORROLIO]\nWHERE [Company].[LORROLIO]",
            built.SelectSingleNode("//d:DataSet[@Name='DataSet1']//d:CommandText", ns).InnerText.Replace("\r\n", "\n"));
        Assert.Equal(new List<string> { "Sector", "Hoofdgroep", "Subgroep", "Voorraad" }, Names(built, "//d:DataSet[@Name='DataSet1']//d:Field"));
    }

    [Fact]
    public void BuildOfAnUnreadableReportFails()
    {
        // A root element that is never closed cannot be parsed, so Build throws with this message.
        File.WriteAllText("Verkoop.rdl", "<Report>");
        Exception e = Assert.Throws<Exception>(() => Build(Verkoop(), DeploySelectType.DEPLOY));
        Assert.Equal("Verkoop.rdl is geen geldig rapport.", e.Message);
    }

    [Fact]
    public void DeployDynamicVariantSwapsAnUnmarkedDayMemberAndKeepsTheQueryBeforeWhere()
    {
        // Everything from the begin marker up to the closing bracket before </CommandText> is
        // replaced by a day member with no marker and an IIF; the ampersand is written as &amp;
        // because the text goes straight into the XML file.
        string text = File.ReadAllText("Verkoop.rdl");
        int begin = text.IndexOf("--@@Begin"), end = text.IndexOf(")</CommandText>");
        File.WriteAllText("Verkoop.rdl", text.Substring(0, begin) + "[Posting Period].[Day].&amp;[2024], IIF(1 = 1, [Winkel].[Winkel].[Alle], [Winkel].[Winkel].[Alle]) " + text.Substring(end));
        RIReport report = Verkoop();
        Build(report, DeploySelectType.DEPLOY);
        XmlDocument dyn = Rdl(Path.Combine(report.BINDYN, "Verkoop.rdl"));
        string query = dyn.SelectSingleNode("//d:DataSet[@Name='DataSet1']//d:CommandText", Ns(dyn)).InnerText.Replace("\r\n", "\n");
        Assert.StartsWith("SELECT NON EMPTY [Measures].[Omzet] ON COLUMNS,", query);
        // The period set replaces the day member, and the rest of the tuple after it is kept.
        Assert.Contains("FROM [Logistics]\nWHERE ( ( STRTOSET(@DynPeriod, CONSTRAINED) )\n, IIF(1 = 1", query);
        Assert.DoesNotContain("[Posting Period].[Day]", query);
    }

    [Fact]
    public void RdlReportChangesOnlyTheNamedParameterQueryParameterOrField()
    {
        // RdlReport is used as an XmlDocument below, so the changes are checked in memory without
        // a save.
        RdlReport report = new RdlReport(Path.GetFullPath("Verkoop.rdl"));
        // DefaultValue stands before Prompt, as the designer writes it: a new prompt keeps the default.
        report.SetReportParameterPrompt("vadatum", "Vanaf");
        report.ModifyReportParameter("vadatum");
        report.MoveToRoot("Report");
        // Names that are not in the report must leave the query parameters and fields as they
        // were.
        report.DeleteDataSetQueryQueryParameter("DataSet1", "ontbreekt");
        report.MoveToRoot("Report");
        report.ModifyDataSetField("DataSet1", "Ontbreekt", "[Measures].[Marge]");

        XmlNamespaceManager ns = Ns(report);
        Assert.Equal("Vanaf", report.SelectSingleNode("//d:ReportParameter[@Name='vadatum']/d:Prompt", ns).InnerText);
        Assert.Equal("=Today()", report.SelectSingleNode("//d:ReportParameter[@Name='vadatum']/d:DefaultValue//d:Value", ns).InnerText);
        Assert.Equal(new List<string> { "vadatum", "tmdatum" }, Names(report, "//d:DataSet[@Name='DataSet1']//d:QueryParameter"));
        Assert.Equal("[Measures].[Omzet]", report.SelectSingleNode("//d:Field[@Name='Omzet']/d:DataField", ns).InnerText);
    }

    /// <summary>Records the SOAP requests sent to this machine and answers each with a server fault, or for a method
    /// in Answers with its response holding that XML.</summary>
    class ReportServer : IDisposable
    {
        readonly HttpListener listener = new HttpListener();
        public readonly Dictionary<string, string> Answers = new Dictionary<string, string>();
        public readonly List<KeyValuePair<string, XmlDocument>> Requests = new List<KeyValuePair<string, XmlDocument>>();
        public readonly string Url;

        public ReportServer()
        {
            // Binding port 0 lets the system pick a free port, which is released at once for the
            // HttpListener; another process could take it in between.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            Url = string.Format("http://localhost:{0}/ReportServer", port);
            listener.Prefixes.Add(string.Format("http://localhost:{0}/", port));
            listener.Start();
            // Background, so a listener still waiting in GetContext cannot keep the test process
            // alive.
            new Thread(Serve) { IsBackground = true }.Start();
        }

        void Serve()
        {
            try
            {
                // The loop ends only when Dispose closes the listener, which makes GetContext
                // throw; the catch below ends the thread quietly.
                for (; ; )
                {
                    HttpListenerContext context = listener.GetContext();
                    XmlDocument body = new XmlDocument();
                    body.Load(context.Request.InputStream);
                    lock (Requests)
                        Requests.Add(new KeyValuePair<string, XmlDocument>(context.Request.Headers["SOAPAction"].Trim('"') + " " + context.Request.Headers["Accept-Language"], body));
                    // The method name is what follows the service namespace and the slash in the
                    // SOAPAction header.
                    string method = context.Request.Headers["SOAPAction"].Trim('"').Substring(LorvaTor.ReportService.ReportingService2005.Namespace.Length + 1), answer;
                    string text = Answers.TryGetValue(method, out answer)
                        ? "<" + method + "Response xmlns=\"" + LorvaTor.ReportService.ReportingService2005.Namespace + "\">" + answer + "</" + method + "Response>"
                        : "<soap:Fault><faultcode>soap:Server</faultcode><faultstring>Item not found</faultstring></soap:Fault>";
                    byte[] reply = Encoding.UTF8.GetBytes("<?xml version=\"1.0\" encoding=\"utf-8\"?><soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\"><soap:Body>" + text + "</soap:Body></soap:Envelope>");
                    // TryGetValue leaves answer null for a method with no entry; status 500 with a
                    // SOAP fault makes the client throw a SoapException whose message is the
                    // faultstring.
                    context.Response.StatusCode = answer == null ? 500 : 200;
                    context.Response.ContentType = "text/xml; charset=utf-8";
                    context.Response.OutputStream.Write(reply, 0, reply.Length);
                    context.Response.Close();
                }
            }
            catch (Exception) { }
        }

        /// <summary>The text of each request's element of that name, for the requests of one method.</summary>
        public List<string> Values(string method, string element)
        {
            List<string> values = new List<string>();
            lock (Requests)
                foreach (KeyValuePair<string, XmlDocument> request in Requests)
                    if (request.Key.StartsWith(LorvaTor.ReportService.ReportingService2005.Namespace + "/" + method + " "))
                        foreach (XmlNode node in request.Value.GetElementsByTagName(element, LorvaTor.ReportService.ReportingService2005.Namespace))
                            values.Add(node.InnerText);
            return values;
        }

        public void Dispose()
        {
            listener.Close();
        }
    }

    [Fact]
    public void DeployRunsUpToTheReportServerAndReportsItsFault()
    {
        using (ReportServer server = new ReportServer())
        {
            Program.settings.TargetServerUrl = server.Url;
            SSRS ssrs = new SSRS();
            ssrs.SSRSInit(false, 5000);
            ssrs.SSRSCreateSharedDataSources("/RI/Winkel");
            // The data source folder goes under the root, and the names lose the space before the module.
            Assert.Equal(new List<string> { "/RI/Winkel", "/RI/Winkel", "/RI/Winkel" }, server.Values("CreateFolder", "Parent").GetRange(2, 3));
            Assert.Equal(new List<string> { "RI Retail", "RI RetailSQL", "RISUB Retail", "RISUB RetailSQL", "RE Retail", "RE RetailSQL" },
                server.Values("CreateDataSource", "DataSource"));
            Assert.Equal("/RI/Winkel/Data Sources", server.Values("CreateDataSource", "Parent")[0]);

            RIReport report = Verkoop();
            Build(report, DeploySelectType.DEPLOY);
            using (Form form = new Form())
            {
                IntPtr handle = form.Handle;
                System.Web.Services.Protocols.SoapException e = Assert.ThrowsAny<System.Web.Services.Protocols.SoapException>(() =>
                    ssrs.Deploy(report, form, new FormReports.SetBuildStateReport(s => false), DeploySelectType.DEPLOY));
                Assert.Equal("Item not found", e.Message);

                // The linked report's variants point at the linked report's own variants.
                RIReport oost = new RIReport("/RI/Winkel", "Verkoop.rdl", "/Oost", "/Verkoop/Verkoop", true, false);
                // The linked report's deploy asserts no exception; its link calls are checked
                // after the form is gone.
                ssrs.Deploy(oost, form, new FormReports.SetBuildStateReport(s => false), DeploySelectType.DEPLOY);
            }
            // The fault stopped the first deploy after one CreateReport, for the regular variant.
            Assert.Equal(new List<string> { "/RI/Winkel/Verkoop" }, server.Values("CreateReport", "Parent"));
            // The byte array is sent base64-encoded in the SOAP body, so the built file is encoded
            // the same way for the comparison.
            Assert.Equal(Convert.ToBase64String(File.ReadAllBytes(Path.Combine(report.BIN, "Verkoop.rdl"))), server.Values("CreateReport", "Definition")[0]);
            Assert.Equal(new List<string> { "/RI/Winkel/Verkoop/Verkoop", "/RI/Winkel/Flat/Verkoop/Verkoop", "/RI/Winkel/Subscriptions/Dynamisch/Verkoop/Verkoop" },
                server.Values("CreateLinkedReport", "Link"));
            // Every request carries the "nl" language header.
            Assert.All(server.Requests, r => Assert.EndsWith(" nl", r.Key));
        }
    }

    [Fact]
    public void DeployBindsEachDataSourceToItsOwnSharedSource()
    {
        using (ReportServer server = new ReportServer())
        {
            // Empty answers make these calls succeed, so the deploy passes every variant.
            server.Answers["CreateReport"] = "";
            server.Answers["SetItemDataSources"] = "";
            // Two data sources, one per extension, so the binding can be told apart by extension.
            server.Answers["GetItemDataSources"] = "<DataSources><DataSource><Name>DataSource1</Name><DataSourceDefinition><Extension>OLEDB-MD</Extension></DataSourceDefinition></DataSource>"
                + "<DataSource><Name>RE</Name><DataSourceDefinition><Extension>SQL</Extension></DataSourceDefinition></DataSource></DataSources>";
            Program.settings.TargetServerUrl = server.Url;
            SSRS ssrs = new SSRS();
            ssrs.SSRSInit(false, 5000);
            ssrs.SSRSCreateSharedDataSources("/RI/Winkel");
            RIReport report = Verkoop();
            Build(report, DeploySelectType.DEPLOY);
            using (Form form = new Form())
            {
                IntPtr handle = form.Handle;
                ssrs.Deploy(report, form, new FormReports.SetBuildStateReport(s => false), DeploySelectType.DEPLOY);
            }
            // Regular, flat, then the two subscription variants (dynamisch, statisch).
            string ri = "/RI/Winkel/Data Sources/RI Retail", re = "/RI/Winkel/Data Sources/RE RetailSQL", sub = "/RI/Winkel/Data Sources/RISUB Retail";
            // Two references per variant: the OLEDB-MD source gets RI Retail, or RISUB Retail for
            // the subscription variants, and the SQL source always gets RE RetailSQL.
            Assert.Equal(new List<string> { ri, re, ri, re, sub, re, sub, re }, server.Values("SetItemDataSources", "Reference"));
        }
    }

    [Fact]
    public void GetReportAsksTheServerForTheReportOrItsLink()
    {
        using (ReportServer server = new ReportServer())
        {
            Program.settings.TargetServerUrl = server.Url;
            Program.ssrs.SSRSInit(false, 5000);
            // A SOAP fault reads as a report the server doesn't have.
            Assert.Null(Program.ssrs.Load(Verkoop(), SubscribeType.None));
            // A link without a leading slash is still read from under the root.
            Assert.Null(Program.ssrs.Load(new RIReport("/RI/Winkel", "Verkoop.rdl", "/Oost", "Verkoop/Verkoop", false, false), SubscribeType.Statisch));
            Assert.Equal(new List<string> { "/RI/Winkel/Verkoop/Verkoop", "/RI/Winkel/Subscriptions/Statisch/Verkoop/Verkoop" },
                server.Values("GetReportDefinition", "Report"));
        }
        // No server at all: the web request's failure goes to FormReports.GetReport's message.
        Program.settings.TargetServerUrl = "http://localhost:1/ReportServer";
        // Port 1 refuses the connection, so the load throws a WebException instead of returning
        // null.
        Program.ssrs.SSRSInit(false, 5000);
        Assert.Throws<WebException>(() => Program.ssrs.Load(Verkoop(), SubscribeType.None));
    }
}
