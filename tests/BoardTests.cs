// Playing a stage, moves, special gems and treasure, hints, and the board rules under them, on the host's scene.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Xunit;

/// <summary>
/// Drives the game through the host's Play helper. Each test starts a save with prefs, opens a
/// stage by tapping the map and popup buttons, then sends script lines (wait, tap, drag, touch,
/// key, call, show) and checks gems, panels and counters read from Scene and the game's static
/// classes. Gems are chosen on the live board by the helpers below, so the tests do not depend on
/// which faces the stage laid. The later tests call the board rule classes directly on a laid
/// board.
/// </summary>
public class BoardTests
{
    /// <summary>
    /// Looks a gem up by its object name under Magic.Display; the tests name cells
    /// r&lt;row&gt;c&lt;col&gt;.
    /// </summary>
    static GemClass Gem(string name) { return Magic.Display.Find(name).GetComponent<GemClass>(); }
    /// <summary>
    /// A gem these tests treat as usable in a move: of gem type, enabled and not black.
    /// </summary>
    static bool Plain(GemClass g) { return g.IsGem() && g.IsEnabled() && !g.IsBlack(); }
    /// <summary>
    /// Neighbours as the tests see the grid: in one column rows step by two, so r5c4 touches r7c4;
    /// across neighbouring columns rows differ by one, as r7c4 and r8c3. A gem is not near itself,
    /// since the same column needs a gap of 2.
    /// </summary>
    static bool Near(GemClass a, GemClass b) { return a.col == b.col ? Math.Abs(a.row - b.row) == 2 : Math.Abs(a.col - b.col) == 1 && Math.Abs(a.row - b.row) == 1; }
    /// <summary>
    /// Sorted names from a mix of strings and gems, so lists from the rule classes and from the
    /// board compare regardless of order.
    /// </summary>
    static string[] Names(IEnumerable e) { return e.Cast<object>().Select(x => x as string ?? ((GemClass)x).name).OrderBy(x => x).ToArray(); }

    static GemClass[] Pair(Func<GemClass, GemClass, bool> ok)
    {
        List<GemClass> gems = Play.Gems().Where(Plain).ToList();
        // First neighbouring pair of plain gems the predicate accepts, with a tried before b in
        // Play.Gems order; null when none fits. Each pair is tried in both orders, so a one-sided
        // predicate fixes which gem comes first.
        return gems.SelectMany(a => gems.Where(b => Near(a, b) && ok(a, b)).Select(b => new[] { a, b })).FirstOrDefault();
    }

    static void Begin(string prefs, int stage)
    {
        // Help is turned off on top of the given prefs.
        Play.Start(prefs + " showHelp=0");
        // Opens the stage and continues past its progress popup; the waits let the panels settle
        // before the test acts.
        Play.Run("wait 2", "tap Canvas/PanelMap/Stage" + stage + "/Play", "tap Canvas/PanelProgressPopUP/ButtonContinue", "wait 3");
    }

    [Fact]
    public void PlayStage_PopUpBackAsksAndReturns_ContinueLaysTheLevelsBoardAndStartsAll()
    {
        Play.Start("level=10 showHelp=0");
        // first = 4*3 - 3 = 9 is the treasure id that opens stage 4, so level 10 is its second of
        // three: the counter reads 10 - 9 + 1 = 2/3.
        int first = 4 * 3 - 3, id = 10;
        string pop = Play.Run("wait 2", "tap Canvas/PanelMap/Stage4/Play", "show");
        Assert.Contains("Title: Stage 4", pop);
        Assert.Contains("Counter: " + (id - first + 1) + "/3", pop);
        for (int k = 0; k < 3; k++) Assert.Contains("Gem" + (k + 1) + ": " + Treasure.GetTreasureObjectById(first + k).name, pop);
        // Back asks before leaving; accepting the alert returns to the map with the popup closed.
        Assert.Contains(Lang.Translate(Lang.AreYouSureQuit), Play.Run("tap Canvas/PanelProgressPopUP/ButtonBack", "show"));
        string map = Play.Run("tap Canvas/PanelAlert/ButtonAccept", "wait 1", "show");
        Assert.True(map.Contains("[PanelMap]") && !map.Contains("[PanelProgressPopUP]"));

        Play.Run("tap Canvas/PanelMap/Stage4/Play", "tap Canvas/PanelProgressPopUP/ButtonContinue", "wait 3");
        // Stage 4 lays 45 cells.
        Assert.Equal(45, Play.Gems().Count);
        int[,] level = Levels.GetLevelByID(id);
        string[] types = { GemClass.TYPE_GEM, GemClass.TYPE_ROCK, GemClass.TYPE_ROCK, GemClass.TYPE_MAGIC, GemClass.TYPE_BOMB, GemClass.TYPE_TREASURE };
        // Each cell of the 6x7 level table holds an index into types, where 1 and 2 both lay a
        // rock; Levels.grid gives that cell's gem name.
        for (int i = 0; i < 6; i++)
            for (int j = 0; j < 7; j++)
                Assert.Equal(types[level[i, j]], Gem(Levels.grid[i, j]).type);
        float clock = Scene.Clock.timeCount, tortoise = Scene.Tortoise.timeCount;
        string freezer = Scene.Freezer.freezeProgress.label.text;
        // Two seconds later the clock and tortoise counters are lower and the freezer label has
        // changed, so all three start with the stage.
        Play.Run("wait 2");
        Assert.True(Scene.Clock.timeCount < clock && Scene.Tortoise.timeCount < tortoise && Scene.Freezer.freezeProgress.label.text != freezer);
        Assert.True(Scene.Mana.manaProgress.gameObject.activeSelf && Scene.Mana.mana == Scene.Mana.maxMana);
    }

    [Fact]
    public void Move_MakingTenExplodesAddsPointsManaSecondsAndRefillsTheBoard()
    {
        Begin("level=0", 1);
        // Mana starts full here, so 20 is spent first; otherwise the combo's mana gain would be
        // capped and could not be measured.
        Scene.Mana.Spend(20);
        // two columns, and no same-number gem joins the second: a combo of 2
        GemClass[] p = Pair((a, b) => a.faceID + b.faceID == 10 && a.col != b.col && !Play.Gems().Any(c => c != b && Plain(c) && c.faceID == b.faceID && Near(b, c)));
        List<GemClass> before = Play.Gems();
        // The gems above either removed gem in its column, with their current rows, to check how
        // far they fall.
        Dictionary<GemClass, int> above = before.Where(g => p.Any(x => x.col == g.col && g.row < x.row)).ToDictionary(g => g, g => g.row);
        int points = Scene.Top.GetPoints(), mana = Scene.Mana.mana;
        float clock = Scene.Clock.timeCount;
        Combo combo = ComboResources.GetResourcesByCombo(2);

        Play.Run("drag " + p[0].name + " " + p[1].name);
        // A combo of 2 scores one POINTS_PER_GEM plus its combo points; mana and clock rise by the
        // combo's amounts.
        Assert.Equal(points + GameData.POINTS_PER_GEM + combo.points, Scene.Top.GetPoints());
        Assert.Equal(mana + combo.mana, Scene.Mana.mana);
        Assert.Equal(clock + combo.seconds, Scene.Clock.timeCount);

        Play.Run("wait 3");
        List<GemClass> after = Play.Gems();
        Assert.True(after.Count == 45 && !after.Contains(p[0]) && !after.Contains(p[1]));
        // The pair lies in two columns, so each column loses one cell and every gem above drops
        // two rows, keeping its object and taking the new name: r3c2 becomes r5c2.
        foreach (KeyValuePair<GemClass, int> g in above) Assert.Equal("r" + (g.Value + 2) + "c" + g.Key.col, g.Key.name);
        // Exactly two new gems refill the board.
        Assert.Equal(2, after.Count(g => !before.Contains(g)));

        // a six-digit score is drawn whole
        Play.Run("call Canvas/PanelTop PanelTop.AddPoints 100000", "wait 2");
        // The whole score is printed just before the closing colour tag.
        Assert.EndsWith(">" + Scene.Top.GetPoints() + "</color>", Scene.Top.pointsCounter_txt.text);
    }

    [Fact]
    public void Treasure_ReachingTheBottomIsCollectedEarnsItRaisesTheLevelAndOpensTheNext()
    {
        Begin("level=0", 1);
        GemClass t = Play.Gems().Single(g => g.IsTreasure());
        Func<GemClass, GemClass, bool> under = (a, b) => (a.col == t.col && a.row > t.row) || (b.col == t.col && b.row > t.row);
        // Plays at most 40 moves until the level rises: first a ten below the treasure in its
        // column, then any smaller sum there, then any ten or any smaller sum on the board. A full
        // tortoise is tapped instead of moving.
        for (int i = 0; i < 40 && UserData.Instance.level == 0; i++)
        {
            GemClass[] p = Pair((a, b) => a.faceID + b.faceID == 10 && under(a, b)) ?? Pair((a, b) => a.faceID + b.faceID < 10 && under(a, b))
                ?? Pair((a, b) => a.faceID + b.faceID == 10) ?? Pair((a, b) => a.faceID + b.faceID < 10);
            Play.Run(Scene.Tortoise.isFull ? "tap Tortoise" : "drag " + p[0].name + " " + p[1].name, "wait 2.5");
        }
        Assert.Equal(1, UserData.Instance.level);
        // The collected treasure shows as gems 1/1.
        Assert.Contains("Gems: 1/1", Play.Show());
        string screen = Play.Run("wait 6", "show");
        // Six seconds later the popup shows the next treasure, id 1, as 2/3 of the stage.
        Assert.True(screen.Contains("Counter: 2/3") && screen.Contains(Treasure.GetTreasureObjectById(1).name));
    }

    [Fact]
    public void Hint_AfterTheHintTimeAnArrowShowsAValidMove()
    {
        Begin("level=0", 1);
        Assert.DoesNotContain("hint:", Play.Show());
        // Nothing is shown before TIME_HINT; after it, show prints one line of the form "hint: A
        // -> B".
        string hint = Play.Run("wait " + GameData.TIME_HINT, "show").Split('\n').Single(l => l.StartsWith("hint: "));
        string[] names = hint.Substring(6).Trim().Split(" -> ");
        GemClass a = Gem(names[0]), b = Gem(names[1]);
        // The hinted pair must be neighbours by Core's rule, both plain, with a sum no higher than
        // Types.Black.
        Assert.True(Core.ValidateRowCol(a, b) && Plain(a) && Plain(b) && a.faceID + b.faceID <= Types.Black);
    }

    [Fact]
    public void Hints_NoMoveLeft_AlertSaysSoAndTheGameEnds()
    {
        Begin("level=0", 1);
        GemClass[] p = Pair((a, b) => true);
        // Every plain gem becomes 9 except the pair, set to 4 + 5. Once the pair merges into 9s,
        // no two gems make a move, so the alert follows.
        foreach (GemClass g in Play.Gems().Where(Plain)) g.faceID = 9;
        p[0].faceID = 4;
        p[1].faceID = 5;
        Assert.Contains(Lang.Translate(Lang.NoMoreMoves), Play.Run("drag " + p[0].name + " " + p[1].name, "wait 3", "show"));
        Assert.Contains("[PanelGameOver]", Play.Run("tap Canvas/PanelAlert/ButtonOK", "wait 2", "show"));
    }

    [Fact]
    public void Move_UnderTenJoinsTheSameNumberGroup_OverTenIsWrong_AFarGemIsTheNewFirstChoice()
    {
        Begin("level=0", 1);
        GemClass c = null;
        // c is set as a side effect of the predicate. FirstOrDefault stops at the first pair that
        // passes, so c is b's same-face neighbour for the returned pair.
        GemClass[] p = Pair((a, b) => a.faceID + b.faceID < 10 && a.faceID != b.faceID
            && (c = Play.Gems().FirstOrDefault(x => x != a && Plain(x) && x.faceID == b.faceID && Near(b, x))) != null);
        int sum = p[0].faceID + p[1].faceID;
        Play.Run("drag " + p[0].name + " " + p[1].name, "wait 1");
        // A sum under ten turns both gems and b's same-face neighbour into the sum.
        Assert.True(p[0].faceID == sum && p[1].faceID == sum && c.faceID == sum);

        GemClass[] o = Pair((a, b) => a.faceID + b.faceID > 10);
        int points = Scene.Top.GetPoints(), fa = o[0].faceID, fb = o[1].faceID;
        Play.Run("drag " + o[0].name + " " + o[1].name, "wait 1");
        // A sum over ten changes neither face nor score.
        Assert.True(o[0].faceID == fa && o[1].faceID == fb && Scene.Top.GetPoints() == points);

        GemClass[] q = Pair((a, b) => a.faceID + b.faceID < 10);
        GemClass far = Play.Gems().First(g => Plain(g) && !q.Contains(g) && !Near(g, q[0]) && !Near(g, q[1]));
        int ff = far.faceID, s = q[0].faceID + q[1].faceID;
        // Touching a far gem first, then q[0], makes q[0] the first choice, so q[1] completes the
        // move and far keeps its face.
        Play.Run("touch " + far.name, "touch " + q[0].name, "touch " + q[1].name, "wait 1");
        Assert.True(q[0].faceID == s && q[1].faceID == s && far.faceID == ff);
    }

    [Fact]
    public void SpecialGems_TapSpendsTheManaCost_TooLittleShowsTheBubble()
    {
        // Stage 4 at level 10 lays rocks, a bomb and a magic gem (see the level table in the first
        // test).
        Begin("level=10", 4);
        Func<string, GemClass> first = type => Play.Gems().First(g => g.type == type);
        int m = Scene.Mana.mana;
        GemClass rock = first(GemClass.TYPE_ROCK), bomb = first(GemClass.TYPE_BOMB), magic = first(GemClass.TYPE_MAGIC);
        Play.Run("touch " + rock.name);
        // A rock costs DESTROY_ROCK and turns black; a bomb then costs DISABLE_BOMB and is
        // disabled.
        Assert.True(Scene.Mana.mana == m - ManaCost.DESTROY_ROCK && rock.IsBlack());
        Play.Run("wait 2", "touch " + bomb.name);
        Assert.True(Scene.Mana.mana == m - ManaCost.DESTROY_ROCK - ManaCost.DISABLE_BOMB && bomb.status == GemClass.STATUS_BOMB_DISABLED);
        Play.Run("wait 2");
        int area = Magic.GetListAffected(magic, ComboResources.GetMagicByCombo(magic.faceID)).Count;
        // Magic costs USE_MAGIC, then earns the mana of a combo of its affected cells plus itself,
        // capped at maxMana.
        int expected = Math.Min(Scene.Mana.maxMana, Scene.Mana.mana - ManaCost.USE_MAGIC + ComboResources.GetResourcesByCombo(area + 1).mana);
        Play.Run("touch " + magic.name);
        Assert.True(Scene.Mana.mana == expected && magic.IsBlack());

        Play.Run("wait 3");
        // Leaves DESTROY_ROCK - 1 mana, one short. The touch is refused: the bubble shows, and
        // mana and the rock stay as they were.
        Scene.Mana.Spend(Scene.Mana.mana - (ManaCost.DESTROY_ROCK - 1));
        rock = first(GemClass.TYPE_ROCK);
        Play.Run("touch " + rock.name);
        Assert.True(Scene.Mana.bubbleLabel.activeSelf && Scene.Mana.mana == ManaCost.DESTROY_ROCK - 1 && rock.IsRock() && !rock.IsBlack());
    }

    // A combo of 5 or more gems makes a magic gem.
    [Fact]
    public void Combo_OfFiveOrMore_MakesAMagicGem()
    {
        Begin("level=0 showHint=0", 1);
        List<GemClass> plain = Play.Gems().Where(Plain).ToList();
        // b has at least four plain neighbours. With all other plain gems at 9, b and its
        // neighbours at 6 and group[0] at 4, dragging 4 onto b makes 10, and b's other 6s join: at
        // least 1 + 1 + 3 = 5 gems.
        GemClass b = plain.First(g => plain.Count(n => Near(g, n)) >= 4);
        List<GemClass> group = plain.Where(n => Near(b, n)).ToList();
        foreach (GemClass g in plain) g.faceID = 9;
        foreach (GemClass g in group) g.faceID = 6;
        b.faceID = 6;
        group[0].faceID = 4;
        int magic = Play.Gems().Count(g => g.IsMagic());
        Play.Run("drag " + group[0].name + " " + b.name, "wait 4");
        Assert.Equal(magic + 1, Play.Gems().Count(g => g.IsMagic()));
    }

    // An untouched bomb counts down and turns the plain gems of its area to rock.
    [Fact]
    public void Bomb_Untouched_CountsDownAndTurnsItsAreaToRock()
    {
        Begin("level=10 showHint=0", 4);
        GemClass bomb = Play.Gems().First(g => g.IsBomb());
        // The bomb's area follows the magic rule, with its face as the combo; special gems are
        // left out.
        string[] area = Names(Magic.GetListAffected(bomb, ComboResources.GetMagicByCombo(bomb.faceID))).Where(n => !Gem(n).IsSpecial()).ToArray();
        Assert.NotEmpty(area);
        // Two seconds past TIME_BOMB, every listed cell must be rock.
        Play.Run("wait " + (GemClass.TIME_BOMB + 2));
        Assert.All(area, n => Assert.True(Gem(n).IsRock(), n));

        // paused and resumed while it glows, it still goes off once, when its glow ends
        Begin("level=10 showHint=0", 4);
        // Begin restarts the game, so this half works on a fresh bomb.
        bomb = Play.Gems().First(g => g.IsBomb());
        FieldInfo glow = typeof(GemClass).GetField("counterBombGlow", BindingFlags.NonPublic | BindingFlags.Instance);
        // Waits in 0.1 s steps, up to 300, until counterBombGlow leaves 20.
        for (int i = 0; i < 300 && (int)glow.GetValue(bomb) == 20; i++) Play.Run("wait 0.1");
        int fired = 0;
        // Counts activations of this bomb only.
        Messenger<GemClass>.AddListener(GemClass.EventOnBombActivate, g => fired += g == bomb ? 1 : 0);
        // Two Escapes pause and resume.
        Play.Run("key Escape", "key Escape");
        // Frames are run directly, so no wait line goes between the resume and the count.
        for (int i = 0; i < 150; i++) UnityEngine.Engine.RunFrame(1f / 60); // 2.5 s on a 60 Hz device
        Assert.Equal(1, fired);
    }

    // When a treasure is earned, leftover seconds, mana, a ready freezer and a full tortoise turn into points.
    [Fact]
    public void TreasureEarned_LeftoverTimeManaFreezerAndTortoiseTurnIntoPoints()
    {
        Begin("level=0 showHint=0", 1);
        Play.Run("wait 30");
        Assert.True(Scene.Freezer.status && Scene.Tortoise.isFull);
        // Whole seconds left (truncated by the int cast) times MM_SECONDS, mana times MM_MANA,
        // plus the two full bonuses.
        int expected = Scene.Top.GetPoints() + (int)Scene.Clock.timeCount * GameData.MM_SECONDS + Scene.Mana.mana * GameData.MM_MANA
            + GameData.FREEZE_FULL + GameData.TORTOISE_FULL;
        // Runs the game's handler for an earned treasure directly, without playing the treasure to
        // the bottom.
        Play.Run("call Game MayanTreasureTutorial.WaitNewTreasureEarned", "wait 3");
        Assert.InRange(Scene.Top.GetPoints(), expected, expected + 100); // the specials left then explode too
    }

    [Fact]
    public void Core_Neighbours_TheirRefusals_AndSameNumberGroups()
    {
        Begin("level=0", 1);
        GemClass g = Gem("r7c4"), up = Gem("r5c4");
        // For every cell, Core's neighbour rule must equal Near minus rocks and treasures.
        foreach (GemClass n in Play.Gems()) Assert.Equal(Near(g, n) && !n.IsRock() && !n.IsTreasure(), Core.ValidateRowCol(g, n));
        int face = up.faceID;
        // Each refusal sets one state on r5c4, checks that it is refused, then undoes it, so the
        // next check sees a plain gem again. The face is written through _faceID.
        Action<Action, Action> refused = (set, undo) => { set(); Assert.False(Core.ValidateRowCol(g, up)); undo(); };
        refused(() => up._faceID = Types.Black, () => up._faceID = face);
        refused(() => up.status = GemClass.STATUS_BLOCKED, () => up.status = GemClass.STATUS_ENABLED);
        refused(() => up.status = GemClass.STATUS_HELP, () => up.status = GemClass.STATUS_ENABLED);
        refused(() => up.type = GemClass.TYPE_ROCK, () => up.type = GemClass.TYPE_GEM);
        refused(() => up.type = GemClass.TYPE_TREASURE, () => up.type = GemClass.TYPE_GEM);
        Assert.True(Core.ValidateRowCol(g, up));

        // 3s from r7c4: r9c4 and its neighbour r11c4 join; r5c4 is blocked, r8c3 a rock
        foreach (GemClass x in Play.Gems().Where(Plain)) x._faceID = 1;
        foreach (string n in new[] { "r7c4", "r9c4", "r11c4", "r5c4", "r8c3" }) Gem(n)._faceID = 3;
        up.status = GemClass.STATUS_BLOCKED;
        Gem("r8c3").type = GemClass.TYPE_ROCK;
        // sameNumbers is static and is read after the search, so it is cleared first to hold this
        // search only.
        Core.sameNumbers.Clear();
        Core.GetSameNumberByHexa(g, 3, Magic.Display.gameObject);
        Assert.Equal(new[] { "r11c4", "r7c4", "r9c4" }, Names(Core.sameNumbers));
    }

    [Fact]
    public void DisplayPoints_Columns_AndTheFallingTableAfterAnExplosion()
    {
        Begin("level=0", 1);
        // dp is a private field of the game object, read by reflection.
        DisplayPoints dp = (DisplayPoints)typeof(MayanTreasureTutorial).GetField("dp", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Scene.Game);
        Assert.Equal(45, dp.GetListAllPoints().Count);
        for (int col = 1; col <= 7; col++)
        {
            // Odd columns run from row 2 to 12 and even ones from 1 to 13. For col 1: top = 1 + 1
            // = 2, bottom = 12 + 0 = 12; for col 2: top 1, bottom 13. Four columns of 6 and three
            // of 7 give the 45 cells.
            int top = 1 + col % 2, bottom = 12 + top % 2;
            Assert.True(dp.GetFirstGemNameInCol(col) == "r" + top + "c" + col && dp.GetLastGemNameInCol(col) == "r" + bottom + "c" + col);
            // The row two above the bottom is not the last.
            Assert.True(dp.IsLastRowInCol(bottom, col) && !dp.IsLastRowInCol(bottom - 2, col));
        }
        // Last-row cells come in column order, 1 to 7.
        Assert.Equal(Enumerable.Range(1, 7).Select(dp.GetLastGemNameInCol), dp.GetAllRowColInLastRow().Cast<RowCol>().Select(r => r.name));

        // col 3 loses r12c3 and r8c3, col 4 r13c4: the gems above fall two rows per gem lost below them
        Hashtable table = Core.GetGemsToMoveByStringList(new ArrayList { "r12c3", "r8c3", "r13c4" }, dp);
        Dictionary<string, int> expected = new Dictionary<string, int> { { "r10c3", 12 }, { "r6c3", 10 }, { "r4c3", 8 }, { "r2c3", 6 } };
        // Column 4 loses only its bottom cell, so each of r1c4 to r11c4 moves down two rows.
        for (int r = 1; r <= 11; r += 2) expected["r" + r + "c4"] = r + 2;
        Assert.Equal(expected.OrderBy(e => e.Key), ((ArrayList)table["array"]).Cast<Hashtable>().ToDictionary(h => (string)h["name"], h => (int)h["row"]).OrderBy(e => e.Key));
        Hashtable counter = (Hashtable)table["counter"];
        // counter holds the gems lost per column, keyed r_<col>: 2 in column 3, 1 in column 4.
        Assert.True(counter.Count == 2 && (int)counter["r_3"] == 2 && (int)counter["r_4"] == 1);
    }

    [Fact]
    public void Magic_Areas_NeighboursTwoRingsOnlyExistingCellsAndAll()
    {
        Begin("level=0", 1);
        GemClass g = Gem("r7c4");
        ArrayList five = Magic.GetListAffected(g, 5), ten = Magic.GetListAffected(g, 10);
        Assert.Equal(Names(Play.Gems().Where(n => Near(g, n))), Names(five));
        // Value 5 hits the neighbours; value 10 hits two rings, 6 + 12 cells for an inner gem such
        // as r7c4.
        Assert.Equal(6 + 12, ten.Count);
        // The outer ring reaches r3c4, two cells up, and r7c2, two columns over; the centre is in
        // neither list.
        Assert.True(five.Cast<string>().All(ten.Contains) && !ten.Contains(g.name) && !Magic.GetListAffected(g, 1).Contains(g.name) && ten.Contains("r3c4") && ten.Contains("r7c2"));
        // At the edge only existing cells count: r13c2 has three neighbours.
        Assert.Equal(new[] { "r11c2", "r12c1", "r12c3" }, Names(Magic.GetListAffected(Gem("r13c2"), 5)));
        // With no centre gem, every cell is affected.
        Assert.Equal(Names(Play.Gems()), Names(Magic.GetListAffected(null, 1)));
    }

    [Fact]
    public void ComboResources_GrowWithTheCombo_AndMagicPatternsAreRings()
    {
        Combo two = ComboResources.GetResourcesByCombo(2);
        Assert.True(two.points > 0 && two.mana > 0 && two.seconds > 0);
        // From a combo of 2 to 20, points rise strictly while mana and seconds never fall.
        for (int n = 3; n <= 20; n++)
        {
            Combo a = ComboResources.GetResourcesByCombo(n - 1), b = ComboResources.GetResourcesByCombo(n);
            Assert.True(b.points > a.points && b.mana >= a.mana && b.seconds >= a.seconds);
        }
        for (int face = 5; face < 20; face++)
        {
            int v = ComboResources.GetMagicByCombo(face);
            // For faces 5 to 19, magic values are multiples of 5, at least 5, and never drop.
            Assert.True(v >= 5 && v % 5 == 0 && v >= ComboResources.GetMagicByCombo(face - 1));
        }
    }
}
