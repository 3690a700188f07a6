using System;
using EvlaLia.Data;
using EvlaLia.Data.Simulations;
using EvlaLia.Data.Wrappers.MQL.Functions;
using EvlaLia.Data.Wrappers.MQL.Chart;
using System.CodeDom.Compiler;
using System.CodeDom;
using EvlaLia.Data.Quotes;
using DotNetColorParser;
using DateTime = System.DateTime;

namespace EvlaLia.Data.Wrappers.MQL
{
    /// <summary>
    /// Bitmap image alignment mode when using GraphSetInteger. 
    /// </summary>
    public enum ENUM_ALIGN_MODE
    {
        /// <summary>
        /// Numbered from 0 in listed order, like the other enums in this file.
        /// </summary>
        ALIGN_LEFT = 0,
        ALIGN_CENTER,
        ALIGN_RIGHT,
    }

    /// <summary>
    /// The arrow vertical reference.
    /// </summary>
    public enum ENUM_ARROW_ANCHOR
    {
        /// <summary> Anchor top edge to a point </summary>
        ANCHOR_TOP = 0,
        /// <summary> Anchor bottom edge to a point </summary>
        ANCHOR_BOTTOM
    }

    /// <summary>
    /// Anchor point position of the graphical object.
    /// </summary>
    public enum ENUM_ANCHOR_POINT
    {
        /// <summary>
        /// The positions run around the box starting at the upper left, with CENTER last at 8.
        /// MqlChartObject.Anchor falls back to ANCHOR_LEFT_UPPER (0) when unset.
        /// </summary>
        ANCHOR_LEFT_UPPER = 0,
        ANCHOR_LEFT,
        ANCHOR_LEFT_LOWER,
        ANCHOR_LOWER,
        ANCHOR_RIGHT_LOWER,
        ANCHOR_RIGHT,
        ANCHOR_RIGHT_UPPER,
        ANCHOR_UPPER,
        ANCHOR_CENTER,
    }

    /// <summary>
    /// Chart corner relative to which the graphical object is positioned.
    /// </summary>
    public enum ENUM_BASE_CORNER
    {
        /// <summary>
        /// CORNER_RIGHT_UPPER has value 3. MqlChartObject.Corner returns it when no corner is
        /// stored, rather than the 0 member.
        /// </summary>
        CORNER_LEFT_UPPER = 0,
        CORNER_LEFT_LOWER,
        CORNER_RIGHT_LOWER,
        CORNER_RIGHT_UPPER,
    }

    /// <summary>
    /// Border type.
    /// </summary>
    public enum ENUM_BORDER_TYPE
    {
        /// <summary> A flat border is drawn </summary>
        BORDER_FLAT = 0,
        /// <summary> A raised border is drawn </summary>
        BORDER_RAISED,
        /// <summary> A embedded border is drawn </summary>
        BORDER_SUNKEN
    }
}
