using UnityEngine;

/// <summary>
/// Names and helpers shared by the board scripts: the tools' Spine animations, the sound names, the
/// effect animations, and the small types handed between the scripts.
/// </summary>
public class M_Functions
{
    /// <summary>
    /// When true the prize wheel spins without charging. Nothing sets it.
    /// </summary>
    public static bool IsTestMod = false;

    /// <summary>
    /// Levels on one map; there are eight maps.
    /// </summary>
    private const int LevelsPerMap = 20;

    public const string Tool_Hammer_Launch = "Hammer_Launch";
    public const string Tool_FlyBroom_Launch = "FlyBroom_Launch";
    public const string Tool_MagicCap_Launch_In = "MagicCap_In";
    public const string Tool_MagicCap_Launch_Loop = "MagicCap_Loop";
    public const string Tool_MagicCap_Launch_Out = "MagicCap_Out";
    public const string Tool_Mirror_Launch_Top = "Mirror_Top";
    public const string Tool_Mirror_Launch_Middle = "Mirror_Middle";
    public const string Tool_Mirror_Launch_Bottom = "Mirror_Bottom";
    public const string Tool_Hand_Launch_In = "Hand_In";
    public const string Tool_Hand_Move_In = "Hand_MoveIn";
    public const string Tool_Hand_Move_Loop = "Hand_MoveLoop";
    public const string Tool_Hand_Move_Out = "Hand_MoveOut";

    /// <summary>
    /// The map (1..8) that a level belongs to.
    /// </summary>
    public static int GetMapIndexFromLevel(int level)
    {
        return Mathf.Min(Mathf.Max(level - 1, 0) / LevelsPerMap + 1, 8);
    }

    /// <summary>
    /// 0 to n - 1.
    /// </summary>
    public static int RandomInt(int n)
    {
        return Random.Range(0, n);
    }

    /// <summary>
    /// Puts a settled item at the depth of its row (z = row - 9, lower rows in front) and on the
    /// board's sorting layer, special items one above the ordinary ones.
    /// </summary>
    public static void SetItemLayer(GameObject m_item, int row, M_ItemType type)
    {
        Vector3 m_localPos = m_item.transform.localPosition;
        m_localPos.z = row - 9;
        m_item.transform.localPosition = m_localPos;
        m_item.GetComponent<ItemManager>().SetItemLayer(type == M_ItemType.Normal ? 100 : 101);
    }

    /// <summary>
    /// One blast of an explosion wave: its centre cell and how far it reaches.
    /// </summary>
    public class MoveTerm
    {
        public Vector2 CenterPos;
        public int range;
        public bool isScale;
    }

    /// <summary>
    /// Animations of the pooled multi-explosion effect.
    /// </summary>
    public class AniamtionAction
    {
        public string Boss_LossBlood = "Blood_Lose";
        public string Boss_AddBlood = "Blood_Add";
        public string bless = "Bless";
    }

    /// <summary>
    /// Sound names: each is a clip in Resources/Sounds.
    /// </summary>
    public static class M_AudioName
    {
        public const string BOSS_Random = "BOSS_Random";
        public const string CollectItem = "CollectItem";
        public const string BatFly = "BatFly";
        public const string Boss_Hurt = "Boss_Hurt";
        public const string CleanIce = "CleanIce";
        public const string CleanRope = "CleanRope";
        public const string CleanStone = "CleanStone";
        public const string SpecialItemDrop_Start = "SpecialItemDrop_Start";
        public const string SpecialItemDrop_End = "SpecialItemDrop_End";
        public const string CollectPCItem = "CollectPCItem";
        public const string FoundSun = "FoundSun";
        /// <summary>
        /// Followed by the tool's number, 1 to 5.
        /// </summary>
        public const string Audio_Tool = "Audio_Tool";
        public const string Spin_Start = "Spin_Start";
        public const string Spin_Result = "Spin_Result";
        public const string UI_PopShow = "UI_PopShow";
    }
}
