using EvlaLia.Collections;
using EvlaLia.Misc;
using System;
using System.Collections.Generic;
using System.Linq;

namespace EvlaLia.Data.Quotes.Bars
{
    public class BarFile : BlockFile<Bar>
    {
        /// <summary>
        /// an action to generate bar values if the file doesn't exist. The method call doesn't block the thread.
        /// </summary>
        public Action Generate;
        /// <summary>
        /// a method to calc a amount of time by a difference of a serialized value.
        /// </summary>
        public Func<int, TimeSpan> Diff2TimeSpan = minutes => TimeSpan.FromMinutes(minutes);
        /// <summary>
        /// a method to calc a different of a serialized value by a time of time.
        /// </summary>
        public Func<TimeSpan, int> TimeSpan2Diff = timeSpan => (int)timeSpan.TotalMinutes;
        /// <summary>
        /// creates a instance of a file with bar values.
        /// </summary>
        /// <param name="path"></param>
        public BarFile(string path) : base(path)
        {
        }
        /// <summary>
        /// a method overrided to call from the internal methods of the class.
        /// </summary>
        /// <param name="writer"></param>
        /// <param name="item"></param>
        protected override void Serialize(Streams.Writers.Writer writer, Bar item)
        {
            item.Write(writer);
        }
        /// <summary>
        /// a method overrided to call from the internal methods of the class. the returned value should have an index assigned to call the method BarFile.From, BarFile.To, BarFile.Get or BarFile.Set later.
        /// </summary>
        /// <param name="reader"></param>
        /// <param name="index"></param>
        /// <returns></returns>
        protected override Bar Deserialize(Streams.Readers.Reader reader, int index)
        {
            var item = Bar.Read(reader);
            // The index records the bar's position so that From, To, Get and Set can find it
            // later.
            item.Index = index;
            return item;
        }
        public override byte[] Serialize(IEnumerable<Bar> items)
        {
            using (var writer = new Streams.Writers.MemoryWriter(65536))
            {
                Bar before = null;
                foreach (var item in items)
                {
                    // Only the first bar is written in full and each later one as a difference
                    // from its predecessor, so a block can only be read from its start, and
                    // reordering or dropping bars breaks the chain.
                    if (before == null) item.Write(writer);
                    else item.WriteDiff(writer, before, TimeSpan2Diff);
                    before = item;
                }
                return writer.ToArray();
            }
        }
        public override IEnumerable<Bar> Deserialize(byte[] data, int startIndex)
        {
            using (var reader = new Streams.Readers.MemoryReader(data))
            {
                var item = Bar.Read(reader);
                // Indexes run on from startIndex, e.g. 200 with three bars gives 200, 201, 202.
                item.Index = startIndex++;
                yield return item;
                while (!reader.End)
                {
                    item = item.ReadDiff(reader, Diff2TimeSpan);
                    item.Index = startIndex++;
                    yield return item;
                }
            }
        }
        /// <summary>
        /// Enumerates items starting at a specified timestamp value.
        /// </summary>
        /// <param name="to"></param>
        /// <returns></returns>
        public IEnumerable<Bar> From(DateTime to) => base.From(new Bar(to, 0, 0, 0, 0, 0));
        /// <summary>
        /// Enumerates items up to a specified timestamp value.
        /// </summary>
        /// <param name="to"></param>
        /// <returns></returns>
        public IEnumerable<Bar> To(DateTime to) => base.To(new Bar(to, 0, 0, 0, 0, 0));

        protected override bool LazyLoad()
        {
            // When the index file is missing and Generate is set, generation starts once in the
            // background and false means not loaded yet; without Generate the file counts as
            // loaded.
            if (!IndexFilePath.FileExists())
            {
                if (Generate != null)
                {
                    // The flag stops a second generation from starting while one runs; the error
                    // callback clears it so that a later call can retry.
                    if (IsImporting) return false;
                    IsImporting = true;
                    Threads.Background.Run(Generate, ex => IsImporting = false);
                    return false;
                }
            }
            return true;
        }

        public class BarEnumerator : ProgressEnumerator<Bar>
        {
            readonly BarFile File;
            public BarEnumerator(BarFile file)
            {
                File = file;
            }
            public override IEnumerator<Bar> GetEnumerator()
            {
                // Total is 100 while waiting, then the block count; Current counts finished
                // blocks. The wait polls every 100 ms until import ends; if the file then has no
                // bar, the enumeration ends empty.
                Total = 100;
                while (File.IsImporting) System.Threading.Thread.Sleep(100);
                while (!File.Any())
                {
                    while (File.IsImporting) System.Threading.Thread.Sleep(100);
                    if (!File.Any()) yield break;
                }
                Total = File.Blocks.Length;
                foreach (var items in File.Blocks)
                {
                    foreach (var item in items) yield return item;
                    // Each block is flushed once all its bars are yielded, before progress
                    // advances.
                    items.Flush();
                    Current++;
                }
            }
        }
    }
}
