namespace EvlaLia.Windows.Windows
{
    partial class Window_Converter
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

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Window_Converter));
            this.toolStripContainer = new System.Windows.Forms.ToolStripContainer();
            this.listView = new EvlaLia.Windows.Controls.FlickerFreeMetroListView();
            this.header_Path = new System.Windows.Forms.ColumnHeader();
            this.header_State = new System.Windows.Forms.ColumnHeader();
            this.toolbar = new System.Windows.Forms.ToolStrip();
            this.downloadToolstripButton = new System.Windows.Forms.ToolStripButton();
            this.uploadToolStripButton = new System.Windows.Forms.ToolStripButton();
            this.versionToolStripButton = new System.Windows.Forms.ToolStripButton();
            this.statsToolStripButton = new System.Windows.Forms.ToolStripButton();
            this.filterTextBox = new System.Windows.Forms.ToolStripTextBox();
            this.contextMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.recompileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem2 = new System.Windows.Forms.ToolStripSeparator();
            this.addToChartToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.copyToMetaTraderToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.copyToVisualStudioToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.publishToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.unpublishToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.errorToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.waitToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.hideToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.showToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem4 = new System.Windows.Forms.ToolStripSeparator();
            this.renameUserToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem1 = new System.Windows.Forms.ToolStripSeparator();
            this.viewToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
            this.viewMQLSourceToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.viewDebugCSourceToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.viewPublishedCSourceToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.viewUnimplementedFunctionsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.viewUserFolderToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.viewUserIndicatorsMQLFolderToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.viewUserIndicatorsMQLConvertedFolderToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.viewUserIndicatorsMQLDebugFolderToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem3 = new System.Windows.Forms.ToolStripSeparator();
            this.viewMetaTraderFolderToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.viewVisualStudioFolderToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.errorsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripContainer.ContentPanel.SuspendLayout();
            this.toolStripContainer.TopToolStripPanel.SuspendLayout();
            this.toolStripContainer.SuspendLayout();
            this.toolbar.SuspendLayout();
            this.contextMenu.SuspendLayout();
            this.SuspendLayout();
            // 
            // toolStripContainer
            // 
            this.toolStripContainer.ContentPanel.Controls.Add(this.listView);
            this.toolStripContainer.ContentPanel.Size = new System.Drawing.Size(434, 523);
            this.toolStripContainer.Dock = System.Windows.Forms.DockStyle.Fill;
            this.toolStripContainer.Location = new System.Drawing.Point(0, 0);
            this.toolStripContainer.Name = "toolStripContainer";
            this.toolStripContainer.Size = new System.Drawing.Size(434, 548);
            this.toolStripContainer.TabIndex = 1;
            this.toolStripContainer.Text = "toolStripContainer";
            this.toolStripContainer.TopToolStripPanel.Controls.Add(this.toolbar);
            // 
            // listView
            // 
            this.listView.BackColor = System.Drawing.Color.Black;
            this.listView.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.listView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.header_Path,
            this.header_State});
            this.listView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.listView.Font = new System.Drawing.Font("Segoe UI", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.listView.ForeColor = System.Drawing.Color.White;
            this.listView.FullRowSelect = true;
            this.listView.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
            this.listView.Location = new System.Drawing.Point(0, 0);
            this.listView.MultiSelect = false;
            this.listView.Name = "listView";
            this.listView.Size = new System.Drawing.Size(434, 523);
            this.listView.TabIndex = 0;
            this.listView.Theme = MetroFramework.MetroThemeStyle.Dark;
            this.listView.UseCompatibleStateImageBehavior = false;
            this.listView.UseSelectable = true;
            this.listView.View = System.Windows.Forms.View.Details;
            this.listView.VirtualMode = true;
            this.listView.RetrieveVirtualItem += new System.Windows.Forms.RetrieveVirtualItemEventHandler(this.RetrieveVirtualItem);
            this.listView.MouseDown += new System.Windows.Forms.MouseEventHandler(this.OnMouseDown);
            // 
            // header_Path
            // 
            this.header_Path.Tag = "Window.Tickers.Column.Ticker";
            this.header_Path.Text = "Ticker";
            this.header_Path.Width = 312;
            // 
            // header_State
            // 
            this.header_State.Width = 122;
            // 
            // toolbar
            // 
            this.toolbar.AutoSize = false;
            this.toolbar.Dock = System.Windows.Forms.DockStyle.None;
            this.toolbar.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.toolbar.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.downloadToolstripButton,
            this.uploadToolStripButton,
            this.versionToolStripButton,
            this.statsToolStripButton,
            this.filterTextBox});
            this.toolbar.Location = new System.Drawing.Point(0, 0);
            this.toolbar.Name = "toolbar";
            this.toolbar.Size = new System.Drawing.Size(434, 25);
            this.toolbar.Stretch = true;
            this.toolbar.TabIndex = 0;
            // 
            // downloadToolstripButton
            // 
            this.downloadToolstripButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.downloadToolstripButton.Name = "downloadToolstripButton";
            this.downloadToolstripButton.Size = new System.Drawing.Size(65, 22);
            this.downloadToolstripButton.Text = "Download";
            this.downloadToolstripButton.Click += new System.EventHandler(this.OnDownload);
            // 
            // uploadToolStripButton
            // 
            this.uploadToolStripButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.uploadToolStripButton.Name = "uploadToolStripButton";
            this.uploadToolStripButton.Size = new System.Drawing.Size(49, 22);
            this.uploadToolStripButton.Text = "Upload";
            this.uploadToolStripButton.Click += new System.EventHandler(this.OnUpload);
            // 
            // versionToolStripButton
            // 
            this.versionToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.versionToolStripButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.versionToolStripButton.Name = "versionToolStripButton";
            this.versionToolStripButton.Size = new System.Drawing.Size(23, 22);
            this.versionToolStripButton.Text = "Version";
            this.versionToolStripButton.Click += new System.EventHandler(this.OnEditVersion);
            // 
            // statsToolStripButton
            // 
            this.statsToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.statsToolStripButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.statsToolStripButton.Name = "statsToolStripButton";
            this.statsToolStripButton.Size = new System.Drawing.Size(23, 22);
            this.statsToolStripButton.Text = "Stats";
            this.statsToolStripButton.Click += new System.EventHandler(this.OnStats);
            // 
            // filterTextBox
            // 
            this.filterTextBox.Name = "filterTextBox";
            this.filterTextBox.Size = new System.Drawing.Size(100, 25);
            this.filterTextBox.TextChanged += new System.EventHandler(this.OnFilterChanged);
            // 
            // contextMenu
            // 
            this.contextMenu.ImageScalingSize = new System.Drawing.Size(32, 32);
            this.contextMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.recompileToolStripMenuItem,
            this.toolStripMenuItem2,
            this.addToChartToolStripMenuItem,
            this.copyToMetaTraderToolStripMenuItem,
            this.copyToVisualStudioToolStripMenuItem,
            this.toolStripSeparator2,
            this.publishToolStripMenuItem,
            this.unpublishToolStripMenuItem,
            this.errorToolStripMenuItem,
            this.waitToolStripMenuItem,
            this.hideToolStripMenuItem,
            this.showToolStripMenuItem,
            this.toolStripMenuItem4,
            this.renameUserToolStripMenuItem,
            this.toolStripMenuItem1,
            this.viewToolStripMenuItem});
            this.contextMenu.Name = "contextMenu";
            this.contextMenu.Size = new System.Drawing.Size(194, 314);
            // 
            // recompileToolStripMenuItem
            // 
            this.recompileToolStripMenuItem.Name = "recompileToolStripMenuItem";
            this.recompileToolStripMenuItem.Size = new System.Drawing.Size(193, 22);
            this.recompileToolStripMenuItem.Text = "Recompile";
            this.recompileToolStripMenuItem.Click += new System.EventHandler(this.OnRecompile);
            // 
            // toolStripMenuItem2
            // 
            this.toolStripMenuItem2.Name = "toolStripMenuItem2";
            this.toolStripMenuItem2.Size = new System.Drawing.Size(190, 6);
            // 
            // addToChartToolStripMenuItem
            // 
            this.addToChartToolStripMenuItem.Name = "addToChartToolStripMenuItem";
            this.addToChartToolStripMenuItem.Size = new System.Drawing.Size(193, 22);
            this.addToChartToolStripMenuItem.Text = "Add to Chart";
            this.addToChartToolStripMenuItem.Click += new System.EventHandler(this.OnAddToChart);
            // 
            // copyToMetaTraderToolStripMenuItem
            // 
            this.copyToMetaTraderToolStripMenuItem.Name = "copyToMetaTraderToolStripMenuItem";
            this.copyToMetaTraderToolStripMenuItem.Size = new System.Drawing.Size(193, 22);
            this.copyToMetaTraderToolStripMenuItem.Text = "Copy to MetaTrader";
            this.copyToMetaTraderToolStripMenuItem.Click += new System.EventHandler(this.OnCopyToMetaTrader);
            // 
            // copyToVisualStudioToolStripMenuItem
            // 
            this.copyToVisualStudioToolStripMenuItem.Name = "copyToVisualStudioToolStripMenuItem";
            this.copyToVisualStudioToolStripMenuItem.Size = new System.Drawing.Size(193, 22);
            this.copyToVisualStudioToolStripMenuItem.Text = "Debug in Visual Studio";
            this.copyToVisualStudioToolStripMenuItem.Click += new System.EventHandler(this.OnDebugInVisualStudio);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Size = new System.Drawing.Size(190, 6);
            // 
            // publishToolStripMenuItem
            // 
            this.publishToolStripMenuItem.Name = "publishToolStripMenuItem";
            this.publishToolStripMenuItem.Size = new System.Drawing.Size(193, 22);
            this.publishToolStripMenuItem.Text = "Publish";
            this.publishToolStripMenuItem.Click += new System.EventHandler(this.OnPublish);
            // 
            // unpublishToolStripMenuItem
            // 
            this.unpublishToolStripMenuItem.Name = "unpublishToolStripMenuItem";
            this.unpublishToolStripMenuItem.Size = new System.Drawing.Size(193, 22);
            this.unpublishToolStripMenuItem.Text = "Unpublish";
            this.unpublishToolStripMenuItem.Click += new System.EventHandler(this.OnUnpublish);
            // 
            // errorToolStripMenuItem
            // 
            this.errorToolStripMenuItem.Name = "errorToolStripMenuItem";
            this.errorToolStripMenuItem.Size = new System.Drawing.Size(193, 22);
            this.errorToolStripMenuItem.Text = "Error";
            this.errorToolStripMenuItem.Click += new System.EventHandler(this.OnError);
            // 
            // waitToolStripMenuItem
            // 
            this.waitToolStripMenuItem.Name = "waitToolStripMenuItem";
            this.waitToolStripMenuItem.Size = new System.Drawing.Size(193, 22);
            this.waitToolStripMenuItem.Text = "Wait";
            this.waitToolStripMenuItem.Click += new System.EventHandler(this.OnWait);
            // 
            // hideToolStripMenuItem
            // 
            this.hideToolStripMenuItem.Name = "hideToolStripMenuItem";
            this.hideToolStripMenuItem.Size = new System.Drawing.Size(193, 22);
            this.hideToolStripMenuItem.Text = "Hide";
            this.hideToolStripMenuItem.Click += new System.EventHandler(this.OnHide);
            // 
            // showToolStripMenuItem
            // 
            this.showToolStripMenuItem.Name = "showToolStripMenuItem";
            this.showToolStripMenuItem.Size = new System.Drawing.Size(193, 22);
            this.showToolStripMenuItem.Text = "Show";
            this.showToolStripMenuItem.Click += new System.EventHandler(this.OnShow);
            // 
            // toolStripMenuItem4
            // 
            this.toolStripMenuItem4.Name = "toolStripMenuItem4";
            this.toolStripMenuItem4.Size = new System.Drawing.Size(190, 6);
            // 
            // renameUserToolStripMenuItem
            // 
            this.renameUserToolStripMenuItem.Name = "renameUserToolStripMenuItem";
            this.renameUserToolStripMenuItem.Size = new System.Drawing.Size(193, 22);
            this.renameUserToolStripMenuItem.Text = "Rename user";
            this.renameUserToolStripMenuItem.Click += new System.EventHandler(this.OnRenameUser);
            // 
            // toolStripMenuItem1
            // 
            this.toolStripMenuItem1.Name = "toolStripMenuItem1";
            this.toolStripMenuItem1.Size = new System.Drawing.Size(190, 6);
            // 
            // viewToolStripMenuItem
            // 
            this.viewToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripSeparator3,
            this.viewMQLSourceToolStripMenuItem,
            this.viewDebugCSourceToolStripMenuItem,
            this.viewPublishedCSourceToolStripMenuItem,
            this.errorsToolStripMenuItem,
            this.viewUnimplementedFunctionsToolStripMenuItem,
            this.toolStripSeparator1,
            this.viewUserFolderToolStripMenuItem,
            this.viewUserIndicatorsMQLFolderToolStripMenuItem,
            this.viewUserIndicatorsMQLConvertedFolderToolStripMenuItem,
            this.viewUserIndicatorsMQLDebugFolderToolStripMenuItem,
            this.toolStripMenuItem3,
            this.viewMetaTraderFolderToolStripMenuItem,
            this.viewVisualStudioFolderToolStripMenuItem});
            this.viewToolStripMenuItem.Name = "viewToolStripMenuItem";
            this.viewToolStripMenuItem.Size = new System.Drawing.Size(193, 22);
            this.viewToolStripMenuItem.Text = "View";
            // 
            // toolStripSeparator3
            // 
            this.toolStripSeparator3.Name = "toolStripSeparator3";
            this.toolStripSeparator3.Size = new System.Drawing.Size(272, 6);
            // 
            // viewMQLSourceToolStripMenuItem
            // 
            this.viewMQLSourceToolStripMenuItem.Name = "viewMQLSourceToolStripMenuItem";
            this.viewMQLSourceToolStripMenuItem.Size = new System.Drawing.Size(275, 22);
            this.viewMQLSourceToolStripMenuItem.Text = "MQL Source";
            this.viewMQLSourceToolStripMenuItem.Click += new System.EventHandler(this.OnViewMQLSource);
            // 
            // viewDebugCSourceToolStripMenuItem
            // 
            this.viewDebugCSourceToolStripMenuItem.Name = "viewDebugCSourceToolStripMenuItem";
            this.viewDebugCSourceToolStripMenuItem.Size = new System.Drawing.Size(275, 22);
            this.viewDebugCSourceToolStripMenuItem.Text = "Debug C# Source";
            this.viewDebugCSourceToolStripMenuItem.Click += new System.EventHandler(this.OnViewDebugSource);
            // 
            // viewPublishedCSourceToolStripMenuItem
            // 
            this.viewPublishedCSourceToolStripMenuItem.Name = "viewPublishedCSourceToolStripMenuItem";
            this.viewPublishedCSourceToolStripMenuItem.Size = new System.Drawing.Size(275, 22);
            this.viewPublishedCSourceToolStripMenuItem.Text = "Published C# Source";
            this.viewPublishedCSourceToolStripMenuItem.Click += new System.EventHandler(this.OnViewPublishedSource);
            // 
            // viewUnimplementedFunctionsToolStripMenuItem
            // 
            this.viewUnimplementedFunctionsToolStripMenuItem.Name = "viewUnimplementedFunctionsToolStripMenuItem";
            this.viewUnimplementedFunctionsToolStripMenuItem.Size = new System.Drawing.Size(275, 22);
            this.viewUnimplementedFunctionsToolStripMenuItem.Text = "Unimplemented Functions";
            this.viewUnimplementedFunctionsToolStripMenuItem.Click += new System.EventHandler(this.OnViewUnimplementedFunctions);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(272, 6);
            // 
            // viewUserFolderToolStripMenuItem
            // 
            this.viewUserFolderToolStripMenuItem.Name = "viewUserFolderToolStripMenuItem";
            this.viewUserFolderToolStripMenuItem.Size = new System.Drawing.Size(275, 22);
            this.viewUserFolderToolStripMenuItem.Text = "User Folder";
            this.viewUserFolderToolStripMenuItem.Click += new System.EventHandler(this.OnViewUserFolder);
            // 
            // viewUserIndicatorsMQLFolderToolStripMenuItem
            // 
            this.viewUserIndicatorsMQLFolderToolStripMenuItem.Name = "viewUserIndicatorsMQLFolderToolStripMenuItem";
            this.viewUserIndicatorsMQLFolderToolStripMenuItem.Size = new System.Drawing.Size(275, 22);
            this.viewUserIndicatorsMQLFolderToolStripMenuItem.Text = "User Indicators.MQL Folder";
            this.viewUserIndicatorsMQLFolderToolStripMenuItem.Click += new System.EventHandler(this.OnViewUserIndicatorsFolder);
            // 
            // viewUserIndicatorsMQLConvertedFolderToolStripMenuItem
            // 
            this.viewUserIndicatorsMQLConvertedFolderToolStripMenuItem.Name = "viewUserIndicatorsMQLConvertedFolderToolStripMenuItem";
            this.viewUserIndicatorsMQLConvertedFolderToolStripMenuItem.Size = new System.Drawing.Size(275, 22);
            this.viewUserIndicatorsMQLConvertedFolderToolStripMenuItem.Text = "User Indicators.MQL.Converted Folder";
            this.viewUserIndicatorsMQLConvertedFolderToolStripMenuItem.Click += new System.EventHandler(this.OnViewUserIndicatorsConvertedFolder);
            // 
            // viewUserIndicatorsMQLDebugFolderToolStripMenuItem
            // 
            this.viewUserIndicatorsMQLDebugFolderToolStripMenuItem.Name = "viewUserIndicatorsMQLDebugFolderToolStripMenuItem";
            this.viewUserIndicatorsMQLDebugFolderToolStripMenuItem.Size = new System.Drawing.Size(275, 22);
            this.viewUserIndicatorsMQLDebugFolderToolStripMenuItem.Text = "User Indicators.MQL.Debug Folder";
            this.viewUserIndicatorsMQLDebugFolderToolStripMenuItem.Click += new System.EventHandler(this.OnViewUserIndicatorsDebugFolder);
            // 
            // toolStripMenuItem3
            // 
            this.toolStripMenuItem3.Name = "toolStripMenuItem3";
            this.toolStripMenuItem3.Size = new System.Drawing.Size(272, 6);
            // 
            // viewMetaTraderFolderToolStripMenuItem
            // 
            this.viewMetaTraderFolderToolStripMenuItem.Name = "viewMetaTraderFolderToolStripMenuItem";
            this.viewMetaTraderFolderToolStripMenuItem.Size = new System.Drawing.Size(275, 22);
            this.viewMetaTraderFolderToolStripMenuItem.Text = "MetaTrader Folder";
            this.viewMetaTraderFolderToolStripMenuItem.Click += new System.EventHandler(this.OnViewMetaTraderFolder);
            // 
            // viewVisualStudioFolderToolStripMenuItem
            // 
            this.viewVisualStudioFolderToolStripMenuItem.Name = "viewVisualStudioFolderToolStripMenuItem";
            this.viewVisualStudioFolderToolStripMenuItem.Size = new System.Drawing.Size(275, 22);
            this.viewVisualStudioFolderToolStripMenuItem.Text = "Visual Studio Folder";
            this.viewVisualStudioFolderToolStripMenuItem.Click += new System.EventHandler(this.OnViewVisualStudioFolder);
            // 
            // errorsToolStripMenuItem
            // 
            this.errorsToolStripMenuItem.Name = "errorsToolStripMenuItem";
            this.errorsToolStripMenuItem.Size = new System.Drawing.Size(275, 22);
            this.errorsToolStripMenuItem.Text = "Errors";
            this.errorsToolStripMenuItem.Click += new System.EventHandler(this.OnViewCompilationErrors);
            // 
            // Window_Converter
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.Black;
            this.ClientSize = new System.Drawing.Size(434, 548);
            this.Controls.Add(this.toolStripContainer);
            this.DoubleBuffered = true;
            this.ForeColor = System.Drawing.Color.White;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "Window_Converter";
            this.Tag = "";
            this.Text = "Converter";
            this.Load += new System.EventHandler(this.OnLoad);
            this.toolStripContainer.ContentPanel.ResumeLayout(false);
            this.toolStripContainer.TopToolStripPanel.ResumeLayout(false);
            this.toolStripContainer.ResumeLayout(false);
            this.toolStripContainer.PerformLayout();
            this.toolbar.ResumeLayout(false);
            this.toolbar.PerformLayout();
            this.contextMenu.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.ColumnHeader header_Path;
        private System.Windows.Forms.ToolStripContainer toolStripContainer;
        private EvlaLia.Windows.Controls.FlickerFreeMetroListView listView;
        private System.Windows.Forms.ContextMenuStrip contextMenu;
        private System.Windows.Forms.ToolStrip toolbar;
        private System.Windows.Forms.ToolStripButton downloadToolstripButton;
        private System.Windows.Forms.ToolStripButton uploadToolStripButton;
        private System.Windows.Forms.ColumnHeader header_State;
        private System.Windows.Forms.ToolStripMenuItem publishToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem copyToMetaTraderToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem copyToVisualStudioToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripMenuItem2;
        private System.Windows.Forms.ToolStripMenuItem recompileToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem errorToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem waitToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem hideToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
        private System.Windows.Forms.ToolStripMenuItem unpublishToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripMenuItem1;
        private System.Windows.Forms.ToolStripMenuItem viewToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem viewMQLSourceToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem viewDebugCSourceToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem viewPublishedCSourceToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripMenuItem viewUserIndicatorsMQLFolderToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem viewUserIndicatorsMQLConvertedFolderToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem viewUserIndicatorsMQLDebugFolderToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem addToChartToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem viewUserFolderToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripMenuItem3;
        private System.Windows.Forms.ToolStripMenuItem viewMetaTraderFolderToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem viewVisualStudioFolderToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem showToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator3;
        private System.Windows.Forms.ToolStripMenuItem viewUnimplementedFunctionsToolStripMenuItem;
        private System.Windows.Forms.ToolStripButton versionToolStripButton;
        private System.Windows.Forms.ToolStripSeparator toolStripMenuItem4;
        private System.Windows.Forms.ToolStripMenuItem renameUserToolStripMenuItem;
        private System.Windows.Forms.ToolStripButton statsToolStripButton;
        private System.Windows.Forms.ToolStripTextBox filterTextBox;
        private System.Windows.Forms.ToolStripMenuItem errorsToolStripMenuItem;
    }
}
