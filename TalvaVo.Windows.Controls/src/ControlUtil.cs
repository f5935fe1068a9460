/*
 * Static helpers that put a control at a chosen position in a parent's Controls collection, plus
 * two NumericUpDown event handlers. The three position methods work the same way: every control
 * from the target position onward is removed and moved into a temporary array headed by the new
 * control, and AddRange then appends that array. Each rejects an index outside the current
 * collection with IndexOutOfRangeException.
 */
using System;
using System.Windows.Forms;

namespace TalvaVo.Windows.Controls
{
	public sealed class ControlUtil
	{
		/// <summary>
		/// Inserts after the control at index. Example: with [a,b,c] and index 0 the result is
		/// [a,new,b,c]; at the last index the control is simply appended.
		/// </summary>
		public static void InsertBackControl( Control parentControl, Control control, int index)
		{
			Control.ControlCollection subControls = parentControl.Controls;

			if (index < 0 || index >= subControls.Count)
			{
				throw new IndexOutOfRangeException("Indeks wykracza poza zakres kolekcji kontrolek!");
			}

			++index;
			// procedura inkrementuje index dla dostosowania zachowania metody
			// do nazewnictwa:
			// InsertBackControl( Control parentControl, Control control, int index)

			if (index < subControls.Count)
			{
				Control[] tempControls = new Control[subControls.Count + 1 - index];
			
				tempControls[0] = control;
				for(int i=1; index < subControls.Count; ++i)
				{
					tempControls[i] = subControls[index];
					subControls.RemoveAt( index );
				}
				subControls.AddRange( tempControls );
			}
			else
			{
				subControls.Add( control );
			}
		}

		/// <summary>
		/// Inserts before the control at index. Example: with [a,b,c] and index 1 the result is
		/// [a,new,b,c].
		/// </summary>
		public static void InsertFrontControl(Control parentControl, Control control, int index)
		{
			Control.ControlCollection subControls = parentControl.Controls;

			if (index < 0 || index >= subControls.Count)
			{
				throw new IndexOutOfRangeException("Indeks wykracza poza zakres kolekcji kontrolek!");
			}

				Control[] tempControls = new Control[subControls.Count + 1 - index];
			
				tempControls[0] = control;
				for(int i=1; index < subControls.Count; ++i)
				{
					tempControls[i] = subControls[index];
					subControls.RemoveAt( index );
				}
				subControls.AddRange( tempControls );
		}

		/// <summary>
		/// Replaces the control at index. Example: with [a,b,c] and index 1 the result is
		/// [a,new,c]; the array is one slot shorter because the old control is dropped.
		/// </summary>
		public static void SetControl(Control parentControl, Control control, int index)
		{
			Control.ControlCollection subControls = parentControl.Controls;

			if (index < 0 || index >= subControls.Count)
			{
				throw new IndexOutOfRangeException("Indeks wykracza poza zakres kolekcji kontrolek!");
			}

			Control[] tempControls = new Control[subControls.Count - index];
			
			tempControls[0] = control;
			subControls.RemoveAt(index);

			for(int i=1; index < subControls.Count; ++i)
			{
				tempControls[i] = subControls[index];
				subControls.RemoveAt( index );
			}
			subControls.AddRange( tempControls );
		}

		#region Event Handlers

		public static void NumericUpDownItem_Leave_Default(object sender, EventArgs ea)
		{
				// Reading Value makes NumericUpDown validate its typed text, so this
				// self-assignment commits what was typed.
				NumericUpDown ctrl = (NumericUpDown) sender;
				ctrl.Value = ctrl.Value;
		}

		public static void NumericUpDownItem_KeyDown(object sender, KeyEventArgs ea)
		{
			if (ea.KeyCode == Keys.Return)
			{
				NumericUpDown ctrl = (NumericUpDown) sender;
				ctrl.Value = ctrl.Value;
			}
		}
		#endregion
	}
}
