using System;
using EvlaLia.Data.Quotes.Downloaders;

namespace EvlaLia.Windows.Data
{
    /// <summary>
    /// Follows the standard .NET event pattern of a sender plus an arguments object.
    /// </summary>
    public delegate void DownloadedEventHandler(Object sender, DownloadedEventArgs e);

    /// <summary>
    /// Follows the standard .NET event pattern of a sender plus an arguments object.
    /// </summary>
    public delegate void ProgressChangedEventHandler(Object sender, ProgressChangedEventArgs e);
}
