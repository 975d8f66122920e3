/*
 * Exercises the map scene's prize wheel by clicking its buttons through Engine.Click, and
 * UIMovement's slide and clip moves. Arrange writes gold, spin cost, the rare slot index and eight
 * reward ids to PlayerPrefs before loading the map, and Open also waits 1 s for the panel to
 * settle. LandOn seeds UnityEngine.Random so the next spin stops on a chosen slot, and SpinTo
 * spins, waits for the wheel to stop and returns the single reward popup. The helpers find
 * children by fixed paths under Scaler/Scaler.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The prize wheel panel of the map scene, clicked as the player does, and UIMovement's moves.</summary>
public class MapTests : SceneTest
{
    /// <summary>
    /// Both paths are relative to the panel returned by Panel.
    /// </summary>
    private const string SpinPath = "RewardTable/Button", ClosePath = "Button_Close";

    [Fact]
    public void OpeningMovesThePanelInAndLaysOutTheSlotsAndTheFreeSpin()
    {
        // LastLevel 32 hides the explanation text; the level-31 case below expects it shown.
        PlayerPrefs.SetInt("LastLevel", 32);
        TurnTableManager wheel = Arrange(0, 0, 3, 9, 1, 2, 3, 4, 5, 6, 7);
        Transform panel = Panel(wheel);
        Image curtain = wheel.transform.Find("Scaler/Curtain").GetComponent<Image>();
        // One frame in, the panel's parent is still hidden and only the pop sound has played;
        // within 0.25 s it shows while the curtain is half faded in.
        Engine.Step(1f / 60f);
        Assert.False(panel.parent.gameObject.activeSelf);
        Assert.Equal(new[] { "UI_PopShow" }, Engine.PlayedSounds);
        Run(0.25f);
        Assert.True(panel.parent.gameObject.activeSelf);
        Assert.InRange(curtain.color.a, 0.01f, 0.99f);
        Assert.True(panel.GetComponent<Animation>().IsPlaying("UI_MoveIn"));
        Run(0.5f);
        Assert.Equal(1f, curtain.color.a);
        Assert.False(panel.Find("WoodBoard/Text_Explain").gameObject.activeSelf);
        // Rewards 9, 1, 2, 3, ... with rare position 3: the first entry trades places with slot 3,
        // so slot 0 shows Reward3 and slot 3 shows reward 9 with its rare sprite and mark.
        Assert.Equal(new[] { "Reward3", "Reward1", "Reward2", "Reward9_Rare*", "Reward4", "Reward5", "Reward6", "Reward7" }, Slots(wheel));
        Assert.True(panel.Find(SpinPath + "/Text_Free").gameObject.activeSelf);
        Assert.False(panel.Find(SpinPath + "/Image_Gold").gameObject.activeSelf);
    }

    [Fact]
    public void BelowLevel32TheExplanationStaysAndAPriceOf1Shows()
    {
        PlayerPrefs.SetInt("LastLevel", 31);
        TurnTableManager wheel = Open(0, 1, 0, 2, 9, 1, 3, 4, 5, 6, 7);
        Transform panel = Panel(wheel);
        Assert.True(panel.Find("WoodBoard/Text_Explain").gameObject.activeSelf);
        // With rare position 0 no entry moves; slot 0 gets the rare mark, and reward 9 off the
        // rare slot keeps its plain sprite.
        Assert.Equal(new[] { "Reward2*", "Reward9", "Reward1", "Reward3", "Reward4", "Reward5", "Reward6", "Reward7" }, Slots(wheel));
        Assert.False(panel.Find(SpinPath + "/Text_Free").gameObject.activeSelf);
        Assert.Equal("x1", Price(wheel));
    }

    [Fact]
    public void SpinPaysTurnsSixTurnsToTheSlotBurnsTheCandlesAndShowsThePrize()
    {
        // Gold 100 against a cost of 100: the spin takes all of it and lights both candles at
        // once.
        TurnTableManager wheel = Open(100, 100, 3, 9, 1, 2, 3, 4, 5, 6, 7);
        Transform panel = Panel(wheel), tables = panel.Find("RewardTable/Tables");
        LandOn(3);
        Engine.Click(Button(wheel, SpinPath));
        Assert.Equal(0, PlayerPrefs.GetInt("Gold"));
        Assert.NotNull(panel.Find("Candle1/CandleLight(Clone)"));
        Assert.NotNull(panel.Find("Candle2/CandleLight(Clone)"));
        // A second spin click and a close click while turning are ignored: no errors, the wheel
        // still exists and Spin_Start plays once.
        Engine.Click(Button(wheel, SpinPath));
        Engine.Click(Button(wheel, ClosePath));
        // 270 frames of 1/60 s cover 4.5 s. Each frame's change of z is wrapped into -180..180 so
        // crossing 0/360 adds no jump: z from 10 to 350 gives ((340 % 360) + 540) % 360 - 180 =
        // -20.
        float turned = 0, last = 0;
        for (int frame = 0; frame < 270; frame++)
        {
            Engine.Step(1f / 60f);
            float z = tables.localRotation.eulerAngles.z;
            turned += ((z - last) % 360 + 540) % 360 - 180;
            last = z;
        }
        Assert.Empty(Engine.Errors);
        // Six full turns backwards, -2160, plus three slots of 45 degrees to reach slot 3 gives
        // -2025, allowed 15 degrees either way.
        Assert.InRange(turned, -2160 + 3 * 45 - 15, -2160 + 3 * 45 + 15);
        Assert.Null(panel.Find("Candle1/CandleLight(Clone)"));
        Assert.Null(panel.Find("Candle2/CandleLight(Clone)"));
        PopupReward popup = Popup();
        Assert.Equal("PopupReward(Clone)", popup.name);
        Assert.Equal("Reward9", popup.m_RewardImage.sprite.name);
        // Reward 9 on the rare slot pays 150, yet gold stays 0 until a popup button is clicked.
        Assert.Equal("x150", popup.m_CountText.text);
        Assert.Equal(0, PlayerPrefs.GetInt("Gold"));
        Assert.Empty(Shops());
        Assert.True(wheel != null);
        Assert.Equal(new[] { "Spin_Result", "Spin_Start", "UI_PopShow", "UI_PopShow" }, Engine.PlayedSounds.OrderBy(s => s));
    }

    [Fact]
    public void SpinWithoutEnoughGoldOpensTheShopAndPaysNothing()
    {
        // 49 gold against a cost of 50: each spin click opens another shop, nothing is paid and
        // the wheel does not turn.
        TurnTableManager wheel = Open(49, 50, 3, 9, 1, 2, 3, 4, 5, 6, 7);
        Engine.Click(Button(wheel, SpinPath));
        Run(4.5f);
        Assert.Equal(49, PlayerPrefs.GetInt("Gold"));
        Assert.Single(Shops());
        Assert.Empty(Object.FindObjectsOfType<PopupReward>());
        Assert.DoesNotContain("Spin_Start", Engine.PlayedSounds);
        Assert.Equal(0f, Panel(wheel).Find("RewardTable/Tables").localRotation.eulerAngles.z);
        Engine.Click(Button(wheel, SpinPath));
        Assert.Equal(2, Shops().Length);
    }

    [Fact]
    public void ClaimGrantsOnceDoubleGrantsTwiceAndEachSpinCostsMore()
    {
        TurnTableManager wheel = Open(0, 0, 3, 9, 1, 2, 3, 4, 5, 6, 7);
        Animation headButton = HeadInMap.Instance.m_TurnRewardButton;
        Assert.True(headButton.enabled);
        // The free spin lands on the rare slot 3 for 150 gold; Claim pays it and the following
        // Double click adds nothing.
        PopupReward first = SpinTo(wheel, 3);
        Engine.Click(PopupButton(first, "Button_Claim"));
        Engine.Click(PopupButton(first, "Button_Double"));
        Assert.Equal(150, PlayerPrefs.GetInt("Gold"));
        Assert.Equal(0f, Panel(wheel).Find("RewardTable/Tables").localRotation.eulerAngles.z);
        // After the free spin the price reads x50 and the head button's animation is disabled.
        Assert.Equal("x50", Price(wheel));
        Assert.False(headButton.enabled);
        Run(1f);
        Assert.True(first == null);
        PopupReward second = SpinTo(wheel, 0);
        // The second spin costs 50 (150 to 100) and lands on slot 0, which holds reward 3 with
        // count 1; Double grants it twice and the next price rises to x100.
        Assert.Equal(100, PlayerPrefs.GetInt("Gold"));
        Assert.Equal("Reward3", second.m_RewardImage.sprite.name);
        Assert.Equal("x1", second.m_CountText.text);
        Engine.Click(PopupButton(second, "Button_Double"));
        Assert.Equal(2, PlayerPrefs.GetInt("PreItem3"));
        Assert.Equal(100, PlayerPrefs.GetInt("Gold"));
        Assert.Equal("x100", Price(wheel));
        Run(1f);
    }

    [Theory]
    [InlineData(0, "PreItem0", 1)]
    [InlineData(1, "PreItem1", 1)]
    [InlineData(2, "PreItem2", 1)]
    [InlineData(3, "PreItem3", 1)]
    [InlineData(4, "ToolHammer", 1)]
    [InlineData(5, "ToolExchangeItems", 1)]
    [InlineData(6, "ToolFlyBroom", 1)]
    [InlineData(7, "ToolResetAllItems", 1)]
    [InlineData(8, "ToolMagicCap", 1)]
    [InlineData(9, "Gold", 50)]
    public void ClaimGrantsEachKindOfPrize(int reward, string key, int count)
    {
        // All eight slots hold the same reward and the landing slot 5 is not the rare position 0,
        // so the count is the plain one: 50 for gold, 1 for anything else.
        TurnTableManager wheel = Open(0, 0, 0, Enumerable.Repeat(reward, 8).ToArray());
        PopupReward popup = SpinTo(wheel, 5);
        Assert.Equal("x" + count, popup.m_CountText.text);
        Engine.Click(PopupButton(popup, "Button_Claim"));
        Run(1f);
        Assert.Equal(count, PlayerPrefs.GetInt(key));
    }

    [Fact]
    public void CloseMovesThePanelOutAndAsksForAnInterstitial()
    {
        TurnTableManager wheel = Open(500, 100, 3, 9, 1, 2, 3, 4, 5, 6, 7);
        Transform panel = Panel(wheel);
        Image curtain = wheel.transform.Find("Scaler/Curtain").GetComponent<Image>();
        // Console output is captured around the close click to read the interstitial request line;
        // the writer is restored in finally so output after this click is not lost.
        TextWriter console = System.Console.Out;
        var log = new StringWriter();
        System.Console.SetOut(log);
        try { Engine.Click(Button(wheel, ClosePath)); }
        finally { System.Console.SetOut(console); }
        Assert.Contains("no interstitial ad shown for 'main'", log.ToString());
        // After closing, further spin and close clicks do nothing: no spin sound, gold unchanged;
        // the curtain fades out while UI_MoveOut plays and the wheel is destroyed about 1 s after
        // closing.
        Engine.Click(Button(wheel, SpinPath));
        Engine.Click(Button(wheel, ClosePath));
        Run(0.5f);
        Assert.InRange(curtain.color.a, 0.01f, 0.99f);
        Assert.True(panel.GetComponent<Animation>().IsPlaying("UI_MoveOut"));
        Assert.True(wheel != null);
        Run(0.5f);
        Assert.True(wheel == null);
        Assert.Equal(500, PlayerPrefs.GetInt("Gold"));
        Assert.DoesNotContain("Spin_Start", Engine.PlayedSounds);
    }

    [Fact]
    public void SlidesAndShopItemsMoveAndTheMoverIsOneHiddenObjectThatOutlivesALoad()
    {
        Scenes.Map();
        Run(1f);
        UIMovement move = UIMovement.GetInstance();
        GameObject a = Piece("A"), b = Piece("B"), c = Piece("C"), d = Piece("D");
        // UIMoveIn hides the object at once and on the next frame shows it 3200 up, then slides it
        // to 0 within the 0.5 s.
        move.UIMoveIn(a, Vector2.up, 0.5f);
        Assert.False(a.activeSelf);
        Engine.Step(1f / 60f);
        Assert.True(a.activeSelf);
        Assert.Equal(3200f, a.transform.position.y);
        move.UIMoveOut(b, Vector2.right, 0.5f);
        move.UIMoveOut(c, Vector2.up * -1, 0.5f, c.transform.parent.gameObject);
        // c passes its curtain parent and loses the curtain by 0.4 s; d passes the parent and a
        // null last argument and keeps it. Both are destroyed by 0.7 s, while b has moved to x
        // 1800 but still exists.
        move.UIMoveOut(d, Vector2.right * -1, 0.5f, d.transform.parent.gameObject, null);
        Run(0.4f);
        Assert.Null(c.transform.parent.Find("Curtain"));
        Assert.NotNull(d.transform.parent.Find("Curtain"));
        Run(0.3f);
        Assert.Equal(0f, a.transform.position.y, 2);
        Assert.Equal(1800f, b.transform.position.x, 2);
        Assert.True(c == null && d == null && b != null);

        GameObject[] items = Enumerable.Range(0, 5).Select(i => Piece("Item" + i)).ToArray();
        // MoveItems hides every item's parent and brings them in one after another: when the first
        // is shown the fifth is still hidden, and 0.8 s later all play UI_MoveIn_ShopItems.
        move.MoveItems(items);
        Assert.All(items, i => Assert.False(i.transform.parent.gameObject.activeSelf));
        while (!items[0].transform.parent.gameObject.activeSelf) Engine.Step(1f / 60f);
        Assert.False(items[4].transform.parent.gameObject.activeSelf);
        Run(0.8f);
        Assert.All(items, i => Assert.True(i.transform.parent.GetComponent<Animation>().IsPlaying("UI_MoveIn_ShopItems")));

        Assert.Same(move, UIMovement.GetInstance());
        // The mover is hidden and not saved, and GetInstance returns this same single object after
        // the map is loaded again.
        Assert.Equal(HideFlags.HideAndDontSave, move.gameObject.hideFlags);
        Scenes.Map();
        Run(1f);
        Assert.Same(move, UIMovement.GetInstance());
        Assert.Single(Object.FindObjectsOfType<UIMovement>());
    }

    [Theory]
    [InlineData("Challenge", true, "")]
    [InlineData("Popup", true, "Parent")]
    [InlineData("Paper", true, "Root")]
    [InlineData("Paper", false, "Root")]
    public void ClipMovesFadePlayTheirClipsAndCleanUp(string kind, bool withCurtain, string gone)
    {
        Scenes.Map();
        Run(1f);
        UIMovement move = UIMovement.GetInstance();
        GameObject go = Piece("Root", withCurtain), parent = go.transform.parent.gameObject, root = parent.transform.parent.gameObject;
        Image image = go.GetComponent<Image>();
        // Cleared so the pop-sound check sees only the sound of this move.
        Engine.PlayedSounds.Clear();
        (kind == "Challenge" ? move.UI_MoveIn_Challenge : kind == "Popup" ? (System.Action<GameObject>)move.UI_MoveIn_Popup : move.UI_MoveIn_Paper)(go);
        Assert.Equal(0f, image.color.a);
        // Challenge and Popup make the curtain opaque at once; Paper leaves it transparent.
        if (withCurtain) Assert.Equal(kind == "Paper" ? 0f : 1f, parent.transform.Find("Curtain").GetComponent<Image>().color.a);
        Run(0.1f);
        Assert.True(go.GetComponent<Animation>().IsPlaying("UI_MoveIn_" + kind));
        Assert.Equal(kind == "Popup", Engine.PlayedSounds.Contains("UI_PopShow"));
        Run(0.8f);
        Assert.Equal(1f, image.color.a);
        (kind == "Challenge" ? move.UI_MoveOut_Challenge : kind == "Popup" ? (System.Action<GameObject>)move.UI_MoveOut_Popup : move.UI_MoveOut_Paper)(go);
        Run(0.3f);
        Assert.InRange(image.color.a, 0f, 0.99f);
        // Paper plays no out clip but shrinks the object slightly while it fades.
        if (kind != "Paper") Assert.True(go.GetComponent<Animation>().IsPlaying("UI_MoveOut_" + kind));
        else Assert.InRange(go.transform.localScale.x, 0.9f, 0.99f);
        Run(0.8f);
        Assert.Equal(0f, image.color.a);
        // "" keeps root and parent, "Parent" destroys the parent only, "Root" destroys the root
        // and with it the parent.
        Assert.Equal(new[] { gone != "Root", gone == "" }, new[] { root != null, parent != null });
    }

    private static TurnTableManager Arrange(int gold, int cost, int rarePos, params int[] rewards)
    {
        PlayerPrefs.SetInt("Gold", gold);
        PlayerPrefs.SetInt("TurnCost", cost);
        PlayerPrefs.SetInt("TurnRarePos", rarePos);
        // rewards needs at least eight entries; only the first eight are stored.
        for (int i = 0; i < 8; i++) PlayerPrefs.SetInt("TurnReward" + i, rewards[i]);
        return Scenes.Map();
    }

    private static TurnTableManager Open(int gold, int cost, int rarePos, params int[] rewards)
    {
        TurnTableManager wheel = Arrange(gold, cost, rarePos, rewards);
        Run(1f);
        return wheel;
    }

    /// <summary>Seeds the engine's random numbers so that the next spin (its first draw) stops at the slot.</summary>
    private static void LandOn(int slot)
    {
        int seed = 0;
        // Tries seeds 1, 2, ... until the first Range(0, 8) draw equals slot, then seeds again
        // with that value because the search itself used up that draw.
        do UnityEngine.Random.InitState(++seed); while (UnityEngine.Random.Range(0, 8) != slot);
        UnityEngine.Random.InitState(seed);
    }

    private static PopupReward SpinTo(TurnTableManager wheel, int slot)
    {
        LandOn(slot);
        Engine.Click(Button(wheel, SpinPath));
        Run(4.5f);
        return Popup();
    }

    /// <summary>
    /// Panel and the helpers after it resolve fixed child paths, so a renamed child makes Find
    /// return null and the test fail.
    /// </summary>
    private static Transform Panel(TurnTableManager wheel) { return wheel.transform.Find("Scaler/Scaler"); }
    private static GameObject Button(TurnTableManager wheel, string path) { return Panel(wheel).Find(path).gameObject; }
    private static string Price(TurnTableManager wheel) { return Panel(wheel).Find(SpinPath + "/Image_Gold/Text_Gold").GetComponent<Text>().text; }
    private static PopupReward Popup() { return Object.FindObjectsOfType<PopupReward>().Single(); }
    private static GameObject PopupButton(PopupReward popup, string name) { return popup.transform.Find("Panel/" + name).gameObject; }
    private static Image[] Shops() { return Object.FindObjectsOfType<Image>().Where(i => i.name == "Shop(Clone)").ToArray(); }

    /// <summary>What each wheel position shows, clockwise from the top; a rare slot is marked *.</summary>
    private static string[] Slots(TurnTableManager wheel)
    {
        var shown = new string[8];
        foreach (TableManager slot in Panel(wheel).Find("RewardTable/Tables").gameObject.GetComponentsInChildren<TableManager>())
            shown[Mathf.RoundToInt((360 - slot.transform.localRotation.eulerAngles.z) / 45) % 8] =
                slot.m_RewardImage.sprite.name + (slot.m_RareMark.activeSelf ? "*" : "");
        return shown;
    }

    /// <summary>A panel made in the scene: Root/Parent with a "Curtain" (if asked) and the moving "Go".</summary>
    private static GameObject Piece(string name, bool withCurtain = true)
    {
        GameObject parent = new GameObject("Parent");
        // Local position, rotation and scale are kept under the new root rather than the world
        // ones.
        parent.transform.SetParent(new GameObject(name).transform, false);
        if (withCurtain) Child(parent, "Curtain");
        return Child(parent, "Go");
    }

    private static GameObject Child(GameObject parent, string name)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent.transform, false);
        // Each child gets an Image so the moves have a colour alpha to fade and the tests one to
        // read.
        go.AddComponent<Image>();
        return go;
    }
}
