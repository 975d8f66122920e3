/*
 * Drives each tool through board clicks. Aim builds one level scene per test instance with collect
 * mode off, grants two uses of the tool in PlayerPrefs and switches the board to useTools.
 * Engine.MouseUp then clicks an item, and Run advances frames. Between steps the tests read Spine
 * tracks, played sounds, remaining uses and the board state.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The tools, aimed by the player's clicks while the board is in useTools.</summary>
public class ToolTests : SceneTest
{
    /// <summary>
    /// Created by the first Aim call in a test, so a second Aim in the same test reuses the same
    /// board.
    /// </summary>
    private LevelScene m_Scene;

    private void Aim(M_Tool_Type tool)
    {
        if (m_Scene == null)
        {
            m_Scene = Scenes.Level(level => level.isMod_Collect = false);
            Run(0.1f);
        }
        // Starting at 2 lets each test prove that exactly one use was spent by expecting 1
        // afterwards.
        PlayerPrefs.SetInt("Tool" + tool, 2);
        m_Scene.Board.m_tool_Type = tool;
        m_Scene.Board.m_gameState = M_GameState.useTools;
    }

    /// <summary>
    /// Returns every live ToolAnimation in the scene, so tests can count the tools a click spawned.
    /// </summary>
    private static ToolAnimation[] Tools()
    {
        return Object.FindObjectsOfType<ToolAnimation>();
    }

    /// <summary>
    /// Returns the name of the animation on a Spine track, or null when the track is idle, for
    /// comparison with M_Functions names.
    /// </summary>
    private static string Playing(ToolAnimation tool, int track)
    {
        Spine.TrackEntry entry = tool.GetComponent<SkeletonAnimation>().state.GetCurrent(track);
        return entry == null ? null : entry.ToString();
    }

    [Fact]
    public void TheHammerKnocksOutTheClickedItemThenTheBroomSweepsARow()
    {
        Aim(M_Tool_Type.Hammer);
        GameObject item = m_Scene.Board.ItemPool[2, 3];
        Engine.MouseUp(item);
        ToolAnimation hammer = Tools().Single();
        Assert.Equal(new Vector3(-320, -160, -6), hammer.transform.position);
        Run(0.2f);
        Assert.Equal(M_Functions.Tool_Hammer_Launch, Playing(hammer, 0));
        Run(0.4f);
        // By 0.6 s the hit has emptied the cell, spent a use and left the board waiting for a
        // refill.
        Assert.Null(m_Scene.Board.ItemPool[2, 3]);
        Assert.Contains("Audio_Tool1", Engine.PlayedSounds);
        Assert.Equal(1, PlayerPrefs.GetInt("ToolHammer"));
        Assert.Equal(M_GameState.waitToCreateNew, m_Scene.Board.m_gameState);
        Run(0.4f);
        // Unity's overloaded == reports destroyed objects as null, so this confirms that both the
        // hammer and the item were destroyed.
        Assert.True(hammer == null && item == null);

        // Reuses the same scene: the broom empties all of row 5 but leaves row 4 alone.
        Aim(M_Tool_Type.FlyBroom);
        Engine.MouseUp(m_Scene.Board.ItemPool[6, 5]);
        Run(0.7f);
        for (int x = 0; x < 9; x++) Assert.Null(m_Scene.Board.ItemPool[x, 5]);
        Assert.NotNull(m_Scene.Board.ItemPool[6, 4]);
        Assert.Contains("Audio_Tool3", Engine.PlayedSounds);
        Assert.Equal(1, PlayerPrefs.GetInt("ToolFlyBroom"));
    }

    [Fact]
    public void TheHammerOnAStoneBreaksALayerAndClicksOutsideToolsDoNothing()
    {
        Aim(M_Tool_Type.Hammer);
        // While the board is in playing, clicks must not spawn a tool, as the empty Tools() check
        // after the two clicks shows.
        m_Scene.Board.m_gameState = M_GameState.playing;
        GameObject stone = BoardTests.PlaceBlock(m_Scene, m_Scene.Board.m_Blocks[0], 4, 4, M_SquareState.Block2);
        Run(0.6f);
        Engine.MouseUp(stone);
        Engine.MouseUp(m_Scene.Board.ItemPool[1, 1]);
        Assert.Empty(Tools());
        m_Scene.Board.m_gameState = M_GameState.useTools;
        Engine.MouseUp(stone);
        Run(0.7f);
        // One hammer hit lowers a two-layer stone to one layer and replaces the item object, while
        // the neighbour at [3, 4] survives.
        Assert.Equal(M_SquareState.Block1, m_Scene.Board.FloorPool[4, 4].SquareState);
        Assert.NotSame(stone, m_Scene.Board.ItemPool[4, 4]);
        Assert.NotNull(m_Scene.Board.ItemPool[3, 4]);
    }

    [Fact]
    public void TheMagicCapTakesEveryItemOfTheClickedColourThenLeaves()
    {
        Aim(M_Tool_Type.MagicCap);
        GameObject clicked = m_Scene.Board.ItemPool[0, 0];
        M_ItemColor color = clicked.GetComponent<ItemManager>().m_Color;
        // Counts the items of other colours before the click. Afterwards, exactly that many items
        // should remain.
        int others = m_Scene.Board.ItemPool.Cast<GameObject>().Count(i => i.GetComponent<ItemManager>().m_Color != color);
        Engine.MouseUp(clicked);
        Run(0.1f);
        ToolAnimation cap = Tools().Single();
        // The cap plays its in, loop and out phases on tracks 1, 2 and 3.
        Assert.Equal(M_Functions.Tool_MagicCap_Launch_In, Playing(cap, 1));
        Assert.Contains("Audio_Tool5", Engine.PlayedSounds);
        Run(0.6f);
        Assert.Equal(M_Functions.Tool_MagicCap_Launch_Loop, Playing(cap, 2));
        Assert.Equal(M_Functions.Tool_MagicCap_Launch_Out, Playing(cap, 3));
        Assert.Equal(others, m_Scene.Board.ItemPool.Cast<GameObject>().Count(i => i != null));
        Assert.Equal(1, PlayerPrefs.GetInt("ToolMagicCap"));
        Run(0.6f);
        Assert.True(cap == null);
    }

    [Fact]
    public void TheMirrorPlaysItsAnimationAndSoundAndIsSpent()
    {
        Aim(M_Tool_Type.ResetAllItems);
        Engine.MouseUp(m_Scene.Board.ItemPool[4, 4]);
        Run(0.1f);
        ToolAnimation mirror = Tools().Single();
        Assert.Equal(M_Functions.Tool_Mirror_Launch_Top, Playing(mirror, 1));
        Assert.Contains("Audio_Tool4", Engine.PlayedSounds);
        Run(1f);
        Assert.True(mirror == null);
        Assert.Equal(1, PlayerPrefs.GetInt("ToolResetAllItems"));
    }

    [Fact]
    public void TwoHandsSwapTheClickedItems()
    {
        Aim(M_Tool_Type.ExchangeItems);
        GameObject left = m_Scene.Board.ItemPool[1, 2], right = m_Scene.Board.ItemPool[7, 2];
        // A second click on the same item spawns nothing. Hands appear only once a different item
        // is picked.
        Engine.MouseUp(left);
        Engine.MouseUp(left);
        Assert.Empty(Tools());
        Engine.MouseUp(right);
        ToolAnimation[] hands = Tools();
        Assert.Equal(2, hands.Length);
        // The two hands face opposite ways, one unrotated and one turned 180 degrees about y.
        // Rounding absorbs float noise in the Euler angles.
        Assert.Equal(new[] { 0f, 180f }, hands.Select(h => (float)Mathf.RoundToInt(h.transform.localRotation.eulerAngles.y)).OrderBy(y => y));
        Run(1.05f);
        // Mid-flight, the left item hangs from the left hand's ItemBone.
        Assert.Same(hands.Single(h => h.transform.position.x < 0).transform.Find("ItemBone"), left.transform.parent);
        Run(4f);
        Assert.Same(right, m_Scene.Board.ItemPool[1, 2]);
        Assert.Same(left, m_Scene.Board.ItemPool[7, 2]);
        // After landing, the item is back under the board at full scale. Both position assertions
        // fit 160 units per cell from -640: column 7 gives 480 and row 2 gives -320.
        Assert.Equal(new Vector3(480, -320, 0), left.transform.localPosition);
        Assert.Same(m_Scene.Board.transform, left.transform.parent);
        Assert.Equal(1f, left.transform.localScale.x, 2);
        // Each hand plays the drop sound once, so two hands give two sounds.
        Assert.Equal(2, Engine.PlayedSounds.Count(s => s == "Audio_Tool2"));
        Assert.Equal(1, PlayerPrefs.GetInt("ToolExchangeItems"));
        Assert.Equal(M_GameState.waitToCreateNew, m_Scene.Board.m_gameState);
        Assert.Empty(Tools());
    }

    /// <summary>
    /// Spawns a hand from the board's tool prefab at the item and attaches the item, skipping the
    /// click path so a test can choose each target.
    /// </summary>
    private ToolAnimation Hand(GameObject item)
    {
        GameObject hand = Object.Instantiate(m_Scene.Board.m_Tool, item.transform.position, Quaternion.identity) as GameObject;
        hand.GetComponent<ToolAnimation>().InitExhangeHand(item);
        return hand.GetComponent<ToolAnimation>();
    }

    [Fact]
    public void HandsLandingTogetherDropOnceAndCloseItemsStay()
    {
        Aim(M_Tool_Type.ExchangeItems);
        GameObject a = m_Scene.Board.ItemPool[3, 3], b = m_Scene.Board.ItemPool[3, 4], c = m_Scene.Board.ItemPool[6, 6];
        // a and b travel to each other's places, so both hands land together.
        Hand(a).StartExchange(b.transform.position, false);
        Hand(b).StartExchange(a.transform.position, false);
        ToolAnimation still = Hand(c);
        // c's target is only 40 units away; after 3 s its hand is still looping and still holds c.
        still.StartExchange(c.transform.position + new Vector3(40, 0, 0), false);
        Run(3f);
        Assert.Same(b, m_Scene.Board.ItemPool[3, 3]);
        // Two hands landing together play the drop sound once in total.
        Assert.Single(Engine.PlayedSounds, "Audio_Tool2");
        Assert.Equal(M_Functions.Tool_Hand_Move_Loop, Playing(still, 2));
        Assert.Same(still.transform.Find("ItemBone"), c.transform.parent);
    }

    [Fact]
    public void AnInitialisedToolPlaysTheGivenAnimation()
    {
        Aim(M_Tool_Type.Hammer);
        // A tool built straight from the prefab spends no use, so ToolHammer stays at 2 and all 81
        // items remain.
        GameObject radar = Object.Instantiate(m_Scene.Board.m_Tool, Vector2.zero, Quaternion.identity) as GameObject;
        radar.GetComponent<ToolAnimation>().InitToolAnimation(M_Functions.Tool_Mirror_Launch_Middle);
        Run(0.5f);
        Assert.Equal(M_Functions.Tool_Mirror_Launch_Middle, radar.GetComponent<SkeletonAnimation>().AnimationName);
        Run(0.6f);
        // The tool destroys itself once its animation ends, within 1.1 s.
        Assert.True(radar == null);
        Assert.Equal(2, PlayerPrefs.GetInt("ToolHammer"));
        Assert.Equal(81, m_Scene.Board.ItemPool.Cast<GameObject>().Count(i => i != null));
    }
}
