/*
 * Hosts a WinForms ToolBar inside a dockable floating user control and exposes the toolbar's
 * properties by passing them straight through. The inner toolbar's SizeChanged event drives
 * RefreshControlSize, which keeps this control one SeparatorWidth thicker than the toolbar along
 * its docked side. GetWindowControlSize returns a base-defined size when one is set; otherwise it
 * sums a size from the visible buttons. Button clicks and drop-downs from the inner toolbar are
 * raised again with this control as the sender.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace TalvaVo.Windows.Controls
{
	public class FloatingToolBar : FloatingUserControl
	{
		#region ToolBar properties

		public ToolBarAppearance Appearance
		{
			get{return tlbMain.Appearance;}
			set{tlbMain.Appearance = value;}
		}

		public bool AutoSize
		{
			get{return tlbMain.AutoSize;}
			set{tlbMain.AutoSize = value;}
		}

		[System.ComponentModel.DesignerSerializationVisibility(
			 System.ComponentModel.DesignerSerializationVisibility.Content)] 
		public virtual System.Windows.Forms.ToolBar.ToolBarButtonCollection Buttons
		{
			get{return tlbMain.Buttons;}
		}

		public Size	ButtonSize
		{
			get{return tlbMain.ButtonSize;}
			set{tlbMain.ButtonSize = value;}
		}

		public bool	Divider
		{
			get{return tlbMain.Divider;}
			set{tlbMain.Divider = value;}
		}

		public bool	DropDownArrows
		{
			get{return tlbMain.DropDownArrows;}
			set{tlbMain.DropDownArrows = value;}
		}

		public virtual ImageList ImageList
		{
			get{return tlbMain.ImageList;}
			set{tlbMain.ImageList = value;}
		}

		public bool ShowToolTips
		{
			get{return tlbMain.ShowToolTips;}
			set{tlbMain.ShowToolTips = value;}
		}

		public ToolBarTextAlign	TextAlign
		{
			get{return tlbMain.TextAlign;}
			set{tlbMain.TextAlign = value;}
		}

		public bool	Wrappable
		{
			get{return tlbMain.Wrappable;}
			set{tlbMain.Wrappable = value;}
		} 

		#endregion

		private System.ComponentModel.Container components = null;

		private System.Windows.Forms.ToolBar tlbMain;

		/// <summary>
		/// Last toolbar thickness seen: the height while docked top or bottom, the width while
		/// docked left or right.
		/// </summary>
		private int oldTlbMainWidthVar;

		/// <summary>
		/// Pixel sizes used by GetWindowControlSize only when AutoSize is off: the extra width for
		/// a drop-down arrow, and the length of a separator.
		/// </summary>
		private const int DROP_DOWN_ARROW_BUTTON_WIDTH = 12;
		private const int SEPARATOR_BUTTON_WIDTH = 8;

		#region Events

		public event System.Windows.Forms.ToolBarButtonClickEventHandler ButtonClick;
		public event System.Windows.Forms.ToolBarButtonClickEventHandler ButtonDropDown;

		#endregion

		public FloatingToolBar()
		{
			// InitializeComponent must run first so that tlbMain exists when the Dock assignment
			// reaches OnDockChanged and passes the dock style on to it.
			InitializeComponent();
			Dock = DockStyle.Top;
			oldTlbMainWidthVar = this.tlbMain.Height;
		}

		public override Size GetWindowControlSize()
		{
			// Any non-zero DefinedWindowSize is returned as is; only (0,0) leads to measuring.
			if (DefinedWindowSize.Width == 0 && DefinedWindowSize.Height == 0)
			{
				Size retSize = new Size(0,0);
				switch(Dock)
				{
					case DockStyle.Top:
					case DockStyle.Bottom:
						// Thickness is the toolbar's height or width plus SeparatorWidth; for Fill
						// and None the base size is returned instead.
						retSize.Height = SeparatorWidth + tlbMain.Height;
						break;
					case DockStyle.Left:
					case DockStyle.Right:
						retSize.Width = SeparatorWidth + tlbMain.Width;
						break;
					default:
						return base.GetWindowControlSize();
				}

				ToolBar.ToolBarButtonCollection buttons = tlbMain.Buttons;
				if (DockOrientation == System.Windows.Forms.Orientation.Horizontal)
				{
					// Length is summed over the visible buttons. Example with AutoSize off, a
					// ButtonSize width of 23 and DropDownArrows on: push, separator and drop-down
					// give 23 + 8 + (23 + 12) = 66, and HandleWidth is then added.
					int buttonWidth = tlbMain.ButtonSize.Width;
					int totalToolBarWidth = 0;
					int i;
					for(i=0; i<buttons.Count; i++)
					{
						if (buttons[i].Visible)
						{
							// With AutoSize on, each button's own rectangle is measured, so the
							// arrow constant is not added on top.
							if (tlbMain.AutoSize)
								buttonWidth = buttons[i].Rectangle.Width;
							switch(buttons[i].Style)
							{
								case ToolBarButtonStyle.DropDownButton:
									totalToolBarWidth += buttonWidth;
									if (tlbMain.DropDownArrows && !tlbMain.AutoSize)
										totalToolBarWidth += DROP_DOWN_ARROW_BUTTON_WIDTH;
									break;
								case ToolBarButtonStyle.PushButton:
								case ToolBarButtonStyle.ToggleButton:
									totalToolBarWidth += buttonWidth;
									break;
								case ToolBarButtonStyle.Separator:
									if (tlbMain.AutoSize)
										totalToolBarWidth += buttonWidth;
									else
										totalToolBarWidth += SEPARATOR_BUTTON_WIDTH;
									break;
							}
						}
					}
					retSize.Width = totalToolBarWidth + HandleWidth;
				}
				else
				{
					// The vertical layout sums button heights, and drop-down buttons get no arrow
					// allowance.
					int buttonHeight = tlbMain.ButtonSize.Height;
					int totalToolBarHeight = 0;
					int i;
					for(i=0; i<buttons.Count; i++)
					{
						if (buttons[i].Visible)
						{
							if (tlbMain.AutoSize)
								buttonHeight = buttons[i].Rectangle.Height;
							switch(buttons[i].Style)
							{
								case ToolBarButtonStyle.PushButton:
								case ToolBarButtonStyle.ToggleButton:
								case ToolBarButtonStyle.DropDownButton:
									totalToolBarHeight += buttonHeight;
									break;
								case ToolBarButtonStyle.Separator:
									if (tlbMain.AutoSize)
										totalToolBarHeight += buttonHeight;
									else
										totalToolBarHeight += SEPARATOR_BUTTON_WIDTH;
									break;
							}
						}
					}
					retSize.Height = totalToolBarHeight + HandleWidth;
				}
				return retSize;
			}
			else
			{
				return DefinedWindowSize;
			}
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if(disposing)
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		protected virtual void OnButtonClick(ToolBarButtonClickEventArgs ea)
		{
			// The sender passed on is this control, not the inner ToolBar.
			if (ButtonClick != null)
				ButtonClick(this, ea);
		}

		protected virtual void OnButtonDropDown(ToolBarButtonClickEventArgs ea)
		{
			if (ButtonDropDown != null)
				ButtonDropDown(this, ea);
		}

		protected override void OnDockChanged(EventArgs ea)
		{
			// Fill is refused: switching to Top re-enters this method, and that second call runs
			// the base handler and docks the toolbar.
			if (Dock == DockStyle.Fill)
				Dock = DockStyle.Top;
			else
			{
				base.OnDockChanged (ea);
				// Guards against dock changes that arrive before InitializeComponent has created
				// the toolbar.
				if (tlbMain != null)
				{
					this.tlbMain.Dock = Dock;
				}
			}
		}

		protected virtual void RefreshControlSize()
		{
			switch(tlbMain.Dock)
			{
				case DockStyle.Top:
				case DockStyle.Bottom:
					// Resizes only when the thickness changed. Example: the toolbar grows from 28
					// to 42 high while docked at the top, so Height becomes 42 + SeparatorWidth.
					if (oldTlbMainWidthVar != tlbMain.Height)
					{
						oldTlbMainWidthVar = tlbMain.Height;
						this.Height = oldTlbMainWidthVar + SeparatorWidth;
					}
					break;
				case DockStyle.Left:
				case DockStyle.Right:
					if (oldTlbMainWidthVar != tlbMain.Width)
					{
						oldTlbMainWidthVar = tlbMain.Width;
						this.Width = oldTlbMainWidthVar + SeparatorWidth;
					}
					break;
			}
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.tlbMain = new System.Windows.Forms.ToolBar();
			this.SuspendLayout();
			// 
			// tlbMain
			// 
			this.tlbMain.DropDownArrows = true;
			this.tlbMain.Location = new System.Drawing.Point(10, 2);
			this.tlbMain.Name = "tlbMain";
			this.tlbMain.ShowToolTips = true;
			this.tlbMain.Size = new System.Drawing.Size(510, 39);
			this.tlbMain.TabIndex = 0;
			this.tlbMain.Wrappable = false;
			this.tlbMain.SizeChanged += new System.EventHandler(this.tlbMain_SizeChanged);
			this.tlbMain.ButtonDropDown += new System.Windows.Forms.ToolBarButtonClickEventHandler(this.tlbMain_ButtonDropDown);
			this.tlbMain.ButtonClick += new System.Windows.Forms.ToolBarButtonClickEventHandler(this.tlbMain_ButtonClick);
			// 
			// FloatingToolBar
			// 
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.tlbMain});
			this.Name = "FloatingToolBar";
			this.Size = new System.Drawing.Size(520, 30);
			this.ResumeLayout(false);
		}
		#endregion

		private void tlbMain_SizeChanged(object sender, System.EventArgs e)
		{
			RefreshControlSize();
		}

		private void tlbMain_ButtonClick(object sender, System.Windows.Forms.ToolBarButtonClickEventArgs ea)
		{
			OnButtonClick(ea);
		}

		private void tlbMain_ButtonDropDown(object sender, System.Windows.Forms.ToolBarButtonClickEventArgs ea)
		{
			OnButtonDropDown(ea);
		}
	}
}
