/*
 * A quick-order panel that places market, limit and stop orders and closes the newest order on the
 * current simulation account for the current ticker. Setting Simulation or Ticker, loading data or
 * resizing all run OnSimulationUpdated, which pushes the open and pending orders and the current
 * tick into tradingControl. UpdateUI also reruns it when more than 500 ms have passed. Three text
 * boxes hold stop loss, volume and take profit, as plain numbers or percentages; private
 * properties turn them into pips and lots, and valid entries are saved to settings. Each order
 * action checks CanOrder first, runs inside a simulation transaction, and calls RaiseUpdated only
 * if nothing threw.
 */
using System;
using System.Linq;
using System.Drawing;
using System.Windows.Forms;
using EvlaLia.Data.Quotes;
using EvlaLia.Data.Simulations;
using EvlaLia.Data.Simulations.Accounts;
using EvlaLia.Windows.Common;
using EvlaLia.Windows.Controls;

namespace EvlaLia.Windows.Windows
{
	[Window("Trading")]
	public class Window_Trading : Window
	{
		#region Variables

		/// <summary>
		/// Time of the last refresh; UpdateUI compares against it to limit how often tradingControl
		/// is refreshed.
		/// </summary>
		private DateTime LastUpdated = DateTime.Now;
		/// <summary>
		/// Pixel gap used by the resize layout between buttons, text boxes and the window edges.
		/// </summary>
		private const int Spacing = 5;
		private Simulation _simulation;
		private Ticker _ticker;

		#endregion



		#region Init
		public Window_Trading()
		{
			// Must come first, because the text boxes and tradingControl styled below are created
			// here.
			InitializeComponent();
			// When Program.IsRunning is false, the constructor stops after building the controls,
			// with no theme colours, styles or wheel handler applied.
			if (!Program.IsRunning) return;

			BackColor = Program.Settings.DayOrNightStyle ? Color.White : Color.Black;
			ForeColor = Program.Settings.DayOrNightStyle ? Color.Black : Color.White;

			stopLossTextBox.SetStyle();
			takeProfitTextBox.SetStyle();
			volumeTextBox.SetStyle();

			SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
			SetStyle(ControlStyles.EnableNotifyMessage, true);
			MouseWheel += OnMouseWheel;
		}
		/// <summary>
		/// Message 0x14 is dropped here; every other notify message goes to the base handler.
		/// </summary>
		protected override void OnNotifyMessage(Message m) { if (m.Msg != 0x14) base.OnNotifyMessage(m); }

		public override Simulation Simulation
		{
			get { return _simulation; }
			// The same simulation is handed to tradingControl before the refresh, so both show the
			// same account.
			set { _simulation = value; tradingControl.Simulation = value; OnSimulationUpdated(); }
		}

		public override Ticker Ticker
		{
			get { return _ticker; }
			set { _ticker = value; TabText = value == null ? "No ticker".Translate() : value.ToString(); OnSimulationUpdated(); }
		}


		public override void OnDataSetsUpdated() { OnSimulationUpdated(); }
		public override void OnSimulationUpdated()
		{
			// If any of the three is missing, the control gets an empty order array and a null
			// tick, so it keeps nothing from an earlier simulation.
			if (Simulation == null || Ticker == null || Simulation.Account == null) { tradingControl.Orders = new Order[0]; tradingControl.Tick = null; }
			else { tradingControl.Orders = Simulation.Account.Orders.OpenAndPending; tradingControl.Tick = Ticker.GetTick(Simulation.DateTime); }
			LastUpdated = DateTime.Now;
		}

		public override void UpdateUI()
		{
			// Refresh throttle: with the last refresh 300 ms ago nothing extra happens; at 600 ms
			// OnSimulationUpdated runs and resets LastUpdated.
			if ((DateTime.Now - LastUpdated).TotalMilliseconds > 500)
				OnSimulationUpdated();
			base.UpdateUI();
		}


		private void Window_Trading_Load(object sender, EventArgs e)
		{
			if (!Program.IsRunning)
				return;

			Text = "Trading".Translate();
			stopLossTextBox.Text = Program.Settings.QuickOrderStopLoss;
			// Volume comes from QuickOrderVolume, with SelectedVolume passed to DefaultValue.
			volumeTextBox.Text = Program.Settings.QuickOrderVolume.DefaultValue(Program.Settings.SelectedVolume);
			takeProfitTextBox.Text = Program.Settings.QuickOrderTakeProfit;

			// Orders placed from tradingControl arrive with the chosen price in
			// EventArgs<double>.Value.
			tradingControl.BuyLimit += OnBuyLimit;
			tradingControl.BuyStop += OnBuyStop;
			tradingControl.SellLimit += OnSellLimit;
			tradingControl.SellStop += OnSellStop;

			Controls.Add(new OnboardingControl("Trading", "Use this panel to trade. When creating limit/stop orders, they get the same SL and TP levels as market orders.", Program.Settings.Help.HelpTradingUrl) { Position = OnboardingControl.Positions.Top });

			stopLossTextBox.ShowClearButton = false;
			takeProfitTextBox.ShowClearButton = false;

			// Five seconds after loading, the resize layout runs once more on the UI thread
			// through SafeInvoke.
			Threads.Wait.For(TimeSpan.FromSeconds(5)).Then(() => this.SafeInvoke(trading =>
			{
				Window_Trading_SizeChanged(this, new EventArgs());
			}));
		}

		private void OnMouseWheel(object sender, MouseEventArgs e)
		{
			Program.SDI.OnMouseWheel(e, ModifierKeys, Ticker, null);
		}

		private void Window_Trading_SizeChanged(object sender, EventArgs e)
		{
			if (!Program.IsRunning)
				return;

			SuspendLayout();

			sellButton.Left = Spacing;
			// Uses buyButton.Height for the sell button, which is fine as long as all three
			// buttons are the same height (25 in the designer).
			sellButton.Top = Height - buyButton.Height - Spacing;
			// Three equal columns with a margin on each side and a gap between them: for a width
			// of 262, (262 - 20) / 3 = 80, so buttons start at 5, 90 and 175.
			sellButton.Width = (Width - Spacing * 2 - Spacing * 2) / 3;

			closeButton.Left = sellButton.Right + Spacing;
			closeButton.Top = sellButton.Top;
			closeButton.Width = sellButton.Width;

			buyButton.Left = closeButton.Right + Spacing;
			buyButton.Top = closeButton.Top;
			buyButton.Width = closeButton.Width;

			stopLossTextBox.Left = sellButton.Left;
			stopLossTextBox.Top = sellButton.Top - stopLossTextBox.Height - Spacing;
			stopLossTextBox.Width = sellButton.Width;

			volumeTextBox.Left = closeButton.Left;
			volumeTextBox.Top = closeButton.Top - volumeTextBox.Height - Spacing;
			volumeTextBox.Width = closeButton.Width;

			takeProfitTextBox.Left = buyButton.Left;
			takeProfitTextBox.Top = buyButton.Top - takeProfitTextBox.Height - Spacing;
			takeProfitTextBox.Width = buyButton.Width;

			// tradingControl takes what is left above the text box and button rows: a client
			// height of 518 gives 518 - 23 - 25 - 20 = 450.
			tradingControl.SetBounds(Spacing, Spacing, ClientRectangle.Width - Spacing * 2, ClientRectangle.Height - stopLossTextBox.Height - sellButton.Height - Spacing * 4);
			OnSimulationUpdated();

			ResumeLayout();
		}
		#endregion



		#region Properties

		private void OnStopLossChanged(object sender, EventArgs e)
		{
			if (Simulation == null) return;
			if (Simulation.Account == null) return;

			// Zero means no stop loss, so it is allowed; only a non-zero distance below
			// MinStopDistance is an error, and only error-free text is saved.
			stopLossTextBox.WithError = StopLossPips != 0 && StopLossPips < Simulation.Account.MinStopDistance;
			if (!stopLossTextBox.WithError)
				Program.Settings.QuickOrderStopLoss = stopLossTextBox.Text;
		}

		private void OnVolumeChanged(object sender, EventArgs e)
		{
			if (Simulation == null) return;
			if (Simulation.Account == null) return;

			// Percentage volumes are not checked against MinLotSize here; CanOrder checks the
			// computed Volume later.
			volumeTextBox.WithError = !Format.IsPercents(volumeTextBox.Text) && Volume < Simulation.Account.MinLotSize;
			if (Ticker != null && !volumeTextBox.WithError && Program.Settings.QuickOrderVolume != volumeTextBox.Text)
				Program.Settings.QuickOrderVolume = volumeTextBox.Text;
		}

		private void OnTakeProfitChanged(object sender, EventArgs e)
		{
			if (Simulation == null) return;
			if (Simulation.Account == null) return;

			takeProfitTextBox.WithError = TakeProfitPips != 0 && TakeProfitPips < Simulation.Account.MinStopDistance;
			if (!takeProfitTextBox.WithError)
				Program.Settings.QuickOrderTakeProfit = takeProfitTextBox.Text;
		}


		/// <summary>
		/// Volume in lots. A percentage is applied to the balance as margin, turned into an order
		/// size, divided by the lot size, and then put to the precision of MinLotSize via
		/// Price.ToInt64 and back.
		/// </summary>
		private double Volume
		{
			get
			{
				if (Simulation == null)
					return 0;

				double volume = Format.ToDouble(volumeTextBox.Text, 0);
				if (Format.IsPercents(volumeTextBox.Text))
				{
					// A percentage can't be converted without a ticker, so MinLotSize is returned
					// instead.
					if (Ticker == null) return Simulation.Account.MinLotSize;
					double percent = Format.ToPercents(volumeTextBox.Text, 0);
					if (percent == 0) return 0;

					volume = Simulation.Account.GetOrderSizeByMargin(Ticker, Simulation.Account.Balance * percent, true) / Simulation.Account.GetLotSize(Ticker.Name);
					var precision = Price.GetPrecision(Simulation.Account.MinLotSize);
					volume = Price.ToDouble(Price.ToInt64(volume, precision), precision);
				}
				return volume;
			}
		}
		private double ProfitPerPip
		{
			get
			{
				if (Ticker == null) return 0;
				if (Simulation == null) return 0;

				return Volume * Simulation.Account.GetLotSize(Ticker.Name) * Price.ToDouble(1, Ticker.Precision);
			}
		}
		/// <summary>
		/// Distance in pips; 0 means none. Because of the ProfitPerPip check, even a plain number
		/// reads as 0 when there is no ticker or the volume is zero.
		/// </summary>
		private int StopLossPips
		{
			get
			{
				if (!stopLossTextBox.Text.HasValue())
					return 0;
				if (ProfitPerPip == 0)
					return 0;

				if (Format.IsPercents(stopLossTextBox.Text))
				{
					try
					{
						double percentageStopLoss = Format.ToPercents(stopLossTextBox.Text, 0);
						// Balance times the parsed percentage, divided by the value of one pip and
						// truncated: if ToPercents yields 0.01, a balance of 10000 gives 100 / 1 =
						// 100 pips.
						return (int)(Simulation.Account.Balance * percentageStopLoss / ProfitPerPip);
					}
					catch
					{
						return 0;
					}
				}

				return Format.ToInt32(stopLossTextBox.Text, 0);
			}
		}
		/// <summary>
		/// Same rules as StopLossPips, applied to the take profit box.
		/// </summary>
		private int TakeProfitPips
		{
			get
			{
				if (!takeProfitTextBox.Text.HasValue())
					return 0;
				if (ProfitPerPip == 0)
					return 0;

				if (Format.IsPercents(takeProfitTextBox.Text))
				{
					try
					{
						double percentageTakeProfit = Format.ToPercents(takeProfitTextBox.Text, 0);
						return (int)(Simulation.Account.Balance * percentageTakeProfit / ProfitPerPip);
					}
					catch
					{
						return 0;
					}
				}

				return Format.ToInt32(takeProfitTextBox.Text, 0);
			}
		}
		#endregion

		/// <summary>
		/// Runs the checks in order, shows a dialog for the first one that fails, and returns
		/// false; a Volume of 0 fails the MinLotSize check.
		/// </summary>
		private bool CanOrder()
		{
			if (Simulation == null || Simulation.Account == null)
			{
				Win.ErrorDialog("No active simulation".Translate());
				return false;
			}
			if (Ticker == null)
			{
				Win.ErrorDialog("No active ticker".Translate());
				return false;
			}

			Account account = Simulation.Account;

			if (StopLossPips != 0 && StopLossPips < account.MinStopDistance)
			{
				Win.ErrorDialog(Format.R("Stop loss must be higher than {0}".Translate(), new[] { Format.ToInvariantString(account.MinStopDistance) }));
				return false;
			}
			if (Volume < account.MinLotSize)
			{
				Win.ErrorDialog(Format.R("Volume must be higher than {0}".Translate(), new[] { Format.ToInvariantString(account.MinLotSize) }));
				return false;
			}
			if (TakeProfitPips != 0 && TakeProfitPips < account.MinStopDistance)
			{
				Win.ErrorDialog(Format.R("Take profit level must be higher than {0}".Translate(), new[] { Format.ToInvariantString(account.MinStopDistance) }));
				return false;
			}

			return true;
		}

		#region Actions

		/// <summary>
		/// Market buy: stop loss sits below the current Ask and take profit above it, with pip
		/// distances converted at the tick precision.
		/// </summary>
		private void OnBuy(object sender, EventArgs e)
		{
			if (!CanOrder()) return;
			try
			{
				Extentions.ShowBarChart(Ticker, false, true, true);
				using (var transaction = Simulation.BeginTransaction())
				{
					var tick = Ticker.GetTick(Simulation.DateTime);

					double stopLoss = 0;
					if (StopLossPips != 0) stopLoss = tick.Ask - Price.ToDouble(StopLossPips, tick.Precision);

					double takeProfit = 0;
					if (TakeProfitPips != 0) takeProfit = tick.Ask + Price.ToDouble(TakeProfitPips, tick.Precision);

					// Lots times lot size, cast to long, is the order size passed to the account.
					Simulation.Account.CreateMarketOrder(Ticker.Name, (long)(Volume * Simulation.Account.GetLotSize(Ticker.Name)), true, stopLoss, takeProfit, false, 0, 0, int.MaxValue);
					transaction.Commit();
				}
			}
			catch (Exception ex)
			{
				Win.ErrorDialog(ex.Message, "Can't buy".Translate());
				return;
			}
			// Reached only when the order was created and committed; on an exception the dialog
			// shows and the method returns first.
			Simulation.RaiseUpdated();
		}

		/// <summary>
		/// Mirror of OnBuy: it measures from Bid, puts the stop loss above the price and the take
		/// profit below it, and passes false for the side.
		/// </summary>
		private void OnSell(object sender, EventArgs e)
		{
			if (!CanOrder()) return;
			try
			{
				using (var transaction = Simulation.BeginTransaction())
				{
					Extentions.ShowBarChart(Ticker, false, true, true);
					var tick = Ticker.GetTick(Simulation.DateTime);

					double stopLoss = 0;
					if (StopLossPips != 0) stopLoss = tick.Bid + Price.ToDouble(StopLossPips, tick.Precision);

					double takeProfit = 0;
					if (TakeProfitPips != 0) takeProfit = tick.Bid - Price.ToDouble(TakeProfitPips, tick.Precision);

					Simulation.Account.CreateMarketOrder(Ticker.Name, (long)(Volume * Simulation.Account.GetLotSize(Ticker.Name)), false, stopLoss, takeProfit, false, 0, 0, int.MaxValue);
					transaction.Commit();
				}
			}
			catch (Exception ex)
			{
				Win.ErrorDialog(ex.Message, "Can't sell".Translate());
				return;
			}
			Simulation.RaiseUpdated();
		}

		/// <summary>
		/// Needs an account but no ticker; does nothing when there are no open or pending orders.
		/// </summary>
		private void OnClose(object sender, EventArgs e)
		{
			if (Simulation == null || Simulation.Account == null)
			{
				Win.ErrorDialog("No active simulation".Translate());
				return;
			}

			// close the newest order; of orders made in the same tick, the one made last
			var order = Simulation.Account.Orders.OpenAndPending.OrderByDescending(x => x.Created).ThenByDescending(x => x.ID).FirstOrDefault();
			if (order == null) return;

			try
			{
				Extentions.ShowBarChart(Ticker, false, true, true);
				using (var transaction = Simulation.BeginTransaction())
				{
					// Closes the whole order size through the order's own account.
					order.Account.CloseOrder(order, order.Size);
					transaction.Commit();
				}
			}
			catch (Exception ex)
			{
				Win.ErrorDialog(ex.Message, "Can't close order".Translate());
				return;
			}
			Simulation.RaiseUpdated();
		}



		/// <summary>
		/// Stop loss and take profit are measured from the chosen price, not the live quote; the
		/// tick only supplies the precision.
		/// </summary>
		private void OnBuyLimit(object sender, EventArgs<double> e)
		{
			if (!CanOrder()) return;

			var price = e.Value;
			try
			{
				Extentions.ShowBarChart(Ticker, false, true, true);
				using (var transaction = Simulation.BeginTransaction())
				{
					var tick = Ticker.GetTick(Simulation.DateTime);

					double stopLoss = 0;
					if (StopLossPips != 0) stopLoss = price - Price.ToDouble(StopLossPips, tick.Precision);

					double takeProfit = 0;
					if (TakeProfitPips != 0) takeProfit = price + Price.ToDouble(TakeProfitPips, tick.Precision);

					Simulation.Account.CreateLimitOrder(Ticker.Name, (long)(Volume * Simulation.Account.GetLotSize(Ticker.Name)), true, true, price, stopLoss, takeProfit, false, 0);
					transaction.Commit();
				}
			}
			catch (OrderException_Demo oex)
			{
				Win.ErrorDialog(oex.Message, "Can't place the order".Translate());
				return;
			}
			catch
			{
				return;
			}

			Simulation.RaiseUpdated();
		}

		private void OnBuyStop(object sender, EventArgs<double> e)
		{
			if (!CanOrder()) return;

			var price = e.Value;
			try
			{
				Extentions.ShowBarChart(Ticker, false, true, true);
				using (var transaction = Simulation.BeginTransaction())
				{
					var tick = Ticker.GetTick(Simulation.DateTime);

					double stopLoss = 0;
					if (StopLossPips != 0) stopLoss = price - Price.ToDouble(StopLossPips, tick.Precision);

					double takeProfit = 0;
					if (TakeProfitPips != 0) takeProfit = price + Price.ToDouble(TakeProfitPips, tick.Precision);

					// Across the four chart handlers, the first flag is true only for the limit
					// ones and the second only for the buy ones.
					Simulation.Account.CreateLimitOrder(Ticker.Name, (long)(Volume * Simulation.Account.GetLotSize(Ticker.Name)), false, true, price, stopLoss, takeProfit, false, 0);
					transaction.Commit();
				}
			}
			catch (OrderException_Demo oex)
			{
				Win.ErrorDialog(oex.Message, "Can't place the order".Translate());
				return;
			}
			catch
			{
				return;
			}

			Simulation.RaiseUpdated();
		}

		/// <summary>
		/// For sells, the stop loss is above the chosen price and the take profit below it.
		/// </summary>
		private void OnSellLimit(object sender, EventArgs<double> e)
		{
			if (!CanOrder()) return;

			var price = e.Value;
			try
			{
				Extentions.ShowBarChart(Ticker, false, true, true);
				using (var transaction = Simulation.BeginTransaction())
				{
					var tick = Ticker.GetTick(Simulation.DateTime);

					double stopLoss = 0;
					if (StopLossPips != 0) stopLoss = price + Price.ToDouble(StopLossPips, tick.Precision);

					double takeProfit = 0;
					if (TakeProfitPips != 0) takeProfit = price - Price.ToDouble(TakeProfitPips, tick.Precision);

					Simulation.Account.CreateLimitOrder(Ticker.Name, (long)(Volume * Simulation.Account.GetLotSize(Ticker.Name)), true, false, price, stopLoss, takeProfit, false, 0);
					transaction.Commit();
				}
			}
			catch (OrderException_Demo oex)
			{
				Win.ErrorDialog(oex.Message, "Can't place the order".Translate());
				return;
			}
			catch
			{
				return;
			}

			Simulation.RaiseUpdated();
		}

		/// <summary>
		/// Same level rules as OnSellLimit; only the first flag differs.
		/// </summary>
		private void OnSellStop(object sender, EventArgs<double> e)
		{
			if (!CanOrder()) return;

			var price = e.Value;
			try
			{
				Extentions.ShowBarChart(Ticker, false, true, true);
				using (var transaction = Simulation.BeginTransaction())
				{
					var tick = Ticker.GetTick(Simulation.DateTime);

					double stopLoss = 0;
					if (StopLossPips != 0) stopLoss = price + Price.ToDouble(StopLossPips, tick.Precision);

					double takeProfit = 0;
					if (TakeProfitPips != 0) takeProfit = price - Price.ToDouble(TakeProfitPips, tick.Precision);

					Simulation.Account.CreateLimitOrder(Ticker.Name, (long)(Volume * Simulation.Account.GetLotSize(Ticker.Name)), false, false, price, stopLoss, takeProfit, false, 0);
					transaction.Commit();
				}
			}
			catch (OrderException_Demo oex)
			{
				Win.ErrorDialog(oex.Message, "Can't place the order".Translate());
				return;
			}
			catch
			{
				return;
			}

			Simulation.RaiseUpdated();
		}
		#endregion



		#region Designer

		private System.ComponentModel.IContainer components = null;
		private Button buyButton;
		private Button closeButton;
		private Button sellButton;
		private MetroFramework.Controls.MetroTextBox stopLossTextBox;
		private MetroFramework.Controls.MetroTextBox volumeTextBox;
		private MetroFramework.Controls.MetroTextBox takeProfitTextBox;
		private TradingControl tradingControl;

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Designer positions and sizes are later replaced by Window_Trading_SizeChanged; the
		/// constructor applies theme colours after this runs.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Window_Trading));
			this.buyButton = new System.Windows.Forms.Button();
			this.closeButton = new System.Windows.Forms.Button();
			this.sellButton = new System.Windows.Forms.Button();
			this.stopLossTextBox = new MetroFramework.Controls.MetroTextBox();
			this.volumeTextBox = new MetroFramework.Controls.MetroTextBox();
			this.takeProfitTextBox = new MetroFramework.Controls.MetroTextBox();
			this.tradingControl = new EvlaLia.Windows.Controls.TradingControl();
			this.SuspendLayout();
			// 
			// buyButton
			// 
			this.buyButton.BackColor = System.Drawing.Color.LightGreen;
			this.buyButton.FlatAppearance.BorderColor = System.Drawing.Color.MediumSeaGreen;
			this.buyButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.buyButton.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
			this.buyButton.ForeColor = System.Drawing.Color.DimGray;
			this.buyButton.Location = new System.Drawing.Point(174, 490);
			this.buyButton.Name = "buyButton";
			this.buyButton.Size = new System.Drawing.Size(75, 25);
			this.buyButton.TabIndex = 5;
			this.buyButton.TabStop = false;
			this.buyButton.Text = "buy";
			this.buyButton.UseVisualStyleBackColor = false;
			this.buyButton.Click += new System.EventHandler(this.OnBuy);
			// 
			// closeButton
			// 
			this.closeButton.BackColor = System.Drawing.Color.Moccasin;
			this.closeButton.FlatAppearance.BorderColor = System.Drawing.Color.Tan;
			this.closeButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.closeButton.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
			this.closeButton.ForeColor = System.Drawing.Color.DimGray;
			this.closeButton.Location = new System.Drawing.Point(93, 490);
			this.closeButton.Name = "closeButton";
			this.closeButton.Size = new System.Drawing.Size(75, 25);
			this.closeButton.TabIndex = 4;
			this.closeButton.TabStop = false;
			this.closeButton.Text = "close";
			this.closeButton.UseVisualStyleBackColor = false;
			this.closeButton.Click += new System.EventHandler(this.OnClose);
			// 
			// sellButton
			// 
			this.sellButton.BackColor = System.Drawing.Color.LightPink;
			this.sellButton.FlatAppearance.BorderColor = System.Drawing.Color.LightCoral;
			this.sellButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.sellButton.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
			this.sellButton.ForeColor = System.Drawing.Color.DimGray;
			this.sellButton.Location = new System.Drawing.Point(12, 490);
			this.sellButton.Name = "sellButton";
			this.sellButton.Size = new System.Drawing.Size(75, 25);
			this.sellButton.TabIndex = 3;
			this.sellButton.TabStop = false;
			this.sellButton.Text = "sell";
			this.sellButton.UseVisualStyleBackColor = false;
			this.sellButton.Click += new System.EventHandler(this.OnSell);
			// 
			// stopLossTextBox
			// 
			this.stopLossTextBox.CustomButton.Image = null;
			this.stopLossTextBox.CustomButton.Location = new System.Drawing.Point(53, 1);
			this.stopLossTextBox.CustomButton.Name = "";
			this.stopLossTextBox.CustomButton.Size = new System.Drawing.Size(21, 21);
			this.stopLossTextBox.CustomButton.Style = MetroFramework.MetroColorStyle.Black;
			this.stopLossTextBox.CustomButton.TabIndex = 1;
			this.stopLossTextBox.CustomButton.Theme = MetroFramework.MetroThemeStyle.Dark;
			this.stopLossTextBox.CustomButton.UseSelectable = true;
			this.stopLossTextBox.CustomButton.UseStyleColors = true;
			this.stopLossTextBox.CustomButton.UseVisualStyleBackColor = true;
			this.stopLossTextBox.CustomButton.Visible = false;
			this.stopLossTextBox.Lines = new string[0];
			this.stopLossTextBox.Location = new System.Drawing.Point(12, 461);
			this.stopLossTextBox.MaxLength = 32767;
			this.stopLossTextBox.Name = "stopLossTextBox";
			this.stopLossTextBox.PasswordChar = '\0';
			this.stopLossTextBox.WaterMark = "stop loss";
			this.stopLossTextBox.ScrollBars = System.Windows.Forms.ScrollBars.None;
			this.stopLossTextBox.SelectedText = "";
			this.stopLossTextBox.SelectionLength = 0;
			this.stopLossTextBox.SelectionStart = 0;
			this.stopLossTextBox.ShortcutsEnabled = true;
			this.stopLossTextBox.Size = new System.Drawing.Size(75, 23);
			this.stopLossTextBox.TabIndex = 0;
			this.stopLossTextBox.TabStop = false;
			this.stopLossTextBox.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
			this.stopLossTextBox.Theme = MetroFramework.MetroThemeStyle.Dark;
			this.stopLossTextBox.UseCustomBackColor = true;
			this.stopLossTextBox.UseSelectable = true;
			this.stopLossTextBox.WaterMark = "stop loss";
			this.stopLossTextBox.WaterMarkColor = System.Drawing.Color.DimGray;
			this.stopLossTextBox.WaterMarkFont = new System.Drawing.Font("Segoe UI", 12F, System.Drawing.FontStyle.Italic, System.Drawing.GraphicsUnit.Pixel);
			this.stopLossTextBox.TextChanged += new System.EventHandler(this.OnStopLossChanged);
			// 
			// volumeTextBox
			// 
			this.volumeTextBox.CustomButton.Image = null;
			this.volumeTextBox.CustomButton.Location = new System.Drawing.Point(53, 1);
			this.volumeTextBox.CustomButton.Name = "";
			this.volumeTextBox.CustomButton.Size = new System.Drawing.Size(21, 21);
			this.volumeTextBox.CustomButton.Style = MetroFramework.MetroColorStyle.Blue;
			this.volumeTextBox.CustomButton.TabIndex = 1;
			this.volumeTextBox.CustomButton.Theme = MetroFramework.MetroThemeStyle.Dark;
			this.volumeTextBox.CustomButton.UseSelectable = true;
			this.volumeTextBox.CustomButton.Visible = false;
			this.volumeTextBox.Lines = new string[] { "0.01" };
			this.volumeTextBox.Location = new System.Drawing.Point(94, 461);
			this.volumeTextBox.MaxLength = 32767;
			this.volumeTextBox.Name = "volumeTextBox";
			this.volumeTextBox.PasswordChar = '\0';
			this.volumeTextBox.WaterMark = "volume";
			this.volumeTextBox.ScrollBars = System.Windows.Forms.ScrollBars.None;
			this.volumeTextBox.SelectedText = "";
			this.volumeTextBox.SelectionLength = 0;
			this.volumeTextBox.SelectionStart = 0;
			this.volumeTextBox.ShortcutsEnabled = true;
			this.volumeTextBox.Size = new System.Drawing.Size(75, 23);
			this.volumeTextBox.TabIndex = 1;
			this.volumeTextBox.TabStop = false;
			this.volumeTextBox.Text = "0.01";
			this.volumeTextBox.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
			this.volumeTextBox.Theme = MetroFramework.MetroThemeStyle.Dark;
			this.volumeTextBox.UseSelectable = true;
			this.volumeTextBox.WaterMark = "volume";
			this.volumeTextBox.WaterMarkColor = System.Drawing.Color.DimGray;
			this.volumeTextBox.WaterMarkFont = new System.Drawing.Font("Segoe UI", 12F, System.Drawing.FontStyle.Italic, System.Drawing.GraphicsUnit.Pixel);
			this.volumeTextBox.TextChanged += new System.EventHandler(this.OnVolumeChanged);
			// 
			// takeProfitTextBox
			// 
			this.takeProfitTextBox.CustomButton.Image = null;
			this.takeProfitTextBox.CustomButton.Location = new System.Drawing.Point(53, 1);
			this.takeProfitTextBox.CustomButton.Name = "";
			this.takeProfitTextBox.CustomButton.Size = new System.Drawing.Size(21, 21);
			this.takeProfitTextBox.CustomButton.Style = MetroFramework.MetroColorStyle.Blue;
			this.takeProfitTextBox.CustomButton.TabIndex = 1;
			this.takeProfitTextBox.CustomButton.Theme = MetroFramework.MetroThemeStyle.Dark;
			this.takeProfitTextBox.CustomButton.UseSelectable = true;
			this.takeProfitTextBox.CustomButton.Visible = false;
			this.takeProfitTextBox.Lines = new string[0];
			this.takeProfitTextBox.Location = new System.Drawing.Point(175, 461);
			this.takeProfitTextBox.MaxLength = 32767;
			this.takeProfitTextBox.Name = "takeProfitTextBox";
			this.takeProfitTextBox.PasswordChar = '\0';
			this.takeProfitTextBox.WaterMark = "take profit";
			this.takeProfitTextBox.ScrollBars = System.Windows.Forms.ScrollBars.None;
			this.takeProfitTextBox.SelectedText = "";
			this.takeProfitTextBox.SelectionLength = 0;
			this.takeProfitTextBox.SelectionStart = 0;
			this.takeProfitTextBox.ShortcutsEnabled = true;
			this.takeProfitTextBox.ShowClearButton = true;
			this.takeProfitTextBox.Size = new System.Drawing.Size(75, 23);
			this.takeProfitTextBox.TabIndex = 2;
			this.takeProfitTextBox.TabStop = false;
			this.takeProfitTextBox.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
			this.takeProfitTextBox.Theme = MetroFramework.MetroThemeStyle.Dark;
			this.takeProfitTextBox.UseSelectable = true;
			this.takeProfitTextBox.WaterMark = "take profit";
			this.takeProfitTextBox.WaterMarkColor = System.Drawing.Color.DimGray;
			this.takeProfitTextBox.WaterMarkFont = new System.Drawing.Font("Segoe UI", 12F, System.Drawing.FontStyle.Italic, System.Drawing.GraphicsUnit.Pixel);
			this.takeProfitTextBox.TextChanged += new System.EventHandler(this.OnTakeProfitChanged);
			// 
			// tradingControl
			// 
			this.tradingControl.BackColor = System.Drawing.Color.Black;
			this.tradingControl.ForeColor = System.Drawing.Color.White;
			this.tradingControl.Location = new System.Drawing.Point(12, 12);
			this.tradingControl.Name = "tradingControl";
			this.tradingControl.Orders = null;
			this.tradingControl.Size = new System.Drawing.Size(237, 443);
			this.tradingControl.TabIndex = 6;
			this.tradingControl.Tick = null;
			// 
			// Window_Trading
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackColor = System.Drawing.Color.Black;
			this.ClientSize = new System.Drawing.Size(262, 518);
			this.Controls.Add(this.tradingControl);
			this.Controls.Add(this.takeProfitTextBox);
			this.Controls.Add(this.volumeTextBox);
			this.Controls.Add(this.stopLossTextBox);
			this.Controls.Add(this.sellButton);
			this.Controls.Add(this.closeButton);
			this.Controls.Add(this.buyButton);
			this.ForeColor = System.Drawing.Color.White;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Name = "Window_Trading";
			this.Tag = "Window.QuickOrder";
			this.Text = "Quick Order";
			this.Load += new System.EventHandler(this.Window_Trading_Load);
			this.SizeChanged += new System.EventHandler(this.Window_Trading_SizeChanged);
			this.ResumeLayout(false);
		}

		#endregion
	}
}
