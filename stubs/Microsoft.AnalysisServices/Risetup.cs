// Stand-in for Analysis Management Objects (AMO): the members risetup adds to the stand-in of Server.cs and
// Core.cs. Server roles (Server.Roles, Role, RoleMember) are kept in the server's folder, one file per role,
// "<role ID>.role" in the XmlSerializer form of Role; the Administrators role always exists. Traces
// (Server.Traces, Trace, TraceEvent) are kept in memory for the connection: this stand-in server runs no
// processing of its own, so a started trace reports no events until it is stopped. Scripter writes the
// XMLA Create script of the objects given, with their definition in the stand-in's XML form.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.IO;
using System.Xml;

namespace Microsoft.AnalysisServices
{
    /// <summary>An object that a script can create: here the database.</summary>
    public interface MajorObject
    {
    }

    public partial class Database : MajorObject
    {
    }

    public partial class Server
    {
        RoleCollection roles;
        string rolesFolder;
        TraceCollection traces;

        public ConnectionState GetConnectionState(bool pingServer)
        {
            return Connected && Directory.Exists(Folder) ? ConnectionState.Open : ConnectionState.Closed;
        }

        /// <summary>The server roles, read from the server's folder at first use.</summary>
        public RoleCollection Roles
        {
            get
            {
                if (!Connected)
                    throw new ConnectionException("The server is not connected.");
                if (roles == null || rolesFolder != Folder)
                {
                    roles = new RoleCollection(this);
                    rolesFolder = Folder;
                    foreach (string file in Directory.GetFiles(Folder, "*.role"))
                        using (StreamReader r = new StreamReader(file))
                            roles.Add((Role)XmlStore.For(typeof(Role)).Deserialize(r));
                    if (!roles.Contains("Administrators"))
                        roles.Add(new Role { Name = "Administrators", ID = "Administrators" });
                }
                return roles;
            }
        }

        public TraceCollection Traces
        {
            get
            {
                if (traces == null)
                    traces = new TraceCollection(this);
                return traces;
            }
        }
    }

    public partial class RoleCollection : ModelComponentCollection<Role>
    {
        internal RoleCollection(ModelComponent owner) : base(owner) { }
    }

    public partial class Role : NamedComponent
    {
        readonly RoleMemberCollection members = new RoleMemberCollection();

        public RoleMemberCollection Members { get { return members; } }

        /// <summary>Writes the role with its members to its server's folder.</summary>
        public void Update(UpdateOptions options)
        {
            Server server = Parent as Server;
            if (server == null || !server.Connected)
                throw new OperationException("The role '" + Name + "' is not on a connected server.");
            using (StreamWriter w = new StreamWriter(Path.Combine(server.Folder, ID + ".role")))
                XmlStore.For(typeof(Role)).Serialize(w, this);
        }
    }

    public partial class RoleMember
    {
        public RoleMember() { }
        public RoleMember(string name) { Name = name; }
        public string Name { get; set; }
    }

    public partial class RoleMemberCollection : Collection<RoleMember>
    {
    }

    public enum TraceEventClass
    {
        ProgressReportBegin = 5,
        ProgressReportEnd = 6,
        ProgressReportCurrent = 7,
        ProgressReportError = 8,
        Error = 17
    }

    public enum TraceColumn
    {
        EventSubclass = 1,
        TextData = 42,
        IntegerData = 10,
        ObjectName = 28,
        ObjectPath = 29
    }

    public interface ITrace
    {
        string Name { get; }
    }

    public partial class TraceEventArgs : EventArgs
    {
        public TraceEventClass EventClass { get; set; }
        public int EventSubclass { get; set; }
        public string ObjectName { get; set; }
        public string ObjectPath { get; set; }
        public string TextData { get; set; }
        public long IntegerData { get; set; }
    }

    public partial class TraceStoppedEventArgs : EventArgs
    {
        public Exception Exception { get; set; }
    }

    public delegate void TraceEventHandler(object sender, TraceEventArgs e);

    public delegate void TraceStoppedEventHandler(ITrace sender, TraceStoppedEventArgs e);

    public partial class TraceColumnCollection : Collection<TraceColumn>
    {
    }

    public partial class TraceEvent
    {
        readonly TraceColumnCollection columns = new TraceColumnCollection();
        public TraceEvent(TraceEventClass eventId) { EventID = eventId; }
        public TraceEventClass EventID { get; private set; }
        public TraceColumnCollection Columns { get { return columns; } }
    }

    public partial class TraceEventCollection : Collection<TraceEvent>
    {
        public TraceEvent Add(TraceEventClass eventClass)
        {
            TraceEvent e = new TraceEvent(eventClass);
            Add(e);
            return e;
        }
    }

    public partial class Trace : NamedComponent, ITrace
    {
        readonly TraceEventCollection events = new TraceEventCollection();

        TraceEventHandler onEvent;

        /// <summary>The server's events while the trace runs: this stand-in server runs no work that raises any.</summary>
        public event TraceEventHandler OnEvent { add { onEvent += value; } remove { onEvent -= value; } }
        public event TraceStoppedEventHandler Stopped;

        public bool AutoRestart { get; set; }
        public bool IsStarted { get; private set; }
        public TraceEventCollection Events { get { return events; } }

        public new Server Parent { get { return (Server)base.Parent; } }

        Server ConnectedServer()
        {
            if (Parent == null || !Parent.Connected)
                throw new OperationException("The trace '" + Name + "' is not on a connected server.");
            return Parent;
        }

        public void Update() { ConnectedServer(); }

        public void Start() { ConnectedServer(); IsStarted = true; }

        public void Stop()
        {
            if (!IsStarted)
                return;
            IsStarted = false;
            if (Stopped != null)
                Stopped(this, new TraceStoppedEventArgs());
        }

        /// <summary>Stops the trace and removes it from the server.</summary>
        public void Drop()
        {
            Stop();
            ConnectedServer().Traces.Remove(this);
        }
    }

    public partial class TraceCollection : ModelComponentCollection<Trace>
    {
        internal TraceCollection(ModelComponent owner) : base(owner) { }

        public Trace Add(string name, string id)
        {
            if (Contains(id))
                throw new OperationException("The trace '" + id + "' already exists.");
            return Add(new Trace { Name = name, ID = id });
        }
    }

    public partial class Scripter
    {
        public const string EngineNamespace = "http://schemas.microsoft.com/analysisservices/2003/engine";

        /// <summary>Writes one XMLA Create command per object, with the object's definition.</summary>
        public void ScriptCreate(MajorObject[] objects, XmlWriter writer, bool createDependents)
        {
            foreach (MajorObject o in objects)
            {
                writer.WriteStartElement("Create", EngineNamespace);
                writer.WriteStartElement("ObjectDefinition", EngineNamespace);
                XmlStore.For(o.GetType()).Serialize(writer, o);
                writer.WriteEndElement();
                writer.WriteEndElement();
            }
        }
    }
}
