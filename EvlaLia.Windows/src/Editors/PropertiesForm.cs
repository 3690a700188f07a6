/*
 * A dialog that lists the editable properties of one object and lets the user change them one at a
 * time. Setting Object wraps it in ObjectProperties, and on Load UpdateList fills a two-column
 * list with each property's description and shown value. Double-clicking a row or pressing Edit
 * calls the selected property's TryEdit, and a change rebuilds the list while keeping the
 * selection and scroll position. Changes are written back only when the form closes with OK,
 * through Properties.Commit. Properties must be set before Load, because UpdateList reads it
 * straight away.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Linq;
using EvlaLia.Reflection;
using MetroFramework;
using MetroFramework.Forms;
using EvlaLia.Windows.Common;
using EvlaLia.Windows.Forms;
using EvlaLia.Windows.Controls;
using WeifenLuo.WinFormsUI.Docking;
using EvlaLia.Reflection.Properties;

namespace EvlaLia.Windows.Editors
{
    public class PropertiesForm : MetroForm
    {
        public ObjectProperties Properties;
        public string HelpUrl;
        /// <summary>
        /// This is copied to every listed property and also decides whether row descriptions are
        /// translated.
        /// </summary>
        public bool Translate = true;

        private System.ComponentModel.IContainer components = null;
        private FlickerFreeMetroListView listView;
        private Button cancelButton;
        private Button okButton;
        private Button editButton;
        private ColumnHeader nameColumnHeader;
        private ColumnHeader valueColumnHeader;
        private LinkLabel learnMoreLabel;
        private PictureBox learnMorePicture;
        
        public PropertiesForm()
        {
            InitializeComponent();

            // Without a running program only the controls are built; setting the owner, styling,
            // translation and the help icon all read program state.
            if (!Program.IsRunning)
                return;


            Owner = MainForm.Current;

            listView.SetLightStyle();
            Extentions.Translate(this);
            learnMoreLabel.Text = "Learn more...".Translate();
            learnMorePicture.Image = Program.Icons["Help"];
        }

        public object Object 
        { 
            // The setter is write-only, and each assignment builds a new ObjectProperties,
            // discarding any edits not yet committed.
            set => Properties = new ObjectProperties(value);
        }

        private void PropertiesForm_Load(object sender, EventArgs e)
        {
            UpdateList();

            // The help icon and link appear only when HelpUrl is a valid URL.
            learnMorePicture.Visible = HelpUrl.IsUrl();
            learnMoreLabel.Visible = HelpUrl.IsUrl();
        }

        private void UpdateList()
        {
            // The selection and scroll position are read before Clear, because clearing the items
            // loses both.
            var item = SelectedProperty;

            var topIndex = listView.TopItem != null ? listView.TopItem.Index : -1;

            listView.Items.Clear();

            // Only properties whose attribute has IsEditable are listed. Each row's Tag holds its
            // Property, so selection maps back to it.
            foreach (var prop in Properties.Where(x => x.Attribute.IsEditable))
            {
                prop.Translate = Translate;
                var it = listView.Items.Add(Translate ? prop.Description.Translate() : prop.Description);
                // This is needed so the value sub-item's ForeColor below takes effect instead of
                // the row's style.
                it.UseItemStyleForSubItems = false;
                it.Tag = prop;

                // Password values are masked with one asterisk per character, so "abc" shows as
                // "***"; a null value counts as length 0.
                var si = it.SubItems.Add(prop.IsPassword ? new string('*', (prop.DisplayValue ?? "").Length) : prop.DisplayValue);
                // The value colour is chosen in order: an explicit property Color first, then the
                // list's normal colour if valid, otherwise light red (255, 128, 128).
                si.ForeColor = prop.Color != null ? prop.Color.Value : prop.IsValid ? listView.ForeColor : Color.FromArgb(0xFF, 0x80, 0x80);
            }

            // The scroll position is restored by index, which relies on the rebuilt list having at
            // least as many rows as before.
            if (topIndex >= 0)
                listView.TopItem = listView.Items[topIndex];

            // The previous selection is found again by reference, because rows are rebuilt from
            // the same Property objects. If nothing was selected and the first property is not
            // editable, no row matches and nothing ends up selected.
            SelectedProperty = item ?? Properties.FirstOrDefault();

            // OK is enabled only while Properties.IsValid holds, so it is rechecked after every
            // rebuild.
            okButton.Enabled = Properties.IsValid;

            listView.Focus();
        }

        private Property SelectedProperty
        {
            get => listView.SelectedItems.Count > 0 ? listView.SelectedItems[0].Tag as Property : null;
            set
            {
                // Every row whose Tag is this exact object gets selected; rows selected before are
                // not cleared here.
                foreach (ListViewItem i in listView.Items)
                    if (i.Tag == value)
                    {
                        i.Selected = true;
                        i.Focused = true;
                    }
            }
        }

        private void OnEditProperty(object sender, EventArgs e)
        {
            if (SelectedProperty == null)
                return;

            // The list is rebuilt only when the edit reports a change; a cancelled edit leaves the
            // rows untouched.
            if (SelectedProperty.TryEdit())
                UpdateList();
        }

        private void OnFormClosed(object sender, FormClosedEventArgs e)
        {
            // Closing any other way, Cancel included, leaves the object unchanged.
            if (DialogResult == DialogResult.OK)
                Properties.Commit();
        }

        private void PropertiesForm_Resize(object sender, EventArgs e)
        {
            if (IsDisposed)
                return;

            // The list's left offset serves as a uniform margin. With x = 46, Cancel sits 46
            // pixels from the right and bottom edges, and OK sits 23 pixels to its left.
            var x = listView.Left;

            cancelButton.Left = ClientSize.Width - cancelButton.Width - x;
            cancelButton.Top = ClientSize.Height - cancelButton.Height - x;

            okButton.Left = cancelButton.Left - okButton.Width - x / 2;
            okButton.Top = cancelButton.Top;

            editButton.Top = cancelButton.Top;

            listView.Width = ClientSize.Width - x * 2;
            listView.Height = okButton.Top - listView.Top - x;

            // The two columns share the client width equally, each 2 pixels short to leave room.
            listView.Columns[0].Width = listView.ClientSize.Width / 2 - 2;
            listView.Columns[1].Width = listView.ClientSize.Width / 2 - 2;
        }

        private void OnLearnMore(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // The URL is checked again before opening it, since HelpUrl is a public field that can
            // change after Load.
            if (HelpUrl.IsUrl())
                Win.OpenBrowser(HelpUrl);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
                components.Dispose();

            base.Dispose(disposing);
        }

        /// <summary>
        /// This builds the controls and wires their events. Resize, ResizeEnd, ClientSizeChanged
        /// and Shown all run the same layout method.
        /// </summary>
        private void InitializeComponent()
        {
            var resources = new System.ComponentModel.ComponentResourceManager(typeof(PropertiesForm));
            cancelButton = new Button();
            okButton = new Button();
            editButton = new Button();
            learnMoreLabel = new LinkLabel();
            learnMorePicture = new PictureBox();
            listView = new FlickerFreeMetroListView();
            nameColumnHeader = new ColumnHeader();
            valueColumnHeader = new ColumnHeader();
            ((System.ComponentModel.ISupportInitialize)learnMorePicture).BeginInit();
            SuspendLayout();

            cancelButton.DialogResult = DialogResult.Cancel;
            cancelButton.FlatStyle = FlatStyle.Flat;
            cancelButton.Font = new Font("Segoe UI", 9F, FontStyle.Regular, GraphicsUnit.Point, 204);
            cancelButton.ForeColor = Color.Black;
            cancelButton.Location = new Point(920, 814);
            cancelButton.Margin = new Padding(6);
            cancelButton.Name = "cancelButton";
            cancelButton.Size = new Size(200, 50);
            cancelButton.TabIndex = 3;
            cancelButton.Tag = "Button.Cancel";
            cancelButton.Text = "CANCEL";
            cancelButton.UseVisualStyleBackColor = false;

            okButton.DialogResult = DialogResult.OK;
            okButton.FlatStyle = FlatStyle.Flat;
            okButton.Font = new Font("Segoe UI", 9F, FontStyle.Regular, GraphicsUnit.Point, 204);
            okButton.ForeColor = Color.Black;
            okButton.Location = new Point(708, 814);
            okButton.Margin = new Padding(6);
            okButton.Name = "okButton";
            okButton.Size = new Size(200, 50);
            okButton.TabIndex = 2;
            okButton.Tag = "Button.OK";
            okButton.Text = "OK";
            okButton.UseVisualStyleBackColor = false;

            editButton.FlatStyle = FlatStyle.Flat;
            editButton.Font = new Font("Segoe UI", 9F, FontStyle.Regular, GraphicsUnit.Point, 204);
            editButton.ForeColor = Color.Black;
            editButton.Location = new Point(46, 814);
            editButton.Margin = new Padding(6);
            editButton.Name = "editButton";
            editButton.Size = new Size(200, 50);
            editButton.TabIndex = 1;
            editButton.Tag = "Button.Edit";
            editButton.Text = "EDIT";
            editButton.UseVisualStyleBackColor = false;
            editButton.Click += OnEditProperty;

            learnMoreLabel.AutoSize = true;
            learnMoreLabel.Font = new Font("Segoe UI", 10.125F, FontStyle.Regular, GraphicsUnit.Point, 204);
            learnMoreLabel.ImageAlign = ContentAlignment.MiddleLeft;
            learnMoreLabel.Location = new Point(309, 819);
            learnMoreLabel.Name = "learnMoreLabel";
            learnMoreLabel.Size = new Size(169, 37);
            learnMoreLabel.TabIndex = 4;
            learnMoreLabel.TabStop = true;
            learnMoreLabel.Text = "Learn more...";
            learnMoreLabel.LinkClicked += OnLearnMore;

            learnMorePicture.Location = new Point(260, 814);
            learnMorePicture.Name = "learnMorePicture";
            learnMorePicture.Size = new Size(50, 50);
            learnMorePicture.SizeMode = PictureBoxSizeMode.CenterImage;
            learnMorePicture.TabIndex = 5;
            learnMorePicture.TabStop = false;

            listView.BorderStyle = System.Windows.Forms.BorderStyle.None;
            listView.Columns.AddRange(new ColumnHeader[] { nameColumnHeader, valueColumnHeader });
            listView.Font = new Font("Segoe UI", 9.75F, FontStyle.Regular, GraphicsUnit.Point, 204);
            listView.FullRowSelect = true;
            listView.HeaderStyle = ColumnHeaderStyle.None;
            listView.HideSelection = false;
            listView.Location = new Point(46, 126);
            listView.Margin = new Padding(6);
            listView.Name = "listView";
            listView.Size = new Size(1074, 650);
            listView.TabIndex = 0;
            listView.Theme = MetroThemeStyle.Dark;
            listView.UseCompatibleStateImageBehavior = false;
            listView.UseSelectable = true;
            listView.View = View.Details;
            listView.DoubleClick += OnEditProperty;

            nameColumnHeader.Tag = "Properties.Column.Name";
            nameColumnHeader.Text = "Property";
            nameColumnHeader.Width = 846;

            valueColumnHeader.Tag = "Properties.Column.Value";
            valueColumnHeader.Text = "Value";
            valueColumnHeader.Width = 228;

            AcceptButton = okButton;
            AutoScaleDimensions = new SizeF(192F, 192F);
            AutoScaleMode = AutoScaleMode.Dpi;
            CancelButton = cancelButton;
            ClientSize = new Size(1166, 908);
            Controls.Add(learnMorePicture);
            Controls.Add(learnMoreLabel);
            Controls.Add(editButton);
            Controls.Add(cancelButton);
            Controls.Add(okButton);
            Controls.Add(listView);
            Icon = (Icon)resources.GetObject("$this.Icon");
            Margin = new Padding(6);
            Name = "PropertiesForm";
            Padding = new Padding(40, 120, 40, 40);
            ShadowType = MetroFormShadowType.None;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = "Properties";
            FormClosed += OnFormClosed;
            Load += PropertiesForm_Load;
            ResizeEnd += PropertiesForm_Resize;
            ClientSizeChanged += PropertiesForm_Resize;
            Resize += PropertiesForm_Resize;
            // Mono scales the controls to the screen's DPI after the resize events of loading.
            Shown += PropertiesForm_Resize;
            ((System.ComponentModel.ISupportInitialize)learnMorePicture).EndInit();
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
