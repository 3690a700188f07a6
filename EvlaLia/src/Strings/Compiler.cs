namespace EvlaLia.Strings
{
    /// <summary>
    /// Base for hand-written parsers that walk Source by index. Every step takes the index to start
    /// at and returns the index after what it consumed, or -1 when the text does not match.
    /// </summary>
    public class Compiler
    {
        protected readonly string Source;

        public Compiler(string source)
        {
            Source = source;
        }

        /// <summary>
        /// Takes the text from index up to the next stop character and returns the stop's index,
        /// so the stop itself is left for TakeChar. -1 when no stop follows.
        /// </summary>
        protected int GetStringUntil(int index, char stop, out string value)
        {
            value = null;
            if (index < 0 || index > Source.Length) return -1;
            var end = Source.IndexOf(stop, index);
            if (end == -1) return -1;
            value = Source.Substring(index, end - index);
            return end;
        }

        /// <summary>
        /// Steps over c when it stands at index.
        /// </summary>
        protected int TakeChar(int index, char c)
        {
            if (index < 0 || index >= Source.Length || Source[index] != c) return -1;
            return index + 1;
        }

        /// <summary>
        /// Takes the rest of the text and returns its length.
        /// </summary>
        protected int GetStringUntilEnd(int index, out string value)
        {
            value = null;
            if (index < 0 || index > Source.Length) return -1;
            value = Source.Substring(index);
            return Source.Length;
        }
    }
}
