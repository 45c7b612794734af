using System;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Xml;
using LorvaTor;
using Xunit;

// LorvaTor's export of a report data set: the command line /EXPORT, the data-set files of the datasets
// folder, and the report's expressions (parameters, Globals, the report's code) compiled as Visual Basic
// by the served compiler (008_LorvaTor/vbnc on PATH). Data: tests/lorvator/export (Omzet.rdl, Settings.xml,
// datasets/Verkoop.xml).
[Collection("Console")]
public class LorvaTorExportTests : IDisposable
{
    readonly string folder = Path.Combine(Path.GetTempPath(), "lorvator-export-" + Guid.NewGuid().ToString("N"));
    readonly string data;
    readonly string current = Directory.GetCurrentDirectory();

    public LorvaTorExportTests()
    {
        string root = AppDomain.CurrentDomain.BaseDirectory;
        while (!File.Exists(Path.Combine(root, "008_LorvaTor", "vbnc")))
            root = Path.GetDirectoryName(root.TrimEnd('/'));
        data = Path.Combine(root, "tests", "lorvator", "export");
        Environment.SetEnvironmentVariable("PATH", Path.Combine(root, "008_LorvaTor") + ":" + Environment.GetEnvironmentVariable("PATH"));

        Directory.CreateDirectory(Path.Combine(folder, "datasets"));
        File.Copy(Path.Combine(data, "Settings.xml"), Path.Combine(folder, "Settings.xml"));
        File.Copy(Path.Combine(data, "datasets", "Verkoop.xml"), Path.Combine(folder, "datasets", "Verkoop.xml"));
        // Settings.xml's cube, NAFIN on localhost, on the stand-in Analysis server.
        Directory.CreateDirectory(Path.Combine(folder, "servers", "localhost"));
        File.WriteAllText(Path.Combine(folder, "servers", "localhost", "NAFIN.xml"), "<Database><Name>NAFIN</Name><ID>NAFIN</ID></Database>");
        Program.ssrs = new SSRS();
    }

    public void Dispose()
    {
        Directory.SetCurrentDirectory(current);
        Directory.Delete(folder, true);
    }

    ReportInstance Omzet()
    {
        XmlDocument doc = new XmlDocument();
        doc.Load(Path.Combine(data, "Omzet.rdl"));
        RIReport rireport = new RIReport("", "Omzet.rdl", "/Financieel", "", false, false);
        LorvaTor.ReportService.Property name = new LorvaTor.ReportService.Property();
        name.Name = "Name";
        name.Value = "Omzet";
        rireport.properties = new LorvaTor.ReportService.Property[] { name };
        return new ReportInstance(rireport, doc);
    }

    // A compile error shows a message box; the evaluation runs aside so that such a fault fails the test.
    static T Within<T>(Func<T> evaluate)
    {
        T result = default(T);
        Thread thread = new Thread(() => result = evaluate());
        thread.IsBackground = true;
        thread.Start();
        Assert.True(thread.Join(60000), "evaluation did not end (Visual Basic compile error?)");
        return result;
    }

    // LorvaTor /EXPORT CSV datasets\<file>.xml <exportfile> SILENT: the saved data set runs up to its Analysis
    // Services data source, whose stand-in runs no MDX; the silent run logs the failure and writes no file.
    string Export(string dataset)
    {
        ProcessStartInfo start = new ProcessStartInfo("mono", string.Format("\"{0}\" /EXPORT CSV \"{1}\" uit.csv SILENT",
            Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "LorvaTor.exe"), dataset));
        start.WorkingDirectory = folder;
        start.UseShellExecute = false;
        start.EnvironmentVariables["MONO_IOMAP"] = "all";
        start.EnvironmentVariables["XDG_DATA_HOME"] = Path.Combine(folder, "user");
        start.EnvironmentVariables["AMO_SERVERS_FOLDER"] = Path.Combine(folder, "servers");
        using (Process process = Process.Start(start))
        {
            Assert.True(process.WaitForExit(120000), "LorvaTor /EXPORT did not end");
            Assert.Equal(0, process.ExitCode);
        }
        Assert.False(File.Exists(Path.Combine(folder, "export", "uit.csv")));
        string[] logs = Directory.GetFiles(Path.Combine(folder, "user"), "errors.txt", SearchOption.AllDirectories);
        return File.ReadAllText(logs[0]);
    }

    [Fact]
    public void CommandLineExport_RunsTheSavedDataSetUpToItsDataSourceAndLogsTheFailure()
    {
        string log = Export("datasets\\Verkoop.xml");
        Assert.Contains("without an Analysis Services engine", log);
        Assert.DoesNotContain("niet aanwezig", log);
    }

    // The data-set list holds only the files present, so a missing one leaves the choice empty.
    [Fact]
    public void CommandLineExport_OfAMissingDataSetLogsIt()
    {
        string log = Export(Path.Combine(folder, "datasets", "Ontbreekt.xml"));
        Assert.Contains("DataSet  is niet aanwezig", log);
        Assert.DoesNotContain("Analysis Services", log);
    }

    [Fact]
    public void DataSet_ParsedFromTheReportIsSavedAndLoadedBack()
    {
        Directory.SetCurrentDirectory(folder);
        ReportInstance instance = Omzet();
        Assert.Equal(new[] { "Verkoop", "Winkels", "Ongebruikt" }, instance.ReportDataSets.Keys);

        ReportDataSet rds = new ReportDataSet(instance.ReportDataSets["Verkoop"]);
        rds.DataSetQuery = Within(() => rds.ParseQueryParameters()) + " -- bewerkt";
        rds.SaveDataSet("Verkoop.xml");

        ReportDataSet loaded = new ReportDataSet((ReportInstance)null);
        Assert.True(loaded.LoadDataSet("Verkoop.xml"));
        Assert.Equal("Verkoop", loaded.Name);
        Assert.Equal("RI", loaded.DataSourceName);
        Assert.Equal("OLEDB-MD", loaded.DataProvider);
        Assert.Equal("", loaded.ConnectString);
        Assert.Equal("SELECT [Measures].[Omzet] ON 0 FROM [Verkoop] WHERE STRTOSET(@Jaar) -- bewerkt", loaded.DataSetQuery);
        Assert.Equal("2024", loaded.QueryParameterValues["Jaar"]);
        Assert.Equal("{W1,W2}", loaded.QueryParameterValues["Winkel"]);
        Assert.Empty(instance.ReportDataSets["Verkoop"].QueryParameterValues);

        Assert.False(loaded.LoadDataSet("Ontbreekt.xml"));
    }

    [Fact]
    public void DataSet_QueryGivenAsExpressionIsEvaluatedForTheReportDatabase()
    {
        ReportDataSet rds = Omzet().ReportDataSets["Winkels"];
        Assert.Equal("SELECT Code, Naam FROM Winkel WHERE Jaar = 2024", Within(() => rds.ParseQueryParameters()));
        Assert.Equal("SQL", rds.DataProvider);
    }

    [Fact]
    public void Expression_WithParametersGlobalsAndReportCodeEvaluatesToItsValue()
    {
        ReportInstance instance = Omzet();
        // Winkelgroep is declared before Winkel, and Globals!ReportName ends the expression.
        Expression expression = new Expression(ref instance,
            "=\"Rapport \" & Parameters!Winkelgroep.Value & \" \" & Parameters!Winkel.Label & \" \" & Code.Vorig(Parameters!Jaar.Value) & \" \" & Globals!ReportName");
        Assert.Equal("Rapport Oost {Brussel,Gent} 2023 Omzet", Within(() => expression.CompileAndExecute()));
        // Evaluated again, the cached code gets the values once more.
        Assert.Equal("Rapport Oost {Brussel,Gent} 2023 Omzet", Within(() => expression.CompileAndExecute()));
    }

    [Fact]
    public void Expression_FieldNamedAsTheStartOfAnotherIsStillRead()
    {
        ReportInstance instance = Omzet();
        DataTable fields = new DataTable();
        fields.Columns.Add("AB");
        fields.Columns.Add("A");
        fields.Rows.Add("x", "y");
        Expression expression = new Expression(ref instance, "=Fields!AB.Value & \"-\" & Fields!A.Value", fields);
        Assert.Equal("x-y", Within(() => expression.CompileAndExecute()));
    }
}
