using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test starts from clean saved data, logs and sounds; the engine is static.</summary>
public abstract class SceneTest
{
    protected SceneTest()
    {
        PlayerPrefs.DeleteAll();
        Engine.Errors.Clear();
        Engine.PlayedSounds.Clear();
        M_GameData.isModGrow = false;
    }

    /// <summary>Runs the frames and checks that no script threw or logged an error meanwhile.</summary>
    protected static void Run(float seconds)
    {
        Engine.Run(seconds);
        Assert.Empty(Engine.Errors);
    }
}
