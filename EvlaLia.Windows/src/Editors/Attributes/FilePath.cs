/*
 * Defines property-editor attributes for folders, input and output files, enums, integers,
 * single-line strings and multi-line text. Each pairs IsValid with TryEdit, which opens a modal
 * dialog or file picker and returns true with the chosen value, or false with null when the user
 * cancels. Where IsValid checks anything, it does so only when Required is set, so an optional
 * property passes whatever its content. Some types also override TryParse, ToValueString and
 * ToDisplayString to convert between a value and its text.
 */
using EvlaLia.Reflection;
using EvlaLia.Windows.Common;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;

using EvlaLia.Windows.Editors.Validators;

namespace EvlaLia.Windows.Editors.Attributes
{
    public class FolderPropertyAttribute : PropertyAttribute
    {
        public FolderPropertyAttribute(string name, string description)
            : base(name, description)
        {
        }

        public override bool IsValid(object value)
        {
            if (!Required)
                return true;

            // A required folder only needs a non-blank path; whether it exists is not checked.
            return !string.IsNullOrWhiteSpace((string)value);
        }

        public override bool TryEdit(object oldValue, out object newValue)
        {
            using (FolderBrowserDialog d = new FolderBrowserDialog() { Description = Description.Translate() })
            {
                // A null old value leaves the dialog at its default starting folder.
                if (oldValue != null)
                    d.SelectedPath = (string)oldValue;

                if (d.ShowDialog() != DialogResult.OK)
                {
                    newValue = null;
                    return false;
                }

                newValue = d.SelectedPath;
                return true;
            }
        }
    }

    public class InputFilePropertyAttribute : PropertyAttribute
    {
        /// <summary>
        /// Given without a leading dot, since the code adds one for the default extension and in
        /// the filter; null falls back to an all-files filter.
        /// </summary>
        public string Extention;

        public InputFilePropertyAttribute(string name, string description)
            : base(name, description)
        {
        }

        public override bool IsValid(object value)
        {
            if (!Required)
                return true;

            if (string.IsNullOrWhiteSpace((string)value))
                return false;

            // A required input file must also exist on disk at the moment of the check.
            return File.Exists((string)value);
        }

        public override bool TryEdit(object oldValue, out object newValue)
        {
            var path = Win.OpenFileDialog(Description.Translate(), "." + Extention, FileExtentions);
            // When HasValue reports no path, the dialog counts as cancelled.
            if (!path.HasValue())
            {
                newValue = null;
                return false;
            }

            // A non-null result is an error message; it is shown to the user and the edit is
            // rejected with null.
            string error = Validator.Validate(path);
            if (error != null)
            {
                MessageBox.Show(error, "Invalid value", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                newValue = null;
                return false;
            }

            newValue = path;
            return true;
        }

        private StringValidator Validator { get { return new FileExistValidator(); } }

        private string FileExtentions
        {
            get
            {
                if (Extention == null)
                    return "All Files (*.*)|*.*";

                // The filter follows the WinForms label|pattern pairs: one entry labelled with
                // Description for the configured extension, then an All Files entry.
                return "{0} (*.{1})|*.{1}|All Files (*.*)|*.*".R(Description, Extention);
            }
        }
    }

    public class OutputFilePropertyAttribute : PropertyAttribute
    {
        public string Extention;

        public OutputFilePropertyAttribute(string name, string description)
            : base(name, description)
        {
        }

        public override bool IsValid(object value)
        {
            if (!Required)
                return true;

            // Unlike the input variant, only a non-blank path is required, so a file that does not
            // exist yet is accepted.
            return !string.IsNullOrWhiteSpace((string)value);
        }

        public override bool TryEdit(object oldValue, out object newValue)
        {
            // The save dialog starts from the current path, or from an empty string when there is
            // none.
            var path = Win.SaveFileDialog(Description.Translate(), oldValue == null ? "" : (string)oldValue, "." + Extention, FileExtentions);
            if (!path.HasValue())
            {
                newValue = null;
                return false;
            }

            newValue = path;
            return true;
        }

        private string FileExtentions
        {
            get
            {
                if (Extention == null)
                    return "All Files (*.*)|*.*";

                return "{0} (*.{1})|*.{1}|All Files (*.*)|*.*".R(Description, Extention);
            }
        }
    }

    public class EnumPropertyAttribute : PropertyAttribute
    {
        public EnumPropertyAttribute(string name, string description)
            : base(name, description)
        {
        }

        public override bool TryParse(string value, out object parsed)
        {
            try
            {
                // Empty input is rejected before Enum.Parse, and names Enum.Parse refuses end up
                // in the catch, so every failure yields null and false.
                if (!value.HasValue())
                {
                    parsed = null;
                    return false;
                }

                parsed = System.Enum.Parse(Type, value);
                return true;
            }
            catch
            {
                parsed = null;
                return false;
            }
        }

        public override bool IsValid(object value)
        {
            return true;
        }

        public override string ToValueString(object value)
        {
            return value.ToString();
        }

        public override string ToDisplayString(object value, bool translate)
        {
            if (!translate)
                return value.ToString();

            // The second argument is built from the enum type name, a dot and the value, e.g.
            // Mode.Fast for member Fast of an enum named Mode.
            return value.ToString().Translate(value.GetType().Name + "." + value);
        }

        public override bool TryEdit(object oldValue, out object newValue)
        {
            // Maps each translated label back to its member name so the chosen label can be
            // parsed; two members whose labels translate to the same text make Add throw an
            // ArgumentException.
            var dictionary = new Dictionary<string, string>();
            foreach (var name in System.Enum.GetNames(Type))
                dictionary.Add(name.Translate(Type.Name + "." + name), name);

            // The preselected value is built the same way as the dictionary keys, so it matches
            // one of the offered options.
            using (EvlaLia.Windows.Forms.Dialogs.ComboBoxDialog d = new EvlaLia.Windows.Forms.Dialogs.ComboBoxDialog()
            {
                Title = Description.Translate(),
                Options = dictionary.Keys.ToArray(),
                Value = oldValue.ToString().Translate(Type.Name + "." + oldValue)
            })
            {
                if (d.ShowDialog() != DialogResult.OK)
                {
                    newValue = null;
                    return false;
                }

                newValue = System.Enum.Parse(Type, dictionary.GetValue(d.Value));
                return true;
            }
        }
    }

    public class IntPropertyAttribute : PropertyAttribute
    {
        /// <summary>
        /// The default bounds span the whole int range, so a property without configured limits
        /// accepts any integer.
        /// </summary>
        public int MinValue = int.MinValue;
        public int MaxValue = int.MaxValue;

        public IntPropertyAttribute(string name, string description, bool isEditable = true)
            : base(name, description, isEditable)
        {
        }

        public override bool TryParse(string value, out object parsed)
        {
            int parsedValue;
            // Integer style with invariant culture allows an optional sign and surrounding
            // whitespace but no group separators or decimals, whatever the user's locale.
            if (int.TryParse(value, System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture, out parsedValue))
            {
                parsed = parsedValue;
                return true;
            }

            parsed = null;
            return false;
        }

        public override string ToValueString(object value)
        {
            return Format.ToInvariantString((int)value);
        }

        public override bool IsValid(object value)
        {
            if (!Required)
                return true;

            // Both bounds are inclusive: with MinValue 1 and MaxValue 10, the values 1 and 10 pass
            // and 11 fails.
            if ((int)value < MinValue || (int)value > MaxValue)
                return false;

            return true;
        }

        public override bool TryEdit(object oldValue, out object newValue)
        {
            // The dialog's IntValidator is built from the same bounds that IsValid checks.
            using (EvlaLia.Windows.Forms.Dialogs.StringDialog d = new EvlaLia.Windows.Forms.Dialogs.StringDialog()
            {
                Title = Description.Translate(),
                Hint = Description.Translate() + " (from {0} to {1})".Translate().R(MinValue.ToInvariantString(), MaxValue.ToInvariantString()),
                Value = Format.ToInvariantString((int)oldValue),
                Validator = new EvlaLia.Windows.Editors.Validators.IntValidator(MinValue, MaxValue)
            })
            {
                if (d.ShowDialog() != DialogResult.OK)
                {
                    newValue = null;
                    return false;
                }

                newValue = d.Value.ToInt32();
                return true;
            }
        }
    }

    public class StringPropertyAttribute : PropertyAttribute
    {
        public StringPropertyAttribute(string name, string description)
            : base(name, description)
        {
        }

        public override bool IsValid(object value)
        {
            if (!Required)
                return true;

            return !string.IsNullOrWhiteSpace((string)value);
        }

        public override bool TryEdit(object oldValue, out object newValue)
        {
            // A null old value starts the dialog empty instead of failing on ToString.
            using (EvlaLia.Windows.Forms.Dialogs.StringDialog d = new EvlaLia.Windows.Forms.Dialogs.StringDialog
            {
                Title = Description.Translate(),
                Hint = Description.Translate(),
                Value = (oldValue ?? "").ToString(),
                IsPassword = IsPassword
            })
            {
                if (d.ShowDialog() != DialogResult.OK)
                {
                    newValue = null;
                    return false;
                }

                newValue = d.Value;
                return true;
            }
        }
    }

    public class TextPropertyAttribute : PropertyAttribute
    {
        public TextPropertyAttribute(string name, string description)
            : base(name, description)
        {
        }

        public override bool IsValid(object value)
        {
            if (!Required)
                return true;

            return !string.IsNullOrWhiteSpace((string)value);
        }

        public override string ToDisplayString(object value, bool translate)
        {
            // Newlines become spaces so multi-line text fits on one display line.
            return ((string)value).DefaultValue("").Replace("\n", " ");
        }

        public override bool TryEdit(object oldValue, out object newValue)
        {
            using (EvlaLia.Windows.Forms.Dialogs.TextDialog d = new EvlaLia.Windows.Forms.Dialogs.TextDialog()
            {
                Title = Description.Translate(),
                Value = (string)oldValue
            })
            {
                if (d.ShowDialog() != DialogResult.OK)
                {
                    newValue = null;
                    return false;
                }

                newValue = d.Value;
                return true;
            }
        }
    }
}
