/*
 * Exposes a wrapped object's trade-check result fields as typed properties, each reading and
 * writing the same-named member of that object through run-time binding.
 */
namespace EvlaLia.Data.Wrappers.MQL.Types
{
    public class MqlTradeCheckResultWrapper
    {
        /// <summary>
        /// Because this is dynamic, a missing member or incompatible value type fails only when a
        /// property is accessed, not at compile time.
        /// </summary>
        private readonly dynamic Obj;

        public MqlTradeCheckResultWrapper(object obj)
        {
            Obj = obj;
        }

        public uint retcode { get => Obj.retcode; set => Obj.retcode = value; }
        public double balance { get => Obj.balance; set => Obj.balance = value; }
        public double equity { get => Obj.equity; set => Obj.equity = value; }
        public double profit { get => Obj.profit; set => Obj.profit = value; }
        public double margin { get => Obj.margin; set => Obj.margin = value; }
        public double margin_free { get => Obj.margin_free; set => Obj.margin_free = value; }
        public double margin_level { get => Obj.margin_level; set => Obj.margin_level = value; }
        public string comment { get => Obj.comment; set => Obj.comment = value; }
    }
}
