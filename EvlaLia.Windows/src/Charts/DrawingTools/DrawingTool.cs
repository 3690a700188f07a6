/*
 * Gives every chart drawing tool a separate interaction state for each MultiChart it appears on,
 * created lazily by GetContext and keyed by chart. The generic subclass routes drawing, hit
 * testing and mouse events to typed overloads that receive that state. It ignores mouse moves and
 * presses on a locked tool that is only saved. The state's Mode setter drives side effects:
 * entering Moving opens an UpdateTransaction, leaving Moving commits it into the chart's undo/redo
 * list, and leaving Drawing raises Finished.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EvlaLia.Reflection;
using EvlaLia.Windows.Charts.DrawingTools.UndoRedo;
using EvlaLia.Windows.Editors.Attributes;

namespace EvlaLia.Windows.Charts.DrawingTools
{
	public abstract class DrawingTool : ChartObject
	{
		public enum Modes
		{
			Drawing,
			Selected,
			Saved,
			Cancelled,
			Moving,
			None
		}

		public int ID;

		public static readonly ClassFactory<DrawingTool> Factory = ClassFactory.Build<DrawingTool, DrawingToolAttribute>();

		/// <summary>
		/// One Context per MultiChart, so the same tool can be shown in several charts with
		/// separate modes and primitives; in this class it is read and written only inside
		/// GetContext under a lock on itself.
		/// </summary>
		private readonly Dictionary<MultiChart, Context> Contexts = new Dictionary<MultiChart, Context>();

		#region Properties

		[TimeframesProperty("Timeframes", "Time frames")]
		public string Timeframes;

		[StringProperty("ChartName", "Chart Name")]
		public string ChartName;

		[BoolProperty("Locked", "Locked", "Unlocked", "Locked")]
		public bool Locked;

		public abstract void Clone(DrawingTool tool);
		protected abstract Context CreateContext();

		public abstract string Name { get; }

		public virtual System.Drawing.Color DefaultColor
		{
			get { 
				return Program.Settings.GetDefaultToolColor(this); 
			}
			set
			{
				Program.Settings.SetDefaultToolColor(this, value);
			}
		}

		#endregion

		public virtual bool RectangleHitTest(MultiChart multiChart, System.Drawing.Rectangle rectangle)
		{
			return false;
		}

		/// <summary>
		/// Returns the stored context for the chart, or creates one through CreateContext and binds
		/// it to this tool and chart before storing it; the lock keeps two threads from creating
		/// two contexts for the same chart.
		/// </summary>
		public Context GetContext(MultiChart multiChart)
		{
			lock (Contexts)
			{
				var context = EvlaLia.Extentions.GetValue(Contexts, multiChart, null);
				if (context == null)
				{
					Contexts[multiChart] = context = CreateContext();
					context.Tool = this;
					context.MultiChart = multiChart;
				}
				return context;
			}
		}

		public class Context
		{
			public DrawingTool Tool;
			public MultiChart MultiChart;

			/// <summary>
			/// Set only while Mode is Moving, null otherwise.
			/// </summary>
			private UpdateTransaction MovingTransaction; 

			public event EventHandler Finished;
			public void RaiseFinished()
			{
				if (Finished != null)
					Finished(this, new EventArgs());
			}

			public event EventHandler Updated;
			public void RaiseUpdated()
			{
				if (Updated != null)
					Updated(this, new EventArgs());
			}

			private Modes _mode = Modes.Saved;
			
			public Modes Mode { 
				get => _mode;
				set
				{
					// The sound plays only on the Saved to Selected step, not when selection comes
					// from Drawing or Moving.
					if (value == Modes.Selected && _mode == Modes.Saved)
						Misc.Sounds.Play("ObjectSelected");

					// Computed before _mode changes, because the old mode is lost afterwards.
					var justFinished = _mode == Modes.Drawing && value != Modes.Drawing;

					// Entering Moving wraps the tool in a transaction; when it commits, the
					// handler refreshes the tool in the chart's collection and records the change
					// for undo, and does neither if the chart has no DrawingTools.
					if (value == Modes.Moving && _mode != value)
					{
						MovingTransaction = new UpdateTransaction(Tool);
						MovingTransaction.Commited += (sender, args) =>
						{
							if (MultiChart.DrawingTools != null)
							{
								MultiChart.DrawingTools.Update(Tool, true);
								MultiChart.DrawingTools.UndoRedo.Add(args.Value);
							}
						};
					}
					
					// Leaving Moving commits before _mode changes; setting Moving while already
					// Moving skips both blocks, so one drag keeps one transaction.
					if (_mode == Modes.Moving && _mode != value && MovingTransaction != null)
					{
						MovingTransaction.Commit();
						MovingTransaction.Dispose();
						MovingTransaction = null;
					}

					_mode = value;
					
					// Raised after _mode is stored, so handlers see the new mode.
					if (justFinished && Finished != null)
						Finished(this, new EventArgs());
				} 
			}

			public bool Highlighted
			{
				get
				{
					// An unlocked tool under the mouse is highlighted in any mode unless the chart
					// is drawing; a locked tool under the mouse is not, even when selected.
					// Otherwise only the active modes highlight.
					if (Tool.HitTest(MultiChart) && !MultiChart.IsDrawing)
						return !Tool.Locked;

					return Mode == Modes.Drawing || 
						Mode == Modes.Selected || 
						Mode == Modes.Moving;
				}
			}

			public void Highlight(GDI gdi)
			{
				if (Highlighted)
				{
					// Reflection over the concrete context's public fields means a subclass gets
					// highlighting for any primitive, primitive collection or selection point it
					// keeps in a public field; selection points are made visible only here.
					foreach (var field in GetType().GetFields())
					{
						var value = field.GetValue(this);

						var primitive = value as Primitives.Primitive;
						if (primitive != null)
							primitive.Highlighted = true;

						var enumerable = value as IEnumerable<Primitives.Primitive>;
						if (enumerable != null)
							foreach (var o in enumerable)
								o.Highlighted = true;

						var point = value as Primitives.Primitive_SelectionPoint;
						if (point != null)
							point.Visible = true;
					}
				}
			}
		}
	}

	public abstract class DrawingTool<T> : DrawingTool where T: DrawingTool.Context
	{
		protected override Context CreateContext()
		{
			// T must have a public parameterless constructor, otherwise CreateInstance throws on
			// the first GetContext for a chart.
			return (T)Activator.CreateInstance(typeof(T));
		}

		public new T GetContext(MultiChart multiChart)
		{
			return (T)base.GetContext(multiChart);
		}

		protected abstract System.Collections.Generic.IEnumerable<Primitives.Primitive> Draw(MultiChart multiChart, GDI gdi, T context);

		public override void Draw(MultiChart multiChart, GDI gdi)
		{
			var context = GetContext(multiChart);

			using (gdi.Surface.BeginLayer())
			{
				// ToArray runs the subclass iterator to the end first: it fills the context's
				// primitive fields as it yields, and Highlight reads those fields, so it must come
				// after. Null entries are skipped when painting.
				var primitives = Draw(multiChart, gdi, context).ToArray();

				context.Highlight(gdi);

				foreach (var primitive in primitives.Where(x => x != null))
					primitive.Draw(gdi);
			}
		}

		public override bool HitTest(MultiChart multiChart)
		{
			return HitTest(multiChart, GetContext(multiChart));
		}

		protected virtual bool HitTest(MultiChart multiChart, T context)
		{
			return false;
		}

		public override bool RectangleHitTest(MultiChart multiChart, System.Drawing.Rectangle rectangle)
		{
			return RectangleHitTest(multiChart, GetContext(multiChart), rectangle);
		}

		protected virtual bool RectangleHitTest(MultiChart multiChart, T context, System.Drawing.Rectangle rectangle)
		{
			return false;
		}

		public override System.Windows.Forms.Cursor OnMouseMove(MultiChart multiChart)
		{
			var context = GetContext(multiChart);
			
			// A locked tool in Saved mode ignores moves and presses; once a double click selects
			// it, they pass through again.
			if (context.Mode == Modes.Saved && Locked)
				return null;
		
			return OnMouseMove(multiChart, context);
		}

		protected virtual System.Windows.Forms.Cursor OnMouseMove(MultiChart multiChart, T context)
		{
			return null;
		}

		public override System.Windows.Forms.Cursor OnMouseDown(MultiChart multiChart)
		{
			var context = GetContext(multiChart);

			if (context.Mode == Modes.Saved && Locked)
				return null;

			return OnMouseDown(multiChart, context);
		}

		protected virtual System.Windows.Forms.Cursor OnMouseDown(MultiChart multiChart, T context)
		{
			return null;
		}

		public override System.Windows.Forms.Cursor OnMouseUp(MultiChart multiChart)
		{
			// Unlike move and press, release is forwarded without the lock check.
			return OnMouseUp(multiChart, GetContext(multiChart));
		}

		protected virtual System.Windows.Forms.Cursor OnMouseUp(MultiChart multiChart, T context)
		{
			return null;
		}

		public override System.Windows.Forms.Cursor OnMouseDoubleClick(MultiChart multiChart)
		{
			var context = GetContext(multiChart);

			// A double click on a locked, saved tool under the mouse only selects it, which lifts
			// the Saved-and-Locked block in the move and press handlers.
			if (context.Mode == Modes.Saved && Locked && HitTest(multiChart, context))
			{
				context.Mode = Modes.Selected;
				return null;
			}

			return OnMouseDoubleClick(multiChart, GetContext(multiChart));
		}

		protected virtual System.Windows.Forms.Cursor OnMouseDoubleClick(MultiChart multiChart, T context)
		{
			return null;
		}
	}

	public class DrawingToolAttribute : ClassFactoryAttribute
	{
		public DrawingToolAttribute(string name) : base(name) {}
	}
}
