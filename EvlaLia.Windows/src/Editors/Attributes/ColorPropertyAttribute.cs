/*
 * Describes a Color property to the property editor: colors are written to and read from text,
 * every value passes IsValid, and editing opens a color dialog seeded with the current color. Red
 * is the fallback both when parsing throws and when the dialog is cancelled, and it comes with a
 * false result, so callers must check the return value.
 */
using System.Drawing;
using System.Windows.Forms;
using EvlaLia.Reflection;

namespace EvlaLia.Windows.Editors.Attributes
{
    public class ColorPropertyAttribute : PropertyAttribute
    {
        public ColorPropertyAttribute(string name, string description)
            : base(name, description)
        {
        }

        public override string ToValueString(object value)
        {
            return new ColorConverter().ConvertToString((Color)value);
        }

        public override bool TryParse(string value, out object parsed)
        {
            try
            {
                parsed = value.ToColor(System.Drawing.Color.Red);
                return true;
            }
            catch
            {
                parsed = System.Drawing.Color.Red;
                return false;
            }
        }

        public override bool IsValid(object value)
        {
            return true;
        }

        public override bool TryEdit(object oldValue, out object newValue)
        {
            using (EvlaLia.Windows.Forms.Dialogs.ColorDialog d = new EvlaLia.Windows.Forms.Dialogs.ColorDialog() { Title = "Color".Translate(), Color = (Color)oldValue })
            {
                if (d.ShowDialog() != DialogResult.OK)
                {
                    newValue = System.Drawing.Color.Red;
                    return false;
                }

                newValue = d.Color;
                return true;
            }
        }

        public override Color? Color(object value)
        {
            // Hands back the value itself cast to Color, so a value that is not a Color throws
            // InvalidCastException.
            return (Color)value;
        }
    }
}
