/*
 * A small fixed-border wait dialog with no taskbar entry, showing a centered status label and a
 * resource image. OnClose closes it, and the nested SetClose and SetInit delegates match the
 * signatures of OnClose and OnInit.
 */
namespace LorvaTor
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;

    public class Wait : Form
    {
        private IContainer components;
        /// <summary>
        /// Internal so that other code in the same assembly can change the displayed status text.
        /// </summary>
        internal Label labelWait;
        private PictureBox pictureBox1;

        public Wait()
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
        /// StartPosition is Manual, so the form opens at whatever Location its caller sets.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(Wait));
            this.labelWait = new Label();
            this.pictureBox1 = new PictureBox();
            ((ISupportInitialize) this.pictureBox1).BeginInit();
            this.SuspendLayout();
            this.labelWait.Anchor = AnchorStyles.Left | AnchorStyles.Right;
            this.labelWait.Font = new Font("Microsoft Sans Serif", 12f, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.labelWait.Location = new Point(0x3a, 15);
            this.labelWait.Name = "labelWait";
            this.labelWait.Size = new Size(0xff, 0x35);
            this.labelWait.TabIndex = 0;
            this.labelWait.Text = "Initialiseren ...";
            this.labelWait.TextAlign = ContentAlignment.MiddleCenter;
            this.labelWait.Click += new EventHandler(this.labelWait_Click);
            this.pictureBox1.Image = (Image) resources.GetObject("pictureBox1.Image");
            this.pictureBox1.Location = new Point(12, 0x16);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new Size(40, 0x26);
            this.pictureBox1.SizeMode = PictureBoxSizeMode.CenterImage;
            this.pictureBox1.TabIndex = 1;
            this.pictureBox1.TabStop = false;
            base.AutoScaleDimensions = new SizeF(6f, 13f);
            base.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = SystemColors.GradientInactiveCaption;
            base.ClientSize = new Size(0x145, 0x52);
            base.Controls.Add(this.pictureBox1);
            base.Controls.Add(this.labelWait);
            base.FormBorderStyle = FormBorderStyle.FixedSingle;
            base.MaximizeBox = false;
            base.MinimizeBox = false;
            base.Name = "Wait";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            base.StartPosition = FormStartPosition.Manual;
            base.Load += new EventHandler(this.Wait_Load);
            base.Click += new EventHandler(this.Wait_Click);
            base.DoubleClick += new EventHandler(this.Wait_DoubleClick);
            base.Move += new EventHandler(this.Wait_Move);
            ((ISupportInitialize) this.pictureBox1).EndInit();
            this.ResumeLayout(false);
        }

        public void OnClose()
        {
            this.Close();
        }

        public void OnInit(int count)
        {
        }

        private void labelWait_Click(object sender, EventArgs e)
        {
        }

        private void Wait_Click(object sender, EventArgs e)
        {
        }

        private void Wait_DoubleClick(object sender, EventArgs e)
        {
        }

        private void Wait_Load(object sender, EventArgs e)
        {
        }

        private void Wait_Move(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Same signature as OnClose.
        /// </summary>
        public delegate void SetClose();

        /// <summary>
        /// Same signature as OnInit.
        /// </summary>
        public delegate void SetInit(int count);
    }
}
