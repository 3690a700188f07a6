/*
 * Wraps an MqlChartObject for the down arrow type, passing it to the MqlObject base unchanged.
 */
using System.Windows.Forms;

using EvlaLia.Windows.Charts;
using EvlaLia.Data.Wrappers.MQL.Chart;
using EvlaLia.Windows.Charts.Primitives;

namespace EvlaLia.Windows.Converter.MQL.Objects
{
  public class MqlObject_ArrowDown : MqlObject
  {
    public MqlObject_ArrowDown(MqlChartObject obj) : base(obj) { }
  }
}
