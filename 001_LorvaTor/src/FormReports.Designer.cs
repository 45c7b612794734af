namespace LorvaTor
{
    partial class FormReports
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
            this.components = new System.ComponentModel.Container();
            this.treeView = new System.Windows.Forms.TreeView();
            this.contextMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.toolStripMenuItemDeploy = new System.Windows.Forms.ToolStripMenuItem();
            this.ToolStripMenuItemDeploySubscriptions = new System.Windows.Forms.ToolStripMenuItem();
            this.ToolStripMenuItemDeployWithoutSubscriptions = new System.Windows.Forms.ToolStripMenuItem();
            this.buttonExit = new System.Windows.Forms.Button();
            this.buttonDeploy = new System.Windows.Forms.Button();
            this.buttonEdit = new System.Windows.Forms.Button();
            this.backgroundWorker = new System.ComponentModel.BackgroundWorker();
            this.buttonSettings = new System.Windows.Forms.Button();
            this.backgroundWorkerSelect = new System.ComponentModel.BackgroundWorker();
            this.backgroundWorkerSubscriptions = new System.ComponentModel.BackgroundWorker();
            this.backgroundWorkerWithoutSubscriptions = new System.ComponentModel.BackgroundWorker();
            this.loadingCircle = new MRG.Controls.UI.LoadingCircle();
            this.contextMenuStrip.SuspendLayout();
            this.SuspendLayout();
            // 
            // treeView
            // 
            this.treeView.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.treeView.BackColor = System.Drawing.SystemColors.Window;
            this.treeView.ContextMenuStrip = this.contextMenuStrip;
            this.treeView.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.treeView.ForeColor = System.Drawing.Color.Black;
            this.treeView.FullRowSelect = true;
            this.treeView.HideSelection = false;
            this.treeView.Location = new System.Drawing.Point(12, 12);
            this.treeView.Name = "treeView";
            this.treeView.ShowLines = false;
            this.treeView.ShowPlusMinus = false;
            this.treeView.Size = new System.Drawing.Size(930, 572);
            this.treeView.TabIndex = 4;
            // 
            // contextMenuStrip
            // 
            this.contextMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripMenuItemDeploy,
            this.ToolStripMenuItemDeploySubscriptions,
            this.ToolStripMenuItemDeployWithoutSubscriptions});
            this.contextMenuStrip.Name = "contextMenuStrip";
            this.contextMenuStrip.Size = new System.Drawing.Size(232, 70);
            this.contextMenuStrip.Opening += new System.ComponentModel.CancelEventHandler(this.contextMenuStrip_Opening);
            // 
            // toolStripMenuItemDeploy
            // 
            this.toolStripMenuItemDeploy.Name = "toolStripMenuItemDeploy";
            this.toolStripMenuItemDeploy.Size = new System.Drawing.Size(231, 22);
            this.toolStripMenuItemDeploy.Text = "Deploy";
            this.toolStripMenuItemDeploy.Click += new System.EventHandler(this.toolStripMenuItem1_Click);
            // 
            // ToolStripMenuItemDeploySubscriptions
            // 
            this.ToolStripMenuItemDeploySubscriptions.Name = "ToolStripMenuItemDeploySubscriptions";
            this.ToolStripMenuItemDeploySubscriptions.Size = new System.Drawing.Size(231, 22);
            this.ToolStripMenuItemDeploySubscriptions.Text = "Deploy Subscriptions";
            this.ToolStripMenuItemDeploySubscriptions.Click += new System.EventHandler(this.ToolStripMenuItemDeploySubscriptions_Click);
            // 
            // ToolStripMenuItemDeployWithoutSubscriptions
            // 
            this.ToolStripMenuItemDeployWithoutSubscriptions.Name = "ToolStripMenuItemDeployWithoutSubscriptions";
            this.ToolStripMenuItemDeployWithoutSubscriptions.Size = new System.Drawing.Size(231, 22);
            this.ToolStripMenuItemDeployWithoutSubscriptions.Text = "Deploy Without Subscriptions";
            this.ToolStripMenuItemDeployWithoutSubscriptions.Click += new System.EventHandler(this.ToolStripMenuItemDeployWithoutSubscriptions_Click);
            // 
            // buttonExit
            // 
            this.buttonExit.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonExit.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonExit.Location = new System.Drawing.Point(700, 641);
            this.buttonExit.Name = "buttonExit";
            this.buttonExit.Size = new System.Drawing.Size(118, 23);
            this.buttonExit.TabIndex = 1;
            this.buttonExit.Text = "Exit";
            this.buttonExit.UseVisualStyleBackColor = true;
            this.buttonExit.Click += new System.EventHandler(this.buttonExit_Click);
            // 
            // buttonDeploy
            // 
            this.buttonDeploy.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonDeploy.Location = new System.Drawing.Point(824, 641);
            this.buttonDeploy.Name = "buttonDeploy";
            this.buttonDeploy.Size = new System.Drawing.Size(118, 23);
            this.buttonDeploy.TabIndex = 0;
            this.buttonDeploy.Text = "Deploy";
            this.buttonDeploy.UseVisualStyleBackColor = true;
            this.buttonDeploy.Click += new System.EventHandler(this.buttonDeployAll_Click);
            // 
            // buttonEdit
            // 
            this.buttonEdit.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.buttonEdit.Location = new System.Drawing.Point(12, 641);
            this.buttonEdit.Name = "buttonEdit";
            this.buttonEdit.Size = new System.Drawing.Size(118, 23);
            this.buttonEdit.TabIndex = 3;
            this.buttonEdit.Text = "Edit";
            this.buttonEdit.UseVisualStyleBackColor = true;
            this.buttonEdit.Click += new System.EventHandler(this.buttonEdit_Click);
            // 
            // backgroundWorker
            // 
            this.backgroundWorker.DoWork += new System.ComponentModel.DoWorkEventHandler(this.backgroundWorker_DoWork);
            // 
            // buttonSettings
            // 
            this.buttonSettings.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.buttonSettings.Location = new System.Drawing.Point(136, 641);
            this.buttonSettings.Name = "buttonSettings";
            this.buttonSettings.Size = new System.Drawing.Size(118, 23);
            this.buttonSettings.TabIndex = 2;
            this.buttonSettings.Text = "Settings";
            this.buttonSettings.UseVisualStyleBackColor = true;
            this.buttonSettings.Click += new System.EventHandler(this.buttonSettings_Click);
            // 
            // backgroundWorkerSelect
            // 
            this.backgroundWorkerSelect.DoWork += new System.ComponentModel.DoWorkEventHandler(this.backgroundWorker_DoWork_Select);
            // 
            // backgroundWorkerSubscriptions
            // 
            this.backgroundWorkerSubscriptions.DoWork += new System.ComponentModel.DoWorkEventHandler(this.backgroundWorkerSubscriptions_DoWork);
            // 
            // backgroundWorkerWithoutSubscriptions
            // 
            this.backgroundWorkerWithoutSubscriptions.DoWork += new System.ComponentModel.DoWorkEventHandler(this.backgroundWorkerWithoutSubscriptions_DoWork);
            // 
            // loadingCircle
            // 
            this.loadingCircle.Active = false;
            this.loadingCircle.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.loadingCircle.Color = System.Drawing.Color.Green;
            this.loadingCircle.InnerCircleRadius = 5;
            this.loadingCircle.Location = new System.Drawing.Point(12, 590);
            this.loadingCircle.Name = "loadingCircle";
            this.loadingCircle.NumberSpoke = 12;
            this.loadingCircle.OuterCircleRadius = 11;
            this.loadingCircle.RotationSpeed = 100;
            this.loadingCircle.Size = new System.Drawing.Size(32, 31);
            this.loadingCircle.SpokeThickness = 2;
            this.loadingCircle.StylePreset = MRG.Controls.UI.LoadingCircle.StylePresets.MacOSX;
            this.loadingCircle.TabIndex = 5;
            this.loadingCircle.Text = "loadingCircle";
            // 
            // FormReports
            // 
            this.AcceptButton = this.buttonDeploy;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.buttonExit;
            this.ClientSize = new System.Drawing.Size(954, 676);
            this.Controls.Add(this.loadingCircle);
            this.Controls.Add(this.buttonSettings);
            this.Controls.Add(this.buttonEdit);
            this.Controls.Add(this.buttonDeploy);
            this.Controls.Add(this.buttonExit);
            this.Controls.Add(this.treeView);
            this.Name = "FormReports";
            this.ShowIcon = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "SSRS Rapporten (270.2015.07.13)";
            this.Load += new System.EventHandler(this.FormReports_Load);
            this.contextMenuStrip.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.TreeView treeView;
        private System.ComponentModel.BackgroundWorker backgroundWorker;
        internal System.Windows.Forms.Button buttonExit;
        internal System.Windows.Forms.Button buttonDeploy;
        internal System.Windows.Forms.Button buttonEdit;
        private System.Windows.Forms.Button buttonSettings;
        private MRG.Controls.UI.LoadingCircle loadingCircle;
        private System.Windows.Forms.ContextMenuStrip contextMenuStrip;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItemDeploy;
        private System.Windows.Forms.ToolStripMenuItem ToolStripMenuItemDeploySubscriptions;
        private System.Windows.Forms.ToolStripMenuItem ToolStripMenuItemDeployWithoutSubscriptions;
        private System.ComponentModel.BackgroundWorker backgroundWorkerSelect;
        private System.ComponentModel.BackgroundWorker backgroundWorkerSubscriptions;
        private System.ComponentModel.BackgroundWorker backgroundWorkerWithoutSubscriptions;
    }
}
