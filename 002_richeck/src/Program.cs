/*
 * Console tool, started through a connection dialog, that works on Analysis Services metadata in
 * one of two modes. In merge mode it walks the static source database db and copies into mergedb
 * each data source view, table, computed column, dimension part, cube part and MDX calculation
 * that mergedb lacks, then saves mergedb unless a prescan was asked for. In check mode it opens an
 * ADOMD connection and reports key and name columns whose sizes differ from the Logistics data
 * source view. It then builds an upper-case list of field captions and their visibility from the
 * Logistics cube, and tests the cubefield elements (and optionally filter values) of XML reports
 * under a chosen folder against that list or with an MDX query. InitFields must run before the
 * reports are checked, and results from all reports are gathered in two shared dictionaries for
 * the closing summary.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Collections.ObjectModel;
using System.IO;
using System.Diagnostics;
using System.Windows.Forms;
using System.Data;
using System.Data.SqlClient;
using System.Data.OleDb;
using System.Xml;
using System.Xml.XPath;
using Microsoft.AnalysisServices.AdomdClient;
using Microsoft.AnalysisServices;
using System.Data.SqlTypes;
using Dimension = Microsoft.AnalysisServices.Dimension;
using Hierarchy = Microsoft.AnalysisServices.Hierarchy;
using Level = Microsoft.AnalysisServices.Level;
using Measure = Microsoft.AnalysisServices.Measure;
using Trace = System.Diagnostics.Trace;

namespace richeck
{
    /// <summary>
    /// All state lives in static fields shared by the merge and check paths, so the methods below
    /// talk to each other through these fields rather than through arguments and return values.
    /// </summary>
    class Program
    {
        /// <summary>
        /// One calculated member found by ScanScript: name is the upper-case member name with
        /// brackets, dots, CURRENTCUBE and MEASURES removed, and text is the whole statement as
        /// written, from CREATE MEMBER through its closing semicolon.
        /// </summary>
        public class Calc
        {
            public string name;
            public string text;

            public Calc()
            {
            }

            public Calc(string n, string t)
            {
                name = n;
                text = t;
            }
        }

        public static Server server = new Server();
        /// <summary>
        /// Source database for both modes: Merge reads its objects, and CheckColumns and InitFields
        /// index it by "Logistics", so it has to hold that data source view and cube before the
        /// check path runs.
        /// </summary>
        public static Database db = new Database();
        /// <summary>
        /// Target of Merge: objects missing here are cloned in from db, and it is the only database
        /// Merge writes back to the server.
        /// </summary>
        public static Database mergedb = new Database();

        /// <summary>
        /// Replaced in Main by a connection built from the dialog values; CheckField sends its MDX
        /// queries over it, so it must be open before any report is checked.
        /// </summary>
        public static AdomdConnection connection = new AdomdConnection();
        /// <summary>
        /// Upper-case captions of every measure, calculated member, attribute, hierarchy and level
        /// in the Logistics cube; CheckField tests membership with a linear search, and the same
        /// caption may appear more than once.
        /// </summary>
        public static StringCollection fields = new StringCollection();
        /// <summary>
        /// Upper-case caption to visibility for measures, calculated members and attributes; the
        /// first entry for a caption wins, and hierarchies and levels are never added, so they are
        /// never reported as invisible.
        /// </summary>
        public static Dictionary<string, bool> fieldsVisible = new Dictionary<string, bool>();
        /// <summary>
        /// Used as sets: the bool values are always false and only the upper-case keys matter, so
        /// each field appears once in the summary however many reports use it.
        /// </summary>
        public static Dictionary<string, bool> results_invisible = new Dictionary<string, bool>();
        public static Dictionary<string, bool> results_not_present = new Dictionary<string, bool>();
        /// <summary>
        /// Full paths of the XML reports found under the chosen folder, in the order
        /// GetXmlReportsRecursive walks the tree.
        /// </summary>
        public static StringCollection xmlreports = new StringCollection();

        /// <summary>
        /// MDX used by CheckField to test that a member or expression resolves in the Logistics
        /// cube; the field text goes between the braces, so [Product].[Color].&amp;[5] gives select
        /// {[Product].[Color].&amp;[5]} on 0 from [Logistics].
        /// </summary>
        const string mdx_member_present_fmt = "select {0} on 0 from [Logistics]";

        /// <summary>
        /// Copied from the dialog; when true, CheckXmlReport also sends every filter/value element
        /// to the server as an MDX query.
        /// </summary>
        public static bool checkvalues = false;

        /// <summary>
        /// Windows Forms dialogs and message boxes need a single-threaded apartment, which this
        /// attribute gives the main thread.
        /// </summary>
        [STAThreadAttribute]
        static void Main(string[] args)
        {
            // Any exception that escapes the steps below, including a failed connection or a
            // missing Logistics cube, ends the run with a message box instead of an unhandled
            // crash.
            try
            {
                ConnectDlg dlg = new ConnectDlg();
                // Cancelling the dialog ends the program without any console output.
                if (dlg.ShowDialog() != DialogResult.OK)
                {
                    return;
                }
                checkvalues = dlg.checkvalues;

                // Merge mode returns straight after Merge, so no ADOMD connection is opened and no
                // reports are scanned; the prescan box decides whether Merge saves to the server.
                if (dlg.checkBoxMerge.CheckState == CheckState.Checked)
                {
                    Merge(dlg.server, dlg.db, dlg.mergedb, (dlg.checkBoxPrescan.CheckState == CheckState.Checked));
                    return;
                }

                // A folder that does not exist is cleared and skipped, so xmlreports stays empty
                // and only the column and field scans run, followed by the summary.
                if (!Directory.Exists(dlg.textBoxFolder.Text))
                {
                    dlg.textBoxFolder.Text = "";
                }
                else
                {
                    GetXmlReportsRecursive(dlg.textBoxFolder.Text);
                }

                string str_datasource = dlg.server;
                string str_db = dlg.db;
                string str_protection_level = @"Pkt Privacy";
                // ToUpper makes the test case-insensitive, so any data source text containing http
                // in any case gets the Connect protection level instead of packet privacy.
                if (str_datasource.ToUpper().Contains("HTTP"))
                {
                    // it's a connection through HTTP
                    str_protection_level = @"Connect";
                }
                // Built by plain concatenation, so the server and database names from the dialog
                // go into the string as typed; only Initial Catalog, Data Source and Protection
                // Level vary between runs.
                string connstr =
                    "Provider=MSOLAP;" +
                    "Cache Authentication=False;" +
                    "Persist Security Info=True;" +
                    "User ID='';" +
                    "Initial Catalog=" + str_db +
                    ";Data Source=" + str_datasource +
                    ";Impersonation Level=Impersonate;" +
                    "Location=;" +
                    "Mode=ReadWrite;" +
                    "Protection Level=" + str_protection_level + ";" +
                    "Auto Synch Period=20000;" +
                    "Default Isolation Mode=0;" +
                    "Default MDX Visual Mode=0;" +
                    "MDX Compatibility=0;" +
                    "MDX Unique Name Style=0;" +
                    "Non Empty Threshold=0;" +
                    "SQLQueryMode=Calculated;" +
                    "Safety Options=2;" +
                    "Secured Cell Value=0;" +
                    "SQL Compatibility=0;" +
                    "Compression Level=0;" +
                    "Real Time Olap=False;" +
                    "Packet Size=4096";
                connection = new AdomdConnection(connstr);
                // Opened once and left open for the rest of the run, since CheckField reuses it
                // for every value query.
                connection.Open();

                // CheckColumns only prints size mismatches; it does not touch fields or the result
                // dictionaries.
                CheckColumns();

                // Must run before the report loop, since CheckField compares report fields against
                // the fields and fieldsVisible collections filled here.
                InitFields();

                // Becomes true when at least one report has a field that is not present; fields
                // that are only invisible do not set it.
                bool moeilijk = false;
                results_invisible.Clear();
                results_not_present.Clear();
                // Every report is checked even after a missing field is found, so the summary
                // covers all of them.
                foreach (string file in xmlreports)
                {
                    if (CheckXmlReport(file))
                    {
                        moeilijk = true;
                    }
                }

                Console.WriteLine();
                Console.WriteLine("Summary:");
                Console.WriteLine("--------");
                foreach (KeyValuePair<string, bool> item in results_invisible)
                {
                    Console.WriteLine("Invisible   --> " + item.Key);
                }
                foreach (KeyValuePair<string, bool> item in results_not_present)
                {
                    Console.WriteLine("NOT present --> " + item.Key);
                }
                // Printed only when no report had a missing field, even if some fields were listed
                // as invisible above.
                if (!moeilijk)
                {
                    Console.WriteLine("All fields are present.");
                }
            }
            catch (Exception ex)
            {
                // Only the exception message is shown; the console keeps whatever was printed
                // before the failure.
                MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Copies into mergedb every object of the static db that mergedb lacks, in four passes:
        /// refresh mergedb's data source view tables from their sources, then compare data source
        /// views, dimensions and cubes. Objects are matched by ID, translations by language and
        /// calculations by normalized name; objects already present are never overwritten. Each
        /// failure is printed and skipped, so one bad object does not stop the merge. The server is
        /// changed only at the end, and only when something was added and prescan is false.
        /// </summary>
        static void Merge(string str_server, string str_db, string str_mergedb, bool prescan)
        {
            // Set whenever an addition is announced, including when the Add call itself threw,
            // since the flag is set after the catch.
            bool update = false;

            Console.WriteLine("Refreshing DataSourceViews ...");
            // First pass refreshes the existing tables of mergedb's views from their live sources,
            // so columns added to the source tables appear in mergedb before db's views are
            // compared with it.
            foreach (DataSourceView view in mergedb.DataSourceViews)
            {
                try
                {
                    // connect to the underlying OLEDB source
                    OleDbConnection conn = new OleDbConnection();
                    // The OLE DB connection string comes from the view's own data source, so each
                    // view is read from wherever its data source points.
                    conn.ConnectionString = view.DataSource.ConnectionString;
                    conn.Open();

                    // Iterating a clone lets FillSchema below add to view.Schema without changing
                    // the table collection being enumerated.
                    DataSet schema = view.Schema.Clone();
                    foreach (DataTable tbl in schema.Tables)
                    {
                        // Tables without a DbTableName property have no database object to query
                        // and are skipped.
                        if (tbl.ExtendedProperties["DbTableName"] == null) continue;

                        string tablename = (string)tbl.ExtendedProperties["DbTableName"];

                        // Closing brackets are doubled so the name stays one bracketed identifier:
                        // a]b becomes [a]]b].
                        string selstr = "select * from [" + tablename.Replace("]", "]]") + "]";
                        OleDbDataAdapter adapter = new OleDbDataAdapter(selstr, conn);
                        // The adapter's default result table, named Table, is mapped to dbo_ plus
                        // the table name, so FillSchema merges the columns into the DSV table of
                        // that name; for Orders the query is select * from [Orders] and the target
                        // table dbo_Orders.
                        adapter.TableMappings.Add("Table", "dbo_" + tablename);
                        // SchemaType.Mapped applies the mapping above; FillSchema reads only the
                        // column layout and fetches no rows.
                        adapter.FillSchema(view.Schema, SchemaType.Mapped);
                        tbl.AcceptChanges();

                    }
                    conn.Close();
                }
                catch (Exception ex)
                {
                    // A failing view prints its error and name, and the loop goes on with the next
                    // view.
                    Console.WriteLine(ex.Message);
                    Console.WriteLine("DataSourceView: [" + view.Name + "]");
                }
            }

            Console.WriteLine("Scanning DataSourceViews ...");
            // Second pass: each view of db is either cloned whole into mergedb or compared table
            // by table with mergedb's view of the same ID.
            foreach (DataSourceView view in db.DataSourceViews)
            {
                try
                {
                    // Views are matched by ID; a view missing from mergedb is cloned with all its
                    // tables and columns, so none of the table checks below apply to it.
                    if (!mergedb.DataSourceViews.Contains(view.ID))
                    {
                        try
                        {
                            mergedb.DataSourceViews.Add(view.Clone());
                        }
                        catch (Exception ex)
                        {
                            Console.WriteLine(ex.Message);
                        }
                        Console.WriteLine("Add DataSourceView [{0}]", view.Name);
                        update = true;
                    }
                    else
                    {
                        // connect to the underlying OLEDB source
                        OleDbConnection conn = new OleDbConnection();
                        conn.ConnectionString = view.DataSource.ConnectionString;
                        conn.Open();
                        
                        // Tables are taken from a clone of db's schema and looked up by TableName
                        // in mergedb's copy of the same view.
                        DataSet schema = view.Schema.Clone();
                        foreach (DataTable tbl in schema.Tables)
                        {
                            try
                            {
                                // A table is new when mergedb's view has no table of the same
                                // name; otherwise its columns are compared in the else branch.
                                if (!mergedb.DataSourceViews[view.ID].Schema.Tables.Contains(tbl.TableName))
                                {
                                    // tables
                                    string tablename = (string)tbl.ExtendedProperties["DbTableName"];
                                    // Only tables with a DbTableName are created; others are
                                    // passed over without a message.
                                    if (tablename != null)
                                    {
                                        // The new table is named dbo_ plus DbTableName and gets
                                        // the extended properties that tie a DSV table to a
                                        // database object: type View, schema dbo, the object name
                                        // and a friendly name equal to it.
                                        DataTable newtbl = mergedb.DataSourceViews[view.ID].Schema.Tables.Add("dbo_" + tablename);
                                        newtbl.ExtendedProperties.Add("TableType", "View");
                                        newtbl.ExtendedProperties.Add("DbSchemaName", "dbo");
                                        newtbl.ExtendedProperties.Add("DbTableName", tablename);
                                        newtbl.ExtendedProperties.Add("FriendlyName", tablename);

                                        string selstr = "select * from [" + tablename.Replace("]", "]]") + "]";
                                        OleDbDataAdapter adapter = new OleDbDataAdapter(selstr, conn);
                                        adapter.TableMappings.Add("Table", "dbo_" + tablename);
                                        // FillSchema fills the columns of the new, still empty
                                        // table from the source query through the same
                                        // Table-to-dbo_ mapping.
                                        adapter.FillSchema(mergedb.DataSourceViews[view.ID].Schema, SchemaType.Mapped);
                                        newtbl.AcceptChanges();
                                        Console.WriteLine("Add DataSourceView Table [{0}]", tbl.TableName);
                                        update = true;
                                    }
                                }
                                else
                                {
                                    // columns within existing tables
                                    foreach (DataColumn col in tbl.Columns)
                                    {
                                        try
                                        {
                                            // Only columns missing from mergedb's table are looked
                                            // at, and of those only computed ones, marked by a
                                            // ComputedColumnExpression property, are copied; plain
                                            // columns come from the source schema in the first
                                            // pass.
                                            if (!mergedb.DataSourceViews[view.ID].Schema.Tables[tbl.TableName].Columns.Contains(col.ColumnName))
                                            {
                                                string computedExpression = (string)col.ExtendedProperties["ComputedColumnExpression"];
                                                if (computedExpression != null)
                                                {
                                                    // A new DataColumn is built instead of adding col
                                                    // itself, since a column can belong to only one
                                                    // table; the four DSV extended properties are copied
                                                    // over by hand.
                                                    DataColumn newcol = new DataColumn(col.ColumnName, col.DataType, col.Expression, col.ColumnMapping);
                                                    newcol.ExtendedProperties.Add("IsLogical", col.ExtendedProperties["IsLogical"]);
                                                    newcol.ExtendedProperties.Add("DbColumnName", col.ExtendedProperties["DbColumnName"]);
                                                    newcol.ExtendedProperties.Add("Description", col.ExtendedProperties["Description"]);
                                                    newcol.ExtendedProperties.Add("ComputedColumnExpression", col.ExtendedProperties["ComputedColumnExpression"]);
                                                    try
                                                    {
                                                        mergedb.DataSourceViews[view.ID].Schema.Tables[tbl.TableName].Columns.Add(newcol);
                                                    }
                                                    catch (Exception ex)
                                                    {
                                                        Console.WriteLine(ex.Message);
                                                    }
                                                    Console.WriteLine("Add Computed DataColumn [{0}].[{1}]", tbl.TableName, col.ColumnName);
                                                    update = true;
                                                }
                                            }
                                        }
                                        catch (Exception ex)
                                        {
                                            // Prints the table, the column and, for computed
                                            // columns, the expression, then goes on with the next
                                            // column.
                                            Console.WriteLine(ex.Message);
                                            Console.WriteLine("Table: [" + tbl.TableName + "]");
                                            Console.WriteLine("ComputedColumn: [" + col.ColumnName + "]");
                                            if (col.ExtendedProperties["ComputedColumnExpression"] != null)
                                                Console.WriteLine("ComputedColumnExpression: " + col.ExtendedProperties["ComputedColumnExpression"]);
                                        }
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                // An error at table level skips the rest of that table's columns
                                // and goes on with the next table.
                                Console.WriteLine(ex.Message);
                                Console.WriteLine("Table: [" + tbl.TableName + "]");
                                Console.WriteLine(tbl.TableName);
                            }
                        }
                        conn.Close();
                    }
                }
                catch (Exception ex)
                {
                    // An error at view level, such as a failed connection, skips the rest of that
                    // view.
                    Console.WriteLine(ex.Message);
                }
            }

            Console.WriteLine("Scanning Dimensions ...");
            // The dimension header is printed lazily: firsttext is set for each dimension and
            // written once, before that dimension's first message, so dimensions with nothing to
            // report print nothing.
            bool firsttime = true;
            string firsttext = "";
            foreach (Dimension dim in db.Dimensions)
            {
                try
                {
                    firsttime = true;
                    firsttext = string.Format("DIMENSIE [{0}] ...", dim.Name);
                    // Dimensions are matched by ID; a missing one is cloned with all its
                    // attributes, hierarchies and translations, and nothing below is checked for
                    // it.
                    if (!mergedb.Dimensions.Contains(dim.ID))
                    {
                        try
                        {
                            mergedb.Dimensions.Add(dim.Clone());
                        }
                        catch (Exception ex)
                        {
                            Console.WriteLine(ex.Message);
                        }
                        if (firsttime)
                        {
                            firsttime = false;
                            Console.WriteLine();
                            Console.WriteLine(firsttext);
                        }
                        Console.WriteLine("Add [{0}]", dim.Name);
                        update = true;
                    }
                    else
                    {
                        // attributes
                        foreach (DimensionAttribute att in dim.Attributes)
                        {
                            // Attributes are matched by ID; a missing attribute is cloned, and its
                            // bindings are checked in the same pass below.
                            if (!mergedb.Dimensions[dim.ID].Attributes.Contains(att.ID))
                            {
                                try
                                {
                                    mergedb.Dimensions[dim.ID].Attributes.Add(att.Clone());
                                }
                                catch (Exception ex)
                                {
                                    if (firsttime)
                                    {
                                        firsttime = false;
                                        Console.WriteLine();
                                        Console.WriteLine(firsttext);
                                    }
                                    Console.WriteLine(ex.Message);
                                }
                                if (firsttime)
                                {
                                    firsttime = false;
                                    Console.WriteLine();
                                    Console.WriteLine(firsttext);
                                }
                                Console.WriteLine("Add [{0}].[{1}]", dim.Name, att.Name);
                                update = true;
                            }

                            // Each key column bound to a DSV column is checked against the data
                            // source view of mergedb's dimension; a missing table or column is
                            // only reported, never added.
                            foreach (DataItem key in att.KeyColumns)
                            {
                                if (key.Source is ColumnBinding)
                                {
                                    ColumnBinding col = (ColumnBinding)key.Source;

                                    // Parent of mergedb's attribute is mergedb's dimension, so the
                                    // lookup runs against the merge target's view, not db's.
                                    if (!mergedb.Dimensions[dim.ID].Attributes[att.ID].Parent.DataSourceView.Schema.Tables.Contains(col.TableID))
                                    {
                                        if (firsttime)
                                        {
                                            firsttime = false;
                                            Console.WriteLine();
                                            Console.WriteLine(firsttext);
                                        }
                                        Console.WriteLine("DataSourceView Table not found: [{0}]", col.TableID);
                                    }
                                    else if (!mergedb.Dimensions[dim.ID].Attributes[att.ID].Parent.DataSourceView.Schema.Tables[col.TableID].Columns.Contains(col.ColumnID))
                                    {
                                        if (firsttime)
                                        {
                                            firsttime = false;
                                            Console.WriteLine();
                                            Console.WriteLine(firsttext);
                                        }
                                        Console.WriteLine("DataSourceView Column not found: [{0}].[{1}]", col.TableID, col.ColumnID);
                                    }
                                }
                            }
                            // The name column is checked the same way when the attribute has one
                            // bound directly to a column.
                            if (att.NameColumn != null)
                            {
                                if (att.NameColumn.Source is ColumnBinding)
                                {
                                    ColumnBinding col = (ColumnBinding)att.NameColumn.Source;
                                    if (!mergedb.Dimensions[dim.ID].Attributes[att.ID].Parent.DataSourceView.Schema.Tables.Contains(col.TableID))
                                    {
                                        if (firsttime)
                                        {
                                            firsttime = false;
                                            Console.WriteLine();
                                            Console.WriteLine(firsttext);
                                        }
                                        Console.WriteLine("DataSourceView Table not found: [{0}]", col.TableID);
                                    }
                                    else if (!mergedb.Dimensions[dim.ID].Attributes[att.ID].Parent.DataSourceView.Schema.Tables[col.TableID].Columns.Contains(col.ColumnID))
                                    {
                                        if (firsttime)
                                        {
                                            firsttime = false;
                                            Console.WriteLine();
                                            Console.WriteLine(firsttext);
                                        }
                                        Console.WriteLine("DataSourceView Column not found: [{0}].[{1}]", col.TableID, col.ColumnID);
                                    }
                                }
                            }
                            // The value column follows the same rule: bound columns must exist in
                            // the merge target's view, or a message is printed.
                            if (att.ValueColumn != null)
                            {
                                if (att.ValueColumn.Source is ColumnBinding)
                                {
                                    ColumnBinding col = (ColumnBinding)att.ValueColumn.Source;
                                    if (!mergedb.Dimensions[dim.ID].Attributes[att.ID].Parent.DataSourceView.Schema.Tables.Contains(col.TableID))
                                    {
                                        if (firsttime)
                                        {
                                            firsttime = false;
                                            Console.WriteLine();
                                            Console.WriteLine(firsttext);
                                        }
                                        Console.WriteLine("DataSourceView Table not found: [{0}]", col.TableID);
                                    }
                                    else if (!mergedb.Dimensions[dim.ID].Attributes[att.ID].Parent.DataSourceView.Schema.Tables[col.TableID].Columns.Contains(col.ColumnID))
                                    {
                                        if (firsttime)
                                        {
                                            firsttime = false;
                                            Console.WriteLine();
                                            Console.WriteLine(firsttext);
                                        }
                                        Console.WriteLine("DataSourceView Column not found: [{0}].[{1}]", col.TableID, col.ColumnID);
                                    }
                                }
                            }
                        }

                        // hierarchies
                        foreach (Hierarchy hier in dim.Hierarchies)
                        {
                            // Hierarchies are matched by ID and cloned whole; their levels are not
                            // compared one by one.
                            if (!mergedb.Dimensions[dim.ID].Hierarchies.Contains(hier.ID))
                            {
                                try
                                {
                                    mergedb.Dimensions[dim.ID].Hierarchies.Add(hier.Clone());
                                }
                                catch (Exception ex)
                                {
                                    if (firsttime)
                                    {
                                        firsttime = false;
                                        Console.WriteLine();
                                        Console.WriteLine(firsttext);
                                    }
                                    Console.WriteLine(ex.Message);
                                }
                                if (firsttime)
                                {
                                    firsttime = false;
                                    Console.WriteLine();
                                    Console.WriteLine(firsttext);
                                }
                                Console.WriteLine("Add [{0}].[{1}]", dim.Name, hier.Name);
                                update = true;
                            }
                        }

                        // translations
                        foreach (Translation trans in dim.Translations)
                        {
                            // Translations are matched by Language, so a language already present
                            // keeps its caption even if db's caption differs.
                            if (!mergedb.Dimensions[dim.ID].Translations.Contains(trans.Language))
                            {
                                try
                                {
                                    mergedb.Dimensions[dim.ID].Translations.Add(trans.Clone());
                                }
                                catch (Exception ex)
                                {
                                    if (firsttime)
                                    {
                                        firsttime = false;
                                        Console.WriteLine();
                                        Console.WriteLine(firsttext);
                                    }
                                    Console.WriteLine(ex.Message);
                                }
                                if (firsttime)
                                {
                                    firsttime = false;
                                    Console.WriteLine();
                                    Console.WriteLine(firsttext);
                                }
                                Console.WriteLine("Add translation [{0}].[{1}]", dim.Name, trans.Caption);
                                update = true;
                            }
                        }

                        // attributerelationships
                        foreach (DimensionAttribute att in dim.Attributes)
                        {
                            // Relationships are keyed by AttributeID, the ID of the related
                            // attribute, so each pair of attributes is added at most once.
                            foreach (AttributeRelationship rel in att.AttributeRelationships)
                            {
                                if (!mergedb.Dimensions[dim.ID].Attributes[att.ID].AttributeRelationships.Contains(rel.AttributeID))
                                {
                                    try
                                    {
                                        mergedb.Dimensions[dim.ID].Attributes[att.ID].AttributeRelationships.Add(rel.Clone());
                                    }
                                    catch (Exception ex)
                                    {
                                        if (firsttime)
                                        {
                                            firsttime = false;
                                            Console.WriteLine();
                                            Console.WriteLine(firsttext);
                                        }
                                        Console.WriteLine(ex.Message);
                                    }
                                    if (firsttime)
                                    {
                                        firsttime = false;
                                        Console.WriteLine();
                                        Console.WriteLine(firsttext);
                                    }
                                    Console.WriteLine("Add AttributeRelationship [{0}].[{1}] --> [{2}]", dim.Name, att.Name, rel.Name);
                                    update = true;
                                }
                            }

                            if (!mergedb.Dimensions[dim.ID].Attributes.Contains(att.ID))
                            {
                                try
                                {
                                    mergedb.Dimensions[dim.ID].Attributes.Add(att.Clone());
                                }
                                catch (Exception ex)
                                {
                                    if (firsttime)
                                    {
                                        firsttime = false;
                                        Console.WriteLine();
                                        Console.WriteLine(firsttext);
                                    }
                                    Console.WriteLine(ex.Message);
                                }
                                if (firsttime)
                                {
                                    firsttime = false;
                                    Console.WriteLine();
                                    Console.WriteLine(firsttext);
                                }
                                Console.WriteLine("Add [{0}].[{1}]", dim.Name, att.Name);
                                update = true;
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // An error anywhere in one dimension skips the rest of that dimension and goes
                    // on with the next one.
                    if (firsttime)
                    {
                        firsttime = false;
                        Console.WriteLine();
                        Console.WriteLine(firsttext);
                    }
                    Console.WriteLine(ex.Message);
                }
            }

            Console.WriteLine();
            Console.WriteLine("Scanning Cubes ...");
            // Cubes are matched by ID; a missing cube is cloned whole, and existing ones are
            // compared part by part without the lazy header used for dimensions.
            foreach (Cube cube in db.Cubes)
            {
                if (!mergedb.Cubes.Contains(cube.ID))
                {
                    try
                    {
                        mergedb.Cubes.Add(cube.Clone());
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine(ex.Message);
                    }
                    Console.WriteLine("Add cube [{0}]", cube.Name);
                    update = true;
                }
                else
                {
                    // dimension usage
                    foreach (CubeDimension dim in cube.Dimensions)
                    {
                        try
                        {
                            // Cube dimensions are matched by ID; an existing one is compared by
                            // attributes, hierarchies and translations.
                            if (!mergedb.Cubes[cube.ID].Dimensions.Contains(dim.ID))
                            {
                                try
                                {
                                    mergedb.Cubes[cube.ID].Dimensions.Add(dim.Clone());
                                }
                                catch (Exception ex)
                                {
                                    Console.WriteLine(ex.Message);
                                }
                                Console.WriteLine("Add [{0}].[{1}]", cube.Name, dim.Name);
                                update = true;
                            }
                            else
                            {
                                foreach (CubeAttribute att in dim.Attributes)
                                {
                                    // Cube attributes are keyed by AttributeID, the ID of the
                                    // dimension attribute they refer to.
                                    if (!mergedb.Cubes[cube.ID].Dimensions[dim.ID].Attributes.Contains(att.AttributeID))
                                    {
                                        try
                                        {
                                            mergedb.Cubes[cube.ID].Dimensions[dim.ID].Attributes.Add(att.Clone());
                                        }
                                        catch (Exception ex)
                                        {
                                            Console.WriteLine(ex.Message);
                                        }
                                        Console.WriteLine("Add [{0}].[{1}].[{2}]", cube.Name, dim.Name, att.AttributeID);
                                        update = true;
                                    }
                                }
                                foreach (CubeHierarchy hier in dim.Hierarchies)
                                {
                                    // Cube hierarchies are keyed by HierarchyID, the ID of the
                                    // dimension hierarchy they refer to.
                                    if (!mergedb.Cubes[cube.ID].Dimensions[dim.ID].Hierarchies.Contains(hier.HierarchyID))
                                    {
                                        try
                                        {
                                            mergedb.Cubes[cube.ID].Dimensions[dim.ID].Hierarchies.Add(hier.Clone());
                                        }
                                        catch (Exception ex)
                                        {
                                            Console.WriteLine(ex.Message);
                                        }
                                        Console.WriteLine("Add [{0}].[{1}].[{2}]", cube.Name, dim.Name, hier.HierarchyID);
                                        update = true;
                                    }
                                }
                                foreach (Translation trans in dim.Translations)
                                {
                                    // As for dimensions, translations are matched by Language and
                                    // existing ones are left unchanged.
                                    if (!mergedb.Cubes[cube.ID].Dimensions[dim.ID].Translations.Contains(trans.Language))
                                    {
                                        try
                                        {
                                            mergedb.Cubes[cube.ID].Dimensions[dim.ID].Translations.Add(trans.Clone());
                                        }
                                        catch (Exception ex)
                                        {
                                            Console.WriteLine(ex.Message);
                                        }
                                        Console.WriteLine("Add [{0}].[{1}].[{2}]", cube.Name, dim.Name, trans.Caption);
                                        update = true;
                                    }
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            Console.WriteLine(ex.Message);
                        }
                    }

                    // measure groups
                    foreach (MeasureGroup grp in cube.MeasureGroups)
                    {
                        try
                        {
                            // Measure groups are matched by ID; an existing group is compared by
                            // measures and by dimension usage.
                            if (!mergedb.Cubes[cube.ID].MeasureGroups.Contains(grp.ID))
                            {
                                try
                                {
                                    mergedb.Cubes[cube.ID].MeasureGroups.Add(grp.Clone());
                                }
                                catch (Exception ex)
                                {
                                    Console.WriteLine(ex.Message);
                                }
                                Console.WriteLine("Add MeasureGroup [{0}].[{1}]", cube.Name, grp.Name);
                                update = true;
                            }
                            else
                            {
                                // measures
                                foreach (Measure mea in grp.Measures)
                                {
                                    // Measures are matched by ID and cloned whole, so a measure
                                    // already present keeps its own settings.
                                    if (!mergedb.Cubes[cube.ID].MeasureGroups[grp.ID].Measures.Contains(mea.ID))
                                    {
                                        try
                                        {
                                            mergedb.Cubes[cube.ID].MeasureGroups[grp.ID].Measures.Add(mea.Clone());
                                        }
                                        catch (Exception ex)
                                        {
                                            Console.WriteLine(ex.Message);
                                        }
                                        Console.WriteLine("Add Measure [{0}].[{1}].[{2}]", cube.Name, grp.Name, mea.Name);
                                        update = true;
                                    }
                                }

                                // dimensions
                                foreach (MeasureGroupDimension dim in grp.Dimensions)
                                {
                                    // Measure group dimensions are keyed by CubeDimensionID, so
                                    // each cube dimension is tied to the group at most once.
                                    if (!mergedb.Cubes[cube.ID].MeasureGroups[grp.ID].Dimensions.Contains(dim.CubeDimensionID))
                                    {
                                        try
                                        {
                                            mergedb.Cubes[cube.ID].MeasureGroups[grp.ID].Dimensions.Add(dim.Clone());
                                        }
                                        catch (Exception ex)
                                        {
                                            Console.WriteLine(ex.Message);
                                        }
                                        Console.WriteLine("Add MeasureGroupDimension [{0}].[{1}] --> [{2}]", cube.Name, grp.Name, dim.CubeDimensionID);
                                        update = true;
                                    }
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            Console.WriteLine(ex.Message);
                        }
                    }

                    // mdxscripts
                    foreach (MdxScript script in cube.MdxScripts)
                    {
                        // Scripts are matched by ID; a missing script is cloned, and an existing
                        // one is compared calculation by calculation.
                        if (!mergedb.Cubes[cube.ID].MdxScripts.Contains(script.ID))
                        {
                            try
                            {
                                mergedb.Cubes[cube.ID].MdxScripts.Add(script.Clone());
                            }
                            catch (Exception ex)
                            {
                                Console.WriteLine(ex.Message);
                            }
                            Console.WriteLine("Add MdxScript [{0}].[{1}]", cube.Name, script.Name);
                            update = true;
                        }
                        else
                        {
                            Console.WriteLine();
                            Console.Write("Scanning Calculations 1: ");
                            Collection<Calc> coll1 = new Collection<Calc>();
                            // Only the first command of each script is scanned, so calculations in
                            // later commands are neither compared nor copied.
                            ScanScript(script.Commands[0].Text, coll1);
                            Console.WriteLine();
                            Console.Write("Scanning Calculations 2: ");
                            Collection<Calc> coll2 = new Collection<Calc>();
                            ScanScript(mergedb.Cubes[cube.ID].MdxScripts[script.ID].Commands[0].Text, coll2);
                            Console.WriteLine();
                            Console.WriteLine();
                            // A calculation of db is missing when no calculation in mergedb's
                            // script has the same normalized name; CURRENTCUBE.[Measures].[Margin]
                            // and [MEASURES].[MARGIN] both give MARGIN and count as the same.
                            foreach (Calc calc1 in coll1)
                            {
                                bool found = false;
                                foreach (Calc calc2 in coll2)
                                {
                                    if (calc1.name == calc2.name)
                                    {
                                        found = true;
                                        break;
                                    }
                                }

                                if (!found)
                                {
                                    Microsoft.AnalysisServices.Command c = mergedb.Cubes[cube.ID].MdxScripts[script.ID].Commands[0];
                                    // The missing statement is appended after a newline to the end
                                    // of mergedb's first command, as written and with its
                                    // semicolon.
                                    c.Text += "\n" + calc1.text;
                                    Console.WriteLine("Add calculation [{0}].", calc1.name);
                                    update = true;
                                }
                            }
                        }
                    }
                }
            }

            // Everything above changed mergedb only in memory; with prescan the run is a report
            // only, and this Update with ExpandFull is the one step that sends the definitions to
            // the server.
            if (update && !prescan)
            {
                Console.WriteLine("Updating [{0}] ...", mergedb.Name);
                mergedb.Update(UpdateOptions.ExpandFull);
            }

            Console.WriteLine("Done.");
        }

        static void ScanScript(string s, Collection<Calc> coll)
        {
            // Both keywords are compared against the end of sT, which is upper-case, so they must
            // be written in upper case here.
            string sString = "CREATE MEMBER";
            string sS2 = "AS";
            string sT = "";
            bool GetDumpScript = false;
            bool GetCalcName = false;

            int I = 0;
            int C = 0;
            int S = 0;
            int F = 0;
            string calc_name = "";
            string calc_text = "";
            int bracketcount = 0;
            // Keywords are matched in s2 and text is cut from s at the same positions, so matching
            // ignores case while the stored text keeps it.
            string s2 = s.ToUpper();
            for (int K = 0; K < s.Length; K++)
            {
                sT += s2[K];
                if (GetDumpScript)
                {
                    // The first semicolon after CREATE MEMBER ends the statement, even inside
                    // brackets or quotes; the text runs from F through the semicolon, so F=10 and
                    // K=60 give Len 51.
                    if (sT.EndsWith(";"))
                    {
                        GetDumpScript = false;
                        S = K;
                        int Len = S - F + 1;
                        calc_text = s.Substring(F, Len);
                        coll.Add(new Calc(calc_name, calc_text));
                        // sT is cleared only here, so between statements it keeps growing with
                        // every character read.
                        sT = "";
                        Console.Write(".");
                    }
                }
                if (GetCalcName)
                {
                    // Bracket depth is tracked so that an A followed by S inside a bracketed name
                    // such as [Base Amount] does not end the name.
                    if (sT.EndsWith("["))
                    {
                        bracketcount++;
                    }
                    if (sT.EndsWith("]"))
                    {
                        bracketcount--;
                    }
                    // Outside brackets the pair A,S ends the name wherever it appears, even inside
                    // a longer word.
                    if (sT.EndsWith(sS2) && bracketcount == 0)
                    {
                        GetCalcName = false;
                        I = K - sS2.Length;
                        int Len = I - C + 1;
                        // The replacements act on the whole text, so MEASURES, dots and brackets
                        // inside the name itself are removed too: [Net.Sales] and [NetSales] both
                        // give NETSALES.
                        calc_name = s.Substring(C, Len).ToUpper().Replace("CURRENTCUBE", "").Replace("MEASURES", "").Replace(".", "").Replace("[", "").Replace("]", "").Replace("\n", "").Trim();
                    }
                }

                // A new statement starts only when none is open, so CREATE MEMBER inside an
                // unfinished statement stays part of its text; F is K minus 13 plus 1, the C of
                // CREATE.
                if (sT.EndsWith(sString) && !GetDumpScript)
                {
                    GetDumpScript = true;
                    GetCalcName = true;
                    // Each statement starts at depth zero, whatever brackets were left open
                    // before.
                    bracketcount = 0;
                    F = K - sString.Length + 1;
                    C = K + 1;
                }
            }
        }

        #region DSV

        /// <summary>
        /// Linear search for the first table whose FriendlyName extended property equals the text
        /// exactly, with case; null when none matches.
        /// </summary>
        static DataTable FindByFriendlyName(DataSourceView view, String friendly)
        {
            foreach (DataTable tbl in view.Schema.Tables)
            {
                if ((string)tbl.ExtendedProperties["FriendlyName"] == friendly)
                    return tbl;
            }
            return null;
        }

        /// <summary>
        /// Looks the table up first by DSV table name and then by friendly name, and returns the
        /// named column from it, or null when the view holds no such table or column.
        /// </summary>
        static DataColumn FindDataColumn(DataSourceView view, String FriendlyName,
                          String columnName)
        {
            // DataTableCollection's string indexer returns null rather than throwing when no table
            // has that name, which lets the friendly-name search take over.
            DataTable tbl = view.Schema.Tables[FriendlyName];
            if (tbl == null)
            {
                tbl = FindByFriendlyName(view, FriendlyName);
            }

            // The column indexer also returns null for a missing name, so the caller only has to
            // test one result.
            return tbl == null ? null : tbl.Columns[columnName];
        }
        /// <summary>
        /// Prints each dimension attribute whose key or name column size differs from the MaxLength
        /// of the bound string column in the data source view named Logistics, whatever view the
        /// dimension itself uses. It only reads db and writes to the console; columns
        /// FindDataColumn cannot find are skipped without a message.
        /// </summary>
        static void CheckColumns()
        {
            Console.WriteLine();
            Console.WriteLine("Scan DataSourceView: ...");

            // loop dimensions
            foreach (Dimension dim in db.Dimensions)
            {
                // loop attributes
                foreach (DimensionAttribute att in dim.Attributes)
                {
                    // keycolumn
                    foreach (DataItem key in att.KeyColumns)
                    {
                        // Keys with DataSize 0 are not compared.
                        if (key.DataSize == 0) { continue; }

                        if (key.Source is ColumnBinding)
                        {
                            ColumnBinding col = (ColumnBinding)key.Source;
                            DataColumn dsv_col = FindDataColumn(db.DataSourceViews["Logistics"], col.TableID, col.ColumnID);
                            // Only string columns are compared; a DSV column of length 50 and a
                            // key DataSize of 100 print one line, and a column with no set
                            // MaxLength has -1 and differs from any nonzero size.
                            if (dsv_col != null && dsv_col.DataType == typeof(string) && (dsv_col.MaxLength != key.DataSize))
                            {
                                // DataSize differs from DataSourceView
                                Console.WriteLine(dim.Name + ": KeyColumn: " + att.Name + " DSV-Size = " + dsv_col.MaxLength.ToString() + " KeySize " + key.ToString() + " = " + key.DataSize.ToString());
                            }
                        }
                    }

                    // namecolumn
                    if (att.NameColumn != null && att.NameColumn.DataType == System.Data.OleDb.OleDbType.WChar && att.NameColumn.DataSize != 0)
                    {
                        // get this from DataSourceView
                        if (att.NameColumn.Source is ColumnBinding)
                        {
                            // Name columns are compared only when they are WChar with a nonzero
                            // DataSize and bound directly to a column.
                            ColumnBinding col = (ColumnBinding)att.NameColumn.Source;
                            DataColumn dsv_col = FindDataColumn(db.DataSourceViews["Logistics"], col.TableID, col.ColumnID);
                            if (dsv_col != null && dsv_col.DataType == typeof(string) && (dsv_col.MaxLength != att.NameColumn.DataSize))
                            {
                                // DataSize differs from DataSourceView
                                Console.WriteLine(dim.Name + ": NameColumn: " + att.Name + " DSV-Size = " + dsv_col.MaxLength.ToString() + " AttributeSize = " + att.NameColumn.DataSize.ToString());
                            }
                        }
                    }
                }
            }
        }
        #endregion

        /// <summary>
        /// Depth-first: the files of a folder are added before those of its subfolders, and each
        /// call appends to xmlreports without clearing it.
        /// </summary>
        static void GetXmlReportsRecursive(string folder)
        {
            // get files in this folder
            string[] files = Directory.GetFiles(folder, "*.xml");
            xmlreports.AddRange(files);

            // get directories
            string[] dirs = Directory.GetDirectories(folder);
            // recursive call for every directory
            foreach (string dir in dirs)
            {
                // An unreadable subfolder throws out of the whole walk, and Main's handler ends
                // the run with a message box.
                GetXmlReportsRecursive(dir);
            }
        }

        /// <summary>
        /// Returns true when the report holds at least one field CheckField does not find; each
        /// such field is printed with the report path and added once, upper-case, to
        /// results_not_present. Every non-empty cubefield element anywhere in the document is
        /// tested, and with checkvalues on, every value element under a filter element as well,
        /// always through an MDX query.
        /// </summary>
        static bool CheckXmlReport(string xmlfile)
        {
            XmlReaderSettings settings = new XmlReaderSettings();
            settings.IgnoreWhitespace = true;
            settings.IgnoreComments = true;
            settings.CloseInput = true;
            // FileShare.ReadWrite lets the report be read while another program has it open for
            // writing.
            FileStream xmlstream = File.Open(xmlfile, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
            XmlReader reader = XmlReader.Create(xmlstream, settings);
            XmlDocument doc = new XmlDocument();
            doc.Load(reader);

            XPathNavigator navigator = doc.CreateNavigator();
            // //cubefield matches cubefield elements at any depth; Value is the concatenated text
            // of the element and its descendants.
            string s_xpath = "//cubefield";
            XPathNodeIterator nodeIterator = navigator.Select(s_xpath);
            string cubefield;

            bool returnvalue = false;

            while (nodeIterator.MoveNext())
            {
                cubefield = nodeIterator.Current.Value;
                // Empty elements are skipped and count neither as present nor as missing.
                if (cubefield.Length != 0)
                {
                    if (!CheckField(cubefield, xmlfile, false))
                    {
                        returnvalue = true;
                        Console.WriteLine("Report: " + xmlfile);
                        Console.WriteLine("NOT present --> " + cubefield);
                        string k = cubefield.ToUpper();
                        if (!results_not_present.ContainsKey(k))
                        {
                            results_not_present.Add(k, false);
                        }
                    }
                }
            }

            if (checkvalues)
            {
                // Filter values are passed with value=true, so each one is sent to the server
                // instead of being looked up in fields.
                s_xpath = "//filter/value";
                nodeIterator = navigator.Select(s_xpath);
                while (nodeIterator.MoveNext())
                {
                    cubefield = nodeIterator.Current.Value;
                    if (cubefield.Length != 0)
                    {
                        if (!CheckField(cubefield, xmlfile, true))
                        {
                            returnvalue = true;
                            Console.WriteLine("Report: " + xmlfile);
                            Console.WriteLine("NOT present --> " + cubefield);
                            string k = cubefield.ToUpper();
                            if (!results_not_present.ContainsKey(k))
                            {
                                results_not_present.Add(k, false);
                            }
                        }
                    }
                }
            }

            return returnvalue;
        }

        // store field names
        static void InitFields()
        {
            // Fills fields and fieldsVisible from the Logistics cube of db in three groups:
            // measures, calculated members from the default MDX script, and the attributes,
            // hierarchies and levels of its dimensions. All captions are upper-cased, so
            // CheckField compares case-insensitively by upper-casing the report text. Both
            // collections are cleared first, so a second call rebuilds them.
            fields.Clear();
            fieldsVisible.Clear();
            string fieldcaption;
            string fieldcaptionupper;

            Console.WriteLine();
            Console.Write("Scan facts: ");
            foreach (MeasureGroup mg in db.Cubes["Logistics"].MeasureGroups)
            {
                // Measures
                foreach (Measure m in mg.Measures)
                {
                    // Measure captions take the form [Measures].[Name]; a measure named Sales
                    // gives [MEASURES].[SALES].
                    fieldcaption = string.Format("[Measures].[{0}]", m.Name);
                    fields.Add(fieldcaption.ToUpper());

                    fieldcaptionupper = fieldcaption.ToUpper();
                    // The same caption from two measure groups is listed twice in fields but keeps
                    // the visibility of the first.
                    if (!fieldsVisible.ContainsKey(fieldcaptionupper))
                    {
                        fieldsVisible.Add(fieldcaptionupper, m.Visible);
                        Console.Write(".");
                    }
                }
            }

            Console.WriteLine();
            Console.WriteLine();
            Console.Write("Scan calculations: ");
            Collection<Calc> coll1 = new Collection<Calc>();
            // Only the first command of the default script is scanned; names from ScanScript are
            // already upper-case and stripped of brackets, so a calculated member Net Sales gives
            // [MEASURES].[NET SALES], the same form as a measure.
            ScanScript(db.Cubes["Logistics"].DefaultMdxScript.Commands[0].Text, coll1);
            foreach (Calc calc1 in coll1)
            {
                bool visible = false;

                // A calculation counts as visible only when its text contains VISIBLE = 1 with
                // exactly these spaces; VISIBLE=1 or no VISIBLE property both leave it invisible.
                if (calc1.text.ToUpper().Contains("VISIBLE = 1"))
                {
                    visible = true;
                }

                fieldcaption = string.Format("[Measures].[{0}]", calc1.name);
                fields.Add(fieldcaption.ToUpper());

                fieldcaptionupper = fieldcaption.ToUpper();
                // When a measure already has this caption, the measure's visibility is kept.
                if (!fieldsVisible.ContainsKey(fieldcaptionupper))
                {
                    fieldsVisible.Add(fieldcaption.ToUpper(), visible);
                }
            }

            // dimensions in cube
            Console.WriteLine();
            Console.WriteLine();
            foreach (CubeDimension cubedim in db.Cubes["Logistics"].Dimensions)
            {
                // Cube dimensions are matched to database dimensions by name, not by ID; a cube
                // dimension whose name differs from its database dimension adds no fields.
                if (db.Dimensions.ContainsName(cubedim.Name))
                {
                    Dimension dim = db.Dimensions.GetByName(cubedim.Name);
                    // loop dimension attributes
                    foreach (DimensionAttribute att in dim.Attributes)
                    {
                        // fieldvisible set in cubedim
                        if (cubedim.HierarchyUniqueNameStyle == HierarchyUniqueNameStyle.ExcludeDimensionName)
                        {
                            // With ExcludeDimensionName the caption is the attribute alone,
                            // otherwise dimension and attribute: attribute Color of dimension
                            // Product gives [COLOR] or [PRODUCT].[COLOR].
                            fieldcaption = string.Format("[{0}]", att.Name);
                        }
                        else
                        {
                            fieldcaption = string.Format("[{0}].[{1}]", dim.Name, att.Name);
                        }

                        fields.Add(fieldcaption.ToUpper());

                        fieldcaptionupper = fieldcaption.ToUpper();
                        if (!fieldsVisible.ContainsKey(fieldcaptionupper))
                        {
                            // An attribute is visible only when both the cube dimension and the
                            // attribute's hierarchy are visible.
                            fieldsVisible.Add(fieldcaption.ToUpper(), cubedim.Visible && att.AttributeHierarchyVisible);
                        }
                    }
                    // loop hierarchies
                    foreach (Hierarchy h in dim.Hierarchies)
                    {
                        if (cubedim.HierarchyUniqueNameStyle == HierarchyUniqueNameStyle.ExcludeDimensionName)
                        {
                            fieldcaption = string.Format("[{0}]", h.Name);
                        }
                        else
                        {
                            fieldcaption = string.Format("[{0}].[{1}]", dim.Name, h.Name);
                        }
                        // Hierarchies and levels go into fields only, so CheckField finds them but
                        // never reports them as invisible.
                        fields.Add(fieldcaption.ToUpper());

                        foreach (Level l in h.Levels)
                        {
                            if (cubedim.HierarchyUniqueNameStyle == HierarchyUniqueNameStyle.ExcludeDimensionName)
                            {
                                // Levels add one more part to the hierarchy caption:
                                // [Calendar].[Year] or [Date].[Calendar].[Year].
                                fieldcaption = string.Format("[{0}].[{1}]", h.Name, l.Name);
                            }
                            else
                            {
                                fieldcaption = string.Format("[{0}].[{1}].[{2}]", dim.Name, h.Name, l.Name);
                            }

                            fields.Add(fieldcaption.ToUpper());
                        }
                    }
                }
            }
        }

        // check if cubefield found in fields array
        static bool CheckField(string cubefield, string xmlfile, bool value)
        {
            // Text with an ampersand, a member given by its key such as [Product].[Color].&[5],
            // and every filter value cannot be matched against fields, so they are sent to the
            // server instead; the field counts as present when the query returns a row.
            if (cubefield.Contains("&") || value)
            {
                Console.WriteLine("Report: " + xmlfile);
                Console.Write("Scan value: " + cubefield);
                try
                {
                    bool found = false;
                    // The field text goes into the query unchanged, so text that is not valid MDX
                    // makes the command throw.
                    AdomdCommand cmd = new AdomdCommand(string.Format(mdx_member_present_fmt, cubefield), connection);
                    AdomdDataReader r = cmd.ExecuteReader();
                    if (r.Read())
                    {
                        found = true;
                        Console.WriteLine(" --> Okee.");
                    }
                    else
                    {
                        Trace.TraceInformation("not present");
                        Console.WriteLine();
                    }
                    r.Close();
                    return found;
                }
                catch (Exception)
                {
                    // Any exception from the query counts as not present, and no further message
                    // is printed for it.
                    return false;
                }
            }

            // Plain fields are compared upper-case against the captions from InitFields, so
            // [Measures].[Sales] matches [MEASURES].[SALES]; the report must use the same bracket
            // form, with or without the dimension name as the cube is set up.
            bool present = fields.Contains(cubefield.ToUpper());
            // Visibility is checked apart from presence: a known but hidden field is printed and
            // recorded as invisible, and still returns true.
            if (fieldsVisible.ContainsKey(cubefield.ToUpper()))
            {
                string k = cubefield.ToUpper();
                if (!fieldsVisible[k])
                {
                    Console.WriteLine("Report: " + xmlfile);
                    Console.WriteLine("Invisible   --> " + cubefield);
                    if (!results_invisible.ContainsKey(k))
                    {
                        results_invisible.Add(k, false);
                    }
                }
            }
            return present;
        }
    }
}
