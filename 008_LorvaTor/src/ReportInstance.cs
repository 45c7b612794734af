using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;

namespace LorvaTor
{
    /// <summary>
    /// One opened report: its definition (doc), its parameters, the Visual Basic code of its Code
    /// element and its data sets. Expression evaluates the report's expressions against it and
    /// keeps the compiled expressions in cacheCompilerResults, keyed on the expression text.
    /// </summary>
    public class ReportInstance
    {
        public Dictionary<string, CompileInfo> cacheCompilerResults = new Dictionary<string, CompileInfo>();
        /// <summary>
        /// ReportParameter items. Contains/IndexOf take a parameter name, since a ReportParameter
        /// equals its name.
        /// </summary>
        public ArrayList ReportParameters = new ArrayList();
        public string ReportCode = "";
        public RIReport CurrentRIReport;
        public XmlDocument doc;
        public Dictionary<string, ReportDataSet> ReportDataSets = new Dictionary<string, ReportDataSet>();

        /// <summary>
        /// Reads the parameters, code and data sets of a report definition, e.g. the one that
        /// SSRS.Load returns for rireport.
        /// </summary>
        public ReportInstance(RIReport rireport, XmlDocument doc)
        {
            this.CurrentRIReport = rireport;
            this.doc = doc;

            // The definition's default namespace is addressed as "d", as in FormExport.
            XmlNamespaceManager nsmgr = new XmlNamespaceManager(doc.NameTable);
            nsmgr.AddNamespace("d", doc.DocumentElement.NamespaceURI);

            XmlNode code = doc.SelectSingleNode("/d:Report/d:Code", nsmgr);
            if (code != null)
            {
                ReportCode = code.InnerText;
            }

            foreach (XmlNode node in doc.SelectNodes("/d:Report/d:ReportParameters/d:ReportParameter", nsmgr))
            {
                ReportParameter rp = new ReportParameter(this);
                rp.Name = node.Attributes["Name"].Value;
                rp.DataType = Text(node, "d:DataType", nsmgr);
                foreach (XmlNode value in node.SelectNodes("d:DefaultValue/d:Values/d:Value", nsmgr))
                {
                    rp.DefaultValues.Add(value.InnerText);
                }
                foreach (XmlNode pv in node.SelectNodes("d:ValidValues/d:ParameterValues/d:ParameterValue", nsmgr))
                {
                    ParameterValue v = new ParameterValue();
                    v.Name = rp.Name;
                    v.Value = Text(pv, "d:Value", nsmgr);
                    v.Label = Text(pv, "d:Label", nsmgr);
                    rp.ValidValues.Add(v);
                }
                ReportParameters.Add(rp);
            }

            foreach (XmlNode node in doc.SelectNodes("/d:Report/d:DataSets/d:DataSet", nsmgr))
            {
                ReportDataSet rds = new ReportDataSet(this);
                rds.Name = node.Attributes["Name"].Value;
                rds.DataSourceName = Text(node, "d:Query/d:DataSourceName", nsmgr);
                rds.CommandText = Text(node, "d:Query/d:CommandText", nsmgr);
                foreach (XmlNode qp in node.SelectNodes("d:Query/d:QueryParameters/d:QueryParameter", nsmgr))
                {
                    rds.QueryParameters[qp.Attributes["Name"].Value] = Text(qp, "d:Value", nsmgr);
                }

                // An embedded data source names its provider and connection; a shared one is
                // bound at deploy time (SSRS.DeployReport): "RE" to the reporting database, the
                // others to the cube, as SQL where the reference names the SQL variant.
                foreach (XmlNode ds in doc.SelectNodes("/d:Report/d:DataSources/d:DataSource", nsmgr))
                {
                    if (ds.Attributes["Name"].Value != rds.DataSourceName)
                        continue;
                    XmlNode cp = ds.SelectSingleNode("d:ConnectionProperties", nsmgr);
                    if (cp != null)
                    {
                        rds.DataProvider = Text(cp, "d:DataProvider", nsmgr);
                        rds.ConnectString = Text(cp, "d:ConnectString", nsmgr);
                    }
                    else if (rds.DataSourceName == "RE" || Text(ds, "d:DataSourceReference", nsmgr).Contains("SQL"))
                    {
                        rds.DataProvider = "SQL";
                    }
                }
                ReportDataSets[rds.Name] = rds;
            }
        }

        private static string Text(XmlNode node, string xpath, XmlNamespaceManager nsmgr)
        {
            XmlNode n = node.SelectSingleNode(xpath, nsmgr);
            return n == null ? "" : n.InnerText;
        }
    }
}
