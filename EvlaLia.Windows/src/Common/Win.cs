using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Forms;

namespace EvlaLia.Windows.Common
{
  /// <summary>
  /// Message boxes, file dialogs and the few Windows calls the program makes. Where a Windows call
  /// does not exist (Mono), the same work is done with managed WinForms/.NET APIs.
  /// </summary>
  public static class Win
  {
    public static readonly bool IsWindows = Environment.OSVersion.Platform == PlatformID.Win32NT;

    /// <summary>
    /// Mono's WinForms, on any system, where some of its behaviour differs from .NET's.
    /// </summary>
    public static readonly bool IsMono = Type.GetType("Mono.Runtime") != null;

    #region Dialogs

    /// <summary>
    /// The caption defaults to "Error"; the owner, when given, centres the box on it.
    /// </summary>
    public static void ErrorDialog(this string text, string caption = null, IWin32Window owner = null)
    {
      Show(owner, text, caption ?? "Error".Translate(), MessageBoxButtons.OK, MessageBoxIcon.Error);
    }

    public static void InfoDialog(string text, string caption = null, IWin32Window owner = null)
    {
      Show(owner, text, caption ?? "Information".Translate(), MessageBoxButtons.OK, MessageBoxIcon.Information);
    }

    public static void WarningDialog(this string text, string caption = null, IWin32Window owner = null)
    {
      Show(owner, text, caption ?? "Warning".Translate(), MessageBoxButtons.OK, MessageBoxIcon.Warning);
    }

    /// <summary>
    /// True only when the user answers OK.
    /// </summary>
    public static bool ConfirmDialog(string text, string caption = null, IWin32Window owner = null)
    {
      return Show(owner, text, caption ?? "Confirm".Translate(), MessageBoxButtons.OKCancel, MessageBoxIcon.Question) == DialogResult.OK;
    }

    public static DialogResult YesNoCancelDialog(string text, string caption = null, IWin32Window owner = null)
    {
      return Show(owner, text, caption ?? "Confirm".Translate(), MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);
    }

    static DialogResult Show(IWin32Window owner, string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
    {
      return owner == null
        ? MessageBox.Show(text ?? "", caption, buttons, icon)
        : MessageBox.Show(owner, text ?? "", caption, buttons, icon);
    }

    /// <summary>
    /// Returns the chosen path, or null when the dialog is cancelled. It starts in the folder, when given.
    /// </summary>
    public static string OpenFileDialog(string title, string defaultExtention, string filter, string folder = null)
    {
      using (var dialog = new OpenFileDialog { Title = title, DefaultExt = defaultExtention, Filter = filter, InitialDirectory = folder })
        return dialog.ShowDialog() == DialogResult.OK ? dialog.FileName : null;
    }

    /// <summary>
    /// Returns the chosen path, or null when the dialog is cancelled. It starts in the folder, when given.
    /// </summary>
    public static string SaveFileDialog(string title, string fileName, string defaultExtention, string filter, string folder = null)
    {
      using (var dialog = new SaveFileDialog { Title = title, FileName = fileName, DefaultExt = defaultExtention, Filter = filter, InitialDirectory = folder })
        return dialog.ShowDialog() == DialogResult.OK ? dialog.FileName : null;
    }

    #endregion

    public static void OpenBrowser(string url)
    {
      // No browser must not stop the program.
      try
      {
        if (IsWindows)
          Process.Start(url);
        else
          // Quoted, so a path with spaces stays one argument.
          Process.Start("xdg-open", "\"" + url + "\"");
      }
      catch { }
    }

    [DllImport("user32.dll")]
    static extern IntPtr LoadCursorFromFile(string path);

    public static Cursor LoadCustomCursor(string path)
    {
      if (IsWindows)
      {
        var handle = LoadCursorFromFile(path);
        if (handle != IntPtr.Zero)
          return new Cursor(handle);
      }

      using (var stream = File.OpenRead(path))
        return new Cursor(stream);
    }

    [DllImport("user32.dll")]
    static extern bool SetProcessDPIAware();

    /// <summary>
    /// Only Windows scales windows of programs that don't declare themselves DPI aware.
    /// </summary>
    public static void SetDPIAware()
    {
      if (IsWindows && Environment.OSVersion.Version.Major >= 6)
        SetProcessDPIAware();
    }

    /// <summary>
    /// The same for every start on this computer: a hash of the machine name and the network
    /// adapters' addresses.
    /// </summary>
    public static string ComputerID
    {
      get
      {
        var addresses = NetworkInterface.GetAllNetworkInterfaces()
          .Where(x => x.NetworkInterfaceType != NetworkInterfaceType.Loopback)
          .Select(x => x.GetPhysicalAddress().ToString())
          .Where(x => x.HasValue())
          .OrderBy(x => x);

        using (var md5 = MD5.Create())
          return string.Concat(md5.ComputeHash(Encoding.UTF8.GetBytes(Environment.MachineName + "|" + string.Join("|", addresses))).Select(x => x.ToString("x2")));
      }
    }

    [DllImport("user32.dll")]
    static extern IntPtr WindowFromPoint(System.Drawing.Point point);

    [DllImport("user32.dll")]
    static extern IntPtr SendMessage(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam);

    /// <summary>
    /// Sends the mouse wheel to the control under the pointer instead of the focused one.
    /// </summary>
    public class MouseWheelMessageFilter : IMessageFilter
    {
      const int WM_MOUSEWHEEL = 0x20a;

      public bool PreFilterMessage(ref Message m)
      {
        // Mono's X11 driver already sends the wheel to the window under the pointer.
        if (m.Msg != WM_MOUSEWHEEL || !IsWindows)
          return false;

        var hWnd = WindowFromPoint(Cursor.Position);
        if (hWnd == IntPtr.Zero || hWnd == m.HWnd || Control.FromHandle(hWnd) == null)
          return false;
        SendMessage(hWnd, m.Msg, m.WParam, m.LParam);
        return true;
      }
    }
  }
}
