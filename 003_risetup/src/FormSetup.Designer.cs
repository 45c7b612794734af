namespace risetup
{
    public partial class FormSetup : System.Windows.Forms.Form
    {
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.Windows.Forms.TreeNode treeNode1 = new System.Windows.Forms.TreeNode("Verzamelen Backup & Info");
            System.Windows.Forms.TreeNode treeNode2 = new System.Windows.Forms.TreeNode("Instellen SQL Server RI");
            System.Windows.Forms.TreeNode treeNode3 = new System.Windows.Forms.TreeNode("Creatie Database RI");
            System.Windows.Forms.TreeNode treeNode4 = new System.Windows.Forms.TreeNode("Instellen Replicatie RI");
            System.Windows.Forms.TreeNode treeNode5 = new System.Windows.Forms.TreeNode("Instellen Replicatie RE");
            System.Windows.Forms.TreeNode treeNode6 = new System.Windows.Forms.TreeNode("Instellen Subscription RI");
            System.Windows.Forms.TreeNode treeNode7 = new System.Windows.Forms.TreeNode("Synchroniseren RE");
            System.Windows.Forms.TreeNode treeNode8 = new System.Windows.Forms.TreeNode("Synchroniseren RI");
            System.Windows.Forms.TreeNode treeNode9 = new System.Windows.Forms.TreeNode("Instellen Stored Procedures RI");
            System.Windows.Forms.TreeNode treeNode10 = new System.Windows.Forms.TreeNode("Instellen Database RI");
            System.Windows.Forms.TreeNode treeNode11 = new System.Windows.Forms.TreeNode("Aanmaken Voorraadketting RI");
            System.Windows.Forms.TreeNode treeNode12 = new System.Windows.Forms.TreeNode("Instellen Naverwerking RI");
            System.Windows.Forms.TreeNode treeNode13 = new System.Windows.Forms.TreeNode("Uitvoeren Naverwerking RI");
            System.Windows.Forms.TreeNode treeNode14 = new System.Windows.Forms.TreeNode("Instellen Analysis Services RI");
            System.Windows.Forms.TreeNode treeNode15 = new System.Windows.Forms.TreeNode("Creatie Kubus RI");
            System.Windows.Forms.TreeNode treeNode16 = new System.Windows.Forms.TreeNode("Instellen Kubus RI");
            System.Windows.Forms.TreeNode treeNode17 = new System.Windows.Forms.TreeNode("Proces Kubus RI");
            System.Windows.Forms.TreeNode treeNode18 = new System.Windows.Forms.TreeNode("Instellen Integration Services RI");
            System.Windows.Forms.TreeNode treeNode19 = new System.Windows.Forms.TreeNode("Instellen SQL Agent RI");
            System.Windows.Forms.TreeNode treeNode20 = new System.Windows.Forms.TreeNode("SSRS Configuration Manager");
            System.Windows.Forms.TreeNode treeNode21 = new System.Windows.Forms.TreeNode("RI Reports");
            System.Windows.Forms.TreeNode treeNode22 = new System.Windows.Forms.TreeNode("Instellen Foto-module RI");
            System.Windows.Forms.TreeNode treeNode23 = new System.Windows.Forms.TreeNode("Versie");
            this.tvSetup = new System.Windows.Forms.TreeView();
            this.buttonExit = new System.Windows.Forms.Button();
            this.labelStatic2 = new System.Windows.Forms.Label();
            this.labelStatic4 = new System.Windows.Forms.Label();
            this.buttonInstall = new System.Windows.Forms.Button();
            this.comboBoxDbRI = new System.Windows.Forms.ComboBox();
            this.comboBoxDbRE = new System.Windows.Forms.ComboBox();
            this.labelStatic8 = new System.Windows.Forms.Label();
            this.labelServerREStatic = new System.Windows.Forms.Label();
            this.comboBoxServerRE = new System.Windows.Forms.ComboBox();
            this.comboBoxServerRI = new System.Windows.Forms.ComboBox();
            this.textBoxAgentAccount = new System.Windows.Forms.TextBox();
            this.textBoxAgentPassword = new System.Windows.Forms.TextBox();
            this.labelAgentAccountStatic = new System.Windows.Forms.Label();
            this.labelAgentPasswordStatic = new System.Windows.Forms.Label();
            this.buttonGetAgent = new System.Windows.Forms.Button();
            this.textBoxDataLocation = new System.Windows.Forms.TextBox();
            this.textBoxLogLocation = new System.Windows.Forms.TextBox();
            this.textBoxReplicationLocation = new System.Windows.Forms.TextBox();
            this.labelDataLocation = new System.Windows.Forms.Label();
            this.labelLogLocation = new System.Windows.Forms.Label();
            this.labelReplicationLocationStatic = new System.Windows.Forms.Label();
            this.buttonGetCurrentLocations = new System.Windows.Forms.Button();
            this.richTextBoxOutput = new System.Windows.Forms.RichTextBox();
            this.label10 = new System.Windows.Forms.Label();
            this.label11 = new System.Windows.Forms.Label();
            this.comboBoxCompany = new System.Windows.Forms.ComboBox();
            this.labelStatic9 = new System.Windows.Forms.Label();
            this.backgroundWorker = new System.ComponentModel.BackgroundWorker();
            this.checkBoxAgentDisabled = new System.Windows.Forms.CheckBox();
            this.buttonEditOutput = new System.Windows.Forms.Button();
            this.timer = new System.Windows.Forms.Timer(this.components);
            this.labelElapsedTime = new System.Windows.Forms.Label();
            this.buttonRetry = new System.Windows.Forms.Button();
            this.buttonEdit = new System.Windows.Forms.Button();
            this.labelBackLocation = new System.Windows.Forms.Label();
            this.textBoxBackupLocation = new System.Windows.Forms.TextBox();
            this.comboBoxDedicated = new System.Windows.Forms.ComboBox();
            this.labelStatic1 = new System.Windows.Forms.Label();
            this.labelStatic3 = new System.Windows.Forms.Label();
            this.comboBoxAnalysisRI = new System.Windows.Forms.ComboBox();
            this.textBoxMemory = new System.Windows.Forms.TextBox();
            this.labelMemory = new System.Windows.Forms.Label();
            this.labelMemoryStatic = new System.Windows.Forms.Label();
            this.buttonMemory = new System.Windows.Forms.Button();
            this.checkBoxMemory = new System.Windows.Forms.CheckBox();
            this.comboBoxTemplate = new System.Windows.Forms.ComboBox();
            this.buttonReplSetup = new System.Windows.Forms.Button();
            this.labelReplSetup = new System.Windows.Forms.Label();
            this.buttonInstallatie = new System.Windows.Forms.Button();
            this.loadingCircle = new MRG.Controls.UI.LoadingCircle();
            this.SuspendLayout();
            // 
            // tvSetup
            // 
            this.tvSetup.BackColor = System.Drawing.SystemColors.Control;
            this.tvSetup.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.tvSetup.CheckBoxes = true;
            this.tvSetup.FullRowSelect = true;
            this.tvSetup.Location = new System.Drawing.Point(12, 52);
            this.tvSetup.Name = "tvSetup";
            treeNode1.Checked = true;
            treeNode1.Name = "Verzamelen Backup & Info";
            treeNode1.Text = "Verzamelen Backup & Info";
            treeNode2.Checked = true;
            treeNode2.Name = "Instellen SQL Server RI";
            treeNode2.Text = "Instellen SQL Server RI";
            treeNode3.Checked = true;
            treeNode3.ForeColor = System.Drawing.Color.Black;
            treeNode3.Name = "Creatie Database RI";
            treeNode3.Text = "Creatie Database RI";
            treeNode4.Checked = true;
            treeNode4.Name = "Instellen Replicatie RI";
            treeNode4.Text = "Instellen Replicatie RI";
            treeNode5.Checked = true;
            treeNode5.Name = "Instellen Replicatie RE";
            treeNode5.Text = "Instellen Replicatie RE";
            treeNode6.Checked = true;
            treeNode6.Name = "Instellen Subscription RI";
            treeNode6.Text = "Instellen Subscription RI";
            treeNode7.Checked = true;
            treeNode7.Name = "Synchroniseren RE";
            treeNode7.Text = "Synchroniseren RE";
            treeNode8.Checked = true;
            treeNode8.Name = "Synchroniseren RI";
            treeNode8.Text = "Synchroniseren RI";
            treeNode9.Checked = true;
            treeNode9.Name = "Instellen Stored Procedures RI";
            treeNode9.Text = "Instellen Stored Procedures RI";
            treeNode10.Checked = true;
            treeNode10.Name = "Instellen Database RI";
            treeNode10.Text = "Instellen Database RI";
            treeNode11.Checked = true;
            treeNode11.Name = "Aanmaken Voorraadketting RI";
            treeNode11.Text = "Aanmaken Voorraadketting RI";
            treeNode12.Checked = true;
            treeNode12.Name = "Instellen Naverwerking RI";
            treeNode12.Text = "Instellen Naverwerking RI";
            treeNode13.Checked = true;
            treeNode13.Name = "Uitvoeren Naverwerking RI";
            treeNode13.Text = "Uitvoeren Naverwerking RI";
            treeNode14.Checked = true;
            treeNode14.Name = "Instellen Analysis Services RI";
            treeNode14.Text = "Instellen Analysis Services RI";
            treeNode15.Checked = true;
            treeNode15.Name = "Creatie Kubus RI";
            treeNode15.Text = "Creatie Kubus RI";
            treeNode16.Checked = true;
            treeNode16.Name = "Instellen Kubus RI";
            treeNode16.Text = "Instellen Kubus RI";
            treeNode17.Checked = true;
            treeNode17.Name = "Proces Kubus RI";
            treeNode17.Text = "Proces Kubus RI";
            treeNode18.Checked = true;
            treeNode18.Name = "Instellen Integration Services RI";
            treeNode18.Text = "Instellen Integration Services RI";
            treeNode19.Checked = true;
            treeNode19.Name = "Instellen SQL Agent RI";
            treeNode19.Text = "Instellen SQL Agent RI";
            treeNode20.Checked = true;
            treeNode20.Name = "SSRS Configuration Manager";
            treeNode20.Text = "SSRS Configuration Manager";
            treeNode21.Checked = true;
            treeNode21.Name = "RI Reports";
            treeNode21.Text = "RI Reports";
            treeNode22.Checked = true;
            treeNode22.Name = "Instellen Foto-module RI";
            treeNode22.Text = "Instellen Foto-module RI";
            treeNode23.Name = "Versie";
            treeNode23.Text = "Versie";
            this.tvSetup.Nodes.AddRange(new System.Windows.Forms.TreeNode[] {
            treeNode1,
            treeNode2,
            treeNode3,
            treeNode4,
            treeNode5,
            treeNode6,
            treeNode7,
            treeNode8,
            treeNode9,
            treeNode10,
            treeNode11,
            treeNode12,
            treeNode13,
            treeNode14,
            treeNode15,
            treeNode16,
            treeNode17,
            treeNode18,
            treeNode19,
            treeNode20,
            treeNode21,
            treeNode22,
            treeNode23});
            this.tvSetup.ShowLines = false;
            this.tvSetup.Size = new System.Drawing.Size(205, 382);
            this.tvSetup.TabIndex = 22;
            this.tvSetup.BeforeSelect += new System.Windows.Forms.TreeViewCancelEventHandler(this.tvSetup_BeforeSelect);
            this.tvSetup.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.tvSetup_AfterSelect);
            // 
            // buttonExit
            // 
            this.buttonExit.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonExit.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonExit.Location = new System.Drawing.Point(547, 564);
            this.buttonExit.Name = "buttonExit";
            this.buttonExit.Size = new System.Drawing.Size(75, 23);
            this.buttonExit.TabIndex = 28;
            this.buttonExit.Text = "&Afsluiten";
            this.buttonExit.UseVisualStyleBackColor = true;
            this.buttonExit.Click += new System.EventHandler(this.buttonExit_Click);
            // 
            // labelStatic2
            // 
            this.labelStatic2.AutoSize = true;
            this.labelStatic2.Location = new System.Drawing.Point(284, 86);
            this.labelStatic2.Name = "labelStatic2";
            this.labelStatic2.Size = new System.Drawing.Size(76, 13);
            this.labelStatic2.TabIndex = 2;
            this.labelStatic2.Text = "SQL Server RI";
            this.labelStatic2.Click += new System.EventHandler(this.label1_Click);
            // 
            // labelStatic4
            // 
            this.labelStatic4.AutoSize = true;
            this.labelStatic4.Location = new System.Drawing.Point(269, 200);
            this.labelStatic4.Name = "labelStatic4";
            this.labelStatic4.Size = new System.Drawing.Size(91, 13);
            this.labelStatic4.TabIndex = 3;
            this.labelStatic4.Text = "SQL Database RI";
            // 
            // buttonInstall
            // 
            this.buttonInstall.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonInstall.Location = new System.Drawing.Point(445, 564);
            this.buttonInstall.Name = "buttonInstall";
            this.buttonInstall.Size = new System.Drawing.Size(96, 23);
            this.buttonInstall.TabIndex = 27;
            this.buttonInstall.Text = "Installeer";
            this.buttonInstall.UseVisualStyleBackColor = true;
            this.buttonInstall.Click += new System.EventHandler(this.buttonInstall_Click);
            // 
            // comboBoxDbRI
            // 
            this.comboBoxDbRI.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.comboBoxDbRI.FormattingEnabled = true;
            this.comboBoxDbRI.Location = new System.Drawing.Point(366, 197);
            this.comboBoxDbRI.Name = "comboBoxDbRI";
            this.comboBoxDbRI.Size = new System.Drawing.Size(257, 21);
            this.comboBoxDbRI.TabIndex = 7;
            this.comboBoxDbRI.Text = "NA";
            this.comboBoxDbRI.DropDown += new System.EventHandler(this.comboBoxDbRI_DropDown);
            this.comboBoxDbRI.Leave += new System.EventHandler(this.comboBoxDbRI_Leave);
            // 
            // comboBoxDbRE
            // 
            this.comboBoxDbRE.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.comboBoxDbRE.FormattingEnabled = true;
            this.comboBoxDbRE.Location = new System.Drawing.Point(366, 468);
            this.comboBoxDbRE.Name = "comboBoxDbRE";
            this.comboBoxDbRE.Size = new System.Drawing.Size(257, 21);
            this.comboBoxDbRE.TabIndex = 18;
            this.comboBoxDbRE.DropDown += new System.EventHandler(this.comboBoxDbRE_DropDown);
            this.comboBoxDbRE.SelectionChangeCommitted += new System.EventHandler(this.comboBoxDbRE_SelectionChangeCommitted);
            // 
            // labelStatic8
            // 
            this.labelStatic8.AutoSize = true;
            this.labelStatic8.Location = new System.Drawing.Point(265, 471);
            this.labelStatic8.Name = "labelStatic8";
            this.labelStatic8.Size = new System.Drawing.Size(95, 13);
            this.labelStatic8.TabIndex = 7;
            this.labelStatic8.Text = "SQL Database RE";
            // 
            // labelServerREStatic
            // 
            this.labelServerREStatic.AutoSize = true;
            this.labelServerREStatic.Location = new System.Drawing.Point(280, 445);
            this.labelServerREStatic.Name = "labelServerREStatic";
            this.labelServerREStatic.Size = new System.Drawing.Size(80, 13);
            this.labelServerREStatic.TabIndex = 6;
            this.labelServerREStatic.Text = "SQL Server RE";
            // 
            // comboBoxServerRE
            // 
            this.comboBoxServerRE.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.comboBoxServerRE.FormattingEnabled = true;
            this.comboBoxServerRE.Location = new System.Drawing.Point(366, 442);
            this.comboBoxServerRE.Name = "comboBoxServerRE";
            this.comboBoxServerRE.Size = new System.Drawing.Size(257, 21);
            this.comboBoxServerRE.Sorted = true;
            this.comboBoxServerRE.TabIndex = 17;
            this.comboBoxServerRE.DropDown += new System.EventHandler(this.comboBoxServerRE_DropDown);
            this.comboBoxServerRE.TextChanged += new System.EventHandler(this.comboBoxServerRE_TextChanged);
            this.comboBoxServerRE.Enter += new System.EventHandler(this.comboBoxServerRE_Enter);
            this.comboBoxServerRE.Leave += new System.EventHandler(this.comboBoxServerRE_Leave);
            // 
            // comboBoxServerRI
            // 
            this.comboBoxServerRI.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.comboBoxServerRI.FormattingEnabled = true;
            this.comboBoxServerRI.Location = new System.Drawing.Point(366, 83);
            this.comboBoxServerRI.Name = "comboBoxServerRI";
            this.comboBoxServerRI.Size = new System.Drawing.Size(257, 21);
            this.comboBoxServerRI.Sorted = true;
            this.comboBoxServerRI.TabIndex = 1;
            this.comboBoxServerRI.DropDown += new System.EventHandler(this.comboBoxServerRI_DropDown);
            this.comboBoxServerRI.SelectedIndexChanged += new System.EventHandler(this.comboBoxServerRI_SelectedIndexChanged);
            this.comboBoxServerRI.TextChanged += new System.EventHandler(this.comboBoxServerRI_TextChanged);
            this.comboBoxServerRI.Enter += new System.EventHandler(this.comboBoxServerRI_Enter);
            this.comboBoxServerRI.Leave += new System.EventHandler(this.comboBoxServerRI_Leave);
            // 
            // textBoxAgentAccount
            // 
            this.textBoxAgentAccount.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.textBoxAgentAccount.Enabled = false;
            this.textBoxAgentAccount.Location = new System.Drawing.Point(366, 360);
            this.textBoxAgentAccount.Name = "textBoxAgentAccount";
            this.textBoxAgentAccount.Size = new System.Drawing.Size(257, 20);
            this.textBoxAgentAccount.TabIndex = 13;
            // 
            // textBoxAgentPassword
            // 
            this.textBoxAgentPassword.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.textBoxAgentPassword.Enabled = false;
            this.textBoxAgentPassword.Location = new System.Drawing.Point(366, 387);
            this.textBoxAgentPassword.Name = "textBoxAgentPassword";
            this.textBoxAgentPassword.Size = new System.Drawing.Size(257, 20);
            this.textBoxAgentPassword.TabIndex = 14;
            this.textBoxAgentPassword.UseSystemPasswordChar = true;
            // 
            // labelAgentAccountStatic
            // 
            this.labelAgentAccountStatic.AutoSize = true;
            this.labelAgentAccountStatic.Enabled = false;
            this.labelAgentAccountStatic.Location = new System.Drawing.Point(258, 363);
            this.labelAgentAccountStatic.Name = "labelAgentAccountStatic";
            this.labelAgentAccountStatic.Size = new System.Drawing.Size(102, 13);
            this.labelAgentAccountStatic.TabIndex = 12;
            this.labelAgentAccountStatic.Text = "SQL Agent Account";
            // 
            // labelAgentPasswordStatic
            // 
            this.labelAgentPasswordStatic.AutoSize = true;
            this.labelAgentPasswordStatic.Enabled = false;
            this.labelAgentPasswordStatic.Location = new System.Drawing.Point(252, 390);
            this.labelAgentPasswordStatic.Name = "labelAgentPasswordStatic";
            this.labelAgentPasswordStatic.Size = new System.Drawing.Size(108, 13);
            this.labelAgentPasswordStatic.TabIndex = 13;
            this.labelAgentPasswordStatic.Text = "SQL Agent Password";
            // 
            // buttonGetAgent
            // 
            this.buttonGetAgent.Location = new System.Drawing.Point(366, 413);
            this.buttonGetAgent.Name = "buttonGetAgent";
            this.buttonGetAgent.Size = new System.Drawing.Size(155, 26);
            this.buttonGetAgent.TabIndex = 15;
            this.buttonGetAgent.Text = "Get Current Agent Account";
            this.buttonGetAgent.UseVisualStyleBackColor = true;
            this.buttonGetAgent.Click += new System.EventHandler(this.buttonGetAgent_Click);
            // 
            // textBoxDataLocation
            // 
            this.textBoxDataLocation.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.textBoxDataLocation.Location = new System.Drawing.Point(366, 224);
            this.textBoxDataLocation.Name = "textBoxDataLocation";
            this.textBoxDataLocation.Size = new System.Drawing.Size(257, 20);
            this.textBoxDataLocation.TabIndex = 8;
            // 
            // textBoxLogLocation
            // 
            this.textBoxLogLocation.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.textBoxLogLocation.Location = new System.Drawing.Point(366, 250);
            this.textBoxLogLocation.Name = "textBoxLogLocation";
            this.textBoxLogLocation.Size = new System.Drawing.Size(257, 20);
            this.textBoxLogLocation.TabIndex = 9;
            // 
            // textBoxReplicationLocation
            // 
            this.textBoxReplicationLocation.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.textBoxReplicationLocation.Location = new System.Drawing.Point(366, 302);
            this.textBoxReplicationLocation.Name = "textBoxReplicationLocation";
            this.textBoxReplicationLocation.Size = new System.Drawing.Size(257, 20);
            this.textBoxReplicationLocation.TabIndex = 11;
            // 
            // labelDataLocation
            // 
            this.labelDataLocation.AutoSize = true;
            this.labelDataLocation.Location = new System.Drawing.Point(262, 227);
            this.labelDataLocation.Name = "labelDataLocation";
            this.labelDataLocation.Size = new System.Drawing.Size(98, 13);
            this.labelDataLocation.TabIndex = 17;
            this.labelDataLocation.Text = "SQL Data Location";
            // 
            // labelLogLocation
            // 
            this.labelLogLocation.AutoSize = true;
            this.labelLogLocation.Location = new System.Drawing.Point(267, 253);
            this.labelLogLocation.Name = "labelLogLocation";
            this.labelLogLocation.Size = new System.Drawing.Size(93, 13);
            this.labelLogLocation.TabIndex = 18;
            this.labelLogLocation.Text = "SQL Log Location";
            // 
            // labelReplicationLocationStatic
            // 
            this.labelReplicationLocationStatic.AutoSize = true;
            this.labelReplicationLocationStatic.Location = new System.Drawing.Point(232, 305);
            this.labelReplicationLocationStatic.Name = "labelReplicationLocationStatic";
            this.labelReplicationLocationStatic.Size = new System.Drawing.Size(128, 13);
            this.labelReplicationLocationStatic.TabIndex = 19;
            this.labelReplicationLocationStatic.Text = "SQL Replication Location";
            this.labelReplicationLocationStatic.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // buttonGetCurrentLocations
            // 
            this.buttonGetCurrentLocations.Location = new System.Drawing.Point(366, 331);
            this.buttonGetCurrentLocations.Name = "buttonGetCurrentLocations";
            this.buttonGetCurrentLocations.Size = new System.Drawing.Size(155, 26);
            this.buttonGetCurrentLocations.TabIndex = 12;
            this.buttonGetCurrentLocations.Text = "Get Current Locations";
            this.buttonGetCurrentLocations.UseVisualStyleBackColor = true;
            this.buttonGetCurrentLocations.Click += new System.EventHandler(this.buttonGetCurrentLocations_Click);
            // 
            // richTextBoxOutput
            // 
            this.richTextBoxOutput.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.richTextBoxOutput.AutoWordSelection = true;
            this.richTextBoxOutput.BackColor = System.Drawing.SystemColors.Control;
            this.richTextBoxOutput.Location = new System.Drawing.Point(12, 593);
            this.richTextBoxOutput.Name = "richTextBoxOutput";
            this.richTextBoxOutput.ReadOnly = true;
            this.richTextBoxOutput.Size = new System.Drawing.Size(611, 103);
            this.richTextBoxOutput.TabIndex = 32;
            this.richTextBoxOutput.Text = "";
            // 
            // label10
            // 
            this.label10.AutoSize = true;
            this.label10.Location = new System.Drawing.Point(11, 570);
            this.label10.Name = "label10";
            this.label10.Size = new System.Drawing.Size(94, 13);
            this.label10.TabIndex = 29;
            this.label10.Text = "Installatie verslag :";
            // 
            // label11
            // 
            this.label11.AutoSize = true;
            this.label11.Location = new System.Drawing.Point(12, 9);
            this.label11.Name = "label11";
            this.label11.Size = new System.Drawing.Size(87, 13);
            this.label11.TabIndex = 31;
            this.label11.Text = "Vervolgstappen :";
            // 
            // comboBoxCompany
            // 
            this.comboBoxCompany.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.comboBoxCompany.FormattingEnabled = true;
            this.comboBoxCompany.Location = new System.Drawing.Point(366, 496);
            this.comboBoxCompany.Name = "comboBoxCompany";
            this.comboBoxCompany.Size = new System.Drawing.Size(257, 21);
            this.comboBoxCompany.TabIndex = 19;
            this.comboBoxCompany.DropDown += new System.EventHandler(this.comboBoxCompany_DropDown);
            this.comboBoxCompany.SelectedIndexChanged += new System.EventHandler(this.comboBoxCompany_SelectedIndexChanged);
            // 
            // labelStatic9
            // 
            this.labelStatic9.AutoSize = true;
            this.labelStatic9.Location = new System.Drawing.Point(291, 499);
            this.labelStatic9.Name = "labelStatic9";
            this.labelStatic9.Size = new System.Drawing.Size(69, 13);
            this.labelStatic9.TabIndex = 24;
            this.labelStatic9.Text = "RE Company";
            // 
            // backgroundWorker
            // 
            this.backgroundWorker.WorkerSupportsCancellation = true;
            this.backgroundWorker.DoWork += new System.ComponentModel.DoWorkEventHandler(this.backgroundWorker_DoWork);
            this.backgroundWorker.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.backgroundWorker_RunWorkerCompleted);
            // 
            // checkBoxAgentDisabled
            // 
            this.checkBoxAgentDisabled.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.checkBoxAgentDisabled.AutoSize = true;
            this.checkBoxAgentDisabled.Checked = true;
            this.checkBoxAgentDisabled.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBoxAgentDisabled.Location = new System.Drawing.Point(535, 417);
            this.checkBoxAgentDisabled.Name = "checkBoxAgentDisabled";
            this.checkBoxAgentDisabled.Size = new System.Drawing.Size(86, 17);
            this.checkBoxAgentDisabled.TabIndex = 16;
            this.checkBoxAgentDisabled.Text = "Niet instellen";
            this.checkBoxAgentDisabled.UseVisualStyleBackColor = true;
            this.checkBoxAgentDisabled.CheckedChanged += new System.EventHandler(this.checkBoxAgentDisabled_CheckedChanged);
            // 
            // buttonEditOutput
            // 
            this.buttonEditOutput.Location = new System.Drawing.Point(111, 566);
            this.buttonEditOutput.Name = "buttonEditOutput";
            this.buttonEditOutput.Size = new System.Drawing.Size(75, 21);
            this.buttonEditOutput.TabIndex = 30;
            this.buttonEditOutput.Text = "Openen";
            this.buttonEditOutput.UseVisualStyleBackColor = true;
            this.buttonEditOutput.Click += new System.EventHandler(this.buttonEditOutput_Click);
            // 
            // timer
            // 
            this.timer.Tick += new System.EventHandler(this.timer_Tick);
            // 
            // labelElapsedTime
            // 
            this.labelElapsedTime.Location = new System.Drawing.Point(9, 445);
            this.labelElapsedTime.Name = "labelElapsedTime";
            this.labelElapsedTime.Size = new System.Drawing.Size(73, 19);
            this.labelElapsedTime.TabIndex = 26;
            this.labelElapsedTime.Text = "Elapsed time";
            this.labelElapsedTime.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // buttonRetry
            // 
            this.buttonRetry.Location = new System.Drawing.Point(148, 445);
            this.buttonRetry.Name = "buttonRetry";
            this.buttonRetry.Size = new System.Drawing.Size(69, 22);
            this.buttonRetry.TabIndex = 24;
            this.buttonRetry.Text = "Opnieuw";
            this.buttonRetry.UseVisualStyleBackColor = true;
            this.buttonRetry.Click += new System.EventHandler(this.buttonRetry_Click);
            // 
            // buttonEdit
            // 
            this.buttonEdit.Location = new System.Drawing.Point(88, 445);
            this.buttonEdit.Name = "buttonEdit";
            this.buttonEdit.Size = new System.Drawing.Size(54, 22);
            this.buttonEdit.TabIndex = 23;
            this.buttonEdit.Text = "Bewerk";
            this.buttonEdit.UseVisualStyleBackColor = true;
            this.buttonEdit.Click += new System.EventHandler(this.buttonEdit_Click);
            // 
            // labelBackLocation
            // 
            this.labelBackLocation.AutoSize = true;
            this.labelBackLocation.Location = new System.Drawing.Point(248, 279);
            this.labelBackLocation.Name = "labelBackLocation";
            this.labelBackLocation.Size = new System.Drawing.Size(112, 13);
            this.labelBackLocation.TabIndex = 26;
            this.labelBackLocation.Text = "SQL Backup Location";
            // 
            // textBoxBackupLocation
            // 
            this.textBoxBackupLocation.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.textBoxBackupLocation.Location = new System.Drawing.Point(366, 276);
            this.textBoxBackupLocation.Name = "textBoxBackupLocation";
            this.textBoxBackupLocation.Size = new System.Drawing.Size(257, 20);
            this.textBoxBackupLocation.TabIndex = 10;
            // 
            // comboBoxDedicated
            // 
            this.comboBoxDedicated.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.comboBoxDedicated.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxDedicated.FormattingEnabled = true;
            this.comboBoxDedicated.Items.AddRange(new object[] {
            "RI Stand-alone Server",
            "RE/RI Dedicated Server",
            "RI Stand-alone without Replication"});
            this.comboBoxDedicated.Location = new System.Drawing.Point(366, 33);
            this.comboBoxDedicated.Name = "comboBoxDedicated";
            this.comboBoxDedicated.Size = new System.Drawing.Size(257, 21);
            this.comboBoxDedicated.TabIndex = 0;
            this.comboBoxDedicated.SelectedIndexChanged += new System.EventHandler(this.comboBoxDedicated_SelectedIndexChanged);
            // 
            // labelStatic1
            // 
            this.labelStatic1.AutoSize = true;
            this.labelStatic1.Location = new System.Drawing.Point(281, 39);
            this.labelStatic1.Name = "labelStatic1";
            this.labelStatic1.Size = new System.Drawing.Size(79, 13);
            this.labelStatic1.TabIndex = 28;
            this.labelStatic1.Text = "Type Server RI";
            // 
            // labelStatic3
            // 
            this.labelStatic3.AutoSize = true;
            this.labelStatic3.Location = new System.Drawing.Point(277, 173);
            this.labelStatic3.Name = "labelStatic3";
            this.labelStatic3.Size = new System.Drawing.Size(83, 13);
            this.labelStatic3.TabIndex = 30;
            this.labelStatic3.Text = "SQL Analysis RI";
            // 
            // comboBoxAnalysisRI
            // 
            this.comboBoxAnalysisRI.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.comboBoxAnalysisRI.FormattingEnabled = true;
            this.comboBoxAnalysisRI.Location = new System.Drawing.Point(366, 170);
            this.comboBoxAnalysisRI.Name = "comboBoxAnalysisRI";
            this.comboBoxAnalysisRI.Size = new System.Drawing.Size(257, 21);
            this.comboBoxAnalysisRI.TabIndex = 6;
            this.comboBoxAnalysisRI.Text = "NA";
            this.comboBoxAnalysisRI.DropDown += new System.EventHandler(this.comboBoxAnalysisRI_DropDown);
            // 
            // textBoxMemory
            // 
            this.textBoxMemory.Enabled = false;
            this.textBoxMemory.Location = new System.Drawing.Point(366, 110);
            this.textBoxMemory.Name = "textBoxMemory";
            this.textBoxMemory.Size = new System.Drawing.Size(48, 20);
            this.textBoxMemory.TabIndex = 2;
            this.textBoxMemory.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // labelMemory
            // 
            this.labelMemory.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.labelMemory.Enabled = false;
            this.labelMemory.Location = new System.Drawing.Point(420, 110);
            this.labelMemory.Name = "labelMemory";
            this.labelMemory.Size = new System.Drawing.Size(201, 23);
            this.labelMemory.TabIndex = 3;
            this.labelMemory.Text = "MB";
            this.labelMemory.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // labelMemoryStatic
            // 
            this.labelMemoryStatic.AutoSize = true;
            this.labelMemoryStatic.Enabled = false;
            this.labelMemoryStatic.Location = new System.Drawing.Point(221, 114);
            this.labelMemoryStatic.Name = "labelMemoryStatic";
            this.labelMemoryStatic.Size = new System.Drawing.Size(139, 13);
            this.labelMemoryStatic.TabIndex = 33;
            this.labelMemoryStatic.Text = "SQL Server Max Memory RI";
            // 
            // buttonMemory
            // 
            this.buttonMemory.Location = new System.Drawing.Point(366, 136);
            this.buttonMemory.Name = "buttonMemory";
            this.buttonMemory.Size = new System.Drawing.Size(155, 26);
            this.buttonMemory.TabIndex = 4;
            this.buttonMemory.Text = "Get Current Max Memory";
            this.buttonMemory.UseVisualStyleBackColor = true;
            this.buttonMemory.Click += new System.EventHandler(this.buttonMemory_Click);
            // 
            // checkBoxMemory
            // 
            this.checkBoxMemory.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.checkBoxMemory.AutoSize = true;
            this.checkBoxMemory.Checked = true;
            this.checkBoxMemory.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBoxMemory.Location = new System.Drawing.Point(535, 140);
            this.checkBoxMemory.Name = "checkBoxMemory";
            this.checkBoxMemory.Size = new System.Drawing.Size(86, 17);
            this.checkBoxMemory.TabIndex = 5;
            this.checkBoxMemory.Text = "Niet instellen";
            this.checkBoxMemory.UseVisualStyleBackColor = true;
            this.checkBoxMemory.CheckedChanged += new System.EventHandler(this.checkBoxMemory_CheckedChanged);
            // 
            // comboBoxTemplate
            // 
            this.comboBoxTemplate.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxTemplate.FormattingEnabled = true;
            this.comboBoxTemplate.Items.AddRange(new object[] {
            "Nieuwe Installatie",
            "Update Installatie",
            "Settings Instellen",
            "Views, Procs & Indexen herstellen",
            "Replicatie Herinstalleren",
            "Replicatie Herstellen",
            "Replicatie Artikelen Vrijgeven",
            "Replicatie Artikelen Herstellen",
            "Synchroniseren",
            "Synchroniseren & Processen",
            "Instellen Foto-module",
            "Alles Uitvinken"});
            this.comboBoxTemplate.Location = new System.Drawing.Point(12, 25);
            this.comboBoxTemplate.Name = "comboBoxTemplate";
            this.comboBoxTemplate.Size = new System.Drawing.Size(205, 21);
            this.comboBoxTemplate.TabIndex = 21;
            this.comboBoxTemplate.SelectedIndexChanged += new System.EventHandler(this.comboBoxTemplate_SelectedIndexChanged);
            // 
            // buttonReplSetup
            // 
            this.buttonReplSetup.Location = new System.Drawing.Point(366, 523);
            this.buttonReplSetup.Name = "buttonReplSetup";
            this.buttonReplSetup.Size = new System.Drawing.Size(155, 26);
            this.buttonReplSetup.TabIndex = 34;
            this.buttonReplSetup.Text = "Replicatie Instellingen";
            this.buttonReplSetup.UseVisualStyleBackColor = true;
            this.buttonReplSetup.Click += new System.EventHandler(this.buttonReplSetup_Click);
            // 
            // labelReplSetup
            // 
            this.labelReplSetup.AutoSize = true;
            this.labelReplSetup.Location = new System.Drawing.Point(282, 528);
            this.labelReplSetup.Name = "labelReplSetup";
            this.labelReplSetup.Size = new System.Drawing.Size(78, 13);
            this.labelReplSetup.TabIndex = 35;
            this.labelReplSetup.Text = "SQL Replicatie";
            // 
            // buttonInstallatie
            // 
            this.buttonInstallatie.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonInstallatie.Location = new System.Drawing.Point(366, 7);
            this.buttonInstallatie.Name = "buttonInstallatie";
            this.buttonInstallatie.Size = new System.Drawing.Size(257, 23);
            this.buttonInstallatie.TabIndex = 36;
            this.buttonInstallatie.Text = "Select Installation";
            this.buttonInstallatie.UseVisualStyleBackColor = true;
            this.buttonInstallatie.Click += new System.EventHandler(this.buttonInstallatie_Click);
            // 
            // loadingCircle
            // 
            this.loadingCircle.Active = false;
            this.loadingCircle.Color = System.Drawing.Color.Green;
            this.loadingCircle.InnerCircleRadius = 8;
            this.loadingCircle.Location = new System.Drawing.Point(12, 468);
            this.loadingCircle.Name = "loadingCircle";
            this.loadingCircle.NumberSpoke = 24;
            this.loadingCircle.OuterCircleRadius = 9;
            this.loadingCircle.RotationSpeed = 20;
            this.loadingCircle.Size = new System.Drawing.Size(205, 52);
            this.loadingCircle.SpokeThickness = 4;
            this.loadingCircle.StylePreset = MRG.Controls.UI.LoadingCircle.StylePresets.IE7;
            this.loadingCircle.TabIndex = 25;
            this.loadingCircle.Text = "loadingCircle1";
            this.loadingCircle.Visible = false;
            // 
            // FormSetup
            // 
            this.AcceptButton = this.buttonInstall;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.buttonExit;
            this.ClientSize = new System.Drawing.Size(635, 713);
            this.Controls.Add(this.buttonInstallatie);
            this.Controls.Add(this.labelReplSetup);
            this.Controls.Add(this.buttonReplSetup);
            this.Controls.Add(this.comboBoxTemplate);
            this.Controls.Add(this.checkBoxMemory);
            this.Controls.Add(this.buttonMemory);
            this.Controls.Add(this.labelMemoryStatic);
            this.Controls.Add(this.labelMemory);
            this.Controls.Add(this.textBoxMemory);
            this.Controls.Add(this.comboBoxAnalysisRI);
            this.Controls.Add(this.labelStatic3);
            this.Controls.Add(this.comboBoxDedicated);
            this.Controls.Add(this.labelStatic1);
            this.Controls.Add(this.labelBackLocation);
            this.Controls.Add(this.textBoxBackupLocation);
            this.Controls.Add(this.buttonEdit);
            this.Controls.Add(this.buttonRetry);
            this.Controls.Add(this.labelElapsedTime);
            this.Controls.Add(this.buttonEditOutput);
            this.Controls.Add(this.checkBoxAgentDisabled);
            this.Controls.Add(this.loadingCircle);
            this.Controls.Add(this.labelStatic9);
            this.Controls.Add(this.comboBoxCompany);
            this.Controls.Add(this.label11);
            this.Controls.Add(this.label10);
            this.Controls.Add(this.richTextBoxOutput);
            this.Controls.Add(this.buttonGetCurrentLocations);
            this.Controls.Add(this.labelReplicationLocationStatic);
            this.Controls.Add(this.labelLogLocation);
            this.Controls.Add(this.labelDataLocation);
            this.Controls.Add(this.textBoxReplicationLocation);
            this.Controls.Add(this.textBoxLogLocation);
            this.Controls.Add(this.textBoxDataLocation);
            this.Controls.Add(this.buttonGetAgent);
            this.Controls.Add(this.labelAgentPasswordStatic);
            this.Controls.Add(this.labelAgentAccountStatic);
            this.Controls.Add(this.textBoxAgentPassword);
            this.Controls.Add(this.textBoxAgentAccount);
            this.Controls.Add(this.comboBoxServerRI);
            this.Controls.Add(this.comboBoxServerRE);
            this.Controls.Add(this.comboBoxDbRE);
            this.Controls.Add(this.labelStatic8);
            this.Controls.Add(this.labelServerREStatic);
            this.Controls.Add(this.comboBoxDbRI);
            this.Controls.Add(this.buttonInstall);
            this.Controls.Add(this.labelStatic4);
            this.Controls.Add(this.labelStatic2);
            this.Controls.Add(this.buttonExit);
            this.Controls.Add(this.tvSetup);
            this.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Name = "FormSetup";
            this.ShowIcon = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "RI Installatie (Versie 36.2015.08.05)";
            this.Load += new System.EventHandler(this.FormSetup_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}
