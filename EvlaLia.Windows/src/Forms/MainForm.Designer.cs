namespace EvlaLia.Windows.Forms
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Drawing;
    using System.IO;
    using System.Threading;
    using System.Windows.Forms;

    using EvlaLia.Data.Quotes;
    using EvlaLia.Windows.Common;
    using EvlaLia.Windows.Controls;
    using EvlaLia.Windows.Data;


    using MetroFramework.Forms;

    /// <summary>
    /// The main window of the application.
    /// </summary>
    public partial class MainForm : MetroForm, IFormClosing
    {
        /// <summary>
        /// The initialize component.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
            this.toolStripContainer = new System.Windows.Forms.ToolStripContainer();
            this.toolbarBottom = new System.Windows.Forms.ToolStrip();
            this.replayTrackBar = new EvlaLia.Windows.Forms.MainForm.ToolStripTrackBarItem();
            this.progressBar = new MetroFramework.Controls.MetroProgressBar();
            this.hourglass = new System.Windows.Forms.PictureBox();
            this.mainMenu = new EvlaLia.Windows.Controls.MyMenuStrip();
            this.menu_File = new System.Windows.Forms.ToolStripMenuItem();
            this.menu_File_New = new System.Windows.Forms.ToolStripMenuItem();
            this.menu_File_Open = new System.Windows.Forms.ToolStripMenuItem();
            this.menu_File_Save = new System.Windows.Forms.ToolStripMenuItem();
            this.menu_File_SaveAs = new System.Windows.Forms.ToolStripMenuItem();
            this.menu_File_Reload = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.recentToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem2 = new System.Windows.Forms.ToolStripSeparator();
            this.menu_File_Exit = new System.Windows.Forms.ToolStripMenuItem();
            this.menu_View = new System.Windows.Forms.ToolStripMenuItem();
            this.menu_View_Tickers = new System.Windows.Forms.ToolStripMenuItem();
            this.menu_View_TickChart = new System.Windows.Forms.ToolStripMenuItem();
            this.menu_View_Orders = new System.Windows.Forms.ToolStripMenuItem();
            this.menu_View_History = new System.Windows.Forms.ToolStripMenuItem();
            this.menu_View_Trading = new System.Windows.Forms.ToolStripMenuItem();
            this.menu_View_Lessons = new System.Windows.Forms.ToolStripMenuItem();
            this.menu_View_Converter = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator10 = new System.Windows.Forms.ToolStripSeparator();
            this.menu_View_CompactMode = new System.Windows.Forms.ToolStripMenuItem();
            this.menu_View_Progress = new System.Windows.Forms.ToolStripMenuItem();
            this.menu_Simulation = new System.Windows.Forms.ToolStripMenuItem();
            this.menu_Simulation_Mode = new System.Windows.Forms.ToolStripMenuItem();
            this.simulationModeMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.toolStripMenuItem6 = new System.Windows.Forms.ToolStripSeparator();
            this.toolbar_Simulation_Mode_LearnMore = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem4 = new System.Windows.Forms.ToolStripSeparator();
            this.menu_Simulation_Start = new System.Windows.Forms.ToolStripMenuItem();
            this.menu_Simulation_Stop = new System.Windows.Forms.ToolStripMenuItem();
            this.menu_Simulation_StartStop = new System.Windows.Forms.ToolStripMenuItem();
            this.menu_Simulation_SpeedUp = new System.Windows.Forms.ToolStripMenuItem();
            this.menu_Simulation_SlowDown = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem3 = new System.Windows.Forms.ToolStripSeparator();
            this.menu_Simulation_DateTime = new System.Windows.Forms.ToolStripMenuItem();
            this.menu_Simulation_RandomDateTime = new System.Windows.Forms.ToolStripMenuItem();
            this.menu_Simulation_StepForward = new System.Windows.Forms.ToolStripMenuItem();
            this.stepForwardMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.toolStripSeparator4 = new System.Windows.Forms.ToolStripSeparator();
            this.toolbar_Simulation_StepForward = new System.Windows.Forms.ToolStripSplitButton();
            this.menu_Simulation_StepBack = new System.Windows.Forms.ToolStripMenuItem();
            this.stepBackMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
            this.toolbar_Simulation_StepBack = new System.Windows.Forms.ToolStripSplitButton();
            this.toolStripSeparator5 = new System.Windows.Forms.ToolStripSeparator();
            this.simulationPropertiesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.menu_Reports = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator13 = new System.Windows.Forms.ToolStripSeparator();
            this.menu_Data = new System.Windows.Forms.ToolStripMenuItem();
            this.dataMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.menu_Data_Loading = new System.Windows.Forms.ToolStripMenuItem();
            this.menu_Windows = new System.Windows.Forms.ToolStripMenuItem();
            this.menu_Windows_Layouts = new System.Windows.Forms.ToolStripMenuItem();
            this.menu_Windows_Layouts_Save = new System.Windows.Forms.ToolStripMenuItem();
            this.menu_Windows_Layouts_Manage = new System.Windows.Forms.ToolStripMenuItem();
            this.menu_Windows_Layouts_Default = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator12 = new System.Windows.Forms.ToolStripSeparator();
            this.menu_Windows_TileHorizontally = new System.Windows.Forms.ToolStripMenuItem();
            this.menu_Windows_TileVertically = new System.Windows.Forms.ToolStripMenuItem();
            this.menu_Windows_Cascade = new System.Windows.Forms.ToolStripMenuItem();
            this.menu_Windows_Dock = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator11 = new System.Windows.Forms.ToolStripSeparator();
            this.menu_Windows_Next = new System.Windows.Forms.ToolStripMenuItem();
            this.menu_Windows_Previous = new System.Windows.Forms.ToolStripMenuItem();
            this.menu_Windows_SwitchToChart = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator8 = new System.Windows.Forms.ToolStripSeparator();
            this.menu_Windows_CloseAll = new System.Windows.Forms.ToolStripMenuItem();
            this.menu_Settings = new System.Windows.Forms.ToolStripMenuItem();
            this.menu_Settings_Language = new System.Windows.Forms.ToolStripMenuItem();
            this.menu_Language_Loading = new System.Windows.Forms.ToolStripMenuItem();
            this.menu_Settings_Colors = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.menu_Settings_Shortcuts = new System.Windows.Forms.ToolStripMenuItem();
            this.menu_Settings_Sounds = new System.Windows.Forms.ToolStripMenuItem();
            this.menu_Settings_Properties = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator6 = new System.Windows.Forms.ToolStripSeparator();
            this.menu_Settings_DataFolder = new System.Windows.Forms.ToolStripMenuItem();
            this.menu_Settings_OpenSettingsFolder = new System.Windows.Forms.ToolStripMenuItem();
            this.menu_Settings_OpenProgramFolder = new System.Windows.Forms.ToolStripMenuItem();
            this.menu_Settings_RefreshCache = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator14 = new System.Windows.Forms.ToolStripSeparator();
            this.menu_Settings_LearnMore = new System.Windows.Forms.ToolStripMenuItem();
            this.menu_Support = new System.Windows.Forms.ToolStripMenuItem();
            this.menu_Support_Forum = new System.Windows.Forms.ToolStripMenuItem();
            this.menu_Support_TelegramChannel = new System.Windows.Forms.ToolStripMenuItem();
            this.menu_Support_ContactAuthor = new System.Windows.Forms.ToolStripMenuItem();
            this.menu_Support_Telegram = new System.Windows.Forms.ToolStripMenuItem();
            this.menu_Support_Skype = new System.Windows.Forms.ToolStripMenuItem();
            this.menu_Support_Twitter = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem5 = new System.Windows.Forms.ToolStripSeparator();
            this.menu_Support_Testimonials = new System.Windows.Forms.ToolStripMenuItem();
            this.menu_Support_ReportBug = new System.Windows.Forms.ToolStripMenuItem();
            this.menu_Support_SuggestFeature = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator9 = new System.Windows.Forms.ToolStripSeparator();
            this.menu_Support_News = new System.Windows.Forms.ToolStripMenuItem();
            this.menu_Help = new System.Windows.Forms.ToolStripMenuItem();
            this.menu_Help_Contents = new System.Windows.Forms.ToolStripMenuItem();
            this.menu_Help_QuickStart = new System.Windows.Forms.ToolStripMenuItem();
            this.menu_Help_FAQ = new System.Windows.Forms.ToolStripMenuItem();
            this.tipsAndTricksToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.menu_Help_HomePage = new System.Windows.Forms.ToolStripMenuItem();
            this.menu_Help_Forum = new System.Windows.Forms.ToolStripMenuItem();
            this.menu_Help_TelegramChannel = new System.Windows.Forms.ToolStripMenuItem();
            this.menu_Help_Twitter = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem1 = new System.Windows.Forms.ToolStripSeparator();
            this.menu_Help_News = new System.Windows.Forms.ToolStripMenuItem();
            this.menu_Help_CheckForUpdates = new System.Windows.Forms.ToolStripMenuItem();
            this.menu_Help_About = new System.Windows.Forms.ToolStripMenuItem();
            this.toolbar = new System.Windows.Forms.ToolStrip();
            this.toolbar_Simulation_Mode = new System.Windows.Forms.ToolStripDropDownButton();
            this.toolbar_Simulation_Start = new System.Windows.Forms.ToolStripButton();
            this.toolbar_Simulation_Stop = new System.Windows.Forms.ToolStripButton();
            this.toolbar_Simulation_SlowDown = new System.Windows.Forms.ToolStripButton();
            this.toolbar_Simulation_Speed = new System.Windows.Forms.ToolStripDropDownButton();
            this.toolStripSeparator7 = new System.Windows.Forms.ToolStripSeparator();
            this.toolbar_Simulation_SpeedUp = new System.Windows.Forms.ToolStripButton();
            this.toolbar_Simulation_DateTime = new System.Windows.Forms.ToolStripButton();
            this.toolbar_FullMode = new System.Windows.Forms.ToolStripButton();
            this.toolbar_CancelDownload = new System.Windows.Forms.ToolStripButton();
            this.toolbar_DownloadSpeed = new System.Windows.Forms.ToolStripDropDownButton();
            this.toolStripMenuItem7 = new System.Windows.Forms.ToolStripSeparator();
            this.toolbar_DownloadState = new System.Windows.Forms.ToolStripLabel();
            this.toolbar_Upgrade = new System.Windows.Forms.ToolStripButton();
            this.toolbar_Simulation_TimeZone = new System.Windows.Forms.ToolStripDropDownButton();
            this.updateUItimer = new System.Windows.Forms.Timer(this.components);
            this.imageList = new System.Windows.Forms.ImageList(this.components);
            this.menu_View_BalanceChart = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripContainer.BottomToolStripPanel.SuspendLayout();
            this.toolStripContainer.ContentPanel.SuspendLayout();
            this.toolStripContainer.TopToolStripPanel.SuspendLayout();
            this.toolStripContainer.SuspendLayout();
            this.toolbarBottom.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.hourglass)).BeginInit();
            this.mainMenu.SuspendLayout();
            this.simulationModeMenu.SuspendLayout();
            this.stepForwardMenu.SuspendLayout();
            this.stepBackMenu.SuspendLayout();
            this.dataMenu.SuspendLayout();
            this.toolbar.SuspendLayout();
            this.SuspendLayout();
            // 
            // toolStripContainer
            // 
            // 
            // toolStripContainer.BottomToolStripPanel
            // 
            this.toolStripContainer.BottomToolStripPanel.Controls.Add(this.toolbarBottom);
            this.toolStripContainer.BottomToolStripPanelVisible = false;
            // 
            // toolStripContainer.ContentPanel
            // 
            this.toolStripContainer.ContentPanel.Controls.Add(this.progressBar);
            this.toolStripContainer.ContentPanel.Controls.Add(this.hourglass);
            this.toolStripContainer.ContentPanel.Margin = new System.Windows.Forms.Padding(6);
            this.toolStripContainer.ContentPanel.Size = new System.Drawing.Size(1468, 626);
            this.toolStripContainer.Dock = System.Windows.Forms.DockStyle.Fill;
            this.toolStripContainer.Location = new System.Drawing.Point(40, 120);
            this.toolStripContainer.Margin = new System.Windows.Forms.Padding(6);
            this.toolStripContainer.Name = "toolStripContainer";
            this.toolStripContainer.Size = new System.Drawing.Size(1468, 716);
            this.toolStripContainer.TabIndex = 0;
            this.toolStripContainer.Text = "toolStripContainer";
            // 
            // toolStripContainer.TopToolStripPanel
            // 
            this.toolStripContainer.TopToolStripPanel.BackColor = System.Drawing.Color.Black;
            this.toolStripContainer.TopToolStripPanel.Controls.Add(this.mainMenu);
            this.toolStripContainer.TopToolStripPanel.Controls.Add(this.toolbar);
            // 
            // toolbarBottom
            // 
            this.toolbarBottom.CanOverflow = false;
            this.toolbarBottom.Dock = System.Windows.Forms.DockStyle.None;
            this.toolbarBottom.GripMargin = new System.Windows.Forms.Padding(0);
            this.toolbarBottom.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.toolbarBottom.ImageScalingSize = new System.Drawing.Size(40, 40);
            this.toolbarBottom.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.replayTrackBar});
            this.toolbarBottom.LayoutStyle = System.Windows.Forms.ToolStripLayoutStyle.HorizontalStackWithOverflow;
            this.toolbarBottom.Location = new System.Drawing.Point(0, 0);
            this.toolbarBottom.Name = "toolbarBottom";
            this.toolbarBottom.Size = new System.Drawing.Size(1468, 45);
            this.toolbarBottom.Stretch = true;
            this.toolbarBottom.TabIndex = 0;
            // 
            // replayTrackBar
            // 
            this.replayTrackBar.AutoSize = false;
            this.replayTrackBar.BackColor = System.Drawing.Color.Transparent;
            this.replayTrackBar.Margin = new System.Windows.Forms.Padding(0);
            this.replayTrackBar.Name = "replayTrackBar";
            this.replayTrackBar.Overflow = System.Windows.Forms.ToolStripItemOverflow.Never;
            this.replayTrackBar.Size = new System.Drawing.Size(926, 45);
            // 
            // progressBar
            // 
            this.progressBar.Location = new System.Drawing.Point(582, 382);
            this.progressBar.Margin = new System.Windows.Forms.Padding(6);
            this.progressBar.Name = "progressBar";
            this.progressBar.Size = new System.Drawing.Size(726, 46);
            this.progressBar.TabIndex = 1;
            this.progressBar.Visible = false;
            // 
            // hourglass
            // 
            this.hourglass.Image = global::EvlaLia.Windows.Properties.Resources.Hourglass_100px;
            this.hourglass.Location = new System.Drawing.Point(850, 340);
            this.hourglass.Margin = new System.Windows.Forms.Padding(6);
            this.hourglass.Name = "hourglass";
            this.hourglass.Size = new System.Drawing.Size(100, 100);
            this.hourglass.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.hourglass.TabIndex = 0;
            this.hourglass.TabStop = false;
            this.hourglass.Visible = false;
            // 
            // mainMenu
            // 
            this.mainMenu.BackColor = System.Drawing.Color.Black;
            this.mainMenu.Dock = System.Windows.Forms.DockStyle.None;
            this.mainMenu.Font = new System.Drawing.Font("Segoe UI", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.mainMenu.GripMargin = new System.Windows.Forms.Padding(0);
            this.mainMenu.ImageScalingSize = new System.Drawing.Size(32, 32);
            this.mainMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.menu_File,
            this.menu_View,
            this.menu_Simulation,
            this.menu_Reports,
            this.menu_Data,
            this.menu_Windows,
            this.menu_Settings,
            this.menu_Support,
            this.menu_Help});
            this.mainMenu.LayoutStyle = System.Windows.Forms.ToolStripLayoutStyle.Flow;
            this.mainMenu.Location = new System.Drawing.Point(0, 46);
            this.mainMenu.Name = "mainMenu";
            this.mainMenu.Size = new System.Drawing.Size(1468, 44);
            this.mainMenu.TabIndex = 0;
            this.mainMenu.Text = "menuStrip1";
            // 
            // menu_File
            // 
            this.menu_File.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.menu_File_New,
            this.menu_File_Open,
            this.menu_File_Save,
            this.menu_File_SaveAs,
            this.menu_File_Reload,
            this.toolStripSeparator1,
            this.recentToolStripMenuItem,
            this.toolStripMenuItem2,
            this.menu_File_Exit});
            this.menu_File.Name = "menu_File";
            this.menu_File.Size = new System.Drawing.Size(80, 40);
            this.menu_File.Tag = "Menu.File";
            this.menu_File.Text = "&FILE";
            this.menu_File.DropDownOpening += new System.EventHandler(this.On_File_MenuOpening);
            // 
            // menu_File_New
            // 
            this.menu_File_New.Name = "menu_File_New";
            this.menu_File_New.ShortcutKeyDisplayString = "Ctrl+N";
            this.menu_File_New.Size = new System.Drawing.Size(421, 44);
            this.menu_File_New.Tag = "Menu.File.New.Command";
            this.menu_File_New.Text = "&New Simulation";
            this.menu_File_New.Click += new System.EventHandler(this.On_File_New);
            // 
            // menu_File_Open
            // 
            this.menu_File_Open.Name = "menu_File_Open";
            this.menu_File_Open.ShortcutKeyDisplayString = "Ctrl+O";
            this.menu_File_Open.Size = new System.Drawing.Size(421, 44);
            this.menu_File_Open.Tag = "Menu.File.Open.Command";
            this.menu_File_Open.Text = "&Open";
            this.menu_File_Open.Click += new System.EventHandler(this.On_File_Open);
            // 
            // menu_File_Save
            // 
            this.menu_File_Save.Name = "menu_File_Save";
            this.menu_File_Save.ShortcutKeyDisplayString = "Ctrl+S";
            this.menu_File_Save.Size = new System.Drawing.Size(421, 44);
            this.menu_File_Save.Tag = "Menu.File.Save.Command";
            this.menu_File_Save.Text = "&Save";
            this.menu_File_Save.Click += new System.EventHandler(this.On_File_Save);
            // 
            // menu_File_SaveAs
            // 
            this.menu_File_SaveAs.Name = "menu_File_SaveAs";
            this.menu_File_SaveAs.Size = new System.Drawing.Size(421, 44);
            this.menu_File_SaveAs.Tag = "Menu.File.SaveAs.Command";
            this.menu_File_SaveAs.Text = "Save &as...";
            this.menu_File_SaveAs.Click += new System.EventHandler(this.On_File_SaveAs);
            // 
            // menu_File_Reload
            // 
            this.menu_File_Reload.Name = "menu_File_Reload";
            this.menu_File_Reload.Size = new System.Drawing.Size(421, 44);
            this.menu_File_Reload.Tag = "Menu.File.Reload.Command";
            this.menu_File_Reload.Text = "&Reload";
            this.menu_File_Reload.Click += new System.EventHandler(this.On_File_Reload);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(418, 6);
            // 
            // recentToolStripMenuItem
            // 
            this.recentToolStripMenuItem.Name = "recentToolStripMenuItem";
            this.recentToolStripMenuItem.Size = new System.Drawing.Size(421, 44);
            this.recentToolStripMenuItem.Text = "recent";
            // 
            // toolStripMenuItem2
            // 
            this.toolStripMenuItem2.Name = "toolStripMenuItem2";
            this.toolStripMenuItem2.Size = new System.Drawing.Size(418, 6);
            // 
            // menu_File_Exit
            // 
            this.menu_File_Exit.Name = "menu_File_Exit";
            this.menu_File_Exit.ShortcutKeyDisplayString = "Alt+F4";
            this.menu_File_Exit.Size = new System.Drawing.Size(421, 44);
            this.menu_File_Exit.Tag = "Menu.File.Exit.Command";
            this.menu_File_Exit.Text = "E&xit";
            this.menu_File_Exit.Click += new System.EventHandler(this.On_File_Exit);
            // 
            // menu_View
            // 
            this.menu_View.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.menu_View_Tickers,
            this.menu_View_TickChart,
            this.menu_View_Orders,
            this.menu_View_History,
            this.menu_View_BalanceChart,
            this.menu_View_Trading,
            this.menu_View_Lessons,
            this.menu_View_Converter,
            this.toolStripSeparator10,
            this.menu_View_CompactMode,
            this.menu_View_Progress});
            this.menu_View.Name = "menu_View";
            this.menu_View.Size = new System.Drawing.Size(95, 40);
            this.menu_View.Tag = "Menu.View";
            this.menu_View.Text = "&VIEW";
            // 
            // menu_View_Tickers
            // 
            this.menu_View_Tickers.Name = "menu_View_Tickers";
            this.menu_View_Tickers.Size = new System.Drawing.Size(359, 44);
            this.menu_View_Tickers.Tag = "Menu.View.Tickers";
            this.menu_View_Tickers.Text = "&Tickers";
            this.menu_View_Tickers.Click += new System.EventHandler(this.OnViewTickersWindow);
            // 
            // menu_View_TickChart
            // 
            this.menu_View_TickChart.Name = "menu_View_TickChart";
            this.menu_View_TickChart.Size = new System.Drawing.Size(359, 44);
            this.menu_View_TickChart.Tag = "Menu.View.TickChart";
            this.menu_View_TickChart.Text = "Tick &Chart";
            this.menu_View_TickChart.Click += new System.EventHandler(this.OnViewTickChartWindow);
            // 
            // menu_View_Orders
            // 
            this.menu_View_Orders.Name = "menu_View_Orders";
            this.menu_View_Orders.Size = new System.Drawing.Size(359, 44);
            this.menu_View_Orders.Tag = "Menu.View.Orders";
            this.menu_View_Orders.Text = "&Orders";
            this.menu_View_Orders.Click += new System.EventHandler(this.OnViewOrdersWindow);
            // 
            // menu_View_History
            // 
            this.menu_View_History.Name = "menu_View_History";
            this.menu_View_History.Size = new System.Drawing.Size(359, 44);
            this.menu_View_History.Tag = "Menu.View.History";
            this.menu_View_History.Text = "&History";
            this.menu_View_History.Click += new System.EventHandler(this.OnViewHistoryWindow);
            // 
            // menu_View_Trading
            // 
            this.menu_View_Trading.Name = "menu_View_Trading";
            this.menu_View_Trading.Size = new System.Drawing.Size(359, 44);
            this.menu_View_Trading.Tag = "Menu.View.Trading";
            this.menu_View_Trading.Text = "T&rading";
            this.menu_View_Trading.Click += new System.EventHandler(this.OnViewTradingWindow);
            // 
            // menu_View_Lessons
            // 
            this.menu_View_Lessons.Name = "menu_View_Lessons";
            this.menu_View_Lessons.Size = new System.Drawing.Size(359, 44);
            this.menu_View_Lessons.Tag = "Menu.View.Lessons";
            this.menu_View_Lessons.Text = "&Lessons";
            this.menu_View_Lessons.Click += new System.EventHandler(this.OnViewLessonsWindow);
            // 
            // menu_View_Converter
            // 
            this.menu_View_Converter.Name = "menu_View_Converter";
            this.menu_View_Converter.Size = new System.Drawing.Size(359, 44);
            this.menu_View_Converter.Text = "&Converter";
            this.menu_View_Converter.Visible = false;
            this.menu_View_Converter.Click += new System.EventHandler(this.OnViewConverterWindow);
            // 
            // toolStripSeparator10
            // 
            this.toolStripSeparator10.Name = "toolStripSeparator10";
            this.toolStripSeparator10.Size = new System.Drawing.Size(356, 6);
            // 
            // menu_View_CompactMode
            // 
            this.menu_View_CompactMode.Name = "menu_View_CompactMode";
            this.menu_View_CompactMode.Size = new System.Drawing.Size(359, 44);
            this.menu_View_CompactMode.Tag = "Menu.View.CompactMode";
            this.menu_View_CompactMode.Text = "Compact &Mode";
            this.menu_View_CompactMode.Click += new System.EventHandler(this.On_View_CompactMode);
            // 
            // menu_View_Progress
            // 
            this.menu_View_Progress.Name = "menu_View_Progress";
            this.menu_View_Progress.Size = new System.Drawing.Size(359, 44);
            this.menu_View_Progress.Tag = "Menu.View.Progress";
            this.menu_View_Progress.Text = "My &Progress";
            this.menu_View_Progress.Click += new System.EventHandler(this.On_View_Progress);
            // 
            // menu_Simulation
            // 
            this.menu_Simulation.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.menu_Simulation_Mode,
            this.toolStripMenuItem4,
            this.menu_Simulation_Start,
            this.menu_Simulation_Stop,
            this.menu_Simulation_StartStop,
            this.menu_Simulation_SpeedUp,
            this.menu_Simulation_SlowDown,
            this.toolStripMenuItem3,
            this.menu_Simulation_DateTime,
            this.menu_Simulation_RandomDateTime,
            this.menu_Simulation_StepForward,
            this.menu_Simulation_StepBack,
            this.toolStripSeparator5,
            this.simulationPropertiesToolStripMenuItem});
            this.menu_Simulation.Name = "menu_Simulation";
            this.menu_Simulation.Size = new System.Drawing.Size(185, 40);
            this.menu_Simulation.Tag = "Menu.Simulation";
            this.menu_Simulation.Text = "&SIMULATION";
            // 
            // menu_Simulation_Mode
            // 
            this.menu_Simulation_Mode.DropDown = this.simulationModeMenu;
            this.menu_Simulation_Mode.Name = "menu_Simulation_Mode";
            this.menu_Simulation_Mode.Size = new System.Drawing.Size(394, 44);
            this.menu_Simulation_Mode.Tag = "Menu.Simulation.Mode";
            this.menu_Simulation_Mode.Text = "&Mode";
            // 
            // simulationModeMenu
            // 
            this.simulationModeMenu.Font = new System.Drawing.Font("Segoe UI", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.simulationModeMenu.ImageScalingSize = new System.Drawing.Size(40, 40);
            this.simulationModeMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripMenuItem6,
            this.toolbar_Simulation_Mode_LearnMore});
            this.simulationModeMenu.Name = "simulationModeMenu";
            this.simulationModeMenu.OwnerItem = this.toolbar_Simulation_Mode;
            this.simulationModeMenu.Size = new System.Drawing.Size(239, 52);
            this.simulationModeMenu.Opening += new System.ComponentModel.CancelEventHandler(this.On_SimulationModeMenu_Opening);
            // 
            // toolStripMenuItem6
            // 
            this.toolStripMenuItem6.Name = "toolStripMenuItem6";
            this.toolStripMenuItem6.Size = new System.Drawing.Size(235, 6);
            // 
            // toolbar_Simulation_Mode_LearnMore
            // 
            this.toolbar_Simulation_Mode_LearnMore.Name = "toolbar_Simulation_Mode_LearnMore";
            this.toolbar_Simulation_Mode_LearnMore.Size = new System.Drawing.Size(238, 42);
            this.toolbar_Simulation_Mode_LearnMore.Tag = "Toolbar.Simulation.Modes.LearnMore";
            this.toolbar_Simulation_Mode_LearnMore.Text = "Learn more...";
            this.toolbar_Simulation_Mode_LearnMore.Click += new System.EventHandler(this.toolbar_Simulation_Mode_LearnMore_Click);
            // 
            // toolStripMenuItem4
            // 
            this.toolStripMenuItem4.Name = "toolStripMenuItem4";
            this.toolStripMenuItem4.Size = new System.Drawing.Size(391, 6);
            // 
            // menu_Simulation_Start
            // 
            this.menu_Simulation_Start.Name = "menu_Simulation_Start";
            this.menu_Simulation_Start.Size = new System.Drawing.Size(394, 44);
            this.menu_Simulation_Start.Tag = "Menu.Simulation.Start.Command";
            this.menu_Simulation_Start.Text = "&Start";
            this.menu_Simulation_Start.Click += new System.EventHandler(this.On_Simulation_Start);
            // 
            // menu_Simulation_Stop
            // 
            this.menu_Simulation_Stop.Name = "menu_Simulation_Stop";
            this.menu_Simulation_Stop.Size = new System.Drawing.Size(394, 44);
            this.menu_Simulation_Stop.Tag = "Menu.Simulation.Stop.Command";
            this.menu_Simulation_Stop.Text = "S&top";
            this.menu_Simulation_Stop.Click += new System.EventHandler(this.On_Simulation_Stop);
            // 
            // menu_Simulation_StartStop
            // 
            this.menu_Simulation_StartStop.Name = "menu_Simulation_StartStop";
            this.menu_Simulation_StartStop.ShortcutKeyDisplayString = "Space";
            this.menu_Simulation_StartStop.Size = new System.Drawing.Size(394, 44);
            this.menu_Simulation_StartStop.Tag = "Menu.Simulation.Toggle.Command";
            this.menu_Simulation_StartStop.Text = "Toggle";
            this.menu_Simulation_StartStop.Click += new System.EventHandler(this.menu_Simulation_Toggle_Click);
            // 
            // menu_Simulation_SpeedUp
            // 
            this.menu_Simulation_SpeedUp.Name = "menu_Simulation_SpeedUp";
            this.menu_Simulation_SpeedUp.Size = new System.Drawing.Size(394, 44);
            this.menu_Simulation_SpeedUp.Tag = "Menu.Simulation.SpeedUp.Command";
            this.menu_Simulation_SpeedUp.Text = "Speed &up";
            this.menu_Simulation_SpeedUp.Click += new System.EventHandler(this.On_Simulation_SpeedUp);
            // 
            // menu_Simulation_SlowDown
            // 
            this.menu_Simulation_SlowDown.Name = "menu_Simulation_SlowDown";
            this.menu_Simulation_SlowDown.Size = new System.Drawing.Size(394, 44);
            this.menu_Simulation_SlowDown.Tag = "Menu.Simulation.SlowDown.Command";
            this.menu_Simulation_SlowDown.Text = "Slow &down";
            this.menu_Simulation_SlowDown.Click += new System.EventHandler(this.On_Simulation_SlowDown);
            // 
            // toolStripMenuItem3
            // 
            this.toolStripMenuItem3.Name = "toolStripMenuItem3";
            this.toolStripMenuItem3.Size = new System.Drawing.Size(391, 6);
            // 
            // menu_Simulation_DateTime
            // 
            this.menu_Simulation_DateTime.Name = "menu_Simulation_DateTime";
            this.menu_Simulation_DateTime.Size = new System.Drawing.Size(394, 44);
            this.menu_Simulation_DateTime.Tag = "Menu.Simulation.SetDateTime.Command";
            this.menu_Simulation_DateTime.Text = "Set date/time";
            this.menu_Simulation_DateTime.Click += new System.EventHandler(this.On_Simulation_SetDateTime);
            // 
            // menu_Simulation_RandomDateTime
            // 
            this.menu_Simulation_RandomDateTime.Name = "menu_Simulation_RandomDateTime";
            this.menu_Simulation_RandomDateTime.Size = new System.Drawing.Size(394, 44);
            this.menu_Simulation_RandomDateTime.Tag = "Menu.Simulation.RandomDateTime.Command";
            this.menu_Simulation_RandomDateTime.Text = "&Random date/time";
            this.menu_Simulation_RandomDateTime.Click += new System.EventHandler(this.menu_Simulation_RandomDateTime_Click);
            // 
            // menu_Simulation_StepForward
            // 
            this.menu_Simulation_StepForward.DropDown = this.stepForwardMenu;
            this.menu_Simulation_StepForward.Name = "menu_Simulation_StepForward";
            this.menu_Simulation_StepForward.Size = new System.Drawing.Size(394, 44);
            this.menu_Simulation_StepForward.Tag = "Menu.Simulation.StepForward.Command";
            this.menu_Simulation_StepForward.Text = "Step forward";
            this.menu_Simulation_StepForward.Click += new System.EventHandler(this.On_Simulation_StepForward);
            // 
            // stepForwardMenu
            // 
            this.stepForwardMenu.Font = new System.Drawing.Font("Segoe UI", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.stepForwardMenu.ImageScalingSize = new System.Drawing.Size(40, 40);
            this.stepForwardMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripSeparator4});
            this.stepForwardMenu.Name = "stepForwardMenu";
            this.stepForwardMenu.OwnerItem = this.menu_Simulation_StepForward;
            this.stepForwardMenu.Size = new System.Drawing.Size(61, 10);
            this.stepForwardMenu.Opening += new System.ComponentModel.CancelEventHandler(this.OnStepForwardMenu_Opening);
            // 
            // toolStripSeparator4
            // 
            this.toolStripSeparator4.Name = "toolStripSeparator4";
            this.toolStripSeparator4.Size = new System.Drawing.Size(57, 6);
            // 
            // toolbar_Simulation_StepForward
            // 
            this.toolbar_Simulation_StepForward.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolbar_Simulation_StepForward.DropDown = this.stepForwardMenu;
            this.toolbar_Simulation_StepForward.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolbar_Simulation_StepForward.Name = "toolbar_Simulation_StepForward";
            this.toolbar_Simulation_StepForward.Size = new System.Drawing.Size(27, 40);
            this.toolbar_Simulation_StepForward.Tag = "Toolbar.Simulation.StepForward";
            this.toolbar_Simulation_StepForward.Text = "Step forward";
            this.toolbar_Simulation_StepForward.ButtonClick += new System.EventHandler(this.On_Simulation_StepForward);
            // 
            // menu_Simulation_StepBack
            // 
            this.menu_Simulation_StepBack.DropDown = this.stepBackMenu;
            this.menu_Simulation_StepBack.Name = "menu_Simulation_StepBack";
            this.menu_Simulation_StepBack.Size = new System.Drawing.Size(394, 44);
            this.menu_Simulation_StepBack.Tag = "Menu.Simulation.StepBack.Command";
            this.menu_Simulation_StepBack.Text = "Step back";
            this.menu_Simulation_StepBack.Click += new System.EventHandler(this.On_Simulation_StepBack);
            // 
            // stepBackMenu
            // 
            this.stepBackMenu.Font = new System.Drawing.Font("Segoe UI", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.stepBackMenu.ImageScalingSize = new System.Drawing.Size(40, 40);
            this.stepBackMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripSeparator3});
            this.stepBackMenu.Name = "stepBackwardMenu";
            this.stepBackMenu.OwnerItem = this.menu_Simulation_StepBack;
            this.stepBackMenu.Size = new System.Drawing.Size(61, 10);
            this.stepBackMenu.Opening += new System.ComponentModel.CancelEventHandler(this.OnStepBackMenu_Opening);
            // 
            // toolStripSeparator3
            // 
            this.toolStripSeparator3.Name = "toolStripSeparator3";
            this.toolStripSeparator3.Size = new System.Drawing.Size(57, 6);
            // 
            // toolbar_Simulation_StepBack
            // 
            this.toolbar_Simulation_StepBack.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolbar_Simulation_StepBack.DropDown = this.stepBackMenu;
            this.toolbar_Simulation_StepBack.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolbar_Simulation_StepBack.Name = "toolbar_Simulation_StepBack";
            this.toolbar_Simulation_StepBack.Size = new System.Drawing.Size(27, 40);
            this.toolbar_Simulation_StepBack.Tag = "Toolbar.Simulation.StepBack";
            this.toolbar_Simulation_StepBack.Text = "Step back";
            this.toolbar_Simulation_StepBack.ButtonClick += new System.EventHandler(this.On_Simulation_StepBack);
            // 
            // toolStripSeparator5
            // 
            this.toolStripSeparator5.Name = "toolStripSeparator5";
            this.toolStripSeparator5.Size = new System.Drawing.Size(391, 6);
            // 
            // simulationPropertiesToolStripMenuItem
            // 
            this.simulationPropertiesToolStripMenuItem.Name = "simulationPropertiesToolStripMenuItem";
            this.simulationPropertiesToolStripMenuItem.Size = new System.Drawing.Size(394, 44);
            this.simulationPropertiesToolStripMenuItem.Tag = "Menu.Simulation.Properties";
            this.simulationPropertiesToolStripMenuItem.Text = "Simulation &Properties";
            this.simulationPropertiesToolStripMenuItem.Click += new System.EventHandler(this.OnSimulationProperties);
            // 
            // menu_Reports
            // 
            this.menu_Reports.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripSeparator13});
            this.menu_Reports.Name = "menu_Reports";
            this.menu_Reports.Size = new System.Drawing.Size(141, 40);
            this.menu_Reports.Tag = "Menu.Reports";
            this.menu_Reports.Text = "&REPORTS";
            this.menu_Reports.DropDownOpening += new System.EventHandler(this.menu_Reports_DropDownOpening);
            // 
            // toolStripSeparator13
            // 
            this.toolStripSeparator13.Name = "toolStripSeparator13";
            this.toolStripSeparator13.Size = new System.Drawing.Size(116, 6);
            // 
            // menu_Data
            // 
            this.menu_Data.DropDown = this.dataMenu;
            this.menu_Data.Name = "menu_Data";
            this.menu_Data.Size = new System.Drawing.Size(96, 40);
            this.menu_Data.Tag = "Menu.Data";
            this.menu_Data.Text = "&DATA";
            // 
            // dataMenu
            // 
            this.dataMenu.Font = new System.Drawing.Font("Segoe UI", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.dataMenu.ImageScalingSize = new System.Drawing.Size(40, 40);
            this.dataMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.menu_Data_Loading});
            this.dataMenu.Name = "dataMenu";
            this.dataMenu.OwnerItem = this.menu_Data;
            this.dataMenu.Size = new System.Drawing.Size(194, 46);
            this.dataMenu.Opening += new System.ComponentModel.CancelEventHandler(this.OnMenuDataOpening);
            // 
            // menu_Data_Loading
            // 
            this.menu_Data_Loading.Name = "menu_Data_Loading";
            this.menu_Data_Loading.Size = new System.Drawing.Size(193, 42);
            this.menu_Data_Loading.Tag = "Menu.Data.Loading";
            this.menu_Data_Loading.Text = "loading...";
            // 
            // menu_Windows
            // 
            this.menu_Windows.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.menu_Windows_Layouts,
            this.toolStripSeparator12,
            this.menu_Windows_TileHorizontally,
            this.menu_Windows_TileVertically,
            this.menu_Windows_Cascade,
            this.menu_Windows_Dock,
            this.toolStripSeparator11,
            this.menu_Windows_Next,
            this.menu_Windows_Previous,
            this.menu_Windows_SwitchToChart,
            this.toolStripSeparator8,
            this.menu_Windows_CloseAll});
            this.menu_Windows.Name = "menu_Windows";
            this.menu_Windows.Size = new System.Drawing.Size(160, 40);
            this.menu_Windows.Tag = "Menu.Windows";
            this.menu_Windows.Text = "&WINDOWS";
            // 
            // menu_Windows_Layouts
            // 
            this.menu_Windows_Layouts.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.menu_Windows_Layouts_Save,
            this.menu_Windows_Layouts_Manage,
            this.menu_Windows_Layouts_Default});
            this.menu_Windows_Layouts.Name = "menu_Windows_Layouts";
            this.menu_Windows_Layouts.Size = new System.Drawing.Size(429, 44);
            this.menu_Windows_Layouts.Tag = "Menu.Windows.Layouts";
            this.menu_Windows_Layouts.Text = "&Layouts";
            this.menu_Windows_Layouts.DropDownOpening += new System.EventHandler(this.On_Windows_Layouts_DropDownOpening);
            // 
            // menu_Windows_Layouts_Save
            // 
            this.menu_Windows_Layouts_Save.Name = "menu_Windows_Layouts_Save";
            this.menu_Windows_Layouts_Save.Size = new System.Drawing.Size(337, 44);
            this.menu_Windows_Layouts_Save.Tag = "Menu.Windows.Layouts.Save.Command";
            this.menu_Windows_Layouts_Save.Text = "&Save Layout";
            this.menu_Windows_Layouts_Save.Click += new System.EventHandler(this.On_Windows_Layouts_Save);
            // 
            // menu_Windows_Layouts_Manage
            // 
            this.menu_Windows_Layouts_Manage.Name = "menu_Windows_Layouts_Manage";
            this.menu_Windows_Layouts_Manage.Size = new System.Drawing.Size(337, 44);
            this.menu_Windows_Layouts_Manage.Tag = "Menu.Windows.Layouts.Manage.Command";
            this.menu_Windows_Layouts_Manage.Text = "&Manage Layouts";
            this.menu_Windows_Layouts_Manage.Click += new System.EventHandler(this.On_Windows_Layouts_Manage);
            // 
            // menu_Windows_Layouts_Default
            // 
            this.menu_Windows_Layouts_Default.Name = "menu_Windows_Layouts_Default";
            this.menu_Windows_Layouts_Default.Size = new System.Drawing.Size(337, 44);
            this.menu_Windows_Layouts_Default.Tag = "Menu.Windows.Layouts.Default.Command";
            this.menu_Windows_Layouts_Default.Text = "&Default Layout";
            this.menu_Windows_Layouts_Default.Click += new System.EventHandler(this.On_Windows_Layouts_Default);
            // 
            // toolStripSeparator12
            // 
            this.toolStripSeparator12.Name = "toolStripSeparator12";
            this.toolStripSeparator12.Size = new System.Drawing.Size(426, 6);
            // 
            // menu_Windows_TileHorizontally
            // 
            this.menu_Windows_TileHorizontally.Name = "menu_Windows_TileHorizontally";
            this.menu_Windows_TileHorizontally.Size = new System.Drawing.Size(429, 44);
            this.menu_Windows_TileHorizontally.Tag = "Menu.Windows.TileHorizontally.Command";
            this.menu_Windows_TileHorizontally.Text = "Tile &Horizontally";
            this.menu_Windows_TileHorizontally.Click += new System.EventHandler(this.On_Windows_TileHorizontally);
            // 
            // menu_Windows_TileVertically
            // 
            this.menu_Windows_TileVertically.Name = "menu_Windows_TileVertically";
            this.menu_Windows_TileVertically.Size = new System.Drawing.Size(429, 44);
            this.menu_Windows_TileVertically.Tag = "Menu.Windows.TileVertically.Command";
            this.menu_Windows_TileVertically.Text = "Tile &Vertically";
            this.menu_Windows_TileVertically.Click += new System.EventHandler(this.On_Windows_TileVertically);
            // 
            // menu_Windows_Cascade
            // 
            this.menu_Windows_Cascade.Name = "menu_Windows_Cascade";
            this.menu_Windows_Cascade.Size = new System.Drawing.Size(429, 44);
            this.menu_Windows_Cascade.Tag = "Menu.Windows.Cascade.Command";
            this.menu_Windows_Cascade.Text = "&Cascade";
            this.menu_Windows_Cascade.Click += new System.EventHandler(this.On_Windows_Cascade);
            // 
            // menu_Windows_Dock
            // 
            this.menu_Windows_Dock.Name = "menu_Windows_Dock";
            this.menu_Windows_Dock.Size = new System.Drawing.Size(429, 44);
            this.menu_Windows_Dock.Tag = "Menu.Windows.Dock.Command";
            this.menu_Windows_Dock.Text = "&Dock";
            this.menu_Windows_Dock.Click += new System.EventHandler(this.On_Windows_Dock);
            // 
            // toolStripSeparator11
            // 
            this.toolStripSeparator11.Name = "toolStripSeparator11";
            this.toolStripSeparator11.Size = new System.Drawing.Size(426, 6);
            // 
            // menu_Windows_Next
            // 
            this.menu_Windows_Next.Name = "menu_Windows_Next";
            this.menu_Windows_Next.ShortcutKeyDisplayString = "Alt+Right";
            this.menu_Windows_Next.Size = new System.Drawing.Size(429, 44);
            this.menu_Windows_Next.Tag = "Menu.Windows.Next.Command";
            this.menu_Windows_Next.Text = "&Next Chart";
            this.menu_Windows_Next.Click += new System.EventHandler(this.On_Window_Next);
            // 
            // menu_Windows_Previous
            // 
            this.menu_Windows_Previous.Name = "menu_Windows_Previous";
            this.menu_Windows_Previous.ShortcutKeyDisplayString = "Alt+Left";
            this.menu_Windows_Previous.Size = new System.Drawing.Size(429, 44);
            this.menu_Windows_Previous.Tag = "Menu.Windows.Previous.Command";
            this.menu_Windows_Previous.Text = "&Previous Chart";
            this.menu_Windows_Previous.Click += new System.EventHandler(this.On_Windows_Previous);
            // 
            // menu_Windows_SwitchToChart
            // 
            this.menu_Windows_SwitchToChart.Name = "menu_Windows_SwitchToChart";
            this.menu_Windows_SwitchToChart.ShortcutKeyDisplayString = "Alt+1..9";
            this.menu_Windows_SwitchToChart.Size = new System.Drawing.Size(429, 44);
            this.menu_Windows_SwitchToChart.Tag = "Menu.Windows.SwitchToChart";
            this.menu_Windows_SwitchToChart.Text = "Switch to Chart";
            // 
            // toolStripSeparator8
            // 
            this.toolStripSeparator8.Name = "toolStripSeparator8";
            this.toolStripSeparator8.Size = new System.Drawing.Size(426, 6);
            // 
            // menu_Windows_CloseAll
            // 
            this.menu_Windows_CloseAll.Name = "menu_Windows_CloseAll";
            this.menu_Windows_CloseAll.Size = new System.Drawing.Size(429, 44);
            this.menu_Windows_CloseAll.Tag = "Menu.Windows.CloseAll.Command";
            this.menu_Windows_CloseAll.Text = "Close &All";
            this.menu_Windows_CloseAll.Click += new System.EventHandler(this.On_Windows_CloseAll);
            // 
            // menu_Settings
            // 
            this.menu_Settings.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.menu_Settings_Language,
            this.menu_Settings_Colors,
            this.menu_Settings_Shortcuts,
            this.menu_Settings_Sounds,
            this.menu_Settings_Properties,
            this.toolStripSeparator6,
            this.menu_Settings_DataFolder,
            this.menu_Settings_OpenSettingsFolder,
            this.menu_Settings_OpenProgramFolder,
            this.menu_Settings_RefreshCache,
            this.toolStripSeparator14,
            this.menu_Settings_LearnMore});
            this.menu_Settings.Name = "menu_Settings";
            this.menu_Settings.Size = new System.Drawing.Size(149, 40);
            this.menu_Settings.Tag = "Menu.Settings";
            this.menu_Settings.Text = "S&ETTINGS";
            // 
            // menu_Settings_Language
            // 
            this.menu_Settings_Language.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.menu_Language_Loading});
            this.menu_Settings_Language.Name = "menu_Settings_Language";
            this.menu_Settings_Language.Size = new System.Drawing.Size(397, 44);
            this.menu_Settings_Language.Tag = "Menu.Settings.Language";
            this.menu_Settings_Language.Text = "&Language";
            this.menu_Settings_Language.DropDownOpening += new System.EventHandler(this.On_Settings_Language_MenuOpening);
            // 
            // menu_Language_Loading
            // 
            this.menu_Language_Loading.Name = "menu_Language_Loading";
            this.menu_Language_Loading.Size = new System.Drawing.Size(252, 44);
            this.menu_Language_Loading.Tag = "Menu.Language.Loading";
            this.menu_Language_Loading.Text = "loading...";
            // 
            // menu_Settings_Colors
            // 
            this.menu_Settings_Colors.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripSeparator2});
            this.menu_Settings_Colors.Name = "menu_Settings_Colors";
            this.menu_Settings_Colors.Size = new System.Drawing.Size(397, 44);
            this.menu_Settings_Colors.Tag = "Menu.Settings.Colors";
            this.menu_Settings_Colors.Text = "&Colors";
            this.menu_Settings_Colors.DropDownOpening += new System.EventHandler(this.OnSettings_Colors);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Size = new System.Drawing.Size(116, 6);
            // 
            // menu_Settings_Shortcuts
            // 
            this.menu_Settings_Shortcuts.Name = "menu_Settings_Shortcuts";
            this.menu_Settings_Shortcuts.Size = new System.Drawing.Size(397, 44);
            this.menu_Settings_Shortcuts.Tag = "Menu.Settings.Shortcuts.Command";
            this.menu_Settings_Shortcuts.Text = "&Shortcuts";
            this.menu_Settings_Shortcuts.Click += new System.EventHandler(this.On_Settings_Shortcuts);
            // 
            // menu_Settings_Sounds
            // 
            this.menu_Settings_Sounds.Name = "menu_Settings_Sounds";
            this.menu_Settings_Sounds.Size = new System.Drawing.Size(397, 44);
            this.menu_Settings_Sounds.Tag = "Menu.Settings.Sounds.Command";
            this.menu_Settings_Sounds.Text = "S&ounds";
            this.menu_Settings_Sounds.Click += new System.EventHandler(this.On_Settings_Sounds);
            // 
            // menu_Settings_Properties
            // 
            this.menu_Settings_Properties.Name = "menu_Settings_Properties";
            this.menu_Settings_Properties.Size = new System.Drawing.Size(397, 44);
            this.menu_Settings_Properties.Tag = "Menu.Settings.More.Command";
            this.menu_Settings_Properties.Text = "&More...";
            this.menu_Settings_Properties.Click += new System.EventHandler(this.On_Settings_Properties);
            // 
            // toolStripSeparator6
            // 
            this.toolStripSeparator6.Name = "toolStripSeparator6";
            this.toolStripSeparator6.Size = new System.Drawing.Size(394, 6);
            // 
            // menu_Settings_DataFolder
            // 
            this.menu_Settings_DataFolder.Name = "menu_Settings_DataFolder";
            this.menu_Settings_DataFolder.Size = new System.Drawing.Size(397, 44);
            this.menu_Settings_DataFolder.Tag = "Menu.Settings.MoveDataFolder";
            this.menu_Settings_DataFolder.Text = "Move Data Folder";
            this.menu_Settings_DataFolder.Click += new System.EventHandler(this.OnMoveDataFolder);
            // 
            // menu_Settings_OpenSettingsFolder
            // 
            this.menu_Settings_OpenSettingsFolder.Name = "menu_Settings_OpenSettingsFolder";
            this.menu_Settings_OpenSettingsFolder.Size = new System.Drawing.Size(397, 44);
            this.menu_Settings_OpenSettingsFolder.Tag = "Menu.Settings.OpenSettingsFolder";
            this.menu_Settings_OpenSettingsFolder.Text = "Open Settings Folder";
            this.menu_Settings_OpenSettingsFolder.Click += new System.EventHandler(this.On_Settings_OpenSettingsFolder);
            // 
            // menu_Settings_OpenProgramFolder
            // 
            this.menu_Settings_OpenProgramFolder.Name = "menu_Settings_OpenProgramFolder";
            this.menu_Settings_OpenProgramFolder.Size = new System.Drawing.Size(397, 44);
            this.menu_Settings_OpenProgramFolder.Tag = "Menu.Settings.OpenProgramFolder";
            this.menu_Settings_OpenProgramFolder.Text = "Open Program Folder";
            this.menu_Settings_OpenProgramFolder.Click += new System.EventHandler(this.On_Settings_OpenProgramFolder);
            // 
            // menu_Settings_RefreshCache
            // 
            this.menu_Settings_RefreshCache.Name = "menu_Settings_RefreshCache";
            this.menu_Settings_RefreshCache.Size = new System.Drawing.Size(397, 44);
            this.menu_Settings_RefreshCache.Tag = "Menu.Settings.RefreshCache.Command";
            this.menu_Settings_RefreshCache.Text = "&Refresh Cache";
            this.menu_Settings_RefreshCache.Click += new System.EventHandler(this.On_Settings_RefreshCache);
            // 
            // toolStripSeparator14
            // 
            this.toolStripSeparator14.Name = "toolStripSeparator14";
            this.toolStripSeparator14.Size = new System.Drawing.Size(394, 6);
            // 
            // menu_Settings_LearnMore
            // 
            this.menu_Settings_LearnMore.Name = "menu_Settings_LearnMore";
            this.menu_Settings_LearnMore.Size = new System.Drawing.Size(397, 44);
            this.menu_Settings_LearnMore.Tag = "Menu.Settings.LearnMore";
            this.menu_Settings_LearnMore.Text = "Learn more...";
            this.menu_Settings_LearnMore.Click += new System.EventHandler(this.menu_Settings_LearnMore_Click);
            // 
            // menu_Support
            // 
            this.menu_Support.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.menu_Support_Forum,
            this.menu_Support_TelegramChannel,
            this.menu_Support_ContactAuthor,
            this.menu_Support_Telegram,
            this.menu_Support_Skype,
            this.menu_Support_Twitter,
            this.toolStripMenuItem5,
            this.menu_Support_Testimonials,
            this.menu_Support_ReportBug,
            this.menu_Support_SuggestFeature,
            this.toolStripSeparator9,
            this.menu_Support_News});
            this.menu_Support.Name = "menu_Support";
            this.menu_Support.Size = new System.Drawing.Size(146, 40);
            this.menu_Support.Tag = "Menu.Support";
            this.menu_Support.Text = "S&UPPORT";
            // 
            // menu_Support_Forum
            // 
            this.menu_Support_Forum.Name = "menu_Support_Forum";
            this.menu_Support_Forum.Size = new System.Drawing.Size(370, 44);
            this.menu_Support_Forum.Tag = "Menu.Support.CommunityForum.Command";
            this.menu_Support_Forum.Text = "Support &Forum";
            this.menu_Support_Forum.Click += new System.EventHandler(this.On_Help_Forum);
            // 
            // menu_Support_TelegramChannel
            // 
            this.menu_Support_TelegramChannel.Name = "menu_Support_TelegramChannel";
            this.menu_Support_TelegramChannel.Size = new System.Drawing.Size(370, 44);
            this.menu_Support_TelegramChannel.Tag = "Menu.Support.TelegramChannel.Command";
            this.menu_Support_TelegramChannel.Text = "Telegram C&hannel";
            this.menu_Support_TelegramChannel.Click += new System.EventHandler(this.On_Help_TelegramChannel);
            // 
            // menu_Support_ContactAuthor
            // 
            this.menu_Support_ContactAuthor.Name = "menu_Support_ContactAuthor";
            this.menu_Support_ContactAuthor.Size = new System.Drawing.Size(370, 44);
            this.menu_Support_ContactAuthor.Tag = "Menu.Support.ContactAuthor.Command";
            this.menu_Support_ContactAuthor.Text = "&Contact the Author";
            this.menu_Support_ContactAuthor.Click += new System.EventHandler(this.On_Support_ContactAuthor);
            // 
            // menu_Support_Telegram
            // 
            this.menu_Support_Telegram.Name = "menu_Support_Telegram";
            this.menu_Support_Telegram.Size = new System.Drawing.Size(370, 44);
            this.menu_Support_Telegram.Tag = "Menu.Support.Telegram.Command";
            this.menu_Support_Telegram.Text = "Author\'s &Telegram";
            this.menu_Support_Telegram.Click += new System.EventHandler(this.On_Support_Telegram);
            // 
            // menu_Support_Skype
            // 
            this.menu_Support_Skype.Name = "menu_Support_Skype";
            this.menu_Support_Skype.Size = new System.Drawing.Size(370, 44);
            this.menu_Support_Skype.Tag = "Menu.Support.Skype.Command";
            this.menu_Support_Skype.Text = "&Skype";
            this.menu_Support_Skype.Click += new System.EventHandler(this.On_Support_Skype);
            // 
            // menu_Support_Twitter
            // 
            this.menu_Support_Twitter.Name = "menu_Support_Twitter";
            this.menu_Support_Twitter.Size = new System.Drawing.Size(370, 44);
            this.menu_Support_Twitter.Tag = "Menu.Support.Twitter.Command";
            this.menu_Support_Twitter.Text = "T&witter";
            this.menu_Support_Twitter.Click += new System.EventHandler(this.On_Help_Twitter);
            // 
            // toolStripMenuItem5
            // 
            this.toolStripMenuItem5.Name = "toolStripMenuItem5";
            this.toolStripMenuItem5.Size = new System.Drawing.Size(367, 6);
            // 
            // menu_Support_Testimonials
            // 
            this.menu_Support_Testimonials.Name = "menu_Support_Testimonials";
            this.menu_Support_Testimonials.Size = new System.Drawing.Size(370, 44);
            this.menu_Support_Testimonials.Tag = "Menu.Support.Testimonials.Command";
            this.menu_Support_Testimonials.Text = "Leave a &Testimonial";
            this.menu_Support_Testimonials.Click += new System.EventHandler(this.On_Support_Testimonials);
            // 
            // menu_Support_ReportBug
            // 
            this.menu_Support_ReportBug.Name = "menu_Support_ReportBug";
            this.menu_Support_ReportBug.Size = new System.Drawing.Size(370, 44);
            this.menu_Support_ReportBug.Tag = "Menu.Support.ReportBug.Command";
            this.menu_Support_ReportBug.Text = "Report a &Bug";
            this.menu_Support_ReportBug.Click += new System.EventHandler(this.On_Support_ReportBug);
            // 
            // menu_Support_SuggestFeature
            // 
            this.menu_Support_SuggestFeature.Name = "menu_Support_SuggestFeature";
            this.menu_Support_SuggestFeature.Size = new System.Drawing.Size(370, 44);
            this.menu_Support_SuggestFeature.Tag = "Menu.Support.SuggestFeature.Command";
            this.menu_Support_SuggestFeature.Text = "Suggest a &Feature";
            this.menu_Support_SuggestFeature.Click += new System.EventHandler(this.On_Support_SuggestFeature);
            // 
            // toolStripSeparator9
            // 
            this.toolStripSeparator9.Name = "toolStripSeparator9";
            this.toolStripSeparator9.Size = new System.Drawing.Size(367, 6);
            // 
            // menu_Support_News
            // 
            this.menu_Support_News.Name = "menu_Support_News";
            this.menu_Support_News.Size = new System.Drawing.Size(370, 44);
            this.menu_Support_News.Tag = "Menu.Support.News.Command";
            this.menu_Support_News.Text = "News";
            this.menu_Support_News.Click += new System.EventHandler(this.On_Support_News);
            // 
            // menu_Help
            // 
            this.menu_Help.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.menu_Help_Contents,
            this.menu_Help_QuickStart,
            this.menu_Help_FAQ,
            this.tipsAndTricksToolStripMenuItem,
            this.menu_Help_HomePage,
            this.menu_Help_Forum,
            this.menu_Help_TelegramChannel,
            this.menu_Help_Twitter,
            this.toolStripMenuItem1,
            this.menu_Help_News,
            this.menu_Help_CheckForUpdates,
            this.menu_Help_About});
            this.menu_Help.Name = "menu_Help";
            this.menu_Help.Size = new System.Drawing.Size(93, 40);
            this.menu_Help.Tag = "Menu.Help";
            this.menu_Help.Text = "&HELP";
            // 
            // menu_Help_Contents
            // 
            this.menu_Help_Contents.Name = "menu_Help_Contents";
            this.menu_Help_Contents.ShortcutKeyDisplayString = "F1";
            this.menu_Help_Contents.Size = new System.Drawing.Size(363, 44);
            this.menu_Help_Contents.Tag = "Menu.Help.Contents.Command";
            this.menu_Help_Contents.Text = "Help &Contents";
            this.menu_Help_Contents.Click += new System.EventHandler(this.On_Help_Contents);
            // 
            // menu_Help_QuickStart
            // 
            this.menu_Help_QuickStart.Name = "menu_Help_QuickStart";
            this.menu_Help_QuickStart.Size = new System.Drawing.Size(363, 44);
            this.menu_Help_QuickStart.Tag = "Menu.Help.QuickStart.Command";
            this.menu_Help_QuickStart.Text = "&Quick Start";
            this.menu_Help_QuickStart.Click += new System.EventHandler(this.On_Help_QuickStart);
            // 
            // menu_Help_FAQ
            // 
            this.menu_Help_FAQ.Name = "menu_Help_FAQ";
            this.menu_Help_FAQ.Size = new System.Drawing.Size(363, 44);
            this.menu_Help_FAQ.Tag = "Menu.Help.FAQ.Command";
            this.menu_Help_FAQ.Text = "&FAQ";
            this.menu_Help_FAQ.Click += new System.EventHandler(this.menu_Help_FAQ_Click);
            // 
            // tipsAndTricksToolStripMenuItem
            // 
            this.tipsAndTricksToolStripMenuItem.Name = "tipsAndTricksToolStripMenuItem";
            this.tipsAndTricksToolStripMenuItem.Size = new System.Drawing.Size(363, 44);
            this.tipsAndTricksToolStripMenuItem.Tag = "Menu.Help.TipsAndTricks.Command";
            this.tipsAndTricksToolStripMenuItem.Text = "&Tips and Tricks";
            this.tipsAndTricksToolStripMenuItem.Click += new System.EventHandler(this.OnTipsAndTricks);
            // 
            // menu_Help_HomePage
            // 
            this.menu_Help_HomePage.Name = "menu_Help_HomePage";
            this.menu_Help_HomePage.Size = new System.Drawing.Size(363, 44);
            this.menu_Help_HomePage.Tag = "Menu.Help.HomePage.Command";
            this.menu_Help_HomePage.Text = "&Home Page";
            this.menu_Help_HomePage.Click += new System.EventHandler(this.On_Help_HomePage);
            // 
            // menu_Help_Forum
            // 
            this.menu_Help_Forum.Name = "menu_Help_Forum";
            this.menu_Help_Forum.Size = new System.Drawing.Size(363, 44);
            this.menu_Help_Forum.Tag = "Menu.Help.CommunityForum.Command";
            this.menu_Help_Forum.Text = "Community &Forum";
            this.menu_Help_Forum.Click += new System.EventHandler(this.On_Help_Forum);
            // 
            // menu_Help_TelegramChannel
            // 
            this.menu_Help_TelegramChannel.Name = "menu_Help_TelegramChannel";
            this.menu_Help_TelegramChannel.Size = new System.Drawing.Size(363, 44);
            this.menu_Help_TelegramChannel.Tag = "Menu.Help.TelegramChannel.Command";
            this.menu_Help_TelegramChannel.Text = "Telegram &Channel";
            this.menu_Help_TelegramChannel.Click += new System.EventHandler(this.On_Help_TelegramChannel);
            // 
            // menu_Help_Twitter
            // 
            this.menu_Help_Twitter.Name = "menu_Help_Twitter";
            this.menu_Help_Twitter.Size = new System.Drawing.Size(363, 44);
            this.menu_Help_Twitter.Tag = "Menu.Help.Twitter.Command";
            this.menu_Help_Twitter.Text = "T&witter";
            this.menu_Help_Twitter.Click += new System.EventHandler(this.On_Help_Twitter);
            // 
            // toolStripMenuItem1
            // 
            this.toolStripMenuItem1.Name = "toolStripMenuItem1";
            this.toolStripMenuItem1.Size = new System.Drawing.Size(360, 6);
            // 
            // menu_Help_News
            // 
            this.menu_Help_News.Name = "menu_Help_News";
            this.menu_Help_News.Size = new System.Drawing.Size(363, 44);
            this.menu_Help_News.Tag = "Menu.Help.News.Command";
            this.menu_Help_News.Text = "&News";
            this.menu_Help_News.Click += new System.EventHandler(this.On_Help_News);
            // 
            // menu_Help_CheckForUpdates
            // 
            this.menu_Help_CheckForUpdates.Name = "menu_Help_CheckForUpdates";
            this.menu_Help_CheckForUpdates.Size = new System.Drawing.Size(363, 44);
            this.menu_Help_CheckForUpdates.Tag = "Menu.Help.CheckForUpdates.Command";
            this.menu_Help_CheckForUpdates.Text = "Check for &Updates";
            this.menu_Help_CheckForUpdates.Click += new System.EventHandler(this.On_Help_CheckForUpdates);
            // 
            // menu_Help_About
            // 
            this.menu_Help_About.Name = "menu_Help_About";
            this.menu_Help_About.Size = new System.Drawing.Size(363, 44);
            this.menu_Help_About.Tag = "Menu.Help.About.Command";
            this.menu_Help_About.Text = "&About";
            this.menu_Help_About.Click += new System.EventHandler(this.On_Help_About);
            // 
            // toolbar
            // 
            this.toolbar.AutoSize = false;
            this.toolbar.BackColor = System.Drawing.Color.Black;
            this.toolbar.CanOverflow = false;
            this.toolbar.Dock = System.Windows.Forms.DockStyle.None;
            this.toolbar.Font = new System.Drawing.Font("Segoe UI", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.toolbar.GripMargin = new System.Windows.Forms.Padding(0);
            this.toolbar.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.toolbar.ImageScalingSize = new System.Drawing.Size(32, 32);
            this.toolbar.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolbar_Simulation_Mode,
            this.toolbar_Simulation_Start,
            this.toolbar_Simulation_Stop,
            this.toolbar_Simulation_SlowDown,
            this.toolbar_Simulation_Speed,
            this.toolbar_Simulation_SpeedUp,
            this.toolbar_Simulation_StepBack,
            this.toolbar_Simulation_StepForward,
            this.toolbar_Simulation_DateTime,
            this.toolbar_FullMode,
            this.toolbar_CancelDownload,
            this.toolbar_DownloadSpeed,
            this.toolbar_DownloadState,
            this.toolbar_Upgrade,
            this.toolbar_Simulation_TimeZone});
            this.toolbar.LayoutStyle = System.Windows.Forms.ToolStripLayoutStyle.HorizontalStackWithOverflow;
            this.toolbar.Location = new System.Drawing.Point(0, 0);
            this.toolbar.Name = "toolbar";
            this.toolbar.Padding = new System.Windows.Forms.Padding(10, 0, 1, 0);
            this.toolbar.Size = new System.Drawing.Size(1468, 46);
            this.toolbar.Stretch = true;
            this.toolbar.TabIndex = 1;
            // 
            // toolbar_Simulation_Mode
            // 
            this.toolbar_Simulation_Mode.DropDown = this.simulationModeMenu;
            this.toolbar_Simulation_Mode.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolbar_Simulation_Mode.Name = "toolbar_Simulation_Mode";
            this.toolbar_Simulation_Mode.Size = new System.Drawing.Size(158, 40);
            this.toolbar_Simulation_Mode.Text = "Simulation";
            // 
            // toolbar_Simulation_Start
            // 
            this.toolbar_Simulation_Start.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolbar_Simulation_Start.Name = "toolbar_Simulation_Start";
            this.toolbar_Simulation_Start.Size = new System.Drawing.Size(72, 40);
            this.toolbar_Simulation_Start.Tag = "Toolbar.Simulation.Start";
            this.toolbar_Simulation_Start.Text = "&Start";
            this.toolbar_Simulation_Start.Click += new System.EventHandler(this.On_Simulation_Start);
            // 
            // toolbar_Simulation_Stop
            // 
            this.toolbar_Simulation_Stop.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolbar_Simulation_Stop.Name = "toolbar_Simulation_Stop";
            this.toolbar_Simulation_Stop.Size = new System.Drawing.Size(71, 40);
            this.toolbar_Simulation_Stop.Tag = "Toolbar.Simulation.Stop";
            this.toolbar_Simulation_Stop.Text = "Stop";
            this.toolbar_Simulation_Stop.Click += new System.EventHandler(this.On_Simulation_Stop);
            // 
            // toolbar_Simulation_SlowDown
            // 
            this.toolbar_Simulation_SlowDown.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolbar_Simulation_SlowDown.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolbar_Simulation_SlowDown.Name = "toolbar_Simulation_SlowDown";
            this.toolbar_Simulation_SlowDown.Size = new System.Drawing.Size(46, 40);
            this.toolbar_Simulation_SlowDown.Tag = "Toolbar.Simulation.SlowDown";
            this.toolbar_Simulation_SlowDown.Text = "Slow down the simulation";
            this.toolbar_Simulation_SlowDown.Click += new System.EventHandler(this.On_Simulation_SlowDown);
            // 
            // toolbar_Simulation_Speed
            // 
            this.toolbar_Simulation_Speed.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.toolbar_Simulation_Speed.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripSeparator7});
            this.toolbar_Simulation_Speed.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolbar_Simulation_Speed.Name = "toolbar_Simulation_Speed";
            this.toolbar_Simulation_Speed.Size = new System.Drawing.Size(63, 40);
            this.toolbar_Simulation_Speed.Text = "x1";
            this.toolbar_Simulation_Speed.DropDownOpening += new System.EventHandler(this.OnSimulationSpeed_DropdownOpening);
            // 
            // toolStripSeparator7
            // 
            this.toolStripSeparator7.Name = "toolStripSeparator7";
            this.toolStripSeparator7.Size = new System.Drawing.Size(116, 6);
            // 
            // toolbar_Simulation_SpeedUp
            // 
            this.toolbar_Simulation_SpeedUp.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolbar_Simulation_SpeedUp.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolbar_Simulation_SpeedUp.Name = "toolbar_Simulation_SpeedUp";
            this.toolbar_Simulation_SpeedUp.Size = new System.Drawing.Size(46, 40);
            this.toolbar_Simulation_SpeedUp.Tag = "Toolbar.Simulation.SpeedUp";
            this.toolbar_Simulation_SpeedUp.Text = "Speed up the simulation";
            this.toolbar_Simulation_SpeedUp.Click += new System.EventHandler(this.On_Simulation_SpeedUp);
            // 
            // toolbar_Simulation_DateTime
            // 
            this.toolbar_Simulation_DateTime.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.toolbar_Simulation_DateTime.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolbar_Simulation_DateTime.Name = "toolbar_Simulation_DateTime";
            this.toolbar_Simulation_DateTime.Size = new System.Drawing.Size(305, 40);
            this.toolbar_Simulation_DateTime.Text = "2017-06-27 16:11:12 Sun";
            this.toolbar_Simulation_DateTime.Click += new System.EventHandler(this.On_Simulation_SetDateTime);
            // 
            // toolbar_FullMode
            // 
            this.toolbar_FullMode.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.toolbar_FullMode.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolbar_FullMode.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolbar_FullMode.Name = "toolbar_FullMode";
            this.toolbar_FullMode.Size = new System.Drawing.Size(46, 40);
            this.toolbar_FullMode.Tag = "Toolbar.FullMode";
            this.toolbar_FullMode.Text = "Full Mode";
            this.toolbar_FullMode.Click += new System.EventHandler(this.On_View_CompactMode);
            // 
            // toolbar_CancelDownload
            // 
            this.toolbar_CancelDownload.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.toolbar_CancelDownload.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolbar_CancelDownload.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolbar_CancelDownload.Name = "toolbar_CancelDownload";
            this.toolbar_CancelDownload.Overflow = System.Windows.Forms.ToolStripItemOverflow.Never;
            this.toolbar_CancelDownload.Size = new System.Drawing.Size(46, 40);
            this.toolbar_CancelDownload.Tag = "Toolbar.CancelDownload";
            this.toolbar_CancelDownload.Text = "Cancel download";
            this.toolbar_CancelDownload.Click += new System.EventHandler(this.OnCancelDownload);
            // 
            // toolbar_DownloadSpeed
            // 
            this.toolbar_DownloadSpeed.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.toolbar_DownloadSpeed.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripMenuItem7});
            this.toolbar_DownloadSpeed.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolbar_DownloadSpeed.Name = "toolbar_DownloadSpeed";
            this.toolbar_DownloadSpeed.Size = new System.Drawing.Size(63, 40);
            this.toolbar_DownloadSpeed.Text = "x1";
            this.toolbar_DownloadSpeed.DropDownOpening += new System.EventHandler(this.On_Toolbar_DownloadSpeed_DropDownOpening);
            // 
            // toolStripMenuItem7
            // 
            this.toolStripMenuItem7.Name = "toolStripMenuItem7";
            this.toolStripMenuItem7.Size = new System.Drawing.Size(116, 6);
            // 
            // toolbar_DownloadState
            // 
            this.toolbar_DownloadState.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.toolbar_DownloadState.Name = "toolbar_DownloadState";
            this.toolbar_DownloadState.Overflow = System.Windows.Forms.ToolStripItemOverflow.Never;
            this.toolbar_DownloadState.Size = new System.Drawing.Size(319, 40);
            this.toolbar_DownloadState.Text = "Downloading 1.1 Gb/15Gb";
            this.toolbar_DownloadState.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.toolbar_DownloadState.Click += new System.EventHandler(this.OnRetryDownload);
            // 
            // toolbar_Upgrade
            // 
            this.toolbar_Upgrade.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.toolbar_Upgrade.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolbar_Upgrade.Name = "toolbar_Upgrade";
            this.toolbar_Upgrade.Size = new System.Drawing.Size(198, 40);
            this.toolbar_Upgrade.Tag = "Toolbar.PleaseUpgrade";
            this.toolbar_Upgrade.Text = "Please Upgrade";
            this.toolbar_Upgrade.Click += new System.EventHandler(this.OnUpgrade);
            // 
            // toolbar_Simulation_TimeZone
            // 
            this.toolbar_Simulation_TimeZone.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.toolbar_Simulation_TimeZone.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolbar_Simulation_TimeZone.Name = "toolbar_Simulation_TimeZone";
            this.toolbar_Simulation_TimeZone.Size = new System.Drawing.Size(92, 40);
            this.toolbar_Simulation_TimeZone.Text = "GMT";
            // 
            // updateUItimer
            // 
            this.updateUItimer.Tick += new System.EventHandler(this.OnUpdateUI);
            // 
            // imageList
            // 
            this.imageList.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
            this.imageList.ImageSize = new System.Drawing.Size(48, 48);
            this.imageList.TransparentColor = System.Drawing.Color.Transparent;
            // 
            // menu_View_BalanceChart
            // 
            this.menu_View_BalanceChart.Name = "menu_View_BalanceChart";
            this.menu_View_BalanceChart.Size = new System.Drawing.Size(359, 44);
            this.menu_View_BalanceChart.Tag = "Menu.View.BalanceChart";
            this.menu_View_BalanceChart.Text = "&Balance Chart";
            this.menu_View_BalanceChart.Click += new System.EventHandler(this.OnViewBalanceChartWindow);
            // 
            // MainForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(192F, 192F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.BackMaxSize = 1000;
            this.ClientSize = new System.Drawing.Size(1548, 876);
            this.Controls.Add(this.toolStripContainer);
            this.ForeColor = System.Drawing.Color.White;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MainMenuStrip = this.mainMenu;
            this.Margin = new System.Windows.Forms.Padding(6);
            this.Name = "MainForm";
            this.Padding = new System.Windows.Forms.Padding(40, 120, 40, 40);
            this.ShadowType = MetroFramework.Forms.MetroFormShadowType.None;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Theme = MetroFramework.MetroThemeStyle.Dark;
            this.TransparencyKey = System.Drawing.Color.Empty;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.MainForm_FormClosing);
            this.Load += new System.EventHandler(this.On_MainForm_Load);
            this.Shown += new System.EventHandler(this.MainForm_Shown);
            this.SizeChanged += new System.EventHandler(this.MainForm_SizeChanged);
            this.toolStripContainer.BottomToolStripPanel.ResumeLayout(false);
            this.toolStripContainer.BottomToolStripPanel.PerformLayout();
            this.toolStripContainer.ContentPanel.ResumeLayout(false);
            this.toolStripContainer.ContentPanel.PerformLayout();
            this.toolStripContainer.TopToolStripPanel.ResumeLayout(false);
            this.toolStripContainer.TopToolStripPanel.PerformLayout();
            this.toolStripContainer.ResumeLayout(false);
            this.toolStripContainer.PerformLayout();
            this.toolbarBottom.ResumeLayout(false);
            this.toolbarBottom.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.hourglass)).EndInit();
            this.mainMenu.ResumeLayout(false);
            this.mainMenu.PerformLayout();
            this.simulationModeMenu.ResumeLayout(false);
            this.stepForwardMenu.ResumeLayout(false);
            this.stepBackMenu.ResumeLayout(false);
            this.dataMenu.ResumeLayout(false);
            this.toolbar.ResumeLayout(false);
            this.toolbar.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}
