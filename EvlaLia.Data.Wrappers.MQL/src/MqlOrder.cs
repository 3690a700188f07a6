/*
 * Base order type in which every property returns a neutral default (zero, an empty string or a
 * fixed enum value) and every action method returns false. Subclasses override the members they
 * support, and any member left alone keeps these defaults. Times are exposed as long values and
 * prices, lots and money amounts as doubles.
 */
using System.Drawing;

namespace EvlaLia.Data.Wrappers.MQL
{
    public class MqlOrder
    {
        public virtual int Ticket { get { return 0; } }
        public virtual int PositionID { get { return 0; } }
        public virtual string ExternalID { get { return ""; } }
        public virtual int MagicNumber { get { return 0; } }
        /// <summary>
        /// With the defaults, an instance that does not override these properties reads as a
        /// cancelled buy order.
        /// </summary>
        public virtual ENUM_ORDER_TYPE Type { get { return ENUM_ORDER_TYPE.OP_BUY; } }
        public virtual ENUM_ORDER_STATE State { get { return ENUM_ORDER_STATE.ORDER_STATE_CANCELED; } }
        public virtual ENUM_ORDER_TYPE_FILLING FillingType { get { return ENUM_ORDER_TYPE_FILLING.ORDER_FILLING_FOK; } }
        public virtual ENUM_ORDER_TYPE_TIME LifeTime { get { return ENUM_ORDER_TYPE_TIME.ORDER_TIME_GTC; } }
        public virtual ENUM_ORDER_REASON Reason { get { return ENUM_ORDER_REASON.ORDER_REASON_EXPERT; } }
        public virtual string Symbol { get { return ""; } }
        /// <summary>
        /// All time properties default to 0.
        /// </summary>
        public virtual long CreatedTime { get { return 0; } }
        public virtual long ExecutedTime { get { return 0; } }
        public virtual long OpenTime { get { return 0; } }
        public virtual double OpenPrice { get { return 0; } }
        public virtual double StopLimitPrice { get { return 0; } }
        public virtual long CloseTime { get { return 0; } }
        public virtual double ClosePrice { get { return 0; } }
        public virtual double CurrentPrice { get { return 0; } }
        public virtual long ExpirationTime { get { return 0; } }
        public virtual double Lots { get { return 0; } }
        public virtual double InitialLots { get { return 0; } }
        public virtual double TakeProfit { get { return 0; } }
        public virtual double StopLoss { get { return 0; } }
        public virtual double Profit { get { return 0; } }
        public virtual double Commission { get { return 0; } }
        public virtual double Swap { get { return 0; } }
        public virtual string Comment { get { return ""; } }

        /// <summary>
        /// Close, CloseBy, Delete and Modify report failure here and ignore their arguments,
        /// including arrowColor, unless overridden.
        /// </summary>
        public virtual bool Close(double lots, double price, int slippage, Color arrowColor)
        {
            return false;
        }

        public virtual bool CloseBy(MqlOrder oppositeOrder, Color arrowColor)
        {
            return false;
        }

        public virtual bool Delete(Color arrowColor)
        {
            return false;
        }

        public virtual bool Modify(double price, double stoploss, double takeprofit, long expirationTime, Color arrowColor)
        {
            return false;
        }
    }
}
