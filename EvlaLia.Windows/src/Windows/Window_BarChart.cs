/*
 * Runs one dockable chart window. It builds a ChartControl around a MultiChart whose first chart
 * shows prices, then wires toolbars, context menus and zoom sliders so user actions change that
 * MultiChart's ticker, timeframe, chart type, indicators, experts, drawing tools and orders. Most
 * changes end in UpdateChart, which hands the current Simulation to the MultiChart, refreshes it
 * (optionally reloading its data) and invalidates the control. UpdateUI polls alerts, import
 * progress and zoom state, and limits its own chart refreshes to one per 500 ms. Mouse handlers
 * store the clicked time, price, indicator, sub-chart, drawing tool and timeframe in fields that
 * the menu handlers read later, so those handlers act on the last mouse-down. The whole layout
 * round-trips through the versioned Base64 State string, which is used for cloning and for the
 * recently-closed list; templates go through ChartTemplate files instead.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Windows.Forms;
using EvlaLia.Collections;
using EvlaLia.Data.Quotes;
using EvlaLia.Data.Quotes.Timeframes;
using EvlaLia.Data.Simulations;
using EvlaLia.Data.Simulations.Accounts;
using EvlaLia.Reflection;
using EvlaLia.Streams.Readers;
using EvlaLia.Streams.Writers;
using EvlaLia.Windows.Charts;
using EvlaLia.Windows.Charts.DrawingTools;
using EvlaLia.Windows.Charts.Experts;
using EvlaLia.Windows.Charts.Helpers;
using EvlaLia.Windows.Charts.Indicators;
using EvlaLia.Windows.Charts.Indicators.Custom;
using EvlaLia.Windows.Charts.Types;
using EvlaLia.Windows.Common;
using EvlaLia.Windows.Controls;
using EvlaLia.Windows.Converter.MQL;
using EvlaLia.Windows.Editors;
using EvlaLia.Windows.Editors.Validators;
using EvlaLia.Windows.Forms;
using EvlaLia.Windows.Forms.Charts;
using EvlaLia.Windows.Forms.Dialogs;
using EvlaLia.Windows.Forms.Experts;
using EvlaLia.Windows.Forms.Orders;

namespace EvlaLia.Windows.Windows
{
    [Window("BarChart", SingleInstance = false)]
    // ReSharper disable once InconsistentNaming
    public class Window_BarChart : Window
    {
        #region Variables

        /// <summary>
        /// Assigned only when Program.IsRunning is true; otherwise the constructor returns first
        /// and this readonly field stays null, as do the two toolbar fields below. MultiChart,
        /// MainChart and most handlers read through it, so they need a running program.
        /// </summary>
        public readonly ChartControl Chart;
        /// <summary>
        /// Backing field for Simulation; the setter refreshes dependants after every assignment,
        /// including a repeated or null one.
        /// </summary>
        private Simulation _simulation;

        /// <summary>
        /// Filled by On_Chart_MouseDown from the cursor position when a mouse button goes down.
        /// Rewind, the order menu items and ShowOrderWindow read these values, so they reflect the
        /// last click, not the current cursor.
        /// </summary>
        private DateTime ClickedDateTime;
        private double ClickedPrice;
        /// <summary>
        /// The indicator, indicator sub-chart and drawing tool hit by the last mouse-down; any of
        /// them may be null. The indicator and sub-chart menu handlers act on these.
        /// </summary>
        private Indicator ClickedIndicator;
        private Chart ClickedIndicatorChart;
        private DrawingTool ClickedDrawingTool;

        /// <summary>
        /// A null _ticker makes the Ticker getter fall back to the active data set's EURUSD quotes.
        /// _timeframe is filled lazily with M1 by the Timeframe getter.
        /// </summary>
        private Ticker _ticker;
        private Timeframe _timeframe;
        /// <summary>
        /// The timeframe whose toolbar button was last right-clicked; OnDeleteTimeframe deletes it.
        /// It is cleared at the start of every right-click, so a click that finds no timeframe
        /// leaves nothing to delete.
        /// </summary>
        private Timeframe ContextMenuTimeframe;

        /// <summary>
        /// Docked in the left tool-strip panel; its visibility follows
        /// MultiChart.Settings.ShowDrawingToolbar. The favorites toolbar below sits in the right
        /// panel and follows ShowFavoritesToolbar.
        /// </summary>
        public readonly DrawingToolsToolbar DrawingToolsToolbar;
        private readonly FavoritesToolbar FavoritesToolbar;

        /// <summary>
        /// Created on first use by the NewOrderForm property and then reused for every order type.
        /// </summary>
        private NewOrderForm _newOrderForm;

        /// <summary>
        /// When true at load time, ChartWindow_Load applies the template named by
        /// Program.Settings.RecentTemplate.
        /// </summary>
        public bool ShouldLoadTemplate;

        /// <summary>
        /// Key/value pairs read from the trailing section of a restored State. A version 7 state
        /// written by this class has a zero count there, so it adds none; older states may add
        /// some.
        /// </summary>
        public List<KeyValuePair<string, string>> OldTools = new List<KeyValuePair<string, string>>();

        #endregion

        #region Construction

        /// <summary>
        /// Order matters: InitializeComponent creates every designer control before styles are
        /// applied, and the chart, events and toolbars are created only afterwards and only when
        /// the program is running.
        /// </summary>
        public Window_BarChart()
        {
            InitializeComponent();

            // Set styles
            typesMenu.SetStyle();

            toolbar_Top.Translate();
            toolbar_Top.SetStyle();

            drawingToolToolbar.SetStyle();

            zoomHorizontalBar.SetStyle();
            zoomVerticalBar.SetStyle();

            indicatorsMenu.SetStyle();
            indicatorMenu.SetStyle();
            indicatorWindowMenu.SetStyle();
            timeframeMenu.SetStyle();

            SetStyle(ControlStyles.SupportsTransparentBackColor, true);
            // Change Background
            BackColor = Color.White;

            toolStripContainer.SetStyle();

            // The constructor stops here when Program.IsRunning is false. In that case no
            // ChartControl, mouse handlers, toolbars or icons are set up.
            if (!Program.IsRunning)
                return;

            // Set DPI
            toolbar_Top.SetDPI();
            typesMenu.SetDPI();
            indicatorsMenu.SetDPI();
            indicatorMenu.SetDPI();
            contextMenu.SetDPI();
            drawingToolToolbar.SetDPI();
            indicatorWindowMenu.SetDPI();
            timeframeMenu.SetDPI();
            drawingToolToolbar.SetDPI();

            // Create chart
            Chart = new ChartControl(new MultiChart
            {
                Rect = ClientRectangle,
                Timeframe = Timeframe.M1,
            })
            {
                Dock = DockStyle.Fill,
            };

            // Add chart
            Chart.Add(new Chart
            {
                Rect = new Rectangle(ClientRectangle.Left, ClientRectangle.Top, ClientRectangle.Width, ClientRectangle.Height),
            });
            // Gives the first chart a shifter helper. The State setter and OldLoad add another one
            // after reloading the first chart.
            MultiChart.FirstChart.Helpers.Add(new Helper_Shifter());

            // The mouse-down handler records the click context and opens the context menus; see
            // On_Chart_MouseDown.
            Chart.MouseDown += On_Chart_MouseDown;

            // A middle click either cancels drawing or starts the ruler tool. Left and right
            // buttons are handled by the mouse-down handler instead.
            Chart.MouseClick += (sender, args) =>
            {
                if (args.Button == MouseButtons.Middle)
                {
                    // If a drawing tool is being placed, the middle click only cancels it, through
                    // the DrawingTool setter.
                    if (DrawingTool != null)
                    {
                        DrawingTool = null;
                        return;
                    }
                    // One-shot 100 ms timer: the tick disposes the timer before doing its work, so
                    // the ruler is started once. It then sends a synthetic mouse move at the click
                    // point and forces an immediate repaint.
                    var timer = new Timer() { Interval = 100 };
                    timer.Tick += (o, eventArgs) =>
                    {
                        timer.Dispose();
                        DrawingToolsToolbar?.On_Draw_Ruler(this, new EventArgs());
                        Chart.OnMouseMove(this, new MouseEventArgs(args.Button, args.Clicks, args.X, args.Y, args.Delta));
                        Chart.Invalidate(true);
                        Chart.Update();
                    };
                    timer.Enabled = true;
                }
            };

            // Binds the small floating clone/delete toolbar to the same MultiChart. UpdateUI later
            // sets its Tool to the selected drawing tool.
            drawingToolToolbar.MultiChart = MultiChart;

            // Add chart container
            toolStripContainer.ContentPanel.Controls.Add(Chart);

            // Close Confirmation
            Closing += (sender, args) =>
            {
                // Closing is never cancelled by this handler.
                args.Cancel = false;
            };

            // Updates raised by the chart control flow back through UpdateChart, which pushes the
            // Simulation into the MultiChart and invalidates it.
            Chart.Updated += (sender, args) => { UpdateChart(); };

            zoomHorizontalBar.BackgroundChartControl = Chart;
            zoomVerticalBar.BackgroundChartControl = Chart;

            // On close, OnClosed stores this window's State in the recently-closed list.
            Closed += OnClosed;

            // Both toolbars take the window itself. They are added to the container's side panels,
            // so they dock to the left and right of the chart area.
            DrawingToolsToolbar = new DrawingToolsToolbar(this);
            toolStripContainer.LeftToolStripPanel.Controls.Add(DrawingToolsToolbar);
            FavoritesToolbar = new FavoritesToolbar(this);
            toolStripContainer.RightToolStripPanel.Controls.Add(FavoritesToolbar);

            // Set icons
            toolbar_Templates_Manage.Image = Program.Icons["Folder"];
            // Images come from Program.Icons by key; chained assignments give the toolbar button
            // and its matching menu item the same image.
            toolbar_Templates_Save.Image = Program.Icons["Save"];
            deleteSelectedToolButton.Image = Program.Icons["Delete"];
            menu_Indicator_Delete.Image = Program.Icons["Delete"];
            menu_IndicatorChart_DeleteWindowMenuItem.Image = Program.Icons["Delete"];
            deleteTimeFrameToolStripMenuItem.Image = Program.Icons["Delete"];
            menu_Rewind.Image = Program.Icons["ReplayMode"];
            menu_Indicator_Reset.Image = Program.Icons["Undo"];
            renameChartToolStripMenuItem.Image = Program.Icons["Edit"];
            renameWindowToolStripMenuItem.Image = Program.Icons["Edit"];
            menu_RewindToStart.Image = Program.Icons["Beginning"];
            menu_Indicator_Properties.Image = Program.Icons["Menu"];
            propertiesToolStripMenuItem.Image = Program.Icons["Menu"];
            menu_Indicator_Reload.Image = Program.Icons["Updates"];
            cloneSelectedToolButton.Image = menu_CloneChart.Image = Program.Icons["Copy"];
            menu_Indicator_Lock.Image = Program.Icons["Lock"];
            menu_Indicator_EditSource.Image = Program.Icons["Code"];
            toolbar_NewOrder.Image = menu_NewOrder.Image = Program.Icons["NewOrder"];
            newTimeframeToolStripMenuItem.Image = toolbar_NewTimeframeButton.Image = Program.Icons["NewTimeFrame"];
            toolbar_Indicators.Image = Program.Icons["Indicators"];
            toolbar_Type.Image = Program.Icons["Charts"];
            menu_BuyLimit.Image = Program.Icons["BuyLimit"];
            menu_SellLimit.Image = Program.Icons["SellLimit"];
            menu_BuyStop.Image = Program.Icons["BuyStop"];
            menu_SellStop.Image = Program.Icons["SellStop"];
            menu_Objects.Image = Program.Icons["Objects"];
            toolbar_Experts.Image = Program.Icons["Expert"];
            menu_Indicators.Image = Program.Icons["Indicators"];
            menu_Experts.Image = Program.Icons["Expert"];
        }

        #endregion

        #region Methods

        #region Parameters

        /// <summary>
        /// Every assignment triggers OnSimulationUpdated, which refreshes the chart, the new-order
        /// form and any open order editors.
        /// </summary>
        public override Simulation Simulation
        {
            get { return _simulation; }
            set
            {
                _simulation = value;
                OnSimulationUpdated();
            }
        }

        /// <summary>
        /// Both properties read through Chart, so they need the chart control to exist; MainChart
        /// is the ChartControl's own MainChart, while most code here uses MultiChart.FirstChart.
        /// </summary>
        public MultiChart MultiChart { get => Chart.MultiChart; }

        public Chart MainChart { get => Chart.MainChart; }

        #endregion
        #region Loading

        /// <summary>
        /// Load-time setup runs in this order: timeframe buttons, the price-chart helpers (legend,
        /// ask/bid lines, orders, zoom, scroll, market hours), the onboarding tips, the optional
        /// template, then the toolbar visibility.
        /// </summary>
        private void ChartWindow_Load(object sender, EventArgs e)
        {
            // Draw timeframes
            UpdateTimeframes();

            //Add legend
            MultiChart.FirstChart.Add(new Helper_Legend());
            MultiChart.FirstChart.Add(new Helper_AskPrice());
            MultiChart.FirstChart.Add(new Helper_BidPrice());
            MultiChart.FirstChart.Add(new Helper_Orders());
            MultiChart.FirstChart.Add(new Helper_HorizontalZoom());
            MultiChart.FirstChart.Add(new Helper_Scroll());
            MultiChart.FirstChart.Add(new Helper_MarketHours());

            // Onboarding tips
            toolStripContainer.ContentPanel.Controls.Add(new OnboardingControl("QuickStart", "Use mouse wheel to start/speed up/slow down the simulation. Click here for a short Quick Start lesson.", Program.Settings.Help.HelpQuickStartUrl) { Position = OnboardingControl.Positions.LeftTopCorner, });
            // The end-of-data tip starts hidden; UpdateChart finds it by the ID "EndOfData" and
            // shows it once the simulation has reached its last time.
            toolStripContainer.ContentPanel.Controls.Add(new OnboardingControl("EndOfData", "The end of this simulation. You can download more data to run longer simulations.", Program.Settings.Help.HelpDataUrl) { Position = OnboardingControl.Positions.RightTopCorner, Visible = false, });

            // Load Current Template (if any)
            if (ShouldLoadTemplate)
                LoadTemplate(Program.Settings.RecentTemplate);

            UpdateDrawingToolsToolbarVisibility();
            UpdateFavoritesToolbarVisibility();
        }

        /// <summary>
        /// Renders the chart to its buffer before registering the template shortcuts and running
        /// the base initialization.
        /// </summary>
        public override void Initialize()
        {
            Chart.DrawToBuffer();
            UpdateTemplateShortcuts();
            base.Initialize();
        }

        /// <summary>
        /// Caption of the chart-type button. A Renko timeframe shows "Renko " plus its width, so a
        /// width of 50 gives "Renko 50"; any other timeframe shows the first chart type's Name.
        /// </summary>
        private string ChartName
        {
            get
            {
                if (Timeframe is Timeframe_RENKO)
                    return "Renko " + Timeframe.Width;
                else
                    return MultiChart.FirstChart.Type.Name;
            }
        }

        #endregion
        #region UpdateUI

        /// <summary>
        /// Refreshes the window from current state: the title (alert or ticker), the chart-type
        /// caption, the import progress bar, a throttled chart update, the toolbars, the zoom
        /// sliders and the navigate-to-data button.
        /// </summary>
        public override void UpdateUI()
        {
            // While an alert drawing tool is active, its message becomes the window title and its
            // action is applied on every UpdateUI call: SlowDown sets speed 1 again, Stop sets
            // IsRunning false again, so the user cannot override them until the alert stops being
            // active.
            var alert = ActiveAlert;
            if (alert != null)
            {
                Text = alert.Message(MultiChart);
                switch (alert.Action)
                {
                    case Charts.DrawingTools.DrawingTool_Alert.AlertActions.SlowDown:
                        Simulation.Speed = 1; break;
                    case Charts.DrawingTools.DrawingTool_Alert.AlertActions.Stop:
                        Simulation.IsRunning = false; break;
                }
            }
            else
                Text = Ticker.ToString();

            toolbar_Type.Text = ChartName;

            // A null progress means no import is running for the first chart's timeframe, so the
            // bar is hidden. This also hides the bar that AddTimeframe shows.
            var progress = Ticker.GetImportingProgress(MultiChart.FirstChart.Type.Timeframe);
            if (progress != null)
            {
                updatingProgressBar.Value = progress.Percents;
                updatingProgressBar.Visible = true;
            }
            else
                updatingProgressBar.Visible = false;

            // Limits UpdateUI-driven chart updates to one per half second. If LastChartUpdate is
            // 12:00:00.000, calls at .200 and .450 skip the update and a call at .600 performs it
            // and moves the mark to .600. Other callers of UpdateChart are not limited.
            if ((DateTime.Now - LastChartUpdate).TotalMilliseconds > 500)
            {
                UpdateChart();
                LastChartUpdate = DateTime.Now;
            }

            DrawingToolsToolbar.UpdateUI();
            // Keeps the floating clone/delete toolbar pointed at whichever drawing tool the
            // MultiChart has selected.
            drawingToolToolbar.Tool = MultiChart.SelectedDrawingTool;

            ResizeZoomSliders();

            // Show Navigate To The Data button
            if (Simulation != null && Ticker.HasData && Simulation.DateTime < Ticker.MinDate)
            {
                // Shown only while the simulation time lies before the ticker's first data; the
                // button text names the ticker and that date, and clicking it runs
                // OnNavigateToData.
                navigateToTheDataButton.Text = Format.R("{0} data begins on {1}. Click to get there. >>".Translate(),
                    Ticker.Name,
                    Ticker.MinDate.ToDateString());
                navigateToTheDataButton.Visible = true;
            }
            else
                navigateToTheDataButton.Visible = false;

            // The slider is written with its ValueChanged handler detached, so this sync does not
            // feed back into MultiChart.Settings.HorizontalZoom through
            // On_ZoomHorizontalBar_ValueChanged.
            int value = HorizontalZoomToPosition(MultiChart.Settings.HorizontalZoom);
            if (zoomHorizontalBar.Value != value)
            {
                zoomHorizontalBar.ValueChanged -= On_ZoomHorizontalBar_ValueChanged;
                zoomHorizontalBar.Value = value;
                zoomHorizontalBar.ValueChanged += On_ZoomHorizontalBar_ValueChanged;
                zoomHorizontalBar.Invalidate();
            }
        }

        /// <summary>
        /// Propagates a simulation change: the chart first, then the new-order form when it is
        /// visible, then each open order editor.
        /// </summary>
        public override void OnSimulationUpdated()
        {
            UpdateChart();

            if (NewOrderForm != null && NewOrderForm.Visible)
                NewOrderForm.OnSimulationUpdated();
            // Iterates a copy because closed orders' editors are removed from OpenEditors inside
            // the loop.
            foreach (var editor in OpenEditors.Values.ToArray())
            {
                if (editor.Visible)
                    editor.OnSimulationUpdated();
                // An editor whose order has closed is shut, dropped from the dictionary and
                // disposed; a visible editor is refreshed first.
                if (editor.Order.IsClosed)
                {
                    editor.Close();
                    OpenEditors.Remove(editor.Order.ID);
                    editor.Dispose();
                }
            }
        }

        /// <summary>
        /// The first alert drawing tool whose IsActive reports true for this MultiChart. Null
        /// entries are skipped, and the result is null when there are no drawing tools or no active
        /// alert.
        /// </summary>
        private DrawingTool_Alert ActiveAlert => MultiChart?.DrawingTools?.Where(x => x != null).OfType<DrawingTool_Alert>().FirstOrDefault(x => x.IsActive(MultiChart));

        /// <summary>
        /// Central refresh. It pushes Simulation into the MultiChart, runs its Update, optionally a
        /// full Reload, then invalidates the control. It also sets the end-of-data tip. The
        /// simulation part is skipped when Chart is null, but the tip check still runs.
        /// </summary>
        private void UpdateChart(bool reload = false)
        {
            if (Chart != null)
            {
                MultiChart.Simulation = Simulation;
                MultiChart.Update();

                // Reload is used after ticker, timeframe, chart type or data set changes; plain
                // updates such as zoom pass false.
                if (reload)
                    MultiChart.Reload();

                Chart.Invalidate();
            }

            // Show onboarding tips
            if (Simulation != null && Simulation.Quotes != null)
            {
                // The tip is visible only in SimulationMode_Simulation when the simulation time is
                // at or beyond MaxDateTime; quote-less simulations leave it unchanged.
                var control = toolStripContainer.ContentPanel.Controls.OfType<OnboardingControl>().FirstOrDefault(x => x.ID == "EndOfData");
                if (control != null)
                    control.Visible = Simulation.Mode is EvlaLia.Data.Simulations.Modes.SimulationMode_Simulation && Simulation.DateTime >= Simulation.MaxDateTime;
            }
        }

        #endregion

        #region Menu

        /// <summary>
        /// The chart's right-click menu doubles as the window's main menu.
        /// </summary>
        public override ContextMenuStrip MainMenu => contextMenu;

        #endregion
        #region ContextMenu

        /// <summary>
        /// Records the click context, then dispatches by button. A left click runs the modifier-key
        /// action on a drawing tool. A right click opens the menu for the first thing hit, in
        /// priority order: drawing tool, indicator, indicator sub-chart, then the general chart
        /// menu.
        /// </summary>
        private void On_Chart_MouseDown(object sender, MouseEventArgs e)
        {
            if (MultiChart == null)
                return;

            // MousePoint is set before the hit tests below, which receive only the MultiChart and
            // not the click location.
            MultiChart.MousePoint = e.Location;

            // Screen X is mapped to chart X and then to a time. A null time ends the handler, so
            // no context is recorded and no menu opens for that click.
            var value = MultiChart.XToDateTime(MultiChart.ScreenToX(e.Location.X));
            if (!value.HasValue) return;

            ClickedDateTime = value.Value;
            ClickedPrice = MainChart.YToValue(MainChart.ScreenToY(e.Location.Y));

            // The first drawing tool whose HitTest succeeds wins; null when none is hit or the
            // MultiChart has no drawing tools.
            ClickedDrawingTool = MultiChart.DrawingTools?.FirstOrDefault(x => x.HitTest(MultiChart));

            // Ctrl is checked before Shift and Shift before Alt, so a Ctrl+Shift click uses the
            // Ctrl action. A plain click maps to None and does nothing here; each action also
            // needs a drawing tool under the cursor.
            if (e.Button == MouseButtons.Left)
            {
                var action = Settings.ObjectClickActions.None;
                if (ModifierKeys.HasFlag(Keys.Control))
                    action = Program.Settings.ObjectCtrlClickAction;
                else if (ModifierKeys.HasFlag(Keys.Shift))
                    action = Program.Settings.ObjectShiftClickAction;
                else if (ModifierKeys.HasFlag(Keys.Alt))
                    action = Program.Settings.ObjectAltClickAction;
                switch (action)
                {
                    case Settings.ObjectClickActions.Clone: if (ClickedDrawingTool != null) new DrawingToolMenu(MultiChart, ClickedDrawingTool).OnClone(this, new EventArgs()); break;
                    case Settings.ObjectClickActions.Draw: if (ClickedDrawingTool != null) new DrawingToolMenu(MultiChart, ClickedDrawingTool).OnDraw(this, new EventArgs()); break;
                    case Settings.ObjectClickActions.Lock: if (ClickedDrawingTool != null) new DrawingToolMenu(MultiChart, ClickedDrawingTool).OnLock(this, new EventArgs()); break;
                    case Settings.ObjectClickActions.Delete: if (ClickedDrawingTool != null) new DrawingToolMenu(MultiChart, ClickedDrawingTool).OnDelete(this, new EventArgs()); break;
                }
            }
            else if (e.Button == MouseButtons.Right)
            {
                // Right-clicking a drawing tool selects it first, so the drawing-tool menu and the
                // floating toolbar act on the same object.
                if (ClickedDrawingTool != null)
                {
                    MultiChart.SelectedDrawingTool = ClickedDrawingTool;
                    new DrawingToolMenu(MultiChart, ClickedDrawingTool).Show(Chart, e.Location);
                }
                else
                {
                    // The indicator menu is built per click: its title is the indicator's name,
                    // and the lock item shows its check state and toggles its text between Lock
                    // and Unlock.
                    ClickedIndicator = MultiChart.Indicators.FirstOrDefault(x => x.HitTest(MultiChart));
                    if (ClickedIndicator != null)
                    {
                        menu_Indicator_Name.Text = ClickedIndicator.Name;
                        indicatorMenu.Translate();

                        menu_Indicator_Lock.Checked = ClickedIndicator.Locked;
                        menu_Indicator_Lock.Text = ClickedIndicator.Locked ? "&Unlock".Translate() : "&Lock".Translate();

                        // Reload and Edit Source are shown only for Indicator_Custom, the only
                        // kind with a source file.
                        menu_Indicator_Reload.Visible = ClickedIndicator is Indicator_Custom;
                        menu_Indicator_EditSource.Visible = ClickedIndicator is Indicator_Custom;
                        indicatorMenu.Show(Chart, e.Location);
                    }
                    else
                    {
                        // The sub-chart menu opens only over a chart of type ChartType_Indicators;
                        // a click on the price chart falls through to the general menu.
                        ClickedIndicatorChart = MainChart.MultiChart.GetChart(e.Location);
                        if (ClickedIndicatorChart != null && ClickedIndicatorChart.Type is ChartType_Indicators)
                        {
                            // Move Up/Down are hidden when the swap is not allowed; see
                            // CanMoveIndicatorChartUp and CanMoveIndicatorChartDown.
                            menu_IndicatorChart_MoveUpMenuItem.Visible = CanMoveIndicatorChartUp;
                            menu_IndicatorChart_MoveDownMenuItem.Visible = CanMoveIndicatorChartDown;

                            indicatorWindowMenu.Translate();
                            indicatorWindowMenu.Show(Chart, e.Location);
                        }
                        else
                        {
                            // New Order menu
                            foreach (var item in contextMenu.Items.OfType<ToolStripMenuItem>().Where(x => x.DropDown is OrderMenu).ToArray())
                                contextMenu.Items.Remove(item);
                            // Removes the order submenus and leading separators left by the
                            // previous opening. The designer's fixed items start with New Order,
                            // so the loop stops there.
                            while (contextMenu.Items[0] is ToolStripSeparator)
                                contextMenu.Items.RemoveAt(0);

                            // Orders under the cursor come from the MultiChart's Helper_Orders;
                            // without that helper no order items are added.
                            var helperOrders = MultiChart.Helpers.OfType<Helper_Orders>().FirstOrDefault();
                            if (helperOrders != null)
                            {
                                var orders = helperOrders.OrderHitTest(MultiChart, e.Location).ToArray();
                                if (orders.Any())
                                {
                                    // The separator goes in first and each order is then inserted
                                    // at index 0. Hit orders #5 then #9 therefore read "#9, #5,
                                    // separator, New Order…" from the top.
                                    contextMenu.Items.Insert(0, new ToolStripSeparator());

                                    foreach (var order in orders)
                                    {
                                        var item = new ToolStripMenuItem(Format.R("Order #{0}".Translate(), order.ID.ToInvariantString())) { DropDown = new OrderMenu(order), };
                                        contextMenu.Items.Insert(0, item);
                                    }
                                }
                            }

                            if (Simulation != null && Ticker != null)
                            {
                                // The order menu items carry the clicked price formatted by the
                                // ticker, such as " @ 1.0990".
                                string priceText = " @ " + Ticker.FormatPrice(ClickedPrice);

                                var currentTick = Ticker.GetTick(Chart.MultiChart.DateTime);
                                if (currentTick != null)
                                {
                                    double minDistance = Price.ToDouble(Simulation.Account.MinLimitOrderDistance, Ticker.Precision);
                                    menu_BuyLimit.Text = "Buy Limit".Translate() + priceText;
                                    menu_BuyLimit.Visible = ClickedPrice <= currentTick.Ask - minDistance;
                                    menu_SellLimit.Text = "Sell Limit".Translate() + priceText;
                                    menu_SellLimit.Visible = ClickedPrice >= currentTick.Bid + minDistance;

                                    menu_BuyStop.Text = "Buy Stop".Translate() + priceText;
                                    menu_BuyStop.Visible = ClickedPrice >= currentTick.Ask + minDistance;
                                    menu_SellStop.Text = "Sell Stop".Translate() + priceText;
                                    menu_SellStop.Visible = ClickedPrice <= currentTick.Bid - minDistance;
                                }
                                else
                                {
                                    // Without a tick at the chart's current time, no pending-order
                                    // item is offered.
                                    menu_BuyLimit.Visible = false;
                                    menu_SellLimit.Visible = false;
                                    menu_BuyStop.Visible = false;
                                    menu_SellStop.Visible = false;
                                }
                            }

                            // Rewind names the clicked time; OnRewind moves the simulation there.
                            menu_Rewind.Text = Format.R("Rewind to {0}".Translate(), ClickedDateTime.ToDateTimeString());

                            // Translate runs just before showing, after the dynamic texts above
                            // have been set.
                            contextMenu.Translate();
                            contextMenu.Show(Chart, e.Location);
                        }
                    }
                }
            }
        }

        #endregion
        #region Tickers

        /// <summary>
        /// Falls back to the active data set's EURUSD quotes while no ticker has been assigned.
        /// With no active data set the result is null.
        /// </summary>
        public override Ticker Ticker
        {
            get => _ticker ?? Program.DataManager.ActiveQuotesDataSet?.Quotes["EURUSD"];
            set
            {
                _ticker = value;
                if (value != null)
                {
                    // A non-null ticker is pushed into the MultiChart and the window title. If the
                    // ticker's timeframe list lacks the current timeframe, the timeframe switches
                    // to M1, whose setter reloads the chart as well.
                    MultiChart.Ticker = value;
                    Text = value.ToString();

                    // Set timeframe
                    if (Ticker.Timeframes.All(x => x != Timeframe))
                        Timeframe = Timeframe.Get("M1");
                }
                // Reloads even for a null value, which makes the getter's EURUSD fallback the
                // effective ticker.
                UpdateChart(true);
            }
        }


        /// <summary>
        /// A data-set change needs a full reload, not just an update.
        /// </summary>
        public override void OnDataSetsUpdated() => UpdateChart(true);

        #endregion
        #region Menu Types

        /// <summary>
        /// Rebuilds the chart-type menu on each opening: up to eight recent entries, a separator,
        /// every factory chart type sorted by its attribute's Order, then the three bar-size types
        /// that work through timeframes. Nothing is listed without a ticker.
        /// </summary>
        private void On_MenuTypes_Opening(object sender, CancelEventArgs e)
        {
            typesMenu.Items.Clear();

            if (Ticker == null)
                return;

            // Recent entries are stored as "TypeName settings", with newlines in the settings text
            // escaped as a backslash followed by n, so each entry fits on one line.
            foreach (var typeString in Program.Settings.RecentChartTypes.Take(8))
            {
                var s = typeString.Split(new[] { ' ' }, 2);
                // Entries without a space-separated settings part, or naming a type the factory no
                // longer knows, are skipped.
                if (s.Length == 2 && (ChartType.Factory.Contains(s[0])))
                {
                    var type = ChartType.Factory.CreateInstance(s[0]);
                    var settings = s[1].Replace("\\n", "\n");
                    ObjectProperties.Deserialize(type, settings);
                    var chartItem = new ToolStripMenuItem(type.Name);
                    // Choosing a recent type reuses the instance built when the menu opened,
                    // reloads the chart and records the entry as recent again.
                    chartItem.Click += (o, args) =>
                        {
                            MainChart.Type = type;
                            UpdateChart(true);
                            Program.Settings.RecentChartTypes.Add(typeString);
                        };
                    // Only the first recent entry shown is checked; it has no image, while the
                    // others get the "Blank" icon.
                    chartItem.Checked = (typesMenu.Items.Count == 0);
                    chartItem.Image = chartItem.Checked ? null : Program.Icons["Blank"];
                    typesMenu.Items.Add(chartItem);
                }
            }
            if (typesMenu.Items.Count > 0)
                typesMenu.Items.Add(new ToolStripSeparator());

            // Each chart type's ChartTypeAttribute supplies its menu order, description and
            // factory name.
            var types = from type in ChartType.Factory.Types
                        let attribute = ChartType.Factory.GetAttribute<ChartTypeAttribute>(type)
                        orderby attribute.Order
                        select attribute;

            foreach (var attribute in types)
            {
                var item = new ToolStripMenuItem(attribute.Description.Translate());
                // Asks for properties only when the new type has any (non-empty properties text);
                // cancelling the form leaves the chart unchanged. The chosen settings are then
                // escaped into the same "Name settings" form the recent section parses.
                item.Click += (o, args) =>
                    {
                        var type = ChartType.Factory.CreateInstance(attribute.Name);
                        var properties = new ObjectProperties(type);
                        if (properties.Text.HasValue())
                            using (var form = new PropertiesForm())
                            {
                                form.Text = Format.R("{0} Properties".Translate(), attribute.Description.Translate());
                                form.Object = type;
                                if (form.ShowDialog() != DialogResult.OK) return;
                            }

                        var settings = attribute.Name + ' ' + new ObjectProperties(type).Text.Replace("\n", "\\n");

                        MainChart.Type = type;
                        UpdateChart(true);
                        Program.Settings.RecentChartTypes.Add(settings);
                    };
                typesMenu.Items.Add(item);
            }

            // Volume, range and Renko bars are not chart types here: each asks for a size (default
            // "50"), adds a timeframe named by prefix plus size, such as "T50", "RANGE50" or
            // "RENKO50", and switches the main chart to candlesticks.
            const string VolumeBarsCaption = "Volume Bars";
            const string RangeBarsCaption = "Range Bars";
            const string RenkoBarsCaption = "Renko Bars";

            var volumeBarsItem = new ToolStripMenuItem(VolumeBarsCaption.Translate());
            volumeBarsItem.Click += (o, args) =>
            {
                using (var dialog = new StringDialog())
                {
                    dialog.Title = "Volume Bar Size, ticks";
                    dialog.Value = "50";
                    if (dialog.ShowDialog() != DialogResult.OK)
                        return;

                    AddTimeframe("T" + dialog.Value);
                    MainChart.Type = new ChartType_Bars_Candlestick();
                }
            };
            typesMenu.Items.Add(volumeBarsItem);

            var rangeBarsItem = new ToolStripMenuItem(RangeBarsCaption.Translate());
            rangeBarsItem.Click += (o, args) =>
            {
                using (var dialog = new StringDialog())
                {
                    dialog.Title = "Range Bar Size, pps";
                    dialog.Value = "50";
                    if (dialog.ShowDialog() != DialogResult.OK)
                        return;

                    AddTimeframe("RANGE" + dialog.Value);
                    MainChart.Type = new ChartType_Bars_Candlestick();
                }
            };
            typesMenu.Items.Add(rangeBarsItem);

            var renkoBarsItem = new ToolStripMenuItem(RenkoBarsCaption.Translate());
            renkoBarsItem.Click += (o, args) =>
            {
                using (var dialog = new StringDialog())
                {
                    dialog.Title = "Renko Bar Size, pps";
                    dialog.Value = "50";
                    if (dialog.ShowDialog() != DialogResult.OK)
                        return;

                    AddTimeframe("RENKO" + dialog.Value);
                    MainChart.Type = new ChartType_Bars_Candlestick();
                }
            };
            typesMenu.Items.Add(renkoBarsItem);
        }

        #endregion
        #region Timeframes

        /// <summary>
        /// Rebuilds the timeframe buttons. Buttons are recognised by a Timeframe in their Tag, so
        /// the other toolbar items stay in place.
        /// </summary>
        private void UpdateTimeframes()
        {
            foreach (var item in toolbar_Top.Items.OfType<ToolStripButton>().Where(x => x.Tag is Timeframe).ToArray())
                toolbar_Top.Items.Remove(item);

            foreach (var timeframe in Ticker.Timeframes)
            {
                var item = new ToolStripButton(timeframe.Name);
                item.Click += OnTimeframeSelected;
                item.Tag = timeframe;
                item.Checked = Timeframe.Name == timeframe.Name;
                item.MouseDown += OnTimeframeButtonMouseDown;
                // Each button is inserted just before the New Time Frame button, which keeps the
                // ticker's timeframe order. The checked state compares names here, while the
                // Timeframe setter compares Tag references.
                toolbar_Top.Items.Insert(toolbar_Top.Items.IndexOf(toolbar_NewTimeframeButton), item);
            }
        }

        /// <summary>
        /// Defaults lazily to M1. Setting it pushes the value into the MultiChart, rechecks the
        /// buttons and reloads the chart.
        /// </summary>
        public Timeframe Timeframe
        {
            get => _timeframe ?? (_timeframe = EvlaLia.Data.Quotes.Timeframes.Timeframe.Get("M1"));
            set
            {
                _timeframe = value;
                MultiChart.Timeframe = value;

                foreach (var item in toolbar_Top.Items.OfType<ToolStripButton>())
                {
                    // Tag is typed object, so this is a reference comparison: only the button
                    // holding the same Timeframe instance is checked.
                    if (item.Tag is Timeframe)
                        item.Checked = item.Tag == value;
                }

                UpdateChart(true);
            }
        }

        /// <summary>
        /// Selecting a button sets the timeframe, which reloads the chart, then resets the chart
        /// control's view.
        /// </summary>
        private void OnTimeframeSelected(object sender, EventArgs e)
        {
            var button = sender as ToolStripButton;
            if (button == null)
                return;

            Timeframe = (Timeframe)button.Tag;
            Chart.Reset();
        }

        /// <summary>
        /// Only a right-click with an active data set opens the timeframe menu. The target is
        /// stored in ContextMenuTimeframe for the delete command.
        /// </summary>
        private void OnTimeframeButtonMouseDown(object sender, MouseEventArgs e)
        {
            if (Program.DataManager.ActiveQuotesDataSet == null)
                return;

            if (e.Button == MouseButtons.Right)
            {
                ContextMenuTimeframe = null;

                var button = sender as ToolStripButton;
                if (button == null)
                    return;

                var timeframe = button.Tag as Timeframe;
                if (timeframe == null)
                    return;

                ContextMenuTimeframe = timeframe;

                timeframeMenu.Translate();
                // The cursor's screen position is converted to window client coordinates for the
                // menu's location.
                timeframeMenu.Show(this, PointToClient(Cursor.Position));
            }
        }

        /// <summary>
        /// Validates a timeframe name in two steps: Check returns an error message or null, and Get
        /// returns null for a name it cannot build. The timeframe becomes current before it is
        /// added to the ticker's list; a newly added one shows the progress bar until UpdateUI
        /// finds no import running.
        /// </summary>
        private void AddTimeframe(string name)
        {
            string check = EvlaLia.Data.Quotes.Timeframes.Timeframe.Check(name);
            if (check != null)
            {
                Win.ErrorDialog(check, "Invalid timeframe".Translate());
                return;
            }

            var timeframe = EvlaLia.Data.Quotes.Timeframes.Timeframe.Get(name);
            if (timeframe == null)
            {
                Win.ErrorDialog("Invalid timeframe".Translate());
                return;
            }

            Timeframe = timeframe;

            if (!Ticker.Timeframes.Contains(timeframe))
            {
                Ticker.Timeframes.Add(timeframe);
                updatingProgressBar.Visible = true;
                UpdateTimeframes();
            }
            UpdateChart(true);
        }

        private void OnAddTimeframe(object sender, EventArgs e)
        {
            using (var dialog = new NewTimeframeDialog())
            {
                if (dialog.ShowDialog() != DialogResult.OK)
                    return;

                if (!dialog.Value.HasValue())
                    return;

                AddTimeframe(dialog.Value);
            }
        }

        /// <summary>
        /// Deletes the right-clicked timeframe from the ticker. If it was the current one, the
        /// first remaining timeframe becomes current; then the buttons are rebuilt and the chart
        /// reloaded.
        /// </summary>
        private void OnDeleteTimeframe(object sender, EventArgs e)
        {
            if (ContextMenuTimeframe == null)
                return;
            Ticker.Timeframes.Delete(ContextMenuTimeframe);
            if (Timeframe == ContextMenuTimeframe)
                Timeframe = Ticker.Timeframes.FirstOrDefault();
            UpdateTimeframes();
            UpdateChart(true);
        }

        #endregion
        #region Zoom

        /// <summary>
        /// Pins both sliders to the bottom-left of the first chart with 3-pixel margins: the
        /// vertical one above the horizontal row, the horizontal one 2 pixels right of it. With
        /// Rect.Bottom 800, horizontal height 40 and vertical height 183, the horizontal top is 757
        /// and the vertical top is 800−183−3−40−3 = 571.
        /// </summary>
        private void ResizeZoomSliders()
        {
            zoomVerticalBar.Left = MultiChart.FirstChart.Rect.Left + 3;
            zoomVerticalBar.Top = MultiChart.FirstChart.Rect.Bottom - zoomVerticalBar.Height - 3 - zoomHorizontalBar.Height - 3;
            zoomVerticalBar.Invalidate();
            // The vertical slider is written with its handler attached;
            // On_ZoomVerticalBar_ValueChanged then writes the zoom back only if the converted
            // value differs.
            if (zoomVerticalBar.Value != VerticalZoomToPosition(MultiChart.FirstChart.VerticalZoom))
                zoomVerticalBar.Value = VerticalZoomToPosition(MultiChart.FirstChart.VerticalZoom);

            zoomHorizontalBar.Left = MultiChart.FirstChart.Rect.Left + 3 + zoomVerticalBar.Width + 2;
            zoomHorizontalBar.Top = MultiChart.FirstChart.Rect.Bottom - zoomHorizontalBar.Height - 3;
            // The horizontal slider is resynced only when the stored zoom differs from what its
            // current position maps to, with the handler detached to avoid a write-back.
            if (MultiChart.Settings.HorizontalZoom != HorizontalPositionToZoom(zoomHorizontalBar.Value))
            {
                zoomHorizontalBar.ValueChanged -= On_ZoomHorizontalBar_ValueChanged;
                zoomHorizontalBar.Value = HorizontalZoomToPosition(MultiChart.Settings.HorizontalZoom);
                zoomHorizontalBar.ValueChanged += On_ZoomHorizontalBar_ValueChanged;
            }
            zoomHorizontalBar.Invalidate();
        }

        /// <summary>
        /// Converts the slider position to a zoom and applies it to the first chart only when it
        /// differs, followed by a non-reloading chart update.
        /// </summary>
        private void On_ZoomVerticalBar_ValueChanged(object sender, EventArgs e)
        {
            if (MultiChart.FirstChart.VerticalZoom != VerticalPositionToZoom(zoomVerticalBar.Value))
            {
                MultiChart.FirstChart.VerticalZoom = VerticalPositionToZoom(zoomVerticalBar.Value);
                UpdateChart();
            }
        }

        /// <summary>
        /// Piecewise mapping with 50 as zoom 1: positions 0–50 run linearly from MinVerticalZoom to
        /// 1, and 50–100 from 1 to MaxVerticalZoom. With Min 0.2 and Max 5, position 25 gives 0.2 +
        /// 0.8 × 0.5 = 0.6 and position 75 gives 1 + 4 × 0.5 = 3.
        /// </summary>
        private double VerticalPositionToZoom(int position)
        {
            if (position == 0)
                return Program.Settings.MinVerticalZoom;
            if (position == 100)
                return Program.Settings.MaxVerticalZoom;
            if (position < 50)
                return Program.Settings.MinVerticalZoom + (1d - Program.Settings.MinVerticalZoom) * (position / 50d);
            if (position > 50)
                return 1 + (Program.Settings.MaxVerticalZoom - 1) * ((position - 50) / 50d);
            return 1;
        }

        /// <summary>
        /// Inverse of VerticalPositionToZoom, computed from the first chart's current vertical zoom
        /// and truncated to int. With Min 0.2 and Max 5, zoom 0.6 gives (0.6 − 0.2) × 50 / 0.8 = 25
        /// and zoom 3 gives 50 + 2 × 50 / 4 = 75.
        /// </summary>
        private int VerticalZoomToPosition(double zoom)
        {
            if (zoom == Program.Settings.MinVerticalZoom)
                return 0;
            if (zoom == Program.Settings.MaxVerticalZoom)
                return 100;
            if (zoom < 1)
                return (int)((MultiChart.FirstChart.VerticalZoom - Program.Settings.MinVerticalZoom) * 50d / (1 - Program.Settings.MinVerticalZoom));
            if (zoom > 1)
                return 50 + (int)((MultiChart.FirstChart.VerticalZoom - 1) * 50d / (Program.Settings.MaxVerticalZoom - 1));
            return 50;
        }


        /// <summary>
        /// Writes the horizontal zoom into the MultiChart settings only when the mapped value
        /// differs, then updates without reloading.
        /// </summary>
        private void On_ZoomHorizontalBar_ValueChanged(object sender, EventArgs e)
        {
            if (MultiChart.Settings.HorizontalZoom != HorizontalPositionToZoom(zoomHorizontalBar.Value))
            {
                MultiChart.Settings.HorizontalZoom = HorizontalPositionToZoom(zoomHorizontalBar.Value);
                UpdateChart();
            }
        }

        /// <summary>
        /// Linear map from slider position to zoom in integer arithmetic, multiplying before
        /// dividing. With Min 10, Max 110 and a slider range of 0–100, position 50 gives 10 + 100 ×
        /// 50 / 100 = 60.
        /// </summary>
        private int HorizontalPositionToZoom(int position)
        {
            return Program.Settings.MinHorizontalZoom + (Program.Settings.MaxHorizontalZoom-Program.Settings.MinHorizontalZoom) * position / (zoomHorizontalBar.Maximum - zoomHorizontalBar.Minimum);
        }

        /// <summary>
        /// The minimum zoom maps straight to the slider minimum. Other levels are scaled by 100 /
        /// (Max − Min), added to Minimum, capped at Maximum and truncated; with Min 10, Max 110 and
        /// Minimum 0, level 200 computes 200 and is capped at the slider maximum.
        /// </summary>
        private int HorizontalZoomToPosition(double level)
        {
            if (level == Program.Settings.MinHorizontalZoom)
                return zoomHorizontalBar.Minimum;
            return (int)Math.Min(zoomHorizontalBar.Maximum, zoomHorizontalBar.Minimum + (double)level * 100d / (Program.Settings.MaxHorizontalZoom - Program.Settings.MinHorizontalZoom));
        }

        #endregion
        #region Drawing Tools & Commands

        /// <summary>
        /// Reads and sets the MultiChart's active drawing tool. A non-null tool is put into drawing
        /// mode for this MultiChart before it becomes active. Setting null ends drawing; the
        /// middle-click handler uses that.
        /// </summary>
        public DrawingTool DrawingTool
        {
            get => MultiChart.ActiveDrawingTool;
            set
            {
                // Any exception thrown while preparing or activating the tool is caught and
                // discarded, so the call returns normally either way.
                try
                {
                    if (value != null)
                    {
                        var clone = (DrawingTool)Activator.CreateInstance(value.GetType());
                        ObjectProperties.Deserialize(clone, Program.Settings.GetDrawingToolSettings(value.GetType()));

                        clone.Clone(value);

                        // If the tool's timeframe set does not contain the current timeframe, its
                        // Timeframes is set to null.
                        if (!TimeframeSet.Contains(value.Timeframes, Timeframe))
                            value.Timeframes = null;
                        value.GetContext(MultiChart).Mode = DrawingTool.Modes.Drawing;
                    }

                    MultiChart.ActiveDrawingTool = value;
                    Chart.Invalidate(true);
                    Chart.Update();
                    UpdateUI(); // to show Alert message
                }
                catch { }
            }
        }

        /// <summary>
        /// The toolbar is null when the window was built without a running program, hence the check
        /// before forwarding.
        /// </summary>
        public override void UpdateShortcuts()
        {
            if (DrawingToolsToolbar != null)
                DrawingToolsToolbar.UpdateShortcuts();
            base.UpdateShortcuts();
        }

        /// <summary>
        /// Shortcut commands go to the drawing-tools toolbar first, then to the base window.
        /// </summary>
        public override void OnShortcut(string commandID)
        {
            DrawingToolsToolbar.OnShortcut(commandID);
            base.OnShortcut(commandID);
        }

        /// <summary>
        /// If drawing tools are selected, the objects dialog lists and preselects just those;
        /// otherwise it lists every drawing tool with nothing preselected.
        /// </summary>
        public void OnObjects(object sender, EventArgs e)
        {
            var selectedObjects = MultiChart.SelectedDrawingTools.ToArray();
            using (var form = new ObjectsForm
            {
                MultiChart = MultiChart,
                Collection = MultiChart.DrawingTools,
                AllObjects = selectedObjects.Length > 0 ? selectedObjects : MultiChart.DrawingTools.ToArray(),
                SelectedObjects = selectedObjects.Length > 0 ? selectedObjects : new DrawingTool[0],
            })
                form.ShowDialog();
        }

        /// <summary>
        /// The flag lives in the MultiChart settings, so it is saved and restored with State.
        /// </summary>
        private void OnToggleDrawingToolbar(object sender, EventArgs e)
        {
            MultiChart.Settings.ShowDrawingToolbar = !MultiChart.Settings.ShowDrawingToolbar;
            UpdateDrawingToolsToolbarVisibility();
        }

        /// <summary>
        /// The toggle button takes the toolbar's width and the Indicators button's height. Its
        /// arrow points toward collapsing while the toolbar is shown and toward expanding while it
        /// is hidden.
        /// </summary>
        private void UpdateDrawingToolsToolbarVisibility()
        {
            toggleDrawingToolbarButton.Width = DrawingToolsToolbar.Width;
            toggleDrawingToolbarButton.Height = toolbar_Indicators.Height;

            if (MultiChart.Settings.ShowDrawingToolbar)
            {
                toggleDrawingToolbarButton.Image = Program.Icons["CollapseLeft"];
                DrawingToolsToolbar.Visible = true;
            }
            else
            {
                toggleDrawingToolbarButton.Image = Program.Icons["CollapseRight"];
                DrawingToolsToolbar.Visible = false;
            }
        }

        /// <summary>
        /// Clone and Delete on the floating toolbar act on the tool UpdateUI placed there, the
        /// MultiChart's selected drawing tool.
        /// </summary>
        private void OnCloneSelectedTool(object sender, EventArgs e)
        {
            if (drawingToolToolbar.Tool != null)
            {
                new DrawingToolMenu(MultiChart, drawingToolToolbar.Tool).OnClone(this, new EventArgs());
            }
        }

        private void OnDeleteSelectedTool(object sender, EventArgs e)
        {
            if (drawingToolToolbar.Tool != null)
            {
                new DrawingToolMenu(MultiChart, drawingToolToolbar.Tool).OnDelete(this, new EventArgs());
            }
        }

        private void OnToggleFavoritesToolbar(object sender, EventArgs e)
        {
            MultiChart.Settings.ShowFavoritesToolbar = !MultiChart.Settings.ShowFavoritesToolbar;
            UpdateFavoritesToolbarVisibility();
        }

        /// <summary>
        /// Mirror of the drawing toolbar toggle for the right-hand favorites toolbar, so the arrow
        /// directions are swapped.
        /// </summary>
        private void UpdateFavoritesToolbarVisibility()
        {
            toggleFavoritesToolbarButton.Width = FavoritesToolbar.Width;
            toggleFavoritesToolbarButton.Height = toolbar_Indicators.Height;

            if (MultiChart.Settings.ShowFavoritesToolbar)
            {
                toggleFavoritesToolbarButton.Image = Program.Icons["CollapseRight"];
                FavoritesToolbar.Visible = true;
            }
            else
            {
                toggleFavoritesToolbarButton.Image = Program.Icons["CollapseLeft"];
                FavoritesToolbar.Visible = false;
            }
        }

        #endregion
        #region Other UI Parameters

        /// <summary>
        /// Refreshes the chart, then centres the progress bar over the chart control and the
        /// navigate button over the content panel.
        /// </summary>
        private void Window_Chart_Resize(object sender, EventArgs e)
        {
            UpdateChart();

            if (updatingProgressBar != null && Chart != null)
            {
                updatingProgressBar.Left = (Chart.Width - updatingProgressBar.Width) / 2;
                updatingProgressBar.Top = (Chart.Height - updatingProgressBar.Height) / 2;
            }
            if (Chart != null)
            {
                navigateToTheDataButton.Left = (toolStripContainer.ContentPanel.Width - navigateToTheDataButton.Width) / 2;
                navigateToTheDataButton.Top = (toolStripContainer.ContentPanel.Height - navigateToTheDataButton.Height) / 2;
            }
        }

        /// <summary>
        /// A single new-order form per window, created on first access and reused.
        /// </summary>
        public NewOrderForm NewOrderForm => _newOrderForm ?? (_newOrderForm = new NewOrderForm(this));

        /// <summary>
        /// Every order type, including Market, is given the last clicked price as its target before
        /// the form is shown and focused.
        /// </summary>
        private void ShowOrderWindow(NewOrderForm.OrderTypes type)
        {
            NewOrderForm.TargetPrice = ClickedPrice;
            NewOrderForm.Type = type;

            NewOrderForm.Show();
            NewOrderForm.FocusMe();
        }

        private void OnNewOrder(object sender, EventArgs e)
        {
            ShowOrderWindow(NewOrderForm.OrderTypes.Market);
        }

        /// <summary>
        /// Keeps at most one editor per order ID: an existing editor is reused, otherwise a new one
        /// is created and stored under that ID.
        /// </summary>
        public void EditOrder(Order order)
        {
            UpdateOrderForm editor = OpenEditors.GetValue(order.ID) ?? (OpenEditors[order.ID] = new UpdateOrderForm(this, order));
            editor.Disposed += OnEditorDisposed;
            editor.Show();
        }

        /// <summary>
        /// Disposing an editor removes its order's entry so a later EditOrder creates a fresh form.
        /// </summary>
        private void OnEditorDisposed(object sender, EventArgs e)
        {
            var editor = sender as UpdateOrderForm;
            if (editor != null)
                OpenEditors.Remove(editor.Order.ID);
        }

        /// <summary>
        /// Open order editors keyed by order ID; filled by EditOrder and emptied by
        /// OnEditorDisposed and OnSimulationUpdated.
        /// </summary>
        private readonly Dictionary<int, UpdateOrderForm> OpenEditors = new Dictionary<int, UpdateOrderForm>();

        private void OnBuyLimit(object sender, EventArgs e)
        {
            ShowOrderWindow(NewOrderForm.OrderTypes.BuyLimit);
        }
        private void OnSellLimit(object sender, EventArgs e)
        {
            ShowOrderWindow(NewOrderForm.OrderTypes.SellLimit);
        }
        private void OnBuyStop(object sender, EventArgs e)
        {
            ShowOrderWindow(NewOrderForm.OrderTypes.BuyStop);
        }

        private void OnSellStop(object sender, EventArgs e)
        {
            ShowOrderWindow(NewOrderForm.OrderTypes.SellStop);
        }

        /// <summary>
        /// The keys handled below do not return true, so each of them is still passed on to
        /// Program.Shortcuts and then to the base class.
        /// </summary>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            switch (keyData)
            {
                case Keys.Delete:
                    // Delete removes every selected drawing tool at once.
                    MultiChart.RemoveDrawingTools(MultiChart.SelectedDrawingTools);
                    Chart.Invalidate();
                    break;
                // Undo and redo go through the drawing-tool collection's history and are skipped
                // when the collection is null.
                case Keys.Control | Keys.Z:
                    MultiChart.DrawingTools?.UndoRedo.Undo();
                    Chart.Invalidate();
                    Chart.Update();
                    break;
                case Keys.Control | Keys.Y:
                    MultiChart.DrawingTools?.UndoRedo.Redo();
                    Chart.Invalidate();
                    Chart.Update();
                    break;
                // The numeric-keypad plus and minus keys step the horizontal zoom in the
                // MultiChart settings.
                case Keys.Add:
                    MultiChart.Settings.ZoomIn();
                    UpdateChart();
                    break;
                case Keys.Subtract:
                    MultiChart.Settings.ZoomOut();
                    UpdateChart();
                    break;
                case Keys.F5: // reload custom indicators
                    // Each custom indicator's properties are serialized and deserialized back onto
                    // the same object.
                    foreach (var indicator in MultiChart.Indicators.OfType<Indicator_Custom>())
                        ObjectProperties.Deserialize(indicator, ObjectProperties.Serialize(indicator));
                    break;
            }

            if (Program.Shortcuts.ProcessCmdKey(ref msg, keyData))
                return true;

            return base.ProcessCmdKey(ref msg, keyData);
        }

        /// <summary>
        /// Moves the simulation to the time of the last right-click and raises the main form's
        /// simulation-updated event.
        /// </summary>
        private void OnRewind(object sender, EventArgs e)
        {
            if (Simulation != null)
            {
                Simulation.DateTime = ClickedDateTime;

                MainForm.Current.RaiseSimulationUpdated();
            }
        }

        /// <summary>
        /// Targets one day after the ticker's first data. It asks for confirmation first and then
        /// raises the same update as OnRewind.
        /// </summary>
        private void OnRewindToStart(object sender, EventArgs e)
        {
            if (Simulation != null)
            {
                var dateTime = Ticker.MinDate + TimeSpan.FromDays(1);
                if (Win.ConfirmDialog(Format.R("Rewind to {0}?".Translate(), dateTime.ToDateString())))
                {
                    Simulation.DateTime = Ticker.MinDate + TimeSpan.FromDays(1);

                    MainForm.Current.RaiseSimulationUpdated();
                }
            }
        }

        #region Indicator Chart Window Menu

        /// <summary>
        /// Index 0 of Charts is the price chart, so only sub-charts at index 2 or later may move
        /// up. With [Main, A, B], B can swap with A, while A cannot swap with Main.
        /// </summary>
        private bool CanMoveIndicatorChartUp => MultiChart.Charts.IndexOf(ClickedIndicatorChart) >= 2;

        private void OnIndicatorChart_MoveUp(object sender, EventArgs e)
        {
            if (CanMoveIndicatorChartUp)
            {
                // Moving up swaps the sub-chart with its upper neighbour in place; the list count
                // does not change.
                var index = MultiChart.Charts.IndexOf(ClickedIndicatorChart);
                MultiChart.Charts[index] = MultiChart.Charts[index - 1];
                MultiChart.Charts[index - 1] = ClickedIndicatorChart;
            }
        }

        /// <summary>
        /// Allowed for any chart found in the list that is not last. A missing chart gives index −1
        /// and fails the first test.
        /// </summary>
        private bool CanMoveIndicatorChartDown
        {
            get
            {
                var index = MultiChart.Charts.IndexOf(ClickedIndicatorChart);
                return index >= 0 && index < MultiChart.Charts.Count - 1;
            }
        }
        /// <summary>
        /// Moving down swaps the sub-chart with its lower neighbour in place.
        /// </summary>
        private void OnIndicatorChart_MoveDown(object sender, EventArgs e)
        {
            if (CanMoveIndicatorChartDown)
            {
                var index = MultiChart.Charts.IndexOf(ClickedIndicatorChart);
                MultiChart.Charts[index] = MultiChart.Charts[index + 1];
                MultiChart.Charts[index + 1] = ClickedIndicatorChart;
            }
        }

        /// <summary>
        /// Renames the right-clicked sub-chart; cancelling keeps its name.
        /// </summary>
        private void OnIndicatorChart_Rename(object sender, EventArgs e)
        {
            if (ClickedIndicatorChart != null)
            {
                using (var dialog = new StringDialog
                {
                    Title = "Rename Chart".Translate(),
                    Value = ClickedIndicatorChart.Name,
                })
                {
                    if (dialog.ShowDialog() != DialogResult.OK)
                        return;

                    ClickedIndicatorChart.Name = dialog.Value;
                }
            }
        }

        /// <summary>
        /// Removes the right-clicked sub-chart from the MultiChart's chart list and repaints.
        /// </summary>
        private void OnIndicatorChart_Delete(object sender, EventArgs e)
        {
            Chart.MultiChart.Charts.Remove(ClickedIndicatorChart);
            Chart.Invalidate();
        }

        /// <summary>
        /// Edits the sub-chart's Properties object in a modal form.
        /// </summary>
        private void OnIndicatorChart_Properties(object sender, EventArgs e)
        {
            if (ClickedIndicatorChart != null)
            {
                using (var form = new PropertiesForm())
                {
                    form.Text = "Indicator Chart Properties".Translate();
                    form.Object = ClickedIndicatorChart.Properties;
                    form.ShowDialog();
                }
            }
        }

        #endregion

        #endregion

        #region Save&Load State

        /// <summary>
        /// Writes, in order: version 7, ticker name, timeframe name, the first chart's type as
        /// "Name settings", the first chart, the sub-chart count and each sub-chart, a zero count
        /// for the trailing key/value section, and the MultiChart settings text. The setter must
        /// read the same sequence.
        /// </summary>
        public override string State
        {
            get
            {
                using (var stream = new MemoryWriter(64 * 1024))
                {
                    stream.Write(7); // version

                    stream.Write(Ticker.Name);
                    stream.Write(Timeframe.Name);

                    string typeString = ChartType.Factory.GetName(MultiChart.FirstChart.Type);
                    // Newlines in the type's settings are escaped so the type and its settings fit
                    // one string that the reader splits at the first space.
                    stream.Write(typeString + ' ' + new ObjectProperties(MultiChart.FirstChart.Type).Text.Replace("\n", "\\n"));

                    MultiChart.FirstChart.Save(stream);

                    stream.Write(MultiChart.Charts.Count - 1); // The Main chart is not included into this count
                    // Sub-charts are saved in list order, so their stacking order is restored.
                    foreach (var chart in MultiChart.Charts.Skip(1))
                        chart.Save(stream);

                    // Placeholder kept for compatibility with earlier versions
                    stream.Write(0);

                    // The settings text is written last, after the zero count.
                    stream.Write(new ObjectProperties(MultiChart.Settings).Text);

                    // Base64 turns the binary stream into a plain string for settings storage and
                    // cloning.
                    return Convert.ToBase64String(stream.ToArray());
                }
            }
            set
            {
                // A value without content (per HasValue) leaves the window unchanged.
                if (value.HasValue())
                {
                    using (var stream = new MemoryReader(Convert.FromBase64String(value)))
                    {
                        // Versions 5 and below use OldLoad's layout. Version 6 matches version 7
                        // except that charts are read with OldLoad. Newer versions use Load.
                        int version = stream.ReadInt32();
                        if (version <= 5)
                        {
                            OldLoad(stream, version);
                            return;
                        }
                        string ticker = stream.ReadString();

                        // Ticker is set before Timeframe because the Ticker setter may switch the
                        // timeframe to M1; the saved timeframe then overrides it. Each setter
                        // reloads the chart.
                        Ticker = Program.DataManager.ActiveQuotesDataSet.Quotes[ticker];
                        Timeframe = Timeframe.Get(stream.ReadString());

                        string[] types = stream.ReadString().Split(new[] { ' ' }, 2);

                        // An unknown type name falls back to candlesticks, and its saved settings
                        // are ignored.
                        if (ChartType.Factory.Contains(types[0]))
                        {
                            var type = ChartType.Factory.CreateInstance(types[0]);
                            if (types.Length > 1)
                            {
                                string settings = types[1].Replace("\\n", "\n");
                                ObjectProperties.Deserialize(type, settings);
                            }

                            MultiChart.FirstChart.Type = type;
                        }
                        else
                            MultiChart.FirstChart.Type = new ChartType_Bars_Candlestick();

                        if (version == 6)
                            MultiChart.FirstChart.OldLoad(stream);
                        else
                            MultiChart.FirstChart.Load(stream);

                        MultiChart.FirstChart.Helpers.Add(new Helper_Shifter());

                        // Each saved sub-chart gets a fresh indicators chart with a placeholder
                        // 100×100 rectangle, added and linked to the MultiChart before its own
                        // data is loaded.
                        int charts = stream.ReadInt32();
                        for (int i = 0; i < charts; i++)
                        {
                            var chart = new Chart { Type = new ChartType_Indicators(), Rect = new Rectangle(0, 0, 100, 100), };
                            MultiChart.Charts.Add(chart);
                            chart.MultiChart = MultiChart;
                            if (version == 6)
                                chart.OldLoad(stream);
                            else
                                chart.Load(stream);
                        }

                        // This count matches the zero written by the getter, so a version 7 state
                        // adds no pairs to OldTools.
                        int count = stream.ReadInt32();
                        for (int i = 0; i < count; i++)
                        {
                            string key = stream.ReadString();
                            string value2 = stream.ReadString();
                            OldTools.Add(new KeyValuePair<string, string>(key, value2));
                        }

                        // Restores the MultiChart settings, including zoom and toolbar visibility.
                        new ObjectProperties(MultiChart.Settings).Text = stream.ReadString();
                    }
                }
            }
        }

        /// <summary>
        /// Reads states of versions 5 and below. Compared with the current layout, the horizontal
        /// zoom comes as a string before the first chart, an extra integer follows the sub-charts
        /// from version 3, key/value pairs follow from version 4, and there is no settings text.
        /// </summary>
        private void OldLoad(MemoryReader stream, int version)
        {
            string ticker = stream.ReadString();
            Ticker = Program.DataManager.ActiveQuotesDataSet.Quotes[ticker];
            Timeframe = Timeframe.Get(stream.ReadString());

            string[] types = stream.ReadString().Split(new[] { ' ' }, 2);

            if (ChartType.Factory.Contains(types[0]))
            {
                var type = ChartType.Factory.CreateInstance(types[0]);
                if (types.Length > 1)
                {
                    string settings = types[1].Replace("\\n", "\n");
                    ObjectProperties.Deserialize(type, settings);
                }

                MultiChart.FirstChart.Type = type;
            }
            else
                MultiChart.FirstChart.Type = new ChartType_Bars_Candlestick();

            // A zoom string that does not parse falls back to
            // Program.Settings.DefaultHorizontalZoom.
            MultiChart.Settings.HorizontalZoom = stream.ReadString().ToInt32(Program.Settings.DefaultHorizontalZoom);
            MultiChart.FirstChart.OldLoad(stream);

            MultiChart.FirstChart.Helpers.Add(new Helper_Shifter());

            int charts = stream.ReadInt32();
            for (int i = 0; i < charts; i++)
            {
                var chart = new Chart { Type = new ChartType_Indicators(), Rect = new Rectangle(0, 0, 100, 100), };
                MultiChart.Charts.Add(chart);
                chart.MultiChart = MultiChart;
                chart.OldLoad(stream);
            }

            // From version 3 on, this integer is read and discarded to keep the stream aligned.
            if (version >= 3)
                stream.ReadInt32();

            if (version >= 4)
            {
                int count = stream.ReadInt32();
                for (int i = 0; i < count; i++)
                {
                    string key = stream.ReadString();
                    string value = stream.ReadString();
                    OldTools.Add(new KeyValuePair<string, string>(key, value));
                }
            }
        }

        /// <summary>
        /// Renames the first chart; cancelling keeps the old name.
        /// </summary>
        private void OnRenameChart(object sender, EventArgs e)
        {
            using (var dialog = new StringDialog
            {
                Title = "Rename Chart".Translate(),
                Value = MultiChart.FirstChart.Name,
            })
            {
                if (dialog.ShowDialog() != DialogResult.OK)
                    return;

                MultiChart.FirstChart.Name = dialog.Value;
            }
        }

        /// <summary>
        /// Opens another bar chart for the same ticker and copies this window's layout into it
        /// through State, a full save-and-load round trip.
        /// </summary>
        private void OnCloneChart(object sender, EventArgs e)
        {
            Extentions.ShowBarChart(Ticker, true, false, false).State = State;
        }

        #endregion

        public void ShowOrder(Order order)
        {
            Chart.ShowOrder(order);
        }

        #region Templates

        /// <summary>
        /// Template names are the file names without extension in the templates folder, in natural
        /// order; the folder is scanned again on each enumeration.
        /// </summary>
        private IEnumerable<string> Templates
        {
            get
            {
                foreach (var filePath in Directory.GetFiles(Program.Settings.TemplatesFolder, "*.template").OrderByNatural(x => x))
                    yield return filePath.FileNameWithoutExtention();
            }
        }

        /// <summary>
        /// The last three dropdown items (separator, Save, Manage) are fixed; everything above them
        /// is removed and rebuilt from the current templates.
        /// </summary>
        private void On_Templates_DropDownOpening(object sender, EventArgs e)
        {
            while (toolbar_Templates.DropDownItems.Count > 3)
                toolbar_Templates.DropDownItems.RemoveAt(0);

            foreach (var template in Templates)
            {
                var item = new ToolStripMenuItem(template);
                item.Click += (o, args) => LoadTemplate(template);
                // Each template's shortcut text is looked up under the command ID
                // "Chart/Template/<name>" that UpdateTemplateShortcuts registers.
                item.ShortcutKeyDisplayString = Program.Shortcuts["Chart/Template/" + template];

                toolbar_Templates.DropDownItems.Insert(toolbar_Templates.DropDownItems.Count - 3, item);
            }
        }

        /// <summary>
        /// Saves the MultiChart as a template file named after the entered text through
        /// ToSafeFileName. That name becomes the recent template, and the shortcuts are
        /// re-registered so the new one gets a command.
        /// </summary>
        private void OnSaveTemplate(object sender, EventArgs e)
        {
            using (var dialog = new StringDialog())
            {
                dialog.Title = "Enter template name".Translate();
                dialog.Validator = new StringHasValueValidator();

                if (dialog.ShowDialog() != DialogResult.OK)
                    return;

                if (!dialog.Value.HasValue())
                    return;

                using (var stream = Program.Settings.TemplatesFolder.CombinePath(dialog.Value.ToSafeFileName() + ".template").CreateFile(FileOptions.None))
                {
                    var template = new ChartTemplate
                    {
                        MultiChart = MultiChart,
                    };
                    template.Write(stream);
                }

                Program.Settings.RecentTemplate = dialog.Value;

                UpdateTemplateShortcuts();
            }
        }

        private void OnManageTemplates(object sender, EventArgs e)
        {
            Win.OpenBrowser(Program.Settings.TemplatesFolder);
        }

        /// <summary>
        /// Loads the named template into this window's MultiChart. A missing file is ignored
        /// silently. The recent template is updated only when reading succeeds, and any exception
        /// is shown in an error dialog.
        /// </summary>
        public void LoadTemplate(string name)
        {
            var filePath = Program.Settings.TemplatesFolder.CombinePath(name + ".template");
            if (!filePath.FileExists())
                return;

            try
            {
                using (var stream = filePath.OpenRead(FileOptions.None))
                {
                    var template = new ChartTemplate { MultiChart = MultiChart, };
                    template.Read(stream);
                }
                Program.Settings.RecentTemplate = name;
            }
            catch (Exception ex)
            {
                Win.ErrorDialog(ex.Message);
                // A template that fails to load is reported and kept on disk.
            }
        }

        /// <summary>
        /// Registers one command per template. Its action loads the template into the main form's
        /// active bar chart at the moment it runs, which need not be the window that registered it.
        /// </summary>
        private void UpdateTemplateShortcuts()
        {
            foreach (var template in Templates)
            {
                Program.Shortcuts.Add(new Shortcuts.Command
                {
                    ID = "Chart/Template/" + template,
                    Name = "Chart".Translate() + "/" + "Template".Translate() + "/" + template,
                    Action = () =>
                    {
                        if (MainForm.Current.ActiveBarChart != null)
                            MainForm.Current.ActiveBarChart.LoadTemplate(template);
                    },
                });
            }
        }

        #endregion

        #region Internals

        /// <summary>
        /// Time of the last UpdateUI-driven chart update; starts at construction time, so the first
        /// throttled update waits up to 500 ms.
        /// </summary>
        private DateTime LastChartUpdate = DateTime.Now;
        /// <summary>
        /// Stores the closing window's State in the recently-closed list under the ticker name, a
        /// dot and the current time.
        /// </summary>
        private void OnClosed(object sender, EventArgs eventArgs)
        {
            Program.Settings.AddRecentlyClosedChart(Ticker.Name + '.' + DateTime.Now.ToDateTimeString("-"), State);
        }

        /// <summary>
        /// Jumps to one day after the ticker's first data without a confirmation and without
        /// raising the main form's update event.
        /// </summary>
        private void OnNavigateToData(object sender, EventArgs e)
        {
            Simulation.DateTime = Ticker.MinDate + TimeSpan.FromDays(1);
        }

        #endregion

        #region Indicators

        public IEnumerable<Indicator> Indicators => MultiChart.Indicators;

        /// <summary>
        /// On-chart indicators are added to the price chart itself.
        /// </summary>
        public void AddOnChartIndicator(Indicator indicator)
        {
            MainChart.Add(indicator);
            Chart.Invalidate();
        }

        /// <summary>
        /// Off-chart indicators each get a new indicators sub-chart; its 100×100 rectangle is a
        /// starting value.
        /// </summary>
        public void AddOffChartIndicator(Indicator indicator)
        {
            var chart = new Chart { Type = new ChartType_Indicators(), Rect = new Rectangle(0, 0, 100, 100), };
            Chart.Add(chart);
            chart.Add(indicator);
            Chart.Invalidate();
        }

        /// <summary>
        /// Menu items by key: the factory name for built-in indicators, "MQL." plus name for
        /// MetaTrader ones, "Custom." plus the file name for custom ones. Rebuilt on each opening
        /// and used to copy recent items.
        /// </summary>
        private readonly Dictionary<string, ToolStripMenuItem> IndicatorMenuItems = new Dictionary<string, ToolStripMenuItem>();

        /// <summary>
        /// The user's recent indicators come first, followed by a fixed default list, all gathered
        /// in an OrderedSet.
        /// </summary>
        private IEnumerable<string> RecentlyUsedIndicators
        {
            get
            {
                return new OrderedSet<string>(Program.Settings.RecentIndicators)
                {
                        Indicator.Factory.GetName<Indicator_MovingAverage>(),
                        Indicator.Factory.GetName<Indicator_BollingerBands>(),
                        Indicator.Factory.GetName<Indicator_Volumes>(),
                        Indicator.Factory.GetName<Indicator_MACD>(),
                        Indicator.Factory.GetName<Indicator_AverageTrueRange>(),
                        Indicator.Factory.GetName<Indicator_CommodityChannelIndex>(),
                        Indicator.Factory.GetName<Indicator_RelativeStrengthIndex>(),
                        Indicator.Factory.GetName<Indicator_MoneyFlowIndex>(),
                };
            }
        }

        /// <summary>
        /// Rebuilds the whole indicators menu on each opening. Category submenus are sorted, MQL
        /// and custom indicators are listed from disk, and up to eight recent items are copied to
        /// the top.
        /// </summary>
        private void On_MenuIndicators_Opening(object sender, CancelEventArgs e)
        {
            IndicatorMenuItems.Clear();
            indicatorsMenu.Items.Clear();

            // Trend indicators
            var trend = indicatorsMenu.AddSubMenu("Trend".Translate("Indicators.Trend"));
            trend.DropDown.Items.Add(OnChartIndicator<Indicator_MovingAverage>());
            trend.DropDown.Items.Add(OnChartIndicator<Indicator_BollingerBands>());
            trend.DropDown.Items.Add(OnChartIndicator<Indicator_Envelopes>());
            // Each off-chart item may pass a callback that shapes its new sub-chart before the
            // indicator is added. RSI, for example, fixes the range to 0–100 with level lines at
            // 30 and 70.
            trend.DropDown.Items.Add(OffChartIndicator<Indicator_StandardDeviation>(chart => { chart.FixedMinimum = 0; }));
            trend.DropDown.Items.Add(OnChartIndicator<Indicator_IchimokuKinkoHyo>());
            trend.DropDown.Items.Add(OffChartIndicator<Indicator_AverageDirectionalMovementIndex>());
            trend.DropDown.Items.Add(OnChartIndicator<Indicator_ParabolicSAR>());
            trend.DropDown.Sort();

            // Oscillators
            var oscillators = indicatorsMenu.AddSubMenu("Oscillators".Translate("Indicators.Oscillators"));
            // new double[1] holds a single 0.0, so the MACD sub-chart gets one level line at zero;
            // the account profit/loss charts use the same form.
            oscillators.DropDown.Items.Add(OffChartIndicator<Indicator_MACD>(chart => { chart.Levels = new double[1]; }));
            oscillators.DropDown.Items.Add(OffChartIndicator<Indicator_AverageTrueRange>());
            oscillators.DropDown.Items.Add(OffChartIndicator<Indicator_CommodityChannelIndex>(chart => { chart.Levels = new[] { 100.0, -100 }; }));
            oscillators.DropDown.Items.Add(OffChartIndicator<Indicator_BearsPower>());
            oscillators.DropDown.Items.Add(OffChartIndicator<Indicator_BullsPower>());
            oscillators.DropDown.Items.Add(OffChartIndicator<Indicator_DeMarker>(chart => { chart.FixedMaximum = 1; chart.FixedMinimum = 0; chart.Levels = new[] { 0.30, 0.70 }; }));
            oscillators.DropDown.Items.Add(OffChartIndicator<Indicator_ForceIndex>());
            oscillators.DropDown.Items.Add(OffChartIndicator<Indicator_Momentum>());
            oscillators.DropDown.Items.Add(OffChartIndicator<Indicator_MovingAverageOfOscillator>());
            oscillators.DropDown.Items.Add(OffChartIndicator<Indicator_RelativeStrengthIndex>(chart => { chart.FixedMaximum = 100; chart.FixedMinimum = 0; chart.Levels = new[] { 30.0, 70 }; }));
            oscillators.DropDown.Items.Add(OffChartIndicator<Indicator_RelativeVigorIndex>());
            oscillators.DropDown.Items.Add(OffChartIndicator<Indicator_StochasticOscillator>(chart => { chart.FixedMaximum = 100; chart.FixedMinimum = 0; chart.Levels = new[] { 20.0, 80 }; }));
            oscillators.DropDown.Items.Add(OffChartIndicator<Indicator_WilliamsPercentRange>(chart =>
            {
                chart.FixedMaximum = 0;
                chart.FixedMinimum = -100;
                chart.Levels = new[] { -20.0, -80 };
            }));
            oscillators.DropDown.Sort();

            // Volumes
            var volumes = indicatorsMenu.AddSubMenu("Volumes".Translate("Indicators.Volumes"));
            volumes.DropDown.Items.Add(OffChartIndicator<Indicator_Volumes>(chart => { chart.FixedMinimum = 0; }));
            volumes.DropDown.Items.Add(OffChartIndicator<Indicator_OnBalanceVolume>());
            volumes.DropDown.Items.Add(OffChartIndicator<Indicator_MoneyFlowIndex>(chart =>
            {
                chart.FixedMaximum = 100;
                chart.FixedMinimum = 0;
                chart.Levels = new[] { 20d, 80 };
            }));
            volumes.DropDown.Items.Add(OffChartIndicator<Indicator_AccumulationDistribution>());
            volumes.DropDown.Sort();

            // Bill Williams
            var billWilliams = indicatorsMenu.AddSubMenu("Bill Williams".Translate("Indicators.BillWilliams"));
            billWilliams.DropDown.Items.Add(OnChartIndicator<Indicator_Alligator>());
            billWilliams.DropDown.Items.Add(OffChartIndicator<Indicator_AcceleratorOscillator>());
            billWilliams.DropDown.Items.Add(OffChartIndicator<Indicator_MarketFacilitationIndex>(chart => { chart.FixedMinimum = 0; }));
            billWilliams.DropDown.Items.Add(OffChartIndicator<Indicator_GatorOscillator>());
            billWilliams.DropDown.Items.Add(OnChartIndicator<Indicator_Fractals>());
            billWilliams.DropDown.Items.Add(OffChartIndicator<Indicator_AwesomeOscillator>());
            billWilliams.DropDown.Sort();

            // Account
            var account = indicatorsMenu.AddSubMenu("Account".Translate("Indicators.Account"));
            account.DropDown.Items.Add(OffChartIndicator<Indicator_Account_Balance>());
            account.DropDown.Items.Add(OffChartIndicator<Indicator_Account_ReleasedProfitLoss>(chart => { chart.Levels = new double[1]; }));
            account.DropDown.Items.Add(OffChartIndicator<Indicator_Account_UnreleasedProfitLoss>(chart => { chart.Levels = new double[1]; }));

            #region Custom

            // Copy all the files to the Custom folder. If the same file name exists there, it won't be copied.
            // This ensures that the static indicators are always there
            foreach (var filePath in Directory.GetFiles(Program.Settings.StaticIndicatorsFolder))
            {
                var fileName = filePath.GetFileName();
                var newFilePath = Program.Settings.CustomIndicatorsFolder.CombinePath(fileName);
                if (!newFilePath.FileExists())
                    filePath.CopyFile(newFilePath, true);
            }

            // MQL
            var mql = indicatorsMenu.AddSubMenu("MetaTrader 4 (*.mq4)");

            // Managers flagged hidden are left out of the menu.
            foreach (var manager in Program.MqlIndicatorsManager.Indicators)
            {
                if (!manager.IsHidden)
                    mql.DropDown.Items.Add(MQLIndicator(manager));
            }
            // Sorting happens before the separator and the folder and help links are added, so
            // those stay at the bottom.
            mql.DropDown.Sort();

            mql.DropDown.Items.Add(new ToolStripSeparator());

            var openMqlFolderItem = new ToolStripMenuItem("Open Folder".Translate(), Program.Icons["Folder"]);
            openMqlFolderItem.Click += (o, args) => Win.OpenBrowser(Program.Settings.MQLIndicatorsSourceFolder);
            mql.DropDown.Items.Add(openMqlFolderItem);

            var learnMoreMqlItem = new ToolStripMenuItem("Learn more...".Translate()) { Image = Program.Icons["Help"] };
            learnMoreMqlItem.Click += (o, args) => Win.OpenBrowser(Program.Settings.Help.MqlIndicatorsHelpUrl);
            mql.DropDown.Items.Add(learnMoreMqlItem);

            // Custom
            var custom = indicatorsMenu.AddSubMenu("Custom".Translate("Indicators.Custom"));
            // Every file in the custom-indicators folder becomes an entry, including the static
            // files copied in above.
            foreach (var filePath in Directory.GetFiles(Program.Settings.CustomIndicatorsFolder))
                custom.DropDown.Items.Add(CustomIndicator(filePath));
            custom.DropDown.Sort();

            custom.DropDown.Items.Add(new ToolStripSeparator());

            var openFolderItem = new ToolStripMenuItem("Open Folder".Translate(), Program.Icons["Folder"]);
            openFolderItem.Click += (o, args) => Win.OpenBrowser(Program.Settings.CustomIndicatorsFolder);
            custom.DropDown.Items.Add(openFolderItem);

            var learnMoreItem = new ToolStripMenuItem("Learn more...".Translate()) { Image = Program.Icons["Help"] };
            learnMoreItem.Click += (o, args) => Win.OpenBrowser(Program.Settings.Help.CustomIndicatorsHelpUrl);
            custom.DropDown.Items.Add(learnMoreItem);

            // Experimental
            var experimental = indicatorsMenu.AddSubMenu("Experimental".Translate("Indicators.Experimental"));
            // The experimental submenu holds only a separator and its help link.
            experimental.DropDown.Items.Add(new ToolStripSeparator());
            var learnMoreExperimentalItem = new ToolStripMenuItem("Learn more...".Translate()) { Image = Program.Icons["Help"] };
            learnMoreExperimentalItem.Click += (o, args) => Win.OpenBrowser(Program.Settings.Help.ExperimentalIndicatorsHelpUrl);
            experimental.DropDown.Items.Add(learnMoreExperimentalItem);

            #endregion

            // Recent items are copied because a ToolStripItem can belong to only one menu;
            // inserting at an increasing index keeps the recent order. Keys with no current item
            // are skipped, but the separator is added even when none matched.
            int recentIndex = 0;
            foreach (var indicator in RecentlyUsedIndicators.Take(8))
            {
                var item = IndicatorMenuItems.GetValue(indicator);
                if (item != null)
                    indicatorsMenu.Items.Insert(recentIndex++, item.Copy());
            }
            indicatorsMenu.Items.Insert(recentIndex, new ToolStripSeparator());

            var learnMoreRootItem = new ToolStripMenuItem("Learn more...".Translate()) { Image = Program.Icons["Help"] };
            learnMoreRootItem.Click += (o, args) => Win.OpenBrowser(Program.Settings.Help.IndicatorsHelpUrl);
            indicatorsMenu.Items.Add(learnMoreRootItem);
        }
        /// <summary>
        /// Creates a menu item for a built-in on-chart indicator and registers it under its factory
        /// name. A click builds a fresh instance, shows its properties and, on OK, adds it to the
        /// price chart and records it as recent.
        /// </summary>
        private ToolStripMenuItem OnChartIndicator<T>() where T : Indicator
        {
            string type = Indicator.Factory.GetName<T>();
            var item = new ToolStripMenuItem(type.Translate()) { Image = Program.Icons["Blank"] };
            item.Click += (sender, args) =>
            {
                var indicator = Indicator.Factory.CreateInstance(type);

                using (var form = new PropertiesForm())
                {
                    form.Text = Format.R("{0} Properties".Translate(), indicator.Name);
                    form.Object = indicator;
                    if (form.ShowDialog() != DialogResult.OK) return;
                }

                MainChart.Add(indicator);

                Chart.Invalidate();


                Program.Settings.RecentIndicators.Add(type);
            };
            IndicatorMenuItems[type] = item;
            return item;
        }
        /// <summary>
        /// Like OnChartIndicator, but on OK a new indicators sub-chart is created, the initialize
        /// callback shapes it, and the indicator is added to it.
        /// </summary>
        private ToolStripMenuItem OffChartIndicator<T>(Action<Chart> initialize = null) where T : Indicator
        {
            string type = Indicator.Factory.GetName<T>();
            var item = new ToolStripMenuItem(type.Translate()) { Image = Program.Icons["Blank"] };
            item.Click += (sender, args) =>
            {
                var indicator = Indicator.Factory.CreateInstance(type);

                using (var form = new PropertiesForm())
                {
                    form.Text = Format.R("{0} Properties".Translate(), indicator.Name);
                    form.Object = indicator;
                    if (form.ShowDialog() != DialogResult.OK) return;
                }

                var chart = new Chart { Type = new ChartType_Indicators(), Rect = new Rectangle(0, 0, 100, 100), };
                Chart.Add(chart);
                if (initialize != null)
                    initialize(chart);
                chart.Add(indicator);

                Chart.Invalidate();

                Program.Settings.RecentIndicators.Add(type);
            };
            item.Tag = type;
            IndicatorMenuItems[type] = item;
            return item;
        }
        /// <summary>
        /// A click first checks the MQL source: unconverted files open the help page, load errors
        /// are listed, and a newer required version offers the download page. Unimplemented wrapper
        /// functions abort the click. The indicator is placed only after the properties form
        /// returns OK.
        /// </summary>
        private ToolStripMenuItem MQLIndicator(MqlIndicatorManager manager)
        {
            string text = manager.Name;
            if (manager.Comment.HasValue())
                text += " - " + manager.Comment;
            var item = new ToolStripMenuItem(text) { Image = Program.Icons[manager.Icon] };
            item.Click += (sender, args) =>
            {
                if (!manager.IsConverted)
                {
                    Win.OpenBrowser(Program.Settings.Help.MqlIndicatorsHelpUrl);
                    return;
                }

                var loader = EvlaLia.Data.Wrappers.MQL.MqlLoader.Load(manager.ConvertedFilePath);
                if (loader.HasErrors)
                {
                    Win.ErrorDialog(String.Join("\r\n", loader.Errors.Select(x => x.ToString())));
                    return;
                }

                // The comparison uses the natural string order on the loaded version against the
                // product version; a positive result means the indicator needs a newer product.
                if (Format.NaturalCompareTo(loader.Version, Settings.Product.Version) > 0)
                {
                    if (Win.YesNoCancelDialog(Format.R("This indicator requires {0} v{1} or higher. Download it?", Settings.Product.Name, loader.Version)) == DialogResult.Yes)
                        Win.OpenBrowser(Program.Settings.Help.DownloadUrl);
                    return;
                }

                var indicator = new Indicator_MQL { FilePath = manager.ConvertedFilePath, };
                var wrapper = indicator.GetWrapper(Chart.MainChart);
                if (wrapper.UnimplementedFunctions.Any())
                {
                    Win.ErrorDialog(Format.R("Sorry, but there are some missing functions:\r\n{0}\r\nPlease contact me to fix it.", wrapper.UnimplementedFunctions.Join("\r\n")));
                    return;
                }

                using (var form = new PropertiesForm())
                {
                    form.Text = Format.R("{0} Properties".Translate(), manager.Name);
                    form.Object = indicator;
                    if (form.ShowDialog() != DialogResult.OK) return;

                    // The edited properties are serialized into Settings and the indicator is
                    // reloaded before it is placed on a chart.
                    indicator.Settings = ObjectProperties.Serialize(indicator);
                    indicator.Reload();

                    if (wrapper.IsInSeparateWindow)
                    {
                        var chart = new Chart { Type = new ChartType_Indicators(), Rect = new Rectangle(0, 0, 100, 100), };
                        // Double.MinValue and Double.MaxValue mean no bound here; any other value
                        // is fixed on the new sub-chart.
                        if (wrapper.Minimum != Double.MinValue)
                            chart.FixedMinimum = wrapper.Minimum;
                        if (wrapper.Maximum != Double.MaxValue)
                            chart.FixedMaximum = wrapper.Maximum;
                        Chart.Add(chart);
                        chart.Add(indicator);
                    }
                    else
                        MainChart.Add(indicator);

                    Chart.Invalidate();

                    // The recent key uses the same "MQL." prefix as IndicatorMenuItems so the item
                    // can be found on the next opening.
                    Program.Settings.RecentIndicators.Add("MQL." + manager.Name);
                }
            };
            IndicatorMenuItems["MQL." + manager.Name] = item;
            return item;
        }
        /// <summary>
        /// The properties form comes before compilation. Compile errors end the click with an offer
        /// to open the source file, and nothing is added.
        /// </summary>
        private ToolStripMenuItem CustomIndicator(string filePath)
        {
            string name = filePath.FileNameWithoutExtention();
            var item = new ToolStripMenuItem(name);
            item.Click += (sender, args) =>
            {
                var indicator = new Indicator_Custom { FilePath = filePath, };

                using (var form = new PropertiesForm())
                {
                    form.Text = Format.R("{0} Properties".Translate(), name);
                    form.Object = indicator;
                    if (form.ShowDialog() != DialogResult.OK) return;

                    var loader = CustomIndicatorLoader.Load(filePath);
                    if (loader.HasErrors)
                    {
                        if (Win.YesNoCancelDialog(Format.R("{0} compilation errors found. Edit code?".Translate(), loader.Errors.Length.ToInvariantString()), "Can't add indicator".Translate()) == DialogResult.Yes)
                            Win.OpenBrowser(filePath);
                        return;
                    }

                    var wrapper = loader.CreateWrapper();
                    if (wrapper.SeparateChart)
                    {
                        var chart = new Chart { Type = new ChartType_Indicators(), Rect = new Rectangle(0, 0, 100, 100), };
                        if (wrapper.FixedMinimum != Double.MinValue)
                            chart.FixedMinimum = wrapper.FixedMinimum;
                        if (wrapper.FixedMaximum != Double.MaxValue)
                            chart.FixedMaximum = wrapper.FixedMaximum;
                        // Levels and timeframes from the compiled indicator are applied only when
                        // it runs in its own sub-chart.
                        chart.Levels = wrapper.Levels;
                        indicator.Timeframes = wrapper.Timeframes;
                        Chart.Add(chart);
                        chart.Add(indicator);
                    }
                    else
                        MainChart.Add(indicator);
                    Chart.Invalidate();

                    Program.Settings.RecentIndicators.Add("Custom." + name);
                }
            };
            IndicatorMenuItems["Custom." + name] = item;
            return item;
        }
        /// <summary>
        /// Lock, reset and delete act on the last right-clicked indicator and then repaint.
        /// </summary>
        private void OnLockIndicator(object sender, EventArgs e)
        {
            if (ClickedIndicator != null)
                ClickedIndicator.Locked = !ClickedIndicator.Locked;
            Chart.Invalidate();
        }
        private void OnResetIndicator(object sender, EventArgs e)
        {
            if (ClickedIndicator != null)
                ClickedIndicator.ResetToDefaults();
            Chart.Invalidate();
        }
        private void OnDeleteIndicator(object sender, EventArgs e)
        {
            if (ClickedIndicator != null)
                MultiChart.Remove(ClickedIndicator);
            Chart.Invalidate();
        }

        /// <summary>
        /// Edits the right-clicked indicator without translating its property names. On OK it
        /// stores the serialized properties in Settings and reloads.
        /// </summary>
        private void OnIndicatorProperties(object sender, EventArgs e)
        {
            if (ClickedIndicator != null)
            {
                using (var form = new PropertiesForm { Translate = false })
                {
                    form.Text = Format.R("{0} Properties".Translate(), ClickedIndicator.Name);
                    form.Object = ClickedIndicator;
                    if (form.ShowDialog() != DialogResult.OK)
                        return;

                    ClickedIndicator.Settings = ObjectProperties.Serialize(ClickedIndicator);
                    ClickedIndicator.Reload();
                }
            }
        }

        /// <summary>
        /// Reloads the last right-clicked indicator.
        /// </summary>
        private void OnReloadIndicator(object sender, EventArgs e)
        {
            ClickedIndicator.Reload();
        }

        /// <summary>
        /// Opens the source file of a right-clicked custom indicator; other kinds are ignored.
        /// </summary>
        private void OnEditIndicatorSource(object sender, EventArgs e)
        {
            var indicator = ClickedIndicator as Indicator_Custom;
            if (indicator != null)
                Win.OpenBrowser(indicator.FilePath);
        }

        /// <summary>
        /// Opens the indicators dialog with all of the MultiChart's indicators, listed and
        /// preselected.
        /// </summary>
        private void OnIndicators(object sender, EventArgs e)
        {
            var selectedObjects = MultiChart.Indicators.ToArray();
            using (var form = new IndicatorsForm
            {
                MultiChart = MultiChart,
                AllObjects = selectedObjects.Length > 0 ? selectedObjects : MultiChart.Indicators.ToArray(),
                SelectedObjects = selectedObjects.Length > 0 ? selectedObjects : new Indicator[0],
            })
                form.ShowDialog();
        }

        #endregion

        #region Experts

        public IEnumerable<Expert> Experts => MultiChart.Experts;

        private readonly Dictionary<string, ToolStripMenuItem> ExpertsMenuItems = new Dictionary<string, ToolStripMenuItem>();

        /// <summary>
        /// Unlike indicators, recent experts have no default entries.
        /// </summary>
        private IEnumerable<string> RecentlyUsedExperts
        {
            get
            {
                return new OrderedSet<string>(Program.Settings.RecentExperts);
            }
        }

        /// <summary>
        /// Rebuilds the experts menu on each opening: an MQL submenu, up to eight recent experts
        /// copied to the top, then Backtesting and the help link. Keys use the "MQL." prefix as for
        /// indicators.
        /// </summary>
        private void On_ExpertsMenu_Opening(object sender, CancelEventArgs e)
        {
            ExpertsMenuItems.Clear();
            expertsMenu.Items.Clear();

            // MQL
            var mql = expertsMenu.AddSubMenu("MetaTrader 4 (*.mq4)");

            foreach (var manager in Program.MqlExpertsManager.Experts)
            {
                if (!manager.IsHidden)
                    mql.DropDown.Items.Add(MQLExpert(manager));
            }
            mql.DropDown.Sort();

            mql.DropDown.Items.Add(new ToolStripSeparator());

            var openMqlFolderItem = new ToolStripMenuItem("Open Folder".Translate(), Program.Icons["Folder"]);
            openMqlFolderItem.Click += (o, args) => Win.OpenBrowser(Program.Settings.MQLExpertsSourceFolder);
            mql.DropDown.Items.Add(openMqlFolderItem);

            var learnMoreMqlItem = new ToolStripMenuItem("Learn more...".Translate()) { Image = Program.Icons["Help"] };
            learnMoreMqlItem.Click += (o, args) => Win.OpenBrowser(Program.Settings.Help.MqlExpertsHelpUrl);
            mql.DropDown.Items.Add(learnMoreMqlItem);

            int recentIndex = 0;
            foreach (var indicator in RecentlyUsedExperts.Take(8))
            {
                var item = ExpertsMenuItems.GetValue(indicator);
                if (item != null)
                    expertsMenu.Items.Insert(recentIndex++, item.Copy());
            }
            expertsMenu.Items.Insert(recentIndex, new ToolStripSeparator());

            var backtestingItem = new ToolStripMenuItem("Backtesting".Translate()) { Image = Program.Icons["Backtesting"] };
            backtestingItem.Click += OnExpertBacktesting;
            expertsMenu.Items.Add(backtestingItem);

            var learnMoreRootItem = new ToolStripMenuItem("Learn more...".Translate()) { Image = Program.Icons["Help"] };
            learnMoreRootItem.Click += (o, args) => Win.OpenBrowser(Program.Settings.Help.ExpertsHelpUrl);
            expertsMenu.Items.Add(learnMoreRootItem);
        }

        /// <summary>
        /// Follows the same checks and placement as MQLIndicator, except that the expert is
        /// reloaded without first storing serialized settings.
        /// </summary>
        private ToolStripMenuItem MQLExpert(MqlExpertManager manager)
        {
            string text = manager.Name;
            if (manager.Comment.HasValue())
                text += " - " + manager.Comment;
            var item = new ToolStripMenuItem(text) { Image = Program.Icons[manager.Icon] };
            item.Click += (sender, args) =>
            {
                if (!manager.IsConverted)
                {
                    Win.OpenBrowser(Program.Settings.Help.MqlExpertsHelpUrl);
                    return;
                }

                var loader = EvlaLia.Data.Wrappers.MQL.MqlLoader.Load(manager.ConvertedFilePath);
                if (loader.HasErrors)
                {
                    Win.ErrorDialog(String.Join("\r\n", loader.Errors.Select(x => x.ToString())));
                    return;
                }

                if (Format.NaturalCompareTo(loader.Version, Settings.Product.Version) > 0)
                {
                    if (Win.YesNoCancelDialog(Format.R("This expert requires {0} v{1} or higher. Download it?", Settings.Product.Name, loader.Version)) == DialogResult.Yes)
                        Win.OpenBrowser(Program.Settings.Help.DownloadUrl);
                    return;
                }

                var expert = new Expert_MQL { FilePath = manager.ConvertedFilePath, };
                var wrapper = expert.GetWrapper(Chart.MainChart);
                if (wrapper.UnimplementedFunctions.Any())
                {
                    Win.ErrorDialog(Format.R("Sorry, but there are some missing functions:\r\n{0}\r\nPlease contact me to fix it.", wrapper.UnimplementedFunctions.Join("\r\n")));
                    return;
                }

                using (var form = new PropertiesForm())
                {
                    form.Text = Format.R("{0} Properties".Translate(), manager.Name);
                    form.Object = expert;
                    if (form.ShowDialog() != DialogResult.OK) return;

                    expert.Reload();

                    if (wrapper.IsInSeparateWindow)
                    {
                        var chart = new Chart { Type = new ChartType_Indicators(), Rect = new Rectangle(0, 0, 100, 100), };
                        if (wrapper.Minimum != Double.MinValue)
                            chart.FixedMinimum = wrapper.Minimum;
                        if (wrapper.Maximum != Double.MaxValue)
                            chart.FixedMaximum = wrapper.Maximum;
                        Chart.Add(chart);
                        chart.Add(expert);
                    }
                    else
                        MainChart.Add(expert);

                    Chart.Invalidate();

                    Program.Settings.RecentExperts.Add("MQL." + manager.Name);
                }
            };
            ExpertsMenuItems["MQL." + manager.Name] = item;
            return item;
        }

        /// <summary>
        /// Opens the experts dialog with all of the MultiChart's experts, listed and preselected.
        /// </summary>
        private void OnExpertsDialog(object sender, EventArgs e)
        {
            var selectedObjects = MultiChart.Experts.ToArray();
            using (var form = new ExpertsForm
            {
                MultiChart = MultiChart,
                AllObjects = selectedObjects.Length > 0 ? selectedObjects : MultiChart.Experts.ToArray(),
                SelectedObjects = selectedObjects.Length > 0 ? selectedObjects : new Expert[0],
            })
                form.ShowDialog();
        }

        /// <summary>
        /// Opens a non-modal backtesting form seeded with this window's ticker, simulation and the
        /// MultiChart's timeframe.
        /// </summary>
        private void OnExpertBacktesting(object sender, EventArgs e)
        {
            new BacktestingForm
            {
                Ticker = Ticker,
                Simulation = Simulation,
                Timeframe = Chart.MultiChart.Timeframe,
            }.Show();
        }

        #endregion

        #endregion

        #region Designer

        private IContainer components;
        private ToolStripContainer toolStripContainer;
        private ToolStrip toolbar_Top;
        private ToolStripDropDownButton toolbar_Type;
        private ContextMenuStrip typesMenu;
        private ToolStripDropDownButton toolbar_Indicators;
        private ContextMenuStrip indicatorsMenu;
        private ToolStripSeparator toolStripSeparator4;
        private ToolStripSeparator toolStripSeparator7;
        private ContextMenuStrip contextMenu;
        private ToolStripSeparator toolStripSeparator8;
        private ToolStripMenuItem menu_NewOrder;
        private ToolStripMenuItem menu_BuyLimit;
        private ToolStripMenuItem menu_SellLimit;
        private ToolStripMenuItem menu_BuyStop;
        private ToolStripMenuItem menu_SellStop;
        private ToolStripButton toolbar_NewOrder;
        private ToolStripMenuItem menu_Rewind;
        private ContextMenuStrip indicatorMenu;
        private ToolStripMenuItem menu_Indicator_Delete;
        private ToolStripMenuItem menu_Indicator_Properties;
        private ToolStripMenuItem menu_Indicator_Name;
        private ToolStripSeparator toolStripSeparator1;
        private ContextMenuStrip indicatorWindowMenu;
        private ToolStripMenuItem menu_IndicatorChart_MoveUpMenuItem;
        private ToolStripMenuItem menu_IndicatorChart_MoveDownMenuItem;
        private ToolStripMenuItem menu_IndicatorChart_DeleteWindowMenuItem;
        private ToolStripMenuItem propertiesToolStripMenuItem;
        private ToolStripMenuItem menu_Indicator_Reload;
        private ToolStripMenuItem menu_Indicator_EditSource;
        private ContextMenuStrip timeframeMenu;
        private ToolStripMenuItem newTimeframeToolStripMenuItem;
        private ToolStripMenuItem deleteTimeFrameToolStripMenuItem;
        private ProgressBar updatingProgressBar;
        private ToolStripButton toolbar_NewTimeframeButton;
        private ToolStripMenuItem menu_RewindToStart;
        private ToolStripDropDownButton toolbar_Templates;
        private ToolStripSeparator toolStripSeparator2;
        private ToolStripMenuItem toolbar_Templates_Save;
        private ToolStripMenuItem toolbar_Templates_Manage;
        private DrawingToolToolbar drawingToolToolbar;
        private ToolStripButton cloneSelectedToolButton;
        private ToolStripButton deleteSelectedToolButton;
        /// <summary>
        /// The zoom sliders' ValueChanged handlers are attached in InitializeComponent; UpdateUI
        /// and ResizeZoomSliders detach the horizontal one while writing its value.
        /// </summary>
        private ColorSlider zoomHorizontalBar;
        private ColorSlider zoomVerticalBar;
        private ToolStripMenuItem menu_CloneChart;
        private Button navigateToTheDataButton;
        private ToolStripMenuItem renameWindowToolStripMenuItem;
        private ToolStripMenuItem renameChartToolStripMenuItem;
        private ToolStripMenuItem menu_Indicator_Lock;
        private ToolStripMenuItem menu_Indicator_Reset;
        private ToolStripMenuItem menu_Objects;
        private ToolStripButton toggleDrawingToolbarButton;
        private ToolStripButton toggleFavoritesToolbarButton;
        private ToolStripDropDownButton toolbar_Experts;
        private ContextMenuStrip expertsMenu;
        private ToolStripSeparator toolStripSeparator3;
        private ToolStripMenuItem menu_Indicators;
        private ToolStripMenuItem menu_Experts;

        /// <summary>
        /// Disposes the component container that owns the context menus, then the base window.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates and wires every designer control. Several handlers depend on what it sets up:
        /// the context menu's fixed items starting with New Order, the templates dropdown ending in
        /// three fixed items, and the placeholder separators in the type, indicator and expert
        /// menus that their Opening handlers clear. It also hooks Load and Resize.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            var resources = new ComponentResourceManager(typeof(Window_BarChart));
            toolStripContainer = new ToolStripContainer();
            navigateToTheDataButton = new Button();
            zoomVerticalBar = new ColorSlider();
            zoomHorizontalBar = new ColorSlider();
            drawingToolToolbar = new DrawingToolToolbar();
            cloneSelectedToolButton = new ToolStripButton();
            deleteSelectedToolButton = new ToolStripButton();
            updatingProgressBar = new ProgressBar();
            toolbar_Top = new ToolStrip();
            toggleDrawingToolbarButton = new ToolStripButton();
            toolbar_Type = new ToolStripDropDownButton();
            typesMenu = new ContextMenuStrip(components);
            toolStripSeparator4 = new ToolStripSeparator();
            toolbar_Indicators = new ToolStripDropDownButton();
            indicatorsMenu = new ContextMenuStrip(components);
            toolStripSeparator7 = new ToolStripSeparator();
            toolbar_Experts = new ToolStripDropDownButton();
            expertsMenu = new ContextMenuStrip(components);
            toolStripSeparator3 = new ToolStripSeparator();
            toolbar_NewOrder = new ToolStripButton();
            toolbar_NewTimeframeButton = new ToolStripButton();
            toolbar_Templates = new ToolStripDropDownButton();
            toolStripSeparator2 = new ToolStripSeparator();
            toolbar_Templates_Save = new ToolStripMenuItem();
            toolbar_Templates_Manage = new ToolStripMenuItem();
            toggleFavoritesToolbarButton = new ToolStripButton();
            contextMenu = new ContextMenuStrip(components);
            menu_NewOrder = new ToolStripMenuItem();
            menu_BuyLimit = new ToolStripMenuItem();
            menu_SellLimit = new ToolStripMenuItem();
            menu_BuyStop = new ToolStripMenuItem();
            menu_SellStop = new ToolStripMenuItem();
            menu_Rewind = new ToolStripMenuItem();
            menu_RewindToStart = new ToolStripMenuItem();
            toolStripSeparator8 = new ToolStripSeparator();
            renameChartToolStripMenuItem = new ToolStripMenuItem();
            menu_CloneChart = new ToolStripMenuItem();
            menu_Objects = new ToolStripMenuItem();
            menu_Indicators = new ToolStripMenuItem();
            menu_Experts = new ToolStripMenuItem();
            indicatorMenu = new ContextMenuStrip(components);
            menu_Indicator_Name = new ToolStripMenuItem();
            toolStripSeparator1 = new ToolStripSeparator();
            menu_Indicator_Properties = new ToolStripMenuItem();
            menu_Indicator_Reset = new ToolStripMenuItem();
            menu_Indicator_Reload = new ToolStripMenuItem();
            menu_Indicator_EditSource = new ToolStripMenuItem();
            menu_Indicator_Lock = new ToolStripMenuItem();
            menu_Indicator_Delete = new ToolStripMenuItem();
            indicatorWindowMenu = new ContextMenuStrip(components);
            menu_IndicatorChart_MoveUpMenuItem = new ToolStripMenuItem();
            menu_IndicatorChart_MoveDownMenuItem = new ToolStripMenuItem();
            renameWindowToolStripMenuItem = new ToolStripMenuItem();
            menu_IndicatorChart_DeleteWindowMenuItem = new ToolStripMenuItem();
            propertiesToolStripMenuItem = new ToolStripMenuItem();
            timeframeMenu = new ContextMenuStrip(components);
            newTimeframeToolStripMenuItem = new ToolStripMenuItem();
            deleteTimeFrameToolStripMenuItem = new ToolStripMenuItem();
            toolStripContainer.ContentPanel.SuspendLayout();
            toolStripContainer.TopToolStripPanel.SuspendLayout();
            toolStripContainer.SuspendLayout();
            drawingToolToolbar.SuspendLayout();
            toolbar_Top.SuspendLayout();
            typesMenu.SuspendLayout();
            indicatorsMenu.SuspendLayout();
            expertsMenu.SuspendLayout();
            contextMenu.SuspendLayout();
            indicatorMenu.SuspendLayout();
            indicatorWindowMenu.SuspendLayout();
            timeframeMenu.SuspendLayout();
            SuspendLayout();
            // 
            // toolStripContainer
            // 
            toolStripContainer.ContentPanel.Controls.Add(navigateToTheDataButton);
            toolStripContainer.ContentPanel.Controls.Add(zoomVerticalBar);
            toolStripContainer.ContentPanel.Controls.Add(zoomHorizontalBar);
            toolStripContainer.ContentPanel.Controls.Add(drawingToolToolbar);
            toolStripContainer.ContentPanel.Controls.Add(updatingProgressBar);
            toolStripContainer.ContentPanel.Margin = new Padding(6);
            toolStripContainer.ContentPanel.Size = new Size(1502, 821);
            toolStripContainer.Dock = DockStyle.Fill;
            toolStripContainer.Location = new Point(0, 0);
            toolStripContainer.Margin = new Padding(6);
            toolStripContainer.Name = "toolStripContainer";
            toolStripContainer.Size = new Size(1502, 867);
            toolStripContainer.TabIndex = 0;
            toolStripContainer.Text = "toolStripContainer1";
            toolStripContainer.TopToolStripPanel.BackColor = Color.Black;
            toolStripContainer.TopToolStripPanel.Controls.Add(toolbar_Top);
            toolStripContainer.TopToolStripPanel.ForeColor = Color.White;
            // 
            // navigateToTheDataButton
            // 
            navigateToTheDataButton.Font = new Font("Segoe UI", 9.75F, FontStyle.Regular, GraphicsUnit.Point, (byte)204);
            navigateToTheDataButton.ForeColor = Color.DimGray;
            navigateToTheDataButton.Location = new Point(184, 456);
            navigateToTheDataButton.Margin = new Padding(6);
            navigateToTheDataButton.Name = "navigateToTheDataButton";
            navigateToTheDataButton.Size = new Size(1140, 63);
            navigateToTheDataButton.TabIndex = 5;
            navigateToTheDataButton.Text = "The data for this ticker begins on {0}. Click here to get there. >>";
            navigateToTheDataButton.UseVisualStyleBackColor = true;
            navigateToTheDataButton.Click += OnNavigateToData;
            // 
            // zoomVerticalBar
            // 
            zoomVerticalBar.BackColor = Color.Transparent;
            zoomVerticalBar.BarInnerColor = Color.Silver;
            zoomVerticalBar.BarPenColorBottom = Color.Silver;
            zoomVerticalBar.BarPenColorTop = Color.Silver;
            zoomVerticalBar.BorderRoundRectSize = new Size(1, 1);
            zoomVerticalBar.DrawSemitransparentThumb = false;
            zoomVerticalBar.ElapsedInnerColor = Color.Silver;
            zoomVerticalBar.ElapsedPenColorBottom = Color.Silver;
            zoomVerticalBar.ElapsedPenColorTop = Color.Silver;
            zoomVerticalBar.Font = new Font("Microsoft Sans Serif", 6F);
            zoomVerticalBar.ForeColor = Color.White;
            zoomVerticalBar.LargeChange = 20u;
            zoomVerticalBar.Location = new Point(6, 583);
            zoomVerticalBar.Margin = new Padding(6);
            zoomVerticalBar.MouseWheelBarPartitions = 20;
            zoomVerticalBar.Name = "zoomVerticalBar";
            zoomVerticalBar.Orientation = Orientation.Vertical;
            zoomVerticalBar.ScaleDivisions = 10;
            zoomVerticalBar.ScaleSubDivisions = 5;
            zoomVerticalBar.ShowDivisionsText = true;
            zoomVerticalBar.ShowSmallScale = false;
            zoomVerticalBar.Size = new Size(42, 183);
            zoomVerticalBar.SmallChange = 20u;
            zoomVerticalBar.TabIndex = 4;
            zoomVerticalBar.TabStop = false;
            zoomVerticalBar.Text = "Horizontal Zoom";
            zoomVerticalBar.ThumbInnerColor = Color.FromArgb(21, 56, 152);
            zoomVerticalBar.ThumbPenColor = Color.FromArgb(21, 56, 152);
            zoomVerticalBar.ThumbRoundRectSize = new Size(16, 16);
            zoomVerticalBar.ThumbSize = new Size(16, 16);
            zoomVerticalBar.TickAdd = 0F;
            zoomVerticalBar.TickColor = Color.White;
            zoomVerticalBar.TickDivide = 0F;
            zoomVerticalBar.TickStyle = TickStyle.None;
            zoomVerticalBar.ValueChanged += On_ZoomVerticalBar_ValueChanged;
            // 
            // zoomHorizontalBar
            // 
            zoomHorizontalBar.BackColor = Color.Transparent;
            zoomHorizontalBar.BarPenColorBottom = Color.FromArgb(87, 94, 110);
            zoomHorizontalBar.BarPenColorTop = Color.FromArgb(55, 60, 74);
            zoomHorizontalBar.BorderRoundRectSize = new Size(1, 1);
            zoomHorizontalBar.DrawSemitransparentThumb = false;
            zoomHorizontalBar.ElapsedInnerColor = Color.FromArgb(21, 56, 152);
            zoomHorizontalBar.ElapsedPenColorBottom = Color.FromArgb(99, 130, 208);
            zoomHorizontalBar.ElapsedPenColorTop = Color.FromArgb(95, 140, 180);
            zoomHorizontalBar.Font = new Font("Microsoft Sans Serif", 6F);
            zoomHorizontalBar.ForeColor = Color.White;
            zoomHorizontalBar.LargeChange = 20u;
            zoomHorizontalBar.Location = new Point(48, 773);
            zoomHorizontalBar.Margin = new Padding(6);
            zoomHorizontalBar.MouseWheelBarPartitions = 20;
            zoomHorizontalBar.Name = "zoomHorizontalBar";
            zoomHorizontalBar.ScaleDivisions = 10;
            zoomHorizontalBar.ScaleSubDivisions = 5;
            zoomHorizontalBar.ShowDivisionsText = true;
            zoomHorizontalBar.ShowSmallScale = false;
            zoomHorizontalBar.Size = new Size(190, 40);
            zoomHorizontalBar.SmallChange = 20u;
            zoomHorizontalBar.TabIndex = 3;
            zoomHorizontalBar.TabStop = false;
            zoomHorizontalBar.Text = "Horizontal Zoom";
            zoomHorizontalBar.ThumbInnerColor = Color.FromArgb(21, 56, 152);
            zoomHorizontalBar.ThumbPenColor = Color.FromArgb(21, 56, 152);
            zoomHorizontalBar.ThumbRoundRectSize = new Size(16, 16);
            zoomHorizontalBar.ThumbSize = new Size(16, 16);
            zoomHorizontalBar.TickAdd = 0F;
            zoomHorizontalBar.TickColor = Color.White;
            zoomHorizontalBar.TickDivide = 0F;
            zoomHorizontalBar.TickStyle = TickStyle.None;
            zoomHorizontalBar.ValueChanged += On_ZoomHorizontalBar_ValueChanged;
            // 
            // drawingToolToolbar
            // 
            drawingToolToolbar.CanOverflow = false;
            drawingToolToolbar.Dock = DockStyle.None;
            drawingToolToolbar.Font = new Font("Segoe UI", 9.75F, FontStyle.Regular, GraphicsUnit.Point, (byte)204);
            drawingToolToolbar.GripMargin = new Padding(0);
            drawingToolToolbar.GripStyle = ToolStripGripStyle.Hidden;
            drawingToolToolbar.ImageScalingSize = new Size(32, 32);
            drawingToolToolbar.Items.AddRange(new ToolStripItem[] { cloneSelectedToolButton, deleteSelectedToolButton });
            drawingToolToolbar.LayoutStyle = ToolStripLayoutStyle.Flow;
            drawingToolToolbar.Location = new Point(662, 8);
            drawingToolToolbar.Name = "drawingToolToolbar";
            drawingToolToolbar.Padding = new Padding(0);
            drawingToolToolbar.Size = new Size(92, 10);
            drawingToolToolbar.TabIndex = 2;
            drawingToolToolbar.Text = "toolStrip1";
            drawingToolToolbar.Tool = null;
            // 
            // cloneSelectedToolButton
            // 
            cloneSelectedToolButton.DisplayStyle = ToolStripItemDisplayStyle.Image;
            cloneSelectedToolButton.Font = new Font("Segoe UI", 9.75F, FontStyle.Regular, GraphicsUnit.Point, (byte)204);
            cloneSelectedToolButton.ImageTransparentColor = Color.Magenta;
            cloneSelectedToolButton.Name = "cloneSelectedToolButton";
            cloneSelectedToolButton.Size = new Size(46, 4);
            cloneSelectedToolButton.Text = "Clone";
            cloneSelectedToolButton.Click += OnCloneSelectedTool;
            // 
            // deleteSelectedToolButton
            // 
            deleteSelectedToolButton.DisplayStyle = ToolStripItemDisplayStyle.Image;
            deleteSelectedToolButton.ImageTransparentColor = Color.Magenta;
            deleteSelectedToolButton.Name = "deleteSelectedToolButton";
            deleteSelectedToolButton.Size = new Size(46, 4);
            deleteSelectedToolButton.Text = "Delete";
            deleteSelectedToolButton.Click += OnDeleteSelectedTool;
            // 
            // updatingProgressBar
            // 
            updatingProgressBar.ForeColor = Color.FromArgb(0, 174, 219);
            updatingProgressBar.Location = new Point(312, 425);
            updatingProgressBar.Margin = new Padding(6);
            updatingProgressBar.MarqueeAnimationSpeed = 10;
            updatingProgressBar.Name = "updatingProgressBar";
            updatingProgressBar.Size = new Size(894, 19);
            updatingProgressBar.Style = ProgressBarStyle.Continuous;
            updatingProgressBar.TabIndex = 1;
            // 
            // toolbar_Top
            // 
            toolbar_Top.AllowMerge = false;
            toolbar_Top.CanOverflow = false;
            toolbar_Top.Dock = DockStyle.None;
            toolbar_Top.Font = new Font("Segoe UI", 9.75F, FontStyle.Regular, GraphicsUnit.Point, (byte)204);
            toolbar_Top.GripMargin = new Padding(0);
            toolbar_Top.GripStyle = ToolStripGripStyle.Hidden;
            toolbar_Top.ImageScalingSize = new Size(32, 32);
            toolbar_Top.Items.AddRange(new ToolStripItem[] { toggleDrawingToolbarButton, toolbar_Type, toolbar_Indicators, toolbar_Experts, toolbar_NewOrder, toolbar_NewTimeframeButton, toolbar_Templates, toggleFavoritesToolbarButton });
            toolbar_Top.Location = new Point(0, 0);
            toolbar_Top.Name = "toolbar_Top";
            toolbar_Top.ShowItemToolTips = false;
            toolbar_Top.Size = new Size(1502, 46);
            toolbar_Top.Stretch = true;
            toolbar_Top.TabIndex = 0;
            // 
            // toggleDrawingToolbarButton
            // 
            toggleDrawingToolbarButton.AutoSize = false;
            toggleDrawingToolbarButton.DisplayStyle = ToolStripItemDisplayStyle.Image;
            toggleDrawingToolbarButton.Image = (Image)resources.GetObject("toggleDrawingToolbarButton.Image");
            toggleDrawingToolbarButton.ImageTransparentColor = Color.Magenta;
            toggleDrawingToolbarButton.Name = "toggleDrawingToolbarButton";
            toggleDrawingToolbarButton.Size = new Size(46, 22);
            toggleDrawingToolbarButton.Click += OnToggleDrawingToolbar;
            // 
            // toolbar_Type
            // 
            toolbar_Type.DropDown = typesMenu;
            toolbar_Type.ImageTransparentColor = Color.Magenta;
            toolbar_Type.Name = "toolbar_Type";
            toolbar_Type.Size = new Size(99, 40);
            toolbar_Type.Tag = "";
            toolbar_Type.Text = "Chart";
            // 
            // typesMenu
            // 
            typesMenu.Font = new Font("Segoe UI", 9.75F, FontStyle.Regular, GraphicsUnit.Point, (byte)204);
            typesMenu.ImageScalingSize = new Size(32, 32);
            typesMenu.Items.AddRange(new ToolStripItem[] { toolStripSeparator4 });
            typesMenu.Name = "menuTypes";
            typesMenu.OwnerItem = toolbar_Type;
            typesMenu.Size = new Size(61, 10);
            typesMenu.Opening += On_MenuTypes_Opening;
            // 
            // toolStripSeparator4
            // 
            toolStripSeparator4.Name = "toolStripSeparator4";
            toolStripSeparator4.Size = new Size(57, 6);
            // 
            // toolbar_Indicators
            // 
            toolbar_Indicators.DropDown = indicatorsMenu;
            toolbar_Indicators.ImageTransparentColor = Color.Magenta;
            toolbar_Indicators.Name = "toolbar_Indicators";
            toolbar_Indicators.Size = new Size(197, 40);
            toolbar_Indicators.Tag = "View.Chart.Toolbar.NewIndicator";
            toolbar_Indicators.Text = "New Indicator";
            // 
            // indicatorsMenu
            // 
            indicatorsMenu.Font = new Font("Segoe UI", 9.75F);
            indicatorsMenu.ImageScalingSize = new Size(32, 32);
            indicatorsMenu.Items.AddRange(new ToolStripItem[] { toolStripSeparator7 });
            indicatorsMenu.Name = "menuIndicators";
            indicatorsMenu.OwnerItem = toolbar_Indicators;
            indicatorsMenu.Size = new Size(61, 10);
            indicatorsMenu.Opening += On_MenuIndicators_Opening;
            // 
            // toolStripSeparator7
            // 
            toolStripSeparator7.Name = "toolStripSeparator7";
            toolStripSeparator7.Size = new Size(57, 6);
            // 
            // toolbar_Experts
            // 
            toolbar_Experts.DropDown = expertsMenu;
            toolbar_Experts.ImageTransparentColor = Color.Magenta;
            toolbar_Experts.Name = "toolbar_Experts";
            toolbar_Experts.Size = new Size(120, 40);
            toolbar_Experts.Tag = "View.Chart.Toolbar.Experts";
            toolbar_Experts.Text = "Experts";
            // 
            // expertsMenu
            // 
            expertsMenu.Font = new Font("Segoe UI", 9.75F);
            expertsMenu.ImageScalingSize = new Size(32, 32);
            expertsMenu.Items.AddRange(new ToolStripItem[] { toolStripSeparator3 });
            expertsMenu.Name = "menuIndicators";
            expertsMenu.OwnerItem = toolbar_Experts;
            expertsMenu.Size = new Size(61, 10);
            expertsMenu.Opening += On_ExpertsMenu_Opening;
            // 
            // toolStripSeparator3
            // 
            toolStripSeparator3.Name = "toolStripSeparator3";
            toolStripSeparator3.Size = new Size(57, 6);
            // 
            // toolbar_NewOrder
            // 
            toolbar_NewOrder.ImageTransparentColor = Color.Magenta;
            toolbar_NewOrder.Name = "toolbar_NewOrder";
            toolbar_NewOrder.Size = new Size(145, 40);
            toolbar_NewOrder.Tag = "View.Chart.Toolbar.NewOrder";
            toolbar_NewOrder.Text = "New Order";
            toolbar_NewOrder.Click += OnNewOrder;
            // 
            // toolbar_NewTimeframeButton
            // 
            toolbar_NewTimeframeButton.DisplayStyle = ToolStripItemDisplayStyle.Image;
            toolbar_NewTimeframeButton.ImageTransparentColor = Color.Magenta;
            toolbar_NewTimeframeButton.Name = "toolbar_NewTimeframeButton";
            toolbar_NewTimeframeButton.Size = new Size(46, 40);
            toolbar_NewTimeframeButton.Tag = "View.Chart.Toolbar.NewTimeframe";
            toolbar_NewTimeframeButton.Text = "New Time Frame";
            toolbar_NewTimeframeButton.Click += OnAddTimeframe;
            // 
            // toolbar_Templates
            // 
            toolbar_Templates.DisplayStyle = ToolStripItemDisplayStyle.Text;
            toolbar_Templates.DropDownItems.AddRange(new ToolStripItem[] { toolStripSeparator2, toolbar_Templates_Save, toolbar_Templates_Manage });
            toolbar_Templates.Image = (Image)resources.GetObject("toolbar_Templates.Image");
            toolbar_Templates.ImageTransparentColor = Color.Magenta;
            toolbar_Templates.Name = "toolbar_Templates";
            toolbar_Templates.Size = new Size(152, 40);
            toolbar_Templates.Tag = "View.Chart.Toolbar.Templates";
            toolbar_Templates.Text = "Templates";
            toolbar_Templates.DropDownOpening += On_Templates_DropDownOpening;
            // 
            // toolStripSeparator2
            // 
            toolStripSeparator2.Name = "toolStripSeparator2";
            toolStripSeparator2.Size = new Size(361, 6);
            // 
            // toolbar_Templates_Save
            // 
            toolbar_Templates_Save.Name = "toolbar_Templates_Save";
            toolbar_Templates_Save.Size = new Size(364, 44);
            toolbar_Templates_Save.Tag = "View.Chart.Toolbar.Templates.Save";
            toolbar_Templates_Save.Text = "Save Template";
            toolbar_Templates_Save.Click += OnSaveTemplate;
            // 
            // toolbar_Templates_Manage
            // 
            toolbar_Templates_Manage.Name = "toolbar_Templates_Manage";
            toolbar_Templates_Manage.Size = new Size(364, 44);
            toolbar_Templates_Manage.Tag = "View.Chart.Toolbar.Templates.Manage";
            toolbar_Templates_Manage.Text = "Manage Templates";
            toolbar_Templates_Manage.Click += OnManageTemplates;
            // 
            // toggleFavoritesToolbarButton
            // 
            toggleFavoritesToolbarButton.Alignment = ToolStripItemAlignment.Right;
            toggleFavoritesToolbarButton.AutoSize = false;
            toggleFavoritesToolbarButton.DisplayStyle = ToolStripItemDisplayStyle.Image;
            toggleFavoritesToolbarButton.Image = (Image)resources.GetObject("toggleFavoritesToolbarButton.Image");
            toggleFavoritesToolbarButton.ImageTransparentColor = Color.Magenta;
            toggleFavoritesToolbarButton.Name = "toggleFavoritesToolbarButton";
            toggleFavoritesToolbarButton.Size = new Size(46, 22);
            toggleFavoritesToolbarButton.Text = "toolStripButton1";
            toggleFavoritesToolbarButton.Click += OnToggleFavoritesToolbar;
            // 
            // contextMenu
            // 
            contextMenu.Font = new Font("Segoe UI", 9.75F);
            contextMenu.ImageScalingSize = new Size(32, 32);
            contextMenu.Items.AddRange(new ToolStripItem[] { menu_NewOrder, menu_BuyLimit, menu_SellLimit, menu_BuyStop, menu_SellStop, menu_Rewind, menu_RewindToStart, toolStripSeparator8, renameChartToolStripMenuItem, menu_CloneChart, menu_Objects, menu_Indicators, menu_Experts });
            contextMenu.Name = "contextMenu";
            contextMenu.Size = new Size(301, 558);
            contextMenu.Tag = "Menu.Chart";
            contextMenu.Text = "&Chart";
            // 
            // menu_NewOrder
            // 
            menu_NewOrder.Name = "menu_NewOrder";
            menu_NewOrder.Size = new Size(300, 42);
            menu_NewOrder.Tag = "View.Chart.Menu.NewOrder";
            menu_NewOrder.Text = "New Order";
            menu_NewOrder.Click += OnNewOrder;
            // 
            // menu_BuyLimit
            // 
            menu_BuyLimit.Name = "menu_BuyLimit";
            menu_BuyLimit.Size = new Size(300, 42);
            menu_BuyLimit.Text = "Buy Limit";
            menu_BuyLimit.Click += OnBuyLimit;
            // 
            // menu_SellLimit
            // 
            menu_SellLimit.Name = "menu_SellLimit";
            menu_SellLimit.Size = new Size(300, 42);
            menu_SellLimit.Text = "Sell Limit";
            menu_SellLimit.Click += OnSellLimit;
            // 
            // menu_BuyStop
            // 
            menu_BuyStop.Name = "menu_BuyStop";
            menu_BuyStop.Size = new Size(300, 42);
            menu_BuyStop.Text = "Buy Stop";
            menu_BuyStop.Click += OnBuyStop;
            // 
            // menu_SellStop
            // 
            menu_SellStop.Name = "menu_SellStop";
            menu_SellStop.Size = new Size(300, 42);
            menu_SellStop.Text = "Sell Stop";
            menu_SellStop.Click += OnSellStop;
            // 
            // menu_Rewind
            // 
            menu_Rewind.Name = "menu_Rewind";
            menu_Rewind.Size = new Size(300, 42);
            menu_Rewind.Tag = "";
            menu_Rewind.Text = "Rewind";
            menu_Rewind.Click += OnRewind;
            // 
            // menu_RewindToStart
            // 
            menu_RewindToStart.Name = "menu_RewindToStart";
            menu_RewindToStart.Size = new Size(300, 42);
            menu_RewindToStart.Tag = "View.Chart.Menu.RewindToStart";
            menu_RewindToStart.Text = "Rewind To Start";
            menu_RewindToStart.Click += OnRewindToStart;
            // 
            // toolStripSeparator8
            // 
            toolStripSeparator8.Name = "toolStripSeparator8";
            toolStripSeparator8.Size = new Size(297, 6);
            // 
            // renameChartToolStripMenuItem
            // 
            renameChartToolStripMenuItem.Name = "renameChartToolStripMenuItem";
            renameChartToolStripMenuItem.Size = new Size(300, 42);
            renameChartToolStripMenuItem.Tag = "View.Chart.Menu.RenameChart";
            renameChartToolStripMenuItem.Text = "&Rename Chart";
            renameChartToolStripMenuItem.Click += OnRenameChart;
            // 
            // menu_CloneChart
            // 
            menu_CloneChart.Name = "menu_CloneChart";
            menu_CloneChart.Size = new Size(300, 42);
            menu_CloneChart.Tag = "View.Chart.Menu.CloneChart";
            menu_CloneChart.Text = "&Clone Chart";
            menu_CloneChart.Click += OnCloneChart;
            // 
            // menu_Objects
            // 
            menu_Objects.Name = "menu_Objects";
            menu_Objects.Size = new Size(300, 42);
            menu_Objects.Tag = "View.Chart.Menu.Objects";
            menu_Objects.Text = "&Objects";
            menu_Objects.Click += OnObjects;
            // 
            // menu_Indicators
            // 
            menu_Indicators.Name = "menu_Indicators";
            menu_Indicators.Size = new Size(300, 42);
            menu_Indicators.Tag = "View.Chart.Menu.Indicators";
            menu_Indicators.Text = "&Indicators";
            menu_Indicators.Click += OnIndicators;
            // 
            // menu_Experts
            // 
            menu_Experts.Name = "menu_Experts";
            menu_Experts.Size = new Size(300, 42);
            menu_Experts.Tag = "View.Chart.Menu.Experts";
            menu_Experts.Text = "&Experts";
            menu_Experts.Click += OnExpertsDialog;
            // 
            // indicatorMenu
            // 
            indicatorMenu.Font = new Font("Segoe UI", 9.75F, FontStyle.Regular, GraphicsUnit.Point, (byte)204);
            indicatorMenu.ImageScalingSize = new Size(32, 32);
            indicatorMenu.Items.AddRange(new ToolStripItem[] { menu_Indicator_Name, toolStripSeparator1, menu_Indicator_Properties, menu_Indicator_Reset, menu_Indicator_Reload, menu_Indicator_EditSource, menu_Indicator_Lock, menu_Indicator_Delete });
            indicatorMenu.Name = "indicatorMenu";
            indicatorMenu.Size = new Size(316, 304);
            // 
            // menu_Indicator_Name
            // 
            menu_Indicator_Name.Name = "menu_Indicator_Name";
            menu_Indicator_Name.Size = new Size(315, 42);
            menu_Indicator_Name.Text = "Indicator Name";
            menu_Indicator_Name.Click += OnIndicatorProperties;
            // 
            // toolStripSeparator1
            // 
            toolStripSeparator1.Name = "toolStripSeparator1";
            toolStripSeparator1.Size = new Size(312, 6);
            // 
            // menu_Indicator_Properties
            // 
            menu_Indicator_Properties.Name = "menu_Indicator_Properties";
            menu_Indicator_Properties.Size = new Size(315, 42);
            menu_Indicator_Properties.Tag = "View.Chart.Menu.Indicator.Properties";
            menu_Indicator_Properties.Text = "Indicator &Properties";
            menu_Indicator_Properties.Click += OnIndicatorProperties;
            // 
            // menu_Indicator_Reset
            // 
            menu_Indicator_Reset.Name = "menu_Indicator_Reset";
            menu_Indicator_Reset.Size = new Size(315, 42);
            menu_Indicator_Reset.Tag = "View.Chart.Menu.Indicator.Reset";
            menu_Indicator_Reset.Text = "Reset to defaults";
            menu_Indicator_Reset.Click += OnResetIndicator;
            // 
            // menu_Indicator_Reload
            // 
            menu_Indicator_Reload.Name = "menu_Indicator_Reload";
            menu_Indicator_Reload.ShortcutKeyDisplayString = "F5";
            menu_Indicator_Reload.Size = new Size(315, 42);
            menu_Indicator_Reload.Tag = "View.Chart.Menu.Indicator.Reload";
            menu_Indicator_Reload.Text = "&Reload";
            menu_Indicator_Reload.Click += OnReloadIndicator;
            // 
            // menu_Indicator_EditSource
            // 
            menu_Indicator_EditSource.Name = "menu_Indicator_EditSource";
            menu_Indicator_EditSource.Size = new Size(315, 42);
            menu_Indicator_EditSource.Tag = "View.Chart.Menu.Indicator.EditSource";
            menu_Indicator_EditSource.Text = "&Edit Source";
            menu_Indicator_EditSource.Click += OnEditIndicatorSource;
            // 
            // menu_Indicator_Lock
            // 
            menu_Indicator_Lock.Name = "menu_Indicator_Lock";
            menu_Indicator_Lock.Size = new Size(315, 42);
            menu_Indicator_Lock.Tag = "Menu.Lock";
            menu_Indicator_Lock.Text = "&Lock";
            menu_Indicator_Lock.Click += OnLockIndicator;
            // 
            // menu_Indicator_Delete
            // 
            menu_Indicator_Delete.Name = "menu_Indicator_Delete";
            menu_Indicator_Delete.Size = new Size(315, 42);
            menu_Indicator_Delete.Tag = "View.Chart.Menu.Indicator.Delete";
            menu_Indicator_Delete.Text = "&Delete Indicator";
            menu_Indicator_Delete.Click += OnDeleteIndicator;
            // 
            // indicatorWindowMenu
            // 
            indicatorWindowMenu.Font = new Font("Segoe UI", 9.75F, FontStyle.Regular, GraphicsUnit.Point, (byte)204);
            indicatorWindowMenu.ImageScalingSize = new Size(32, 32);
            indicatorWindowMenu.Items.AddRange(new ToolStripItem[] { menu_IndicatorChart_MoveUpMenuItem, menu_IndicatorChart_MoveDownMenuItem, renameWindowToolStripMenuItem, menu_IndicatorChart_DeleteWindowMenuItem, propertiesToolStripMenuItem });
            indicatorWindowMenu.Name = "indicatorChartMenu";
            indicatorWindowMenu.Size = new Size(283, 214);
            // 
            // menu_IndicatorChart_MoveUpMenuItem
            // 
            menu_IndicatorChart_MoveUpMenuItem.Image = (Image)resources.GetObject("menu_IndicatorChart_MoveUpMenuItem.Image");
            menu_IndicatorChart_MoveUpMenuItem.Name = "menu_IndicatorChart_MoveUpMenuItem";
            menu_IndicatorChart_MoveUpMenuItem.Size = new Size(282, 42);
            menu_IndicatorChart_MoveUpMenuItem.Tag = "View.Chart.Menu.IndicatorChart.MoveUp";
            menu_IndicatorChart_MoveUpMenuItem.Text = "Move &Up";
            menu_IndicatorChart_MoveUpMenuItem.Click += OnIndicatorChart_MoveUp;
            // 
            // menu_IndicatorChart_MoveDownMenuItem
            // 
            menu_IndicatorChart_MoveDownMenuItem.Image = (Image)resources.GetObject("menu_IndicatorChart_MoveDownMenuItem.Image");
            menu_IndicatorChart_MoveDownMenuItem.Name = "menu_IndicatorChart_MoveDownMenuItem";
            menu_IndicatorChart_MoveDownMenuItem.Size = new Size(282, 42);
            menu_IndicatorChart_MoveDownMenuItem.Tag = "View.Chart.Menu.IndicatorChart.MoveDown";
            menu_IndicatorChart_MoveDownMenuItem.Text = "Move &Down";
            menu_IndicatorChart_MoveDownMenuItem.Click += OnIndicatorChart_MoveDown;
            // 
            // renameWindowToolStripMenuItem
            // 
            renameWindowToolStripMenuItem.Name = "renameWindowToolStripMenuItem";
            renameWindowToolStripMenuItem.Size = new Size(282, 42);
            renameWindowToolStripMenuItem.Tag = "View.Chart.Menu.IndicatorChart.Rename";
            renameWindowToolStripMenuItem.Text = "&Rename Chart";
            renameWindowToolStripMenuItem.Click += OnIndicatorChart_Rename;
            // 
            // menu_IndicatorChart_DeleteWindowMenuItem
            // 
            menu_IndicatorChart_DeleteWindowMenuItem.Name = "menu_IndicatorChart_DeleteWindowMenuItem";
            menu_IndicatorChart_DeleteWindowMenuItem.Size = new Size(282, 42);
            menu_IndicatorChart_DeleteWindowMenuItem.Tag = "View.Chart.Menu.IndicatorChart.Delete";
            menu_IndicatorChart_DeleteWindowMenuItem.Text = "&Delete Window";
            menu_IndicatorChart_DeleteWindowMenuItem.Click += OnIndicatorChart_Delete;
            // 
            // propertiesToolStripMenuItem
            // 
            propertiesToolStripMenuItem.Name = "propertiesToolStripMenuItem";
            propertiesToolStripMenuItem.Size = new Size(282, 42);
            propertiesToolStripMenuItem.Tag = "View.Chart.Menu.IndicatorChart.Properties";
            propertiesToolStripMenuItem.Text = "&Properties";
            propertiesToolStripMenuItem.Click += OnIndicatorChart_Properties;
            // 
            // timeframeMenu
            // 
            timeframeMenu.Font = new Font("Segoe UI", 9.75F, FontStyle.Regular, GraphicsUnit.Point, (byte)204);
            timeframeMenu.ImageScalingSize = new Size(32, 32);
            timeframeMenu.Items.AddRange(new ToolStripItem[] { newTimeframeToolStripMenuItem, deleteTimeFrameToolStripMenuItem });
            timeframeMenu.Name = "timeframeMenu";
            timeframeMenu.Size = new Size(307, 88);
            // 
            // newTimeframeToolStripMenuItem
            // 
            newTimeframeToolStripMenuItem.Name = "newTimeframeToolStripMenuItem";
            newTimeframeToolStripMenuItem.Size = new Size(306, 42);
            newTimeframeToolStripMenuItem.Tag = "View.Chart.Menu.Timeframe.New";
            newTimeframeToolStripMenuItem.Text = "&New Time Frame";
            newTimeframeToolStripMenuItem.Click += OnAddTimeframe;
            // 
            // deleteTimeFrameToolStripMenuItem
            // 
            deleteTimeFrameToolStripMenuItem.Name = "deleteTimeFrameToolStripMenuItem";
            deleteTimeFrameToolStripMenuItem.Size = new Size(306, 42);
            deleteTimeFrameToolStripMenuItem.Tag = "View.Chart.Menu.Timeframe.Delete";
            deleteTimeFrameToolStripMenuItem.Text = "&Delete Time Frame";
            deleteTimeFrameToolStripMenuItem.Click += OnDeleteTimeframe;
            // 
            // Window_BarChart
            // 
            AutoScaleDimensions = new SizeF(192F, 192F);
            AutoScaleMode = AutoScaleMode.Dpi;
            BackColor = Color.Black;
            ClientSize = new Size(1502, 867);
            Controls.Add(toolStripContainer);
            DockAreas = WeifenLuo.WinFormsUI.Docking.DockAreas.Float | WeifenLuo.WinFormsUI.Docking.DockAreas.DockLeft | WeifenLuo.WinFormsUI.Docking.DockAreas.DockRight | WeifenLuo.WinFormsUI.Docking.DockAreas.DockTop | WeifenLuo.WinFormsUI.Docking.DockAreas.DockBottom | WeifenLuo.WinFormsUI.Docking.DockAreas.Document;
            ForeColor = Color.White;
            Icon = (Icon)resources.GetObject("$this.Icon");
            Margin = new Padding(6);
            Name = "Window_BarChart";
            ShowHint = WeifenLuo.WinFormsUI.Docking.DockState.Unknown;
            Text = "Window_Chart";
            Load += ChartWindow_Load;
            Resize += Window_Chart_Resize;
            toolStripContainer.ContentPanel.ResumeLayout(false);
            toolStripContainer.ContentPanel.PerformLayout();
            toolStripContainer.TopToolStripPanel.ResumeLayout(false);
            toolStripContainer.TopToolStripPanel.PerformLayout();
            toolStripContainer.ResumeLayout(false);
            toolStripContainer.PerformLayout();
            drawingToolToolbar.ResumeLayout(false);
            drawingToolToolbar.PerformLayout();
            toolbar_Top.ResumeLayout(false);
            toolbar_Top.PerformLayout();
            typesMenu.ResumeLayout(false);
            indicatorsMenu.ResumeLayout(false);
            expertsMenu.ResumeLayout(false);
            contextMenu.ResumeLayout(false);
            indicatorMenu.ResumeLayout(false);
            indicatorWindowMenu.ResumeLayout(false);
            timeframeMenu.ResumeLayout(false);
            ResumeLayout(false);
        }

        #endregion
    }
}
