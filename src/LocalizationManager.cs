using System.Collections.Generic;
using Newtonsoft.Json;
using Scripts.Utilities;
using UnityEngine;

/// <summary>
/// Gives the interface texts of the chosen language. The texts come from Resources/Localization,
/// a JSON object of languages, each a map from key to text.
/// </summary>
public class LocalizationManager : Singleton<LocalizationManager>
{
    private const string defaultLanguage = "English";

    private static Dictionary<string, Dictionary<string, string>> languages;
    private static Dictionary<string, string> texts;

    /// <summary>
    /// Loads every language once; the texts start in English until SetLanguage picks one.
    /// </summary>
    public static void Init()
    {
        if (languages != null)
        {
            return;
        }

        var asset = Resources.Load("Localization");
        languages = asset == null
            ? new Dictionary<string, Dictionary<string, string>>()
            : JsonConvert.DeserializeObject<Dictionary<string, Dictionary<string, string>>>(asset.ToString());
        languages.TryGetValue(defaultLanguage, out texts);
    }

    /// <summary>
    /// A language without texts falls back to English.
    /// </summary>
    public void SetLanguage(string language)
    {
        Init();
        if (language == null || !languages.TryGetValue(language, out texts))
        {
            languages.TryGetValue(defaultLanguage, out texts);
        }
    }

    /// <summary>
    /// A key with no text in the current language is returned as it is.
    /// </summary>
    public string GetTextByKey(string key)
    {
        string text;
        if (texts != null && key != null && texts.TryGetValue(key, out text))
        {
            return text;
        }
        return key;
    }
}
