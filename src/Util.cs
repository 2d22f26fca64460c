using System.Collections.Generic;
using System.Globalization;
using System.IO;
using CsvHelper;
using UnityEngine;

/// <summary>
/// Localisation from the "localization" table, randomness and name-seeded values.
/// </summary>
public static class Util
{
    #region LOCALISATION

    // Language codes (the table's column names) and, at the same index, their long names.
    public static List<string> languages = new List<string>() { "en", "fr" };
    public static List<string> languagesLong = new List<string>() { "English", "Français" };

    private static Dictionary<string, string> _loc;

    /// <summary>
    /// Loads the column of the language kept in PlayerPrefs "lang", or the first language.
    /// </summary>
    public static void InitLoc()
    {
        string lang = PlayerPrefs.HasKey("lang") ? PlayerPrefs.GetString("lang") : languages[0];
        if (!languages.Contains(lang))
            lang = languages[0];
        LoadLoc(lang);
    }

    /// <summary>
    /// Switches to another language and keeps the choice for the next runs.
    /// </summary>
    public static void ResetLoc(string lang)
    {
        PlayerPrefs.SetString("lang", lang);
        LoadLoc(lang);
    }

    private static void LoadLoc(string lang)
    {
        _loc = new Dictionary<string, string>();
        var table = Resources.Load<TextAsset>("localization");
        if (table == null)
        {
            Debug.LogWarning("[Util] No localization table in Resources.");
            return;
        }
        using (var csv = new CsvReader(new StringReader(table.text), CultureInfo.InvariantCulture))
        {
            csv.Read();
            csv.ReadHeader();
            while (csv.Read())
            {
                _loc[csv.GetField("key")] = csv.GetField(lang);
            }
        }
    }

    /// <summary>
    /// A missing key gives the key itself, with a warning.
    /// </summary>
    public static string GetLoc(string key)
    {
        if (_loc == null)
            InitLoc();
        if (key != null && _loc.TryGetValue(key, out var text))
            return text;
        Debug.LogWarning("[Util] Missing localization key: " + key);
        return key;
    }

    public static bool HasLoc(string key)
    {
        if (_loc == null)
            InitLoc();
        return key != null && _loc.ContainsKey(key);
    }

    #endregion

    #region RANDOM

    public static float Rand(float min, float max)
    {
        return Random.Range(min, max);
    }

    /// <summary>
    /// max is excluded, so RandInt(0, list.Count) indexes a list.
    /// </summary>
    public static int RandInt(int min, int max)
    {
        return Random.Range(min, max);
    }

    public static T PickRandom<T>(List<T> list)
    {
        return list[Random.Range(0, list.Count)];
    }

    /// <summary>
    /// Same seed, same value, in every run: a stamp keeps its look.
    /// </summary>
    public static float GetFloat(string seed, float min, float max)
    {
        return min + (max - min) * (Hash(seed) / (float)uint.MaxValue);
    }

    /// <summary>
    /// Same seed, same value; max is excluded.
    /// </summary>
    public static int GetInt(string seed, int min, int max)
    {
        if (max <= min)
            return min;
        return min + (int)(Hash(seed) % (uint)(max - min));
    }

    // FNV-1a over the characters, then a final mix so close names spread apart.
    private static uint Hash(string seed)
    {
        uint h = 2166136261;
        foreach (char c in seed ?? "")
        {
            h ^= c;
            h *= 16777619;
        }
        h ^= h >> 16;
        h *= 0x85ebca6b;
        h ^= h >> 13;
        h *= 0xc2b2ae35;
        h ^= h >> 16;
        return h;
    }

    #endregion

    public static string ArrayToString(this char[] chars)
    {
        return new string(chars);
    }
}
