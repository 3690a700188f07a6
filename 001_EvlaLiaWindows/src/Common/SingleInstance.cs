using System;
using System.Runtime.InteropServices;
using System.Threading;

namespace EvlaLia.Windows.Common
{
  public class SingleInstance : IDisposable
  {
    /// <summary>
    /// The name is system-wide, so every copy of the tool opens the same mutex.
    /// </summary>
    private readonly Mutex Mutex = new Mutex(true, "EvlaLia.SingleInstance");
    public readonly bool AlreadyRunning;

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
    }
  }
}
