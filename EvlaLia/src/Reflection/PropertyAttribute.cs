using System;
using System.Drawing;

namespace EvlaLia.Reflection
{
	/// <summary>
	/// Marks a field or property as an editable setting. Subclasses decide how the value is
	/// written as text, read back, shown, checked and edited. The defaults suit string values.
	/// </summary>
	[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
	public abstract class PropertyAttribute : Attribute
	{
		/// <summary>
		/// The key the value is saved and looked up under; it need not be the member's name.
		/// </summary>
		public readonly string Name;

		public readonly string Description;

		/// <summary>
		/// Only editable settings are listed in property editors.
		/// </summary>
		public readonly bool IsEditable;

		/// <summary>
		/// Editors hide the value.
		/// </summary>
		public bool IsPassword;

		/// <summary>
		/// Subclasses check their bounds or emptiness only when this is set.
		/// </summary>
		public bool Required;

		/// <summary>
		/// The type of the member, set when a Property wraps it.
		/// </summary>
		public Type Type { get; set; }

		protected PropertyAttribute(string name, string description, bool isEditable = true)
		{
			Name = name;
			Description = description;
			IsEditable = isEditable;
		}

		public virtual string ToValueString(object value)
		{
			return value?.ToString();
		}

		/// <summary>
		/// Returns false, with parsed unusable, when the text is not a value of this kind.
		/// </summary>
		public virtual bool TryParse(string value, out object parsed)
		{
			parsed = value;
			return true;
		}

		public virtual string ToDisplayString(object value, bool translate)
		{
			return ToValueString(value);
		}

		public abstract bool IsValid(object value);

		/// <summary>
		/// Lets the user edit oldValue. False means the edit was cancelled and newValue is not to
		/// be used.
		/// </summary>
		public abstract bool TryEdit(object oldValue, out object newValue);

		/// <summary>
		/// The colour to show the value in, or null for the editor's own colour.
		/// </summary>
		public virtual Color? Color(object value)
		{
			return null;
		}
	}
}
