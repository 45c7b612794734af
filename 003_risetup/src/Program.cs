using System;
using System.Windows.Forms;

namespace risetup
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            // Must run before the first window is created.
            Application.SetCompatibleTextRenderingDefault(false);
            // The application ends when this main form closes.
            Application.Run(new FormSetup());
        }
    }
}
