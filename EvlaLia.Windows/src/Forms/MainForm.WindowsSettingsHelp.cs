/*
 * Handles the main window's Windows, Settings and Help menu commands, plus the layout and
 * simulation-mode work behind them. Chart commands read the Windows collection filtered to
 * Window_BarChart and change each chart's dock state, position or activation. Most settings
 * changes are written to Program.Settings and then followed by Program.Restart, so they take
 * effect on a fresh start. Layout is stored as dock panel XML: GetLayout writes it, and SetLayout
 * disposes the open windows and rebuilds them from persist strings, setting FailedLoad on any
 * error. SetMode replaces the simulation mode and creates or drops the minute cache that the
 * replay track bar depends on.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using EvlaLia.Data.Quotes;
using EvlaLia.Data.Quotes.Cache;
using EvlaLia.Data.Simulations.Modes;
using EvlaLia.Misc;
using EvlaLia.Reflection;
using EvlaLia.Windows.Common;
using EvlaLia.Windows.Forms.Onboarding;
using EvlaLia.Windows.Editors;
using EvlaLia.Windows.Charts.DrawingTools;
using EvlaLia.Windows.Charts.Indicators;
using EvlaLia.Windows.Data;
using EvlaLia.Windows.Data.Sets;
using EvlaLia.Windows.Windows;
using MetroFramework.Forms;
using WeifenLuo.WinFormsUI.Docking;
using Format = EvlaLia.Format;

namespace EvlaLia.Windows.Forms
{
    public partial class MainForm : MetroForm, IFormClosing
    {
        private void On_Windows_Cascade(object sender, EventArgs e)
        {
            using (new LayoutProgress(this))
            {
                // Copied to an array before the loop, which changes each window's dock state.
                var windows = Windows.OfType<Window_BarChart>().ToArray();
                foreach (Window_BarChart window in windows)
                {
                    window.DockState = DockState.Float;
                    // A window whose top is above 100 pixels is moved down by 100. A top of 40
                    // becomes 140, while a top of 250 is left alone.
                    if (window.Pane.FloatWindow.Top < 100) window.Pane.FloatWindow.Top += 100;
                    // A left edge that lies left of the document area is shifted right by that
                    // area's left. With a left of 10 and a document left of 200, the new left is
                    // 210.
                    if (window.Pane.FloatWindow.Left < DockPanel.DocumentWindowBounds.Left) window.Pane.FloatWindow.Left += DockPanel.DocumentWindowBounds.Left;
                    // Integer math gives three quarters of the document area's width, so 1000
                    // becomes 750. The height is half of the main form's height, not of the
                    // document area.
                    window.Pane.FloatWindow.Width = DockPanel.DocumentWindowBounds.Width * 3 / 4;
                    window.Pane.FloatWindow.Height = Height / 2;
                }
            }
        }

        private void On_Windows_Dock(object sender, EventArgs e)
        {
            using (new LayoutProgress(this))
            {
                var windows = Windows.OfType<Window_BarChart>().ToArray();
                // With no charts there is nothing to dock. Otherwise the first chart becomes a
                // document, and each other chart is shown into that chart's pane, so they all end
                // up as tabs of one pane.
                if (windows.Length > 0)
                {
                    windows.First().DockState = DockState.Document;

                    var pane = windows.First().Pane;
                    foreach (Window_BarChart window in windows.Skip(1))
                        window.Show(pane, null);
                }
            }
        }

        private void On_Window_Next(object sender, EventArgs e)
        {
            // Moves to the next chart and wraps at the end. With three charts and the active one
            // at index 2, the index becomes 3 and wraps to 0. An active chart that is not in the
            // list (IndexOf gives -1) starts the cycle at 0.
            var windows = Windows.OfType<Window_BarChart>().ToList();
            // With one chart or none there is nothing to cycle through.
            if (windows.Count <= 1) return;

            int index = windows.IndexOf(ActiveBarChart);
            if (index < 0) index = 0;
            else index++;
            if (index >= windows.Count) index = 0;
            ActivateChart(windows[index]);
        }

        private void On_Windows_Previous(object sender, EventArgs e)
        {
            // Mirror of On_Window_Next. With three charts and the active one at index 0, the index
            // becomes -1 and wraps to 2. An active chart that is not in the list starts at 0.
            var windows = Windows.OfType<Window_BarChart>().ToList();
            if (windows.Count <= 1) return;

            int index = windows.IndexOf(ActiveBarChart);
            if (index < 0) index = 0;
            else index--;
            if (index < 0) index = windows.Count - 1;
            ActivateChart(windows[index]);
        }

        /// <summary>
        /// Under Mono the dock panel neither focuses a chart nor reports its activation when it
        /// already shows, as in a tile or a floating window, so its window comes to the front and
        /// the chart is made the active one here.
        /// </summary>
        void ActivateChart(Window_BarChart window)
        {
            window.Activate();
            // Outside Mono, Activate is the only step needed.
            if (!Win.IsMono) return;
            window.TopLevelControl?.BringToFront();
            OnActiveTickerChanged(window, EventArgs.Empty);
        }

        private void On_Windows_CloseAll(object sender, EventArgs e)
        {
            using (new LayoutProgress(this))
            {
                // Closes every chart window inside one LayoutProgress scope. Other window types
                // stay open.
                foreach (Window_BarChart window in Windows.OfType<Window_BarChart>())
                    window.Close();
            }
        }

        private void On_Settings_Language_MenuOpening(object sender, EventArgs e)
        {
            // The language list arrives through a callback, and the menu is rebuilt from it each
            // time it opens. Clearing the items first keeps repeated openings from adding
            // duplicates. A failed load shows an error dialog and leaves the old items in place.
            Program.Api.LoadLanguages(languages =>
            {
                menu_Settings_Language.DropDownItems.Clear();

                // Languages are sorted by display name (the Value), and the entry whose Key
                // matches the saved LanguageID is checked.
                foreach (var language in languages.OrderBy(x => x.Value))
                {
                    var item = new ToolStripMenuItem(language.Value);

                    if (Program.Settings.LanguageID == language.Key)
                        item.Checked = true;

                    // Each foreach iteration has its own language variable, so each item's handler
                    // captures its own key. Clicking downloads that language's lines, saves them
                    // locally, stores the key and restarts. On a download error only the dialog is
                    // shown, and the setting is left unchanged.
                    item.Click += (o, args) =>
                    {
                        Program.Api.LoadLanguage(language.Key, lines =>
                        {
                            Languages.Save(language.Key, lines);
                            Program.Settings.LanguageID = language.Key;
                            Program.Restart();
                        }, error => Win.ErrorDialog(error));
                    };

                    menu_Settings_Language.DropDownItems.Add(item);
                }

                // A separator and a translate entry always follow the languages. The entry reuses
                // the language menu's own image and opens the translation help URL.
                menu_Settings_Language.DropDownItems.Add(new ToolStripSeparator());
                var translateItem = menu_Settings_Language.DropDownItems.Add(EvlaLia.Extentions.Translate("Translate"));
                translateItem.Image = menu_Settings_Language.Image;
                translateItem.Click += (o, args) => { Win.OpenBrowser(Program.Settings.Help.HelpTranslationUrl); };


            }, error => Win.ErrorDialog(error));
        }

        private void OnSettings_Colors(object sender, EventArgs e)
        {
            // The menu is rebuilt on every opening. It holds two style items, a separator, one
            // item per scheme name, another separator, and an Edit item.
            menu_Settings_Colors.DropDown.Items.Clear();
            // Night style is checked when DayOrNightStyle is false. Picking either style sets both
            // the flag and a matching scheme name, then restarts.
            var nightTheme = new ToolStripMenuItem(EvlaLia.Extentions.Translate("Night Style")) { Checked = !Program.Settings.DayOrNightStyle };
            nightTheme.Click += (o, args) =>
            {
                Program.Settings.DayOrNightStyle = false;
                Program.Settings.ColorSchemeName = "Green on Black";
                Program.Restart();
            };
            menu_Settings_Colors.DropDown.Items.Add(nightTheme);

            var dayTheme = new ToolStripMenuItem(EvlaLia.Extentions.Translate("Day Style")) { Checked = Program.Settings.DayOrNightStyle };
            dayTheme.Click += (o, args) =>
            {
                Program.Settings.DayOrNightStyle = true;
                Program.Settings.ColorSchemeName = "Green and Red";
                Program.Restart();
            };
            menu_Settings_Colors.DropDown.Items.Add(dayTheme);

            menu_Settings_Colors.DropDown.Items.Add(new ToolStripSeparator());

            foreach (var name in Program.Settings.ColorSchemeNames)
            {
                var colors = new ToolStripMenuItem(name) { Checked = name == Program.Settings.ColorSchemeName };

                // Switching between schemes needs no restart. Invalidate(true) marks child
                // controls for repainting too, and Update paints them at once.
                colors.Click += (o, args) =>
                {
                    Program.Settings.ColorSchemeName = name;
                    Invalidate(true);
                    this.Update();
                };

                menu_Settings_Colors.DropDown.Items.Add(colors);
            }

            menu_Settings_Colors.DropDown.Items.Add(new ToolStripSeparator());

            var editColors = new ToolStripMenuItem(EvlaLia.Extentions.Translate("Edit")) { };
            editColors.Click += OnEditColors;
            editColors.Image = Program.Icons["Edit"];
            menu_Settings_Colors.DropDown.Items.Add(editColors);
        }

        private void OnEditColors(object sender, EventArgs eventArgs)
        {
            // The current scheme object is edited in place through the property form.
            using (var form = new PropertiesForm
            {
                Object = Program.Settings.ColorScheme,
                Text = EvlaLia.Extentions.Translate("Edit Colors")
            })
            {
                if (form.ShowDialog() != DialogResult.OK)
                    return;

                // On OK the scheme is serialized to a text file named after the scheme in the user
                // colors folder, so a scheme named X is written to X.txt.
                EvlaLia.Extentions.WriteAllText(EvlaLia.Extentions.CombinePath(Program.Settings.UserColorsFolder,
                     Program.Settings.ColorSchemeName + ".txt"), ObjectProperties.Serialize(Program.Settings.ColorScheme));

                // The name is assigned to itself, so the ColorSchemeName setter runs again now
                // that the edited file exists.
                Program.Settings.ColorSchemeName = Program.Settings.ColorSchemeName;

                Invalidate(true);
                this.Update();
            }
        }

        private void UpdateShortcuts()
        {
            UpdateSimulationShortcuts();
            UpdateWindowsShortcuts();
        }

        private void UpdateShortcuts(ToolStripMenuItem item)
        {
            // Only items whose Tag is a string key are looked up. When no shortcut is assigned,
            // the item keeps its current display string. The method then recurses into nested
            // drop-down items; separators and other non-menu items are skipped.
            string key = item.Tag as string;
            if (key != null)
            {
                string shortcut = Program.Shortcuts[key];
                if (shortcut != null)
                {
                    item.ShortcutKeyDisplayString = shortcut;
                }
            }
            foreach (var i in item.DropDownItems.OfType<ToolStripMenuItem>())
            {
                UpdateShortcuts(i);
            }
        }

        private void On_Settings_Shortcuts(object sender, EventArgs e)
        {
            // Shortcut texts are refreshed before the dialog opens and again after a confirmed
            // change. On cancel, nothing is saved or refreshed.
            UpdateShortcuts();

            using (var form = new ShortcutsForm
            {
                Shortcuts = Program.Shortcuts,
            })
            {
                if (form.ShowModal(this) != DialogResult.OK)
                    return;

                form.Shortcuts.Save();

                UpdateShortcuts();

                // Each open window refreshes its own shortcut display after the save.
                foreach (Window window in Windows)
                    window.UpdateShortcuts();
            }
        }

        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            // The shortcut table sees each key first. When it reports the key as handled,
            // returning true stops the default processing.
            if (Program.Shortcuts.ProcessCmdKey(ref msg, keyData))
                return true;

            return base.ProcessCmdKey(ref msg, keyData);
        }

        private void On_Settings_Sounds(object sender, EventArgs e)
        {
            // Sounds.Global is edited in place. Only on OK is its serialized form stored in the
            // settings.
            using (var form = new PropertiesForm
            {
                Text = EvlaLia.Extentions.Translate("Sounds"),
                Object = Sounds.Global,
            })
            {
                if (form.ShowDialog() != DialogResult.OK)
                    return;

                Program.Settings.Sounds = ObjectProperties.Serialize(Sounds.Global);
            }
        }

        private void OnMoveDataFolder(object sender, EventArgs e)
        {
            using (var folder = new FolderBrowserDialog()
            {
                Description = EvlaLia.Extentions.Translate("Move data to another folder"),
                SelectedPath = Program.DataManager.Folder
            })
            {
                if (folder.ShowDialog() != DialogResult.OK)
                    return;

                // The target keeps the current folder's name under the chosen parent. If the
                // current folder is C:\Data\Quotes and D:\ is chosen, the target is D:\Quotes.
                string path = EvlaLia.Extentions.CombinePath(folder.SelectedPath, EvlaLia.Extentions.FileName(Program.DataManager.Folder));

                // Choosing the current folder, or its parent (which gives the current folder
                // back), changes nothing.
                if (folder.SelectedPath == Program.DataManager.Folder || path == Program.DataManager.Folder) return;

                // Nothing moves when the target lacks space for the current folder's contents.
                if (!EvlaLia.Extentions.CanMoveDirectory(Program.DataManager.Folder, path))
                {
                    Win.ErrorDialog(Format.R(EvlaLia.Extentions.Translate("Not enough free space at {0}"), path));
                    return;
                }

                // A confirmation is asked only for data larger than 100 megabytes. Smaller folders
                // go straight to the restart notice.
                if (EvlaLia.Extentions.DirectorySize(Program.DataManager.Folder) > EvlaLia.Extentions.Megabytes(100))
                    if (!Win.ConfirmDialog(EvlaLia.Extentions.Translate("Moving data may take some time. Proceed?"),
                        EvlaLia.Extentions.Translate("Move all data?")))
                        return;

                // Nothing is moved in this method itself. The target is recorded in NewDataFolder
                // and the application restarts.
                Win.InfoDialog(EvlaLia.Extentions.Translate("The application will be restarted to move the data"), EvlaLia.Extentions.Translate("Restarting..."));
                Program.Settings.NewDataFolder = path;
                Program.Restart();
            }
        }

        private void On_Settings_OpenSettingsFolder(object sender, EventArgs e)
        {
            Win.OpenBrowser(Program.Settings.Folder);
        }

        private void On_Settings_OpenProgramFolder(object sender, EventArgs e)
        {
            Win.OpenBrowser(Settings.StaticFolder);
        }

        private void On_Settings_RefreshCache(object sender, EventArgs e)
        {
            // Refreshing the cache reuses the memory manager's out-of-memory handler.
            MemoryManager.OnOutOfMemoryException();
        }

        private void On_Settings_Properties(object sender, EventArgs e)
        {
            // Settings are edited through a SettingsProperties wrapper. Only on OK are they
            // applied through Program.SDI and followed by a restart.
            using (var form = new PropertiesForm
            {
                Text = EvlaLia.Extentions.Translate("Application Settings"),
                Object = new SettingsProperties(Program.Settings),
                HelpUrl = Program.Settings.Help.SettingsHelpUrl
            })
            {
                if (form.ShowDialog(this) != DialogResult.OK)
                    return;

                Program.SDI.ApplySettings();
                Program.Restart();
            }
        }

        private void menu_Settings_LearnMore_Click(object sender, EventArgs e)
        {
            // Like this one, each Help and Support handler below opens one address from
            // Program.Settings.Help in the browser.
            Win.OpenBrowser(Program.Settings.Help.SettingsHelpUrl);
        }

        private void On_Help_Contents(object sender, EventArgs e)
        {
            Win.OpenBrowser(Program.Settings.Help.HelpUrl);
        }

        private void On_Help_QuickStart(object sender, EventArgs e)
        {
            Win.OpenBrowser(Program.Settings.Help.HelpQuickStartUrl);
        }

        private void menu_Help_FAQ_Click(object sender, EventArgs e)
        {
            Win.OpenBrowser(Program.Settings.Help.FAQUrl);
        }

        private void On_Help_HomePage(object sender, EventArgs e)
        {
            Win.OpenBrowser(Program.Settings.Help.HomePageUrl);
        }

        private void On_Help_CheckForUpdates(object sender, EventArgs e)
        {
            try
            {
                // The changelog is downloaded asynchronously. The sender goes along as the user
                // state, so OnChangelogLoaded can tell whether a caller passed one.
                var client = new System.Net.WebClient();
                client.DownloadStringCompleted += OnChangelogLoaded;
                client.DownloadStringAsync(new Uri(Program.Settings.Help.ChangelogUrl), sender);
            }
            catch
            {
                // ignored
            }
        }

        private void OnChangelogLoaded(object sender, System.Net.DownloadStringCompletedEventArgs e)
        {
            // A failed download returns silently and does not record the check time.
            if (e.Error != null)
                return;

            Program.Settings.CheckedForUpdates = DateTime.Now;

            var changelog = new Changelog(e.Result);
            // Only changelog entries newer than the running product version count as updates.
            var changes = changelog.GetChangesSince(Settings.Product.Version).ToArray();
            if (changes.Length > 0)
            {
                // The change entries are joined one per line. On OK, the download page opens and
                // ExitThread ends the message loop of the calling thread.
                this.SafeInvoke(form =>
                {
                    using (var f = new UpdatesForm { Value = string.Join("\n", changes) })
                    {
                        if (f.ShowDialog() != DialogResult.OK) return;
                        Win.OpenBrowser(Program.Settings.Help.DownloadUrl);
                        Application.ExitThread();
                    }
                });
            }
            else
            {
                // The "no updates" notice needs a non-null user state. A menu click passes its
                // item and gets the message, while a call with a null sender stays silent.
                if (e.UserState != null)
                {
                    Win.InfoDialog(EvlaLia.Extentions.Translate("You are using the most recent version"), EvlaLia.Extentions.Translate("No updates"));
                }
            }
        }

        private void On_Help_About(object sender, EventArgs e)
        {
            Win.InfoDialog(Settings.Product.Name + " v" + Settings.Product.Version + "\n" + Settings.Product.Copyright + "\n" +
              EvlaLia.Extentions.Translate("All rights reserved"), Format.R(EvlaLia.Extentions.Translate("About {0}"), Settings.Product.Name));
        }

        private void OnTipsAndTricks(object sender, EventArgs e)
        {
            // Shown modeless, so the main window stays usable while tips are open.
            var form = new TipsAndTricksForm();
            form.Show();
        }

        private void On_Help_News(object sender, EventArgs e)
        {
            Win.OpenBrowser(Program.Settings.Help.NewsUrl);
        }

        private void On_Help_Forum(object sender, EventArgs e)
        {
            Win.OpenBrowser(Program.Settings.Help.ForumUrl);
        }

        private void OnUpgrade(object sender, EventArgs e)
        {
            Win.OpenBrowser(Program.Settings.Help.UpgradeUrl);
        }

        private void On_Help_TelegramChannel(object sender, EventArgs e)
        {
            Win.OpenBrowser(Program.Settings.Help.TelegramChannelUrl);
        }

        private void On_Help_Twitter(object sender, EventArgs e)
        {
            Win.OpenBrowser(Program.Settings.Help.TwitterUrl);
        }

        private void On_Support_ContactAuthor(object sender, EventArgs e)
        {
            Win.OpenBrowser(Program.Settings.Help.SupportUrl);
        }

        private void On_Support_Telegram(object sender, EventArgs e)
        {
            Win.OpenBrowser(Program.Settings.Help.TelegramUrl);
        }

        private void On_Support_Skype(object sender, EventArgs e)
        {
            Win.OpenBrowser(Program.Settings.Help.SkypeUrl);
        }

        private void On_Support_Testimonials(object sender, EventArgs e)
        {
            Win.OpenBrowser(Program.Settings.Help.TestimonialsUrl);
        }

        private void On_Support_ReportBug(object sender, EventArgs e)
        {
            Win.OpenBrowser(Program.Settings.Help.ReportBugUrl);
        }

        private void On_Support_SuggestFeature(object sender, EventArgs e)
        {
            Win.OpenBrowser(Program.Settings.Help.SuggestFeatureUrl);
        }

        private void On_Support_News(object sender, EventArgs e)
        {
            Win.OpenBrowser(Program.Settings.Help.NewsUrl);
        }

        private void RestoreInitialState()
        {
            // The form is maximized at the origin. InitialSize is then set while maximized, and
            // the size grip is hidden because the state is already Maximized.
            Location = new Point(0, 0);
            WindowState = FormWindowState.Maximized;
            Size = InitialSize;
            SizeGripStyle = WindowState == FormWindowState.Maximized ? SizeGripStyle.Hide : SizeGripStyle.Show;

            Invalidate();
            DockPanel.Invalidate(true);

            // Turning TopMost on and then off raises the form to the front without leaving it
            // always on top.
            TopMost = true;
            TopMost = false;

            // Each data set's download manager, where one exists, is switched back on. Null
            // managers are skipped.
            foreach (var manager in Program.DataManager.Select(x => Program.DataManager.GetDownloadManager(x)).Where(x => x != null))
                manager.IsActive = true;

            // The size and active-ticker handlers are called directly so the views that depend on
            // them update.
            MainForm_SizeChanged(this, new EventArgs());
            OnActiveTickerChanged(this, new EventArgs());
        }

        private void RestoreOldState()
        {
            // Without an old layout file there is nothing to migrate, and the archive step is
            // skipped too.
            if (!EvlaLia.Extentions.FileExists(Program.Settings.OldLayoutFilePath))
                return;

            if (Win.ConfirmDialog("Restore old layout and drawings into the simulation file? Starting from this version, they will be stored inside simulation files.",
                "Restore old layout and drawings?", this))
            {
                // The XML declaration is changed to utf-8, the encoding GetLayout writes, before
                // the text goes through SetLayout.
                SetLayout(EvlaLia.Extentions.ReadAllText(Program.Settings.OldLayoutFilePath).Replace("encoding=\"utf-16\"", "encoding=\"utf-8\""));

                if (Windows.OfType<Window_BarChart>().Any(x => x.OldTools.Count > 0))
                {
                    foreach (Window_BarChart window in Windows.OfType<Window_BarChart>())
                    {
                        foreach (var kvp in window.OldTools)
                        {
                            // Old tools are keyed by tool type name, and names the factory does
                            // not know are skipped.
                            if (DrawingTool.Factory.Contains(kvp.Key))
                            {
                                var tool = DrawingTool.Factory.CreateInstance(kvp.Key);
                                if (tool != null)
                                {
                                    // Each saved value is deserialized twice: once into the tool,
                                    // and once into a ChartIndexLoader that reads only the chart
                                    // index.
                                    ObjectProperties.Deserialize(tool, kvp.Value);
                                    var chartHolder = new ChartIndexLoader();
                                    ObjectProperties.Deserialize(chartHolder, kvp.Value);
                                    int index = chartHolder.ChartIndex;
                                    // An index out of range falls back to the first chart. Index 3
                                    // in a window with two charts puts the tool on chart 0.
                                    if (index < 0 || index >= window.MultiChart.Charts.Count)
                                    {
                                        index = 0;
                                    }
                                    tool.ChartName = window.MultiChart.Charts[index].Name;
                                    window.MultiChart.DrawingTools.Add(tool, false);
                                }
                            }
                        }
                    }
                }

                MessageBox.Show("Layout and drawings were restored. If anything goes wrong, please contact me - there is still a backup file of your old drawings on your computer.");
            }

            // Archiving runs whether the user accepted the restore or declined it.
            Program.Settings.ArchiveOldLayoutFilePath();
        }

        private void ShowDefaultWindows()
        {
            // Builds the first-run layout: a one-minute step, the standard tool windows, and three
            // charts with indicators.
            SimulationStep = TimeSpan.FromMinutes(1);

            OnViewLessonsWindow(this, new EventArgs());
            OnViewTickChartWindow(this, new EventArgs());
            OnViewTradingWindow(this, new EventArgs());

            OnViewTickersWindow(this, new EventArgs());
            TickersWindow.Activate();

            OnViewOrdersWindow(this, new EventArgs());
            OnViewHistoryWindow(this, new EventArgs());
            OnViewBalanceChartWindow(this, new EventArgs());
            OrdersWindow.Activate();

            Window_BarChart chartWindow;
            // chartWindow keeps the first chart so that it can be shown again after the other two.
            Window_BarChart window = chartWindow = new Window_BarChart();
            window.AddOnChartIndicator(new Indicator_BollingerBands());
            window.AddOffChartIndicator(new Indicator_MACD());
            ShowWindow(window, DockState.Document
                , Program.DataManager.ActiveQuotesDataSet.Quotes["EURUSD"]);

            window = new Window_BarChart();
            window.AddOnChartIndicator(new Indicator_IchimokuKinkoHyo());
            ShowWindow(window, DockState.Document
                , Program.DataManager.ActiveQuotesDataSet.Quotes["USDJPY"]);

            window = new Window_BarChart();
            window.AddOnChartIndicator(new Indicator_MovingAverage());
            window.AddOffChartIndicator(new Indicator_AccumulationDistribution());
            ShowWindow(window, DockState.Document
                , Program.DataManager.ActiveQuotesDataSet.Quotes["GBPUSD"]);

            // The first EURUSD chart is passed to ShowWindow a second time, after the USDJPY and
            // GBPUSD charts.
            ShowWindow(chartWindow, DockState.Document
                , Program.DataManager.ActiveQuotesDataSet.Quotes["EURUSD"]);
        }

        private string GetLayout()
        {
            // Serializes the dock panel into memory as UTF-8 XML and returns it as a string for
            // SetLayout to read back.
            using (var stream = new MemoryStream())
            {
                DockPanel.SaveAsXml(stream, Encoding.UTF8);
                return EvlaLia.Extentions.ToUTF8String(stream.ToArray());
            }
        }

        private void SetLayout(string layout)
        {
            try
            {
                using (var stream = new MemoryStream(EvlaLia.Extentions.ToBytes(layout)))
                using (new LayoutProgress(this))
                {
                    // All open windows are disposed before loading, so the layout replaces them
                    // rather than adding to them.
                    foreach (Window window in Windows)
                        window.Dispose();

                    DockPanel.LoadFromXml(stream,
                        persistString =>
                        {
                            try
                            {
                                // A persist string holds a type name and an optional state, split
                                // at the first space only. "Window_BarChart a b" gives the type
                                // Window_BarChart and the state "a b".
                                var parts = persistString.Split(new[] { ' ' }, 2);
                                Window window = Window.Factory.CreateInstance<Window>(parts[0]);
                                // Each new window gets the current simulation and ticker before
                                // its saved state is applied.
                                window.Simulation = Simulation;
                                window.Ticker = ActiveTicker;
                                if (parts.Length > 1)
                                {
                                    window.State = parts[1];
                                }
                                return window;
                            }
                            catch
                            {
                                // A window that cannot be created marks the load as failed and
                                // returns null for that entry. The rest of the layout still loads.
                                FailedLoad = true;
                                return null;
                            }
                        });
                }
            }
            catch
            {
                // A failure of the whole load also sets FailedLoad. Nothing in this method clears
                // the flag.
                FailedLoad = true;
            }
        }


        private void On_SimulationModeMenu_Opening(object sender, CancelEventArgs e)
        {
            // The last two menu items are fixed. Every item before them is removed on each
            // opening, so with no simulation only those two remain.
            while (simulationModeMenu.Items.Count > 2)
                simulationModeMenu.Items.RemoveAt(0);

            if (Simulation == null)
                return;

            // Modes are listed in the order given by their SimulationModeAttribute, and the
            // current mode is checked.
            foreach (Type type in SimulationMode.Factory.Types.OrderBy((x) => SimulationMode.Factory.GetAttribute<SimulationModeAttribute>(x).Order))
            {
                var item = new ToolStripMenuItem(GetModeName(type))
                {
                    Checked = Simulation.Mode.GetType() == type,
                    Image = GetModeIcon(type)
                };

                item.Click += (o, args) => SetMode(type);
                item.ShortcutKeyDisplayString = Program.Shortcuts["Simulation/Mode/" + SimulationMode.Factory.GetName(type)];
                // Each item is inserted just before the two fixed items, which keeps them at the
                // bottom.
                simulationModeMenu.Items.Insert(simulationModeMenu.Items.Count - 2, item);
            }
        }

        private void toolbar_Simulation_Mode_LearnMore_Click(object sender, EventArgs e)
        {
            Win.OpenBrowser(Program.Settings.Help.ModesHelpUrl);
        }

        private void SetMode(Type type)
        {
            // Nothing happens without a simulation or when the requested mode is already active. A
            // modified simulation is saved first.
            if (Simulation == null) return;
            if (Simulation.Mode.GetType() == type) return;

            if (Simulation.Modified)
                Program.SDI.Save(false);

            // A switch to replay is refused while the account has no orders.
            // The check runs after the save above.
            if (typeof(SimulationMode_Replay).IsAssignableFrom(type) && Simulation.SimulationMode.Account.Orders.All.Length == 0)
            {
                Win.InfoDialog(EvlaLia.Extentions.Translate("There is nothing to replay. Please make some trades first."), EvlaLia.Extentions.Translate("Nothing to replay"));
                return;
            }

            // The mode type needs a constructor that takes the simulation as its argument.
            Simulation.Mode = (SimulationMode)Activator.CreateInstance(type, Simulation);

            if (Simulation.Mode is SimulationMode_Replay)
            {
                // Replay gets a minute cache over the simulation's date range, and the track bar
                // runs from 0 to its minute count. Other modes drop the cache.
                MinuteCalculator = new MinuteBarCache(Simulation.Quotes, Simulation.MinDateTime, Simulation.MaxDateTime);
                replayTrackBar.TrackBar.Minimum = 0;
                replayTrackBar.TrackBar.Maximum = MinuteCalculator.MinuteCount;
            }
            else
            {
                MinuteCalculator = null;
            }
        }
    }
}
