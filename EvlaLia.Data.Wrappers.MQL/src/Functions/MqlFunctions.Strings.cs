/*
 * Implements a set of MQL-style built-in functions: order selection and sending, indicator buffer
 * and level setup, string helpers, and chart and symbol queries. Every method takes a params
 * object[] and reads its arguments in order through Parameters(p).Next, with each call given the
 * default value for that position. The order functions share Wrapper.Account.SelectedOrder.
 * OrderSelect sets it, and the Order* getters read it, returning 0 or an empty string when nothing
 * is selected. The SetIndex* functions change entries of Indicator.Buffers, and the Bars, Digits,
 * Point and MarketInfo queries read from the wrapper's chart, the charts returned by GetChart, or
 * the symbols returned by Account.GetSymbol.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Linq;
using EvlaLia.Data.Simulations;
using EvlaLia.Data.Wrappers.MQL.Chart;
using EvlaLia.Data.Wrappers.MQL.Functions.Parameters;
using EvlaLia.Data.Wrappers.MQL.Types;

namespace EvlaLia.Data.Wrappers.MQL.Functions
{
    public partial class MqlFunctions
    {
        /// <summary>
        /// The first argument is a position or a ticket, depending on the select flag. The flag
        /// defaults to SELECT_BY_POS and the pool defaults to MODE_TRADES, so OrderSelect(3)
        /// selects the active order at position 3.
        /// </summary>
        public override bool OrderSelect(params object[] p)
        {
            var par = Parameters(p);
            var index = par.Next(0);
            var select = par.Next(ENUM_ORDER_SELECT_FLAG.SELECT_BY_POS);
            var pool = par.Next(ENUM_ORDER_SELECT_MODE.MODE_TRADES);

            // The selection is cleared before any lookup. If the lookup fails, no earlier order
            // stays selected, and the getters below then return their empty values instead of data
            // from a previous selection.
            Wrapper.Account.SelectedOrder = null;
            switch (select)
            {
                case ENUM_ORDER_SELECT_FLAG.SELECT_BY_POS:
                    {
                        switch (pool)
                        {
                            case ENUM_ORDER_SELECT_MODE.MODE_TRADES:
                                {
                                    // When GetAtOrDefault yields null for this position, the
                                    // method returns false and the selection stays cleared.
                                    var order = Wrapper.Account.Orders.Active.GetAtOrDefault(index);
                                    if (order != null)
                                    {
                                        Wrapper.Account.SelectedOrder = order;
                                        return true;
                                    }
                                    return false;
                                }
                            case ENUM_ORDER_SELECT_MODE.MODE_HISTORY:
                                {
                                    var order = Wrapper.Account.Orders.History.GetAtOrDefault(index);
                                    if (order != null)
                                    {
                                        Wrapper.Account.SelectedOrder = order;
                                        return true;
                                    }
                                    return false;
                                }
                        }

                        // A pool value other than MODE_TRADES or MODE_HISTORY ends here with
                        // false.
                        return false;
                    }
                case ENUM_ORDER_SELECT_FLAG.SELECT_BY_TICKET:
                    {
                        // Active orders are searched before history. If the same ticket appears in
                        // both, the active order is the one selected. The pool argument is not
                        // used on this path.
                        var order = Wrapper.Account.Orders.Active.FirstOrDefault(x => x.Ticket == index)
                                    ?? Wrapper.Account.Orders.History.FirstOrDefault(x => x.Ticket == index);
                        if (order != null)
                        {
                            Wrapper.Account.SelectedOrder = order;
                            return true;
                        }

                        return false;
                    }
            }

            return false;
        }

        /// <summary>
        /// Eleven arguments are read in a fixed order, each with its own default, so a caller may
        /// leave out any trailing ones. The arrow colour is an MQL colour integer and is converted
        /// with FromMqlColor before it reaches the account.
        /// </summary>
        public override int OrderSend(params object[] p)
        {
            var par = Parameters(p);
            var symbol = par.Next("");
            var operation = par.Next(ENUM_ORDER_TYPE.OP_BUY);
            var volume = par.Next(0D);
            var price = par.Next(0D);
            var slippage = par.Next(0);
            var stoploss = par.Next(0D);
            var takeprofit = par.Next(0D);
            string comment = par.Next((string) null);
            var magic = par.Next(0);
            var expiration = par.Next(0L);
            var arrow_color = par.Next(0xFF0000);

            // Despite its name, this flag decides whether the order may be sent at all. LongOnly
            // lets through only types where IsLong is true, ShortOnly only types where it is
            // false, and Disabled lets nothing through. Any other OrderTypes value leaves the flag
            // true.
            var longordersallowed = true;
            switch (Wrapper.OrderTypes)
            {
                case ExpertOrderTypes.LongOnly:
                    longordersallowed = operation.IsLong();
                    break;
                case ExpertOrderTypes.ShortOnly:
                    longordersallowed = !operation.IsLong();
                    break;
                case ExpertOrderTypes.Disabled:
                    longordersallowed = false;
                    break;
            }

            // A rejected order returns 0 without calling the account. Otherwise the result is
            // whatever SendOrder returns.
            if (!longordersallowed)
                return 0;

            return Wrapper.Account.SendOrder(
                symbol, operation, volume, price, slippage, stoploss,
                takeprofit, comment, magic, expiration, arrow_color.FromMqlColor());
        }

        /// <summary>
        /// Both the request and the result object are required, and either one being null returns
        /// false. The raw objects are wrapped in MqlTradeRequestWrapper and
        /// MqlTradeCheckResultWrapper so that the type filter and SendOrderAsync can read them.
        /// </summary>
        public override bool OrderSendAsync(params object[] p)
        {
            var par = Parameters(p);
            var request = par.Next((object) null);
            var result = par.Next((object) null);
            if (request == null)
                return false;
            if (result == null)
                return false;

            var r = new MqlTradeRequestWrapper(request);
            var res = new MqlTradeCheckResultWrapper(result);

            var longordersallowed = true;
            switch (Wrapper.OrderTypes)
            {
                case ExpertOrderTypes.LongOnly:
                    // The request's type field is converted with GetEnumValue, with OP_BUY passed
                    // as the default, before the same long/short filter used by OrderSend is
                    // applied.
                    longordersallowed = Wrapper.GetEnumValue<ENUM_ORDER_TYPE>(r.type, ENUM_ORDER_TYPE.OP_BUY).IsLong();
                    break;
                case ExpertOrderTypes.ShortOnly:
                    longordersallowed = !Wrapper.GetEnumValue<ENUM_ORDER_TYPE>(r.type, ENUM_ORDER_TYPE.OP_BUY).IsLong();
                    break;
                case ExpertOrderTypes.Disabled:
                    longordersallowed = false;
                    break;
            }

            // A rejected request returns false, so callers cannot tell it apart from other
            // failures reported by SendOrderAsync.
            if (!longordersallowed)
                return false;

            return Wrapper.Account.SendOrderAsync(r, res);
        }

        /// <summary>
        /// The count is the Length of the history collection. OrderSelect with MODE_HISTORY indexes
        /// this same collection.
        /// </summary>
        public override int OrdersHistoryTotal(params object[] p)
        {
            return Wrapper.Account.Orders.History.Length;
        }

        /// <summary>
        /// Each getter below returns 0, or an empty string for the symbol, when OrderSelect has not
        /// left an order selected.
        /// </summary>
        public override double OrderStopLoss(params object[] p)
        {
            if (Wrapper.Account.SelectedOrder == null) return 0;
            return Wrapper.Account.SelectedOrder.StopLoss;
        }

        public override int OrdersTotal(params object[] p)
        {
            // The count is the Length of the active collection. OrderSelect by position with
            // MODE_TRADES indexes this same collection.
            return Wrapper.Account.Orders.Active.Length;
        }

        public override double OrderSwap(params object[] p)
        {
            if (Wrapper.Account.SelectedOrder == null) return 0;
            return Wrapper.Account.SelectedOrder.Swap;
        }

        public override string OrderSymbol(params object[] p)
        {
            if (Wrapper.Account.SelectedOrder == null) return "";
            return Wrapper.Account.SelectedOrder.Symbol;
        }

        public override double OrderTakeProfit(params object[] p)
        {
            if (Wrapper.Account.SelectedOrder == null) return 0;
            return Wrapper.Account.SelectedOrder.TakeProfit;
        }

        public override int OrderTicket(params object[] p)
        {
            if (Wrapper.Account.SelectedOrder == null) return 0;
            return Wrapper.Account.SelectedOrder.Ticket;
        }

        public override int OrderType(params object[] p)
        {
            if (Wrapper.Account.SelectedOrder == null) return 0;
            // The order's Type is returned as its integer enum value.
            return (int) Wrapper.Account.SelectedOrder.Type;
        }

        [NotImplemented]
        public override bool ParameterGetRange(params object[] p)
        {
            throw new NotImplementedException();
        }

        [NotImplemented]
        public override bool ParameterSetRange(params object[] p)
        {
            throw new NotImplementedException();
        }

        [NotImplemented]
        public override int PlotIndexGetInteger(params object[] p)
        {
            throw new NotImplementedException();
        }

        [NotImplemented]
        public override bool PlotIndexSetDouble(params object[] p)
        {
            throw new NotImplementedException();
        }

        [NotImplemented]
        public override bool PlotIndexSetInteger(params object[] p)
        {
            throw new NotImplementedException();
        }

        [NotImplemented]
        public override bool PlotIndexSetString(params object[] p)
        {
            throw new NotImplementedException();
        }

        [NotImplemented]
        public override double PositionGetDouble(params object[] p)
        {
            throw new NotImplementedException();
        }

        [NotImplemented]
        public override long PositionGetInteger(params object[] p)
        {
            throw new NotImplementedException();
        }

        [NotImplemented]
        public override string PositionGetString(params object[] p)
        {
            throw new NotImplementedException();
        }

        [NotImplemented]
        public override string PositionGetSymbol(params object[] p)
        {
            throw new NotImplementedException();
        }

        [NotImplemented]
        public override ulong PositionGetTicket(params object[] p)
        {
            throw new NotImplementedException();
        }

        [NotImplemented]
        public override bool PositionSelect(params object[] p)
        {
            throw new NotImplementedException();
        }

        [NotImplemented]
        public override bool PositionSelectByTicket(params object[] p)
        {
            throw new NotImplementedException();
        }

        [NotImplemented]
        public override int PositionsTotal(params object[] p)
        {
            throw new NotImplementedException();
        }

        [NotImplemented]
        public override bool ResourceCreate(params object[] p)
        {
            throw new NotImplementedException();
        }

        [NotImplemented]
        public override bool ResourceFree(params object[] p)
        {
            throw new NotImplementedException();
        }

        [NotImplemented]
        public override bool ResourceReadImage(params object[] p)
        {
            throw new NotImplementedException();
        }

        [NotImplemented]
        public override bool ResourceSave(params object[] p)
        {
            throw new NotImplementedException();
        }

        public override bool SendFTP(params object[] p)
        {
            return true;
        }

        public override bool SendMail(params object[] p)
        {
            return true;
        }

        public override bool SendNotification(params object[] p)
        {
            return true;
        }

        /// <summary>
        /// An index outside Indicator.Buffers is ignored without error. The return value is 0 in
        /// every case, so callers cannot tell whether the arrow code was stored.
        /// </summary>
        public override int SetIndexArrow(params object[] p)
        {
            var par = Parameters(p);
            var index = par.Next(0);
            var code = par.Next(0);
            if (index < 0 || index >= Indicator.Buffers.Count)
                return 0;
            var buffer = Indicator.Buffers[index];
            buffer.ArrowSymbol = code;
            return 0;
        }

        /// <summary>
        /// The buffer's array is built from the Value of the indicator property found under the
        /// given name, and it is marked as a series. The method returns false only when the index
        /// is outside Indicator.Buffers.
        /// </summary>
        public override bool SetIndexBuffer(params object[] p)
        {
            var par = Parameters(p);
            var index = par.Next(0);
            var name = par.Next((string) null);
            var type = par.Next(ENUM_INDEXBUFFER_TYPE.INDICATOR_CALCULATIONS);
            if (index < 0 || index >= Indicator.Buffers.Count)
                return false;
            var buffer = Indicator.Buffers[index];
            buffer.Array = new MqlArrayWrapper(Indicator.GetProperty(name).Value) {IsSeries = true};
            buffer.DataType = type;
            return true;
        }

        /// <summary>
        /// Like the other SetIndex* setters, this one does nothing for an out-of-range index and
        /// always returns 0.
        /// </summary>
        public override int SetIndexDrawBegin(params object[] p)
        {
            var par = Parameters(p);
            var index = par.Next(0);
            var begin = par.Next(0);
            if (index < 0 || index >= Indicator.Buffers.Count)
                return 0;
            var buffer = Indicator.Buffers[index];
            buffer.DrawBegin = begin;
            return 0;
        }

        public override int SetIndexEmptyValue(params object[] p)
        {
            var par = Parameters(p);
            var index = par.Next(0);
            if (index < 0 || index >= Indicator.Buffers.Count)
                return 0;
            // When the second argument is missing, the buffer's EmptyValue is reset to
            // MqlIndicatorBuffer.DefaultEmptyValue.
            var value = par.Next(MqlIndicatorBuffer.DefaultEmptyValue);
            var buffer = Indicator.Buffers[index];
            buffer.EmptyValue = value;
            return 0;
        }

        public override int SetIndexShift(params object[] p)
        {
            var par = Parameters(p);
            var index = par.Next(0);
            var shift = par.Next(0);
            if (index < 0 || index >= Indicator.Buffers.Count)
                return 0;
            var buffer = Indicator.Buffers[index];
            buffer.Shift = shift;
            return 0;
        }

        public override int SetIndexLabel(params object[] p)
        {
            var par = Parameters(p);
            var index = par.Next(0);
            var text = par.Next("");
            if (index < 0 || index >= Indicator.Buffers.Count)
                return 0;
            var buffer = Indicator.Buffers[index];
            buffer.Label = text;
            return 0;
        }

        /// <summary>
        /// The drawing type is always replaced, and becomes DRAW_LINE when it is left out. Style,
        /// width and colour use -1 to mean "keep the current value", so SetIndexStyle(0,
        /// DRAW_HISTOGRAM) changes only the drawing type of buffer 0.
        /// </summary>
        public override int SetIndexStyle(params object[] p)
        {
            var par = Parameters(p);
            var index = par.Next(0);
            var type = par.Next(ENUM_DRAW_TYPE.DRAW_LINE);
            var style = par.Next(-1);
            var width = par.Next(-1);
            var color = par.Next(-1);
            if (index < 0 || index >= Indicator.Buffers.Count)
                return 0;
            var buffer = Indicator.Buffers[index];
            buffer.DrawingType = type;
            if (style != -1)
                buffer.LineStyle = Wrapper.GetEnumValue<ENUM_LINE_STYLE>(style, ENUM_LINE_STYLE.STYLE_SOLID);
            if (width != -1)
                buffer.LineWidth = width;
            if (color != -1)
                buffer.Color = color.FromMqlColor();
            return 0;
        }

        /// <summary>
        /// The level style is always overwritten and defaults to STYLE_DOT when omitted. Width and
        /// colour keep their current values when given as -1 or left out.
        /// </summary>
        public override int SetLevelStyle(params object[] p)
        {
            var par = Parameters(p);
            var style = par.Next(ENUM_LINE_STYLE.STYLE_DOT);
            var width = par.Next(-1);
            var color = par.Next(-1);
            Indicator.LevelStyle = style;
            if (width != -1)
                Indicator.LevelWidth = width;
            if (color != -1)
                Indicator.LevelColor = color.FromMqlColor();
            return 0;
        }

        /// <summary>
        /// The Levels list grows with default MqlIndicatorLevel entries until the index exists. For
        /// example, with an empty list and index 2, three levels are added and only the third
        /// receives the value. The first two keep whatever MqlIndicatorLevel sets by default.
        /// </summary>
        public override int SetLevelValue(params object[] p)
        {
            var par = Parameters(p);
            var index = par.Next(0);
            var value = par.Next(0.0);
            while (Indicator.Levels.Count < index + 1)
                Indicator.Levels.Add(new MqlIndicatorLevel());
            Indicator.Levels[index].Value = value;
            return 0;
        }

        [NotImplemented]
        public override double SignalBaseGetDouble(params object[] p)
        {
            throw new NotImplementedException();
        }

        [NotImplemented]
        public override long SignalBaseGetInteger(params object[] p)
        {
            throw new NotImplementedException();
        }

        [NotImplemented]
        public override string SignalBaseGetString(params object[] p)
        {
            throw new NotImplementedException();
        }

        [NotImplemented]
        public override bool SignalBaseSelect(params object[] p)
        {
            throw new NotImplementedException();
        }

        [NotImplemented]
        public override int SignalBaseTotal(params object[] p)
        {
            throw new NotImplementedException();
        }

        [NotImplemented]
        public override double SignalInfoGetDouble(params object[] p)
        {
            throw new NotImplementedException();
        }

        [NotImplemented]
        public override long SignalInfoGetInteger(params object[] p)
        {
            throw new NotImplementedException();
        }

        [NotImplemented]
        public override string SignalInfoGetString(params object[] p)
        {
            throw new NotImplementedException();
        }

        [NotImplemented]
        public override bool SignalInfoSetDouble(params object[] p)
        {
            throw new NotImplementedException();
        }

        [NotImplemented]
        public override bool SignalInfoSetInteger(params object[] p)
        {
            throw new NotImplementedException();
        }

        [NotImplemented]
        public override bool SignalSubscribe(params object[] p)
        {
            throw new NotImplementedException();
        }

        [NotImplemented]
        public override bool SignalUnsubscribe(params object[] p)
        {
            throw new NotImplementedException();
        }

        [NotImplemented]
        public override int SocketCreate(params object[] p)
        {
            throw new NotImplementedException();
        }

        [NotImplemented]
        public override bool SocketClose(params object[] p)
        {
            throw new NotImplementedException();
        }

        [NotImplemented]
        public override bool SocketConnect(params object[] p)
        {
            throw new NotImplementedException();
        }

        [NotImplemented]
        public override bool SocketIsConnected(params object[] p)
        {
            throw new NotImplementedException();
        }

        [NotImplemented]
        public override uint SocketIsReadable(params object[] p)
        {
            throw new NotImplementedException();
        }

        [NotImplemented]
        public override bool SocketIsWritable(params object[] p)
        {
            throw new NotImplementedException();
        }

        [NotImplemented]
        public override bool SocketTimeouts(params object[] p)
        {
            throw new NotImplementedException();
        }

        [NotImplemented]
        public override int SocketRead(params object[] p)
        {
            throw new NotImplementedException();
        }

        [NotImplemented]
        public override int SocketSend(params object[] p)
        {
            throw new NotImplementedException();
        }

        [NotImplemented]
        public override bool SocketTlsHandshake(params object[] p)
        {
            throw new NotImplementedException();
        }

        [NotImplemented]
        public override int SocketTlsCertificate(params object[] p)
        {
            throw new NotImplementedException();
        }

        [NotImplemented]
        public override int SocketTlsRead(params object[] p)
        {
            throw new NotImplementedException();
        }

        [NotImplemented]
        public override int SocketTlsReadAvailable(params object[] p)
        {
            throw new NotImplementedException();
        }

        [NotImplemented]
        public override int SocketTlsSend(params object[] p)
        {
            throw new NotImplementedException();
        }

        [NotImplemented]
        public override bool StringAdd(params object[] p)
        {
            throw new NotImplementedException();
        }

        [NotImplemented]
        public override int StringBufferLen(params object[] p)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// The third argument defaults to true and selects a direct string.CompareTo, which is
        /// culture-sensitive. When it is false, both strings are lowercased first, so "Abc" and
        /// "aBC" compare as 0. The result is negative, zero or positive, following CompareTo.
        /// </summary>
        public override int StringCompare(params object[] p)
        {
            var par = Parameters(p);
            var s1 = par.Next("");
            var s2 = par.Next("");
            var arg3 = par.Next(true);

            if (arg3)
                return s1.CompareTo(s2);
            return s1.ToLower().CompareTo(s2.ToLower());
        }

        /// <summary>
        /// All arguments are appended, starting from index 0, through StringBuilder.Append(object),
        /// so each one is turned into text with its own ToString. A null argument adds nothing.
        /// </summary>
        public override string StringConcatenate(params object[] p)
        {
            var par = Parameters(p);
            var value = new System.Text.StringBuilder();
            for (var i = 0; i < par.Count; i++)
                value.Append(par[i].Get((object) null));
            return value.ToString();
        }

        [NotImplemented]
        public override bool StringFill(params object[] p)
        {
            throw new NotImplementedException();
        }

        public override int StringFind(params object[] p)
        {
            var par = Parameters(p);
            var str = par.Next("");
            var pattern = par.Next("");
            var start = par.Next(0);
            // An input for which HasValue is false returns -1 before IndexOf is reached. The
            // search then starts at the given start index and returns -1 when the pattern is not
            // found.
            if (!str.HasValue())
                return -1;
            return str.IndexOf(pattern, start);
        }

        /// <summary>
        /// Converts a printf-style format into a .NET composite format and then calls
        /// string.Format. The first argument is the format, and the rest fill the placeholders in
        /// order.
        /// </summary>
        public override string StringFormat(params object[] p)
        {
            var par = Parameters(p);
            var format = par.Next("");
            var args = new List<object>();
            // Arguments start at index 1 because index 0 is the format string itself.
            for (var i = 1; i < par.Count; i++)
                args.Add(par[i].Get((object) null));
            var count = 0;
            // Each "%" conversion, with its flags, width, precision and length characters, becomes
            // the next numbered placeholder, so "%d of %s" turns into "{0} of {1}" and the count
            // ends at 2. "%%" becomes a literal "%", and braces are doubled to stay literal.
            format = System.Text.RegularExpressions.Regex.Replace(format, @"%%|[{}]|%([-+ #0]*)(\d*)(?:\.(\d*))?[hlLI]*[a-zA-Z]", m =>
            {
                if (m.Value == "%%") return "%";
                if (m.Value == "{") return "{{";
                if (m.Value == "}") return "}}";
                // The post-increment gives each conversion the next placeholder number. After the
                // replace, count holds the number of placeholders produced.
                var spec = "{" + count++;
                // A width becomes a .NET alignment, and a '-' flag makes it negative so the text
                // is left-aligned. "%-8s" becomes "{0,-8}" and "%5d" becomes "{0,5}". The '+', '
                // ', '#' and '0' flags are matched but dropped.
                if (m.Groups[2].Length > 0)
                    spec += "," + (m.Groups[1].Value.Contains('-') ? "-" : "") + m.Groups[2].Value;
                var kind = m.Value[m.Value.Length - 1];
                // Precision is kept only for f and F, as a fixed-point format. "%.2f" becomes
                // "{0:F2}", and "%.f" has an empty precision group and becomes "{0:F0}". For other
                // conversions the precision is dropped, so "%.3d" becomes "{0}".
                if (m.Groups[3].Success && (kind == 'f' || kind == 'F'))
                    spec += ":F" + (m.Groups[3].Length > 0 ? m.Groups[3].Value : "0");
                return spec + "}";
            });
            // Missing arguments are padded with empty strings so that string.Format finds a value
            // for every placeholder. For example, "%d and %d" with one argument prints the second
            // one as empty. Extra arguments are ignored.
            while (args.Count < count)
                args.Add("");
            return string.Format(format, args.ToArray());
        }

        public override ushort StringGetChar(params object[] p)
        {
            var par = Parameters(p);
            var str = par.Next("");
            var pos = par.Next(0);
            // Returns the UTF-16 code unit at pos. StringGetCharacter below does the same.
            return str[pos];
        }

        public override ushort StringGetCharacter(params object[] p)
        {
            var par = Parameters(p);
            var str = par.Next("");
            var pos = par.Next(0);
            return str[pos];
        }

        [NotImplemented]
        public override bool StringInit(params object[] p)
        {
            throw new NotImplementedException();
        }

        public override int StringLen(params object[] p)
        {
            var par = Parameters(p);
            var str = par.Next("");
            // A null string counts as length 0.
            if (str == null)
                return 0;
            return str.Length;
        }

        [NotImplemented]
        public override int StringReplace(params object[] p)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// The string is copied into a char array, one position is replaced, and a new string is
        /// returned. The replacement defaults to a space, so StringSetChar("abc", 1) gives "a c".
        /// </summary>
        public override string StringSetChar(params object[] p)
        {
            var par = Parameters(p);
            var str = par.Next("");
            var pos = par.Next(0);
            var value = par.Next((ushort) ' ');
            var ca = str.ToCharArray();
            ca[pos] = (char) value;
            return new string(ca);
        }

        [NotImplemented]
        public override bool StringSetCharacter(params object[] p)
        {
            throw new NotImplementedException();
        }

        [NotImplemented]
        public override int StringSplitWithoutEmptyEntries(params object[] p)
        {
            throw new NotImplementedException();
        }

        public override string StringSubstr(params object[] p)
        {
            var par = Parameters(p);
            var str = par.Next("");
            var start = par.Next(0);
            var length = par.Next(0);
            // A length of 0, which is also the default, means "to the end": StringSubstr("EURUSD",
            // 3) gives "USD". Any other length goes through MaxSubstring.
            if (length != 0)
                return str.MaxSubstring(start, length);
            return str.Substring(start);
        }

        [NotImplemented]
        public override int StringToCharArray(params object[] p)
        {
            throw new NotImplementedException();
        }

        public override int StringToColor(params object[] p)
        {
            var par = Parameters(p);
            var str = par.Next("");

            // A name known to the wrapper's constants wins first, and its value is returned cast
            // to int.
            var arg = Wrapper.GetConstant(str);
            if (arg != null)
                return (int) arg;

            // Otherwise the text is split on commas with empty entries removed, so "0,,128,255"
            // still yields three parts. Each part is read with ToInt32, defaulting to 0, giving
            // FromArgb(0, 128, 255), which is then converted to an MQL colour. Any other number of
            // parts returns red.
            var rgb = str.SplitWithoutEmptyEntries(",", StringSplitOptions.RemoveEmptyEntries);
            if (rgb.Length == 3)
                return System.Drawing.Color.FromArgb(rgb[0].ToInt32(0), rgb[1].ToInt32(0), rgb[2].ToInt32(0)).ToMqlColor();
            return System.Drawing.Color.Red.ToMqlColor();
        }

        public override double StringToDouble(params object[] p)
        {
            var par = Parameters(p);
            var str = par.Next("");
            return str.ToDouble();
        }

        public override long StringToInteger(params object[] p)
        {
            var par = Parameters(p);
            var str = par.Next("");
            return str.ToInt64();
        }

        [NotImplemented]
        public override bool StringToLower(params object[] p)
        {
            throw new NotImplementedException();
        }

        [NotImplemented]
        public override int StringToShortArray(params object[] p)
        {
            throw new NotImplementedException();
        }

        public override long StringToTime(params object[] p)
        {
            // The raw arguments are passed to ConvertToDateTime unchanged, and parsing is left to
            // that method.
            return ConvertToDateTime(p);
        }

        [NotImplemented]
        public override bool StringToUpper(params object[] p)
        {
            throw new NotImplementedException();
        }

        public override string StringTrimLeft(params object[] p)
        {
            var par = Parameters(p);
            var str = par.Next("");
            // Only spaces, tabs and carriage returns are trimmed, so a leading line feed stays. A
            // null string gives an empty result. StringTrimRight below trims the same characters
            // from the end.
            return (str ?? "").TrimStart(' ', '\t', '\r');
        }

        public override string StringTrimRight(params object[] p)
        {
            var par = Parameters(p);
            var str = par.Next("");
            return (str ?? "").TrimEnd(' ', '\t', '\r');
        }

        public override int Bars(params object[] p)
        {
            var par = Parameters(p);
            var symbol = par.Next("");
            var period = par.Next(ENUM_TIMEFRAMES.PERIOD_CURRENT);
            var start_time = par.Next(0L);
            var stop_time = par.Next(0L);

            // The branch is chosen by how many arguments were actually passed, not by their
            // values. With 0 arguments the current chart is used, with 2 the chart from GetChart,
            // and with 4 that chart filtered by time. Any other count, such as 1 or 3, falls
            // through to the current chart's bar count.
            switch (par.Count)
            {
                case 0:
                    return Wrapper.Chart.Bars.Length;
                case 2: // smybol & period
                {
                    // The chart comes from GetChart for the given symbol and period, not from the
                    // wrapper's current chart.
                    var chart = Wrapper.GetChart(symbol, period);
                    return chart.Bars.Length;
                }
                case 4: // symbol, period, start_time & stop_time
                {
                    var chart = Wrapper.GetChart(symbol, period);
                    // Bar times are converted with ToMqlDateTime and compared with inclusive
                    // bounds. When start_time equals stop_time and equals one bar's time, that bar
                    // is counted and the result is 1.
                    return chart.Bars.Count(x => x.Time.ToMqlDateTime() >= start_time && x.Time.ToMqlDateTime() <= stop_time);
                }
            }

            return Wrapper.Chart.Bars.Length;
        }

        [NotImplemented]
        public override int BarsCalculated(params object[] p)
        {
            throw new NotImplementedException();
        }

        public override int Digits(params object[] p)
        {
            // Digits and Point ignore their arguments and read from the wrapper's current chart
            // symbol.
            return Wrapper.Chart.Symbol.Digits;
        }

        public override double Point(params object[] p)
        {
            return Wrapper.Chart.Symbol.Point;
        }

        /// <summary>
        /// The symbol is looked up through Account.GetSymbol, and an unknown symbol returns 0. The
        /// property defaults to MODE_LOW when it is omitted.
        /// </summary>
        public override double MarketInfo(params object[] p)
        {
            var par = Parameters(p);
            var symbol = par.Next("");
            var type = par.Next(ENUM_SYMBOL_PROPERTIES.MODE_LOW);

            var sym = Wrapper.Account.GetSymbol(symbol);
            if (sym == null)
                return 0;

            switch (type)
            {
                case ENUM_SYMBOL_PROPERTIES.MODE_LOW: return sym.LowDayPrice;
                case ENUM_SYMBOL_PROPERTIES.MODE_HIGH: return sym.HighDayPrice;
                // Tick-based values fall back to 0 when the symbol has no tick yet.
                case ENUM_SYMBOL_PROPERTIES.MODE_TIME: return sym.Tick?.time ?? 0;
                case ENUM_SYMBOL_PROPERTIES.MODE_BID: return sym.Tick?.bid ?? 0;
                case ENUM_SYMBOL_PROPERTIES.MODE_ASK: return sym.Tick?.ask ?? 0;
                case ENUM_SYMBOL_PROPERTIES.MODE_POINT: return sym.Point;
                case ENUM_SYMBOL_PROPERTIES.MODE_DIGITS: return sym.Digits;
                case ENUM_SYMBOL_PROPERTIES.MODE_SPREAD: return sym.Spread;
                case ENUM_SYMBOL_PROPERTIES.MODE_STOPLEVEL: return sym.StopLevel;
                case ENUM_SYMBOL_PROPERTIES.MODE_LOTSIZE: return sym.LotSize;
                case ENUM_SYMBOL_PROPERTIES.MODE_TICKVALUE: return sym.TickValue;
                case ENUM_SYMBOL_PROPERTIES.MODE_TICKSIZE: return sym.TickSize;
                case ENUM_SYMBOL_PROPERTIES.MODE_SWAPLONG: return sym.SwapLong;
                case ENUM_SYMBOL_PROPERTIES.MODE_SWAPSHORT: return sym.SwapShort;
                // Times are returned as MQL datetime numbers, enum-valued properties as their
                // integer values, and CloseByAllowed as 1 or 0, so that every result fits the
                // double return type.
                case ENUM_SYMBOL_PROPERTIES.MODE_STARTING: return sym.StartTime.ToMqlDateTime();
                case ENUM_SYMBOL_PROPERTIES.MODE_EXPIRATION: return sym.ExpirationTime.ToMqlDateTime();
                case ENUM_SYMBOL_PROPERTIES.MODE_TRADEALLOWED: return (int) sym.TradeMode;
                case ENUM_SYMBOL_PROPERTIES.MODE_MINLOT: return sym.MinVolume;
                case ENUM_SYMBOL_PROPERTIES.MODE_LOTSTEP: return sym.VolumeStep;
                case ENUM_SYMBOL_PROPERTIES.MODE_MAXLOT: return sym.MaxVolume;
                case ENUM_SYMBOL_PROPERTIES.MODE_SWAPTYPE: return (int) sym.SwapMode;
                case ENUM_SYMBOL_PROPERTIES.MODE_PROFITCALCMODE: return (int) sym.ProfitCalculationMode;
                case ENUM_SYMBOL_PROPERTIES.MODE_MARGINCALCMODE: return (int) sym.MarginCalculationMode;
                case ENUM_SYMBOL_PROPERTIES.MODE_MARGININIT: return sym.MarginInitial;
                case ENUM_SYMBOL_PROPERTIES.MODE_MARGINMAINTENANCE: return sym.MarginMaitenance;
                case ENUM_SYMBOL_PROPERTIES.MODE_MARGINHEDGED: return sym.MarginHedged;
                case ENUM_SYMBOL_PROPERTIES.MODE_MARGINREQUIRED: return sym.MarginRequired;
                case ENUM_SYMBOL_PROPERTIES.MODE_FREEZELEVEL: return sym.TradeFreezeLevel;
                case ENUM_SYMBOL_PROPERTIES.MODE_CLOSEBY_ALLOWED: return sym.CloseByAllowed ? 1 : 0;
            }

            // Any property not handled above returns 0.
            return 0;
        }

        public override string Symbol(params object[] p)
        {
            // An indicator is checked before an expert, so when both are set the indicator chart's
            // symbol name is returned. When neither is set, a NotSupportedException is thrown.
            if (Indicator != null)
                return Indicator.Chart.Symbol.Name;
            if (Expert != null)
                return Expert.Chart.Symbol.Name;
            throw new NotSupportedException("Invalid wrapper type");
        }
    }
}
