/*
 * Describes one indicator level: its value and label text, drawn as a solid red line one pixel
 * wide unless changed.
 */
using System.Drawing;

namespace EvlaLia.Data.Wrappers.MQL
{
    public class MqlIndicatorLevel
    {
        public double Value;
        public Color Color = Color.Red;
        public ENUM_LINE_STYLE Style = ENUM_LINE_STYLE.STYLE_SOLID;
        public int Width = 1;
        public string Text;
    }
}
