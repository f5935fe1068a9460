/*
 * Builds a window like the main one, with a map view, a legend, a toolbar and a legend service,
 * and loads a copy of the sample shapefile into it. Each test then drives the real controls by
 * calling their protected event methods through reflection. Modal dialogs are handled by a timer
 * that waits for the named form and acts on it while ShowDialog blocks. xUnit creates a new
 * instance for every test, so each test gets a fresh form and a fresh file copy, and Dispose tears
 * them down and rethrows any error raised inside a dialog action.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using TalvaVo.MapLegend.Control;
using TalvaVo.MapLegend.Core;
using TalvaVo.TML;
using TalvaVo.TML.MapLegendProvider;
using TalvaVo.TML.Windows;
using TalvaVo.TML.Windows.Forms;
using Xunit;

// Okno mapy jak w MainForm: widok mapy, legenda, pasek narzędzi i usługa legendy na sample/o_podst.shp
// (6 prostokątów 200-250 m x 400 m od x=500000, pola ID i ADR_FOR).
public class MapControlsTests : IDisposable
{
    /// <summary>
    /// The client size of 640x420 matches the bitmap that the icon test renders the map into, so
    /// screen points from RealToScreenPoint fall inside that bitmap.
    /// </summary>
    readonly Form form = new Form { ClientSize = new Size(640, 420) };
    readonly TMLMapView mapView = new TMLMapView { Dock = DockStyle.Fill };
    readonly MapLegendControl legend = new MapLegendControl { Dock = DockStyle.Left, Width = 160 };
    readonly TMLMapViewToolBar toolBar = new TMLMapViewToolBar { Dock = DockStyle.Top };
    readonly TMLMapLegendService service;
    readonly TMLVectorLayerShapefile layer;
    /// <summary>
    /// Set by the timer handler in WhenShown when an action throws. The exception cannot escape a
    /// modal loop, so it is kept here and thrown from Dispose.
    /// </summary>
    Exception actionError;

    public MapControlsTests()
    {
        // A directory with a unique name per instance, so tests that move shapes or change
        // renderers never write to the sample files or to another test's copy.
        string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
        Directory.CreateDirectory(dir);
        // Resolves the sample folder five directories above the test assembly. CodeBase is a file
        // URI, so it is converted with Uri.LocalPath before the path is combined.
        string sample = Path.GetFullPath(Path.Combine(Path.GetDirectoryName(new Uri(typeof(MapControlsTests).Assembly.CodeBase).LocalPath),
            "..", "..", "..", "..", "..", "sample"));
        // A shapefile needs its geometry (.shp), index (.shx) and attribute (.dbf) files together,
        // so all three are copied.
        foreach (string ext in new[] { ".shp", ".shx", ".dbf" })
            File.Copy(Path.Combine(sample, "o_podst" + ext), Path.Combine(dir, "o_podst" + ext));

        form.Controls.AddRange(new Control[] { mapView, legend, toolBar });
        form.Show();
        mapView.Initialize();
        toolBar.MapView = mapView;
        toolBar.MapExtentExplorer = new TMLMapExtentExplorer { MapView = mapView };
        toolBar.LayerInfoViewer = new TMLLayerInfoViewer { MapView = mapView };
        // The service keeps the map view and the legend in step. AddVectorLayer puts the file into
        // both, so vector layer 0 and legend layer 0 are the same shapefile.
        service = new TMLMapLegendService(mapView, legend, TMLLayerType.Vector);
        service.AddVectorLayer(Path.Combine(dir, "o_podst.shp"));
        layer = (TMLVectorLayerShapefile)mapView.Map.GetVectorLayer(0);
    }

    public void Dispose()
    {
        // The service is released before the form that owns the controls it is attached to.
        service.Dispose();
        form.Dispose();
        // Thrown only after the form has been disposed, so a failed dialog action still fails the
        // test without leaving windows open.
        if (actionError != null)
            throw actionError;
    }

    static T Find<T>(Control root, string name) where T : Control
    {
        // Searches the whole control tree. Single fails the test when the name is missing or
        // appears more than once.
        return (T)root.Controls.Find(name, true).Single();
    }

    // Wywołuje chronioną metodę kontrolki (np. OnMouseDown), jak robi to pętla komunikatów po kliknięciu.
    static void Raise(Control control, string method, EventArgs e)
    {
        // Looks the method up by the exact runtime type of the argument. For example,
        // MouseEventArgs selects OnMouseDown(MouseEventArgs) and ToolBarButtonClickEventArgs
        // selects OnButtonClick.
        control.GetType().GetMethod(method, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic,
            null, new[] { e.GetType() }, null).Invoke(control, new object[] { e });
    }

    // Okna modalne: zegar czeka, aż formularz o danej nazwie się pokaże, i wykonuje na nim akcję
    // (błąd akcji zamyka okno zamiast zawiesić pętlę modalną; zgłasza go Dispose).
    void WhenShown(string formName, Action<Form> act)
    {
        // A Windows Forms timer ticks on the UI thread, and it keeps ticking while ShowDialog runs
        // its modal message loop. That is what lets the action run on an open dialog.
        Timer timer = new Timer { Interval = 50 };
        timer.Tick += (s, e) =>
        {
            // LastOrDefault takes the most recently opened visible form with that name, so a
            // nested WhenShown finds the inner dialog while the outer one is still open.
            Form f = Application.OpenForms.Cast<Form>().LastOrDefault(x => x.Name == formName && x.Visible);
            if (f == null)
                return;
            // Stopped and disposed before the action runs, so the action runs exactly once even if
            // it opens another modal dialog that pumps messages.
            timer.Stop();
            timer.Dispose();
            // Closing the form on error ends the modal loop. ShowDialog then returns Cancel
            // instead of hanging the test.
            try { act(f); }
            catch (Exception ex) { actionError = ex; f.Close(); }
        };
        timer.Start();
    }

    // Przycisk paska wybierany po numerze obrazka (0 strzałka, 2 powiększ, 5 pełny zasięg, 6 identyfikacja).
    void ClickToolBar(int imageIndex)
    {
        ToolBar bar = toolBar.Controls.OfType<ToolBar>().Single();
        ToolBarButton button = bar.Buttons.Cast<ToolBarButton>().Single(b => b.ImageIndex == imageIndex);
        // Reflection would click a disabled button too, so the test checks it is enabled to
        // confirm the toolbar would accept a real click.
        Assert.True(button.Enabled);
        Raise(bar, "OnButtonClick", new ToolBarButtonClickEventArgs(button));
    }

    void ClickMap(double x, double y)
    {
        // Map coordinates are converted to screen pixels. The cast to int truncates any fractional
        // pixel.
        TMLPoint p = mapView.Map.RealToScreenPoint(x, y);
        // A press followed by a release at the same pixel is what a single left click raises.
        Raise(mapView.DrawPictureBox, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, (int)p.X, (int)p.Y, 0));
        Raise(mapView.DrawPictureBox, "OnMouseUp", new MouseEventArgs(MouseButtons.Left, 1, (int)p.X, (int)p.Y, 0));
    }

    [Fact]
    public void ServiceAddsShapefileToMapAndLegend()
    {
        VectorLayer legendLayer = (VectorLayer)legend.Layers[0];
        Assert.Equal(new[] { 1, 1 }, new[] { mapView.Map.GetVectorLayersCount(), (int)legend.Layers.Count });
        Assert.Equal("o_podst.shp", legendLayer.LayerName);
        Assert.Equal(MapLegendShapeType.PolygonShape, legendLayer.ShapeType);
        Assert.Equal(new[] { "ID", "ADR_FOR" }, new[] { legendLayer.Fields[0].FieldName, legendLayer.Fields[1].FieldName });
        // Losowy kolor warstwy mapy trafia do symbolu legendy; pierwsza warstwa ustawia pełny zasięg mapy.
        Assert.Equal(((TMLPolygonSymbol)layer.GetVectorRenderer().GetDefaultSymbol()).FillColor.ToArgb(), legendLayer.Symbol.Color.ToArgb());
        // After the first layer is added, the visible extent must contain the whole full extent on
        // all four sides.
        TMLRectangle full = mapView.Map.GetFullExtent(), view = mapView.Map.GetExtent();
        Assert.True(view.XMin <= full.XMin && view.XMax >= full.XMax && view.YMin <= full.YMin && view.YMax >= full.YMax);
    }

    [Fact]
    public void LegendValueRendererReachesMapLayer()
    {
        // Dwuklik na symbolu warstwy w legendzie otwiera MapLegendEditor: rysowanie "Wartości" wg ADR_FOR.
        TreeView tree = legend.Controls.OfType<TreeView>().Single();
        // The child node is the layer's symbol, which is the node a double-click opens the legend
        // editor from.
        tree.SelectedNode = tree.Nodes[0].Nodes[0];
        WhenShown("MapLegendEditor", f =>
        {
            Find<RadioButton>(f, "rbRendValue").Checked = true;
            // Index 2 of the field list is expected to be ADR_FOR, which the GetFieldName
            // assertion below confirms.
            Find<ComboBox>(f, "cboImgValueField").SelectedIndex = 2;
            Find<Button>(f, "btnValueGenerate").PerformClick();
            Find<Button>(f, "buttonOK").PerformClick();
        });
        // Raised after WhenShown is armed, because the double-click opens the editor modally and
        // returns only after the action has pressed OK.
        Raise(tree, "OnDoubleClick", EventArgs.Empty);

        ValueRenderer legendRenderer = (ValueRenderer)((VectorLayer)legend.Layers[0]).Renderers[0];
        TMLVectorUniqueRenderer mapRenderer = (TMLVectorUniqueRenderer)layer.GetVectorRenderer();
        Assert.Equal("ADR_FOR", mapRenderer.GetFieldName());
        // Six entries, one per shape, which means each of the six rectangles has a different
        // ADR_FOR value.
        Assert.Equal(6, mapRenderer.GetCount());
        // Comparing the last entry checks that the legend and the map layer agree on both the
        // order and the colour of the values.
        Assert.Equal(legendRenderer.Values[5].Value, mapRenderer.GetKeyAsAnsi(5));
        Assert.Equal(legendRenderer.Values[5].Symbol.Color.ToArgb(), ((TMLPolygonSymbol)mapRenderer.GetSymbol(5)).FillColor.ToArgb());
    }

    [Fact]
    public void LegendIconClickTogglesLayerVisibilityOnce()
    {
        // Jedno kliknięcie ikony widoczności niezaznaczonej warstwy: zaznacza węzeł i raz przełącza widoczność.
        TreeView tree = legend.Controls.OfType<TreeView>().Single();
        int raised = 0;
        legend.LayerVisibleChanged += (s, e) => raised++;
        Rectangle node = tree.Nodes[0].Bounds;
        // The point lies to the left of the node's text bounds, where the tree draws the
        // visibility icon.
        MouseEventArgs icon = new MouseEventArgs(MouseButtons.Left, 1, node.Left - 24, node.Top + 7, 0);
        Raise(tree, "OnMouseDown", icon);
        Raise(tree, "OnMouseUp", icon);
        // The full click sequence is raised. A count of 1 shows that visibility is switched once,
        // not by both the mouse-up and the click handlers.
        Raise(tree, "OnClick", EventArgs.Empty);
        Assert.Equal(new object[] { false, false, 1 }, new object[] { legend.Layers[0].Visible, layer.GetVisible(), raised });
    }

    [Fact]
    public void LegendSymbolImagesDrawTheChosenHatchAndDashStyles()
    {
        // Obrazki symboli legendy w komórce 32x32 na białym tle: ukośne wypełnienie nie ma poziomych linii
        // kratki, kratka je ma; linia kreska-kropka to zygzak (0,16)-(16,8)-(16,24)-(32,16) piórem DashDot.
        SymbolImageGenerator generator = new SymbolImageGenerator(32, 32, Color.White);
        // Scans the inner square from 5 to 26 on both axes, so the 32x32 cell's border is skipped.
        // The function is true when some row is black across the whole span.
        Func<short, bool> hatchHasFullRow = style =>
        {
            Bitmap fill = (Bitmap)generator.GenerateImage(new FillSymbol { Style = style, Color = Color.Black, Outline = false });
            // A cross hatch contains horizontal lines, so some row is fully black. A backward
            // diagonal crosses each row at only a few pixels, so no row is full.
            return Enumerable.Range(5, 22).Any(y => Enumerable.Range(5, 22).All(x => fill.GetPixel(x, y).ToArgb() == Color.Black.ToArgb()));
        };
        Assert.False(hatchHasFullRow(FillSymbolType.BDIAGONAL));
        Assert.True(hatchHasFullRow(FillSymbolType.CROSS));

        Bitmap line = (Bitmap)generator.GenerateImage(new LineSymbol { Style = LineSymbolType.DASHDOT, Color = Color.Black });
        Bitmap expected = new Bitmap(32, 32, System.Drawing.Imaging.PixelFormat.Format32bppRgb);
        using (Graphics g = Graphics.FromImage(expected))
        using (Pen pen = new Pen(Color.Black, 1) { DashStyle = System.Drawing.Drawing2D.DashStyle.DashDot })
        {
            g.Clear(Color.White);
            g.DrawLines(pen, new[] { new Point(0, 16), new Point(16, 8), new Point(16, 24), new Point(32, 16) });
        }
        // Walks every pixel by index: x is i % 32 and y is i / 32. For example, i = 33 is pixel
        // (1, 1).
        Assert.All(Enumerable.Range(0, 32 * 32), i => Assert.Equal(expected.GetPixel(i % 32, i / 32), line.GetPixel(i % 32, i / 32)));
    }

    [Fact]
    public void MoveToolSecondDragMovesShapeOnlyByItsOwnOffset()
    {
        // Narzędzie przesuwania zaznaczonego kształtu: dwa przeciągnięcia (20 i 10 pikseli w prawo), każde zapisane.
        mapView.Map.SetActiveLayerIndex(0);
        double xMin = layer.GetShape(0).Extent.XMin;
        // The width of one screen pixel in map units, taken as the difference between the map x of
        // screen x = 1 and screen x = 0.
        double pixel = mapView.Map.ScreenToRealPoint(1, 0).X - mapView.Map.ScreenToRealPoint(0, 0).X;
        MapToolEditMoveObject tool = new MapToolEditMoveObject(mapView);
        foreach (int dx in new[] { 20, 10 })
        {
            layer.AddSelection(0);
            tool.MouseDown(new Point(300, 200));
            tool.MouseMove(new Point(300 + dx, 200));
            tool.MouseUp(new Point(300 + dx, 200));
            Assert.True(tool.SaveChanges());
        }
        // The expected shift is 20 + 10 = 30 pixels. If the second drag reapplied the first
        // offset, the shape would end up 50 pixels from its start.
        Assert.Equal(xMin + 30 * pixel, layer.GetShape(0).Extent.XMin, 3);
    }

    [Fact]
    public void ToolBarPanZoomInAndFullExtentChangeMapExtent()
    {
        // The extent set by the service when the layer was loaded, which the full-extent button
        // must restore later.
        TMLRectangle full = mapView.MapExtent;
        // Przesuwanie: po naciśnięciu obrazek przesuwania zakrywa mapę i to on dostaje ruch i puszczenie myszy.
        ClickToolBar(1);
        TMLPoint start = mapView.Map.RealToScreenPoint(500600, 600200);
        Raise(mapView.DrawPictureBox, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, (int)start.X, (int)start.Y, 0));
        // While a pan is in progress the drawing box is replaced by the pan picture, so the only
        // visible PictureBox is the one that receives the rest of the drag.
        PictureBox pan = mapView.Controls.OfType<PictureBox>().Single(b => b.Visible);
        // Mouse coordinates are relative to the pan picture, so its offset is subtracted from the
        // target point 40 pixels right and 20 pixels down.
        Raise(pan, "OnMouseMove", new MouseEventArgs(MouseButtons.Left, 0, (int)start.X + 40 - pan.Left, (int)start.Y + 20 - pan.Top, 0));
        Raise(pan, "OnMouseUp", new MouseEventArgs(MouseButtons.Left, 1, (int)start.X + 40 - pan.Left, (int)start.Y + 20 - pan.Top, 0));
        TMLPoint moved = mapView.Map.RealToScreenPoint(500600, 600200);
        // After the pan, the map point that was under the cursor must sit 40 and 20 pixels further
        // on, rounded to whole pixels.
        Assert.Equal(new[] { (int)start.X + 40, (int)start.Y + 20 }, new[] { (int)Math.Round(moved.X), (int)Math.Round(moved.Y) });
        Assert.True(mapView.DrawPictureBox.Visible);

        ClickToolBar(2);
        ClickMap(500600, 600200);
        // One zoom-in click halves the extent width, compared to three decimal places.
        Assert.Equal(full.Width / 2, mapView.MapExtent.Width, 3);

        ClickToolBar(5);
        Assert.Equal(full, mapView.MapExtent);
    }

    [Fact]
    public void IdentifyWindowListsFieldsOfClickedShape()
    {
        // Zaznaczenie warstwy w legendzie czyni ją aktywną warstwą mapy; "?" włącza identyfikację.
        TreeView tree = legend.Controls.OfType<TreeView>().Single();
        tree.SelectedNode = tree.Nodes[0];
        ClickToolBar(6);
        ClickMap(500300, 600200);

        // The identify window is not modal, since ClickMap has already returned, so it is found
        // directly among the open forms without WhenShown.
        Form info = Application.OpenForms.Cast<Form>().Single(f => f.Name == "TMLLayerRecordInfoForm");
        ListView attributes = Find<ListView>(info, "attributesListView");
        Assert.Equal("1", Find<TextBox>(info, "recordIdTextBox").Text);
        Assert.Equal(new[] { "ID", "2", "ADR_FOR", "01-23-1-01-1     -b   -00" }, attributes.Items.Cast<ListViewItem>()
            .SelectMany(i => new[] { i.Text, i.SubItems[1].Text }).ToArray());
    }

    [Fact]
    public void VectorRendererDialogEditsSymbolOfRendererValue()
    {
        // Jak ForestMaps: renderer unikalnych wartości ustawiony w kodzie, potem edycja w oknie.
        TMLVectorUniqueRenderer renderer = layer.CreateVectorUniqueRenderer("ADR_FOR");
        renderer.AddSymbol("01-23-1-01-1     -a   -00", TMLSymbolType.Polygon);
        string[] rows = null;
        // The inner WhenShown is armed inside the outer action before the double-click opens the
        // symbol editor. The close button is pressed only after that editor has returned.
        WhenShown("TMLVectorRendererEditForm", f =>
        {
            ListView list = Find<ListView>(f, "rendererSymbolsListView");
            rows = list.Items.Cast<ListViewItem>().Select(i => i.Text).ToArray();
            list.Items[0].Selected = true;
            WhenShown("TMLLineSymbolEditForm", s =>
            {
                Find<ColorChangeButton>(s, "fillColorChangeButton").Color = Color.Red;
                Find<Button>(s, "okButton").PerformClick();
            });
            Raise(list, "OnDoubleClick", EventArgs.Empty);
            Find<Button>(f, "closeButton").PerformClick();
        });

        // ShowDialog blocks until the timer's action presses the close button. If the action
        // fails, the form is closed, the result is not OK, and the assertion fails.
        Assert.Equal(DialogResult.OK, new TMLVectorRendererEditDialog { VectorLayer = layer }.ShowDialog(form));
        // The list shows the renderer value in single quotes.
        Assert.Equal(new[] { "'01-23-1-01-1     -a   -00'" }, rows);
        Assert.Equal(Color.Red.ToArgb(), ((TMLPolygonSymbol)((TMLVectorUniqueRenderer)layer.GetVectorRenderer()).GetSymbol(0)).FillColor.ToArgb());
    }

    [Fact]
    public void LabelRendererDialogAppliesSettingsToLayer()
    {
        layer.CreateLabelRenderer("ADR_FOR");
        string field = null;
        WhenShown("TMLLabelRendererEditForm", f =>
        {
            field = Find<Label>(f, "fieldNameLabel").Text;
            Find<CheckBox>(f, "showLabelCheckBox").Checked = true;
            Find<ColorChangeButton>(f, "labelColorChangeButton").Color = Color.Blue;
            Find<NumericUpDown>(f, "referenceScaleNumericUpDown").Value = 5000;
            Find<Button>(f, "okButton").PerformClick();
        });

        Assert.Equal(DialogResult.OK, new TMLLabelRendererEditDialog { VectorLayer = layer }.ShowDialog(form));
        TMLLabelRenderer labels = layer.GetLabelRenderer();
        Assert.Equal("ADR_FOR", field);
        Assert.True(labels.ShowLabel);
        Assert.Equal(Color.Blue.ToArgb(), labels.LabelColor.ToArgb());
        Assert.Equal(5000, labels.RefScale);
    }

    [Fact]
    public void SymbolDialogAppliesLineSettingsToLayerSymbol()
    {
        // Starts as true, so the assertion below passes only if the action actually ran and saw
        // the point group hidden for a polygon symbol.
        bool pointGroupShown = true;
        WhenShown("TMLLineSymbolEditForm", f =>
        {
            pointGroupShown = Find<GroupBox>(f, "pointGroupBox").Visible;
            // Index 2 of the style list is expected to give the Dash style checked below.
            Find<ComboBox>(f, "lineStyleComboBox").SelectedIndex = 2;
            Find<NumericUpDown>(f, "lineWidthNumericUpDown").Value = 3;
            Find<ColorChangeButton>(f, "lineColorChangeButton").Color = Color.Green;
            Find<Button>(f, "okButton").PerformClick();
        });

        // The dialog edits the layer's own default symbol. Reading it back through the renderer
        // shows whether the changes reached the layer.
        TMLSymbolEditDialog dialog = new TMLSymbolEditDialog { Symbol = layer.GetVectorRenderer().GetDefaultSymbol() };
        Assert.Equal(DialogResult.OK, dialog.ShowDialog(form));
        TMLPolygonSymbol symbol = (TMLPolygonSymbol)layer.GetVectorRenderer().GetDefaultSymbol();
        Assert.False(pointGroupShown);
        Assert.Equal(new object[] { TMLSymbolLineStyle.Dash, 3, Color.Green.ToArgb() },
            new object[] { symbol.LineStyle, symbol.LineWidth, symbol.LineColor.ToArgb() });
    }

    [Fact]
    public void IconSymbolDialogSetsIconDrawnOnPointLayer()
    {
        // Ikona: czerwony obrazek 8x8 zapisany jako .png; warstwa punktowa z jednym punktem i symbolem ikony.
        string png = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".png");
        // A plain red 8x8 image, so any pixel drawn from the icon can be recognised by its colour
        // alone.
        using (Bitmap icon = new Bitmap(8, 8))
        {
            using (Graphics g = Graphics.FromImage(icon))
                g.Clear(Color.Red);
            icon.Save(png, System.Drawing.Imaging.ImageFormat.Png);
        }
        TMLVectorLayerMemory points = mapView.Map.AddVectorLayerMemory(TMLGGeometryType.Point);
        points.AddNewShape().AddPart(new TMLPoint(500300, 600200));
        // Commits the new point so the layer draws it.
        points.UpdateShape();
        TMLSymbol symbol = points.GetVectorRenderer().CreateDefaultSymbol(TMLSymbolType.Icon);
        // Plik wybrany w oknie trafia na listę ścieżek i zostaje zaznaczony (jak po "..." i OpenFileDialog).
        WhenShown("TMLIconSymbolEditForm", f =>
        {
            ComboBox paths = Find<ComboBox>(f, "iconFilePathComboBox");
            // Putting the path straight into the list stands in for choosing a file in the
            // open-file dialog.
            paths.Items.Insert(0, png);
            paths.SelectedItem = png;
            Find<Button>(f, "okButton").PerformClick();
        });

        Assert.Equal(DialogResult.OK, new TMLSymbolEditDialog { Symbol = symbol }.ShowDialog(form));
        Assert.Equal(png, ((TMLIconSymbol)points.GetVectorRenderer().GetDefaultSymbol()).IconFilePath);
        using (Bitmap bmp = new Bitmap(640, 420))
        {
            // Renders the whole map into a bitmap the size of the form's client area.
            mapView.Map.DrawBitmapOnBitmap(bmp, 0, 0);
            TMLPoint p = mapView.Map.RealToScreenPoint(500300, 600200);
            // The sampled pixel is 3 pixels right of and 3 pixels above the point, which is
            // expected to fall inside the 8x8 icon drawn there.
            Assert.Equal(Color.Red.ToArgb(), bmp.GetPixel((int)p.X + 3, (int)p.Y - 3).ToArgb());
        }
    }
}
