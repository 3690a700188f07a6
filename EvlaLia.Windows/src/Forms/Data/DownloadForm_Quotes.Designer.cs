namespace EvlaLia.Windows.Forms.Data
{
  partial class DownloadForm_Quotes
  {
    private System.ComponentModel.IContainer components = null;

    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
      this.okButton = new System.Windows.Forms.Button();
      this.listView = new EvlaLia.Windows.Controls.FlickerFreeMetroListView();
      this.tickerHeader = new System.Windows.Forms.ColumnHeader();
      this.typeHeader = new System.Windows.Forms.ColumnHeader();
      this.toolTip = new System.Windows.Forms.ToolTip(this.components);
      this.startDateLabel = new System.Windows.Forms.Label();
      this.startDateComboBox = new System.Windows.Forms.ComboBox();
      this.endDateLabel = new System.Windows.Forms.Label();
      this.endDateComboBox = new System.Windows.Forms.ComboBox();
      this.cancelButton = new System.Windows.Forms.Button();
      this.contextMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
      this.selectAllToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.deselectAllToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
      this.majorsOnlyToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.minorsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.exoticToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.checkBox = new System.Windows.Forms.CheckBox();
      this.folderLabel = new System.Windows.Forms.Label();
      this.contextMenu.SuspendLayout();
      this.SuspendLayout();
      // 
      // okButton
      // 
      this.okButton.BackColor = System.Drawing.Color.White;
      this.okButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
      this.okButton.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
      this.okButton.ForeColor = System.Drawing.Color.Black;
      this.okButton.Location = new System.Drawing.Point(312, 456);
      this.okButton.Name = "okButton";
      this.okButton.Size = new System.Drawing.Size(147, 24);
      this.okButton.TabIndex = 3;
      this.okButton.Tag = "Button.Download";
      this.okButton.Text = "Download";
      this.okButton.UseVisualStyleBackColor = false;
      this.okButton.Click += new System.EventHandler(this.OnOK);
      // 
      // listView
      // 
      this.listView.BackColor = System.Drawing.Color.White;
      this.listView.BorderStyle = System.Windows.Forms.BorderStyle.None;
      this.listView.CheckBoxes = true;
      this.listView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.tickerHeader,
            this.typeHeader});
      this.listView.Font = new System.Drawing.Font("Segoe UI", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
      this.listView.ForeColor = System.Drawing.Color.Black;
      this.listView.FullRowSelect = true;
      this.listView.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
      this.listView.HideSelection = false;
      this.listView.Location = new System.Drawing.Point(23, 105);
      this.listView.MultiSelect = false;
      this.listView.Name = "listView";
      this.listView.Size = new System.Drawing.Size(542, 334);
      this.listView.TabIndex = 1;
      this.listView.Theme = MetroFramework.MetroThemeStyle.Dark;
      this.listView.UseCompatibleStateImageBehavior = false;
      this.listView.UseSelectable = true;
      this.listView.View = System.Windows.Forms.View.Details;
      this.listView.ColumnClick += new System.Windows.Forms.ColumnClickEventHandler(this.OnColumnClick);
      this.listView.ItemChecked += new System.Windows.Forms.ItemCheckedEventHandler(this.OnItemChecked);
      this.listView.MouseDown += new System.Windows.Forms.MouseEventHandler(this.OnMouseDown);
      // 
      // tickerHeader
      // 
      this.tickerHeader.Tag = "Dialog.Download.Quotes.Header.Ticker";
      this.tickerHeader.Text = "    Ticker";
      this.tickerHeader.Width = 266;
      // 
      // typeHeader
      // 
      this.typeHeader.Tag = "Dialog.Download.Quotes.Header.Size";
      this.typeHeader.Text = "Size";
      this.typeHeader.Width = 276;
      // 
      // toolTip
      // 
      this.toolTip.BackColor = System.Drawing.Color.FromArgb(0, 174, 219);
      this.toolTip.ForeColor = System.Drawing.Color.White;
      // 
      // startDateLabel
      // 
      this.startDateLabel.AutoSize = true;
      this.startDateLabel.Font = new System.Drawing.Font("Segoe UI", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
      this.startDateLabel.Location = new System.Drawing.Point(51, 69);
      this.startDateLabel.Name = "startDateLabel";
      this.startDateLabel.Size = new System.Drawing.Size(129, 17);
      this.startDateLabel.TabIndex = 10;
      this.startDateLabel.Tag = "Dialog.Download.Quotes.FromLabel";
      this.startDateLabel.Text = "Download data from";
      // 
      // startDateComboBox
      // 
      this.startDateComboBox.Font = new System.Drawing.Font("Segoe UI", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
      this.startDateComboBox.FormattingEnabled = true;
      this.startDateComboBox.Location = new System.Drawing.Point(186, 66);
      this.startDateComboBox.Name = "startDateComboBox";
      this.startDateComboBox.Size = new System.Drawing.Size(121, 25);
      this.startDateComboBox.TabIndex = 11;
      this.startDateComboBox.SelectedIndexChanged += new System.EventHandler(this.OnDateRangeChanged);
      // 
      // endDateLabel
      // 
      this.endDateLabel.AutoSize = true;
      this.endDateLabel.Font = new System.Drawing.Font("Segoe UI", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
      this.endDateLabel.Location = new System.Drawing.Point(313, 69);
      this.endDateLabel.Name = "endDateLabel";
      this.endDateLabel.Size = new System.Drawing.Size(20, 17);
      this.endDateLabel.TabIndex = 12;
      this.endDateLabel.Tag = "Dialog.Download.Quotes.ToLabel";
      this.endDateLabel.Text = "to";
      // 
      // endDateComboBox
      // 
      this.endDateComboBox.Font = new System.Drawing.Font("Segoe UI", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
      this.endDateComboBox.FormattingEnabled = true;
      this.endDateComboBox.Location = new System.Drawing.Point(339, 66);
      this.endDateComboBox.Name = "endDateComboBox";
      this.endDateComboBox.Size = new System.Drawing.Size(121, 25);
      this.endDateComboBox.TabIndex = 13;
      this.endDateComboBox.SelectedIndexChanged += new System.EventHandler(this.OnDateRangeChanged);
      // 
      // cancelButton
      // 
      this.cancelButton.BackColor = System.Drawing.Color.White;
      this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
      this.cancelButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
      this.cancelButton.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
      this.cancelButton.ForeColor = System.Drawing.Color.Black;
      this.cancelButton.Location = new System.Drawing.Point(465, 456);
      this.cancelButton.Name = "cancelButton";
      this.cancelButton.Size = new System.Drawing.Size(100, 24);
      this.cancelButton.TabIndex = 14;
      this.cancelButton.Tag = "Button.Cancel";
      this.cancelButton.Text = "Cancel";
      this.cancelButton.UseVisualStyleBackColor = false;
      // 
      // contextMenu
      // 
      this.contextMenu.Font = new System.Drawing.Font("Segoe UI", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
      this.contextMenu.ImageScalingSize = new System.Drawing.Size(32, 32);
      this.contextMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.selectAllToolStripMenuItem,
            this.deselectAllToolStripMenuItem,
            this.toolStripSeparator1,
            this.majorsOnlyToolStripMenuItem,
            this.minorsToolStripMenuItem,
            this.exoticToolStripMenuItem});
      this.contextMenu.Name = "contextMenu";
      this.contextMenu.Size = new System.Drawing.Size(144, 120);
      // 
      // selectAllToolStripMenuItem
      // 
      this.selectAllToolStripMenuItem.Name = "selectAllToolStripMenuItem";
      this.selectAllToolStripMenuItem.Size = new System.Drawing.Size(143, 22);
      this.selectAllToolStripMenuItem.Tag = "Menu.SelectAll";
      this.selectAllToolStripMenuItem.Text = "Select &All";
      this.selectAllToolStripMenuItem.Click += new System.EventHandler(this.OnSelectAll);
      // 
      // deselectAllToolStripMenuItem
      // 
      this.deselectAllToolStripMenuItem.Name = "deselectAllToolStripMenuItem";
      this.deselectAllToolStripMenuItem.Size = new System.Drawing.Size(143, 22);
      this.deselectAllToolStripMenuItem.Tag = "Menu.DeselectAll";
      this.deselectAllToolStripMenuItem.Text = "&Deselect All";
      this.deselectAllToolStripMenuItem.Click += new System.EventHandler(this.OnDeselectAll);
      // 
      // toolStripSeparator1
      // 
      this.toolStripSeparator1.Name = "toolStripSeparator1";
      this.toolStripSeparator1.Size = new System.Drawing.Size(140, 6);
      // 
      // majorsOnlyToolStripMenuItem
      // 
      this.majorsOnlyToolStripMenuItem.Name = "majorsOnlyToolStripMenuItem";
      this.majorsOnlyToolStripMenuItem.Size = new System.Drawing.Size(143, 22);
      this.majorsOnlyToolStripMenuItem.Tag = "Menu.Majors";
      this.majorsOnlyToolStripMenuItem.Text = "Majors";
      this.majorsOnlyToolStripMenuItem.Click += new System.EventHandler(this.OnSelectMajors);
      // 
      // minorsToolStripMenuItem
      // 
      this.minorsToolStripMenuItem.Name = "minorsToolStripMenuItem";
      this.minorsToolStripMenuItem.Size = new System.Drawing.Size(143, 22);
      this.minorsToolStripMenuItem.Tag = "Menu.Minors";
      this.minorsToolStripMenuItem.Text = "Minors";
      this.minorsToolStripMenuItem.Click += new System.EventHandler(this.OnSelectMinors);
      // 
      // exoticToolStripMenuItem
      // 
      this.exoticToolStripMenuItem.Name = "exoticToolStripMenuItem";
      this.exoticToolStripMenuItem.Size = new System.Drawing.Size(143, 22);
      this.exoticToolStripMenuItem.Tag = "Menu.Exotic";
      this.exoticToolStripMenuItem.Text = "Exotic";
      this.exoticToolStripMenuItem.Click += new System.EventHandler(this.OnSelectExotic);
      // 
      // checkBox
      // 
      this.checkBox.AutoSize = true;
      this.checkBox.Location = new System.Drawing.Point(28, 72);
      this.checkBox.Name = "checkBox";
      this.checkBox.Size = new System.Drawing.Size(15, 14);
      this.checkBox.TabIndex = 16;
      this.checkBox.UseVisualStyleBackColor = true;
      this.checkBox.CheckedChanged += new System.EventHandler(this.checkBox_CheckedChanged);
      // 
      // folderLabel
      // 
      this.folderLabel.AutoEllipsis = true;
      this.folderLabel.Font = new System.Drawing.Font("Segoe UI", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
      this.folderLabel.ImageAlign = System.Drawing.ContentAlignment.TopLeft;
      this.folderLabel.Location = new System.Drawing.Point(23, 460);
      this.folderLabel.Name = "folderLabel";
      this.folderLabel.Size = new System.Drawing.Size(283, 25);
      this.folderLabel.TabIndex = 15;
      this.folderLabel.Text = "     c:\\Users\\AppData\\LongFolder\\LongFolder\\LongFolder\\";
      this.folderLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
      this.folderLabel.Click += new System.EventHandler(this.OnFolderLabelClick);
      // 
      // DownloadForm_Quotes
      // 
      this.AcceptButton = this.okButton;
      this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
      this.CancelButton = this.cancelButton;
      this.ClientSize = new System.Drawing.Size(587, 495);
      this.Controls.Add(this.checkBox);
      this.Controls.Add(this.folderLabel);
      this.Controls.Add(this.cancelButton);
      this.Controls.Add(this.endDateComboBox);
      this.Controls.Add(this.endDateLabel);
      this.Controls.Add(this.startDateComboBox);
      this.Controls.Add(this.startDateLabel);
      this.Controls.Add(this.listView);
      this.Controls.Add(this.okButton);
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "DownloadForm_Quotes";
      this.Padding = new System.Windows.Forms.Padding(20, 58, 20, 19);
      this.Resizable = false;
      this.ShadowType = MetroFramework.Forms.MetroFormShadowType.None;
      this.ShowInTaskbar = false;
      this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
      this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
      this.Tag = "Dialog.Download.Quotes";
      this.Text = "Download";
      this.Load += new System.EventHandler(this.OnLoad);
      this.contextMenu.ResumeLayout(false);
      this.ResumeLayout(false);
      this.PerformLayout();
    }

    private System.Windows.Forms.Button okButton;
    private EvlaLia.Windows.Controls.FlickerFreeMetroListView listView;
    private System.Windows.Forms.ColumnHeader tickerHeader;
    private System.Windows.Forms.ColumnHeader typeHeader;
    private System.Windows.Forms.ToolTip toolTip;
    private System.Windows.Forms.Label startDateLabel;
    private System.Windows.Forms.ComboBox startDateComboBox;
    private System.Windows.Forms.Label endDateLabel;
    private System.Windows.Forms.ComboBox endDateComboBox;
    private System.Windows.Forms.Button cancelButton;
    private System.Windows.Forms.ContextMenuStrip contextMenu;
    private System.Windows.Forms.ToolStripMenuItem selectAllToolStripMenuItem;
    private System.Windows.Forms.ToolStripMenuItem deselectAllToolStripMenuItem;
    private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
    private System.Windows.Forms.ToolStripMenuItem majorsOnlyToolStripMenuItem;
    private System.Windows.Forms.ToolStripMenuItem minorsToolStripMenuItem;
    private System.Windows.Forms.ToolStripMenuItem exoticToolStripMenuItem;
    private System.Windows.Forms.CheckBox checkBox;
    private System.Windows.Forms.Label folderLabel;
  }
}
