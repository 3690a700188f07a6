using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;

namespace EvlaLia.Windows.Common
{
  public class SingleInstance : IDisposable
  {
    /// <summary>
    /// On Windows the name is system-wide, so every copy of the tool opens the same mutex.
    /// </summary>
    private readonly Mutex Mutex = new Mutex(true, "EvlaLia.SingleInstance");
    public readonly bool AlreadyRunning;
    /// <summary>
    /// Mono keeps a named mutex to its own process. A lock on a file in the user's folder is seen
    /// by every process of that user and goes with the process that holds it.
    /// </summary>
    private readonly FileStream LockFile;

    [DllImport("user32")]
    private static extern bool PostMessage(IntPtr hwnd, int msg, IntPtr wparam, IntPtr lparam);
    [DllImport("user32")]
    private static extern int RegisterWindowMessage(string message);
    /// <summary>
    /// Every process gets the same message id for the same string. Only Windows has window
    /// messages between processes; elsewhere the running copy is not woken.
    /// </summary>
    public static int ActivateMessage = Win.IsWindows ? RegisterWindowMessage("WM_ACTIVATEINSTANCE") : -1;

    public SingleInstance()
    {
      if (Win.IsMono)
        try
        {
          LockFile = new FileStream(Settings.DynamicDataFolder.CombinePath("SingleInstance.lock"), FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.ReadWrite);
          LockFile.Lock(0, 1);
        }
        catch (IOException)
        {
          AlreadyRunning = true;
        }

      if (!Mutex.WaitOne(TimeSpan.Zero, true))
      {
        AlreadyRunning = true;
        // 0xffff broadcasts to all top-level windows, including the running copy.
        if (Win.IsWindows)
          PostMessage((IntPtr)0xffff, ActivateMessage, IntPtr.Zero, IntPtr.Zero);
      }
    }

    public void Dispose()
    {
      // Only the copy that owns the mutex releases it.
      if (!AlreadyRunning) Mutex.ReleaseMutex();
      LockFile?.Dispose();
    }
  }
}
