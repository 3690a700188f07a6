using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace EvlaLia.Reflection
{
	/// <summary>
	/// Creates subclasses of T by the name their ClassFactoryAttribute gives, and tells the name
	/// of a type or instance. Types keep the order in which they were added.
	/// </summary>
	public class ClassFactory<T>
	{
		private readonly Dictionary<string, Type> TypesByName = new Dictionary<string, Type>();
		private readonly Dictionary<Type, ClassFactoryAttribute> Attributes = new Dictionary<Type, ClassFactoryAttribute>();
		private readonly List<Type> TypeList = new List<Type>();

		public IEnumerable<Type> Types => TypeList;

		/// <summary>
		/// Adds every non-abstract class of the assembly that derives from T and carries
		/// TAttribute. A name that is already taken is given to the type added last.
		/// </summary>
		public void Add<TAttribute>(Assembly assembly) where TAttribute : ClassFactoryAttribute
		{
			foreach (var type in assembly.GetTypes().Where(x => x.IsClass && !x.IsAbstract && typeof(T).IsAssignableFrom(x)))
			{
				var attribute = type.GetCustomAttribute<TAttribute>(false);
				if (attribute == null || Attributes.ContainsKey(type))
					continue;

				TypesByName[attribute.Name] = type;
				Attributes[type] = attribute;
				TypeList.Add(type);
			}
		}

		public bool Contains(Type type) => type != null && Attributes.ContainsKey(type);

		public bool Contains(string name) => name != null && TypesByName.ContainsKey(name);

		/// <summary>
		/// Null for a type the factory does not hold.
		/// </summary>
		public string GetName(Type type)
		{
			return Attributes.TryGetValue(type, out var attribute) ? attribute.Name : null;
		}

		public string GetName<TT>() where TT : T => GetName(typeof(TT));

		public string GetName(T instance) => GetName(instance.GetType());

		/// <summary>
		/// Null for a type the factory does not hold, or whose attribute is not a TAttribute.
		/// </summary>
		public TAttribute GetAttribute<TAttribute>(Type type) where TAttribute : ClassFactoryAttribute
		{
			return Attributes.TryGetValue(type, out var attribute) ? attribute as TAttribute : null;
		}

		/// <summary>
		/// Throws KeyNotFoundException for an unknown name, so callers test Contains first. The
		/// arguments go to the matching constructor; none (or null) means the parameterless one.
		/// </summary>
		public T CreateInstance(string name, params object[] args)
		{
			if (!TypesByName.TryGetValue(name, out var type))
				throw new KeyNotFoundException("Unknown " + typeof(T).Name + " \"" + name + "\"");
			return (T)Activator.CreateInstance(type, args);
		}

		public TT CreateInstance<TT>(string name) where TT : T => (TT)CreateInstance(name);
	}
}
