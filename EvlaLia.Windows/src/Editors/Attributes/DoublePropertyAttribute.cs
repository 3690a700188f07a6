/*
 * Describes a double property limited by MinValue and MaxValue, which default to the full double
 * range. Text is written and read in the invariant culture. TryEdit shows a StringDialog whose
 * hint states the range and whose DoubleValidator enforces the same bounds, then turns the
 * accepted text back into a double. IsValid applies the bounds only when Required is set.
 */
using System;
using EvlaLia.Reflection;
using System.Windows.Forms;
using EvlaLia.Windows.Forms.Dialogs;
using EvlaLia.Windows.Common;
using EvlaLia.Windows.Editors.Validators;
using System.Globalization;

namespace EvlaLia.Windows.Editors.Attributes
{
    public class DoublePropertyAttribute : PropertyAttribute
    {
        /// <summary>
        /// These are public fields rather than readonly, so an attribute usage can narrow the range
        /// with named arguments such as MinValue = 0.
        /// </summary>
        public double MinValue = Double.MinValue;

        public double MaxValue = Double.MaxValue;

        public DoublePropertyAttribute(string name, string description) 
            : base(name, description, isEditable: true)
        {
            
        }

        public override bool TryParse(string str, out object parsed)
        {
            // NumberStyles.Float accepts a sign, a decimal point and an exponent but no thousands
            // separators. For example, "1.5e3" gives 1500, while "1,500" fails.
            if (Double.TryParse(str, NumberStyles.Float, CultureInfo.InvariantCulture, out double value))
            {
                parsed = value;
                return true;
            }
            else
            {
                parsed = null;
                return false;
            }
        }

        public override string ToValueString(object value)
        {
            return ((double)value).ToInvariantString();
        }

        public override bool IsValid(object value)
        {
            // When Required is not set, every value passes, even one outside MinValue..MaxValue.
            if (!Required)
                return true;

            if ((double) value < MinValue || (double) value > MaxValue)
                return false;

            return true;
        }

        public override bool TryEdit(object oldValue, out object newValue)
        {
            using (var stringDialog = new StringDialog())
            {
                stringDialog.Title = Description.Translate();
                // The translated pattern is filled with the invariant text of both bounds. With
                // MinValue 0 and MaxValue 10, the hint is the description followed by " (from 0 to
                // 10)".
                stringDialog.Hint = Description.Translate() + Format.R(" (from {0} to {1})".Translate(), new[] { MinValue.ToInvariantString(), MaxValue.ToInvariantString() });
                stringDialog.Value = ((double)oldValue).ToInvariantString();
                // The dialog checks input against the same bounds, so the validator and IsValid
                // agree on the range.
                stringDialog.Validator = new DoubleValidator(MinValue, MaxValue);

                if (stringDialog.ShowDialog() != DialogResult.OK)
                {
                    newValue = null;
                    return false;
                }

                newValue = stringDialog.Value.ToDouble(0);
                return true;
            }
        }
    }
}
