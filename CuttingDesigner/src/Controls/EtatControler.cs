using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using TalvaVo.DBManager;
using TalvaVo.ForestMaps;
using TalvaVo.TML;
using TalvaVo.TML.Windows;

namespace CuttingDesigner.Controls
{
    /// <summary>
    /// Panel etatu: dla każdego gospodarstwa (GOSP pasów zrębowych) etat i stan planu cięć
    /// (liczba pasów, powierzchnia POW, zapas ZAPAS) oraz automatyczny nabór pasów do planu
    /// (STATUS = 1) na warstwie pas_zreb.
    /// </summary>
    public partial class EtatControler : UserControl
    {
        private const string GZ = "GZ";

        /// <summary>
        /// Pas zrębowy warstwy pas_zreb (Index - numer obiektu w warstwie)
        /// </summary>
        private class PasZreb
        {
            public int Index;
            public string Gosp;
            public double Pow;
            public int Zapas;
            public double R;
            public int NrDz;
            public int Status;
            public bool Oblig;
        }

        private DBMBaseManager dbManager;
        private int forestDist;
        private TMLVectorLayerShapefile workLayer;
        private TMLMapView mapView;
        private bool flash = true;

        private int statusField = -1;
        private List<PasZreb> pasy = new List<PasZreb>();
        private CuttingConfigurator cfg;

        /// <summary>
        /// Plan cięć dla gospodarstw: liczba pasów, POW [ha], ZAPAS [m3]
        /// </summary>
        private SortedDictionary<string, double[]> etatCur = new SortedDictionary<string, double[]>();

        /// <summary>
        /// Etat powierzchniowy [ha] gospodarstw. Dane (F_CUTTING_CONF) podają tylko przełączniki
        /// NABOR_* (które gospodarstwa są nabierane); wartości etatu nie ma ani w bazie, ani w kodzie,
        /// więc wpisuje ją użytkownik w kolumnie "Etat [ha]" panelu (domyślnie 0).
        /// </summary>
        private Dictionary<string, double> etat = new Dictionary<string, double>();
        private bool populating;

        public event CuttingDesignerProgressEventHandler CuttingDesignerProgressEvent;
        public event EventHandler CuttingDesignerPasZrebEdited;

        public EtatControler()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Panel etatu w Panel2 (MainForm): Mono nie ustawia wysokości zwiniętego Panel2 przy SplitterDistance
        /// (zostaje 46 px z domyślnego rozmiaru), a przy FixedPanel = Panel2 zachowuje ją po rozwinięciu;
        /// ustala ją jak .NET: wysokość - SplitterDistance - SplitterWidth
        /// </summary>
        protected override void OnParentChanged(EventArgs e)
        {
            base.OnParentChanged(e);
            SplitContainer split = Parent == null ? null : Parent.Parent as SplitContainer;
            if (split != null)
                split.SplitterMoved += (s, a) => Parent.Height = split.Height - a.SplitY - split.SplitterWidth;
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

        /// <summary>
        /// Warstwa pasów zrębowych (pas_zreb); po przypisaniu pasy są wczytywane i plan przeliczany
        /// </summary>
        public TMLVectorLayerShapefile WorkLayer
        {
            get { return workLayer; }
            set
            {
                workLayer = value;
                ComputePasZreb();
                ComputeEtatCur();
                PopulateDataTable();
            }
        }

        public TMLMapView MapView
        {
            get { return mapView; }
            set { mapView = value; }
        }

        /// <summary>
        /// Czy pas zmieniony przez AddSingleVAreaObject ma mignąć na mapie
        /// </summary>
        public bool Flash
        {
            get { return flash; }
            set { flash = value; }
        }

        #endregion

        #region Plan cięć

        /// <summary>
        /// Wczytuje pasy zrębowe z warstwy i przełączniki naboru obrębu
        /// </summary>
        public void ComputePasZreb()
        {
            List<PasZreb> list = new List<PasZreb>();
            statusField = -1;
            if (workLayer != null)
            {
                statusField = workLayer.FindFieldIndex("STATUS");
                int gospField = workLayer.FindFieldIndex("GOSP");
                int powField = workLayer.FindFieldIndex("POW");
                int zapasField = workLayer.FindFieldIndex("ZAPAS");
                int rField = workLayer.FindFieldIndex("R");
                int nrDzField = workLayer.FindFieldIndex("NR_DZ");
                int oWydzField = workLayer.FindFieldIndex("IS_O_WYDZ");
                int oBlField = workLayer.FindFieldIndex("IS_O_BL");
                int count = workLayer.GetShapesCount();
                for (int i = 0; i < count; i++)
                {
                    PasZreb p = new PasZreb();
                    p.Index = i;
                    p.Gosp = workLayer.ReadStringAttribute(i, gospField).Trim();
                    p.Pow = workLayer.ReadDoubleAttribute(i, powField);
                    p.Zapas = workLayer.ReadIntegerAttribute(i, zapasField);
                    p.R = workLayer.ReadDoubleAttribute(i, rField);
                    p.NrDz = workLayer.ReadIntegerAttribute(i, nrDzField);
                    p.Status = workLayer.ReadIntegerAttribute(i, statusField);
                    p.Oblig = workLayer.ReadIntegerAttribute(i, oWydzField) == 1 || workLayer.ReadIntegerAttribute(i, oBlField) == 1;
                    list.Add(p);
                }
                // Przełączniki NABOR_* z F_CUTTING_CONF; bez bazy żadne gospodarstwo nie jest wyłączone
                cfg = (dbManager != null) ? new CuttingConfigurator(dbManager, forestDist) : null;
            }
            pasy = list;
        }

        /// <summary>
        /// Przelicza plan cięć (pasy ze STATUS = 1) dla gospodarstw
        /// </summary>
        public void ComputeEtatCur()
        {
            SortedDictionary<string, double[]> cur = new SortedDictionary<string, double[]>();
            foreach (PasZreb p in pasy)
            {
                double[] v;
                if (!cur.TryGetValue(p.Gosp, out v))
                {
                    v = new double[3];
                    cur.Add(p.Gosp, v);
                }
                if (p.Status == 1)
                {
                    v[0]++;
                    v[1] += p.Pow;
                    v[2] += p.Zapas;
                }
            }
            etatCur = cur;
        }

        /// <summary>
        /// Wyświetla etat i plan cięć gospodarstw w tabeli panelu
        /// </summary>
        public void PopulateDataTable()
        {
            if (InvokeRequired)
            {
                Invoke(new MethodInvoker(PopulateDataTable));
                return;
            }
            populating = true;
            etatTable.Rows.Clear();
            foreach (KeyValuePair<string, double[]> kv in etatCur)
            {
                etatTable.Rows.Add(kv.Key, Nabor(kv.Key), Etat(kv.Key), (int)kv.Value[0], Math.Round(kv.Value[1], 2), (int)kv.Value[2]);
            }
            populating = false;
        }

        /// <summary>
        /// Wyłącza z planu cięć wszystkie pasy (STATUS = 0)
        /// </summary>
        public void ClearAllPasZreb()
        {
            SetStatus(pasy.FindAll(p => p.Status != 0), 0, "Czyszczenie planu cięć...", 0, double.MaxValue);
        }

        /// <summary>
        /// Dodaje do planu wszystkie pasy obligatoryjne (IS_O_WYDZ lub IS_O_BL)
        /// </summary>
        public int AddAllOblig()
        {
            return SetStatus(Candidates(p => p.Oblig), 1, "Nabór pasów obligatoryjnych...", 0, double.MaxValue);
        }

        /// <summary>
        /// Dodaje do planu pierwsze pasy (NR_DZ = 1) wydzieleń
        /// </summary>
        public int AddFirst()
        {
            return SetStatus(Candidates(p => p.NrDz == 1), 1, "Nabór pierwszych pasów...", 0, double.MaxValue);
        }

        /// <summary>
        /// Dodaje do planu pasy gospodarstwa GZ od najpilniejszych (największe R), dopóki powierzchnia
        /// planu GZ nie osiągnie etatu GZ
        /// </summary>
        public int AddGZ()
        {
            List<PasZreb> gz = Candidates(p => p.Gosp == GZ);
            gz.Sort((a, b) => b.R.CompareTo(a.R));
            double pow = 0;
            foreach (PasZreb p in pasy)
            {
                if (p.Status == 1 && p.Gosp == GZ) pow += p.Pow;
            }
            return SetStatus(gz, 1, "Nabór etatu dla gospodarstwa GZ...", pow, Etat(GZ));
        }

        /// <summary>
        /// Pas zmieniony na mapie (nowy status już zapisany w warstwie): przelicza plan
        /// </summary>
        public void AddSingleVAreaObject(int objectIndex, int newStatus)
        {
            pasy[objectIndex].Status = newStatus;
            if (flash && mapView != null)
            {
                mapView.FlashShape(workLayer.GetShape(objectIndex), Color.FromArgb(20, 20, 20));
            }
            ComputeEtatCur();
            PopulateDataTable();
        }

        /// <summary>
        /// Odświeża symbole pasów według statusu, mapę i tabelę panelu
        /// </summary>
        public void RedrawRefresh()
        {
            if (InvokeRequired)
            {
                Invoke(new MethodInvoker(RedrawRefresh));
                return;
            }
            if (workLayer != null)
            {
                foreach (PasZreb p in pasy)
                {
                    ForestMaps.RenderPasZrebShape(workLayer, p.Index, p.NrDz, p.Status);
                }
            }
            if (mapView != null)
            {
                mapView.RedrawMapView(true);
            }
            PopulateDataTable();
        }

        #endregion

        #region Metody pomocnicze

        /// <summary>
        /// Pasy spoza planu gospodarstw nabieranych, które wybiera reguła
        /// </summary>
        private List<PasZreb> Candidates(Predicate<PasZreb> rule)
        {
            return pasy.FindAll(p => p.Status != 1 && Nabor(p.Gosp) && rule(p));
        }

        /// <summary>
        /// Zapisuje status pasów w warstwie (.dbf), dopóki pow (POW pasów dodawanych) nie osiągnie
        /// limitu; zwraca liczbę zmienionych pasów
        /// </summary>
        private int SetStatus(List<PasZreb> list, int status, string info, double pow, double limit)
        {
            int max = list.Count + 1;
            OnProgress(0, max, info);
            int changed = 0;
            foreach (PasZreb p in list)
            {
                if (pow >= limit) break;
                workLayer.WriteIntegerAttribute(p.Index, statusField, status);
                p.Status = status;
                pow += p.Pow;
                changed++;
                OnProgress(changed, max, info);
            }
            OnProgress(max, max, info);
            if (changed > 0)
            {
                OnPasZrebEdited();
            }
            return changed;
        }

        /// <summary>
        /// Czy gospodarstwo jest nabierane (przełączniki NABOR_* konfiguracji obrębu)
        /// </summary>
        private bool Nabor(string gosp)
        {
            if (cfg == null) return true;
            switch (gosp)
            {
                case "GZ": return cfg.NaborGZ;
                case "GPZ": return cfg.NaborGPZ;
                case "GP": return cfg.NaborGP;
                case "O": return cfg.NaborGO;
                case "R": return cfg.NaborGR;
            }
            return false;
        }

        private double Etat(string gosp)
        {
            double value;
            etat.TryGetValue(gosp, out value);
            return value;
        }

        private void OnProgress(int step, int max, string info)
        {
            if (CuttingDesignerProgressEvent != null)
            {
                CuttingDesignerProgressEvent(this, new CuttingDesignerProgressEventArgs(step, 0, max, info));
            }
        }

        private void OnPasZrebEdited()
        {
            if (CuttingDesignerPasZrebEdited == null) return;
            if (InvokeRequired)
            {
                Invoke(new MethodInvoker(OnPasZrebEdited));
                return;
            }
            CuttingDesignerPasZrebEdited(this, EventArgs.Empty);
        }

        /// <summary>
        /// Etat wpisany przez użytkownika w tabeli panelu
        /// </summary>
        private void etatTable_ColumnChanged(object sender, DataColumnChangeEventArgs e)
        {
            if (!populating && e.Column == etatColumn && e.Row[gospColumn] != DBNull.Value)
            {
                etat[(string)e.Row[gospColumn]] = (e.ProposedValue == DBNull.Value) ? 0 : Convert.ToDouble(e.ProposedValue);
            }
        }

        #endregion
    }
}
