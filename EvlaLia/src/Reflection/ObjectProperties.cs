using System.Collections;
using System.Collections.Generic;
using System.Linq;
using EvlaLia.Reflection.Properties;

namespace EvlaLia.Reflection
{
	/// <summary>
	/// The settings of one object: each public field or property marked with a PropertyAttribute,
	/// under the attribute's name, plus the settings listed by any member marked [Properties].
	/// Changes are staged on each Property and reach the object on Commit.
	/// </summary>
	public class ObjectProperties : IEnumerable<Property>
	{
		private readonly List<Property> Properties = new List<Property>();

		public ObjectProperties(object obj)
		{
			foreach (var member in TypeWrapper.Get(obj.GetType()).Properties.Values)
			{
				var attribute = member.Attributes.OfType<PropertyAttribute>().FirstOrDefault();
				if (attribute != null)
					Properties.Add(new Property_Dynamic(obj, attribute.Name, attribute, member.Type, member.Get, member.Set));
				else if (member.Attributes.OfType<PropertiesAttribute>().Any())
					Properties.AddRange((IEnumerable<Property>)member.Get(obj) ?? Enumerable.Empty<Property>());
			}
		}

		/// <summary>
		/// The value text of the named setting, or null when there is none.
		/// </summary>
		public string this[string name] => Find(name)?.Value;

		public bool IsValid => Properties.All(x => x.IsValid);

		public void Commit()
		{
			foreach (var property in Properties)
				property.Commit();
		}

		/// <summary>
		/// One "Name=Value" line per setting. A value holding line breaks goes on over the
		/// following lines, so on reading, a line that does not start with a known name and '='
		/// continues the value before it. Reading applies the values that parse and pass IsValid,
		/// and ignores unknown names; the other settings keep their values.
		/// </summary>
		public string Text
		{
			get => string.Join("\n", Properties.Select(x => x.Name + "=" + x.Value));
			set
			{
				var texts = new List<KeyValuePair<Property, string>>();
				foreach (var line in (value ?? "").Split('\n').Select(x => x.TrimEnd('\r')))
				{
					var separator = line.IndexOf('=');
					var property = separator > 0 ? Find(line.Substring(0, separator)) : null;
					if (property != null)
						texts.Add(new KeyValuePair<Property, string>(property, line.Substring(separator + 1)));
					else if (texts.Count > 0)
						texts[texts.Count - 1] = new KeyValuePair<Property, string>(texts[texts.Count - 1].Key, texts[texts.Count - 1].Value + "\n" + line);
				}

				foreach (var text in texts)
				{
					text.Key.Value = text.Value;
					if (text.Key.IsValid)
						text.Key.Commit();
				}
			}
		}

		private Property Find(string name) => Properties.FirstOrDefault(x => x.Name == name);

		public static string Serialize(object obj)
		{
			return new ObjectProperties(obj).Text;
		}

		public static void Deserialize(object obj, string text)
		{
			new ObjectProperties(obj).Text = text;
		}

		/// <summary>
		/// Gives target the settings of source. Both should be of the same type.
		/// </summary>
		public static void Copy(object source, object target)
		{
			Deserialize(target, Serialize(source));
		}

		public IEnumerator<Property> GetEnumerator() => Properties.GetEnumerator();

		IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
	}
}
