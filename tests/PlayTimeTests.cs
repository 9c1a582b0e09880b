/*
 * Plays real stages through the host to check the clock, time-up sales, tortoise, freezer, pause
 * panel, tutorial, Mayan treasures and the stage-complete panel. Begin starts a game and enters a
 * stage. Drive then makes one move per host second, chosen from the board as Play.Gems reads it,
 * until a condition holds or a time limit fails the test. Until polls a condition every half
 * second and returns the time waited, which lets tests check durations. Seen gathers every label
 * shown over a span, so a short-lived label is not missed. Do fails on any "error:" in the host's
 * output, and Play.Run is used directly where that check is not wanted.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class PlayTimeTests
{
    /// <summary>
    /// A plain gem is an enabled gem that is neither black nor a help gem; only plain gems make
    /// pairs.
    /// </summary>
    static bool Plain(GemClass g) { return g.IsGem() && g.IsEnabled() && !g.IsBlack() && !g.IsHelp(); }
    // Two neighbours adding up to sum (with one under the treasure tr, if given).
    static GemClass[] Pair(int sum, GemClass tr = null)
    {
        // Tries every ordered pair of plain gems and returns the first that Core.ValidateRowCol
        // accepts with faces adding to sum. With tr given, one gem must share the treasure's
        // column and the lower gem must have a larger row than the treasure. Returns null when
        // nothing fits.
        foreach (GemClass a in Play.Gems().Where(Plain))
            foreach (GemClass b in Play.Gems().Where(Plain))
                if (a != b && Core.ValidateRowCol(a, b) && a.faceID + b.faceID == sum
                    && (tr == null || (a.col == tr.col || b.col == tr.col) && Math.Max(a.row, b.row) > tr.row)) return new[] { a, b };
        return null;
    }
    // Plays until done: help OK, full tortoise, a special under the treasure, a 10 (under it first), magic, least sum.
    static void Drive(Func<bool> done, float max, Action onHelp = null)
    {
        // Each pass sends one command and then waits 1 s, so t counts host seconds and max works
        // as a time limit.
        for (float t = 0; !done(); t += 1)
        {
            // On timeout the failure message carries the host's dump of the board.
            Assert.True(t < max, "not done in " + max + " s\n" + Play.Show());
            string cmd = "wait 0";
            // An open help panel is handled first: onHelp reads it, then OK closes it.
            if (On(Scene.Help))
            {
                if (onHelp != null) onHelp();
                cmd = "tap Canvas/PanelHelp/ButtonOK";
            }
            else if (Scene.Tortoise.isFull && On(Scene.Tortoise)) cmd = "tap Tortoise";
            else
            {
                GemClass tr = Play.Gems().FirstOrDefault(g => g.IsTreasure());
                List<GemClass> sps = Play.Gems().Where(g => g.IsMagic() || g.IsRock() || g.IsBomb()).ToList();
                // A special gem in the treasure's column with a larger row is touched ahead of any
                // pair.
                GemClass under = sps.FirstOrDefault(g => tr != null && g.col == tr.col && g.row > tr.row);
                GemClass magic = sps.FirstOrDefault(g => g.IsMagic());
                // A 10 pair under the treasure is preferred, then any 10 pair.
                GemClass[] p = (tr == null ? null : Pair(10, tr)) ?? Pair(10);
                // Runs only when there is no 10 pair and no magic, and takes the smallest sum from
                // 2 to 9 that has a pair: adjacent faces 2 and 3 give sum 5, chosen before any
                // larger pair.
                for (int sum = 2; p == null && magic == null && sum < 10; sum++) p = Pair(sum);
                // With no 10 pair, magic is touched ahead of the smaller sums, because the sum
                // loop never runs while magic is on the board.
                if (under != null || p == null && magic != null) cmd = "touch " + (under ?? magic).name;
                else if (p != null) cmd = "drag " + p[0].name + " " + p[1].name;
                else if (sps.Count > 0) cmd = "touch " + sps[0].name;
            }
            Do(cmd, "wait 1");
        }
    }
    static bool On(Component c) { return c.gameObject.activeSelf; }
    static bool Active(string path) { return Commands.Find(path).activeInHierarchy; }
    /// <summary>
    /// Gives the shown label's sprite name, or an empty string when none is shown.
    /// </summary>
    static string Label() { return On(Scene.Labels.labelText) ? Scene.Labels.labelText.sprite.name : ""; }
    static string Seen(float seconds)
    {
        string seen = Label();
        for (float t = 0; t < seconds; t += 0.25f) seen += Play.Run("wait 0.25") + Label();
        return seen;
    }
    static float Until(Func<bool> ok, float max) // the seconds waited
    {
        float t = 0;
        // The loop stops at max even if the condition is still false, and the assertion that
        // follows then fails the test.
        for (; t < max && !ok(); t += 0.5f) Play.Run("wait 0.5");
        Assert.True(ok(), "condition not met in " + max + " s");
        return t;
    }
    static void Do(params string[] commands) { Assert.DoesNotContain("error:", Play.Run(commands)); }
    /// <summary>
    /// Waits 2 s on the map, then 3 s after Continue so the board is in play before the test acts.
    /// </summary>
    static void Begin(string prefs, int stage, int seed = 1)
    {
        Play.Start("showHelp=0 showHint=0 " + prefs, seed);
        Do("wait 2", "tap Canvas/PanelMap/Stage" + stage + "/Play", "tap Canvas/PanelProgressPopUP/ButtonContinue", "wait 3");
    }
    // Plays a stage to its stage-complete panel and gives the time it began; a board that runs out of moves first
    // is played again on the next seed.
    internal static float CompleteStage(string prefs, int stage)
    {
        for (int seed = 1; ; seed++)
        {
            // Seeds 1 to 3 are tried; needing a fourth fails the test.
            Assert.True(seed < 4, "every board ran out of moves");
            Begin(prefs, stage, seed);
            float start = Time.time;
            // Stops on the complete panel or on an alert, so a board that ends in an alert moves
            // on to the next seed.
            Drive(() => Active("Canvas/PanelFloorComplete") || On(Scene.Alert), 150);
            if (!Active("Canvas/PanelFloorComplete")) Do("wait 2.5"); // the panel opens 2 s after the board is cleared
            if (Active("Canvas/PanelFloorComplete")) return start;
        }
    }
    /// <summary>
    /// Puts the tip number into the translated TipFormat, matching the help panel's title.
    /// </summary>
    static string Tip(string n) { return string.Format(Lang.Translate(Lang.TipFormat), n); }

    [Fact]
    public void Time_CountsDownHurriesThenSellsSecondsAndEndsTheGame()
    {
        // Stage 1 with 100 coins, which buy the 10 s sale but not the 30 s one.
        Begin("coins=100 level=0 isMayan=1", 1);
        ClockClass clock = Scene.Clock;
        float t0 = clock.timeCount;
        Play.Run("wait 3");
        // The clock loses one unit per host second.
        Assert.Equal(t0 - 3, clock.timeCount);
        Until(() => clock.isAlert, 60);
        Assert.Contains("HURRYUP", Label());
        // Once the hurry alert is on, every gem shakes.
        Assert.All(Play.Gems().Where(g => g.IsGem()), g => Assert.True(g.shaking));
        PanelTimeIsUp up = Play.Get<PanelTimeIsUp>("Canvas/PanelTimeIsUp");
        Until(() => On(up), 15);
        // The 10 s price scales with the stage number.
        int price10 = GameData.TIMEISUP_COINS_10SEC * GameSets.Instance.stage;
        Assert.Equal(price10.ToString(), up.labelCoins10.text);
        Assert.False(On(up.button30)); // 100 coins < 30 s price
        Do("tap Canvas/PanelTimeIsUp/Button10");
        Assert.Equal(100 - price10, UserData.Instance.coins);
        // Buying sets the clock to TIMEISUP_10 rather than adding to the time that was left.
        Assert.Equal(GameData.TIMEISUP_10, clock.timeCount);
        Until(() => On(up), GameData.TIMEISUP_10 + 2);
        // The panel returns when the bought seconds run out; left alone, its countdown ends in the
        // game-over panel.
        Until(() => Active("Canvas/PanelGameOver"), GameData.TIMEISUP_TIME + 4); // its countdown ends
        Assert.Equal(100 - price10 + GameSets.Instance.coins, UserData.Instance.coins); // the coins it shows
        Do("tap Canvas/PanelGameOver/ButtonMap");
        Assert.True(On(Scene.Map));
    }

    // Too few coins at time up ends the game; a second game in the same run starts clean.
    [Fact]
    public void SecondGame_AfterAGameOver_StartsWithAnEmptyTortoiseAndHurriesAgain()
    {
        // With 0 coins the time-up sale is skipped and an alert shows; by then the tortoise is
        // full.
        Begin("coins=0 level=0", 1);
        Until(() => On(Scene.Alert), 90);
        Assert.True(Scene.Tortoise.isFull);
        Do("tap Canvas/PanelAlert/ButtonOK");
        Until(() => Active("Canvas/PanelGameOver"), 3);
        Do("tap Canvas/PanelGameOver/ButtonMap");
        // Back on the map the top panel is hidden.
        Assert.False(Active("Canvas/PanelTop"));
        // Right after the second start, a tortoise tap only shows the bubble, as in the first game
        // before it fills.
        Do("wait 2", "tap Canvas/PanelMap/Stage1/Play", "tap Canvas/PanelProgressPopUP/ButtonContinue", "wait 1", "tap Tortoise");
        Assert.True(Scene.Tortoise.bubbleLabel.activeSelf);
        // The hurry alert fires again in the second game.
        Until(() => Scene.Clock.isAlert, 90);
        Assert.Contains("HURRYUP", Label());
    }

    [Fact]
    public void Tortoise_FillsWithTimeAndTheStoneOneClearsTheBottomRow()
    {
        Begin("level=0", 1);
        TortoiseClass t = Scene.Tortoise;
        // Tapping before it is full only shows its bubble.
        Do("tap Tortoise");
        Assert.True(t.bubbleLabel.activeSelf);
        float fill = t.theTurtleProgress.fillAmount;
        Play.Run("wait 2");
        // The fill amount grows with time.
        Assert.True(t.theTurtleProgress.fillAmount > fill);
        // It fills within initialTime seconds, with one second of slack.
        Until(() => t.isFull, t.initialTime + 1);
        int points = Scene.Top.GetPoints();
        // Row 13 is the bottom row; the specials above it are recorded as type plus face, to
        // compare after the tap.
        var bottom = Play.Gems().Where(g => g.row == 13).ToList();
        var above = Play.Gems().Where(g => g.row < 13 && (g.IsRock() || g.IsMagic())).ToList();
        string kept = string.Join(",", above.Select(g => g.type + g.faceID));
        Do("tap Tortoise");
        Assert.All(bottom, g => Assert.True(g.IsBlack()));
        Assert.Equal(kept, string.Join(",", above.Select(g => g.type + g.faceID))); // stone: specials above stay
        Assert.Contains("STONE", Seen(3));
        // Clearing the row scores points.
        Assert.True(Scene.Top.GetPoints() > points);
        Assert.DoesNotContain(Play.Log, l => l.StartsWith("Exception")); // its row is a combo that no drag started
    }

    // The freeze time and recharge follow the market upgrades (freeze level 2, time level 1).
    [Fact]
    public void Freezer_WhenReadyFreezesTheClockForTheUpgradesSecondsThenRecharges()
    {
        Begin("level=0 freezeLevel=2 timeLevel=1", 1);
        PanelMarket market = Play.Get<PanelMarket>("Canvas/PanelMarket");
        FreezerClass f = Scene.Freezer;
        Do("tap Freezer");
        Assert.True(f.bubbleLabel.activeSelf);
        Assert.False(Scene.Clock.isFrozen);
        // The expected recharge is valueList[1] of the stage-time upgrade minus 2 × 5; a
        // valueList[1] of 100 would give 90.
        int recharge = market.marketStageTime.valueList[1] - 2 * 5;
        // The seconds waited until ready must fall between recharge - 5 and recharge.
        Assert.InRange(Until(() => f.status, recharge + 1), recharge - 5, recharge); // 3 s passed in Begin
        Do("tap Freezer");
        Assert.True(Scene.Clock.isFrozen);
        Assert.True(Scene.Clock.frozenEffect.activeSelf);
        Assert.Contains("FREEZE", Seen(1));
        float c = Scene.Clock.timeCount;
        // At freeze level 2 the freeze lasts valueList[2] of the freeze upgrade.
        Assert.Equal(market.marketTimeFreeze.valueList[2], f.timeFreezing);
        Assert.InRange(Until(() => !Scene.Clock.isFrozen, f.timeFreezing + 2), f.timeFreezing - 2, f.timeFreezing);
        // While frozen, the clock loses at most 1 s.
        Assert.InRange(Scene.Clock.timeCount, c - 1, c);
        Assert.False(Scene.Clock.frozenEffect.activeSelf);
        // Using the freezer empties it, and it is ready again after the same recharge time.
        Assert.False(f.status);
        Until(() => f.status, recharge + 2);
    }

    [Fact]
    public void PausePanel_PausesTogglesSavedAndRestartGoesToTheMap()
    {
        Begin("level=0 soundFX=1 isMayan=0 showHint=1", 1);
        // Waits for a hint to appear in the board dump before pausing.
        Until(() => Play.Show().Contains("hint:"), GameData.TIME_HINT + 1);
        Do("tap Canvas/PanelTop/ButtonPause");
        Assert.True(Active("Canvas/PanelPause"));
        float c = Scene.Clock.timeCount;
        Play.Run("wait 3");
        // While paused, 3 s pass without any change to the clock.
        Assert.Equal(c, Scene.Clock.timeCount);
        // Escape closes the pause and the clock runs again; a second Escape reopens it.
        Do("key Escape", "wait 2");
        Assert.False(Active("Canvas/PanelPause"));
        Assert.True(Scene.Clock.timeCount < c);
        Do("key Escape");
        Assert.True(Active("Canvas/PanelPause"));
        Assert.Contains("faces: Gems/Arabigo/", Play.Show());
        // Toggles all four settings, each flipping its saved pref: effects, music and hints go off
        // and Mayan numerals go on.
        Do(new[] { "Effects", "Music", "Hints", "Mayan" }.Select(k => "tap Canvas/PanelPause/Toggle" + k).ToArray());
        Assert.Equal("0 0 0 1", string.Join(" ", new[] { "soundFX", "soundMusic", "showHint", "isMayan" }.Select(k => PlayerPrefs.GetInt(k))));
        // The effects AudioSource is a private static field of MayaSounds, so it is reached by
        // reflection; its mute follows the effects toggle.
        var fx = (AudioSource)typeof(MayaSounds).GetField("fxSource", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).GetValue(null);
        Assert.True(fx.mute);
        // Hints leave the board and the faces switch to Mayan at once.
        string screen = Play.Show();
        Assert.DoesNotContain("hint:", screen);
        Assert.Contains("faces: Gems/Mayan/", screen);
        Do("tap Canvas/PanelPause/ToggleEffects");
        Assert.False(fx.mute);
        // Restart asks for confirmation; accepting closes the pause and reaches the map within 3
        // s.
        Do("tap Canvas/PanelPause/ButtonRestart");
        Assert.True(On(Scene.Alert));
        Do("tap Canvas/PanelAlert/ButtonAccept");
        Assert.False(Active("Canvas/PanelPause"));
        Until(() => On(Scene.Map), 3);
    }

    [Fact]
    public void Tutorial_WalksTheTipsOnTheHelpBoardsThenTurnsHelpOff()
    {
        // Help is left on, so entering stage 1 opens the tutorial's first tip.
        Play.Start("level=0 coins=100");
        HelpController hc = Scene.Game.helpController;
        Do("wait 2", "tap Canvas/PanelMap/Stage1/Play", "wait 1.5");
        Assert.True(On(Scene.Help));
        Assert.Equal(Tip("1"), Scene.Help.title.text);
        Assert.Same(hc.images[0], Scene.Help.image.sprite);
        Do("tap Canvas/PanelHelp/ButtonOK", "wait 1.5");
        // GetSameLevel gives the tutorial board over the 6 × 7 grid: a positive cell holds a plain
        // gem with that face, and any other cell holds a help gem.
        int[,] board = LevelsHelp.GetSameLevel();
        Assert.Equal(1, LevelsHelp.counter);
        Assert.Equal("0/1", Scene.Top.gemsCounter_txt.text);
        for (int i = 0; i < 6; i++)
            for (int j = 0; j < 7; j++)
            {
                GemClass g = Magic.Display.Find(LevelsHelp.grid[i, j]).GetComponent<GemClass>();
                Assert.True(board[i, j] > 0 ? g.faceID == board[i, j] && Plain(g) : g.IsHelp());
            }
        List<string> tips = new List<string>();
        // Drive taps through each help panel, recording its title and checking that the image
        // matches the current tip index.
        Drive(() => Active("Canvas/PanelProgressPopUP"), 100, () =>
        {
            tips.Add(Scene.Help.title.text);
            Assert.Same(hc.images[hc.tip], Scene.Help.image.sprite);
        });
        // Tips 2 to 6 come next, then the tutorial-complete text.
        Assert.Equal(new[] { "2", "3", "4", "5", "6" }.Select(Tip).Append(Lang.Translate(Lang.TutorialComplete)), tips);
        // Finishing the tutorial saves showHelp as 0.
        Assert.Equal(0, PlayerPrefs.GetInt("showHelp"));
        Assert.Equal("1/3", Play.Get<PanelProgressPopUP>("Canvas/PanelProgressPopUP").counter.text);
        // Leaving the stage and opening help from the map starts again at tip 1.
        Do("tap Canvas/PanelProgressPopUP/ButtonBack", "tap Canvas/PanelAlert/ButtonAccept", "tap Canvas/PanelMap/ButtonHelp", "wait 1.5");
        Assert.True(On(Scene.Help));
        Assert.Equal(Tip("1"), Scene.Help.title.text);
    }

    [Fact]
    public void MayanLevel_PlaysTheTreasuresInOrderThenTheWinPanel()
    {
        // At level=30, Stage0 opens the Mayan panel. isMayan=0 is saved, yet that board shows
        // Mayan faces.
        Play.Start("level=30 showHelp=0 isMayan=0");
        PanelMayan mayan = Play.Get<PanelMayan>("Canvas/PanelMayan");
        // n is the number of treasure sprites, which the counter uses as its total.
        int n = Scene.Game.spGems.Length;
        Do("wait 2", "tap Canvas/PanelMap/Stage0/Play", "wait 1");
        Assert.True(On(mayan));
        Assert.Equal("1/" + n, mayan.counter.text);
        Assert.Equal(Treasure.GetTreasureObjectById(0).name.ToUpper(), mayan.title.text);
        Do("tap Canvas/PanelMayan/ButtonContinue", "wait 3");
        Assert.Contains("faces: Gems/Mayan/", Play.Show());
        // The clock is infinite here, so only the board can end the game.
        Assert.True(Scene.Clock.isInfinite);
        Drive(() => On(mayan), 90);
        Assert.Equal("2/" + n, mayan.counter.text);
        Assert.Equal(Treasure.GetTreasureObjectById(1).name.ToUpper(), mayan.title.text);
        // the second treasure's own board; with no move left there the game-over panel shows its stage's treasures
        Do("tap Canvas/PanelMayan/ButtonContinue", "wait 3");
        int[,] level = Levels.GetLevelByID(1);
        // Level codes index this table: 1 and 2 rock, 3 magic, 4 bomb, 5 treasure; cells with code
        // 0 are skipped.
        string[] types = { GemClass.TYPE_GEM, GemClass.TYPE_ROCK, GemClass.TYPE_ROCK, GemClass.TYPE_MAGIC, GemClass.TYPE_BOMB, GemClass.TYPE_TREASURE };
        for (int i = 0; i < 6; i++)
            for (int j = 0; j < 7; j++)
                if (level[i, j] != 0) Assert.Equal(types[level[i, j]], Magic.Display.Find(Levels.grid[i, j]).GetComponent<GemClass>().type);
        // Every plain gem becomes a 9 and one adjacent pair becomes 4 and 5. After that drag no
        // move is left and the alert shows.
        foreach (GemClass g in Play.Gems().Where(Plain)) g.faceID = 9;
        GemClass[] p = Pair(18);
        p[0].faceID = 4;
        p[1].faceID = 5;
        Do("drag " + p[0].name + " " + p[1].name);
        Until(() => On(Scene.Alert), 5);
        Do("tap Canvas/PanelAlert/ButtonOK");
        Until(() => Active("Canvas/PanelGameOver"), 4);
        Play.Run("wait 1");
        PanelGameOver over = Play.Get<PanelGameOver>("Canvas/PanelGameOver");
        // The game-over panel shows the stage's first treasure sprite and a score formatted with
        // GetZeros and "0000".
        Assert.Same(Scene.Game.spTreasures[0], over.gem_1.GetComponent<UnityEngine.UI.Image>().sprite);
        Assert.StartsWith(string.Format(Lang.Translate(Lang.ScoreFormat), StringUtils.GetZeros(Scene.Top.GetPoints(), "0000")), over.message.text);
        Do("tap Canvas/PanelGameOver/ButtonMap", "wait 2", "tap Canvas/PanelMap/Stage0/Play", "wait 1");
        // on to the last treasure (the game saves no index); its board can run out of moves: play it again
        for (int tries = 0; !Active("Canvas/PanelWin"); tries++)
        {
            Assert.True(tries < 3);
            if (tries > 0) Do("tap Canvas/PanelAlert/ButtonOK", "wait 3", "tap Canvas/PanelGameOver/ButtonMap", "wait 2", "tap Canvas/PanelMap/Stage0/Play", "wait 1");
            // Sets the index to the last treasure on each try, before Continue starts its board.
            Scene.Game.mayanTreasureActualID = n - 1;
            Do("tap Canvas/PanelMayan/ButtonContinue", "wait 3");
            Drive(() => Active("Canvas/PanelWin") || On(Scene.Alert), 180); // 155 gems before its treasure shows
        }
        Do("tap Canvas/PanelWin/ButtonOK");
        Assert.False(Active("Canvas/PanelWin"));
        Assert.True(On(Scene.Map));
    }

    // Prices per stage; 30 s shows only when the coins reach its price; under the 10 s price an alert ends the game.
    [Fact]
    public void TimeIsUp_PricesByStageHidesThirtyAndEndsWhenCoinsAreShort()
    {
        // Stage 2 with 440 coins. The 30 s sale leaves 200, and two 10 s sales then reach exactly
        // 0, so p10 here is 100.
        Begin("coins=440 level=3", 2);
        PanelTimeIsUp up = Play.Get<PanelTimeIsUp>("Canvas/PanelTimeIsUp");
        int stage = GameSets.Instance.stage, p10 = GameData.TIMEISUP_COINS_10SEC * stage, p30 = GameData.TIMEISUP_COINS_30SEC * stage;
        // Prices are per stage, so the stage must be 2.
        Assert.Equal(2, stage);
        Until(() => On(up), 60);
        Assert.Equal(p10.ToString(), up.labelCoins10.text);
        Assert.Equal(p30.ToString(), up.labelCoins30.text);
        Assert.True(On(up.button30));
        Do("tap Canvas/PanelTimeIsUp/Button30");
        Assert.Equal(440 - p30, UserData.Instance.coins);
        // Buying sets the clock to TIMEISUP_30.
        Assert.Equal(GameData.TIMEISUP_30, Scene.Clock.timeCount);
        Until(() => On(up), GameData.TIMEISUP_30 + 2);
        Assert.False(On(up.button30)); // 200 < p30
        Do("tap Canvas/PanelTimeIsUp/Button10");
        Assert.Equal(440 - p30 - p10, UserData.Instance.coins);
        Until(() => On(up), GameData.TIMEISUP_10 + 2); // coins == p10: still offered
        Do("tap Canvas/PanelTimeIsUp/Button10");
        Assert.Equal(0, UserData.Instance.coins);
        // With 0 coins, the next time up skips the panel and shows the alert.
        Until(() => On(Scene.Alert), GameData.TIMEISUP_10 + 2);
        Assert.False(On(up));
        Do("tap Canvas/PanelAlert/ButtonOK");
        Until(() => Active("Canvas/PanelGameOver"), 3);
    }

    // Golden: fills in its own seconds and also clears every rock, bomb and magic gem.
    [Fact]
    public void Tortoise_GoldenAlsoClearsRocksBombsAndMagic()
    {
        // The golden tortoise is selected through saved prefs, and its fill time is
        // SECONDS_GOLDEN_TURTLE.
        Begin("level=3 lastTurtleUsed=Gold turtleGoldenComplete=1", 2);
        TortoiseClass t = Scene.Tortoise;
        Assert.Equal(GameData.SECONDS_GOLDEN_TURTLE, t.initialTime);
        Until(() => t.isFull, t.initialTime);
        var specials = Play.Gems().Where(g => g.IsRock() || g.IsBomb() || g.IsMagic()).ToList();
        Assert.NotEmpty(specials);
        Do("tap Tortoise");
        // Every special recorded earlier and every bottom-row gem ends up black, with no bomb or
        // magic left among them.
        Assert.All(specials.Concat(Play.Gems().Where(g => g.row == 13)), g => Assert.True(g.IsBlack() && !g.IsBomb() && !g.IsMagic()));
        Assert.Contains("GOLDEN", Seen(3));
    }

    // Stage complete: score; coins = score x 1% x stage + 5 a treasure gem + 100 first time + 10 a continue
    // + 5 in Mayan numerals, added to the saved coins; time played.
    [Fact]
    public void StageComplete_ShowsScoreCoinsAndTimeFromTheGame()
    {
        // Plays stage 1 to completion at level 2 with Mayan numerals and 100 starting coins.
        float start = CompleteStage("coins=100 level=2 isMayan=1", 1);
        float played = Time.time - start;
        Assert.False(On(Scene.Alert));
        // The panel message has three lines: score, coins earned, and time played as
        // minutes:seconds.
        string[] m = Play.Get<PanelFloorComplete>("Canvas/PanelFloorComplete").message.text.Split('\n');
        int score = int.Parse(m[0]);
        Assert.True(score > 0 && score == Scene.Top.GetPoints());
        // Stage 1 multiplies by 1, and the treasure term uses treasure 2's value. A score of 2000
        // at 1% gives 20 coins before the fixed bonuses are added.
        int coins = (int)(score * (GameData.COIN_BY_POINTS_PERCENT * 1)) + Treasure.GetTreasureObjectById(2).value * GameData.COIN_GEM_EARN
            + GameData.COIN_TREASURE_EARN_FIRSTTIME + GameData.COIN_XTRA_FOR_CONTINUES + GameData.COINS_MAYAN_LEVEL;
        Assert.Equal(coins.ToString(), m[1]);
        Assert.Equal(100 + coins, UserData.Instance.coins);
        string[] ms = m[2].Split(':');
        Assert.InRange(int.Parse(ms[0]) * 60 + int.Parse(ms[1]), played - 6, played + 3); // from Continue, 3 s before start
        // Completing the stage raises the saved level from 2 to 3.
        Assert.Equal(3, UserData.Instance.level);
    }
}
