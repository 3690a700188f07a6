using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
namespace EvlaLia.Windows.Charts.Primitives
{
    /// <summary>
    /// Draws lines in the chart given a series of x,y values.
    /// </summary>
    public class Primitive_Lines : Primitive
    {
        /// <summary>
        /// Sets the pen that will be used to draw the lines
        /// </summary>
        public readonly Pen Pen; // Pen for this line series

        /// <summary>
        /// It contains an array of lines
        /// </summary>
        private readonly Primitive_Line[] Lines;

        /// <summary>
        /// Creates a set of points given an array of chart coordinates
        /// </summary>
        /// <param name="chart">The chart that it is drawn upon</param>
        /// <param name="pen">The pen to draw the lines within the line series</param>
        /// <param name="points">The array of points in chart coordinates</param>
        public Primitive_Lines(Chart chart, Pen pen, Point[] points)
            : base(chart)
        {
            // Any failure while building, such as a null array, leaves an empty series instead of
            // throwing from the constructor.
            try
            {
                Pen = pen;
                Clipped = true;
                if (points.Length > 0)
                {
                    // n points give n - 1 segments, each joining two neighbours. A single point
                    // gives none.
                    Lines = new Primitive_Line[points.Length - 1];
                    for (int i = 1; i < points.Length; i++)
                    {
                        Lines[i - 1] = new Primitive_Line(chart, Pen, points[i - 1], points[i]);
                    }
                }
                else
                    Lines = new Primitive_Line[0];
            }
            catch
            {
                Lines = new Primitive_Line[0];
            }
        }

        /// <summary>
        /// Creates a set of points given a series of time and price values
        /// </summary>
        /// <param name="chart">The chart that it is drawn upon</param>
        /// <param name="pen">The pen to draw the lines within the line series</param>
        /// <param name="points">The series of time and price values</param>
        public Primitive_Lines(Chart chart, Pen pen, IEnumerable<KeyValuePair<DateTime, double>> points)
            : base(chart)
        {
            try
            {
                Pen = pen;
                Clipped = true;
                // The sequence is read once into an array. Fewer than two entries give no
                // segments.
                KeyValuePair<DateTime, double>[] array = MinMax(points).ToArray();
                if (array.Length > 1)
                {
                    List<Primitive_Line> lines = new List<Primitive_Line>();
                    for (int i = 1; i < array.Length; i++)
                    {
                        // A segment is made only when both ends hold a value other than
                        // EmptyValue, so empty values leave gaps. Example: 1.1, EmptyValue, 1.2,
                        // 1.3 gives one segment, from 1.2 to 1.3.
                        if (array[i - 1].Value != EmptyValue && array[i].Value != EmptyValue)
                        {
                            lines.Add(new Primitive_Line(chart, Pen, array[i - 1].Key, array[i - 1].Value, array[i].Key, array[i].Value));
                        }
                    }

                    Lines = lines.ToArray();
                }
                else
                    Lines = new Primitive_Line[0];
            }
            catch
            {
                Lines = new Primitive_Line[0];
            }
        }

        /// <summary>
        /// The primitive's drawing procedure
        /// </summary>
        /// <param name="gdi">GDI object</param>
        public override void Draw(GDI gdi)
        {
            // Draw all the lines
            foreach (Primitive_Line line in Lines)
            {
                // The series display settings are copied to each segment on every draw, so changes
                // made to the series show at the next draw.
                line.AntiAlias = AntiAlias;
                line.Clipped = Clipped;
                line.Highlighted = Highlighted;
                line.Transparency = Transparency;
                line.Draw(gdi);
            }
        }

        /// <summary>
        /// The primitive's hit test procedure that uses the mouse
        /// </summary>
        /// <param name="point">Mouse cursor position for the hit test</param>
        /// <returns>Returns true if the mouse cursor hits the primitive</returns>
        public override bool HitTest(Point point)
        {
            // A point outside the chart never hits, whatever the segments report.
            if (!Chart.HitTest(point))
                return false;

            foreach (Primitive_Line line in Lines)
            {
                if (line.HitTest(point))
                    return true;
            }

            return false;
        }

        /// <summary>
        /// The hit test procedure that uses the mouse
        /// </summary>
        /// <param name="rectangle">Rectangle for the hit test</param>
        /// <returns>Returns true if the rectangle hits at least one line of the primitive</returns>
        public override bool HitTest(Rectangle rectangle)
        {
            foreach (Primitive_Line line in Lines)
            {
                if (line.HitTest(rectangle))
                    return true;
            }

            return false;
        }
    }
}
