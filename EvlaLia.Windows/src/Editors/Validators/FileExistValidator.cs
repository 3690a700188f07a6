/*
 * Checks a string first with the non-empty base check and then requires that file to exist. It
 * returns an error message, or null if both pass.
 */
using System.IO;

namespace EvlaLia.Windows.Editors.Validators
{
    public class FileExistValidator : StringHasValueValidator
    {
        public override string Validate(string value)
        {
            if (base.Validate(value) != null)
                return base.Validate(value);

            if (!File.Exists(value))
                return "File not found";
            
            return null;
        }
    }
}
