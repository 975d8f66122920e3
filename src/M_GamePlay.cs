using UnityEngine;
using System.Collections;
using DG.Tweening;

/// <summary>
/// The board: its 9x9 squares and items, the board's state, the tools aimed at it, the boss's
/// cells and the blasts of special items. Cell (x, y) sits at ((x - 4) * UnitScale,
/// (y - 4) * UnitScale) in the board's local space.
/// </summary>
public class M_GamePlay : MonoBehaviour
{
    public static M_GamePlay Instance;

    /// <summary>
    /// Indexed [x, y]. Other scripts keep these very arrays and write into them.
    /// </summary>
    public SquareManager[,] FloorPool;
    public GameObject[,] ItemPool;
    public float UnitScale;

    /// <summary>
    /// The tile, the tool (or exchange hand) and the five-match item prefabs.
    /// </summary>
    public GameObject m_Square, m_Tool, m_FiveItem;
    public GameObject[] m_MultyItems;
    /// <summary>
    /// [0] the stone, [1] the rope lock, [2] the book, [3] the gift box.
    /// </summary>
    public GameObject[] m_Blocks;

    public M_GameState m_gameState = M_GameState.playing;
    public M_Tool_Type m_tool_Type;
    public ArrayList flyItems = new ArrayList();
    public float gameoverWaitTime, waitTime;
    public bool isHarvest, isSquareMarchCheck, isCheckedPlaying, isChangeBless, isSwapItem;
    /// <summary>
    /// Pending blasts, flights and drops; each taker releases its own.
    /// </summary>
    public int explosionCount;
    public Vector2 m_BossCenter;
    public ArrayList m_wholeMarch = new ArrayList(), m_SortExchange = new ArrayList();

    /// <summary>
    /// The count a blast's cells carry into checkCleanBlock: above 6, yet with the neighbour pass.
    /// </summary>
    private const int ExplosionCount = 13;

    private Vector2 m_ToolCell;
    private GameObject m_ToolObject, m_ExchangeItem;
    private int m_ExchangeDrops;

    void Awake()
    {
        Instance = this;
        FloorPool = new SquareManager[9, 9];
        ItemPool = new GameObject[9, 9];
        UnitScale = 160;
    }

    /// <summary>
    /// Lays each square in the state of the level's layout, and its item: a stone, a book, a gift
    /// box, a random item under a rope lock, nothing on a hole, else a random item.
    /// </summary>
    void Start()
    {
        M_SquareState[] m_states = LevelManager.Instance.m_SquareStates;
        for (int x = 0; x < 9; x++)
        {
            for (int y = 0; y < 9; y++)
            {
                GameObject m_square = Instantiate(m_Square, Vector2.zero, Quaternion.identity) as GameObject;
                m_square.transform.parent = transform;
                m_square.transform.localPosition = new Vector2((x - 4) * UnitScale, (y - 4) * UnitScale);
                M_SquareState state = m_states.Length == 0 ? M_SquareState.Normal : m_states[y * 9 + x];
                FloorPool[x, y] = m_square.GetComponent<SquareManager>();
                FloorPool[x, y].setState(state);
                switch (state)
                {
                    case M_SquareState.Block1:
                    case M_SquareState.Block2:
                    case M_SquareState.Block3:
                        PutItem(m_Blocks[0], new Vector2(x, y)).GetComponent<StoneManager>().SetStone(state, true);
                        break;
                    case M_SquareState.Book1:
                    case M_SquareState.Book2:
                    case M_SquareState.Book3:
                        PutItem(m_Blocks[2], new Vector2(x, y)).GetComponent<StoneManager>().SetStone(state, true);
                        break;
                    case M_SquareState.SantaGift:
                        PutItem(m_Blocks[3], new Vector2(x, y));
                        break;
                    case M_SquareState.Lock1:
                    case M_SquareState.Lock2:
                    case M_SquareState.Lock3:
                        PutItem(LevelManager.Instance.RandomItem(), new Vector2(x, y));
                        GameObject m_rope = Instantiate(m_Blocks[1], m_square.transform.position, Quaternion.identity) as GameObject;
                        m_rope.GetComponent<LockManager>().SetLock(state, true);
                        m_rope.transform.parent = m_square.transform;
                        break;
                    default:
                        if (state < M_SquareState.Empty)
                        {
                            PutItem(LevelManager.Instance.RandomItem(), new Vector2(x, y));
                        }
                        break;
                }
            }
        }
    }

    private GameObject PutItem(GameObject m_prefab, Vector2 m_pos)
    {
        int x = Mathf.RoundToInt(m_pos.x);
        int y = Mathf.RoundToInt(m_pos.y);
        GameObject m_item = Instantiate(m_prefab, Vector2.zero, Quaternion.identity) as GameObject;
        m_item.transform.parent = transform;
        m_item.transform.localPosition = new Vector3((x - 4) * UnitScale, (y - 4) * UnitScale, y - 9);
        ItemPool[x, y] = m_item;
        return m_item;
    }

    private Vector2 CellOf(GameObject go)
    {
        Vector3 m_localPos = go.transform.localPosition;
        return new Vector2(Mathf.RoundToInt(m_localPos.x / UnitScale) + 4, Mathf.RoundToInt(m_localPos.y / UnitScale) + 4);
    }

    /// <summary>
    /// Sets each item at the depth and layer of its row.
    /// </summary>
    public void CheckTags()
    {
        for (int x = 0; x < 9; x++)
        {
            for (int y = 0; y < 9; y++)
            {
                if (ItemPool[x, y] != null)
                {
                    M_Functions.SetItemLayer(ItemPool[x, y], y, ItemPool[x, y].GetComponent<ItemManager>().ItemType);
                }
            }
        }
    }

    /// <summary>
    /// A click while a tool is chosen aims it at the clicked cell, and the tool's animation plays
    /// by itself. The exchange takes two items: a hand picks up each and carries it to the other.
    /// </summary>
    public void ClickUp(GameObject go)
    {
        if (m_tool_Type != M_Tool_Type.ExchangeItems)
        {
            m_ToolCell = CellOf(go);
            m_gameState = M_GameState.justWait;
            m_ToolObject = Instantiate(m_Tool, go.transform.position, Quaternion.identity) as GameObject;
            return;
        }
        if (go.GetComponent<StoneManager>() != null || go == m_ExchangeItem)
        {
            return;
        }
        if (m_ExchangeItem == null)
        {
            m_ExchangeItem = go;
            MoveEffectManager.Instance.PunchEffect(go);
            return;
        }
        MoveEffectManager.Instance.CleanPunchEffect();
        m_gameState = M_GameState.justWait;
        ToolAnimation m_hand1 = ExchangeHand(m_ExchangeItem);
        ToolAnimation m_hand2 = ExchangeHand(go);
        m_hand1.StartExchange(go.transform.position, true);
        m_hand2.StartExchange(m_ExchangeItem.transform.position, false);
        m_ExchangeItem = null;
    }

    private ToolAnimation ExchangeHand(GameObject m_item)
    {
        GameObject m_hand = Instantiate(m_Tool, m_item.transform.position, Quaternion.identity) as GameObject;
        ToolAnimation m_toolAnimation = m_hand.GetComponent<ToolAnimation>();
        m_toolAnimation.InitExhangeHand(m_item);
        return m_toolAnimation;
    }

    /// <summary>
    /// Applies the tool to its cell, then spends it.
    /// </summary>
    public void LaunchTool()
    {
        int x = Mathf.RoundToInt(m_ToolCell.x);
        int y = Mathf.RoundToInt(m_ToolCell.y);
        switch (m_tool_Type)
        {
            case M_Tool_Type.Hammer:
                HitCell(x, y);
                break;
            case M_Tool_Type.FlyBroom:
                for (int i = 0; i < 9; i++)
                {
                    HitCell(i, y);
                }
                break;
            case M_Tool_Type.MagicCap:
                M_ItemColor m_color = ItemPool[x, y] == null ? 0 : ItemPool[x, y].GetComponent<ItemManager>().m_Color;
                for (int i = 0; i < 9; i++)
                {
                    for (int j = 0; j < 9; j++)
                    {
                        if (ItemPool[i, j] != null && ItemPool[i, j].GetComponent<ItemManager>().m_Color == m_color)
                        {
                            HitCell(i, j);
                        }
                    }
                }
                m_ToolObject.GetComponent<ToolAnimation>().StopMagicCap();
                break;
            case M_Tool_Type.ResetAllItems:
                MoveEffectManager.Instance.ResetAllItemsPosition();
                break;
        }
        SpendTool();
    }

    /// <summary>
    /// A stone, book, gift or bomb box takes a hit; any other item is removed.
    /// </summary>
    private void HitCell(int x, int y)
    {
        GameObject m_item = ItemPool[x, y];
        if (m_item == null)
        {
            return;
        }
        M_ItemType type = m_item.GetComponent<ItemManager>().ItemType;
        if (type == M_ItemType.Stone || type == M_ItemType.Book || type == M_ItemType.SantaGift || type == M_ItemType.BombBox)
        {
            ArrayList m_pair = new ArrayList();
            m_pair.Add(new Vector2(x, y));
            m_pair.Add((int)type);
            ArrayList m_pairs = new ArrayList();
            m_pairs.Add(m_pair);
            MoveEffectManager.Instance.checkCleanBlock(m_pairs);
        }
        else
        {
            ItemPool[x, y] = null;
            MoveEffectManager.Instance.removeItem(m_item, new Vector2(x, y));
        }
    }

    private void SpendTool()
    {
        M_GameData.AddTool(m_tool_Type, -1);
        m_gameState = M_GameState.waitToCreateNew;
    }

    /// <summary>
    /// Each exchange hand calls this when it has dropped its item; the second drop spends the tool.
    /// </summary>
    public void stopEchangeHand()
    {
        m_ExchangeDrops++;
        if (m_ExchangeDrops < 2)
        {
            return;
        }
        m_ExchangeDrops = 0;
        SpendTool();
    }

    /// <summary>
    /// The boss takes the 3x3 cells around LevelManager.m_bossPos and the items off them; the cells
    /// beside them are where it can be hit.
    /// </summary>
    public void setBossPos()
    {
        Vector2 m_center = LevelManager.Instance.m_bossPos;
        for (int dx = -2; dx <= 2; dx++)
        {
            for (int dy = -2; dy <= 2; dy++)
            {
                int x = Mathf.RoundToInt(m_center.x) + dx;
                int y = Mathf.RoundToInt(m_center.y) + dy;
                if (x < 0 || y < 0 || x > 8 || y > 8)
                {
                    continue;
                }
                if (Mathf.Abs(dx) <= 1 && Mathf.Abs(dy) <= 1)
                {
                    FloorPool[x, y].setBossPosition();
                    if (ItemPool[x, y] != null)
                    {
                        Destroy(ItemPool[x, y]);
                        ItemPool[x, y] = null;
                    }
                }
                else if (Mathf.Abs(dx) <= 1 || Mathf.Abs(dy) <= 1)
                {
                    FloorPool[x, y].setBossHurtPosition();
                }
            }
        }
        m_BossCenter = m_center;
    }

    /// <summary>
    /// Sets off a blast over the cells: their items are removed, blocks and the boss take the hit,
    /// and the wave runs out from the first cell. Releases the caller's explosionCount.
    /// </summary>
    public void doMultyExplosion(ArrayList m_Cells)
    {
        ArrayList m_pairs = new ArrayList();
        for (int i = 0; i < m_Cells.Count; i++)
        {
            Vector2 m_cell = (Vector2)m_Cells[i];
            int x = Mathf.RoundToInt(m_cell.x);
            int y = Mathf.RoundToInt(m_cell.y);
            GameObject m_item = ItemPool[x, y];
            if (m_item != null && m_item.GetComponent<StoneManager>() == null && m_item.GetComponent<ItemManager>().ItemType != M_ItemType.BombBox)
            {
                ItemPool[x, y] = null;
                MoveEffectManager.Instance.removeItem(m_item, m_cell);
            }
            ArrayList m_pair = new ArrayList();
            m_pair.Add(m_cell);
            m_pair.Add(ExplosionCount);
            m_pair.Add(1);
            m_pairs.Add(m_pair);
        }
        MoveEffectManager.Instance.checkCleanBlock(m_pairs);
        MoveEffectManager.Instance.checkHurtBoss(m_pairs);
        if (m_Cells.Count > 0)
        {
            M_Functions.MoveTerm m_term = new M_Functions.MoveTerm();
            m_term.CenterPos = (Vector2)m_Cells[0];
            m_term.range = 2;
            ArrayList m_terms = new ArrayList();
            m_terms.Add(m_term);
            MoveEffectManager.Instance.Explosion(m_terms);
        }
        explosionCount--;
        m_gameState = M_GameState.waitToCreateNew;
    }

    public GameObject CreateFiveItem(Vector2 m_pos)
    {
        return PutItem(m_FiveItem, m_pos);
    }

    public GameObject CreateSquareItem(Vector2 m_pos, M_ItemColor m_color)
    {
        return CreateSpecialItem(m_pos, m_color, M_ItemType.SquareMarch);
    }

    public GameObject CreateCrossItem(Vector2 m_pos, M_ItemColor m_color)
    {
        return CreateSpecialItem(m_pos, m_color, M_ItemType.CrossMarch);
    }

    private GameObject CreateSpecialItem(Vector2 m_pos, M_ItemColor m_color, M_ItemType type)
    {
        GameObject m_item = PutItem(LevelManager.Instance.CertainItem((int)m_color - 1), m_pos);
        m_item.GetComponent<ItemManager>().ItemType = type;
        return m_item;
    }

    /// <summary>
    /// The straight way down from the cell through empty cells that items may move on: the cell's
    /// position first, then each cell passed.
    /// </summary>
    public Vector3[] GetMovePath2(int x, int y, bool isSlant)
    {
        ArrayList m_path = new ArrayList();
        m_path.Add(new Vector3((x - 4) * UnitScale, (y - 4) * UnitScale, y - 9));
        while (y > 0 && ItemPool[x, y - 1] == null && FloorPool[x, y - 1].CanMove)
        {
            y--;
            m_path.Add(new Vector3((x - 4) * UnitScale, (y - 4) * UnitScale, y - 9));
        }
        return (Vector3[])m_path.ToArray(typeof(Vector3));
    }

    /// <summary>
    /// Drops the item along the path, a cell per stepTime, and lays it in ItemPool where it lands;
    /// releases the caller's explosionCount.
    /// </summary>
    public IEnumerator MultyItemDrop2(GameObject m_item, Vector2 m_pos, Vector3[] m_path, float stepTime)
    {
        for (int i = 1; i < m_path.Length && m_item != null; i++)
        {
            m_item.transform.DOLocalMove(m_path[i], stepTime).SetEase(Ease.Linear);
            yield return new WaitForSeconds(stepTime);
        }
        if (m_item != null)
        {
            Vector3 m_end = m_path[m_path.Length - 1];
            ItemPool[Mathf.RoundToInt(m_end.x / UnitScale) + 4, Mathf.RoundToInt(m_end.y / UnitScale) + 4] = m_item;
            m_item.GetComponent<ItemManager>().Punch(0);
        }
        explosionCount--;
    }
}
