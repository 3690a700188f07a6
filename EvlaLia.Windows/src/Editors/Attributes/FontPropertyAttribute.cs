/*
 * Describes a property that holds a font family name as a string. IsValid accepts a name only if a
 * 10-point Font can be built from it and the name is not blank. TryEdit edits the name in a
 * StringDialog guarded by FontValidator. That validator also requires the created font's name to
 * match the text, and input is masked when IsPassword is set.
 */
using System;
using System.Drawing;
using EvlaLia.Reflection;
using System.Windows.Forms;
using EvlaLia.Windows.Forms.Dialogs;
using EvlaLia.Windows.Common;
using EvlaLia.Windows.Editors.Validators;
using MetroFramework;

namespace EvlaLia.Windows.Editors.Attributes
{
    public class FontPropertyAttribute : PropertyAttribute
    {
        public FontPropertyAttribute(string name, string description) 
            : base(name, description, isEditable: true)
        {
            
        }

        public override bool IsValid(object value)
        {
            try
            {
                // The font is built only to see whether construction throws, then disposed right
                // away to release its handle.
                var font = new Font((string)value, 10);
                font.Dispose();
            }
            catch
            {
                return false;
            }
            
            // An empty or whitespace-only name is rejected even if building the font succeeded.
            return !String.IsNullOrWhiteSpace((string)value);
        }

        public override bool TryEdit(object oldValue, out object newValue)
        {
            using (var stringDialog = new StringDialog())
            {
                stringDialog.Title = Description.Translate();
                stringDialog.Hint = Description.Translate();
                stringDialog.Value = (string) oldValue;
                stringDialog.IsPassword = IsPassword;
                // FontValidator is stricter than IsValid: it also compares the resolved face name
                // with the entered text, ignoring case.
                stringDialog.Validator = new FontValidator();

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
