using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Persistent singleton that translates the game's phrases. The phrase table is Languages.tsv:
/// one phrase a line, one column a language, in the order of Language.
/// </summary>
public class LanguageController : MonoBehaviour
{
    public static LanguageController instance;

    public enum Language { English, Spanish }

    public int languageNum;
    public Language currentLanguage;

    // Any language's phrase leads to its whole row.
    Dictionary<string, string[]> phrases;

    void Awake()
    {
        instance = this;
        DontDestroyOnLoad(gameObject);

        phrases = new Dictionary<string, string[]>();
        foreach (string line in File.ReadAllLines(Path.Combine(System.AppContext.BaseDirectory, "Languages.tsv")))
        {
            string[] row = line.Split('\t');
            if (row.Length < System.Enum.GetValues(typeof(Language)).Length)
            {
                continue;
            }
            foreach (string phrase in row)
            {
                phrases[phrase] = row;
            }
        }
        UpdateNumber();
    }

    /// <summary>
    /// Reads the chosen language from PlayerPrefs.
    /// </summary>
    public void UpdateNumber()
    {
        languageNum = PlayerPrefs.GetInt("languageNum", 0);
        currentLanguage = (Language)languageNum;
    }

    /// <summary>
    /// The phrase in the current language, or the text as it is when the table lacks it.
    /// </summary>
    public string UpdateSpecficText(string text)
    {
        string[] row;
        if (text != null && phrases.TryGetValue(text, out row))
        {
            return row[languageNum];
        }
        return text;
    }

    /// <summary>
    /// Puts every active Text into the current language.
    /// </summary>
    public void UpdateLanguage()
    {
        foreach (Text t in FindObjectsOfType<Text>())
        {
            string translated = UpdateSpecficText(t.text);
            if (translated != t.text)
            {
                t.text = translated;
            }
        }
    }
}
