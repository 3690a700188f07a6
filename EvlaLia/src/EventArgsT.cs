namespace EvlaLia {
    /// <summary>
    /// Event data holding one value.
    /// </summary>
    public class EventArgs<T> : System.EventArgs {
        public readonly T Value;

        public EventArgs(T value) {
            Value = value;
        }
    }
}
