/*
 * Edits one DateTime through two pickers: one shows the date, and the other shows the time of day
 * as an up-down field. Both are set from the same value. Value joins the date part of the first
 * picker to the time part of the second, so each picker's other half is ignored. The dialog starts
 * at the current local time.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using MetroFramework.Forms;

namespace EvlaLia.Windows.Forms.Dialogs
{
    /// <summary>
    /// Picks a date and a time of day, to the second.
    /// </summary>
    public class DateTimeDialog : MetroForm
    {
        private readonly DateTimePicker datePicker;
        private readonly DateTimePicker timePicker;
        private readonly Button okButton;
        private readonly Button cancelButton;

        public DateTimeDialog()
        {
            datePicker = new DateTimePicker { Location = new Point(20, 70), Size = new Size(170, 23), Format = DateTimePickerFormat.Custom, CustomFormat = "yyyy-MM-dd" };
            // ShowUpDown replaces the calendar drop-down with spin buttons for the time fields.
            timePicker = new DateTimePicker { Location = new Point(200, 70), Size = new Size(120, 23), Format = DateTimePickerFormat.Custom, CustomFormat = "HH:mm:ss", ShowUpDown = true };
            okButton = new Button { Location = new Point(114, 120), Size = new Size(100, 28), Text = "OK", Tag = "Button.OK", DialogResult = DialogResult.OK, FlatStyle = FlatStyle.Flat };
            cancelButton = new Button { Location = new Point(220, 120), Size = new Size(100, 28), Text = "Cancel", Tag = "Button.Cancel", DialogResult = DialogResult.Cancel, FlatStyle = FlatStyle.Flat };

            AutoScaleDimensions = new SizeF(96F, 96F);
            AutoScaleMode = AutoScaleMode.Dpi;
            ClientSize = new Size(340, 168);
            Controls.AddRange(new Control[] { datePicker, timePicker, okButton, cancelButton });
            AcceptButton = okButton;
            CancelButton = cancelButton;
            Padding = new Padding(20, 60, 20, 20);
            ShadowType = MetroFormShadowType.None;
            Resizable = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            // Goes through the Value setter, so the starting value is clamped like any other.
            Value = DateTime.Now;

            if (!Program.IsRunning)
                return;

            Owner = MainForm.Current;
            Extentions.Translate(this);
        }

        public string Title
        {
            get => Text;
            set => Text = value;
        }

        /// <summary>
        /// Values outside the pickers' range (before 1753 or after 9998) are clamped into it.
        /// </summary>
        public DateTime Value
        {
            // Only the date half of the date picker and the time half of the time picker are read.
            // A time changed in the date picker would have no effect.
            get => datePicker.Value.Date + timePicker.Value.TimeOfDay;
            set
            {
                // DateTimePicker throws ArgumentOutOfRangeException for values outside its range,
                // so out-of-range values are clamped before they are assigned.
                if (value < DateTimePicker.MinimumDateTime)
                    value = DateTimePicker.MinimumDateTime;
                if (value > DateTimePicker.MaximumDateTime)
                    value = DateTimePicker.MaximumDateTime;

                // Both pickers receive the whole value, and each shows only its own half.
                datePicker.Value = value;
                timePicker.Value = value;
            }
        }
    }
}
