/*
 * Builds layers by handing each request to a newly created builder object and reporting the
 * outcome through events. A Make method sets up the builder with source and destination names,
 * queries and a progress label. Where the builder reads from the database, it also copies this
 * generator's connection and ODBC flag. It then routes the builder's progress into this
 * generator's progress event, raises Before, runs the builder, and raises After or Failed. A false
 * result is returned as false. A LayerGeneratorException is wrapped and rethrown after Failed.
 * Only the three settings and the event subscriptions persist between calls.
 */
using System;
using System.Runtime.CompilerServices;
using TalvaVo.Logging;
using TalvaVo.Events;

namespace TalvaVo.LayerGenerator
{
    /// <summary>
    /// The constructor does no work, and every call creates its own builder. Builders are never
    /// reused, so one call's builder setup cannot leak into the next.
    /// </summary>
    public class LayerGenerator : ILayerGenerator
    {
        #region Declarations
        /// <summary>
        /// Copied by reference into each database-backed builder at call time. Replacing it affects
        /// only later calls. If it is left null, the builders receive null.
        /// </summary>
        private TalvaVo.DBManager.IDBMConnection silpConnection = null;
        public TalvaVo.DBManager.IDBMConnection SILPConnection
        {
            get { return this.silpConnection; }
            set { this.silpConnection = value; }
        }

        /// <summary>
        /// Copied into the same builders as the connection. It is false unless set before the Make
        /// call.
        /// </summary>
        private bool isODBC = false;
        public bool IsODBC
        {
            get { return this.isODBC; }
            set { this.isODBC = value; }
        }

        private bool isDBStringConvForced;
        public bool IsDBStringConvForced
        {
            get { return this.isDBStringConvForced; }
            set { this.isDBStringConvForced = value; }
        }

        /// <summary>
        /// Raised once the builder is fully set up but before it runs, with this generator as
        /// sender and empty EventArgs. It fires even when the build later fails, so a handler sees
        /// Before followed by exactly one of After or Failed. The exception is a throwing Before
        /// handler: it escapes the Make method and nothing is built.
        /// </summary>
        private EventHandler beforeLayerGeneratorCreate;
        public event EventHandler BeforeLayerGeneratorCreate
        {
            // Synchronized on an instance accessor locks this generator, so concurrent subscribes
            // and unsubscribes cannot lose a handler. Raising the event does not take that lock.
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                this.beforeLayerGeneratorCreate += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                this.beforeLayerGeneratorCreate -= value;
            }
        }

        /// <summary>
        /// Raised only after the builder reported success. It is not raised when the builder
        /// returns false or throws.
        /// </summary>
        private EventHandler afterLayerGeneratorCreate;
        public event EventHandler AfterLayerGeneratorCreate
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                this.afterLayerGeneratorCreate += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                this.afterLayerGeneratorCreate -= value;
            }
        }

        /// <summary>
        /// Raised in two cases: when the builder returns false, and when it throws
        /// LayerGeneratorException. Exceptions of any other type leave the Make method without this
        /// event and without After.
        /// </summary>
        private EventHandler layerGeneratorCreateFailed;
        public event EventHandler LayerGeneratorCreateFailed
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                this.layerGeneratorCreateFailed += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                this.layerGeneratorCreateFailed -= value;
            }
        }

        /// <summary>
        /// Fed only through OnUpdateProgress, which each Make method attaches to its builder.
        /// UpdateWydzBlR never reports here.
        /// </summary>
        private ProgressChangeEventHandler layerGeneratorCreateProgressChange;
        public event ProgressChangeEventHandler LayerGeneratorCreateProgressChange
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                this.layerGeneratorCreateProgressChange += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                this.layerGeneratorCreateProgressChange -= value;
            }
        }
        private ProgressChangeEventArgs progress = new ProgressChangeEventArgs(100);
        #endregion
        /// <summary>
        /// Nothing is set up here. Assign the connection and the ODBC flag before calling the
        /// database-backed Make methods; otherwise their builders get null and false.
        /// </summary>
        public LayerGenerator()
        {
        }
        /// <summary>
        /// Relays a builder's progress args unchanged, but with this generator as sender, so
        /// subscribers never see the builder object. With no subscribers, the update is dropped.
        /// </summary>
        private void OnUpdateProgress(object sender, ProgressChangeEventArgs e)
        {
            if (this.layerGeneratorCreateProgressChange != null)
                this.layerGeneratorCreateProgressChange(this, e);
        }

        #region Make... methods
        /// <summary>
        /// Builds a subarea polygon layer from srcFile into destFile with PolygonLayerByNum,
        /// reading through the SUBAREA query. The integer val becomes the builder's Obreb. Returns
        /// true on success and false if the builder reports failure.
        /// </summary>
        public bool MakeWydz_Pol(string srcFile, string destFile, int val)
        {
            ProgressChangeEventArgs e = new ProgressChangeEventArgs(100);

            TalvaVo.LayerGenerator.PolygonLayerByNum pl = new PolygonLayerByNum();
            pl.IsODBC = this.isODBC;
            pl.SILPConnection = this.silpConnection;
            // BaseLayerName is the input layer and LayerName the one to be written. Swapping
            // srcFile and destFile would make the builder read from the destination.
            pl.BaseLayerName = srcFile;
            pl.LayerName = destFile;
            pl.Query = Querys.SELECT_SUBAREA_ACCESS;
            // This label travels with the builder, separate from the percentage in progress
            // updates.
            pl.ProgressInfo = "Wydzielenia";
            pl.Obreb = val;
            // Attached before MakeLayer so progress raised during the build reaches this
            // generator. The builder is local, so the subscription goes away with it and does not
            // pile up across calls.
            pl.LayerCreateProgressChange += new TalvaVo.Events.ProgressChangeEventHandler(OnUpdateProgress);

            if (this.beforeLayerGeneratorCreate != null)
                this.beforeLayerGeneratorCreate(this, new EventArgs());
            try
            {
                // A false result is not an exception. Failed is raised and false is returned, and
                // After is skipped.
                if (pl.MakeLayer() == false)
                {
                    if (this.layerGeneratorCreateFailed != null)
                        this.layerGeneratorCreateFailed(this, new EventArgs());
                    return false;
                }
            }
            catch(LayerGeneratorException layerEx)
            {
                if (this.layerGeneratorCreateFailed != null)
                    this.layerGeneratorCreateFailed(this, new EventArgs());
                // The new exception copies the message and keeps the original as InnerException.
                // Failed has already fired at this point, so handlers run before the caller's
                // catch.
                throw new LayerGeneratorException(layerEx.Message, layerEx);
            }
            // Reached only when MakeLayer returned true without throwing.
            if (this.afterLayerGeneratorCreate != null)
                this.afterLayerGeneratorCreate(this, new EventArgs());
            return true;
        }
        /// <summary>
        /// Same flow as MakeWydz_Pol, but the compartment polygons are built by
        /// PolygonLayerByAdress, which is given four compartment queries plus Obreb.
        /// </summary>
        public bool MakeOddz_Pol(string srcFile, string destFile, int val)
        {
            ProgressChangeEventArgs e = new ProgressChangeEventArgs(100);

            PolygonLayerByAdress pl = new PolygonLayerByAdress();
            pl.IsODBC = this.isODBC;
            pl.SILPConnection = this.silpConnection;
            pl.BaseLayerName = srcFile;
            pl.LayerName = destFile;
            // All four queries are set before the build starts. The builder decides how they are
            // combined.
            pl.Query = Querys.SELECT_COMPARTM_ACCESS;
            pl.Query2 = Querys.SELECT_COMPARTM2_ACCESS;
            pl.Query3 = Querys.SELECT_COMPARTM3_ACCESS;
            pl.Query4 = Querys.SELECT_COMPARTM4_ACCESS;
            pl.ProgressInfo = "Oddziały";
            pl.Obreb = val;
            pl.LayerCreateProgressChange += new TalvaVo.Events.ProgressChangeEventHandler(OnUpdateProgress);

            if (this.beforeLayerGeneratorCreate != null)
                this.beforeLayerGeneratorCreate(this, new EventArgs());
            try
            {
                if (pl.MakeLayer() == false)
                {
                    if(this.layerGeneratorCreateFailed !=null)
                        this.layerGeneratorCreateFailed(this, new EventArgs());
                    return false;
                }
            }
            catch (LayerGeneratorException layerEx)
            {
                if (this.layerGeneratorCreateFailed != null)
                    this.layerGeneratorCreateFailed(this, new EventArgs());
                throw new LayerGeneratorException(layerEx.Message, layerEx);
            }
            if (this.afterLayerGeneratorCreate != null)
                this.afterLayerGeneratorCreate(this, new EventArgs());
            return true;
        }
        /// <summary>
        /// Builds compartment description points from an existing compartment layer with
        /// PointLayerOther. It takes two queries and no Obreb, unlike MakeOd_Pkt.
        /// </summary>
        public bool MakeOd_Pkt_FromOddz(string oddzFile, string destFile)
        {
            ProgressChangeEventArgs e = new ProgressChangeEventArgs(100);

            PointLayerOther pl = new PointLayerOther();
            pl.IsODBC = this.isODBC;
            pl.SILPConnection = this.silpConnection;
            pl.BaseLayerName = oddzFile;
            pl.LayerName = destFile;
            pl.Query = Querys.SELECT_COMP_DSC_ACCESS;
            pl.Query2 = Querys.SELECT_COMP_DSC2_ACCESS;
            pl.ProgressInfo = "Opisy oddziałów";
            pl.LayerCreateProgressChange += new TalvaVo.Events.ProgressChangeEventHandler(OnUpdateProgress);

            if (this.beforeLayerGeneratorCreate != null)
                this.beforeLayerGeneratorCreate(this, new EventArgs());
            try
            {
                if (!pl.MakeLayer())
                {
                    if (this.layerGeneratorCreateFailed != null)
                        this.layerGeneratorCreateFailed(this, new EventArgs());
                    return false;
                }
            }
            catch (LayerGeneratorException layerEx)
            {
                if (this.layerGeneratorCreateFailed != null)
                    this.layerGeneratorCreateFailed(this, new EventArgs());
                throw new LayerGeneratorException(layerEx.Message, layerEx);   
            }
            if (this.afterLayerGeneratorCreate != null)
                this.afterLayerGeneratorCreate(this, new EventArgs());
            return true;
        }
        /// <summary>
        /// Uses the same two compartment description queries as MakeOd_Pkt_FromOddz. The
        /// differences are the PointLayer builder, a free source file, and val passed as Obreb.
        /// </summary>
        public bool MakeOd_Pkt(string srcFile, string destFile, int val)
        {
            ProgressChangeEventArgs e = new ProgressChangeEventArgs(100);

            PointLayer pl = new PointLayer();
            pl.IsODBC = this.isODBC;
            pl.SILPConnection = this.silpConnection;
            pl.BaseLayerName = srcFile;
            pl.LayerName = destFile;
            pl.Query = Querys.SELECT_COMP_DSC_ACCESS;
            pl.Query2 = Querys.SELECT_COMP_DSC2_ACCESS;
            pl.ProgressInfo = "Opisy oddziałów";
            // Only this point variant and the polygon variants receive Obreb. Both FromOddz and
            // FromWydz leave it unset.
            pl.Obreb = val;
            pl.LayerCreateProgressChange += new TalvaVo.Events.ProgressChangeEventHandler(OnUpdateProgress);

            if (this.beforeLayerGeneratorCreate != null)
                this.beforeLayerGeneratorCreate(this, new EventArgs());
            try
            {
                if (!pl.MakeLayer())
                {
                    if (this.layerGeneratorCreateFailed != null)
                        this.layerGeneratorCreateFailed(this, new EventArgs());
                    return false;
                }
            }
            catch (LayerGeneratorException layerEx)
            {
                if (this.layerGeneratorCreateFailed != null)
                    this.layerGeneratorCreateFailed(this, new EventArgs());
                throw new LayerGeneratorException(layerEx.Message, layerEx);
            }
            if (this.afterLayerGeneratorCreate != null)
                this.afterLayerGeneratorCreate(this, new EventArgs());
            return true;
        }
        /// <summary>
        /// Builds subcompartment description points from a subcompartment layer with
        /// PointLayerOther and four description queries. No Obreb is passed.
        /// </summary>
        public bool MakeOw_Pkt_FromWydz(string wydzFile, string destFile)
        {
            ProgressChangeEventArgs e = new ProgressChangeEventArgs(100);

            PointLayerOther pl = new PointLayerOther();
            pl.IsODBC = this.isODBC;
            pl.SILPConnection = this.silpConnection;
            pl.BaseLayerName = wydzFile;
            pl.LayerName = destFile;
            pl.Query = Querys.SELECT_SUBC_DSC_ACCESS;
            pl.Query2 = Querys.SELECT_SUBC_DSC2_ACCESS;
            pl.Query3 = Querys.SELECT_SUBC_DSC3_ACCESS;
            pl.Query4 = Querys.SELECT_SUBC_DSC4_ACCESS;
            pl.ProgressInfo = "Opisy wydzieleń";
            pl.LayerCreateProgressChange += new TalvaVo.Events.ProgressChangeEventHandler(OnUpdateProgress);
            
            if (this.beforeLayerGeneratorCreate != null)
                this.beforeLayerGeneratorCreate(this, new EventArgs());
            try
            {
                if (!pl.MakeLayer())
                {
                    if (this.layerGeneratorCreateFailed != null)
                        this.layerGeneratorCreateFailed(this, new EventArgs());
                    return false;
                }
            }
            catch (LayerGeneratorException layerEx)
            {
                if (this.layerGeneratorCreateFailed != null)
                    this.layerGeneratorCreateFailed(this, new EventArgs());
                throw new LayerGeneratorException(layerEx.Message, layerEx);
            }
            if (this.afterLayerGeneratorCreate != null)
                this.afterLayerGeneratorCreate(this, new EventArgs());
            return true;
        }
        /// <summary>
        /// Uses the same four subcompartment description queries as MakeOw_Pkt_FromWydz. Here they
        /// go to PointLayer, with val as Obreb.
        /// </summary>
        public bool MakeOw_Pkt(string srcFile, string destFile, int val)
        {
            ProgressChangeEventArgs e = new ProgressChangeEventArgs(100);

            PointLayer pl = new PointLayer();
            pl.IsODBC = this.isODBC;
            pl.SILPConnection = this.silpConnection;
            pl.BaseLayerName = srcFile;
            pl.LayerName = destFile;
            pl.Query = Querys.SELECT_SUBC_DSC_ACCESS;
            pl.Query2 = Querys.SELECT_SUBC_DSC2_ACCESS;
            pl.Query3 = Querys.SELECT_SUBC_DSC3_ACCESS;
            pl.Query4 = Querys.SELECT_SUBC_DSC4_ACCESS;
            pl.ProgressInfo = "Opisy wydzieleń";
            pl.Obreb = val;
            pl.LayerCreateProgressChange += new TalvaVo.Events.ProgressChangeEventHandler(OnUpdateProgress);

            if (this.beforeLayerGeneratorCreate != null)
                this.beforeLayerGeneratorCreate(this, new EventArgs());
            try
            {
                if (!pl.MakeLayer())
                {
                    if (this.layerGeneratorCreateFailed != null)
                        this.layerGeneratorCreateFailed(this, new EventArgs());
                    return false;
                }
            }
            catch (LayerGeneratorException layerEx)
            {
                if (this.layerGeneratorCreateFailed !=null)
                    this.layerGeneratorCreateFailed(this, new EventArgs());
                throw new LayerGeneratorException(layerEx.Message, layerEx);
            }
            if (this.afterLayerGeneratorCreate != null)
                this.afterLayerGeneratorCreate(this, new EventArgs());
            return true;
        }
        /// <summary>
        /// No connection, ODBC flag or query is passed, so PolygonLayerOther2 receives only the two
        /// file names and the progress label.
        /// </summary>
        public bool MakeOst_Pol(string srcFile, string destFile)
        {
            ProgressChangeEventArgs e = new ProgressChangeEventArgs(100);

            PolygonLayerOther2 pl = new PolygonLayerOther2();
            pl.BaseLayerName = srcFile;
            pl.LayerName = destFile;
            pl.ProgressInfo = "Ostępy";
            pl.LayerCreateProgressChange += new TalvaVo.Events.ProgressChangeEventHandler(OnUpdateProgress);

            if (this.beforeLayerGeneratorCreate != null)
                this.beforeLayerGeneratorCreate(this, new EventArgs());
            try
            {
                if (!pl.MakeLayer())
                {
                    if (this.layerGeneratorCreateFailed != null)
                        this.layerGeneratorCreateFailed(this, new EventArgs());
                    return false;
                }
            }
            catch (LayerGeneratorException layerEx)
            {
                if (this.layerGeneratorCreateFailed != null)
                    this.layerGeneratorCreateFailed(this, new EventArgs());
                throw new LayerGeneratorException(layerEx.Message, layerEx);
            }
            if (this.afterLayerGeneratorCreate != null)
                this.afterLayerGeneratorCreate(this, new EventArgs());
            return true;
        }
        /// <summary>
        /// Uses the same file-only setup as MakeOst_Pol, here with PolygonLayerOther5 reading the
        /// pasZrebFile layer.
        /// </summary>
        public bool MakeDzial_Zreb(string pasZrebFile, string destFile)
        {
            ProgressChangeEventArgs e = new ProgressChangeEventArgs(100);

            PolygonLayerOther5 pl = new PolygonLayerOther5();
            pl.BaseLayerName = pasZrebFile;
            pl.LayerName = destFile;
            pl.ProgressInfo = "Działki zrębowe";
            pl.LayerCreateProgressChange += new TalvaVo.Events.ProgressChangeEventHandler(OnUpdateProgress);

            if (this.beforeLayerGeneratorCreate != null)
                this.beforeLayerGeneratorCreate(this, new EventArgs());
            try
            {
                if (!pl.MakeLayer())
                {
                    if (this.layerGeneratorCreateFailed != null)
                        this.layerGeneratorCreateFailed(this, new EventArgs());
                    return false;
                }
            }
            catch (LayerGeneratorException layerEx)
            {
                if (this.layerGeneratorCreateFailed != null)
                    this.layerGeneratorCreateFailed(this, new EventArgs());
                throw new LayerGeneratorException(layerEx.Message, layerEx);
            }
            if (this.afterLayerGeneratorCreate != null)
                this.afterLayerGeneratorCreate(this, new EventArgs());
            return true;
        }
        /// <summary>
        /// Unlike the other methods, the PolygonLayerOther4 builder gets no properties beyond
        /// progress. Every input goes to RecutSingleBlock as an argument, and the usual Before,
        /// After and Failed sequence wraps that call.
        /// </summary>
        public bool Recut_PasZreb(ShpLib.SHPObject wydzBl, ShpLib.SHPObject wydzBlSub, ShpLib.SHPObject cutLine,
                                int id_ob, int nr_ost, int nr_ost_add, double max_pow, int max_szer, int nr_obr, int is_o,
                                string rebnia, double firstCutArea, int firstCutWidth, bool isAreaCriteria, int nrDzStart,
                                string ostLinFile, string wydzPolFile, string ostPolFile, string pasZrebFile, int[] indices, string destFile,
                                bool cutLayerWithLines, string linesLayerName, string wydzBlRFile)
        {
            ProgressChangeEventArgs e = new ProgressChangeEventArgs(100);

            PolygonLayerOther4 pl = new PolygonLayerOther4();
            pl.ProgressInfo = "Paski zrębowe";
            pl.LayerCreateProgressChange += new TalvaVo.Events.ProgressChangeEventHandler(OnUpdateProgress);

            if (this.beforeLayerGeneratorCreate != null)
                this.beforeLayerGeneratorCreate(this, new EventArgs());
            try
            {
                // Arguments are forwarded in the order declared. Many neighbours share a type
                // (int, double, string), so swapping two of them would still compile and silently
                // pass wrong values.
                if (!pl.RecutSingleBlock(wydzBl, wydzBlSub, cutLine, id_ob, nr_ost, nr_ost_add, max_pow, max_szer, nr_obr, is_o,
                rebnia, firstCutArea, firstCutWidth, isAreaCriteria, nrDzStart, ostLinFile, wydzPolFile, ostPolFile, pasZrebFile, 
                indices, destFile, cutLayerWithLines, linesLayerName, wydzBlRFile))
                {
                    if (this.layerGeneratorCreateFailed != null)
                        this.layerGeneratorCreateFailed(this, new EventArgs());
                    return false;
                }
            }
            catch (LayerGeneratorException layerEx)
            {
                if (this.layerGeneratorCreateFailed != null)
                    this.layerGeneratorCreateFailed(this, new EventArgs());
                throw new LayerGeneratorException(layerEx.Message, layerEx);
            }
            if (this.afterLayerGeneratorCreate != null)
                this.afterLayerGeneratorCreate(this, new EventArgs());
            return true;
        }
        /// <summary>
        /// Uses the same builder class as Recut_PasZreb, but configures it through properties and
        /// runs MakeLayer. linesFile becomes LinesLayerName, destFile2 becomes WydzBlSubLayerName,
        /// and smallPolysArea becomes SmallPolyArea.
        /// </summary>
        public bool MakePas_Zreb(string wydzBlFile, string wydzBlFile_R, string ostLinFile, string wydzRebFile, string ostPolFile, string destFile, double smallPolysArea,
                                bool cutLayerWithLines, string linesFile, string destFile2)
        {
            ProgressChangeEventArgs e = new ProgressChangeEventArgs(100);

            PolygonLayerOther4 pl = new PolygonLayerOther4();
            pl.BaseLayerName = wydzBlFile;
            pl.BaseLayerName_R = wydzBlFile_R;
            pl.OstLinLayerName = ostLinFile;
            pl.WydzPolLayerName = wydzRebFile;
            pl.OstPolLayerName = ostPolFile;
            pl.LayerName = destFile;
            pl.SmallPolyArea = smallPolysArea;
            // The flag and the lines layer name are set together. The builder decides whether
            // LinesLayerName is read, based on CutWydzBlWithLines.
            pl.CutWydzBlWithLines = cutLayerWithLines;
            pl.LinesLayerName = linesFile;
            pl.WydzBlSubLayerName = destFile2;
            pl.ProgressInfo = "Paski zrębowe";
            pl.LayerCreateProgressChange += new TalvaVo.Events.ProgressChangeEventHandler(OnUpdateProgress);

            if (this.beforeLayerGeneratorCreate != null)
                this.beforeLayerGeneratorCreate(this, new EventArgs());
            try
            {
                if (!pl.MakeLayer())
                {
                    if (this.layerGeneratorCreateFailed != null)
                        this.layerGeneratorCreateFailed(this, new EventArgs());
                    return false;
                }
            }
            catch (LayerGeneratorException layerEx)
            {
                if (this.layerGeneratorCreateFailed != null)
                    this.layerGeneratorCreateFailed(this, new EventArgs());
                throw new LayerGeneratorException(layerEx.Message, layerEx);
            }
            if (this.afterLayerGeneratorCreate != null)
                this.afterLayerGeneratorCreate(this, new EventArgs());
            return true;
        }
        /// <summary>
        /// Passes straight through to PolygonLayerOther3 and returns its result unchanged. No
        /// events are raised and progress is not relayed. Exceptions reach the caller unwrapped and
        /// without Failed.
        /// </summary>
        public bool UpdateWydzBlR(string fileName, int[] indeicesToRemove, int newIntOb)
        {
            PolygonLayerOther3 pl = new PolygonLayerOther3();
            return pl.UpdateWydzBlR(fileName, indeicesToRemove, newIntOb);
        }
        /// <summary>
        /// Builds the PolygonLayerOther3 layer from wydzRebFile and ostPolFile. minBorderLen is
        /// passed on as MinBorderLen.
        /// </summary>
        public bool MakeWydz_Bl(string wydzRebFile, string ostPolFile, string destFile, double minBorderLen)
        {
            ProgressChangeEventArgs e = new ProgressChangeEventArgs(100);

            PolygonLayerOther3 pl = new PolygonLayerOther3();
            pl.BaseLayerName = wydzRebFile;
            pl.OstPolLayerName = ostPolFile;
            pl.LayerName = destFile;
            pl.MinBorderLen = minBorderLen;
            pl.ProgressInfo = "Bloki zrębowe";
            pl.LayerCreateProgressChange += new TalvaVo.Events.ProgressChangeEventHandler(OnUpdateProgress);

            if (this.beforeLayerGeneratorCreate != null)
                this.beforeLayerGeneratorCreate(this, new EventArgs());
            try
            {
                if (!pl.MakeLayer())
                {
                    if (this.layerGeneratorCreateFailed != null)
                        this.layerGeneratorCreateFailed(this, new EventArgs());
                    return false;
                }
            }
            catch (LayerGeneratorException layerEx)
            {
                if (this.layerGeneratorCreateFailed != null)
                    this.layerGeneratorCreateFailed(this, new EventArgs());
                throw new LayerGeneratorException(layerEx.Message, layerEx);
            }
            if (this.afterLayerGeneratorCreate != null)
                this.afterLayerGeneratorCreate(this, new EventArgs());
            return true;
        }
        /// <summary>
        /// GenerateAuto false means LineLayerName must carry the supplied lines file. Otherwise
        /// this shares its setup with MakeOst_Lin_Automatic.
        /// </summary>
        public bool MakeOst_Lin_FromFile(string linFile, string ostFile, string oddzFile, string destFile, double tinyArea)
        {
            ProgressChangeEventArgs e = new ProgressChangeEventArgs(100);

            LineLayerOther pl = new LineLayerOther();
            pl.GenerateAuto = false;
            pl.LineLayerName = linFile;
            pl.BaseLayerName = ostFile;
            pl.OddzLayerName = oddzFile;
            pl.TinyArea = tinyArea;
            pl.LayerName = destFile;
            pl.ProgressInfo = "Kierunki cięć";
            pl.LayerCreateProgressChange += new TalvaVo.Events.ProgressChangeEventHandler(OnUpdateProgress);

            if (this.beforeLayerGeneratorCreate != null)
                this.beforeLayerGeneratorCreate(this, new EventArgs());
            try
            {
                if (!pl.MakeLayer())
                {
                    if (this.layerGeneratorCreateFailed != null)
                        this.layerGeneratorCreateFailed(this, new EventArgs());
                    return false;
                }
            }
            catch (LayerGeneratorException layerEx)
            {
                if (this.layerGeneratorCreateFailed != null)
                    this.layerGeneratorCreateFailed(this, new EventArgs());
                throw new LayerGeneratorException(layerEx.Message, layerEx);
            }
            if (this.afterLayerGeneratorCreate != null)
                this.afterLayerGeneratorCreate(this, new EventArgs());
            return true;
        }
        /// <summary>
        /// GenerateAuto true, and LineLayerName stays unset. The base layer, the compartment layer
        /// and tinyArea are set the same way as in MakeOst_Lin_FromFile.
        /// </summary>
        public bool MakeOst_Lin_Automatic(string ostFile, string oddzFile, string destFile, double tinyArea)
        {
            ProgressChangeEventArgs e = new ProgressChangeEventArgs(100);

            LineLayerOther pl = new LineLayerOther();
            pl.GenerateAuto = true;
            pl.BaseLayerName = ostFile;
            pl.OddzLayerName = oddzFile;
            pl.LayerName = destFile;
            pl.TinyArea = tinyArea;
            pl.ProgressInfo = "Kierunki cięć";
            pl.LayerCreateProgressChange += new TalvaVo.Events.ProgressChangeEventHandler(OnUpdateProgress);

            if (this.beforeLayerGeneratorCreate != null)
                this.beforeLayerGeneratorCreate(this, new EventArgs());
            try
            {
                if (!pl.MakeLayer())
                {
                    if (this.layerGeneratorCreateFailed != null)
                        this.layerGeneratorCreateFailed(this, new EventArgs());
                    return false;
                }
            }
            catch (LayerGeneratorException layerEx)
            {
                if (this.layerGeneratorCreateFailed != null)
                    this.layerGeneratorCreateFailed(this, new EventArgs());
                throw new LayerGeneratorException(layerEx.Message, layerEx);
            }
            if (this.afterLayerGeneratorCreate != null)
                this.afterLayerGeneratorCreate(this, new EventArgs());
            return true;
        } 
        
        #endregion
    }
}
