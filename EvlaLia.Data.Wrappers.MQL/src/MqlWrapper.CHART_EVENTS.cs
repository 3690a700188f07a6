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
    /// These are the events types of charts, in which each event has its own ID.
    /// </summary>
    public enum ENUM_CHART_EVENT
    {
        /// <summary> The keyboard key was pressed while the chart had focus </summary>
        CHARTEVENT_KEYDOWN = 0,
        /// <summary> Mouse moved </summary>
        CHARTEVENT_MOUSE_MOVE,
        /// <summary> Object created </summary>
        CHARTEVENT_OBJECT_CREATE,
        /// <summary> Object changed via properties dialog box </summary>
        CHARTEVENT_OBJECT_CHANGE,
        /// <summary> Object deleted </summary>
        CHARTEVENT_OBJECT_DELETE,
        /// <summary> Mouse click on the chart </summary>
        CHARTEVENT_CLICK,
        /// <summary> Mouse click on the chart object </summary>
        CHARTEVENT_OBJECT_CLICK,
        /// <summary> Graphic object was moved with a mouse </summary>
        CHARTEVENT_OBJECT_DRAG,
        /// <summary> The text of the graphic object was changed </summary>
        CHARTEVENT_OBJECT_ENDEDIT,
        /// <summary> Chart properties were changed </summary>
        CHARTEVENT_CHART_CHANGE,
        /// <summary> Custom event </summary>
        CHARTEVENT_CUSTOM,
        /// <summary> The last chart event number </summary>
        CHARTEVENT_CUSTOM_LAST,
    }
}
