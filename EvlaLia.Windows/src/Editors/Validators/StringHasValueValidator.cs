/*
 * The base check for required text: null or empty gives "Value required", while whitespace-only
 * text passes.
 */
using System;


namespace EvlaLia.Windows.Editors.Validators
{
    public class StringHasValueValidator : StringValidator
    {
        public override string Validate(string value)
        {
            if (String.IsNullOrEmpty(value))
                return "Value required";

			return null;
        }
    }
}
