/*
 * Marks a method and carries no data.
 */
using System;

namespace EvlaLia.Data.Wrappers.MQL.Functions
{
    [AttributeUsage(AttributeTargets.Method)]
    public class NotImplementedAttribute : Attribute
    {
        public NotImplementedAttribute()
        {
        }
    }
}
