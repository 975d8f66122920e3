using UnityEngine;

/// <summary>
/// The player's saved data, kept in PlayerPrefs: levels, gold, tools, pre-level items, and the
/// prize wheel's rewards, rare slot and spin cost.
/// </summary>
public static class M_GameData
{
    /// <summary>
    /// Whether the level being played is in grow mode.
    /// </summary>
    public static bool isModGrow = false;

    /// <summary>
    /// The wheel has eight slots and ten kinds of reward (9 is coins); the first spin is free and
    /// each claimed spin makes the next one dearer by this much.
    /// </summary>
    private const int TurnSlots = 8, TurnRewardKinds = 10, TurnCostStep = 50;

    /// <summary>
    /// The level being played.
    /// </summary>
    public static int getMapLevel()
    {
        return PlayerPrefs.GetInt("MapLevel", 1);
    }

    /// <summary>
    /// The furthest level the player has reached.
    /// </summary>
    public static int getLastLevel()
    {
        return PlayerPrefs.GetInt("LastLevel", 1);
    }

    public static int GetPlayerGold()
    {
        return PlayerPrefs.GetInt("Gold", 0);
    }

    /// <summary>
    /// A negative amount spends gold.
    /// </summary>
    public static void AddPlayerGold(int n)
    {
        PlayerPrefs.SetInt("Gold", GetPlayerGold() + n);
    }

    public static void AddPreItem(int id, int count)
    {
        PlayerPrefs.SetInt("PreItem" + id, PlayerPrefs.GetInt("PreItem" + id) + count);
    }

    public static void AddTool(M_Tool_Type type, int count)
    {
        PlayerPrefs.SetInt("Tool" + type, PlayerPrefs.GetInt("Tool" + type) + count);
    }

    /// <summary>
    /// The wheel slot that shows the rare reward, drawn once and kept.
    /// </summary>
    public static int GetRareRewardPos()
    {
        return Drawn("TurnRarePos", TurnSlots);
    }

    /// <summary>
    /// The reward (0..9) of a wheel slot, drawn once and kept.
    /// </summary>
    public static int GetTurnReward(int slot)
    {
        return Drawn("TurnReward" + slot, TurnRewardKinds);
    }

    private static int Drawn(string key, int kinds)
    {
        if (!PlayerPrefs.HasKey(key))
        {
            PlayerPrefs.SetInt(key, Random.Range(0, kinds));
        }
        return PlayerPrefs.GetInt(key);
    }

    public static int GetTurnRewardCosts()
    {
        return PlayerPrefs.GetInt("TurnCost", 0);
    }

    public static void AddTurnRewardCosts()
    {
        PlayerPrefs.SetInt("TurnCost", GetTurnRewardCosts() + TurnCostStep);
    }

    /// <summary>
    /// The slot the wheel stops at.
    /// </summary>
    public static int GetARandomReward()
    {
        return Random.Range(0, TurnSlots);
    }
}
