/*
 * Checks the shapefile and dBASE library: a two-ring polygon layer with string, integer and double
 * fields written and read back, a prepared shapefile read from tests/data/shp, and attribute edits
 * saved into a copied table. Expected values follow from the written coordinates, field widths and
 * decimals.
 */
using System;
using System.IO;
using TalvaVo.ShpLib;
using Xunit;

public class ShpLibTests
{
    // tests/data/shp: oddz.shp/.shx/.dbf zrobione narzędziami shapelib (shpcreate, shpadd, dbfcreate, dbfadd).
    static readonly string DataDir = Path.GetFullPath(Path.Combine(
        Path.GetDirectoryName(new Uri(typeof(ShpLibTests).Assembly.CodeBase).LocalPath), "..", "..", "..", "..", "data", "shp"));

    static string TempDir()
    {
        // A new GUID-named directory on each call; it is not deleted afterwards.
        string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
        Directory.CreateDirectory(dir);
        return dir;
    }

    [Fact]
    public void PolygonLayerWithFieldsSurvivesWriteAndRead()
    {
        string file = Path.Combine(TempDir(), "wydz_pol.shp");
        GISShapeLib shpLib = new GISShapeLib();

        // Jak generatory warstw: SHPCreate + DBFCreate, kształt z dwiema częściami (z otworem).
        SHPHandle shp = shpLib.SHPCreate(file, SHPConsts.SHPT_POLYGON);
        double[] x = { 0, 0, 10, 10, 0, 2, 4, 4, 2, 2 };
        double[] y = { 0, 10, 10, 0, 0, 2, 2, 4, 4, 2 };
        // Two parts starting at vertex 0 and vertex 5: the outer square from 0 to 10 and an inner
        // ring from 2 to 4.
        SHPObject poly = shpLib.SHPCreateObject(SHPConsts.SHPT_POLYGON, -1, 2, new[] { 0, 5 }, null, 10, x, y, null, null);
        Assert.Equal(0, shpLib.SHPWriteObject(shp, -1, poly));
        // A second simple polygon, x 20 to 25 and y -1 to 5, widens the file bounds to min (0,-1)
        // and max (25,10), as asserted below.
        Assert.Equal(1, shpLib.SHPWriteObject(shp, -1, shpLib.SHPCreateSimpleObject(5, 4, new double[] { 20, 20, 25, 20 }, new double[] { -1, 5, 5, -1 }, null)));
        shpLib.SHPClose(shp);

        DBFHandle dbf = shpLib.DBFCreate(file);
        shpLib.DBFAddField(dbf, "ADR_LES", DBFFieldType.FTString, 25, 0);
        shpLib.DBFAddField(dbf, "NR_OST", DBFFieldType.FTInteger, 10, 0);
        shpLib.DBFAddField(dbf, "POW", DBFFieldType.FTDouble, 10, 2);
        shpLib.DBFWriteStringAttribute(dbf, 0, 0, "Łąka-01");
        shpLib.DBFWriteIntegerAttribute(dbf, 0, 1, -12);
        shpLib.DBFWriteDoubleAttribute(dbf, 0, 2, 3.256);
        // Copies the raw record 0 into record 1, so the reads below check values passed through
        // the tuple copy.
        shpLib.DBFWriteTuple(dbf, 1, shpLib.DBFReadTuple(dbf, 0));
        shpLib.DBFClose(dbf);

        int count = 0, type = 0;
        double[] min = new double[4], max = new double[4];
        shp = shpLib.SHPOpen(file, FileMode.Open, FileAccess.Read);
        shpLib.SHPGetInfo(shp, ref count, ref type, ref min, ref max);
        SHPObject read = shpLib.SHPReadObject(shp, 0);
        shpLib.SHPClose(shp);
        Assert.Equal(new[] { 2, 5, 0, -1, 25, 10 }, new[] { count, type, (int)min[0], (int)min[1], (int)max[0], (int)max[1] });
        Assert.Equal(new[] { 0, 5 }, read.panPartStart);
        Assert.Equal(x, read.padfX);
        Assert.Equal(y, read.padfY);

        dbf = shpLib.DBFOpen(file, FileMode.Open, FileAccess.Read, FileShare.Read);
        string name = null;
        int width = 0, decimals = 0;
        Assert.Equal(DBFFieldType.FTDouble, shpLib.DBFGetFieldInfo(dbf, 2, ref name, ref width, ref decimals));
        Assert.Equal("POW", name);
        Assert.Equal(2, shpLib.DBFGetRecordCount(dbf));
        Assert.Equal("Łąka-01", shpLib.DBFReadStringAttribute(dbf, 1, 0));
        Assert.Equal(-12, shpLib.DBFReadIntegerAttribute(dbf, 1, 1));
        // 3.256 written into a field of width 10 with 2 decimals comes back as 3.26.
        Assert.Equal(3.26, shpLib.DBFReadDoubleAttribute(dbf, 1, 2));
        // The raw record starts with the 1-byte deletion flag; after ADR_LES (25) and NR_OST (10),
        // POW starts at 1 + 25 + 10 = 36 and is right-aligned in its 10 bytes.
        Assert.Equal("      3.26", System.Text.Encoding.ASCII.GetString(shpLib.DBFReadTuple(dbf, 1), 36, 10));
        shpLib.DBFClose(dbf);
    }

    [Fact]
    public void ReadsShapefileMadeByShapelib()
    {
        GISShapeLib shpLib = new GISShapeLib();
        SHPHandle shp = shpLib.SHPOpen(Path.Combine(DataDir, "oddz.shp"), FileMode.Open, FileAccess.Read);
        SHPObject hole = shpLib.SHPReadObject(shp, 0);
        SHPObject last = shpLib.SHPReadObject(shp, 1);
        shpLib.SHPClose(shp);
        // The first shape has 2 parts and 10 vertices, with the second ring starting at vertex 5.
        Assert.Equal(new[] { 2, 10, 5 }, new[] { hole.nParts, hole.nVertices, hole.panPartStart[1] });
        Assert.Equal(new double[] { 20, 20, 25, 20 }, last.padfX);

        DBFHandle dbf = shpLib.DBFOpen(Path.Combine(DataDir, "oddz.shp"), FileMode.Open, FileAccess.Read, FileShare.Read);
        Assert.Equal(3, shpLib.DBFGetFieldCount(dbf));
        Assert.Equal("Łąka-01", shpLib.DBFReadStringAttribute(dbf, 0, 0));
        Assert.Equal(7, shpLib.DBFReadIntegerAttribute(dbf, 1, 1));
        Assert.Equal(3.25, shpLib.DBFReadDoubleAttribute(dbf, 0, 2));
        shpLib.DBFClose(dbf);
    }

    [Fact]
    public void AttributesWrittenIntoOpenedTableStayAndNullIsDetected()
    {
        string dir = TempDir();
        foreach (string ext in new[] { ".shp", ".shx", ".dbf" })
            File.Copy(Path.Combine(DataDir, "oddz" + ext), Path.Combine(dir, "oddz" + ext));
        string file = Path.Combine(dir, "oddz.shp");
        GISShapeLib gsl = new GISShapeLib();

        // Jak CuttingDesignerWydzPol: zapis do istniejącej tabeli otwartej do odczytu i zapisu.
        DBFHandle dbf = gsl.DBFOpen(file, FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite);
        gsl.DBFWriteNULLAttribute(dbf, 0, 1);
        gsl.DBFWriteStringAttribute(dbf, 1, 0, "B-02");
        gsl.DBFClose(dbf);

        dbf = gsl.DBFOpen(file, FileMode.Open, FileAccess.Read, FileShare.Read);
        // Only the cell written as NULL reads as NULL; record 1 field 1 keeps its value.
        Assert.True(gsl.DBFIsAttributeNULL(dbf, 0, 1));
        Assert.False(gsl.DBFIsAttributeNULL(dbf, 1, 1));
        Assert.Equal("B-02", gsl.DBFReadStringAttribute(dbf, 1, 0));
        // Writing to existing records adds none, so the count stays 2.
        Assert.Equal(2, gsl.DBFGetRecordCount(dbf));
        gsl.DBFClose(dbf);
    }
}
