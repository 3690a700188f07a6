/*
 * Loads icon fonts from a folder and maps icon names to glyph strings and a matching font. For
 * each .txt file the constructor adds the .ttf of the same name to a private font collection,
 * wraps its family in a FontCollection, and reads name|glyph lines into that collection and into a
 * name index. GetFontAndIcon then finds the collection by name and returns a font of the requested
 * size with the glyph. Fonts are cached per size and owned here until Dispose.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Text;
using System.IO;
using System.Linq;

namespace EvlaLia.Windows.Common
{
  public class FontIcons : IDisposable
  {

    private readonly PrivateFontCollection PrivateFontCollection = new PrivateFontCollection();

    private readonly List<FontCollection> Collections = new List<FontCollection>();

    private readonly Dictionary<string, FontCollection> Icon2Collection = new Dictionary<string, FontCollection>();

    public readonly List<string> Names = new List<string>();

    public FontIcons(string folder)
    {
      var files = Directory.GetFiles(folder, "*.txt");
      foreach (var file in files)
      {
        PrivateFontCollection.AddFontFile(file.Replace(".txt", ".ttf"));
        var family = PrivateFontCollection.Families[PrivateFontCollection.Families.Length - 1];
        // libgdiplus draws fonts of a PrivateFontCollection as empty boxes; off Windows the family
        // installed on the system under the same name is used when there is one.
        if (!Win.IsWindows && new InstalledFontCollection().Families.Any(x => x.Name == family.Name)) family = new FontFamily(family.Name);
        var collection = new FontCollection(family);
        Collections.Add(collection);
        var lines = file.ReadAllLines();
        foreach (var line in lines)
        {
          // Only lines that split into exactly two non-empty parts count; a name seen again in a
          // later line or file points to the later glyph but is added to Names once more.
          var pair = line.SplitWithoutEmptyEntries("|");
          if (pair.Length == 2)
          {
            Icon2Collection[pair[0]] = collection;
            collection.Icons[pair[0]] = pair[1];
            Names.Add(pair[0]);
          }
        }
      }
    }

    /// <summary>
    /// Returns null for an empty or unknown name. The font is shared from the cache and disposed by
    /// Dispose, so callers should not dispose it.
    /// </summary>
    public KeyValuePair<Font, string>? GetFontAndIcon(string name, float size)
    {
      if (!name.HasValue()) return null;

      var collection = Icon2Collection.GetValue(name, null);
      if (collection == null) return null;

      var icon = collection.Icons.GetValue(name, null);
      if (icon == null) return null;

      return new KeyValuePair<Font, string>(collection.GetFont(size), icon);
    }

    /// <summary>
    /// Fonts are disposed before the collection that holds their families.
    /// </summary>
    public void Dispose()
    {
      foreach (var collection in Collections) collection.Dispose();
      PrivateFontCollection.Dispose();
    }

    public bool Contains(string value)
    {
      return Icon2Collection.ContainsKey(value);
    }

    private class FontCollection : IDisposable
    {
      private readonly FontFamily FontFamily;
      private readonly Dictionary<float, Font> Fonts = new Dictionary<float, Font>();

      public readonly Dictionary<string, string> Icons = new Dictionary<string, string>();

      public FontCollection(FontFamily family)
      {
        FontFamily = family;
      }

      public Font GetFont(float size)
      {
        // The lock makes concurrent callers for one size get the same Font instead of each
        // creating one.
        lock (Fonts)
        {
          var font = Fonts.GetValue(size, null);
          if (font == null) Fonts[size] = font = new Font(FontFamily, size);
          return font;
        }
      }

      public void Dispose()
      {
        foreach (var font in Fonts.Values) font.Dispose();
      }

    }

  }
}
