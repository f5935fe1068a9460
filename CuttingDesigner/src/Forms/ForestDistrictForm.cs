/*
 * Shows a fixed dialog listing forest district names, which the caller adds one by one through
 * AddForestDistrict before showing it. The first entry is preselected on activation, OK simply
 * closes the dialog, and the caller then reads the chosen name from ForestDistrict.
 */
using System;
using System.Windows.Forms;

namespace CuttingDesigner.Forms
{
    public partial class ForestDistrictForm : Form
    {
        public ForestDistrictForm()
        {
            InitializeComponent();
        }

        public void AddForestDistrict(string text)
        {
            forestDistListBox.Items.Add(text);
        }

        /// <summary>
        /// Returns the text of the first selected item, or an empty string when the list has no
        /// selection.
        /// </summary>
        public string ForestDistrict
        {
            get
            {
                if (forestDistListBox.SelectedItems.Count > 0)
                {
                    return forestDistListBox.SelectedItems[0].ToString();
                }
                return "";
            }
        }

        private void okButton_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void ForestDistrictForm_Activated(object sender, EventArgs e)
        {
            // Runs on every activation and selects the first entry when nothing is selected yet.
            if (forestDistListBox.Items.Count > 0 && forestDistListBox.SelectedIndex < 0)
            {
                forestDistListBox.SelectedIndex = 0;
            }
        }
    }
}
