/*
 * Saves and restores a MultiChart layout as a template stream. The stream holds a signature, a
 * format version, the timeframe name, the first chart's type name with its properties, each
 * chart's own data, and finally the multi-chart settings. Read expects exactly the order Write
 * produces. Write emits version 2, while Read also accepts version 1 and loads its chart data
 * through OldLoad. MultiChart must be assigned before either call.
 */
using Scriban;
using System;
using System.Linq;

using EvlaLia.Data.Quotes.Timeframes;
using EvlaLia.Reflection;
using EvlaLia.Streams.Readers;
using EvlaLia.Streams.Writers;
using EvlaLia.Windows.Charts.Helpers;
using EvlaLia.Windows.Charts.Indicators;
using EvlaLia.Windows.Charts.Types;
using EvlaLia.Windows.Common;

namespace EvlaLia.Windows.Charts
{
	public class ChartTemplate
	{
		public MultiChart MultiChart;

		public void Write(Writer writer)
		{
			writer.Write("EvlaLia.Template");
			writer.Write(2);
			writer.Write(MultiChart.Timeframe.Name);
			// Newlines in the property text are escaped as a literal backslash-n so the name and
			// properties fit in one string; Read reverses this.
			writer.Write(ChartType.Factory.GetName(MultiChart.FirstChart.Type) + " " + new ObjectProperties(MultiChart.FirstChart.Type).Text.Replace("\n", "\\n"));
			MultiChart.FirstChart.Save(writer);
			// The count excludes the first chart, which was already written above.
			writer.Write(MultiChart.Charts.Count - 1);
			foreach (var chart in MultiChart.Charts.Skip(1))
			{
				chart.Save(writer);
			}

			writer.Write(new ObjectProperties(MultiChart.Settings).Text);
		}

		public void Read(Reader reader)
		{
			if (reader.ReadString() != "EvlaLia.Template")
			{
				throw new NotSupportedException("Invalid template signature");
			}

			var version = reader.ReadInt32();
			if (version != 1 && version != 2)
			{
				throw new NotSupportedException("Invalid template version");
			}

			// Every chart except the first is removed, so the charts loaded below replace the
			// current layout rather than adding to it.
			while (MultiChart.Charts.Count > 1)
			{
				MultiChart.Charts.RemoveAt(1);
			}

			MultiChart.Timeframe = Timeframe.Get(reader.ReadString());

			// Splits at the first space only, giving the type name and, when present, its property
			// text.
			var type = reader.ReadString().Split(new[] { ' ' }, 2);
			if (ChartType.Factory.Contains(type[0]))
			{
				var basicType = ChartType.Factory.CreateInstance(type[0]);
				if (type.Length > 1)
				{
					var text = type[1].Replace("\\n", "\n");
					ObjectProperties.Deserialize(basicType, text);
				}

				MultiChart.FirstChart.Type = basicType;
			}
			else
			{
				// An unknown type name falls back to a candlestick type, and any stored properties
				// are ignored.
				MultiChart.FirstChart.Type = new ChartType_Bars_Candlestick();
			}

			if (version == 1)
			{
				MultiChart.FirstChart.OldLoad(reader);
			}
			else
			{
				MultiChart.FirstChart.Load(reader);
			}

			MultiChart.FirstChart.Helpers.Add(new Helper_Shifter());
			MultiChart.FirstChart.Name = null;

			var count = reader.ReadInt32();
			for (var index = 0; index < count; index++)
			{
				// Each extra chart becomes an indicator pane with a placeholder 100x100 rectangle,
				// and is linked to the MultiChart before its data is loaded.
				var chart = new Chart { Type = new ChartType_Indicators(), Rect = new System.Drawing.Rectangle(0, 0, 100, 100) };
				MultiChart.Charts.Add(chart);
				chart.MultiChart = MultiChart;
				if (version == 1)
				{
					chart.OldLoad(reader);
				}
				else
				{
					chart.Load(reader);
				}
			}

			new ObjectProperties(MultiChart.Settings).Text = reader.ReadString();
		}
	}
}
