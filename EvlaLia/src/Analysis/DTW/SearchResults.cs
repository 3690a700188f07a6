/*
 * Holds a bounded collection of search results shared between threads. Every access to the inner
 * list happens under a lock on that list, and Add trims it back to MaxCount by dropping the last
 * entry. Enumeration works on a copy taken under the lock. Cancelled is volatile, so other threads
 * can read it without locking.
 */
using EvlaLia.Collections;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

#nullable enable

namespace EvlaLia.Analysis.DTW {
    public class SearchResults : IEnumerable<SearchResult> {
        public volatile bool Cancelled;
        public int Count {
            get {
                lock (this.Results) {
                    return this.Results.Count;
                }
            }
        }


        public int MaxCount = 50;
        public SearchResult? Worst {
            get {
                lock (this.Results) {
                    return this.Results[this.Results.Count - 1];
                }
            }
        }

        private readonly SortedList<SearchResult> Results = new SortedList<SearchResult>();

        public IEnumerator<SearchResult> GetEnumerator() {
            SearchResult[] all;
            lock (this.Results) {
                // Copying under the lock lets callers enumerate while other threads keep adding or
                // removing results.
                all = this.Results.ToArray();
            }
            foreach (var result in all) {
                yield return result;
            }
        }

        IEnumerator IEnumerable.GetEnumerator() {
            return this.GetEnumerator();
        }

        public void Add(SearchResult result) {
            lock (this.Results) {
                this.Results.Add(result);

                if (this.Results.Count > this.MaxCount) {
                    this.Results.RemoveAt(this.Results.Count - 1);
                }
            }
        }
        public void Remove(SearchResult closeResult) {
            lock (this.Results) {
                this.Results.Remove(closeResult);
            }
        }
    }
}
