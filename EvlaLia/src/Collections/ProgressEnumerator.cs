namespace EvlaLia.Collections
{
    /// <summary>
    /// Progress of a long enumeration: the enumerator advances Current towards Total while it
    /// runs, and other threads read Percents.
    /// </summary>
    public abstract class ProgressEnumerator
    {
        public long Total { get; set; }
        public long Current { get; set; }

        /// <summary>
        /// 0 to 100; 0 while Total is not set.
        /// </summary>
        public int Percents
        {
            get
            {
                var total = Total;
                if (total <= 0) return 0;
                var percents = Current * 100 / total;
                return (int)(percents < 0 ? 0 : percents > 100 ? 100 : percents);
            }
        }
    }
}
