using System;
using System.Drawing;

namespace EvlaLia.Windows.Charts.Surfaces
{
    /// <summary>
    /// Interface for surface drawing.
    /// </summary>
    public interface ISurface : IDisposable
    {
        /// <summary>
        /// Clears the image and fills it with the specified color.
        /// </summary>
        /// <param name="color">Color.</param>
        void Clear(Color color);

        /// <summary>
        /// Draws a line between the specified ccordinates using the specified pen.
        /// </summary>
        /// <param name="pen">Pen.</param>
        /// <param name="x1">X coordinate of the first line.</param>
        /// <param name="y1">Y coordinate of the first line.</param>
        /// <param name="x2">X coordinate of the second line.</param>
        /// <param name="y2">Y coordinate of the second line.</param>
        void DrawLine(Pen pen, Int32 x1, Int32 y1, Int32 x2, Int32 y2);

        /// <summary>
        /// Fills an ellipse using the specified brush.
        /// </summary>
        /// <param name="brush">Brush.</param>
        /// <param name="rect">Rectangle to fill within.</param>
        void FillEllipse(Brush brush, Rectangle rect);

        /// <summary>
        /// Draws a curve with the specified pen and the specified points and tension.
        /// </summary>
        /// <param name="pen">Pen.</param>
        /// <param name="points">Points.</param>
        /// <param name="offset">Offset into the points.</param>
        /// <param name="numberOfSegments">Number of points that will be used.</param>
        /// <param name="tension">Amount of tension.</param>
        void DrawCurve(Pen pen, PointF[] points, Int32 offset, Int32 numberOfSegments, Single tension);

        /// <summary>
        /// Draws the specified part of the given image, after applying the destination and source rectangles and transformations.
        /// </summary>
        /// <param name="image">Image.</param>
        /// <param name="destRect">Desination rectangle.</param>
        /// <param name="srcRect">Source rectangle.</param>
        /// <param name="srcUnit">Unit of measure for the source rectangle.</param>
        void DrawImage(Image image, Rectangle destRect, Rectangle srcRect, GraphicsUnit srcUnit);

        /// <summary>
        /// Draws a rectangle with the specified pen.
        /// </summary>
        /// <param name="pen">Pen.</param>
        /// <param name="rect">Rectangle.</param>
        void DrawRectangle(Pen pen, Rectangle rect);

        /// <summary>
        /// Fills a polygon with the specified brush.
        /// </summary>
        /// <param name="brush">Brush.</param>
        /// <param name="points">Points of the polygon.</param>
        void FillPolygon(Brush brush, Point[] points);

        /// <summary>
        /// Draws a polygon with the specified pen.
        /// </summary>
        /// <param name="pen">Pen.</param>
        /// <param name="points">Points of the polygon sequentially.</param>
        void DrawPolygon(Pen pen, Point[] points);

        /// <summary>
        /// Draws an ellipse with the specified pen and to fit the specified rectangle.
        /// </summary>
        /// <param name="pen">Pen.</param>
        /// <param name="rect">Rectangle.</param>
        void DrawEllipse(Pen pen, Rectangle rect);

        /// <summary>
        /// Fills a rectangle with the specified brush.
        /// </summary>
        /// <param name="brush">Brush.</param>
        /// <param name="rect">Rectangle.</param>
        void FillRectangle(Brush brush, Rectangle rect);

        /// <summary>
        /// Enables or disables anti-aliasing when drawing.
        /// </summary>
        Boolean AntiAlias { set; }

        /// <summary>
        /// Clip to a specific rectangle.
        /// </summary>
        /// <param name="rect">Rectangle to clip against.</param>
        void SetClip(Rectangle rect);

        /// <summary>
        /// Resets the clip settings.
        /// </summary>
        void ResetClip();

        /// <summary>
        /// Draws a text at the given point.
        /// </summary>
        /// <param name="s">Text.</param>
        /// <param name="font">Font.</param>
        /// <param name="brush">Brush.</param>
        /// <param name="point">Point.</param>
        void DrawString(String s, Font font, Brush brush, Point point);

        /// <summary>
        /// Disposable pattern where after calling a method, everything until the Dispose is called 
        /// is considered being on a new graphics layer. This way, for example, the alpha channel behaves
        /// differently as other drawings are ignored.
        /// This can be used for visualizing accuracy.
        /// </summary>
        IDisposable BeginLayer();
    }
}
