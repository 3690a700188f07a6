using System;
using System.Linq;

namespace EvlaLia.Strings {
    /// <summary>
    /// A search filter typed by the user: text passes when it contains every word of the filter,
    /// in any order and case. An empty filter passes everything.
    /// </summary>
    public class StringFilter {
        private readonly string[] Words;

        public StringFilter(string filter) {
            Words = (filter ?? "").Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
        }

        public bool IsValid(string text) {
            return Words.All(word => (text ?? "").IndexOf(word, StringComparison.OrdinalIgnoreCase) >= 0);
        }
    }
}
