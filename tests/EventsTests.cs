/*
 * Drives the label queue, the name-keyed Messenger, pointer input and the gem flip, and asserts
 * what each one visibly does. The label tests start a game with Play.Start and queue labels with
 * SetText. They then advance the queue either by waiting on the host clock or by calling Continue
 * directly, and read the result through LabelShown. The Messenger tests start no game and use the
 * shared MessengerInternal.eventTable, so names they add stay there until a later Play.Start
 * clears the table. The pointer and gem tests first enter stage 1 through the map and the progress
 * pop-up, then act on the built scene.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;
using L = Labels.TypesLabel;

public class EventsTests
{
    /// <summary>
    /// Gives the sprite name of the label on screen, which carries folder, language and label as in
    /// "Labels/ES/NICE", or "none" when the label object is inactive.
    /// </summary>
    static string LabelShown()
    {
        SpriteRenderer text = Scene.Labels.labelText;
        // activeSelf is checked first, so a hidden label reads "none" whatever sprite it still
        // holds.
        return text.gameObject.activeSelf ? text.sprite.name : "none";
    }

    // Queued labels show one after another, each when the Animator's clip sends Continue.
    [Fact]
    public void Labels_ShowOneAfterAnotherInTheCurrentLanguage()
    {
        // language=ES is stored as a string pref, because Play.Start keeps only integer values as
        // ints.
        Play.Start("showHelp=0 language=ES");
        Scene.Labels.SetText(L.NICE);
        Scene.Labels.SetText(L.STAGECOMPLETE);
        // NICE shows at once, and STAGECOMPLETE waits in the queue behind it.
        Assert.Equal("Labels/ES/NICE", LabelShown());
        // 1.3 s of host time lets NICE's clip reach its Continue event, so the queue moves on to
        // STAGECOMPLETE.
        Play.Run("wait 1.3");
        Assert.Equal("Labels/ES/STAGECOMPLETE", LabelShown());
        Assert.True(Scene.Labels.backgroundLight.gameObject.activeSelf);
        // After 2.1 s more the queue is empty and the label object is hidden.
        Play.Run("wait 2.1");
        Assert.Equal("none", LabelShown());
        Scene.Labels.SetText(L.GREATJOB); // a pop-up resets the queue while the label plays
        // ResetLabels clears the label that is playing, so after the same 2.1 s nothing shows and
        // the log holds no exception line.
        Scene.Labels.ResetLabels();
        Play.Run("wait 2.1");
        Assert.Equal("none", LabelShown());
        Assert.DoesNotContain(Play.Log, l => l.StartsWith("Exception"));
    }

    // Order kept, nothing lost; repeats dropped except GEM; none after a closing label;
    // each label in the language current when it shows.
    [Fact]
    public void Labels_QueueKeepsOrderAndDropsOnlyRepeatsAndLateComers()
    {
        Play.Start("showHelp=0");
        // NICE and GEM are each queued twice in a row, and STONE is queued after GREATJOB.
        foreach (L l in new[] { L.NICE, L.NICE, L.AWESOME, L.GEM, L.GEM, L.FREEZE, L.GREATJOB, L.STONE })
        {
            Scene.Labels.SetText(l);
        }
        List<string> seen = new List<string>();
        // Steps the queue by calling Continue directly instead of waiting for the clip; the bound
        // of 8 keeps the loop finite if the queue never empties.
        for (int i = 0; i < 8 && LabelShown() != "none"; i++)
        {
            seen.Add(LabelShown());
            // The language is set before each Continue, so the next label takes it. On i == 2 it
            // becomes PT, and the second GEM shows as Labels/PT/GEM; the pass after that switches
            // back to EN.
            Lang.SetLanguageByString(i == 2 ? "PT" : "EN");
            Scene.Labels.Continue();
        }
        // The repeated NICE is gone, both GEMs remain, and STONE, queued behind GREATJOB, never
        // shows.
        Assert.Equal(new[] { "Labels/EN/NICE", "Labels/EN/AWESOME", "Labels/EN/GEM", "Labels/PT/GEM",
            "Labels/EN/FREEZE", "Labels/EN/GREATJOB" }, seen);
        // Once the queue has run dry, a new label shows at once.
        Scene.Labels.SetText(L.HURRYUP);
        Assert.Equal("Labels/EN/HURRYUP", LabelShown());
    }

    // Events by name with 0 to 3 arguments reach their listeners in order; removing works.
    [Fact]
    public void Messenger_DeliversZeroToThreeArgumentsInOrderAndRemoves()
    {
        List<string> got = new List<string>();
        Callback first = () => got.Add("a");
        Callback second = () => got.Add("b");
        // Two zero-argument listeners on one name check the delivery order. Each arity gets its
        // own name, because a name holds one signature.
        Messenger.AddListener("test.zero", first);
        Messenger.AddListener("test.zero", second);
        Messenger<int>.AddListener("test.one", x => got.Add("1:" + x));
        Messenger<int, string>.AddListener("test.two", (x, y) => got.Add("2:" + x + y));
        Messenger<int, string, bool>.AddListener("test.three", (x, y, z) => got.Add("3:" + x + y + z));

        Messenger.Broadcast("test.zero");
        Messenger<int>.Broadcast("test.one", 7);
        Messenger<int, string>.Broadcast("test.two", 8, "x");
        Messenger<int, string, bool>.Broadcast("test.three", 9, "y", true);
        // With first removed, the next broadcast adds only "b".
        Messenger.RemoveListener("test.zero", first);
        Messenger.Broadcast("test.zero");
        // Removing the last listener takes the name out of eventTable, and the broadcast after it
        // reaches no one without throwing.
        Messenger.RemoveListener("test.zero", second);
        Messenger.Broadcast("test.zero");

        // The bool is appended as "True", which gives "3:9yTrue".
        Assert.Equal(new[] { "a", "b", "1:7", "2:8x", "3:9yTrue", "b" }, got);
        Assert.False(MessengerInternal.eventTable.ContainsKey("test.zero"));
    }

    // Messenger refuses unknown removals, REQUIRE_LISTENER with no listener, other signatures.
    [Fact]
    public void Messenger_RefusesUnknownNamesAndOtherSignatures()
    {
        Callback none = () => { };
        // Removing from a name that was never registered throws ListenerException. A plain
        // broadcast to that name does nothing, but with REQUIRE_LISTENER it throws
        // BroadcastException.
        Assert.Throws<MessengerInternal.ListenerException>(() => Messenger.RemoveListener("test.unknown", none));
        Assert.Throws<MessengerInternal.BroadcastException>(() => Messenger.Broadcast("test.unknown", MessengerMode.REQUIRE_LISTENER));
        Messenger.Broadcast("test.unknown");

        // Once test.sig holds an int listener, adding, removing or broadcasting with any other
        // signature is refused.
        Messenger<int>.AddListener("test.sig", x => { });
        Assert.Throws<MessengerInternal.ListenerException>(() => Messenger.AddListener("test.sig", none));
        Assert.Throws<MessengerInternal.ListenerException>(() => Messenger<string>.AddListener("test.sig", s => { }));
        Assert.Throws<MessengerInternal.ListenerException>(() => Messenger.RemoveListener("test.sig", none));
        Assert.Throws<MessengerInternal.BroadcastException>(() => Messenger.Broadcast("test.sig"));
        Assert.Throws<MessengerInternal.BroadcastException>(() => Messenger<int, int>.Broadcast("test.sig", 1, 2));
        // A one-argument string broadcast is refused, while the matching int broadcast with
        // REQUIRE_LISTENER goes through.
        Assert.Throws<MessengerInternal.BroadcastException>(() => Messenger<string>.Broadcast("test.sig", "x", MessengerMode.REQUIRE_LISTENER));
        Messenger<int>.Broadcast("test.sig", 1, MessengerMode.REQUIRE_LISTENER);
    }

    // Press, move, release reach the ButtonEventManager under the pointer (the freezer's
    // bubble while charging); the right button is filtered out.
    [Fact]
    public void PointerEvents_ReachTheButtonUnderThePointerThroughTheMouseFilter()
    {
        // Enters stage 1 through the map and the progress pop-up, then waits 2 s before touching
        // the freezer.
        Play.Start("level=4 showHelp=0");
        Play.Run("tap Canvas/PanelMap/Stage1/Play", "tap Canvas/PanelProgressPopUP/ButtonContinue", "wait 2");
        List<string> got = new List<string>();
        ButtonEventManager freezer = Play.Get<ButtonEventManager>("Freezer");
        freezer.OnBegan += b => got.Add("began");
        freezer.OnMove += b => got.Add("move");
        freezer.OnEnd += b => got.Add("end");

        // A right-button click at the freezer's own screen position raises no event and leaves the
        // bubble hidden.
        Click(1, Camera.main.WorldToScreenPoint(Scene.Freezer.transform.position));
        Assert.Empty(got);
        Assert.False(Scene.Freezer.bubbleLabel.activeSelf);
        // A left click at the bottom-left screen corner misses the freezer, so it raises nothing
        // either.
        Click(0, Vector3.zero);
        Assert.Empty(got);
        // The host's tap yields the whole sequence in order: began, move, end.
        Play.Run("tap Freezer");
        Assert.Equal(new[] { "began", "move", "end" }, got);
        Assert.True(Scene.Freezer.bubbleLabel.activeSelf);
    }

    /// <summary>
    /// Presses and releases one mouse button at a screen point, running a frame after each, so the
    /// press and the release land in separate frames.
    /// </summary>
    static void Click(int button, Vector3 at)
    {
        Input.mousePosition = at;
        Input.PressMouse(button);
        Engine.RunFrame();
        Input.ReleaseMouse(button);
        Engine.RunFrame();
    }

    // GemAnim's animation events stop the clip, square the flip and broadcast ON_GEM_ROTATION.
    [Fact]
    public void GemFlip_EventsStopTheClipSquareTheFlipAndBroadcast()
    {
        Play.Start("level=4 showHelp=0");
        Play.Run("tap Canvas/PanelMap/Stage1/Play", "tap Canvas/PanelProgressPopUP/ButtonContinue", "wait 2");
        int heard = 0;
        Messenger.AddListener(GemAnim.ON_GEM_ROTATION, () => heard++);
        // Takes the first child of the display root and its Gem child, which carries the Animation
        // with the GemAnim state.
        GameObject gem = Magic.Display.GetChild(0).Find("Gem").gameObject;
        Animation clip = gem.GetComponent<Animation>();
        // Each event starts from an angle 7 degrees past its target: OnComplete180 must bring y
        // from 187 to 180, and OnComplete360 from 7 to 0, with x and z kept at 5 and 3.
        foreach (var (call, y) in new[] { ("OnComplete180", 180f), ("OnComplete360", 0f) })
        {
            // Speed is reset to 1 on each pass, so the zero read after the call comes from the
            // event itself.
            clip["GemAnim"].speed = 1f;
            gem.transform.localEulerAngles = new Vector3(5f, y + 7f, 3f);
            Play.Run($"call DisplayGems/{gem.transform.parent.name}/Gem GemAnim.{call}");
            Assert.Equal(0f, clip["GemAnim"].speed);
            Assert.Equal(new Vector3(5f, y, 3f), gem.transform.localEulerAngles);
        }
        // One broadcast per event gives 2.
        Assert.Equal(2, heard);
    }
}
