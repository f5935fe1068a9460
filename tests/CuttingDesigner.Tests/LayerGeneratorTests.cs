/*
 * Builds the derived forest layers through LayerGenerator, using a copy of the sample files in a
 * fresh temporary directory and an open database connection. Each generator writes a shapefile
 * that later calls read, so in the chain test the steps must run in order: stands, compartments
 * and points, then ostępy and cutting lines, then blocks, strips, plots, recuts and the block
 * index. Read loads any .shp or .dbf into rows keyed by upper-cased field name, each carrying its
 * shape. Area sums ring areas, so expected values are in square metres.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using TalvaVo.DBManager;
using TalvaVo.LayerGenerator;
using TalvaVo.ShpLib;
using Xunit;

/// <summary>
/// Warstwy pochodne przez publiczne wywołania LayerGenerator, ustawionego jak w kreatorach 001,
/// na kopii sample/ (o_podst.shp, op_loc.dbf) i bazie las z sample/setup-db.sh.
/// Generatory piszą pliki o stałych nazwach w %TEMP%: testy, które je wołają, nie mogą biec równolegle.
/// </summary>
[Collection("LayerGenerator")]
public class LayerGeneratorTests : IDisposable
{
    /// <summary>
    /// xUnit creates a new instance for each test, so each test gets its own GUID-named directory
    /// with its own copy of the sample files; Dispose deletes it.
    /// </summary>
    private readonly string dir = Path.Combine(Path.GetTempPath(), "lg-" + Guid.NewGuid().ToString("N"));
    private readonly GISShapeLib shpLib = new GISShapeLib();
    /// <summary>
    /// Access database opened in the constructor and passed to the generator as its SILP
    /// connection; it stays open for the whole test.
    /// </summary>
    private readonly DBMBaseManager db = new DBMOleAccessManager("las.mdb");
    private readonly LayerGenerator lg = new LayerGenerator();

    public LayerGeneratorTests()
    {
        Directory.CreateDirectory(dir);
        // Walks up from the test binary directory until a sample folder holding o_podst.shp is
        // found; if no ancestor has one, the path eventually becomes null and Path.Combine throws.
        string sample = AppDomain.CurrentDomain.BaseDirectory;
        while (!File.Exists(Path.Combine(sample, "sample", "o_podst.shp")))
            sample = Path.GetDirectoryName(sample);
        // The o*.* pattern copies o_podst.* and op_loc.dbf; every generator output is then written
        // beside them through P.
        foreach (string f in Directory.GetFiles(Path.Combine(sample, "sample"), "o*.*"))
            File.Copy(f, Path.Combine(dir, Path.GetFileName(f)));
        // The connection is opened before it is handed to the generator, and IsODBC is false to
        // match the OLE-based manager.
        db.Connection.Open();
        lg.IsODBC = false;
        lg.SILPConnection = db.Connection;
        lg.IsDBStringConvForced = false;
    }

    public void Dispose()
    {
        // A recursive delete also removes every layer the generators and helpers wrote during the
        // test.
        Directory.Delete(dir, true);
    }

    /// <summary>
    /// Runs the full generator chain in dependency order; each block of asserts checks the layer
    /// the next step consumes.
    /// </summary>
    [Fact]
    public void ChainBuildsEveryDerivedLayer()
    {
        // Warstwy pochodne: wydzielenia, oddziały i ich opisy
        Assert.True(lg.MakeWydz_Pol(P("o_podst.shp"), P("wydz_pol.shp"), 1));
        var wydz = Read("wydz_pol.shp");
        // One stand polygon per o_podst record: the sorted ADR_LES values of wydz_pol must equal
        // the ADR_FOR values of o_podst in file order.
        Assert.Equal(Read("o_podst.shp").Select(r => r["ADR_FOR"]), wydz.Select(r => r["ADR_LES"]).OrderBy(a => a));
        // The stands together cover 480000 m², compared to three decimal places.
        Assert.Equal(480000, wydz.Sum(r => Area(r)), 3);

        Assert.True(lg.MakeOddz_Pol(P("o_podst.shp"), P("oddz_pol.shp"), 1));
        var oddz = Read("oddz_pol.shp");
        // Two compartments, each 240000 m², so POW is area / 10000 with two decimals: 240000 /
        // 10000 gives "24.00".
        Assert.Equal(new[] { "01-23-1-01-1     -", "01-23-1-01-2     -" }, oddz.Select(r => r["ADR_LES"]));
        Assert.Equal(new[] { "10", "20" }, oddz.Select(r => r["ID_ADRES"]));
        Assert.All(oddz, r => Assert.Equal("1", r["NR_OST"]));
        Assert.All(oddz, r => Assert.Equal(240000, Area(r), 3));
        Assert.All(oddz, r => Assert.Equal("24.00", r["POW"]));

        // Point layers are built two ways, from the op_loc table and from the polygon layers; the
        // polygon-based ones go into subfolder c because they use the same file names.
        Assert.True(lg.MakeOw_Pkt(P("op_loc.dbf"), P("ow_pkt.shp"), 1));
        Assert.True(lg.MakeOd_Pkt(P("op_loc.dbf"), P("od_pkt.shp"), 1));
        Directory.CreateDirectory(P("c"));
        Assert.True(lg.MakeOw_Pkt_FromWydz(P("wydz_pol.shp"), P("c/ow_pkt.shp")));
        Assert.True(lg.MakeOd_Pkt_FromOddz(P("oddz_pol.shp"), P("c/od_pkt.shp")));
        // Both ways must give the same ID_ADRES values in the same order: six stand points and two
        // compartment points.
        foreach (string pkt in new[] { "ow_pkt.shp", "c/ow_pkt.shp" })
            Assert.Equal(new[] { "11", "12", "13", "21", "22", "23" }, Read(pkt).Select(r => r["ID_ADRES"]));
        foreach (string pkt in new[] { "od_pkt.shp", "c/od_pkt.shp" })
            Assert.Equal(new[] { "10", "20" }, Read(pkt).Select(r => r["ID_ADRES"]));

        // Ostępy i kierunki cięć
        Assert.True(lg.MakeOst_Pol(P("oddz_pol.shp"), P("ost_pol.shp")));
        // Both compartments merge into a single ostęp whose area, 480000, is the sum of the two
        // 240000 compartments.
        var ost = Read("ost_pol.shp").Single();
        Assert.Equal(new[] { "1", "1", "1" }, new[] { ost["NR_OST"], ost["NR_OBR"], ost["NR_OST_ADD"] });
        Assert.Equal(480000, Area(ost), 3);
        Assert.True(lg.MakeOst_Lin_Automatic(P("ost_pol.shp"), P("oddz_pol.shp"), P("ost_lin.shp"), 20000));
        Assert.Equal("1", Read("ost_lin.shp").Single()["NR_OST"]);

        // Bloki z wydzieleń O i P stykających się bokiem
        WriteWydzReb(new[] { "O", "P", "r", "O", "P", "r" });
        Assert.True(lg.MakeWydz_Bl(P("wydz_reb.shp"), P("ost_pol.shp"), P("wydz_bl.shp"), 10));
        var bl = Read("wydz_bl.shp");
        // Two blocks of 160000 m² each, rounded to three decimals before the comparison.
        Assert.Equal(new[] { 160000.0, 160000.0 }, bl.Select(r => Math.Round(Area(r), 3)));
        // In the block index, block 0 holds stands 0 and 1 and block 1 holds stands 3 and 4, the O
        // and P stands; stands 2 and 5 (status r) are absent.
        Assert.Equal(new[] { "0:0", "0:1", "1:3", "1:4" }, Read("wydz_bl_r.dbf").Select(r => r["ID_OB"] + ":" + r["ID_WYDZ"]));

        // Pasy zrębowe; ich powierzchnie składają się na bloki i wydzielenia
        Assert.True(lg.MakePas_Zreb(P("wydz_bl.shp"), P("wydz_bl_r.dbf"), P("ost_lin.shp"), P("wydz_reb.shp"), P("ost_pol.shp"),
            P("pas_zreb.shp"), 1000, false, "", P("wydz_bl_red.shp")));
        var pas = Read("pas_zreb.shp");
        // The reduced block layer keeps one record per block, two in total.
        Assert.Equal(2, Read("wydz_bl_red.shp").Count);
        // The strips of each block must tile it, so their areas add up to 160000 m², compared to
        // whole square metres.
        foreach (var g in pas.GroupBy(r => r["ID_BL"]))
            Assert.Equal(160000, g.Sum(r => Area(r)), 0);
        // For each stand, the POW values of its strips add up to the stand area in POW1, compared
        // to two decimals.
        foreach (var g in pas.GroupBy(r => r["ID_ADRES"]))
            Assert.Equal(double.Parse(g.First()["POW1"]), g.Sum(r => double.Parse(r["POW"])), 2);
        // Only stands 11, 12, 21 and 22 get strips; these are the ID_ADRES values of the four O
        // and P stands.
        Assert.Equal(new[] { "11", "12", "21", "22" }, pas.Select(r => r["ID_ADRES"]).Distinct());

        // Działki z pasów o STATUS=1, po ADR_FOR i NR_DZ
        int[] chosen = { 0, 2, 3, 6 };
        DBFHandle dbf = shpLib.DBFOpen(P("pas_zreb.shp"), FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite);
        foreach (int i in chosen)
            shpLib.DBFWriteIntegerAttribute(dbf, i, 3, 1);
        shpLib.DBFClose(dbf);
        Assert.True(lg.MakeDzial_Zreb(P("pas_zreb.shp"), P("dzial_zr.shp")));
        var dzial = Read("dzial_zr.shp");
        // The plots keep the order of the chosen strips, matched by ADR_FOR and NR_DZ.
        Assert.Equal(chosen.Select(i => pas[i]["ADR_FOR"] + "@" + pas[i]["NR_DZ"]), dzial.Select(r => r["ADR_FOR"] + "@" + r["NR_DZ"]));
        // The total plot area equals the summed area of the chosen strips.
        Assert.Equal(chosen.Sum(i => Area(pas[i])), dzial.Sum(r => Area(r)), 3);

        // Ponowne pocięcie bloku 0 bez pierwszego pasa: pasy wydzielenia 11 dopełniają go do POW1
        SHPObject rest = AdvancedGeom.SubstractPolygons(Shape("wydz_bl.shp", 0), Shape("pas_zreb.shp", 0));
        Assert.True(lg.Recut_PasZreb(rest, rest, Shape("ost_lin.shp", 0), 0, 1, 1, 4, 90, 1, 1, "IIA", 4, 90, false, 2,
            P("ost_lin.shp"), P("wydz_reb.shp"), P("ost_pol.shp"), P("pas_zreb.shp"), new[] { 0 }, P("recut.shp"), false, "", P("wydz_bl_r.dbf")));
        var recut = Read("recut.shp");
        // The recut strips cover the block without strip 0: 160000 minus that strip's area.
        Assert.Equal(160000 - Area(pas[0]), recut.Sum(r => Area(r)), 0);
        // Stand 11 has POW1 8.0 ha: the POW of kept strip 0 plus the POW of its new strips must
        // add up to 8.00.
        Assert.Equal(8.0, double.Parse(pas[0]["POW"]) + recut.Where(r => r["ID_ADRES"] == "11").Sum(r => double.Parse(r["POW"])), 2);
        // The first recut strip is numbered 2.
        Assert.Equal("2", recut[0]["NR_DZ"]);

        // Blok 0 z podblokiem (0,76 ha) mniejszym niż pas 4 ha: żadne cięcie nie wychodzi, blok idzie w całości
        var small = Task.Run(() => lg.Recut_PasZreb(Shape("wydz_bl.shp", 0), Shape("pas_zreb.shp", 2), Shape("ost_lin.shp", 0),
            0, 1, 1, 4, 90, 1, 1, "IIA", 4, 90, false, 1, P("ost_lin.shp"), P("wydz_reb.shp"), P("ost_pol.shp"), P("pas_zreb.shp"), null, P("recut.shp"), false, "", P("wydz_bl_r.dbf")));
        Assert.True(small.Wait(TimeSpan.FromSeconds(20)), "Recut_PasZreb nie skończył się w 20 s");
        Assert.True(small.Result);
        // With no cut produced, the output holds the whole block, 160000 m².
        Assert.Equal(160000, Read("recut.shp").Sum(r => Area(r)), 0);

        // Wszystkie pasy bloku 0 zostają: nowym pasom nie zostaje nic z POW1
        Assert.True(lg.Recut_PasZreb(Shape("wydz_bl.shp", 0), Shape("wydz_bl.shp", 0), Shape("ost_lin.shp", 0), 0, 1, 1, 4, 90, 1, 1, "IIA", 4, 90, false, 1,
            P("ost_lin.shp"), P("wydz_reb.shp"), P("ost_pol.shp"), P("pas_zreb.shp"), new[] { 0, 1, 2, 3, 4, 5 }, P("recut.shp"), false, "", P("wydz_bl_r.dbf")));
        Assert.All(Read("recut.shp"), r => Assert.Equal("0.00", r["POW"]));

        // Połączenie bloku 1 z blokiem 0 w indeksie wydzieleń
        Assert.True(lg.UpdateWydzBlR(P("wydz_bl_r.dbf"), new[] { 1 }, 0));
        Assert.Equal(new[] { "0:0", "0:1", "0:3", "0:4" }, Read("wydz_bl_r.dbf").Select(r => r["ID_OB"] + ":" + r["ID_WYDZ"]));
    }

    /// <summary>
    /// Feeds wydz_pol instead of o_podst into MakeOddz_Pol; the same two compartments and areas
    /// must result.
    /// </summary>
    [Fact]
    public void OddzPolFromDbGeometryWydzPolTakesAdrLesAndIdAdres()
    {
        // Tryb "geometria z bazy": oddz_pol powstaje z wydz_pol (ADR_LES, ID_ADRES) zamiast z o_podst.
        Assert.True(lg.MakeWydz_Pol(P("o_podst.shp"), P("wydz_pol.shp"), 1));
        Assert.True(lg.MakeOddz_Pol(P("wydz_pol.shp"), P("oddz_pol.shp"), 1));
        var oddz = Read("oddz_pol.shp");
        Assert.Equal(new[] { "01-23-1-01-1     -", "01-23-1-01-2     -" }, oddz.Select(r => r["ADR_LES"]));
        Assert.All(oddz, r => Assert.Equal(240000, Area(r), 3));
    }

    /// <summary>
    /// With 2 as the last argument there are no stands to build compartments from, and MakeOddz_Pol
    /// throws LayerGeneratorException instead of returning false.
    /// </summary>
    [Fact]
    public void OddzPolOfDistrictWithoutStandsFails()
    {
        Assert.Throws<LayerGeneratorException>(() => lg.MakeOddz_Pol(P("o_podst.shp"), P("oddz_pol.shp"), 2));
    }

    [Fact]
    public void OdPktSkipsShortAddresses()
    {
        // Adres krótszy niż 18 znaków (op_loc, potem ADR_LES w oddz_pol) nie daje punktu; pozostałe tak
        DBFHandle dbf = shpLib.DBFOpen(P("op_loc.dbf"), FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite);
        shpLib.DBFWriteStringAttribute(dbf, 8, 0, "01-23-1");
        shpLib.DBFWriteDoubleAttribute(dbf, 8, 1, 500300);
        shpLib.DBFWriteDoubleAttribute(dbf, 8, 2, 600350);
        shpLib.DBFClose(dbf);
        Assert.True(lg.MakeOd_Pkt(P("op_loc.dbf"), P("od_pkt.shp"), 1));
        Assert.Equal(new[] { "10", "20" }, Read("od_pkt.shp").Select(r => r["ID_ADRES"]));

        Assert.True(lg.MakeOddz_Pol(P("o_podst.shp"), P("oddz_pol.shp"), 1));
        dbf = shpLib.DBFOpen(P("oddz_pol.shp"), FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite);
        // Field 2 (ADR_LES) of compartment record 1 is shortened, so MakeOd_Pkt_FromOddz keeps
        // only compartment 10.
        shpLib.DBFWriteStringAttribute(dbf, 1, 2, "01-23-1");
        shpLib.DBFClose(dbf);
        Assert.True(lg.MakeOd_Pkt_FromOddz(P("oddz_pol.shp"), P("od_pkt.shp")));
        Assert.Equal(new[] { "10" }, Read("od_pkt.shp").Select(r => r["ID_ADRES"]));
    }

    /// <summary>
    /// Resolves a name inside this test's directory; the c/ prefix in the chain test works because
    /// Path.Combine keeps the separator.
    /// </summary>
    private string P(string name)
    {
        return Path.Combine(dir, name);
    }

    /// <summary>
    /// wydz_reb.shp jak z kreatora wyboru drzewostanów (CuttingDesignerWydzPol.createWydzReb): wydz_pol z polami planu.
    /// </summary>
    private void WriteWydzReb(string[] status)
    {
        // The source must hold at least status.Length shapes, since one output record is written
        // for each status entry.
        SHPHandle src = shpLib.SHPOpen(P("wydz_pol.shp"), FileMode.Open, FileAccess.Read);
        DBFHandle srcDbf = shpLib.DBFOpen(P("wydz_pol.shp"), FileMode.Open, FileAccess.Read, FileShare.Read);
        // Shape type 5 is the shapefile polygon type.
        SHPHandle h = shpLib.SHPCreate(P("wydz_reb.shp"), 5);
        DBFHandle d = shpLib.DBFCreate(P("wydz_reb.shp"));
        // The plan fields are appended after all copied wydz_pol fields, so they sit at indexes n
        // to n+6 in the order they are added.
        int n = shpLib.DBFGetFieldCount(srcDbf);
        for (int f = 0; f < n; f++)
        {
            string name = "";
            int width = 0, decimals = 0;
            DBFFieldType type = shpLib.DBFGetFieldInfo(srcDbf, f, ref name, ref width, ref decimals);
            shpLib.DBFAddField(d, name, type, width, decimals);
        }
        shpLib.DBFAddField(d, "rebnia", DBFFieldType.FTString, 9, 0);
        shpLib.DBFAddField(d, "pow", DBFFieldType.FTDouble, 10, 2);
        shpLib.DBFAddField(d, "max_szer", DBFFieldType.FTInteger, 10, 0);
        shpLib.DBFAddField(d, "status", DBFFieldType.FTString, 1, 0);
        shpLib.DBFAddField(d, "max_pow", DBFFieldType.FTDouble, 10, 2);
        shpLib.DBFAddField(d, "is_hal", DBFFieldType.FTInteger, 1, 0);
        shpLib.DBFAddField(d, "is_ac", DBFFieldType.FTInteger, 1, 0);
        for (int i = 0; i < status.Length; i++)
        {
            SHPObject o = shpLib.SHPReadObject(src, i);
            // Index -1 appends the shape, so shape i and record i stay paired.
            shpLib.SHPWriteObject(h, -1, o);
            // Only the first three source attributes (two integers and a string) are copied; the
            // other copied fields stay empty.
            shpLib.DBFWriteIntegerAttribute(d, i, 0, shpLib.DBFReadIntegerAttribute(srcDbf, i, 0));
            shpLib.DBFWriteIntegerAttribute(d, i, 1, shpLib.DBFReadIntegerAttribute(srcDbf, i, 1));
            shpLib.DBFWriteStringAttribute(d, i, 2, shpLib.DBFReadStringAttribute(srcDbf, i, 2));
            shpLib.DBFWriteStringAttribute(d, i, n, "IIA");
            // Area in hectares: a stand of 80000 m² gets 8.00.
            shpLib.DBFWriteDoubleAttribute(d, i, n + 1, Area(o) / 10000);
            shpLib.DBFWriteIntegerAttribute(d, i, n + 2, 90);
            shpLib.DBFWriteStringAttribute(d, i, n + 3, status[i]);
            shpLib.DBFWriteDoubleAttribute(d, i, n + 4, 4);
            shpLib.DBFWriteIntegerAttribute(d, i, n + 5, 0);
            shpLib.DBFWriteIntegerAttribute(d, i, n + 6, 0);
        }
        shpLib.SHPClose(src);
        shpLib.DBFClose(srcDbf);
        shpLib.SHPClose(h);
        shpLib.DBFClose(d);
    }

    /// <summary>
    /// Reads one shape by index and closes the file at once, so the generators can reopen it
    /// afterwards.
    /// </summary>
    private SHPObject Shape(string name, int i)
    {
        SHPHandle h = shpLib.SHPOpen(P(name), FileMode.Open, FileAccess.Read);
        SHPObject o = shpLib.SHPReadObject(h, i);
        shpLib.SHPClose(h);
        return o;
    }

    /// <summary>
    /// Rekord warstwy: pole -> wartość i kształt (null dla samego .dbf).
    /// </summary>
    private class Row : Dictionary<string, string>
    {
        /// <summary>
        /// Null when the row comes from a plain .dbf.
        /// </summary>
        public SHPObject Shape;
    }

    /// <summary>
    /// Returns records in file order with every value as its stored string, e.g. "24.00" rather
    /// than 24.
    /// </summary>
    private List<Row> Read(string name)
    {
        // Only .shp names open a shape file; for .dbf names the handle stays null and no shapes
        // are read.
        SHPHandle h = name.EndsWith(".shp") ? shpLib.SHPOpen(P(name), FileMode.Open, FileAccess.Read) : null;
        DBFHandle d = shpLib.DBFOpen(P(name), FileMode.Open, FileAccess.Read, FileShare.Read);
        var rows = new List<Row>();
        for (int i = 0; i < shpLib.DBFGetRecordCount(d); i++)
        {
            var row = new Row();
            for (int f = 0; f < shpLib.DBFGetFieldCount(d); f++)
            {
                string field = "";
                int width = 0, decimals = 0;
                shpLib.DBFGetFieldInfo(d, f, ref field, ref width, ref decimals);
                // Upper-casing lets the lower-case plan fields of wydz_reb be read as STATUS, POW
                // and so on.
                row[field.ToUpper()] = shpLib.DBFReadStringAttribute(d, i, f);
            }
            if (h != null)
                row.Shape = shpLib.SHPReadObject(h, i);
            rows.Add(row);
        }
        if (h != null)
            shpLib.SHPClose(h);
        shpLib.DBFClose(d);
        return rows;
    }

    private static double Area(Row row)
    {
        return Area(row.Shape);
    }

    /// <summary>
    /// Each part runs from its start index to the next part's start, or to nVertices for the last
    /// part: with starts {0, 5} and 10 vertices the rings are [0,5) and [5,10).
    /// </summary>
    private static double Area(SHPObject o)
    {
        double area = 0;
        for (int p = 0; p < o.nParts; p++)
        {
            int s = o.panPartStart[p], e = p + 1 < o.nParts ? o.panPartStart[p + 1] : o.nVertices;
            // Skip passes the tail of the coordinate arrays; the count e - s limits the ring to
            // its own points.
            area += Geom.RingArea_2d(e - s, o.padfX.Skip(s).ToArray(), o.padfY.Skip(s).ToArray());
        }
        return area;
    }
}
