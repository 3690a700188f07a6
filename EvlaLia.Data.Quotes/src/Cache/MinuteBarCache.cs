/*
 * Maps each minute of a date range that lies in market hours to its minute offset from the range
 * start, and back, through two dictionaries that the constructor fills once and the getters only
 * read.
 */
using System;
using System.Collections.Generic;

namespace EvlaLia.Data.Quotes.Cache
{
    public class MinuteBarCache
    {
        private readonly Dictionary<int, DateTime> IndexToMinute = new Dictionary<int, DateTime>();
        private readonly Dictionary<DateTime, int> MinuteToIndex = new Dictionary<DateTime, int>();

        public MinuteBarCache(QuotesStorage quotes, DateTime startDateTime, DateTime endDateTime)
        {
            startDateTime = RoundToMinute(startDateTime);
            endDateTime = RoundToMinute(endDateTime);

            // The index advances for every minute, traded or not, and the end minute is included:
            // with start 16:58, end 17:01 and only 16:58 and 17:01 in market hours, the two get
            // indexes 0 and 3, and MinuteCount is 2.
            var index = 0;
            for (var dateTime = startDateTime; dateTime <= endDateTime; dateTime += TimeSpan.FromMinutes(1))
            {
                if (quotes.IsInMarketHours(dateTime, dateTime.Add(TimeSpan.FromMinutes(1))))
                {
                    MinuteToIndex[dateTime] = index;
                    IndexToMinute[index] = dateTime;
                }
                index++;
            }
        }

        public int MinuteCount => MinuteToIndex.Count;

        /// <summary>
        /// Drops seconds and sub-second ticks, so any time within a minute finds the same key.
        /// </summary>
        private DateTime RoundToMinute(DateTime dateTime)
        {
            return new DateTime(dateTime.Year, dateTime.Month, dateTime.Day, dateTime.Hour, dateTime.Minute, 0);
        }

        public DateTime GetMinuteByIndex(int index)
        {
            return IndexToMinute.GetValue(index, new DateTime());
        }

        public int GetIndexByMinute(DateTime dateTime)
        {
            return MinuteToIndex.GetValue(RoundToMinute(dateTime), 0);
        }
    }
}
