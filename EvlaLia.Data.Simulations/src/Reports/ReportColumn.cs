/*
 * Describes one report table column: a title, callbacks that produce each order's cell text, back
 * color, sort order and click handling, plus a default width and a close-button rule.
 */
using System;
using System.Drawing;
using EvlaLia.Data.Simulations.Accounts;

namespace EvlaLia.Data.Simulations.Reports
{
    public class ReportColumn
    {
        #region Members

        public string                              ID;
        public string                              Title;
        public Func<Order, string>                 GetContent;
        public Action<Order>                       DoubleClickAction;
        public Func<Order, Color>                  GetBackColor;
        public Action<Order>                       CloseButtonClicked;
        public bool                                LeftAlighnment;

        /// <summary>
        /// Any exception thrown by GetContent, including the NullReferenceException from an unset
        /// delegate, is caught, and its message is shown as the cell text.
        /// </summary>
        public string SafeGetContent(Order order)
        {
            try
            {
                return GetContent(order);
            }
            catch(Exception e)
            {
                return e.Message;
            }
        }

        /// <summary>
        /// Only OrderException is turned into a red background. Any other exception, including one
        /// from an unset GetBackColor, reaches the caller.
        /// </summary>
        public Color SafeGetBackColor(Order order)
        {
            try
            {
                return GetBackColor(order);
            }
            catch(OrderException)
            {
                return Color.Red;
            }
        }

        public Func<Order, bool>                   ShowCloseButton = (order) => true;

        public int                                 Width = 80;

        /// <summary>
        /// The default sort is ascending by order ID. Replace it for columns that need to sort by
        /// their own content.
        /// </summary>
        public Func<Order, Order, int>             Compare = (order1, order2) => order1.ID.CompareTo(order2.ID);

        #endregion // Members
    }
}
