using UnityEngine;
using System.Collections;

/// <summary>
/// Reads the board: standing lines, the cells a special item blasts, and targets for flying pieces,
/// blessings and new items.
/// </summary>
public class MarchManager : MonoBehaviour
{
    public static MarchManager Instance;

    /// <summary>
    /// What the Find methods give when no cell qualifies.
    /// </summary>
    private Vector2 NoTarget = Vector2.one * 10000;

    void Awake()
    {
        Instance = this;
    }

    /// <summary>
    /// Does a line of three or more items of one ordinary colour stand on the board?
    /// </summary>
    public bool checkMatch(bool isSwapCheck)
    {
        for (int x = 0; x < 9; x++)
        {
            for (int y = 0; y < 9; y++)
            {
                M_ItemColor color = LineColor(x, y);
                if (color == 0)
                {
                    continue;
                }
                if ((x < 7 && LineColor(x + 1, y) == color && LineColor(x + 2, y) == color)
                    || (y < 7 && LineColor(x, y + 1) == color && LineColor(x, y + 2) == color))
                {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// The colour a cell lends to a line: a live Normal item of an ordinary colour, else 0.
    /// </summary>
    private M_ItemColor LineColor(int x, int y)
    {
        GameObject m_item = M_GamePlay.Instance.ItemPool[x, y];
        if (m_item == null)
        {
            return 0;
        }
        ItemManager m_itemManager = m_item.GetComponent<ItemManager>();
        if (m_itemManager.ItemType != M_ItemType.Normal || m_itemManager.AnimState >= M_ItemAnimState.beCollected
            || m_itemManager.m_Color > M_ItemColor.Color_Y)
        {
            return 0;
        }
        return m_itemManager.m_Color;
    }

    public ArrayList checkMultyExplosion(GameObject m_item, Vector2 m_pos)
    {
        return checkMultyExplosion(m_item, m_pos, new ArrayList(), true, true);
    }

    /// <summary>
    /// The cells the item blasts by its type, added to m_Cells: its row, its column, or both; other
    /// types blast their own cell. With isChain, line items caught in the blast add their lines;
    /// with isWithSelf, the item's own cell is listed first.
    /// </summary>
    public ArrayList checkMultyExplosion(GameObject m_item, Vector2 m_pos, ArrayList m_Cells, bool isChain, bool isWithSelf)
    {
        int x = Mathf.RoundToInt(m_pos.x);
        int y = Mathf.RoundToInt(m_pos.y);
        if (isWithSelf && !m_Cells.Contains(new Vector2(x, y)))
        {
            m_Cells.Add(new Vector2(x, y));
        }
        M_ItemType type = m_item.GetComponent<ItemManager>().ItemType;
        ArrayList m_blast = new ArrayList();
        for (int i = 0; i < 9; i++)
        {
            if (type == M_ItemType.CrossMarch || type == M_ItemType.FourMarch_Row)
            {
                m_blast.Add(new Vector2(i, y));
            }
            if (type == M_ItemType.CrossMarch || type == M_ItemType.FourMarch_Column)
            {
                m_blast.Add(new Vector2(x, i));
            }
        }
        for (int i = 0; i < m_blast.Count; i++)
        {
            Vector2 m_cell = (Vector2)m_blast[i];
            if (m_Cells.Contains(m_cell))
            {
                continue;
            }
            m_Cells.Add(m_cell);
            GameObject m_other = M_GamePlay.Instance.ItemPool[(int)m_cell.x, (int)m_cell.y];
            if (isChain && m_other != null && m_other != m_item && IsLineItem(m_other))
            {
                checkMultyExplosion(m_other, m_cell, m_Cells, true, false);
            }
        }
        return m_Cells;
    }

    private bool IsLineItem(GameObject m_item)
    {
        M_ItemType type = m_item.GetComponent<ItemManager>().ItemType;
        return type == M_ItemType.CrossMarch || type == M_ItemType.FourMarch_Row || type == M_ItemType.FourMarch_Column;
    }

    public Vector2 FindSquareMarchTarget(int n)
    {
        return FindSquareMarchTarget(n, false);
    }

    /// <summary>
    /// Where a flying square-march piece goes: the boss centre in boss mode, else a random live
    /// Normal item. With isBless, a live Normal item of an ordinary colour, which a blessing may
    /// raise.
    /// </summary>
    public Vector2 FindSquareMarchTarget(int n, bool isBless)
    {
        if (LevelManager.Instance.isModBoss && !isBless)
        {
            return M_GamePlay.Instance.m_BossCenter;
        }
        return RandomCell(null, 0, false, isBless);
    }

    /// <summary>
    /// A random live Normal item not in excluded; with isOtherColor, one not of the given colour.
    /// </summary>
    public Vector2 FindColorTarget(M_ItemColor color, ArrayList excluded, bool isOtherColor)
    {
        return RandomCell(excluded, color, isOtherColor, false);
    }

    /// <summary>
    /// A random live Normal item that the Find methods' arguments accept.
    /// </summary>
    private Vector2 RandomCell(ArrayList excluded, M_ItemColor color, bool isOtherColor, bool isBless)
    {
        ArrayList m_cells = new ArrayList();
        for (int x = 0; x < 9; x++)
        {
            for (int y = 0; y < 9; y++)
            {
                GameObject m_item = M_GamePlay.Instance.ItemPool[x, y];
                if (m_item == null)
                {
                    continue;
                }
                ItemManager m_itemManager = m_item.GetComponent<ItemManager>();
                if (m_itemManager.ItemType == M_ItemType.Normal && m_itemManager.AnimState < M_ItemAnimState.beCollected
                    && (excluded == null || !excluded.Contains(new Vector2(x, y)))
                    && (!isOtherColor || m_itemManager.m_Color != color)
                    && (!isBless || m_itemManager.m_Color <= M_ItemColor.Color_Y))
                {
                    m_cells.Add(new Vector2(x, y));
                }
            }
        }
        return m_cells.Count == 0 ? NoTarget : (Vector2)m_cells[Random.Range(0, m_cells.Count)];
    }
}
