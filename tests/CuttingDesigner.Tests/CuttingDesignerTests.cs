/*
 * CuttingDesignerChain is an xUnit class fixture, built once per test class that uses it. It
 * copies the sample files into a temp directory, then runs the Operations menu wizards in order
 * against a live database. Each wizard's dialog is answered by a timer, and the layers it produces
 * are added to one TMLMap. Later wizards read layers written by earlier ones, so the order of the
 * Run calls matters. CuttingDesignerTests then checks attributes on those layers, and its cue test
 * writes to F_AROD_CUE and removes its rows afterwards.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using CuttingDesigner;
using CuttingDesigner.Misc;
using TalvaVo.DBManager;
using TalvaVo.TML;
using Xunit;

/// <summary>
/// Kreatory menu Operacje po kolei na sample/o_podst.shp i bazie z sample/setup-db.sh, jak w programie:
/// okno kreatora zatwierdzone przyciskiem OK, warstwy wynikowe dodane do mapy.
/// </summary>
public class CuttingDesignerChain : IDisposable
{
    public readonly DBMBaseManager Db;
    public readonly TMLMap Map = new TMLMap();
    /// <summary>
    /// A Guid-named directory keeps concurrent fixtures apart.
    /// </summary>
    public readonly string Dir = Path.Combine(Path.GetTempPath(), "cd-" + Guid.NewGuid().ToString("N"));

    public CuttingDesignerChain()
    {
        // The manager takes the database name "las" from the file name.
        Db = new DBMOleAccessManager("las.mdb");
        Db.Connection.Open();
        Map.Initialize(800, 600);
        Directory.CreateDirectory(Dir);
        string sample = AppDomain.CurrentDomain.BaseDirectory;
        // Walks up from the test binaries until a folder holding sample/o_podst.shp appears. If
        // none exists, GetDirectoryName eventually returns null and Path.Combine throws.
        while (!File.Exists(Path.Combine(sample, "sample", "o_podst.shp")))
            sample = Path.GetDirectoryName(sample);
        // Only files starting with "o" are copied. Later inputs such as wydz_reb.shp do not match,
        // so an earlier wizard in the chain must write them.
        foreach (string f in Directory.GetFiles(Path.Combine(sample, "sample"), "o*.*"))
            File.Copy(f, Path.Combine(Dir, Path.GetFileName(f)));

        Run(new CuttingDesignerGenerateDerivedLayes(Map), "o_podst.shp", "op_loc.dbf");
        Run(new CuttingDesignerOddzPol(Map), "oddz_pol.shp");
        Run(new CuttingDesignerOstPol(Map), "ost_pol.shp");
        Run(new CuttingDesignerWydzPol(Map), "wydz_pol.shp");
        Run(new CuttingDesignerWydzReb(Map), "wydz_reb.shp");
        Run(new CuttingDesignerWydzBl(Map), "wydz_bl.shp");
    }

    private void Run(CuttingDesignerWizard wizard, string input, string input2 = "")
    {
        wizard.BaseManager = Db;
        wizard.ForestDist = 1;
        wizard.NrOst = -1;
        wizard.InputLayer1 = Path.Combine(Dir, input);
        // With no second input, Path.Combine(Dir, "") returns Dir itself.
        wizard.InputLayer2 = Path.Combine(Dir, input2);
        // Okno kreatora zamyka jego przycisk OK (z kontrolą pól); każde następne okno (komunikat) - Anuluj.
        int clicks = 0;
        Timer timer = new Timer();
        timer.Interval = 100;
        timer.Tick += delegate
        {
            // clicks is shared across ticks. The first modal form of this run is accepted, and
            // every later one gets Cancel, which closes it.
            foreach (Form f in Application.OpenForms.Cast<Form>().Where(f => f.Modal).ToList())
            {
                if (clicks++ == 0)
                    f.AcceptButton.PerformClick();
                else
                    f.DialogResult = DialogResult.Cancel;
            }
        };
        timer.Start();
        // AskDialog runs a modal loop in which the timer ticks. A false result fails with the
        // wizard's description as the message.
        bool ok = wizard.AskDialog();
        timer.Dispose();
        Assert.True(ok, wizard.Discription);
        // RunWizardThread runs here with an empty progress delegate, and each returned layer path
        // is added to the map.
        foreach (string layer in wizard.RunWizardThread(delegate { }))
            Map.AddVectorLayerShapefile(layer);
    }

    public TMLVectorLayerShapefile Layer(string name)
    {
        for (int i = 0; i < Map.GetVectorLayersCount(); i++)
            if (Map.GetVectorLayer(i).GetName() == name)
                return (TMLVectorLayerShapefile)Map.GetVectorLayer(i);
        // Null when no layer has that name, so a caller's next call then throws.
        return null;
    }

    public void Dispose()
    {
        Map.Dispose();
        Directory.Delete(Dir, true);
    }
}

/// <summary>
/// All tests in this class share one chain. STATUS values written by the cue test stay in the
/// shared pas_zreb layer.
/// </summary>
public class CuttingDesignerTests : IClassFixture<CuttingDesignerChain>
{
    private readonly CuttingDesignerChain chain;

    public CuttingDesignerTests(CuttingDesignerChain chain)
    {
        this.chain = chain;
    }

    [Fact]
    public void WydzPolWizardGivesSampleStandsTheirCuttingStatus()
    {
        TMLVectorLayerShapefile wydzReb = chain.Layer("wydz_reb.shp");
        int id = wydzReb.FindFieldIndex("ID_ADRES"), status = wydzReb.FindFieldIndex("status"),
            rebnia = wydzReb.FindFieldIndex("rebnia"), pow = wydzReb.FindFieldIndex("pow");
        Dictionary<int, string> result = new Dictionary<int, string>();
        // Keyed by ID_ADRES, so a later shape with the same id replaces an earlier one. A value
        // reads "status rebnia pow", for example "r IA 8".
        for (int i = 0; i < wydzReb.GetShapesCount(); i++)
            result[wydzReb.ReadIntegerAttribute(i, id)] = wydzReb.ReadStringAttribute(i, status).Trim() + " "
                + wydzReb.ReadStringAttribute(i, rebnia).Trim() + " " + wydzReb.ReadDoubleAttribute(i, pow);

        // ComputeCuttingDesginer: rezerwowy z naborem GZ, potencjalny (GP, GZ z wykonanym IIIA),
        // obligatoryjny (KO, WYŻYW), bez stanu (45 lat); pow z F_SUBAREA
        Assert.Equal("r IA 8", result[11]);
        Assert.Equal("p IIIA 8", result[12]);
        Assert.Equal("o IVD 8", result[13]);
        Assert.Equal("p IIIA 10", result[21]);
        // Empty status and rebnia trim to nothing, leaving two spaces before pow.
        Assert.Equal("  6", result[22]);
        Assert.Equal("o IIA 8", result[23]);
    }

    [Fact]
    public void WydzBlWizardFillsStripAttributesFromDatabase()
    {
        TMLVectorLayerShapefile pasZreb = chain.Layer("pas_zreb.shp");
        int id = pasZreb.FindFieldIndex("ID_ADRES"), zapas = pasZreb.FindFieldIndex("ZAPAS"), gosp = pasZreb.FindFieldIndex("GOSP"),
            r = pasZreb.FindFieldIndex("R"), rebnia = pasZreb.FindFieldIndex("REBNIA"), proc = pasZreb.FindFieldIndex("PROC"),
            pow = pasZreb.FindFieldIndex("POW"), nrDz = pasZreb.FindFieldIndex("NR_DZ");
        int strips = 0;
        for (int i = 0; i < pasZreb.GetShapesCount(); i++)
        {
            // Only the strips of stand 12 are checked.
            if (pasZreb.ReadIntegerAttribute(i, id) != 12)
                continue;
            strips++;
            // Wydzielenie 12: GP, IIIA z tabeli (CUT_INTENSIV 30, nawrót 10, odnowienie 20), SO 75 lat, wiek rębności 100:
            // R = 75 + 5 + (nr działki - 1) * 10 - (100 - 20 / 2); zapas 250 m3/ha na pow. pasa (co 5 m3) razy 30%
            Assert.Equal("GP", pasZreb.ReadStringAttribute(i, gosp).Trim());
            Assert.Equal("IIIA", pasZreb.ReadStringAttribute(i, rebnia).Trim());
            Assert.Equal(30, pasZreb.ReadIntegerAttribute(i, proc));
            // With 20 / 2 = 10, R = 75 + 5 + (n − 1) × 10 − 90. So NR_DZ 1 gives −10 and NR_DZ 2
            // gives 0.
            Assert.Equal(-10 + (pasZreb.ReadIntegerAttribute(i, nrDz) - 1) * 10, pasZreb.ReadDoubleAttribute(i, r));
            // For example, pow 2 gives 250 × 2 / 5 = 100, then × 5 = 500, then × 0.3 = 150.
            Assert.Equal((int)Math.Round(Math.Round(250 * pasZreb.ReadDoubleAttribute(i, pow) / 5) * 5 * 0.3), pasZreb.ReadIntegerAttribute(i, zapas));
        }
        // Guards against passing with no stand 12 strip at all.
        Assert.True(strips > 0);
    }

    [Fact]
    public void WriteCueSavesOrdersOfStripsWithStatus1()
    {
        TMLVectorLayerShapefile pasZreb = chain.Layer("pas_zreb.shp");
        int id = pasZreb.FindFieldIndex("ID_ADRES"), status = pasZreb.FindFieldIndex("STATUS"), pow = pasZreb.FindFieldIndex("POW"),
            nrDz = pasZreb.FindFieldIndex("NR_DZ");
        // Do planu (STATUS 1) trafiają pasy wydzielenia 12 (IIIA), jak po wyborze w EtatControler
        double area = 0;
        for (int i = 0; i < pasZreb.GetShapesCount(); i++)
        {
            // Stand 12 strips get STATUS 1 and all others 0. area sums only the rounded POW of
            // strips with NR_DZ 1.
            bool chosen = pasZreb.ReadIntegerAttribute(i, id) == 12;
            pasZreb.WriteIntegerAttribute(i, status, chosen ? 1 : 0);
            if (chosen && pasZreb.ReadIntegerAttribute(i, nrDz) == 1)
                area += Math.Round(pasZreb.ReadDoubleAttribute(i, pow), 2);
        }
        try
        {
            int zup, iiia, zloz;
            // The three out values are counts that WriteCue reports back, by treatment kind.
            new WriteCueClass(pasZreb, chain.Db, "01-23-1", null).WriteCue(out zup, out iiia, out zloz);

            Assert.Equal(0, zup);
            Assert.Equal(0, zloz);
            System.Data.DataTable cue = new System.Data.DataTable();
            chain.Db.Connection.Fill("SELECT MEASURE_CD, SITE_NR, CUTTING_AREA, LARGE_TIMBER_PERC FROM F_AROD_CUE WHERE ARODES_INT_NUM = 12 ORDER BY CUE_RANK_ORDER", cue);
            // Na działkę: cięcie IIIA z procentem, dalej odnowienie i pielęgnacja (bez POPR - kod bez "U")
            Assert.Equal(iiia * 5, cue.Rows.Count);
            Assert.Equal(new[] { "IIIA", "AGROT", "ODN-ZŁOŻ", "PIEL", "CW" }, cue.Rows.Cast<System.Data.DataRow>().Take(5).Select(row => row[0].ToString().Trim()));
            Assert.Equal(1, Convert.ToInt32(cue.Rows[0][1]));
            // The first row's CUTTING_AREA must equal the summed area to 2 decimals.
            Assert.Equal(area, Convert.ToDouble(cue.Rows[0][2]), 2);
            Assert.Equal(30, Convert.ToInt32(cue.Rows[0][3]));
        }
        finally
        {
            // Runs even when an assert fails, so the stand 12 cue rows never stay in the database
            // for later runs.
            chain.Db.Connection.ExecuteNonQuery("DELETE FROM F_AROD_CUE WHERE ARODES_INT_NUM = 12");
        }
    }
}
