// Stand-in for ADOMD.NET (Microsoft.AnalysisServices.AdomdClient): the served package can't open a connection
// under Mono (its type initializer calls a Windows-only entry point). Open reaches the server as the AMO stand-in
// does ("Data Source": its folder under AMO_SERVERS_FOLDER) and finds the "Initial Catalog" among that server's
// databases by name or ID; no folder or no such database: AdomdConnectionException. The server is a stand-in
// without an Analysis Services engine, so no MDX runs on it: executing a command throws
// AdomdErrorResponseException, as a server that refuses the command.
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using Microsoft.AnalysisServices;

namespace Microsoft.AnalysisServices.AdomdClient
{
    public class AdomdConnection : IDisposable
    {
        Server server;
        string catalog;

        public AdomdConnection() : this("") { }

        public AdomdConnection(string connectionString)
        {
            ConnectionString = connectionString;
        }

        public string ConnectionString { get; set; }

        public void Open()
        {
            DbConnectionStringBuilder b = new DbConnectionStringBuilder();
            b.ConnectionString = ConnectionString;
            object value;
            string name = b.TryGetValue("Initial Catalog", out value) ? (string)value : "";
            Server s = new Server();
            try
            {
                s.Connect(ConnectionString);
            }
            catch (ConnectionException ex)
            {
                throw new AdomdConnectionException(ex.Message, ex);
            }
            if (name.Length > 0 && !s.Databases.ContainsName(name) && !s.Databases.Contains(name))
                throw new AdomdConnectionException("The database '" + name + "' does not exist on server '" + s.Name + "'.", null);
            server = s;
            catalog = name;
        }

        public void Close()
        {
            if (server != null)
                server.Disconnect();
            server = null;
        }

        public void Dispose()
        {
            Close();
        }

        /// <summary>What executing a command on this connection throws.</summary>
        internal Exception Refusal()
        {
            if (server == null)
                return new InvalidOperationException("The connection is not open.");
            return new AdomdErrorResponseException("The command can't run on database '" + catalog + "': server '" + server.Name +
                "' is a stand-in without an Analysis Services engine.");
        }
    }

    public class AdomdCommand
    {
        readonly AdomdParameterCollection parameters = new AdomdParameterCollection();

        public AdomdCommand(string commandText, AdomdConnection connection)
        {
            CommandText = commandText;
            Connection = connection;
        }

        public string CommandText { get; set; }
        public AdomdConnection Connection { get; set; }
        public AdomdParameterCollection Parameters { get { return parameters; } }

        public AdomdDataReader ExecuteReader()
        {
            throw Connection.Refusal();
        }
    }

    public class AdomdParameter
    {
        public AdomdParameter(string parameterName, object value)
        {
            ParameterName = parameterName;
            Value = value;
        }

        public string ParameterName { get; set; }
        public object Value { get; set; }
    }

    public class AdomdParameterCollection : List<AdomdParameter>
    {
    }

    /// <summary>The rows of a result: never made here, as no command runs on the stand-in server.</summary>
    public class AdomdDataReader : IDisposable
    {
        readonly DataTableReader rows;

        AdomdDataReader(DataTable result)
        {
            rows = result.CreateDataReader();
        }

        public int FieldCount { get { return rows.FieldCount; } }
        public bool Read() { return rows.Read(); }
        public object GetValue(int ordinal) { return rows.GetValue(ordinal); }
        public void Close() { rows.Close(); }
        public void Dispose() { Close(); }
    }

    public class AdomdDataAdapter
    {
        public AdomdDataAdapter(AdomdCommand selectCommand)
        {
            SelectCommand = selectCommand;
        }

        public AdomdCommand SelectCommand { get; set; }

        public void Fill(DataTable dataTable)
        {
            using (AdomdDataReader reader = SelectCommand.ExecuteReader())
            {
                while (reader.Read())
                {
                    object[] values = new object[reader.FieldCount];
                    for (int i = 0; i < values.Length; i++)
                        values[i] = reader.GetValue(i);
                    dataTable.LoadDataRow(values, true);
                }
            }
        }
    }

    public class AdomdException : Exception
    {
        public AdomdException(string message, Exception innerException) : base(message, innerException) { }
    }

    public class AdomdConnectionException : AdomdException
    {
        public AdomdConnectionException(string message, Exception innerException) : base(message, innerException) { }
    }

    public class AdomdErrorResponseException : AdomdException
    {
        public AdomdErrorResponseException(string message) : base(message, null) { }
    }
}
