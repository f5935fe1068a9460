/*
 * Drives the main map window. Shapefile layers are loaded into one shared TMLMapView, styled by
 * file name through ForestMaps and moved into a fixed drawing order. Menu items start layer
 * wizards in CuttingDesignerControler and etat operations in EtatControler. Long work (loading
 * layers, the automatic etat steps, writing cues to the database) runs through delegate
 * BeginInvoke on a pool thread, and each callback uses Invoke to reach a UI-thread completion
 * method that restores the status bar and calls setUIbusy(false). BaseManager and ConfigSection
 * must be set before the form is shown, because the Shown handler queries the database for forest
 * districts and reads the last-opened layer list that FormClosing writes back. The pasZrebFragment
 * flag and the single PasZrebListForm instance are state shared by several handlers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Text;
using System.IO;
using System.Windows.Forms;
using System.Runtime.Remoting.Messaging;
using TalvaVo;
using TalvaVo.Configuration;
using TalvaVo.DBManager;
using TalvaVo.Windows.Controls;
using TalvaVo.ForestMaps;
using TalvaVo.TML;
using TalvaVo.TML.MapLegendProvider;
using TalvaVo.TML.Windows;
using CuttingDesigner.Controls;
using CuttingDesigner.Misc;
using CuttingDesigner.Forms;
using TalvaVo.MapLegend.Control;

namespace CuttingDesigner
{
    /// <summary>
    /// Klasa obsługuje główne okno Kreatora Cięć. Korzysta głównie z kontrolek bibliotek TML i MapLegend,
    /// dodatkowo używa kontrolek EtatControler i CuttingDesignerControler.    
    /// </summary>
    public class MainForm : Form
    {
        #region Kontrolki

        /// <summary>
        /// Holds the two timers and the two TML helper components created with it in
        /// InitializeComponent, so disposing the container releases them together.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.OpenFileDialog openFileDialog1;
        private System.Windows.Forms.MenuStrip mainMenuStrip;
        private System.Windows.Forms.ToolStripMenuItem fileToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem mapToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem addLayerStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem pomocToolStripMenuItem;
        private System.Windows.Forms.ToolStripPanel BottomToolStripPanel;
        private System.Windows.Forms.ToolStripPanel TopToolStripPanel;
        private System.Windows.Forms.ToolStripPanel RightToolStripPanel;
        private System.Windows.Forms.ToolStripPanel LeftToolStripPanel;
        private System.Windows.Forms.ToolStripContentPanel ContentPanel;
        private TMLMapExtentExplorer tmlMapExtentExplorer;
        private TMLLayerInfoViewer tmlLayerInfoViewer;
        private System.Windows.Forms.ToolStripMenuItem removeLayerStripMenuItem;
        private TMLMapViewToolBar mapViewToolBar1;
        private System.Windows.Forms.ToolStripMenuItem closeToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripMenuItem1;
        private System.Windows.Forms.ToolStripMenuItem moveUpLayerToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem moveDownLayerToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem operacjeToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem oPodstToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem etatToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem showEtatToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem oProgramieToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem oddzToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem ostToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripMenuItem2;
        private System.Windows.Forms.ToolStripMenuItem wydzPolToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem wydzRebDrzewostanówToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem wydzBlToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripMenuItem4;
        private System.Windows.Forms.ToolStripMenuItem pasZrebToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripMenuItem3;
        private System.Windows.Forms.ToolStripMenuItem wirteMeasureDdToolStripMenuItem;
        /// <summary>
        /// Outer horizontal split. Panel1 holds the legend/map split and the toggle button, and
        /// Panel2 holds the EtatControler. Panel2 starts collapsed and its splitter is fixed, so
        /// the etat panel is shown and hidden only through RecollapesEtatControler.
        /// </summary>
        private System.Windows.Forms.SplitContainer splitContainer1;
        private System.Windows.Forms.SplitContainer splitContainer2;
        private MapLegendControl mapLegend;
        private TMLMapView tmlMapView;
        /// <summary>
        /// Thin button docked under the map. Clicking it toggles the etat panel exactly as the menu
        /// item does.
        /// </summary>
        private System.Windows.Forms.Button vSplitButton;
        private EtatControler etatControler;
        private System.Windows.Forms.ToolStripSeparator toolStripMenuItem5;
        private System.Windows.Forms.ToolStripMenuItem nabieranieEtatuToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem etatClearToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem etatObligiePasyObligatoryjneToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem etatGZToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem wykonajWszystkieOperacjeAutomatyczneToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripMenuItem6;
        private System.Windows.Forms.StatusStrip statusStrip1;
        private System.Windows.Forms.ToolStripStatusLabel infoStatusLabel;
        private System.Windows.Forms.ToolStripProgressBar toolStripProgressBar1;
        /// <summary>
        /// Wizard bar bound to tmlMapView. It raises the status, selection, progress, forced
        /// add-layer, recount and strip-edited events that this form handles.
        /// </summary>
        private CuttingDesignerControler cuttingDesignerControler;
        /// <summary>
        /// Enabled in AddLayer and disabled in addLayerCompleted, so it runs only while layers
        /// load. The progress handler checks its Enabled state so it does not end the busy state
        /// during a load.
        /// </summary>
        private System.Windows.Forms.Timer timer1;
        private System.Windows.Forms.ToolStripMenuItem removeAllLayersToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem showPasZrebListToolStripMenuItem;
        private System.Windows.Forms.Timer timerFlash;
        private System.Windows.Forms.ToolStripMenuItem edycjaToolStripMenuItem1;
        private System.Windows.Forms.ToolStripMenuItem undoToolStripMenuItem1;
        private System.Windows.Forms.ToolStripSeparator toolStripMenuItem8;
        private System.Windows.Forms.ToolStripMenuItem findCompToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripMenuItem7;
        private System.Windows.Forms.ToolStripMenuItem clearSelectionToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem pomocToolStripMenuItem1;
        private System.Windows.Forms.ToolStripSeparator toolStripMenuItem9;
        private System.Windows.Forms.ToolStripMenuItem firstsToolStripMenuItem;
        /// <summary>
        /// Hidden menu holding the same wizard entries as Operacje. setMenuOperOstep swaps it in
        /// when exactly one object is selected on the ost_pol layer. Its first three items are
        /// disabled in the designer and have no handlers.
        /// </summary>
        private System.Windows.Forms.ToolStripMenuItem ostepToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem oPodst2ToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem oddz2ToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem ost2ToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripMenuItem10;
        private System.Windows.Forms.ToolStripMenuItem wydzPol2ToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem wydzReb2ToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem WydzBl2ToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripMenuItem11;
        private System.Windows.Forms.ToolStripMenuItem pasZreb2ToolStripMenuItem;

        #endregion

        #region Pola prywatne

        /// <summary>
        /// Only WydzBl2ToolStripMenuItem_Click sets it to true, and runGeomWizard clears it for
        /// every wizard except wydz_bl. While true, layers forced in by the wizard are added
        /// without removing same-named ones, and loading pas_zreb does not ask about automatic
        /// selection.
        /// </summary>
        private bool pasZrebFragment = false;         //wartość określa czy w tej chwili wywoływany kreator pasów zrębowych w wydzieleniach zosyał wywołany z operacji wydz_bl czy z ostep->wydz_reb
        /// <summary>
        /// Created in the constructor but handed to cuttingDesignerControler only in
        /// MainForm_Shown. Its backups are deleted when the form closes.
        /// </summary>
        private EditGeoUndo editGeoUndo;
        /// <summary>
        /// Links the map view and the legend for vector layers. Removing and reordering layers from
        /// the menus goes through it so the legend and map stay in step.
        /// </summary>
        private TMLMapLegendService mapLegendService;
        /// <summary>
        /// Assigned through BaseManager and used by the district query, the o_podst wizard check,
        /// dzial_zr styling and cue writing. It must therefore be set before the form is shown.
        /// </summary>
        private DBMBaseManager dbManager = null;
        private ConfigurationSection configSection;
        /// <summary>
        /// Non-null exactly while the modeless strip list is open. Handlers test it before
        /// refreshing or closing the list, and the list's Closed handler sets it back to null.
        /// </summary>
        private PasZrebListForm pasZrebListForm = null;

        /// <summary>
        /// metody zwrotne
        /// </summary>
        public AddLayerCompletedDelegate AddLayerCompleted;
        /// <summary>
        /// Each completion delegate is recreated inside its async callback just before
        /// Control.Invoke uses it to run the completion method on the UI thread.
        /// </summary>
        private WriteCueEndDelegate WriteCueEnd;
        public UpdateProgressBarDelegate UpdateProgressBar;
        public EtatEndDelegate EtatEnd;
        public EtatAllEndDelegate EtatAllEnd;

        /// <summary>
        /// Flaga określa czy został wywołąny dialog wyboru obrębu leśnego
        /// </summary>
        private bool forestDialogShow = false;

        /// <summary>
        /// Kopiuje tytuł okna na zapas, ponieważ po powrocie z dialogów tytuł jest zmieniany
        /// </summary>
        private string windowTitleWithDB;

        /// <summary>
        /// Obręb leśny
        /// </summary>
        private string forestDistrict = "";

        /// <summary>
        /// Klasa obsługująca zapis wskazówek w bazie FENSAVAN
        /// </summary>
        private WriteCueClass writeCueClass;
        #endregion

        #region Inicjalizacja i obsługa dialogu

        /// <summary>
        /// Domyślny konstruktor
        /// </summary>
        public MainForm()
        {
            // InitializeComponent already sets MapView on both helpers. The map view is
            // initialised only after the layout exists, and the legend service is built after that
            // on the vector layer type.
            InitializeComponent();
            tmlMapExtentExplorer.MapView = tmlMapView;
            tmlLayerInfoViewer.MapView = tmlMapView;            
            tmlMapView.Initialize();
            mapLegendService = new TMLMapLegendService(tmlMapView, mapLegend, TMLLayerType.Vector);
            editGeoUndo = new EditGeoUndo();
        }

        /// <summary>
        /// Zwalnia używane zasoby
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Only components created with this.components are disposed here. base.Dispose takes
            // care of the child controls.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Utworzenie i rozmieszczenie kontrolek okna
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
            this.openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
            this.BottomToolStripPanel = new System.Windows.Forms.ToolStripPanel();
            this.TopToolStripPanel = new System.Windows.Forms.ToolStripPanel();
            this.mainMenuStrip = new System.Windows.Forms.MenuStrip();
            this.fileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.closeToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.edycjaToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.undoToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem8 = new System.Windows.Forms.ToolStripSeparator();
            this.findCompToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.mapToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.addLayerStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.removeLayerStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.removeAllLayersToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem1 = new System.Windows.Forms.ToolStripSeparator();
            this.moveUpLayerToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.moveDownLayerToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem7 = new System.Windows.Forms.ToolStripSeparator();
            this.clearSelectionToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.operacjeToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.oPodstToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.oddzToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.ostToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem2 = new System.Windows.Forms.ToolStripSeparator();
            this.wydzPolToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.wydzRebDrzewostanówToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.wydzBlToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem4 = new System.Windows.Forms.ToolStripSeparator();
            this.pasZrebToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.ostepToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.oPodst2ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.oddz2ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.ost2ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem10 = new System.Windows.Forms.ToolStripSeparator();
            this.wydzPol2ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.wydzReb2ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.WydzBl2ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem11 = new System.Windows.Forms.ToolStripSeparator();
            this.pasZreb2ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.etatToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.showEtatToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.showPasZrebListToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem3 = new System.Windows.Forms.ToolStripSeparator();
            this.nabieranieEtatuToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.wykonajWszystkieOperacjeAutomatyczneToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem6 = new System.Windows.Forms.ToolStripSeparator();
            this.etatClearToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.etatObligiePasyObligatoryjneToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.firstsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.etatGZToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem5 = new System.Windows.Forms.ToolStripSeparator();
            this.wirteMeasureDdToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.pomocToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.pomocToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem9 = new System.Windows.Forms.ToolStripSeparator();
            this.oProgramieToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.RightToolStripPanel = new System.Windows.Forms.ToolStripPanel();
            this.LeftToolStripPanel = new System.Windows.Forms.ToolStripPanel();
            this.ContentPanel = new System.Windows.Forms.ToolStripContentPanel();
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.splitContainer2 = new System.Windows.Forms.SplitContainer();
            this.mapLegend = new MapLegendControl();
            this.tmlMapView = new TMLMapView();
            this.vSplitButton = new System.Windows.Forms.Button();
            this.etatControler = new EtatControler();
            this.statusStrip1 = new System.Windows.Forms.StatusStrip();
            this.infoStatusLabel = new System.Windows.Forms.ToolStripStatusLabel();
            this.toolStripProgressBar1 = new System.Windows.Forms.ToolStripProgressBar();
            this.timer1 = new System.Windows.Forms.Timer(this.components);
            this.tmlLayerInfoViewer = new TMLLayerInfoViewer(this.components);
            this.tmlMapExtentExplorer = new TMLMapExtentExplorer(this.components);
            this.timerFlash = new System.Windows.Forms.Timer(this.components);
            this.cuttingDesignerControler = new CuttingDesignerControler();
            this.mapViewToolBar1 = new TMLMapViewToolBar();
            this.mainMenuStrip.SuspendLayout();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.splitContainer2.Panel1.SuspendLayout();
            this.splitContainer2.Panel2.SuspendLayout();
            this.splitContainer2.SuspendLayout();
            this.statusStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // openFileDialog1
            // 
            this.openFileDialog1.FileName = "openFileDialog1";
            // 
            // BottomToolStripPanel
            // 
            this.BottomToolStripPanel.Location = new System.Drawing.Point(0, 0);
            this.BottomToolStripPanel.Name = "BottomToolStripPanel";
            this.BottomToolStripPanel.Orientation = System.Windows.Forms.Orientation.Horizontal;
            this.BottomToolStripPanel.RowMargin = new System.Windows.Forms.Padding(3, 0, 0, 0);
            this.BottomToolStripPanel.Size = new System.Drawing.Size(0, 0);
            // 
            // TopToolStripPanel
            // 
            this.TopToolStripPanel.Location = new System.Drawing.Point(0, 0);
            this.TopToolStripPanel.Name = "TopToolStripPanel";
            this.TopToolStripPanel.Orientation = System.Windows.Forms.Orientation.Horizontal;
            this.TopToolStripPanel.RowMargin = new System.Windows.Forms.Padding(3, 0, 0, 0);
            this.TopToolStripPanel.Size = new System.Drawing.Size(0, 0);
            // 
            // mainMenuStrip
            // 
            this.mainMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.fileToolStripMenuItem,
            this.edycjaToolStripMenuItem1,
            this.mapToolStripMenuItem,
            this.operacjeToolStripMenuItem,
            this.ostepToolStripMenuItem,
            this.etatToolStripMenuItem,
            this.pomocToolStripMenuItem});
            this.mainMenuStrip.Location = new System.Drawing.Point(0, 0);
            this.mainMenuStrip.Name = "mainMenuStrip";
            this.mainMenuStrip.Size = new System.Drawing.Size(887, 24);
            this.mainMenuStrip.TabIndex = 2;
            this.mainMenuStrip.Text = "menuStrip1";
            // 
            // fileToolStripMenuItem
            // 
            this.fileToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.closeToolStripMenuItem});
            this.fileToolStripMenuItem.Name = "fileToolStripMenuItem";
            this.fileToolStripMenuItem.Size = new System.Drawing.Size(38, 20);
            this.fileToolStripMenuItem.Text = "Plik";
            // 
            // closeToolStripMenuItem
            // 
            this.closeToolStripMenuItem.Name = "closeToolStripMenuItem";
            this.closeToolStripMenuItem.Size = new System.Drawing.Size(117, 22);
            this.closeToolStripMenuItem.Text = "Zamknij";
            this.closeToolStripMenuItem.Click += new System.EventHandler(this.zamknijToolStripMenuItem_Click);
            // 
            // edycjaToolStripMenuItem1
            // 
            this.edycjaToolStripMenuItem1.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.undoToolStripMenuItem1,
            this.toolStripMenuItem8,
            this.findCompToolStripMenuItem});
            this.edycjaToolStripMenuItem1.Name = "edycjaToolStripMenuItem1";
            this.edycjaToolStripMenuItem1.Size = new System.Drawing.Size(53, 20);
            this.edycjaToolStripMenuItem1.Text = "Edycja";
            this.edycjaToolStripMenuItem1.Click += new System.EventHandler(this.edycjaToolStripMenuItem1_Click);
            // 
            // undoToolStripMenuItem1
            // 
            this.undoToolStripMenuItem1.Name = "undoToolStripMenuItem1";
            this.undoToolStripMenuItem1.Size = new System.Drawing.Size(150, 22);
            this.undoToolStripMenuItem1.Text = "Cofnij";
            this.undoToolStripMenuItem1.Click += new System.EventHandler(this.undoToolStripMenuItem1_Click);
            // 
            // toolStripMenuItem8
            // 
            this.toolStripMenuItem8.Name = "toolStripMenuItem8";
            this.toolStripMenuItem8.Size = new System.Drawing.Size(147, 6);
            // 
            // findCompToolStripMenuItem
            // 
            this.findCompToolStripMenuItem.Name = "findCompToolStripMenuItem";
            this.findCompToolStripMenuItem.Size = new System.Drawing.Size(150, 22);
            this.findCompToolStripMenuItem.Text = "Znajdź oddział";
            this.findCompToolStripMenuItem.Click += new System.EventHandler(this.findCompartmentToolStripMenuItem_Click);
            // 
            // mapToolStripMenuItem
            // 
            this.mapToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.addLayerStripMenuItem,
            this.removeLayerStripMenuItem,
            this.removeAllLayersToolStripMenuItem,
            this.toolStripMenuItem1,
            this.moveUpLayerToolStripMenuItem,
            this.moveDownLayerToolStripMenuItem,
            this.toolStripMenuItem7,
            this.clearSelectionToolStripMenuItem});
            this.mapToolStripMenuItem.Name = "mapToolStripMenuItem";
            this.mapToolStripMenuItem.Size = new System.Drawing.Size(49, 20);
            this.mapToolStripMenuItem.Text = "Mapa";
            // 
            // addLayerStripMenuItem
            // 
            this.addLayerStripMenuItem.Name = "addLayerStripMenuItem";
            this.addLayerStripMenuItem.Size = new System.Drawing.Size(205, 22);
            this.addLayerStripMenuItem.Text = "Dodaj warstwę";
            this.addLayerStripMenuItem.Click += new System.EventHandler(this.addLayerStripMenuItem_Click);
            // 
            // removeLayerStripMenuItem
            // 
            this.removeLayerStripMenuItem.Name = "removeLayerStripMenuItem";
            this.removeLayerStripMenuItem.Size = new System.Drawing.Size(205, 22);
            this.removeLayerStripMenuItem.Text = "Usuń warstwę";
            this.removeLayerStripMenuItem.Click += new System.EventHandler(this.removeLayerStripMenuItem_Click);
            // 
            // removeAllLayersToolStripMenuItem
            // 
            this.removeAllLayersToolStripMenuItem.Name = "removeAllLayersToolStripMenuItem";
            this.removeAllLayersToolStripMenuItem.Size = new System.Drawing.Size(205, 22);
            this.removeAllLayersToolStripMenuItem.Text = "Usuń wszystkie warstwy";
            this.removeAllLayersToolStripMenuItem.Click += new System.EventHandler(this.removeAllLayersToolStripMenuItem_Click);
            // 
            // toolStripMenuItem1
            // 
            this.toolStripMenuItem1.Name = "toolStripMenuItem1";
            this.toolStripMenuItem1.Size = new System.Drawing.Size(202, 6);
            // 
            // moveUpLayerToolStripMenuItem
            // 
            this.moveUpLayerToolStripMenuItem.Name = "moveUpLayerToolStripMenuItem";
            this.moveUpLayerToolStripMenuItem.Size = new System.Drawing.Size(205, 22);
            this.moveUpLayerToolStripMenuItem.Text = "Przesuń warstwę do góry";
            this.moveUpLayerToolStripMenuItem.Click += new System.EventHandler(this.moveUpLayerToolStripMenuItem_Click);
            // 
            // moveDownLayerToolStripMenuItem
            // 
            this.moveDownLayerToolStripMenuItem.Name = "moveDownLayerToolStripMenuItem";
            this.moveDownLayerToolStripMenuItem.Size = new System.Drawing.Size(205, 22);
            this.moveDownLayerToolStripMenuItem.Text = "Przesuń warstwę do dołu";
            this.moveDownLayerToolStripMenuItem.Click += new System.EventHandler(this.moveDownLayerToolStripMenuItem_Click);
            // 
            // toolStripMenuItem7
            // 
            this.toolStripMenuItem7.Name = "toolStripMenuItem7";
            this.toolStripMenuItem7.Size = new System.Drawing.Size(202, 6);
            // 
            // clearSelectionToolStripMenuItem
            // 
            this.clearSelectionToolStripMenuItem.Name = "clearSelectionToolStripMenuItem";
            this.clearSelectionToolStripMenuItem.Size = new System.Drawing.Size(205, 22);
            this.clearSelectionToolStripMenuItem.Text = "Usuń selekcję";
            this.clearSelectionToolStripMenuItem.Click += new System.EventHandler(this.clearSelectionToolStripMenuItem_Click);
            // 
            // operacjeToolStripMenuItem
            // 
            this.operacjeToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.oPodstToolStripMenuItem,
            this.oddzToolStripMenuItem,
            this.ostToolStripMenuItem,
            this.toolStripMenuItem2,
            this.wydzPolToolStripMenuItem,
            this.wydzRebDrzewostanówToolStripMenuItem,
            this.wydzBlToolStripMenuItem,
            this.toolStripMenuItem4,
            this.pasZrebToolStripMenuItem});
            this.operacjeToolStripMenuItem.Name = "operacjeToolStripMenuItem";
            this.operacjeToolStripMenuItem.Size = new System.Drawing.Size(66, 20);
            this.operacjeToolStripMenuItem.Text = "Operacje";
            // 
            // oPodstToolStripMenuItem
            // 
            this.oPodstToolStripMenuItem.Name = "oPodstToolStripMenuItem";
            this.oPodstToolStripMenuItem.Size = new System.Drawing.Size(338, 22);
            this.oPodstToolStripMenuItem.Text = "Generowanie warstw pochodnych...";
            this.oPodstToolStripMenuItem.Click += new System.EventHandler(this.oPodstToolStripMenuItem_Click);
            // 
            // oddzToolStripMenuItem
            // 
            this.oddzToolStripMenuItem.Name = "oddzToolStripMenuItem";
            this.oddzToolStripMenuItem.Size = new System.Drawing.Size(338, 22);
            this.oddzToolStripMenuItem.Text = "Generowanie ostępów...";
            this.oddzToolStripMenuItem.Click += new System.EventHandler(this.oddzToolStripMenuItem_Click);
            // 
            // ostToolStripMenuItem
            // 
            this.ostToolStripMenuItem.Name = "ostToolStripMenuItem";
            this.ostToolStripMenuItem.Size = new System.Drawing.Size(338, 22);
            this.ostToolStripMenuItem.Text = "Generowanie kierunków cięć...";
            this.ostToolStripMenuItem.Click += new System.EventHandler(this.ostToolStripMenuItem_Click);
            // 
            // toolStripMenuItem2
            // 
            this.toolStripMenuItem2.Name = "toolStripMenuItem2";
            this.toolStripMenuItem2.Size = new System.Drawing.Size(335, 6);
            // 
            // wydzPolToolStripMenuItem
            // 
            this.wydzPolToolStripMenuItem.Name = "wydzPolToolStripMenuItem";
            this.wydzPolToolStripMenuItem.Size = new System.Drawing.Size(338, 22);
            this.wydzPolToolStripMenuItem.Text = "Wybór drzewostanów do użytkowania...";
            this.wydzPolToolStripMenuItem.Click += new System.EventHandler(this.wydzPolToolStripMenuItem_Click);
            // 
            // wydzRebDrzewostanówToolStripMenuItem
            // 
            this.wydzRebDrzewostanówToolStripMenuItem.Name = "wydzRebDrzewostanówToolStripMenuItem";
            this.wydzRebDrzewostanówToolStripMenuItem.Size = new System.Drawing.Size(338, 22);
            this.wydzRebDrzewostanówToolStripMenuItem.Text = "Generowanie bloków drzewostanów...";
            this.wydzRebDrzewostanówToolStripMenuItem.Click += new System.EventHandler(this.wydzRebDrzewostanówToolStripMenuItem_Click);
            // 
            // wydzBlToolStripMenuItem
            // 
            this.wydzBlToolStripMenuItem.Name = "wydzBlToolStripMenuItem";
            this.wydzBlToolStripMenuItem.Size = new System.Drawing.Size(338, 22);
            this.wydzBlToolStripMenuItem.Text = "Generowanie pasów zrębowych w wydzieleniach...";
            this.wydzBlToolStripMenuItem.Click += new System.EventHandler(this.wydzBlToolStripMenuItem_Click);
            // 
            // toolStripMenuItem4
            // 
            this.toolStripMenuItem4.Name = "toolStripMenuItem4";
            this.toolStripMenuItem4.Size = new System.Drawing.Size(335, 6);
            // 
            // pasZrebToolStripMenuItem
            // 
            this.pasZrebToolStripMenuItem.Name = "pasZrebToolStripMenuItem";
            this.pasZrebToolStripMenuItem.Size = new System.Drawing.Size(338, 22);
            this.pasZrebToolStripMenuItem.Text = "Generowanie warstwy działek zrębowych...";
            this.pasZrebToolStripMenuItem.TextAlign = System.Drawing.ContentAlignment.TopRight;
            this.pasZrebToolStripMenuItem.Click += new System.EventHandler(this.pasZrebToolStripMenuItem_Click);
            // 
            // ostepToolStripMenuItem
            // 
            this.ostepToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.oPodst2ToolStripMenuItem,
            this.oddz2ToolStripMenuItem,
            this.ost2ToolStripMenuItem,
            this.toolStripMenuItem10,
            this.wydzPol2ToolStripMenuItem,
            this.wydzReb2ToolStripMenuItem,
            this.WydzBl2ToolStripMenuItem,
            this.toolStripMenuItem11,
            this.pasZreb2ToolStripMenuItem});
            this.ostepToolStripMenuItem.Name = "ostepToolStripMenuItem";
            this.ostepToolStripMenuItem.Size = new System.Drawing.Size(50, 20);
            this.ostepToolStripMenuItem.Text = "Ostęp";
            this.ostepToolStripMenuItem.Visible = false;
            // 
            // oPodst2ToolStripMenuItem
            // 
            this.oPodst2ToolStripMenuItem.Enabled = false;
            this.oPodst2ToolStripMenuItem.Name = "oPodst2ToolStripMenuItem";
            this.oPodst2ToolStripMenuItem.Size = new System.Drawing.Size(338, 22);
            this.oPodst2ToolStripMenuItem.Text = "Generowanie warstw pochodnych...";
            // 
            // oddz2ToolStripMenuItem
            // 
            this.oddz2ToolStripMenuItem.Enabled = false;
            this.oddz2ToolStripMenuItem.Name = "oddz2ToolStripMenuItem";
            this.oddz2ToolStripMenuItem.Size = new System.Drawing.Size(338, 22);
            this.oddz2ToolStripMenuItem.Text = "Generowanie ostępów...";
            // 
            // ost2ToolStripMenuItem
            // 
            this.ost2ToolStripMenuItem.Enabled = false;
            this.ost2ToolStripMenuItem.Name = "ost2ToolStripMenuItem";
            this.ost2ToolStripMenuItem.Size = new System.Drawing.Size(338, 22);
            this.ost2ToolStripMenuItem.Text = "Generowanie kierunków cięć...";
            // 
            // toolStripMenuItem10
            // 
            this.toolStripMenuItem10.Name = "toolStripMenuItem10";
            this.toolStripMenuItem10.Size = new System.Drawing.Size(335, 6);
            // 
            // wydzPol2ToolStripMenuItem
            // 
            this.wydzPol2ToolStripMenuItem.Name = "wydzPol2ToolStripMenuItem";
            this.wydzPol2ToolStripMenuItem.Size = new System.Drawing.Size(338, 22);
            this.wydzPol2ToolStripMenuItem.Text = "Wybór drzewostanów do użytkowania...";
            this.wydzPol2ToolStripMenuItem.Click += new System.EventHandler(this.wydzPol2ToolStripMenuItem_Click);
            // 
            // wydzReb2ToolStripMenuItem
            // 
            this.wydzReb2ToolStripMenuItem.Name = "wydzReb2ToolStripMenuItem";
            this.wydzReb2ToolStripMenuItem.Size = new System.Drawing.Size(338, 22);
            this.wydzReb2ToolStripMenuItem.Text = "Generowanie bloków drzewostanów...";
            this.wydzReb2ToolStripMenuItem.Click += new System.EventHandler(this.wydzReb2ToolStripMenuItem_Click);
            // 
            // WydzBl2ToolStripMenuItem
            // 
            this.WydzBl2ToolStripMenuItem.Name = "WydzBl2ToolStripMenuItem";
            this.WydzBl2ToolStripMenuItem.Size = new System.Drawing.Size(338, 22);
            this.WydzBl2ToolStripMenuItem.Text = "Generowanie pasów zrębowych w wydzieleniach...";
            this.WydzBl2ToolStripMenuItem.Click += new System.EventHandler(this.WydzBl2ToolStripMenuItem_Click);
            // 
            // toolStripMenuItem11
            // 
            this.toolStripMenuItem11.Name = "toolStripMenuItem11";
            this.toolStripMenuItem11.Size = new System.Drawing.Size(335, 6);
            // 
            // pasZreb2ToolStripMenuItem
            // 
            this.pasZreb2ToolStripMenuItem.Name = "pasZreb2ToolStripMenuItem";
            this.pasZreb2ToolStripMenuItem.Size = new System.Drawing.Size(338, 22);
            this.pasZreb2ToolStripMenuItem.Text = "Generowanie warstwy działek zrębowych...";
            this.pasZreb2ToolStripMenuItem.Click += new System.EventHandler(this.pasZreb2ToolStripMenuItem_Click);
            // 
            // etatToolStripMenuItem
            // 
            this.etatToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.showEtatToolStripMenuItem,
            this.showPasZrebListToolStripMenuItem,
            this.toolStripMenuItem3,
            this.nabieranieEtatuToolStripMenuItem,
            this.toolStripMenuItem5,
            this.wirteMeasureDdToolStripMenuItem});
            this.etatToolStripMenuItem.Name = "etatToolStripMenuItem";
            this.etatToolStripMenuItem.Size = new System.Drawing.Size(66, 20);
            this.etatToolStripMenuItem.Text = "Plan cięć";
            // 
            // showEtatToolStripMenuItem
            // 
            this.showEtatToolStripMenuItem.Name = "showEtatToolStripMenuItem";
            this.showEtatToolStripMenuItem.Size = new System.Drawing.Size(315, 22);
            this.showEtatToolStripMenuItem.Text = "Pokaż wartości etatu...";
            this.showEtatToolStripMenuItem.Click += new System.EventHandler(this.showEtatToolStripMenuItem_Click);
            // 
            // showPasZrebListToolStripMenuItem
            // 
            this.showPasZrebListToolStripMenuItem.Name = "showPasZrebListToolStripMenuItem";
            this.showPasZrebListToolStripMenuItem.Size = new System.Drawing.Size(315, 22);
            this.showPasZrebListToolStripMenuItem.Text = "Pokaż listę pasów zrębowych w wydzieleniach";
            this.showPasZrebListToolStripMenuItem.Click += new System.EventHandler(this.showPasZrebListToolStripMenuItem_Click);
            // 
            // toolStripMenuItem3
            // 
            this.toolStripMenuItem3.Name = "toolStripMenuItem3";
            this.toolStripMenuItem3.Size = new System.Drawing.Size(312, 6);
            // 
            // nabieranieEtatuToolStripMenuItem
            // 
            this.nabieranieEtatuToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.wykonajWszystkieOperacjeAutomatyczneToolStripMenuItem,
            this.toolStripMenuItem6,
            this.etatClearToolStripMenuItem,
            this.etatObligiePasyObligatoryjneToolStripMenuItem,
            this.firstsToolStripMenuItem,
            this.etatGZToolStripMenuItem});
            this.nabieranieEtatuToolStripMenuItem.Name = "nabieranieEtatuToolStripMenuItem";
            this.nabieranieEtatuToolStripMenuItem.Size = new System.Drawing.Size(315, 22);
            this.nabieranieEtatuToolStripMenuItem.Text = "Automatyczne nabieranie etatu";
            // 
            // wykonajWszystkieOperacjeAutomatyczneToolStripMenuItem
            // 
            this.wykonajWszystkieOperacjeAutomatyczneToolStripMenuItem.Name = "wykonajWszystkieOperacjeAutomatyczneToolStripMenuItem";
            this.wykonajWszystkieOperacjeAutomatyczneToolStripMenuItem.Size = new System.Drawing.Size(298, 22);
            this.wykonajWszystkieOperacjeAutomatyczneToolStripMenuItem.Text = "Wykonaj wszystkie operacje automatyczne";
            this.wykonajWszystkieOperacjeAutomatyczneToolStripMenuItem.Click += new System.EventHandler(this.wykonajWszystkieOperacjeAutomatyczneToolStripMenuItem_Click);
            // 
            // toolStripMenuItem6
            // 
            this.toolStripMenuItem6.Name = "toolStripMenuItem6";
            this.toolStripMenuItem6.Size = new System.Drawing.Size(295, 6);
            // 
            // etatClearToolStripMenuItem
            // 
            this.etatClearToolStripMenuItem.Name = "etatClearToolStripMenuItem";
            this.etatClearToolStripMenuItem.Size = new System.Drawing.Size(298, 22);
            this.etatClearToolStripMenuItem.Text = "Wyczyść wszystkie";
            this.etatClearToolStripMenuItem.Click += new System.EventHandler(this.etatClearToolStripMenuItem_Click);
            // 
            // etatObligiePasyObligatoryjneToolStripMenuItem
            // 
            this.etatObligiePasyObligatoryjneToolStripMenuItem.Name = "etatObligiePasyObligatoryjneToolStripMenuItem";
            this.etatObligiePasyObligatoryjneToolStripMenuItem.Size = new System.Drawing.Size(298, 22);
            this.etatObligiePasyObligatoryjneToolStripMenuItem.Text = "Wybierz wszystkie pasy obligatoryjne";
            this.etatObligiePasyObligatoryjneToolStripMenuItem.Click += new System.EventHandler(this.etatObligiePasyObligatoryjneToolStripMenuItem_Click);
            // 
            // firstsToolStripMenuItem
            // 
            this.firstsToolStripMenuItem.Name = "firstsToolStripMenuItem";
            this.firstsToolStripMenuItem.Size = new System.Drawing.Size(298, 22);
            this.firstsToolStripMenuItem.Text = "Wybierz wszystkie pierwsze pasy";
            this.firstsToolStripMenuItem.Click += new System.EventHandler(this.firstsToolStripMenuItem_Click);
            // 
            // etatGZToolStripMenuItem
            // 
            this.etatGZToolStripMenuItem.Name = "etatGZToolStripMenuItem";
            this.etatGZToolStripMenuItem.Size = new System.Drawing.Size(298, 22);
            this.etatGZToolStripMenuItem.Text = "Nabierz etat dla GZ";
            this.etatGZToolStripMenuItem.Click += new System.EventHandler(this.etatGZToolStripMenuItem_Click);
            // 
            // toolStripMenuItem5
            // 
            this.toolStripMenuItem5.Name = "toolStripMenuItem5";
            this.toolStripMenuItem5.Size = new System.Drawing.Size(312, 6);
            // 
            // wirteMeasureDdToolStripMenuItem
            // 
            this.wirteMeasureDdToolStripMenuItem.Name = "wirteMeasureDdToolStripMenuItem";
            this.wirteMeasureDdToolStripMenuItem.Size = new System.Drawing.Size(315, 22);
            this.wirteMeasureDdToolStripMenuItem.Text = "Zapis wskazówek gospodarczych do bazy";
            this.wirteMeasureDdToolStripMenuItem.Click += new System.EventHandler(this.wirteMeasureDdToolStripMenuItem_Click);
            // 
            // pomocToolStripMenuItem
            // 
            this.pomocToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.pomocToolStripMenuItem1,
            this.toolStripMenuItem9,
            this.oProgramieToolStripMenuItem});
            this.pomocToolStripMenuItem.Name = "pomocToolStripMenuItem";
            this.pomocToolStripMenuItem.Size = new System.Drawing.Size(57, 20);
            this.pomocToolStripMenuItem.Text = "Pomoc";
            // 
            // pomocToolStripMenuItem1
            // 
            this.pomocToolStripMenuItem1.Name = "pomocToolStripMenuItem1";
            this.pomocToolStripMenuItem1.Size = new System.Drawing.Size(152, 22);
            this.pomocToolStripMenuItem1.Text = "Pomoc";
            this.pomocToolStripMenuItem1.Visible = false;
            this.pomocToolStripMenuItem1.Click += new System.EventHandler(this.pomocToolStripMenuItem1_Click);
            // 
            // toolStripMenuItem9
            // 
            this.toolStripMenuItem9.Name = "toolStripMenuItem9";
            this.toolStripMenuItem9.Size = new System.Drawing.Size(149, 6);
            this.toolStripMenuItem9.Visible = false;
            // 
            // oProgramieToolStripMenuItem
            // 
            this.oProgramieToolStripMenuItem.Name = "oProgramieToolStripMenuItem";
            this.oProgramieToolStripMenuItem.Size = new System.Drawing.Size(152, 22);
            this.oProgramieToolStripMenuItem.Text = "O programie...";
            this.oProgramieToolStripMenuItem.Click += new System.EventHandler(this.oProgramieToolStripMenuItem_Click);
            // 
            // RightToolStripPanel
            // 
            this.RightToolStripPanel.Location = new System.Drawing.Point(0, 0);
            this.RightToolStripPanel.Name = "RightToolStripPanel";
            this.RightToolStripPanel.Orientation = System.Windows.Forms.Orientation.Horizontal;
            this.RightToolStripPanel.RowMargin = new System.Windows.Forms.Padding(3, 0, 0, 0);
            this.RightToolStripPanel.Size = new System.Drawing.Size(0, 0);
            // 
            // LeftToolStripPanel
            // 
            this.LeftToolStripPanel.Location = new System.Drawing.Point(0, 0);
            this.LeftToolStripPanel.Name = "LeftToolStripPanel";
            this.LeftToolStripPanel.Orientation = System.Windows.Forms.Orientation.Horizontal;
            this.LeftToolStripPanel.RowMargin = new System.Windows.Forms.Padding(3, 0, 0, 0);
            this.LeftToolStripPanel.Size = new System.Drawing.Size(0, 0);
            // 
            // ContentPanel
            // 
            this.ContentPanel.AutoScroll = true;
            this.ContentPanel.Size = new System.Drawing.Size(226, 55);
            // 
            // splitContainer1
            // 
            this.splitContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer1.FixedPanel = System.Windows.Forms.FixedPanel.Panel2;
            this.splitContainer1.IsSplitterFixed = true;
            this.splitContainer1.Location = new System.Drawing.Point(0, 83);
            this.splitContainer1.Name = "splitContainer1";
            this.splitContainer1.Orientation = System.Windows.Forms.Orientation.Horizontal;
            // 
            // splitContainer1.Panel1
            // 
            this.splitContainer1.Panel1.Controls.Add(this.splitContainer2);
            this.splitContainer1.Panel1.Controls.Add(this.vSplitButton);
            this.splitContainer1.Panel1MinSize = 34;
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2.Controls.Add(this.etatControler);
            this.splitContainer1.Panel2Collapsed = true;
            this.splitContainer1.Size = new System.Drawing.Size(887, 294);
            this.splitContainer1.SplitterDistance = 92;
            this.splitContainer1.SplitterWidth = 1;
            this.splitContainer1.TabIndex = 10;
            // 
            // splitContainer2
            // 
            this.splitContainer2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer2.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
            this.splitContainer2.Location = new System.Drawing.Point(0, 0);
            this.splitContainer2.Name = "splitContainer2";
            // 
            // splitContainer2.Panel1
            // 
            this.splitContainer2.Panel1.Controls.Add(this.mapLegend);
            // 
            // splitContainer2.Panel2
            // 
            this.splitContainer2.Panel2.Controls.Add(this.tmlMapView);
            this.splitContainer2.Size = new System.Drawing.Size(887, 284);
            this.splitContainer2.SplitterDistance = 184;
            this.splitContainer2.TabIndex = 8;
            // 
            // mapLegend
            // 
            this.mapLegend.Dock = System.Windows.Forms.DockStyle.Fill;
            this.mapLegend.Location = new System.Drawing.Point(0, 0);
            this.mapLegend.MapLegendBackColor = System.Drawing.SystemColors.Window;
            this.mapLegend.Name = "mapLegend";
            this.mapLegend.Size = new System.Drawing.Size(184, 284);
            this.mapLegend.TabIndex = 8;
            // 
            // tmlMapView
            // 
            this.tmlMapView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tmlMapView.Location = new System.Drawing.Point(0, 0);
            this.tmlMapView.MapImageResolutionInDpi = 72F;
            this.tmlMapView.MapUnits = TMLMapUnits.Meters;
            this.tmlMapView.Name = "tmlMapView";
            this.tmlMapView.ScaleBarDrawMode = TMLScaleBarDrawMode.RightBottom;
            this.tmlMapView.Size = new System.Drawing.Size(699, 284);
            this.tmlMapView.TabIndex = 1;
            this.tmlMapView.TrackingPenColor = System.Drawing.Color.Black;
            this.tmlMapView.MapViewPaint += new System.Windows.Forms.PaintEventHandler(this.tmlMapView_MapViewPaint);
            this.tmlMapView.ActiveVectorLayerIndexChanged += new System.EventHandler(this.mapLegend_ActiveLayerIndexChanged);
            this.tmlMapView.MapToolModeChanged += new System.EventHandler(this.tmlMapView_MapToolModeChanged);
            // 
            // vSplitButton
            // 
            this.vSplitButton.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.vSplitButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.vSplitButton.Location = new System.Drawing.Point(0, 284);
            this.vSplitButton.Margin = new System.Windows.Forms.Padding(0);
            this.vSplitButton.Name = "vSplitButton";
            this.vSplitButton.Size = new System.Drawing.Size(887, 10);
            this.vSplitButton.TabIndex = 0;
            this.vSplitButton.Text = "^^^^^^^^^^^^^";
            this.vSplitButton.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            this.vSplitButton.UseVisualStyleBackColor = true;
            this.vSplitButton.Click += new System.EventHandler(this.vSplitButton_Click);
            // 
            // etatControler
            // 
            this.etatControler.Dock = System.Windows.Forms.DockStyle.Fill;
            this.etatControler.Location = new System.Drawing.Point(0, 0);
            this.etatControler.Name = "etatControler";
            this.etatControler.Size = new System.Drawing.Size(150, 46);
            this.etatControler.TabIndex = 0;
            this.etatControler.CuttingDesignerProgressEvent += new CuttingDesignerProgressEventHandler(this.etatControler_CuttingDesignerProgressEvent);
            this.etatControler.CuttingDesignerPasZrebEdited += new System.EventHandler(this.etatControler_CuttingDesignerPasZrebEdited);
            // 
            // statusStrip1
            // 
            this.statusStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.infoStatusLabel,
            this.toolStripProgressBar1});
            this.statusStrip1.Location = new System.Drawing.Point(0, 377);
            this.statusStrip1.Name = "statusStrip1";
            this.statusStrip1.Size = new System.Drawing.Size(887, 22);
            this.statusStrip1.TabIndex = 11;
            this.statusStrip1.Text = "statusStrip1";
            // 
            // infoStatusLabel
            // 
            this.infoStatusLabel.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.infoStatusLabel.Name = "infoStatusLabel";
            this.infoStatusLabel.Size = new System.Drawing.Size(48, 17);
            this.infoStatusLabel.Text = "Gotowy";
            this.infoStatusLabel.TextAlign = System.Drawing.ContentAlignment.TopLeft;
            // 
            // toolStripProgressBar1
            // 
            this.toolStripProgressBar1.Name = "toolStripProgressBar1";
            this.toolStripProgressBar1.Size = new System.Drawing.Size(700, 16);
            this.toolStripProgressBar1.Style = System.Windows.Forms.ProgressBarStyle.Marquee;
            this.toolStripProgressBar1.Visible = false;
            // 
            // timer1
            // 
            this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
            // 
            // tmlLayerInfoViewer
            // 
            this.tmlLayerInfoViewer.CoordinateNumberFormat = "0.00";
            this.tmlLayerInfoViewer.MapView = this.tmlMapView;
            // 
            // tmlMapExtentExplorer
            // 
            this.tmlMapExtentExplorer.MapView = this.tmlMapView;
            // 
            // timerFlash
            // 
            this.timerFlash.Tick += new System.EventHandler(this.timerFlash_Tick);
            // 
            // cuttingDesignerControler
            // 
            this.cuttingDesignerControler.Dock = System.Windows.Forms.DockStyle.Top;
            this.cuttingDesignerControler.GeoUndo = null;
            this.cuttingDesignerControler.LayerName = "";
            this.cuttingDesignerControler.Location = new System.Drawing.Point(0, 54);
            this.cuttingDesignerControler.MapView = this.tmlMapView;
            this.cuttingDesignerControler.Name = "cuttingDesignerControler";
            this.cuttingDesignerControler.Size = new System.Drawing.Size(887, 29);
            this.cuttingDesignerControler.TabIndex = 8;
            this.cuttingDesignerControler.CuttingDesignerChangeStatusEvent += new CuttingDesignerChangeStatusEventHandler(this.cuttingDesignerControler_CuttingDesignerChangeStatusEvent);
            this.cuttingDesignerControler.StatusInfoMessage += new StatusInfoEvent(this.cuttingDesignerControler_StatusInfoMessage);
            this.cuttingDesignerControler.AfterSelectionMessage += new AfterSelectionEvent(this.cuttingDesignerControler_AfterSelectionMessage);
            this.cuttingDesignerControler.CuttingDesignerForceAddLayerEvent += new CuttingDesignerForceAddLayerEventHandler(this.cuttingDesignerControler_CuttingDesignerForceAddLayerEvent);
            this.cuttingDesignerControler.CuttingDesignerPasZrebEdited += new System.EventHandler(this.cuttingDesignerControler_CuttingDesignerPasZrebEdited);
            this.cuttingDesignerControler.ForceRecountPasZreb += new RecountPasZreb(this.cuttingDesignerControler_ForceRecountPasZreb);
            this.cuttingDesignerControler.CuttingDesignerProgressEvent += new CuttingDesignerProgressEventHandler(this.etatControler_CuttingDesignerProgressEvent);
            // 
            // mapViewToolBar1
            // 
            this.mapViewToolBar1.Dock = System.Windows.Forms.DockStyle.Top;
            this.mapViewToolBar1.LayerInfoViewer = this.tmlLayerInfoViewer;
            this.mapViewToolBar1.Location = new System.Drawing.Point(0, 24);
            this.mapViewToolBar1.MapExtentExplorer = this.tmlMapExtentExplorer;
            this.mapViewToolBar1.MapView = this.tmlMapView;
            this.mapViewToolBar1.Name = "mapViewToolBar1";
            this.mapViewToolBar1.Size = new System.Drawing.Size(887, 30);
            this.mapViewToolBar1.TabIndex = 9;
            // 
            // MainForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(887, 399);
            this.Controls.Add(this.splitContainer1);
            this.Controls.Add(this.cuttingDesignerControler);
            this.Controls.Add(this.mapViewToolBar1);
            this.Controls.Add(this.mainMenuStrip);
            this.Controls.Add(this.statusStrip1);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MainMenuStrip = this.mainMenuStrip;
            this.Name = "MainForm";
            this.Text = "TAKSATOR - Plan cięć";
            this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
            this.Shown += new System.EventHandler(this.MainForm_Shown);
            this.Activated += new System.EventHandler(this.MainForm_Activated);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.MainForm_FormClosing);
            this.mainMenuStrip.ResumeLayout(false);
            this.mainMenuStrip.PerformLayout();
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel2.ResumeLayout(false);
            this.splitContainer1.ResumeLayout(false);
            this.splitContainer2.Panel1.ResumeLayout(false);
            this.splitContainer2.Panel2.ResumeLayout(false);
            this.splitContainer2.ResumeLayout(false);
            this.statusStrip1.ResumeLayout(false);
            this.statusStrip1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion

        #region Właściwości

        /// <summary>
        /// Sekcja konfiguracji z listami warstw otwartych w obrębach (z okna logowania).
        /// </summary>
        public ConfigurationSection ConfigSection
        {
            // Write-only. showLastLayers and SaveDistLayers use it without a null check, so it
            // must be assigned before the form is shown.
            set { configSection = value; }
        }

        /// <summary>
        /// Określa obiekt do komunikacji z bazą SQL (ma być zdefiniowany właściwy typ
        /// w zależności od użytego constructora)
        /// </summary>
        public DBMBaseManager BaseManager
        {
            set
            {
                // Gives the same manager to the wizard bar and the etat panel. It must be set
                // before Shown, because showForestDist queries through it there.
                dbManager = value;
                cuttingDesignerControler.BaseManager = dbManager;
                etatControler.BaseManager = dbManager;                
            }
        }
        #endregion  

        #region Obsługa zdarzeń dialogu

        /// <summary>
        /// Dodaje wybraną warstwę do mapy.
        /// </summary>
        private void addLayerStripMenuItem_Click(object sender, EventArgs e)
        {
            // Multiselect lets one AddLayer call load several shapefiles. FileName is cleared so
            // the dialog does not preselect the previous choice.
            openFileDialog1.Multiselect = true;
            openFileDialog1.FileName = "";            
            openFileDialog1.Filter = "*.shp|*.shp";
            if (openFileDialog1.ShowDialog() == DialogResult.OK)
            {
                string[] paths = openFileDialog1.FileNames;
                // remove=false keeps layers already on the map even if one has the same name.
                // forceOpQuestion=false suppresses the automatic-selection question after loading.
                AddLayer(paths, false, false);
            }
        }

        /// <summary>
        /// Aktualizuj paski narzędzi tematycznych zgodnie z aktywną warstwą
        /// </summary>
        private void UpdateToolBarsVisibility()
        {
             // Access active map layer
            int activeLayerIndex = this.tmlMapView.Map.GetActiveLayerIndex();
            // A negative index means there is no active layer. In that case, and when the active
            // layer is not a vector layer, the wizard bar gets an empty layer name.
            if (activeLayerIndex >= 0)
            {
                // Access active vector layer
                TMLVectorLayerBase vectorLayer = this.tmlMapView.Map.GetVectorLayer(activeLayerIndex);
                if (vectorLayer != null)
                {
                    // Passes both the bare file name and the full path joined from the layer's
                    // source folder, so source "maps" and name "PAS_ZREB.SHP" give
                    // "maps\PAS_ZREB.SHP".
                    cuttingDesignerControler.SetActiveLayer(((TMLLayer)vectorLayer).GetName());
                    cuttingDesignerControler.SetPath(Path.Combine(((TMLLayer)vectorLayer).GetSource(), ((TMLLayer)vectorLayer).GetName()));
                }
                else cuttingDesignerControler.SetActiveLayer("");
            }
            else cuttingDesignerControler.SetActiveLayer("");

        }

        /// <summary>
        /// Włączenie / wyłączenie odpowiednich pasków narzędzi tematycznych w zależości od aktywnej warstwy 
        /// </summary>
        private void mapLegend_ActiveLayerIndexChanged(object sender, EventArgs e)
        {
            // Wired to the map view's ActiveVectorLayerIndexChanged. Switching layers re-targets
            // the wizard bar and then clears the selection on every layer. ClearSelectionInLayers
            // also resets the Operacje/Ostęp menus and the edit buttons.
            UpdateToolBarsVisibility();
            ClearSelectionInLayers();
        }

        /// <summary>
        /// Wymuszona operacja dodawania warstwy na przykład z paska narzędzi warstwy
        /// </summary>        
        private void cuttingDesignerControler_CuttingDesignerForceAddLayerEvent(object sender, CuttingDesignerForceAddLayerEventArgs e)
        {
            // A null path list is the only case that shows an error. Otherwise the second argument
            // decides whether same-named layers are removed first. Outside strip-fragment mode,
            // regenerated files replace their old layers; in that mode they are added alongside.
            // e.Auto becomes forceOpQuestion.
            if (e.Path != null)
            {                
                if (pasZrebFragment)
                {
                    AddLayer(e.Path.ToArray(), false, e.Auto);
                }
                else
                {
                    AddLayer(e.Path.ToArray(), true, e.Auto);
                }
                return;
            }
            MessageBox.Show("Błąd wykonanie operacji!", "Błąd", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
 
        /// <summary>
        /// Wykonanie wszystkich operacji automatycznego naboru pasów do planu cięć
        /// </summary>
        private void MakeEtatAll(out int oblig, out int firsts, out int gz)
        {
            // Runs on a pool thread started by AllPasZrebOp. The plan is cleared, then first
            // strips, obligatory strips and GZ are added in that order, with ComputeEtatCur and
            // PopulateDataTable called after each step before the next starts. The out values are
            // the counts returned by AddFirst, AddAllOblig and AddGZ.
            etatControler.ClearAllPasZreb();
            etatControler.ComputeEtatCur();
            etatControler.PopulateDataTable();

            firsts = etatControler.AddFirst();
            etatControler.ComputeEtatCur();
            etatControler.PopulateDataTable();

            oblig = etatControler.AddAllOblig();
            etatControler.ComputeEtatCur();
            etatControler.PopulateDataTable();

            // The GZ step is recomputed too. The result shown afterwards comes from
            // RedrawRefresh in etatAllEnd.
            gz = etatControler.AddGZ();
            etatControler.ComputeEtatCur();
            etatControler.PopulateDataTable();
        }

        #endregion

        #region Operacje na warstwach

        /// <summary>
        /// Dodawanie, aktualizacja warstw
        /// </summary>        
        private void AddLayer(string[] path, bool remove, bool forceOpQuestion)
        {
            // Runs on the UI thread. It shows the progress bar, disables menus and map through
            // setUIbusy, and pumps messages so the status text paints. The loading itself happens
            // in AsyncAddLayer on a pool thread.
            infoStatusLabel.Text = "Otwieranie warstwy geometrycznej...";
            toolStripProgressBar1.Visible = true;
            Refresh();
            Application.DoEvents();
            setUIbusy(true);

            toolStripProgressBar1.Style = ProgressBarStyle.Marquee;
            // timer1 running marks a layer load in progress: the progress event handler reads it
            // and addLayerCompleted stops it. The 0 to 10 range is what timer1_Tick cycles
            // through.
            timer1.Enabled = true;
            toolStripProgressBar1.MarqueeAnimationSpeed = 100;
            toolStripProgressBar1.Minimum = 0;
            toolStripProgressBar1.Maximum = 10;
            toolStripProgressBar1.Value = 0;
            statusStrip1.Refresh();
            Refresh();
            Application.DoEvents();
            
            if (remove)
            {
                // With remove set, every vector layer whose name matches a path's file name
                // (case-insensitively) is removed before loading, so a regenerated file replaces
                // its old copy. The inner loop walks indexes downward so a removal does not shift
                // layers not yet checked.
                for (int h = 0; h < path.Length; h++)
                {
                    for (int i = tmlMapView.Map.GetVectorLayersCount() - 1; i >= 0; i--)
                    {
                        if (((TMLLayer)tmlMapView.Map.GetVectorLayer(i)).GetName().ToUpper() == Path.GetFileName(path[h]).ToUpper())
                        {
                            this.mapLegendService.RemoveLayer(i);
                        }
                    }
                }
            }
            // If no layer is left, an immediate redraw clears the old map image before the async
            // load begins.
            if (tmlMapView.Map.GetVectorLayersCount() == 0)
            {
                tmlMapView.RedrawMapView(true);
            }
            
            bool forcePasZrebQuestion;
            // Delegate BeginInvoke runs AsyncAddLayer on a thread-pool thread. The delegate is
            // passed as state so asyncAfterAddLayer can call EndInvoke on it. The out argument
            // here is a placeholder; the real value comes back from EndInvoke.
            AsyncCallback asc = new AsyncCallback(asyncAfterAddLayer);
            AsyncAddLayerInvoke aali = new AsyncAddLayerInvoke(AsyncAddLayer);
            aali.BeginInvoke(path, forceOpQuestion, out forcePasZrebQuestion, asc, aali);           
        }

        /// <summary>
        /// Dodawanie warstwy w trybie asynchronicznym
        /// </summary>
        /// <param name="paths"></param>
        /// <returns></returns>
        private string[] AsyncAddLayer(string[] paths, bool forceOpQuestion, out bool forcePasZrebQuestion)
        {
            // The flag is only echoed back, so the completion handler, which sees nothing but
            // EndInvoke results, knows whether to ask about automatic selection.
            forcePasZrebQuestion = forceOpQuestion;

            bool result = true;

            // Loads paths in order. As soon as AddVectorLayerShapefile returns null the method
            // returns null: later paths are not loaded, and layers already added stay on the map.
            for (int h = 0; result && h < paths.Length; h++)            
            {
                string path = paths[h];
                TMLVectorLayerShapefile tmlLayer = tmlMapView.Map.AddVectorLayerShapefile(path);
                if (tmlLayer != null)
                {
                    
                    // A new layer lands at the last index. maxIndex remembers that position so the
                    // layer can be moved into its drawing slot after styling.
                    int maxIndex = tmlMapView.Map.GetVectorLayersCount() - 1;
                    // Recognition uses the upper-cased file name only, so wydz_pol.SHP and
                    // WYDZ_POL.shp get the same styling. Names not listed get no styling but are
                    // still passed to reordering.
                    string name = ((TMLLayer)tmlLayer).GetName().ToUpper();
                    
                    //Rozpoznanie warstwy
                    switch (name)
                    {

                        // Utworzenie warstwy opisów wydzieleń
                        case "OW_PKT.SHP":
                            ForestMaps.CreateSubareaDesc(tmlLayer, "", true);
                            break;

                        // Utworzenie warstwy opisów oddziałów
                        case "OD_PKT.SHP":
                            ForestMaps.CreateCompartmentDesc(tmlLayer, true);
                            break;
                            
                         // Utworzenie warstwy obiektów liniowych Drogi i szlaki w ostępach
                        case "OST_LIN.SHP":
                            ForestMaps.CreateOstLin(tmlLayer, true);
                            break;
                            
                        // Utworzenie warstwy obiektów powierzchniowych Drogi i szlaki w ostępach
                        case "OST_POL.SHP":
                            ForestMaps.CreateOstPol(tmlLayer, true);
                            break;
                            
                        // Utworzenie warstwy oddziałów
                        case "ODDZ_POL.SHP":
                            ForestMaps.CreateOddzPol(tmlLayer, false, false, true);
                            break;

                        // Utworzenie warstwy wydzieleń
                        case "WYDZ_POL.SHP":
                            ForestMaps.CreateWydzPol(tmlLayer, true);
                            break;
                            
                        // Utworzenie warstwy bloków wydzieleń
                        case "WYDZ_BL.SHP":
                            ForestMaps.CreateWydzBl(tmlLayer, true);
                            break;
                             
                        // Utworzenie warstwy pasów zrębowych w wydzieleniach                        
                        case "PAS_ZREB.SHP":
                            ForestMaps.CreatePasZreb(tmlLayer, true);
                            // Loading pas_zreb also makes it the etat panel's work layer and gives
                            // the panel the map view. Removing the layer later sets WorkLayer back
                            // to null.
                            etatControler.WorkLayer = tmlLayer;
                            etatControler.MapView = tmlMapView;
                            break;

                        // Utworzenie warstwy wydzieleń wybranych do użytkowania
                        case "WYDZ_REB.SHP":
                            // The wydz_reb and dzial_zr styles both read from a pattern folder
                            // next to the executable. The dzial_zr styling also receives the
                            // database manager.
                            ForestMaps.CreateWydzReb(tmlLayer, Path.Combine(Application.StartupPath, "pattern"), true);
                            break;

                        // Utworzenie warstwy działek złożonych                        
                        case "DZIAL_ZR.SHP":
                            ForestMaps.CreateDzialZr(tmlLayer, dbManager, Path.Combine(Application.StartupPath, "pattern"), true);
                            break;
                        
                    }

                    // getLayerIndex returns the slot just before the first layer that belongs
                    // after this one. The move happens only when that slot differs from the
                    // layer's current last index.
                    int insertIndex = this.getLayerIndex(name);

                    if (insertIndex != maxIndex) { tmlMapView.Map.MoveVectorLayer(maxIndex, insertIndex); }
                }
                else { return null; }
            }
            return paths;
        }

        /// <summary>
        /// Funkcja wywoływana po zakończeniu asynchronicznego wczytywania warstw do TML
        /// </summary>
        /// <param name="msg"></param>
        private void addLayerCompleted(string msg, string[] paths, bool forcePasZrebQuestion)
        {
            // Runs on the UI thread through Invoke. timer1 is stopped first because, while it
            // runs, the progress event handler leaves the busy state in place.
            timer1.Enabled = false;
            infoStatusLabel.Text = "Gotowy...";
            toolStripProgressBar1.Visible = false;
            Refresh();
            Application.DoEvents();
            setUIbusy(false);
            // The legend is rebuilt even after an error, so it lists whatever layers did load.
            this.mapLegendService.RefreshLegendLayers();
            // A non-empty msg means EndInvoke threw the worker's exception. The map is redrawn to
            // show whatever was added before the failure.
            if (msg.Length > 0)
            {
                MessageBox.Show("Błąd podczas dodawania warstwy\n" + msg, "Błąd", MessageBoxButtons.OK, MessageBoxIcon.Error);
                tmlMapView.RedrawMapView(true);
            }
            else
            {
                //--- Jeżeli po raz pierwszy są wczytywane warstwy, to ekran ma pokazywać cały zakres
                int layersCount = tmlMapView.Map.GetVectorLayersCount();
                // Zooms to the full extent only when the loaded paths are all the layers on the
                // map, which happens when the map held no others. Three paths and three layers
                // zoom; one path added to four existing gives 1 against 5 and keeps the current
                // view.
                if (paths.Length == layersCount && paths.Length != 0)
                {
                    this.tmlMapView.Map.SetExtent(tmlMapView.Map.GetFullExtent());
                }
              


                this.tmlMapView.RedrawMapView(true);
                statusStrip1.Refresh();

                // Asks at most once per load, and only when the caller requested it,
                // strip-fragment mode is off and one of the loaded files is pas_zreb.
                if (forcePasZrebQuestion && !pasZrebFragment)
                {
                    for (int h = 0; h < paths.Length; h++)
                    {
                        if (Path.GetFileName(paths[h]).ToUpper() == "PAS_ZREB.SHP")
                        {
                            if (MessageBox.Show("Czy wykonać wszystkie operacje automatycznego naboru pasów zrębowych do planu cięć?", 
                                "Pytanie", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                            {
                                AllPasZrebOp();
                            }
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Wywołanie zwrotne po asynchronicznie wykonanej funkcji wczytującej warstwę
        /// </summary>
        private void asyncAfterAddLayer(IAsyncResult iresult)
        {
            // Runs on the pool thread that finished AsyncAddLayer. EndInvoke rethrows any
            // exception from the worker; it is caught and passed on as a message with null paths.
            // Invoke blocks this thread until the UI-thread handler returns.
            AsyncResult ar = (AsyncResult)iresult;
            AsyncAddLayerInvoke d = (AsyncAddLayerInvoke)ar.AsyncDelegate;
            AddLayerCompleted = new AddLayerCompletedDelegate(addLayerCompleted);
            string[] paths;
            bool forcePasZrebQuestion;
            try
            {
                paths = d.EndInvoke(out forcePasZrebQuestion, ar);
                this.Invoke(AddLayerCompleted, new object[] { "", paths, forcePasZrebQuestion });
            }
            catch (Exception ex)
            {
                this.Invoke(AddLayerCompleted, new object[] { ex.Message, null, false });
            }
        }

        #endregion
   
        #region Operacje planu cięć

        /// <summary>
        /// Ukrywa / pokazuje panel etatu (sugnalizuje cięcia)
        /// </summary>
        private void RecollapesEtatControler()
        {
            // Toggles the etat panel and keeps the menu check mark equal to its visibility. When
            // the panel is hidden, Panel1 takes the freed space and the map is redrawn.
            this.splitContainer1.Panel2Collapsed = !this.splitContainer1.Panel2Collapsed;
            showEtatToolStripMenuItem.Checked = !this.splitContainer1.Panel2Collapsed;
            if (!showEtatToolStripMenuItem.Checked)
            {
                tmlMapView.RedrawMapView(true);
            }
        }
 
        /// <summary>
        /// Obsługa menu pokazania / ukrycia panelu etatu
        /// </summary>        
        private void showEtatToolStripMenuItem_Click(object sender, EventArgs e)
        {
            RecollapesEtatControler();
        }

        /// <summary>
        /// Aktualizacja statusu odświeżenia dynamicznego planu cięć
        /// </summary>
        private void cuttingDesignerControler_CuttingDesignerChangeStatusEvent(object sender, CuttingDesignerChangeStatusEventArgs e)
        {
            // Only events whose layer name is exactly "PAS_ZREB.SHP" in upper case affect the
            // plan, and flashing in the etat panel is stopped first. A NewStatus of -1 skips
            // AddSingleVAreaObject; any other value is passed with the object index. An open strip
            // list is refreshed in both cases.
            if (e.LayerName == "PAS_ZREB.SHP")
            {
                etatControler.Flash = false;
                if (e.NewStatus != -1)
                {
                    etatControler.AddSingleVAreaObject(e.ObjectIndex, e.NewStatus);
                }
                if (pasZrebListForm != null) { pasZrebListForm.RefreshGrid(); }
            }
        }
        #endregion

        #region Menu Operacje
        /// <summary>
        /// Operacja usunięcia warstwy z aktualnego widoku
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void removeLayerStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                // Removes the legend's active layer. With no active layer (index below zero) it
                // only informs the user and returns before any redraw. An exception from removal
                // is shown, but the redraw and rescan below still run.
                int layerIndex = this.mapLegendService.ActiveLayerIndex;
                if (layerIndex >= 0)
                {
                    mapLegendService.RemoveLayer(layerIndex);
                }
                else
                {
                    MessageBox.Show("Wybierz warstwę do usunięcia z widoku mapy", "Info", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    return;
                }
            }
            catch (Exception ec)
            {
                MessageBox.Show("Błąd podczas usuwania warstwy\n" + ec.Message, "Błąd", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            // Redraws and re-targets the wizard bar at whatever layer is active now.
            tmlMapView.RedrawMapView(true);

            //aktualizuj paski narzędzi tematycznych
            UpdateToolBarsVisibility();

            // określenie czy była usunięta warstwa, która oznacza użytkownika pasa zrębowe
            bool pasZrebExist = false;
            bool wydzPolExist = false;
            bool oddzPolExist = false;
            bool owPktExist = false;

            // Rescans the remaining layers by upper-cased name so the dependent panels can be
            // reset for layer kinds no longer on the map. The remove-all handler repeats the same
            // scan.
            for (int h = 0; h < tmlMapView.Map.GetVectorLayersCount(); h++)
            {
                string name = ((TMLLayer)tmlMapView.Map.GetVectorLayer(h)).GetName();

                if (name.ToUpper() == "PAS_ZREB.SHP")
                {
                    pasZrebExist = true;
                }

                if (name.ToUpper() == "WYDZ_POL.SHP")
                {
                    wydzPolExist = true;
                }

                if (name.ToUpper() == "ODDZ_POL.SHP")
                {
                    oddzPolExist = true;
                }
                if (name.ToUpper() == "OW_PKT.SHP")
                {
                    owPktExist = true;
                }
            }
              
              
              
            //------------ jeżeli nie ma warstwy pasów zrębowych, to niech to odzwierciedla panel etatu ---------------
            if (!pasZrebExist)
            {
                // przypisz warstwę null
                this.etatControler.WorkLayer = null;

                //przelicz etat zaokrąglony na zero
                etatControler.ComputeEtatCur();

                //wyświetl aktualny plan cięć
                etatControler.RedrawRefresh();
            }
            
            //------------ Jeżeli nie ma warstwy wydzieleń, to niech to odzwierciedla panel kreatora
            if (!wydzPolExist)
            {
                // Each Clear call drops wizard-bar state tied to a layer kind that is no longer
                // loaded. It runs whenever that kind is absent, not only when it was the layer
                // just removed.
                cuttingDesignerControler.ClearWydzPol();
            }

            //------------ Jeżeli nie ma warstwy oddziałów, to niech to odzwierciedla panel kreatora
            if (!oddzPolExist)
            {
                cuttingDesignerControler.ClearOddzPol();
            }

            //------------ Jeżeli nie ma warstwy opisów wydzieleń, to niech to odzwierciedla panel kreatora
            if (!owPktExist)
            {
                cuttingDesignerControler.ClearOwPkt();
            }            
        }

        /// <summary>
        /// Obsługa przełączenia aktywnego widoku Aplikacji
        /// </summary>
        private void MainForm_Activated(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Po załadowaniu dialogu następuje wczytanie aktywnego obrębu leśnego
        /// </summary>
        private void showForestDist()
        {
            // Fills ForestDistrictForm with district codes from F_ARODES, then passes the chosen
            // code's last digit to both controls as ForestDist.
            int firstIndex = 0;
            int lastIndex = 0;
            int index = 0;
            ForestDistrictForm dlgForest = new ForestDistrictForm();

            int countForestDistrict = 0;

            try
            {
                // Groups on the first seven characters of TEMP_ADRESS_FOREST, built by the
                // manager's MidExpression, so each code appears once, in sorted order.
                IDataReader dr = dbManager.Connection.ExecuteReader("SELECT " + dbManager.MidExpression("TEMP_ADRESS_FOREST", 1, 7) + " FROM F_ARODES GROUP BY " + dbManager.MidExpression("TEMP_ADRESS_FOREST", 1, 7) + " ORDER BY 1");
                while (dr.Read())
                {
                    // Null and blank values are skipped, and so are codes shorter than seven
                    // characters.
                    if (dr.GetValue(0) != DBNull.Value && dr.GetString(0).Trim().Length > 0)
                    {
                        string adr_id = dr.GetString(0);
                        if (adr_id.Length >= 7)
                        {
                            try
                            {
                                // The code is read as positions 0–1, 3–4 and 6; positions 2 and 5
                                // are not parsed. For example "12-34-5" gives firstIndex 12,
                                // lastIndex 34 and index 5. A non-numeric part throws, and the
                                // catch below swallows it.
                                firstIndex = Convert.ToInt32(adr_id.Substring(0, 2));
                                if (adr_id.Length >= 5 && adr_id.Substring(3, 2).Trim().Length == 2) { lastIndex = Convert.ToInt32(adr_id.Substring(3, 2)); }
                                if (adr_id.Length >= 7 && adr_id.Substring(6, 1).Trim().Length == 1) { index = Convert.ToInt32(adr_id.Substring(6, 1)); }

                            }
                            catch
                            {
                                // wartość w bazie nie jest liczbą - pomijana
                            }

                            // Porsty test sprawdzający poprawność wprowadzonego numeru obrębu leśnego

                            if ((firstIndex > 0) && (firstIndex < 20)
                                && (lastIndex > 0) && (lastIndex < 99)
                                && (index > 0) && (index < 9))
                            {
                                // A code is accepted only when firstIndex is 1–19, lastIndex 1–98
                                // and index 1–8. "12-34-5" passes, while "20-34-5" or "12-99-5"
                                // would be dropped.
                                dlgForest.AddForestDistrict(adr_id);
                                countForestDistrict++;                            
                            }
                        }
                    }
                }
                dr.Close();
            }
            catch (Exception ex)
            {
                // On a database error the dialog is never shown, forestDistrict stays as it was
                // and both controls keep their previous ForestDist.
                MessageBox.Show("Błąd podczas odczytu listy obrębów leśnych z bazy danych!\n" + ex.Message, "Błąd", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;

            }

            // With no valid code the form closes before any layers are offered. FormClosing then
            // skips saving because forestDistrict is still empty.
            if (countForestDistrict == 0)
            {
                MessageBox.Show("Brak obrębów leśnych w bazie danych!", "Informacja", MessageBoxButtons.OK, MessageBoxIcon.Error);
                this.Close();
                return;
            }

           
            dlgForest.ShowDialog(this);
            // The dialog result is not checked, so ForestDistrict is read however the dialog was
            // closed.
            forestDistrict = dlgForest.ForestDistrict;

            this.Text = windowTitleWithDB + " - " + forestDistrict;

            int forestDist = 0;
            try
            {
                // Character 6 of the chosen code becomes ForestDist, so "12-34-5" gives 5. A
                // shorter or non-numeric code leaves it 0.
                forestDist = Convert.ToInt32(forestDistrict.Substring(6, 1));
            }
            catch { }
            cuttingDesignerControler.ForestDist = forestDist;
            etatControler.ForestDist = forestDist;
        }

        /// <summary>
        /// Zdarzenie wywoływane po załadowaniu okna głównego. Pokazuje wybór obrębu i ostatnio otwarte warstwy.
        /// </summary>
        private void MainForm_Shown(object sender, EventArgs e)
        {
            // forestDialogShow limits the district dialog and the last-layers dialog to the first
            // Shown call. The window title without the district is saved so showForestDist can
            // rebuild it.
            if (!forestDialogShow)
            {
                forestDialogShow = true;
                this.windowTitleWithDB = this.Text;
                this.showForestDist();

                // The district just chosen becomes the configuration key suffix. If the district
                // query failed it is empty, and the key is just "A".
                this.showLastLayers(forestDistrict);
            
            }
            // The wizard bar receives the legend service and the undo store only here, on every
            // Shown call.
            cuttingDesignerControler.MapLegendService = mapLegendService;
            cuttingDesignerControler.GeoUndo = editGeoUndo;
            

        }

        /// <summary>
        /// Zapisanie listy warstw otwartych dla obrębu leśnego
        /// </summary>
        /// <param name="forestDist"></param>
        private void SaveDistLayers(string forestDist)
        {
            // Stores the full path of every vector layer, in current map order, under "A" plus the
            // district code, for example "A12-34-5". InitStringArray creates the key the first
            // time, SetStringArray overwrites it afterwards, and Write persists the configuration.
            int numberOfLayers = tmlMapView.Map.GetVectorLayersCount();
            string[] paths = new string[numberOfLayers];
            for (int h = 0; h < numberOfLayers; h++)
            {
                TMLVectorLayerBase vl = tmlMapView.Map.GetVectorLayer(h);
                paths[h] = Path.Combine(((TMLLayer)vl).GetSource(), ((TMLLayer)vl).GetName());
            }

            if (this.configSection.ContainsProperty("A" + forestDist))
            {
                configSection.SetStringArray("A" + forestDist, paths);    
            }
            else
            {
                configSection.InitStringArray("A" + forestDist, paths);
            }
            this.configSection.Configuration.Write();
                       
            
        }

        /// <summary>
        /// Pobranie poprzednio otwartyuch warstw z danego obrębu i pokazanie ich w dialogu wyboru warstw
        /// </summary>
        private void showLastLayers(string forestDist)
        {
           
            // Offers the paths saved at the last close for this district. Nothing happens when the
            // key is missing or its list is empty. Only a Yes answer loads the files left
            // selected, without removing existing layers.
            if (configSection.ContainsProperty("A" + forestDist)) 
            {
                string[] paths = configSection.GetStringArray("A" + forestDist);
                if (paths.Length > 0)
                {
                    LastLayersForm dlg = new LastLayersForm();
                    for (int h = 0; h < paths.Length; h++)
                    {
                        dlg.AddFile(paths[h]);
                    }

                    if (dlg.ShowDialog(this) == DialogResult.Yes) 
                    {

                        List<string> files = dlg.GetSelectionFiles();
                        AddLayer(files.ToArray(), false, false);
                    }
                }
            }
        }

        /// <summary>
        /// Zdarzenie obsługuje zamknięcie aplikacji
        /// </summary>       
        private void MainForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // The layer list is saved only for a district code of at least seven characters, the
            // length showForestDist parses. Undo backups are deleted on every close.
            if (this.forestDistrict.Length > 6)
            {
                SaveDistLayers(forestDistrict);
            }
            editGeoUndo.DeleteBackUp();         
        }

        #endregion

        #region MapView

        /// <summary>
        /// Obsługa zdarzenia przerysowania warstwy mapy - rysowanie podglądu obiektów mapy
        /// z zastosowaniem stylów CID
        /// </summary>
        private void tmlMapView_MapViewPaint(object sender, PaintEventArgs e)
        {
            // Draws the wizard bar's temporary geometry on top of each map repaint.
            cuttingDesignerControler.DrawBuffer(e.Graphics);
        }

        /// <summary>
        /// Znalezienie indeksu warstwy tak, aby istniejąca warstwa geometryczna bo przesunięciu
        /// znajdowała się w odpowiedniej kolejności rysowania.
        /// </summary>
        private int getLayerIndex(string layerName)
        {
            // The list fixes drawing order: names earlier in it belong at lower map indexes. The
            // 1:25 000 layers come before the 1:5 000 ones.
            ArrayList ar = new ArrayList();
            // Warstwy skali 1 : 25 000
            ar.Add("O_PODST.SHP");
            ar.Add("ODDZ_POL.SHP");
            ar.Add("WYDZ_POL.SHP");
            ar.Add("OW_PKT.SHP");
            ar.Add("OD_PKT.SHP");
            ar.Add("OST_POL.SHP");
            ar.Add("OST_LIN.SHP");

            // Warstwy skali 1 : 5 000
            ar.Add("WYDZ_REB.SHP");
            ar.Add("WYDZ_BL.SHP");
            ar.Add("PAS_ZREB.SHP");
            ar.Add("DZIAL_ZR.SHP");

            // Without a break the last match would win, but the names are distinct so there is at
            // most one. layerName must already be upper-cased, as AsyncAddLayer passes it.
            int index = -1;
            for (int h = 0; h < ar.Count; h++)
            {
                if (layerName == ar[h].ToString())
                {
                    index = h;
                }
            }

            int maxIndex = tmlMapView.Map.GetVectorLayersCount() - 1;

            // The result is the lowest map index among layers whose names come later in the list,
            // or the last index if there are none. For a map of ODDZ_POL(0), PAS_ZREB(1) and a new
            // WYDZ_POL(2), PAS_ZREB is later in the list, so the result is 1; ODDZ_POL is earlier
            // and is ignored. A name not in the list returns the last index, so that layer is not
            // moved.
            if (index >= 0)      //czyli jsli znalazła się na liście
            {
                for (int i = 0; i < tmlMapView.Map.GetVectorLayersCount(); i++)
                {
                    for (int j = index + 1; j < ar.Count; j++)
                    {
                        // Przesunięta warstwa musi być wstawiona przed warstwą o większym indeksie w liście
                        if ((ar[j].ToString() == ((TMLLayer)tmlMapView.Map.GetVectorLayer(i)).GetName().ToUpper()) && (i < maxIndex))
                        {
                            maxIndex = i;
                        }
                    }
                }
            }
            return maxIndex;
        }

        #endregion

        #region Obsługa pozostałych zdarzeń

        private void zamknijToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Moves the active legend layer one index up. The upper bound check leaves a layer already
        /// at the last index where it is.
        /// </summary>
        private void moveUpLayerToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (mapLegendService.GetLayersCount() > 0)
            {
                if (mapLegendService.ActiveLayerIndex < mapLegendService.GetLayersCount() - 1)
                {
                    mapLegendService.MoveLayer(mapLegendService.ActiveLayerIndex, mapLegendService.ActiveLayerIndex + 1);
                }
            }
        }

        /// <summary>
        /// Moves the active legend layer one index down. A layer at index 0 stays put.
        /// </summary>
        private void moveDownLayerToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (mapLegendService.GetLayersCount() > 0)
            {
                if (mapLegendService.ActiveLayerIndex > 0)
                {
                    mapLegendService.MoveLayer(mapLegendService.ActiveLayerIndex, mapLegendService.ActiveLayerIndex - 1);
                }
            }
        }

        /// <summary>
        /// Otwiera kreator warstw pochodnych
        /// </summary>        
        private void oPodstToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // With an o_podst layer on the map the wizard runs on it. Otherwise it can still start
            // with an empty name and path when the database has a G_SUBAREA table. The selected
            // ostęp number, or -1, is passed in both cases.
            TMLVectorLayerBase layer = FindLayer("O_PODST.SHP");
            if (layer != null)
            {
                runGeomWizard(layer, this.FindNrOst());
            }
            else if (dbManager.Connection.ContainsTable("G_SUBAREA"))
            {
                runGeomWizard(null, this.FindNrOst());
            }
            else
            {
                MessageBox.Show("Operacja wymaga warstwy obiektów podstawowych (o_podst) na mapie lub zapisanej geometrii w bazie danych", "Informacja", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }

        /// <summary>
        /// Wyszukuje na mapie warstwę o podanej nazwie
        /// </summary>        
        private TMLVectorLayerBase FindLayer(string sLayerPath)
        {
            // Matches file names case-insensitively and returns the first matching layer, or null.
            // A second layer with the same name is never found.
            TMLVectorLayerBase layer = null;
            for (int i = 0; i < tmlMapView.Map.GetVectorLayersCount(); i++)
            {
                string name = ((TMLLayer)(tmlMapView.Map.GetVectorLayer(i))).GetName();
                if (name.ToUpper() == sLayerPath.ToUpper())
                {
                    layer = tmlMapView.Map.GetVectorLayer(i);
                    break;
                }
            }
            return layer;
        }

        /// <summary>
        /// Starts the wizard by layer name and full path, or with empty strings when there is no
        /// layer. nrOst is -1 when no ostęp is selected.
        /// </summary>
        private void runGeomWizard(TMLVectorLayerBase layer, int nrOst)
        {
           
            // Both menu items of the wydz_bl wizard set pasZrebFragment themselves; every other wizard clears it.
            if (layer == null || ((TMLLayer)layer).GetName().ToUpper() != "WYDZ_BL.SHP")
                pasZrebFragment = false;
            if (layer == null)
            {
                cuttingDesignerControler.RunLayerWizard("", "", nrOst);
            }
            else
            {
                cuttingDesignerControler.RunLayerWizard(((TMLLayer)layer).GetName(), Path.Combine(((TMLLayer)layer).GetSource(), ((TMLLayer)layer).GetName()), nrOst);
            }
        }

        /// <summary>
        /// Otwiera kreator ostępów
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void oddzToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Requires oddz_pol on the map. The selected ostęp number, if any, is still passed to
            // the wizard.
            TMLVectorLayerBase layer = FindLayer("ODDZ_POL.SHP");
            if (layer != null)
            {
                runGeomWizard(layer, this.FindNrOst());
            }
            else
            { MessageBox.Show("Operacja wymaga warstwy oddziałów (oddz_pol) na mapie", "Informacja", MessageBoxButtons.OK, MessageBoxIcon.Information); }

        }

        /// <summary>
        /// Returns NR_OST of the selected ost_pol object, or -1 when the layer is missing or
        /// nothing is selected. With several objects selected, the loop overwrites nrOst each time,
        /// so the last one wins: selections holding 4 and 7 return 7.
        /// </summary>
        private int FindNrOst()
        {
            int nrOst = -1;
            TMLVectorLayerBase layer = FindLayer("OST_POL.SHP");
            if (layer != null)
            {
                int attrIndex = layer.FindFieldIndex("NR_OST");
                int shapeCount = layer.GetSelectionCount();
                if (shapeCount > 0)
                {
                    for (int j = 0; j < shapeCount; j++)
                    {
                        int index = layer.GetSelectionShapeIndex(j);
                        nrOst = layer.ReadIntegerAttribute(index, attrIndex);
                    }
                }
            }
            return nrOst;

        }

        /// <summary>
        /// Otwiera kreator kierunków cięć
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ostToolStripMenuItem_Click(object sender, EventArgs e)
        {
            TMLVectorLayerBase layer = FindLayer("OST_POL.SHP");
            if (layer != null)
            {
                runGeomWizard(layer, this.FindNrOst());
            }
            else { MessageBox.Show("Operacja wymaga warstwy ostępów (ost_pol) na mapie", "Informacja", MessageBoxButtons.OK, MessageBoxIcon.Information); }
        }

        /// <summary>
        /// Otwiera kreator wyboru drzewostanów do użytkowania
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void wydzPolToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // These Operacje entries pass -1 as the ostęp number, unlike their Ostęp menu
            // counterparts, which pass FindNrOst.
            TMLVectorLayerBase layer = FindLayer("WYDZ_POL.SHP");
            if (layer != null)
            {
                runGeomWizard(layer, -1);
            }
            else { MessageBox.Show("Operacja wymaga warstwy wydzieleń (wydz_pol) na mapie.", "Informacja", MessageBoxButtons.OK, MessageBoxIcon.Information); }
        }

        /// <summary>
        /// Otwiera kreator bloków drzewostanów
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void wydzRebDrzewostanówToolStripMenuItem_Click(object sender, EventArgs e)
        {
            TMLVectorLayerBase layer = FindLayer("WYDZ_REB.SHP");
            if (layer != null)
            {
                runGeomWizard(layer, -1);
            }
            else { MessageBox.Show("Operacja wymaga warstwy wydzieleń wybranych do użytkownia (wydz_reb) na mapie.", "Informacja", MessageBoxButtons.OK, MessageBoxIcon.Information); }
        }

        /// <summary>
        /// Otwiera kreator pasów zrębowych w wydzieleniach
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void wydzBlToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Reset here as well as in runGeomWizard, so the flag is false even when wydz_bl is
            // missing and no wizard starts.
            pasZrebFragment = false;
            TMLVectorLayerBase layer = FindLayer("WYDZ_BL.SHP");
            if (layer != null)
            {
                runGeomWizard(layer, -1);
            }
            else { MessageBox.Show("Operacja wymaga warstwy bloków wydzieleń wybranych do użytkownia (wydz_bl) na mapie.", "Informacja", MessageBoxButtons.OK, MessageBoxIcon.Information); }
        }

        /// <summary>
        /// Otwiera kreator działek zrębowych
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void pasZrebToolStripMenuItem_Click(object sender, EventArgs e)
        {
            TMLVectorLayerBase layer = FindLayer("PAS_ZREB.SHP");
            if (layer != null)
            {
                runGeomWizard(layer, -1);
            }
            else { MessageBox.Show("Operacja wymaga warstwy pasów zrębowych w wydzieleniach (pas_zreb) na mapie.", "Informacja", MessageBoxButtons.OK, MessageBoxIcon.Information); }
        }

        /// <summary>
        /// Ukrycie / pokazanie panelu pana cięć
        /// </summary>        
        private void vSplitButton_Click(object sender, EventArgs e)
        {
            RecollapesEtatControler();
        }

        /// <summary>
        /// Obsługa zmiany narzędzia mapy
        /// </summary>
        private void tmlMapView_MapToolModeChanged(object sender, EventArgs e)
        {
            // Lets the wizard bar react whenever the user switches map tools.
            this.cuttingDesignerControler.MapToolChanged();
        }

        /// <summary>
        /// Zapis wskazówek gospodarczych do bazy danych na podstawie warstwy pasów zrębowych
        /// </summary>        
        private void wirteMeasureDdToolStripMenuItem_Click(object sender, EventArgs e)
            {
            // Writing cues requires pas_zreb on the map with all five attributes nr_dz, id_adres,
            // rebnia, pow and proc. Any FindFieldIndex result below zero stops with a warning
            // before anything is written.
            TMLVectorLayerBase layer = FindLayer("PAS_ZREB.SHP");
            if (layer == null)
            {
                MessageBox.Show("Zapis wskazówek możliwy jest tylko, gdy na mapie znajduje się warstwa pasów zrębowych w wydzieleniach (pas_zreb)!", "Informacja", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            int fieldIndexNrDz = layer.FindFieldIndex("nr_dz");
            int fieldIndexAdres = layer.FindFieldIndex("id_adres");
            int fieldIndexRebnia = layer.FindFieldIndex("rebnia");
            int fieldIndexPow = layer.FindFieldIndex("pow");
            int fieldIndexProc = layer.FindFieldIndex("proc");
            if (fieldIndexNrDz < 0 ||
                fieldIndexAdres < 0 ||
                fieldIndexRebnia < 0 ||
                fieldIndexPow < 0 ||
                fieldIndexProc < 0)
            {
                MessageBox.Show("Brak odpowiednich atrybutów w warstwie pasów zrębowych w wydzieleniach (pas_zreb)", "Błąd", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }   


            if (MessageBox.Show("Czy wykonać zapis wskazówek gospodarczych do bazy danych?",
                "Pytanie", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
            {
                infoStatusLabel.Text = "Zapis wskazówek gospodarczych do bazy danych...";
                // Block style with a 0–100 range, because WriteCueClass advances the bar one step
                // at a time through the ProgressStep delegate.
                toolStripProgressBar1.Style = ProgressBarStyle.Blocks;
                toolStripProgressBar1.Visible = true;
                Refresh();
                Application.DoEvents();
                setUIbusy(true);
                toolStripProgressBar1.Minimum = 0;
                toolStripProgressBar1.Maximum = 100;
                toolStripProgressBar1.Value = 0;
                statusStrip1.Refresh();

                // Zapis asynchroniczny
                ProgressStepDelegate psd = new ProgressStepDelegate(ProgressStep);
                // WriteCueClass receives the layer, the manager, the chosen district and the
                // progress callback. Its WriteCue runs on a pool thread, and the three out counts
                // arrive only through EndInvoke in WriteCueCallBack.
                writeCueClass = new WriteCueClass(layer, dbManager, this.forestDistrict, psd);
                AsyncCallback asc = new AsyncCallback(WriteCueCallBack);
                int zup;
                int iiia;
                int zloz;
                AsyncWriteCue awc = new AsyncWriteCue(writeCueClass.WriteCue);
                awc.BeginInvoke(out zup, out iiia, out zloz, asc, awc);
            }
        }

        private void WriteCueCallBack(IAsyncResult iresult)
        {
            // Pool-thread callback. An exception from WriteCue surfaces at EndInvoke and is
            // reported through WriteCueCompleted with all three counts set to zero.
            AsyncResult ar = (AsyncResult)iresult;
            AsyncWriteCue d = (AsyncWriteCue)ar.AsyncDelegate;
            WriteCueEnd = new WriteCueEndDelegate(WriteCueCompleted);
            try
            {
                int zup;
                int iiia;
                int zloz;
                d.EndInvoke(out zup, out iiia, out zloz, ar);
                this.Invoke(WriteCueEnd, new object[] { "", zup, iiia, zloz });
            }
            catch (Exception ex)
            {
                this.Invoke(WriteCueEnd, new object[] { ex.Message, 0, 0, 0 });
            }
        }

        private void ProgressStep()
        {
            // Called from the worker thread, so it re-posts itself to the UI thread with Invoke,
            // which waits until the step is done. Each call adds 1 and stops at Maximum: with
            // Maximum 100, a 150-step write shows a full bar for its last 50 steps.
            if (this.InvokeRequired)
            {
                this.Invoke(new ProgressStepDelegate(ProgressStep));
                return;
            }
            else
            {
                if (toolStripProgressBar1.Value < toolStripProgressBar1.Maximum)
                {
                    toolStripProgressBar1.Value = toolStripProgressBar1.Value + 1;
                }                 
            }
 
        }

        /// <summary>
        /// Wywołanie zwrotne - wywoływane po zakończenie pracy WriteCue
        /// </summary>
        /// <param name="msg"></param>
        private void WriteCueCompleted(string msg, int zup, int iiia, int zloz)
        {
            // Restores the UI before any message box appears. The reported total is the sum of the
            // three counts, so zup 5, iiia 2 and zloz 1 give 8.
            infoStatusLabel.Text = "Gotowy...";
            toolStripProgressBar1.Visible = false;
            Refresh();
            Application.DoEvents();
            setUIbusy(false);
            toolStripProgressBar1.Value = 0;
            statusStrip1.Refresh();

            if (msg.Length > 0)
            {
                MessageBox.Show("Błąd podczas tworzenia wskazówek\n\n" + msg, "Błąd", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            else
            {
                MessageBox.Show(
                    "Tworzenie wskazówek w bazie danych zakończone.\n\nLicza wskazówek: " +
                    (zup + iiia + zloz).ToString() +
                    "\n w tym: \n   dla rębni zupełnych: " +
                    zup.ToString() + "\n   dla rębni IIIA: " +
                    iiia.ToString() + "\n   dla rębni złożonych: " +
                    zloz.ToString(), "Informacja", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }

        /// <summary>
        /// Dodaje do planu cięć wszystkie pasy obligatoryjne
        /// </summary>        
        private void wyToolStripMenuItem_Click(object sender, EventArgs e)
        {
            etatControler.AddAllOblig();
        }

        /// <summary>
        /// Odbiór informacji od TML o postępie pracy nad planem cięć
        /// </summary>
        private void etatControler_CuttingDesignerProgressEvent(object sender, CuttingDesignerProgressEventArgs e)
        {
            // Both the wizard bar and the etat panel raise this event, possibly from worker
            // threads. When called off the UI thread, the handler re-enters itself there through
            // Invoke and returns.
            if (this.InvokeRequired)
            {
                UpdateProgressBar = new UpdateProgressBarDelegate(etatControler_CuttingDesignerProgressEvent);
                this.Invoke(UpdateProgressBar, new object[] { sender, e });
                return;
            }
                                
            // Step 0 starts a run: the label text, the range and the busy state all come from the
            // event.
            if (e.Step == 0)   // inizjalizacja w kroku 0
            {
                infoStatusLabel.Text = e.Info;
                toolStripProgressBar1.Visible = true;
                Refresh();
                Application.DoEvents();
                setUIbusy(true);
                toolStripProgressBar1.Minimum = e.Min;
                toolStripProgressBar1.Maximum = e.Max;
                toolStripProgressBar1.Value = 0;
                statusStrip1.Refresh();
            }
            else
            {
                // A step equal to Max ends the run. While timer1 is enabled, a layer load owns the
                // bar and the busy state, so they are left for addLayerCompleted to restore. Any
                // other step sets Value directly, so with Min 0 and Max 50, step 20 fills two
                // fifths.
                if (e.Step == e.Max)      // Nie wykonuj kończącego kroku, jeżeli jest używany timer
                {
                    if (timer1.Enabled == false) {
                        infoStatusLabel.Text = "";
                        toolStripProgressBar1.Visible = false;
                        Refresh();
                        Application.DoEvents();
                        setUIbusy(false);
                    }
                    statusStrip1.Refresh();
                }
                else
                {
                    toolStripProgressBar1.Value = e.Step;
                }
            }
        }

        /// <summary>
        /// Wykonuje całą automatyczną klasyfikację plau cięć dla dostępnych pasów zrębowych
        /// </summary>
        private void AllPasZrebOp()
        {            
            //wywołanie funkcji asynchronicznie
            AsyncCallback etatAllcallback = new AsyncCallback(CallBackEndAll);            
            AsyncEtatAllInvoke allInvoker = new AsyncEtatAllInvoke(MakeEtatAll);            
            int oblig;
            int firsts;
            int gz;
            // Delegate out values travel by position. The second slot receives MakeEtatAll's
            // firsts count and the third its gz count, whatever these locals are called.
            // CallBackEndAll forwards them in the same order.
            allInvoker.BeginInvoke(out oblig, out gz, out firsts, etatAllcallback, allInvoker);
        }

        /// <summary>
        /// Obsługa menu automatycznego nabierania etatu
        /// </summary>        
        private void wykonajWszystkieOperacjeAutomatyczneToolStripMenuItem_Click(object sender, EventArgs e)
        {
            AllPasZrebOp();
        }

        /// <summary>
        /// Obsługa menu czyszczenia planu cięć
        /// </summary>        
        private void etatClearToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Clears the plan on a pool thread and finishes through CallBackEnd and etatEnd, like
            // the other single etat operations.
            AsyncCallback etatcallback = new AsyncCallback(CallBackEnd);
            AsyncEtatInvoke invoker = new AsyncEtatInvoke(ClearAllPasZreb);
            invoker.BeginInvoke(etatcallback, invoker);        
        }

        /// <summary>
        /// Operacja asynchroniczna dla czyszczenia planu cięć
        /// </summary>
        private int ClearAllPasZreb()
        {
            // Returns -1 so etatEnd knows there is no count to report and skips the count message.
            etatControler.ClearAllPasZreb();
            etatControler.ComputeEtatCur();
            return -1;
        }

        /// <summary>
        /// Obsługa menu naboru pasów obligatoryjnych
        /// </summary>        
        private void etatObligiePasyObligatoryjneToolStripMenuItem_Click(object sender, EventArgs e)
        {
            AsyncCallback etatcallback = new AsyncCallback(CallBackEnd);
            AsyncEtatInvoke invoker = new AsyncEtatInvoke(AddAllOblig);
            invoker.BeginInvoke(etatcallback, invoker);
        }

        /// <summary>
        /// Operacja asynchroniczna dla naboru wydzieleń obligatoryjnych
        /// </summary>
        private int AddAllOblig()
        {
            // The current etat is recomputed only when at least one strip was added. The count,
            // including 0, is reported by etatEnd.
            int oblig = etatControler.AddAllOblig();
            if (oblig > 0)
            {
                etatControler.ComputeEtatCur();
            }
            return oblig;
        }

        /// <summary>
        /// Operacja asynchroniczna dla naboru pierwszych pasów
        /// </summary>
        private int AddFirsts()
        {
            // Follows the AddAllOblig pattern: the current etat is recomputed only when AddFirst
            // added something.
            int firsts = etatControler.AddFirst();
            if (firsts > 0)
            {
                etatControler.ComputeEtatCur();
            }
            return firsts;
        }

        /// <summary>
        /// Obsługa menu nabieranie etatu gospodarstwa GZ
        /// </summary>        
        private void etatGZToolStripMenuItem_Click(object sender, EventArgs e)
        {
            AsyncCallback etatcallback = new AsyncCallback(CallBackEnd);
            AsyncEtatInvoke invoker = new AsyncEtatInvoke(AddGZ);
            invoker.BeginInvoke(etatcallback, invoker);

        }

        /// <summary>
        /// Operacja asynchroniczna nabierania etatu gospodarstwa GZ
        /// </summary>
        private int AddGZ()
        {
            // Same pattern for GZ: the current etat is recomputed only for a positive count.
            int gz = etatControler.AddGZ();
            if (gz > 0)
            {
                etatControler.ComputeEtatCur();
            }
            return gz;
        }

        /// <summary>
        /// Metoda wywoływana po zakończeniu operacji asynchronicznej
        /// </summary>
        private void CallBackEnd(IAsyncResult iresult)
        {
            // Shared completion for the clear, obligatory, first-strip and GZ operations. The
            // integer from EndInvoke is forwarded unchanged, and an exception becomes an error
            // message with count 0.
            AsyncResult ar = (AsyncResult)iresult;
            AsyncEtatInvoke d = (AsyncEtatInvoke)ar.AsyncDelegate;
            EtatEnd = new EtatEndDelegate(etatEnd);
            try
            {
                int counter = d.EndInvoke(ar);
                this.Invoke(EtatEnd, new object[] { "", counter });
            }
            catch (Exception ex)
            {
                this.Invoke(EtatEnd, new object[] { ex.Message, 0 });
            }
        }

        /// <summary>
        /// Metoda wywoływana po zakończeniu operacji asynchronicznej
        /// </summary>
        private void CallBackEndAll(IAsyncResult iresult)
        {
            // Counterpart of CallBackEnd for MakeEtatAll's three counts. On an error all three are
            // sent as 0.
            AsyncResult ar = (AsyncResult)iresult;
            AsyncEtatAllInvoke d = (AsyncEtatAllInvoke)ar.AsyncDelegate;
            EtatAllEnd = new EtatAllEndDelegate(etatAllEnd);
            try
            {
                int oblig;
                int firsts;
                int gz;
                // By position, the local named gz receives the firsts count and the local named
                // firsts the gz count. The Invoke array keeps that order, which matches
                // etatAllEnd's firsts and gz parameters.
                d.EndInvoke(out oblig, out gz, out firsts, ar);
                this.Invoke(EtatAllEnd, new object[] { "", oblig, gz, firsts });
            }
            catch (Exception ex)
            {
                this.Invoke(EtatAllEnd, new object[] { ex.Message, 0, 0, 0 });
            }
        }

        /// <summary>
        /// Obsługa wywołania zakończenia działania metody automatycznego naboru lub czyszczenia
        /// planu cięć
        /// </summary>
        /// <param name="errMsg">Opis błędu</param>
        /// <param name="counter">Liczba dodanych pasów</param>
        private void etatEnd(string errMsg, int counter)
        {
            // The etat panel is redrawn first, so it shows the current plan even after an error.
            // Counts of zero or more are reported; the -1 from ClearAllPasZreb is not.
            etatControler.RedrawRefresh();
            if (errMsg.Length > 0)
            {
                MessageBox.Show(errMsg, "Błąd", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            else
            {
                if (pasZrebListForm != null) { pasZrebListForm.RefreshGrid(); }
                if (counter >= 0)
                {
                    MessageBox.Show("Operacja zakończona. Liczba dodanych pasów zrębowych do planu cięć: " + counter.ToString(), "Informacja", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
            }
        }

        /// <summary>
        /// Obsługa wywołania zakończenia działania metody automatycznego naboru wszystkich pasów zrębowych
        /// </summary>        
        private void etatAllEnd(string errMsg, int oblig, int firsts, int gz)
        {
            // On success, an open strip list is refreshed and the three counts are reported. On an
            // error, only the message is shown.
            etatControler.RedrawRefresh();
            if (errMsg.Length > 0)
            {
                MessageBox.Show(errMsg, "Błąd", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            else
            {
                if (pasZrebListForm != null) { pasZrebListForm.RefreshGrid(); }
                MessageBox.Show("Operacja automatycznego naboru pasów zrębowych do planu cięć zakończona!\n\nLiczba dodanych pasów:" +
                                "\n   z wydzieleniami obligatoryjnymi: " + oblig.ToString() +
                                "\n   pierwsze pasy: " + firsts.ToString() +
                                "\n   dla gospodarstwa GZ: " + gz.ToString() + "", "Informacja", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }

        }


        /// <summary>
        /// Robi progress bar animacją
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void timer1_Tick(object sender, EventArgs e)
        {
            // Cycles Value 0, 1, … up to Maximum and back to 0. With the Maximum of 10 set by
            // AddLayer, one cycle takes eleven ticks.
            if (toolStripProgressBar1.Value >= toolStripProgressBar1.Maximum)
            {
                toolStripProgressBar1.Value = 0;
            }
            else
            {
                toolStripProgressBar1.Value = toolStripProgressBar1.Value + 1;
            }
        }

        /// <summary>
        /// Wyświetlenie informacji o typie zdarzenia na pasku stanu
        /// </summary>        
        private void cuttingDesignerControler_StatusInfoMessage(string msg)
        {
            // Refreshing the strip paints the new text at once, even while the UI thread is busy.
            this.infoStatusLabel.Text = msg;
            statusStrip1.Refresh();
        }

        /// <summary>
        /// Zdarzenie przeliczenia pasów zrębowych
        /// </summary>        
        private void cuttingDesignerControler_ForceRecountPasZreb()
        {
            // Strips are recounted first, then the current etat is computed from them, then the
            // panel is redrawn.
            etatControler.ComputePasZreb();
            etatControler.ComputeEtatCur();
            etatControler.RedrawRefresh();
        }
        #endregion        

        /// <summary>
        /// Pokazuje dialog O programie
        /// </summary>        
        private void oProgramieToolStripMenuItem_Click(object sender, EventArgs e)
        {
            FormHelpAbout dlg = new FormHelpAbout();
            dlg.ShowDialog();
        }

        /// <summary>
        /// Obsługa wyszukiwania
        /// </summary>        
        private void findCompartmentToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Czy jest warstwa oddziałów na mapie
            bool isWarstwaODDZ = false;
            // When oddz_pol is found, the loop breaks with VectorLayerOddz still pointing at it.
            TMLVectorLayerShapefile VectorLayerOddz = null;
            for (int h = 0; h < tmlMapView.Map.GetVectorLayersCount(); h++)
            {
                VectorLayerOddz = tmlMapView.Map.GetVectorLayer(h) as TMLVectorLayerShapefile;
                string name = ((TMLLayer)VectorLayerOddz).GetName();
                if (name.ToUpper() == "ODDZ_POL.SHP")
                {
                    isWarstwaODDZ = true;
                    break;
                }
            }

            if (!isWarstwaODDZ) 
            {
               MessageBox.Show("Brak warstwy oddziałów (oddz_pol) na mapie", "Ostrzeżenie", MessageBoxButtons.OK, MessageBoxIcon.Warning);
               return; 
            }


            // Czy jest w grupie atrybutów oddziału poprawny atrybut do znalezienia obiektu ADR_LES
            int fieldIndexAdrLes = VectorLayerOddz.FindFieldIndex("ADR_LES");
                        
            // Jest szukana warstwa i jest atrybut z numerm adresowym 
            if(fieldIndexAdrLes >= 0)
            {
                FindCompartmentForm dlg = new FindCompartmentForm();
                dlg.ForestDistrict = forestDistrict;
                if (dlg.ShowDialog() == DialogResult.OK)
                {
                    // Numer szukanego oddziału
                    string searchText = dlg.Compartment;

                    // Szukanie i opdbicie najwyższego obiektu oddziału o danym numerze
                    int shapeCount = VectorLayerOddz.GetShapesCount();
                    string adrLes;
                    for (int shapeIndex = 0; shapeIndex < shapeCount; shapeIndex++)
                    {
                        adrLes = VectorLayerOddz.ReadStringAttribute(shapeIndex, fieldIndexAdrLes);
                        // Compares characters 11–16 of ADR_LES, trimmed, with the compartment
                        // number entered. Values shorter than 17 characters are skipped. Only the
                        // first matching shape in layer order is shown, and then the loop stops.
                        if (adrLes.Length >= 17 && adrLes.Substring(11, 6).Trim() == searchText)
                        {
                            double minX;
                            double minY;
                            double maxX;
                            double maxY;
                           
                            VectorLayerOddz.GetShape(shapeIndex).GetExtent(out minX, out minY, out maxX, out maxY);
                            // W przypadku, gdy obszar ma znikome wymiary, stara się go wykadrować w stosunku do szerszego obszaru co zaowocuje ostatecznym miganiem 
                            if (Math.Abs(minX - maxX) > 1 && Math.Abs(maxY - minY) > 1)
                            {
                                // Shapes more than 1 map unit (metres, as set for the map view)
                                // wide and tall get a 100-unit margin, so 1000–1500 by 2000–2300
                                // becomes 900–1600 by 1900–2400. Smaller shapes use their own
                                // extent.
                                tmlMapView.MapExtent = new TMLRectangle(minX - 100, minY - 100, maxX + 100, maxY + 100);
                            }
                            else
                            {                     
                                tmlMapView.MapExtent = new TMLRectangle(minX, minY, maxX, maxY);
                            }

                            tmlMapView.FlashShape(VectorLayerOddz.GetShape(shapeIndex), Color.FromArgb(20, 20, 20));

                            break;
                        }
                    }
                    
                }
            }
            else
            {
                MessageBox.Show("W warstwie oddziałów brak atrybutu z adrsem leśnym (ADR_LES)", "Ostrzeżenie", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }           
        }

        /// <summary>
        /// usuwanie wszystkich warstw
        /// </summary>
        private void removeAllLayersToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Asks first; any answer but Yes returns with the map unchanged. If removal throws,
            // the redraw and the rescan of remaining layers still run.
            if (MessageBox.Show("Czy chcesz usunąć wszystkie warstwy z aktualnego widoku mapy?", "Pytanie", MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
            {
                return;
            }
            try
            {
                mapLegendService.RemoveAllLayers();
            }
            catch (Exception ec)
            {
                MessageBox.Show("Błąd podczas usuwania warstw\n" + ec.Message, "Błąd", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            tmlMapView.RedrawMapView(true);

            //aktualizuj paski narzędzi tematycznych
            UpdateToolBarsVisibility();

            // określenie czy była usunięta warstwa, która oznacza użytkownika pasa zrębowe
            bool pasZrebExist = false;
            bool wydzPolExist = false;
            bool oddzPolExist = false;
            bool owPktExist = false;
            for (int h = 0; h < tmlMapView.Map.GetVectorLayersCount(); h++)
            {
                string name = ((TMLLayer)tmlMapView.Map.GetVectorLayer(h)).GetName();

                if (name.ToUpper() == "PAS_ZREB.SHP")
                {
                    pasZrebExist = true;
                }
                if (name.ToUpper() == "WYDZ_POL.SHP")
                {
                    wydzPolExist = true;
                }
                if (name.ToUpper() == "ODDZ_POL.SHP")
                {
                    oddzPolExist = true;
                }
                if (name.ToUpper() == "OW_PKT.SHP")
                {
                    owPktExist = true;
                }
            }    
              
            //------------ jeżeli nie ma warstwy pasów zrębowych, to niech to odzwierciedla panel etatu ---------------
            if (!pasZrebExist)
            {
                // przypisz warstwę null
                this.etatControler.WorkLayer = null;                

                //przelicz etat zaokrąglony na zero
                etatControler.ComputeEtatCur();                

                //wyświetl aktualny plan cięć
                etatControler.RedrawRefresh();
            }            
            
            //------------ jeżeli nie ma warstwy wydzieleń, to niech to odzwierciedla panel kreatora ---------------
            if (!wydzPolExist)
            {
                cuttingDesignerControler.ClearWydzPol();
            }

            //------------ jeżeli nie ma warstwy oddziałów, to niech to odzwierciedla panel kreatora ---------------
            if (!oddzPolExist)
            {
                cuttingDesignerControler.ClearOddzPol();
            }

            //------------ jeżeli nie ma warstwy opisów wydzieleń, to niech to odzwierciedla panel kreatora ---------------
            if (!owPktExist)
            {
                cuttingDesignerControler.ClearOwPkt();
            }
        }

        /// <summary>
        /// Obsługa menu pokaż listę pasów
        /// </summary>        
        private void showPasZrebListToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Czy jest warstwa pasów zrębowych
            bool isWarstwaPZRZ = false;
            // The list is created once for the pas_zreb layer found here and shown modeless with
            // this form as owner. A second request only activates it. Its FlashEvent zooms the map
            // to the strip clicked in the list.
            TMLVectorLayerShapefile vectorLayerPZRZ = null;
            for (int h = 0; h < tmlMapView.Map.GetVectorLayersCount(); h++)
            {
                vectorLayerPZRZ = tmlMapView.Map.GetVectorLayer(h) as TMLVectorLayerShapefile;
                string name = ((TMLLayer)vectorLayerPZRZ).GetName();

                if (name.ToUpper() == "PAS_ZREB.SHP")
                {
                    isWarstwaPZRZ = true;
                    break;
                }
            }

            if (!isWarstwaPZRZ)
            { 
                MessageBox.Show("Brak warstwy pasów zrębowych w wydzieleniach (pas_zreb) na mapie", "Ostrzeżenie", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            // The wait cursor covers the list's construction and is restored afterwards.
            Cursor crOld = this.Cursor;
            this.Cursor = Cursors.WaitCursor;

            if (pasZrebListForm == null)
            {
                pasZrebListForm = new PasZrebListForm(vectorLayerPZRZ);
                pasZrebListForm.Closed += new EventHandler(pasZrebListForm_Closed);
                pasZrebListForm.FlashEvent += new FlashEventHandler(pasZrebFlash);                
                pasZrebListForm.Show(this);
            }
            else
            {
                pasZrebListForm.Activate();                
            }
            this.Cursor = crOld;
        }
        
        /// <summary>
        /// Odbicie pasa zrębowego na podsatwie tytułu (objectIndex)
        /// </summary>
        private void flashPasZreb(int objectIndex)
        {
            // Negative indexes are ignored. The layer is looked up again on each call, so if
            // pas_zreb was removed while the list stays open, clicking a strip does nothing.
            if (objectIndex >= 0)
            {
                // Czy jest warstwa pasów zrębowych
                bool isWarstwaPZRZ = false;
                TMLVectorLayerShapefile vectorLayerPZRZ = null;
                for (int h = 0; h < tmlMapView.Map.GetVectorLayersCount(); h++)
                {
                    vectorLayerPZRZ = tmlMapView.Map.GetVectorLayer(h) as TMLVectorLayerShapefile;
                    string name = ((TMLLayer)vectorLayerPZRZ).GetName();

                    if (name.ToUpper() == "PAS_ZREB.SHP")
                    {
                        isWarstwaPZRZ = true;
                        break;
                    }
                }

                if (isWarstwaPZRZ)
                {
                    double minX;
                    double minY;
                    double maxX;
                    double maxY;

                    vectorLayerPZRZ.GetShape(objectIndex).GetExtent(out minX, out minY, out maxX, out maxY);
                    // The map is marked dirty and redrawn before the flash, so the new extent is
                    // painted first.
                    tmlMapView.Map.SetDirty();
                    // W przypadku, gdy obszar ma znikome wymiary, stara się go wykadrować w stosunku do szerszego obszaru co zaowocuje ostatecznym miganiem 
                    if (Math.Abs(minX - maxX) > 1 && Math.Abs(maxY - minY) > 1)
                    {
                        // The margin here is 400 units, wider than the 100 used for compartments:
                        // a strip spanning 10–60 by 20–50 is shown as -390–460 by -380–450.
                        tmlMapView.MapExtent = new TMLRectangle(minX - 400, minY - 400, maxX + 400, maxY + 400);
                    }
                    else
                    {
                        tmlMapView.MapExtent = new TMLRectangle(minX, minY, maxX, maxY);
                    }
                    tmlMapView.RedrawMapView(true);
                    tmlMapView.FlashShape(vectorLayerPZRZ.GetShape(objectIndex), Color.FromArgb(20, 20, 20));
                }
            }

        }

        /// <summary>
        /// Odbija pas zrębowy, gdy kliknęło się na jakiś pas w dialogu listy pasów zrębowych w wydzieleniach 
        /// </summary>
        private void pasZrebFlash(object sender, FlashEventArgs e)
        {
            flashPasZreb(e.ObjectIndex);
        }

        /// <summary>
        /// Zdarzenie wywoływane po zamknięciu dialogu pasów zrębowych w wydzieleniach 
        /// </summary>        
        private void pasZrebListForm_Closed(object sender, EventArgs ea)
        {
            // Unhooks both handlers so the closed form no longer calls back. The finally clears
            // the field even if Hide or unhooking throws, so the next request creates a new list.
            try
            {
                pasZrebListForm.Hide();
                pasZrebListForm.FlashEvent -= new FlashEventHandler(pasZrebFlash);
                pasZrebListForm.Closed -= new EventHandler(pasZrebListForm_Closed);
            }
            finally
            {
                pasZrebListForm = null;
            }
        }


        private void timerFlash_Tick(object sender, EventArgs e)
        {            
            
        }     



        /// <summary>
        /// Wykonanie obsługi menu "Cofnij"
        /// </summary>        
        private void undoToolStripMenuItem1_Click(object sender, EventArgs e)
        {
            // Undo acts only on the active layer, identified by its full path. If there is no
            // active shapefile layer, the method returns at once.
            TMLVectorLayerShapefile nvl = tmlMapView.Map.GetActiveLayer() as TMLVectorLayerShapefile;
            int layerIndex = tmlMapView.Map.GetActiveLayerIndex(); 
            if (nvl == null) { return; }

            string path = Path.Combine(((TMLLayer)nvl).GetSource(), ((TMLLayer)nvl).GetName());
            
            // UndoFile receives the legend service and the layer index and returns true when it
            // restored geometry. Only then is the layer fetched again at the same index and its
            // styling reapplied.
            if (editGeoUndo.UndoFile(path, mapLegendService, layerIndex))
            {
                //zmodyfikowano geometrię - zastosowanie oznaczeń CID 

                // pobierz wzkaźnik do aktywnej warstwy
                TMLVectorLayerShapefile VectorLayer = tmlMapView.Map.GetVectorLayer(layerIndex) as TMLVectorLayerShapefile;

                //Rozpoznanie warstwy
                string name = ((TMLLayer)VectorLayer).GetName().ToUpper();
                // Only ost_lin, wydz_bl and pas_zreb get their styling reapplied. pas_zreb also
                // becomes the etat panel's work layer again, as in AsyncAddLayer. Other layers are
                // only redrawn.
                switch (name)
                { 
                    // Utworzenie warstwy obiektów liniowych Drogi i szlaki w ostępach
                    case "OST_LIN.SHP":
                        ForestMaps.CreateOstLin(VectorLayer, true);
                        break;
                    // Utworzenie warstwy bloków wydzieleń
                    case "WYDZ_BL.SHP":
                        ForestMaps.CreateWydzBl(VectorLayer, true);
                        break;
                    case "PAS_ZREB.SHP":
                        ForestMaps.CreatePasZreb(VectorLayer, true);
                        etatControler.WorkLayer = VectorLayer;
                        etatControler.MapView = tmlMapView;
                        break;

                }
                tmlMapView.RedrawMapView(true);
            }            
        }

        /// <summary>
        /// zdarzenie metody edytuj włączone
        /// </summary>        
        private void edycjaToolStripMenuItem1_Click(object sender, EventArgs e)
        {
            // Runs when the Edit menu is clicked, so the Undo item's state and label are
            // recomputed each time. This also replaces the unconditional enable done by
            // setUIbusy(false).
            TMLVectorLayerShapefile nvl = tmlMapView.Map.GetActiveLayer() as TMLVectorLayerShapefile;
            if (nvl == null) 
            {
                undoToolStripMenuItem1.Enabled = false;
                undoToolStripMenuItem1.Text = "Cofnij";
                return; 
            }


            string path = Path.Combine(((TMLLayer)nvl).GetSource(), ((TMLLayer)nvl).GetName());

            // A non-empty undo text for this layer path enables Undo and is shown in brackets
            // after the label. An empty text disables Undo.
            string backupText = this.editGeoUndo.GetUndoText(path);
            if (backupText.Length > 0)
            {
                undoToolStripMenuItem1.Enabled = true;
                undoToolStripMenuItem1.Text = "Cofnij (" + backupText + ")";

            }
            else
            {
                undoToolStripMenuItem1.Enabled = false;
                undoToolStripMenuItem1.Text = "Cofnij";
            }

        }

        /// <summary>
        /// Clears the selection on every vector layer and redraws only if something was selected.
        /// It then restores the Operacje menu and disables the wizard bar's edit buttons for a zero
        /// selection.
        /// </summary>
        private void ClearSelectionInLayers()
        {
            bool selchanged = false;
            for (int h = 0; h < tmlMapView.Map.GetVectorLayersCount(); h++)
            {
                int countsel = tmlMapView.Map.GetVectorLayer(h).GetSelectionCount();
                if (countsel > 0)
                {
                    tmlMapView.Map.GetVectorLayer(h).ClearSelection();
                    selchanged = true;
                }
            }
            if (selchanged) { tmlMapView.RedrawMapView(true); }

            setMenuOperOstep("", 0);
            cuttingDesignerControler.enableEditButtons(0, "");
        }

        /// <summary>
        /// Wykonanie operacji czyszczenia selekcji
        /// </summary>
        private void clearSelectionToolStripMenuItem_Click(object sender, EventArgs e)
        {
            ClearSelectionInLayers();
        }

        /// <summary>
        /// Po edycji pasów zrębowych zamyka listę pasów
        /// </summary>       
        private void cuttingDesignerControler_CuttingDesignerPasZrebEdited(object sender, EventArgs e)
        {
            // Closing the list raises Closed, whose handler sets pasZrebListForm to null.
            if (pasZrebListForm != null) { pasZrebListForm.Close(); }           
        }

        private void etatControler_CuttingDesignerPasZrebEdited(object sender, EventArgs e)
        {
            // Edits coming from the etat panel keep the list open and only refresh it, whereas
            // edits from the wizard bar close it.
            if (pasZrebListForm != null) { pasZrebListForm.RefreshGrid(); }
        }

        /// <summary>
        /// Włącza lub wyłącza kontrolki podczas pracy z asynchroniczną operacją
        /// </summary>        
        private void setUIbusy(bool busy)
        {
 
            // The busy flag drives every layer, wizard, etat, undo and find menu item, plus the
            // wizard bar, toolbar, map and legend. Close, help and the three Ostęp items disabled
            // in the designer are not touched. setUIbusy(false) enables Undo even when nothing can
            // be undone, until the Edit menu is next opened.
            addLayerStripMenuItem.Enabled = !busy;
            removeLayerStripMenuItem.Enabled = !busy;
            moveUpLayerToolStripMenuItem.Enabled = !busy;
            moveDownLayerToolStripMenuItem.Enabled = !busy;
            removeAllLayersToolStripMenuItem.Enabled = !busy;
            clearSelectionToolStripMenuItem.Enabled = !busy;

            oPodstToolStripMenuItem.Enabled = !busy;
            oddzToolStripMenuItem.Enabled = !busy;
            ostToolStripMenuItem.Enabled = !busy;
            wydzPolToolStripMenuItem.Enabled = !busy;
            wydzRebDrzewostanówToolStripMenuItem.Enabled = !busy;
            wydzBlToolStripMenuItem.Enabled = !busy;
            pasZrebToolStripMenuItem.Enabled = !busy;

            wydzPol2ToolStripMenuItem.Enabled = !busy;
            wydzReb2ToolStripMenuItem.Enabled = !busy;
            WydzBl2ToolStripMenuItem.Enabled = !busy;
            pasZreb2ToolStripMenuItem.Enabled = !busy;

            showEtatToolStripMenuItem.Enabled = !busy;
            showPasZrebListToolStripMenuItem.Enabled = !busy;
            wykonajWszystkieOperacjeAutomatyczneToolStripMenuItem.Enabled = !busy;
            etatClearToolStripMenuItem.Enabled = !busy;
            etatObligiePasyObligatoryjneToolStripMenuItem.Enabled = !busy;
            firstsToolStripMenuItem.Enabled = !busy;
            etatGZToolStripMenuItem.Enabled = !busy;
            wirteMeasureDdToolStripMenuItem.Enabled = !busy;
            
            undoToolStripMenuItem1.Enabled = !busy;
            findCompToolStripMenuItem.Enabled = !busy;

            cuttingDesignerControler.Enabled = !busy;
            mapViewToolBar1.Enabled = !busy;
            tmlMapView.Enabled = !busy;
            mapLegend.Enabled = !busy;

            
        }

        /// <summary>
        /// Otwiera plik pomocy
        /// </summary>        
        private void pomocToolStripMenuItem1_Click(object sender, EventArgs e)
        {
            // The Pomoc item that calls this is hidden in the designer, together with the
            // separator below it.
            Help.ShowHelp(this, "TaksatorPC.chm");
        }

        private void firstsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Adds first strips on a pool thread and reports the count through CallBackEnd, like
            // the GZ and obligatory operations.
            AsyncCallback etatcallback = new AsyncCallback(CallBackEnd);
            AsyncEtatInvoke invoker = new AsyncEtatInvoke(AddFirsts);
            invoker.BeginInvoke(etatcallback, invoker); 
        }

        /// <summary>
        /// Ustawia wyświetlanie odpowiedniej pozycji menu na obiekt ostępu lub komplet pozostałych obiektów
        /// </summary>        
        private void cuttingDesignerControler_AfterSelectionMessage(string layerName, int selCount)
        {
            setMenuOperOstep(layerName, selCount);
        }

        /// <summary>
        /// Ustawia budowę meny na obiekt ostępu lub operacje pozostałe
        /// </summary>
        /// <param name="layerName"></param>
        /// <param name="selCount"></param>
        private void setMenuOperOstep(string layerName, int selCount)
        {
            // The layer name is compared case-sensitively with lower-case "ost_pol.shp". Exactly
            // one selected ostęp shows the Ostęp menu in place of Operacje. Any other name or
            // count, including the empty name and 0 sent by ClearSelectionInLayers, restores
            // Operacje.
            if (layerName == "ost_pol.shp" && selCount == 1)
            {
                operacjeToolStripMenuItem.Visible = false;
                ostepToolStripMenuItem.Visible = true;  
            }
            else
            {
                operacjeToolStripMenuItem.Visible = true;
                ostepToolStripMenuItem.Visible = false;  
            }
        }

        /// <summary>
        /// Na podtsawie obieku ostępu wyemituj nr ostępu i otwórz menu dla wydzieleń
        /// </summary>        
        private void wydzPol2ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // The Ostęp variants need the selected ostęp number from FindNrOst and a set of layers
            // on the map. If either is missing the warning lists the requirements; otherwise the
            // wizard runs for the given layer with that number.
            int nrOst = this.FindNrOst();
            TMLVectorLayerBase wydzPol = this.FindLayer("wydz_pol.shp");
            TMLVectorLayerBase wydzReb = this.FindLayer("wydz_reb.shp");
            TMLVectorLayerBase oddzPol = this.FindLayer("oddz_pol.shp");
            if (wydzPol == null || wydzReb == null || oddzPol == null ||  nrOst < 0)
            {
                MessageBox.Show("Wykonanie operacji wymagaga zaznaczenia jednego ostępu na warstwie ostępów (ost_pol) oraz następujących warstw na mapie:\n Wydzielenia (wydz_pol)\n Wydzielenia do planu cięć (wydz_reb)\n Oddziały (oddz_pol)\n ", "Informacja", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            else
            {
                runGeomWizard(wydzPol, nrOst);
            }
        }

        /// <summary>
        /// Na podtsawie obieku ostępu wyemituj nr ostępu i otwórz menu dla wydzieleń do planu cięć
        /// </summary>
        private void wydzReb2ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Besides the selected ostęp, block generation needs wydz_reb, ost_pol, wydz_bl and
            // oddz_pol on the map.
            int nrOst = this.FindNrOst();
            TMLVectorLayerBase wydzReb = this.FindLayer("wydz_reb.shp");
            TMLVectorLayerBase ostPol = this.FindLayer("ost_pol.shp");
            TMLVectorLayerBase wydzBl = this.FindLayer("wydz_bl.shp");
            TMLVectorLayerBase oddzPol = this.FindLayer("oddz_pol.shp");
            if (wydzReb == null || ostPol == null || wydzBl == null || oddzPol == null || nrOst < 0)
            {
                MessageBox.Show("Wykonanie operacji wymagaga zaznaczenia jednego ostępu na warstwie ostępów (ost_pol) oraz następujących warstw na mapie:\n Wydzielenia do planu cięć (wydz_reb)\n Bloki wydzieleń (wydz_bl)\n Oddziały (oddz_pol)\n ", "Informacja", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            else
            {
                runGeomWizard(wydzReb, nrOst);
            }
        }

        /// <summary>
        /// Na podtsawie obieku ostępu wyemituj nr ostępu i otwórz menu dla bloków wydzieleń
        /// </summary>
        private void WydzBl2ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Strip-fragment mode is switched on before the checks, so it stays on after the
            // warning until another wizard clears it.
            pasZrebFragment = true;
            int nrOst = this.FindNrOst();
            TMLVectorLayerBase wydzBl = this.FindLayer("wydz_bl.shp");
            TMLVectorLayerBase ostLin = this.FindLayer("ost_lin.shp");
            TMLVectorLayerBase wydzReb = this.FindLayer("wydz_reb.shp");
            TMLVectorLayerBase oddzPol = this.FindLayer("oddz_pol.shp");
            TMLVectorLayerBase pasZreb = this.FindLayer("pas_zreb.shp");
            if (wydzReb == null || wydzBl == null || oddzPol == null || ostLin == null || pasZreb == null || nrOst < 0)
            {
                MessageBox.Show("Wykonanie operacji wymagaga zaznaczenia jednego ostępu na warstwie ostępów (ost_pol) oraz następujących warstw na mapie:\n Bloki wydzieleń (wydz_bl)\n Kierunki cięć (ost_lin)\n Wydzielenia do planu cięć (wydz_reb)\n Oddziały (oddz_pol)\n Pasy zrębowe (pas_zreb)\n ", "Informacja", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            else
            {
                runGeomWizard(wydzBl, nrOst);
            }
        }

        /// <summary>
        /// Na podtsawie obieku ostępu wyemituj nr ostępu i otwórz menu dla pasów zrębowych
        /// </summary>
        private void pasZreb2ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Cutting-plot generation for the selected ostęp needs pas_zreb, dzial_zr and oddz_pol
            // on the map.
            int nrOst = this.FindNrOst();
            TMLVectorLayerBase pasZreb = this.FindLayer("pas_zreb.shp");
            TMLVectorLayerBase dzialZr = this.FindLayer("dzial_zr.shp");
            TMLVectorLayerBase oddzPol = this.FindLayer("oddz_pol.shp");
            if (pasZreb == null || dzialZr == null || oddzPol == null || nrOst < 0)
            {
                MessageBox.Show("Wykonanie operacji wymagaga zaznaczenia jednego ostępu na warstwie ostępów (ost_pol) oraz następujących warstw na mapie:\n Pasy zrębowe (pas_zreb)\n Działki zrębowe (dzial_zr)\n Oddziały (oddz_pol)\n ", "Informacja", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            else
            {
                runGeomWizard(pasZreb, nrOst);
            }
        }
    }
}
