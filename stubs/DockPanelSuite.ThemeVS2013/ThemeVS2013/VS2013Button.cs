// A stand-in for the outside library DockPanelSuite.ThemeVS2013, written from the program's calls:
// the glyph buttons on pane strips and captions.
namespace WeifenLuo.WinFormsUI.Docking.ThemeVS2013
{
    using System;
    using System.Drawing;

    /// <summary>
    /// A flat button showing a glyph of the theme's image service. The glyph is read on each
    /// paint, so an image service that a derived theme swaps in takes effect at once.
    /// </summary>
    public class VS2013Button : InertButtonBase
    {
        private readonly Func<Bitmap> image;
        private readonly Func<Bitmap> hoverImage;
        private readonly Func<Bitmap> pressImage;

        /// <summary>
        /// Creates a button with the glyphs for its normal, hovered and pressed states.
        /// </summary>
        public VS2013Button(Func<Bitmap> image, Func<Bitmap> hoverImage, Func<Bitmap> pressImage)
        {
            this.image = image;
            this.hoverImage = hoverImage;
            this.pressImage = pressImage;
        }

        public override Bitmap Image => image();

        public override Bitmap HoverImage => hoverImage();

        public override Bitmap PressImage => pressImage();
    }
}
