/*
 * Puts localized strings and language-specific fonts onto whichever of three text components sits
 * on the same GameObject: legacy UI Text, TextMeshProUGUI or TextMeshPro. On Start it records the
 * original font and line spacing and swaps in any replacement font from S_Locals. It then writes
 * the string for localsKey unless doNotUseLocals is set. Each successful write registers the
 * component with S_Locals, which can later call SetFont and Localize on every registered text when
 * the language changes.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System.Collections.Generic;

public class LocalizedText : MonoBehaviour
{
    public bool doNotUseLocals;

    /// <summary>
    /// This key is looked up in S_Locals, and RequestLocalization overwrites it at run time.
    /// </summary>
    [SerializeField] private string localsKey;

    /// <summary>
    /// The original font and TMP line spacing are captured once by SetStartFont. SetFont passes
    /// them to S_Locals to find a replacement, and restores them when no replacement applies.
    /// </summary>
    private Font startFont;
    private TMP_FontAsset startFontTMP;
    private float startTMPSpacing;

    /// <summary>
    /// These are placeholder keys that CreditsReplace searches for inside the existing credits text
    /// and swaps for their translations.
    /// </summary>
    private List<string> creditsKeys = new List<string>
    {
        "txt_uberThanks",
        "txt_dasAdditionalProgramming",
        "txt_beingAmazing",
        "txt_port_ps4",
        "txt_testers",
        "txt_extraThanks",
        "txt_middleware"
    };

    /// <summary>
    /// Checks Text, then TextMeshProUGUI, then TextMeshPro and writes only to the first one found.
    /// If none is present it logs an error and registers nothing.
    /// </summary>
    private void TextToField(string _localsKey)
    {
        var sLocals = S_Locals.instance;

        if (GetComponent<Text>() != null)
        {
            GetComponent<Text>().text = sLocals.GetCurrentLanguageString(_localsKey);
            sLocals.AddTextMeshElementToList(this);
            return;
        }

        if (GetComponent<TextMeshProUGUI>() != null)
        {
            GetComponent<TextMeshProUGUI>().text = sLocals.GetCurrentLanguageString(_localsKey);
            sLocals.AddTextMeshElementToList(this);
            return;
        }

        if (GetComponent<TextMeshPro>() != null)
        {
            GetComponent<TextMeshPro>().text = sLocals.GetCurrentLanguageString(_localsKey);
            sLocals.AddTextMeshElementToList(this);
            return;
        }

        Debug.LogError("No text component attached");
    }

    /// <summary>
    /// Re-applies the stored localsKey in whatever language S_Locals currently has selected.
    /// </summary>
    public void Localize(string languageKey = "")
    {
        TextToField(localsKey);
    }

    /// <summary>
    /// Works on the text already shown rather than on a single key, and expects a TextMeshProUGUI
    /// on this object. Each credits key that appears in the text is replaced, in list order, by its
    /// translation.
    /// </summary>
    public void CreditsReplace()
    {
        var sLocals = S_Locals.instance;
        string creditText = GetComponent<TextMeshProUGUI>().text;

        foreach (var key in creditsKeys)
        {
            creditText = creditText.Replace(key, sLocals.GetCurrentLanguageString(key));
        }

        GetComponent<TextMeshProUGUI>().text = creditText;
    }

    /// <summary>
    /// Stores the new key before writing it, so later refreshes after a language change use the new
    /// key as well.
    /// </summary>
    public void RequestLocalization(string externalText)
    {
        localsKey = externalText;
        TextToField(localsKey);
    }

    public string GetLocalsKey()
    {
        return localsKey;
    }

    /// <summary>
    /// For each component present, asks S_Locals for the replacement matching the recorded start
    /// font. A non-null result is applied. Null means the language has no replacement, so the start
    /// font is restored. For TMP components, line spacing is reset to the recorded value while the
    /// start font is in use, and set to 0 for any replacement.
    /// </summary>
    public void SetFont()
    {
        if (GetComponent<Text>() != null)
        {
            Font lastFont = GetComponent<Text>().font;
            Font newFont = S_Locals.instance.GetFont(startFont);

            if (newFont != null)
            {
                if (lastFont != newFont)
                {
                    GetComponent<Text>().font = newFont;
                }
            }
            else
            {
                if (lastFont != startFont)
                {
                    GetComponent<Text>().font = startFont;
                }
            }
        }

        if (GetComponent<TextMeshProUGUI>() != null)
        {
            TMP_FontAsset lastFont = GetComponent<TextMeshProUGUI>().font;
            TMP_FontAsset newFont = S_Locals.instance.GetFontTMP(startFontTMP);
            if (newFont != null)
            {
                if (lastFont != newFont)
                {
                    GetComponent<TextMeshProUGUI>().font = newFont;
                }

                if (newFont == startFontTMP)
                {
                    GetComponent<TextMeshProUGUI>().lineSpacing = startTMPSpacing;
                }
                else
                {
                    GetComponent<TextMeshProUGUI>().lineSpacing = 0.0f;
                }
            }
            else
            {
                // This compares the TMP asset with the recorded startFontTMP field.
                if (lastFont != startFontTMP)
                {
                    GetComponent<TextMeshProUGUI>().font = startFontTMP;
                }

                GetComponent<TextMeshProUGUI>().lineSpacing = startTMPSpacing;
            }
        }

        if (GetComponent<TextMeshPro>() != null)
        {
            TMP_FontAsset lastFont = GetComponent<TextMeshPro>().font;
            TMP_FontAsset newFont = S_Locals.instance.GetFontTMP(startFontTMP);
            if (newFont != null)
            {
                if (lastFont != newFont)
                {
                    GetComponent<TextMeshPro>().font = newFont;
                }

                if (newFont == startFontTMP)
                {
                    GetComponent<TextMeshPro>().lineSpacing = startTMPSpacing;
                }
                else
                {
                    GetComponent<TextMeshPro>().lineSpacing = 0.0f;
                }
            }
            else
            {
                if (lastFont != startFontTMP)
                {
                    GetComponent<TextMeshPro>().font = startFontTMP;
                }

                GetComponent<TextMeshPro>().lineSpacing = startTMPSpacing;
            }
        }

    }

    /// <summary>
    /// A value is captured only while its field is still null, so a later call cannot record a
    /// replacement font as the original. The two TMP component types share startFontTMP and
    /// startTMPSpacing.
    /// </summary>
    private void SetStartFont()
    {
        if (GetComponent<Text>() != null)
        {
            if (startFont == null)
            {
                startFont = GetComponent<Text>().font;
            }
        }

        if (GetComponent<TextMeshProUGUI>() != null)
        {
            if (startFontTMP == null)
            {
                startFontTMP = GetComponent<TextMeshProUGUI>().font;
                startTMPSpacing = GetComponent<TextMeshProUGUI>().lineSpacing;
            }
        }

        if (GetComponent<TextMeshPro>() != null)
        {
            if (startFontTMP == null)
            {
                startFontTMP = GetComponent<TextMeshPro>().font;
                startTMPSpacing = GetComponent<TextMeshPro>().lineSpacing;
            }
        }
    }

    /// <summary>
    /// SetStartFont has to run first, or SetFont would compare against start fonts that are still
    /// null.
    /// </summary>
    private void Start()
    {
        SetStartFont();
        SetFont();

        if (!doNotUseLocals)
        {
            Localize();
        }
    }
}
