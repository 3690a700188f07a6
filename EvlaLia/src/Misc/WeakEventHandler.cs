/*
 * Keeps event subscribers either strongly or through a WeakReference to the delegate, so a weak
 * subscriber is not kept alive just because it is subscribed. The generic class repeats the same
 * logic with a typed EventArgs argument. Raise and Unsubscribe work on a snapshot of the set, so
 * handlers may subscribe or unsubscribe while an event is being raised.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EvlaLia.Collections;

namespace EvlaLia.Misc
{
	public class WeakEventHandler
	{
		public delegate void OnEvent(object sender, EventArgs args);

		readonly ConcurrentSet<Handler> Handlers = new ConcurrentSet<Handler>();

		class Handler
		{
			public OnEvent StrongAction;
			/// <summary>
			/// Refers to the delegate object itself, so a weak entry lapses once nothing else holds
			/// that delegate instance, even if its target is still alive.
			/// </summary>
			public WeakReference<OnEvent> WeakAction;
		}

		public void Subscribe(OnEvent action, bool strong = false)
		{
			// Every call adds a new entry, so subscribing twice invokes the action twice per
			// Raise.
			Handlers.Add(new Handler
			{
				WeakAction = strong ? null : new WeakReference<OnEvent>(action),
				StrongAction = strong ? action : null
			});
		}
		public void Unsubscribe(OnEvent action)
		{
			foreach(var handler in Handlers.ToArray())
			{
				// Delegates compare by target and method, so every entry equal to the action is
				// removed, whether strong or weak.
				if(handler.StrongAction == action) Handlers.Remove(handler);
				OnEvent actionRef;
				if(handler.WeakAction != null && handler.WeakAction.TryGetTarget(out actionRef) && actionRef == action) Handlers.Remove(handler);
			}
		}
		public void Raise(object sender, EventArgs args)
		{
			foreach(var handler in Handlers.ToArray())
			{
				if(handler.StrongAction != null) handler.StrongAction.Invoke(sender, args);
				if(handler.WeakAction != null)
				{
					OnEvent actionRef;
					// Entries whose delegate was collected are removed during Raise.
					if(handler.WeakAction.TryGetTarget(out actionRef)) actionRef.Invoke(sender, args);
					else Handlers.Remove(handler);
				}
			}
		}
	}
	public class WeakEventHandler<T> where T : EventArgs
	{
		public delegate void OnEvent(object sender, T args);

		readonly ConcurrentSet<Handler> Handlers = new ConcurrentSet<Handler>();

		class Handler
		{
			public OnEvent StrongAction;
			public WeakReference<OnEvent> WeakAction;
		}

		public void Subscribe(OnEvent action, bool strong = false)
		{
			Handlers.Add(new Handler
			{
				WeakAction = strong ? null : new WeakReference<OnEvent>(action),
				StrongAction = strong ? action : null
			});
		}
		public void Unsubscribe(OnEvent action)
		{
			foreach(var handler in Handlers.ToArray())
			{
				if(handler.StrongAction == action) Handlers.Remove(handler);
				OnEvent actionRef;
				if(handler.WeakAction != null && handler.WeakAction.TryGetTarget(out actionRef) && actionRef == action) Handlers.Remove(handler);
			}
		}
		public void Raise(object sender, T args)
		{
			foreach(var handler in Handlers.ToArray())
			{
				if(handler.StrongAction != null) handler.StrongAction.Invoke(sender, args);
				if(handler.WeakAction != null)
				{
					OnEvent actionRef;
					if(handler.WeakAction.TryGetTarget(out actionRef)) actionRef.Invoke(sender, args);
					else Handlers.Remove(handler);
				}
			}
		}
	}
}
