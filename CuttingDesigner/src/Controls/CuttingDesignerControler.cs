/*
 * Toolbar control that drives map editing tools on a TMLMapView and runs the layer wizards in the
 * background. RunLayerWizard picks a wizard from the input layer's file name, shows its dialog on
 * the UI thread, and starts RunWizardThread through a delegate's BeginInvoke. Progress steps come
 * back on the worker thread, and WizardCallBack marshals the result to EndWizard on the UI thread.
 * For map tools, SetTool switches mapView.MapToolMode and checks one button, kept in
 * activeToolButton. MapToolChanged unchecks that button when the mode is changed elsewhere.
 * MapView must be assigned before any button or wizard is used, because those paths dereference
 * mapView.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Runtime.Remoting.Messaging;
using System.Windows.Forms;
using CuttingDesigner.Misc;
using TalvaVo.DBManager;
using TalvaVo.ForestMaps;
using TalvaVo.Logging;
using TalvaVo.TML;
using TalvaVo.TML.MapLegendProvider;
using TalvaVo.TML.Windows;

namespace CuttingDesigner.Controls
{
    /// <summary>
    /// Pasek narzędzi kreatora cięć: uruchamia kreatory warstw oraz narzędzia zaznaczania,
    /// zmiany statusu i edycji punktów pasów zrębowych.
    /// </summary>
    public partial class CuttingDesignerControler : UserControl
    {
        /// <summary>
        /// Zakres paska postępu kreatora; kroki kreatorów to procenty.
        /// </summary>
        private const int PROGRESS_MAX = 100;

        private DBMBaseManager dbManager;
        /// <summary>
        /// District number, copied into every wizard before its dialog is shown.
        /// </summary>
        private int forestDist;
        private TMLMapView mapView;
        private TMLMapLegendService mapLegendService;
        /// <summary>
        /// Used by saveButton_Click to back up the layer file before shape changes are written.
        /// </summary>
        private EditGeoUndo geoUndo;
        /// <summary>
        /// Starts as "" so the Length test in enableEditButtons works before any layer is set.
        /// </summary>
        private string layerName = "";
        /// <summary>
        /// Incremented on the wizard's worker thread through WizardProgressStep and reset on the UI
        /// thread before each run.
        /// </summary>
        private int progressStep;
        /// <summary>
        /// Wizard description plus "...", sent as Info with every progress event of the current
        /// run.
        /// </summary>
        private string wizardInfo;

        /// <summary>
        /// Przycisk narzędzia mapy aktywnego w tej chwili (null - żadne).
        /// </summary>
        private ToolStripButton activeToolButton;

        /// <summary>
        /// Handlers may be raised from a worker thread (progress) or from the UI thread (all
        /// others), as the methods below show.
        /// </summary>
        public event CuttingDesignerChangeStatusEventHandler CuttingDesignerChangeStatusEvent;
        public event StatusInfoEvent StatusInfoMessage;
        public event AfterSelectionEvent AfterSelectionMessage;
        public event CuttingDesignerForceAddLayerEventHandler CuttingDesignerForceAddLayerEvent;
        public event EventHandler CuttingDesignerPasZrebEdited;
        public event RecountPasZreb ForceRecountPasZreb;
        public event CuttingDesignerProgressEventHandler CuttingDesignerProgressEvent;

        public CuttingDesignerControler()
        {
            InitializeComponent();
            // With layerName "" and mapView still null, every toolbar button starts disabled.
            enableEditButtons(0, "");
        }

        #region Właściwości

        public DBMBaseManager BaseManager
        {
            get { return dbManager; }
            set { dbManager = value; }
        }

        public int ForestDist
        {
            get { return forestDist; }
            set { forestDist = value; }
        }

        public TMLMapView MapView
        {
            get { return mapView; }
            set
            {
                // The handler is detached from the previous view first, so mouse clicks are
                // handled once and only for the current view.
                if (mapView != null)
                    mapView.MapViewMouseUp -= new MouseEventHandler(mapView_MapViewMouseUp);
                mapView = value;
                if (mapView != null)
                    mapView.MapViewMouseUp += new MouseEventHandler(mapView_MapViewMouseUp);
            }
        }

        public TMLMapLegendService MapLegendService
        {
            get { return mapLegendService; }
            set { mapLegendService = value; }
        }

        public EditGeoUndo GeoUndo
        {
            get { return geoUndo; }
            set { geoUndo = value; }
        }

        /// <summary>
        /// Nazwa pliku aktywnej warstwy.
        /// </summary>
        public string LayerName
        {
            get { return layerName; }
            set { layerName = value; }
        }

        #endregion

        #region Kreatory warstw

        /// <summary>
        /// Uruchamia kreator właściwy dla warstwy wejściowej: dialog w wątku okna, obliczenia w wątku roboczym.
        /// Po zakończeniu zgłasza CuttingDesignerForceAddLayerEvent z listą utworzonych warstw (null - błąd).
        /// </summary>
        public void RunLayerWizard(string name, string path, int nrOst)
        {
            // An unrecognised layer name yields null, and nothing happens.
            CuttingDesignerWizard wizard = CreateWizard(name);
            if (wizard == null)
                return;

            wizard.BaseManager = dbManager;
            wizard.ForestDist = forestDist;
            wizard.NrOst = nrOst;
            wizard.InputLayer1 = path;
            // If the user cancels the dialog, no thread is started and no progress is reported.
            if (!wizard.AskDialog())
                return;

            wizardInfo = wizard.Discription + "...";
            progressStep = 0;
            // Reports step 0 before the worker starts, so listeners can reset their progress
            // display.
            OnProgress(0);

            RunWizardDelegate runWizard = new RunWizardDelegate(wizard.RunWizardThread);
            // Runs on a thread-pool thread. runWizard is passed as state, but WizardCallBack gets
            // the delegate back from AsyncResult.AsyncDelegate. Progress handlers are called on
            // that worker thread.
            runWizard.BeginInvoke(new ProgressStepDelegate(WizardProgressStep), new AsyncCallback(WizardCallBack), runWizard);
        }

        private CuttingDesignerWizard CreateWizard(string name)
        {
            TMLMap map = mapView.Map;
            // Matching ignores case. An empty name is treated like o_podst.shp and opens the
            // derived-layers generator.
            switch (name.ToLower())
            {
                case "":
                case "o_podst.shp":
                    return new CuttingDesignerGenerateDerivedLayes(map);
                case "oddz_pol.shp":
                    return new CuttingDesignerOddzPol(map);
                case "ost_pol.shp":
                    return new CuttingDesignerOstPol(map);
                case "wydz_pol.shp":
                    return new CuttingDesignerWydzPol(map);
                case "wydz_reb.shp":
                    return new CuttingDesignerWydzReb(map);
                case "wydz_bl.shp":
                    return new CuttingDesignerWydzBl(map);
                case "pas_zreb.shp":
                    return new CuttingDesignerPasZreb(map);
            }
            return null;
        }

        /// <summary>
        /// Krok postępu z wątku kreatora; ostatni krok (PROGRESS_MAX) zgłasza dopiero zakończenie.
        /// </summary>
        private void WizardProgressStep()
        {
            // Caps reported progress at 99 however many steps the wizard makes. For example, 150
            // calls still end at 99, and 100 is sent only by EndWizard.
            if (progressStep < PROGRESS_MAX - 1)
            {
                progressStep++;
                OnProgress(progressStep);
            }
        }

        private void WizardCallBack(IAsyncResult iresult)
        {
            RunWizardDelegate runWizard = (RunWizardDelegate)((AsyncResult)iresult).AsyncDelegate;
            List<string> layers = null;
            string msg = "";
            try
            {
                // EndInvoke rethrows any exception from the wizard thread. In that case layers
                // stays null and the message goes to the status bar.
                layers = runWizard.EndInvoke(iresult);
            }
            catch (Exception ex)
            {
                Logger.Error("RunLayerWizard()", ex);
                msg = ex.Message;
            }
            // Invoke blocks the worker thread until EndWizard has finished on the UI thread.
            this.Invoke(new EndWizardDelegate(EndWizard), new object[] { msg, layers });
        }

        private void EndWizard(string msg, List<string> addLayerList)
        {
            // Progress is completed even when the wizard failed.
            OnProgress(PROGRESS_MAX);
            if (msg.Length > 0)
                OnStatusInfo(msg);
            if (CuttingDesignerForceAddLayerEvent != null)
            {
                CuttingDesignerForceAddLayerEventArgs ea = new CuttingDesignerForceAddLayerEventArgs();
                // Null after a failure, so subscribers receive a null Path list.
                ea.Path = addLayerList;
                ea.Auto = true;
                CuttingDesignerForceAddLayerEvent(this, ea);
            }
        }

        /// <summary>
        /// Each progress event carries the fixed range 0..PROGRESS_MAX and the current wizardInfo.
        /// </summary>
        private void OnProgress(int step)
        {
            if (CuttingDesignerProgressEvent != null)
            {
                CuttingDesignerProgressEventArgs ea = new CuttingDesignerProgressEventArgs();
                ea.Min = 0;
                ea.Max = PROGRESS_MAX;
                ea.Step = step;
                ea.Info = wizardInfo;
                CuttingDesignerProgressEvent(this, ea);
            }
        }

        #endregion

        #region Warstwa aktywna

        public void SetActiveLayer(string name)
        {
            layerName = name;
            // Only unchecks the tool button. The map's tool mode itself is left as it is.
            ReleaseTool();
            enableEditButtons(0, name);
        }

        /// <summary>
        /// Ścieżka aktywnej warstwy; narzędzia paska biorą warstwę wprost z mapy, więc nie jest zapamiętywana.
        /// </summary>
        public void SetPath(string path)
        {
        }

        /// <summary>
        /// Włącza przyciski, które dotyczą aktywnej warstwy i liczby zaznaczonych obiektów.
        /// </summary>
        public void enableEditButtons(int count, string layerName)
        {
            // The enabled states are derived from the layerName field and the map's tool mode.
            // Select needs any active layer, status needs pas_zreb, and point editing needs
            // exactly one selected object or an edit already running. For example, count 2 with no
            // edit running disables point editing and snapping. Save and cancel are enabled only
            // in EditMovePoint mode.
            bool hasLayer = this.layerName.Length > 0;
            bool editing = mapView != null && mapView.MapToolMode == TMLMapToolMode.EditMovePoint;
            selectButton.Enabled = hasLayer;
            statusButton.Enabled = IsPasZreb(this.layerName);
            editPointsButton.Enabled = count == 1 || editing;
            snapButton.Enabled = editPointsButton.Enabled;
            saveButton.Enabled = editing;
            cancelButton.Enabled = editing;
        }

        /// <summary>
        /// Zapomina warstwę wydzieleń usuniętą z mapy.
        /// </summary>
        public void ClearWydzPol()
        {
            ClearLayer("wydz_pol.shp");
        }

        public void ClearOddzPol()
        {
            ClearLayer("oddz_pol.shp");
        }

        public void ClearOwPkt()
        {
            ClearLayer("ow_pkt.shp");
        }

        private void ClearLayer(string name)
        {
            // Resets only when the removed layer is the active one, in any letter case; for
            // example, "WYDZ_POL.SHP" matches.
            if (layerName.ToLower() == name)
                SetActiveLayer("");
        }

        private static bool IsPasZreb(string name)
        {
            return name.ToUpper() == "PAS_ZREB.SHP";
        }

        #endregion

        #region Narzędzia mapy

        /// <summary>
        /// Zwalnia przycisk własnego narzędzia, gdy narzędzie mapy zmieniono gdzie indziej.
        /// </summary>
        public void MapToolChanged()
        {
            // Each button is paired with the mode it set: select with EditSelectObject, status
            // with None, edit points with EditMovePoint. Any other mode means another tool took
            // over.
            if (activeToolButton == null)
                return;
            TMLMapToolMode mode = mapView.MapToolMode;
            if ((activeToolButton == selectButton && mode != TMLMapToolMode.EditSelectObject) ||
                (activeToolButton == statusButton && mode != TMLMapToolMode.None) ||
                (activeToolButton == editPointsButton && mode != TMLMapToolMode.EditMovePoint))
            {
                activeToolButton.Checked = false;
                activeToolButton = null;
            }
        }

        /// <summary>
        /// Rysuje to, co aktywne narzędzie ma w toku. Edytowany kształt rysuje samo narzędzie mapy
        /// (TMLMapView), a zmiana statusu kończy się jednym kliknięciem, więc nic więcej nie zostaje.
        /// </summary>
        public void DrawBuffer(Graphics graphics)
        {
        }

        private void SetTool(ToolStripButton button, TMLMapToolMode mode, string hint)
        {
            // Releasing first keeps at most one tool button checked.
            ReleaseTool();
            mapView.MapToolMode = mode;
            activeToolButton = button;
            button.Checked = true;
            // The hint goes to StatusInfoMessage subscribers.
            OnStatusInfo(hint);
        }

        private void ReleaseTool()
        {
            if (activeToolButton != null)
            {
                activeToolButton.Checked = false;
                activeToolButton = null;
            }
        }

        private void selectButton_Click(object sender, EventArgs e)
        {
            SetTool(selectButton, TMLMapToolMode.EditSelectObject, "Zaznacz obiekty warstwy aktywnej prostokątem lub kliknięciem");
            // If the current tool is not a selection tool, the toolbar gets no selection
            // notifications.
            MapToolEditSelectObject tool = mapView.MapTool as MapToolEditSelectObject;
            if (tool != null)
            {
                // Widok mapy używa ponownie tego samego narzędzia zaznaczania.
                tool.MapToolAferSelectionEventQuery -= new MapToolAfterSelectionEventHandler(selectTool_AfterSelection);
                tool.MapToolAferSelectionEventQuery += new MapToolAfterSelectionEventHandler(selectTool_AfterSelection);
            }
        }

        private void selectTool_AfterSelection(object sender, MapToolAfterSelectionEventArgs e)
        {
            // The active layer name is lowercased before it is passed on, together with the total
            // selection count.
            TMLVectorLayerBase layer = mapView.Map.GetActiveLayer();
            string name = layer != null ? layer.GetName().ToLower() : "";
            enableEditButtons(e.TotalSelectionCount, name);
            mapView.RedrawMapView(true);
            if (AfterSelectionMessage != null)
                AfterSelectionMessage(name, e.TotalSelectionCount);
        }

        private void statusButton_Click(object sender, EventArgs e)
        {
            SetTool(statusButton, TMLMapToolMode.None, "Kliknij pas zrębowy, aby włączyć go do planu lub z niego wyłączyć");
        }

        /// <summary>
        /// Narzędzie zmiany statusu: kliknięty pas zrębowy zmienia STATUS 0/1.
        /// </summary>
        private void mapView_MapViewMouseUp(object sender, MouseEventArgs e)
        {
            // Every mouse-up on the map arrives here, but it acts only while the status tool is
            // checked.
            if (activeToolButton != statusButton)
                return;
            TMLVectorLayerBase layer = mapView.Map.GetActiveLayer();
            if (layer == null || !IsPasZreb(layer.GetName()))
                return;
            int statusField = layer.FindFieldIndex("STATUS");
            TMLPoint point = mapView.Map.ScreenToRealPoint(e.X, e.Y);
            int index = layer.FindShapeIndex(point, 0, false);
            // Nothing changes if the layer has no STATUS field or no shape was found under the
            // click.
            if (statusField < 0 || index < 0)
                return;

            // Toggles the status: 1 becomes 0, and any other value becomes 1 (for example, 0 or 2
            // become 1).
            int newStatus = layer.ReadIntegerAttribute(index, statusField) == 1 ? 0 : 1;
            layer.WriteIntegerAttribute(index, statusField, newStatus);
            ForestMaps.RenderPasZrebShape(layer, index);
            mapView.RedrawMapView(true);
            if (CuttingDesignerChangeStatusEvent != null)
            {
                CuttingDesignerChangeStatusEventArgs ea = new CuttingDesignerChangeStatusEventArgs();
                // The layer name is sent uppercased, together with the shape index and its new
                // status.
                ea.LayerName = layer.GetName().ToUpper();
                ea.NewStatus = newStatus;
                ea.ObjectIndex = index;
                CuttingDesignerChangeStatusEvent(this, ea);
            }
        }

        private void editPointsButton_Click(object sender, EventArgs e)
        {
            // A second click during an edit does nothing. If EditShape returns false, the tool is
            // not switched.
            if (activeToolButton == editPointsButton || !mapView.EditShape(false))
                return;
            SetTool(editPointsButton, TMLMapToolMode.EditMovePoint, "Przesuń punkty obiektu; zapisz lub anuluj zmiany");
            ((MapToolEditMovePoint)mapView.MapTool).SnappingMode = snapButton.Checked ? SnappingModeEnum.SnapAll : SnappingModeEnum.None;
            // Passing 1 while the mode is now EditMovePoint enables save, cancel and snap.
            enableEditButtons(1, layerName);
        }

        private void snapButton_Click(object sender, EventArgs e)
        {
            // Uses MapEditTool. When no edit is running, the checked state is only stored on the
            // button and applied by editPointsButton_Click.
            MapToolEditMovePoint tool = mapView.MapEditTool as MapToolEditMovePoint;
            if (tool != null)
                tool.SnappingMode = snapButton.Checked ? SnappingModeEnum.SnapAll : SnappingModeEnum.None;
        }

        /// <summary>
        /// Zapis edytowanego kształtu; plik warstwy trafia wcześniej do kopii zapasowej (Edycja - Cofnij).
        /// </summary>
        private void saveButton_Click(object sender, EventArgs e)
        {
            // Only shapefile layers with a running edit tool can be saved.
            TMLVectorLayerShapefile layer = mapView.Map.GetActiveLayer() as TMLVectorLayerShapefile;
            MapTool tool = mapView.MapEditTool;
            if (layer == null || tool == null)
                return;
            // The index is read before SaveChanges and EndEdit, which switch the tools, so the
            // recalculation below can use it.
            int index = layer.GetEditableShapeIndex();
            // The backup is taken even if SaveChanges then returns false.
            geoUndo.BackUpFile(layer, "edycja punktów");
            // If the save fails, editing stays active and the buttons stay as they are.
            if (!tool.SaveChanges())
                return;
            EndEdit();

            if (IsPasZreb(layer.GetName()) && index >= 0)
            {
                int powField = layer.FindFieldIndex("POW");
                // Area divided by 10 000 and rounded to two places; for example, 12 345.6 becomes
                // 1.23. With metre units this gives hectares, which is the unit the etat panel
                // shows for POW.
                if (powField >= 0)
                    layer.WriteDoubleAttribute(index, powField, Math.Round(layer.GetShape(index).GetArea() / 10000.0, 2));
                ForestMaps.RenderPasZrebShape(layer, index);
                // Listeners are told about the edit first and are then asked to recount the
                // cutting strips.
                if (CuttingDesignerPasZrebEdited != null)
                    CuttingDesignerPasZrebEdited(this, EventArgs.Empty);
                if (ForceRecountPasZreb != null)
                    ForceRecountPasZreb();
            }
            mapView.RedrawMapView(true);
        }

        private void cancelButton_Click(object sender, EventArgs e)
        {
            // Cancel always ends the edit mode, even when no edit tool exists.
            if (mapView.MapEditTool != null)
                mapView.MapEditTool.CancelChanges();
            EndEdit();
            mapView.RedrawMapView(true);
        }

        /// <summary>
        /// Po zapisie lub anulowaniu wraca do zaznaczania (narzędzie edycji punktów zostaje zwolnione).
        /// </summary>
        private void EndEdit()
        {
            // Re-entering selection sets EditSelectObject mode and reattaches the selection
            // handler.
            selectButton_Click(selectButton, EventArgs.Empty);
            // A count of 0 with the mode no longer EditMovePoint disables point editing, snap,
            // save and cancel.
            enableEditButtons(0, layerName);
        }

        private void OnStatusInfo(string msg)
        {
            // Without subscribers, hints and error messages are dropped.
            if (StatusInfoMessage != null)
                StatusInfoMessage(msg);
        }

        #endregion
    }
}
