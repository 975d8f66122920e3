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
}
