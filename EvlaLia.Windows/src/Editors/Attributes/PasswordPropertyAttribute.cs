/*
 * Describes a string property whose text is a password. The constructor sets IsPassword, which
 * PropertiesForm uses to replace the shown value with asterisks. TryEdit masks input in the
 * StringDialog. When Required is set, an empty or whitespace-only value is invalid; otherwise
 * anything passes.
 */
using System;
using EvlaLia.Reflection;
using System.Windows.Forms;
using EvlaLia.Windows.Forms.Dialogs;
using EvlaLia.Windows.Common;

namespace EvlaLia.Windows.Editors.Attributes
{
    public class PasswordPropertyAttribute : PropertyAttribute
    {
        public PasswordPropertyAttribute(string name, string description) 
            : base(name, description, isEditable: true)
        {
            // This is set after the base constructor runs, so every instance is a password
            // property no matter what the base sets.
            IsPassword = true;
        }

        public override bool IsValid(object value)
        {
            if (!Required)
                return true;

            return !String.IsNullOrWhiteSpace((string)value);
        }

        public override bool TryEdit(object oldValue, out object newValue)
        {
            using (var stringDialog = new StringDialog())
            {
                stringDialog.Title = Description.Translate();
                stringDialog.Hint = Description.Translate();
                stringDialog.Value = (string) oldValue;
                stringDialog.IsPassword = true;

                if (stringDialog.ShowDialog() != DialogResult.OK)
                {
                    newValue = null;
                    return false;
                }

                newValue = stringDialog.Value;
                return true;
            }
        }
    }
}
