namespace risetup
{
	partial class FormSetup
	{
		/// <summary>
		/// Designer variable used to keep track of non-visual components.
		/// </summary>
		private System.ComponentModel.IContainer components = null;
		
		/// <summary>
		/// Disposes resources used by the form.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing) {
				if (components != null) {
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		#region Windows Forms Designer generated code
		
		/// <summary>
		/// This method is required for Windows Forms designer support.
		/// Do not change the method contents inside the source code editor. The Forms designer might
		/// not be able to load this method if it was changed manually.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.Windows.Forms.TreeNode treeNode1 = new System.Windows.Forms.TreeNode("Server RI");
			System.Windows.Forms.TreeNode treeNode2 = new System.Windows.Forms.TreeNode("Database RI");
			System.Windows.Forms.TreeNode treeNode3 = new System.Windows.Forms.TreeNode("SQL RI");
			System.Windows.Forms.TreeNode treeNode4 = new System.Windows.Forms.TreeNode("OLAP RI");
			System.Windows.Forms.TreeNode treeNode5 = new System.Windows.Forms.TreeNode("RI Omgeving", new System.Windows.Forms.TreeNode[] {
									treeNode1,
									treeNode2,
									treeNode3,
									treeNode4});
			System.Windows.Forms.TreeNode treeNode6 = new System.Windows.Forms.TreeNode("Server ERP");
			System.Windows.Forms.TreeNode treeNode7 = new System.Windows.Forms.TreeNode("DWH ERP");
			System.Windows.Forms.TreeNode treeNode8 = new System.Windows.Forms.TreeNode("ERP Omgeving", new System.Windows.Forms.TreeNode[] {
									treeNode6,
									treeNode7});
			System.Windows.Forms.TreeNode treeNode9 = new System.Windows.Forms.TreeNode("Server RE");
			System.Windows.Forms.TreeNode treeNode10 = new System.Windows.Forms.TreeNode("DWH RE");
			System.Windows.Forms.TreeNode treeNode11 = new System.Windows.Forms.TreeNode("RE Omgeving", new System.Windows.Forms.TreeNode[] {
									treeNode9,
									treeNode10});
			System.Windows.Forms.TreeNode treeNode12 = new System.Windows.Forms.TreeNode("Server N.A.V.", new System.Windows.Forms.TreeNode[] {
									treeNode8,
									treeNode11});
			System.Windows.Forms.TreeNode treeNode13 = new System.Windows.Forms.TreeNode("Installatie Instellingen", new System.Windows.Forms.TreeNode[] {
									treeNode5,
									treeNode12});
			System.Windows.Forms.TreeNode treeNode14 = new System.Windows.Forms.TreeNode("Nieuwe Installatie");
			System.Windows.Forms.TreeNode treeNode15 = new System.Windows.Forms.TreeNode("Database", new System.Windows.Forms.TreeNode[] {
									treeNode14});
			System.Windows.Forms.TreeNode treeNode16 = new System.Windows.Forms.TreeNode("Update Installatie");
			System.Windows.Forms.TreeNode treeNode17 = new System.Windows.Forms.TreeNode("Database", new System.Windows.Forms.TreeNode[] {
									treeNode16});
			System.Windows.Forms.TreeNode treeNode18 = new System.Windows.Forms.TreeNode("Herstellen Replicatie Artikelen");
			System.Windows.Forms.TreeNode treeNode19 = new System.Windows.Forms.TreeNode("Replicatie", new System.Windows.Forms.TreeNode[] {
									treeNode18});
			System.Windows.Forms.TreeNode treeNode20 = new System.Windows.Forms.TreeNode("Settings Instellen");
			System.Windows.Forms.TreeNode treeNode21 = new System.Windows.Forms.TreeNode("Settings", new System.Windows.Forms.TreeNode[] {
									treeNode20});
			System.Windows.Forms.TreeNode treeNode22 = new System.Windows.Forms.TreeNode("Systeeminstellingen");
			System.Windows.Forms.TreeNode treeNode23 = new System.Windows.Forms.TreeNode("Miscelaneous", new System.Windows.Forms.TreeNode[] {
									treeNode22});
			System.Windows.Forms.TreeNode treeNode24 = new System.Windows.Forms.TreeNode("Templates", new System.Windows.Forms.TreeNode[] {
									treeNode15,
									treeNode17,
									treeNode19,
									treeNode21,
									treeNode23});
			System.Windows.Forms.TreeNode treeNode25 = new System.Windows.Forms.TreeNode("Stored Procedures");
			System.Windows.Forms.TreeNode treeNode26 = new System.Windows.Forms.TreeNode("Database RI", new System.Windows.Forms.TreeNode[] {
									treeNode25});
			System.Windows.Forms.TreeNode treeNode27 = new System.Windows.Forms.TreeNode("Database N.A.V.", new System.Windows.Forms.TreeNode[] {
									treeNode26});
			System.Windows.Forms.TreeNode treeNode28 = new System.Windows.Forms.TreeNode("Analysis Services RI");
			System.Windows.Forms.TreeNode treeNode29 = new System.Windows.Forms.TreeNode("Integration Services RI");
			System.Windows.Forms.TreeNode treeNode30 = new System.Windows.Forms.TreeNode("SQL Server", new System.Windows.Forms.TreeNode[] {
									treeNode27,
									treeNode28,
									treeNode29});
			System.Windows.Forms.TreeNode treeNode31 = new System.Windows.Forms.TreeNode("Internet Information Server (IIS)");
			System.Windows.Forms.TreeNode treeNode32 = new System.Windows.Forms.TreeNode("XMLA OLAP Server RI");
			System.Windows.Forms.TreeNode treeNode33 = new System.Windows.Forms.TreeNode("Applicatie Pool RisaWriteBackDataService");
			System.Windows.Forms.TreeNode treeNode34 = new System.Windows.Forms.TreeNode("RisaWriteBackDataService", new System.Windows.Forms.TreeNode[] {
									treeNode33});
			System.Windows.Forms.TreeNode treeNode35 = new System.Windows.Forms.TreeNode("Websites", new System.Windows.Forms.TreeNode[] {
									treeNode34});
			System.Windows.Forms.TreeNode treeNode36 = new System.Windows.Forms.TreeNode("Applicatie Pool .NET 4 Classic", new System.Windows.Forms.TreeNode[] {
									treeNode32,
									treeNode35});
			System.Windows.Forms.TreeNode treeNode37 = new System.Windows.Forms.TreeNode("Application Pools", new System.Windows.Forms.TreeNode[] {
									treeNode36});
			System.Windows.Forms.TreeNode treeNode38 = new System.Windows.Forms.TreeNode("Server N.A.V.", new System.Windows.Forms.TreeNode[] {
									treeNode31,
									treeNode37});
			System.Windows.Forms.TreeNode treeNode39 = new System.Windows.Forms.TreeNode("Applicaties", new System.Windows.Forms.TreeNode[] {
									treeNode30,
									treeNode38});
			System.Windows.Forms.TreeNode treeNode40 = new System.Windows.Forms.TreeNode("Custom Management Studio Objects", new System.Windows.Forms.TreeNode[] {
									treeNode24,
									treeNode39});
			System.Windows.Forms.TreeNode treeNode41 = new System.Windows.Forms.TreeNode("Aanmaken Voorraadketting RI");
			System.Windows.Forms.TreeNode treeNode42 = new System.Windows.Forms.TreeNode("Command Line Tools", new System.Windows.Forms.TreeNode[] {
									treeNode41});
			System.Windows.Forms.TreeNode treeNode43 = new System.Windows.Forms.TreeNode("Uitvoeren Naverwerking RI");
			System.Windows.Forms.TreeNode treeNode44 = new System.Windows.Forms.TreeNode("SQL RI", new System.Windows.Forms.TreeNode[] {
									treeNode43});
			System.Windows.Forms.TreeNode treeNode45 = new System.Windows.Forms.TreeNode("Command Line Tools", new System.Windows.Forms.TreeNode[] {
									treeNode44});
			System.Windows.Forms.TreeNode treeNode46 = new System.Windows.Forms.TreeNode("Voorbeeld:", new System.Windows.Forms.TreeNode[] {
									treeNode40,
									treeNode42,
									treeNode45});
			System.Windows.Forms.TreeNode treeNode47 = new System.Windows.Forms.TreeNode("Nieuw - Acceptatie - Productie");
			System.Windows.Forms.TreeNode treeNode48 = new System.Windows.Forms.TreeNode("Installatiescenario", new System.Windows.Forms.TreeNode[] {
									treeNode46,
									treeNode47});
			System.Windows.Forms.TreeNode treeNode49 = new System.Windows.Forms.TreeNode("RI Stand-alone zonder Replicatietaak");
			System.Windows.Forms.TreeNode treeNode50 = new System.Windows.Forms.TreeNode("RI en RE Dedicated");
			System.Windows.Forms.TreeNode treeNode51 = new System.Windows.Forms.TreeNode("RI en RE Co-located");
			System.Windows.Forms.TreeNode treeNode52 = new System.Windows.Forms.TreeNode("Replicatie Takken");
			System.Windows.Forms.TreeNode treeNode53 = new System.Windows.Forms.TreeNode("Opstarten");
			System.Windows.Forms.TreeNode treeNode54 = new System.Windows.Forms.TreeNode("Server Type", new System.Windows.Forms.TreeNode[] {
									treeNode49,
									treeNode50,
									treeNode51,
									treeNode52,
									treeNode53});
			this.groupBox2 = new System.Windows.Forms.GroupBox();
			this.textBoxOutput = new System.Windows.Forms.TextBox();
			this.treeView = new System.Windows.Forms.TreeView();
			this.groupBox3 = new System.Windows.Forms.GroupBox();
			this.buttonSelectAll = new System.Windows.Forms.Button();
			this.buttonCopyLog = new System.Windows.Forms.Button();
			this.buttonClearLog = new System.Windows.Forms.Button();
			this.buttonManual = new System.Windows.Forms.Button();
			this.buttonReport = new System.Windows.Forms.Button();
			this.buttonPrint = new System.Windows.Forms.Button();
			this.buttonOK = new System.Windows.Forms.Button();
			this.buttonCancel = new System.Windows.Forms.Button();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.textBoxCompany = new System.Windows.Forms.TextBox();
			this.labelCompany = new System.Windows.Forms.Label();
			this.textBoxDBRI = new System.Windows.Forms.TextBox();
			this.labelDB = new System.Windows.Forms.Label();
			this.labelSql = new System.Windows.Forms.Label();
			this.textBoxSvOlap = new System.Windows.Forms.TextBox();
			this.labelOlap = new System.Windows.Forms.Label();
			this.textBoxSvRI = new System.Windows.Forms.TextBox();
			this.labelServer = new System.Windows.Forms.Label();
			this.groupBoxERP = new System.Windows.Forms.GroupBox();
			this.labelSvERPMaster = new System.Windows.Forms.TextBox();
			this.labelServerMaster = new System.Windows.Forms.Label();
			this.labelDBERP = new System.Windows.Forms.TextBox();
			this.labelDbMasterERP = new System.Windows.Forms.Label();
			this.labelCompanyMaster = new System.Windows.Forms.Label();
			this.textBoxCompanyMaster = new System.Windows.Forms.TextBox();
			this.groupBoxRE = new System.Windows.Forms.GroupBox();
			this.textBoxDBRE = new System.Windows.Forms.TextBox();
			this.textBoxSvRE = new System.Windows.Forms.TextBox();
			this.labelDBRE = new System.Windows.Forms.Label();
			this.labelsvRE = new System.Windows.Forms.Label();
			this.progressBar = new System.Windows.Forms.ProgressBar();
			this.backLbl = new System.Windows.Forms.Label();
			this.groupBox2.SuspendLayout();
			this.groupBox3.SuspendLayout();
			this.groupBox1.SuspendLayout();
			this.groupBoxERP.SuspendLayout();
			this.groupBoxRE.SuspendLayout();
			this.SuspendLayout();
			// 
			// groupBox2
			// 
			this.groupBox2.BackColor = System.Drawing.Color.Transparent;
			this.groupBox2.Controls.Add(this.textBoxOutput);
			this.groupBox2.Controls.Add(this.treeView);
			this.groupBox2.Location = new System.Drawing.Point(12, 209);
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.Size = new System.Drawing.Size(584, 445);
			this.groupBox2.TabIndex = 7;
			this.groupBox2.TabStop = false;
			this.groupBox2.Enter += new System.EventHandler(this.GroupBox2Enter);
			// 
			// textBoxOutput
			// 
			this.textBoxOutput.BackColor = System.Drawing.SystemColors.MenuBar;
			this.textBoxOutput.Location = new System.Drawing.Point(8, 15);
			this.textBoxOutput.Multiline = true;
			this.textBoxOutput.Name = "textBoxOutput";
			this.textBoxOutput.ReadOnly = true;
			this.textBoxOutput.ScrollBars = System.Windows.Forms.ScrollBars.Both;
			this.textBoxOutput.Size = new System.Drawing.Size(567, 423);
			this.textBoxOutput.TabIndex = 4;
			this.textBoxOutput.WordWrap = false;
			// 
			// treeView
			// 
			this.treeView.FullRowSelect = true;
			this.treeView.Location = new System.Drawing.Point(285, 135);
			this.treeView.Name = "treeView";
			treeNode1.Name = "Node5";
			treeNode1.Text = "Server RI";
			treeNode2.Name = "Node8";
			treeNode2.Text = "Database RI";
			treeNode3.Name = "Node6";
			treeNode3.Text = "SQL RI";
			treeNode4.Name = "Node7";
			treeNode4.Text = "OLAP RI";
			treeNode5.Name = "Node4";
			treeNode5.Text = "RI Omgeving";
			treeNode6.Name = "Node10";
			treeNode6.Text = "Server ERP";
			treeNode7.Name = "Node11";
			treeNode7.Text = "DWH ERP";
			treeNode8.Name = "Node9";
			treeNode8.Text = "ERP Omgeving";
			treeNode9.Name = "Node13";
			treeNode9.Text = "Server RE";
			treeNode10.Name = "Node14";
			treeNode10.Text = "DWH RE";
			treeNode11.Name = "Node12";
			treeNode11.Text = "RE Omgeving";
			treeNode12.Name = "Node3";
			treeNode12.Text = "Server N.A.V.";
			treeNode13.Name = "Node2";
			treeNode13.Text = "Installatie Instellingen";
			treeNode14.Name = "Node88";
			treeNode14.Text = "Nieuwe Installatie";
			treeNode15.Name = "Node21";
			treeNode15.Text = "Database";
			treeNode16.Name = "Node96";
			treeNode16.Text = "Update Installatie";
			treeNode17.Name = "Node20";
			treeNode17.Text = "Database";
			treeNode18.Name = "Node98";
			treeNode18.Text = "Herstellen Replicatie Artikelen";
			treeNode19.Name = "Node97";
			treeNode19.Text = "Replicatie";
			treeNode20.Name = "Node84";
			treeNode20.Text = "Settings Instellen";
			treeNode21.Name = "Node82";
			treeNode21.Text = "Settings";
			treeNode22.Name = "Node100";
			treeNode22.Text = "Systeeminstellingen";
			treeNode23.Name = "Node99";
			treeNode23.Text = "Miscelaneous";
			treeNode24.Name = "Node19";
			treeNode24.Text = "Templates";
			treeNode25.Name = "Node27";
			treeNode25.Text = "Stored Procedures";
			treeNode26.Name = "Node38";
			treeNode26.Text = "Database RI";
			treeNode27.Name = "Node18";
			treeNode27.Text = "Database N.A.V.";
			treeNode28.Name = "Node17";
			treeNode28.Text = "Analysis Services RI";
			treeNode29.Name = "Node16";
			treeNode29.Text = "Integration Services RI";
			treeNode30.Name = "Node15";
			treeNode30.Text = "SQL Server";
			treeNode31.Name = "Node29";
			treeNode31.Text = "Internet Information Server (IIS)";
			treeNode32.Name = "Node31";
			treeNode32.Text = "XMLA OLAP Server RI";
			treeNode33.Name = "Node34";
			treeNode33.Text = "Applicatie Pool RisaWriteBackDataService";
			treeNode34.Name = "Node33";
			treeNode34.Text = "RisaWriteBackDataService";
			treeNode35.Name = "Node32";
			treeNode35.Text = "Websites";
			treeNode36.Name = "Node30";
			treeNode36.Text = "Applicatie Pool .NET 4 Classic";
			treeNode37.Name = "Node28";
			treeNode37.Text = "Application Pools";
			treeNode38.Name = "Node26";
			treeNode38.Text = "Server N.A.V.";
			treeNode39.Name = "Node25";
			treeNode39.Text = "Applicaties";
			treeNode40.Name = "Node13";
			treeNode40.Text = "Custom Management Studio Objects";
			treeNode41.Name = "Node1";
			treeNode41.Text = "Aanmaken Voorraadketting RI";
			treeNode42.Name = "Node69";
			treeNode42.Text = "Command Line Tools";
			treeNode43.Name = "Node2";
			treeNode43.Text = "Uitvoeren Naverwerking RI";
			treeNode44.Name = "Node90";
			treeNode44.Text = "SQL RI";
			treeNode45.Name = "Node89";
			treeNode45.Text = "Command Line Tools";
			treeNode46.Name = "Node7";
			treeNode46.Text = "Voorbeeld:";
			treeNode47.Name = "Node5";
			treeNode47.Text = "Nieuw - Acceptatie - Productie";
			treeNode48.Name = "Node48";
			treeNode48.Text = "Installatiescenario";
			treeNode49.Name = "Node50";
			treeNode49.Text = "RI Stand-alone zonder Replicatietaak";
			treeNode50.Name = "Node52";
			treeNode50.Text = "RI en RE Dedicated";
			treeNode51.Name = "Node51";
			treeNode51.Text = "RI en RE Co-located";
			treeNode52.Name = "Node85";
			treeNode52.Text = "Replicatie Takken";
			treeNode53.Name = "Node49";
			treeNode53.Text = "Opstarten";
			treeNode54.Name = "Node6";
			treeNode54.Text = "Server Type";
			this.treeView.Nodes.AddRange(new System.Windows.Forms.TreeNode[] {
									treeNode13,
									treeNode24,
									treeNode40,
									treeNode42,
									treeNode45,
									treeNode48,
									treeNode54});
			this.treeView.Size = new System.Drawing.Size(61, 18);
			this.treeView.TabIndex = 8;
			this.treeView.Visible = false;
			this.treeView.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.TreeViewAfterSelect);
			// 
			// groupBox3
			// 
			this.groupBox3.BackColor = System.Drawing.Color.Transparent;
			this.groupBox3.Controls.Add(this.buttonSelectAll);
			this.groupBox3.Controls.Add(this.buttonCopyLog);
			this.groupBox3.Controls.Add(this.buttonClearLog);
			this.groupBox3.Controls.Add(this.buttonManual);
			this.groupBox3.Controls.Add(this.buttonReport);
			this.groupBox3.Controls.Add(this.buttonPrint);
			this.groupBox3.Controls.Add(this.buttonOK);
			this.groupBox3.Controls.Add(this.buttonCancel);
			this.groupBox3.Location = new System.Drawing.Point(13, 660);
			this.groupBox3.Name = "groupBox3";
			this.groupBox3.Size = new System.Drawing.Size(555, 80);
			this.groupBox3.TabIndex = 11;
			this.groupBox3.TabStop = false;
			// 
			// buttonSelectAll
			// 
			this.buttonSelectAll.Location = new System.Drawing.Point(395, 20);
			this.buttonSelectAll.Name = "buttonSelectAll";
			this.buttonSelectAll.Size = new System.Drawing.Size(130, 25);
			this.buttonSelectAll.TabIndex = 6;
			this.buttonSelectAll.Text = "Alles Selecteren";
			this.buttonSelectAll.UseVisualStyleBackColor = true;
			this.buttonSelectAll.Click += new System.EventHandler(this.ButtonSelectAllClick);
			// 
			// buttonCopyLog
			// 
			this.buttonCopyLog.Location = new System.Drawing.Point(395, 50);
			this.buttonCopyLog.Name = "buttonCopyLog";
			this.buttonCopyLog.Size = new System.Drawing.Size(130, 25);
			this.buttonCopyLog.TabIndex = 3;
			this.buttonCopyLog.Text = "Log Kopieren";
			this.buttonCopyLog.UseVisualStyleBackColor = true;
			this.buttonCopyLog.Click += new System.EventHandler(this.ButtonCopyLogClick);
			// 
			// buttonClearLog
			// 
			this.buttonClearLog.Location = new System.Drawing.Point(273, 50);
			this.buttonClearLog.Name = "buttonClearLog";
			this.buttonClearLog.Size = new System.Drawing.Size(116, 25);
			this.buttonClearLog.TabIndex = 5;
			this.buttonClearLog.Text = "Log Wissen";
			this.buttonClearLog.UseVisualStyleBackColor = true;
			this.buttonClearLog.Click += new System.EventHandler(this.ButtonClearLogClick);
			// 
			// buttonManual
			// 
			this.buttonManual.Location = new System.Drawing.Point(273, 20);
			this.buttonManual.Name = "buttonManual";
			this.buttonManual.Size = new System.Drawing.Size(116, 25);
			this.buttonManual.TabIndex = 2;
			this.buttonManual.Text = "Handleiding";
			this.buttonManual.UseVisualStyleBackColor = true;
			this.buttonManual.Click += new System.EventHandler(this.ButtonManualClick);
			// 
			// buttonReport
			// 
			this.buttonReport.Location = new System.Drawing.Point(143, 50);
			this.buttonReport.Name = "buttonReport";
			this.buttonReport.Size = new System.Drawing.Size(124, 25);
			this.buttonReport.TabIndex = 4;
			this.buttonReport.Text = "View Report";
			this.buttonReport.UseVisualStyleBackColor = true;
			this.buttonReport.Click += new System.EventHandler(this.ButtonReportClick);
			// 
			// buttonPrint
			// 
			this.buttonPrint.Location = new System.Drawing.Point(143, 20);
			this.buttonPrint.Name = "buttonPrint";
			this.buttonPrint.Size = new System.Drawing.Size(124, 25);
			this.buttonPrint.TabIndex = 1;
			this.buttonPrint.Text = "Afdrukken";
			this.buttonPrint.UseVisualStyleBackColor = true;
			this.buttonPrint.Click += new System.EventHandler(this.ButtonPrintClick);
			// 
			// buttonOK
			// 
			this.buttonOK.Location = new System.Drawing.Point(11, 20);
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.Size = new System.Drawing.Size(120, 25);
			this.buttonOK.TabIndex = 0;
			this.buttonOK.Text = "Beginnen";
			this.buttonOK.UseVisualStyleBackColor = true;
			this.buttonOK.Click += new System.EventHandler(this.ButtonOKClick);
			// 
			// buttonCancel
			// 
			this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonCancel.Location = new System.Drawing.Point(11, 50);
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.Size = new System.Drawing.Size(120, 25);
			this.buttonCancel.TabIndex = 3;
			this.buttonCancel.Text = "Stoppen";
			this.buttonCancel.UseVisualStyleBackColor = true;
			this.buttonCancel.Click += new System.EventHandler(this.ButtonCancelClick);
			// 
			// groupBox1
			// 
			this.groupBox1.BackColor = System.Drawing.Color.Transparent;
			this.groupBox1.Controls.Add(this.textBoxCompany);
			this.groupBox1.Controls.Add(this.labelCompany);
			this.groupBox1.Controls.Add(this.textBoxDBRI);
			this.groupBox1.Controls.Add(this.labelDB);
			this.groupBox1.Controls.Add(this.labelSql);
			this.groupBox1.Controls.Add(this.textBoxSvOlap);
			this.groupBox1.Controls.Add(this.labelOlap);
			this.groupBox1.Controls.Add(this.textBoxSvRI);
			this.groupBox1.Controls.Add(this.labelServer);
			this.groupBox1.Location = new System.Drawing.Point(13, 12);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(288, 186);
			this.groupBox1.TabIndex = 5;
			this.groupBox1.TabStop = false;
			// 
			// textBoxCompany
			// 
			this.textBoxCompany.Location = new System.Drawing.Point(126, 143);
			this.textBoxCompany.Name = "textBoxCompany";
			this.textBoxCompany.Size = new System.Drawing.Size(100, 20);
			this.textBoxCompany.TabIndex = 7;
			this.textBoxCompany.Text = "CRONUS NL$";
			// 
			// labelCompany
			// 
			this.labelCompany.Location = new System.Drawing.Point(12, 144);
			this.labelCompany.Name = "labelCompany";
			this.labelCompany.Size = new System.Drawing.Size(104, 23);
			this.labelCompany.TabIndex = 6;
			this.labelCompany.Text = "Bedrijf";
			// 
			// textBoxDBRI
			// 
			this.textBoxDBRI.Location = new System.Drawing.Point(126, 71);
			this.textBoxDBRI.Name = "textBoxDBRI";
			this.textBoxDBRI.Size = new System.Drawing.Size(100, 20);
			this.textBoxDBRI.TabIndex = 3;
			this.textBoxDBRI.Text = "DWH_RI_NAV";
			// 
			// labelDB
			// 
			this.labelDB.Location = new System.Drawing.Point(12, 72);
			this.labelDB.Name = "labelDB";
			this.labelDB.Size = new System.Drawing.Size(104, 23);
			this.labelDB.TabIndex = 2;
			this.labelDB.Text = "Database Naam  RI";
			// 
			// labelSql
			// 
			this.labelSql.Location = new System.Drawing.Point(229, 20);
			this.labelSql.Name = "labelSql";
			this.labelSql.Size = new System.Drawing.Size(50, 23);
			this.labelSql.TabIndex = 4;
			this.labelSql.Text = "SQL";
			this.labelSql.Visible = false;
			// 
			// textBoxSvOlap
			// 
			this.textBoxSvOlap.Location = new System.Drawing.Point(126, 45);
			this.textBoxSvOlap.Name = "textBoxSvOlap";
			this.textBoxSvOlap.Size = new System.Drawing.Size(100, 20);
			this.textBoxSvOlap.TabIndex = 1;
			this.textBoxSvOlap.Text = "SVRDWH01";
			// 
			// labelOlap
			// 
			this.labelOlap.Location = new System.Drawing.Point(12, 46);
			this.labelOlap.Name = "labelOlap";
			this.labelOlap.Size = new System.Drawing.Size(104, 23);
			this.labelOlap.TabIndex = 0;
			this.labelOlap.Text = "Server OLAP RI";
			// 
			// textBoxSvRI
			// 
			this.textBoxSvRI.Location = new System.Drawing.Point(126, 17);
			this.textBoxSvRI.Name = "textBoxSvRI";
			this.textBoxSvRI.Size = new System.Drawing.Size(100, 20);
			this.textBoxSvRI.TabIndex = 5;
			this.textBoxSvRI.Text = "SVRDWH01";
			// 
			// labelServer
			// 
			this.labelServer.Location = new System.Drawing.Point(227, 18);
			this.labelServer.Name = "labelServer";
			this.labelServer.Size = new System.Drawing.Size(52, 23);
			this.labelServer.TabIndex = 4;
			this.labelServer.Text = "Server RI";
			// 
			// groupBoxERP
			// 
			this.groupBoxERP.BackColor = System.Drawing.Color.Transparent;
			this.groupBoxERP.Controls.Add(this.labelSvERPMaster);
			this.groupBoxERP.Controls.Add(this.labelServerMaster);
			this.groupBoxERP.Controls.Add(this.labelDBERP);
			this.groupBoxERP.Controls.Add(this.labelDbMasterERP);
			this.groupBoxERP.Controls.Add(this.labelCompanyMaster);
			this.groupBoxERP.Controls.Add(this.textBoxCompanyMaster);
			this.groupBoxERP.Location = new System.Drawing.Point(305, 13);
			this.groupBoxERP.Name = "groupBoxERP";
			this.groupBoxERP.Size = new System.Drawing.Size(291, 150);
			this.groupBoxERP.TabIndex = 28;
			this.groupBoxERP.TabStop = false;
			// 
			// labelSvERPMaster
			// 
			this.labelSvERPMaster.Location = new System.Drawing.Point(129, 20);
			this.labelSvERPMaster.Name = "labelSvERPMaster";
			this.labelSvERPMaster.Size = new System.Drawing.Size(100, 20);
			this.labelSvERPMaster.TabIndex = 37;
			this.labelSvERPMaster.Text = "SVRDW01\\NAVERP";
			// 
			// labelServerMaster
			// 
			this.labelServerMaster.Location = new System.Drawing.Point(15, 20);
			this.labelServerMaster.Name = "labelServerMaster";
			this.labelServerMaster.Size = new System.Drawing.Size(104, 23);
			this.labelServerMaster.TabIndex = 38;
			this.labelServerMaster.Text = "Server ERP";
			// 
			// labelDBERP
			// 
			this.labelDBERP.Location = new System.Drawing.Point(129, 45);
			this.labelDBERP.Name = "labelDBERP";
			this.labelDBERP.Size = new System.Drawing.Size(100, 20);
			this.labelDBERP.TabIndex = 39;
			this.labelDBERP.Text = "DWH_SHARED_ERP";
			// 
			// labelDbMasterERP
			// 
			this.labelDbMasterERP.Location = new System.Drawing.Point(15, 46);
			this.labelDbMasterERP.Name = "labelDbMasterERP";
			this.labelDbMasterERP.Size = new System.Drawing.Size(104, 23);
			this.labelDbMasterERP.TabIndex = 40;
			this.labelDbMasterERP.Text = "DWH ERP";
			// 
			// labelCompanyMaster
			// 
			this.labelCompanyMaster.Location = new System.Drawing.Point(15, 72);
			this.labelCompanyMaster.Name = "labelCompanyMaster";
			this.labelCompanyMaster.Size = new System.Drawing.Size(104, 23);
			this.labelCompanyMaster.TabIndex = 19;
			this.labelCompanyMaster.Text = "Bedrijf ERP";
			// 
			// textBoxCompanyMaster
			// 
			this.textBoxCompanyMaster.Location = new System.Drawing.Point(129, 72);
			this.textBoxCompanyMaster.Name = "textBoxCompanyMaster";
			this.textBoxCompanyMaster.Size = new System.Drawing.Size(100, 20);
			this.textBoxCompanyMaster.TabIndex = 22;
			this.textBoxCompanyMaster.Text = "CRONUS NL";
			// 
			// groupBoxRE
			// 
			this.groupBoxRE.BackColor = System.Drawing.Color.Transparent;
			this.groupBoxRE.Controls.Add(this.textBoxDBRE);
			this.groupBoxRE.Controls.Add(this.textBoxSvRE);
			this.groupBoxRE.Controls.Add(this.labelDBRE);
			this.groupBoxRE.Controls.Add(this.labelsvRE);
			this.groupBoxRE.Location = new System.Drawing.Point(305, 169);
			this.groupBoxRE.Name = "groupBoxRE";
			this.groupBoxRE.Size = new System.Drawing.Size(291, 107);
			this.groupBoxRE.TabIndex = 29;
			this.groupBoxRE.TabStop = false;
			// 
			// textBoxDBRE
			// 
			this.textBoxDBRE.Location = new System.Drawing.Point(129, 46);
			this.textBoxDBRE.Name = "textBoxDBRE";
			this.textBoxDBRE.Size = new System.Drawing.Size(100, 20);
			this.textBoxDBRE.TabIndex = 37;
			this.textBoxDBRE.Text = "DWH_RE_NAV";
			// 
			// textBoxSvRE
			// 
			this.textBoxSvRE.Location = new System.Drawing.Point(129, 20);
			this.textBoxSvRE.Name = "textBoxSvRE";
			this.textBoxSvRE.Size = new System.Drawing.Size(100, 20);
			this.textBoxSvRE.TabIndex = 39;
			this.textBoxSvRE.Text = "svrdwh01";
			// 
			// labelDBRE
			// 
			this.labelDBRE.Location = new System.Drawing.Point(15, 46);
			this.labelDBRE.Name = "labelDBRE";
			this.labelDBRE.Size = new System.Drawing.Size(104, 23);
			this.labelDBRE.TabIndex = 38;
			this.labelDBRE.Text = "Database RE";
			// 
			// labelsvRE
			// 
			this.labelsvRE.Location = new System.Drawing.Point(15, 20);
			this.labelsvRE.Name = "labelsvRE";
			this.labelsvRE.Size = new System.Drawing.Size(104, 23);
			this.labelsvRE.TabIndex = 37;
			this.labelsvRE.Text = "Server RE";
			// 
			// progressBar
			// 
			this.progressBar.Location = new System.Drawing.Point(13, 208);
			this.progressBar.Name = "progressBar";
			this.progressBar.Size = new System.Drawing.Size(584, 20);
			this.progressBar.Style = System.Windows.Forms.ProgressBarStyle.Continuous;
			this.progressBar.TabIndex = 12;
			this.progressBar.Visible = false;
			// 
			// backLbl
			// 
			this.backLbl.Location = new System.Drawing.Point(13, 675);
			this.backLbl.Name = "backLbl";
			this.backLbl.Size = new System.Drawing.Size(22, 9);
			this.backLbl.TabIndex = 10000;
			// 
			// FormSetup
			// 
			this.AcceptButton = this.buttonOK;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.buttonCancel;
			this.ClientSize = new System.Drawing.Size(611, 751);
			this.Controls.Add(this.backLbl);
			this.Controls.Add(this.progressBar);
			this.Controls.Add(this.groupBoxRE);
			this.Controls.Add(this.groupBoxERP);
			this.Controls.Add(this.groupBox3);
			this.Controls.Add(this.groupBox2);
			this.Controls.Add(this.groupBox1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.HelpButton = true;
			this.HelpProvider.SetHelpKeyword(this, "");
			this.HelpProvider.SetHelpNavigator(this, System.Windows.Forms.HelpNavigator.KeywordIndex);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "FormSetup";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "RI Setup";
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FormSetupFormClosing);
			this.groupBox2.ResumeLayout(false);
			this.groupBox2.PerformLayout();
			this.groupBox3.ResumeLayout(false);
			this.groupBox1.ResumeLayout(false);
			this.groupBox1.PerformLayout();
			this.groupBoxERP.ResumeLayout(false);
			this.groupBoxERP.PerformLayout();
			this.groupBoxRE.ResumeLayout(false);
			this.groupBoxRE.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		private System.Windows.Forms.TextBox textBoxSvRE;
		private System.Windows.Forms.TextBox textBoxDBRE;
		private System.Windows.Forms.Label labelsvRE;
		private System.Windows.Forms.Label labelDBRE;
		private System.Windows.Forms.GroupBox groupBoxRE;
		private System.Windows.Forms.Label labelDbMasterERP;
		private System.Windows.Forms.TextBox labelDBERP;
		private System.Windows.Forms.TextBox labelSvERPMaster;
		private System.Windows.Forms.Label backLbl;
		private System.Windows.Forms.Label labelServerMaster;
		private System.Windows.Forms.Button buttonSelectAll;
		private System.Windows.Forms.Button buttonReport;
		private System.Windows.Forms.ProgressBar progressBar;
		private System.Windows.Forms.GroupBox groupBoxERP;
		private System.Windows.Forms.TextBox textBoxCompanyMaster;
		private System.Windows.Forms.Label labelCompanyMaster;
		#endregion
		
		private System.Windows.Forms.TextBox textBoxDBRI;
		private System.Windows.Forms.Label labelDB;
		private System.Windows.Forms.TextBox textBoxCompany;
		private System.Windows.Forms.Label labelCompany;
		private System.Windows.Forms.Label labelSql;
		private System.Windows.Forms.Button buttonCopyLog;
		private System.Windows.Forms.Button buttonClearLog;
		private System.Windows.Forms.Button buttonManual;
		private System.Windows.Forms.Button buttonPrint;
		private System.Windows.Forms.TextBox textBoxOutput;
		private System.Windows.Forms.Button buttonOK;
		private System.Windows.Forms.Button buttonCancel;
		private System.Windows.Forms.GroupBox groupBox3;
		private System.Windows.Forms.TextBox textBoxSvRI;
		private System.Windows.Forms.Label labelServer;
		private System.Windows.Forms.TextBox textBoxSvOlap;
		private System.Windows.Forms.Label labelOlap;
		private System.Windows.Forms.GroupBox groupBox2;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.TreeView treeView;
	}
}
