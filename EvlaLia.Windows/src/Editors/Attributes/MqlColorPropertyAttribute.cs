/*
 * Describes a colour property stored as an int in the MQL colour encoding. FromMqlColor and
 * ToMqlColor convert it to and from System.Drawing.Color. ToValueString writes the decoded colour
 * through ColorConverter, and TryParse reads text back into the encoded int. TryEdit uses the
 * program's own ColorDialog, and the Color override returns the decoded colour.
 */
using EvlaLia.Data.Wrappers.MQL;
using System.Drawing;
using EvlaLia.Reflection;
using System.Windows.Forms;
using EvlaLia.Windows.Forms.Dialogs;

namespace EvlaLia.Windows.Editors.Attributes
{
    public class MqlColorPropertyAttribute : PropertyAttribute
    {
        public MqlColorPropertyAttribute(string name, string description) 
            : base(name, description, isEditable: true)
        {
            
        }

        public override string ToValueString(object value)
        {
            // The cast needs value to be a boxed int holding the MQL-encoded colour.
            return new ColorConverter().ConvertToString(((int)value).FromMqlColor());
        }

        public override bool TryParse(string value, out object parsed)
        {
            try
            {
                // This returns true whenever ToColor does not throw. Only an exception leads to
                // the catch path, which stores red in MQL encoding and returns false.
                parsed = value.ToColor(System.Drawing.Color.Red).ToMqlColor();
                return true;
            }
            catch
            {
                parsed = System.Drawing.Color.Red.ToMqlColor();
                return false;
            }
        }

        public override bool IsValid(object value)
        {
            return true;
        }

        public override bool TryEdit(object oldValue, out object newValue)
        {
            using (var colorDialog = new EvlaLia.Windows.Forms.Dialogs.ColorDialog())
            {
                colorDialog.Title = "Color".Translate();
                // The dialog starts at the old colour decoded from its int form; a value that is
                // not a boxed int throws here.
                colorDialog.Color = ((int)oldValue).FromMqlColor();

                if (colorDialog.ShowDialog() != DialogResult.OK)
                {
                    // On cancel the out value is encoded red, but the false result marks it as no
                    // change.
                    newValue = System.Drawing.Color.Red.ToMqlColor();
                    return false;
                }

				newValue = colorDialog.Color.ToMqlColor();
				return true;
            }
        }

        public override Color? Color(object value)
        {
            return ((int)value).FromMqlColor();
        }

    }
}
