/*
 * Wraps one raw argument and converts it to the type the caller asks for, falling back to a
 * default.
 */
using System;

namespace EvlaLia.Data.Wrappers.MQL.Functions.Parameters
{
    class FunctionParameter
    {
        readonly MqlWrapper Wrapper;
        readonly object Value;

        public FunctionParameter(MqlWrapper wrapper, object value)
        {
            Wrapper = wrapper;
            Value = value;
        }

        /// <summary>
        /// A null value always yields defaultValue. After that, the checks run in order: Color,
        /// then enum through the wrapper's GetEnumValue, then string, then a general
        /// CastValue&lt;T&gt;.
        /// </summary>
        public T Get<T>(T defaultValue)
        {
            if (Value == null)
                return defaultValue;
            else if (typeof(T) == typeof(System.Drawing.Color))
            {
                if (Value == null) return (T)(object)MqlExtentions.FromMqlColor(-1);
                else if (Value is int) return (T)(object)MqlExtentions.FromMqlColor((int)Value);
                else if (Value is string) return (T)(object)MqlExtentions.FromMqlColor((string)Value);
                else if (Value.GetType().Name == "MqlString") return (T)(object)MqlExtentions.FromMqlColor((string)(Value as dynamic).Value);
                else
                {
                    // A value that is not an int, a string or a type named MqlString gets the
                    // colour for code -1.
                    return (T)(object)MqlExtentions.FromMqlColor(-1);
                }
            }
            else if (typeof(T).IsEnum)
                return Wrapper.GetEnumValue<T>(Value.CastValue<int>(), defaultValue);
            else if (typeof(T).Name == "String")
            {
                if (Value == null) return (T)(object)null;
                else if (Value is int && (int)Value == 0) return (T)(object)null;
                else
                {
                    // An int 0 becomes a null string. Any other value uses ToString, so 5 becomes
                    // "5".
                    return (T)(object)Value.ToString();
                }
            }
            else
                return Value.CastValue<T>();
        }

        public bool Is<T>()
        {
            return Value is T;
        }
    }
}
