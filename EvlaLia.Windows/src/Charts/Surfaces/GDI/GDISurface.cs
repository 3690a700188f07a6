/*
 * Forwards every drawing call to the current layer, which starts as a GDIGraphicsLayer on the
 * given Graphics. BeginLayer pushes a GDIGraphicsPathLayer that queues calls, with the previous
 * layer as its parent. When that layer is disposed, its Disposed handler makes the parent current
 * again.
 */
using System.Drawing;
using System;
using System.Drawing.Text;

namespace EvlaLia.Windows.Charts.Surfaces.GDI
{
  public class GDISurface : ISurface
  {
    private readonly Graphics Graphics;

    /// <summary>
    /// Receives every forwarded call; BeginLayer replaces it and the Disposed handler restores it.
    /// </summary>
    private ISurface CurrentLayer;

    public GDISurface(Graphics graphics)
    {
      Graphics = graphics;
      CurrentLayer = new GDIGraphicsLayer(graphics);
    }

    public void Clear(Color color)
    {
      CurrentLayer.Clear(color);
    }

    public void DrawLine(Pen pen, int x1, int y1, int x2, int y2)
    {
      CurrentLayer.DrawLine(pen, x1, y1, x2, y2);
    }

    public void FillEllipse(Brush brush, Rectangle rect)
    {
      CurrentLayer.FillEllipse(brush, rect);
    }

    public void DrawCurve(Pen pen, PointF[] points, int offset, int numberOfSegments, float tension)
    {
      CurrentLayer.DrawCurve(pen, points, offset, numberOfSegments, tension);
    }

    public void DrawImage(Image image, Rectangle destRect, Rectangle srcRect, GraphicsUnit srcUnit)
    {
      CurrentLayer.DrawImage(image, destRect, srcRect, srcUnit);
    }

    public void DrawRectangle(Pen pen, Rectangle rect)
    {
      CurrentLayer.DrawRectangle(pen, rect);
    }

    public void FillPolygon(Brush brush, Point[] points)
    {
      CurrentLayer.FillPolygon(brush, points);
    }

    public void DrawPolygon(Pen pen, Point[] points)
    {
      CurrentLayer.DrawPolygon(pen, points);
    }

    public void DrawEllipse(Pen pen, Rectangle rect)
    {
      CurrentLayer.DrawEllipse(pen, rect);
    }

    public void FillRectangle(Brush brush, Rectangle rect)
    {
      CurrentLayer.FillRectangle(brush, rect);
    }

    public bool AntiAlias
    {
      set { CurrentLayer.AntiAlias = value; }
    }

    public void SetClip(Rectangle rect)
    {
      CurrentLayer.SetClip(rect);
    }

    public void ResetClip()
    {
      CurrentLayer.ResetClip();
    }

    public void DrawString(string s, Font font, Brush brush, Point point)
    {
      CurrentLayer.DrawString(s, font, brush, point);
    }

    /// <summary>
    /// Returns the new layer itself, to be disposed when the batched section ends. Layers must be
    /// disposed in reverse order of creation. The handler restores the disposed layer's parent, so
    /// disposing them out of order would later set CurrentLayer back to a layer that is already
    /// disposed.
    /// </summary>
    public IDisposable BeginLayer()
    {
      // Calls that GDIGraphicsPathLayer does not override, such as FillEllipse or DrawCurve, go to
      // GDIGraphicsLayer's own implementations rather than into the batches.
      CurrentLayer = new GDIGraphicsPathLayer(Graphics)
      {
        ParentLevel = CurrentLayer
      };
      ((GDIGraphicsLayer)CurrentLayer).Disposed += (sender, args) =>
      {
        CurrentLayer = ((GDIGraphicsLayer)sender).ParentLevel;
      };
      return CurrentLayer;
    }

    /// <summary>
    /// Disposes neither Graphics nor any layer.
    /// </summary>
    public void Dispose()
    {
    }
  }
}
