/// <summary>
/// A board square's state. Stones are 20 or less and books above 20 (StoneManager.SetStone tells
/// them apart so); 100 or more is a hole (SquareManager.setState).
/// </summary>
public enum M_SquareState
{
    Normal = 0, ItemNull = 1,
    Lock1 = 2, Lock2 = 3, Lock3 = 4,
    Frozen1 = 5, Frozen2 = 6, Frozen3 = 7, Frozen4 = 8,
    Block1 = 9, Block2 = 10, Block3 = 11,
    Boss = 12, BossBlock = 13, ScorchedPlace = 14, SantaGift = 15, MagicGrass = 16,
    Book1 = 21, Book2 = 22, Book3 = 23,
    Empty = 100
}

/// <summary>
/// Stored as an int in the count slot of a check pair, where values above 6 (except 13) hit only
/// their own cell: hence Stone 7, Book 9, SantaGift 10 and BombBox 11, as the direct hits pass them.
/// </summary>
public enum M_ItemType
{
    Normal = 0, SquareMarch = 1, CrossMarch = 2, FourMarch_Column = 3, FourMarch_Row = 4, Dragon = 5, Specail = 6,
    Stone = 7, Book = 9, SantaGift = 10, BombBox = 11
}

/// <summary>
/// Ordinary colours are 1..6 in the order of LevelManager.m_Items; a magic bottle is its colour plus
/// 100. The keys are collection goals too.
/// </summary>
public enum M_ItemColor
{
    Color_B = 1, Color_G = 2, Color_O = 3, Color_R = 4, Color_V = 5, Color_Y = 6,
    Color_Bless = 7, Color_Dragon1 = 8, Color_Dragon2 = 9, Color_Dragon3 = 10,
    Color_specail_Pos1 = 11, Color_specail_Pos2 = 12, Color_specail_Scoreched = 13,
    Key_B = 14, Key_S = 15
}

/// <summary>States below beCollected are on the board; dead comes last.</summary>
public enum M_ItemAnimState { stay = 0, click = 1, wave = 2, beCollected = 3, dead = 4 }

public enum M_GameState { playing, waitToPlay, waitToCheck, checkAndChange, justWait, waitToCreateNew, useTools }

public enum M_Tool_Type { Hammer, FlyBroom, MagicCap, ResetAllItems, ExchangeItems }

public enum PoolType { MultyExplosionEffect, IceBreak, ItemDeadEffect, BossBloodLose_Show }
