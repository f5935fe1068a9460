using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace CuttingDesigner.Forms
{
    /// <summary>
    /// Pytanie o wczytanie warstw otwartych poprzednio w obrębie; Tak - wczytanie zaznaczonych warstw
    /// </summary>
    public partial class LastLayersForm : Form
    {
        public LastLayersForm()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Dodaje plik do listy, domyślnie zaznaczony
        /// </summary>
        public void AddFile(string path)
        {
            filesCheckedListBox.Items.Add(path, true);
        }

        /// <summary>
        /// Zaznaczone pliki w kolejności listy
        /// </summary>
        public List<string> GetSelectionFiles()
        {
            List<string> files = new List<string>();
            foreach (object item in filesCheckedListBox.CheckedItems)
            {
                files.Add(item.ToString());
            }
            return files;
        }
    }
}
