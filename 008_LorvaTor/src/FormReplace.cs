/*
 * Edits a search and a replace string in a small modal dialog. Callers set the public fields
 * before showing it, and Load copies them into the text boxes. OK copies the edited text back and
 * closes with DialogResult.OK.
 */
namespace LorvaTor
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;

    /// <summary>
    /// Asks for the text to search for and the text that replaces it in the reports built next.
    /// OK keeps the typed texts in search and replace; Cancel leaves them as they were set.
    /// </summary>
    public class FormReplace : Form
    {
        private IContainer components;
        private Label labelSearch;
        private Label labelReplace;
        private TextBox textBoxSearch;
        private TextBox textBoxReplace;
        private Button buttonOK;
        private Button buttonCancel;

        public string search;
        public string replace;

        public FormReplace()
        {
            this.InitializeComponent();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.labelSearch = new Label();
            this.labelReplace = new Label();
            this.textBoxSearch = new TextBox();
            this.textBoxReplace = new TextBox();
            this.buttonOK = new Button();
            this.buttonCancel = new Button();
            this.SuspendLayout();
            this.labelSearch.AutoSize = true;
            this.labelSearch.Location = new Point(12, 15);
            this.labelSearch.Name = "labelSearch";
            this.labelSearch.Text = "Zoeken:";
            this.labelReplace.AutoSize = true;
            this.labelReplace.Location = new Point(12, 45);
            this.labelReplace.Name = "labelReplace";
            this.labelReplace.Text = "Vervangen door:";
            this.textBoxSearch.Location = new Point(110, 12);
            this.textBoxSearch.Name = "textBoxSearch";
            this.textBoxSearch.Size = new Size(260, 20);
            this.textBoxSearch.TabIndex = 0;
            this.textBoxReplace.Location = new Point(110, 42);
            this.textBoxReplace.Name = "textBoxReplace";
            this.textBoxReplace.Size = new Size(260, 20);
            this.textBoxReplace.TabIndex = 1;
            this.buttonOK.Location = new Point(214, 75);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new Size(75, 23);
            this.buttonOK.TabIndex = 2;
            this.buttonOK.Text = "OK";
            this.buttonOK.Click += new EventHandler(this.buttonOK_Click);
            this.buttonCancel.DialogResult = DialogResult.Cancel;
            this.buttonCancel.Location = new Point(295, 75);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new Size(75, 23);
            this.buttonCancel.TabIndex = 3;
            this.buttonCancel.Text = "Annuleren";
            this.AcceptButton = this.buttonOK;
            this.CancelButton = this.buttonCancel;
            this.AutoScaleDimensions = new SizeF(6f, 13f);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(384, 110);
            this.Controls.Add(this.labelSearch);
            this.Controls.Add(this.labelReplace);
            this.Controls.Add(this.textBoxSearch);
            this.Controls.Add(this.textBoxReplace);
            this.Controls.Add(this.buttonOK);
            this.Controls.Add(this.buttonCancel);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormReplace";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Zoeken en vervangen";
            this.Load += new EventHandler(this.FormReplace_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        /// <summary>
        /// Runs on each show, so the boxes reflect what the caller last assigned; a null field
        /// shows as an empty box.
        /// </summary>
        private void FormReplace_Load(object sender, EventArgs e)
        {
            this.textBoxSearch.Text = this.search;
            this.textBoxReplace.Text = this.replace;
        }

        private void buttonOK_Click(object sender, EventArgs e)
        {
            this.search = this.textBoxSearch.Text;
            this.replace = this.textBoxReplace.Text;
            // Setting DialogResult makes ShowDialog return OK. Cancel or Escape return Cancel and
            // leave both fields untouched.
            this.DialogResult = DialogResult.OK;
            this.Close();
        }
    }
}
