/*
 * Lets the main form drive the open simulation from its File, View and Simulation menus and
 * toolbar, and shows that simulation's state in the docked windows. OnUpdateUI rebuilds the
 * visible state on each call from the simulation held by Program.SDI, the docked Window instances
 * and the data manager's download or import. ShowWindow gives each new window the current
 * simulation and ticker, and OnActiveTickerChanged picks the active bar chart and passes its
 * ticker to every window that is not a chart. The simulation commands check a matching Can… guard
 * first, so menus, toolbar buttons and shortcuts follow the same rules. UpdateSimulationShortcuts
 * registers keyboard commands from the configured speeds and steps and from the known simulation
 * modes.
 */
using EvlaLia.Data;
using EvlaLia.Data.Quotes;
using EvlaLia.Data.Simulations;
using EvlaLia.Data.Simulations.Modes;
using static EvlaLia.Extentions;
using EvlaLia.Misc;
using EvlaLia.Windows.Common;
using EvlaLia.Windows.Controls;
using EvlaLia.Windows.Data;
using EvlaLia.Windows.Forms.Dialogs;
using EvlaLia.Windows.Forms.Onboarding;
using EvlaLia.Windows.Windows;
using MetroFramework.Forms;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;
using WeifenLuo.WinFormsUI.Docking;

namespace EvlaLia.Windows.Forms
{
	public partial class MainForm : MetroForm, IFormClosing
	{
		#region Event Handlers

		/// <summary>
		/// Refreshes the caption, clock, speed, command states, view check marks, download or
		/// import status, shortcuts and replay bar from current state. It also consumes
		/// Simulation.WasUpdated: windows get OnSimulationUpdated only on a pass that finds the
		/// flag set, and the flag is cleared afterwards.
		/// </summary>
		void OnUpdateUI(object sender, EventArgs e)
		{
			var caption = Settings.Product.Name;

			if (Simulation != null)
				caption = Program.SDI.SimulationName + " - " + Settings.Product.Name;

			caption += " " + Settings.Product.EvaluationState;

			// The caption is written and the form invalidated only when it differs, so an
			// unchanged caption causes no repaint.
			if (Text != caption)
			{
				Text = caption;
				Text = caption;
				Invalidate();
			}

			// simulation
			if (Simulation != null)
			{
				// Date and time, then the translated short day name, e.g. "2021-03-05 14:30:00"
				// followed by the translated "Fri".
				var text = Simulation.DateTime.ToString("yyyy-MM-dd HH:mm:ss") + " " + Simulation.DateTime.ToString("ddd").Translate();

				menu_Simulation_DateTime.Text = text;
				toolbar_Simulation_DateTime.Text = text;

				toolbar_Simulation_Speed.Text = "x" + Simulation.Speed;

				// An item is checked when its text minus the "x" parses to the current speed, e.g.
				// "x10" is checked only while Speed is 10.
				foreach (ToolStripMenuItem item in toolbar_Simulation_Speed.DropDownItems.OfType<ToolStripMenuItem>())
					item.Checked = Format.ToInt32(item.Text.Replace("x", ""), 0) == Simulation.Speed;

				foreach (var window in Windows)
				{
					// Every window in this loop reads the same flag value, because the flag is
					// reset only after the loop ends.
					if (Simulation.WasUpdated)
						window.OnSimulationUpdated();

					window.UpdateUI();
				}

				Simulation.WasUpdated = false;
			}

			menu_Simulation_Start.Visible = CanStartSimulation;
			toolbar_Simulation_Start.Visible = CanStartSimulation;

			menu_Simulation_Stop.Visible = CanStopSimulation;
			toolbar_Simulation_Stop.Visible = CanStopSimulation;

			menu_Simulation_SpeedUp.Enabled = CanSpeedUpSimulation;
			toolbar_Simulation_SpeedUp.Enabled = CanSpeedUpSimulation;

			menu_Simulation_SlowDown.Enabled = CanSlowDownSimulation;
			toolbar_Simulation_SlowDown.Enabled = CanSlowDownSimulation;

			foreach (var window in Windows)
				window.UpdateUI();

			// view
			menu_View_Tickers.Checked = TickersWindow != null;
			menu_View_TickChart.Checked = TickChartWindow != null;
			menu_View_Orders.Checked = OrdersWindow != null;
			menu_View_History.Checked = HistoryWindow != null;
			menu_View_BalanceChart.Checked = BalanceChartWindow != null;
			menu_View_Trading.Checked = TradingWindow != null;
			menu_View_Lessons.Checked = LessonsWindow != null;
			menu_View_Converter.Checked = ConverterWindow != null;

			// A running download takes the status strip first. An import is shown only when no
			// download manager is active.
			var manager = Program.DataManager.ActiveDownloadManager;

			if (manager != null)
			{
				toolbar_DownloadState.Visible = true;
				toolbar_CancelDownload.Visible = true;
				toolbar_DownloadSpeed.Visible = true;
				toolbar_DownloadSpeed.Text = "x" + Program.Settings.DownloadThreads;

				if (manager.Error != null)
				{
					// Seconds left before an automatic retry, e.g. DownloadRetry 30 with the error
					// 12 s old shows 18. At zero or below, this same pass starts the retry.
					int countdown = Program.Settings.DownloadRetry - (int)(DateTime.Now - manager.ErrorDateTime).TotalSeconds;
					toolbar_DownloadState.ForeColor = Color.Red;
					toolbar_DownloadState.Text = manager.Error + " [" + "click to retry".Translate() + "] " + countdown;

					if (countdown <= 0)
						OnRetryDownload(this, new EventArgs());
				}
				else
				{
					toolbar_DownloadState.ForeColor = toolbar_Simulation_DateTime.ForeColor;
					// The percentage divides by TotalSize + 1 in long arithmetic, so a zero total
					// cannot divide by zero. For example, 500 of 1000 bytes gives 50000 / 1001 =
					// 49, so the shown value stays just under the true one.
					toolbar_DownloadState.Text = "Downloading".Translate() + Format.R(" {4} {3}% {0}/{1} {2}/s", Format.FormatDetailedFileSize(manager.DownloadedSize), Format.FormatFileSize(manager.TotalSize), Format.FormatNetworkSpeed(manager.Speed), (100L * manager.DownloadedSize / (manager.TotalSize + 1L)).ToString("0"), manager.DataSetName.Translate());
				}
			}
			else
			{
				var importingDataSet = Program.DataManager.ImportingDataSet;

				if (importingDataSet != null)
				{
					toolbar_DownloadState.Visible = true;
					toolbar_CancelDownload.Visible = false;
					toolbar_DownloadSpeed.Visible = false;
					toolbar_DownloadState.ForeColor = toolbar_Simulation_DateTime.ForeColor;
					toolbar_DownloadState.Text = "Importing {0}...".Translate().R(importingDataSet.Name.Translate());
				}
				else
				{
					toolbar_DownloadState.Visible = false;
					toolbar_CancelDownload.Visible = false;
					toolbar_DownloadSpeed.Visible = false;
				}
			}

            menu_Settings_DataFolder.Text = "Data Folder: {0}".Translate().R(Program.DataManager.Folder);

			// The data menu is rebuilt only when ShouldUpdateDataMenu asks for it, not on every
			// pass.
			if (ShouldUpdateDataMenu)
				UpdateDataMenu();

			// Trading progress is flushed on every refresh pass.
			Program.Settings.TradingProgress.Flush();

			toolbar_FullMode.Visible = CompactMode;

			UpdateShortcuts(menu_File);
			UpdateShortcuts(menu_View);
			UpdateShortcuts(menu_Simulation);
			UpdateShortcuts(menu_Windows);
			UpdateShortcuts(menu_Settings);
			UpdateShortcuts(menu_Help);
			UpdateShortcuts(menu_Support);

			if (Simulation != null)
			{
				// Text and icon are replaced only when the mode's name changes, not on every pass.
				if (toolbar_Simulation_Mode.Text != GetModeName(Simulation.Mode.GetType()))
				{
					toolbar_Simulation_Mode.Text = GetModeName(Simulation.Mode.GetType());
					toolbar_Simulation_Mode.Image = GetModeIcon(Simulation.Mode.GetType());
				}

				// The bottom panel with the replay bar is shown only in replay mode.
				if (Simulation.Mode is SimulationMode_Replay)
				{
					toolStripContainer.BottomToolStripPanelVisible = true;

					// The handler is detached while the bar is moved to match the simulation time,
					// so this sync is not handled as a user move. It is attached again right
					// after.
					replayTrackBar.TrackBar.ValueChanged -= OnReplayTrackBarChanged;

					if (MinuteCalculator != null)
					{
						var index = MinuteCalculator.GetIndexByMinute(Simulation.DateTime);
						// Keeps the index inside the bar's range, e.g. 1200 with Maximum 1000
						// becomes 1000.
						index = Math.Min(Math.Max(index, replayTrackBar.TrackBar.Minimum), replayTrackBar.TrackBar.Maximum);
						replayTrackBar.TrackBar.Value = index;
					}

					replayTrackBar.TrackBar.ValueChanged += OnReplayTrackBarChanged;
				}
				else
				{
					toolStripContainer.BottomToolStripPanelVisible = false;
				}
			}

			// the only way to make the trackbar respond to the window size (couldn't find the cause)
			replayTrackBar.Width = toolbarBottom.ClientSize.Width - 2;
		}

		/// <summary>
		/// Builds a new array on each access, so callers can dispose or open windows while looping
		/// over a result they already hold.
		/// </summary>
		public IEnumerable<Window> Windows => DockPanel.Contents.OfType<Window>().ToArray();

		/// <summary>
		/// Accepts only Window subclasses. The simulation is set before the window is shown. The
		/// ticker falls back from the argument to the current active ticker, then to EURUSD from
		/// the active quotes data set.
		/// </summary>
		DockContent ShowWindow(DockContent content, DockState state, Ticker ticker = null)
		{
			if (!(content is Window))
				throw new NotSupportedException();

			((Window)content).Simulation = Simulation;
			content.Show(DockPanel, state);

			ActiveTicker = ticker ?? ActiveTicker ?? Program.DataManager.ActiveQuotesDataSet.Quotes["EURUSD"];

			((Window)content).Ticker = ActiveTicker;

			return content;
		}

		public Window_BarChart ShowBarChart(Ticker ticker, bool activate = true, bool unique = true, bool loadTemplate = true)
		{
			// With unique set, an open chart for the same ticker is reused. Otherwise a new
			// document chart is opened each time.
			var window = unique
				? Windows.OfType<Window_BarChart>().FirstOrDefault(x => x.Ticker == ticker) ?? (Window_BarChart)ShowWindow(new Window_BarChart() { ShouldLoadTemplate = loadTemplate }, DockState.Document, ticker)
				: (Window_BarChart)ShowWindow(new Window_BarChart() { ShouldLoadTemplate = loadTemplate }, DockState.Document, ticker);

			// The new chart is passed as sender, so under Mono it is preferred when the active
			// ticker is chosen.
			if (activate)
			{
				window.Activate();
				OnActiveTickerChanged(window, new EventArgs());
			}

			return window;
		}

		void OnActiveTickerChanged(object sender, EventArgs e)
		{
			// A chart flagged as activated wins over the dock panel's active content. Under Mono,
			// which keeps neither up to date, the chart that tells it is activated wins, else the
			// last one that did. The first chart is a fallback only while no ticker is active yet.
			var window = (Win.IsMono ? sender as Window_BarChart ?? ActiveBarChart : null) ?? Windows.OfType<Window_BarChart>().FirstOrDefault(x => x.IsActivated) ?? DockPanel.ActiveContent as Window_BarChart ?? (DockPanel.ActiveContent == null ? DockPanel.ActiveDocument as Window_BarChart : null);

			// The first chart serves only as a last fallback, and only while no ticker is active.
			if (ActiveTicker == null)
				window = window ?? Windows.OfType<Window_BarChart>().FirstOrDefault();

			if (window != null)
			{
				ActiveTicker = window.Ticker;
				ActiveBarChart = window;
			}

			// Bar charts keep their own ticker. Every other window follows the active one.
			foreach (var w in Windows)
				if (!(w is Window_BarChart))
					w.Ticker = ActiveTicker;
		}

		void On_File_New(object sender, EventArgs e)
		{
			Program.SDI.New();
		}

		void On_File_Open(object sender, EventArgs e)
		{
			Program.SDI.Open();
		}

		/// <summary>
		/// The menu has 7 fixed items, and recent files go before the last two. Removing at index 5
		/// until 7 remain drops the last pass's entries and separator. For example, 3 recent files
		/// give 10 items at indices 5–7, and the separator inserted at 5 moves them to 6–8.
		/// </summary>
		void On_File_MenuOpening(object sender, EventArgs e)
		{
			while (menu_File.DropDownItems.Count > 7)
				menu_File.DropDownItems.RemoveAt(5);

			foreach (var filename in Program.SDI.Recent)
			{
				var item = new ToolStripMenuItem(filename) { Tag = filename };
				item.Click += On_File_OpenRecentSimulation;
				menu_File.DropDownItems.Insert(menu_File.DropDownItems.Count - 2, item);
			}

			if (menu_File.DropDownItems.Count != 7)
				menu_File.DropDownItems.Insert(5, new ToolStripSeparator());
		}

		/// <summary>
		/// Marks the simulation as modified before saving, so Save treats it as changed even when
		/// nothing was edited.
		/// </summary>
		void On_File_Save(object sender, EventArgs e)
		{
			if (Simulation != null)
				Simulation.Modified = true;

			Program.SDI.Save(false);
		}

		void On_File_SaveAs(object sender, EventArgs e)
		{
			Program.SDI.SaveAs();
		}

		void On_File_Reload(object sender, EventArgs e)
		{
			Program.SDI.Reload();
		}

		/// <summary>
		/// The Tag holds the file name that On_File_MenuOpening stored on the item.
		/// </summary>
		void On_File_OpenRecentSimulation(object sender, EventArgs e)
		{
			var item = sender as ToolStripMenuItem;
			if (item == null)
				return;

			Program.SDI.Open((string)item.Tag);
		}

		void On_File_Exit(object sender, EventArgs e)
		{
			Close();
		}

		/// <summary>
		/// Each of these properties searches the docked windows and returns the first of its type,
		/// or null. OnUpdateUI uses them for the View check marks.
		/// </summary>
		Window_Tickers TickersWindow => Windows.OfType<Window_Tickers>().FirstOrDefault();

		/// <summary>
		/// Opens the window when none exists. An existing one is closed only when the sender is a
		/// menu item, so other senders can open the window but never close it.
		/// </summary>
		void OnViewTickersWindow(object sender, EventArgs e)
		{
			if (TickersWindow == null)
				ShowWindow(new Window_Tickers(), DockState.DockLeft);
			else
			{
				if (sender is ToolStripMenuItem)
					TickersWindow.Dispose();
			}
		}

		Window_TickChart TickChartWindow => Windows.OfType<Window_TickChart>().FirstOrDefault();

		/// <summary>
		/// Same open/close rule as the tickers window, docked on the left.
		/// </summary>
		void OnViewTickChartWindow(object sender, EventArgs e)
		{
			if (TickChartWindow == null)
				ShowWindow(new Window_TickChart(), DockState.DockLeft);
			else
			{
				if (sender is ToolStripMenuItem)
					TickChartWindow.Dispose();
			}
		}

		Window_BalanceChart BalanceChartWindow => Windows.OfType<Window_BalanceChart>().FirstOrDefault();

		/// <summary>
		/// Same open/close rule, docked at the bottom.
		/// </summary>
		void OnViewBalanceChartWindow(object sender, EventArgs e)
		{
			if (BalanceChartWindow == null)
				ShowWindow(new Window_BalanceChart(), DockState.DockBottom);
			else
			{
				if (sender is ToolStripMenuItem)
					BalanceChartWindow.Dispose();
			}
		}

		Window_Orders OrdersWindow => Windows.OfType<Window_Orders>().FirstOrDefault();

		/// <summary>
		/// Same open/close rule, docked at the bottom.
		/// </summary>
		void OnViewOrdersWindow(object sender, EventArgs e)
		{
			if (OrdersWindow == null)
				ShowWindow(new Window_Orders(), DockState.DockBottom);
			else
			{
				if (sender is ToolStripMenuItem)
					OrdersWindow.Dispose();
			}
		}

		Window_History HistoryWindow => Windows.OfType<Window_History>().FirstOrDefault();

		/// <summary>
		/// Same open/close rule, docked at the bottom.
		/// </summary>
		void OnViewHistoryWindow(object sender, EventArgs e)
		{
			if (HistoryWindow == null)
				ShowWindow(new Window_History(), DockState.DockBottom);
			else
			{
				if (sender is ToolStripMenuItem)
					HistoryWindow.Dispose();
			}
		}

		Window_Trading TradingWindow => Windows.OfType<Window_Trading>().FirstOrDefault();

		/// <summary>
		/// Same open/close rule, docked on the right.
		/// </summary>
		void OnViewTradingWindow(object sender, EventArgs e)
		{
			if (TradingWindow == null)
				ShowWindow(new Window_Trading(), DockState.DockRight);
			else
			{
				if (sender is ToolStripMenuItem)
					TradingWindow.Dispose();
			}
		}

		Window_Lessons LessonsWindow => Windows.OfType<Window_Lessons>().FirstOrDefault();

		/// <summary>
		/// Same open/close rule, docked on the left.
		/// </summary>
		void OnViewLessonsWindow(object sender, EventArgs e)
		{
			if (LessonsWindow == null)
				ShowWindow(new Window_Lessons(), DockState.DockLeft);
			else
			{
				if (sender is ToolStripMenuItem)
					LessonsWindow.Dispose();
			}
		}

		Window_Converter ConverterWindow => Windows.OfType<Window_Converter>().FirstOrDefault();

		/// <summary>
		/// Same open/close rule, docked on the left.
		/// </summary>
		void OnViewConverterWindow(object sender, EventArgs e)
		{
			if (ConverterWindow == null)
				ShowWindow(new Window_Converter(), DockState.DockLeft);
			else
			{
				if (sender is ToolStripMenuItem)
					ConverterWindow.Dispose();
			}
		}

		/// <summary>
		/// The stats form is modal and is disposed when it closes.
		/// </summary>
		void On_View_Progress(object sender, EventArgs e)
		{
			using (var form = new TradingStatsForm())
			{
				form.ShowDialog();
			}
		}

		void On_View_CompactMode(object sender, EventArgs e)
			=> CompactMode = !CompactMode;

		/// <summary>
		/// Compact mode hides the menu and header and removes the padding. Full mode shows them
		/// again with 10 px padding. Both paths suspend layout around the change, then rerun
		/// MainForm_SizeChanged and OnResizeEnd so size-dependent layout is recomputed. OnUpdateUI
		/// shows the full-mode toolbar button only in compact mode.
		/// </summary>
		bool CompactMode
		{
			get
			{
				return _compactMode;
			}

			set
			{
				_compactMode = value;

				if (value)
				{
					SuspendLayout();
					toolStripContainer.SuspendLayout();
					mainMenu.Visible = false;
					// Mono's tool-strip panel keeps the row of a hidden menu, which pushes the
					// toolbar out of sight; there the menu leaves the panel, and full mode adds it
					// back ahead of the toolbar.
					if (Win.IsMono) toolStripContainer.TopToolStripPanel.Controls.Remove(mainMenu);
					DisplayHeader = false;
					Padding = new Padding(0);
					Invalidate(true);
					toolStripContainer.ResumeLayout();
					MainForm_SizeChanged(this, new EventArgs());
					ResumeLayout();
					OnResizeEnd(new EventArgs());
				}
				else
				{
					SuspendLayout();
					toolStripContainer.SuspendLayout();
					if (Win.IsMono)
					{
						toolStripContainer.TopToolStripPanel.Controls.Remove(toolbar);
						// The toolbar is removed first so that adding both puts the menu ahead of
						// it again.
						toolStripContainer.TopToolStripPanel.Controls.AddRange(new Control[] { mainMenu, toolbar });
					}
					mainMenu.Visible = true;
					DisplayHeader = true;
					Padding = new Padding(10);
					Invalidate(true);
					toolStripContainer.ResumeLayout();
					MainForm_SizeChanged(this, new EventArgs());
					ResumeLayout();
					OnResizeEnd(new EventArgs());
				}
			}
		}

		/// <summary>
		/// Read from Program.SDI on every access. It is null when no simulation is open, which
		/// every caller checks.
		/// </summary>
		Simulation Simulation => Program.SDI.Simulation;

		/// <summary>
		/// Gives every open window the new simulation before picking the active chart and ticker.
		/// </summary>
		void OnSimulationOpened(object sender, EventArgs e)
		{
			foreach (var window in Windows)
				window.Simulation = Simulation;

			OnActiveTickerChanged(this, new EventArgs());
			// The speed, step, mode, chart and layout commands take their keys from here on.
			UpdateShortcuts();
		}

		/// <summary>
		/// Start, stop, speed-up and slow-down are all refused when no simulation is open or while
		/// it is backtesting. Start is allowed only when the simulation is not running.
		/// </summary>
		bool CanStartSimulation
		{
			get
			{
				if (Simulation == null)
					return false;

				if (Simulation.IsBacktesting)
					return false;

				return !Simulation.IsRunning;
			}
		}

		/// <summary>
		/// The guard is checked again here, so shortcuts and menu items follow the same rule as the
		/// hidden button.
		/// </summary>
		void On_Simulation_Start(object sender, EventArgs e)
		{
			if (!CanStartSimulation)
				return;

			Simulation.IsRunning = true;
		}

		bool CanStopSimulation
		{
			get
			{
				if (Simulation == null)
					return false;

				if (Simulation.IsBacktesting)
					return false;

				return Simulation.IsRunning;
			}
		}

		void On_Simulation_Stop(object sender, EventArgs e)
		{
			if (!CanStopSimulation)
				return;

			Simulation.IsRunning = false;
		}

		/// <summary>
		/// Goes through the start and stop handlers, so a backtesting simulation is left as it is.
		/// </summary>
		void menu_Simulation_Toggle_Click(object sender, EventArgs e)
		{
			if (Simulation != null)
			{
				if (Simulation.IsRunning)
					On_Simulation_Stop(this, new EventArgs());
				else
					On_Simulation_Start(this, new EventArgs());
			}
		}

		bool CanSpeedUpSimulation
		{
			get
			{
				if (Simulation == null)
					return false;

				if (Simulation.IsBacktesting)
					return false;

				return Simulation.CanSpeedUp;
			}
		}

		void On_Simulation_SpeedUp(object sender, EventArgs e)
		{
			if (!CanSpeedUpSimulation)
				return;

			Simulation.SpeedUp();
		}

		bool CanSlowDownSimulation
		{
			get
			{
				if (Simulation == null)
					return false;

				if (Simulation.IsBacktesting)
					return false;

				return Simulation.CanSlowDown;
			}
		}

		void On_Simulation_SlowDown(object sender, EventArgs e)
		{
			if (!CanSlowDownSimulation)
				return;

			Simulation.SlowDown();
		}

		/// <summary>
		/// Setting the time needs an active bar chart, because stepping uses its ticker and
		/// timeframe.
		/// </summary>
		bool CanSetSimulationTime
		{
			get
			{
				if (Simulation == null)
					return false;

				if (Simulation.IsBacktesting)
					return false;

				return ActiveBarChart != null;
			}
		}

		/// <summary>
		/// Rebuilt on each opening from Simulation.Speeds, and each click handler captures its own
		/// speed. The shortcut text is looked up under the same "Simulation/Speed/…" IDs that
		/// UpdateSimulationShortcuts registers.
		/// </summary>
		void OnSimulationSpeed_DropdownOpening(object sender, EventArgs e)
		{
			toolbar_Simulation_Speed.DropDown.Items.Clear();

			if (Simulation != null)
			{
				foreach (var x in Simulation.Speeds)
				{
					var speed = x;
					var item = new ToolStripMenuItem("x" + speed);

					if (Simulation.Speed == speed)
						item.Checked = true;

					item.Click += (o, args) => Simulation.Speed = speed;
					item.ShortcutKeyDisplayString = Program.Shortcuts["Simulation/Speed/" + speed];
					toolbar_Simulation_Speed.DropDown.Items.Add(item);
				}

				toolbar_Simulation_Speed.DropDown.Items.Add(new ToolStripSeparator());

				var edit = toolbar_Simulation_Speed.DropDown.Items.Add("Edit".Translate() + "...");
				edit.Image = Program.Icons["Edit"];
				edit.Click += (object o, EventArgs args) =>
					{
						using (var dialog = new StringDialog { Title = "Simulation Speeds".Translate(), Value = Program.Settings.SimulationSpeedsText })
						{
							if (dialog.ShowDialog() != DialogResult.OK)
								return;

							// New speeds come back from settings in parsed form. Speed is reset to
							// 1 and the shortcuts are re-registered so the new speeds get
							// commands.
							Program.Settings.SimulationSpeedsText = dialog.Value;
							Simulation.Speeds = Program.Settings.SimulationSpeeds;
							Simulation.Speed = 1;
							UpdateShortcuts();
						}
					};
			}
		}

		/// <summary>
		/// Pauses the simulation and remembers whether it was running. Cancelling restores that
		/// state. The chosen time is clamped to MinDateTime..MaxDateTime, and the simulation moves
		/// by the difference, e.g. from 10:00 to 09:30 is StepBack by 30 minutes. The running state
		/// is restored at the end.
		/// </summary>
		void On_Simulation_SetDateTime(object sender, EventArgs e)
		{
			if (!CanSetSimulationTime)
				return;

			using (var dlg = new DateTimeDialog { Title = "Date/Time".Translate() })
			{
				var running = Simulation.IsRunning;
				Simulation.IsRunning = false;
                MemoryManager.OnOutOfMemoryException();
                dlg.Value = Simulation.DateTime;
				dlg.Title = "Simulation Date/Time".Translate();
				if (dlg.ShowModal(this) != DialogResult.OK)
				{
					Simulation.IsRunning = running;
					return;
				}

				if (dlg.Value < Simulation.MinDateTime)
					dlg.Value = Simulation.MinDateTime;

				if (dlg.Value > Simulation.MaxDateTime)
					dlg.Value = Simulation.MaxDateTime;

				if (dlg.Value != Simulation.DateTime)
				{
					if (dlg.Value < Simulation.DateTime)
						Simulation.StepBack(ActiveBarChart.Ticker, ActiveBarChart.Timeframe, Simulation.DateTime - dlg.Value);
					else
						Simulation.StepForward(ActiveBarChart.Ticker, ActiveBarChart.Timeframe, dlg.Value - Simulation.DateTime);
				}

				Simulation.IsRunning = running;
			}
		}

		/// <summary>
		/// Picks a random whole minute from the ticker's MinDate, e.g. a 2-day span calls
		/// Next(2880) for an offset of 0–2879 minutes. It then steps back or forward on the active
		/// chart with the running state paused and restored.
		/// </summary>
		void menu_Simulation_RandomDateTime_Click(object sender, EventArgs e)
		{
			if (!CanSetSimulationTime)
				return;

			var running = Simulation.IsRunning;
			Simulation.IsRunning = false;
            MemoryManager.OnOutOfMemoryException();
            var datetime = ActiveBarChart.Ticker.MinDate + TimeSpan.FromMinutes(new Random().Next((int)(ActiveBarChart.Ticker.MaxDate - ActiveBarChart.Ticker.MinDate).TotalMinutes));

			if (datetime < Simulation.DateTime)
				Simulation.StepBack(ActiveBarChart.Ticker, ActiveBarChart.Timeframe, Simulation.DateTime - datetime);
			else
				Simulation.StepForward(ActiveBarChart.Ticker, ActiveBarChart.Timeframe, datetime - Simulation.DateTime);

			Simulation.IsRunning = running;
		}

		/// <summary>
		/// Stored in settings. The step shortcuts set it to their own step before moving.
		/// </summary>
		TimeSpan SimulationStep
		{
			get
			{
				return Program.Settings.SimulationStep;
			}

			set
			{
				Program.Settings.SimulationStep = value;
			}
		}

		/// <summary>
		/// Registers keyboard commands for each configured speed, each valid step line (one back,
		/// one forward) and each simulation mode type.
		/// </summary>
		void UpdateSimulationShortcuts()
		{
			if (Simulation != null)
			{
				foreach (var x in Simulation.Speeds)
				{
					var speed = x;

					Program.Shortcuts.Add(new Shortcuts.Command
					{
						ID = "Simulation/Speed/" + speed,
						Name = "SIMULATION".Translate() + "/" + "Speed".Translate() + "/" + speed,
						Action = () => Simulation.Speed = speed
					});
				}
			}

			// Carriage returns are removed first, so steps written with CRLF or LF line breaks
			// split the same way and empty lines are skipped.
			foreach (var x in Program.Settings.SimulationSteps.Replace("\r", "").SplitWithoutEmptyEntries("\n", StringSplitOptions.RemoveEmptyEntries))
			{
				var step = EvlaLia.Data.Simulations.Simulation.ParseStep(x);

				// Lines that parse to InvalidStep get no command. Command IDs use the raw line
				// text, not the parsed value.
				if (step != EvlaLia.Data.Simulations.Simulation.InvalidStep)
				{
					Program.Shortcuts.Add(new Shortcuts.Command
					{
						ID = "Simulation/StepBack/" + x,
						Name = "SIMULATION".Translate() + "/" + "Step back".Translate() + "/" + x,
						Action = () =>
						{
							SimulationStep = step;
							if (ActiveBarChart != null)
								Simulation.StepBack(ActiveBarChart.Ticker, ActiveBarChart.Timeframe, step);
						}
					});

					Program.Shortcuts.Add(new Shortcuts.Command
					{
						ID = "Simulation/StepForward/" + x,
						Name = "SIMULATION".Translate() + "/" + "Step forward".Translate() + "/" + x,
						Action = () =>
						{
							SimulationStep = step;
							if (ActiveBarChart != null)
								Simulation.StepForward(ActiveBarChart.Ticker, ActiveBarChart.Timeframe, step);
						}
					});
				}
			}

			// Mode command IDs use the factory's name for the type, while the shown name comes
			// from GetModeName.
			foreach (var mode in SimulationMode.Factory.Types)
				Program.Shortcuts.Add(new Shortcuts.Command
				{
					ID = "Simulation/Mode/" + SimulationMode.Factory.GetName(mode),
					Name = "SIMULATION".Translate() + "/" + "Mode".Translate() + "/" + GetModeName(mode),
					Action = () => SetMode(mode)
				});
		}


		#endregion
	}
}
