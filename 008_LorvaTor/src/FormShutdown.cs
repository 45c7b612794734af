using System;
using System.Windows.Forms;

namespace LorvaTor
{
    /// <summary>
    /// Shown by FormReports' one-minute poll once the report server is switched off
    /// (SSRS.IsShutdown). The poll stops itself, so this form ends the application: at once
    /// on OK or on close, else when the countdown reaches zero.
    /// </summary>
    public partial class FormShutdown : Form
    {
        private int seconds = 60;

        public FormShutdown()
        {
            InitializeComponent();
        }

        private void FormShutdown_Load(object sender, EventArgs e)
        {
            ShowSeconds();
            timerCountdown.Start();
        }

        private void ShowSeconds()
        {
            labelCountdown.Text = string.Format("LorvaTor wordt over {0} seconden afgesloten.", seconds);
        }

        private void timerCountdown_Tick(object sender, EventArgs e)
        {
            seconds--;
            ShowSeconds();
            if (seconds <= 0)
            {
                timerCountdown.Stop();
                Close();
            }
        }

        private void buttonOK_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void FormShutdown_FormClosed(object sender, FormClosedEventArgs e)
        {
            timerCountdown.Stop();
            Application.Exit();
        }
    }
}
