/*
 * Chart-object wrapper that MqlObject.Parse creates for OBJ_EVENT objects, keeping the chart
 * object in the inherited Obj field.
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
public class MqlObject_Event : MqlObject
{
    public MqlObject_Event(MqlChartObject obj) : base(obj)
    {
    }

    public override IEnumerable<Primitive> Primitives(Chart chart, GDI gdi)
    {
        throw new NotImplementedException();
    }
}
