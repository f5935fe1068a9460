/*
 * Wraps one native tile set pointer handed out by TMLImageLayer and reads its directory, file
 * names, extent, scale range and image tile count through tmldll.dll. The pointer is checked once
 * in the private constructor and then reused by every getter, and nothing in the class releases
 * it. Each getter throws TMLException when the native status is nonzero. The string getters each
 * allocate a 4095-character buffer.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace TalvaVo.TML
{
	public class TMLImageLayerTileSet
	{
		#region GLOBALS

		/// <summary>
		/// This is never IntPtr.Zero once an instance exists, because the constructor rejects it,
		/// and it is not reassigned afterwards.
		/// </summary>
		private IntPtr tileSetPtr;

		#endregion
		
		#region CONSTRUCTORS

		private TMLImageLayerTileSet(IntPtr tileSetPtr)
		{
			// This check is why TMLImageLayer.FindTileSet tests for IntPtr.Zero itself before
			// calling FromPointer, so it can return null instead.
			if (tileSetPtr == IntPtr.Zero) throw new ArgumentException("The pointer to the tile set can not be a null value!");
			this.tileSetPtr = tileSetPtr;
		}

		#endregion

		#region DLL IMPORTS

		[DllImport("tmldll.dll", EntryPoint = "TMLImageLayerTileSetGetDirectoryPath", CharSet = CharSet.Unicode)]
		static extern Int32 TMLImageLayerTileSetGetDirectoryPath(IntPtr tileSetPtr, StringBuilder strBld, Int32 bufferLength);

		[DllImport("tmldll.dll", EntryPoint = "TMLImageLayerTileSetGetExtent")]
		static extern Int32 TMLImageLayerTileSetGetExtent(IntPtr tileSetPtr,
			out double xMin, out double yMin, out double xMax, out double yMax);

		[DllImport("tmldll.dll", EntryPoint = "TMLImageLayerTileSetGetFileName", CharSet = CharSet.Unicode)]
		static extern Int32 TMLImageLayerTileSetGetFileName(IntPtr tileSetPtr, StringBuilder strBld, Int32 bufferLength);

		[DllImport("tmldll.dll", EntryPoint = "TMLImageLayerTileSetGetImageTilesCount")]
		static extern Int32 TMLImageLayerTileSetGetImageTilesCount(IntPtr tileSetPtr, out Int32 count);

		[DllImport("tmldll.dll", EntryPoint = "TMLImageLayerTileSetGetMaxScale")]
		static extern Int32 TMLImageLayerTileSetGetMaxScale(IntPtr tileSetPtr, out double scale);

		[DllImport("tmldll.dll", EntryPoint = "TMLImageLayerTileSetGetMinScale")]
		static extern Int32 TMLImageLayerTileSetGetMinScale(IntPtr tileSetPtr, out double scale);

		[DllImport("tmldll.dll", EntryPoint = "TMLImageLayerTileSetGetPackedImageFullName", CharSet = CharSet.Unicode)]
		static extern Int32 TMLImageLayerTileSetGetPackedImageFullName(IntPtr tileSetPtr,
			StringBuilder strBld, Int32 bufferLength);

		#endregion

		#region CREATION METHODS

		public static TMLImageLayerTileSet FromPointer(IntPtr tileSetPtr)
		{
			return new TMLImageLayerTileSet(tileSetPtr);
		}

		#endregion

		#region GET MEMBERS METHODS

		public String GetDirectoryPath()
		{
			// A fresh 4095-character buffer is made on every call. Its Capacity is passed as the
			// limit, so the length given to the native side matches the builder.
			StringBuilder builder = new StringBuilder(4095);

			Int32 result = TMLImageLayerTileSetGetDirectoryPath(tileSetPtr, builder, builder.Capacity);

			if (result != 0) throw new TMLException(TMLDll.WRONG_RESULT_EXCEPTION_MESSAGE);

			return builder.ToString();
		}

		public TMLRectangle GetExtent()
		{
			TMLRectangle retValue = TMLRectangle.Zero;

			// The four fields are passed by out so the native call fills them in place. This
			// compiles only because XMin through YMax are fields and not properties.
			Int32 result = TMLImageLayerTileSetGetExtent(tileSetPtr, out retValue.XMin,
				out retValue.YMin, out retValue.XMax, out retValue.YMax);

			if (result != 0) throw new TMLException(TMLDll.WRONG_RESULT_EXCEPTION_MESSAGE);

			return retValue;
		}

		public String GetFileName()
		{
			StringBuilder builder = new StringBuilder(4095);

			Int32 result = TMLImageLayerTileSetGetFileName(tileSetPtr, builder, builder.Capacity);

			if (result != 0) throw new TMLException(TMLDll.WRONG_RESULT_EXCEPTION_MESSAGE);

			return builder.ToString();
		}

		public Int32 GetImageTilesCount()
		{
			Int32 retValue;

			Int32 result = TMLImageLayerTileSetGetImageTilesCount(tileSetPtr, out retValue);

			if (result != 0) throw new TMLException(TMLDll.WRONG_RESULT_EXCEPTION_MESSAGE);

			return retValue;
		}

		/// <summary>
		/// GetMaxScale and GetMinScale are separate native calls, so the scale range is read in two
		/// steps, each of which can throw on its own.
		/// </summary>
		public Double GetMaxScale()
		{
			Double retValue;

			Int32 result = TMLImageLayerTileSetGetMaxScale(tileSetPtr, out retValue);

			if (result != 0) throw new TMLException(TMLDll.WRONG_RESULT_EXCEPTION_MESSAGE);

			return retValue;
		}

		public Double GetMinScale()
		{
			Double retValue;

			Int32 result = TMLImageLayerTileSetGetMinScale(tileSetPtr, out retValue);

			if (result != 0) throw new TMLException(TMLDll.WRONG_RESULT_EXCEPTION_MESSAGE);

			return retValue;
		}

		public String GetPackedFilePath()
		{
			// Uses the same buffer handling as GetDirectoryPath. The returned string is what the
			// native side wrote, ending at its first terminator.
			StringBuilder builder = new StringBuilder(4095);

			Int32 result = TMLImageLayerTileSetGetPackedImageFullName(tileSetPtr, builder, builder.Capacity);

			if (result != 0) throw new TMLException(TMLDll.WRONG_RESULT_EXCEPTION_MESSAGE);

			return builder.ToString();
		}

		#endregion
	}
}
