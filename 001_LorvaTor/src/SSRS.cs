/*
 * Deploys report definitions to a Reporting Services server through the ReportingService2005
 * web-service proxy held in rs. SSRSInit has to run first: it clears the folder cache, may raise
 * maxRequestLength in the local report server's web.config, and builds the proxy that every other
 * method uses. SSRSCreateSharedDataSources then creates the folder tree and three pairs of shared
 * data sources, storing their names in dsn, dsn_sub and re_dsn. DeployReport reads those names to
 * rebind each uploaded report's data sources, so Deploy gets correct references only after that
 * call. Most server calls swallow their exceptions, so an item that already exists does not stop a
 * run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;

namespace LorvaTor
{
    public class SSRS
    {
        /// <summary>
        /// Null until SSRSInit assigns it, so SSRSInit must come before every other call.
        /// </summary>
        ReportService.ReportingService2005 rs;
        /// <summary>
        /// Names of the shared data sources, set by SSRSCreateSharedDataSources and read by
        /// DeployReport; they stay empty until that method runs.
        /// </summary>
        private string dsn = "";
        private string dsn_sub = "";
        private string re_dsn = "";

        /// <summary>
        /// Full folder paths already sent to CreateFolder, so each path is requested at most once
        /// until SSRSInit clears the cache.
        /// </summary>
        System.Collections.Specialized.StringCollection foldercollection = new System.Collections.Specialized.StringCollection();

        /// <summary>
        /// Builds three data-source pairs (RI, RISUB, RE) in root/RIDataSourceFolder, each as a
        /// plain name plus a name ending in "SQL", the suffix DeployReport looks for.
        /// </summary>
        public void SSRSCreateSharedDataSources(string root)
        {
            // Creates every level of root first so the data-source folder has an existing parent.
            SSRSCreateFolders(root);

            // The name suffix comes from RIOlapDatabase: the first "NA" is cut out and any
            // remainder is appended after a space, e.g. "NAWest" gives "RI West", while "NA" alone
            // or a database without "NA" gives "RI".
            string prefix_old = "NA";
            string prefix = "RI";
            string tmp = Program.settings.RIOlapDatabase;
            if (tmp.Contains(prefix_old))
            {
                string tmp2 = "";
                tmp2 = tmp.Remove(tmp.IndexOf(prefix_old), 2);
                tmp2.Trim();
                if (tmp2.Length > 0)
                {
                    prefix = prefix + " " + tmp2;
                }
            }

            dsn = prefix;

            // Parent of the data-source folder: root, or the server root "/" when root is empty.
            string folder = "";
            if (root.Length > 0)
            {
                folder = root;
            }
            else
            {
                folder = "/";
            }

            string tmpFolder = Program.settings.RIDataSourceFolder;
            // Creates the data-source folder with Hidden=True; the exception thrown when it
            // already exists is ignored.
            try
            {
                ReportService.Property[] properties = new ReportService.Property[1];
                ReportService.Property p = new ReportService.Property();
                p.Name = "Hidden";
                p.Value = "True";
                properties[0] = p;
                rs.CreateFolder(tmpFolder, folder, properties);
            }
            catch (System.Exception)
            { }


            // Full path of the data-source folder, e.g. root "/Reports" and folder setting "DS"
            // give "/Reports/DS", and an empty root gives "/DS".
            if (root.Length > 0)
            {
                folder = string.Format("{0}/{1}", root, Program.settings.RIDataSourceFolder);
            }
            else
            {
                folder = string.Format("/{0}", Program.settings.RIDataSourceFolder);
            }

            // Create a new DataSourceDefinition object
            ReportService.DataSourceDefinition definition = new ReportService.DataSourceDefinition();

            // The catalog name is wrapped in quotes so a database name with spaces stays one
            // value; OLEDB-MD is the multidimensional (OLAP) extension, with the caller's Windows
            // identity used to connect.
            definition.ConnectString = string.Format("Data Source={0};Initial Catalog=\"{1}\"", Program.settings.RIOlapServer, Program.settings.RIOlapDatabase);
            definition.Enabled = true;
            definition.EnabledSpecified = true;
            definition.Extension = "OLEDB-MD";
            definition.ImpersonateUserSpecified = false;
            definition.CredentialRetrieval = LorvaTor.ReportService.CredentialRetrievalEnum.Integrated;
            definition.WindowsCredentials = true;

            try
            {
                // Overwrite is true, so a rerun replaces the existing definition instead of
                // failing.
                rs.CreateDataSource(dsn, folder, true, definition, null);
            }
            catch (System.Exception)
            { }

            try
            {
                // The same definition object is reused with only the extension changed, so the SQL
                // twin shares server, catalog and credentials.
                definition.Extension = "SQL";
                rs.CreateDataSource(dsn + "SQL", folder, true, definition, null);
            }
            catch (System.Exception)
            { }



            // Second pair, named RISUB plus the same suffix, stored in dsn_sub and bound to
            // reports deployed as subscriptions.
            prefix = "RISUB";
            tmp = Program.settings.RIOlapDatabase;
            if (tmp.Contains(prefix_old))
            {
                string tmp2 = "";
                tmp2 = tmp.Remove(tmp.IndexOf(prefix_old), 2);
                tmp2.Trim();
                if (tmp2.Length > 0)
                {
                    prefix = prefix + " " + tmp2;
                }
            }

            dsn_sub = prefix;

            folder = "";
            if (root.Length > 0)
            {
                folder = root;
            }
            else
            {
                folder = "/";
            }

            tmpFolder = Program.settings.RIDataSourceFolder;
            try
            {
                ReportService.Property[] properties = new ReportService.Property[1];
                ReportService.Property p = new ReportService.Property();
                p.Name = "Hidden";
                p.Value = "True";
                properties[0] = p;
                rs.CreateFolder(tmpFolder, "/", properties);
            }
            catch (System.Exception)
            { }


            if (root.Length > 0)
            {
                folder = string.Format("{0}/{1}", root, Program.settings.RIDataSourceFolder);
            }
            else
            {
                folder = string.Format("/{0}", Program.settings.RIDataSourceFolder);
            }

            // Create a new DataSourceDefinition object
            definition = new ReportService.DataSourceDefinition();
            definition.CredentialRetrieval = LorvaTor.ReportService.CredentialRetrievalEnum.Integrated;

            definition.ConnectString = string.Format("Data Source={0};Initial Catalog=\"{1}\"", Program.settings.RIOlapServer, Program.settings.RIOlapDatabase);
            definition.Enabled = true;
            definition.EnabledSpecified = true;
            definition.Extension = "OLEDB-MD";
            definition.ImpersonateUserSpecified = false;
            definition.CredentialRetrieval = LorvaTor.ReportService.CredentialRetrievalEnum.Integrated;
            // Store is the final credential mode, so the earlier Integrated assignments have no
            // effect; stored credentials let the server connect without a caller's Windows
            // identity, as unattended subscription runs need.
            definition.CredentialRetrieval = LorvaTor.ReportService.CredentialRetrievalEnum.Store;
            definition.UserName = Program.settings.Subscription_Account;
            definition.Password = Program.settings.Subscription_Password;
            definition.WindowsCredentials = true;

            try
            {
                // prefix equals dsn_sub at this point, so these names match what DeployReport
                // builds for SUBSCRIPTION reports.
                rs.CreateDataSource(prefix, folder, true, definition, null);
            }
            catch (System.Exception)
            { }

            try
            {
                definition.Extension = "SQL";
                rs.CreateDataSource(prefix + "SQL", folder, true, definition, null);
            }
            catch (System.Exception)
            { }


            // Third pair, named RE plus the suffix taken from RIOlapDatabase but connecting to
            // RESqlServer and RESqlDatabase; DeployReport uses it for any report data source named
            // "RE".
            prefix = "RE";
            tmp = Program.settings.RIOlapDatabase;
            if (tmp.Contains(prefix_old))
            {
                string tmp2 = "";
                tmp2 = tmp.Remove(tmp.IndexOf(prefix_old), 2);
                tmp2.Trim();
                if (tmp2.Length > 0)
                {
                    prefix = prefix + " " + tmp2;
                }
            }

            re_dsn = prefix;

            folder = "";
            if (root.Length > 0)
            {
                folder = root;
            }
            else
            {
                folder = "/";
            }

            tmpFolder = Program.settings.RIDataSourceFolder;
            try
            {
                ReportService.Property[] properties = new ReportService.Property[1];
                ReportService.Property p = new ReportService.Property();
                p.Name = "Hidden";
                p.Value = "True";
                properties[0] = p;
                rs.CreateFolder(tmpFolder, "/", properties);
            }
            catch (System.Exception)
            { }


            if (root.Length > 0)
            {
                folder = string.Format("{0}/{1}", root, Program.settings.RIDataSourceFolder);
            }
            else
            {
                folder = string.Format("/{0}", Program.settings.RIDataSourceFolder);
            }

            // Create a new DataSourceDefinition object
            definition = new ReportService.DataSourceDefinition();

            definition.CredentialRetrieval = LorvaTor.ReportService.CredentialRetrievalEnum.Integrated;


            definition.ConnectString = string.Format("Data Source={0};Initial Catalog=\"{1}\"", Program.settings.RESqlServer, Program.settings.RESqlDatabase);
            definition.Enabled = true;
            definition.EnabledSpecified = true;
            // Both members of this pair use the SQL extension, so the plain and the "SQL" names
            // point to the same kind of source.
            definition.Extension = "SQL";
            definition.ImpersonateUserSpecified = false;
            definition.CredentialRetrieval = LorvaTor.ReportService.CredentialRetrievalEnum.Integrated;
            definition.CredentialRetrieval = LorvaTor.ReportService.CredentialRetrievalEnum.Store;
            definition.UserName = Program.settings.Subscription_Account;
            definition.Password = Program.settings.Subscription_Password;
            definition.WindowsCredentials = true;

            try
            {
                rs.CreateDataSource(prefix, folder, true, definition, null);
            }
            catch (System.Exception)
            { }

            try
            {
                definition.Extension = "SQL";
                rs.CreateDataSource(prefix + "SQL", folder, true, definition, null);
            }
            catch (System.Exception)
            { }

        }

        /// <summary>
        /// Resets per-session state and builds the proxy; the other methods rely on the rs it
        /// creates.
        /// </summary>
        public void SSRSInit()
        {
            foldercollection.Clear();
            // Runs before the proxy exists because it only edits the local report server's config
            // file through WMI and XML.
            SSRSModifyRequestLength();
            rs = new ReportService.ReportingService2005();
            // Timeout is in milliseconds; the short value covers setup calls, and Deploy raises it
            // for report uploads.
            rs.Timeout = 5000;
            try
            {
                rs.Url = string.Format("{0}/ReportService2005.asmx?wsdl", Program.settings.TargetServerUrl);
                rs.AllowAutoRedirect = true;
                rs.Credentials = System.Net.CredentialCache.DefaultCredentials;
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
            }
        }

        /// <summary>
        /// Returns the text between the first pair of double quotes, e.g. "\"C:\\RS\\bin\\svc.exe\"
        /// -x" gives "C:\\RS\\bin\\svc.exe"; input with no quote gives "", and an unclosed quote
        /// returns everything after it.
        /// </summary>
        private string GetStringFromQuotes(string p)
        {
            string ret = "";
            bool start = false;
            for (int i = 0; i < p.Length; i++)
            {
                if (start)
                {
                    if (p[i] == '"')
                    {
                        return ret;
                    }
                    ret = ret + p[i];
                }
                else if (p[i] == '"')
                {
                    start = true;
                }
            }
            return ret;
        }

        /// <summary>
        /// Chooses which shared data-source name DeployReport binds: REGULAR uses dsn, SUBSCRIPTION
        /// uses dsn_sub.
        /// </summary>
        enum DeployType
        {
            REGULAR,
            SUBSCRIPTION
        }

        /// <summary>
        /// Raises maxRequestLength in the report server's web.config to at least the RequestLength
        /// setting, so large report definitions can be uploaded.
        /// </summary>
        private void SSRSModifyRequestLength()
        {
            // Any failure (no such service, WMI access, bad XML, file I/O) is swallowed, which
            // leaves the config as it was and lets SSRSInit go on.
            try
            {
                // Takes the text after the last backslash, e.g. "srv\\INST" gives "INST" and
                // service "ReportServer$INST"; an empty value or one ending in a backslash gives
                // "" and the service name "ReportServer".
                string instanceName = Program.settings.RIOlapServer.Substring(Program.settings.RIOlapServer.LastIndexOf('\\') + 1);
                string name;
                if (instanceName == "")
                {
                    name = "ReportServer";
                }
                else
                {
                    name = "ReportServer$" + instanceName;
                }

                // WMI object path for the service; its PathName property is the quoted command
                // line of the service executable.
                string servicePath = string.Format("Win32_Service.Name='{0}'", name);
                string path = "";

                using (System.Management.ManagementObject obj = new System.Management.ManagementObject(new System.Management.ManagementPath(servicePath)))
                {
                    path = GetStringFromQuotes((string)obj["PathName"]);
                }

                if (path.Length == 0)
                {
                    return;
                }
                // Cuts the path at the last "\\bin" so it names the install directory that holds
                // web.config, e.g. "C:\\RS\\bin\\svc.exe" becomes "C:\\RS".
                int i = path.LastIndexOf("\\bin");
                if (i != -1)
                {
                    path = path.Substring(0, i);
                }

                System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
                // A null resolver keeps Load from fetching external DTDs or entities named in the
                // file.
                doc.XmlResolver = null;

                string tmp = string.Format("{0}\\web.config", path, instanceName);
                doc.Load(tmp);

                System.Xml.XPath.XPathNavigator nav = doc.CreateNavigator();

                // Only the first httpRuntime element in the document is examined.
                System.Xml.XPath.XPathNavigator element = nav.SelectSingleNode("//httpRuntime");

                if (element != null)
                {
                    string value = element.GetAttribute("maxRequestLength", "");
                    if (value.Length > 0)
                    {
                        // int.Parse throws on a non-numeric value; the outer catch then leaves the
                        // file unchanged.
                        int amount = int.Parse(value);

                        // Only raises the limit, never lowers it: with the setting at 20000, an
                        // existing 4096 is rewritten and an existing 50000 is kept.
                        if (amount < Program.settings.RequestLength)
                        {
                            element.MoveToAttribute("maxRequestLength", "");
                            element.SetValue(Program.settings.RequestLength.ToString());
                            doc.Save(tmp);
                        }

                    }
                    else
                    {
                        // When the attribute is missing it is added with the setting's value and
                        // the file is saved.
                        element.CreateAttribute("", "maxRequestLength", "", Program.settings.RequestLength.ToString());
                        doc.Save(tmp);
                    }
                }
            }
            catch (Exception)
            { }
        }

        /// <summary>
        /// Deletes parent/report inside a batch, which the server applies only at ExecuteBatch;
        /// errors are swallowed.
        /// </summary>
        private void DeleteReport(string report, string parent)
        {
            try
            {
                ReportService.BatchHeader batchHeader = new ReportService.BatchHeader();
                batchHeader.BatchID = rs.CreateBatch();
                rs.BatchHeaderValue = batchHeader;

                string itemPath = string.Format("{0}/{1}", parent, report);
                rs.DeleteItem(itemPath);

                rs.ExecuteBatch();
            }
            catch (Exception)
            { }
            finally
            {
                // Clearing the header in finally stops later calls on rs from being added to a
                // batch that no longer exists.
                rs.BatchHeaderValue = null;
            }

        }

        /// <summary>
        /// Either creates a linked report pointing at link and returns, or uploads the .rdl file
        /// and rebinds its data sources to the shared ones in root's data-source folder.
        /// </summary>
        private void DeployReport(string root, string file, string rdl, string destination, bool linkreport, string link, DeployType type)
        {
            if (linkreport)
            {
                try
                {
                    string ln = rdl.Replace(".rdl", "");
                    // A linked report's target must be an absolute path, so a missing leading
                    // slash is added, e.g. "A/B" becomes "/A/B".
                    if (link[0] != '/')
                    {
                        link = link.Insert(0, "/");
                    }
                    rs.CreateLinkedReport(ln, destination, link, null);
                }
                catch (System.Exception)
                {
                }
                return;

            }
            FileStream stream = File.OpenRead(file);
            byte[] definition = new byte[stream.Length];
            stream.Read(definition, 0, (int)stream.Length);
            stream.Close();

            string name = rdl.Replace(".rdl", "");

            string parentFolder = destination;

            // CreateReport overwrites an existing report and sits outside any try block, so its
            // errors reach Deploy's caller.
            ReportService.Warning[] warnings = rs.CreateReport(name, parentFolder, true, definition, null);

            // Data sources are rebound only when the upload reports no warnings; with warnings
            // they are printed and the report keeps its own data sources.
            if (warnings == null)
            {
                ReportService.DataSource[] dataSources = new ReportService.DataSource[2];

                string reportpath = string.Format("{0}/{1}", parentFolder, name);
                dataSources = rs.GetItemDataSources(reportpath);
                ReportService.DataSourceReference dataSourceReference = new ReportService.DataSourceReference();

                ReportService.DataSourceReference dataSourceReferenceSQL = new ReportService.DataSourceReference();

                string tmpdsn = type == DeployType.REGULAR ? dsn : dsn_sub;

                string tmpFolder = "";
                if (root.Length > 0)
                {
                    tmpFolder = string.Format("{0}/{1}", root, Program.settings.RIDataSourceFolder);
                }
                else
                {
                    tmpFolder = string.Format("/{0}", Program.settings.RIDataSourceFolder);
                }

                dataSourceReference.Reference = string.Format("{0}/{1}", tmpFolder, tmpdsn);
                dataSourceReferenceSQL.Reference = string.Format("{0}/{1}SQL", tmpFolder, tmpdsn);

                // Each data source gets a fresh pair of references: a source named "RE" uses
                // re_dsn, every other source uses tmpdsn.
                foreach (ReportService.DataSource dataSource in dataSources)
                {
                    dataSourceReference = new ReportService.DataSourceReference();
                    dataSourceReferenceSQL = new ReportService.DataSourceReference();
                    if (dataSource.Name == "RE")
                    {
                        dataSourceReference.Reference = string.Format("{0}/{1}", tmpFolder, re_dsn);
                        dataSourceReferenceSQL.Reference = string.Format("{0}/{1}SQL", tmpFolder, re_dsn);
                    }
                    else
                    {
                        dataSourceReference.Reference = string.Format("{0}/{1}", tmpFolder, tmpdsn);
                        dataSourceReferenceSQL.Reference = string.Format("{0}/{1}SQL", tmpFolder, tmpdsn);
                    }

                    string extension = "";
                    // The SQL twin is chosen when an embedded definition has the SQL extension or
                    // an existing reference path contains "SQL", e.g. with dsn "RI West" and
                    // folder "/Reports/DS" it becomes "/Reports/DS/RI WestSQL", otherwise
                    // "/Reports/DS/RI West".
                    if (dataSource.Item.GetType() == typeof(ReportService.DataSourceDefinition))
                    {
                        ReportService.DataSourceDefinition def = (ReportService.DataSourceDefinition)dataSource.Item;
                        extension = def.Extension;
                    }
                    else
                    {
                        ReportService.DataSourceReference rref = (ReportService.DataSourceReference)dataSource.Item;
                        if (rref.Reference.Contains("SQL"))
                        {
                            extension = "SQL";
                        }
                        else
                        {
                            extension = "";
                        }
                    }

                    if (extension == "SQL")
                    {
                        dataSource.Item = dataSourceReferenceSQL;
                    }
                    else
                    {
                        dataSource.Item = dataSourceReference;
                    }
                }

                reportpath = string.Format("{0}/{1}", parentFolder, name);
                // The whole edited array is written back in one call.
                rs.SetItemDataSources(reportpath, dataSources);

            }
            else
            {
                foreach (ReportService.Warning warning in warnings)
                {
                    Console.WriteLine(warning.Message);
                }
            }
        }

        /// <summary>
        /// Deploys one report as its regular copy and/or as dynamic and static subscription copies,
        /// asking the form between steps whether to stop.
        /// </summary>
        internal void Deploy(RIReport rireport, System.Windows.Forms.Form form, Delegate method, DeploySelectType selecttype)
        {
            // A longer timeout, in milliseconds, for uploading report definitions.
            rs.Timeout = 100000;
            //REGULAR REPORT
            string file = string.Format("{0}\\{1}", rireport.BIN, rireport.rdl);
            string rdl = rireport.rdl;
            // folder is appended to root with no separator added.
            string folder = string.Format("{0}{1}", rireport.root, rireport.folder);
            string link = "";

            // Both link forms end up as root plus one slash, e.g. "/A" and "A" both give root +
            // "/A".
            if (rireport.link.Length > 0)
            {
                if (rireport.link[0] == '/')
                    link = string.Format("{0}{1}", rireport.root, rireport.link);
                else
                    link = string.Format("{0}/{1}", rireport.root, rireport.link);
            }

            bool linkreport = rireport.link.Length > 0;

            // DEPLOY_SUBSCRIPTIONS skips the regular copy, DEPLOY_WITHOUT_SUBSCRIPTIONS skips the
            // subscription copies, and any other value deploys both.
            if (selecttype != DeploySelectType.DEPLOY_SUBSCRIPTIONS)
            {
                DeployReport(rireport.root, file, rdl, folder, linkreport, link, DeployType.REGULAR);
            }

            if (selecttype != DeploySelectType.DEPLOY_WITHOUT_SUBSCRIPTIONS)
            {

                if (rireport.dyn)
                {
                    // Invoke runs the callback on the form's UI thread with the current build
                    // state; a true result ends Deploy and skips the remaining variants.
                    bool result = (bool)form.Invoke(method, new Object[] { BuildState.DEPLOY_DYNAMISCH });
                    if (result)
                    {
                        return;
                    }
                    //DYNAMISCH REPORT
                    file = string.Format("{0}\\{1}", rireport.BINDYN, rireport.rdl);
                    rdl = rireport.rdl;
                    // The dynamic copy comes from BINDYN and goes under
                    // root/Subscriptions/Dynamisch, with its link moved into the same tree;
                    // SUBSCRIPTION binds it to dsn_sub.
                    folder = string.Format("{0}/Subscriptions/Dynamisch{1}", rireport.root, rireport.folder);
                    link = string.Format("{0}/Subscriptions/Dynamisch/{1}", rireport.root, rireport.link.TrimStart('/'));

                    DeployReport(rireport.root, file, rdl, folder, linkreport, link, DeployType.SUBSCRIPTION);
                }

                if (rireport.sta)
                {
                    // Same stop check before the static copy, which comes from BINSTA and goes
                    // under root/Subscriptions/Statisch.
                    bool result = (bool)form.Invoke(method, new Object[] { BuildState.DEPLOY_STATISCH });
                    if (result)
                    {
                        return;
                    }
                    //STATISCH REPORT

                    file = string.Format("{0}\\{1}", rireport.BINSTA, rireport.rdl);
                    rdl = rireport.rdl;
                    folder = string.Format("{0}/Subscriptions/Statisch{1}", rireport.root, rireport.folder);
                    link = string.Format("{0}/Subscriptions/Statisch/{1}", rireport.root, rireport.link.TrimStart('/'));

                    DeployReport(rireport.root, file, rdl, folder, linkreport, link, DeployType.SUBSCRIPTION);
                }
            }
        }

         /// <summary>
         /// Keys are folder paths that SSRSCreateFolders() creates; the values are not read here.
         /// SetFolders must be called first, since a null dictionary makes the foreach throw.
         /// </summary>
         Dictionary<string, string> folders = null;
        internal void SetFolders(Dictionary<string, string> folders)
        {
            this.folders = folders;
        }

        internal void SSRSCreateFolders()
        {
            foreach (KeyValuePair<string, string> kvp in folders)
            {
                SSRSCreateFolders(kvp.Key.ToString());
            }
        }

        /// <summary>
        /// Creates each level of a slash-separated path under its parent, e.g. "/Reports/Sales"
        /// creates "Reports" under "/" and then "Sales" under "/Reports".
        /// </summary>
        private void SSRSCreateFolders(string folder)
        {
            if (folder == "")
            {
                return;
            }

            string parent = "/";
            foreach (string field in folder.Split('/'))
            {
                // Empty segments from leading, trailing or doubled slashes are skipped.
                if (field == "")
                {
                    continue;
                }
                try
                {
                    string fullPath = parent + '/' + field;
                    // The path is cached before CreateFolder runs, so a failed or already-existing
                    // folder is not requested again until SSRSInit clears the cache.
                    if (!foldercollection.Contains(fullPath))
                    {
                        foldercollection.Add(fullPath);
                        System.Diagnostics.Trace.TraceInformation(string.Format("Create folder: {0}", fullPath));
                        rs.CreateFolder(field, parent, null);
                    }
                }
                catch (Exception)
                {
                }
                // Keeps a single slash after the root, so "/" followed by "Reports" becomes
                // "/Reports", not "//Reports".
                if (parent[parent.Length - 1] != '/')
                {
                    parent += "/";
                }
                parent += field;
            }
        }



    }
}
