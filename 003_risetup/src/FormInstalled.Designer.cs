using System;
using System.Data.SqlClient;
using System.Drawing;
using System.Windows.Forms;

namespace risetup
{
    partial class FormInstalled
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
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
            this.comboBoxInstalled = new System.Windows.Forms.ComboBox();
            this.buttonSelect = new System.Windows.Forms.Button();
            this.labelStatic3 = new System.Windows.Forms.Label();
            this.labelStatic9 = new System.Windows.Forms.Label();
            this.labelStatic8 = new System.Windows.Forms.Label();
            this.labelServerREStatic = new System.Windows.Forms.Label();
            this.labelStatic4 = new System.Windows.Forms.Label();
            this.labelStatic2 = new System.Windows.Forms.Label();
            this.textBox_ri_server = new System.Windows.Forms.TextBox();
            this.textBox_ri_db = new System.Windows.Forms.TextBox();
            this.textBox_ri_olap = new System.Windows.Forms.TextBox();
            this.textBox_re_server = new System.Windows.Forms.TextBox();
            this.textBox_re_db = new System.Windows.Forms.TextBox();
            this.textBox_company = new System.Windows.Forms.TextBox();
            this.buttonClose = new System.Windows.Forms.Button();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.SuspendLayout();
            // 
            // comboBoxInstalled
            // 
            this.comboBoxInstalled.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.comboBoxInstalled.DisplayMember = "test";
            this.comboBoxInstalled.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxInstalled.FormattingEnabled = true;
            this.comboBoxInstalled.Location = new System.Drawing.Point(12, 13);
            this.comboBoxInstalled.Name = "comboBoxInstalled";
            this.comboBoxInstalled.Size = new System.Drawing.Size(453, 21);
            this.comboBoxInstalled.TabIndex = 0;
            this.comboBoxInstalled.ValueMember = "test";
            this.comboBoxInstalled.SelectedIndexChanged += new System.EventHandler(this.comboBoxInstalled_SelectedIndexChanged);
            this.comboBoxInstalled.DropDownClosed += new System.EventHandler(this.comboBoxInstalled_DropDownClosed);
            // 
            // buttonSelect
            // 
            this.buttonSelect.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonSelect.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonSelect.Location = new System.Drawing.Point(348, 362);
            this.buttonSelect.Name = "buttonSelect";
            this.buttonSelect.Size = new System.Drawing.Size(117, 23);
            this.buttonSelect.TabIndex = 8;
            this.buttonSelect.Text = "Selecteer";
            this.buttonSelect.UseVisualStyleBackColor = true;
            this.buttonSelect.Click += new System.EventHandler(this.buttonSelect_Click);
            // 
            // labelStatic3
            // 
            this.labelStatic3.AutoSize = true;
            this.labelStatic3.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelStatic3.Location = new System.Drawing.Point(36, 119);
            this.labelStatic3.Name = "labelStatic3";
            this.labelStatic3.Size = new System.Drawing.Size(98, 13);
            this.labelStatic3.TabIndex = 36;
            this.labelStatic3.Text = "SQL Analysis RI";
            // 
            // labelStatic9
            // 
            this.labelStatic9.AutoSize = true;
            this.labelStatic9.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelStatic9.Location = new System.Drawing.Point(50, 297);
            this.labelStatic9.Name = "labelStatic9";
            this.labelStatic9.Size = new System.Drawing.Size(79, 13);
            this.labelStatic9.TabIndex = 35;
            this.labelStatic9.Text = "RE Company";
            // 
            // labelStatic8
            // 
            this.labelStatic8.AutoSize = true;
            this.labelStatic8.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelStatic8.Location = new System.Drawing.Point(24, 221);
            this.labelStatic8.Name = "labelStatic8";
            this.labelStatic8.Size = new System.Drawing.Size(110, 13);
            this.labelStatic8.TabIndex = 13;
            this.labelStatic8.Text = "SQL Database RE";
            // 
            // labelServerREStatic
            // 
            this.labelServerREStatic.AutoSize = true;
            this.labelServerREStatic.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelServerREStatic.Location = new System.Drawing.Point(39, 195);
            this.labelServerREStatic.Name = "labelServerREStatic";
            this.labelServerREStatic.Size = new System.Drawing.Size(93, 13);
            this.labelServerREStatic.TabIndex = 12;
            this.labelServerREStatic.Text = "SQL Server RE";
            // 
            // labelStatic4
            // 
            this.labelStatic4.AutoSize = true;
            this.labelStatic4.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelStatic4.Location = new System.Drawing.Point(28, 92);
            this.labelStatic4.Name = "labelStatic4";
            this.labelStatic4.Size = new System.Drawing.Size(106, 13);
            this.labelStatic4.TabIndex = 11;
            this.labelStatic4.Text = "SQL Database RI";
            // 
            // labelStatic2
            // 
            this.labelStatic2.AutoSize = true;
            this.labelStatic2.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelStatic2.Location = new System.Drawing.Point(43, 66);
            this.labelStatic2.Name = "labelStatic2";
            this.labelStatic2.Size = new System.Drawing.Size(89, 13);
            this.labelStatic2.TabIndex = 10;
            this.labelStatic2.Text = "SQL Server RI";
            // 
            // textBox_ri_server
            // 
            this.textBox_ri_server.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.textBox_ri_server.Location = new System.Drawing.Point(135, 63);
            this.textBox_ri_server.Name = "textBox_ri_server";
            this.textBox_ri_server.ReadOnly = true;
            this.textBox_ri_server.Size = new System.Drawing.Size(326, 20);
            this.textBox_ri_server.TabIndex = 1;
            // 
            // textBox_ri_db
            // 
            this.textBox_ri_db.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.textBox_ri_db.Location = new System.Drawing.Point(135, 89);
            this.textBox_ri_db.Name = "textBox_ri_db";
            this.textBox_ri_db.ReadOnly = true;
            this.textBox_ri_db.Size = new System.Drawing.Size(326, 20);
            this.textBox_ri_db.TabIndex = 2;
            // 
            // textBox_ri_olap
            // 
            this.textBox_ri_olap.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.textBox_ri_olap.Location = new System.Drawing.Point(135, 116);
            this.textBox_ri_olap.Name = "textBox_ri_olap";
            this.textBox_ri_olap.ReadOnly = true;
            this.textBox_ri_olap.Size = new System.Drawing.Size(326, 20);
            this.textBox_ri_olap.TabIndex = 3;
            // 
            // textBox_re_server
            // 
            this.textBox_re_server.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.textBox_re_server.Location = new System.Drawing.Point(135, 192);
            this.textBox_re_server.Name = "textBox_re_server";
            this.textBox_re_server.ReadOnly = true;
            this.textBox_re_server.Size = new System.Drawing.Size(326, 20);
            this.textBox_re_server.TabIndex = 4;
            // 
            // textBox_re_db
            // 
            this.textBox_re_db.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.textBox_re_db.Location = new System.Drawing.Point(135, 218);
            this.textBox_re_db.Name = "textBox_re_db";
            this.textBox_re_db.ReadOnly = true;
            this.textBox_re_db.Size = new System.Drawing.Size(326, 20);
            this.textBox_re_db.TabIndex = 5;
            // 
            // textBox_company
            // 
            this.textBox_company.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.textBox_company.Location = new System.Drawing.Point(135, 294);
            this.textBox_company.Name = "textBox_company";
            this.textBox_company.ReadOnly = true;
            this.textBox_company.Size = new System.Drawing.Size(326, 20);
            this.textBox_company.TabIndex = 6;
            // 
            // buttonClose
            // 
            this.buttonClose.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonClose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonClose.Location = new System.Drawing.Point(267, 362);
            this.buttonClose.Name = "buttonClose";
            this.buttonClose.Size = new System.Drawing.Size(75, 23);
            this.buttonClose.TabIndex = 7;
            this.buttonClose.Text = "Sluiten";
            this.buttonClose.UseVisualStyleBackColor = true;
            // 
            // groupBox1
            // 
            this.groupBox1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBox1.Location = new System.Drawing.Point(15, 40);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(452, 111);
            this.groupBox1.TabIndex = 44;
            this.groupBox1.TabStop = false;
            // 
            // groupBox2
            // 
            this.groupBox2.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBox2.Location = new System.Drawing.Point(15, 170);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(452, 84);
            this.groupBox2.TabIndex = 45;
            this.groupBox2.TabStop = false;
            // 
            // groupBox3
            // 
            this.groupBox3.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBox3.Location = new System.Drawing.Point(15, 274);
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.Size = new System.Drawing.Size(452, 55);
            this.groupBox3.TabIndex = 46;
            this.groupBox3.TabStop = false;
            // 
            // FormInstalled
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AcceptButton = this.buttonSelect;
            this.CancelButton = this.buttonClose;
            this.ClientSize = new System.Drawing.Size(477, 397);
            this.Controls.Add(this.buttonClose);
            this.Controls.Add(this.buttonSelect);
            this.Controls.Add(this.textBox_company);
            this.Controls.Add(this.textBox_re_db);
            this.Controls.Add(this.textBox_re_server);
            this.Controls.Add(this.textBox_ri_olap);
            this.Controls.Add(this.textBox_ri_db);
            this.Controls.Add(this.textBox_ri_server);
            this.Controls.Add(this.labelStatic3);
            this.Controls.Add(this.labelStatic9);
            this.Controls.Add(this.labelStatic8);
            this.Controls.Add(this.labelServerREStatic);
            this.Controls.Add(this.labelStatic4);
            this.Controls.Add(this.labelStatic2);
            this.Controls.Add(this.comboBoxInstalled);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.groupBox3);
            this.Name = "FormInstalled";
            this.ShowIcon = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Installatie keuze";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FormInstalled_FormClosing);
            this.Load += new System.EventHandler(this.FormInstalled_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.ComboBox comboBoxInstalled;
        private System.Windows.Forms.Button buttonSelect;
        private System.Windows.Forms.Label labelStatic3;
        private System.Windows.Forms.Label labelStatic9;
        private System.Windows.Forms.Label labelStatic8;
        private System.Windows.Forms.Label labelServerREStatic;
        private System.Windows.Forms.Label labelStatic4;
        private System.Windows.Forms.Label labelStatic2;
        private System.Windows.Forms.TextBox textBox_ri_server;
        private System.Windows.Forms.TextBox textBox_ri_db;
        private System.Windows.Forms.TextBox textBox_ri_olap;
        private System.Windows.Forms.TextBox textBox_re_server;
        private System.Windows.Forms.TextBox textBox_re_db;
        private System.Windows.Forms.TextBox textBox_company;
        private System.Windows.Forms.Button buttonClose;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.GroupBox groupBox3;
    }
}
