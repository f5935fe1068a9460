/*
 * A user control that edits a ScaleRenderer's enabled flag and its minimum and maximum scale. Each
 * scale is typed or picked as the denominator after a fixed "1:" label. SetRendererSettings copies
 * a renderer into the controls and shows scales of zero or less as empty text. GetRendererSettings
 * writes the controls back into a renderer and raises IsChanged when any value differs. IsChanged
 * starts false and neither method clears it, so it stays true after the first change.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using TalvaVo.MapLegend.Core;
using TalvaVo.Logging;

namespace TalvaVo.MapLegend.Control
{
	/// <summary>
	/// Edytor dla ScaleRenderer'ów
	/// </summary>
	public class ScaleRendererEditor : System.Windows.Forms.UserControl
	{
		#region Private Fields
		// controls
		private System.Windows.Forms.Label lblMinScale;
		private System.Windows.Forms.Label lblMaxScale;
		private System.Windows.Forms.ComboBox cboMinScale;
		private System.Windows.Forms.ComboBox cboMaxScale;
		private System.Windows.Forms.CheckBox chkEnabled;
		private System.Windows.Forms.Label lblMinJScale;
		private System.Windows.Forms.Label lblMaxJScale;

		/// <summary>
		/// Set only by GetRendererSettings and never reset afterwards.
		/// </summary>
		private bool isChangedVar = false; // flaga okreœlaj¹ca czy aktualne ustawienia ró¿ni¹ siê od tych ustawieñ, które siê pokazuje w edytorze
		#endregion
		
		#region Construction & Destruction
		/// <summary>
		/// Konstruktor okna edytora
		/// </summary>
		public ScaleRendererEditor()
		{
			InitializeComponent();
			isChangedVar = false;
		}
		#endregion

		#region Private Methods
		#endregion

		#region Public Properties
		/// <summary>
		/// Flaga okreœlaj¹ca czy aktualne ustawienia ró¿ni¹ siê od tych ustawieñ, 
		/// które siê pokazuje w edytorze
		/// </summary>
		public bool IsChanged
		{
			get 
			{ 
				return isChangedVar;
			} 
		}
		#endregion

		#region Public Methods (and all Event handlers)
		// ----------------------------------------------
		// --- Main methods
		/// <summary>
		/// Odczyt ustawieñ rendererów z formatki
		/// </summary>
		/// <param name="scaleRenderer">renderer, ktorego ustawienia bêd¹ edytowane</param>
		public virtual void GetRendererSettings(ScaleRenderer scaleRenderer)
		{
			// -1 is the value written back when a scale box is empty or cannot be parsed.
			int newMinScale = -1;
			int newMaxScale = -1;
			// parametry rendererów

			// w³¹czony/wy³¹czony renderer
			if (scaleRenderer.RendererEnabled != this.chkEnabled.Checked)
			{
				scaleRenderer.RendererEnabled = this.chkEnabled.Checked;
				isChangedVar = true;
			}

			// minSkala
			if (this.cboMinScale.Text.Length>0)
			{
				// Text such as "abc", "1 000" or a value beyond Int32 range throws here and is
				// swallowed, so it becomes -1 without any warning.
				try
				{
					newMinScale = Convert.ToInt32(this.cboMinScale.Text);
				}
				catch
				{
				}
			}
			// maxSkala
			if (this.cboMaxScale.Text.Length>0)
			{
				try
				{
					newMaxScale = Convert.ToInt32(this.cboMaxScale.Text);
				}
				catch
				{
				}
			}
			// A renderer with MinScale 0 is shown as empty text and read back as -1, so a plain
			// round trip still counts as a change and sets IsChanged.
			if (scaleRenderer.MinScale != newMinScale)
			{
				scaleRenderer.MinScale = newMinScale;
				isChangedVar = true;
			}
			if (scaleRenderer.MaxScale != newMaxScale)
			{
				scaleRenderer.MaxScale = newMaxScale;
				isChangedVar = true;
			}
			
		}		
	
		/// <summary>
		/// Zapisanie edytowanego renderera do okna edytora
		/// </summary>
		/// <param name="vectorLayer">warstwa wektorowa</param>
		/// <param name="scaleRenderer">edytowany renderer</param>
		public virtual void SetRendererSettings(VectorLayer vectorLayer, ScaleRenderer scaleRenderer)
		{
			// w³¹czony/wy³¹czony renderer
			this.chkEnabled.Checked = scaleRenderer.RendererEnabled;

			// skala min
			if (scaleRenderer.MinScale>0)
				this.cboMinScale.Text = scaleRenderer.MinScale.ToString();
			else
				this.cboMinScale.Text = "";
			// skala max
			if (scaleRenderer.MaxScale>0)
				this.cboMaxScale.Text = scaleRenderer.MaxScale.ToString();
			else
				this.cboMaxScale.Text = "";
		}
		
		#endregion

		#region Component Designer generated code
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// No components of its own are released; disposal is left entirely to the base
			// control.
			base.Dispose( disposing );
		}

		/// <summary>
		/// Wymagana metoda obs³ugi projektanta — nie nale¿y modyfikowaæ 
		/// jej zawartoœci w edytorze kodu.
		/// </summary>
		private void InitializeComponent()
		{
			this.lblMinScale = new System.Windows.Forms.Label();
			this.lblMaxScale = new System.Windows.Forms.Label();
			this.cboMinScale = new System.Windows.Forms.ComboBox();
			this.cboMaxScale = new System.Windows.Forms.ComboBox();
			this.chkEnabled = new System.Windows.Forms.CheckBox();
			this.lblMinJScale = new System.Windows.Forms.Label();
			this.lblMaxJScale = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// lblMinScale
			// 
			this.lblMinScale.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(238)));
			this.lblMinScale.Location = new System.Drawing.Point(8, 32);
			this.lblMinScale.Name = "lblMinScale";
			this.lblMinScale.Size = new System.Drawing.Size(24, 16);
			this.lblMinScale.TabIndex = 0;
			this.lblMinScale.Text = "od:";
			// 
			// lblMaxScale
			// 
			this.lblMaxScale.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(238)));
			this.lblMaxScale.Location = new System.Drawing.Point(8, 88);
			this.lblMaxScale.Name = "lblMaxScale";
			this.lblMaxScale.Size = new System.Drawing.Size(24, 16);
			this.lblMaxScale.TabIndex = 1;
			this.lblMaxScale.Text = "do:";
			// 
			// cboMinScale
			// 
			this.cboMinScale.Items.AddRange(new object[] {
															 "",
															 "10",
															 "100",
															 "1000",
															 "10000",
															 "100000",
															 "1000000",
															 "10000000"});
			this.cboMinScale.Location = new System.Drawing.Point(24, 56);
			this.cboMinScale.Name = "cboMinScale";
			this.cboMinScale.Size = new System.Drawing.Size(120, 21);
			this.cboMinScale.TabIndex = 2;
			// 
			// cboMaxScale
			// 
			this.cboMaxScale.Items.AddRange(new object[] {
															 "",
															 "10",
															 "100",
															 "1000",
															 "10000",
															 "100000",
															 "1000000",
															 "10000000"});
			this.cboMaxScale.Location = new System.Drawing.Point(24, 112);
			this.cboMaxScale.Name = "cboMaxScale";
			this.cboMaxScale.Size = new System.Drawing.Size(120, 21);
			this.cboMaxScale.TabIndex = 3;
			// 
			// chkEnabled
			// 
			this.chkEnabled.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(238)));
			this.chkEnabled.Location = new System.Drawing.Point(8, 8);
			this.chkEnabled.Name = "chkEnabled";
			this.chkEnabled.Size = new System.Drawing.Size(200, 16);
			this.chkEnabled.TabIndex = 4;
			this.chkEnabled.Text = "Pokazuj warstwę w zakresie";
			// 
			// lblMinJScale
			// 
			this.lblMinJScale.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(238)));
			this.lblMinJScale.Location = new System.Drawing.Point(8, 56);
			this.lblMinJScale.Name = "lblMinJScale";
			this.lblMinJScale.Size = new System.Drawing.Size(16, 24);
			this.lblMinJScale.TabIndex = 5;
			this.lblMinJScale.Text = "1:";
			this.lblMinJScale.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// lblMaxJScale
			// 
			this.lblMaxJScale.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(238)));
			this.lblMaxJScale.Location = new System.Drawing.Point(8, 112);
			this.lblMaxJScale.Name = "lblMaxJScale";
			this.lblMaxJScale.Size = new System.Drawing.Size(16, 24);
			this.lblMaxJScale.TabIndex = 6;
			this.lblMaxJScale.Text = "1:";
			this.lblMaxJScale.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// ScaleRendererEditor
			// 
			this.Controls.Add(this.lblMaxJScale);
			this.Controls.Add(this.lblMinJScale);
			this.Controls.Add(this.chkEnabled);
			this.Controls.Add(this.cboMaxScale);
			this.Controls.Add(this.cboMinScale);
			this.Controls.Add(this.lblMaxScale);
			this.Controls.Add(this.lblMinScale);
			this.Name = "ScaleRendererEditor";
			this.Size = new System.Drawing.Size(272, 256);
			this.ResumeLayout(false);

		}
		#endregion // component designer code
	}
}
