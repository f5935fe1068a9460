using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using TalvaVo.ShpLib;
using TalvaVo.TML;
using Xunit;

public class TmlDrawingTests
{
    [Fact]
    public void UniqueRendererFillsEachClassAndSelectionOverBackground()
    {
        // Trzy kwadraty 10x10 z polem STATUS zapisane przez GISShapeLib.
        string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
        Directory.CreateDirectory(dir);
        string file = Path.Combine(dir, "wydz_reb.shp");
        GISShapeLib shpLib = new GISShapeLib();
        SHPHandle shp = shpLib.SHPCreate(file, SHPConsts.SHPT_POLYGON);
        foreach (double x in new double[] { 0, 20, 40 })
            shpLib.SHPWriteObject(shp, -1, shpLib.SHPCreateSimpleObject(5, 5,
                new double[] { x, x, x + 10, x + 10, x }, new double[] { 0, 10, 10, 0, 0 }, null));
        shpLib.SHPClose(shp);
        DBFHandle dbf = shpLib.DBFCreate(file);
        shpLib.DBFAddField(dbf, "STATUS", DBFFieldType.FTString, 12, 0);
        shpLib.DBFWriteStringAttribute(dbf, 0, 0, "rębny");
        shpLib.DBFWriteStringAttribute(dbf, 1, 0, "bliskorębny");
        shpLib.DBFWriteStringAttribute(dbf, 2, 0, "rębny");
        shpLib.DBFClose(dbf);

        using (TMLMap map = new TMLMap())
        {
            map.Initialize(100, 40);
            TMLVectorLayerShapefile layer = map.AddVectorLayerShapefile(file);
            TMLVectorUniqueRenderer vr = layer.CreateVectorUniqueRenderer("status");
            (vr.AddSymbol("rębny", TMLSymbolType.smbtPolygon) as TMLPolygonSymbol).FillColor = Color.FromArgb(255, 0, 0);
            (vr.AddSymbol("bliskorębny", TMLSymbolType.smbtPolygon) as TMLPolygonSymbol).FillColor = Color.FromArgb(0, 0, 255);
            (layer.GetSelectionVectorRenderer().GetDefaultSymbol() as TMLPolygonSymbol).FillColor = Color.FromArgb(0, 128, 0);
            layer.AddSelection(2);
            map.SetExtent(new TMLRectangle(0, -10, 50, 10));

            // Jak TMLMapView.RedrawMapView: bitmapa 24bpp rysowana przez hdc z Graphics.
            using (Bitmap bmp = new Bitmap(100, 40, PixelFormat.Format24bppRgb))
            {
                map.DrawBitmapOnBitmap(bmp, 0, 0);
                // Widok 0..50 x -10..10 na 100x40 pikseli: 2 piksele na jednostkę.
                Assert.Equal(Color.FromArgb(255, 0, 0).ToArgb(), bmp.GetPixel(10, 10).ToArgb());
                Assert.Equal(Color.FromArgb(0, 0, 255).ToArgb(), bmp.GetPixel(50, 10).ToArgb());
                Assert.Equal(Color.FromArgb(0, 128, 0).ToArgb(), bmp.GetPixel(90, 10).ToArgb());
                Assert.Equal(Color.White.ToArgb(), bmp.GetPixel(30, 10).ToArgb());
                Assert.Equal(Color.White.ToArgb(), bmp.GetPixel(50, 30).ToArgb());
            }
        }
    }
}
