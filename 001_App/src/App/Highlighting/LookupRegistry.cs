/*
 * Process-wide string table. Register assigns through the indexer, so registering an existing key
 * replaces its value instead of throwing.
 */
using System.Collections;

namespace App.Highlighting
{
  public static class LookupRegistry
  {
    public static Hashtable Entries { get { return _cross_referenced_items; } }

    public static void Register(string key, string value) { _cross_referenced_items[key] = value; }

    private static Hashtable _cross_referenced_items = new Hashtable();

  }
}
