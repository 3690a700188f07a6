using System;

#nullable enable

namespace EvlaLia.Analysis.DTW {
    /// <summary>
    /// One match of a search: where the matched stretch ends and its warping distance. Results
    /// sort by distance, closest first, so the worst match comes last.
    /// </summary>
    public class SearchResult : IComparable<SearchResult> {
        public readonly DateTime DateTime;
        public readonly double Distance;

        public SearchResult(DateTime dateTime, double distance) {
            this.DateTime = dateTime;
            this.Distance = distance;
        }

        public int CompareTo(SearchResult? other) {
            return other == null ? 1 : this.Distance.CompareTo(other.Distance);
        }
    }
}
