/*
 * Wraps a native font symbol handle and exposes its angle, bold, color, index, italic, name, size
 * and underline settings as properties. Every get and set goes straight through to tmldll.dll, and
 * nothing is cached on the managed side. Each accessor passes the SymbolPtr held by the base class
 * to one exported function and throws TMLException on any nonzero status. Instances come only from
 * FromPointer, since the constructor is protected, and each one tags itself as TMLSymbolType.Font
 * for the base class.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Text;

namespace TalvaVo.TML
{
	public class TMLFontSymbol : TMLSymbol
	{
		#region GLOBALS

		/// <summary>
		/// Longest font name, in characters, that FontName lets the native getter write; the
		/// builder itself is made one larger.
		/// </summary>
		const Int32 FONT_NAME_CAPACITY_DEF = 63;

		#endregion

		#region CONSTRUCTORS

		/// <summary>
		/// Hands the existing native handle to the base class together with the Font type tag; no
		/// native object is created here.
		/// </summary>
		protected TMLFontSymbol(IntPtr symbolPtr) : base(symbolPtr, TMLSymbolType.Font) { }

		#endregion

		#region DLL IMPORTS

		/// <summary>
		/// Every import below returns an Int32 status that the properties compare with zero, and
		/// getters receive their value through an out parameter.
		/// </summary>
		[DllImport("tmldll.dll", EntryPoint = "TMLFontSymbolGetFontAngle")]
		static extern Int32 TMLFontSymbolGetFontAngle(IntPtr symbol, out Int32 angle);

		/// <summary>
		/// Boolean parameters use default interop marshaling, a four-byte Win32 BOOL, in both the
		/// getters and the setters.
		/// </summary>
		[DllImport("tmldll.dll", EntryPoint = "TMLFontSymbolGetFontBold")]
		static extern Int32 TMLFontSymbolGetFontBold(IntPtr symbol, out Boolean fontBold);

		[DllImport("tmldll.dll", EntryPoint = "TMLFontSymbolGetFontColor")]
		static extern Int32 TMLFontSymbolGetFontColor(IntPtr symbol, out Int32 color);

		[DllImport("tmldll.dll", EntryPoint = "TMLFontSymbolGetFontIndex")]
		static extern Int32 TMLFontSymbolGetFontIndex(IntPtr symbol, out Int32 index);

		[DllImport("tmldll.dll", EntryPoint = "TMLFontSymbolGetFontItalic")]
		static extern Int32 TMLFontSymbolGetFontItalic(IntPtr symbol, out Boolean fontItalic);

		/// <summary>
		/// With CharSet.Unicode the name is exchanged as UTF-16, and the StringBuilder is the
		/// buffer the native side writes into, bounded by bufferLength.
		/// </summary>
		[DllImport("tmldll.dll", EntryPoint = "TMLFontSymbolGetFontName", CharSet = CharSet.Unicode)]
		static extern Int32 TMLFontSymbolGetFontName(IntPtr symbol, StringBuilder fontName, Int32 bufferLength);

		[DllImport("tmldll.dll", EntryPoint = "TMLFontSymbolGetFontSize")]
		static extern Int32 TMLFontSymbolGetFontSize(IntPtr symbol, out Int32 size);

		[DllImport("tmldll.dll", EntryPoint = "TMLFontSymbolGetFontUnderLine")]
		static extern Int32 TMLFontSymbolGetFontUnderLine(IntPtr symbol, out Boolean fontUnderline);

		[DllImport("tmldll.dll", EntryPoint = "TMLFontSymbolInitialize")]
		static extern IntPtr TMLFontSymbolInitialize();

		[DllImport("tmldll.dll", EntryPoint = "TMLFontSymbolSetFontAngle")]
		static extern Int32 TMLFontSymbolSetFontAngle(IntPtr symbol, Int32 angle);

		[DllImport("tmldll.dll", EntryPoint = "TMLFontSymbolSetFontBold")]
		static extern Int32 TMLFontSymbolSetFontBold(IntPtr symbol, Boolean fontBold);

		[DllImport("tmldll.dll", EntryPoint = "TMLFontSymbolSetFontColor")]
		static extern Int32 TMLFontSymbolSetFontColor(IntPtr symbol, Int32 color);

		[DllImport("tmldll.dll", EntryPoint = "TMLFontSymbolSetFontIndex")]
		static extern Int32 TMLFontSymbolSetFontIndex(IntPtr symbol, Int32 index);

		[DllImport("tmldll.dll", EntryPoint = "TMLFontSymbolSetFontItalic")]
		static extern Int32 TMLFontSymbolSetFontItalic(IntPtr symbol, Boolean fontItalic);

		[DllImport("tmldll.dll", EntryPoint = "TMLFontSymbolSetFontName", CharSet = CharSet.Unicode)]
		static extern Int32 TMLFontSymbolSetFontName(IntPtr symbol, String fontName);

		[DllImport("tmldll.dll", EntryPoint = "TMLFontSymbolSetFontSize")]
		static extern Int32 TMLFontSymbolSetFontSize(IntPtr symbol, Int32 size);

		[DllImport("tmldll.dll", EntryPoint = "TMLFontSymbolSetFontUnderLine")]
		static extern Int32 TMLFontSymbolSetFontUnderLine(IntPtr symbol, Boolean fontUnderline);

		#endregion

		#region PROPERTIES

		public Int32 FontAngle
		{
			get
			{
				Int32 retValue;

				Int32 result = TMLFontSymbolGetFontAngle(SymbolPtr, out retValue);

				if (result != 0) throw new TMLException(TMLDll.WRONG_RESULT_EXCEPTION_MESSAGE);

				return retValue;
			}
			set
			{
				// Accepts 0 through 359 inclusive. A value of 359 passes, while 360 or -1 throws
				// before any native call, so a full turn has to be reduced to 0 by the caller.
				if (value < 0 || value > 359) throw new ArgumentOutOfRangeException("value",
					"The FontAngle can not be less than 0 and greater than 359!");

				Int32 result = TMLFontSymbolSetFontAngle(SymbolPtr, value);

				if (result != 0) throw new TMLException(TMLDll.WRONG_RESULT_EXCEPTION_MESSAGE);
			}
		}

		public Boolean FontBold
		{
			get
			{
				Boolean retValue;

				Int32 result = TMLFontSymbolGetFontBold(SymbolPtr, out retValue);

				if (result != 0) throw new TMLException(TMLDll.WRONG_RESULT_EXCEPTION_MESSAGE);

				return retValue;
			}
			set
			{
				Int32 result = TMLFontSymbolSetFontBold(SymbolPtr, value);

				if (result != 0) throw new TMLException(TMLDll.WRONG_RESULT_EXCEPTION_MESSAGE);
			}
		}

		public Color FontColor
		{
			get
			{
				Int32 retValue;

				Int32 result = TMLFontSymbolGetFontColor(SymbolPtr, out retValue);

				if (result != 0) throw new TMLException(TMLDll.WRONG_RESULT_EXCEPTION_MESSAGE);

				// The native side holds color as an Int32. The getter turns it into a Color with
				// FromTMLColor and the setter applies ToTMLColor, so the two must stay inverses
				// for a get after a set to return the same color.
				return FromTMLColor(retValue);
			}
			set
			{
				Int32 result = TMLFontSymbolSetFontColor(SymbolPtr, ToTMLColor(value));

				if (result != 0) throw new TMLException(TMLDll.WRONG_RESULT_EXCEPTION_MESSAGE);
			}
		}

		public Int32 FontIndex
		{
			get
			{
				Int32 retValue;

				Int32 result = TMLFontSymbolGetFontIndex(SymbolPtr, out retValue);

				if (result != 0) throw new TMLException(TMLDll.WRONG_RESULT_EXCEPTION_MESSAGE);

				return retValue;
			}
			set
			{
				Int32 result = TMLFontSymbolSetFontIndex(SymbolPtr, value);

				if (result != 0) throw new TMLException(TMLDll.WRONG_RESULT_EXCEPTION_MESSAGE);
			}
		}

		public Boolean FontItalic
		{
			get
			{
				Boolean retValue;

				Int32 result = TMLFontSymbolGetFontItalic(SymbolPtr, out retValue);

				if (result != 0) throw new TMLException(TMLDll.WRONG_RESULT_EXCEPTION_MESSAGE);

				return retValue;
			}
			set
			{
				Int32 result = TMLFontSymbolSetFontItalic(SymbolPtr, value);

				if (result != 0) throw new TMLException(TMLDll.WRONG_RESULT_EXCEPTION_MESSAGE);
			}
		}

		public String FontName
		{
			get
			{
				// The builder has capacity 64, but only 63 is passed as the length, which leaves
				// one slot past what the native call is told it may use.
				StringBuilder builder = new StringBuilder(FONT_NAME_CAPACITY_DEF + 1);

				Int32 result = TMLFontSymbolGetFontName(SymbolPtr, builder, FONT_NAME_CAPACITY_DEF);

				if (result != 0) throw new TMLException(TMLDll.WRONG_RESULT_EXCEPTION_MESSAGE);

				return builder.ToString();
			}
			set
			{
				// Null is rejected here, but an empty string is passed to the native setter
				// unchanged.
				if (value == null) throw new ArgumentNullException("FontName");

				Int32 result = TMLFontSymbolSetFontName(SymbolPtr, value);

				if (result != 0) throw new TMLException(TMLDll.WRONG_RESULT_EXCEPTION_MESSAGE);
			}
		}

		public Int32 FontSize
		{
			get
			{
				Int32 retValue;

				Int32 result = TMLFontSymbolGetFontSize(SymbolPtr, out retValue);

				if (result != 0) throw new TMLException(TMLDll.WRONG_RESULT_EXCEPTION_MESSAGE);

				return retValue;
			}
			set
			{
				// Zero and negative values throw ArgumentException, not the
				// ArgumentOutOfRangeException that FontAngle uses. The smallest accepted size is
				// 1, and no upper limit is checked.
				if (value <= 0) throw new ArgumentException(
					 "The FontSize can not be less than one!");

				Int32 result = TMLFontSymbolSetFontSize(SymbolPtr, value);

				if (result != 0) throw new TMLException(TMLDll.WRONG_RESULT_EXCEPTION_MESSAGE);
			}
		}

		public Boolean FontUnderline
		{
			get
			{
				Boolean retValue;

				Int32 result = TMLFontSymbolGetFontUnderLine(SymbolPtr, out retValue);

				if (result != 0) throw new TMLException(TMLDll.WRONG_RESULT_EXCEPTION_MESSAGE);

				return retValue;
			}
			set
			{
				Int32 result = TMLFontSymbolSetFontUnderLine(SymbolPtr, value);

				if (result != 0) throw new TMLException(TMLDll.WRONG_RESULT_EXCEPTION_MESSAGE);
			}
		}

		#endregion

		#region CREATION METHODS

		/// <summary>
		/// This is the only way to get an instance from outside the class hierarchy, and the
		/// pointer is passed to the base constructor without any check here.
		/// </summary>
		public static TMLFontSymbol FromPointer(IntPtr symbolPtr)
		{
			return new TMLFontSymbol(symbolPtr);
		}

		#endregion
	}
}
