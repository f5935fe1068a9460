using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using CuttingDesigner;
using CuttingDesigner.Controls;
using CuttingDesigner.Forms;
using TalvaVo.ShpLib;
using TalvaVo.TML;
using Xunit;

/// <summary>
/// Panel etatu i lista pasów na warstwie pas_zreb z kreatorów (sample/ i baza las).
/// Pasy próbki (ID_ADRES/NR_DZ GOSP): 12/1-2 GP; 13/1 GZ obligatoryjny 8 ha; 21/1 GZ R 2 5,04 ha;
/// 21/2 GZ R 12 4,96 ha; 23/1-4 O obligatoryjne.
/// </summary>
public class EtatTests : IClassFixture<CuttingDesignerChain>
{
    private readonly CuttingDesignerChain chain;

    public EtatTests(CuttingDesignerChain chain)
    {
        this.chain = chain;
    }

    /// <summary>
    /// Pasy w planie wg pliku .dbf (jak je czytają WriteCue i MakeDzial_Zreb): "ID_ADRES/NR_DZ"
    /// </summary>
    private string Plan(TMLVectorLayerShapefile layer)
    {
        GISShapeLib gis = new GISShapeLib();
        DBFHandle dbf = gis.DBFOpen(Path.Combine(layer.GetSource(), "pas_zreb.dbf"), FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
        List<string> plan = new List<string>();
        // pola MakePas_Zreb: 2 NR_DZ, 3 STATUS, 4 ID_ADRES
        for (int i = 0; i < gis.DBFGetRecordCount(dbf); i++)
            if (gis.DBFReadIntegerAttribute(dbf, i, 3) == 1)
                plan.Add(gis.DBFReadIntegerAttribute(dbf, i, 4) + "/" + gis.DBFReadIntegerAttribute(dbf, i, 2));
        gis.DBFClose(dbf);
        plan.Sort();
        return string.Join(" ", plan);
    }

    private static DataRow PanelRow(EtatControler etat, string gosp)
    {
        return ((DataTable)etat.Controls.OfType<DataGridView>().Single().DataSource).Select("GOSP = '" + gosp + "'")[0];
    }

    [Fact]
    public void AutomaticSelectionFillsThePlanWithinSwitchesAndQuota()
    {
        TMLVectorLayerShapefile layer = chain.Layer("pas_zreb.shp");
        using (EtatControler etat = new EtatControler())
        {
            etat.BaseManager = chain.Db;
            etat.ForestDist = 1;
            etat.WorkLayer = layer;

            // F_CUTTING_CONF obrębu 1: nabór GZ i GPZ, bez GP i O
            Assert.Equal(1, etat.AddAllOblig());
            Assert.Equal("13/1", Plan(layer));

            // etat GZ wpisany w panelu; najpilniejszy pas (R 12) daje 12,96 ha >= 10 i kończy nabór
            PanelRow(etat, "GZ")["ETAT"] = 10.0;
            Assert.Equal(1, etat.AddGZ());
            Assert.Equal("13/1 21/2", Plan(layer));

            Assert.Equal(1, etat.AddFirst());
            Assert.Equal("13/1 21/1 21/2", Plan(layer));

            // jak MainForm.AddFirsts i etatEnd
            etat.ComputeEtatCur();
            etat.RedrawRefresh();
            Assert.Equal(new object[] { 3, 18.0, 2080 }, new[] { PanelRow(etat, "GZ")["LICZBA"], PanelRow(etat, "GZ")["POW"], PanelRow(etat, "GZ")["ZAPAS"] });
            Assert.Equal(0.0, PanelRow(etat, "O")["POW"]);

            // "Nabierz etat" okna głównego (MakeEtatAll, potem RedrawRefresh w etatAllEnd) na tym panelu:
            // pierwsze pasy 13/1 i 21/1 (13,04 ha), krok GZ do etatu 20 ha dokłada 21/2
            PanelRow(etat, "GZ")["ETAT"] = 20.0;
            using (MainForm form = new MainForm())
            {
                typeof(MainForm).GetField("etatControler", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(form, etat);
                typeof(MainForm).GetMethod("MakeEtatAll", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, new object[3]);
            }
            etat.RedrawRefresh();
            Assert.Equal(new object[] { 3, 18.0, 2080 }, new[] { PanelRow(etat, "GZ")["LICZBA"], PanelRow(etat, "GZ")["POW"], PanelRow(etat, "GZ")["ZAPAS"] });

            etat.ClearAllPasZreb();
            Assert.Equal("", Plan(layer));
        }
    }

    [Fact]
    public void StripListShowsEveryStripAndFlashesTheChosenOne()
    {
        TMLVectorLayerShapefile layer = chain.Layer("pas_zreb.shp");
        using (PasZrebListForm form = new PasZrebListForm(layer))
        {
            List<int> flashed = new List<int>();
            form.FlashEvent += (s, e) => flashed.Add(e.ObjectIndex);
            form.Show();
            ListView list = form.Controls.OfType<ListView>().Single();
            Assert.Equal(layer.GetShapesCount(), list.Items.Count);
            Assert.Equal(new[] { "3", "01-23-1-01-1     -c   -00", "1", "poza planem", 8.0.ToString("0.00"), 20.0.ToString("0.00") },
                list.Items[2].SubItems.Cast<ListViewItem.ListViewSubItem>().Select(i => i.Text));

            list.Items[3].Selected = true;
            Assert.Equal(new[] { 3 }, flashed);
            form.Close();
        }
    }
}
