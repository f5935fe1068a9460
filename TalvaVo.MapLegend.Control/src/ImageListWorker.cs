/*
 * Keeps a 24-bit image list whose slots can be released and reused, so indexes already handed out
 * keep pointing at the same image. Removed indexes are recorded in a hashtable and handed back by
 * the next add before the list grows. An optional default image list supplies the image size, the
 * transparent color and the first images, and these are copied in again after a clear or a change
 * of default. Add, remove and clear lock the hashtable.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

using TalvaVo.Logging;

namespace TalvaVo.MapLegend.Control {
  public class ImageListWorker : Component {
    private ImageList ilsVar = null;
    /// <summary>
    /// Freed slot indexes, each stored as both key and value.
    /// </summary>
    private Hashtable arrHTabVar = new Hashtable();
    private ImageList ilsDefaultVar = null;

    public ImageList DefaultImageList {
      get { return ilsDefaultVar; }
      set { SetDefaultImageList(value); }
    }

    public ImageList ImageList {
      get { return ilsVar; }
    }

    public Size ImageSize {
      get { return ilsVar.ImageSize; }
      set { ilsVar.ImageSize = value; }
    }

    public Color TransparentColor {
      get { return ilsVar.TransparentColor; }
      set { ilsVar.TransparentColor = value; }
    }

    public ImageListWorker()
      : this(null) {
    }

    public ImageListWorker(ImageList ilsDefault) {
      ilsDefaultVar = ilsDefault;
      ilsVar = new ImageList();
      ilsVar.ColorDepth = ColorDepth.Depth24Bit;

      if (ilsDefaultVar != null) {
        ilsVar.ImageSize = ilsDefaultVar.ImageSize;
        ilsVar.TransparentColor = ilsDefaultVar.TransparentColor;
        CopyDefaultImages();
      }
    }

    public ImageListWorker(Size imgSize, Color transparentColor) {
      ilsDefaultVar = null;
      ilsVar = new ImageList();
      ilsVar.ColorDepth = ColorDepth.Depth24Bit;
      ilsVar.ImageSize = imgSize;
      ilsVar.TransparentColor = transparentColor;
    }

    public int AddImage(Image img) {
      return (AddImage(img, ilsVar.TransparentColor));
    }

    /// <summary>
    /// With no freed slot, appends using transparentColor; otherwise overwrites the slot whose key
    /// the hashtable enumerates first, so transparentColor goes unused. For example, after
    /// RemoveImage(3) the next call returns 3.
    /// </summary>
    public int AddImage(Image img, Color transparentColor) {
      lock (arrHTabVar) {
        int intIndex;

        if (arrHTabVar.Count == 0) {
          intIndex = ilsVar.Images.Add(img, transparentColor);
        }
        else {
          IEnumerator oEnumerator;

          oEnumerator = arrHTabVar.Keys.GetEnumerator();
          oEnumerator.MoveNext();
          intIndex = (int)oEnumerator.Current;

          ilsVar.Images[intIndex] = img;
          arrHTabVar.Remove(intIndex);
        }

        return intIndex;
      }
    }

    public void ClearImages() {
      lock (arrHTabVar) {
        ilsVar.Images.Clear();
        // Freed indexes would point at slots that no longer exist, so they go too; default images
        // then refill from index 0.
        arrHTabVar.Clear();

        if (ilsDefaultVar != null)
          CopyDefaultImages();
      }
    }

    /// <summary>
    /// Only marks the slot free, and the image stays until an add overwrites it. Freeing the same
    /// index twice is logged instead.
    /// </summary>
    public void RemoveImage(int index) {
      lock (arrHTabVar) {
        if (!arrHTabVar.Contains(index))
          arrHTabVar.Add(index, index);
        else
          Logger.Debug("RemoveImage(...): ImageIndex={0}", index);
      }
    }

    private void CopyDefaultImages() {
      ImageList.ImageCollection ck = ilsDefaultVar.Images;
      ImageList.ImageCollection c = ilsVar.Images;
      for (int i = 0; i < ck.Count; i++)
        c.Add(ck[i]);
    }

    private void SetDefaultImageList(ImageList ilsDefault) {
      // The same reference changes nothing; otherwise every image and freed slot is dropped, and a
      // null default leaves the list empty with its old size and color.
      if (DefaultImageList != ilsDefault) {
        ilsDefaultVar = ilsDefault;
        ImageList.ImageCollection c = ilsVar.Images;
        c.Clear();
        arrHTabVar.Clear();

        if (ilsDefaultVar != null) {
          this.ImageSize = ilsDefaultVar.ImageSize;
          this.TransparentColor = ilsDefaultVar.TransparentColor;

          ImageList.ImageCollection ck = ilsDefaultVar.Images;
          for (int i = 0; i < ck.Count; i++)
            c.Add(ck[i]);
        }
      }
    }
  }
}
