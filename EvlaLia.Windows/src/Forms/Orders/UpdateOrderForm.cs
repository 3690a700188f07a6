/*
 * A dialog for editing one order from a bar-chart window. It shows a tick chart for the window's
 * ticker and lets the user set stop-loss and take-profit either as a price or as a pip level. For
 * pending orders it also shows the order type and lets the user change the volume and target
 * price. Edits are written straight onto the Order, and the Order's PropertyChanged events flow
 * back into the boxes, where numeric comparisons stop needless rewrites. Pipette buttons hand the
 * order to the chart's Helper_Orders for dragging and hide this form until the helper's
 * ModeChanged fires. UpdateProfit turns pips into money labels, but only after the constructor has
 * set Initialized.
 */
namespace EvlaLia.Windows.Forms.Orders
{
	using System;
	using System.Drawing;
	using System.Linq;
	using System.Windows.Forms;
	using EvlaLia;
	using EvlaLia.Windows.Charts;
	using EvlaLia.Data.Quotes;
	using EvlaLia.Data.Simulations.Accounts;
	using EvlaLia.Windows.Charts.Helpers;
	using EvlaLia.Windows.Charts.Primitives;
	using EvlaLia.Windows.Charts.Types;
	using EvlaLia.Windows.Common;
	using EvlaLia.Windows.Controls;
	using EvlaLia.Windows.Forms.Dialogs;
	using EvlaLia.Windows.Windows;
	using MetroFramework.Controls;
	using MetroFramework.Forms;

	public partial class UpdateOrderForm : MetroForm, IFormClosing
	{
		/// <summary>
		/// UpdateProfit returns at once while this is false, so text assignments made during
		/// construction do not compute money labels before the Order and chart fields exist.
		/// </summary>
		private readonly bool Initialized;
		/// <summary>
		/// Handlers write user edits straight into this order, and its PropertyChanged events are
		/// mirrored back into the text boxes.
		/// </summary>
		public readonly Order Order;

		/// <summary>
		/// The owning bar-chart window; it supplies the ticker, the simulation and the main chart
		/// whose Helper_Orders does the pipette dragging.
		/// </summary>
		private readonly Window_BarChart ChartWindow;
		/// <summary>
		/// Assigned only by the public constructor, so the timer and OnSimulationUpdated check it
		/// for null.
		/// </summary>
		private readonly ChartControl TickChart;

		/// <summary>
		/// Builds the designer controls and wires wheel forwarding; ChartWindow and Order are still
		/// null until the public constructor continues.
		/// </summary>
		protected UpdateOrderForm()
		{
			this.InitializeComponent();
			this.Owner = MainForm.Current;

			// cross wheel event for tick chart window
			this.MouseWheel += (sender, args) =>
			{
				// Wheel events over this dialog are handed to Program.SDI together with the held
				// modifier keys, the window's ticker and its timeframe.
				Program.SDI.OnMouseWheel(args, Control.ModifierKeys, this.Ticker, this.ChartWindow?.Timeframe);
			};
		}

		/// <summary>
		/// Chains to the parameterless constructor first, then builds the tick chart, wires
		/// buttons, fills values and translations, and only at the end sets Initialized.
		/// </summary>
		public UpdateOrderForm(Window_BarChart owner, Order order) : this()
		{
			this.Owner = owner;
			this.ChartWindow = owner;
			this.Order = order;

			// Removed again in OnFormClosed; until then the order holds a reference to this form
			// through the handler.
			order.PropertyChanged += this.OnOrderPropertyChanged;

			// The tick chart shares the owner's simulation and ticker but always uses the T1
			// timeframe, whatever the window's timeframe is.
			this.TickChart = new ChartControl(new MultiChart() { Rect = this.ClientRectangle, Simulation = this.ChartWindow.Simulation, Ticker = this.ChartWindow.Ticker, Timeframe = EvlaLia.Data.Quotes.Timeframes.Timeframe.Get("T1") }) { Dock = DockStyle.Fill };
			this.TickChart.Add(new Chart() { Type = new ChartType_Ticks(), Rect = new Rectangle(this.ClientRectangle.Left, this.ClientRectangle.Top, this.ClientRectangle.Width, this.ClientRectangle.Height) });
			this.TickChart.MultiChart.Settings.HorizontalZoom = 5;
			// Clearing first drops whatever the designer put on the tab, so the docked tick chart
			// is its only child.
			this.chartTabPage.Controls.Clear();
			this.chartTabPage.Controls.Add(this.TickChart);

			// assign images on buttons

			this.targetPriceTextBox.CustomButton.Image = Program.Icons["Pipette"];
			this.targetPriceTextBox.CustomButton.Click += this.OnTargetPricePipeSelected;

			this.stopLossPriceTextBox.CustomButton.Image = Program.Icons["Pipette"];
			this.stopLossPriceTextBox.CustomButton.Click += this.OnStopLossPipeSelected;

			this.stopLossLevelTextBox.CustomButton.Image = Program.Icons["Menu"];
			this.stopLossLevelTextBox.CustomButton.Click += this.OnStopLossLevelButtonClicked;

			this.takeProfitPriceTextBox.CustomButton.Image = Program.Icons["Pipette"];
			this.takeProfitPriceTextBox.CustomButton.Click += this.OnTakeProfitPipeSelected;

			this.takeProfitLevelTextBox.CustomButton.Image = Program.Icons["Menu"];
			// Hooked to MouseDown rather than Click, which is why its handler takes
			// MouseEventArgs.
			this.takeProfitLevelTextBox.CustomButton.MouseDown += this.OnTakeProfitLevelButtonClicked;

			// update initial values

			if (this.Order.StopLossPrice > 0)
				this.stopLossPriceTextBox.Text = this.Ticker.FormatPrice(this.Order.StopLossPrice);

			// A price of 0 means no level is set, so the box stays empty and shows its watermark.
			if (this.Order.TakeProfitPrice > 0)
				this.takeProfitPriceTextBox.Text = this.Ticker.FormatPrice(this.Order.TakeProfitPrice);

			this.closeVolumeTextBox.CustomButton.Image = Program.Icons["Menu"];
			this.closeVolumeTextBox.CustomButton.Click += this.OnSelectCloseVolume;

			// Shows the size in lots, e.g. Size 200000 with a lot size of 100000 displays "2".
			this.UpdateVolumes();

			// For pending orders the combo shows the type and direction; types other than Limit
			// and Stop leave it unselected.
			if (this.Order.IsPending)
			{
				switch (this.Order.Type)
				{
					case Order.Types.Limit:
						this.limitOrder_TypeComboBox.SelectedItem = this.Order.IsLong ? "Buy Limit" : "Sell Limit";
						break;

					case Order.Types.Stop:
						this.limitOrder_TypeComboBox.SelectedItem = this.Order.IsLong ? "Buy Stop" : "Sell Stop";
						break;
				}

				this.UpdateVolumes();
				// Pending orders edit the target price, so it is shown formatted to the order
				// ticker's precision.
				this.targetPriceTextBox.Text = this.Order.Ticker.FormatPrice(this.Order.TargetPrice);
			}

			// update translations

			this.chartTabPage.Text = "Chart".Translate();

			this.limitOrder_VolumeComboBox.WaterMark = "volume".Translate();
			this.stopLossPriceTextBox.WaterMark = "stop loss".Translate();
			this.takeProfitPriceTextBox.WaterMark = "take profit".Translate();
			this.stopLossLevelTextBox.WaterMark = "pps".Translate();
			this.takeProfitLevelTextBox.WaterMark = "pps".Translate();

			this.limitOrder_TypeComboBox.PromptText = "type".Translate();
			this.targetPriceTextBox.WaterMark = "target".Translate();

			this.closeOrderButton.Text = "Close Order".Translate();

			this.closeVolumeTextBox.WaterMark = "close".Translate();

			// assign images on buttons

			limitOrder_VolumeComboBox.CustomButton.Image = Program.Icons["Menu"];
			// Uses MouseDown like the take-profit level button, matching OnSelectVolume's
			// MouseEventArgs signature.
			limitOrder_VolumeComboBox.CustomButton.MouseDown += this.OnSelectVolume;

			// Set only once all fields are assigned, so money labels are computed from then on,
			// first for the order as the dialog opens.
			this.Initialized = true;
			this.UpdateProfit();
		}

		/// <summary>
		/// This is the owner window's ticker, not Order.Ticker; all price formatting and pip
		/// precision below go through it.
		/// </summary>
		private Ticker Ticker
			=> this.ChartWindow.Ticker;

		#region Form Events

		private void OnLoad(object sender, EventArgs e)
		{
			// The ID is formatted invariantly, and the tab caption set in the constructor is
			// replaced by the ticker name.
			this.Text = Format.R("Edit Order #{0}".Translate(), new[] { Format.ToInvariantString(this.Order.ID) });
			this.chartTabPage.Text = this.Order.Ticker.ToString();
		}

		private void UpdateOrderForm_Shown(object sender, EventArgs e)
		{
		}

		#endregion

		#region IFormClosing Members

		public bool IsFormClosing { get; set; }

		/// <summary>
		/// Focus goes to the main form and then to the chart window, so the chart window ends up
		/// active after the dialog goes.
		/// </summary>
		private void OnFormClosing(object sender, FormClosingEventArgs e)
		{
			this.IsFormClosing = true;

			MainForm.Current.Focus();
			this.ChartWindow.Focus();
		}

		#endregion

		/// <summary>
		/// Detaches from the order first so no late PropertyChanged reaches a disposed form, then
		/// disposes the MultiChart before its ChartControl.
		/// </summary>
		private void OnFormClosed(object sender, FormClosedEventArgs e)
		{
			this.Order.PropertyChanged -= this.OnOrderPropertyChanged;

			this.TickChart.MultiChart.Dispose();
			this.TickChart.Dispose();
			this.Dispose();
		}

		#region Timer

		/// <summary>
		/// Invalidate(true) repaints the tick chart together with its child controls on every tick.
		/// </summary>
		private void updateUITimer_Tick(object sender, EventArgs e)
		{
			if (this.TickChart != null)
				this.TickChart.Invalidate(true);
		}

		#endregion

		#region UI

		/// <summary>
		/// Lays out two columns below the tab control, stop-loss on the left and take-profit on the
		/// right, then places the rows vertically depending on whether the order is pending.
		/// </summary>
		private void OnResize(object sender, EventArgs e)
		{
			// w is the width of each column; e.g. a 418-pixel tab page gives w = 200, and with a
			// 50-pixel level box the price box gets 144.
			var w = (this.chartTabPage.Width - 18) / 2;

			// stop-loss and take-profit

			this.stopLossPriceTextBox.Left = this.tabControl.Left + 6;
			this.stopLossPriceTextBox.Width = w - this.stopLossLevelTextBox.Width - 6;
			this.stopLossLevelTextBox.Left = this.stopLossPriceTextBox.Right + 6;

			this.takeProfitPriceTextBox.Left = this.stopLossLevelTextBox.Right + 6;
			this.takeProfitPriceTextBox.Width = this.stopLossPriceTextBox.Width;
			this.takeProfitLevelTextBox.Left = this.takeProfitPriceTextBox.Right + 6;

			// Each money box spans its column's price and level boxes.
			this.stopLossMoneyTextBox.Width = this.stopLossLevelTextBox.Right - this.stopLossPriceTextBox.Left;
			this.takeProfitMoneyTextBox.Left = this.takeProfitPriceTextBox.Left;
			this.takeProfitMoneyTextBox.Width = this.takeProfitLevelTextBox.Right - this.takeProfitPriceTextBox.Left;

			// Order is null while the parameterless constructor runs, so the order-dependent
			// layout is skipped then.
			if (this.Order != null)
			{
				if (this.Order.IsPending)
				{
					// Pending orders have no partial close, so the close button stretches across
					// both columns.
					this.closeVolumeTextBox.Visible = false;

					this.closeOrderButton.Left = this.stopLossPriceTextBox.Left;
					this.closeOrderButton.Width = this.takeProfitMoneyTextBox.Right - this.closeOrderButton.Left - 6;
				}
				else
				{
					{
						// For open orders the close-volume box sits under the take-profit level
						// box, and the button fills the space to its left.
						this.closeVolumeTextBox.Visible = true;

						this.closeVolumeTextBox.Left = this.takeProfitLevelTextBox.Left;
						this.closeVolumeTextBox.Width = this.takeProfitLevelTextBox.Width;
					}

					this.closeOrderButton.Left = this.stopLossPriceTextBox.Left;
					this.closeOrderButton.Width = this.closeVolumeTextBox.Left - this.closeOrderButton.Left - 6;
				}
			}

			// limit

			this.limitOrder_TypeComboBox.Width = this.stopLossPriceTextBox.Width - 1;
			this.limitOrder_TypeComboBox.Left = this.stopLossPriceTextBox.Left;
			this.limitOrder_VolumeComboBox.Width = this.stopLossLevelTextBox.Width;
			this.limitOrder_VolumeComboBox.Left = this.stopLossLevelTextBox.Left;

			this.targetPriceTextBox.Width = this.takeProfitPriceTextBox.Width + 6 + this.takeProfitLevelTextBox.Width + 1;
			this.targetPriceTextBox.Left = this.takeProfitPriceTextBox.Left;

			if (this.Order != null)
			{
				if (this.Order.IsPending)
				{
					this.limitOrder_TypeComboBox.Visible = true;
					this.limitOrder_VolumeComboBox.Visible = true;
					this.targetPriceTextBox.Visible = true;

					// 60 is five 12-pixel gaps; the non-pending branch uses 48, one gap fewer,
					// because the type/volume/target row is hidden there.
					this.tabControl.Height = this.ClientSize.Height - this.stopLossPriceTextBox.Height - this.closeOrderButton.Height - this.limitOrder_TypeComboBox.Height - this.stopLossMoneyTextBox.Height - 60 - this.tabControl.Top - 24;

					this.limitOrder_TypeComboBox.Top = this.tabControl.Bottom + 12;
					this.limitOrder_VolumeComboBox.Top = this.tabControl.Bottom + 12;
					this.targetPriceTextBox.Top = this.tabControl.Bottom + 12;
					this.stopLossPriceTextBox.Top = this.limitOrder_TypeComboBox.Bottom + 12;
					this.stopLossLevelTextBox.Top = this.limitOrder_TypeComboBox.Bottom + 12;
					this.takeProfitPriceTextBox.Top = this.limitOrder_TypeComboBox.Bottom + 12;
					this.takeProfitLevelTextBox.Top = this.limitOrder_TypeComboBox.Bottom + 12;
					this.takeProfitMoneyTextBox.Top = this.takeProfitPriceTextBox.Bottom + 12;
					this.stopLossMoneyTextBox.Top = this.takeProfitPriceTextBox.Bottom + 12;
					this.closeOrderButton.Top = this.takeProfitMoneyTextBox.Bottom + 12;
					this.closeVolumeTextBox.Top = this.closeOrderButton.Top;
				}
				else
				{
					this.limitOrder_TypeComboBox.Visible = false;
					this.limitOrder_VolumeComboBox.Visible = false;
					this.targetPriceTextBox.Visible = false;

					this.tabControl.Height = this.ClientSize.Height - this.stopLossPriceTextBox.Height - this.closeOrderButton.Height - this.stopLossMoneyTextBox.Height - 48 - this.tabControl.Top - 24;

					this.stopLossPriceTextBox.Top = this.tabControl.Bottom + 12;
					this.stopLossLevelTextBox.Top = this.tabControl.Bottom + 12;
					this.takeProfitPriceTextBox.Top = this.tabControl.Bottom + 12;
					this.takeProfitLevelTextBox.Top = this.tabControl.Bottom + 12;
					this.takeProfitMoneyTextBox.Top = this.takeProfitPriceTextBox.Bottom + 12;
					this.stopLossMoneyTextBox.Top = this.takeProfitPriceTextBox.Bottom + 12;
					this.closeOrderButton.Top = this.stopLossMoneyTextBox.Bottom + 12;
					this.closeVolumeTextBox.Top = this.closeOrderButton.Top;
				}
			}

			// Layout changes can follow an OpenPrice change, so money labels and the chart are
			// refreshed here too.
			this.UpdateProfit();
			this.OnSimulationUpdated();
		}

		#endregion

		/// <summary>
		/// Mirrors order changes made elsewhere (for example by chart dragging) into the boxes
		/// through SafeInvoke.
		/// </summary>
		private void OnOrderPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			this.SafeInvoke(form =>
			{
				switch (e.PropertyName)
				{
					case "TargetPrice":
						var targetPrice = this.Ticker.FormatPrice(this.Order.TargetPrice);

						// Comparing parsed numbers leaves a box alone when it already shows the
						// same value in another form, e.g. "1.2" versus "1.20000".
						if (targetPrice.ToDouble(0) != this.targetPriceTextBox.Text.ToDouble(0))
							this.targetPriceTextBox.Text = targetPrice;

						break;

					case "StopLossPrice":
						// A price of 0 becomes an empty string, which parses to 0 and so equals an
						// empty box.
						var stopLoss = this.Order.StopLossPrice > 0 ? this.Ticker.FormatPrice(this.Order.StopLossPrice) : "";

						if (stopLoss.ToDouble(0) != this.stopLossPriceTextBox.Text.ToDouble(0))
							this.stopLossPriceTextBox.Text = stopLoss;

						break;

					case "TakeProfitPrice":
						var takeProfit = this.Order.TakeProfitPrice > 0 ? this.Ticker.FormatPrice(this.Order.TakeProfitPrice) : "";

						if (takeProfit.ToDouble(0) != this.takeProfitPriceTextBox.Text.ToDouble(0))
							this.takeProfitPriceTextBox.Text = takeProfit;

						break;

					// A new open price changes the pip distances, so the full layout pass runs,
					// which also updates profit and the chart.
					case "OpenPrice":
						this.OnResize(this, new EventArgs());
						break;
				}

				this.UpdateProfit();
			});
		}

		/// <summary>
		/// Closes the order inside a simulation transaction; if CloseOrder throws, Commit is
		/// skipped, the error is shown and the dialog stays open.
		/// </summary>
		private void OnCloseOrder(object sender, EventArgs e)
		{
			try
			{
				if (this.Order.IsOpen || this.Order.IsPending)
				{
					using (var _ = this.Order.Simulation.BeginTransaction())
					{
						// The close box holds lots, so e.g. "0.5" with a lot size of 100000 closes
						// 50000 units; unparsable text gives 0.
						this.Order.Account.CloseOrder(this.Order, this.closeVolumeTextBox.Text.ToDouble(0) * this.Order.Account.GetLotSize(this.Order.Ticker.Name));
						_.Commit();
					}
				}

				// Reached also when the order is neither open nor pending, so the dialog simply
				// closes.
				this.Close();
			}
			catch (Exception exception)
			{
				Win.ErrorDialog(exception.Message, "Can't close order".Translate());
			}
		}

		#region Quantity Controls

		/// <summary>
		/// Shows the order size divided by the account's lot size for the order's ticker.
		/// </summary>
		private void UpdateVolumes()
		{
			this.limitOrder_VolumeComboBox.Text = (this.Order.Size / this.Order.Account.GetLotSize(this.Order.Ticker.Name)).ToString();
		}

		/// <summary>
		/// Writes the volume back only when it is positive and differs from the current lot count,
		/// so UpdateVolumes setting the same value does not trigger an update.
		/// </summary>
		private void limitOrder_VolumeComboBox_TextChanged(object sender, EventArgs e)
		{
			if (this.limitOrder_VolumeComboBox.Text.ToDouble(0) > 0 &&
				this.Order.Size / this.Order.Account.GetLotSize(this.Order.Ticker.Name) != this.limitOrder_VolumeComboBox.Text.ToDouble(0))
			{
				this.Order.Size = this.limitOrder_VolumeComboBox.Text.ToDouble(0) * this.Order.Account.GetLotSize(this.Order.Ticker.Name);

				// Lets other views of the simulation redraw for the new size.
				this.Order.Simulation.RaiseUpdated();
			}

			// The close-volume box mirrors the volume text, including values that were not
			// applied.
			this.closeVolumeTextBox.Text = this.limitOrder_VolumeComboBox.Text;
		}

		/// <summary>
		/// Builds a menu from the space-separated Volumes setting; entries must parse as a float or
		/// a percentage.
		/// </summary>
		private void OnSelectVolume(object sender, MouseEventArgs mouseEventArgs)
		{
			if (!(sender is MetroFramework.Controls.MetroTextBox.MetroTextButton textButton)) return;

			var menu = new ContextMenuStrip { Font = this.Font };

			foreach (var value in Program.Settings.Volumes.SplitWithoutEmptyEntries(" ", StringSplitOptions.RemoveEmptyEntries).Select(x => x.Trim())
				.Where(x => x.HasValue())
				.Where(x => x.IsFloat() || x.IsPercents()))
			{
				var menuItem = new ToolStripMenuItem(value);

				menuItem.Click += (o, args) =>
				{
					if (menuItem.Text.IsPercents())
					{
						var percents = menuItem.Text.ToPercents();

						if (percents == 0)
							return;

						// Balance times the parsed percent is used as margin, and the size the
						// account derives from it is converted to lots.
						var size = this.Order.Account.GetOrderSizeByMargin(this.Ticker, this.Order.Account.Balance * percents, this.Order.IsLong) / this.Order.Account.GetLotSize(this.Ticker.Name);

						var precision = Price.GetPrecision(this.Order.Account.MinLotSize);
						// The round trip through Int64 cuts the lot count to the precision that
						// Price.GetPrecision derives from MinLotSize.
						textButton.Parent.Text = Price.ToDouble(Price.ToInt64(size, precision), precision).ToString();
					}
					else
						textButton.Parent.Text = menuItem.Text;
				};

				menu.Items.Add(menuItem);
			}

			menu.Items.Add(new ToolStripSeparator());

			var edit = new ToolStripMenuItem("edit...".Translate());

			edit.Click += (o, args) =>
			{
				try
				{
					using (var dialog = new StringDialog
					{
						Title = "Volumes".Translate(),
						Value = Program.Settings.Volumes
					})
					{
						// Whether or not the edit is accepted, the box is reset to the order's
						// current lot count.
						if (dialog.ShowDialog() == DialogResult.OK)
							Program.Settings.Volumes = dialog.Value;

						this.UpdateVolumes();
					}
				}
				catch
				{
					// Any failure in the edit dialog cancels and closes this form.
					this.DialogResult = DialogResult.Cancel;
					this.Close();
				}
			};

			menu.Items.Add(edit);
			// The menu opens just below the button, converted to screen coordinates.
			menu.Show(textButton.Parent.PointToScreen(new Point(textButton.Left, textButton.Bottom)));
		}

		#endregion

		#region Target Pips Selection

		/// <summary>
		/// Hands the order to the first Helper_Orders of the main chart in target-price mode and
		/// hides this form until the helper reports a mode change.
		/// </summary>
		private void OnTargetPricePipeSelected(object sender, EventArgs e)
		{
			var orderHelper = this.ChartWindow.MainChart.Helpers.OfType<Helper_Orders>().First();

			orderHelper.MovingOrder = this.Order;
			orderHelper.Mode = OrderModes.MovingTargetPrice;
			orderHelper.ModeChanged += this.OnTargetPricePipeUpdated;

			this.Hide();
		}

		/// <summary>
		/// One-shot handler: it unsubscribes itself, and it returns if the form was disposed while
		/// hidden.
		/// </summary>
		private void OnTargetPricePipeUpdated(object sender, EventArgs e)
		{
			((Helper_Orders)sender).ModeChanged -= this.OnTargetPricePipeUpdated;

			if (this.IsDisposed)
				return;

			this.Show();
			this.UpdateProfit();
		}

		private void OnTargetPriceChanged(object sender, EventArgs e)
		{
			// Unparsable text sets a target price of 0.
			this.Order.TargetPrice = this.targetPriceTextBox.Text.ToDouble(0);
			this.UpdateProfit();
		}

		#endregion

		#region Stop Loss

		/// <summary>
		/// Signed pip distance of the stop from the target price for pending orders, or from the
		/// open price otherwise; e.g. a long opened at 1.1000 with a stop at 1.0950 gives a
		/// negative value, shown in the loss colour.
		/// </summary>
		private int StopLossPips
		{
			get
			{
				// 0 means no stop, which UpdateProfit shows as an empty label.
				if (this.Order.StopLossPrice == 0)
					return 0;

				try
				{
					if (this.Order.IsPending)
						return Price.ToInt32Safe(this.Order.IsLong ? this.Order.StopLossPrice - this.Order.TargetPrice : this.Order.TargetPrice - this.Order.StopLossPrice, this.Ticker.Precision);

					return Price.ToInt32Safe(this.Order.IsLong ? this.Order.StopLossPrice - this.Order.OpenPrice : this.Order.OpenPrice - this.Order.StopLossPrice, this.Ticker.Precision);
				}
				catch
				{
					// A failed conversion counts as no distance.
					return 0;
				}
			}
		}

		/// <summary>
		/// Builds a menu from the newline-separated StopLossLevels setting; entries must be whole
		/// pips or percentages.
		/// </summary>
		private void OnStopLossLevelButtonClicked(object sender, EventArgs e)
		{
			if (!(sender is MetroFramework.Controls.MetroTextBox.MetroTextButton textButton)) return;

			var menu = new ContextMenuStrip { Font = this.Font };
			menu.SetDPI();

			foreach (var value in Program.Settings.StopLossLevels.SplitWithoutEmptyEntries("\n", StringSplitOptions.RemoveEmptyEntries).Select(x => x.Trim())
				.Where(x => x.HasValue())
				.Where(x => x.IsInt32() || x.IsPercents()))
			{
				var menuItem = new ToolStripMenuItem(value);

				menuItem.Click += (o, args) =>
				{
					if (menuItem.Text.IsPercents())
					{
						var percents = menuItem.Text.ToPercents();
						var money = this.Order.Account.Balance * percents;

						// A percentage is turned into pips through money: e.g. 200 of balance at
						// 10 per pip gives "20"; with no positive profit per pip the box is
						// cleared.
						textButton.Parent.Text = this.ProfitPerPip > 0 ? ((int)(money / this.ProfitPerPip)).ToString() : "";
					}
					else
						textButton.Parent.Text = menuItem.Text;
				};

				menu.Items.Add(menuItem);
			}

			menu.Items.Add(new ToolStripSeparator());

			var edit = new ToolStripMenuItem("edit...".Translate()) { Image = Program.Icons["Edit"] };

			edit.Click += (o, args) =>
			{
				// The setting uses LF line breaks, while the text dialog edits CRLF, so the value
				// is converted both ways.
				using (var dialog = new TextDialog
				{
					Title = "Stop Loss Levels".Translate(),
					Value = Program.Settings.StopLossLevels.Replace("\n", "\r\n")
				})
				{
					if (dialog.ShowDialog() == DialogResult.OK)
						Program.Settings.StopLossLevels = dialog.Value.Replace("\r\n", "\n");
				}
			};

			menu.Items.Add(edit);
			menu.Show(textButton.Parent.PointToScreen(new Point(textButton.Left, textButton.Bottom)));
		}

		/// <summary>
		/// Same pipette flow as the target price, in stop-loss mode.
		/// </summary>
		private void OnStopLossPipeSelected(object sender, EventArgs e)
		{
			var orderHelper = this.ChartWindow.MainChart.Helpers.OfType<Helper_Orders>().First();

			orderHelper.MovingOrder = this.Order;
			orderHelper.Mode = OrderModes.MovingStopLoss;
			orderHelper.ModeChanged += this.OnStopLossPipeUpdated;

			this.Hide();
		}

		private void OnStopLossPipeUpdated(object sender, EventArgs e)
		{
			((Helper_Orders)sender).ModeChanged -= this.OnStopLossPipeUpdated;

			if (!this.IsDisposed)
				this.Show();

			this.UpdateProfit();
		}

		/// <summary>
		/// Turns a typed stop price into a level and writes it to the order; open orders measure
		/// from the current tick (Ask for longs, Bid for shorts), pending ones from the target
		/// price.
		/// </summary>
		private void OnStopLossPriceChanged(object sender, EventArgs e)
		{
			var stopLossPrice = this.stopLossPriceTextBox.Text.ToDouble(0);

			if (stopLossPrice > 0)
			{
				if (this.Order.IsOpen)
				{
					var tick = this.Ticker.GetTick(this.Order.Simulation.DateTime);

					var stopLossSpread = this.Order.IsLong ? stopLossPrice - tick.Ask : tick.Bid - stopLossPrice;

					try
					{
						var stopLossLevel = Price.ToInt32Safe(stopLossSpread, this.Ticker.Precision);

						// The level box is left alone while it has focus, so a level the user is
						// typing is not overwritten by the price it produced.
						if (this.stopLossLevelTextBox.Text.ToInt32(0) != stopLossLevel &&
							!this.stopLossLevelTextBox.IsFocused)
							this.stopLossLevelTextBox.Text = stopLossLevel.ToString();
					}
					catch
					{
						// "NA" marks a distance that Price.ToInt32Safe could not convert.
						this.stopLossLevelTextBox.Text = "NA";
					}
				}
				else
				{
					var stopLossSpread = this.Order.IsLong ? stopLossPrice - this.Order.TargetPrice : this.Order.TargetPrice - stopLossPrice;

					try
					{
						var stopLossLevel = Price.ToInt32Safe(stopLossSpread, this.Ticker.Precision);

						if (this.stopLossLevelTextBox.Text.ToInt32(0) != stopLossLevel &&
							!this.stopLossLevelTextBox.IsFocused)
							this.stopLossLevelTextBox.Text = stopLossLevel.ToString();
					}
					catch (Exception)
					{
						this.stopLossLevelTextBox.Text = "NA";
					}
				}
			}
			else
				this.stopLossLevelTextBox.Text = "";

			// An empty box clears the stop by setting 0.
			this.Order.StopLossPrice = this.stopLossPriceTextBox.Text.HasValue() ? this.stopLossPriceTextBox.Text.ToDouble(0) : 0;

			this.UpdateProfit();
		}

		// pips

		private void On_StopLossLevelTextBox_TextChanged(object sender, EventArgs e)
		{
			// Only text typed into the focused level box is turned into a price, which stops the
			// two boxes from rewriting each other.
			if (this.stopLossLevelTextBox.IsFocused)
			{
				if (this.Order.IsOpen)
				{
					// With no tick at the simulation time the method returns before UpdateProfit.
					if (this.Ticker.GetTick(this.Order.Simulation.DateTime) == null)
						return;

					if (this.stopLossLevelTextBox.Text.HasValue())
					{
						var stopLossLevel = this.stopLossLevelTextBox.Text.ToInt32(0);

						// For longs the level is added to the open price and for shorts
						// subtracted, so positive levels move the stop to the profit side.
						this.stopLossPriceTextBox.Text = this.Ticker.FormatPrice(this.Order.IsLong
							? this.Order.OpenPrice + Price.ToDouble(stopLossLevel, this.Ticker.Precision)
							: this.Order.OpenPrice - Price.ToDouble(stopLossLevel, this.Ticker.Precision));
					}
					else
						this.stopLossPriceTextBox.Text = "";
				}
				else
				{
					if (this.stopLossLevelTextBox.Text.HasValue())
					{
						var stopLossLevel = this.stopLossLevelTextBox.Text.ToInt32(0);

						this.stopLossPriceTextBox.Text = this.Ticker.FormatPrice(this.Order.IsLong
							? this.Order.TargetPrice + Price.ToDouble(stopLossLevel, this.Ticker.Precision)
							: this.Order.TargetPrice - Price.ToDouble(stopLossLevel, this.Ticker.Precision));
					}
					else
						this.stopLossPriceTextBox.Text = "";
				}
			}

			// Runs even when the box is not focused, so programmatic level changes still refresh
			// the money labels.
			this.UpdateProfit();
		}

		#endregion

		#region Take Profit

		/// <summary>
		/// Mirrors StopLossPips: the signed distance from the target price for pending orders, or
		/// from the open price otherwise, with 0 when no level is set or the conversion fails.
		/// </summary>
		private int TakeProfitPips
		{
			get
			{
				if (this.Order.TakeProfitPrice == 0)
					return 0;

				try
				{
					if (this.Order.IsPending)
						return Price.ToInt32Safe(this.Order.IsLong ? this.Order.TakeProfitPrice - this.Order.TargetPrice : this.Order.TargetPrice - this.Order.TakeProfitPrice, this.Ticker.Precision);

					return Price.ToInt32Safe(this.Order.IsLong ? this.Order.TakeProfitPrice - this.Order.OpenPrice : this.Order.OpenPrice - this.Order.TakeProfitPrice, this.Ticker.Precision);
				}
				catch
				{
					return 0;
				}
			}
		}

		/// <summary>
		/// Same level menu as the stop loss, built from the TakeProfitLevels setting.
		/// </summary>
		private void OnTakeProfitLevelButtonClicked(object sender, MouseEventArgs e)
		{
			if (!(sender is MetroFramework.Controls.MetroTextBox.MetroTextButton textButton))
				return;

			var menu = new ContextMenuStrip { Font = this.Font };
			menu.SetDPI();

			foreach (var value in Program.Settings.TakeProfitLevels.SplitWithoutEmptyEntries("\n", StringSplitOptions.RemoveEmptyEntries).Select(x => x.Trim())
				.Where(x => x.HasValue())
				.Where(x => x.IsInt32() || x.IsPercents()))
			{
				var menuItem = new ToolStripMenuItem(value);

				menuItem.Click += (o, args) =>
				{
					if (menuItem.Text.IsPercents())
					{
						var percents = menuItem.Text.ToPercents();
						var money = this.Order.Account.Balance * percents;

						textButton.Parent.Text = this.ProfitPerPip > 0 ? ((int)(money / this.ProfitPerPip)).ToString() : "";
					}
					else
						textButton.Parent.Text = menuItem.Text;
				};

				menu.Items.Add(menuItem);
			}

			menu.Items.Add(new ToolStripSeparator());

			var edit = new ToolStripMenuItem("edit...".Translate()) { Image = Program.Icons["Edit"] };

			edit.Click += (o, args) =>
			{
				using (var dialog = new TextDialog
				{
					Title = "Take Profit Levels".Translate(),
					Value = Program.Settings.TakeProfitLevels.Replace("\n", "\r\n")
				})
				{
					if (dialog.ShowDialog() == DialogResult.OK)
						Program.Settings.TakeProfitLevels = dialog.Value.Replace("\r\n", "\n");
				}
			};

			menu.Items.Add(edit);

			menu.Show(textButton.Parent.PointToScreen(new Point(textButton.Left, textButton.Bottom)));
			// Show does not wait for a choice, so this refresh runs as soon as the menu opens.
			this.UpdateProfit();
		}

		/// <summary>
		/// Same pipette flow, in take-profit mode.
		/// </summary>
		private void OnTakeProfitPipeSelected(object sender, EventArgs e)
		{
			var orderHelper = this.ChartWindow.MainChart.Helpers.OfType<Helper_Orders>().First();

			orderHelper.MovingOrder = this.Order;
			orderHelper.Mode = OrderModes.MovingTakeProft;
			orderHelper.ModeChanged += this.OnTakeProfitPipeUpdated;

			this.Hide();
		}

		private void OnTakeProfitPipeUpdated(object sender, EventArgs e)
		{
			((Helper_Orders)sender).ModeChanged -= this.OnTakeProfitPipeUpdated;

			if (this.IsDisposed)
				return;

			this.Show();
			this.UpdateProfit();
		}

		/// <summary>
		/// Unlike the stop loss, open orders measure the take-profit level from the open price
		/// rather than from the current tick.
		/// </summary>
		private void OnTakeProfitPriceChanged(object sender, EventArgs e)
		{
			var takeProfitPrice = this.takeProfitPriceTextBox.Text.ToDouble(0);

			if (takeProfitPrice > 0)
			{
				if (this.Order.IsOpen)
				{
					var takeProfitSpread = this.Order.IsLong ? takeProfitPrice - this.Order.OpenPrice : this.Order.OpenPrice - takeProfitPrice;

					try
					{
						var takeProfitLevel = Price.ToInt32Safe(takeProfitSpread, this.Ticker.Precision);

						if (this.takeProfitLevelTextBox.Text.ToInt32(0) != takeProfitLevel &&
							!this.takeProfitLevelTextBox.IsFocused)
							this.takeProfitLevelTextBox.Text = takeProfitLevel.ToString();
					}
					catch (Exception)
					{
						this.takeProfitLevelTextBox.Text = "NA";
					}
				}
				else
				{
					var takeProfitSpread = this.Order.IsLong ? takeProfitPrice - this.Order.TargetPrice : this.Order.TargetPrice - takeProfitPrice;

					try
					{
						var takeProfitLevel = Price.ToInt32Safe(takeProfitSpread, this.Ticker.Precision);

						if (this.takeProfitLevelTextBox.Text.ToInt32(0) != takeProfitLevel &&
							!this.takeProfitLevelTextBox.IsFocused)
							this.takeProfitLevelTextBox.Text = takeProfitLevel.ToString();
					}
					catch (Exception)
					{
						this.takeProfitLevelTextBox.Text = "NA";
					}
				}
			}
			else
				this.takeProfitLevelTextBox.Text = "";

			// An empty box clears the take-profit level by setting 0.
			this.Order.TakeProfitPrice = this.takeProfitPriceTextBox.Text.HasValue() ? this.takeProfitPriceTextBox.Text.ToDouble(0) : 0;

			this.UpdateProfit();
		}

		/// <summary>
		/// Open orders place the price from the current tick (Ask plus the level for longs, Bid
		/// minus it for shorts); pending orders place it from the target price.
		/// </summary>
		private void On_TakeProfitLevelTextBox_TextChanged(object sender, EventArgs e)
		{
			if (this.takeProfitLevelTextBox.IsFocused)
			{
				if (this.Order.IsOpen)
				{
					var tick = this.Ticker.GetTick(this.Order.Simulation.DateTime);

					if (tick == null)
						return;

					if (this.takeProfitLevelTextBox.Text.HasValue())
					{
						var takeProfitLevel = this.takeProfitLevelTextBox.Text.ToInt32(0);

						this.takeProfitPriceTextBox.Text = this.Ticker.FormatPrice(this.Order.IsLong
							? tick.Ask + Price.ToDouble(takeProfitLevel, this.Ticker.Precision)
							: tick.Bid - Price.ToDouble(takeProfitLevel, this.Ticker.Precision));
					}
					else
						this.takeProfitPriceTextBox.Text = "";
				}
				else
				{
					if (this.takeProfitLevelTextBox.Text.HasValue())
					{
						var takeProfitLevel = this.takeProfitLevelTextBox.Text.ToInt32(0);

						this.takeProfitPriceTextBox.Text = this.Ticker.FormatPrice(this.Order.IsLong
							? this.Order.TargetPrice + Price.ToDouble(takeProfitLevel, this.Ticker.Precision)
							: this.Order.TargetPrice - Price.ToDouble(takeProfitLevel, this.Ticker.Precision));
					}
					else
						this.takeProfitPriceTextBox.Text = "";
				}
			}

			this.UpdateProfit();
		}

		#endregion

		#region Money/Pips

		/// <summary>
		/// Money per pip for the order's ticker, direction and size at the simulation's current
		/// time; 0 when the ticker or order is missing.
		/// </summary>
		private double ProfitPerPip
		{
			get
			{
				if (this.Ticker == null)
					return 0;

				if (this.Order == null)
					return 0;

				return this.Order.Account.GetProfitPerPip(this.Order.Ticker, this.Order.IsLong, this.Order.Size, this.Order.Simulation.DateTime);
			}
		}

		private Color ProfitColor
			=> Color.FromArgb(105, 233, 89);

		private Color LossColor
			=> Color.FromArgb(233, 105, 89);

		/// <summary>
		/// Money label = pips × ProfitPerPip; e.g. -20 pips at 10 per pip shows -200 in the loss
		/// colour.
		/// </summary>
		private void UpdateProfit()
		{
			if (!this.Initialized)
				return;

			if (this.Ticker == null)
				return;

			if (this.Order == null)
				return;

			try
			{
				this.stopLossMoneyTextBox.Text = this.StopLossPips != 0 ? Format.FormatMoney(this.StopLossPips * this.ProfitPerPip, this.Order.Account.CurrencyFormatting) : "";
				// Zero pips also get the loss colour, but the text is empty then.
				this.stopLossMoneyTextBox.ForeColor = this.StopLossPips > 0 ? this.ProfitColor : this.LossColor;

				this.takeProfitMoneyTextBox.Text = this.TakeProfitPips != 0 ? Format.FormatMoney(this.TakeProfitPips * this.ProfitPerPip, this.Order.Account.CurrencyFormatting) : "";
				this.takeProfitMoneyTextBox.ForeColor = this.TakeProfitPips > 0 ? this.ProfitColor : this.LossColor;
			}
			catch
			{
			}
		}

		#endregion

		/// <summary>
		/// Escape hides the form and calls OnFormClosing directly with null args, which it does not
		/// read, to set the flag and return focus.
		/// </summary>
		private void OrderEditorForm_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Escape)
			{
				this.Hide();
				this.OnFormClosing(this, null);
			}
		}

		#region Close Volumes

		/// <summary>
		/// Builds a menu from the CloseVolumes setting; plain entries must be whole numbers, and
		/// percentages are taken of the current size.
		/// </summary>
		private void OnSelectCloseVolume(object sender, EventArgs eventArgs)
		{
			if (!(sender is MetroFramework.Controls.MetroTextBox.MetroTextButton textButton)) return;

			var menu = new ContextMenuStrip { Font = this.Font };
			menu.SetDPI();

			foreach (var value in Program.Settings.CloseVolumes.SplitWithoutEmptyEntries("\n", StringSplitOptions.RemoveEmptyEntries).Select(x => x.Trim())
				.Where(x => x.HasValue())
				.Where(x => x.IsInt32() || x.IsPercents()))
			{
				var menuItem = new ToolStripMenuItem(value);

				menuItem.Click += (o, args) =>
				{
					if (menuItem.Text.IsPercents())
					{
						var percents = menuItem.Text.ToPercents();

						// size in lot
						var size = (this.Order.Size / this.Order.Account.GetLotSize(this.Order.Ticker.Name)) * percents;

						// size
						size = Math.Max(size, this.Order.Account.MinLotSize);

						// precision
						var precision = Price.GetPrecision(this.Order.Account.MinLotSize);

						// E.g. 2 lots with a parsed percent of 0.25 gives 0.5; a result below
						// MinLotSize is first raised to it, then cut to MinLotSize's precision.
						textButton.Parent.Text = Price.ToDouble(Price.ToInt64(size, precision), precision).ToString();
					}
					else
						textButton.Parent.Text = menuItem.Text;
				};

				menu.Items.Add(menuItem);
			}

			menu.Items.Add(new ToolStripSeparator());

			var edit = new ToolStripMenuItem("edit...".Translate()) { Image = Program.Icons["Edit"] };

			edit.Click += (o, args) =>
			{
				using (var dialog = new TextDialog
				{
					Title = "Close Volumes".Translate(),
					Value = Program.Settings.CloseVolumes.Replace("\n", "\r\n")
				})
				{
					if (dialog.ShowDialog() == DialogResult.OK)
						Program.Settings.CloseVolumes = dialog.Value.Replace("\r\n", "\n");
				}
			};

			menu.Items.Add(edit);

			menu.Show(textButton.Parent.PointToScreen(new Point(textButton.Left, textButton.Bottom)));
		}
		#endregion

		/// <summary>
		/// Repaints the tick chart when the simulation advances; it is also called after each
		/// layout pass.
		/// </summary>
		public void OnSimulationUpdated()
		{
			if (this.TickChart != null)
				this.TickChart.Invalidate();
		}
	}
}
