/*
 * Lets the user pick one of several recorded installations stored as subkeys under HKLM
 * Software\risetup\installed, showing each one's server, database, OLAP and company values in
 * read-only boxes. On load the form puts a blank entry first, moves values found directly on
 * Software\risetup into subkey "1" when no installed key exists yet, then lists every subkey. When
 * nothing beyond the blank entry exists, the form closes itself with OK. On closing, the chosen
 * entry's subkey name is copied into the public item field for the caller, which stays empty for
 * the blank entry.
 */
using System;
using System.Data.SqlClient;
using System.Data;
using System.Windows.Forms;

namespace risetup
{
    /// <summary>
    /// FormInstalled.
    /// </summary>
    public partial class FormInstalled : Form
    {
        /// <summary>
        /// Subkey name of the chosen installation, written in FormClosing; empty when the blank
        /// "Nieuwe Installatie" entry was chosen.
        /// </summary>
        public string item;

        /// <summary>
        /// Constructor.
        /// </summary>
        public FormInstalled()
        {
            InitializeComponent();
            this.item = "";
        }
        /// <summary>
        /// Creates newKeyName under parentKey, then fills it from keyNameToCopy; the result is true
        /// whenever no exception is thrown.
        /// </summary>
        public bool CopyKey(Microsoft.Win32.RegistryKey parentKey,
            string keyNameToCopy, string newKeyName)
        {
            Microsoft.Win32.RegistryKey destinationKey = parentKey.CreateSubKey(newKeyName);
            Microsoft.Win32.RegistryKey sourceKey = parentKey.OpenSubKey(keyNameToCopy);
            RecurseCopyKey(sourceKey, destinationKey);
            return true;
        }
        /// <summary>
        /// Copies every value with its original registry kind, then repeats for each subkey, depth
        /// first.
        /// </summary>
        void RecurseCopyKey(Microsoft.Win32.RegistryKey sourceKey, Microsoft.Win32.RegistryKey destinationKey)
        {
            //copy all the values
            foreach (string valueName in sourceKey.GetValueNames())
            {
                object objValue = sourceKey.GetValue(valueName);
                Microsoft.Win32.RegistryValueKind valKind = sourceKey.GetValueKind(valueName);
                destinationKey.SetValue(valueName, objValue, valKind);
            }

            //For Each subKey 
            //Create a new subKey under the destination key, and  
            //copy its values and recurse sub keys
            foreach (string sourceSubKeyName in sourceKey.GetSubKeyNames())
            {
                // The copy target lives under Software\risetup\installed, inside the source tree,
                // so descending into "installed" would copy the new copy into itself again and
                // again.
                if (sourceSubKeyName != "installed")
                {
                    Microsoft.Win32.RegistryKey sourceSubKey = sourceKey.OpenSubKey(sourceSubKeyName);
                    Microsoft.Win32.RegistryKey destSubKey = destinationKey.CreateSubKey(sourceSubKeyName);

                    //copy all the values
                    RecurseCopyKey(sourceSubKey, destSubKey);
                }
            }
        }

        /// <summary>
        /// OnLoad
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void FormInstalled_Load(object sender, EventArgs e)
        {
            // Any exception from registry access is swallowed, leaving the form open with the
            // entries added so far.
            try
            {
                // The blank entry sits at index 0 so a new installation can always be chosen;
                // selecting it fires SelectedIndexChanged, which empties the boxes.
                this.comboBoxInstalled.DisplayMember = "DisplayName";
                this.comboBoxInstalled.ValueMember = "ValueName";
                this.comboBoxInstalled.Items.Add(new InstalledItem());
                comboBoxInstalled.SelectedIndex = 0;
                Microsoft.Win32.RegistryKey installedKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"Software\risetup\installed");
                if (installedKey == null)
                {
                    // No installed list yet, so values from an older single-installation layout
                    // may be moved into one.
                    ImportOldKeys();
                }
                // Opened again because ImportOldKeys may just have created the key.
                installedKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"Software\risetup\installed");
                if (installedKey == null)
                {
                    // No installations at all, so the only choice is the blank entry; the form
                    // closes with OK and item left empty.
                    DialogResult = DialogResult.OK;
                    Close();
                    return;
                }
                foreach (string item in installedKey.GetSubKeyNames())
                {
                    InstalledItem installed = new InstalledItem(item);
                    this.comboBoxInstalled.Items.Add(installed);
                }
                if (this.comboBoxInstalled.Items.Count == 1)
                {
                    comboBoxInstalled.SelectedIndex = 0;
                }
                // The count is at least 1 because of the blank entry, so this closes only when no
                // stored installation was found.
                if (this.comboBoxInstalled.Items.Count <= 1)
                {
                    DialogResult = DialogResult.OK;
                    Close();
                }
            }
            catch (Exception)
            {
            }

        }

        private void ImportOldKeys()
        {
            // Opened writable because its values are deleted after copying.
            Microsoft.Win32.RegistryKey keyOriganal = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"Software\risetup", true);
            if (keyOriganal == null)
            {
                return;
            }
            // A company value on the root key marks an old-style installation; without it nothing
            // is moved.
            object objValue = keyOriganal.GetValue("m_company");
            // original stuff found.
            if (objValue == null)
            {
                return;
            }
            // The old installation always becomes subkey "1".
            string subKeyNew = String.Format(@"Software\risetup\installed\1");
            string keyNameToCopy = @"Software\risetup";
            CopyKey(Microsoft.Win32.Registry.LocalMachine, keyNameToCopy, subKeyNew);
            // Deletion runs only after the copy, and only removes values on the root key; its
            // subkeys are kept.
            foreach (string valueName in keyOriganal.GetValueNames())
            {
                keyOriganal.DeleteValue(valueName);
            }
        }

        private void FormInstalled_FormClosing(object sender, FormClosingEventArgs e)
        {
            InstalledItem installed = this.comboBoxInstalled.SelectedItem as InstalledItem;
            // Closing is refused while nothing is selected, which also blocks the Sluiten button.
            if (installed == null)
            {
                e.Cancel = true;
                return;
            }
            if (installed != null)
            {
                this.item = installed.item;
            }
        }

        private void buttonSelect_Click(object sender, EventArgs e)
        {
            // Without a selection the form stays open.
            if (comboBoxInstalled.SelectedIndex == -1)
            {
                return;
            }
            // buttonSelect carries DialogResult.Cancel in the designer; setting OK here overrides
            // it for this close.
            DialogResult = DialogResult.OK;
            Close();
        }

        private void comboBoxInstalled_DropDownClosed(object sender, EventArgs e)
        {
         
        }

        private void comboBoxInstalled_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Only InstalledItem objects are added to the list, so the cast gives a non-null item
            // whenever one is selected.
            InstalledItem installed = this.comboBoxInstalled.SelectedItem as InstalledItem;
            this.textBox_company.Text = installed.m_company;
            this.textBox_re_db.Text = installed.m_db_re;
            this.textBox_re_server.Text = installed.m_server_re;
            this.textBox_ri_db.Text = installed.m_db_ri;
            this.textBox_ri_olap.Text = installed.m_olap_ri;
            this.textBox_ri_server.Text = installed.m_server_ri;
        }
    }

    public class InstalledItem
    {
        public string m_server_re;
        public string m_server_ri;
        public string m_db_re;
        public string m_db_ri;
        public string m_company;
        public string m_olap_ri;
        public string item;

        /// <summary>
        /// Blank entry: every field is empty, so DisplayName shows "Nieuwe Installatie".
        /// </summary>
        public InstalledItem()
        {
            this.m_server_re = "";
            this.m_server_ri = "";
            this.m_db_re = "";
            this.m_db_ri = "";
            this.m_company = "";
            this.m_olap_ri = "";
            this.item = "";
        }
        /// <summary>
        /// Reads the six values from Software\risetup\installed\{item}; missing values stay "", and
        /// a value that isn't a string becomes null through the as cast.
        /// </summary>
        public InstalledItem(string item)
        {
            this.m_server_re = "";
            this.m_server_ri = "";
            this.m_db_re = "";
            this.m_db_ri = "";
            this.m_company = "";
            this.m_olap_ri = "";
            this.item = item;

            string regSubKey = String.Format(@"Software\risetup\installed\{0}", item);
            Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(regSubKey);
            if (key == null)
                return;
            object objValue;
            objValue = key.GetValue("m_server_re");
            if (objValue != null)
            {
                m_server_re = objValue as string;
            }
            objValue = key.GetValue("m_server_ri");
            if (objValue != null)
            {
                m_server_ri = objValue as string;
            }
            objValue = key.GetValue("m_db_re");
            if (objValue != null)
            {
                m_db_re = objValue as string;
            }
            objValue = key.GetValue("m_db_ri");
            if (objValue != null)
            {
                m_db_ri = objValue as string;
            }
            objValue = key.GetValue("m_company");
            if (objValue != null)
            {
                m_company = objValue as string;
            }
            objValue = key.GetValue("m_olap_ri");
            if (objValue != null)
            {
                m_olap_ri = objValue as string;
            }
        }

        public string DisplayName
        {
            get
            {
                // Order is RE server, RE database, RI server, RI database, company, OLAP; for
                // example S1, D1, S2, D2, C and O give "S1, D1, S2, D2, C, O".
                string name = "{0}, {1}, {2}, {3}, {4}, {5}";
                string value = String.Format(name, m_server_re, m_db_re, m_server_ri, m_db_ri, m_company, m_olap_ri);
                // A stored installation whose six values are all empty is also shown as "Nieuwe
                // Installatie".
                if (m_server_re == "" && m_server_ri == "" && m_db_re == "" && m_db_ri == "" && m_company == "" && m_olap_ri == "")
                {
                    value = "Nieuwe Installatie";
                }
                return value;
            }
        }
        /// <summary>
        /// Returns the subkey name, the property named by ValueMember in FormInstalled_Load.
        /// </summary>
        public string ValueName
        {
            get
            {
                return this.item;
            }
        }
    }
}
