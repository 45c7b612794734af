// Stand-in for AMO's XMLA client (Microsoft.AnalysisServices.Xmla.XmlaClient). Connect reaches a server as
// the stand-in's Server does (its folder under AMO_SERVERS_FOLDER; none: ConnectionException). The XMLA
// engine itself is not rebuilt: a Cancel command is answered (this stand-in server runs no session's work
// to cancel); any other command comes back as an XMLA result holding an Error, which is how a server
// reports a command it refuses.
using System;
using System.Collections;
using System.Data;
using System.Security;
using System.Xml;

namespace Microsoft.AnalysisServices.Xmla
{
    public partial class XmlaClient
    {
        Server server;

        public string SessionID { get; private set; }

        public void Connect(string connectionString)
        {
            Server s = new Server();
            s.Connect(connectionString);
            server = s;
            SessionID = Guid.NewGuid().ToString().ToUpperInvariant();
        }

        public void Disconnect()
        {
            if (server != null)
                server.Disconnect();
            server = null;
            SessionID = null;
        }

        public ConnectionState GetConnectionState(bool pingServer)
        {
            return server == null ? ConnectionState.Closed : server.GetConnectionState(pingServer);
        }

        public string Send(string command, IDictionary properties)
        {
            return Run(command);
        }

        public bool Execute(string command, string properties, out string result, bool skipResults, bool sendNamespacesCompatibility)
        {
            result = Run(command);
            return !result.Contains("<Error ");
        }

        string Run(string command)
        {
            if (server == null)
                throw new ConnectionException("The XMLA client is not connected.");
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(command);
            string name = doc.DocumentElement.LocalName;
            if (name == "Cancel")
                return "<return xmlns=\"urn:schemas-microsoft-com:xml-analysis\"><root xmlns=\"urn:schemas-microsoft-com:xml-analysis:empty\" /></return>";
            return "<return xmlns=\"urn:schemas-microsoft-com:xml-analysis\"><root xmlns=\"urn:schemas-microsoft-com:xml-analysis:empty\">" +
                "<Exception xmlns=\"urn:schemas-microsoft-com:xml-analysis:exception\" /><Messages xmlns=\"urn:schemas-microsoft-com:xml-analysis:exception\">" +
                "<Error ErrorCode=\"3238002695\" Description=\"" + SecurityElement.Escape("The command '" + name + "' can't run: server '" + server.Name +
                "' is a stand-in without an Analysis Services engine.") + "\" Source=\"Microsoft SQL Server Analysis Services\" />" +
                "</Messages></root></return>";
        }
    }
}
