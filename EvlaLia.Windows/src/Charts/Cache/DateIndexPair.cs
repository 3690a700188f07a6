/*
 * Pairs a timestamp with an integer position, and orders, equates and hashes pairs by the
 * timestamp alone.
 */
using System;

namespace EvlaLia.Windows.Charts.Cache
{
    public readonly struct DateIndexPair : IComparable<DateIndexPair>, IEquatable<DateIndexPair>
    {
        public readonly DateTime DateTime;
        public readonly int Index;

        public DateIndexPair(DateTime dateTime, int index)
        {
            DateTime = dateTime;
            Index = index;
        }

        /// <summary>
        /// Index plays no part here, so pairs with the same DateTime but different Index compare as
        /// 0 and are treated as equal.
        /// </summary>
        public int CompareTo(DateIndexPair other)
        {
            return DateTime.CompareTo(other.DateTime);
        }

        public bool Equals(DateIndexPair other)
        {
            return DateTime.Equals(other.DateTime);
        }

        public override bool Equals(object obj)
        {
            if (obj is DateIndexPair other)
            {
                return Equals(other);
            }

            return false;
        }

        /// <summary>
        /// Hashes only DateTime to stay consistent with Equals, so pairs differing only in Index
        /// count as duplicates in hash-based collections.
        /// </summary>
        public override int GetHashCode()
        {
            return DateTime.GetHashCode();
        }
    }
}
