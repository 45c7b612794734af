using System;
using System.Windows.Forms;

namespace LorvaTor
{
    /// <summary>
    /// Edits the Parameters text of one subscription. FormSystemSubscriptions fills
    /// textBoxParameters before ShowDialog and reads it back when the result is OK.
    /// </summary>
    public partial class FormSubscriptionParameters : Form
    {
        public FormSubscriptionParameters()
        {
            InitializeComponent();
        }
    }
}
