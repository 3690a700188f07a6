/*
 * Reflects over types to serialize and expose their members. TypeSerializer<T> gathers public
 * fields and properties marked with PropertyAttribute into a name-keyed map. It writes a packed
 * count followed by name/value pairs, and reads them back by name into a new or existing T.
 * TypeWrapper exposes every public field, property, method and indexer of a type for access by
 * name or by index count. Wrappers are cached per type in a static dictionary and attribute arrays
 * per member in further static caches, so Get is the entry point that reuses them.
 */
using EvlaLia.Streams.Readers;
using EvlaLia.Streams.Writers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace EvlaLia.Reflection
{
	public class TypeSerializer<T>
	{
		public TypeSerializer()
		{
			var type = typeof(T);
			foreach (var field in type.GetFields())
			{
				if (field.HasAttribute<PropertyAttribute>())
					Properties[field.Name] = new Property(field);
			}
			foreach (var prop in type.GetProperties())
			{
				if (prop.HasAttribute<PropertyAttribute>())
					Properties[prop.Name] = new Property(prop);
			}
		}

		/// <summary>
		/// Keyed by member name; these names are written to the stream and matched on read.
		/// </summary>
		private readonly Dictionary<string, Property> Properties = new Dictionary<string, Property>();

		/// <summary>
		/// Binds exactly one of FieldInfo or PropertyInfo and leaves the other null; Type, GetValue
		/// and SetValue branch on whether FieldInfo is set.
		/// </summary>
		private class Property
		{
			public Property(FieldInfo field)
			{
				FieldInfo = field;
			}
			public Property(PropertyInfo property)
			{
				PropertyInfo = property;
			}
			private readonly FieldInfo FieldInfo;
			private readonly PropertyInfo PropertyInfo;

			private Type Type
			{
				get
				{
					if (FieldInfo != null)
						return FieldInfo.FieldType;
					return PropertyInfo.PropertyType;
				}
			}

			private object GetValue(object obj)
			{
				if (FieldInfo != null)
					return FieldInfo.GetValue(obj);
				return PropertyInfo.GetValue(obj);
			}
			private void SetValue(object obj, object value)
			{
				if (FieldInfo != null)
					FieldInfo.SetValue(obj, value);
				else
					PropertyInfo.SetValue(obj, value);
			}

			/// <summary>
			/// Types are compared by exact equality, so only string, int, long, bool, DateTime and
			/// string[] members are supported. Anything else, including nullable or derived types,
			/// throws NotSupportedException.
			/// </summary>
			public void Write(Writer stream, object obj)
			{
				var type = Type;
				var value = GetValue(obj);
				if (type == typeof(string))
				{
					stream.Write((string)value);
				}
				else if (type == typeof(int))
				{
					stream.Write((int)value);
				}
				else if (type == typeof(long))
				{
					stream.Write((long)value);
				}
				else if (type == typeof(bool))
				{
					stream.Write((bool)value);
				}
				else if (type == typeof(DateTime))
				{
					stream.Write((DateTime)value);
				}
				else if (type == typeof(string[]))
				{
					var values = (string[])value;
					// A null array is written as a count of -1 with no elements; for example,
					// {"a","b"} becomes 2, "a", "b".
					if (values == null)
					{
						stream.Write(-1);
						return;
					}

					stream.Write(values.Length);
					foreach (var v in values)
						stream.Write(v);
				}
				else throw new NotSupportedException("Invalid value type");
			}
			/// <summary>
			/// Each branch must consume exactly the layout its matching branch in Write produced,
			/// in the same order.
			/// </summary>
			public void Read(Reader stream, object obj)
			{
				var type = Type;
				if (type == typeof(string))
				{
					SetValue(obj, stream.ReadString());
				}
				else if (type == typeof(int))
				{
					SetValue(obj, stream.ReadInt32());
				}
				else if (type == typeof(long))
				{
					SetValue(obj, stream.ReadInt64());
				}
				else if (type == typeof(bool))
				{
					SetValue(obj, stream.ReadBool());
				}
				else if (type == typeof(DateTime))
				{
					SetValue(obj, stream.ReadDateTime());
				}
				else if (type == typeof(string[]))
				{
					var count = stream.ReadInt32();
					// A count of -1 restores null, while 0 yields an empty array rather than null.
					if (count == -1)
					{
						SetValue(obj, null);
						return;
					}

					var list = new List<string>();
					for (var i = 0; i < count; i++)
					{
						list.Add(stream.ReadString());
					}
					SetValue(obj, list.ToArray());
				}
				else throw new NotSupportedException("Invalid value type");
			}
		}

		/// <summary>
		/// Pairs follow dictionary enumeration order; Read looks each name up, so the reading side
		/// does not depend on that order.
		/// </summary>
		public void Write(Writer stream, T obj)
		{
			stream.WritePackedInt32(Properties.Count);
			foreach (var property in Properties)
			{
				stream.Write(property.Key);
				property.Value.Write(stream, obj);
			}
		}

		public T Read(Reader stream)
		{
			// Activator.CreateInstance<T> needs a public parameterless constructor and throws
			// MissingMethodException otherwise.
			var obj = Activator.CreateInstance<T>();
			Read(stream, obj);
			return obj;
		}

		public void Read(Reader stream, T obj)
		{
			// The count must use the packed encoding that Write used, not the fixed-width
			// ReadInt32.
			var length = stream.ReadPackedInt32();
			for (var i = 0; i < length; i++)
			{
				var key = stream.ReadString();
				if (Properties.TryGetValue(key, out var property))
				{
					property.Read(stream, obj);
				}
			}
		}
	}

	/// <summary>
	/// Reflection facade for a single type, normally obtained through the static Get so one
	/// instance serves each type.
	/// </summary>
	public class TypeWrapper
	{
		/// <summary>
		/// Static caches are shared by all wrappers, so each member's attribute array is read from
		/// metadata once and then reused.
		/// </summary>
		private static readonly Dictionary<FieldInfo, Attribute[]> FieldAttributes = new Dictionary<FieldInfo, Attribute[]>();
		private static readonly Dictionary<PropertyInfo, Attribute[]> PropertyAttributes = new Dictionary<PropertyInfo, Attribute[]>();
		private static readonly Dictionary<Type, TypeWrapper> TypeWrappers = new Dictionary<Type, TypeWrapper>();
		private static readonly Dictionary<MethodInfo, Attribute[]> MethodAttributes = new Dictionary<MethodInfo, Attribute[]>();

		public readonly Type Type;

		public readonly Dictionary<string, Property> Properties = new Dictionary<string, Property>();

		public readonly Attribute[] Attributes;

		private readonly Dictionary<string, MethodInfo> Methods = new Dictionary<string, MethodInfo>();
		/// <summary>
		/// Maps an index argument count to the indexer resolved for it.
		/// </summary>
		private readonly Dictionary<int, PropertyInfo> Indexers = new Dictionary<int, PropertyInfo>();

		public TypeWrapper(Type type)
		{
			Type = type;
			Attributes = type.GetCustomAttributes().ToArray();

			// All public members are included regardless of attributes; GetProperties also returns
			// indexers, which are stored under their own name like any other property.
			foreach (var field in type.GetFields())
			{
				Properties[field.Name] = new FieldProperty(field);
			}
			foreach (var prop in type.GetProperties())
			{
				Properties[prop.Name] = new PropertyProperty(prop);
			}

			foreach (var method in type.GetMethods())
			{
				// Overloads share a name, so only the method enumerated last is kept and Invoke
				// always reaches that one.
				Methods[method.Name] = method;
			}
		}

		public abstract class Property
		{
			public readonly Attribute[] Attributes;
			public readonly string Name;
			public readonly Type Type;

			public abstract object Get(object obj);

			public abstract void Set(object obj, object value);

			protected Property(string name, Type type, Attribute[] attributes)
			{
				Name = name;
				Type = type;
				Attributes = attributes;
			}

			/// <summary>
			/// Binds this member description to one specific object instance.
			/// </summary>
			public PropertyWrapper Wrapper(object obj)
			{
				return new PropertyWrapper(obj, this);
			}
		}

		/// <summary>
		/// Throws KeyNotFoundException for a name that is not a public field or property.
		/// </summary>
		public Property this[string name] => Properties[name];

		private class FieldProperty : Property
		{
			private readonly FieldInfo FieldInfo;
			public FieldProperty(FieldInfo fieldInfo)
			: base(fieldInfo.Name, fieldInfo.FieldType, GetCustomAttributes(fieldInfo))
			{
				FieldInfo = fieldInfo;
			}

			public override object Get(object obj)
			{
				return FieldInfo.GetValue(obj);
			}

			public override void Set(object obj, object value)
			{
				FieldInfo.SetValue(obj, value);
			}
		}

		private class PropertyProperty : Property
		{
			private readonly PropertyInfo PropertyInfo;
			public PropertyProperty(PropertyInfo propertyInfo)
			: base(propertyInfo.Name, propertyInfo.PropertyType, GetCustomAttributes(propertyInfo))
			{
				PropertyInfo = propertyInfo;
			}

			public override object Get(object obj)
			{
				return PropertyInfo.GetValue(obj);
			}

			public override void Set(object obj, object value)
			{
				PropertyInfo.SetValue(obj, value);
			}
		}

		private static Attribute[] GetCustomAttributes(FieldInfo fieldInfo)
		{
			// When the lookup yields null, the attributes are read and stored; the assignment
			// expression returns the new array.
			return FieldAttributes.GetValue(fieldInfo) ?? (FieldAttributes[fieldInfo] = fieldInfo.GetCustomAttributes().ToArray());
		}

		private static Attribute[] GetCustomAttributes(PropertyInfo propertyInfo)
		{
			return PropertyAttributes.GetValue(propertyInfo) ?? (PropertyAttributes[propertyInfo] = propertyInfo.GetCustomAttributes().ToArray());
		}

		public bool MethodExists(string name) => Methods.ContainsKey(name);
		public object Invoke(object obj, string method, object[] parameters)
		{
			return Methods[method].Invoke(obj, parameters);
		}

		/// <summary>
		/// Resolves by parameter count only: obj[1, 2] selects the first public property with two
		/// index parameters, ignoring argument types. First throws InvalidOperationException when
		/// none matches, and the result is cached per count.
		/// </summary>
		private PropertyInfo GetIndexer(object[] index)
		{
			var len = index.Length;
			if (!Indexers.TryGetValue(len, out var info))
			{
				info = Indexers[len] = Type.GetProperties().First(x => x.GetIndexParameters().Count() == index.Length);
			}
			return info;
		}

		public object GetByIndex(object obj, object[] index)
		{
			return GetIndexer(index).GetValue(obj, index);
		}

		public void SetByIndex(object obj, object[] index, object value)
		{
			// PropertyInfo.SetValue takes the value before the index arguments.
			GetIndexer(index).SetValue(obj, value, index);
		}

		/// <summary>
		/// Returns the cached wrapper, creating and storing one on first request; constructing
		/// TypeWrapper directly skips this cache.
		/// </summary>
		public static TypeWrapper Get(Type type)
		{
			if (!TypeWrappers.TryGetValue(type, out var wrapper))
			{
				wrapper = TypeWrappers[type] = new TypeWrapper(type);
			}
			return wrapper;
		}

		/// <summary>
		/// Uses the same caching as the field and property overloads, exposed publicly for methods.
		/// </summary>
		public static Attribute[] GetCustomAttributes(MethodInfo propertyInfo)
		{
			return MethodAttributes.GetValue(propertyInfo) ?? (MethodAttributes[propertyInfo] = propertyInfo.GetCustomAttributes().ToArray());
		}
	}
}
