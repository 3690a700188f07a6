/*
 * Lets the user pick an expert, a ticker, a timeframe and a date range, then runs a Backtester
 * over that range while a timer refreshes the progress bar, the Start/Stop buttons and a balance
 * chart. The form shares state between handlers: Ticker, Timeframe, and a cached expert list and
 * backtester. Changing the symbol or timeframe discards both caches, and they are rebuilt on next
 * access. The caller must set Ticker and Simulation before the form loads, because OnLoad reads
 * Ticker.Name and Simulation.Quotes without checking for null.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using EvlaLia.Data.Quotes;
using EvlaLia.Data.Quotes.Timeframes;
using EvlaLia.Data.Simulations;
using EvlaLia.Data.Wrappers.MQL;
using EvlaLia.Reflection;
using EvlaLia.Windows.Charts;
using EvlaLia.Windows.Charts.Experts;
using EvlaLia.Windows.Common;
using EvlaLia.Windows.Converter.MQL;
using EvlaLia.Windows.Editors;

namespace EvlaLia.Windows.Forms.Experts
{
    public class BacktestingForm : MetroFramework.Forms.MetroForm
    {
        public string Title { set { Text = value; } }

        /// <summary>
        /// Replaced by OnSymbolSelected with the ticker matching the symbol combo; becomes null
        /// when no ready ticker has the selected name.
        /// </summary>
        public Ticker Ticker;
        public Simulation Simulation;
        /// <summary>
        /// Replaced in OnTimeframeChanged by looking up the selected combo text.
        /// </summary>
        public Timeframe Timeframe = Timeframe.M1;

        /// <summary>
        /// Holds the last settings string serialized from the properties dialog.
        /// </summary>
        private string ExpertSettings = "";

        /// <summary>
        /// Keeps edited settings keyed by converted file path, so they are restored when the cached
        /// expert list is rebuilt after a symbol or timeframe change.
        /// </summary>
        private Dictionary<string, string> ExpertSettingsByPath = new Dictionary<string, string>();

        private List<Expert> _experts;

        /// <summary>
        /// Builds the list on first access and keeps it. It skips experts that are hidden or
        /// unconverted, fail to load, have a version that compares greater than the product
        /// version, or whose wrapper for the backtester chart reports unimplemented functions. Each
        /// call returns a new array copy.
        /// </summary>
        private Expert[] Experts
        {
            get
            {
                if (_experts == null)
                {
                    _experts = new List<Expert>();

                    foreach (var f in Program.MqlExpertsManager.Experts)
                    {
                        if (f.IsHidden || !f.IsConverted)
                        {
                            continue;
                        }

                        var mql = MqlLoader.Load(f.ConvertedFilePath);

                        if (mql.HasErrors)
                        {
                            continue;
                        }

                        if (Format.NaturalCompareTo(mql.Version, Settings.Product.Version) > 0)
                        {
                            continue;
                        }

                        var expert = new Expert_MQL()
                        {
                            FilePath = f.ConvertedFilePath,
                            Settings = ExpertSettingsByPath.GetValue(f.ConvertedFilePath, ""),
                        };

                        var chart = expert.GetWrapper(Backtester.Chart);

                        if (chart.UnimplementedFunctions.Any())
                        {
                            continue;
                        }

                        _experts.Add(expert);
                    }
                }

                return _experts.ToArray();
            }
        }

        private Expert Expert
        {
            get
            {
                // Positions in the combo map to positions in Experts, because OnLoad fills the
                // combo from this same list in the same order; an empty combo gives index -1 and
                // so null.
                if (expertComboBox.SelectedIndex < 0 || expertComboBox.SelectedIndex >= Experts.Length)
                {
                    return null;
                }

                return Experts[expertComboBox.SelectedIndex];
            }
        }

        public BacktestingForm()
        {
            InitializeComponent();

            Owner = MainForm.Current;
        }

        /// <summary>
        /// Re-evaluated on every access, and only tickers whose IsReady is true are listed.
        /// </summary>
        private IEnumerable<Ticker> Tickers
        {
            get
            {
                return Program.DataManager.ActiveQuotesDataSet.Quotes.Tickers.Where(x => x.IsReady);
            }
        }

        private void OnLoad(object sender, EventArgs e)
        {
            // Clears the designer's placeholder items before filling in the real entries.
            expertComboBox.Items.Clear();

            foreach (var e1 in Experts)
            {
                expertComboBox.Items.Add(e1.Name);
            }

            expertComboBox.SelectedIndex = expertComboBox.Items.Count > 0 ? 0 : -1;

            symbolComboBox.Items.Clear();

            foreach (var t in Tickers)
            {
                symbolComboBox.Items.Add(t.Name);
            }

            // IndexOf gives -1 when the current ticker is not among the ready tickers, which
            // leaves no selection.
            symbolComboBox.SelectedIndex = symbolComboBox.Items.IndexOf(Ticker.Name);

            timeframeComboBox.Items.Clear();

            foreach (var t in Simulation.Quotes.Timeframes)
            {
                timeframeComboBox.Items.Add(t.Name);
            }

            timeframeComboBox.SelectedIndex = timeframeComboBox.Items.IndexOf(Timeframe.Name);

            // Called directly so the date limits and the Ticker lookup are applied even when
            // setting SelectedIndex raised no change event.
            OnSymbolSelected(this, new EventArgs());

            // The balance chart is drawn on the T1 timeframe, whatever timeframe the user
            // selected, and fills chartPanel.
            BalanceChart = new ChartControl(new MultiChart
            {
                Rect = ClientRectangle,
                Simulation = Simulation,
                Ticker = Ticker,
                Timeframe = Timeframe.Get("T1"),
            });

            BalanceChart.Dock = DockStyle.Fill;

            BalanceChart.Add(new Chart
            {
                Type = new EvlaLia.Windows.Charts.Types.ChartType_Balance(),

                Rect = new Rectangle
                {
                    X = 0,
                    Y = 0,
                    Width = chartPanel.Width,
                    Height = chartPanel.Height,
                },
            });

            BalanceChart.MultiChart.Settings.HorizontalZoom = 5;

            chartPanel.Controls.Add(BalanceChart);
        }

        private void OnSymbolSelected(object sender, EventArgs e)
        {
            var name = (string)symbolComboBox.SelectedItem;

            Ticker = Tickers.FirstOrDefault(x => x.Name == name);

            if (Ticker != null)
            {
                // MinDate and MaxDate are set before Value because a DateTimePicker rejects a
                // value outside its range. Both pickers start one day after the ticker's first
                // date.
                startDateBox.MinDate = Ticker.MinDate + TimeSpan.FromDays(1);
                startDateBox.MaxDate = Ticker.MaxDate;
                startDateBox.Value = Ticker.MinDate + TimeSpan.FromDays(1);

                endDateBox.MinDate = Ticker.MinDate + TimeSpan.FromDays(1);
                endDateBox.MaxDate = Ticker.MaxDate;
                endDateBox.Value = Ticker.MaxDate;

                // Dropping both caches makes the next access build a backtester and expert list
                // for the new ticker.
                _backtester = null;
                _experts = null;
            }
        }

        private void OnExpertProperties(object sender, EventArgs e)
        {
            var expert = Expert;

            if (expert == null)
            {
                Win.ErrorDialog("No expert selected");
                return;
            }

            using (var f = new PropertiesForm { Translate = false })
            {
                f.Text = Format.R("{0} Properties".Translate(), new[] { expert.Name });
                f.Object = expert;

                if (f.ShowDialog() != DialogResult.OK)
                {
                    return;
                }

                // The settings are stored both on the expert and by path, so an expert list
                // rebuilt later keeps them. GetWrapper is then called again on the backtester's
                // chart, and its result is discarded.
                ExpertSettings = ObjectProperties.Serialize(expert);
                expert.Settings = ExpertSettings;

                expert.Reload();

                if (expert is Expert_MQL mql)
                {
                    ExpertSettingsByPath[mql.FilePath] = ExpertSettings;
                    mql.GetWrapper(Backtester.Chart);
                }
            }
        }

        /// <summary>
        /// Runs on every uiTimer tick. Start and Stop sit at the same location, so only one of them
        /// is shown at a time. Reading Backtester here creates one if none exists.
        /// </summary>
        private void UpdateUI(object sender, EventArgs e)
        {
            if (Backtester.IsActive)
            {
                progressBar.Visible = true;
                progressBar.Value = Backtester.Progress;
                startButton.Visible = false;
                stopButton.Visible = true;
            }
            else
            {
                progressBar.Visible = false;
                startButton.Visible = true;
                stopButton.Visible = false;
            }

            BalanceChart.Invalidate(true);
        }

        private Backtester _backtester;

        /// <summary>
        /// The backtester takes the Expert, Simulation, Ticker and Timeframe that are current when
        /// it is created. Setting _backtester to null is the only way to make it pick up a new
        /// selection.
        /// </summary>
        private Backtester Backtester
        {
            get
            {
                return _backtester = _backtester ?? new Backtester()
                {
                    Experts = new Expert[] { Expert },
                    Simulation = Simulation,
                    Ticker = Ticker,
                    Timeframe = Timeframe,
                };
            }
        }

        /// <summary>
        /// Moves the simulation clock to the start date and reloads the expert before building a
        /// fresh backtester. Start and end dates are assigned before IsActive is set to true.
        /// </summary>
        private void OnStartBacktesting(object sender, EventArgs e)
        {
            if (Ticker == null)
            {
                Win.ErrorDialog("No symbol selected");
                return;
            }

            if (Expert == null)
            {
                Win.ErrorDialog("No expert selected");
                return;
            }

            // Opens the ticker's bar chart and switches it to the selected timeframe.
            Ticker.ShowBarChart(true, true, true).Timeframe = Timeframe;

            Simulation.DateTime = startDateBox.Value;
            Simulation.Account.MinStopDistance = 20;

            Expert.Reload();

            _backtester = null;

            Backtester.StartDate = startDateBox.Value;
            Backtester.EndDate = endDateBox.Value;

            Backtester.IsActive = true;
        }

        /// <summary>
        /// stopButton is also the form's CancelButton, so pressing Escape runs this handler as
        /// well.
        /// </summary>
        private void OnStopBacktesting(object sender, EventArgs e)
        {
            Backtester.IsActive = false;
        }

        /// <summary>
        /// Goes through the getter, so a backtester is created and then disposed even if none was
        /// ever started.
        /// </summary>
        private void BacktestingForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            Backtester.Dispose();
        }

        /// <summary>
        /// Both caches are dropped only while a ticker is selected; otherwise the new timeframe
        /// takes effect when a backtester is next built.
        /// </summary>
        private void OnTimeframeChanged(object sender, EventArgs e)
        {
            var t = (string)timeframeComboBox.SelectedItem;

            Timeframe = Timeframe.Get(t);

            if (Ticker != null)
            {
                _backtester = null;
                _experts = null;
            }
        }
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        ///  Required method for Designer support - do not modify
        ///  the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(BacktestingForm));
            this.stopButton = new System.Windows.Forms.Button();
            this.startButton = new System.Windows.Forms.Button();
            this.expertComboBox = new MetroFramework.Controls.MetroComboBox();
            this.expertLabel = new System.Windows.Forms.Label();
            this.expertPropertiesButton = new System.Windows.Forms.Button();
            this.chartLabel = new System.Windows.Forms.Label();
            this.symbolComboBox = new MetroFramework.Controls.MetroComboBox();
            this.startDateBox = new System.Windows.Forms.DateTimePicker();
            this.label2 = new System.Windows.Forms.Label();
            this.endDateBox = new System.Windows.Forms.DateTimePicker();
            this.chartPanel = new System.Windows.Forms.Panel();
            this.reportsButton = new System.Windows.Forms.Button();
            this.loadButton = new System.Windows.Forms.Button();
            this.progressBar = new System.Windows.Forms.ProgressBar();
            this.uiTimer = new System.Windows.Forms.Timer(this.components);
            this.timeframeComboBox = new MetroFramework.Controls.MetroComboBox();
            this.SuspendLayout();
            // 
            // stopButton
            // 
            this.stopButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.stopButton.FlatStyle = FlatStyle.Flat;
            this.stopButton.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.stopButton.ForeColor = System.Drawing.Color.Black;
            this.stopButton.Location = new System.Drawing.Point(1060, 293);
            this.stopButton.Margin = new System.Windows.Forms.Padding(6, 6, 6, 6);
            this.stopButton.Name = "stopButton";
            this.stopButton.Size = new System.Drawing.Size(200, 50);
            this.stopButton.TabIndex = 0;
            this.stopButton.Tag = "Button.Stop";
            this.stopButton.Text = "Stop";
            this.stopButton.UseVisualStyleBackColor = false;
            this.stopButton.Visible = false;
            this.stopButton.Click += new System.EventHandler(this.OnStopBacktesting);
            // 
            // startButton
            // 
            this.startButton.FlatStyle = FlatStyle.Flat;
            this.startButton.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.startButton.ForeColor = System.Drawing.Color.Black;
            this.startButton.Location = new System.Drawing.Point(1060, 293);
            this.startButton.Margin = new System.Windows.Forms.Padding(6, 6, 6, 6);
            this.startButton.Name = "startButton";
            this.startButton.Size = new System.Drawing.Size(200, 50);
            this.startButton.TabIndex = 1;
            this.startButton.Tag = "Button.Start";
            this.startButton.Text = "Start";
            this.startButton.UseVisualStyleBackColor = false;
            this.startButton.Click += new System.EventHandler(this.OnStartBacktesting);
            // 
            // expertComboBox
            // 
            this.expertComboBox.FormattingEnabled = true;
            this.expertComboBox.ItemHeight = 41;
            this.expertComboBox.Items.AddRange(new object[] {
            "Buy Limit",
            "Sell Limit",
            "Buy Stop",
            "Sell Stop"});
            this.expertComboBox.Location = new System.Drawing.Point(196, 117);
            this.expertComboBox.Margin = new System.Windows.Forms.Padding(6, 6, 6, 6);
            this.expertComboBox.Name = "expertComboBox";
            this.expertComboBox.PromptText = "expert";
            this.expertComboBox.Size = new System.Drawing.Size(852, 47);
            this.expertComboBox.TabIndex = 3;
            this.expertComboBox.UseSelectable = true;
            // 
            // expertLabel
            // 
            this.expertLabel.AutoSize = true;
            this.expertLabel.Font = new System.Drawing.Font("Segoe UI", 10.125F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.expertLabel.Location = new System.Drawing.Point(44, 127);
            this.expertLabel.Name = "expertLabel";
            this.expertLabel.Size = new System.Drawing.Size(97, 37);
            this.expertLabel.TabIndex = 22;
            this.expertLabel.Tag = "Dialog.Backtesting.Expert.Label";
            this.expertLabel.Text = "Expert:";
            // 
            // expertPropertiesButton
            // 
            this.expertPropertiesButton.FlatStyle = FlatStyle.Flat;
            this.expertPropertiesButton.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.expertPropertiesButton.ForeColor = System.Drawing.Color.Black;
            this.expertPropertiesButton.Location = new System.Drawing.Point(1060, 117);
            this.expertPropertiesButton.Margin = new System.Windows.Forms.Padding(6, 6, 6, 6);
            this.expertPropertiesButton.Name = "expertPropertiesButton";
            this.expertPropertiesButton.Size = new System.Drawing.Size(200, 47);
            this.expertPropertiesButton.TabIndex = 4;
            this.expertPropertiesButton.Tag = "Button.Properties";
            this.expertPropertiesButton.Text = "Properties";
            this.expertPropertiesButton.UseVisualStyleBackColor = false;
            this.expertPropertiesButton.Click += new System.EventHandler(this.OnExpertProperties);
            // 
            // chartLabel
            // 
            this.chartLabel.AutoSize = true;
            this.chartLabel.Font = new System.Drawing.Font("Segoe UI", 10.125F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.chartLabel.Location = new System.Drawing.Point(44, 186);
            this.chartLabel.Name = "chartLabel";
            this.chartLabel.Size = new System.Drawing.Size(87, 37);
            this.chartLabel.TabIndex = 25;
            this.chartLabel.Tag = "Dialog.Backtesting.Expert.Chart";
            this.chartLabel.Text = "Chart:";
            // 
            // symbolComboBox
            // 
            this.symbolComboBox.FormattingEnabled = true;
            this.symbolComboBox.ItemHeight = 41;
            this.symbolComboBox.Items.AddRange(new object[] {
            "Buy Limit",
            "Sell Limit",
            "Buy Stop",
            "Sell Stop"});
            this.symbolComboBox.Location = new System.Drawing.Point(196, 176);
            this.symbolComboBox.Margin = new System.Windows.Forms.Padding(6, 6, 6, 6);
            this.symbolComboBox.Name = "symbolComboBox";
            this.symbolComboBox.PromptText = "symbol";
            this.symbolComboBox.Size = new System.Drawing.Size(419, 47);
            this.symbolComboBox.TabIndex = 5;
            this.symbolComboBox.UseSelectable = true;
            this.symbolComboBox.SelectedIndexChanged += new System.EventHandler(this.OnSymbolSelected);
            // 
            // startDateBox
            // 
            this.startDateBox.CustomFormat = "  yyyy-MM-dd HH:mm:ss";
            this.startDateBox.Font = new System.Drawing.Font("Segoe UI", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.startDateBox.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
            this.startDateBox.Location = new System.Drawing.Point(196, 235);
            this.startDateBox.Margin = new System.Windows.Forms.Padding(6, 6, 6, 6);
            this.startDateBox.Name = "startDateBox";
            this.startDateBox.Size = new System.Drawing.Size(419, 47);
            this.startDateBox.TabIndex = 6;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Font = new System.Drawing.Font("Segoe UI", 10.125F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.label2.Location = new System.Drawing.Point(43, 245);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(98, 37);
            this.label2.TabIndex = 29;
            this.label2.Tag = "Dialog.Backtesting.Expert.Range";
            this.label2.Text = "Range:";
            // 
            // endDateBox
            // 
            this.endDateBox.CustomFormat = "  yyyy-MM-dd  HH:mm:ss";
            this.endDateBox.Font = new System.Drawing.Font("Segoe UI", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.endDateBox.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
            this.endDateBox.Location = new System.Drawing.Point(629, 235);
            this.endDateBox.Margin = new System.Windows.Forms.Padding(6, 6, 6, 6);
            this.endDateBox.Name = "endDateBox";
            this.endDateBox.Size = new System.Drawing.Size(419, 47);
            this.endDateBox.TabIndex = 7;
            // 
            // chartPanel
            // 
            this.chartPanel.Location = new System.Drawing.Point(196, 361);
            this.chartPanel.Name = "chartPanel";
            this.chartPanel.Size = new System.Drawing.Size(852, 474);
            this.chartPanel.TabIndex = 31;
            // 
            // reportsButton
            // 
            this.reportsButton.FlatStyle = FlatStyle.Flat;
            this.reportsButton.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.reportsButton.ForeColor = System.Drawing.Color.Black;
            this.reportsButton.Location = new System.Drawing.Point(1060, 785);
            this.reportsButton.Margin = new System.Windows.Forms.Padding(6, 6, 6, 6);
            this.reportsButton.Name = "reportsButton";
            this.reportsButton.Size = new System.Drawing.Size(200, 50);
            this.reportsButton.TabIndex = 2;
            this.reportsButton.Tag = "Button.Reports";
            this.reportsButton.Text = "Reports";
            this.reportsButton.UseVisualStyleBackColor = false;
            this.reportsButton.Visible = false;
            // 
            // loadButton
            // 
            this.loadButton.FlatStyle = FlatStyle.Flat;
            this.loadButton.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.loadButton.ForeColor = System.Drawing.Color.Black;
            this.loadButton.Location = new System.Drawing.Point(1060, 723);
            this.loadButton.Margin = new System.Windows.Forms.Padding(6, 6, 6, 6);
            this.loadButton.Name = "loadButton";
            this.loadButton.Size = new System.Drawing.Size(200, 50);
            this.loadButton.TabIndex = 1;
            this.loadButton.Tag = "Button.Load";
            this.loadButton.Text = "Load";
            this.loadButton.UseVisualStyleBackColor = false;
            this.loadButton.Visible = false;
            // 
            // progressBar
            // 
            this.progressBar.Location = new System.Drawing.Point(196, 293);
            this.progressBar.Name = "progressBar";
            this.progressBar.Size = new System.Drawing.Size(852, 50);
            this.progressBar.TabIndex = 34;
            this.progressBar.Value = 70;
            this.progressBar.Visible = false;
            // 
            // uiTimer
            // 
            this.uiTimer.Enabled = true;
            this.uiTimer.Tick += new System.EventHandler(this.UpdateUI);
            // 
            // timeframeComboBox
            // 
            this.timeframeComboBox.FormattingEnabled = true;
            this.timeframeComboBox.ItemHeight = 41;
            this.timeframeComboBox.Items.AddRange(new object[] {
            "Buy Limit",
            "Sell Limit",
            "Buy Stop",
            "Sell Stop"});
            this.timeframeComboBox.Location = new System.Drawing.Point(629, 176);
            this.timeframeComboBox.Margin = new System.Windows.Forms.Padding(6, 6, 6, 6);
            this.timeframeComboBox.Name = "timeframeComboBox";
            this.timeframeComboBox.PromptText = "symbol";
            this.timeframeComboBox.Size = new System.Drawing.Size(419, 47);
            this.timeframeComboBox.TabIndex = 35;
            this.timeframeComboBox.UseSelectable = true;
            this.timeframeComboBox.SelectedIndexChanged += new System.EventHandler(this.OnTimeframeChanged);
            // 
            // BacktestingForm
            // 
            this.AcceptButton = this.startButton;
            this.AutoScaleDimensions = new System.Drawing.SizeF(192F, 192F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.CancelButton = this.stopButton;
            this.ClientSize = new System.Drawing.Size(1316, 906);
            this.Controls.Add(this.timeframeComboBox);
            this.Controls.Add(this.progressBar);
            this.Controls.Add(this.loadButton);
            this.Controls.Add(this.reportsButton);
            this.Controls.Add(this.chartPanel);
            this.Controls.Add(this.endDateBox);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.startDateBox);
            this.Controls.Add(this.chartLabel);
            this.Controls.Add(this.symbolComboBox);
            this.Controls.Add(this.expertPropertiesButton);
            this.Controls.Add(this.expertLabel);
            this.Controls.Add(this.expertComboBox);
            this.Controls.Add(this.stopButton);
            this.Controls.Add(this.startButton);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Margin = new System.Windows.Forms.Padding(6, 6, 6, 6);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "BacktestingForm";
            this.Padding = new System.Windows.Forms.Padding(40, 120, 40, 40);
            this.Resizable = false;
            this.ShadowType = MetroFramework.Forms.MetroFormShadowType.None;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Backtesting";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.BacktestingForm_FormClosing);
            this.Load += new System.EventHandler(this.OnLoad);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private Button stopButton;
        private Button startButton;
        private MetroFramework.Controls.MetroComboBox expertComboBox;
        private Label expertLabel;
        private Button expertPropertiesButton;
        private Label chartLabel;
        private MetroFramework.Controls.MetroComboBox symbolComboBox;
        private DateTimePicker startDateBox;
        private Label label2;
        private DateTimePicker endDateBox;
        private Panel chartPanel;
        private Button reportsButton;
        private Button loadButton;
        private ProgressBar progressBar;
        private System.ComponentModel.IContainer components;
        /// <summary>
        /// Enabled from construction with the default interval, and it drives UpdateUI.
        /// </summary>
        private Timer uiTimer;
        /// <summary>
        /// Created in OnLoad rather than by the designer, so it is null until the form has loaded.
        /// </summary>
        private ChartControl BalanceChart;
        private MetroFramework.Controls.MetroComboBox timeframeComboBox;
    }
}
