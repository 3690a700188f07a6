/*
 * Implements MQL-style indicator and math functions over the simulated charts. Each indicator
 * reads its arguments in call order through FunctionParameters and builds a text key from every
 * argument except the final shift. It then fetches a dictionary from Wrapper.GetCaclulationCache,
 * and only while that dictionary is empty does it walk the chart's bars, feeding rolling
 * calculators and storing one value per bar index. Later calls with the same key but another shift
 * reuse the stored series. Bar accessors such as iLow read one bar directly without caching, and
 * the math functions pass one or two numeric arguments on to System.Math.
 */
using EvlaLia.Analysis.Calculators;
using EvlaLia.Data.Simulations;
using EvlaLia.Data.Wrappers.MQL.Chart;
using EvlaLia.Data.Wrappers.MQL.Functions;
using EvlaLia.Data.Wrappers.MQL.Functions.Parameters;
using EvlaLia.Data.Wrappers.MQL.Types;
using System;
using System.Collections.Generic;

namespace EvlaLia.Data.Wrappers.MQL.Functions
{
    public partial class MqlFunctions : MqlFunctionsDeclarations
    {
        // Indicators.
        public override double iIchimoku(params object[] p)
        {
            // Builds one Ichimoku line for every bar and caches it under a key that includes Mode,
            // so each mode has its own cache entry and only the requested line is stored.
            FunctionParameters FP = Parameters(p);

            // Each Next call takes the following argument in order, with the value passed as its
            // default, so the order of these reads must match the caller's argument order.
            string Symbol = FP.Next(string.Empty);
            var Timeframe = FP.Next(ENUM_TIMEFRAMES.PERIOD_CURRENT);
            int TenkanSen = FP.Next(0);
            int KijunSen = FP.Next(0);
            int SenkouSpanB = FP.Next(0);
            var Mode = FP.Next(ENUM_INDICATOR_LINES.MODE_SIGNAL);
            int Shift = FP.Next(0);

            // Shift is left out of the key so that calls for different bars share one computed
            // series.
            string ParametersText = "iIchimoku " + Symbol + " " + Timeframe.ToString() + " " + TenkanSen.ToString() + " " + KijunSen.ToString() + " " + SenkouSpanB.ToString() + " " + Mode.ToString();
            // Values written below go into this dictionary itself, which is why a non-empty
            // dictionary skips the whole computation on later calls.
            Dictionary<int, double> Values = Wrapper.GetCaclulationCache(ParametersText);

            if (Values.Count == 0)
            {
                MqlChart Chart = Wrapper.GetChart(Symbol, Timeframe);

                int Count = Chart.Bars.Length;
                double[] TenkanSenLine = new double[Count];
                double[] KijunSenLine = new double[Count];
                double[] ChikouSpanLine = new double[Count];
                double[] SenkouSpanALine = new double[Count];
                double[] SenkouSpanBLine = new double[Count];
                // Each line keeps its own pair of rolling low and high windows sized by its
                // period, and every bar is added to all three pairs.
                MovingMinMax TenkanLows = new MovingMinMax(TenkanSen);
                MovingMinMax TenkanHighs = new MovingMinMax(TenkanSen);
                MovingMinMax KijunLows = new MovingMinMax(KijunSen);
                MovingMinMax KijunHighs = new MovingMinMax(KijunSen);
                MovingMinMax SpanBLows = new MovingMinMax(SenkouSpanB);
                MovingMinMax SpanBHighs = new MovingMinMax(SenkouSpanB);
                // Index counts bars in feed order while ChartIndex runs from Count-1 down to 0, so
                // the bar at the highest array index is fed first and shift 0 is fed last.
                for (int Index = 0; Index < Count; Index++)
                {
                    int ChartIndex = Count - Index - 1;

                    MqlChartBar Bar = Chart.Bars[ChartIndex];

                    TenkanLows.Add(Bar.Low);
                    TenkanHighs.Add(Bar.High);

                    // Midpoint of the window's highest high and lowest low; for example a high of
                    // 1.30 and a low of 1.10 give 1.20.
                    double Value = (TenkanHighs.Max + TenkanLows.Min) / 2;
                    TenkanSenLine[Index] = Value;

                    KijunLows.Add(Bar.Low);
                    KijunHighs.Add(Bar.High);
                    Value = (KijunHighs.Max + KijunLows.Min) / 2;
                    KijunSenLine[Index] = Value;

                    Value = Bar.Close;
                    ChikouSpanLine[Index] = Value;

                    // Span A is the average of the two midpoints just computed for this bar.
                    double SpanA = (TenkanSenLine[Index] + KijunSenLine[Index]) / 2;
                    SenkouSpanALine[Index] = SpanA;

                    SpanBLows.Add(Bar.Low);
                    SpanBHighs.Add(Bar.High);

                    double SpanB = (SpanBHighs.Max + SpanBLows.Min) / 2;
                    SenkouSpanBLine[Index] = SpanB;

                    // Only the line selected by Mode is stored; a mode not listed here stores
                    // nothing, so the dictionary stays empty for that key.
                    switch (Mode)
                    {
                        case ENUM_INDICATOR_LINES.MODE_SIGNAL:
                            Values[ChartIndex] = TenkanSenLine[Index];
                            break;

                        case ENUM_INDICATOR_LINES.MODE_MINUSDI:
                            Values[ChartIndex] = KijunSenLine[Index];
                            break;

                        // Span values are stored KijunSen positions toward lower keys; with
                        // KijunSen 26, the value computed at ChartIndex 30 lands under key 4, and
                        // values from ChartIndex below 26 land under negative keys.
                        case ENUM_INDICATOR_LINES.MODE_GATORLIPS:
                            Values[ChartIndex - KijunSen] = SpanA;
                            break;

                        case ENUM_INDICATOR_LINES.MODE_SENKOUSPANB:
                            Values[ChartIndex - KijunSen] = SpanB;
                            break;

                        // Value still holds this bar's close at this point and is stored KijunSen
                        // positions toward higher keys.
                        case ENUM_INDICATOR_LINES.MODE_CHIKOUSPAN:
                            Values[ChartIndex + KijunSen] = Value;
                            break;
                    }
                }
            }

            // Looks up the requested bar in the cached series, passing 0.0 as the default.
            return Values.GetValue(Shift, 0.0);
        }

        public override double iLow(params object[] p)
        {
            // Reads the low of the bar at Shift straight from the chart, with no caching.
            FunctionParameters FP = Parameters(p);

            string Symbol = FP.Next(string.Empty);
            var Timeframe = FP.Next(ENUM_TIMEFRAMES.PERIOD_CURRENT);
            int Shift = FP.Next(0);

            MqlChart Chart = Wrapper.GetChart(Symbol, Timeframe);

            MqlChartBar Bar = Chart.Bars.GetAtOrDefault(Shift, null);

            // 0 is returned when no bar is found at Shift.
            return Bar == null ? 0 : Bar.Low;
        }

        public override Int32 iLowest(params object[] p)
        {
            // Returns the array index of the lowest bar, by the comparison that Type selects,
            // within Count bars starting at Shift.
            FunctionParameters FP = Parameters(p);

            string Symbol = FP.Next(string.Empty);
            var Timeframe = FP.Next(ENUM_TIMEFRAMES.PERIOD_CURRENT);
            var Type = FP.Next(ENUM_SERIES_ARRAY_IDENTIFIERS.MODE_CLOSE);
            int Count = FP.Next(0);
            // Negative shifts are clamped to 0.
            int Shift = Math.Max(0, FP.Next(0));

            MqlChart Chart = Wrapper.GetChart(Symbol, Timeframe);

            MqlChartBar[] Bars = Chart.Bars;

            // -1 marks a chart with no bars.
            if (Bars.Length == 0)
                return -1;

            // A Count of 0 scans to the last bar; otherwise the range is clipped to the array. For
            // example, Shift 3, Count 5 and 6 bars give StopShift 6, so indexes 3 to 5 are
            // compared.
            int StopShift = Count != 0 ? Math.Min(Bars.Length, Shift + Count) : Bars.Length;
            int BestShift = Shift;

            var Comparison = MqlChartBar.GetComparisonFunction(Type);

            // Only a strictly negative comparison replaces the best bar, so ties keep the lower
            // index; if Shift is at or past the end, nothing is compared and Shift itself is
            // returned.
            for (int Index = Shift + 1; Index < StopShift; Index++)
                if (Comparison(Bars[Index], Bars[BestShift]) < 0)
                    BestShift = Index;

            return BestShift;
        }

        public override double iMA(params object[] p)
        {
            // Builds a moving average of the chosen price over all bars and caches the series
            // under every argument except Shift.
            FunctionParameters FP = Parameters(p);

            string Symbol = FP.Next(string.Empty);
            var Timeframe = FP.Next(ENUM_TIMEFRAMES.PERIOD_CURRENT);
            int Period = FP.Next(0);
            int MAShift = FP.Next(0);
            var Method = FP.Next(ENUM_MA_METHOD.MODE_SMA);
            var Price = FP.Next(ENUM_APPLIED_PRICE.PRICE_CLOSE);
            int Shift = FP.Next(0);

            string ParametersText = "iMA " + Symbol + " " + Timeframe.ToString() + " " + Period.ToString() + " " + MAShift.ToString() + " " + Method.ToString() + " " + Price.ToString();
            Dictionary<int, double> Values = Wrapper.GetCaclulationCache(ParametersText);

            // A Period of 0 skips the computation entirely.
            if (Values.Count == 0 && Period != 0)
            {
                MqlChart Chart = Wrapper.GetChart(Symbol, Timeframe);

                MovingAverage Calculator = new MovingAverage(Period, Method.FromMqlMethod());

                int Count = Chart.Bars.Length;
                for (int Index = 0; Index < Count; Index++)
                {
                    int ChartIndex = Count - Index - 1;

                    double Value = Chart.Bars[ChartIndex].GetValue(Price);
                    Calculator.Add(Value);

                    // Every bar gets an entry, including those fed before Period values have been
                    // added. MAShift moves values toward lower keys: with MAShift 2, the output at
                    // ChartIndex 5 is stored under key 3.
                    Values[ChartIndex - MAShift] = Calculator.Output;
                }
            }

            return Values.GetValue(Shift, 0.0);
        }

        public override double iMACD(params object[] p)
        {
            // Computes the MACD main line as fast EMA minus slow EMA, and the signal line as a
            // simple average of that difference.
            FunctionParameters FP = Parameters(p);

            string Symbol = FP.Next(string.Empty);
            var Timeframe = FP.Next(ENUM_TIMEFRAMES.PERIOD_CURRENT);
            int FastEMAPeriod = FP.Next(0);
            int SlowEMAPeriod = FP.Next(0);
            int SignalSMAPeriod = FP.Next(0);
            var Price = FP.Next(ENUM_APPLIED_PRICE.PRICE_CLOSE);
            var Mode = FP.Next(ENUM_INDICATOR_LINES.MODE_MAIN);
            int Shift = FP.Next(0);

            string ParametersText = "iMACD " + Symbol + " " + Timeframe.ToString() + " " + FastEMAPeriod.ToString() + " " + SlowEMAPeriod.ToString() + " " + SignalSMAPeriod.ToString() + " "
                                          + Price.ToString() + " " + Mode.ToString();
            Dictionary<int, double> Values = Wrapper.GetCaclulationCache(ParametersText);

            // Both EMA periods must be nonzero; SignalSMAPeriod is not checked here.
            if (Values.Count == 0 && FastEMAPeriod != 0 && SlowEMAPeriod != 0)
            {
                MqlChart Chart = Wrapper.GetChart(Symbol, Timeframe);

                MovingAverage FastEma = new MovingAverage(FastEMAPeriod, MovingAverage.Methods.Exponential);
                MovingAverage SlowEma = new MovingAverage(SlowEMAPeriod, MovingAverage.Methods.Exponential);
                MovingAverage SignalSma = new MovingAverage(SignalSMAPeriod, MovingAverage.Methods.Simple);

                int Count = Chart.Bars.Length;
                for (int Index = 0; Index < Count; Index++)
                {
                    int ChartIndex = Count - Index - 1;

                    double Value = Chart.Bars[ChartIndex].GetValue(Price);
                    FastEma.Add(Value);
                    SlowEma.Add(Value);

                    double Line = FastEma.Output - SlowEma.Output;
                    // The signal average is fed on every bar, including the bars before any output
                    // is stored.
                    SignalSma.Add(Line);

                    // The first max(FastEMAPeriod, SlowEMAPeriod) bars fed get no entry; with 12
                    // and 26, entries start at Index 26, which is ChartIndex Count-27.
                    if (Index >= FastEMAPeriod && Index >= SlowEMAPeriod)
                    {
                        double Result = Line;
                        // Any mode other than MODE_SIGNAL yields the main line, since Result
                        // starts as Line.
                        switch (Mode)
                        {
                            case ENUM_INDICATOR_LINES.MODE_MAIN:
                                Result = Line;
                                break;

                            case ENUM_INDICATOR_LINES.MODE_SIGNAL:
                                Result = SignalSma.Output;
                                break;
                        }

                        Values[ChartIndex] = Result;
                    }
                }
            }

            return Values.GetValue(Shift, 0.0);
        }

        public override double iMAOnArray(params object[] p)
        {
            // Moving average over a caller-supplied array wrapped by MqlArrayWrapper, where index
            // 0 plays the role of shift 0 and is fed last.
            FunctionParameters FP = Parameters(p);

            object array = FP.Next<object>(null);
            int total = FP.Next(0);
            int period = FP.Next(0);
            int ma_shift = FP.Next(0);
            var ma_method = FP.Next(ENUM_MA_METHOD.MODE_SMA);
            int shift = FP.Next(0);

            MqlArrayWrapper Array = new MqlArrayWrapper(array);

            // The key uses the hash code of the wrapped data in place of a symbol and timeframe.
            // The total argument appears only in the key, while the loop runs over Array.Count.
            string ParametersText = "iMAOnArray " + Array.Data.GetHashCode().ToString() + " " + total.ToString() + " " + period.ToString() + " " + ma_shift.ToString() + " " + ma_method.ToString();
            Dictionary<int, double> Values = Wrapper.GetCaclulationCache(ParametersText);

            if (Values.Count == 0 && period != 0)
            {
                MovingAverage Calculator = new MovingAverage(period, ma_method.FromMqlMethod());

                int Count = Array.Count;
                for (int Index = 0; Index < Count; Index++)
                {
                    int ChartIndex = Count - Index - 1;

                    double Value = (double)Array[ChartIndex];
                    Calculator.Add(Value);

                    // The first period values fed are skipped, so before ma_shift is applied, the
                    // first key filled is Count-1-period.
                    if (Index < period)
                        continue;

                    Values[ChartIndex - ma_shift] = Calculator.Output;
                }
            }

            return Values.GetValue(shift, 0.0);
        }

        public override double iMomentum(params object[] p)
        {
            // Computes momentum as the ratio of each bar's price to the price Period bars before
            // it, scaled to 100.
            FunctionParameters FP = Parameters(p);

            string Symbol = FP.Next(string.Empty);
            var Timeframe = FP.Next(ENUM_TIMEFRAMES.PERIOD_CURRENT);
            int Period = FP.Next(0);
            var Price = FP.Next(ENUM_APPLIED_PRICE.PRICE_CLOSE);
            int Shift = FP.Next(0);

            string ParametersText = "iMomentum " + Symbol + " " + Timeframe.ToString() + " " + Period.ToString() + " " + Price.ToString();
            Dictionary<int, double> Values = Wrapper.GetCaclulationCache(ParametersText);

            if (Values.Count == 0 && Period != 0)
            {
                MqlChart Chart = Wrapper.GetChart(Symbol, Timeframe);

                int Count = Chart.Bars.Length;
                for (int Index = 0; Index < Count; Index++)
                {
                    int ChartIndex = Count - Index - 1;

                    // Skipping Index below Period keeps ChartIndex + Period inside the array; at
                    // Index = Period it equals Count-1.
                    if (Index < Period)
                        continue;

                    // The higher index was fed Period steps earlier; for example, 1.10 now against
                    // 1.00 then gives 110.
                    Values[ChartIndex] = 100 * Chart.Bars[ChartIndex].GetValue(Price) / Chart.Bars[ChartIndex + Period].GetValue(Price);
                }
            }

            return Values.GetValue(Shift, 0.0);
        }

        public override double iOpen(params object[] p)
        {
            // Reads the open of the bar at Shift directly, returning 0 when no bar is found.
            FunctionParameters FP = Parameters(p);

            string Symbol = FP.Next(string.Empty);
            var Timeframe = FP.Next(ENUM_TIMEFRAMES.PERIOD_CURRENT);
            int Shift = FP.Next(0);

            MqlChart Chart = Wrapper.GetChart(Symbol, Timeframe);

            MqlChartBar Bar = Chart.Bars.GetAtOrDefault(Shift, null);

            return Bar == null ? 0 : Bar.Open;
        }

        public override double iRSI(params object[] p)
        {
            // Computes RSI from simple averages of per-bar gains and losses over Period.
            FunctionParameters FP = Parameters(p);

            string Symbol = FP.Next(string.Empty);
            var Timeframe = FP.Next(ENUM_TIMEFRAMES.PERIOD_CURRENT);
            int Period = FP.Next(0);
            var Price = FP.Next(ENUM_APPLIED_PRICE.PRICE_CLOSE);
            int Shift = FP.Next(0);

            string ParametersText = "iRSI " + Symbol + " " + Timeframe.ToString() + " " + Period.ToString() + " " + Price.ToString();
            Dictionary<int, double> Values = Wrapper.GetCaclulationCache(ParametersText);

            if (Values.Count == 0 && Period != 0)
            {
                MqlChart Chart = Wrapper.GetChart(Symbol, Timeframe);

                MovingAverage Gains = new MovingAverage(Period, MovingAverage.Methods.Simple);
                MovingAverage Losses = new MovingAverage(Period, MovingAverage.Methods.Simple);

                int Count = Chart.Bars.Length;
                // Starts at Index 1 because each step also reads the bar at ChartIndex + 1; the
                // first pair compared is indexes Count-2 and Count-1.
                for (int Index = 1; Index < Count; Index++)
                {
                    int ChartIndex = Count - Index - 1;

                    double Value = Chart.Bars[ChartIndex].GetValue(Price);
                    double Value2 = Chart.Bars[ChartIndex + 1].GetValue(Price);
                    double Change = Value - Value2;

                    // Each average receives 0 when the change goes the other way, so both are fed
                    // on every step and stay in step.
                    Gains.Add(Change > 0 ? Change : 0);
                    Losses.Add(Change < 0 ? -Change : 0);

                    // With an average gain of 0.3 and an average loss of 0.1 this gives 100 -
                    // 100/4 = 75; a zero average loss gives 100.
                    double Value4 = Losses.Output != 0 ? 100 - (100 / (1 + Gains.Output / Losses.Output)) : 100;

                    // The first entry is written at Index = Period, after Period changes have been
                    // fed.
                    if (Index < Period)
                        continue;

                    Values[ChartIndex] = Value4;
                }
            }

            return Values.GetValue(Shift, 0.0);
        }

        public override double iStdDev(params object[] p)
        {
            // Computes a rolling standard deviation of the chosen price through StandardDeviation,
            // using the period and method given.
            FunctionParameters FP = Parameters(p);

            string Symbol = FP.Next(string.Empty);
            var Timeframe = FP.Next(ENUM_TIMEFRAMES.PERIOD_CURRENT);
            int MA_Period = FP.Next(0);
            int MA_Shift = FP.Next(0);
            var MA_Method = FP.Next(ENUM_MA_METHOD.MODE_SMA);
            var Price = FP.Next(ENUM_APPLIED_PRICE.PRICE_CLOSE);
            int Shift = FP.Next(0);

            string ParametersText = "iStdDev " + Symbol + " " + Timeframe.ToString() + " " + MA_Period.ToString() + " " + MA_Shift.ToString() + " " + MA_Method.ToString() + " " + Price.ToString();
            Dictionary<int, double> Values = Wrapper.GetCaclulationCache(ParametersText);

            if (Values.Count == 0 && MA_Period != 0)
            {
                MqlChart Chart = Wrapper.GetChart(Symbol, Timeframe);

                StandardDeviation Calculator = new StandardDeviation(MA_Period, MA_Method.FromMqlMethod());

                int Count = Chart.Bars.Length;
                for (int Index = 0; Index < Count; Index++)
                {
                    int ChartIndex = Count - Index - 1;

                    double Value = Chart.Bars[ChartIndex].GetValue(Price);
                    Calculator.Add(Value);

                    // The first MA_Period bars fed get no entry, and MA_Shift then moves each
                    // stored value toward lower keys, as in iMA.
                    if (Index < MA_Period)
                        continue;

                    Values[ChartIndex - MA_Shift] = Calculator.Output;
                }
            }

            return Values.GetValue(Shift, 0.0);
        }

        public override double iStdDevOnArray(params object[] p)
        {
            // Works like iMAOnArray but feeds StandardDeviation, with the same hash-based key and
            // the same skipping of the first ma_period values.
            FunctionParameters FP = Parameters(p);

            object array = FP.Next<object>(null);
            int total = FP.Next(0);
            int ma_period = FP.Next(0);
            int ma_shift = FP.Next(0);
            var ma_method = FP.Next(ENUM_MA_METHOD.MODE_SMA);
            int shift = FP.Next(0);

            MqlArrayWrapper Array = new MqlArrayWrapper(array);

            string ParametersText = "iStdDevOnArray " + Array.Data.GetHashCode().ToString() + " " + total.ToString() + " " + ma_period.ToString() + " " + ma_shift.ToString() + " " + ma_method.ToString();
            Dictionary<int, double> Values = Wrapper.GetCaclulationCache(ParametersText);

            if (Values.Count == 0 && ma_period != 0)
            {
                StandardDeviation Calculator = new StandardDeviation(ma_period, ma_method.FromMqlMethod());

                int Count = Array.Count;
                for (int Index = 0; Index < Count; Index++)
                {
                    int ChartIndex = Count - Index - 1;

                    double Value = (double)Array[ChartIndex];
                    Calculator.Add(Value);

                    if (Index < ma_period)
                        continue;

                    Values[ChartIndex - ma_shift] = Calculator.Output;
                }
            }

            return Values.GetValue(shift, 0.0);
        }

        public override double iStochastic(params object[] p)
        {
            // Raw %K over KPeriod is smoothed by a Slowing-period average to form the main line,
            // which a DPeriod average then smooths again for the signal line.
            FunctionParameters FP = Parameters(p);

            string Symbol = FP.Next(string.Empty);
            var Timeframe = FP.Next(ENUM_TIMEFRAMES.PERIOD_CURRENT);
            int KPeriod = FP.Next(0);
            int DPeriod = FP.Next(0);
            int Slowing = FP.Next(0);
            var MAMethod = FP.Next(ENUM_MA_METHOD.MODE_SMA);
            int Price = FP.Next(0);
            var Mode = FP.Next(ENUM_INDICATOR_LINES.MODE_MAIN);
            int Shift = FP.Next(0);

            string ParametersText = "iStochastic " + Symbol + " " + Timeframe.ToString() + " " + KPeriod.ToString() + " " + DPeriod.ToString() + " " + Slowing.ToString() + " " + MAMethod.ToString()
                                          + " " + Price.ToString() + " " + Mode.ToString();

            Dictionary<int, double> Values = Wrapper.GetCaclulationCache(ParametersText);

            // Unlike the other cached indicators here, no period is checked for zero before
            // building.
            if (Values.Count == 0)
            {
                MqlChart Chart = Wrapper.GetChart(Symbol, Timeframe);

                int Count = Chart.Bars.Length;
                MovingMinMax Lows = new MovingMinMax(KPeriod);
                MovingMinMax Highs = new MovingMinMax(KPeriod);
                MovingAverage Slow = new MovingAverage(Slowing, MAMethod.FromMqlMethod());
                MovingAverage Signal = new MovingAverage(DPeriod, MAMethod.FromMqlMethod());

                for (int Index = 0; Index < Count; Index++)
                {
                    int ChartIndex = Count - Index - 1;

                    MqlChartBar Bar = Chart.Bars[ChartIndex];

                    double Low = Bar.Low;
                    double High = Bar.High;

                    // Price 1 builds the range from closes only; any other value uses lows and
                    // highs.
                    if (Price == 1)
                    {
                        Low = Bar.Close;
                        High = Bar.Close;
                    }

                    Lows.Add(Low);
                    Highs.Add(High);

                    // The close's position within the KPeriod range, as a percentage. For example,
                    // with a low of 1.00, a high of 1.20 and a close of 1.15, the result is 75.
                    // A flat range gives 100, since the close then sits at the high.
                    double Value = Highs.Max - Lows.Min != 0 ? (Bar.Close - Lows.Min) / (Highs.Max - Lows.Min) * 100 : 100;
                    // Value is replaced by the smoothed output, which is both the main line and
                    // the input to Signal.
                    Slow.Add(Value);
                    Value = Slow.Output;

                    Signal.Add(Value);

                    // Every bar is stored, with no warm-up skipped; modes other than MODE_MAIN and
                    // MODE_SIGNAL store nothing.
                    switch (Mode)
                    {
                        case ENUM_INDICATOR_LINES.MODE_MAIN:
                            Values[ChartIndex] = Value;
                            break;

                        case ENUM_INDICATOR_LINES.MODE_SIGNAL:
                            Values[ChartIndex] = Signal.Output;
                            break;
                    }
                }
            }

            return Values.GetValue(Shift, 0.0);
        }

        public override long iTime(params object[] p)
        {
            FunctionParameters FP = Parameters(p);

            string Symbol = FP.Next(string.Empty);
            var Timeframe = FP.Next(ENUM_TIMEFRAMES.PERIOD_CURRENT);
            int Shift = FP.Next(0);

            MqlChart Chart = Wrapper.GetChart(Symbol, Timeframe);

            MqlChartBar Bar = Chart.Bars.GetAtOrDefault(Shift, null);

            // The bar's Time goes through ToMqlDateTime; 0 is returned when no bar is found at
            // Shift.
            return Bar == null ? 0 : Bar.Time.ToMqlDateTime();
        }

        public override long iVolume(params object[] p)
        {
            FunctionParameters FP = Parameters(p);

            string Symbol = FP.Next(string.Empty);
            var Timeframe = FP.Next(ENUM_TIMEFRAMES.PERIOD_CURRENT);
            int Shift = FP.Next(0);

            MqlChart Chart = Wrapper.GetChart(Symbol, Timeframe);

            MqlChartBar Bar = Chart.Bars.GetAtOrDefault(Shift, null);

            // Returns the bar's TickVolume, or 0 when no bar is found at Shift.
            return Bar == null ? 0 : Bar.TickVolume;
        }

        public override double iWPR(params object[] p)
        {
            // Computes Williams' percent range from rolling highs and lows over Period bars.
            FunctionParameters FP = Parameters(p);

            string Symbol = FP.Next(string.Empty);
            var Timeframe = FP.Next(ENUM_TIMEFRAMES.PERIOD_CURRENT);
            int Period = FP.Next(0);
            int Shift = FP.Next(0);

            string ParametersText = "iWPR " + Symbol + " " + Timeframe.ToString() + " " + Period.ToString();
            Dictionary<int, double> Values = Wrapper.GetCaclulationCache(ParametersText);

            if (Values.Count == 0 && Period != 0)
            {
                MqlChart Chart = Wrapper.GetChart(Symbol, Timeframe);

                MovingMinMax Lows = new MovingMinMax(Period);
                MovingMinMax Highs = new MovingMinMax(Period);

                int Count = Chart.Bars.Length;
                for (int Index = 0; Index < Count; Index++)
                {
                    int ChartIndex = Count - Index - 1;

                    MqlChartBar Bar = Chart.Bars[ChartIndex];

                    Lows.Add(Bar.Low);
                    Highs.Add(Bar.High);

                    // Runs from -100 at the window low to 0 at the high; for example, a high of
                    // 1.20, a low of 1.00 and a close of 1.15 give -25. A flat window yields
                    // Int32.MaxValue instead.
                    double Value = Highs.Max - Lows.Min != 0 ? -100 * (Highs.Max - Bar.Close) / (Highs.Max - Lows.Min) : Int32.MaxValue;

                    if (Index < Period)
                        continue;

                    Values[ChartIndex] = Value;
                }
            }

            // Int32.MaxValue is also the default here, so a bar with no entry and a flat window
            // return the same value.
            return Values.GetValue(Shift, Int32.MaxValue);
        }

        // Math.
        public override double MathAbs(params object[] p)
        {
            // Each math function reads its arguments in order with 0.0 as the default, so an
            // omitted argument behaves as 0.
            FunctionParameters FP = Parameters(p);

            double x = FP.Next(0.0);

            return Math.Abs(x);
        }

        public override double MathArccos(params object[] p)
        {
            FunctionParameters FP = Parameters(p);

            double x = FP.Next(0.0);

            // Math.Acos returns NaN for inputs outside -1 to 1.
            return Math.Acos(x);
        }

        public override double MathArcsin(params object[] p)
        {
            FunctionParameters FP = Parameters(p);

            double x = FP.Next(0.0);

            // Math.Asin returns NaN for inputs outside -1 to 1.
            return Math.Asin(x);
        }

        public override double MathArctan(params object[] p)
        {
            FunctionParameters FP = Parameters(p);

            double x = FP.Next(0.0);

            return Math.Atan(x);
        }

        public override double MathCeil(params object[] p)
        {
            FunctionParameters FP = Parameters(p);

            double x = FP.Next(0.0);

            return Math.Ceiling(x);
        }

        public override double MathCos(params object[] p)
        {
            FunctionParameters FP = Parameters(p);

            double value = FP.Next(0.0);

            return Math.Cos(value);
        }

        public override double MathExp(params object[] p)
        {
            FunctionParameters FP = Parameters(p);

            double d = FP.Next(0.0);

            return Math.Exp(d);
        }

        public override double MathFloor(params object[] p)
        {
            FunctionParameters FP = Parameters(p);

            double x = FP.Next(0.0);

            return Math.Floor(x);
        }

        public override bool MathIsValidNumber(params object[] p)
        {
            FunctionParameters FP = Parameters(p);

            // Infinity of either sign and NaN are rejected; every finite double, including 0, is
            // valid.
            double d = FP.Next(0.0);

            if (Double.IsInfinity(d))
                return false;
            if (Double.IsNaN(d))
                return false;

            return true;
        }

        public override double MathLog(params object[] p)
        {
            FunctionParameters FP = Parameters(p);

            double d = FP.Next(0.0);

            // Math.Log returns negative infinity for 0 and NaN for negative input.
            return Math.Log(d);
        }

        public override double MathLog10(params object[] p)
        {
            FunctionParameters FP = Parameters(p);

            double x = FP.Next(0.0);

            // Math.Log10 returns negative infinity for 0 and NaN for negative input.
            return Math.Log10(x);
        }

        public override double MathMax(params object[] p)
        {
            FunctionParameters FP = Parameters(p);

            double value1 = FP.Next(0.0);
            double value2 = FP.Next(0.0);

            // If either argument is NaN, Math.Max returns NaN.
            return Math.Max(value1, value2);
        }

        public override double MathMin(params object[] p)
        {
            FunctionParameters FP = Parameters(p);

            double value1 = FP.Next(0.0);
            double value2 = FP.Next(0.0);

            return Math.Min(value1, value2);
        }

        public override double MathMod(params object[] p)
        {
            FunctionParameters FP = Parameters(p);

            double value1 = FP.Next(0.0);
            double value2 = FP.Next(0.0);

            // The C# remainder keeps the sign of value1, so -7 % 3 gives -1; a value2 of 0 gives
            // NaN rather than throwing.
            return value1 % value2;
        }
    }
}
