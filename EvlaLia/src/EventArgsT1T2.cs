namespace EvlaLia {
    /// <summary>
    /// Event data holding two values.
    /// </summary>
    public class EventArgs<T1, T2> : System.EventArgs {
        public readonly T1 Value1;
        public readonly T2 Value2;

        public EventArgs(T1 value1, T2 value2) {
            Value1 = value1;
            Value2 = value2;
        }
    }
}
