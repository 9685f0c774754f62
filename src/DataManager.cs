/*
 * Keeps lists of strings in PlayerPrefs as one newline-joined string under each key. Every add,
 * remove or lookup reads and splits the whole stored string, and every change writes the whole
 * list back.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Lists of strings ("blobs") kept in PlayerPrefs, one entry a line under the blob's key.
/// </summary>
public static class DataManager
{
    public static string[] GetBlob(string key)
    {
        string blob = PlayerPrefs.GetString(key, string.Empty);
        // Splitting an empty string would give one empty entry, so an absent or empty blob returns
        // zero entries instead.
        return blob == string.Empty ? new string[0] : blob.Split('\n');
    }

    public static void AddToBlob(string key, string value)
    {
        SetBlob(key, GetBlob(key).Append(value));
    }

    public static void RemoveFromBlob(string key, string value)
    {
        // Drops every matching entry, not only the first; a value that is absent leaves the list
        // unchanged.
        SetBlob(key, GetBlob(key).Where(entry => entry != value));
    }

    public static bool BlobContains(string key, string value)
    {
        return GetBlob(key).Contains(value);
    }

    static void SetBlob(string key, IEnumerable<string> entries)
    {
        PlayerPrefs.SetString(key, string.Join("\n", entries));
    }
}
