/*
 * A base dialog that lists the chart objects of one MultiChart in a two-column list view, showing
 * each object's name and time frames, with each row tagged with its object. Subclasses supply the
 * name and time-frame text, the property editor and the deletion. The form keeps the button states
 * and the list rows in step with the selection. The caller sets MultiChart, AllObjects and
 * SelectedObjects before the form loads, because UpdateList runs on Load and reads them. After an
 * edit or a delete the form calls MultiChart.OnUpdated, so MultiChart must be set whenever those
 * actions can run.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using MetroFramework.Forms;
using EvlaLia.Windows.Charts;
using EvlaLia.Windows.Controls;

namespace EvlaLia.Windows.Forms.Charts
{
    /// <summary>
    /// Lists objects of one MultiChart, with SelectedObjects selected at start. Properties edits
    /// the one selected object; Delete removes every selected one from the chart and the list.
    /// </summary>
    public abstract class ChartObjectsForm<T> : MetroForm where T : ChartObject
    {
        public MultiChart MultiChart;
        /// <summary>
        /// Both arrays start empty, so a form shown without them lists nothing. Rows are matched to
        /// SelectedObjects with Contains, which uses the objects' equality.
        /// </summary>
        public T[] AllObjects = new T[0];
        public T[] SelectedObjects = new T[0];

        private readonly FlickerFreeMetroListView listView;
        private readonly Button propertiesButton;
        private readonly Button deleteButton;
        private readonly Button closeButton;

        protected ChartObjectsForm()
        {
            // MultiSelect lets Delete take several rows while Properties needs exactly one. With
            // HideSelection off, the selection stays visible when focus moves to a button.
            listView = new FlickerFreeMetroListView
            {
                Location = new Point(20, 60),
                Size = new Size(460, 300),
                View = View.Details,
                FullRowSelect = true,
                HideSelection = false,
                MultiSelect = true,
                UseSelectable = true,
                Anchor = AnchorStyles.Left | AnchorStyles.Top | AnchorStyles.Right | AnchorStyles.Bottom,
            };
            listView.Columns.Add(new ColumnHeader { Text = "Name", Tag = "Objects.Column.Name", Width = 300 });
            listView.Columns.Add(new ColumnHeader { Text = "Time Frames", Tag = "Objects.Column.Timeframes", Width = 140 });
            propertiesButton = new Button { Location = new Point(20, 372), Size = new Size(100, 28), Text = "Properties", Tag = "Button.Properties", FlatStyle = FlatStyle.Flat, Anchor = AnchorStyles.Left | AnchorStyles.Bottom };
            deleteButton = new Button { Location = new Point(126, 372), Size = new Size(100, 28), Text = "Delete", Tag = "Button.Delete", FlatStyle = FlatStyle.Flat, Anchor = AnchorStyles.Left | AnchorStyles.Bottom };
            closeButton = new Button { Location = new Point(380, 372), Size = new Size(100, 28), Text = "Close", Tag = "Button.Close", DialogResult = DialogResult.Cancel, FlatStyle = FlatStyle.Flat, Anchor = AnchorStyles.Right | AnchorStyles.Bottom };

            listView.SelectedIndexChanged += OnSelectionChanged;
            listView.DoubleClick += OnProperties;
            // The Delete key goes through the same handler as the button, which returns at once on
            // an empty selection.
            listView.KeyDown += (sender, args) =>
            {
                if (args.KeyCode == Keys.Delete)
                    OnDelete(sender, args);
            };
            propertiesButton.Click += OnProperties;
            deleteButton.Click += OnDelete;

            AutoScaleDimensions = new SizeF(96F, 96F);
            AutoScaleMode = AutoScaleMode.Dpi;
            ClientSize = new Size(500, 420);
            MinimumSize = new Size(400, 250);
            Controls.AddRange(new Control[] { listView, propertiesButton, deleteButton, closeButton });
            CancelButton = closeButton;
            Padding = new Padding(20, 60, 20, 20);
            ShadowType = MetroFormShadowType.None;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            // Filling the list on Load rather than here lets the caller assign the arrays after
            // constructing the form.
            Load += (sender, args) => UpdateList();

            if (!Program.IsRunning)
                return;

            Owner = MainForm.Current;
            listView.SetLightStyle();
            Extentions.Translate(this);
        }

        protected abstract string GetName(T item);
        protected abstract string GetTimeframes(T item);

        /// <summary>
        /// Shows the properties of one object; true when they were changed.
        /// </summary>
        protected abstract bool EditProperties(T item);

        protected abstract void Delete(T[] items);

        /// <summary>
        /// Called whenever the list selection changes.
        /// </summary>
        protected virtual void ShowSelection(T[] items)
        {
        }

        /// <summary>
        /// Each row's Tag is set in UpdateList, so every tag must stay a T for this cast.
        /// </summary>
        private T[] Selected => listView.SelectedItems.Cast<ListViewItem>().Select(x => (T)x.Tag).ToArray();

        private void UpdateList()
        {
            listView.BeginUpdate();
            listView.Items.Clear();
            foreach (var item in AllObjects)
            {
                var listItem = listView.Items.Add(GetName(item));
                listItem.SubItems.Add(GetTimeframes(item).DefaultValue("*"));
                listItem.Tag = item;
                listItem.Selected = SelectedObjects.Contains(item);
            }
            listView.EndUpdate();
            UpdateButtons();
        }

        private void UpdateButtons()
        {
            // For example, with three rows selected Properties is disabled and Delete is enabled;
            // with none selected, both are disabled.
            propertiesButton.Enabled = listView.SelectedItems.Count == 1;
            deleteButton.Enabled = listView.SelectedItems.Count > 0;
        }

        private void OnSelectionChanged(object sender, EventArgs e)
        {
            UpdateButtons();
            ShowSelection(Selected);
        }

        private void OnProperties(object sender, EventArgs e)
        {
            if (listView.SelectedItems.Count != 1)
                return;

            var listItem = listView.SelectedItems[0];
            var item = (T)listItem.Tag;
            // Rows and the chart are refreshed only when the editor reports a change.
            if (!EditProperties(item))
                return;

            listItem.Text = GetName(item);
            listItem.SubItems[1].Text = GetTimeframes(item).DefaultValue("*");
            MultiChart.OnUpdated();
        }

        private void OnDelete(object sender, EventArgs e)
        {
            var items = Selected;
            if (items.Length == 0)
                return;

            // The subclass deletes first, while the items are still in AllObjects. Except also
            // drops duplicate entries from both arrays. UpdateList then reselects what is left of
            // the starting SelectedObjects, not the rows the user had selected.
            Delete(items);
            AllObjects = AllObjects.Except(items).ToArray();
            SelectedObjects = SelectedObjects.Except(items).ToArray();
            UpdateList();
            MultiChart.OnUpdated();
        }
    }
}
