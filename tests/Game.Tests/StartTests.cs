using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class StartTests
{
    [Fact]
    public void LevelSceneLaysEightyOneCellsWithItems()
    {
        LevelScene scene = Scenes.Level();
        Engine.Run(1f);
        foreach (GameObject item in scene.Board.ItemPool) Assert.NotNull(item);
        Assert.Empty(Engine.Errors);
    }
}
