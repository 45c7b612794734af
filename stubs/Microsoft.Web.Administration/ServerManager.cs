// Stand-in for IIS's configuration API (Microsoft.Web.Administration), as IIS doesn't run here.
// ServerManager works for real on one XML file laid out as IIS's applicationHost.config
// (configuration/system.applicationHost/applicationPools and sites; system.webServer sections, and
// <location path="..."> for a site's application). The environment variable IIS_APPLICATIONHOST_CONFIG
// names the file; without it, or when the file is missing, IIS counts as not installed and reading the
// configuration fails. Every ServerManager of a process works on the same document of that file, so a
// change committed by one is seen by the others.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace Microsoft.Web.Administration
{
    public enum ProcessModelIdentityType { LocalSystem = 0, LocalService = 1, NetworkService = 2, SpecificUser = 3, ApplicationPoolIdentity = 4 }

    public enum ManagedPipelineMode { Integrated = 0, Classic = 1 }

    public sealed class ServerManager : IDisposable
    {
        /// <summary>
        /// All managers for one path share one XmlDocument, so a change made through one manager is
        /// visible to the others before CommitChanges. The real ServerManager gives each instance
        /// its own copy until it commits.
        /// </summary>
        static readonly Dictionary<string, XmlDocument> documents = new Dictionary<string, XmlDocument>();
        static readonly Dictionary<string, DateTime> loaded = new Dictionary<string, DateTime>();
        readonly string path;
        XmlDocument document;

        /// <summary>
        /// This stub takes the file from the IIS_APPLICATIONHOST_CONFIG environment variable,
        /// whereas the real ServerManager reads the applicationHost.config file under the
        /// inetsrv\config folder of the Windows system directory.
        /// </summary>
        public ServerManager() : this(Environment.GetEnvironmentVariable("IIS_APPLICATIONHOST_CONFIG")) { }

        public ServerManager(string applicationHostConfigurationPath) { path = applicationHostConfigurationPath; }

        XmlDocument Document
        {
            get
            {
                if (document != null)
                    return document;
                if (string.IsNullOrEmpty(path) || !File.Exists(path))
                    throw new FileNotFoundException("Cannot read configuration file: IIS is not installed (applicationHost.config not found).", path);
                lock (documents)
                {
                    // The file is read again when someone else has written it since.
                    if (!documents.TryGetValue(path, out document) || loaded[path] != File.GetLastWriteTimeUtc(path))
                    {
                        document = new XmlDocument();
                        document.Load(path);
                        documents[path] = document;
                        loaded[path] = File.GetLastWriteTimeUtc(path);
                    }
                }
                return document;
            }
        }

        internal XmlElement Element(string sectionPath, string location)
        {
            XmlElement e = Document.DocumentElement;
            if (!string.IsNullOrEmpty(location))
            {
                XmlElement l = null;
                foreach (XmlElement c in e.SelectNodes("location"))
                    if (c.GetAttribute("path") == location) l = c;
                if (l == null)
                {
                    l = (XmlElement)e.AppendChild(document.CreateElement("location"));
                    l.SetAttribute("path", location);
                }
                e = l;
            }
            // A missing location or section element is created even on a read, so a misspelt
            // section path gives an empty section here, whereas real IIS throws for a section that
            // its schema doesn't declare.
            foreach (string name in sectionPath.Split('/'))
                e = (XmlElement)e.SelectSingleNode(name) ?? (XmlElement)e.AppendChild(document.CreateElement(name));
            return e;
        }

        public SiteCollection Sites { get { return new SiteCollection(Element("system.applicationHost/sites", null)); } }

        public ApplicationPoolCollection ApplicationPools { get { return new ApplicationPoolCollection(Element("system.applicationHost/applicationPools", null)); } }

        public Configuration GetApplicationHostConfiguration() { return new Configuration(this); }

        public void CommitChanges()
        {
            XmlDocument d = Document;
            lock (documents)
            {
                d.Save(path);
                loaded[path] = File.GetLastWriteTimeUtc(path);
            }
        }

        public void Dispose() { }
    }

    public class Configuration
    {
        readonly ServerManager manager;
        internal Configuration(ServerManager manager) { this.manager = manager; }

        public ConfigurationSection GetSection(string sectionPath) { return GetSection(sectionPath, null); }

        /// <summary>The section at sectionPath ("system.webServer/handlers"), for one location ("Site/app") when given.</summary>
        public ConfigurationSection GetSection(string sectionPath, string locationPath)
        {
            return new ConfigurationSection(manager.Element(sectionPath, locationPath));
        }
    }

    /// <summary>One element of the configuration; its attributes are read and written by name.</summary>
    public class ConfigurationElement
    {
        internal readonly XmlElement Xml;
        internal ConfigurationElement(XmlElement xml) { Xml = xml; }

        public object this[string attributeName]
        {
            // An attribute that isn't set gives null here, and any value comes back as a string,
            // whereas the real indexer returns the schema default and a typed value such as a bool
            // or long.
            get { return Xml.HasAttribute(attributeName) ? Xml.GetAttribute(attributeName) : null; }
            set { SetAttributeValue(attributeName, value); }
        }

        public void SetAttributeValue(string attributeName, object value)
        {
            Xml.SetAttribute(attributeName, value is bool ? ((bool)value ? "true" : "false") : Convert.ToString(value));
        }

        internal string Get(string name, string defaultValue) { return Xml.HasAttribute(name) ? Xml.GetAttribute(name) : defaultValue; }

        internal XmlElement Child(string name)
        {
            return (XmlElement)Xml.SelectSingleNode(name) ?? (XmlElement)Xml.AppendChild(Xml.OwnerDocument.CreateElement(name));
        }

        public override bool Equals(object obj) { var e = obj as ConfigurationElement; return e != null && e.Xml == Xml; }
        public override int GetHashCode() { return Xml.GetHashCode(); }
    }

    public class ConfigurationSection : ConfigurationElement
    {
        internal ConfigurationSection(XmlElement xml) : base(xml) { }
        public ConfigurationElementCollection GetCollection() { return new ConfigurationElementCollection(Xml); }
    }

    /// <summary>The child elements of a configuration element ("add" entries and the like).</summary>
    public class ConfigurationElementCollection : ConfigurationElement, IEnumerable
    {
        internal ConfigurationElementCollection(XmlElement xml) : base(xml) { }

        public int Count { get { return Xml.SelectNodes("*").Count; } }

        public ConfigurationElement CreateElement(string elementTagName) { return new ConfigurationElement(Xml.OwnerDocument.CreateElement(elementTagName)); }

        public ConfigurationElement Add(ConfigurationElement element) { Xml.AppendChild(element.Xml); return element; }

        public ConfigurationElement AddAt(int index, ConfigurationElement element)
        {
            XmlNodeList items = Xml.SelectNodes("*");
            if (index < items.Count) Xml.InsertBefore(element.Xml, items[index]);
            else Xml.AppendChild(element.Xml);
            return element;
        }

        public void Remove(ConfigurationElement element) { Xml.RemoveChild(element.Xml); }

        public IEnumerator GetEnumerator()
        {
            var list = new List<ConfigurationElement>();
            foreach (XmlElement e in Xml.SelectNodes("*")) list.Add(new ConfigurationElement(e));
            return list.GetEnumerator();
        }
    }

    public sealed class Site : ConfigurationElement
    {
        internal Site(XmlElement xml) : base(xml) { }
        public string Name { get { return Get("name", ""); } set { this["name"] = value; } }
        public long Id { get { return long.Parse(Get("id", "0")); } set { this["id"] = value; } }
        public ApplicationCollection Applications { get { return new ApplicationCollection(Xml); } }
    }

    public sealed class SiteCollection : IEnumerable
    {
        readonly XmlElement xml;
        internal SiteCollection(XmlElement xml) { this.xml = xml; }

        List<Site> Items()
        {
            var list = new List<Site>();
            foreach (XmlElement e in xml.SelectNodes("site")) list.Add(new Site(e));
            return list;
        }

        public int Count { get { return Items().Count; } }
        public Site this[int index] { get { return Items()[index]; } }
        public Site this[string name] { get { return Items().Find(s => s.Name == name); } }
        public Site CreateElement() { return new Site(xml.OwnerDocument.CreateElement("site")); }
        public Site Add(Site site) { xml.AppendChild(site.Xml); return site; }
        public IEnumerator GetEnumerator() { return Items().GetEnumerator(); }
    }

    public sealed class Application : ConfigurationElement
    {
        internal Application(XmlElement xml) : base(xml) { }
        public string Path { get { return Get("path", ""); } }
        public string ApplicationPoolName { get { return Get("applicationPool", ""); } set { this["applicationPool"] = value; } }
    }

    public sealed class ApplicationCollection : IEnumerable
    {
        readonly XmlElement site;
        internal ApplicationCollection(XmlElement site) { this.site = site; }

        List<Application> Items()
        {
            var list = new List<Application>();
            foreach (XmlElement e in site.SelectNodes("application")) list.Add(new Application(e));
            return list;
        }

        public Application this[string path] { get { return Items().Find(a => a.Path == path); } }

        /// <summary>Adds an application at path whose root virtual directory is physicalPath.</summary>
        public Application Add(string path, string physicalPath)
        {
            if (this[path] != null)
                throw new InvalidOperationException("Cannot add duplicate collection entry of type 'application' with unique key attribute 'path' set to '" + path + "'");
            var app = new Application((XmlElement)site.AppendChild(site.OwnerDocument.CreateElement("application")));
            app["path"] = path;
            XmlElement dir = app.Child("virtualDirectory");
            dir.SetAttribute("path", "/");
            dir.SetAttribute("physicalPath", physicalPath);
            return app;
        }

        public void Remove(Application application) { site.RemoveChild(application.Xml); }
        public IEnumerator GetEnumerator() { return Items().GetEnumerator(); }
    }

    public sealed class ApplicationPool : ConfigurationElement
    {
        internal ApplicationPool(XmlElement xml) : base(xml) { }
        public string Name { get { return Get("name", ""); } }
        public string ManagedRuntimeVersion { get { return Get("managedRuntimeVersion", ""); } set { this["managedRuntimeVersion"] = value; } }
        public bool AutoStart { get { return bool.Parse(Get("autoStart", "true")); } set { this["autoStart"] = value; } }
        public bool Enable32BitAppOnWin64 { get { return bool.Parse(Get("enable32BitAppOnWin64", "false")); } set { this["enable32BitAppOnWin64"] = value; } }
        public ManagedPipelineMode ManagedPipelineMode
        {
            get { return (ManagedPipelineMode)Enum.Parse(typeof(ManagedPipelineMode), Get("managedPipelineMode", "Integrated")); }
            set { this["managedPipelineMode"] = value; }
        }
        public long QueueLength { get { return long.Parse(Get("queueLength", "1000")); } set { this["queueLength"] = value; } }
        public ApplicationPoolProcessModel ProcessModel { get { return new ApplicationPoolProcessModel(Child("processModel")); } }
        public ApplicationPoolRecycling Recycling { get { return new ApplicationPoolRecycling(Child("recycling")); } }
    }

    public sealed class ApplicationPoolProcessModel : ConfigurationElement
    {
        internal ApplicationPoolProcessModel(XmlElement xml) : base(xml) { }
        public ProcessModelIdentityType IdentityType
        {
            get { return (ProcessModelIdentityType)Enum.Parse(typeof(ProcessModelIdentityType), Get("identityType", "ApplicationPoolIdentity")); }
            set { this["identityType"] = value; }
        }
        public string UserName { get { return Get("userName", ""); } set { this["userName"] = value; } }
        /// <summary>
        /// The password is written into the file as plain text here, whereas IIS stores this
        /// attribute encrypted.
        /// </summary>
        public string Password { get { return Get("password", ""); } set { this["password"] = value; } }
        public TimeSpan IdleTimeout { get { return TimeSpan.Parse(Get("idleTimeout", "00:20:00")); } set { this["idleTimeout"] = value; } }
    }

    public sealed class ApplicationPoolRecycling : ConfigurationElement
    {
        internal ApplicationPoolRecycling(XmlElement xml) : base(xml) { }
        public ApplicationPoolPeriodicRestart PeriodicRestart { get { return new ApplicationPoolPeriodicRestart(Child("periodicRestart")); } }
    }

    public sealed class ApplicationPoolPeriodicRestart : ConfigurationElement
    {
        internal ApplicationPoolPeriodicRestart(XmlElement xml) : base(xml) { }
        public long PrivateMemory { get { return long.Parse(Get("privateMemory", "0")); } set { this["privateMemory"] = value; } }
        public TimeSpan Time { get { return TimeSpan.Parse(Get("time", "1.05:00:00")); } set { this["time"] = value; } }
    }

    public sealed class ApplicationPoolCollection : IEnumerable
    {
        readonly XmlElement xml;
        internal ApplicationPoolCollection(XmlElement xml) { this.xml = xml; }

        List<ApplicationPool> Items()
        {
            var list = new List<ApplicationPool>();
            foreach (XmlElement e in xml.SelectNodes("add")) list.Add(new ApplicationPool(e));
            return list;
        }

        public ApplicationPool this[string name] { get { return Items().Find(p => p.Name == name); } }

        public ApplicationPool Add(string name)
        {
            if (this[name] != null)
                throw new InvalidOperationException("Cannot add duplicate collection entry of type 'add' with unique key attribute 'name' set to '" + name + "'");
            var pool = new ApplicationPool((XmlElement)xml.AppendChild(xml.OwnerDocument.CreateElement("add")));
            pool["name"] = name;
            return pool;
        }

        public void Remove(ApplicationPool pool) { xml.RemoveChild(pool.Xml); }
        public IEnumerator GetEnumerator() { return Items().GetEnumerator(); }
    }
}
