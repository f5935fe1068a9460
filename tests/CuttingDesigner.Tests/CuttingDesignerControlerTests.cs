/*
 * Drives CuttingDesignerControler on a shown form, against layers built by the shared
 * CuttingDesignerChain fixture. xUnit creates a new instance for each test, so each test copies
 * the fixture's files into its own temp directory and edits only that copy. The constructor wires
 * the controler to the map view, a vector legend service and the fixture's database, and Dispose
 * closes the form and deletes the directory. Tests open a layer through the legend service and
 * press toolbar buttons by name. They click the centres of shapes' extents, and a WinForms timer
 * answers the modal dialogs that would otherwise block the test thread.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using CuttingDesigner;
using CuttingDesigner.Controls;
using CuttingDesigner.Misc;
using TalvaVo.MapLegend.Control;
using TalvaVo.ShpLib;
using TalvaVo.TML;
using TalvaVo.TML.MapLegendProvider;
using TalvaVo.TML.Windows;
using Xunit;

/// <summary>
/// Pasek kreatora cięć na mapie z warstwami łańcucha kreatorów, jak w oknie głównym.
/// </summary>
public class CuttingDesignerControlerTests : IClassFixture<CuttingDesignerChain>, IDisposable
{
    private readonly CuttingDesignerChain chain;
    /// <summary>
    /// The Guid makes the directory unique per test instance, so tests never share edited files.
    /// </summary>
    private readonly string dir = Path.Combine(Path.GetTempPath(), "cdc-" + Guid.NewGuid().ToString("N"));
    private readonly Form form = new Form();
    private readonly TMLMapView view = new TMLMapView();
    private readonly TMLMapLegendService service;
    private readonly CuttingDesignerControler controler = new CuttingDesignerControler();

    public CuttingDesignerControlerTests(CuttingDesignerChain chain)
    {
        this.chain = chain;
        Directory.CreateDirectory(dir);
        // Every file of each layer sits flat in the fixture directory, so copying the top level is
        // enough for the layers to open from the copy.
        foreach (string f in Directory.GetFiles(chain.Dir))
            File.Copy(f, Path.Combine(dir, Path.GetFileName(f)));
        form.ClientSize = new Size(600, 400);
        view.Dock = DockStyle.Fill;
        form.Controls.Add(view);
        form.Controls.Add(controler);
        form.Show();
        view.Initialize();
        service = new TMLMapLegendService(view, new MapLegendControl(), TMLLayerType.Vector);
        controler.MapView = view;
        controler.BaseManager = chain.Db;
        controler.ForestDist = 1;
        controler.MapLegendService = service;
        controler.GeoUndo = new EditGeoUndo();
    }

    public void Dispose()
    {
        form.Close();
        Directory.Delete(dir, true);
    }

    private TMLVectorLayerBase Open(string name)
    {
        service.AddVectorLayer(Path.Combine(dir, name));
        // The layer just added is the last one. It is made active and zoomed to full extent so
        // every shape is on screen for ScreenPoint, and the controler is told its name.
        int index = view.Map.GetVectorLayersCount() - 1;
        view.Map.SetActiveLayerIndex(index);
        view.Map.SetExtent(view.Map.GetFullExtent());
        controler.SetActiveLayer(name);
        return view.Map.GetVectorLayer(index);
    }

    /// <summary>
    /// The first child control is taken to be the toolbar, and buttons are looked up by their Name
    /// key.
    /// </summary>
    private void Click(string button)
    {
        ((ToolStrip)controler.Controls[0]).Items[button].PerformClick();
    }

    /// <summary>
    /// Uses the centre of the shape's bounding box. For a concave polygon or a bent line that point
    /// can fall off the shape itself.
    /// </summary>
    private Point ScreenPoint(TMLGGeometry shape)
    {
        double xMin, yMin, xMax, yMax;
        shape.GetExtent(out xMin, out yMin, out xMax, out yMax);
        return ScreenPoint(new TMLRectangle(xMin, yMin, xMax, yMax).Center);
    }

    private Point ScreenPoint(TMLPoint real)
    {
        TMLPoint p = view.Map.RealToScreenPoint(real);
        // Fractional screen coordinates are truncated to whole pixels.
        return new Point((int)p.X, (int)p.Y);
    }

    private void ClickMap(Point p)
    {
        // Down and up at the same point make a click with no drag.
        view.MapTool.MouseDown(p);
        view.MapTool.MouseUp(p);
    }

    [Fact]
    public void LayerWizardOnOddzPolAddsOstPol()
    {
        List<string> added = null;
        controler.CuttingDesignerForceAddLayerEvent += delegate(object s, CuttingDesignerForceAddLayerEventArgs e) { added = e.Path; };
        // RunLayerWizard blocks in modal dialogs. The timer ticks inside their message loop and
        // presses the accept button of every modal form open at that moment.
        Timer timer = new Timer();
        timer.Interval = 100;
        timer.Tick += delegate
        {
            // ToList takes a snapshot, because accepting a form closes it and changes OpenForms
            // during the loop.
            foreach (Form f in Application.OpenForms.Cast<Form>().Where(f => f.Modal).ToList())
                f.AcceptButton.PerformClick();
        };
        timer.Start();
        // The existing output is removed, so the final existence check proves the wizard wrote it
        // again.
        File.Delete(Path.Combine(dir, "ost_pol.shp"));
        controler.RunLayerWizard("oddz_pol.shp", Path.Combine(dir, "oddz_pol.shp"), -1);
        timer.Dispose();
        // Waits up to 600 × 50 ms = 30 s for the event, pumping messages so that posted work can
        // run.
        for (int i = 0; i < 600 && added == null; i++)
        {
            Application.DoEvents();
            System.Threading.Thread.Sleep(50);
        }
        // The event must report exactly one path, the new layer in this test's directory.
        Assert.Equal(new[] { Path.Combine(dir, "ost_pol.shp") }, added);
        Assert.True(File.Exists(Path.Combine(dir, "ost_pol.shp")));
    }

    [Fact]
    public void SelectToolReportsSelectedOstep()
    {
        TMLVectorLayerBase ostPol = Open("ost_pol.shp");
        string layer = null;
        int count = -1;
        controler.AfterSelectionMessage += delegate(string name, int selCount) { layer = name; count = selCount; };
        Click("selectButton");
        // With the select tool, one click at the first shape's centre must select one object on
        // ost_pol.shp.
        ClickMap(ScreenPoint(ostPol.GetShape(0)));
        Assert.Equal("ost_pol.shp", layer);
        Assert.Equal(1, count);
    }

    [Fact]
    public void StatusToolFlipsStripStatus()
    {
        TMLVectorLayerBase pasZreb = Open("pas_zreb.shp");
        int status = pasZreb.FindFieldIndex("STATUS");
        int before = pasZreb.ReadIntegerAttribute(2, status);
        CuttingDesignerChangeStatusEventArgs change = null;
        controler.CuttingDesignerChangeStatusEvent += delegate(object s, CuttingDesignerChangeStatusEventArgs e) { change = e; };
        Click("statusButton");
        Point p = ScreenPoint(pasZreb.GetShape(2));
        // OnMouseUp is protected, so reflection raises it on the drawing box with a left click at
        // p, where the status tool acts.
        typeof(Control).GetMethod("OnMouseUp", BindingFlags.NonPublic | BindingFlags.Instance)
            .Invoke(view.DrawPictureBox, new object[] { new MouseEventArgs(MouseButtons.Left, 1, p.X, p.Y, 0) });
        // STATUS flips between 0 and 1, so 0 becomes 1 and 1 becomes 0. The event names the layer
        // in upper case.
        Assert.Equal(1 - before, pasZreb.ReadIntegerAttribute(2, status));
        Assert.Equal("PAS_ZREB.SHP", change.LayerName);
        Assert.Equal(2, change.ObjectIndex);
        Assert.Equal(1 - before, change.NewStatus);
    }

    [Fact]
    public void EditedLineIsSavedAndOnlyEditButtonStaysPressed()
    {
        // Kierunek cięć (ost_lin) to linia z dwóch punktów: kontrola trzech punktów przy zapisie dotyczy
        // tylko wielokątów. Narzędzie przesuwania punktów edytuje wielokąty, więc punkt linii zmienia się
        // w edytowanym kształcie; ewentualny komunikat odmowy zamyka zegar.
        string path = Path.Combine(dir, "ost_lin.shp");
        TMLVectorLayerBase layer = Open("ost_lin.shp");
        TMLPoint vertex = layer.GetShape(0).GetPointCoords(0, 0);
        Click("selectButton");
        ClickMap(ScreenPoint(layer.GetShape(0)));
        Click("editPointsButton");
        ToolStrip tools = (ToolStrip)controler.Controls[0];
        // After pressing select then edit, only the edit button stays checked.
        Assert.Equal(new[] { false, true }, new[] { ((ToolStripButton)tools.Items["selectButton"]).Checked, ((ToolStripButton)tools.Items["editPointsButton"]).Checked });
        // Moves the line's first vertex 10 map units along X in the edited shape.
        layer.GetEditableShape().SetPointCoords(0, 0, new TMLPoint(vertex.X + 10, vertex.Y));
        Timer timer = new Timer { Interval = 100 };
        // This timer closes any modal message instead of accepting it.
        timer.Tick += delegate { foreach (Form f in Application.OpenForms.Cast<Form>().Where(f => f.Modal).ToList()) f.Close(); };
        timer.Start();
        Click("saveButton");
        timer.Dispose();
        // The X coordinate is read back from the file itself, not from the layer in memory, and
        // compared to 6 decimal places.
        Assert.Equal(vertex.X + 10, FirstX(path), 6);
    }

    private static double FirstX(string path)
    {
        GISShapeLib lib = new GISShapeLib();
        // Opens the shapefile read-only, takes X of the first point of object 0, and closes the
        // handle.
        SHPHandle shp = lib.SHPOpen(path, FileMode.Open, FileAccess.Read);
        double x = lib.SHPReadObject(shp, 0).padfX[0];
        lib.SHPClose(shp);
        return x;
    }
}
