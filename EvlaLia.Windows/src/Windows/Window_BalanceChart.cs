/*
 * Shows a balance chart for the current simulation in a window. The constructor puts one
 * balance-type chart inside a multi-chart control that fills the tool strip container's content
 * panel. The Simulation and Ticker properties pass their values through to that multi-chart. Data,
 * simulation and resize notifications only invalidate the control so it redraws, and mouse wheel
 * events go to Program.SDI along with the current ticker.
 */
using EvlaLia.Data;
using EvlaLia.Data.Quotes;
using EvlaLia.Data.Quotes.Timeframes;
using EvlaLia.Data.Simulations;
using EvlaLia.Windows.Charts;
using EvlaLia.Windows.Charts.Types;
using EvlaLia.Windows.Forms;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace EvlaLia.Windows.Windows
{
    [Window("BalanceChart")]
    public class Window_BalanceChart : Window
    {
        private IContainer components;
        private ToolStripContainer toolStripContainer;

        public Window_BalanceChart()
        {
            InitializeComponent();
            // When the program isn't running, the constructor returns before creating the chart,
            // so the readonly Chart field stays null; UpdateChart checks for null for this reason.
            if (!Program.IsRunning)
                return;
            Extentions.SetStyle(toolStripContainer);
            MouseWheel += OnMouseWheel;
            if (!Program.IsRunning)
                return;
            Chart = new ChartControl(new MultiChart
            {
                Rect = ClientRectangle,
                Timeframe = Timeframe.Get("T1")
            })
            {
                Dock = DockStyle.Fill,
            };
            
            Chart.Add(new Chart
            {
                Type = new ChartType_Balance(),
                Rect = ClientRectangle
            });
            Chart.MultiChart.Settings.HorizontalZoom = 5;
            toolStripContainer.ContentPanel.Controls.Add(Chart);
        }

        private readonly ChartControl Chart;

        public override Simulation Simulation
        {
            get => Chart.MultiChart.Simulation;
            set => Chart.MultiChart.Simulation = value;
        }

        void UpdateChart()
        {
            if (Chart != null)
                Chart.Invalidate();
        }

        Ticker _ticker;
        public override Ticker Ticker
        {
            get => _ticker;
            set
            {
                // Setting the same ticker again returns early, so the title isn't reset and no
                // redraw happens. A null ticker is stored and still triggers the retitle and
                // redraw, but the multi-chart keeps its previous ticker.
                if (_ticker == value)
                    return;
                _ticker = value;
                if(value!=null)
                Chart.MultiChart.Ticker = value;

                Text = "Balance".Translate();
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
            // The wheel event is passed on with the current modifier keys and ticker, so scrolling
            // is handled outside this window.
            Program.SDI.OnMouseWheel(e, ModifierKeys, Ticker, null);
        }

        private void Window_Chart_Resize(object sender, EventArgs e)
        {
            UpdateChart();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(Window_BalanceChart));
            toolStripContainer = new ToolStripContainer();
            toolStripContainer.SuspendLayout();
            SuspendLayout();
            // 
            // toolStripContainer
            // 
            toolStripContainer.ContentPanel.Size = new Size(751, 426);
            toolStripContainer.Dock = DockStyle.Fill;
            toolStripContainer.Location = new Point(0, 0);
            toolStripContainer.Name = "toolStripContainer";
            toolStripContainer.Size = new Size(751, 451);
            toolStripContainer.TabIndex = 0;
            toolStripContainer.Text = "toolStripContainer1";
            // 
            // Window_BalanceChart
            // 
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            BackColor = Color.Black;
            ClientSize = new Size(751, 451);
            Controls.Add(toolStripContainer);
            ForeColor = Color.White;
            Icon = (Icon)resources.GetObject("$this.Icon");
            Name = "Window_BalanceChart";
            Text = " ";
            Resize += Window_Chart_Resize;
            toolStripContainer.ResumeLayout(false);
            toolStripContainer.PerformLayout();
            ResumeLayout(false);
        }
    }
}
