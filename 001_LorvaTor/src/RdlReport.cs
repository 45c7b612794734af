/*
 * Loads a report definition XML file into an XmlDocument subclass and edits it in place through
 * one shared XPathNavigator, plus a namespace manager for XPath queries that maps the document's
 * default namespace to the prefix d. Most public methods are cursor moves: each repositions
 * Navigator relative to where the previous call left it, and the edit methods then act on the node
 * reached, so callers must chain moves and edits in order. Report parameter edits are staged in
 * private fields by the Set methods and written out by AddReportParameter or
 * ModifyReportParameter. The internal methods rewrite datasets, queries, parameters, code and body
 * text to fit the levels in Program.MerchStruct and the values in Program.settings, with ARTGRP
 * naming the level text they search for.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.XPath;
using System.Xml.Schema;
using System.Windows.Forms;

namespace LorvaTor
{
    /// <summary>
    /// Derives from XmlDocument, so the loaded report is this object itself: every navigator edit
    /// changes the document directly, and the result can be saved through the inherited XmlDocument
    /// members.
    /// </summary>
    public class RdlReport: XmlDocument
    {
        private const string SchemaPath2008 = "http://schemas.microsoft.com/sqlserver/reporting/2008/01/reportdefinition";
        private const string SchemaPath2010 = "http://schemas.microsoft.com/sqlserver/reporting/2010/01/reportdefinition";
        private const string SchemaNs = "http://www.w3.org/2001/XMLSchema";
        private const string SchemaXSD = "/ReportDefinition.xsd";

        /// <summary>
        /// Shared cursor for every Move and edit method, created by openDoc. Its position after one
        /// call is the starting point of the next, so the order of calls decides which node an edit
        /// hits.
        /// </summary>
        public XPathNavigator Navigator;
        /// <summary>
        /// Namespace manager for the XPath-based methods. openDoc(string) registers every namespace
        /// in scope on the root element and puts the default namespace under the prefix d, which is
        /// why those queries spell elements as d:Name.
        /// </summary>
        public XmlNamespaceManager manager;
        public XmlNamespaceManager manager2008;
        public XmlNamespaceManager manager2010;

        /// <summary>
        /// Folder part of the loaded path, ending with its separator; both this and NameReport are
        /// cleared to empty when loading fails.
        /// </summary>
        public string PathReport="";
        public string NameReport="";
        /// <summary>
        /// MoveToRoot() stops climbing at the first node whose name, wrapped in angle brackets, is
        /// in this list; Report itself is included, so the climb cannot pass the report element.
        /// </summary>
        private string[] NodeContainers = {"<Report>", "<DataSources>", "<DataSets>", "<Body>", "<ReportParameters>", "<Code>", "<Page>" };

        /// <summary>
        /// Pending settings for one report parameter, filled by the Set methods and
        /// fillReportParameterVars and turned into XML by fillReportParameterStr; an empty string
        /// means the setting is absent. They are not keyed by parameter name, so every Set call
        /// between two flushes applies to the same parameter.
        /// </summary>
        private string DataType="";
        private string Prompt="";
        private string MultiValue="";
        private string DataSetReferenceDefault="";
        private string ValueDefault="";
        private string DataSetReference="";
        /// <summary>
        /// Holds raw ParameterValue markup, either read from an existing parameter's
        /// ParameterValues or built up by SetReportParameterValidValues, and is written into the
        /// output as it stands.
        /// </summary>
        private string ValidValues="";

        /// <summary>
        /// Level names that SetDataSetFields treats as the template's own levels: fields and query
        /// rows built from an ARTGRP template with any of these names are removed before the
        /// Program.MerchStruct levels are inserted.
        /// </summary>
        public string[] ARTSTRUCTNATIVE = new string[] { "Categorie", "Totaal", "Sector", "Hoofdgroep", "Subgroep", "Artikelgroep" };
        /// <summary>
        /// Candidates for ARTGRP, ordered so that ScanLaagsteArtikelgroep can try them from the
        /// last entry back to the first; Totaal is not a candidate.
        /// </summary>
        public string[] LAAGSTE_ARTSTRUCT = new string[] { "Categorie", "Sector", "Hoofdgroep", "Subgroep", "Artikelgroep" };
        /// <summary>
        /// Level text that SetDataSetFields and ModifyBody search for and replace; it starts as
        /// Artikelgroep, and ScanLaagsteArtikelgroep may change it.
        /// </summary>
        public string ARTGRP = "Artikelgroep";


        /// <summary>
        /// Holds two templates in which the ARTGRP text was replaced by {0}. field holds a
        /// field-name template; fmt holds a text template, either a whole field's XML or one query
        /// line. Both are later filled through String.Format with each level name.
        /// </summary>
        private class ArtGrpTemplate
        {
            public string fmt;
            public string field;
            
            public ArtGrpTemplate(string field, string fmt)
            {
                this.field = field;
                this.fmt = fmt;
            }
        }

        /// <summary>
        /// Selects the fragment that GenerateString returns: the first four values give
        /// ReportParameter elements, and the last three give the DataSet elements those parameters
        /// refer to.
        /// </summary>
        internal enum GenerateType
        {
            FILTERDYN = 0,
            PERIODDYN = 1,
            DATUMVA = 2,
            DATUMTM = 3,
            PERIODDYNDATASET = 4,
            DATUMVADATASET = 5,
            DATUMTMDATASET = 6,
        }

        /// <summary>
        /// Creates an empty document. Navigator stays null until a document is opened, and manager
        /// stays null until openDoc(string) runs.
        /// </summary>
        public RdlReport()
        {
            PathReport = "";
            NameReport = "";
        }
        /// <summary>
        /// Loads the file at once. On failure the constructor does not throw; like openDoc(string),
        /// it only leaves PathReport and NameReport empty.
        /// </summary>
        public RdlReport(string path)
        {
            openDoc(path);
        }

        /// <summary>
        /// Splits a path at its last slash or backslash, whichever comes later. For example
        /// dir\sub/a.rdl splits at the slash, giving PathReport dir\sub/ and NameReport a.rdl. A
        /// path with no separator leaves both fields as they were.
        /// </summary>
        public void setDocUri(string path)
        {
            int i1 = path.LastIndexOf("/");
            int i2 = path.LastIndexOf("\\");
            int ind = (i1 > i2) ? i1 : i2;
            if (ind >= 0)
            {
                PathReport = path.Substring(0, ind + 1);
                NameReport = path.Substring(ind + 1);
            }
        }
        /// <summary>
        /// Loads the file, sets Navigator and builds manager. Any exception is written to the
        /// console and only clears PathReport and NameReport, so when Load itself throws, Navigator
        /// and manager keep their earlier values.
        /// </summary>
        public void openDoc(string path)
        {
            try
            {
                setDocUri(path);
                // With no resolver, Load does not fetch external resources such as DTDs or
                // external entities referenced by the file.
                XmlResolver = null;
                Load(path);
                Navigator = this.CreateNavigator();
                // Moves from the document root to the first element, the report's root element, so
                // the namespace lookup below sees that element's declarations.
                Navigator.MoveToFollowing(XPathNodeType.Element);
                var namespaces = Navigator.GetNamespacesInScope(XmlNamespaceScope.All);
                manager = new XmlNamespaceManager(Navigator.NameTable);
                foreach (var key in namespaces)
                {
                    // XPath 1.0 cannot name an element in the default namespace without a prefix.
                    // The default namespace, which has an empty key, is therefore registered as d,
                    // while other prefixes such as rd keep their own names.
                    string prefix = (key.Key.Length == 0) ? "d" : key.Key;
                    manager.AddNamespace(prefix, key.Value);
                }
            }
            catch (XmlSchemaValidationException e)
            {
                PathReport = "";
                NameReport = "";
                Console.WriteLine("{0}", e.Message);
            }
            catch (Exception e)
            {
                PathReport = "";
                NameReport = "";
                Console.WriteLine("{0}", e.Message);
            }
        }
        /// <summary>
        /// Reloads from the stored folder and file name, replacing the document's content and
        /// creating a new Navigator at the document root. manager is not rebuilt, so the XPath
        /// methods keep using the one from openDoc(string). Failures are shown in a message box and
        /// clear both path fields.
        /// </summary>
        public void openDoc()
        {
            try
            {
                XmlResolver = null;
                Load(PathReport + "\\" + NameReport);
                Navigator = this.CreateNavigator();
            }
            catch (XmlSchemaValidationException e)
            {
                PathReport = "";
                NameReport = "";
                MessageBox.Show("Navigator: " + e.Message);
            }
            catch (Exception e)
            {
                PathReport = "";
                NameReport = "";
                MessageBox.Show("Schema: " + e.Message);
            }
        }
        
        /// <summary>
        /// Climbs from the current node until it stands on one of the NodeContainers sections. For
        /// example, from a Field it passes Fields and DataSet and stops on DataSets. Returns false
        /// when it reaches the top without a match, leaving Navigator at the document root.
        /// </summary>
        public Boolean MoveToRoot()
        {
            while (!NodeContainers.Contains("<" + Navigator.Name + ">"))
                if (!Navigator.MoveToParent())
                    return false;
            return true;
        }

        /// <summary>
        /// Climbs to the nearest ancestor-or-self whose qualified name, prefix included, equals
        /// NodeName; returns false once the document root is reached.
        /// </summary>
        public Boolean MoveToRoot(string NodeName)
        {
            while (!Navigator.Name.Equals(NodeName))
                if (!Navigator.MoveToParent())
                    return false;
            return true;
        }

        /// <summary>
        /// Works from the document root or from any node under Report: from the root, the first
        /// step down lands on the Report element, and from deeper nodes the loop climbs back up to
        /// Report.
        /// </summary>
        public void MoveToDataSources()
        {
            string Namespace = "";
            Navigator.MoveToFirstChild();
            while (Navigator.Name != "Report") { Navigator.MoveToParent(); }
            // The child is looked up in Report's own namespace, because MoveToChild needs an exact
            // namespace match and the sections live in the document's default namespace.
            Namespace = Navigator.NamespaceURI;
            Navigator.MoveToChild("DataSources", Namespace);
        }
        
        /// <summary>
        /// Rewrites the ConnectString of the DataSource whose Name attribute equals NodeName,
        /// naming DataSource as the server and Catalog as the database, then leaves Navigator on
        /// that DataSource. For example, srv1 and Sales give Data Source=srv1;Initial
        /// Catalog="Sales".
        /// </summary>
        public void DataSource(string NodeName, string DataSource, string Catalog)
        {
            string Namespace = "";
            string Value = "";
            Navigator.MoveToFirstChild();
            // If the navigator stood on Report, its first child may already be DataSources, and
            // the climb is skipped.
            if (Navigator.Name != "DataSources")
                MoveToDataSources();
            Navigator.MoveToFirstChild();
            Value = Navigator.GetAttribute("Name", "");
            Namespace = Navigator.NamespaceURI;
            // NodeName must name an existing DataSource, because the loop only stops on a matching
            // Name attribute.
            while (!Value.Equals(NodeName))
            {
                Navigator.MoveToNext("DataSource", Namespace);
                Value = Navigator.GetAttribute("Name", "");
            }
            if (Navigator.MoveToChild("ConnectionProperties", Namespace))
            {
                if (Navigator.MoveToChild("ConnectString", Namespace))
                {
                    Value = "";
                    Value += "<ConnectString>Data Source=";
                    Value += DataSource;
                    Value += ";Initial Catalog=\"";
                    Value += Catalog;
                    Value += "\"</ConnectString>";
                    // ReplaceSelf parses the string with the namespaces in scope at the navigator,
                    // so the unprefixed ConnectString lands in the same default namespace as its
                    // neighbours.
                    Navigator.ReplaceSelf(Value);
                }
            }
            // Climbs back so the caller is left on the DataSource whether or not the connection
            // elements existed.
            while (Navigator.Name != "DataSource")
                Navigator.MoveToParent();
        }

        /// <summary>
        /// Uses the same search as the three-argument overload, but writes ConnectString verbatim
        /// as the whole connection text.
        /// </summary>
        public void DataSource(string NodeName, string ConnectString)
        {
            string Namespace = "";
            string Value = "";
            Navigator.MoveToFirstChild();
            if (Navigator.Name != "DataSources")
                MoveToDataSources();
            Navigator.MoveToFirstChild();
            Value = Navigator.GetAttribute("Name", "");
            Namespace = Navigator.NamespaceURI;
            while (!Value.Equals(NodeName))
            {
                Navigator.MoveToNext("DataSource", Namespace);
                Value = Navigator.GetAttribute("Name", "");
            }
            if (Navigator.MoveToChild("ConnectionProperties", Namespace))
            {
                if (Navigator.MoveToChild("ConnectString", Namespace))
                {
                    Value = "<ConnectString>" + ConnectString + "</ConnectString>";
                    Navigator.ReplaceSelf(Value);
                }
            }
            while (Navigator.Name != "DataSource")
                Navigator.MoveToParent();
        }
        
        /// <summary>
        /// Returns whether Report has a DataSets child; on false the navigator stays on Report.
        /// </summary>
        public Boolean MoveToDataSets()
        {
            string Namespace = "";
            Navigator.MoveToFirstChild();
            while (Navigator.Name != "Report") { Navigator.MoveToParent(); }
            Namespace = Navigator.NamespaceURI;
            return Navigator.MoveToChild("DataSets", Namespace);
        }

        /// <summary>
        /// Finds the DataSet whose Name attribute equals NodeName, starting from the document root
        /// or from any node under Report. Returns false if there is no DataSets section or no
        /// match; after a failed scan the navigator rests on the last DataSet.
        /// </summary>
        public Boolean MoveToDataSet(string NodeName)
        {
            string Namespace = "";
            string str = "";
            
            // A starting node without children ends the search at once with false, and the
            // navigator does not move.
            if (Navigator.MoveToFirstChild())
            {
                if (Navigator.Name != "DataSets")
                    MoveToDataSets();
                if (Navigator.Name == "DataSets" && Navigator.MoveToFirstChild())
                {
                    Namespace = Navigator.NamespaceURI;
                    do {
                        str = Navigator.GetAttribute("Name", "");
                        if (str.Equals(NodeName))
                            return true;
                    } while (Navigator.MoveToNext("DataSet", Namespace));
                }
            }
            return false;
        }

        
        /// <summary>
        /// Navigator.MoveToRoot here is the XPathNavigator method that jumps to the document root,
        /// not this class's MoveToRoot, so the dataset search always starts from the top. If the
        /// DataSet or its Fields element is missing, the navigator stays wherever the failed step
        /// left it.
        /// </summary>
        public void MoveToDataSetFields(string DataSetName)
        {
            string Namespace = "";
            Navigator.MoveToRoot();
            MoveToDataSet(DataSetName);
            Namespace = Navigator.NamespaceURI;
            Navigator.MoveToChild("Fields", Namespace);
        }
        
        /// <summary>
        /// Positions on the Field named FieldName inside the named DataSet's Fields and returns
        /// true. It starts from the current position rather than the root, and it returns false
        /// when Fields is empty or lacks the field, leaving the navigator on the last Field.
        /// </summary>
        public Boolean MoveToDataSetField(string DataSetName, string FieldName)
        {
            string Namespace=""; string str = "";
            MoveToDataSet(DataSetName);
            Namespace = Navigator.NamespaceURI;
            Navigator.MoveToChild("Fields", Namespace);
            str = Navigator.GetAttribute("Name", "");
            if (Navigator.MoveToFirstChild())
            {
                Namespace = Navigator.NamespaceURI;
                do
                {
                    str = Navigator.GetAttribute("Name", "");
                    if (str.Equals(FieldName))
                        return true;
                } while (Navigator.MoveToNext("Field", Namespace));
            }
            return false;
        }

        /// <summary>
        /// Rewrites every Field of one DataSet as text: rd:TypeName becomes rd:UserDefined, and the
        /// type names System.Int32 and System.String become true. So
        /// &lt;rd:TypeName&gt;System.String&lt;/rd:TypeName&gt; turns into
        /// &lt;rd:UserDefined&gt;true&lt;/rd:UserDefined&gt;, while any other type name keeps its
        /// text inside the renamed element.
        /// </summary>
        public void RemoveDesignModeDataSetFields(string DataSetName)
        {
            string Namespace = "";
            string str = "";
            MoveToDataSetFields(DataSetName);
            Navigator.MoveToFirstChild();
            Namespace = Navigator.NamespaceURI;
            do
            {
                // The replacement runs on the serialized markup, so these strings change wherever
                // they appear in the field, including attribute values and DataField text.
                str = Navigator.OuterXml;
                str = str.Replace("rd:TypeName", "rd:UserDefined");
                str = str.Replace("System.Int32", "true");
                str = str.Replace("System.String", "true");
                Navigator.OuterXml = str;
            } while (Navigator.MoveToNext("Field", Namespace));
        }
        
        /// <summary>
        /// Sets the DataField text of an existing field and changes nothing when the field is not
        /// found. The value is stored as text, so markup characters in ValueStr are escaped, not
        /// parsed.
        /// </summary>
        public void ModifyDataSetField(string DataSetName, string FieldName, string ValueStr)
        {
            string Namespace = "";
            if (!MoveToDataSetField(DataSetName, FieldName))
                return;
            Namespace = Navigator.NamespaceURI;
            Navigator.MoveToChild("DataField", Namespace);
            Navigator.SetValue(ValueStr);
        }

        /// <summary>
        /// Adds a new Field, marked rd:UserDefined, at the end of the DataSet's Fields. The
        /// document must declare the rd prefix for the fragment to parse, and FieldName and
        /// ValueStr are pasted into markup unescaped, so they must already be valid XML text.
        /// </summary>
        public void AppendDataSetField(string DataSetName, string FieldName, string ValueStr)
        {
            string str = "";
            MoveToDataSetFields(DataSetName);
            str += "<Field Name=\"" + FieldName + "\">\r\n";
            str += "  <DataField>" + ValueStr + "</DataField>\r\n";
            str += "  <rd:UserDefined>true</rd:UserDefined>\r\n";
            str += "</Field>\r\n";
            Navigator.AppendChild(str);
        }
        /// <summary>
        /// Inserts a new field as the previous sibling of the current node, but only when the
        /// navigator stands on a Field; anywhere else the call does nothing.
        /// </summary>
        public void InsertBeforeCurrentDataSetField(string FieldName, string ValueStr)
        {
            string str = "";
            if (Navigator.Name == "Field")
            {
                str += "<Field Name=\"" + FieldName + "\">\r\n";
                str += "<DataField>" + ValueStr + "</DataField>\r\n";
                str += "<rd:UserDefined>true</rd:UserDefined>\r\n";
                str += "</Field>\r\n";
                Navigator.InsertBefore(str);
            }
        }

        /// <summary>
        /// Mirror of InsertBeforeCurrentDataSetField that places the new field after the current
        /// Field.
        /// </summary>
        public void InsertAfterCurrentDataSetField(string FieldName, string ValueStr)
        {
            string str = "";
            if (Navigator.Name == "Field")
            {
                str += "<Field Name=\"" + FieldName + "\">\r\n";
                str += "<DataField>" + ValueStr + "</DataField>\r\n";
                str += "<rd:UserDefined>true</rd:UserDefined>\r\n";
                str += "</Field>\r\n";
                Navigator.InsertAfter(str);
            }
        }

        /// <summary>
        /// Like InsertBeforeCurrentDataSetField, but writes a calculated field whose Value holds an
        /// expression instead of a DataField.
        /// </summary>
        public void InsertBeforeCurrentDataSetFieldValue(string FieldName, string ValueStr)
        {
            string str = "";
            if (Navigator.Name == "Field")
            {
                str += "<Field Name=\"" + FieldName + "\">\r\n";
                str += "<Value>" + ValueStr + "</Value>\r\n";
                str += "<rd:UserDefined>true</rd:UserDefined>\r\n";
                str += "</Field>\r\n";
                Navigator.InsertBefore(str);
            }
        }
        /// <summary>
        /// Removes the named field if it is found. DeleteSelf leaves the navigator on the parent
        /// Fields element, and the next step moves it to the sibling before Fields, or to the first
        /// sibling of Fields when nothing precedes it.
        /// </summary>
        public void DeleteDataSetField(string DataSetName, string FieldName)
        {
            if (MoveToDataSetField(DataSetName, FieldName))
            {
                Navigator.DeleteSelf();
                if (!Navigator.MoveToPrevious())
                    Navigator.MoveToFirst();
            }
        }

        /// <summary>
        /// Positions on the Query child of the named DataSet, using the DataSet's namespace so the
        /// lookup matches the document's default namespace.
        /// </summary>
        public void MoveToDataSetQuery(string DataSetName)
        {
            string Namespace = "";
            MoveToDataSet(DataSetName);
            Namespace = Navigator.NamespaceURI;
            Navigator.MoveToChild("Query", Namespace);
        }

        public void RemoveDesignModeDataSetQuery(string DataSetName)
        {
            string Namespace = "";
            MoveToDataSetQuery(DataSetName);
            // LookupNamespace resolves the rd prefix as the document declares it, so all three
            // children are matched in that namespace, not the default one.
            Namespace = Navigator.LookupNamespace("rd");
            if (Navigator.MoveToChild("AutoGenerated", Namespace))
                Navigator.DeleteSelf();
            // Returns to the Query element before each lookup, whatever the previous step did, so
            // every MoveToChild searches Query's own children.
            MoveToRoot("Query");
            if (Navigator.MoveToChild("Hidden", Namespace))
                Navigator.DeleteSelf();
            MoveToRoot("Query");
            if (Navigator.MoveToChild("DesignerState", Namespace))
                Navigator.DeleteSelf();
        }

        /// <summary>
        /// Sets the DataSourceName text of the named DataSet's query.
        /// </summary>
        public void ModifyDataSetQueryDataSourceName(string DataSetName, string DataSourceName)
        {
            string Namespace = "";
            MoveToDataSetQuery(DataSetName);
            Namespace = Navigator.NamespaceURI;
            Navigator.MoveToChild("DataSourceName", Namespace);
            Navigator.SetValue(DataSourceName);
        }
        
        /// <summary>
        /// Replaces every occurrence of OldStr with NewStr in the serialized CommandText element.
        /// Because the text is serialized, characters such as &lt; and &amp; appear escaped, so
        /// OldStr must use the escaped form to match them, and a match inside the element's tags
        /// changes the tags too.
        /// </summary>
        public void ModifyDataSetQueryCommandText(string DataSetName, string OldStr, string NewStr)
        {
            string Namespace = "";
            string str = "";
            MoveToDataSetQuery(DataSetName);
            Namespace = Navigator.NamespaceURI;
            Navigator.MoveToChild("CommandText", Namespace);
            str = Navigator.OuterXml;
            str = str.Replace(OldStr, NewStr);
            Navigator.OuterXml = str;
        }
        
        /// <summary>
        /// Positions on the QueryParameters element of the named DataSet's query.
        /// </summary>
        public void MoveToDataSetQueryQueryParameters(string DataSetName)
        {
            string Namespace = "";
            MoveToDataSetQuery(DataSetName);
            Namespace = Navigator.NamespaceURI;
            Navigator.MoveToChild("QueryParameters", Namespace);
        }
        
        /// <summary>
        /// Scans the QueryParameters children for a Name attribute equal to QueryParameterName,
        /// checking siblings of any element name. Returns false with the navigator on the last
        /// child when nothing matches.
        /// </summary>
        public Boolean MoveToDataSetQueryQueryParameter(string DataSetName, string QueryParameterName)
        {
            MoveToDataSetQueryQueryParameters(DataSetName);
            Navigator.MoveToFirstChild();
            do { if (QueryParameterName.Equals(Navigator.GetAttribute("Name", ""))) return true; }
            while (Navigator.MoveToNext());
            return false;
        }

        /// <summary>
        /// Appends a QueryParameter whose Value is ParameterValue prefixed with an equals sign, so
        /// Parameters!X.Value becomes the expression =Parameters!X.Value.
        /// </summary>
        public void AddDataSetQueryQueryParameter(string DataSetName, string QueryParameterName, string ParameterValue)
        {
            string str = "";
            MoveToDataSetQueryQueryParameters(DataSetName);
            str += "<QueryParameter Name=\"" + QueryParameterName + "\">\r\n";
            str += "  <Value>=" + ParameterValue + "</Value>\r\n";
            str += "  <rd:UserDefined>true</rd:UserDefined>\r\n";
            str += "</QueryParameter>\r\n";
            Navigator.AppendChild(str);
        }
        /// <summary>
        /// Overwrites an existing parameter's Value text exactly as given. Unlike
        /// AddDataSetQueryQueryParameter it adds no equals sign, so an expression must already
        /// start with one.
        /// </summary>
        public void ModifyDataSetQueryQueryParameter(string DataSetName, string QueryParameterName, string ParameterValue)
        {
            string Namespace = "";
            if (!MoveToDataSetQueryQueryParameter(DataSetName, QueryParameterName))
                return;
            Namespace = Navigator.NamespaceURI;
            Navigator.MoveToChild("Value", Namespace);
            Navigator.SetValue(ParameterValue);
        }
        /// <summary>
        /// Deletes the named query parameter if present; the navigator then stands on
        /// QueryParameters.
        /// </summary>
        public void DeleteDataSetQueryQueryParameter(string DataSetName, string QueryParameterName)
        {
            if (MoveToDataSetQueryQueryParameter(DataSetName, QueryParameterName))
                Navigator.DeleteSelf();
        }
        
        /// <summary>
        /// Loads the current settings of an existing parameter into the pending fields, but only
        /// those still empty. Values set earlier through the Set methods win. Each setting is looked
        /// up among the parameter's children, in whatever order they stand.
        /// </summary>
        private void fillReportParameterVars(string NodeName)
        { string Namespace;
            // When the parameter does not exist nothing is loaded, and the pending fields hold
            // only what the Set methods supply.
            if (MoveToReportParameter(NodeName))
            {
                Namespace = Navigator.NamespaceURI;
                // Each read returns to the ReportParameter afterwards, so the next MoveToChild
                // searches the parameter's own children.
                if ((DataType.Length == 0) && (Navigator.MoveToChild("DataType", Namespace)))
                { DataType = Navigator.Value; Navigator.MoveToParent(); }
                if ((Prompt.Length == 0) && (Navigator.MoveToChild("Prompt", Namespace)))
                { Prompt = Navigator.Value; Navigator.MoveToParent(); }
                if ((MultiValue.Length == 0) && (Navigator.MoveToChild("MultiValue", Namespace)))
                { MultiValue = Navigator.Value; Navigator.MoveToParent(); }
                // A default comes either from a dataset or from a literal value list; only the
                // DataSetName or the first Value is kept.
                if (Navigator.MoveToChild("DefaultValue", Namespace))
                {
                    if (Navigator.MoveToChild("DataSetReference", Namespace))
                    {
                        if (Navigator.MoveToChild("DataSetName", Namespace))
                        {
                            if (DataSetReferenceDefault.Length == 0)
                                DataSetReferenceDefault = Navigator.Value;
                            Navigator.MoveToParent();
                        }
                        Navigator.MoveToParent();
                    }
                    else if (Navigator.MoveToChild("Values", Namespace))
                    {
                        if (Navigator.MoveToChild("Value", Namespace))
                        {
                            if (ValueDefault.Length == 0)
                                ValueDefault = Navigator.Value;
                            Navigator.MoveToParent();
                        }
                        Navigator.MoveToParent();
                    }
                    Navigator.MoveToParent();
                }
                // For valid values, either the dataset name or the whole inner markup of
                // ParameterValues is captured; the latter is kept as raw XML so it can be written
                // back unchanged.
                if (Navigator.MoveToChild("ValidValues", Namespace))
                {
                    if (Navigator.MoveToChild("DataSetReference", Namespace))
                    {
                        if (Navigator.MoveToChild("DataSetName", Namespace))
                        {
                            if (DataSetReference.Length == 0)
                                DataSetReference = Navigator.Value;
                            Navigator.MoveToParent();
                        }
                        Navigator.MoveToParent();
                    }
                    else if (Navigator.MoveToChild("ParameterValues", Namespace))
                    {
                        if (ValidValues.Length == 0)
                            ValidValues = Navigator.InnerXml;
                        Navigator.MoveToParent();
                    }
                }
            }
        }

        /// <summary>
        /// Appends a full ReportParameter element built from the pending fields to str and returns
        /// the result. Children come in a fixed order: DataType, DefaultValue, Prompt, ValidValues,
        /// MultiValue. DataType and Prompt are always written, even when empty; the other three
        /// only when their fields are set.
        /// </summary>
        private string fillReportParameterStr(string NodeName, string str)
        {
            str += "<ReportParameter Name=\"" + NodeName + "\">\r\n";
            str += "  <DataType>" + DataType + "</DataType>\r\n";
            // A dataset default wins over a literal default when both are set, and the referenced
            // dataset is read through a field named ParameterValue.
            if (DataSetReferenceDefault.Length > 0)
            {
                str += "  <DefaultValue>\r\n";
                str += "    <DataSetReference>\r\n";
                str += "      <DataSetName>" + DataSetReferenceDefault  + "</DataSetName>\r\n";
                str += "      <ValueField>ParameterValue</ValueField>\r\n";
                str += "    </DataSetReference>\r\n";
                str += "  </DefaultValue>\r\n";
            }
            else if (ValueDefault.Length > 0)
            {
                str += "  <DefaultValue>\r\n";
                str += "    <Values>\r\n";
                str += "      <Value>" + ValueDefault + "</Value>\r\n";
                str += "    </Values>\r\n";
                str += "  </DefaultValue>\r\n";
            }
            str += "  <Prompt>" + Prompt + "</Prompt>\r\n";
            // Valid values follow the same precedence: a dataset reference, read through its
            // ParameterValue and ParameterCaptionIndented fields, beats the literal list. These
            // are the field names that the DynPeriod dataset from GenerateString defines.
            if (DataSetReference.Length > 0)
            {
                str += "  <ValidValues>\r\n";
                str += "    <DataSetReference>\r\n";
                str += "      <DataSetName>" + DataSetReference + "</DataSetName>\r\n";
                str += "      <ValueField>ParameterValue</ValueField>\r\n";
                str += "      <LabelField>ParameterCaptionIndented</LabelField>\r\n";
                str += "    </DataSetReference>\r\n";
                str += "  </ValidValues>\r\n";
            }
            else if (ValidValues.Length > 0)
            {
                str += "  <ValidValues>\r\n";
                str += "    <ParameterValues>\r\n";
                str += "      " + ValidValues; 
                str += "    </ParameterValues>\r\n";
                str += "  </ValidValues>\r\n";
            }
            if (MultiValue.Length > 0)
            {
                str += "  <MultiValue>" + MultiValue + "</MultiValue>\r\n";
            }
            str += "</ReportParameter>";
            return str;
        }

        /// <summary>
        /// Positions on Report's ReportParameters child, starting from the root or any node under
        /// Report; if there is none, the navigator stays on Report.
        /// </summary>
        public void MoveToReportParameters()
        {
            string Namespace = "";
            Navigator.MoveToFirstChild();
            while (Navigator.Name != "Report") { Navigator.MoveToParent(); }
            Namespace = Navigator.NamespaceURI;
            Navigator.MoveToChild("ReportParameters", Namespace);
        }

        /// <summary>
        /// Finds the ReportParameter whose Name equals NodeName, checking siblings of any element
        /// name. If the navigator stood on Report, its first child may already be ReportParameters
        /// and the climb is skipped. Returns false with the navigator on the last child when there
        /// is no match.
        /// </summary>
        public Boolean MoveToReportParameter(string NodeName)
        {
            string str;
            Navigator.MoveToFirstChild();
            if (Navigator.Name != "ReportParameters")
                MoveToReportParameters();
            Navigator.MoveToFirstChild();
            do
            {
                str = Navigator.GetAttribute("Name", "");
                if (str.Equals(NodeName))
                    return true;
            } while (Navigator.MoveToNext());
            return false;
        }

        /// <summary>
        /// Loads the parameter's current settings into any still-empty pending fields, then
        /// overrides the data type. Nothing is written to the document until AddReportParameter or
        /// ModifyReportParameter runs.
        /// </summary>
        public void SetReportParameterDataType(string NodeName, string DataType)
        {
            fillReportParameterVars(NodeName); 
            this.DataType = DataType;
        }

        /// <summary>
        /// Existing settings are loaded first, as in SetReportParameterDataType, and then the
        /// prompt is overridden.
        /// </summary>
        public void SetReportParameterPrompt(string NodeName, string Prompt)
        {
            fillReportParameterVars(NodeName);
            this.Prompt = Prompt;
        }

        /// <summary>
        /// Sets MultiValue to true after loading existing settings, so fillReportParameterStr
        /// writes &lt;MultiValue&gt;true&lt;/MultiValue&gt;.
        /// </summary>
        public void SetReportParameterMultiValue(string NodeName)
        {
            fillReportParameterVars(NodeName); 
            this.MultiValue = "true";
        }
        
        /// <summary>
        /// Sets the dataset that supplies the default. Since fillReportParameterStr gives dataset
        /// defaults precedence, a literal default loaded from the document is then not written.
        /// </summary>
        public void SetReportParameterDataSetReferenceDefault(string NodeName, string DataSetReferenceDefault)
        {
            fillReportParameterVars(NodeName); 
            this.DataSetReferenceDefault = DataSetReferenceDefault;
        }

        /// <summary>
        /// Sets a literal default value. It is written only if no dataset default is pending,
        /// including one loaded from the existing parameter.
        /// </summary>
        public void SetReportParameterValueDefault(string NodeName, string ValueDefault)
        {
            fillReportParameterVars(NodeName); 
            this.ValueDefault = ValueDefault;
        }

        /// <summary>
        /// Sets the dataset that supplies the valid values; in the output it takes precedence over
        /// any literal list.
        /// </summary>
        public void SetReportParameterDataSetReference(string NodeName, string DataSetReference)
        {
            fillReportParameterVars(NodeName);
            this.DataSetReference = DataSetReference;
        }

        /// <summary>
        /// Adds one Value and Label pair to the literal valid-values list when Label does not
        /// already occur in the pending markup. For example, Label Week and Value ="Week" add a
        /// ParameterValue holding those two children.
        /// </summary>
        public void SetReportParameterValidValues(string NodeName, string Label, string Value)
        {
            fillReportParameterVars(NodeName);
            if (this.ValidValues.Contains(Label))
                    ValidValues.Replace(Label, Label).Replace(Value, Value);
            else
                this.ValidValues += "<ParameterValue>\r\n  <Value>" + Value + "</Value>\r\n  <Label>" + Label + "</Label>\r\n</ParameterValue>\r\n";
        }

        /// <summary>
        /// Appends a new ReportParameter built from the pending fields at the end of
        /// ReportParameters, then clears every pending field so the next parameter starts empty. No
        /// check is made for an existing parameter with the same name.
        /// </summary>
        public void AddReportParameter(string NodeName)
        {
            string str = "";
            MoveToReportParameters();
            Navigator.AppendChild(fillReportParameterStr(NodeName, str));
            DataType = "";
            Prompt = "";
            MultiValue = "";
            DataSetReferenceDefault = "";
            ValueDefault = "";
            DataSetReference = "";
            ValidValues = "";
        }
        /// <summary>
        /// Replaces the first ReportParameter named NodeName with one built from the pending
        /// fields. The pending fields are cleared even when no parameter matched, and in that case
        /// the document is unchanged.
        /// </summary>
        public void ModifyReportParameter(string NodeName)
        {
            string str = "";
            MoveToReportParameters();
            Navigator.MoveToFirstChild();
            do
            {
                if (NodeName.Equals(Navigator.GetAttribute("Name", "")))
                {
                    Navigator.ReplaceSelf(fillReportParameterStr(NodeName, str));
                    break;
                }
            } while (Navigator.MoveToNext());
            DataType = "";
            Prompt = "";
            MultiValue = "";
            DataSetReferenceDefault = "";
            ValueDefault = "";
            DataSetReference = "";
            ValidValues = "";
        }
        /// <summary>
        /// Deletes the named parameter if it is found; the navigator is then left on
        /// ReportParameters.
        /// </summary>
        public void DeleteReportParameter(string NodeName)
        {
            if (MoveToReportParameter(NodeName))
            {
                Navigator.DeleteSelf();
            }
        }

        /// <summary>
        /// Keeps the ReportParameter element and its Name but removes all its children. DeleteSelf
        /// returns the navigator to the parameter, so each pass removes the current first child
        /// until none is left.
        /// </summary>
        public void EmptyReportParameter(string NodeName)
        {
            if (MoveToReportParameter(NodeName))
                while (Navigator.MoveToFirstChild())
                {
                    Navigator.DeleteSelf();
                }
        }
        
        /// <summary>
        /// Positions on Report's Body child, starting from the root or any node under Report.
        /// </summary>
        public void MoveToBody()
        {
            string Namespace = "";
            Navigator.MoveToFirstChild();
            while (Navigator.Name != "Report") { Navigator.MoveToParent(); }
            Namespace = Navigator.NamespaceURI;
            Navigator.MoveToChild("Body", Namespace);
        }
        
        /// <summary>
        /// Positions on Body's Height element, which ModifyBodyHeight then edits.
        /// </summary>
        public void MoveToBodyHeight()
        {
            string Namespace = "";
            MoveToBody();
            Namespace = Navigator.NamespaceURI;
            Navigator.MoveToChild("Height", Namespace);
        }
        
        /// <summary>
        /// Writes the value as the element's text, without checking its format.
        /// </summary>
        public void ModifyBodyHeight(string Value)
        {
            MoveToBodyHeight();
            Navigator.SetValue(Value);
        }
        public void MoveToBodyStyle()
        {
            string Namespace = "";
            MoveToBody();
            Namespace = Navigator.NamespaceURI;
            Navigator.MoveToChild("Style", Namespace);
        }
        public void MoveToBodyReportItems()
        {
            string Namespace = "";
            MoveToBody();
            Namespace = Navigator.NamespaceURI;
            Navigator.MoveToChild("ReportItems", Namespace);
        }
        
        /// <summary>
        /// Scans the siblings of the current node, from the first one, for a Name attribute equal
        /// to NodeName. The caller must already stand on an item inside the ReportItems list to
        /// search, for example after MoveToBodyReportItems and a move to its first child. Items of
        /// any type match by name, not only rectangles.
        /// </summary>
        public Boolean MoveToRectangle(string NodeName)
        {
            string str = "";
            Navigator.MoveToFirst();
            do {
                str = Navigator.GetAttribute("Name", "");
                if (str.Equals(NodeName))
                    return true;
            } while (Navigator.MoveToNext());
            return false;
        }


        /// <summary>
        /// Goes on from the named item into its own ReportItems, the list that AddRectangle creates
        /// empty.
        /// </summary>
        public Boolean MoveToRectangleReportItems(string NodeName)
        {
            string Namespace = "";
            if (MoveToRectangle(NodeName))
            {
                Namespace = Navigator.NamespaceURI;
                if (Navigator.MoveToChild("ReportItems", Namespace))
                    return true;
            }
            return false;
        }
    
        /// <summary>
        /// Appends a Rectangle with empty ReportItems and Style as the last child of the current
        /// node, which must be a ReportItems element. Height and Width go in as text, for example
        /// 2cm.
        /// </summary>
        public void AddRectangle(string NodeName, string Height, string Width)
        {
            string str = "";

            str += "<Rectangle Name=\"" + NodeName + "\">";
            str += "  <ReportItems />";
            str += "  <DataElementOutput>ContentsOnly</DataElementOutput>";
            str += "  <Height>" + Height + "</Height>";
            str += "  <Width>" + Width + "</Width>";
            str += "  <Style />";
            str += "</Rectangle>";
            Navigator.AppendChild(str);
        }

        /// <summary>
        /// Rewrites the serialized ReportItems of the named rectangle by plain text replacement, so
        /// tags, attributes and escaped text can all be matched.
        /// </summary>
        public void ModifyRectangle(string NodeName, string OldStr, string NewStr)
        {
            string str = "";
            if (MoveToRectangleReportItems(NodeName))
            {
                str += Navigator.OuterXml;
                str = str.Replace(OldStr, NewStr);
                Navigator.OuterXml = str;
            }
        }
        /// <summary>
        /// Deletes the named item, whatever its type, if it is found among the current node's
        /// siblings.
        /// </summary>
        public void DeleteRectangle(string NodeName)
        {
            if (MoveToRectangle(NodeName))
            {
                Navigator.DeleteSelf();
            }
        }

        /// <summary>
        /// Replaces the named rectangle's ReportItems with an empty element, removing every item
        /// inside it.
        /// </summary>
        public void EmptyRectangle(string NodeName)
        {
            if (MoveToRectangleReportItems(NodeName))
                Navigator.ReplaceSelf("<ReportItems />");
        }

        /// <summary>
        /// Uses the same sibling scan as MoveToRectangle, so the navigator must already stand
        /// inside the list that holds the tablix.
        /// </summary>
        public Boolean MoveToTablix(string NodeName)
        {
            string str = "";
            Navigator.MoveToFirst();
            do
            {
                str = Navigator.GetAttribute("Name", "");
                if (str.Equals(NodeName))
                    return true;
            } while (Navigator.MoveToNext());
            return false;
        }

        
        /// <summary>
        /// Moves from the named tablix to its direct child ChildNode in the tablix's namespace;
        /// returns false if either step fails.
        /// </summary>
        public Boolean MoveToTablixChildNode(string NodeName, string ChildNode)
        {
            string Namespace = "";
            if (MoveToTablix(NodeName))
            {
                Namespace = Navigator.NamespaceURI;
                if (Navigator.MoveToChild(ChildNode, Namespace))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Sets the text of that child and returns true; on failure the document is unchanged and
        /// false is returned.
        /// </summary>
        public Boolean SetValueTablixChildNode(string NodeName, string ChildNode, string Value) 
        {    
            if (MoveToTablixChildNode(NodeName, ChildNode))
            {    
                Navigator.SetValue(Value);
                return true; 
            } 
            return false; 
        }

        public Boolean MoveToTablixCorner(string NodeName)
        {
            return MoveToTablixChildNode(NodeName, "TablixCorner");
        }
        public Boolean MoveToTablixBody(string NodeName)
        {
            return MoveToTablixChildNode(NodeName, "TablixBody");
        }
        public Boolean MoveToTablixColumnHierarchy(string NodeName)
        {
            return MoveToTablixChildNode(NodeName, "TablixColumnHierarchy");
        }
        public Boolean MoveToTablixRowHierarchy(string NodeName)
        {
            return MoveToTablixChildNode(NodeName, "TablixRowHierarchy");
        }
 

        /// <summary>
        /// Descends into TablixCorner and then two first-child steps further, landing on the first
        /// row of the corner's first child.
        /// </summary>
        public Boolean MoveToTablixCornerFirstRow(string NodeName)
        {
            if (MoveToTablixCorner(NodeName) && Navigator.MoveToFirstChild() && Navigator.MoveToFirstChild())
                return true;
            return false;
        }

        /// <summary>
        /// Moves to row number Row, counted from 1. If the navigator is not yet on a
        /// TablixCornerRow, it first goes to the named tablix's first row; if it already is,
        /// counting starts at the current row, so 2 means the next row. Row 3 from the first row:
        /// the count drops to 2, move, 1, move, 0, and the third row is returned. A Row of 0, a
        /// negative Row or one past the end returns false, leaving the navigator on the last row.
        /// </summary>
        public Boolean MoveToTablixCornerRow(string NodeName, int Row)
        {
            int r = Row;
            if (!Navigator.Name.Equals("TablixCornerRow"))
                MoveToTablixCornerFirstRow(NodeName);
            if (r == 1)
                return true; 
            do
            {
                r--;
                if (r == 0)
                    return true;
            } while (Navigator.MoveToNext());
            return false;
        }

        /// <summary>
        /// Moves from the current TablixCornerRow into its cell number Cell, counted from 1 as in
        /// MoveToTablixCornerRow; returns false when the navigator is not on a corner row.
        /// </summary>
        public Boolean MoveToTablixCornerCell(int Cell)
        {
            int r = Cell;
            if (Navigator.Name.Equals("TablixCornerRow") && Navigator.MoveToFirstChild())
            { 
                if (r == 1)
                    return true;
                do
                {
                    r--;
                    if (r == 0)
                        return true;
                } while (Navigator.MoveToNext());
            }
            return false;
        }

        /// <summary>
        /// Goes one level further, into the first child of the chosen corner cell.
        /// </summary>
        public Boolean MoveToTablixCornerContent(int Cell)
        {
            if (MoveToTablixCornerCell(Cell) && Navigator.MoveToFirstChild())
                return true;
            return false;
        }

        /// <summary>
        /// From a hierarchy element or a TablixMember, goes through its TablixMembers child to the
        /// first member; from TablixMembers itself, goes straight to its first child. Repeated
        /// calls therefore walk down nested member levels.
        /// </summary>
        public Boolean MoveToFirstTablixMember()
        {
            string Namespace = "";
            // The names are tested as bracketed substrings of one string, so <TablixMember>
            // matches but <TablixMembers> does not, which is why TablixMembers has its own branch.
            const string NodeContainers = "<TablixColumnHierarchy><TablixRowHierarchy><TablixMember>";

            if (NodeContainers.Contains("<" + Navigator.Name + ">")) {
                Namespace = Navigator.NamespaceURI; 
                if (Navigator.MoveToChild("TablixMembers", Namespace) && Navigator.MoveToFirstChild())
                    return true;
            }
            else if (Navigator.Name.Equals("TablixMembers") && Navigator.MoveToFirstChild())
                    return true;
            return false;
        }

        /// <summary>
        /// Moves to member number Membernr, counted from 1, among the siblings of the current
        /// TablixMember. MoveToFirst restarts at the first sibling, so the number is absolute, not
        /// relative to the current member. A number of 0 or one past the end returns false with the
        /// navigator on the last sibling.
        /// </summary>
        public Boolean MoveToTablixMember(int Membernr)
        {
            int r = Membernr; 
            if (Navigator.Name.Equals("TablixMember") && Navigator.MoveToFirst())
            {
                if (r == 1)
                    return true;
                do
                {
                    r--;
                    if (r == 0)
                        return true;
                } while (Navigator.MoveToNext());
            }
            return false;
        }

        /// <summary>
        /// Works only from a TablixBody: goes to the first TablixColumn under TablixColumns.
        /// </summary>
        public Boolean MoveToFirstTablixColumn()
        {
            string Namespace = "";
            const string NodeContainers = "<TablixBody>"; 
            if (NodeContainers.Contains("<" + Navigator.Name + ">")) {
                Namespace = Navigator.NamespaceURI; 
                if (Navigator.MoveToChild("TablixColumns", Namespace) && Navigator.MoveToFirstChild())
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Absolute 1-based move among TablixColumn siblings, counted the same way as in
        /// MoveToTablixMember.
        /// </summary>
        public Boolean MoveToTablixColumn(int Colnr)
        {
            int r = Colnr; 
            if (Navigator.Name.Equals("TablixColumn") && Navigator.MoveToFirst())
            {
                if (r == 1)
                    return true;
                do
                {
                    r--;
                    if (r == 0)
                        return true;
                } while (Navigator.MoveToNext());
            }
            return false;
        }

        /// <summary>
        /// Works only from a TablixBody: goes to the first TablixRow under TablixRows.
        /// </summary>
        public Boolean MoveToFirstTablixRow()
        {
            string Namespace = "";
            const string NodeContainers = "<TablixBody>"; 
            if (NodeContainers.Contains("<" + Navigator.Name + ">")) {
                Namespace = Navigator.NamespaceURI; 
                if (Navigator.MoveToChild("TablixRows", Namespace) && Navigator.MoveToFirstChild())
                    return true;
            }
            return false;
        }
        
        /// <summary>
        /// Absolute 1-based move among TablixRow siblings; 2 lands on the second row wherever the
        /// navigator was in the list.
        /// </summary>
        public Boolean MoveToTablixRow(int Rownr)
        {
            int r = Rownr; 
            if (Navigator.Name.Equals("TablixRow") && Navigator.MoveToFirst())
            {
                if (r == 1)
                    return true;
                do
                {
                    r--;
                    if (r == 0)
                        return true;
                } while (Navigator.MoveToNext());
            }
            return false;
        }

        /// <summary>
        /// Works only from a TablixRow: goes to its first TablixCell under TablixCells.
        /// </summary>
        public Boolean MoveToFirstTablixCell()
        {
            string Namespace = "";
            const string NodeContainers = "<TablixRow>";

            if (NodeContainers.Contains("<" + Navigator.Name + ">")) {
                Namespace = Navigator.NamespaceURI; 
                if (Navigator.MoveToChild("TablixCells", Namespace) && Navigator.MoveToFirstChild())
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Absolute 1-based move among the TablixCell siblings of the current cell.
        /// </summary>
        public Boolean MoveToTablixCell(int Cellnr)
        {
            int r = Cellnr;
            if (Navigator.Name.Equals("TablixCell") && Navigator.MoveToFirst())
            {
                if (r == 1)
                    return true;
                do
                {
                    r--;
                    if (r == 0)
                        return true;
                } while (Navigator.MoveToNext());
            }
            return false;
        }
        
        /// <summary>
        /// Points data sources at a server and database according to their provider. OLEDB-MD
        /// sources and SQL sources get server and db, except a SQL source named RE, which gets the
        /// RE server and database from Program.settings. The d prefix comes from openDoc(string),
        /// so the document must have been loaded that way.
        /// </summary>
        internal void SetDataSources(string server, string db)
        {
            XPathNodeIterator iterator = Navigator.Select("//d:DataSources/d:DataSource[d:ConnectionProperties/d:DataProvider = \"OLEDB-MD\"]", manager);
            if (iterator != null)
            {
                while (iterator.MoveNext())
                {
                    // Sources without ConnectionProperties/ConnectString are skipped. The text is
                    // set as a value, not parsed, so the quotes around the catalog are literal
                    // characters in ConnectString, as in Data Source=srv1;Initial Catalog="Sales".
                    XPathNavigator connstr = iterator.Current.SelectSingleNode("d:ConnectionProperties/d:ConnectString", manager);
                    if (connstr != null)
                    {
                        connstr.SetValue("Data Source=" + server + ";Initial Catalog=\"" + db + "\"");
                    }
                }
            }
            XPathNodeIterator iteratorRE = Navigator.Select("//d:DataSources/d:DataSource[d:ConnectionProperties/d:DataProvider = \"SQL\"]", manager);
            if (iteratorRE != null)
            {
                while (iteratorRE.MoveNext())
                {
                    string name = iteratorRE.Current.GetAttribute("Name", "");
                    XPathNavigator connstr = iteratorRE.Current.SelectSingleNode("d:ConnectionProperties/d:ConnectString", manager);
                    if (connstr != null)
                    {
                        // The name comparison is exact and case-sensitive.
                        if (name == "RE")
                            connstr.SetValue("Data Source=" + Program.settings.RESqlServer + ";Initial Catalog=\"" + Program.settings.RESqlDatabase + "\"");
                        else
                            connstr.SetValue("Data Source=" + server + ";Initial Catalog=\"" + db + "\"");
                    }
                }
            }
        }
        /// <summary>
        /// Applies the same text rewrite as the single-dataset overload, across the whole document,
        /// to every Field one level below any DataSet child such as Fields.
        /// </summary>
        public void RemoveDesignModeDataSetFields()
        {
            string str = "";
            XPathNodeIterator iterator = Navigator.Select("//d:DataSets/d:DataSet/*/d:Field", manager);
            if (iterator == null) return;
            while (iterator.MoveNext())
            {
                str = iterator.Current.OuterXml;
                str = str.Replace("rd:TypeName", "rd:UserDefined");
                str = str.Replace("System.Int32", "true");
                str = str.Replace("System.String", "true");
                iterator.Current.OuterXml = str;
            }
        }

        /// <summary>
        /// Runs RemoveDesignModeDataSetQuery for each DataSet in turn, by Name. That call leaves
        /// the navigator down inside the Query, so MoveToRoot("DataSet") climbs back before
        /// MoveToNext can reach the next sibling DataSet.
        /// </summary>
        public void RemoveDesignModeDataSetQueries()
        {
            string Namespace = "";

            MoveToDataSets();
            Namespace = Navigator.NamespaceURI;
            Navigator.MoveToFirstChild();
            do
            {
                string str = Navigator.GetAttribute("Name", "");
                RemoveDesignModeDataSetQuery(str);
                MoveToRoot("DataSet");
            } while (Navigator.MoveToNext("DataSet", Namespace));

        }
        

        /// <summary>
        /// Rewrites each DataSet so that wherever the template refers to the ARTGRP level, the
        /// report gets one field and one query row per level in Program.MerchStruct.Levels. First,
        /// fields whose name contains ARTGRP become templates, and the template's own level fields
        /// are swapped for the real levels. Then the CommandText has its company and level markers
        /// filled in and its rows section rebuilt the same way.
        /// </summary>
        internal void SetDataSetFields()
        {
            string str;

            XPathNodeIterator iterator = Navigator.Select("//d:DataSets/d:DataSet", manager);
            if (iterator != null)
                while (iterator.MoveNext())
                {
                    // Templates come from fields anywhere in the DataSet whose Name contains
                    // ARTGRP, for example ArtikelgroepCode.
                    str = String.Format(".//d:Field[contains(@Name, \"{0}\")]", ARTGRP);
                    XPathNodeIterator iteratorArtGrpField = iterator.Current.Select(str, manager);
                    if (iteratorArtGrpField != null)
                    {
                        Collection<ArtGrpTemplate> artGrpFields = new Collection<ArtGrpTemplate>();
                        while (iteratorArtGrpField.MoveNext())
                        {
                            str = iteratorArtGrpField.Current.OuterXml;
                            if (str.Contains(ARTGRP))
                            {
                                // Both the name and the full field XML get {0} in place of ARTGRP,
                                // so for ArtikelgroepCode the name template is {0}Code.
                                string nameTemplate = iteratorArtGrpField.Current.GetAttribute("Name", "");
                                nameTemplate = nameTemplate.Replace(ARTGRP, "{0}");
                                str = str.Replace(ARTGRP, "{0}");
                                artGrpFields.Add(new ArtGrpTemplate(nameTemplate, str));
                            }
                        }
                        foreach (ArtGrpTemplate artGrpField in artGrpFields)
                        {
                            // For each template, deletes the fields built from it with every
                            // native level name, from CategorieCode and TotaalCode up to
                            // ArtikelgroepCode, including the template field itself.
                            foreach (string fld in ARTSTRUCTNATIVE)
                            {
                                string field = String.Format(artGrpField.field, fld);
                                str = String.Format(".//d:Field[@Name = \"{0}\"]", field);
                                XPathNodeIterator iteratorField;
                                // The selection is repeated after each deletion, so the loop never
                                // reads from an iterator over a removed node; it ends when no
                                // field of that name is left.
                                while ((iteratorField = iterator.Current.Select(str, manager)) != null && iteratorField.MoveNext())
                                {
                                    iteratorField.Current.DeleteSelf();
                                }
                            }
                        }
                        // New fields are inserted before the first remaining field, so they come
                        // first in Fields: in template order and, within a template, in level
                        // order.
                        XPathNavigator navfld = iterator.Current.SelectSingleNode(".//d:Fields", manager);
                        navfld.MoveToFirstChild();
                        foreach (ArtGrpTemplate artGrpField in artGrpFields)
                        {
                            foreach (ArtStruct ards in Program.MerchStruct.Levels)
                            {
                                // String.Format fills the field XML template with the level
                                // description; a level described as Sector yields a field named
                                // SectorCode from the {0}Code template.
                                str = String.Format(artGrpField.fmt, ards.description);
                                navfld.InsertBefore(str);
                            }
                        }
                    }
                    XPathNavigator navquery = iterator.Current.SelectSingleNode(".//d:CommandText", manager);
                    if (navquery != null)
                    {
                        str = navquery.Value;
                        string fld = "", fldnew = "";
                        // A --@@Company [x] marker names the company text used in this query.
                        // Every occurrence of x in the query, the marker included, is replaced
                        // with Program.settings.RECompany; with --@@Company [abc], each abc
                        // becomes the configured company.
                        string strCompany = "--@@Company [";
                        if (str.Contains(strCompany))
                        {
                            int ind1 = str.IndexOf(strCompany) + strCompany.Length;
                            int ind2 = str.IndexOf("]", ind1);
                            string chkCompany = str.Substring(ind1, ind2 - ind1);
                            str = str.Replace(chkCompany, Program.settings.RECompany);
                            navquery.SetValue(str);
                        }
                        // For queries that use @Filter_Artstruc, only the Descendants call is
                        // switched from the ARTGRP level to the lowest level in
                        // Program.MerchStruct. Spaces and ampersands in that level's description
                        // become underscores, so Sub groep & X becomes Sub_groep___X.
                        if (str.Contains("@Filter_Artstruc"))
                        {
                            string ards = Program.MerchStruct.Levels[Program.MerchStruct.Levels.Count - 1].description;
                            ards = ards.Replace(" ", "_");
                            ards = ards.Replace("&", "_");
                            string artgrpold = string.Format("Descendants([Brand Model].[Merchandise Structure], [Brand Model].[Merchandise Structure].[{0}], SELF_AND_BEFORE)", ARTGRP);
                            string artgrpnew = string.Format("Descendants([Brand Model].[Merchandise Structure], [Brand Model].[Merchandise Structure].[{0}], SELF_AND_BEFORE)", ards);
                            // When the filtered-structure form is found, this dataset is done and
                            // the iteration goes on with the next dataset.
                            if (str.Contains(artgrpold))
                            {
                                str = str.Replace(artgrpold, artgrpnew);
                                navquery.SetValue(str);
                                continue;
                            }
                        }
                        // Splits the query line by line into fld, the text kept in place, and
                        // fldnew, the bracketed lines after a DIMENSION PROPERTIES line up to a
                        // line containing ROWS. Lines without a bracket in that range stay in fld,
                        // and the first moved line leaves a {0} line in fld to mark where the
                        // rebuilt rows go.
                        StringReader sr = new StringReader(str);
                        string line = "";
                        bool startrows = false;
                        bool first = true;
                        while ((line = sr.ReadLine()) != null)
                        {
                            // The ROWS test runs before the bracket test and the DIMENSION
                            // PROPERTIES test after it, so a ROWS line is never moved, and a
                            // DIMENSION PROPERTIES line only opens the range for the lines that
                            // follow it.
                            if (line.ToUpper().Contains("ROWS"))
                            {
                                startrows = false;
                            }
                            if (startrows && line.Contains("["))
                            {
                                if (first)
                                {
                                    first = false;
                                    fld += "{0}\r\n";
                                }
                                fldnew += line + "\r\n";
                            }
                            else
                            {
                                fld += line + "\r\n";
                            }
                            if (line.ToUpper().Contains("DIMENSION PROPERTIES"))
                            {
                                startrows = true;
                            }
                        }
                        Collection<ArtGrpTemplate> artgricols = new Collection<ArtGrpTemplate>();
                        sr = new StringReader(fldnew);
                        while ((line = sr.ReadLine()) != null)
                        {
                            if (line.Contains(ARTGRP))
                            {
                                // Builds a line template from each moved line that names ARTGRP.
                                // The bracketed reference around it is widened leftwards over
                                // every ].[ join, so in [Brand Model].[Merchandise
                                // Structure].[Artikelgroep].MEMBERS the reference runs from [Brand
                                // Model] to [Artikelgroep], and ARTGRP inside it becomes {0}.
                                int ind = line.IndexOf(ARTGRP);
                                if (ind != -1)
                                {
                                    int ind1 = line.IndexOf(']', ind);
                                    int ind2 = line.LastIndexOf('[', ind);
                                    // The ind2 - 2 > 0 guard keeps the three-character look-behind
                                    // inside the line.
                                    while ((ind2 - 2 > 0) && (line.Substring(ind2 - 2, 3).Contains("].[")))
                                    {
                                        ind2 = line.LastIndexOf('[', ind2 - 1);
                                    }
                                    if ((ind2 != -1) && (ind1 != -1))
                                    {
                                        string reference = line.Substring(ind2, ind1 - ind2 + 1);
                                        string referenceTemplate = reference.Replace(ARTGRP, "{0}");
                                        string lineTemplate = line.Replace(reference, referenceTemplate);
                                        str = lineTemplate.Trim();
                                        // The whole trimmed line becomes the template, so a
                                        // trailing comma or other text on it is repeated in every
                                        // generated row.
                                        artgricols.Add(new ArtGrpTemplate("", str));
                                    }
                                }
                            }
                        }
                        // Removes from the moved lines every row the template yields with a native
                        // level name, including the ARTGRP row itself. A row matches only if its
                        // trimmed text is equal, and removal leaves empty or whitespace-only lines
                        // behind.
                        foreach (ArtGrpTemplate ard in artgricols)
                        {
                            foreach (string ards in ARTSTRUCTNATIVE)
                            {
                                str = String.Format(ard.fmt, ards);
                                fldnew = fldnew.Replace(str, "");
                            }
                        }
                        // Trims both ends and collapses runs of empty lines; lines holding only
                        // spaces are not empty and stay.
                        fldnew = fldnew.Trim();
                        while (fldnew.Contains("\r\n\r\n")) fldnew = fldnew.Replace("\r\n\r\n", "\r\n");
                        // Emits one row per template and level, in level order, followed by the
                        // remaining moved lines; a template ending in a comma gives each generated
                        // row that comma.
                        string rowsstr = "";
                        foreach (ArtGrpTemplate ard in artgricols)
                        {
                            foreach (ArtStruct ards in Program.MerchStruct.Levels)
                            {
                                str = String.Format(ard.fmt, ards.description);
                                rowsstr += str + "\r\n";
                            }
                        }
                        str = rowsstr + fldnew;
                        // The three-character {0} marker in fld is swapped for the rebuilt rows.
                        // Without a marker, meaning no bracketed line followed DIMENSION
                        // PROPERTIES, this step leaves the query unchanged.
                        int fldindex = fld.IndexOf("{0}");
                        if (fldindex != -1)
                        {
                            fld = fld.Remove(fldindex, 3);
                            str = fld.Insert(fldindex, str);
                            navquery.SetValue(str);
                        }
                        // Re-reads the stored text so the next marker is searched in the query as
                        // it now stands. In --@@Artikelgroep [x], x is replaced everywhere by the
                        // last level's description unchanged, not by the underscored form used in
                        // the Descendants call.
                        str = navquery.Value;
                        string artgrp_orig = "--@@Artikelgroep [";
                        if (str.Contains(artgrp_orig))
                        {
                            int lvl = Program.MerchStruct.Levels.Count - 1;
                            string ards = Program.MerchStruct.Levels[lvl].description;
                            int ind1 = str.IndexOf(artgrp_orig) + artgrp_orig.Length;
                            int ind2 = str.IndexOf("]", ind1);
                            string oldvalue = str.Substring(ind1, ind2 - ind1);
                            str = str.Replace(oldvalue, ards);
                            navquery.SetValue(str);
                        }
                    }
                }
        }

        /// <summary>
        /// Replaces the ARTGRP text with the lowest level's description, spaces and ampersands
        /// turned into underscores. This applies to every Textbox, TablixRowHierarchy and
        /// SortExpressions under ReportItems and to every Code and Page element. The replacement
        /// runs on serialized markup, so names, expressions and visible text all change together.
        /// </summary>
        internal void ModifyBody()
        {
            string ards = Program.MerchStruct.Levels[Program.MerchStruct.Levels.Count - 1].description;
            ards = ards.Replace(" ", "_");
            ards = ards.Replace("&", "_");
            string str;
            XPathNodeIterator iterator = Navigator.Select("//d:ReportItems//d:Textbox", manager);
            if (iterator != null)
                while (iterator.MoveNext())
                {
                    if (iterator.Current.OuterXml.Contains(ARTGRP))
                    {
                        str = iterator.Current.OuterXml;
                        iterator.Current.OuterXml = str.Replace(ARTGRP, ards);
                    }
                }
            iterator = Navigator.Select("//d:ReportItems//d:TablixRowHierarchy", manager);
            if (iterator != null)
                while (iterator.MoveNext())
                {
                    if (iterator.Current.OuterXml.Contains(ARTGRP))
                    {
                        str = iterator.Current.OuterXml;
                        iterator.Current.OuterXml = str.Replace(ARTGRP, ards);
                    }
                }
            iterator = Navigator.Select("//d:ReportItems//d:SortExpressions", manager);
            if (iterator != null)
                while (iterator.MoveNext())
                {
                    if (iterator.Current.OuterXml.Contains(ARTGRP))
                    {
                        str = iterator.Current.OuterXml;
                        iterator.Current.OuterXml = str.Replace(ARTGRP, ards);
                    }
                }
            iterator = Navigator.Select("//d:Code", manager);
            if (iterator != null)
                while (iterator.MoveNext())
                {
                    if (iterator.Current.OuterXml.Contains(ARTGRP))
                    {
                        str = iterator.Current.OuterXml;
                        iterator.Current.OuterXml = str.Replace(ARTGRP, ards);
                    }
                }
            iterator = Navigator.Select("//d:Page", manager);
            if (iterator != null)
                while (iterator.MoveNext())
                {
                    if (iterator.Current.OuterXml.Contains(ARTGRP))
                    {
                        str = iterator.Current.OuterXml;
                        iterator.Current.OuterXml = str.Replace(ARTGRP, ards);
                    }
                }
        }

        /// <summary>
        /// Returns a fixed XML fragment for the chosen type and has no other effect; datum is used
        /// only by DATUMVA and DATUMTM, as the parameter name. The three DataSet fragments use the
        /// rd prefix, so they parse only where the document declares it.
        /// </summary>
        internal string GenerateString(GenerateType type, string datum)
        {
            string str = string.Empty;
            switch (type)
            {
                case GenerateType.FILTERDYN:
                    // FilterDynPeriod offers three literal choices whose values are expressions
                    // such as ="Maand"; the DynPeriod dataset's query compares @FilterDynPeriod
                    // with those same strings.
                    str = "" +
	"<ReportParameter Name=\"FilterDynPeriod\">\r\n" +
	"    <DataType>String</DataType>\r\n" +
	"    <Prompt>Type Dynamische Periode</Prompt>\r\n" +
	"    <ValidValues>\r\n" +
	"        <ParameterValues>\r\n" +
	"            <ParameterValue>\r\n" +
	"                <Value>=\"Maand\"</Value>\r\n" +
	"                <Label>Maand</Label>\r\n" +
	"            </ParameterValue>\r\n" +
	"            <ParameterValue>\r\n" +
	"                <Value>=\"Week\"</Value>\r\n" +
	"                <Label>Week</Label>\r\n" +
	"            </ParameterValue>\r\n" +
	"            <ParameterValue>\r\n" +
	"                <Value>=\"Dag\"</Value>\r\n" +
	"                <Label>Dag</Label>\r\n" +
	"            </ParameterValue>\r\n" +
	"        </ParameterValues>\r\n" +
	"    </ValidValues>\r\n" +
"</ReportParameter>\r\n";
                    break;
                case GenerateType.PERIODDYN:
                    // DynPeriod takes its choices from the DynPeriod dataset through the
                    // ParameterValue and ParameterCaptionIndented fields that dataset defines.
                    str = "" +
"<ReportParameter Name=\"DynPeriod\">\r\n" +
"    <DataType>String</DataType>\r\n" +
"    <Prompt>Periode</Prompt>\r\n" +
"    <ValidValues>\r\n" +
"        <DataSetReference>\r\n" +
"            <DataSetName>DynPeriod</DataSetName>\r\n" +
"            <ValueField>ParameterValue</ValueField>\r\n" +
"            <LabelField>ParameterCaptionIndented</LabelField>\r\n" +
"        </DataSetReference>\r\n" +
"    </ValidValues>\r\n" +
"</ReportParameter>\r\n";
                    break;
                case GenerateType.DATUMVA:
                    // A hidden DateTime parameter named by datum, whose default comes from the
                    // VaDefault dataset; DATUMTM below is the same but uses TmDefault.
                    str = "" +
"<ReportParameter Name=\"" + datum  + "\">\r\n" +
"    <DataType>DateTime</DataType>\r\n" +
"    <DefaultValue>\r\n" +
"        <DataSetReference>\r\n" +
"            <DataSetName>VaDefault</DataSetName>\r\n" +
"            <ValueField>ParameterValue</ValueField>\r\n" +
"        </DataSetReference>\r\n" +
"    </DefaultValue>\r\n" +
"    <Hidden>true</Hidden>\r\n" +
"</ReportParameter>\r\n";
                    break;
                case GenerateType.DATUMTM:
                    str = "" +
"<ReportParameter Name=\"" + datum + "\">\r\n" +
"    <DataType>DateTime</DataType>\r\n" +
"    <DefaultValue>\r\n" +
"        <DataSetReference>\r\n" +
"            <DataSetName>TmDefault</DataSetName>\r\n" +
"            <ValueField>ParameterValue</ValueField>\r\n" +
"        </DataSetReference>\r\n" +
"    </DefaultValue>\r\n" +
"    <Hidden>true</Hidden>\r\n" +
"</ReportParameter>\r\n";
                    break;
                case GenerateType.PERIODDYNDATASET:
                    // Dataset behind DynPeriod: its query receives FilterDynPeriod and returns the
                    // member set that matches the chosen value. ParameterCaptionIndented indents
                    // each caption by three spaces per level, so a level ordinal of 2 gives six
                    // spaces.
                    str = "" +
"<DataSet Name=\"DynPeriod\">\r\n" +
"    <Query>\r\n" +
"        <DataSourceName>DataSource1</DataSourceName>\r\n" +
"        <QueryParameters>\r\n" +
"            <QueryParameter Name=\"FilterDynPeriod\">\r\n" +
"                <Value>=Parameters!FilterDynPeriod.Value</Value>\r\n" +
"                <rd:UserDefined>true</rd:UserDefined>\r\n" +
"            </QueryParameter>\r\n" +
"        </QueryParameters>\r\n" +
"        <CommandText>\r\n" +
"WITH\r\n" +
"MEMBER [Measures].[ParameterCaption] AS\r\n" +
"iif (@FilterDynPeriod = \"Maand\",\r\n" +
"[Posting Period].[Dynamic Month].CURRENTMEMBER.MEMBER_CAPTION,\r\n" +
"iif (@FilterDynPeriod = \"Week\",\r\n" +
"[Posting Period].[Dynamic Week].CURRENTMEMBER.MEMBER_CAPTION,\r\n" +
"iif (@FilterDynPeriod = \"Dag\",\r\n" +
"[Posting Period].[Dynamic Day].CURRENTMEMBER.MEMBER_CAPTION,\r\n" +
"\"\")))\r\n" +
"MEMBER [Measures].[ParameterValue] AS\r\n" +
"iif (@FilterDynPeriod = \"Maand\",\r\n" +
"[Posting Period].[Dynamic Month].CURRENTMEMBER.UNIQUENAME,\r\n" +
"iif (@FilterDynPeriod = \"Week\",\r\n" +
"[Posting Period].[Dynamic Week].CURRENTMEMBER.UNIQUENAME,\r\n" +
"iif (@FilterDynPeriod = \"Dag\",\r\n" +
"[Posting Period].[Dynamic Day].CURRENTMEMBER.UNIQUENAME,\r\n" +
"\"\")))\r\n" +
"MEMBER [Measures].[ParameterLevel] AS\r\n" +
"iif (@FilterDynPeriod = \"Maand\",\r\n" +
"[Posting Period].[Dynamic Month].CURRENTMEMBER.LEVEL.ORDINAL,\r\n" +
"iif (@FilterDynPeriod = \"Week\",\r\n" +
"[Posting Period].[Dynamic Week].CURRENTMEMBER.LEVEL.ORDINAL,\r\n" +
"iif (@FilterDynPeriod = \"Dag\",\r\n" +
"[Posting Period].[Dynamic Day].CURRENTMEMBER.LEVEL.ORDINAL,\r\n" +
"\"\")))\r\n" +
"SELECT\r\n" +
"{[Measures].[ParameterCaption], [Measures].[ParameterValue], [Measures].[ParameterLevel]}\r\n" +
"ON COLUMNS ,\r\n" +
"iif (@FilterDynPeriod = \"Maand\",\r\n" +
"[Posting Period].[Dynamic Month].[Dynamic Month].MEMBERS,\r\n" +
"iif (@FilterDynPeriod = \"Week\",\r\n" +
"[Posting Period].[Dynamic Week].[Dynamic Week].MEMBERS,\r\n" +
"iif (@FilterDynPeriod = \"Dag\",\r\n" +
"[Posting Period].[Dynamic Day].[Dynamic Day].MEMBERS,\r\n" +
"\"\")))\r\n" +
"ON ROWS\r\n" +
"FROM [Logistics]\r\n" +
"        </CommandText>\r\n" +
"    </Query>\r\n" +
"    <Fields>\r\n" +
"        <Field Name=\"ParameterValue\">\r\n" +
"            <DataField>&lt;?xml version=\"1.0\" encoding=\"utf-8\"?&gt;&lt;Field xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\" xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xsi:type=\"Measure\" UniqueName=\"[Measures].[ParameterValue]\" /&gt;</DataField>\r\n" +
"            <rd:UserDefined>true</rd:UserDefined>\r\n" +
"        </Field>\r\n" +
"        <Field Name=\"ParameterCaptionIndented\">\r\n" +
"            <Value>=Space(3*Fields!ParameterLevel.Value) + Fields!ParameterCaption.Value</Value>\r\n" +
"            <rd:UserDefined>true</rd:UserDefined>\r\n" +
"        </Field>\r\n" +
"        <Field Name=\"ParameterCaption\">\r\n" +
"            <DataField>&lt;?xml version=\"1.0\" encoding=\"utf-8\"?&gt;&lt;Field xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\" xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xsi:type=\"Measure\" UniqueName=\"[Measures].[ParameterCaption]\" /&gt;</DataField>\r\n" +
"            <rd:UserDefined>true</rd:UserDefined>\r\n" +
"        </Field>\r\n" +
"        <Field Name=\"ParameterLevel\">\r\n" +
"            <DataField>&lt;?xml version=\"1.0\" encoding=\"utf-8\"?&gt;&lt;Field xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\" xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xsi:type=\"Measure\" UniqueName=\"[Measures].[ParameterLevel]\" /&gt;</DataField>\r\n" +
"            <rd:UserDefined>true</rd:UserDefined>\r\n" +
"        </Field>\r\n" +
"    </Fields>\r\n" +
"</DataSet>\r\n";
                    break;
                case GenerateType.DATUMVADATASET:
                    // VaDefault returns one row, the first posting date within the period picked
                    // in DynPeriod, taken with head. Its ParameterValue turns a dd-MM-yyyy caption
                    // into yyyy-MM-dd plus T00:00:00 through Right, Mid and Left before DateValue.
                    str = "" +
"<DataSet Name=\"VaDefault\">\r\n" +
"    <Query>\r\n" +
"        <DataSourceName>DataSource1</DataSourceName>\r\n" +
"        <QueryParameters>\r\n" +
"            <QueryParameter Name=\"DynPeriod\">\r\n" +
"                <Value>=Parameters!DynPeriod.Value</Value>\r\n" +
"                <rd:UserDefined>true</rd:UserDefined>\r\n" +
"            </QueryParameter>\r\n" +
"        </QueryParameters>\r\n" +
"        <CommandText>\r\n" + 
"WITH\r\n" +
"MEMBER [Measures].[ParameterCaption] AS [Posting Period].[Posting Date].CURRENTMEMBER.MEMBER_CAPTION\r\n" +
"MEMBER [Measures].[ParameterValue] AS DateValue(Right([Posting Period].[Posting Date].CURRENTMEMBER.MEMBER_CAPTION, 4) + Mid([Posting Period].[Posting Date].CURRENTMEMBER.MEMBER_CAPTION, 3, 4) + Left([Posting Period].[Posting Date].CURRENTMEMBER.MEMBER_CAPTION, 2) + \"T00:00:00\")\r\n" +
"MEMBER [Measures].[ParameterLevel] AS [Posting Period].[Posting Date].CURRENTMEMBER.LEVEL.ORDINAL\r\n" +
"SELECT\r\n" +
"{[Measures].[ParameterCaption], [Measures].[ParameterValue], [Measures].[ParameterLevel]}\r\n" +
"ON COLUMNS ,\r\n" +
"{\r\n" +
"head([Posting Period].[Posting Date].[Posting Date].members)\r\n" +
"}\r\n" +
"ON ROWS\r\n" +
"FROM (\r\n" +
"SELECT (\r\n" +
"STRTOSET(\"[Posting Period]\" +\r\n" +
"iif(left(@DynPeriod, 16) = \"[Dynamic Month].\", \".[Dynamic Month].\",\r\n" +
"iif(left(@DynPeriod, 15) = \"[Dynamic Week].\", \".[Dynamic Week].\",\r\n" +
"iif(left(@DynPeriod, 14) = \"[Dynamic Day].\", \".[Dynamic Day].\",\r\n" +
"\"\"))) + @DynPeriod, CONSTRAINED)\r\n" +
")\r\n" +
"ON COLUMNS\r\n" +
"FROM [Logistics])\r\n" +
"        </CommandText>\r\n" +
"    </Query>\r\n" +
"    <Fields>\r\n" +
"        <Field Name=\"ParameterValue\">\r\n" +
"            <DataField>&lt;?xml version=\"1.0\" encoding=\"utf-8\"?&gt;&lt;Field xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\" xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xsi:type=\"Measure\" UniqueName=\"[Measures].[ParameterValue]\" /&gt;</DataField>\r\n" +
"            <rd:UserDefined>true</rd:UserDefined>\r\n" +
"        </Field>\r\n" +
"    </Fields>\r\n" +
"</DataSet>\r\n";
                    break;
                case GenerateType.DATUMTMDATASET:
                    // Same as VaDefault, except that tail returns the last posting date of the
                    // period.
                    str = "" +
"<DataSet Name=\"TmDefault\">\r\n" +
"    <Query>\r\n" +
"        <DataSourceName>DataSource1</DataSourceName>\r\n" +
"        <QueryParameters>\r\n" +
"            <QueryParameter Name=\"DynPeriod\">\r\n" +
"                <Value>=Parameters!DynPeriod.Value</Value>\r\n" +
"                <rd:UserDefined>true</rd:UserDefined>\r\n" +
"            </QueryParameter>\r\n" +
"        </QueryParameters>\r\n" +
"        <CommandText>\r\n" +
"WITH\r\n" +
"MEMBER [Measures].[ParameterCaption] AS [Posting Period].[Posting Date].CURRENTMEMBER.MEMBER_CAPTION\r\n" +
"MEMBER [Measures].[ParameterValue] AS DateValue(Right([Posting Period].[Posting Date].CURRENTMEMBER.MEMBER_CAPTION, 4) + Mid([Posting Period].[Posting Date].CURRENTMEMBER.MEMBER_CAPTION, 3, 4) + Left([Posting Period].[Posting Date].CURRENTMEMBER.MEMBER_CAPTION, 2) + \"T00:00:00\")\r\n" +
"MEMBER [Measures].[ParameterLevel] AS [Posting Period].[Posting Date].CURRENTMEMBER.LEVEL.ORDINAL\r\n" +
"SELECT\r\n" +
"{[Measures].[ParameterCaption], [Measures].[ParameterValue], [Measures].[ParameterLevel]}\r\n" +
"ON COLUMNS ,\r\n" +
"{\r\n" +
"tail([Posting Period].[Posting Date].[Posting Date].members)\r\n" +
"}\r\n" +
"ON ROWS\r\n" +
"FROM (\r\n" +
"SELECT (\r\n" +
"STRTOSET(\"[Posting Period]\" +\r\n" +
"iif(left(@DynPeriod, 16) = \"[Dynamic Month].\", \".[Dynamic Month].\",\r\n" +
"iif(left(@DynPeriod, 15) = \"[Dynamic Week].\", \".[Dynamic Week].\",\r\n" +
"iif(left(@DynPeriod, 14) = \"[Dynamic Day].\", \".[Dynamic Day].\",\r\n" +
"\"\"))) + @DynPeriod, CONSTRAINED)\r\n" +
")\r\n" +
"ON COLUMNS\r\n" +
"FROM [Logistics])\r\n" +
"        </CommandText>\r\n" +
"     </Query>\r\n" +
"    <Fields>\r\n" +
"        <Field Name=\"ParameterValue\">\r\n" +
"            <DataField>&lt;?xml version=\"1.0\" encoding=\"utf-8\"?&gt;&lt;Field xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\" xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xsi:type=\"Measure\" UniqueName=\"[Measures].[ParameterValue]\" /&gt;</DataField>\r\n" +
"            <rd:UserDefined>true</rd:UserDefined>\r\n" +
"        </Field>\r\n" +
"    </Fields>\r\n" +
"</DataSet>\r\n";
                    break;
            }
            return str;
        }
        
        /// <summary>
        /// Appends the TmDefault, VaDefault and DynPeriod datasets, in that order, to the end of
        /// DataSets. Without a DataSets element nothing happens, and existing datasets with the
        /// same names are not checked.
        /// </summary>
        internal void AddSubscriptionDataSets()
        {
            string str;
            XPathNavigator nav = Navigator.SelectSingleNode("//d:DataSets", manager);
            if (nav != null)
            {
                str = GenerateString(GenerateType.DATUMTMDATASET, string.Empty);
                nav.AppendChild(str);
                str = GenerateString(GenerateType.DATUMVADATASET, string.Empty);
                nav.AppendChild(str);
                str = GenerateString(GenerateType.PERIODDYNDATASET, string.Empty);
                nav.AppendChild(str);
            }
        }

        /// <summary>
        /// Adds FilterDynPeriod and DynPeriod ahead of the existing parameters, and turns the date
        /// parameters into hidden ones whose defaults come from VaDefault or TmDefault. The two new
        /// parameters are added only when at least one parameter already exists.
        /// </summary>
        internal void AddAndChangeReportParameters()
        {
            string str;
            XPathNavigator nav = Navigator.SelectSingleNode("//d:ReportParameters", manager);
            if (nav == null) return;
            if (nav.MoveToFirstChild())
            {
                str = GenerateString(GenerateType.FILTERDYN, string.Empty);
                // Both inserts go before the same original first parameter, so the final order is
                // FilterDynPeriod, DynPeriod, then the old parameters; DynPeriod's dataset reads
                // FilterDynPeriod, which thus comes earlier.
                nav.InsertBefore(str);
                str = GenerateString(GenerateType.PERIODDYN, string.Empty);
                nav.InsertBefore(str);
            }
            // Setting OuterXml replaces the node under the iterator, so after each replacement the
            // scan breaks and restarts with a fresh selection. Parameters already pointing at
            // their default dataset are skipped, so the loop ends after a pass with no change.
            bool changed = true;
            while (changed)
            {
                changed = false;
                XPathNodeIterator iterator = Navigator.Select("//d:ReportParameters/d:ReportParameter", manager);
                if (iterator != null)
                    while (iterator.MoveNext())
                    {
                        string parname = iterator.Current.GetAttribute("Name", "");
                        // Names are compared upper-cased: vadatum, DatumVA and DATUM1 count as the
                        // start date, and tmdatum, DatumTM and Datum2 as the end date. The new
                        // element keeps the original name through datum.
                        if (parname.ToUpper() == "VADATUM" || parname.ToUpper() == "DATUMVA" || parname.ToUpper() == "DATUM1" ||
                            parname.ToUpper() == "TMDATUM" || parname.ToUpper() == "DATUMTM" || parname.ToUpper() == "DATUM2")
                        {
                            if (parname.ToUpper() == "VADATUM" || parname.ToUpper() == "DATUMVA" || parname.ToUpper() == "DATUM1")
                            {
                                str = GenerateString(GenerateType.DATUMVA, parname);
                                if (iterator.Current.OuterXml.Contains("<DataSetName>VaDefault</DataSetName>"))
                                    continue;
                                iterator.Current.OuterXml = str;
                                changed = true;
                                break;
                            }
                            else
                            {
                                str = GenerateString(GenerateType.DATUMTM, parname);
                                if (iterator.Current.OuterXml.Contains("<DataSetName>TmDefault</DataSetName>"))
                                    continue;
                                iterator.Current.OuterXml = str;
                                changed = true;
                                break;
                            }
                        }
                    }
            }
        }
        internal void ModifyDataSetDynPeriod()
        {
            XPathNavigator nav = Navigator.SelectSingleNode("//d:DataSet[contains(@Name, 'DataSet1')]", manager);
            if (nav == null) return;
            // The new QueryParameter is appended only when QueryParameters exists; its Value
            // passes the report parameter on as =Parameters!DynPeriod.Value.
            XPathNavigator nav1 = nav.SelectSingleNode(".//d:QueryParameters", manager);
            if (nav1 != null)
            {
                // add query parameter xml structure
                XmlWriter writer = nav1.AppendChild();
                writer.WriteStartElement("QueryParameter");
                writer.WriteAttributeString("Name", "DynPeriod");
                writer.WriteElementString("Value", "=Parameters!DynPeriod.Value");
                writer.WriteElementString("rd", "UserDefined", null, "true");
                writer.WriteEndElement();
                writer.Flush();
                writer.Close();
            }
            XPathNavigator nav2 = nav.SelectSingleNode(".//d:CommandText", manager);
            if (nav2 != null)
            {
                // InnerXml is the escaped form of the query, so the edits below work on that text
                // and assign it back as InnerXml, which parses it again.
                string cmdtxt = nav2.InnerXml;
                if (cmdtxt.ToUpper().Contains("WHERE"))
                {
                    // wherepos is one position before the first WHERE, found case-insensitively,
                    // so the tail keeps the preceding character. All later searches run on that
                    // tail, and the untouched head is reattached at the end.
                    int wherepos = cmdtxt.ToUpper().IndexOf("WHERE") - 1;
                    string cmdtxt1 = cmdtxt.Substring(wherepos);
                    // When both the --@@Begin and --@@End [WHERE Posting Period] markers are
                    // present, the whole marked block, markers included, is replaced if it
                    // mentions [Posting Period].[Day].
                    int wherebegin = cmdtxt1.IndexOf("--@@Begin [WHERE Posting Period]");
                    int whereend = cmdtxt1.IndexOf("--@@End [WHERE Posting Period]");
                    if ((wherebegin != -1) && (whereend != -1))
                    {
                        whereend = whereend + "--@@End [WHERE Posting Period]".Length;
                        if (cmdtxt1.Substring(wherebegin, whereend - wherebegin).Contains("[Posting Period].[Day]"))
                        {
                            cmdtxt1 = cmdtxt1.Remove(wherebegin, whereend - wherebegin);
                            cmdtxt1 = cmdtxt1.Insert(wherebegin, " ( STRTOSET(@DynPeriod, CONSTRAINED) )\r\n");
                        }
                    }
                    else
                    {
                        // Without markers, the span from just after the first opening parenthesis
                        // up to the first ', IIF' is treated as the period filter and is replaced
                        // when it mentions the day level. The replacement goes in where ', IIF'
                        // now starts, which after the removal is the old span start.
                        wherebegin = cmdtxt1.IndexOf("(") + 1;
                        whereend = cmdtxt1.ToUpper().IndexOf(", IIF");
                        if (whereend != -1)
                        {
                            if (cmdtxt1.Substring(wherebegin, whereend - wherebegin).Contains("[Posting Period].[Day]"))
                            {
                                cmdtxt1 = cmdtxt1.Remove(wherebegin, whereend - wherebegin);
                                cmdtxt1 = cmdtxt1.Insert(cmdtxt1.ToUpper().IndexOf(", IIF"), " ( STRTOSET(@DynPeriod, CONSTRAINED) )\r\n");
                            }
                        }
                        else
                        {
                            // When there is no ', IIF', the STRTOSET tuple followed by a comma is
                            // put in front of the first IIF, and no day-level check is made.
                            wherebegin = cmdtxt1.ToUpper().IndexOf("IIF");
                            if (wherebegin != -1)
                                cmdtxt1 = cmdtxt1.Insert(wherebegin, " ( STRTOSET(@DynPeriod, CONSTRAINED) )\r\n, ");
                        }
                    }
                    cmdtxt = cmdtxt.Remove(wherepos);
                    cmdtxt = cmdtxt + cmdtxt1;
                    nav2.InnerXml = cmdtxt;
                }
            }
        }

        /// <summary>
        /// Makes the report's Code element carry a DateDefault function that returns today at
        /// midnight. The first existing DateDefault is cut out and a new one is added just before
        /// &lt;/Code&gt;; without a Code element, a new one is created directly after
        /// ReportParameters.
        /// </summary>
        internal void ModifyCode()
        {
            string str = "";
            XPathNavigator nav = Navigator.SelectSingleNode("//d:Code", manager);
            if (nav != null)
            {
                string Code = nav.OuterXml;
                if (Code.Contains("Function DateDefault")) {
                    int begin = Code.IndexOf("Function DateDefault");
                    // end is the index just past End Function, and the removal length end - begin
                    // + 2 also takes the two characters that follow it.
                    int end = Code.IndexOf("End Function", begin) + 12;
                    if (end - (begin - 1) >= 0)
                        Code = Code.Remove(begin, end - (begin - 1) + 1);
                }
                // The whitespace before </Code> decides the layout. By default a line break
                // precedes the new function; when a blank line already precedes the closing tag,
                // indented by zero, one or two spaces, no break is added and the insertion point
                // moves in front of that indentation. With tab appended, the closing tag ends up
                // indented by two spaces in each case.
                string closecode = "</Code>"; string tab = "  ";
                if (Code.IndexOf(closecode) >= 0)
                    str="\r\n";
                if (Code.IndexOf("\r\n\r\n" + closecode) >= 0)
                {
                    str = "";
                    closecode = "</Code>"; tab = "  ";
                }
                else if (Code.IndexOf("\r\n\r\n " + closecode) >= 0)
                {
                    str = "";
                    closecode = " </Code>"; tab = " ";
                }
                else if (Code.IndexOf("\r\n\r\n  " + closecode) >= 0)
                {
                    str = "";
                    closecode = "  </Code>"; tab = "";
                }
                // If the code ends with End Function directly against </Code>, one more break
                // separates the old function from the new one.
                if (Code.IndexOf("End Function</Code>") >= 0)
                    str += "\r\n";
                str += "Function DateDefault() As DateTime\r\n";
                // The VB expression rearranges today's date from dd-MM-yyyy to yyyy-MM-dd with
                // Right, Mid and Left and parses it with T00:00:00, giving midnight of the current
                // day.
                str += "  return DateTime.Parse(Right(Format(Now(), \"dd-MM-yyyy\"), 4) + Mid(Format(Now(), \"dd-MM-yyyy\"), 3, 4) + Left(Format(Now(), \"dd-MM-yyyy\"), 2) + \"T00:00:00\")\r\n";
                str += "End Function\r\n";
                str += tab;
                Code = Code.Insert(Code.IndexOf(closecode), str);
                nav.OuterXml = Code;
            }
            else
            {
                // With no Code element, a new one holding only DateDefault is inserted as the next
                // sibling of ReportParameters; without ReportParameters nothing is added.
                XPathNavigator nav1 = Navigator.SelectSingleNode("//d:ReportParameters", manager);
                if (nav1 != null)
                {
                    str += "<Code>\r\n";
                    str += "Function DateDefault() As DateTime\r\n";
                    str += "  return DateTime.Parse(Right(Format(Now(), \"dd-MM-yyyy\"), 4) + Mid(Format(Now(), \"dd-MM-yyyy\"), 3, 4) + Left(Format(Now(), \"dd-MM-yyyy\"), 2) + \"T00:00:00\")\r\n";
                    str += "End Function\r\n";
                    str += "</Code>";
                    nav1.InsertAfter(str);
                }
            }
        }

        /// <summary>
        /// Reworks the date parameters step by step with the navigator. The start date gets a
        /// default of today plus diffDag days, and the end date becomes a String parameter
        /// defaulted and limited to Code.DateDefault formatted as dd-MM-yyyy. DataSet1 and Actueel
        /// convert that string back to a date in their query parameters, and tablix rows drop the
        /// Format calls around it. Any exception stops the remaining steps and is shown in a
        /// message box; changes already made stay.
        /// </summary>
        internal void RptReplaceTmDatum(bool hidden, int diffDag)
        {
            string str = "";
            string str2 = "";
            try
            {
                MoveToRoot("Report");
                Navigator.MoveToFirstChild();
                str = Navigator.OuterXml;
                Navigator.ReplaceSelf(str);

                MoveToRoot();
                MoveToReportParameters();
                Navigator.MoveToFirstChild();
                do
                {
                    // Names are matched exactly as listed, case included, so DATUMVA in capitals,
                    // for instance, is not handled here.
                    if (Navigator.GetAttribute("Name", "") == "vadatum" ||
                        Navigator.GetAttribute("Name", "") == "DatumVA" ||
                        Navigator.GetAttribute("Name", "") == "Datumva" ||
                        Navigator.GetAttribute("Name", "") == "Datum1")
                    {
                        if (Navigator.MoveToChild("DefaultValue", Navigator.NamespaceURI))
                        {
                            // diffDag becomes part of the expression text: -7 gives =DateAdd("d",
                            // -7, ToDay()), seven days before today.
                            str = "<DefaultValue>\n<Values>\n<Value>=DateAdd(\"d\", " + diffDag.ToString() + ", ToDay())</Value>\n</Values>\n</DefaultValue>\n";
                            Navigator.ReplaceSelf(str);
                            // Climbs back to the ReportParameter so the next step works on the
                            // parameter, not on the new child.
                            MoveToRoot("ReportParameter");
                        }
                        // Hidden is appended as the last child without checking for an existing
                        // Hidden element; when DefaultValue was missing, the navigator is already
                        // on the parameter.
                        if (hidden)
                        {
                            str = "<Hidden>true</Hidden>\n";
                            Navigator.AppendChild(str);
                            MoveToRoot("ReportParameter");
                        }
                    }
                    if (Navigator.GetAttribute("Name", "") == "tmdatum" ||
                        Navigator.GetAttribute("Name", "") == "DatumTM" ||
                        Navigator.GetAttribute("Name", "") == "Datumtm" ||
                        Navigator.GetAttribute("Name", "") == "Datum2")
                    {
                        // DataType becomes String, matching the Format(...) text written below as
                        // the default and valid value.
                        if (Navigator.MoveToChild("DataType", Navigator.NamespaceURI))
                        {
                            str = "<DataType>String</DataType>";
                            Navigator.ReplaceSelf(str);
                            MoveToRoot("ReportParameter");
                        }
                        // An existing DefaultValue becomes the formatted date; without one, a
                        // DefaultValue holding =Code.DateDefault() is inserted after DataType.
                        if (Navigator.MoveToChild("DefaultValue", Navigator.NamespaceURI))
                        {
                            str = "<DefaultValue>\n<Values>\n<Value>=Format(Code.DateDefault(), \"dd-MM-yyyy\")</Value>\n</Values>\n</DefaultValue>\n";
                            Navigator.ReplaceSelf(str);
                            MoveToRoot("ReportParameter");
                        }
                        else if (Navigator.MoveToChild("DataType", Navigator.NamespaceURI))
                        {
                            str = "<DefaultValue>\n<Values>\n<Value>=Code.DateDefault()</Value>\n</Values>\n</DefaultValue>\n";
                            Navigator.InsertAfter(str);
                            MoveToRoot("ReportParameter");
                        }
                        // ValidValues is replaced, or added after DefaultValue, with one choice
                        // equal to the default, so the only valid value is that date. Its label
                        // uses d-MM-yyyy, which drops a leading zero on the day.
                        if (Navigator.MoveToChild("ValidValues", Navigator.NamespaceURI))
                        {
                            str = "<ValidValues>\n<ParameterValues>\n<ParameterValue>\n<Value>=Format(Code.DateDefault(), \"dd-MM-yyyy\")</Value>\n<Label>=Format(Code.DateDefault(), \"d-MM-yyyy\")</Label>\n</ParameterValue>\n</ParameterValues>\n</ValidValues>\n";
                            Navigator.ReplaceSelf(str);
                            MoveToRoot("ReportParameter");
                        }
                        else if (Navigator.MoveToChild("DefaultValue", Navigator.NamespaceURI))
                        {
                            str = "<ValidValues>\n<ParameterValues>\n<ParameterValue>\n<Value>=Format(Code.DateDefault(), \"dd-MM-yyyy\")</Value>\n<Label>=Format(Code.DateDefault(), \"d-MM-yyyy\")</Label>\n</ParameterValue>\n</ParameterValues>\n</ValidValues>\n";
                            Navigator.InsertAfter(str);
                            MoveToRoot("ReportParameter");
                        }
                        if (hidden)
                        {
                            str = "<Hidden>true</Hidden>\n";
                            Navigator.AppendChild(str);
                            MoveToRoot("ReportParameter");
                        }
                        // The scan stops at the first end-date parameter, so parameters after it,
                        // including a start-date parameter, are not visited.
                        break;
                    }
                } while (Navigator.MoveToNext());
                // In DataSet1, end-date query parameters get an expression that turns the
                // dd-MM-yyyy string back into a date by reordering it to yyyy-MM-dd before
                // DateValue, reading the value through Parameters("name").Value.
                MoveToRoot();
                MoveToDataSets();
                MoveToDataSet("DataSet1");
                Navigator.MoveToChild("Query",Navigator.NamespaceURI);
                Navigator.MoveToChild("QueryParameters", Navigator.NamespaceURI);
                Navigator.MoveToChild("QueryParameter", Navigator.NamespaceURI);
                string str1;
                do
                {
                    if (Navigator.GetAttribute("Name", "") == "tmdatum" ||
                        Navigator.GetAttribute("Name", "") == "DatumTM" ||
                        Navigator.GetAttribute("Name", "") == "Datumtm" ||
                        Navigator.GetAttribute("Name", "") == "Datum2")
                    {
                        str1 = Navigator.GetAttribute("Name", "");
                        if (Navigator.MoveToChild("Value", Navigator.NamespaceURI))
                        {
                            str = "<Value>=DateValue(Right(Parameters(\"" + str1 + "\").Value, 4) + Mid(Parameters(\"" + str1 + "\").Value, 3, 4) + Left(Parameters(\"" + str1 + "\").Value, 2) + \"T00:00\")</Value>";
                            Navigator.ReplaceSelf(str);
                            MoveToRoot("ReportParameter");
                        }
                    }
                } while (Navigator.MoveToNext());
                MoveToRoot();
                MoveToDataSets();
                MoveToDataSet("DataSet1");
                Navigator.MoveToChild("CommandText", Navigator.NamespaceURI);
                str = Navigator.OuterXml;
                Navigator.ReplaceSelf(str);
                MoveToRoot();

                // In each item under Body's ReportItems that mentions a formatted end-date
                // parameter, every TablixRow containing one has the Format wrapper removed,
                // because the parameter now already holds formatted text.
                MoveToBody();
                Navigator.MoveToChild("ReportItems", Navigator.NamespaceURI);
                if (Navigator.MoveToChild("Tablix", Navigator.NamespaceURI))
                {
                    do
                    {
                        if (Navigator.OuterXml.Contains("Format(Parameters!tmdatum.Value") ||
                            Navigator.OuterXml.Contains("Format(Parameters!DatumTM.Value") ||
                            Navigator.OuterXml.Contains("Format(Parameters!Datumtm.Value") ||
                            Navigator.OuterXml.Contains("Format(Parameters!Datum2.Value"))
                        {
                            Navigator.MoveToChild("TablixBody", Navigator.NamespaceURI);
                            Navigator.MoveToChild("TablixRows", Navigator.NamespaceURI);
                            Navigator.MoveToChild("TablixRow", Navigator.NamespaceURI);
                            do
                            {
                                if (Navigator.OuterXml.Contains("Format(Parameters!tmdatum.Value") ||
                                    Navigator.OuterXml.Contains("Format(Parameters!DatumTM.Value") ||
                                    Navigator.OuterXml.Contains("Format(Parameters!Datumtm.Value") ||
                                    Navigator.OuterXml.Contains("Format(Parameters!Datum2.Value"))
                                {
                                    // Sixteen literal replacements cover four names times two
                                    // formats, dd-MM-yyyy and d-MM-yyyy, times two spacings after
                                    // the comma; any other spelling is left as it is.
                                    str = Navigator.OuterXml;
                                    str2 = "Format(Parameters!tmdatum.Value,\"dd-MM-yyyy\")";
                                    str = str.Replace(str2, "Parameters!tmdatum.Value");
                                    str2 = "Format(Parameters!tmdatum.Value,\"d-MM-yyyy\")";
                                    str = str.Replace(str2, "Parameters!tmdatum.Value");
                                    str2 = "Format(Parameters!tmdatum.Value, \"dd-MM-yyyy\")";
                                    str = str.Replace(str2, "Parameters!tmdatum.Value");
                                    str2 = "Format(Parameters!tmdatum.Value, \"d-MM-yyyy\")";
                                    str = str.Replace(str2, "Parameters!tmdatum.Value");
                                    str2 = "Format(Parameters!DatumTM.Value,\"dd-MM-yyyy\")";
                                    str = str.Replace(str2, "Parameters!DatumTM.Value");
                                    str2 = "Format(Parameters!DatumTM.Value,\"d-MM-yyyy\")";
                                    str = str.Replace(str2, "Parameters!DatumTM.Value");
                                    str2 = "Format(Parameters!DatumTM.Value, \"dd-MM-yyyy\")";
                                    str = str.Replace(str2, "Parameters!DatumTM.Value");
                                    str2 = "Format(Parameters!DatumTM.Value, \"d-MM-yyyy\")";
                                    str = str.Replace(str2, "Parameters!DatumTM.Value");
                                    str2 = "Format(Parameters!Datumtm.Value,\"dd-MM-yyyy\")";
                                    str = str.Replace(str2, "Parameters!Datumtm.Value");
                                    str2 = "Format(Parameters!Datumtm.Value,\"d-MM-yyyy\")";
                                    str = str.Replace(str2, "Parameters!Datumtm.Value");
                                    str2 = "Format(Parameters!Datumtm.Value, \"dd-MM-yyyy\")";
                                    str = str.Replace(str2, "Parameters!Datumtm.Value");
                                    str2 = "Format(Parameters!Datumtm.Value, \"d-MM-yyyy\")";
                                    str = str.Replace(str2, "Parameters!Datumtm.Value");
                                    str2 = "Format(Parameters!Datum2.Value,\"dd-MM-yyyy\")";
                                    str = str.Replace(str2, "Parameters!Datum2.Value");
                                    str2 = "Format(Parameters!Datum2.Value,\"d-MM-yyyy\")";
                                    str = str.Replace(str2, "Parameters!Datum2.Value");
                                    str2 = "Format(Parameters!Datum2.Value, \"dd-MM-yyyy\")";
                                    str = str.Replace(str2, "Parameters!Datum2.Value");
                                    str2 = "Format(Parameters!Datum2.Value, \"d-MM-yyyy\")";
                                    str = str.Replace(str2, "Parameters!Datum2.Value");
                                    Navigator.ReplaceSelf(str);
                                }
                            } while (Navigator.MoveToNext());
                            // Climbs back to the Tablix so MoveToNext continues with the next
                            // report item.
                            MoveToRoot("Tablix");
                        }
                    } while (Navigator.MoveToNext());
                }

                // Applies the same query-parameter conversion as for DataSet1 to the Actueel
                // dataset.
                MoveToRoot();
                MoveToDataSets();
                MoveToDataSet("Actueel");
                Navigator.MoveToChild("Query", Navigator.NamespaceURI);
                Navigator.MoveToChild("QueryParameters", Navigator.NamespaceURI);
                Navigator.MoveToChild("QueryParameter", Navigator.NamespaceURI);
                do
                {
                    if (Navigator.GetAttribute("Name", "") == "tmdatum" ||
                        Navigator.GetAttribute("Name", "") == "DatumTM" ||
                        Navigator.GetAttribute("Name", "") == "Datumtm" ||
                        Navigator.GetAttribute("Name", "") == "Datum2")
                    {
                        str1 = Navigator.GetAttribute("Name", "");
                        if (Navigator.MoveToChild("Value", Navigator.NamespaceURI))
                        {
                            str = "<Value>=DateValue(Right(Parameters(\"" + str1 + "\").Value, 4) + Mid(Parameters(\"" + str1 + "\").Value, 3, 4) + Left(Parameters(\"" + str1 + "\").Value, 2) + \"T00:00\")</Value>";
                            Navigator.ReplaceSelf(str);
                            MoveToRoot("ReportParameter");
                        }
                    }
                } while (Navigator.MoveToNext());
                MoveToRoot();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Sets ARTGRP to the last name in LAAGSTE_ARTSTRUCT that occurs inside some DataSet field
        /// name, trying Artikelgroep first and Categorie last. With fields containing only Subgroep
        /// and Sector, ARTGRP becomes Subgroep; when no name occurs, ARTGRP keeps its value.
        /// SetDataSetFields and ModifyBody read ARTGRP, so when this runs first they rewrite the
        /// level found here.
        /// </summary>
        internal void ScanLaagsteArtikelgroep()
        {
            for (int ct = LAAGSTE_ARTSTRUCT.Length - 1; ct >= 0; ct--)
            {
                string fldtype = LAAGSTE_ARTSTRUCT[ct];
                // contains() matches substrings, so a field named SubgroepCode counts for
                // Subgroep; only fields directly under a DataSet's Fields are examined.
                string fldpath = String.Format("//d:DataSets/d:DataSet/d:Fields/d:Field[contains(@Name, \"{0}\")]", fldtype);
                XPathNodeIterator node = Navigator.Select(fldpath, manager);
                if (node != null)
                    if (node.MoveNext())
                    {
                        ARTGRP = fldtype;
                        return;
                    }
            }
        }
    }
}
