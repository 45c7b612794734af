namespace risetup
{
    partial class FormArticles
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
            this.checkedListBoxArticles = new System.Windows.Forms.CheckedListBox();
            this.buttonSelectAll = new System.Windows.Forms.Button();
            this.buttonDeselectAll = new System.Windows.Forms.Button();
            this.buttonClose = new System.Windows.Forms.Button();
            this.checkBoxInitieel = new System.Windows.Forms.CheckBox();
            this.buttonCheckSchemas = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // checkedListBoxArticles
            // 
            this.checkedListBoxArticles.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.checkedListBoxArticles.FormattingEnabled = true;
            this.checkedListBoxArticles.Location = new System.Drawing.Point(12, 12);
            this.checkedListBoxArticles.Name = "checkedListBoxArticles";
            this.checkedListBoxArticles.Size = new System.Drawing.Size(507, 469);
            this.checkedListBoxArticles.Sorted = true;
            this.checkedListBoxArticles.TabIndex = 0;
            // 
            // buttonSelectAll
            // 
            this.buttonSelectAll.Location = new System.Drawing.Point(12, 515);
            this.buttonSelectAll.Name = "buttonSelectAll";
            this.buttonSelectAll.Size = new System.Drawing.Size(75, 23);
            this.buttonSelectAll.TabIndex = 2;
            this.buttonSelectAll.Text = "Select All";
            this.buttonSelectAll.UseVisualStyleBackColor = true;
            this.buttonSelectAll.Click += new System.EventHandler(this.buttonSelectAll_Click);
            // 
            // buttonDeselectAll
            // 
            this.buttonDeselectAll.Location = new System.Drawing.Point(93, 515);
            this.buttonDeselectAll.Name = "buttonDeselectAll";
            this.buttonDeselectAll.Size = new System.Drawing.Size(75, 23);
            this.buttonDeselectAll.TabIndex = 3;
            this.buttonDeselectAll.Text = "Deselect All";
            this.buttonDeselectAll.UseVisualStyleBackColor = true;
            this.buttonDeselectAll.Click += new System.EventHandler(this.buttonDeselectAll_Click);
            // 
            // buttonClose
            // 
            this.buttonClose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonClose.Location = new System.Drawing.Point(444, 515);
            this.buttonClose.Name = "buttonClose";
            this.buttonClose.Size = new System.Drawing.Size(75, 23);
            this.buttonClose.TabIndex = 5;
            this.buttonClose.Text = "Apply";
            this.buttonClose.UseVisualStyleBackColor = true;
            this.buttonClose.Click += new System.EventHandler(this.buttonClose_Click);
            // 
            // checkBoxInitieel
            // 
            this.checkBoxInitieel.AutoSize = true;
            this.checkBoxInitieel.Checked = true;
            this.checkBoxInitieel.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBoxInitieel.Location = new System.Drawing.Point(12, 487);
            this.checkBoxInitieel.Name = "checkBoxInitieel";
            this.checkBoxInitieel.Size = new System.Drawing.Size(108, 17);
            this.checkBoxInitieel.TabIndex = 1;
            this.checkBoxInitieel.Text = "Initieel repliceren.";
            this.checkBoxInitieel.UseVisualStyleBackColor = true;
            this.checkBoxInitieel.CheckedChanged += new System.EventHandler(this.checkBoxInitieel_CheckedChanged);
            // 
            // buttonCheckSchemas
            // 
            this.buttonCheckSchemas.Enabled = false;
            this.buttonCheckSchemas.Location = new System.Drawing.Point(174, 515);
            this.buttonCheckSchemas.Name = "buttonCheckSchemas";
            this.buttonCheckSchemas.Size = new System.Drawing.Size(102, 23);
            this.buttonCheckSchemas.TabIndex = 4;
            this.buttonCheckSchemas.Text = "Check Schemas";
            this.buttonCheckSchemas.UseVisualStyleBackColor = true;
            this.buttonCheckSchemas.Click += new System.EventHandler(this.buttonCheckSchemas_Click);
            // 
            // buttonCancel
            // 
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Location = new System.Drawing.Point(363, 515);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(75, 23);
            this.buttonCancel.TabIndex = 6;
            this.buttonCancel.Text = "Cancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
            // 
            // FormArticles
            // 
            this.AcceptButton = this.buttonClose;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new System.Drawing.Size(531, 550);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonCheckSchemas);
            this.Controls.Add(this.checkBoxInitieel);
            this.Controls.Add(this.buttonClose);
            this.Controls.Add(this.buttonDeselectAll);
            this.Controls.Add(this.buttonSelectAll);
            this.Controls.Add(this.checkedListBoxArticles);
            this.Name = "FormArticles";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Replicatie artikelen vrijgeven.";
            this.Load += new System.EventHandler(this.FormArticles_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.Button buttonSelectAll;
        private System.Windows.Forms.Button buttonDeselectAll;
        private System.Windows.Forms.Button buttonClose;
        internal System.Windows.Forms.CheckedListBox checkedListBoxArticles;
        internal System.Windows.Forms.CheckBox checkBoxInitieel;
        private System.Windows.Forms.Button buttonCancel;
        internal System.Windows.Forms.Button buttonCheckSchemas;
    }
}
