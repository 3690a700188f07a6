/*
 * Tests the chart window's supporting classes against a TestQuotes fixture of stored quotes, one
 * per test instance, which is disposed after each test. The static constructor runs first and
 * prepares the program-wide Settings that chart settings and the run-time compiler read. Most
 * tests start from NewMultiChart. They then set a chart type, indicators or drawing tools and
 * check the result after PrepareDraw or Draw. Drawing goes through a GDI over an in-memory bitmap.
 * Other tests check persistence by reading storage again, undo/redo, or a template written to and
 * read back from a memory stream.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using EvlaLia.Data.Quotes.Bars;
using EvlaLia.Data.Quotes.Timeframes;
using EvlaLia.Data.Simulations;
using EvlaLia.Incremental;
using EvlaLia.Reflection;
using EvlaLia.Streams.Readers;
using EvlaLia.Streams.Writers;
using EvlaLia.Windows;
using EvlaLia.Windows.Charts;
using EvlaLia.Windows.Charts.Data;
using EvlaLia.Windows.Charts.DrawingTools;
using EvlaLia.Windows.Charts.Helpers;
using EvlaLia.Windows.Charts.Indicators;
using EvlaLia.Windows.Charts.Indicators.Custom;
using EvlaLia.Windows.Charts.Primitives;
using EvlaLia.Windows.Charts.Types;
using Xunit;

namespace EvlaLia.Tests
{
    /// <summary>
    /// Chart window (Window_BarChart): chart types, timeframes, zoom, indicators (built-in and the
    /// custom C# samples shipped in Static/Indicators), drawing tools with undo/redo, and
    /// templates, through the classes the window calls.
    /// </summary>
    public class ChartTests : IDisposable
    {
        /// <summary>
        /// xUnit creates a new class instance for each test, so every test gets its own fixture,
        /// released in Dispose.
        /// </summary>
        readonly TestQuotes Quotes = new TestQuotes();

        static ChartTests()
        {
            // Passes the Simulation assembly to the ORM class factory for the
            // IncrementalTableAttribute. It runs once, before any test instance of this class
            // exists.
            IncrementalORM.ClassFactory.Add<IncrementalTableAttribute>(typeof(Simulation).Assembly);
            // Chart settings and the run-time compiler read the program's settings.
            var settings = typeof(Settings).Assembly.GetType("EvlaLia.Windows.Program").GetProperty("Settings");
            // Program is reached by its type name through reflection. Settings is only replaced
            // while still null, so a value set earlier in the same run is kept. A new one is
            // backed by a file in the temp folder.
            if (settings.GetValue(null) == null)
                settings.SetValue(null, new Settings(Path.Combine(Path.GetTempPath(), "ChartTests.Settings")));
            // Kept so the zoom test can compare against the program's zoom limits.
            ProgramSettings = (Settings)settings.GetValue(null);
        }

        static readonly Settings ProgramSettings;

        public void Dispose() => Quotes.Dispose();

        /// <summary>
        /// CallerFilePath fills in this source file's path at compile time, so the result does not
        /// depend on the working directory. For tests/EvlaLia.Tests/ChartTests.cs it climbs to the
        /// repository root and enters EvlaLia.Windows/Static.
        /// </summary>
        static string StaticPath(string path, [CallerFilePath] string source = "") =>
            Path.Combine(Path.GetDirectoryName(source), "..", "..", "EvlaLia.Windows", "Static", path);

        MultiChart NewMultiChart()
        {
            // One minute bars of the fixture's ticker; tests that need another timeframe change it
            // afterwards.
            var multiChart = new MultiChart { Timeframe = Timeframe.M1, Ticker = Quotes.Ticker };
            // The chart gets a back reference to its MultiChart; this first chart is what the
            // tests reach as FirstChart.
            multiChart.Charts.Add(new Chart { MultiChart = multiChart, Rect = new Rectangle(0, 0, 100, 100) });
            return multiChart;
        }

        [Fact]
        public void ChartType_RecentEntry_GivesTheChosenTypeAndSettings()
        {
            // The types menu stores "name settings" with newlines escaped and builds the type again.
            var type = ChartType.Factory.CreateInstance("Bars_LineBreak");
            ((ChartType_Bars_LineBreak)type).LineCount = 5;
            // The entry is the factory name, a space, then the property text with each newline
            // turned into a literal backslash-n so the entry fits on one line.
            var entry = ChartType.Factory.GetName(type) + ' ' + new ObjectProperties(type).Text.Replace("\n", "\\n");

            // A count of 2 splits only at the first space, so spaces inside the settings text stay
            // in s[1].
            var s = entry.Split(new[] { ' ' }, 2);
            var restored = ChartType.Factory.CreateInstance(s[0]);
            // The escapes are undone before the text is read back into the new instance.
            ObjectProperties.Deserialize(restored, s[1].Replace("\\n", "\n"));

            Assert.Equal(5, Assert.IsType<ChartType_Bars_LineBreak>(restored).LineCount);
        }

        [Fact]
        public void Timeframes_AddedAndDeleted_AreKeptForTheTicker()
        {
            Assert.NotNull(Timeframe.Check("X9"));
            Assert.Null(Timeframe.Check("M2"));

            var ticker = Quotes.Ticker;
            ticker.Timeframes.Add(Timeframe.Get("M2"));
            ticker.Timeframes.Delete(Timeframe.M5);

            var names = Quotes.Ticker.Timeframes.Select(x => x.Name).ToArray();
            // Opening a second storage on the same folder shows the add and the delete reached the
            // stored data, not just the in-memory ticker.
            using (var reopened = new EvlaLia.Data.Quotes.QuotesStorage(Quotes.StorageFolder))
            {
                var stored = reopened["EURUSD"].Timeframes.Select(x => x.Name).ToArray();
                Assert.Equal(names, stored);
            }
            Assert.Contains("M2", names);
            Assert.DoesNotContain("M5", names);

            // Adding a deleted default brings it back.
            ticker.Timeframes.Add(Timeframe.M5);
            // The deleted default M5 is accepted again and is present once more.
            Assert.Contains(Timeframe.M5, ticker.Timeframes);
        }

        [Fact]
        public void BarCache_AfterAJumpInTime_FetchesTheTimesNotCachedYet()
        {
            // The first fetches reach both ends of the data; times far from them are still fetched.
            var bars = Quotes.Bars(Timeframe.M1);
            var cache = new EvlaLia.Windows.Charts.Cache.BarCache(Quotes.Ticker, Timeframe.M1, new ChartType_Bars_Candlestick());
            // The data starts at bars[0], so asking for 100 times back from bars[5] gives only the
            // six times of indices 0 to 5.
            Assert.Equal(6, cache.GetDateTimesTo(bars[5].DateTime, 100).Count());
            // Likewise, only the last four bars lie at or after bars[Length - 4].
            Assert.Equal(4, cache.GetDateTimesFrom(bars[bars.Length - 4].DateTime, 100).Count());

            // Going back from bars[249] returns indices 249 down to 200, newest first, which is
            // why the expected slice is reversed.
            Assert.Equal(bars.Skip(200).Take(50).Reverse().Select(x => x.DateTime), cache.GetDateTimesTo(bars[249].DateTime, 50));
            // Going forward from bars[100] returns indices 100 to 149 in ascending order.
            Assert.Equal(bars.Skip(100).Take(50).Select(x => x.DateTime), cache.GetDateTimesFrom(bars[100].DateTime, 50));

            // The previous bar of a time not asked about before.
            Assert.Equal(bars[299].DateTime, cache.GetPrevBarDateTime(bars[300].DateTime));
        }

        [Fact]
        public void SelectionBox_AcrossAVerticalOrAHorizontalLine_HitsIt()
        {
            // The box covers 40 to 60 on both axes. The lines at x = 50 and y = 50 pass through
            // it; the line at x = 70 lies to its right.
            var box = new Rectangle(40, 40, 20, 20);
            Assert.True(new Line { Point1 = new PointF(50, 0), Point2 = new PointF(50, 100) }.IntersectsWith(box));
            Assert.True(new Line { Point1 = new PointF(0, 50), Point2 = new PointF(100, 50) }.IntersectsWith(box));
            Assert.False(new Line { Point1 = new PointF(70, 0), Point2 = new PointF(70, 100) }.IntersectsWith(box));
        }

        [Fact]
        public void LineBreakAndPointAndFigure_DrawTheirBarsUpToTheSimulationTime()
        {
            var multiChart = NewMultiChart();
            // The simulation time is 14:29 on the second day, in the middle of stored data.
            multiChart.DateTime = TestQuotes.Day2.AddHours(14).AddMinutes(29);
            foreach (var type in new ChartType_Bars[] { new ChartType_Bars_LineBreak(), new ChartType_Bars_PointAndFigure() })
            {
                multiChart.FirstChart.Type = type;
                // Closes are taken at the timeframe the chart type itself uses, which need not be
                // the MultiChart's M1.
                var closes = Quotes.Bars(type.Timeframe);
                type.PrepareDraw();

                Assert.NotEmpty(type.Bars);
                // The last bar built equals the last stored bar that is not after the simulation
                // time, so no later bar is drawn.
                Assert.Equal(closes.Last(x => x.DateTime <= multiChart.DateTime).DateTime, type.Bars.Last().DateTime);
            }

            // Candlesticks scrolled back one bar end at the finished bar before the current one.
            // The ticks fall at :00, :07:30, :15 and :22:30.
            var candles = new ChartType_Bars_Candlestick();
            multiChart.FirstChart.Type = candles;
            multiChart.DateTime = TestQuotes.Day2.AddHours(14).AddMinutes(22).AddSeconds(40);
            multiChart.HorizontalScroll = 1;
            candles.PrepareDraw();
            Assert.Equal(TestQuotes.Day2.AddHours(14).AddMinutes(15), candles.Bars.Last().DateTime);
            // Unscrolled, before its first tick, the 14:22 bar isn't shown from the stored data.
            multiChart.HorizontalScroll = 0;
            multiChart.DateTime = TestQuotes.Day2.AddHours(14).AddMinutes(22).AddSeconds(10);
            candles.PrepareDraw();
            Assert.Equal(TestQuotes.Day2.AddHours(14).AddMinutes(15), candles.Bars.Last().DateTime);
        }

        [Fact]
        public void Zoom_StepsAndStopsAtTheLimits()
        {
            var settings = new ChartSettings { HorizontalZoom = 10 };
            var distance = settings.BarWidth + settings.BarSpacing;
            settings.ZoomIn();
            // One step raises the zoom by one and widens the distance between bars.
            Assert.Equal(11, settings.HorizontalZoom);
            Assert.True(settings.BarWidth + settings.BarSpacing > distance);

            // A hundred steps are enough to reach each limit, and the zoom stays clamped there
            // rather than passing it.
            for (var i = 0; i < 100; i++) settings.ZoomIn();
            Assert.Equal(ProgramSettings.MaxHorizontalZoom, settings.HorizontalZoom);
            for (var i = 0; i < 100; i++) settings.ZoomOut();
            Assert.Equal(ProgramSettings.MinHorizontalZoom, settings.HorizontalZoom);
        }

        [Fact]
        public void Indicators_ResetLockDelete_AndTheEmptyPaneCloses()
        {
            var multiChart = NewMultiChart();
            // Non-default values are set so that the reset below is visible.
            var average = new Indicator_MovingAverage { Period = 7, Locked = true };
            multiChart.FirstChart.Add(average);
            var pane = new Chart { Type = new ChartType_Indicators(), Rect = new Rectangle(0, 0, 100, 100), MultiChart = multiChart };
            multiChart.Charts.Add(pane);
            pane.Add(new Indicator_RelativeStrengthIndex());

            average.ResetToDefaults();
            Assert.Equal(20, average.Period);
            Assert.False(average.Locked);

            multiChart.Remove(average);
            // After the average goes, only the RSI remains. Removing it empties its indicator
            // pane, which is then dropped, leaving the price chart alone.
            multiChart.Remove(multiChart.Indicators.Single());
            Assert.Empty(multiChart.Indicators);
            Assert.Single(multiChart.Charts);
        }

        /// <summary>
        /// The legend adds the prices of the bar under the pointer, here just above its low on a
        /// pane that starts below the top.
        /// </summary>
        [Fact]
        public void Legend_PointerOnABar_ShowsItsPrices()
        {
            var multiChart = NewMultiChart();
            multiChart.Rect = new Rectangle(0, 0, 300, 300);
            multiChart.Timeframe = Timeframe.H1;
            multiChart.Simulation = new Simulation(Quotes.Quotes) { DateTime = TestQuotes.Day2.AddHours(14) };
            var chart = multiChart.FirstChart;
            // The pane starts 30 pixels down, so screen Y must include that offset and not equal
            // the chart's own Y.
            chart.Rect = new Rectangle(0, 30, 250, 200);
            var candles = new ChartType_Bars_Candlestick();
            chart.Type = candles;
            using (var bitmap = new Bitmap(300, 300))
            using (var graphics = Graphics.FromImage(bitmap))
            using (var gdi = new GDI(graphics, multiChart.Settings))
            {
                multiChart.PrepareDraw(gdi);
                multiChart.Draw(gdi);
                // The bar must be more than four pixels tall, so one pixel above its low still
                // falls on the bar.
                var bar = candles.Bars.Last(x => chart.ValueToY(x.Low) - chart.ValueToY(x.High) > 4);
                // Converts the bar's time and low to chart coordinates, then to screen
                // coordinates, and moves one pixel up.
                multiChart.MousePoint = new Point(multiChart.XToScreen(multiChart.DateTimeToX(bar.DateTime)), chart.YToScreen(chart.ValueToY(bar.Low)) - 1);
                var legend = new Helper_Legend().Primitives(multiChart, gdi).OfType<Primitive_Legend>().Single();
                // The legend text ends with the bar's close, formatted the way the ticker formats
                // prices.
                Assert.EndsWith(" " + multiChart.Ticker.FormatPrice(bar.Close), legend.Text);
            }
        }

        [Fact]
        public void MarketHours_AreActiveThroughTheirSessions()
        {
            // Each line gives name, start hour, end hour and colour. AU's 21-5 wraps past
            // midnight, so 02:00 is inside it; 18:00 is in neither session.
            var hours = new MarketHours("EU 7-15 Green\nAU 21-5 Blue");
            Assert.Equal(new[] { "EU" }, hours.GetActiveMarkets(TestQuotes.Day1.AddHours(10)).Select(x => x.Name));
            Assert.Equal(new[] { "AU" }, hours.GetActiveMarkets(TestQuotes.Day1.AddHours(2)).Select(x => x.Name));
            Assert.Empty(hours.GetActiveMarkets(TestQuotes.Day1.AddHours(18)));
        }

        [Fact]
        public void SarAndStochastic_StayInTheirRange()
        {
            var multiChart = NewMultiChart();
            using (var bitmap = new Bitmap(100, 100))
            using (var graphics = Graphics.FromImage(bitmap))
            using (var gdi = new GDI(graphics, multiChart.Settings))
            {
                // The second low is below the first, so the up trend turns at once, at the first high.
                multiChart.Bars = new[] { new Bar(TestQuotes.Day1, 5, 1.15, 1.2, 1.1, 1.15), new Bar(TestQuotes.Day1.AddMinutes(1), 5, 1.1, 1.12, 1.05, 1.1) };
                var sar = new Indicator_ParabolicSAR();
                sar.Draw(multiChart.FirstChart, gdi);
                // The first high, 1.2, is the lowest SAR value produced.
                Assert.Equal(1.2, sar.MinValue, 6);
                // A flat range puts the close at the top: 100, not NaN.
                multiChart.Bars = Enumerable.Range(0, 6).Select(x => new Bar(TestQuotes.Day1.AddMinutes(x), 5, 1.1, 1.1, 1.1, 1.1)).ToArray();
                var stochastic = new Indicator_StochasticOscillator();
                stochastic.Draw(multiChart.FirstChart, gdi);
                // With high, low and close all 1.1, the range is zero. The expected result is 100.
                Assert.Equal(100, stochastic.MaxValue, 6);
            }
        }

        [Fact]
        public void CustomIndicator_SampleCompilesAndCalculates()
        {
            // The sample indicator shipped with the program is compiled from its source file.
            var loader = CustomIndicatorLoader.Load(StaticPath(Path.Combine("Indicators", "Simple Moving Average.cs")));
            // On failure, the assertion message lists each compiler error text.
            Assert.False(loader.HasErrors, string.Join("\n", loader.Errors.Select(x => x.ErrorText)));

            var wrapper = loader.CreateWrapper();
            Assert.Equal("Simple Moving Average", wrapper.Name);
            Assert.False(wrapper.SeparateChart);
            // A period of 2 keeps the expected value easy to check by hand.
            wrapper.Inputs.Single(x => x.Name == "Period").Value = 2;
            var output = wrapper.Outputs.Single();
            Assert.Equal(CustomIndicatorWrapper.Output.Types.Curve, output.Type);

            // Bars 1 to 6 have every price equal to their number, so the close at index i is i +
            // 1.
            wrapper.Bars = Enumerable.Range(1, 6).Select(x => new Bar(TestQuotes.Day1.AddMinutes(x), 5, (double)x, x, x, x)).ToArray();
            // The output array must be sized to the bar count before Calculate writes into it.
            output.Value = new double[6];
            wrapper.Calculate();
            // Period 2 at index 4 averages the closes of bars 2 and 3 (3 and 4).
            Assert.Equal(3.5, output.Value[4], 6);

            // A member declaration with no name is a syntax error, which must be reported through
            // HasErrors.
            Assert.True(new CustomIndicatorLoader("using System; class X { int }").HasErrors);
        }

        [Fact]
        public void DrawingTool_AddedIsStored_UndoAndRedo()
        {
            var simulation = new Simulation(Quotes.Quotes);
            var multiChart = NewMultiChart();
            multiChart.Simulation = simulation;

            multiChart.AddDrawingTool(new DrawingTool_HorizontalLine { Price = 1.105, Color = Color.Red });
            // A new collection read for the simulation and ticker shows the tool was stored as
            // soon as it was added.
            var stored = new DrawingToolCollection(simulation, "EURUSD").Single();
            Assert.Equal(1.105, Assert.IsType<DrawingTool_HorizontalLine>(stored).Price);

            var tools = multiChart.DrawingTools;
            tools.UndoRedo.Undo();
            Assert.Equal(0, tools.Count);
            // Undo empties both the in-memory list and the stored collection.
            Assert.Empty(new DrawingToolCollection(simulation, "EURUSD"));
            Assert.True(tools.UndoRedo.CanRedo);
            tools.UndoRedo.Redo();
            // Redo brings back the same price.
            Assert.Equal(1.105, ((DrawingTool_HorizontalLine)tools.Single()).Price);
        }

        [Fact]
        public void IconTool_FontDrawsGlyphsNotBoxes()
        {
            // The icon tool and IconDialog draw glyphs of the shipped icon font; an empty box
            // outline leaves far less ink than a filled heart.
            using (var icons = new EvlaLia.Windows.Common.FontIcons(StaticPath("IconFonts")))
            using (var bitmap = new Bitmap(40, 40))
            using (var graphics = Graphics.FromImage(bitmap))
            {
                // Key is the font and Value the glyph string; .Value on the result throws if the
                // icon is not found.
                var icon = icons.GetFontAndIcon("fa-heart", 20).Value;
                graphics.Clear(Color.White);
                graphics.DrawString(icon.Value, icon.Key, Brushes.Black, 0, 0);
                // Counts dark pixels over all 1600 pixels of the 40 by 40 bitmap, where index i
                // maps to x = i % 40 and y = i / 40.
                var ink = Enumerable.Range(0, 1600).Count(i => bitmap.GetPixel(i % 40, i / 40).R < 128);
                Assert.True(ink > 100, "ink " + ink);
            }
        }

        [Fact]
        public void Pitchfork_LevelColorThatIsNotHex_IsSkippedWhileDrawing()
        {
            var multiChart = NewMultiChart();
            // The three anchor points fall at minutes 1, 5 and 7 of the first day, inside M1 data.
            var fork = new DrawingTool_Pitchfork
            {
                ChartName = multiChart.FirstChart.Name,
                DateTime1 = TestQuotes.Day1.AddMinutes(1), Price1 = 1.1,
                DateTime2 = TestQuotes.Day1.AddMinutes(5), Price2 = 1.12,
                DateTime3 = TestQuotes.Day1.AddMinutes(7), Price3 = 1.08,
                LevelColors = "zz 000099",
            };
            using (var bitmap = new Bitmap(100, 100))
            using (var graphics = Graphics.FromImage(bitmap))
            using (var gdi = new GDI(graphics, multiChart.Settings))
                fork.Draw(multiChart, gdi);
            // "zz" is left out, so the first level takes the next colour.
            Assert.Equal(Color.FromArgb(0, 0, 0x99).ToArgb(), fork.GetContext(multiChart).ForkLines[0].Pen.Color.ToArgb());
        }

        [Fact]
        public void Template_SavedAndApplied_RestoresTypePanesAndIndicators()
        {
            var source = NewMultiChart();
            source.Timeframe = Timeframe.H1;
            source.FirstChart.Type = new ChartType_Bars_HeikinAshi();
            source.FirstChart.Add(new Indicator_MovingAverage { Period = 9 });
            var pane = new Chart { Type = new ChartType_Indicators(), Rect = new Rectangle(0, 0, 100, 100), MultiChart = source };
            source.Charts.Add(pane);
            pane.Add(new Indicator_RelativeStrengthIndex { Period = 5 });

            // MemoryStream.ToArray still returns the written bytes even if disposing the writer
            // closed the stream.
            var stream = new MemoryStream();
            using (var writer = new Writer(stream))
                new ChartTemplate { MultiChart = source }.Write(writer);

            // The target starts as a default one-chart M1 layout, so each restored value differs
            // from what it holds.
            var target = NewMultiChart();
            using (var reader = new Reader(new MemoryStream(stream.ToArray())))
                new ChartTemplate { MultiChart = target }.Read(reader);

            Assert.Equal("H1", target.Timeframe.Name);
            Assert.IsType<ChartType_Bars_HeikinAshi>(target.FirstChart.Type);
            Assert.Equal(9, Assert.IsType<Indicator_MovingAverage>(target.FirstChart.Indicators.Single()).Period);
            // The RSI pane was added to the target as a second chart.
            Assert.Equal(2, target.Charts.Count);
            Assert.Equal(5, Assert.IsType<Indicator_RelativeStrengthIndex>(target.Charts[1].Indicators.Single()).Period);

            // A short byte array that is not a valid template must make Read throw rather than
            // leave a partly applied layout unnoticed.
            using (var reader = new Reader(new MemoryStream(new byte[] { 1, 65, 0, 0, 0, 0 })))
                Assert.ThrowsAny<Exception>(() => new ChartTemplate { MultiChart = target }.Read(reader));
        }
    }
}
