/*
 * Draws one horizontal price level on the first chart of a MultiChart, placed with a click and
 * dragged vertically. Progress is reported through the Moving and PipeUpdated events. IsValidValue
 * can veto any price the mouse points at, which shows a No cursor instead. An optional distance
 * marker runs from the level to TargetValue at the last time the mouse hovered over. Nothing is
 * drawn or handled while Visible is false.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using EvlaLia.Windows.Charts.Primitives;

namespace EvlaLia.Windows.Charts.DrawingTools
{
	public class DrawingTool_Pipe : DrawingTool<DrawingTool_Pipe.CurrentContext>
	{
		public Color BackColor = Color.Red;
		public Color ForeColor = Color.White;
		/// <summary>
		/// The default accepts every price.
		/// </summary>
		public Func<double, bool> IsValidValue = arg => true;

		public double Value;
		public bool Visible = false;

		public event EventHandler Moving;
		public event EventHandler PipeUpdated;

		public double TargetValue = 0;
		public Color DistanceColor = Color.Red;
		public string DistanceText;
		private DateTime MovingDateTime;

		#region Implementation of DrawingTool

		public override string Name
		{
			get { return "Pipe".Translate(); }
		}

		protected override IEnumerable<Primitive> Draw(MultiChart multiChart, GDI gdi, CurrentContext context)
		{
			if (!Visible) yield break;
			// A zero Value counts as unset, so a level at price 0 is never shown.
			if (Value == 0) yield break;
			// Kept in the context so the mouse handlers can hit test the level on later events.
			yield return context.Level = new Primitive_HorizontalLevel(multiChart.FirstChart, gdi.Pen(BackColor, DashStyle.Solid, 1f), Value, ForeColor, null);

			if(TargetValue != 0)
				yield return new Primitive_Distance(multiChart.FirstChart, gdi.Pen(DistanceColor, DashStyle.Solid, 1f), MovingDateTime, Value, TargetValue, DistanceText);
		}

		protected override Cursor OnMouseMove(MultiChart multiChart, CurrentContext context)
		{
			if (!Visible) return null;

			var dateTime = multiChart.XToDateTime(multiChart.ScreenToX(multiChart.MousePoint.X));

			if (!dateTime.HasValue)
				return null;

			// Updated in every mode, so the distance marker follows the mouse's time position.
			MovingDateTime = dateTime.Value;
			var chart = multiChart.FirstChart;

			switch (context.Mode)
			{
				case Modes.Drawing:
					if(IsValidValue(chart.YToValue(chart.ScreenToY(multiChart.MousePoint.Y))))
						Value = chart.YToValue(chart.ScreenToY(multiChart.MousePoint.Y));
					else
						return Cursors.No;
					break;

				case Modes.Saved:
					if (context.Level != null && context.Level.HitTest(multiChart.MousePoint))
						return Cursors.HSplit;
					break;

				case Modes.Moving:
					
					// Moving is entered by a press on the level; each valid move rewrites Value
					// and raises Moving.
					if (IsValidValue(chart.YToValue(chart.ScreenToY(multiChart.MousePoint.Y))))
					{
						Value = chart.YToValue(chart.ScreenToY(multiChart.MousePoint.Y));
						if (Moving != null)
							Moving(this, new EventArgs());
						return Cursors.HSplit;
					}
					else
						return Cursors.No;
			}

			return null;
		}

		protected override Cursor OnMouseDown(MultiChart multiChart, CurrentContext context)
		{
			if (!Visible) return null;

			var chart = multiChart.FirstChart;

			switch (context.Mode)
			{
				case Modes.Drawing:
					if (IsValidValue(chart.YToValue(chart.ScreenToY(multiChart.MousePoint.Y))))
					{ 
						Value = chart.YToValue(chart.ScreenToY(multiChart.MousePoint.Y));
						multiChart.AddDrawingTool(this);
						// Leaving Drawing also raises the context's Finished event.
						context.Mode = Modes.Saved;
					}
					else 
						return Cursors.No;
					break;

				case Modes.Saved:
					if (context.Level != null && context.Level.HitTest(multiChart.MousePoint))
					{
						// Entering Moving opens the base class's undo transaction, which mouse up
						// commits by setting Saved.
						context.Mode = Modes.Moving;
						return Cursors.HSplit;
					}
					break;

				case Modes.Moving:
					return Cursors.HSplit;
			}

			return null;
		}

		protected override Cursor OnMouseUp(MultiChart multiChart, CurrentContext context)
		{
			if (!Visible) return null;

			if (context.Mode == Modes.Moving)
			{
				// PipeUpdated fires after the transaction has been committed by this assignment.
				context.Mode = Modes.Saved;
				if (PipeUpdated != null)
					PipeUpdated(this, new EventArgs());
			}
			return null;
		}

		public override void Clone(DrawingTool tool)
		{
		}

		public class CurrentContext : Context
		{
			public Primitive_HorizontalLevel Level;
		}

		#endregion
	}
}
