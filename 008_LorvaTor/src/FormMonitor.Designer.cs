namespace LorvaTor
{
    partial class FormMonitor
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.listViewJobs = new System.Windows.Forms.ListView();
            this.columnHeaderJobID = new System.Windows.Forms.ColumnHeader();
            this.columnHeaderName = new System.Windows.Forms.ColumnHeader();
            this.columnHeaderPath = new System.Windows.Forms.ColumnHeader();
            this.columnHeaderUser = new System.Windows.Forms.ColumnHeader();
            this.columnHeaderStart = new System.Windows.Forms.ColumnHeader();
            this.columnHeaderStatus = new System.Windows.Forms.ColumnHeader();
            this.columnHeaderAction = new System.Windows.Forms.ColumnHeader();
            this.buttonRefresh = new System.Windows.Forms.Button();
            this.buttonCancelJob = new System.Windows.Forms.Button();
            this.buttonClose = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // listViewJobs
            // 
            this.listViewJobs.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.listViewJobs.CheckBoxes = true;
            this.listViewJobs.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeaderJobID,
            this.columnHeaderName,
            this.columnHeaderPath,
            this.columnHeaderUser,
            this.columnHeaderStart,
            this.columnHeaderStatus,
            this.columnHeaderAction});
            this.listViewJobs.FullRowSelect = true;
            this.listViewJobs.HideSelection = false;
            this.listViewJobs.Location = new System.Drawing.Point(12, 12);
            this.listViewJobs.Name = "listViewJobs";
            this.listViewJobs.Size = new System.Drawing.Size(760, 300);
            this.listViewJobs.TabIndex = 0;
            this.listViewJobs.UseCompatibleStateImageBehavior = false;
            this.listViewJobs.View = System.Windows.Forms.View.Details;
            // 
            // columnHeaders
            // 
            this.columnHeaderJobID.Text = "JobID";
            this.columnHeaderJobID.Width = 120;
            this.columnHeaderName.Text = "Naam";
            this.columnHeaderName.Width = 120;
            this.columnHeaderPath.Text = "Path";
            this.columnHeaderPath.Width = 200;
            this.columnHeaderUser.Text = "Gebruiker";
            this.columnHeaderUser.Width = 90;
            this.columnHeaderStart.Text = "Gestart";
            this.columnHeaderStart.Width = 110;
            this.columnHeaderStatus.Text = "Status";
            this.columnHeaderStatus.Width = 60;
            this.columnHeaderAction.Text = "Actie";
            this.columnHeaderAction.Width = 60;
            // 
            // buttonRefresh
            // 
            this.buttonRefresh.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.buttonRefresh.Location = new System.Drawing.Point(12, 318);
            this.buttonRefresh.Name = "buttonRefresh";
            this.buttonRefresh.Size = new System.Drawing.Size(90, 23);
            this.buttonRefresh.TabIndex = 1;
            this.buttonRefresh.Text = "Vernieuwen";
            this.buttonRefresh.UseVisualStyleBackColor = true;
            this.buttonRefresh.Click += new System.EventHandler(this.buttonRefresh_Click);
            // 
            // buttonCancelJob
            // 
            this.buttonCancelJob.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.buttonCancelJob.Location = new System.Drawing.Point(108, 318);
            this.buttonCancelJob.Name = "buttonCancelJob";
            this.buttonCancelJob.Size = new System.Drawing.Size(110, 23);
            this.buttonCancelJob.TabIndex = 2;
            this.buttonCancelJob.Text = "Job annuleren";
            this.buttonCancelJob.UseVisualStyleBackColor = true;
            this.buttonCancelJob.Click += new System.EventHandler(this.buttonCancelJob_Click);
            // 
            // buttonClose
            // 
            this.buttonClose.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonClose.Location = new System.Drawing.Point(697, 318);
            this.buttonClose.Name = "buttonClose";
            this.buttonClose.Size = new System.Drawing.Size(75, 23);
            this.buttonClose.TabIndex = 3;
            this.buttonClose.Text = "Sluiten";
            this.buttonClose.UseVisualStyleBackColor = true;
            this.buttonClose.Click += new System.EventHandler(this.buttonClose_Click);
            // 
            // FormMonitor
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(784, 353);
            this.Controls.Add(this.buttonClose);
            this.Controls.Add(this.buttonCancelJob);
            this.Controls.Add(this.buttonRefresh);
            this.Controls.Add(this.listViewJobs);
            this.Name = "FormMonitor";
            this.Text = "Rapport Monitor";
            this.VisibleChanged += new System.EventHandler(this.FormMonitor_VisibleChanged);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FormMonitor_FormClosing);
            this.ResumeLayout(false);

        }

        private System.Windows.Forms.ListView listViewJobs;
        private System.Windows.Forms.ColumnHeader columnHeaderJobID;
        private System.Windows.Forms.ColumnHeader columnHeaderName;
        private System.Windows.Forms.ColumnHeader columnHeaderPath;
        private System.Windows.Forms.ColumnHeader columnHeaderUser;
        private System.Windows.Forms.ColumnHeader columnHeaderStart;
        private System.Windows.Forms.ColumnHeader columnHeaderStatus;
        private System.Windows.Forms.ColumnHeader columnHeaderAction;
        private System.Windows.Forms.Button buttonRefresh;
        private System.Windows.Forms.Button buttonCancelJob;
        private System.Windows.Forms.Button buttonClose;
    }
}
