/*
 * Wraps an MqlChartObject for the Fibonacci fan type, passing it to the MqlObject base unchanged.
 */
using System.Windows.Forms;

using EvlaLia.Windows.Charts;
using EvlaLia.Data.Wrappers.MQL.Chart;
using EvlaLia.Windows.Charts.Primitives;

namespace EvlaLia.Windows.Converter.MQL.Objects
{
  public class MqlObject_FibonacciFan : MqlObject
  {
    public MqlObject_FibonacciFan(MqlChartObject obj) : base(obj) { }
  }
}
