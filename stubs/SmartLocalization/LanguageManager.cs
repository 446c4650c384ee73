// Stand-in for SmartLocalization's SmartLocalization.LanguageManager (the localization package is not here): a
// working replacement reading Resources/Localization/<languageCode>.txt beside the program: key=value lines (split at
// the first '='; "\n" in a value is a newline; blank lines and lines starting with # are skipped). The supported
// languages are the files there; "en" is loaded first.
using System;
using System.Collections.Generic;
using System.IO;

namespace SmartLocalization
{
    public class LanguageManager
    {
        const string DefaultLanguage = "en";

        static LanguageManager instance;

        Dictionary<string, string> texts = new Dictionary<string, string>();

        public static LanguageManager Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new LanguageManager();
                    instance.Load(DefaultLanguage);
                }
                return instance;
            }
        }

        public static bool HasInstance
        {
            get { return instance != null; }
        }

        public event Action<LanguageManager> OnChangeLanguage;

        public SmartCultureInfo CurrentlyLoadedCulture { get; private set; }

        // A missing key gives the key itself.
        public string GetTextValue(string key)
        {
            string value;
            return texts.TryGetValue(key, out value) ? value : key;
        }

        public bool IsLanguageSupported(string languageCode)
        {
            return File.Exists(FilePath(languageCode));
        }

        // An unsupported language is ignored, the loaded one stays.
        public void ChangeLanguage(string languageCode)
        {
            if (!IsLanguageSupported(languageCode))
            {
                return;
            }
            Load(languageCode);
            if (OnChangeLanguage != null)
            {
                OnChangeLanguage(this);
            }
        }

        void Load(string languageCode)
        {
            Dictionary<string, string> loaded = new Dictionary<string, string>();
            if (IsLanguageSupported(languageCode))
            {
                foreach (string line in File.ReadAllLines(FilePath(languageCode)))
                {
                    int split = line.IndexOf('=');
                    if (line.Trim().Length == 0 || line.StartsWith("#") || split < 0)
                    {
                        continue;
                    }
                    loaded[line.Substring(0, split).Trim()] = line.Substring(split + 1).Replace("\\n", "\n");
                }
            }
            texts = loaded;
            CurrentlyLoadedCulture = new SmartCultureInfo(languageCode);
        }

        static string FilePath(string languageCode)
        {
            return Path.Combine(AppContext.BaseDirectory, "Resources", "Localization", languageCode + ".txt");
        }
    }
}
