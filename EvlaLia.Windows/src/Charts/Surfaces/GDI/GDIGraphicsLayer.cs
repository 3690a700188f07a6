/*
 * Adapts a System.Drawing Graphics to the ISurface drawing interface, forwarding each drawing,
 * clipping and smoothing call to it unchanged. The virtual drawing methods let subclasses change
 * how lines, rectangles, polygons and text reach the Graphics. Dispose here only raises the
 * Disposed event and does not dispose the Graphics.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace EvlaLia.Windows.Charts.Surfaces.GDI
{
  /// <summary>
  /// Draws each call straight onto the Graphics. Layers made by BeginLayer keep their parent, which
  /// becomes current again once they are disposed.
  /// </summary>
  public class GDIGraphicsLayer : ISurface
  {
    /// <summary>
    /// The same object is handed to each layer BeginLayer creates, so clip and smoothing state set
    /// here lives on the Graphics those layers receive.
    /// </summary>
    protected readonly Graphics Graphics;

    public ISurface ParentLevel;

    public event EventHandler Disposed;

    public GDIGraphicsLayer(Graphics graphics)
    {
      Graphics = graphics;
    }

    public void Clear(Color color)
    {
      Graphics.Clear(color);
    }

    public virtual void DrawLine(Pen pen, int x1, int y1, int x2, int y2)
    {
      Graphics.DrawLine(pen, x1, y1, x2, y2);
    }

    public void FillEllipse(Brush brush, Rectangle rect)
    {
      Graphics.FillEllipse(brush, rect);
    }

    public void DrawCurve(Pen pen, PointF[] points, int offset, int numberOfSegments, float tension)
    {
      Graphics.DrawCurve(pen, points, offset, numberOfSegments, tension);
    }

    public void DrawImage(Image image, Rectangle destRect, Rectangle srcRect, GraphicsUnit srcUnit)
    {
      Graphics.DrawImage(image, destRect, srcRect, srcUnit);
    }

    public virtual void DrawRectangle(Pen pen, Rectangle rect)
    {
      Graphics.DrawRectangle(pen, rect);
    }

    public virtual void FillPolygon(Brush brush, Point[] points)
    {
      Graphics.FillPolygon(brush, points);
    }

    public void DrawPolygon(Pen pen, Point[] points)
    {
      Graphics.DrawPolygon(pen, points);
    }

    public void DrawEllipse(Pen pen, Rectangle rect)
    {
      Graphics.DrawEllipse(pen, rect);
    }

    public virtual void FillRectangle(Brush brush, Rectangle rect)
    {
      Graphics.FillRectangle(brush, rect);
    }

    /// <summary>
    /// Write-only: true selects SmoothingMode.AntiAlias and false selects SmoothingMode.None, so no
    /// earlier mode is restored.
    /// </summary>
    public bool AntiAlias
    {
      set { Graphics.SmoothingMode = value ? SmoothingMode.AntiAlias : SmoothingMode.None; }
    }

    /// <summary>
    /// Graphics.SetClip with a rectangle replaces the current clip region rather than intersecting
    /// it; ResetClip below makes the region unbounded again.
    /// </summary>
    public void SetClip(Rectangle rect)
    {
      Graphics.SetClip(rect);
    }

    public void ResetClip()
    {
      Graphics.ResetClip();
    }

    public virtual void DrawString(string s, Font font, Brush brush, Point point)
    {
      Graphics.DrawString(s, font, brush, point);
    }

    /// <summary>
    /// The result is IDisposable, so a using block ends the layer at its close.
    /// </summary>
    public IDisposable BeginLayer()
    {
      return new GDIGraphicsPathLayer(Graphics) { ParentLevel = this };
    }

    /// <summary>
    /// Subclasses may override this; the null-conditional call raises Disposed only when a handler
    /// is attached.
    /// </summary>
    public virtual void Dispose()
    {
      Disposed?.Invoke(this, EventArgs.Empty);
    }
  }
}
