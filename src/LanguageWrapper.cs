/*
 * Wraps the Language lookups with persisted settings: the chosen language and time format are
 * saved to PlayerPrefs and mirrored in static fields. The format getters derive every date and
 * time pattern from currentTimeFormat, and any value other than the US-style "M/dd h:mm tt"
 * selects the dotted day.month patterns. The remaining helpers pick localized names by level,
 * player id or campaign type.
 */
using UnityEngine;

public class LanguageWrapper  {
	
	/// <summary>
	/// The preference is saved, currentLanguage is set and languageChangedEvent is raised only when
	/// Language accepts the switch; a failed switch changes nothing here.
	/// </summary>
	public static bool SwitchLanguage(string language)
	{
		bool ret = Language.SwitchLanguage(language);
		
		if (ret)
		{
			PlayerPrefs.SetString("selectedLanguage", language);
			currentLanguage = language;
			if (languageChangedEvent!=null)
			{
				languageChangedEvent();
			}
		}
		
		return ret;
	}

    /// <summary>
    /// Below 10 gives the plain wall name, 10 to 28 the wooden one, and 29 and up the stone one.
    /// </summary>
    public static string GetWallname(int level)
    {
        string retval = string.Empty;
        if (level < 10)
        {
            retval = Language.Get("%%NAME_WALL");
        }
        else if (level >= 10 && level < 29)
        {
            retval = Language.Get("%%NAME_WALL_WOOD");
        }
        else 
        {
            retval = Language.Get("%%NAME_WALL_STONE");
        }
        return retval;
    }

	/// <summary>
	/// Stores any string without checking it and always returns true; a value other than the
	/// US-style pattern makes the getters use the dotted patterns.
	/// </summary>
	public static bool SwitchTimeFormat(string format)
	{
		PlayerPrefs.SetString("selectedTimeFormat", format);
		currentTimeFormat = format;
		return true;
	}
	
	/// <summary>
	/// Language codes outside the five listed map to "EN".
	/// </summary>
	public static string GetCurrentLanguage()
	{
		string retval = "EN";
		
		switch(Language.CurrentLanguage())
		{
		case LanguageCode.EN:
			retval = "EN";
			break;
		case LanguageCode.FI:
			retval = "FI";
			break;
        case LanguageCode.DE:
            retval = "DE";
            break;
        case LanguageCode.FR:
            retval = "FR";
            break;
        case LanguageCode.RU:
            retval = "RU";
            break;
		default: 
			break;
		}
		return retval;
	}

    /// <summary>
    /// Index 0 is the US-style pattern the other getters compare against, and index 1 is the dotted
    /// one.
    /// </summary>
    public static string[] GetAllTimeFormats()
    {
        string[] retval = new string[2];
        retval[0] = @"M/dd h:mm tt";
        retval[1] = @"d.M HH:mm";
        return retval;
    }

    /// <summary>
    /// With displaySeconds true, anything but the US-style pattern returns the dotted pattern with
    /// seconds, even when currentTimeFormat holds some other stored string.
    /// </summary>
    public static string GetSelectedTimeFormat(bool displaySeconds = false)
    {
        if (displaySeconds)
        {
            if (currentTimeFormat == @"M/dd h:mm tt")
            {
                return @"M/dd h:mm:ss tt";
            }
            else
            {
                return @"d.M HH:mm:ss";
            }
                
        }

        else
        {
            return currentTimeFormat;
        }
    }
    /// <summary>
    /// A stored format containing "yy" is mapped to one of the two formats from GetAllTimeFormats and
    /// written back. With nothing stored, the US form is used.
    /// </summary>
    public static void LoadDefaultTimeFormat()
    {
        // Until this runs, currentTimeFormat is empty, which the comparing getters treat as the
        // dotted form.
        currentTimeFormat = PlayerPrefs.GetString("selectedTimeFormat", string.Empty);
        if (currentTimeFormat.Contains("yy"))
        {
            if (currentTimeFormat.Contains("M/dd h:mm:ss"))
                currentTimeFormat = @"M/dd h:mm tt";
            else
                currentTimeFormat = @"d.M HH:mm";

            PlayerPrefs.SetString("selectedTimeFormat", currentTimeFormat);
        }
        if (currentTimeFormat == string.Empty)
        {
            currentTimeFormat = @"M/dd h:mm tt";
        }
    }

	/// <summary>
	/// A composite format for three integers padded to two digits: hours, minutes and seconds of 1,
	/// 30 and 0 give 01:30:00.
	/// </summary>
	public static string GetShortTimeFormat()
	{
		return "{0:D2}:{1:D2}:{2:D2}";
	}

    public static string GetShortTimeFormatLocalsensitive()
    {
        // The US-style check compares against the form without seconds, which is the form the
        // defaults load.
        if (LanguageWrapper.currentTimeFormat == @"M/dd h:mm tt")
        {
            return @"h:mm:ss tt";
        }
        else
        {
            return "HH:mm:ss" ;
        }
    }

    /// <summary>
    /// The same fields with unit letters: 1, 30 and 0 give "01h 30m 00s".
    /// </summary>
    public static string GetShortTimeFormatHHMMSS()
    {
        return "{0:D2}h {1:D2}m {2:D2}s";
    }

    /// <summary>
    /// Unlike GetShortTimeFormat, this is a DateTime pattern, passed to ToString as
    /// ArrivalTimeToDestination does.
    /// </summary>
    public static string GetShortDateFormat()
    {
        if (LanguageWrapper.currentTimeFormat == @"M/dd h:mm tt")
        {
            return @"M/dd";
        }
        else 
        {
            return "d.M";
        }
    }

    public static string GetShortDateTimeFormat()
    {
        if (LanguageWrapper.currentTimeFormat == @"M/dd h:mm tt")
        {
            return @"M/dd h:mm tt";
        }
        else
        {
            return "d.M. HH:mm";
        }
    }



	/// <summary>
	/// Raised by SwitchLanguage after a successful switch, with no arguments.
	/// </summary>
	public static event LanguageChanged languageChangedEvent;	
	public static string currentLanguage = string.Empty;
	/// <summary>
	/// Holds one of the GetAllTimeFormats patterns or whatever SwitchTimeFormat stored, and the
	/// getters compare it with the US-style pattern.
	/// </summary>
	public static string currentTimeFormat = string.Empty;


    /// <summary>
    /// Ids below 3000 alternate by parity, with even ids giving the bandit name and odd ids the
    /// witch name, so 42 gives the bandit name; 3000 and up get the forge title.
    /// </summary>
    public static string GetNPCPlayerName(uint playerId)
    {
        if (playerId < 3000)
        {
            if (playerId % 2 == 0)
            {
                return Language.Get("%%NPC_BANDIT_PLAYER");
            }
            else
            {
                return Language.Get("%%NPC_WITCH_PLAYER");
            }
        }
        else
        {
            return Language.Get("%%TITLE_NPC_FORGE");
        }
    }

    /// <summary>
    /// Parity alone decides here, with no 3000 threshold, so 3001 gives the witch hero name.
    /// </summary>
    public static string GetNPCHeroName(uint playerId)
    {
        if (playerId % 2 == 0)
        {
            return Language.Get("%%NPC_BANDIT_HERO");
        }
        else
        {
            return Language.Get("%%NPC_WITCH_HERO");
        }
    }

    public static string GetNPCTownName(uint playerId)
    {
        if (playerId < 3000)
        {
            if (playerId % 2 == 0)
            {
                return Language.Get("%%NAME_BANDIT_VILLAGE");
            }
            else
            {
                return Language.Get("%%NAME_WITCH_HUT");
            }
        }
        else //Playerid is >= 3000, so this is a campaign monster instance
        {
            return Language.Get("%%NAME_CAMPAIGN_LOCATION");
        }
    }

    /// <summary>
    /// Only the Statue of Power campaign type has text, and every other type returns an empty
    /// string; the description, rules, win condition and other info lookups below follow the same
    /// rule.
    /// </summary>
    public static string GetCampaignName(uint type)
    {
        string retval = string.Empty;
        
        switch ((GameEngineLib.EnumCampaignType)type)
        { 
            case GameEngineLib.EnumCampaignType.g_CAMPAIGN_TYPE_STATUE_OF_POWER:
				retval = Language.Get("%%TITLE_CAMPAIGN_STATUE_OF_POWER","Campaigns");
				break;
			
				
            default:
                break;
        }
        return retval;
    }

    public static string GetCampaignDescription(uint type)
    {
        string retval = string.Empty;

        switch ((GameEngineLib.EnumCampaignType)type)
        {
			case GameEngineLib.EnumCampaignType.g_CAMPAIGN_TYPE_STATUE_OF_POWER:
				retval = Language.Get("%%DESCR_CAMPAIGN_STATUE_OF_POWER","Campaigns");
				break;
			
            default:
                break;
        }
        return retval;
    }

    public static string GetCampaignRules(uint type)
    {
        string retval = string.Empty;

        switch ((GameEngineLib.EnumCampaignType)type)
        {
			case GameEngineLib.EnumCampaignType.g_CAMPAIGN_TYPE_STATUE_OF_POWER:
				retval = Language.Get("%%RULE_CAMPAIGN_STATUE_OF_POWER","Campaigns");
				break;
			
				
            default:
                break;
        }
        return retval;
    }

	
	public static string GetCampaignWinCondition(uint type)
    {
        string retval = string.Empty;

        switch ((GameEngineLib.EnumCampaignType)type)
        {
			case GameEngineLib.EnumCampaignType.g_CAMPAIGN_TYPE_STATUE_OF_POWER:
				retval = Language.Get("%%WIN_CAMPAIGN_STATUE_OF_POWER","Campaigns");
				break;
			
            default:
                break;
        }
        return retval;
    }
	
	public static string GetCampaignOtherInfo(uint type)
    {
        string retval = string.Empty;

        switch ((GameEngineLib.EnumCampaignType)type)
        {
			case GameEngineLib.EnumCampaignType.g_CAMPAIGN_TYPE_STATUE_OF_POWER:
				retval = Language.Get("%%OTHER_CAMPAIGN_STATUE_OF_POWER","Campaigns");
				break;
			
            default:
                break;
        }
        return retval;
    }


}
