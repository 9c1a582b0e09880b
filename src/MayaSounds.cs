/*
 * Plays sound through two AudioSources that sit on one GameObject, built by the first call to any
 * public method. Each public method calls Init first, so no caller needs to set anything up. Init
 * builds the object only while a source is null, and the sources are then shared for the rest of
 * the run. The mute and unmute methods change only the live sources, not the saved settings in
 * UserData. Reading UserData.Instance the first time also loads the saved language.
 */
using UnityEngine;

// The game's sounds: effects play once unless muted, the music loops (muted or not).
// Clips load from Resources "Sounds/" + name; the sources start from the saved settings.
public static class MayaSounds
{
    public const string ADD_MANA = "add_mana";
    public const string ALERT_GAME = "alert_game";
    public const string BOOM = "boom";
    public const string CRUNCH = "crunch";
    public const string ERROR = "error";
    public const string FREEZER_ACTIVATE = "freezer_activate";
    public const string FREEZER_COMPLETE = "freezer_complete";
    public const string GAME_OVER = "game_over";
    public const string GLOW_TURTLE = "glow_turtle";
    public const string MAYAN_THEME = "mayan_theme";
    public const string N2 = "n2";
    public const string N3 = "n3";
    public const string N4 = "n4";
    public const string N5 = "n5";
    public const string N6 = "n6";
    public const string N7 = "n7";
    public const string OFF = "off";
    public const string ON = "on";
    public const string PAUSE = "pause";
    public const string ROCK_FALLING1 = "rock_falling1";
    public const string ROCK_FALLING2 = "rock_falling2";
    public const string ROCK_FALLING3 = "rock_falling3";
    public const string ROTATE = "rotate";
    public const string SPEND_MANA = "spend_mana";
    public const string TO_ROCK = "to_rock";
    public const string TURTLE_OK = "turtle_ok";

    static AudioSource fxSource;
    static AudioSource musicSource;

    static void Init()
    {
        // Unity reports a destroyed component as null, so a fresh pair is built after the
        // GameObject is destroyed, for example on a scene load. Nothing here marks it to persist.
        if (fxSource != null && musicSource != null)
        {
            return;
        }

        GameObject go = new GameObject("MayaSounds");
        fxSource = go.AddComponent<AudioSource>();
        musicSource = go.AddComponent<AudioSource>();
        musicSource.loop = true;
        // The saved settings are read only when the sources are built. A source that is rebuilt
        // later takes UserData's values again, not the last muteFX or muteMusic call.
        fxSource.mute = !UserData.Instance.soundFX;
        musicSource.mute = !UserData.Instance.soundMusic;
    }

    static AudioClip Load(string name)
    {
        return Resources.Load<AudioClip>("Sounds/" + name);
    }

    public static void playFX(string name)
    {
        Init();
        if (!fxSource.mute)
        {
            fxSource.PlayOneShot(Load(name));
        }
    }

    public static void playMusic(string name)
    {
        Init();
        // Play restarts the clip from the start even when the same name is already playing.
        musicSource.clip = Load(name);
        musicSource.Play();
    }

    public static void muteFX()
    {
        Init();
        fxSource.mute = true;
    }

    public static void unmuteFX()
    {
        Init();
        fxSource.mute = false;
    }

    public static void muteMusic()
    {
        Init();
        musicSource.mute = true;
    }

    public static void unmuteMusic()
    {
        Init();
        musicSource.mute = false;
    }
}
