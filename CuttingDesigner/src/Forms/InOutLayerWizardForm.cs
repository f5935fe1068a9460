/*
 * Collects file paths for one or two input layers and one output layer, and closes with
 * DialogResult.OK only after every path passes its check. The caller sets the properties before
 * showing the form: layer count, labels, filter names, message texts and NrOst. The Load handler
 * reads InputLayerNumber and NrOst once, so changing them after the form is shown has no visible
 * effect. The static CheckInputLayer and CheckOutputLayer are also called by OstPolWizardForm. OK
 * trims paths before checking them, but the path getters return the text exactly as typed.
 */
using System;
using System.IO;
using System.Windows.Forms;

namespace CuttingDesigner.Forms
{
    /// <summary>
    /// Okno kreatora z jedną lub dwiema warstwami wejściowymi i jedną warstwą wynikową
    /// </summary>
    public partial class InOutLayerWizardForm : Form
    {
        /// <summary>
        /// Numer ostępu; -1 - cała warstwa, w przeciwnym razie ścieżki są zablokowane
        /// </summary>
        private int nrOst = -1;
        /// <summary>
        /// Only the value 2 makes OK validate the second input. Any value below 2 makes Load hide
        /// the second row.
        /// </summary>
        private int inputLayerNumber = 1;
        /// <summary>
        /// The three message texts are inserted into the error and overwrite prompts. For example,
        /// "Podaj ścieżkę do " + "warstwy wejściowej" + "!".
        /// </summary>
        private string inputLayerMsgText = "warstwy wejściowej";
        private string inputLayer2MsgText = "warstwy wejściowej";
        private string outputLayerMsgText = "warstwy wynikowej";

        public InOutLayerWizardForm()
        {
            InitializeComponent();
        }

        public int NrOst
        {
            get { return nrOst; }
            set { nrOst = value; }
        }

        /// <summary>
        /// Liczba warstw wejściowych (1 lub 2)
        /// </summary>
        public int InputLayerNumber
        {
            get { return inputLayerNumber; }
            set { inputLayerNumber = value; }
        }

        public string InputLayer
        {
            // Returns the untrimmed box text, so surrounding spaces typed by the user reach the
            // caller even though validation ignores them.
            get { return inputLayerFileTextBox.Text; }
            set { inputLayerFileTextBox.Text = value; }
        }

        public string InputLayer2
        {
            get { return inputLayer2FileTextBox.Text; }
            set { inputLayer2FileTextBox.Text = value; }
        }

        public string OutputLayer
        {
            get { return outputLayerFileTextBox.Text; }
            set { outputLayerFileTextBox.Text = value; }
        }

        public string InputLayerLabel
        {
            set { inputLayerLabel.Text = value; }
        }

        public string InputLayer2Label
        {
            set { inputLayer2Label.Text = value; }
        }

        public string OutputLayerLabel
        {
            set { outputLayerLabel.Text = value; }
        }

        /// <summary>
        /// Nazwa warstwy bez rozszerzenia, np. "wydz_pol" - pierwsza pozycja filtra okna wyboru pliku
        /// </summary>
        public string InputLayerDefaultName
        {
            // Replaces the whole filter, so the designer's filter for this box is lost once this
            // setter is used.
            set { inputLayerFileTextBox.Filter = ShpFilter(value); }
        }

        public string InputLayer2DefaultName
        {
            set { inputLayer2FileTextBox.Filter = ShpFilter(value); }
        }

        public string OutputLayerDefaultName
        {
            set { outputLayerFileTextBox.Filter = ShpFilter(value); }
        }

        /// <summary>
        /// Nazwa warstwy w komunikatach, np. "warstwy wydzieleń"
        /// </summary>
        public string InputLayerMsgText
        {
            set { inputLayerMsgText = value; }
        }

        public string InputLayer2MsgText
        {
            set { inputLayer2MsgText = value; }
        }

        public string OutputLayerMsgText
        {
            set { outputLayerMsgText = value; }
        }

        private static string ShpFilter(string name)
        {
            // For "wydz_pol" this builds "wydz_pol.shp|wydz_pol.shp|*.shp|*.shp". That is two
            // description|pattern pairs: the named file is offered first, then any .shp file.
            return name + ".shp|" + name + ".shp|*.shp|*.shp";
        }

        /// <summary>
        /// Sprawdza, czy podano ścieżkę do istniejącej warstwy wejściowej
        /// </summary>
        internal static bool CheckInputLayer(string path, string msgText)
        {
            // The empty case is tested first, so an empty path asks for a path instead of
            // reporting that the file is missing. A null path would throw here; callers pass
            // Trim() results.
            if (path.Length == 0)
            {
                WydzBlForm.ShowError("Podaj ścieżkę do " + msgText + "!");
                return false;
            }
            if (!File.Exists(path))
            {
                WydzBlForm.ShowError("Brak " + msgText + "!\nPlik " + path + " nie istnieje!");
                return false;
            }
            return true;
        }

        /// <summary>
        /// Sprawdza, czy podano ścieżkę do warstwy wynikowej; istniejący plik nadpisuje tylko za zgodą użytkownika
        /// </summary>
        internal static bool CheckOutputLayer(string path, string msgText)
        {
            if (path.Length == 0)
            {
                WydzBlForm.ShowError("Podaj ścieżkę do wynikowej " + msgText + "!");
                return false;
            }
            // A path that does not exist returns true without a prompt. An existing file is
            // accepted only if the user answers yes to overwriting it. Whether the folder exists
            // is not checked.
            return !File.Exists(path) || WydzBlForm.AskYesNo("Plik " + path + " istnieje. Czy nadpisać istniejący plik?");
        }

        private void cancelButton_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            Close();
        }

        private void okButton_Click(object sender, EventArgs e)
        {
            // The checks run in the order first input, second input, output, and stop at the first
            // failure. The form stays open, at most one error is shown, and the overwrite question
            // comes only after the inputs pass.
            if (!CheckInputLayer(inputLayerFileTextBox.Text.Trim(), inputLayerMsgText))
                return;
            if (inputLayerNumber == 2 && !CheckInputLayer(inputLayer2FileTextBox.Text.Trim(), inputLayer2MsgText))
                return;

            if (!CheckOutputLayer(outputLayerFileTextBox.Text.Trim(), outputLayerMsgText))
                return;

            DialogResult = DialogResult.OK;
            Close();
        }

        private void InOutLayerWizardForm_Load(object sender, EventArgs e)
        {
            // Jedna warstwa wejściowa - drugi wiersz jest ukrywany, a okno skracane
            if (inputLayerNumber < 2)
            {
                inputLayer2Label.Visible = false;
                inputLayer2FileTextBox.Visible = false;
                // The group box and the form shrink by the same 29 pixels, so the controls below
                // the group move up and no empty row remains.
                inputLayerGroupBox.Height -= 29;
                Height -= 29;
            }
            // W ostępie warstwy są ustalone przez mapę
            if (nrOst >= 0)
            {
                // Locks the path boxes without clearing them, so the caller must fill in the paths
                // before showing the form; the properties still return them.
                inputLayerFileTextBox.Enabled = false;
                inputLayer2FileTextBox.Enabled = false;
                outputLayerFileTextBox.Enabled = false;
            }
        }
    }
}
