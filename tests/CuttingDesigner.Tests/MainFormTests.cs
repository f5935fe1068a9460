/*
 * Runs MainForm as the program start does, with the shared database connection and a configuration
 * file in a fresh temporary directory, and clicks menu items found by name. A WinForms timer
 * checks the topmost modal form every 100 ms and offers it to the replaceable answer function. If
 * answer declines, the forest-district picker gets its first entry accepted and any other dialog
 * is logged to messages and cancelled. Tests set answer before clicking the menu that opens a
 * dialog. Pump keeps the message loop running until a condition holds and reports the logged
 * dialogs and current layers when it fails.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using CuttingDesigner;
using CuttingDesigner.Forms;
using TalvaVo.Configuration;
using TalvaVo.Configuration.IO;
using TalvaVo.DBManager;
using TalvaVo.TML;
using TalvaVo.TML.Windows;
using Xunit;

/// <summary>
/// Okno główne uruchomione jak w Program.Main (baza i konfiguracja z okna logowania), z menu klikanymi
/// jak przez użytkownika; okna modalne odpowiada funkcja answer.
/// </summary>
public class MainFormTests : IDisposable
{
    private readonly string dir = Path.Combine(Path.GetTempPath(), "mf-" + Guid.NewGuid().ToString("N"));
    private readonly string configFile;
    private readonly DBMBaseManager db = new DBMOleAccessManager("las.mdb");
    /// <summary>
    /// A Forms timer ticks through the message loop, and a modal dialog runs its own loop, so the
    /// handler still fires while ShowDialog blocks the test code.
    /// </summary>
    private readonly Timer timer = new Timer();
    /// <summary>
    /// The default declines every form, which leaves the district picker and the logging branch to
    /// handle it.
    /// </summary>
    private Func<Form, bool> answer = f => false;
    private MainForm form;
    private readonly List<string> messages = new List<string>();

    public MainFormTests()
    {
        Directory.CreateDirectory(dir);
        configFile = Path.Combine(dir, "TAKSATOR.cfg.xml");
        db.Connection.Open();
        timer.Interval = 100;
        timer.Tick += delegate
        {
            // Odpowiada tylko najwyższe okno modalne (komunikat nad oknem kreatora).
            foreach (Form f in Application.OpenForms.Cast<Form>().Where(f => f.Modal).Reverse().Take(1).ToList())
                if (answer(f))
                    continue;
                else if (f is ForestDistrictForm)
                {
                    // Picks the first district in the list, then accepts.
                    FirstList(f).SelectedIndex = 0;
                    f.AcceptButton.PerformClick();
                }
                else
                {
                    // Nieoczekiwane okno (komunikat): zapamiętane i zamknięte.
                    messages.Add(f.Text + ": " + string.Join(" ", f.Controls.Cast<Control>().Select(c => c.Text)));
                    // Setting DialogResult on a modal form closes it, so the blocked caller
                    // continues.
                    f.DialogResult = DialogResult.Cancel;
                }
        };
        timer.Start();
    }

    /// <summary>
    /// Searches the control tree depth-first and returns the first ListBox, or null if there is
    /// none.
    /// </summary>
    private static ListBox FirstList(Control c)
    {
        foreach (Control child in c.Controls)
        {
            ListBox list = child as ListBox ?? FirstList(child);
            if (list != null)
                return list;
        }
        return null;
    }

    public void Dispose()
    {
        timer.Dispose();
        // Closes the form if the test left it open, before the directory holding its configuration
        // is deleted.
        if (form != null && !form.IsDisposed)
            form.Close();
        Directory.Delete(dir, true);
    }

    private void Start()
    {
        // The configuration file lives in this test's directory, so a new test starts without
        // saved settings, while a second Start in the same test reads what the first one saved.
        ConfigurationBase config = ApplicationConfiguration.InitConfig(new XMLConfigurationIO(configFile));
        config.Read();
        form = new MainForm();
        form.BaseManager = db;
        form.ConfigSection = config.InitSection("Baza", "");
        form.Show();
        // The title contains the district string once the timer has answered the district picker.
        Pump(() => form.Text.Contains("01-23-1"));
    }

    private void Pump(Func<bool> done)
    {
        // At most 1200 rounds with a 25 ms sleep each, roughly 30 s, before the final assert
        // fails.
        for (int i = 0; i < 1200 && !done(); i++)
        {
            Application.DoEvents();
            System.Threading.Thread.Sleep(25);
        }
        Assert.True(done(), string.Join("\n", messages) + "\nwarstwy: " + string.Join(", ", Layers()));
    }

    private void Menu(string name)
    {
        // An unknown name makes Find return null, and the click then throws.
        Find(form.MainMenuStrip.Items, name).PerformClick();
    }

    /// <summary>
    /// Searches menu items depth-first through their drop-downs; separators and other non-menu
    /// items are skipped.
    /// </summary>
    private static ToolStripMenuItem Find(ToolStripItemCollection items, string name)
    {
        foreach (ToolStripMenuItem item in items.OfType<ToolStripMenuItem>())
        {
            ToolStripMenuItem found = item.Name == name ? item : Find(item.DropDownItems, name);
            if (found != null)
                return found;
        }
        return null;
    }

    private TMLMapView View
    {
        // Searches all nested controls; if the map view is missing, the [0] index throws.
        get { return (TMLMapView)form.Controls.Find("tmlMapView", true)[0]; }
    }

    private TMLMap Map
    {
        get { return View.Map; }
    }

    /// <summary>
    /// Czeka, aż wczytanie warstw się skończy (okno odblokowane) z podaną liczbą warstw na mapie.
    /// </summary>
    private void WaitForLayers(int count)
    {
        Pump(() => View.Enabled && Layers().Count == count);
    }

    private List<string> Layers()
    {
        List<string> names = new List<string>();
        for (int i = 0; i < Map.GetVectorLayersCount(); i++)
            names.Add(Map.GetVectorLayer(i).GetName());
        return names;
    }

    /// <summary>
    /// Operacje - Generowanie warstw pochodnych z geometrii w bazie (bez o_podst na mapie).
    /// </summary>
    private void GenerateDerivedLayers()
    {
        // Only the database-geometry wizard is handled here: its four output paths are set to
        // files in the test directory and it is accepted. Other modal forms fall through to the
        // default handling.
        answer = f =>
        {
            DbGeomWizardForm wizard = f as DbGeomWizardForm;
            if (wizard == null)
                return false;
            wizard.WydzPol = Path.Combine(dir, "wydz_pol.shp");
            wizard.OddzPol = Path.Combine(dir, "oddz_pol.shp");
            wizard.OwPkt = Path.Combine(dir, "ow_pkt.shp");
            wizard.OdPkt = Path.Combine(dir, "od_pkt.shp");
            f.AcceptButton.PerformClick();
            return true;
        };
        Menu("oPodstToolStripMenuItem");
        // Waiting for exactly four layers also means a duplicated layer would keep Pump waiting
        // until it fails.
        WaitForLayers(4);
    }

    private void SelectInLegend(string name)
    {
        TreeView tree = form.Controls.Find("mapLegend", true)[0].Controls.OfType<TreeView>().Single();
        // Single throws unless exactly one top-level legend node has this text.
        tree.SelectedNode = tree.Nodes.Cast<TreeNode>().Single(n => n.Text == name);
    }

    private TMLVectorLayerBase Layer(string name)
    {
        // IndexOf gives -1 for a name that is not on the map.
        return Map.GetVectorLayer(Layers().IndexOf(name));
    }

    [Fact]
    public void DerivedLayersFromDatabaseAreLoadedAndOfferedAtNextStart()
    {
        Start();
        GenerateDerivedLayers();
        Assert.Equal(new[] { "wydz_pol.shp", "oddz_pol.shp", "ow_pkt.shp", "od_pkt.shp" }.OrderBy(n => n), Layers().OrderBy(n => n));
        // The second Start reuses the same configuration file and database.
        form.Close();

        List<string> offered = null;
        answer = f =>
        {
            LastLayersForm last = f as LastLayersForm;
            if (last == null)
                return false;
            offered = last.GetSelectionFiles();
            // Answering Yes loads the offered layers, so the wait below for four layers checks
            // that they were loaded.
            f.DialogResult = DialogResult.Yes;
            return true;
        };
        Start();
        WaitForLayers(4);
        Assert.Equal(4, offered.Count);
    }

    [Fact]
    public void DerivedLayersFromDatabaseSkipPlainPolygonAndKeepAttributesOnTheirShapes()
    {
        // Wydzielenie 11 jako POLYGON (kreator bierze tylko MULTIPOLYGON); zapis wszystkich wierszy
        // zachowuje kolejność odczytu, więc pominięty wiersz jest czytany pierwszy
        string geom = (string)db.Connection.ExecuteScalar("SELECT SUBAREA_GEOM FROM G_SUBAREA WHERE ARODES_INT_NUM = 11");
        string update = "UPDATE G_SUBAREA SET SUBAREA_GEOM = CASE WHEN ARODES_INT_NUM = 11 THEN '{0}' ELSE SUBAREA_GEOM END";
        db.Connection.ExecuteNonQuery(string.Format(update, geom.Replace("MULTIPOLYGON (((", "POLYGON ((").Replace(")))", "))")));
        try
        {
            Start();
            GenerateDerivedLayers();
            TMLVectorLayerBase wydzPol = Layer("wydz_pol.shp");
            int idOb = wydzPol.FindFieldIndex("ID_OB"), id = wydzPol.FindFieldIndex("ID_ADRES");
            IEnumerable<int> shapes = Enumerable.Range(0, wydzPol.GetShapesCount());
            // The four-argument Format call restores the original text in finally, so other tests
            // using las.mdb see the unchanged table.
            Assert.Equal(new[] { 1, 2, 3, 4, 5 }, shapes.Select(i => wydzPol.ReadIntegerAttribute(i, idOb)));
            Assert.Equal(new[] { 12, 13, 21, 22, 23 }, shapes.Select(i => wydzPol.ReadIntegerAttribute(i, id)).OrderBy(i => i));
        }
        finally
        {
            db.Connection.ExecuteNonQuery(string.Format(update, geom));
        }
    }

    [Fact]
    public void WizardAfterOstepStripMenuReplacesItsLayers()
    {
        Start();
        GenerateDerivedLayers();
        // Ostęp > pasy zrębowe bez zaznaczonego ostępu kończy się komunikatem (zamyka go zegar);
        // kolejny kreator zastępuje swoje warstwy na mapie zamiast dodawać je drugi raz.
        Menu("WydzBl2ToolStripMenuItem");
        // Files whose names contain an underscore (the generated layers) are deleted, so the
        // second wizard run writes them again.
        foreach (string file in Directory.GetFiles(dir, "*_*.*"))
            File.Delete(file);
        GenerateDerivedLayers();
        Assert.Equal(4, Layers().Distinct().Count());
    }

    [Fact]
    public void MapMenuMovesRemovesLayersAndClearsSelection()
    {
        Start();
        GenerateDerivedLayers();
        Layer("ow_pkt.shp").AddSelection(0);
        Menu("clearSelectionToolStripMenuItem");
        Assert.Equal(0, Layer("ow_pkt.shp").GetSelectionCount());

        SelectInLegend("wydz_pol.shp");
        int index = Layers().IndexOf("wydz_pol.shp");
        // Moving up raises the layer index by one; moving down brings it back.
        Menu("moveUpLayerToolStripMenuItem");
        Assert.Equal(index + 1, Layers().IndexOf("wydz_pol.shp"));
        Menu("moveDownLayerToolStripMenuItem");
        Assert.Equal(index, Layers().IndexOf("wydz_pol.shp"));

        SelectInLegend("oddz_pol.shp");
        Menu("removeLayerStripMenuItem");
        Assert.Equal(new[] { "od_pkt.shp", "ow_pkt.shp", "wydz_pol.shp" }, Layers().OrderBy(n => n));
        // The remove-all confirmation is a dialog titled "Pytanie", answered Yes; without this
        // answer the default handling would cancel it.
        answer = f =>
        {
            if (f.Text != "Pytanie")
                return false;
            f.DialogResult = DialogResult.Yes;
            return true;
        };
        Menu("removeAllLayersToolStripMenuItem");
        Assert.Empty(Layers());
    }

    [Fact]
    public void FindCompartmentZoomsToIt()
    {
        Start();
        GenerateDerivedLayers();
        answer = f =>
        {
            if (!(f is FindCompartmentForm))
                return false;
            // Enters compartment 2 and accepts.
            f.Controls.Find("compartmentTextBox", true)[0].Text = "2";
            f.AcceptButton.PerformClick();
            return true;
        };
        Menu("findCompToolStripMenuItem");

        TMLVectorLayerBase oddzPol = Layer("oddz_pol.shp");
        int adrLes = oddzPol.FindFieldIndex("ADR_LES");
        // Exactly one compartment's ADR_LES starts with this prefix, so Single fails if the layer
        // has none or several.
        int shape = Enumerable.Range(0, oddzPol.GetShapesCount()).Single(i => oddzPol.ReadStringAttribute(i, adrLes).StartsWith("01-23-1-01-2 "));
        double xMin, yMin, xMax, yMax;
        oddzPol.GetShape(shape).GetExtent(out xMin, out yMin, out xMax, out yMax);
        TMLRectangle view = Map.GetExtent();
        // The map view centre X must match the compartment extent centre X to whole units.
        Assert.Equal((xMin + xMax) / 2, view.Center.X, 0);
    }

    [Fact]
    public void ChosenForestDistrictSurvivesReactivation()
    {
        // Shown without a modal loop, so the timer ignores this dialog.
        using (ForestDistrictForm dialog = new ForestDistrictForm())
        {
            dialog.AddForestDistrict("01-23-1");
            dialog.AddForestDistrict("01-23-2");
            dialog.Show();
            FirstList(dialog).SelectedIndex = 1;
            // okno wyboru obrębu znów aktywne (np. po przełączeniu z innego okna)
            typeof(Form).GetMethod("OnActivated", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(dialog, new object[] { EventArgs.Empty });
            Assert.Equal("01-23-2", dialog.ForestDistrict);
        }
    }

    [Fact]
    public void AboutShowsProgramVersion()
    {
        Start();
        string text = null;
        answer = f =>
        {
            if (!(f is FormHelpAbout))
                return false;
            text = string.Join(" ", f.Controls.Cast<Control>().Select(c => c.Text));
            f.DialogResult = DialogResult.OK;
            return true;
        };
        Menu("oProgramieToolStripMenuItem");
        // The About text is all top-level control texts joined together, and it must contain the
        // release version number.
        Assert.Contains(Program.RELEASE_VERSION_ID.ToString(), text);
    }

    [Fact]
    public void EtatPanelOpensAtDesignerHeight()
    {
        Start();
        Menu("showEtatToolStripMenuItem");
        // Panel etatu (Panel2, FixedPanel) ma wysokość z projektanta, nie 46 px kontrolki: mieści nagłówek
        // i wiersze gospodarstw próbki GP, GZ, O
        DataGridView grid = (DataGridView)form.Controls.Find("etatGridView", true)[0];
        // The panel must fit the column headers plus three template-height rows.
        Assert.True(grid.Height >= grid.ColumnHeadersHeight + 3 * grid.RowTemplate.Height, grid.Height.ToString());
    }

    [Fact]
    public void UndoRestoresEditedLayer()
    {
        Start();
        GenerateDerivedLayers();
        SelectInLegend("wydz_pol.shp");
        TMLVectorLayerBase layer = Layer("wydz_pol.shp");
        // The first vertex of part 0 of shape 0 before editing; only its X is compared later.
        TMLPoint vertex = layer.GetShape(0).GetPointCoords(0, 0);
        double xMin, yMin, xMax, yMax;
        layer.GetShape(0).GetExtent(out xMin, out yMin, out xMax, out yMax);
        ToolStrip tools = (ToolStrip)form.Controls.Find("cuttingDesignerControler", true)[0].Controls[0];
        tools.Items["selectButton"].PerformClick();
        // The select tool is clicked at the screen point of the shape's extent centre, which
        // selects the shape for editing.
        TMLPoint p = Map.RealToScreenPoint((xMin + xMax) / 2, (yMin + yMax) / 2);
        System.Drawing.Point at = new System.Drawing.Point((int)p.X, (int)p.Y);
        View.MapTool.MouseDown(at);
        View.MapTool.MouseUp(at);
        tools.Items["editPointsButton"].PerformClick();
        p = Map.RealToScreenPoint(vertex);
        at = new System.Drawing.Point((int)p.X, (int)p.Y);
        View.MapTool.MouseDown(at);
        // Drags the vertex 20 pixels to the left, then saves, so the stored X must differ.
        View.MapTool.MouseMove(new System.Drawing.Point(at.X - 20, at.Y));
        View.MapTool.MouseUp(new System.Drawing.Point(at.X - 20, at.Y));
        tools.Items["saveButton"].PerformClick();
        Assert.NotEqual(vertex.X, Layer("wydz_pol.shp").GetShape(0).GetPointCoords(0, 0).X);

        // The parent menu item is clicked before its undo item, as a user would; undo must restore
        // the original X to six decimals.
        Menu("edycjaToolStripMenuItem1");
        Menu("undoToolStripMenuItem1");
        Assert.Equal(vertex.X, Layer("wydz_pol.shp").GetShape(0).GetPointCoords(0, 0).X, 6);
    }
}
