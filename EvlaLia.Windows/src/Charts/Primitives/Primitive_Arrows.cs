/*
 * Draws a marker symbol in Wingdings at each of a set of points by building one Primitive_Text per
 * point, then copies its own flags to every marker before drawing them inside one surface layer.
 * Hit tests succeed when any marker's text rectangle is hit, so they can only succeed after a Draw
 * has computed those rectangles.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace EvlaLia.Windows.Charts.Primitives
{
	public class Primitive_Arrows : Primitive
	{
		Primitive_Text[] Arrows;

		public readonly int Size;
		public readonly Color Color;
		public readonly string Symbol = "o";

		public Primitive_Arrows(Chart chart, Point[] points, string symbol, int size, Color color)
			: base(chart)
		{
			// Any exception while building the markers leaves an empty array, so the primitive
			// draws nothing and never hits.
			try
			{
				Symbol = symbol;
				Clipped = true;
				Size = size;
				Color = color;
				if (points.Length > 0)
				{
					Arrows = new Primitive_Text[points.Length];
					for (int i = 0; i < points.Length; i++)
						Arrows[i] = new Primitive_Text(chart, points[i].X, points[i].Y, Symbol, Locations.Middle, GDI.Font("Wingdings", Size), color);
				}
				else
					Arrows = new Primitive_Text[0];
			}
			catch
			{ Arrows = new Primitive_Text[0]; }
		}
		public Primitive_Arrows(Chart chart, IEnumerable<KeyValuePair<DateTime, double>> points, string symbol, int size, Color color)
			: base(chart)
		{
			try
			{
				Symbol = symbol;
				Clipped = true;
				Size = size;
				Color = color;
				// ToArray forces the lazy MinMax to run, which fills MinValue and MaxValue from
				// the trailing points. With fewer than two points no markers are made, and
				// EmptyValue points are skipped.
				var arrows = MinMax(points).ToArray();
				if (arrows.Length > 1)
				{
					var arrowsList = new List<Primitive_Text>();
					foreach (var pair in arrows)
						if (pair.Value != EmptyValue)
							arrowsList.Add(new Primitive_Text(chart, pair.Key, pair.Value, Symbol, Locations.Middle, GDI.Font("Wingdings", Size), color));
					Arrows = arrowsList.ToArray();
				}
				else
					Arrows = new Primitive_Text[0];
			}
			catch { Arrows = new Primitive_Text[0]; }
		}
		public override void Draw(GDI gdi)
		{
			using (gdi.Surface.BeginLayer())
				foreach (var arrow in Arrows)
				{
					arrow.AntiAlias = AntiAlias;
					arrow.Clipped = Clipped;
					arrow.Highlighted = Highlighted;
					arrow.Transparency = Transparency;
					arrow.Draw(gdi);
				}
		}

		public override bool HitTest(Point point)
		{
			// A point outside this chart's pane never hits, whatever the markers' rectangles say.
			if (!Chart.HitTest(point))
				return false;

			foreach (var rectangle in Arrows)
				if (rectangle.HitTest(point))
					return true;

			return false;
		}
		public override bool HitTest(Rectangle rectangle)
		{
			foreach (var rect in Arrows)
				if (rect.HitTest(rectangle))
					return true;

			return false;
		}
	}
}
