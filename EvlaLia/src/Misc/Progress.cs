using System;

namespace EvlaLia.Misc
{
	/// <summary>
	/// The progress of a long task. While it lives, the indicator made by ShowProgressIndicator
	/// shows it; Dispose closes that indicator.
	/// </summary>
	public class Progress : IDisposable
	{
		/// <summary>
		/// Makes the indicator for a new Progress. Null shows nothing.
		/// </summary>
		public static Func<Progress, IDisposable> ShowProgressIndicator;

		/// <summary>
		/// Runs a task for Run and returns when it has finished. Null runs the task directly on
		/// the calling thread.
		/// </summary>
		public static Action<Action> RunAsync;

		/// <summary>
		/// At most this many Updated events a second come from changes of Current; 0 sets no limit.
		/// </summary>
		public static int UpdateFrequency;

		/// <summary>
		/// Raised when Text or Total changes, and when Current changes Percents.
		/// </summary>
		public event EventHandler Updated;

		private readonly IDisposable Indicator;

		private string _text;
		private long _total;
		private long _current;

		public Progress()
		{
			Indicator = ShowProgressIndicator?.Invoke(this);
		}

		public string Text
		{
			get => _text;
			set
			{
				_text = value;
				OnUpdated();
			}
		}

		public long Total
		{
			get => _total;
			set
			{
				_total = value;
				OnUpdated();
			}
		}

		public long Current
		{
			get => _current;
			set
			{
				var percents = Percents;
				_current = value;
				if (Percents != percents && (UpdateFrequency <= 0 || DateTime.Now - Updating >= TimeSpan.FromSeconds(1.0 / UpdateFrequency)))
					OnUpdated();
			}
		}

		/// <summary>
		/// Current as a share of Total, 0 to 100; 0 while Total is not set.
		/// </summary>
		public int Percents => _total <= 0 ? 0 : (int)Math.Max(0, Math.Min(100, _current * 100 / _total));

		public void Run(Action action)
		{
			if (RunAsync != null)
				RunAsync(action);
			else
				action();
		}

		private DateTime Updating;

		private void OnUpdated()
		{
			Updating = DateTime.Now;
			Updated?.Invoke(this, EventArgs.Empty);
		}

		public void Dispose()
		{
			Indicator?.Dispose();
		}
	}
}
