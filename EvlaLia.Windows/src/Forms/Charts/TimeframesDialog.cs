/*
 * Lists the time frames of Quotes as check boxes. A box is checked when TimeframeSet.Contains
 * finds that time frame in the current Timeframes text. A new filter text is written back only
 * when the dialog closes with OK; Cancel leaves Timeframes as it was. All and None check or
 * uncheck every row. The list is built on Load, so Quotes and Timeframes must be set before the
 * dialog is shown.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using MetroFramework.Forms;
using EvlaLia.Data.Quotes;
using EvlaLia.Data.Quotes.Timeframes;

namespace EvlaLia.Windows.Forms.Charts
{
    /// <summary>
    /// Chooses time frames from the Quotes' list. Timeframes is a TimeframeSet filter text: empty
    /// means every time frame, otherwise the checked names joined by spaces.
    /// </summary>
    public class TimeframesDialog : MetroForm
    {
        /// <summary>
        /// Source of the time frames listed. Set it before Timeframes.
        /// </summary>
        public QuotesStorage Quotes;

        /// <summary>
        /// CheckOnClick toggles a box with one click. With IntegralHeight off, the list fills its
        /// anchored height exactly.
        /// </summary>
        private readonly CheckedListBox listBox;
        private readonly Button allButton;
        private readonly Button noneButton;
        private readonly Button okButton;
        private readonly Button cancelButton;
        /// <summary>
        /// Empty means every time frame, so a dialog that is never given a filter checks every row.
        /// </summary>
        private string timeframes = "";

        public TimeframesDialog()
        {
            listBox = new CheckedListBox { Location = new Point(20, 60), Size = new Size(300, 320), CheckOnClick = true, IntegralHeight = false, Anchor = AnchorStyles.Left | AnchorStyles.Top | AnchorStyles.Right | AnchorStyles.Bottom };
            allButton = new Button { Location = new Point(20, 392), Size = new Size(70, 28), Text = "All", Tag = "Button.All", FlatStyle = FlatStyle.Flat, Anchor = AnchorStyles.Left | AnchorStyles.Bottom };
            noneButton = new Button { Location = new Point(96, 392), Size = new Size(70, 28), Text = "None", Tag = "Button.None", FlatStyle = FlatStyle.Flat, Anchor = AnchorStyles.Left | AnchorStyles.Bottom };
            okButton = new Button { Location = new Point(180, 392), Size = new Size(66, 28), Text = "OK", Tag = "Button.OK", DialogResult = DialogResult.OK, FlatStyle = FlatStyle.Flat, Anchor = AnchorStyles.Right | AnchorStyles.Bottom };
            cancelButton = new Button { Location = new Point(252, 392), Size = new Size(68, 28), Text = "Cancel", Tag = "Button.Cancel", DialogResult = DialogResult.Cancel, FlatStyle = FlatStyle.Flat, Anchor = AnchorStyles.Right | AnchorStyles.Bottom };

            allButton.Click += (sender, args) => CheckAll(true);
            noneButton.Click += (sender, args) => CheckAll(false);

            AutoScaleDimensions = new SizeF(96F, 96F);
            AutoScaleMode = AutoScaleMode.Dpi;
            ClientSize = new Size(340, 440);
            MinimumSize = new Size(340, 250);
            Controls.AddRange(new Control[] { listBox, allButton, noneButton, okButton, cancelButton });
            AcceptButton = okButton;
            CancelButton = cancelButton;
            Padding = new Padding(20, 60, 20, 20);
            ShadowType = MetroFormShadowType.None;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            // The filter text is worked out from the check boxes only as the dialog closes.
            FormClosing += OnFormClosing;
            Load += (sender, args) => UpdateList();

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
        /// Read back after OK. All checked gives "", none checked excludes every listed name
        /// ("-M1 -M5 ..."), anything else lists the checked names.
        /// </summary>
        public string Timeframes
        {
            get => timeframes;
            // Null is stored as "", which means every time frame.
            set => timeframes = value ?? "";
        }

        /// <summary>
        /// Without Quotes the list is empty. Closing with OK then gives "", because zero checked
        /// equals zero listed.
        /// </summary>
        private IEnumerable<Timeframe> All => Quotes != null ? Quotes.Timeframes : Enumerable.Empty<Timeframe>();

        private void UpdateList()
        {
            listBox.Items.Clear();
            foreach (var timeframe in All)
                listBox.Items.Add(new Item(timeframe), TimeframeSet.Contains(timeframes, timeframe));
        }

        private void CheckAll(bool value)
        {
            for (int i = 0; i < listBox.Items.Count; i++)
                listBox.SetItemChecked(i, value);
        }

        private void OnFormClosing(object sender, FormClosingEventArgs e)
        {
            // Cancel or the close box leaves the filter text untouched.
            if (DialogResult != DialogResult.OK)
                return;

            var items = listBox.Items.Cast<Item>().ToArray();
            var checkedItems = listBox.CheckedItems.Cast<Item>().ToArray();

            // The all-checked test comes first, so an empty list gives "" rather than an empty
            // exclusion list. With M1, M5 and H1 listed and M5 and H1 checked, the result is "M5
            // H1".
            if (checkedItems.Length == items.Length)
                timeframes = "";
            else if (checkedItems.Length == 0)
                timeframes = string.Join(" ", items.Select(x => "-" + x.Timeframe.Name));
            else
                timeframes = string.Join(" ", checkedItems.Select(x => x.Timeframe.Name));
        }

        /// <summary>
        /// A list line: the name followed by its description, e.g. "H4 - 4 Hours".
        /// </summary>
        private class Item
        {
            public readonly Timeframe Timeframe;

            public Item(Timeframe timeframe)
            {
                Timeframe = timeframe;
            }

            /// <summary>
            /// Only the description is translated; the name stays as the time frame gives it.
            /// </summary>
            public override string ToString() => Timeframe.Name + " - " + Timeframe.Description.Translate();
        }
    }
}
