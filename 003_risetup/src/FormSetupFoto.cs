/*
 * Installs the photo module for a web server: it checks the IIS registry entries, copies a bundled
 * "foto" folder into the web root, and registers it as an application under "Default Web Site".
 * The application runs on a Classic-pipeline, v2.0 application pool, with two ISAPI handlers for
 * *.jpg and *.jpglarge requests. SetupFoto drives the sequence: SetupIISFoto first fills the
 * wwwfoto field, a dialog may then override it, and the copy and CreateFotoSite both use that
 * final value. Optionally, it writes and runs a command script that pulls *.jpg files from a
 * network location. Other helpers find the path prefixes stored in the picture table that
 * correspond to the copied files, and build a nested SQL replace expression that maps those
 * prefixes to the local /foto URL.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Windows.Forms;
using System.Collections.Specialized;
using Microsoft.Web.Administration;
using System.IO;
using System.Diagnostics;
using Microsoft.Win32;

namespace risetup
{
    public partial class FormSetup : Form
    {
        /// <summary>
        /// Rebuilds both the application pool and the application from scratch, so running setup
        /// twice replaces the earlier configuration instead of adding to it.
        /// </summary>
        public void CreateFotoSite(String nameDirectory, String realPath)
        {
            ServerManager serverManager = new ServerManager();
            String apppoolname = "Classic .NET AppPool";
            ApplicationPool appPool;
            appPool = serverManager.ApplicationPools[apppoolname];
            if(appPool != null)
            {
                // The pool is removed and the removal committed before CreateApplicationPool runs,
                // so the new pool is created under the same name without a clash.
                serverManager.ApplicationPools.Remove(appPool);
                serverManager.CommitChanges();
            }
            CreateApplicationPool(apppoolname, Microsoft.Web.Administration.ProcessModelIdentityType.ApplicationPoolIdentity, "", "", "v2.0", true, false, Microsoft.Web.Administration.ManagedPipelineMode.Classic, 1000, new TimeSpan(0, 20, 0), 0, new TimeSpan(0, 0, 0));
            Site defaultSite = serverManager.Sites["Default Web Site"];
            Microsoft.Web.Administration.Application application;
            // Any exception from the lookup or the removal is swallowed, and the Add below runs in
            // either case.
            try
            {
                application = defaultSite.Applications["/" + nameDirectory];
                if (application != null)
                {
                    defaultSite.Applications.Remove(application);
                }
            }
            catch (Exception)
            {
            }
            application = defaultSite.Applications.Add("/" + nameDirectory, realPath);
            application.ApplicationPoolName = apppoolname;
            serverManager.CommitChanges();
            
            // The handler section is opened at location "Default Web Site/<nameDirectory>", so the
            // handler entries apply only to this application.
            Configuration config = serverManager.GetApplicationHostConfiguration();

            ConfigurationSection handlerSection = config.GetSection("system.webServer/handlers", "Default Web Site/" + nameDirectory);
            ConfigurationElementCollection sectionCollection = handlerSection.GetCollection();
            // Any existing "Foto" entry is dropped before the new one is added, which keeps a
            // single entry on reruns. The loop exits right after Remove instead of continuing to
            // enumerate a collection that has just changed.
            foreach (ConfigurationElement e in sectionCollection)
            {
                if((String)e["name"] == "Foto")
                {
                    sectionCollection.Remove(e);
                    break;
                }
            }
            ConfigurationElement fotoSection = sectionCollection.CreateElement("add");
            fotoSection["name"] = "Foto";
            fotoSection["path"] = "*.jpg";
            fotoSection["verb"] = "*";
            fotoSection["type"] = "";
            fotoSection["modules"] = "IsapiModule";
            String windir = Environment.GetEnvironmentVariable("windir");
            // The 64-bit v2.0 ISAPI dll matches the preCondition below and the v2.0 Classic pool
            // created above.
            fotoSection["scriptProcessor"] = windir + "\\Microsoft.NET\\Framework64\\v2.0.50727\\aspnet_isapi.dll";
            fotoSection["resourceType"] = "File";
            fotoSection["requireAccess"] = 3;
            fotoSection["allowPathInfo"] = false;
            fotoSection["preCondition"] = "classicMode,runtimeVersionv2.0,bitness64";
            // 4194304 bytes is 4 × 1024 × 1024, a 4 MiB response buffer.
            fotoSection["responseBufferLimit"] = 4194304;
            // Inserting at index 0 puts this entry ahead of the inherited handlers, and IIS uses
            // the first handler whose path and verb match.
            sectionCollection.AddAt(0, fotoSection);
            foreach (ConfigurationElement e in sectionCollection)
            {
                if ((String)e["name"] == "Foto Large")
                {
                    sectionCollection.Remove(e);
                    break;
                }
            }
            fotoSection = sectionCollection.CreateElement("add");
            fotoSection["name"] = "Foto Large";
            fotoSection["path"] = "*.jpglarge";
            fotoSection["verb"] = "*";
            fotoSection["type"] = "";
            fotoSection["modules"] = "IsapiModule";
            fotoSection["scriptProcessor"] = windir + "\\Microsoft.NET\\Framework64\\v2.0.50727\\aspnet_isapi.dll";
            fotoSection["resourceType"] = 3;
            fotoSection["requireAccess"] = 3;
            fotoSection["allowPathInfo"] = false;
            fotoSection["preCondition"] = "classicMode,runtimeVersionv2.0,bitness64";
            fotoSection["responseBufferLimit"] = 4194304;
            // This entry is also inserted at index 0, so it ends up ahead of "Foto". A single
            // CommitChanges then writes both handler entries together.
            sectionCollection.AddAt(0, fotoSection);
            serverManager.CommitChanges();
        }

        /// <summary>
        /// Recursive copy that creates any missing target folders and overwrites existing files.
        /// For example, source\a\b.jpg lands at dest\a\b.jpg.
        /// </summary>
        public static void CopyFolder(string sourceFolder, string destFolder)
        {
            if (!Directory.Exists(destFolder))
            {
                Directory.CreateDirectory(destFolder);
            }
            string[] files = Directory.GetFiles(sourceFolder);
            foreach (string file in files)
            {
                string name = Path.GetFileName(file);
                // Any file whose name contains "thumbs" in any letter case is left out, for
                // example Thumbs.db.
                if (name.ToUpper().Contains("THUMBS"))
                    continue;
                string dest = Path.Combine(destFolder, name);
                File.Copy(file, dest, true);
            }
            string[] folders = Directory.GetDirectories(sourceFolder);
            foreach (string folder in folders)
            {
                string name = Path.GetFileName(folder);
                string dest = Path.Combine(destFolder, name);
                CopyFolder(folder, dest);
            }
        }

        /// <summary>
        /// Appends the full path of every *.jpg under searchFolder, subfolders included, to the
        /// caller's collection. Nothing is cleared, so results from repeated calls accumulate.
        /// </summary>
        public static void SearchJpgFiles(String searchFolder, StringCollection jpgfiles)
        {
            if (!Directory.Exists(searchFolder))
            {
                return;
            }
            string[] files = Directory.GetFiles(searchFolder, "*.jpg");
            foreach (string file in files)
            {
                string name = Path.GetFileName(file);
                string dest = Path.Combine(searchFolder, name);
                jpgfiles.Add(dest);
            }
            string[] folders = Directory.GetDirectories(searchFolder);
            foreach (string folder in folders)
            {
                string name = Path.GetFileName(folder);
                string dest = Path.Combine(searchFolder, name);
                SearchJpgFiles(dest, jpgfiles);
            }
        }

        private Boolean SetupIISFoto()
        {
            String msgerr;
            // The absence of the InetStp key is taken to mean IIS is not installed, which ends
            // setup with an error.
            RegistryKey hklm_iisstp = Registry.LocalMachine.OpenSubKey("Software\\Microsoft\\InetStp");
            if (hklm_iisstp == null)
            {
                // form.Invoke runs the error output on the UI thread of that form, since this code
                // can run off that thread.
                form.Invoke(new SetOutputError(OnSetOutputError), "IIS7 is niet geinstalleerd, deze moet aanwezig zijn !", true);
                return false;
            }
            RegistryKey iis_components = hklm_iisstp.OpenSubKey("Components");
            // Each listed component value must be present and nonzero, and a missing value counts
            // as 0. The first failing component is named in the error, its key is closed, and
            // false is returned. If the Components key itself is absent, all of these checks are
            // skipped.
            if (iis_components != null)
            {
                msgerr = "IIS7 Component {0} is niet geinstalleerd, Components ASPNet, ASP, W3SVC, ISAPIExtensions, ISAPIFilter, ISAPIExtensionsBinaries, ISAPIFilterBinaries,  moeten aanwezig zijn !";
                String value_name = "ASPNet";
                Object val = iis_components.GetValue(value_name);
                int i_val = val == null ? 0 : (int)val;
                if (i_val == 0)
                {
                    String ermsg = String.Format(msgerr, value_name);
                    form.Invoke(new SetOutputError(OnSetOutputError), ermsg, true);
                    iis_components.Close();
                    return false;
                }
                value_name = "ASP";
                val = iis_components.GetValue(value_name);
                i_val = val == null ? 0 : (int)val;
                if (i_val == 0)
                {
                    String ermsg = String.Format(msgerr, value_name);
                    form.Invoke(new SetOutputError(OnSetOutputError), ermsg, true);
                    iis_components.Close();
                    return false;
                }
                value_name = "W3SVC";
                val = iis_components.GetValue(value_name);
                i_val = val == null ? 0 : (int)val;
                if (i_val == 0)
                {
                    String ermsg = String.Format(msgerr, value_name);
                    form.Invoke(new SetOutputError(OnSetOutputError), ermsg, true);
                    iis_components.Close();
                    return false;
                }
                value_name = "ISAPIExtensions";
                val = iis_components.GetValue(value_name);
                i_val = val == null ? 0 : (int)val;
                if (i_val == 0)
                {
                    String ermsg = String.Format(msgerr, value_name);
                    form.Invoke(new SetOutputError(OnSetOutputError), ermsg, true);
                    iis_components.Close();
                    return false;
                }
                value_name = "ISAPIFilter";
                val = iis_components.GetValue(value_name);
                i_val = val == null ? 0 : (int)val;
                if (i_val == 0)
                {
                    String ermsg = String.Format(msgerr, value_name);
                    form.Invoke(new SetOutputError(OnSetOutputError), ermsg, true);
                    iis_components.Close();
                    return false;
                }
                value_name = "ISAPIExtensionsBinaries";
                val = iis_components.GetValue(value_name);
                i_val = val == null ? 0 : (int)val;
                if (i_val == 0)
                {
                    String ermsg = String.Format(msgerr, value_name);
                    form.Invoke(new SetOutputError(OnSetOutputError), ermsg, true);
                    iis_components.Close();
                    return false;
                }
                value_name = "ISAPIFilterBinaries";
                val = iis_components.GetValue(value_name);
                i_val = val == null ? 0 : (int)val;
                if (i_val == 0)
                {
                    String ermsg = String.Format(msgerr, value_name);
                    form.Invoke(new SetOutputError(OnSetOutputError), ermsg, true);
                    iis_components.Close();
                    return false;
                }
                iis_components.Close();
            }
            // Sets the default target folder, for example C:\inetpub\wwwroot\foto when PathWWWRoot
            // is C:\inetpub\wwwroot. SetupFoto may replace it with the location chosen in the
            // dialog.
            String path = (String)hklm_iisstp.GetValue("PathWWWRoot");
            wwwfoto = path + "\\foto";
            hklm_iisstp.Close();
            return true;
        }

        private void SetupFoto()
        {
            // When the tree-node call returns false, this step is skipped with no further action.
            if (!(Boolean)Invoke(new SetSelectedTreeNode(OnSetSelectedTreeNode), "Instellen Foto-module RI"))
                return;
            SqlConnection ri_conn = null;
            SqlConnection re_conn = null;

            try
            {
                if (!SetupIISFoto())
                    return;

                if (formFoto.ShowDialog() != DialogResult.OK)
                    return;
                // The dialog choices are copied into fields before any work starts, and the chosen
                // IIS location overrides the registry-derived wwwfoto only when iisloc is set.
                m_foto_netwerk_lokatie = formFoto.netwerk_lokatie;
                m_foto_copycmd = formFoto.copycmd;
                m_iis_foto_lokatie = formFoto.iis_lokatie;
                m_iisloc = formFoto.iisloc;
                m_foto_sp_post_processing = formFoto.foto_sp_post_processing;
                if (m_iisloc)
                {
                    wwwfoto = m_iis_foto_lokatie;
                }

                // "foto" is a relative path, so it is resolved against the process's current
                // directory. The files are copied before the site is created, so the application
                // points at populated content.
                CopyFolder("foto", wwwfoto);

                form.Invoke(new SetOutput(OnSetOutput), "Create foto site.");
                CreateFotoSite("foto", wwwfoto);
                // The connection string is built from the format in SQLConnectionString, filled
                // with the RI server, the RI database and the timeout.
                ri_conn = new SqlConnection(String.Format(SQLConnectionString, m_server_ri, m_db_ri, SQLConnectionTimeout));
                ri_conn.Open();
                if (m_foto_copycmd)
                {
                    form.Invoke(new SetOutput(OnSetOutput), "Instellen [copyfoto.cmd].");
                    String copyfoto = String.Format("{0}\\ana\\copyfoto.cmd", Environment.GetEnvironmentVariable("SystemDrive"));
                    // The script is written to <SystemDrive>\ana\copyfoto.cmd, so that folder has
                    // to exist already.
                    StreamWriter copyfotoWriter = File.CreateText(copyfoto);
                    if (copyfotoWriter == null)
                        throw new System.Exception("Create [copyfoto.cmd] mislukt !");
                    // The xcopy switches are: /S copies subfolders, /Y suppresses overwrite
                    // prompts, /R overwrites read-only files and /C continues after errors. Only
                    // *.jpg files from the network location are copied into wwwfoto.
                    String cmd = String.Format("{0}\\SysWOW64\\xcopy.exe \"{1}\\*.jpg\" \"{2}\" /Y /S /R /C", Environment.GetEnvironmentVariable("windir"), m_foto_netwerk_lokatie, wwwfoto);
                    copyfotoWriter.WriteLine(cmd);
                    copyfotoWriter.Close();
                    Process p = Process.Start(copyfoto);
                    // Setup blocks here until the copy script finishes.
                    p.WaitForExit();
                }

                ri_conn.Close();
            }
            catch (Exception e)
            {
                // Any connection still open is closed before the exception is passed on to the
                // caller.
                if (re_conn != null && re_conn.State == ConnectionState.Open)
                    re_conn.Close();
                if (ri_conn != null && ri_conn.State == ConnectionState.Open)
                    ri_conn.Close();
                throw e;
            }
        }

        /// <summary>
        /// The procedure is dropped and the sp_update call rebuilt on every pass, repeating until
        /// RunQueryEdit_sp_create returns true. Only after that does All$sp_post_processing run.
        /// </summary>
        private void update_foto_sp(SqlConnection ri_conn)
        {
            String cmd;
            do
            {
                form.Invoke(new SetOutput(OnSetOutput), "Instellen database-RI.");
                RunQuery(ri_conn, SQLDropProc_sp_post_processing);
                // A dedicated RE/RI server setup targets the RE server and database. Every other
                // type targets the RI ones.
                if (m_type_server == RITypeServer.RERIDedicated)
                {
                    cmd = String.Format("sp_update '{0}', '{1}', '{2}'", m_server_re, m_db_re, m_company);
                }
                else
                {
                    cmd = String.Format("sp_update '{0}', '{1}', '{2}'", m_server_ri, m_db_ri, m_company);
                }
            } while (!RunQueryEdit_sp_create(ri_conn, cmd));
            form.Invoke(new SetOutput(OnSetOutput), "Uitvoeren sp_post_processing.");
            RunQuery(ri_conn, "All$sp_post_processing");
        }

        private void ShowReplaceFmtsFoto(SqlConnection ri_conn, StringCollection replace_paths)
        {
            // GetInstanceAndMachineName is called before machineName is read below.
            GetInstanceAndMachineName(m_server_ri);
            String replace = "rip.[File Name]";
            // Each path wraps the previous expression, so the first path ends up innermost. With
            // paths P1 and P2 the result is replace(replace(rip.[File Name], P1, url), P2, url),
            // and a final replace turns backslashes into slashes.
            foreach (String p in replace_paths)
            {
                // Literal delimiters are written as four single quotes, and each single quote
                // inside a path becomes eight. The result is only shown in a message box and is
                // never executed.
                replace = String.Format("replace({0}, ''''{1}'''', ''''http://{2}/foto/'''')", replace, p.Replace("'", "''''''''"), machineName);
            }
            replace = String.Format("replace({0}, ''''\\'''', ''''/'''')", replace);
            MessageBox.Show(replace, "Replace Formatstring");
        }

        private bool FindFotoReplacePaths(SqlConnection ri_conn, String wwwfoto, StringCollection replace_paths)
        {
            StringCollection jpgfiles = new StringCollection();
            SearchJpgFiles(wwwfoto, jpgfiles);
            StringCollection relpaths = new StringCollection();
            foreach (String path in jpgfiles)
            {
                // Strips the web-root prefix. For example, C:\inetpub\wwwroot\foto\a\1.jpg becomes
                // a\1.jpg.
                String relpath = path.Replace(wwwfoto + "\\", "");
                relpaths.Add(relpath);
            }
            SqlCommand cmd = new SqlCommand();
            try
            {
                cmd.Connection = ri_conn;
                // A timeout of 0 lets each command run with no time limit.
                cmd.CommandTimeout = 0;
                // Any scratch table left behind is dropped so that the create below does not fail.
                cmd.CommandText = "if exists (select * from sysobjects where id = object_id('tmpfoto')) drop table [tmpfoto]";
                cmd.ExecuteNonQuery();
                cmd.CommandText = @"create table [tmpfoto]
(
    relpath varchar(max)
)";
                cmd.ExecuteNonQuery();
                foreach (String relpath in relpaths)
                {
                    // Each relative path is sent as a parameter, so quotes in file names need no
                    // escaping.
                    cmd.CommandText = "insert [tmpfoto] values(@relpath)";
                    cmd.Parameters.Clear();
                    cmd.Parameters.AddWithValue("@relpath", relpath);
                    cmd.ExecuteNonQuery();
                }
                cmd.Parameters.Clear();
                // Each stored file name that ends with a copied relative path yields the part in
                // front of it. For example, \\srv\pics\a\1.jpg matched with a\1.jpg gives
                // \\srv\pics\, and distinct keeps each prefix once.
                cmd.CommandText = @"select distinct
	--ip.[File Name]
	--, f.[relpath]
	substring(ip.[File Name], 1, len(ip.[File Name]) - len(f.[relpath]))
from
	[All$RetItem Picture] ip
join
	[tmpfoto] f on
		ip.[File Name] like '%' + f.[relpath]";

                SqlDataReader dr = cmd.ExecuteReader();
                if (dr != null)
                {
                    while (dr.Read())
                    {
                        replace_paths.Add((String)dr[0]);
                    }
                    dr.Close();
                }
                cmd.CommandText = "if exists (select * from sysobjects where id = object_id('tmpfoto')) drop table [tmpfoto]";
                cmd.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
				Trace.TraceInformation(ex.Message);
            }

            return true;
        }
    }
}
