/*
 * Places a horizontal price alert on the first chart of a MultiChart and draws it as a level line.
 * While the current simulation tick has reached the price, it also draws a bell icon near the
 * chart's top-right corner. Mouse handlers move the tool through the Drawing, Saved, Selected and
 * Moving modes kept in its context. Draw stores the line it yields in that context, and the hit
 * tests and mouse handlers use it afterwards. The alert direction is chosen from where the price
 * sits against the bid while drawing, and IsActive and Message both read that direction.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using EvlaLia.Data.Wrappers.MQL;
using EvlaLia.Windows.Charts.Primitives;
using EvlaLia.Windows.Editors.Attributes;

namespace EvlaLia.Windows.Charts.DrawingTools
{
    [DrawingTool("Alert")]
    public class DrawingTool_Alert : DrawingTool<DrawingTool_Alert.CurrentContext>
    {
        /// <summary>
        /// Per-drawing state. Line is null until Draw has run with a usable chart and price, and
        /// every hit test checks for that.
        /// </summary>
        public class CurrentContext : Context
        {
            public Primitive_HorizontalLevel Line;
        }
        #region Enums

        [Obfuscation(Exclude = true, ApplyToMembers = true)]
        public enum AlertTypes { Long, Short }

        [Obfuscation(Exclude = true, ApplyToMembers = true)]
        public enum AlertActions { None, SlowDown, Stop }

        #endregion Enums

        #region Properties

        private Color? _color;

        [ColorProperty("Color", "Color")]
        public Color Color
        {
            // The first read stores DefaultColor into the field, so later changes to DefaultColor
            // do not reach a tool whose color was already read.
            get => _color ?? (_color = DefaultColor).Value;
            set => _color = value;
        }

        [DoubleProperty("Price", "Price")]
        public double Price = double.MinValue;

        [EnumProperty("Style", "Style")]
        public LineStyles Style = default;

        [IntProperty("Width", "Width", true, MinValue = 1)]
        public int Width = 1;

        [EnumProperty("Type", "Type")]
        public AlertTypes Type = default;

        /// <summary>
        /// Maps the two-valued Type to a flag: true means Long, and setting false selects Short.
        /// </summary>
        private bool Long { get => Type == AlertTypes.Long; set => Type = value ? AlertTypes.Long : AlertTypes.Short; }

        [EnumProperty("Action", "Simulation action")]
        public AlertActions Action = default;

        /// <summary>
        /// Reads always return red; assignments are passed to the base property and do not change
        /// what this getter returns.
        /// </summary>
        public override Color DefaultColor { get => Color.Red; set => base.DefaultColor = value; }

        #endregion Properties

        protected override IEnumerable<Primitive> Draw(MultiChart multiChart, GDI gdi, CurrentContext context)
        {
            var chart = multiChart.GetChart(ChartName);
            if ((chart == null) || (Price == 0)) yield break;

            if (Price == NA) yield break;

            var pen = gdi.Pen(Color, GDI.StyleToDash(Style), Width);

            // The line is stored in the context before it is yielded, so hit tests work on the
            // primitive from the latest draw.
            yield return context.Line = new Primitive_HorizontalLevel(chart, pen, Price, chart.Settings.Colors.DrawingToolTextColor);

            // The bell appears only while the alert condition holds for the current simulation
            // tick.
            if (IsActive(multiChart))
            {
                var iconFont = Program.FontIcons.GetFontAndIcon("fa-bell", 20);
                if (iconFont != null)
                {
                    var font = iconFont.Value.Key;
                    var icon = iconFont.Value.Value;
                    var size = gdi.MeasureString(iconFont.Value.Value, font);
                    // The icon is placed one icon width in from the chart's right edge and one
                    // icon height below its top.
                    yield return new Primitive_Text(chart, chart.Rect.Right - size.Width, chart.Rect.Top + size.Height, icon, Locations.Middle, font, Color) { AntiAlias = true, Clipped = true };
                }
            }
        }

        public bool IsActive(MultiChart multiChart)
        {
            // Without a tick at the simulation time, the alert counts as not active.
            var tick = multiChart.Ticker.GetTick(multiChart.Simulation.DateTime);
            if (tick == null) return false;

            // A long alert holds once the ask is at or above the price, and a short one once the
            // bid is at or below it. For a long alert at 1.1050, an ask of 1.1052 gives true.
            return Long && tick.Ask >= Price || !Long && tick.Bid <= Price;
        }
        public string Message(MultiChart multiChart)
        {
            // Joins the ticker text, > for long or < for short, the price as formatted by the
            // ticker, and an exclamation mark.
            return multiChart.Ticker?.ToString() + (Long ? ">" : "<") + multiChart.Ticker.FormatPrice(Price) + "!";
        }

        protected override bool HitTest(MultiChart multiChart, CurrentContext context)
        {
            return (context.Line != null) && context.Line.HitTest(multiChart.MousePoint);
        }
        protected override bool RectangleHitTest(MultiChart multiChart, CurrentContext context, Rectangle rectangle)
        {
            return (context.Line != null) && context.Line.HitTest(rectangle);
        }

        protected override Cursor OnMouseMove(MultiChart multiChart, CurrentContext context)
        {
            // Only the first chart of the MultiChart takes part; with the mouse over any other
            // chart, or over none, no cursor is given.
            var chart = multiChart.FirstOrDefault(x => x.HitTest(multiChart.MousePoint));
            if (chart == null) return null;
            if (chart != multiChart.FirstChart) return null;

            switch (context.Mode)
            {
                case Modes.Drawing:
                    var tick = multiChart.Ticker.GetTick(multiChart.Simulation.DateTime);
                    if (tick == null) return null;
                    ChartName = chart.Name;
                    Price = chart.MagnetPrice(multiChart.MousePoint);
                    // While drawing, the direction follows the mouse. With a bid of 1.1000,
                    // pointing at 1.1050 makes the alert long, and pointing at 1.0950 makes it
                    // short. Without a tick, nothing is updated.
                    Long = Price > tick.Bid;
                    break;
                case Modes.Saved:
                    if ((context.Line != null) && context.Line.HitTest(multiChart.MousePoint))
                    {
                        return Cursors.Hand;
                    }
                    break;
                case Modes.Selected:
                    if ((context.Line != null) && context.Line.HitTest(multiChart.MousePoint))
                    {
                        return Cursors.HSplit;
                    }
                    break;
                case Modes.Moving:
                    if (ChartName == chart.Name)
                    {
                        // Moving changes the price only when the mouse is on the alert's own
                        // chart, but the split cursor is returned either way.
                        Price = chart.MagnetPrice(multiChart.MousePoint);
                    }
                    return Cursors.HSplit;
            }
            
            return null;
        }
        protected override Cursor OnMouseDown(MultiChart multiChart, CurrentContext context)
        {
            var chart = multiChart.FirstOrDefault(x => x.HitTest(multiChart.MousePoint));
            if (chart == null) return null;
            if (chart != multiChart.FirstChart) return null;

            switch (context.Mode)
            {
                case Modes.Drawing:
                    ChartName = chart.Name;
                    Price = chart.MagnetPrice(multiChart.MousePoint);

                    // Registers the tool with the MultiChart and leaves drawing; Long keeps the
                    // value set by the last mouse move.
                    multiChart.AddDrawingTool(this);
                    context.Mode = Modes.Saved;
                    break;
                case Modes.Saved:
                    if ((context.Line != null) && context.Line.HitTest(multiChart.MousePoint))
                    {
                        context.Mode = Modes.Selected;
                        return Cursors.HSplit;
                    }
                    break;
                case Modes.Selected:
                    if (context.Line != null)
                    {
                        // A press on the line starts moving it; a press elsewhere drops the
                        // selection back to Saved.
                        context.Mode = context.Line.HitTest(multiChart.MousePoint) ? Modes.Moving : Modes.Saved;
                    }
                    if (context.Mode != Modes.Moving) return null;
                    return Cursors.HSplit;

                case Modes.Moving:
                    return Cursors.HSplit;
            }
            return null;
        }
        protected override Cursor OnMouseUp(MultiChart multiChart, CurrentContext context)
        {
            if (context.Mode == Modes.Moving)
            {
                // Releasing the button ends a move but keeps the tool selected.
                context.Mode = Modes.Selected;
            }

            return null;
        }

        public override void Clone(DrawingTool tool)
        {
            // The target must be a DrawingTool_Alert or the cast throws. Timeframes, color, style,
            // width and action are copied; price, type and chart name are not.
            var t = (DrawingTool_Alert)tool;
            t.Timeframes = Timeframes;
            t.Color = Color;
            t.Style = Style;
            t.Width = Width;
            t.Action = Action;
        }

        #region DrawingTool Members

        public override string Name => EvlaLia.Extentions.Translate("Alert");

        #endregion
    }
}
