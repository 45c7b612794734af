/*
 * A dialog that gathers the connection choices for an Analysis Services check or merge run and
 * writes them into static state on Program. Leaving the server box connects Program.server and
 * lists its databases in both project boxes. The Check button then looks up the chosen names
 * through that same server object, setting Program.db and, when Merge is ticked, Program.mergedb,
 * before closing with OK. The Merge box switches which inputs can be used.
 */
namespace richeck
{
    using System;
    using System.ComponentModel;
    using System.Data;
    using System.Drawing;
    using System.Windows.Forms;
    using Microsoft.AnalysisServices;

    public class ConnectDlg : Form
    {
        private System.ComponentModel.IContainer components = null;
        private Label label1;
        private Label label2;
        private Button buttonUpdate;
        private Button buttonCancel;
        public TextBox textBoxServer;
        public ComboBox comboBoxDb;
        private Label labelFolder;
        public TextBox textBoxFolder;
        private Button buttonFolder;
        public ComboBox comboBoxMergeDb;
        private Label labelMergeDb;
        public CheckBox checkBoxMerge;
        public CheckBox checkBoxPrescan;

        /// <summary>
        /// Set only by the Check button from the controls; until then they are null.
        /// </summary>
        public string server;
        public string db;
        public string mergedb;

        /// <summary>
        /// Copied from the Check values box on Check; stays false if the dialog is closed with
        /// Exit.
        /// </summary>
        public bool checkvalues = false;
        private CheckBox checkBoxValues;
        
        
        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Enter fires Check through AcceptButton, and Esc or Exit closes with Cancel because Exit
        /// carries DialogResult.Cancel. Tab index 0 puts the server box first, so tabbing out of it
        /// fires the Leave handler that connects.
        /// </summary>
        private void InitializeComponent()
        {
            this.textBoxServer = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.buttonUpdate = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.comboBoxDb = new System.Windows.Forms.ComboBox();
            this.labelFolder = new System.Windows.Forms.Label();
            this.textBoxFolder = new System.Windows.Forms.TextBox();
            this.buttonFolder = new System.Windows.Forms.Button();
            this.comboBoxMergeDb = new System.Windows.Forms.ComboBox();
            this.labelMergeDb = new System.Windows.Forms.Label();
            this.checkBoxMerge = new System.Windows.Forms.CheckBox();
            this.checkBoxPrescan = new System.Windows.Forms.CheckBox();
            this.checkBoxValues = new System.Windows.Forms.CheckBox();
            this.SuspendLayout();
            // 
            // textBoxServer
            // 
            this.textBoxServer.Location = new System.Drawing.Point(159, 46);
            this.textBoxServer.Name = "textBoxServer";
            this.textBoxServer.Size = new System.Drawing.Size(348, 20);
            this.textBoxServer.TabIndex = 0;
            this.textBoxServer.Text = "localhost\\lorrolio";
            this.textBoxServer.Leave += new System.EventHandler(this.textBoxServer_Leave);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(74, 49);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(79, 13);
            this.label1.TabIndex = 2;
            this.label1.Text = "Analysis Server";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(72, 75);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(81, 13);
            this.label2.TabIndex = 3;
            this.label2.Text = "Analysis Project";
            // 
            // buttonUpdate
            // 
            this.buttonUpdate.Location = new System.Drawing.Point(432, 165);
            this.buttonUpdate.Name = "buttonUpdate";
            this.buttonUpdate.Size = new System.Drawing.Size(75, 23);
            this.buttonUpdate.TabIndex = 7;
            this.buttonUpdate.Text = "Check";
            this.buttonUpdate.UseVisualStyleBackColor = true;
            this.buttonUpdate.Click += new System.EventHandler(this.buttonUpdate_Click);
            // 
            // buttonCancel
            // 
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Location = new System.Drawing.Point(351, 165);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(75, 23);
            this.buttonCancel.TabIndex = 8;
            this.buttonCancel.Text = "Exit";
            this.buttonCancel.UseVisualStyleBackColor = true;
            // 
            // comboBoxDb
            // 
            this.comboBoxDb.FormattingEnabled = true;
            this.comboBoxDb.Location = new System.Drawing.Point(159, 72);
            this.comboBoxDb.Name = "comboBoxDb";
            this.comboBoxDb.Size = new System.Drawing.Size(348, 21);
            this.comboBoxDb.TabIndex = 1;
            // 
            // labelFolder
            // 
            this.labelFolder.AutoSize = true;
            this.labelFolder.Location = new System.Drawing.Point(104, 130);
            this.labelFolder.Name = "labelFolder";
            this.labelFolder.Size = new System.Drawing.Size(49, 13);
            this.labelFolder.TabIndex = 5;
            this.labelFolder.Text = "Directory";
            this.labelFolder.Click += new System.EventHandler(this.labelFolder_Click);
            // 
            // textBoxFolder
            // 
            this.textBoxFolder.Location = new System.Drawing.Point(159, 126);
            this.textBoxFolder.Name = "textBoxFolder";
            this.textBoxFolder.Size = new System.Drawing.Size(324, 20);
            this.textBoxFolder.TabIndex = 3;
            this.textBoxFolder.TextChanged += new System.EventHandler(this.textBoxFolder_TextChanged);
            // 
            // buttonFolder
            // 
            this.buttonFolder.Location = new System.Drawing.Point(490, 126);
            this.buttonFolder.Name = "buttonFolder";
            this.buttonFolder.Size = new System.Drawing.Size(17, 20);
            this.buttonFolder.TabIndex = 4;
            this.buttonFolder.Text = ".";
            this.buttonFolder.UseVisualStyleBackColor = true;
            this.buttonFolder.Click += new System.EventHandler(this.buttonFolder_Click);
            // 
            // comboBoxMergeDb
            // 
            this.comboBoxMergeDb.Enabled = false;
            this.comboBoxMergeDb.FormattingEnabled = true;
            this.comboBoxMergeDb.Location = new System.Drawing.Point(159, 99);
            this.comboBoxMergeDb.Name = "comboBoxMergeDb";
            this.comboBoxMergeDb.Size = new System.Drawing.Size(348, 21);
            this.comboBoxMergeDb.TabIndex = 2;
            // 
            // labelMergeDb
            // 
            this.labelMergeDb.AutoSize = true;
            this.labelMergeDb.Enabled = false;
            this.labelMergeDb.Location = new System.Drawing.Point(39, 102);
            this.labelMergeDb.Name = "labelMergeDb";
            this.labelMergeDb.Size = new System.Drawing.Size(114, 13);
            this.labelMergeDb.TabIndex = 7;
            this.labelMergeDb.Text = "Merge Analysis Project";
            // 
            // checkBoxMerge
            // 
            this.checkBoxMerge.AutoSize = true;
            this.checkBoxMerge.Location = new System.Drawing.Point(159, 165);
            this.checkBoxMerge.Name = "checkBoxMerge";
            this.checkBoxMerge.Size = new System.Drawing.Size(56, 17);
            this.checkBoxMerge.TabIndex = 5;
            this.checkBoxMerge.Text = "Merge";
            this.checkBoxMerge.UseVisualStyleBackColor = true;
            this.checkBoxMerge.Click += new System.EventHandler(this.checkBoxMerge_Click);
            // 
            // checkBoxPrescan
            // 
            this.checkBoxPrescan.AutoSize = true;
            this.checkBoxPrescan.Checked = true;
            this.checkBoxPrescan.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBoxPrescan.Enabled = false;
            this.checkBoxPrescan.Location = new System.Drawing.Point(221, 165);
            this.checkBoxPrescan.Name = "checkBoxPrescan";
            this.checkBoxPrescan.Size = new System.Drawing.Size(65, 17);
            this.checkBoxPrescan.TabIndex = 6;
            this.checkBoxPrescan.Text = "Prescan";
            this.checkBoxPrescan.UseVisualStyleBackColor = true;
            // 
            // checkBoxValues
            // 
            this.checkBoxValues.AutoSize = true;
            this.checkBoxValues.Location = new System.Drawing.Point(159, 197);
            this.checkBoxValues.Name = "checkBoxValues";
            this.checkBoxValues.Size = new System.Drawing.Size(91, 17);
            this.checkBoxValues.TabIndex = 9;
            this.checkBoxValues.Text = "Check values";
            this.checkBoxValues.UseVisualStyleBackColor = true;
            // 
            // ConnectDlg
            // 
            this.AcceptButton = this.buttonUpdate;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new System.Drawing.Size(603, 251);
            this.Controls.Add(this.checkBoxValues);
            this.Controls.Add(this.checkBoxPrescan);
            this.Controls.Add(this.checkBoxMerge);
            this.Controls.Add(this.comboBoxMergeDb);
            this.Controls.Add(this.labelMergeDb);
            this.Controls.Add(this.buttonFolder);
            this.Controls.Add(this.labelFolder);
            this.Controls.Add(this.textBoxFolder);
            this.Controls.Add(this.comboBoxDb);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonUpdate);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.textBoxServer);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Name = "ConnectDlg";
            this.ShowIcon = false;
            this.Text = "richeck (270.2014.06.26)";
            this.Load += new System.EventHandler(this.ConnectDlg_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

	
        }
        
        public ConnectDlg()
        {
            InitializeComponent();

        }

        private void buttonUpdate_Click(object sender, EventArgs e)
        {
            // Text is read rather than the selected item, so a project name typed by hand is
            // looked up too.
            server = textBoxServer.Text;
            db = comboBoxDb.Text;
            mergedb = comboBoxMergeDb.Text;
            checkvalues = checkBoxValues.Checked;
            Program.db = Program.server.Databases.GetByName(db);
            // Without Merge, Program.mergedb is not touched and keeps whatever it held.
            if (checkBoxMerge.CheckState == System.Windows.Forms.CheckState.Checked)
            {
                Program.mergedb = Program.server.Databases.GetByName(mergedb);
            }
            this.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.Close();
        }

        private void ConnectDlg_Load(object sender, EventArgs e)
        {
            // Focus starts in the server box, so the first move away from it triggers the connect
            // in textBoxServer_Leave.
            textBoxServer.Select();
            // With Program Files at "C:\Program Files", this gives "C:\Program Files
            // (x86)\lorrolio\garranix intelligence".
            textBoxFolder.Text = System.Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles) + @" (x86)\lorrolio\garranix intelligence";
        }

        private void textBoxServer_Leave(object sender, EventArgs e)
        {
            try
            {
                string server = textBoxServer.Text;
                string db = "";
                string protection = "Pkt Privacy";
                if (server.ToUpper().Contains("HTTP"))
                {
                    protection = "Connect";
                }
                string connect = "Provider=MSOLAP.3;" +
                    "Cache Authentication=False;" +
                    "Persist Security Info=True;" +
                    "User ID='';"+
                    "Initial Catalog="+db+";" +
                    "Data Source="+server+";" +
                    "Impersonation Level=Impersonate;" +
                    "Location=;" +
                    "Mode=ReadWrite;" +
                    "Protection Level=" + protection + ";" +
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
                // Leaving the field again may name another server, so any earlier session is
                // closed first, and its projects leave both lists: they are filled again only
                // when Connect succeeds.
                comboBoxDb.Items.Clear();
                comboBoxMergeDb.Items.Clear();
                // Disconnecting first lets the same Program.server object take the new connection
                // string.
                if (Program.server.Connected)
                {
                    Program.server.Disconnect();
                }
                // Any failure from here on is swallowed by the handlers below, so the lists stay
                // empty or partly filled and no message is shown.
                Program.server.Connect(connect);
                foreach (Database dbb in Program.server.Databases)
                {
                    comboBoxDb.Items.Add(dbb.Name);
                    comboBoxMergeDb.Items.Add(dbb.Name);
                }
            }
            catch (Microsoft.AnalysisServices.ConnectionException)
            {
            }
            catch (Microsoft.AnalysisServices.OperationException)
            {
            }
            catch (Exception)
            {
            }
        }

        private void textBoxFolder_TextChanged(object sender, EventArgs e)
        {

        }

        private void labelFolder_Click(object sender, EventArgs e)
        {

        }

        private void buttonFolder_Click(object sender, EventArgs e)
        {
            FolderBrowserDialog dlg = new FolderBrowserDialog();
            // The browser opens at the current directory text; cancelling leaves the box
            // unchanged.
            dlg.SelectedPath = textBoxFolder.Text;
            if (dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                textBoxFolder.Text = dlg.SelectedPath;
            }
        }

        private void checkBoxMerge_Click(object sender, EventArgs e)
        {
            // Click fires after the box has toggled itself, so this reads the new state. Disabling
            // Check values does not clear it, so Check still copies its last state.
            if (checkBoxMerge.CheckState == System.Windows.Forms.CheckState.Checked)
            {
                buttonUpdate.Text = "Merge";
                labelMergeDb.Enabled = true;
                comboBoxMergeDb.Enabled = true;
                labelFolder.Enabled = false;
                textBoxFolder.Enabled = false;
                buttonFolder.Enabled = false;
                checkBoxValues.Enabled = false;
                checkBoxPrescan.Enabled = true;
            }
            else
            {
                buttonUpdate.Text = "Check";
                labelMergeDb.Enabled = false;
                comboBoxMergeDb.Enabled = false;
                labelFolder.Enabled = true;
                textBoxFolder.Enabled = true;
                buttonFolder.Enabled = true;
                checkBoxValues.Enabled = true;
                checkBoxPrescan.Enabled = false;
            }
        }
        
        
    }
}
