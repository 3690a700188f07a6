/*
 * Shows a tick chart for one ticker. The constructor wraps a MultiChart on the T1 timeframe in a
 * ChartControl, adds a single ticks chart and sets horizontal zoom to 5. Simulation reads and
 * writes the MultiChart's simulation directly. Ticker changes, dataset updates, simulation updates
 * and resizes all repaint through UpdateChart.
 */
using System;
using System.Windows.Forms;
using EvlaLia.Windows.Charts;
using EvlaLia.Data.Quotes;
using EvlaLia.Data.Quotes.Timeframes;
using EvlaLia.Data.Simulations;
using EvlaLia.Windows.Charts.Types;
using EvlaLia.Windows.Common;

namespace EvlaLia.Windows.Windows
{
    [Window("TickChart")]
    public partial class Window_TickChart : Window
    {
        /// <summary>
        /// Stays null when Program.IsRunning is false; UpdateChart checks for that.
        /// </summary>
        readonly ChartControl Chart;

        private Ticker _ticker;

        public Window_TickChart()
        {
            InitializeComponent();

            if (!Program.IsRunning) return;

            this.toolStripContainer.SetStyle();

            this.MouseWheel += OnMouseWheel;

            if (!Program.IsRunning) return;

            Chart = new ChartControl(new MultiChart
            {
                Rect = this.ClientRectangle,
                Timeframe = Timeframe.Get("T1"),
            })
            {
                Dock = DockStyle.Fill
            };

            Chart.Add(new Chart
            {
                Type = new ChartType_Ticks(),
                Rect = this.ClientRectangle,
            });

            Chart.MultiChart.Settings.HorizontalZoom = 5;

            this.toolStripContainer.ContentPanel.Controls.Add(Chart);
        }

        public override Simulation Simulation
        {
            get
            {
                // The window keeps no simulation of its own; the chart's MultiChart holds it.
                return Chart.MultiChart.Simulation;
            }
            set
            {
                Chart.MultiChart.Simulation = value;
            }
        }

        private void UpdateChart()
        {
            if (Chart != null)
            {
                Chart.Invalidate();
            }
        }

        public override Ticker Ticker
        {
            get
            {
                return _ticker;
            }
            set
            {
                // Assigning the same ticker does nothing. Null clears the field but leaves the
                // chart's ticker and the window title as they were.
                if (_ticker == value) return;
                _ticker = value;
                if (value != null)
                {
                    Chart.MultiChart.Ticker = value;
                    this.Text = value.ToString();
                }
                UpdateChart();
            }
        }

        public override void OnDataSetsUpdated()
        {
            UpdateChart();
        }

        public override void OnSimulationUpdated()
        {
            UpdateChart();
        }

        private void OnMouseWheel(object sender, MouseEventArgs e)
        {
            Program.SDI.OnMouseWheel(e, ModifierKeys, this.Ticker, null);
        }

        private void Window_Chart_Resize(object sender, EventArgs e)
        {
            // Repaints so the docked chart follows the new size.
            UpdateChart();
        }
    }
}
