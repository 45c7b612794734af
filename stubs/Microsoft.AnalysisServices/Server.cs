// Stand-in for Analysis Management Objects (AMO): Server and Database. The server itself is a plain stand-in:
// the folder named by the environment variable AMO_SERVERS_FOLDER holds one folder per server, named after the
// server with '\', '/' and ':' replaced by '_' (server "localhost\lorrolio" is the folder "localhost_lorrolio"),
// and that folder holds one file per database, "<database ID>.xml", in the XmlSerializer form of Database.
// Connect reads every database of the server, Database.Update writes one back. A server without a folder throws
// ConnectionException, as a server that can't be reached.
using System;
using System.Data.Common;
using System.IO;

namespace Microsoft.AnalysisServices
{
    public partial class Server : NamedComponent
    {
        public const string FolderVariable = "AMO_SERVERS_FOLDER";

        readonly DatabaseCollection databases;

        public Server()
        {
            databases = new DatabaseCollection(this);
        }

        public DatabaseCollection Databases { get { return databases; } }

        public bool Connected { get; private set; }

        public string ConnectionString { get; private set; }

        /// <summary>The folder that holds this server's databases.</summary>
        internal string Folder { get; private set; }

        /// <summary>Takes a server name or a connection string with "Data Source=name".</summary>
        public void Connect(string connectionString)
        {
            string name = connectionString;
            if (connectionString.Contains("="))
            {
                DbConnectionStringBuilder b = new DbConnectionStringBuilder();
                b.ConnectionString = connectionString;
                object source;
                name = b.TryGetValue("Data Source", out source) ? (string)source : "";
            }
            string root = Environment.GetEnvironmentVariable(FolderVariable);
            string folder = string.IsNullOrEmpty(root) || name.Length == 0 ? null
                : Path.Combine(root, name.Replace('\\', '_').Replace('/', '_').Replace(':', '_'));
            if (folder == null || !Directory.Exists(folder))
                throw new ConnectionException("A connection cannot be made to server '" + name + "'" +
                    (string.IsNullOrEmpty(root) ? " (" + FolderVariable + " is not set)." : "."));

            databases.Clear();
            string[] files = Directory.GetFiles(folder, "*.xml");
            Array.Sort(files, StringComparer.Ordinal);
            foreach (string file in files)
            {
                using (FileStream f = File.OpenRead(file))
                {
                    databases.Add((Database)XmlStore.For(typeof(Database)).Deserialize(f));
                }
            }
            Name = name;
            ID = name;
            ConnectionString = connectionString;
            Folder = folder;
            Connected = true;
        }

        public void Disconnect()
        {
            databases.Clear();
            Connected = false;
        }
    }

    public partial class DatabaseCollection : ModelComponentCollection<Database>
    {
        internal DatabaseCollection(Server owner) : base(owner) { }
    }

    public partial class Database : NamedComponent
    {
        readonly DataSourceCollection dataSources;
        readonly DataSourceViewCollection dataSourceViews;
        readonly DimensionCollection dimensions;
        readonly CubeCollection cubes;

        public Database()
        {
            dataSources = new DataSourceCollection(this);
            dataSourceViews = new DataSourceViewCollection(this);
            dimensions = new DimensionCollection(this);
            cubes = new CubeCollection(this);
        }

        public DataSourceCollection DataSources { get { return dataSources; } }
        public DataSourceViewCollection DataSourceViews { get { return dataSourceViews; } }
        public DimensionCollection Dimensions { get { return dimensions; } }
        public CubeCollection Cubes { get { return cubes; } }

        public new Server Parent { get { return (Server)base.Parent; } }

        /// <summary>Writes the whole database, with everything below it, to its server's folder.</summary>
        public void Update(UpdateOptions options)
        {
            if (Parent == null || !Parent.Connected)
                throw new OperationException("The database '" + Name + "' is not on a connected server.");
            File.WriteAllBytes(Path.Combine(Parent.Folder, ID + ".xml"), XmlStore.Write(this));
        }
    }
}
