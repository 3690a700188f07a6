/*
 * Base class for chart overlays. Each subclass yields primitives from the current chart state.
 * Draw turns them into an array, highlights them when the mouse is over one, and hands each to the
 * multi-chart. HitTest works only on the array from the latest Draw, so mouse tests lag the
 * drawing by one frame. IsActive tells other helpers that a drag is in progress; the base class
 * always answers false.
 */
using EvlaLia.Windows.Charts.Primitives;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace EvlaLia.Windows.Charts.Helpers
{
    public abstract class Helper : ChartObject, IDisposable
    {
        /// <summary>
        /// Primitives from the last Draw. It starts empty, so HitTest before the first draw returns
        /// false.
        /// </summary>
        protected Primitive[] CachedPrimitives = new Primitive[0];

        public abstract IEnumerable<Primitive> Primitives(MultiChart multiChart, GDI gdi);

        public override void Draw(MultiChart multiChart, GDI gdi)
        { 
            // With no bars nothing is rebuilt, and the cache keeps its earlier contents.
            if (multiChart.Bars.Length == 0) return;

            // ToArray runs the subclass iterator once, so the same instances are highlighted and
            // then added.
            CachedPrimitives = Primitives(multiChart, gdi).ToArray();

            // Tests the mouse against the cache just refreshed. No highlighting is done while the
            // chart is drawing.
            if (HitTest(multiChart) && !multiChart.IsDrawing)
            {
                foreach (Primitive p in CachedPrimitives)
                    p.Highlighted = true;
            }

            foreach (Primitive p in CachedPrimitives)
            {
                multiChart.Add(p);
            }
        }
        public override bool HitTest(MultiChart multiChart)
        {
            foreach (Primitive p in CachedPrimitives)
            {
                if (p.HitTest(multiChart.MousePoint))
                    return true;
            }

            return false;
        }
        public virtual bool IsActive
        {
            get
            {
                return false;
            }
        }
        public virtual void Dispose()
        { 

        }
    }
}
