// A stand-in for the outside library Cyotek ColorPicker (Cyotek.Windows.Forms.ColorPicker),
// written from the program's calls: the grid of colours its colour dialog picks from.
namespace Cyotek.Windows.Forms
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Windows.Forms;

    /// <summary>
    /// A grid of colour cells, as many to a row as the width holds. A click on a cell makes its
    /// colour the grid's Color and raises ColorChanged; the cell of the current colour is framed.
    /// </summary>
    public class ColorGrid : Control
    {
        private const int Spacing = 3;
        private Size cellSize = new Size(16, 16);
        private List<Color> colors = DefaultColors();
        private Color color = Color.Black;

        /// <summary>
        /// Creates a grid of the default palette.
        /// </summary>
        public ColorGrid()
        {
            SetStyle(ControlStyles.ResizeRedraw | ControlStyles.OptimizedDoubleBuffer | ControlStyles.AllPaintingInWmPaint | ControlStyles.UserPaint | ControlStyles.Selectable, true);
            Size = new Size(8 * (cellSize.Width + Spacing) + Spacing, 6 * (cellSize.Height + Spacing) + Spacing);
        }

        /// <summary>
        /// Raised when Color changes, by a click or by code.
        /// </summary>
        public event EventHandler ColorChanged;

        /// <summary>
        /// Size of one cell.
        /// </summary>
        public Size CellSize
        {
            get { return cellSize; }
            set { cellSize = value; Invalidate(); }
        }

        /// <summary>
        /// The colours of the cells, in order; by default greys and eight hues in five shades.
        /// </summary>
        public List<Color> Colors
        {
            get { return colors; }
            set { colors = value ?? new List<Color>(); Invalidate(); }
        }

        /// <summary>
        /// The picked colour; it need not be one of the cells.
        /// </summary>
        public Color Color
        {
            get { return color; }
            set
            {
                if (color == value)
                    return;
                color = value;
                Invalidate();
                ColorChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        private int Columns => Math.Max(1, (Width - Spacing) / (cellSize.Width + Spacing));

        private Rectangle CellBounds(int index)
        {
            return new Rectangle(Spacing + index % Columns * (cellSize.Width + Spacing), Spacing + index / Columns * (cellSize.Height + Spacing), cellSize.Width, cellSize.Height);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            e.Graphics.Clear(BackColor);
            for (int i = 0; i < colors.Count; i++)
            {
                var cell = CellBounds(i);
                using (var brush = new SolidBrush(colors[i]))
                    e.Graphics.FillRectangle(brush, cell);
                e.Graphics.DrawRectangle(SystemPens.ControlDark, cell);
                if (colors[i].ToArgb() == color.ToArgb())
                {
                    cell.Inflate(2, 2);
                    e.Graphics.DrawRectangle(SystemPens.Highlight, cell);
                }
            }
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            Focus();
            for (int i = 0; i < colors.Count; i++)
                if (CellBounds(i).Contains(e.Location))
                    Color = colors[i];
        }

        private static List<Color> DefaultColors()
        {
            var list = new List<Color>();
            for (int i = 0; i < 8; i++)
                list.Add(Color.FromArgb(255 * i / 7, 255 * i / 7, 255 * i / 7));
            var hues = new[] { Color.Red, Color.Orange, Color.Yellow, Color.Lime, Color.Cyan, Color.Blue, Color.Magenta, Color.Brown };
            foreach (var shade in new[] { 0.4, 0.7, 1.0, 1.3, 1.6 })
                foreach (var hue in hues)
                    list.Add(Shade(hue, shade));
            return list;
        }

        /// <summary>
        /// Darker below 1, towards white above it.
        /// </summary>
        private static Color Shade(Color c, double factor)
        {
            Func<int, int> f = v => factor <= 1 ? (int)(v * factor) : (int)(v + (255 - v) * (factor - 1));
            return Color.FromArgb(f(c.R), f(c.G), f(c.B));
        }
    }
}
