/*
 * Tests FormSetup's start-up, template selection and Install validation, with no server involved.
 * Answering runs an action while a WinForms timer on the same thread polls for visible modal
 * forms. It records message-box text through the msgbox_text field and lets a callback set each
 * DialogResult, which closes the dialog. The timer keeps ticking because the modal loop of each
 * dialog pumps messages. The start-up test writes a uniquely named installation under
 * HKLM\Software\risetup\installed and picks it in FormInstalled. It answers any other dialog with
 * No, checks the fields that were loaded and removes its keys in finally.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.Win32;
using Xunit;

// risetup: the wizard's start (the installations kept in the registry, chosen in FormInstalled), the template's
// ticked steps and the check before Install, run through FormSetup's own code. The dialogs the code opens are
// answered by a timer, as a user would: the IPv6 question with No.
[Collection("Console")]
public class RisetupTests
{
    const BindingFlags Any = BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public;

    static object Get(object o, string field) { return o.GetType().GetField(field, Any).GetValue(o); }

    /// <summary>
    /// Unlike Call in the steps tests, this does not unwrap exceptions; a failing method surfaces
    /// as TargetInvocationException.
    /// </summary>
    static void Call(object o, string method, params object[] args) { o.GetType().GetMethod(method, Any).Invoke(o, args); }

    /// <summary>Runs action while a timer answers each dialog that opens; returns the texts of the message boxes.</summary>
    static List<string> Answering(Action action, Func<Form, bool> answer)
    {
        var messages = new List<string>();
        var seen = new HashSet<Form>();
        // This WinForms timer ticks only while a message loop runs on this thread, for example
        // inside a dialog or message box that the action opens.
        var timer = new Timer { Interval = 100 };
        timer.Tick += (s, e) =>
        {
            // OpenForms is copied first, because answering a dialog can close it and change the
            // collection during the loop.
            foreach (Form f in new List<Form>(System.Linq.Enumerable.OfType<Form>(Application.OpenForms)))
                if (f.Modal && !seen.Contains(f) && f.Visible)
                {
                    FieldInfo text = f.GetType().GetField("msgbox_text", Any);
                    if (text != null)
                        messages.Add((string)text.GetValue(f));
                    // A form is marked seen only when answer returns true; otherwise it is offered
                    // again on a later tick, and its text is recorded again.
                    if (answer(f))
                        seen.Add(f);
                }
        };
        timer.Start();
        try { action(); }
        finally { timer.Dispose(); }
        return messages;
    }

    [Fact]
    public void StartListsTheRegistrysInstallationsAndLoadsTheChosenOne()
    {
        string name = "test" + Guid.NewGuid().ToString("N");
        // had decides the cleanup: remove only this test's subkey, or the whole installed key if
        // this test created it.
        bool had = Registry.LocalMachine.OpenSubKey(@"Software\risetup\installed") != null;
        using (RegistryKey key = Registry.LocalMachine.CreateSubKey(@"Software\risetup\installed\" + name))
        {
            key.SetValue("m_server_ri", "rihost\\ACA");
            key.SetValue("m_db_ri", "RI");
            key.SetValue("m_olap_ri", "RI OLAP");
            key.SetValue("m_server_re", "rehost");
            key.SetValue("m_db_re", "NAV");
            key.SetValue("m_company", "Cronus");
            key.SetValue("m_template", "Update Installatie");
        }
        var listed = new List<string>();
        var form = new risetup.FormSetup();
        try
        {
            // Showing the form runs its start-up, which opens FormInstalled and may ask the IPv6
            // question.
            List<string> messages = Answering(() => form.Show(), f =>
            {
                if (f is risetup.FormInstalled)
                {
                    ComboBox installed = (ComboBox)Get(f, "comboBoxInstalled");
                    foreach (risetup.InstalledItem item in installed.Items)
                        listed.Add(item.item);
                    // listed was filled in combo-box order, so the index found in it selects the
                    // same item in the combo box.
                    installed.SelectedIndex = listed.IndexOf(name);
                    f.DialogResult = DialogResult.OK;
                }
                else
                    f.DialogResult = DialogResult.No;
                return true;
            });
            // The IPv6 question may not appear at all; when any box does appear, the first one
            // must be that question.
            Assert.True(messages.Count == 0 || messages[0].StartsWith("De IPv6 Components"));
            // The list always starts with an empty entry.
            Assert.Equal("", listed[0]);
            Assert.Contains(name, listed);
            Assert.Equal("rihost\\ACA", ((ComboBox)Get(form, "comboBoxServerRI")).Text);
            Assert.Equal("Cronus", ((ComboBox)Get(form, "comboBoxCompany")).Text);
            Assert.Equal("Update Installatie", ((ComboBox)Get(form, "comboBoxTemplate")).SelectedItem);
            Assert.True(form.Visible);
        }
        finally
        {
            form.Dispose();
            if (had)
                Registry.LocalMachine.DeleteSubKeyTree(@"Software\risetup\installed\" + name);
            else
                Registry.LocalMachine.DeleteSubKeyTree(@"Software\risetup\installed");
        }
    }

    [Fact]
    public void TemplateTicksItsSteps()
    {
        using (var form = new risetup.FormSetup())
        {
            ((ComboBox)Get(form, "comboBoxTemplate")).SelectedItem = "Update Installatie";
            var unticked = new List<string>();
            foreach (TreeNode node in ((TreeView)Get(form, "tvSetup")).Nodes)
                if (!node.Checked)
                    unticked.Add(node.Name);
            unticked.Sort();
            // After "Update Installatie" is chosen, exactly these three top-level steps stay
            // unticked; the list is sorted so order does not matter.
            Assert.Equal(new[] { "Creatie Database RI", "Instellen Analysis Services RI", "Instellen Foto-module RI" }, unticked);
        }
    }

    [Fact]
    public void InstallWithAnEmptyFieldSaysSoAndStartsNothing()
    {
        using (var form = new risetup.FormSetup())
        {
            ((ComboBox)Get(form, "comboBoxServerRI")).Text = "rihost";
            // Only the RI server is filled in, so Install must show the single validation message
            // and confirm it with OK.
            List<string> messages = Answering(() => Call(form, "buttonInstall_Click", form, EventArgs.Empty), f =>
            {
                f.DialogResult = DialogResult.OK;
                return true;
            });
            Assert.Equal(new[] { "Sommige gegevens zijn niet correct ingevuld." }, messages);
            // A worker that is not busy and an m_server_ri that is still null show that no install
            // started and no values were taken over.
            Assert.False(((System.ComponentModel.BackgroundWorker)Get(form, "backgroundWorker")).IsBusy);
            Assert.Null(Get(form, "m_server_ri"));
        }
    }
}
