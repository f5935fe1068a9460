/*
 * Pairs display text with an image index for a combo box entry; ToString returns the text, and
 * constructors without an index store -1.
 */
namespace TalvaVo.Windows.Controls
{
	public class ComboBoxImageItem
	{
		private int imageIndexVar;
		public int ImageIndex 
		{ 
			get{return imageIndexVar;} 
			set{imageIndexVar = value;}
		}

		private string textVar;
		public string Text				{ get{return textVar;} set{textVar = value;}}

		public ComboBoxImageItem()
		{
			textVar = "";
			imageIndexVar = -1;
		}

		public ComboBoxImageItem(string text)
		{
			textVar = text;
			imageIndexVar = -1;
		}

		public ComboBoxImageItem(string text, int imageIndex)
		{
			textVar = text;
			imageIndexVar = imageIndex;
		}

		public override string ToString()
		{
			return textVar;
		}
	}
}
