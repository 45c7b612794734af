namespace LorvaTor
{
    partial class FormSystemSubscriptions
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormSystemSubscriptions));
            this.menuStrip1 = new System.Windows.Forms.MenuStrip();
            this.subscriptionsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.ToolStripMenuItemRefresh = new System.Windows.Forms.ToolStripMenuItem();
            this.ToolStripMenuItemHeractiveren = new System.Windows.Forms.ToolStripMenuItem();
            this.ToolStripMenuItemOpstarten = new System.Windows.Forms.ToolStripMenuItem();
            this.ToolStripMenuItemVerwijderen = new System.Windows.Forms.ToolStripMenuItem();
            this.ToolStripMenuItemOwner = new System.Windows.Forms.ToolStripMenuItem();
            this.sluitenToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.listView = new System.Windows.Forms.ListView();
            this.buttonSelectAll = new System.Windows.Forms.Button();
            this.buttonDeselectAll = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.menuStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // menuStrip1
            // 
            this.menuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.subscriptionsToolStripMenuItem});
            this.menuStrip1.Location = new System.Drawing.Point(0, 0);
            this.menuStrip1.Name = "menuStrip1";
            this.menuStrip1.Size = new System.Drawing.Size(1307, 24);
            this.menuStrip1.TabIndex = 0;
            this.menuStrip1.Text = "menuStrip1";
            this.menuStrip1.ItemClicked += new System.Windows.Forms.ToolStripItemClickedEventHandler(this.menuStrip1_ItemClicked);
            // 
            // subscriptionsToolStripMenuItem
            // 
            this.subscriptionsToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.ToolStripMenuItemRefresh,
            this.ToolStripMenuItemHeractiveren,
            this.ToolStripMenuItemOpstarten,
            this.ToolStripMenuItemVerwijderen,
            this.ToolStripMenuItemOwner,
            this.sluitenToolStripMenuItem});
            this.subscriptionsToolStripMenuItem.Name = "subscriptionsToolStripMenuItem";
            this.subscriptionsToolStripMenuItem.Size = new System.Drawing.Size(50, 20);
            this.subscriptionsToolStripMenuItem.Text = "Menu";
            // 
            // ToolStripMenuItemRefresh
            // 
            this.ToolStripMenuItemRefresh.Name = "ToolStripMenuItemRefresh";
            this.ToolStripMenuItemRefresh.Size = new System.Drawing.Size(157, 22);
            this.ToolStripMenuItemRefresh.Text = "Refresh";
            this.ToolStripMenuItemRefresh.Click += new System.EventHandler(this.refreshToolStripMenuItem_Click);
            // 
            // ToolStripMenuItemHeractiveren
            // 
            this.ToolStripMenuItemHeractiveren.Name = "ToolStripMenuItemHeractiveren";
            this.ToolStripMenuItemHeractiveren.Size = new System.Drawing.Size(157, 22);
            this.ToolStripMenuItemHeractiveren.Text = "Heractiveren";
            this.ToolStripMenuItemHeractiveren.Click += new System.EventHandler(this.ToolStripMenuItemHeractiveren_Click);
            // 
            // ToolStripMenuItemOpstarten
            // 
            this.ToolStripMenuItemOpstarten.Name = "ToolStripMenuItemOpstarten";
            this.ToolStripMenuItemOpstarten.Size = new System.Drawing.Size(157, 22);
            this.ToolStripMenuItemOpstarten.Text = "Opstarten";
            this.ToolStripMenuItemOpstarten.Click += new System.EventHandler(this.ToolStripMenuItemOpstarten_Click);
            // 
            // ToolStripMenuItemVerwijderen
            // 
            this.ToolStripMenuItemVerwijderen.Name = "ToolStripMenuItemVerwijderen";
            this.ToolStripMenuItemVerwijderen.Size = new System.Drawing.Size(157, 22);
            this.ToolStripMenuItemVerwijderen.Text = "Verwijderen";
            this.ToolStripMenuItemVerwijderen.Click += new System.EventHandler(this.verwijderenToolStripMenuItem_Click);
            // 
            // ToolStripMenuItemOwner
            // 
            this.ToolStripMenuItemOwner.Name = "ToolStripMenuItemOwner";
            this.ToolStripMenuItemOwner.Size = new System.Drawing.Size(157, 22);
            this.ToolStripMenuItemOwner.Text = "Owner Wijzigen";
            this.ToolStripMenuItemOwner.DropDownOpened += new System.EventHandler(this.ToolStripMenuItemOwner_DropDownOpened);
            this.ToolStripMenuItemOwner.Click += new System.EventHandler(this.ToolStripMenuItemOwner_Click);
            // 
            // sluitenToolStripMenuItem
            // 
            this.sluitenToolStripMenuItem.Name = "sluitenToolStripMenuItem";
            this.sluitenToolStripMenuItem.Size = new System.Drawing.Size(157, 22);
            this.sluitenToolStripMenuItem.Text = "Sluiten";
            this.sluitenToolStripMenuItem.Click += new System.EventHandler(this.sluitenToolStripMenuItem_Click);
            // 
            // listView
            // 
            this.listView.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.listView.CheckBoxes = true;
            this.listView.FullRowSelect = true;
            this.listView.HideSelection = false;
            this.listView.Location = new System.Drawing.Point(12, 27);
            this.listView.Name = "listView";
            this.listView.Size = new System.Drawing.Size(1283, 325);
            this.listView.TabIndex = 2;
            this.listView.UseCompatibleStateImageBehavior = false;
            this.listView.View = System.Windows.Forms.View.Details;
            this.listView.ColumnClick += new System.Windows.Forms.ColumnClickEventHandler(this.listView_ColumnClick);
            this.listView.SelectedIndexChanged += new System.EventHandler(this.listView_SelectedIndexChanged);
            this.listView.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.listView_MouseDoubleClick);
            // 
            // buttonSelectAll
            // 
            this.buttonSelectAll.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.buttonSelectAll.Location = new System.Drawing.Point(12, 358);
            this.buttonSelectAll.Name = "buttonSelectAll";
            this.buttonSelectAll.Size = new System.Drawing.Size(75, 23);
            this.buttonSelectAll.TabIndex = 3;
            this.buttonSelectAll.Text = "Select All";
            this.buttonSelectAll.UseVisualStyleBackColor = true;
            this.buttonSelectAll.Click += new System.EventHandler(this.buttonSelectAll_Click);
            // 
            // buttonDeselectAll
            // 
            this.buttonDeselectAll.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.buttonDeselectAll.Location = new System.Drawing.Point(93, 358);
            this.buttonDeselectAll.Name = "buttonDeselectAll";
            this.buttonDeselectAll.Size = new System.Drawing.Size(75, 23);
            this.buttonDeselectAll.TabIndex = 4;
            this.buttonDeselectAll.Text = "Deselect All";
            this.buttonDeselectAll.UseVisualStyleBackColor = true;
            this.buttonDeselectAll.Click += new System.EventHandler(this.buttonDeselectAll_Click);
            // 
            // label1
            // 
            this.label1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(174, 363);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(68, 13);
            this.label1.TabIndex = 5;
            this.label1.Text = "F5 = Refresh";
            // 
            // FormSystemSubscriptions
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1307, 403);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.buttonDeselectAll);
            this.Controls.Add(this.buttonSelectAll);
            this.Controls.Add(this.listView);
            this.Controls.Add(this.menuStrip1);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.KeyPreview = true;
            this.MainMenuStrip = this.menuStrip1;
            this.Name = "FormSystemSubscriptions";
            this.Text = "Onderhoud Subscriptions";
            this.Load += new System.EventHandler(this.FormSystemSubscriptions_Load);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.FormSystemSubscriptions_KeyDown);
            this.menuStrip1.ResumeLayout(false);
            this.menuStrip1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        private System.Windows.Forms.MenuStrip menuStrip1;
        private System.Windows.Forms.ToolStripMenuItem subscriptionsToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem ToolStripMenuItemRefresh;
        private System.Windows.Forms.ListView listView;
        private System.Windows.Forms.ToolStripMenuItem ToolStripMenuItemOpstarten;
        private System.Windows.Forms.ToolStripMenuItem sluitenToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem ToolStripMenuItemVerwijderen;
        private System.Windows.Forms.ToolStripMenuItem ToolStripMenuItemOwner;
        private System.Windows.Forms.Button buttonSelectAll;
        private System.Windows.Forms.Button buttonDeselectAll;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.ToolStripMenuItem ToolStripMenuItemHeractiveren;
    }
}
