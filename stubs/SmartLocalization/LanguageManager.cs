// Stand-in for SmartLocalization.LanguageManager and SmartCultureInfo (Smart Localization plugin): cultures and texts from Resources/Localization.
using System.Collections.Generic;
using UnityEngine;

namespace SmartLocalization
{
    public class SmartCultureInfo
    {
        public string languageCode;
        public string englishName;
        public string nativeName;
        public bool isRightToLeft;

        public SmartCultureInfo(string languageCode, string englishName, string nativeName, bool isRightToLeft)
        {
            this.languageCode = languageCode;
            this.englishName = englishName;
            this.nativeName = nativeName;
            this.isRightToLeft = isRightToLeft;
        }
    }

    public class LanguageManager : MonoBehaviour
    {
        const string DefaultLanguage = "en";
        static LanguageManager instance;

        readonly List<SmartCultureInfo> cultures = new List<SmartCultureInfo>();
        readonly Dictionary<string, string> texts = new Dictionary<string, string>();

        public SmartCultureInfo CurrentlyLoadedCulture { get; private set; }

        public static LanguageManager Instance
        {
            get
            {
                if (instance == null)
                {
                    GameObject go = new GameObject("LanguageManager");
                    DontDestroyOnLoad(go);
                    instance = go.AddComponent<LanguageManager>();
                    instance.LoadCultures();
                    instance.ChangeLanguage(DefaultLanguage);
                }
                return instance;
            }
        }

        // Localization/SmartCultureInfoCollection: one culture a line, "code|english name|native name|isRightToLeft".
        void LoadCultures()
        {
            TextAsset asset = Resources.Load<TextAsset>("Localization/SmartCultureInfoCollection");
            foreach (string line in asset.text.Split('\n'))
            {
                string[] f = line.Trim().Split('|');
                if (f.Length == 4)
                    cultures.Add(new SmartCultureInfo(f[0], f[1], f[2], bool.Parse(f[3])));
            }
        }

        public List<SmartCultureInfo> GetSupportedLanguages()
        {
            return new List<SmartCultureInfo>(cultures);
        }

        // Localization/Language.CODE: "key=value" lines, "\n" in a value is a line break. An unsupported code changes nothing.
        public void ChangeLanguage(string languageCode)
        {
            SmartCultureInfo culture = cultures.Find(c => c.languageCode == languageCode);
            if (culture == null)
            {
                Debug.LogError("LanguageManager: language not supported: " + languageCode);
                return;
            }
            TextAsset asset = Resources.Load<TextAsset>("Localization/Language." + languageCode);
            texts.Clear();
            foreach (string line in asset.text.Split('\n'))
            {
                int eq = line.IndexOf('=');
                if (eq > 0)
                    texts[line.Substring(0, eq).Trim()] = line.Substring(eq + 1).TrimEnd('\r').Replace("\\n", "\n");
            }
            CurrentlyLoadedCulture = culture;
        }

        public string GetTextValue(string key)
        {
            string value;
            if (texts.TryGetValue(key, out value))
                return value;
            Debug.LogError("LanguageManager: no text for key " + key + " in " + CurrentlyLoadedCulture.languageCode);
            return null;
        }
    }
}
