/*
 * Chart indicator backed by a user-supplied C# file. Loader compiles the file lazily and reuses
 * the cache, and Wrapper lazily instantiates the compiled class and applies saved Settings. Each
 * Primitives call pushes the chart's data into the wrapper and prefills every output with a
 * no-value marker. It then runs Calculate and turns each output into a curve, line or bar
 * primitive. Compile errors and runtime exceptions become a single error primitive instead of
 * breaking the chart. Properties publishes the indicator's inputs and per-output colour, width and
 * style so they can be edited and serialised. Reload and ResetToDefaults drop the wrapper so the
 * next access rebuilds it.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using EvlaLia.Data.Quotes.Bars;
using EvlaLia.Reflection;
using EvlaLia.Reflection.Properties;
using EvlaLia.Windows.Charts.Indicators.Custom;
using EvlaLia.Windows.Charts.Primitives;
using EvlaLia.Windows.Editors.Attributes;

namespace EvlaLia.Windows.Charts.Indicators
{
	[Indicator("Custom")]
	public class Indicator_Custom : Indicator
	{
		[StringProperty("FilePath", "File Path")]
		public string FilePath;

		private CustomIndicatorLoader _loader;
		private CustomIndicatorWrapper _wrapper;

		/// <summary>
		/// NoValueOutput and MinValueOutput share double.MinValue, so ConvertOutput rejects
		/// prefilled slots by either test.
		/// </summary>
		private const double NoValueOutput = double.MinValue;
		private const double MinValueOutput = double.MinValue;
		private const double MaxValueOutput = double.MaxValue;

		/// <summary>
		/// Set by Primitives on failure and read by Error; cleared at the start of every Primitives
		/// call.
		/// </summary>
		private Exception Exception;

		/// <summary>
		/// Falls back to the file name whenever the wrapper cannot be built, so the chart can still
		/// label a broken indicator.
		/// </summary>
		public override string Name { get { return Loader == null || Loader.HasErrors ? FilePath.FileNameWithoutExtention() : Wrapper.Name; }}

		/// <summary>
		/// Null for an empty FilePath; otherwise the shared, content-keyed loader from
		/// CustomIndicatorLoader.Load.
		/// </summary>
		public CustomIndicatorLoader Loader { get { return _loader ?? (_loader = CustomIndicatorLoader.Load(FilePath)); } }

		public CustomIndicatorWrapper Wrapper
		{
			get
			{
				if (_wrapper == null)
				{
					_wrapper = Loader.CreateWrapper();

					// Saved settings are applied to the freshly created instance and then cleared,
					// so later Wrapper reads do not reapply them.
					if (Settings.HasValue())
					{
						ObjectProperties.Deserialize(this, Settings);
						ObjectProperties.Deserialize(this, Settings);
					}
					Settings = null;
				}

				return _wrapper;
			}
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

		public override int MinBarCount { get { return 100; } }

		public override IEnumerable<Primitive> Primitives(Chart chart, GDI gdi)
		{
			Exception = null;
			try
			{
				// ToArray forces the lazy iterator to run inside the try; otherwise exceptions
				// from the indicator would surface later, during enumeration by the caller.
				return InternalPrimitives(chart, gdi).ToArray();
			}
			catch (Exception e)
			{
				// Reflection wraps the indicator's own exception in TargetInvocationException, so
				// the inner one is kept to show the user's actual error.
				Exception = e is System.Reflection.TargetInvocationException ? e.InnerException : e;
			}

			return new[] { new Primitive_Error(chart, Error)};
		}

		private IEnumerable<Primitive> InternalPrimitives(Chart chart, GDI gdi)
		{
			// Compile errors short-circuit drawing before any wrapper is created.
			if (Error.HasValue())
			{
				yield return new Primitive_Error(chart, Error);
				yield break;
			}

			Wrapper.Ticker = chart.MultiChart.Ticker;
			Wrapper.Timeframe = chart.Timeframe;
			Wrapper.DateTime = chart.MultiChart.DateTime;
			var volumeCalculator = chart.MultiChart.Ticker.GetVolumeCalculator(chart.Timeframe);
			// Volumes are filled in only when the indicator asks for them and bars are at most one
			// day wide. Only bars with zero volume are touched, and this changes the chart's own
			// bar objects.
			if (Wrapper.Volumes && chart.Timeframe.BarWidth <= TimeSpan.FromDays(1))
				foreach (var bar in chart.MultiChart.Bars)
					if (bar.Volume == 0)
						bar.Volume = volumeCalculator[bar.DateTime];
			Wrapper.Bars = chart.MultiChart.Bars;
			Wrapper.Ticks = chart.MultiChart.Ticks;

			foreach (var output in Wrapper.Outputs)
			{
				// Every slot starts at NoValueOutput, so bars the indicator never writes are
				// skipped by ConvertOutput instead of being drawn.
				var vs = new double[chart.MultiChart.Bars.Length];
				for (var i = 0; i < vs.Length; i++)
					vs[i] = NoValueOutput;
				output.Value = vs;
			}

			Wrapper.Calculate();

			foreach (var output in Wrapper.Outputs)
			{
				// The pen starts solid and the switch only changes its dash; any style not listed
				// stays solid.
				var pen = gdi.Pen(output.Color, DashStyle.Solid, output.Thickness);

				switch (output.Style)
				{
					case LineStyles.Solid:
						pen.DashStyle = DashStyle.Solid;
						break;

					case LineStyles.Dot:
						pen.DashStyle = DashStyle.Dot;
						break;

					case LineStyles.Dash:
						pen.DashStyle = DashStyle.Dash;
						break;

					case LineStyles.DashDot:
						pen.DashStyle = DashStyle.DashDot;
						break;
				}

				switch (output.Type)
				{
					case CustomIndicatorWrapper.Output.Types.Curve:
						yield return new Primitive_Curve(chart, pen, ConvertOutput(chart, output.Value));
						break;

					case CustomIndicatorWrapper.Output.Types.Line:
						yield return new Primitive_Lines(chart, pen, ConvertOutput(chart, output.Value));
						break;

					case CustomIndicatorWrapper.Output.Types.Bars:
						yield return new Primitive_Bars(chart, pen, ConvertOutput(chart, output.Value));
						break;
				}
			}
		}

		/// <summary>
		/// Pairs values with bar dates up to the shorter of the two arrays, dropping the sentinel
		/// and the double extremes; e.g. [double.MinValue, 1.5, double.MaxValue] yields only
		/// (Bars[1].DateTime, 1.5).
		/// </summary>
		private IEnumerable<KeyValuePair<DateTime, double>> ConvertOutput(Chart chart, double[] values)
		{
			for (var i = 0; i < Math.Min(chart.MultiChart.Bars.Length, values.Length); i++)
			{
				var v = values[i];
				if (v != NoValueOutput && v > MinValueOutput && v < MaxValueOutput)
				{
					yield return new KeyValuePair<DateTime, double>(chart.MultiChart.Bars[i].DateTime, v);
				}
			}
		}


		[Reflection.Properties.Properties]
		public IEnumerable<Property> Properties
		{
			get
			{
				// Do not fail whole chart, just for this indicator
				if (Loader == null || Loader.HasErrors)
					yield break;

				// Inputs whose type GetAttribute does not map, such as bool, are not published.
				foreach (var input in Wrapper.Inputs)
				{
					var attribute = GetAttribute(input);
					if (attribute != null)
						yield return new Property_Dynamic(
										this,
										input.PropertyName,
										attribute,
										input.Type,
										indicator => Get(indicator, input),
										(indicator, value) => Set(indicator, input, value)
									);
				}

				foreach (var output in Wrapper.Outputs)
				{
					// Colour, width and style are published per output as Name+"Color", "Width"
					// and "Style"; the getters fall back to red, 1 and Solid when the target has
					// no matching output.
					yield return new Property_Dynamic(
										this,
										output.PropertyName + "Color",
										new ColorPropertyAttribute(output.PropertyName + "Color", "{0} Color".Translate().R(output.Name)),
										typeof(Color),
										indicator =>
										{
											var v = Bind(indicator, output);
											if (v != null)
												return v.Color;
											return Color.Red;
										},
										(indicator, value) =>
										{
											var v = Bind(indicator, output);
											if (v != null)
												v.Color = (Color)value;
										}
									);

					yield return new Property_Dynamic(
										this,
										output.PropertyName + "Width",
										new IntPropertyAttribute(output.PropertyName + "Width", "{0} Width".Translate().R(output.Name), true) { MinValue = 1 },
										typeof(int),
										indicator =>
										{
											var v = Bind(indicator, output);
											if (v != null)
												return v.Thickness;
											return 1;
										},
										(indicator, value) =>
										{
											var v = Bind(indicator, output);
											if (v != null)
												v.Thickness = (int)value;
										}
									);

					yield return new Property_Dynamic(
										this,
										output.PropertyName + "Style",
										new EnumPropertyAttribute(output.PropertyName + "Style", "{0} Style".Translate().R(output.Name)),
										typeof(LineStyles),
										indicator =>
										{
											var v = Bind(indicator, output);
											if (v != null)
												return v.Style;
											return LineStyles.Solid;
										},
										(indicator, value) =>
										{
											var v = Bind(indicator, output);
											if (v != null)
												v.Style = (LineStyles)value;
										}
									);
				}
			}
		}

		/// <summary>
		/// Resolved against this instance's Wrapper by display Name, so it returns null when
		/// compilation failed or no input has that name.
		/// </summary>
		private Object Get(Object sourceIndicator, CustomIndicatorWrapper.Input sourceInput)
		{
			if (Loader.HasErrors)
				return null;
			var input = Wrapper.Inputs.FirstOrDefault(x => x.Name == sourceInput.Name);
			if (input != null)
				return input.Value;
			return null;
		}

		private void Set(Object sourceIndicator, CustomIndicatorWrapper.Input sourceInput, Object value)
		{
			if (Loader.HasErrors)
				return;
			var input = Wrapper.Inputs.FirstOrDefault(x => x.Name == sourceInput.Name);
			if (input != null)
				input.Value = value;
		}

		/// <summary>
		/// Unlike Get and Set, looks up the output on the indicator passed in; this requires it to
		/// be an Indicator_Custom.
		/// </summary>
		private CustomIndicatorWrapper.Output Bind(Object obj, CustomIndicatorWrapper.Output output)
		{
			if (Loader.HasErrors)
				return null;
			return ((Indicator_Custom)obj).Wrapper.Outputs.FirstOrDefault(x => x.Name == output.Name);
		}

		/// <summary>
		/// Maps an input's CLR type to an editor attribute. For int, bounds equal to the double
		/// extremes become the int extremes; other bounds are truncated, e.g. 2.7 becomes 2.
		/// </summary>
		private PropertyAttribute GetAttribute(CustomIndicatorWrapper.Input input)
		{
			if (input.Type == typeof(Color))
				return new ColorPropertyAttribute(input.PropertyName, input.Name);

			if (input.Type == typeof(DateTime))
				return new DateTimePropertyAttribute(input.PropertyName, input.Name);

			if (input.Type == typeof(double))
				return new DoublePropertyAttribute(input.PropertyName, input.Name);

			if (input.Type == typeof(double))
				return new DoublePropertyAttribute(input.PropertyName, input.Name);

			if (input.Type.IsEnum)
				return new EnumPropertyAttribute(input.PropertyName, input.Name);

			if (input.Type == typeof(string))
				return new StringPropertyAttribute(input.PropertyName, input.Name);

			if (input.Type == typeof(int))
				return new IntPropertyAttribute(input.PropertyName, input.Name, true)
				{
					MinValue = (input.MinValue == MinValueOutput) ? int.MinValue : (int)input.MinValue,
					MaxValue = (input.MaxValue == MaxValueOutput) ? int.MaxValue : (int)input.MaxValue
				};
			return null;
		}

		public override void Reload()
		{
			// With saved settings they are applied; otherwise the current values are captured so
			// the rebuilt wrapper can receive them.
			if (Settings.HasValue())
				ObjectProperties.Deserialize(this, Settings);
			else
				Settings = ObjectProperties.Serialize(this);
			// Dropping the wrapper makes the next Wrapper access create a new instance and apply
			// Settings.
			if (_wrapper != null)
			{
				_wrapper.Dispose();
				_wrapper = null;
			}
		}

		public override void ResetToDefaults()
		{
			// FilePath is kept across the base reset so the same file is reloaded, and clearing
			// Settings makes Reload capture the defaults.
			var filePath = FilePath;
			base.ResetToDefaults();
			FilePath = filePath;
			Settings = null;
			Reload();
		}

		private string Error
		{
			get
			{
				// Compiler errors take precedence, one per line. Otherwise the exception's stack
				// trace has the temporary source path replaced with FilePath, so its line
				// references name the user's file.
				if (Loader != null && Loader.HasErrors)
					return String.Join("\r\n", Loader.Errors.Select(x => x.ToString()));
				var ex = Exception;
				if (ex != null)
					return ("Exception: " + ex.GetType() + "\r\n" + ex.Message + "\r\n" + (Loader == null ? ex.StackTrace : ex.StackTrace.Replace(Loader.TempSourcePath, FilePath)));
				return null;
			}
		}
	}
}
