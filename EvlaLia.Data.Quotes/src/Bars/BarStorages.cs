using EvlaLia.Collections;
using EvlaLia.Data.Quotes.Timeframes;
using EvlaLia.Threads;
using System;
using System.Collections.Generic;

namespace EvlaLia.Data.Quotes.Bars
{
    /// <summary>
    /// Files of timeframes to a ticker.
    /// </summary>
    public class BarStorages : IDisposable
    {
        /// <summary>
        /// One BarFile is kept for each timeframe and time shift, keyed by file name.
        /// </summary>
        public readonly Ticker Ticker;
        readonly Dictionary<string, ProgressEnumerator> GeneratorsProgress = new Dictionary<string, ProgressEnumerator>();
        readonly Dictionary<string, BarFile> Storages = new Dictionary<string, BarFile>();
        public BarStorages(Ticker ticker)
        {
            Ticker = ticker;
        }
        /// <summary>
        /// The method creates and returns a storage the same timeframe and the same time zone is been requested.
        /// </summary>
        /// <param name="timeframe"></param>
        /// <param name="converter"></param>
        /// <returns></returns>
        public virtual BarFile this[Timeframe timeframe, TimeZoneConverter converter]
        {
            get
            {
                lock (this)
                {
                    // The key is the timeframe name, plus "." and the hours when shifted, e.g.
                    // ".3" for 3 hours. GetProgress and Generate build the same key and must stay
                    // identical.
                    var fileName = converter.IsShifted ? timeframe.Name + "." + converter.ShiftHours : timeframe.Name;
                    if (fileName == null) return null;
                    if (!Storages.TryGetValue(fileName, out var file))
                    {
                        file = Storages[fileName] = new BarFile(Extentions.CombinePath(Ticker.Folder, fileName));
                        // The lambda captures this timeframe and converter, so background
                        // generation fills the same keyed file.
                        file.Generate = () => Generate(timeframe, converter);
                        file.TimeSpan2Diff = timeframe.TimeSpan2Diff;
                        file.Diff2TimeSpan = timeframe.Diff2TimeSpan;
                    }
                    return file;
                }
            }
        }
        /// <summary>
        /// The method closes all file instances.
        /// </summary>
        public void Dispose()
        {
            lock (this)
            {
                foreach (var storage in Storages.Values) storage.Dispose();
                Storages.Clear();
            }
        }
        /// <summary>
        /// A timeframe can generate a storage by the first calling. The method gets a progress enumerator if the timeframe is generating.
        /// </summary>
        /// <param name="timeframe"></param>
        /// <param name="converter"></param>
        /// <returns></returns>
        public ProgressEnumerator GetProgress(Timeframe timeframe, TimeZoneConverter converter)
        {
            var fileName = converter.IsShifted ? timeframe.Name + "." + converter.ShiftHours : timeframe.Name;
            // Returns null when no generation has registered progress for this key.
            return GeneratorsProgress.GetValue(fileName, null);
        }
        /// <summary>
        /// The method generates bar values if the storage doesn't exist. The best style to call the method is to call a file storage after this to call it.
        /// </summary>
        /// <param name="timeframe"></param>
        /// <param name="converter"></param>
        void Generate(Timeframe timeframe, TimeZoneConverter converter)
        {
            var fileName = converter.IsShifted ? timeframe.Name + "." + converter.ShiftHours : timeframe.Name;
            // The generator registers its progress enumerator under the file name, and
            // TimeframeGenerated raises Updated when the import finishes.
            this[timeframe, converter].Import(timeframe.Generate(Ticker, enumerator => GeneratorsProgress[fileName] = enumerator), TimeframeGenerated);
        }
        /// <summary>
        /// A notification method. Also the classes inherited form BarStorages have their own Updated events to precise notifications.
        /// </summary>
        public event EventHandler Updated;
        void TimeframeGenerated() => Updated?.Invoke(this, new EventArgs());
        /// <summary>
        /// flushes cached values of all opened file instances.
        /// </summary>
        public void Flush()
        {
            lock (this)
            {
                foreach (var storage in Storages.Values) storage.Flush();
                // Clearing the map means the next indexer access creates new BarFile instances.
                Storages.Clear();
            }
        }
    }
}
