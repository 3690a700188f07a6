/*
 * Turns a MqlChartObject into a drawable subclass chosen by its type. Parse is the factory: it
 * maps each listed ENUM_OBJECT value to its subclass and passes along the same chart object, which
 * subclasses read through Obj. Callers then ask the result for its Primitives on a chart, or for
 * GetValueAt where a subclass overrides it.
 */
#region System
using System;
using System.Collections.Generic;
#endregion
#region Project
using EvlaLia.Data.Wrappers.MQL;
using EvlaLia.Data.Wrappers.MQL.Chart;
using EvlaLia.Windows.Charts;
using EvlaLia.Windows.Charts.Primitives;
#endregion


namespace EvlaLia.Windows.Converter.MQL.Objects;
public abstract class MqlObject
{
    /// <summary>
    /// The wrapped chart object, shared with subclasses, which read its properties when they build
    /// shapes.
    /// </summary>
    protected MqlChartObject Obj;

    protected MqlObject(MqlChartObject obj)
    {
        Obj = obj;
    }
    /// <summary>
    /// Each case returns a new wrapper around the same obj; OBJ_ARROW maps to the generic arrow,
    /// while the named arrow kinds have their own classes.
    /// </summary>
    public static MqlObject Parse(MqlChartObject obj)
    {
        switch (obj.Type)
        {
            case ENUM_OBJECT.OBJ_VLINE:
                return new MqlObject_VerticalLine(obj);
            case ENUM_OBJECT.OBJ_HLINE:
                return new MqlObject_HorizontalLine(obj);
            case ENUM_OBJECT.OBJ_TREND:
                return new MqlObject_TrendLine(obj);
            case ENUM_OBJECT.OBJ_TRENDBYANGLE:
                return new MqlObject_TrendLineByAngle(obj);
            case ENUM_OBJECT.OBJ_CYCLES:
                return new MqlObject_CycleLines(obj);
            case ENUM_OBJECT.OBJ_CHANNEL:
                return new MqlObject_Channel(obj);
            case ENUM_OBJECT.OBJ_STDDEVCHANNEL:
                return new MqlObject_StandardDeviationChannel(obj);
            case ENUM_OBJECT.OBJ_REGRESSION:
                return new MqlObject_LinearRegressionChannel(obj);
            case ENUM_OBJECT.OBJ_PITCHFORK:
                return new MqlObject_AndrewsPitchfork(obj);

            #region Gann
            case ENUM_OBJECT.OBJ_GANNLINE:
                return new MqlObject_GannLine(obj);
            case ENUM_OBJECT.OBJ_GANNFAN:
                return new MqlObject_GannFan(obj);
            case ENUM_OBJECT.OBJ_GANNGRID:
                return new MqlObject_GannGrid(obj);

            #endregion

            #region Fibonacci
            case ENUM_OBJECT.OBJ_FIBO:
                return new MqlObject_FibonacciRetracement(obj);
            case ENUM_OBJECT.OBJ_FIBOTIMES:
                return new MqlObject_FibonacciTimeZones(obj);
            case ENUM_OBJECT.OBJ_FIBOFAN:
                return new MqlObject_FibonacciFan(obj);
            case ENUM_OBJECT.OBJ_FIBOARC:
                return new MqlObject_FibonacciArcs(obj);
            case ENUM_OBJECT.OBJ_FIBOCHANNEL:
                return new MqlObject_FibonacciChannel(obj);
            case ENUM_OBJECT.OBJ_EXPANSION:
                return new MqlObject_FibonacciExpansion(obj);
            #endregion

            case ENUM_OBJECT.OBJ_RECTANGLE:
                return new MqlObject_Rectangle(obj);
            case ENUM_OBJECT.OBJ_TRIANGLE:
                return new MqlObject_Triangle(obj);
            case ENUM_OBJECT.OBJ_ELLIPSE:
                return new MqlObject_Ellipse(obj);

            #region Arrows
            case ENUM_OBJECT.OBJ_ARROW_THUMB_UP:
                return new MqlObject_ThumbsUpSign(obj);
            case ENUM_OBJECT.OBJ_ARROW_THUMB_DOWN:
                return new MqlObject_ThumbsDownSign(obj);
            case ENUM_OBJECT.OBJ_ARROW_UP:
                return new MqlObject_ArrowUp(obj);
            case ENUM_OBJECT.OBJ_ARROW_DOWN:
                return new MqlObject_ArrowDown(obj);
            case ENUM_OBJECT.OBJ_ARROW_STOP:
                return new MqlObject_ArrowStop(obj);
            case ENUM_OBJECT.OBJ_ARROW_CHECK:
                return new MqlObject_ArrowCheck(obj);
            case ENUM_OBJECT.OBJ_ARROW_LEFT_PRICE:
                return new MqlObject_ArrowLeftPrice(obj);
            case ENUM_OBJECT.OBJ_ARROW_RIGHT_PRICE:
                return new MqlObject_ArrowRightPrice(obj);
            case ENUM_OBJECT.OBJ_ARROW_BUY:
                return new MqlObject_ArrowBuy(obj);
            case ENUM_OBJECT.OBJ_ARROW_SELL:
                return new MqlObject_ArrowSell(obj);
            case ENUM_OBJECT.OBJ_ARROW:
                return new MqlObject_Arrow(obj);
            #endregion

            case ENUM_OBJECT.OBJ_TEXT:
                return new MqlObject_Text(obj);
            case ENUM_OBJECT.OBJ_LABEL:
                return new MqlObject_Label(obj);
            case ENUM_OBJECT.OBJ_BUTTON:
                return new MqlObject_Button(obj);
            case ENUM_OBJECT.OBJ_BITMAP:
                return new MqlObject_Bitmap(obj);
            case ENUM_OBJECT.OBJ_BITMAP_LABEL:
                return new MqlObject_BitmapLabel(obj);
            case ENUM_OBJECT.OBJ_EDIT:
                return new MqlObject_Edit(obj);
            case ENUM_OBJECT.OBJ_EVENT:
                return new MqlObject_Event(obj);
            case ENUM_OBJECT.OBJ_RECTANGLE_LABEL:
                return new MqlObject_RectangleLabel(obj);
            // Any type without a case throws NotSupportedException naming the type, such as
            // "Unsupported object type: " followed by the enum name.
            default:
                throw new NotSupportedException("Unsupported object type: " + obj.Type.ToString());
        }
    }
    /// <summary>
    /// Yields the shapes for this object on the given chart, using gdi to measure text where a type
    /// needs sizes. Types that draw nothing of their own keep this empty default.
    /// </summary>
    public virtual IEnumerable<Primitive> Primitives (Chart chart, GDI gdi)
    {
        yield break;
    }
    /// <summary>
    /// Throws unless a subclass overrides it; the message names the runtime type, for example
    /// "GetValueAt not implemented at MqlObject_Label".
    /// </summary>
    public virtual double GetValueAt(Chart chart, DateTime dateTime)
    {
        throw new NotImplementedException("GetValueAt not implemented at " + GetType().Name);
    }
}
