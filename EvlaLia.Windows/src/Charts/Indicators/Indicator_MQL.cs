/*
 * Runs a compiled MQL indicator file inside a chart and turns its buffers, chart objects and
 * comment into drawing primitives. GetWrapper builds the indicator wrapper once from the file's
 * loader and attaches simulation, account and chart adapters, which come from a
 * per-ticker-and-timeframe cache filled by GetChart. On each paint, Primitives clears the last
 * exception and asks GetPrimitives to push the current bars into every cached chart
 * (UpdateMqlCharts), run Calculate and map each buffer through ConvertOutput. The Properties
 * getter exposes the indicator's inputs and per-buffer line settings, and Reload or
 * ResetToDefaults drop the wrapper so the next paint rebuilds it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using EvlaLia.Data.Quotes.Bars;
using EvlaLia.Data.Quotes.Volume;
using EvlaLia.Data.Wrappers.MQL;
using EvlaLia.Data.Wrappers.MQL.Chart;
using EvlaLia.Reflection;
using EvlaLia.Reflection.Properties;
using EvlaLia.Windows.Charts.Primitives;
using EvlaLia.Windows.Converter.MQL.Objects;
using EvlaLia.Windows.Converter.MQL.Wrappers;
using EvlaLia.Windows.Editors.Attributes;
using static EvlaLia.Windows.Settings;

namespace EvlaLia.Windows.Charts.Indicators
{
	[Indicator("MQL")]
	public class Indicator_MQL : Indicator
	{
		[StringProperty("FilePath", "File Path")]
		public string FilePath;
		/// <summary>
		/// Cache of chart adapters keyed by "ticker.timeframe", shared by the main chart and any
		/// other symbol or timeframe the indicator asks for.
		/// </summary>
		readonly Dictionary<string, MqlChartWrapper> MqlCharts = new Dictionary<string, MqlChartWrapper>();
		/// <summary>
		/// Suffix appended to Name while volume data is still being calculated; null otherwise.
		/// </summary>
		string Progress;
		private MqlWrapperIndicator _wrapper;
		/// <summary>
		/// Wrapper used by the last paint; the mouse handlers forward events to it.
		/// </summary>
		private MqlWrapperIndicator Wrapper;
		/// <summary>
		/// Becomes true once the indicator reports volume use and never goes back to false.
		/// </summary>
		bool _usesVolumes;
		const double MinValueOutput = -double.MaxValue;
		const double MaxValueOutput = +double.MaxValue;
		Exception Exception;

		/// <summary>
		/// The loaded indicator's own name is preferred; before loading, the file name stands in.
		/// </summary>
		public override string Name => _wrapper == null? FilePath.FileNameWithoutExtention() + Progress: _wrapper.Name + Progress;
		public MqlLoader Loader => MqlLoader.Load(FilePath);

		public MqlWrapperIndicator GetWrapper(Chart chart)
		{
			// A stored Exception blocks rebuilding; Primitives clears it before each paint, so a
			// failed build is retried on the next paint.
			if (_wrapper == null && Exception == null)
			{
				if (Loader == null)
					return null;

				if (Loader.HasErrors)
					return null;

				// Files that need a newer product version are refused here; Error reports the
				// reason.
				if (Loader.Version.NaturalCompareTo(Product.Version) > 0)
					return null;

				try
				{
					var indicatorType = Loader.Indicator;
					if (indicatorType == null)
						return null;

					_wrapper = new MqlWrapperIndicator(FilePath, indicatorType);
					// Settings are applied once right after construction and again inside
					// Initialize, so saved input values are in place both before and during
					// initialization.
					if (Settings.HasValue())
						this.Deserialize(Settings);

					_wrapper.Simulation = new MqlSimulationWrapper(chart.Simulation);
					_wrapper.Account = new MqlAccountWrapper(chart.Simulation.Account);
					// Lets the indicator request other symbols or timeframes; each request goes
					// through the shared chart cache.
					_wrapper.GetChartFunc = (tickerName, mqlTimeframe) => GetChart(chart, tickerName, mqlTimeframe);
					_wrapper.Chart = GetChart(chart, chart.MultiChart.Ticker.Name, chart.Timeframe.ToMqlTimeframe());
					((MqlChartWrapper)_wrapper.Chart).Chart = chart;

					// Bars must be in the chart adapters before Initialize runs.
					UpdateMqlCharts(chart);

					_wrapper.Initialize(() =>
					{
						if (Settings.HasValue())
							this.Deserialize(Settings);
					});
				}
				catch (Exception ex)
				{
					Exception = ex;
					// A half-built wrapper is discarded so the next call, once Exception is
					// cleared, starts from scratch.
					_wrapper = null;
					return null;
				}
			}
			return _wrapper;
		}

		public override void Dispose()
		{
			if (_wrapper != null)
			{
				_wrapper.Dispose();
				_wrapper = null;
			}

			base.Dispose();
		}

		/// <summary>
		/// Minimum bar count this indicator reports to its host.
		/// </summary>
		public override int MinBarCount => 100;

		public override IEnumerable<Primitive> Primitives(Chart chart, GDI gdi)
		{
			lock (this)
			{
				Exception = null;
				try
				{
					// GetPrimitives is a lazy iterator; ToArray forces it here so exceptions
					// thrown while it runs are caught by this handler.
					return GetPrimitives(chart, gdi).ToArray();
				}
				catch (Exception ex)
				{
					// Reflection wraps exceptions from indicator code in
					// TargetInvocationException, so the inner one is kept to show the real cause.
					Exception = ex is TargetInvocationException? ex.InnerException: ex;
				}
				return new[] { new Primitive_Error(chart, Error) };
			}
		}

		private IEnumerable<Primitive> GetPrimitives(Chart chart, GDI gdi)
		{
			var wrapper = GetWrapper(chart);
			// Remembered for the mouse handlers.
			Wrapper = wrapper;

			if (!FilePath.HasValue() || wrapper == null)
				yield return new Primitive_Error(chart, "Indicator not loaded");
			else if (Error.HasValue())
				yield return new Primitive_Error(chart, Error);
			else
			{
				// If the main chart adapter is no longer the cached one for the current ticker and
				// timeframe, the wrapper is rebuilt against the new chart.
				if (wrapper.Chart != GetChart(chart, chart.MultiChart.Ticker.Name, chart.Timeframe.ToMqlTimeframe()))
				{
					_wrapper = null;
					wrapper = GetWrapper(chart);
				}

				((MqlChartWrapper)wrapper.Chart).Chart = chart;

				UpdateMqlCharts(chart);

				// One snapshot of the bars is used for every buffer, so all outputs line up with
				// the same dates.
				var bars = chart.MultiChart.Bars.ToArray();

				wrapper.Calculate();

				foreach (var buffer in wrapper.Buffers)
				{
					// Transparent buffers and buffers without data are skipped.
					if (buffer.Color != Color.Transparent && buffer.Array != null)
					{
						var pen = gdi.Pen(buffer.Color, buffer.LineStyle.FromMqlStyle(), buffer.LineWidth);

						switch (buffer.DrawingType)
						{
							case ENUM_DRAW_TYPE.DRAW_LINE:
								yield return new Primitive_Lines(chart, pen, ConvertOutput(bars, buffer));
								break;
							case ENUM_DRAW_TYPE.DRAW_SECTION:
								// Sections drop empty points so the line joins only the defined
								// values.
								yield return new Primitive_Lines(chart, pen, ConvertOutput(bars, buffer).Where(x => x.Value != Primitive.EmptyValue));
								break;
							case ENUM_DRAW_TYPE.DRAW_ARROW:
								// Arrow size is twice the line width when wider than 1, else 5;
								// for example width 3 gives 6 and width 1 gives 5.
								yield return new Primitive_Arrows(chart, ConvertOutput(bars, buffer), new string((char)buffer.ArrowSymbol, 1), buffer.LineWidth > 1? buffer.LineWidth * 2: 5, buffer.Color);
								break;
							case ENUM_DRAW_TYPE.DRAW_HISTOGRAM2:
								yield return new Primitive_Bars(chart, pen, ConvertOutput(bars, buffer));
								break;
						}
					}
				}

				// Histograms are handled apart so consecutive pairs can be drawn as one primitive.
				var histogramms = wrapper.Buffers.Where(x => x.DrawingType == ENUM_DRAW_TYPE.DRAW_HISTOGRAM).ToArray();

				for (int i = 0; i < histogramms.Length; i++)
				{
					var first = histogramms[i];
					var pen = gdi.Pen(first.Color, first.LineStyle.FromMqlStyle(), first.LineWidth);

					// On the first chart of the multichart, two consecutive histogram buffers form
					// one primitive; for three buffers, 0 and 1 are paired and 2 is drawn alone.
					// On other charts each is drawn alone.
					if (i < histogramms.Length - 1 && chart.MultiChart.Charts.IndexOf(chart) == 0)
					{
						var second = histogramms[++i];
						yield return new Primitive_Bars(chart, pen, ConvertOutput(bars, first), ConvertOutput(bars, second));
					}
					else
					{
						yield return new Primitive_Bars(chart, pen, ConvertOutput(bars, first));
					}
				}

				// Objects with SubWindow int.MinValue belong to this indicator's own panel; other
				// windows are drawn by WindowPrimitives.
				foreach (var obj in wrapper.Chart.Objects.Where(x => x.SubWindow == int.MinValue))
					foreach (var primitive in MqlObject.Parse(obj).Primitives(chart, gdi))
						yield return primitive;

				if (wrapper.UsesVolumes)
				{
					_usesVolumes = true;

					VolumeCalculator calculator = chart.MultiChart.FirstChart.Type.VolumeCalculator;
					// Progress shows only while calculation is strictly between 0 and 100 percent.
					if (calculator != null && calculator.CalculationProgress < 100 && calculator.CalculationProgress != 0)
						Progress = " (calculating volume {0}%...)".R(calculator.CalculationProgress.ToString());
					else
						Progress = null;
				}

				// The indicator's Comment text is drawn near the panel's top-left corner.
				if (wrapper.Chart.Comment.HasValue())
				{
					yield return new Primitive_Text(chart, 10, 10, wrapper.Chart.Comment, Locations.RightBelow, chart.Settings.ChartFont, chart.Settings.Colors.GridTextColor);
				}
			}
		}

		public override IEnumerable<Primitive> WindowPrimitives(Chart chart, GDI gdi, int windowIndex)
		{
			var wrapper = GetWrapper(chart);

			if (wrapper == null)
				yield break;

			// Only objects tagged with this window index are drawn here.
			foreach (var obj in wrapper.Chart.Objects.Where(x => x.SubWindow == windowIndex))
				foreach (var primitive in MqlObject.Parse(obj).Primitives(chart, gdi))
					yield return primitive;
		}

		public override bool UsesVolumes => _usesVolumes;

		private MqlChart GetChart(Chart chart, string tickerName, ENUM_TIMEFRAMES mqlTimeframe)
		{
			// Timeframe 0 means the chart's own timeframe; an empty ticker falls back to the
			// chart's ticker through DefaultValue.
			var timeframe = mqlTimeframe == 0 ? chart.Timeframe : mqlTimeframe.FromMqlTimeframe();
			tickerName = tickerName.DefaultValue(chart.MultiChart.Ticker.Name);

			// The key mixes ticker and timeframe, so each pair has one shared adapter.
			var id = tickerName + "." + timeframe;
			MqlChartWrapper wrapper;
			if (!MqlCharts.TryGetValue(id, out wrapper))
				wrapper = MqlCharts[id] = new MqlChartWrapper(chart.Simulation, chart.Simulation.Quotes[tickerName], timeframe);

			return wrapper;
		}

		public void UpdateMqlCharts(Chart chart)
		{
			// Bars are reversed so index 0 is the newest bar.
			var rates = chart.MultiChart.Bars.Select(x => x.ToMqlBar()).Reverse().ToArray();

			foreach (var wrapper in MqlCharts.Values)
			{
				wrapper.BarCount = chart.MultiChart.Bars.Length;
				wrapper._barsPerChart = chart.MultiChart.PointCount;

				// The first visible bar index is counted from the newest bar and defaults to
				// PointCount when the left visible date is not found.
				wrapper._firstVisibleBarIndex = 0;
				var leftDateTime = chart.MultiChart.LeftVisibleBarDateTime;
				wrapper._firstVisibleBarIndex = chart.MultiChart.PointCount;
				// Searches from the newest bar backwards; with 500 bars and the left visible bar
				// at array index 449, the match is at i = 50.
				for (int b = chart.MultiChart.Bars.Length, i = 0; i < b; i++)
				{
					if (chart.MultiChart.Bars[b - i - 1].DateTime == leftDateTime)
					{
						wrapper._firstVisibleBarIndex = i;
						break;
					}
				}

				// Only the adapter matching the multichart's ticker and timeframe gets the rates
				// array; the others receive null along with the current time.
				if (wrapper.Ticker == chart.MultiChart.Ticker && wrapper.Timeframe == chart.MultiChart.Timeframe)
					wrapper.Update(chart.MultiChart.DateTime, rates);
				else
					wrapper.Update(chart.MultiChart.DateTime, null);
			}
		}

		IEnumerable<KeyValuePair<DateTime, double>> ConvertOutput(Bar[] bars, MqlIndicatorBuffer buffer)
		{
			// Values are aligned to the last count bars: with 1000 bars and 800 values, offset is
			// 200 and values[0] is paired with bars[200].
			var values = (double[])buffer.Array.Data;

			int drawBegin = buffer.DrawBegin;
			double emptyValue = buffer.EmptyValue;

			int count = Math.Min(bars.Length, values.Length);
			int offset = bars.Length - count;

			for (int i = 0; i < count; i++)
			{
				var value = values[i];

				// Values at or before DrawBegin, equal to the buffer's empty value, or at or
				// beyond the output limits become Primitive.EmptyValue, so every bar still gets a
				// point.
				if (i > drawBegin && value != emptyValue && value > double.MinValue && value < MaxValueOutput)
					yield return new KeyValuePair<DateTime, double>(bars[offset + i].DateTime, value);
				else
					yield return new KeyValuePair<DateTime, double>(bars[offset + i].DateTime, Primitive.EmptyValue);
			}
		}

		[Properties]
		public IEnumerable<Property> Properties
		{
			get
			{
				if (FilePath.HasValue())
				{
					// Until the wrapper is built, no properties are exposed.
					if (_wrapper == null)
						yield break;

					foreach (var input in _wrapper.Inputs)
					{
						PropertyAttribute attribute = GetAttribute(input);

						// Inputs whose type has no matching attribute are not editable.
						if (attribute != null)
							yield return new Property_Dynamic(this, input.Name, attribute, input.Type, indicator => Get(input), (indicator, value) => Set(input, value));
					}

					for (int i = 0; i < _wrapper.Buffers.Count; i++)
					{
						// A per-iteration copy, since the lambdas below would otherwise all
						// capture the final value of the shared loop variable.
						int index = i;

						string baseID = "Line" + index;
						string baseName = "Line #{0}".R(index.ToString());
						// Each buffer gets color, width and style properties, labeled with the
						// buffer's Label or "Line #n".
						yield return new Property_Dynamic(this, baseName + "Color", new ColorPropertyAttribute(baseID + "Color", _wrapper.Buffers[index].Label.DefaultValue(baseName) + " Color"), typeof(Color),
							indicator => _wrapper.Buffers[index].Color, (indicator, value) => _wrapper.Buffers[index].Color = (Color)value);
						yield return new Property_Dynamic(this, baseName + "Width", new IntPropertyAttribute(baseID + "Width", _wrapper.Buffers[index].Label.DefaultValue(baseName) + " Width", true), typeof(int),
							indicator => _wrapper.Buffers[index].LineWidth, (indicator, value) => _wrapper.Buffers[index].LineWidth = (int)value);
						yield return new Property_Dynamic(this, baseName + "Style", new EnumPropertyAttribute(baseID + "Style", _wrapper.Buffers[index].Label.DefaultValue(baseName) + " Style"), typeof(LineStyles),
							indicator => Convert(_wrapper.Buffers[index].LineStyle), (indicator, value) => _wrapper.Buffers[index].LineStyle = Convert((LineStyles)value));
					}
				}
			}
		}

		/// <summary>
		/// Styles not listed fall back to solid, in both directions.
		/// </summary>
		ENUM_LINE_STYLE Convert(LineStyles style)
		{
			switch (style)
			{
				case LineStyles.Solid: return ENUM_LINE_STYLE.STYLE_SOLID;
				case LineStyles.Dot: return ENUM_LINE_STYLE.STYLE_DOT;
				case LineStyles.DashDot: return ENUM_LINE_STYLE.STYLE_DASHDOT;
				case LineStyles.Dash: return ENUM_LINE_STYLE.STYLE_DASH;
			}
			return ENUM_LINE_STYLE.STYLE_SOLID;
		}

		LineStyles Convert(ENUM_LINE_STYLE style)
		{
			switch (style)
			{
				case ENUM_LINE_STYLE.STYLE_SOLID: return LineStyles.Solid;
				case ENUM_LINE_STYLE.STYLE_DOT: return LineStyles.Dot;
				case ENUM_LINE_STYLE.STYLE_DASHDOT: return LineStyles.DashDot;
				case ENUM_LINE_STYLE.STYLE_DASH: return LineStyles.Dash;
			}
			return LineStyles.Solid;
		}

		public override void Reload()
		{
			lock (this)
			{
				// Saved settings are reapplied before the wrapper is disposed; the next paint
				// builds a fresh wrapper.
				if (Settings.HasValue())
					this.Deserialize(Settings);

				if (_wrapper != null)
				{
					_wrapper.Dispose();
					_wrapper = null;
				}
			}
		}

		public override void ResetToDefaults()
		{
			// The file path survives the reset while saved settings are cleared, so the rebuilt
			// indicator starts from its own defaults.
			var filePath = FilePath;
			base.ResetToDefaults();
			FilePath = filePath;
			Settings = null;
			Reload();
		}

		object Get(PropertyWrapper sourceInput)
		{
			// Looked up by name in the current wrapper, so properties created before a reload
			// still reach the new wrapper's inputs.
			var input = _wrapper.Inputs.FirstOrDefault(x => x.Name == sourceInput.Name);
			if (input != null)
				return input.Value;
			return null;
		}

		void Set(PropertyWrapper sourceInput, object value)
		{
			var input = _wrapper.Inputs.FirstOrDefault(x => x.Name == sourceInput.Name);
			if (input != null)
			{
				// MqlBool and MqlString inputs need the raw value wrapped by constructing their
				// own type around it.
				if (input.Type.Name == "MqlBool")
					value = Activator.CreateInstance(input.Type, value);
				if (input.Type.Name == "MqlString")
					value = Activator.CreateInstance(input.Type, value);

				input.Value = value;
			}
		}

		PropertyAttribute GetAttribute(PropertyWrapper input)
		{
			var sourceType = GetSourceType(input);
			// The source "color" type is checked first, so it wins over the plain type checks
			// below.
			if (sourceType == "color")
				return new MqlColorPropertyAttribute(input.Name, PropertyDescription(input));
			if (input.Type == typeof(System.Drawing.Color))
				return new ColorPropertyAttribute(input.Name, PropertyDescription(input));
			if (input.Type == typeof(DateTime))
				return new DateTimePropertyAttribute(input.Name, PropertyDescription(input));
			if (input.Type == typeof(double))
				return new DoublePropertyAttribute(input.Name, PropertyDescription(input));
			if (input.Type == typeof(double))
				return new DoublePropertyAttribute(input.Name, PropertyDescription(input));
			if (input.Type.IsEnum)
				return new EnumPropertyAttribute(input.Name, PropertyDescription(input));
			if (input.Type == typeof(string))
				return new StringPropertyAttribute(input.Name, PropertyDescription(input));
			if (input.Type == typeof(int))
				return new IntPropertyAttribute(input.Name, PropertyDescription(input), true);
			if (input.Type.Name == "MqlBool")
				return new BoolPropertyAttribute(input.Name, PropertyDescription(input));
			if (input.Type == typeof(string))
				return new StringPropertyAttribute(input.Name, PropertyDescription(input));
			if (input.Type.Name == "MqlString")
				return new StringPropertyAttribute(input.Name, PropertyDescription(input));
			return null;
		}

		string GetSourceType(PropertyWrapper input)
		{
			// Only the first attribute is inspected; the loop returns on its first pass.
			foreach (var attr in input.Attributes)
			{
				var wrapper = new ObjectWrapper(attr);
				var type = wrapper.GetPropertyWrapper("Type");
				if (type == null)
					return null;
				if (type.Value == null)
					return null;
				return type.Value.ToString();
			}
			return null;
		}

		string PropertyDescription(PropertyWrapper input)
		{
			// The first attribute carrying a Description supplies the label, defaulting to the
			// input name.
			foreach (var attr in input.Attributes.Select(x => new ObjectWrapper(x)))
				if (attr.GetPropertyWrapper("Description") != null)
					return ((string)attr.GetPropertyWrapper("Description").Value).DefaultValue(input.Name);
			return input.Name;
		}

		public string Error
		{
			get
			{
				// Checks run in order: load failure, compile errors, version, then any runtime
				// exception.
				if (Loader == null)
				{
					return "Can't load indicator";
				}

				if (Loader.HasErrors)
				{
					return string.Join("\r\n", Loader.Errors.Select(x => x.ToString()));
				}

				if (Loader.Version.NaturalCompareTo(Product.Version) > 0)
				{
					return "This indicator requires {0} v{1} or higher".R(Product.Name, Loader.Version);
				}

				var exception = Exception;
				if (exception != null)
					return "Exception: " + exception.GetType() + "\r\n" + exception.Message + "\r\n" + exception.StackTrace.Replace(Loader.TempSourcePath, FilePath);

				return null;
			}
		}

		public override Cursor OnMouseMove(MultiChart multiChart)
		{
			if (Wrapper != null)
				Wrapper.OnMouseMove(multiChart.MousePoint, new MqlMouseState { ControlKey = (multiChart.Keys & Keys.Control) != 0, ShiftKey = (multiChart.Keys & Keys.Shift) != 0 });

			return base.OnMouseMove(multiChart);
		}

		public override Cursor OnMouseDown(MultiChart multiChart)
		{
			// A press is sent as a mouse move with the left button set.
			if (Wrapper != null)
				Wrapper.OnMouseMove(multiChart.MousePoint, new MqlMouseState { LeftButton = true, ControlKey = (multiChart.Keys & Keys.Control) != 0, ShiftKey = (multiChart.Keys & Keys.Shift) != 0 });

			return base.OnMouseDown(multiChart);
		}

		public override Cursor OnMouseUp(MultiChart multiChart)
		{
			// Release is sent as a click with the left button set.
			if (Wrapper != null)
				Wrapper.OnMouseClick(multiChart.MousePoint, new MqlMouseState { LeftButton = true, ControlKey = (multiChart.Keys & Keys.Control) != 0, ShiftKey = (multiChart.Keys & Keys.Shift) != 0 });

			return base.OnMouseUp(multiChart);
		}
	}
}
