/*
 * Exercises single install steps of risetup.FormSetup through reflection on its private fields and
 * methods, with no SQL Server reachable. NewForm builds a form with its handles created, points
 * its form field at itself, sets a 1-second SQL timeout and ticks only the named steps in tvSetup.
 * Each test sets up the process state the step reads: current directory, SystemDrive,
 * AMO_SERVERS_FOLDER or IIS_APPLICATIONHOST_CONFIG, plus files copied from tests/risetup. It
 * restores that state in finally. The assertions then inspect what the step left behind: the nodes
 * it visited, the rewritten package, the progress form, or the IIS config file.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;
using Xunit;

// risetup's install steps, run through FormSetup's own code where the step itself decides something without a
// server: the steps the worker runs from the selected node, the package SetupSSIS edits, the foto site
// CreateFotoSite makes in the IIS stand-in's file. The SQL connection timeout is set to 1 second, so the calls
// that reach the (absent) SQL Server fail at once.
[Collection("Console")]
public class RisetupStepsTests
{
    /// <summary>
    /// Covers public and non-public instance members, so every private field and method here is
    /// found, but no static one.
    /// </summary>
    const BindingFlags Any = BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public;

    static string Data
    {
        get
        {
            string data = AppDomain.CurrentDomain.BaseDirectory;
            // Walks up from the base directory until some ancestor holds tests/risetup. Trimming
            // '/' turns "/x/bin/" into "/x/bin", so GetDirectoryName yields "/x" and really moves
            // up.
            while (!Directory.Exists(Path.Combine(data, "tests", "risetup")))
                data = Path.GetDirectoryName(data.TrimEnd('/'));
            return Path.Combine(data, "tests", "risetup");
        }
    }

    /// <summary>
    /// If the field name does not exist, GetField returns null and the call fails with
    /// NullReferenceException.
    /// </summary>
    static void Set(object o, string field, object value) { o.GetType().GetField(field, Any).SetValue(o, value); }

    static object Call(object o, string method, params object[] args)
    {
        // Unwrapping TargetInvocationException lets the tests assert on the step's own exception,
        // such as the Win32Exception in the cube test.
        try { return o.GetType().GetMethod(method, Any).Invoke(o, args); }
        catch (TargetInvocationException e) { throw e.InnerException; }
    }

    static risetup.FormSetup NewForm(out TreeView steps, params string[] checkedSteps)
    {
        var form = new risetup.FormSetup();
        // Reading Handle forces the form's window to be created now, as showing it would; the tree
        // view's handle is forced the same way below.
        IntPtr handle = form.Handle;
        Set(form, "form", form);
        // A 1-second timeout makes every step that opens a SQL connection fail almost at once.
        Set(form, "SQLConnectionTimeout", 1);
        steps = (TreeView)form.GetType().GetField("tvSetup", Any).GetValue(form);
        handle = steps.Handle;
        // Only top-level nodes are set. A node is ticked only if its Name is among checkedSteps,
        // so passing no names leaves every step unticked.
        foreach (TreeNode node in steps.Nodes)
            node.Checked = Array.IndexOf(checkedSteps, node.Name) >= 0;
        return form;
    }

    static string TempFolder()
    {
        string folder = Path.Combine(Path.GetTempPath(), "risetup" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(folder);
        return folder;
    }

    [Fact]
    public void WorkerRunsTheStepsFromTheSelectedNodeOn()
    {
        TreeView steps;
        using (risetup.FormSetup form = NewForm(out steps))
        {
            // The selection is set before the handler is attached, so the starting node itself is
            // never recorded.
            steps.SelectedNode = steps.Nodes["Aanmaken Voorraadketting RI"];
            var visited = new List<string>();
            steps.AfterSelect += (s, e) => visited.Add(e.Node.Name);

            // DoWork is called directly on the test thread with the form as its argument; no
            // worker thread is started.
            Call(form, "backgroundWorker_DoWork", null, new DoWorkEventArgs(form));

            // With nothing ticked, the worker still selects each node after the start node in
            // turn, ending at "Versie".
            Assert.Equal(new[] { "Instellen Naverwerking RI", "Uitvoeren Naverwerking RI", "Instellen Analysis Services RI",
                "Creatie Kubus RI", "Instellen Kubus RI", "Proces Kubus RI", "Instellen Integration Services RI",
                "Instellen SQL Agent RI", "SSRS Configuration Manager", "RI Reports", "Instellen Foto-module RI", "Versie" }, visited);
        }
    }

    [Fact]
    public void IntegrationServicesStepEditsThePackageFileUpToTheServer()
    {
        string folder = TempFolder();
        string drive = Path.Combine(folder, "drive");
        string saved = Environment.CurrentDirectory;
        string savedDrive = Environment.GetEnvironmentVariable("SystemDrive");
        // The package is copied into the folder that becomes the current directory.
        File.Copy(Path.Combine(Data, "Prijslinies.dtsx"), Path.Combine(folder, "Prijslinies.dtsx"));
        // Only the names of these files matter, so each one is created empty.
        foreach (string file in new[] { "prijsklasse.xls", "Buildsnapshot.exe", "riratio.exe", "ripartitions.exe", "MRG.Controls.UI.dll" })
            File.WriteAllText(Path.Combine(folder, file), "");
        TreeView steps;
        try
        {
            Environment.CurrentDirectory = folder;
            // SystemDrive points into the temporary folder, so the Excel path expected below is
            // predictable.
            Environment.SetEnvironmentVariable("SystemDrive", drive);
            using (risetup.FormSetup form = NewForm(out steps, "Instellen Integration Services RI"))
            {
                Set(form, "m_server_ri", "rihost");
                Set(form, "m_db_ri", "RIDB");
                Set(form, "m_olap_ri", "RI OLAP");
                Set(form, "m_company", "Cronus");

                // The step fails once it reaches the absent server, and its message names rihost.
                // The package edits it made before that point are checked after the form is
                // disposed.
                Exception e = Assert.ThrowsAny<Exception>(() => Call(form, "SetupSSIS"));
                Assert.Contains("rihost", e.Message);
            }
            var doc = new XmlDocument();
            doc.Load(Path.Combine(folder, "Prijslinies.dtsx"));
            var ns = new XmlNamespaceManager(doc.NameTable);
            ns.AddNamespace("DTS", "www.microsoft.com/SqlServer/Dts");
            // The package name becomes "Prijslinies - " + the OLAP database + " - " + the company.
            Assert.Equal("Prijslinies - RI OLAP - Cronus", doc.DocumentElement.GetAttribute("ObjectName", "www.microsoft.com/SqlServer/Dts"));
            string excel = ((XmlElement)doc.SelectSingleNode("//DTS:ConnectionManager[@DTS:CreationName='EXCEL']/DTS:ObjectData/DTS:ConnectionManager", ns)).GetAttribute("ConnectionString", "www.microsoft.com/SqlServer/Dts");
            string oledb = ((XmlElement)doc.SelectSingleNode("//DTS:ConnectionManager[@DTS:CreationName='OLEDB']/DTS:ObjectData/DTS:ConnectionManager", ns)).GetAttribute("ConnectionString", "www.microsoft.com/SqlServer/Dts");
            // The Excel source is the redirected drive + "\ana\prijsklasse.xls".
            Assert.StartsWith("Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + drive + "\\ana\\prijsklasse.xls;", excel);
            Assert.StartsWith("Data Source=rihost;Initial Catalog=RIDB;", oledb);
        }
        finally
        {
            // Current directory and SystemDrive are process-wide, so they are restored for the
            // tests that run after this one.
            Environment.CurrentDirectory = saved;
            Environment.SetEnvironmentVariable("SystemDrive", savedDrive);
            Directory.Delete(folder, true);
        }
    }

    [Fact]
    public void CubeProcessingStepReportsTheToolThatCouldNotRun()
    {
        string folder = TempFolder();
        string saved = Environment.CurrentDirectory;
        string savedDrive = Environment.GetEnvironmentVariable("SystemDrive");
        // Both files are empty, so ripartitions.exe cannot be started as a program.
        File.WriteAllText(Path.Combine(folder, "ripartitions.exe"), "");
        File.WriteAllText(Path.Combine(folder, "MRG.Controls.UI.dll"), "");
        TreeView steps;
        try
        {
            Environment.CurrentDirectory = folder;
            Environment.SetEnvironmentVariable("SystemDrive", Path.Combine(folder, "drive"));
            Directory.CreateDirectory(Path.Combine(folder, "servers", "olap"));
            // The olap subfolder under AMO_SERVERS_FOLDER matches the "olap" server name set
            // below.
            Environment.SetEnvironmentVariable("AMO_SERVERS_FOLDER", Path.Combine(folder, "servers"));
            using (risetup.FormSetup form = NewForm(out steps, "Proces Kubus RI"))
            {
                Set(form, "m_server_ri", "olap");
                FieldInfo progress = form.GetType().GetField("formProcess", Any);
                object before = progress.GetValue(form);
                // Win32Exception is what Process.Start throws when the file it is given cannot be
                // run.
                Assert.IsType<Win32Exception>(Assert.ThrowsAny<Exception>(() => Call(form, "SetupProcess")));
                // the trace was started for the step: its FormProcess was made and shown, then hidden
                Assert.NotSame(before, progress.GetValue(form));
                Assert.False(((Form)progress.GetValue(form)).Visible);
            }
        }
        finally
        {
            Environment.CurrentDirectory = saved;
            Environment.SetEnvironmentVariable("SystemDrive", savedDrive);
            // The variable was not saved beforehand, so it is cleared rather than restored.
            Environment.SetEnvironmentVariable("AMO_SERVERS_FOLDER", null);
            Directory.Delete(folder, true);
        }
    }

    [Fact]
    public void FotoSiteIsMadeOnceWithItsPoolAndHandlersFirst()
    {
        string folder = TempFolder();
        string config = Path.Combine(folder, "applicationHost.config");
        string saved = Environment.GetEnvironmentVariable("IIS_APPLICATIONHOST_CONFIG");
        // The environment variable below points the step at this copy instead of a real IIS
        // configuration.
        File.Copy(Path.Combine(Data, "applicationHost.config"), config);
        TreeView steps;
        try
        {
            Environment.SetEnvironmentVariable("IIS_APPLICATIONHOST_CONFIG", config);
            using (risetup.FormSetup form = NewForm(out steps))
            {
                form.CreateFotoSite("foto", folder + "\\foto");
                // The step is called twice with the same name and path, and the assertions below
                // expect a single application, so the second call adds nothing.
                form.CreateFotoSite("foto", folder + "\\foto");
            }
            var doc = new XmlDocument();
            doc.Load(config);
            XmlNodeList apps = doc.SelectNodes("//site[@name='Default Web Site']/application[@path='/foto']");
            Assert.Equal(1, apps.Count);
            Assert.Equal("Classic .NET AppPool", ((XmlElement)apps[0]).GetAttribute("applicationPool"));
            Assert.Equal(folder + "\\foto", ((XmlElement)apps[0].SelectSingleNode("virtualDirectory")).GetAttribute("physicalPath"));
            XmlElement pool = (XmlElement)doc.SelectSingleNode("//applicationPools/add[@name='Classic .NET AppPool']");
            Assert.Equal("v2.0", pool.GetAttribute("managedRuntimeVersion"));
            Assert.Equal("Classic", pool.GetAttribute("managedPipelineMode"));
            var handlers = new List<string>();
            // Handlers are read in document order; the large-image handler must come before the
            // plain *.jpg one.
            foreach (XmlElement add in doc.SelectNodes("//location[@path='Default Web Site/foto']/system.webServer/handlers/add"))
                handlers.Add(add.GetAttribute("name") + " " + add.GetAttribute("path"));
            Assert.Equal(new[] { "Foto Large *.jpglarge", "Foto *.jpg" }, handlers);
        }
        finally
        {
            Environment.SetEnvironmentVariable("IIS_APPLICATIONHOST_CONFIG", saved);
            Directory.Delete(folder, true);
        }
    }
}
