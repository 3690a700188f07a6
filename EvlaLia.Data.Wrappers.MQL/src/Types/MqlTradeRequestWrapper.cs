namespace EvlaLia.Data.Wrappers.MQL.Types
{
    /// <summary>
    /// Holds no state of its own, so every get and set reads or writes the wrapped object directly.
    /// </summary>
    public class MqlTradeRequestWrapper
    {
        /// <summary>
        /// Members are bound at run time, so a wrapped object without a matching member compiles
        /// but throws RuntimeBinderException on first access.
        /// </summary>
        private readonly dynamic Obj;


        /// <summary>
        /// A null obj is accepted here, and the first property access then fails with
        /// RuntimeBinderException.
        /// </summary>
        public MqlTradeRequestWrapper(object obj)
        {
            Obj = obj;
        }

        /// <summary>
        ///     Trade operation type
        /// </summary>
        public int action
        {
            // The value read is converted to the declared type at run time. A stored value with no
            // implicit conversion to that type throws rather than being truncated.
            get => Obj.action;
            set => Obj.action = value;
        }

        /// <summary>
        ///     Expert Advisor ID (magic number)
        /// </summary>
        public ulong magic
        {
            get => Obj.magic;
            set => Obj.magic = value;
        }

        /// <summary>
        ///     Order ticket
        /// </summary>
        public ulong order
        {
            get => Obj.order;
            set => Obj.order = value;
        }

        /// <summary>
        ///     Trade symbol
        /// </summary>
        public string symbol
        {
            get => Obj.symbol;
            set => Obj.symbol = value;
        }

        /// <summary>
        ///     Requested volume for a deal in lots
        /// </summary>
        public double volume
        {
            get => Obj.volume;
            set => Obj.volume = value;
        }

        /// <summary>
        ///     Price
        /// </summary>
        public double price
        {
            get => Obj.price;
            set => Obj.price = value;
        }

        /// <summary>
        ///     StopLimit level of the order
        /// </summary>
        public double stoplimit
        {
            get => Obj.stoplimit;
            set => Obj.stoplimit = value;
        }

        /// <summary>
        ///     Stop Loss level of the order
        /// </summary>
        public double sl
        {
            get => Obj.sl;
            set => Obj.sl = value;
        }

        /// <summary>
        ///     Take Profit level of the order
        /// </summary>
        public double tp
        {
            get => Obj.tp;
            set => Obj.tp = value;
        }

        /// <summary>
        ///     Maximal possible deviation from the requested price
        /// </summary>
        public ulong deviation
        {
            get => Obj.deviation;
            set => Obj.deviation = value;
        }

        /// <summary>
        ///     Order type
        /// </summary>
        public int type
        {
            get => Obj.type;
            set => Obj.type = value;
        }

        /// <summary>
        ///     Order execution type
        /// </summary>
        public int type_filling
        {
            get => Obj.type_filling;
            set => Obj.type_filling = value;
        }

        /// <summary>
        ///     Order execution time
        /// </summary>
        public int type_time
        {
            get => Obj.type_time;
            set => Obj.type_time = value;
        }

        /// <summary>
        ///     Order expiration time (for the orders of ORDER_TIME_SPECIFIED type)
        /// </summary>
        public long expiration
        {
            // Kept as long, with no conversion to DateTime, so the wrapped object's own time
            // representation passes through as it is.
            get => Obj.expiration;
            set => Obj.expiration = value;
        }

        /// <summary>
        ///     Order comment
        /// </summary>
        public string comment
        {
            get => Obj.comment;
            set => Obj.comment = value;
        }

        /// <summary>
        ///     Position ticket
        /// </summary>
        public ulong position
        {
            get => Obj.position;
            set => Obj.position = value;
        }

        /// <summary>
        ///     Opposite position ticket
        /// </summary>
        public ulong position_by
        {
            get => Obj.position_by;
            set => Obj.position_by = value;
        }
    }
}
