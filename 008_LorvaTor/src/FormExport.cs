/*
 * Exports data to XML or CSV. The source is either a dataset that the open report's body uses or a
 * dataset file from the "datasets" folder; with the SQL job box checked, the export is scheduled
 * as a SQL Server Agent job instead of being run now. On load the form fills its lists and applies
 * command-line arguments, and in silent mode a timer runs the export and closes the form. The
 * query editor's result is kept in exportQuery together with the internal dataset it was made for,
 * and a later export of that same dataset uses it. While a query is parsed or data is exported, a
 * WaitProgress form runs on its own STA thread, and the UI thread reaches it only through Invoke.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Forms;
using System.Xml.XPath;
using System.Xml;
using System.IO;
using System.Data;
using System.Data.SqlClient;
using System.Globalization;
using System.Threading;

namespace LorvaTor
{
    public partial class FormExport : Form
    {
        public string                   report;
        public string                   caption;
        public Collection<ParameterValue>  parametervalues;
        

        /// <summary>
        /// Copied onto every ReportDataSet before its query parameters are parsed or its data is
        /// retrieved.
        /// </summary>
        public SubscribeType        Subscribe;

        /// <summary>
        /// Null when no report is open. Load then allows only external dataset files, and the
        /// export passes this value on to ReportDataSet for external files.
        /// </summary>
        private ReportInstance      reportinstance;
        /// <summary>
        /// Started only in silent mode. Deferring the export to the first tick lets Load finish
        /// before the export runs.
        /// </summary>
        private System.Windows.Forms.Timer backgroundTimer = new System.Windows.Forms.Timer();
        /// <summary>
        /// Created once per form, so the SQL job dialog keeps its values between openings.
        /// </summary>
        private FormSqlJob          formSqlJob      = new FormSqlJob();

        /// <summary>
        /// Query text returned by the dataset editor. The export applies it only when the selected
        /// dataset is the same object as exportQueryDataSet.
        /// </summary>
        private string              exportQuery;
        /// <summary>
        /// Internal dataset the stored query belongs to. It is null when the editor was opened for
        /// an external file.
        /// </summary>
        private ReportDataSet       exportQueryDataSet;


        /// <summary>
        /// Assigned on the worker thread by worker_Wait. The UI thread waits until it is non-null
        /// and has a handle before calling Invoke on it.
        /// </summary>
        private WaitProgress        wait;
        private System.Threading.ThreadStart    workerWait;
        private Thread              threadWait;
        
        /// <summary>
        /// Initial label text, read by worker_Wait when it builds the wait form, so it must be set
        /// before the thread starts.
        /// </summary>
        private string              textWait;
        public FormExport(ReportInstance reportinstance = null)
        {
            InitializeComponent();
            this.reportinstance = reportinstance;

        }

        /// <summary>
        /// The "datasets" and "export" folders are relative paths, so they resolve against the
        /// process's current directory and are created there if missing.
        /// </summary>
        private void FormExport_Load(object sender, EventArgs e)
        {
            ribbon1.OrbStyle = LorvaTor.Program.settings.RibbonStyle;

            string datadirectory = "datasets";
            if (!System.IO.Directory.Exists(datadirectory))
            {
                System.IO.Directory.CreateDirectory(datadirectory);
            }

            string exportdirectory = "export";
            if (!System.IO.Directory.Exists(exportdirectory))
            {
                System.IO.Directory.CreateDirectory(exportdirectory);
            }

            if (reportinstance != null)
            {
                #region DataSets uit deze instantie van het rapport
                // The navigator is moved to the first element, the document root, so the
                // namespaces in scope there can be read and registered.
                XPathNavigator xpNavigator = reportinstance.doc.CreateNavigator();
                XmlNamespaceManager nsmgr = new XmlNamespaceManager(xpNavigator.NameTable);
                xpNavigator.MoveToFollowing(XPathNodeType.Element);
                IDictionary<string, string> nameSpaces = xpNavigator.GetNamespacesInScope(XmlNamespaceScope.All);

                nsmgr = new XmlNamespaceManager(xpNavigator.NameTable);

                // Bouw een Namespace table
                string prefix;
                foreach (KeyValuePair<string, string> pair in nameSpaces)
                {
                    // The default namespace has an empty prefix, and XPath cannot match unprefixed
                    // names against it. It is therefore registered as "d", which the select below
                    // relies on.
                    prefix = (pair.Key.Length == 0) ? "d" : pair.Key;
                    nsmgr.AddNamespace(prefix, pair.Value);
                }

                {
                    // Finds every DataSetName element anywhere under Body, that is, each dataset
                    // the report's body refers to.
                    XPathNodeIterator xpni = xpNavigator.Select("//d:Body//d:DataSetName", nsmgr);
                    if (xpni != null)
                    {
                        // Keying on the name drops repeats, so a dataset used by several report
                        // items appears once, and it also sorts the list by name. Names missing
                        // from ReportDataSets are skipped.
                        SortedList<string, ReportDataSet> dss = new SortedList<string, ReportDataSet>();
                        while (xpni.MoveNext())
                        {
                            string dataSetName = xpni.Current.Value;
                            if (reportinstance.ReportDataSets.ContainsKey(dataSetName))
                            {
                                ReportDataSet rds = reportinstance.ReportDataSets[dataSetName];
                                if (!dss.ContainsKey(dataSetName))
                                {
                                    dss.Add(rds.Name, rds);
                                }
                            }
                        }

                        // Binding through a table makes SelectedValue return the ReportDataSet
                        // object while the list shows its name.
                        DataTable dt = new DataTable();
                        dt.Columns.Add("Name", typeof(string));
                        dt.Columns.Add("ReportDataSet", typeof(ReportDataSet));
                        foreach (KeyValuePair<string, ReportDataSet> kvp in dss)
                        {
                            dt.Rows.Add(new object[] { kvp.Value.Name, kvp.Value });
                        }
                        comboBoxDataSet.DataSource = dt;
                        comboBoxDataSet.ValueMember = "ReportDataSet";
                        comboBoxDataSet.DisplayMember = "Name";
                    }
                }
                #endregion
                // Default target is "<cwd>\export\<caption>.csv"; for example, caption "Sales"
                // gives "<cwd>\export\Sales.csv".
                textBoxFile.Text = string.Format("{0}\\{1}\\{2}.csv", Directory.GetCurrentDirectory(), exportdirectory, reportinstance.CurrentRIReport.caption);
            }
            else
            {
                // Without a report there are no internal datasets, so the form switches to
                // external files only.
                textBoxFile.Text = string.Format("{0}\\{1}\\export.csv", Directory.GetCurrentDirectory(), exportdirectory);

                comboBoxDataSet.Enabled = false;
                radioButtonDataSetIntern.Enabled = false;
                comboBoxDataSetExtern.Enabled = true;
                radioButtonDataSetExtern.Checked = true;
            }

            #region DataSets uit de datasets directory

            // Only bare file names are listed. The SQL job branch later rebuilds the full path
            // under the "datasets" folder.
            string[] files = Directory.GetFiles(datadirectory, "*.xml");
            if (files != null)
            {
                foreach (string file in files)
                {
                    comboBoxDataSetExtern.Items.Add(Path.GetFileName(file));
                }
            }

            #endregion

            #region Formaat

            // The buttonSearch and comboBoxFormat_DropDownClosed handlers read SelectedValue,
            // which is "XML" or "CSV". CSV is the default.
            DataTable tableFormat = new DataTable();
            tableFormat.Columns.Add("Format", typeof(string));
            tableFormat.Rows.Add("XML");
            tableFormat.Rows.Add("CSV");
            comboBoxFormat.DataSource = tableFormat;
            comboBoxFormat.ValueMember = "Format";
            comboBoxFormat.DisplayMember = "Format";

            comboBoxFormat.DropDownStyle = ComboBoxStyle.DropDownList;
            comboBoxFormat.SelectedValue = "CSV";

            #endregion

            // Command-line arguments override the defaults. For the dataset, only the file-name
            // part of the argument is put into the external list's text.
            if (Program.argDataSet.Length > 0)
            {
                radioButtonDataSetExtern.Checked = true;
                comboBoxDataSetExtern.Enabled = true;

                comboBoxDataSetExtern.Text = Path.GetFileName(Program.argDataSet);
            }
            if (Program.argFormat.Length > 0)
            {
                comboBoxFormat.Text = Program.argFormat;
            }
            // A bare file name goes into the export folder; for example, "out.csv" becomes
            // "<cwd>\export\out.csv". A path that includes a directory is used as given.
            if (Program.argExportFile.Length > 0)
            {
                string dir = Path.GetDirectoryName(Program.argExportFile);
                if (dir.Length == 0)
                {
                    textBoxFile.Text = string.Format("{0}\\{1}\\{2}", Directory.GetCurrentDirectory(), exportdirectory, Program.argExportFile);
                }
                else
                {
                    textBoxFile.Text = Program.argExportFile;
                }
            }

            // Runs after every selection above, so the buttons match the final state.
            EnableButtons();

            // A 100 ms timer defers the unattended export until the form's message loop is
            // running.
            if (Program.argSilent)
            {
                this.backgroundTimer.Interval = 100;
                this.backgroundTimer.Tick += new System.EventHandler(this.backgroundTimer_Tick);
                backgroundTimer.Start();
            }
        }

        /// <summary>
        /// Stopping the timer first makes it fire only once. The culture is then set to invariant
        /// so numbers and dates are written the same way on any machine.
        /// </summary>
        private void backgroundTimer_Tick(object sender, EventArgs e)
        {
            backgroundTimer.Stop();
            #region Forceer EN-US
            System.Threading.Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
            #endregion

            ribbonButtonExport_Click(this, null);
            this.Close();
        }

        /// <summary>
        /// Export and Query are enabled only when the active source list has text. The SQL job box
        /// is enabled only for external files, because the scheduled command line needs a dataset
        /// file. If neither radio button is checked, nothing changes.
        /// </summary>
        private void EnableButtons()
        {
            bool enable = false;

            if (radioButtonDataSetIntern.Checked)
            {
                enable = (comboBoxDataSet.Text.Length > 0);

                ribbonButtonExport.Enabled = enable;
                ribbonButtonQuery.Enabled  = enable;

                checkBoxSqlJob.Enabled = false;
            }
            else if (radioButtonDataSetExtern.Checked)
            {
                enable = comboBoxDataSetExtern.Text.Length > 0;
                
                ribbonButtonExport.Enabled = enable;
                ribbonButtonQuery.Enabled = enable;

                checkBoxSqlJob.Enabled = true;
            }
        }

        /// <summary>
        /// The dialog starts in the directory of the current path, or in the user's documents
        /// folder when the box is empty. Its filter follows the selected format.
        /// </summary>
        private void buttonSearch_Click(object sender, EventArgs e)
        {
            if (textBoxFile.Text.Length == 0)
            {
                saveFileDialog.InitialDirectory = 
                    System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
            }
            else
            {
                saveFileDialog.InitialDirectory = Path.GetDirectoryName(textBoxFile.Text);
            }
            if (comboBoxFormat.SelectedValue.ToString() == "CSV")
            {
                saveFileDialog.Filter = "csv bestanden (*.csv)|*.csv";
            }
            else
            {
                saveFileDialog.Filter = "xml bestanden (*.xml)|*.xml";
            }
            if (saveFileDialog.ShowDialog() == DialogResult.OK)
            {
                textBoxFile.Text = saveFileDialog.FileName;
            }
        }
        
        private void ribbonButtonSluiten_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void ribbonButtonClose_Click(object sender, EventArgs e)
        {
            Close();
        }

        /// <summary>
        /// The editor receives a new ReportDataSet built from the selected one, not the bound
        /// object itself. Its query is parsed first so the editor shows the final text.
        /// </summary>
        private void ribbonButtonQuery_Click(object sender, EventArgs e)
        {
            ReportDataSet rds;
            ReportDataSet selectedDataSet = comboBoxDataSet.SelectedValue as ReportDataSet;
            if (selectedDataSet != null)
            {
                rds = new ReportDataSet(selectedDataSet);
            }
            else
            {
                rds = null;
            }
            
            FormDataSet f = new FormDataSet();
            if (radioButtonDataSetIntern.Checked)
            {
                if (rds != null)
                {
                    #region Wacht indicator
                    // textWait is empty here because the label is set through Invoke once the form
                    // exists.
                    this.textWait = "";
                    this.workerWait = new ThreadStart(worker_Wait);
                    this.threadWait = new Thread(workerWait);
                    this.threadWait.SetApartmentState(ApartmentState.STA);
                    this.threadWait.Start();
                    // Invoke needs the window handle, so the loop spins until the worker thread
                    // has created the form and its handle.
                    while (this.wait == null || (this.wait != null && !this.wait.IsHandleCreated))
                    {
                        ;
                    }
                    this.wait.Invoke(new WaitProgress.SetText(this.wait.OnSetText), "Query opvragen ...");
                    this.wait.Invoke(new WaitProgress.SetMarquee(this.wait.OnSetMarquee), true);
                    #endregion

                    rds.Subscribe = Subscribe;
                    // The parsed query is kept both in exportQuery and on the copy, so the editor
                    // opens on the parsed text.
                    this.exportQuery = rds.ParseQueryParameters();
                    
                    #region Sluit progressbar
                    this.wait.Invoke(new WaitProgress.SetClose(this.wait.OnClose));
                    #endregion

                    rds.DataSetQuery = this.exportQuery;

                    f.rds = rds;
                }
            }
            else if (radioButtonDataSetExtern.Checked)
            {
                // For an external source, the editor gets only the file name from the list.
                f.DataSetFile = comboBoxDataSetExtern.Text;
            }
            f.ShowDialog();
            // The edited query is remembered together with the internal dataset it came from. For
            // external files exportQueryDataSet is null, so the export never applies this query to
            // an internal dataset.
            this.exportQuery = f.rds.DataSetQuery;
            this.exportQueryDataSet = radioButtonDataSetIntern.Checked ? selectedDataSet : null;

            #region Opnieuw laden externe datasets

            // The external list is rebuilt after the editor closes, so dataset files created or
            // removed meanwhile show up, and the buttons are refreshed.
            string datadirectory = "datasets";
            if (!System.IO.Directory.Exists(datadirectory))
            {
                System.IO.Directory.CreateDirectory(datadirectory);
            }

            string[] files = Directory.GetFiles(datadirectory, "*.xml");
            if (files != null)
            {
                comboBoxDataSetExtern.Items.Clear();
                foreach (string file in files)
                {
                    comboBoxDataSetExtern.Items.Add(Path.GetFileName(file));
                }
            }
            EnableButtons();
            #endregion
        }
        
        /// <summary>
        /// Runs on the STA thread. It builds the wait form centered over this form, and
        /// Application.Run then keeps that thread's message loop going until OnClose closes the
        /// form.
        /// </summary>
        private void worker_Wait()
        {
            wait = new WaitProgress();
            wait.cancel = false;
            wait.labelWait.Text = this.textWait;
            wait.Location = new System.Drawing.Point(
                this.Location.X + ((this.Width - wait.Width) / 2),
                this.Location.Y + ((this.Height - wait.Height) / 2));

            Application.Run(wait);
        }



        /// <summary>
        /// If no command was passed on the command line and export is not allowed, the click ends
        /// with a notice. The notice is shown in a message box, or logged in silent mode.
        /// </summary>
        private void ribbonButtonExport_Click(object sender, EventArgs e)
        {
            if (Program.argCmd.Length == 0 && !Program.ssrs.IsExport())
            {
                if (!Program.argSilent)
                {
                    MessageBox.Show("Deze functionaliteit is uitgeschakeld.\nNeem contact op met LORROLIO.", "", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
                else
                {
                    Program.Log("Deze functionaliteit is uitgeschakeld.\nNeem contact op met LORROLIO.");
                }
                return;
            }
            
            #region SqlJob
            // Runs only for external files with the box checked. It creates a job that exports
            // later, and nothing is exported now.
            if (checkBoxSqlJob.Enabled && checkBoxSqlJob.Checked)
            {
                // Sql job dialoog
                if (this.formSqlJob.ShowDialog() == DialogResult.OK)
                {
                    SqlConnection sqlConnection = null;
                    try
                    {
                        // Connects to msdb on the configured server with Windows integrated
                        // security, because the SQL Server Agent job procedures live in msdb.
                        string connstring = string.Format("Data Source={0};Initial Catalog=msdb", Program.settings.SSRSSqlServer);
                        SqlConnectionStringBuilder sqlCSB = new SqlConnectionStringBuilder(connstring);
                        sqlCSB.IntegratedSecurity = true;

                        sqlConnection = new SqlConnection(sqlCSB.ConnectionString);

                        sqlConnection.Open();
                        #region MSSQL
                        // A single batch creates the job and adds one CmdExec step that runs
                        // @command. It then adds a schedule with freq_type 1, which runs once at
                        // @activeDate and @activeTime, and targets the job at @serverName.
                        string sql = @"--Add a job
EXEC dbo.sp_add_job
    @job_name = @jobName ;
--Add a job step named process step. This step runs the stored procedure
EXEC sp_add_jobstep
    @job_name = @jobName,
    @step_name = N'Export step',
    @subsystem = N'CMDEXEC',
    @command = @command
--Schedule the job at a specified date and time
exec sp_add_jobschedule @job_name = @jobName,
@name = @scheduleName,
@freq_type=1,
@active_start_date = @activeDate,
@active_start_time = @activeTime
-- Add the job to the SQL Server Server
EXEC dbo.sp_add_jobserver
    @job_name =  @jobName,
    @server_name = @serverName";
                        #endregion

                        #region Dataset
                        // Full path of the chosen dataset file under "<cwd>\datasets".
                        string dataset  = string.Format(@"{0}\datasets\{1}", Directory.GetCurrentDirectory(), comboBoxDataSetExtern.Text);
                        #endregion

                        // The executable path is rebuilt from the current directory and the
                        // executable's file name.
                        string file     = Path.GetFileName(System.Windows.Forms.Application.ExecutablePath);
                        string filepath = string.Format(@"{0}\{1}", Directory.GetCurrentDirectory(), file);

                        #region CmdLine
                        // The scheduled job starts this executable unattended with "/export", the
                        // format, the dataset file and the export file, then SILENT. For example:
                        // "<cwd>\app.exe" /export CSV "<cwd>\datasets\sales.xml" "<cwd>\export\sales.csv"
                        // SILENT. All paths are made absolute from the current directory when the
                        // job is created.
                        string cmdline  = string.Format(@"""{0}"" /export {1} ""{2}"" ""{3}"" SILENT", filepath, comboBoxFormat.Text, dataset, textBoxFile.Text);
                        #endregion
                        
                        #region Datum & Tijd
                        // The start date is taken as an eight-digit integer in year-month-day
                        // order, and the start time as HHmmss; for example, 14:05:09 gives 140509.
                        // Both values read the clock separately.
                        DateTime now = DateTime.Now;
                        int activeDate = int.Parse(now.ToString("yyyyMMdd"));
                        
                        now = DateTime.Now;
                        int activeTime = int.Parse(now.ToString("HHmmss"));
                        #endregion
                        
                        // A timeout of 0 removes the command time limit. A null job name or server
                        // name is sent as an empty string.
                        SqlCommand sqlCmd = new SqlCommand(sql, sqlConnection);
                        sqlCmd.CommandTimeout = 0; // unlimited
                        sqlCmd.Parameters.AddWithValue("@jobName", formSqlJob.SqlJobName ?? string.Empty);
                        sqlCmd.Parameters.AddWithValue("@command", cmdline);
                        sqlCmd.Parameters.AddWithValue("@scheduleName", "Schedule " + formSqlJob.SqlJobName);
                        sqlCmd.Parameters.AddWithValue("@activeDate", activeDate);
                        sqlCmd.Parameters.AddWithValue("@activeTime", activeTime);
                        sqlCmd.Parameters.AddWithValue("@serverName", Program.settings.SSRSSqlServer ?? string.Empty);

                        sqlCmd.ExecuteNonQuery();

                        sqlConnection.Close();

                        MessageBox.Show(string.Format("Sql Job {0} is aangemaakt.", formSqlJob.SqlJobName), "", MessageBoxButtons.OK, MessageBoxIcon.Information);
                        
                    }
                    catch (Exception ex)
                    {
                        // The connection is closed if it is still open, and the error is shown in
                        // a message box, also in silent mode.
                        if (sqlConnection != null && sqlConnection.State == ConnectionState.Open)
                        {
                            sqlConnection.Close();
                        }
                        MessageBox.Show(ex.Message, "", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }
            }
            #endregion
            else
            {
                #region Button disable
                // The ribbon buttons are disabled while exporting. They are re-enabled at the end,
                // and on the early returns for a declined overwrite, a missing dataset file or
                // empty data.
                ribbonButtonClose.Enabled = false;
                ribbonButtonExport.Enabled = false;
                ribbonButtonQuery.Enabled = false;
                ribbonButtonSluiten.Enabled = false;
                #endregion
                
                #region Bestaat het bestand met de exportnaam reeds ?
                // In silent mode an existing file is always overwritten. Otherwise the user
                // decides, and No ends the export.
                DialogResult dr = DialogResult.Yes;
                if (File.Exists(textBoxFile.Text))
                {
                    if (!Program.argSilent)
                    {
                        dr = MessageBox.Show(string.Format("\"{0}\" bestaat reeds.  Overschrijven ?", textBoxFile.Text), "", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                    }
                    else
                    {
                        dr = DialogResult.Yes;
                    }

                    if (dr == DialogResult.No)
                    {
                        ribbonButtonClose.Enabled = true;
                        ribbonButtonExport.Enabled = true;
                        ribbonButtonQuery.Enabled = true;
                        ribbonButtonSluiten.Enabled = true;

                        return;
                    }
                }
                #endregion

                #region Exporteren
                try
                {
                    // textWait is set before the thread starts, because worker_Wait reads it when
                    // building the form.
                    this.textWait = string.Format("Exporteren \"{0}\" ...", textBoxFile.Text);
                    this.workerWait = new ThreadStart(worker_Wait);
                    this.threadWait = new Thread(workerWait);
                    this.threadWait.SetApartmentState(ApartmentState.STA);
                    this.threadWait.Start();
                    while (this.wait == null || (this.wait != null && !this.wait.IsHandleCreated))
                    {
                        ;
                    }
                    this.wait.Invoke(new WaitProgress.SetText(this.wait.OnSetText), "Exporteren ...");
                    this.wait.Invoke(new WaitProgress.SetMarquee(this.wait.OnSetMarquee), true);

                    DataTable dt = null;
                    if (radioButtonDataSetIntern.Checked)
                    {
                        ReportDataSet rds = comboBoxDataSet.SelectedValue as ReportDataSet;
                        if (rds == null)
                        {
                            wait.Invoke(new WaitProgress.SetClose(wait.OnClose));
                            return;
                        }

                        // The edited query is applied only when it was made for this same dataset
                        // object, compared by reference.
                        if (this.exportQuery != null && rds == this.exportQueryDataSet)
                        {
                            rds.DataSetQuery = this.exportQuery;
                        }
                        rds.Subscribe = Subscribe;
                        dt = rds.RetrieveData(true);
                    }
                    else
                    {
                        // The external file is loaded into a new ReportDataSet. If loading fails,
                        // the user gets a message, or the failure is logged in silent mode, and
                        // the export ends.
                        ReportDataSet rds = new ReportDataSet(reportinstance);
                        if (!rds.LoadDataSet(comboBoxDataSetExtern.Text))
                        {
                            string msg = string.Format("DataSet {0} is niet aanwezig", comboBoxDataSetExtern.Text);
                            if (!Program.argSilent)
                            {
                                MessageBox.Show(msg, "", MessageBoxButtons.OK, MessageBoxIcon.Error);
                            }
                            else
                            {
                                Program.Log(msg);
                            }

                            wait.Invoke(new WaitProgress.SetClose(wait.OnClose));
                            ribbonButtonClose.Enabled = true;
                            ribbonButtonExport.Enabled = true;
                            ribbonButtonQuery.Enabled = true;
                            ribbonButtonSluiten.Enabled = true;
                            return;
                        }

                        dt = rds.RetrieveData(true);
                    }

                    // Null data writes no file. The wait form is closed and, when not silent, the
                    // user is told.
                    if (dt == null)
                    {
                        wait.Invoke(new WaitProgress.SetClose(wait.OnClose));
                        if (!Program.argSilent)
                        {
                            MessageBox.Show(string.Format("Geen export gegevens aanwezig."), "", MessageBoxButtons.OK, MessageBoxIcon.Information);
                        }
                        
                        #region Buttons Enable
                        ribbonButtonClose.Enabled = true;
                        ribbonButtonExport.Enabled = true;
                        ribbonButtonQuery.Enabled = true;
                        ribbonButtonSluiten.Enabled = true;
                        #endregion

                        return;
                    }

                    // The writer is chosen by the target file's extension, not by the format list.
                    // Only an exact ".xml" gives XML; for example, "out.XML" is written as CSV.
                    string ext = Path.GetExtension(textBoxFile.Text);
                    if (ext == ".xml")
                    {
                        // The table name becomes the element name of each row in the XML output.
                        dt.TableName = "Row";

                        #region Forceer EN-US
                        System.Threading.Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
                        #endregion
                        
                        dt.WriteXml(textBoxFile.Text, true);

                        string filexsd;
                        // The schema goes next to the data file with ".xsd"; for example,
                        // "export\r.xml" gets "export\r.xsd".
                        filexsd = textBoxFile.Text.Replace(".xml", ".xsd");
                        dt.WriteXmlSchema(filexsd, true);
                        
                    }
                    else
                    {
                        LorvaTor.Program.WriteToCsvFile(dt, textBoxFile.Text);
                    }

                    #region Sluit progressbar
                    this.wait.Invoke(new WaitProgress.SetClose(this.wait.OnClose));
                    #endregion
                    
                    if (!Program.argSilent)
                    {
                        MessageBox.Show(string.Format("Exporteren is uitgevoerd."), "", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    }

                }
                catch(Exception ex)
                {
                    #region Sluit progressbar
                    // The wait form is closed before reporting the error, which is shown in a
                    // message box or logged in silent mode.
                    wait.Invoke(new WaitProgress.SetClose(wait.OnClose));
                    #endregion

                    if (!Program.argSilent)
                    {
                        MessageBox.Show(ex.Message, "", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                    else
                    {
                        Program.Log(ex.Message);
                    }
                }

                #region Buttons Enable
                ribbonButtonClose.Enabled = true;
                ribbonButtonExport.Enabled = true;
                ribbonButtonQuery.Enabled = true;
                ribbonButtonSluiten.Enabled = true;
                #endregion
                
                #endregion
            }
        }

        private void comboBoxFormat_SelectedIndexChanged(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// The extension is rebuilt from the chosen format in lower case; for example,
        /// "C:\x\export\sales.csv" with XML chosen becomes "C:\x\export\sales.xml".
        /// </summary>
        private void comboBoxFormat_DropDownClosed(object sender, EventArgs e)
        {
            string filename = Path.GetFileNameWithoutExtension(textBoxFile.Text);
            string directory = Path.GetDirectoryName(textBoxFile.Text);

            textBoxFile.Text = string.Format("{0}\\{1}.{2}", directory, filename, comboBoxFormat.SelectedValue.ToString().ToLower());
        }

        /// <summary>
        /// The Click handlers switch which source list is editable, while the CheckedChanged
        /// handlers below refresh the buttons.
        /// </summary>
        private void radioButtonDataSetIntern_Click(object sender, EventArgs e)
        {
            comboBoxDataSetExtern.Enabled = false;
            comboBoxDataSet.Enabled = true;
        }

        private void radioButtonDataSetExtern_Click(object sender, EventArgs e)
        {
            comboBoxDataSetExtern.Enabled = true;
            comboBoxDataSet.Enabled = false;
        }

        private void comboBoxDataSetExtern_SelectedIndexChanged(object sender, EventArgs e)
        {
            EnableButtons();
        }

        private void comboBoxDataSet_SelectedIndexChanged(object sender, EventArgs e)
        {
            EnableButtons();
        }

        private void radioButtonDataSetIntern_CheckedChanged(object sender, EventArgs e)
        {
            EnableButtons();
        }

        private void radioButtonDataSetExtern_CheckedChanged(object sender, EventArgs e)
        {
            EnableButtons();
        }
    }
}
