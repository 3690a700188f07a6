using System.Reflection;

namespace EvlaLia.Reflection
{
	public static class ClassFactory
	{
		/// <summary>
		/// Builds a factory of the classes deriving from T that carry TAttribute. A null assembly
		/// means the assembly that declares T.
		/// </summary>
		public static ClassFactory<T> Build<T, TAttribute>(Assembly assembly = null) where TAttribute : ClassFactoryAttribute
		{
			var factory = new ClassFactory<T>();
			factory.Add<TAttribute>(assembly ?? typeof(T).Assembly);
			return factory;
		}
	}
}
