/*
 * Checks that text is non-empty, is a number according to Format.IsDouble, and lies within
 * MinValue..MaxValue inclusive. It returns the first failing message, or null if all pass.
 */
using System;

namespace EvlaLia.Windows.Editors.Validators
{
    public class DoubleValidator : StringHasValueValidator
    {
        public readonly double MinValue;
        public readonly double MaxValue;

        public DoubleValidator(double minValue = Double.MinValue, double maxValue = Double.MaxValue)
        {
            MinValue = minValue;
            MaxValue = maxValue;
        }

        public override string Validate(string value)
        {
            if (base.Validate(value) != null)
                return base.Validate(value);

            if (!Format.IsDouble(value))
                return "Enter a double number";

            // For example, with bounds 0..10, "-1" fails here and "11" gives "Must be not higher
            // than 10".
            if (Format.ToDouble(value, 0) < MinValue)
                return "Must be not lower than " + MinValue;

            if (Format.ToDouble(value, 0) > MaxValue)
                return "Must be not higher than " + MaxValue;

            return null;
        }
    }
}
