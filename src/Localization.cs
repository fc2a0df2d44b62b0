/*
 * Keeps one lookup table per supported language, all built from LocLoader, and translates keys
 * through the table for the current language. The chosen language is saved in PlayerPrefs by enum
 * name and restored by Init. Changing it raises languageChanged so listeners such as TextLocalizer
 * can refresh. Localize calls Init lazily, so callers need no setup step.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class LocalizationSystem
  {
    public enum Language : int
    {
        English,
        German,
        French,
        Italian,
        BrazilianPortuguese,
        Spanish,
        LatinSpanish,
        Finnish,
        Turkish,
        Polish,
        Russian
    }

    static Language current_language;

    /// <summary>
    /// Raised after the new language is stored; handlers should call Localize again to pick up the
    /// new texts.
    /// </summary>
    public static event Action languageChanged;

    static bool isInit = false;

    static Dictionary<string, string> localizedEN;
    static Dictionary<string, string> localizedDE;
    static Dictionary<string, string> localizedPL;
    static Dictionary<string, string> localizedFR;
    static Dictionary<string, string> localizedIT;
    static Dictionary<string, string> localizedPTBR;
    static Dictionary<string, string> localizedES;
    static Dictionary<string, string> localizedESLA;
    static Dictionary<string, string> localizedTR;
    static Dictionary<string, string> localizedRU;
    static Dictionary<string, string> localizedFI;

    public static Language GetCurrentLanguage() {
      return current_language;
    }

  public static void ChangeLanguage(Language lang) {
      current_language = lang;
      // Saved by name, which is what Init parses back, so the stored value does not depend on the
      // enum's numeric order.
      PlayerPrefs.SetString("language", lang.ToString());
      languageChanged?.Invoke();
    }

  public static void Init() {
      var loader = new LocLoader();

      loader.LoadCSV();

      // With no saved preference the default name English is used, so a first run starts in
      // English.
      string languageSetting = PlayerPrefs.GetString("language", "English");

      if (!string.IsNullOrEmpty(languageSetting))
      {
            current_language = (LocalizationSystem.Language)Enum.Parse(typeof(LocalizationSystem.Language), languageSetting);
      }

      // Each call rescans both resource files, one pass per language.
      localizedEN = loader.GetDictionaryValues("en");
      localizedDE = loader.GetDictionaryValues("de");
      localizedPL = loader.GetDictionaryValues("pl");
      localizedFR = loader.GetDictionaryValues("fr");
      localizedIT = loader.GetDictionaryValues("it");
      localizedPTBR = loader.GetDictionaryValues("pt-br");
      localizedES = loader.GetDictionaryValues("es");
      localizedESLA = loader.GetDictionaryValues("es-la");
      localizedTR = loader.GetDictionaryValues("tr");
      localizedRU = loader.GetDictionaryValues("ru");
      localizedFI = loader.GetDictionaryValues("fi");

      // Set only after all tables are built, so later Localize calls skip Init.
      isInit = true;
    }

    public static string Localize(string key)
    {
        if (!isInit)
        {
            Init();
        }

        string value = key;

        // Every enum member has a case; on a miss TryGetValue sets value to null, which the return
        // below turns back into the key itself.
        switch (current_language)
        {
            case Language.English:
                localizedEN.TryGetValue(key, out value);
                break;
            case Language.German:
                localizedDE.TryGetValue(key, out value);
                break;
            case Language.Polish:
                localizedPL.TryGetValue(key, out value);
                break;
            case Language.Russian:
                localizedRU.TryGetValue(key, out value);
                break;
            case Language.French:
                localizedFR.TryGetValue(key, out value);
                break;
            case Language.Italian:
                localizedIT.TryGetValue(key, out value);
                break;
            case Language.Turkish:
                localizedTR.TryGetValue(key, out value);
                break;
            case Language.Spanish:
                localizedES.TryGetValue(key, out value);
                break;
            case Language.LatinSpanish:
                localizedESLA.TryGetValue(key, out value);
                break;
            case Language.BrazilianPortuguese:
                localizedPTBR.TryGetValue(key, out value);
                break;
            case Language.Finnish:
                localizedFI.TryGetValue(key, out value);
                break;
        }

      // Example: an unknown key such as missing_key comes back as missing_key, so absent
      // translations show their key.
      return value != null ? value : key;
    }

    public static string Localize(string key, params object[] parameters) {
      // The localized text is used as a composite format string, so a translation containing {0}
      // receives the first parameter.
      return string.Format(Localize(key), parameters);
    }
}
