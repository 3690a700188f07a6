/*
 * Describes a TimeSpan property. Its text form is TimeSpan.ToString in the constant format, such
 * as "01:30:00", read back with TimeSpan.TryParse. Every value counts as valid. TryEdit shows a
 * plain StringDialog with no validator and parses the result itself. A cancelled edit or
 * unreadable text gives false with a zero TimeSpan.
 */
using System;
using EvlaLia.Reflection;
using System.Windows.Forms;
using EvlaLia.Windows.Forms.Dialogs;
using EvlaLia.Windows.Common;

namespace EvlaLia.Windows.Editors.Attributes
{
    public class TimeSpanPropertyAttribute : PropertyAttribute
    {
        public TimeSpanPropertyAttribute(string name, string description) 
            : base(name, description, isEditable: true)
        {
            
        }

        public override string ToValueString(object value)
        {
            return value.ToString();
        }

        public override bool TryParse(string value, out object parsed)
        {
			try
			{
                // TryParse without a culture uses the current culture. "1:30" gives 1 hour 30
                // minutes, while a bare "90" gives 90 days.
                if (TimeSpan.TryParse(value, out TimeSpan ts))
                {
                    parsed = ts;
                    return true;
                }
				else
				{
                    parsed = TimeSpan.FromSeconds(0);
                    return false;
                    
                }
			}
            catch
            {
                parsed = TimeSpan.FromSeconds(0);
                return false;
            }
        }

        public override bool IsValid(object value)
        {
            return true;
        }

        public override bool TryEdit(object oldValue, out object newValue)
        {
            using (var dialog = new StringDialog())
            {
                dialog.Title = Description.Translate();
                // The cast needs oldValue to be a boxed TimeSpan; any other value throws before
                // the dialog opens.
                dialog.Value = ((TimeSpan)oldValue).ToString();

                if (dialog.ShowDialog() != DialogResult.OK)
                {
                    newValue = TimeSpan.FromSeconds(0);
                    return false;
                }

                // With no validator on the dialog, bad text is only caught after OK. The typed
                // input is then dropped, and the result is false with zero.
                if (!TimeSpan.TryParse(dialog.Value, out TimeSpan ts))
                {
                    newValue = TimeSpan.FromSeconds(0);
                    return false;
                }

                newValue = ts;
                return true;
            }
        }
    }
}
