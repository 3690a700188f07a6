using System;

namespace EvlaLia.Reflection
{
	/// <summary>
	/// One field or property of one object, read and written through its TypeWrapper.Property.
	/// </summary>
	public class PropertyWrapper
	{
		public readonly object Object;

		public readonly TypeWrapper.Property Property;

		public PropertyWrapper(object obj, TypeWrapper.Property property)
		{
			Object = obj;
			Property = property;
		}

		public string Name => Property.Name;

		public Type Type => Property.Type;

		public Attribute[] Attributes => Property.Attributes;

		public dynamic Value
		{
			get => Property.Get(Object);
			set => Property.Set(Object, (object)value);
		}
	}
}
