/*
 * Describes a boolean property for the properties editor. Values are stored as bool and shown as
 * "Yes" or "No", optionally translated. Text is read back with Boolean.TryParse, and editing flips
 * the current value without opening a dialog. Optional icon names for the true and false states
 * are kept alongside.
 */
using System;
using EvlaLia.Reflection;
using System.Windows.Forms;
using EvlaLia.Windows.Forms.Dialogs;
using EvlaLia.Windows.Common;
using EvlaLia.Data.Wrappers.MQL;
using System.Media;

namespace EvlaLia.Windows.Editors.Attributes
{
    public class BoolPropertyAttribute : PropertyAttribute
    {
        public readonly string TrueIcon;

        public readonly string FalseIcon;

        public BoolPropertyAttribute(string name, string description, string trueIcon = null, string falseIcon = null) : base(name, description, isEditable: true)
        {
            TrueIcon = trueIcon;
            FalseIcon = falseIcon;
        }

        /// <summary>
        /// Both names must have a value; a single icon on its own counts as no icons.
        /// </summary>
        public bool HasIcons => TrueIcon.HasValue() && FalseIcon.HasValue();

        public override string ToValueString(object value)
        {
            return value.CastValue<bool>().ToString();
        }

        public override string ToDisplayString(object value, bool translate)
        {
            // The display text is always the fixed words "Yes" or "No", translated only when
            // asked, while ToValueString gives bool.ToString, which is "True" or "False".
            string raw = RawDisplayString(value.CastValue<bool>());
            return translate ? raw.Translate() : raw;
        }

        private string RawDisplayString(bool value)
        {
            return value ? "Yes" : "No";
        }

        public override bool TryParse(string value, out object parsed)
        {
            // Boolean.TryParse ignores case, so "true" and "TRUE" both parse. On failure the
            // output is false and the method reports false.
            if (Boolean.TryParse(value, out bool b))
            {
                parsed = b;
                return true;
            }
            else
            {
                parsed = false;
                return false;
            }
        }

        public override bool IsValid(object value)
        {
            return true;
        }

        public override bool TryEdit(object oldValue, out object newValue)
        {
            // The edit always toggles the value, so true becomes false, and it always reports a
            // change.
            newValue = !oldValue.CastValue<bool>();
            return true;
        }
    }
}
