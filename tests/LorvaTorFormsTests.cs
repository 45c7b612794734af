/*
 * Exercises the report-view and subscription forms against a report server URL that refuses every
 * connection, so each test checks what the forms decide and build before the server is reached,
 * plus the messages left by the calls that fail. The constructor resets the shared static
 * Program.settings and Program.ssrs before each test. Run hosts a test body on its own STA thread,
 * records and closes each message box as it appears, and passes any other open form to a callback.
 * EditParameters uses that callback to answer the parameters dialog with one chosen button.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using LorvaTor;
using Xunit;
using RS = LorvaTor.ReportService;

// LorvaTor's view and subscription forms: what the program decides itself before the report server
// (which subscribe type a report allows, what a subscription request is made of, what the parameters
// dialog hands back). No report server here: http://localhost:1 refuses, a named-pipe SQL server fails.
[Collection("Console")]
public class LorvaTorFormsTests
{
    /// <summary>
    /// xUnit builds a new instance for every test, so each test starts from new settings and a
    /// newly initialized SSRS object; these statics are shared with the other test classes in the
    /// collection.
    /// </summary>
    public LorvaTorFormsTests()
    {
        Program.settings = new XmlSettings();
        // Port 1 on localhost refuses connections, so SOAP calls fail at once instead of waiting
        // for the 5000 timeout.
        Program.settings.TargetServerUrl = "http://localhost:1/ReportServer";
        Program.settings.SSRSSqlServer = "np:ssrs";
        Program.settings.SSRSSqlDatabase = "ReportServer";
        Program.ssrs = new SSRS();
        Program.ssrs.SSRSInit(false, 5000);
    }

    /// <summary>
    /// GetField returns null for a name the runtime type does not declare, including a private
    /// field of a base class, so a wrong name ends in a NullReferenceException here.
    /// </summary>
    static object Field(object o, string name)
    {
        return o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);
    }

    // Runs body on an STA thread; every 100 ms each open message box is read and closed, any other
    // open form is handed to onForm. Mono's WinForms context posts to the first UI thread of the
    // process (another test's, ended), so the SOAP proxies' async completions use a plain context.
    static List<string> Run(Action body, Action<Form> onForm = null)
    {
        // The timer adds to this list on the UI thread, and the caller reads it only after Join,
        // so no lock is taken.
        List<string> messages = new List<string>();
        // An exception on the worker thread would not reach xUnit, so it is kept here and asserted
        // null after Join.
        Exception error = null;
        Thread thread = new Thread(() =>
        {
            // With AutoInstall left true, creating the first control would replace the plain
            // context set on the next line.
            WindowsFormsSynchronizationContext.AutoInstall = false;
            SynchronizationContext.SetSynchronizationContext(new SynchronizationContext());
            // A WinForms timer ticks only while this thread pumps messages, which a modal loop
            // such as a message box or ShowDialog inside body does; that lets a tick close the box
            // that is blocking body.
            System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 100 };
            timer.Tick += (s, e) =>
            {
                // The array copy is needed because closing a form, or onForm, changes
                // Application.OpenForms during the loop.
                foreach (Form form in Application.OpenForms.Cast<Form>().ToArray())
                {
                    // The private field msgbox_text marks a form as a message box; its text is
                    // recorded in the order the boxes appear.
                    FieldInfo text = form.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic);
                    if (text != null)
                    {
                        messages.Add((string)text.GetValue(form));
                        form.Close();
                    }
                    else if (onForm != null)
                        onForm(form);
                }
            };
            timer.Start();
            try { body(); }
            catch (Exception e) { error = e; }
            // The timer is stopped first so that no tick fires on forms that are being disposed.
            timer.Dispose();
            foreach (Form form in Application.OpenForms.Cast<Form>().ToArray())
                form.Dispose();
            // AutoInstall is static, so it is set back for the tests that follow.
            WindowsFormsSynchronizationContext.AutoInstall = true;
        });
        // WinForms dialogs and controls need a single-threaded apartment.
        thread.SetApartmentState(ApartmentState.STA);
        // Background, so a thread that hangs past the 60 s Join cannot keep the test process
        // alive.
        thread.IsBackground = true;
        thread.Start();
        Assert.True(thread.Join(60000), "the forms did not close");
        Assert.Null(error);
        return messages;
    }

    [Fact]
    public void SubscribeOpensOnlyATypeTheReportIsSetUpFor()
    {
        // Only the first subscription flag is set, the dynamic one, so the static and general
        // subscribe actions must be refused.
        RIReport report = new RIReport("/RI", "Omzet.rdl", "/Financieel", "", true, false, false);
        report.caption = "Omzet";
        TreeNode node = new TreeNode("Omzet") { Tag = report };
        FormReports main = null;
        string url = null;
        List<string> messages = Run(() =>
        {
            main = new FormReports();
            main.OnSubscribeStaReport(node);
            main.OnSubscribeAlgReport(node);
            main.OnSubscribeDynReport(node);
            // The URL is read inside Run because the forms are disposed when body ends.
            url = ((ToolStripLabel)Field(Field(main, "SubscribeDynRpt"), "toolStripLabelUrl")).Text;
        });

        Assert.Equal("Dit rapport is niet ingesteld voor statische subscriptions !", messages[0]);
        Assert.Equal("Dit rapport is niet ingesteld voor algemene subscriptions !", messages[1]);
        Assert.Null(Field(main, "SubscribeStaRpt"));
        Assert.Null(Field(main, "SubscribeAlgRpt"));
        Assert.Equal(SubscribeType.Dynamisch, ((FormOpenReport)Field(main, "SubscribeDynRpt")).Subscribe);
        // The dynamic variant is shown; reading its definition fails at the server, reported once.
        Assert.Equal("http://localhost:1/ReportServer?/RI/Subscriptions/Dynamisch/Financieel/Omzet&rs:Command=Render", url.Replace("&&", "&"));
        // Two refusals plus the one failure from reading the definition at the unreachable server.
        Assert.Equal(3, messages.Count);
    }

    [Fact]
    public void SubscriptionRequestIsMadeOfTheFormInput()
    {
        // Only the second flag, the static one, is set, which matches the Statisch subscription
        // type set on the form.
        RIReport report = new RIReport("/RI", "Omzet.rdl", "/Financieel", "", false, true, false);
        RS.ExtensionSettings settings = null;
        string matchData = null;
        RS.ParameterValue[] parameters = null;
        Run(() =>
        {
            FormOpenReport form = new FormOpenReport(report) { Subscribe = SubscribeType.Statisch };
            ((TextBox)Field(form, "textBoxTo")).Text = "jan@acme.nl";
            ((TextBox)Field(form, "textBoxSubject")).Text = "Omzet";
            ((ComboBox)Field(form, "comboBoxFormat")).Text = "EXCEL";
            ((DateTimePicker)Field(form, "dateTimePickerStart")).Value = new DateTime(2026, 12, 16, 7, 0, 0);
            ((ComboBox)Field(form, "comboBoxRecurrence")).SelectedIndex = 2;
            DataGridView grid = (DataGridView)Field(form, "dataGridViewParameters");
            grid.Rows.Add("Jaar", "2026");
            // A row with an empty value, which the next assert shows is left out of the request.
            grid.Rows.Add("Maand", "");

            // Called on the form's own thread, since the controls were created there.
            settings = form.GetExtensionSettings();
            matchData = form.GetMatchData();
            parameters = FormSubscriptions.GetParameterValues(grid);
        });

        Assert.Equal("Report Server Email", settings.Extension);
        Assert.Equal(new[] { "TO=jan@acme.nl", "Subject=Omzet", "RenderFormat=EXCEL", "IncludeReport=True" },
            settings.ParameterValues.Cast<RS.ParameterValue>().Select(p => p.Name + "=" + p.Value));
        Assert.Equal("<ScheduleDefinition><StartDateTime>2026-12-16T07:00:00</StartDateTime><WeeklyRecurrence><WeeksInterval>1</WeeksInterval>"
            + "<DaysOfWeek><Wednesday>true</Wednesday></DaysOfWeek></WeeklyRecurrence></ScheduleDefinition>", matchData);
        // A parameter left empty keeps the report's default.
        Assert.Equal(new[] { "Jaar=2026" }, parameters.Select(p => p.Name + "=" + p.Value));
    }

    // Double-clicks a listed system subscription; the parameters dialog is answered with button.
    static List<string> EditParameters(string button, List<string> shown)
    {
        return Run(() =>
        {
            // Show does not block; loading the list reaches the missing SQL server and leaves a
            // message.
            FormSystemSubscriptions list = new FormSystemSubscriptions();
            list.Show();
            ListView view = (ListView)Field(list, "listView");
            ListViewItem row = view.Items.Add("S1");
            // Seven sub-items fill the row's columns by hand; the last holds the parameter XML the
            // dialog shows first.
            foreach (string text in new[] { "/RI/Subscriptions/Statisch/Financieel/Omzet", "Success", "", "J1", "", "jan", "<ParameterValues />" })
                row.SubItems.Add(text);
            row.Selected = true;
            // The private double-click handler is invoked with a null MouseEventArgs, so it acts
            // on the selected row.
            list.GetType().GetMethod("listView_MouseDoubleClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(list, new object[] { view, null });
        }, form =>
        {
            FormSubscriptionParameters dialog = form as FormSubscriptionParameters;
            // shown.Count > 0 lets the dialog be answered only once, even if it is still open at
            // the next tick.
            if (dialog == null || !dialog.Visible || shown.Count > 0)
                return;
            shown.Add(dialog.textBoxParameters.Text);
            // The text is replaced before the click so the test can tell whether the edited text
            // is used.
            dialog.textBoxParameters.Text = "<ParameterValues><ParameterValue><Name>Jaar</Name><Value>2026</Value></ParameterValue></ParameterValues>";
            ((Button)Field(dialog, button)).PerformClick();
        });
    }

    [Fact]
    public void ParametersDialogHandsTheEditedTextToTheUpdateOnlyOnOK()
    {
        // Load and its refresh each report the missing SQL server; OK then tries the update once more.
        List<string> shown = new List<string>();
        // With OK, two messages come from the load and its refresh and a third from the update
        // attempt.
        Assert.Equal(3, EditParameters("buttonOK", shown).Count);
        Assert.Equal(new[] { "<ParameterValues />" }, shown);

        shown.Clear();
        // Cancel sends no update, so only the two load messages remain.
        Assert.Equal(2, EditParameters("buttonCancel", shown).Count);
        Assert.Equal(new[] { "<ParameterValues />" }, shown);
    }
}
