using System;
using System.Collections.Generic;
using System.Linq;

namespace EvlaLia.Reflection
{
	/// <summary>
	/// Reaches the members of one object by name through the cached TypeWrapper of its type.
	/// </summary>
	public class ObjectWrapper
	{
		public readonly object Object;

		public readonly TypeWrapper TypeWrapper;

		public ObjectWrapper(object obj)
		{
			Object = obj;
			TypeWrapper = TypeWrapper.Get(obj.GetType());
		}

		/// <summary>
		/// Throws KeyNotFoundException for a name the type does not expose.
		/// </summary>
		public dynamic this[string name]
		{
			get => TypeWrapper[name].Get(Object);
			set => TypeWrapper[name].Set(Object, (object)value);
		}

		public dynamic GetByIndex(object[] index)
		{
			return TypeWrapper.GetByIndex(Object, index);
		}

		public void SetByIndex(object[] index, object value)
		{
			TypeWrapper.SetByIndex(Object, index, value);
		}

		public dynamic Invoke(string method, params object[] parameters)
		{
			return TypeWrapper.Invoke(Object, method, parameters);
		}

		/// <summary>
		/// Returns false, without calling anything, when the method does not exist.
		/// </summary>
		public bool InvokeIfExists(string method, object[] parameters)
		{
			if (!MethodExists(method))
				return false;
			Invoke(method, parameters);
			return true;
		}

		public bool MethodExists(string name) => TypeWrapper.MethodExists(name);

		/// <summary>
		/// Null for a name the type does not expose.
		/// </summary>
		public PropertyWrapper GetPropertyWrapper(string name)
		{
			return TypeWrapper.Properties.TryGetValue(name, out var property) ? property.Wrapper(Object) : null;
		}

		/// <summary>
		/// The members carrying an attribute whose type is named attributeName, with or without
		/// the "Attribute" suffix, keyed by member name.
		/// </summary>
		public IEnumerable<KeyValuePair<string, PropertyWrapper>> GetPropertyWrappersWithAttribute(string attributeName)
		{
			return TypeWrapper.Properties.Values
				.Where(x => x.Attributes.Any(a => a.GetType().Name == attributeName || a.GetType().Name == attributeName + "Attribute"))
				.Select(x => new KeyValuePair<string, PropertyWrapper>(x.Name, x.Wrapper(Object)));
		}
	}
}
