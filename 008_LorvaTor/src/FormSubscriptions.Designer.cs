namespace LorvaTor
{
    partial class FormSubscriptions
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
            this.listViewSubscriptions = new System.Windows.Forms.ListView();
            this.columnHeaderType = new System.Windows.Forms.ColumnHeader();
            this.columnHeaderDescription = new System.Windows.Forms.ColumnHeader();
            this.columnHeaderStatus = new System.Windows.Forms.ColumnHeader();
            this.columnHeaderLastExecuted = new System.Windows.Forms.ColumnHeader();
            this.columnHeaderOwner = new System.Windows.Forms.ColumnHeader();
            this.columnHeaderPath = new System.Windows.Forms.ColumnHeader();
            this.labelDescription = new System.Windows.Forms.Label();
            this.textBoxDescription = new System.Windows.Forms.TextBox();
            this.labelDelivery = new System.Windows.Forms.Label();
            this.labelExtension = new System.Windows.Forms.Label();
            this.dataGridViewSettings = new System.Windows.Forms.DataGridView();
            this.labelParameters = new System.Windows.Forms.Label();
            this.dataGridViewParameters = new System.Windows.Forms.DataGridView();
            this.labelSchedule = new System.Windows.Forms.Label();
            this.textBoxSchedule = new System.Windows.Forms.TextBox();
            this.buttonRefresh = new System.Windows.Forms.Button();
            this.buttonSave = new System.Windows.Forms.Button();
            this.buttonDelete = new System.Windows.Forms.Button();
            this.buttonClose = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewSettings)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewParameters)).BeginInit();
            this.SuspendLayout();
            // 
            // listViewSubscriptions
            // 
            this.listViewSubscriptions.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.listViewSubscriptions.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeaderType,
            this.columnHeaderDescription,
            this.columnHeaderStatus,
            this.columnHeaderLastExecuted,
            this.columnHeaderOwner,
            this.columnHeaderPath});
            this.listViewSubscriptions.FullRowSelect = true;
            this.listViewSubscriptions.HideSelection = false;
            this.listViewSubscriptions.Location = new System.Drawing.Point(12, 12);
            this.listViewSubscriptions.MultiSelect = false;
            this.listViewSubscriptions.Name = "listViewSubscriptions";
            this.listViewSubscriptions.Size = new System.Drawing.Size(776, 200);
            this.listViewSubscriptions.TabIndex = 0;
            this.listViewSubscriptions.UseCompatibleStateImageBehavior = false;
            this.listViewSubscriptions.View = System.Windows.Forms.View.Details;
            this.listViewSubscriptions.SelectedIndexChanged += new System.EventHandler(this.listViewSubscriptions_SelectedIndexChanged);
            // 
            // columnHeaders
            // 
            this.columnHeaderType.Text = "Type";
            this.columnHeaderType.Width = 100;
            this.columnHeaderDescription.Text = "Omschrijving";
            this.columnHeaderDescription.Width = 200;
            this.columnHeaderStatus.Text = "Status";
            this.columnHeaderStatus.Width = 140;
            this.columnHeaderLastExecuted.Text = "Laatst uitgevoerd";
            this.columnHeaderLastExecuted.Width = 110;
            this.columnHeaderOwner.Text = "Eigenaar";
            this.columnHeaderOwner.Width = 90;
            this.columnHeaderPath.Text = "Path";
            this.columnHeaderPath.Width = 130;
            // 
            // labelDescription
            // 
            this.labelDescription.AutoSize = true;
            this.labelDescription.Location = new System.Drawing.Point(12, 222);
            this.labelDescription.Name = "labelDescription";
            this.labelDescription.Text = "Omschrijving";
            // 
            // textBoxDescription
            // 
            this.textBoxDescription.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.textBoxDescription.Location = new System.Drawing.Point(110, 219);
            this.textBoxDescription.Name = "textBoxDescription";
            this.textBoxDescription.Size = new System.Drawing.Size(678, 20);
            this.textBoxDescription.TabIndex = 1;
            // 
            // labelDelivery
            // 
            this.labelDelivery.AutoSize = true;
            this.labelDelivery.Location = new System.Drawing.Point(12, 247);
            this.labelDelivery.Name = "labelDelivery";
            this.labelDelivery.Text = "Levering:";
            // 
            // labelExtension
            // 
            this.labelExtension.AutoSize = true;
            this.labelExtension.Location = new System.Drawing.Point(70, 247);
            this.labelExtension.Name = "labelExtension";
            // 
            // dataGridViewSettings
            // 
            this.dataGridViewSettings.ColumnCount = 2;
            this.dataGridViewSettings.Columns[0].HeaderText = "Naam";
            this.dataGridViewSettings.Columns[1].HeaderText = "Waarde";
            this.dataGridViewSettings.Columns[1].AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.dataGridViewSettings.Location = new System.Drawing.Point(12, 265);
            this.dataGridViewSettings.Name = "dataGridViewSettings";
            this.dataGridViewSettings.RowHeadersVisible = false;
            this.dataGridViewSettings.Size = new System.Drawing.Size(380, 150);
            this.dataGridViewSettings.TabIndex = 2;
            // 
            // labelParameters
            // 
            this.labelParameters.AutoSize = true;
            this.labelParameters.Location = new System.Drawing.Point(408, 247);
            this.labelParameters.Name = "labelParameters";
            this.labelParameters.Text = "Parameters";
            // 
            // dataGridViewParameters
            // 
            this.dataGridViewParameters.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.dataGridViewParameters.ColumnCount = 2;
            this.dataGridViewParameters.Columns[0].HeaderText = "Naam";
            this.dataGridViewParameters.Columns[1].HeaderText = "Waarde";
            this.dataGridViewParameters.Columns[1].AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.dataGridViewParameters.Location = new System.Drawing.Point(408, 265);
            this.dataGridViewParameters.Name = "dataGridViewParameters";
            this.dataGridViewParameters.RowHeadersVisible = false;
            this.dataGridViewParameters.Size = new System.Drawing.Size(380, 150);
            this.dataGridViewParameters.TabIndex = 3;
            // 
            // labelSchedule
            // 
            this.labelSchedule.AutoSize = true;
            this.labelSchedule.Location = new System.Drawing.Point(12, 422);
            this.labelSchedule.Name = "labelSchedule";
            this.labelSchedule.Text = "Schema";
            // 
            // textBoxSchedule
            // 
            this.textBoxSchedule.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.textBoxSchedule.Location = new System.Drawing.Point(12, 440);
            this.textBoxSchedule.Multiline = true;
            this.textBoxSchedule.Name = "textBoxSchedule";
            this.textBoxSchedule.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.textBoxSchedule.Size = new System.Drawing.Size(776, 45);
            this.textBoxSchedule.TabIndex = 4;
            // 
            // buttonRefresh
            // 
            this.buttonRefresh.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.buttonRefresh.Location = new System.Drawing.Point(12, 492);
            this.buttonRefresh.Name = "buttonRefresh";
            this.buttonRefresh.Size = new System.Drawing.Size(90, 23);
            this.buttonRefresh.TabIndex = 5;
            this.buttonRefresh.Text = "Vernieuwen";
            this.buttonRefresh.UseVisualStyleBackColor = true;
            this.buttonRefresh.Click += new System.EventHandler(this.buttonRefresh_Click);
            // 
            // buttonSave
            // 
            this.buttonSave.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.buttonSave.Location = new System.Drawing.Point(108, 492);
            this.buttonSave.Name = "buttonSave";
            this.buttonSave.Size = new System.Drawing.Size(90, 23);
            this.buttonSave.TabIndex = 6;
            this.buttonSave.Text = "Opslaan";
            this.buttonSave.UseVisualStyleBackColor = true;
            this.buttonSave.Click += new System.EventHandler(this.buttonSave_Click);
            // 
            // buttonDelete
            // 
            this.buttonDelete.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.buttonDelete.Location = new System.Drawing.Point(204, 492);
            this.buttonDelete.Name = "buttonDelete";
            this.buttonDelete.Size = new System.Drawing.Size(90, 23);
            this.buttonDelete.TabIndex = 7;
            this.buttonDelete.Text = "Verwijderen";
            this.buttonDelete.UseVisualStyleBackColor = true;
            this.buttonDelete.Click += new System.EventHandler(this.buttonDelete_Click);
            // 
            // buttonClose
            // 
            this.buttonClose.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonClose.Location = new System.Drawing.Point(713, 492);
            this.buttonClose.Name = "buttonClose";
            this.buttonClose.Size = new System.Drawing.Size(75, 23);
            this.buttonClose.TabIndex = 8;
            this.buttonClose.Text = "Sluiten";
            this.buttonClose.UseVisualStyleBackColor = true;
            this.buttonClose.Click += new System.EventHandler(this.buttonClose_Click);
            // 
            // FormSubscriptions
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(800, 527);
            this.Controls.Add(this.buttonClose);
            this.Controls.Add(this.buttonDelete);
            this.Controls.Add(this.buttonSave);
            this.Controls.Add(this.buttonRefresh);
            this.Controls.Add(this.textBoxSchedule);
            this.Controls.Add(this.labelSchedule);
            this.Controls.Add(this.dataGridViewParameters);
            this.Controls.Add(this.labelParameters);
            this.Controls.Add(this.dataGridViewSettings);
            this.Controls.Add(this.labelExtension);
            this.Controls.Add(this.labelDelivery);
            this.Controls.Add(this.textBoxDescription);
            this.Controls.Add(this.labelDescription);
            this.Controls.Add(this.listViewSubscriptions);
            this.Name = "FormSubscriptions";
            this.Text = "Subscriptions";
            this.Load += new System.EventHandler(this.FormSubscriptions_Load);
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewSettings)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewParameters)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        private System.Windows.Forms.ListView listViewSubscriptions;
        private System.Windows.Forms.ColumnHeader columnHeaderType;
        private System.Windows.Forms.ColumnHeader columnHeaderDescription;
        private System.Windows.Forms.ColumnHeader columnHeaderStatus;
        private System.Windows.Forms.ColumnHeader columnHeaderLastExecuted;
        private System.Windows.Forms.ColumnHeader columnHeaderOwner;
        private System.Windows.Forms.ColumnHeader columnHeaderPath;
        private System.Windows.Forms.Label labelDescription;
        private System.Windows.Forms.TextBox textBoxDescription;
        private System.Windows.Forms.Label labelDelivery;
        private System.Windows.Forms.Label labelExtension;
        private System.Windows.Forms.DataGridView dataGridViewSettings;
        private System.Windows.Forms.Label labelParameters;
        private System.Windows.Forms.DataGridView dataGridViewParameters;
        private System.Windows.Forms.Label labelSchedule;
        private System.Windows.Forms.TextBox textBoxSchedule;
        private System.Windows.Forms.Button buttonRefresh;
        private System.Windows.Forms.Button buttonSave;
        private System.Windows.Forms.Button buttonDelete;
        private System.Windows.Forms.Button buttonClose;
    }
}
