/*
 * Defines an exception for order problems that carries a message, and two subclasses with fixed
 * messages: one for the demo order limit and one for a ticker with no quotes.
 */
namespace EvlaLia.Data.Simulations.Accounts
{
    using System;

    public class OrderException : Exception
    {
        public OrderException(string message)
            : base(message)
        {
        }
    }

    public class OrderException_Demo : OrderException
    {
        public OrderException_Demo() : base("Sorry, but demo version is limited to 50 orders per simulation. Please upgrade.")
        { }
    }

    public class OrderException_NoQuotes : OrderException
    {
        public OrderException_NoQuotes(string ticker)
            : base(Format.R(("No quotes for {0}, please rewind simulation or download more data").Translate(), ticker))
        {       
        }
    }
}
