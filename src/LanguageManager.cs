/*
 * Caches each model's parsed part texts under the model's name, and loading a name again replaces
 * its earlier entry. Title and description look-ups read only this cache, so they find nothing for
 * a model until LoadModelResources has run for that name.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using LitJson;

/// <summary>
/// Titles and descriptions of a model's parts, read from the model's "&lt;name&gt;.json":
/// { "&lt;part name&gt;": { "title": "...", "desc": "..." }, ... }.
/// </summary>
public class LanguageManager
{
    public static readonly LanguageManager Instance = new LanguageManager();

    private readonly Dictionary<string, Dictionary<string, Dictionary<string, string>>> models =
        new Dictionary<string, Dictionary<string, Dictionary<string, string>>>();

    private LanguageManager()
    {
    }

    public void LoadModelResources(string name)
    {
        // The name is appended straight to ContentDir, so ContentDir must end with a path
        // separator.
        string file = GUIController.Instance.ContentDir + name + ".json";

        if (!File.Exists(file))
        {
            Debug.LogWarning("No model resources: " + file);
            // A missing file caches an empty map, so later look-ups return the part name instead
            // of failing.
            models[name] = new Dictionary<string, Dictionary<string, string>>();
            return;
        }

        // Malformed JSON throws here, and the model's earlier entry is left unchanged.
        models[name] = JsonMapper.ToObject<Dictionary<string, Dictionary<string, string>>>(File.ReadAllText(file));
    }

    public static string GetChildTitle(string model, string part)
    {
        return Lookup(model, part, "title");
    }

    public static string GetChildDesc(string model, string part)
    {
        return Lookup(model, part, "desc");
    }

    // The part's name when the model, the part or the key is missing.
    private static string Lookup(string model, string part, string key)
    {
        Dictionary<string, Dictionary<string, string>> parts;
        Dictionary<string, string> entry;
        string text;

        // The model key must match the name given to LoadModelResources. CMainController passes
        // SelectedTextureName.
        if (Instance.models.TryGetValue(model, out parts) && parts.TryGetValue(part, out entry)
            && entry.TryGetValue(key, out text))
            return text;

        // For example, a part named "Bolt" with no entry returns "Bolt".
        return part;
    }
}
