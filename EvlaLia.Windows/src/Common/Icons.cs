/*
 * Loads PNG icons from a folder, choosing the pixel size by the display scale, and caches each
 * loaded image by full path under one lock. The indexer also adds newly loaded icons to a shared
 * ImageList whose image size follows the same scale. A missing file is checked again on every
 * call, while a file that fails to load is cached as null and not retried.
 */
using System.Drawing;
using System.Windows.Forms;
using EvlaLia.Collections;
using EvlaLia.Windows.Forms;

namespace EvlaLia.Windows.Common
{
  public class Icons
  {
    private double? _scale;

    private readonly CacheDictionary<string, Image> Cache = new CacheDictionary<string, Image>(10000);

    private readonly string Folder;

    public Icons(string folder)
    {
      Folder = folder;
    }

    public Image this[string name]
    {
      get
      {
        lock (Cache)
        {
          // Scale above 1 picks the 32px file; at 144 DPI, for example, Scale is 1.5, so
          // name_32px.png is loaded while Size and the ImageList use 24x24.
          var size = Scale <= 1 ? "16" : "32";
          var filename = Folder.CombinePath(name + "_" + size + "px.png");
          if (!Cache.TryGetValue(filename, out Image image))
          {
            if (!filename.FileExists()) return null;

            try
            {
              image = Cache[filename] = Image.FromFile(filename);
              ImageList.Images.Add(name, image);
            }
            catch
            {
              image = Cache[filename] = null;
            }
          }
          return image;
        }
      }
    }

    public Image GetByFullName(string name)
    {
      lock (Cache)
      {
        var filename = Folder.CombinePath(name);
        if (!Cache.TryGetValue(filename, out Image image))
        {
          if (!filename.FileExists()) return null;

          try
          {
            image = Cache[filename] = Image.FromFile(filename);
          }
          catch
          {
            Cache[filename] = null;
          }
        }
        return image;
      }
    }

    public double Scale
    {
      get
      {
        // Computed once from the main form's DPI and kept, so later DPI changes are not seen.
        if (!_scale.HasValue) _scale = MainForm.Current.DPI / 96.0;
        return _scale.Value;
      }
    }

    public Size Size
    {
      get
      {
        if (Scale <= 1) return new Size(16, 16);
        if (Scale >= 2) return new Size(32, 32);
        return new Size(24, 24);
      }
    }

    public Image GetDrawingToolIcon(string name)
    {
      lock (Cache)
      {
        // Drawing tool icons come from the DrawingTools subfolder at 28px, or at 56px when Scale
        // is above 1.
        var size = Scale <= 1 ? "28" : "56";
        var filename = Folder.CombinePath("DrawingTools").CombinePath(name + "_" + size + "px.png");
        if (!Cache.TryGetValue(filename, out Image image))
        {
          if (!filename.FileExists()) return null;

          try
          {
            image = Cache[filename] = Image.FromFile(filename);
          }
          catch
          {
            Cache[filename] = null;
          }
        }
        return image;
      }
    }

    private ImageList _imageList;

    public ImageList ImageList => _imageList ?? (_imageList = new ImageList { ImageSize = Size, ColorDepth = ColorDepth.Depth32Bit });

  }
}
