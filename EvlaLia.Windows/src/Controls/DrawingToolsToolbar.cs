/*
 * Builds the chart window's drawing-tools strip: a ToolStrip filled with DrawingToolsButton
 * groups, each holding Command entries whose Actions change the window's drawing tool, cursor,
 * magnet or view settings, or take screenshots. The constructor stores the window, styles the
 * strip, then calls UpdateTools, which builds each group from a property getter and passes it to
 * AddDrawingToolButton to be wired up, put into Items and registered with Program.Shortcuts. Later
 * calls go through Items: Commands and GetCommand search the groups there by command ID,
 * OnShortcut runs what GetCommand finds, and UpdateShortcuts and UpdateUI walk the same groups to
 * refresh them. Nearly every Action reads the Window field when it runs, so that field has to be
 * set before any group is built.
 */
using EvlaLia.Windows.Charts;
using EvlaLia.Windows.Charts.DrawingTools;
using EvlaLia.Windows.Common;
using EvlaLia.Windows.Forms;
using EvlaLia.Windows.Forms.Charts;
using EvlaLia.Windows.Windows;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace EvlaLia.Windows.Controls
{
    public class DrawingToolsToolbar : ToolStrip
    {
        /// <summary>
        /// Owning chart window. Command lambdas read it each time they run rather than copying
        /// values when they are built, so they always act on the window's current chart, MultiChart
        /// settings and order form.
        /// </summary>
        private readonly Window_BarChart Window;

        /// <summary>
        /// Window must be assigned before UpdateTools runs, because UpdateTools wires event
        /// handlers that use it and ends by calling Window.UpdateShortcuts.
        /// </summary>
        public DrawingToolsToolbar(Window_BarChart window)
        {
            Window = window;
            Initialize();
            UpdateTools();
        }

        #region Initialization

        /// <summary>
        /// Sets the strip's layout and look. The icon size scales a 28-pixel base by
        /// Program.Icons.Scale and truncates to int; for example, a scale of 1.25 gives 35 by 35
        /// pixels.
        /// </summary>
        private void Initialize()
        {
            ImageScalingSize = new Size((int)(28 * Program.Icons.Scale), (int)(28 * Program.Icons.Scale));
            AllowMerge = false;
            CanOverflow = false;
            Dock = DockStyle.None;
            Font = new Font("Segoe UI", 9.75f);
            GripMargin = new Padding(0);
            GripStyle = ToolStripGripStyle.Hidden;
            Location = new Point(0, 0);
            Name = "DrawingToolsToolbar";
            ShowItemToolTips = false;
            // An initial size of 26 by 2048 is set first, but AutoSize is turned on in the next
            // line, so the strip can then size itself to its items.
            Size = new Size(26, 2048);
            AutoSize = true;
            Stretch = true;
            TabIndex = 0;
            // Called after all the properties above are set, so the shared style extension runs
            // last.
            this.SetStyle();
        }

        /// <summary>
        /// Readies one group before it joins the strip. It copies the day/night theme flag and
        /// routes DrawingToolSelected so that the selected tool (args.Value) becomes the window's
        /// DrawingTool. It then adds the group to Items, where Commands, GetCommand,
        /// UpdateShortcuts and UpdateUI look for it, and registers the group with
        /// Program.Shortcuts.
        /// </summary>
        private void AddDrawingToolButton(DrawingToolsButton button)
        {
            button.IsLightTheme = Program.Settings.DayOrNightStyle;
            button.DrawingToolSelected += (sender, args) => Window.DrawingTool = args.Value;
            Items.Add(button);
            Program.Shortcuts.Add(button);
        }

        /// <summary>
        /// Adds the twelve groups in the order they appear on the strip. Each getter builds a new
        /// DrawingToolsButton on every read, and Items is not cleared here, so every call appends a
        /// freshly built set of groups to whatever the strip already holds.
        /// </summary>
        public void UpdateTools()
        {
            AddDrawingToolButton(CursorsButton);
            AddDrawingToolButton(RulersButton);
            AddDrawingToolButton(ObjectsButton);
            AddDrawingToolButton(LinesButton);
            AddDrawingToolButton(GannFiboButton);
            AddDrawingToolButton(ShapesButton);
            AddDrawingToolButton(TextsButton);
            AddDrawingToolButton(IconsButton);
            AddDrawingToolButton(MagnetsButton);
            AddDrawingToolButton(UndoRedoButton);
            AddDrawingToolButton(ScreenshotsButton);
            AddDrawingToolButton(ViewButton);
            // Called only after every group has been added to Items and registered with
            // Program.Shortcuts.
            Window.UpdateShortcuts();
        }

        #endregion Initialization

        #region Buttons

        /// <summary>
        /// Every getter in this region returns a new group each time it is read. The group ID and
        /// each command ID are the keys that GetCommand and Program.Shortcuts work with. Each
        /// cursor command first sets the window's drawing tool to null and then stores the chosen
        /// cursor type in the multi-chart settings.
        /// </summary>
        private DrawingToolsButton CursorsButton
        {
            get
            {
                var buttons = new DrawingToolsButton { ID = "Cursors" };
                buttons.Add(new DrawingToolsButton.Command
                {
                    ID = "Arrow",
                    Icon = "cursor",
                    Title = EvlaLia.Extentions.Translate("Arrow"),
                    Action = () =>
                    {
                        Window.DrawingTool = null;
                        Window.MultiChart.Settings.Cursor = ChartSettings.CursorTypes.Arrow;
                    }
                });
                buttons.Add(new DrawingToolsButton.Command
                {
                    ID = "ArrowAxis",
                    Icon = "cursor",
                    Title = EvlaLia.Extentions.Translate("Arrow+Axis"),
                    Action = () =>
                    {
                        Window.DrawingTool = null;
                        Window.MultiChart.Settings.Cursor = ChartSettings.CursorTypes.ArrowAxis;
                    }
                });
                buttons.Add(new DrawingToolsButton.Command
                {
                    ID = "Cross",
                    Icon = "cross",
                    Title = EvlaLia.Extentions.Translate("Cross"),
                    Action = () =>
                    {
                        Window.DrawingTool = null;
                        Window.MultiChart.Settings.Cursor = ChartSettings.CursorTypes.Cross;
                    }
                });
                return buttons;
            }
        }

        /// <summary>
        /// The ruler takes the volume from the window's new-order form when the command runs, not
        /// when the group is built, so later edits to that form carry over. The alert tool is
        /// created with no setup.
        /// </summary>
        private DrawingToolsButton RulersButton
        {
            get
            {
                var buttons = new DrawingToolsButton { ID = "Rulers" };
                buttons.Add(new DrawingToolsButton.Command
                {
                    ID = "Ruler",
                    Icon = "ruler",
                    Title = EvlaLia.Extentions.Translate("Ruler"),
                    Action = () => { Window.DrawingTool = new DrawingTool_Ruler { OrderVolume = Window.NewOrderForm.Volume }; }
                });
                buttons.Add(new DrawingToolsButton.Command
                {
                    ID = "Alert",
                    Icon = "alert",
                    Title = EvlaLia.Extentions.Translate("Alert"),
                    Action = () => { Window.DrawingTool = new DrawingTool_Alert(); }
                });
                return buttons;
            }
        }

        /// <summary>
        /// Mixes a generic Add&lt;T&gt; entry, which only needs an icon and a title to create a
        /// DrawingTool_Selection, with plain commands. Each removal does nothing unless the user
        /// confirms the dialog. When drawing tools are removed, ActiveDrawingTool is also set to
        /// null, and the chart is invalidated so it repaints without the removed items.
        /// </summary>
        private DrawingToolsButton ObjectsButton
        {
            get
            {
                var buttons = new DrawingToolsButton { ID = "Objects" };
                buttons.Add<DrawingTool_Selection>("select", EvlaLia.Extentions.Translate("Select"));
                buttons.Add(new DrawingToolsButton.Command
                {
                    ID = "Objects",
                    Icon = "objects",
                    Title = EvlaLia.Extentions.Translate("Objects"),
                    Action = () => Window.OnObjects(this, new EventArgs())
                });
                buttons.Add(new DrawingToolsButton.Command
                {
                    ID = "RemoveDrawingTools",
                    Icon = "trash",
                    Title = EvlaLia.Extentions.Translate("Remove Drawing Tools"),
                    Action = () =>
                    {
                        if (Win.ConfirmDialog(EvlaLia.Extentions.Translate("Remove all drawing tools?")))
                        {
                            Window.MultiChart.RemoveAllDrawingTools();
                            Window.MultiChart.ActiveDrawingTool = null;
                            Window.Chart.Invalidate();
                        }
                    }
                });
                // Removes indicators only. It leaves drawing tools and ActiveDrawingTool
                // untouched.
                buttons.Add(new DrawingToolsButton.Command
                {
                    ID = "RemoveIndicators",
                    Icon = "trash",
                    Title = EvlaLia.Extentions.Translate("Remove Indicators"),
                    Action = () =>
                    {
                        if (Win.ConfirmDialog(EvlaLia.Extentions.Translate("Remove all indicators?")))
                        {
                            Window.MultiChart.RemoveAllIndicators();
                            Window.Chart.Invalidate();
                        }
                    }
                });
                // In WinForms item text a single & marks a mnemonic, so && is needed to show one
                // ampersand.
                buttons.Add(new DrawingToolsButton.Command
                {
                    ID = "RemoveDrawingToolsAndIndicators",
                    Icon = "trash",
                    Title = EvlaLia.Extentions.Translate("Remove Drawing Tools && Indicators"),
                    Action = () =>
                    {
                        if (Win.ConfirmDialog(EvlaLia.Extentions.Translate("Remove all drawing tools and indicators?")))
                        {
                            // Clears drawing tools and the active tool, then indicators, and
                            // invalidates only once for both removals.
                            Window.MultiChart.RemoveAllDrawingTools();
                            Window.MultiChart.ActiveDrawingTool = null;
                            Window.MultiChart.RemoveAllIndicators();
                            Window.Chart.Invalidate();
                        }
                    }
                });
                return buttons;
            }
        }

        /// <summary>
        /// The first three entries all create DrawingTool_TrendLine and differ only in the setup
        /// lambda that sets the end styles. Dot and Dot give a plain segment, Dot and Ray a ray,
        /// and Ray and Ray a line extended both ways. The extra string argument ("Ray" from nameof,
        /// and "Extended") is passed only to the second and third entries, where the tool type
        /// repeats. The remaining entries each use a distinct tool type with no setup.
        /// </summary>
        private DrawingToolsButton LinesButton
        {
            get
            {
                var buttons = new DrawingToolsButton { ID = "TrendLines" };
                buttons.Add<DrawingTool_TrendLine>("line", EvlaLia.Extentions.Translate("Trend Line"), line =>
                {
                    line.LeftEnd = LineEnds.Dot;
                    line.RightEnd = LineEnds.Dot;
                }); 
                buttons.Add<DrawingTool_TrendLine>("trend_line", EvlaLia.Extentions.Translate("Ray"), line =>
                {
                    line.LeftEnd = LineEnds.Dot;
                    line.RightEnd = LineEnds.Ray;
                }, nameof(LineEnds.Ray));
                buttons.Add<DrawingTool_TrendLine>("extended_line", EvlaLia.Extentions.Translate("Extended"), line =>
                {
                    line.LeftEnd = LineEnds.Ray;
                    line.RightEnd = LineEnds.Ray;
                }, "Extended");
                buttons.Add<DrawingTool_HorizontalLine>("horizontal_line", EvlaLia.Extentions.Translate("Horizontal Line")); 
                buttons.Add<DrawingTool_HorizontalRay>("horizontal_ray", EvlaLia.Extentions.Translate("Horizontal Ray")); 
                buttons.Add<DrawingTool_VerticalLine>("vertical_line", EvlaLia.Extentions.Translate("Vertical Line")); 
                buttons.Add<DrawingTool_CrossLine>("cross_line", EvlaLia.Extentions.Translate("Cross Line"));  
                buttons.Add<DrawingTool_Channel>("parallel_channel", EvlaLia.Extentions.Translate("Parallel Channel")); 
                return buttons;
            }
        }

        /// <summary>
        /// Each entry pairs an icon name with a translated title and creates its tool type with no
        /// extra setup.
        /// </summary>
        private DrawingToolsButton GannFiboButton
        {
            get
            {
                var buttons = new DrawingToolsButton { ID = "GannFibo" };
                buttons.Add<DrawingTool_Pitchfork>("pitchfork", EvlaLia.Extentions.Translate("Pitchfork")); 
                buttons.Add<DrawingTool_FibonacciChannel>("fib_channel", EvlaLia.Extentions.Translate("Fibonacci Channel")); 
                buttons.Add<DrawingTool_FibonacciRetracement>("fib_retracement", EvlaLia.Extentions.Translate("Fibonacci Retracement")); 
                buttons.Add<DrawingTool_FibonacciExtensions>("fib_extension", EvlaLia.Extentions.Translate("Fibonacci Extension")); 
                return buttons;
            }
        }

        /// <summary>
        /// Same pattern as the Gann/Fibonacci group, with three shape tools.
        /// </summary>
        private DrawingToolsButton ShapesButton
        {
            get
            {
                var buttons = new DrawingToolsButton { ID = "Shapes" };
                buttons.Add<DrawingTool_Rectangle>("rectangle", EvlaLia.Extentions.Translate("Rectangle")); 
                buttons.Add<DrawingTool_Triangle>("triangle", EvlaLia.Extentions.Translate("Triangle")); 
                buttons.Add<DrawingTool_Circle>("circle", EvlaLia.Extentions.Translate("Circle")); 
                return buttons;
            }
        }

        /// <summary>
        /// A group with a single entry. It still goes through AddDrawingToolButton like the larger
        /// groups.
        /// </summary>
        private DrawingToolsButton TextsButton
        {
            get
            {
                var buttons = new DrawingToolsButton { ID = "Texts" };
                buttons.Add<DrawingTool_Text>("text", EvlaLia.Extentions.Translate("Text")); 
                return buttons;
            }
        }

        /// <summary>
        /// Another single-entry group. Its icon name "fonticon" differs from the "Icon" title.
        /// </summary>
        private DrawingToolsButton IconsButton
        {
            get
            {
                var buttons = new DrawingToolsButton { ID = "Icons" };
                buttons.Add<DrawingTool_Icon>("fonticon", EvlaLia.Extentions.Translate("Icon")); 
                return buttons;
            }
        }

        /// <summary>
        /// The magnet commands write the application-wide Program.Settings.Magnet rather than a
        /// per-chart setting. Each one also records itself as the recent command of the "Magnets"
        /// group, using the same group ID and command ID strings declared here, so those strings
        /// must be kept in step.
        /// </summary>
        private DrawingToolsButton MagnetsButton
        {
            get
            {
                var buttons = new DrawingToolsButton { ID = "Magnets" };
                buttons.Add(new DrawingToolsButton.Command
                {
                    ID = "MagnetStrong",
                    Icon = "magnet_strong",
                    Title = EvlaLia.Extentions.Translate("Strong Magnet"),
                    Action = () =>
                    {
                        Program.Settings.Magnet = Program.Settings.StrongMagnet;
                        Program.Settings.SetRecentDrawingCommand("Magnets", "MagnetStrong");
                    }
                });
                buttons.Add(new DrawingToolsButton.Command
                {
                    ID = "MagnetWeak",
                    Icon = "magnet_weak",
                    Title = EvlaLia.Extentions.Translate("Weak Magnet"),
                    Action = () =>
                    {
                        Program.Settings.Magnet = Program.Settings.WeakMagnet;
                        Program.Settings.SetRecentDrawingCommand("Magnets", "MagnetWeak");
                    }
                });
                buttons.Add(new DrawingToolsButton.Command
                {
                    ID = "MagnetOff",
                    Icon = "magnet_off",
                    Title = EvlaLia.Extentions.Translate("Magnet Off"),
                    Action = () =>
                    {
                        // Zero turns the magnet off; the strong and weak commands take their
                        // levels from StrongMagnet and WeakMagnet in settings.
                        Program.Settings.Magnet = 0;
                        Program.Settings.SetRecentDrawingCommand("Magnets", "MagnetOff");
                    }
                });
                return buttons;
            }
        }

        /// <summary>
        /// Undo and Redo act on the multi-chart's drawing-tool history only when DrawingTools is
        /// not null, but they repaint in either case. Invalidate marks the chart for repaint, and
        /// Update then forces that paint to happen at once instead of waiting for the message
        /// queue.
        /// </summary>
        private DrawingToolsButton UndoRedoButton
        {
            get
            {
                var buttons = new DrawingToolsButton { ID = "UndoRedo" };
                buttons.Add(new DrawingToolsButton.Command
                {
                    ID = "Undo",
                    Icon = "undo",
                    Title = EvlaLia.Extentions.Translate("Undo"),
                    Action = () =>
                    {
                        if (Window.MultiChart.DrawingTools != null)
                        {
                            Window.MultiChart.DrawingTools.UndoRedo.Undo();
                        }

                        Window.Chart.Invalidate();
                        Window.Chart.Update();
                    }
                });
                buttons.Add(new DrawingToolsButton.Command
                {
                    ID = "Redo",
                    Icon = "redo",
                    Title = EvlaLia.Extentions.Translate("Redo"),
                    CanBeActive = false,
                    Action = () =>
                    {
                        if (Window.MultiChart.DrawingTools != null)
                        {
                            Window.MultiChart.DrawingTools.UndoRedo.Redo();
                        }

                        Window.Chart.Invalidate();
                        Window.Chart.Update();
                    }
                });
                // Passes the method itself, not a list of its results, so the reopen entries are
                // produced from settings whenever the group invokes it.
                buttons.ExtraCommands = RecentlyClosedChartsCommands;
                return buttons;
            }
        }

        /// <summary>
        /// Lazily yields one Reopen command for each name in Program.Settings.RecentlyClosedCharts,
        /// in that order, and yields nothing if the list is empty. All these commands share the ID
        /// "Reopen", and each one opts out of shortcuts. Each lambda captures its own loop
        /// variable, because since C# 5 a foreach variable is fresh on every iteration. The action
        /// splits the name on "." and uses the first piece as the quotes key. It opens that bar
        /// chart, then assigns the state saved under the full name.
        /// </summary>
        private IEnumerable<DrawingToolsButton.Command> RecentlyClosedChartsCommands()
        {
            foreach (var name in Program.Settings.RecentlyClosedCharts)
            {
                yield return new DrawingToolsButton.Command()
                {
                    ID = "Reopen",
                    Icon = "reopen",
                    Title = EvlaLia.Extentions.Translate("Reopen") + " " + name,
                    CanBeActive = false,
                    CanHaveShortcuts = false,
                    Action = () => Program.DataManager.ActiveQuotesDataSet.Quotes[name.SplitWithoutEmptyEntries(".").FirstOrDefault()].ShowBarChart(true, false, false).State = Program.Settings.GetRecentlyClosedChart(name),
                }; 
            }
        }

        /// <summary>
        /// Each action renders a new bitmap of the chart, and the using declaration disposes it
        /// once the copy or save is done.
        /// </summary>
        private DrawingToolsButton ScreenshotsButton
        {
            get
            {
                var buttons = new DrawingToolsButton { ID = "Screenshots" };
                buttons.Add(new DrawingToolsButton.Command
                {
                    ID = "ScreenshotToClipboard",
                    Icon = "screenshot_copy",
                    Title = EvlaLia.Extentions.Translate("Copy Screenshot"),
                    Action = () =>
                    {
                        using var bitmap = Window.Chart.Bitmap();
                        Clipboard.SetImage(bitmap);
                    }
                });
                buttons.Add(new DrawingToolsButton.Command
                {
                    ID = "ScreenshotToFile",
                    Icon = "screenshot_file",
                    Title = EvlaLia.Extentions.Translate("Save Screenshot"),
                    Action = () =>
                    {
                        // The suggested file name is the current time formatted with "-" as the
                        // separator, followed by ".png".
                        var fileName = Win.SaveFileDialog(
                            EvlaLia.Extentions.Translate("Save a Screenshot"),
                            Format.ToDateTimeString(DateTime.Now, "-") + ".png",
                            ".png",
                            "Image Files (*.png)|*.png|All Files (*.*)|*.*");

                        // If the dialog returns no name, for example when it is cancelled, nothing
                        // is rendered or saved.
                        if (fileName.HasValue())
                        {
                            using var bitmap = Window.Chart.Bitmap();
                            bitmap.Save(fileName);
                        }
                    }
                });
                buttons.Add(new DrawingToolsButton.Command
                {
                    ID = "ScreenshotToFolder",
                    Icon = "screenshot_folder",
                    Title = EvlaLia.Extentions.Translate("Save Screenshot to a Folder"),
                    Action = () =>
                    {
                        // The folder dialog appears only when no folder is stored or the stored
                        // folder no longer exists. Cancelling it returns without saving anything
                        // and leaves the setting unchanged. Choosing OK stores the path, so later
                        // saves skip the dialog.
                        if (!Program.Settings.ScreenshotsFolder.HasValue() || !Program.Settings.ScreenshotsFolder.DirectoryExists())
                        {
                            using var folderBrowserDialog = new FolderBrowserDialog();
                            folderBrowserDialog.Description = EvlaLia.Extentions.Translate("Select a folder for screenshots");
                            folderBrowserDialog.ShowNewFolderButton = true;
                            if (folderBrowserDialog.ShowDialog() != DialogResult.OK)
                            {
                                return;
                            }

                            Program.Settings.ScreenshotsFolder = folderBrowserDialog.SelectedPath;
                        }

                        using var bitmap = Window.Chart.Bitmap();
                        // Uses the same time-based file name as the Save dialog's default, placed
                        // inside the stored folder.
                        bitmap.Save(Program.Settings.ScreenshotsFolder.CombinePath(Format.ToDateTimeString(DateTime.Now, "-") + ".png"));
                    }
                });
                return buttons;
            }
        }

        /// <summary>
        /// This group has a fixed DefaultIcon. Most entries are toggles: the Checked delegate reads
        /// the current setting each time it is called, and the Action flips that setting and
        /// repaints at once. The two order entries work differently and open a timeframes dialog
        /// instead.
        /// </summary>
        private DrawingToolsButton ViewButton
        {
            get
            {
                var buttons = new DrawingToolsButton { ID = "View", DefaultIcon = "view" };
                buttons.Add(new DrawingToolsButton.Command
                {
                    ID = "Bid",
                    Title = EvlaLia.Extentions.Translate("Bid"),
                    Checked = () => Window.MultiChart.Settings.ShowBid,
                    Action = () =>
                    {
                        Window.MultiChart.Settings.ShowBid = !Window.MultiChart.Settings.ShowBid;
                        Window.Chart.Invalidate();
                        Window.Chart.Update();
                    }
                });
                buttons.Add(new DrawingToolsButton.Command
                {
                    ID = "Ask",
                    Title = EvlaLia.Extentions.Translate("Ask"),
                    Checked = () => Window.MultiChart.Settings.ShowAsk,
                    Action = () =>
                    {
                        Window.MultiChart.Settings.ShowAsk = !Window.MultiChart.Settings.ShowAsk;
                        Window.Chart.Invalidate();
                        Window.Chart.Update();
                    }
                });
                buttons.Add(new DrawingToolsButton.Command
                {
                    ID = "Grid",
                    Title = EvlaLia.Extentions.Translate("Grid"),
                    Checked = () => Window.MultiChart.Settings.ShowGrid,
                    Action = () =>
                    {
                        Window.MultiChart.Settings.ShowGrid = !Window.MultiChart.Settings.ShowGrid;
                        Window.Chart.Invalidate();
                        Window.Chart.Update();
                    }
                });
                buttons.Add(new DrawingToolsButton.Command
                {
                    ID = "PeriodSeparators",
                    Title = EvlaLia.Extentions.Translate("Period Separators"),
                    Checked = () => Window.MultiChart.Settings.ShowPeriodSeparators,
                    Action = () =>
                    {
                        Window.MultiChart.Settings.ShowPeriodSeparators = !Window.MultiChart.Settings.ShowPeriodSeparators;
                        Window.Chart.Invalidate();
                        Window.Chart.Update();
                    }
                });
                buttons.Add(new DrawingToolsButton.Command
                {
                    ID = "MarketHours",
                    Title = EvlaLia.Extentions.Translate("Market Hours"),
                    Checked = () => Window.MultiChart.Settings.ShowMarketHours,
                    Action = () =>
                    {
                        Window.MultiChart.Settings.ShowMarketHours = !Window.MultiChart.Settings.ShowMarketHours;
                        Window.Chart.Invalidate();
                        Window.Chart.Update();
                    }
                });
                // Its title is computed each time from the stored timeframes, with "*" as the
                // DefaultValue fallback text. The dialog starts from the stored value. Only OK
                // writes the edited timeframes back and repaints; any other result returns with
                // settings unchanged.
                buttons.Add(new DrawingToolsButton.Command
                {
                    ID = "OrderTriangles",
                    DynamicTitle = () => EvlaLia.Extentions.Translate("Show Order Triangles") + ": " + Program.Settings.ShowOrderTriangles.DefaultValue("*"),
                    Icon = "blank",
                    Action = () =>
                    {
                        using var dialog = new TimeframesDialog();
                        dialog.Quotes = Program.DataManager.ActiveQuotesDataSet.Quotes;
                        dialog.Title = EvlaLia.Extentions.Translate("Show Order Triangles");
                        dialog.Timeframes = Program.Settings.ShowOrderTriangles;
                        if (dialog.ShowDialog() != DialogResult.OK)
                        {
                            return;
                        }

                        Program.Settings.ShowOrderTriangles = dialog.Timeframes;
                        Window.Chart.Invalidate();
                        Window.Chart.Update();
                    }
                });
                // Same flow as the order-triangles entry, applied to ShowOrderLines.
                buttons.Add(new DrawingToolsButton.Command
                {
                    ID = "OrderLines",
                    DynamicTitle = () => EvlaLia.Extentions.Translate("Show Order Lines") + ": " + Program.Settings.ShowOrderLines.DefaultValue("*"),
                    Icon = "blank",
                    Action = () =>
                    {
                        using var dialog = new TimeframesDialog();
                        dialog.Quotes = Program.DataManager.ActiveQuotesDataSet.Quotes;
                        dialog.Title = EvlaLia.Extentions.Translate("Show Order Lines");
                        dialog.Timeframes = Program.Settings.ShowOrderLines;
                        if (dialog.ShowDialog() != DialogResult.OK)
                        {
                            return;
                        }

                        Program.Settings.ShowOrderLines = dialog.Timeframes;
                        Window.Chart.Invalidate();
                        Window.Chart.Update();
                    }
                });
                buttons.Add(new DrawingToolsButton.Command
                {
                    ID = "Legend",
                    Title = EvlaLia.Extentions.Translate("Legend"),
                    Checked = () => Window.MultiChart.Settings.ShowLegend,
                    Action = () =>
                    {
                        Window.MultiChart.Settings.ShowLegend = !Window.MultiChart.Settings.ShowLegend;
                        Window.Chart.Invalidate();
                        Window.Chart.Update();
                    }
                });
                // This ID contains a space, unlike the others, and GetCommand and
                // Program.Shortcuts must be given exactly "Bar Legend".
                buttons.Add(new DrawingToolsButton.Command
                {
                    ID = "Bar Legend",
                    Title = EvlaLia.Extentions.Translate("Bar Legend"),
                    Checked = () => Window.MultiChart.Settings.ShowBarLegend,
                    Action = () =>
                    {
                        Window.MultiChart.Settings.ShowBarLegend = !Window.MultiChart.Settings.ShowBarLegend;
                        Window.Chart.Invalidate();
                        Window.Chart.Update();
                    }
                });
                return buttons;
            }
        }

        #endregion Buttons

        /// <summary>
        /// Does the same as the Ruler command's action, but in event-handler form, so it can be
        /// attached to a WinForms event directly.
        /// </summary>
        public void On_Draw_Ruler(object sender, EventArgs e)
        {
            Window.DrawingTool = new DrawingTool_Ruler { OrderVolume = Window.NewOrderForm.Volume };
        }

        /// <summary>
        /// Puts each command's shortcut text on its item by looking up Program.Shortcuts with the
        /// command's ID. It covers only DrawingToolsButton items and reads each group's Commands as
        /// they are at the time of the call.
        /// </summary>
        public void UpdateShortcuts()
        {
            foreach (DrawingToolsButton button in Items.OfType<DrawingToolsButton>())
            {
                foreach (var command in button.Commands)
                {
                    command.Item.ShortcutKeyDisplayString = Program.Shortcuts[command.ID];
                }
            }
        }

        /// <summary>
        /// Flattens every group's Commands into one lazy sequence in toolbar order. Items is read
        /// only when the sequence is enumerated, not when this property is read.
        /// </summary>
        public IEnumerable<DrawingToolsButton.Command> Commands
        {
            get
            {
                foreach (DrawingToolsButton buttons in Items.OfType<DrawingToolsButton>())
                {
                    foreach (var command in buttons.Commands)
                    {
                        yield return command;
                    }
                }
            }
        }

        /// <summary>
        /// Searches the groups in toolbar order and returns the first command whose ID equals id
        /// under string ==, which is ordinal and case-sensitive. It returns null when nothing
        /// matches. When two commands share an ID, the earlier group wins.
        /// </summary>
        public DrawingToolsButton.Command GetCommand(string id)
        {
            foreach (DrawingToolsButton button in Items.OfType<DrawingToolsButton>())
            {
                var command = button.Commands.FirstOrDefault(x => x.ID == id);
                if (command != null)
                {
                    return command;
                }
            }
            return null;
        }

        /// <summary>
        /// Unknown IDs are ignored silently. A command that is found runs its Action delegate
        /// directly, without any button click.
        /// </summary>
        public void OnShortcut(string commandID)
        {
            var command = GetCommand(commandID);
            if (command != null)
            {
                command.Action();
            }
        }

        /// <summary>
        /// Hands the refresh to each group, covering only the DrawingToolsButton items in Items.
        /// </summary>
        public void UpdateUI()
        {
            foreach (DrawingToolsButton button in Items.OfType<DrawingToolsButton>())
            {
                button.UpdateUI();
            }
        }
    }
}
