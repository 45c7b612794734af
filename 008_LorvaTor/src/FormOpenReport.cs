/*
 * Loads a report into the embedded browser through a URL-access render address, built from the
 * report path SSRS returns. The Flat toolbar toggle chooses between the normal path and the flat
 * path. When a subscription type is set, loading also fills the format list from the server's
 * visible rendering extensions. It then parses the report definition into a ReportInstance and
 * lists that report's parameters with blank values. The subscribe button sends the e-mail
 * settings, an XML schedule and those parameter values in one create call. Export reuses the same
 * ReportInstance and loads it on first use if it is still missing.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using System.Xml;

namespace LorvaTor
{
    /// <summary>
    /// Shows a report from the report server in a browser (URL access, path from
    /// SSRS.GetReport). With Subscribe set to a subscription type it shows that variant and
    /// collects what SSRS.CreateSubscription takes: e-mail delivery, a timed schedule and the
    /// report parameters that get a fixed value (an empty value keeps the report's default).
    /// The report's definition is loaded into a ReportInstance for the export.
    /// </summary>
    public partial class FormOpenReport : Form
    {
        /// <summary>
        /// Must be set before the form loads, because Load reads it once to choose the layout; the
        /// path, definition and create calls also receive it.
        /// </summary>
        public SubscribeType Subscribe = SubscribeType.None;

        private RIReport rireport;
        /// <summary>
        /// Stays null until LoadReportInstance succeeds. Without a subscription type, that happens
        /// only on the first Export click.
        /// </summary>
        private ReportInstance reportinstance;

        public FormOpenReport(RIReport rireport)
        {
            InitializeComponent();
            this.rireport = rireport;
        }

        private void FormOpenReport_Load(object sender, EventArgs e)
        {
            Text = rireport.caption;
            comboBoxRecurrence.SelectedIndex = 0;
            // The default start is seven in the morning of the day after the form opens, whatever
            // time it is opened.
            dateTimePickerStart.Value = DateTime.Today.AddDays(1).AddHours(7);

            if (Subscribe == SubscribeType.None)
            {
                panelSubscribe.Visible = false;
            }
            else
            {
                Text = string.Format("Subscribe {0} - {1}", Subscribe, rireport.caption);
                textBoxDescription.Text = Text;
                textBoxSubject.Text = rireport.caption;

                Program.ssrs.ListRenderingExtensionsAsync();
                Microsoft.Reporting.WinForms.Internal.Soap.ReportingServices2005.Execution.Extension[] extensions = Program.ssrs.GetRenderingExtensions();
                // A null result adds no format items, leaving only the PDF text set below.
                if (extensions != null)
                {
                    foreach (Microsoft.Reporting.WinForms.Internal.Soap.ReportingServices2005.Execution.Extension extension in extensions)
                    {
                        if (extension.Visible)
                            comboBoxFormat.Items.Add(extension.Name);
                    }
                }
                comboBoxFormat.Text = "PDF";

                if (LoadReportInstance())
                {
                    // Rows hold the name then the value. FormSubscriptions.GetParameterValues
                    // reads this grid back when subscribing.
                    foreach (ReportParameter rp in reportinstance.ReportParameters)
                        dataGridViewParameters.Rows.Add(rp.Name, "");
                }
            }
            // Runs in both modes, after any subscription fields have been filled.
            ShowReport();
        }

        private void ShowReport()
        {
            // The Flat toggle picks which SSRS path builder is used; the toggle's click handler
            // re-renders through this method.
            string report = toolStripButtonFlat.Checked ? Program.ssrs.GetReportFlat(rireport, Subscribe) : Program.ssrs.GetReport(rireport, Subscribe);
            // For a server URL S and path P this yields S?P&rs:Command=Render.
            string url = string.Format("{0}?{1}&rs:Command=Render", Program.settings.TargetServerUrl, report);
            // A ToolStripLabel treats a single ampersand as a mnemonic prefix, so each one is
            // doubled to show the URL literally.
            toolStripLabelUrl.Text = url.Replace("&", "&&");
            try
            {
                webBrowser.Navigate(url);
            }
            catch (Exception ex)
            {
                // Navigation errors are only shown, not passed to Program.Log as
                // LoadReportInstance does.
                MessageBox.Show(ex.Message, "Fout", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private bool LoadReportInstance()
        {
            try
            {
                // A null document means the rdl was not found. Both that case and a thrown
                // exception return false and leave reportinstance unchanged.
                XmlDocument doc = Program.ssrs.Load(rireport, Subscribe);
                if (doc == null)
                {
                    MessageBox.Show(rireport.rdl + " not found !");
                    return false;
                }
                reportinstance = new ReportInstance(rireport, doc);
                return true;
            }
            catch (Exception ex)
            {
                Program.Log(ex);
                MessageBox.Show(ex.Message, "Fout", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            return false;
        }

        private void toolStripButtonRefresh_Click(object sender, EventArgs e)
        {
            ShowReport();
        }

        private void toolStripButtonFlat_Click(object sender, EventArgs e)
        {
            ShowReport();
        }

        private void toolStripButtonExport_Click(object sender, EventArgs e)
        {
            // Loads the definition only on first use. If loading fails, no export window opens.
            if (reportinstance == null && !LoadReportInstance())
                return;

            FormExport export = new FormExport(reportinstance);
            export.report = Program.ssrs.GetReport(rireport, Subscribe);
            export.caption = rireport.caption;
            export.Subscribe = Subscribe;
            // Shown modeless, so this form stays usable while the export window is open.
            export.Show();
        }

        /// <summary>
        /// E-mail delivery ("Report Server Email") from the form's address, subject, message and
        /// format; an empty CC or message is left out.
        /// </summary>
        internal ReportService.ExtensionSettings GetExtensionSettings()
        {
            // Settings are added in this call order. IncludeReport is always True, so the
            // delivered mail carries the rendered report.
            List<ReportService.ParameterValue> values = new List<ReportService.ParameterValue>();
            AddSetting(values, "TO", textBoxTo.Text);
            AddSetting(values, "CC", textBoxCC.Text);
            AddSetting(values, "Subject", textBoxSubject.Text);
            AddSetting(values, "Comment", textBoxComment.Text);
            AddSetting(values, "RenderFormat", comboBoxFormat.Text);
            AddSetting(values, "IncludeReport", "True");

            ReportService.ExtensionSettings extSettings = new ReportService.ExtensionSettings();
            extSettings.Extension = "Report Server Email";
            extSettings.ParameterValues = values.ToArray();
            return extSettings;
        }

        private static void AddSetting(List<ReportService.ParameterValue> values, string name, string value)
        {
            // Any empty value is skipped, so a blank TO, subject or format is left out too, not
            // only CC and message.
            if (value.Length == 0)
                return;
            ReportService.ParameterValue v = new ReportService.ParameterValue();
            v.Name = name;
            v.Value = value;
            values.Add(v);
        }

        /// <summary>
        /// The schedule of a timed subscription: the start, and a daily, weekly (on the start's
        /// weekday) or monthly (on the start's day) recurrence; "Eenmalig" runs once.
        /// </summary>
        internal string GetMatchData()
        {
            // Example: a start on a Tuesday the 14th gives a Tuesday flag for index 2, and Days 14
            // with all twelve months for index 3. Index 0 or any other index adds no recurrence.
            DateTime start = dateTimePickerStart.Value;
            StringBuilder sb = new StringBuilder();
            sb.Append("<ScheduleDefinition>");
            // The "s" format is the sortable yyyy-MM-ddTHH:mm:ss form, with no time-zone offset.
            sb.AppendFormat("<StartDateTime>{0}</StartDateTime>", start.ToString("s"));
            switch (comboBoxRecurrence.SelectedIndex)
            {
                case 1:
                    sb.Append("<DailyRecurrence><DaysInterval>1</DaysInterval></DailyRecurrence>");
                    break;
                case 2:
                    // DayOfWeek formats as its English enum name, such as Tuesday, which becomes
                    // the element name.
                    sb.AppendFormat("<WeeklyRecurrence><WeeksInterval>1</WeeksInterval><DaysOfWeek><{0}>true</{0}></DaysOfWeek></WeeklyRecurrence>", start.DayOfWeek);
                    break;
                case 3:
                    sb.AppendFormat("<MonthlyRecurrence><Days>{0}</Days><MonthsOfYear>", start.Day);
                    // Flags every month, so the monthly run happens each month.
                    foreach (string month in new string[] { "January", "February", "March", "April", "May", "June", "July", "August", "September", "October", "November", "December" })
                        sb.AppendFormat("<{0}>true</{0}>", month);
                    sb.Append("</MonthsOfYear></MonthlyRecurrence>");
                    break;
            }
            sb.Append("</ScheduleDefinition>");
            return sb.ToString();
        }

        private void buttonSubscribe_Click(object sender, EventArgs e)
        {
            ReportService.ExtensionSettings extSettings = GetExtensionSettings();
            // The same delivery values are passed as their own argument and again inside
            // extSettings.
            ReportService.ParameterValue[] extensionParams = (ReportService.ParameterValue[])extSettings.ParameterValues;
            ReportService.ParameterValue[] parameters = FormSubscriptions.GetParameterValues(dataGridViewParameters);
            try
            {
                // The Flat toggle picks the create call, matching the path family shown in the
                // browser.
                if (toolStripButtonFlat.Checked)
                    Program.ssrs.CreateSubscriptionFlat(rireport, Subscribe, textBoxDescription.Text, extensionParams, GetMatchData(), parameters, extSettings);
                else
                    Program.ssrs.CreateSubscription(rireport, Subscribe, textBoxDescription.Text, extensionParams, GetMatchData(), parameters, extSettings);
                MessageBox.Show("Subscription is aangemaakt.", "", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Fout", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
    }
}
