// A stand-in for the outside library DotNetColorParser, written from the program's calls:
// ColorParser.TryParse(text, out color) reading the MQL wrappers' colour table and script text.
namespace DotNetColorParser
{
    using System;
    using System.Drawing;
    using System.Globalization;

    /// <summary>
    /// Reads colour text: a known colour name ("Red", "DarkSlateGray"), "#RRGGBB" or "#AARRGGBB"
    /// hex, or decimal "R,G,B" / "A,R,G,B" parts from 0 to 255.
    /// </summary>
    public static class ColorParser
    {
        /// <summary>
        /// True with the colour when the text is one of the forms above (case and surrounding
        /// spaces aside); false with Color.Empty otherwise.
        /// </summary>
        public static bool TryParse(string text, out Color color)
        {
            color = Color.Empty;
            if (string.IsNullOrWhiteSpace(text))
                return false;
            text = text.Trim();

            if (text.StartsWith("#"))
            {
                var hex = text.Substring(1);
                if ((hex.Length != 6 && hex.Length != 8) || !uint.TryParse(hex, NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out var argb))
                    return false;
                color = Color.FromArgb(hex.Length == 6 ? (int)(argb | 0xFF000000) : (int)argb);
                return true;
            }

            if (text.Contains(","))
            {
                var parts = text.Split(',');
                if (parts.Length != 3 && parts.Length != 4)
                    return false;
                var values = new int[parts.Length];
                for (int i = 0; i < parts.Length; i++)
                    if (!int.TryParse(parts[i].Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out values[i]) || values[i] < 0 || values[i] > 255)
                        return false;
                color = parts.Length == 3 ? Color.FromArgb(values[0], values[1], values[2]) : Color.FromArgb(values[0], values[1], values[2], values[3]);
                return true;
            }

            foreach (KnownColor known in Enum.GetValues(typeof(KnownColor)))
            {
                if (string.Equals(known.ToString(), text, StringComparison.OrdinalIgnoreCase))
                {
                    var named = Color.FromKnownColor(known);
                    if (named.IsSystemColor)
                        continue;
                    color = named;
                    return true;
                }
            }
            return false;
        }
    }
}
