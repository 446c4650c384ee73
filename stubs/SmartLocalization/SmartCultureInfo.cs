// Stand-in for SmartLocalization's SmartLocalization.SmartCultureInfo (the localization package is not here): a
// supported language, named by its code (the name of its file in Resources/Localization).
using System.Globalization;

namespace SmartLocalization
{
    public class SmartCultureInfo
    {
        public string languageCode;
        public string englishName;

        public SmartCultureInfo(string languageCode)
        {
            this.languageCode = languageCode;
            englishName = CultureInfo.GetCultureInfo(languageCode).EnglishName;
        }
    }
}
