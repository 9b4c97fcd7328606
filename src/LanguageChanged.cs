/// <summary>
/// Parameterless void callback type; handlers get no details of the change.
/// </summary>
public delegate void LanguageChanged();
