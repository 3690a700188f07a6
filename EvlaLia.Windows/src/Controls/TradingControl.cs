/*
 * Shows two stacks of trading rows separated by a movable splitter. The top panel holds rows whose
 * price offsets rise from the account's minimum limit-order distance, and the bottom panel holds
 * rows whose offsets fall from its negative. After each resize or splitter move, the control waits
 * 200 ms and then rebuilds the rows on the UI thread, reusing detached rows from a cache. Tick and
 * Orders are pushed to the rows on screen when set and copied into each rebuilt row. The four
 * order events reach the rows by subscribing the control's current handlers to each row, so a
 * handler added after a rebuild only reaches the rows at the next rebuild.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using EvlaLia.Data.Quotes.Ticks;
using EvlaLia.Data.Simulations;
using EvlaLia.Data.Simulations.Accounts;
using EvlaLia.Threads;

// ReSharper disable once CheckNamespace
namespace EvlaLia.Windows.Controls
{
    public class TradingControl : UserControl
    {
        private IContainer components;
        private SplitContainer splitContainer;
        private Panel topPanel;
        private Panel bottomPanel;

        /// <summary>
        /// Starts at zero so the first delayed resize always rebuilds; OnSplitterMoved resets it to
        /// force a rebuild at an unchanged size.
        /// </summary>
        private Size OldSize = new Size(0, 0);
        ///<summary>Кэш для генерации контролов истории.</summary>
        private readonly List<TradingRowControl> ControlCache = new List<TradingRowControl>();
        public Simulation Simulation;

        public TradingControl()
        {
            InitializeComponent();
            // When the program is not running, as in the designer, the designer colours and empty
            // panels are kept.
            if (!Program.IsRunning) return;
            BackColor = Program.Settings.DayOrNightStyle ? Color.White : Color.Black;
            ForeColor = Program.Settings.DayOrNightStyle ? Color.Black : Color.White;
            topPanel.SetStyle();
            bottomPanel.SetStyle();
            SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer, true);
            UpdateStyles();
        }

        private Tick _tick;
        public Tick Tick
        {
            get { return _tick; }
            set
            {
                _tick = value;
                // Only rows placed in a panel are updated; cached rows get the current Tick when
                // OnResize reuses them.
                foreach (var row in Rows)
                    row.Tick = value;
            }
        }

        private Order[] _orders;
        public Order[] Orders
        {
            get { return _orders; }

            set
            {
                _orders = value;
                foreach (var row in Rows)
                    row.Orders = value;
            }
        }

        public event EventHandler<EventArgs<double>> BuyLimit;
        public event EventHandler<EventArgs<double>> BuyStop;
        public event EventHandler<EventArgs<double>> SellLimit;
        public event EventHandler<EventArgs<double>> SellStop;


        /// <summary>
        /// Yields the top panel's rows first, then the bottom panel's.
        /// </summary>
        private IEnumerable<TradingRowControl> Rows
        {
            get
            {
                foreach (var pos in topPanel.Controls.OfType<TradingRowControl>())
                    yield return pos;
                foreach (var pos in bottomPanel.Controls.OfType<TradingRowControl>())
                    yield return pos;
            }
        }


        private void QuickOrdersControl_Load(object sender, EventArgs e)
        {
        }


        private void TradingControl_SizeChanged(object sender, EventArgs e)
        {
            if (DesignMode) return;

            // The splitter turns white while a rebuild is pending; OnResize sets it back to blue
            // when it finishes.
            this.splitContainer.BackColor = Color.White;
            // Every size event schedules its own callback, but only the first one that sees a new
            // Size rebuilds. Later ones find OldSize equal and do nothing, and any exception from
            // the rebuild is swallowed.
            Wait.For(TimeSpan.FromMilliseconds(200)).Then(() => this.SafeInvoke(control =>
            {
                // According resize event size is not stable many many times. 
                // To not regenerated table it must be cached.
                if (OldSize != Size)
                {
                    OldSize = Size;

                    try
                    {
                        OnResize();
                    }
                    catch
                    {
                    }
                }
            }));
        }

        private TradingRowControl GetOrCreateTradingRow()
        {
            // Any cached row can be reused, because OnResize resets its position, width, offset,
            // tick and orders.
            if (ControlCache.Count > 0)
            {
                //Для нижней панели нам подходят любые элементы
                var control = ControlCache[0];
                ControlCache.RemoveAt(0);
                return control;
            }
            return new TradingRowControl();
        }


        void OnResize()
        {
            if (!Program.IsRunning) return;
            if (Simulation == null) return;
            if (Simulation.Account == null) return;

            this.SuspendLayout();
            this.splitContainer.SetBounds(0, 0, this.ClientRectangle.Width, this.ClientRectangle.Height);

            // Row height is 22 px scaled by the icon scale, e.g. a scale of 1.5 gives 33 px.
            var itemHeight = (int)(22 * Program.Icons.Scale);

            //Сначала отвязать все эвенты, чтобы новые контролы в установились
            foreach (var row in Rows)
            {
                // Rows are detached before caching so that a reused row is not subscribed twice
                // when handlers are reattached below.
                row.BuyLimit -= BuyLimit;
                row.BuyStop -= BuyStop;
                row.SellLimit -= SellLimit;
                row.SellStop -= SellStop;
            }

            //Добавляем текущие контролы в кэш
            ControlCache.AddRange(topPanel.Controls.OfType<TradingRowControl>());
            ControlCache.AddRange(bottomPanel.Controls.OfType<TradingRowControl>());

            // Clearing only detaches the rows; they stay alive in ControlCache for reuse.
            topPanel.Controls.Clear();
            bottomPanel.Controls.Clear();

            var curY = Simulation.Account.MinLimitOrderDistance;
            // Fills the panel from the bottom up, so the smallest offset sits next to the
            // splitter. For example, a height of 287 with 22 px rows gives y = 265, 243, … 1,
            // which is 13 rows.
            for (int y = topPanel.Height - itemHeight; y >= 0; y -= itemHeight)
            {
                var newControl = GetOrCreateTradingRow();
                newControl.Top = y;
                newControl.Width = topPanel.ClientSize.Width;
                newControl.PriceOffset = curY;
                newControl.Tick = Tick;
                newControl.Orders = Orders;
                //если только поставить новый контрол на место другого
                newControl.OnResize(this, new EventArgs());
                topPanel.Controls.Add(newControl);
                curY += Program.Settings.TradingWindowStep;
            }

            // Fills top down from the negative minimum distance, so the offsets move further below
            // the price with each row. For example, a height of 321 gives y = 0 … 286, which is 14
            // rows.
            curY = -Simulation.Account.MinLimitOrderDistance;
            for (int y = 0; y <= bottomPanel.ClientSize.Height - itemHeight; y += itemHeight)
            {
                var newControl = GetOrCreateTradingRow();
                newControl.Top = y;
                newControl.Width = bottomPanel.ClientSize.Width;
                newControl.PriceOffset = curY;
                newControl.Tick = Tick;
                newControl.Orders = Orders;
                //если только поставить новый контрол на место другого
                newControl.OnResize(this, new EventArgs());
                bottomPanel.Controls.Add(newControl);
                curY -= Program.Settings.TradingWindowStep;
            }
            // The blue background shows through the 2 px splitter as a divider once the rows are
            // rebuilt.
            this.splitContainer.BackColor = Color.FromArgb(0, 174, 219);
            this.splitContainer.Visible = true;

            //Подвязать эвенты, когда всё обновлено
            foreach (var row in Rows)
            {
                row.BuyLimit += BuyLimit;
                row.BuyStop += BuyStop;
                row.SellLimit += SellLimit;
                row.SellStop += SellStop;
            }

            this.ResumeLayout();
        }

        private void OnSplitterMoving(object sender, SplitterCancelEventArgs e)
        {
            this.splitContainer.BackColor = Color.White;
        }

        private void OnSplitterMoved(object sender, SplitterEventArgs e)
        {
            // Resetting OldSize makes the delayed check see a change even though the control's
            // Size is the same.
            OldSize = new Size(0, 0);
            TradingControl_SizeChanged(this, new EventArgs());
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>
        /// Lays out the designer default sizes; OnResize later replaces the split container's
        /// bounds with the client rectangle.
        /// </summary>
        private void InitializeComponent()
        {
            this.splitContainer = new SplitContainer();
            this.topPanel = new Panel();
            this.bottomPanel = new Panel();
            ((ISupportInitialize)this.splitContainer).BeginInit();
            this.splitContainer.Panel1.SuspendLayout();
            this.splitContainer.Panel2.SuspendLayout();
            this.splitContainer.SuspendLayout();
            this.SuspendLayout();

            // splitContainer
            this.splitContainer.BackColor = Color.White;
            this.splitContainer.Location = new Point(0, 0);
            this.splitContainer.Name = "splitContainer";
            this.splitContainer.Orientation = Orientation.Horizontal;
            this.splitContainer.Panel1.Controls.Add(this.topPanel);
            this.splitContainer.Panel2.Controls.Add(this.bottomPanel);
            this.splitContainer.Size = new Size(313, 610);
            this.splitContainer.SplitterDistance = 287;
            this.splitContainer.SplitterWidth = 2;
            this.splitContainer.TabIndex = 0;
            this.splitContainer.TabStop = false;
            this.splitContainer.SplitterMoving += OnSplitterMoving;
            this.splitContainer.SplitterMoved += OnSplitterMoved;

            // topPanel
            this.topPanel.BackColor = Color.Black;
            this.topPanel.Dock = DockStyle.Fill;
            this.topPanel.ForeColor = SystemColors.ControlText;
            this.topPanel.Location = new Point(0, 0);
            this.topPanel.Name = "topPanel";
            this.topPanel.Size = new Size(313, 287);
            this.topPanel.TabIndex = 0;

            // bottomPanel
            this.bottomPanel.BackColor = Color.Black;
            this.bottomPanel.Dock = DockStyle.Fill;
            this.bottomPanel.ForeColor = SystemColors.ControlText;
            this.bottomPanel.Location = new Point(0, 0);
            this.bottomPanel.Name = "bottomPanel";
            this.bottomPanel.Size = new Size(313, 321);
            this.bottomPanel.TabIndex = 0;

            // TradingControl
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = Color.Black;
            this.Controls.Add(this.splitContainer);
            this.DoubleBuffered = true;
            this.ForeColor = Color.White;
            this.Name = "TradingControl";
            this.Size = new Size(313, 610);
            this.Load += QuickOrdersControl_Load;
            this.SizeChanged += TradingControl_SizeChanged;

            this.splitContainer.Panel1.ResumeLayout(false);
            this.splitContainer.Panel2.ResumeLayout(false);
            ((ISupportInitialize)this.splitContainer).EndInit();
            this.splitContainer.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }

}
