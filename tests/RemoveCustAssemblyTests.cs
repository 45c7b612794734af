/*
 * Tests RemoveCustAssembly's Program by running its Main through ProgramMain.Run and answering its
 * dialogs from a timer. Each test builds small workbook packages in its own temporary folder: zips
 * with a relationships part, an empty workbook part and a custom-properties part. It types their
 * quoted paths into the file dialog, then records and closes each message box. It checks the
 * captured console output, the order of the messages, and the custom-properties part read back
 * from disk. Sharing the "Console" collection keeps these tests from running in parallel with
 * other tests that redirect Console.Out.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

// RemoveCustAssembly: Program's own Main, its file dialog and message boxes answered from a timer on its thread.
[Collection("Console")]
public class RemoveCustAssemblyTests
{
    /// <summary>
    /// These two properties mark a workbook as customized. Document appends them after Owner, and
    /// the first test checks that removal strips both (no "_Assembly" left) while Owner stays.
    /// </summary>
    const string Customization = "<property fmtid=\"{D5CDD505-2E9C-101B-9397-08002B2CF9AE}\" pid=\"3\" name=\"_AssemblyName\"><vt:lpwstr>*</vt:lpwstr></property>"
        + "<property fmtid=\"{D5CDD505-2E9C-101B-9397-08002B2CF9AE}\" pid=\"4\" name=\"_AssemblyLocation\"><vt:lpwstr>Book.vsto|vstolocal</vt:lpwstr></property>";

    /// <summary>
    /// xUnit makes a new instance for each test, so every test that builds documents gets its own
    /// folder named by a fresh GUID.
    /// </summary>
    readonly string folder = Path.Combine(Path.GetTempPath(), "rca-" + Guid.NewGuid().ToString("N"));

    // A workbook whose custom properties hold an Owner and, when customized, the customization's two properties.
    string Document(string name, bool customized)
    {
        // The folder is created on first use, so a test that makes no documents, such as the
        // cancel test, leaves nothing on disk.
        Directory.CreateDirectory(folder);
        string path = Path.Combine(folder, name);
        // ZipArchiveMode.Create opens the path as a new file, so each document name must be unique
        // within the folder.
        using (var zip = ZipFile.Open(path, ZipArchiveMode.Create))
        {
            // The package relationships point at the workbook and custom-properties parts. The
            // later check for xl/workbook.xml shows that rewriting the package keeps the other
            // parts.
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

    /// <summary>
    /// Disposing the writer flushes the text into the entry and closes the entry stream; this must
    /// happen before the next entry is created.
    /// </summary>
    static void Write(ZipArchive zip, string name, string text)
    {
        using (var writer = new StreamWriter(zip.CreateEntry(name).Open()))
            writer.Write(text);
    }

    /// <summary>
    /// Returns the custom-properties XML followed by every entry name joined by commas. One string
    /// can then be searched for property names and for parts that must still exist.
    /// </summary>
    static string CustomProperties(string path)
    {
        using (var zip = ZipFile.OpenRead(path))
        using (var reader = new StreamReader(zip.GetEntry("docProps/custom.xml").Open()))
            return reader.ReadToEnd() + string.Join(",", zip.Entries.Select(e => e.FullName));
    }

    // Runs Main; picked is typed into the file dialog (null: Cancel), each message box is read and closed; other tests'
    // forms are left alone.
    static string Run(string picked, List<string> messages, Action onFirstMessage)
    {
        // The program's type is found by assembly name and full type name, then handed to
        // ProgramMain.Run with this form-answering callback.
        return ProgramMain.Run(Assembly.Load("RemoveCustAssembly").GetType("RemoveCustAssembly.Program"), form =>
        {
            string text = ProgramMain.MessageText(form);
            if (text != null)
            {
                // The callback fires before the first box is recorded, while Main is still waiting
                // on it. The first test uses this moment to delete gone after readonly's message
                // and before gone is processed.
                if (messages.Count == 0 && onFirstMessage != null)
                    onFirstMessage();
                messages.Add(text);
                // Closing the box lets Main's MessageBox call return, so the program goes on to
                // the next document.
                form.Close();
            }
            else if (form.GetType().DeclaringType != typeof(CommonDialog))
                return;
            else if (picked == null)
                form.CancelButton.PerformClick();
            else
            {
                // The file dialog's active control is given the text of the picked paths. The OK
                // click is queued with BeginInvoke rather than run inside the timer tick.
                form.ActiveControl.Text = picked;
                form.BeginInvoke(new Action(form.AcceptButton.PerformClick));
            }
        });
    }

    [Fact]
    public void PickedDocuments_LoseTheirCustomizationAndEachFailureGetsItsMessage()
    {
        // customized and readonly carry the customization and plain has only Owner; gone is
        // deleted mid-run, and broken is not a zip at all.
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
            // Each path is quoted and the paths are joined by spaces, so one entry in the file
            // dialog selects all five.
            string output = Run(string.Join(" ", new[] { customized, plain, readOnly, gone, broken }.Select(p => "\"" + p + "\"")),
                messages, () => File.Delete(gone));

            // Every path is followed by a space; only customized and plain end with a line break,
            // and only customized reports a removal.
            Assert.Equal(customized + " customization removed." + Environment.NewLine + plain + " " + Environment.NewLine
                + readOnly + " " + gone + " " + broken + " ", output);
            // Messages come in processing order: read-only, then missing, then broken's failure
            // with its detail after the first line, then "Done.". A count of four means customized
            // and plain raise no box.
            Assert.Equal(new[] { "The specified document is read-only.", "The specified document does not exist." }, messages.Take(2));
            Assert.StartsWith("The customization could not be removed.\n", messages[2]);
            Assert.Equal("Done.", messages.Last());
            Assert.Equal(4, messages.Count);

            string properties = CustomProperties(customized);
            Assert.Contains("name=\"Owner\"", properties);
            Assert.DoesNotContain("_Assembly", properties);
            Assert.Contains("xl/workbook.xml", properties);
            // The read-only document keeps its customization.
            Assert.Contains("_AssemblyLocation", CustomProperties(readOnly));
        }
        finally
        {
            // The read-only attribute is cleared first, because a recursive Directory.Delete fails
            // on read-only files.
            File.SetAttributes(readOnly, FileAttributes.Normal);
            Directory.Delete(folder, true);
        }
    }

    [Fact]
    public void CancelledDialog_EndsWithoutOutputOrDone()
    {
        var messages = new List<string>();
        // With Cancel there is no console output and no message box, not even "Done.".
        Assert.Equal("", Run(null, messages, null));
        Assert.Empty(messages);
    }
}
