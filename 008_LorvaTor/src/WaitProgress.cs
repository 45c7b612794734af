namespace LorvaTor
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;

    /// <summary>
    /// A wait window with a text and a progress bar, run on its own thread. Other threads change
    /// it through Invoke with the SetText, SetMarquee and SetClose delegates. Cancel closes it and
    /// sets cancel, which the owner may read.
    /// </summary>
    public class WaitProgress : Form
    {
        private IContainer components;
        internal Label labelWait;
        private ProgressBar progressBar;
        private Button buttonCancel;
        public bool cancel;

        public delegate void SetText(string text);
        public delegate void SetMarquee(bool marquee);
        public delegate void SetClose();

        public WaitProgress()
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

        /// <summary>
        /// StartPosition is Manual, so callers set Location before showing the form.
        /// </summary>
        private void InitializeComponent()
        {
            this.labelWait = new Label();
            this.progressBar = new ProgressBar();
            this.buttonCancel = new Button();
            this.SuspendLayout();
            this.labelWait.Font = new Font("Microsoft Sans Serif", 12f, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.labelWait.Location = new Point(12, 9);
            this.labelWait.Name = "labelWait";
            this.labelWait.Size = new Size(300, 30);
            this.labelWait.TabIndex = 0;
            this.labelWait.Text = "Even geduld ...";
            this.labelWait.TextAlign = ContentAlignment.MiddleCenter;
            this.progressBar.Location = new Point(12, 45);
            this.progressBar.Name = "progressBar";
            this.progressBar.Size = new Size(300, 18);
            this.progressBar.TabIndex = 1;
            this.buttonCancel.Location = new Point(237, 72);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new Size(75, 23);
            this.buttonCancel.TabIndex = 2;
            this.buttonCancel.Text = "Annuleren";
            this.buttonCancel.Click += new EventHandler(this.buttonCancel_Click);
            this.AutoScaleDimensions = new SizeF(6f, 13f);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = SystemColors.GradientInactiveCaption;
            this.ClientSize = new Size(324, 104);
            this.Controls.Add(this.labelWait);
            this.Controls.Add(this.progressBar);
            this.Controls.Add(this.buttonCancel);
            this.FormBorderStyle = FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "WaitProgress";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.Manual;
            this.ResumeLayout(false);
        }

        public void OnSetText(string text)
        {
            this.labelWait.Text = text;
        }

        /// <summary>
        /// A marquee bar moves without a known end; otherwise the bar stands still.
        /// </summary>
        public void OnSetMarquee(bool marquee)
        {
            this.progressBar.Style = marquee ? ProgressBarStyle.Marquee : ProgressBarStyle.Blocks;
        }

        public void OnClose()
        {
            this.Close();
        }

        private void buttonCancel_Click(object sender, EventArgs e)
        {
            this.cancel = true;
            this.Close();
        }
    }
}
