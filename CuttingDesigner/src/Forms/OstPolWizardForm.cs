/*
 * Collects the polygon, division and output layer paths for generating the cutting-direction
 * layer, plus an optional line layer enabled by a checkbox. Validation reuses the static checks of
 * InOutLayerWizardForm, in the same stop-at-first-failure order. When NrOst is 0 or more, Load
 * locks the three fixed paths and shows the number in the title.
 */
using System;
using System.Windows.Forms;

namespace CuttingDesigner.Forms
{
    /// <summary>
    /// Okno kreatora kierunków cięć (ost_lin): ostępy, oddziały, opcjonalna warstwa linii kierunków
    /// </summary>
    public partial class OstPolWizardForm : Form
    {
        /// <summary>
        /// Numer ostępu; -1 - cała warstwa, w przeciwnym razie ścieżki są zablokowane
        /// </summary>
        private int nrOst = -1;

        public OstPolWizardForm()
        {
            InitializeComponent();
        }

        public int NrOst
        {
            get { return nrOst; }
            set { nrOst = value; }
        }

        public string OstPol
        {
            get { return ostPolFileTextBox.Text; }
            set { ostPolFileTextBox.Text = value; }
        }

        public string OddzPol
        {
            get { return oddzPolFileTextBox.Text; }
            set { oddzPolFileTextBox.Text = value; }
        }

        /// <summary>
        /// Warstwa linii, z której powstają kierunki cięć; pusty tekst - generowanie automatyczne
        /// </summary>
        public string UseLayer
        {
            // Returns an empty string whenever the checkbox is clear, even if the box holds text.
            // Unlike the other getters, the result is trimmed.
            get { return useLayerCheckBox.Checked ? useLayerFileTextBox.Text.Trim() : ""; }
        }

        public string OutputLayer
        {
            get { return outputLayerFileTextBox.Text; }
            set { outputLayerFileTextBox.Text = value; }
        }

        private void cancelButton_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            Close();
        }

        private void okButton_Click(object sender, EventArgs e)
        {
            if (!InOutLayerWizardForm.CheckInputLayer(ostPolFileTextBox.Text.Trim(), "warstwy ostępów"))
                return;
            if (!InOutLayerWizardForm.CheckInputLayer(oddzPolFileTextBox.Text.Trim(), "warstwy oddziałów"))
                return;
            // Warstwa linii jest wymagana tylko przy zaznaczonej opcji
            if (useLayerCheckBox.Checked && !InOutLayerWizardForm.CheckInputLayer(useLayerFileTextBox.Text.Trim(), "warstwy linii"))
                return;

            if (!InOutLayerWizardForm.CheckOutputLayer(outputLayerFileTextBox.Text.Trim(), "warstwy kierunków cięć"))
                return;

            DialogResult = DialogResult.OK;
            Close();
        }

        private void useLayerCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            // The designer starts the line-layer box and label disabled, which matches the
            // checkbox being clear at start.
            useLayerFileTextBox.Enabled = useLayerCheckBox.Checked;
            useLayerLabel.Enabled = useLayerCheckBox.Checked;
        }

        private void OstPolWizardForm_Load(object sender, EventArgs e)
        {
            if (nrOst >= 0)
            {
                // With NrOst = 3 the title ends with "w ostępie nr 3". The line-layer box is not
                // locked here, so it stays editable when the checkbox is set.
                Text = "Generowanie warstwy kierunków cięć w ostępie nr " + nrOst.ToString();
                ostPolFileTextBox.Enabled = false;
                oddzPolFileTextBox.Enabled = false;
                outputLayerFileTextBox.Enabled = false;
            }
        }
    }
}
