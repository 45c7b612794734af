using System;
using System.IO;
using System.Windows.Forms;
using Microsoft.VisualStudio.Tools.Applications;

namespace RemoveCustAssembly
{
    class Program
    {
        /// <summary>
        /// Windows Forms dialogs such as OpenFileDialog require a single-threaded apartment;
        /// without this attribute ShowDialog can throw on the console's default thread.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            OpenFileDialog fileDialog = new OpenFileDialog();
            fileDialog.Multiselect = true;

            // Cancel or closing the dialog ends the program with no output and no "Done." message.
            if (fileDialog.ShowDialog() != DialogResult.OK)
            {
                return;
            }

            foreach (string fileName in fileDialog.FileNames)
            {
                string completePath = fileName;
                int version = 0;
                try
                {
                    System.Console.Write(completePath + " ");
                    // The file name is written before this call so the console line shows which
                    // document a later error belongs to.
                    version = ServerDocument.GetCustomizationVersion(completePath);

                    // a version 3 customization exists; remove it
                    if (version == 3)
                    {
                        ServerDocument.RemoveCustomization(completePath);
                        System.Console.Write("customization removed.");
                    }

                    System.Console.WriteLine();
                }
                catch (FileNotFoundException e)
                {
                    // FileNotFoundException derives from IOException, so this handler must stay
                    // before the IOException one or it would never be reached.
                    MessageBox.Show("The specified document does not exist.");
                }
                catch (IOException e)
                {
                    MessageBox.Show("The specified document is read-only.");
                }
                // Microsoft.VisualStudio.Tools.Applications.ServerDocument.RemoveCustomization(fileName)
                // throws an InvalidOperationException exception if the specified customization cannot be removed.
                // A customization cannot be removed if it is locked, or if it cannot be modified due to insufficient
                // permissions (such as permissions to a read-only document)
                catch (InvalidOperationException e)
                {
                    MessageBox.Show("The customization could not be removed.\n" + e.Message);
                }
            }

            // Shown once after every file, even when some failed.
            MessageBox.Show("Done.");

        }
    }
}
