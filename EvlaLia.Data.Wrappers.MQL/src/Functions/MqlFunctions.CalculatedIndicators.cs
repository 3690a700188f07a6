/*
 * Computes indicator values from a symbol's chart bars or from an array the caller passes in. Each
 * indicator reads its arguments in order from a FunctionParameters reader, creates running
 * calculators, and captures them in a lambda. It hands that lambda to CalculateOnChart or
 * CalculateOnArray, which feed it bars or elements from the oldest to the newest. Results that are
 * not null are stored in a cache keyed by the parameters text, under MQL-style indices where 0 is
 * the newest, and the requested shift is then read back from that cache. The lambda's state is
 * created afresh on every call but only runs when the cache is empty. The Alligator and Gator
 * functions share their per-line caches through AlligatorLine.
 */
using EvlaLia.Analysis.Calculators;
using EvlaLia.Data.Wrappers.MQL.Chart;
using EvlaLia.Data.Wrappers.MQL.Functions.Parameters;
using EvlaLia.Data.Wrappers.MQL.Types;
using System;
using System.Collections.Generic;

namespace EvlaLia.Data.Wrappers.MQL.Functions
{
    public partial class MqlFunctions : MqlFunctionsDeclarations
    {
        // Indicators on chart bars.
        public override double iAC(params object[] p)
        {
            // Arguments are read by position, so the order of the Next calls must match the MQL
            // argument order; each Next supplies the given default for a missing argument.
            FunctionParameters FP = Parameters(p);

            // The symbol and timeframe are passed to Wrapper.GetChart and make up the cache key,
            // so different ones keep separate caches.
            string Symbol = FP.Next(string.Empty);
            var Timeframe = FP.Next(ENUM_TIMEFRAMES.PERIOD_CURRENT);
            int Shift = FP.Next(0);

            // The accelerator is the awesome oscillator minus its own 5-bar simple average.
            MovingAverage Fast = new MovingAverage(5, MovingAverage.Methods.Simple);
            // The 34-bar average decides the warm-up, because the awesome oscillator depends on
            // it.
            MovingAverage Slow = new MovingAverage(34, MovingAverage.Methods.Simple);
            // The signal average takes the awesome oscillator values, so its own warm-up only
            // begins once the slow average is full.
            MovingAverage Signal = new MovingAverage(5, MovingAverage.Methods.Simple);
            // Counts every bar fed to the lambda, starting at 0 for the oldest one.
            int Index = 0;

            // The key holds only the symbol and timeframe, because all periods here are fixed.
            return CalculateOnChart("iAC " + Symbol + " " + Timeframe.ToString(), Symbol, Timeframe, 0, Bar =>
            {
                Fast.Add((Bar.High + Bar.Low) / 2);
                Slow.Add((Bar.High + Bar.Low) / 2);
                // The awesome oscillator for this bar is computed the same way as in iAO.
                double AO = Fast.Output - Slow.Output;
                Signal.Add(AO);
                // Example: an awesome oscillator of 0.004 with a 5-bar signal average of 0.003
                // gives 0.001.
                double Value = AO - Signal.Output;
                // 34 bars fill the slow average and 4 more the signal average.
                return Index++ < 33 + 4 ? null : Value;
            }).GetValue(Shift, 0.0);
        }

        /// <summary>
        /// Accumulation/distribution: a running total over every bar from the oldest one, with no
        /// warm-up.
        /// </summary>
        public override double iAD(params object[] p)
        {
            FunctionParameters FP = Parameters(p);

            string Symbol = FP.Next(string.Empty);
            var Timeframe = FP.Next(ENUM_TIMEFRAMES.PERIOD_CURRENT);
            int Shift = FP.Next(0);

            // The running total, shared across all the lambda's calls; it is stored for every bar,
            // so the newest key holds the full sum.
            double Sum = 0;

            return CalculateOnChart("iAD " + Symbol + " " + Timeframe.ToString(), Symbol, Timeframe, 0, Bar =>
            {
                // Each bar adds its volume weighted by where the close lies in the range: +1 at
                // the high, -1 at the low. A flat bar adds nothing.
                if (Bar.High != Bar.Low)
                    Sum += ((Bar.Close - Bar.Low) - (Bar.High - Bar.Close)) / (Bar.High - Bar.Low) * Bar.Volume;
                // Example: high 10, low 6, close 9, volume 100 gives (3 - 1) / 4 * 100 = +50 added
                // to the sum.
                return Sum;
            }).GetValue(Shift, 0.0);
        }

        /// <summary>
        /// Awesome oscillator on the median price, with both periods fixed.
        /// </summary>
        public override double iAO(params object[] p)
        {
            FunctionParameters FP = Parameters(p);

            string Symbol = FP.Next(string.Empty);
            var Timeframe = FP.Next(ENUM_TIMEFRAMES.PERIOD_CURRENT);
            int Shift = FP.Next(0);

            MovingAverage Fast = new MovingAverage(5, MovingAverage.Methods.Simple);
            MovingAverage Slow = new MovingAverage(34, MovingAverage.Methods.Simple);
            // Post-increment means Index values 0 to 32 return null, so the 34th bar is the first
            // one stored, when the 34-bar average is first full.
            int Index = 0;

            return CalculateOnChart("iAO " + Symbol + " " + Timeframe.ToString(), Symbol, Timeframe, 0, Bar =>
            {
                // 5-bar minus 34-bar simple average of the median price.
                Fast.Add((Bar.High + Bar.Low) / 2);
                Slow.Add((Bar.High + Bar.Low) / 2);
                double Value = Fast.Output - Slow.Output;
                // Before this point the slow average has fewer than 34 inputs, so those bars are
                // left out of the cache.
                return Index++ < 33 ? null : Value;
            }).GetValue(Shift, 0.0);
        }

        /// <summary>
        /// All three lines are read at the same Shift, and each line carries its own forward shift
        /// in its cache keys.
        /// </summary>
        public override double iAlligator(params object[] p)
        {
            FunctionParameters FP = Parameters(p);

            string Symbol = FP.Next(string.Empty);
            var Timeframe = FP.Next(ENUM_TIMEFRAMES.PERIOD_CURRENT);
            int JawPeriod = FP.Next(0);
            int JawShift = FP.Next(0);
            int TeethPeriod = FP.Next(0);
            int TeethShift = FP.Next(0);
            int LipsPeriod = FP.Next(0);
            int LipsShift = FP.Next(0);
            var Method = FP.Next(ENUM_MA_METHOD.MODE_SMMA);
            var Price = FP.Next(ENUM_APPLIED_PRICE.PRICE_MEDIAN);
            var Mode = FP.Next(ENUM_INDICATOR_LINES.MODE_SIGNAL);
            // Any other mode falls through to 0.0.
            int Shift = FP.Next(0);

            // Mode 1 is the jaw, 2 the teeth and 3 the lips.
            switch (Mode)
            {
                case ENUM_INDICATOR_LINES.MODE_SIGNAL:
                    // Each call goes through AlligatorLine, whose cache key includes the period
                    // and shift, so iGator reuses the same cached lines.
                    return AlligatorLine(Symbol, Timeframe, JawPeriod, JawShift, Method, Price).GetValue(Shift, 0.0);
                case ENUM_INDICATOR_LINES.MODE_MINUSDI:
                    return AlligatorLine(Symbol, Timeframe, TeethPeriod, TeethShift, Method, Price).GetValue(Shift, 0.0);
                case ENUM_INDICATOR_LINES.MODE_GATORLIPS:
                    return AlligatorLine(Symbol, Timeframe, LipsPeriod, LipsShift, Method, Price).GetValue(Shift, 0.0);
            }

            // Returned for any mode other than the three handled above.
            return 0.0;
        }

        /// <summary>
        /// Market facilitation index, computed bar by bar with no history and no warm-up.
        /// </summary>
        public override double iBWMFI(params object[] p)
        {
            FunctionParameters FP = Parameters(p);

            string Symbol = FP.Next(string.Empty);
            var Timeframe = FP.Next(ENUM_TIMEFRAMES.PERIOD_CURRENT);
            // Example: high 1.2050, low 1.2000 and volume 50 give 0.005 / 50 = 0.0001.
            int Shift = FP.Next(0);

            // The bar's range per unit of volume; a bar without volume gives 0.
            return CalculateOnChart("iBWMFI " + Symbol + " " + Timeframe.ToString(), Symbol, Timeframe, 0,
                Bar => Bar.Volume != 0 ? (Bar.High - Bar.Low) / Bar.Volume : 0).GetValue(Shift, 0.0);
        }

        /// <summary>
        /// DeMarker: the average of upward high moves divided by the sum of the upward and downward
        /// averages, in the range 0 to 1.
        /// </summary>
        public override double iDeMarker(params object[] p)
        {
            FunctionParameters FP = Parameters(p);

            string Symbol = FP.Next(string.Empty);
            var Timeframe = FP.Next(ENUM_TIMEFRAMES.PERIOD_CURRENT);
            int Period = FP.Next(0);
            int Shift = FP.Next(0);

            // A zero period would make the averages and the warm-up meaningless, so 0.0 is
            // returned without touching the cache.
            if (Period == 0)
                return 0.0;

            MovingAverage Max = new MovingAverage(Period, MovingAverage.Methods.Simple);
            MovingAverage Min = new MovingAverage(Period, MovingAverage.Methods.Simple);
            // Holds the bar before the current one. The oldest bar only seeds it, because it has
            // no predecessor.
            MqlChartBar Previous = null;
            // Counts the bar-to-bar differences, not the bars.
            int Index = 0;

            return CalculateOnChart("iDeMarker " + Symbol + " " + Timeframe.ToString() + " " + Period.ToString(), Symbol, Timeframe, 0, Bar =>
            {
                if (Previous == null)
                {
                    Previous = Bar;
                    return null;
                }

                // A higher high counts toward DeMax and a lower low toward DeMin.
                Max.Add(Math.Max(Bar.High - Previous.High, 0));
                // Example: a high going from 1.20 to 1.50 adds 0.30 to DeMax, and since the low
                // did not fall, 0 is added to DeMin.
                Min.Add(Math.Max(Previous.Low - Bar.Low, 0));
                Previous = Bar;
                double Sum = Max.Output + Min.Output;
                // Both inputs are never negative, so Sum is 0 only when nothing moved over the
                // window; that case gives 0 rather than a division by zero.
                double Value = Sum != 0 ? Max.Output / Sum : 0;
                // Pre-increment: with Period 14, differences 1 to 13 give null, and the 14th
                // difference, which is the 15th bar, is the first stored.
                return ++Index < Period ? null : Value;
            }).GetValue(Shift, 0.0);
        }

        /// <summary>
        /// Envelopes around a moving average of the chosen price. The MA shift moves the whole
        /// line, and Mode chooses the upper band, the lower band or the average.
        /// </summary>
        public override double iEnvelopes(params object[] p)
        {
            FunctionParameters FP = Parameters(p);

            string Symbol = FP.Next(string.Empty);
            var Timeframe = FP.Next(ENUM_TIMEFRAMES.PERIOD_CURRENT);
            int Period = FP.Next(0);
            var Method = FP.Next(ENUM_MA_METHOD.MODE_SMA);
            int MAShift = FP.Next(0);
            var Price = FP.Next(ENUM_APPLIED_PRICE.PRICE_CLOSE);
            double Deviation = FP.Next(0.0);
            var Mode = FP.Next(ENUM_INDICATOR_LINES.MODE_MAIN);
            int Shift = FP.Next(0);

            // A zero period returns 0.0 before any calculator or cache is created.
            if (Period == 0)
                return 0.0;

            // FromMqlMethod maps the MQL method constant onto the calculator's own method.
            MovingAverage Calculator = new MovingAverage(Period, Method.FromMqlMethod());

            // Every parameter, Mode included, is in the key, so each band and each shift is cached
            // separately.
            string ParametersText = "iEnvelopes " + Symbol + " " + Timeframe.ToString() + " " + Period.ToString() + " " + Method.ToString() + " " + MAShift.ToString() + " " + Price.ToString() + " " + Deviation.ToString() + " " + Mode.ToString();
            // MAShift goes in as lineShift. With MAShift 3, the value computed on bar 10 is stored
            // under key 7.
            return CalculateOnChart(ParametersText, Symbol, Timeframe, MAShift, Bar =>
            {
                Calculator.Add(Bar.GetValue(Price));
                // No warm-up: every bar is stored, including those computed before the average has
                // Period inputs.
                return Envelope(Calculator.Output, Deviation, Mode);
            }).GetValue(Shift, 0.0);
        }

        /// <summary>
        /// Reads the three Alligator lines and returns the gap between two of them at the requested
        /// shift.
        /// </summary>
        public override double iGator(params object[] p)
        {
            FunctionParameters FP = Parameters(p);

            string Symbol = FP.Next(string.Empty);
            var Timeframe = FP.Next(ENUM_TIMEFRAMES.PERIOD_CURRENT);
            int JawPeriod = FP.Next(0);
            int JawShift = FP.Next(0);
            int TeethPeriod = FP.Next(0);
            int TeethShift = FP.Next(0);
            int LipsPeriod = FP.Next(0);
            int LipsShift = FP.Next(0);
            var Method = FP.Next(ENUM_MA_METHOD.MODE_SMMA);
            var Price = FP.Next(ENUM_APPLIED_PRICE.PRICE_MEDIAN);
            var Mode = FP.Next(ENUM_INDICATOR_LINES.MODE_SIGNAL);
            int Shift = FP.Next(0);

            Dictionary<int, double> Jaw = AlligatorLine(Symbol, Timeframe, JawPeriod, JawShift, Method, Price);
            Dictionary<int, double> Teeth = AlligatorLine(Symbol, Timeframe, TeethPeriod, TeethShift, Method, Price);
            // Each line comes from the shared Alligator cache, and a zero period gives an empty
            // dictionary, so its mode returns 0.0.
            Dictionary<int, double> Lips = AlligatorLine(Symbol, Timeframe, LipsPeriod, LipsShift, Method, Price);

            // The upper histogram (mode 1) is the distance between jaw and teeth, the lower one
            // (mode 2) the negative distance between teeth and lips.
            switch (Mode)
            {
                case ENUM_INDICATOR_LINES.MODE_SIGNAL:
                    // The lines have different forward shifts, so a key can exist in one
                    // dictionary and not another; a missing key on either side gives 0.0.
                    if (!Jaw.ContainsKey(Shift) || !Teeth.ContainsKey(Shift))
                        return 0.0;
                    // Example: a jaw of 1.30 and teeth of 1.25 give 0.05.
                    return Math.Abs(Jaw[Shift] - Teeth[Shift]);
                case ENUM_INDICATOR_LINES.MODE_MINUSDI:
                    if (!Teeth.ContainsKey(Shift) || !Lips.ContainsKey(Shift))
                        return 0.0;
                    // Example: teeth of 1.25 and lips of 1.27 give -0.02. The lower bar is always
                    // zero or negative.
                    return -Math.Abs(Teeth[Shift] - Lips[Shift]);
            }

            // Modes other than the two histograms give 0.0.
            return 0.0;
        }

        /// <summary>
        /// Money flow index on the typical price (high + low + close) / 3, in the range 0 to 100.
        /// </summary>
        public override double iMFI(params object[] p)
        {
            FunctionParameters FP = Parameters(p);

            string Symbol = FP.Next(string.Empty);
            var Timeframe = FP.Next(ENUM_TIMEFRAMES.PERIOD_CURRENT);
            int Period = FP.Next(0);
            int Shift = FP.Next(0);

            // A zero period returns 0.0 before the cache is touched.
            if (Period == 0)
                return 0.0;

            // Averages over the period keep the same ratio as the sums of money flow.
            MovingAverage Positive = new MovingAverage(Period, MovingAverage.Methods.Simple);
            MovingAverage Negative = new MovingAverage(Period, MovingAverage.Methods.Simple);
            // NaN marks that no bar has been seen yet.
            double PreviousPrice = double.NaN;
            int Index = 0;

            return CalculateOnChart("iMFI " + Symbol + " " + Timeframe.ToString() + " " + Period.ToString(), Symbol, Timeframe, 0, Bar =>
            {
                double Typical = (Bar.High + Bar.Low + Bar.Close) / 3;
                if (double.IsNaN(PreviousPrice))
                {
                    PreviousPrice = Typical;
                    // The oldest bar only sets the previous price, since its direction is unknown.
                    return null;
                }

                // Money flow counts as positive on a rising typical price and negative on a
                // falling one.
                double Flow = Typical * Bar.Volume;
                Positive.Add(Typical > PreviousPrice ? Flow : 0);
                // An unchanged typical price adds 0 to both averages.
                Negative.Add(Typical < PreviousPrice ? Flow : 0);
                PreviousPrice = Typical;
                // Example: a positive average of 30 and a negative one of 10 give a ratio of 3 and
                // 100 - 100 / 4 = 75. With no negative flow, the result is 100.
                double Value = Negative.Output != 0 ? 100 - 100 / (1 + Positive.Output / Negative.Output) : 100;
                // Pre-increment: the Period-th flow value, which is bar Period + 1, is the first
                // one stored.
                return ++Index < Period ? null : Value;
            }).GetValue(Shift, 0.0);
        }

        /// <summary>
        /// On-balance volume: a running volume total signed by the direction of the chosen price.
        /// </summary>
        public override double iOBV(params object[] p)
        {
            FunctionParameters FP = Parameters(p);

            string Symbol = FP.Next(string.Empty);
            var Timeframe = FP.Next(ENUM_TIMEFRAMES.PERIOD_CURRENT);
            var Price = FP.Next(ENUM_APPLIED_PRICE.PRICE_CLOSE);
            int Shift = FP.Next(0);

            // NaN marks the first bar. The 0 in PreviousPrice is never compared, because that
            // branch is taken first.
            double Sum = double.NaN;
            double PreviousPrice = 0;

            return CalculateOnChart("iOBV " + Symbol + " " + Timeframe.ToString() + " " + Price.ToString(), Symbol, Timeframe, 0, Bar =>
            {
                double Value = Bar.GetValue(Price);
                // The first bar starts at its own volume. Later bars add their volume on a rise
                // and subtract it on a fall.
                if (double.IsNaN(Sum))
                    Sum = Bar.Volume;
                else if (Value > PreviousPrice)
                    Sum += Bar.Volume;
                else if (Value < PreviousPrice)
                    Sum -= Bar.Volume;
                // An unchanged price leaves the sum as it is, but the new price still becomes the
                // reference.
                PreviousPrice = Value;
                return Sum;
            }).GetValue(Shift, 0.0);
        }

        /// <summary>
        /// Oscillator of moving average: the MACD line minus a simple average of itself.
        /// </summary>
        public override double iOsMA(params object[] p)
        {
            FunctionParameters FP = Parameters(p);

            string Symbol = FP.Next(string.Empty);
            var Timeframe = FP.Next(ENUM_TIMEFRAMES.PERIOD_CURRENT);
            int FastEMAPeriod = FP.Next(0);
            int SlowEMAPeriod = FP.Next(0);
            int SignalSMAPeriod = FP.Next(0);
            var Price = FP.Next(ENUM_APPLIED_PRICE.PRICE_CLOSE);
            int Shift = FP.Next(0);

            // Any zero period returns 0.0 before the cache is touched.
            if (FastEMAPeriod == 0 || SlowEMAPeriod == 0 || SignalSMAPeriod == 0)
                return 0.0;

            MovingAverage Calculator1 = new MovingAverage(FastEMAPeriod, MovingAverage.Methods.Exponential);
            MovingAverage Calculator2 = new MovingAverage(SlowEMAPeriod, MovingAverage.Methods.Exponential);
            MovingAverage Calculator3 = new MovingAverage(SignalSMAPeriod, MovingAverage.Methods.Simple);
            // Index counts bars from 0 for the oldest one.
            int Index = 0;

            // The key lists all three periods and the price, so each combination is cached
            // separately.
            string ParametersText = "iOsMA " + Symbol + " " + Timeframe.ToString() + " " + FastEMAPeriod.ToString() + " " + SlowEMAPeriod.ToString() + " " + SignalSMAPeriod.ToString() + " " + Price.ToString();
            return CalculateOnChart(ParametersText, Symbol, Timeframe, 0, Bar =>
            {
                double Value = Bar.GetValue(Price);
                Calculator1.Add(Value);
                Calculator2.Add(Value);

                // The MACD line minus its signal line, stored once both EMAs have their periods,
                // as iMACD does.
                double Line = Calculator1.Output - Calculator2.Output;
                Calculator3.Add(Line);
                double Result = Line - Calculator3.Output;
                int Current = Index++;
                // Current is 0-based. With periods 12 and 26, the first stored value is the 27th
                // bar, where Current is 26.
                return Current >= FastEMAPeriod && Current >= SlowEMAPeriod ? Result : null;
            }).GetValue(Shift, 0.0);
        }

        /// <summary>
        /// Relative vigor index: the smoothed close-minus-open over the smoothed high-minus-low,
        /// averaged over Period. Mode chooses the main line or its signal line.
        /// </summary>
        public override double iRVI(params object[] p)
        {
            FunctionParameters FP = Parameters(p);

            string Symbol = FP.Next(string.Empty);
            var Timeframe = FP.Next(ENUM_TIMEFRAMES.PERIOD_CURRENT);
            int Period = FP.Next(0);
            var Mode = FP.Next(ENUM_INDICATOR_LINES.MODE_MAIN);
            int Shift = FP.Next(0);

            // A zero period returns 0.0 before the cache is touched.
            if (Period == 0)
                return 0.0;

            MovingAverage Numerator = new MovingAverage(Period, MovingAverage.Methods.Simple);
            MovingAverage Denominator = new MovingAverage(Period, MovingAverage.Methods.Simple);
            // Keeps every bar seen so far, so that the four newest are available for the
            // weighting.
            List<MqlChartBar> Bars = new List<MqlChartBar>();
            // Keeps every main value, so that the signal can weight the four newest.
            List<double> Mains = new List<double>();

            return CalculateOnChart("iRVI " + Symbol + " " + Timeframe.ToString() + " " + Period.ToString() + " " + Mode.ToString(), Symbol, Timeframe, 0, Bar =>
            {
                // Close-minus-open and high-minus-low are each smoothed over four bars with
                // weights 1, 2, 2, 1 before averaging over the period.
                Bars.Add(Bar);
                // The four-bar weighting needs three earlier bars, so the first three bars only
                // fill the list.
                if (Bars.Count < 4)
                    return null;
                int Last = Bars.Count - 1;
                Numerator.Add(Weighted4(Bars[Last].Close - Bars[Last].Open, Bars[Last - 1].Close - Bars[Last - 1].Open, Bars[Last - 2].Close - Bars[Last - 2].Open, Bars[Last - 3].Close - Bars[Last - 3].Open));
                Denominator.Add(Weighted4(Bars[Last].High - Bars[Last].Low, Bars[Last - 1].High - Bars[Last - 1].Low, Bars[Last - 2].High - Bars[Last - 2].Low, Bars[Last - 3].High - Bars[Last - 3].Low));
                // With Period 10, the averages get their first input at bar 4 and their tenth at
                // bar 13, so bar 13 is the first main value returned.
                if (Bars.Count < Period + 3)
                    return null;

                double Main = Denominator.Output != 0 ? Numerator.Output / Denominator.Output : 0;
                // Added before the mode check, so the signal always sees every main value.
                Mains.Add(Main);
                // Any mode other than the signal returns the main line.
                if (Mode != ENUM_INDICATOR_LINES.MODE_SIGNAL)
                    return Main;

                // The signal line smooths the main line with the same 1, 2, 2, 1 weights.
                int Count = Mains.Count;
                // The signal needs four main values, so with Period 10 it first appears at bar 16.
                if (Count < 4)
                    return null;
                return Weighted4(Mains[Count - 1], Mains[Count - 2], Mains[Count - 3], Mains[Count - 4]);
            }).GetValue(Shift, 0.0);
        }

        /// <summary>
        /// Parabolic SAR: a trailing stop that moves toward the trend's extreme price, faster each
        /// time a new extreme is reached, and flips side when price crosses it.
        /// </summary>
        public override double iSAR(params object[] p)
        {
            FunctionParameters FP = Parameters(p);

            string Symbol = FP.Next(string.Empty);
            var Timeframe = FP.Next(ENUM_TIMEFRAMES.PERIOD_CURRENT);
            double Step = FP.Next(0.02);
            double Maximum = FP.Next(0.2);
            // Step and Maximum are both in the cache key, so each pair keeps its own cached
            // series.
            int Shift = FP.Next(0);

            MqlChartBar Previous = null;
            bool IsLong = true;
            double Sar = 0;
            double Extreme = 0;
            // The acceleration factor starts at Step and is reset to Step on every reversal.
            double Factor = Step;

            return CalculateOnChart("iSAR " + Symbol + " " + Timeframe.ToString() + " " + Step.ToString() + " " + Maximum.ToString(), Symbol, Timeframe, 0, Bar =>
            {
                // The first bar starts a rising trend below its low.
                if (Previous == null)
                {
                    Previous = Bar;
                    Sar = Bar.Low;
                    Extreme = Bar.High;
                    return null;
                }

                // Example: a stop of 1.00, an extreme of 1.10 and a factor of 0.02 move the stop
                // to 1.002 before it is clamped.
                Sar += Factor * (Extreme - Sar);
                if (IsLong)
                {
                    // The stop never rises above the previous low, and a low below it reverses
                    // the trend: the stop jumps to the extreme high.
                    Sar = Math.Min(Sar, Previous.Low);
                    if (Bar.Low < Sar)
                    {
                        IsLong = false;
                        Sar = Extreme;
                        Extreme = Bar.Low;
                        // After a reversal the stop sits at the old extreme high, and the current
                        // low becomes the new extreme.
                        Factor = Step;
                    }
                    else if (Bar.High > Extreme)
                    {
                        Extreme = Bar.High;
                        // The factor grows only on a new extreme, capped at Maximum: with 0.02 and
                        // 0.2, it reaches the cap after nine new extremes.
                        Factor = Math.Min(Factor + Step, Maximum);
                    }
                }
                else
                {
                    // Mirror of the rising case: in a falling trend the stop never drops below the
                    // previous high.
                    Sar = Math.Max(Sar, Previous.High);
                    if (Bar.High > Sar)
                    {
                        IsLong = true;
                        // The stop jumps to the lowest low seen in the falling trend, and the
                        // current high becomes the new extreme.
                        Sar = Extreme;
                        Extreme = Bar.High;
                        Factor = Step;
                    }
                    else if (Bar.Low < Extreme)
                    {
                        Extreme = Bar.Low;
                        Factor = Math.Min(Factor + Step, Maximum);
                    }
                }

                // The clamp on the next bar uses this bar's low or high, so Previous must be
                // updated after the comparisons.
                Previous = Bar;
                return Sar;
            }).GetValue(Shift, 0.0);
        }

        // Indicators on arrays.
        public override double iBandsOnArray(params object[] p)
        {
            // The array versions take their input from the caller and use CalculateOnArray, where
            // index 0 is the newest element.
            FunctionParameters FP = Parameters(p);

            object array = FP.Next<object>(null);
            int total = FP.Next(0);
            int period = FP.Next(0);
            double deviation = FP.Next(0.0);
            int bands_shift = FP.Next(0);
            var mode = FP.Next(ENUM_INDICATOR_LINES.MODE_MAIN);
            int shift = FP.Next(0);

            // A null array or a zero period returns 0.0 without building a cache entry.
            if (array == null || period == 0)
                return 0.0;

            MovingAverage Average = new MovingAverage(period, MovingAverage.Methods.Simple);
            // The deviation uses the same period as the average, so the bands widen with the
            // spread of the last period values.
            StandardDeviation Deviation = new StandardDeviation(period, MovingAverage.Methods.Simple);
            // Counts the elements fed so far, starting at 0 for the oldest one.
            int Index = 0;

            // As in iBands, mode 1 is the upper band and mode 2 the lower one.
            return CalculateOnArray("iBandsOnArray " + period.ToString() + " " + deviation.ToString() + " " + bands_shift.ToString() + " " + mode.ToString(), array, total, bands_shift, Value =>
            {
                Average.Add(Value);
                Deviation.Add(Value);
                double Main = Average.Output;
                double Width = Deviation.Output * deviation;
                // Post-increment: the first period elements give null, and element period + 1 is
                // the first one stored.
                if (Index++ < period)
                    return null;
                switch (mode)
                {
                    case ENUM_INDICATOR_LINES.MODE_SIGNAL:
                        // Example: a mean of 10, a standard deviation of 0.5 and deviation 2 give
                        // an upper band of 11 and a lower band of 9.
                        return Main + Width;
                    case ENUM_INDICATOR_LINES.MODE_MINUSDI:
                        return Main - Width;
                }
                // MODE_MAIN and any other mode return the middle line.
                return Main;
            }).GetValue(shift, 0.0);
        }

        /// <summary>
        /// Commodity channel index on the array values.
        /// </summary>
        public override double iCCIOnArray(params object[] p)
        {
            FunctionParameters FP = Parameters(p);

            object array = FP.Next<object>(null);
            int total = FP.Next(0);
            int period = FP.Next(0);
            int shift = FP.Next(0);

            // A null array or a zero period returns 0.0.
            if (array == null || period == 0)
                return 0.0;

            MovingAverage Average = new MovingAverage(period, MovingAverage.Methods.Simple);
            // The mean deviation runs over the same period as the average.
            MeanDeviation Deviation = new MeanDeviation(period);
            int Index = 0;

            return CalculateOnArray("iCCIOnArray " + period.ToString(), array, total, 0, Value =>
            {
                Average.Add(Value);
                Deviation.Add(Value);
                double MeanDeviation = Deviation.Output;
                // Same scaling as iCCI; a zero mean deviation gives 0.
                double Cci = MeanDeviation != 0 ? (Value - Average.Output) / 0.015 / MeanDeviation : 0;
                // Post-increment: the first period elements give null.
                return Index++ < period ? null : Cci;
            }).GetValue(shift, 0.0);
        }

        /// <summary>
        /// The array counterpart of iEnvelopes, sharing its Envelope helper.
        /// </summary>
        public override double iEnvelopesOnArray(params object[] p)
        {
            FunctionParameters FP = Parameters(p);

            object array = FP.Next<object>(null);
            int total = FP.Next(0);
            int ma_period = FP.Next(0);
            var ma_method = FP.Next(ENUM_MA_METHOD.MODE_SMA);
            int ma_shift = FP.Next(0);
            double deviation = FP.Next(0.0);
            var mode = FP.Next(ENUM_INDICATOR_LINES.MODE_MAIN);
            int shift = FP.Next(0);

            // A null array or a zero period returns 0.0.
            if (array == null || ma_period == 0)
                return 0.0;

            MovingAverage Calculator = new MovingAverage(ma_period, ma_method.FromMqlMethod());

            // ma_shift is passed as lineShift, so results move toward index 0 by that many
            // elements, and every element is stored.
            return CalculateOnArray("iEnvelopesOnArray " + ma_period.ToString() + " " + ma_method.ToString() + " " + ma_shift.ToString() + " " + deviation.ToString() + " " + mode.ToString(), array, total, ma_shift, Value =>
            {
                Calculator.Add(Value);
                return Envelope(Calculator.Output, deviation, mode);
            }).GetValue(shift, 0.0);
        }

        /// <summary>
        /// Momentum on the array values.
        /// </summary>
        public override double iMomentumOnArray(params object[] p)
        {
            FunctionParameters FP = Parameters(p);

            object array = FP.Next<object>(null);
            int total = FP.Next(0);
            int period = FP.Next(0);
            int shift = FP.Next(0);

            // A null array or a zero period returns 0.0.
            if (array == null || period == 0)
                return 0.0;

            // Keeps every value seen, so that the one period elements older can be read by index.
            List<double> History = new List<double>();

            return CalculateOnArray("iMomentumOnArray " + period.ToString(), array, total, 0, Value =>
            {
                // As in iMomentum, the value as a percentage of the one period elements older.
                History.Add(Value);
                // With period 3, the first three elements give null, and the fourth is compared
                // with the first.
                if (History.Count <= period)
                    return null;
                double Older = History[History.Count - 1 - period];
                // Example: 110 over an older value of 100 gives 110. A zero older value stores
                // nothing for that element, so reading its shift gets the fallback.
                return Older != 0 ? 100 * Value / Older : null;
            }).GetValue(shift, 0.0);
        }

        /// <summary>
        /// Relative strength index on the array values.
        /// </summary>
        public override double iRSIOnArray(params object[] p)
        {
            FunctionParameters FP = Parameters(p);

            object array = FP.Next<object>(null);
            int total = FP.Next(0);
            int period = FP.Next(0);
            int shift = FP.Next(0);

            // A null array or a zero period returns 0.0.
            if (array == null || period == 0)
                return 0.0;

            MovingAverage Gains = new MovingAverage(period, MovingAverage.Methods.Simple);
            MovingAverage Losses = new MovingAverage(period, MovingAverage.Methods.Simple);
            // NaN marks that no element has been seen yet; the oldest element only becomes the
            // reference.
            double Previous = double.NaN;
            int Index = 0;

            return CalculateOnArray("iRSIOnArray " + period.ToString(), array, total, 0, Value =>
            {
                if (double.IsNaN(Previous))
                {
                    Previous = Value;
                    return null;
                }

                // Same formula as iRSI: no losses at all give 100.
                double Change = Value - Previous;
                // The reference must move to the current value before the next element arrives.
                Previous = Value;
                Gains.Add(Change > 0 ? Change : 0);
                Losses.Add(Change < 0 ? -Change : 0);
                // Example: an average gain of 2 and an average loss of 1 give 100 - 100 / 3 ≈
                // 66.67.
                double Rsi = Losses.Output != 0 ? 100 - (100 / (1 + Gains.Output / Losses.Output)) : 100;
                // Pre-increment: the period-th change, which is element period + 1, is the first
                // one stored.
                return ++Index < period ? null : Rsi;
            }).GetValue(shift, 0.0);
        }

        // Handle-based indicators: their values are read with CopyBuffer, which these functions
        // don't have.
        [NotImplemented]
        public override int iADXWilder(params object[] p)
        {
            throw new NotImplementedException();
        }

        [NotImplemented]
        public override int iAMA(params object[] p)
        {
            throw new NotImplementedException();
        }

        [NotImplemented]
        public override int iChaikin(params object[] p)
        {
            throw new NotImplementedException();
        }

        [NotImplemented]
        public override int iDEMA(params object[] p)
        {
            throw new NotImplementedException();
        }

        [NotImplemented]
        public override int iFrAMA(params object[] p)
        {
            throw new NotImplementedException();
        }

        [NotImplemented]
        public override int iTEMA(params object[] p)
        {
            throw new NotImplementedException();
        }

        [NotImplemented]
        public override int iTriX(params object[] p)
        {
            throw new NotImplementedException();
        }

        [NotImplemented]
        public override int iVIDyA(params object[] p)
        {
            throw new NotImplementedException();
        }

        [NotImplemented]
        public override int iVolumes(params object[] p)
        {
            throw new NotImplementedException();
        }

        [NotImplemented]
        public override int IndicatorCreate(params object[] p)
        {
            throw new NotImplementedException();
        }

        [NotImplemented]
        public override int IndicatorParameters(params object[] p)
        {
            throw new NotImplementedException();
        }

        [NotImplemented]
        public override bool IndicatorRelease(params object[] p)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Runs calculate over the chart's bars from the oldest to the newest and caches what it
        /// returns under the bar's index, moved lineShift bars toward the newer end. A null result
        /// stores nothing. The cache is filled once per parameters text, like the other
        /// indicators; an empty result is computed again on the next call.
        /// </summary>
        private Dictionary<int, double> CalculateOnChart(string parametersText, string symbol, ENUM_TIMEFRAMES timeframe, int lineShift, Func<MqlChartBar, double?> calculate)
        {
            // The dictionary returned for this text is filled in place, so later calls with the
            // same text read it back without walking the chart.
            Dictionary<int, double> Values = Wrapper.GetCaclulationCache(parametersText);

            if (Values.Count == 0)
            {
                // The chart is only fetched when the cache has to be filled.
                MqlChart Chart = Wrapper.GetChart(symbol, timeframe);

                int Count = Chart.Bars.Length;
                // The loop runs from the oldest bar to the newest, so the calculators' state
                // builds up in time order.
                for (int Index = 0; Index < Count; Index++)
                {
                    // Bars[0] is the newest bar. With 100 bars, Index 0 reads Bars[99], the
                    // oldest, and Index 99 reads Bars[0].
                    int ChartIndex = Count - Index - 1;

                    double? Value = calculate(Chart.Bars[ChartIndex]);
                    if (Value.HasValue)
                        Values[ChartIndex - lineShift] = Value.Value;
                }
            }

            return Values;
        }

        /// <summary>
        /// The array counterpart of CalculateOnChart. Index 0 is the newest element, as in
        /// iMAOnArray, and a total of 0 takes the whole array. The key holds the array's hash code,
        /// not its values.
        /// </summary>
        private Dictionary<int, double> CalculateOnArray(string parametersText, object array, int total, int lineShift, Func<double, double?> calculate)
        {
            // The wrapper gives indexed access and a count over whatever array object was passed.
            MqlArrayWrapper Array = new MqlArrayWrapper(array);

            // total is in the key, so the same array read with a different total is cached
            // separately.
            Dictionary<int, double> Values = Wrapper.GetCaclulationCache(parametersText + " " + Array.Data.GetHashCode().ToString() + " " + total.ToString());

            if (Values.Count == 0)
            {
                // Example: a total of 50 on 200 elements uses only elements 0 to 49, starting the
                // walk at element 49. A total of 0 or less takes every element.
                int Count = total > 0 ? Math.Min(total, Array.Count) : Array.Count;
                for (int Index = 0; Index < Count; Index++)
                {
                    int ChartIndex = Count - Index - 1;

                    // Each element is converted to double before the calculator sees it.
                    double? Value = calculate(Array[ChartIndex].CastValue<double>());
                    if (Value.HasValue)
                        Values[ChartIndex - lineShift] = Value.Value;
                }
            }

            return Values;
        }

        /// <summary>
        /// One Alligator line: a moving average of the price, shifted lineShift bars forward.
        /// </summary>
        private Dictionary<int, double> AlligatorLine(string symbol, ENUM_TIMEFRAMES timeframe, int period, int lineShift, ENUM_MA_METHOD method, ENUM_APPLIED_PRICE price)
        {
            // A zero period gives an empty dictionary that is not cached, so any read of it finds
            // no value.
            if (period == 0)
                return new Dictionary<int, double>();

            MovingAverage Calculator = new MovingAverage(period, method.FromMqlMethod());

            // The text starts with "iAlligator" and lists only this line's own parameters, so a
            // line with the same settings is shared between iAlligator and iGator.
            string ParametersText = "iAlligator " + symbol + " " + timeframe.ToString() + " " + period.ToString() + " " + lineShift.ToString() + " " + method.ToString() + " " + price.ToString();
            return CalculateOnChart(ParametersText, symbol, timeframe, lineShift, Bar =>
            {
                Calculator.Add(Bar.GetValue(price));
                // Every bar is stored, including those before the average has period inputs.
                return Calculator.Output;
            });
        }

        /// <summary>
        /// Mode 1 is the upper envelope and mode 2 the lower one, deviation percent away from the
        /// average; any other mode gives the average itself.
        /// </summary>
        private static double Envelope(double average, double deviation, ENUM_INDICATOR_LINES mode)
        {
            // Example: an average of 1.2000 and a deviation of 0.1 give an upper band of 1.2012
            // and a lower band of 1.1988.
            switch (mode)
            {
                case ENUM_INDICATOR_LINES.MODE_SIGNAL:
                    return average * (1 + deviation / 100);
                case ENUM_INDICATOR_LINES.MODE_MINUSDI:
                    return average * (1 - deviation / 100);
            }
            return average;
        }

        /// <summary>
        /// (a + 2b + 2c + d) / 6, newest value first.
        /// </summary>
        private static double Weighted4(double a, double b, double c, double d)
        {
            // The weights add up to 6, so four equal inputs return the same value: four 1s give 1.
            return (a + 2 * b + 2 * c + d) / 6;
        }
    }
}
