/*
 * Wraps a native image layer and adds imagery to it, either as one image placed in an extent with
 * a scale range or as a tile set. A tile set is described by a scale range or by a scale file.
 * Tile sets can then be looked up by scale or by index. Each method sends LayerPtr from the
 * TMLLayer base to one tmldll.dll export and throws TMLException on a nonzero status. Tile sets
 * come back as TMLImageLayerTileSet wrappers around native pointers, and layers are created only
 * through FromPointer.
 */
using System;
using System.Runtime.InteropServices;

namespace TalvaVo.TML
{
	public class TMLImageLayer : TMLLayer
	{
		#region CONSTRUCTORS
		
		private TMLImageLayer(IntPtr layerPtr) : base(layerPtr, TMLLayerType.ImageLayer) {}

		#endregion

		#region DLL IMPORTS

		/// <summary>
		/// The Add imports report two results. The Int32 status becomes an exception when it is
		/// nonzero, and resultOk is what the Add methods return as their Boolean.
		/// </summary>
		[DllImport("tmldll.dll", EntryPoint = "TMLImageLayerAddSingleImage", CharSet = CharSet.Unicode)]
		static extern Int32 TMLImageLayerAddSingleImage(IntPtr layerPtr, String filePath,
			Double xMin, Double yMin, Double xMax, Double yMax,
			Double minScale, Double maxScale, out Boolean resultOk);

		[DllImport("tmldll.dll", EntryPoint = "TMLImageLayerAddTileSetWithScale", CharSet = CharSet.Unicode)]
		static extern Int32 TMLImageLayerAddTileSetWithScale(IntPtr layerPtr, String dirPath, String fileName,
			Double minScale, Double maxScale, out Boolean resultOk);

		[DllImport("tmldll.dll", EntryPoint = "TMLImageLayerAddTileSetWithScaleFile", CharSet = CharSet.Unicode)]
		static extern Int32 TMLImageLayerAddTileSetWithScaleFile(IntPtr layerPtr, String dirPath,
			String fileName, String scaleFileName, out Boolean resultOk);

		[DllImport("tmldll.dll", EntryPoint = "TMLImageLayerFindTileSet")]
		static extern IntPtr TMLImageLayerFindTileSet(IntPtr layerPtr, Double scale, Boolean firstValidOnly);

		[DllImport("tmldll.dll", EntryPoint = "TMLImageLayerGetTileSet")]
		static extern IntPtr TMLImageLayerGetTileSet(IntPtr layerPtr, Int32 index);

		[DllImport("tmldll.dll", EntryPoint = "TMLImageLayerGetTileSetsCount")]
		static extern Int32 TMLImageLayerGetTileSetsCount(IntPtr layerPtr, out Int32 count);


		#endregion

		#region CREATION METHODS
		
		/// <summary>
		/// A zero status with resultOk false does not throw, so the caller gets false and has to
		/// check it.
		/// </summary>
		public Boolean AddSingleImage(String imageFilePath, Double xMin, Double yMin, Double xMax, Double yMax,
			Double minScale, Double maxScale)
		{
			Boolean retValue;

			Int32 result = TMLImageLayerAddSingleImage(LayerPtr, imageFilePath,
				 xMin, yMin, xMax, yMax, minScale, maxScale, out retValue);

			if (result != 0) throw new TMLException(TMLDll.WRONG_RESULT_EXCEPTION_MESSAGE);

			return retValue;
		}

		/// <summary>
		/// Makes the same native call as the other overload, with the rectangle unpacked in XMin,
		/// YMin, XMax, YMax order to match the native parameter list.
		/// </summary>
		public Boolean AddSingleImage(String imageFilePath, TMLRectangle imageExtent, 
			Double minScale, Double maxScale)
		{
			Boolean retValue;

			Int32 result = TMLImageLayerAddSingleImage(LayerPtr, imageFilePath,
				imageExtent.XMin, imageExtent.YMin, imageExtent.XMax, imageExtent.YMax,
				minScale, maxScale, out retValue);

			if (result != 0) throw new TMLException(TMLDll.WRONG_RESULT_EXCEPTION_MESSAGE);

			return retValue;
		}

		public Boolean AddTileSet(String dirPath, String fileName, Double minScale, Double maxScale)
		{
			Boolean retValue;

			Int32 result = TMLImageLayerAddTileSetWithScale(LayerPtr, dirPath, fileName, minScale, 
				maxScale, out retValue);

			if (result != 0) throw new TMLException(TMLDll.WRONG_RESULT_EXCEPTION_MESSAGE);

			return retValue;
		}

		public Boolean AddTileSet(String dirPath, String tileSetDescFileName, String scaleDescFileName)
		{
			Boolean retValue;

			Int32 result = TMLImageLayerAddTileSetWithScaleFile(LayerPtr, dirPath, tileSetDescFileName,
				 scaleDescFileName, out retValue);

			if (result != 0) throw new TMLException(TMLDll.WRONG_RESULT_EXCEPTION_MESSAGE);

			return retValue;
		}

		/// <summary>
		/// A zero pointer means no match and yields null. It has to be handled here because the
		/// TMLImageLayerTileSet constructor throws on IntPtr.Zero.
		/// </summary>
		public TMLImageLayerTileSet FindTileSet(Double scale, Boolean firstValidOnly)
		{
			IntPtr result = TMLImageLayerFindTileSet(LayerPtr, scale, firstValidOnly);

			if (result == IntPtr.Zero) return null;

			return TMLImageLayerTileSet.FromPointer(result);
		}
		
		public static TMLImageLayer FromPointer(IntPtr layerPtr)
		{
			return new TMLImageLayer(layerPtr);
		}

		/// <summary>
		/// Unlike FindTileSet, a zero pointer here is treated as failure and throws TMLException
		/// instead of returning null.
		/// </summary>
		public TMLImageLayerTileSet GetTileSet(Int32 index)
		{
			IntPtr result = TMLImageLayerGetTileSet(LayerPtr, index);

			if (result == IntPtr.Zero) throw new TMLException(TMLDll.WRONG_RESULT_EXCEPTION_MESSAGE);

			return TMLImageLayerTileSet.FromPointer(result);
		}

		public Int32 GetTileSetsCount()
		{
			Int32 retValue;

			Int32 result = TMLImageLayerGetTileSetsCount(LayerPtr, out retValue);

			if (result != 0) throw new TMLException(TMLDll.WRONG_RESULT_EXCEPTION_MESSAGE);

			return retValue;
		}

		#endregion
	}
}
