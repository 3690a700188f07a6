using System;
using System.Collections.Generic;

namespace EvlaLia.Reflection
{
	/// <summary>
	/// Converts between the members of an enum and the integers scripts use for them (the
	/// members' own values, as MqlConstants lists them).
	/// </summary>
	public class EnumReflector
	{
		private readonly Dictionary<int, object> Values = new Dictionary<int, object>();
		private readonly Dictionary<object, int> Indexes = new Dictionary<object, int>();

		public EnumReflector(Type enumType)
		{
			foreach (var value in Enum.GetValues(enumType))
			{
				var index = Convert.ToInt32(value);
				Values[index] = value;
				Indexes[value] = index;
			}
		}

		/// <summary>
		/// The member whose value is index, or defaultValue when there is none.
		/// </summary>
		public object GetValue(int index, object defaultValue)
		{
			return Values.TryGetValue(index, out var value) ? value : defaultValue;
		}

		/// <summary>
		/// The value of the member, or defaultIndex when value is not a member of the enum.
		/// </summary>
		public int GetIndex(object value, int defaultIndex)
		{
			return value != null && Indexes.TryGetValue(value, out var index) ? index : defaultIndex;
		}
	}
}
