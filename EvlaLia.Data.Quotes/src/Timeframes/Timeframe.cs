using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Text;
using EvlaLia.Collections;
using EvlaLia.Data.Quotes.Bars;
using EvlaLia.Data.Quotes.Ticks;
using EvlaLia.Reflection;

namespace EvlaLia.Data.Quotes.Timeframes
{
    /// <summary>
    /// Base of all bar spans. Get shares one instance per name, and spans sort by attribute Order,
    /// then Width.
    /// </summary>
    public abstract class Timeframe : IComparable<Timeframe>
    {
        #region Static

        /// <summary>
        /// Factory and Cache must stay above M1..MN: static initializers run in declaration order,
        /// and Get needs both.
        /// </summary>
        public static readonly ClassFactory<Timeframe> Factory = ClassFactory.Build<Timeframe, TimeframeAttribute>();
        private static readonly Dictionary<string, Timeframe> Cache = new Dictionary<string, Timeframe>();
        private static readonly string[] DefaultNames = {"M1", "M5", "M15", "M30", "H1", "H4", "D1", "W1", "MN"};
        public static readonly Timeframe M1 = Get("M1");
        public static readonly Timeframe M5 = Get("M5");
        public static readonly Timeframe M15 = Get("M15");
        public static readonly Timeframe M30 = Get("M30");
        public static readonly Timeframe H1 = Get("H1");
        public static readonly Timeframe H4 = Get("H4");
        public static readonly Timeframe D1 = Get("D1");
        public static readonly Timeframe W1 = Get("W1");
        public static readonly Timeframe MN = Get("MN");
        private static Timeframe[] _default;
        private static readonly Dictionary<string, int> Weights = new Dictionary<string, int>();
        #endregion

        public readonly TimeSpan BarWidth;
        public readonly int ID;
        public readonly int Width;

        /// <summary>
        /// A zero barWidth means bars have no fixed length. Only factory types get Name here, e.g.
        /// "M" + 5 gives "M5".
        /// </summary>
        protected Timeframe(int id, int width, TimeSpan barWidth = new TimeSpan())
        {
            ID = id;
            Width = width;
            BarWidth = barWidth;

            if (Factory.Contains(GetType()))
            {
                Name = Factory.GetName(this) + width;

                // Make 1MN as MN
                if (Factory.GetName(this) == "MN" && Width == 1)
                    Name = "MN";
            }
        }

        public string Name { get; protected set; }

        /// <summary>
        /// For example, "Hours" with width 1 gives "1 Hour", and with width 4 gives "4 Hours".
        /// </summary>
        public virtual string Description
        {
            get
            {
                var result = Factory.GetAttribute<TimeframeAttribute>(GetType()).Description;
                if (Width == 1 && result.EndsWith("s"))
                    result = result.Substring(0, result.Length - 1);

                return Width + " " + result;
            }
        }

        /// <summary>
        /// Get uses the cache size as the new ID, so IDs follow creation order.
        /// </summary>
        public static int NextID => Cache.Count;

        public static Timeframe[] DefaultTimeframes => _default ?? (_default = DefaultNames.Select(Get).ToArray());

        public int CompareTo(Timeframe other)
        {
            return GetWeight(this).CompareTo(GetWeight(other));
        }

        public override string ToString()
        {
            return Name;
        }

        public abstract DateTime Reset(Ticker ticker, DateTime dateTime);
        public abstract IEnumerable<Bar> Generate(Ticker ticker, Func<ProgressEnumerator, ProgressEnumerator> progress);

        /// <summary>
        /// Two times share a bar exactly when both reset to the same bar start.
        /// </summary>
        public bool AreEqual(Ticker ticker, DateTime d1, DateTime d2)
        {
            return Reset(ticker, d1) == Reset(ticker, d2);
        }

        /// <summary>
        /// Digits anywhere form the width; the other characters, upper-cased, form the type: "m15"
        /// gives type M, width 15. The cache key is the name exactly as passed.
        /// </summary>
        public static Timeframe Get(string name)
        {
            Timeframe result;
            lock (Cache)
            {
                if (!Cache.TryGetValue(name, out result))
                {
                    var postfix = new StringBuilder();
                    var prefix = new StringBuilder();

                    foreach (var ch in name)
                        if (ch >= '0' && ch <= '9')
                            prefix.Append(ch);
                        else
                            postfix.Append(ch);
                    var type = postfix.ToString().ToUpper();
                    // Width limits are enforced by the subclass constructors called through
                    // CreateInstance.
                    if (!Factory.Contains(type))
                        throw new NotSupportedException("Invalid time frame type: " + type);
                    var width = Math.Max(1, prefix.ToString().ToInt32(0));

                    result = Cache[name] = Factory.CreateInstance(type, Cache.Count, width);
                }
            }

            return result;
        }

        /// <summary>
        /// Registers an instance built elsewhere under its Name. If that name is already present,
        /// the existing instance is kept and returned.
        /// </summary>
        public static Timeframe Add(Timeframe timeframe)
        {
            if (!Cache.TryGetValue(timeframe.Name, out Timeframe result))
                result = Cache[timeframe.Name] = timeframe;

            return result;
        }

        /// <summary>
        /// Builds the bar still in progress at dateTime, from its start through the latest tick.
        /// </summary>
        public virtual Bar GetLastBar(Ticker ticker, DateTime dateTime, List<Bar> bars)
        {
            var now = dateTime;
            // Sometimes we get a Bar by the start date, if we have Bar for this date only,
            // but the last tick can be on next date
            // e.g. now = '2013.10.28 23:59:10'
            // bars: [0] = '1901 May 01'
            //       [1] = '2013.10.28 23:59:00'
            // lastTick: '2013.10.29 00:00:00' -- next day
            // And if we get a Bar by start date, the new Bar overrides an Hour bar in chart
            var barStart = Reset(ticker, now);
            
            var builder = new BarBuilder(this, barStart);

            // Long bars take finished H1 bars instead of their ticks. For now = 14:25, endDateTime
            // is 13:00, so hours up to 14:00 come from H1 bars and ticks are read from 14:00 on.
            if (BarWidth > TimeSpan.FromHours(1))
            {
                // For Min1, M5, etc Bar we get Ticks from open time to now
                // It's like [Bar.Open...Tick1...Tick2...Now... BarEnd), where BarEnd > Now 
                //
                // For Hour2, H1, etc Bar it can be too many ticks between Bar.Open...Now...
                // If between Bar.Open and Now we have complete Hour Bar (Bar.Open...1Hour...BarEnd1...),
                // We can use them.
                // We can just check that Hour Bar end less than we need to use it.

                var endDateTime = H1.Reset(ticker, now - H1.BarWidth);

                foreach (var h1Bar in ticker.GetBarsFrom(H1, barStart).TakeWhile(x => x.DateTime <= endDateTime))
                {
                    builder.TryAdd(h1Bar);
                    barStart = h1Bar.DateTime + H1.BarWidth;
                }
            }

            var lastTick = ticker.GetTick(now);
            if (lastTick == null)
                return null;

            // Just to be sure that we have a start time
            if (barStart > DateTime.MinValue + TimeSpan.FromDays(1))
            {
                // Earlier ticks are taken while at or after barStart, then reversed so the builder
                // gets them oldest first.
                foreach (var tick in lastTick.PrevTicks.TakeWhile(x => x.DateTime >= barStart).Reverse())
                    builder.TryAdd(tick);
            }

            builder.TryAdd(lastTick);

            if (builder.IsEmpty)
                return null;

            var bar = builder.ToBar();
            // Index can be shifted a little if we request a Bar by date from future:
            // ActiveChart.GetBars(modifier).GetBar(Bid.Time)
            // We should fix it, set an index of a previous Bar
            if (bars.Count != 0)
                bar.Index = bars[0].Index;
            return bar;
        }

        #region Weight

        private static int GetWeight(Timeframe timeframe)
        {
            // Order * 1,000,000 + Width, e.g. H4 = 5,000,004 and D1 = 6,000,001, so all hour spans
            // sort before day spans. This holds only for widths under 1,000,000.
            if (!Weights.TryGetValue(timeframe.Name, out var result))
                result = Weights[timeframe.Name] = 
                    Factory.GetAttribute<TimeframeAttribute>(timeframe.GetType()).Order * 1000000 + timeframe.Width;

            return result;
        }

        #endregion

        /// <summary>
        /// Returns null for a valid name, else an error message. It parses like Get but caches
        /// nothing and uses ID 0.
        /// </summary>
        public static string Check(string name)
        {
            var postfix = new StringBuilder();
            var prefix = new StringBuilder();

            foreach (var ch in name.DefaultValue(""))
                if (ch >= '0' && ch <= '9')
                    prefix.Append(ch);
                else
                    postfix.Append(ch);

            var type = postfix.ToString().ToUpper();
            if (!Factory.Contains(type))
                return "Unsupported time frame type: {0}".R(type);

            var width = Math.Max(1, prefix.ToString().ToInt32(0));
            try
            {
                Factory.CreateInstance(type, 0, width);
            }
            catch (TargetInvocationException invocationException)
            {
                if (invocationException.InnerException != null)
                    return invocationException.InnerException.Message;

                return invocationException.Message;
            }
            catch (Exception ex)
            {
                return ex.Message;
            }

            return null;
        }
        #region TimeSpan-Diff conversions

        /// <summary>
        /// Converts time span between Bars to difference between indexes of bars.
        /// </summary>
        /// <param name="timeSpan">Time between bars</param>
        public virtual int TimeSpan2Diff(TimeSpan timeSpan)
        {
            return (int) timeSpan.TotalMinutes;
        }

        /// <summary>
        /// Converts difference between indexes of bars to time.
        /// </summary>
        /// <param name="diff">Difference between indexes of bars</param>
        public virtual TimeSpan Diff2TimeSpan(int diff)
        {
            return TimeSpan.FromMinutes(diff);
        }

        #endregion
    }

    /// <summary>
    /// Name is the factory key, Description the plural unit name, and Order the sort rank.
    /// </summary>
    public class TimeframeAttribute : ClassFactoryAttribute
    {
        public readonly string Description;
        public readonly int Order;

        public TimeframeAttribute(string name, string description, int order) : base(name)
        {
            Description = description;
            Order = order;
        }
    }
}
