/*
 * Describes a DateTime property. ToValueString writes the value through ToDateTimeString and
 * TryParse reads it back in the invariant culture. TryEdit shows a DateTimeDialog that starts at
 * the old value and is titled with the translated description. Every value counts as valid. On a
 * failed parse or a cancelled edit the out value is DateTime.Now, and the false result marks it as
 * not a real result.
 */
using System;
using EvlaLia.Reflection;
using System.Windows.Forms;
using EvlaLia.Windows.Forms.Dialogs;
using EvlaLia.Windows.Common;
using System.Globalization;

namespace EvlaLia.Windows.Editors.Attributes
{
    public class DateTimePropertyAttribute : PropertyAttribute
    {
        public DateTimePropertyAttribute(string name, string description) 
            : base(name, description, isEditable: true)
        {
            
        }

        public override string ToValueString(object value)
        {
            return ((DateTime)value).ToDateTimeString();
        }

        public override bool TryParse(string value, out object parsed)
        {
			try
			{
                // The invariant culture makes stored text read the same whatever the user's
                // regional date settings are.
                if (DateTime.TryParse(value, CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime dt))
                {
                    parsed = dt;
                    return true;
                }
				else
				{
                    parsed = DateTime.Now;
                    return false;
                }

            }
            catch
            {
                parsed = DateTime.Now;
                return false;
            }
        }

        public override bool IsValid(object value)
        {
            return true;
        }

        public override bool TryEdit(object oldValue, out object newValue)
        {
            using (var dialog = new DateTimeDialog())
            {
                dialog.Title = Description.Translate();
                // The cast needs oldValue to be a boxed DateTime; null or any other type throws
                // here.
                dialog.Value = (DateTime)oldValue;

                if (dialog.ShowDialog() != DialogResult.OK)
                {
                    newValue = DateTime.Now;
                    return false;
                }

                newValue = dialog.Value;
                return true;
            }
        }
    }
}
