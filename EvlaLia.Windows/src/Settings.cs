using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using EvlaLia.Collections;
using EvlaLia.Data;
using EvlaLia.Data.Simulations;
using EvlaLia.Windows.Charts;
using EvlaLia.Windows.Charts.DrawingTools;
using EvlaLia.Windows.Reports.Progress;
using EvlaLia.Reflection;
using EvlaLia.Windows.Common;
using WeifenLuo.WinFormsUI.Docking;

namespace EvlaLia.Windows
{
	public class Settings : FolderObject
	{

		public readonly DictionaryFile ExerciseMarks;
		public readonly DictionaryFile OnboardingHidden;

		/// <summary>
		/// Both dictionaries live in their own files inside the settings folder.
		/// </summary>
		public Settings(string folder) : base(folder)
		{
			ExerciseMarks = new DictionaryFile(folder.CombinePath("ExerciseMarks")); // NO tr
			OnboardingHidden = new DictionaryFile(folder.CombinePath("OnboardingHidden")); // NO tr
		}

		#region Paths



		#region Program Folder

		/// <summary>
		/// The exe's folder; the base folder of the host's domain when a host (a test run) loads the program.
		/// </summary>
		public static string ProgramFolder => AppDomain.CurrentDomain.BaseDirectory; // NO tr
		public static string StaticFolder => ProgramFolder.CombinePath("Static"); // NO tr

		#endregion Program Folder



		#region User Data Folders

		/// <summary>
		/// CreateDirectory runs on every access, so callers can rely on the folder existing. The
		/// same applies to the other folder properties that chain CreateDirectory.
		/// </summary>
		public static string DynamicDataFolder => Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData).CombinePath("EvlaLia").CreateDirectory(); // NO tr
		public string TempFolder => DynamicDataFolder.CombinePath("Temp").CreateDirectory(); // NO tr

		#endregion User Data Folders



		#region Downloaded Data Folders

		public string OldLayoutFilePath => DynamicDataFolder.CombinePath("state.xml"); // NO tr

		/// <summary>
		/// Renames state.xml with the current time added to the name, so the old layout file is
		/// kept but is no longer found at OldLayoutFilePath.
		/// </summary>
		public void ArchiveOldLayoutFilePath()
		{
			if (OldLayoutFilePath.FileExists())
			{
				OldLayoutFilePath.MoveFile(OldLayoutFilePath + "." + Format.ToDateTimeString(DateTime.Now, "-") + ".xml"); // NO tr
			}
		}

		#endregion Downloaded Data Folders



		#region Static Data Folders

		public string MotivationFolder => StaticFolder.CombinePath("Motivation"); // NO tr
		public string TipsFolder => StaticFolder.CombinePath("Tips"); // NO tr
		/// <summary>
		/// A stored folder is used only while it is non-empty and still exists. Otherwise the
		/// default under DynamicDataFolder is returned, but the stored value is left in place.
		/// </summary>
		public string DataFolder
		{
			// NO tr
			get { return this["DataFolder"].HasValue() && this["DataFolder"].DirectoryExists() ? this["DataFolder"] : DynamicDataFolder.CombinePath("EvlaLiaData"); } // NO tr
			set { this["DataFolder"] = value; } // NO tr
		}
		public string NewDataFolder // NO tr
		{
			get { return this["NewDataFolder"]; } // NO tr
			set { this["NewDataFolder"] = value; } // NO tr
		}


		public string SignsFolder => StaticFolder.CombinePath("Signs"); // NO tr
		public string DemoDataFolder => DynamicDataFolder.CombinePath("Demo").CreateDirectory(); // NO tr
		public string ScreenshotsFolder
		{
			get => this["ScreenshotsFolder"];
			set => this["ScreenshotsFolder"] = value;
		}

		#endregion Static Data Folders



		#endregion Paths



		#region API Methods

		public string ApiUrl => Get("ApiUrl", "api.tradingapp.example/Simulator"); // NO tr
		public string DataIndexUrl => Get("DataIndexUrl", "http://data.quotes-feed.example/EvlaLia.Index.gz"); // NO tr
		public string ApiLogin // NO tr
		{
			get => this["ApiLogin"]; // NO tr
			set => this["ApiLogin"] = value; // NO tr
		}
		/// <summary>
		/// The setter stores an encrypted MD5 digest of the salted text, not the text itself, so
		/// the getter returns that digest. If decryption throws, the getter returns null. An empty
		/// or null value clears the stored entry.
		/// </summary>
		public string ApiPassword // NO tr
		{
			get // NO tr
			{
				try
				{
					return this["ApiPassword"].Decrypt("<api-password-key>"); // NO tr
				}
				catch
				{
					return null;
				}
			}
			set // NO tr
			{
				if (value.HasValue())
				{
					this["ApiPassword"] = (
						"<api-password-salt-prefix>" + value + "<api-password-salt-suffix>"). // NO tr
						Md5().
						Encrypt("<api-password-key>"); // NO tr
				}
				else
				{
					this["ApiPassword"] = null; // NO tr
				}
			}
		}
		public string ProxyServer // NO tr
		{
			get => this["ProxyServer"]; // NO tr
			set => this["ProxyServer"] = value; // NO tr
		}
		public string ProxyLogin // NO tr
		{
			get => this["ProxyLogin"]; // NO tr
			set => this["ProxyLogin"] = value; // NO tr
		}
		public string ProxyPassword // NO tr
		{
			get => this["ProxyPassword"].Decrypt("<proxy-password-key>"); // NO tr
			set => this["ProxyPassword"] = value.Encrypt("<proxy-password-key>"); // NO tr
		}


		/// <summary>
		/// On first read a new GUID is saved through the setter, and then the property is read
		/// again. Every later read returns that same saved id.
		/// </summary>
		public string InstallationID // NO tr
		{
			get // NO tr
			{
				var id = this["ApiID"]; // NO tr
				if (!id.HasValue())
				{
					InstallationID = Guid.NewGuid().ToString();
					return InstallationID;
				}
				return id;
			}
			set => this["ApiID"] = value; // NO tr
		}
		public string HardwareID => Win.ComputerID;
		public DateTime CheckedForUpdates
		{
			// With nothing stored, the last check appears to be 30 days old, counted from the time
			// of this read.
			get => Get("CheckedForUpdates", DateTime.Now - TimeSpan.FromDays(30)); // NO tr
			set => Set("CheckedForUpdates", value); // NO tr
		}

		#endregion API Methods



		#region Licensing

		/// <summary>
		/// The key is created once, on the first read that finds nothing decryptable, and is stored
		/// encrypted. Later reads return that same key.
		/// </summary>
		public string EncryptionKey // NO tr
		{
			get // NO tr
			{
				var key = this["EncryptionKey"].Decrypt("<encryption-key-key>"); // NO tr
				if (!key.HasValue())
				{
					key = Guid.NewGuid().ToString();
					this["EncryptionKey"] = key.Encrypt("<encryption-key-key>"); // NO tr
				}
				return key;
			}
		}

		public string PublicKey => "BgIAAACkAABSU0ExAAQAAAEAAQAlppaCbUT5q4LESq3jhSg8/N/6tqGl94POmqJHZ5o+iPiIDLgFIonSMeniZkZU1GqGarnEPrR6RnajFOslMOK9FIPYbfBt+XZR1xgbYRHV9KTy+t3KBWx2TgqKQI+BYR/YUeG+b4GQTy73dS9eDojPCV+O4p5eyV+d03eosSWjrQ=="; // NO tr


		/// <summary>
		/// On first read this stamps now plus 15 days, so the trial period starts when this is
		/// first read, not at install. The value is kept as DateTime.ToBinary text. Text that does
		/// not parse falls back to 0, which FromBinary turns into DateTime.MinValue, so the trial
		/// reads as already over.
		/// </summary>
		public DateTime EvaluationExpirationDate // NO tr
		{
			get // NO tr
			{
				if (!this["Expiration"].HasValue()) // NO tr
				{ // NO tr
					this["Expiration"] = DateTime.Now.Add(TimeSpan.FromDays(15)).ToBinary().ToString(); // NO tr
				} // NO tr
				return DateTime.FromBinary(Format.ToInt64(this["Expiration"], 0L)); // NO tr
			}
		}

		public static class Product // NO tr
		{
			public const string ID = "EvlaLia"; // NO tr

			public static string Name => "EvlaLia".Translate();

			/// <summary>
			/// The cast cuts off the fraction of a day, so 14.9 days left shows as 14 and the last
			/// day shows as 0. Once the trial is over, the first branch is used, so a negative
			/// count is never shown.
			/// </summary>
			public static string EvaluationState => EvaluationIsOver ? "Free Evaluation Expired".Translate() : Format.R("Free Demo ({0} days left)".Translate(), new[] { Format.ToInvariantString((int)(Program.Settings.EvaluationExpirationDate - DateTime.Now).TotalDays) }); // NO tr

			/// <summary>
			/// Any exception while reading the settings counts as expired, so an unreadable store
			/// never extends the trial.
			/// </summary>
			public static bool EvaluationIsOver // NO tr
			{
				get // NO tr
				{
					try
					{
						return DateTime.Now > Program.Settings.EvaluationExpirationDate; // NO tr
					}
					catch
					{
						return true;
					}
				}
			}
			/// <summary>
			/// Null when the process has no entry assembly.
			/// </summary>
			public static string Version => Assembly.GetEntryAssembly()?.GetName().Version.ToString();
			public static string Copyright => Format.R("Copyright © Sample Author 2005-{0}".Translate(), new[] { Format.ToInvariantString(DateTime.Now.Year) });// NO tr
		}

		#endregion Licensing



		#region Help

		public class HelpUrls
		{
			public string EnglishHomePageUrl => "https://tradingapp.example"; // NO tr
			/// <summary>
			/// The home page goes through translation, so every link built on it follows the chosen
			/// language.
			/// </summary>
			public string HomePageUrl => EnglishHomePageUrl.Translate();
			public string HelpUrl => HomePageUrl + "/help"; // NO tr
			public string HelpQuickStartUrl => HomePageUrl + "/help/quickstart"; // NO tr
			public string HelpTimeframesUrl => HomePageUrl + "/help/timeframes"; // NO tr
			public string HelpTranslationUrl => HomePageUrl + "/help/translation"; // NO tr
			public string HelpTradingUrl => HomePageUrl + "/help/trading"; // NO tr
			public string HelpLessonsUrl => HomePageUrl + "/help/lessons"; // NO tr
			public string HelpDataUrl => HomePageUrl + "/help/data"; // NO tr
			public string SupportUrl => HomePageUrl + "/support"; // NO tr
			public string TelegramUrl => "https://t.me/example_support"; // NO tr
			public string SkypeUrl => "skype:" + "example.support" + "?chat"; // NO tr
			public string ForumUrl => "https://forum.tradingapp.example"; // NO tr
			public string TestimonialsUrl => HomePageUrl + "/testimonials"; // NO tr
			public string ReportBugUrl => ForumUrl + "/c/bug-reports"; // NO tr
			public string SuggestFeatureUrl => ForumUrl + "/c/feature-requests"; // NO tr
			public string NewsUrl => ForumUrl + "/c/news"; // NO tr
			public string FAQUrl => HomePageUrl + "/faq"; // NO tr
			public string SignUpUrl => HomePageUrl + "/signup"; // NO tr
			public string ResetPasswordUrl(string email) => HomePageUrl + "/reset".UrlParam("api_email", email); // NO tr
			public string ChangelogUrl => Program.Settings.Get("ChangelogUrl", "https://download.tradingapp.example/changelog.txt"); // NO tr
			/// <summary>
			/// This one is built on the English home page, so it does not change with the language.
			/// </summary>
			public string UpgradeUrl => EnglishHomePageUrl + "/up".UrlParam("email", Program.Settings.ApiLogin); // NO tr
			public string ReportsHelpUrl => ForumUrl + "/t/how-to-design-new-reports/42"; // NO tr
			public string DrawingHelpUrl => HomePageUrl + "/help/drawing"; // NO tr
			public string ModesHelpUrl => HomePageUrl + "/help/modes"; // NO tr
			public string SettingsHelpUrl => HomePageUrl + "/help/settings"; // NO tr
			public string IndicatorsHelpUrl => HomePageUrl + "/help/indicators"; // NO tr
			public string MqlIndicatorsHelpUrl => HomePageUrl + "/help/indicators/mql"; // NO tr
			public string CustomIndicatorsHelpUrl => HomePageUrl + "/help/indicators/development"; // NO tr
			public string ExperimentalIndicatorsHelpUrl => HomePageUrl + "/help/indicators/experimental"; // NO tr
			public string ExpertsHelpUrl => HomePageUrl + "/help/experts"; // NO tr
			public string MqlExpertsHelpUrl => HomePageUrl + "/help/experts/mql"; // NO tr
			public string DownloadUrl => "https://download.tradingapp.example/"; // NO tr
			public string TelegramChannelUrl => "https://t.me/example_channel"; // NO tr
			public string TwitterUrl => "https://twitter.com/example_app"; // NO tr
		}


		public HelpUrls Help = new HelpUrls();

		#endregion Help



		#region Upload

		public string UploadFtpServer => Get("UploadFtpServer", "ftp.tradingapp.example"); // NO tr
		public string UploadFtpLogin = "app_upload"; // NO tr
		public string UploadFtpPassword = "<upload-ftp-password>"; // NO tr
		public string DownloadFtpServer => Get("DownloadFtpServer", "ftp.tradingapp.example"); // NO tr
		public string DownloadFtpLogin = "app_download"; // NO tr
		public string DownloadFtpPassword = "<download-ftp-password>"; // NO tr


		#endregion Upload



		#region Language

		public int LanguageID // NO tr
		{
			get => Get("LanguageID", 1); // NO tr
			set => Set("LanguageID", value); // NO tr
		}

		#endregion Language



		#region Trading



		#region Quick Orders

		/// <summary>
		/// The quick-order lists are kept in their own files in the settings folder, not in the key
		/// store. Setting null or empty deletes the file, so the getter returns the built-in
		/// default again.
		/// </summary>
		public string Volumes // NO tr
		{
			get => (Folder.CombinePath("Volumes").ReadAllText() ?? "").DefaultValue("1.0 0.5 0.1 0.01 80% 50% 20% 10% 5%"); // NO tr
			set
			{
				if (value.HasValue())
				{
					Folder.CombinePath("Volumes").WriteAllText(value); // NO tr
				}
				else
				{
					Folder.CombinePath("Volumes").DeleteFile(); // NO tr
				}
			}
		}

		public string SelectedVolume // NO tr
		{
			get => (Folder.CombinePath("SelectedVolume").ReadAllText() ?? "").DefaultValue("1.0"); // NO tr
			// Unlike the other list setters, file errors here are swallowed and the previous value
			// stays.
			set
			{
				try
				{
					if (value.HasValue())
					{
						Folder.CombinePath("SelectedVolume").WriteAllText(value); // NO tr
					}
					else
					{
						Folder.CombinePath("SelectedVolume").DeleteFile(); // NO tr
					}
				}
				catch
				{
				}
			}
		}

		public string StopLossLevels // NO tr
		{
			get => // NO tr
				(Folder.CombinePath("StopLossLevels").ReadAllText() ?? "").DefaultValue(new[] { "-10", "-20", "-50", "-100", "-1%", "-3%", "-5%", "-10%" }.Join("\n"));
			set
			{
				if (value.HasValue())
				{
					Folder.CombinePath("StopLossLevels").WriteAllText(value); // NO tr
				}
				else
				{
					Folder.CombinePath("StopLossLevels").DeleteFile(); // NO tr
				}
			}
		}

		public string TakeProfitLevels // NO tr
		{
			get => // NO tr
				(Folder.CombinePath("TakeProfitLevels").ReadAllText() ?? "").DefaultValue(new[] { "10", "20", "50", "100", "1%", "3%", "5%", "10%" }.Join("\n"));
			set
			{
				if (value.HasValue())
				{
					Folder.CombinePath("TakeProfitLevels").WriteAllText(value); // NO tr
				}
				else
				{
					Folder.CombinePath("TakeProfitLevels").DeleteFile(); // NO tr
				}
			}
		}

		public string TrailingStopLevels // NO tr
		{
			get => // NO tr
				(Folder.CombinePath("TrailingStopLevels").ReadAllText() ?? "").DefaultValue(new[] { "10", "20", "30", "50", "100", "200", "500" }.Join("\n"));
			set
			{
				if (value.HasValue())
				{
					Folder.CombinePath("TrailingStopLevels").WriteAllText(value); // NO tr
				}
				else
				{
					Folder.CombinePath("TrailingStopLevels").DeleteFile(); // NO tr
				}
			}
		}

		public string CloseVolumes // NO tr
		{
			get => (Folder.CombinePath("CloseVolumes").ReadAllText() ?? "").DefaultValue(new[] { "100%", "75%", "50%", "25%", "10%" }.Join("\n")); // NO tr
			set
			{
				if (value.HasValue())
				{
					Folder.CombinePath("CloseVolumes").WriteAllText(value); // NO tr
				}
				else
				{
					Folder.CombinePath("CloseVolumes").DeleteFile(); // NO tr
				}
			}
		}

		/// <summary>
		/// Only the exact stored text "false" turns this off. A missing key or any other text reads
		/// as true.
		/// </summary>
		public bool SlowDownOnOrders // NO tr
		{
			get => this["SlowDownOnOrders"] != "false"; // NO tr
			set => this["SlowDownOnOrders"] = value ? "true" : "false"; // NO tr
		}

		/// <summary>
		/// A missing value or text that does not parse gives 30.
		/// </summary>
		public int PriceHighlightDistance // NO tr
		{
			get => Format.ToInt32(this["PriceHighlightDistance"], 30); // NO tr
			set => this["PriceHighlightDistance"] = value.ToString(); // NO tr
		}

		public string QuickOrderStopLoss // NO tr
		{
			get => this["QuickOrderStopLoss"]; // NO tr
			set => this["QuickOrderStopLoss"] = value; // NO tr
		}

		public string QuickOrderVolume // NO tr
		{
			get => this["QuickOrderVolume"]; // NO tr
			set => this["QuickOrderVolume"] = value; // NO tr
		}

		public string QuickOrderTakeProfit // NO tr
		{
			get => this["QuickOrderTakeProfit"]; // NO tr
			set => this["QuickOrderTakeProfit"] = value; // NO tr
		}


		public int BreakevenStopLoss // NO tr
		{
			get => Get("BreakevenStopLoss", 0); // NO tr
			set => Set("BreakevenStopLoss", value); // NO tr
		}

		#endregion Quick Orders



		#endregion Trading



		#region Simulation

		/// <summary>
		/// Text that is not a number becomes 0. Duplicates are kept. The getter sorts numerically.
		/// The setter sorts the numbers as strings, so {1, 2, 10} is saved as "1 10 2", but it
		/// still reads back as 1 2 10.
		/// </summary>
		public int[] SimulationSpeeds
		{
			// NO tr
			get => SimulationSpeedsText.SplitWithoutEmptyEntries(" ").Select(x => x.Trim()).Select(x => Format.ToInt32(x, 0)).OrderBy(x => x).ToArray(); // NO tr
			// NO tr
			set => SimulationSpeedsText = value.Select(x => x.ToString()).OrderBy(x => x).Join(" "); // NO tr
		}

		/// <summary>
		/// 1 2 3 4 5 6 10 15 30 60 120 300 600
		/// </summary>
		public string SimulationSpeedsText // NO tr
		{
			// NO tr
			get => Get("SimulationSpeeds", "1 2 3 4 5 6 10 15 30 60 120 300 600"); // NO tr
			set => this["SimulationSpeeds"] = value; // NO tr
		}


		public string SimulationFileExtention => "simulation"; // NO tr


		#region Step

		/// <summary>
		/// Stored as whole milliseconds in an int, so any fraction of a millisecond is dropped.
		/// Steps longer than int.MaxValue ms (about 24.8 days) do not fit.
		/// </summary>
		public TimeSpan SimulationStep // NO tr
		{
			get { return TimeSpan.FromMilliseconds(Get("SimulationStep", (int)Simulation.ParseStep("1 bar").TotalMilliseconds)); } // NO tr
			set { Set("SimulationStep", (int)value.TotalMilliseconds); } // NO tr
		}

		public string SimulationSteps // NO tr
		{
			// NO tr
			get => Get("SimulationSteps", @"
1 tick
1 bar
1 second
1 minute
15 minutes
1 hour
1 day
7 random_days
"); // NO tr
			set => this["SimulationSteps"] = value; // NO tr
		}

		public int LargeSimulationStep // NO tr
		{
			get => Get("LargeSimulationStep", 10); // NO tr
			set => Set("LargeSimulationStep", value); // NO tr
		}

		#endregion Step

		#endregion Simulation



		#region Indicators

		public RecentStringList RecentIndicators
		{
			// NO tr
			get => _recentIndicators ?? (_recentIndicators = new RecentStringList(Folder.CombinePath("RecentIndicators"), 10)); // NO tr
		}
		private RecentStringList _recentIndicators;

		public string StaticIndicatorsFolder => StaticFolder.CombinePath("Indicators"); // NO tr
		private string IndicatorsFolder => DynamicDataFolder.CombinePath("Indicators").CreateDirectory(); // NO tr
		public string CustomIndicatorsFolder => IndicatorsFolder.CombinePath("Custom").CreateDirectory(); // NO tr
		public string MQLIndicatorsSourceFolder => IndicatorsFolder.CombinePath("MQL").CreateDirectory(); // NO tr
		public string MQLIndicatorsConvertedFolder => IndicatorsFolder.CombinePath("MQL.Converted").CreateDirectory(); // NO tr

		#endregion Indicators



		#region Drawing

		/// <summary>
		/// Parsed once and cached. Each non-empty line is a hex colour without '#'. If nothing is
		/// left after parsing, the palette is Color.Red alone, so callers that pick from it never
		/// get an empty array.
		/// </summary>
		public Color[] DrawingColors
		{
			// NO tr
			get
			{
				if (_drawingColors == null)
				{
					_drawingColors = DrawingColorsFilePath.ReadAllText().
						SplitWithoutEmptyEntries("\n").
						Select(x => x.Trim()).
						Select(x => new ColorConverter().ConvertFromString("#" + x)).
						Where(x => x != null).
						Cast<Color>().
						ToArray(); // NO tr
					if (_drawingColors.Length == 0)
					{
						_drawingColors = new[] { Color.Red };
					}
				}
				return _drawingColors;
			}
		}
		private Color[] _drawingColors;


		/// <summary>
		/// The first access copies the shipped palette into the user's settings folder, so edits
		/// change the user's copy and the file under StaticFolder stays untouched.
		/// </summary>
		private string DrawingColorsFilePath
		{
			get
			{
				var path = Folder.CombinePath("DrawingColors.txt"); // NO tr
				if (!path.FileExists())
				{
					StaticFolder.CombinePath("DrawingColors.txt").CopyFile(Folder.CombinePath("DrawingColors.txt"), true); // NO tr
				}
				return path;
			}
		}

		public string DrawingColorsText
		{
			get => DrawingColorsFilePath.ReadAllText(); // NO tr
			// Clearing the cache makes the next DrawingColors read parse the new text.
			set { DrawingColorsFilePath.WriteAllText(value); _drawingColors = null; } // NO tr
		}

		public string FibonacciChannelLevels
		{
			// NO tr
			get => this["FibonacciChannelLevels"].DefaultValue("0.618 1 1.618 2.618"); // NO tr
			set => this["FibonacciChannelLevels"] = value; // NO tr
		}

		public string FibonacciRetracementLevels
		{
			// NO tr
			get => this["FibonacciRetracementLevels"].DefaultValue("0 23.6 38.2 50 61.8 100 161.8 261.8 423.6"); // NO tr
			set => this["FibonacciRetracementLevels"] = value; // NO tr
		}

		/// <summary>
		/// A stored colour is kept per tool name, without '#'. When none is stored, a random
		/// palette colour is returned, so two calls can give different colours.
		/// </summary>
		public Color GetDefaultToolColor(DrawingTool tool)
		{
			// NO tr
			var text = Get<string>("DefaultColor." + DrawingTool.Factory.GetName(tool), null); // NO tr
			if (text.HasValue())
			{
				var color = new ColorConverter().ConvertFromString("#" + text); // NO tr
				if (color != null)
				{
					return (Color)color;
				}
			}
			return DrawingColors.Random();
		}

		public void SetDefaultToolColor(DrawingTool tool, Color color)
		{
			Set("DefaultColor." + DrawingTool.Factory.GetName(tool), color.ToHex()); // NO tr
		}

		#endregion Drawing



		#region Download

		public int MaxDownloadThreads => 5;

		/// <summary>
		/// Clamped to 1..5 on both read and write: 0 becomes 1 and 9 becomes 5. The bound matches
		/// MaxDownloadThreads and has to stay in step with it.
		/// </summary>
		public int DownloadThreads
		{
			// NO tr
			get => Math.Min(5, Math.Max(1, Get("DownloadThreads", 5))); // NO tr
			set => Set("DownloadThreads", Math.Min(5, Math.Max(1, value))); // NO tr
		}

		public int DownloadTimeout // NO tr
		{
			get => Get("DownloadTimeout", 600); // NO tr
			set => Set("DownloadTimeout", value); // NO tr
		}

		public int DownloadRetry // NO tr
		{
			get => Get("DownloadRetry", 30); // NO tr
			set => Set("DownloadRetry", value); // NO tr
		}

		#endregion Download



		#region Style

		public RecentStringList RecentChartTypes
		{
			// NO tr
			get => _recentChartTypes ?? (_recentChartTypes = new RecentStringList(Folder.CombinePath("RecentChartTypes"), 10)); // NO tr
		}
		private RecentStringList _recentChartTypes;

		public bool DayOrNightStyle // NO tr
		{
			get => Get("DayOrNightStyle", false); // NO tr
			set => Set("DayOrNightStyle", value); // NO tr
		}


		public string ColorsFolder => StaticFolder.CombinePath("Colors"); // NO tr
		public string UserColorsFolder => DynamicDataFolder.CombinePath("Colors").CreateDirectory(); // NO tr

		/// <summary>
		/// Built-in schemes are listed first, then the user's. The set keeps one entry per name, so
		/// a user file that shares a name with a built-in scheme appears only once. The result is
		/// in natural order, so "Scheme 2" comes before "Scheme 10".
		/// </summary>
		public IEnumerable<string> ColorSchemeNames // NO tr
		{
			// NO tr
			get
			{
				var set = new OrderedSet<string>(); // NO tr
				foreach (var file in Directory.GetFiles(ColorsFolder))
				{
					set.Add(file.FileNameWithoutExtention());
				}
				foreach (var file in Directory.GetFiles(UserColorsFolder))
				{
					set.Add(file.FileNameWithoutExtention());
				}
				return set.OrderByNatural(x => x); // NO tr
			}
		}


		/// <summary>
		/// Setting a name drops the cached scheme, so ColorScheme reloads it on the next read.
		/// </summary>
		public string ColorSchemeName // NO tr
		{
			get => this["ColorScheme"].DefaultValue("Green on Black"); // NO tr
			set { this["ColorScheme"] = value; _colorScheme = null; } // NO tr
		}

		/// <summary>
		/// A file in the user folder wins over a built-in file of the same name. If no file exists,
		/// or loading throws, the ColorScheme built so far, with whatever defaults it holds, is
		/// cached and returned, so a bad file is not read again until the name changes.
		/// </summary>
		public ColorScheme ColorScheme
		{
			// NO tr
			get
			{
				if (_colorScheme == null)
				{
					_colorScheme = new ColorScheme();
					try // NO tr
					{
						var file = UserColorsFolder.CombinePath(ColorSchemeName) + ".txt"; // NO tr
						if (file.FileExists()) // NO tr
						{ // NO tr
							ObjectProperties.Deserialize(_colorScheme, file.ReadAllText()); // NO tr
						} // NO tr
						else
						{
							file = ColorsFolder.CombinePath(ColorSchemeName) + ".txt"; // NO tr
							if (file.FileExists()) // NO tr
							{ // NO tr
								ObjectProperties.Deserialize(_colorScheme, file.ReadAllText()); // NO tr
							} // NO tr
						}
					}
					catch
					{
						return _colorScheme;
					}
				}
				return _colorScheme;
			}
		}
		private ColorScheme _colorScheme; // NO tr

		#endregion Style



		#region Wheel

		/// <summary>
		/// Names are saved through Set, so renaming a member breaks settings already stored under
		/// the old name.
		/// </summary>
		[ObfuscationAttribute(Exclude = true, ApplyToMembers = true)]
		public enum WheelActions
		{ // NO tr
			None, ChartScroll, HorizontalZoom, VerticalZoom, SimulationSpeed, SimulationStep
		} // NO tr

		public WheelActions Wheel // NO tr
		{
			get => Get("Wheel", WheelActions.SimulationSpeed); // NO tr
			set => Set("Wheel", value); // NO tr
		}

		public WheelActions CtrlWheel // NO tr
		{
			get => Get("CtrlWheel", WheelActions.SimulationStep); // NO tr
			set => Set("CtrlWheel", value); // NO tr
		}

		public WheelActions AltWheel // NO tr
		{
			get => Get("AltWheel", WheelActions.HorizontalZoom); // NO tr
			set => Set("AltWheel", value); // NO tr
		}

		public WheelActions ShiftWheel // NO tr
		{
			get => Get("ShiftWheel", WheelActions.ChartScroll); // NO tr
			set => Set("ShiftWheel", value); // NO tr
		}

		#endregion Wheel



		#region Currency

		public string Currency // NO tr
		{
			get => Get("Currency", "USD"); // NO tr
			set => Set("Currency", value); // NO tr
		}

		/// <summary>
		/// Setting null or empty stores "${0}" instead. {0} is where the formatted amount goes.
		/// </summary>
		public string CurrencyFormatting // NO tr
		{
			get => Get("CurrencyFormatting", "${0}"); // NO tr
			set => Set("CurrencyFormatting", value.DefaultValue("${0}")); // NO tr
		}

		#endregion Currency



		#region Terminal

		public int Leverage // NO tr
		{
			get => Get("Leverage", 500); // NO tr
			set => Set("Leverage", value); // NO tr
		}

		public double InitialBalance // NO tr
		{
			get => Get("InitialBalance", 10000d); // NO tr
			set => Set("InitialBalance", value); // NO tr
		}

		public int MinStopDistance // NO tr
		{
			get => Get("MinStopDistance", 1); // NO tr
			set => Set("MinStopDistance", value); // NO tr
		}

		public double MinLotSize // NO tr
		{
			get => Get("MinLotSize", 0.01); // NO tr
			set => Set("MinLotSize", value); // NO tr
		}

		public int MinLimitOrderDistance // NO tr
		{
			get => Get("MinLimitOrderDistance", 1); // NO tr
			set => Set("MinLimitOrderDistance", value); // NO tr
		}

		public double MarginCallLevel // NO tr
		{
			get => Get("MarginCallLevel", 20d); // NO tr
			set => Set("MarginCallLevel", value); // NO tr
		}

		public double DefaultLotSize // NO tr
		{
			get => Get("DefaultLotSize", 100000d); // NO tr
			set => Set("DefaultLotSize", value); // NO tr
		}

		/// <summary>
		/// One symbol and one number per line. Blank lines come from the leading and trailing
		/// newlines of the text.
		/// </summary>
		public string CustomLotSizes // NO tr
		{
			// NO tr
			get => Get("CustomLotSizes", @"
XAGEUR 5000
XAGUSD 5000
XAUEUR 100
XAUGBP 100
XAUUSD 100
BTCUSD 1
ETHUSD 1
LTCUSD 1
RPLUSD 100
ASX200 1
BRN 1000
CAC40 1
DAX30 1
DJI 1
DXY 1000
FTSE100 1
HSI50 1
IBEX35 1
NG 1
NIKK225 1
NQ100 1
SPX500 1
STOXX50 1
WTI 1000
"); // NO tr
			set => Set("CustomLotSizes", value); // NO tr
		}

		/// <summary>
		/// One symbol followed by two numbers per line, in the same layout as CustomLotSizes.
		/// </summary>
		public string Swaps
		{
			// NO tr
			get => Get("Swaps", @"
AUDCAD -1 0
AUDCHF -2.76 0.06
AUDJPY -1.2 0.07
AUDNZD -0.61 -0.32
AUDUSD -0.19 -0.51
CADCHF -0.69 0.22
CADJPY -0.59 0.1
CHFJPY -0.14 -0.67
EURAUD 0.15 -1.19
EURCAD -0.03 -0.81
EURCHF -0.65 -0.19
EURDKK -3 -1.89
EURGBP 0.05 -0.43
EURJPY -0.2 -0.36
EURNOK -1.09 -7.3
EURNZD 0.3 -1.8
EURRUB 0.316 -3.086
EURSEK -4.74 -4.04
EURSGD -0.31 -1.06
EURTRY 31.43 -75.26
EURUSD 0.65 -1.31
GBPAUD 0.14 -1.51
GBPCAD 0.05 -0.82
GBPCHF -0.96 0.22
GBPJPY -0.81 0.03
GBPNZD 0.19 -1.62
GBPSGD -0.59 -0.81
GBPUSD 0.28 -1.27
NZDCAD -0.3 -0.23
NZDCHF -0.72 0.12
NZDJPY -0.74 0.21
NZDSGD -0.88 -0.02
NZDUSD -0.23 -0.14
USDCAD -0.98 0.02
USDCHF -1.3 0.47
USDCNH -4.7 -14.2
USDDKK -1.37 -0.68
USDJPY -1.4 0.46
USDMXN 3.61 -47.64
USDNOK -3.64 -3.48
USDPLN -0.61 -3.35
USDRUB 0.178 -1.766
USDSEK -3.33 -2.36
USDSGD -0.31 -0.2
USDTRY 29.8 -60.5
USDZAR 6.18 -30.97
"); // NO tr
			set => Set("Swaps", value); // NO tr
		}

		public double CommissionPerMillion // NO tr
		{
			get => Get("CommissionPerMillion", 0d); // NO tr
			set => Set("CommissionPerMillion", value); // NO tr
		}

		public int MinSlippage // NO tr
		{
			get => Get("MinSlippage", 0); // NO tr
			set => Set("MinSlippage", value); // NO tr
		}

		public int MaxSlippage // NO tr
		{
			get => Get("MaxSlippage", 0); // NO tr
			set => Set("MaxSlippage", value); // NO tr
		}

		public int DynamicSlippageRatio // NO tr
		{
			get => Get("DynamicSlippageRatio", 0); // NO tr
			set => Set("DynamicSlippageRatio", value); // NO tr
		}

		#endregion Terminal



		#region Welcome

		public bool WasWelcomeDialogShown
		{
			// NO tr
			get => Get("WasWelcomeDialogShown", false); // NO tr
			set => Set("WasWelcomeDialogShown", value); // NO tr
		}

		public bool DontShowTipsOnStartup // NO tr
		{
			get => Get("DontShowTipsOnStartup", false); // NO tr
			set => Set("DontShowTipsOnStartup", value); // NO tr
		}

		#endregion Welcome

		#region Trading Progress

		public TradingProgress TradingProgress
		{
			// NO tr
			get => _tradingProgress ?? (_tradingProgress = new TradingProgress(DynamicDataFolder.CombinePath("TradingStats"))); // NO tr
		}
		private TradingProgress _tradingProgress;

		#endregion Trading Progress


		#region Toolbars

		public string GetRecentDrawingCommand(string buttonID, string defaultCommandID)
		{
			return Get("RecentDrawingCommand." + buttonID, defaultCommandID); // NO tr
		}
		public void SetRecentDrawingCommand(string buttonID, string commandID)
		{
			Set("RecentDrawingCommand." + buttonID, commandID); // NO tr
		}

		public string IconsFolder => StaticFolder.CombinePath("Icons"); // NO tr

		public RecentStringList RecentIcons
		{
			// NO tr
			get => _recentIcons ?? (_recentIcons = new RecentStringList(Folder.CombinePath("RecentIcons"), 100)); // NO tr
		}
		private RecentStringList _recentIcons; // NO tr

		public string RecentMagnet
		{
			// Only null falls back to "MagnetStrong". A stored empty string is returned as it is.
			get => this["RecentMagnet"] ?? "MagnetStrong"; // NO tr
			set => this["RecentMagnet"] = value; // NO tr
		}

		public string TemplatesFolder => DynamicDataFolder.CombinePath("Templates").CreateDirectory(); // NO tr
		public string RecentTemplate
		{
			get => this["RecentTemplate"]; // NO tr
			set => this["RecentTemplate"] = value;
		}

		#endregion Toolbars



		#region Charting

		/// <summary>
		/// Setting the text drops the parsed cache, so MarketHoursCache rebuilds from the new text.
		/// </summary>
		public string MarketHours
		{
			// NO tr
			get => this["MarketHours"].DefaultValue(DefaultMarketHours); // NO tr
			set { this["MarketHours"] = value; _marketHoursCache = null; } // NO tr
		}
		/// <summary>
		/// One zone per line: a name, an hour range and a hex colour. Ranges such as 21-5 start
		/// later than they end.
		/// </summary>
		private const string DefaultMarketHours = "EU 7-15 #44e213\r\nUS 12-20 #d14d0f\r\nAU 21-5 #075fff\r\nJP 23-7 #fdff08"; // NO tr

		/// <summary>
		/// Parsed once from MarketHours and reused until the text is set again.
		/// </summary>
		public MarketHours MarketHoursCache
		{
			// NO tr
			get => _marketHoursCache ?? (_marketHoursCache = new MarketHours(MarketHours)); // NO tr
		}
		private MarketHours _marketHoursCache;

		public int ChartFontSize // NO tr
		{
			get => Get("ChartFontSize", 8); // NO tr
			set => Set("ChartFontSize", value); // NO tr
		}

		public int TradingWindowStep // NO tr
		{
			get => Get("TradingWindowStep", 1); // NO tr
			set => Set("TradingWindowStep", value); // NO tr
		}

		public int ChartBarSpacing // NO tr
		{
			get => Get("ChartBarSpacing", 45); // NO tr
			set => Set("ChartBarSpacing", value); // NO tr
		}

		public int DefaultHorizontalZoom // NO tr
		{
			get => Get("DefaultHorizontalZoom", 10); // NO tr
			set => Set("DefaultHorizontalZoom", value); // NO tr
		}

		public int MaxHorizontalZoom // NO tr
		{
			get => Get("MaxHorizontalZoom", 30); // NO tr
			set => Set("MaxHorizontalZoom", value); // NO tr
		}

		public int MinHorizontalZoom // NO tr
		{
			get => Get("MinHorizontalZoom", 1); // NO tr
			set => Set("MinHorizontalZoom", value); // NO tr
		}

		public int HorizontalZoomSpeed // NO tr
		{
			get => Get("HorizontalZoomSpeed", 20); // NO tr
			set => Set("HorizontalZoomSpeed", value); // NO tr
		}

		public double MaxVerticalZoom // NO tr
		{
			get => Get("MaxVerticalZoom", 4d); // NO tr
			set => Set("MaxVerticalZoom", value); // NO tr
		}

		public double MinVerticalZoom // NO tr
		{
			get => Get("MinVerticalZoom", 0.1); // NO tr
			set => Set("MinVerticalZoom", value); // NO tr
		}

		public int VerticalZoomSpeed // NO tr
		{
			get => Get("VerticalZoomSpeed", 10); // NO tr
			set => Set("VerticalZoomSpeed", value); // NO tr
		}

		#endregion Charting



		#region Recently Closed Charts

		private string RecentlyClosedChartsFolder => DynamicDataFolder.CombinePath("RecentlyClosedCharts").CreateDirectory(); // NO tr
		/// <summary>
		/// The name is used as a file name, so it must be valid as one. Writing an existing name
		/// replaces that chart's state.
		/// </summary>
		public void AddRecentlyClosedChart(string name, string state)
		{
			RecentlyClosedChartsFolder.CombinePath(name).WriteAllText(state);
		}
		/// <summary>
		/// Only the 10 newest files by creation time are listed. Older files stay on disk.
		/// </summary>
		public IEnumerable<string> RecentlyClosedCharts
		{
			get => Directory.GetFiles(RecentlyClosedChartsFolder).OrderByDescending(x => new FileInfo(x).CreationTime).Select(x => x.FileName()).Take(10); // NO tr
		}
		public string GetRecentlyClosedChart(string name)
		{
			return RecentlyClosedChartsFolder.CombinePath(name).ReadAllText();
		}

		#endregion Recently Closed Charts



		#region Layouts

		public string LayoutsFolder => DynamicDataFolder.CombinePath("Layouts").CreateDirectory(); // NO tr

		#endregion Layouts



		#region Timeframes

		public RecentStringList RecentTimeframes
		{
			// NO tr
			get => _recentTimeframes ?? (_recentTimeframes = new RecentStringList(Folder.CombinePath("RecentTimeframes"), 10)); // NO tr
		}
		private RecentStringList _recentTimeframes;

		#endregion Timeframes



		#region Trading Terminal

		/// <summary>
		/// DefaultValues supplies the columns hidden when the user has not saved a choice.
		/// </summary>
		public StringSetFile HiddenOrdersColumns
		{
			// NO tr
			get => _hiddenOrdersColumns ?? (_hiddenOrdersColumns = new StringSetFile(Folder.CombinePath("HiddenOrdersColumns")) { DefaultValues = new[] { "Comment" } }); // NO tr
		}
		private StringSetFile _hiddenOrdersColumns;

		public StringSetFile HiddenHistoryColumns
		{
			// NO tr
			get => _hiddenHistoryColumns ?? (_hiddenHistoryColumns = new StringSetFile(Folder.CombinePath("HiddenHistoryColumns")) { DefaultValues = new[] { "Comment", "Error" } }); // NO tr
		}
		private StringSetFile _hiddenHistoryColumns;

		#endregion Trading Terminal



		#region Reports

		public string ReportsFolder
		{
			get => this["ReportsFolder"]; // NO tr
			set => this["ReportsFolder"] = value; // NO tr
		}

		public string ReportTemplatesFolder => StaticFolder.CombinePath("Reports").CreateDirectory(); // NO tr

		#endregion Reports

		#region Recent Shortcut Filters

		public RecentStringList RecentShortcutFilters
		{
			// NO tr
			get => _recentShortcutFilters ?? (_recentShortcutFilters = new RecentStringList(Folder.CombinePath("RecentShortcutFilters"), 10)); // NO tr
		}
		private RecentStringList _recentShortcutFilters; // NO tr

		#endregion Recent Shortcut Filters

		#region Chart Object Mouse Click

		/// <summary>
		/// Stored by name through Set, like WheelActions, so members must keep their names.
		/// </summary>
		[ObfuscationAttribute(Exclude = true, ApplyToMembers = true)]
		public enum ObjectClickActions { Clone, Draw, Lock, Delete, None } // NO tr

		public ObjectClickActions ObjectCtrlClickAction
		{
			get => Get("ObjectCtrlClickAction", ObjectClickActions.Clone); // NO tr
			set => Set("ObjectCtrlClickAction", value); // NO tr
		}

		public ObjectClickActions ObjectShiftClickAction
		{
			get => Get("ObjectShiftClickAction", ObjectClickActions.Draw); // NO tr
			set => Set("ObjectShiftClickAction", value); // NO tr
		}

		public ObjectClickActions ObjectAltClickAction
		{
			get => Get("ObjectAltClickAction", ObjectClickActions.Delete); // NO tr
			set => Set("ObjectAltClickAction", value); // NO tr
		}

		/// <summary>
		/// The checks run in the order Ctrl, Shift, Alt, so if two modifiers share an action, the
		/// earlier one is reported. If no modifier uses the action, the result is an empty string.
		/// </summary>
		public string GetKey(ObjectClickActions action)
		{
			// NO tr
			if (ObjectCtrlClickAction == action) // NO tr
			{ // NO tr
				return "Ctrl+Click"; // NO tr
			} // NO tr
			if (ObjectShiftClickAction == action) // NO tr
			{ // NO tr
				return "Shift+Click"; // NO tr
			} // NO tr
			if (ObjectAltClickAction == action) // NO tr
			{ // NO tr
				return "Alt+Click"; // NO tr
			} // NO tr
			return ""; // NO tr
		}

		#endregion Chart Object Mouse Click



		#region Chart Order

		public string ShowOrderTriangles // NO tr
		{
			get => Get("ShowOrderTriangles", ""); // NO tr
			set => Set("ShowOrderTriangles", value); // NO tr
		}

		public string ShowOrderLines // NO tr
		{
			get => Get("ShowOrderLines", ""); // NO tr
			set => Set("ShowOrderLines", value); // NO tr
		}

		#endregion



		#region Chart Settings

		public double CurveTension
		{
			// NO tr
			get => Get("CurveTension", 0.3); // NO tr
			set => Set("CurveTension", value); // NO tr
		}

		/// <summary>
		/// With nothing stored, this reads the current StrongMagnet, so it follows later changes to
		/// that value until Magnet itself is set.
		/// </summary>
		public int Magnet
		{
			// NO tr
			get => Get("Magnet", StrongMagnet); // NO tr
			set => Set("Magnet", value); // NO tr
		}

		public int WeakMagnet
		{
			// NO tr
			get => Get("WeakMagnet", 8); // NO tr
			set => Set("WeakMagnet", value); // NO tr
		}

		public int StrongMagnet
		{
			// NO tr
			get => Get("StrongMagnet", 20); // NO tr
			set => Set("StrongMagnet", value); // NO tr
		}

		public bool UseHTTPS
		{
			// NO tr
			get => Get("UseHTTPS", false); // NO tr
			set => Set("UseHTTPS", value); // NO tr
		}

		public string SoundsFolder => StaticFolder.CombinePath("Sounds"); // NO tr
		public string Sounds
		{
			// NO tr
			get => Get("Sounds", ""); // NO tr
			set => Set("Sounds", value); // NO tr
		}

		/// <summary>
		/// Types not registered with the factory give null before the disk is touched. For the
		/// others, the settings folder is created even on a read.
		/// </summary>
		public string GetDrawingToolSettings(Type type) // NO tr
		{
			// NO tr
			if (!DrawingTool.Factory.Contains(type)) // NO tr
			{ // NO tr
				return null; // NO tr
			} // NO tr
			return Folder.CombinePath("DrawingToolSettings").CreateDirectory().CombinePath(DrawingTool.Factory.GetName(type)).ReadAllText(); // NO tr
		}
		public void SetDrawingToolSettings(Type type, string settings) // NO tr
		{
			// NO tr
			Folder.CombinePath("DrawingToolSettings").CreateDirectory(). // NO tr
				CombinePath(DrawingTool.Factory.GetName(type)).WriteAllText(settings); // NO tr
		}

		public bool ShowFPS // NO tr
		{
			get => Get("ShowFPS", false); // NO tr
			set => Set("ShowFPS", value); // NO tr
		}

		public bool GradientBackgrounds // NO tr
		{
			get => Get("GradientBackgrounds", false); // NO tr
			set => Set("GradientBackgrounds", value); // NO tr
		}

		public bool MultiThreadedDrawing // NO tr
		{
			get => Get("MultiThreadedDrawing", false); // NO tr
			set => Set("MultiThreadedDrawing", value); // NO tr
		}

		public bool DragChartsHorizontally // NO tr
		{
			get => Get("DragChartsHorizontally", true); // NO tr
			set => Set("DragChartsHorizontally", value); // NO tr
		}

		public bool DragChartsVertically // NO tr
		{
			get => Get("DragChartsVertically", true); // NO tr
			set => Set("DragChartsVertically", value); // NO tr
		}

		public string[] Favorites // NO tr
		{
			get => Get("Favorites", new[] { "Arrow", "Ruler", "Selection" }); // NO tr
			set => Set("Favorites", value); // NO tr
		}

		#endregion Chart Settings

		#region Automated

		private string ExpertsFolder => DynamicDataFolder.CombinePath("Experts").CreateDirectory(); // NO tr
		public string MQLExpertsSourceFolder => ExpertsFolder.CombinePath("MQL").CreateDirectory(); // NO tr
		public string MQLExpertsConvertedFolder => ExpertsFolder.CombinePath("MQL.Converted").CreateDirectory(); // NO tr

		public RecentStringList RecentExperts
		{
			// NO tr
			get => _recentExperts ?? (_recentExperts = new RecentStringList(Folder.CombinePath("RecentExperts"), 10)); // NO tr
		}
		private RecentStringList _recentExperts;

		#endregion Automated
	}
}
