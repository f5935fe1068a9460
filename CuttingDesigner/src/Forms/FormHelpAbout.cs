using System;
using System.Windows.Forms;

namespace CuttingDesigner.Forms
{
    /// <summary>
    /// Okno "O programie": nazwa i wersja programu
    /// </summary>
    public partial class FormHelpAbout : Form
    {
        public FormHelpAbout()
        {
            InitializeComponent();
            logoPictureBox.Image = Properties.Resources.logo_1;
            versionLabel.Text = "Wersja: " + Program.RELEASE_VERSION_ID;
        }
    }
}
