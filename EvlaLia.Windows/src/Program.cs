/*
 * Starts the desktop application: Main lets only the first instance through, and Run sets up
 * global exception handling, network and culture defaults, the settings and the API client. It can
 * move the data folder, then builds the shared managers and keeps them alive while the main form
 * runs. After the form closes, unless Restart ended the session, it logs out with up to seven days
 * of trading statistics and shows a stats dialog. The static properties are the shared state other
 * code reads, and Initialize reads both Settings and Api, so it needs Run to have set them.
 */
using EvlaLia;
using EvlaLia.Data.Quotes;
using EvlaLia.Data.Simulations;
using EvlaLia.Data.Simulations.Api;
using EvlaLia.Incremental;
using EvlaLia.Misc;
using EvlaLia.Windows.Charts;
using EvlaLia.Windows.Charts.Cache;
using EvlaLia.Windows.Common;
using EvlaLia.Windows.Controls;
using EvlaLia.Windows.Converter.MQL;
using EvlaLia.Windows.Data;
using EvlaLia.Windows.Forms;
using EvlaLia.Windows.Forms.Onboarding;
using EvlaLia.Windows.Reports.Progress;
using EvlaLia.Threads;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Windows.Forms;

[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("EvlaLia.Tests")]

namespace EvlaLia.Windows
{
	static class Program
	{
		public static bool IsRunning { get; private set; }
		/// <summary>
		/// True only while Restart is between setting its flags and starting the new process; it is
		/// reset before ExitThread.
		/// </summary>
		public static bool IsRestarting = false;
		/// <summary>
		/// Once set by Restart it stays true, and Run checks it after the message loop to skip
		/// logout and the statistics dialog.
		/// </summary>
		public static bool IsRestarted = false;

		public static Settings Settings { get; private set; }
		public static ApiClient Api { get; private set; }
		public static SDI SDI { get; private set; }
		public static DataManager DataManager { get; private set; }
		public static FontIcons FontIcons { get; private set; }
		public static Shortcuts Shortcuts { get; private set; }
		public static Icons Icons { get; private set; }
		public static MqlIndicatorsManager MqlIndicatorsManager { get; private set; }
		public static MqlExpertsManager MqlExpertsManager { get; private set; }
		
		public static readonly BarCaches BarCaches = new BarCaches();

		[STAThread]
		static void Main()
		{
			// Restart starts the new process before the old one calls ExitThread, and this pause
			// comes before the single-instance check.
			Thread.Sleep(500);

			using (SingleInstance singleInstance = new SingleInstance())
			{
				// The SingleInstance object is disposed only after Run returns, so the check
				// covers the whole session.
				if (singleInstance.AlreadyRunning)
					return;

				Run();
			}
		}

		private static void Run()
		{
			IsRunning = true;

			Application.ThreadException += Application_ThreadException;
			// CatchException sends UI-thread exceptions to ThreadException, while exceptions on
			// other threads reach OnUnhandledException.
			Application.SetUnhandledExceptionMode(UnhandledExceptionMode.CatchException);
			AppDomain.CurrentDomain.UnhandledException += OnUnhandledException;

			// https://stackoverflow.com/questions/2859790/the-request-was-aborted-could-not-create-ssl-tls-secure-channel
			ServicePointManager.Expect100Continue = false;
			ServicePointManager.SetTcpKeepAlive(false, 0, 0);

			// Created first because every later step reads it, and OnException locks on this
			// object.
			Settings = new Settings(Settings.DynamicDataFolder);

			// Formatting of numbers and dates then follows en-US for the current thread and for
			// every thread created later, whatever the machine locale.
			CultureInfo cultureInfo = new CultureInfo("en-US");
			CultureInfo.DefaultThreadCurrentUICulture = cultureInfo;
			CultureInfo.DefaultThreadCurrentCulture = cultureInfo;
			Thread.CurrentThread.CurrentCulture = cultureInfo;

			Application.EnableVisualStyles();
			Application.SetCompatibleTextRenderingDefault(false);
			Win.SetDPIAware();
			Application.AddMessageFilter(new Win.MouseWheelMessageFilter());

			MemoryManager.NeedMoreMemory += OnNeedMoreMemory;

			IncrementalORM.ClassFactory.Add<IncrementalTableAttribute>(typeof(Simulation).Assembly);

			Progress.ShowProgressIndicator = progress => new SplashProgress(progress);
			// Runs the action in the background and pumps window messages on the calling thread
			// until the completion callback fires. The callback sets the flag whether or not an
			// exception is passed.
			Progress.RunAsync = action =>
			{
				bool finished = false;

				Background.Run(action, exception => finished = true);

				while (!finished)
					Application.DoEvents();
			};

			// Failures while clearing temp folders are ignored so startup continues.
			try
			{
				Settings.TempFolder.DeleteFilesInDirectory();
				Path.GetTempPath().CombinePath("EvlaLiaCode").DeleteFilesInDirectory();
			}
			catch { }

			Api = new ApiClient(Settings.ApiUrl + "/", Settings.ApiLogin, Settings.ApiPassword)
			{
				Product = Settings.Product.Name + " v" + Settings.Product.Version,
				Https = Settings.UseHTTPS,
				IID = Settings.InstallationID,
				HID = Settings.HardwareID,
				Demo = true,
			};

			if (Settings.ProxyServer.HasValue())
			{
				Api.Proxy = new WebProxy(Settings.ProxyServer, true);
				if (Settings.ProxyLogin.HasValue() || Settings.ProxyPassword.HasValue())
					Api.Proxy.Credentials = new NetworkCredential(Settings.ProxyLogin, Settings.ProxyPassword);
			}

			// A pending move is done before any manager opens the data folder. Progress is
			// measured in bytes, each moved chunk adding its size. The request is cleared on both
			// success and failure, so a failed move is not retried, and after a failure Run
			// returns without opening the main form.
			if (Settings.NewDataFolder.HasValue())
			{
				using (Progress progress = new Progress())
				{
					progress.Text = "Moving data to {0}".Translate().R(Settings.NewDataFolder);

					try
					{
						progress.Total = Settings.DataFolder.DirectorySize();
						Settings.DataFolder.MoveDirectory(Settings.NewDataFolder, size
							=>
							{
								progress.Current += size;
							});

						Settings.DataFolder = Settings.NewDataFolder;
						Settings.NewDataFolder = null;
					}
					catch (Exception exception)
					{
						Settings.NewDataFolder = null;
						MessageBox.Show(exception.Message, "Can't move the data".Translate(), MessageBoxButtons.OK, MessageBoxIcon.Error);
						return;
					}
				}
			}

			IncrementalORM.ClassFactory.Add<IncrementalTableAttribute>(typeof(Simulation).Assembly);

			FontIcons = new FontIcons(Settings.StaticFolder.CombinePath("IconFonts"));
			Shortcuts = new Shortcuts(Program.Settings.Folder.CombinePath("Shortcuts"));
			Icons = new Icons(Program.Settings.IconsFolder);

			// The managers are reachable through the static properties while MainForm runs, and
			// they are disposed in reverse order when it closes.
			using (DataManager = new DataManager(Settings.DataFolder, Api))
			using (SDI = new SDI(Settings.Folder.CombinePath("Simulations"), Settings))
			using (MqlIndicatorsManager = new MqlIndicatorsManager(Settings.MQLIndicatorsSourceFolder, Settings.MQLIndicatorsConvertedFolder))
			using (MqlExpertsManager = new MqlExpertsManager(Settings.MQLExpertsSourceFolder, Settings.MQLExpertsConvertedFolder))
			using (var sounds = new AppSounds(Settings.SoundsFolder) { Settings = Settings.Sounds })
			{
				Application.Run(new MainForm());
			}

			// Disposed before HadScreenTime and History are read below.
			Settings.TradingProgress.Dispose();

			if (!IsRestarted)
			{
				if (Settings.TradingProgress.HadScreenTime)
				{
					StringBuilder statistics = new StringBuilder();

					statistics.AppendLine("TradingStats");
					// Takes the first seven entries of History, and screen time is cut to whole
					// minutes, for example 95.8 becomes 95.
					foreach (var day in Settings.TradingProgress.History.Take(7))
					{
						statistics.AppendLine("Date: " + day.Date.ToDateString());
						statistics.AppendLine("ScreenTime: " + ((int)day.ScreenTime.TotalMinutes));
						statistics.AppendLine("TotalTrades: " + day.TotalTrades);
						statistics.AppendLine("ProfitableTrades: " + day.ProfitableTrades);
						statistics.AppendLine("LosingTrades: " + day.LosingTrades);
						statistics.AppendLine("TotalProfit: " + day.TotalProfit);
						statistics.AppendLine("Profits: " + day.Profits);
						statistics.AppendLine("Losses: " + day.Losses);
						statistics.AppendLine();
					}

					Api.LogoutAsync(statistics.ToString());

					// Language keys are uploaded only on this path and cleared only after the
					// upload call.
					if (Languages.All.UnknownKeys.HasValue())
					{
						Api.AddLanguageKeys(Languages.All.UnknownKeys);
						Languages.All.ClearUnknownKeys();
					}

					using (var tradingStats = new TradingStatsForm())
						tradingStats.ShowDialog();
				}
				else
				{
					Api.LogoutAsync("");

					Thread.Sleep(500);
				}
			}
		}

		/// <summary>
		/// Stops any running simulation, launches a new copy of the executable and ends the message
		/// loop, so Run goes on past Application.Run and skips logout. If any step throws, it
		/// returns false, but IsRestarted stays true.
		/// </summary>
		public static bool Restart()
		{
			try
			{
				IsRestarted = true;
				IsRestarting = true;

				if (SDI.Simulation != null)
					SDI.Simulation.IsRunning = false;

				Process.Start(Application.ExecutablePath);

				IsRestarting = false;
				Application.ExitThread();

				return true;
			}
			catch
			{
				return false;
			}
		}

		public static void Initialize()
		{
			Languages.Load(Settings.DynamicDataFolder.CombinePath("Languages"), Settings.StaticFolder.CombinePath("Languages"));

			Languages.GetCurrent = () => Settings.LanguageID;

			Api.Language = Settings.LanguageID;

			// Each trimmed, non-empty line is split at its first space into a code and a
			// description, so "EUR Euro area" gives key "EUR" and value "Euro area". Lines with no
			// space are dropped.
			Currency.Descriptions = Settings.StaticFolder.CombinePath("Currencies.txt").ReadAllText()
				.SplitWithoutEmptyEntries("\n")
				.Select(x => x.Trim())
				.Where(x => x.HasValue())
				.Select(x => x.Split(new[] { ' ' }, 2))
				.Where(x => x.Length == 2)
				.Select(x => new KeyValuePair<string, string>(x[0], x[1]))
				.ToDictionary();
		}

		private static void Application_ThreadException(object sender, ThreadExceptionEventArgs e)
		{
			OnException(e.Exception);
		}

		private static void OnUnhandledException(object sender, UnhandledExceptionEventArgs e)
		{
			// Wraps a non-Exception object in an Exception that carries its ToString text, or
			// empty text if the object is null.
			Exception exception = e.ExceptionObject as Exception;
			if (exception == null)
				exception = new Exception(e.ExceptionObject?.ToString() ?? "");

			OnException(exception);
		}

		/// <summary>
		/// Reports the exception to the server and shows it to the user.
		/// </summary>
		public static void OnException(Exception exception)
		{
			// The lock makes concurrent failures from several threads report and show their
			// dialogs one at a time.
			lock (Settings)
			{
				if (exception == null)
					return;

				if (exception is OutOfMemoryException)
					MemoryManager.OnOutOfMemoryException();

				if (Api != null)
					Api.ReportException(Format(exception));

				// Abort ends the message loop, while Retry and Ignore both let execution continue.
				switch (MessageBox.Show(exception.Message, "Error", MessageBoxButtons.AbortRetryIgnore, MessageBoxIcon.Error))
				{
					case DialogResult.Abort: Application.ExitThread(); break;
					case DialogResult.Retry: break;
					case DialogResult.Ignore: break;
				}
			}
		}

		static void OnNeedMoreMemory(object sender, EventArgs eventArgs)
		{
			// Subscribed in Run to MemoryManager.NeedMoreMemory.
			GDI.Flush();
		}

		/// <summary>
		/// Builds type, message and stack trace with blank lines between them, then appends each
		/// inner exception formatted the same way by recursion, outermost first.
		/// </summary>
		static string Format(Exception exception)
		{
			if (exception == null)
				return "Null exception";

			StringBuilder result = new StringBuilder();
			result.AppendLine(exception.GetType().ToString());
			result.AppendLine(exception.Message);
			result.AppendLine();
			result.AppendLine(exception.StackTrace);
			result.AppendLine();
			if (exception.InnerException != null)
				result.AppendLine(Format(exception.InnerException));

			return result.ToString();
		}
	}
}
