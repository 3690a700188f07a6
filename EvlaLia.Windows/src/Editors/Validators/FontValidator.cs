/*
 * Accepts a face name only if a Font built from it reports the same name, ignoring case. A name
 * the system resolves to a different family is therefore rejected, and any exception also counts
 * as invalid.
 */
using System;
using System.Drawing;

namespace EvlaLia.Windows.Editors.Validators
{
    public class FontValidator : StringValidator
    {
        public override string Validate(string value)
        {
            try
            {
                var font = new Font(value, 10);

                if (font.Name.ToLower() != value.ToLower())
                    return "Invalid font face";

                font.Dispose();

                return null;
            }
            catch
            {
                return "Invalid font face";
            }
        }
    }
}
