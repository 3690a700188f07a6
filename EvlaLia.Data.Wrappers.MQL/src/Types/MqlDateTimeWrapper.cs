/*
 * Presents the date and time fields of any object as int properties, forwarding each get and set
 * to the same-named member of that object.
 */
namespace EvlaLia.Data.Wrappers.MQL.Types
{
    public class MqlDateTimeWrapper
    {
        /// <summary>
        /// Bound at run time, so a missing member or a value that can't convert to int fails only
        /// when a property is used.
        /// </summary>
        private readonly dynamic Obj;
        public MqlDateTimeWrapper(object obj) { Obj = obj; }

        public int year { get { return Obj.year; } set { Obj.year = value; } }
        public int mon { get { return Obj.mon; } set { Obj.mon = value; } }
        public int day { get { return Obj.day; } set { Obj.day = value; } }
        public int hour { get { return Obj.hour; } set { Obj.hour = value; } }
        public int min { get { return Obj.min; } set { Obj.min = value; } }
        public int sec { get { return Obj.sec; } set { Obj.sec = value; } }
        public int day_of_week { get { return Obj.day_of_week; } set { Obj.day_of_week = value; } }
        public int day_of_year { get { return Obj.day_of_year; } set { Obj.day_of_year = value; } }
    }
}
