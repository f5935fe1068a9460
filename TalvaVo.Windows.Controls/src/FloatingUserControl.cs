/*
 * Provides a base user control that can be torn off its parent into a separate floating window and
 * docked back again. A label acts as the drag handle, and two thin panels act as separators; both
 * are kept in line with the dock orientation, the handle side, the widths and the visibility flags
 * through the Update helpers. Dragging the handle more than a few pixels out of its bounds calls
 * ControlUtil.SetControl with a zero-size placeholder panel at this control's index in its parent,
 * then shows a FormFloatingUserControl that holds the control. Dragging that window moves it with
 * the handle, and releasing the handle near the placeholder calls ControlUtil.SetControl with this
 * control at the placeholder's index and closes the window. Dock accepts only the four edges and
 * derives the orientation from them.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

using TalvaVo.Windows.Controls.Forms;

namespace TalvaVo.Windows.Controls
{
    /// <summary>
    /// Klasa bazowa dla umożliwiającego odłączanie od interfejsu kontrolki.
    /// </summary>
    public class FloatingUserControl : UserControl
    {
        /// <summary>
        /// Indeks obrazka dla pionowego uchwytu.
        /// </summary>
        private const int HORIZONTAL_HANDLE_IMAGE_INDEX = 0;
        /// <summary>
        /// Szerokość uchwytu kontrolki.
        /// </summary>
        private const int LBL_HANDLE_WIDTH = 8;
        /// <summary>
        /// Minimalny rozmiar kontrolki.
        /// </summary>
        private const int MINIMUM_CONTROL_SIZE = 24;
        /// <summary>
        /// Tolerancja, która służy wykryciu przesunięcia myszy na zewnątrz aby uaktywnić separowanie uchwytu od interfejsu.
        /// </summary>
        private const int MOVE_FLOAT_TOLERANCE = 4;
        /// <summary>
        /// Szerokość separatora.
        /// </summary>
        private const int PNL_SEPARATOR_WIDTH = 2;
        /// <summary>
        /// Indeks obrazka dla poziomego uchwytu.
        /// </summary>
        private const int VERTICAL_HANDLE_IMAGE_INDEX = 1;

        /// <summary>
        /// Domyślna strona według której ustawiany jest uchwyt
        /// </summary>
        private bool defaultHandleSideVar = true;

        /// <summary>
        /// Zdefiniowany rozmiar kontrolki do wykorzystania w wychwyceniu okna zewnętrznego dla kontrolki.
        /// </summary>
        private Size definedWindowSizeVar = new Size();

        /// <summary>
        /// Orientacja osadzenia w Dock'u kontrolki.
        /// </summary>
        private Orientation dockOrientationVar = Orientation.Horizontal;

        /// <summary>
        /// Szerokość uchwytu
        /// </summary>
        private int handleWidthVar = LBL_HANDLE_WIDTH;

        /// <summary>
        /// Szerokość separatora
        /// </summary>
        private int separatorWidthVar = PNL_SEPARATOR_WIDTH;

        /// <summary>
        /// Widoczność uchwytu kontrolki
        /// </summary>
        private bool showFloatingHandleVar = true;

        /// <summary>
        /// Poziomy separator dla kontrolki.
        /// </summary>
        private Panel pnlSeparatorH;

        /// <summary>
        /// Pionowy separator dla kontrolki.
        /// </summary>
        private Panel pnlSeparatorV;

        /// <summary>
        /// Etykieta reprezentująca uchwyt kontrolki.
        /// </summary>
        private Label lblHandle;

        /// <summary>
        /// Tytuł dla okna pływającego.
        /// </summary>
        private string floatingFormTitleVar;

        /// <summary>
        /// Okno pływające z kontrolką.
        /// </summary>
        private FormFloatingUserControl frmFloatUsrCtrlVar;

        /// <summary>
        /// Panel-klon dla oryginalnej kontrolki, który pozostaje w miejscu 
        /// gdy <see cref="FloatingUserControl"/> jest wyświetlony w osobnym oknie.
        /// </summary>
        private Panel pnlCloneVar;

        /// <summary>
        /// Kolekcja obrazków dla uchwytu
        /// </summary>
        private ImageList ilsHandle;

        /// <summary>
        /// Wymagany zbiornik komponentów projektanta.
        /// </summary>
        private IContainer components;

        /// <summary>
        /// Wołane po zmianie domyślnego położenia uchwytu.
        /// </summary>
        [Description("Wołane po zmianie domyślnego położenia uchwytu.")]
        public event EventHandler DefaultHandleSideChanged;

        /// <summary>
        /// Wołane po zmianie zdefiniowanego rozmiaru kontrolki dla okna pływającego.
        /// </summary>
        [Description("Wołane po zmianie zdefiniowanego rozmiaru kontrolki dla okna pływającego.")]
        public event EventHandler DefinedWindowSizeChanged;

        /// <summary>
        /// Wołane po zmianie orientacji dokowanej kontrolki.
        /// </summary>
        [Description("Wołane po zmianie orientacji dokowanej kontrolki.")]
        public event EventHandler DockOrientationChanged;

        /// <summary>
        /// Wołane po zmianie nazwy pływającego okna kontrolki.
        /// </summary>
        [Description("Wołane po zmianie nazwy pływającego okna kontrolki.")]
        public event EventHandler FloatingFormTitleChanged;

        /// <summary>
        /// Wołane po zmianie szerokości uchwytu.
        /// </summary>
        [Description("Wołane po zmianie szerokości uchwytu.")]
        public event EventHandler HandleWidthChanged;

        /// <summary>
        /// Wołane po zmianie szerokości separatora.
        /// </summary>
        [Description("Wołane po zmianie szerokości separatora.")]
        public event EventHandler SeparatorWidthChanged;

        /// <summary>
        /// Wołane po zmianie sposobu wyświetlania uchwytu kontrolki.
        /// </summary>
        [Description("Wołane po zmianie sposobu wyświetlania uchwytu kontrolki.")]
        public event EventHandler ShowFloatingHandleChanged;

        /// <summary>
        /// Inicjuje nową instancję klasy <see cref="FloatingUserControl"/>.
        /// </summary>
        public FloatingUserControl()
        {
            // The designer setup must run first, because every Update helper below reads or writes
            // lblHandle and the separator panels that it creates.
            InitializeComponent();

            // Brings the handle and separators in line with the field defaults: horizontal
            // orientation, handle on the default side, handle width 8, separator width 2, handle
            // shown.
            UpdateLblHandleDock();
            UpdateLblHandleSize();
            UpdateLblHandleVisible();
            UpdatePnlSeparatorSize();
            UpdatePnlSeparatorVisible();

            frmFloatUsrCtrlVar = null;
            // The placeholder has zero width and height, so the slot it takes in the parent
            // collapses while the control floats. Its Dock is kept equal to this control's Dock in
            // SetDock, so it sits on the same edge.
            pnlCloneVar = new Panel();
            pnlCloneVar.Height = 0;
            pnlCloneVar.Width = 0;
            pnlCloneVar.Dock = this.Dock;
        }

        /// <summary>
        /// Określa, czy uchwyt znajduje się po stronie domyślnej (z lewej lub u góry).
        /// </summary>
        [Description("Czy uchwyt ma znajdować się po stronie domyślnej (z lewej lub u góry)?")]
        public virtual bool DefaultHandleSide
        {
            get
            {
                return defaultHandleSideVar;
            }
            set
            {
                // Setting the same value again does nothing, so no event is raised and no layout
                // work is done.
                if (defaultHandleSideVar != value)
                {
                    defaultHandleSideVar = value;
                    // The handle side decides both where the handle is docked and which separator
                    // is shown, so both helpers must run before listeners are told.
                    UpdateLblHandleDock();
                    UpdatePnlSeparatorVisible();
                    OnDefaultHandleSideChanged();
                }
            }
        }

        /// <summary>
        /// Zdefiniowany rozmiar kontrolki dla okna pływającego.
        /// </summary>
        public virtual Size DefinedWindowSize
        {
            get
            {
                return definedWindowSizeVar;
            }
            set
            {
                // A zero-size value means "not defined". Any other value is clamped to the minimum
                // size inside SetDefinedWindowSize.
                SetDefinedWindowSize(value);
            }
        }

        /// <summary>
        /// Sposób dokowania kontrolki.
        /// </summary>
        [Description("Sposób dokowanie kontrolki.")]
        public override DockStyle Dock
        {
            get
            {
                return base.Dock;
            }
            set
            {
                // Goes through SetDock, which throws ArgumentException for Fill or None unless the
                // value equals the current Dock. It also updates DockOrientation and the
                // placeholder's Dock.
                SetDock(value);
            }
        }

        /// <summary>
        /// Orientacja dokowanej kontrolki.
        /// </summary>
        [Description("Orientacja dokowanej kontrolki.")]
        public virtual Orientation DockOrientation
        {
            get
            {
                return dockOrientationVar;
            }
            set
            {
                // Setting this directly changes only the orientation and the handle layout. Dock
                // is left as it is, so the two can disagree until Dock is set again.
                SetDockOrientation(value);
            }
        }

        /// <summary>
        /// Tytuł dla okna pływającego z kontrolką.
        /// </summary>
        [Description("Tytuł dla okna pływającego z kontrolką.")]
        public virtual string FloatingFormTitle
        {
            get
            {
                return floatingFormTitleVar;
            }
            set
            {
                // Strings are compared by value, so null and an empty title count as different and
                // raise the event.
                if (floatingFormTitleVar != value)
                {
                    floatingFormTitleVar = value;
                    OnFloatingFormTitleChanged();
                }
            }
        }

        /// <summary>
        /// Szerokość uchwytu.
        /// </summary>
        [Description("Szerokość uchwytu.")]
        public virtual int HandleWidth
        {
            get
            {
                return handleWidthVar;
            }
            set
            {
                // No range check is done. The value goes straight into the label's width
                // (horizontal) or height (vertical).
                if (handleWidthVar != value)
                {
                    handleWidthVar = value;
                    UpdateLblHandleSize();
                    OnHandleWidthChanged();
                }
            }
        }

        /// <summary>
        /// Szerokość separatora.
        /// </summary>
        [Description("Szerokość separatora.")]
        public virtual int SeparatorWidth
        {
            get
            {
                return separatorWidthVar;
            }
            set
            {
                // The same width is used for both separators, so one value drives the horizontal
                // panel's height and the vertical panel's width.
                if (separatorWidthVar != value)
                {
                    separatorWidthVar = value;
                    UpdatePnlSeparatorSize();
                    OnSeparatorWidthChanged();
                }
            }
        }

        /// <summary>
        /// Widzialność uchwytu.
        /// </summary>
        [Description("Widzialność uchwytu.")]
        public virtual bool ShowFloatingHandle
        {
            get
            {
                return showFloatingHandleVar;
            }
            set
            {
                if (showFloatingHandleVar != value)
                {
                    // Hiding the handle can reveal the separator on the handle side, so the
                    // separator visibility is recomputed as well.
                    showFloatingHandleVar = value;
                    UpdateLblHandleVisible();
                    UpdatePnlSeparatorVisible();
                    OnShowFloatingHandleChanged();
                }
            }
        }

        /// <summary>
        /// Widzialność kontrolki.
        /// </summary>
        [Description("Widzialność kontrolki.")]
        public new bool Visible
        {
            get
            {
                return base.Visible;
            }
            set
            {
                // The floating window is touched only on a hidden-to-shown change while it exists.
                // After its close was cancelled and this control was hidden, setting Visible to
                // true shows the window again together with the control.
                if (base.Visible != value && !base.Visible && frmFloatUsrCtrlVar != null)
                {
                    frmFloatUsrCtrlVar.Visible = value;
                }
                base.Visible = value;
            }
        }

        /// <summary>
        /// Wykrywa okno zewnętrznej kontrolki, w tym również wszystkie dodatkowe kontrolki spoza <see cref="FloatingUserControl"/>, opartej na powierzchni tego samego okna rodzicielskiego.
        /// </summary>
        /// <returns>
        /// Rozmiar okna wykrytej kontrolki zewnętrznej.
        /// </returns>
        public virtual Size GetWindowControlSize()
        {
            // A defined size with any non-zero dimension wins. Only an all-zero size makes the
            // method measure the child controls.
            if (definedWindowSizeVar.Width != 0 || definedWindowSizeVar.Height != 0)
            {
                return definedWindowSizeVar;
            }
            else
            {
                // r starts at the full width and l at zero, so below r ends up as the leftmost
                // edge and l as the rightmost edge of the measured children. Their difference is
                // the width.
                int l = 0;
                int r = Width;
                int t = Height;
                int b = 0;
                // In horizontal orientation, only children docked Left or Right count toward the
                // width, and the height is the control's own height.
                if (DockOrientation == Orientation.Horizontal)
                {
                    for (int i = 0; i < Controls.Count; ++i)
                    {
                        Control control = Controls[i];
                        // The handle and the vertical separator are left out of the loop and added
                        // back after it, depending on the handle side.
                        if (control != lblHandle && control != pnlSeparatorV)
                        {
                            switch (control.Dock)
                            {
                                case DockStyle.Left:
                                case DockStyle.Right:
                                    r = Math.Min(r, control.Left);
                                    l = Math.Max(l, control.Right);
                                    break;
                            }
                        }
                    }

                    // With the handle on the far side, the span reaches left to the vertical
                    // separator and is widened by HandleWidth. On the default side it reaches left
                    // to the handle and is widened by SeparatorWidth. Example: width 200, handle
                    // at left 0, one child at 8..58, so r=0 and l=58+2=60, giving width 60.
                    if (!DefaultHandleSide)
                    {
                        r = Math.Min(r, pnlSeparatorV.Left);
                        l += HandleWidth;
                    }
                    else
                    {
                        r = Math.Min(r, lblHandle.Left);
                        l += SeparatorWidth;
                    }

                    // Horizontal orientation takes the control's full height, so b minus t is
                    // simply Height.
                    t = 0;
                    b = Height;
                }
                else
                {
                    // Vertical orientation mirrors the horizontal case. Top or Bottom docked
                    // children give the topmost edge t and the bottom edge b, and the width is the
                    // control's own width.
                    for (int i = 0; i < Controls.Count; ++i)
                    {
                        Control control = Controls[i];
                        if (control != lblHandle && control != pnlSeparatorH)
                        {
                            switch (control.Dock)
                            {
                                case DockStyle.Top:
                                case DockStyle.Bottom:
                                    t = Math.Min(t, control.Top);
                                    b = Math.Max(b, control.Bottom);
                                    break;
                            }
                        }
                    }

                    // The handle-side correction is mirrored here: it extends the span with the
                    // horizontal separator or the handle, and adds HandleWidth or SeparatorWidth
                    // to the bottom.
                    if (!DefaultHandleSide)
                    {
                        b += HandleWidth;
                        t = Math.Min(t, pnlSeparatorH.Top);
                    }
                    else
                    {
                        b += SeparatorWidth;
                        t = Math.Min(t, lblHandle.Top);
                    }

                    r = 0;
                    l = Width;
                }
                // Both dimensions are raised to at least 24 pixels. Example: with no edge-docked
                // children, l stays 0 and r drops to the handle's left edge 0, so l plus the
                // separator is 2 and the result is 24.
                int width = Math.Max(MINIMUM_CONTROL_SIZE, l - r);
                int height = Math.Max(MINIMUM_CONTROL_SIZE, b - t);
                return new Size(width, height);
            }
        }

        /// <summary>
        /// Wykrywa zmiany w kolekcji kontrolek w tej kontrolce kompozytowej.
        /// </summary>
        /// <param name="ea">
        /// Obiekt opisujący zmiany w kolekcji kontrolek.
        /// </param>
        protected override void OnControlAdded(ControlEventArgs ea)
        {
            // Only children added by users of this class trigger the reordering. The three
            // internal controls are skipped, so their own addition in InitializeComponent does not
            // call it.
            if (ea.Control != lblHandle && ea.Control != pnlSeparatorH && ea.Control != pnlSeparatorV)
            {
                // Sends the internals to the back so they are docked before user children and stay
                // on the outer edge.
                LateInitializeComponent();
            }
            base.OnControlAdded(ea);
        }

        /// <summary>
        /// Wykrywa utworzenie kontrolki.
        /// </summary>
        protected override void OnCreateControl()
        {
            // Repeats the reordering once the window handle exists, so children added before that
            // moment are covered too.
            LateInitializeComponent();
            base.OnCreateControl();
        }

        /// <summary>
        /// Wołane po zmianie domyślnego położenia uchwytu.
        /// </summary>
        protected virtual void OnDefaultHandleSideChanged()
        {
            // The event is raised only when at least one handler is attached, with a fresh empty
            // EventArgs. The other On methods below follow the same pattern.
            if (DefaultHandleSideChanged != null)
            {
                DefaultHandleSideChanged(this, new System.EventArgs());
            }
        }

        /// <summary>
        /// Wołane po zmianie orientacji dokowanej kontrolki.
        /// </summary>
        protected virtual void OnDockOrientationChanged()
        {
            if (DockOrientationChanged != null)
            {
                DockOrientationChanged(this, new System.EventArgs());
            }
        }

        /// <summary>
        /// Wołane po zmianie nazwy pływającego okna kontrolki.
        /// </summary>
        protected virtual void OnFloatingFormTitleChanged()
        {
            if (FloatingFormTitleChanged != null)
            {
                FloatingFormTitleChanged(this, new System.EventArgs());
            }
        }

        /// <summary>
        /// Wołane po zmianie szerokości uchwytu.
        /// </summary>
        protected virtual void OnHandleWidthChanged()
        {
            if (HandleWidthChanged != null)
            {
                HandleWidthChanged(this, new System.EventArgs());
            }
        }

        /// <summary>
        /// Wołane po zmianie szerokości separatora.
        /// </summary>
        protected virtual void OnSeparatorWidthChanged()
        {
            if (SeparatorWidthChanged != null)
            {
                SeparatorWidthChanged(this, new System.EventArgs());
            }
        }

        /// <summary>
        /// Wołane po zmianie sposobu wyświetlania uchwytu kontrolki.
        /// </summary>
        protected virtual void OnShowFloatingHandleChanged()
        {
            if (ShowFloatingHandleChanged != null)
            {
                ShowFloatingHandleChanged(this, new System.EventArgs());
            }
        }

        /// <summary>
        /// Metoda wymagana do obsługi projektanta — nie należy modyfikować
        /// jej zawartości w edytorze kodu.
        /// </summary>
        private void InitializeComponent()
        {
            components = new Container();
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(FloatingUserControl));
            lblHandle = new Label();
            ilsHandle = new ImageList(components);
            pnlSeparatorH = new Panel();
            pnlSeparatorV = new Panel();
            this.SuspendLayout();
            // 
            // lblHandle
            // 
            lblHandle.Cursor = Cursors.SizeAll;
            lblHandle.Dock = DockStyle.Left;
            lblHandle.Image = (Bitmap)resources.GetObject("lblHandle.Image");
            lblHandle.ImageIndex = HORIZONTAL_HANDLE_IMAGE_INDEX;
            lblHandle.ImageList = ilsHandle;
            lblHandle.Location = new Point(2, 2);
            lblHandle.Name = "lblHandle";
            lblHandle.Size = new Size(LBL_HANDLE_WIDTH, 22);
            lblHandle.TabIndex = 0;
            lblHandle.MouseMove += new MouseEventHandler(this.lblHandle_MouseMove);
            // 
            // ilsHandle
            // 
            ilsHandle.ColorDepth = ColorDepth.Depth8Bit;
            ilsHandle.ImageSize = new Size(16, 16);
            ilsHandle.ImageStream = (ImageListStreamer)resources.GetObject("ilsHandle.ImageStream");
            ilsHandle.TransparentColor = Color.Teal;
            // 
            // pnlSeparatorH
            //
            pnlSeparatorH.Dock = DockStyle.Top;
            pnlSeparatorH.Name = "pnlSeparatorH";
            pnlSeparatorH.Size = new Size(MINIMUM_CONTROL_SIZE, PNL_SEPARATOR_WIDTH);
            pnlSeparatorH.TabIndex = 1;
            // 
            // pnlSeparatorV
            // 
            pnlSeparatorV.Dock = DockStyle.Left;
            pnlSeparatorV.Location = new Point(0, 2);
            pnlSeparatorV.Name = "pnlSeparatorV";
            pnlSeparatorV.Size = new Size(PNL_SEPARATOR_WIDTH, 22);
            pnlSeparatorV.TabIndex = 2;
            // 
            // FloatingUserControl
            // 
            this.Controls.AddRange(new System.Windows.Forms.Control[] { lblHandle, pnlSeparatorV, pnlSeparatorH });
            this.Name = "FloatingUserControl";
            this.Size = new Size(MINIMUM_CONTROL_SIZE, MINIMUM_CONTROL_SIZE);
            this.ResumeLayout(false);
        }
        /// <summary>
        /// Inicjalizacja wymagana aby kontrolka poprawnie działała po zakończeniu inicjalizacji rodzica
        /// </summary>
        private void LateInitializeComponent()
        {
            lblHandle.SendToBack();
            pnlSeparatorV.SendToBack();
            pnlSeparatorH.SendToBack();
        }

        /// <summary>
        /// Przypisuje <see cref="definedWindowSizeVar"/> wartość wymiarów z przekazanego argumentu.
        /// </summary>
        /// <param name="size">Wymiary okna zewnętrznej kontrolki</param>
        private void SetDefinedWindowSize(Size size)
        {
            // Only a real change is stored. The comparison uses the value as passed in, before any
            // clamping.
            if (definedWindowSizeVar != size)
            {
                // An all-zero size is stored unchanged, because it marks "not defined" for
                // GetWindowControlSize. Any other size has both sides raised to 24. Example: (10,
                // 0) becomes (24, 24).
                if (size.Height != 0 || size.Width != 0)
                {
                    size.Height = Math.Max(MINIMUM_CONTROL_SIZE, size.Height);
                    size.Width = Math.Max(MINIMUM_CONTROL_SIZE, size.Width);
                }
                definedWindowSizeVar = size;
                // This event is raised inline, because there is no virtual On method for it.
                if (DefinedWindowSizeChanged != null)
                {
                    DefinedWindowSizeChanged(this, new System.EventArgs());
                }
            }
        }

        /// <summary>
        /// Przypisuje <see cref="Dock"/> i <see cref="DockOrientation"/> dla przekazanej wartości dokowania.
        /// </summary>
        /// <param name="dock">Wartość opisująca umiejscowienie wewnątrz kontrolki nadrzędnej</param>
        private void SetDock(DockStyle dock)
        {
            // Re-setting the current dock style is a no-op, so a control that is still
            // DockStyle.None can be assigned None without throwing.
            if (Dock != dock)
            {
                // Top and Bottom make a horizontal strip with the handle at its left or right end.
                // Left and Right make a vertical strip with the handle at its top or bottom.
                if (dock == DockStyle.Bottom || dock == DockStyle.Top)
                {
                    base.Dock = dock;
                    // Keeps the placeholder on the same edge, so it fills the vacated slot in the
                    // same way while the control floats.
                    pnlCloneVar.Dock = this.Dock;
                    SetDockOrientation(Orientation.Horizontal);
                }
                else if (dock == DockStyle.Left || dock == DockStyle.Right)
                {
                    base.Dock = dock;
                    pnlCloneVar.Dock = this.Dock;
                    SetDockOrientation(Orientation.Vertical);
                }
                else
                {
                    // Fill and None have no orientation to derive, so they are rejected.
                    throw new System.ArgumentException("Kontrolka wspiera dokowania 'Top', 'Bottom', 'Left' i 'Right'!");
                }
            }
        }

        /// <summary>
        /// Przypisuje <see cref="DockOrientation"/> dla przekazanej wartości orientacji.
        /// </summary>
        /// <param name="orientation">Orientacja kontrolki</param>
        private void SetDockOrientation(Orientation orientation)
        {
            if (dockOrientationVar != orientation)
            {
                dockOrientationVar = orientation;
                // Orientation changes the handle's dock edge and image and the handle's sized
                // dimension, and it swaps which separator is always shown, so both helpers run
                // before the event.
                UpdateLblHandleDock();
                UpdatePnlSeparatorVisible();
                OnDockOrientationChanged();
            }
        }

        /// <summary>
        /// Aktualizuje wyświetlany uchwyt dla kontrolki.
        /// </summary>
        private void UpdateLblHandleDock()
        {
            // Horizontal orientation docks the handle Left (default side) or Right and uses image
            // 0. Vertical orientation docks it Top (default side) or Bottom and uses image 1.
            if (DockOrientation == Orientation.Horizontal)
            {
                lblHandle.ImageIndex = HORIZONTAL_HANDLE_IMAGE_INDEX;
                if (defaultHandleSideVar)
                {
                    lblHandle.Dock = DockStyle.Left;
                }
                else
                {
                    lblHandle.Dock = DockStyle.Right;
                }
            }
            else
            {
                lblHandle.ImageIndex = VERTICAL_HANDLE_IMAGE_INDEX;
                if (defaultHandleSideVar)
                {
                    lblHandle.Dock = DockStyle.Top;
                }
                else
                {
                    lblHandle.Dock = DockStyle.Bottom;
                }
            }
            // After an orientation change the handle width applies to the other dimension, so the
            // size must be applied again.
            UpdateLblHandleSize();
        }

        /// <summary>
        /// Aktualizuje widzialność uchwytu.
        /// </summary>
        private void UpdateLblHandleVisible()
        {
            lblHandle.Visible = showFloatingHandleVar;
        }

        /// <summary>
        /// Aktualizuje szerokość uchwytu.
        /// </summary>
        private void UpdateLblHandleSize()
        {
            // Only the dimension across the handle is set. Docking stretches the other one.
            if (DockOrientation == Orientation.Horizontal)
            {
                lblHandle.Width = handleWidthVar;
            }
            else
            {
                lblHandle.Height = handleWidthVar;
            }
        }

        /// <summary>
        /// Aktualizuje widzialność separatora.
        /// </summary>
        private void UpdatePnlSeparatorVisible()
        {
            // The separator across the strip is always shown. The separator along the handle edge
            // is hidden only when the handle is both on the default side and visible; in the other
            // three cases it is shown.
            if (DockOrientation == Orientation.Horizontal)
            {
                pnlSeparatorH.Visible = true;
                pnlSeparatorV.Visible = !DefaultHandleSide || !showFloatingHandleVar;
            }
            else
            {
                pnlSeparatorH.Visible = !DefaultHandleSide || !showFloatingHandleVar;
                pnlSeparatorV.Visible = true;
            }
        }

        /// <summary>
        /// Aktualizuje szerokość separatora.
        /// </summary>
        private void UpdatePnlSeparatorSize()
        {
            // Both panels are set even though only one dimension of each matters for its dock
            // edge.
            pnlSeparatorH.Height = separatorWidthVar;
            pnlSeparatorV.Width = separatorWidthVar;
        }

        /// <summary>
        /// Uaktywniany dla pływającego okna gdy przechwycone jest zdarzenie zamykania.
        /// </summary>
        private void frmFloatUsrCtrlVar_Closing(object sender, System.ComponentModel.CancelEventArgs ea)
        {
            // Closing the floating window is cancelled, and this control is hidden instead, so the
            // window instance is kept for reuse and can be shown again through Visible.
            ea.Cancel = true;
            base.Visible = false;
        }

        /// <summary>
        /// Uaktywniany dla uchwytu kontrolki gdy myszka przesuwana jest nad jego powierzchnią.
        /// </summary>
        private void lblHandle_MouseMove(object sender, MouseEventArgs ea)
        {
            // Only drags with the left button move or detach the control. Other mouse moves are
            // ignored.
            if (ea.Button == MouseButtons.Left)
            {
                // Without a hosting form there is no owner for the floating window and nowhere to
                // move, so nothing happens.
                Form parentForm = ParentForm;
                if (parentForm != null)
                {
                    // Mouse coordinates are relative to the label. Converting them to screen
                    // coordinates lets both branches compare them with window and placeholder
                    // bounds.
                    Point cursorScreenPos = lblHandle.PointToScreen(new Point(ea.X, ea.Y));
                    lock (this)
                    {
                        // When ParentForm is not the floating window, the control is still docked
                        // in its original form, so the drag can only detach it.
                        if (parentForm != frmFloatUsrCtrlVar)
                        {
                            // Detaching starts only once the cursor is more than 4 pixels outside
                            // the label. Example: with an 8 pixel wide handle, X must be below -4
                            // or above 12.
                            if (ea.X < -MOVE_FLOAT_TOLERANCE || ea.Y < -MOVE_FLOAT_TOLERANCE || ea.X > lblHandle.Width + MOVE_FLOAT_TOLERANCE || ea.Y > lblHandle.Height + MOVE_FLOAT_TOLERANCE)
                            {
                                Control parent = Parent;
                                // The index fixes this control's place in the parent's z-order and
                                // therefore its docking order. The placeholder is given this index
                                // so the surrounding layout keeps its shape.
                                int controlIndex = parent.Controls.IndexOf(this);
                                if (controlIndex >= 0)
                                {
                                    // The floating window is created on first use and kept while
                                    // the control floats. Its Closing handler turns closing into
                                    // hiding.
                                    if (frmFloatUsrCtrlVar == null)
                                    {
                                        frmFloatUsrCtrlVar = new FormFloatingUserControl();
                                        frmFloatUsrCtrlVar.Closing += new CancelEventHandler(frmFloatUsrCtrlVar_Closing);
                                    }
                                    // Layout is suspended during the swap and resumed with a
                                    // forced layout, so the parent re-docks its children once.
                                    parent.SuspendLayout();
                                    ControlUtil.SetControl(parent, pnlCloneVar, controlIndex);
                                    parent.ResumeLayout(true);
                                    frmFloatUsrCtrlVar.FloatingUserControl = this;
                                    frmFloatUsrCtrlVar.Owner = parentForm;
                                    // Places the window at the cursor, shifted by the handle's
                                    // offset inside this control. Example: cursor at (500, 300)
                                    // with the handle at (0, 0) places the window at (500, 300).
                                    frmFloatUsrCtrlVar.Location = new Point(cursorScreenPos.X - lblHandle.Left, cursorScreenPos.Y - lblHandle.Top);
                                    frmFloatUsrCtrlVar.Show();
                                    frmFloatUsrCtrlVar.Focus();
                                }
                            }
                        }
                        else
                        {
                            // While floating, the window is moved by the distance from the
                            // handle's centre to the cursor, so the handle follows the cursor.
                            // Example: centre (410, 210) and cursor (420, 205) move the window by
                            // +10, -5.
                            Rectangle lblBoundsScr = lblHandle.RectangleToScreen(lblHandle.ClientRectangle);
                            Point cursorOffsetPoint = new Point((lblBoundsScr.Left + lblBoundsScr.Right) / 2, (lblBoundsScr.Top + lblBoundsScr.Bottom) / 2);
                            parentForm.Left += cursorScreenPos.X - cursorOffsetPoint.X;
                            parentForm.Top += cursorScreenPos.Y - cursorOffsetPoint.Y;

                            Control parent = pnlCloneVar.Parent;
                            // The placeholder's screen bounds are widened by 4 pixels on each
                            // side, so the zero-size slot can still be hit by the cursor.
                            Rectangle boundsScr = pnlCloneVar.RectangleToScreen(pnlCloneVar.ClientRectangle);
                            boundsScr.X -= MOVE_FLOAT_TOLERANCE;
                            boundsScr.Y -= MOVE_FLOAT_TOLERANCE;
                            boundsScr.Width += 2 * MOVE_FLOAT_TOLERANCE;
                            boundsScr.Height += 2 * MOVE_FLOAT_TOLERANCE;
                            if (boundsScr.Contains(cursorScreenPos))
                            {
                                // Docking back needs the placeholder to still be in its parent.
                                // Without it, the control stays floating.
                                int controlIndex = parent.Controls.IndexOf(pnlCloneVar);
                                if (controlIndex >= 0)
                                {
                                    parent.SuspendLayout();
                                    ControlUtil.SetControl(parent, this, parent.Controls.IndexOf(pnlCloneVar));
                                    parent.ResumeLayout(true);
                                    // The Closing handler is detached before Close, because that
                                    // handler would otherwise cancel the close and only hide the
                                    // control.
                                    frmFloatUsrCtrlVar.FloatingUserControl = null;
                                    frmFloatUsrCtrlVar.Closing -= new CancelEventHandler(frmFloatUsrCtrlVar_Closing);
                                    parentForm = frmFloatUsrCtrlVar.Owner;
                                    frmFloatUsrCtrlVar.Close();
                                    // Clearing the field makes the next detach create a new
                                    // floating window.
                                    frmFloatUsrCtrlVar = null;
                                }
                            }
                        }
                    }
                }
            }
        }
    }
}
