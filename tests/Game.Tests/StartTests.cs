/*
 * Starts a level scene through Scenes.Level, optionally editing the level first, then runs the
 * engine for one second before inspecting the board. The first test checks that every slot of the
 * item pool holds an object. The second test lays a custom square layout and checks it against
 * floors, item types, sprites, Spine tracks, locks, an empty cell and a frozen cell.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class StartTests : SceneTest
{
    [Fact]
    public void LevelSceneLaysEightyOneCellsWithItems()
    {
        LevelScene scene = Scenes.Level();
        Run(1f);
        foreach (GameObject item in scene.Board.ItemPool) Assert.NotNull(item);
    }

    [Fact]
    public void ALevelLaysItsSquaresAndTheirObjectsFromItsLayout()
    {
        // The layout has 81 entries indexed x + 9 * y. Unset entries keep the enum's zero value,
        // and the loop below compares them too.
        var states = new M_SquareState[81];
        states[1] = M_SquareState.Block2;
        states[2] = M_SquareState.Book2;
        states[3] = M_SquareState.SantaGift;
        states[4] = M_SquareState.Lock3;
        states[5] = M_SquareState.Empty;
        states[9 + 1] = M_SquareState.Frozen3;
        LevelScene scene = Scenes.Level(level => level.m_SquareStates = states);
        Run(1f);
        // For example, i = 10 maps to FloorPool[1, 1], which is the Frozen3 square set above.
        for (int i = 0; i < 81; i++) Assert.Equal(states[i], scene.Board.FloorPool[i % 9, i / 9].SquareState);
        GameObject[,] items = scene.Board.ItemPool;
        Assert.Equal(new[] { M_ItemType.Normal, M_ItemType.Stone, M_ItemType.Book, M_ItemType.SantaGift, M_ItemType.Normal },
            new[] { 0, 1, 2, 3, 4 }.Select(x => items[x, 0].GetComponent<ItemManager>().ItemType));
        Assert.Equal("Stone_M", items[1, 0].transform.Find("Image").GetComponent<SpriteRenderer>().sprite.name);
        Assert.Equal("shu_2_XH", items[2, 0].transform.Find("Item").GetComponent<SkeletonAnimation>().state.GetCurrent(2).ToString());
        Assert.NotNull(scene.Board.FloorPool[4, 0].transform.Find("Lock(Clone)").GetComponent<LockManager>());
        Assert.Null(items[5, 0]);
        // Unlike the Empty square at column 5, a frozen square still holds an item.
        Assert.True(scene.Board.FloorPool[1, 1].isFrozen && items[1, 1] != null);
    }
}
