/*
 * Adapts a compiled custom indicator instance to the chart, reaching every member by name through
 * ObjectWrapper. The constructor reads the class's IndicatorAttribute into readonly metadata. It
 * also wraps each property marked InputAttribute or OutputAttribute as an Input or Output bound to
 * the live instance. The host then sets Ticker, Timeframe, DateTime, Bars and Ticks, calls
 * Calculate, and reads each Output.Value. The indicator's own bar and tick classes only need
 * members with the expected names.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Collections;
using System.Reflection;
using EvlaLia.Data.Quotes;
using EvlaLia.Data.Quotes.Bars;
using EvlaLia.Data.Quotes.Ticks;
using EvlaLia.Data.Quotes.Timeframes;
using EvlaLia.Reflection;

namespace EvlaLia.Windows.Charts.Indicators.Custom
{
	public class CustomIndicatorWrapper : IDisposable
	{
		private readonly ObjectWrapper Indicator;

		public readonly Int32 Version;
		public readonly Boolean Volumes;
		public readonly String Name;
		public readonly Boolean SeparateChart;
		public readonly Double FixedMinimum;
		public readonly Double FixedMaximum;
		public readonly Double[] Levels;
		public readonly String Timeframes;
		public readonly Input[] Inputs;
		public readonly Output[] Outputs;

		public CustomIndicatorWrapper(ObjectWrapper indicator)
		{
			Indicator = indicator;

			var indicatorAttribute = indicator.TypeWrapper.Attributes.FirstOrDefault(x => x.GetType().Name == "IndicatorAttribute");
			// A type without the attribute cannot be described, so construction fails here rather
			// than later.
			if (indicatorAttribute == null)
				throw new NotSupportedException();
			var attribute = new ObjectWrapper(indicatorAttribute);
			// Each cast requires the attribute member to have exactly this type; a mismatch throws
			// InvalidCastException from the constructor.
			Version = (Int32)attribute["Version"];
			Name = (String)attribute["Name"];
			SeparateChart = (Boolean)attribute["SeparateChart"];
			FixedMinimum = (Double)attribute["FixedMinimum"];
			FixedMaximum = (Double)attribute["FixedMaximum"];
			// Levels is a space-separated list where non-numeric tokens are dropped, e.g. "30 70
			// x" gives [30, 70]; a null string gives an empty array.
			Levels =
				(((String)(attribute["Levels"]) ?? "") // ?? used to handle value missing
					.SplitWithoutEmptyEntries(" ", StringSplitOptions.RemoveEmptyEntries))
						.Where(x => x.IsDouble()).Select(x => x.ToDouble())
							.ToArray();
			Timeframes = (String)attribute["Timeframes"];
			Volumes = (Boolean)attribute["Volumes"];

			var inputs = new List<Input>();
			var outputs = new List<Output>();
			// One property can carry both attributes and then appears in both Inputs and Outputs.
			foreach (var property in Indicator.TypeWrapper.Properties.Values)
			{
				var inputAttribute = property.Attributes.FirstOrDefault(x => x.GetType().Name == "InputAttribute");
				if (inputAttribute != null)
				{
					var attr = new ObjectWrapper(inputAttribute);
					var input = new Input(Indicator, property)
					{
						Name = ((String)attr["Name"]),
						MinValue = (Double)attr["MinValue"],
						MaxValue = (Double)attr["MaxValue"]
					};
					inputs.Add(input);
				}

				var outputAttribute = property.Attributes.FirstOrDefault(x => x.GetType().Name == "OutputAttribute");
				if (outputAttribute != null)
				{
					var attr = new ObjectWrapper(outputAttribute);
					var output = new Output(Indicator, property)
					{
						Name = ((String)attr["Name"]),
						Type = ((Object)attr["Type"]).ToString().ToEnum(Output.Types.Line),
						Color = (((String)attr["Color"]).ToColor(Color.Red)),
						Thickness = ((Int32)attr["Thickness"]),
						Style = ((Object)attr["Style"]).ToString().ToEnum(LineStyles.Solid)
					};
					outputs.Add(output);
				}
			}

			Inputs = inputs.ToArray();
			Outputs = outputs.ToArray();
		}

		public void Dispose()
		{

		}

		/// <summary>
		/// Only the names of the ticker and timeframe are passed, so the indicator sees plain
		/// strings.
		/// </summary>
		public Ticker Ticker { set { Indicator["Ticker"] = value.Name; } }
		public Timeframe Timeframe { set { Indicator["Timeframe"] = value.Name; } }
		public DateTime DateTime { set { Indicator["DateTime"] = value; } }
		public Bar[] Bars
		{
			set
			{
				// The element type of the indicator's Bars array; if that property is not an array
				// this is null and the setter does nothing.
				var type = Indicator.TypeWrapper.Properties["Bars"].Type.GetElementType();
				if (type != null)
				{
					IList array = Array.CreateInstance(type, value.Length);
					var i = 0;
					foreach (var bar in value)
					{
						// Every chart bar is copied into a fresh instance of the indicator's own
						// bar type on each assignment, so the indicator never holds the chart's
						// objects.
						var obj = new ObjectWrapper(Activator.CreateInstance(type))
						{
							["DateTime"] = bar.DateTime,
							["Open"] = bar.Open,
							["High"] = bar.High,
							["Low"] = bar.Low,
							["Close"] = bar.Close,
							["Volume"] = bar.Volume
						};
						array[i++] = obj.Object;
					}

					Indicator["Bars"] = array;
				}
			}
		}
		public Tick[] Ticks
		{
			set
			{
				// Same copying scheme as Bars, with only DateTime, Bid and Ask transferred.
				var type = Indicator.TypeWrapper.Properties["Ticks"].Type.GetElementType();
				if (type != null)
				{
					var array = Array.CreateInstance(type, value.Length) as IList;
					var i = 0;
					foreach (var tick in value)
					{
						var obj = new ObjectWrapper(Activator.CreateInstance(type))
						{
							["DateTime"] = tick.DateTime,
							["Bid"] = tick.Bid,
							["Ask"] = tick.Ask
						};
						array[i++] = obj.Object;
					}
					Indicator["Ticks"] = array;
				}
			}
		}

		public void Calculate()
		{
			// Reflection invocation; exceptions thrown inside the indicator arrive wrapped, which
			// Indicator_Custom unwraps.
			Indicator.Invoke("Calculate", null);
		}

		/// <summary>
		/// Exposes one indicator property as an editable input; Value reads and writes the live
		/// instance directly.
		/// </summary>
		public class Input
		{
			private readonly ObjectWrapper Indicator;
			private readonly TypeWrapper.Property Property;

			public String Name;
			public Double MinValue;
			public Double MaxValue;

			public Input(ObjectWrapper indicator, TypeWrapper.Property property)
			{
				Indicator = indicator;
				Property = property;
			}

			public String PropertyName { get { return Property.Name; } }
			public Type Type { get { return Property.Type; } }

			public Object Value
			{
				get { return Property.Get(Indicator.Object); }
				set { Property.Set(Indicator.Object, value); }
			}
		}

		/// <summary>
		/// Exposes one result array plus its drawing settings; the field defaults apply only until
		/// the constructor overwrites them from OutputAttribute.
		/// </summary>
		public class Output
		{
			private readonly ObjectWrapper Indicator;
			private readonly TypeWrapper.Property Property;

			public String Name;
			public Types Type = Types.Curve;
			public Color Color = Color.Red;
			public Int32 Thickness = 1;
			public LineStyles Style;

			public Output(ObjectWrapper indicator, TypeWrapper.Property property)
			{
				Indicator = indicator;
				Property = property;
			}

			public String PropertyName { get { return Property.Name; } }

			public Double[] Value
			{
				// The indicator property must be a double[]; any other type fails this cast.
				get { return ((Double[])(Property.Get(Indicator.Object))); }
				set { Property.Set(Indicator.Object, value); }
			}

			[Obfuscation(Exclude = true, ApplyToMembers = true)]
			public enum Types { Line, Curve, Bars }
		}
	}
}
