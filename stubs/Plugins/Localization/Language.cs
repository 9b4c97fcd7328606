// Replacement for the localization package's Language, which gives the text of a key from the
// current language's strings (from the given sheet of them, or the default one). The repository ships
// no language's strings, so every key gives itself back. The current language is one of LanguageCode's,
// English at first.
using System;

public static class Language
{
	static LanguageCode current = LanguageCode.EN;

	public static string Get(string key)
	{
		return key;
	}

	public static string Get(string key, string sheet)
	{
		return key;
	}

	public static bool SwitchLanguage(string lang)
	{
		LanguageCode code;
		if (!Enum.TryParse(lang, out code) || !Enum.IsDefined(typeof(LanguageCode), code))
		{
			return false;
		}
		current = code;
		return true;
	}

	public static LanguageCode CurrentLanguage()
	{
		return current;
	}

	public static string[] GetLanguages()
	{
		return Enum.GetNames(typeof(LanguageCode));
	}
}
