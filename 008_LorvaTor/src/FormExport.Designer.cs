namespace LorvaTor
{
    partial class FormExport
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

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormExport));
            this.textBoxFile = new System.Windows.Forms.TextBox();
            this.saveFileDialog = new System.Windows.Forms.SaveFileDialog();
            this.buttonSearch = new System.Windows.Forms.Button();
            this.comboBoxDataSet = new System.Windows.Forms.ComboBox();
            this.label2 = new System.Windows.Forms.Label();
            this.ribbon1 = new System.Windows.Forms.Ribbon();
            this.ribbonTab1 = new System.Windows.Forms.RibbonTab();
            this.ribbonPanelExport = new System.Windows.Forms.RibbonPanel();
            this.ribbonButtonClose = new System.Windows.Forms.RibbonButton();
            this.ribbonPanelExport2 = new System.Windows.Forms.RibbonPanel();
            this.ribbonButtonExport = new System.Windows.Forms.RibbonButton();
            this.ribbonButton2 = new System.Windows.Forms.RibbonButton();
            this.ribbonButton3 = new System.Windows.Forms.RibbonButton();
            this.ribbonTabSysteem = new System.Windows.Forms.RibbonTab();
            this.ribbonPanel1 = new System.Windows.Forms.RibbonPanel();
            this.ribbonButtonSluiten = new System.Windows.Forms.RibbonButton();
            this.ribbonPanelQuery = new System.Windows.Forms.RibbonPanel();
            this.ribbonButtonQuery = new System.Windows.Forms.RibbonButton();
            this.label3 = new System.Windows.Forms.Label();
            this.comboBoxFormat = new System.Windows.Forms.ComboBox();
            this.radioButtonDataSetIntern = new System.Windows.Forms.RadioButton();
            this.radioButtonDataSetExtern = new System.Windows.Forms.RadioButton();
            this.comboBoxDataSetExtern = new System.Windows.Forms.ComboBox();
            this.checkBoxSqlJob = new System.Windows.Forms.CheckBox();
            this.SuspendLayout();
            // 
            // textBoxFile
            // 
            this.textBoxFile.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.textBoxFile.Location = new System.Drawing.Point(133, 247);
            this.textBoxFile.Name = "textBoxFile";
            this.textBoxFile.Size = new System.Drawing.Size(345, 20);
            this.textBoxFile.TabIndex = 3;
            // 
            // buttonSearch
            // 
            this.buttonSearch.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonSearch.Location = new System.Drawing.Point(484, 245);
            this.buttonSearch.Name = "buttonSearch";
            this.buttonSearch.Size = new System.Drawing.Size(29, 23);
            this.buttonSearch.TabIndex = 4;
            this.buttonSearch.Text = "...";
            this.buttonSearch.UseVisualStyleBackColor = true;
            this.buttonSearch.Click += new System.EventHandler(this.buttonSearch_Click);
            // 
            // comboBoxDataSet
            // 
            this.comboBoxDataSet.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.comboBoxDataSet.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxDataSet.FormattingEnabled = true;
            this.comboBoxDataSet.Location = new System.Drawing.Point(133, 170);
            this.comboBoxDataSet.Name = "comboBoxDataSet";
            this.comboBoxDataSet.Size = new System.Drawing.Size(362, 21);
            this.comboBoxDataSet.TabIndex = 0;
            this.comboBoxDataSet.SelectedIndexChanged += new System.EventHandler(this.comboBoxDataSet_SelectedIndexChanged);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(45, 250);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(78, 13);
            this.label2.TabIndex = 5;
            this.label2.Text = "Export bestand";
            // 
            // ribbon1
            // 
            this.ribbon1.CaptionBarVisible = false;
            this.ribbon1.Font = new System.Drawing.Font("Segoe UI", 11.25F);
            this.ribbon1.Location = new System.Drawing.Point(0, 0);
            this.ribbon1.Minimized = false;
            this.ribbon1.Name = "ribbon1";
            // 
            // 
            // 
            this.ribbon1.OrbDropDown.BorderRoundness = 8;
            this.ribbon1.OrbDropDown.Location = new System.Drawing.Point(0, 0);
            this.ribbon1.OrbDropDown.Name = "";
            this.ribbon1.OrbDropDown.Size = new System.Drawing.Size(527, 447);
            this.ribbon1.OrbDropDown.TabIndex = 0;
            this.ribbon1.OrbImage = null;
            this.ribbon1.OrbStyle = System.Windows.Forms.RibbonOrbStyle.Office_2013;
            this.ribbon1.OrbVisible = false;
            this.ribbon1.RibbonTabFont = new System.Drawing.Font("Trebuchet MS", 9F);
            this.ribbon1.Size = new System.Drawing.Size(523, 127);
            this.ribbon1.TabIndex = 6;
            this.ribbon1.Tabs.Add(this.ribbonTab1);
            this.ribbon1.Tabs.Add(this.ribbonTabSysteem);
            this.ribbon1.TabsMargin = new System.Windows.Forms.Padding(12, 2, 20, 0);
            this.ribbon1.Text = "ribbon1";
            this.ribbon1.ThemeColor = System.Windows.Forms.RibbonTheme.Blue;
            // 
            // ribbonTab1
            // 
            this.ribbonTab1.Panels.Add(this.ribbonPanelExport);
            this.ribbonTab1.Panels.Add(this.ribbonPanelExport2);
            this.ribbonTab1.Text = "EXPORT";
            // 
            // ribbonPanelExport
            // 
            this.ribbonPanelExport.Items.Add(this.ribbonButtonClose);
            this.ribbonPanelExport.Text = "";
            // 
            // ribbonButtonClose
            // 
            this.ribbonButtonClose.Image = ((System.Drawing.Image)(resources.GetObject("ribbonButtonClose.Image")));
            this.ribbonButtonClose.SmallImage = ((System.Drawing.Image)(resources.GetObject("ribbonButtonClose.SmallImage")));
            this.ribbonButtonClose.Text = "Sluiten";
            this.ribbonButtonClose.Click += new System.EventHandler(this.ribbonButtonClose_Click);
            // 
            // ribbonPanelExport2
            // 
            this.ribbonPanelExport2.Items.Add(this.ribbonButtonExport);
            this.ribbonPanelExport2.Text = "";
            // 
            // ribbonButtonExport
            // 
            this.ribbonButtonExport.DropDownItems.Add(this.ribbonButton2);
            this.ribbonButtonExport.DropDownItems.Add(this.ribbonButton3);
            this.ribbonButtonExport.Image = ((System.Drawing.Image)(resources.GetObject("ribbonButtonExport.Image")));
            this.ribbonButtonExport.SmallImage = ((System.Drawing.Image)(resources.GetObject("ribbonButtonExport.SmallImage")));
            this.ribbonButtonExport.Text = "Exporteren";
            this.ribbonButtonExport.Click += new System.EventHandler(this.ribbonButtonExport_Click);
            // 
            // ribbonButton2
            // 
            this.ribbonButton2.Image = ((System.Drawing.Image)(resources.GetObject("ribbonButton2.Image")));
            this.ribbonButton2.SmallImage = ((System.Drawing.Image)(resources.GetObject("ribbonButton2.SmallImage")));
            this.ribbonButton2.Text = "ribbonButton2";
            // 
            // ribbonButton3
            // 
            this.ribbonButton3.Image = ((System.Drawing.Image)(resources.GetObject("ribbonButton3.Image")));
            this.ribbonButton3.SmallImage = ((System.Drawing.Image)(resources.GetObject("ribbonButton3.SmallImage")));
            this.ribbonButton3.Text = "ribbonButton3";
            // 
            // ribbonTabSysteem
            // 
            this.ribbonTabSysteem.Panels.Add(this.ribbonPanel1);
            this.ribbonTabSysteem.Panels.Add(this.ribbonPanelQuery);
            this.ribbonTabSysteem.Text = "DATASET";
            // 
            // ribbonPanel1
            // 
            this.ribbonPanel1.Items.Add(this.ribbonButtonSluiten);
            this.ribbonPanel1.Text = "";
            // 
            // ribbonButtonSluiten
            // 
            this.ribbonButtonSluiten.Image = ((System.Drawing.Image)(resources.GetObject("ribbonButtonSluiten.Image")));
            this.ribbonButtonSluiten.SmallImage = ((System.Drawing.Image)(resources.GetObject("ribbonButtonSluiten.SmallImage")));
            this.ribbonButtonSluiten.Text = "Sluiten";
            this.ribbonButtonSluiten.Click += new System.EventHandler(this.ribbonButtonSluiten_Click);
            // 
            // ribbonPanelQuery
            // 
            this.ribbonPanelQuery.Items.Add(this.ribbonButtonQuery);
            this.ribbonPanelQuery.Text = "";
            // 
            // ribbonButtonQuery
            // 
            this.ribbonButtonQuery.Image = ((System.Drawing.Image)(resources.GetObject("ribbonButtonQuery.Image")));
            this.ribbonButtonQuery.SmallImage = ((System.Drawing.Image)(resources.GetObject("ribbonButtonQuery.SmallImage")));
            this.ribbonButtonQuery.Text = "Bewerken";
            this.ribbonButtonQuery.Click += new System.EventHandler(this.ribbonButtonQuery_Click);
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(45, 223);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(45, 13);
            this.label3.TabIndex = 8;
            this.label3.Text = "Formaat";
            // 
            // comboBoxFormat
            // 
            this.comboBoxFormat.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxFormat.FormattingEnabled = true;
            this.comboBoxFormat.Location = new System.Drawing.Point(133, 220);
            this.comboBoxFormat.Name = "comboBoxFormat";
            this.comboBoxFormat.Size = new System.Drawing.Size(85, 21);
            this.comboBoxFormat.TabIndex = 2;
            this.comboBoxFormat.SelectedIndexChanged += new System.EventHandler(this.comboBoxFormat_SelectedIndexChanged);
            this.comboBoxFormat.DropDownClosed += new System.EventHandler(this.comboBoxFormat_DropDownClosed);
            // 
            // radioButtonDataSetIntern
            // 
            this.radioButtonDataSetIntern.AutoSize = true;
            this.radioButtonDataSetIntern.Checked = true;
            this.radioButtonDataSetIntern.Location = new System.Drawing.Point(30, 171);
            this.radioButtonDataSetIntern.Name = "radioButtonDataSetIntern";
            this.radioButtonDataSetIntern.Size = new System.Drawing.Size(94, 17);
            this.radioButtonDataSetIntern.TabIndex = 9;
            this.radioButtonDataSetIntern.TabStop = true;
            this.radioButtonDataSetIntern.Text = "DataSet Intern";
            this.radioButtonDataSetIntern.UseVisualStyleBackColor = true;
            this.radioButtonDataSetIntern.CheckedChanged += new System.EventHandler(this.radioButtonDataSetIntern_CheckedChanged);
            this.radioButtonDataSetIntern.Click += new System.EventHandler(this.radioButtonDataSetIntern_Click);
            // 
            // radioButtonDataSetExtern
            // 
            this.radioButtonDataSetExtern.AutoSize = true;
            this.radioButtonDataSetExtern.Location = new System.Drawing.Point(30, 194);
            this.radioButtonDataSetExtern.Name = "radioButtonDataSetExtern";
            this.radioButtonDataSetExtern.Size = new System.Drawing.Size(97, 17);
            this.radioButtonDataSetExtern.TabIndex = 10;
            this.radioButtonDataSetExtern.TabStop = true;
            this.radioButtonDataSetExtern.Text = "DataSet Extern";
            this.radioButtonDataSetExtern.UseVisualStyleBackColor = true;
            this.radioButtonDataSetExtern.CheckedChanged += new System.EventHandler(this.radioButtonDataSetExtern_CheckedChanged);
            this.radioButtonDataSetExtern.Click += new System.EventHandler(this.radioButtonDataSetExtern_Click);
            // 
            // comboBoxDataSetExtern
            // 
            this.comboBoxDataSetExtern.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.comboBoxDataSetExtern.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxDataSetExtern.Enabled = false;
            this.comboBoxDataSetExtern.FormattingEnabled = true;
            this.comboBoxDataSetExtern.Location = new System.Drawing.Point(133, 193);
            this.comboBoxDataSetExtern.Name = "comboBoxDataSetExtern";
            this.comboBoxDataSetExtern.Size = new System.Drawing.Size(362, 21);
            this.comboBoxDataSetExtern.TabIndex = 1;
            this.comboBoxDataSetExtern.SelectedIndexChanged += new System.EventHandler(this.comboBoxDataSetExtern_SelectedIndexChanged);
            // 
            // checkBoxSqlJob
            // 
            this.checkBoxSqlJob.AutoSize = true;
            this.checkBoxSqlJob.Location = new System.Drawing.Point(133, 273);
            this.checkBoxSqlJob.Name = "checkBoxSqlJob";
            this.checkBoxSqlJob.Size = new System.Drawing.Size(114, 17);
            this.checkBoxSqlJob.TabIndex = 5;
            this.checkBoxSqlJob.Text = "Sql Job aanmaken";
            this.checkBoxSqlJob.UseVisualStyleBackColor = true;
            // 
            // FormExport
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(523, 316);
            this.Controls.Add(this.checkBoxSqlJob);
            this.Controls.Add(this.comboBoxDataSetExtern);
            this.Controls.Add(this.radioButtonDataSetExtern);
            this.Controls.Add(this.radioButtonDataSetIntern);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.comboBoxFormat);
            this.Controls.Add(this.ribbon1);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.comboBoxDataSet);
            this.Controls.Add(this.buttonSearch);
            this.Controls.Add(this.textBoxFile);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "FormExport";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Exporteren rapport-gegevens";
            this.Load += new System.EventHandler(this.FormExport_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.TextBox textBoxFile;
        private System.Windows.Forms.SaveFileDialog saveFileDialog;
        private System.Windows.Forms.Button buttonSearch;
        private System.Windows.Forms.ComboBox comboBoxDataSet;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Ribbon ribbon1;
        private System.Windows.Forms.RibbonTab ribbonTab1;
        private System.Windows.Forms.RibbonPanel ribbonPanelExport;
        private System.Windows.Forms.RibbonButton ribbonButtonClose;
        private System.Windows.Forms.RibbonPanel ribbonPanelExport2;
        private System.Windows.Forms.RibbonButton ribbonButtonExport;
        private System.Windows.Forms.RibbonButton ribbonButton2;
        private System.Windows.Forms.RibbonButton ribbonButton3;
        private System.Windows.Forms.RibbonTab ribbonTabSysteem;
        private System.Windows.Forms.RibbonPanel ribbonPanel1;
        private System.Windows.Forms.RibbonButton ribbonButtonSluiten;
        private System.Windows.Forms.RibbonPanel ribbonPanelQuery;
        private System.Windows.Forms.RibbonButton ribbonButtonQuery;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.ComboBox comboBoxFormat;
        private System.Windows.Forms.RadioButton radioButtonDataSetIntern;
        private System.Windows.Forms.RadioButton radioButtonDataSetExtern;
        private System.Windows.Forms.ComboBox comboBoxDataSetExtern;
        private System.Windows.Forms.CheckBox checkBoxSqlJob;
    }
}
