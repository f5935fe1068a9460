/*
 * Tests that a polygon shapefile written with GISShapeLib loads into a TMLMap as a vector layer
 * with its shapes, attributes and rectangle selection, and that an attribute written through the
 * layer reaches the .dbf file. Each test first builds a fresh two-shape layer with MakeLayer and
 * then opens it through a map sized 400 by 300.
 */
using System;
using System.IO;
using TalvaVo.ShpLib;
using TalvaVo.TML;
using Xunit;

public class TmlTests
{
    // Warstwa wydzieleń zapisana przez GISShapeLib (jak generatory warstw): dwa kwadraty 10x10.
    static string MakeLayer()
    {
        // A new GUID folder on every call keeps the tests from sharing or overwriting each other's
        // files.
        string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
        Directory.CreateDirectory(dir);
        string file = Path.Combine(dir, "wydz_pol.shp");
        GISShapeLib shpLib = new GISShapeLib();
        SHPHandle shp = shpLib.SHPCreate(file, SHPConsts.SHPT_POLYGON);
        // Each square is a closed five-point ring. With x = 0 it spans 0..10, and with x = 20 it
        // spans 20..30, leaving a 10-unit gap between the two.
        foreach (double x in new double[] { 0, 20 })
            shpLib.SHPWriteObject(shp, -1, shpLib.SHPCreateSimpleObject(5, 5,
                new double[] { x, x, x + 10, x + 10, x }, new double[] { 0, 10, 10, 0, 0 }, null));
        shpLib.SHPClose(shp);
        DBFHandle dbf = shpLib.DBFCreate(file);
        shpLib.DBFAddField(dbf, "ADR_LES", DBFFieldType.FTString, 25, 0);
        shpLib.DBFAddField(dbf, "POW", DBFFieldType.FTDouble, 10, 2);
        shpLib.DBFWriteStringAttribute(dbf, 0, 0, "01-01-1-01-1-a");
        shpLib.DBFWriteDoubleAttribute(dbf, 0, 1, 1.5);
        shpLib.DBFWriteStringAttribute(dbf, 1, 0, "Łąka-b");
        shpLib.DBFWriteDoubleAttribute(dbf, 1, 1, 2.25);
        shpLib.DBFClose(dbf);
        return file;
    }

    [Fact]
    public void ShapefileLayerGivesShapesAttributesAndSelection()
    {
        string file = MakeLayer();
        using (TMLMap map = new TMLMap())
        {
            // Jak MainForm.AsyncAddLayer: warstwa z pliku .shp dodana do mapy widoku.
            map.Initialize(400, 300);
            TMLVectorLayerShapefile layer = map.AddVectorLayerShapefile(file);

            Assert.Equal("wydz_pol.shp", ((TMLLayer)layer).GetName());
            Assert.Equal(file, Path.Combine(layer.GetSource(), layer.GetName()));
            Assert.Equal(2, layer.GetShapesCount());
            Assert.Equal(new[] { "ADR_LES", "POW" }, new[] { layer.GetField(0).FieldName, layer.GetField(1).FieldName });
            // Looking up "adr_les" in lower case must still find the ADR_LES field.
            Assert.Equal("Łąka-b", layer.ReadStringAttribute(1, layer.FindFieldIndex("adr_les")));
            Assert.Equal(2.25, layer.ReadDoubleAttribute(1, layer.FindFieldIndex("POW")));
            Assert.Equal(new TMLRectangle(20, 0, 30, 10), layer.GetShape(1).Extent);
            // The point (25, 5) lies only inside the second square, so index 1 is expected.
            Assert.Equal(1, layer.FindShapeIndex(25, 5, 0, true));

            // The rectangle spans x 8..12, so it overlaps only the first square (0..10). The
            // result is one selected shape with index 0.
            layer.AddSelectionByRectangle(new TMLRectangle(8, 4, 12, 6));
            Assert.Equal(new[] { 1, 0 }, new[] { layer.GetSelectionCount(), layer.GetSelectionShapeIndex(0) });
        }
    }

    [Fact]
    public void AttributeWriteGoesToDbf()
    {
        string file = MakeLayer();
        using (TMLMap map = new TMLMap())
        {
            map.Initialize(400, 300);
            TMLVectorLayerShapefile layer = map.AddVectorLayerShapefile(file);
            // Field 1 is POW, so 3.75 replaces the 1.5 that MakeLayer wrote for shape 0.
            Assert.True(layer.WriteDoubleAttribute(0, 1, 3.75));

            GISShapeLib shpLib = new GISShapeLib();
            // The file is reopened while the map is still undisposed, so the read shares write
            // access with it.
            DBFHandle dbf = shpLib.DBFOpen(Path.ChangeExtension(file, ".dbf"), FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
            Assert.Equal(3.75, shpLib.DBFReadDoubleAttribute(dbf, 0, 1));
            shpLib.DBFClose(dbf);
        }
    }
}
