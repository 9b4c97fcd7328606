/// <summary>
/// Forwards custom-id, event and build-label calls to GA, but only when
/// GameEngine.Instance().IsReleaseBuild() is true; in any other build every method returns without
/// doing anything. SetBuild joins the version number and current server name with an underscore:
/// version 1.2 on server "EU" gives "1.2_EU".
/// </summary>
public static class GA_WarCaster {

    public static void SetCustomId(string id)
    {
        if (GameEngine.Instance().IsReleaseBuild())
        {
            GA.SettingsGA.SetCustomUserID(id);
        }
    }

    public static void DesignEvent(string eventId, float eventValue)
    {
        if (GameEngine.Instance().IsReleaseBuild())
        {
            GA.API.Design.NewEvent(eventId, eventValue);
        }
    }

    public static void DesignEvent(string eventId)
    {
        if (GameEngine.Instance().IsReleaseBuild())
        {
            GA.API.Design.NewEvent(eventId);
        }
    }

    public static void BusinessEvent(string eventId, string currency, int amountInCents)
    {
        if (GameEngine.Instance().IsReleaseBuild())
        {
            GA.API.Business.NewEvent(eventId, currency, amountInCents);
        }
    }

    public static void SetBuild()
    {
        if (GameEngine.Instance().IsReleaseBuild())
        {
            GA.SettingsGA.Build = GameEngine.Instance().versionNumber + "_" + GameEngine.Instance().currentServerName;
        }
    }
}
