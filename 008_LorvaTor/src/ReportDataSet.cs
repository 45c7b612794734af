using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Globalization;
using System.IO;
using System.Xml;
using Microsoft.AnalysisServices.AdomdClient;

namespace LorvaTor
{
    /// <summary>
    /// A data set of a report, or one saved as a file in the datasets folder (FormDataSet), that
    /// the export window runs against its data source: Analysis Services (OLEDB-MD) or SQL Server
    /// (SQL).
    /// </summary>
    public class ReportDataSet
    {
        public string Name = "";
        public string DataSourceName = "";
        public string DataProvider = "OLEDB-MD";
        /// <summary>
        /// Only for a data source that the report embeds; a shared one is reached through the
        /// servers of Settings.xml.
        /// </summary>
        public string ConnectString = "";
        /// <summary>
        /// The definition's query: a text, or an expression starting with "=".
        /// </summary>
        public string CommandText = "";
        /// <summary>
        /// The query that runs; set from ParseQueryParameters, edited in FormDataSet, or read from
        /// a data-set file.
        /// </summary>
        public string DataSetQuery;
        public SubscribeType Subscribe = SubscribeType.None;
        /// <summary>
        /// The definition's query parameters: name and value expression.
        /// </summary>
        public SortedList<string, string> QueryParameters = new SortedList<string, string>();
        /// <summary>
        /// The values the query parameters were given, passed to the query as its parameters.
        /// </summary>
        public SortedList<string, string> QueryParameterValues = new SortedList<string, string>();

        private ReportInstance reportinstance;

        public ReportDataSet(ReportInstance reportinstance)
        {
            this.reportinstance = reportinstance;
        }

        public ReportDataSet(ReportDataSet rds)
        {
            reportinstance = rds.reportinstance;
            Name = rds.Name;
            DataSourceName = rds.DataSourceName;
            DataProvider = rds.DataProvider;
            ConnectString = rds.ConnectString;
            CommandText = rds.CommandText;
            DataSetQuery = rds.DataSetQuery;
            Subscribe = rds.Subscribe;
            QueryParameters = new SortedList<string, string>(rds.QueryParameters);
            QueryParameterValues = new SortedList<string, string>(rds.QueryParameterValues);
        }

        /// <summary>
        /// Evaluates each query parameter with the report's parameter values, and returns the
        /// query text (evaluated where the definition gives it as an expression).
        /// </summary>
        public string ParseQueryParameters()
        {
            foreach (KeyValuePair<string, string> qp in QueryParameters)
            {
                QueryParameterValues[qp.Key] = Evaluate(qp.Value);
            }
            return Evaluate(CommandText);
        }

        private string Evaluate(string text)
        {
            if (!text.StartsWith("="))
                return text;
            Expression e = new Expression(ref reportinstance, text);
            e.Compile();
            return Convert.ToString(e.Execute(), CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Runs the query against the data source. With parse, the query parameters are evaluated
        /// first, and a data set whose query was never set runs its definition's query.
        /// </summary>
        public DataTable RetrieveData(bool parse)
        {
            string query = DataSetQuery;
            if (parse)
            {
                string parsed = ParseQueryParameters();
                if (string.IsNullOrEmpty(query))
                    query = parsed;
            }

            DataTable dt = new DataTable(Name);
            if (DataProvider == "SQL")
            {
                string connect = ConnectString;
                if (connect.Length == 0)
                {
                    SqlConnectionStringBuilder sqlCSB = new SqlConnectionStringBuilder();
                    sqlCSB.DataSource = DataSourceName == "RE" ? Program.settings.RESqlServer : Program.settings.RIOlapServer;
                    sqlCSB.InitialCatalog = DataSourceName == "RE" ? Program.settings.RESqlDatabase : Program.settings.RIOlapDatabase;
                    sqlCSB.IntegratedSecurity = true;
                    connect = sqlCSB.ConnectionString;
                }
                using (SqlConnection connection = new SqlConnection(connect))
                {
                    connection.Open();
                    SqlCommand cmd = new SqlCommand(query, connection);
                    cmd.CommandTimeout = 0;
                    foreach (KeyValuePair<string, string> qp in QueryParameterValues)
                    {
                        cmd.Parameters.AddWithValue("@" + qp.Key, qp.Value);
                    }
                    new SqlDataAdapter(cmd).Fill(dt);
                }
            }
            else
            {
                string connect = ConnectString;
                if (connect.Length == 0)
                {
                    connect = "Data Source=" + Program.settings.RIOlapServer + ";Initial Catalog=\"" + Program.settings.RIOlapDatabase + "\"";
                }
                using (AdomdConnection connection = new AdomdConnection(connect))
                {
                    connection.Open();
                    AdomdCommand cmd = new AdomdCommand(query, connection);
                    foreach (KeyValuePair<string, string> qp in QueryParameterValues)
                    {
                        cmd.Parameters.Add(new AdomdParameter(qp.Key, qp.Value));
                    }
                    new AdomdDataAdapter(cmd).Fill(dt);
                }
            }
            return dt;
        }

        /// <summary>
        /// Reads a data-set file of the datasets folder, by its file name. False when there is no
        /// such file.
        /// </summary>
        public bool LoadDataSet(string file)
        {
            string path = Path.Combine("datasets", Path.GetFileName(file));
            if (!File.Exists(path))
                return false;

            XmlDocument doc = new XmlDocument();
            doc.Load(path);
            XmlElement root = doc.DocumentElement;
            Name = root.GetAttribute("Name");
            DataSourceName = root["DataSourceName"].InnerText;
            DataProvider = root["DataProvider"].InnerText;
            ConnectString = root["ConnectString"].InnerText;
            CommandText = root["CommandText"].InnerText;
            DataSetQuery = CommandText;
            QueryParameters.Clear();
            QueryParameterValues.Clear();
            foreach (XmlElement qp in root["QueryParameters"].ChildNodes)
            {
                QueryParameterValues[qp.GetAttribute("Name")] = qp.InnerText;
            }
            return true;
        }

        /// <summary>
        /// Writes the data set, with its current query and query parameter values, as a file of
        /// the datasets folder, which LoadDataSet and the command line's /EXPORT read back.
        /// </summary>
        public void SaveDataSet(string file)
        {
            Directory.CreateDirectory("datasets");

            XmlDocument doc = new XmlDocument();
            XmlElement root = doc.CreateElement("DataSet");
            root.SetAttribute("Name", Name);
            doc.AppendChild(root);
            AddElement(root, "DataSourceName", DataSourceName);
            AddElement(root, "DataProvider", DataProvider);
            AddElement(root, "ConnectString", ConnectString);
            AddElement(root, "CommandText", DataSetQuery ?? CommandText);
            XmlElement parameters = doc.CreateElement("QueryParameters");
            root.AppendChild(parameters);
            foreach (KeyValuePair<string, string> qp in QueryParameterValues)
            {
                XmlElement p = doc.CreateElement("QueryParameter");
                p.SetAttribute("Name", qp.Key);
                p.InnerText = qp.Value;
                parameters.AppendChild(p);
            }
            doc.Save(Path.Combine("datasets", Path.GetFileName(file)));
        }

        // An empty value is written as an empty element, which reads back as "" (an empty text
        // node would be written indented and read back as white space).
        private static void AddElement(XmlElement parent, string name, string value)
        {
            XmlElement element = parent.OwnerDocument.CreateElement(name);
            if (value.Length > 0)
                element.InnerText = value;
            parent.AppendChild(element);
        }
    }
}
