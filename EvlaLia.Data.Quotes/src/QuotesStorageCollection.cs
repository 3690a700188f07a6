/*
 * Opens every subfolder of the given folder as a QuotesStorage keyed by its folder name and lists
 * the names in natural sort order. The indexer returns null for an unknown name, and Dispose
 * disposes every storage.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace EvlaLia.Data.Quotes
{
  public class QuotesStorageCollection : IDisposable
  {
    public readonly string[] Names;
    private readonly Dictionary<string, QuotesStorage> Storages = new Dictionary<string, QuotesStorage>();

    public QuotesStorageCollection(string folder)
    {
      foreach (var storageFolder in Directory.GetDirectories(folder))
        Storages[storageFolder.FileName()] = new QuotesStorage(storageFolder);

      Names = Storages.Keys.OrderByNatural(x => x).ToArray();
    }

    public QuotesStorage this[string name]
    {
      get { return Storages.GetValue(name, null); }
    }

    public void Dispose()
    {
      foreach (var storage in Storages.Values)
        storage.Dispose();
    }
  }
}
