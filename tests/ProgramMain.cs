using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;

// Runs a program's own Main as a user would: on an STA thread with Console redirected, while a timer on that thread
// hands each open form to answer, from the tick after the one that first lists it (Mono hangs when a form is
// closed before it shows).
static class ProgramMain
{
    public static string Run(Type program, Action<Form> answer)
    {
        StringWriter output = new StringWriter();
        Exception error = null;
        Thread thread = new Thread(() =>
        {
            HashSet<Form> seen = new HashSet<Form>();
            System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 250 };
            timer.Tick += (s, e) =>
            {
                foreach (Form form in Application.OpenForms.Cast<Form>().Where(f => !seen.Add(f)).ToArray())
                    answer(form);
            };
            timer.Start();
            try
            {
                program.GetMethod("Main", BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public)
                    .Invoke(null, new object[] { new string[0] });
            }
            catch (Exception e) { error = e; }
            timer.Dispose();
        });
        thread.SetApartmentState(ApartmentState.STA);
        thread.IsBackground = true;
        TextWriter console = Console.Out;
        Console.SetOut(output);
        try
        {
            thread.Start();
            Assert.True(thread.Join(30000), "the program did not end: " + output);
        }
        finally { Console.SetOut(console); }
        Assert.Null(error);
        return output.ToString();
    }

    /// <summary>The text of one of Mono's message boxes; null for any other form.</summary>
    public static string MessageText(Form form)
    {
        FieldInfo text = form.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic);
        return text == null ? null : (string)text.GetValue(form);
    }
}
