using System;
using System.Windows.Forms;

namespace CuttingDesigner.Forms
{
    /// <summary>
    /// Okno wyszukiwania oddziału po numerze w bieżącym obrębie
    /// </summary>
    public partial class FindCompartmentForm : Form
    {
        public FindCompartmentForm()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Obręb leśny, w którym szukany jest oddział (tylko do wyświetlenia)
        /// </summary>
        public string ForestDistrict
        {
            set { forestDistrictValueLabel.Text = value; }
        }

        /// <summary>
        /// Numer oddziału bez spacji na początku i końcu
        /// </summary>
        public string Compartment
        {
            get { return compartmentTextBox.Text.Trim(); }
        }

        private void okButton_Click(object sender, EventArgs e)
        {
            if (compartmentTextBox.Text.Trim().Length == 0)
            {
                MessageBox.Show("Podaj numer oddziału!", "Błąd", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return;
            }
            DialogResult = DialogResult.OK;
            Close();
        }
    }
}
