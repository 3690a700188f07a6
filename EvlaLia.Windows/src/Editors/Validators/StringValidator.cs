/*
 * Validators return an error message, or null to accept; this base class accepts everything.
 */
namespace EvlaLia.Windows.Editors.Validators
{
    public class StringValidator
    {
        public virtual string Validate(string value) => null;
    }
}
