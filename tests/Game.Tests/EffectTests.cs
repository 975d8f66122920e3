/*
 * Drives MoveEffectManager's item effects in a level scene built by Scenes.Level and checks the
 * board state that results. Each test starts the scene through Start, then edits ItemPool,
 * FloorPool or the level settings directly, calls one effect and advances time with Run before
 * asserting. Paint recolours an item already on the board; Special instantiates a loose special
 * item from the scene's Book prefab. The board is a 9 by 9 grid of cells whose local positions are
 * ((x - 4) * 160, (y - 4) * 160), so cell (4, 4) is the centre.
 */
using System.Collections;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>MoveEffectManager's item effects in the level scene.</summary>
public class EffectTests : SceneTest
{
    /// <summary>
    /// Passes configure on to Scenes.Level so a test can change level settings such as goals or
    /// modes, then steps the engine 0.1 s so ItemPool and FloorPool are filled before the caller
    /// reads them.
    /// </summary>
    private static LevelScene Start(System.Action<LevelManager> configure = null)
    {
        LevelScene scene = Scenes.Level(configure);
        Engine.Run(0.1f);
        return scene;
    }

    /// <summary>
    /// Sets only m_Color on the item already in the cell and touches nothing else, so tests using
    /// it judge by colour-driven behaviour such as the death effect or the goal slot an item flies
    /// to.
    /// </summary>
    private static GameObject Paint(LevelScene scene, int x, int y, M_ItemColor color)
    {
        GameObject item = scene.Board.ItemPool[x, y];
        item.GetComponent<ItemManager>().m_Color = color;
        return item;
    }

    [Fact]
    public void ARemovedItemDiesWithTheEffectOfItsColourAndBreaksTheIceUnderIt()
    {
        LevelScene scene = Start();
        GameObject item = Paint(scene, 3, 3, M_ItemColor.Color_B);
        // Two ice layers, so a single removal is expected to take off exactly one and leave
        // Frozen1.
        scene.Board.FloorPool[3, 3].setState(M_SquareState.Frozen2);
        scene.Effects.removeItem(item, new Vector2(3, 3));
        // A null item at the same cell must be tolerated; the check below expects the floor still
        // at Frozen1 after both calls, so the null call breaks no second layer.
        scene.Effects.removeItem(null, new Vector2(3, 3));
        Assert.Equal(M_ItemAnimState.dead, item.GetComponent<ItemManager>().AnimState);
        Assert.Equal(M_SquareState.Frozen1, scene.Board.FloorPool[3, 3].SquareState);
        // By 0.4 s the item is destroyed (Unity's == null), and exactly one ItemDeadEffect clone
        // runs a track 1 animation whose name starts with the prefix for Color_B.
        Run(0.4f);
        Assert.True(item == null);
        SkeletonAnimation effect = Object.FindObjectsOfType<SkeletonAnimation>().Single(s => s.name == "ItemDeadEffect(Clone)");
        Assert.StartsWith("siwang_lan", effect.state.GetCurrent(1).ToString());
        // Another 0.5 s later the effect object still exists but is deactivated.
        Run(0.5f);
        Assert.False(effect.gameObject.activeSelf);
    }

    [Fact]
    public void OnALockedCellOnlyTheLockBreaks()
    {
        LevelScene scene = Start();
        GameObject item = scene.Board.ItemPool[2, 5];
        BoardTests.PlaceLock(scene, 2, 5, M_SquareState.Lock1);
        // The item is taken out of ItemPool before the call; on a locked cell removeItem is
        // expected to put it back in its cell, keep it in the stay state, and only lower the lock
        // to Normal.
        scene.Board.ItemPool[2, 5] = null;
        scene.Effects.removeItem(item, new Vector2(2, 5), 1, false, true);
        Assert.Same(item, scene.Board.ItemPool[2, 5]);
        Assert.Equal(M_ItemAnimState.stay, item.GetComponent<ItemManager>().AnimState);
        Assert.Equal(M_SquareState.Normal, scene.Board.FloorPool[2, 5].SquareState);
        Run(1f);
        Assert.True(item != null);
    }

    [Fact]
    public void AGoalItemFliesToItsSlotUntilTheSlotIsFull()
    {
        // Goal slot 1 needs 4. The first item has power 3, so its arrival counts 3; the created
        // item that follows takes the count only to 4, the target, and the slot is then full.
        LevelScene scene = Start(level => level.m_CollectionTargets[1] = 4);
        GameObject first = Paint(scene, 1, 1, M_ItemColor.Color_G);
        first.GetComponent<ItemManager>().m_Power = 3;
        scene.Effects.removeItem(first, new Vector2(1, 1));
        // At 0.3 s the item is still flying (listed in flyItems) and nothing is counted yet; the
        // count is added only when it arrives.
        Run(0.3f);
        Assert.Contains(first, scene.Board.flyItems.ToArray());
        Assert.Equal(0, scene.Head.m_Collected[1]);
        Run(2f);
        Assert.True(first == null);
        Assert.Equal(3, scene.Head.m_Collected[1]);
        Assert.Empty(scene.Board.flyItems);

        scene.Effects.CreateAndCollectItem(scene.Level.CertainItem(1), new Vector2(7, 7), 2, 0f, 0);
        Run(2f);
        Assert.Equal(4, scene.Head.m_Collected[1]);
        Assert.True(scene.Level.isCollection2Full);
        // With the slot full, a goal-coloured removal and a created goal item no longer fly: the
        // removed item is gone within 0.3 s and flyItems stays empty.
        GameObject late = Paint(scene, 2, 1, M_ItemColor.Color_G);
        scene.Effects.removeItem(late, new Vector2(2, 1));
        scene.Effects.CreateAndCollectItem(scene.Level.CertainItem(1), new Vector2(7, 7), 2, 0f, 0);
        Run(0.3f);
        Assert.True(late == null);
        Assert.Empty(scene.Board.flyItems);
    }

    [Fact]
    public void ASquareMarchItemFliesAtAnotherItemAndTakesItOut()
    {
        LevelScene scene = Start(level => level.isMod_Collect = false);
        GameObject piece = scene.Board.ItemPool[0, 0];
        piece.GetComponent<ItemManager>().ItemType = M_ItemType.SquareMarch;
        scene.Effects.removeItem(piece, Vector2.zero);
        // A SquareMarch removal raises no explosionCount and empties its own cell at once, playing
        // the bat sound.
        Assert.Equal(0, scene.Board.explosionCount);
        Assert.Null(scene.Board.ItemPool[0, 0]);
        Assert.Contains("BatFly", Engine.PlayedSounds);
        // Snapshot of the original objects, so the count below can tell how many of them survived
        // the flight.
        GameObject[] left = scene.Board.ItemPool.Cast<GameObject>().ToArray();
        Run(2.5f);
        Assert.True(piece == null);
        // 81 cells minus the emptied origin minus the one item hit leaves 79 originals; the board
        // also holds 79 because the refill has not run yet (state waitToCreateNew).
        Assert.Equal(79, left.Count(item => item != null));
        Assert.Equal(79, scene.Board.ItemPool.Cast<GameObject>().Count(item => item != null));
        Assert.Equal(M_GameState.waitToCreateNew, scene.Board.m_gameState);
    }

    [Fact]
    public void ASquareMarchItemWithNothingToHitIsDestroyed()
    {
        LevelScene scene = Start();
        // Marking every item dead leaves the SquareMarch piece no valid target, so it is expected
        // to vanish without any explosion.
        foreach (GameObject item in scene.Board.ItemPool) item.GetComponent<ItemManager>().AnimState = M_ItemAnimState.dead;
        GameObject piece = scene.Board.ItemPool[4, 4];
        piece.GetComponent<ItemManager>().ItemType = M_ItemType.SquareMarch;
        scene.Effects.removeItem(piece, new Vector2(4, 4));
        Run(0.1f);
        Assert.True(piece == null);
        Assert.Equal(0, scene.Board.explosionCount);
    }

    [Fact]
    public void ACrossPayloadBlastsTheTargetsRowAndColumn()
    {
        LevelScene scene = Start(level => level.isMod_Collect = false);
        GameObject piece = scene.Board.ItemPool[0, 0];
        // The coroutine is started directly rather than through removeItem, so the bookkeeping is
        // done by hand: empty the origin cell and count one explosion, which the effect must bring
        // back to 0.
        scene.Board.ItemPool[0, 0] = null;
        scene.Board.explosionCount++;
        scene.Effects.StartCoroutine(scene.Effects.squareMarchEffect(piece, new Vector2(5, 3), 1));
        Run(2.5f);
        // Row y = 3 and column x = 5 hold 9 cells each and share (5, 3), so 17 cells clear; with
        // (0, 0) already empty that is 18, leaving 81 - 18 = 63 items.
        for (int i = 0; i < 9; i++)
        {
            Assert.Null(scene.Board.ItemPool[i, 3]);
            Assert.Null(scene.Board.ItemPool[5, i]);
        }
        Assert.Equal(81 - 18, scene.Board.ItemPool.Cast<GameObject>().Count(item => item != null));
        Assert.Equal(0, scene.Board.explosionCount);
    }

    [Fact]
    public void BlessColourItemsFillTheBlessMeterWhichBlessesDistinctItems()
    {
        LevelScene scene = Start(level => level.m_BlessTarget = 4);
        GameObject bless = Paint(scene, 8, 8, M_ItemColor.Color_Y);
        bless.GetComponent<ItemManager>().m_Power = 2;
        // The bless item is taken off the board first, so it is not among the items that can be
        // blessed.
        scene.Board.ItemPool[8, 8] = null;
        scene.Effects.tryCollectItem(bless, new Vector2(8, 8), 0f, 1);
        Run(0.5f);
        // Taken after the first collection, when no item has risen yet; the check after the second
        // collection therefore counts only items that were already on the board.
        GameObject[] board = scene.Board.ItemPool.Cast<GameObject>().Where(item => item != null).ToArray();
        Assert.DoesNotContain(board, item => item.GetComponent<ItemManager>().m_Power > 1);
        scene.Effects.CreateAndCollectItem(bless, new Vector2(8, 8), 2, 0f, 0);
        Run(1f);
        GameObject[] blessed = board.Where(item => item.GetComponent<ItemManager>().m_Power > 1).ToArray();
        // Reaching the bless target of 4 blesses exactly three different items, each ending
        // between power 3 and 5, and each corner text showing the same number as m_Power.
        Assert.Equal(3, blessed.Length);
        foreach (GameObject item in blessed)
        {
            int power = item.GetComponent<ItemManager>().m_Power;
            Assert.InRange(power, 3, 5);
            Assert.Equal(power.ToString(), item.transform.Find("Item/Corner(Clone)/CornerText").GetComponent<TextMesh>().text);
        }
    }

    [Fact]
    public void GrowAndMagicGrassAddOnePower()
    {
        LevelScene scene = Start();
        GameObject item = scene.Board.ItemPool[6, 1];
        // Grow and MagicGrassAddPower each add one, so the item reaching 3 means it started at 1;
        // only one corner object must exist after both additions.
        scene.Effects.Grow(new Vector2(6, 1));
        scene.Effects.MagicGrassAddPower(item);
        Run(0.6f);
        Assert.Equal(3, item.GetComponent<ItemManager>().m_Power);
        Assert.Single(item.GetComponentsInChildren<CornerManager>());
        Assert.Equal("3", item.transform.Find("Item/Corner(Clone)/CornerText").GetComponent<TextMesh>().text);
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void AMatchRaisesGoalItemsOnItsCellsAndTheirNeighboursOnce(bool boss)
    {
        LevelScene scene = Start(level => level.isModBoss = boss);
        // Row y = 4 from x 3 to 6 is all red, (4, 5) above is blue and (4, 3) below is a red
        // CrossMarch; the match lists (4, 4) and (5, 4), each with 3.
        for (int x = 3; x <= 6; x++) Paint(scene, x, 4, M_ItemColor.Color_R);
        Paint(scene, 4, 5, M_ItemColor.Color_B);
        Paint(scene, 4, 3, M_ItemColor.Color_R).GetComponent<ItemManager>().ItemType = M_ItemType.CrossMarch;
        scene.Effects.CheckMarchBless(new ArrayList { new ArrayList { new Vector2(4, 4), 3 }, new ArrayList { new Vector2(5, 4), 3 } });
        int[] powers = new[] { new Vector2(3, 4), new Vector2(4, 4), new Vector2(5, 4), new Vector2(6, 4), new Vector2(4, 5), new Vector2(4, 3) }
            .Select(c => scene.Board.ItemPool[(int)c.x, (int)c.y].GetComponent<ItemManager>().m_Power).ToArray();
        // The four red row cells rise to 2 only once although (4, 4) and (5, 4) neighbour each
        // other; the blue neighbour rises only in boss mode; the CrossMarch stays at 1.
        Assert.Equal(new[] { 2, 2, 2, 2, boss ? 2 : 1, 1 }, powers);
    }

    [Fact]
    public void TheWaveShakesItemsInRangeButNotTheCentre()
    {
        LevelScene scene = Start();
        // Range 2 around (4, 4): (5, 4), one cell away, starts to wave and scales above 1, while
        // (7, 4), three away, stays; the centre keeps scale 1 and the wave ends within 0.5 s.
        scene.Effects.Explosion(new ArrayList { new M_Functions.MoveTerm { CenterPos = new Vector2(4, 4), range = 2 } });
        ItemManager Item(int x, int y) => scene.Board.ItemPool[x, y].GetComponent<ItemManager>();
        Assert.Equal(M_ItemAnimState.wave, Item(5, 4).AnimState);
        Assert.Equal(M_ItemAnimState.stay, Item(7, 4).AnimState);
        Run(0.1f);
        Assert.True(Item(5, 4).transform.localScale.x > 1.01f);
        Assert.Equal(1f, Item(4, 4).transform.localScale.x);
        Run(0.4f);
        Assert.Equal(M_ItemAnimState.stay, Item(5, 4).AnimState);
        // An empty list of terms must be accepted without error.
        scene.Effects.Explosion(new ArrayList());
    }

    [Fact]
    public void OneClickedItemAtATimeIsHighlighted()
    {
        LevelScene scene = Start();
        GameObject first = scene.Board.ItemPool[1, 2], second = scene.Board.ItemPool[2, 2], dead = scene.Board.ItemPool[3, 2];
        // Punching a second item releases the first: after 0.3 s only the second is in the click
        // state and enlarged, and exactly one looping ClickedSquare marker exists.
        scene.Effects.PunchEffect(first);
        scene.Effects.PunchEffect(second);
        Run(0.3f);
        Assert.Equal(M_ItemAnimState.stay, first.GetComponent<ItemManager>().AnimState);
        Assert.Equal(M_ItemAnimState.click, second.GetComponent<ItemManager>().AnimState);
        Animation marker = Object.FindObjectsOfType<Animation>().Single(a => a.name == "ClickedSquare(Clone)");
        Assert.Equal(WrapMode.Loop, marker.wrapMode);
        Assert.True(second.transform.localScale.x > 1.1f && first.transform.localScale.x < 1.01f);
        dead.GetComponent<ItemManager>().AnimState = M_ItemAnimState.dead;
        // A dead item is not highlighted; CleanPunchEffect then removes the marker and returns the
        // last clicked item to stay, and a second clean with nothing highlighted must not throw.
        scene.Effects.PunchEffect(dead);
        scene.Effects.CleanPunchEffect();
        Run(0.3f);
        Assert.DoesNotContain(Object.FindObjectsOfType<Animation>(), a => a.name == "ClickedSquare(Clone)");
        Assert.Equal(M_ItemAnimState.stay, second.GetComponent<ItemManager>().AnimState);
        scene.Effects.CleanPunchEffect();
    }

    [Fact]
    public void MergedItemsSettleAndANewFiveItemBecomesADragonThatDrops()
    {
        LevelScene scene = Start();
        GameObject merged = scene.Board.ItemPool[3, 4], five = scene.Board.ItemPool[4, 4];
        // Emptying (4, 3) gives the new five item a cell below to drop into; explosionCount 1
        // stands for the pending converge, which must return it to 0.
        Object.Destroy(scene.Board.ItemPool[4, 3]);
        scene.Board.ItemPool[4, 3] = null;
        scene.Board.FloorPool[3, 4].setState(M_SquareState.Frozen1);
        scene.Board.explosionCount = 1;
        scene.Effects.convergeTo(merged, new Vector2(4, 4), new Vector2(3, 4), false, false);
        scene.Effects.convergeTo(five, new Vector2(4, 4), new Vector2(4, 4), true, true);
        // The merging item breaks the ice under its own cell at once, before any time passes.
        Assert.Equal(M_SquareState.Normal, scene.Board.FloorPool[3, 4].SquareState);
        Run(1.2f);
        Assert.True(merged == null && five == null);
        GameObject dragon = scene.Board.ItemPool[4, 3];
        Assert.Equal(M_ItemType.Dragon, dragon.GetComponent<ItemManager>().ItemType);
        Assert.Null(scene.Board.ItemPool[4, 4]);
        // After 1.2 s the five item has become a Dragon in (4, 3) at local y (3 - 4) * 160 = -160,
        // (4, 4) is left empty and the board waits to refill.
        Assert.Equal(-160, dragon.transform.localPosition.y, 1);
        Assert.Equal(0, scene.Board.explosionCount);
        Assert.Equal(M_GameState.waitToCreateNew, scene.Board.m_gameState);
    }

    [Fact]
    public void ConvergingAGoneItemInAScorchedLevelStillHitsTheIce()
    {
        LevelScene scene = Start(level => level.isMod_Scorched = true);
        scene.Board.FloorPool[3, 4].setState(M_SquareState.Frozen1);
        scene.Board.explosionCount = 1;
        // Even with no item, converging in a scorched level breaks the ice and decrements
        // explosionCount.
        scene.Effects.convergeTo(null, new Vector2(4, 4), new Vector2(3, 4), false, false);
        Assert.Equal(M_SquareState.Normal, scene.Board.FloorPool[3, 4].SquareState);
        Assert.Equal(0, scene.Board.explosionCount);
    }

    [Fact]
    public void ANewCrossItemIsRebuiltFromItsColourAndBouncesWhenItCannotDrop()
    {
        LevelScene scene = Start();
        // The cell below (2, 2) is occupied, so the new cross item cannot drop; it is replaced by
        // a fresh Color_O item clone that keeps the CrossMarch type and ends at scale 1 after
        // bouncing.
        GameObject cross = Paint(scene, 2, 2, M_ItemColor.Color_O);
        cross.GetComponent<ItemManager>().ItemType = M_ItemType.CrossMarch;
        scene.Board.explosionCount = 1;
        scene.Effects.convergeTo(cross, new Vector2(2, 2), new Vector2(2, 2), true, false);
        Run(1.5f);
        GameObject rebuilt = scene.Board.ItemPool[2, 2];
        Assert.True(cross == null && rebuilt != null);
        Assert.Equal("Item_Color_O(Clone)", rebuilt.name);
        Assert.Equal(M_ItemType.CrossMarch, rebuilt.GetComponent<ItemManager>().ItemType);
        Assert.Equal(1f, rebuilt.transform.localScale.x, 2);
        Assert.Equal(0, scene.Board.explosionCount);
    }

    [Fact]
    public void TheMirrorShufflesEveryMovableItemAndTheBoardRefills()
    {
        LevelScene scene = Start();
        // A Block2 stone at (0, 0) must not be moved by the shuffle.
        GameObject stone = BoardTests.PlaceBlock(scene, scene.Board.m_Blocks[0], 0, 0, M_SquareState.Block2);
        Run(0.1f);
        GameObject[] before = scene.Board.ItemPool.Cast<GameObject>().ToArray();
        scene.Effects.ResetAllItemsPosition();
        Run(4f);
        // Sorting both boards by hash code compares them as sets: the same objects are still
        // there, only moved.
        Assert.Equal(before.OrderBy(i => i.GetHashCode()), scene.Board.ItemPool.Cast<GameObject>().OrderBy(i => i.GetHashCode()));
        Assert.Same(stone, scene.Board.ItemPool[0, 0]);
        for (int x = 1; x < 9; x++)
            for (int y = 0; y < 9; y++)
                Assert.Equal(new Vector3((x - 4) * 160, (y - 4) * 160, y - 9), scene.Board.ItemPool[x, y].transform.localPosition);
        Assert.NotEqual(before, scene.Board.ItemPool.Cast<GameObject>());
        Assert.Equal(M_GameState.waitToCreateNew, scene.Board.m_gameState);
    }

    [Fact]
    public void AFailedSwapReturnsBothItemsAndGivesTheBoardBack()
    {
        LevelScene scene = Start();
        GameObject a = scene.Board.ItemPool[4, 4], b = scene.Board.ItemPool[4, 5];
        Vector3 aAt = a.transform.localPosition, bAt = b.transform.localPosition;
        scene.Board.isSwapItem = true;
        // swapFailed sets justWait at once, moves both items and brings them back to their
        // starting positions by 0.4 s, then clears isSwapItem and hands the board back with
        // waitToPlay.
        scene.Effects.swapFailed(a, b);
        Assert.Equal(M_GameState.justWait, scene.Board.m_gameState);
        Run(0.1f);
        Assert.NotEqual(aAt, a.transform.localPosition);
        Run(0.3f);
        Assert.Equal(aAt, a.transform.localPosition);
        Assert.Equal(bAt, b.transform.localPosition);
        Assert.False(scene.Board.isSwapItem);
        Assert.Equal(M_GameState.waitToPlay, scene.Board.m_gameState);
    }

    [Fact]
    public void AnEnteringItemLandsAtTheDepthOfItsRowAndStaysVisible()
    {
        LevelScene scene = Start();
        GameObject item = scene.Board.ItemPool[5, 7];
        item.SetActive(false);
        // The item is deactivated first so the entrance must show it again; midway it is active
        // but partly transparent.
        scene.Effects.entrance(item, new Vector2(5, 7), 0.2f, true);
        Run(0.3f);
        Assert.True(item.activeSelf);
        Assert.True(item.GetComponentInChildren<SpriteRenderer>().color.a < 1f);
        Run(0.8f);
        // Cell (5, 7) lands at ((5 - 4) * 160, (7 - 4) * 160) = (160, 480) with z = 7 - 9 = -2,
        // fully opaque and at scale 1.
        Assert.Equal(new Vector3(160, 480, -2), item.transform.localPosition);
        Assert.Equal(1f, item.GetComponentInChildren<SpriteRenderer>().color.a);
        Assert.Equal(1f, item.transform.localScale.y, 2);
    }

    [Fact]
    public void TheDragonAndSpecialItemsFlyToTheirGoalSlots()
    {
        // Two special items are in game; both SpecialCollect calls bring the count to 0 at once,
        // before anything arrives.
        LevelScene scene = Start(level => level.m_specailItemInGame = 2);
        GameObject dragon = scene.Board.CreateFiveItem(new Vector2(1, 1));
        scene.Effects.DragonCollect(dragon, 0.1f);
        GameObject second = Special(scene, M_ItemColor.Color_specail_Pos2, 3), first = Special(scene, M_ItemColor.Color_specail_Pos1, 1);
        scene.Effects.SpecialCollect(second, 0f);
        scene.Effects.SpecialCollect(first, 0f);
        Assert.Equal(0, scene.Level.m_specailItemInGame);
        Run(1.5f);
        Assert.True(dragon == null && first == null && second == null);
        Assert.Equal(new[] { 2, 3, 0 }, scene.Head.m_Collected);
        // One end sound plays for each of the three flying objects: the dragon and both special
        // items.
        Assert.Equal(3, Engine.PlayedSounds.Count(s => s == "SpecialItemDrop_End"));
    }

    [Theory]
    [InlineData(M_GameState.playing)]
    [InlineData(M_GameState.justWait)]
    public void AMagicBottleFliesNewItemsOfItsColourOntoFiveCellsWhilePlayIsIdle(M_GameState state)
    {
        LevelScene scene = Start(level => level.m_MagicBottleInGame = 1);
        // In playing state the bottle sends five new Color_V items onto the board; in justWait
        // none arrive and one entry is left in m_PCLists instead, while the bottle count drops to
        // 0 either way.
        scene.Board.m_gameState = state;
        GameObject bottle = Special(scene, M_ItemColor.Color_V + 100, 1);
        GameObject[] before = scene.Board.ItemPool.Cast<GameObject>().ToArray();
        scene.Effects.SpecialCollect(bottle, 0f);
        Run(2f);
        Assert.True(bottle == null);
        Assert.Equal(0, scene.Level.m_MagicBottleInGame);
        GameObject[] arrived = scene.Board.ItemPool.Cast<GameObject>().Where(item => !before.Contains(item)).ToArray();
        Assert.Equal(state == M_GameState.playing ? 5 : 0, arrived.Length);
        Assert.All(arrived, item => Assert.Equal(M_ItemColor.Color_V, item.GetComponent<ItemManager>().m_Color));
        Assert.Equal(state == M_GameState.playing ? 0 : 1, scene.Level.m_PCLists.Count);
    }

    /// <summary>A special item of the board: a Spine item of the given colour and power.</summary>
    private static GameObject Special(LevelScene scene, M_ItemColor color, int power)
    {
        // The item is not put in ItemPool, so the collect calls act on an object outside the
        // board.
        GameObject item = Object.Instantiate(scene.Book, new Vector2(0, -480), Quaternion.identity) as GameObject;
        ItemManager itemManager = item.GetComponent<ItemManager>();
        itemManager.ItemType = M_ItemType.Specail;
        itemManager.m_Color = color;
        itemManager.m_Power = power;
        return item;
    }
}
