namespace risetup
{
    partial class FormFotoSetup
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
            this.labelNetwerkLokatie = new System.Windows.Forms.Label();
            this.textBoxNetwerkLokatie = new System.Windows.Forms.TextBox();
            this.checkBoxCopycmd = new System.Windows.Forms.CheckBox();
            this.checkBoxIisloc = new System.Windows.Forms.CheckBox();
            this.textBoxIisLokatie = new System.Windows.Forms.TextBox();
            this.checkBoxSpPostProcessing = new System.Windows.Forms.CheckBox();
            this.buttonOK = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // labelNetwerkLokatie
            // 
            this.labelNetwerkLokatie.AutoSize = true;
            this.labelNetwerkLokatie.Location = new System.Drawing.Point(12, 15);
            this.labelNetwerkLokatie.Name = "labelNetwerkLokatie";
            this.labelNetwerkLokatie.Size = new System.Drawing.Size(119, 13);
            this.labelNetwerkLokatie.TabIndex = 0;
            this.labelNetwerkLokatie.Text = "Netwerk lokatie foto\'s";
            // 
            // textBoxNetwerkLokatie
            // 
            this.textBoxNetwerkLokatie.Location = new System.Drawing.Point(150, 12);
            this.textBoxNetwerkLokatie.Name = "textBoxNetwerkLokatie";
            this.textBoxNetwerkLokatie.Size = new System.Drawing.Size(300, 20);
            this.textBoxNetwerkLokatie.TabIndex = 1;
            // 
            // checkBoxCopycmd
            // 
            this.checkBoxCopycmd.AutoSize = true;
            this.checkBoxCopycmd.Location = new System.Drawing.Point(15, 41);
            this.checkBoxCopycmd.Name = "checkBoxCopycmd";
            this.checkBoxCopycmd.Size = new System.Drawing.Size(300, 17);
            this.checkBoxCopycmd.TabIndex = 2;
            this.checkBoxCopycmd.Text = "Foto\'s kopieren van de netwerk lokatie (copyfoto.cmd)";
            this.checkBoxCopycmd.UseVisualStyleBackColor = true;
            // 
            // checkBoxIisloc
            // 
            this.checkBoxIisloc.AutoSize = true;
            this.checkBoxIisloc.Location = new System.Drawing.Point(15, 70);
            this.checkBoxIisloc.Name = "checkBoxIisloc";
            this.checkBoxIisloc.Size = new System.Drawing.Size(120, 17);
            this.checkBoxIisloc.TabIndex = 3;
            this.checkBoxIisloc.Text = "Eigen IIS lokatie";
            this.checkBoxIisloc.UseVisualStyleBackColor = true;
            this.checkBoxIisloc.CheckedChanged += new System.EventHandler(this.checkBoxIisloc_CheckedChanged);
            // 
            // textBoxIisLokatie
            // 
            this.textBoxIisLokatie.Location = new System.Drawing.Point(150, 68);
            this.textBoxIisLokatie.Name = "textBoxIisLokatie";
            this.textBoxIisLokatie.Size = new System.Drawing.Size(300, 20);
            this.textBoxIisLokatie.TabIndex = 4;
            // 
            // checkBoxSpPostProcessing
            // 
            this.checkBoxSpPostProcessing.AutoSize = true;
            this.checkBoxSpPostProcessing.Location = new System.Drawing.Point(15, 99);
            this.checkBoxSpPostProcessing.Name = "checkBoxSpPostProcessing";
            this.checkBoxSpPostProcessing.Size = new System.Drawing.Size(200, 17);
            this.checkBoxSpPostProcessing.TabIndex = 5;
            this.checkBoxSpPostProcessing.Text = "Instellen sp_post_processing";
            this.checkBoxSpPostProcessing.UseVisualStyleBackColor = true;
            // 
            // buttonOK
            // 
            this.buttonOK.Location = new System.Drawing.Point(294, 130);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new System.Drawing.Size(75, 23);
            this.buttonOK.TabIndex = 6;
            this.buttonOK.Text = "OK";
            this.buttonOK.UseVisualStyleBackColor = true;
            this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
            // 
            // buttonCancel
            // 
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Location = new System.Drawing.Point(375, 130);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(75, 23);
            this.buttonCancel.TabIndex = 7;
            this.buttonCancel.Text = "Cancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            // 
            // FormFotoSetup
            // 
            this.AcceptButton = this.buttonOK;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new System.Drawing.Size(462, 165);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonOK);
            this.Controls.Add(this.checkBoxSpPostProcessing);
            this.Controls.Add(this.textBoxIisLokatie);
            this.Controls.Add(this.checkBoxIisloc);
            this.Controls.Add(this.checkBoxCopycmd);
            this.Controls.Add(this.textBoxNetwerkLokatie);
            this.Controls.Add(this.labelNetwerkLokatie);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormFotoSetup";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Instellen Foto-module";
            this.Load += new System.EventHandler(this.FormFotoSetup_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
        private System.Windows.Forms.Label labelNetwerkLokatie;
        private System.Windows.Forms.TextBox textBoxNetwerkLokatie;
        private System.Windows.Forms.CheckBox checkBoxCopycmd;
        private System.Windows.Forms.CheckBox checkBoxIisloc;
        private System.Windows.Forms.TextBox textBoxIisLokatie;
        private System.Windows.Forms.CheckBox checkBoxSpPostProcessing;
        private System.Windows.Forms.Button buttonOK;
        private System.Windows.Forms.Button buttonCancel;
    }
}
