// Replacement for the localization package's LanguageCode (ISO 639-1 language codes): the languages
// the scripts name.
public enum LanguageCode
{
	EN,
	FI,
	DE,
	FR,
	RU,
}
