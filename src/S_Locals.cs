/*
 * Loads every translation from one XML text asset into per-language dictionaries, tracks the
 * selected language, and picks replacement fonts for languages that need other glyphs. Awake keeps
 * the first instance across scene loads, reads the XML, and chooses the language from PlayerPrefs
 * or from the system language. It then builds the font table and loads that language's replacement
 * fonts from Resources. LocalizedText components fetch strings and fonts here and register
 * themselves so they can be refreshed later. The same index selects a language in languageKeys,
 * languageEnums and definedLanguagesMobile, so those three collections must stay in the same
 * order.
 */
using UnityEngine.SceneManagement;
using UnityEngine;
using System.Xml;
using TMPro;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

[System.Serializable]
public class S_Locals : MonoBehaviour
{
    [Header("Languages")]
    public static S_Locals instance;
    /// <summary>
    /// Holds the texts that ChangeLanguage refreshes. It is filled only while the Menu scene is
    /// active and is emptied by RemoveAllLocalizedTexts.
    /// </summary>
    private List<LocalizedText> listOfLocalizedTextMeshes;


    public TextAsset localsFile;
    /// <summary>
    /// This index is shared by languageKeys, languageEnums and definedLanguagesMobile.
    /// </summary>
    public int currentLanguage;
    /// <summary>
    /// These are the child element names in the XML rows and also the keys of p_languages. An entry
    /// named eng must exist, because GetLocalString reads it as the fallback.
    /// </summary>
    public string[] languageKeys;
    public SystemLanguage[] languageEnums;
    /// <summary>
    /// Maps each language key to a dictionary of string key to text. It is filled once by
    /// LoadLanguagesFromXml.
    /// </summary>
    public Dictionary<string, Dictionary<string, string>> p_languages;

    [Header("Fonts")]
    public Font aldrich;
    public Font aldrichReplacement;

    public Font stiffStaff;
    public Font stiffStaffReplacement;

    public TMP_FontAsset aldrichTMP;
    public TMP_FontAsset aldrichReplacementTMP;

    public TMP_FontAsset stiffStaffTMP;
    public TMP_FontAsset stiffStaffReplacementTMP;

    public TMP_FontAsset stiffStaffCreditsTMP;
    public TMP_FontAsset stiffStaffCreditsReplacementTMP;

    // Needed to get info about the replacement fonts for the specific language
    [HideInInspector]
    public List<string> definedLanguagesMobile = new List<string>()
    {
        "ENGLISH",
        "GERMAN",
        "FRENCH",
        "SPANISH_SPAIN",
        "SPANISH_LATAM",
        "ITALIAN",
        "JAPANESE",
        "KOREAN",
        "PORTUGUESE_BRAZIL",
        "RUSSIAN",
        "CHINESE_SIMPLIFIED",
        "CHINESE_TRADITIONAL"
    };

    /// <summary>
    /// Filled by SetFontsPaths. A language without an entry here uses no replacement fonts.
    /// </summary>
    List<FontForLanguage> fontList = new List<FontForLanguage>();

    /// <summary>
    /// DontDestroyOnLoad runs before the duplicate check, so a duplicate is first made persistent
    /// and then destroyed. In the first instance, the XML must be loaded before a language is
    /// chosen, and fontList must be filled before SetFontReplacements looks up the language.
    /// </summary>
    private void Awake()
    {
        DontDestroyOnLoad(this.gameObject);
        if (instance)
        {
            Destroy(gameObject);
        }
        else
        {
            instance = this;
            listOfLocalizedTextMeshes = new List<LocalizedText>();

            LoadLanguagesFromXml();

            if (!PlayerPrefs.HasKey("language"))
            {
                // This sets currentLanguage and saves it to PlayerPrefs, so the key it returns is
                // not needed here.
                GetDefaultLanguage();
            }
            else
            {
                // IndexOf maps the saved language name back to its index in
                // definedLanguagesMobile.
                currentLanguage = definedLanguagesMobile.IndexOf(PlayerPrefs.GetString("language"));
            }

            instance.ChangeLanguage(currentLanguage);

            SetFontsPaths();
            SetFontReplacements();
        }
    }

    /// <summary>
    /// Drops every registered text, so ChangeLanguage refreshes nothing until texts register again.
    /// </summary>
    public void RemoveAllLocalizedTexts()
    {
        listOfLocalizedTextMeshes.Clear();
    }

    /// <summary>
    /// Sets the new index, reloads the replacement fonts for it, and then re-applies font and
    /// string to each registered text. Because this is an iterator, its body runs only when it is
    /// enumerated, for example through StartCoroutine.
    /// </summary>
    public IEnumerator ChangeLanguage(int newLanguageIndex)
    {
        SetLanguageByIndex(newLanguageIndex);
        SetFontReplacements();

        foreach (LocalizedText text in listOfLocalizedTextMeshes)
        {
            text.SetFont();
            text.Localize();
        }

        yield return new WaitForEndOfFrame();
    }

    /// <summary>
    /// Picks the first language whose SystemLanguage entry matches the OS language, saves it and
    /// returns its key. With no match it saves index 0 and returns eng. Indices 3 and 4 are refined
    /// by the locale ID: es_ES selects 3 and any other value selects 4. For index 8, pt_BR keeps 8
    /// and any other value falls back to 0.
    /// </summary>
    public string GetDefaultLanguage()
    {
        Debug.LogError("Application systemLanguage is: " + Application.systemLanguage);

        for (int i = 0; i < languageEnums.Length; i++)
        {
            if (Application.systemLanguage == languageEnums[i])
            {
                //If system language is one of the specific languages we want for example "SpanishSpain", "SpanishLatam", "PortugueseBrazil"
                //We check if its spanish_spain language or not and decide which one is the default we should give the user
                if (i == 3 || i == 4)// spanish_spain || spanish_latam
                {
                    // Reassigning the loop variable does not disturb the loop, because the method
                    // returns in this same iteration.
                    i = ((PreciseLocale.GetLanguageID() == "es_ES") ? 3 : 4);
                }
                
                //If system language is one of the specific languages we want for example "PortugueseBrazil"
                //We check if its portuguese_brazil language or not and decide which one is the default we should give the user
                else if (i == 8)// portuguese_brazil
                {
                    i = ((PreciseLocale.GetLanguageID() == "pt_BR") ? 8 : 0); // if 0 then english
                }

                SetLanguageID(i);
                return languageKeys[i];
            }
        }
        SetLanguageID(0);
        return "eng";
    }

    /// <summary>
    /// The language name is persisted rather than the index, so Awake reads it back with IndexOf.
    /// </summary>
    void SetLanguageID(int languageId)
    {
        currentLanguage = languageId;

        PlayerPrefs.SetString("language", definedLanguagesMobile[languageId]);
    }

    /// <summary>
    /// Creates one empty dictionary per languageKeys entry, then reads each Sheets/sheet/row node.
    /// The row's first attribute is the string key, and the child element named after each language
    /// holds that language's text. A key repeated across rows, or a repeated language key, makes
    /// Dictionary.Add throw.
    /// </summary>
    void LoadLanguagesFromXml()
    {
        p_languages = new Dictionary<string, Dictionary<string, string>>();

        // creates languages
        Dictionary<string, string>[] languages = new Dictionary<string, string>[languageKeys.Length];
        for (int i = 0; i < languageKeys.Length; i++)
        {
            languages[i] = new Dictionary<string, string>();
            p_languages.Add(languageKeys[i], languages[i]);
        }

        XmlDocument locFile = new XmlDocument();
        locFile.LoadXml(localsFile.text);

        // reads through xml 
        XmlNodeList content = locFile.SelectNodes("Sheets/sheet/row");
        string key = string.Empty;

        foreach (XmlNode locContent in content)
        {
            if (locContent.Attributes != null)
            {
                key = locContent.Attributes[0].InnerText;
            }
            else
            {
                Debug.Log("Row Attributes is null! Smth is wrong with locals XML, row: " + locContent.InnerText);
                continue;
            }

            // Every language gets an entry; a language with no element in the row gets an empty
            // string.
            for (int j = 0; j < languageKeys.Length; j++)
            {
                XmlNode savedNode = locContent.SelectSingleNode(languageKeys[j]);

                if (savedNode != null)
                {
                    languages[j].Add(key, savedNode.InnerText);
                }
                else
                {
                    languages[j].Add(key, string.Empty);
                }
            }
        }
    }

    void ShowLanguagesTable()
    {
        //So this is a little helper thing that will print the loaded dictionary into the console, allowing you to check results
        foreach (string language in p_languages.Keys)
        {
            print(language.ToUpper());
            Dictionary<string, string> aLanguage = p_languages[language];
            foreach (string value in aLanguage.Keys)
            {
                print(string.Format("{0}: {1}", value, aLanguage[value]));
            }
        }
    }

    public string GetLocalString(string languageKey, string stringKey)
    {
        Dictionary<string, string> currentLanguageDictionary = null;
        if (!p_languages.ContainsKey(languageKey))
        {
            Debug.Log("No language with key: " + languageKey + ". Returning empty string");
            return "I am error!";
        }

        currentLanguageDictionary = p_languages[languageKey];

        if (!currentLanguageDictionary.ContainsKey(stringKey))
        {
            Debug.Log("No string with key: " + stringKey + ". Returning empty string");
            return "I am error!";
        }

        if (string.IsNullOrEmpty(currentLanguageDictionary[stringKey]))
        {
            currentLanguageDictionary = p_languages["eng"];
            return "$" + currentLanguageDictionary[stringKey] + "$" + languageKey;
        }
        return currentLanguageDictionary[stringKey];
    }

    /// <summary>
    /// Checks existence only. A key whose text is empty still counts as available, whereas
    /// GetLocalString treats it as needing the English fallback.
    /// </summary>
    public bool IsStringAvailable(string languageKey, string stringKey)
    {
        Dictionary<string, string> currentLanguageDictionary;
        p_languages.TryGetValue(languageKey, out currentLanguageDictionary);

        if (currentLanguageDictionary == null)
        {
            Debug.Log("Locals error - tried to access language of key: " + languageKey);
            return false;
        }

        if (!currentLanguageDictionary.ContainsKey(stringKey))
        {
            Debug.Log("Locals error - tried to access string of key: " + stringKey);
            return false;
        }

        return true;
    }

    /// <summary>
    /// Only sets the index. Fonts and registered texts are left as they are, and nothing is written
    /// to PlayerPrefs; ChangeLanguage is the path that also refreshes fonts and texts.
    /// </summary>
    public void SetLanguageByIndex(int languageIndex)
    {
        currentLanguage = languageIndex;
    }

    /// <summary>
    /// Registration happens only in the scene named Menu, and Contains keeps a text from being
    /// listed twice.
    /// </summary>
    public void AddTextMeshElementToList(LocalizedText textMeshElementScript)
    {
        if (SceneManager.GetActiveScene().name == "Menu" && !listOfLocalizedTextMeshes.Contains(textMeshElementScript))
        {
            listOfLocalizedTextMeshes.Add(textMeshElementScript);
        }
    }

    public void RemoveTextMeshElementFromList(LocalizedText textMeshElementScript)
    {
        if (listOfLocalizedTextMeshes.Contains(textMeshElementScript))
        {
            listOfLocalizedTextMeshes.Remove(textMeshElementScript);
        }
    }

    /// <summary>
    /// Resolves the key in the selected language through GetLocalString, so it inherits that
    /// method's error text and English fallback.
    /// </summary>
    public string GetCurrentLanguageString(string key)
    {
        return GetLocalString(languageKeys[currentLanguage], key);
    }

    /// <summary>
    /// Holds the Resources asset names, read under FontAssets, of the five replacement fonts for
    /// one language name from definedLanguagesMobile.
    /// </summary>
    private class FontForLanguage
    {
        public string language;
        public string aldrichReplacement;
        public string stiffStaffReplacement;
        public string aldrichReplacementTMP;
        public string stiffStaffReplacementTMP;
        public string stiffStaffCreditsReplacementTMP;

        public FontForLanguage
            (
                string newLanguage,
                string newAldrichReplacement,
                string newStiffStaffReplacement,
                string newAldrichReplacementTMP,
                string newStiffStaffReplacementTMP,
                string newStiffStaffReplacementTMPCredits
            )
        {
            language = newLanguage;
            aldrichReplacement = newAldrichReplacement;
            stiffStaffReplacement = newStiffStaffReplacement;
            aldrichReplacementTMP = newAldrichReplacementTMP;
            stiffStaffReplacementTMP = newStiffStaffReplacementTMP;
            stiffStaffCreditsReplacementTMP = newStiffStaffReplacementTMPCredits;
        }

    }

    /// <summary>
    /// Only the languages listed here get replacement fonts. Every call appends new entries, and
    /// SetFontReplacements uses the first match for a language.
    /// </summary>
    private void SetFontsPaths()
    {
        fontList.Add(new FontForLanguage("JAPANESE", "NotoSansJP-Medium", "NotoSansJP-Bold", "NotoSansJP-Medium SDF", "NotoSansJP-Bold SDF", "NotoSansJP-Bold Credits SDF"));
        fontList.Add(new FontForLanguage("KOREAN", "NotoSansKR-Medium", "NotoSansKR-Bold", "NotoSansKR-Medium SDF", "NotoSansKR-Bold SDF", "NotoSansKR-Bold Credits SDF"));
        fontList.Add(new FontForLanguage("RUSSIAN", "NotoSansJP-Medium", "NotoSansJP-Bold", "NotoSansJP-Medium SDF", "NotoSansJP-Bold SDF", "NotoSansJP-Bold Credits SDF"));
        fontList.Add(new FontForLanguage("CHINESE_SIMPLIFIED", "NotoSansSC-Medium", "NotoSansSC-Bold", "NotoSansSC-Medium SDF", "NotoSansSC-Bold SDF", "NotoSansSC-Bold Credits SDF"));
        fontList.Add(new FontForLanguage("CHINESE_TRADITIONAL", "NotoSansTC-Medium", "NotoSansTC-Bold", "NotoSansTC-Medium SDF", "NotoSansTC-Bold SDF", "NotoSansTC-Bold Credits SDF"));
    }

    /// <summary>
    /// Finds the current language's entry and loads its five font assets from Resources/FontAssets.
    /// For a language without an entry, all replacements are set to null, which GetFont and
    /// GetFontTMP read as keeping the base font.
    /// </summary>
    private void SetFontReplacements()
    {
        var selectedLanguage = definedLanguagesMobile[currentLanguage];

        var fontForSelectedLanguage = fontList.Where(f => f.language == selectedLanguage).FirstOrDefault();

        if (fontForSelectedLanguage != null)
        {
            this.aldrichReplacement = (Font)Resources.Load("FontAssets/" + fontForSelectedLanguage.aldrichReplacement);
            this.stiffStaffReplacement = (Font)Resources.Load("FontAssets/" + fontForSelectedLanguage.stiffStaffReplacement);
            this.aldrichReplacementTMP = (TMP_FontAsset)Resources.Load("FontAssets/" + fontForSelectedLanguage.aldrichReplacementTMP);
            this.stiffStaffReplacementTMP = (TMP_FontAsset)Resources.Load("FontAssets/" + fontForSelectedLanguage.stiffStaffReplacementTMP);
            this.stiffStaffCreditsReplacementTMP = (TMP_FontAsset)Resources.Load("FontAssets/" + fontForSelectedLanguage.stiffStaffCreditsReplacementTMP);
        }
        else
        {
            this.aldrichReplacement = null;
            this.stiffStaffReplacement = null;
            this.aldrichReplacementTMP = null;
            this.stiffStaffReplacementTMP = null;
            this.stiffStaffCreditsReplacementTMP = null;
        }
    }

    /// <summary>
    /// Returns a replacement only when the start font is exactly aldrich or stiffStaff and the
    /// matching replacement is loaded. A null result tells LocalizedText to restore its start font.
    /// </summary>
    public Font GetFont(Font startFont)
    {
        if (startFont == this.aldrich && this.aldrichReplacement != null)
            return this.aldrichReplacement;

        if (startFont == this.stiffStaff && this.stiffStaffReplacement != null)
            return this.stiffStaffReplacement;

        return null;
    }

    /// <summary>
    /// Applies the same mapping to the three TMP base assets, checked in the order aldrich,
    /// stiffStaff, then the credits asset.
    /// </summary>
    public TMP_FontAsset GetFontTMP(TMP_FontAsset startFontTMP)
    {
        if (startFontTMP == this.aldrichTMP && this.aldrichReplacementTMP != null)
            return this.aldrichReplacementTMP;

        if (startFontTMP == this.stiffStaffTMP && this.stiffStaffReplacementTMP != null)
            return this.stiffStaffReplacementTMP;

        if (startFontTMP == this.stiffStaffCreditsTMP && this.stiffStaffCreditsReplacementTMP != null)
            return this.stiffStaffCreditsReplacementTMP;

        return null;
    }

    /// <summary>
    /// Returns the language name rather than the XML key; for example, index 0 gives ENGLISH.
    /// </summary>
    public string GetLanugage()
    {
        return definedLanguagesMobile[currentLanguage];
    }
}
