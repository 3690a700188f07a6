/*
 * Builds and runs the application's main window. The constructor styles every menu and toolbar,
 * creates the docking panel that hosts the chart and tool windows, and hooks the form into the
 * program-wide simulation and data services. On_MainForm_Load then shows a splash screen, parks
 * the window off-screen, fills the time-zone menu and runs Program.Initialize in the background;
 * its callback sizes the window, translates the menus, reopens the last simulation and shows
 * default windows if none opened. When the splash closes, startup moves on to the evaluation
 * check, login, the welcome dialog or tips, and state restore. Closing is allowed only when the
 * simulation manager agrees.
 */
using EvlaLia.Windows.Common;
using EvlaLia.Windows.Controls;
using EvlaLia.Windows.Forms.Onboarding;
using System;
using System.Drawing;
using System.Linq;
using System.Media;
using System.Windows.Forms;
using WeifenLuo.WinFormsUI.Docking;

namespace EvlaLia.Windows.Forms
{
    public partial class MainForm : MetroFramework.Forms.MetroForm, IFormClosing
    {
        /// <summary>
        /// Created and shown in On_MainForm_Load; its Closed event carries startup on in
        /// SplashScreen_Closed, which hides it.
        /// </summary>
        private SplashForm SplashScreen;
        /// <summary>
        /// Readonly and assigned only in the constructor after the Program.IsRunning check, so it
        /// stays null when the form is built without the program running; MainForm_SizeChanged
        /// tests for null for that reason.
        /// </summary>
        private readonly DockPanel DockPanel;
        private EvlaLia.Data.Quotes.Ticker ActiveTicker;
        public EvlaLia.Windows.Windows.Window_BarChart ActiveBarChart;
        private bool _compactMode;
        private bool ShouldUpdateDataMenu;
        /// <summary>
        /// Volatile, so a write made on one thread is seen by reads on another thread without a
        /// stale cached value.
        /// </summary>
        private volatile bool UpdatingDataMenu;
        /// <summary>
        /// Holds the size the form had before the startup callback stretched it to the primary
        /// screen's working area.
        /// </summary>
        private Size InitialSize;
        /// <summary>
        /// Read after the recent simulation is reopened; when it is true at that point, every open
        /// window is disposed and the default windows are shown instead.
        /// </summary>
        private bool FailedLoad;
        private EvlaLia.Data.Quotes.Cache.MinuteBarCache MinuteCalculator;
        private System.ComponentModel.IContainer components;
        private ToolStripContainer toolStripContainer;
        private ToolStripMenuItem menu_File;
        private ToolStrip toolbar;
        private ToolStripButton toolbar_Simulation_Start;
        private ToolStripButton toolbar_Simulation_Stop;
        private ToolStripButton toolbar_Simulation_SlowDown;
        private ToolStripButton toolbar_Simulation_SpeedUp;
        private ToolStripMenuItem menu_File_New;
        private ToolStripMenuItem menu_File_Open;
        private ToolStripSeparator toolStripSeparator1;
        private ToolStripMenuItem recentToolStripMenuItem;
        private ToolStripMenuItem menu_File_Exit;
        private ToolStripMenuItem menu_Settings;
        private ToolStripMenuItem menu_Help;
        private ToolStripMenuItem menu_Help_Contents;
        private ToolStripMenuItem menu_Help_QuickStart;
        private ToolStripMenuItem menu_Help_HomePage;
        private ToolStripSeparator toolStripMenuItem1;
        private ToolStripMenuItem menu_Help_About;
        private System.Windows.Forms.Timer updateUItimer;
        private ToolStripSeparator toolStripMenuItem2;
        private ToolStripMenuItem menu_Settings_Shortcuts;
        private ToolStripMenuItem menu_Simulation;
        private ToolStripMenuItem menu_Simulation_Start;
        private ToolStripMenuItem menu_Simulation_Stop;
        private ToolStripMenuItem menu_Simulation_SpeedUp;
        private ToolStripMenuItem menu_Simulation_SlowDown;
        private ToolStripSeparator toolStripMenuItem3;
        private ToolStripMenuItem menu_Simulation_DateTime;
        private ToolStripMenuItem menu_Simulation_StepForward;
        private ToolStripMenuItem menu_Simulation_StepBack;
        private ContextMenuStrip stepForwardMenu;
        private ContextMenuStrip stepBackMenu;
        private ToolStripMenuItem menu_Settings_Language;
        private ToolStripMenuItem menu_View;
        private ToolStripSplitButton toolbar_Simulation_StepBack;
        private ToolStripSplitButton toolbar_Simulation_StepForward;
        private ToolStripButton toolbar_Simulation_DateTime;
        private ToolStripMenuItem menu_View_Tickers;
        private ToolStripMenuItem menu_View_TickChart;
        private ToolStripMenuItem menu_View_Orders;
        private ToolStripMenuItem menu_View_History;
        private ToolStripMenuItem menu_File_Save;
        private ToolStripMenuItem menu_File_SaveAs;
        private ToolStripMenuItem menu_View_Trading;
        private ToolStripMenuItem menu_View_Lessons;
        private ToolStripSeparator toolStripSeparator6;
        private ToolStripMenuItem menu_Settings_Properties;
        private ToolStripDropDownButton toolbar_Simulation_Speed;
        private ToolStripSeparator toolStripSeparator7;
        private ToolStripLabel toolbar_DownloadState;
        private ToolStripButton toolbar_CancelDownload;
        private ToolStripMenuItem menu_Data;
        private ToolStripMenuItem menu_Settings_DataFolder;
        private ContextMenuStrip dataMenu;
        private ToolStripMenuItem menu_Data_Loading;
        private ToolStripMenuItem menu_Settings_Colors;
        private ToolStripSeparator toolStripSeparator2;
        private ToolStripSeparator toolStripSeparator5;
        private ToolStripMenuItem simulationPropertiesToolStripMenuItem;
        private ToolStripMenuItem menu_Help_CheckForUpdates;
        private ToolStripMenuItem menu_Windows;
        private ToolStripMenuItem menu_Windows_Cascade;
        private ToolStripMenuItem menu_Windows_Dock;
        private ToolStripSeparator toolStripSeparator8;
        private ToolStripMenuItem menu_Windows_CloseAll;
        private ToolStripMenuItem menu_Support;
        private ToolStripMenuItem menu_Support_ContactAuthor;
        private ToolStripMenuItem menu_Support_Telegram;
        private ToolStripMenuItem menu_Support_Skype;
        private ToolStripSeparator toolStripMenuItem5;
        private ToolStripMenuItem menu_Support_Testimonials;
        private ToolStripMenuItem menu_Support_ReportBug;
        private ToolStripMenuItem menu_Support_SuggestFeature;
        private ToolStripSeparator toolStripSeparator9;
        private ToolStripMenuItem menu_Support_News;
        private ToolStripMenuItem tipsAndTricksToolStripMenuItem;
        private ToolStripMenuItem menu_View_Progress;
        private ToolStripButton toolbar_Upgrade;
        private ToolStripMenuItem menu_Language_Loading;
        private ToolStripDropDownButton toolbar_Simulation_TimeZone;
        private ToolStripSeparator toolStripSeparator10;
        private ToolStripButton toolbar_FullMode;
        private ToolStripMenuItem menu_Help_FAQ;
        private ToolStripSeparator toolStripSeparator4;
        private ToolStripSeparator toolStripSeparator3;
        private ToolStripSeparator toolStripSeparator11;
        private ToolStripMenuItem menu_Windows_Next;
        private ToolStripMenuItem menu_Windows_Previous;
        private ToolStripMenuItem menu_Windows_Layouts;
        private ToolStripMenuItem menu_Windows_Layouts_Save;
        private ToolStripMenuItem menu_Windows_Layouts_Manage;
        private ToolStripSeparator toolStripSeparator12;
        private ToolStripMenuItem menu_Windows_TileHorizontally;
        private ToolStripMenuItem menu_Windows_TileVertically;
        private PictureBox hourglass;
        private ToolStripMenuItem menu_Windows_SwitchToChart;
        private ToolStripMenuItem menu_Settings_OpenSettingsFolder;
        private ToolStripMenuItem menu_Help_Forum;
        private ToolStripMenuItem menu_Support_Forum;
        private ToolStripMenuItem menu_Reports;
        private ToolStripSeparator toolStripSeparator13;
        private ToolStripMenuItem menu_Simulation_RandomDateTime;
        private ToolStripMenuItem menu_Simulation_StartStop;
        private ToolStripMenuItem menu_Simulation_Mode;
        private ContextMenuStrip simulationModeMenu;
        private ToolStripSeparator toolStripMenuItem4;
        private ToolStripDropDownButton toolbar_Simulation_Mode;
        private ToolStripSeparator toolStripMenuItem6;
        private ToolStrip toolbarBottom;
        private ToolStripTrackBarItem replayTrackBar;
        private ToolStripMenuItem menu_Windows_Layouts_Default;
        private ToolStripMenuItem toolbar_Simulation_Mode_LearnMore;
        private ToolStripMenuItem menu_Settings_Sounds;
        private ToolStripMenuItem menu_Settings_OpenProgramFolder;
        private ToolStripSeparator toolStripSeparator14;
        private ToolStripMenuItem menu_Settings_LearnMore;
        private ToolStripDropDownButton toolbar_DownloadSpeed;
        private ToolStripSeparator toolStripMenuItem7;
        private ToolStripMenuItem menu_View_CompactMode;
        private ToolStripMenuItem menu_Help_News;
        private ImageList imageList;
        private MyMenuStrip mainMenu;
        private MetroFramework.Controls.MetroProgressBar progressBar;
        private ToolStripMenuItem menu_Help_TelegramChannel;
        private ToolStripMenuItem menu_Support_TelegramChannel;
        private ToolStripMenuItem menu_Support_Twitter;
        private ToolStripMenuItem menu_Help_Twitter;
        private ToolStripMenuItem menu_File_Reload;
        private ToolStripMenuItem menu_Settings_RefreshCache;
        private ToolStripMenuItem menu_View_Converter;
        private ToolStripMenuItem menu_View_BalanceChart;

        /// <summary>
        /// When Program.IsRunning is false, only the designer-built controls and Current are set
        /// up; the styling, docking panel, event hooks and icons are skipped.
        /// </summary>
        public MainForm()
        {
            InitializeComponent();
            Current = this;
            if (!Program.IsRunning) return;

            mainMenu.SetDPI();
            stepForwardMenu.SetDPI();
            stepBackMenu.SetDPI();
            dataMenu.SetDPI();
            simulationModeMenu.SetDPI();
            toolbar.SetDPI();

            SetStyle(ControlStyles.SupportsTransparentBackColor, true);
            this.SetStyle();
            mainMenu.SetStyle();
            toolbar.SetStyle();
            toolbarBottom.SetStyle();
            toolStripContainer.SetStyle();
            stepForwardMenu.SetStyle();
            stepBackMenu.SetStyle();
            dataMenu.SetStyle();
            replayTrackBar.TrackBar.SetStyle();
            progressBar.SetStyle();

            // The theme follows Program.Settings.DayOrNightStyle: false gives MyDarkTheme, true
            // gives MyLightTheme. Documents dock as docking windows with their tab strip at the
            // bottom.
            DockPanel = new DockPanel
            {
                Dock = DockStyle.Fill,
                DocumentStyle = DocumentStyle.DockingWindow,
                DocumentTabStripLocation = DocumentTabStripLocation.Bottom,
                Theme = !Program.Settings.DayOrNightStyle ?
                    new MyDarkTheme() :
                    new MyLightTheme()
            };
            // OnActiveTickerChanged is the single handler for a change of active content; the Mono
            // handlers below call it too, passing the chart as the sender.
            DockPanel.ActiveContentChanged += OnActiveTickerChanged;
            // Under Mono the dock panel follows neither the focus nor the tabs, so a chart tells
            // that it is the active one when its tab shows it or a click enters it.
            if (Win.IsMono) DockPanel.ContentAdded += (sender, e) =>
            {
                if (e.Content is EvlaLia.Windows.Windows.Window_BarChart chart)
                {
                    // VisibleChanged also fires when a chart is hidden, so only a chart that has
                    // just become visible and has a ticker is reported.
                    chart.VisibleChanged += (o, args) => { if (chart.Visible && chart.Ticker != null) OnActiveTickerChanged(chart, args); };
                    chart.Chart.Enter += (o, args) => OnActiveTickerChanged(chart, args);
                }
            };

            toolStripContainer.SetStyle();
            toolStripContainer.ContentPanel.Controls.Add(DockPanel);

            // The simulation manager gets delegates rather than a reference to this form, and
            // reads and applies window layouts through GetLayout and SetLayout.
            Program.SDI.Opened += OnSimulationOpened;
            Program.DataManager.DataSetDownloaded += DataManagerOnDataSetDownloaded;
            Program.SDI.GetLayout = GetLayout;
            Program.SDI.SetLayout = SetLayout;

            replayTrackBar.TrackBar.ValueChanged += OnReplayTrackBarChanged;

            // Icons are looked up by key in Program.Icons, and several items share one key;
            // Folder, for example, is used by five menu items.
            menu_File_New.Image = Program.Icons["NewSimulation"];
            menu_Windows_Layouts_Manage.Image = Program.Icons["Folder"];
            menu_Settings_DataFolder.Image = Program.Icons["Folder"];
            menu_Settings_OpenSettingsFolder.Image = Program.Icons["Folder"];
            menu_Settings_OpenProgramFolder.Image = Program.Icons["Folder"];
            menu_File_Open.Image = Program.Icons["Folder"];
            menu_Windows_Layouts_Save.Image = Program.Icons["Save"];
            menu_File_Save.Image = Program.Icons["Save"];
            toolbar_CancelDownload.Image = Program.Icons["Delete"];
            menu_Windows_CloseAll.Image = Program.Icons["Delete"];
            menu_File_Exit.Image = Program.Icons["Delete"];
            menu_View_CompactMode.Image = Program.Icons["CompactMode"];
            toolbar_FullMode.Image = Program.Icons["CompactMode"];
            toolbar_Simulation_Mode.Image = Program.Icons["SimulationMode"];
            menu_Settings_LearnMore.Image = Program.Icons["Help"];
            menu_Help_Contents.Image = Program.Icons["Help"];
            toolbar_Simulation_Mode_LearnMore.Image = Program.Icons["Help"];
            toolbar_DownloadSpeed.Image = Program.Icons["SpeedUp"];
            menu_Simulation_SpeedUp.Image = Program.Icons["SpeedUp"];
            toolbar_Simulation_SpeedUp.Image = Program.Icons["SpeedUp"];
            menu_Simulation_SlowDown.Image = Program.Icons["SlowDown"];
            toolbar_Simulation_SlowDown.Image = Program.Icons["SlowDown"];
            menu_Simulation_Start.Image = Program.Icons["Start"];
            toolbar_Simulation_Start.Image = Program.Icons["Start"];
            menu_Simulation_Stop.Image = Program.Icons["Stop"];
            toolbar_Simulation_Stop.Image = Program.Icons["Stop"];
            menu_Simulation_StepBack.Image = Program.Icons["StepBack"];
            toolbar_Simulation_StepBack.Image = Program.Icons["StepBack"];
            menu_Simulation_StepForward.Image = Program.Icons["StepForward"];
            toolbar_Simulation_StepForward.Image = Program.Icons["StepForward"];
            menu_Simulation_DateTime.Image = Program.Icons["Calendar"];
            menu_Simulation_RandomDateTime.Image = Program.Icons["Dice"];
            menu_Simulation_StartStop.Image = Program.Icons["Toggle"];
            simulationPropertiesToolStripMenuItem.Image = Program.Icons["Menu"];
            menu_Data_Loading.Image = Program.Icons["Loading"];
            menu_Language_Loading.Image = Program.Icons["Loading"];
            menu_Help_QuickStart.Image = Program.Icons["QuickStart"];
            menu_Windows_Layouts_Default.Image = Program.Icons["Undo"];
            menu_Settings_Colors.Image = Program.Icons["Colors"];
            menu_Settings_Shortcuts.Image = Program.Icons["Keyboard"];
            menu_Settings_Sounds.Image = Program.Icons["Sounds"];
            menu_Settings_Language.Image = Program.Icons["Language"];
            menu_Settings_Properties.Image = Program.Icons["Menu"];
            menu_Support_News.Image = Program.Icons["News"];
            menu_Help_News.Image = Program.Icons["News"];
            menu_Support_ReportBug.Image = Program.Icons["Bug"];
            menu_Support_SuggestFeature.Image = Program.Icons["Idea"];
            tipsAndTricksToolStripMenuItem.Image = Program.Icons["Idea"];
            menu_Support_Skype.Image = Program.Icons["Skype"];
            menu_Support_Telegram.Image = Program.Icons["Telegram"];
            menu_Support_ContactAuthor.Image = Program.Icons["Author"];
            menu_Support_Forum.Image = Program.Icons["Forum"];
            menu_Help_Forum.Image = Program.Icons["Forum"];
            menu_Support_Testimonials.Image = Program.Icons["Testimonials"];
            menu_Help_FAQ.Image = Program.Icons["FAQ"];
            menu_Help_HomePage.Image = Program.Icons["Home"];
            menu_Help_CheckForUpdates.Image = Program.Icons["Updates"];
            menu_Help_About.Image = Program.Icons["About"];
            toolbar_Upgrade.Image = Program.Icons["Upgrade"];
            menu_Support_TelegramChannel.Image = Program.Icons["Telegram"];
            menu_Help_TelegramChannel.Image = Program.Icons["Telegram"];
            menu_Support_Twitter.Image = Program.Icons["Twitter"];
            menu_Help_Twitter.Image = Program.Icons["Twitter"];
            menu_File_Reload.Image = Program.Icons["Refresh"];
            menu_Settings_RefreshCache.Image = Program.Icons["Refresh"];
        }

        /// <summary>
        /// Set in the constructor before the IsRunning check, so it refers to the most recently
        /// built MainForm even when the rest of setup was skipped.
        /// </summary>
        public static MainForm Current { get; private set; }

        private void On_MainForm_Load(object sender, EventArgs e)
        {
            if (!Program.IsRunning) return;

            // The splash is owned by this form; startup carries on in SplashScreen_Closed, not
            // here.
            SplashScreen = new SplashForm();
            SplashScreen.Closed += SplashScreen_Closed;
            SplashScreen.Show(this);

            // Black is the transparency key until MainForm_Shown switches it to Lavender.
            TransparencyKey = Color.Black;

            // Joins the main menu to the top panel at the right edge of the panel's last control,
            // so it lines up after what is already there. This needs at least one control in the
            // panel, because with none the index would be -1.
            toolStripContainer.TopToolStripPanel.Join(mainMenu, toolStripContainer.TopToolStripPanel.Controls[toolStripContainer.TopToolStripPanel.Controls.Count - 1].Right, 0);
            // Moves the window to ten times the primary screen's right and bottom edges, so
            // 1920×1080 gives 19200, 10800, well outside the visible area while loading; the
            // background callback later gives it the working-area size.
            Location = new Point(Screen.PrimaryScreen.Bounds.Right * 10, Screen.PrimaryScreen.Bounds.Bottom * 10);

            // One entry per whole hour from -12 to 12, which is 25 items.
            for (int i = -12; i <= 12; i++)
            {
                // The loop variable is copied because the Click lambda below captures it; a for
                // loop shares one variable across iterations, so capturing i directly would leave
                // every handler seeing 13 after the loop ends.
                var timeZone = i;
                var timeZoneName = "GMT";
                // Negative numbers already carry their minus sign: -5 gives GMT-5, 3 gives GMT+3,
                // and 0 stays plain GMT.
                if (timeZone < 0) timeZoneName += timeZone.ToString();
                if (timeZone > 0) timeZoneName += "+" + timeZone.ToString();

                if (timeZone == Program.DataManager.ActiveQuotesDataSet.Quotes.TimeZoneConverter.TimeZone)
                {
                    // The toolbar text is taken before the original suffix is added below, so the
                    // button never shows that suffix.
                    toolbar_Simulation_TimeZone.Text = timeZoneName;
                }

                if (timeZone == Program.DataManager.ActiveQuotesDataSet.Quotes.TimeZoneConverter.DefaultTimeZone)
                    timeZoneName += $" ({"original".Translate()})";

                var isChecked = timeZone == Program.DataManager.ActiveQuotesDataSet.Quotes.TimeZoneConverter.TimeZone;
                var item = new ToolStripMenuItem(timeZoneName)
                {
                    Tag = timeZone,
                    Checked = isChecked,
                    Image = isChecked ? null : Program.Icons["Blank"]
                };
                item.Click += (o, args) =>
                {
                    // Choosing the zone already in use does nothing.
                    if (timeZone == Program.DataManager.ActiveQuotesDataSet.Quotes.TimeZoneConverter.TimeZone) return;
                    // Any data set whose name contains Demo is refused with an error, and nothing
                    // is converted.
                    if (Program.DataManager.ActiveQuotesDataSet.Name.Contains("Demo"))
                    {
                        Win.ErrorDialog("You can't convert the read-only demo data set. Please download another data set.".Translate());
                    }
                    else if (timeZone == Program.DataManager.ActiveQuotesDataSet.Quotes.TimeZoneConverter.DefaultTimeZone || Win.ConfirmDialog("Convert {0} data to {1}? It will slow down charts because of automated time frame generation.".Translate().R(Program.DataManager.ActiveQuotesDataSet.Name.Translate(), timeZoneName)))
                    {
                        // Going back to the default zone skips the confirmation, while any other
                        // zone needs the user's OK. The new zone is read back from the item's Tag,
                        // and the program restarts to apply it.
                        Program.DataManager.ActiveQuotesDataSet.Quotes.TimeZoneConverter.TimeZone = (int)item.Tag;
                        Program.Restart();
                    }
                };
                toolbar_Simulation_TimeZone.DropDownItems.Add(item);
            }

            UpdateShortcuts();

            Program.DataManager.Updated += OnDataUpdated;

            // Program.Initialize runs on a background thread. The callback gets the exception, or
            // null on success, and only then finishes startup.
            Threads.Background.Run(Program.Initialize, exception =>
            {
                if (exception != null)
                {
                    // A failed initialization shows the message and ends the message loop of the
                    // UI thread, so none of the steps below run.
                    Win.ErrorDialog(exception.Message);
                    Application.ExitThread();
                    return;
                }

                // The size is recorded before the form is resized from its off-screen placeholder
                // to the primary screen's working area.
                InitialSize = Size;
                Size = Screen.PrimaryScreen.WorkingArea.Size;
                WindowState = FormWindowState.Normal;

                mainMenu.Translate();
                toolbar.Translate();

                // The main menu is registered with Program.Shortcuts before Load is called.
                Program.Shortcuts.Add(mainMenu);
                Program.Shortcuts.Load();

                // In DockPanel Suite a portion above 1 is a size in pixels, so these give 280, 200
                // and 250 pixels.
                DockPanel.DockLeftPortion = 280;
                DockPanel.DockBottomPortion = 200;
                DockPanel.DockRightPortion = 250;

                updateUItimer.Enabled = true;
                // The last simulation is reopened before the default windows are decided. If
                // FailedLoad is then true, every window it opened is disposed.
                Program.SDI.OpenRecent();
                if (FailedLoad)
                    foreach (var window in Windows.ToArray()) window.Dispose();
                // Default windows are shown only when neither the recent simulation nor earlier
                // steps left any window open. The simulation is saved with them, since a new one
                // was saved before any window existed.
                if (!Windows.Any())
                {
                    ShowDefaultWindows();
                    Program.SDI.Save(true);
                }

                // The update check runs only when the last one is more than 10 minutes old, and
                // then only after a 10-second wait.
                if (DateTime.Now - Program.Settings.CheckedForUpdates > TimeSpan.FromMinutes(10)) Threads.Wait.For(TimeSpan.FromSeconds(10)).Then(() => On_Help_CheckForUpdates(null, new EventArgs()));
            });
        }

        private void MainForm_Shown(object sender, EventArgs e)
        {
            // From here on, progress reports are drawn as BarProgress, and UpdateFrequency is set
            // to 20.
            EvlaLia.Misc.Progress.ShowProgressIndicator = progress => new BarProgress(progress);
            EvlaLia.Misc.Progress.UpdateFrequency = 20;

            // Replaces the Black transparency key set during loading.
            TransparencyKey = Color.Lavender;
            Invalidate();
        }

        /// <summary>
        /// Set only after the simulation manager has agreed to close, so a true value means the
        /// close is going ahead and not one that was cancelled.
        /// </summary>
        public bool IsFormClosing { get; set; }

        private void MainForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // TryClose(true) lets the simulation manager refuse, and a refusal cancels the form
            // close.
            if (!Program.SDI.TryClose(true))
            {
                e.Cancel = true;
            }
            else
            {
                IsFormClosing = true;
                // A restart requested earlier is carried out only once the close has been
                // accepted.
                if (Program.IsRestarting)
                    Program.Restart();
            }
        }

        private void SplashScreen_Closed(object sender, EventArgs e)
        {
            SplashScreen.Hide();

            // When the evaluation is over, the upgrade page opens and the program ends instead of
            // starting up.
            if (Settings.Product.EvaluationIsOver)
            {
                Win.OpenBrowser(Program.Settings.Help.UpgradeUrl);
                Application.ExitThread();
            }
            else
            {
                RestoreInitialState();

                // Saved credentials log in automatically. Without both a login and a password,
                // only the login form is shown, and the welcome, tips and RestoreOldState steps in
                // the callback below do not run on that path.
                if (Program.Settings.ApiLogin.HasValue() && Program.Settings.ApiPassword.HasValue())
                {
                    Program.Api.LoginAsync(Program.Settings.ApiLogin ?? "demo", Program.Settings.ApiPassword ?? "demo", error =>
                    {
                        // When the error text is a URL, the saved password is cleared, the URL
                        // opens in the browser and the program ends; the steps below are skipped.
                        if (error.IsUrl())
                        {
                            Program.Settings.ApiPassword = null;
                            Win.OpenBrowser(error);
                            Application.ExitThread();
                            return;
                        }

                        // Any other error is shown and then the login form opens. After that the
                        // callback goes on to the welcome and tips steps below.
                        if (error.HasValue())
                        {
                            MessageBox.Show(error, "Can't login to the EvlaLia server".Translate(), MessageBoxButtons.OK, MessageBoxIcon.Warning);
                            ShowLoginForm();
                        }

                        // The welcome dialog is shown once, on the first run, and the flag is
                        // saved before it opens. Later runs show tips unless DontShowTipsOnStartup
                        // is set.
                        if (!Program.Settings.WasWelcomeDialogShown)
                        {
                            Program.Settings.WasWelcomeDialogShown = true;
                            using (var dialog = new WelcomeForm())
                                dialog.ShowDialog();
                        }
                        else if (!Program.Settings.DontShowTipsOnStartup)
                        {
                            OnTipsAndTricks(this, new EventArgs());
                        }

                        // Runs at the end of the automatic-login callback, after any error dialog,
                        // login form, welcome dialog or tips have closed.
                        RestoreOldState();
                    });
                }
                else
                {
                    ShowLoginForm();
                }
            }
        }

        /// <summary>
        /// The optional action runs only on OK, before the window is brought forward and the
        /// download wizard opens. Cancel closes the form and ends the program.
        /// </summary>
        private void ShowLoginForm(Action action = null)
        {
            using (var loginForm = new LoginForm())
            {
                if (loginForm.ShowDialog() == DialogResult.OK) // Show first the login dialog
                {
                    if (action != null) action();
                    Activate();
                    Focus();
                    ShowDataDownloadWizard(); // Then download wizard in progress form
                }
                else
                {
                    Close(); // Close process if user presses Cancel in Login dialog
                    Application.ExitThread();
                }
            }
        }

        /// <summary>
        /// The single-instance activate message is handled here and never passed to the base
        /// WndProc; every other message is.
        /// </summary>
        protected override void WndProc(ref System.Windows.Forms.Message m)
        {
            if (m.Msg == Common.SingleInstance.ActivateMessage)
            {
                if (WindowState == FormWindowState.Minimized)
                    WindowState = FormWindowState.Normal;
                // Turning TopMost on and then back to its saved value brings the window to the
                // front without changing whether it stays on top.
                var topMost = TopMost;
                TopMost = true;
                TopMost = topMost;
            }
            else
            {
                base.WndProc(ref m);
            }
        }

        private void MainForm_SizeChanged(object sender, EventArgs e)
        {
            // Centres the hourglass in the content panel; a panel 800 wide with a 64-wide
            // hourglass gives Left = (800 − 64) / 2 = 368.
            hourglass.Left = (toolStripContainer.ContentPanel.Width - hourglass.Width) / 2;
            hourglass.Top = (toolStripContainer.ContentPanel.Height - hourglass.Height) / 2;

            // Invalidate(true) repaints the docking panel together with all its child windows.
            if (DockPanel != null)
                DockPanel.Invalidate(true);

            // The size grip is hidden while maximized and shown in every other state.
            SizeGripStyle = (WindowState == FormWindowState.Maximized ? SizeGripStyle.Hide : SizeGripStyle.Show);

            // A maximized window wider than the working area of its current screen is switched to
            // Normal and given exactly that working area. For example, a width of 1936 on a screen
            // with a working width of 1920 becomes a 1920-wide window at the working area's
            // top-left corner.
            if (WindowState == FormWindowState.Maximized)
            {
                if (Width > Screen.FromControl(this).WorkingArea.Width)
                {
                    WindowState = FormWindowState.Normal;
                    Location = Screen.FromControl(this).WorkingArea.Location;
                    Width = Screen.FromControl(this).WorkingArea.Width;
                    Height = Screen.FromControl(this).WorkingArea.Height;
                };
            }

            // The progress bar is centred the same way as the hourglass, using the content panel's
            // current size.
            progressBar.Left = (toolStripContainer.ContentPanel.Width - progressBar.Width) / 2;
            progressBar.Top = (toolStripContainer.ContentPanel.Height - progressBar.Height) / 2;

            Invalidate();
        }
    }
}
