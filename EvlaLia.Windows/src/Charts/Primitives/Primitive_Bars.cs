/*
 * Draws vertical bars as Primitive_Line segments, one per time stamp, rising from zero or from a
 * second series' value up to the first series' value, and takes its value range from those lines.
 * Zero and EmptyValue points produce no bar.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace EvlaLia.Windows.Charts.Primitives
{
	public class Primitive_Bars : Primitive
	{
		public readonly Pen Pen;
		readonly Primitive_Line[] Lines;
		public Primitive_Bars(Chart chart, Pen pen, IEnumerable<KeyValuePair<System.DateTime, double>> points)
			: base(chart)
		{
			this.Pen = pen;
			AntiAlias = true;
			Clipped = true;
			Lines = points.Where(point => point.Value != 0).Where(point => point.Value != EmptyValue).Select(point => new Primitive_Line(chart, pen, point.Key, 0, point.Key, point.Value)).ToArray();
			// The range is folded from each line's own MinValue and MaxValue.
			foreach (var line in Lines)
			{
				if (MinValue > line.MinValue)
					MinValue = line.MinValue;
				if (MaxValue < line.MaxValue)
					MaxValue = line.MaxValue;
			}
		}

		public Primitive_Bars(Chart chart, Pen pen, IEnumerable<KeyValuePair<System.DateTime, double>> points, IEnumerable<KeyValuePair<System.DateTime, double>> points2)
			: base(chart)
		{
			this.Pen = pen;
			AntiAlias = true;
			Clipped = true;
			var points2dict = points2.ToDictionary();
			// The base of each bar is points2's value at the same time, or 0 when that time is
			// absent; a bar whose top or base is EmptyValue is dropped.
			Lines = points.Where(point => point.Value != 0).Where(point => point.Value != EmptyValue && point2(point.Key) != EmptyValue).Select(point => new Primitive_Line(chart, pen, point.Key, point2(point.Key), point.Key, point.Value)).ToArray();
			foreach (var line in Lines)
			{
				if (MinValue > line.MinValue)
					MinValue = line.MinValue;
				if (MaxValue < line.MaxValue)
					MaxValue = line.MaxValue;
			}

			double point2(System.DateTime x)
			{
				return points2dict.GetValue(x, 0);
			}
		}

		public override void Draw(GDI gdi)
		{
			foreach (var line in Lines)
			{
				line.Clipped = Clipped;
				line.AntiAlias = AntiAlias;
				line.Highlighted = Highlighted;
				line.Draw(gdi);
			}
		}

		/// <summary>
		/// Only point hit tests are overridden; rectangle tests use the base version and return
		/// false.
		/// </summary>
		public override bool HitTest(Point point)
		{
			if (!Chart.HitTest(point))
				return false;
			foreach (var line in Lines)
				if (line.HitTest(point))
					return true;
			return false;
		}
	}
}
