/*
 * Gives the local wall-clock time and a zero time-zone offset, both overridable.
 */
using System;

namespace EvlaLia.Data.Wrappers.MQL
{
    public class MqlSimulation
    {
        public virtual DateTime DateTime
        {
            get { return DateTime.Now; }
        }

        public virtual TimeSpan TimeZone
        {
            get { return TimeSpan.FromSeconds(0);  }
        }
    }
}
