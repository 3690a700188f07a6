/*
 * Shows one price row: a price taken from the current Tick and shifted by PriceOffset points, a
 * sell button, a buy button, and a centered strip of labels for orders whose open, target,
 * stop-loss or take-profit price falls inside this row's band. Assigning Tick or Orders recomputes
 * the displayed price and calls ShowOrders, which reuses existing labels whose text matches and
 * disposes the rest. Button clicks and the right-click menu raise BuyLimit, BuyStop, SellLimit or
 * SellStop with the row price. Positive offsets are measured from Ask and select Buy Stop and Sell
 * Limit. Zero or negative offsets are measured from Bid and select Buy Limit and Sell Stop.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using EvlaLia.Data.Quotes;
using EvlaLia.Data.Quotes.Ticks;
using EvlaLia.Data.Simulations.Accounts;

namespace EvlaLia.Windows.Controls
{
	public class TradingRowControl : UserControl
	{
		/// <summary>
		/// Starts as an empty array so that ShowOrders can enumerate it before Orders is ever
		/// assigned.
		/// </summary>
		private Order[] _orders = new Order[0];
		/// <summary>
		/// Distance from the quote in price points: positive means above Ask, zero or negative
		/// means at or below Bid.
		/// </summary>
		private int _priceOffset;
		private Tick _tick;

		public TradingRowControl()
		{
			this.InitializeComponent();

			// When Program.IsRunning is false, the control keeps the colors set by
			// InitializeComponent and skips the settings-based styling.
			if (!Program.IsRunning)
				return;

			this.BackColor = Program.Settings.DayOrNightStyle ? Color.White : Color.Black;
			this.ForeColor = Program.Settings.DayOrNightStyle ? Color.Black : Color.White;

			this.priceLabel.SetStyle();
			this.sellButton.SetStyle();
			this.buyButton.SetStyle();
			this.ordersPanel.SetStyle();
			this.contextMenu.SetStyle();
			this.contextMenu.SetDPI();
		}

		public int PriceOffset
		{
			get { return this._priceOffset; }
			// Only the tooltips and icons change here; the price label keeps its old text until
			// the next Tick assignment. For example, 5 gives "Buy Stop at Ask+5" and -3 gives "Buy
			// Limit at Bid-3".
			set
			{
				this._priceOffset = value;
				this.toolTip.SetToolTip(this.buyButton, value > 0 ? "Buy Stop at Ask+{0}".R(Format.ToInvariantString(value)) : "Buy Limit at Bid-{0}".R(Format.ToInvariantString((-value))));
				this.toolTip.SetToolTip(this.sellButton, value > 0 ? "Sell Limit at Ask+{0}".R(Format.ToInvariantString(value)) : "Sell Stop at Bid-{0}".R(Format.ToInvariantString((-value))));

				this.sellButton.Image = Program.Icons["Sell"];
				this.buyButton.Image = Program.Icons["Buy"];
			}
		}

		public Order[] Orders
		{
			get { return this._orders; }
			set
			{
				// The labels are rebuilt at once against whatever Tick is current.
				this._orders = value;
				this.ShowOrders();
			}
		}

		public Tick Tick
		{
			get { return this._tick; }
			set
			{
				this._tick = value;
				// A null tick clears the text, and the ShowOrders call that follows then removes
				// every label because CurrentPrice is 0.
				this.priceLabel.Text = value != null ? Price.ToString(this.CurrentPrice, this.Tick.Precision) : "";
				this.ShowOrders();
			}
		}

		private double CurrentPrice
		{
			get
			{
				if (this.Tick == null) return 0.0;
				if (this.PriceOffset <= 0) return this.Tick.Bid + Price.ToDouble(this.PriceOffset, this.Tick.Precision);
				return this.Tick.Ask + Price.ToDouble(this.PriceOffset, this.Tick.Precision);
			}
		}

		#region >> Events

		public event EventHandler<EventArgs<double>> BuyLimit;
		public event EventHandler<EventArgs<double>> BuyStop;
		public event EventHandler<EventArgs<double>> SellLimit;
		public event EventHandler<EventArgs<double>> SellStop;

		public void OnResize(object sender, EventArgs e)
		{
			if (!Program.IsRunning)
				return;

			this.SuspendLayout();

			// The row height is 22 scaled by the icon scale; for example, a scale of 1.5 gives 33
			// pixels, and both buttons become 33×33 squares.
			this.Height = (int)(11 * 2 * Program.Icons.Scale);
			this.ordersPanel.Height = this.Height;
			this.priceLabel.Height = this.Height;
			this.sellButton.Height = this.Height;
			this.sellButton.Width = this.Height;
			this.sellButton.Image = Program.Icons["Sell"];
			this.buyButton.Height = this.Height;
			this.buyButton.Width = this.Height;
			this.buyButton.Image = Program.Icons["Buy"];
			// The orders panel takes whatever width the label and the two buttons leave, minus 7
			// pixels for the gaps.
			this.ordersPanel.Width = this.ClientSize.Width - this.priceLabel.Width - this.buyButton.Width - this.sellButton.Width - 7;

			this.priceLabel.Top = (this.Height - this.priceLabel.Height) / 2;
			// The children are chained left to right with 1-pixel gaps: price, sell, orders, buy.
			this.sellButton.Left = this.priceLabel.Right + 1;
			this.ordersPanel.Left = this.sellButton.Right + 1;
			this.buyButton.Left = this.ordersPanel.Right + 1;

			this.ResumeLayout();
		}

		private void OnSellButton_MouseEnter(object sender, EventArgs e)
		{
			this.sellButton.FlatAppearance.BorderColor = Color.Orange;
		}

		private void OnSellButton_MouseLeave(object sender, EventArgs e)
		{
			// Resetting the border to the background color makes it invisible again once the hover
			// ends.
			this.sellButton.FlatAppearance.BorderColor = Program.Settings.DayOrNightStyle ? Color.White : Color.Black;
		}

		private void OnBuyButton_MouseEnter(object sender, EventArgs e)
		{
			this.buyButton.FlatAppearance.BorderColor = Color.Green;
		}

		private void OnBuyButton_MouseLeave(object sender, EventArgs e)
		{
			this.buyButton.FlatAppearance.BorderColor = Program.Settings.DayOrNightStyle ? Color.White : Color.Black;
		}

		/// <summary>
		/// A click with no tick is ignored. A positive offset raises SellLimit and any other offset
		/// raises SellStop, which mirrors OnBuy.
		/// </summary>
		private void OnSell(object sender, EventArgs e)
		{
			if (this.Tick == null) return;

			if (this.PriceOffset > 0)
			{
				if (this.SellLimit != null)
					this.SellLimit(this, new EventArgs<double>(this.CurrentPrice));
			}
			else
			{
				if (this.SellStop != null)
					this.SellStop(this, new EventArgs<double>(this.CurrentPrice));
			}
		}

		private void OnBuy(object sender, EventArgs e)
		{
			if (this.Tick == null) return;

			if (this.PriceOffset > 0)
			{
				if (this.BuyStop != null)
					this.BuyStop(this, new EventArgs<double>(this.CurrentPrice));
			}
			else
			{
				if (this.BuyLimit != null)
					this.BuyLimit(this, new EventArgs<double>(this.CurrentPrice));
			}
		}

		private void ShowOrders()
		{
			// Snapshots the current labels. Each label that is still needed gets taken out of this
			// list by AddOrdersLabel, so whatever is left at the end is stale.
			var oldLabels = this.ordersPanel.Controls.OfType<OrderLabel>().ToList();

			if (this.CurrentPrice != 0)
			{
				// One order can produce up to four labels (open, pending, SL and TP) when several
				// of its prices fall in this row's band.
				foreach (var order in this.Orders)
				{
					if (order.IsOpen && this.IsInRange(order.OpenPrice))
						this.AddOrdersLabel(oldLabels, new OrderLabel_OpenOrder(order));
					if (order.IsPending && this.IsInRange(order.TargetPrice))
						this.AddOrdersLabel(oldLabels, new OrderLabel_PendingOrder(order));
					if (this.IsInRange(order.StopLossPrice))
						this.AddOrdersLabel(oldLabels, new OrderLabel_StopLoss(order));
					if (this.IsInRange(order.TakeProfitPrice))
						this.AddOrdersLabel(oldLabels, new OrderLabel_TakeProfit(order));
				}
			}

			// Stale labels are removed from the panel and disposed so that their handles are
			// released.
			foreach (var oldLabel in oldLabels)
			{
				this.ordersPanel.Controls.Remove(oldLabel);
				oldLabel.Dispose();
			}

			
				// Centers the strip: with a 200-pixel panel and labels 40 and 50 pixels wide, the
				// width is 92 and left is 54, so the labels go at 54 and 95. Labels are created
				// hidden and only shown once they are placed.
				var width = this.ordersPanel.Controls.OfType<OrderLabel>().Sum(x => x.Width + 1);
				var left = (this.ordersPanel.Width - width) / 2;
				foreach (var label in this.ordersPanel.Controls.OfType<OrderLabel>())
				{
					label.Left = left;
					left += label.Width + 1;
					label.Visible = true;
				}
		}

		/// <summary>
		/// The band is TradingWindowStep points wide: [price, price+step) for positive offsets and
		/// (price-step, price] otherwise. This needs a non-null Tick, which callers ensure by
		/// checking CurrentPrice first.
		/// </summary>
		private bool IsInRange(double price)
		{
			if (this.PriceOffset > 0)
			{
				var maxPrice = this.CurrentPrice + Price.ToDouble(Program.Settings.TradingWindowStep, this.Tick.Precision);
				return price >= this.CurrentPrice && price < maxPrice;
			}
			else
			{
				var minPrice = this.CurrentPrice - Price.ToDouble(Program.Settings.TradingWindowStep, this.Tick.Precision);
				return price > minPrice && price <= this.CurrentPrice;
			}
		}

		private void AddOrdersLabel(System.Collections.Generic.List<OrderLabel> oldLabels, OrderLabel newLabel)
		{
			// Labels are matched only by text (a type prefix plus the order ID), so "SL 12" is
			// reused only for the stop-loss of order 12.
			var oldLabel = oldLabels.FirstOrDefault(x => x.Text == newLabel.Text);
			if (oldLabel != null)
			{
				oldLabels.Remove(oldLabel);
				return;
			}

			newLabel.Font = this.priceLabel.Font;
			this.ordersPanel.Controls.Add(newLabel);
		}

		private void OnMouseDown(object sender, MouseEventArgs e)
		{
			// This handler is attached to the control, the price label, the panel and both
			// buttons, so a right-click anywhere on the row opens the menu.
			if (this.CurrentPrice == 0) return;

			if (e.Button == MouseButtons.Right)
			{
				this.contextMenu.Items.Clear();

				// The offset and price are captured when the menu opens, so a click after later
				// ticks still uses the price shown in the menu text.
				var pricePoints = this.PriceOffset;
				var price = this.CurrentPrice;

				var createBuyOrder = new ToolStripMenuItem((pricePoints > 0 ? "Buy Stop" : "Buy Limit") + " at " + Price.ToString(price, this.Tick.Precision), pricePoints > 0 ? Program.Icons["BuyStop"] : Program.Icons["BuyLimit"]);
				createBuyOrder.Click += (o, args) =>
				{
					if (pricePoints > 0 && this.BuyStop != null)
						this.BuyStop(this, new EventArgs<double>(price));
					if (pricePoints <= 0 && this.BuyLimit != null)
						this.BuyLimit(this, new EventArgs<double>(price));
				};
				this.contextMenu.Items.Add(createBuyOrder);

				var createSellOrder = new ToolStripMenuItem((pricePoints > 0 ? "Sell Limit" : "Sell Stop") + " at " + Price.ToString(this.CurrentPrice, this.Tick.Precision), pricePoints > 0 ? Program.Icons["SellLimit"] : Program.Icons["SellStop"]);
				createSellOrder.Click += (o, args) =>
				{
					if (pricePoints > 0 && this.SellLimit != null)
						this.SellLimit(this, new EventArgs<double>(price));
					if (pricePoints <= 0 && this.SellStop != null)
						this.SellStop(this, new EventArgs<double>(price));
				};
				this.contextMenu.Items.Add(createSellOrder);

				this.contextMenu.Show(this, this.PointToClient(Cursor.Position));
			}
		}

		#endregion

		/// <summary>
		/// A flat button whose hover and press colors equal its back color, so it shows no visual
		/// change on the mouse. Pressing any mouse button on it opens an OrderMenu for its order.
		/// </summary>
		private abstract class OrderLabel : Button
		{
			private readonly Order Order;

			protected OrderLabel(Order order, string text, Color color, Image image)
			{
				this.Order = order;
				this.Visible = false;
				this.Text = text;
				this.BackColor = color;
				this.ForeColor = Program.Settings.DayOrNightStyle ? Color.Black : Color.White;
				this.FlatStyle = FlatStyle.Flat;
				this.Image = image;
				this.ImageAlign = ContentAlignment.MiddleLeft;
				this.AutoSize = true;
				this.TextAlign = ContentAlignment.MiddleLeft;
				this.TextImageRelation = TextImageRelation.ImageBeforeText;
				this.FlatAppearance.BorderSize = 0;
				this.FlatAppearance.BorderColor = Program.Settings.DayOrNightStyle ? Color.White : Color.Black;
				this.FlatAppearance.MouseDownBackColor = color;
				this.FlatAppearance.MouseOverBackColor = color;
				this.TabStop = false;
				this.MouseDown += this.OnMouseDown;
			}

			private void OnMouseDown(object sender, EventArgs eventArgs)
			{
				new OrderMenu(this.Order).Show(this, this.PointToClient(Cursor.Position));
			}
		}

		private class OrderLabel_OpenOrder : OrderLabel
		{
			public OrderLabel_OpenOrder(Order order)
				: base(
					order,
					"{0} {1}".R(order.IsLong ? "Buy" : "Sell", Format.ToInvariantString(order.ID)),
					Program.Settings.DayOrNightStyle ? Color.DeepSkyBlue : Color.DarkBlue,
					order.IsLong ? Program.Icons["LongPosition"] : Program.Icons["ShortPosition"]) { }
		}

		private class OrderLabel_PendingOrder : OrderLabel
		{

			/// <summary>
			/// Text and icon depend on the side and on whether Type is Limit; every other type is
			/// shown as Stop.
			/// </summary>
			public OrderLabel_PendingOrder(Order order)
				: base(
					order,
					"{0} {1}".R(order.IsLong ? (order.Type == Order.Types.Limit ? "Buy Limit" : "Buy Stop") : (order.Type == Order.Types.Limit ? "Sell Limit" : "Sell Stop"), Format.ToInvariantString(order.ID)),
					Program.Settings.DayOrNightStyle ? Color.LightGray : Color.DarkSlateGray,
					order.IsLong ? (order.Type == Order.Types.Limit ? Program.Icons["BuyLimit"] : Program.Icons["BuyStop"]) : (order.Type == Order.Types.Limit ? Program.Icons["SellLimit"] : Program.Icons["SellStop"])) { }
		}

		private class OrderLabel_StopLoss : OrderLabel
		{
			public OrderLabel_StopLoss(Order order)
				: base(
					order,
					"SL {0}".R(Format.ToInvariantString(order.ID)),
					Program.Settings.DayOrNightStyle ? Color.LightCoral : Color.DarkRed,
					Program.Icons["StopLoss"]) { }
		}

		private class OrderLabel_TakeProfit : OrderLabel
		{
			public OrderLabel_TakeProfit(Order order)
				: base(
					order,
					"TP {0}".R(Format.ToInvariantString(order.ID)),
					Program.Settings.DayOrNightStyle ? Color.LightGreen : Color.DarkGreen,
					Program.Icons["TakeProfit"]) { }
		}

		#region IHaveComponents

		private IContainer components;
		private Label priceLabel;
		private Button buyButton;
		private Button sellButton;
		private ToolTip toolTip;
		private Panel ordersPanel;
		private ContextMenuStrip contextMenu;

		/// <summary>
		/// The components container owns the tooltip and the context menu. The child controls are
		/// disposed by the base Control.Dispose.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && this.components != null)
				this.components.Dispose();
			base.Dispose(disposing);
		}

		/// <summary>
		/// Creates the children and wires their events. Sizes, positions and colors set here are
		/// overridden at run time by the constructor styling and OnResize.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.priceLabel = new System.Windows.Forms.Label();
			this.toolTip = new System.Windows.Forms.ToolTip(this.components);
			this.ordersPanel = new System.Windows.Forms.Panel();
			this.contextMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.sellButton = new System.Windows.Forms.Button();
			this.buyButton = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// priceLabel
			// 
			this.priceLabel.AutoSize = true;
			this.priceLabel.BackColor = System.Drawing.Color.Black;
			this.priceLabel.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
			this.priceLabel.ForeColor = System.Drawing.Color.LightGray;
			this.priceLabel.Location = new System.Drawing.Point(0, 0);
			this.priceLabel.Margin = new System.Windows.Forms.Padding(1, 0, 1, 0);
			this.priceLabel.Name = "priceLabel";
			this.priceLabel.Size = new System.Drawing.Size(90, 30);
			this.priceLabel.TabIndex = 0;
			this.priceLabel.Text = "1.23657";
			this.priceLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			this.priceLabel.MouseDown += new System.Windows.Forms.MouseEventHandler(this.OnMouseDown);
			// 
			// ordersPanel
			// 
			this.ordersPanel.BackColor = System.Drawing.Color.Black;
			this.ordersPanel.Location = new System.Drawing.Point(35, 0);
			this.ordersPanel.Margin = new System.Windows.Forms.Padding(1, 2, 1, 2);
			this.ordersPanel.Name = "ordersPanel";
			this.ordersPanel.Size = new System.Drawing.Size(43, 11);
			this.ordersPanel.TabIndex = 4;
			this.ordersPanel.MouseDown += new System.Windows.Forms.MouseEventHandler(this.OnMouseDown);
			// 
			// contextMenu
			// 
			this.contextMenu.ImageScalingSize = new System.Drawing.Size(32, 32);
			this.contextMenu.Name = "contextMenu";
			this.contextMenu.Size = new System.Drawing.Size(61, 4);
			// 
			// sellButton
			// 
			this.sellButton.BackColor = System.Drawing.Color.Black;
			this.sellButton.FlatAppearance.BorderColor = System.Drawing.Color.Black;
			this.sellButton.FlatAppearance.MouseDownBackColor = System.Drawing.Color.FromArgb(51, 153, 255);
			this.sellButton.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Black;
			this.sellButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.sellButton.ImageIndex = 0;
			this.sellButton.Location = new System.Drawing.Point(24, 0);
			this.sellButton.Margin = new System.Windows.Forms.Padding(1, 2, 1, 2);
			this.sellButton.Name = "sellButton";
			this.sellButton.Size = new System.Drawing.Size(12, 11);
			this.sellButton.TabIndex = 3;
			this.sellButton.TabStop = false;
			this.sellButton.UseVisualStyleBackColor = false;
			this.sellButton.Click += new System.EventHandler(this.OnSell);
			this.sellButton.MouseDown += new System.Windows.Forms.MouseEventHandler(this.OnMouseDown);
			this.sellButton.MouseEnter += new System.EventHandler(this.OnSellButton_MouseEnter);
			this.sellButton.MouseLeave += new System.EventHandler(this.OnSellButton_MouseLeave);
			// 
			// buyButton
			// 
			this.buyButton.FlatAppearance.BorderColor = System.Drawing.Color.Black;
			this.buyButton.FlatAppearance.MouseDownBackColor = System.Drawing.Color.FromArgb(121, 224, 70);
			this.buyButton.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Black;
			this.buyButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.buyButton.ImageIndex = 1;
			this.buyButton.Location = new System.Drawing.Point(77, 0);
			this.buyButton.Margin = new System.Windows.Forms.Padding(1, 2, 1, 2);
			this.buyButton.Name = "buyButton";
			this.buyButton.Size = new System.Drawing.Size(12, 11);
			this.buyButton.TabIndex = 1;
			this.buyButton.TabStop = false;
			this.buyButton.UseVisualStyleBackColor = true;
			this.buyButton.Click += new System.EventHandler(this.OnBuy);
			this.buyButton.MouseDown += new System.Windows.Forms.MouseEventHandler(this.OnMouseDown);
			this.buyButton.MouseEnter += new System.EventHandler(this.OnBuyButton_MouseEnter);
			this.buyButton.MouseLeave += new System.EventHandler(this.OnBuyButton_MouseLeave);
			// 
			// TradingRowControl
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(192F, 192F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.BackColor = System.Drawing.Color.Black;
			this.Controls.Add(this.ordersPanel);
			this.Controls.Add(this.sellButton);
			this.Controls.Add(this.buyButton);
			this.Controls.Add(this.priceLabel);
			this.DoubleBuffered = true;
			this.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
			this.ForeColor = System.Drawing.Color.White;
			this.Margin = new System.Windows.Forms.Padding(0);
			this.Name = "TradingRowControl";
			this.Size = new System.Drawing.Size(91, 11);
			this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.OnMouseDown);
			this.Resize += new System.EventHandler(this.OnResize);
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		#endregion
	}
}
