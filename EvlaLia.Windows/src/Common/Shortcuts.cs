using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace EvlaLia.Windows.Common
{
  /// <summary>
  /// The keyboard shortcuts of every command the program offers. Commands are registered by ID;
  /// the keys the user assigned are kept in a file of "ID|Keys" lines.
  /// </summary>
  public class Shortcuts : IEnumerable<Shortcuts.Command>
  {
    public class Command
    {
      public string ID;
      public string Name;
      public Action Action;
    }

    readonly string FilePath;

    readonly Dictionary<string, Command> Commands = new Dictionary<string, Command>();

    readonly Dictionary<string, string> Keys = new Dictionary<string, string>();

    public Shortcuts(string filePath)
    {
      FilePath = filePath;
    }

    /// <summary>
    /// A command with the same ID replaces the older one, so the list can be refreshed freely.
    /// </summary>
    public void Add(Command command)
    {
      lock (Commands)
        Commands[command.ID] = command;
    }

    /// <summary>
    /// The commands of a drawing-tools button that may have shortcuts, under their own IDs. Every
    /// chart registers the same IDs, so a command runs on the active chart.
    /// </summary>
    public void Add(Controls.DrawingToolsButton button)
    {
      foreach (var command in button.Commands.Where(x => x.CanHaveShortcuts))
        Add(new Command { ID = command.ID, Name = "Drawing".Translate() + "/" + button.ID.Translate() + "/" + command.Title, Action = () => Forms.MainForm.Current.ActiveBarChart?.OnShortcut(command.ID) });
    }

    /// <summary>
    /// Every menu item with a string Tag becomes a command that clicks it. Keys set on the item
    /// in the designer, or the keys its shortcut text names, are its default shortcut.
    /// </summary>
    public void Add(MenuStrip menu)
    {
      foreach (var item in menu.Items.OfType<ToolStripMenuItem>())
        Add(item, "");
    }

    void Add(ToolStripMenuItem item, string path)
    {
      var name = path + item.Text.Replace("&", "");
      if (item.Tag is string id && item.DropDownItems.Count == 0)
      {
        Add(new Command { ID = id, Name = name, Action = item.PerformClick });
        var keys = item.ShortcutKeys != System.Windows.Forms.Keys.None ? ToString(item.ShortcutKeys) : item.ShortcutKeyDisplayString;
        if (keys.HasValue() && !Keys.ContainsKey(id))
          Keys[id] = keys;
      }

      foreach (var child in item.DropDownItems.OfType<ToolStripMenuItem>())
        Add(child, name + "/");
    }

    /// <summary>
    /// The keys of a command as text, e.g. "Ctrl+Shift+S"; null when it has none.
    /// </summary>
    public string this[string id]
    {
      get { lock (Commands) return Keys.GetValue(id, null).DefaultValue(null); }
      set { lock (Commands) Keys[id] = value; }
    }

    public void Load()
    {
      foreach (var line in FilePath.ReadAllText("").SplitWithoutEmptyEntries("\n"))
      {
        var parts = line.Trim().Split(new[] { '|' }, 2);
        if (parts.Length == 2)
          this[parts[0]] = parts[1];
      }
    }

    public void Save()
    {
      lock (Commands)
        FilePath.WriteAllText(string.Join("\n", Keys.Select(x => x.Key + "|" + x.Value)));
    }

    /// <summary>
    /// Runs the command whose keys were pressed; true when one ran.
    /// </summary>
    public bool ProcessCmdKey(ref Message msg, Keys keyData)
    {
      var pressed = ToString(keyData);

      Command command;
      lock (Commands)
        command = Commands.Values.FirstOrDefault(x => string.Equals(this[x.ID], pressed, StringComparison.OrdinalIgnoreCase));

      if (command == null)
        return false;

      command.Action();
      return true;
    }

    /// <summary>
    /// Modifiers first, then the key; digits without their "D": Keys.Alt | Keys.D1 is "Alt+1".
    /// </summary>
    public static string ToString(Keys keys)
    {
      var parts = new List<string>();
      if ((keys & System.Windows.Forms.Keys.Control) != 0) parts.Add("Ctrl");
      if ((keys & System.Windows.Forms.Keys.Alt) != 0) parts.Add("Alt");
      if ((keys & System.Windows.Forms.Keys.Shift) != 0) parts.Add("Shift");

      var key = (keys & System.Windows.Forms.Keys.KeyCode).ToString();
      if (key.Length == 2 && key[0] == 'D' && char.IsDigit(key[1]))
        key = key.Substring(1);
      parts.Add(key);

      return string.Join("+", parts);
    }

    public IEnumerator<Command> GetEnumerator()
    {
      lock (Commands)
        return Commands.Values.OrderBy(x => x.Name).ToList().GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
      return GetEnumerator();
    }
  }
}
