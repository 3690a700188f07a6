using System;

namespace Indicators.VolumesMovingAverage
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = true)]
    public class IndicatorAttribute : Attribute
    {
        public Int32 Version = 1;
        public string Name;
        public Boolean SeparateChart;
        public string Levels;
        /// <summary>
        /// Both fixed bounds default to the ends of the double range, which leaves the scale
        /// unbounded unless they are set.
        /// </summary>
        public Double FixedMinimum = Double.MinValue;
        public Double FixedMaximum = Double.MaxValue;
        public string Timeframes;
        public Boolean Volumes;
    }
}
