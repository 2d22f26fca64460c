using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.Json;
using System.Text.Json.Serialization.Metadata;
using UnityEngine;

/// <summary>
/// Keeps data as JSON files, one per key, under the persistent data path.
/// </summary>
public static class SaveSystem
{
    // Records kept across runs: Reset does not remove them.
    private static readonly List<string> _keptKeys = new List<string>() { "MetAchievements", "MetDeaths" };

    private const string _extension = ".json";

    private static JsonSerializerOptions _options;

    /// <summary>
    /// Fields only, as the engine's serializer does; object references to assets are not saved,
    /// and classes without a parameterless constructor are rebuilt without running one.
    /// </summary>
    private static JsonSerializerOptions Options
    {
        get
        {
            if (_options == null)
            {
                var resolver = new DefaultJsonTypeInfoResolver();
                resolver.Modifiers.Add(typeInfo =>
                {
                    if (typeInfo.Kind != JsonTypeInfoKind.Object)
                        return;
                    var type = typeInfo.Type;
                    if (typeInfo.CreateObject == null && !type.IsValueType && !type.IsAbstract)
                        typeInfo.CreateObject = () => RuntimeHelpers.GetUninitializedObject(type);
                    for (int i = typeInfo.Properties.Count - 1; i >= 0; i--)
                    {
                        var property = typeInfo.Properties[i];
                        if (!(property.AttributeProvider is FieldInfo) ||
                            typeof(UnityEngine.Object).IsAssignableFrom(property.PropertyType))
                            typeInfo.Properties.RemoveAt(i);
                    }
                });
                _options = new JsonSerializerOptions { IncludeFields = true, TypeInfoResolver = resolver };
            }
            return _options;
        }
    }

    private static string Folder
    {
        get { return Path.Combine(Application.persistentDataPath, "saves"); }
    }

    private static string PathOf(string key)
    {
        return Path.Combine(Folder, key + _extension);
    }

    /// <summary>
    /// Writes at once whatever saveAsync says.
    /// </summary>
    public static void Save<T>(string key, T data, bool saveAsync)
    {
        Directory.CreateDirectory(Folder);
        File.WriteAllText(PathOf(key), JsonSerializer.Serialize(data, Options));
    }

    /// <summary>
    /// Calls back (data, true) when the key is stored, (default, false) when not; loadAsync still
    /// calls back before returning.
    /// </summary>
    public static void Load<T>(string key, Action<T, bool> action, bool loadAsync)
    {
        if (HasFile(key))
        {
            T data = JsonSerializer.Deserialize<T>(File.ReadAllText(PathOf(key)), Options);
            action?.Invoke(data, true);
        }
        else
        {
            action?.Invoke(default(T), false);
        }
    }

    public static bool HasFile(string key)
    {
        return File.Exists(PathOf(key));
    }

    /// <summary>
    /// Removes every stored key except the records kept across runs.
    /// </summary>
    public static void Reset()
    {
        if (!Directory.Exists(Folder))
            return;
        foreach (var file in Directory.GetFiles(Folder, "*" + _extension))
        {
            if (!_keptKeys.Contains(Path.GetFileNameWithoutExtension(file)))
                File.Delete(file);
        }
    }
}
