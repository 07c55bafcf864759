// Stand-in for SmartLocalization's LanguageManager, an asset-store plug-in that no registry serves:
// texts by key from the strings file that the game ships, Resources/Strings.json.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using UnityEngine;

namespace SmartLocalization
{
    public delegate void ChangeLanguageEventHandler(LanguageManager languageManager);

    public class LanguageManager
    {
        private static LanguageManager instance;
        private readonly Dictionary<string, string> texts;

        private LanguageManager()
        {
            string file = Path.Combine(Resources.Folder, "Strings.json");
            texts = File.Exists(file)
                ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(file))
                : new Dictionary<string, string>();
        }

        public static LanguageManager Instance
        {
            get { return instance ?? (instance = new LanguageManager()); }
        }

        public static bool HasInstance
        {
            get { return instance != null; }
        }

        /// <summary>
        /// This is never raised here, where there is only one language; the plug-in raises it
        /// whenever the language changes.
        /// </summary>
        public event ChangeLanguageEventHandler OnChangeLanguage;

        public string GetTextValue(string key)
        {
            return texts.TryGetValue(key, out string text) ? text : null;
        }

        public bool HasKey(string key)
        {
            return texts.ContainsKey(key);
        }

        internal static void Reset()
        {
            instance = null;
        }
    }
}
