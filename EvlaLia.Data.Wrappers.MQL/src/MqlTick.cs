/*
 * Mutable record of one price tick, with public fields and no logic.
 */
namespace EvlaLia.Data.Wrappers.MQL
{
    public class MqlTick
    {
        public long time;
        public double bid;
        public double ask;
        public double last;
        public ulong volume;
        public long time_msc;
        public uint flags;
        public double volume_real;
    }
}
