using System;
using System.Collections.Generic;
using System.Linq;

namespace EvlaLia.Windows.Common
{
  /// <summary>
  /// The changelog text served at Settings.Help.ChangelogUrl: a line holding a version (a.b.c.d)
  /// starts that version's entry, and the lines under it, up to the next version, are its
  /// changes. Entries run newest first; empty lines are dropped.
  /// </summary>
  public class Changelog
  {
    readonly List<KeyValuePair<Version, List<string>>> Entries = new List<KeyValuePair<Version, List<string>>>();

    public Changelog(string text)
    {
      foreach (var line in (text ?? "").Split('\n').Select(x => x.Trim()).Where(x => x.Length > 0))
      {
        if (Version.TryParse(line, out var version))
          Entries.Add(new KeyValuePair<Version, List<string>>(version, new List<string>()));
        else if (Entries.Count > 0)
          Entries[Entries.Count - 1].Value.Add(line);
      }
    }

    /// <summary>
    /// Every version newer than the given one, each followed by its changes, newest first; empty
    /// when the given version is the latest. A version that does not parse counts as older than
    /// all.
    /// </summary>
    public IEnumerable<string> GetChangesSince(string version)
    {
      if (!Version.TryParse(version ?? "", out var since))
        since = new Version(0, 0);

      foreach (var entry in Entries.Where(x => x.Key > since).OrderByDescending(x => x.Key))
      {
        yield return entry.Key.ToString();
        foreach (var change in entry.Value)
          yield return change;
      }
    }
  }
}
