/*
 * Checks a string first with the non-empty base check and then requires that directory to exist.
 * It returns an error message, or null if both pass.
 */
using System.IO;

namespace EvlaLia.Windows.Editors.Validators
{
    public class DirectoryExistValidator : StringHasValueValidator
    {
        public override string Validate(string value)
        {
            if (base.Validate(value) != null)
                return base.Validate(value);

            if (!Directory.Exists(value))
                return "Folder not found";

            return null;
        }
    }
}
