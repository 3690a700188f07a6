/*
 * Places a single text label at a date and price on one chart and lets the user select it, drag it
 * and edit its words. Its context walks through the Drawing, Saved, Selected and Moving modes.
 * While Drawing, the anchor follows the pointer, and a press adds the tool to the multichart as
 * Saved. A press on the anchor point or the text selects the label, and a second press on either
 * starts a TextMover whose Move runs on each mouse move until mouse up returns to Selected. Draw
 * stores the text and point primitives in the context, and the hit tests read them from there.
 */
using EvlaLia.Windows.Charts.Primitives;
using EvlaLia.Windows.Charts.Types;
using EvlaLia.Windows.Editors.Attributes;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace EvlaLia.Windows.Charts.DrawingTools
{
    [DrawingToolAttribute("Text")]
    public class DrawingTool_Text : DrawingTool<DrawingTool_Text.CurrentContext>
    {
        [DateTimeProperty("DateTime", "Date/Time")]
        public DateTime DateTime = DateTime.MinValue;

        [DoubleProperty("Price", "Price")]
        public double Price = double.MinValue;

        [TextProperty("Text", "Text")]
        public string Text = "Text";

        [EnumProperty("Location", "Location")]
        public Locations Location = Locations.Above;

        [FontProperty("FontFace", "Font Face")]
        public string FontFace = "Segoe UI";

        [DoubleProperty("FontSize", "Font Size")]
        public double FontSize = 10;

        [BoolProperty("FontBold", "Bold", "Bold", "Bold")]
        public bool FontBold = false;

        [BoolProperty("FontItalic", "Italic", "Italic", "Italic")]
        public bool FontItalic = false;

        [BoolProperty("FontUnderline", "Underline", "Underline", "Underline")]
        public bool FontUnderline = false;

        [BoolProperty("FontStrikeout", "Strikeout", "Strikethrough", "Strikethrough")]
        public bool FontStrikeout = false;

        /// <summary>
        /// The color is read lazily: the first get caches DefaultColor in _color, so later reads
        /// keep that value even if DefaultColor changes, and a set replaces it.
        /// </summary>
        private Color? _color = null;
        [ColorProperty("Color", "Color")]
        public Color Color
        {
            get => _color ?? (_color = DefaultColor).Value; 
            set => _color = value;
        }

        protected override IEnumerable<Primitive> Draw(MultiChart multiChart, GDI gdi, CurrentContext context)
        {
            // A date still at DateTime.MinValue means the label has not been placed yet.
            if (DateTime == DateTime.MinValue)
                yield break;

            var chart = multiChart.GetChart(ChartName);
            if (chart == null)
                yield break;

            // The four flags are OR-ed into one FontStyle; for example, bold plus underline gives
            // Bold | Underline.
            var fontStyle = FontStyle.Regular;
            if (FontBold)
                fontStyle |= FontStyle.Bold;
            if (FontItalic)
                fontStyle |= FontStyle.Italic;
            if (FontUnderline)
                fontStyle |= FontStyle.Underline;
            if (FontStrikeout)
                fontStyle |= FontStyle.Strikeout;

            Font font;
            // If the font cannot be built from this face, size and style, the chart font from the
            // settings is used, so the label still draws.
            try
            {
                font = new Font(new FontFamily(FontFace), (float)FontSize, fontStyle);
            }
            catch (Exception)
            {
                font = multiChart.Settings.ChartFont;
            }

            // The text is drawn before the anchor point, and both primitives are kept in the
            // context for the hit tests and the mouse handlers.
            yield return context.TextPrimitive = new Primitive_Text(chart, DateTime, Price, Text, Location, font, Color)
            {
                AntiAlias = true, 
                Clipped = true,
            };
            
            yield return context.Point = new Primitive_SelectionPoint(chart, DateTime, Price, multiChart.Settings.Colors.DrawingToolColor);
        }

        protected override bool HitTest(MultiChart multiChart, CurrentContext context)
        {
            // The anchor point is tested before the text, and either one counts as a hit.
            if (context.Point != null && context.Point.HitTest(multiChart.MousePoint))
                return true;
            if (context.TextPrimitive != null && context.TextPrimitive.HitTest(multiChart.MousePoint))
                return true;
            return false;
        }

        /// <summary>
        /// Uses the same order as HitTest but tests against a rectangle, which is how the selection
        /// frame picks this label.
        /// </summary>
        protected override bool RectangleHitTest(MultiChart multiChart, CurrentContext context, Rectangle rectangle)
        {
            if (context.Point != null && context.Point.HitTest(rectangle))
                return true;
            if (context.TextPrimitive != null && context.TextPrimitive.HitTest(rectangle))
                return true;
            return false;
        }

        protected override Cursor OnMouseMove(MultiChart multiChart, CurrentContext context)
        {
            var chart = multiChart.FirstOrDefault(x => x.HitTest(multiChart.MousePoint));
            if (chart == null)
                return null;

            switch (context.Mode)
            {
                case Modes.Drawing:
                    // While Drawing, the label follows the pointer onto whichever chart is under
                    // it, before it is ever added.
                    var dateTime = multiChart.XToDateTime(multiChart.ScreenToX(multiChart.MousePoint.X));
                    if (!dateTime.HasValue)
                        return null;

                    ChartName = chart.Name;
                    Price = chart.MagnetPrice(multiChart.MousePoint);
                    DateTime = dateTime.Value;
                    return Cursors.Cross;

                case Modes.Saved:
                    // A hand cursor over a placed label shows that a click will select it.
                    if (HitTest(multiChart))
                        return Cursors.Hand;
                    break;

                case Modes.Selected:
                    // Selected and Moving labels react only on their own chart.
                    if (ChartName != chart.Name)
                        return null;

                    if (HitTest(multiChart))
                        return Cursors.SizeAll;
                    return null;

                case Modes.Moving:
                    if (ChartName != chart.Name)
                        return null;

                    // Each move repositions the label from the mover's starting values, not from
                    // the result of the previous move.
                    if (context.Mover != null)
                        return context.Mover.Move(chart, multiChart.MousePoint);

                    return null;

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
                    var dateTime = multiChart.XToDateTime(multiChart.ScreenToX(multiChart.MousePoint.X));
                    if (!dateTime.HasValue)
                        return null;

                    ChartName = chart.Name;
                    DateTime = dateTime.Value;
                    Price = chart.MagnetPrice(multiChart.MousePoint);
                    // The first press commits the label: it joins the multichart and becomes
                    // Saved.
                    multiChart.AddDrawingTool(this);
                    context.Mode = Modes.Saved;
                    break;

                case Modes.Saved:
                    // A press on the point or on the text selects the label; a press elsewhere
                    // leaves it Saved.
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

                case Modes.Selected:
                    // A press on the anchor point starts a drag that snaps the anchor to the
                    // pointer, a press on the text body starts an offset drag, and a press
                    // elsewhere deselects.
                    if (context.Point != null && context.Point.HitTest(multiChart.MousePoint))
                    { 
                        context.Mover = new TextMover(this, multiChart.MousePoint, false);
                        context.Mode = Modes.Moving;
                        // Move is called once right away, so the cursor and position reflect the
                        // drag from the first press.
                        return context.Mover.Move(chart, multiChart.MousePoint);
                    }
                    if (context.TextPrimitive != null && context.TextPrimitive.HitTest(multiChart.MousePoint))
                    { 
                        context.Mover = new TextMover(this, multiChart.MousePoint, true);
                        context.Mode = Modes.Moving;
                        return context.Mover.Move(chart, multiChart.MousePoint);
                    }
                    context.Mode = Modes.Saved;
                    return null;

                case Modes.Moving:
                    context.Mode = Modes.Selected;
                    return null;

            }

            return null;
        }

        protected override Cursor OnMouseUp(MultiChart multiChart, CurrentContext context)
        {
            // Release ends a drag but keeps the label selected.
            if (context.Mode == Modes.Moving)
                context.Mode = Modes.Selected;
            return null;
        }

        protected override Cursor OnMouseDoubleClick(MultiChart multiChart, CurrentContext context)
        {
            // Only a double click on the label opens the editor, and Cancel leaves Text unchanged;
            // a double click elsewhere gets the base handling.
            if (HitTest(multiChart))
            {
                using (var dialog = new Forms.Dialogs.TextDialog { Title = "Text".Translate(), Value = Text })
                {
                    if (dialog.ShowDialog() == DialogResult.OK)
                        Text = dialog.Value;
                }

                return null;
            }
            return base.OnMouseDoubleClick(multiChart, context);
        }

        /// <summary>
        /// Copies the timeframes and the style only, so the target's chart, position and text stay
        /// as they are.
        /// </summary>
        public override void Clone(DrawingTool tool)
        {
            var t = (DrawingTool_Text)tool;
            t.Timeframes = Timeframes;
            t.Location = Location;
            t.Color = Color;
            t.FontFace = FontFace;
            t.FontSize = FontSize;
            t.FontBold = FontBold;
            t.FontItalic = FontItalic;
            t.FontUnderline = FontUnderline;
            t.FontStrikeout = FontStrikeout;
        }

        public class CurrentContext : Context
        {
            public Primitive_SelectionPoint Point;
            public Primitive_Text TextPrimitive;
            /// <summary>
            /// Set when a drag starts; OnMouseMove calls it only while Moving.
            /// </summary>
            public TextMover Mover;
        }

        /// <summary>
        /// Moves a label in one of two ways: by the pointer's offset from the press (middle), or by
        /// snapping the label to the pointer.
        /// </summary>
        public class TextMover
        {
            private readonly DrawingTool_Text Text;
            private readonly Point StartingPoint;
            /// <summary>
            /// The starting date and price are captured at the press, so each Move computes from
            /// them and repeated moves do not accumulate rounding.
            /// </summary>
            private readonly DateTime StartingDateTime;
            private readonly double StartingPrice;
            private readonly bool Middle;

            public TextMover(DrawingTool_Text text, Point point, bool middle)
            {
                Text = text;
                StartingPoint = point;
                StartingDateTime = text.DateTime;
                StartingPrice = text.Price;
                Middle = middle;
            }

            public Cursor Move(Chart chart, Point point)
            {                
                if (Middle)
                {
                    // vertical move
                    var deltaY = (point.Y - StartingPoint.Y) / chart.ValueAspectRatio;
                    // The pixel offset is converted to price units by dividing by ValueAspectRatio
                    // and then subtracted, so the price moves opposite to screen Y. For example,
                    // with a ratio of 20, a price of 100 and a drag of 40 pixels in +Y, the price
                    // becomes 98.
                    Text.Price = StartingPrice - deltaY;
                    // On bar charts the price is rounded to the chart precision.
                    if (chart.Type is ChartType_Bars)
                        Text.Price = EvlaLia.Data.Quotes.Price.Round(Text.Price, chart.Precision);

                    // horizontal move
                    var deltaX = point.X - StartingPoint.X;
                    // The horizontal offset is added in pixels to the X of the starting date and
                    // turned back into a date. If no date maps there, the cursor shows No and the
                    // date keeps its last value, while the price has already moved.
                    var x = chart.MultiChart.DateTimeToX(StartingDateTime) + deltaX;
                    var dateTime2 = chart.MultiChart.XToDateTime(x);
                    if (!dateTime2.HasValue)
                        return Cursors.No;
                    Text.DateTime = dateTime2.Value; 

                    return Cursors.SizeAll;
                }

                // change date
                var dateTime = chart.MultiChart.XToDateTime(chart.MultiChart.ScreenToX(point.X));
                // In an anchor drag, the label goes to the pointer's date and magnet price; if the
                // pointer's X maps to no date, the label stays where it is.
                if (!dateTime.HasValue)
                    return Cursors.No;
                Text.DateTime = dateTime.Value;

                // change price
                Text.Price = chart.MagnetPrice(point);
                return Cursors.Cross;
            }
        }

        /// <summary>
        /// The displayed name is the text on one line: each "\n" becomes a space and each "\r" is
        /// dropped, so "a\r\nb" reads "a b".
        /// </summary>
        public override string Name => Text.Replace("\n", " ").Replace("\r", "");
    }
}
