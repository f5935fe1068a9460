/*
 * Collects the shapefile paths for generating cutting strips: the input layers, an optional line
 * layer and the output layers, exposed as string properties that the caller fills before showing
 * the dialog and reads afterwards. Ticking the line checkbox enables the line input and the
 * reduced-block output. OK validates the paths and asks before overwriting outputs. It sets
 * DialogResult.OK only when every check passes. Setting NrOst to zero or more before loading locks
 * most fields, and IsWydzBlRedOnMap then decides the line options.
 */
using System;
using System.IO;
using System.Windows.Forms;

namespace CuttingDesigner.Forms
{
    public partial class WydzBlForm : Form
    {
        private bool isWydzBlRedOnMap;
        /// <summary>
        /// The default of -1 leaves every field editable; zero or more makes WydzBlForm_Load lock
        /// the inputs, so it must be set before the form is shown.
        /// </summary>
        private int nrOst = -1;

        public WydzBlForm()
        {
            InitializeComponent();
        }

        public int NrOst
        {
            get { return nrOst; }
            set { nrOst = value; }
        }

        /// <summary>
        /// Read only by WydzBlForm_Load, and only when NrOst is zero or more, to decide whether the
        /// line option starts ticked.
        /// </summary>
        public bool IsWydzBlRedOnMap
        {
            get { return isWydzBlRedOnMap; }
            set { isWydzBlRedOnMap = value; }
        }

        public string WydzBl
        {
            get { return wydzBlFileTextBox.Text; }
            set { wydzBlFileTextBox.Text = value; }
        }

        public string OstLin
        {
            get { return ostLinFileTextBox.Text; }
            set { ostLinFileTextBox.Text = value; }
        }

        public string WydzReb
        {
            get { return wydzRebFileTextBox.Text; }
            set { wydzRebFileTextBox.Text = value; }
        }

        public string OstPol
        {
            get { return ostPolFileTextBox.Text; }
            set { ostPolFileTextBox.Text = value; }
        }

        public string Linie
        {
            get { return linieFileTextBox.Text; }
            set { linieFileTextBox.Text = value; }
        }

        /// <summary>
        /// Has no setter, so the checkbox state comes from the user or from WydzBlForm_Load.
        /// </summary>
        public bool UseLinie
        {
            get { return useLinesCheckBox.Checked; }
        }

        public string PasZreb
        {
            get { return pasZrebFileTextBox.Text; }
            set { pasZrebFileTextBox.Text = value; }
        }

        public string WydzBlRed
        {
            get { return wydzBlRedFileTextBox.Text; }
            set { wydzBlRedFileTextBox.Text = value; }
        }

        private void cancelButton_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            Close();
        }

        internal static void ShowError(string message)
        {
            MessageBox.Show(message, "Błąd", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
        }

        /// <summary>
        /// Returns true only when the user answers Yes.
        /// </summary>
        internal static bool AskYesNo(string question)
        {
            return MessageBox.Show(question, "Pytanie", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes;
        }

        /// <summary>
        /// Checks run in order, and the first failure shows a message and returns, leaving the
        /// dialog open. The block and cutting-direction layers must be non-empty after trimming and
        /// must exist on disk.
        /// </summary>
        private void okButton_Click(object sender, EventArgs e)
        {
            string wydzBlPath = wydzBlFileTextBox.Text.Trim();
            if (wydzBlPath.Length == 0)
            {
                ShowError("Podaj ścieżkę do warstwy bloków zrębowych!");
                return;
            }
            if (!File.Exists(wydzBlPath))
            {
                ShowError("Brak warstwy bloków zrębowych!\nPlik " + wydzBlPath + " nie istnieje!");
                return;
            }

            string ostLinPath = ostLinFileTextBox.Text.Trim();
            if (ostLinPath.Length == 0)
            {
                ShowError("Podaj ścieżkę do warstwy kierunków cieć!");
                return;
            }
            if (!File.Exists(ostLinPath))
            {
                ShowError("Brak warstwy kierunków cięć!\nPlik " + ostLinPath + " nie istnieje!");
                return;
            }

            // The line layer is checked only while the checkbox is ticked, so a path left in the
            // disabled box is otherwise ignored.
            if (useLinesCheckBox.Checked)
            {
                if (linieFileTextBox.Text.Trim().Length == 0)
                {
                    ShowError("Podaj ścieżkę do linii!");
                    return;
                }
                if (!File.Exists(linieFileTextBox.Text.Trim()))
                {
                    ShowError("Brak warstwy linii \n" + linieFileTextBox.Text + " nie istnieje!");
                    return;
                }
            }

            // The strip output only needs a non-empty path; the file may not exist yet.
            string pasZrebPath = pasZrebFileTextBox.Text.Trim();
            if (pasZrebPath.Length == 0)
            {
                ShowError("Podaj ścieżkę do wynikowej warstwy pasów zrębowych w wydzieleniach!");
                return;
            }

            // lista istniejących plików wynikowych, które zostaną nadpisane
            string existing = "";
            // Each file found adds a newline plus its path, so the multi-file message shows each
            // path on its own line.
            int existingCount = 0;
            if (File.Exists(pasZrebPath))
            {
                existing += Environment.NewLine + pasZrebPath;
                existingCount++;
            }
            string wydzBlRedPath = wydzBlRedFileTextBox.Text.Trim();
            // The reduced-block output counts only when the line option is on; an empty path is
            // not an existing file, so it adds nothing.
            if (useLinesCheckBox.Checked && File.Exists(wydzBlRedPath))
            {
                existing += Environment.NewLine + wydzBlRedPath;
                existingCount++;
            }

            // Example: with only the strip file present, existingCount is 1 and one file is named;
            // with both present it is 2 and both are listed. Answering No returns without closing.
            if (existingCount == 1 && !AskYesNo("Plik " + existing.Substring(1) + " istnieje. Czy nadpisać istniejący plik?"))
                return;
            if (existingCount > 1 && !AskYesNo("Pliki:" + existing + Environment.NewLine + "istnieją. " + Environment.NewLine + "Czy nadpisać istniejące pliki?"))
                return;

            DialogResult = DialogResult.OK;
            Close();
        }

        private void useLinesCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            bool enabled = useLinesCheckBox.Checked;
            linieFileTextBox.Enabled = enabled;
            linieLabel.Enabled = enabled;
            wydzBlRedFileTextBox.Enabled = enabled;
            wydzBlRedLabel.Enabled = enabled;
        }

        private void WydzBlForm_Load(object sender, EventArgs e)
        {
            if (nrOst >= 0)
            {
                wydzBlFileTextBox.Enabled = false;
                ostLinFileTextBox.Enabled = false;
                wydzRebFileTextBox.Enabled = false;
                ostPolFileTextBox.Enabled = false;
                pasZrebFileTextBox.Enabled = false;
                useLinesCheckBox.Enabled = false;
                // Setting Checked to true raises useLinesCheckBox_CheckedChanged, which enables
                // both line-related boxes and labels; the assignments after it run later and win,
                // keeping the reduced-block path locked. The else branch sets states directly
                // because unchecking an unchecked box raises no event.
                if (isWydzBlRedOnMap)
                {
                    useLinesCheckBox.Checked = true;
                    linieFileTextBox.Enabled = true;
                    wydzBlRedFileTextBox.Enabled = false;
                }
                else
                {
                    useLinesCheckBox.Checked = false;
                    linieFileTextBox.Enabled = false;
                    wydzBlRedFileTextBox.Enabled = false;
                    // Clearing the path makes WydzBlRed return an empty string to the caller.
                    wydzBlRedFileTextBox.Text = "";
                }
            }
        }
    }
}
