/*
 * Event data that pairs a FileInfo with a ListViewItem, both read-only, plus a writable
 * CancelAddition flag that handlers can set to veto the addition.
 */
using System;
using System.IO;
using System.Windows.Forms;

namespace TalvaVo.Windows.Controls
{
	public class BeforeAddFileToListEventArgs : System.EventArgs
	{
		#region Properties
		
		private bool cancelAdditionVar;
		public bool CancelAddition		{ get{return this.cancelAdditionVar;} set{this.cancelAdditionVar = value;}}

		private FileInfo fileInfoVar;
		public FileInfo FileInfo		{ get{return this.fileInfoVar;}}

		private ListViewItem lvwItemVar;
		public ListViewItem ListViewItem{ get{return this.lvwItemVar;}}

		#endregion

		public BeforeAddFileToListEventArgs(ListViewItem lvwItem, FileInfo fileInfo)
		{
			// Starts false, so nothing is cancelled unless a handler sets the flag.
			cancelAdditionVar = false;
			fileInfoVar = fileInfo;
			lvwItemVar = lvwItem;
		}
	}
}
