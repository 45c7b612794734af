namespace LorvaTor
{
    partial class FormOpenReport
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
            this.toolStrip = new System.Windows.Forms.ToolStrip();
            this.toolStripButtonRefresh = new System.Windows.Forms.ToolStripButton();
            this.toolStripButtonFlat = new System.Windows.Forms.ToolStripButton();
            this.toolStripButtonExport = new System.Windows.Forms.ToolStripButton();
            this.toolStripLabelUrl = new System.Windows.Forms.ToolStripLabel();
            this.webBrowser = new System.Windows.Forms.WebBrowser();
            this.panelSubscribe = new System.Windows.Forms.Panel();
            this.labelDescription = new System.Windows.Forms.Label();
            this.textBoxDescription = new System.Windows.Forms.TextBox();
            this.labelTo = new System.Windows.Forms.Label();
            this.textBoxTo = new System.Windows.Forms.TextBox();
            this.labelCC = new System.Windows.Forms.Label();
            this.textBoxCC = new System.Windows.Forms.TextBox();
            this.labelSubject = new System.Windows.Forms.Label();
            this.textBoxSubject = new System.Windows.Forms.TextBox();
            this.labelComment = new System.Windows.Forms.Label();
            this.textBoxComment = new System.Windows.Forms.TextBox();
            this.labelFormat = new System.Windows.Forms.Label();
            this.comboBoxFormat = new System.Windows.Forms.ComboBox();
            this.labelStart = new System.Windows.Forms.Label();
            this.dateTimePickerStart = new System.Windows.Forms.DateTimePicker();
            this.labelRecurrence = new System.Windows.Forms.Label();
            this.comboBoxRecurrence = new System.Windows.Forms.ComboBox();
            this.labelParameters = new System.Windows.Forms.Label();
            this.dataGridViewParameters = new System.Windows.Forms.DataGridView();
            this.buttonSubscribe = new System.Windows.Forms.Button();
            this.toolStrip.SuspendLayout();
            this.panelSubscribe.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewParameters)).BeginInit();
            this.SuspendLayout();
            // 
            // toolStrip
            // 
            this.toolStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripButtonRefresh,
            this.toolStripButtonFlat,
            this.toolStripButtonExport,
            this.toolStripLabelUrl});
            this.toolStrip.Location = new System.Drawing.Point(0, 0);
            this.toolStrip.Name = "toolStrip";
            this.toolStrip.Size = new System.Drawing.Size(1000, 25);
            this.toolStrip.TabIndex = 0;
            // 
            // toolStripButtonRefresh
            // 
            this.toolStripButtonRefresh.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.toolStripButtonRefresh.Name = "toolStripButtonRefresh";
            this.toolStripButtonRefresh.Text = "Vernieuwen";
            this.toolStripButtonRefresh.Click += new System.EventHandler(this.toolStripButtonRefresh_Click);
            // 
            // toolStripButtonFlat
            // 
            this.toolStripButtonFlat.CheckOnClick = true;
            this.toolStripButtonFlat.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.toolStripButtonFlat.Name = "toolStripButtonFlat";
            this.toolStripButtonFlat.Text = "Flat";
            this.toolStripButtonFlat.Click += new System.EventHandler(this.toolStripButtonFlat_Click);
            // 
            // toolStripButtonExport
            // 
            this.toolStripButtonExport.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.toolStripButtonExport.Name = "toolStripButtonExport";
            this.toolStripButtonExport.Text = "Exporteren";
            this.toolStripButtonExport.Click += new System.EventHandler(this.toolStripButtonExport_Click);
            // 
            // toolStripLabelUrl
            // 
            this.toolStripLabelUrl.Name = "toolStripLabelUrl";
            // 
            // webBrowser
            // 
            this.webBrowser.Dock = System.Windows.Forms.DockStyle.Fill;
            this.webBrowser.Name = "webBrowser";
            this.webBrowser.TabIndex = 1;
            // 
            // panelSubscribe
            // 
            this.panelSubscribe.Dock = System.Windows.Forms.DockStyle.Right;
            this.panelSubscribe.Name = "panelSubscribe";
            this.panelSubscribe.Size = new System.Drawing.Size(330, 675);
            this.panelSubscribe.TabIndex = 2;
            this.panelSubscribe.Controls.Add(this.labelDescription);
            this.panelSubscribe.Controls.Add(this.textBoxDescription);
            this.panelSubscribe.Controls.Add(this.labelTo);
            this.panelSubscribe.Controls.Add(this.textBoxTo);
            this.panelSubscribe.Controls.Add(this.labelCC);
            this.panelSubscribe.Controls.Add(this.textBoxCC);
            this.panelSubscribe.Controls.Add(this.labelSubject);
            this.panelSubscribe.Controls.Add(this.textBoxSubject);
            this.panelSubscribe.Controls.Add(this.labelComment);
            this.panelSubscribe.Controls.Add(this.textBoxComment);
            this.panelSubscribe.Controls.Add(this.labelFormat);
            this.panelSubscribe.Controls.Add(this.comboBoxFormat);
            this.panelSubscribe.Controls.Add(this.labelStart);
            this.panelSubscribe.Controls.Add(this.dateTimePickerStart);
            this.panelSubscribe.Controls.Add(this.labelRecurrence);
            this.panelSubscribe.Controls.Add(this.comboBoxRecurrence);
            this.panelSubscribe.Controls.Add(this.labelParameters);
            this.panelSubscribe.Controls.Add(this.dataGridViewParameters);
            this.panelSubscribe.Controls.Add(this.buttonSubscribe);
            // 
            // labelDescription
            // 
            this.labelDescription.AutoSize = true;
            this.labelDescription.Location = new System.Drawing.Point(8, 15);
            this.labelDescription.Name = "labelDescription";
            this.labelDescription.Text = "Omschrijving";
            // 
            // textBoxDescription
            // 
            this.textBoxDescription.Location = new System.Drawing.Point(90, 12);
            this.textBoxDescription.Name = "textBoxDescription";
            this.textBoxDescription.Size = new System.Drawing.Size(230, 20);
            this.textBoxDescription.TabIndex = 0;
            // 
            // labelTo
            // 
            this.labelTo.AutoSize = true;
            this.labelTo.Location = new System.Drawing.Point(8, 41);
            this.labelTo.Name = "labelTo";
            this.labelTo.Text = "Aan";
            // 
            // textBoxTo
            // 
            this.textBoxTo.Location = new System.Drawing.Point(90, 38);
            this.textBoxTo.Name = "textBoxTo";
            this.textBoxTo.Size = new System.Drawing.Size(230, 20);
            this.textBoxTo.TabIndex = 1;
            // 
            // labelCC
            // 
            this.labelCC.AutoSize = true;
            this.labelCC.Location = new System.Drawing.Point(8, 67);
            this.labelCC.Name = "labelCC";
            this.labelCC.Text = "CC";
            // 
            // textBoxCC
            // 
            this.textBoxCC.Location = new System.Drawing.Point(90, 64);
            this.textBoxCC.Name = "textBoxCC";
            this.textBoxCC.Size = new System.Drawing.Size(230, 20);
            this.textBoxCC.TabIndex = 2;
            // 
            // labelSubject
            // 
            this.labelSubject.AutoSize = true;
            this.labelSubject.Location = new System.Drawing.Point(8, 93);
            this.labelSubject.Name = "labelSubject";
            this.labelSubject.Text = "Onderwerp";
            // 
            // textBoxSubject
            // 
            this.textBoxSubject.Location = new System.Drawing.Point(90, 90);
            this.textBoxSubject.Name = "textBoxSubject";
            this.textBoxSubject.Size = new System.Drawing.Size(230, 20);
            this.textBoxSubject.TabIndex = 3;
            // 
            // labelComment
            // 
            this.labelComment.AutoSize = true;
            this.labelComment.Location = new System.Drawing.Point(8, 119);
            this.labelComment.Name = "labelComment";
            this.labelComment.Text = "Bericht";
            // 
            // textBoxComment
            // 
            this.textBoxComment.Location = new System.Drawing.Point(90, 116);
            this.textBoxComment.Name = "textBoxComment";
            this.textBoxComment.Size = new System.Drawing.Size(230, 46);
            this.textBoxComment.TabIndex = 4;
            this.textBoxComment.Multiline = true;
            // 
            // labelFormat
            // 
            this.labelFormat.AutoSize = true;
            this.labelFormat.Location = new System.Drawing.Point(8, 171);
            this.labelFormat.Name = "labelFormat";
            this.labelFormat.Text = "Formaat";
            // 
            // comboBoxFormat
            // 
            this.comboBoxFormat.Location = new System.Drawing.Point(90, 168);
            this.comboBoxFormat.Name = "comboBoxFormat";
            this.comboBoxFormat.Size = new System.Drawing.Size(230, 20);
            this.comboBoxFormat.TabIndex = 5;
            // 
            // labelStart
            // 
            this.labelStart.AutoSize = true;
            this.labelStart.Location = new System.Drawing.Point(8, 197);
            this.labelStart.Name = "labelStart";
            this.labelStart.Text = "Start";
            // 
            // dateTimePickerStart
            // 
            this.dateTimePickerStart.Location = new System.Drawing.Point(90, 194);
            this.dateTimePickerStart.Name = "dateTimePickerStart";
            this.dateTimePickerStart.Size = new System.Drawing.Size(230, 20);
            this.dateTimePickerStart.TabIndex = 6;
            this.dateTimePickerStart.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
            this.dateTimePickerStart.CustomFormat = "dd-MM-yyyy HH:mm";
            // 
            // labelRecurrence
            // 
            this.labelRecurrence.AutoSize = true;
            this.labelRecurrence.Location = new System.Drawing.Point(8, 223);
            this.labelRecurrence.Name = "labelRecurrence";
            this.labelRecurrence.Text = "Herhaling";
            // 
            // comboBoxRecurrence
            // 
            this.comboBoxRecurrence.Location = new System.Drawing.Point(90, 220);
            this.comboBoxRecurrence.Name = "comboBoxRecurrence";
            this.comboBoxRecurrence.Size = new System.Drawing.Size(230, 20);
            this.comboBoxRecurrence.TabIndex = 7;
            this.comboBoxRecurrence.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxRecurrence.Items.AddRange(new object[] { "Eenmalig", "Dagelijks", "Wekelijks", "Maandelijks" });
            // 
            // labelParameters
            // 
            this.labelParameters.AutoSize = true;
            this.labelParameters.Location = new System.Drawing.Point(8, 249);
            this.labelParameters.Name = "labelParameters";
            this.labelParameters.Text = "Parameters (leeg = standaardwaarde van het rapport)";
            // 
            // dataGridViewParameters
            // 
            this.dataGridViewParameters.ColumnCount = 2;
            this.dataGridViewParameters.Columns[0].HeaderText = "Naam";
            this.dataGridViewParameters.Columns[1].HeaderText = "Waarde";
            this.dataGridViewParameters.Columns[1].AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.dataGridViewParameters.Location = new System.Drawing.Point(8, 268);
            this.dataGridViewParameters.Name = "dataGridViewParameters";
            this.dataGridViewParameters.RowHeadersVisible = false;
            this.dataGridViewParameters.Size = new System.Drawing.Size(312, 200);
            this.dataGridViewParameters.TabIndex = 8;
            // 
            // buttonSubscribe
            // 
            this.buttonSubscribe.Location = new System.Drawing.Point(220, 476);
            this.buttonSubscribe.Name = "buttonSubscribe";
            this.buttonSubscribe.Size = new System.Drawing.Size(100, 23);
            this.buttonSubscribe.TabIndex = 9;
            this.buttonSubscribe.Text = "Subscribe";
            this.buttonSubscribe.UseVisualStyleBackColor = true;
            this.buttonSubscribe.Click += new System.EventHandler(this.buttonSubscribe_Click);
            // 
            // FormOpenReport
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1000, 700);
            this.Controls.Add(this.webBrowser);
            this.Controls.Add(this.panelSubscribe);
            this.Controls.Add(this.toolStrip);
            this.Name = "FormOpenReport";
            this.Text = "Rapport";
            this.Load += new System.EventHandler(this.FormOpenReport_Load);
            this.toolStrip.ResumeLayout(false);
            this.toolStrip.PerformLayout();
            this.panelSubscribe.ResumeLayout(false);
            this.panelSubscribe.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewParameters)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        private System.Windows.Forms.ToolStrip toolStrip;
        private System.Windows.Forms.ToolStripButton toolStripButtonRefresh;
        private System.Windows.Forms.ToolStripButton toolStripButtonFlat;
        private System.Windows.Forms.ToolStripButton toolStripButtonExport;
        private System.Windows.Forms.ToolStripLabel toolStripLabelUrl;
        private System.Windows.Forms.WebBrowser webBrowser;
        private System.Windows.Forms.Panel panelSubscribe;
        private System.Windows.Forms.Label labelDescription;
        private System.Windows.Forms.TextBox textBoxDescription;
        private System.Windows.Forms.Label labelTo;
        private System.Windows.Forms.TextBox textBoxTo;
        private System.Windows.Forms.Label labelCC;
        private System.Windows.Forms.TextBox textBoxCC;
        private System.Windows.Forms.Label labelSubject;
        private System.Windows.Forms.TextBox textBoxSubject;
        private System.Windows.Forms.Label labelComment;
        private System.Windows.Forms.TextBox textBoxComment;
        private System.Windows.Forms.Label labelFormat;
        private System.Windows.Forms.ComboBox comboBoxFormat;
        private System.Windows.Forms.Label labelStart;
        private System.Windows.Forms.DateTimePicker dateTimePickerStart;
        private System.Windows.Forms.Label labelRecurrence;
        private System.Windows.Forms.ComboBox comboBoxRecurrence;
        private System.Windows.Forms.Label labelParameters;
        private System.Windows.Forms.DataGridView dataGridViewParameters;
        private System.Windows.Forms.Button buttonSubscribe;
    }
}
