/*
 * Checks game start-up, settings, the Escape key, the in-game points counter and language
 * switching. The first test runs the real host process: it feeds in a prefs file and a command
 * script on standard input, then parses the [PanelMap] dumps the host prints. The other tests
 * drive the game in-process through Play.Start and Play.Run and read PlayerPrefs, GameData, Lang
 * and scene objects directly. Language checks compare each live Translator's Text with its EN, ES
 * or PT string. The Shown helper turns the points counter's rich text into a number.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class StartTests
{
    // Through the real host process: saved prefs in, the map and coins it prints out.
    [Fact]
    public void Start_LoadsSavedDataAndOpensTheMapUpToTheSavedLevel()
    {
        int coins = 1234, level = 4;
        string prefs = Path.GetTempFileName();
        // Each prefs line is a key, a tab, then a type letter and value: i for the integers, s for
        // the language string.
        File.WriteAllText(prefs, $"coins\ti{coins}\nlevel\ti{level}\nshowHelp\ti0\nsoundMusic\ti0\nisMayan\ti1\nlanguage\tsES\n");
        // Starts Host.dll from the test output folder with dotnet, passing the prefs file; stdin
        // and stdout are redirected so the test can script the host and read its dumps.
        ProcessStartInfo psi = new ProcessStartInfo("dotnet", $"\"{Path.Combine(AppContext.BaseDirectory, "Host.dll")}\" --prefs \"{prefs}\"")
        {
            RedirectStandardInput = true, RedirectStandardOutput = true, UseShellExecute = false
        };
        using Process host = Process.Start(psi);
        host.StandardInput.Write("show\nwait 2\nshow\ntap Canvas/PanelMap/ButtonSettings\nshow\nquit\n");
        // Closing standard input ends the script; ReadToEnd returns once the host has quit, and
        // WaitForExit allows up to 60 seconds.
        host.StandardInput.Close();
        string output = host.StandardOutput.ReadToEnd();
        Assert.True(host.WaitForExit(60000));

        // Three show commands give four pieces: the text before the first dump, the dump at start,
        // the dump after two seconds and the dump with settings open.
        string[] shows = output.Split("[PanelMap]");
        Assert.Equal(4, shows.Length);
        // At start the coin label is still counting up, so it must be above 0 and below the saved
        // 1234; after two seconds it reads exactly 1234.
        int first = int.Parse(Regex.Match(shows[1], @"Coins: (\d+)").Groups[1].Value);
        Assert.InRange(first, 1, coins - 1);
        Assert.Contains($"Coins: {coins}\n", shows[2]);
        Assert.Contains($"level {level}  time", output);
        Assert.Contains("ES\n", output);
        Assert.Contains("ButtonSettings/Label: Ajustes", shows[2]);
        Assert.Contains("MusicStatus, OFF", output);
        Assert.Contains("ToggleMusic[off], ToggleHints[on], ToggleMayan[on]", shows[3]);

        // Stage holding the next level: with level 4, ceil(5 / 3) = 2, so Stage2 is the current
        // one.
        int current = (int)Math.Ceiling((level + 1) / 3f);
        float shade = 0.25f;
        for (int k = 1; k <= 10; k++)
        {
            string line = Regex.Match(shows[2], $@"Stage{k}: (.*)\n").Groups[1].Value;
            // Each stage covers three levels: with level 4, Stage1 shows clamp(4, 0, 3) = 3
            // treasures, Stage2 shows 1, and Stage3 onward show 0.
            Assert.Equal(Math.Clamp(level - 3 * (k - 1), 0, 3), Regex.Matches(line, "treasure").Count);
            Assert.Equal(k == current, line.Contains("figure") && line.Contains("play(glowing)"));
            Assert.Equal(k < current, line.StartsWith("open, play"));
            if (k > current)
            {
                // Each locked stage past the current one is shaded 0.15 darker, up to 0.85: with
                // current 2, Stage3 is 0.40, Stage4 0.55, Stage5 0.70, and Stage6 to Stage10 0.85.
                shade = Math.Min(shade + 0.15f, 0.85f);
                Assert.Contains("door locked, shaded " + shade.ToString("0.00"), line);
            }
        }
    }

    // Settings from the map are saved; EN/ES/PT switch texts, images and labels.
    [Fact]
    public void Settings_TogglesAreSavedAndTheLanguageSwitchesEveryText()
    {
        Play.Start("showHelp=0");
        Play.Run("tap Canvas/PanelMap/ButtonSettings", "tap Canvas/PanelSettings/ToggleMusic", "tap Canvas/PanelSettings/ToggleMayan");
        // Defaults opposite to the expected values make these asserts prove that the toggles
        // actually wrote the prefs.
        Assert.Equal(0, PlayerPrefs.GetInt("soundMusic", 1));
        Assert.Equal(1, PlayerPrefs.GetInt("isMayan", 0));
        Assert.Equal(GameData.NUMBER_MODE_MAYAN, GameData.NUMBER_MODE);

        foreach (string code in new[] { "ES", "PT", "EN" })
        {
            Play.Run("tap Canvas/PanelSettings/Toggle" + code);
            Assert.Equal(code, PlayerPrefs.GetString("language"));
            Assert.Equal(code, Lang.LANGUAGE_DEFAULT.ToString());
            // Unity's bool conversion drops Translators that are still listed but already
            // destroyed.
            Translator[] live = Translator.listUpdateables.Where(t => t).ToArray();
            Assert.NotEmpty(live);
            foreach (Translator t in live)
            {
                Assert.Equal(code == "ES" ? t.ES : code == "PT" ? t.PT : t.EN, t.GetComponent<Text>().text);
            }
            Play.Run("tap Canvas/PanelSettings/ButtonClose", "tap Canvas/PanelMap/ButtonSettings");
            // The banner is checked after closing and reopening settings, so the panel is shown
            // again under the new language.
            Assert.Equal("Settings/Banner_" + code, Play.Get<Image>("Canvas/PanelSettings/Banner").sprite.name);
            // Setting the NICE label must pick the sprite for the current language; Continue is
            // called before the next language is tried.
            Scene.Labels.SetText(Labels.TypesLabel.NICE);
            Assert.Equal($"Labels/{code}/NICE", Scene.Labels.labelText.sprite.name);
            Scene.Labels.Continue();
        }
    }

    // Escape closes the map's side panel, else asks to quit; goes back from the market; pauses the game.
    [Fact]
    public void Escape_ClosesPanelsAsksToQuitLeavesMarketAndPausesTheGame()
    {
        Play.Start("level=4 showHelp=0");
        Play.Run("tap Canvas/PanelMap/ButtonMarket", "key Escape");
        Assert.False(Scene.Market.gameObject.activeSelf);
        Assert.True(Scene.Map.gameObject.activeSelf);

        Play.Run("tap Canvas/PanelMap/Stage1/Play", "tap Canvas/PanelProgressPopUP/ButtonContinue", "wait 2", "key Escape");
        GameObject pause = Commands.Find("Canvas/PanelPause");
        Assert.True(pause.activeSelf);
        // While paused, the clock's timeCount must not move over three seconds; after Escape
        // resumes it, the value must be lower, since the clock counts down.
        float clock = Scene.Clock.timeCount;
        Play.Run("wait 3");
        Assert.Equal(clock, Scene.Clock.timeCount);
        Play.Run("key Escape", "wait 3");
        Assert.False(pause.activeSelf);
        Assert.True(Scene.Clock.timeCount < clock);

        Play.Start("showHelp=0");
        // The first Escape only closes credits without asking to quit; the second, with no side
        // panel open, shows the quit question, and only Accept sets isQuitting.
        Play.Run("tap Canvas/PanelMap/ButtonCredits", "key Escape");
        Assert.False(Commands.Find("Canvas/PanelCredits").activeSelf);
        Assert.False(Scene.Alert.gameObject.activeSelf);
        Play.Run("key Escape");
        Assert.Equal(Lang.Translate(Lang.AreYouSureQuit), Scene.Alert.message.text);
        Assert.False(Application.isQuitting);
        Play.Run("tap Canvas/PanelAlert/ButtonAccept");
        Assert.True(Application.isQuitting);
    }

    // A cancelled question's Accept is gone: Escape, Cancel, then a stage's Restart → Accept returns to the map.
    [Fact]
    public void Escape_CancelledQuitDoesNotRunAtTheNextAccept()
    {
        Play.Start("level=4 showHelp=0");
        // Cancelling the quit question must drop its Accept action, so the later Restart
        // question's Accept returns to the map instead of quitting, with no error in the output.
        Assert.DoesNotContain("error:", Play.Run("key Escape", "tap Canvas/PanelAlert/ButtonCancel", "tap Canvas/PanelMap/Stage1/Play",
            "tap Canvas/PanelProgressPopUP/ButtonContinue", "wait 2", "tap Canvas/PanelTop/ButtonPause", "tap Canvas/PanelPause/ButtonRestart",
            "tap Canvas/PanelAlert/ButtonAccept", "wait 3"));
        Assert.False(Application.isQuitting);
        Assert.True(Scene.Map.gameObject.activeSelf);
    }

    // PanelTop counts the points up in steps of a tenth of the gap and stops at the exact total.
    [Fact]
    public void PanelTop_CountsPointsUpToTheTotal()
    {
        Play.Start("level=4 showHelp=0");
        Play.Run("tap Canvas/PanelMap/Stage1/Play", "tap Canvas/PanelProgressPopUP/ButtonContinue", "wait 1");
        // Points the counter starts from; before each step the shown value must equal the previous
        // total.
        int start = Scene.Top.GetPoints();
        foreach (int add in new[] { 250, 105, 3 })
        {
            int before = Shown(), total = Scene.Top.GetPoints() + add;
            Assert.Equal(start, before);
            Scene.Top.AddPoints(add);
            // One frame plus 0.06 s must leave the label strictly between the old and new totals,
            // so even the 3-point step must show before + 1 or before + 2; two seconds later it
            // matches exactly.
            Engine.RunFrame();
            Play.Run("wait 0.06");
            Assert.InRange(Shown(), before + 1, total - 1);
            Play.Run("wait 2");
            Assert.Equal(total, Shown());
            // With the tags removed, the label is the total padded to five digits: a total of 355
            // reads 00355.
            Assert.Equal(total.ToString("00000"), Regex.Replace(Scene.Top.pointsCounter_txt.text, "<[^>]*>", ""));
            start = total;
        }
    }

    /// <summary>
    /// Parses the points label after stripping anything inside angle brackets.
    /// </summary>
    static int Shown()
    {
        return int.Parse(Regex.Replace(Scene.Top.pointsCounter_txt.text, "<[^>]*>", ""));
    }

    // Lang.SetLanguageByString takes EN/ES/PT exactly, anything else is EN; Translators follow.
    [Fact]
    public void Lang_SetLanguageByString_SetsBothDefaultsAndUpdatesTranslators()
    {
        Play.Start("showHelp=0");
        Translator settings = Play.Get<Translator>("Canvas/PanelMap/ButtonSettings/Label");
        // Matching is case-sensitive, so "es" falls back to EN just like "FR"; the PT right after
        // FR checks that leaving the fallback works.
        foreach (var (given, expected) in new[] { ("ES", "ES"), ("PT", "PT"), ("FR", "EN"), ("PT", "PT"), ("es", "EN") })
        {
            Lang.SetLanguageByString(given);
            Assert.Equal(expected, Lang.LANGUAGE_DEFAULT.ToString());
            // TranslatorLanguages must report the same code as Lang after every switch.
            Assert.Equal(expected, TranslatorLanguages.GetLanguageCode());
            Assert.Equal(expected == "ES" ? settings.ES : expected == "PT" ? settings.PT : settings.EN,
                settings.GetComponent<Text>().text);
            // Lang.Translate must return the entry indexed by the LANGUAGE_DEFAULT enum value.
            Assert.Equal(Lang.GameOver[(int)Lang.LANGUAGE_DEFAULT], Lang.Translate(Lang.GameOver));
        }
    }
}
