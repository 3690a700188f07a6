/*
 * Edits key bindings. UpdateList fills the list on Load from the Shortcuts object, so the caller
 * has to assign it before showing the form. Edits go to the Changes dictionary, and GetKeys reads
 * a pending change before falling back to Shortcuts, so the list and the box show the edited
 * state. A key pressed in the box, other than a lone modifier, is turned into a string and passed
 * to SetKeys, which also clears it from any other command; the Clear button passes null.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using MetroFramework.Forms;
using EvlaLia.Windows.Common;
using EvlaLia.Windows.Controls;

namespace EvlaLia.Windows.Forms
{
    /// <summary>
    /// Edits the keys of every registered command: choose a command, then press the keys in the
    /// box under the list. A combination can belong to one command only; giving it to another
    /// takes it away from the first. Changes reach Shortcuts only on OK; the caller saves them.
    /// </summary>
    public class ShortcutsForm : MetroForm
    {
        public Shortcuts Shortcuts;

        /// <summary>
        /// Keys changed in this session by command ID; null means no keys.
        /// </summary>
        private readonly Dictionary<string, string> Changes = new Dictionary<string, string>();

        private readonly FlickerFreeMetroListView listView;
        private readonly Label keysLabel;
        private readonly TextBox keysTextBox;
        private readonly Button clearButton;
        private readonly Button okButton;
        private readonly Button cancelButton;

        public ShortcutsForm()
        {
            listView = new FlickerFreeMetroListView
            {
                Location = new Point(20, 60),
                Size = new Size(600, 360),
                View = View.Details,
                FullRowSelect = true,
                HideSelection = false,
                MultiSelect = false,
                Anchor = AnchorStyles.Left | AnchorStyles.Top | AnchorStyles.Right | AnchorStyles.Bottom,
            };
            listView.Columns.Add(new ColumnHeader { Text = "Command", Tag = "Shortcuts.Column.Command", Width = 420 });
            listView.Columns.Add(new ColumnHeader { Text = "Shortcut", Tag = "Shortcuts.Column.Shortcut", Width = 160 });
            keysLabel = new Label { Location = new Point(20, 436), Size = new Size(200, 20), Text = "Press the new shortcut:", Anchor = AnchorStyles.Left | AnchorStyles.Bottom };
            // Read-only so pressed keys are not typed, with ShortcutsEnabled off so Ctrl+C, Ctrl+V
            // and the like do not act on the box; the white background replaces the read-only
            // grey.
            keysTextBox = new TextBox { Location = new Point(220, 432), Size = new Size(200, 23), ReadOnly = true, BackColor = Color.White, ShortcutsEnabled = false, Anchor = AnchorStyles.Left | AnchorStyles.Bottom };
            clearButton = new Button { Location = new Point(426, 430), Size = new Size(80, 28), Text = "Clear", Tag = "Button.Clear", FlatStyle = FlatStyle.Flat, Anchor = AnchorStyles.Left | AnchorStyles.Bottom };
            okButton = new Button { Location = new Point(414, 472), Size = new Size(100, 28), Text = "OK", Tag = "Button.OK", DialogResult = DialogResult.OK, FlatStyle = FlatStyle.Flat, Anchor = AnchorStyles.Right | AnchorStyles.Bottom };
            cancelButton = new Button { Location = new Point(520, 472), Size = new Size(100, 28), Text = "Cancel", Tag = "Button.Cancel", DialogResult = DialogResult.Cancel, FlatStyle = FlatStyle.Flat, Anchor = AnchorStyles.Right | AnchorStyles.Bottom };

            listView.SelectedIndexChanged += (sender, args) => UpdateKeysBox();
            keysTextBox.KeyDown += OnKeysDown;
            clearButton.Click += (sender, args) => SetKeys(null);

            AutoScaleDimensions = new SizeF(96F, 96F);
            AutoScaleMode = AutoScaleMode.Dpi;
            ClientSize = new Size(640, 520);
            MinimumSize = new Size(560, 360);
            Controls.AddRange(new Control[] { listView, keysLabel, keysTextBox, clearButton, okButton, cancelButton });
            // No AcceptButton is set, so Enter in the keys box can be recorded as a shortcut,
            // while Escape still cancels.
            CancelButton = cancelButton;
            Padding = new Padding(20, 60, 20, 20);
            ShadowType = MetroFormShadowType.None;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = "Keyboard Shortcuts";
            Load += (sender, args) => UpdateList();
            FormClosed += OnFormClosed;

            if (!Program.IsRunning)
                return;

            Text = Text.Translate();
            keysLabel.Text = keysLabel.Text.Translate();
            listView.SetLightStyle();
        }

        /// <summary>
        /// A key present in Changes wins even when its value is null, which is how a cleared
        /// shortcut hides the stored one.
        /// </summary>
        private string GetKeys(string id) => Changes.ContainsKey(id) ? Changes[id] : Shortcuts[id];

        /// <summary>
        /// Each item's Tag holds its command, set in UpdateList.
        /// </summary>
        private Shortcuts.Command SelectedCommand => listView.SelectedItems.Count > 0 ? (Shortcuts.Command)listView.SelectedItems[0].Tag : null;

        private void UpdateList()
        {
            listView.BeginUpdate();
            listView.Items.Clear();
            foreach (var command in Shortcuts)
            {
                var item = listView.Items.Add(command.Name);
                // A command without keys shows an empty cell.
                item.SubItems.Add(GetKeys(command.ID) ?? "");
                item.Tag = command;
            }
            listView.EndUpdate();

            // Selecting the first row fires SelectedIndexChanged; UpdateKeysBox is still called
            // directly so the box is also reset when the list is empty.
            if (listView.Items.Count > 0)
                listView.Items[0].Selected = true;
            UpdateKeysBox();
        }

        private void UpdateKeysBox()
        {
            var command = SelectedCommand;
            keysTextBox.Enabled = clearButton.Enabled = command != null;
            keysTextBox.Text = command != null ? GetKeys(command.ID) ?? "" : "";
        }

        private void OnKeysDown(object sender, KeyEventArgs e)
        {
            // Every key is swallowed, so nothing is typed and no default key handling runs.
            e.SuppressKeyPress = true;
            e.Handled = true;

            // A modifier alone is only the start of a combination.
            if (e.KeyCode == Keys.ShiftKey || e.KeyCode == Keys.ControlKey || e.KeyCode == Keys.Menu || e.KeyCode == Keys.None)
                return;

            // KeyData includes the modifiers, so Ctrl+Shift+K is recorded as one combination.
            SetKeys(Shortcuts.ToString(e.KeyData));
        }

        /// <summary>
        /// Gives the keys to the selected command and takes them from any other one.
        /// </summary>
        private void SetKeys(string keys)
        {
            var command = SelectedCommand;
            if (command == null)
                return;

            // Clearing with null takes nothing from the other commands.
            if (keys != null)
                foreach (ListViewItem item in listView.Items)
                {
                    var other = (Shortcuts.Command)item.Tag;
                    // Compared without case against each other command's current keys, pending
                    // changes included; a match is cleared both in Changes and in its row.
                    if (other != command && string.Equals(GetKeys(other.ID), keys, StringComparison.OrdinalIgnoreCase))
                    {
                        Changes[other.ID] = null;
                        item.SubItems[1].Text = "";
                    }
                }

            // An entry is added even when the keys equal the stored ones, and it is written back
            // unchanged on OK.
            Changes[command.ID] = keys;
            listView.SelectedItems[0].SubItems[1].Text = keys ?? "";
            keysTextBox.Text = keys ?? "";
        }

        private void OnFormClosed(object sender, FormClosedEventArgs e)
        {
            if (DialogResult != DialogResult.OK)
                return;

            // Each pending entry, null included, is assigned through the Shortcuts indexer, so
            // cleared keys are written as null.
            foreach (var change in Changes)
                Shortcuts[change.Key] = change.Value;
        }
    }
}
