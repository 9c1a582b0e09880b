using UnityEngine;

public class TranslatorLanguages {
    /// <summary>
    /// Supported language codes.
    /// </summary>
    public enum CODES { EN, ES, PT}

    /// <summary>
    /// Default language.
    /// </summary>
    public static CODES DEFAULT = CODES.EN;



    #region METHODS
    /// <summary>
    /// Gets the language default ID.
    /// </summary>
    /// <returns>The language default ID.</returns>
    public static int GetLanguageDefaultID()
    {
        return (int)DEFAULT;
    }
    /// <summary>
    /// Gets the language ID.
    /// </summary>
    /// <returns>The language ID.</returns>
    /// <param name="lang">Lang.</param>
    public static int GetLanguageID(CODES lang)
    {
        int id = (int)DEFAULT;
        switch (lang)
        {
            case TranslatorLanguages.CODES.EN: id = 0; break;
            case TranslatorLanguages.CODES.ES: id = 1; break;
            case TranslatorLanguages.CODES.PT: id = 2; break;
        } 
        return id;
    }

    /// <summary>
    /// Gets the language code.
    /// </summary>
    /// <returns>The language code.</returns>
    public static string GetLanguageCode()
    {
        return DEFAULT.ToString();
    }

    #endregion
}
