using EvlaLia.Data.Wrappers.MQL.Chart;
using EvlaLia.Data.Wrappers.MQL.Functions.Parameters;
using EvlaLia.Data.Wrappers.MQL.Types;
using System;
using System.Linq;

namespace EvlaLia.Data.Wrappers.MQL.Functions
  {
  public partial class MqlFunctions : MqlFunctionsDeclarations
    {
    /// <summary>
    /// Every function reads account and chart state through this wrapper, and it stays fixed for
    /// the life of the instance.
    /// </summary>
    protected readonly MqlWrapper Wrapper;

    #region Overrides of MqlFunctions
    ///<summary>
    ///  The AccountBalance() function returns the balance value of the current account.
    ///</summary>
    ///<param name="p"></param>
    ///<returns></returns>
    public override double AccountBalance(params object[] p)
      {
      return Wrapper.Account.Balance;
      }

    ///<summary>
    ///  Returns the broker company name where the account was registered.
    ///</summary>
    ///<param name="p"></param>
    ///<returns></returns>
    public override string AccountCompany(params object[] p)
      {
      return Wrapper.Account.Company;
      }

    ///<summary>
    ///  Returns the credit value on the account
    ///</summary>
    ///<param name="p"></param>
    ///<returns></returns>
    public override double AccountCredit(params object[] p)
      {
      return Wrapper.Account.Credit;
      }

    ///<summary>
    ///  Returns the currency name in which the account is registered.
    ///</summary>
    ///<param name="p"></param>
    ///<returns></returns>
    public override string AccountCurrency(params object[] p)
      {
      return Wrapper.Account.Currency;
      }

    ///<summary>
    ///  Returns the equity value on the current account..
    ///</summary>
    ///<param name="p"></param>
    ///<returns></returns>
    public override double AccountEquity(params object[] p)
      {
      return Wrapper.Account.Equity;
      }

    ///<summary>
    ///  Returns free margin of the current account. The free margin is calculated on a per-account basis depending on the conditions of calculation set on a server. As a rule, free margin is the freemargin value, which in its turn equals to the equity value minus the value of margin reserved for maintenance of open orders.
    ///</summary>
    ///<param name="p"></param>
    ///<returns></returns>
    public override double AccountFreeMargin(params object[] p)
      {
      return Wrapper.Account.FreeMargin;
      }

    ///<summary>
    ///  Returns free margin that remains after the specified position has been opened at the current price on the current account. If the free margin is insufficient, an error 134 (ERR_NOT_ENOUGH_MONEY) will be generated.
    ///</summary>
    ///<param name="p"></param>
    ///<returns></returns>
    public override double AccountFreeMarginCheck(params object[] p)
      {
      // Arguments are read in call order, so the order of the Next calls must match the script
      // function's parameter list. Each Next call names the value used when that argument is
      // absent.
      var fp = Parameters(p);
      string symbol = fp.Next("");
      var cmd = fp.Next(ENUM_ORDER_TYPE.OP_BUY);
      double volume = fp.Next(0.0);
      return Wrapper.Account.FreeMarginCheck(symbol, cmd, volume);
      }

    ///<summary>
    ///Calculation mode of free margin allowed to open positions on thecurrent account. The calculation mode is set by a broker except for two cases: a hedging prohibited or the FIFO close rule enabled (in both cases the current mode is determined by the client terminal).
    ///</summary>
    ///<param name="p"></param>
    ///<returns></returns>
    public override double AccountFreeMarginMode(params object[] p)
      {
      return Wrapper.Account.FreeMarginMode;
      }

    ///<summary>
    ///Returns the double value corresponding to the property identifier.
    ///</summary>
    ///<param name="p"></param>
    ///<returns></returns>
    public override double AccountInfoDouble(params object[] p)
      {
      var fp = Parameters(p);
      var property = fp.Next(ENUM_ACCOUNT_INFO_DOUBLE.ACCOUNT_BALANCE);
      switch (property)
        {
        case ENUM_ACCOUNT_INFO_DOUBLE.ACCOUNT_BALANCE:
          return Wrapper.Account.Balance;

        case ENUM_ACCOUNT_INFO_DOUBLE.ACCOUNT_CREDIT:
          return Wrapper.Account.Credit;

        case ENUM_ACCOUNT_INFO_DOUBLE.ACCOUNT_PROFIT:
          return Wrapper.Account.Profit;

        case ENUM_ACCOUNT_INFO_DOUBLE.ACCOUNT_EQUITY:
          return Wrapper.Account.Equity;

        case ENUM_ACCOUNT_INFO_DOUBLE.ACCOUNT_MARGIN:
          return Wrapper.Account.Margin;

        // Three identifiers are accepted as aliases for free margin and all read the same value.
        case ENUM_ACCOUNT_INFO_DOUBLE.ACCOUNT_MARGIN_FREE:
        case ENUM_ACCOUNT_INFO_DOUBLE.ACCOUNT_FREE_MARGIN:
        case ENUM_ACCOUNT_INFO_DOUBLE.ACCOUNT_FREEMARGIN:
          return Wrapper.Account.FreeMargin;

        case ENUM_ACCOUNT_INFO_DOUBLE.ACCOUNT_MARGIN_LEVEL:
          return Wrapper.Account.MarginLevel;

        case ENUM_ACCOUNT_INFO_DOUBLE.ACCOUNT_MARGIN_SO_CALL:
          return Wrapper.Account.MarginCallLevel;

        case ENUM_ACCOUNT_INFO_DOUBLE.ACCOUNT_MARGIN_SO_SO:
          return Wrapper.Account.StopOutLevel;

        // An unknown identifier yields 0 rather than an error, so 0 cannot be told apart from a
        // real zero balance.
        default:
          return 0;
        }
      }

    #region Overrides of MqlFunctionsDeclarations

    ///<summary>
    ///Returns the integer value corresponding to the property identifier. 
    ///</summary>
    ///<param name="p"></param>
    ///<returns></returns>
    public override long AccountInfoInteger(params object[] p)
      {
      var fp = Parameters(p);
      var property = fp.Next(ENUM_ACCOUNT_INFO_INTEGER.ACCOUNT_LOGIN);
      switch (property)
        {
        case ENUM_ACCOUNT_INFO_INTEGER.ACCOUNT_LOGIN:
          return Wrapper.Account.Number;

        case ENUM_ACCOUNT_INFO_INTEGER.ACCOUNT_TRADE_MODE:
          // Enum values are returned as their underlying integer codes.
          return (int)Wrapper.Account.TradeMode;

        case ENUM_ACCOUNT_INFO_INTEGER.ACCOUNT_LEVERAGE:
          return Wrapper.Account.Leverage;

        case ENUM_ACCOUNT_INFO_INTEGER.ACCOUNT_LIMIT_ORDERS:
          return Wrapper.Account.LimitOrders;

        case ENUM_ACCOUNT_INFO_INTEGER.ACCOUNT_MARGIN_SO_MODE:
          return (int)Wrapper.Account.StopOutMode;

        // Boolean account flags are returned as 1 or 0 to fit the integer result.
        case ENUM_ACCOUNT_INFO_INTEGER.ACCOUNT_TRADE_ALLOWED:
          return Wrapper.Account.TradeAllowed ? 1 : 0;

        case ENUM_ACCOUNT_INFO_INTEGER.ACCOUNT_TRADE_EXPERT:
          return Wrapper.Account.ExpertAllowed ? 1 : 0;

        // An unknown identifier yields 0.
        default:
          return 0;
        }
      }

    ///<summary>
    ///Returns the string value corresponding to the property identifier.
    ///</summary>
    ///<param name="p"></param>
    ///<returns></returns>
    public override string AccountInfoString(params object[] p)
      {
      var fp = Parameters(p);
      var property = fp.Next(ENUM_ACCOUNT_INFO_STRING.ACCOUNT_NAME);
      switch (property)
        {
        case ENUM_ACCOUNT_INFO_STRING.ACCOUNT_NAME:
          return Wrapper.Account.Name;

        case ENUM_ACCOUNT_INFO_STRING.ACCOUNT_SERVER:
          return Wrapper.Account.Server;

        case ENUM_ACCOUNT_INFO_STRING.ACCOUNT_CURRENCY:
          return Wrapper.Account.Currency;

        case ENUM_ACCOUNT_INFO_STRING.ACCOUNT_COMPANY:
          return Wrapper.Account.Company;

        // An unknown identifier yields null, not an empty string.
        default:
          return null;
        }
      }

    ///<summary>
    ///Returns the leverage for the account.
    ///</summary>
    ///<param name="p"></param>
    ///<returns></returns>
    public override int AccountLeverage(params object[] p)
      {
      return Wrapper.Account.Leverage;
      }

    ///<summary>
    ///  Returns margin value of the current account.
    ///</summary>
    ///<param name="p"></param>
    ///<returns></returns>
    public override double AccountMargin(params object[] p)
      {
      return Wrapper.Account.Margin;
      }

    ///<summary>
    ///Returns the client name.
    ///</summary>
    ///<param name="p"></param>
    ///<returns></returns>
    public override string AccountName(params object[] p)
      {
      return Wrapper.Account.Name;
      }

    ///<summary>
    ///  Returns account number of the current account.
    ///</summary>
    ///<param name="p"></param>
    ///<returns></returns>
    public override int AccountNumber(params object[] p)
      {
      return Wrapper.Account.Number;
      }

    ///<summary>
    ///  Returns the current value of profit of the current account.
    ///</summary>
    ///<param name="p"></param>
    ///<returns></returns>
    public override double AccountProfit(params object[] p)
      {
      return Wrapper.Account.Profit;
      }

    ///<summary>
    ///  Returns the trading server name.
    ///</summary>
    ///<param name="p"></param>
    ///<returns></returns>
    public override string AccountServer(params object[] p)
      {
      return Wrapper.Account.Server;
      }

    ///<summary>
    ///  Returns the value of Stop Out level. How this value should be interpreted (either percent or a monetary value) is defined by the return values of the AccountStopoutMode() function.
    ///</summary>
    ///<param name="p"></param>
    ///<returns></returns>
    public override int AccountStopoutLevel(params object[] p)
      {
      // A fractional level is truncated toward zero by this cast, so 50.5 is reported as 50.
      return (int)Wrapper.Account.StopOutLevel;
      }

    ///<summary>
    ///Returns the calculation mode for the Stop Out level.
    ///</summary>
    ///<param name="p"></param>
    ///<returns></returns>
    public override int AccountStopoutMode(params object[] p)
      {
      // The mode is returned as its integer code; AccountStopoutLevel is read in this mode.
      return (int)Wrapper.Account.StopOutMode;
      }

    ///<summary>
    ///The ArrayBsearch() function returns the index of that array element whose value is closest to the element of searched value. 
    ///The array should be sorted in the search direction. Values of all the elements in the array should be normalized, i.e. the element search duration should not exceed 2147483647.
    ///If an array contains the identical elements, the index of the first found element is returned.
    ///If the array doesn't contain the specified value, the closest element index in the search direction is returned.
    ///</summary>
    ///<param name="p">
    ///<param name="array[]">A numerical array to search in. Arrays of string type can't be searched.</param>
    ///<param name="value">The value to look search.</param>
    ///<param name="count">The amount of elements to be searched. If 0 is set, the whole array will be searched.</param>
    ///<param name="start">The index, starting from which the search of closest value should be performed.</param>
    ///<param name="direction">The sorting order identifier.</param>
    ///</param>
    ///<returns>The function returns the index of the array element whose value is closest to the element of searched value.</returns>
    public override int ArrayBsearch(params object[] p)
      {
      var fp = Parameters(p);
      var array = fp.Next(default(object));
      var value = fp.Next(0.0);
      var count = fp.Next(0);
      int start = fp.Next(0);
      var direction = fp.Next(ENUM_SORT_DIRECTION.MODE_ASCEND);
      // A missing array yields 0, which is also a valid index result.
      if (array == null)
        return 0;
      var arr = new MqlArrayWrapper(array);
      // Count 0 searches from start to the end: 10 elements with start 4 gives count 6, covering
      // indexes 4 to 9.
      if (count == 0)
        count = arr.Count - start;
      var isAsc = direction == ENUM_SORT_DIRECTION.MODE_ASCEND;
      // The ascending scan returns the first index whose element is not less than value. If none
      // qualifies, it returns the last index of the range. For example [1, 3, 5] with value 4
      // gives 2, and with value 6 also gives 2.
      if (isAsc)
        {
        for (int i = 0; i < count; i++)
          if (((IComparable)arr[start + i]).CompareTo(value) >= 0)
            return start + i;
        return (start + count - 1);
        }
      else
        {
        // The descending scan mirrors it: the first index whose element is not greater than
        // value, else the last index. For example [5, 3, 1] with value 4 gives 1.
        for (int i = 0; i < count; i++)
          if (((IComparable)arr[start + i]).CompareTo(value) <= 0)
            return start + i;
        return (start + count - 1);
        }
      }

    ///<summary>
    ///The ArrayCompare() function compares two numeric arrays of the same type by comparing their elements one by one. 
    ///</summary>
    ///<param name="p">
    ///<param name="array1[]">The first array.</param>
    ///<param name="array2[]">The second array.</param>
    ///<param name="start1">The index of the element the comparison should be started from. Elements of the array are counted from zero.</param>
    ///<param name="start2">he index of the element the comparison should be started from. Elements of the array are counted from zero.</param>
    ///<param name="count">The number of elements that should be compared. If 0 is specified, the comparison will be carried out from the start position to the end.</param>
    ///</param>
    ///<returns></returns>
    public override int ArrayCompare(params object[] p)
      {
      var fp = Parameters(p);
      var array1 = fp.Next(default(object));
      var array2 = fp.Next(default(object));
      var start1 = fp.Next(0);
      var start2 = fp.Next(0);
      var count = fp.Next(0);
      if (array1 == null)
        return 0;
      if (array2 == null)
        return 0;
      var arr1 = new MqlArrayWrapper(array1);
      var arr2 = new MqlArrayWrapper(array2);
      // Count 0 compares only the overlap left after both starts. For example 8 elements from
      // start 2 against 5 elements from start 0 compares 5 pairs. Arrays that match over the
      // overlap return 0 even if their lengths differ.
      if (count == 0)
        count = Math.Min(arr1.Count - start1, arr2.Count - start2);
      for (int i = 0; i < count; i++)
        {
        // Only the sign of CompareTo matters; it is reduced to -1, 0 or 1 at the first unequal
        // pair.
        var compared = ((IComparable)arr1[start1 + i]).CompareTo(arr2[start2 + i]);
        if (compared > 0)
          return 1;
        if (compared < 0)
          return -1;
        }
      return 0;
      }

    ///<summary>
    ///The ArrayCopy() function copies array elements from one array to another one while size of an array is set by a programmer.
    ///</summary>
    ///<param name="p">
    ///<param name="dst_array[]">Destination array of any type but strings and structures which can't be compared.</param>
    ///<param name="src_array[]">Source array of any type but strings and structures which can't be compared.</param>
    ///<param name="dst_start">Index, specifying the position of the element of the destination array in reverse order which will be made the first copied element.</param>
    ///<param name="src_start">Index, specifying the position of the element of the source array in reverse order which will be made the first copied element.</param>
    ///<param name="count">The number of copied elements.</param>
    ///</param>
    ///<returns>Always returns 0.</returns>
    public override int ArrayCopy(params object[] p)
      {
      var fp = Parameters(p);
      var array1 = fp.Next(default(object));
      var array2 = fp.Next(default(object));
      var start1 = fp.Next(0);
      var start2 = fp.Next(0);
      if (array1 == null)
        return 0;
      if (array2 == null)
        return 0;
      // arr1 wraps the second argument, the source, and arr2 wraps the first, the destination,
      // matching the dst_array, src_array argument order.
      var arr1 = new MqlArrayWrapper(array2);
      var arr2 = new MqlArrayWrapper(array1);
      int count = fp.Next(0);
      // Count 0 copies the rest of the source from src_start. A 10-element source with src_start 3
      // copies 7 elements, written from dst_start onward.
      if (count == 0)
        count = arr1.Count - start2;
      for (int i = 0; i < count; i++)
        arr2[start1 + i] = arr1[start2 + i];
      return 0;
      }

    ///<summary>
    ///The ArrayCopyRates() function copies the rates to a two-dimensional array and returns the amount of copied elements. Further use of this array is not related with the time series.
    ///</summary>
    ///<param name="p">
    ///<param name="dest_array[][6]">The array for historical data of MqlRates structure, each element contains data on a single bar. The type of such two-dimensional dynamic array must be always double!</param>
    ///<param name="symbol">The name of symbol priceson which history should be returned in the array. NULL means the current symbol.</param>
    ///<param name="timeframe">Period can be one of the ENUM_TIMEFRAMES values.</param>
    ///</param>
    ///<returns>
    ///Returns the number of copied rates, or 0 if no array was passed.
    ///</returns>
    public override int ArrayCopyRates(params object[] p)
      {
      var fp = Parameters(p);
      // Taking the argument as dynamic binds the wrapper constructor at run time, which relies on
      // Microsoft.CSharp.
      var destenationArray = fp.Next<dynamic>(null);
      var symbol = fp.Next("");
      var timeframe = fp.Next(ENUM_TIMEFRAMES.PERIOD_CURRENT);

      if (destenationArray == null)
        return 0;
      MqlArrayWrapper dest = new MqlArrayWrapper(destenationArray);
      var chart = Wrapper.GetChart(symbol, timeframe);
      var bars = chart.Bars;
      // The destination is resized to one row per bar before any writes, so every row index below
      // is in range and rows from an earlier, longer fill are dropped.
      dest.Resize(bars.Length);
      var count = bars.Length;
      for (int i = 0; i < count; i++)
        {
        // Each row has six columns in a fixed order: time, open, high, low, close, volume. Time
        // and volume are cast to double because the destination holds doubles.
        dest[i, 0] = (double)bars[i].Time.ToMqlDateTime();
        dest[i, 1] = bars[i].Open;
        dest[i, 2] = bars[i].High;
        dest[i, 3] = bars[i].Low;
        dest[i, 4] = bars[i].Close;
        dest[i, 5] = (double)bars[i].Volume;
        }
      return count;
      }

    ///<summary>
    ///The ArrayCopySeries() function copies a series array of a specified technical indicator to a one-dimensional array and returns the number of copied elements. The array is indexed as a series, i.e. the current bar has index 0.
    ///</summary>
    ///<param name="p">
    ///<param name="destenationArray[]">An array of double type where data on the specified technical indicator will be copied.</param>
    ///<param name="identifierType">The identifier of necessary averaging period for filling the array with values. Possible values of ENUM_SERIES_ARRAY_IDENTIFIERS.</param>
    ///<param name="symbol">The symbol name of the financial security data on which are requested. NULL means the current symbol.</param>
    ///<param name="timeFrame">A period value of ENUM_TIMEFRAMES.</param>
    ///</param>
    ///<returns>
    ///Returns the number of copied values, or 0 if no array was passed.
    ///</returns>
    public override int ArrayCopySeries(params object[] p)
      {
      var fp = Parameters(p);
      var destenationArray = fp.Next(default(object));
      var identifierType = fp.Next(ENUM_SERIES_ARRAY_IDENTIFIERS.MODE_OPEN);
      var symbol = fp.Next("");
      var timeFrame = fp.Next(ENUM_TIMEFRAMES.PERIOD_CURRENT);

      if (destenationArray == null)
        return 0;
      var dest = new MqlArrayWrapper(destenationArray);
      var chart = Wrapper.GetChart(symbol, timeFrame);
      var bars = chart.Bars;
      // Resizing first keeps every index below bars.Length valid in the data array.
      dest.Resize(bars.Length);
      var count = bars.Length;
      var destenationObjectArray = dest.Data;
      for (int i = 0; i < count; i++)
        {
        // An identifier not listed here leaves that element as the resize left it, while the
        // function still reports the full bar count.
        switch (identifierType)
          {
          case ENUM_SERIES_ARRAY_IDENTIFIERS.MODE_OPEN:
            destenationObjectArray[i] = bars[i].Open;
            break;
          case ENUM_SERIES_ARRAY_IDENTIFIERS.MODE_LOW:
            destenationObjectArray[i] = bars[i].Low;
            break;
          case ENUM_SERIES_ARRAY_IDENTIFIERS.MODE_HIGH:
            destenationObjectArray[i] = bars[i].High;
            break;
          case ENUM_SERIES_ARRAY_IDENTIFIERS.MODE_CLOSE:
            destenationObjectArray[i] = bars[i].Close;
            break;
          case ENUM_SERIES_ARRAY_IDENTIFIERS.MODE_VOLUME:
            destenationObjectArray[i] = bars[i].Volume;
            break;
          case ENUM_SERIES_ARRAY_IDENTIFIERS.MODE_TIME:
            destenationObjectArray[i] = bars[i].Time.ToMqlDateTime();
            break;
          }
        }
      return count;
      }

    ///<summary>
    ///The ArrayDimension() function returns the number of array dimensions. It can be used for both simple and dynamic 1, 2, 3 and 4-dimensional arrays. Any array always has one dimension at least. If a variable other than array is passed to the ArrayDimension() function, the behavior is undefined.
    ///</summary>
    ///<param name="p">
    ///<param name="array[]">The array dimension of which should be defined. Arrays of string type can't be passed.</param>
    ///</param>
    ///<returns>The number of dimensions in sourced array.</returns>
    public override int ArrayDimension(params object[] p)
      {
      var fp = Parameters(p);
      var array = fp.Next(default(object));
      if (array == null)
        return 0;
      var arr = new MqlArrayWrapper(array);
      // One entry per dimension, so a one-dimensional array gives 1.
      return arr.Dimensions.Length;
      }

    ///<summary>
    ///The ArrayFill() function fills the array with the specified value. For example, if three-dimensional array is passed to this function, the function will treat is as an one-dimensional array.
    ///</summary>
    ///<param name="p">
    ///<param name="array[]">Array of any simple type, MqlTick mql5_structure and MqlRates mql5_structure. Strings and class objects/object pointers cannot be passed to the function.</param>
    ///<param name="start">Initial index to fill with a value. If 0 is specified, the operation starts from the zero index.</param>
    ///<param name="count">The number of elements to fill with a value. If 0 is specified, the whole array will be filled.</param>
    ///<param name="value">Value to write to specified elements of the array.</param>
    ///</param>
    ///<returns>
    ///Always returns 0.
    ///</returns>
    public override int ArrayFill(params object[] p)
      {
      var fp = Parameters(p);
      var array = fp.Next(default(object));
      var start = fp.Next(0);
      int count = fp.Next(0);
      var value = fp.Next(default(object));
      if (array == null)
        return 0;
      var arr = new MqlArrayWrapper(array);
      // Count 0 means every element from start to the end of the array.
      if (count == 0)
        count = arr.Count - start;
      for (int i = start; i < start + count; i++)
        arr[i] = value;
      return 0;
      }

    ///<summary>
    ///The ArrayFree() function frees the memory allocated for a dynamic array.
    ///</summary>
    ///<param name="p">
    ///<param name="array[]">Dynamic array of any type but string.</param>
    ///</param>
    ///<returns>
    ///Always returns 0.
    ///</returns>
    public override int ArrayFree(params object[] p)
      {
      var fp = Parameters(p);
      var array = fp.Next(default(object));
      if (array == null)
        return 0;
      var arr = new MqlArrayWrapper(array);
      // Freeing is a resize to zero elements; the array object itself stays usable.
      arr.Resize(0);
      return 0;
      }

    ///<summary>
    ///The ArrayGetAsSeries() function returns whether an array is indexed as a timeseries.
    ///</summary>
    ///<param name="p">
    ///<param name="array[]">The array to be checked if it is indexed as array series. Arrays of string type are not supported.</param>
    ///</param>
    ///<returns>Returns true, if an array is indexed as a timeseries, otherwise false is returned.</returns>
    public override bool ArrayGetAsSeries(params object[] p)
      {
      var fp = Parameters(p);
      var array = fp.Next(default(object));
      if (array == null)
        return false;
      var arr = new MqlArrayWrapper(array);
      return arr.IsSeries;
      }

    ///<summary>
    ///The ArrayInitialize() function initializes all elements of a simple-type numeric array with the same value. Arrays of string type are not supported.
    ///</summary>
    ///<param name="p">
    ///<param name="array[]">Array which elements should be initialized.</param>
    ///<param name="value">The value for initializing.</param>
    ///</param>
    ///<returns>
    ///Always returns 0.
    ///</returns>
    public override int ArrayInitialize(params object[] p)
      {
      var fp = Parameters(p);
      var array = fp.Next(default(object));
      var value = fp.Next(default(object));
      if (array == null)
        return 0;
      var arr = new MqlArrayWrapper(array);
      // Writes the same value into every element up to Count, replacing whatever was there.
      for (int i = 0; i < arr.Count; i++)
        arr[i] = value;
      return 0;
      }

    ///<summary>
    ///The ArrayIsDynamic() function checks whether a specified array is dynamic.
    ///</summary>
    ///<param name="p">
    ///<param name="array[]"></param>
    ///</param>
    ///<returns>If the array is dynamic (ArrayIsDynamic()=true), otherwise false is returned.</returns>
    public override bool ArrayIsDynamic(params object[] p)
      {
      var fp = Parameters(p);
      var array = fp.Next(default(object));
      if (array == null)
        return false;
      // Any non-null array is reported as dynamic; no array is treated as fixed-size.
      return true;
      }

    ///<summary>
    ///The ArrayIsSeries() function checks whether a specified array is indexed in such a way as a timeseries (ArrayIsSeries()=true), otherwise false is returned.
    ///</summary>
    ///<param name="p">
    ///<param name="array[]"></param>
    ///</param>
    ///<returns></returns>
    [NotImplemented]
    public override bool ArrayIsSeries(params object[] p)
      {
      var fp = Parameters(p);
      var array = fp.Next(default(object));
      if (array == null)
        return false;
      var arr = new MqlArrayWrapper(array);
      return arr.IsSeries;
      }

    ///<summary>
    ///The ArrayMaximum() function searches for the element with the maximum value. If an array is a multidimensional one, one-dimensional subarrays are checked, and the exact number of the array element is specified by the index count. Multidimensional indexes are calculated in sequential order. The second dimension is calculated after the first, then goes the third and so on.
    ///</summary>
    ///<param name="p">
    ///<param name="array[]">An array the maximum value should be found in.</param>
    ///<param name="count">The total number of elements on the subarray, on which the value is searched for. If set to 0, the whole array is checked.</param>
    ///<param name="start">The index, from which the search is started. If the count parameter has a nonzero value, it specifies the element of an array, from which the subarray is started.</param>
    ///</param>
    ///<returns>The function returns the element index, which has the maximum value.</returns>
    public override int ArrayMaximum(params object[] p)
      {
      var fp = Parameters(p);
      var array = fp.Next(default(object));
      var count = fp.Next(0);
      var start = fp.Next(0);
      if (array == null)
        return 0;
      var arr = new MqlArrayWrapper(array);
      if (count == 0)
        count = arr.Count - start;
      // The scan starts one past start and stops before index start + count, so count is the number
      // of elements searched. With count 0 it runs to the last element.
      int index = start;
      for (int i = index + 1; i < start + count; i++)
        {
        var current = ((IComparable)arr[i]).CompareTo(arr[index]);
        // A strict comparison keeps the earliest index when several elements share the maximum.
        if (current > 0)
          {
          index = i;
          }
        }
      return index;
      }

    /// <summary>
    /// The ArrayMinimum() function searches for the element with the minimum value.
    /// If an array is a multidimensional one, one-dimensional subarrays are checked, and the exact number of the array element is specified by the index count. Multidimensional indexes are calculated in sequential order. The second dimension is calculated after the first, then goes the third and so on.
    /// </summary>
    /// <param name="p">
    ///   <param name="array[]">An array the minimum value should be found in.</param>
    ///   <param name="count">The total number of elements on the subarray, on which the value is searched for. If set to 0, the whole array is checked.</param>
    ///   <param name="start">The index, from which the search is started. If the count parameter has a nonzero value, it specifies the element of an array, from which the subarray is started.</param>
    /// </param>
    /// <returns>The function returns the element index, which has the minimum value.</returns>
    public override int ArrayMinimum(params object[] p)
      {
      var fp = Parameters(p);
      var array = fp.Next(default(object));
      var count = fp.Next(0);
      var start = fp.Next(0);
      if (array == null)
        return 0;
      var arr = new MqlArrayWrapper(array);
      if (count == 0)
        count = arr.Count - start;
      int index = start;
      for (int i = index + 1; i < start + count; i++)
        {
        var current = ((IComparable)arr[i]).CompareTo(arr[index]);
        // A strict comparison keeps the earliest index when several elements share the minimum.
        if (current < 0)
          {
          index = i;
          }
        }
      return index;
      }

    /// <summary>
    /// The ArrayRange() function returns the number of the specified array dimension that is equal to the size of the array. If an empty array is passed to the function, as well as an array of another type or a wrong dimension number, zero is returned.
    /// </summary>
    /// <param name="p">
    ///   <param name="array[]">The array, whose dimension size is obtained.</param>
    ///   <param name="rangeIndex">Dimension number of the required array. The first dimension has an index of zero.</param>
    /// </param>
    /// <returns>The function returns the number of the specified array dimension that is equal to the size of the array.</returns>
    public override int ArrayRange(params object[] p)
      {
      var fp = Parameters(p);
      var array = fp.Next(default(object));
      var rangeIndex = fp.Next(0);
      if (array == null)
        return 0;
      var arr = new MqlArrayWrapper(array);
      return arr.Dimensions[rangeIndex];
      }

    /// <summary>
    /// The ArrayResize() function sets the new size of the first dimension in dynamic multi-dimensional array.
    ///If an array is one-dimensional, the function sets the new size.
    /// </summary>
    /// <param name="p">
    ///   <param name="arrayReference[]">Link to an array.</param>
    ///   <param name="newSize">New required size of the first dimension of an array.</param>
    /// </param>
    /// <returns>
    /// The function returns the current count of elements of the array.
    /// </returns>
    public override int ArrayResize(params object[] p)
      {
      var fp = Parameters(p);
      var array = fp.Next(default(object));
      var newSize = fp.Next(0);
      if (array == null)
        return 0;
      var arr = new MqlArrayWrapper(array);
      arr.Resize(newSize);
      // Returns the count after resizing, so the caller sees the size actually reached.
      return arr.Count;
      }

    /// <summary>
    /// The ArraySetAsSeries() function sets the AS_SERIES flag for an array. Since arrays are physically placed forward, the AS_SERIES flag makes access to data as if it is located backwards. In such a case, the array will be accessed in the same way as a table with timeseries are accessed: the last array element as the first. The flag doesn’t affect array placement in memory - array elements are still physically ordered forward.
    /// </summary>
    /// <param name="p">
    ///   <param name="arrayReference[]">Link to an array.</param>
    ///   <param name="reverseFlag">If the value is true, the AS_SERIES flag is set, otherwise the flag is reset.</param>
    /// </param>
    /// <returns>If successful, the function returns true, otherwise it returns false.</returns>
    public override bool ArraySetAsSeries(params object[] p)
      {
      var fp = Parameters(p);
      var array = fp.Next(default(object));
      var reverseFlag = fp.Next(true);
      if (array == null)
        return false;
      var arr = new MqlArrayWrapper(array);
      arr.IsSeries = reverseFlag;
      // Reports whether the flag reads back as requested. reverseFlag defaults to true, so a call
      // with only the array sets series indexing.
      return arr.IsSeries == reverseFlag;
      }

    /// <summary>
    /// The ArraySize() function returns the total number of elements in all dimensions of an array. For empty arrays the ArraySize() function will return 0 (zero).
    /// </summary>
    /// <param name="p">
    ///   <param name="array[]">Array, whose size is defined.</param>
    /// </param>
    /// <returns>The function returns the total number of elements of an array, or the number of passed arguments if the first one is not an array.</returns>
    public override int ArraySize(params object[] p)
      {
      var fp = Parameters(p);
      var array = fp.Next(default(object));
      if (array == null)
        return 0;
      // Generic type names carry an arity suffix, so this compares against "MqlArray`1". When the
      // first argument is not an MqlArray, the result is the number of arguments passed instead of
      // an element count; for example ArraySize(x, y, z) with a plain x returns 3.
      if (array.GetType().Name != MqlReflector.MqlArrayTypeName)
        return p.Length;
      var arr = new MqlArrayWrapper(array);
      return arr.Count;
      }

    /// <summary>
    /// The ArraySort() function sorts the first dimension of a numeric array.
    /// If an array is multidimensional, one-dimensional subarrays are sorted, and the exact array element is specified by the index count.
    /// </summary>
    /// <param name="p">
    ///   <param name="array[]">A sorted array. The array must be of a numeric type double, float, long, int, short or char. Arrays of string type can't be sorted.</param>
    ///   <param name="count">The number of elements to sort. The value of 0 means sorting the whole array.</param>
    ///   <param name="start">The element's index a from which sorting starts (reference point).</param>
    ///   <param name="direction">The sorting direction.</param>
    /// </param>
    /// <returns>Returns true if an array was passed, otherwise false.</returns>
    public override bool ArraySort(params object[] p)
      {
      var fp = Parameters(p);
      var array = fp.Next(default(object));
      var start = fp.Next(0);
      var count = fp.Next(0);
      var direction = fp.Next(ENUM_SORT_DIRECTION.MODE_ASCEND);
      if (array == null)
        return false;
      var arr = new MqlArrayWrapper(array);
      // With start left at 0 it becomes the element count. Array.Sort is then given count as its
      // index and start - count as its length; with both at 0 on a 10-element array that is
      // Sort(data, 0, 10), the whole array. Array.Sort throws if index plus length runs past the
      // end of the data.
      if (start == 0)
        start = arr.Count;
      // Any direction other than MODE_ASCEND sorts with Ascending set to false.
      Array.Sort((Array)arr.Data, count, start - count, new DynamicComparer { Ascending = direction == ENUM_SORT_DIRECTION.MODE_ASCEND });
      return true;
      }

    public override bool ChartClose(params object[] p)
      {
      // Reports success without closing anything.
      return true;
      }

    public override long ChartFirst(params object[] p)
      {
      return 0;
      }

    public override long ChartGetInteger(params object[] p)
      {
      var fp = Parameters(p);
      long chartId = fp.Next(0L);
      var property = fp.Next(ENUM_CHART_PROPERTY_INTEGER.CHART_BRING_TO_TOP);
      int subwindow_number = fp.Next(0);
      var chart = Wrapper.GetChart(chartId);
      // A sub-window index that has no window falls back to the main window at index 0.
      var window = chart.Windows.GetAtOrDefault(subwindow_number) ?? chart.Windows[0];
      var value = window.GetPropertyInteger(property).CastValue<long>();
      // With a fourth argument the value is written into that slot and 1 is returned instead of
      // the value itself. The write replaces an element of p, so only a caller that passed its own
      // object[] sees it.
      if (fp.Count == 4)
        {
        p[3] = value;
        return 1;
        }
      return value;
      }

    public override long ChartID(params object[] p)
      {
      // Returns 0, the same chart id that ChartGetInteger and ChartSetDouble use when no id is
      // given.
      return 0L;
      }

    public override int ChartRedraw(params object[] p)
      {
      return 0;
      }

    public override bool ChartSetDouble(params object[] p)
      {
      var fp = Parameters(p);
      var chartId = fp.Next(0L);
      var propertyId = fp.Next(ENUM_CHART_PROPERTY_DOUBLE.CHART_SHIFT_SIZE);
      uint subwindow_number = 0;
      // The sub-window argument is optional in the middle of the list. With four arguments the
      // third is the sub-window and the fourth is the value. With three arguments the third is the
      // value and sub-window 0 is used.
      if (fp.Count == 4)
        subwindow_number = fp.Next(0U);
      var value = fp.Next(0D);
      var chart = Wrapper.GetChart(chartId);
      var window = chart.Windows.GetAtOrDefault((int) subwindow_number) ?? chart.Windows[0];
      window.SetProperty(propertyId, value);
      // Returns true whenever the property was passed to the window; there is no failure result.
      return true;
      }

    #endregion
    #endregion
    }
  }
