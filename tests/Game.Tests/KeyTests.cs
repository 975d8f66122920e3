/*
 * Checks gold keys hidden under ice and pending suns with their clouds in level scenes set up by
 * KeyLevel and PendLevel. KeyLevel sets two key goals of 2 each, places four keys, steps 0.1 s and
 * then puts one ice layer on every cell the keys wait on; Thaw breaks that ice cell by cell
 * through checkSquare. A key or sun is freed only once all its cells are thawed, and then flies to
 * its goal or leaves. KeyAt finds a key by world position, which is (pos - 4) * 160 on each axis.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Gold keys under ice, and pending suns and their clouds, in the level scene.</summary>
public class KeyTests : SceneTest
{
    private static LevelScene KeyLevel()
    {
        LevelScene scene = Scenes.Level(level =>
        {
            level.m_Collections = new[] { M_ItemColor.Key_B, M_ItemColor.Key_S, (M_ItemColor)0 };
            level.m_CollectionTargets = new[] { 2, 2, 0 };
            // A .5 coordinate sits between cells. The plain key waits on a 2 by 3 block (x 3 to 4,
            // y 3 to 5), the turned one on 3 by 2, the small one on 1 by 2 and the small turned
            // one on 2 by 1, matching the cells Freeze lists.
            level.m_KeyPlaces = new[]
            {
                new LevelManager.KeyPlace { m_Pos = new Vector2(3.5f, 4) },
                new LevelManager.KeyPlace { m_Pos = new Vector2(4, 7.5f), isTurned = true },
                new LevelManager.KeyPlace { m_Pos = new Vector2(6, 2), isSmall = true },
                new LevelManager.KeyPlace { m_Pos = new Vector2(0.5f, 1), isSmall = true, isTurned = true },
            };
        });
        Engine.Run(0.1f);
        Freeze(scene, (3, 3), (4, 3), (3, 4), (4, 4), (3, 5), (4, 5), (3, 7), (3, 8), (4, 7), (4, 8), (5, 7), (5, 8), (6, 1), (6, 2), (0, 1), (1, 1));
        return scene;
    }

    private static void Freeze(LevelScene scene, params (int x, int y)[] cells)
    {
        foreach ((int x, int y) in cells) scene.Board.FloorPool[x, y].setState(M_SquareState.Frozen1);
    }

    private static void Thaw(LevelScene scene, params (int x, int y)[] cells)
    {
        foreach ((int x, int y) in cells) scene.Effects.checkSquare(new Vector2(x, y));
    }

    private static GoldKeyManager KeyAt(Vector2 pos)
    {
        return Object.FindObjectsOfType<GoldKeyManager>().Single(k => (Vector2)k.transform.position == (pos - Vector2.one * 4) * 160);
    }

    [Fact]
    public void AKeyIsCollectedOnceAllItsCellsAreThawed()
    {
        LevelScene scene = KeyLevel();
        GoldKeyManager key = KeyAt(new Vector2(3.5f, 4));
        Thaw(scene, (3, 3));
        // One thawed cell moves the key's position from m_KeyPoses to m_KeyVisablePoses, but the
        // key is not free yet.
        Assert.Contains(new Vector2(3.5f, 4), scene.Level.m_KeyVisablePoses.ToArray());
        Assert.DoesNotContain(new Vector2(3.5f, 4), scene.Level.m_KeyPoses.ToArray());
        Assert.False(key.CheckFree());
        Thaw(scene, (4, 3), (3, 4), (4, 4), (3, 5));
        Run(0.5f);
        Assert.DoesNotContain(key.gameObject, scene.Board.flyItems.ToArray());
        // The sixth and last cell frees it: it joins flyItems at once, and CheckFree reports false
        // from then on.
        Thaw(scene, (4, 5));
        Assert.Contains(key.gameObject, scene.Board.flyItems.ToArray());
        Assert.False(key.CheckFree());
        Run(0.6f);
        Assert.NotNull(key.transform.Find("KeyFind(Clone)"));
        Assert.True(key.GetComponent<Animation>().IsPlaying("Punch_Key"));
        Run(3f);
        Assert.True(key == null);
        Assert.Empty(scene.Board.flyItems);
        // Key_B is goal 0, so this key counts 1 there; three keys remain on the board.
        Assert.Equal(new[] { 1, 0, 0 }, scene.Head.m_Collected);
        Assert.Contains("CollectItem", Engine.PlayedSounds);
        Assert.Equal(3, Object.FindObjectsOfType<GoldKeyManager>().Length);
    }

    [Fact]
    public void EachKindOfKeyChecksItsOwnCellsAndLandsOnItsGoal()
    {
        LevelScene scene = KeyLevel();
        Assert.Equal("SmallKey", KeyAt(new Vector2(6, 2)).GetComponent<SpriteRenderer>().sprite.name);
        Assert.Equal("BigKey", KeyAt(new Vector2(4, 7.5f)).GetComponent<SpriteRenderer>().sprite.name);
        // Each of the other three keys is left one cell short, so none fly, and m_KeyPoses then
        // holds only the untouched key.
        Thaw(scene, (3, 7), (3, 8), (4, 7), (4, 8), (5, 7), (6, 2), (1, 1));
        Run(0.1f);
        Assert.Equal(new object[] { new Vector2(3.5f, 4) }, scene.Level.m_KeyPoses.ToArray());
        Assert.Empty(scene.Board.flyItems);
        Thaw(scene, (5, 8), (0, 1), (6, 1));
        Run(3.5f);
        // The big key adds 1 to the Key_B goal and both small keys fill the Key_S goal to its
        // target of 2.
        Assert.Equal(new[] { 1, 2, 0 }, scene.Head.m_Collected);
        Assert.Single(Object.FindObjectsOfType<GoldKeyManager>());
        Assert.True(scene.Level.isCollection2Full);
    }

    private static LevelScene PendLevel()
    {
        return Scenes.Level(level =>
        {
            // Two suns and three clouds, five PendItemManagers in all.
            level.m_PendPoses = new[] { new Vector2(2, 2), new Vector2(5, 5) };
            level.m_CloudPoses = new[] { new Vector2(1, 8), new Vector2(4, 8), new Vector2(7, 8) };
        });
    }

    [Fact]
    public void ASunHoldsTheBoardFreezesItsCellsAndLetsTheBoardRefill()
    {
        LevelScene scene = PendLevel();
        Run(0.3f);
        // While the suns arrive the board waits; by 0.7 s each sun's 2 by 2 block from its
        // position is frozen, as at (2, 3) and (6, 6), while (4, 4) outside both stays Normal, and
        // by 1.1 s the board is released to refill.
        Assert.Equal(M_GameState.justWait, scene.Board.m_gameState);
        Run(0.4f);
        Assert.Equal(M_SquareState.Frozen1, scene.Board.FloorPool[2, 3].SquareState);
        Assert.Equal(M_SquareState.Frozen1, scene.Board.FloorPool[6, 6].SquareState);
        Assert.Equal(M_SquareState.Normal, scene.Board.FloorPool[4, 4].SquareState);
        Assert.Equal(M_GameState.justWait, scene.Board.m_gameState);
        Run(0.4f);
        Assert.Equal(M_GameState.waitToCreateNew, scene.Board.m_gameState);
    }

    [Fact]
    public void AFreedSunLeavesAndSendsTheCloudsOff()
    {
        LevelScene scene = PendLevel();
        Run(1.3f);
        PendItemManager[] all = Object.FindObjectsOfType<PendItemManager>();
        Assert.Equal(5, all.Length);
        // Three of the four cells of the sun at (2, 2) thaw and nothing leaves yet; the fourth
        // frees it.
        Thaw(scene, (2, 2), (3, 2), (2, 3));
        Run(0.5f);
        Assert.Equal(5, Object.FindObjectsOfType<PendItemManager>().Length);
        Thaw(scene, (3, 3));
        PendItemManager sun = all.Single(p => p.GetComponent<SkeletonAnimation>().AnimationName == "taiyang_tuichang");
        Assert.False(sun.CheckFree());
        Run(0.6f);
        Assert.Equal(3, Engine.PlayedSounds.Count(s => s == "FoundSun"));
        Run(0.4f);
        PendItemManager[] left = Object.FindObjectsOfType<PendItemManager>();
        Assert.Single(left);
        // Four objects are gone; only the other sun remains, at (240, 240), the centre of its
        // block: (5.5 - 4) * 160.
        Assert.Equal(new Vector3(240, 240, 0), left[0].transform.position);
    }

    [Fact]
    public void ASunWhoseExitNeverEndsIsRemovedAfterItsWait()
    {
        LevelScene scene = PendLevel();
        Run(1.3f);
        Thaw(scene, (5, 5), (6, 5), (5, 6));
        PendItemManager sun = Object.FindObjectsOfType<PendItemManager>().Single(p => (Vector2)p.transform.position == new Vector2(240, 240));
        // A looping exit never completes, yet the sun is still removed after about 2.4 s, having
        // moved to local (0, 0) first.
        sun.GetComponent<SkeletonAnimation>().loop = true;
        Thaw(scene, (6, 6));
        Run(2f);
        Assert.True(sun != null);
        Assert.Equal(Vector3.zero, sun.transform.localPosition);
        Run(0.4f);
        Assert.True(sun == null);
    }
}
