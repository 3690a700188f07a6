/*
 * Wraps one value of an object as an editable property whose edits are staged and written back
 * only on Commit. Reads return the staged value once one exists, and otherwise the live value from
 * RealValue. The PropertyAttribute converts to and from strings, validates, colours and runs
 * interactive edits. Property_Dynamic supplies RealValue through getter and setter delegates
 * applied to the wrapped object.
 */
using System;
using System.Drawing;

namespace EvlaLia.Reflection.Properties
{
	public abstract class Property
	{
		public readonly PropertyAttribute Attribute;

		public readonly string Name;

		public bool Translate = true;

		protected readonly object Obj;

		protected abstract object RealValue { get; set; }

		private bool Modified;

		private object ModifiedValue;

		protected Property(object obj, string name, PropertyAttribute attribute, Type type)
		{
			Obj = obj;
			Name = name;
			Attribute = attribute;
			// Writes the member type onto the attribute object itself, so any Property sharing
			// that attribute instance sees the last type assigned.
			Attribute.Type = type;
		}

		public string Description => Attribute.Description;
		public bool IsPassword => Attribute.IsPassword;

		public object ObjValue
		{
			get
			{
				return Modified ? ModifiedValue : RealValue;
			}
			set
			{
				ModifiedValue = value;
				Modified = true;
			}
		}

		public string Value
		{
			get => Attribute.ToValueString(ObjValue);
			set
			{
				// A string that fails to parse is dropped, and the staged value stays as it was.
				if (Attribute.TryParse(value, out var parsedValue))
					ObjValue = parsedValue;
			}
		}
		public string DisplayValue => Attribute.ToDisplayString(ObjValue, Translate);
		public bool IsValid => Attribute.IsValid(ObjValue);
		public Color? Color => Attribute.Color(ObjValue);



		public event EventHandler Committed;

		public void Commit()
		{
			// Modified is never reset, so each later Commit writes the staged value again and
			// raises Committed again.
			if (Modified)
			{
				RealValue = ModifiedValue;
				Committed?.Invoke(this, new EventArgs());
			}
		}

		public bool TryEdit()
		{
			// A successful edit only stages the value; Commit is still needed to write it to the
			// object.
			if (Attribute.TryEdit(ObjValue, out var value))
			{
				ObjValue = value;
				return true;
			}
			return false;
		}

	}

	public class Property_Dynamic : Property
	{
		private readonly Func<object, object> Get;
		private readonly Action<object, object> Set;
		public Property_Dynamic(object obj, string name, PropertyAttribute attribute, Type type, Func<object, object> get, Action<object, object> set) : base(obj, name, attribute, type)
		{
			Get = get;
			Set = set;
		}

		protected override object RealValue { get => Get(Obj); set => Set(Obj, value); }
	}
}
