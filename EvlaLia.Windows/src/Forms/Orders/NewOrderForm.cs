/*
 * Provides a window for placing market and limit orders on a simulation account from a bar-chart
 * window. The constructor places a tick chart on the market page and registers three pipe drawing
 * tools as temporary tools on the owner's chart. Event handlers keep the pipes, the price boxes
 * and the pips ("level") boxes in step, mostly by calling UpdateStops, which ends in UpdateProfit
 * to refresh money values, the order error and the enabled buttons. Prices live only in the text
 * boxes: StopLossPrice, TakeProfitPrice, TargetPrice and Volume parse them on each read, and Type
 * and IsLong are derived from the selected tab, the type combo and the current tick. Picking a
 * price with a pipe hides the form until the pipe reports it is done. A user close only hides the
 * form. Orders are created inside a simulation transaction, followed by RaiseUpdated and Cleanup.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

using EvlaLia.Data.Quotes;
using EvlaLia.Data.Quotes.Ticks;
using EvlaLia.Data.Simulations;
using EvlaLia.Data.Simulations.Accounts;
using EvlaLia.Windows.Charts;
using EvlaLia.Windows.Charts.DrawingTools;
using EvlaLia.Windows.Common;
using EvlaLia.Windows.Controls;
namespace EvlaLia.Windows.Forms.Orders
{
    public class NewOrderForm : MetroFramework.Forms.MetroForm
    {
        /// <summary>
        /// Runs the designer setup and routes wheel scrolling to Program.SDI with this form's
        /// ticker and timeframe. The lambda runs only when the wheel moves, so it sees ChartWindow
        /// as set by the public constructor. The ?. guards only the Timeframe read, not Ticker.
        /// </summary>
        protected NewOrderForm()
        {
            InitializeComponent();

            // Provisional owner. The public constructor replaces it with the chart window right
            // after this runs.
            Owner = MainForm.Current;
            MouseWheel += (sender, args) =>
            {
                Program.SDI.OnMouseWheel(args, Control.ModifierKeys,  Ticker, ChartWindow?.Timeframe);
            };
        }

        /// <summary>
        /// The bar-chart window this form belongs to. Ticker, Simulation and MultiChart all read
        /// through it, so it must be set before any of them is used.
        /// </summary>
        private readonly Windows.Window_BarChart ChartWindow;

        /// <summary>
        /// A chart separate from the owner's. It is built on the owner's simulation and ticker and
        /// shown inside the market page's chart panel.
        /// </summary>
        private readonly ChartControl TickChart;
        /// <summary>
        /// The owner's chart, not TickChart. Every pipe context (GetContext) and its Mode are
        /// looked up against this chart, because that is where the pipes are registered.
        /// </summary>
        private MultiChart MultiChart { get { return ChartWindow.MultiChart; } }
        /// <summary>
        /// Stop-loss and take-profit pipes are shared by both tabs. Each one mirrors whichever of
        /// the two stop or take-profit price boxes is current.
        /// </summary>
        private readonly DrawingTool_Pipe StopLossPipe;
        private readonly DrawingTool_Pipe TakeProfitPipe;
        /// <summary>
        /// Marks the limit order's target price. It is kept hidden whenever the market tab is
        /// selected.
        /// </summary>
        private readonly DrawingTool_Pipe LimitOrderTargetPipe;

        public NewOrderForm(Windows.Window_BarChart owner) : this()
        {
            Owner = owner;

            ChartWindow = owner;


            // The initial Rect comes from the form's client area at construction time. Dock = Fill
            // lets the control follow the panel's size afterwards.
            TickChart = new ChartControl(
                new MultiChart
                {
                    Rect = ClientRectangle,
                    Simulation = ChartWindow.Simulation,
                    Ticker = ChartWindow.Ticker,
                    Timeframe = EvlaLia.Data.Quotes.Timeframes.Timeframe.Get("T1")
                })
            {
                Dock = DockStyle.Fill
            };


            // A single tick-type chart fills the tick control, so the market page shows recent
            // ticks rather than bars.
            TickChart.Add(new Chart
            {
                Type = new EvlaLia.Windows.Charts.Types.ChartType_Ticks(),
                Rect = new Rectangle(
                    ClientRectangle.Left,
                    ClientRectangle.Top,
                    ClientRectangle.Width,
                    ClientRectangle.Height),
            });
            TickChart.MultiChart.Settings.HorizontalZoom = 5;
            marketOrder_ChartPanel.Controls.Add(TickChart);

            marketOrder_VolumeTextBox.CustomButton.Image = Program.Icons["Menu"];
            marketOrder_VolumeTextBox.CustomButton.Click += OnVolumeButtonClick;
            // The TextChanged handlers are attached before the text is set below. Restoring
            // SelectedVolume therefore already copies the value into the limit box and runs
            // UpdateProfit.
            marketOrder_VolumeTextBox.TextChanged += OnMarketOrderVolumeChanged;

            limitOrder_VolumeTextBox.CustomButton.Image = Program.Icons["Menu"];
            limitOrder_VolumeTextBox.CustomButton.Click += OnVolumeButtonClick;
            limitOrder_VolumeTextBox.TextChanged += OnLimitOrderVolumeChanged;


            marketOrder_VolumeTextBox.Text = Program.Settings.SelectedVolume;
            // Index 0 is "Buy Limit" in the designer's item list. The resulting
            // OnLimitOrderTypeChanged reaches UpdateStops, which returns at once while the form is
            // still hidden.
            limitOrder_TypeComboBox.SelectedIndex = 0;
            

            marketOrder_StopLossPriceTextBox.CustomButton.Image = Program.Icons["Pipette"];
            marketOrder_StopLossPriceTextBox.CustomButton.Click += OnStopLossPipeSelected;
            marketOrder_StopLossLevelTextBox.CustomButton.Image = Program.Icons["Menu"];
            // The menu for the pips box opens on MouseDown, while the pipette buttons react to
            // Click.
            marketOrder_StopLossLevelTextBox.CustomButton.MouseDown += OnStopLossLevelButtonClicked;

            limitOrder_StopLossPriceTextBox.CustomButton.Image = Program.Icons["Pipette"];
            limitOrder_StopLossPriceTextBox.CustomButton.Click += OnStopLossPipeSelected;
            limitOrder_StopLossLevelTextBox.CustomButton.Image = Program.Icons["Menu"];
            limitOrder_StopLossLevelTextBox.CustomButton.MouseDown += OnStopLossLevelButtonClicked;

            StopLossPipe = new DrawingTool_Pipe
            {
                Visible = false,
                BackColor = TickChart.MultiChart.Settings.Colors.OrderStopLossPriceBackColor,
                ForeColor = TickChart.MultiChart.Settings.Colors.OrderStopLossPriceTextColor,
            };
            // Finished is raised on the pipe's context in the owner chart. Finished, PipeUpdated
            // and Moving all go to one handler, which also decides when the form reappears.
            StopLossPipe.GetContext(MultiChart).Finished += OnStopLossPipeUpdated;
            StopLossPipe.PipeUpdated += OnStopLossPipeUpdated;
            StopLossPipe.Moving += OnStopLossPipeUpdated;

            marketOrder_TakeProfitPriceTextBox.CustomButton.Image = Program.Icons["Pipette"];
            marketOrder_TakeProfitPriceTextBox.CustomButton.Click += OnTakeProfitPipeSelected;
            marketOrder_TakeProfitLevelTextBox.CustomButton.Image = Program.Icons["Menu"];
            marketOrder_TakeProfitLevelTextBox.CustomButton.MouseDown += OnTakeProfitLevelButtonClicked;

            limitOrder_TakeProfitPriceTextBox.CustomButton.Image = Program.Icons["Pipette"];
            limitOrder_TakeProfitPriceTextBox.CustomButton.Click += OnTakeProfitPipeSelected;
            limitOrder_TakeProfitLevelTextBox.CustomButton.Image = Program.Icons["Menu"];
            limitOrder_TakeProfitLevelTextBox.CustomButton.MouseDown += OnTakeProfitLevelButtonClicked;

            TakeProfitPipe = new DrawingTool_Pipe
            {
                Visible = false,
                BackColor = TickChart.MultiChart.Settings.Colors.OrderTakeProfitPriceBackColor,
                ForeColor = TickChart.MultiChart.Settings.Colors.OrderTakeProfitPriceTextColor,
                DistanceColor = TickChart.MultiChart.Settings.Colors.OrderTakeProfitPriceBackColor,
            };
            TakeProfitPipe.GetContext(MultiChart).Finished += OnTakeProfitPipeUpdated;
            TakeProfitPipe.PipeUpdated += OnTakeProfitPipeUpdated;
            TakeProfitPipe.Moving += OnTakeProfitPipeUpdated;


            limitOrder_TargetPriceTextBox.CustomButton.Image = Program.Icons["Pipette"];
            limitOrder_TargetPriceTextBox.CustomButton.Click += OnLimitTargetPipeSelected;

            LimitOrderTargetPipe = new DrawingTool_Pipe
            {
                Visible = false,
                BackColor = TickChart.MultiChart.Settings.Colors.OrderTargetPriceBackColor,
                ForeColor = TickChart.MultiChart.Settings.Colors.OrderTargetPriceTextColor,
            };
            LimitOrderTargetPipe.GetContext(MultiChart).Finished += OnLimitOrderTargetPipeUpdated;
            LimitOrderTargetPipe.PipeUpdated += OnLimitOrderTargetPipeUpdated;
            // Moving uses a handler that does not call Show, so the form stays hidden while the
            // target is being dragged. PipeUpdated and Finished bring it back.
            LimitOrderTargetPipe.Moving += OnLimitOrderTargetPipeMoved;

            // The pipes are drawn on the owner's bar chart, not on TickChart. Hiding this form
            // does not remove them; only their Visible flag changes.
            ChartWindow.MultiChart.TempDrawingTools.Add(StopLossPipe);
            ChartWindow.MultiChart.TempDrawingTools.Add(TakeProfitPipe);
            ChartWindow.MultiChart.TempDrawingTools.Add(LimitOrderTargetPipe);


            // Translate
            {
                marketOrder_TabPage.Text = "Market Order".Translate();
                limitOrder_TabPage.Text = "Limit Order".Translate();

                marketOrder_SellButton.Text = "Sell".Translate();
                marketOrder_VolumeTextBox.WaterMark = "volume".Translate();
                marketOrder_BuyButton.Text = "Buy".Translate();

                limitOrder_VolumeTextBox.WaterMark = "volume".Translate();
                marketOrder_StopLossPriceTextBox.WaterMark = "stop loss".Translate();
                limitOrder_StopLossPriceTextBox.WaterMark = "stop loss".Translate();

                marketOrder_TakeProfitPriceTextBox.WaterMark = "take profit".Translate();
                limitOrder_TakeProfitPriceTextBox.WaterMark = "take profit".Translate();
                marketOrder_StopLossLevelTextBox.WaterMark = "pps".Translate();
                limitOrder_StopLossLevelTextBox.WaterMark = "pps".Translate();
                marketOrder_TakeProfitLevelTextBox.WaterMark = "pps".Translate();
                limitOrder_TakeProfitLevelTextBox.WaterMark = "pps".Translate();

                limitOrder_TypeComboBox.PromptText = "type".Translate();
                limitOrder_TargetPriceTextBox.WaterMark = "target".Translate();

                limitOrder_OrderButton.Text = "Order".Translate();
            }

            // Computes money values and the error state once before the form is first shown.
            // Without it the buttons would keep their designer state.
            UpdateProfit();
        }
        private Ticker Ticker { get { return ChartWindow.Ticker; } }
        private Simulation Simulation { get { return ChartWindow.Simulation; } }

        private void NewOrderForm_Load(object sender, EventArgs e)
        {
            // Replaces the designer title with the ticker's name each time the form loads.
            Text = ChartWindow.Ticker.Name;
        }

        /// <summary>
        /// A user close only hides the form so the same instance and its pipes, registered on the
        /// owner chart, are reused on the next open.
        /// </summary>
        private void NewOrderForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Other close reasons, such as the application exiting or the owner closing, are
            // allowed to dispose the form normally.
            if (e.CloseReason != CloseReason.UserClosing)
                return;

            Hide();
            // Cancelling the close keeps this instance and its pipe registrations on the owner
            // chart alive for the next open.
            e.Cancel = true;

            if (Owner != null)
                Owner.Focus();
        }

        /// <summary>
        /// Called from outside when the simulation changes. UpdateStops does nothing while the form
        /// is hidden, but the tick chart is still invalidated.
        /// </summary>
        public void OnSimulationUpdated()
        {
            UpdateStops();

            if (TickChart != null)
                TickChart.Invalidate();
        }

        /// <summary>
        /// Brings the form, shown again from its chart, back to the front with the keyboard focus.
        /// </summary>
        public void FocusMe()
        {
            if (WindowState == FormWindowState.Minimized)
                WindowState = FormWindowState.Normal;

            Activate();
            Focus();
        }

        private void updateUITimer_Tick(object sender, EventArgs e)
        {
            // Every 500 ms the tick chart is repainted, children included (true), so it keeps up
            // with the simulation clock.
            TickChart.Invalidate(true);
        }

        private void OnFormResize(object sender, EventArgs e)
        {
            // Splits the selected page into two equal columns around the volume box. The 24 pixels
            // are the four 6-pixel gaps: left edge, both sides of the volume box, and right edge.
            // For example, width 546 and volume box 96 give (546 - 96 - 24) / 2 = 213.
            int buttonWidth = tabControl.SelectedIndex == 0 ?
                (marketOrder_ChartPanel.Width - marketOrder_VolumeTextBox.Width - 24) / 2 :
                (limitOrder_TabPage.Width - limitOrder_VolumeTextBox.Width - 24) / 2;

            // Market Order page
            marketOrder_SellButton.Left = 6;
            marketOrder_SellButton.Width = buttonWidth;

            marketOrder_VolumeTextBox.Left = marketOrder_SellButton.Right + 6;

            marketOrder_BuyButton.Left = marketOrder_VolumeTextBox.Right + 6;
            marketOrder_BuyButton.Width = buttonWidth;

            marketOrder_StopLossPriceTextBox.Left = marketOrder_SellButton.Left;
            // Each price box shares its column with its pips box and a 6-pixel gap. With a
            // 213-pixel column and a 95-pixel pips box, the price box is 112 wide.
            marketOrder_StopLossPriceTextBox.Width = buttonWidth - marketOrder_StopLossLevelTextBox.Width - 6;

            marketOrder_StopLossLevelTextBox.Left = marketOrder_StopLossPriceTextBox.Right + 6;

            marketOrder_TakeProfitPriceTextBox.Left = marketOrder_BuyButton.Left;
            marketOrder_TakeProfitPriceTextBox.Width = marketOrder_StopLossPriceTextBox.Width;

            marketOrder_TakeProfitLevelTextBox.Left = marketOrder_TakeProfitPriceTextBox.Right + 6;

            marketOrder_StopLossProfitTextBox.Left = marketOrder_SellButton.Left;
            // Each profit label spans its whole column, from the price box's left edge to the pips
            // box's right edge.
            marketOrder_StopLossProfitTextBox.Width = marketOrder_StopLossLevelTextBox.Right - marketOrder_SellButton.Left;

            marketOrder_TakeProfitProfitTextBox.Left = marketOrder_BuyButton.Left;
            marketOrder_TakeProfitProfitTextBox.Width = marketOrder_TakeProfitLevelTextBox.Right - marketOrder_BuyButton.Left;


            // The chart panel takes whatever height the three control rows leave. The 48 pixels
            // are the three 12-pixel gaps set below plus 12 at the bottom. For example, 290 - 29 -
            // 29 - 21 - 48 = 163.
            marketOrder_ChartPanel.Height = marketOrder_TabPage.ClientSize.Height - marketOrder_BuyButton.Height -
                                      marketOrder_TakeProfitLevelTextBox.Height - marketOrder_StopLossProfitTextBox.Height - 48;

            marketOrder_SellButton.Top = marketOrder_ChartPanel.Bottom + 12;

            marketOrder_VolumeTextBox.Top = marketOrder_SellButton.Top;

            marketOrder_BuyButton.Top = marketOrder_SellButton.Top;

            marketOrder_StopLossPriceTextBox.Top = marketOrder_SellButton.Bottom + 12;

            marketOrder_StopLossProfitTextBox.Top = marketOrder_StopLossPriceTextBox.Bottom + 12;

            marketOrder_StopLossLevelTextBox.Top = marketOrder_StopLossPriceTextBox.Top;

            marketOrder_TakeProfitPriceTextBox.Top = marketOrder_StopLossPriceTextBox.Top;

            marketOrder_TakeProfitLevelTextBox.Top = marketOrder_StopLossPriceTextBox.Top;
            marketOrder_TakeProfitProfitTextBox.Top = marketOrder_StopLossProfitTextBox.Top;

            // The error label covers both profit labels at the same Top, so a visible error hides
            // the money values behind it.
            marketOrder_ErrorLabel.Left = marketOrder_StopLossProfitTextBox.Left;
            marketOrder_ErrorLabel.Width = marketOrder_TakeProfitProfitTextBox.Right - marketOrder_StopLossProfitTextBox.Left;
            marketOrder_ErrorLabel.Top = marketOrder_StopLossProfitTextBox.Top;

            // Limit Order page
            limitOrder_TypeComboBox.Top = 12;
            limitOrder_TypeComboBox.Left = 6;
            limitOrder_TypeComboBox.Width = buttonWidth;

            limitOrder_VolumeTextBox.Top = 12;
            limitOrder_VolumeTextBox.Left = limitOrder_TypeComboBox.Right + 6;

            limitOrder_TargetPriceTextBox.Top = 12;
            limitOrder_TargetPriceTextBox.Left = limitOrder_VolumeTextBox.Right + 6;
            limitOrder_TargetPriceTextBox.Width = buttonWidth;

            limitOrder_StopLossPriceTextBox.Left = limitOrder_TypeComboBox.Left;
            limitOrder_StopLossPriceTextBox.Width = buttonWidth - limitOrder_StopLossLevelTextBox.Width - 6;

            limitOrder_StopLossLevelTextBox.Left = limitOrder_StopLossPriceTextBox.Right + 6;

            limitOrder_TakeProfitPriceTextBox.Left = limitOrder_TargetPriceTextBox.Left;
            limitOrder_TakeProfitPriceTextBox.Width = limitOrder_StopLossPriceTextBox.Width;

            limitOrder_TakeProfitLevelTextBox.Left = limitOrder_TakeProfitPriceTextBox.Right + 6;

            limitOrder_OrderButton.Left = 6;
            // The order button spans the page width, minus 6 pixels on each side.
            limitOrder_OrderButton.Width = limitOrder_TabPage.Width - 12;

            limitOrder_StopLossProfitTextBox.Left = limitOrder_StopLossPriceTextBox.Left;
            limitOrder_StopLossProfitTextBox.Width = limitOrder_StopLossLevelTextBox.Right - limitOrder_StopLossPriceTextBox.Left;

            limitOrder_TakeProfitProfitTextBox.Left = limitOrder_TakeProfitPriceTextBox.Left;
            limitOrder_TakeProfitProfitTextBox.Width = limitOrder_TakeProfitLevelTextBox.Right - limitOrder_TakeProfitPriceTextBox.Left;
        }

        /// <summary>
        /// Also wired to tabControl.SelectedIndexChanged, so every tab switch runs through here
        /// too. When shown, the stop and take-profit pipes appear, and the target pipe appears only
        /// on the limit tab.
        /// </summary>
        private void NewOrderForm_VisibleChanged(object sender, EventArgs e)
        {
            if (Visible)
            {
                StopLossPipe.Visible = true;
                TakeProfitPipe.Visible = true;
                LimitOrderTargetPipe.Visible = !IsMarket;
            }
            else
            {
                // When the form hides, the pipes stay visible only if one of them is being moved.
                // That is the case when the form was hidden to pick a price on the chart.
                bool visible =
                    StopLossPipe.GetContext(MultiChart).Mode == DrawingTool.Modes.Moving ||
                    TakeProfitPipe.GetContext(MultiChart).Mode == DrawingTool.Modes.Moving ||
                    LimitOrderTargetPipe.GetContext(MultiChart).Mode == DrawingTool.Modes.Moving;

                StopLossPipe.Visible = visible;
                TakeProfitPipe.Visible = visible;
                LimitOrderTargetPipe.Visible = visible && !IsMarket;
            }

            // An empty or unparsable target reads as 0. It is then seeded with the current bid,
            // and the setter's text change also moves the target pipe.
            if (TargetPrice == 0)
                if (Ticker != null && Simulation != null)
                {
                    Tick tick = Ticker.GetTick(Simulation.DateTime);
                    if (tick != null)
                        TargetPrice = tick.Bid;
                }

            // Re-runs the layout because the column width depends on which tab is now selected.
            OnFormResize(this, new());
            UpdateProfit();
        }

        public enum OrderTypes
        {
            Market,
            BuyLimit,
            BuyStop,
            SellLimit,
            SellStop,
        }
        /// <summary>
        /// Read from the UI on each access. Tab 0 always means Market; on the limit tab the combo
        /// text is matched against its untranslated item strings. Any other text, including empty,
        /// falls back to Market.
        /// </summary>
        public OrderTypes Type
        {
            get
            {
                if (tabControl.SelectedIndex == 0)
                    return OrderTypes.Market;

                switch (limitOrder_TypeComboBox.Text)
                {
                    case "Buy Limit": return OrderTypes.BuyLimit;
                    case "Sell Limit": return OrderTypes.SellLimit;
                    case "Buy Stop": return OrderTypes.BuyStop;
                    case "Sell Stop": return OrderTypes.SellStop;
                    default: return OrderTypes.Market;
                }
            }
            set
            {
                switch (value)
                {
                    case OrderTypes.Market: tabControl.SelectTab(marketOrder_TabPage); break;
                    // The combo indices follow the designer order: Buy Limit, Sell Limit, Buy
                    // Stop, Sell Stop.
                    case OrderTypes.BuyLimit: tabControl.SelectTab(limitOrder_TabPage); limitOrder_TypeComboBox.SelectedIndex = 0; break;
                    case OrderTypes.SellLimit: tabControl.SelectTab(limitOrder_TabPage); limitOrder_TypeComboBox.SelectedIndex = 1; break;
                    case OrderTypes.BuyStop: tabControl.SelectTab(limitOrder_TabPage); limitOrder_TypeComboBox.SelectedIndex = 2; break;
                    case OrderTypes.SellStop: tabControl.SelectTab(limitOrder_TabPage); limitOrder_TypeComboBox.SelectedIndex = 3; break;
                }
                UpdateProfit();
            }
        }
        private bool IsMarket { get { return Type == OrderTypes.Market; } }
        /// <summary>
        /// Direction used for pip signs, reference lines and volume sizing. For limit types it
        /// follows the combo. A market order has no direction until a button is pressed, so it is
        /// guessed from the current prices.
        /// </summary>
        private bool IsLong
        {
            get
            {
                switch (Type)
                {
                    case OrderTypes.Market:
                        {
                            // With neither stop nor take-profit price, or with no simulation,
                            // ticker or tick, the guess defaults to long.
                            if (StopLossPrice == 0 && TakeProfitPrice == 0)
                                return true;

                            if (Simulation == null)
                                return true;

                            if (Ticker == null)
                                return true;

                            Tick tick = Ticker.GetTick(Simulation.DateTime);

                            if (tick == null)
                                return true;

                            // The stop price is checked before the take-profit price, so it wins
                            // when both are set. Example with bid 1.1000 and ask 1.1002: a stop at
                            // 1.0990 is at or below bid, so long; a stop at 1.1010 is at or above
                            // ask, so short.
                            if (StopLossPrice != 0 && StopLossPrice <= tick.Bid)
                                return true;

                            if (StopLossPrice != 0 && StopLossPrice >= tick.Ask)
                                return false;

                            if (TakeProfitPrice != 0 && TakeProfitPrice >= tick.Ask)
                                return true;

                            if (TakeProfitPrice != 0 && TakeProfitPrice <= tick.Bid)
                                return false;

                            // Prices strictly between bid and ask match no rule and count as long.
                            return true;
                        }
                    case OrderTypes.BuyLimit:
                    case OrderTypes.BuyStop:
                        return true;
                    case OrderTypes.SellLimit:
                    case OrderTypes.SellStop:
                        return false;
                    default:
                        // All five defined values are handled above, so this is reached only by an
                        // out-of-range cast.
                        throw new NotSupportedException("Invalid order type");
                }
            }
        }

        /// <summary>
        /// Order size in lots, read only from the market volume box; the limit box is kept equal to
        /// it. Returns 0 without a simulation or account, for an empty or zero entry, or when the
        /// result is below the account's MinLotSize.
        /// </summary>
        public double Volume
        {
            get
            {
                if (Simulation == null)
                    return 0;
                Account account = Simulation.Account;
                if (account == null)
                    return 0;

                double volume;
                // A percent entry sizes the order from the balance. The starting size is the
                // margin-based order for that share of the balance, divided by the lot size.
                if (Format.IsPercents(marketOrder_VolumeTextBox.Text))
                {
                    double percents = Format.ToPercents(marketOrder_VolumeTextBox.Text, 0);
                    if (percents == 0)
                        return 0;

                    double lots = account.GetOrderSizeByMargin(Ticker, account.Balance * percents, IsLong) / account.GetLotSize(Ticker.Name);
                    if (StopLossPips != 0)
                    {
                        // With a stop set, lots are chosen so that hitting the stop costs that
                        // share of the balance. For example, balance 10000, percents 0.02, profit
                        // per pip per lot 10 and stop pips -50 give |200 / -500| = 0.4 lots.
                        double profitPerPip = account.GetProfitPerPip(Ticker, IsLong, account.GetLotSize(Ticker.Name), Simulation.DateTime);
                        lots = Math.Abs(account.Balance * percents / (profitPerPip * StopLossPips));
                    }
                    else if (TakeProfitPips != 0)
                    {
                        // Without a stop, the take-profit distance sizes the order the same way.
                        double profitPerPip = account.GetProfitPerPip(Ticker, IsLong, account.GetLotSize(Ticker.Name), Simulation.DateTime);
                        lots = Math.Abs(account.Balance * percents / (profitPerPip * TakeProfitPips));
                    }

                    byte minLotSizePrecision = Price.GetPrecision(account.MinLotSize);
                    // Converts the lots to the number of decimals that MinLotSize has, using
                    // Price.ToInt64 and back.
                    volume = Price.ToDouble(Price.ToInt64(lots, minLotSizePrecision), minLotSizePrecision);
                }
                else
                    volume = Format.ToDouble(marketOrder_VolumeTextBox.Text, 0);

                if (volume < account.MinLotSize)
                    return 0;

                return volume;
            }
        }

        /// <summary>
        /// Builds the menu anew on each click, so edits to Program.Settings.Volumes appear the next
        /// time it opens. Only space-separated entries that parse as a float or a percent are
        /// listed.
        /// </summary>
        private void OnVolumeButtonClick(object sender, EventArgs eventArgs)
        {
            MetroFramework.Controls.MetroTextBox.MetroTextButton textButton = sender as MetroFramework.Controls.MetroTextBox.MetroTextButton;

            if (textButton == null)
                return;

            ContextMenuStrip cm = new()
            {
                Font = Font,
            };
            Extentions.SetDPI(cm);

            foreach (string volume in Program.Settings.Volumes.SplitWithoutEmptyEntries(" ", StringSplitOptions.RemoveEmptyEntries).Select(x => x.Trim()).Where(x => x.HasValue()).Where(x => Format.IsFloat(x) || Format.IsPercents(x)))
            {
                ToolStripMenuItem menuItem = new ToolStripMenuItem(volume);

                menuItem.Click += (object o, EventArgs args) =>
                {
                    // Writes into the text box that owns the button. Its TextChanged handler then
                    // syncs the other volume box and refreshes profit.
                    textButton.Parent.Text = menuItem.Text;
                };

                cm.Items.Add(menuItem);
            }

            cm.Items.Add(new ToolStripSeparator());

            ToolStripMenuItem editMenuItem = new ToolStripMenuItem("edit...".Translate())
            {
                Image = Program.Icons["Edit"],
            };
            editMenuItem.Click += (object o, EventArgs args) =>
            {
                // The edited list is saved straight to settings. The open menu is not rebuilt.
                using (Dialogs.StringDialog f = new Dialogs.StringDialog
                {
                    Title = "Volumes".Translate(),
                    Value = Program.Settings.Volumes,
                })
                    if (f.ShowDialog() == DialogResult.OK)
                        Program.Settings.Volumes = f.Value;
            };

            cm.Items.Add(editMenuItem);

            // Opens below the button's bottom-left corner, converted to screen coordinates through
            // the owning text box.
            cm.Show(textButton.Parent.PointToScreen(new Point(textButton.Left, textButton.Bottom)));
        }
        /// <summary>
        /// Copies the market volume into the limit box with the limit handler detached. Otherwise
        /// that handler would write back into this box and run UpdateProfit again.
        /// </summary>
        private void OnMarketOrderVolumeChanged(object sender, EventArgs eventArgs)
        {
            if (limitOrder_VolumeTextBox.Text != marketOrder_VolumeTextBox.Text)
            {
                limitOrder_VolumeTextBox.TextChanged -= OnLimitOrderVolumeChanged;
                limitOrder_VolumeTextBox.Text = marketOrder_VolumeTextBox.Text;
                limitOrder_VolumeTextBox.TextChanged += OnLimitOrderVolumeChanged;
            }

            // Saved so that a new form starts with the last volume used.
            Program.Settings.SelectedVolume = marketOrder_VolumeTextBox.Text;

            UpdateProfit();
        }
        private void OnLimitOrderVolumeChanged(object sender, EventArgs eventArgs)
        {
            // Setting the market box fires OnMarketOrderVolumeChanged when the text differs. That
            // handler saves the setting; the UpdateProfit here then runs a second time.
            marketOrder_VolumeTextBox.Text = limitOrder_VolumeTextBox.Text;
            UpdateProfit();
        }




        /// <summary>
        /// Brings pipes and pips boxes in line with the current prices and tick, and seeds a
        /// missing limit target. It returns at once while the form is hidden or there is no tick,
        /// and so does nothing during pipe picking.
        /// </summary>
        private void UpdateStops()
        {
            if (!Visible)
                return;
            Tick tick = Ticker.GetTick(Simulation.DateTime);

            if (tick == null)
                return;

            // Entered when a stop price is set or its pipe is being moved. A moving pipe with an
            // empty price leaves the whole method at once, skipping the take-profit part, the
            // target seeding and UpdateProfit.
            if (StopLossPrice != 0 || StopLossPipe.GetContext(MultiChart).Mode == DrawingTool.Modes.Moving)
            {
                if (StopLossPrice == 0)
                    return;

                // A pipe at rest follows the typed price and has no reference line (TargetValue
                // 0). While moving, its reference line is bid (long) or ask (short) for market
                // orders, or the target for limit orders.
                if (StopLossPipe.GetContext(MultiChart).Mode != DrawingTool.Modes.Moving)
                {
                    StopLossPipe.Value = StopLossPrice;
                    StopLossPipe.TargetValue = 0;
                }
                else
                {
                    if (IsMarket)
                        StopLossPipe.TargetValue = IsLong ? tick.Bid : tick.Ask;
                    else
                        StopLossPipe.TargetValue = TargetPrice;
                }
                StopLossPipe.Visible = true;

                try
                {
                    // Market stop distance in pips: stop minus ask for long, bid minus stop for
                    // short. A protective stop is therefore negative, for example stop 1.0990
                    // against ask 1.1002 on a long.
                    int stopLossLevel = Price.ToInt32Safe((IsLong ? StopLossPrice - tick.Ask : tick.Bid - StopLossPrice), Ticker.Precision);
                    // Only rewrites when the value differs and the box lacks focus, so the user's
                    // typing is not overwritten.
                    if (Format.ToInt32(marketOrder_StopLossLevelTextBox.Text, 0) != stopLossLevel)
                        if (!marketOrder_StopLossLevelTextBox.IsFocused)
                            marketOrder_StopLossLevelTextBox.Text = stopLossLevel.ToString();
                }
                catch
                {
                    // A failed conversion blanks the box even while it has focus.
                    marketOrder_StopLossLevelTextBox.Text = "";
                }

                try
                {
                    // The limit page measures the same distance from the target price instead of
                    // the tick. Both pages' boxes are updated whichever tab is selected.
                    int stopLossLevel = Price.ToInt32Safe((IsLong ? StopLossPrice - TargetPrice : TargetPrice - StopLossPrice), Ticker.Precision);
                    if (Format.ToInt32(limitOrder_StopLossLevelTextBox.Text, 0) != stopLossLevel)
                        if (!limitOrder_StopLossLevelTextBox.IsFocused)
                            limitOrder_StopLossLevelTextBox.Text = stopLossLevel.ToString();
                }
                catch
                {
                    limitOrder_StopLossLevelTextBox.Text = "";
                }
            }
            else
            {
                // With no stop price and no drag, the pipe is hidden and both pips boxes are
                // cleared unless focused.
                StopLossPipe.Visible = false;
                if (marketOrder_StopLossLevelTextBox.Text.HasValue())
                    if (!marketOrder_StopLossLevelTextBox.IsFocused)
                        marketOrder_StopLossLevelTextBox.Text = "";
                if (limitOrder_StopLossLevelTextBox.Text.HasValue())
                    if (!limitOrder_StopLossLevelTextBox.IsFocused)
                        limitOrder_StopLossLevelTextBox.Text = "";
            }

            if (TakeProfitPrice != 0 || TakeProfitPipe.GetContext(MultiChart).Mode == DrawingTool.Modes.Moving)
            {
                if (TakeProfitPrice == 0)
                    return;

                if (TakeProfitPipe.GetContext(MultiChart).Mode != DrawingTool.Modes.Moving)
                {
                    TakeProfitPipe.Value = TakeProfitPrice;
                    TakeProfitPipe.TargetValue = 0;
                }
                else
                {
                    if (IsMarket)
                        TakeProfitPipe.TargetValue = IsLong ? tick.Bid : tick.Ask;
                    else
                        TakeProfitPipe.TargetValue = TargetPrice;
                }
                TakeProfitPipe.Visible = true;

                try
                {
                    // For the market take-profit, long distances are measured from bid and short
                    // distances from ask.
                    int takeProfitLevel = Price.ToInt32Safe((IsLong ? TakeProfitPrice - tick.Bid : tick.Ask - TakeProfitPrice), Ticker.Precision);
                    if (Format.ToInt32(marketOrder_TakeProfitLevelTextBox.Text, 0) != takeProfitLevel)
                        if (!marketOrder_TakeProfitLevelTextBox.IsFocused)
                            marketOrder_TakeProfitLevelTextBox.Text = takeProfitLevel.ToString();
                }
                catch
                {
                    marketOrder_TakeProfitLevelTextBox.Text = "";
                }

                try
                {
                    int takeProfitLevel = Price.ToInt32Safe((IsLong ? TakeProfitPrice - TargetPrice : TargetPrice - TakeProfitPrice), Ticker.Precision);
                    if (Format.ToInt32(limitOrder_TakeProfitLevelTextBox.Text, 0) != takeProfitLevel)
                        if (!limitOrder_TakeProfitLevelTextBox.IsFocused)
                            limitOrder_TakeProfitLevelTextBox.Text = takeProfitLevel.ToString();
                }
                catch
                {
                    limitOrder_TakeProfitLevelTextBox.Text = "";
                }
            }
            else
            {
                TakeProfitPipe.Visible = false;
                if (marketOrder_TakeProfitLevelTextBox.Text.HasValue())
                    if (!marketOrder_TakeProfitLevelTextBox.IsFocused)
                        marketOrder_TakeProfitLevelTextBox.Text = "";
                if (limitOrder_TakeProfitLevelTextBox.Text.HasValue())
                    if (!limitOrder_TakeProfitLevelTextBox.IsFocused)
                        limitOrder_TakeProfitLevelTextBox.Text = "";
            }

            if (!IsMarket && TargetPrice == 0)
            {
                // Setting TargetPrice fires OnTargetPriceChanged, which runs UpdateStops once
                // more. That inner run sees a nonzero target and does not seed it again.
                if (IsLong)
                    TargetPrice = tick.Bid - Price.ToDouble(Simulation.Account.MinLimitOrderDistance, Ticker.Precision);
                else
                    TargetPrice = tick.Ask + Price.ToDouble(Simulation.Account.MinLimitOrderDistance, Ticker.Precision);
            }


            UpdateProfit();
        }


        /// <summary>
        /// Reads the box on the selected tab. An empty or unparsable entry gives 0, which this form
        /// treats as "no stop".
        /// </summary>
        private double StopLossPrice { get { return IsMarket ? Format.ToDouble(marketOrder_StopLossPriceTextBox.Text, 0) : Format.ToDouble(limitOrder_StopLossPriceTextBox.Text, 0); } }
        /// <summary>
        /// Signed stop distance in pips, 0 when there is no stop, no tick, or the conversion
        /// throws. Limit orders measure from the target; market orders measure long stops from ask
        /// and short stops from bid.
        /// </summary>
        private int StopLossPips
        {
            get
            {
                if (StopLossPrice == 0)
                    return 0;

                Tick tick = Ticker.GetTick(Simulation.DateTime);
                if (tick == null)
                    return 0;

                try
                {
                    if (!IsMarket)
                        return Price.ToInt32Safe(
                            IsLong ? StopLossPrice - TargetPrice : TargetPrice - StopLossPrice,
                            Ticker.Precision);

                    return Price.ToInt32Safe(
                        IsLong ? StopLossPrice - tick.Ask : tick.Bid - StopLossPrice,
                        Ticker.Precision);
                }
                catch
                {
                    return 0;
                }
            }
        }
        /// <summary>
        /// Lists newline-separated entries from StopLossLevels that parse as an int or a percent.
        /// Choosing one writes pips into the box that owns the button.
        /// </summary>
        private void OnStopLossLevelButtonClicked(object sender, EventArgs eventArgs)
        {
            MetroFramework.Controls.MetroTextBox.MetroTextButton textButton = sender as MetroFramework.Controls.MetroTextBox.MetroTextButton;

            if (textButton == null)
                return;

            ContextMenuStrip cm = new()
            {
                Font = Font,
            };
            Extentions.SetDPI(cm);
            foreach (string stopLossLevel in Program.Settings.StopLossLevels.SplitWithoutEmptyEntries("\n", StringSplitOptions.RemoveEmptyEntries).Select(x => x.Trim()).Where(x => x.HasValue()).Where(x => Format.IsInt32(x) || Format.IsPercents(x)))
            {
                ToolStripMenuItem menuItem = new ToolStripMenuItem(stopLossLevel);

                menuItem.Click += (object o, EventArgs args) =>
                {
                    // A percent entry becomes the pips that would cost that share of the balance
                    // at the current ProfitPerPip. For example, 10000 × 0.01 = 100, and 100 / 2
                    // per pip gives "50"; a ProfitPerPip of 0 or less gives an empty box.
                    if (Format.IsPercents(menuItem.Text))
                    {
                        double percents = Format.ToPercents(menuItem.Text, 0);
                        double balance = Simulation.Account.Balance * percents;
                        textButton.Parent.Text = ProfitPerPip <= 0 ? "" : ((int)(balance / ProfitPerPip)).ToString();
                    }
                    else
                        textButton.Parent.Text = menuItem.Text;
                };

                cm.Items.Add(menuItem);
            }

            cm.Items.Add(new ToolStripSeparator());

            ToolStripMenuItem editMenuItem = new ToolStripMenuItem("edit...".Translate())
            {
                Image = Program.Icons["Edit"],
            };
            editMenuItem.Click += (object o, EventArgs args) =>
            {
                // Settings keep "\n" separators. The dialog shows them as "\r\n" and converts them
                // back on OK.
                using (Dialogs.TextDialog f = new Dialogs.TextDialog
                {
                    Title = "Stop Loss Levels".Translate(),
                    Value = Program.Settings.StopLossLevels.Replace("\n", "\r\n"),
                })
                    if (f.ShowDialog() == DialogResult.OK)
                        Program.Settings.StopLossLevels = f.Value.Replace("\r\n", "\n");
            };

            cm.Items.Add(editMenuItem);

            cm.Show(textButton.Parent.PointToScreen(new Point(textButton.Left, textButton.Bottom)));
        }
        /// <summary>
        /// Starts picking the stop on the owner's chart. The pipe enters Moving mode with a
        /// reference line at the target (limit) or at ask or bid (market). The form then hides, and
        /// VisibleChanged keeps the pipes shown because one is moving.
        /// </summary>
        private void OnStopLossPipeSelected(object sender, EventArgs e)
        {
            StopLossPipe.GetContext(MultiChart).Mode = DrawingTool.Modes.Moving;
            StopLossPipe.Visible = true;

            if (!IsMarket)
                StopLossPipe.TargetValue = TargetPrice;
            else
            {
                Tick tick = Ticker.GetTick(Simulation.DateTime);
                if (tick != null)
                    StopLossPipe.TargetValue = IsLong ? tick.Ask : tick.Bid;
            }

            Hide();
            UpdateStops();
        }
        /// <summary>
        /// Runs for Finished, PipeUpdated and Moving. It copies the pipe price into both stop boxes
        /// and the market pips box, and those text changes mirror and refresh through their own
        /// handlers.
        /// </summary>
        private void OnStopLossPipeUpdated(object sender, EventArgs e)
        {
            marketOrder_StopLossPriceTextBox.Text = Ticker.FormatPrice(StopLossPipe.Value);
            marketOrder_StopLossLevelTextBox.Text = StopLossPips.ToString();
            limitOrder_StopLossPriceTextBox.Text = Ticker.FormatPrice(StopLossPipe.Value);

            UpdateStops();

            // Saved mode ends the pick: the reference line is removed and the form reappears. In
            // any other mode the line keeps following the target or the live tick.
            if (StopLossPipe.GetContext(MultiChart).Mode == DrawingTool.Modes.Saved)
            {
                StopLossPipe.TargetValue = 0;
                Show();
            }
            else
                if (!IsMarket)
                StopLossPipe.TargetValue = TargetPrice;
            else
            {
                Tick tick = Ticker.GetTick(Simulation.DateTime);
                if (tick != null)
                    StopLossPipe.TargetValue = IsLong ? tick.Ask : tick.Bid;
            }

            // Labels the pipe with the signed pips and their money value. For example, -12 pips at
            // 1.5 per pip shows "-12" followed by -18 formatted in the account's currency.
            StopLossPipe.DistanceText = StopLossPips != 0 ? StopLossPips.ToString() + " " + Format.FormatMoney(StopLossPips * ProfitPerPip, Simulation.Account.CurrencyFormatting) : "";
        }
        /// <summary>
        /// Shared by both stop price boxes. If the other box differs, the text is copied into it
        /// and the method returns; that copy re-enters here, finds both boxes equal, and updates
        /// the pipe.
        /// </summary>
        private void OnStopLossPriceChanged(object sender, EventArgs e)
        {
            MetroFramework.Controls.MetroTextBox textBox = (MetroFramework.Controls.MetroTextBox)sender;

            if (marketOrder_StopLossPriceTextBox.Text != textBox.Text)
            {
                marketOrder_StopLossPriceTextBox.Text = textBox.Text;
                UpdateProfit();
                return;
            }
            if (limitOrder_StopLossPriceTextBox.Text != textBox.Text)
            {
                limitOrder_StopLossPriceTextBox.Text = textBox.Text;
                UpdateProfit();
                return;
            }

            // An empty stop also clears both pips boxes, whether or not they are focused.
            if(StopLossPrice == 0)
            {
                marketOrder_StopLossLevelTextBox.Text = "";
                limitOrder_StopLossLevelTextBox.Text = "";
            }

            // A stop of 0 or less hides the pipe; a positive stop moves the pipe there and shows
            // it.
            if (StopLossPrice <= 0)
            {
                StopLossPipe.Visible = false;
                StopLossPipe.Value = 0;
            }
            else
            {
                StopLossPipe.Value = StopLossPrice;
                StopLossPipe.Visible = true;
            }
        }
        /// <summary>
        /// Typing pips converts them to a stop price: ask + pips for long, bid - pips for short. It
        /// acts only while the box is focused, so pips written by UpdateStops do not loop back into
        /// the price.
        /// </summary>
        private void On_MarketOrder_StopLossLevelTextBox_TextChanged(object sender, EventArgs e)
        {
            if (marketOrder_StopLossLevelTextBox.IsFocused)
            {
                Tick tick = Ticker.GetTick(Simulation.DateTime);
                if (tick == null)
                    return;

                if (marketOrder_StopLossLevelTextBox.Text.HasValue())
                {
                    int stopLossLevel = Format.ToInt32(marketOrder_StopLossLevelTextBox.Text, 0);
                    marketOrder_StopLossPriceTextBox.Text = Ticker.FormatPrice(IsLong ?
                        tick.Ask + Price.ToDouble(stopLossLevel, Ticker.Precision) :
                        tick.Bid - Price.ToDouble(stopLossLevel, Ticker.Precision));
                }
                else
                    marketOrder_StopLossPriceTextBox.Text = "";
            }
        }
        /// <summary>
        /// The limit page converts pips relative to the target price instead of the tick. This does
        /// not require a tick.
        /// </summary>
        private void On_LimitOrder_StopLossLevelTextBox_TextChanged(object sender, EventArgs e)
        {
            if (limitOrder_StopLossLevelTextBox.IsFocused)
            {
                if (limitOrder_StopLossLevelTextBox.Text.HasValue())
                {
                    int stopLossLevel = Format.ToInt32(limitOrder_StopLossLevelTextBox.Text, 0);
                    limitOrder_StopLossPriceTextBox.Text = Ticker.FormatPrice(IsLong ?
                        TargetPrice + Price.ToDouble(stopLossLevel, Ticker.Precision) :
                        TargetPrice - Price.ToDouble(stopLossLevel, Ticker.Precision));
                }
                else
                    limitOrder_StopLossPriceTextBox.Text = "";
            }
        }

        /// <summary>
        /// Take-profit counterpart of StopLossPrice: read from the selected tab's box, with 0
        /// meaning none.
        /// </summary>
        private double TakeProfitPrice { get { return IsMarket ? Format.ToDouble(marketOrder_TakeProfitPriceTextBox.Text, 0) : Format.ToDouble(limitOrder_TakeProfitPriceTextBox.Text, 0); } }
        /// <summary>
        /// Signed take-profit distance, positive when the target is on the profitable side. For
        /// example, a long market take-profit at 1.1022 against ask 1.1002 is positive. Measured
        /// from the target for limit orders; 0 on missing data or a conversion failure.
        /// </summary>
        private int TakeProfitPips
        {
            get
            {
                if (TakeProfitPrice == 0)
                    return 0;

                Tick tick = Ticker.GetTick(Simulation.DateTime);
                if (tick == null)
                    return 0;

                try
                {
                    if (!IsMarket)
                        return Price.ToInt32Safe(IsLong ? TakeProfitPrice - TargetPrice : TargetPrice - TakeProfitPrice, Ticker.Precision);

                    return Price.ToInt32Safe(IsLong ? TakeProfitPrice - tick.Ask : tick.Bid - TakeProfitPrice, Ticker.Precision);
                }
                catch
                {
                    return 0;
                }
            }
        }
        /// <summary>
        /// Same menu as the stop-level one, built from TakeProfitLevels. Percent entries become the
        /// pips worth that share of the balance.
        /// </summary>
        private void OnTakeProfitLevelButtonClicked(object sender, EventArgs eventArgs)
        {
            MetroFramework.Controls.MetroTextBox.MetroTextButton textButton = sender as MetroFramework.Controls.MetroTextBox.MetroTextButton;

            if (textButton == null)
                return;

            ContextMenuStrip cm = new()
            {
                Font = Font,
            };
            Extentions.SetDPI(cm);

            foreach (string takeProfitLevel in Program.Settings.TakeProfitLevels.SplitWithoutEmptyEntries("\n", StringSplitOptions.RemoveEmptyEntries).Select(x => x.Trim()).Where(x => x.HasValue()).Where(x => Format.IsInt32(x) || Format.IsPercents(x)))
            {
                ToolStripMenuItem menuItem = new ToolStripMenuItem(takeProfitLevel);

                menuItem.Click += (object o, EventArgs args) =>
                {
                    if (Format.IsPercents(menuItem.Text))
                    {
                        double percents = Format.ToPercents(menuItem.Text, 0);
                        double balance = Simulation.Account.Balance * percents;
                        textButton.Parent.Text = ProfitPerPip <= 0 ? "" : ((int)(balance / ProfitPerPip)).ToString();
                    }
                    else
                        textButton.Parent.Text = menuItem.Text;
                };

                cm.Items.Add(menuItem);
            }

            cm.Items.Add(new ToolStripSeparator());

            ToolStripMenuItem editMenuItem = new ToolStripMenuItem("edit...".Translate())
            {
                Image = Program.Icons["Edit"],
            };
            editMenuItem.Click += (object o, EventArgs args) =>
            {
                using (Dialogs.TextDialog f = new Dialogs.TextDialog
                {
                    Title = "Take Profit Levels".Translate(),
                    Value = Program.Settings.TakeProfitLevels.Replace("\n", "\r\n"),
                })
                    if (f.ShowDialog() == DialogResult.OK)
                        Program.Settings.TakeProfitLevels = f.Value.Replace("\r\n", "\n");
            };

            cm.Items.Add(editMenuItem);

            cm.Show(textButton.Parent.PointToScreen(new Point(textButton.Left, textButton.Bottom)));
        }
        /// <summary>
        /// Starts a take-profit pick the same way as the stop pick: Moving mode, a reference line,
        /// then the form hides.
        /// </summary>
        private void OnTakeProfitPipeSelected(object sender, EventArgs e)
        {
            TakeProfitPipe.GetContext(MultiChart).Mode = DrawingTool.Modes.Moving;
            TakeProfitPipe.Visible = true;

            if (!IsMarket)
                TakeProfitPipe.TargetValue = TargetPrice;
            else
            {
                Tick tick = Ticker.GetTick(Simulation.DateTime);
                if (tick != null)
                    TakeProfitPipe.TargetValue = IsLong ? tick.Ask : tick.Bid;
            }

            Hide();
            UpdateStops();
        }
        /// <summary>
        /// Mirrors the pipe into both take-profit boxes and the market pips box. The form returns
        /// once the pipe reaches Saved.
        /// </summary>
        private void OnTakeProfitPipeUpdated(object sender, EventArgs e)
        {
            marketOrder_TakeProfitPriceTextBox.Text = Ticker.FormatPrice(TakeProfitPipe.Value);
            marketOrder_TakeProfitLevelTextBox.Text = TakeProfitPips.ToString();
            limitOrder_TakeProfitPriceTextBox.Text = Ticker.FormatPrice(TakeProfitPipe.Value);

            UpdateStops();

            if (TakeProfitPipe.GetContext(MultiChart).Mode == DrawingTool.Modes.Saved)
            {
                TakeProfitPipe.TargetValue = 0;
                Show();
            }
            else
            if (!IsMarket)
                TakeProfitPipe.TargetValue = TargetPrice;
            else
            {
                Tick tick = Ticker.GetTick(Simulation.DateTime);
                if (tick != null)
                    TakeProfitPipe.TargetValue = IsLong ? tick.Ask : tick.Bid;
            }

            // Shows the take-profit distance as pips plus its money value, using the same formula
            // as UpdateProfit.
            TakeProfitPipe.DistanceText = TakeProfitPips != 0 ? TakeProfitPips.ToString() + " " + Format.FormatMoney(TakeProfitPips * ProfitPerPip, Simulation.Account.CurrencyFormatting) : "";
        }
        /// <summary>
        /// Works like OnStopLossPriceChanged: the first pass copies the text to the other box, and
        /// the second pass moves the pipe. Unlike the stop handler, this one ends with UpdateStops.
        /// </summary>
        private void OnTakeProfitPriceChanged(object sender, EventArgs e)
        {
            MetroFramework.Controls.MetroTextBox textBox = (MetroFramework.Controls.MetroTextBox)sender;

            if (marketOrder_TakeProfitPriceTextBox.Text != textBox.Text)
            {
                marketOrder_TakeProfitPriceTextBox.Text = textBox.Text;
                UpdateProfit();
                return;
            }
            if (limitOrder_TakeProfitPriceTextBox.Text != textBox.Text)
            {
                limitOrder_TakeProfitPriceTextBox.Text = textBox.Text;
                UpdateProfit();
                return;
            }

            if (TakeProfitPrice <= 0)
            {
                TakeProfitPipe.Visible = false;
                TakeProfitPipe.Value = 0;
            }
            else
            {
                TakeProfitPipe.Value = TakeProfitPrice;
                TakeProfitPipe.Visible = true;
            }

            UpdateStops();
        }
        /// <summary>
        /// Converts typed take-profit pips to a price from the live tick: ask-based for long,
        /// bid-based for short. Only runs while this box is focused.
        /// </summary>
        private void On_MarketOrder_TakeProfitLevelTextBox_TextChanged(object sender, EventArgs e)
        {
            if (marketOrder_TakeProfitLevelTextBox.IsFocused)
            {
                Tick tick = Ticker.GetTick(Simulation.DateTime);
                if (tick == null)
                    return;

                if (marketOrder_TakeProfitLevelTextBox.Text.HasValue())
                {
                    int stopLossLevel = Format.ToInt32(marketOrder_TakeProfitLevelTextBox.Text, 0);
                    marketOrder_TakeProfitPriceTextBox.Text = Ticker.FormatPrice(IsLong ?
                        tick.Ask + Price.ToDouble(stopLossLevel, Ticker.Precision) :
                        tick.Bid - Price.ToDouble(stopLossLevel, Ticker.Precision));
                }
                else
                    marketOrder_TakeProfitPriceTextBox.Text = "";
            }
        }
        /// <summary>
        /// Limit-page take-profit pips are added to or subtracted from the target price, depending
        /// on the direction in the type combo.
        /// </summary>
        private void On_LimitOrder_TakeProfitLevelTextBox_TextChanged(object sender, EventArgs e)
        {
            if (limitOrder_TakeProfitLevelTextBox.IsFocused)
            {
                if (limitOrder_TakeProfitLevelTextBox.Text.HasValue())
                {
                    int takeProfitLevel = Format.ToInt32(limitOrder_TakeProfitLevelTextBox.Text, 0);
                    limitOrder_TakeProfitPriceTextBox.Text = Ticker.FormatPrice(IsLong ?
                        TargetPrice + Price.ToDouble(takeProfitLevel, Ticker.Precision) :
                        TargetPrice - Price.ToDouble(takeProfitLevel, Ticker.Precision));
                }
                else
                    limitOrder_TakeProfitPriceTextBox.Text = "";
            }
        }


        /// <returns>Money</returns>
        private double ProfitPerPip
        {
            // Money per pip for the whole order. The lot count from Volume is multiplied by the
            // lot size and passed to GetProfitPerPip for the current direction and simulation
            // time. Multiplying this by signed pips gives the profit or loss labels.
            get
            {
                if (Ticker == null)
                    return 0;
                if (Simulation == null)
                    return 0;

                Account account = Simulation.Account;

                double volume = Volume;
                double lotSize = account.GetLotSize(Ticker.Name);
                double sizeBase = volume * lotSize;
                return account.GetProfitPerPip(Ticker, IsLong, sizeBase, Simulation.DateTime);
            }
        }


        /// <summary>
        /// The Buy button's background colours gains and the Sell button's background colours
        /// losses.
        /// </summary>
        private Color ProfitColor { get { return marketOrder_BuyButton.BackColor; } }
        private Color LossColor { get { return marketOrder_SellButton.BackColor; } }


        /// <summary>
        /// Holds the order error in the market page's label. A value without content, as HasValue
        /// judges, clears the label and hides it.
        /// </summary>
        private string Error
        {
            get
            {
                return marketOrder_ErrorLabel.Text;
            }
            set
            {
                if (value.HasValue())
                {
                    marketOrder_ErrorLabel.Text = value;

                    marketOrder_ErrorLabel.Visible = true;
                }
                else
                {
                    marketOrder_ErrorLabel.Text = "";

                    marketOrder_ErrorLabel.Visible = false;
                }
            }
        }

        /// <summary>
        /// Shows an error and stops at the first missing piece: simulation, account, ticker or tick
        /// chart. On those early returns the buttons keep whatever Enabled state they had.
        /// </summary>
        private void UpdateProfit()
        {
            if (Simulation == null)
            {
                Error = "No active simulation";
                return;
            }
            if (Simulation.Account == null)
            {
                Error = "No account in the simulation";
                return;
            }
            if (Ticker == null)
            {
                Error = "No active ticker";
                return;
            }
            if (TickChart == null || TickChart.MultiChart == null)
            {
                Error = "No tick chart";
                return;
            }


            // Only the selected tab's labels are filled. Each is signed pips × ProfitPerPip,
            // coloured by the sign of the pips, and empty when the pips are 0.
            if (IsMarket)
            {
                marketOrder_StopLossProfitTextBox.Text = StopLossPips != 0 ? Format.FormatMoney(StopLossPips * ProfitPerPip, Simulation.Account.CurrencyFormatting) : "";
                marketOrder_StopLossProfitTextBox.ForeColor = StopLossPips > 0 ? ProfitColor : LossColor;
                marketOrder_TakeProfitProfitTextBox.Text = TakeProfitPips != 0 ? Format.FormatMoney(TakeProfitPips * ProfitPerPip, Simulation.Account.CurrencyFormatting) : "";
                marketOrder_TakeProfitProfitTextBox.ForeColor = TakeProfitPips > 0 ? ProfitColor : LossColor;
            }
            else
            {
                limitOrder_StopLossProfitTextBox.Text = StopLossPips != 0 ? Format.FormatMoney(StopLossPips * ProfitPerPip, Simulation.Account.CurrencyFormatting) : "";
                limitOrder_StopLossProfitTextBox.ForeColor = StopLossPips > 0 ? ProfitColor : LossColor;
                limitOrder_TakeProfitProfitTextBox.Text = TakeProfitPips != 0 ? Format.FormatMoney(TakeProfitPips * ProfitPerPip, Simulation.Account.CurrencyFormatting) : "";
                limitOrder_TakeProfitProfitTextBox.ForeColor = TakeProfitPips > 0 ? ProfitColor : LossColor;
            }

            // Keeps the tick chart on the owner's current ticker.
            if (TickChart.MultiChart.Ticker != ChartWindow.Ticker)
                TickChart.MultiChart.Ticker = ChartWindow.Ticker;


            // The account decides whether this ticker and volume can be ordered. A non-empty
            // answer turns the volume text red and disables all three order buttons.
            Error = Simulation.Account.OrderCreationError(Ticker, Volume);

            marketOrder_VolumeTextBox.ForeColor = Error.HasValue() ? Color.Red : Color.Black;
            limitOrder_VolumeTextBox.ForeColor = Error.HasValue() ? Color.Red : Color.Black;
            marketOrder_BuyButton.Enabled = !Error.HasValue();
            marketOrder_SellButton.Enabled = !Error.HasValue();
            limitOrder_OrderButton.Enabled = !Error.HasValue();
        }

        /// <summary>
        /// A different limit type can flip the direction, so the pips and reference lines are
        /// recomputed.
        /// </summary>
        private void OnLimitOrderTypeChanged(object sender, EventArgs e)
        {
            UpdateStops();
        }


        /// <summary>
        /// Limit target parsed from its box, 0 when empty. Setting 0 or less clears the box. Any
        /// set goes through the box's TextChanged, so it also moves the target pipe.
        /// </summary>
        public double TargetPrice
        {
            get
            {
                return Format.ToDouble(limitOrder_TargetPriceTextBox.Text, 0);
            }
            set
            {
                limitOrder_TargetPriceTextBox.Text = value <= 0 ? "" : Ticker.FormatPrice(value);
            }
        }
        /// <summary>
        /// Starts dragging the target pipe. Unlike the stop and take-profit picks, no reference
        /// line is set, and the form simply hides.
        /// </summary>
        private void OnLimitTargetPipeSelected(object sender, EventArgs e)
        {
            LimitOrderTargetPipe.GetContext(MultiChart).Mode = DrawingTool.Modes.Moving;
            LimitOrderTargetPipe.Visible = true;
            Hide();
        }
        /// <summary>
        /// While the pipe is dragged, the target box follows it; the form stays hidden.
        /// </summary>
        private void OnLimitOrderTargetPipeMoved(object sender, EventArgs e)
        {
            limitOrder_TargetPriceTextBox.Text = Ticker.FormatPrice(LimitOrderTargetPipe.Value);
            UpdateStops();
        }
        /// <summary>
        /// Unlike the stop and take-profit handlers, this shows the form on every update or finish,
        /// whatever mode the pipe is in.
        /// </summary>
        private void OnLimitOrderTargetPipeUpdated(object sender, EventArgs e)
        {
            limitOrder_TargetPriceTextBox.Text = Ticker.FormatPrice(LimitOrderTargetPipe.Value);
            UpdateStops();
            Show();
        }
        /// <summary>
        /// Any positive typed target moves the pipe, which is shown only on the limit tab.
        /// Otherwise the pipe is hidden and reset to 0.
        /// </summary>
        private void OnTargetPriceChanged(object sender, EventArgs e)
        {
            MetroFramework.Controls.MetroTextBox textBox = (MetroFramework.Controls.MetroTextBox)sender;
            double price = Format.ToDouble(textBox.Text, 0);

            if (price > 0)
            {
                LimitOrderTargetPipe.Value = price;
                LimitOrderTargetPipe.Visible = !IsMarket;
            }
            else
            {
                LimitOrderTargetPipe.Visible = false;
                LimitOrderTargetPipe.Value = 0;
            }

            UpdateStops();
        }



        private void OnMarketOrder_Sell(object sender, EventArgs e)
        {
            CreateMarketOrder(false);
        }

        private void OnMarketOrder_Buy(object sender, EventArgs e)
        {
            CreateMarketOrder(true);
        }

        /// <summary>
        /// Direction comes from the pressed button, not from IsLong. Size is Volume × lot size cast
        /// to long, which drops any fraction; for example, 0.1 lots of 100000 gives 10000. Stop and
        /// take-profit go in as typed, with 0 where a box is empty.
        /// </summary>
        private void CreateMarketOrder(bool isLong)
        {
            Account account = Simulation.Account;
            if (account == null)
                throw new NotSupportedException("No accounts found".Translate());

            try
            {
                // The order is committed inside the using block. If CreateMarketOrder throws
                // first, the transaction is disposed without Commit.
                using (Simulation.Transaction transaction = Simulation.BeginTransaction())
                {
                    account.CreateMarketOrder(
                        Ticker.Name,
                        (long)(Volume * account.GetLotSize(Ticker.Name)),
                        isLong,
                        StopLossPrice,
                        TakeProfitPrice,
                        false,
                        0,
                        0,
                        int.MaxValue);
                    transaction.Commit();
                }

                // Listeners, including this form through OnSimulationUpdated, are notified only
                // after the commit.
                Simulation.RaiseUpdated();

                Cleanup();
            }
            catch (OrderException ex)
            {
                // Only OrderException is shown to the user; other exceptions propagate.
                Win.ErrorDialog(ex.Message, "Invalid order".Translate(), this);
            }
        }

        private void OnLimitOrder_Order(object sender, EventArgs e)
        {
            Account account = Simulation.Account;
            if (account == null)
                throw new NotSupportedException("No accounts found".Translate());

            try
            {
                using (Simulation.Transaction transaction = Simulation.BeginTransaction())
                {
                    // The first flag is true for the Limit types and false for the Stop types.
                    // Direction comes from IsLong, which for limit types follows the combo.
                    account.CreateLimitOrder(
                        Ticker.Name,
                        (long)(Volume * account.GetLotSize(Ticker.Name)),
                        limitOrder_TypeComboBox.Text == "Buy Limit" || limitOrder_TypeComboBox.Text == "Sell Limit",
                        IsLong,
                        TargetPrice,
                        StopLossPrice,
                        TakeProfitPrice,
                        false,
                        0);
                    transaction.Commit();
                }

                Simulation.RaiseUpdated();

                Cleanup();
            }
            catch (OrderException ex)
            {
                Win.ErrorDialog(ex.Message, "Invalid order".Translate(), this);
            }
        }

        /// <summary>
        /// Clears the market stop and take-profit boxes and hides the target pipe. Hiding the form
        /// then hides the stop and take-profit pipes unless one is being moved, and focus returns
        /// to the owner.
        /// </summary>
        private void Cleanup()
        {
            marketOrder_StopLossPriceTextBox.Text = null;
            marketOrder_TakeProfitPriceTextBox.Text = null;

            LimitOrderTargetPipe.Visible = false;
            Hide();
            if (Owner != null)
                Owner.Focus();
        }

        /// <summary>
        /// KeyPreview is on, so Escape hides the form even while a child control has focus.
        /// </summary>
        private void NewOrderForm_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Escape)
            {
                Hide();
                if (Owner != null)
                    Owner.Focus();
            }
        }


        protected override void Dispose(bool disposing)
        {
            // components owns the UI timer, so disposing it stops the 500 ms repaints.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout. Positions set here are mostly overridden by OnFormResize, and tab
        /// switches are routed to NewOrderForm_VisibleChanged.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            tabControl = new MetroFramework.Controls.MetroTabControl();
            marketOrder_TabPage = new MetroFramework.Controls.MetroTabPage();
            marketOrder_TakeProfitProfitTextBox = new Label();
            marketOrder_StopLossProfitTextBox = new Label();
            marketOrder_BuyButton = new Button();
            marketOrder_SellButton = new Button();
            marketOrder_ChartPanel = new MetroFramework.Controls.MetroPanel();
            limitOrder_TabPage = new MetroFramework.Controls.MetroTabPage();
            limitOrder_TakeProfitProfitTextBox = new Label();
            limitOrder_StopLossProfitTextBox = new Label();
            limitOrder_OrderButton = new Button();
            limitOrder_TypeComboBox = new MetroFramework.Controls.MetroComboBox();
            updateUITimer = new Timer(components);
            marketOrder_VolumeTextBox = new MyMetroTextBox();
            marketOrder_TakeProfitLevelTextBox = new MyMetroTextBox();
            marketOrder_StopLossLevelTextBox = new MyMetroTextBox();
            marketOrder_TakeProfitPriceTextBox = new MyMetroTextBox();
            marketOrder_StopLossPriceTextBox = new MyMetroTextBox();
            limitOrder_VolumeTextBox = new MyMetroTextBox();
            limitOrder_TakeProfitLevelTextBox = new MyMetroTextBox();
            limitOrder_StopLossLevelTextBox = new MyMetroTextBox();
            limitOrder_TargetPriceTextBox = new MyMetroTextBox();
            limitOrder_TakeProfitPriceTextBox = new MyMetroTextBox();
            limitOrder_StopLossPriceTextBox = new MyMetroTextBox();
            marketOrder_ErrorLabel = new Label();
            tabControl.SuspendLayout();
            marketOrder_TabPage.SuspendLayout();
            limitOrder_TabPage.SuspendLayout();
            SuspendLayout();
            // 
            // tabControl
            // 
            tabControl.Controls.Add(marketOrder_TabPage);
            tabControl.Controls.Add(limitOrder_TabPage);
            tabControl.Dock = DockStyle.Fill;
            tabControl.Location = new Point(16, 60);
            tabControl.Margin = new Padding(2);
            tabControl.Name = "tabControl";
            tabControl.SelectedIndex = 0;
            tabControl.Size = new Size(554, 332);
            tabControl.TabIndex = 0;
            tabControl.UseSelectable = true;
            tabControl.SelectedIndexChanged += NewOrderForm_VisibleChanged;
            // 
            // marketOrder_TabPage
            // 
            marketOrder_TabPage.Controls.Add(marketOrder_ErrorLabel);
            marketOrder_TabPage.Controls.Add(marketOrder_VolumeTextBox);
            marketOrder_TabPage.Controls.Add(marketOrder_TakeProfitProfitTextBox);
            marketOrder_TabPage.Controls.Add(marketOrder_StopLossProfitTextBox);
            marketOrder_TabPage.Controls.Add(marketOrder_TakeProfitLevelTextBox);
            marketOrder_TabPage.Controls.Add(marketOrder_StopLossLevelTextBox);
            marketOrder_TabPage.Controls.Add(marketOrder_TakeProfitPriceTextBox);
            marketOrder_TabPage.Controls.Add(marketOrder_StopLossPriceTextBox);
            marketOrder_TabPage.Controls.Add(marketOrder_BuyButton);
            marketOrder_TabPage.Controls.Add(marketOrder_SellButton);
            marketOrder_TabPage.Controls.Add(marketOrder_ChartPanel);
            marketOrder_TabPage.HorizontalScrollbarBarColor = true;
            marketOrder_TabPage.HorizontalScrollbarHighlightOnWheel = false;
            marketOrder_TabPage.HorizontalScrollbarSize = 8;
            marketOrder_TabPage.Location = new Point(4, 38);
            marketOrder_TabPage.Margin = new Padding(2);
            marketOrder_TabPage.Name = "marketOrder_TabPage";
            marketOrder_TabPage.Size = new Size(546, 290);
            marketOrder_TabPage.Style = MetroFramework.MetroColorStyle.Purple;
            marketOrder_TabPage.TabIndex = 0;
            marketOrder_TabPage.Text = "Market Order";
            marketOrder_TabPage.VerticalScrollbarBarColor = true;
            marketOrder_TabPage.VerticalScrollbarHighlightOnWheel = false;
            marketOrder_TabPage.VerticalScrollbarSize = 8;
            // 
            // marketOrder_TakeProfitProfitTextBox
            // 
            marketOrder_TakeProfitProfitTextBox.BackColor = Color.Transparent;
            marketOrder_TakeProfitProfitTextBox.Font = new Font("Segoe UI", 12F, FontStyle.Bold);
            marketOrder_TakeProfitProfitTextBox.ForeColor = Color.FromArgb(105, 233, 89);
            marketOrder_TakeProfitProfitTextBox.Location = new Point(326, 257);
            marketOrder_TakeProfitProfitTextBox.Name = "marketOrder_TakeProfitProfitTextBox";
            marketOrder_TakeProfitProfitTextBox.Size = new Size(216, 21);
            marketOrder_TakeProfitProfitTextBox.TabIndex = 19;
            marketOrder_TakeProfitProfitTextBox.Text = "+$400.00";
            marketOrder_TakeProfitProfitTextBox.TextAlign = ContentAlignment.MiddleCenter;
            // 
            // marketOrder_StopLossProfitTextBox
            // 
            marketOrder_StopLossProfitTextBox.BackColor = Color.Transparent;
            marketOrder_StopLossProfitTextBox.Font = new Font("Segoe UI", 12F, FontStyle.Bold, GraphicsUnit.Point, 204);
            marketOrder_StopLossProfitTextBox.ForeColor = Color.FromArgb(233, 105, 89);
            marketOrder_StopLossProfitTextBox.Location = new Point(3, 258);
            marketOrder_StopLossProfitTextBox.Name = "marketOrder_StopLossProfitTextBox";
            marketOrder_StopLossProfitTextBox.Size = new Size(217, 21);
            marketOrder_StopLossProfitTextBox.TabIndex = 18;
            marketOrder_StopLossProfitTextBox.Text = "-$200.00";
            marketOrder_StopLossProfitTextBox.TextAlign = ContentAlignment.MiddleCenter;
            // 
            // marketOrder_BuyButton
            // 
            marketOrder_BuyButton.BackColor = Color.FromArgb(105, 233, 89);
            marketOrder_BuyButton.FlatAppearance.BorderSize = 0;
            marketOrder_BuyButton.FlatStyle = FlatStyle.Flat;
            marketOrder_BuyButton.Font = new Font("Segoe UI", 9.75F, FontStyle.Regular, GraphicsUnit.Point, 204);
            marketOrder_BuyButton.Location = new Point(326, 185);
            marketOrder_BuyButton.Margin = new Padding(2);
            marketOrder_BuyButton.Name = "marketOrder_BuyButton";
            marketOrder_BuyButton.Size = new Size(220, 29);
            marketOrder_BuyButton.TabIndex = 9;
            marketOrder_BuyButton.Text = "Buy";
            marketOrder_BuyButton.UseVisualStyleBackColor = false;
            marketOrder_BuyButton.Click += OnMarketOrder_Buy;
            // 
            // marketOrder_SellButton
            // 
            marketOrder_SellButton.BackColor = Color.FromArgb(233, 105, 89);
            marketOrder_SellButton.FlatAppearance.BorderSize = 0;
            marketOrder_SellButton.FlatStyle = FlatStyle.Flat;
            marketOrder_SellButton.Font = new Font("Segoe UI", 9.75F, FontStyle.Regular, GraphicsUnit.Point, 204);
            marketOrder_SellButton.Location = new Point(0, 185);
            marketOrder_SellButton.Margin = new Padding(2);
            marketOrder_SellButton.Name = "marketOrder_SellButton";
            marketOrder_SellButton.Size = new Size(220, 28);
            marketOrder_SellButton.TabIndex = 8;
            marketOrder_SellButton.Text = "Sell";
            marketOrder_SellButton.UseVisualStyleBackColor = false;
            marketOrder_SellButton.Click += OnMarketOrder_Sell;
            // 
            // marketOrder_ChartPanel
            // 
            marketOrder_ChartPanel.Dock = DockStyle.Top;
            marketOrder_ChartPanel.HorizontalScrollbarBarColor = true;
            marketOrder_ChartPanel.HorizontalScrollbarHighlightOnWheel = false;
            marketOrder_ChartPanel.HorizontalScrollbarSize = 8;
            marketOrder_ChartPanel.Location = new Point(0, 0);
            marketOrder_ChartPanel.Margin = new Padding(2);
            marketOrder_ChartPanel.Name = "marketOrder_ChartPanel";
            marketOrder_ChartPanel.Size = new Size(546, 174);
            marketOrder_ChartPanel.TabIndex = 2;
            marketOrder_ChartPanel.VerticalScrollbarBarColor = true;
            marketOrder_ChartPanel.VerticalScrollbarHighlightOnWheel = false;
            marketOrder_ChartPanel.VerticalScrollbarSize = 8;
            // 
            // limitOrder_TabPage
            // 
            limitOrder_TabPage.Controls.Add(limitOrder_TakeProfitProfitTextBox);
            limitOrder_TabPage.Controls.Add(limitOrder_StopLossProfitTextBox);
            limitOrder_TabPage.Controls.Add(limitOrder_OrderButton);
            limitOrder_TabPage.Controls.Add(limitOrder_TypeComboBox);
            limitOrder_TabPage.Controls.Add(limitOrder_VolumeTextBox);
            limitOrder_TabPage.Controls.Add(limitOrder_TakeProfitLevelTextBox);
            limitOrder_TabPage.Controls.Add(limitOrder_StopLossLevelTextBox);
            limitOrder_TabPage.Controls.Add(limitOrder_TargetPriceTextBox);
            limitOrder_TabPage.Controls.Add(limitOrder_TakeProfitPriceTextBox);
            limitOrder_TabPage.Controls.Add(limitOrder_StopLossPriceTextBox);
            limitOrder_TabPage.HorizontalScrollbarBarColor = true;
            limitOrder_TabPage.HorizontalScrollbarHighlightOnWheel = false;
            limitOrder_TabPage.HorizontalScrollbarSize = 8;
            limitOrder_TabPage.Location = new Point(4, 38);
            limitOrder_TabPage.Margin = new Padding(2);
            limitOrder_TabPage.Name = "limitOrder_TabPage";
            limitOrder_TabPage.Size = new Size(546, 290);
            limitOrder_TabPage.TabIndex = 1;
            limitOrder_TabPage.Text = "Limit Order";
            limitOrder_TabPage.VerticalScrollbarBarColor = true;
            limitOrder_TabPage.VerticalScrollbarHighlightOnWheel = false;
            limitOrder_TabPage.VerticalScrollbarSize = 8;
            // 
            // limitOrder_TakeProfitProfitTextBox
            // 
            limitOrder_TakeProfitProfitTextBox.BackColor = Color.Transparent;
            limitOrder_TakeProfitProfitTextBox.Font = new Font("Segoe UI", 12F, FontStyle.Bold);
            limitOrder_TakeProfitProfitTextBox.ForeColor = Color.FromArgb(105, 233, 89);
            limitOrder_TakeProfitProfitTextBox.Location = new Point(324, 88);
            limitOrder_TakeProfitProfitTextBox.Name = "limitOrder_TakeProfitProfitTextBox";
            limitOrder_TakeProfitProfitTextBox.Size = new Size(207, 21);
            limitOrder_TakeProfitProfitTextBox.TabIndex = 23;
            limitOrder_TakeProfitProfitTextBox.Text = "+$400.00";
            limitOrder_TakeProfitProfitTextBox.TextAlign = ContentAlignment.MiddleCenter;
            // 
            // limitOrder_StopLossProfitTextBox
            // 
            limitOrder_StopLossProfitTextBox.BackColor = Color.Transparent;
            limitOrder_StopLossProfitTextBox.Font = new Font("Segoe UI", 12F, FontStyle.Bold, GraphicsUnit.Point, 204);
            limitOrder_StopLossProfitTextBox.ForeColor = Color.FromArgb(233, 105, 89);
            limitOrder_StopLossProfitTextBox.Location = new Point(12, 88);
            limitOrder_StopLossProfitTextBox.Name = "limitOrder_StopLossProfitTextBox";
            limitOrder_StopLossProfitTextBox.Size = new Size(208, 21);
            limitOrder_StopLossProfitTextBox.TabIndex = 22;
            limitOrder_StopLossProfitTextBox.Text = "-$200.00";
            limitOrder_StopLossProfitTextBox.TextAlign = ContentAlignment.MiddleCenter;
            // 
            // limitOrder_OrderButton
            // 
            limitOrder_OrderButton.BackColor = Color.FromArgb(0, 174, 219);
            limitOrder_OrderButton.FlatAppearance.BorderSize = 0;
            limitOrder_OrderButton.FlatStyle = FlatStyle.Flat;
            limitOrder_OrderButton.Font = new Font("Segoe UI", 9.75F, FontStyle.Regular, GraphicsUnit.Point, 204);
            limitOrder_OrderButton.Location = new Point(16, 118);
            limitOrder_OrderButton.Margin = new Padding(2);
            limitOrder_OrderButton.Name = "limitOrder_OrderButton";
            limitOrder_OrderButton.Size = new Size(515, 29);
            limitOrder_OrderButton.TabIndex = 18;
            limitOrder_OrderButton.Text = "Order";
            limitOrder_OrderButton.UseVisualStyleBackColor = false;
            limitOrder_OrderButton.Click += OnLimitOrder_Order;
            // 
            // limitOrder_TypeComboBox
            // 
            limitOrder_TypeComboBox.FormattingEnabled = true;
            limitOrder_TypeComboBox.ItemHeight = 23;
            limitOrder_TypeComboBox.Items.AddRange(new object[] { "Buy Limit", "Sell Limit", "Buy Stop", "Sell Stop" });
            limitOrder_TypeComboBox.Location = new Point(16, 15);
            limitOrder_TypeComboBox.Margin = new Padding(2);
            limitOrder_TypeComboBox.Name = "limitOrder_TypeComboBox";
            limitOrder_TypeComboBox.PromptText = "type";
            limitOrder_TypeComboBox.Size = new Size(204, 29);
            limitOrder_TypeComboBox.TabIndex = 2;
            limitOrder_TypeComboBox.UseSelectable = true;
            limitOrder_TypeComboBox.SelectedIndexChanged += OnLimitOrderTypeChanged;
            // 
            // updateUITimer
            // 
            updateUITimer.Enabled = true;
            updateUITimer.Interval = 500;
            updateUITimer.Tick += updateUITimer_Tick;
            // 
            // marketOrder_VolumeTextBox
            // 
            marketOrder_VolumeTextBox.CustomButton.BackColor = Color.FromArgb(233, 105, 89);
            marketOrder_VolumeTextBox.CustomButton.Image = null;
            marketOrder_VolumeTextBox.CustomButton.Location = new Point(68, 1);
            marketOrder_VolumeTextBox.CustomButton.Margin = new Padding(2);
            marketOrder_VolumeTextBox.CustomButton.Name = "";
            marketOrder_VolumeTextBox.CustomButton.Size = new Size(27, 27);
            marketOrder_VolumeTextBox.CustomButton.Style = MetroFramework.MetroColorStyle.Blue;
            marketOrder_VolumeTextBox.CustomButton.TabIndex = 1;
            marketOrder_VolumeTextBox.CustomButton.TabStop = false;
            marketOrder_VolumeTextBox.CustomButton.Theme = MetroFramework.MetroThemeStyle.Light;
            marketOrder_VolumeTextBox.CustomButton.UseCustomBackColor = true;
            marketOrder_VolumeTextBox.CustomButton.UseCustomForeColor = true;
            marketOrder_VolumeTextBox.CustomButton.UseSelectable = true;
            marketOrder_VolumeTextBox.CustomButton.UseVisualStyleBackColor = false;
            marketOrder_VolumeTextBox.FontSize = MetroFramework.MetroTextBoxSize.Medium;
            marketOrder_VolumeTextBox.ForeColor = SystemColors.WindowText;
            marketOrder_VolumeTextBox.Lines = new string[0];
            marketOrder_VolumeTextBox.Location = new Point(226, 185);
            marketOrder_VolumeTextBox.Margin = new Padding(2);
            marketOrder_VolumeTextBox.MaxLength = 32767;
            marketOrder_VolumeTextBox.Name = "marketOrder_VolumeTextBox";
            marketOrder_VolumeTextBox.PasswordChar = '\0';
            marketOrder_VolumeTextBox.WaterMark = "volume";
            marketOrder_VolumeTextBox.ScrollBars = ScrollBars.None;
            marketOrder_VolumeTextBox.SelectedText = "";
            marketOrder_VolumeTextBox.SelectionLength = 0;
            marketOrder_VolumeTextBox.SelectionStart = 0;
            marketOrder_VolumeTextBox.ShortcutsEnabled = true;
            marketOrder_VolumeTextBox.ShowButton = true;
            marketOrder_VolumeTextBox.Size = new Size(96, 29);
            marketOrder_VolumeTextBox.TabIndex = 20;
            marketOrder_VolumeTextBox.UseCustomForeColor = true;
            marketOrder_VolumeTextBox.UseSelectable = true;
            marketOrder_VolumeTextBox.WaterMark = "volume";
            marketOrder_VolumeTextBox.WaterMarkColor = Color.FromArgb(64, 64, 64);
            marketOrder_VolumeTextBox.WaterMarkFont = new Font("Segoe UI", 9.75F, FontStyle.Regular, GraphicsUnit.Point, 204);
            // 
            // marketOrder_TakeProfitLevelTextBox
            // 
            marketOrder_TakeProfitLevelTextBox.CustomButton.BackColor = Color.FromArgb(233, 105, 89);
            marketOrder_TakeProfitLevelTextBox.CustomButton.Image = null;
            marketOrder_TakeProfitLevelTextBox.CustomButton.Location = new Point(67, 1);
            marketOrder_TakeProfitLevelTextBox.CustomButton.Margin = new Padding(2);
            marketOrder_TakeProfitLevelTextBox.CustomButton.Name = "";
            marketOrder_TakeProfitLevelTextBox.CustomButton.Size = new Size(27, 27);
            marketOrder_TakeProfitLevelTextBox.CustomButton.Style = MetroFramework.MetroColorStyle.Blue;
            marketOrder_TakeProfitLevelTextBox.CustomButton.TabIndex = 1;
            marketOrder_TakeProfitLevelTextBox.CustomButton.TabStop = false;
            marketOrder_TakeProfitLevelTextBox.CustomButton.Theme = MetroFramework.MetroThemeStyle.Light;
            marketOrder_TakeProfitLevelTextBox.CustomButton.UseCustomBackColor = true;
            marketOrder_TakeProfitLevelTextBox.CustomButton.UseCustomForeColor = true;
            marketOrder_TakeProfitLevelTextBox.CustomButton.UseSelectable = true;
            marketOrder_TakeProfitLevelTextBox.CustomButton.UseVisualStyleBackColor = false;
            marketOrder_TakeProfitLevelTextBox.FontSize = MetroFramework.MetroTextBoxSize.Medium;
            marketOrder_TakeProfitLevelTextBox.ForeColor = SystemColors.WindowText;
            marketOrder_TakeProfitLevelTextBox.Lines = new string[0];
            marketOrder_TakeProfitLevelTextBox.Location = new Point(451, 221);
            marketOrder_TakeProfitLevelTextBox.Margin = new Padding(2);
            marketOrder_TakeProfitLevelTextBox.MaxLength = 32767;
            marketOrder_TakeProfitLevelTextBox.Name = "marketOrder_TakeProfitLevelTextBox";
            marketOrder_TakeProfitLevelTextBox.PasswordChar = '\0';
            marketOrder_TakeProfitLevelTextBox.WaterMark = "pps";
            marketOrder_TakeProfitLevelTextBox.ScrollBars = ScrollBars.None;
            marketOrder_TakeProfitLevelTextBox.SelectedText = "";
            marketOrder_TakeProfitLevelTextBox.SelectionLength = 0;
            marketOrder_TakeProfitLevelTextBox.SelectionStart = 0;
            marketOrder_TakeProfitLevelTextBox.ShortcutsEnabled = true;
            marketOrder_TakeProfitLevelTextBox.ShowButton = true;
            marketOrder_TakeProfitLevelTextBox.ShowClearButton = true;
            marketOrder_TakeProfitLevelTextBox.Size = new Size(95, 29);
            marketOrder_TakeProfitLevelTextBox.TabIndex = 15;
            marketOrder_TakeProfitLevelTextBox.UseCustomForeColor = true;
            marketOrder_TakeProfitLevelTextBox.UseSelectable = true;
            marketOrder_TakeProfitLevelTextBox.WaterMark = "pps";
            marketOrder_TakeProfitLevelTextBox.WaterMarkColor = Color.FromArgb(105, 233, 89);
            marketOrder_TakeProfitLevelTextBox.WaterMarkFont = new Font("Segoe UI", 9.75F, FontStyle.Regular, GraphicsUnit.Point, 204);
            marketOrder_TakeProfitLevelTextBox.TextChanged += On_MarketOrder_TakeProfitLevelTextBox_TextChanged;
            // 
            // marketOrder_StopLossLevelTextBox
            // 
            marketOrder_StopLossLevelTextBox.CustomButton.BackColor = Color.FromArgb(233, 105, 89);
            marketOrder_StopLossLevelTextBox.CustomButton.Image = null;
            marketOrder_StopLossLevelTextBox.CustomButton.Location = new Point(67, 1);
            marketOrder_StopLossLevelTextBox.CustomButton.Margin = new Padding(2);
            marketOrder_StopLossLevelTextBox.CustomButton.Name = "";
            marketOrder_StopLossLevelTextBox.CustomButton.Size = new Size(27, 27);
            marketOrder_StopLossLevelTextBox.CustomButton.Style = MetroFramework.MetroColorStyle.Blue;
            marketOrder_StopLossLevelTextBox.CustomButton.TabIndex = 1;
            marketOrder_StopLossLevelTextBox.CustomButton.TabStop = false;
            marketOrder_StopLossLevelTextBox.CustomButton.Theme = MetroFramework.MetroThemeStyle.Light;
            marketOrder_StopLossLevelTextBox.CustomButton.UseCustomBackColor = true;
            marketOrder_StopLossLevelTextBox.CustomButton.UseCustomForeColor = true;
            marketOrder_StopLossLevelTextBox.CustomButton.UseSelectable = true;
            marketOrder_StopLossLevelTextBox.CustomButton.UseVisualStyleBackColor = false;
            marketOrder_StopLossLevelTextBox.FontSize = MetroFramework.MetroTextBoxSize.Medium;
            marketOrder_StopLossLevelTextBox.ForeColor = SystemColors.WindowText;
            marketOrder_StopLossLevelTextBox.Lines = new string[0];
            marketOrder_StopLossLevelTextBox.Location = new Point(125, 221);
            marketOrder_StopLossLevelTextBox.Margin = new Padding(2);
            marketOrder_StopLossLevelTextBox.MaxLength = 32767;
            marketOrder_StopLossLevelTextBox.Name = "marketOrder_StopLossLevelTextBox";
            marketOrder_StopLossLevelTextBox.PasswordChar = '\0';
            marketOrder_StopLossLevelTextBox.WaterMark = "pps";
            marketOrder_StopLossLevelTextBox.ScrollBars = ScrollBars.None;
            marketOrder_StopLossLevelTextBox.SelectedText = "";
            marketOrder_StopLossLevelTextBox.SelectionLength = 0;
            marketOrder_StopLossLevelTextBox.SelectionStart = 0;
            marketOrder_StopLossLevelTextBox.ShortcutsEnabled = true;
            marketOrder_StopLossLevelTextBox.ShowButton = true;
            marketOrder_StopLossLevelTextBox.ShowClearButton = true;
            marketOrder_StopLossLevelTextBox.Size = new Size(95, 29);
            marketOrder_StopLossLevelTextBox.TabIndex = 14;
            marketOrder_StopLossLevelTextBox.UseCustomForeColor = true;
            marketOrder_StopLossLevelTextBox.UseSelectable = true;
            marketOrder_StopLossLevelTextBox.WaterMark = "pps";
            marketOrder_StopLossLevelTextBox.WaterMarkColor = Color.FromArgb(233, 105, 89);
            marketOrder_StopLossLevelTextBox.WaterMarkFont = new Font("Segoe UI", 9.75F, FontStyle.Regular, GraphicsUnit.Point, 204);
            marketOrder_StopLossLevelTextBox.TextChanged += On_MarketOrder_StopLossLevelTextBox_TextChanged;
            // 
            // marketOrder_TakeProfitPriceTextBox
            // 
            marketOrder_TakeProfitPriceTextBox.CustomButton.BackColor = Color.FromArgb(233, 105, 89);
            marketOrder_TakeProfitPriceTextBox.CustomButton.Image = null;
            marketOrder_TakeProfitPriceTextBox.CustomButton.Location = new Point(91, 1);
            marketOrder_TakeProfitPriceTextBox.CustomButton.Margin = new Padding(2);
            marketOrder_TakeProfitPriceTextBox.CustomButton.Name = "";
            marketOrder_TakeProfitPriceTextBox.CustomButton.Size = new Size(27, 27);
            marketOrder_TakeProfitPriceTextBox.CustomButton.Style = MetroFramework.MetroColorStyle.Blue;
            marketOrder_TakeProfitPriceTextBox.CustomButton.TabIndex = 1;
            marketOrder_TakeProfitPriceTextBox.CustomButton.TabStop = false;
            marketOrder_TakeProfitPriceTextBox.CustomButton.Theme = MetroFramework.MetroThemeStyle.Light;
            marketOrder_TakeProfitPriceTextBox.CustomButton.UseCustomBackColor = true;
            marketOrder_TakeProfitPriceTextBox.CustomButton.UseCustomForeColor = true;
            marketOrder_TakeProfitPriceTextBox.CustomButton.UseSelectable = true;
            marketOrder_TakeProfitPriceTextBox.CustomButton.UseVisualStyleBackColor = false;
            marketOrder_TakeProfitPriceTextBox.FontSize = MetroFramework.MetroTextBoxSize.Medium;
            marketOrder_TakeProfitPriceTextBox.ForeColor = SystemColors.WindowText;
            marketOrder_TakeProfitPriceTextBox.Lines = new string[0];
            marketOrder_TakeProfitPriceTextBox.Location = new Point(326, 221);
            marketOrder_TakeProfitPriceTextBox.Margin = new Padding(2);
            marketOrder_TakeProfitPriceTextBox.MaxLength = 32767;
            marketOrder_TakeProfitPriceTextBox.Name = "marketOrder_TakeProfitPriceTextBox";
            marketOrder_TakeProfitPriceTextBox.PasswordChar = '\0';
            marketOrder_TakeProfitPriceTextBox.WaterMark = "take profit";
            marketOrder_TakeProfitPriceTextBox.ScrollBars = ScrollBars.None;
            marketOrder_TakeProfitPriceTextBox.SelectedText = "";
            marketOrder_TakeProfitPriceTextBox.SelectionLength = 0;
            marketOrder_TakeProfitPriceTextBox.SelectionStart = 0;
            marketOrder_TakeProfitPriceTextBox.ShortcutsEnabled = true;
            marketOrder_TakeProfitPriceTextBox.ShowButton = true;
            marketOrder_TakeProfitPriceTextBox.ShowClearButton = true;
            marketOrder_TakeProfitPriceTextBox.Size = new Size(119, 29);
            marketOrder_TakeProfitPriceTextBox.TabIndex = 12;
            marketOrder_TakeProfitPriceTextBox.UseCustomForeColor = true;
            marketOrder_TakeProfitPriceTextBox.UseSelectable = true;
            marketOrder_TakeProfitPriceTextBox.WaterMark = "take profit";
            marketOrder_TakeProfitPriceTextBox.WaterMarkColor = Color.FromArgb(105, 233, 89);
            marketOrder_TakeProfitPriceTextBox.WaterMarkFont = new Font("Segoe UI", 9.75F, FontStyle.Regular, GraphicsUnit.Point, 204);
            marketOrder_TakeProfitPriceTextBox.TextChanged += OnTakeProfitPriceChanged;
            // 
            // marketOrder_StopLossPriceTextBox
            // 
            marketOrder_StopLossPriceTextBox.CustomButton.BackColor = Color.FromArgb(233, 105, 89);
            marketOrder_StopLossPriceTextBox.CustomButton.Image = null;
            marketOrder_StopLossPriceTextBox.CustomButton.Location = new Point(91, 1);
            marketOrder_StopLossPriceTextBox.CustomButton.Margin = new Padding(2);
            marketOrder_StopLossPriceTextBox.CustomButton.Name = "";
            marketOrder_StopLossPriceTextBox.CustomButton.Size = new Size(27, 27);
            marketOrder_StopLossPriceTextBox.CustomButton.Style = MetroFramework.MetroColorStyle.Blue;
            marketOrder_StopLossPriceTextBox.CustomButton.TabIndex = 1;
            marketOrder_StopLossPriceTextBox.CustomButton.TabStop = false;
            marketOrder_StopLossPriceTextBox.CustomButton.Theme = MetroFramework.MetroThemeStyle.Light;
            marketOrder_StopLossPriceTextBox.CustomButton.UseCustomBackColor = true;
            marketOrder_StopLossPriceTextBox.CustomButton.UseCustomForeColor = true;
            marketOrder_StopLossPriceTextBox.CustomButton.UseSelectable = true;
            marketOrder_StopLossPriceTextBox.CustomButton.UseVisualStyleBackColor = false;
            marketOrder_StopLossPriceTextBox.FontSize = MetroFramework.MetroTextBoxSize.Medium;
            marketOrder_StopLossPriceTextBox.ForeColor = SystemColors.WindowText;
            marketOrder_StopLossPriceTextBox.Lines = new string[0];
            marketOrder_StopLossPriceTextBox.Location = new Point(2, 221);
            marketOrder_StopLossPriceTextBox.Margin = new Padding(2);
            marketOrder_StopLossPriceTextBox.MaxLength = 32767;
            marketOrder_StopLossPriceTextBox.Name = "marketOrder_StopLossPriceTextBox";
            marketOrder_StopLossPriceTextBox.PasswordChar = '\0';
            marketOrder_StopLossPriceTextBox.WaterMark = "stop loss";
            marketOrder_StopLossPriceTextBox.ScrollBars = ScrollBars.None;
            marketOrder_StopLossPriceTextBox.SelectedText = "";
            marketOrder_StopLossPriceTextBox.SelectionLength = 0;
            marketOrder_StopLossPriceTextBox.SelectionStart = 0;
            marketOrder_StopLossPriceTextBox.ShortcutsEnabled = true;
            marketOrder_StopLossPriceTextBox.ShowButton = true;
            marketOrder_StopLossPriceTextBox.ShowClearButton = true;
            marketOrder_StopLossPriceTextBox.Size = new Size(119, 29);
            marketOrder_StopLossPriceTextBox.TabIndex = 10;
            marketOrder_StopLossPriceTextBox.UseCustomForeColor = true;
            marketOrder_StopLossPriceTextBox.UseSelectable = true;
            marketOrder_StopLossPriceTextBox.WaterMark = "stop loss";
            marketOrder_StopLossPriceTextBox.WaterMarkColor = Color.FromArgb(233, 105, 89);
            marketOrder_StopLossPriceTextBox.WaterMarkFont = new Font("Segoe UI", 9.75F, FontStyle.Regular, GraphicsUnit.Point, 204);
            marketOrder_StopLossPriceTextBox.TextChanged += OnStopLossPriceChanged;
            // 
            // limitOrder_VolumeTextBox
            // 
            limitOrder_VolumeTextBox.CustomButton.BackColor = Color.FromArgb(233, 105, 89);
            limitOrder_VolumeTextBox.CustomButton.Image = null;
            limitOrder_VolumeTextBox.CustomButton.Location = new Point(68, 1);
            limitOrder_VolumeTextBox.CustomButton.Margin = new Padding(2);
            limitOrder_VolumeTextBox.CustomButton.Name = "";
            limitOrder_VolumeTextBox.CustomButton.Size = new Size(27, 27);
            limitOrder_VolumeTextBox.CustomButton.Style = MetroFramework.MetroColorStyle.Blue;
            limitOrder_VolumeTextBox.CustomButton.TabIndex = 1;
            limitOrder_VolumeTextBox.CustomButton.TabStop = false;
            limitOrder_VolumeTextBox.CustomButton.Theme = MetroFramework.MetroThemeStyle.Light;
            limitOrder_VolumeTextBox.CustomButton.UseCustomBackColor = true;
            limitOrder_VolumeTextBox.CustomButton.UseCustomForeColor = true;
            limitOrder_VolumeTextBox.CustomButton.UseSelectable = true;
            limitOrder_VolumeTextBox.CustomButton.UseVisualStyleBackColor = false;
            limitOrder_VolumeTextBox.FontSize = MetroFramework.MetroTextBoxSize.Medium;
            limitOrder_VolumeTextBox.ForeColor = SystemColors.WindowText;
            limitOrder_VolumeTextBox.Lines = new string[0];
            limitOrder_VolumeTextBox.Location = new Point(224, 15);
            limitOrder_VolumeTextBox.Margin = new Padding(2);
            limitOrder_VolumeTextBox.MaxLength = 32767;
            limitOrder_VolumeTextBox.Name = "limitOrder_VolumeTextBox";
            limitOrder_VolumeTextBox.PasswordChar = '\0';
            limitOrder_VolumeTextBox.WaterMark = "volume";
            limitOrder_VolumeTextBox.ScrollBars = ScrollBars.None;
            limitOrder_VolumeTextBox.SelectedText = "";
            limitOrder_VolumeTextBox.SelectionLength = 0;
            limitOrder_VolumeTextBox.SelectionStart = 0;
            limitOrder_VolumeTextBox.ShortcutsEnabled = true;
            limitOrder_VolumeTextBox.ShowButton = true;
            limitOrder_VolumeTextBox.Size = new Size(96, 29);
            limitOrder_VolumeTextBox.TabIndex = 24;
            limitOrder_VolumeTextBox.UseCustomForeColor = true;
            limitOrder_VolumeTextBox.UseSelectable = true;
            limitOrder_VolumeTextBox.WaterMark = "volume";
            limitOrder_VolumeTextBox.WaterMarkColor = Color.FromArgb(64, 64, 64);
            limitOrder_VolumeTextBox.WaterMarkFont = new Font("Segoe UI", 9.75F, FontStyle.Regular, GraphicsUnit.Point, 204);
            // 
            // limitOrder_TakeProfitLevelTextBox
            // 
            limitOrder_TakeProfitLevelTextBox.CustomButton.BackColor = Color.FromArgb(233, 105, 89);
            limitOrder_TakeProfitLevelTextBox.CustomButton.Image = null;
            limitOrder_TakeProfitLevelTextBox.CustomButton.Location = new Point(67, 1);
            limitOrder_TakeProfitLevelTextBox.CustomButton.Margin = new Padding(2);
            limitOrder_TakeProfitLevelTextBox.CustomButton.Name = "";
            limitOrder_TakeProfitLevelTextBox.CustomButton.Size = new Size(27, 27);
            limitOrder_TakeProfitLevelTextBox.CustomButton.Style = MetroFramework.MetroColorStyle.Blue;
            limitOrder_TakeProfitLevelTextBox.CustomButton.TabIndex = 1;
            limitOrder_TakeProfitLevelTextBox.CustomButton.TabStop = false;
            limitOrder_TakeProfitLevelTextBox.CustomButton.Theme = MetroFramework.MetroThemeStyle.Light;
            limitOrder_TakeProfitLevelTextBox.CustomButton.UseCustomBackColor = true;
            limitOrder_TakeProfitLevelTextBox.CustomButton.UseCustomForeColor = true;
            limitOrder_TakeProfitLevelTextBox.CustomButton.UseSelectable = true;
            limitOrder_TakeProfitLevelTextBox.CustomButton.UseVisualStyleBackColor = false;
            limitOrder_TakeProfitLevelTextBox.FontSize = MetroFramework.MetroTextBoxSize.Medium;
            limitOrder_TakeProfitLevelTextBox.ForeColor = SystemColors.WindowText;
            limitOrder_TakeProfitLevelTextBox.Lines = new string[0];
            limitOrder_TakeProfitLevelTextBox.Location = new Point(436, 50);
            limitOrder_TakeProfitLevelTextBox.Margin = new Padding(2);
            limitOrder_TakeProfitLevelTextBox.MaxLength = 32767;
            limitOrder_TakeProfitLevelTextBox.Name = "limitOrder_TakeProfitLevelTextBox";
            limitOrder_TakeProfitLevelTextBox.PasswordChar = '\0';
            limitOrder_TakeProfitLevelTextBox.WaterMark = "pps";
            limitOrder_TakeProfitLevelTextBox.ScrollBars = ScrollBars.None;
            limitOrder_TakeProfitLevelTextBox.SelectedText = "";
            limitOrder_TakeProfitLevelTextBox.SelectionLength = 0;
            limitOrder_TakeProfitLevelTextBox.SelectionStart = 0;
            limitOrder_TakeProfitLevelTextBox.ShortcutsEnabled = true;
            limitOrder_TakeProfitLevelTextBox.ShowButton = true;
            limitOrder_TakeProfitLevelTextBox.ShowClearButton = true;
            limitOrder_TakeProfitLevelTextBox.Size = new Size(95, 29);
            limitOrder_TakeProfitLevelTextBox.TabIndex = 21;
            limitOrder_TakeProfitLevelTextBox.UseCustomForeColor = true;
            limitOrder_TakeProfitLevelTextBox.UseSelectable = true;
            limitOrder_TakeProfitLevelTextBox.WaterMark = "pps";
            limitOrder_TakeProfitLevelTextBox.WaterMarkColor = Color.FromArgb(105, 233, 89);
            limitOrder_TakeProfitLevelTextBox.WaterMarkFont = new Font("Segoe UI", 9.75F, FontStyle.Regular, GraphicsUnit.Point, 204);
            limitOrder_TakeProfitLevelTextBox.TextChanged += On_LimitOrder_TakeProfitLevelTextBox_TextChanged;
            // 
            // limitOrder_StopLossLevelTextBox
            // 
            limitOrder_StopLossLevelTextBox.CustomButton.BackColor = Color.FromArgb(233, 105, 89);
            limitOrder_StopLossLevelTextBox.CustomButton.Image = null;
            limitOrder_StopLossLevelTextBox.CustomButton.Location = new Point(67, 1);
            limitOrder_StopLossLevelTextBox.CustomButton.Margin = new Padding(2);
            limitOrder_StopLossLevelTextBox.CustomButton.Name = "";
            limitOrder_StopLossLevelTextBox.CustomButton.Size = new Size(27, 27);
            limitOrder_StopLossLevelTextBox.CustomButton.Style = MetroFramework.MetroColorStyle.Blue;
            limitOrder_StopLossLevelTextBox.CustomButton.TabIndex = 1;
            limitOrder_StopLossLevelTextBox.CustomButton.TabStop = false;
            limitOrder_StopLossLevelTextBox.CustomButton.Theme = MetroFramework.MetroThemeStyle.Light;
            limitOrder_StopLossLevelTextBox.CustomButton.UseCustomBackColor = true;
            limitOrder_StopLossLevelTextBox.CustomButton.UseCustomForeColor = true;
            limitOrder_StopLossLevelTextBox.CustomButton.UseSelectable = true;
            limitOrder_StopLossLevelTextBox.CustomButton.UseVisualStyleBackColor = false;
            limitOrder_StopLossLevelTextBox.FontSize = MetroFramework.MetroTextBoxSize.Medium;
            limitOrder_StopLossLevelTextBox.ForeColor = SystemColors.WindowText;
            limitOrder_StopLossLevelTextBox.Lines = new string[0];
            limitOrder_StopLossLevelTextBox.Location = new Point(125, 50);
            limitOrder_StopLossLevelTextBox.Margin = new Padding(2);
            limitOrder_StopLossLevelTextBox.MaxLength = 32767;
            limitOrder_StopLossLevelTextBox.Name = "limitOrder_StopLossLevelTextBox";
            limitOrder_StopLossLevelTextBox.PasswordChar = '\0';
            limitOrder_StopLossLevelTextBox.WaterMark = "pps";
            limitOrder_StopLossLevelTextBox.ScrollBars = ScrollBars.None;
            limitOrder_StopLossLevelTextBox.SelectedText = "";
            limitOrder_StopLossLevelTextBox.SelectionLength = 0;
            limitOrder_StopLossLevelTextBox.SelectionStart = 0;
            limitOrder_StopLossLevelTextBox.ShortcutsEnabled = true;
            limitOrder_StopLossLevelTextBox.ShowButton = true;
            limitOrder_StopLossLevelTextBox.ShowClearButton = true;
            limitOrder_StopLossLevelTextBox.Size = new Size(95, 29);
            limitOrder_StopLossLevelTextBox.TabIndex = 20;
            limitOrder_StopLossLevelTextBox.UseCustomForeColor = true;
            limitOrder_StopLossLevelTextBox.UseSelectable = true;
            limitOrder_StopLossLevelTextBox.WaterMark = "pps";
            limitOrder_StopLossLevelTextBox.WaterMarkColor = Color.FromArgb(233, 105, 89);
            limitOrder_StopLossLevelTextBox.WaterMarkFont = new Font("Segoe UI", 9.75F, FontStyle.Regular, GraphicsUnit.Point, 204);
            limitOrder_StopLossLevelTextBox.TextChanged += On_LimitOrder_StopLossLevelTextBox_TextChanged;
            // 
            // limitOrder_TargetPriceTextBox
            // 
            limitOrder_TargetPriceTextBox.CustomButton.BackColor = Color.FromArgb(233, 105, 89);
            limitOrder_TargetPriceTextBox.CustomButton.Image = null;
            limitOrder_TargetPriceTextBox.CustomButton.Location = new Point(179, 1);
            limitOrder_TargetPriceTextBox.CustomButton.Margin = new Padding(2);
            limitOrder_TargetPriceTextBox.CustomButton.Name = "";
            limitOrder_TargetPriceTextBox.CustomButton.Size = new Size(27, 27);
            limitOrder_TargetPriceTextBox.CustomButton.Style = MetroFramework.MetroColorStyle.Blue;
            limitOrder_TargetPriceTextBox.CustomButton.TabIndex = 1;
            limitOrder_TargetPriceTextBox.CustomButton.TabStop = false;
            limitOrder_TargetPriceTextBox.CustomButton.Theme = MetroFramework.MetroThemeStyle.Light;
            limitOrder_TargetPriceTextBox.CustomButton.UseCustomBackColor = true;
            limitOrder_TargetPriceTextBox.CustomButton.UseCustomForeColor = true;
            limitOrder_TargetPriceTextBox.CustomButton.UseSelectable = true;
            limitOrder_TargetPriceTextBox.CustomButton.UseVisualStyleBackColor = false;
            limitOrder_TargetPriceTextBox.FontSize = MetroFramework.MetroTextBoxSize.Medium;
            limitOrder_TargetPriceTextBox.ForeColor = SystemColors.WindowText;
            limitOrder_TargetPriceTextBox.Lines = new string[0];
            limitOrder_TargetPriceTextBox.Location = new Point(324, 15);
            limitOrder_TargetPriceTextBox.Margin = new Padding(2);
            limitOrder_TargetPriceTextBox.MaxLength = 32767;
            limitOrder_TargetPriceTextBox.Name = "limitOrder_TargetPriceTextBox";
            limitOrder_TargetPriceTextBox.PasswordChar = '\0';
            limitOrder_TargetPriceTextBox.WaterMark = "target";
            limitOrder_TargetPriceTextBox.ScrollBars = ScrollBars.None;
            limitOrder_TargetPriceTextBox.SelectedText = "";
            limitOrder_TargetPriceTextBox.SelectionLength = 0;
            limitOrder_TargetPriceTextBox.SelectionStart = 0;
            limitOrder_TargetPriceTextBox.ShortcutsEnabled = true;
            limitOrder_TargetPriceTextBox.ShowButton = true;
            limitOrder_TargetPriceTextBox.Size = new Size(207, 29);
            limitOrder_TargetPriceTextBox.TabIndex = 19;
            limitOrder_TargetPriceTextBox.UseCustomForeColor = true;
            limitOrder_TargetPriceTextBox.UseSelectable = true;
            limitOrder_TargetPriceTextBox.WaterMark = "target";
            limitOrder_TargetPriceTextBox.WaterMarkColor = Color.FromArgb(89, 105, 233);
            limitOrder_TargetPriceTextBox.WaterMarkFont = new Font("Segoe UI", 9.75F, FontStyle.Regular, GraphicsUnit.Point, 204);
            limitOrder_TargetPriceTextBox.TextChanged += OnTargetPriceChanged;
            // 
            // limitOrder_TakeProfitPriceTextBox
            // 
            limitOrder_TakeProfitPriceTextBox.CustomButton.BackColor = Color.FromArgb(233, 105, 89);
            limitOrder_TakeProfitPriceTextBox.CustomButton.Image = null;
            limitOrder_TakeProfitPriceTextBox.CustomButton.Location = new Point(80, 1);
            limitOrder_TakeProfitPriceTextBox.CustomButton.Margin = new Padding(2);
            limitOrder_TakeProfitPriceTextBox.CustomButton.Name = "";
            limitOrder_TakeProfitPriceTextBox.CustomButton.Size = new Size(27, 27);
            limitOrder_TakeProfitPriceTextBox.CustomButton.Style = MetroFramework.MetroColorStyle.Blue;
            limitOrder_TakeProfitPriceTextBox.CustomButton.TabIndex = 1;
            limitOrder_TakeProfitPriceTextBox.CustomButton.TabStop = false;
            limitOrder_TakeProfitPriceTextBox.CustomButton.Theme = MetroFramework.MetroThemeStyle.Light;
            limitOrder_TakeProfitPriceTextBox.CustomButton.UseCustomBackColor = true;
            limitOrder_TakeProfitPriceTextBox.CustomButton.UseCustomForeColor = true;
            limitOrder_TakeProfitPriceTextBox.CustomButton.UseSelectable = true;
            limitOrder_TakeProfitPriceTextBox.CustomButton.UseVisualStyleBackColor = false;
            limitOrder_TakeProfitPriceTextBox.FontSize = MetroFramework.MetroTextBoxSize.Medium;
            limitOrder_TakeProfitPriceTextBox.ForeColor = SystemColors.WindowText;
            limitOrder_TakeProfitPriceTextBox.Lines = new string[0];
            limitOrder_TakeProfitPriceTextBox.Location = new Point(324, 50);
            limitOrder_TakeProfitPriceTextBox.Margin = new Padding(2);
            limitOrder_TakeProfitPriceTextBox.MaxLength = 32767;
            limitOrder_TakeProfitPriceTextBox.Name = "limitOrder_TakeProfitPriceTextBox";
            limitOrder_TakeProfitPriceTextBox.PasswordChar = '\0';
            limitOrder_TakeProfitPriceTextBox.WaterMark = "take profit";
            limitOrder_TakeProfitPriceTextBox.ScrollBars = ScrollBars.None;
            limitOrder_TakeProfitPriceTextBox.SelectedText = "";
            limitOrder_TakeProfitPriceTextBox.SelectionLength = 0;
            limitOrder_TakeProfitPriceTextBox.SelectionStart = 0;
            limitOrder_TakeProfitPriceTextBox.ShortcutsEnabled = true;
            limitOrder_TakeProfitPriceTextBox.ShowButton = true;
            limitOrder_TakeProfitPriceTextBox.ShowClearButton = true;
            limitOrder_TakeProfitPriceTextBox.Size = new Size(108, 29);
            limitOrder_TakeProfitPriceTextBox.TabIndex = 16;
            limitOrder_TakeProfitPriceTextBox.UseCustomForeColor = true;
            limitOrder_TakeProfitPriceTextBox.UseSelectable = true;
            limitOrder_TakeProfitPriceTextBox.WaterMark = "take profit";
            limitOrder_TakeProfitPriceTextBox.WaterMarkColor = Color.FromArgb(105, 233, 89);
            limitOrder_TakeProfitPriceTextBox.WaterMarkFont = new Font("Segoe UI", 9.75F, FontStyle.Regular, GraphicsUnit.Point, 204);
            limitOrder_TakeProfitPriceTextBox.TextChanged += OnTakeProfitPriceChanged;
            // 
            // limitOrder_StopLossPriceTextBox
            // 
            limitOrder_StopLossPriceTextBox.CustomButton.BackColor = Color.FromArgb(233, 105, 89);
            limitOrder_StopLossPriceTextBox.CustomButton.Image = null;
            limitOrder_StopLossPriceTextBox.CustomButton.Location = new Point(79, 1);
            limitOrder_StopLossPriceTextBox.CustomButton.Margin = new Padding(2);
            limitOrder_StopLossPriceTextBox.CustomButton.Name = "";
            limitOrder_StopLossPriceTextBox.CustomButton.Size = new Size(27, 27);
            limitOrder_StopLossPriceTextBox.CustomButton.Style = MetroFramework.MetroColorStyle.Blue;
            limitOrder_StopLossPriceTextBox.CustomButton.TabIndex = 1;
            limitOrder_StopLossPriceTextBox.CustomButton.TabStop = false;
            limitOrder_StopLossPriceTextBox.CustomButton.Theme = MetroFramework.MetroThemeStyle.Light;
            limitOrder_StopLossPriceTextBox.CustomButton.UseCustomBackColor = true;
            limitOrder_StopLossPriceTextBox.CustomButton.UseCustomForeColor = true;
            limitOrder_StopLossPriceTextBox.CustomButton.UseSelectable = true;
            limitOrder_StopLossPriceTextBox.CustomButton.UseVisualStyleBackColor = false;
            limitOrder_StopLossPriceTextBox.FontSize = MetroFramework.MetroTextBoxSize.Medium;
            limitOrder_StopLossPriceTextBox.ForeColor = SystemColors.WindowText;
            limitOrder_StopLossPriceTextBox.Lines = new string[0];
            limitOrder_StopLossPriceTextBox.Location = new Point(14, 50);
            limitOrder_StopLossPriceTextBox.Margin = new Padding(2);
            limitOrder_StopLossPriceTextBox.MaxLength = 32767;
            limitOrder_StopLossPriceTextBox.Name = "limitOrder_StopLossPriceTextBox";
            limitOrder_StopLossPriceTextBox.PasswordChar = '\0';
            limitOrder_StopLossPriceTextBox.WaterMark = "stop loss";
            limitOrder_StopLossPriceTextBox.ScrollBars = ScrollBars.None;
            limitOrder_StopLossPriceTextBox.SelectedText = "";
            limitOrder_StopLossPriceTextBox.SelectionLength = 0;
            limitOrder_StopLossPriceTextBox.SelectionStart = 0;
            limitOrder_StopLossPriceTextBox.ShortcutsEnabled = true;
            limitOrder_StopLossPriceTextBox.ShowButton = true;
            limitOrder_StopLossPriceTextBox.ShowClearButton = true;
            limitOrder_StopLossPriceTextBox.Size = new Size(107, 29);
            limitOrder_StopLossPriceTextBox.TabIndex = 14;
            limitOrder_StopLossPriceTextBox.UseCustomForeColor = true;
            limitOrder_StopLossPriceTextBox.UseSelectable = true;
            limitOrder_StopLossPriceTextBox.WaterMark = "stop loss";
            limitOrder_StopLossPriceTextBox.WaterMarkColor = Color.FromArgb(233, 105, 89);
            limitOrder_StopLossPriceTextBox.WaterMarkFont = new Font("Segoe UI", 9.75F, FontStyle.Regular, GraphicsUnit.Point, 204);
            limitOrder_StopLossPriceTextBox.TextChanged += OnStopLossPriceChanged;
            // 
            // marketOrder_ErrorLabel
            // 
            marketOrder_ErrorLabel.BackColor = Color.Transparent;
            marketOrder_ErrorLabel.Font = new Font("Segoe UI", 12F, FontStyle.Bold, GraphicsUnit.Point, 204);
            marketOrder_ErrorLabel.ForeColor = Color.FromArgb(233, 105, 89);
            marketOrder_ErrorLabel.Location = new Point(3, 258);
            marketOrder_ErrorLabel.Name = "marketOrder_ErrorLabel";
            marketOrder_ErrorLabel.Size = new Size(543, 21);
            marketOrder_ErrorLabel.TabIndex = 21;
            marketOrder_ErrorLabel.Text = "Error";
            marketOrder_ErrorLabel.TextAlign = ContentAlignment.MiddleCenter;
            marketOrder_ErrorLabel.Visible = false;
            // 
            // NewOrderForm
            // 
            AutoScaleDimensions = new SizeF(96F, 96F);
            AutoScaleMode = AutoScaleMode.Dpi;
            BorderStyle = MetroFramework.Forms.MetroFormBorderStyle.FixedSingle;
            ClientSize = new Size(586, 408);
            Controls.Add(tabControl);
            Font = new Font("Segoe UI", 9.75F);
            KeyPreview = true;
            Margin = new Padding(2);
            MinimumSize = new Size(400, 280);
            Name = "NewOrderForm";
            Opacity = 0.9D;
            Padding = new Padding(16, 60, 16, 16);
            ShadowType = MetroFramework.Forms.MetroFormShadowType.None;
            ShowInTaskbar = false;
            Text = "New Order";
            FormClosing += NewOrderForm_FormClosing;
            Load += NewOrderForm_Load;
            VisibleChanged += NewOrderForm_VisibleChanged;
            KeyDown += NewOrderForm_KeyDown;
            Resize += OnFormResize;
            tabControl.ResumeLayout(false);
            marketOrder_TabPage.ResumeLayout(false);
            limitOrder_TabPage.ResumeLayout(false);
            ResumeLayout(false);
        }

        /// <summary>
        /// Container that owns updateUITimer, released in Dispose.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private MetroFramework.Controls.MetroTabControl tabControl;
        private MetroFramework.Controls.MetroTabPage marketOrder_TabPage;
        private MetroFramework.Controls.MetroTabPage limitOrder_TabPage;
        private MetroFramework.Controls.MetroPanel marketOrder_ChartPanel;
        private Button marketOrder_BuyButton;
        private Button marketOrder_SellButton;
        private MyMetroTextBox marketOrder_StopLossPriceTextBox;
        private MyMetroTextBox marketOrder_TakeProfitPriceTextBox;
        private Button limitOrder_OrderButton;
        private MyMetroTextBox limitOrder_TakeProfitPriceTextBox;
        private MyMetroTextBox limitOrder_StopLossPriceTextBox;
        private MetroFramework.Controls.MetroComboBox limitOrder_TypeComboBox;
        private MyMetroTextBox limitOrder_TargetPriceTextBox;
        private MyMetroTextBox marketOrder_TakeProfitLevelTextBox;
        private MyMetroTextBox marketOrder_StopLossLevelTextBox;
        private MyMetroTextBox limitOrder_TakeProfitLevelTextBox;
        private MyMetroTextBox limitOrder_StopLossLevelTextBox;
        private Label marketOrder_StopLossProfitTextBox;
        private Label marketOrder_TakeProfitProfitTextBox;
        private Label limitOrder_TakeProfitProfitTextBox;
        private Label limitOrder_StopLossProfitTextBox;
        /// <summary>
        /// Repaints TickChart every 500 ms while enabled; it is enabled in the designer.
        /// </summary>
        private Timer updateUITimer;
        private MyMetroTextBox marketOrder_VolumeTextBox;
        private MyMetroTextBox limitOrder_VolumeTextBox;
        private Label marketOrder_ErrorLabel;
    }
}
