/*
 * Progress and logging sink: two settable progress counters, a stream-progress hook, and a Log
 * method that takes any object.
 */
using System.IO;

#nullable enable

namespace EvlaLia.Threads {
    public interface IReport {
        long TotalProgress { get; set; }
        long CurrentProgress { get; set; }

        void ReportStreamProgress(Stream stream);
        void Log(object text);
    }
}
