using UnityEngine;

/// <summary>
/// The player's saved data. Each member reads and writes PlayerPrefs, so it is kept like a device
/// keeps it. The first use of Instance loads it: it applies the saved language and sets isReady,
/// which the game waits for before it starts.
/// </summary>
public class UserData
{
    private static UserData instance;
    public static UserData Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new UserData();
                instance.Load();
            }
            return instance;
        }
    }

    public bool isReady;

    private void Load()
    {
        Lang.SetLanguageByString(language);
        isReady = true;
    }

    public int coins
    {
        get { return PlayerPrefs.GetInt("coins", 0); }
        set { PlayerPrefs.SetInt("coins", value); }
    }

    /// <summary>
    /// Treasures earned so far.
    /// </summary>
    public int level
    {
        get { return PlayerPrefs.GetInt("level", 0); }
        set { PlayerPrefs.SetInt("level", value); }
    }

    public int manaLevel
    {
        get { return PlayerPrefs.GetInt("manaLevel", 0); }
        set { PlayerPrefs.SetInt("manaLevel", value); }
    }

    public int timeLevel
    {
        get { return PlayerPrefs.GetInt("timeLevel", 0); }
        set { PlayerPrefs.SetInt("timeLevel", value); }
    }

    public int freezeLevel
    {
        get { return PlayerPrefs.GetInt("freezeLevel", 0); }
        set { PlayerPrefs.SetInt("freezeLevel", value); }
    }

    public bool soundFX
    {
        get { return GetBool("soundFX", true); }
        set { SetBool("soundFX", value); }
    }

    public bool soundMusic
    {
        get { return GetBool("soundMusic", true); }
        set { SetBool("soundMusic", value); }
    }

    public bool showHint
    {
        get { return GetBool("showHint", true); }
        set { SetBool("showHint", value); }
    }

    public bool showHelp
    {
        get { return GetBool("showHelp", true); }
        set { SetBool("showHelp", value); }
    }

    public bool isMayan
    {
        get { return GetBool("isMayan", false); }
        set { SetBool("isMayan", value); }
    }

    public string language
    {
        get { return PlayerPrefs.GetString("language", "EN"); }
        set { PlayerPrefs.SetString("language", value); }
    }

    public string lastTurtleUsed
    {
        get { return PlayerPrefs.GetString("lastTurtleUsed", TortoiseClass.STONE); }
        set { PlayerPrefs.SetString("lastTurtleUsed", value); }
    }

    public bool starterPackComplete
    {
        get { return GetBool("starterPackComplete", false); }
        set { SetBool("starterPackComplete", value); }
    }

    public bool turtleGoldenComplete
    {
        get { return GetBool("turtleGoldenComplete", false); }
        set { SetBool("turtleGoldenComplete", value); }
    }

    /// <summary>
    /// The stone tortoise is free: every player has it.
    /// </summary>
    public bool turtleStoneComplete
    {
        get { return GetBool("turtleStoneComplete", true); }
        set { SetBool("turtleStoneComplete", value); }
    }

    public bool isRestoredBuys
    {
        get { return GetBool("isRestoredBuys", false); }
        set { SetBool("isRestoredBuys", value); }
    }

    /// <summary>
    /// Ticks of the day the last rewarded ad was seen; empty if never.
    /// </summary>
    public string lastedUnityAdsViewed
    {
        get { return PlayerPrefs.GetString("lastedUnityAdsViewed", string.Empty); }
        set { PlayerPrefs.SetString("lastedUnityAdsViewed", value); }
    }

    private bool GetBool(string key, bool defaultValue)
    {
        return PlayerPrefs.GetInt(key, defaultValue ? 1 : 0) == 1;
    }

    private void SetBool(string key, bool value)
    {
        PlayerPrefs.SetInt(key, value ? 1 : 0);
    }
}
