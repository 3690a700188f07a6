/*
 * Describes a property naming a .wav file, stored as a name relative to
 * Program.Settings.SoundsFolder. An empty value is always valid and means no sound. Otherwise
 * Validate requires a .wav extension and an existing file in that folder. TryEdit lists the
 * folder's .wav files, plays each one as it is selected, and checks the final pick again before
 * returning it.
 */
using System;
using EvlaLia.Reflection;
using System.Windows.Forms;
using EvlaLia.Windows.Forms.Dialogs;
using EvlaLia.Windows.Common;
using System.IO;
using System.Linq;
using System.Media;

namespace EvlaLia.Windows.Editors.Attributes
{
    public class SoundPropertyAttribute : PropertyAttribute
    {
        public string Extention; 

        public SoundPropertyAttribute(string name, string description) 
            : base(name, description, isEditable: true)
        {
            
        }

        public override bool IsValid(object value)
        {
            // An empty or missing name skips the file checks entirely, so "no sound" is always
            // accepted.
            if (!((string)value).HasValue())
                return true;

            return Validate((string)value);
        }

        private bool Validate(string name)
        {
            // The extension is compared in lower case, so "ALARM.WAV" passes as well as
            // "alarm.wav".
            if (name.FileExtention().ToLower() != ".wav")
                return false;

            // The name is joined to the current sounds folder on every check, so changing that
            // setting can make a stored name invalid.
            if (!Program.Settings.SoundsFolder.CombinePath(name).FileExists())
                return false;

            return true;
        }

        public override bool TryEdit(object oldValue, out object newValue)
        {
            // The options are the folder's .wav file names, lower-cased and sorted naturally, with
            // an empty entry added at the end so the user can clear the sound.
            var dialog = new ComboBoxDialog
            {
                Title = Description.Translate(),
                Options = Directory
                    .GetFiles(Program.Settings.SoundsFolder, "*.wav").Select(x => x.FileName())
                    .Select(x => x.ToLower())
                    .OrderByNatural(x => x)
                    .Concat("")
                    .ToArray(),
                Value = (string)oldValue,
                Selected = s =>
                {
                    // Selecting the empty entry plays nothing; any other choice is played from the
                    // sounds folder as a preview.
                    if (s.HasValue())
                    using (var player = new SoundPlayer(Program.Settings.SoundsFolder.CombinePath(s)))
                        player.Play();
                }
            };

            try
            {
                if (dialog.ShowDialog() != DialogResult.OK)
                {
                    newValue = null;
                    return false;
                }

                // Choosing the empty entry returns "" with true, which clears the value.
                if (!dialog.Value.HasValue())
                {
                    newValue = "";
                    return true;
                } 

                // A pick that fails the extension or file check is refused, returning null with
                // false.
                if (!Validate(dialog.Value))
                {
                    newValue = null;
                    return false;
                }

                newValue = dialog.Value;
                return true;
            }
            finally
            {
                // The dialog is not in a using block, so it is disposed here on every path,
                // including early returns.
                dialog?.Dispose();
            }
        }
    }
}
