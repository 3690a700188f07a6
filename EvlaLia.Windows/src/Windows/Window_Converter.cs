/*
 * Lists the MQL indicator and expert source files of every user known to one shared converter, and
 * lets the operator compile, chart, copy, publish, annotate and inspect the selected file. OnLoad
 * calls UpdateList(true), which empties the cache so AllFiles rebuilds it. UpdateList then filters
 * AllFiles into VisibleFiles, and the virtual list view pulls each row from VisibleFiles by index
 * through RetrieveVirtualItem. A right click selects the row under the cursor and opens the
 * context menu. Its handlers act on SelectedIndicator or SelectedExpert, then either redraw the
 * rows or rebuild the list. The toolbar covers download, upload, minimum version, stats and the
 * text filter.
 */
using EvlaLia.Data.Wrappers.MQL;
using EvlaLia.Reflection;
using EvlaLia.Strings;
using EvlaLia.Windows.Charts;
using EvlaLia.Windows.Charts.Experts;
using EvlaLia.Windows.Charts.Indicators;
using EvlaLia.Windows.Charts.Types;
using EvlaLia.Windows.Common;
using EvlaLia.Windows.Converter;
using EvlaLia.Windows.Converter.MQL.Files;
using EvlaLia.Windows.Editors;
using EvlaLia.Windows.Forms.Dialogs;
using System.Collections.Generic;
using System.CodeDom.Compiler;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System;

namespace EvlaLia.Windows.Windows
{
    [Window("Converter")]
    public partial class Window_Converter : Window
    {
        #region Constructor

        /// <summary>
        /// One converter instance is held statically, so every instance of this window and every
        /// handler here works on the same users and folders, rooted at the path passed in.
        /// </summary>
        public static readonly EvlaLia.Windows.Converter.Converter Converter = new("d:\\EvlaLia");

        public Window_Converter()
        {
            InitializeComponent();
            // When Program.IsRunning is false, only the designer layout is built; the styling and
            // icon assignments below are skipped.
            if (!Program.IsRunning) return;

            contextMenu.SetDPI();
            this.listView.SetStyle();
            toolbar.SetStyle();

            downloadToolstripButton.Image = Program.Icons["Down"];
            uploadToolStripButton.Image = Program.Icons["Up"];

            recompileToolStripMenuItem.Image = Program.Icons["Updates"];
            publishToolStripMenuItem.Image = Program.Icons["Activate"];

            errorToolStripMenuItem.Image = Program.Icons["Delete"];
            waitToolStripMenuItem.Image = Program.Icons["Calendar"];
            hideToolStripMenuItem.Image = Program.Icons["DeleteGray"];

            renameUserToolStripMenuItem.Image = Program.Icons["Edit"];

            viewMQLSourceToolStripMenuItem.Image = Program.Icons["Code"];
            viewPublishedCSourceToolStripMenuItem.Image = Program.Icons["Code"];
            viewDebugCSourceToolStripMenuItem.Image = Program.Icons["Code"];

            viewUserFolderToolStripMenuItem.Image = Program.Icons["Folder"];
            viewUserIndicatorsMQLConvertedFolderToolStripMenuItem.Image = Program.Icons["Folder"];
            viewUserIndicatorsMQLFolderToolStripMenuItem.Image = Program.Icons["Folder"];
            viewUserIndicatorsMQLDebugFolderToolStripMenuItem.Image = Program.Icons["Folder"];
            viewVisualStudioFolderToolStripMenuItem.Image = Program.Icons["Folder"];
            viewMetaTraderFolderToolStripMenuItem.Image = Program.Icons["Folder"];

            statsToolStripButton.Image = Program.Icons["Dice"];
            versionToolStripButton.Image = Program.Icons["Code"];

            // All three image lists share Program.Icons.ImageList, so the ImageIndex looked up by
            // key in RetrieveVirtualItem resolves against the same images.
            this.listView.LargeImageList = Program.Icons.ImageList;
            this.listView.SmallImageList = Program.Icons.ImageList;
            this.listView.StateImageList = Program.Icons.ImageList;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Cache behind AllFiles; null means "rebuild on next read". UpdateList(true) resets it.
        /// </summary>
        private ConverterFile[] _allFiles = null;
        /// <summary>
        /// Every indicator and expert file across all users, excluding hidden ones, built once and
        /// then reused until the cache is cleared.
        /// </summary>
        private ConverterFile[] AllFiles
        {
            get
            {
                if (_allFiles is null)
                {
                    var files = new List<ConverterFile>();
                    foreach (var user in Converter.Users)
                    {
                        // Only files whose AsMqlIndicator (or AsMqlExpert below) is non-null are
                        // kept; within each user and kind they are ordered naturally by relative
                        // path.
                        files.AddRange(user.MqlIndicatorsSourceFolder.AllFiles.Select(x => x.AsMqlIndicator).Where(x => x != null).OrderByNatural(x => x.RelativePath));
                        files.AddRange(user.MqlExpertsSourceFolder.AllFiles.Select(x => x.AsMqlExpert).Where(x => x != null).OrderByNatural(x => x.RelativePath));
                    }
                    // The arguments are passed as (y, x), so the final list is in descending
                    // natural order of the displayed name, and this sort replaces the per-user
                    // ordering above.
                    files.Sort((x, y) => Format.NaturalCompareTo(Short_Name(y), Short_Name(x)));
                    // Hidden files are dropped after sorting, so hiding a file only takes effect
                    // once the cache is rebuilt.
                    this._allFiles = files.Where(x => !x.IsHidden).ToArray();
                }
                return _allFiles;
            }
        }

        /// <summary>
        /// Rows currently shown, indexed by list view row. It starts empty, so any read before the
        /// first UpdateList sees zero rows.
        /// </summary>
        private ConverterFile[] VisibleFiles = new ConverterFile[0];

        #endregion

        #region Methods

        private void OnLoad(object sender, EventArgs e)
        {
            versionToolStripButton.Text = Converter.MinVersion;
            UpdateList(true);
        }

        /// <summary>
        /// The override only refreshes the list view's scrollbars.
        /// </summary>
        public override void UpdateUI()
        {
            listView.UpdateScrollbars();
        }

        /// <summary>
        /// Pass reload = true after anything that changes the set of files or their hidden flags;
        /// pass false when only the filter text changed.
        /// </summary>
        private void UpdateList(bool reload)
        {
            if (reload) _allFiles = null;
            var filter = new StringFilter(filterTextBox.Text);
            // The filter is tested against the displayed name plus the error and wait messages, so
            // typing part of a message finds the files that carry it.
            this.VisibleFiles = AllFiles.Where(x => filter.IsValid(Short_Name(x) + " " + x.ErrorMessage + " " + x.WaitMessage)).ToArray();
            // Setting VirtualListSize tells the virtual list how many rows exist; Invalidate makes
            // it request them again through RetrieveVirtualItem.
            listView.VirtualListSize = VisibleFiles.Length;
            listView.Invalidate();
        }

        private void RetrieveVirtualItem(object sender, RetrieveVirtualItemEventArgs e)
        {
            var file = this.VisibleFiles[e.ItemIndex];

            // UseItemStyleForSubItems is turned off so the state column can have its own fore
            // colour. If file.Icon is not a key in the image list, IndexOfKey returns -1 and the
            // row shows no image.
            e.Item = new ListViewItem(Short_Name(file))
            {
                UseItemStyleForSubItems = false,
                ImageIndex = Program.Icons.ImageList.Images.IndexOfKey(file.Icon)
            };

            string state;
            Color color;
            // Reading State or StateColor may throw; the exception message is then shown in red as
            // the state, so one bad file does not break painting of the list.
            try
            {
                state = file.State;
                color = file.StateColor;
            }
            catch (Exception ex)
            {
                state = ex.Message;
                color = Color.Red;
            }

            e.Item.SubItems.Add(state).ForeColor = color;
        }

        private string Short_Name(ConverterFile file)
        {
            // Displayed name is the user name, then "/", then the relative path. For example, user
            // "bob" and path "Indicators/X.mq4" give "bob/Indicators/X.mq4". A user name of
            // exactly 30 characters is first passed through MaxSubstring(0, 8).
            return (file.User.Name.Length == 30 ? file.User.Name.MaxSubstring(0, 8) : file.User.Name) + "/" + file.RelativePath;
        }

        /// <summary>
        /// The row selected in the list, mapped back through VisibleFiles; null when nothing is
        /// selected. With MultiSelect off, there is at most one.
        /// </summary>
        private ConverterFile SelectedFile
        {
            get
            {
                if (listView.SelectedIndices.Count == 0) return null;
                return this.VisibleFiles[listView.SelectedIndices[0]];
            }
        }

        /// <summary>
        /// The selected file as an indicator, or null when nothing is selected or the file is an
        /// expert. Handlers test both this and SelectedExpert, and at most one of them is non-null.
        /// </summary>
        private ConverterFile_MqlIndicator SelectedIndicator
        {
            get { return SelectedFile as ConverterFile_MqlIndicator; }
        }

        private ConverterFile_MqlExpert SelectedExpert
        {
            get { return SelectedFile as ConverterFile_MqlExpert; }
        }

        private void OnMouseDown(object sender, MouseEventArgs e)
        {
            // A click on empty space does nothing and keeps the previous selection. A click on a
            // row selects it first, so the context menu handlers see that row.
            var item = listView.GetItemAt(e.X, e.Y);
            if (item is null) return;
            item.Selected = true;

            if (e.Button == MouseButtons.Right && SelectedFile != null)
            {
                contextMenu.Show(this, e.X, e.Y);
            }
        }

        private void OnDownload(object sender, EventArgs e)
        {
            // Fetches and unpacks new sources, then rebuilds the cache so the new files appear.
            Converter.DownloadAndUnpackSourceFiles();
            UpdateList(true);
        }

        private void OnUpload(object sender, EventArgs e)
        {
            Converter.PackAndUploadConvertedFiles();
        }

        private void OnRecompile(object sender, EventArgs e)
        {
            // Compiling changes only the state of an existing row, so a redraw is enough and the
            // list is not rebuilt.
            if (SelectedIndicator != null) SelectedIndicator.Compile();
            if (SelectedExpert != null) SelectedExpert.Compile();
            listView.Invalidate();
        }

        private void OnAddToChart(object sender, EventArgs e)
        {
            // If the file's debug output has exactly the same text as the Visual Studio debug
            // file, the chart loads the Visual Studio copy instead. Otherwise it loads the file's
            // own debug path.
            if (SelectedIndicator != null) AddToChart(SelectedIndicator.Mql_Debug_FilePath.ReadAllText() == Converter.VisualStudioIndicatorDebugFilePath.ReadAllText() ? Converter.VisualStudioIndicatorDebugFilePath : SelectedIndicator.Mql_Debug_FilePath);
            if (SelectedExpert != null) AddToChart(SelectedExpert.Mql_Debug_FilePath.ReadAllText() == Converter.VisualStudioExpertDebugFilePath.ReadAllText() ? Converter.VisualStudioExpertDebugFilePath : SelectedExpert.Mql_Debug_FilePath);
        }

        /// <summary>
        /// Sends the chosen path to the indicator or expert loader, depending on which kind is
        /// selected.
        /// </summary>
        private void AddToChart(string compiledFilePath)
        {
            if (SelectedIndicator != null) AddIndicatorToChart(compiledFilePath);
            if (SelectedExpert != null) AddExpertToChart(compiledFilePath);
        }

        private void AddIndicatorToChart(string compiledFilePath)
        {
            if (SelectedIndicator is null) return;
            // Loading starts only once the file is compiled. Then the loader's errors and its
            // required version are checked in that order, and each check aborts with a dialog.
            if (!SelectedIndicator.IsCompiled)
            {
                Win.ErrorDialog("Not compiled");
                return;
            }
            var loader = MqlLoader.Load(compiledFilePath);
            if (loader.HasErrors)
            {
                using var report = new TextDialog();
                report.Title = "Error";
                report.Value = string.Join("\r\n", loader.Errors.Select(x => x.ToString()));
                report.ShowDialog();
                return;
            }
            // Rejects the file when the version it reports orders, by natural comparison, after
            // the running product's version.
            if (Format.NaturalCompareTo(loader.Version, Settings.Product.Version) > 0)
            {
                Win.ErrorDialog("This indicator requires {0} v{1} or higher".R(Settings.Product.Name, loader.Version));
                return;
            }
            var indicator = new Indicator_MQL() { FilePath = compiledFilePath };
            // The first Reload exposes the indicator's properties to the dialog. Cancelling the
            // dialog returns before any chart window is opened.
            indicator.Reload();
            using var dialog = new PropertiesForm();
            dialog.Text = "{0} Properties".Translate().R(indicator.Name);
            dialog.Object = indicator;
            if (dialog.ShowDialog() != DialogResult.OK) return;
            // The edited properties are serialized into Settings and the indicator is reloaded, so
            // the wrapper created below reflects the user's choices.
            indicator.Settings = ObjectProperties.Serialize(indicator);
            indicator.Reload();
            var window = Extentions.ShowBarChart(Ticker, true, true, true);
            // The wrapper is built against the main chart of the opened window; a null result
            // means the file could not be turned into a chart object.
            var graph = indicator.GetWrapper(window.Chart.MainChart);
            if (graph is null)
            {
                Win.ErrorDialog("Can't load indicator");
                return;
            }
            if (graph.IsInSeparateWindow)
            {
                // A separate pane is a new indicator chart. Its bounds are fixed only where the
                // wrapper sets them, since double.MinValue and double.MaxValue mean no bound. For
                // example, a Minimum of 0 and a Maximum of double.MaxValue fix only the bottom at
                // 0.
                var chart = new Chart() { Type = new ChartType_Indicators(), Rect = new Rectangle(0, 0, 100, 100), };
                if (graph.Minimum != double.MinValue) chart.FixedMinimum = graph.Minimum;
                if (graph.Maximum != double.MaxValue) chart.FixedMaximum = graph.Maximum;
                window.Chart.Add(chart);
                chart.Add(indicator);
            }
            else
            {
                // Overlay indicators are drawn on the price chart itself.
                window.MainChart.Add(indicator);
            }
            window.Chart.Invalidate();
        }

        /// <summary>
        /// Same steps as AddIndicatorToChart for an Expert_MQL, except that loader errors appear in
        /// a plain error dialog.
        /// </summary>
        private void AddExpertToChart(string compiledFilePath)
        {
            if (SelectedExpert is null) return;
            if (!SelectedExpert.IsCompiled)
            {
                Win.ErrorDialog("Not compiled");
                return;
            }
            var loader = MqlLoader.Load(compiledFilePath);
            if (loader.HasErrors)
            {
                Win.ErrorDialog(string.Join("\r\n", loader.Errors.Select(x => x.ToString())));
                return;
            }
            if (Format.NaturalCompareTo(loader.Version, Settings.Product.Version) > 0)
            {
                Win.ErrorDialog("This indicator requires {0} v{1} or higher".R(Settings.Product.Name, loader.Version));
                return;
            }
            var indicator = new Expert_MQL() { FilePath = compiledFilePath };
            indicator.Reload();
            using var dialog = new PropertiesForm();
            dialog.Text = "{0} Properties".Translate().R(indicator.Name);
            dialog.Object = indicator;
            if (dialog.ShowDialog() != DialogResult.OK) return;
            indicator.Settings = ObjectProperties.Serialize(indicator);
            indicator.Reload();
            var window = Extentions.ShowBarChart(Ticker, true, true, true);
            var graph = indicator.GetWrapper(window.Chart.MainChart);
            if (graph is null)
            {
                Win.ErrorDialog("Can't load expert");
                return;
            }
            if (graph.IsInSeparateWindow)
            {
                // Separate-pane experts get their own indicator chart, with the same fixed-bound
                // rules as for indicators.
                Chart chart = new Chart() { Type = new ChartType_Indicators(), Rect = new Rectangle(0, 0, 100, 100), };
                if (graph.Minimum != double.MinValue) chart.FixedMinimum = graph.Minimum;
                if (graph.Maximum != double.MaxValue) chart.FixedMaximum = graph.Maximum;
                window.Chart.Add(chart);
                chart.Add(indicator);
            }
            else
            {
                window.MainChart.Add(indicator);
            }
            window.Chart.Invalidate();
        }

        private void OnCopyToMetaTrader(object sender, EventArgs e)
        {
            if (SelectedIndicator != null) SelectedIndicator.AddToMetaTrader();
            if (SelectedExpert != null) SelectedExpert.AddToMetaTrader();
        }

        private void OnDebugInVisualStudio(object sender, EventArgs e)
        {
            if (SelectedIndicator != null) SelectedIndicator.AddToVisualStudio();
            if (SelectedExpert != null) SelectedExpert.AddToVisualStudio();
            // After the file is copied for debugging, ExitThread ends this UI thread's message
            // loop and closes its windows.
            Application.ExitThread();
        }

        private void OnPublish(object sender, EventArgs e)
        {
            if (SelectedIndicator != null)
            {
                // Publishing is refused while any unimplemented functions remain, and their names
                // are listed one per line. The early return also skips the redraw.
                if (SelectedIndicator.Unimplemented.Length > 0)
                {
                    Win.ErrorDialog(string.Join("\r\n", SelectedIndicator.Unimplemented), "Unimplemented functions detected");
                    return;
                }
                SelectedIndicator.Publish();
            }
            if (SelectedExpert != null)
            {
                if (SelectedExpert.Unimplemented.Length > 0)
                {
                    Win.ErrorDialog(string.Join("\r\n", SelectedExpert.Unimplemented), "Unimplemented functions detected");
                    return;
                }
                SelectedExpert.Publish();
            }
            listView.Invalidate();
        }

        private void OnUnpublish(object sender, EventArgs e)
        {
            if (SelectedIndicator != null) SelectedIndicator.Unpublish();
            if (SelectedExpert != null) SelectedExpert.Unpublish();
            listView.Invalidate();
        }

        private void OnError(object sender, EventArgs e)
        {
            if (SelectedIndicator != null)
            {
                // Cancelling keeps the old message. Error messages feed both the filter text and
                // the stats.
                using var form = new StringDialog() { Title = "Add an error message", Value = SelectedIndicator.ErrorMessage };
                if (form.ShowDialog() != DialogResult.OK) return;
                SelectedIndicator.ErrorMessage = form.Value;
                listView.Invalidate();
            }
            if (SelectedExpert != null)
            {
                using var form = new StringDialog() { Title = "Add an error message", Value = SelectedExpert.ErrorMessage };
                if (form.ShowDialog() != DialogResult.OK) return;
                SelectedExpert.ErrorMessage = form.Value;
                listView.Invalidate();
            }
        }

        private void OnWait(object sender, EventArgs e)
        {
            if (SelectedIndicator != null)
            {
                // Cancelling keeps the old message. Wait messages are matched by the filter and
                // counted in the stats, as error messages are.
                using var form = new StringDialog() { Title = "Add a wait message", Value = SelectedIndicator.WaitMessage };
                if (form.ShowDialog() != DialogResult.OK) return;
                SelectedIndicator.WaitMessage = form.Value;
                listView.Invalidate();
            }
            if (SelectedExpert != null)
            {
                using var form = new StringDialog() { Title = "Add a wait message", Value = SelectedExpert.WaitMessage };
                if (form.ShowDialog() != DialogResult.OK) return;
                SelectedExpert.WaitMessage = form.Value;
                listView.Invalidate();
            }
        }

        private void OnHide(object sender, EventArgs e)
        {
            if (SelectedIndicator != null) SelectedIndicator.IsHidden = true;
            if (SelectedExpert != null) SelectedExpert.IsHidden = true;
            // A full reload is needed because hidden files are removed only while AllFiles is
            // rebuilt.
            UpdateList(true);
        }

        private void OnShow(object sender, EventArgs e)
        {
            if (SelectedIndicator != null) SelectedIndicator.IsHidden = false;
            if (SelectedExpert != null) SelectedExpert.IsHidden = false;
            // Only redraws. The cached file set is not rebuilt here.
            listView.Invalidate();
        }

        private void OnViewMQLSource(object sender, EventArgs e)
        {
            if (SelectedIndicator != null) SelectedIndicator.ViewSource();
            if (SelectedExpert != null) SelectedExpert.ViewSource();
        }

        private void OnViewDebugSource(object sender, EventArgs e)
        {
            if (SelectedIndicator != null) SelectedIndicator.ViewCompiled();
            if (SelectedExpert != null) SelectedExpert.ViewCompiled();
        }

        private void OnViewPublishedSource(object sender, EventArgs e)
        {
            if (SelectedIndicator != null) SelectedIndicator.ViewReleased();
            if (SelectedExpert != null) SelectedExpert.ViewReleased();
        }

        private void OnViewUserFolder(object sender, EventArgs e)
        {
            if (SelectedIndicator != null) Process.Start(SelectedIndicator.User.HomeFolder);
            if (SelectedExpert != null) Process.Start(SelectedExpert.User.HomeFolder);
        }

        private void OnViewUserIndicatorsFolder(object sender, EventArgs e)
        {
            if (SelectedIndicator != null) Process.Start(SelectedIndicator.User.IndicatorsFolder);
            if (SelectedExpert != null) Process.Start(SelectedExpert.User.IndicatorsFolder);
        }

        private void OnViewUserIndicatorsConvertedFolder(object sender, EventArgs e)
        {
            if (SelectedIndicator != null) Process.Start(SelectedIndicator.User.Indicators_Mql_Converted_Folder);
            if (SelectedExpert != null) Process.Start(SelectedExpert.User.Indicators_Mql_Converted_Folder);
        }

        private void OnViewUserIndicatorsDebugFolder(object sender, EventArgs e)
        {
            // This handler and OnViewMetaTraderFolder both start
            // Converter.MetaTraderIndicatorsDebugFolder.
            Process.Start(Converter.MetaTraderIndicatorsDebugFolder);
        }

        private void OnViewMetaTraderFolder(object sender, EventArgs e)
        {
            Process.Start(Converter.MetaTraderIndicatorsDebugFolder);
        }

        private void OnViewVisualStudioFolder(object sender, EventArgs e)
        {
            Process.Start(Converter.VisualStudioDebugFolder);
        }

        private void OnRenameUser(object sender, EventArgs e)
        {
            if (SelectedFile is null) return;
            using var form = new StringDialog() { Title = "Rename a user", Value = SelectedFile.User.Name };
            if (form.ShowDialog() != DialogResult.OK) return;
            // The new name applies to every file of that user, since Short_Name reads User.Name.
            // Only a redraw follows, so the rows keep the sort order from when the cache was built
            // until the next reload.
            SelectedFile.User.Name = form.Value;
            listView.Invalidate();
        }

        private void OnViewUnimplementedFunctions(object sender, EventArgs e)
        {
            if (SelectedIndicator != null) SelectedIndicator.ViewUnimplementedFunctions();
            if (SelectedExpert != null) SelectedExpert.ViewUnimplementedFunctions();
        }

        private void OnEditVersion(object sender, EventArgs e)
        {
            // The dialog is pre-filled with the running product's version. The accepted value
            // becomes Converter.MinVersion and the button caption.
            using var form = new StringDialog() { Title = "Min Version", Value = Settings.Product.Version };
            if (form.ShowDialog() != DialogResult.OK) return;
            Converter.MinVersion = form.Value;
            versionToolStripButton.Text = form.Value;
        }

        private void OnStats(object sender, EventArgs e)
        {
            var builder = new StringBuilder();
            // All counts come from VisibleFiles, so the stats follow the current filter text. Each
            // percentage is taken against the visible total.
            var total = VisibleFiles.Length;
            var published = VisibleFiles.Count(x => x.IsPublished);
            var failed = VisibleFiles.Count(x => x.FailedToCompile);
            var errors = VisibleFiles.Count(x => x.ErrorMessage.HasValue());
            var waiting = VisibleFiles.Count(x => x.WaitMessage.HasValue());
            var messages = new Dictionary<string, int>();
            // Error and wait messages go into one dictionary. A text used as an error on two files
            // and as a wait message on one file ends up under a single key counted three times.
            foreach (var message in VisibleFiles.Select(x => x.ErrorMessage).Where(x => x.HasValue())) messages.IncreaseCounter(message);
            foreach (var message in VisibleFiles.Select(x => x.WaitMessage).Where(x => x.HasValue())) messages.IncreaseCounter(message);
            builder.AppendLine("Total: " + total.FormatCount());
            builder.AppendLine("Published: {0} ({1})".R(published.FormatCount(), published.PercentsOf(total).FormatPercents()));
            builder.AppendLine("Uncompiled: {0} ({1})".R(failed.FormatCount(), failed.PercentsOf(total).FormatPercents()));
            builder.AppendLine("Errors: {0} ({1})".R(errors.FormatCount(), errors.PercentsOf(total).FormatPercents()));
            builder.AppendLine("Waiting: {0} ({1})".R(waiting.FormatCount(), waiting.PercentsOf(total).FormatPercents()));
            builder.AppendLine();
            builder.AppendLine("=== Messages ===");
            // Messages are listed from most to least frequent.
            foreach (var keyValue in messages.OrderByDescending(x => x.Value))
            {
                builder.AppendLine("{0}: {1} ({2})".R(keyValue.Key, keyValue.Value.FormatCount(), keyValue.Value.PercentsOf(total).FormatPercents()));
            }
            using var form = new TextDialog
            {
                Value = builder.ToString(),
                Title = "Stats",
            };
            form.ShowDialog();
        }

        private void OnFilterChanged(object sender, EventArgs e)
        {
            // Only the filter changed, so the cached files are kept and just re-filtered.
            UpdateList(false);
        }

        private void OnViewCompilationErrors(object sender, EventArgs e)
        {
            // Only indicators have their compilation errors shown; for an expert this returns
            // without opening a dialog.
            if (SelectedIndicator is null) return;
            using var form = new TextDialog
            {
                Value = SelectedIndicator.CompilationError,
                Title = "Compilation Errors",
            };
            form.ShowDialog();
        }

        #endregion
    }


}
