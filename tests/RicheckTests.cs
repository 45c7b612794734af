/*
 * Exercises richeck in two ways: the report check is driven through Main with its connect dialog
 * filled in by the callback given to ProgramMain.Run, and the project merge is driven by calling
 * Program's static Merge directly. Each test gets its own copy of the server folder in a temp
 * directory, named through an environment variable, so writes never reach tests/richeck. The
 * constructor also presets Program's static server, db and mergedb fields. Tests share Console, so
 * the collection keeps them from running at the same time as other console tests.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.AnalysisServices;
using Xunit;

// richeck: the check of a report folder, run from Main through its connect dialog and ADOMD connection, and the
// merge of two projects, run through Program's own methods, on the server folder tests/richeck/servers (projects
// "RI Logistics A" and "RI Logistics B", read by the AMO stand-in).
[Collection("Console")]
public class RicheckTests : IDisposable
{
    /// <summary>
    /// Program is not reachable by type name from here, so it is found through the assembly that
    /// holds ConnectDlg.
    /// </summary>
    static readonly Type program = typeof(richeck.ConnectDlg).Assembly.GetType("richeck.Program");
    const BindingFlags Static = BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public;
    const string ServerName = "localhost\\lorrolio";
    /// <summary>
    /// The tests/richeck folder found by climbing from the test's base directory. The report folder
    /// and the server files are read from it.
    /// </summary>
    readonly string data;
    /// <summary>
    /// The folder is unique per test instance, so parallel or repeated runs never share server
    /// files. Dispose deletes it.
    /// </summary>
    readonly string folder = Path.Combine(Path.GetTempPath(), "richeck-" + Guid.NewGuid().ToString("N"));

    public RicheckTests()
    {
        // Climbs one directory at a time until a tests/richeck folder appears. TrimEnd lets
        // GetDirectoryName drop a whole level when the path ends in a slash.
        data = AppDomain.CurrentDomain.BaseDirectory;
        while (!Directory.Exists(Path.Combine(data, "tests", "richeck")))
            data = Path.GetDirectoryName(data.TrimEnd('/'));
        data = Path.Combine(data, "tests", "richeck");
        // The per-test copy of the server's files. Deleting it makes connections to ServerName
        // fail, as Check_ServerWithoutAFolderShowsTheError does.
        string server = Path.Combine(folder, "localhost_lorrolio");
        Directory.CreateDirectory(server);
        foreach (string file in Directory.GetFiles(Path.Combine(data, "servers", "localhost_lorrolio")))
            File.Copy(file, Path.Combine(server, Path.GetFileName(file)));
        // The variable must be set before the Server below connects, so the server reads the
        // copied files.
        Environment.SetEnvironmentVariable(Server.FolderVariable, folder);
        Server s = new Server();
        s.Connect(ServerName);
        // Program keeps its connection and projects in static fields that outlive a test, so each
        // test resets them here. This is what lets Merge and the Keys lookups run without going
        // through the dialog.
        program.GetField("server", Static).SetValue(null, s);
        program.GetField("db", Static).SetValue(null, s.Databases.GetByName("RI Logistics A"));
        program.GetField("mergedb", Static).SetValue(null, s.Databases.GetByName("RI Logistics B"));
    }

    public void Dispose()
    {
        Directory.Delete(folder, true);
    }

    /// <summary>
    /// Reads a static field of Program, public or not. This and Call throw if the name is wrong,
    /// which fails the test.
    /// </summary>
    static object Field(string name) { return program.GetField(name, Static).GetValue(null); }

    static object Call(string method, params object[] args)
    {
        return program.GetMethod(method, Static).Invoke(null, args);
    }

    /// <summary>
    /// Redirects Console only for the action. The finally restores the old writer even when the
    /// action throws, so later tests still write to the real console.
    /// </summary>
    static string Capture(Action action)
    {
        TextWriter console = Console.Out;
        StringWriter output = new StringWriter();
        Console.SetOut(output);
        try { action(); }
        finally { Console.SetOut(console); }
        return output.ToString();
    }

    /// <summary>Runs Main as a user would: the connect dialog is filled (server, project, the report folder, Check
    /// values), beforeCheck runs and Check is pressed; each message box is read into messages and closed.</summary>
    string Check(bool checkvalues, List<string> messages, Action beforeCheck = null)
    {
        ((StringCollection)Field("xmlreports")).Clear();
        return ProgramMain.Run(program, form =>
        {
            richeck.ConnectDlg dlg = form as richeck.ConnectDlg;
            string text = ProgramMain.MessageText(form);
            if (dlg != null)
            {
                dlg.textBoxServer.Text = ServerName;
                // Leaving the server box is what loads the project list. Without this call
                // comboBoxDb has no items and the project name would not be picked.
                typeof(richeck.ConnectDlg).GetMethod("textBoxServer_Leave", BindingFlags.Instance | BindingFlags.NonPublic)
                    .Invoke(dlg, new object[] { dlg, EventArgs.Empty });
                dlg.comboBoxDb.Text = "RI Logistics A";
                dlg.textBoxFolder.Text = Path.Combine(data, "reports");
                ((CheckBox)typeof(richeck.ConnectDlg).GetField("checkBoxValues", BindingFlags.Instance | BindingFlags.NonPublic)
                    .GetValue(dlg)).Checked = checkvalues;
                // Runs after the dialog is filled but before Check is pressed, so it can change
                // the server under the dialog, such as deleting its folder.
                if (beforeCheck != null)
                    beforeCheck();
                typeof(richeck.ConnectDlg).GetMethod("buttonUpdate_Click", BindingFlags.Instance | BindingFlags.NonPublic)
                    .Invoke(dlg, new object[] { dlg, EventArgs.Empty });
            }
            else if (text != null)
            {
                messages.Add(text);
                form.Close();
            }
        });
    }

    static string[] Keys(string field)
    {
        // The dictionary's keys are copied and sorted so the assertions do not depend on its
        // enumeration order.
        ICollection keys = ((IDictionary)Field(field)).Keys;
        string[] list = new string[keys.Count];
        keys.CopyTo(list, 0);
        Array.Sort(list);
        return list;
    }

    [Fact]
    public void ConnectDialog_ListsTheServersProjectsAndPicksThemByName()
    {
        using (richeck.ConnectDlg dlg = new richeck.ConnectDlg())
        {
            dlg.textBoxServer.Text = ServerName;
            typeof(richeck.ConnectDlg).GetMethod("textBoxServer_Leave", BindingFlags.Instance | BindingFlags.NonPublic)
                .Invoke(dlg, new object[] { dlg, EventArgs.Empty });
            // Both combo boxes list the same projects, by name, in this order.
            Assert.Equal(new object[] { "RI Logistics A", "RI Logistics B" }, dlg.comboBoxDb.Items.Cast<object>());
            Assert.Equal(new object[] { "RI Logistics A", "RI Logistics B" }, dlg.comboBoxMergeDb.Items.Cast<object>());

            dlg.comboBoxDb.Text = "RI Logistics B";
            dlg.checkBoxMerge.Checked = true;
            dlg.comboBoxMergeDb.Text = "RI Logistics A";
            typeof(richeck.ConnectDlg).GetMethod("buttonUpdate_Click", BindingFlags.Instance | BindingFlags.NonPublic)
                .Invoke(dlg, new object[] { dlg, EventArgs.Empty });
            // The project IDs differ from the names, so these asserts show that the click picked
            // each project by the name in its box.
            Assert.Equal("RI_B", ((Database)Field("db")).ID);
            Assert.Equal("RI_A", ((Database)Field("mergedb")).ID);

            // A server that can't be reached leaves no projects of the earlier one to pick.
            dlg.textBoxServer.Text = "localhost\\nergens";
            typeof(richeck.ConnectDlg).GetMethod("textBoxServer_Leave", BindingFlags.Instance | BindingFlags.NonPublic)
                .Invoke(dlg, new object[] { dlg, EventArgs.Empty });
            Assert.Empty(dlg.comboBoxDb.Items);
            Assert.Empty(dlg.comboBoxMergeDb.Items);
        }
    }

    [Fact]
    public void Check_ReportFolderListsColumnSizesInvisibleAndMissingFields()
    {
        List<string> messages = new List<string>();
        // false leaves Check values off, so only column sizes, visibility and presence are
        // checked.
        string output = Check(false, messages);

        // [Article Key]'s name column is one that the data source view lacks: it is passed over
        Assert.Contains("Article: KeyColumn: Article Code DSV-Size = 20 KeySize dbo_Article.ArticleCode = 30", output);
        Assert.Contains("Article: NameColumn: Article Code DSV-Size = 100 AttributeSize = 60", output);
        Assert.Contains("Scan calculations: ..", output);
        Assert.Contains("Summary:", output);
        Assert.Contains("NOT present --> [MEASURES].[DISCOUNT]", output);
        Assert.Equal(new[] { "[CITY]", "[MEASURES].[AVERAGE PRICE]", "[MEASURES].[COST]" }, Keys("results_invisible"));
        // Discount is in the reports but not in the project, so it is the only field that is not
        // present.
        Assert.Equal(new[] { "[MEASURES].[DISCOUNT]" }, Keys("results_not_present"));
        Assert.Empty(messages);
    }

    // No MDX runs on the stand-in server: each value's query fails and the check's own catch counts it as not present.
    [Fact]
    public void Check_ValuesWithoutAnAnalysisEngineAreNotPresent()
    {
        List<string> messages = new List<string>();
        string output = Check(true, messages);

        Assert.Contains("Scan value: [Article].[Article Group].&[Food]", output);
        Assert.DoesNotContain("Okee", output);
        Assert.Equal(new[] { "[ARTICLE].[ARTICLE GROUP].&[FOOD]", "[CITY].&[UTRECHT]", "[MEASURES].[DISCOUNT]" },
            Keys("results_not_present"));
        Assert.Empty(messages);
    }

    // The server is gone by the time Check connects: the connection's error goes to Main's error box, nothing is checked.
    [Fact]
    public void Check_ServerWithoutAFolderShowsTheError()
    {
        List<string> messages = new List<string>();
        // The folder is deleted only once the dialog is filled. The dialog's own listing has
        // already succeeded and only Main's later connection fails.
        string output = Check(false, messages, () => Directory.Delete(Path.Combine(folder, "localhost_lorrolio"), true));

        Assert.Equal(new[] { "A connection cannot be made to server 'localhost\\lorrolio'." }, messages);
        Assert.DoesNotContain("Scan", output);
    }

    [Fact]
    public void Merge_PrescanListsTheAdditionsAndWritesNothing()
    {
        string file = Path.Combine(folder, "localhost_lorrolio", "RI_B.xml");
        byte[] before = File.ReadAllBytes(file);

        // The last argument true runs only the prescan: each addition is printed and the project
        // is left untouched.
        string output = Capture(() => Call("Merge", ServerName, "RI Logistics A", "RI Logistics B", true));

        Assert.Contains("Add DataSourceView [Logistics]", output);
        Assert.Contains("Add [Article].[Article Code]", output);
        Assert.Contains("Add AttributeRelationship [Article].[Article] --> [Article Group]", output);
        Assert.Contains("Add [Customer]", output);
        Assert.Contains("Add Measure [Logistics].[Sales].[Cost]", output);
        Assert.Contains("Add calculation [AVERAGE PRICE].", output);
        Assert.Contains("Add cube [Purchase]", output);
        Assert.DoesNotContain("Updating", output);
        // Comparing the bytes of RI_B.xml shows that the prescan wrote nothing to the server
        // files.
        Assert.Equal(before, File.ReadAllBytes(file));
    }

    [Fact]
    public void Merge_WritesTheAdditionsBackToTheServer()
    {
        string output = Capture(() => Call("Merge", ServerName, "RI Logistics A", "RI Logistics B", false));
        Assert.Contains("Updating [RI Logistics B] ...", output);

        // A fresh Server reads the files again, so these asserts see what Merge saved rather than
        // the objects it changed in memory.
        Server again = new Server();
        again.Connect(ServerName);
        Database b = again.Databases["RI_B"];
        Assert.Equal(100, b.DataSourceViews["Logistics"].Schema.Tables["dbo_Article"].Columns["ArticleName"].MaxLength);
        Assert.Equal("Logistics", b.Dimensions["Customer"].DataSourceView.ID);
        Assert.True(b.Dimensions["Article"].Attributes["Article"].AttributeRelationships.Contains("Article Group"));
        Assert.True(b.Cubes["Logistics"].MeasureGroups["Sales"].Measures.Contains("Cost"));
        Assert.True(b.Cubes.Contains("Purchase"));
        Assert.Contains("[Measures].[Average Price]", b.Cubes["Logistics"].DefaultMdxScript.Commands[0].Text);
        Assert.True(b.Cubes["Logistics"].MeasureGroups["Sales"].Measures.Contains("Returns"));
    }
}
