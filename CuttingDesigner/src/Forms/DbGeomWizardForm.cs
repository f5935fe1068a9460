/*
 * Collects output paths for four .shp files (wydz_pol, oddz_pol, ow_pkt, od_pkt) and whether the
 * two description-point files should be created. Callers add combo entries with AddForestDist,
 * show the dialog, and read the properties once it returns OK. Browsing for any one file also
 * fills the other empty paths with default names in the same folder. OK checks the required paths,
 * asks before overwriting existing files, and only then closes with DialogResult.OK.
 */
using System;
using System.Windows.Forms;

namespace CuttingDesigner.Forms
{
	public partial class DbGeomWizardForm : Form
	{
		public DbGeomWizardForm()
		{
			InitializeComponent();
		}

		/// <summary>
		/// The combo is Sorted, so entries are shown in sorted order whatever order they are added
		/// in.
		/// </summary>
		public void AddForestDist(string itemText)
		{
			forestDistComboBox.Items.Add(itemText);
		}
		
		private void DbGeomWizardForm_Load(object sender, EventArgs e)
		{
		}

		/// <summary>
		/// Returns -1 when the combo text is not an integer, for example empty or "12a", because
		/// the conversion exception is swallowed.
		/// </summary>
		public int ForestDistNr
		{
			get 
			{
				int ret = -1;
				try
				{
					ret = System.Convert.ToInt32(forestDistComboBox.Text);
				}
				catch{}
				return ret; 
			}
			set { forestDistComboBox.Text = value.ToString("0"); }
		}

		public string WydzPol
		{
			get { return wydzPolFileTextBox.Text; }
			set { wydzPolFileTextBox.Text = value; }
		}

		public string OddzPol
		{
			get { return oddzPolFileTextBox.Text; }
			set { oddzPolFileTextBox.Text = value; }
		}

		public string OwPkt
		{
			get { return owPktFileTextBox.Text; }
			set { owPktFileTextBox.Text = value; }
		}

		public string OdPkt
		{
			get { return odPktFileTextBox.Text; }
			set { odPktFileTextBox.Text = value; }
		}


		/// <summary>
		/// Setting false only unchecks this button; it does not check noOwOdRadioButton.
		/// </summary>
		public bool GenerateOwOdCentroid
		{
			get {return centrOwOdRadioButton.Checked; }
			set {centrOwOdRadioButton.Checked = value; }
		}

		/// <summary>
		/// The button's DialogResult is already Cancel, so the caller sees Cancel.
		/// </summary>
		private void cancelButton_Click(object sender, EventArgs e)
		{
			this.Close();
		}

		/// <summary>
		/// Checks run in order and stop at the first missing path; the two point paths are required
		/// only when the centroid option is selected.
		/// </summary>
		private void okButton_Click(object sender, EventArgs e)
		{
			if (wydzPolFileTextBox.Text.Trim().Length == 0)
			{
				MessageBox.Show("Podaj ścieżkę do warstwy wydzieleń (wydz_pol)!", "Błąd", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return;
			}
			if (oddzPolFileTextBox.Text.Trim().Length == 0)
			{
				MessageBox.Show("Podaj ścieżkę do warstwy oddziałów (oddz_pol)!", "Błąd", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return;
			}
			if (centrOwOdRadioButton.Checked)
			{
				if (owPktFileTextBox.Text.Trim().Length == 0)
				{
					MessageBox.Show("Podaj ścieżkę do warstwy opisów wydzieleń (ow_pkt)!", "Błąd", MessageBoxButtons.OK, MessageBoxIcon.Warning);
					return;
				}
				if (odPktFileTextBox.Text.Trim().Length == 0)
				{
					MessageBox.Show("Podaj ścieżkę do warstwy opisów oddziałów (od_pkt)!", "Błąd", MessageBoxButtons.OK, MessageBoxIcon.Warning);
					return;
				}
			}

			// Each existing path is prefixed with a newline, so the plural message lists one path
			// per line.
			string ex_file = "";
			int ex_file_ctr = 0;


			if (System.IO.File.Exists(wydzPolFileTextBox.Text.Trim()))
			{
				ex_file += Environment.NewLine + wydzPolFileTextBox.Text.Trim();
				ex_file_ctr++;
			}
			if (System.IO.File.Exists(oddzPolFileTextBox.Text.Trim()))
			{
				ex_file += Environment.NewLine + oddzPolFileTextBox.Text.Trim();
				ex_file_ctr++;
			}
			// Point files are checked for overwriting only when they will be created.
			if (centrOwOdRadioButton.Checked)
			{
				if (System.IO.File.Exists(owPktFileTextBox.Text.Trim()))
				{
					ex_file += Environment.NewLine + owPktFileTextBox.Text.Trim();
					ex_file_ctr++;
				}
				if (System.IO.File.Exists(odPktFileTextBox.Text.Trim()))
				{
					ex_file += Environment.NewLine + odPktFileTextBox.Text.Trim();
					ex_file_ctr++;
				}
			}

			// One existing file gets a singular question; two or more, e.g. wydz_pol and oddz_pol
			// both present, gives a count of 2 and the list message.
			if (ex_file_ctr == 1)
			{
				if (MessageBox.Show("Plik " + ex_file.Substring(1) + " istnieje. Czy nadpisać istniejący plik?", "Pytanie", MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
				{
					return;
				}
			}
			else if (ex_file_ctr > 1)
			{
				if (MessageBox.Show("Pliki:" + ex_file + Environment.NewLine + "istnieją. " + Environment.NewLine + "Czy nadpisać istniejące pliki?", "Pytanie", MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
				{
					return;
				}
			}

			// Every early return above leaves the dialog open with its DialogResult unchanged;
			// only this path reports OK.
			DialogResult = DialogResult.OK;
			Close();

		}

		/// <summary>
		/// Both radio buttons share this handler; the state is always read from
		/// centrOwOdRadioButton, so it does not matter which button raised the event.
		/// </summary>
		private void centrOwOdRadioButton_CheckedChanged(object sender, EventArgs e)
		{
			owPktLabel.Enabled = centrOwOdRadioButton.Checked;
			owPktFileTextBox.Enabled = centrOwOdRadioButton.Checked;
			owPktFileBtn.Enabled = centrOwOdRadioButton.Checked;

			odPktLabel.Enabled = centrOwOdRadioButton.Checked;
			odPktFileTextBox.Enabled = centrOwOdRadioButton.Checked;
			odPktFileBtn.Enabled = centrOwOdRadioButton.Checked;
		}

		/// <summary>
		/// A save dialog is used because these are output files; picking a file also fills defaults
		/// for the other empty paths.
		/// </summary>
		private void wydzPolFileBtn_Click(object sender, EventArgs e)
		{
			SaveFileDialog ofd = new SaveFileDialog();
			ofd.Filter = "*.shp|*.shp";
			ofd.FileName = "wydz_pol.shp";
			if (ofd.ShowDialog() == DialogResult.OK)
			{
				wydzPolFileTextBox.Text = ofd.FileName;
				PopulateLayers(System.IO.Path.GetDirectoryName(wydzPolFileTextBox.Text));
			}
		}

		/// <summary>
		/// Only empty boxes are filled, so paths already entered are kept; choosing
		/// dir\wydz_pol.shp with the rest empty sets dir\oddz_pol.shp, dir\ow_pkt.shp and
		/// dir\od_pkt.shp, even if the point fields are disabled.
		/// </summary>
		private void PopulateLayers(string dir)
		{
			if (wydzPolFileTextBox.Text.Trim().Length == 0)
			{
				wydzPolFileTextBox.Text = System.IO.Path.Combine(dir, "wydz_pol.shp");
			}
			if (oddzPolFileTextBox.Text.Trim().Length == 0)
			{
				oddzPolFileTextBox.Text = System.IO.Path.Combine(dir, "oddz_pol.shp");
			}
			if (owPktFileTextBox.Text.Trim().Length == 0)
			{
				owPktFileTextBox.Text = System.IO.Path.Combine(dir, "ow_pkt.shp");
			}
			if (odPktFileTextBox.Text.Trim().Length == 0)
			{
				odPktFileTextBox.Text = System.IO.Path.Combine(dir, "od_pkt.shp");
			}
		}

		/// <summary>
		/// Same pattern as wydzPolFileBtn_Click, with oddz_pol.shp as the default name.
		/// </summary>
		private void oddzPolFileBtn_Click(object sender, EventArgs e)
		{
			SaveFileDialog ofd = new SaveFileDialog();
			ofd.Filter = "*.shp|*.shp";
			ofd.FileName = "oddz_pol.shp";
			if (ofd.ShowDialog() == DialogResult.OK)
			{
				oddzPolFileTextBox.Text = ofd.FileName;
				PopulateLayers(System.IO.Path.GetDirectoryName(oddzPolFileTextBox.Text));
			}
		}

		/// <summary>
		/// Same pattern, for the ow_pkt point file.
		/// </summary>
		private void owPktFileBtn_Click(object sender, EventArgs e)
		{
			SaveFileDialog ofd = new SaveFileDialog();
			ofd.Filter = "*.shp|*.shp";
			ofd.FileName = "ow_pkt.shp";
			if (ofd.ShowDialog() == DialogResult.OK)
			{
				owPktFileTextBox.Text = ofd.FileName;
				PopulateLayers(System.IO.Path.GetDirectoryName(owPktFileTextBox.Text));
			}
		}

		/// <summary>
		/// Same pattern, for the od_pkt point file.
		/// </summary>
		private void odPktBtn_Click(object sender, EventArgs e)
		{
			SaveFileDialog ofd = new SaveFileDialog();
			ofd.Filter = "*.shp|*.shp";
			ofd.FileName = "od_pkt.shp";
			if (ofd.ShowDialog() == DialogResult.OK)
			{
				odPktFileTextBox.Text = ofd.FileName;
				PopulateLayers(System.IO.Path.GetDirectoryName(odPktFileTextBox.Text));
			}
		}
	}
}
