/*
 * Helper members of the main form that turn simulation mode types into display names and icons,
 * and move the simulation's clock when the replay track bar moves. Names and icons both key on the
 * name the mode factory returns for a type.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using EvlaLia.Data.Quotes.Cache;
using EvlaLia.Data.Simulations;
using EvlaLia.Data.Simulations.Modes;
using EvlaLia.Data.Wrappers.MQL;
using static EvlaLia.Extentions;
using EvlaLia.Windows.Common;
using EvlaLia.Windows.Controls;
using MetroFramework.Controls;
using MetroFramework.Forms;
using WeifenLuo.WinFormsUI.Docking;

namespace EvlaLia.Windows.Forms
{ 
	public partial class MainForm : MetroForm, IFormClosing
	{
        private string GetModeName(Type type)
        {
            // If the factory returns Replay, that name is passed to Translate together with the
            // key SimulationMode.Replay.
            return SimulationMode.Factory.GetName(type).Translate("SimulationMode." + SimulationMode.Factory.GetName(type));
        }
        private Image GetModeIcon(Type type)
        {
            switch (SimulationMode.Factory.GetName(type))
            {
                case "Simulation":
                    return Program.Icons["SimulationMode"];
                    
                case "Replay":
                    return Program.Icons["ReplayMode"];
                // Any name other than the two handled ones gets the gray delete icon.
                default:
                    return Program.Icons["DeleteGray"];
            }
        }
        private void OnReplayTrackBarChanged(object sender, EventArgs e)
        {
            if (Simulation == null) return;
            if (MinuteCalculator != null)
            {
                // The track bar value is used as a minute index. Without a calculator, the change
                // is ignored.
                Simulation.DateTime = MinuteCalculator.GetMinuteByIndex(this.replayTrackBar.TrackBar.Value);
            }
        }

        public MetroProgressBar ProgressBar
        {
            get { return progressBar; }
        }

        public double DPI
        {
            get
            {
                using (Graphics g = this.CreateGraphics())
                {
                    // Each read creates and disposes a Graphics and returns the larger axis DPI.
                    return Math.Max(g.DpiX, g.DpiY);
                }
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
    }
}
