/*
 * Binds a script object to the host through reflection. The constructor looks up the script's
 * attribute-marked properties and its fixed-name members, such as _Digits, Ask and the
 * Close/High/Low/Open/Time/Volume series, once, and keeps wrappers for later use. The write-only
 * properties below then push host values into those members, skipping any whose lookup came back
 * null. AssignFunctionDelegates fills the script's delegate-typed public fields with same-named
 * methods of a functions object, and GetUnimplementedFunctions reports which of those methods
 * carry NotImplementedAttribute. Enum converters and the script assembly's array and string types
 * are found on first use and cached.
 */
using EvlaLia.Data.Wrappers.MQL.Functions;
using EvlaLia.Data.Wrappers.MQL.Types;
using EvlaLia.Reflection;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace EvlaLia.Data.Wrappers.MQL
{
    public class MqlReflector : ObjectWrapper
    {
        /// <summary>
        /// Each of these five tables is filled once in the constructor from the properties carrying
        /// the attribute name passed there.
        /// </summary>
        public readonly Dictionary<string, PropertyWrapper> Constants;
        public readonly Dictionary<string, PropertyWrapper> Inputs;
        public readonly Dictionary<string, PropertyWrapper> SInputs;
        public readonly Dictionary<string, PropertyWrapper> Properties;
        public readonly Dictionary<string, PropertyWrapper> Externs;

        /// <summary>
        /// Wrappers for the script's underscore-prefixed built-ins; any of them may be null, and
        /// every setter below checks for that before writing.
        /// </summary>
        private readonly PropertyWrapper __digits;
        private readonly PropertyWrapper __point;
        private readonly PropertyWrapper __lastError;
        private readonly PropertyWrapper __period;
        private readonly PropertyWrapper __randomSeed;
        private readonly PropertyWrapper __stopFlag;
        private readonly PropertyWrapper __symbol;
        private readonly PropertyWrapper __uninitReason;

        private readonly PropertyWrapper _ask;
        private readonly PropertyWrapper _bid;

        /// <summary>
        /// Series wrappers built around the object each property holds at construction time; they
        /// are null when the property lookup returned null.
        /// </summary>
        private readonly MqlArrayWrapper _close;
        private readonly MqlArrayWrapper _high;
        private readonly MqlArrayWrapper _low;
        private readonly MqlArrayWrapper _open;
        private readonly MqlArrayWrapper _time;
        private readonly MqlArrayWrapper _volume;

        /// <summary>
        /// One EnumReflector per enum type, created on the first GetEnumValue or GetEnumIndex call
        /// for that type and reused on every later call.
        /// </summary>
        private readonly Dictionary<Type, EnumReflector> EnumReflectors = new Dictionary<Type, EnumReflector>();

        public MqlReflector(object obj) : base(obj)
        {
            Inputs = GetPropertyWrappersWithAttribute("MqlInput").ToDictionary();
            SInputs = GetPropertyWrappersWithAttribute("MqlSInput").ToDictionary();
            Properties = GetPropertyWrappersWithAttribute("MqlProperty").ToDictionary();
            Externs = GetPropertyWrappersWithAttribute("MqlExtern").ToDictionary();
            Constants = GetPropertyWrappersWithAttribute("MqlConstant").ToDictionary();

            __digits = GetPropertyWrapper("_Digits");
            __point = GetPropertyWrapper("_Point");
            __lastError = GetPropertyWrapper("_LastError");
            __period = GetPropertyWrapper("_Period");
            __randomSeed = GetPropertyWrapper("_RandomSeed");
            __stopFlag = GetPropertyWrapper("_StopFlag");
            __symbol = GetPropertyWrapper("_Symbol");
            __uninitReason = GetPropertyWrapper("_UninitReason");

            _ask = GetPropertyWrapper("Ask");
            _bid = GetPropertyWrapper("Bid");

            _close = GetMqlArray("Close");
            _high = GetMqlArray("High");
            _low = GetMqlArray("Low");
            _open = GetMqlArray("Open");
            _time = GetMqlArray("Time");
            _volume = GetMqlArray("Volume");
        }

        private MqlArrayWrapper GetMqlArray(string name)
        {
            var wrapper = GetPropertyWrapper(name);
            return wrapper == null ? null : new MqlArrayWrapper(wrapper.Value);
        }

        /// <summary>
        /// Yields lazily, so the NotSupportedException for a field with no matching method is only
        /// thrown while the caller enumerates the result.
        /// </summary>
        public IEnumerable<string> GetUnimplementedFunctions(MqlFunctions functions)
        {
            foreach (var x in Object.GetType().GetFields())
            {
                // Fields are picked only by their type name ending in "Delegate"; the field name
                // must equal the method name on the functions object.
                if (!x.FieldType.Name.EndsWith("Delegate")) continue;

                var method = functions.GetType().GetMethod(x.Name);
                if (method == null) throw new NotSupportedException("Can't find a delegate for " + x.Name + " of type " + x.FieldType.Name);

                // The attribute type must match exactly, so an attribute derived from
                // NotImplementedAttribute is not counted.
                if (method.GetCustomAttributes().FirstOrDefault(_ => _.GetType() == typeof(NotImplementedAttribute)) != null) yield return method.Name;
            }
        }

        /// <summary>
        /// Must run before the script calls any of its delegate fields, since each field only gets
        /// a delegate here.
        /// </summary>
        public void AssignFunctionDelegates(MqlFunctions functions)
        {
            foreach (var field in Object.GetType().GetFields())
            {
                if (!field.FieldType.Name.EndsWith("Delegate")) continue;

                var method = functions.GetType().GetMethod(field.Name);
                if (method == null) throw new NotSupportedException("Can't find a delegate for " + field.Name + " of type " + field.FieldType.Name);

                // The delegate is bound to this functions instance, and the method signature must
                // fit the field's delegate type or CreateDelegate throws.
                var d = Delegate.CreateDelegate(field.FieldType, functions, method);
                field.SetValue(Object, d);
            }
        }

        public int _Digits
        {
            set { if (__digits != null) __digits.Value = value; }
        }
        public double _Point
        {
            set { if (__point != null) __point.Value = value; }
        }
        public int _LastError
        {
            set { if (__lastError != null) __lastError.Value = value; }
        }
        public int _Period
        {
            set { if (__period != null) __period.Value = value; }
        }
        public int _RandomSeed
        {
            set { if (__randomSeed != null) __randomSeed.Value = value; }
        }
        /// <summary>
        /// The target property's type is built with the bool as its only constructor argument, so
        /// that type needs a matching constructor; _Symbol does the same with a string.
        /// </summary>
        public bool _StopFlag
        {
            set { if (__stopFlag != null) __stopFlag.Value = Activator.CreateInstance(__stopFlag.Type, value); }
        }
        public string _Symbol
        {
            set { if (__symbol != null) __symbol.Value = Activator.CreateInstance(__symbol.Type, value); }
        }
        public int _UninitReason
        {
            set { if (__uninitReason != null) __uninitReason.Value = value; }
        }

        public double Ask
        {
            set { if (_ask != null) _ask.Value = value; }
        }

        public double Bid
        {
            set { if (_bid != null) _bid.Value = value; }
        }

        public double[] Close
        {
            set { if (_close != null) _close.Data = value; }
        }

        public double[] High
        {
            set { if (_high != null) _high.Data = value; }
        }

        public double[] Low
        {
            set { if (_low != null) _low.Data = value; }
        }

        public double[] Open
        {
            set { if (_open != null) _open.Data = value; }
        }

        public long[] Time
        {
            set { if (_time != null) _time.Data = value; }
        }

        public long[] Volume
        {
            set { if (_volume != null) _volume.Data = value; }
        }

        /// <summary>
        /// An index is mapped to a value of T, with defaultValue passed on for indexes the
        /// reflector cannot map.
        /// </summary>
        public T GetEnumValue<T>(int index, object defaultValue)
        {
            EnumReflector reflector;
            if (!EnumReflectors.TryGetValue(typeof(T), out reflector)) EnumReflectors[typeof(T)] = reflector = new EnumReflector(typeof(T));
            return (T)reflector.GetValue(index, defaultValue);
        }

        /// <summary>
        /// Converts back from a value of T to its index, passing defaultIndex on for values the
        /// reflector cannot place.
        /// </summary>
        public int GetEnumIndex<T>(T value, int defaultIndex)
        {
            EnumReflector reflector;
            if (!EnumReflectors.TryGetValue(typeof(T), out reflector)) EnumReflectors[typeof(T)] = reflector = new EnumReflector(typeof(T));
            return reflector.GetIndex(value, defaultIndex);
        }

        /// <summary>
        /// The backtick and 1 form the reflection name of a generic type with one type parameter.
        /// </summary>
        public const string MqlArrayTypeName = "MqlArray`1";
        private Type _mqlArrayType;

        public Type MqlArrayType
        {
            get
            {
                // The script's whole assembly is scanned for the first type with this name; a null
                // result is not cached, so the scan runs again on the next read.
                return _mqlArrayType ?? (_mqlArrayType = Object.GetType().Assembly.GetTypes().FirstOrDefault(x => x.Name == MqlArrayTypeName));
            }
        }

        private Type _mqlStringType;

        public Type MqlStringType
        {
            get
            {
                // Same lazy lookup as MqlArrayType, for the type that GetMqlArray uses in place of
                // string items.
                return _mqlStringType ?? (_mqlStringType = Object.GetType().Assembly.GetTypes().FirstOrDefault(x => x.Name == "MqlString"));
            }
        }
    }
}
