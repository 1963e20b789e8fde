/*
 * Looks up display texts by id for the language in the player's settings. The texts are loaded
 * into a static dictionary the first time they are needed, and loaded again whenever the language
 * changes.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The game's texts, read from Resources/Texts/LANGUAGE (lines of id=text) for the settings' language.
/// </summary>
public class TextLoaderManager
{
    private static SuportedLanguages? loadedLanguage;
    private static Dictionary<string, string> texts = new Dictionary<string, string>();

    public static string GetText(string id)
    {
        SuportedLanguages language = GameManager.Instance.GameStatus.Settings.language;
        // A null loadedLanguage never equals a language, so the first call always loads.
        if (loadedLanguage != language)
        {
            texts.Clear();
            foreach (string line in Resources.Load<TextAsset>("Texts/" + language).text.Split('\n'))
            {
                int separator = line.IndexOf('=');
                // Skips any line that has no '=' or that starts with '='.
                if (separator > 0)
                {
                    // A repeated id keeps its last value; TrimEnd strips the '\r' left by files
                    // with Windows line endings.
                    texts[line.Substring(0, separator)] = line.Substring(separator + 1).TrimEnd('\r');
                }
            }
            loadedLanguage = language;
        }
        string text;
        // An unknown id is returned as it is, so missing texts show their id.
        return texts.TryGetValue(id, out text) ? text : id;
    }
}

public class GeneralFunctions
{
    /// <summary>
    /// Wraps text in a rich-text colour tag.
    /// </summary>
    public static string ColoredText(string text, Color color)
    {
        Color32 c = color;
        // Color.red becomes Color32 (255, 0, 0), which gives "<color=#FF0000>text</color>".
        return string.Format("<color=#{0:X2}{1:X2}{2:X2}>{3}</color>", c.r, c.g, c.b, text);
    }
}
