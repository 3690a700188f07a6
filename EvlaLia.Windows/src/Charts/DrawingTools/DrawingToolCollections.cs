/*
 * Hands out one DrawingToolCollection per simulation and ticker, building each on first request
 * and then caching it. A static map holds one DrawingToolCollections per simulation, and each of
 * those maps tickers to collections. When a simulation raises FlushRequired, the whole static map
 * is cleared for every simulation. The next Get then builds new collections, which reload their
 * tools from stored data.
 */
using System;
using System.Collections.Generic;
using EvlaLia.Data.Simulations;

namespace EvlaLia.Windows.Charts.DrawingTools
{
    public class DrawingToolCollections
    {
        /// <summary>
        /// Shared by all instances and guarded by locking on the dictionary itself.
        /// </summary>
        private static readonly Dictionary<Simulation, DrawingToolCollections> DrawingToolsCollections = new Dictionary<Simulation, DrawingToolCollections>();
        private readonly Simulation Simulation;
        private readonly Dictionary<string, DrawingToolCollection> Ticker2Tools = new Dictionary<string, DrawingToolCollection>();

        public DrawingToolCollections(Simulation simulation)
        {
            this.Simulation = simulation;
            // Subscribing here ties a flush of this simulation to clearing the static cache.
            simulation.FlushRequired += new EventHandler(this.OnFlush);
        }

        public DrawingToolCollection this[string ticker]
        {
            get
            {
                lock (this.Ticker2Tools)
                {
                    DrawingToolCollection drawingToolCollection;
                    // A missing ticker gets a new collection that has not loaded yet; it is stored
                    // so that later requests return the same object.
                    if (!this.Ticker2Tools.TryGetValue(ticker, out drawingToolCollection))
                        drawingToolCollection = this.Ticker2Tools[ticker] = new DrawingToolCollection(this.Simulation, ticker);
                    return drawingToolCollection;
                }
            }
        }

        /// <summary>
        /// Only the per-simulation lookup runs under the static lock; the ticker lookup then takes
        /// the lock of that simulation's own map.
        /// </summary>
        public static DrawingToolCollection Get(Simulation simulation, string ticker)
        {
            DrawingToolCollections drawingToolsCollections;
            lock (DrawingToolsCollections)
            {
                if (!DrawingToolsCollections.TryGetValue(simulation, out drawingToolsCollections))
                    drawingToolsCollections = DrawingToolsCollections[simulation] = new DrawingToolCollections(simulation);
            }
            return drawingToolsCollections[ticker];
        }

        private void OnFlush(object sender, EventArgs eventArgs)
        {
            lock (DrawingToolsCollections)
                DrawingToolsCollections.Clear();
        }
    }
}
