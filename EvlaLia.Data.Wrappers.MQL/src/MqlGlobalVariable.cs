/*
 * Plain record of a named global variable's value, creation time and temporary flag.
 */
using System;

namespace EvlaLia.Data.Wrappers.MQL
{
    public class MqlGlobalVariable
    {
        public String Name;
        public DateTime Created;
        public double Value;
        public Boolean IsTemporary;
    }
}
