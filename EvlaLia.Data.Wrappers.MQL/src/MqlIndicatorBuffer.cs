/*
 * Describes one indicator buffer: its label, its backing array and how it is drawn. The defaults
 * are calculation-only data drawn as a solid line one pixel wide in a transparent colour.
 */
using System;
using System.Drawing;
using EvlaLia.Data.Wrappers.MQL.Types;

namespace EvlaLia.Data.Wrappers.MQL
{
    public class MqlIndicatorBuffer
    {
        /// <summary>
        /// Int32.MaxValue, 2147483647, stored as a double marks empty entries unless EmptyValue is
        /// changed for a buffer.
        /// </summary>
        public const double DefaultEmptyValue = Int32.MaxValue;

        public String Label;
        public MqlArrayWrapper Array;

        public ENUM_INDEXBUFFER_TYPE DataType = ENUM_INDEXBUFFER_TYPE.INDICATOR_CALCULATIONS;
        public ENUM_DRAW_TYPE DrawingType = ENUM_DRAW_TYPE.DRAW_LINE;
        public ENUM_LINE_STYLE LineStyle = ENUM_LINE_STYLE.STYLE_SOLID;
        public Int32 ArrowSymbol;
        public Int32 LineWidth = 1;
        public Color Color = Color.Transparent;
        public Int32 DrawBegin;
        public Int32 Shift;
        public double EmptyValue = DefaultEmptyValue;
    }
}
