/*
 * Fills a list view with one row per shape of a shapefile layer, showing its attributes, and
 * raises FlashEvent with the layer and the shape's zero-based index when the user selects a row.
 * The constructor stores the layer and calls RefreshGrid, which can be called again to reload
 * every row after the layer changes.
 */
using System;
using System.Globalization;
using System.Windows.Forms;
using TalvaVo.TML;

namespace CuttingDesigner.Forms
{
    /// <summary>
    /// Lista pasów zrębowych w wydzieleniach (warstwa pas_zreb); wybór pasu na liście
    /// zgłasza FlashEvent z numerem obiektu warstwy.
    /// </summary>
    public partial class PasZrebListForm : Form
    {
        private TMLVectorLayerShapefile layer;

        public event FlashEventHandler FlashEvent;

        public PasZrebListForm(TMLVectorLayerShapefile layer)
        {
            InitializeComponent();
            this.layer = layer;
            RefreshGrid();
        }

        /// <summary>
        /// Wczytuje ponownie wszystkie pasy warstwy
        /// </summary>
        public void RefreshGrid()
        {
            int adrField = layer.FindFieldIndex("ADR_FOR");
            int nrDzField = layer.FindFieldIndex("NR_DZ");
            int statusField = layer.FindFieldIndex("STATUS");
            int powField = layer.FindFieldIndex("POW");
            int rField = layer.FindFieldIndex("R");

            // BeginUpdate and EndUpdate bracket the reload so the list is redrawn once, not after
            // each added row.
            pasZrebListView.BeginUpdate();
            pasZrebListView.Items.Clear();
            int count = layer.GetShapesCount();
            for (int i = 0; i < count; i++)
            {
                // The first column shows a one-based number while Tag keeps the zero-based shape
                // index, so row 1 refers to shape 0.
                ListViewItem item = new ListViewItem((i + 1).ToString());
                item.SubItems.Add(layer.ReadStringAttribute(i, adrField).Trim());
                item.SubItems.Add(layer.ReadIntegerAttribute(i, nrDzField).ToString());
                // Only status 1 reads as in the plan; any other value, including 0, shows as
                // outside it.
                item.SubItems.Add(layer.ReadIntegerAttribute(i, statusField) == 1 ? "do planu" : "poza planem");
                item.SubItems.Add(layer.ReadDoubleAttribute(i, powField).ToString("0.00", CultureInfo.CurrentCulture));
                item.SubItems.Add(layer.ReadDoubleAttribute(i, rField).ToString("0.00", CultureInfo.CurrentCulture));
                item.Tag = i;
                pasZrebListView.Items.Add(item);
            }
            pasZrebListView.EndUpdate();
        }

        private void pasZrebListView_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (pasZrebListView.SelectedItems.Count > 0 && FlashEvent != null)
            {
                FlashEvent(this, new FlashEventArgs(layer, (int)pasZrebListView.SelectedItems[0].Tag));
            }
        }
    }
}
