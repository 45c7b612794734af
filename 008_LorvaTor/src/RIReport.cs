using System;
using System.IO;
using System.Windows.Forms;

namespace LorvaTor
{
    /// <summary>
    /// One report of the catalogue (LorvaTor.xml): its .rdl file in the working folder, the
    /// server folder it goes to, and its subscription variants. Build rewrites the .rdl through
    /// RdlReport into one file per variant in the BIN folders, which SSRS.Deploy uploads: BIN
    /// (the report, also deployed as the general subscription), BINFLAT (the copy under /Flat),
    /// BINDYN (dynamic subscriptions) and BINSTA (static subscriptions).
    /// </summary>
    public class RIReport
    {
        public string root;
        public string rdl;
        public string folder;
        public string link;
        public bool dyn;
        public bool sta;
        public bool alg;
        public string caption;
        public ReportService.Property[] properties;

        public string BIN;
        public string BINFLAT;
        public string BINDYN;
        public string BINSTA;

        /// <summary>
        /// True when the last Build found the search text in the report and replaced it.
        /// </summary>
        public bool FindAndReplaced;

        public RIReport(string root, string rdl, string folder, string link, bool dyn, bool sta)
            : this(root, rdl, folder, link, dyn, sta, false)
        {
        }

        /// <summary>
        /// The BIN folders mirror the server folders under "bin". For example, folder "/Verkoop"
        /// gives bin\Verkoop, bin\Flat\Verkoop, bin\Subscriptions\Dynamisch\Verkoop and
        /// bin\Subscriptions\Statisch\Verkoop.
        /// </summary>
        public RIReport(string root, string rdl, string folder, string link, bool dyn, bool sta, bool alg)
        {
            this.root = root;
            this.rdl = rdl;
            this.folder = folder;
            this.link = link;
            this.dyn = dyn;
            this.sta = sta;
            this.alg = alg;
            caption = rdl.Replace(".rdl", "");

            string sub = folder.Trim('/').Replace('/', Path.DirectorySeparatorChar);
            BIN = Path.Combine("bin", sub);
            BINFLAT = Path.Combine("bin", "Flat", sub);
            BINDYN = Path.Combine("bin", "Subscriptions", "Dynamisch", sub);
            BINSTA = Path.Combine("bin", "Subscriptions", "Statisch", sub);
        }

        public void Build(Form form, Delegate method, DeploySelectType type)
        {
            Build(form, method, type, null, null);
        }

        /// <summary>
        /// Builds the variants that the deploy of this type uploads: the report and its Flat copy
        /// unless only subscriptions are deployed, and the dynamic and static variants the report
        /// is set up for unless subscriptions are left out (the general subscription uploads the
        /// report itself). Each subscription variant first reports its state through method,
        /// whose true reply cancels the rest. A linked report has no .rdl of its own and builds
        /// nothing.
        /// </summary>
        public void Build(Form form, Delegate method, DeploySelectType type, string search, string replace)
        {
            FindAndReplaced = false;
            if (link.Length > 0)
                return;

            if (type != DeploySelectType.DEPLOY_SUBSCRIPTIONS || alg)
            {
                BuildVariant(BIN, SubscribeType.None, search, replace);
            }
            if (type != DeploySelectType.DEPLOY_SUBSCRIPTIONS)
            {
                BuildVariant(BINFLAT, SubscribeType.None, search, replace);
            }
            if (type == DeploySelectType.DEPLOY_WITHOUT_SUBSCRIPTIONS)
                return;

            if (dyn)
            {
                if ((bool)form.Invoke(method, new object[] { BuildState.DYNAMISCH }))
                    return;
                BuildVariant(BINDYN, SubscribeType.Dynamisch, search, replace);
            }
            if (sta)
            {
                if ((bool)form.Invoke(method, new object[] { BuildState.STATISCH }))
                    return;
                BuildVariant(BINSTA, SubscribeType.Statisch, search, replace);
            }
        }

        /// <summary>
        /// Writes the report's text, with the search text replaced, to the bin folder and rewrites
        /// it there: the data sources point at the configured cube, the merchandise structure fields
        /// and body follow the configured levels; the dynamic variant gets the dynamic period
        /// parameters and data sets, the static one the date defaults.
        /// </summary>
        private void BuildVariant(string bin, SubscribeType variant, string search, string replace)
        {
            string text = File.ReadAllText(rdl);
            if (!string.IsNullOrEmpty(search) && text.Contains(search))
            {
                text = text.Replace(search, replace ?? "");
                FindAndReplaced = true;
            }

            Directory.CreateDirectory(bin);
            string file = Path.Combine(bin, rdl);
            File.WriteAllText(file, text);

            RdlReport report = new RdlReport(file);
            if (report.Navigator == null)
                throw new Exception(string.Format("{0} is geen geldig rapport.", rdl));

            report.SetDataSources(Program.settings.RIOlapServer, Program.settings.RIOlapDatabase);
            report.ScanLaagsteArtikelgroep();
            report.SetDataSetFields();
            report.ModifyBody();
            if (variant == SubscribeType.Dynamisch)
            {
                report.AddAndChangeReportParameters();
                report.AddSubscriptionDataSets();
                report.ModifyDataSetDynPeriod();
            }
            else if (variant == SubscribeType.Statisch)
            {
                report.ModifyCode();
                report.RptReplaceTmDatum(false, 0);
            }
            report.Save(file);
        }
    }
}
