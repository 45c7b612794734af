// Stand-in for the SSIS runtime (Microsoft.SqlServer.Dts.Runtime), as Integration Services doesn't run
// here. Application.LoadPackage and SaveToXml read and write .dtsx files (the package XML in the DTS
// namespace "www.microsoft.com/SqlServer/Dts") for real: the package's DTS:ObjectName, its
// DTS:ConnectionManagers (DTS:CreationName, DTS:ObjectName, DTS:ObjectData/DTS:ConnectionManager
// @DTS:ConnectionString), DTS:Variables (DTS:VariableValue) and DTS:Executables, nested too. A task's
// properties are the attributes of the first element in its DTS:ObjectData (e.g. SQLTask:SqlTaskData
// @SQLTask:SqlStatementSource, ExecuteProcessData @Executable/@Arguments); "[Component].[Property]" is a
// data flow component's property (pipeline/components/component/properties/property). Every call that
// needs an Integration Services service or a SQL Server (SaveToSqlServer, the MSDB package store) fails:
// there is no such host here.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using Microsoft.SqlServer.Dts.Pipeline.Wrapper;

namespace Microsoft.SqlServer.Dts.Runtime
{
    /// <summary>
    /// The real IDTSEvents declares event callbacks such as OnError and OnWarning; this stub
    /// declares none, and no method here calls the events argument it is given.
    /// </summary>
    public interface IDTSEvents
    {
    }

    public class DtsRuntimeException : Exception
    {
        public DtsRuntimeException(string message) : base(message) { }
    }

    public enum DTSPackageInfoFlags { Folder = 0, Package = 1 }

    public class PackageInfo
    {
        public string Name { get; set; }
        public string Folder { get; set; }
        public DTSPackageInfoFlags Flags { get; set; }
    }

    public class PackageInfos : List<PackageInfo>
    {
    }

    public class Application
    {
        internal const string Dts = "www.microsoft.com/SqlServer/Dts";

        /// <summary>
        /// The events argument is ignored: a load failure surfaces only as an exception, whereas
        /// the real Application also reports errors through the IDTSEvents callbacks.
        /// </summary>
        public Package LoadPackage(string fileName, IDTSEvents events)
        {
            var doc = new XmlDocument();
            doc.PreserveWhitespace = true;
            doc.Load(fileName);
            if (doc.DocumentElement.NamespaceURI != Dts)
                throw new DtsRuntimeException("The package failed to load: " + fileName + " is not an SSIS package.");
            return new Package(doc.DocumentElement);
        }

        public void SaveToXml(string fileName, Package package, IDTSEvents events)
        {
            package.Xml.OwnerDocument.Save(fileName);
        }

        /// <summary>
        /// This stub always throws here and in the next two methods, whereas the real Application
        /// connects to the named SQL Server or Integration Services service.
        /// </summary>
        public void SaveToSqlServer(Package package, IDTSEvents events, string serverName, string serverUserName, string serverPassword)
        {
            throw NoServer(serverName);
        }

        public PackageInfos GetDtsServerPackageInfos(string folder, string server)
        {
            throw NoServer(server);
        }

        public Package LoadFromDtsServer(string packagePath, string serverName, IDTSEvents events)
        {
            throw NoServer(serverName);
        }

        static Exception NoServer(string server)
        {
            return new DtsRuntimeException(string.Format("Failed to connect to the server \"{0}\": no Integration Services or SQL Server host can be reached from this machine.", server));
        }
    }

    /// <summary>A DTS element of the package file.</summary>
    public abstract class DtsObject
    {
        internal readonly XmlElement Xml;
        internal DtsObject(XmlElement xml) { Xml = xml; }

        internal string Attr(string name) { return Xml.GetAttribute(name, Application.Dts); }
        internal void SetAttr(string name, string value) { Set(Xml, name, value); }

        /// <summary>Sets a DTS:name attribute, adding it with the DTS prefix when missing.</summary>
        internal static void Set(XmlElement e, string name, string value)
        {
            XmlAttribute a = e.GetAttributeNode(name, Application.Dts);
            if (a == null)
                a = e.Attributes.Append(e.OwnerDocument.CreateAttribute("DTS", name, Application.Dts));
            a.Value = value;
        }

        internal static XmlNamespaceManager Ns(XmlNode node)
        {
            var ns = new XmlNamespaceManager(node.OwnerDocument.NameTable);
            ns.AddNamespace("DTS", Application.Dts);
            return ns;
        }

        internal IEnumerable<XmlElement> Children(string path)
        {
            foreach (XmlElement e in Xml.SelectNodes(path, Ns(Xml)))
                yield return e;
        }
    }

    public abstract class Executable : DtsObject
    {
        internal Executable(XmlElement xml) : base(xml) { }

        public string Name { get { return Attr("ObjectName"); } set { SetAttr("ObjectName", value); } }

        public string CreationName { get { return Attr("CreationName"); } }

        internal static Executable Create(XmlElement xml)
        {
            string kind = xml.GetAttribute("CreationName", Application.Dts);
            if (kind.Equals("STOCK:FOREACHLOOP", StringComparison.OrdinalIgnoreCase))
                return new ForEachLoop(xml);
            return new TaskHost(xml);
        }
    }

    public class Executables : IEnumerable
    {
        readonly DtsObject owner;
        internal Executables(DtsObject owner) { this.owner = owner; }

        public Executable this[object index]
        {
            get
            {
                int i = 0;
                foreach (XmlElement e in owner.Children("DTS:Executables/DTS:Executable"))
                    if (index is int ? i++ == (int)index : e.GetAttribute("ObjectName", Application.Dts) == (string)index)
                        return Executable.Create(e);
                throw new DtsRuntimeException(string.Format("The element \"{0}\" cannot be found in a collection.", index));
            }
        }

        public IEnumerator GetEnumerator()
        {
            var list = new List<Executable>();
            foreach (XmlElement e in owner.Children("DTS:Executables/DTS:Executable"))
                list.Add(Executable.Create(e));
            return list.GetEnumerator();
        }
    }

    public class Package : Executable
    {
        internal Package(XmlElement xml) : base(xml) { }

        public Executables Executables { get { return new Executables(this); } }

        public Connections Connections { get { return new Connections(this); } }

        public Variables Variables { get { return new Variables(this); } }
    }

    public class ForEachLoop : Executable
    {
        internal ForEachLoop(XmlElement xml) : base(xml) { }

        public Executables Executables { get { return new Executables(this); } }
    }

    public class TaskHost : Executable
    {
        internal TaskHost(XmlElement xml) : base(xml) { }

        /// <summary>The task's data: its first element in DTS:ObjectData.</summary>
        internal XmlElement Data
        {
            get
            {
                foreach (XmlElement e in Children("DTS:ObjectData/*"))
                    return e;
                throw new DtsRuntimeException("The task \"" + Name + "\" has no object data.");
            }
        }

        public DtsProperties Properties { get { return new DtsProperties(this); } }

        /// <summary>The data flow of a pipeline task; other tasks are not modelled.</summary>
        public object InnerObject
        {
            // This stub gives an object only for a data flow task and null for every other task,
            // whereas the real InnerObject returns the task object for any task, such as an
            // ExecuteSQLTask.
            get { return Data.LocalName == "pipeline" ? new MainPipe(Data) : null; }
        }
    }

    public class DtsProperties
    {
        readonly TaskHost host;
        internal DtsProperties(TaskHost host) { this.host = host; }

        public DtsProperty this[string name]
        {
            get
            {
                if (name.StartsWith("["))
                {
                    // "[Component].[Property]" is a property of a data flow component.
                    int dot = name.IndexOf("].[");
                    var component = new MainPipe(host.Data).ComponentMetaDataCollection[name.Substring(1, dot - 1)];
                    return new DtsProperty(((ComponentMetaData)component).Property(name.Substring(dot + 3, name.Length - dot - 4)));
                }
                XmlElement data = host.Data;
                foreach (XmlAttribute a in data.Attributes)
                    if (a.LocalName == name)
                        return new DtsProperty(a);
                // For a name it doesn't find, this stub adds an empty attribute to the task data
                // and returns it, whereas the real property collection has a fixed set of
                // properties and throws for an unknown name.
                XmlAttribute added = data.OwnerDocument.CreateAttribute(data.Prefix, name, data.NamespaceURI);
                data.Attributes.Append(added);
                return new DtsProperty(added);
            }
        }
    }

    public class DtsProperty
    {
        readonly XmlNode node;
        internal DtsProperty(XmlNode node) { this.node = node; }

        /// <summary>
        /// The object argument is ignored: the value always comes from the XML node this property
        /// was built on, and always as a string, whereas the real GetValue reads it from the object
        /// it is given, in the property's own type.
        /// </summary>
        public object GetValue(object o) { return node is XmlAttribute ? node.Value : node.InnerText; }

        public void SetValue(object o, object value)
        {
            if (node is XmlAttribute) node.Value = Convert.ToString(value);
            else node.InnerText = Convert.ToString(value);
        }
    }

    public class ConnectionManager : DtsObject
    {
        internal ConnectionManager(XmlElement xml) : base(xml) { }

        public string Name { get { return Attr("ObjectName"); } set { SetAttr("ObjectName", value); } }

        public string CreationName { get { return Attr("CreationName"); } }

        XmlElement Data
        {
            get
            {
                foreach (XmlElement e in Children("DTS:ObjectData/DTS:ConnectionManager"))
                    return e;
                XmlElement data = (XmlElement)Xml.SelectSingleNode("DTS:ObjectData", Ns(Xml))
                    ?? (XmlElement)Xml.AppendChild(Xml.OwnerDocument.CreateElement("DTS", "ObjectData", Application.Dts));
                return (XmlElement)data.AppendChild(Xml.OwnerDocument.CreateElement("DTS", "ConnectionManager", Application.Dts));
            }
        }

        public string ConnectionString
        {
            get { return Data.GetAttribute("ConnectionString", Application.Dts); }
            set { Set(Data, "ConnectionString", value); }
        }
    }

    public class ConnectionEnumerator : IEnumerator
    {
        readonly List<ConnectionManager> items;
        int index = -1;
        internal ConnectionEnumerator(List<ConnectionManager> items) { this.items = items; }
        public ConnectionManager Current { get { return items[index]; } }
        object IEnumerator.Current { get { return Current; } }
        public bool MoveNext() { return ++index < items.Count; }
        public void Reset() { index = -1; }
    }

    public class Connections : IEnumerable
    {
        readonly Package package;
        internal Connections(Package package) { this.package = package; }

        public ConnectionEnumerator GetEnumerator()
        {
            var list = new List<ConnectionManager>();
            foreach (XmlElement e in package.Children("DTS:ConnectionManagers/DTS:ConnectionManager"))
                list.Add(new ConnectionManager(e));
            return new ConnectionEnumerator(list);
        }

        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    public class Variable : DtsObject
    {
        internal Variable(XmlElement xml) : base(xml) { }

        XmlElement ValueElement
        {
            get
            {
                foreach (XmlElement e in Children("DTS:VariableValue"))
                    return e;
                return (XmlElement)Xml.AppendChild(Xml.OwnerDocument.CreateElement("DTS", "VariableValue", Application.Dts));
            }
        }

        public object Value
        {
            // The value is always the element's text as a string, whereas the real Variable.Value
            // gives a value of the variable's data type.
            get { return ValueElement.InnerText; }
            set { ValueElement.InnerText = Convert.ToString(value); }
        }
    }

    public class Variables
    {
        readonly Package package;
        internal Variables(Package package) { this.package = package; }

        /// <summary>A variable by its name, "Name" or "Namespace::Name".</summary>
        public Variable this[string name]
        {
            get
            {
                foreach (XmlElement e in package.Children("DTS:Variables/DTS:Variable"))
                {
                    string n = e.GetAttribute("ObjectName", Application.Dts);
                    if (n == name || e.GetAttribute("Namespace", Application.Dts) + "::" + n == name)
                        return new Variable(e);
                }
                throw new DtsRuntimeException(string.Format("The element \"{0}\" cannot be found in a collection.", name));
            }
        }
    }
}
