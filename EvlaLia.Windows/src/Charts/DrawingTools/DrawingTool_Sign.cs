/*
 * Places an image read from FilePath at one date/time and price on a named chart, showing the
 * DeleteGray icon instead when the image cannot be loaded. It uses the same Drawing, Saved,
 * Selected and Moving states as the rectangle tool. While Drawing, the position follows the mouse,
 * and one click places and registers the sign. A click on it selects it, a second click on it
 * starts a move, and mouse up or another click ends the move. Draw stores the image primitive in
 * the context, and both hit tests read it back.
 */
using EvlaLia.Windows.Charts.Primitives;
using EvlaLia.Windows.Editors.Attributes;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace EvlaLia.Windows.Charts.DrawingTools
{
	[DrawingTool("Sign")]
	public class DrawingTool_Sign : DrawingTool<DrawingTool_Sign.CurrentContext>
	{
		[DateTimeProperty("DateTime", "Date/Time")] public DateTime DateTime = DateTime.MinValue;
		[DoubleProperty("Price", "Price")] public double Price = double.MinValue;
		[StringProperty("FilePath", "File Path")] public string FilePath;

		private Image _bitmap = null;
		/// <summary>
		/// Returns null whenever FilePath does not name an existing file. Otherwise the first
		/// successful load is cached in _bitmap and reused, and a failed load returns null and is
		/// retried on the next read.
		/// </summary>
		private Image Bitmap
		{
			get
			{
				if (!EvlaLia.Extentions.FileExists(FilePath))
					return null;
				if (_bitmap == null)
					try
					{
						using (MemoryStream memoryStream = new MemoryStream(EvlaLia.Extentions.ReadAllBytes(FilePath, null)))
						{
							_bitmap = Image.FromStream(memoryStream);
						}
					}
					catch
					{
						return null;
					}
				return _bitmap;
			}
		}

		protected override IEnumerable<Primitive> Draw(MultiChart multiChart, GDI gdi, CurrentContext context)
		{
			if (DateTime == DateTime.MinValue)
				yield break;

			Chart chart = multiChart.GetChart(ChartName);
			if (chart == null)
				yield break;

			// The primitive is stored before it is yielded so the hit tests can see it. A null
			// Bitmap falls back to the DeleteGray icon.
			yield return context.Image = new Primitive_Image(chart, DateTime, Price, Bitmap ?? Program.Icons["DeleteGray"]);
		}

		protected override bool HitTest(MultiChart multiChart, CurrentContext context)
		{
			return context.Image != null && context.Image.HitTest(multiChart.MousePoint);
		}

		protected override bool RectangleHitTest(MultiChart multiChart, CurrentContext context, Rectangle rectangle)
		{
			return context.Image != null && context.Image.HitTest(rectangle);
		}

		protected override Cursor OnMouseMove(MultiChart multiChart, CurrentContext context)
		{
			Chart chart = multiChart.FirstOrDefault(x => x.HitTest(multiChart.MousePoint));
			if (chart == null)
				return null;

			switch (context.Mode)
			{
				case Modes.Drawing:
					DateTime? datetime = multiChart.XToDateTime(multiChart.ScreenToX(multiChart.MousePoint.X));
					if (datetime == null)
						return null;
					DateTime = datetime.Value;
					ChartName = chart.Name;
					// Unlike the rectangle tool, the price is the raw value under the mouse, with
					// no magnet snapping.
					Price = chart.YToValue(chart.ScreenToY(multiChart.MousePoint.Y));
					return Cursors.Default;
				case Modes.Saved:
					if (context.Image != null && context.Image.HitTest(multiChart.MousePoint))
						return Cursors.Hand;
					break;
				case Modes.Selected:
					if (ChartName != chart.Name)
						return null;
					if (HitTest(multiChart))
						return Cursors.SizeAll;
					break;
				case Modes.Moving:
					{
						// While Moving, the sign follows the mouse and takes the name of whichever
						// chart is under it, so a move can carry it onto another chart.
						DateTime? dateTime = multiChart.XToDateTime(multiChart.ScreenToX(multiChart.MousePoint.X));
						if (dateTime == null)
							return null;
						DateTime = dateTime.Value;
						ChartName = chart.Name;
						Price = chart.YToValue(chart.ScreenToY(multiChart.MousePoint.Y));
						return null;
					}
			}
			return null;
		}

		protected override Cursor OnMouseDown(MultiChart multiChart, CurrentContext context)
		{
			Chart chart = multiChart.FirstOrDefault(x => x.HitTest(multiChart.MousePoint));
			if (chart == null)
				return null;

			switch (context.Mode)
			{
				case Modes.Drawing:
					DateTime? datetime = multiChart.XToDateTime(multiChart.ScreenToX(multiChart.MousePoint.X));
					if (datetime == null)
						return null;
					DateTime = datetime.Value;
					ChartName = chart.Name;
					Price = chart.YToValue(chart.ScreenToY(multiChart.MousePoint.Y));

					// A single click both places and saves the sign.
					multiChart.AddDrawingTool(this);
					context.Mode = Modes.Saved;
					break;

				case Modes.Saved:
					if (HitTest(multiChart))
					{
						context.Mode = Modes.Selected;
						return null;
					}
					break;

				case Modes.Selected:
					// A click on the selected sign starts a move; a click elsewhere deselects it.
					if (HitTest(multiChart))
					{
						context.Mode = Modes.Moving;
						return Cursors.SizeAll;
					}
					else
					{
						context.Mode = Modes.Saved;
						return null;
					}

				case Modes.Moving:
					context.Mode = Modes.Selected;
					return null;
			}

			return null;
		}

		protected override Cursor OnMouseUp(MultiChart multiChart, CurrentContext context)
		{
			if (context.Mode == Modes.Moving)
				context.Mode = Modes.Selected;
			return null;
		}

		public override void Clone(DrawingTool tool)
		{
			// Copies only Timeframes and FilePath; position and chart name are not copied.
			DrawingTool_Sign destTool = (DrawingTool_Sign)tool;
			destTool.Timeframes = Timeframes;
			destTool.FilePath = FilePath;
		}

		public override string Name => EvlaLia.Extentions.Translate("Sign", null);

		public class CurrentContext : Context
		{
			public Primitive_Image Image;
		}
	}
}
