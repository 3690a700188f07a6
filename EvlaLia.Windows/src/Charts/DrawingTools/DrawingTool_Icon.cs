/*
 * Implements a chart drawing tool that places a single font-icon glyph, or a literal text
 * fallback, at one date/price anchor. Mouse handlers drive a per-tool context through Drawing,
 * Saved, Selected and Moving. A single press places and registers the tool, then opens an icon
 * picker if no icon has been chosen yet. Draw builds a text primitive and a selection handle and
 * stores them in the context for hit testing. Dragging the handle snaps the anchor to the mouse,
 * while dragging the glyph moves it by the mouse offset through an IconMover.
 */
namespace EvlaLia.Windows.Charts.DrawingTools
{
	using System;
	using System.Collections.Generic;
	using System.Drawing;
	using System.Drawing.Drawing2D;
	using System.Linq;
	using System.Windows.Forms;

	using EvlaLia.Data.Quotes;
	using EvlaLia.Windows.Charts.Primitives;
	using EvlaLia.Windows.Editors.Attributes;

	[DrawingTool("Icon")]
	public class DrawingTool_Icon : DrawingTool<DrawingTool_Icon.CurrentContext>
	{
		#region Constants

		/// <summary>
		/// Placeholder icon name. A tool still holding it when placed prompts the user to pick an
		/// icon.
		/// </summary>
		private const string DefaultIcon = "zmdi-broken-image";

		#endregion

		#region Properties

		[DateTimeProperty("DateTime", "Date/Time")]
		public DateTime DateTime = DateTime.MinValue;

		[DoubleProperty("Price", "Price")]
		public Double Price = Double.MinValue;

		[IconProperty("Icon", "Icon")]
		public String Icon = DefaultIcon;

		[EnumProperty("Location", "Location")]
		public Locations Location = Locations.Above;

		[DoubleProperty("FontSize", "Font Size")]
		public Double FontSize = 20;

		private Color? _color;
		[ColorProperty("Color", "Color")]
		public Color Color
		{
			get
			{
				if (!this._color.HasValue)
					return (this._color = DefaultColor).Value;
				return this._color.GetValueOrDefault();
			}
			set { this._color = value; }
		}

		#endregion

		#region Draw

		protected override IEnumerable<Primitive> Draw(MultiChart multiChart, GDI gdi, CurrentContext context)
		{
			if (this.DateTime == DateTime.MinValue)
				yield break;

			var chart = multiChart.GetChart(this.ChartName);
			if (chart == null)
				yield break;

			// When the font-icon lookup finds the name, the pair's key is the font and its value
			// the glyph text. Otherwise the Icon string itself is drawn in Segoe UI at the same
			// size.
			var icon = Program.FontIcons.GetFontAndIcon(this.Icon, (Single)this.FontSize);
			var font = icon.HasValue ? icon.Value.Key : new Font(new FontFamily("Segoe UI"), (Single)this.FontSize, FontStyle.Regular);
			var text = icon.HasValue ? icon.Value.Value : this.Icon;
			yield return context.TextPrimitive = new Primitive_Text(chart, this.DateTime, this.Price,
				text, 
				this.Location, font, this.Color) { AntiAlias = true, Clipped = true };
			// The handle sits on the same date/price anchor as the text.
			yield return context.Point = new Primitive_SelectionPoint(chart, this.DateTime, this.Price, multiChart.Settings.Colors.DrawingToolColor);
		}

		#endregion

		#region HitTest

		/// <summary>
		/// The handle is checked first, then the rendered text. Either one missing is skipped
		/// rather than counted as a miss of the whole tool.
		/// </summary>
		protected override Boolean HitTest(MultiChart multiChart, CurrentContext context)
		{
			if (context.Point != null && context.Point.HitTest(multiChart.MousePoint))
				return true;
			if (context.TextPrimitive != null && context.TextPrimitive.HitTest(multiChart.MousePoint))
				return true;
			return false;
		}

		protected override Boolean RectangleHitTest(MultiChart multiChart, CurrentContext context, Rectangle rectangle)
		{
			if (context.Point != null && context.Point.HitTest(rectangle))
				return true;
			if (context.TextPrimitive != null && context.TextPrimitive.HitTest(rectangle))
				return true;
			return false;
		}

		#endregion

		#region On...

		protected override Cursor OnMouseMove(MultiChart multiChart, CurrentContext context)
		{
			var chart = multiChart.FirstOrDefault(x => x.HitTest(multiChart.MousePoint));
			if (chart == null)
				return null;

			switch (context.Mode)
			{
				case Modes.Drawing:
					{
						// Before the placing press, the anchor follows the mouse as a preview.
						var dateTime = multiChart.XToDateTime(multiChart.ScreenToX(multiChart.MousePoint.X));
						if (dateTime == null)
							return null;

						this.ChartName = chart.Name;
						this.Price = chart.MagnetPrice(multiChart.MousePoint);
						this.DateTime = dateTime.Value;
						return Cursors.Cross;
					}
				case Modes.Saved:
					{
						if (this.HitTest(multiChart))
							return Cursors.Hand;
						break;
					}
				case Modes.Selected:
					{
						if (this.ChartName != chart.Name)
							return null;

						if (this.HitTest(multiChart))
							return Cursors.SizeAll;
						return null;
					}
				case Modes.Moving:
					{
						if (this.ChartName != chart.Name)
							return null;

						if (context.Mover != null)
							return context.Mover.Move(chart, multiChart.MousePoint);
						return null;
					}
			}

			return null;
		}

		protected override Cursor OnMouseDown(MultiChart multiChart, CurrentContext context)
		{
			var chart = multiChart.FirstOrDefault(x => x.HitTest(multiChart.MousePoint));
			if (chart == null)
				return null;

			switch (context.Mode)
			{
				case Modes.Drawing:
					{
						var dateTime = multiChart.XToDateTime(multiChart.ScreenToX(multiChart.MousePoint.X));
						if (dateTime == null)
							return null;

						this.ChartName = chart.Name;
						this.DateTime = dateTime.Value;
						this.Price = chart.MagnetPrice(multiChart.MousePoint);

						// One press is enough to place an icon: it is registered and saved
						// immediately.
						multiChart.AddDrawingTool(this);
						context.Mode = Modes.Saved;

						// This opens the picker only while the icon is still the placeholder, so a
						// tool created through Clone with a chosen icon skips the dialog.
						if (this.Icon == DefaultIcon)
							this.OnSelectIcon();
						break;
					}
				case Modes.Saved:
					{
						if (context.Point != null && context.Point.HitTest(multiChart.MousePoint))
						{
							context.Mode = Modes.Selected;
							return null;
						}
						if (context.TextPrimitive != null && context.TextPrimitive.HitTest(multiChart.MousePoint))
						{
							context.Mode = Modes.Selected;
							return null;
						}
						break;
					}
				case Modes.Selected:
					{
						// Pressing the handle snaps the anchor to the mouse (middle=false).
						// Pressing the glyph drags it relative to the press point (middle=true).
						// Pressing elsewhere deselects the tool.
						if (context.Point != null && context.Point.HitTest(multiChart.MousePoint))
						{
							context.Mover = new IconMover(this, multiChart.MousePoint, false);
							context.Mode = Modes.Moving;

							return context.Mover.Move(chart, multiChart.MousePoint);
						}

						if (context.TextPrimitive != null && context.TextPrimitive.HitTest(multiChart.MousePoint))
						{
							context.Mover = new IconMover(this, multiChart.MousePoint, true);
							context.Mode = Modes.Moving;

							return context.Mover.Move(chart, multiChart.MousePoint);
						}

						context.Mode = Modes.Saved;
						return null;
					}
				case Modes.Moving:
					{
						context.Mode = Modes.Selected;
						return null;
					}
			}

			return null;
		}

		protected override Cursor OnMouseUp(MultiChart multiChart, CurrentContext context)
		{
			if (context.Mode == Modes.Moving)
				context.Mode = Modes.Selected;
			return null;
		}

		/// <summary>
		/// Double-clicking the tool reopens the icon picker. Otherwise the base behaviour applies.
		/// </summary>
		protected override Cursor OnMouseDoubleClick(MultiChart multiChart, CurrentContext context)
		{
			if (this.HitTest(multiChart))
			{
				this.OnSelectIcon();
				return null;
			}
			return base.OnMouseDoubleClick(multiChart, context);
		}

		#endregion

		#region OnSelectIcon

		private void OnSelectIcon()
		{
			using (var dialog = new Forms.Charts.IconDialog
			{
				Title = "Icon".Translate(),
			})
			{
				// The icon changes only when the dialog returns OK with a non-empty value. The
				// chosen value is also added to the recent-icons list.
				if (dialog.ShowDialog() == DialogResult.OK)
				{
					if (dialog.Value.HasValue())
					{
						this.Icon = dialog.Value;
						Program.Settings.RecentIcons.Add(dialog.Value);
					}
				}
			}
		}

		#endregion

		#region Clone

		/// <summary>
		/// Copies style and icon choice onto another icon tool, but not its date or price. The cast
		/// throws for any other tool type.
		/// </summary>
		public override void Clone(DrawingTool tool)
		{
			var dest = (DrawingTool_Icon)tool;
			dest.Timeframes = this.Timeframes;
			dest.Location = this.Location;
			dest.Color = this.Color;
			dest.FontSize = this.FontSize;
			dest.Icon = this.Icon;
		}

		#endregion

		#region Name

		public override String Name { get { return "Icon".Translate(); } }

		#endregion

		#region CurrentContext

		public class CurrentContext : Context
		{
			public Primitive_SelectionPoint Point;
			public Primitive_Text TextPrimitive;
			public IconMover Mover;
		}

		#endregion

		#region IconMover

		/// <summary>
		/// Applies one drag gesture to an icon tool, measured from the press point and the anchor
		/// captured at construction.
		/// </summary>
		public class IconMover
		{
			#region Variables

			private readonly DrawingTool_Icon Icon;
			private readonly Point StartingPoint;
			private readonly DateTime StartingDateTime;
			private readonly Double StartingPrice;
			private readonly Boolean Middle;

			#endregion

			#region Constructor

			public IconMover(DrawingTool_Icon icon, Point point, Boolean middle)
			{
				this.Icon = icon;
				this.StartingPoint = point;
				this.StartingDateTime = icon.DateTime;
				this.StartingPrice = icon.Price;
				this.Middle = middle;
			}

			#endregion

			#region Move

			public Cursor Move(Chart chart, Point point)
			{
				if (this.Middle)
				{
					// Relative drag: the price moves by the vertical pixel offset divided by
					// ValueAspectRatio, rounded only on bar-type charts. The date moves by
					// shifting the starting date's x by the horizontal offset.
					var deltaPrice = (point.Y - this.StartingPoint.Y) / chart.ValueAspectRatio;
					this.Icon.Price = this.StartingPrice - deltaPrice;
					if (chart.Type is Types.ChartType_Bars)
						this.Icon.Price = EvlaLia.Data.Quotes.Price.Round(this.Icon.Price, chart.Precision);

					var deltaX = point.X - this.StartingPoint.X;
					var x = chart.MultiChart.DateTimeToX(this.StartingDateTime) + deltaX;
					var dateTime = chart.MultiChart.XToDateTime(x);
					if (dateTime == null)
						return Cursors.No;
					this.Icon.DateTime = dateTime.Value;
					return Cursors.SizeAll;
				}
				else
				{
					// Handle drag: the anchor jumps to the mouse, taking the magnet price at that
					// point.
					var dateTime = chart.MultiChart.XToDateTime(chart.MultiChart.ScreenToX(point.X));
				    if (dateTime == null)
				        return Cursors.No;


                    this.Icon.Price = chart.MagnetPrice(point);
					this.Icon.DateTime = dateTime.Value;
					return Cursors.Cross;
				}
			}

			#endregion
		}

		#endregion
	}
}
