using System;

namespace EvlaLia.Reflection
{
	/// <summary>
	/// Registers a class with a ClassFactory under Name. Subclasses of a registered class do not
	/// inherit the registration; each one needs its own attribute.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class, Inherited = false)]
	public abstract class ClassFactoryAttribute : Attribute
	{
		/// <summary>
		/// The factory key. It may be dotted, e.g. "Trade.Market", which IncrementalORM reads as
		/// table and subtype.
		/// </summary>
		public readonly string Name;

		protected ClassFactoryAttribute(string name)
		{
			Name = name;
		}
	}
}
