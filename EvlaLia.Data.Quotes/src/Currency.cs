/*
 * Keeps one shared Currency object per code name and turns six-letter pair tickers into readable
 * exchange-rate texts using the Descriptions table. Get creates instances on demand under a lock,
 * so repeated requests for a code return the same object. GetDescription and IsCurrency rely only
 * on the entries in Descriptions.
 */
using System.Collections.Generic;

namespace EvlaLia.Data.Quotes
{
  public class Currency
  {
    /// <summary>
    /// Locked on itself in Get, so concurrent callers cannot create two instances for one name.
    /// </summary>
    private static readonly Dictionary<string, Currency> Currencies = new Dictionary<string, Currency>();

    public readonly string Name;

    private Currency(string name)
    {
      Name = name;
    }

    public static Currency USD
    {
      get { return Get("USD"); }
    }

    public static Currency EUR
    {
      get { return Get("EUR"); }
    }

    public static Dictionary<string, string> Descriptions = new Dictionary<string, string>();

    public override string ToString()
    {
      return Name;
    }

    public static Currency Get(string name)
    {
      lock (Currencies)
      {
        var result = Currencies.GetValue(name, null);
        if (result == null)
          Currencies[name] = result = new Currency(name);
        return result;
      }
    }

    public static string GetDescription(string ticker)
    {
      if (ticker == "NOTFOUND")
        return "Ticker not found";

      if (ticker.Length != 6)
        return null;

      // For "EURUSD" this looks up "EUR" here and "USD" below. If either code is missing, the
      // result is null rather than a partial text.
      var currency1 = Descriptions.GetValue(ticker.Substring(0, 3), null);
      if (currency1 == null)
        return null;

      var currency2 = Descriptions.GetValue(ticker.Substring(3), null);
      if (currency2 == null)
        return null;

      return Format.R("{0} to {1} exchange rate".Translate(), currency1, currency2);
    }

    public static readonly string[] MajorPairs = new[] { "EURUSD", "USDJPY", "GBPUSD", "USDCAD", "USDCHF", "AUDUSD", "NZDUSD" };
    public static readonly string[] MinorPairs = new[] { "EURGBP", "EURCHF", "EURCAD", "EURAUD", "EURNZD", "EURJPY", "GBPJPY", "CHFJPY", "CADJPY", "AUDJPY", "NZDJPY", "GBPCHF", "GBPAUD", "GBPCAD" };

    public static bool IsCurrency(string name)
    {
      return Descriptions.ContainsKey(name);
    }
  }
}
