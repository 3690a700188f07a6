/*
 * Builds the simulation step menus, the data set menu and the window layout menus of the main
 * form, and handles their clicks. Step lengths come from the multi-line SimulationSteps setting
 * and are parsed by Simulation each time a menu opens, so edits take effect on the next opening.
 * Data set entries are built into a separate list, off the live menu, and swapped in when the
 * build completes. Flags on the form guard that swap: UpdatingDataMenu blocks a second rebuild
 * while one runs, and ShouldUpdateDataMenu records a rebuild put off while the menu is open.
 * Layout entries and shortcuts come from the *.layout files in the layouts folder, read again on
 * each use.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using EvlaLia.Data.Quotes;
using EvlaLia.Data.Simulations;
using EvlaLia.Threads;
using EvlaLia.Windows.Common;
using EvlaLia.Windows.Data;
using EvlaLia.Windows.Data.Sets;
using EvlaLia.Windows.Editors;
using EvlaLia.Windows.Forms.Data;
using EvlaLia.Windows.Forms.Dialogs;
using EvlaLia.Windows.Reports;
using EvlaLia.Windows.Windows;
using WeifenLuo.WinFormsUI.Docking;

#pragma warning disable IDE0130

namespace EvlaLia.Windows.Forms;

public partial class MainForm
{
    /// <summary>
    /// Rebuilds the step-back drop-down on every opening. While backtesting or with no simulation
    /// it stays empty, because the items are cleared before that check.
    /// </summary>
    private void OnStepBackMenu_Opening(object sender, CancelEventArgs e)
    {
        stepBackMenu.Items.Clear();

        if (Simulation == null || Simulation.IsBacktesting)
        {
            return;
        }

        // One step per line: carriage returns are stripped so Windows line ends split like bare
        // LF, and blank lines are dropped.
        foreach (var step in Program.Settings.SimulationSteps.Replace("\r", "").SplitWithoutEmptyEntries("\n"))
        {
            var stepSpan = Simulation.ParseStep(step);

            // Lines that Simulation cannot parse are left out of the menu, so a typo in the
            // settings hides that one entry only.
            if (stepSpan == Simulation.InvalidStep)
            {
                continue;
            }

            var menuItem = new ToolStripMenuItem(step);
            var shortcut = "Simulation/StepBack/" + step;

            // "1 bar" shows Ctrl+Wheel as its hint by default. A shortcut set for this step under
            // its own ID replaces the hint; a null lookup keeps it.
            if (step == "1 bar")
            {
                menuItem.ShortcutKeyDisplayString = "Ctrl+Wheel";
            }

            menuItem.ShortcutKeyDisplayString = Program.Shortcuts[shortcut] ?? menuItem.ShortcutKeyDisplayString;
            // Clicking both steps now and stores the length as SimulationStep. That is the step
            // the toolbar step handlers below reuse.
            menuItem.Click += (o, args) =>
                              {
                                  SimulationStep = stepSpan;

                                  if (Simulation != null && ActiveBarChart != null)
                                  {
                                      Simulation.StepBack(ActiveBarChart.Ticker, ActiveBarChart.Timeframe, stepSpan);
                                  }
                              };
            menuItem.Checked = stepSpan == SimulationStep;
            stepBackMenu.Items.Add(menuItem);
        }

        // The fixed entries follow the parsed steps: jump to the simulation's first date, then a
        // separator and the editor for the step list.
        var toTheBeginning = stepBackMenu.Items.Add("To the beginning".Translate());
        toTheBeginning.Image = Program.Icons["Beginning"];
        toTheBeginning.Click += (o, args) =>
                                {
                                    if (Simulation != null)
                                    {
                                        Simulation.DateTime = Simulation.MinDateTime;
                                    }
                                };

        stepBackMenu.Items.Add(new ToolStripSeparator());

        var edit = stepBackMenu.Items.Add("Edit".Translate() + "...");
        edit.Image = Program.Icons["Edit"];
        edit.Click += (o, args) =>
                      {
                          // The step list is edited as raw text. On OK it replaces the setting and
                          // UpdateShortcuts runs, as shortcut IDs are built from each step's text.
                          using (var dialog = new TextDialog { Title = "Simulation Steps".Translate(), Value = Program.Settings.SimulationSteps })
                          {
                              if (dialog.ShowDialog() != DialogResult.OK)
                              {
                                  return;
                              }

                              Program.Settings.SimulationSteps = dialog.Value;
                              UpdateShortcuts();
                          }
                      };
    }

    /// <summary>
    /// Mirror of the step-back menu. Items step forward, the fixed jump goes to MaxDateTime, and
    /// shortcut IDs use the StepForward prefix.
    /// </summary>
    private void OnStepForwardMenu_Opening(object sender, CancelEventArgs e)
    {
        stepForwardMenu.Items.Clear();

        if (Simulation == null || Simulation.IsBacktesting)
        {
            return;
        }

        foreach (var step in Program.Settings.SimulationSteps.Replace("\r", "").SplitWithoutEmptyEntries("\n"))
        {
            var stepSpan = Simulation.ParseStep(step);

            if (stepSpan == Simulation.InvalidStep)
            {
                continue;
            }

            var menuItem = new ToolStripMenuItem(step);
            var shortcut = "Simulation/StepForward/" + step;

            if (step == "1 bar")
            {
                menuItem.ShortcutKeyDisplayString = "Ctrl+Wheel";
            }

            menuItem.ShortcutKeyDisplayString = Program.Shortcuts[shortcut] ?? menuItem.ShortcutKeyDisplayString;
            menuItem.Click += (o, args) =>
                              {
                                  SimulationStep = stepSpan;

                                  if (Simulation != null && ActiveBarChart != null)
                                  {
                                      Simulation.StepForward(ActiveBarChart.Ticker, ActiveBarChart.Timeframe, stepSpan);
                                  }
                              };
            menuItem.Checked = stepSpan == SimulationStep;
            stepForwardMenu.Items.Add(menuItem);
        }

        var toTheEnd = stepForwardMenu.Items.Add("To the end".Translate());
        toTheEnd.Image = Program.Icons["End"];
        toTheEnd.Click += (o, args) =>
                          {
                              if (Simulation != null)
                              {
                                  Simulation.DateTime = Simulation.MaxDateTime;
                              }
                          };

        stepForwardMenu.Items.Add(new ToolStripSeparator());

        var edit = stepForwardMenu.Items.Add("Edit".Translate() + "...");
        edit.Image = Program.Icons["Edit"];
        edit.Click += (o, args) =>
                      {
                          using (var dialog = new TextDialog { Title = "Simulation Steps".Translate(), Value = Program.Settings.SimulationSteps })
                          {
                              if (dialog.ShowDialog() != DialogResult.OK)
                              {
                                  return;
                              }

                              Program.Settings.SimulationSteps = dialog.Value;
                              UpdateShortcuts();
                          }
                      };
    }

    /// <summary>
    /// Steps forward by the last chosen SimulationStep on the active bar chart. It does nothing
    /// with no simulation, during backtesting or with no active bar chart.
    /// </summary>
    private void On_Simulation_StepForward(object sender, EventArgs e)
    {
        if (Simulation == null)
        {
            return;
        }

        if (Simulation.IsBacktesting)
        {
            return;
        }

        if (ActiveBarChart != null)
        {
            Simulation.StepForward(ActiveBarChart.Ticker, ActiveBarChart.Timeframe, SimulationStep);
        }
    }

    /// <summary>
    /// Same as the forward handler, stepping back by SimulationStep.
    /// </summary>
    private void On_Simulation_StepBack(object sender, EventArgs e)
    {
        if (Simulation == null)
        {
            return;
        }

        if (Simulation.IsBacktesting)
        {
            return;
        }

        if (ActiveBarChart != null)
        {
            Simulation.StepBack(ActiveBarChart.Ticker, ActiveBarChart.Timeframe, SimulationStep);
        }
    }

    /// <summary>
    /// Tells every open window that the simulation changed, in the order of the Windows collection.
    /// </summary>
    public void RaiseSimulationUpdated()
    {
        foreach (var window in Windows)
        {
            window.OnSimulationUpdated();
        }
    }

    /// <summary>
    /// Edits the simulation through a SimulationProperties wrapper in a property dialog. Only on OK
    /// is OnSimulationOpened run again, so windows pick up the new values as if the simulation had
    /// just been opened.
    /// </summary>
    private void OnSimulationProperties(object sender, EventArgs e)
    {
        if (Simulation == null)
        {
            return;
        }

        if (Simulation.IsBacktesting)
        {
            return;
        }

        using (var dialog = new PropertiesForm
                            {
                                Text = "Simulation Properties".Translate(),
                                Object = new SimulationProperties(Simulation),
                                HelpUrl = Program.Settings.Help.SettingsHelpUrl
                            })
        {
            if (dialog.ShowDialog() != DialogResult.OK)
            {
                return;
            }
            OnSimulationOpened(this, EventArgs.Empty);
        }
    }

    /// <summary>
    /// Hands the report drop-down's items to ReportMenu each time it opens.
    /// </summary>
    private void menu_Reports_DropDownOpening(object sender, EventArgs e)
    {
        ReportMenu.OnOpening(menu_Reports.DropDownItems);
    }

    /// <summary>
    /// Runs the download wizard. On OK it starts a download for the chosen set, if any, then brings
    /// the main form back to the front.
    /// </summary>
    private void ShowDataDownloadWizard()
    {
        using (var form = new DownloadWizard())
        {
            if (form.ShowDialog() != DialogResult.OK)
            {
                return;
            }

            if (form.SelectedDataSet != null)
            {
                DownloadDataSet(form.SelectedDataSet);
            }

            this.Activate();
            this.Focus();
        }
    }

    /// <summary>
    /// Keeps the data menu current as it opens. It refreshes the index if only demo sets are known,
    /// rebuilds the menu if it still shows the loading placeholder, and refreshes the index again
    /// once it is over an hour old.
    /// </summary>
    private void OnMenuDataOpening(object sender, CancelEventArgs e)
    {
        // All is also true for an empty DataManager, so with no sets or only sets whose names
        // contain "Demo" the index is fetched and the handler stops. Both callbacks go through
        // SafeInvoke to reach the form's thread.
        if (Program.DataManager.All(x => x.Name.Contains("Demo")))
        {
            Program.DataManager.UpdateIndex(() => this.SafeInvoke(form =>
                                                                  {
                                                                      OnDataSetsUpdated();
                                                                  }),
                                            error => this.SafeInvoke(form =>
                                                                     {
                                                                         Win.ErrorDialog(error, "Can't load data sets".Translate());
                                                                     }));
            return;
        }

        // The loading placeholder means no build has filled the menu yet, or the last build
        // failed.
        if (dataMenu.Items.Contains(menu_Data_Loading))
        {
            UpdateDataMenu();
        }

        // For example, with the last update at 09:00, opening at 10:01 starts a refresh and
        // opening at 09:59 does not. The refresh ends in OnDataSetsUpdated, which forces a
        // rebuild.
        if (DateTime.Now - Program.DataManager.LastIndexUpdate > TimeSpan.FromHours(1))
        {
            Program.DataManager.UpdateIndex(() => this.SafeInvoke(form =>
                                                                  {
                                                                      OnDataSetsUpdated();
                                                                  }),
                                            error => this.SafeInvoke(form =>
                                                                     {
                                                                         Win.ErrorDialog(error, "Can't load data sets".Translate());
                                                                     }));
        }
    }

    private void UpdateDataMenu() => UpdateDataMenu(false);
    /// <summary>
    /// With force false, a rebuild while the menu is open and already filled is put off;
    /// ShouldUpdateDataMenu stays true to record it. Force is used after data changes, so the menu
    /// is rebuilt even while shown.
    /// </summary>
    private void UpdateDataMenu(bool force)
    {
        ToolStripMenuItem[] oldItems;
        List<ToolStripMenuItem> newItems;
        ToolStripItemCollection menu;

        // The lock covers the flag checks and starting the build, so two callers cannot both pass
        // the UpdatingDataMenu check.
        lock (dataMenu)
        {
            menu = dataMenu.Items;
            ShouldUpdateDataMenu = true;

            if (!force && dataMenu.Visible && !dataMenu.Items.Contains(menu_Data_Loading))
            {
                return;
            }

            // Reached only when the rebuild goes ahead, so the deferral flag is cleared. A rebuild
            // already running still absorbs this request.
            ShouldUpdateDataMenu = false;

            if (UpdatingDataMenu)
            {
                return;
            }

            UpdatingDataMenu = true;

            // The current items are captured now and removed only after the new ones are added, so
            // the menu is never empty between the two steps.
            oldItems = menu.OfType<ToolStripMenuItem>().ToArray();
            newItems = new List<ToolStripMenuItem>();

            // Items are built into newItems, away from the live menu, and are attached only in the
            // completion callback. Mono never shows a drop-down made on another thread, so there
            // they are built on this thread.
            Action<Action, Action<Exception>> run = !Win.IsMono
                ? Background.Run
                : (action, done) =>
                                                      {
                                                          Exception error = null;
                                                          try { action(); } catch (Exception exception) { error = exception; }
                                                          done(error);
                                                      };
            run(() =>
                           {
                               // Sets are grouped into one folder item per factory type name. A
                               // folder is matched by its translated text, so two types with the
                               // same translation share a folder.
                               foreach (var set in Program.DataManager)
                               {
                                   var type = DataSet.Factory.GetName(set);
                                   var folder = newItems.FirstOrDefault(x => x.Text == type.Translate());

                                   if (folder == null)
                                   {
                                       folder = new ToolStripMenuItem(type.Translate())
                                                {
                                                    Image = Program.Icons["Currency"]
                                                };
                                       newItems.Add(folder);
                                   }

                                   var active = set == Program.DataManager.ActiveQuotesDataSet;
                                   // The folder size is appended only above 1 MB. A set of a few
                                   // kilobytes shows its bare translated name; a larger one shows
                                   // the name followed by the formatted size.
                                   var item = new ToolStripMenuItem(set.FolderSize > 1.Megabytes()
                                                                        ? "{0} ({1})".R(set.Name.Translate(), Format.FormatFileSize(set.FolderSize))
                                                                        : set.Name.Translate())
                                              {
                                                  Tag = set,
                                                  Checked = active,
                                                  Image = active ? Program.Icons["Activate"] : Program.Icons["Folder"]
                                              };

                                   folder.DropDown.Items.Add(item);

                                   // Activate is offered only for a set that is not active and
                                   // reports itself ready.
                                   if (!item.Checked && set.IsReady)
                                   {
                                       var activateItem = item.DropDown.Items.Add("Activate".Translate(), Program.Icons["Activate"]);
                                       activateItem.Tag = set;
                                       activateItem.Click += OnActivateDataSet;
                                   }

                                   var downloadManager = Program.DataManager.GetDownloadManager(set);

                                   // Download and Delete need a download manager for the set;
                                   // without one the set has no submenu actions beyond Activate.
                                   if (downloadManager != null)
                                   {
                                       // Bytes still to fetch. For example, 500 MB total with 200
                                       // MB downloaded gives a "Download (300 MB)" entry; when
                                       // nothing is left, no entry is added.
                                       var left = set.TotalSize - set.DownloadedSize;

                                       if (left > 0)
                                       {
                                           var downloadItem = item.DropDown.Items.Add("Download ({0})".Translate().R(Format.FormatFileSize(left)), Program.Icons["Download"]);
                                           downloadItem.Tag = set;
                                           downloadItem.Click += OnDownloadDataSet;
                                       }

                                       // Delete is offered only for a set that is not active, not
                                       // downloading, and holds over 1 MB on disk.
                                       if (Program.DataManager.ActiveQuotesDataSet != set && !downloadManager.IsDownloading && EvlaLia.Extentions.DirectorySize(set.Folder) > 1.Megabytes())
                                       {
                                           var deleteItem = item.DropDown.Items.Add("Delete".Translate(), Program.Icons["Delete"]);
                                           deleteItem.Tag = set;
                                           deleteItem.Click += OnDeleteDataSet;
                                       }
                                   }
                               }
                           },
                           exception =>
                           {
                            // On failure the error is reported and the menu falls back to the
                            // loading placeholder. The flag is reset so a later opening can retry.
                            if(exception != null)
                            {
                             Program.OnException(exception);
                             menu.Clear();
                             menu.Add(menu_Data_Loading);
                             UpdatingDataMenu = false;
                             return;
                            }
                               // Swap step: new items are appended after the old ones, then the
                               // old ones are removed, leaving only the new list.
                               foreach (var item in newItems)
                               {
                                   menu.Add(item);
                               }

                               foreach (var item in oldItems)
                               {
                                   menu.Remove(item);
                               }

                               UpdatingDataMenu = false;
                           });
        }
    }

    /// <summary>
    /// Activating a set takes effect through a program restart, and only if the set still reports
    /// ready when clicked.
    /// </summary>
    private void OnActivateDataSet(object sender, EventArgs eventArgs)
    {
        var set = (DataSet)((ToolStripMenuItem)sender).Tag;

        if (set.IsReady)
        {
            Program.DataManager.Activate(set);
            Program.Restart();
        }
    }

    /// <summary>
    /// Asks for API credentials first: without a login or password it shows the login form and
    /// retries this method with the same set afterwards.
    /// </summary>
    private void DownloadDataSet(DataSet dataSet)
    {
        if (!Program.Settings.ApiLogin.HasValue() || !Program.Settings.ApiPassword.HasValue())
        {
            ShowLoginForm(() => DownloadDataSet(dataSet));
            return;
        }

        var setName = DataSet.Factory.GetName(dataSet);

        // The download dialog is looked up by the set's type name. Types with no registered dialog
        // are refused with an error.
        if (!DownloadForm.Factory.Contains(setName))
        {
            Win.ErrorDialog("Unsupported data set type: " + setName);
            return;
        }

        using (var dialog = DownloadForm.Factory.CreateInstance(setName))
        {
            dialog.DataSet = dataSet;

            if (dialog.ShowDialog() != DialogResult.OK)
            {
                return;
            }

            // Cancelling the dialog or choosing nothing ends here without touching any download
            // manager.
            var downloads = dialog.Downloads.ToArray();

            if (downloads.Length == 0)
            {
                return;
            }

            // Only one download may run at a time, so a set cannot be queued while another manager
            // is active.
            if (Program.DataManager.ActiveDownloadManager != null)
            {
                Win.ErrorDialog("Can't download two data data sets simultaneously. Please wait or cancel current download.".Translate(), "Can't download".Translate());
                return;
            }

            // The chosen downloads are queued on this set's manager, and setting IsActive starts
            // it.
            Program.DataManager.GetDownloadManager(dataSet).Add(downloads);
            Program.DataManager.GetDownloadManager(dataSet).IsActive = true;
        }
    }

    private void OnDownloadDataSet(object sender, EventArgs eventArgs)
    {
        DownloadDataSet((DataSet)((ToolStripMenuItem)sender).Tag);
    }

    /// <summary>
    /// Deletes a non-active set after confirmation. Any download still running for it is cancelled
    /// before its files are removed.
    /// </summary>
    private void OnDeleteDataSet(object sender, EventArgs eventArgs)
    {
        var set = (DataSet)((ToolStripMenuItem)sender).Tag;

        if (Program.DataManager.ActiveQuotesDataSet == set)
        {
            Win.WarningDialog("Can't delete active data set, please select another one first".Translate());
            return;
        }

        if (Win.ConfirmDialog("Delete {0}?".Translate().R(set.Name.Translate())))
        {
            var downloadManager = Program.DataManager.GetDownloadManager(set);

            if (downloadManager != null && downloadManager.IsDownloading)
            {
                downloadManager.Cancel();
            }

            set.Delete();
            OnDataSetsUpdated();
        }
    }

    /// <summary>
    /// Cancels the active download after confirmation. An error from Cancel is shown as its
    /// message.
    /// </summary>
    private void OnCancelDownload(object sender, EventArgs e)
    {
        var manager = Program.DataManager.ActiveDownloadManager;

        if (manager != null && Win.ConfirmDialog("Cancel download?".Translate()))
        {
            try
            {
                manager.Cancel();
            }
            catch (Exception exception)
            {
                Win.ErrorDialog(exception.Message);
            }
        }
    }

    /// <summary>
    /// Offers one entry per allowed thread count, from x1 up to MaxDownloadThreads, with the
    /// current count checked.
    /// </summary>
    private void On_Toolbar_DownloadSpeed_DropDownOpening(object sender, EventArgs e)
    {
        toolbar_DownloadSpeed.DropDown.Items.Clear();

        for (var i = 1; i <= Program.Settings.MaxDownloadThreads; i++)
        {
            // The for loop's i is one variable shared across iterations. Copying it per iteration
            // makes each click set its own count, not the final value of i.
            var speed = i;
            var menuItem = new ToolStripMenuItem("x" + speed)
                           {
                               Checked = Program.Settings.DownloadThreads == i
                           };
            menuItem.Click += (o, args) =>
                              {
                                  Program.Settings.DownloadThreads = speed;
                              };
            toolbar_DownloadSpeed.DropDown.Items.Add(menuItem);
        }
    }

    /// <summary>
    /// Retry applies only to a manager that stopped on an error: clearing Error and setting
    /// IsActive restarts it.
    /// </summary>
    private void OnRetryDownload(object sender, EventArgs e)
    {
        var manager = Program.DataManager.ActiveDownloadManager;

        if (manager != null && manager.Error != null)
        {
            manager.Error = null;
            manager.IsActive = true;
        }
    }

    /// <summary>
    /// Data events may come from other threads, so the refresh is marshalled to the form's thread.
    /// </summary>
    private void OnDataUpdated(object sender, EventArgs eventArgs)
    {
        this.SafeInvoke(form => OnDataSetsUpdated());
    }

    /// <summary>
    /// Forces a menu rebuild, then lets each window react to the new data.
    /// </summary>
    private void OnDataSetsUpdated()
    {
        UpdateDataMenu(true);

        foreach (var window in Windows)
        {
            // A window still holding a not-found ticker has it looked up again by name in the
            // active set. It is replaced only if the set now has that ticker.
            if (window.Ticker is Ticker_NotFound)
            {
                var ticker = Program.DataManager.ActiveQuotesDataSet.Quotes[window.Ticker.Name];

                if (!(ticker is Ticker_NotFound))
                {
                    window.Ticker = ticker;
                }

                // The bar caches are cleared for every window that had a not-found ticker, whether
                // or not a match was found.
                Program.BarCaches.Clear();
            }

            window.OnDataSetsUpdated();
        }
    }

    /// <summary>
    /// Handles a finished download of a quote set; other set types are ignored.
    /// </summary>
    private void DataManagerOnDataSetDownloaded(object sender, EventArgs<DataSet> eventArgs)
    {
        var set = eventArgs.Value as DataSet_Quotes;

        if (set == null)
        {
            return;
        }

        this.SafeInvoke(form => UpdateDataMenu(true));

        // If the downloaded set is the active one, by name, the menu refresh is all that is
        // needed.
        if (Program.DataManager.ActiveQuotesDataSet.Name == set.Name)
        {
            return;
        }

        // The activation prompt waits until no download runs and no import is pending. Accepting
        // activates the set and restarts; declining returns focus to the form.
        Wait.Until(() => Program.DataManager.ActiveDownloadManager == null && Program.DataManager.ImportingDataSet == null) // Wait for all data sets to finish downloading.
            .Then(() => this.SafeInvoke(form =>
                                        {
                                            if (Win.ConfirmDialog("Activate {0}?".Translate().R(set.Name.Translate()), "Activate new data set?".Translate()))
                                            {
                                                Program.DataManager.Activate(set);
                                                Program.Restart();
                                            }
                                            else
                                            {
                                                this.Focus();
                                            }
                                        }));
    }

    /// <summary>
    /// Registers the window commands: Alt+1 to Alt+9 for the bar charts, and one command per layout
    /// file.
    /// </summary>
    private void UpdateWindowsShortcuts()
    {
        for (var i = 1; i <= 9; i++)
        {
            var id = "Windows/" + i;
            var index = i - 1;

            Program.Shortcuts.Add(new Shortcuts.Command
                                  {
                                      ID = id,
                                      Name = "WINDOWS".Translate() + "/" + "Switch to chart".Translate() + " " + i,
                                      Action = () =>
                                               {
                                                   // Charts are counted in Windows order at the moment
                                                   // the shortcut fires. With three charts open, Alt+5
                                                   // gives index 4, which is out of range, so nothing
                                                   // happens.
                                                   var windows = this.Windows.OfType<Window_BarChart>().ToList();

                                                   if (index < 0 || index >= windows.Count)
                                                   {
                                                       return;
                                                   }

                                                   ActivateChart(windows[index]);
                                               }
                                  });

            // The Alt default is assigned only when the user has no shortcut for this ID, so
            // custom bindings survive re-registration.
            if (!Program.Shortcuts[id].HasValue())
            {
                Program.Shortcuts[id] = "Alt+" + i;
            }
        }

        foreach (var layout in Layouts)
        {
            Program.Shortcuts.Add(new Shortcuts.Command
                                  {
                                      ID = "Windows/Layouts/" + layout.Key,
                                      Name = "WINDOWS".Translate() + "/" + "Layouts".Translate() + "/" + "Speed".Translate() + "/" + layout.Key,
                                      Action = () =>
                                               {
                                                   // The layout file is read when the command runs, not
                                                   // when it is registered, so later edits to the file
                                                   // are used.
                                                   SetLayout(layout.Value.ReadAllText());
                                               }
                                  });
        }
    }

    /// <summary>
    /// Lists layout files as name-to-path pairs in natural order, so "2" sorts before "10". The
    /// directory is read again on every enumeration.
    /// </summary>
    private IEnumerable<KeyValuePair<string, string>> Layouts
    {
        get
        {
            foreach (var file in Directory.GetFiles(Program.Settings.LayoutsFolder, "*.layout").OrderByNatural(x => x))
            {
                yield return new KeyValuePair<string, string>(file.FileNameWithoutExtention(), file);
            }
        }
    }

    /// <summary>
    /// The last three items of the Layouts drop-down are fixed. Everything in front of them is
    /// removed and rebuilt from the layout files.
    /// </summary>
    private void On_Windows_Layouts_DropDownOpening(object sender, EventArgs e)
    {
        while (menu_Windows_Layouts.DropDownItems.Count > 3)
        {
            menu_Windows_Layouts.DropDownItems.RemoveAt(0);
        }

        foreach (var layout in Layouts)
        {
            var window = new ToolStripMenuItem(layout.Key);
            window.Click += (o, args) =>
                            {
                                SetLayout(layout.Value.ReadAllText());
                            };
            window.ShortcutKeyDisplayString = Program.Shortcuts["Windows/Layouts/" + layout.Key];
            // Each layout is inserted just before the three fixed items, so the files keep their
            // sorted order.
            menu_Windows_Layouts.DropDownItems.Insert(menu_Windows_Layouts.DropDownItems.Count - 3, window);
        }

        // A separator goes in only when at least one layout was added.
        if (menu_Windows_Layouts.DropDownItems.Count > 3)
        {
            menu_Windows_Layouts.DropDownItems.Insert(menu_Windows_Layouts.DropDownItems.Count - 3, new ToolStripSeparator());
        }
    }

    /// <summary>
    /// Saves the current layout under a name the user enters. An empty name does nothing.
    /// </summary>
    private void On_Windows_Layouts_Save(object sender, EventArgs e)
    {
        using (var dialog = new StringDialog { Title = "Enter layout name".Translate() })
        {
            if (dialog.ShowDialog() != DialogResult.OK)
            {
                return;
            }

            if (!dialog.Value.HasValue())
            {
                return;
            }

            // The name is turned into a safe file name with a .layout extension inside the layouts
            // folder. UpdateShortcuts then registers a command for the new file.
            Program.Settings.LayoutsFolder.CombinePath(dialog.Value.ToSafeFileName() + ".layout").WriteAllText(GetLayout());
            UpdateShortcuts();
        }
    }

    /// <summary>
    /// Replaces all windows with the default set inside a LayoutProgress scope.
    /// </summary>
    private void On_Windows_Layouts_Default(object sender, EventArgs e)
    {
        using (new LayoutProgress(this))
        {
            // ToArray takes a snapshot, so the loop does not enumerate Windows while disposing its
            // members.
            foreach (var window in Windows.ToArray())
            {
                window.Dispose();
            }

            ShowDefaultWindows();

            // The simulation, if any, is flagged as modified after the window set changes.
            if (Program.SDI.Simulation != null)
            {
                Program.SDI.Simulation.Modified = true;
            }
        }
    }

    private void On_Windows_Layouts_Manage(object sender, EventArgs e)
    {
        Win.OpenBrowser(Program.Settings.LayoutsFolder);
    }

    /// <summary>
    /// Stacks all bar charts in the first chart's document pane, each docked below that pane.
    /// </summary>
    private void On_Windows_TileHorizontally(object sender, EventArgs e)
    {
        using (new LayoutProgress(this))
        {
            var DockableWindows = Windows.OfType<Window_BarChart>().ToArray();

            if (DockableWindows.Length > 0)
            {
                DockableWindows.First().DockState = DockState.Document;
                var dockPane = DockableWindows.First().Pane;
                var Proportion = 0;

                foreach (var w in DockableWindows.Skip(1))
                    w.Show(dockPane, DockAlignment.Bottom, 1.0 / (DockableWindows.Length - Proportion++));
            }
        }
    }

    /// <summary>
    /// Same as the horizontal tiling, but each chart is docked to the right, so the same shares
    /// split the width.
    /// </summary>
    private void On_Windows_TileVertically(object sender, EventArgs e)
    {
        using (new LayoutProgress(this))
        {
            var DockableWindows = Windows.OfType<Window_BarChart>().ToArray();

            if (DockableWindows.Length > 0)
            {
                DockableWindows.First().DockState = DockState.Document;
                var dockPane = DockableWindows.First().Pane;
                var Proportion = 0;

                foreach (var w in DockableWindows.Skip(1))
                    w.Show(dockPane, DockAlignment.Right, 1.0 / (DockableWindows.Length - Proportion++));
            }
        }
    }
}
