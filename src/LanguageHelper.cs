using System.Globalization;
using System.Linq;
using SmartLocalization;
using UnityEngine;

/// <summary>
/// Picks the language at start (the saved choice, else the device language when there is a file
/// for it, else English), saves the player's choice and names the flag of a language.
/// </summary>
public static class LanguageHelper
{
	private const string LANGUAGE_KEY = "language";
	private const string DEFAULT_LANGUAGE = "en";

	public static void InitLanguage()
	{
		string languageCode = PlayerPrefs.GetString(LANGUAGE_KEY, "");
		if (!LanguageManager.Instance.IsLanguageSupported(languageCode))
		{
			languageCode = SystemLanguageCode();
		}
		if (!LanguageManager.Instance.IsLanguageSupported(languageCode))
		{
			languageCode = DEFAULT_LANGUAGE;
		}
		LanguageManager.Instance.ChangeLanguage(languageCode);
	}

	public static void SaveLanguage(string languageCode)
	{
		LanguageManager.Instance.ChangeLanguage(languageCode);
		PlayerPrefs.SetString(LANGUAGE_KEY, LanguageManager.Instance.CurrentlyLoadedCulture.languageCode);
	}

	/// <summary>
	/// The flag sprite of a language, e.g. "flag_ru".
	/// </summary>
	public static string GetFlagName(string languageCode)
	{
		return "flag_" + languageCode;
	}

	/// <summary>
	/// Unity names the device language in English ("Russian"); this gives its code ("ru").
	/// </summary>
	private static string SystemLanguageCode()
	{
		string languageName = Application.systemLanguage.ToString();
		CultureInfo culture = CultureInfo.GetCultures(CultureTypes.NeutralCultures).FirstOrDefault(c => c.EnglishName == languageName);
		return culture == null ? DEFAULT_LANGUAGE : culture.TwoLetterISOLanguageName;
	}
}
