using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;

// RemoveCustAssembly: Program's own Main, its file dialog and message boxes answered from a timer on its thread.
[Collection("Console")]
public class RemoveCustAssemblyTests
{
    const string Customization = "<property fmtid=\"{D5CDD505-2E9C-101B-9397-08002B2CF9AE}\" pid=\"3\" name=\"_AssemblyName\"><vt:lpwstr>*</vt:lpwstr></property>"
        + "<property fmtid=\"{D5CDD505-2E9C-101B-9397-08002B2CF9AE}\" pid=\"4\" name=\"_AssemblyLocation\"><vt:lpwstr>Book.vsto|vstolocal</vt:lpwstr></property>";

    readonly string folder = Path.Combine(Path.GetTempPath(), "rca-" + Guid.NewGuid().ToString("N"));

    // A workbook whose custom properties hold an Owner and, when customized, the customization's two properties.
    string Document(string name, bool customized)
    {
        Directory.CreateDirectory(folder);
        string path = Path.Combine(folder, name);
        using (var zip = ZipFile.Open(path, ZipArchiveMode.Create))
        {
            Write(zip, "_rels/.rels", "<Relationships xmlns=\"http://schemas.openxmlformats.org/package/2006/relationships\">"
                + "<Relationship Id=\"rId1\" Type=\"http://schemas.openxmlformats.org/officeDocument/2006/relationships/officeDocument\" Target=\"xl/workbook.xml\"/>"
                + "<Relationship Id=\"rId2\" Type=\"http://schemas.openxmlformats.org/officeDocument/2006/relationships/custom-properties\" Target=\"docProps/custom.xml\"/></Relationships>");
            Write(zip, "xl/workbook.xml", "<workbook xmlns=\"http://schemas.openxmlformats.org/spreadsheetml/2006/main\"/>");
            Write(zip, "docProps/custom.xml", "<Properties xmlns=\"http://schemas.openxmlformats.org/officeDocument/2006/custom-properties\" xmlns:vt=\"http://schemas.openxmlformats.org/officeDocument/2006/docPropsVTypes\">"
                + "<property fmtid=\"{D5CDD505-2E9C-101B-9397-08002B2CF9AE}\" pid=\"2\" name=\"Owner\"><vt:lpwstr>me</vt:lpwstr></property>"
                + (customized ? Customization : "") + "</Properties>");
        }
        return path;
    }

    static void Write(ZipArchive zip, string name, string text)
    {
        using (var writer = new StreamWriter(zip.CreateEntry(name).Open()))
            writer.Write(text);
    }

    static string CustomProperties(string path)
    {
        using (var zip = ZipFile.OpenRead(path))
        using (var reader = new StreamReader(zip.GetEntry("docProps/custom.xml").Open()))
            return reader.ReadToEnd() + string.Join(",", zip.Entries.Select(e => e.FullName));
    }

    // Runs Main on an STA thread; picked is typed into the file dialog (null: Cancel), each message box is read and closed.
    static string Run(string picked, List<string> messages, Action onFirstMessage)
    {
        Type program = Assembly.Load("RemoveCustAssembly").GetType("RemoveCustAssembly.Program");
        var output = new StringWriter();
        Exception error = null;
        var thread = new Thread(() =>
        {
            // Mono's message box and file dialog forms, each answered from the tick after the one that first lists it
            // (Mono hangs when one is closed before it shows); other tests' forms are left alone
            var seen = new HashSet<Form>();
            Func<Form, bool> ours = f => f.GetType().DeclaringType == typeof(MessageBox) || f.GetType().DeclaringType == typeof(CommonDialog);
            var timer = new System.Windows.Forms.Timer { Interval = 250 };
            timer.Tick += (s, e) =>
            {
                foreach (Form form in Application.OpenForms.Cast<Form>().Where(f => ours(f) && !seen.Add(f)).ToArray())
                {
                    FieldInfo text = form.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic);
                    if (text != null)
                    {
                        if (messages.Count == 0 && onFirstMessage != null)
                            onFirstMessage();
                        messages.Add((string)text.GetValue(form));
                        form.Close();
                    }
                    else if (picked == null)
                        form.CancelButton.PerformClick();
                    else
                    {
                        form.ActiveControl.Text = picked;
                        form.BeginInvoke(new Action(form.AcceptButton.PerformClick));
                    }
                }
            };
            timer.Start();
            try { program.GetMethod("Main", BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, new object[] { new string[0] }); }
            catch (Exception e) { error = e; }
            timer.Dispose();
        });
        thread.SetApartmentState(ApartmentState.STA);
        thread.IsBackground = true;
        TextWriter old = Console.Out;
        Console.SetOut(output);
        try
        {
            thread.Start();
            Assert.True(thread.Join(30000), "the program did not end: " + output);
        }
        finally { Console.SetOut(old); }
        Assert.Null(error);
        return output.ToString();
    }

    [Fact]
    public void PickedDocuments_LoseTheirCustomizationAndEachFailureGetsItsMessage()
    {
        string customized = Document("customized.xlsx", true);
        string plain = Document("plain.xlsx", false);
        string readOnly = Document("readonly.xlsx", true);
        File.SetAttributes(readOnly, FileAttributes.ReadOnly);
        string gone = Document("gone.xlsx", false);
        string broken = Path.Combine(folder, "broken.xlsx");
        File.WriteAllText(broken, "not a package");
        var messages = new List<string>();
        try
        {
            string output = Run(string.Join(" ", new[] { customized, plain, readOnly, gone, broken }.Select(p => "\"" + p + "\"")),
                messages, () => File.Delete(gone));

            Assert.Equal(customized + " customization removed." + Environment.NewLine + plain + " " + Environment.NewLine
                + readOnly + " " + gone + " " + broken + " ", output);
            Assert.Equal(new[] { "The specified document is read-only.", "The specified document does not exist." }, messages.Take(2));
            Assert.StartsWith("The customization could not be removed.\n", messages[2]);
            Assert.Equal("Done.", messages.Last());
            Assert.Equal(4, messages.Count);

            string properties = CustomProperties(customized);
            Assert.Contains("name=\"Owner\"", properties);
            Assert.DoesNotContain("_Assembly", properties);
            Assert.Contains("xl/workbook.xml", properties);
            Assert.Contains("_AssemblyLocation", CustomProperties(readOnly));
        }
        finally
        {
            File.SetAttributes(readOnly, FileAttributes.Normal);
            Directory.Delete(folder, true);
        }
    }

    [Fact]
    public void CancelledDialog_EndsWithoutOutputOrDone()
    {
        var messages = new List<string>();
        Assert.Equal("", Run(null, messages, null));
        Assert.Empty(messages);
    }
}
