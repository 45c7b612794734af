/*
 * Lists the subscriptions of a report's subscription variants in a list view and lets the user
 * edit or delete the selected one. RefreshSubscriptions clears and refills the list from
 * Program.ssrs for each variant that the report's dyn, sta and alg flags switch on, and each row
 * keeps its Subscription in Tag. Selecting a row reads that subscription's properties into the
 * text boxes and the two grids, and keeps its extension settings in a field that Save needs. Save
 * and Delete write through Program.ssrs and then refresh, which clears the shown properties.
 */
using System;
using System.Windows.Forms;

namespace LorvaTor
{
    /// <summary>
    /// Lists the subscriptions on each subscription variant (and its Flat copy) that the report
    /// is set up for; the selected one is read with its properties, can be saved back or
    /// deleted.
    /// </summary>
    public partial class FormSubscriptions : Form
    {
        private RIReport rireport;
        /// <summary>
        /// Delivery settings of the selected subscription as last read; ClearProperties sets it to
        /// null, and buttonSave_Click does nothing while it is null.
        /// </summary>
        private ReportService.ExtensionSettings extensionSettings;

        public FormSubscriptions(RIReport rireport)
        {
            InitializeComponent();
            this.rireport = rireport;
        }

        private void FormSubscriptions_Load(object sender, EventArgs e)
        {
            RefreshSubscriptions();
        }

        private void RefreshSubscriptions()
        {
            listViewSubscriptions.Items.Clear();
            ClearProperties();
            if (rireport.dyn)
                AddSubscriptions(SubscribeType.Dynamisch);
            if (rireport.sta)
                AddSubscriptions(SubscribeType.Statisch);
            if (rireport.alg)
                AddSubscriptions(SubscribeType.Algemeen);
        }

        private void AddSubscriptions(SubscribeType type)
        {
            // Called before the two reads below for the same report and type; the code here uses
            // no result from it.
            Program.ssrs.ListSubscriptionsAsync(rireport, type);
            AddSubscriptions(type.ToString(), Program.ssrs.GetSubscriptions(rireport, type));
            // The Flat copy's rows get a first column such as "Statisch Flat", so they stay apart
            // from the variant's own rows.
            AddSubscriptions(type.ToString() + " Flat", Program.ssrs.GetSubscriptionsFlat(rireport, type));
        }

        private void AddSubscriptions(string type, ReportService.Subscription[] subscriptions)
        {
            // A null array adds no rows, so a variant without subscriptions is just absent from
            // the list.
            if (subscriptions == null)
                return;
            foreach (ReportService.Subscription s in subscriptions)
            {
                ListViewItem item = listViewSubscriptions.Items.Add(type);
                item.SubItems.Add(s.Description);
                item.SubItems.Add(s.Status);
                item.SubItems.Add(s.LastExecuted.ToString());
                item.SubItems.Add(s.Owner);
                item.SubItems.Add(s.Path);
                // The Subscription travels in Tag, so selection, Save and Delete reach its
                // SubscriptionID without another lookup.
                item.Tag = s;
            }
        }

        private void ClearProperties()
        {
            extensionSettings = null;
            textBoxDescription.Text = "";
            labelExtension.Text = "";
            textBoxSchedule.Text = "";
            dataGridViewSettings.Rows.Clear();
            dataGridViewParameters.Rows.Clear();
            buttonSave.Enabled = false;
            // Delete needs only a selection, while Save stays off until the selected
            // subscription's properties have been read.
            buttonDelete.Enabled = listViewSubscriptions.SelectedItems.Count > 0;
        }

        private void listViewSubscriptions_SelectedIndexChanged(object sender, EventArgs e)
        {
            ClearProperties();
            if (listViewSubscriptions.SelectedItems.Count == 0)
                return;

            // With several rows selected, only the first is read.
            ReportService.Subscription s = (ReportService.Subscription)listViewSubscriptions.SelectedItems[0].Tag;
            try
            {
                string description;
                ReportService.ActiveState activeState;
                string status;
                string eventType;
                string matchData;
                ReportService.ParameterValue[] parameters;
                // The extensionSettings field is passed as an out argument, so it is the field
                // itself that receives the delivery settings Save later writes back.
                Program.ssrs.GetSubscriptionProperties(s.SubscriptionID, out extensionSettings, out description, out activeState, out status, out eventType, out matchData, out parameters);

                textBoxDescription.Text = description;
                textBoxSchedule.Text = matchData;
                if (extensionSettings != null)
                {
                    labelExtension.Text = extensionSettings.Extension;
                    if (extensionSettings.ParameterValues != null)
                    {
                        foreach (ReportService.ParameterValueOrFieldReference p in extensionSettings.ParameterValues)
                        {
                            // Only plain ParameterValue entries are shown in the settings grid;
                            // other entries of the list are skipped.
                            ReportService.ParameterValue v = p as ReportService.ParameterValue;
                            if (v != null)
                                dataGridViewSettings.Rows.Add(v.Name, v.Value);
                        }
                    }
                }
                if (parameters != null)
                {
                    foreach (ReportService.ParameterValue p in parameters)
                        dataGridViewParameters.Rows.Add(p.Name, p.Value);
                }
                // Reached only when every step above ran without an exception, so a failed read
                // leaves Save disabled.
                buttonSave.Enabled = true;
            }
            catch (Exception ex)
            {
                Program.Log(ex);
                MessageBox.Show(ex.Message, "Fout", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// The Name/Value rows of a grid as parameter values; a row without a name or a value is
        /// left out, so that the report's default (or the delivery's) applies.
        /// </summary>
        internal static ReportService.ParameterValue[] GetParameterValues(DataGridView grid)
        {
            System.Collections.Generic.List<ReportService.ParameterValue> values = new System.Collections.Generic.List<ReportService.ParameterValue>();
            foreach (DataGridViewRow row in grid.Rows)
            {
                // Convert.ToString turns a null cell into "", so a blank name or value skips the
                // row; for example a row ("Subject", null) is not returned.
                if (row.IsNewRow || Convert.ToString(row.Cells[0].Value).Length == 0 || Convert.ToString(row.Cells[1].Value).Length == 0)
                    continue;
                ReportService.ParameterValue v = new ReportService.ParameterValue();
                v.Name = row.Cells[0].Value.ToString();
                v.Value = row.Cells[1].Value.ToString();
                values.Add(v);
            }
            return values.ToArray();
        }

        private void buttonSave_Click(object sender, EventArgs e)
        {
            if (listViewSubscriptions.SelectedItems.Count == 0 || extensionSettings == null)
                return;

            ReportService.Subscription s = (ReportService.Subscription)listViewSubscriptions.SelectedItems[0].Tag;
            // The settings grid's rows replace the extension's parameter values and are also
            // passed on their own to SetSubscription.
            ReportService.ParameterValue[] values = GetParameterValues(dataGridViewSettings);
            extensionSettings.ParameterValues = values;
            try
            {
                // The schedule text is passed back as shown or as edited, and the parameters grid
                // is converted by the same rules as the settings grid.
                Program.ssrs.SetSubscription(s.SubscriptionID, textBoxDescription.Text, values, textBoxSchedule.Text, GetParameterValues(dataGridViewParameters), extensionSettings);
                // Refreshing rebuilds the list and clears the properties, so the user must select
                // the subscription again to see its saved state.
                RefreshSubscriptions();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Fout", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void buttonDelete_Click(object sender, EventArgs e)
        {
            if (listViewSubscriptions.SelectedItems.Count == 0)
                return;
            // Anything but OK, such as Cancel, leaves the subscription in place.
            if (MessageBox.Show("Verwijderen ?", "", MessageBoxButtons.OKCancel, MessageBoxIcon.Question) != DialogResult.OK)
                return;
            try
            {
                Program.ssrs.DeleteSubscription((ReportService.Subscription)listViewSubscriptions.SelectedItems[0].Tag);
                RefreshSubscriptions();
            }
            catch (Exception ex)
            {
                Program.Log(ex);
                MessageBox.Show(ex.Message, "Fout", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void buttonRefresh_Click(object sender, EventArgs e)
        {
            RefreshSubscriptions();
        }

        private void buttonClose_Click(object sender, EventArgs e)
        {
            Close();
        }
    }
}
