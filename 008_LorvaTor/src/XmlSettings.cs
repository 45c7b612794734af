/*
 * Keeps the application's connection and display settings in public fields and persists them as an
 * XML file of Setting elements, each with Name and Value attributes under a Settings root. Save
 * builds a separate XmlDocument from the current field values and writes it to the path in
 * filesettings. Load parses that same file into this instance, walks every Setting element and
 * copies each recognized value back into its field. When the file is missing, Load fills the
 * server-related fields with machine-based defaults instead. Both methods log any exception
 * through Program.Log and report failure by returning false.
 */
using System;
using System.Xml;
using System.Windows.Forms;

namespace LorvaTor
{
    /// <summary>
    /// Derives from XmlDocument so that Load can parse the file into this object and query it
    /// through CreateNavigator.
    /// </summary>
    class XmlSettings : XmlDocument
    {
        public string TargetServerUrl = string.Empty;
        public string TargetReportFolder = string.Empty;
        public string RIOlapServer = string.Empty;
        public string RIOlapDatabase = string.Empty;
        public string Subscription_Account = string.Empty;
        public string Subscription_Password = string.Empty;
        public string RESqlServer = string.Empty;
        public string RESqlDatabase = string.Empty;
        public string SSRSSqlServer = string.Empty;
        public string SSRSSqlDatabase = string.Empty;
        public string RECompany = string.Empty;

        /// <summary>
        /// Every field keeps its initializer value unless the settings file supplies a parsable
        /// replacement for it.
        /// </summary>
        public bool SaveScreen = true;
        /// <summary>
        /// Neither written by Save nor read from the file; Load only sets it to "Data Sources" when
        /// it is still empty.
        /// </summary>
        public string RIDataSourceFolder = string.Empty;
        /// <summary>
        /// Defaults to 16 * 1024 = 16384.
        /// </summary>
        public int RequestLength = (16 * 1024);
        public bool ReportMonitor = true;
        public bool ReportViewer = true;
        public bool ShowParameters = false;
        /// <summary>
        /// Written and read under the name "DateTimePicker", so the field's casing differs from the
        /// key in the file.
        /// </summary>
        public bool dateTimePicker = false;
        public bool ReportMaximize = true;
        public bool LocalTempFiles = true;
        public RibbonOrbStyle RibbonStyle = RibbonOrbStyle.FancyOffice;
        /// <summary>
        /// A relative file name, so both File.Exists and XmlDocument.Save resolve it against the
        /// process's current working directory.
        /// </summary>
        public string filesettings = "Settings.xml";

        public bool Save()
        {
            try
            {
                // A fresh document is built rather than this instance, so whatever Load parsed
                // into this object is left untouched by saving.
                XmlDocument Doc = new XmlDocument();
                // A null standalone argument leaves the standalone attribute out of the XML
                // declaration.
                XmlDeclaration declaration = Doc.CreateXmlDeclaration("1.0", "UTF-8", null);
                Doc.AppendChild(declaration);
                XmlElement node = Doc.CreateElement("Settings");
                Doc.AppendChild(node);

                // Each Setting follows the same pattern, and its Name must match a case label in
                // Load exactly, including letter case, or the value is never read back.
                XmlElement setting = Doc.CreateElement("Setting");
                setting.SetAttribute("Name", "TargetServerUrl");
                setting.SetAttribute("Value", TargetServerUrl);
                node.AppendChild(setting);

                setting = Doc.CreateElement("Setting");
                setting.SetAttribute("Name", "TargetReportFolder");
                setting.SetAttribute("Value", TargetReportFolder);
                node.AppendChild(setting);

                setting = Doc.CreateElement("Setting");
                setting.SetAttribute("Name", "RIOlapServer");
                setting.SetAttribute("Value", RIOlapServer);
                node.AppendChild(setting);

                setting = Doc.CreateElement("Setting");
                setting.SetAttribute("Name", "RIOlapDatabase");
                setting.SetAttribute("Value", RIOlapDatabase);
                node.AppendChild(setting);

                setting = Doc.CreateElement("Setting");
                setting.SetAttribute("Name", "Subscription_Account");
                setting.SetAttribute("Value", Subscription_Account);
                node.AppendChild(setting);

                setting = Doc.CreateElement("Setting");
                setting.SetAttribute("Name", "Subscription_Password");
                setting.SetAttribute("Value", Subscription_Password);
                node.AppendChild(setting);

                setting = Doc.CreateElement("Setting");
                setting.SetAttribute("Name", "RESqlServer");
                setting.SetAttribute("Value", RESqlServer);
                node.AppendChild(setting);

                setting = Doc.CreateElement("Setting");
                setting.SetAttribute("Name", "RESqlDatabase");
                setting.SetAttribute("Value", RESqlDatabase);
                node.AppendChild(setting);

                setting = Doc.CreateElement("Setting");
                setting.SetAttribute("Name", "SSRSSqlServer");
                setting.SetAttribute("Value", SSRSSqlServer);
                node.AppendChild(setting);

                setting = Doc.CreateElement("Setting");
                setting.SetAttribute("Name", "SSRSSqlDatabase");
                setting.SetAttribute("Value", SSRSSqlDatabase);
                node.AppendChild(setting);

                setting = Doc.CreateElement("Setting");
                setting.SetAttribute("Name", "RECompany");
                setting.SetAttribute("Value", RECompany);
                node.AppendChild(setting);

                setting = Doc.CreateElement("Setting");
                setting.SetAttribute("Name", "SaveScreen");
                // Booleans are written as "True" or "False", which bool.TryParse accepts when they
                // are loaded again.
                setting.SetAttribute("Value", (SaveScreen ? "True" : "False"));
                node.AppendChild(setting);

                setting = Doc.CreateElement("Setting");
                setting.SetAttribute("Name", "RequestLength");
                // Written as plain integer text so that int.TryParse in Load can read it back, for
                // example "16384".
                setting.SetAttribute("Value", RequestLength.ToString());
                node.AppendChild(setting);

                setting = Doc.CreateElement("Setting");
                setting.SetAttribute("Name", "ReportMonitor");
                setting.SetAttribute("Value", (ReportMonitor ? "True" : "False"));
                node.AppendChild(setting);

                setting = Doc.CreateElement("Setting");
                setting.SetAttribute("Name", "ReportViewer");
                setting.SetAttribute("Value", (ReportViewer ? "True" : "False"));
                node.AppendChild(setting);

                setting = Doc.CreateElement("Setting");
                setting.SetAttribute("Name", "ShowParameters");
                setting.SetAttribute("Value", (ShowParameters ? "True" : "False"));
                node.AppendChild(setting);

                setting = Doc.CreateElement("Setting");
                setting.SetAttribute("Name", "DateTimePicker");
                setting.SetAttribute("Value", (dateTimePicker ? "True" : "False"));
                node.AppendChild(setting);

                setting = Doc.CreateElement("Setting");
                setting.SetAttribute("Name", "ReportMaximize");
                setting.SetAttribute("Value", (ReportMaximize ? "True" : "False"));
                node.AppendChild(setting);

                setting = Doc.CreateElement("Setting");
                setting.SetAttribute("Name", "LocalTempFiles");
                setting.SetAttribute("Value", (LocalTempFiles ? "True" : "False"));
                node.AppendChild(setting);

                setting = Doc.CreateElement("Setting");
                setting.SetAttribute("Name", "RibbonStyle");
                setting.SetAttribute("Value", RibbonStyle.ToString());
                // The Values attribute lists the three choices FancyAero, Office_2007 and
                // FancyOffice; Load ignores it, yet it also accepts Office_2010 and Office_2013.
                string values = string.Format("{0}, {1}, {2}", RibbonOrbStyle.FancyAero.ToString(),
                    RibbonOrbStyle.Office_2007.ToString(), RibbonOrbStyle.FancyOffice.ToString());
                setting.SetAttribute("Values", values);
                node.AppendChild(setting);

                // Replaces any existing file at filesettings with the newly built document.
                Doc.Save(filesettings);
            }
            catch (Exception e)
            {
                // Any exception, such as an unwritable path, is logged, and the caller receives
                // false.
                Program.Log(e);
                return false;
            }

            return true;
        }

        private void SetDefaultSettings()
        {
            TargetServerUrl = string.Format("http://{0}/ReportServer", Environment.MachineName);
            TargetReportFolder = string.Empty;
            RIOlapServer = string.Format("{0}\\ACA", Environment.MachineName);
            RESqlServer = string.Format("{0}\\ACA", Environment.MachineName);
            SSRSSqlServer = string.Format("{0}\\ACA", Environment.MachineName);
            // The format string contains no placeholders, so the literal is returned unchanged.
            SSRSSqlDatabase = string.Format("ReportServer$ACA");
        }

        /// <summary>
        /// An overload with no parameters; the call Load(filesettings) below resolves to
        /// XmlDocument.Load(string). Returns true only when the file was parsed and every Setting
        /// was visited.
        /// </summary>
        public bool Load()
        {
            string value = string.Empty;

            // Done before the try block so the folder default holds on every return path,
            // including early and failed ones.
            if (RIDataSourceFolder.Length == 0)
                RIDataSourceFolder = "Data Sources";

            try
            {
                if (!System.IO.File.Exists(filesettings))
                {
                    // if the settings file does not exist use the default config
                    SetDefaultSettings();
                    // False here means the file was absent and defaults were applied, but callers
                    // cannot tell this apart from the other false returns.
                    return false;
                }

                // With no resolver, external resources referenced by the file, such as DTDs, are
                // not fetched while parsing.
                XmlResolver = null;
                Load(filesettings);

                System.Xml.XPath.XPathNavigator nav = this.CreateNavigator();
                // Selects the document element only when it is named Settings; any other root
                // element returns false and leaves the fields unchanged.
                System.Xml.XPath.XPathNavigator node = nav.SelectSingleNode("Settings");

                if (node == null)
                    return false;

                System.Xml.XPath.XPathNodeIterator list = node.Select("Setting");
                if (list == null)
                    return false;

                while (list.MoveNext())
                {
                    // XPathNavigator.GetAttribute returns an empty string for a missing attribute,
                    // so a Setting without Name matches no case and is skipped.
                    string attribute = list.Current.GetAttribute("Name", string.Empty);
                    // A missing Value attribute yields an empty string, which a string field below
                    // will take as its new value.
                    value = list.Current.GetAttribute("Value", string.Empty);

                    // Matching is ordinal and case-sensitive, and unknown names fall through
                    // without effect. When a name appears twice, the later element wins.
                    switch (attribute)
                    {
                        case "TargetServerUrl":
                            TargetServerUrl = value;
                            break;

                        case "TargetReportFolder":
                            TargetReportFolder = value;
                            break;

                        case "RIOlapServer":
                            RIOlapServer = value;
                            break;

                        case "RIOlapDatabase":
                            RIOlapDatabase = value;
                            break;

                        case "Subscription_Account":
                            Subscription_Account = value;
                            break;

                        case "Subscription_Password":
                            Subscription_Password = value;
                            break;

                        case "RESqlServer":
                            RESqlServer = value;
                            break;

                        case "RESqlDatabase":
                            RESqlDatabase = value;
                            break;

                        case "SSRSSqlServer":
                            SSRSSqlServer = value;
                            break;

                        case "SSRSSqlDatabase":
                            SSRSSqlDatabase = value;
                            break;

                        case "RECompany":
                            RECompany = value;
                            break;

                        case "SaveScreen":
                            // bool.TryParse writes false to the field when parsing fails, so a
                            // value such as "yes" turns SaveScreen off instead of keeping its
                            // default of true.
                            bool.TryParse(value, out SaveScreen);
                            break;

                        case "RequestLength":
                            // A failed parse writes 0, so "16K" sets RequestLength to 0 rather
                            // than keeping 16384.
                            int.TryParse(value, out RequestLength);
                            break;

                        case "ReportMonitor":
                            bool.TryParse(value, out ReportMonitor);
                            break;

                        case "ReportViewer":
                            bool.TryParse(value, out ReportViewer);
                            break;

                        case "ShowParameters":
                            bool.TryParse(value, out ShowParameters);
                            break;

                        case "DateTimePicker":
                            bool.TryParse(value, out dateTimePicker);
                            break;

                        case "ReportMaximize":
                            bool.TryParse(value, out ReportMaximize);
                            break;

                        case "LocalTempFiles":
                            bool.TryParse(value, out LocalTempFiles);
                            break;

                        case "RibbonStyle":
                            // The value is compared against exact enum names, so "Office_2013"
                            // selects Office_2013, while "office_2013" or any unknown text falls
                            // back to FancyOffice.
                            if (value == RibbonOrbStyle.FancyAero.ToString())
                                RibbonStyle = RibbonOrbStyle.FancyAero;
                            else if (value == RibbonOrbStyle.Office_2007.ToString())
                                RibbonStyle = RibbonOrbStyle.Office_2007;
                            else if (value == RibbonOrbStyle.FancyOffice.ToString())
                                RibbonStyle = RibbonOrbStyle.FancyOffice;
                            else if (value == RibbonOrbStyle.Office_2010.ToString())
                                RibbonStyle = RibbonOrbStyle.Office_2010;
                            else if (value == RibbonOrbStyle.Office_2013.ToString())
                                RibbonStyle = RibbonOrbStyle.Office_2013;
                            else
                                RibbonStyle = RibbonOrbStyle.FancyOffice;
                            break;
                    }
                } // end while
            }
            catch (Exception e)
            {
                // Fields assigned earlier in the loop keep their new values when a later step
                // throws; only the return value signals the failure.
                Program.Log(e);
                return false;
            }

            return true;
        }
    }
}
