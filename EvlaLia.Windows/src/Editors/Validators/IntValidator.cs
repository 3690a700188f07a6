/*
 * Checks that text is non-empty, is a 32-bit integer according to Format.IsInt32, and lies within
 * MinValue..MaxValue inclusive. It returns the first failing message, or null if all pass.
 */
using System;

namespace EvlaLia.Windows.Editors.Validators
{
    public class IntValidator : StringHasValueValidator
    {
        public readonly int MinValue;
        public readonly int MaxValue;

        public IntValidator(int minValue = Int32.MinValue, int maxValue = Int32.MaxValue)
        {
            MinValue = minValue;
            MaxValue = maxValue;
        }

        public override string Validate(string value)
        {
            if (base.Validate(value) != null)
                return base.Validate(value);

            // Text such as "3.5" fails this step, before the range checks run.
            if (!Format.IsInt32(value))
                return "Enter an integer number";

            if (Format.ToInt32(value, 0) < MinValue)
                return "Must be not lower than " + MinValue;

            if (Format.ToInt32(value, 0) > MaxValue)
                return "Must be not higher than " + MaxValue;

            return null;
        }
    }
}
