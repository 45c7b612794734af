/*
 * Declares nested helper types and delegate signatures for FormSetup: a two-value timer selector,
 * a per-index work record, callback delegate types, and a small key/value store that tracks which
 * entries were read. The store's call order is Add entries, fetch them with Get while applying
 * them, then call GetUnused to report any that were never fetched.
 */
using System;
using System.Data.SqlClient;
using System.Windows.Forms;
using System.Management;
using System.ServiceProcess;
using System.Xml.XPath;
using System.Xml.Xsl;

using System.Resources;
using MRG.Controls.UI;


using Dorvitor.Services;
using Microsoft.Web.Administration;

namespace risetup
{
    public partial class FormSetup : Form
    {
        enum TimerType { SyncRE, SyncRI};

        /// <summary>
        /// Bundles a query, a name, a list view row and a retry counter into one object, so the
        /// IndexPara-typed delegates below pass it as a single argument. The retry counter starts
        /// at zero.
        /// </summary>
        public class IndexPara
        { 
            public string query;
            public string name;
            public ListViewItem lvi;
            public int retry;

            public IndexPara()
            {
                retry = 0;
            }
        }

        /// <summary>
        /// Delegate types that give the callback signatures used with FormSetup. Several carry an
        /// IndexPara, an error flag or a node's full data, so one call holds everything its handler
        /// needs.
        /// </summary>
        public delegate void BeginOutput(string text);
        public delegate void EndBuildIndex();
        public delegate void EndIndexThread(IndexPara para);
        public delegate void EndInstall();
        public delegate void EndInstallException();
        public delegate void EndOutput();
        public delegate void EndSync();
        public delegate void EndTrace();
        public delegate string GetPublications();
        public delegate TreeNode GetSelectedTreeNode();
        public delegate void InstallException(Exception ex);
        public delegate bool SetArticles(bool enable_init);
        public delegate void SetNode(string name, String key, string text, bool check, bool error, long integerdata);
        public delegate void SetOutput(string text);
        public delegate void SetOutputError(string text, bool error);
        public delegate bool SetSelectedTreeNode(string name);
        public delegate void SqlErrorEdit(string file, string output);
        public delegate void StartBuildIndex();
        public delegate void StartIndexThread(IndexPara para);
        public delegate void StartInstall();
        public delegate void StartSyncRE ();
        public delegate void StartSyncRI ();
        public delegate void StartTrace ();

        public class CustItem
        {
            public string key;
            public string value;
            public bool used;

            public CustItem(string key, string value)
            {
                this.key = key;
                this.value = value;
                used = false;
            }
        }

        /// <summary>
        /// Ordered key/value list with unique keys. Every lookup is a linear scan using
        /// case-sensitive ordinal string equality.
        /// </summary>
        public class Customizations
        {
            public System.Collections.ObjectModel.Collection<CustItem> customazations = new System.Collections.ObjectModel.Collection<CustItem>();

            public void Add(string key, string value)
            {
                // A duplicate key is ignored and the first value is kept. For example,
                // Add("a","1") then Add("a","2") leaves Get("a") returning "1".
                if (!Contains(key))
                {
                    customazations.Add(new CustItem(key, value));
                }
            }

            public bool Contains(string key)
            {
                foreach (CustItem item in customazations)
                {
                    if (item.key == key)
                    {
                        return true;
                    }
                }
                return false;
            }

            public void Clear()
            {
                customazations.Clear();
            }

            public string Get(string key)
            {
                foreach (CustItem item in customazations)
                {
                    if(item.key == key)
                    {
                        // Marking the item as read is what keeps it out of GetUnused's report. A
                        // missing key returns null and marks nothing.
                        item.used = true;
                        return item.value;
                    }
                }
                return null;
            }

            /// <summary>
            /// Lists each entry that Get never fetched, one per line as key --&gt; value, joined
            /// with CRLF. For example, unread a=1 and b=2 give "a --&gt; 1" CRLF "b --&gt; 2". It
            /// returns null rather than an empty string when every entry was read or the list is
            /// empty.
            /// </summary>
            public string GetUnused()
            {
                String str = "";
                bool first = true;
                foreach (CustItem item in customazations)
                {
                    if (!item.used)
                    {
                        if (!first)
                        {
                            str += "\r\n";
                        }
                        first = false;
                        str += string.Format("{0} --> {1}", item.key, item.value);
                    }
                }
                if (str.Length > 0)
                {
                    return str;
                }
                return null;
            }
        }
    }
}
