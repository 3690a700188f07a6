// A stand-in for the outside library DockPanelSuite.ThemeVS2012 (the image service the VS2013
// theme package uses), written from the program's calls: new ImageService(theme) as the stock
// service that MyLightTheme and MyDarkTheme wrap.
namespace WeifenLuo.WinFormsUI.ThemeVS2012
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Drawing.Drawing2D;
    using System.Runtime.CompilerServices;
    using System.Windows.Forms;
    using WeifenLuo.WinFormsUI.Docking;

    /// <summary>
    /// Draws the glyphs of a theme (close, pin, option and list buttons; the drop targets of a
    /// drag) in the colours of the theme's palette. Each image is drawn once and kept.
    /// </summary>
    public class ImageService : IImageService
    {
        private const int GlyphSize = 16;
        private const int TargetSize = 32;
        private readonly ThemeBase theme;
        private readonly Dictionary<string, Bitmap> images = new Dictionary<string, Bitmap>();

        /// <summary>
        /// Creates the service for a theme whose palette is already set.
        /// </summary>
        public ImageService(ThemeBase theme)
        {
            this.theme = theme;
        }

        private DockPanelColorPalette Palette => theme.ColorPalette;

        private Color CaptionGlyph => Palette.ToolWindowCaptionInactive.Button;

        private Color ActiveCaptionGlyph => Palette.ToolWindowCaptionActive.Button;

        public Bitmap Dockindicator_PaneDiamond => Get(() => Diamond(DockStyle.None));

        public Bitmap Dockindicator_PaneDiamond_Fill => Get(() => Diamond(DockStyle.Fill));

        public Bitmap Dockindicator_PaneDiamond_Hotspot => Get(Hotspot);

        /// <summary>
        /// The cross with each cell filled in a colour whose red part is the cell's DockStyle value.
        /// </summary>
        public Bitmap DockIndicator_PaneDiamond_HotspotIndex => Get(() =>
        {
            var bitmap = new Bitmap(3 * TargetSize, 3 * TargetSize);
            using (var g = Graphics.FromImage(bitmap))
                foreach (var cell in Cells)
                    using (var brush = new SolidBrush(Color.FromArgb(255, (int)cell.Key, 0, 0)))
                        g.FillRectangle(brush, cell.Value.X * TargetSize, cell.Value.Y * TargetSize, TargetSize, TargetSize);
            return bitmap;
        });

        public Image DockIndicator_PanelBottom => Get(() => Target(DockStyle.Bottom));

        public Image DockIndicator_PanelFill => Get(() => Target(DockStyle.Fill));

        public Image DockIndicator_PanelLeft => Get(() => Target(DockStyle.Left));

        public Image DockIndicator_PanelRight => Get(() => Target(DockStyle.Right));

        public Image DockIndicator_PanelTop => Get(() => Target(DockStyle.Top));

        public Bitmap DockPane_Close => Get(() => Glyph(CaptionGlyph, false, Close));

        public Bitmap DockPane_List => Get(() => Glyph(CaptionGlyph, false, List));

        public Bitmap DockPane_Dock => Get(() => Glyph(CaptionGlyph, false, Pin));

        public Bitmap DockPaneActive_AutoHide => Get(() => Glyph(ActiveCaptionGlyph, false, SidePin));

        public Bitmap DockPane_Option => Get(() => Glyph(CaptionGlyph, false, Option));

        public Bitmap DockPane_OptionOverflow => Get(() => Glyph(CaptionGlyph, false, Overflow));

        public Bitmap DockPaneActive_Close => Get(() => Glyph(ActiveCaptionGlyph, false, Close));

        public Bitmap DockPaneActive_Dock => Get(() => Glyph(ActiveCaptionGlyph, false, Pin));

        public Bitmap DockPaneActive_Option => Get(() => Glyph(ActiveCaptionGlyph, false, Option));

        public Bitmap DockPaneHover_Close => Get(() => Glyph(CaptionGlyph, true, Close));

        public Bitmap DockPaneHover_List => Get(() => Glyph(CaptionGlyph, true, List));

        public Bitmap DockPaneHover_Dock => Get(() => Glyph(CaptionGlyph, true, Pin));

        public Bitmap DockPaneActiveHover_AutoHide => Get(() => Glyph(ActiveCaptionGlyph, true, SidePin));

        public Bitmap DockPaneHover_Option => Get(() => Glyph(CaptionGlyph, true, Option));

        public Bitmap DockPaneHover_OptionOverflow => Get(() => Glyph(CaptionGlyph, true, Overflow));

        public Bitmap DockPanePress_Close => Get(() => Glyph(ActiveCaptionGlyph, true, Close));

        public Bitmap DockPanePress_List => Get(() => Glyph(ActiveCaptionGlyph, true, List));

        public Bitmap DockPanePress_Dock => Get(() => Glyph(ActiveCaptionGlyph, true, Pin));

        public Bitmap DockPanePress_AutoHide => Get(() => Glyph(ActiveCaptionGlyph, true, SidePin));

        public Bitmap DockPanePress_Option => Get(() => Glyph(ActiveCaptionGlyph, true, Option));

        public Bitmap DockPanePress_OptionOverflow => Get(() => Glyph(ActiveCaptionGlyph, true, Overflow));

        public Bitmap DockPaneActiveHover_Close => Get(() => Glyph(ActiveCaptionGlyph, true, Close));

        public Bitmap DockPaneActiveHover_Dock => Get(() => Glyph(ActiveCaptionGlyph, true, Pin));

        public Bitmap DockPaneActiveHover_Option => Get(() => Glyph(ActiveCaptionGlyph, true, Option));

        public Image TabActive_Close => Get(() => Glyph(Palette.TabSelectedActive.Button, false, Close));

        public Image TabInactive_Close => Get(() => Glyph(Palette.TabSelectedInactive.Button, false, Close));

        public Image TabLostFocus_Close => Get(() => Glyph(Palette.TabSelectedInactive.Button, false, Close));

        public Image TabHoverActive_Close => Get(() => Glyph(Palette.TabSelectedActive.Button, true, Close));

        public Image TabHoverInactive_Close => Get(() => Glyph(Palette.TabSelectedInactive.Button, true, Close));

        public Image TabHoverLostFocus_Close => Get(() => Glyph(Palette.TabSelectedInactive.Button, true, Close));

        public Image TabPressActive_Close => Get(() => Glyph(Palette.TabSelectedActive.Button, true, Close));

        public Image TabPressInactive_Close => Get(() => Glyph(Palette.TabSelectedInactive.Button, true, Close));

        public Image TabPressLostFocus_Close => Get(() => Glyph(Palette.TabSelectedInactive.Button, true, Close));

        /// <summary>
        /// Cells of the cross of drop targets, by the dock style each stands for.
        /// </summary>
        private static readonly Dictionary<DockStyle, Point> Cells = new Dictionary<DockStyle, Point>
        {
            { DockStyle.Top, new Point(1, 0) },
            { DockStyle.Left, new Point(0, 1) },
            { DockStyle.Fill, new Point(1, 1) },
            { DockStyle.Right, new Point(2, 1) },
            { DockStyle.Bottom, new Point(1, 2) },
        };

        /// <summary>
        /// Unlike the library's service, which builds every image in its constructor from its own
        /// image resources recoloured with the palette, this stub draws each image with simple
        /// shapes only when its property is first read.
        /// </summary>
        private Bitmap Get(Func<Bitmap> draw, [CallerMemberName] string name = null)
        {
            if (!images.TryGetValue(name, out var image))
                images[name] = image = draw();
            return image;
        }

        /// <summary>
        /// A 16 pixel glyph in one colour; hovered and pressed glyphs sit on a faint square of
        /// the same colour.
        /// </summary>
        private static Bitmap Glyph(Color color, bool backdrop, Action<Graphics, Pen, Brush> draw)
        {
            var bitmap = new Bitmap(GlyphSize, GlyphSize);
            using (var g = Graphics.FromImage(bitmap))
            using (var pen = new Pen(color, 1.6f))
            using (var brush = new SolidBrush(color))
            {
                g.SmoothingMode = SmoothingMode.AntiAlias;
                if (backdrop)
                    using (var back = new SolidBrush(Color.FromArgb(60, color)))
                        g.FillRectangle(back, 0, 0, GlyphSize, GlyphSize);
                draw(g, pen, brush);
            }
            return bitmap;
        }

        private static void Close(Graphics g, Pen pen, Brush brush)
        {
            g.DrawLine(pen, 4, 4, 12, 12);
            g.DrawLine(pen, 12, 4, 4, 12);
        }

        private static void Pin(Graphics g, Pen pen, Brush brush)
        {
            g.DrawRectangle(pen, 5, 2, 6, 7);
            g.DrawLine(pen, 3, 9, 13, 9);
            g.DrawLine(pen, 8, 9, 8, 14);
        }

        private static void SidePin(Graphics g, Pen pen, Brush brush)
        {
            g.DrawRectangle(pen, 7, 5, 7, 6);
            g.DrawLine(pen, 7, 3, 7, 13);
            g.DrawLine(pen, 2, 8, 7, 8);
        }

        private static void Option(Graphics g, Pen pen, Brush brush)
        {
            g.FillPolygon(brush, new[] { new Point(4, 6), new Point(12, 6), new Point(8, 11) });
        }

        private static void Overflow(Graphics g, Pen pen, Brush brush)
        {
            g.DrawLine(pen, 4, 4, 12, 4);
            g.FillPolygon(brush, new[] { new Point(4, 7), new Point(12, 7), new Point(8, 12) });
        }

        private static void List(Graphics g, Pen pen, Brush brush)
        {
            g.DrawLine(pen, 3, 4, 13, 4);
            g.DrawLine(pen, 3, 8, 13, 8);
            g.FillPolygon(brush, new[] { new Point(5, 11), new Point(11, 11), new Point(8, 14) });
        }

        /// <summary>
        /// A drop target: a framed button with a small window whose docked side is filled.
        /// </summary>
        private Bitmap Target(DockStyle side)
        {
            var colors = Palette.DockTarget;
            var bitmap = new Bitmap(TargetSize, TargetSize);
            using (var g = Graphics.FromImage(bitmap))
            using (var back = new SolidBrush(colors.ButtonBackground))
            using (var border = new Pen(colors.ButtonBorder))
            using (var frame = new Pen(colors.GlyphBorder))
            using (var glyph = new SolidBrush(colors.GlyphBackground))
            {
                g.FillRectangle(back, 0, 0, TargetSize - 1, TargetSize - 1);
                g.DrawRectangle(border, 0, 0, TargetSize - 1, TargetSize - 1);
                var window = new Rectangle(6, 6, 20, 20);
                var part = side == DockStyle.Left ? new Rectangle(6, 6, 8, 20)
                    : side == DockStyle.Right ? new Rectangle(18, 6, 8, 20)
                    : side == DockStyle.Top ? new Rectangle(6, 6, 20, 8)
                    : side == DockStyle.Bottom ? new Rectangle(6, 18, 20, 8)
                    : new Rectangle(9, 9, 14, 14);
                g.FillRectangle(glyph, part);
                g.DrawRectangle(frame, window);
            }
            return bitmap;
        }

        /// <summary>
        /// The five drop targets of a pane in a cross; with Fill the centre is lit.
        /// </summary>
        private Bitmap Diamond(DockStyle lit)
        {
            var bitmap = new Bitmap(3 * TargetSize, 3 * TargetSize);
            using (var g = Graphics.FromImage(bitmap))
            {
                foreach (var cell in Cells)
                {
                    g.DrawImage(Target(cell.Key), cell.Value.X * TargetSize, cell.Value.Y * TargetSize, TargetSize, TargetSize);
                    if (cell.Key == lit)
                        g.DrawImage(Dockindicator_PaneDiamond_Hotspot, cell.Value.X * TargetSize, cell.Value.Y * TargetSize, TargetSize, TargetSize);
                }
            }
            return bitmap;
        }

        /// <summary>
        /// The light laid over the drop target under the mouse.
        /// </summary>
        private Bitmap Hotspot()
        {
            var bitmap = new Bitmap(TargetSize, TargetSize);
            using (var g = Graphics.FromImage(bitmap))
            using (var fill = new SolidBrush(Color.FromArgb(90, Palette.DockTarget.GlyphArrow)))
            using (var pen = new Pen(Palette.DockTarget.GlyphArrow, 2))
            {
                g.FillRectangle(fill, 0, 0, TargetSize, TargetSize);
                g.DrawRectangle(pen, 1, 1, TargetSize - 2, TargetSize - 2);
            }
            return bitmap;
        }
    }
}
