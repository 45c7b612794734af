/*
 * Runs in one of two modes, chosen in a connect dialog. Merge mode copies missing metadata from
 * the static db into the static mergedb and saves mergedb when anything changed. Check mode works
 * in these steps: collect every report XML file under a folder into xmlreports, open an ADOMD
 * connection, print size mismatches between attribute bindings and the "Logistics" data source
 * view, and build the known field names and their visibility from cube "Logistics". It then checks
 * each report's cube fields and filter values against those names or against live member queries.
 * The shared static dictionaries collect invisible and missing fields, and Main prints them as a
 * summary at the end.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.OleDb;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using System.Xml.XPath;
using Microsoft.AnalysisServices;
using Microsoft.AnalysisServices.AdomdClient;

namespace richeck
{
	/// <summary>
	/// Holds all state as static fields shared by its methods. In check mode the order matters:
	/// InitFields must fill fields and fieldsVisible, and connection must be open, before
	/// CheckXmlReport calls CheckField. Otherwise every name lookup fails, and every member query
	/// fails and counts as not present.
	/// </summary>
	internal class Program
	{
        public static Server server = new Server();
        /// <summary>
        /// Source database that CheckColumns and InitFields read, and that Merge reads from.
        /// </summary>
        public static Database db = new Database();
        /// <summary>
        /// Target database that Merge adds missing objects to and then updates.
        /// </summary>
        public static Database mergedb = new Database();
        /// <summary>
        /// Replaced by a connected instance in Main; CheckField runs its member queries through it.
        /// </summary>
        public static AdomdConnection connection = new AdomdConnection();
        /// <summary>
        /// Upper-cased names of every measure, calculation, attribute, hierarchy and level.
        /// Duplicates are kept. The names are upper-cased because StringCollection.Contains
        /// compares case-sensitively.
        /// </summary>
        public static System.Collections.Specialized.StringCollection fields = new System.Collections.Specialized.StringCollection();
        /// <summary>
        /// Visibility per upper-cased field name, for measures, calculations and attributes only.
        /// Only the first occurrence of a name is recorded, so a later duplicate cannot change its
        /// visibility.
        /// </summary>
        public static Dictionary<string, bool> fieldsVisible = new Dictionary<string, bool>();
        /// <summary>
        /// Used as a set of upper-cased invisible field names found in reports; only the keys are
        /// read, and the bool values are placeholders.
        /// </summary>
        public static Dictionary<string, bool> results_invisible = new Dictionary<string, bool>();
        /// <summary>
        /// Used as a set of upper-cased field names or values that could not be found; only the
        /// keys are read for the summary.
        /// </summary>
        public static Dictionary<string, bool> results_not_present = new Dictionary<string, bool>();
        /// <summary>
        /// Full paths of report files, filled depth first by GetXmlReportsRecursive, in the order
        /// Directory returns them.
        /// </summary>
        public static System.Collections.Specialized.StringCollection xmlreports = new System.Collections.Specialized.StringCollection();
        /// <summary>
        /// Copied from the dialog. When true, CheckXmlReport also checks every filter value with a
        /// member query.
        /// </summary>
        public static bool checkvalues = false;
        /// <summary>
        /// One calculated member found by ScanScript. name is the normalised upper-case member name
        /// used for matching, and text is the full CREATE MEMBER statement up to and including its
        /// semicolon.
        /// </summary>
        public class Calc
        {
            public string name;
            public string text;
            public Calc()
            {
            }
            /// <summary>
            /// Stores the normalised name and the original statement text as given.
            /// </summary>
            public Calc(string n, string t)
            {
                name = n;
                text = t;
            }
        }
        /// <summary>
        /// MDX template that puts one member expression on axis 0 of cube Logistics. If at least
        /// one row comes back, CheckField treats the member as present. For example,
        /// "[Product].[Color].&amp;[Red]" becomes "select [Product].[Color].&amp;[Red] on 0 from
        /// [Logistics]".
        /// </summary>
        private const string mdx_member_present_fmt = "select {0} on 0 from [Logistics]";
		/// <summary>
		/// Shows the dialog, then runs either Merge or the report check, and prints a summary of
		/// invisible and missing fields. Any exception that reaches this level stops the whole run
		/// and is shown in a message box; console output printed before it stays visible.
		/// </summary>
		[STAThread]
		private static void Main(string[] args)
		{
            try
            {
                ConnectDlg dlg = new ConnectDlg();
                // Cancelling the dialog ends the program without doing anything.
                if (dlg.ShowDialog() != DialogResult.OK)
                    return;
                checkvalues = dlg.checkvalues;

                if (dlg.checkBoxMerge.CheckState == System.Windows.Forms.CheckState.Checked)
                {
                    // The last argument is the prescan box. When it is ticked, Merge reports what
                    // it would add but never calls Update.
                    Merge(dlg.server, dlg.db, dlg.mergedb, dlg.checkBoxPrescan.CheckState == CheckState.Checked);
                }
                else
                {

                    // For a folder that does not exist, the text box is cleared and no reports are
                    // collected. The run still does the column check and builds the field list,
                    // then prints an empty summary and "All fields are present."
                    if (!Directory.Exists(dlg.textBoxFolder.Text))
                    {
                        dlg.textBoxFolder.Text = "";
                    }
                    else
                        GetXmlReportsRecursive(dlg.textBoxFolder.Text);

                    string str_server = dlg.server;
                    string str_db = dlg.db;
                    string protection = "Pkt Privacy";
                    if (str_server.ToUpper().Contains("HTTP"))
                        protection = "Connect";
                    // The catalog and data source are inserted into the connection string exactly
                    // as typed in the dialog, without quoting.
                    string connect = "Provider=MSOLAP;Cache Authentication=False;Persist Security Info=True;User ID='';Initial Catalog=" + str_db
                        + ";Data Source=" + str_server
                        + ";Impersonation Level=Impersonate;Location=;Mode=ReadWrite;Protection Level=" + protection + ";Auto Synch Period=20000;Default Isolation Mode=0;Default MDX Visual Mode=0;MDX Compatibility=0;MDX Unique Name Style=0;Non Empty Threshold=0;SQLQueryMode=Calculated;Safety Options=2;Secured Cell Value=0;SQL Compatibility=0;Compression Level=0;Real Time Olap=False;Packet Size=4096";



                    connection = new AdomdConnection(connect);
                    // Open must succeed before CheckField runs any member query; a failure here
                    // goes straight to the catch below.
                    connection.Open();

                    // Only prints mismatches; it changes no state that later steps read.
                    CheckColumns();

                    // Must run before the report loop, because CheckField looks names up in fields
                    // and fieldsVisible.
                    InitFields();

                    bool isfault = false;
                    // Cleared so that the summary lists only what this run found.
                    results_invisible.Clear();
                    results_not_present.Clear();
                    // There is no early exit: every report is checked even after one has reported
                    // a missing field. isfault becomes true when any report returns true.
                    foreach (string xmlfile in xmlreports)
                    {
                        if (CheckXmlReport(xmlfile))
                            isfault = true;
                    }

                    System.Console.WriteLine();
                    System.Console.WriteLine("Summary:");
                    System.Console.WriteLine("--------");

                    // Keys are upper-cased, so the same field spelled in different cases in
                    // several reports is listed once.
                    foreach (KeyValuePair<string, bool> pair in results_invisible)
                    {
                        System.Console.WriteLine("Invisible   --> " + pair.Key);
                    }

                    foreach (KeyValuePair<string, bool> pair in results_not_present)
                    {
                        System.Console.WriteLine("NOT present --> " + pair.Key);
                    }

                    // isfault tracks only missing fields. Invisible fields that exist never set
                    // it, so this line can print under a non-empty Invisible list.
                    if (isfault == false)
                        System.Console.WriteLine("All fields are present.");
                }
            }
            catch (Exception ex)
            {
                // Covers the dialog, the connection, file parsing and the checks alike. For
                // example, one report that is not well-formed XML stops all remaining reports.
                MessageBox.Show(ex.Message, "Error",
                    MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
		}

        /// <summary>
        /// Walks db's data source views, dimensions and cubes and adds to mergedb whatever is
        /// missing there, matched by ID, language or name. Most problems are logged per item so the
        /// scan can continue. Binding problems are only printed. Calculations are merged by
        /// appending CREATE MEMBER statements to the first script command. Nothing is saved unless
        /// changed is set and prescan is false.
        /// </summary>
        static void Merge(string str_server, string str_db, string str_mergedb, bool prescan)
        {
            // Set by every "Add" branch. It decides whether mergedb is updated at the end.
            bool changed = false;

            //
            // Load all tables in merged datasourceviews
            //
            System.Console.WriteLine("Refreshing DataSourceViews ...");
            // Refreshes the schema of each merge view from its live source, so that later checks
            // see current columns. A failure in one view is logged with its name and the next view
            // is tried.
            foreach (DataSourceView v in mergedb.DataSourceViews)
            {
                try
                {
                    //
                    // Open connection
                    //
                    OleDbConnection sqlConn1 = new OleDbConnection();
                    sqlConn1.ConnectionString = v.DataSource.ConnectionString;
                    sqlConn1.Open();

                    // The loop walks a clone while FillSchema writes into v.Schema itself, so
                    // tables added to v.Schema do not alter the collection being enumerated.
                    DataSet merged_schema = v.Schema.Clone();
                    foreach (DataTable table in merged_schema.Tables)
                    {
                        // Tables without a DbTableName property are left as they are.
                        if (table.ExtendedProperties["DbTableName"] != null)
                        {
                            string tableName = (string)table.ExtendedProperties["DbTableName"];
                            // Closing brackets are doubled so that the name stays one bracketed
                            // identifier. For example, table a]b gives "select * from [a]]b]".
                            string originalSelStmt = "select * from [" + tableName.Replace("]", "]]") + "]";
                            OleDbDataAdapter tableAdapter = new OleDbDataAdapter(originalSelStmt, sqlConn1);
                            // Maps the adapter's default "Table" result to "dbo_" plus the table
                            // name. For DbTableName "Orders" the schema therefore lands in the
                            // table named "dbo_Orders" of v.Schema.
                            tableAdapter.TableMappings.Add("Table", "dbo_" + tableName);
                            tableAdapter.FillSchema(v.Schema, SchemaType.Mapped);
                            table.AcceptChanges();
                        }
                    }
                    sqlConn1.Close();
                }
                catch (Exception ex)
                {
                    System.Console.WriteLine(ex.Message);
                    System.Console.WriteLine("DataSourceView: [" + v.Name + "]");
                }
            }


            //
            // Scan datasourceviews
            //
            System.Console.WriteLine("Scanning DataSourceViews ...");
            // Views are matched by ID. A view missing from mergedb is cloned whole; for a present
            // view, its tables and computed columns are compared.
            foreach (DataSourceView view in db.DataSourceViews)
            {
                try
                {
                    //
                    // If view is not present in merge DB then:
                    // • clone and add view
                    //
                    if (mergedb.DataSourceViews.Contains(view.ID) == false)
                    {
                        try
                        {
                            mergedb.DataSourceViews.Add(view.Clone());
                        }
                        catch (Exception ex)
                        {
                            System.Console.WriteLine(ex.Message);
                        }
                        // The message and the changed flag come after the try block, so both are
                        // reached whether or not the Add threw.
                        System.Console.WriteLine("Add DataSourceView [{0}]", view.Name);
                        changed = true;
                    }
                    else
                    {
                        //
                        // If view is present then scan tables in this view:
                        //
                        // Open connection
                        //
                        OleDbConnection sqlConn1 = new OleDbConnection();
                        sqlConn1.ConnectionString = view.DataSource.ConnectionString;
                        sqlConn1.Open();

                        // Enumerates a clone of the source schema; lookups and additions all go to
                        // the merge view's schema.
                        DataSet schema = view.Schema.Clone();
                        foreach (DataTable table in schema.Tables)
                        {
                            try
                            {
                                // Tables are matched by TableName. A missing table is created as
                                // "dbo_" plus its DbTableName. For DbTableName "Sales" this is
                                // "dbo_Sales", described as a view in schema dbo with friendly
                                // name "Sales".
                                if (mergedb.DataSourceViews[view.ID].Schema.Tables.Contains(table.TableName) == false)
                                {
                                    //
                                    // If table is not present in merge DB then:
                                    // • add it
                                    //
                                    string tableName = (string)table.ExtendedProperties["DbTableName"];
                                    // A missing table without a DbTableName is skipped silently
                                    // and does not set changed.
                                    if (tableName != null)
                                    {
                                        DataTable mergeTable = mergedb.DataSourceViews[view.ID].Schema.Tables.Add("dbo_" + tableName);
                                        mergeTable.ExtendedProperties.Add("TableType", "View");
                                        mergeTable.ExtendedProperties.Add("DbSchemaName", "dbo");
                                        mergeTable.ExtendedProperties.Add("DbTableName", tableName);
                                        mergeTable.ExtendedProperties.Add("FriendlyName", tableName);

                                        string originalSelStmt = "select * from [" + tableName.Replace("]", "]]") + "]";
                                        OleDbDataAdapter tableAdapter = new OleDbDataAdapter(originalSelStmt, sqlConn1);
                                        tableAdapter.TableMappings.Add("Table", "dbo_" + tableName);
                                        // The adapter's mapping targets the table just created, so
                                        // FillSchema fills its columns from the live database.
                                        tableAdapter.FillSchema(mergedb.DataSourceViews[view.ID].Schema, SchemaType.Mapped);
                                        mergeTable.AcceptChanges();
                                        System.Console.WriteLine("Add DataSourceView Table [{0}]", table.TableName);
                                        changed = true;
                                    }
                                }
                                else
                                {
                                    // For a table present on both sides, only computed columns are
                                    // merged. A missing plain column, with no
                                    // ComputedColumnExpression, is not added.
                                    foreach (DataColumn column in table.Columns)
                                    {
                                        try
                                        {
                                            if (mergedb.DataSourceViews[view.ID].Schema.Tables[table.TableName].Columns.Contains(column.ColumnName) == false)
                                            {
                                                //
                                                // If computed column is not present in this table (merge DB version) then:
                                                // • Add them
                                                //
                                                string ccexpr = (string)column.ExtendedProperties["ComputedColumnExpression"];
                                                if (ccexpr != null)
                                                {
                                                    // A DataColumn can belong to only one table, so a
                                                    // new column is built with the same name, type,
                                                    // expression and mapping. The four extended
                                                    // properties that describe it in the view are then
                                                    // copied over.
                                                    DataColumn mergeCol = new DataColumn(column.ColumnName, column.DataType, column.Expression, column.ColumnMapping);
                                                    mergeCol.ExtendedProperties.Add("IsLogical", column.ExtendedProperties["IsLogical"]);
                                                    mergeCol.ExtendedProperties.Add("DbColumnName", column.ExtendedProperties["DbColumnName"]);
                                                    mergeCol.ExtendedProperties.Add("Description", column.ExtendedProperties["Description"]);
                                                    mergeCol.ExtendedProperties.Add("ComputedColumnExpression", column.ExtendedProperties["ComputedColumnExpression"]);
                                                    try
                                                    {
                                                        mergedb.DataSourceViews[view.ID].Schema.Tables[table.TableName].Columns.Add(mergeCol);
                                                    }
                                                    catch (Exception Exc)
                                                    {
                                                        System.Console.WriteLine(Exc.Message);
                                                    }
                                                    System.Console.WriteLine("Add Computed DataColumn [{0}].[{1}]", table.TableName, column.ColumnName);
                                                    changed = true;
                                                }
                                            }
                                        }
                                        catch (Exception ex)
                                        {
                                            System.Console.WriteLine(ex.Message);
                                            System.Console.WriteLine("Table: [" + table.TableName + "]");
                                            System.Console.WriteLine("ComputedColumn: [" + column.ColumnName + "]");
                                            if (column.ExtendedProperties["ComputedColumnExpression"] != null)
                                                System.Console.WriteLine("ComputedColumnExpression: " + column.ExtendedProperties["ComputedColumnExpression"]);
                                        }
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                System.Console.WriteLine(ex.Message);
                                System.Console.WriteLine("Table: [" + table.TableName + "]");
                                System.Console.WriteLine(table.TableName);
                            }
                        }
                        sqlConn1.Close();

                    }
                }
                catch (Exception ex)
                {
                    System.Console.WriteLine(ex.Message);
                }
            }

            //
            // Scan de dimensies
            //
            System.Console.WriteLine("Scanning Dimensions ...");
            // first and firststr print the header "DIMENSIE [name] ..." only once per dimension,
            // and only before that dimension's first message. A dimension with no differences and
            // no binding problems prints nothing.
            bool first = true;
            string firststr = "";
            foreach (Dimension dim in db.Dimensions)
            {
                try
                {
                    // Reset for each dimension so that every dimension gets its own header.
                    first = true;
                    firststr = string.Format("DIMENSIE [{0}] ...", dim.Name);

                    //
                    // Dimension ontbreekt: clone en voeg toe
                    //
                    if (mergedb.Dimensions.Contains(dim.ID) == false)
                    {
                        try
                        {
                            mergedb.Dimensions.Add(dim.Clone());
                        }
                        catch (Exception ex)
                        {
                            System.Console.WriteLine(ex.Message);
                        }
                        if (first)
                        {
                            first = false;
                            System.Console.WriteLine();
                            System.Console.WriteLine(firststr);
                        }
                        System.Console.WriteLine("Add [{0}]", dim.Name);
                        changed = true;
                    }
                    //
                    // Dimension bestaat wel: scan op ontbrekende kenmerken en hierarchieen
                    //
                    else
                    {

                        //
                        // Ontbrekende kenmerken aanvullen
                        //
                        foreach (DimensionAttribute attr in dim.Attributes)
                        {
                            //
                            // hele kenmerk moet worden toegevoegd in de merge
                            //
                            if (mergedb.Dimensions[dim.ID].Attributes.Contains(attr.ID) == false)
                            {
                                try
                                {
                                    mergedb.Dimensions[dim.ID].Attributes.Add(attr.Clone());
                                }
                                catch (Exception ex)
                                {
                                    if (first)
                                    {
                                        first = false;
                                        System.Console.WriteLine();
                                        System.Console.WriteLine(firststr);
                                    }
                                    System.Console.WriteLine(ex.Message);
                                }
                                if (first)
                                {
                                    first = false;
                                    System.Console.WriteLine();
                                    System.Console.WriteLine(firststr);
                                }
                                System.Console.WriteLine("Add [{0}].[{1}]", dim.Name, attr.Name);
                                changed = true;
                            }

                            //
                            // Controleer of de kenmerken hun DataSource objecten kunnen vinden
                            //
                            foreach (DataItem di in attr.KeyColumns)
                            {
                                // Only column bindings are checked; other binding kinds give null
                                // here and are skipped.
                                ColumnBinding cb = di.Source as ColumnBinding;

                                if (cb != null)
                                {
                                    //
                                    // Check of de DataSourceView de tabel bevat
                                    //
                                    if (mergedb.Dimensions[dim.ID].Attributes[attr.ID].Parent.DataSourceView.Schema.Tables.Contains(cb.TableID) == false)
                                    {
                                        if (first)
                                        {
                                            first = false;
                                            System.Console.WriteLine();
                                            System.Console.WriteLine(firststr);
                                        }
                                        System.Console.WriteLine("DataSourceView Table not found: [{0}]", cb.TableID);
                                    }
                                    else
                                    {
                                        //
                                        // Check of de DataSourceView tabel de kolom bevat
                                        //
                                        if (mergedb.Dimensions[dim.ID].Attributes[attr.ID].Parent.DataSourceView.Schema.Tables[cb.TableID].Columns.Contains(cb.ColumnID) == false)
                                        {
                                            if (first)
                                            {
                                                first = false;
                                                System.Console.WriteLine();
                                                System.Console.WriteLine(firststr);
                                            }
                                            System.Console.WriteLine("DataSourceView Column not found: [{0}].[{1}]", cb.TableID, cb.ColumnID);
                                        }
                                    }
                                }
                            }
                            // NameColumn
                            if (attr.NameColumn != null)
                            {
                                ColumnBinding cb = attr.NameColumn.Source as ColumnBinding;

                                if (cb != null)
                                {
                                    //
                                    // Check of de DataSourceView de tabel bevat
                                    //
                                    if (mergedb.Dimensions[dim.ID].Attributes[attr.ID].Parent.DataSourceView.Schema.Tables.Contains(cb.TableID) == false)
                                    {
                                        if (first)
                                        {
                                            first = false;
                                            System.Console.WriteLine();
                                            System.Console.WriteLine(firststr);
                                        }
                                        System.Console.WriteLine("DataSourceView Table not found: [{0}]", cb.TableID);
                                    }
                                    else
                                    {
                                        //
                                        // Check of de DataSourceView tabel de kolom bevat
                                        //
                                        if (mergedb.Dimensions[dim.ID].Attributes[attr.ID].Parent.DataSourceView.Schema.Tables[cb.TableID].Columns.Contains(cb.ColumnID) == false)
                                        {
                                            if (first)
                                            {
                                                first = false;
                                                System.Console.WriteLine();
                                                System.Console.WriteLine(firststr);
                                            }
                                            System.Console.WriteLine("DataSourceView Column not found: [{0}].[{1}]", cb.TableID, cb.ColumnID);
                                        }
                                    }
                                }
                            }
                            // ValueColumn
                            if (attr.ValueColumn != null)
                            {
                                ColumnBinding cb = attr.ValueColumn.Source as ColumnBinding;

                                if (cb != null)
                                {
                                    //
                                    // Check of de DataSourceView de tabel bevat
                                    //
                                    if (mergedb.Dimensions[dim.ID].Attributes[attr.ID].Parent.DataSourceView.Schema.Tables.Contains(cb.TableID) == false)
                                    {
                                        if (first)
                                        {
                                            first = false;
                                            System.Console.WriteLine();
                                            System.Console.WriteLine(firststr);
                                        }
                                        System.Console.WriteLine("DataSourceView Table not found: [{0}]", cb.TableID);
                                    }
                                    else
                                    {
                                        //
                                        // Check of de DataSourceView tabel de kolom bevat
                                        //
                                        if (mergedb.Dimensions[dim.ID].Attributes[attr.ID].Parent.DataSourceView.Schema.Tables[cb.TableID].Columns.Contains(cb.ColumnID) == false)
                                        {
                                            if (first)
                                            {
                                                first = false;
                                                System.Console.WriteLine();
                                                System.Console.WriteLine(firststr);
                                            }
                                            System.Console.WriteLine("DataSourceView Column not found: [{0}].[{1}]", cb.TableID, cb.ColumnID);
                                        }
                                    }
                                }
                            }
                        }

                        //
                        // hierarchy
                        //
                        foreach (Hierarchy h in dim.Hierarchies)
                        {
                            //
                            // hele hierarchy moet worden toegevoegd in de merge
                            //
                            if (mergedb.Dimensions[dim.ID].Hierarchies.Contains(h.ID) == false)
                            {
                                try
                                {
                                    mergedb.Dimensions[dim.ID].Hierarchies.Add(h.Clone());
                                }
                                catch (Exception ex)
                                {
                                    if (first)
                                    {
                                        first = false;
                                        System.Console.WriteLine();
                                        System.Console.WriteLine(firststr);
                                    }
                                    System.Console.WriteLine(ex.Message);
                                }
                                if (first)
                                {
                                    first = false;
                                    System.Console.WriteLine();
                                    System.Console.WriteLine(firststr);
                                }
                                System.Console.WriteLine("Add [{0}].[{1}]", dim.Name, h.Name);
                                changed = true;
                            }
                        }

                        //
                        // Scan de dimensie translations
                        //
                        foreach (Translation t in dim.Translations)
                        {
                            //
                            // Translation moet worden toegevoegd in de merge
                            //
                            if (mergedb.Dimensions[dim.ID].Translations.Contains(t.Language) == false)
                            {
                                try
                                {
                                    mergedb.Dimensions[dim.ID].Translations.Add(t.Clone());
                                }
                                catch (Exception ex)
                                {
                                    if (first)
                                    {
                                        first = false;
                                        System.Console.WriteLine();
                                        System.Console.WriteLine(firststr);
                                    }
                                    System.Console.WriteLine(ex.Message);
                                }
                                if (first)
                                {
                                    first = false;
                                    System.Console.WriteLine();
                                    System.Console.WriteLine(firststr);
                                }
                                System.Console.WriteLine("Add translation [{0}].[{1}]", dim.Name, t.Caption);
                                changed = true;
                            }
                        }

                        //
                        // AttributeRelationships
                        //
                        foreach (DimensionAttribute att in dim.Attributes)
                        {
                            //
                            // attribute relationships
                            //
                            foreach (AttributeRelationship rel in att.AttributeRelationships)
                            {
                                //
                                // hele relationship moet worden toegevoegd in de merge
                                //
                                if (mergedb.Dimensions[dim.ID].Attributes[att.ID].AttributeRelationships.Contains(rel.AttributeID) == false)
                                {
                                    try
                                    {
                                        mergedb.Dimensions[dim.ID].Attributes[att.ID].AttributeRelationships.Add(rel.Clone());
                                    }
                                    catch (Exception ex)
                                    {
                                        if (first)
                                        {
                                            first = false;
                                            System.Console.WriteLine();
                                            System.Console.WriteLine(firststr);
                                        }
                                        System.Console.WriteLine(ex.Message);
                                    }
                                    if (first)
                                    {
                                        first = false;
                                        System.Console.WriteLine();
                                        System.Console.WriteLine(firststr);
                                    }
                                    System.Console.WriteLine("Add AttributeRelationship [{0}].[{1}] --> [{2}]", dim.Name, att.Name, rel.Name);
                                    changed = true;
                                }
                            }

                            //
                            // hele kenmerk moet worden toegevoegd in de merge
                            //
                            if (mergedb.Dimensions[dim.ID].Attributes.Contains(att.ID) == false)
                            {
                                try
                                {
                                    mergedb.Dimensions[dim.ID].Attributes.Add(att.Clone());
                                }
                                catch (Exception ex)
                                {
                                    if (first)
                                    {
                                        first = false;
                                        System.Console.WriteLine();
                                        System.Console.WriteLine(firststr);
                                    }
                                    System.Console.WriteLine(ex.Message);
                                }
                                if (first)
                                {
                                    first = false;
                                    System.Console.WriteLine();
                                    System.Console.WriteLine(firststr);
                                }
                                System.Console.WriteLine("Add [{0}].[{1}]", dim.Name, att.Name);
                                changed = true;
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    if (first)
                    {
                        first = false;
                        System.Console.WriteLine();
                        System.Console.WriteLine(firststr);
                    }
                    System.Console.WriteLine(ex.Message);
                }
            }

            //
            // Scan de cubes
            //
            System.Console.WriteLine();
            System.Console.WriteLine("Scanning Cubes ...");
            // Cubes are matched by ID. This loop has no try of its own around each cube, so an
            // error outside the inner blocks ends Merge and reaches Main's catch.
            foreach (Cube c in db.Cubes)
            {
                //
                // Cube ontbreekt: clone en voeg toe
                //
                if (mergedb.Cubes.Contains(c.ID) == false)
                {
                    try
                    {
                        mergedb.Cubes.Add(c.Clone());
                    }
                    catch (Exception ex)
                    {
                        System.Console.WriteLine(ex.Message);
                    }
                    System.Console.WriteLine("Add cube [{0}]", c.Name);
                    changed = true;
                }
                //
                // Cube bestaat wel: scan op ontbrekende metadata
                //
                else
                {
                    // Cube dimensions are matched by ID. For existing ones, attributes are matched
                    // by AttributeID, hierarchies by HierarchyID and translations by language.
                    foreach (CubeDimension cd in c.Dimensions)
                    {
                        try
                        {
                            if (mergedb.Cubes[c.ID].Dimensions.Contains(cd.ID) == false)
                            {
                                try
                                {
                                    mergedb.Cubes[c.ID].Dimensions.Add(cd.Clone());
                                }
                                catch (Exception ex)
                                {
                                    System.Console.WriteLine(ex.Message);
                                }
                                System.Console.WriteLine("Add [{0}].[{1}]", c.Name, cd.Name);
                                changed = true;
                            }
                            else
                            {
                                //
                                // Ontbrekende kenmerken aanvullen
                                //
                                foreach (CubeAttribute attr in cd.Attributes)
                                {
                                    //
                                    // hele kenmerk moet worden toegevoegd in de merge
                                    //
                                    if (mergedb.Cubes[c.ID].Dimensions[cd.ID].Attributes.Contains(attr.AttributeID) == false)
                                    {
                                        try
                                        {
                                            mergedb.Cubes[c.ID].Dimensions[cd.ID].Attributes.Add(attr.Clone());
                                        }
                                        catch (Exception ex)
                                        {
                                            System.Console.WriteLine(ex.Message);
                                        }
                                        System.Console.WriteLine("Add [{0}].[{1}].[{2}]", c.Name, cd.Name, attr.AttributeID);
                                        changed = true;
                                    }
                                }

                                //
                                // Ontbrekende Hierarchies aanvullen
                                //
                                foreach (CubeHierarchy hier in cd.Hierarchies)
                                {
                                    //
                                    // hele hierarchy moet worden toegevoegd in de merge
                                    //
                                    if (mergedb.Cubes[c.ID].Dimensions[cd.ID].Hierarchies.Contains(hier.HierarchyID) == false)
                                    {
                                        try
                                        {
                                            mergedb.Cubes[c.ID].Dimensions[cd.ID].Hierarchies.Add(hier.Clone());
                                        }
                                        catch (Exception ex)
                                        {
                                            System.Console.WriteLine(ex.Message);
                                        }
                                        System.Console.WriteLine("Add [{0}].[{1}].[{2}]", c.Name, cd.Name, hier.HierarchyID);
                                        changed = true;
                                    }
                                }

                                //
                                // Translations aanvullen
                                //
                                foreach (Translation t in cd.Translations)
                                {
                                    //
                                    // translation moet worden toegevoegd in de merge
                                    //
                                    if (mergedb.Cubes[c.ID].Dimensions[cd.ID].Translations.Contains(t.Language) == false)
                                    {
                                        try
                                        {
                                            mergedb.Cubes[c.ID].Dimensions[cd.ID].Translations.Add(t.Clone());
                                        }
                                        catch (Exception ex)
                                        {
                                            System.Console.WriteLine(ex.Message);
                                        }
                                        System.Console.WriteLine("Add [{0}].[{1}].[{2}]", c.Name, cd.Name, t.Caption);
                                        changed = true;
                                    }
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            System.Console.WriteLine(ex.Message);
                        }
                    }

                    //
                    // Ontbrekende MeasureGroups aanvullen
                    //
                    foreach (MeasureGroup grp in c.MeasureGroups)
                    {
                        try
                        {
                            //
                            // hele measuregroup moet worden toegevoegd in de merge
                            //
                            if (mergedb.Cubes[c.ID].MeasureGroups.Contains(grp.ID) == false)
                            {
                                try
                                {
                                    mergedb.Cubes[c.ID].MeasureGroups.Add(grp.Clone());
                                }
                                catch (Exception ex)
                                {
                                    System.Console.WriteLine(ex.Message);
                                }
                                System.Console.WriteLine("Add MeasureGroup [{0}].[{1}]", c.Name, grp.Name);
                                changed = true;
                            }
                            else
                            {
                                //
                                // Ontbrekende Measures aanvullen
                                //
                                foreach (Measure mea in grp.Measures)
                                {
                                    //
                                    // hele measure moet worden toegevoegd in de merge
                                    //
                                    if (mergedb.Cubes[c.ID].MeasureGroups[grp.ID].Measures.Contains(mea.ID) == false)
                                    {
                                        try
                                        {
                                            mergedb.Cubes[c.ID].MeasureGroups[grp.ID].Measures.Add(mea.Clone());
                                        }
                                        catch (Exception ex)
                                        {
                                            System.Console.WriteLine(ex.Message);
                                        }
                                        System.Console.WriteLine("Add Measure [{0}].[{1}].[{2}]", c.Name, grp.Name, mea.Name);
                                        changed = true;
                                    }
                                }

                                //
                                // Ontbrekende MeasureGroupDimensions aanvullen
                                //
                                foreach (MeasureGroupDimension mgdim in grp.Dimensions)
                                {
                                    //
                                    // hele dimensie moet worden toegevoegd in de merge
                                    //
                                    if (mergedb.Cubes[c.ID].MeasureGroups[grp.ID].Dimensions.Contains(mgdim.CubeDimensionID) == false)
                                    {
                                        try
                                        {
                                            mergedb.Cubes[c.ID].MeasureGroups[grp.ID].Dimensions.Add(mgdim.Clone());
                                        }
                                        catch (Exception ex)
                                        {
                                            System.Console.WriteLine(ex.Message);
                                        }
                                        System.Console.WriteLine("Add MeasureGroupDimension [{0}].[{1}] --> [{2}]", c.Name, grp.Name, mgdim.CubeDimensionID);
                                        changed = true;
                                    }
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            System.Console.WriteLine(ex.Message);
                        }
                    }

                    //
                    // Ontbrekende Scripts aanvullen
                    //
                    foreach (MdxScript script in c.MdxScripts)
                    {
                        //
                        // hele script moet worden toegevoegd in de merge
                        //
                        if (mergedb.Cubes[c.ID].MdxScripts.Contains(script.ID) == false)
                        {
                            try
                            {
                                mergedb.Cubes[c.ID].MdxScripts.Add(script.Clone());
                            }
                            catch (Exception ex)
                            {
                                System.Console.WriteLine(ex.Message);
                            }
                            System.Console.WriteLine("Add MdxScript [{0}].[{1}]", c.Name, script.Name);
                            changed = true;
                        }
                        else
                        {
                            //
                            // Zoek de calculations
                            //
                            System.Console.WriteLine();
                            System.Console.Write("Scanning Calculations 1: ");
                            Collection<Calc> calcs = new Collection<Calc>();
                            // Only the first command of each script is scanned, on both sides.
                            // ScanScript prints one dot per calculation found.
                            ScanScript(script.Commands[0].Text, calcs);

                            //
                            // Zoek de calculations
                            //
                            System.Console.WriteLine();
                            System.Console.Write("Scanning Calculations 2: ");
                            Collection<Calc> mergecalcs = new Collection<Calc>();
                            ScanScript(mergedb.Cubes[c.ID].MdxScripts[script.ID].Commands[0].Text, mergecalcs);

                            //
                            // Ontbrekende calculations aanvullen
                            //
                            System.Console.WriteLine();
                            System.Console.WriteLine();
                            // Calculations are matched by their normalised names. For example,
                            // "CURRENTCUBE.[Measures].[Margin]" in the source matches
                            // "[MEASURES].[MARGIN]" in the merge script, since both normalise to
                            // "MARGIN". Each unmatched statement is appended to the merge script's
                            // first command after a newline, in source order.
                            foreach (Calc c1 in calcs)
                            {
                                bool found = false;
                                foreach (Calc c2 in mergecalcs)
                                {
                                    if (c1.name == c2.name)
                                    {
                                        found = true;
                                        break;
                                    }
                                }
                                if (found == false)
                                {
                                    mergedb.Cubes[c.ID].MdxScripts[script.ID].Commands[0].Text += "\n" + c1.text;
                                    System.Console.WriteLine("Add calculation [{0}].", c1.name);
                                    changed = true;
                                }

                            }
                        }

                    }

                }
            }

            //
            // Opslaan
            //
            if (changed && prescan == false)
            {
                System.Console.WriteLine("Updating [{0}] ...", mergedb.Name);
                mergedb.Update(UpdateOptions.ExpandFull);
            }

            System.Console.WriteLine("Done.");
        }


        /// <summary>
        /// Finds each "CREATE MEMBER ... AS ...;" statement in an MDX script and adds a Calc to
        /// coll. Matching uses an upper-case copy, while text is cut from the original at the same
        /// positions. The steps in each iteration are: end the statement at the first ';', then
        /// track the name until an "AS" outside brackets, then look for the next CREATE MEMBER.
        /// </summary>
        static void ScanScript(string s, Collection<Calc> coll)
        {
            string calc = "CREATE MEMBER";
            string as_ = "AS";
            string cur = "";
            bool do_name = false;
            bool copy_text = false;
            int begin = 0;
            int nbegin = 0;
            int end = 0;
            int nend = 0;
            string name = "";
            string text = "";
            int brackets = 0;
            // v has the same length as s, so an index found in v is used directly on s.
            string v = s.ToUpper();
            for (int ii = 0; ii < s.Length; ii++)
            {
                // cur keeps growing from the last completed statement, so the EndsWith tests see
                // the newest characters.
                cur += v[ii];
                // The first ';' after CREATE MEMBER ends the statement wherever it appears. text
                // runs from the C of CREATE through the ';'. A statement with no ';' before the
                // end of the script is never added.
                if (copy_text && cur.EndsWith(";"))
                {
                    copy_text = false;
                    nend = ii;
                    int l = nend - begin + 1;
                    text = s.Substring(begin, l);
                    coll.Add(new Calc(name, text));
                    cur = "";
                    System.Console.Write(".");
                }
                // Brackets are counted so that an "AS" inside a name such as [SALES AS OF] does
                // not end the name. Outside brackets, any "AS" ends it, including one inside a
                // longer word.
                if (do_name)
                {
                    if (cur.EndsWith("["))
                        ++brackets;
                    if (cur.EndsWith("]"))
                        --brackets;
                    if (cur.EndsWith(as_) && brackets == 0)
                    {
                        do_name = false;
                        // end is the index just before "AS". For "CREATE MEMBER
                        // CURRENTCUBE.[Measures].[Net Sales] AS 1;", the raw name is "
                        // CURRENTCUBE.[Measures].[Net Sales] ", which normalises to "NET SALES".
                        // The normalisation removes CURRENTCUBE, MEASURES, dots, brackets and
                        // newlines, then trims.
                        end = ii - as_.Length;
                        int l = end - nbegin + 1;
                        name = s.Substring(nbegin, l).ToUpper().Replace("CURRENTCUBE", "").Replace("MEASURES", "").Replace(".", "").Replace("[", "").Replace("]", "").Replace("\n", "").Trim();
                    }
                }
                // Only one statement is handled at a time: a CREATE MEMBER seen before the current
                // statement's ';' is ignored.
                if (cur.EndsWith(calc) && copy_text == false)
                {
                    copy_text = true;
                    do_name = true;
                    brackets = 0;
                    // begin points at the C of CREATE, so the text keeps the keyword; nbegin is
                    // just past MEMBER, where the name starts.
                    begin = ii - calc.Length + 1;
                    nbegin = ii + 1;
                }
            }
        }


        //
        // pak een tabel met FriendlyName
        //
        private static DataTable FindByFriendlyName(DataSourceView view, string friendly)
        {
            foreach (DataTable t in view.Schema.Tables)
            {
                if ((string)t.ExtendedProperties["FriendlyName"] == friendly)
                    return t;
            }
            return null;
        }

        //
        // pak een kolom
        //
        private static DataColumn FindDataColumn(DataSourceView view, string FriendlyName, string columnName)
        {
            DataTable table = view.Schema.Tables[FriendlyName];

            if (table == null)
                table = FindByFriendlyName(view, FriendlyName);

            return table == null ? null : table.Columns[columnName];
        }
		/// <summary>
		/// Prints each attribute whose bound string column in the "Logistics" view has a MaxLength
		/// that differs from the size declared in the dimension. For example, a view column with
		/// MaxLength 50 under a key column of DataSize 100 prints one line. Only prints; it changes
		/// nothing.
		/// </summary>
		private static void CheckColumns()
		{
            System.Console.WriteLine();
            System.Console.WriteLine("Scan DataSourceView: ...");

            foreach (Dimension dimension in db.Dimensions)
            {
                foreach (DimensionAttribute attribute in dimension.Attributes)
                {
                    foreach (DataItem item in attribute.KeyColumns)
                    {
                        // A DataSize of 0 means no size is declared, and such key columns are
                        // skipped.
                        if (item.DataSize != 0)
                        {
                            ColumnBinding binding1 = item.Source as ColumnBinding;
                            if (binding1 != null)
                            {
                                DataColumn c = FindDataColumn(db.DataSourceViews["Logistics"], binding1.TableID, binding1.ColumnID);

                                // Only string columns are compared. A view column with MaxLength
                                // -1, meaning no limit set, differs from any declared size and is
                                // printed.
                                if (c != null && c.DataType == typeof(string) && c.MaxLength != item.DataSize)
                                    System.Console.WriteLine(dimension.Name + ": KeyColumn: " + attribute.Name + " DSV-Size = " + c.MaxLength + " KeySize " + item.ToString() + " = " + item.DataSize);
                            }
                        }
                    }

                    //
                    // controleer de NameColumn
                    //
                    if (attribute.NameColumn != null && attribute.NameColumn.DataType == OleDbType.WChar && attribute.NameColumn.DataSize != 0)
                    {
                        ColumnBinding binding = attribute.NameColumn.Source as ColumnBinding;
                        if (binding != null)
                        {
                            DataColumn c = FindDataColumn(db.DataSourceViews["Logistics"], binding.TableID, binding.ColumnID);
                            if ( c != null && c.DataType == typeof(string) && c.MaxLength != attribute.NameColumn.DataSize )
                                System.Console.WriteLine(attribute.Name + ": NameColumn: " + attribute.Name + " DSV-Size = " + c.MaxLength + " AttributeSize = " + attribute.NameColumn.DataSize);
                        }
                    }
                }
            }
        }
        
        /// <summary>
        /// Adds the .xml files of folder first, then recurses into each subfolder, so files appear
        /// depth first. An unreadable folder throws out to Main's catch.
        /// </summary>
        private static void GetXmlReportsRecursive(string folder)
        {
            // A three-letter pattern such as "*.xml" also matches extensions that start with xml,
            // for example ".xmlx".
            string[] list = Directory.GetFiles(folder, "*.xml");
            xmlreports.AddRange(list);
            string[] folders = Directory.GetDirectories(folder);
            foreach (string rfolder in folders)
            {
                GetXmlReportsRecursive(rfolder);
            }
        }

        /// <summary>
        /// Checks one report and returns true when at least one field or value was not found. Every
        /// non-empty cubefield element anywhere in the file is checked. When checkvalues is set,
        /// every value element under a filter element is checked too, by member query. Each miss is
        /// printed with the file name and recorded upper-cased in results_not_present.
        /// </summary>
        private static bool CheckXmlReport(string xmlfile)
        {
            XmlReaderSettings settings = new XmlReaderSettings();
            settings.IgnoreWhitespace = true;
            settings.IgnoreComments = true;
            settings.CloseInput = true;

            // The shared ReadWrite mode lets a report be read while another process has it open
            // for writing.
            FileStream stream = File.Open(xmlfile, FileMode.Open
                , FileAccess.Read, FileShare.ReadWrite);

            XmlReader reader = XmlReader.Create(stream, settings);

            XmlDocument doc = new XmlDocument();

            // Malformed XML throws here and is not caught in this method, so it ends the whole
            // check in Main.
            doc.Load(reader);

            XPathNavigator navigator = doc.CreateNavigator();

            string xpath = "//cubefield";

            XPathNodeIterator nodes = navigator.Select(xpath);

            string value;
            bool isfault = false;
            while (nodes.MoveNext() == true)
            {
                // Value is the concatenated text of the node, so whitespace-only or nested content
                // is compared as a whole.
                value = nodes.Current.Value;
                // Empty elements are skipped and never count as missing.
                if (value.Length != 0 && CheckField(value, xmlfile, false) == false)
                {
                    isfault = true;
                    System.Console.WriteLine("Report: " + xmlfile);
                    System.Console.WriteLine("NOT present --> " + value);
                    string key = value.ToUpper();
                    // The key is upper-cased, so the same field in different cases, or in several
                    // reports, is stored once.
                    if (!results_not_present.ContainsKey(key))
                        results_not_present.Add(key, false);
                }
            }
            if (checkvalues)
            {
                xpath = "//filter/value";

                // Filter values go to CheckField with value=true, which always runs a member query
                // instead of a name lookup.
                nodes = navigator.Select(xpath);
                while (nodes.MoveNext() == true)
                {
                    value = nodes.Current.Value;
                    if (value.Length != 0 && CheckField(value, xmlfile, true) == false)
                    {
                        isfault = true;
                        System.Console.WriteLine("Report: " + xmlfile);
                        System.Console.WriteLine("NOT present --> " + value);
                        string key = value.ToUpper();
                        if (!results_not_present.ContainsKey(key))
                            results_not_present.Add(key, false);
                    }
                }
            }
            return isfault;
        }

        /// <summary>
        /// Rebuilds fields and fieldsVisible from cube "Logistics" of db. Measures come from the
        /// measure groups and calculations from the first command of its default script.
        /// Attributes, hierarchies and levels come from the cube dimensions whose names match a
        /// database dimension. All entries are upper-cased to match CheckField's lookups.
        /// </summary>
        private static void InitFields()
        {
            fields.Clear();
            fieldsVisible.Clear();
            string field;
            System.Console.WriteLine();
            System.Console.Write("Scan facts: ");
            //
            // Scan measures
            //
            foreach (MeasureGroup measuregroup in db.Cubes["Logistics"].MeasureGroups)
            {
                foreach (Measure measure in measuregroup.Measures)
                {

                    // A measure named "Cost" becomes "[MEASURES].[COST]", with its Visible flag as
                    // the visibility.
                    field = string.Format("[Measures].[{0}]", measure.Name);
                    fields.Add(field.ToUpper());

                    string key = field.ToUpper();
                    if (!fieldsVisible.ContainsKey(key))
                    {
                        fieldsVisible.Add(key, measure.Visible);

                        System.Console.Write(".");
                    }
                }
            }
            System.Console.WriteLine();

            //
            // Scan calculations
            //
            System.Console.WriteLine();
            System.Console.Write("Scan calculations: ");
            Collection<Calc> calcs = new Collection<Calc>();
            // Calculation names come back normalised by ScanScript, without brackets or dots,
            // before they are wrapped again here.
            ScanScript(db.Cubes["Logistics"].DefaultMdxScript.Commands[0].Text, calcs);

            //
            // Scan calculations
            //
            foreach (Calc c in calcs)
            {
                bool visible = false;

                // Only the exact spelling "VISIBLE = 1", with single spaces and in any case, marks
                // a calculation visible. "VISIBLE=1" or a text without the property counts as
                // invisible, so it is reported when used in a report.
                if (c.text.ToUpper().Contains("VISIBLE = 1"))
                    visible = true;

                // A calculation named "NET SALES" becomes "[MEASURES].[NET SALES]". A dot inside a
                // calculation name was removed by ScanScript, so such a name will not match its
                // report spelling.
                field = string.Format("[Measures].[{0}]", c.name);
                fields.Add(field.ToUpper());
                string key = field.ToUpper();
                if (!fieldsVisible.ContainsKey(key))
                {
                    fieldsVisible.Add(field.ToUpper(), visible);
                }
            }
            System.Console.WriteLine();

            //
            // Scan de cubes
            //
            System.Console.WriteLine();

            //
            // Scan de dimensies
            //
            foreach (CubeDimension dim in db.Cubes["Logistics"].Dimensions)
            {
                // Cube dimensions are matched to database dimensions by name. A cube dimension
                // whose name differs contributes no fields.
                if (db.Dimensions.ContainsName(dim.Name))
                {
                    Dimension referenced_dim = db.Dimensions.GetByName(dim.Name);

                    //
                    // Scan de dimensie attributen
                    //
                    foreach (DimensionAttribute att in referenced_dim.Attributes)
                    {
                        // With ExcludeDimensionName, attribute "Color" becomes "[COLOR]";
                        // otherwise, under dimension "Product", it becomes "[PRODUCT].[COLOR]".
                        // The database dimension's name is used, not the cube dimension's.
                        if (dim.HierarchyUniqueNameStyle == HierarchyUniqueNameStyle.ExcludeDimensionName)
                        {
                            field = string.Format("[{0}]", att.Name);
                        }
                        else
                        {
                            field = string.Format("[{0}].[{1}]", referenced_dim.Name, att.Name);
                        }
                        fields.Add(field.ToUpper());

                        string key = field.ToUpper();
                        if (!fieldsVisible.ContainsKey(key))
                        {
                            // An attribute counts as visible only when both its cube dimension and
                            // its attribute hierarchy are visible.
                            fieldsVisible.Add(field.ToUpper(), dim.Visible && att.AttributeHierarchyVisible);
                        }
                    }

                    //
                    // Scan de dimensie hierarchy's
                    //
                    foreach (Hierarchy h in referenced_dim.Hierarchies)
                    {
                        if (dim.HierarchyUniqueNameStyle == HierarchyUniqueNameStyle.ExcludeDimensionName)
                        {
                            field = string.Format("[{0}]", h.Name);
                        }
                        else
                        {
                            field = string.Format("[{0}].[{1}]", referenced_dim.Name, h.Name);
                        }
                        fields.Add(field.ToUpper());

                        foreach (Level l in h.Levels)
                        {
                            if (dim.HierarchyUniqueNameStyle == HierarchyUniqueNameStyle.ExcludeDimensionName)
                            {
                                field = string.Format("[{0}].[{1}]", h.Name, l.Name);
                            }
                            else
                            {
                                field = string.Format("[{0}].[{1}].[{2}]", referenced_dim.Name, h.Name, l.Name);
                            }
                            fields.Add(field.ToUpper());
                        }
                    }

                }
            }
        }

        /// <summary>
        /// Returns whether a report field exists. A name containing "&amp;" (a member key
        /// reference), or any filter value, is tested by running the member query, and any
        /// exception there, including bad MDX, counts as not present. Other names are looked up
        /// case-insensitively in fields. If such a name is also marked invisible, it is printed and
        /// recorded in results_invisible but still returns true.
        /// </summary>
        private static bool CheckField(string cubefield, string xmlfile, bool value)
        {
            if (cubefield.Contains("&") || value == true)
            {
                System.Console.WriteLine("Report: " + xmlfile);
                System.Console.Write("Scan value: " + cubefield);
                try
                {
                    bool success = false;
                    AdomdCommand command = new AdomdCommand(string.Format(mdx_member_present_fmt, cubefield), connection);
                    AdomdDataReader reader = command.ExecuteReader();
                    // One row read is enough to count the member as present; an empty result
                    // prints only a line break and returns false.
                    if (reader.Read())
                    {
                        success = true;
                        System.Console.WriteLine(" --> Okee.");
                    }
                    else
                    {
                        Trace.TraceInformation("not present");
                        System.Console.WriteLine();
                    }
                    reader.Close();
                    return success;
                }
                catch (Exception)
                {
                    return false;
                }
            }
            else
            {
                // Presence and visibility are judged separately. For example, "[Measures].[Cost]"
                // with Visible false is printed as invisible and recorded, and still returns true.
                bool retval = fields.Contains(cubefield.ToUpper());

                if (fieldsVisible.ContainsKey(cubefield.ToUpper()))
                {
                    string key = cubefield.ToUpper();
                    // Only names that have a visibility entry can be reported invisible, which
                    // excludes hierarchies and levels.
                    if (fieldsVisible[key] == false)
                    {
                        System.Console.WriteLine("Report: " + xmlfile);
                        System.Console.WriteLine("Invisible   --> " + cubefield);

                        if (!results_invisible.ContainsKey(key))
                            results_invisible.Add(key, false);
                    }
                }
                return retval;
            }
        }
    }
}
