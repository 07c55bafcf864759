/*
 * Fills a TextMesh with the localized text for localizedKey, and refills it whenever
 * LanguageManager reports a language change until this object is destroyed.
 */
using UnityEngine;
using SmartLocalization;

public class LocalizedTextMesh : MonoBehaviour
{

    public string localizedKey = "INSERT_KEY_HERE";
    
    private TextMesh textObject;

    // Use this for initialization
    void Start()
    {
        textObject = GetComponent<TextMesh>();
        LanguageManager languageManager = LanguageManager.Instance;

        languageManager.OnChangeLanguage += OnChangeLanguage;
        OnChangeLanguage(languageManager);
    }

    void OnDestroy()
    {
        // Unsubscribes only while a manager still exists.
        if (LanguageManager.HasInstance)
            LanguageManager.Instance.OnChangeLanguage -= OnChangeLanguage;
    }

    void OnChangeLanguage(LanguageManager languageManager)
    {
        textObject.text = LanguageManager.Instance.GetTextValue(localizedKey);
    }

    public void ChangeText(string key)
    {
        // Falls back to showing the key itself when the current language has no entry for it.
        string text = LanguageManager.Instance.HasKey(key) ? LanguageManager.Instance.GetTextValue(key) : key;
        textObject.text = text;
    }
}
