/*
 * Deploys and administers reports on a Reporting Services 2005 report server through two SOAP
 * proxies, one for catalog management and one for report execution. SSRSInit must run first: it
 * builds both proxies, wires their async-completion handlers and, on a full start, raises the
 * server's web.config request limit and seeds two custom system properties.
 * SSRSCreateSharedDataSources then fills the dsn, dsn_sub and re_dsn fields, which DeployReport
 * later uses to rebind the data sources of each uploaded report. Each Async/Get method pair shares
 * a bool flag: the Async call sets it, the completion handler clears it, and the getter pumps the
 * WinForms message loop until it is clear before calling the synchronous service method.
 */
using System;
using System.Xml;
using System.Windows.Forms;
using System.Data.SqlClient;
using System.Reflection;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using Microsoft.AnalysisServices.AdomdClient;
using Microsoft.Reporting.WinForms.Internal.Soap.ReportingServices2005.Execution;
using Microsoft.AnalysisServices;
using System.Management;
using System.IO;

namespace LorvaTor
{
    public class SSRS
    {
        /// <summary>
        /// Catalog-management proxy; it stays null until SSRSInit runs, so every other method
        /// depends on that call having been made.
        /// </summary>
        private RSWebService rs = null;
        /// <summary>
        /// Execution proxy; in this class it is used only to list rendering extensions.
        /// </summary>
        private ReportExecutionService res = null;
        /// <summary>
        /// Holds the document most recently loaded by LoadReport; each call replaces it.
        /// </summary>
        private XmlDocument doc = null;
        /// <summary>
        /// Set through SetFolders; its keys are the folder paths that SSRSCreateFolders() creates,
        /// so it must be assigned before that overload is called.
        /// </summary>
        private Dictionary<string, string> folders = null;
        /// <summary>
        /// True from ListJobsAsync until rs_ListJobsCompleted runs; ListJobs waits on it.
        /// </summary>
        private bool searchjobs = false;
        /// <summary>
        /// True while SetSubscriptionAsync waits for rs_SetSubscriptionPropertiesCompleted.
        /// </summary>
        private bool waitSetSubscriptionProperties = false;
        /// <summary>
        /// True from ListSubscriptionsAsync until rs_ListSubscriptionsCompleted runs; both
        /// subscription getters wait on it.
        /// </summary>
        private bool searchsubscriptions = false;
        /// <summary>
        /// True from ListRenderingExtensionsAsync until res_ListRenderingExtensionsCompleted runs;
        /// GetRenderingExtensions waits on it.
        /// </summary>
        private bool searchrenderingextensions = false;
        /// <summary>
        /// Name of the shared data source that regular and flat reports are bound to. It is empty
        /// until SSRSCreateSharedDataSources runs, and a deploy before that builds references
        /// ending in a bare slash.
        /// </summary>
        private string dsn = "";
        /// <summary>
        /// Shared data source name that reports deployed as DeployType.SUBSCRIPTION are bound to.
        /// </summary>
        private string dsn_sub = "";
        /// <summary>
        /// Shared data source name used for any report data source whose own name is "RE", whatever
        /// the deploy type.
        /// </summary>
        private string re_dsn = "";

        /// <summary>
        /// Its name is filled in only by a full SSRSInit, together with propExport and the
        /// propsSSRS array that holds both.
        /// </summary>
        private LorvaTor.ReportService.Property propShutdown = new LorvaTor.ReportService.Property();
        private LorvaTor.ReportService.Property propExport = new LorvaTor.ReportService.Property();
        /// <summary>
        /// Query list passed to GetSystemProperties by SSRSInit, IsShutdown and IsExport; its two
        /// elements are null until a full SSRSInit assigns them.
        /// </summary>
        private LorvaTor.ReportService.Property[] propsSSRS = new LorvaTor.ReportService.Property[2];
        /// <summary>
        /// Session cache of the folder paths SSRSCreateFolders has already tried to create, so that
        /// repeat calls skip the server round trip; SSRSInit clears it.
        /// </summary>
        private StringCollection foldercollection = new StringCollection();
 
        //*****************************************************
        //
        // SSRSCreateShareDataSources Method
        //
        // Model: Provides the ability to create shared data sources
        // at a specified root folder.
        //*****************************************************
        public void SSRSCreateSharedDataSources(string root)
        {
            // Every segment of root must exist before the hidden data-source folder can be created
            // beneath it.
            SSRSCreateFolders(root);
            // The base name gets a suffix taken from the OLAP database name: the first "NA" is
            // removed and the rest is trimmed. For example "Cube NA" becomes "Cube", giving "RI
            // Cube", while a database named just "NA" leaves the name as "RI".
            string name = "RI";
            string olapDatabase = Program.settings.RIOlapDatabase;
            if (olapDatabase.Contains("NA"))
            {
                string module = "";
                module = olapDatabase.Remove(olapDatabase.IndexOf("NA"), 2);
                module = module.Trim();
                if (module.Length > 0)
                {
                    name += " ";
                    name += module;
                }
            }
            // Kept in a field so that DeployReport can later bind regular and flat reports to this
            // source.
            dsn = name;
            string parent = "";
            // An empty root means the data-source folder goes directly under the server root "/".
            if(root.Length>0)
                parent = root; else parent = "/";
            string dataSourceName = dsn;
            string dataSourcePath = Program.settings.RIDataSourceFolder;
            //create data source folder
            try
            {
                LorvaTor.ReportService.Property[] pname = new LorvaTor.ReportService.Property[1];
                LorvaTor.ReportService.Property p = new LorvaTor.ReportService.Property();
                p.Name = "Hidden";
                p.Value = "True";
                pname[0] = p;
                // The folder is marked with the Hidden property. Any failure here, for instance
                // because the folder already exists, is swallowed so the data sources can still be
                // created.
                rs.CreateFolder(dataSourcePath, parent, pname);
            }
            catch (Exception) { }

            // From here on, parent is the full path of the data-source folder; for example, root
            // "/R" with folder setting "DS" gives "/R/DS", and an empty root gives "/DS".
            if (root.Length > 0)
                parent = root + "/" + Program.settings.RIDataSourceFolder;
            else
                parent = "/" + Program.settings.RIDataSourceFolder;

            // Create the data source definition
            LorvaTor.ReportService.DataSourceDefinition definition = new LorvaTor.ReportService.DataSourceDefinition();
            // The catalog name is quoted so that names containing spaces survive. For example,
            // server S and database Cube NA give Data Source=S;Initial Catalog="Cube NA".
            definition.ConnectString = "Data Source="+ Program.settings.RIOlapServer +";Initial Catalog=\""+Program.settings.RIOlapDatabase+"\"";
            definition.Enabled = true;
            definition.EnabledSpecified = true;
            definition.Extension = "OLEDB-MD";
            definition.ImpersonateUserSpecified = false;
            definition.CredentialRetrieval = LorvaTor.ReportService.CredentialRetrievalEnum.Integrated;
            definition.WindowsCredentials = true;
            try
            {
                // The third argument is overwrite=true, so an existing source of this name is
                // replaced. Each create has its own catch, so a failure here does not stop the SQL
                // twin below.
                rs.CreateDataSource(dataSourceName, parent, true, definition, null);
            }
            catch (Exception)
            { }
            try{
                // The same definition object is reused with only Extension changed, so the twin
                // keeps the OLAP connect string and Integrated credentials. The "SQL" suffix on
                // its name is what DeployReport appends when a report data source is of SQL type.
                definition.Extension = "SQL";
                rs.CreateDataSource(dataSourceName+"SQL", parent, true, definition, null);
            }
            catch (Exception){}

            //subscription datasource
            name = "RISUB";
            // The second pass repeats the name derivation with prefix RISUB; for example, "Cube
            // NA" gives "RISUB Cube".
            olapDatabase = Program.settings.RIOlapDatabase;
            if (olapDatabase.Contains("NA"))
            {
                string module = "";
                module = olapDatabase.Remove(olapDatabase.IndexOf("NA"), 2);
                module = module.Trim();
                if (module.Length > 0)
                {
                    name += " ";
                    name += module;
                }
            }
            // Kept in a field for DeployReport to use with DeployType.SUBSCRIPTION.
            dsn_sub = name;
            
            parent = "";
            if (root.Length > 0)
                parent = root; else parent = "/";

            dataSourceName = dsn_sub;
            dataSourcePath = Program.settings.RIDataSourceFolder;
            //create data source folder
            try
            {
                LorvaTor.ReportService.Property[] pname = new LorvaTor.ReportService.Property[1];
                LorvaTor.ReportService.Property p = new LorvaTor.ReportService.Property();
                p.Name = "Hidden";
                p.Value = "True";
                pname[0] = p;
                // This targets the same hidden folder as the first pass. When that creation fails,
                // it lands in the same swallowed catch.
                rs.CreateFolder(dataSourcePath, parent, pname);
            }
            catch (Exception) { }

            if (root.Length > 0)
                parent = root + "/" + Program.settings.RIDataSourceFolder;
            else
                parent = "/" + Program.settings.RIDataSourceFolder;

            // Create the data source definition
            definition = new LorvaTor.ReportService.DataSourceDefinition();
            definition.CredentialRetrieval = LorvaTor.ReportService.CredentialRetrievalEnum.Integrated;
            definition.ConnectString = "Data Source=" + Program.settings.RIOlapServer + ";Initial Catalog=\""+Program.settings.RIOlapDatabase+"\"";
            definition.Enabled = true;
            definition.EnabledSpecified = true;
            definition.Extension = "OLEDB-MD";
            definition.ImpersonateUserSpecified = false;
            definition.CredentialRetrieval = LorvaTor.ReportService.CredentialRetrievalEnum.Integrated;
            // Only the last assignment counts, so this source uses Store: the server keeps
            // Subscription_Account and its password and connects with them instead of the calling
            // user's identity.
            definition.CredentialRetrieval = LorvaTor.ReportService.CredentialRetrievalEnum.Store;
            definition.UserName = Program.settings.Subscription_Account;
            definition.Password = Program.settings.Subscription_Password;
            // Marks the stored account as a Windows account rather than a database login.
            definition.WindowsCredentials = true;

            try
            {
                rs.CreateDataSource(dataSourceName, parent, true, definition, null);
            }
            catch (Exception)
            { }
            try
            {
                definition.Extension = "SQL";
                // This twin also keeps the OLAP connect string and the stored credentials; only
                // the extension and the name suffix differ.
                rs.CreateDataSource(dataSourceName + "SQL", parent, true, definition, null);
            }
            catch (Exception) { }

            //reporting datasource
            name = "RE";
            // The third pass uses prefix RE; for example, "Cube NA" gives "RE Cube".
            olapDatabase = Program.settings.RIOlapDatabase;
            if (olapDatabase.Contains("NA"))
            {
                string module = "";
                module = olapDatabase.Remove(olapDatabase.IndexOf("NA"), 2);
                module = module.Trim();
                if (module.Length > 0)
                {
                    name += " ";
                    name += module;
                }
            }
            // Kept in a field so DeployReport can map report data sources named "RE" to it.
            re_dsn = name;

            parent = "";
            if (root.Length > 0)
                parent = root; else parent = "/";

            dataSourceName = re_dsn;
            dataSourcePath = Program.settings.RIDataSourceFolder;
            //create data source folder
            try
            {
                LorvaTor.ReportService.Property[] pname = new LorvaTor.ReportService.Property[1];
                LorvaTor.ReportService.Property p = new LorvaTor.ReportService.Property();
                p.Name = "Hidden";
                p.Value = "True";
                pname[0] = p;
                rs.CreateFolder(dataSourcePath, parent, pname);
            }
            catch (Exception) { }

            if (root.Length > 0)
                parent = root + "/" + Program.settings.RIDataSourceFolder;
            else
                parent = "/" + Program.settings.RIDataSourceFolder;

            // Create the data source definition
            definition = new LorvaTor.ReportService.DataSourceDefinition();
            definition.CredentialRetrieval = LorvaTor.ReportService.CredentialRetrievalEnum.Integrated;
            // Unlike the first two passes, this source points at the relational
            // RESqlServer/RESqlDatabase pair with the SQL extension and stored credentials.
            definition.ConnectString = "Data Source=" + Program.settings.RESqlServer + ";Initial Catalog=\"" + Program.settings.RESqlDatabase + "\"";
            definition.Enabled = true;
            definition.EnabledSpecified = true;
            definition.Extension = "SQL";
            definition.ImpersonateUserSpecified = false;
            definition.CredentialRetrieval = LorvaTor.ReportService.CredentialRetrievalEnum.Integrated;
            definition.CredentialRetrieval = LorvaTor.ReportService.CredentialRetrievalEnum.Store;
            definition.UserName = Program.settings.Subscription_Account;
            definition.Password = Program.settings.Subscription_Password;
            definition.WindowsCredentials = true;

            try
            {
                rs.CreateDataSource(dataSourceName, parent, true, definition, null);
            }
            catch (Exception)
            { }
            try
            {
                // Extension is already SQL here, so the suffixed twin is identical to the base
                // source apart from its name.
                definition.Extension = "SQL";
                rs.CreateDataSource(dataSourceName + "SQL", parent, true, definition, null);
            }
            catch (Exception) { }
        }

        //*****************************************************
        //
        // SSRSInit Method
        //
        // Model: Provides the ability to initialize and setup
        // the Report server connection.
        //*****************************************************
        public void SSRSInit(bool full=true, int timeout=5000)
        {
            // Clearing the cache makes folders be attempted again after a reconnect, against what
            // may be a different server.
            foldercollection.Clear();
            if (full)
            {
                // This runs before the proxies exist because it only edits the local report
                // server's web.config, found via WMI.
                SSRSModifyRequestLength();
            }

            // Fresh proxies are built on every call; the timeout is in milliseconds, so the
            // default 5000 is five seconds. Load, Deploy and the subscription creators raise it to
            // 100 seconds later.
            rs = new RSWebService();
            rs.Timeout = timeout;
            res = new ReportExecutionService();
            res.Timeout = timeout;

            try
            {
                //Subscription events
                rs.ListJobsCompleted += new ReportService.ListJobsCompletedEventHandler(rs_ListJobsCompleted);
                // These handlers only clear the wait flags that the Async/Get method pairs poll.
                rs.ListSubscriptionsCompleted += new ReportService.ListSubscriptionsCompletedEventHandler(rs_ListSubscriptionsCompleted);
                rs.SetSubscriptionPropertiesCompleted += new ReportService.SetSubscriptionPropertiesCompletedEventHandler(rs_SetSubscriptionPropertiesCompleted);

                //report server
                rs.Url = Program.settings.TargetServerUrl + "/ReportService2005.asmx?wsdl";
                // The proxies authenticate as the current Windows user and follow HTTP redirects
                // from the server.
                rs.AllowAutoRedirect = true;
                rs.Credentials = System.Net.CredentialCache.DefaultCredentials;
                //execution server
                res.Url = Program.settings.TargetServerUrl + "/ReportExecution2005.asmx?wsdl";
                res.Credentials = System.Net.CredentialCache.DefaultCredentials;
                res.AllowAutoRedirect = true;

                // This clears searchrenderingextensions when the async listing completes.
                res.ListRenderingExtensionsCompleted += new Microsoft.Reporting.WinForms.Internal.Soap.ReportingServices2005.Execution.ListRenderingExtensionsCompletedEventHandler(res_ListRenderingExtensionsCompleted);
 
                if (full)
                {
                    //check for custom RI properties
                    propShutdown.Name = "RIShutdown";
                    propExport.Name = "RIExport";

                    propsSSRS[0] = propShutdown;
                    propsSSRS[1] = propExport;

                    bool shutdownPropertyExists = false;
                    bool exportPropertyExists = false;

                    // Only names that the server actually returns count as existing; a null result
                    // leaves both flags false.
                    LorvaTor.ReportService.Property[] p = rs.GetSystemProperties(propsSSRS);
                    if (p != null)
                    {
                        foreach (LorvaTor.ReportService.Property item in p)
                        {
                            if (item.Name == "RIShutdown" )
                                shutdownPropertyExists = true;
                            if(item.Name == "RIExport")
                                exportPropertyExists = true;
                        }
                    }
                    // Missing properties are created with "False", so IsShutdown and IsExport
                    // later find an explicit value.
                    if (!shutdownPropertyExists)
                    {
                        SetShutdown(false);
                    }

                    if (!exportPropertyExists)
                    {
                        SetExport(false);
                    }
                }
            }
            catch (Exception e)
            {
                // Any failure, such as an unreachable server, is only printed. The proxies stay
                // assigned, so later calls fail on their own.
                Console.WriteLine(e.Message);
            }
        }

        //*****************************************************
        //
        // IsShutdown Method
        //
        // Model: Provides the ability to check if the shutdown
        // property exists on the report server (SSRS)
        //*****************************************************
        public bool IsShutdown()
        {
            try
            {
                // Returns true only when RIShutdown comes back with a Value of exactly "True" (a
                // case-sensitive comparison). A missing property, a null result or any exception
                // all yield false.
                LorvaTor.ReportService.Property[] p = rs.GetSystemProperties(propsSSRS);
                if (p != null)
                {
                    foreach (LorvaTor.ReportService.Property item in p)
                    {
                        if (item.Name == "RIShutdown" && item.Value == "True" )
                            return true;
                    }
                }
            }
            catch (Exception) { }
            return false;
        }

        //*****************************************************
        //
        // IsExport Method
        //
        // Model: Provides the ability to check if the export
        // only property exists on the report server (SSRS)
        //*****************************************************
        public bool IsExport()
        {
            try
            {
                // Same test as IsShutdown, but on RIExport.
                LorvaTor.ReportService.Property[] p = rs.GetSystemProperties(propsSSRS);
                if (p != null)
                {
                    foreach (LorvaTor.ReportService.Property item in p)
                    {
                        if (item.Name == "RIExport" && item.Value == "True")
                            return true;
                    }
                }
            }
            catch (Exception) { }
            return false;
        }

        /// <summary>
        /// Builds the task list for the role named by type, then creates the role if it is absent
        /// from roles or updates its description and tasks if present. Only "Browser" and "System
        /// Jobs" select tasks; any other type sends an empty task array and an empty description.
        /// The Role returned comes from the list fetched before the call.
        /// </summary>
        private LorvaTor.ReportService.Role SetTasks(LorvaTor.ReportService.Role[] roles, LorvaTor.ReportService.Task[] tasks, string type)
        {
            Collection<LorvaTor.ReportService.Task> mtasks = new Collection<LorvaTor.ReportService.Task>();

            string type_desc = string.Empty;
            if (type == "Browser")
            {
                type_desc = "May view folders, reports and subscribe to reports.";
                foreach (LorvaTor.ReportService.Task task in tasks)
                {
                    // Task names are lowercased before matching. Every listed case breaks out of
                    // the switch and reaches the Add below, while default uses continue to skip
                    // it.
                    switch (task.Name.ToLower())
                    {
                        case "consume reports" :
                            break;
                        case "view models":
                            break;
                        case "manage all subscriptions":
                            break;
                        case "manage individual subscriptions":
                            break;
                        case "view folders":
                            break;
                        case "view reports":
                            break;
                        case "view resources":
                            break;
                        default: continue;
                    }
                    mtasks.Add(task);
                }
            }
            else if (type == "System Jobs")
            {
                // For this role, only the two matching server-level tasks are added.
                type_desc = "May manage system jobs.";
                foreach (LorvaTor.ReportService.Task task in tasks)
                {
                    switch (task.Name.ToLower())
                    {
                        case "manage report server properties" :
                        case "manage jobs" :
                            mtasks.Add(task); 
                            break;
                    }
                }
            }

            // The Collection is copied into an array because the service call takes Task[].
            int pos = 0;
            LorvaTor.ReportService.Task[] ctasks = new LorvaTor.ReportService.Task[mtasks.Count];
            foreach (LorvaTor.ReportService.Task mtask in mtasks )
            {
                ctasks[pos++] = mtask;
            }

            // The existence check is an exact, case-sensitive comparison of role names.
            bool exists = false;
            foreach (LorvaTor.ReportService.Role role in roles)
            {
                if (role.Name == type )
                    exists = true;
            }
            if (!exists)
            {
                rs.CreateRole(type, type_desc, ctasks);
            }
            else
            {
                rs.SetRoleProperties(type, type_desc, ctasks);
            }

            // A role created just now is not in the earlier roles list, so null is returned.
            // SetPolicy and SetSystemPolicy then return early, and the Everyone assignment for
            // that role happens on a later SetRoles run.
            foreach (LorvaTor.ReportService.Role role in roles )
            {
                if (role.Name == type)
                    return role;
            }

            return null;
        }

        /// <summary>
        /// Fetches roles and tasks once and shares them between both SetTasks calls. Browser is
        /// then granted to Everyone on the root folder "/", and System Jobs in the server-wide
        /// system policies. Any failure aborts the remaining steps silently.
        /// </summary>
        public void SetRoles()
        {
            try
            {
                LorvaTor.ReportService.Role[] roles = rs.ListRoles(ReportService.SecurityScopeEnum.All);
                LorvaTor.ReportService.Task[] tasks = rs.ListTasks(ReportService.SecurityScopeEnum.All);

                LorvaTor.ReportService.Role BrowserRole = SetTasks(roles, tasks, "Browser");
                LorvaTor.ReportService.Role SystemJobRole = SetTasks(roles, tasks, "System Jobs");

                LorvaTor.ReportService.Policy[] sysP = rs.GetSystemPolicies();

                //check for policies
                bool inheritParent;
                LorvaTor.ReportService.Policy[] P = rs.GetPolicies("/", out inheritParent);
                SetSystemPolicy(sysP, "System Jobs", SystemJobRole);
                SetPolicy("/", P, "Browser", BrowserRole);
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Adds an Everyone entry holding role to the policies of item unless some Everyone entry
        /// there already has a role named roletype. If policies or role is null, nothing happens.
        /// </summary>
        private void SetPolicy(string item, LorvaTor.ReportService.Policy[] policies, string roletype, LorvaTor.ReportService.Role role)
        {
            if (policies == null || role == null) return;

            bool policyFound = false;

            if (policies.Length > 0)
            {
                foreach (LorvaTor.ReportService.Policy P in policies)
                {
                    // Only entries for the group "Everyone" that carry at least one role are
                    // checked; the inner and outer breaks stop at the first match.
                    if (P.GroupUserName == "Everyone" && P.Roles.Length > 0)
                    {
                        foreach (LorvaTor.ReportService.Role r in P.Roles)
                        {
                            if (r.Name == roletype)
                                policyFound = true;
                            if (policyFound)
                                break;
                        }
                    }
                    if (policyFound)
                        break;
                }
            }

            //policies
            if (!policyFound)
            {
                LorvaTor.ReportService.Policy P = new LorvaTor.ReportService.Policy();
                P.GroupUserName = "Everyone";
                P.Roles = new LorvaTor.ReportService.Role[1];
                P.Roles[0] = role;

                int pos = 0;
                // The new entry is appended after all existing ones; for example, two existing
                // policies give a three-element array with the new entry at index 2.
                LorvaTor.ReportService.Policy[] Ps = new LorvaTor.ReportService.Policy[policies.Length + 1];
                if (policies.Length > 0)
                {
                    foreach (LorvaTor.ReportService.Policy policy in policies)
                    {
                        Ps[pos++] = policy;
                    }
                }
                Ps[pos] = P;
                // SetPolicies replaces the whole policy list of item, which is why the existing
                // entries are copied in first.
                rs.SetPolicies(item, Ps);
            }
        }

        /// <summary>
        /// Same search and append as SetPolicy, but applied to the server-wide system policies
        /// instead of a catalog item.
        /// </summary>
        private void SetSystemPolicy(LorvaTor.ReportService.Policy[] policies, string roletype, LorvaTor.ReportService.Role role)
        {
            if (policies == null || role == null) return;

            bool policyFound = false;

            if (policies.Length > 0)
            {
                foreach (LorvaTor.ReportService.Policy P in policies)
                {
                    if (P.GroupUserName == "Everyone" && P.Roles.Length > 0)
                    {
                        foreach (LorvaTor.ReportService.Role r in P.Roles)
                        {
                            if (r.Name == roletype)
                                policyFound = true;
                            if (policyFound)
                                break;
                        }
                    }
                    if (policyFound)
                        break;
                }
            }

            //policies
            if (!policyFound)
            {
                LorvaTor.ReportService.Policy P = new LorvaTor.ReportService.Policy();
                P.GroupUserName = "Everyone";
                P.Roles = new LorvaTor.ReportService.Role[1];
                P.Roles[0] = role;

                int pos = 0;
                LorvaTor.ReportService.Policy[] Ps = new LorvaTor.ReportService.Policy[policies.Length + 1];
                if (policies.Length > 0)
                {
                    foreach (LorvaTor.ReportService.Policy policy in policies)
                    {
                        Ps[pos++] = policy;
                    }
                }
                Ps[pos] = P;
                // SetSystemPolicies also replaces the whole system policy list, so the existing
                // entries are carried over.
                rs.SetSystemPolicies(Ps);
            }
        }


        /// <summary>
        /// Writes RIShutdown as the string "True" or "False", the exact form IsShutdown compares
        /// against; errors are ignored.
        /// </summary>
        public void SetShutdown(bool shutdown = true)
        {
            try
            {
                LorvaTor.ReportService.Property prop = new LorvaTor.ReportService.Property();
                LorvaTor.ReportService.Property[] ps = new LorvaTor.ReportService.Property[1];
                prop.Name = "RIShutdown";
                prop.Value = shutdown ? "True" : "False";
                ps[0] = prop;
                rs.SetSystemProperties(ps);
            }
            catch (Exception) { }
        }



        /// <summary>
        /// Writes RIExport as "True" or "False" through the propExport field rather than a fresh
        /// object; errors are ignored.
        /// </summary>
        public void SetExport(bool enable = true)
        {
            try
            {
                LorvaTor.ReportService.Property[] ps = new LorvaTor.ReportService.Property[1];
                propExport.Name = "RIExport";
                propExport.Value = enable ? "True" : "False";
                ps[0] = propExport;
                rs.SetSystemProperties(ps);
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Returns the text between the first pair of double quotes. For example,
        /// "\"C:\\x\\bin\\a.exe\" -k" gives C:\x\bin\a.exe. Input with no quote returns an empty
        /// string, and an unclosed quote returns everything after it.
        /// </summary>
        private string GetStringFromQuotes(string p)
        {
            string result = "";
            bool inquote = false;
            for (int i = 0; i < p.Length; i++)
            {
                if (inquote)
                {
                    if (p[i] == '\"')
                        return result;
                    else
                        result += p[i];
                }
                else if (p[i] == '\"')
                    inquote = true;
            }
            return result;
        }

        private void SSRSModifyRequestLength()
        {
            try
            {

                // The instance name is the part after the last backslash of RIOlapServer:
                // "HOST\INST" gives "INST". With no backslash, LastIndexOf gives -1, so the whole
                // server name is used, and only a trailing backslash yields an empty name.
                string instancename = Program.settings.RIOlapServer.Substring(Program.settings.RIOlapServer.LastIndexOf('\\') + 1);
                string servicename;
                // An empty instance name selects the default service name; otherwise the name gets
                // a dollar sign and the instance name, for example "ReportServer$INST".
                if (instancename == "")
                    servicename = "ReportServer";
                else
                    servicename = "ReportServer$" + instancename;

                // WMI object path for Win32_Service keyed by the service Name property.
                string address = "Win32_Service.Name='" + servicename + "'";
                string path;
                using (ManagementObject service = new ManagementObject(new ManagementPath(address)))
                {
                    // PathName holds the quoted executable path, possibly followed by arguments,
                    // so only the quoted part is kept.
                    path = GetStringFromQuotes(service["PathName"] as string);
                }
                // An empty result means no quoted path was found, and the config is left alone.
                if (path.Length == 0)
                    return;
                // Cuts at the last "\bin", so C:\x\bin\a.exe becomes C:\x, the folder assumed to
                // hold web.config.
                int bin = path.LastIndexOf("\\bin");
                if (bin != -1)
                    path = path.Substring(0, bin);

                XmlDocument doc = new XmlDocument();
                // With no resolver set, loading the config fetches no external DTDs or entities.
                doc.XmlResolver = null;
                string configFilePath = string.Format(@"{0}\web.config", path, instancename);
                doc.Load(configFilePath);
                System.Xml.XPath.XPathNavigator navigator = doc.CreateNavigator();

                // Only the first httpRuntime element anywhere in the document is considered; if
                // there is none, nothing changes.
                System.Xml.XPath.XPathNavigator n1 = navigator.SelectSingleNode("//httpRuntime");
                if (n1 != null)
                {
                    string a1 = n1.GetAttribute("maxRequestLength", "");
                    if (a1.Length > 0)
                    {
                        int l1 = Int32.Parse(a1);
                        // The limit is only ever raised. For example, an existing 4096 with a
                        // RequestLength setting of 10240 is rewritten to 10240, while an existing
                        // value of 20000 is kept.
                        if (l1 < Program.settings.RequestLength)
                        {
                            n1.MoveToAttribute("maxRequestLength", "");
                            n1.SetValue(Program.settings.RequestLength.ToString());
                            doc.Save(configFilePath);
                        }
                    }
                    else
                    {
                        // GetAttribute returns an empty string when the attribute is absent, and
                        // in that case it is created with the configured length.
                        n1.CreateAttribute("", "maxRequestLength", "", Program.settings.RequestLength.ToString());
                        doc.Save(configFilePath);
                    }
                }            
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Deletes parent/report inside a batch: DeleteItem is queued under the batch header and
        /// ExecuteBatch commits it. Errors are swallowed, and the finally block clears the header
        /// even on failure so that later calls on rs are not silently queued into an uncommitted
        /// batch.
        /// </summary>
        private void DeleteReport(string report, string parent)
        {
            try
            {
                try
                {
                    LorvaTor.ReportService.BatchHeader bh = new LorvaTor.ReportService.BatchHeader();
                    bh.BatchID = rs.CreateBatch();
                    rs.BatchHeaderValue = bh;

                    string sReport = string.Format("{0}/{1}",parent,report);
                    rs.DeleteItem(sReport);

                    rs.ExecuteBatch();
                }
                catch (Exception) { }
            }
            finally
            {
                rs.BatchHeaderValue = null;
            }
        }

        /// <summary>
        /// Reads the server properties of the report path GetRdlReport resolves, which for a linked
        /// report is the link target, into rireport.properties. On any error the field keeps its
        /// previous value.
        /// </summary>
        public void GetProperties(RIReport rireport, SubscribeType type = SubscribeType.None)
        {
            try
            {
                string reportPath = GetRdlReport(rireport, type);
                rireport.properties = rs.GetProperties(reportPath, null);
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Downloads the definition of report, parses it into the doc field and writes a copy named
        /// file into a cache folder. Only SoapException is turned into a null return; file-system
        /// or XML errors propagate to the caller.
        /// </summary>
        private XmlDocument LoadReport(string report, string file)
        {
            Stream stream = null;
            byte[] rptbuf = null;
            doc = new XmlDocument();
            doc.XmlResolver = null;
            try
            {
                bool downloadreport = true;
                // The default cache location is under the user's local application-data path.
                string tmppath = Application.LocalUserAppDataPath + @"\LorvaTor\cache";
                // With LocalTempFiles off, a path relative to the current working directory is
                // used, split by domain and user when USERDOMAIN is non-empty; for example,
                // TempFiles\D\U\cache.
                if (Program.settings.LocalTempFiles == false)
                {
                    string domain = Environment.GetEnvironmentVariable("USERDOMAIN");
                    string user = Environment.GetEnvironmentVariable("USERNAME");
                    if (domain.Length > 0)
                        tmppath = string.Format(@"TempFiles\{0}\{1}\cache", domain, user);
                    else
                        tmppath = string.Format(@"TempFiles\{0}\cache", user);
                }
                if (!Directory.Exists(tmppath))
                {
                    Directory.CreateDirectory(tmppath);
                }
                string f = string.Format(@"{0}\{1}", tmppath, file);
                // downloadreport is set to true above, so the definition is fetched from the
                // server and the cached file is overwritten.
                if (downloadreport)
                {
                    rptbuf = rs.GetReportDefinition(report);
                    stream = new MemoryStream(rptbuf);
                    doc.Load(stream);
                    doc.Save(f);
                }
                else
                {
                    doc.Load(f);
                }
                return doc;

            }
            catch (System.Web.Services.Protocols.SoapException)
            { return null; }
        }

        /// <summary>
        /// REGULAR and FLAT deploys bind report data sources to dsn, and SUBSCRIPTION deploys bind
        /// them to dsn_sub.
        /// </summary>
        enum DeployType { REGULAR, FLAT, SUBSCRIPTION };

        /// <summary>
        /// Publishes one report into destination. A linked report is created as a pointer to link;
        /// otherwise the .rdl file is uploaded and each of its data sources is rebound to the
        /// shared sources made by SSRSCreateSharedDataSources, under root plus the data-source
        /// folder.
        /// </summary>
        private void DeployReport(string root, string file, string rdl, string destination, bool linkreport, string link, DeployType type)
        {
            string report;

            if (linkreport)
            {
                //linked report, subscription not possible
                try
                {
                    // Replace strips every occurrence of ".rdl", not just a trailing extension;
                    // for example, "A.rdl" becomes "A".
                    report = rdl.Replace(".rdl", ""); 
                    // The link target is made absolute with a leading slash. An empty link throws
                    // on link[0] and ends in the catch below, as does any service error.
                    if (link[0] != '/')
                        link = link.Insert(0, "/");

                    rs.CreateLinkedReport(report, destination, link, null);
                }
                catch (Exception){}
            }
            else
            {
                // The whole file is read into memory, because CreateReport takes the definition as
                // a byte array.
                FileStream stream = File.OpenRead(file);
                byte[] definition = new byte[stream.Length];
                stream.Read(definition, 0, (int)stream.Length);
                stream.Close();
                string sReport = rdl.Replace(".rdl", "");
                string parent = destination;

                // Upload with overwrite=true. A non-null warning array skips the data-source
                // rebinding entirely.
                LorvaTor.ReportService.Warning[] warnings = rs.CreateReport(sReport, parent, true, definition, null);
                if (warnings == null)
                {
                    LorvaTor.ReportService.DataSource[] ds = new LorvaTor.ReportService.DataSource[2];
                    string reportPath = string.Format("{0}/{1}", parent, sReport);
                    ds = rs.GetItemDataSources(reportPath);

                    // REGULAR and FLAT use dsn; SUBSCRIPTION uses dsn_sub.
                    string dataSourceName = type == DeployType.REGULAR || type == DeployType.FLAT ? dsn : dsn_sub;

                    string dataSourcePath = "";
                    if (root.Length > 0)
                    {
                        dataSourcePath = root + "/" + Program.settings.RIDataSourceFolder;
                    }
                    else
                    {
                        dataSourcePath = "/" + Program.settings.RIDataSourceFolder;
                    }
                    // Each report data source is pointed at either the base shared source or its
                    // "SQL" twin. For example, SUBSCRIPTION with dsn_sub "RISUB", root "/R" and
                    // folder setting "DS" gives "/R/DS/RISUB" or "/R/DS/RISUBSQL".
                    foreach (LorvaTor.ReportService.DataSource d in ds)
                    {
                        // Each data source gets references of its own.
                        LorvaTor.ReportService.DataSourceReference dsDSR = new LorvaTor.ReportService.DataSourceReference();
                        LorvaTor.ReportService.DataSourceReference dsDSRsql = new LorvaTor.ReportService.DataSourceReference();
                        // A data source named exactly "RE" goes to re_dsn whatever the deploy
                        // type.
                        if(d.Name == "RE" )
                        {
                            dsDSR.Reference = dataSourcePath + "/" + re_dsn;
                            dsDSRsql.Reference = dataSourcePath + "/" + re_dsn + "SQL";
                        }
                        else
                        {
                            dsDSR.Reference = dataSourcePath + "/" + dataSourceName;
                            dsDSRsql.Reference = dataSourcePath + "/" + dataSourceName + "SQL";
                        }

                        string type_ds = "";
                        // For an embedded definition the kind is its Extension; for a reference it
                        // counts as SQL when the referenced path contains "SQL" anywhere.
                        if (d.Item.GetType() == typeof(LorvaTor.ReportService.DataSourceDefinition))
                        {
                            LorvaTor.ReportService.DataSourceDefinition def = (LorvaTor.ReportService.DataSourceDefinition)d.Item;
                            type_ds = def.Extension;
                        }
                        else
                        {
                            LorvaTor.ReportService.DataSourceReference dsR = (LorvaTor.ReportService.DataSourceReference)d.Item;
                            if (dsR.Reference.Contains("SQL"))
                                type_ds = "SQL";
                            else
                                type_ds = "";
                        }

                        // Only an exact "SQL" extension chooses the twin; any other extension,
                        // such as OLEDB-MD, gets the base source.
                        if (type_ds == "SQL")
                            d.Item = dsDSRsql;
                        else
                            d.Item = dsDSR;
                    }
                    reportPath = string.Format("{0}/{1}", parent, sReport);
                    // SetItemDataSources writes the rebound array back so the report uses the
                    // shared sources.
                    rs.SetItemDataSources(reportPath, ds);
                }
                else
                {
                    // When the upload returned warnings, they are printed and the report keeps the
                    // data sources it was uploaded with.
                    foreach (LorvaTor.ReportService.Warning s in warnings)
                    {
                        Console.WriteLine(s.Message);
                    }
                }
            }
        }

        //*********************************************************
        //
        // GetReport Method
        //
        // Model: This method returns the path of a report
        // on the report server.
        //*********************************************************
        public string GetReport(RIReport rireport, SubscribeType type = SubscribeType.None)
        {
            string rdlfile = string.Format(@"{0}\{1}", rireport.BIN, rireport.rdl); //path on computer
            string rdl = rireport.rdl; //rdl name
            string destination = string.Format("{0}{1}", rireport.root, rireport.folder); //path on report server

            // The subscription types put the report under a Subscriptions subfolder named after
            // the type.
            if (type == SubscribeType.None)
            {
                destination = string.Format("{0}{1}", rireport.root, rireport.folder);
            }
            else if (type == SubscribeType.Dynamisch)
            {
                destination = string.Format("{0}/Subscriptions/Dynamisch{1}", rireport.root, rireport.folder);
            }
            else if (type == SubscribeType.Statisch)
            {
                destination = string.Format("{0}/Subscriptions/Statisch{1}", rireport.root, rireport.folder);
            }
            else if (type == SubscribeType.Algemeen)
            {
                destination = string.Format("{0}/Subscriptions/Algemeen{1}", rireport.root, rireport.folder);
            }

            if (rireport.link.Length > 0)
            {
                if (rireport.link[0] == '/')
                {
                    string link = string.Format("{0}{1}", rireport.root, rireport.link);
                }
                else
                {
                    string link = string.Format("{0}/{1}", rireport.root, rireport.link);
                }
            }

            // The path is built only from destination and the rdl name. For example, root "/R",
            // folder "/Sales", rdl "A.rdl" and Statisch give "/R/Subscriptions/Statisch/Sales/A".
            string s = string.Format("{0}/{1}",destination, rireport.rdl);
            s = s.Replace(".rdl", "");
            return s;
        }

        /// <summary>
        /// Like GetReport, except that a report with a non-empty link resolves to the link target
        /// under the same subscription subtree.
        /// </summary>
        public string GetRdlReport(RIReport rireport, SubscribeType type = SubscribeType.None)
        {
            string rdl = rireport.rdl; //rdl name
            string destination = string.Empty;
            if (type == SubscribeType.None)
            {
                destination = string.Format("{0}{1}", rireport.root, rireport.folder);
            }
            else if (type == SubscribeType.Dynamisch)
            {
                destination = string.Format("{0}/Subscriptions/Dynamisch{1}", rireport.root, rireport.folder);
            }
            else if (type == SubscribeType.Statisch)
            {
                destination = string.Format("{0}/Subscriptions/Statisch{1}", rireport.root, rireport.folder);
            }
            else if (type == SubscribeType.Algemeen)
            {
                destination = string.Format("{0}/Subscriptions/Algemeen{1}", rireport.root, rireport.folder);
            }
            string link = "";

            // A non-empty link replaces the report path entirely and is returned without removing
            // ".rdl".
            if (rireport.link.Length > 0)
            {
                if (type == SubscribeType.None)
                {
                    if (rireport.link[0] == '/')
                    {
                        link = string.Format("{0}{1}", rireport.root, rireport.link);
                    }
                    else
                    {
                        link = string.Format("{0}/{1}", rireport.root, rireport.link);
                    }

                }
                else if (type == SubscribeType.Dynamisch)
                {
                    if (rireport.link[0] == '/')
                    {
                        link = string.Format("{0}/Subscriptions/Dynamisch{1}", rireport.root, rireport.link);

                    }
                    else
                    {
                        link = string.Format("{0}/Subscriptions/Dynamisch/{1}", rireport.root, rireport.link);
                    }
                }
                else if (type == SubscribeType.Statisch)
                {
                    if (rireport.link[0] == '/')
                    {
                        link = string.Format("{0}/Subscriptions/Statisch{1}", rireport.root, rireport.link);

                    }
                    else
                    {
                        link = string.Format("{0}/Subscriptions/Statisch/{1}", rireport.root, rireport.link);
                    }
                }
                else if (type == SubscribeType.Algemeen)
                {
                    if (rireport.link[0] == '/')
                    {
                        link = string.Format("{0}/Subscriptions/Algemeen{1}", rireport.root, rireport.link);

                    }
                    else
                    {
                        link = string.Format("{0}/Subscriptions/Algemeen/{1}", rireport.root, rireport.link);
                    }
                }

                // For example, root "/R", link "Shared/B" and Dynamisch give
                // "/R/Subscriptions/Dynamisch/Shared/B"; with link "/Shared/B" the same result
                // comes from the branch that adds no slash.
                return link;
            }

            string s = string.Format("{0}/{1}", destination, rireport.rdl);
            s = s.Replace(".rdl", "");
            return s;
        }

        /// <summary>
        /// Same path scheme as GetReport, but inside the Flat subtree of root.
        /// </summary>
        internal string GetReportFlat(RIReport rireport, SubscribeType type = SubscribeType.None)
        {
            string rdlfile = string.Format(@"{0}\{1}", rireport.BINFLAT, rireport.rdl); //path on computer
            string rdl = rireport.rdl; //rdl name
            string destination = string.Empty;
            if (type == SubscribeType.None)
            {
                destination = string.Format("{0}/Flat{1}", rireport.root, rireport.folder);
            }
            else if (type == SubscribeType.Dynamisch)
            {
                destination = string.Format("{0}/Flat/Subscriptions/Dynamisch{1}", rireport.root, rireport.folder);
            }
            else if (type == SubscribeType.Statisch)
            {
                destination = string.Format("{0}/Flat/Subscriptions/Statisch{1}", rireport.root, rireport.folder);
            }
            else if (type == SubscribeType.Algemeen)
            {
                destination = string.Format("{0}/Flat/Subscriptions/Algemeen{1}", rireport.root, rireport.folder);
            }

            if (rireport.link.Length > 0)
            {
                if (rireport.link[0] == '/')
                {
                    string link = string.Format("{0}{1}", rireport.root, rireport.link);
                }
                else
                {
                    string link = string.Format("{0}/{1}", rireport.root, rireport.link);
                }
            }

            // For example, root "/R", folder "/Sales", rdl "A.rdl" and Algemeen give
            // "/R/Flat/Subscriptions/Algemeen/Sales/A".
            string s = string.Format("{0}/{1}", destination, rireport.rdl);
            s = s.Replace(".rdl", "");
            return s;
        }



        /// <summary>
        /// The timeout is raised to 100000 ms (100 s) and stays at that value on rs afterwards. The
        /// same resolved path feeds both the property read into rireport and the definition
        /// download.
        /// </summary>
        internal XmlDocument Load(RIReport rireport, SubscribeType type = SubscribeType.None)
        {
            rs.Timeout = 100000;
            string report = GetRdlReport(rireport, type);
            GetProperties(rireport,type);
            return LoadReport(report, rireport.rdl);
        }

        /// <summary>
        /// Deploys one report in up to five variants, in this order: regular, flat, Dynamisch,
        /// Statisch, Algemeen. selecttype limits which groups run, and the dyn, sta and alg flags
        /// pick the subscription variants. Before each step after the first, the callback method is
        /// run on the form's thread, and a true result cancels the remaining steps.
        /// </summary>
        internal void Deploy(RIReport rireport, Form form, Delegate method, DeploySelectType selecttype)
        {
            rs.Timeout = 100000;
            string rdlfile = Path.Combine(rireport.BIN, rireport.rdl); //path on computer
            string rdl = rireport.rdl; //rdl name
            string destination = string.Format("{0}{1}", rireport.root, rireport.folder); //path on report server
            string link = "";
            if (rireport.link.Length > 0)
            {
                if (rireport.link[0] == '/')
                {
                    link = string.Format("{0}{1}", rireport.root, rireport.link);
                }
                else
                {
                    link = string.Format("{0}/{1}", rireport.root, rireport.link);
                }
            }

            // The report is deployed as linked whenever link is non-empty; this decision is shared
            // by all variants.
            bool linkreport = rireport.link.Length > 0;

            // DEPLOY_SUBSCRIPTIONS skips the regular and flat copies.
            if (selecttype != DeploySelectType.DEPLOY_SUBSCRIPTIONS)
            {
                DeployReport(rireport.root, rdlfile, rdl, destination, linkreport, link, DeployType.REGULAR);

                // Control.Invoke runs the callback on the UI thread and blocks until it returns;
                // its result must be a bool, and true means cancel.
                bool cancel = (bool)form.Invoke(method, new object[] { BuildState.DEPLOY_FLAT });
                if (cancel) return;

                rdlfile = Path.Combine(rireport.BINFLAT, rireport.rdl);
                rdl = rireport.rdl;
                destination = string.Format("{0}/Flat{1}", rireport.root, rireport.folder);
                // Leading slashes are trimmed so the slash is not doubled; for example, root "/R"
                // and link "/Shared/B" give "/R/Flat/Shared/B".
                link = string.Format("{0}/Flat/{1}", rireport.root, rireport.link.TrimStart('/'));

                DeployReport(rireport.root, rdlfile, rdl, destination, linkreport, link, DeployType.FLAT);
            }

            // DEPLOY_WITHOUT_SUBSCRIPTIONS skips every subscription variant.
            if (selecttype != DeploySelectType.DEPLOY_WITHOUT_SUBSCRIPTIONS)
            {
                if (rireport.dyn)
                {
                    bool cancel = (bool)form.Invoke(method, new object[] { BuildState.DEPLOY_DYNAMISCH });
                    if (cancel) return;

                    rdlfile = Path.Combine(rireport.BINDYN, rireport.rdl);
                    rdl = rireport.rdl;
                    destination = string.Format("{0}/Subscriptions/Dynamisch{1}", rireport.root, rireport.folder);
                    link = string.Format("{0}/Subscriptions/Dynamisch/{1}", rireport.root, rireport.link.TrimStart('/'));
                    DeployReport(rireport.root, rdlfile, rdl, destination, linkreport, link, DeployType.SUBSCRIPTION);
                }
                if (rireport.sta)
                {
                    bool cancel = (bool)form.Invoke(method, new object[] { BuildState.DEPLOY_STATISCH });
                    if (cancel) return;

                    rdlfile = Path.Combine(rireport.BINSTA, rireport.rdl);
                    rdl = rireport.rdl;
                    destination = string.Format("{0}/Subscriptions/Statisch{1}", rireport.root, rireport.folder);
                    link = string.Format("{0}/Subscriptions/Statisch/{1}", rireport.root, rireport.link.TrimStart('/'));
                    DeployReport(rireport.root, rdlfile, rdl, destination, linkreport, link, DeployType.SUBSCRIPTION);
                }
                if (rireport.alg)
                {
                    bool cancel = (bool)form.Invoke(method, new object[] { BuildState.DEPLOY_ALGEMEEN });
                    if (cancel) return;

                    // Unlike Dynamisch and Statisch, which use BINDYN and BINSTA, the Algemeen
                    // variant uploads the regular build from BIN.
                    rdlfile = Path.Combine(rireport.BIN, rireport.rdl);
                    rdl = rireport.rdl;
                    destination = string.Format("{0}{1}", rireport.root, rireport.folder); //path on report server
                    link = "";
                    if (rireport.link.Length > 0)
                    {
                        if (rireport.link[0] == '/')
                        {
                            link = string.Format("{0}{1}", rireport.root, rireport.link);
                        }
                        else
                        {
                            link = string.Format("{0}/{1}", rireport.root, rireport.link);
                        }
                    }

                    linkreport = rireport.link.Length > 0;

                    destination = string.Format("{0}/Subscriptions/Algemeen{1}", rireport.root, rireport.folder);
                    // The final Algemeen link, for example "/R/Subscriptions/Algemeen/Shared/B",
                    // is the value passed to DeployReport.
                    link = string.Format("{0}/Subscriptions/Algemeen/{1}", rireport.root, rireport.link.TrimStart('/'));
                    DeployReport(rireport.root, rdlfile, rdl, destination, linkreport, link, DeployType.SUBSCRIPTION);
                }

            }
        }

        /// <summary>
        /// Stores the dictionary by reference; SSRSCreateFolders() needs it to be set before it
        /// runs.
        /// </summary>
        internal void SetFolders(Dictionary<string, string> folders)
        {
            this.folders = folders;
        }

        /// <summary>
        /// Creates every folder path held as a key in folders; the values are not read.
        /// </summary>
        internal void SSRSCreateFolders()
        {
            foreach (var item in folders)
            {
                SSRSCreateFolders(item.Key);
            }
        }

        /// <summary>
        /// Creates each segment of a slash-separated path from the root down, skipping segments
        /// already in the session cache. An empty path does nothing.
        /// </summary>
        private void SSRSCreateFolders(string folder)
        {
            if (folder == "")
                return;

            // A leading, trailing or doubled slash yields empty segments, which are skipped.
            string[] structure = folder.Split(new char[] { '/' });
            string parent = "/";
            foreach (string s in structure)
            {
                if (s == "")
                    continue;
                try
                {
                    // For the first segment the cache key gets a doubled slash, as "/" + '/' + "A"
                    // gives "//A", while deeper keys read "/A/B"; the keys stay consistent between
                    // calls.
                    string folderpath = parent + '/' + s;
                    if (!foldercollection.Contains(folderpath))
                    {
                        // The path is cached before the server call, so a failed creation is not
                        // retried until SSRSInit clears the cache.
                        foldercollection.Add(folderpath);
                        string trace = string.Format("Create folder: {0}", folderpath);
                        System.Diagnostics.Trace.TraceInformation(trace);

                        // Failures, including an existing folder, are ignored so that deeper
                        // segments can still be tried.
                        rs.CreateFolder(s, parent, null);
                    }
                }
                catch (Exception) { }

                // The slash check stops the root "/" from becoming "//" when the parent advances;
                // for example, "/A/B" goes from "/" to "/A" to "/A/B".
                if (parent[parent.Length - 1] != '/') 
                    parent = parent + '/';
                parent = parent + s;
            }
        }

        /// <summary>
        /// Cancels a running server job by ID; any error is ignored.
        /// </summary>
        public void CloseJob(string job)
        {
            try
            {
                rs.CancelJob(job);
            }
            catch { }
        }
        /// <summary>
        /// Returns the tasks of the named role; the description the service returns is discarded.
        /// </summary>
        public LorvaTor.ReportService.Task[] GetRoleProperties(string item)
        {
            string description = string.Empty;
            return rs.GetRoleProperties(item, out description);
        }
        public string[] GetSystemPermissions()
        {
            return rs.GetSystemPermissions();
        }

        /// <summary>
        /// Starts an async job listing and sets the wait flag that ListJobs polls.
        /// </summary>
        public void ListJobsAsync()
        {
            searchjobs = true;
            rs.ListJobsAsync();
        }

        /// <summary>
        /// Waits while an async listing started by ListJobsAsync is pending, then makes a separate
        /// synchronous ListJobs call, whose result is the one returned. Without a prior
        /// ListJobsAsync the flag is false and it calls straight through.
        /// </summary>
        public LorvaTor.ReportService.Job[] ListJobs()
        {
            while (searchjobs)
            {
                System.Threading.Thread.Sleep(100);
                // DoEvents keeps the form processing messages during the wait, which lets the
                // completion handler posted back to this thread run and clear the flag.
                Application.DoEvents();
            }
            return rs.ListJobs();
        }

        void rs_ListJobsCompleted(object sender, ReportService.ListJobsCompletedEventArgs e)
        {
            searchjobs = false;
        }

        /// <summary>
        /// Creates a timed subscription on the Flat-tree copy of the report; matchData carries the
        /// schedule definition. Errors are logged and then rethrown to the caller.
        /// </summary>
        public void CreateSubscriptionFlat(RIReport rireport, SubscribeType type, string desc, LorvaTor.ReportService.ParameterValue[] extensionParams, string matchData, LorvaTor.ReportService.ParameterValue[] parameters, LorvaTor.ReportService.ExtensionSettings extSettings)
        {
            rs.Timeout = 100000;

            string reportpath = GetReportFlat(rireport, type);
            string eventType = "TimedSubscription";

            try
            {
                rs.CreateSubscription(reportpath, extSettings, desc, eventType, matchData, parameters);
            }
            catch (System.Web.Services.Protocols.SoapException ex)
            {
                Program.Log(ex);
                throw ex;
            }
            catch (Exception ex)
            {
                Program.Log(ex);
                throw ex;
            }
        }

        /// <summary>
        /// Same as CreateSubscriptionFlat, but the report path comes from GetReport, the non-flat
        /// tree.
        /// </summary>
        public void CreateSubscription(RIReport rireport, SubscribeType type, string desc, LorvaTor.ReportService.ParameterValue[] extensionParams, string matchData, LorvaTor.ReportService.ParameterValue[] parameters, LorvaTor.ReportService.ExtensionSettings extSettings)
        {
            rs.Timeout = 100000;
            
            string reportpath = GetReport(rireport, type);
            string eventType = "TimedSubscription";

            try
            {
                rs.CreateSubscription(reportpath, extSettings, desc, eventType, matchData, parameters);
            }
            catch (System.Web.Services.Protocols.SoapException ex)
            {
                Program.Log(ex);
                throw ex;
            }
            catch (Exception ex)
            {
                Program.Log(ex);
                throw ex;
            }
        }

        /// <summary>
        /// Sends new subscription properties asynchronously and blocks, pumping messages, until the
        /// completion handler clears the flag.
        /// </summary>
        public void SetSubscriptionAsync(string subscriptionID, string desc, LorvaTor.ReportService.ParameterValue[] extensionParams, string matchData, LorvaTor.ReportService.ParameterValue[] parameters, LorvaTor.ReportService.ExtensionSettings extSettings)
        {
            waitSetSubscriptionProperties = true;
            string eventType = "TimedSubscription";
            rs.SetSubscriptionPropertiesAsync(subscriptionID, extSettings, desc, eventType, matchData, parameters);
            while (waitSetSubscriptionProperties)
            {
                System.Threading.Thread.Sleep(100);
                Application.DoEvents();
            }
        }

        private void rs_SetSubscriptionPropertiesCompleted(object sender, System.ComponentModel.AsyncCompletedEventArgs e)
        {
            waitSetSubscriptionProperties = false;
        }

        /// <summary>
        /// Synchronous counterpart of SetSubscriptionAsync; errors are logged and rethrown.
        /// </summary>
        public void SetSubscription(string subscriptionID, string desc, LorvaTor.ReportService.ParameterValue[] extensionParams, string matchData, LorvaTor.ReportService.ParameterValue[] parameters, LorvaTor.ReportService.ExtensionSettings extSettings)
        {
            string eventType = "TimedSubscription";
            try
            {
                rs.SetSubscriptionProperties(subscriptionID, extSettings, desc, eventType, matchData, parameters);
            }
            catch (System.Web.Services.Protocols.SoapException ex)
            {
                Program.Log(ex);
                throw ex;
            }
            catch (Exception ex)
            {
                Program.Log(ex);
                throw ex;
            }
        }

        /// <summary>
        /// Starts an async listing for the Flat-tree path and sets the flag that both subscription
        /// getters wait on.
        /// </summary>
        public void ListSubscriptionsAsync(RIReport rireport, SubscribeType type = SubscribeType.None)
        {
            searchsubscriptions = true;
            string reportpath = GetReportFlat(rireport, type);
            rs.ListSubscriptionsAsync(reportpath, null);
        }

        /// <summary>
        /// Waits for any pending async listing, then lists the Flat-tree subscriptions
        /// synchronously. Any error returns null.
        /// </summary>
        public LorvaTor.ReportService.Subscription[] GetSubscriptionsFlat(RIReport rireport, SubscribeType type = SubscribeType.None)
        {
            try
            {
                
                while (searchsubscriptions)
                {
                    System.Threading.Thread.Sleep(100);
                    Application.DoEvents();
                }
                string report = GetReportFlat(rireport, type);
                return rs.ListSubscriptions(report, null);
            }
            catch (Exception) { }
            return null;
        }

        /// <summary>
        /// Same wait as GetSubscriptionsFlat, but it lists subscriptions of the non-flat path from
        /// GetReport. Any error returns null.
        /// </summary>
        public LorvaTor.ReportService.Subscription[] GetSubscriptions(RIReport rireport, SubscribeType type = SubscribeType.None)
         {
             try
             {
                 while (searchsubscriptions)
                 {
                     System.Threading.Thread.Sleep(100);
                     Application.DoEvents();
                 }

                string report = GetReport(rireport, type);

                return rs.ListSubscriptions(report, null);
            }
            catch (Exception) { }
            return null;
         }

        void rs_ListSubscriptionsCompleted(object sender, ReportService.ListSubscriptionsCompletedEventArgs e)
        {
            searchsubscriptions = false;
        }

        /// <summary>
        /// Deletes by the subscription's ID. Unlike most methods here, errors propagate to the
        /// caller.
        /// </summary>
        public void DeleteSubscription(LorvaTor.ReportService.Subscription s)
        {
            rs.DeleteSubscription(s.SubscriptionID);
        }

        /// <summary>
        /// Passes every out value straight from the service call; errors propagate.
        /// </summary>
        public void GetSubscriptionProperties(string subscriptionID, out LorvaTor.ReportService.ExtensionSettings extSettings, out string description, out LorvaTor.ReportService.ActiveState activeState,
                    out string status, out string eventType, out string matchData, out LorvaTor.ReportService.ParameterValue[] parameters)
        {
            rs.GetSubscriptionProperties(subscriptionID, out extSettings, out description, out activeState, out status, out eventType, out matchData, out parameters);
        }

        /// <summary>
        /// Starts the async listing on the execution proxy and sets the flag that
        /// GetRenderingExtensions waits on.
        /// </summary>
        public void ListRenderingExtensionsAsync()
        {
            searchrenderingextensions = true;
            res.ListRenderingExtensionsAsync();
        }

        /// <summary>
        /// Waits for any pending async listing, then fetches the extensions synchronously. Any
        /// error returns null.
        /// </summary>
        public Microsoft.Reporting.WinForms.Internal.Soap.ReportingServices2005.Execution.Extension[] GetRenderingExtensions()
        {
            try
            {

                while (searchrenderingextensions)
                {
                    System.Threading.Thread.Sleep(100);
                    Application.DoEvents();
                }
                return res.ListRenderingExtensions();
            }
            catch (Exception) { }
            return null;
        }

        void res_ListRenderingExtensionsCompleted(object sender, Microsoft.Reporting.WinForms.Internal.Soap.ReportingServices2005.Execution.ListRenderingExtensionsCompletedEventArgs e)
        {
            searchrenderingextensions = false;
        }
    }
}
