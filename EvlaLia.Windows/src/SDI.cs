using EvlaLia.Collections;
using EvlaLia.Data.Quotes;
using EvlaLia.Data.Quotes.Timeframes;
using EvlaLia.Data.Simulations;
using EvlaLia.Data.Simulations.Accounts;
using EvlaLia.Reflection;
using EvlaLia.Threads;
using EvlaLia.Windows.Common;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace EvlaLia.Windows
{
	/// <summary>
	/// The open simulation document: one simulation file at a time, kept in Folder, with the list
	/// of recent files, the clock that runs the simulation and the saving of its window layout.
	/// </summary>
	public class SDI : IDisposable
	{
		readonly string Folder;
		readonly Settings Settings;
		readonly RecentStringList RecentFiles;
		readonly BackgroundTimer Clock;

		public SDI(string folder, Settings settings)
		{
			Folder = folder.CreateDirectory();
			Settings = settings;
			RecentFiles = new RecentStringList(Folder.CombinePath("Recent"), 10);

			// The simulation moves on by the wall time that passed, scaled by its speed.
			Clock = new BackgroundTimer
			{
				Action = () => Simulation?.OnNextTick(DateTime.Now),
				TimeSpan = TimeSpan.FromMilliseconds(100),
				IsActive = true,
			};
		}

		public Simulation Simulation { get; private set; }

		public string FilePath { get; private set; }

		public string SimulationName => FilePath.FileNameWithoutExtention();

		/// <summary>
		/// Raised once a simulation is open, before its layout is restored.
		/// </summary>
		public event EventHandler Opened;

		public Func<string> GetLayout;

		public Action<string> SetLayout;

		/// <summary>
		/// Existing files only, the most recent first.
		/// </summary>
		public IEnumerable<string> Recent => RecentFiles.Where(x => x.FileExists()).ToArray();

		string Extention => "." + Settings.SimulationFileExtention;

		string Filter => "Simulations".Translate() + " (*" + Extention + ")|*" + Extention;

		public void New()
		{
			if (!TryClose(true))
				return;

			var name = Enumerable.Range(1, int.MaxValue).Select(x => Folder.CombinePath("Simulation " + x + Extention)).First(x => !x.FileExists());

			var simulation = new Simulation(Program.DataManager.ActiveQuotesDataSet.Quotes);

			// The account is the first object of every simulation; Error reports a file without one.
			using (var transaction = simulation.Data.BeginTransaction())
			{
				simulation.Data.Create<Account>();
				transaction.Commit(simulation.DateTime);
			}

			// The new account takes the account terms of the settings, found under the same keys.
			ObjectProperties.Copy(new SettingsProperties(Settings), new SimulationProperties(simulation));

			Attach(simulation, name);
			Save(false);
		}

		public void Open()
		{
			var path = Win.OpenFileDialog("Open Simulation".Translate(), Extention, Filter, Folder);
			if (path.HasValue())
				Open(path);
		}

		/// <summary>
		/// Another open simulation is closed only once the new one loaded.
		/// </summary>
		public void Open(string path)
		{
			// The open file itself is offered for saving before it is read again.
			if (path == FilePath && !TryClose(true))
				return;

			var simulation = new Simulation(Program.DataManager.ActiveQuotesDataSet.Quotes);
			simulation.Load(path);

			if (simulation.Error != null)
			{
				Win.ErrorDialog(simulation.Error.Translate() + "\n" + path, "Can't open simulation".Translate());
				return;
			}

			if (!TryClose(true))
				return;

			Attach(simulation, path);

			if (simulation.Layout.HasValue())
				SetLayout?.Invoke(simulation.Layout);
		}

		/// <summary>
		/// Opens the most recent file, or starts a new simulation when there is none.
		/// </summary>
		public void OpenRecent()
		{
			var recent = Recent.FirstOrDefault();
			if (recent != null)
				Open(recent);

			if (Simulation == null)
				New();
		}

		public void Reload()
		{
			if (FilePath == null)
				return;

			var path = FilePath;
			Close();
			Open(path);
		}

		/// <summary>
		/// Writes the simulation and its layout to its file. Unless forced, an unmodified
		/// simulation is not written.
		/// </summary>
		public void Save(bool force)
		{
			if (Simulation == null || !(force || Simulation.Modified))
				return;

			if (GetLayout != null)
				Simulation.Layout = GetLayout();

			Simulation.Save(FilePath);
		}

		public void SaveAs()
		{
			if (Simulation == null)
				return;

			var path = Win.SaveFileDialog("Save Simulation As".Translate(), SimulationName + Extention, Extention, Filter, Folder);
			if (!path.HasValue())
				return;

			FilePath = path;
			RecentFiles.Add(path);
			Save(true);
		}

		/// <summary>
		/// Closes the simulation; with ask set, a modified one is offered for saving first. False
		/// when the user cancels.
		/// </summary>
		public bool TryClose(bool ask)
		{
			if (Simulation == null)
				return true;

			if (Simulation.Modified)
			{
				var answer = ask ? Win.YesNoCancelDialog("Save changes to {0}?".Translate().R(SimulationName)) : DialogResult.Yes;
				if (answer == DialogResult.Cancel)
					return false;
				if (answer == DialogResult.Yes)
					Save(true);
			}

			Close();
			return true;
		}

		void Close()
		{
			var simulation = Simulation;
			if (simulation == null)
				return;

			simulation.IsRunning = false;
			simulation.ScreenTime -= OnScreenTime;
			simulation.OrderClosed -= OnOrderClosed;
			simulation.FlushRequired -= OnFlushRequired;
			Simulation = null;
		}

		void Attach(Simulation simulation, string path)
		{
			FilePath = path;
			RecentFiles.Add(path);

			Simulation = simulation;
			ApplySettings();

			simulation.ScreenTime += OnScreenTime;
			simulation.OrderClosed += OnOrderClosed;
			simulation.FlushRequired += OnFlushRequired;

			Opened?.Invoke(this, EventArgs.Empty);
		}

		void OnScreenTime(object sender, EventArgs<TimeSpan> e)
		{
			Settings.TradingProgress.AddScreenTime(e.Value);
		}

		void OnOrderClosed(object sender, EventArgs<Order> e)
		{
			Settings.TradingProgress.AddTrade(e.Value);
		}

		/// <summary>
		/// The simulation asks for its data to be written, e.g. after its history was cut; the
		/// layout stays as last saved, since this may run off the UI thread.
		/// </summary>
		void OnFlushRequired(object sender, EventArgs e)
		{
			if (sender == Simulation)
				Simulation.Save(FilePath);
		}

		/// <summary>
		/// The speed list and large step come from the settings.
		/// </summary>
		public void ApplySettings()
		{
			if (Simulation == null)
				return;

			var speeds = Settings.SimulationSpeeds.Where(x => x > 0).ToArray();
			if (speeds.Length > 0)
				Simulation.Speeds = speeds;

			Simulation.LargeSimulationStep = Settings.LargeSimulationStep;
		}

		/// <summary>
		/// Runs the wheel action that the settings give the pressed modifiers when it belongs to
		/// the simulation, and returns it so the caller runs the chart's own actions.
		/// </summary>
		public Settings.WheelActions OnMouseWheel(MouseEventArgs e, Keys modifiers, Ticker ticker, Timeframe timeframe)
		{
			var action = (modifiers & Keys.Control) != 0 ? Settings.CtrlWheel
				: (modifiers & Keys.Alt) != 0 ? Settings.AltWheel
				: (modifiers & Keys.Shift) != 0 ? Settings.ShiftWheel
				: Settings.Wheel;

			if (Simulation == null || Simulation.IsBacktesting || e.Delta == 0)
				return action;

			if (action == Settings.WheelActions.SimulationSpeed)
			{
				if (e.Delta > 0 && Simulation.CanSpeedUp)
					Simulation.SpeedUp();
				if (e.Delta < 0 && Simulation.CanSlowDown)
					Simulation.SlowDown();
			}

			if (action == Settings.WheelActions.SimulationStep && ticker != null && timeframe != null)
			{
				if (e.Delta > 0)
					Simulation.StepForward(ticker, timeframe, Settings.SimulationStep);
				else
					Simulation.StepBack(ticker, timeframe, Settings.SimulationStep);
			}

			return action;
		}

		public void Dispose()
		{
			Clock.Dispose();
			Close();
		}
	}
}
