/*
 * Bundles a mouse event with a DataGrid hit-test result, so one handler learns both which button
 * was pressed and what lay under the pointer. Column, Row and Type are read from the stored hit
 * test, and MouseButton is read from the mouse arguments.
 */
using System;
using System.Windows.Forms;
using System.Text;

namespace TalvaVo.Windows.Controls
{
	public class DataGridTableEventArgs : System.EventArgs
	{
		#region Properties

		private DataGrid.HitTestInfo hitTestInfoVar;
		public int Column					{ get{return this.hitTestInfoVar.Column;}}
		public DataGrid.HitTestType Type	{ get{return this.hitTestInfoVar.Type;}}
		public MouseButtons MouseButton		{ get{ return this.mouseEventArgsVar.Button;}}

		private MouseEventArgs mouseEventArgsVar;
		public MouseEventArgs MouseEventArgs{ get{return this.mouseEventArgsVar;}}

		public int Row						{ get{return this.hitTestInfoVar.Row;}}
		#endregion

		public DataGridTableEventArgs(MouseEventArgs mouseEventArgs, DataGrid.HitTestInfo hitTestInfo)
		{
			mouseEventArgsVar = mouseEventArgs;
			hitTestInfoVar = hitTestInfo;
		}
		
		/// <summary>
		/// Joins the four values in a fixed order: button, column, row, then hit type.
		/// </summary>
		public override string ToString()
		{
			StringBuilder strBuilder = new StringBuilder();
			strBuilder.Append("MouseButton=" + MouseButton);
			strBuilder.Append("Column=" + Column);
			strBuilder.Append("Row=" + Row);
			strBuilder.Append("Type=" + Type);
			return strBuilder.ToString();
		}
	}
}
