/*
 * Hosts a MultiChart in a PictureBox: frames are rendered into an offscreen bitmap and OnPaint
 * only copies the latest finished one to the screen. Rendering runs inline, or on a background
 * task when multithreaded drawing is enabled or the measured frame rate drops below 7. Mouse
 * events are forwarded to MultiChart, and the cursor it returns is applied. The horizontal scroll
 * bar is inverted into MultiChart.HorizontalScroll as Maximum - Value - LargeChange, so the
 * rightmost bar position maps to 0. MultiChart.Scrolled maps back the other way. Buffer and
 * OldBuffers are shared between threads and are only swapped under lock(this).
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Windows.Forms;
using EvlaLia.Analysis.Calculators;
using EvlaLia.Data.Quotes;
using EvlaLia.Data.Simulations.Accounts;
using EvlaLia.Threads;
using EvlaLia.Windows.Charts.Experts;
using EvlaLia.Windows.Charts.Indicators;
using MetroFramework.Controls;
using Application = System.Windows.Forms.Application;

namespace EvlaLia.Windows.Charts
{
    public class ChartControl : PictureBox
    {
        public readonly MultiChart MultiChart;
        readonly MetroScrollBar HorizontalScrollBar;
        /// <summary>
        /// Set while a frame renders, so OnPaint does not start a second render. It is volatile
        /// because a background task may read and write it.
        /// </summary>
        volatile bool IsDrawing = false;
        /// <summary>
        /// Bitmaps handed back for reuse. Each DrawToBuffer dequeues at most one and enqueues the
        /// buffer it replaces.
        /// </summary>
        readonly Queue<Bitmap> OldBuffers = new Queue<Bitmap>();
        /// <summary>
        /// Recent render times in milliseconds. FPS is derived from this value.
        /// </summary>
        readonly MovingAverage AverageSpeed = new MovingAverage(10);

        public ChartControl(MultiChart multiChart)
        {
            MultiChart = multiChart;
            MultiChart.Updated += OnUpdated;
            MouseMove += OnMouseMove;
            MouseDown += OnMouseDown;
            MouseUp += OnMouseUp;
            MouseWheel += Chart_MouseWheel;
            MouseDoubleClick += OnMouseDoubleClick;
            HorizontalScrollBar = new MetroScrollBar {
                 Orientation = MetroScrollOrientation.Horizontal,
                 Theme = Program.Settings.DayOrNightStyle ? MetroFramework.MetroThemeStyle.Light : MetroFramework.MetroThemeStyle.Dark,
                 Dock = DockStyle.Bottom,
                 Height = 16,
                 Minimum = 0,
                 Maximum = 10000,
                 Value = 10000
             };
            // Widens the range by one page so that Value can sit a full LargeChange past the old
            // maximum. At that position the computed scroll is negative and is clamped to 0.
            HorizontalScrollBar.Maximum += HorizontalScrollBar.LargeChange;
            HorizontalScrollBar.Value += HorizontalScrollBar.LargeChange;
            HorizontalScrollBar.ValueChanged += OnHorizontalScroll;
            Controls.Add(HorizontalScrollBar);
            Resize += OnResize;
            MultiChart.Scrolled += OnScrolled;
        }

        public event EventHandler Updated;
        void OnUpdated(object sender, EventArgs eventArgs)
        {
            if (Updated != null)
                Updated(this, new EventArgs());
            Invalidate();
        }

        protected override void Dispose(bool disposing)
        {
            // The control owns the MultiChart and disposes it with itself.
            MultiChart.Dispose();
            base.Dispose(disposing);
        }

        public Chart Add(Chart chart)
        {
            chart.MultiChart = MultiChart;
            MultiChart.Charts.Add(chart);
            return chart;
        }

        public Chart MainChart => MultiChart.FirstChart;

        public Bitmap Buffer { get; set; }
        protected override void OnPaint(PaintEventArgs pe)
        {
            // The chart area excludes the docked scroll bar at the bottom.
            var height = Height - HorizontalScrollBar.Height;
            var width = Width;
            MultiChart.OnResize(new Rectangle(0, 0, width, height));
            // For example, with Value at Maximum the result is -LargeChange, which is clamped to
            // 0.
            MultiChart.HorizontalScroll = Math.Max(HorizontalScrollBar.Maximum - HorizontalScrollBar.Value - HorizontalScrollBar.LargeChange, 0);
            if (!IsDrawing)
            {
                if (Program.Settings.MultiThreadedDrawing || FPS < 7)
                {
                    Background.Run(() => {
                        // Re-checked inside the task because several paints can queue tasks before
                        // the first one sets IsDrawing.
                        if (IsDrawing)
                            return;
                        DrawToBuffer();
                    }, e => { });
                }
                else
                {
                    DrawToBuffer();
                }
            }
            if (Buffer != null)
            {
                lock (this)
                {
                    // While quotes for the main timeframe are importing, only the background
                    // colour is shown, not a stale frame.
                    if (MultiChart.Ticker.GetImportingProgress(MultiChart.FirstChart.Type.Timeframe) is object)
                    {
                        pe.Graphics.Clear(MultiChart.Settings.Colors.BackgroundColor);
                        return;
                    }
                    pe.Graphics.DrawImageUnscaled(Buffer, 0, 0);
                }
            }
        }

        /// <summary>
        /// Renders a frame into a recycled or new bitmap and publishes it as Buffer. The previous
        /// Buffer goes into OldBuffers for the next call.
        /// </summary>
        public void DrawToBuffer()
        {
            IsDrawing = true;
            try {
                var size = new Size(Math.Max(1, Width), Math.Max(1, Height));
                Bitmap buffer;
                lock (this) {
                    // The null queued by the first swap comes back here as null and is replaced
                    // with a new bitmap by the line below.
                    buffer = OldBuffers.Count > 0 ? OldBuffers.Dequeue() : null;
                    // A bitmap from before a resize is disposed instead of reused.
                    if (buffer != null && buffer.Size != size) {
                        buffer.Dispose();
                        buffer = null;
                    }
                    buffer = buffer ?? new Bitmap(size.Width, size.Height, PixelFormat.Format32bppPArgb);
                }
                var newBitmap = Bitmap(buffer);
                lock (this) {
                    // The outgoing frame is not disposed, only queued, because OnPaint may still
                    // hold it under the same lock.
                    OldBuffers.Enqueue(Buffer);
                    Buffer = newBitmap;
                }
            }
            finally
            {
                IsDrawing = false;
            }
        }
        /// <summary>
        /// Converts the average render time to frames per second; for example, 125 ms gives 8 fps.
        /// An average of 0 reports 1 fps.
        /// </summary>
        private double FPS => AverageSpeed.Output == 0 ? 1 : 1000d / AverageSpeed.Output; 
        /// <summary>
        /// Renders the whole chart into the given bitmap, or into a new one sized to the control,
        /// and records how long it took. DrawToBuffer uses it, and it can also be called directly
        /// for a snapshot.
        /// </summary>
        public Bitmap Bitmap(Bitmap buffer = null)
        {
            var size = new Size(Math.Max(1, Width), Math.Max(1, Height));
            buffer = buffer ?? new Bitmap(size.Width, size.Height, PixelFormat.Format32bppPArgb);
            var stopwatch = new System.Diagnostics.Stopwatch();
            stopwatch.Start();
            using (var controlsGraphics = Graphics.FromImage(buffer))
            {
                controlsGraphics.Clear(MultiChart.Settings.Colors.BackgroundColor);
                controlsGraphics.PageUnit = GraphicsUnit.Pixel;
                controlsGraphics.CompositingQuality = CompositingQuality.HighSpeed;
                controlsGraphics.SmoothingMode = SmoothingMode.HighSpeed;
                controlsGraphics.CompositingMode = CompositingMode.SourceOver;
                controlsGraphics.PixelOffsetMode = PixelOffsetMode.HighSpeed;
                controlsGraphics.InterpolationMode = InterpolationMode.NearestNeighbor;
                // The scale is relative to 96 DPI; for example, a 144 DPI surface gives 1.5.
                MultiChart.Scale = Math.Max(controlsGraphics.DpiX, controlsGraphics.DpiY) / 96f;
                if (MultiChart.Ticker.GetImportingProgress(MultiChart.FirstChart.Type.Timeframe) is object)
                {
                    controlsGraphics.Clear(MultiChart.Settings.Colors.BackgroundColor);
                }
                else
                {
                    using (var gdi = new GDI(controlsGraphics, MultiChart.Settings))
                    {
                        var prevTime = MultiChart.RightBarDateTime;
                        MultiChart.PrepareDraw(gdi);
                        // If preparing moved the rightmost bar, the hover state is recomputed on
                        // the UI thread with the last mouse point. The draw is then prepared again
                        // so it reflects that state.
                        if (MultiChart.RightBarDateTime != prevTime)
                        {
                            this.SafeInvoke(form => {
                                MultiChart.OnMouseMove(MultiChart.MousePoint, MultiChart.Keys);
                            });
                            MultiChart.PrepareDraw(gdi);
                        }
                        MultiChart.DrawBackground(gdi);
                        MultiChart.Draw(gdi);
                        if (Program.Settings.ShowFPS)
                        {
                            var str = FPS.ToString("0.0") + " fps";
                            var size1 = gdi.MeasureString(str, MultiChart.Settings.ChartFont, true);
                            // Drawn in the bottom-right corner of the chart rectangle.
                            controlsGraphics.DrawString(str, MultiChart.Settings.ChartFont, gdi.SolidBrush(MultiChart.Settings.Colors.GridTextColor), MultiChart.Rect.Width - size1.Width, MultiChart.Rect.Height - size1.Height);
                        }
                    }
                }
            }
            stopwatch.Stop();
            AverageSpeed.Add(stopwatch.ElapsedMilliseconds);
            return buffer;
        }

        void OnResize(object sender, EventArgs e) {
            Invalidate();
        }

        public void Reset()
        {
            // Value at Maximum makes the computed scroll 0, so the latest bars are shown.
            HorizontalScrollBar.Value = HorizontalScrollBar.Maximum;
        }

        void OnHorizontalScroll(object sender, int newValue)
        {
            OnUpdated(this, new EventArgs());
        }

        public void OnMouseMove(object sender, MouseEventArgs e)
        {
            var cursor = MultiChart.OnMouseMove(e.Location, ModifierKeys) ?? Cursors.Default;
            Cursor = cursor;
            Cursor.Current = cursor;
            // Passing true also invalidates child controls such as the scroll bar.
            Invalidate(true);
        }

        void OnMouseDown(object sender, MouseEventArgs e)
        {
            // Under Mono the wheel goes to the focused control, not to the one under the mouse.
            if (Common.Win.IsMono) Focus();
            // Right and middle buttons still take focus on Mono but are not forwarded to the
            // chart.
            if (e.Button == MouseButtons.Right || e.Button == MouseButtons.Middle)
                return;
            var cursor = MultiChart.OnMouseDown(e.Location, ModifierKeys) ?? Cursors.Default;
            Cursor = cursor;
            Cursor.Current = cursor;
            Invalidate();
        }

        void OnMouseUp(object sender, MouseEventArgs e)
        {
            var cursor = MultiChart.OnMouseUp(e.Location, ModifierKeys) ?? Cursors.Default;
            Cursor = cursor;
            Cursor.Current = cursor;
            Invalidate();
        }

        void OnMouseDoubleClick(object sender, MouseEventArgs e)
        {
            var cursor = MultiChart.OnMouseDoubleClick(e.Location, ModifierKeys) ?? Cursors.Default;
            Cursor = cursor;
            Cursor.Current = cursor;
            Invalidate();
        }

        void Chart_MouseWheel(object sender, MouseEventArgs e)
        {
            // Program.SDI decides from the wheel event and modifier keys which action applies. Any
            // other result does nothing here.
            switch (Program.SDI.OnMouseWheel(e, ModifierKeys, MultiChart.Ticker, MultiChart.Timeframe)) {
                case Settings.WheelActions.ChartScroll:
                    // Half the wheel delta in scroll units; for example, one notch of 120 moves
                    // Value by 60, and the result is clamped to the bar's range.
                    var newValue = HorizontalScrollBar.Value + e.Delta / 2;
                    if (newValue > HorizontalScrollBar.Maximum) newValue = HorizontalScrollBar.Maximum;
                    if (newValue < HorizontalScrollBar.Minimum) newValue = HorizontalScrollBar.Minimum;
                    HorizontalScrollBar.Value = newValue;
                    Invalidate();
                    break;
                case Settings.WheelActions.HorizontalZoom:
                    // The step is proportional to the allowed zoom range. For example, min 1, max
                    // 50 and speed 100 turn a delta of 120 into 120 × 49 × 100 / 100000 = 5.88.
                    var newZoom = MultiChart.Settings.HorizontalZoom + e.Delta * (Program.Settings.MaxHorizontalZoom - Program.Settings.MinHorizontalZoom) * Program.Settings.HorizontalZoomSpeed / 100000d;
                    newZoom = Math.Max(Program.Settings.MinHorizontalZoom, Math.Min(Program.Settings.MaxHorizontalZoom, newZoom));
                    MultiChart.Settings.HorizontalZoom = newZoom;
                    Invalidate();
                    break;
                case Settings.WheelActions.VerticalZoom:
                    var Speed = Program.Settings.VerticalZoomSpeed / 10000d;
                    // Above 1 the step scales with the range up to the maximum, and below 1 with
                    // the range down to the minimum. For example, max 10 and speed setting 10 give
                    // a step of 120 × 9 × 0.001 = 1.08 for one notch.
                    var verticalZoomChange = MultiChart.FirstChart.VerticalZoom >= 1
                                                 ? MultiChart.FirstChart.VerticalZoom + e.Delta * (Program.Settings.MaxVerticalZoom - 1) * Speed
                                                 : MultiChart.FirstChart.VerticalZoom + e.Delta * (1 - Program.Settings.MinVerticalZoom) * Speed;
                    verticalZoomChange = Math.Max(Program.Settings.MinVerticalZoom, Math.Min(Program.Settings.MaxVerticalZoom, verticalZoomChange));
                    MultiChart.FirstChart.VerticalZoom = verticalZoomChange;
                    Invalidate();
                    break;
            }
        }

        /// <summary>
        /// May be raised off the UI thread, so the scroll bar is updated through SafeInvoke. It
        /// applies the inverse of the mapping in OnPaint.
        /// </summary>
        void OnScrolled(object sender, EventArgs<int> eventArgs)
        {
            this.SafeInvoke(control => {
                HorizontalScrollBar.Value = HorizontalScrollBar.Maximum - eventArgs.Value - HorizontalScrollBar.LargeChange;
            });
        }

        public IEnumerable<Indicator> Indicators => MultiChart.Indicators;

        public IEnumerable<Expert> Experts => MultiChart.Experts;

        /// <summary>
        /// Scrolls one scroll-bar unit at a time until the order's open time, or its creation time
        /// if it never opened, crosses the centre of the visible range. Each step refreshes
        /// MultiChart and every chart so the next centre is measured on the new layout.
        /// </summary>
        public void ShowOrder(Order order)
        {
            var t = order.WasOpen ? order.Opened : order.Created;
            // The centre is the midpoint of the binary forms of the rightmost and leftmost visible
            // bar times.
            var center = DateTime.FromBinary((MultiChart.RightBarDateTime.ToBinary() + MultiChart.LeftVisibleBarDateTime.ToBinary()) / 2);
            if (t == center) return;
            // If t is null, every lifted comparison is false, so the else loop runs until Value
            // reaches Maximum. A time before the first bar stops at Minimum.
            if (t < center)
                while (true) {
                    center = DateTime.FromBinary((MultiChart.RightBarDateTime.ToBinary() + MultiChart.LeftVisibleBarDateTime.ToBinary()) / 2);
                    if (t > center || HorizontalScrollBar.Value <= HorizontalScrollBar.Minimum) break;
                    // Lowering Value raises MultiChart.HorizontalScroll.
                    HorizontalScrollBar.Value--;
                    MultiChart.HorizontalScroll = Math.Max(HorizontalScrollBar.Maximum - HorizontalScrollBar.Value - HorizontalScrollBar.LargeChange, 0);
                    MultiChart.Update();
                    foreach (var chart in MultiChart.Charts) {
                        chart.PrepareDraw();
                    }
                }
            else
                while (true) {
                    center = DateTime.FromBinary((MultiChart.RightBarDateTime.ToBinary() + MultiChart.LeftVisibleBarDateTime.ToBinary()) / 2);
                    if (t < center || HorizontalScrollBar.Value >= HorizontalScrollBar.Maximum) break;
                    HorizontalScrollBar.Value++;
                    MultiChart.HorizontalScroll = Math.Max(HorizontalScrollBar.Maximum - HorizontalScrollBar.Value - HorizontalScrollBar.LargeChange, 0);
                    MultiChart.Update();
                    foreach (var chart in MultiChart.Charts) {
                        chart.PrepareDraw();
                    }
                }
        }
    }
}
