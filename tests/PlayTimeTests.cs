using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class PlayTimeTests
{
    static List<GemClass> Gems()
    {
        List<GemClass> l = new List<GemClass>();
        for (int i = 0; i < Magic.Display.childCount; i++)
        {
            GemClass g = Magic.Display.GetChild(i).GetComponent<GemClass>();
            if (g != null) l.Add(g);
        }
        return l;
    }
    static bool Plain(GemClass g) { return g.IsGem() && g.IsEnabled() && !g.IsBlack() && !g.IsHelp(); }
    static GemClass[] Pair(Func<GemClass, GemClass, bool> ok)
    {
        foreach (GemClass a in Gems().Where(Plain))
            foreach (GemClass b in Gems().Where(Plain))
                if (a != b && Core.ValidateRowCol(a, b) && ok(a, b)) return new[] { a, b };
        return null;
    }
    // Plays as a player would until done: OK on the help panel, the tortoise when full, a special gem
    // under the treasure, a pair making 10 (under the treasure first), a magic gem, the pair of least sum, else a special gem.
    static void Drive(Func<bool> done, float max, Action onHelp = null)
    {
        float t = 0;
        for (; !done(); t += 1)
        {
            Assert.True(t < max, "not done in " + max + " s\n" + Play.Show());
            string cmd = "wait 0";
            if (Scene.Help.gameObject.activeSelf)
            {
                if (onHelp != null) onHelp();
                cmd = "tap Canvas/PanelHelp/ButtonOK";
            }
            else if (Scene.Tortoise.isFull && Scene.Tortoise.gameObject.activeSelf) cmd = "tap Tortoise";
            else
            {
                GemClass tr = Gems().FirstOrDefault(g => g.IsTreasure());
                List<GemClass> sps = Gems().Where(g => g.IsMagic() || g.IsRock() || g.IsBomb()).ToList();
                GemClass under = sps.FirstOrDefault(g => tr != null && g.col == tr.col && g.row > tr.row);
                GemClass[] p = (tr == null ? null : Pair((a, b) => a.faceID + b.faceID == 10 && (a.col == tr.col || b.col == tr.col) && Math.Max(a.row, b.row) > tr.row))
                    ?? Pair((a, b) => a.faceID + b.faceID == 10);
                GemClass magic = sps.FirstOrDefault(g => g.IsMagic());
                for (int sum = 2; p == null && magic == null && sum < 10; sum++) p = Pair((a, b) => a.faceID + b.faceID == sum);
                if (under != null) cmd = "touch " + under.name;
                else if (p == null && magic != null) cmd = "touch " + magic.name;
                else if (p != null) cmd = "drag " + p[0].name + " " + p[1].name;
                else if (sps.Count > 0) cmd = "touch " + sps[0].name;
            }
            Do(cmd, "wait 1");
        }
        System.IO.File.AppendAllText("/tmp/t2/stats.txt", new System.Diagnostics.StackTrace().GetFrame(1).GetMethod().Name + " " + t + "\n");
    }
    static bool Active(string path) { return Commands.Find(path).activeInHierarchy; }
    static string Label() { return Scene.Labels.labelText.gameObject.activeSelf ? Scene.Labels.labelText.sprite.name : ""; }
    // The labels shown in the next seconds.
    static string Seen(float seconds)
    {
        string seen = Label();
        for (float t = 0; t < seconds; t += 0.25f) { Play.Run("wait 0.25"); seen += " " + Label(); }
        return seen;
    }
    // Waits in half seconds until the condition holds (at most max seconds); gives the seconds waited.
    static float Until(Func<bool> ok, float max)
    {
        float t = 0;
        for (; t < max && !ok(); t += 0.5f) Play.Run("wait 0.5");
        Assert.True(ok(), "condition not met in " + max + " s");
        return t;
    }
    static string Do(params string[] commands)
    {
        string o = Play.Run(commands);
        Assert.DoesNotContain("error:", o);
        return o;
    }
    static void Begin(string prefs, int stage)
    {
        Play.Start("showHelp=0 showHint=0 " + prefs);
        Do("wait 2", "tap Canvas/PanelMap/Stage" + stage + "/Play", "tap Canvas/PanelProgressPopUP/ButtonContinue", "wait 3");
    }

    [Fact]
    public void Time_CountsDownHurriesThenSellsSecondsAndEndsTheGame()
    {
        Begin("coins=100 level=0", 1);
        ClockClass clock = Scene.Clock;
        float t0 = clock.timeCount;
        Play.Run("wait 3");
        Assert.Equal(t0 - 3, clock.timeCount, 0);
        Until(() => clock.isAlert, 60);
        Assert.True(clock.timeCount <= clock.alertTime);
        Assert.Contains("HURRYUP", Label());
        Assert.All(Gems().Where(g => g.IsGem()), g => Assert.True(g.shaking));

        PanelTimeIsUp up = Play.Get<PanelTimeIsUp>("Canvas/PanelTimeIsUp");
        Until(() => up.gameObject.activeSelf, 15);
        int price10 = GameData.TIMEISUP_COINS_10SEC * GameSets.Instance.stage;
        Assert.Equal(price10.ToString(), up.labelCoins10.text);
        Assert.False(up.button30.gameObject.activeSelf); // 100 coins < 30 s price
        Do("tap Canvas/PanelTimeIsUp/Button10");
        Assert.Equal(100 - price10, UserData.Instance.coins);
        Assert.Equal(GameData.TIMEISUP_10, clock.timeCount, 0);
        Assert.False(up.gameObject.activeSelf);

        Until(() => up.gameObject.activeSelf, GameData.TIMEISUP_10 + 2);
        Until(() => Active("Canvas/PanelGameOver"), GameData.TIMEISUP_TIME + 4);
        Assert.False(up.gameObject.activeSelf);
        Do("tap Canvas/PanelGameOver/ButtonMap");
        Assert.True(Scene.Map.gameObject.activeSelf);
    }

    [Fact]
    public void Tortoise_FillsWithTimeAndTheStoneOneClearsTheBottomRow()
    {
        Begin("level=0", 1);
        TortoiseClass t = Scene.Tortoise;
        Do("tap Tortoise");
        Assert.True(t.bubbleLabel.activeSelf);
        float fill = t.theTurtleProgress.fillAmount;
        Play.Run("wait 2");
        Assert.True(t.theTurtleProgress.fillAmount > fill);
        Until(() => t.isFull, t.initialTime + 1);
        int points = Scene.Top.GetPoints();
        List<GemClass> bottom = Gems().Where(g => g.row == 13).ToList();
        Do("tap Tortoise");
        Assert.All(bottom, g => Assert.True(g.IsBlack()));
        Assert.False(t.isFull);
        Assert.Contains("STONE", Seen(3));
        Assert.True(Scene.Top.GetPoints() > points);
    }

    [Fact]
    public void Freezer_WhenReadyFreezesTheClockThenRecharges()
    {
        Begin("level=0", 1);
        FreezerClass f = Scene.Freezer;
        Do("tap Freezer");
        Assert.True(f.bubbleLabel.activeSelf);
        Assert.False(Scene.Clock.isFrozen);
        Until(() => f.status, GameData.FREEZE_RECHARGE + 2);
        Do("tap Freezer");
        Assert.True(Scene.Clock.isFrozen);
        Assert.True(Scene.Clock.frozenEffect.activeSelf);
        Assert.Contains("FREEZE", Seen(1));
        float c = Scene.Clock.timeCount;
        float frozen = Until(() => !Scene.Clock.isFrozen, f.timeFreezing + 2);
        Assert.Equal(Play.Get<PanelMarket>("Canvas/PanelMarket").marketTimeFreeze.value, f.timeFreezing);
        Assert.InRange(frozen, f.timeFreezing - 1, f.timeFreezing + 1);
        Assert.InRange(Scene.Clock.timeCount, c - 1, c);
        Assert.False(f.status);
        Until(() => f.status, GameData.FREEZE_RECHARGE + 2);
    }

    [Fact]
    public void PausePanel_PausesTogglesSavedAndRestartGoesToTheMap()
    {
        Begin("level=0 soundFX=1 isMayan=0 showHint=1", 1);
        Until(() => Play.Show().Contains("hint:"), GameData.TIME_HINT + 1);
        Do("tap Canvas/PanelTop/ButtonPause");
        Assert.True(Active("Canvas/PanelPause"));
        float c = Scene.Clock.timeCount;
        Play.Run("wait 3");
        Assert.Equal(c, Scene.Clock.timeCount);
        Do("key Escape");
        Assert.False(Active("Canvas/PanelPause"));
        Play.Run("wait 2");
        Assert.True(Scene.Clock.timeCount < c);
        Do("key Escape");
        Assert.True(Active("Canvas/PanelPause"));

        Assert.Contains("faces: Gems/Arabigo/", Play.Show());
        Do("tap Canvas/PanelPause/ToggleEffects", "tap Canvas/PanelPause/ToggleMusic",
                 "tap Canvas/PanelPause/ToggleHints", "tap Canvas/PanelPause/ToggleMayan");
        Assert.Equal(0, PlayerPrefs.GetInt("soundFX"));
        Assert.Equal(0, PlayerPrefs.GetInt("soundMusic"));
        Assert.Equal(0, PlayerPrefs.GetInt("showHint"));
        Assert.Null(Play.Show().Split("\n").FirstOrDefault(l => l.StartsWith("hint:")));
        Assert.Equal(1, PlayerPrefs.GetInt("isMayan"));
        var fx = (AudioSource)typeof(MayaSounds).GetField("fxSource", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).GetValue(null);
        Assert.True(fx.mute);
        Assert.Equal(GameData.NUMBER_MODE_MAYAN, GameData.NUMBER_MODE);
        Assert.Contains("faces: Gems/Mayan/", Play.Show());
        Do("tap Canvas/PanelPause/ToggleEffects");
        Assert.False(fx.mute);

        Do("tap Canvas/PanelPause/ButtonRestart");
        Assert.True(Scene.Alert.gameObject.activeSelf);
        Do("tap Canvas/PanelAlert/ButtonAccept");
        Assert.False(Active("Canvas/PanelPause"));
        Until(() => Scene.Map.gameObject.activeSelf, 3);
        Assert.False(Scene.Top.gameObject.activeSelf);
    }

    [Fact]
    public void Tutorial_WalksTheTipsOnTheHelpBoardsThenTurnsHelpOff()
    {
        Play.Start("level=0 coins=100");
        HelpController hc = Scene.Game.helpController;
        Do("wait 2", "tap Canvas/PanelMap/Stage1/Play", "wait 1.5");
        Assert.True(Scene.Help.gameObject.activeSelf);
        Assert.Equal(string.Format(Lang.Translate(Lang.TipFormat), "1"), Scene.Help.title.text);
        Assert.Same(hc.images[0], Scene.Help.image.sprite);
        Do("tap Canvas/PanelHelp/ButtonOK", "wait 1.5");
        int[,] board = LevelsHelp.GetSameLevel();
        Assert.Equal(1, LevelsHelp.counter);
        for (int i = 0; i < 6; i++)
            for (int j = 0; j < 7; j++)
            {
                GemClass g = Magic.Display.Find(LevelsHelp.grid[i, j]).GetComponent<GemClass>();
                Assert.True(board[i, j] > 0 ? g.faceID == board[i, j] && Plain(g) : g.IsHelp());
            }

        List<string> tips = new List<string>();
        Drive(() => Active("Canvas/PanelProgressPopUP"), 100, () =>
        {
            tips.Add(Scene.Help.title.text);
            Assert.Same(hc.images[hc.tip], Scene.Help.image.sprite);
        });
        Assert.Equal(new[] { "2", "3", "4", "5", "6" }.Select(n => string.Format(Lang.Translate(Lang.TipFormat), n))
            .Append(Lang.Translate(Lang.TutorialComplete)), tips);
        Assert.True(HelpController.LimitPoints >= GameData.MAX_POINT_TRAINING_MODE);
        Assert.Equal(0, PlayerPrefs.GetInt("showHelp"));
        Assert.Equal("1/3", Play.Get<PanelProgressPopUP>("Canvas/PanelProgressPopUP").counter.text);

        Do("tap Canvas/PanelProgressPopUP/ButtonBack", "tap Canvas/PanelAlert/ButtonAccept", "tap Canvas/PanelMap/ButtonHelp", "wait 1.5");
        Assert.Equal(string.Format(Lang.Translate(Lang.TipFormat), "1"), Scene.Help.title.text);
        Assert.True(Scene.Help.gameObject.activeSelf);
        Assert.Equal(0, PlayerPrefs.GetInt("showHelp"));
    }

    [Fact]
    public void MayanLevel_PlaysTheTreasuresInOrderThenTheWinPanel()
    {
        Play.Start("level=30 showHelp=0 isMayan=0");
        MayanTreasureTutorial game = Scene.Game;
        PanelMayan mayan = Play.Get<PanelMayan>("Canvas/PanelMayan");
        int n = game.spGems.Length;
        Do("wait 2", "tap Canvas/PanelMap/Stage0/Play", "wait 1");
        Assert.True(mayan.gameObject.activeSelf);
        Assert.Equal("1/" + n, mayan.counter.text);
        Assert.Equal(Treasure.GetTreasureObjectById(0).name.ToUpper(), mayan.title.text);
        Do("tap Canvas/PanelMayan/ButtonContinue", "wait 3");
        Assert.Contains("faces: Gems/Mayan/", Play.Show());
        Assert.True(Scene.Clock.isInfinite);

        Drive(() => mayan.gameObject.activeSelf, 200);
        Assert.Equal("2/" + n, mayan.counter.text);
        Assert.Equal(Treasure.GetTreasureObjectById(1).name.ToUpper(), mayan.title.text);
        game.mayanTreasureActualID = n - 1; // skip to the last treasure (the game keeps no saved index)
        Do("tap Canvas/PanelMayan/ButtonContinue", "wait 3");
        Drive(() => Active("Canvas/PanelWin"), 200);
        Assert.False(mayan.gameObject.activeSelf);
        Do("tap Canvas/PanelWin/ButtonOK");
        Assert.False(Active("Canvas/PanelWin"));
        Assert.True(Scene.Map.gameObject.activeSelf);
    }

    // Prices are per stage; 30 s shows only when the coins reach its price; under the 10 s price an alert ends the game.
    [Fact]
    public void TimeIsUp_PricesByStageHidesThirtyAndEndsWhenCoinsAreShort()
    {
        Begin("coins=440 level=3", 2);
        PanelTimeIsUp up = Play.Get<PanelTimeIsUp>("Canvas/PanelTimeIsUp");
        int stage = GameSets.Instance.stage, p10 = GameData.TIMEISUP_COINS_10SEC * stage, p30 = GameData.TIMEISUP_COINS_30SEC * stage;
        Assert.Equal(2, stage);
        Until(() => up.gameObject.activeSelf, 60);
        Assert.Equal(p10.ToString(), up.labelCoins10.text);
        Assert.Equal(p30.ToString(), up.labelCoins30.text);
        Assert.True(up.button30.gameObject.activeSelf);
        Do("tap Canvas/PanelTimeIsUp/Button30");
        Assert.Equal(440 - p30, UserData.Instance.coins);
        Assert.Equal(GameData.TIMEISUP_30, Scene.Clock.timeCount);

        Until(() => up.gameObject.activeSelf, GameData.TIMEISUP_30 + 2);
        Assert.False(up.button30.gameObject.activeSelf); // 200 < p30
        Do("tap Canvas/PanelTimeIsUp/Button10");
        Assert.Equal(440 - p30 - p10, UserData.Instance.coins);
        Until(() => up.gameObject.activeSelf, GameData.TIMEISUP_10 + 2); // coins == p10 still buy
        Assert.True(up.button10.gameObject.activeSelf);
        Do("tap Canvas/PanelTimeIsUp/Button10");
        Assert.Equal(0, UserData.Instance.coins);

        Until(() => Scene.Alert.gameObject.activeSelf, GameData.TIMEISUP_10 + 2);
        Assert.False(up.gameObject.activeSelf);
        Do("tap Canvas/PanelAlert/ButtonOK");
        Until(() => Active("Canvas/PanelGameOver"), 3);
    }

    // The stage-complete panel: score, coins = score x 1% x stage + 5 per treasure gem + 100 the first time
    // + 10 per continue + 5 in Mayan numerals, added to the saved coins; the time played.
    [Fact]
    public void StageComplete_ShowsScoreCoinsAndTimeFromTheGame()
    {
        Begin("coins=100 level=2 isMayan=1", 1);
        int gems = Treasure.GetTreasureObjectById(2).value;
        float start = Time.time;
        Drive(() => Active("Canvas/PanelFloorComplete"), 200);
        float played = Time.time - start;
        string[] m = Play.Get<PanelFloorComplete>("Canvas/PanelFloorComplete").message.text.Split('\n');
        int score = int.Parse(m[0]);
        Assert.Equal(Scene.Top.GetPoints(), score);
        Assert.True(score > 0);
        int coins = (int)(score * (GameData.COIN_BY_POINTS_PERCENT * 1)) + gems * GameData.COIN_GEM_EARN
            + GameData.COIN_TREASURE_EARN_FIRSTTIME + GameData.COIN_XTRA_FOR_CONTINUES + GameData.COINS_MAYAN_LEVEL;
        Assert.Equal(coins.ToString(), m[1]);
        Assert.Equal(100 + coins, UserData.Instance.coins);
        string[] ms = m[2].Split(':');
        Assert.InRange(int.Parse(ms[0]) * 60 + int.Parse(ms[1]), played - 6, played + 3); // from Continue, 3 s before start
        Assert.Equal(3, UserData.Instance.level);
    }
}
