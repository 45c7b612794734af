namespace risetup
{
    partial class FormReplicationSetup
    {
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.checkBoxInitRepl = new System.Windows.Forms.CheckBox();
            this.checkBoxInitSubscription = new System.Windows.Forms.CheckBox();
            this.checkedListBoxCompany = new System.Windows.Forms.CheckedListBox();
            this.buttonApply = new System.Windows.Forms.Button();
            this.labelCompanySelection = new System.Windows.Forms.Label();
            this.buttonRefresh = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // checkBoxInitRepl
            // 
            this.checkBoxInitRepl.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.checkBoxInitRepl.AutoSize = true;
            this.checkBoxInitRepl.Checked = true;
            this.checkBoxInitRepl.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBoxInitRepl.Location = new System.Drawing.Point(12, 316);
            this.checkBoxInitRepl.Name = "checkBoxInitRepl";
            this.checkBoxInitRepl.Size = new System.Drawing.Size(237, 17);
            this.checkBoxInitRepl.TabIndex = 36;
            this.checkBoxInitRepl.Text = "Initieer Replicatie (Volledig opnieuw instellen)";
            this.checkBoxInitRepl.UseVisualStyleBackColor = true;
            // 
            // checkBoxInitSubscription
            // 
            this.checkBoxInitSubscription.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.checkBoxInitSubscription.AutoSize = true;
            this.checkBoxInitSubscription.Checked = true;
            this.checkBoxInitSubscription.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBoxInitSubscription.Location = new System.Drawing.Point(12, 293);
            this.checkBoxInitSubscription.Name = "checkBoxInitSubscription";
            this.checkBoxInitSubscription.Size = new System.Drawing.Size(209, 17);
            this.checkBoxInitSubscription.TabIndex = 35;
            this.checkBoxInitSubscription.Text = "Initiele data-overdracht Subscription RI";
            this.checkBoxInitSubscription.UseVisualStyleBackColor = true;
            // 
            // checkedListBoxCompany
            // 
            this.checkedListBoxCompany.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.checkedListBoxCompany.FormattingEnabled = true;
            this.checkedListBoxCompany.Location = new System.Drawing.Point(12, 43);
            this.checkedListBoxCompany.Name = "checkedListBoxCompany";
            this.checkedListBoxCompany.Size = new System.Drawing.Size(412, 244);
            this.checkedListBoxCompany.TabIndex = 37;
            this.checkedListBoxCompany.ItemCheck += new System.Windows.Forms.ItemCheckEventHandler(this.checkedListBoxCompany_ItemCheck);
            // 
            // buttonApply
            // 
            this.buttonApply.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonApply.Location = new System.Drawing.Point(349, 345);
            this.buttonApply.Name = "buttonApply";
            this.buttonApply.Size = new System.Drawing.Size(75, 23);
            this.buttonApply.TabIndex = 38;
            this.buttonApply.Text = "Sluiten";
            this.buttonApply.UseVisualStyleBackColor = true;
            this.buttonApply.Click += new System.EventHandler(this.buttonApply_Click);
            // 
            // labelCompanySelection
            // 
            this.labelCompanySelection.AutoSize = true;
            this.labelCompanySelection.Location = new System.Drawing.Point(12, 17);
            this.labelCompanySelection.Name = "labelCompanySelection";
            this.labelCompanySelection.Size = new System.Drawing.Size(165, 13);
            this.labelCompanySelection.TabIndex = 39;
            this.labelCompanySelection.Text = "Company selection for replication.";
            // 
            // buttonRefresh
            // 
            this.buttonRefresh.Location = new System.Drawing.Point(349, 289);
            this.buttonRefresh.Name = "buttonRefresh";
            this.buttonRefresh.Size = new System.Drawing.Size(75, 23);
            this.buttonRefresh.TabIndex = 40;
            this.buttonRefresh.Text = "Refresh";
            this.buttonRefresh.UseVisualStyleBackColor = true;
            this.buttonRefresh.Click += new System.EventHandler(this.buttonRefresh_Click);
            // 
            // FormReplicationSetup
            // 
            this.AcceptButton = this.buttonApply;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.buttonApply;
            this.ClientSize = new System.Drawing.Size(436, 380);
            this.Controls.Add(this.buttonRefresh);
            this.Controls.Add(this.labelCompanySelection);
            this.Controls.Add(this.buttonApply);
            this.Controls.Add(this.checkedListBoxCompany);
            this.Controls.Add(this.checkBoxInitRepl);
            this.Controls.Add(this.checkBoxInitSubscription);
            this.Name = "FormReplicationSetup";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Replicatie instellingen";
            this.VisibleChanged += new System.EventHandler(this.FormReplicationSetup_VisibleChanged);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
        private System.Windows.Forms.Button buttonApply;
        internal System.Windows.Forms.CheckBox checkBoxInitRepl;
        internal System.Windows.Forms.CheckBox checkBoxInitSubscription;
        internal System.Windows.Forms.CheckedListBox checkedListBoxCompany;
        internal System.Windows.Forms.Label labelCompanySelection;
        private System.Windows.Forms.Button buttonRefresh;
    }
}
