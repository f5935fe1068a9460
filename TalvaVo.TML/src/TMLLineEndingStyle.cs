/*
 * Holds an ending type and a size for a line end as a mutable pair, defaulting to
 * TMLLineEndingType.None with size 0; neither the constructors nor the setters validate the size.
 */
using System;

namespace TalvaVo.TML
{
	public class TMLLineEndingStyle
	{
		private Int32 size;
		private TMLLineEndingType lineEndingType;

		public TMLLineEndingStyle()
		{
			size = 0;
			lineEndingType = TMLLineEndingType.None;
		}

		public TMLLineEndingStyle(TMLLineEndingType lineEndingType, Int32 size)
		{
			this.size = size;
			this.lineEndingType = lineEndingType;
		}

		public TMLLineEndingType LineEndingType
		{
			get { return lineEndingType; }
			set { lineEndingType = value; }
		}

		public Int32 Size
		{
			get { return size; }
			set { size = value; }
		}
	}
}
