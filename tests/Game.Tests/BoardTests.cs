/*
 * Drives a level scene through simulated time and checks how floor squares and the items on them
 * change when they are hit. Each test builds the scene with Scenes.Level, sometimes editing the
 * level data first, and lets Run advance the clock. It then works on the board's two 9-by-9 grids,
 * FloorPool for squares and ItemPool for items, both indexed [x, y]. Hits go through the effects
 * object, and results are read back as square states, sprite names, Spine animation tracks, played
 * sound names and whether objects have been destroyed. The helpers at the end build the lists
 * checkCleanBlock reads and lay stones, books and rope locks as a level does.
 */
using System.Collections;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Squares, ice, rope locks, stones, books, gift boxes and grow mode in the level scene.</summary>
public class BoardTests : SceneTest
{
    /// <summary>
    /// Columns follow the parameters: isEmpty, isBlocked, CanMove, isFrozen, isLock, then whether
    /// the lower and the second lower sprite renderers are on. Each row sets Lock3 first, so a row
    /// such as Normal also shows that setState clears the lock flag and layers left behind instead
    /// of adding to them.
    /// </summary>
    [Theory]
    [InlineData(M_SquareState.Normal, false, false, true, false, false, false, false)]
    [InlineData(M_SquareState.Lock2, false, true, false, false, true, false, false)]
    [InlineData(M_SquareState.Frozen3, false, false, true, true, false, true, false)]
    [InlineData(M_SquareState.Block1, false, true, false, false, false, false, false)]
    [InlineData(M_SquareState.Boss, false, false, true, false, false, false, false)]
    [InlineData(M_SquareState.BossBlock, false, true, false, false, false, false, false)]
    [InlineData(M_SquareState.ScorchedPlace, false, false, true, true, false, false, true)]
    [InlineData(M_SquareState.Book2, false, true, false, false, false, false, false)]
    [InlineData(M_SquareState.SantaGift, false, true, false, false, false, false, false)]
    [InlineData(M_SquareState.MagicGrass, false, false, true, false, false, true, false)]
    [InlineData(M_SquareState.Empty, true, true, false, false, true, false, false)]
    public void SetStateSetsTheFlagsAndLayersOfEachState(M_SquareState state, bool empty, bool blocked, bool canMove,
        bool frozen, bool locked, bool lower, bool lower2)
    {
        LevelScene scene = Scenes.Level();
        Run(0.1f);
        SquareManager square = scene.Board.FloorPool[2, 2];
        square.setState(M_SquareState.Lock3);
        square.setState(state);
        Assert.Equal(new[] { empty, blocked, canMove, frozen, locked },
            new[] { square.isEmpty, square.isBlocked, square.CanMove, square.isFrozen, square.isLock });
        // Of the listed states, Empty alone switches the square's GameObject off, and its sprite
        // layers are not checked; for every other row the upper renderer is expected off.
        Assert.Equal(state != M_SquareState.Empty, square.gameObject.activeSelf);
        if (state == M_SquareState.Empty) return;
        Assert.Equal(new[] { false, lower, lower2 },
            new[] { square.m_upperSpriteRender.enabled, square.m_lowerSpriteRender.enabled, square.m_lowerSpriteRender2.enabled });
    }

    [Fact]
    public void SquaresStepDownAndHoldTheBoss()
    {
        LevelScene scene = Scenes.Level();
        Run(0.1f);
        SquareManager square = scene.Board.FloorPool[3, 3];
        // ItemNull is stored as Normal, and Frozen2 is drawn with the lower sprite named Ice2.
        square.setState(M_SquareState.ItemNull);
        Assert.Equal(M_SquareState.Normal, square.SquareState);
        square.setState(M_SquareState.Frozen2);
        Assert.Equal("Ice2", square.m_lowerSpriteRender.sprite.name);
        square.setState(M_SquareState.Block3);
        // Each cleanBlock takes one layer off a stone, so Block3 after two calls is Block1.
        square.cleanBlock();
        square.cleanBlock();
        Assert.Equal(M_SquareState.Block1, square.SquareState);
        // cleanLock leaves a stone as it is, so the cleanBlock after it takes Block1 down to
        // Normal.
        square.cleanLock();
        square.cleanBlock();
        Assert.Equal(M_SquareState.Normal, square.SquareState);
        square.setState(M_SquareState.Book2);
        square.cleanBlock();
        Assert.Equal(M_SquareState.Book1, square.SquareState);
        // From Lock3, cleanLock followed by cleanBlock lowers the lock by one layer only, to
        // Lock2.
        square.setState(M_SquareState.Lock3);
        square.cleanLock();
        square.cleanBlock();
        Assert.Equal(M_SquareState.Lock2, square.SquareState);

        square.setState(M_SquareState.Frozen1);
        // The boss on an iced square gives BossBlock, and resetting gives Normal rather than the
        // ice back; on (3, 4), where no boss was set, resetBossPosition keeps Frozen2.
        square.setBossPosition();
        Assert.Equal(M_SquareState.BossBlock, square.SquareState);
        square.resetBossPosition();
        Assert.Equal(M_SquareState.Normal, square.SquareState);
        scene.Board.FloorPool[3, 4].setState(M_SquareState.Frozen2);
        scene.Board.FloorPool[3, 4].resetBossPosition();
        Assert.Equal(M_SquareState.Frozen2, scene.Board.FloorPool[3, 4].SquareState);
    }

    [Fact]
    public void BossPositionOnALockedSquareRemovesItsLock()
    {
        LevelScene scene = Scenes.Level();
        Run(0.1f);
        // A one-layer rope is placed on (4, 4) and left for a second before the boss lands there;
        // it must be destroyed within 0.05 s. Unity's overloaded == makes a destroyed object
        // compare equal to null.
        GameObject rope = PlaceLock(scene, 4, 4, M_SquareState.Lock1);
        Run(1f);
        scene.Board.FloorPool[4, 4].setBossPosition();
        Run(0.05f);
        Assert.True(rope == null);
    }

    [Fact]
    public void IceBreaksALayerAHit()
    {
        LevelScene scene = Scenes.Level();
        Run(0.1f);
        SquareManager square = scene.Board.FloorPool[1, 1];
        square.setState(M_SquareState.Frozen4);
        // checkSquare on (1, 1) removes one ice layer per call, Frozen4 to Normal in four calls,
        // each with one CleanIce sound.
        foreach (M_SquareState next in new[] { M_SquareState.Frozen3, M_SquareState.Frozen2, M_SquareState.Frozen1, M_SquareState.Normal })
        {
            scene.Effects.checkSquare(new Vector2(1, 1));
            Assert.Equal(next, square.SquareState);
            Run(0.05f);
        }
        Assert.Equal(4, Engine.PlayedSounds.Count(s => s == "CleanIce"));
        Assert.Contains(Object.FindObjectsOfType<SkeletonAnimation>(), s => s.name == "IceBreak(Clone)");
        // A fifth call on the now Normal square plays no further sound, and the IceBreak Spine
        // effect from the breaks is gone a second later.
        scene.Effects.checkSquare(new Vector2(1, 1));
        Assert.Equal(4, Engine.PlayedSounds.Count(s => s == "CleanIce"));
        Run(1f);
        Assert.DoesNotContain(Object.FindObjectsOfType<SkeletonAnimation>(), s => s.name == "IceBreak(Clone)");
    }

    [Fact]
    public void OnlyABlueItemClearsAScorchedSquareInScorchedMode()
    {
        LevelScene scene = Scenes.Level(level => level.isMod_Scorched = true);
        Run(0.1f);
        SquareManager square = scene.Board.FloorPool[5, 5];
        square.setState(M_SquareState.ScorchedPlace);
        // Removing a green item at (5, 5) leaves the square ScorchedPlace; an item newly made from
        // CertainItem(0) and put in the same slot clears it to Normal when removed.
        scene.Board.ItemPool[5, 5].GetComponent<ItemManager>().m_Color = M_ItemColor.Color_G;
        scene.Effects.removeItem(scene.Board.ItemPool[5, 5], new Vector2(5, 5));
        Assert.Equal(M_SquareState.ScorchedPlace, square.SquareState);
        scene.Board.ItemPool[5, 5] = Object.Instantiate(scene.Level.CertainItem(0), Vector2.zero, Quaternion.identity) as GameObject;
        scene.Effects.removeItem(scene.Board.ItemPool[5, 5], new Vector2(5, 5));
        Assert.Equal(M_SquareState.Normal, square.SquareState);
        Run(1f);
    }

    [Fact]
    public void ARopeLockComesInAndGoesALayerAHit()
    {
        LevelScene scene = Scenes.Level();
        Run(0.1f);
        GameObject rope = PlaceLock(scene, 2, 6, M_SquareState.Lock3);
        // Each stage of the rope plays on a new Spine track: the entry on 0, then after 0.6 s the
        // loop on 1 with the Image child shown, and the exit on 2.
        SkeletonAnimation skeleton = rope.transform.Find("Item").GetComponent<SkeletonAnimation>();
        Assert.Equal("shengzi_ruchang", skeleton.state.GetCurrent(0).ToString());
        Run(0.6f);
        Assert.True(rope.transform.Find("Image").gameObject.activeSelf);
        Assert.Equal("shengzi_xunhuan", skeleton.state.GetCurrent(1).ToString());

        // Each successful tryCleanLock takes one layer, Lock3 to Lock2 to Lock1, and the rope
        // object survives at Lock1; the third call starts the exit.
        Assert.True(scene.Effects.tryCleanLock(new Vector2(2, 6)));
        Assert.True(scene.Effects.tryCleanLock(new Vector2(2, 6)));
        Assert.Equal(M_SquareState.Lock1, scene.Board.FloorPool[2, 6].SquareState);
        Run(0.5f);
        Assert.False(rope == null);
        Assert.True(scene.Effects.tryCleanLock(new Vector2(2, 6)));
        Assert.Equal("shengzi_tuichang", skeleton.state.GetCurrent(2).ToString());
        // With no lock left the call returns false, as it does for (9, 6), past the last column;
        // only the three successful calls play CleanRope and are recorded in m_CleanedLocks.
        Assert.False(scene.Effects.tryCleanLock(new Vector2(2, 6)));
        Assert.False(scene.Effects.tryCleanLock(new Vector2(9, 6)));
        Assert.Equal(3, Engine.PlayedSounds.Count(s => s == "CleanRope"));
        Assert.Equal(3, scene.Effects.m_CleanedLocks.Count);
        Run(0.25f);
        Assert.True(rope == null);
    }

    [Fact]
    public void AnItemEnteringALockedCellPutsTheLockBack()
    {
        LevelScene scene = Scenes.Level();
        Run(0.1f);
        scene.Board.FloorPool[6, 2].setState(M_SquareState.Lock2);
        // entrance is called for the item already at (6, 2), a Lock2 cell; a Lock(Clone) child
        // appears under the square within 0.5 s, stays while the state is a lock and is destroyed
        // within 0.3 s of setState(Normal).
        scene.Effects.entrance(scene.Board.ItemPool[6, 2], new Vector2(6, 2), 0f);
        Run(0.5f);
        Transform rope = scene.Board.FloorPool[6, 2].transform.Find("Lock(Clone)");
        Assert.NotNull(rope);
        Run(1f);
        Assert.True(rope != null);
        scene.Board.FloorPool[6, 2].setState(M_SquareState.Normal);
        Run(0.3f);
        Assert.True(rope == null);
    }

    [Fact]
    public void StonesLoseALayerAHitAndSmallOnesLeaveTheCell()
    {
        LevelScene scene = Scenes.Level();
        Run(0.1f);
        // m_Blocks[0] is the stone prefab: a Block3 stone at (4, 4) with a Block1 stone beside it
        // at (5, 4).
        GameObject big = PlaceBlock(scene, scene.Board.m_Blocks[0], 4, 4, M_SquareState.Block3);
        GameObject small = PlaceBlock(scene, scene.Board.m_Blocks[0], 5, 4, M_SquareState.Block1);
        Run(1f);
        // One hit with count 3 on (4, 4) also reaches its neighbour: the big stone drops to Block2
        // and the small one is cleared to Normal with its pool slot emptied.
        Hit(scene, 4, 4, 3);
        Assert.Equal(M_SquareState.Block2, scene.Board.FloorPool[4, 4].SquareState);
        Assert.Equal(M_SquareState.Normal, scene.Board.FloorPool[5, 4].SquareState);
        Assert.Null(scene.Board.ItemPool[5, 4]);
        // A hit with count 7 on the emptied (5, 4) leaves (4, 4) at Block2, since its own later
        // hit gives Block1; its item is drawn with the Stone_M sprite.
        Hit(scene, 5, 4, 7);
        Assert.Equal(M_SquareState.Normal, scene.Board.FloorPool[5, 4].SquareState);
        GameObject medium = scene.Board.ItemPool[4, 4];
        Assert.Equal("Stone_M", medium.transform.Find("Image").GetComponent<SpriteRenderer>().sprite.name);
        Run(1f);
        Assert.True(big == null && small == null);

        // With a new Block1 at (3, 4), a hit with count 7 on (4, 4) leaves that neighbour
        // standing, while one with count 13 clears it; five CleanStone sounds are expected over
        // all four hits.
        PlaceBlock(scene, scene.Board.m_Blocks[0], 3, 4, M_SquareState.Block1);
        Run(0.1f);
        Hit(scene, 4, 4, 7);
        Assert.Equal(M_SquareState.Block1, scene.Board.FloorPool[4, 4].SquareState);
        Assert.Equal(M_SquareState.Block1, scene.Board.FloorPool[3, 4].SquareState);
        Run(0.1f);
        Hit(scene, 4, 4, 13);
        Assert.Equal(M_SquareState.Normal, scene.Board.FloorPool[3, 4].SquareState);
        Assert.Equal(5, Engine.PlayedSounds.Count(s => s == "CleanStone"));
        Run(1f);
    }

    [Fact]
    public void AHitCellLosesItsBombBoxAndScorchedItem()
    {
        LevelScene scene = Scenes.Level();
        Run(0.1f);
        GameObject bomb = scene.Board.ItemPool[1, 7];
        // A BombBox at (1, 7) and a scorched-coloured item at (1, 6): one hit on (1, 7) empties
        // both slots at once, and both objects are destroyed within a second.
        bomb.GetComponent<ItemManager>().ItemType = M_ItemType.BombBox;
        GameObject scorched = scene.Board.ItemPool[1, 6];
        scorched.GetComponent<ItemManager>().m_Color = M_ItemColor.Color_specail_Scoreched;
        Hit(scene, 1, 7, 3);
        Assert.Null(scene.Board.ItemPool[1, 7]);
        Assert.Null(scene.Board.ItemPool[1, 6]);
        Run(1f);
        Assert.True(bomb == null && scorched == null);
    }

    [Fact]
    public void ABookStepsDownThenFliesToItsGoal()
    {
        // Collection slot 2 is set to the book colour, Color_specail_Pos1, with a target of 3, so
        // the book that flies off counts in m_Collected[2].
        LevelScene scene = Scenes.Level(level => level.m_Collections[2] = M_ItemColor.Color_specail_Pos1);
        scene.Level.m_CollectionTargets[2] = 3;
        Run(0.1f);
        GameObject book = PlaceBlock(scene, scene.Book, 7, 1, M_SquareState.Book3);
        SkeletonAnimation skeleton = book.transform.Find("Item").GetComponent<SkeletonAnimation>();
        // Each hit with count 9 takes one layer, Book3 to Book2 to Normal after the third; the
        // take-downs play shu_3_TC on track 3 and shu_2_TC on track 4, with the shu_2_XH loop on 3
        // between them.
        Hit(scene, 7, 1, 9);
        Assert.Equal(M_SquareState.Book2, scene.Board.FloorPool[7, 1].SquareState);
        Assert.Equal("shu_3_TC", skeleton.state.GetCurrent(3).ToString());
        Run(0.6f);
        Assert.Equal("shu_2_XH", skeleton.state.GetCurrent(3).ToString());
        Hit(scene, 7, 1, 9);
        Assert.Equal("shu_2_TC", skeleton.state.GetCurrent(4).ToString());
        Run(0.1f);
        Hit(scene, 7, 1, 9);
        Assert.Equal(M_SquareState.Normal, scene.Board.FloorPool[7, 1].SquareState);
        // Once cleared, the book leaves ItemPool for flyItems, and within 2 s it is destroyed and
        // counted.
        Assert.Null(scene.Board.ItemPool[7, 1]);
        Assert.Contains(book, scene.Board.flyItems.ToArray());
        Run(2f);
        Assert.True(book == null);
        Assert.Equal(1, scene.Head.m_Collected[2]);
    }

    [Fact]
    public void AnOpenedGiftBoxFliesNewItemsOntoTheBoard()
    {
        var states = new M_SquareState[81];
        // Only entry 0 of the 81 states is set, and the gift box then sits at ItemPool[0, 0].
        states[0] = M_SquareState.SantaGift;
        LevelScene scene = Scenes.Level(level => level.m_SquareStates = states);
        Run(0.1f);
        GameObject gift = scene.Board.ItemPool[0, 0];
        SkeletonAnimation skeleton = gift.transform.Find("Item").GetComponent<SkeletonAnimation>();
        // The pool is copied before the hits so that arrivals can be told apart by reference.
        GameObject[] before = scene.Board.ItemPool.Cast<GameObject>().ToArray();
        for (int i = 0; i < 3; i++)
        {
            Hit(scene, 0, 0, 10);
            Run(0.05f);
        }
        // After three hits 0.05 s apart the box loops hezi_1_JH_XH on track 4, and 3 s later
        // hezi_3_XH on track 5; five new items of one colour have landed, and the box stays at (0,
        // 0).
        Assert.Equal("hezi_1_JH_XH", skeleton.state.GetCurrent(4).ToString());
        Run(3f);
        Assert.Equal("hezi_3_XH", skeleton.state.GetCurrent(5).ToString());
        GameObject[] after = scene.Board.ItemPool.Cast<GameObject>().ToArray();
        GameObject[] arrived = after.Where(item => !before.Contains(item)).ToArray();
        Assert.Equal(5, arrived.Length);
        Assert.Single(arrived.Select(item => item.GetComponent<ItemManager>().m_Color).Distinct());
        Assert.Same(gift, scene.Board.ItemPool[0, 0]);
    }

    [Fact]
    public void AStruckStoneComesBackOnlyToAnEmptyCell()
    {
        LevelScene scene = Scenes.Level(level => level.isMod_Collect = false);
        Run(0.1f);
        GameObject emptied = PlaceBlock(scene, scene.Book, 2, 2, M_SquareState.Book1);
        GameObject refilled = PlaceBlock(scene, scene.Book, 6, 6, M_SquareState.Book3);
        // A Book1 at (2, 2) and a Book3 at (6, 6) are struck by pieces flown from (0, 8) and (8,
        // 8).
        Fly(scene, 0, 8, 2, 2);
        Fly(scene, 8, 8, 6, 6);
        Run(3f);
        // After 3 s the cell whose book fell holds a new object named Book(Clone)(Clone), at local
        // z −7; the Book3 cell keeps its own object, and only one object of that name exists.
        GameObject back = scene.Board.ItemPool[2, 2];
        Assert.True(back != null && back != emptied && back.name == "Book(Clone)(Clone)");
        Assert.Equal(-7, back.transform.localPosition.z);
        Assert.Same(refilled, scene.Board.ItemPool[6, 6]);
        Assert.Single(Object.FindObjectsOfType<StoneManager>(), s => s.name == "Book(Clone)(Clone)");
    }

    [Fact]
    public void InGrowModeAGroupTouchingAGrowSquareGrowsWhole()
    {
        LevelScene scene = Scenes.Level();
        Run(0.1f);
        // Grow mode is switched on after the scene is built, and FloorPool[3, 0] becomes a grow
        // square.
        M_GameData.isModGrow = true;
        scene.Board.FloorPool[3, 0].setModGrow();
        // A hit on (4, 0) alone, next to the grow square, does not spread grow.
        Hit(scene, 4, 0, 3);
        Assert.False(scene.Board.FloorPool[4, 0].isModGrow);
        // A group in one call that includes the grow square (3, 0) turns its other cells (4, 0)
        // and (5, 0) into grow squares, while (6, 0), outside the group, stays as it was.
        scene.Effects.checkCleanBlock(new ArrayList { Pair(3, 0, 3), Pair(4, 0, 3), Pair(5, 0, 3) });
        Assert.True(scene.Board.FloorPool[4, 0].isModGrow && scene.Board.FloorPool[5, 0].isModGrow);
        Assert.False(scene.Board.FloorPool[6, 0].isModGrow);
    }

    [Fact]
    public void TestAnimSwitchesBetweenTheBookLoopsEveryTenSeconds()
    {
        Scenes.Level();
        var go = new GameObject("Test");
        SkeletonAnimation skeleton = go.AddComponent<SkeletonAnimation>();
        skeleton.loop = true;
        skeleton.AnimationName = "shu_3_XH";
        go.AddComponent<TestAnim>();
        // TestAnim swaps the loop to shu_2_XH after ten seconds and back every further ten; 10.1 s
        // steps past the first swap.
        Run(10.1f);
        Assert.Equal("shu_2_XH", skeleton.AnimationName);
        Run(10f);
        Assert.Equal("shu_3_XH", skeleton.AnimationName);
        Run(10f);
        Assert.Equal("shu_2_XH", skeleton.AnimationName);
    }

    private static ArrayList Pair(int x, int y, int count)
    {
        // One entry of the list checkCleanBlock reads: the cell as a Vector2, then an int count.
        return new ArrayList { new Vector2(x, y), count };
    }

    private static void Hit(LevelScene scene, int x, int y, int count)
    {
        scene.Effects.checkCleanBlock(new ArrayList { Pair(x, y, count) });
    }

    /// <summary>Sends a board item flying at a cell with a row blast, as a square-march combo does.</summary>
    private static void Fly(LevelScene scene, int fromX, int fromY, int x, int y)
    {
        GameObject piece = scene.Board.ItemPool[fromX, fromY];
        // The piece leaves ItemPool before it flies and explosionCount is raised first; in
        // BossTests the count is 0 again after such a march.
        scene.Board.ItemPool[fromX, fromY] = null;
        scene.Board.explosionCount++;
        scene.Effects.StartCoroutine(scene.Effects.squareMarchEffect(piece, new Vector2(x, y), 3));
    }

    /// <summary>Lays a stone or book on a cell as a level does.</summary>
    internal static GameObject PlaceBlock(LevelScene scene, GameObject prefab, int x, int y, M_SquareState state)
    {
        // Unity's Object.Destroy takes effect only at the end of the frame, so the old item may
        // linger briefly, but its pool slot is overwritten at once.
        Object.Destroy(scene.Board.ItemPool[x, y]);
        // Cells lie 160 units apart with (4, 4) at the origin, so (7, 1) is placed at (480, −480).
        GameObject block = Object.Instantiate(prefab, new Vector2(x - 4, y - 4) * 160, Quaternion.identity) as GameObject;
        // SetStone and setState get the same state, so the stone's look and the square's flags
        // agree.
        block.GetComponent<StoneManager>().SetStone(state, true);
        scene.Board.FloorPool[x, y].setState(state);
        scene.Board.ItemPool[x, y] = block;
        return block;
    }

    internal static GameObject PlaceLock(LevelScene scene, int x, int y, M_SquareState state)
    {
        SquareManager square = scene.Board.FloorPool[x, y];
        square.setState(state);
        GameObject rope = Object.Instantiate(scene.Board.m_Blocks[1], square.transform.position, Quaternion.identity) as GameObject;
        rope.GetComponent<LockManager>().SetLock(state, true);
        // m_Blocks[1] is the rope prefab; parented to the square, it is found under the square's
        // transform, as the lock-entry test does with Lock(Clone).
        rope.transform.parent = square.transform;
        return rope;
    }
}
