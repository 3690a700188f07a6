/*
 * Describes a property that holds timeframes as one string, stored and parsed without change. The
 * display text comes from DefaultValue with "*" as its argument. Every value counts as valid.
 * TryEdit needs quotes from the active data set and hands them, with the old string, to a
 * TimeframesDialog.
 */
using EvlaLia.Reflection;
using System.Windows.Forms;
using EvlaLia.Windows.Forms.Dialogs;
using EvlaLia.Windows.Common;
using EvlaLia.Windows.Forms;
using EvlaLia.Windows.Forms.Charts;

namespace EvlaLia.Windows.Editors.Attributes
{
    public class TimeframesPropertyAttribute : PropertyAttribute
    {
        public TimeframesPropertyAttribute(string name, string description) 
            : base(name, description, isEditable: true)
        {
            
        }

        public override string ToValueString(object value)
        {
            return (string) value;
        }

        public override bool TryParse(string value, out object parsed)
        {
            // Parsing never fails: any text, empty text included, becomes the value as it is.
            parsed = value;
            return true;
        }

        public override bool IsValid(object value)
        {
            return true;
        }

        public override string ToDisplayString(object value, bool translate)
        {
			return ((string)value).DefaultValue("*");
        }

        public override bool TryEdit(object oldValue, out object newValue)
        {
            // Without an active data set or its quotes no dialog is shown, and the edit returns
            // null with false.
            if (Program.DataManager.ActiveQuotesDataSet == null || Program.DataManager.ActiveQuotesDataSet.Quotes == null)
            {
                newValue = null;
                return false;
            }

            using (var dialog = new TimeframesDialog())
            {
                dialog.Quotes = Program.DataManager.ActiveQuotesDataSet.Quotes;
                // Unlike the other editors here, this sets the dialog's Text rather than a Title.
                dialog.Text = Description.Translate();
                dialog.Timeframes = (string)oldValue;

                if (dialog.ShowDialog() != DialogResult.OK)
                {
                    newValue = null;
                    return false;
                }

                newValue = dialog.Timeframes;
                return true;
            }
        }
    }
}
