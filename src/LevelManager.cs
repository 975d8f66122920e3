using UnityEngine;
using System.Collections;

/// <summary>
/// The level's rules and goals. The level's data are its Inspector fields: the modes, the goal
/// colours and targets, the bless colour, the item prefabs, the squares' states, the boss, the
/// gold keys and the pending suns and clouds. Start lays the keys, suns, clouds and the boss out
/// from them.
/// </summary>
public class LevelManager : MonoBehaviour
{
    public static LevelManager Instance;

    public UIHeadManager m_UIHeadManager;
    /// <summary>
    /// One prefab per ordinary colour, in the colours' order.
    /// </summary>
    public GameObject[] m_Items;
    public bool isMod_Collect, isMod_Scorched, isModBoss;
    /// <summary>
    /// The state of each square, row by row from (0,0); empty means all Normal.
    /// </summary>
    public M_SquareState[] m_SquareStates = new M_SquareState[0];

    /// <summary>
    /// The goals of slots 1 to 3 and how many of each to collect.
    /// </summary>
    public M_ItemColor[] m_Collections = new M_ItemColor[3];
    public int[] m_CollectionTargets = new int[3];
    public bool isCollection1Full, isCollection2Full, isCollection3Full;
    public Vector2 m_CollectionPos1, m_CollectionPos2, m_CollectionPos3, m_HeroCollectPos;

    /// <summary>
    /// Removing items of this colour fills the bless meter; a full meter blesses m_BlessItemCount
    /// items.
    /// </summary>
    public M_ItemColor m_CollegeCollection;
    public int m_BlessTarget = 10, m_BlessItemCount = 3;
    private int m_BlessCount;

    public int m_specailItemInGame, m_MagicBottleInGame;
    /// <summary>
    /// Queued new-item flights: each is { the target cells, the colour }.
    /// </summary>
    public ArrayList m_PCLists = new ArrayList();
    private ArrayList m_SantaGifts = new ArrayList();

    /// <summary>
    /// A gold key: its centre, its size, and whether it lies turned a quarter.
    /// </summary>
    [System.Serializable]
    public class KeyPlace
    {
        public Vector2 m_Pos;
        public bool isSmall, isTurned;
    }
    public GameObject m_GoldKey;
    public KeyPlace[] m_KeyPlaces = new KeyPlace[0];
    /// <summary>
    /// Keys still hidden under ice, and keys with a thawed cell.
    /// </summary>
    public ArrayList m_KeyPoses = new ArrayList(), m_KeyVisablePoses = new ArrayList();
    private GoldKeyManager[] m_GoldKeys;

    /// <summary>
    /// Suns each take the 2x2 cells from their position up and right; clouds float over cells.
    /// </summary>
    public GameObject m_PendItem;
    public Vector2[] m_PendPoses = new Vector2[0], m_CloudPoses = new Vector2[0];
    private PendItemManager[] m_PendItems, m_Clouds;

    /// <summary>
    /// The boss: its prefab, its centre cell, the other places it may move to, its life (one
    /// health marker each, the first m_SkillBloodCount being the skill part), and whether it is the
    /// last boss of its map.
    /// </summary>
    public GameObject m_Boss, m_BloodMarker;
    public Vector2 m_bossPos;
    public Vector2[] m_BossPlaces = new Vector2[0];
    public int m_BossLife, m_SkillBloodCount;
    public bool isLastBossInMap;
    [HideInInspector]
    public BossManager m_bossManager;
    [HideInInspector]
    public bool IsBossDead;
    [HideInInspector]
    public BloodManager[] m_BossBloods = new BloodManager[0];

    private M_GamePlay m_gamePlay;

    void Awake()
    {
        Instance = this;
    }

    void Start()
    {
        m_gamePlay = M_GamePlay.Instance;
        UpdateCollectPos();
        m_GoldKeys = new GoldKeyManager[m_KeyPlaces.Length];
        for (int i = 0; i < m_KeyPlaces.Length; i++)
        {
            KeyPlace m_place = m_KeyPlaces[i];
            GameObject m_key = Instantiate(m_GoldKey, CellPosition(m_place.m_Pos), Quaternion.Euler(0, 0, m_place.isTurned ? 90 : 0)) as GameObject;
            m_GoldKeys[i] = m_key.GetComponent<GoldKeyManager>();
            m_GoldKeys[i].setKeyPosition(m_place.isSmall, m_place.m_Pos);
            m_KeyPoses.Add(m_place.m_Pos);
        }
        m_PendItems = new PendItemManager[m_PendPoses.Length];
        for (int i = 0; i < m_PendPoses.Length; i++)
        {
            m_PendItems[i] = NewPendItem(m_PendPoses[i] + Vector2.one * 0.5f);
            m_PendItems[i].setItemPosition(m_PendPoses[i]);
        }
        m_Clouds = new PendItemManager[m_CloudPoses.Length];
        for (int i = 0; i < m_CloudPoses.Length; i++)
        {
            m_Clouds[i] = NewPendItem(m_CloudPoses[i]);
            m_Clouds[i].setCloud();
        }
        if (isModBoss)
        {
            m_BossBloods = new BloodManager[m_BossLife];
            for (int i = 0; i < m_BossLife; i++)
            {
                GameObject m_marker = Instantiate(m_BloodMarker, Vector2.zero, Quaternion.identity) as GameObject;
                m_marker.transform.parent = m_UIHeadManager.transform;
                m_marker.transform.localPosition = new Vector2(i * 60, 0);
                m_BossBloods[i] = m_marker.GetComponent<BloodManager>();
                m_BossBloods[i].SetSkillBlood(i < m_SkillBloodCount);
            }
            Instantiate(m_Boss, CellPosition(m_bossPos), Quaternion.identity);
        }
    }

    private Vector2 CellPosition(Vector2 m_pos)
    {
        return (m_pos - Vector2.one * 4) * M_GamePlay.Instance.UnitScale;
    }

    private PendItemManager NewPendItem(Vector2 m_pos)
    {
        GameObject m_item = Instantiate(m_PendItem, CellPosition(m_pos), Quaternion.identity) as GameObject;
        return m_item.GetComponent<PendItemManager>();
    }

    public GameObject RandomItem()
    {
        return m_Items[Random.Range(0, m_Items.Length)];
    }

    /// <summary>
    /// The prefab of a colour, counted from 0.
    /// </summary>
    public GameObject CertainItem(int index)
    {
        return m_Items[index];
    }

    /// <summary>
    /// The goal slot (1..3) of a colour, or 0 when it is no goal.
    /// </summary>
    public int checkCollectionColor(M_ItemColor color)
    {
        for (int i = 0; i < m_Collections.Length; i++)
        {
            if (m_Collections[i] == color)
            {
                return i + 1;
            }
        }
        return 0;
    }

    /// <summary>
    /// Counts into a goal slot; the slot is full once its target is reached.
    /// </summary>
    public void AddCollection(int slot, int amount)
    {
        m_UIHeadManager.AddCollect(slot, amount);
        bool isFull = m_UIHeadManager.CollectRate(slot) >= 1;
        switch (slot)
        {
            case 1:
                isCollection1Full = isFull;
                break;
            case 2:
                isCollection2Full = isFull;
                break;
            case 3:
                isCollection3Full = isFull;
                break;
        }
    }

    /// <summary>
    /// Reads where the head's goal icons and hero icon are.
    /// </summary>
    public void UpdateCollectPos()
    {
        m_CollectionPos1 = m_UIHeadManager.m_GoalIcons[0].position;
        m_CollectionPos2 = m_UIHeadManager.m_GoalIcons[1].position;
        m_CollectionPos3 = m_UIHeadManager.m_GoalIcons[2].position;
        m_HeroCollectPos = m_UIHeadManager.m_HeroIcon.position;
    }

    /// <summary>
    /// Fills the bless meter; a full meter empties into a blessing.
    /// </summary>
    public void CollectBless(int power)
    {
        m_BlessCount += power;
        if (m_BlessCount >= m_BlessTarget)
        {
            m_BlessCount -= m_BlessTarget;
            MoveEffectManager.Instance.BlessItem(m_BlessItemCount);
        }
    }

    /// <summary>
    /// Empties one health marker per damage; the boss is hurt, or killed at no life left.
    /// </summary>
    public void HurtBoss(int damage)
    {
        if (m_BossLife <= 0)
        {
            return;
        }
        for (int i = 0; i < damage && m_BossLife > 0; i++)
        {
            m_BossBloods[--m_BossLife].damageIt();
        }
        if (m_BossLife == 0)
        {
            m_bossManager.BeKilled(isLastBossInMap);
        }
        else
        {
            m_bossManager.BeHurt();
        }
    }

    public bool isBossSkillPartLife()
    {
        return m_BossLife <= m_SkillBloodCount;
    }

    /// <summary>
    /// The boss's skill refills one emptied marker; with a change of position the boss moves to
    /// another of its places and takes its cells there.
    /// </summary>
    public void LaunchBossSkill(bool isChangePos)
    {
        if (m_BossLife < m_BossBloods.Length)
        {
            m_BossBloods[m_BossLife++].fillBlood();
        }
        ArrayList m_places = new ArrayList(m_BossPlaces);
        m_places.Remove(m_bossPos);
        if (!isChangePos || m_places.Count == 0)
        {
            return;
        }
        for (int x = 0; x < 9; x++)
        {
            for (int y = 0; y < 9; y++)
            {
                m_gamePlay.FloorPool[x, y].resetBossPosition();
                m_gamePlay.FloorPool[x, y].resetBossHurtPosition();
            }
        }
        m_bossPos = (Vector2)m_places[Random.Range(0, m_places.Count)];
        m_bossManager.MovePosition(CellPosition(m_bossPos));
        m_gamePlay.setBossPos();
    }

    /// <summary>
    /// Asked when ice melts: each key, then each sun; a freed sun sends the clouds off.
    /// </summary>
    public void tryCollectGoldKeys()
    {
        for (int i = 0; i < m_GoldKeys.Length; i++)
        {
            if (m_GoldKeys[i] != null)
            {
                m_GoldKeys[i].CheckFree();
            }
        }
        for (int i = 0; i < m_PendItems.Length; i++)
        {
            if (m_PendItems[i] != null && m_PendItems[i].CheckFree())
            {
                for (int j = 0; j < m_Clouds.Length; j++)
                {
                    if (m_Clouds[j] != null)
                    {
                        m_Clouds[j].EndAnimaiton(false);
                    }
                }
            }
        }
    }

    /// <summary>
    /// A sun arrives: the board waits for it.
    /// </summary>
    public void StartPending()
    {
        m_gamePlay.m_gameState = M_GameState.justWait;
    }

    /// <summary>
    /// The suns' cells freeze over them.
    /// </summary>
    public void PendingSpace()
    {
        for (int j = 0; j < m_PendPoses.Length; j++)
        {
            for (int i = 0; i < 4; i++)
            {
                m_gamePlay.FloorPool[Mathf.RoundToInt(m_PendPoses[j].x) + i % 2, Mathf.RoundToInt(m_PendPoses[j].y) + i / 2].setState(M_SquareState.Frozen1);
            }
        }
    }

    /// <summary>
    /// The sun has landed: the board refills.
    /// </summary>
    public void PendDropItem()
    {
        m_gamePlay.m_gameState = M_GameState.waitToCreateNew;
    }

    /// <summary>
    /// An opened gift box lets its items out a moment later.
    /// </summary>
    public void AddPositiveCreate_SantaGift(StoneManager m_gift)
    {
        m_SantaGifts.Add(m_gift);
        Common_Expand.delayCall(this, () =>
        {
            m_gift.SantaGiftPCing();
        }, 1f);
    }

    /// <summary>
    /// The first opened gift box flies new items of one colour onto cells of other colours.
    /// </summary>
    public void PositiveCreate_SantaGift()
    {
        StoneManager m_gift = (StoneManager)m_SantaGifts[0];
        m_SantaGifts.RemoveAt(0);
        int color = Random.Range(1, m_Items.Length + 1);
        ArrayList m_poses = new ArrayList();
        for (int i = 0; i < 5; i++)
        {
            Vector2 m_pos = MarchManager.Instance.FindColorTarget((M_ItemColor)color, m_poses, true);
            if (m_pos != Vector2.one * 10000)
            {
                m_poses.Add(m_pos);
            }
        }
        MoveEffectManager.Instance.tryPC(m_poses, color, m_gift.transform.position);
    }

    /// <summary>
    /// Flies the queued new items onto the board.
    /// </summary>
    public void TryDoPC()
    {
        for (int i = 0; i < m_PCLists.Count; i++)
        {
            ArrayList m_pc = (ArrayList)m_PCLists[i];
            MoveEffectManager.Instance.tryPC((ArrayList)m_pc[0], (int)m_pc[1]);
        }
        m_PCLists.Clear();
    }
}
