/*
 * Describes a property naming an icon from Program.FontIcons. When Required is set, a value is
 * valid only if that collection contains it; otherwise anything passes. TryEdit shows an
 * IconDialog without preselecting the old value.
 */
using System;
using EvlaLia.Reflection;
using System.Windows.Forms;
using EvlaLia.Windows.Forms.Dialogs;
using EvlaLia.Windows.Common;
using EvlaLia.Windows.Forms.Charts;

namespace EvlaLia.Windows.Editors.Attributes
{
    public class IconPropertyAttribute : PropertyAttribute
    {
        public IconPropertyAttribute(string name, string description) 
            : base(name, description, isEditable: true)
        {
            
        }

        public override bool IsValid(object value)
        {
            if (!Required)
                return true;

            return Program.FontIcons.Contains((string)value);
        }

        public override bool TryEdit(object oldValue, out object newValue)
        {
            using (var dialog = new IconDialog())
            {
                dialog.Title = Description.Translate();

                // Pressing OK with no icon picked is treated like cancelling: newValue is null and
                // the result is false.
                if (dialog.ShowDialog() == DialogResult.OK && dialog.Value.HasValue())
                {
                    newValue = dialog.Value;
                    return true;
                }

                newValue = null;
                return false;
            }
        }
    }
}
