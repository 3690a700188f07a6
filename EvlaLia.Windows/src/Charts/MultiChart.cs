/*
 * Lays out and draws a vertical stack of price charts that share one horizontal time axis, and
 * routes mouse input to the charts, drawing tools, indicators and experts on them. Each frame,
 * PrepareDraw must run before Draw. It recomputes the margins and the client area, picks the
 * current time and clears the two coordinate caches. Horizontal positions come from RightBarX,
 * counting bars leftward in steps of BarDistance from the anchor DateTimes[0]. The bar cache turns
 * those bar counts into dates and back. The first chart's type and timeframe choose the bar cache,
 * so most members need at least one chart.
 */
#region

using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using EvlaLia.Collections;
using EvlaLia.Data.Quotes;
using EvlaLia.Data.Quotes.Bars;
using EvlaLia.Data.Quotes.Ticks;
using EvlaLia.Data.Quotes.Timeframes;
using EvlaLia.Data.Simulations;
using EvlaLia.Windows.Charts.Cache;
using EvlaLia.Windows.Charts.DrawingTools;
using EvlaLia.Windows.Charts.DrawingTools.UndoRedo;
using EvlaLia.Windows.Charts.Experts;
using EvlaLia.Windows.Charts.Helpers;
using EvlaLia.Windows.Charts.Indicators;
using EvlaLia.Windows.Charts.Primitives;
using EvlaLia.Windows.Charts.Types;

#endregion

namespace EvlaLia.Windows.Charts
{

    public class MultiChart : IDisposable, IEnumerable<Chart>
    {

        /// <summary>
        ///     Used to signify that -1 is invalid and not a valid x value
        /// </summary>
        public const int InvalidX = -1;

        /// <summary>
        /// Read once when the type is first initialised. Without a Simulation, PrepareDraw uses
        /// this fixed value for DateTime on every frame.
        /// </summary>
        private static readonly DateTime Now = DateTime.Now;

        /// <summary>
        /// Ordered top to bottom. Index 0 is the main chart: its type picks the timeframe, bars and
        /// bar cache, and OnResize gives it the leftover height.
        /// </summary>
        public ThreadSafeList<Chart> Charts = new ThreadSafeList<Chart>();

        /// <summary>
        /// The drawable area inside the margins, rebuilt by PrepareDraw from Rect. The X/Y helpers
        /// below convert between this area's local coordinates and surface coordinates.
        /// </summary>
        public Rectangle ClientRect = new Rectangle(0, 0, 100, 100);
        /// <summary>
        /// Element 0 is the anchor date for every date-to-x mapping. The last element is what
        /// LeftBarDateTime reports.
        /// </summary>
        public UniqueList<DateTime> DateTimes = new UniqueList<DateTime>();

        /// <summary>
        /// Maps dates to local x. It is filled lazily by DateTimeToX and by the cache pass in
        /// XToDateTime, and emptied in PrepareDraw because the mapping depends on layout and
        /// scroll.
        /// </summary>
        private readonly CacheDictionary<DateTime, int> DateTimeToXCache =
            new CacheDictionary<DateTime, int>(10000);

        public Bar[] Bars = new Bar[0];
        private int _horizontalScroll;
        private DrawingTool _activeDrawingTool;

        public readonly ThreadSafeList<DrawingTool> TempDrawingTools =
            new ThreadSafeList<DrawingTool>();

        private readonly ThreadSafeList<Primitive> Primitives = new ThreadSafeList<Primitive>();

        /// <summary>
        /// The reverse of DateTimeToXCache, holding nullable dates so that a failed lookup is
        /// cached as null. It is also cleared in PrepareDraw.
        /// </summary>
        private readonly CacheDictionary<int, DateTime?> XToDateTimeCache =
            new CacheDictionary<int, DateTime?>(10000);

        /// <summary>
        /// The whole area assigned to this multi-chart, set by OnResize. ClientRect is derived from
        /// it.
        /// </summary>
        public Rectangle Rect;

        public int RightMargin;
        public int BottomMargin;
        private float _scale;
        public Ticker Ticker;
        public Timeframe Timeframe;
        public DateTime DateTime;

        /// <summary>
        /// Clamped to at least 1. Setting it also rescales the pixel tolerance for grabbing chart
        /// dividers; for example, scale 1.5 with MouseSensitivity 4 gives 6 px.
        /// </summary>
        public float Scale
        {
            get => _scale;
            set
            {
                _scale = Math.Max(1, value);
                if(Settings != null)
                    ScaledMouseSensitivity = (int)(_scale * Settings.MouseSensitivity);
            }
        }

        public ChartSettings Settings = new ChartSettings();
        public Point MousePoint;
        public Keys Keys;
        public int ScaledMouseSensitivity = 1;

        /// <summary>
        ///     Which drawing tool is currently being used.
        /// </summary>
        private int SelectedDrawingToolIndex;

        /// <summary>
        /// Index of the divider being dragged, meaning the boundary above Charts[index]. Zero means
        /// no drag, since divider indexes start at 1.
        /// </summary>
        private int ResizingChartIndex;

        public Simulation Simulation { get; set; }


        /// <summary>
        /// Keyed by ticker plus the first chart's timeframe and type, so it follows the first chart
        /// whenever that chart's type changes.
        /// </summary>
        public BarCache BarCache => Program.BarCaches[Ticker, FirstChart.Type.Timeframe, FirstChart.Type];

        public BarCache GetBarCache(Ticker ticker, Timeframe timeframe, ChartType chartType)
        {
            return Program.BarCaches[ticker, timeframe, chartType];
        }


        /// <summary>
        ///     How many source bars should we include to calculate this section?
        /// </summary>
        /// <remarks>
        ///     Where X is how many bars there are ot the right side of the screen, so 2*X would be the range of the visible
        ///     indicator.
        /// </remarks>
        public int SourceBarCount
        {
            // Twice the visible bar count plus the largest indicator warm-up. For example,
            // PointCount 99 and a largest MinBarCount of 50 give 198 + 50 = 248 bars.
            get
            {
                var indicators = Charts.SelectMany(x => x.Indicators).ToArray();
                return (PointCount * 2) + (indicators.Length > 0 ? indicators.Max(x => x.MinBarCount) : 0);
            }
        }

        public int HorizontalScroll
        {
            get => _horizontalScroll;
            // A positive scroll moves the view into history, so Shift is reset to 0. This stops
            // RightBarX from reserving empty space for future bars.
            set
            {
                _horizontalScroll = value;

                if(value > 0)
                    Settings.Shift = 0;
            }
        }

        public event EventHandler<EventArgs<int>> Scrolled;

        public void OnScroll(int size)
        {
            Scrolled?.Invoke(this, new EventArgs<int>(size));
        }

        public DateTime LeftBarDateTime
        {
            get
            {
                lock(DateTimes)
                    return DateTimes.Count == 0 ? DateTime.MinValue : DateTimes[DateTimes.Count - 1];
            }
        }

        /// <summary>
        ///     What is the date time of the bar at the left side of the chart?
        /// </summary>
        public DateTime LeftVisibleBarDateTime
        {
            // Returns the date PointCount entries into DateTimes. When fewer entries exist than
            // visible slots, it falls back to the last one.
            get
            {
                lock(DateTimes)
                    return DateTimes.Count == 0 ? DateTime.MinValue : PointCount >= DateTimes.Count
                        ? DateTimes[DateTimes.Count - 1]
                        : DateTimes[PointCount];
            }
        }

        /// <summary>
        ///     The date time of the bar at the right side of the chart, also factoring in the horizontal scroll
        /// </summary>
        public DateTime RightBarDateTime
        {
            // Snaps the current time to the start of its bar in the first chart's timeframe. When
            // scrolled back, it offsets that many bars. A failed offset yields DateTime.MinValue
            // rather than null.
            get
            {
                var date = FirstChart.Type.Timeframe.Reset(Ticker, DateTime);

                // Skip future dates
                if(HorizontalScroll > 0)
                    return BarCache.Offset(date, -HorizontalScroll) ?? DateTime.MinValue;

                return date;
            }
        }

        /// <summary>
        /// Visible bar slots minus one. For example, width 800 with BarWidth 6 and BarSpacing 2
        /// gives 800 / 8 - 1 = 99.
        /// </summary>
        public int PointCount =>
            (ClientRect.Width / (Settings.BarWidth + Settings.BarSpacing)) - 1;

        public int ScreenToX(int screen)
        {
            return screen - ClientRect.Left;
        }

        public int XToScreen(int X)
        {
            return X + ClientRect.Left;
        }

        public Point PointToScreen(Point point)
        {
            return new Point(XToScreen(point.X), YToScreen(point.Y));
        }

        public Rectangle RectangleToScreen(Rectangle rectangle)
        {
            return new Rectangle(XToScreen(rectangle.Left), YToScreen(rectangle.Top), rectangle.Width, rectangle.Height);
        }

        public int ScreenToY(int screen)
        {
            return screen - ClientRect.Top;
        }

        public int YToScreen(int y)
        {
            return y + ClientRect.Top;
        }

        public string DateTimeToString(DateTime dateTime)
        {
            return dateTime.ToString("yyyy-MM-dd HH:mm");
        }

        /// <summary>
        /// X of the anchor bar's centre: the right edge minus half a bar, minus Shift whole bars.
        /// For example, Right 900, BarDistance 8 and Shift 3 give 900 - 4 - 24 = 872.
        /// </summary>
        public int RightBarX => ClientRect.Right - (BarDistance / 2) - (Settings.Shift * BarDistance);

        public int BarDistance => Settings.BarSpacing + Settings.BarWidth;

        /// <summary>
        /// On the first call after PrepareDraw, one pass over every column of Rect fills both
        /// caches from a single bar-cache query. Columns still missing afterwards fall back to
        /// _XToDateTime one at a time, and the result is cached even when it is null.
        /// </summary>
        public DateTime? XToDateTime(int x)
        {
            if(XToDateTimeCache.Count == 0)
            {
                lock(DateTimes)
                {
                    if(DateTimes.Count == 0)
                        return null;
                }

                try
                {
                    DateTime time;
                    lock(DateTimes)
                        time = DateTimes[0];

                    var dateTimes = BarCache.GetDateTimesTo(time, SourceBarCount).ToArray();
                    // Bar index is counted leftward from the anchor. With RightBarX 872 and
                    // BarDistance 8, column 860 gives -((-12 - 4) / 8) = 2. Index 0 and columns to
                    // its right are skipped here and resolved by _XToDateTime.
                    for(var xx = Rect.Left; xx <= Rect.Right; xx++)
                    {
                        var index = -(((xx - RightBarX) - (BarDistance / 2)) / BarDistance);
                        if(index <= 0 || index >= dateTimes.Length)
                            continue;

                        // Only exact bar centres get a reverse entry. For example, column 864
                        // gives -8 % 8 == 0 and maps dates[1] to 864, the same value
                        // BarNumberToX(1) returns.
                        if(((xx - RightBarX) % BarDistance) == 0)
                            DateTimeToXCache[dateTimes[index]] = xx;

                        XToDateTimeCache[xx] = dateTimes[index];
                    }
                }
                catch(Exception)
                {
                }
            }

            if(!XToDateTimeCache.TryGetValue(x, out var result))
                result = XToDateTimeCache[x] = _XToDateTime(x);

            return result;
        }

        /// <summary>
        /// Converts a column into a signed bar offset from DateTimes[0], where left is negative,
        /// unlike BarNumberToX. Integer division truncates toward zero, so column 856 gives (-16 -
        /// 4) / 8 = -2. Any exception from the bar cache becomes null.
        /// </summary>
        private DateTime? _XToDateTime(int X)
        {
            DateTime time;
            lock(DateTimes)
            {
                if(DateTimes.Count == 0)
                    return null;

                time = DateTimes[0];
            }

            try
            {
                var barNumber = ((X - RightBarX) - (BarDistance / 2)) / BarDistance;
                return BarCache.Offset(time, barNumber);
            }
            catch(Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Both cache hits and misses are stored, so InvalidX results are cached as well until the
        /// next PrepareDraw.
        /// </summary>
        public int DateTimeToX(DateTime date)
        {
            if(!DateTimeToXCache.TryGetValue(date, out var result))
                result = DateTimeToXCache[date] = _DateTimeToX(date);

            return result;
        }

        /// <summary>
        ///     Where does this date land, measured from the RightBarX (today/stretched)?
        /// </summary>
        /// <param name="endDate">The date to measure to</param>
        /// <returns>The x value of the date, or InvalidX.</returns>
        private int _DateTimeToX(DateTime endDate)
        {
            try
            {
                DateTime time;
                lock(DateTimes)
                {
                    if(DateTimes.Count == 0)
                        return InvalidX;

                    time = DateTimes[0];
                }

                // The date is snapped to its bar start first, so any time inside a bar maps to
                // that bar's centre.
                endDate = FirstChart.Type.Timeframe.Reset(Ticker, endDate);

                var endIndex = BarCache.GlobalIndexOf(time);
                if(endIndex < 0)
                    return InvalidX;

                var scrollIndex = BarCache.GlobalIndexOf(endDate);
                if(scrollIndex < 0)
                    return InvalidX;

                // The difference in global indexes is the number of bars left of the anchor. For
                // example, indexes 500 and 497 give bar 3, which is 872 - 24 = 848.
                return BarNumberToX(endIndex - scrollIndex);
            }
            catch(Exception)
            {
                return InvalidX;
            }
        }

        public IEnumerable<DateTime> GetFutureDateTimes(int count)
        {
            DateTime date;
            lock(DateTimes)
            {
                if(DateTimes.Count == 0)
                    return new DateTime[0];

                date = DateTimes[0];
            }

            // Asks for one extra date so that one can be dropped if it equals RightBarDateTime,
            // which is evaluated again for each element.
            return BarCache.GetDateTimesFrom(date, count + 1).Where(x => x != RightBarDateTime);
        }

        /// <param name="barNumber">0 will be the current (date) bar, +1 is to the left, -1 is to the right</param>
        public int BarNumberToX(int barNumber)
        {
            // For example, with RightBarX 872 and BarDistance 8, bar 2 lands at 856 and bar -1 at
            // 880.
            return RightBarX - (barNumber * BarDistance);
        }

        public Bar GetBarAt(DateTime dateTime)
        {
            return (FirstChart?.Type as ChartType_Bars)?.GetBarAt(dateTime);
        }

        public void PrepareDraw(GDI gdi)
        {
            // The right and bottom margins are sized to fit a sample price label, plus 5 px of
            // padding.
            RightMargin = gdi.MeasureString("0.00000", Settings.ChartFont).Width + 5;
            BottomMargin = gdi.MeasureString("0.00000", Settings.ChartFont, false).Height + 5;

            ClientRect = new Rectangle(
                Rect.X + Settings.LeftMargin,
                Rect.Y + Settings.TopMargin,
                Rect.Width - Settings.LeftMargin - RightMargin,
                Rect.Height - Settings.TopMargin - BottomMargin);

            // Captures one time for the whole frame, so every date calculation in this draw
            // agrees.
            DateTime = Simulation != null ? Simulation.DateTime : Now;
            // The caches hold positions computed from the previous layout and time, so they must
            // be emptied before anything calls XToDateTime or DateTimeToX.
            XToDateTimeCache.Clear();
            DateTimeToXCache.Clear();

            if(FirstChart.Type is ChartType_Bars bars)
                Bars = bars.Bars;

            foreach(var date in GetFutureDateTimes(Settings.Shift))
            {
            }

            foreach(var chart in Charts)
                chart.PrepareDraw();
        }

        /// <summary>
        ///     Background key for the cache, so we don't regenerate the background Bitmap every time, we only regenerate if the
        ///     MultiChart
        ///     background has any changes in its visual appearance!
        /// </summary>
        public string BackgroundKey
        {
            get
            {
                // Joins every colour and rectangle that affects the background. Any visual change
                // produces a different key, and equal keys let a cached bitmap be reused.
                var key = "";
                key += Settings.Colors.BackgroundColor + Rect.ToString();
                foreach(var chart in Charts)
                {
                    if(Program.Settings.GradientBackgrounds)
                        key += Settings.Colors.CanvasBackgroundColor.ToString() +
                               Settings.Colors.CanvasBackgroundGradientColor + chart.Rect;
                    else
                        key += Settings.Colors.CanvasBackgroundColor.ToString() + chart.Rect;

                    key += Settings.Colors.BorderColor.ToString() + chart.Rect;
                }

                return key;
            }
        }

        public void DrawBackground(GDI gdi)
        {
            // The gradient fill is inset by 1 px so the border drawn next stays visible. With
            // gradients off, the surface colour from Clear shows through.
            gdi.Surface.Clear(Settings.Colors.BackgroundColor);
            foreach(var chart in Charts)
            {
                if(Program.Settings.GradientBackgrounds)
                    gdi.Surface.FillRectangle(
                        gdi.LinearGradientBrush(
                            new Point(chart.Rect.Left, chart.Rect.Top),
                            new Point(chart.Rect.Left, chart.Rect.Bottom),
                            Settings.Colors.CanvasBackgroundColor,
                            Settings.Colors.CanvasBackgroundGradientColor),
                        new Rectangle(chart.Rect.Left + 1, chart.Rect.Top + 1, chart.Rect.Width - 1,
                            chart.Rect.Height - 1)
                    );

                chart.DrawRectangle(gdi, gdi.BorderPen, 0, 0, chart.Rect.Width, chart.Rect.Height);
            }
        }

        public void Draw(GDI gdi)
        {
            if(Ticker == null)
                return;

            // Primitives collects only what is added through Add during this pass. They are drawn
            // after the charts and tools, so they appear above them.
            Primitives.Clear();

            // Grid lines come first so the series, drawing objects and crosshair paint over them.
            using(gdi.Surface.BeginLayer())
                DrawVerticalGrid(gdi);

            foreach(var chart in Charts)
                chart.Draw(gdi);

            foreach(var obj in DrawObjects.ToArray())
                obj.Draw(this, gdi);

            foreach(var primitive in Primitives)
                primitive.Draw(gdi);

            // The Cross cursor draws the full crosshair itself; that is why DefaultCursor hides
            // the system cursor for it. ArrowAxis draws only the axis markers.
            switch(Settings.Cursor)
            {
                case ChartSettings.CursorTypes.ArrowAxis:
                {
                    var helper = new Helper_Cross { DrawLines = false };
                    foreach(var primitive in helper.Primitives(this, gdi))
                        primitive.Draw(gdi);
                    break;
                }
                case ChartSettings.CursorTypes.Cross:
                {
                    var helper = new Helper_Cross();
                    foreach(var primitive in helper.Primitives(this, gdi))
                        primitive.Draw(gdi);
                    break;
                }
            }
        }

        private bool DrawDailySeparators
        {
            get
            {
                // Minute timeframes except monthly, matched by name prefix, plus H1 are the ones
                // that get day separators.
                if(Timeframe.Name.StartsWith("M") && !Timeframe.Name.StartsWith("MN")) return true;
                return Timeframe.Name == "H1";
            }
        }

        private bool ShouldDrawDailySeparator(DateTime time)
        {
            if(!DrawDailySeparators) return false;

            if(time == DateTime.MinValue) return false;
            // Midnight always counts. Minute timeframes of width 5 or less also mark each whole
            // hour; for example, M5 at 14:00:00 returns true. Beyond that, only simulation session
            // boundaries count.
            if(time.TimeOfDay == TimeSpan.FromSeconds(0)) return true;
            if(Timeframe.Name[0] == 'M' && Timeframe.Width <= 5 && time.Minute == 0 && time.Second == 0)
                return true;
            if(Simulation == null) return false;

            return Simulation.IsSessionBoundaries(time);
        }

        public void DrawVerticalGrid(GDI gdi)
        {
            var x = RightBarX;
            // Starts 100 px right of the first grid line so the first label has room. Each label
            // that is drawn moves this limit to its own x, which keeps labels from overlapping.
            var right = x + 100;

            // Draw vertical grid lines and date labels
            for(var index = PointCount - 1; index >= 0; index -= Settings.VerticalGridSpacing)
            {
                var time = XToDateTime(x);
                if(!time.HasValue)
                    continue;

                var scrollGrid = ShouldDrawDailySeparator(time.Value) && Settings.ShowPeriodSeparators ? gdi.DailyGridPen : gdi.GridPen;

                // A 2 px tick below the plot area marks each grid column, even when ShowGrid is
                // off.
                gdi.Surface.DrawLine(gdi.BorderPen, XToScreen(x), ClientRect.Bottom, XToScreen(x),
                    ClientRect.Bottom + 2);

                if(Settings.ShowGrid)
                    foreach(var chart in Charts)
                        chart.DrawLine(gdi, scrollGrid, x, 1, x, chart.Rect.Height);

                var measureStr = gdi.MeasureString(DateTimeToString((DateTime) time), Settings.ChartFont, false);
                // A label needs its width plus 10 px of clearance. For example, with width 80 and
                // spacing 10: 872 < 882 is drawn; 792 < 782 is skipped; 712 < 782 is drawn.
                if(x < right - measureStr.Width - 10)
                {
                    // Labels whose centred text would start within 4 px of the left edge are left
                    // out.
                    if(x - measureStr.Width / 2 > 4)
                        gdi.Surface.DrawString(DateTimeToString((DateTime) time), Settings.ChartFont,
                            gdi.SolidBrush(Settings.Colors.GridTextColor),
                            new Point(XToScreen(x - measureStr.Width / 2), ClientRect.Bottom + 3));

                    right = x;
                }

                x -= BarDistance * Settings.VerticalGridSpacing;
            }

            // Draw sessions and daily separators
            if(Settings.ShowPeriodSeparators)
            {
                // A second pass, bar by bar rather than grid step by grid step, so separators fall
                // on every qualifying bar and not only on grid lines.
                x = RightBarX;
                for(var index = PointCount - 1; index >= 0; index--)
                {
                    var time = XToDateTime(x);
                    if(time != null && ShouldDrawDailySeparator(time.Value))
                        foreach(var chart in Charts)
                            chart.DrawLine(gdi, gdi.DailyGridPen, x, 0, x, chart.Rect.Height);

                    x -= BarDistance;
                }
            }
        }

        public void DrawLine(GDI gdi, Pen pen, int x1, int y1, int x2, int y2)
        {
            // Lines with a y far above the area are dropped, so very large off-screen coordinates
            // are never handed to the surface.
            if(y1 < -100000 || y2 < -100000)
                return;

            gdi.Surface.DrawLine(pen, XToScreen(x1), YToScreen(y1), XToScreen(x2), YToScreen(y2));
        }

        public void FillRectangle(GDI gdi, Brush brush, int x1, int y1, int x2, int y2)
        {
            // Both corners are inclusive, hence the +1. For example, x1 = x2 = 10 fills one pixel
            // column.
            gdi.Surface.FillRectangle(brush,
                new Rectangle(XToScreen(x1), YToScreen(y1), XToScreen(x2) - XToScreen(x1) + 1,
                    YToScreen(y2) - YToScreen(y1) + 1));
        }

        public Cursor OnMouseDown(Point point, Keys keys)
        {
            MousePoint = point;
            Keys = keys;
            // A non-zero index here arms divider dragging, which OnMouseMove carries out through
            // TryResize.
            ResizingChartIndex = ResizingHitTest(point);
            Cursor result = null;

            // Every mouse object receives the event, and the last non-null cursor wins.
            foreach(var mouseObject in MouseObjects.ToArray())
                result = mouseObject.OnMouseDown(this) ?? result;

            var selectedDrawingTools = SelectedDrawingTools.ToArray();
            if(selectedDrawingTools.Length == 0)
                return result ?? DefaultCursor;

            // Repeated clicks cycle through the tools that are currently selected. For example,
            // with 3 selected, the index goes 0, 1, 2 and then wraps back to 0.
            if(SelectedDrawingToolIndex >= selectedDrawingTools.Length)
                SelectedDrawingToolIndex = 0;

            var selected = selectedDrawingTools[SelectedDrawingToolIndex];
            SelectedDrawingToolIndex++;

            // Every other selected or moving tool is returned to Saved, leaving only the one
            // picked this click active.
            if(DrawingTools != null)
                foreach(var tool in DrawingTools.Where(x => x != selected))
                    if(tool.GetContext(this).Mode == DrawingTool.Modes.Selected ||
                       tool.GetContext(this).Mode == DrawingTool.Modes.Moving)
                        tool.GetContext(this).Mode = DrawingTool.Modes.Saved;

            selected.GetContext(this).RaiseUpdated();
            return result ?? DefaultCursor;
        }

        public Cursor OnMouseMove(Point point, Keys keys)
        {
            MousePoint = point;
            Keys = keys;

            // While a divider drag is armed, the move resizes the two neighbouring charts, and
            // other mouse objects do not get this move.
            if(TryResize(point))
                return Cursors.HSplit;

            // Hovering over a divider shows the split cursor without starting a drag; dragging
            // needs OnMouseDown.
            if(ResizingHitTest(point) > 0)
                return Cursors.HSplit;

            Cursor result = null;
            foreach(var mouseObject in MouseObjects.ToArray())
                result = mouseObject.OnMouseMove(this) ?? result;

            if(SelectedDrawingTool != null)
                SelectedDrawingTool.GetContext(this).RaiseUpdated();

            return result ?? DefaultCursor;
        }

        public Cursor OnMouseUp(Point point, Keys keys)
        {
            MousePoint = point;
            Keys = keys;
            // Releasing the button ends any divider drag.
            ResizingChartIndex = 0;
            Cursor result = null;

            foreach(var mouseObject in MouseObjects.ToArray()) result = mouseObject.OnMouseUp(this) ?? result;

            return result ?? DefaultCursor;
        }

        public Cursor OnMouseDoubleClick(Point point, Keys keys)
        {
            MousePoint = point;
            Keys = keys;
            ResizingChartIndex = 0;
            Cursor result = null;
            foreach(var mouseObject in MouseObjects.ToArray()) result = mouseObject.OnMouseDoubleClick(this) ?? result;

            return result ?? DefaultCursor;
        }

        /// <summary>
        /// Strict bounds: points on the client edges count as outside.
        /// </summary>
        public bool ClientHitTest(int x, int y)
        {
            if(x <= ClientRect.Left) return false;
            if(x >= ClientRect.Right) return false;
            if(y <= ClientRect.Top) return false;
            if(y >= ClientRect.Bottom) return false;
            return true;
        }

        public bool ClientHitTest(Point point)
        {
            return ClientHitTest(point.X, point.Y);
        }

        private Cursor DefaultCursor
        {
            get
            {
                // Null leaves the cursor the control already uses. Cross hides it because Draw
                // paints a crosshair.
                switch(Settings.Cursor)
                {
                    case ChartSettings.CursorTypes.Arrow:
                        break;
                    case ChartSettings.CursorTypes.Cross:
                        return GDI.NoCursor;
                    case ChartSettings.CursorTypes.ArrowAxis:
                        break;
                }

                return null;
            }
        }

        public Chart GetChart(int index)
        {
            // Out-of-range indexes return null instead of throwing, so FirstChart and LastChart
            // are null when there are no charts.
            if(index < 0) return null;
            if(index >= Charts.Count) return null;
            return Charts[index];
        }

        public Chart GetChart(string name)
        {
            return Charts.FirstOrDefault(x => x.Name == name);
        }

        public Chart GetChart(Point point)
        {
            return Charts.FirstOrDefault(x => x.HitTest(point));
        }

        public Chart FirstChart => GetChart(0);

        public Chart LastChart => GetChart(Charts.Count - 1);

        public Tick[] Ticks
        {
            get
            {
                var chart = FirstChart;
                if(chart == null)
                    return new Tick[0];

                // Only bar-type charts carry ticks; any other chart type gives an empty array.
                if(!(chart.Type is ChartType_Bars types))
                    return new Tick[0];

                return types.Ticks;
            }
        }

        public IEnumerator<Chart> GetEnumerator()
        {
            return Charts.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        private Chart RibbonChart => Charts[0];

        public int Height
        {
            get
            {
                // Top margin, plus each chart's height and spacing, minus the one spacing the last
                // chart does not need, plus the bottom margin. For example, charts of 300 and 100
                // with top 10, spacing 5 and bottom 20 give 435.
                var height = Settings.TopMargin;
                foreach(var chart in Charts) height += chart.Rect.Height + Settings.ChartSpacing;

                height -= Settings.ChartSpacing;
                height += BottomMargin;
                return height;
            }
        }

        /// <summary>
        /// Uses ClientRect as last computed by PrepareDraw, not one rebuilt from rect.
        /// </summary>
        public void OnResize(Rectangle rect)
        {
            Rect = rect;
            var height = ClientRect.Height;
            // Lower charts keep their heights, clamped to the minimum. The first chart takes
            // whatever height is left, but never less than the minimum.
            foreach(var chart in Charts.Skip(1))
            {
                chart.Rect.Height = Math.Max(chart.Rect.Height, Settings.MinChartHeight);
                height -= chart.Rect.Height + Settings.ChartSpacing;
            }

            RibbonChart.Rect.Height = Math.Max(Settings.MinChartHeight, height);
            var y = ClientRect.Top;
            foreach(var chart in Charts)
            {
                chart.Rect.Y = y;
                chart.Rect.X = ClientRect.X;
                chart.Rect.Width = ClientRect.Width;
                y += chart.Rect.Height + Settings.ChartSpacing;
            }

            // When the stack is taller than the area, the first lower chart above the minimum is
            // shrunk by the excess, and the layout is redone recursively.
            if(Rect.Height < Height)
                foreach(var chart in Charts.Skip(1))
                    if(chart.Rect.Height > Settings.MinChartHeight)
                    {
                        chart.Rect.Height = Math.Max(Settings.MinChartHeight,
                            chart.Rect.Height - (Height - Rect.Height));
                        OnResize(rect);
                        return;
                    }
        }

        private int ResizingHitTest(Point mousePoint)
        {
            // Only the gaps between neighbouring charts count. An index i means the boundary
            // between Charts[i-1] and Charts[i], widened by ScaledMouseSensitivity on each side.
            if(mousePoint.X < ClientRect.Left) return 0;
            if(mousePoint.X > ClientRect.Width) return 0;
            for(var index = 1; index < Charts.Count; index++)
            {
                var chart1 = Charts[index - 1];
                var chart2 = Charts[index];
                if(mousePoint.Y >= chart1.Rect.Bottom - ScaledMouseSensitivity &&
                   mousePoint.Y <= chart2.Rect.Top + ScaledMouseSensitivity)
                    return index;
            }

            return 0;
        }

        private bool TryResize(Point mousePoint)
        {
            if(ResizingChartIndex <= 0) return false;
            var chart1 = Charts[ResizingChartIndex - 1];
            var chart2 = Charts[ResizingChartIndex];
            // Moves the shared boundary to the mouse; their total height stays the same. For
            // example, bottom 300 and mouse Y 320 give +20 to the upper chart and -20 to the
            // lower. The move is refused if either chart would drop below the minimum.
            var mod = mousePoint.Y - chart1.Rect.Bottom;
            var height1 = chart1.Rect.Height + mod;
            var height2 = chart2.Rect.Height - mod;
            if(height1 < Settings.MinChartHeight) return false;
            if(height2 < Settings.MinChartHeight) return false;

            chart1.Rect.Height = height1;
            chart2.Rect.Height = height2;
            return true;
        }

        /// <summary>
        /// Yields in drawing order: chart helpers, saved tools for the current timeframe, temporary
        /// tools, then the tool being drawn, so the last ones paint on top.
        /// </summary>
        public IEnumerable<ChartObject> DrawObjects
        {
            get
            {
                foreach(var helper in Helpers) yield return helper;

                if(DrawingTools != null)
                    foreach(var obj in DrawingTools.Where(x => x != null))
                    {
                        if(!TimeframeSet.Contains(obj.Timeframes, Timeframe)) continue;

                        yield return obj;
                    }

                foreach(var tool in TempDrawingTools) yield return tool;

                if(ActiveDrawingTool != null) yield return ActiveDrawingTool;
            }
        }

        private IEnumerable<ChartObject> MouseObjects
        {
            get
            {
                // While a tool is being drawn, it alone among the drawing objects receives mouse
                // events. Indicators and experts still receive them.
                if(ActiveDrawingTool != null)
                {
                    yield return ActiveDrawingTool;
                }
                else
                {
                    foreach(var obj in DrawObjects) yield return obj;
                }

                foreach(var indicator in Indicators) yield return indicator;

                foreach(var expert in Experts) yield return expert;
            }
        }

        public IEnumerable<Helper> Helpers
        {
            get
            {
                foreach(var chart in Charts)
                    foreach(var helper in chart.Helpers)
                        yield return helper;
            }
        }

        public DrawingToolCollection DrawingTools
        {
            // The collection is looked up per simulation and ticker name. Without both, it is
            // null, and every drawing-tool operation here does nothing.
            get
            {
                if(Simulation != null && Ticker != null)
                    return DrawingToolCollections.Get(Simulation, Ticker.Name);

                return null;
            }
        }

        public void AddDrawingTool(DrawingTool tool)
        {
            if(DrawingTools == null)
                return;

            // Each change runs through an undo command that is recorded after it executes, so undo
            // and redo replay it.
            var command = new Command_Create {Tool = tool};
            command.Do(DrawingTools);
            DrawingTools.UndoRedo.Add(command);
        }

        public void RemoveDrawingTools(IEnumerable<DrawingTool> tools)
        {
            if(DrawingTools == null)
                return;

            var command = new Command_DeleteCollection {Tools = tools.ToArray()};
            command.Do(DrawingTools);
            DrawingTools.UndoRedo.Add(command);
        }

        public void RemoveAllDrawingTools()
        {
            if(DrawingTools == null)
                return;

            var command = new Command_DeleteCollection {Tools = DrawingTools.ToArray()};
            command.Do(DrawingTools);
            DrawingTools.UndoRedo.Add(command);
        }

        public void RemoveAllIndicators()
        {
            // Both sequences are copied first, because chart.Remove changes the collections being
            // enumerated.
            foreach(var chart in Charts.ToArray())
            foreach(var indicator in Indicators.ToArray())
                chart.Remove(indicator);
        }

        public void RemoveAllExperts()
        {
            foreach(var chart in Charts.ToArray())
            foreach(var expert in Experts.ToArray())
                chart.Remove(expert);
        }

        /// <summary>
        ///     Currently active tool that the User is drawing with their Mouse and wishes to add to the DrawingToolCollection.
        /// </summary>
        public DrawingTool ActiveDrawingTool
        {
            get => _activeDrawingTool;
            // Subscribes to the tool's Finished event so the tool is dropped from
            // ActiveDrawingTool once drawing completes.
            set
            {
                _activeDrawingTool = value;
                if(_activeDrawingTool != null)
                    _activeDrawingTool.GetContext(this).Finished += On_ActiveDrawingTool_Finished;
            }
        }

        public bool IsDrawing => ActiveDrawingTool != null || SelectedDrawingTool != null;

        private void On_ActiveDrawingTool_Finished(object sender, EventArgs e)
        {
            _activeDrawingTool = null;
        }

        public IEnumerable<DrawingTool> SelectedDrawingTools
        {
            get
            {
                if(DrawingTools == null)
                    yield break;

                // Only selected or moving tools that apply to the current timeframe are yielded;
                // null entries are skipped.
                foreach(var tool in DrawingTools.Where(x => x != null)
                    .Where(x =>
                        x.GetContext(this).Mode == DrawingTool.Modes.Selected ||
                        x.GetContext(this).Mode == DrawingTool.Modes.Moving)
                    .Where(x => TimeframeSet.Contains(x.Timeframes, Timeframe))) yield return tool;
            }
        }

        public DrawingTool SelectedDrawingTool
        {
            get
            {
                if(DrawingTools == null)
                    return null;

                return SelectedDrawingTools.FirstOrDefault();
            }

            // Resets every tool to Saved, then selects the given one, so assigning null clears the
            // selection.
            set
            {
                if(DrawingTools != null)
                    foreach(var tool in DrawingTools.Where(x => x != null))
                        tool.GetContext(this).Mode = DrawingTool.Modes.Saved;

                if(value != null)
                    value.GetContext(this).Mode = DrawingTool.Modes.Selected;
            }
        }

        public IEnumerable<Indicator> Indicators
        {
            get
            {
                foreach(var chart in Charts)
                    foreach(var indicator in chart.Indicators)
                        yield return indicator;
            }
        }

        public IEnumerable<Expert> Experts
        {
            get
            {
                foreach(var chart in Charts)
                    foreach(var expert in chart.Experts)
                        yield return expert;
            }
        }

        /// <summary>
        /// Returns its argument so callers can create, register and keep a primitive in one
        /// expression. It is drawn only if added during the current Draw, since Draw clears the
        /// list first.
        /// </summary>
        public T Add<T>(T primitive) where T : Primitive
        {
            Primitives.Add(primitive);
            return primitive;
        }

        public void Remove(Primitive primitive)
        {
            Primitives.Remove(primitive);
        }

        public void Remove(Indicator indicator)
        {
            // Removes the item from the first chart that holds it; the call does nothing if no
            // chart holds it.
            var result = Charts.FirstOrDefault(x => x.Indicators.Contains(indicator));
            result?.Remove(indicator);
        }

        public void Remove(Expert expert)
        {
            var result = Charts.FirstOrDefault(x => x.Experts.Contains(expert));
            result?.Remove(expert);
        }

        public void Dispose()
        {
            foreach(var chart in Charts)
                chart.Dispose();
        }

        public event EventHandler Updated;

        public void OnUpdated()
        {
            Updated?.Invoke(this, new EventArgs());
        }

        public void Update()
        {
            foreach(var chart in Charts)
                chart.Update();
        }

        public void Reload()
        {
            foreach(var indicator in Indicators)
                indicator.Reload();
        }

        public void DrawText(GDI gdi, Font font, Color color, int x, int y, string text)
        {
            gdi.DrawText(font, color, XToScreen(x), YToScreen(y), text);
        }

        /// <summary>
        ///     Do any of the indicators use Volumes? If so, the charts need to be setup to accept displaying volumes
        /// </summary>
        public virtual bool UsesVolumes => Indicators.Any(x => x.UsesVolumes);
    }

}
