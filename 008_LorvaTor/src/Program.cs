/*
 * Starts the report manager and holds the state and helpers the rest of the program shares. Main
 * makes sure the OLAP client drivers are present and shows a wait window. It then creates the SSRS
 * object that Expression also uses, and runs either the export form for a /EXPORT command line or
 * the report list form. Log appends errors to a per-user text file and never throws, and
 * WriteToCsvFile is a DataTable extension that writes a header line and one line per row.
 */
using System;
using System.Windows.Forms;
using Microsoft.AnalysisServices.AdomdClient;
using Microsoft.AnalysisServices;
using System.Text;
using System.Data;
using System.IO;
using System.Security.Permissions;
using System.Security.Principal;

using System.Diagnostics;
using System.Web.UI;

namespace LorvaTor
{
    static class Program
    {
        public static Wait wait;
        public static string xmlfile = "LorvaTor.xml";
        public static XmlSettings settings = new XmlSettings();
        public static ArtStruct MerchStruct = new ArtStruct();
        public static Server server = new Server();
        public static AdomdConnection connection;

        public static string argCmd = string.Empty;
        public static string argFormat = string.Empty;
        public static string argDataSet = string.Empty;
        public static string argExportFile = string.Empty;
        public static bool argSilent = false;

        public static bool UserModus = false;

        /// <summary>
        /// Created in Main before any form runs; Expression calls it to re-read the current report
        /// when it meets a Globals reference.
        /// </summary>
        public static SSRS ssrs;

        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            // Runs before any window is created, so an installer started here holds up start-up
            // until msiexec exits.
            InstallOlapDrivers();

            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            wait = new Wait();
            wait.labelWait.Text = "Opstarten RI Report Manager ...";
            wait.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            wait.Show();
            Application.DoEvents();

            UserModus = true;

            ssrs = new SSRS();

            // Command line: /EXPORT format dataset exportfile [SILENT], each later argument
            // optional and defaulting to empty or false. When the first argument is not /EXPORT,
            // no form is started and Main returns.
            if (args.Length > 0)
            {
                argCmd = args[0].ToUpper();
                if (argCmd == "/EXPORT")
                {


                    //export report from cmdline 
                    argFormat = string.Empty;
                    if (args.Length > 1)
                    {
                        argFormat = args[1].ToUpper();
                    }
                    argDataSet = string.Empty;
                    if (args.Length > 2)
                    {
                        argDataSet = args[2];
                    }
                    argExportFile = string.Empty;
                    if (args.Length > 3)
                    {
                        argExportFile = args[3];
                    }
                    string argSilentVar= string.Empty;
                    if (args.Length > 4)
                    {
                        argSilentVar = args[4];
                        argSilent = (argSilentVar.ToUpper() == "SILENT");
                    }

                    // The dataset's folder, with "datasets" removed, becomes the current directory
                    // before settings load. Example: C:\Templates\datasets\sales.xml gives
                    // C:\Templates\. Every occurrence of "datasets" in the path is removed, not
                    // only the last folder name.
                    if (argDataSet.Length > 0)
                    {
                        string dir = Path.GetDirectoryName(argDataSet);
                        {
                            // "datasets\file.xml" leaves no folder: the template folder is the current one.
                            if (dir.Replace("datasets", "").Length > 0)
                            {
                                string template_path = dir.Replace("datasets", "");
                                Directory.SetCurrentDirectory(template_path);
                            }
                        }
                    }
                    
                    settings.Load();

                    // When the SSRS object reports a shutdown, the export form is never shown.
                    if (ssrs.IsShutdown())
                    {
                        return;
                    }

                    wait.Hide();
                    Application.Run(new FormExport(null));
                    return;

                }
            }
            else
            {
                Application.Run(new FormReports());
            }
 
        }

        
        public static bool IsAdministrator()
        {
            WindowsIdentity current = WindowsIdentity.GetCurrent();
            WindowsPrincipal windowsPrincipal = new WindowsPrincipal(current);
            return windowsPrincipal.IsInRole(WindowsBuiltInRole.Administrator);
        }

        /// <summary>
        /// Runs msiexec with a progress-only UI, no restart and a per-machine install, and waits
        /// for it. Returns true once msiexec has exited, whatever its exit code; false only when
        /// starting or waiting throws.
        /// </summary>
        public static bool RunInstallMSI(string sMSIPath)
        {
            Log(string.Format("Installing: {0}", sMSIPath));
            try
            {
                System.Diagnostics.Process pr = new System.Diagnostics.Process();
                pr.StartInfo.FileName = "msiexec.exe";
                pr.StartInfo.Arguments = string.Format(" /passive /norestart /i \"{0}\" ALLUSERS=1", sMSIPath);
                pr.Start();
                pr.WaitForExit();
                return true;
            }
            catch
            {
                Log("There was a problem installing the application!");
                return false;
            }
        }

        /// <summary>
        /// The ClassesRoot key MSOLAP.6 is the presence test. When it is missing, both installers
        /// run from the relative Tools folder, ADOMD first; an existing key is closed again right
        /// away.
        /// </summary>
        private static void InstallOlapDrivers()
        {
            Microsoft.Win32.RegistryKey rk;
            string key = "MSOLAP.6";
            rk = Microsoft.Win32.Registry.ClassesRoot.OpenSubKey(key);
            if (rk == null)
            {
                RunInstallMSI("Tools\\SQL_AS_ADOMD.msi");
                RunInstallMSI("Tools\\SQL_AS_OLEDB.msi");
            }
            else
            {
                rk.Close();
            }

        }

        /// <summary>
        /// Format is Family:Size:Style, e.g. "Arial:10:Bold"; the size is written in the current
        /// culture, which StringToFont also parses with.
        /// </summary>
        public static string FontToString(System.Drawing.Font font)
        {
            return font.FontFamily.Name + ":" + font.Size + ":" + font.Style.ToString();
        }

        /// <summary>
        /// Expects exactly three colon-separated parts, otherwise throws ArgumentException. A style
        /// outside the list, including combined styles such as "Bold, Italic", falls back to
        /// Regular.
        /// </summary>
        public static System.Drawing.Font StringToFont(string font)
        {
            string[] fontdetails = font.Split(":".ToCharArray());
            if (fontdetails.Length != 3)
            {
                throw new ArgumentException("Not a valid font string", "font");
            }
            System.Drawing.FontStyle style = System.Drawing.FontStyle.Regular;
            switch (fontdetails[2])
            {
                case "Bold":
                    style = System.Drawing.FontStyle.Bold;
                    break;
                case "Italic":
                    style = System.Drawing.FontStyle.Italic;
                    break;
                case "Regular":
                    style = System.Drawing.FontStyle.Regular;
                    break;
                case "Strikeout":
                    style = System.Drawing.FontStyle.Strikeout;
                    break;
                case "Underline":
                    style = System.Drawing.FontStyle.Underline;
                    break;
            }
            return new System.Drawing.Font(fontdetails[0], float.Parse(fontdetails[1]), style);
        }

        /// <summary>
        /// A leading slash or backslash, as in \\server\share, counts as network without further
        /// checks; otherwise the drive type of the path's root decides.
        /// </summary>
        public static bool IsNetworkPath(string path)
        {
            if ((path.StartsWith(@"/")) || (path.StartsWith(@"\")))
            {
                return true;
            }

            String pathRoot = Path.GetPathRoot(path);
            DriveInfo info = new DriveInfo(pathRoot);
            return info.DriveType == DriveType.Network;
        }

        /// <summary>
        /// Stack trace and message are joined without a separator into a single entry.
        /// </summary>
        public static void Log(Exception ex)
        {
            string log="";
            if (ex.StackTrace != null)
            {
                log += "StackTrace: " + ex.StackTrace;
            }
            if (ex.Message != null)
            {
                log += "Message: " + ex.Message;
            }

            Log(log);
        }

        public static void Log(string log)
        {
            try
            {

                string path;
                path = Application.LocalUserAppDataPath + "\\" + "LorvaTor" + "\\log";


                if (!settings.LocalTempFiles)
                {
                    string domain = System.Environment.GetEnvironmentVariable("USERDOMAIN");
                    string username = System.Environment.GetEnvironmentVariable("USERNAME");
                    if (domain.Length > 0)
                    {
                        path = "TempFiles\\" + domain + "\\" + username + "\\" + "log";
                    }
                    else
                    {
                        path = "TempFiles\\" + username + "\\" + "log";
                    }

                }

                if (!System.IO.Directory.Exists(path))
                {
                    System.IO.Directory.CreateDirectory(path);
                }
                string filename = "errors.txt";

                string fullfilename = path + "\\" + filename;
                System.IO.StreamWriter sw = System.IO.File.AppendText(fullfilename);
                string date = string.Format("{0}:", DateTime.Now.ToString());
                sw.WriteLine(date);
                sw.WriteLine(log);
                sw.Close();
            }
            catch(Exception)
            {
                ;
            }
        }

        /// <summary>
        /// A null table writes nothing and creates no file. Example: columns Name and Amount with
        /// one row ("A", 1.5) give the line Name,Amount and then "A",1.5, each ended by a newline.
        /// </summary>
        public static void WriteToCsvFile(this DataTable dataTable, string filePath)
        {
            if (dataTable == null)
                return;

            StringBuilder fileContent = new StringBuilder();

            foreach (var col in dataTable.Columns)
            {
                fileContent.Append(col.ToString() + ",");
            }

            // Each line is built with a comma after every value, and the final comma is then
            // replaced by a newline; rows get the same treatment below.
            if (fileContent.Length > 0)
            {
                fileContent.Replace(",", System.Environment.NewLine, fileContent.Length -1, 1 );
            }
            Type t;
            foreach (var row in dataTable.Rows)
            {
                foreach (object o in ((DataRow)row).ItemArray)
                {
                    
                    t=o.GetType();
                    // Strings are quoted, dates use the sortable yyyy-MM-ddTHH:mm:ss form, and
                    // everything else uses the invariant culture, so decimals use '.' and DBNull
                    // becomes an empty field.
                    if (t==typeof(string))
                    {
                        fileContent.Append("\"" + o.ToString() + "\"" + ",");
                    }
                    else if (t == typeof(DateTime))
                    {
                        DateTime dt = (DateTime)o;
                        fileContent.Append(dt.ToString("s") + ",");
                    }
                    else
                    {
                        fileContent.Append(string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0}", o) + ",");
                    }
                }

                fileContent.Replace(",", System.Environment.NewLine, fileContent.Length - 1, 1 );
            }

            // Replaces any existing file at that path.
            System.IO.File.WriteAllText(filePath, fileContent.ToString());
        }


    }
}
