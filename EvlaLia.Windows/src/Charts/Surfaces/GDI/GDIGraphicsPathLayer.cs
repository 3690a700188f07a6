/*
 * Defers lines, rectangle outlines and fills, polygons and strings, grouping them into batches
 * that are drawn when the layer is disposed. Each call becomes a Command that records the current
 * clip bounds and smoothing mode. Add builds a key from the command type, the clip, the
 * anti-aliasing flag and ids for the pen, brush or font, then appends the command to that key's
 * list. On Dispose, DrawBatches walks Keys and hands each list to the DrawBatch of its first
 * command. Commands in one batch are drawn together, so drawing order follows the batches, not the
 * order of the calls.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System;
using System.Linq;
using EvlaLia.Collections;
using EvlaLia;
using System.Drawing.Text;

namespace EvlaLia.Windows.Charts.Surfaces.GDI
{
  public class GDIGraphicsPathLayer : GDIGraphicsLayer
  {
    /// <summary>
    /// Maps each batch key to the commands queued under it.
    /// </summary>
    private readonly Dictionary<string, List<Command>> Batches = new Dictionary<string, List<Command>>();
    /// <summary>
    /// Batch keys that DrawBatches walks to draw each list.
    /// </summary>
    private readonly OrderedSet<string> Keys = new OrderedSet<string>();
    /// <summary>
    /// Gives each Pen, Brush or Font a short id string for batch keys. An id is the cache size when
    /// the object is first seen, so the first object gets "0" and the next "1". Objects the
    /// dictionary considers equal share an id.
    /// </summary>
    private readonly Dictionary<object, string> KeyCache = new Dictionary<object, string>();

    #region CommandTypes

    /// <summary>
    /// One queued drawing call; Add fills in ClipRect and AntiAlias. BatchKey returns the resource
    /// part of the key and registers unseen objects in keyCache. DrawBatch draws a whole list of
    /// same-key commands, and the instance it is called on serves only to select the override.
    /// </summary>
    public abstract class Command
    {
      public RectangleF ClipRect;
      public bool AntiAlias;

      public abstract string BatchKey(Dictionary<object, string> keyCache);
      public abstract void DrawBatch(Graphics graphics, IEnumerable<Command> objects);
    }

    private class Command_DrawLine : Command
    {
      public Pen Pen;
      public Point Point1;
      public Point Point2;

      public override string BatchKey(Dictionary<object, string> keyCache)
      {
        // Lines drawn with the same Pen share this part of the key.
        return keyCache.GetValue(Pen) ?? (keyCache[Pen] = (keyCache.Count).ToString());
      }
      public override void DrawBatch(Graphics graphics, IEnumerable<Command> objects)
      {
        Pen pen = null;
        var graphicsPath = new GraphicsPath();
        var clipRect = new RectangleF();
        bool antiAlias = true;
        foreach (var command in objects.Cast<Command_DrawLine>())
        {
          // A line with either endpoint at Y 10000 or more is left out of the path.
          if (
            command.Point1.Y < 10000
            && command.Point2.Y < 10000
          )
          {
            // Pen, clip and anti-aliasing are part of the batch key, so they match across the
            // batch and keeping the last command's values is enough.
            pen = command.Pen;
            clipRect = command.ClipRect;
            antiAlias = command.AntiAlias;
            // StartFigure keeps each line a separate segment instead of joining it to the previous
            // one.
            graphicsPath.StartFigure();
            graphicsPath.AddLine(command.Point1, command.Point2);
          }
        }
        // pen stays null when every line was skipped, and then nothing is drawn.
        if (pen != null)
        {
          graphics.SetClip(clipRect);
          graphics.SmoothingMode = antiAlias ? SmoothingMode.AntiAlias : SmoothingMode.None;
          // An exception from DrawPath is discarded, and the clip is still reset afterward.
          try
          {
            graphics.DrawPath(pen, graphicsPath);
          }
          catch (Exception)
          {
          }
          graphics.ResetClip();
        }
      }
    }

    private class Command_DrawRectangle : Command
    {
      public Pen Pen;
      public Rectangle Rectangle;
      public override string BatchKey(Dictionary<object, string> keyCache)
      {
        return keyCache.GetValue(Pen) ?? (keyCache[Pen] = (keyCache.Count).ToString());
      }
      public override void DrawBatch(Graphics graphics, IEnumerable<Command> objects)
      {
        Pen pen = null;
        var graphicsPath = new GraphicsPath();
        var clipRect = new RectangleF();
        bool antiAlias = true;
        foreach (var command in objects.Cast<Command_DrawRectangle>())
        {
          // Follows the same pattern as Command_DrawLine without the Y filter: every rectangle of
          // the batch goes into one path drawn by a single DrawPath call.
          pen = command.Pen;
          clipRect = command.ClipRect;
          antiAlias = command.AntiAlias;
          graphicsPath.StartFigure();
          graphicsPath.AddRectangle(command.Rectangle);
        }
        if (pen != null)
        {
          graphics.SetClip(clipRect);
          graphics.SmoothingMode = antiAlias ? SmoothingMode.AntiAlias : SmoothingMode.None;
          try
          {
            graphics.DrawPath(pen, graphicsPath);
          }
          catch (Exception)
          {
          }
          graphics.ResetClip();
        }
      }
    }
    private class Command_FillRectangle : Command
    {
      public Brush Brush;
      public Rectangle Rectangle;
      public override string BatchKey(Dictionary<object, string> keyCache)
      {
        return keyCache.GetValue(Brush) ?? (keyCache[Brush] = (keyCache.Count).ToString());
      }
      public override void DrawBatch(Graphics graphics, IEnumerable<Command> objects)
      {
        Brush brush = null;
        var graphicsPath = new GraphicsPath();
        var clipRect = new RectangleF();
        bool antiAlias = true;
        foreach (var command in objects.Cast<Command_FillRectangle>())
        {
          // Every rectangle of the batch goes into one path filled by a single FillPath call.
          brush = command.Brush;
          clipRect = command.ClipRect;
          antiAlias = command.AntiAlias;
          graphicsPath.StartFigure();
          graphicsPath.AddRectangle(command.Rectangle);
        }
        if (brush != null)
        {
          graphics.SetClip(clipRect);
          graphics.SmoothingMode = antiAlias ? SmoothingMode.AntiAlias : SmoothingMode.None;
          try
          {
            graphics.FillPath(brush, graphicsPath);
          }
          catch (Exception)
          {
          }
          graphics.ResetClip();
        }
      }
    }
    private class Command_FillPolygon : Command
    {
      public Brush Brush;
      public Point[] Points;
      public override string BatchKey(Dictionary<object, string> keyCache)
      {
        return keyCache.GetValue(Brush) ?? (keyCache[Brush] = (keyCache.Count).ToString());
      }
      public override void DrawBatch(Graphics graphics, IEnumerable<Command> objects)
      {
        Brush brush = null;
        var graphicsPath = new GraphicsPath();
        var clipRect = new RectangleF();
        bool antiAlias = true;
        foreach (var command in objects.Cast<Command_FillPolygon>())
        {
          brush = command.Brush;
          clipRect = command.ClipRect;
          antiAlias = command.AntiAlias;
          // Each polygon becomes its own figure of the shared path, and the whole path is filled
          // in one call.
          graphicsPath.StartFigure();
          graphicsPath.AddPolygon(command.Points);
        }
        if (brush != null)
        {
          graphics.SetClip(clipRect);
          graphics.SmoothingMode = antiAlias ? SmoothingMode.AntiAlias : SmoothingMode.None;
          try
          {
            graphics.FillPath(brush, graphicsPath);
          }
          catch (Exception)
          {
          }
          graphics.ResetClip();
        }
      }
    }
    private class Command_DrawString : Command
    {
      public string Text;
      public Font Font;
      public Brush Brush;
      public Point Point;
      public override string BatchKey(Dictionary<object, string> keyCache)
      {
        // The key joins the Font id and the Brush id, so strings are batched by font and brush
        // together.
        return (keyCache.GetValue(Font) ?? (keyCache[Font] = (keyCache.Count).ToString()))
          +
          (keyCache.GetValue(Brush) ?? (keyCache[Brush] = (keyCache.Count).ToString()));
      }
      /// <summary>
      /// Strings are drawn one at a time, each with its own command's clip. Smoothing is forced to
      /// AntiAlias and restored afterward, and the clip is reset at the end.
      /// </summary>
      public override void DrawBatch(Graphics graphics, IEnumerable<Command> objects)
      {
        var oldSmoothingMode = graphics.SmoothingMode;
        graphics.SmoothingMode = SmoothingMode.AntiAlias;
        foreach (var command in objects.Cast<Command_DrawString>())
        {
          graphics.SetClip(command.ClipRect);
          graphics.DrawString(command.Text, command.Font, command.Brush, command.Point);
        }
        graphics.SmoothingMode = oldSmoothingMode;
        graphics.ResetClip();
      }
    }
    #endregion

    public GDIGraphicsPathLayer(Graphics graphics)
      : base(graphics)
    {
    }


    #region DrawCommands
    public override void DrawLine(Pen pen, int x1, int y1, int x2, int y2)
    {
      // Only queued here; the line appears when the layer is disposed.
      Add("DrawLine", new Command_DrawLine { Pen = pen, Point1 = new Point(x1, y1), Point2 = new Point(x2, y2) });
    }
    public override void DrawRectangle(Pen pen, Rectangle rect)
    {
      Add("DrawRectangle", new Command_DrawRectangle { Pen = pen, Rectangle = rect });
    }
    public override void FillRectangle(Brush brush, Rectangle rect)
    {
      Add("FillRectangle", new Command_FillRectangle { Brush = brush, Rectangle = rect });
    }
    public override void FillPolygon(Brush brush, Point[] points)
    {
      var x = Graphics.ClipBounds.Left - 1;
      var y = Graphics.ClipBounds.Right + 1;
      var top = Graphics.ClipBounds.Top - 1;
      var bottom = Graphics.ClipBounds.Bottom + 1;
      foreach (var point in points)
      {
        x = Math.Min(point.X, x);
        y = Math.Max(point.X, y);
        top = Math.Min(point.Y, top);
        bottom = Math.Max(point.Y, bottom);
      }
      if (y < Graphics.ClipBounds.Left) return;
      if (x > Graphics.ClipBounds.Right) return;

      if (bottom < Graphics.ClipBounds.Top) return;
      if (top > Graphics.ClipBounds.Bottom) return;

      if (Math.Abs(y - x) <= 1) return;
      if (Math.Abs(bottom - top) <= 1) return;
      
      Add("FillPolygon", new Command_FillPolygon { Brush = brush, Points = points });
    }
    public override void DrawString(string text, Font font, Brush brush, Point point)
    {
      Add("DrawString", new Command_DrawString { Text = text, Font = font, Brush = brush, Point = point });
    }


    #endregion

    /// <summary>
    /// Draws the queued batches onto Graphics first, so the output is complete before base disposal
    /// runs.
    /// </summary>
    public override void Dispose()
    {
      DrawBatches();
      base.Dispose();
    }

    private void Add(string typeName, Command obj)
    {
      // The clip and smoothing are read at call time, so changing them later affects only later
      // commands.
      obj.ClipRect = Graphics.ClipBounds;
      obj.AntiAlias = Graphics.SmoothingMode == SmoothingMode.AntiAlias;
      // For the first pen seen, the key is "DrawLine" + "{X=0,Y=0,Width=100,Height=50}" + "True" +
      // "0". Commands that agree on all four parts share one list.
      var batchKey = typeName + obj.ClipRect.ToString() + obj.AntiAlias.ToString() + obj.BatchKey(KeyCache);
      var list = Batches.GetValue(batchKey);
      if (list == null)
      {
        list = Batches[batchKey] = new List<Command>();
      }
      Keys.Add(batchKey);
      list.Add(obj);
    }

    private void DrawBatches()
    {
      foreach (var key in Keys)
      {
        var list = Batches[key];
        // Add creates a list only together with a command, so First is always there. It has the
        // list's own command type, so the matching DrawBatch override runs.
        var first = list.First();

        first.DrawBatch(Graphics, list);
      }
    }
  }
}
