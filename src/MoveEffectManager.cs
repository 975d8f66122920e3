/*
 * Plays the board-side results of clearing items on a 9x9 grid: death effects, ice, lock and block
 * hits on floor squares, flights to collection counters, homing square-march flights, boss damage,
 * power boosts, reshuffles, failed-swap bounces and fall-in entrances. Start caches the ItemPool
 * and FloorPool arrays from M_GamePlay, so every write here changes the board the game loop reads.
 * Cell (x, y) maps to local position (x - 4, y - 4) * UnitScale. Steps are chained through DOTween
 * callbacks, Common_Expand.delayCall and coroutines, which also adjust M_GamePlay.explosionCount
 * and m_gameState. tryCleanLock records freed locks in m_CleanedLocks, and checkCleanBlock,
 * CheckMarchBless and checkHurtBoss consult that list afterwards.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;

/**
 * 消除效果的实现类
 */
public class MoveEffectManager : MonoBehaviour {

    /// <summary>
    /// Singleton handle assigned in Awake; a second instance in the scene would overwrite it. Bless
    /// calls entrance through this field rather than through this.
    /// </summary>
    public static MoveEffectManager Instance = null;

    /// <summary>
    /// References to the other singletons, cached once in Start; nothing in this class refreshes
    /// them afterwards.
    /// </summary>
    private MapManager m_mapManger;

    private M_GamePlay m_gamePlay;

    private LevelManager m_levelManager;

    /// <summary>
    /// Board occupancy indexed [x, y], with 0..8 on both axes. After Start it is the same array
    /// object M_GamePlay holds, so every assignment here (placing, nulling or replacing an item) is
    /// seen by the game loop at once. DoExplosion re-reads it from M_GamePlay before scanning.
    /// </summary>
    private GameObject[,] ItemPool;

    /// <summary>
    /// Floor squares for the same 0..8 grid, also shared by reference with M_GamePlay. Their
    /// SquareState (ice, locks, blocks, books, boss squares) decides what checkSquare, tryCleanLock
    /// and tryCleanBlock do to a cell.
    /// </summary>
    private SquareManager[,] FloorPool;

    /// <summary>
    /// Inspector prefabs: m_ItemDeadEffect and m_IceBreak are instantiated directly by
    /// makeDeadEffect, ClickedSquare is the selection highlight spawned by PunchEffect, and
    /// m_Corner is the power badge put on a power-1 item by Bless, Grow, MagicGrassAddPower and
    /// DoMarchBless.
    /// </summary>
    public GameObject m_ItemDeadEffect, m_IceBreak, ClickedSquare, m_Corner;

    /// <summary>
    /// The item currently showing the click animation; PunchEffect ends it before selecting
    /// another, and CleanPunchEffect resets it and clears the field.
    /// </summary>
    private GameObject m_ClickedItem;

    /// <summary>
    /// Highlight object for m_ClickedItem; at most one exists because each PunchEffect and
    /// CleanPunchEffect destroy the previous one.
    /// </summary>
    private GameObject m_clickedSquare;

    /// <summary>
    /// Easing curves for collection flights, picked by row as 8 - row clamped to 0..8, so row 8
    /// uses entry 0 and row 0 uses entry 8. The inspector array needs at least nine entries for
    /// every row to find a curve in doCollectItem and SpecialCollect.
    /// </summary>
    [SerializeField]
    private AnimationCurve[] m_CocllectCurves;

    /// <summary>
    /// Set by the first pass of checkHurtBoss when a non-five-match clear touches a boss square;
    /// the second pass runs only when it is true.
    /// </summary>
    private bool isHurt;

    /// <summary>
    /// Positions (boxed Vector2) whose lock tryCleanLock has just removed. A listed position means
    /// that clear only broke a lock, so checkCleanBlock and CheckMarchBless skip its neighbours and
    /// checkHurtBoss does not count it. Those methods remove the entry as they consume it, except
    /// checkCleanBlock and CheckMarchBless in boss mode. Contains compares Vector2 values, so
    /// lookups must use the same coordinates that were stored.
    /// </summary>
    [HideInInspector]
    public ArrayList m_CleanedLocks = new ArrayList();

    /// <summary>
    /// Pixels per cell. 160 is used only until Start copies M_GamePlay's value; doCollectItem's
    /// dip, SpecialCollect's row math and Converge's final layer call use a literal 160 instead, so
    /// their results match the grid only when UnitScale is 160.
    /// </summary>
    private float UnitScale = 160;//Width  of an item

    void Awake()
    {
        // Awake runs before any Start in the scene, so the singleton is ready when other
        // components' Start methods look it up.
        Instance = this;
    }

    void Start()
    {
        // Reads the other managers' Instance fields, which must therefore be set by their own
        // Awake before this Start runs; ItemPool and FloorPool are taken by reference from
        // M_GamePlay.
        UnitScale = M_GamePlay.Instance.UnitScale;
        m_mapManger = MapManager.Instance;
        m_gamePlay = M_GamePlay.Instance;
        m_levelManager = LevelManager.Instance;
        ItemPool = m_gamePlay.ItemPool;
        FloorPool = m_gamePlay.FloorPool;
    }
    /// <summary>
    /// Scratch lists reused by Update to build a one-entry checkCleanBlock input of the form
    /// [[cell, count]].
    /// </summary>
    ArrayList m_posArry = new ArrayList(), m_pair = new ArrayList();

    /// <summary>
    /// Copies of stones, books and Santa gifts made in squareMarchEffect just before their cell is
    /// hit. Update waits until the cell is empty, then puts the copy back and applies one block hit
    /// through checkCleanBlock.
    /// </summary>
    private ArrayList m_ReLiveStones = new ArrayList();
    GameObject m_stone;
    Vector3 m_pos;
    /// <summary>
    /// Each frame, settles pending copies from m_ReLiveStones. A copy's cell comes from its local
    /// position: with UnitScale 160, (-160, 320) gives (-1, 2) + 4 = (3, 6). An empty cell takes
    /// the copy back and gets a block hit; an occupied cell means the copy is dropped.
    /// </summary>
    void Update()
    {
        // CheckTags runs after the loop only when the list had entries, so frames with nothing
        // pending do no board work.
        if (m_ReLiveStones.Count > 0)
        {
            for (int i = 0; i < m_ReLiveStones.Count; i++)
            {
                m_stone = (GameObject)m_ReLiveStones[i];
                // Vector3.one * 4 also adds 4 to z, which is harmless because only x and y are
                // read.
                m_pos = m_stone.transform.localPosition / UnitScale + Vector3.one * 4;
                // RoundToInt absorbs small float drift from tweens: a y of 479.9 with UnitScale
                // 160 gives 6.999, which still maps to row 7.
                if (ItemPool[Mathf.RoundToInt(m_pos.x), Mathf.RoundToInt(m_pos.y)] == null)
                {
                    ItemPool[Mathf.RoundToInt(m_pos.x), Mathf.RoundToInt(m_pos.y)] = m_stone;
                    if (m_stone.GetComponent<ItemManager>().ItemType == M_ItemType.Book)
                    {
                        m_stone.GetComponent<StoneManager>().SetBook(true);
                    }
                    m_posArry = new ArrayList();
                    m_pair = new ArrayList();
                    m_pair.Add(new Vector2(m_pos.x, m_pos.y));
                    // The item type goes in the count slot that checkCleanBlock reads, so whether
                    // the neighbours are hit as well depends on that enum value and
                    // checkCleanBlock's count > 6 and != 13 test.
                    m_pair.Add((int)m_stone.GetComponent<ItemManager>().ItemType);
                    m_posArry.Add(m_pair);
                    // For a stone, tryCleanBlock either nulls the cell (Block1) or puts a newly
                    // instantiated lower-level block into ItemPool (Block2, Block3), so the copy
                    // itself does not remain the pool entry.
                    checkCleanBlock(m_posArry);
                    m_ReLiveStones.Remove(m_stone);
                    // Books and Santa gifts keep their copy alive as the board object now sitting
                    // in ItemPool; other types are destroyed once the hit has been applied.
                    if (m_stone.GetComponent<ItemManager>().ItemType != M_ItemType.Book && m_stone.GetComponent<ItemManager>().ItemType != M_ItemType.SantaGift)
                    {
                        Destroy(m_stone);
                    }
                }
                else
                {
                    // The cell is occupied by another object, so the copy is discarded and no
                    // block hit is applied.
                    m_ReLiveStones.Remove(m_stone);
                    Destroy(m_stone);
                }
            }
            m_gamePlay.CheckTags();
        }
    }

    //做爆炸的方法
    public void Explosion(ArrayList m_terms)
    {
        // An empty list is ignored; DoExplosion reads m_terms[0] without checking.
        if (m_terms.Count < 1)
        {
            return;
        }
        DoExplosion(m_terms);
    }
    //check beyond the boundary
    private bool checkOutEdge(Vector2 position)
    {
        // True when a position lies outside the 0..8 board on either axis, e.g. (9, 3) or (-1, 0);
        // (8, 8) is inside. The test is on floats, so 8.5 counts as inside.
        if (position.x >= 9 || position.y >= 9 || position.x <= -1 || position.y <= -1)
        {
            return true;
        }
        return false;
    }
    
    //实际爆炸方法
    private void DoExplosion(ArrayList m_terms)
    {
        // Only the first term supplies the center, range and flag; the other terms matter only as
        // centers that are excluded from the wave below.
        M_Functions.MoveTerm m_terms_temp = m_terms[0] as M_Functions.MoveTerm;
        Vector2 centerPos = m_terms_temp.CenterPos;
        int range = m_terms_temp.range;
        bool isScale = m_terms_temp.isScale;
        // Re-reads the board array from M_GamePlay instead of relying on the reference taken in
        // Start.
        ItemPool = M_GamePlay.Instance.ItemPool;
        // Scans all 81 cells and keeps those whose checkLongDistanceByIndex distance from the
        // center is at most range.
        for (int i = 0; i < 9; i++)
        {
            for (int j = 0; j < 9; j++)
            {
                int distance = m_mapManger.checkLongDistanceByIndex(centerPos, new Vector2(i, j));
                if (distance > range)
                {
                    continue;
                }
                GameObject target = ItemPool[i, j];
                if (target != null)
                {
                    // Only items whose AnimState comes before beCollected in the enum order are
                    // touched; they are set to wave even when they are one of the term centers.
                    if (target.GetComponent<ItemManager>().AnimState < M_ItemAnimState.beCollected)
                    {
                        target.GetComponent<ItemManager>().AnimState = M_ItemAnimState.wave;
                        float unitScale = M_GamePlay.Instance.UnitScale;
                        Vector2 temp1 = new Vector2(i, j);
                        ArrayList m_tempPosArry = new ArrayList();
                        for (int s = 0; s < m_terms.Count; s++)
                        {
                            m_tempPosArry.Add((m_terms[s] as M_Functions.MoveTerm).CenterPos);
                        }
                        // Term centers keep the wave state but get no explosionWave call.
                        if (!m_tempPosArry.Contains(temp1))
                        {
                            // The value passed grows toward the center: with range 2, a cell at
                            // distance 2 gets 0 and a cell at distance 1 gets 1.
                            int withDelay = range - distance;
                            target.GetComponent<ItemManager>().explosionWave(withDelay);
                        }

                    }
                }
            }
        }
    }
    /// <summary>
    /// Inverse-square falloff of a vector's length: (3, 4) has length 5 and gives 1 / 25 = 0.04; a
    /// zero vector gives Mathf.Pow(0, -2), which is infinity.
    /// </summary>
    public float PowerMargin(Vector2 DirecetionPos)
    {
        float temp = DirecetionPos.magnitude;
        return Mathf.Pow(temp, -2);
    }
    /// <summary>
    /// Unnormalized offset from center to target: (2, 2) to (5, 6) gives (3, 4), which PowerMargin
    /// turns into 0.04.
    /// </summary>
    public Vector2 PowerDirection(Vector2 centerPos, Vector2 targetPos)
    {

        return (targetPos - centerPos);
    }
    
    public void PunchEffect(GameObject m_item)
    {
        // Only states before dead in the enum order can be selected. The new item starts its click
        // animation first, then the previously clicked item is ended and set back to stay, and the
        // highlight is recreated at the new item's position.
        if (m_item.GetComponent<ItemManager>().AnimState < M_ItemAnimState.dead)
        {
            m_item.GetComponent<ItemManager>().AnimState = M_ItemAnimState.click;
            m_item.GetComponent<ItemManager>().ClickedStart();
            if (m_ClickedItem != null)
            {
                m_ClickedItem.GetComponent<ItemManager>().ClickedEnd();
                m_ClickedItem.GetComponent<ItemManager>().AnimState = M_ItemAnimState.stay;
            }
            m_ClickedItem = m_item;
            if (m_clickedSquare!=null)
            {
                Destroy(m_clickedSquare);
            }
            m_clickedSquare = Instantiate(ClickedSquare, m_item.transform.localPosition, Quaternion.identity) as GameObject;
            // Looping keeps the highlight animating until the next selection or CleanPunchEffect
            // destroys it.
            m_clickedSquare.GetComponent<Animation>().wrapMode = WrapMode.Loop;
            
        }
    }
    /// <summary>
    /// clean the Last item that was punched
    /// </summary>
    public void CleanPunchEffect()
    {
        // Ends and forgets the selected item and destroys its highlight; with nothing selected
        // both checks fail and nothing happens.
        if (m_ClickedItem != null)
        {
            m_ClickedItem.GetComponent<ItemManager>().ClickedEnd();
            m_ClickedItem.GetComponent<ItemManager>().AnimState = M_ItemAnimState.stay;
            m_ClickedItem = null;
        }
        if (m_clickedSquare != null)
        {
            Destroy(m_clickedSquare);
        }

    }

    /// <summary>
    /// 開始消除時處理Item(例如爆炸之類的)
    /// </summary>
    public void removeItem(GameObject m_item, Vector2 m_pos)
    {
        // Picks a side from the column: columns 0..4 give 1 and 5..8 give -1, e.g. x = 6 gives -1.
        // Any nonzero value lets removeItem send a collectible item to its counter; passing 0 to a
        // longer overload forces the plain death effect.
        int towards = 1;
        if (m_pos.x > 4)
        {
            towards = -1;
        }
        removeItem(m_item, m_pos, towards);
    }
    /// <summary>
    /// Overload chain that fills isFiveMarch and isMultyExplosion with false.
    /// </summary>
    public void removeItem(GameObject m_item, Vector2 m_pos, int towards)
    {
        removeItem(m_item, m_pos, towards, false);
    }
    public void removeItem(GameObject m_item, Vector2 m_pos, int towards, bool isFiveMarch)
    {
        removeItem(m_item, m_pos, towards, isFiveMarch, false);
    }
    /// <summary>
    /// Main removal. The item is marked dead, its floor square takes one hit, and then one of three
    /// paths runs: a locked cell only loses its lock and keeps the item, a SquareMarch item
    /// launches a flight, and anything else plays its death or collection animation after a short
    /// random delay. A null item returns at once.
    /// </summary>
    public void removeItem(GameObject m_item, Vector2 m_pos, int towards, bool isFiveMarch, bool isMultyExplosion)
    {
        if (m_item == null)
        {
            return;
        }
        m_item.GetComponent<ItemManager>().AnimState = M_ItemAnimState.dead;
        // In scorched mode a Color_B item also clears a ScorchedPlace square; every other item
        // passes isScorched false and only wears down ice.
        if (m_levelManager.isMod_Scorched && m_item.GetComponent<ItemManager>().m_Color == M_ItemColor.Color_B)
        {
            checkSquare(m_pos, true);
        }
        else 
        {
            checkSquare(m_pos);
        }
        
        // When the cell had a lock, the lock absorbs the clear: the item is written back into
        // ItemPool so the cell holds it even if it was cleared before the call, reset to stay, and
        // any MultyItems(Clone) child is destroyed. The empty catch swallows the exception thrown
        // when that child does not exist.
        if (tryCleanLock(m_pos))
        {
            ItemPool[(int)m_pos.x, (int)m_pos.y] = m_item;
            m_item.GetComponent<ItemManager>().AnimState = M_ItemAnimState.stay;
            m_item.GetComponent<ItemManager>().StopFiveMarchDance();
            try
            {
                Destroy(m_item.transform.FindChild("MultyItems(Clone)").gameObject);
            }
            catch { }

        }
        else if (m_item.GetComponent<ItemManager>().ItemType == M_ItemType.SquareMarch)
        {
            // A SquareMarch item is not destroyed here; it becomes a flying projectile with its
            // own hit.
            StartASquareMarch(m_item, m_pos);
        }
        else
        {
            // From here the item is only animated; it is marked with waitFlying(true), and the
            // random 0..0.15 s timer below staggers items cleared in the same step.
            m_item.GetComponent<ItemManager>().waitFlying(true);
            float temp = UnityEngine.Random.Range(0.9f, 1.1f);
            float flyUpTime = 0.3f * temp * temp;
            Transform m_ItemTransform = m_item.transform;
            Vector3 temp2 = m_ItemTransform.localPosition;
            // The item is moved 20 units along -z and reset to unit scale before its effect plays.
            temp2.z -= 20;
            m_ItemTransform.localPosition = temp2;
            m_ItemTransform.localScale = Vector3.one;

            float time = 0;
            // A tween of a throwaway float from 0 to 1 serves as a timer, and its OnComplete runs
            // the rest after 0..0.15 s. The item may have been destroyed meanwhile, hence the null
            // check inside.
            DOTween.To(() => time, x => time = x, 1, Random.Range(0f, 0.15f)).OnComplete(() =>
            {
                if (m_item != null)
                {
                    M_ItemColor m_color = m_item.GetComponent<ItemManager>().m_Color;
                    // Bless collection is counted separately from the normal collection below,
                    // with the item's power, unless a harvest is running.
                    if (m_color == m_levelManager.m_CollegeCollection && !m_gamePlay.isHarvest)
                    {
                        CollectBlessItem(m_item.GetComponent<ItemManager>().m_Power);
                    }
                    // Collection applies only with a nonzero side, collect mode on, and the item's
                    // color matching one of the three collection colors whose counter is not full.
                    // checkCollectionColor then gives the slot number, and a result of 0 or less
                    // destroys the item with no effect.
                    if (towards != 0 && m_levelManager.isMod_Collect &&
                        ((m_color == m_levelManager.m_Collections[0] && !m_levelManager.isCollection1Full)
                        || (m_color == m_levelManager.m_Collections[1] && !m_levelManager.isCollection2Full)
                        || (m_color == m_levelManager.m_Collections[2] && !m_levelManager.isCollection3Full)))
                    {
                        int index = m_levelManager.checkCollectionColor(m_color);
                        if (index > 0)
                        {
                            CollectItem(m_item, m_pos, 0f, towards, index);
                        }
                        else 
                        {
                            Destroy(m_item);
                        }
                    }
                    else//Default dead
                    {
                        // Default death: the item's alpha drops to 0 in 0.01 s so only the effect
                        // is seen, then the object is scaled to 0 over 0.15 s and destroyed.
                        MyDotweenAdd.FadeTo(m_item, 0, 0.01f, Ease.Linear);
                        // The effect's Y rotation is 180 times M_Functions.RandomInt(2), so it can
                        // play mirrored.
                        Quaternion m_Quaternion = Quaternion.Euler(0f, 180 * (M_Functions.RandomInt(2)), 0f);
                        GameObject m_DeaDEffect = null;

                        string index = string.Empty;
                        string aniIndex = string.Empty;
                        // When RandomInt(2) yields 0 the suffix "2" is appended to pick the
                        // alternate animation; the scorched case does not use it.
                        if ((M_Functions.RandomInt(2) == 0))
                        {
                            aniIndex = "2";
                        }
                        // Each regular color maps to its own animation name and Color_Bless reuses
                        // Color_Y's, e.g. Color_G with the suffix gives siwang_lv2. A color with
                        // no case leaves index empty, and then no effect is spawned.
                        switch (m_color)
                        {
                            case M_ItemColor.Color_B:
                                index = "siwang_lan" + aniIndex;
                                break;
                            case M_ItemColor.Color_G:
                                index = "siwang_lv" + aniIndex;
                                break;
                            case M_ItemColor.Color_O:
                                index = "siwang_cheng" + aniIndex;
                                break;
                            case M_ItemColor.Color_R:
                                index = "siwang_hong" + aniIndex;
                                break;
                            case M_ItemColor.Color_V:
                                index = "siwang_zi" + aniIndex;
                                break;
                            case M_ItemColor.Color_Y:
                                index = "siwang_huang" + aniIndex;
                                break;
                            case M_ItemColor.Color_Bless:
                                index = "siwang_huang" + aniIndex;
                                break;
                            case M_ItemColor.Color_specail_Scoreched:
                                index = "siwang_bing1";
                                break;
                            default:

                                break;
                        }
                        // Scorched items take their effect from the IceBreak pool and others from
                        // ItemDeadEffect, placed at the cell's local position: cell (2, 7) with
                        // UnitScale 160 gives (-320, 480).
                        if (m_color == M_ItemColor.Color_specail_Scoreched)
                        {
                            m_DeaDEffect = PoolMaster.GetInstance().SpawnItem(PoolType.IceBreak, ((m_pos - (Vector2.one * 4)) * UnitScale), m_Quaternion).gameObject;
                        }
                        else if (index != string.Empty)
                        {
                            m_DeaDEffect = PoolMaster.GetInstance().SpawnItem(PoolType.ItemDeadEffect, ((m_pos - (Vector2.one * 4)) * UnitScale), m_Quaternion).gameObject;
                        }
                        // Plays once, not looping, on track 1.
                        if (index != string.Empty && m_DeaDEffect != null)
                        {
                            m_DeaDEffect.GetComponent<SkeletonAnimation>().state.SetAnimation(1, index, false);
                        }
                        if (m_item != null)
                        {
                            m_item.transform.DOScale(0, 0.15f).OnComplete(() =>
                            {

                                if (m_item != null)
                                {
                                    Destroy(m_item);
                                }
                            });
                        }
                        float time1 = 0;
                        // The pooled effect is returned after 0.67 s through another
                        // throwaway-float timer.
                        DOTween.To(() => time1, x => time1 = x, 1, 0.67f).OnComplete(() =>
                        {
                            if (m_DeaDEffect != null)
                            {
                                PoolMaster.GetInstance().DespawnItem(m_DeaDEffect.transform);
                            }
                        });
                    }
                }
            });
        }
    }
    /// <summary>
    /// Start a squareMarch effect when a item destroy
    /// </summary>
    public void StartASquareMarch(GameObject m_item, Vector2 m_pos)
    {
        // FindSquareMarchTarget returns (10000, 10000) when it has no cell to offer; the item is
        // then simply destroyed.
        Vector2 squareMarchTarget = MarchManager.Instance.FindSquareMarchTarget(0);
        if (squareMarchTarget == Vector2.one * 10000)
        {
            Destroy(m_item);
        }
        else
        {
            // Counts the flight as a pending explosion; squareMarchEffect decrements it right
            // after starting the path tween.
            m_gamePlay.explosionCount++;
            StartCoroutine(squareMarchEffect(m_item, squareMarchTarget, 0));
            // Tries the launch cell's lock once more, then empties the cell in ItemPool because
            // the flying object no longer occupies it.
            tryCleanLock(m_pos);
            ItemPool[Mathf.RoundToInt(m_pos.x), Mathf.RoundToInt(m_pos.y)] = null;
        }

    }
    /// <summary>
    /// 火箭動畫處理
    /// </summary>
    public IEnumerator squareMarchEffect(GameObject m_item, Vector2 m_targetPos, int n)
    {
        // Flies a square-march item to m_targetPos and applies its hit. n picks the payload: 0
        // hits the target as a plain clear, while 1, 2 and 3 turn the target into a CrossMarch,
        // FourMarch_Column or FourMarch_Row explosion by the ItemType assignments below. An
        // unsuitable target causes a new flight with the same n.
        m_item.GetComponent<ItemManager>().waitFlying(true);
        // Key built from the clock string plus a random float; StopTagAudio at the end uses it to
        // stop this flight's sound and no other.
        var tag = System.DateTime.Now.ToString() + UnityEngine.Random.Range(0f, 1f);
        LevelSounds.Instance.PlayAudio(M_Functions.M_AudioName.BatFly, tag);

        ItemManager m_itemManager = m_item.GetComponent<ItemManager>();
        m_itemManager.startSquareMarchFly();
        // Four-point Catmull-Rom path: start, a side point, a point 20% further along the travel
        // vector, and the target cell.
        Vector3[] paths = new Vector3[4];
        paths[0] = m_item.transform.localPosition;
        // Target in local coordinates, e.g. cell (8, 8) with UnitScale 160 gives (640, 640).
        paths[3] = (m_targetPos - Vector2.one * 4) * UnitScale;
        Vector3 m_posDev = paths[3] - paths[0];
        // Side offsets are 2 cells scaled by independent 0.2..1 factors and signed to match the
        // travel direction. From (0, 0) to (640, 640) with factors 0.5 for x and 0.75 for y,
        // paths[1] is (160, 240) and paths[2] adds 0.2 * (640, 640) to give (288, 368).
        float TempX = 2 * UnitScale;
        float TempY = TempX * UnityEngine.Random.Range(0.2f, 1f);
        TempX = TempX * UnityEngine.Random.Range(0.2f, 1f);
        if (m_posDev.x < 0) TempX *= -1;
        if (m_posDev.y < 0) TempY *= -1;
        paths[1] = paths[0] + new Vector3(TempX, TempY, 0);
        paths[2] = paths[1] + m_posDev * 0.2f;

        // The flight takes 2 s; the rotation steps, the burst shrink (time * 0.05 = 0.1 s) and the
        // later waits are all derived from it.
        float time = 2;
        // For n 1..3 a looping line effect from m_MultyItems[0] is attached to the flying item at
        // sortingOrder 101; n 3 plays the same animation as n 2 but rotated 90 degrees about Z.
        switch (n)
        {
            case 1:
                GameObject lineEffect1 = Instantiate(m_gamePlay.m_MultyItems[0], Vector2.zero, Quaternion.identity) as GameObject;
                lineEffect1.transform.parent = m_item.transform;
                lineEffect1.transform.localPosition = new Vector3(0, 0, -0.5f);
                lineEffect1.transform.localScale = Vector2.one;
                lineEffect1.GetComponent<SkeletonAnimation>().state.SetAnimation(1, "L_xunhuan", true);
                lineEffect1.GetComponent<MeshRenderer>().sortingOrder = 101;
                break;
            case 2:
                GameObject lineEffect2 = Instantiate(m_gamePlay.m_MultyItems[0], Vector2.zero, Quaternion.identity) as GameObject;
                lineEffect2.transform.parent = m_item.transform;
                lineEffect2.transform.localPosition = new Vector3(0, 0, -0.5f);
                lineEffect2.transform.localScale = Vector2.one;
                lineEffect2.GetComponent<SkeletonAnimation>().state.SetAnimation(1, "lie_xunhuan", true);
                lineEffect2.GetComponent<MeshRenderer>().sortingOrder = 101;
                break;
            case 3:
                GameObject lineEffect3 = Instantiate(m_gamePlay.m_MultyItems[0], Vector2.zero, Quaternion.Euler(0f, 0f, 90f)) as GameObject;
                lineEffect3.transform.parent = m_item.transform;
                lineEffect3.transform.localPosition = new Vector3(0, 0, -0.5f);
                lineEffect3.transform.localScale = Vector2.one;
                lineEffect3.GetComponent<SkeletonAnimation>().state.SetAnimation(1, "lie_xunhuan", true);
                lineEffect3.GetComponent<MeshRenderer>().sortingOrder = 101;
                break;
            default:
                break;
        }
        // Starts the path tween and returns at once; the waits below only pace the rotation.
        m_item.transform.DOPath(paths, time, PathType.CatmullRom, PathMode.Full3D, 10).SetEase(Ease.InSine);
        // Balances the explosionCount increment each caller makes before starting this coroutine,
        // so the count drops as the flight begins rather than when it lands.
        m_gamePlay.explosionCount--;
        // Turns the item to face each of the three path segments in turn, waiting time / 3, about
        // 0.67 s, per segment. The -90 makes the sprite's up axis follow travel: a segment
        // pointing right (atan2 0) gives -90 degrees, one pointing up gives 0. The loop ends early
        // if the item is destroyed.
        int rotateCount = paths.Length - 1;
        Vector3[] paths_R = new Vector3[rotateCount];
        if (m_item != null)
        {
            for (int i = 0; i < rotateCount; i++)
            {
                Vector3 temp = paths[i + 1] - paths[i];
                paths_R[i] = new Vector3(0, 0, ((Mathf.Atan2(temp.y, temp.x) / Mathf.PI) * 180) - 90);
                m_item.transform.DORotate(new Vector3(0, 0, paths_R[i].z), time / rotateCount);
                yield return new WaitForSeconds(time / rotateCount);
                if (m_item == null)
                {
                    yield break;
                }
            }

            // Waits one more frame before resolving the hit.
            yield return 0;

            // Boss branch, taken when the target equals the boss center. For n 1..3 a random item
            // is created at that cell, given a special type and its entry animation, and its
            // explosion runs at once; n 0 skips that. The flying item then bursts and the boss
            // loses 1 point.
            if (m_levelManager.isModBoss && m_targetPos == m_gamePlay.m_BossCenter)
            {

                switch (n)
                {
                    case 1:
                        GameObject m_item1 = Instantiate(
                                                    m_levelManager.RandomItem(),
                                                    (m_targetPos - Vector2.one * 4) * UnitScale,
                                                    Quaternion.identity) as GameObject;
                        // The new item takes the boss-center cell in ItemPool before its explosion
                        // is computed, so checkMultyExplosion finds it there.
                        ItemPool[Mathf.RoundToInt(m_targetPos.x), Mathf.RoundToInt(m_targetPos.y)] = m_item1;
                        GameObject lineEffect1 = Instantiate(m_gamePlay.m_MultyItems[0], Vector2.zero, Quaternion.identity) as GameObject;
                        lineEffect1.transform.parent = m_item1.transform;
                        lineEffect1.transform.localPosition = new Vector3(0, 0, -0.5f);
                        lineEffect1.GetComponent<SkeletonAnimation>().state.SetAnimation(0, "L_ruchang", false);
                        m_item1.GetComponent<ItemManager>().ItemType = M_ItemType.CrossMarch;
                        ArrayList m_multyExplosionList1 = MarchManager.Instance.checkMultyExplosion(
                                                        m_item1,
                                                        new Vector2(Mathf.RoundToInt(m_targetPos.x), Mathf.RoundToInt(m_targetPos.y)));
                        // Each doMultyExplosion started here is preceded by its own explosionCount
                        // increment.
                        m_gamePlay.explosionCount++;
                        m_gamePlay.doMultyExplosion(m_multyExplosionList1);
                        break;

                    case 2:

                        GameObject m_item2 = Instantiate(
                                                        m_levelManager.RandomItem(),
                                                        (m_targetPos - Vector2.one * 4) * UnitScale,
                                                        Quaternion.identity) as GameObject;
                        ItemPool[Mathf.RoundToInt(m_targetPos.x), Mathf.RoundToInt(m_targetPos.y)] = m_item2;

                        GameObject lineEffect2 = Instantiate(m_gamePlay.m_MultyItems[0], Vector2.zero, Quaternion.identity) as GameObject;
                        lineEffect2.transform.parent = m_item2.transform;
                        lineEffect2.transform.localPosition = new Vector3(0, 0, -0.5f);
                        lineEffect2.GetComponent<SkeletonAnimation>().state.SetAnimation(0, "lie_ruchang", false);
                        m_item2.GetComponent<ItemManager>().ItemType = M_ItemType.FourMarch_Column;
                        ArrayList m_multyExplosionList2 = MarchManager.Instance.checkMultyExplosion(
                                                        m_item2,
                                                        new Vector2(Mathf.RoundToInt(m_targetPos.x), Mathf.RoundToInt(m_targetPos.y)));
                        m_gamePlay.explosionCount++;
                        m_gamePlay.doMultyExplosion(m_multyExplosionList2);
                        break;
                    case 3:

                        GameObject m_item3 = Instantiate(
                                                        m_levelManager.RandomItem(),
                                                        (m_targetPos - Vector2.one * 4) * UnitScale,
                                                        Quaternion.Euler(0f, 0f, 90f)) as GameObject;
                        ItemPool[Mathf.RoundToInt(m_targetPos.x), Mathf.RoundToInt(m_targetPos.y)] = m_item3;

                        GameObject lineEffect3 = Instantiate(m_gamePlay.m_MultyItems[0], Vector2.zero, Quaternion.identity) as GameObject;
                        lineEffect3.transform.parent = m_item3.transform;
                        lineEffect3.transform.localPosition = new Vector3(0, 0, -0.5f);
                        lineEffect3.GetComponent<SkeletonAnimation>().state.SetAnimation(0, "lie_ruchang", false);
                        m_item3.GetComponent<ItemManager>().ItemType = M_ItemType.FourMarch_Row;
                        ArrayList m_multyExplosionList3 = MarchManager.Instance.checkMultyExplosion(
                                                        m_item3,
                                                        new Vector2(Mathf.RoundToInt(m_targetPos.x), Mathf.RoundToInt(m_targetPos.y)));
                        m_gamePlay.explosionCount++;
                        m_gamePlay.doMultyExplosion(m_multyExplosionList3);
                        break;
                    default:
                        break;
                }

                if (m_item != null)
                {
                    // The burst spawns at the flyer's world position, rotated 90 degrees about Z,
                    // drawn at sortingOrder 200.
                    GameObject deadEffect = PoolMaster.GetInstance().SpawnItem(PoolType.MultyExplosionEffect, m_item.transform.position, Quaternion.Euler(0f, 0f, 90f)).gameObject;
                    deadEffect.GetComponent<MeshRenderer>().sortingOrder = 200;
                    deadEffect.GetComponent<SkeletonAnimation>().state.SetAnimation(1, "BF", false);
                    LevelSounds.Instance.PlayAudio(M_Functions.M_AudioName.Boss_Hurt);
                    m_levelManager.HurtBoss(1);
                    if (m_levelManager.m_bossManager != null)
                    {
                        // Popup position is the boss cell raised by 1.5 cells plus random jitter,
                        // in local units: a boss at (4, 6) with no jitter gives (0, 3.5) * 160 =
                        // (0, 560).
                        Vector2 requierPos = (m_levelManager.m_bossPos - Vector2.one * 4 + Vector2.up * 1.5f + new Vector2(Random.Range(-0.5f, 0.5f), Random.Range(0f, 0.5f))) * UnitScale;
                        Transform loseEffgect = PoolMaster.GetInstance().SpawnItem(PoolType.BossBloodLose_Show, requierPos, Quaternion.identity);
                        loseEffgect.GetComponent<BossBloodLoseShowManager>().setBloodLose(1);
                    }
                    // The item shrinks to 0.2 and fades over 0.1 s, then is replaced by a
                    // collectible copy of its color.
                    m_item.transform.DOScale(0.2f, time * 0.05f);
                    MyDotweenAdd.FadeTo(m_item, 0.2f, time * 0.05f, Ease.Linear);
                    yield return new WaitForSeconds(time * 0.05f);
                    if (m_item != null)
                    {
                        // MorePower is power - 1 and is added only to the first copy, so with a
                        // prefab of power 1 the collected total matches the flyer: power 3 gives 1
                        // + 2.
                        int temp = m_item.GetComponent<ItemManager>().m_Power - 1;
                        CreateAndCollectItem(
                                            m_levelManager.CertainItem((int)(m_item.GetComponent<ItemManager>().m_Color) - 1),
                                            m_targetPos,
                                            1, 0f, temp);
                        Destroy(m_item);
                    }
                    // 0.66 - 0.1 - 0.05 = 0.51 s, so the burst effect is despawned about 0.61 s
                    // after it spawned.
                    yield return new WaitForSeconds(0.66f - time * 0.05f - 0.05f);
                    if (deadEffect != null)
                    {
                        PoolMaster.GetInstance().DespawnItem(deadEffect.transform);
                    }

                }

            }
            else
            {
                // The target is hit when the cell is occupied, the item is not Specail, and it is
                // either not a Dragon or a Dragon under Lock1 or Lock2. Anything else (empty cell,
                // unlocked Dragon, Specail) sends the item after a new target with the same n.
                if (ItemPool[Mathf.RoundToInt(m_targetPos.x), Mathf.RoundToInt(m_targetPos.y)] != null
                    && (ItemPool[Mathf.RoundToInt(m_targetPos.x), Mathf.RoundToInt(m_targetPos.y)].GetComponent<ItemManager>().ItemType != M_ItemType.Dragon || (m_gamePlay.FloorPool[Mathf.RoundToInt(m_targetPos.x), Mathf.RoundToInt(m_targetPos.y)].SquareState == M_SquareState.Lock2 || m_gamePlay.FloorPool[Mathf.RoundToInt(m_targetPos.x), Mathf.RoundToInt(m_targetPos.y)].SquareState == M_SquareState.Lock1))
                    && ItemPool[Mathf.RoundToInt(m_targetPos.x), Mathf.RoundToInt(m_targetPos.y)].GetComponent<ItemManager>().ItemType != M_ItemType.Specail)
                {
                    GameObject targetItem = ItemPool[Mathf.RoundToInt(m_targetPos.x), Mathf.RoundToInt(m_targetPos.y)];
                    bool isstone = false;       //Is a stone on this position
                    GameObject m_stoneCopy = null;
                    // && binds tighter than ||, so this reads (Stone not on Block1) or SantaGift
                    // or Book. Those items get a copy in m_ReLiveStones for Update to restore; the
                    // n 0 branches below remove it again, so the copy survives only for n 1..3.
                    if (targetItem.GetComponent<ItemManager>().ItemType == M_ItemType.Stone && FloorPool[Mathf.RoundToInt(m_targetPos.x), Mathf.RoundToInt(m_targetPos.y)].SquareState != M_SquareState.Block1 ||
                        targetItem.GetComponent<ItemManager>().ItemType == M_ItemType.SantaGift || targetItem.GetComponent<ItemManager>().ItemType == M_ItemType.Book)
                    {
                        isstone = true;
                        m_stoneCopy = Instantiate(targetItem, targetItem.transform.localPosition, targetItem.transform.localRotation) as GameObject;
                        m_ReLiveStones.Add(m_stoneCopy);
                    }
                    // Only Lock1 marks the item as locked here; Lock2 and Lock3 go through the
                    // unlocked paths of the cases below.
                    bool isItemLock = false;
                    if (FloorPool[Mathf.RoundToInt(m_targetPos.x), Mathf.RoundToInt(m_targetPos.y)].SquareState == M_SquareState.Lock1)//如果一种物体带锁
                    {
                        isItemLock = true;
                    }

                    M_ItemType origType = M_ItemType.Normal;

                    switch (n)
                    {
                        case 0:
                            // n 0 on a Normal item: a lock absorbs the hit; otherwise the item is
                            // removed and its cell emptied.
                            if (targetItem.GetComponent<ItemManager>().ItemType == M_ItemType.Normal)
                            {
                                if (!tryCleanLock(m_targetPos))
                                {
                                    removeItem(targetItem, m_targetPos);
                                    ItemPool[Mathf.RoundToInt(m_targetPos.x), Mathf.RoundToInt(m_targetPos.y)] = null;
                                }
                            }
                            else if (targetItem.GetComponent<ItemManager>().ItemType == M_ItemType.Stone)
                            {
                                // A direct hit does not need the copy, so it is dropped, and a
                                // one-entry checkCleanBlock applies exactly one block hit at the
                                // target.
                                if (isstone && m_stoneCopy != null && m_ReLiveStones.Contains(m_stoneCopy))
                                {
                                    m_ReLiveStones.Remove(m_stoneCopy);
                                    Destroy(m_stoneCopy);
                                }
                                ArrayList m_CheckPoses = new ArrayList();
                                ArrayList m_pair = new ArrayList();
                                m_pair.Add(m_targetPos);
                                // The second entry, the item type, goes where checkCleanBlock
                                // reads a count. Values above 6, except 13, skip the neighbour
                                // pass, so only this cell is affected.
                                m_pair.Add((int)M_ItemType.Stone);
                                m_CheckPoses.Add(m_pair);
                                checkCleanBlock(m_CheckPoses);
                            }
                            else if (targetItem.GetComponent<ItemManager>().ItemType == M_ItemType.BombBox)
                            {
                                // The one-entry checkCleanBlock reaches the BombBox handling at
                                // the end of tryCleanBlock, which clears the box and empties the
                                // cell.
                                ArrayList m_CheckPoses = new ArrayList();
                                ArrayList m_pair = new ArrayList();
                                m_pair.Add(m_targetPos);
                                m_pair.Add((int)M_ItemType.BombBox);
                                m_CheckPoses.Add(m_pair);
                                checkCleanBlock(m_CheckPoses);
                            }
                            else if (targetItem.GetComponent<ItemManager>().ItemType == M_ItemType.Book)
                            {
                                // Books are hit like stones; tryCleanBlock's Book cases remove one
                                // layer, and the last layer leaves the board.
                                if (isstone && m_stoneCopy != null && m_ReLiveStones.Contains(m_stoneCopy))
                                {
                                    m_ReLiveStones.Remove(m_stoneCopy);
                                    Destroy(m_stoneCopy);
                                }
                                ArrayList m_CheckPoses = new ArrayList();
                                ArrayList m_pair = new ArrayList();
                                m_pair.Add(m_targetPos);
                                m_pair.Add((int)M_ItemType.Book);
                                m_CheckPoses.Add(m_pair);
                                checkCleanBlock(m_CheckPoses);
                            }
                            else if (targetItem.GetComponent<ItemManager>().ItemType == M_ItemType.SantaGift)
                            {
                                // Santa gifts get one ClearBlock(0) call through tryCleanBlock's
                                // SantaGift case, and the cell keeps the gift.
                                if (isstone && m_stoneCopy != null && m_ReLiveStones.Contains(m_stoneCopy))
                                {
                                    m_ReLiveStones.Remove(m_stoneCopy);
                                    Destroy(m_stoneCopy);
                                }
                                ArrayList m_CheckPoses = new ArrayList();
                                ArrayList m_pair = new ArrayList();
                                m_pair.Add(m_targetPos);
                                m_pair.Add((int)M_ItemType.SantaGift);
                                m_CheckPoses.Add(m_pair);
                                checkCleanBlock(m_CheckPoses);
                            }
                            else if (targetItem.GetComponent<ItemManager>().ItemType == M_ItemType.Dragon)
                            {
                                // Dragons reach here only under Lock1 or Lock2, so the hit only
                                // tries to clear that lock.
                                tryCleanLock(m_targetPos);
                            }
                            else if (isItemLock)
                            {
                                // Any other item under Lock1 loses the lock and stays.
                                tryCleanLock(m_targetPos);
                            }
                            else
                            {
                                // The remaining types are specials: their own combination
                                // explosion is computed and run if it yields any entries.
                                ArrayList targetItemMultyExplosion = MarchManager.Instance.checkMultyExplosion(
                                                                        targetItem,
                                                                        new Vector2(Mathf.RoundToInt(m_targetPos.x), Mathf.RoundToInt(m_targetPos.y)));
                                if (targetItemMultyExplosion.Count > 0)
                                {
                                    m_gamePlay.explosionCount++;
                                    m_gamePlay.doMultyExplosion(targetItemMultyExplosion);
                                }
                            }
                            break;

                        // n 1..3 share one pattern: a Lock1 item is replaced by an inactive clone
                        // so the real item's type is never altered, the temporary type sets the
                        // explosion shape, a Block1 floor is set to Normal, the list is computed
                        // with the temporary type, the type is restored, and only then is the list
                        // executed.
                        case 1:
                            GameObject tempItem;

                            if (isItemLock)
                            {
                                tempItem = Instantiate(targetItem, (m_targetPos - Vector2.one * 4) * UnitScale, Quaternion.identity) as GameObject;
                                tempItem.SetActive(false);
                            }
                            else tempItem = targetItem;

                            origType = tempItem.GetComponent<ItemManager>().ItemType;
                            // ItemType changes only for the checkMultyExplosion call below and is
                            // restored before doMultyExplosion runs.
                            tempItem.GetComponent<ItemManager>().ItemType = M_ItemType.CrossMarch;
                            // A Block1 floor under the target is set to Normal outright instead of
                            // taking a block hit.
                            if (FloorPool[Mathf.RoundToInt(m_targetPos.x), Mathf.RoundToInt(m_targetPos.y)].SquareState == M_SquareState.Block1)
                            {
                                FloorPool[Mathf.RoundToInt(m_targetPos.x), Mathf.RoundToInt(m_targetPos.y)].setState(M_SquareState.Normal);
                            }
                            ArrayList targetItemMultyExplosion1 = MarchManager.Instance.checkMultyExplosion(
                                                                    tempItem,
                                                                    new Vector2(Mathf.RoundToInt(m_targetPos.x), Mathf.RoundToInt(m_targetPos.y)), new ArrayList(), false, true);
                            m_gamePlay.explosionCount++;
                            tempItem.GetComponent<ItemManager>().ItemType = origType;
                            m_gamePlay.doMultyExplosion(targetItemMultyExplosion1);
                            break;
                        // Same steps as case 1 with FourMarch_Column.
                        case 2:

                            GameObject tempItem1;

                            if (isItemLock)
                            {
                                tempItem1 = Instantiate(targetItem, (m_targetPos - Vector2.one * 4) * UnitScale, Quaternion.identity) as GameObject;
                                tempItem1.SetActive(false);
                            }
                            else tempItem1 = targetItem;
                            origType = tempItem1.GetComponent<ItemManager>().ItemType;
                            tempItem1.GetComponent<ItemManager>().ItemType = M_ItemType.FourMarch_Column;
                            if (FloorPool[Mathf.RoundToInt(m_targetPos.x), Mathf.RoundToInt(m_targetPos.y)].SquareState == M_SquareState.Block1)
                            {
                                FloorPool[Mathf.RoundToInt(m_targetPos.x), Mathf.RoundToInt(m_targetPos.y)].setState(M_SquareState.Normal);
                            }
                            ArrayList targetItemMultyExplosion2 = MarchManager.Instance.checkMultyExplosion(tempItem1, new Vector2(Mathf.RoundToInt(m_targetPos.x), Mathf.RoundToInt(m_targetPos.y)), new ArrayList(), false, true);
                            m_gamePlay.explosionCount++;
                            tempItem1.GetComponent<ItemManager>().ItemType = origType;
                            m_gamePlay.doMultyExplosion(targetItemMultyExplosion2);
                            break;
                        // Same steps as case 1 with FourMarch_Row.
                        case 3:

                            GameObject tempItem2;

                            if (isItemLock)
                            {
                                tempItem2 = Instantiate(targetItem, (m_targetPos - Vector2.one * 4) * UnitScale, Quaternion.identity) as GameObject;
                                tempItem2.SetActive(false);
                            }
                            else tempItem2 = targetItem;
                            origType = tempItem2.GetComponent<ItemManager>().ItemType;
                            tempItem2.GetComponent<ItemManager>().ItemType = M_ItemType.FourMarch_Row;
                            if (FloorPool[Mathf.RoundToInt(m_targetPos.x), Mathf.RoundToInt(m_targetPos.y)].SquareState == M_SquareState.Block1)
                            {
                                FloorPool[Mathf.RoundToInt(m_targetPos.x), Mathf.RoundToInt(m_targetPos.y)].setState(M_SquareState.Normal);
                            }
                            ArrayList targetItemMultyExplosion3 = MarchManager.Instance.checkMultyExplosion(tempItem2, new Vector2(Mathf.RoundToInt(m_targetPos.x), Mathf.RoundToInt(m_targetPos.y)), new ArrayList(), false, true);
                            m_gamePlay.explosionCount++;
                            tempItem2.GetComponent<ItemManager>().ItemType = origType;
                            m_gamePlay.doMultyExplosion(targetItemMultyExplosion3);
                            break;
                        default:
                            break;
                    }

                    // As in the boss branch, the flyer bursts at sortingOrder 200 and after 0.1 s
                    // is replaced by a collectible copy with power - 1 extra, without boss damage.
                    if (m_item != null)
                    {
                        GameObject deadEffect = PoolMaster.GetInstance().SpawnItem(PoolType.MultyExplosionEffect, m_item.transform.position, Quaternion.Euler(0f, 0f, 90f)).gameObject;
                        deadEffect.GetComponent<MeshRenderer>().sortingOrder = 200;
                        deadEffect.GetComponent<SkeletonAnimation>().state.SetAnimation(1, "BF", false);
                        m_item.transform.DOScale(0.2f, time * 0.05f);
                        MyDotweenAdd.FadeTo(m_item, 0.2f, time * 0.05f, Ease.Linear);
                        yield return new WaitForSeconds(time * 0.05f);
                        if (m_item != null)
                        {
                            int temp = m_item.GetComponent<ItemManager>().m_Power - 1;
                            CreateAndCollectItem(
                                                m_levelManager.CertainItem((int)(m_item.GetComponent<ItemManager>().m_Color) - 1),
                                                m_targetPos,
                                                1, 0f, temp);
                            Destroy(m_item);
                        }
                    }
                }
                else
                {
                    // With no target left the item is destroyed; otherwise explosionCount is
                    // raised again and a new flight starts from the current position with the same
                    // n. This coroutine still goes on to the state check below.
                    Vector2 squareMarchTarget = MarchManager.Instance.FindSquareMarchTarget(0);
                    if (squareMarchTarget == Vector2.one * 10000)
                    {
                        Destroy(m_item);
                    }
                    else
                    {
                        m_gamePlay.explosionCount++;
                        StartCoroutine(squareMarchEffect(m_item, squareMarchTarget, n));
                    }
                }
            }
            // Stops the flight sound started at the beginning.
            LevelSounds.Instance.StopTagAudio(tag);
            M_GameState state = m_gamePlay.m_gameState;
            // Moves the game to waitToCreateNew when nothing else is pending: in playing or
            // waitToPlay, in waitToCheck or checkAndChange only when checkMatch(false) finds no
            // match, and in justWait only when m_wholeMarch is empty. Other states are left as
            // they are.
            if (state == M_GameState.playing || state == M_GameState.waitToPlay ||
                (state == M_GameState.waitToCheck && !MarchManager.Instance.checkMatch(false)) ||
                (state == M_GameState.checkAndChange && !MarchManager.Instance.checkMatch(false)) ||
                (state == M_GameState.justWait && m_gamePlay.m_wholeMarch.Count < 1))
            {
                // isSquareMarchCheck is set only on this path; Converge's matching check leaves it
                // alone.
                m_gamePlay.isSquareMarchCheck = true;
                m_gamePlay.isCheckedPlaying = false;
                m_gamePlay.m_gameState = M_GameState.waitToCreateNew;
            }
        }
    }

    /// <summary>
    /// Alternative death animation that instantiates m_ItemDeadEffect or m_IceBreak instead of
    /// using the pools and times everything with Common_Expand.delayCall. After a random 0..0.1 s
    /// delay it applies the same bless and collection rules as removeItem; the item is destroyed
    /// flyUpTime * 0.2 later (0.243..0.363 s times 0.2, so 0.049 to 0.073 s) and the effect 0.5 s
    /// after that.
    /// </summary>
    private void makeDeadEffect(GameObject m_item, Vector2 m_pos, int towards, bool isMultyExplosion)
    {
        m_item.GetComponent<ItemManager>().waitFlying(true);
        float temp = UnityEngine.Random.Range(0.9f, 1.1f);
        float flyUpTime = 0.3f * temp * temp;
        int index = 1;
        if (UnityEngine.Random.Range(0.5f, 1.5f) > 1)
        {
            index = -1;

        }

        Transform m_ItemTransform = m_item.transform;
        Vector3 temp2 = m_ItemTransform.localPosition;
        temp2.z -= 20;
        m_ItemTransform.localPosition = temp2;
        m_ItemTransform.localScale = Vector3.one;
        Common_Expand.delayCall(this, () =>
        {
            if (m_item != null)
            {
                M_ItemColor m_color = m_item.GetComponent<ItemManager>().m_Color;
                if (m_color == m_levelManager.m_CollegeCollection && !m_gamePlay.isHarvest)
                {
                    CollectBlessItem(m_item.GetComponent<ItemManager>().m_Power);
                }
                if (towards != 0 && m_levelManager.isMod_Collect &&
                    ((m_color == m_levelManager.m_Collections[0] && !m_levelManager.isCollection1Full)
                    || (m_color == m_levelManager.m_Collections[1] && !m_levelManager.isCollection2Full)
                    || (m_color == m_levelManager.m_Collections[2] && !m_levelManager.isCollection3Full)))
                {
                    int collectIndex = m_levelManager.checkCollectionColor(m_color);
                    if (collectIndex > 0)
                    {
                        CollectItem(m_item, m_pos, 0f, towards, collectIndex);
                    }
                }
                else//Default dead
                {
                    MyDotweenAdd.FadeTo(m_item, 0, 0.01f, Ease.Linear);
                    Quaternion m_Quaternion = Quaternion.Euler(0f, 180 * (M_Functions.RandomInt(2)), 0f);
                    GameObject m_DeaDEffect = null;
                    M_ItemColor index1 = m_item.GetComponent<ItemManager>().m_Color;
                    if (index1 == M_ItemColor.Color_specail_Scoreched)
                    {
                        m_DeaDEffect = Instantiate(m_IceBreak, ((m_pos - (Vector2.one * 4)) * UnitScale), m_Quaternion) as GameObject;
                    }
                    else
                    {
                        m_DeaDEffect = Instantiate(m_ItemDeadEffect, ((m_pos - (Vector2.one * 4)) * UnitScale), m_Quaternion) as GameObject;
                    }

                    string NameIndex = string.Empty;
                    string aniIndex = string.Empty;

                    if ((M_Functions.RandomInt(2) == 0))
                    {
                        aniIndex = "2";
                    }

                    // Same name mapping as in removeItem, with each case setting its animation on
                    // track 1 as soon as it is matched.
                    switch (index1)
                    {
                        case M_ItemColor.Color_B:
                            NameIndex = "siwang_lan" + aniIndex;
                            m_DeaDEffect.GetComponent<SkeletonAnimation>().state.SetAnimation(1, NameIndex, false);
                            break;
                        case M_ItemColor.Color_G:
                            NameIndex = "siwang_lv" + aniIndex;
                            m_DeaDEffect.GetComponent<SkeletonAnimation>().state.SetAnimation(1, NameIndex, false);
                            break;
                        case M_ItemColor.Color_O:
                            NameIndex = "siwang_cheng" + aniIndex;
                            m_DeaDEffect.GetComponent<SkeletonAnimation>().state.SetAnimation(1, NameIndex, false);
                            break;
                        case M_ItemColor.Color_R:
                            NameIndex = "siwang_hong" + aniIndex;
                            m_DeaDEffect.GetComponent<SkeletonAnimation>().state.SetAnimation(1, NameIndex, false);
                            break;
                        case M_ItemColor.Color_V:
                            NameIndex = "siwang_zi" + aniIndex;
                            m_DeaDEffect.GetComponent<SkeletonAnimation>().state.SetAnimation(1, NameIndex, false);
                            break;
                        case M_ItemColor.Color_Y:
                            NameIndex = "siwang_huang" + aniIndex;
                            m_DeaDEffect.GetComponent<SkeletonAnimation>().state.SetAnimation(1, NameIndex, false);
                            break;
                        case M_ItemColor.Color_Bless:
                            NameIndex = "siwang_huang" + aniIndex;
                            m_DeaDEffect.GetComponent<SkeletonAnimation>().state.SetAnimation(1, NameIndex, false);
                            break;
                        case M_ItemColor.Color_specail_Scoreched:
                            NameIndex = "siwang_bing1";
                            m_DeaDEffect.GetComponent<SkeletonAnimation>().state.SetAnimation(1, NameIndex, false);
                            break;
                        default:

                            break;
                    }
                    Common_Expand.delayCall(this, () =>
                    {

                        if (m_item != null)
                        {
                            Destroy(m_item);
                        }
                        Common_Expand.delayCall(this, () =>
                        {
                            if (m_DeaDEffect != null)
                            {
                                Destroy(m_DeaDEffect);
                            }
                        }, 0.5f);
                    }, flyUpTime * 0.2f);


                }
            }
        }, UnityEngine.Random.Range(0f, 0.1f));

    }

    /// <summary>
    /// Spawns a pooled death effect at (0, 2000) and plays every death animation name on it, one
    /// per track from 1 to 12: the six plain names, then siwang_huang2 and the five others with the
    /// "2" suffix, each 0.0001 s after the previous, and finally destroys the object.
    /// </summary>
    private void initDeadEffect()
    {
        GameObject m_DeaDEffect = PoolMaster.GetInstance().SpawnItem(PoolType.ItemDeadEffect, Vector2.up * 2000, Quaternion.identity).gameObject;
        string NameIndex = string.Empty;
        string m_animationName = "siwang_lan" + NameIndex;
        // index is shared by all nested closures, so each post-increment moves the next call onto
        // a fresh track.
        int index = 1;
        m_DeaDEffect.GetComponent<SkeletonAnimation>().state.SetAnimation(index++, m_animationName, false);
        Common_Expand.delayCall(this, () =>
        {
            m_animationName = "siwang_lv" + NameIndex;
            m_DeaDEffect.GetComponent<SkeletonAnimation>().state.SetAnimation(index++, m_animationName, false);
            Common_Expand.delayCall(this, () =>
            {
                m_animationName = "siwang_cheng" + NameIndex;
                m_DeaDEffect.GetComponent<SkeletonAnimation>().state.SetAnimation(index++, m_animationName, false);
                Common_Expand.delayCall(this, () =>
                {
                    m_animationName = "siwang_hong" + NameIndex;
                    m_DeaDEffect.GetComponent<SkeletonAnimation>().state.SetAnimation(index++, m_animationName, false);
                    Common_Expand.delayCall(this, () =>
                    {
                        m_animationName = "siwang_zi" + NameIndex;
                        m_DeaDEffect.GetComponent<SkeletonAnimation>().state.SetAnimation(index++, m_animationName, false);
                        Common_Expand.delayCall(this, () =>
                        {
                            m_animationName = "siwang_huang" + NameIndex;
                            m_DeaDEffect.GetComponent<SkeletonAnimation>().state.SetAnimation(index++, m_animationName, false);
                            Common_Expand.delayCall(this, () =>
                            {
                                // Setting NameIndex here also changes it for every later closure,
                                // since they all capture the same local.
                                NameIndex = "2";
                                m_animationName = "siwang_huang" + NameIndex;
                                m_DeaDEffect.GetComponent<SkeletonAnimation>().state.SetAnimation(index++, m_animationName, false);
                                Common_Expand.delayCall(this, () =>
                                {
                                    m_animationName = "siwang_lan" + NameIndex;
                                    m_DeaDEffect.GetComponent<SkeletonAnimation>().state.SetAnimation(index++, m_animationName, false);
                                    Common_Expand.delayCall(this, () =>
                                    {
                                        m_animationName = "siwang_lv" + NameIndex;
                                        m_DeaDEffect.GetComponent<SkeletonAnimation>().state.SetAnimation(index++, m_animationName, false);
                                        Common_Expand.delayCall(this, () =>
                                        {
                                            m_animationName = "siwang_cheng" + NameIndex;
                                            m_DeaDEffect.GetComponent<SkeletonAnimation>().state.SetAnimation(index++, m_animationName, false);
                                            Common_Expand.delayCall(this, () =>
                                            {
                                                m_animationName = "siwang_hong" + NameIndex;
                                                m_DeaDEffect.GetComponent<SkeletonAnimation>().state.SetAnimation(index++, m_animationName, false);
                                                Common_Expand.delayCall(this, () =>
                                                {
                                                    m_animationName = "siwang_zi" + NameIndex;
                                                    m_DeaDEffect.GetComponent<SkeletonAnimation>().state.SetAnimation(index++, m_animationName, false);
                                                    Common_Expand.delayCall(this, () =>
                                                        {
                                                            Destroy(m_DeaDEffect);
                                                        }, 0.0001f);
                                                }, 0.0001f);
                                            }, 0.0001f);
                                        }, 0.0001f);
                                    }, 0.0001f);
                                }, 0.0001f);
                            }, 0.0001f);
                        }, 0.0001f);
                    }, 0.0001f);
                }, 0.0001f);
            }, 0.0001f);

        }, 0.0001f);
    }


    //尝试获得收集
    public void tryCollectItem(GameObject m_item, Vector2 m_pos, float waitTime, int towards)
    {

        // Sends an item to its counters without destroying it here: in collect mode a matching
        // slot makes it fly with CollectItem after waitTime, and a bless-colored item adds its
        // power to the bless counter unless a harvest is running. Both can apply to one item; if
        // neither applies the item is left to the caller. The counter-full flags are not
        // consulted.
        float temp = UnityEngine.Random.Range(0.9f, 1.1f);
        float flyUpTime = 0.3f * temp * temp;
        M_ItemColor m_color = m_item.GetComponent<ItemManager>().m_Color;
        if (m_levelManager.isMod_Collect)
        {
            int index = m_levelManager.checkCollectionColor(m_color);
            if (index > 0)
            {
                CollectItem(m_item, m_pos, waitTime, towards, index);
            }
        }
        if (m_item.GetComponent<ItemManager>().m_Color == m_levelManager.m_CollegeCollection && !m_gamePlay.isHarvest)
        {
            CollectBlessItem(m_item.GetComponent<ItemManager>().m_Power);
        }
    }

    /// <summary>
    /// 生成随机物品并收集起来 默认等待时间和道具力量同此道具
    /// </summary>
    /// <param name="m_itemPref">源道具</param>
    /// <param name="m_pos">源位置</param>
    /// <param name="Count">收集数量</param>
    /// <param name="waitTime">等待时间</param>
    /// <param name="MorePower">第一个道具额外增加的力量</param>
    public void CreateAndCollectItem(GameObject m_itemPref, Vector2 m_pos, int Count, float waitTime, int MorePower)
    {
        // Spawns Count copies of a prefab at the cell and flies them to its collection slot, but
        // only while that slot's CollectRate is below 1. Bless-colored prefabs are counted too:
        // copies are created only to read their power and are destroyed at once. Example: Count 3,
        // MorePower 2 and prefab power 1 give powers 3, 1, 1, a total of 5.
        M_ItemColor m_color = m_itemPref.GetComponent<ItemManager>().m_Color;
        int index = m_levelManager.checkCollectionColor(m_color);
        if (index > 0 && m_levelManager.m_UIHeadManager.CollectRate(index) < 1)
        {
            // Side chosen as in removeItem: columns above 4 give -1.
            int towards = 1;
            if (m_pos.x > 4)
            {
                towards = -1;
            }
            for (int i = 0; i < Count; i++)
            {
                GameObject tempItem = Instantiate(m_itemPref, (m_pos - Vector2.one * 4) * UnitScale, Quaternion.identity) as GameObject;
                if (i == 0 && MorePower > 0)
                {
                    tempItem.GetComponent<ItemManager>().m_Power += MorePower;
                }
                // Each copy's wait is jittered by 0.9..1.3, so with waitTime 0 all of them start
                // together.
                CollectItem(tempItem, m_pos, waitTime * Random.Range(0.9f, 1.3f), towards, index);
            }
        }
        if (m_itemPref.GetComponent<ItemManager>().m_Color == m_levelManager.m_CollegeCollection)
        {
            for (int i = 0; i < Count; i++)
            {
                GameObject tempItem = Instantiate(m_itemPref, (m_pos - Vector2.one * 4) * UnitScale, Quaternion.identity) as GameObject;
                if (i == 0 && MorePower > 0)
                {
                    tempItem.GetComponent<ItemManager>().m_Power += MorePower;
                }
                CollectBlessItem(tempItem.GetComponent<ItemManager>().m_Power);
                Destroy(tempItem);
            }
        }

    }
    //进行收集
    private void CollectItem(GameObject m_item, Vector2 m_pos, float waitTime, int toward, int index)
    {
        // Marks the item as flying, then starts doCollectItem after waitTime seconds, or
        // immediately when waitTime is 0 or negative.
        m_item.GetComponent<ItemManager>().waitFlying(true);
        if (waitTime > 0)
        {
            Common_Expand.delayCall(this, () =>
            {
                doCollectItem(m_item, m_pos, waitTime, toward, index);
            }, waitTime);
        }
        else
        {
            doCollectItem(m_item, m_pos, waitTime, toward, index);
        }

    }
    /// <summary>
    /// Do the Actually collection process
    /// </summary>
    private void doCollectItem(GameObject m_item, Vector2 m_pos, float waitTime, int toward, int index)
    {
        //计算飞行时间
        float time = 0.6f + 0.4f * (1 - m_pos.y / 9);
        // The base time above is 0.6 + 0.4 * (1 - row / 9): row 0 takes 1.0 s and row 8 about 0.64
        // s. This line scales it by 1.2 and a 0.8..1.2 factor, so row 0 ends up between 0.96 and
        // 1.44 s.
        time *= 1.2f * UnityEngine.Random.Range(0.8f, 1.2f);
        // The flying item's renderer gets 150..249 added to sortingOrder (integer Random.Range
        // excludes 250). Books use their child MeshRenderer; other items prefer a SpriteRenderer
        // and fall back to a MeshRenderer.
        if (m_item.GetComponent<ItemManager>().ItemType == M_ItemType.Book)
        {
            MeshRenderer mr = m_item.transform.GetComponentInChildren<MeshRenderer>();
            mr.sortingOrder += Random.Range(150, 250);
        }
        else if (m_item.transform.GetComponentInChildren<SpriteRenderer>() != null)
        {
            SpriteRenderer mr = m_item.transform.GetComponentInChildren<SpriteRenderer>();
            mr.sortingOrder += Random.Range(150, 250);
        }
        else
        {
            MeshRenderer mr = m_item.transform.GetComponentInChildren<MeshRenderer>();
            mr.sortingOrder += Random.Range(150, 250);
        }
        // Items with power above 1 carry a corner badge, raised to 400 and its text to 401 so the
        // number stays visible during the flight.
        if (m_item.GetComponent<ItemManager>().m_Power > 1)
        {
            Transform CornerFront = m_item.transform.FindChild("Item").FindChild("Corner(Clone)");
            if (CornerFront != null)
            {
                CornerFront.GetComponent<SpriteRenderer>().sortingOrder = 400;
                CornerFront.FindChild("CornerText").GetComponent<MeshRenderer>().sortingOrder = 401;
            }
        }

        float timer = 0;
        // After a further 0..0.1 s delay the three-point path is built from the item's world
        // position.
        DOTween.To(() => timer, x => timer = x, 1, Random.Range(0f, 0.1f)).OnComplete(() =>
        {
            Vector3[] paths = new Vector3[3];
            paths[0] = m_item.transform.position;
            // Slot 1..3 selects the destination; any other index leaves paths[2] at Vector3.zero.
            if (index == 1)
            {
                paths[2] = m_levelManager.m_CollectionPos1;
            }
            else if (index == 2)
            {
                paths[2] = m_levelManager.m_CollectionPos2;
            }
            else if (index == 3)
            {
                paths[2] = m_levelManager.m_CollectionPos3;
            }

            // towards1 is -1 or 1 when RandomInt(2) yields 0 or 1, and sets the spin direction of
            // the punch rotation.
            int towards1 = M_Functions.RandomInt(2) * 2 - 1;
            // The middle point dips 160 below the start, and its x is a weighted mean that stays
            // nearer the start the further up the target is. Start (0, 0) and target (400, 800):
            // pointRatio = 800 / 160 + 1 = 6 and x = (0 * 6 + 400) / 7 ≈ 57, so paths[1] is (57,
            // -160).
            float pointRatio = (paths[2].y - paths[0].y) / 160.0f + 1;
            paths[1] = new Vector2((paths[0].x * pointRatio + paths[2].x) / (1 + pointRatio), paths[0].y - 160f);
            // Curve chosen by row as described at m_CocllectCurves: row 0 uses entry 8, row 8
            // entry 0.
            int curveIndex = 8 - Mathf.RoundToInt(m_pos.y);
            curveIndex = Mathf.Max(curveIndex, 0);
            curveIndex = Mathf.Min(curveIndex, 8);
            m_item.transform.DOPath(paths, time, PathType.CatmullRom, PathMode.Full3D, 10).SetEase(m_CocllectCurves[curveIndex]);
            // A punch rotation of RandomInt(56) + 10 degrees and a 0.3 punch scale run alongside
            // the path.
            m_item.transform.DOPunchRotation(new Vector3(0, 0, (M_Functions.RandomInt(56) + 10) * towards1), time, 1, 1f);
            m_item.transform.DOPunchScale(Vector3.one * 0.3f, time * 1.5f, 1, 1f);
            timer = 0;
            // Four chained timers of 0.4, 0.3, 0.25 and 0.05 times the flight time add up to
            // exactly the path duration, so the counter is credited when the item arrives. They
            // reuse the one captured timer variable, reset before each stage.
            DOTween.To(() => timer, x => timer = x, 1, time * 0.4f).OnComplete(() =>
            {
                timer = 0;
                DOTween.To(() => timer, x => timer = x, 1, time * 0.3f).OnComplete(() =>
                {
                    timer = 0;
                    DOTween.To(() => timer, x => timer = x, 1, time * 0.25f).OnComplete(() =>
                    {
                        if (m_item != null)
                        {
                            timer = 0;
                            DOTween.To(() => timer, x => timer = x, 1, time * 0.05f).OnComplete(() =>
                            {
                                if (m_item != null)
                                {
                                    // Arrival adds the item's power to slot index, sets
                                    // gameoverWaitTime to 0.3, removes the item from
                                    // M_GamePlay.flyItems if it is listed, and destroys it.
                                    m_levelManager.AddCollection(index, m_item.GetComponent<ItemManager>().m_Power);
                                    m_gamePlay.gameoverWaitTime = 0.3f;
                                    if (M_GamePlay.Instance.flyItems.Contains(m_item))
                                    {
                                        M_GamePlay.Instance.flyItems.Remove(m_item);
                                    }
                                    Destroy(m_item);
                                }
                            });
                        }
                    });
                });
            });

        });
    }

    private void CollectBlessItem(int Power)
    {
        m_levelManager.CollectBless(Power);
    }

    //光系动物之Bless动画
    public void BlessItem(int n)
    {
        // Picks up to n distinct cells with FindSquareMarchTarget(0, true) and blesses each after
        // a growing random delay. A repeated cell is not counted (i-- asks again); the sentinel
        // (10000, 10000) stops the search early, so fewer than n cells may be blessed.
        // isChangeBless is set before any of this.
        m_gamePlay.isChangeBless = true;
        ArrayList m_AllChangedPos = new ArrayList();
        for (int i = 0; i < n; i++)
        {
            Vector2 temp = MarchManager.Instance.FindSquareMarchTarget(0, true);
            if (temp == Vector2.one * 10000)
            {
                break;
            }
            else
            {
                if (!m_AllChangedPos.Contains(temp))
                {
                    m_AllChangedPos.Add(temp);
                }
                else
                {
                    i--;
                }
            }
        }
        float Waittime = 0;
        for (int i = 0; i < m_AllChangedPos.Count; i++)
        {
            // Delays accumulate, so three cells might fire at 0.1, 0.25 and 0.3 s. pos is declared
            // inside the loop, so each closure keeps its own cell.
            Waittime += UnityEngine.Random.Range(0f, 0.2f);
            Vector2 pos = (Vector2)m_AllChangedPos[i];
            Common_Expand.delayCall(this, () =>
                {
                    Bless(pos);
                }, Waittime);
        }
    }
    /// <summary>
    /// Raises the power of the item at m_pos by 2, 3 or 4 (integer Random.Range excludes 5). A
    /// power-1 item gets a new corner badge through CornerManager.setCorner; others call
    /// tryChangePower. The item then replays its fall-in bounce with no delay, and two effects
    /// play: the bless animation at its world position and JN_lv at the cell's local position.
    /// </summary>
    private void Bless(Vector2 m_pos)
    {
        GameObject m_item = ItemPool[Mathf.RoundToInt(m_pos.x), Mathf.RoundToInt(m_pos.y)];
        GameObject m_GreenMulty = PoolMaster.GetInstance().SpawnItem(PoolType.MultyExplosionEffect, m_item.transform.position, Quaternion.identity).gameObject;
        m_GreenMulty.GetComponent<MultyExPlosionEffect>().setAnimation(new M_Functions.AniamtionAction().bless);
        int changeCount = Random.Range(2, 5);
        if (m_item.GetComponent<ItemManager>().m_Power == 1)
        {
            GameObject tempItem = Instantiate(m_Corner, Vector2.zero, Quaternion.identity) as GameObject;
            tempItem.GetComponent<CornerManager>().setCorner(m_item, changeCount);
        }
        else
        {
            m_item.GetComponent<ItemManager>().tryChangePower(changeCount);
        }
        Instance.entrance(m_item, m_pos, 0f);
        GameObject m_GreenMulty1 = PoolMaster.GetInstance().SpawnItem(PoolType.MultyExplosionEffect, (m_pos - Vector2.one * 4) * UnitScale, Quaternion.identity).gameObject;
        m_GreenMulty1.GetComponent<MultyExPlosionEffect>().setAnimation("JN_lv");
    }
    //光系动物之Grow()动画
    public void Grow(Vector2 m_pos)
    {
        // Same steps as Bless with a fixed increase of 1 and only the first effect.
        GameObject m_item = ItemPool[Mathf.RoundToInt(m_pos.x), Mathf.RoundToInt(m_pos.y)];
        GameObject m_GreenMulty = PoolMaster.GetInstance().SpawnItem(PoolType.MultyExplosionEffect, m_item.transform.position, Quaternion.identity).gameObject;
        m_GreenMulty.GetComponent<MultyExPlosionEffect>().setAnimation(new M_Functions.AniamtionAction().bless);
        int changeCount = 1;
        if (m_item.GetComponent<ItemManager>().m_Power == 1)
        {
            GameObject tempItem = Instantiate(m_Corner, Vector2.zero, Quaternion.identity) as GameObject;
            tempItem.GetComponent<CornerManager>().setCorner(m_item, changeCount);
        }
        else
        {
            m_item.GetComponent<ItemManager>().tryChangePower(changeCount);
        }
        Instance.entrance(m_item, m_pos, 0f);
    }
    public void MagicGrassAddPower(GameObject m_item)
    {
        // Power +1 with no effect or bounce: a power-1 item gets a corner badge, any other changes
        // its power directly.
        int power = m_item.GetComponent<ItemManager>().m_Power;
        if (power == 1)
        {
            GameObject tempItem = Instantiate(m_Corner, Vector2.zero, Quaternion.identity) as GameObject;
            tempItem.GetComponent<CornerManager>().setCorner(m_item, 1);
        }
        else
        {
            m_item.GetComponent<ItemManager>().tryChangePower(1);
        }
    }

    //尝试破除冰层
    public void checkSquare(Vector2 m_pos)
    {
        // Ordinary hits never clear ScorchedPlace.
        checkSquare(m_pos, false);
    }
    /// <summary>
    /// One hit on a floor square: Frozen4 becomes Frozen3, Frozen3 becomes Frozen2, Frozen2 becomes
    /// Frozen1, and Frozen1 becomes Normal and lets LevelManager try to collect gold keys.
    /// ScorchedPlace becomes Normal only when isScorched is true. Other states are untouched and
    /// spawn nothing.
    /// </summary>
    public void checkSquare(Vector2 m_pos, bool isScorched)
    {
        SquareManager m_SquareManager = FloorPool[Mathf.RoundToInt(m_pos.x), Mathf.RoundToInt(m_pos.y)];
        // Each hit spawns a pooled IceBreak effect, mirrored when RandomInt(2) gives 1, played at
        // 1.5x speed together with the CleanIce sound.
        Quaternion m_Quaternion = Quaternion.Euler(0f, 180 * (M_Functions.RandomInt(2)), 0f);
        GameObject m_IceBreakEffect = null;
        if (m_SquareManager.SquareState == M_SquareState.Frozen2)
        {
            m_IceBreakEffect = PoolMaster.GetInstance().SpawnItem(PoolType.IceBreak, ((m_pos - (Vector2.one * 4)) * UnitScale), m_Quaternion).gameObject;
            m_IceBreakEffect.GetComponent<SkeletonAnimation>().state.SetAnimation(1, "siwang_bing2", false);
            m_IceBreakEffect.GetComponent<SkeletonAnimation>().state.TimeScale = 1.5f;
            m_SquareManager.setState(M_SquareState.Frozen1);
            LevelSounds.Instance.PlayAudio(M_Functions.M_AudioName.CleanIce);
        }
        else if (m_SquareManager.SquareState == M_SquareState.Frozen1)
        {
            m_IceBreakEffect = PoolMaster.GetInstance().SpawnItem(PoolType.IceBreak, ((m_pos - (Vector2.one * 4)) * UnitScale), m_Quaternion).gameObject;
            m_IceBreakEffect.GetComponent<SkeletonAnimation>().state.SetAnimation(1, "siwang_bing1", false);
            m_IceBreakEffect.GetComponent<SkeletonAnimation>().state.TimeScale = 1.5f;
            m_SquareManager.setState(M_SquareState.Normal);
            m_levelManager.tryCollectGoldKeys();
            LevelSounds.Instance.PlayAudio(M_Functions.M_AudioName.CleanIce);
        }
        else if (m_SquareManager.SquareState == M_SquareState.Frozen3)
        {
            m_IceBreakEffect = PoolMaster.GetInstance().SpawnItem(PoolType.IceBreak, ((m_pos - (Vector2.one * 4)) * UnitScale), m_Quaternion).gameObject;
            m_IceBreakEffect.GetComponent<SkeletonAnimation>().state.SetAnimation(1, "siwang_bing2", false);
            m_IceBreakEffect.GetComponent<SkeletonAnimation>().state.TimeScale = 1.5f;
            m_SquareManager.setState(M_SquareState.Frozen2);
            LevelSounds.Instance.PlayAudio(M_Functions.M_AudioName.CleanIce);
        }
        else if (m_SquareManager.SquareState == M_SquareState.Frozen4)
        {
            m_IceBreakEffect = PoolMaster.GetInstance().SpawnItem(PoolType.IceBreak, ((m_pos - (Vector2.one * 4)) * UnitScale), m_Quaternion).gameObject;
            m_IceBreakEffect.GetComponent<SkeletonAnimation>().state.SetAnimation(1, "siwang_bing2", false);
            m_IceBreakEffect.GetComponent<SkeletonAnimation>().state.TimeScale = 1.5f;
            m_SquareManager.setState(M_SquareState.Frozen3);
            LevelSounds.Instance.PlayAudio(M_Functions.M_AudioName.CleanIce);
        }
        else if (isScorched && m_SquareManager.SquareState == M_SquareState.ScorchedPlace)
        {
            m_IceBreakEffect = PoolMaster.GetInstance().SpawnItem(PoolType.IceBreak, ((m_pos - (Vector2.one * 4)) * UnitScale), m_Quaternion).gameObject;
            m_IceBreakEffect.GetComponent<SkeletonAnimation>().state.SetAnimation(1, "siwang_bing1", false);
            m_IceBreakEffect.GetComponent<SkeletonAnimation>().state.TimeScale = 1.5f;
            m_SquareManager.setState(M_SquareState.Normal);
            LevelSounds.Instance.PlayAudio(M_Functions.M_AudioName.CleanIce);
        }
        // The effect is despawned after 0.6 s if it is still active at that point.
        if (m_IceBreakEffect != null && m_IceBreakEffect.activeInHierarchy)
        {
            Common_Expand.delayCall(this, () =>
            {
                if (m_IceBreakEffect != null && m_IceBreakEffect.activeInHierarchy)
                {
                    PoolMaster.GetInstance().DespawnItem(m_IceBreakEffect.transform);
                }
            }, 0.6f);
        }
    }
    /// <summary>
    /// March Hurt boss
    /// </summary>
    public void checkHurtBoss(ArrayList m_CheckPoses, bool isFiveMarch = false)
    {
        // Damages the boss from [cell, item type, count] entries. Only entries on a boss-hurt
        // square or BossBlock floor, not in m_CleanedLocks, and not a stone, book or gift can
        // trigger damage. For a five-match each such entry with count of at least 1 hurts the boss
        // by its count at once, with its own popup; otherwise the first such entry just arms the
        // second pass.
        isHurt = false;
        int n = 0;
        for (int i = 0; i < m_CheckPoses.Count; i++)
        {
            Vector2 m_pos = (Vector2)((ArrayList)m_CheckPoses[i])[0];
            SquareManager m_squareManager = FloorPool[Mathf.RoundToInt(m_pos.x), Mathf.RoundToInt(m_pos.y)];
            if (m_squareManager.isBossHurtPosition || m_squareManager.SquareState == M_SquareState.BossBlock)
            {
                if (!m_CleanedLocks.Contains(m_pos)
                   && ((M_ItemType)((ArrayList)m_CheckPoses[i])[1]) != M_ItemType.Stone
                   && ((M_ItemType)((ArrayList)m_CheckPoses[i])[1]) != M_ItemType.Book
                    && ((M_ItemType)((ArrayList)m_CheckPoses[i])[1]) != M_ItemType.SantaGift)
                {

                    if (!isFiveMarch)
                    {
                        isHurt = true;
                        break;
                    }
                    else
                    {
                        // Five-match entries need a third element holding the count; a value below
                        // 1 is skipped.
                        n = (int)(((ArrayList)m_CheckPoses[i])[2]);
                        if (n < 1)
                        {
                            continue;
                        }
                        LevelSounds.Instance.PlayAudio(M_Functions.M_AudioName.Boss_Hurt);
                        m_levelManager.HurtBoss(n);
                        Vector2 requierPos = (m_levelManager.m_bossPos - Vector2.one * 4 + Vector2.up * 1.5f + new Vector2(Random.Range(-0.5f, 0.5f), Random.Range(0f, 0.5f))) * UnitScale;
                        Transform LoseBlood = PoolMaster.GetInstance().SpawnItem(PoolType.BossBloodLose_Show, requierPos, Quaternion.identity);
                        LoseBlood.GetComponent<BossBloodLoseShowManager>().setBloodLose(n);

                    }
                }
            }
        }
        // Five-match damage is already applied, and without a trigger there is nothing to add.
        if (!isHurt || isFiveMarch)
        {
            return;
        }
        n = 0;
        // The second pass sums counts over every entry, not only those on boss squares: entries on
        // freshly cleaned locks are removed from m_CleanedLocks and skipped, as are stones, books
        // and gifts. Counts 1, 2 and 1 with one entry on a boss square give HurtBoss(4).
        for (int i = 0; i < m_CheckPoses.Count; i++)
        {
            Vector2 m_pos = (Vector2)((ArrayList)m_CheckPoses[i])[0];
            SquareManager m_squareManager = FloorPool[Mathf.RoundToInt(m_pos.x), Mathf.RoundToInt(m_pos.y)];
            if (m_CleanedLocks.Contains(m_pos))
            {
                m_CleanedLocks.Remove(m_pos);
            }
            else if (((M_ItemType)((ArrayList)m_CheckPoses[i])[1]) != M_ItemType.Stone
                && ((M_ItemType)((ArrayList)m_CheckPoses[i])[1]) != M_ItemType.Book
                 && ((M_ItemType)((ArrayList)m_CheckPoses[i])[1]) != M_ItemType.SantaGift)
            {

                n += ((int)(((ArrayList)m_CheckPoses[i])[2]));

            }
        }
        // Damage and its popup apply only when the sum is positive and a boss manager exists.
        if (n > 0 && m_levelManager.m_bossManager != null)
        {
            LevelSounds.Instance.PlayAudio(M_Functions.M_AudioName.Boss_Hurt);
            m_levelManager.HurtBoss(n);
            Vector2 requierPos = (m_levelManager.m_bossPos - Vector2.one * 4 + Vector2.up * 1.5f + new Vector2(Random.Range(-0.5f, 0.5f), Random.Range(0f, 0.5f))) * UnitScale;
            Transform LoseBlood = PoolMaster.GetInstance().SpawnItem(PoolType.BossBloodLose_Show, requierPos, Quaternion.identity);
            LoseBlood.GetComponent<BossBloodLoseShowManager>().setBloodLose(n);
        }

    }

    public void CheckMarchBless(ArrayList m_CheckPoses)
    {
        // Power-boost pass shaped like checkCleanBlock: each entry's cell, and for counts up to 6
        // on cells without a freshly cleaned lock also its four neighbours, gives +1 power to
        // Normal items. The shared list keeps a cell from being boosted twice in one call. Unlike
        // checkCleanBlock, a count of 13 gets no neighbour pass.
        ArrayList m_addedCheckStartPoses = new ArrayList();
        for (int i = 0; i < m_CheckPoses.Count; i++)
        {
            ArrayList temp = (ArrayList)m_CheckPoses[i];
            Vector2 m_pos = (Vector2)temp[0];
            int count = (int)((ArrayList)m_CheckPoses[i])[1];
            int m_pos_x = Mathf.RoundToInt(m_pos.x);
            int m_pos_y = Mathf.RoundToInt(m_pos.y);
            DoMarchBless(m_pos, m_addedCheckStartPoses);
            if ((count > 6) || m_CleanedLocks.Contains(m_pos))
            {
                if (!m_levelManager.isModBoss)
                {
                    m_CleanedLocks.Remove(m_pos);
                }
            }
            else
            {
                Vector2 fPos = new Vector2(m_pos_x - 1, m_pos_y);
                Vector2 bPos = new Vector2(m_pos_x + 1, m_pos_y);
                Vector2 tPos = new Vector2(m_pos_x, m_pos_y + 1);
                Vector2 uPos = new Vector2(m_pos_x, m_pos_y - 1);
                DoMarchBless(fPos, m_addedCheckStartPoses);
                DoMarchBless(bPos, m_addedCheckStartPoses);
                DoMarchBless(tPos, m_addedCheckStartPoses);
                DoMarchBless(uPos, m_addedCheckStartPoses);
            }
        }
    }
    private void DoMarchBless(Vector2 m_pos, ArrayList m_checkedPos)
    {
        // Items qualify only with ItemType Normal, and only in boss mode or when their color
        // counts toward a collection slot.
        if (!checkOutEdge(m_pos) && !m_checkedPos.Contains(m_pos))
        {
            GameObject item = ItemPool[Mathf.RoundToInt(m_pos.x), Mathf.RoundToInt(m_pos.y)];
            if (item != null && item.GetComponent<ItemManager>().ItemType == M_ItemType.Normal)
            {
                if (m_levelManager.isModBoss || m_levelManager.checkCollectionColor(item.GetComponent<ItemManager>().m_Color) > 0)
                {
                    int m = 1;
                    if (item.GetComponent<ItemManager>().m_Power == 1)
                    {
                        GameObject tempItem = Instantiate(m_Corner, Vector2.zero, Quaternion.identity) as GameObject;
                        tempItem.GetComponent<CornerManager>().setCorner(item, m);
                    }
                    else
                    {
                        item.GetComponent<ItemManager>().tryChangePower(m);
                    }
                }
            }
        }
        // Off-board positions are recorded as checked too; that only affects later Contains
        // lookups in the same call.
        m_checkedPos.Add(m_pos);
    }
    /// <summary>
    ///尝试消除相应方块 
    /// </summary>
    public void checkCleanBlock(ArrayList m_CheckPoses)
    {
        // In grow mode checkGrow runs first over the same entries.
        if (M_GameData.isModGrow)
        {
            checkGrow(m_CheckPoses);
        }
        // Shared across all entries, so overlapping neighbourhoods hit each cell at most once.
        // With entries (3, 3) and (4, 3), both count 3: the first hits (3, 3), (2, 3), (4, 3), (3,
        // 4) and (3, 2); the second finds (4, 3) and (3, 3) already checked and adds (5, 3), (4,
        // 4) and (4, 2).
        ArrayList m_addedCheckStartPoses = new ArrayList();
        for (int i = 0; i < m_CheckPoses.Count; i++)
        {
            ArrayList temp = (ArrayList)m_CheckPoses[i];
            Vector2 m_pos = (Vector2)temp[0];
            int count = (int)((ArrayList)m_CheckPoses[i])[1];
            int m_pos_x = Mathf.RoundToInt(m_pos.x);
            int m_pos_y = Mathf.RoundToInt(m_pos.y);
            tryCleanBlock(m_pos, m_addedCheckStartPoses);
            // Counts above 6 other than 13, and cells whose lock was just cleared, hit only the
            // cell itself; every other entry also hits its four orthogonal neighbours.
            if ((count > 6 && count != 13) || m_CleanedLocks.Contains(m_pos))
            {
                if (!m_levelManager.isModBoss)//被boss消了的会留在list里，获得时候必须知道坐标，否则会被强行清掉
                {
                    m_CleanedLocks.Remove(m_pos);
                }
            }
            else
            {
                Vector2 fPos = new Vector2(m_pos_x - 1, m_pos_y);
                Vector2 bPos = new Vector2(m_pos_x + 1, m_pos_y);
                Vector2 tPos = new Vector2(m_pos_x, m_pos_y + 1);
                Vector2 uPos = new Vector2(m_pos_x, m_pos_y - 1);
                tryCleanBlock(fPos, m_addedCheckStartPoses);
                tryCleanBlock(bPos, m_addedCheckStartPoses);
                tryCleanBlock(tPos, m_addedCheckStartPoses);
                tryCleanBlock(uPos, m_addedCheckStartPoses);
            }
        }
    }

    /// <summary>
    /// If any entry's square has isModGrow set, setModGrow is called on every entry's square;
    /// otherwise nothing changes.
    /// </summary>
    private void checkGrow(ArrayList m_CheckPoses)
    {
        bool isGrow = false;
        for (int i = 0; i < m_CheckPoses.Count; i++)
        {
            ArrayList temp = (ArrayList)m_CheckPoses[i];
            Vector2 m_pos = (Vector2)temp[0];
            int m_pos_x = Mathf.RoundToInt(m_pos.x);
            int m_pos_y = Mathf.RoundToInt(m_pos.y);
            if (FloorPool[m_pos_x, m_pos_y].isModGrow)
            {
                isGrow = true;
                break;
            }
        }
        if (isGrow)
        {
            for (int i = 0; i < m_CheckPoses.Count; i++)
            {
                ArrayList temp = (ArrayList)m_CheckPoses[i];
                Vector2 m_pos = (Vector2)temp[0];
                int m_pos_x = Mathf.RoundToInt(m_pos.x);
                int m_pos_y = Mathf.RoundToInt(m_pos.y);
                FloorPool[m_pos_x, m_pos_y].setModGrow();
            }
        }
    }

    /// <summary>
    /// 尝试消除一个格子的锁
    /// </summary>
    public bool tryCleanLock(Vector2 m_pos)
    {
        // Clears one lock level at m_pos. Lock1, Lock2 and Lock3 play the rope sound, call
        // cleanLock on the square and CleanLock(0), (1) or (2) on its Lock(Clone) child, record
        // the position in m_CleanedLocks and stop the item's five-march dance, swallowing the
        // exception for an empty cell. Returns true only when a lock was hit; other states and
        // off-board positions return false.
        bool IsCleanLock = false;
        if (!checkOutEdge(m_pos))
        {
            // The cast truncates while most callers round, so positions are expected to be whole
            // numbers.
            int m_x = (int)(m_pos.x);
            int m_y = (int)(m_pos.y);
            SquareManager m_tempManager = FloorPool[m_x, m_y];
            switch (m_tempManager.SquareState)
            {
                case M_SquareState.Lock1:
                    LevelSounds.Instance.PlayAudio(M_Functions.M_AudioName.CleanRope);
                    IsCleanLock = true;
                    m_tempManager.cleanLock();
                    FloorPool[m_x, m_y].transform.FindChild("Lock(Clone)").GetComponent<LockManager>().CleanLock(0);
                    m_CleanedLocks.Add(m_pos);
                    break;
                case M_SquareState.Lock2:
                    LevelSounds.Instance.PlayAudio(M_Functions.M_AudioName.CleanRope);
                    IsCleanLock = true;
                    m_tempManager.cleanLock();
                    FloorPool[m_x, m_y].transform.FindChild("Lock(Clone)").GetComponent<LockManager>().CleanLock(1);
                    m_CleanedLocks.Add(m_pos);
                    break;
                case M_SquareState.Lock3:
                    LevelSounds.Instance.PlayAudio(M_Functions.M_AudioName.CleanRope);
                    IsCleanLock = true;
                    m_tempManager.cleanLock();
                    FloorPool[m_x, m_y].transform.FindChild("Lock(Clone)").GetComponent<LockManager>().CleanLock(2);
                    m_CleanedLocks.Add(m_pos);
                    break;
                default:
                    break;
            }
            if (IsCleanLock)
            {
                try
                {
                    ItemPool[m_x, m_y].GetComponent<ItemManager>().StopFiveMarchDance();
                }
                catch { }
                return true;
            }
        }
        return false;
    }
    /// <summary>
    /// Applies one block hit to a cell not yet checked in this pass. Block1 is cleared and the cell
    /// emptied; Block2 and Block3 tell the current stone to clear and put a new stone object one
    /// level lower (Block1 or Block2) into the cell. Books lose a layer in place, and on Book1
    /// leave the board, flying to their slot when their color counts. SantaGift gets ClearBlock(0)
    /// and stays.
    /// </summary>
    private void tryCleanBlock(Vector2 m_pos, ArrayList m_checkedPos)
    {
        if (!checkOutEdge(m_pos) && !m_checkedPos.Contains(m_pos))
        {
            int m_x = (int)(m_pos.x);
            int m_y = (int)(m_pos.y);
            SquareManager m_tempManager = FloorPool[m_x, m_y];
            switch (m_tempManager.SquareState)
            {
                case M_SquareState.Block1:
                    m_tempManager.cleanBlock();
                    try
                    {
                        ItemPool[m_x, m_y].GetComponent<StoneManager>().ClearBlock(0);
                        ItemPool[m_x, m_y] = null;
                    }
                    catch { }
                    LevelSounds.Instance.PlayAudio(M_Functions.M_AudioName.CleanStone);
                    break;
                case M_SquareState.Block2:
                    m_tempManager.cleanBlock();
                    try
                    {
                        ItemPool[m_x, m_y].GetComponent<StoneManager>().ClearBlock(1);
                    }
                    catch { }
                    GameObject tO2 = Instantiate(m_gamePlay.m_Blocks[0], new Vector2(m_x - 4, m_y - 4) * UnitScale, Quaternion.identity) as GameObject;
                    tO2.GetComponent<StoneManager>().SetStone(M_SquareState.Block1, false);
                    ItemPool[m_x, m_y] = tO2;
                    LevelSounds.Instance.PlayAudio(M_Functions.M_AudioName.CleanStone);
                    break;
                case M_SquareState.Block3:
                    m_tempManager.cleanBlock();
                    try
                    {
                        ItemPool[m_x, m_y].GetComponent<StoneManager>().ClearBlock(2);
                    }
                    catch { }
                    GameObject tO3 = Instantiate(m_gamePlay.m_Blocks[0], new Vector2(m_x - 4, m_y - 4) * UnitScale, Quaternion.identity) as GameObject;
                    tO3.GetComponent<StoneManager>().SetStone(M_SquareState.Block2, false);
                    ItemPool[m_x, m_y] = tO3;
                    LevelSounds.Instance.PlayAudio(M_Functions.M_AudioName.CleanStone);
                    break;
                // Book states do nothing when the cell is empty, so the square keeps its state.
                case M_SquareState.Book3:
                    if (ItemPool[m_x, m_y] == null)
                        break;
                    m_tempManager.cleanBlock();
                    try
                    {
                        ItemPool[m_x, m_y].GetComponent<StoneManager>().ClearBlock(2);
                    }
                    catch { }
                    LevelSounds.Instance.PlayAudio(M_Functions.M_AudioName.CleanStone);
                    break;
                case M_SquareState.Book2:
                    if (ItemPool[m_x, m_y] == null)
                        break;
                    m_tempManager.cleanBlock();
                    try
                    {
                        ItemPool[m_x, m_y].GetComponent<StoneManager>().ClearBlock(1);
                    }
                    catch { }
                    LevelSounds.Instance.PlayAudio(M_Functions.M_AudioName.CleanStone);
                    break;
                case M_SquareState.Book1:
                    if (ItemPool[m_x, m_y] == null)
                        break;
                    m_tempManager.cleanBlock();
                    // The book reference is kept before the cell is nulled so it can still fly to
                    // its counter.
                    GameObject temp = ItemPool[m_x, m_y].gameObject;
                    try
                    {
                        temp.GetComponent<StoneManager>().ClearBlock(0);
                        ItemPool[m_x, m_y] = null;
                    }
                    catch { }
                    LevelSounds.Instance.PlayAudio(M_Functions.M_AudioName.CleanStone);
                    M_ItemColor m_color = temp.GetComponent<ItemManager>().m_Color;
                    int index = m_levelManager.checkCollectionColor(m_color);
                    if (index > 0)
                    {
                        // Collected with no wait and side 1.
                        CollectItem(temp, m_pos, 0, 1, index);
                    }

                    break;
                case M_SquareState.SantaGift:
                    try
                    {
                        ItemPool[m_x, m_y].GetComponent<StoneManager>().ClearBlock(0);
                    }
                    catch { }
                    LevelSounds.Instance.PlayAudio(M_Functions.M_AudioName.CleanStone);
                    break;
                default:
                    break;
            }
            // After the square's own state, a BombBox item in the cell is cleared and removed from
            // the pool; this also covers cells whose square state matched no case.
            if (ItemPool[m_x, m_y] != null && ItemPool[m_x, m_y].GetComponent<ItemManager>().ItemType == M_ItemType.BombBox)
            {
                try
                {
                    ItemPool[m_x, m_y].GetComponent<ItemManager>().BombClearance();
                    ItemPool[m_x, m_y] = null;
                }
                catch { }

                LevelSounds.Instance.PlayAudio(M_Functions.M_AudioName.CleanStone);
            }
            // Scorched items break when any clear reaches their cell: removeItem plays their
            // effect and the cell is emptied.
            if (ItemPool[m_x, m_y] != null && ItemPool[m_x, m_y].GetComponent<ItemManager>().m_Color == M_ItemColor.Color_specail_Scoreched)
            {
                removeItem(ItemPool[m_x, m_y], new Vector2(m_x, m_y));
                ItemPool[m_x, m_y] = null;
            }
        }
        m_checkedPos.Add(m_pos);
    }


    /// <summary>
    /// Keeps the item visible for destroyTime * visableRatio, then fades its Item child with
    /// InQuart over 90% of the remaining time and destroys it at the end. From Converge, 0.12 s and
    /// 0.3 give a 0.036 s wait, a 0.0756 s fade and destruction 0.12 s after the start. A missing
    /// Item child only skips the fade.
    /// </summary>
    private void destroyItem(GameObject m_item, float destroyTime, float visableRatio)
    {
        Common_Expand.delayCall(this, () =>
        {
            try
            {
                MyDotweenAdd.FadeTo(m_item.transform.FindChild("Item").gameObject, 0f, destroyTime * (1 - visableRatio) * 0.90f, Ease.InQuart);
            }
            catch { }
            Common_Expand.delayCall(this, () =>
            {
                if (m_item != null)
                {
                    Destroy(m_item);
                }
            }, destroyTime * (1 - visableRatio));
        }, destroyTime * visableRatio);

    }

    /// <summary>
    /// Hits the floor square at m_checkPos (in scorched mode a Color_B item also clears
    /// ScorchedPlace), then starts the merge animation toward m_pos. A null item decrements
    /// explosionCount and nothing is animated.
    /// </summary>
    public void convergeTo(GameObject m_item, Vector2 m_pos, Vector2 m_checkPos, bool IsNewItem, bool isFiveItem)
    {
        if (m_levelManager.isMod_Scorched && m_item != null && m_item.GetComponent<ItemManager>().m_Color == M_ItemColor.Color_B)
        {
            checkSquare(m_checkPos, true);
        }
        else
        {
            checkSquare(m_checkPos);
        }
        if (m_item == null)
        {
            m_gamePlay.explosionCount--;
            return;
        }
        StartCoroutine(Converge(m_item, m_pos, IsNewItem, isFiveItem));
    }

    //做合并结束后的抖动动画，并将道具收进当前Item_Manager中。
    private IEnumerator Converge(GameObject m_item, Vector2 m_pos, bool IsNewItem, bool isFiveItem)
    {
        // Three-stage move into cell m_pos over 0.3 s: a hop away and up, a glide to 70 above the
        // cell, and a drop onto it while returning to scale 1.
        Transform m_ItemTransform = m_item.transform;
        // Target in local units: m_pos (4, 4) maps to (0, 0).
        Vector2 m_position = new Vector2(Mathf.RoundToInt(m_pos.x) - 4, Mathf.RoundToInt(m_pos.y) - 4) * UnitScale;
        float temp = UnityEngine.Random.Range(0.9f, 1.1f);
        float time = 0.3f;
        int Y0 = 70;
        // The hop moves against the remaining offset: from (-160, 0) toward (0, 0) with temp 1, x0
        // = -160 * 0.2 = -32 and y0 = 70, so the item first goes to (-192, 70).
        float y0 = Y0 - (m_position.y - m_ItemTransform.localPosition.y) * 0.1f * temp;
        float x0 = -(m_position.x - m_ItemTransform.localPosition.x) * 0.2f * temp;
        m_ItemTransform.DOLocalMove(new Vector3(m_ItemTransform.localPosition.x + x0, m_ItemTransform.localPosition.y + y0, m_ItemTransform.position.z), time * 0.5f)
            .SetEase(Ease.OutSine);
        m_ItemTransform.DOScale(1.3f, time * 0.3f).SetEase(Ease.InOutExpo);
        yield return new WaitForSeconds(time * 0.5f);
        // Each stage checks the item again, since it can be destroyed during a wait.
        if (m_item != null)
        {
            m_ItemTransform.DOLocalMove(new Vector3(m_position.x, m_position.y + Y0, m_ItemTransform.position.z), time * 0.33f).SetEase(Ease.InSine);
            yield return new WaitForSeconds(time * 0.33f);
            if (m_item != null)
            {
                m_ItemTransform.DOLocalMove(new Vector3(m_position.x, m_position.y, m_ItemTransform.position.z), time * 0.40f).SetEase(Ease.InSine);
                m_ItemTransform.DOScale(1f, time * 0.4f).SetEase(Ease.InSine);
                if (IsNewItem)
                {
                    //Make a 5item ani
                    yield return new WaitForSeconds(time * 0.4f);
                    if (m_item != null)
                    {
                        //If is a five item, replace it with a dragon item
                        if (isFiveItem)
                        {
                            // After landing, a five-match item is swapped for
                            // M_GamePlay.CreateFiveItem unless it already has a dragon color;
                            // SquareMarch and CrossMarch items are swapped for color-specific
                            // replacements. m_ItemTransform is refreshed so later tweens move the
                            // new object.
                            if (m_item.GetComponent<ItemManager>().m_Color != M_ItemColor.Color_Dragon1 && m_item.GetComponent<ItemManager>().m_Color != M_ItemColor.Color_Dragon2 && m_item.GetComponent<ItemManager>().m_Color != M_ItemColor.Color_Dragon3)
                            {
                                Destroy(m_item);
                                m_item = m_gamePlay.CreateFiveItem(m_pos);
                                m_ItemTransform = m_item.transform;
                                m_ItemTransform.localScale = Vector2.one * 1f;
                            }
                        }
                        else if (m_item.GetComponent<ItemManager>().ItemType == M_ItemType.SquareMarch)
                        {
                            M_ItemColor m_color = m_item.GetComponent<ItemManager>().m_Color;
                            Destroy(m_item);
                            m_item = m_gamePlay.CreateSquareItem(m_pos, m_color);
                            m_ItemTransform = m_item.transform;
                            m_ItemTransform.localScale = Vector2.one * 1f;
                        }
                        else if (m_item.GetComponent<ItemManager>().ItemType == M_ItemType.CrossMarch)
                        {
                            M_ItemColor m_color = m_item.GetComponent<ItemManager>().m_Color;
                            Destroy(m_item);
                            m_item = m_gamePlay.CreateCrossItem(m_pos, m_color);
                            m_ItemTransform = m_item.transform;
                            m_ItemTransform.localScale = Vector2.one * 1f;
                        }
                        // Decrements the pending count for new items only; the non-new path does
                        // not change it here.
                        m_gamePlay.explosionCount--;
                        // If the cell below (y - 1) is on the board, empty and movable, whatever
                        // ItemPool[x, y] now holds drops along GetMovePath2's path as a new
                        // pending explosion, and the cell is emptied. Otherwise the item bounces
                        // to 80 above the cell at scale 1.5, settles back and punches.
                        if (m_pos.y - 1 >= 0 && ItemPool[Mathf.RoundToInt(m_pos.x), Mathf.RoundToInt(m_pos.y - 1)] == null && FloorPool[Mathf.RoundToInt(m_pos.x), Mathf.RoundToInt(m_pos.y - 1)].CanMove)
                        {
                            int x = Mathf.RoundToInt(m_pos.x);
                            int y = Mathf.RoundToInt(m_pos.y);
                            Vector3[] path = m_gamePlay.GetMovePath2(x, y, false);//Vertical路线
                            m_gamePlay.explosionCount++;
                            StartCoroutine(m_gamePlay.MultyItemDrop2(ItemPool[x, y], new Vector2(x, y), path, 0.2f));
                            ItemPool[x, y] = null;
                        }
                        else
                        {
                            m_ItemTransform.DOMove(new Vector3(m_position.x, m_position.y + Y0 + 10, m_ItemTransform.position.z), time * 0.5f).SetEase(Ease.OutSine);
                            m_ItemTransform.DOScale(1.5f, time * 0.5f).SetEase(Ease.OutSine);
                            yield return new WaitForSeconds(time * 0.5f);
                            if (m_ItemTransform != null)
                            {
                                m_ItemTransform.DOMove(new Vector3(m_position.x, m_position.y, m_ItemTransform.position.z), time * 0.6f).SetEase(Ease.InSine);
                                m_ItemTransform.DOScale(1f, time * 0.6f).SetEase(Ease.InSine);
                                yield return new WaitForSeconds(time * 0.6f);
                                if (m_item != null)
                                {
                                    m_item.GetComponent<ItemManager>().Punch(0);
                                    yield return new WaitForSeconds(time * 0.6f);
                                }
                            }
                        }
                    }
                }
                else
                {
                    // Items that are not new fade and are destroyed within 0.12 s.
                    destroyItem(m_item, time * 0.4f, 0.3f);
                }
                // Same waitToCreateNew rule as at the end of squareMarchEffect, without setting
                // isSquareMarchCheck.
                M_GameState state = m_gamePlay.m_gameState;
                if (state == M_GameState.playing || state == M_GameState.waitToPlay ||
                    (state == M_GameState.waitToCheck && !MarchManager.Instance.checkMatch(false)) ||
                    (state == M_GameState.checkAndChange && !MarchManager.Instance.checkMatch(false)) ||
                    (state == M_GameState.justWait && m_gamePlay.m_wholeMarch.Count < 1))
                {
                    m_gamePlay.isCheckedPlaying = false;
                    m_gamePlay.m_gameState = M_GameState.waitToCreateNew;
                }
            }
        }
        // Half a second later the item's sorting layer is set from its current row, computed as y
        // / 160 + 4 with a literal 160.
        yield return new WaitForSeconds(0.5f);
        if (m_item != null)
        {
            M_Functions.SetItemLayer(m_item, Mathf.RoundToInt(m_item.transform.localPosition.y / 160f + 4), m_item.GetComponent<ItemManager>().ItemType);
        }
    }

    /// <summary>
    /// Lifts an item, spins it and drops it onto its new position
    /// </summary>
    private void moveForResetItem(GameObject m_item, int x, int y, float temp, float moveUpTime, float holdTime, float moveDownTime, Vector2 finalPosition)
    {
        // Reshuffle flight for one item: after a random 0..0.3 s delay it rises toward a point
        // between its old cell and the board center at z -50 and scale 1.5, spins, is written into
        // ItemPool at finalPosition, drops there, and ends with a small tilt wobble.
        Transform m_ItemTransform = m_item.transform;
        float temp2 = UnityEngine.Random.Range(0.6f, 1.4f);
        Common_Expand.delayCall(this, () =>
        {
            // The lift point is half the cell's offset from the center times 0.6..1.4: cell (8, 4)
            // with UnitScale 160 and factor 1 lifts to (320, 0).
            m_ItemTransform.DOLocalMove(new Vector3((x - 4) * UnitScale / 2f * temp2, (y - 4) * UnitScale / 2f * temp2, -50f), moveUpTime * temp, false).SetEase(Ease.InQuad);
            m_ItemTransform.DOScale(1.5f, moveUpTime * temp).SetEase(Ease.InOutBack);
            Common_Expand.delayCall(this, () =>
            {
                m_ItemTransform.DOPunchRotation(new Vector3(0, 0, 180 * Random.Range(-1f, 1f)), holdTime * 1.5f * temp, 10, 1);
                Common_Expand.delayCall(this, () =>
                {
                    // The pool entry is written once the spin has run for holdTime * 0.5 * temp,
                    // before the drop animation finishes.
                    ItemPool[Mathf.RoundToInt(finalPosition.x), Mathf.RoundToInt(finalPosition.y)] = m_item;
                    // The drop lasts moveUpTime * temp, while moveDownTime * temp only delays the
                    // final wobble. z = finalY - 9 matches the row depth used by doItemEntrance.
                    m_ItemTransform.DOLocalMove(new Vector3((finalPosition.x - 4) * UnitScale, (finalPosition.y - 4) * UnitScale, finalPosition.y - 9), moveUpTime * temp, false).SetEase(Ease.InOutQuint);
                    m_ItemTransform.DOScale(1f, moveUpTime * temp).SetEase(Ease.InOutQuint);
                    Common_Expand.delayCall(this, () =>
                    {
                        m_ItemTransform.DOPunchRotation(new Vector3(10 * (M_Functions.RandomInt(2) - 1) * Random.Range(1.6f, 2.4f), 10 * (M_Functions.RandomInt(2) - 1) * Random.Range(1.6f, 2.4f), m_ItemTransform.eulerAngles.z), holdTime * temp / 2f, 10, 1);
                    }, moveDownTime * temp);
                }, holdTime * 0.5f * temp);
            }, moveUpTime * 0.8f * temp);
        }, Random.Range(0f, 0.3f));
    }

    /// <summary>
    /// Resets all items positions
    /// </summary>
    public void ResetAllItemsPosition()
    {
        // Shuffles every Normal item on a movable square. After 0.05 s those items are taken out
        // of ItemPool and their cells recorded; 0.4 s later each item is paired with a random free
        // cell, and (0.5 + 0.6 + 0.8) * 1.1 = 2.09 s after that the state becomes waitToCreateNew.
        // Specials and items on immovable squares keep their cells.
        Common_Expand.delayCall(this, () =>
        {
            ArrayList m_unUsedPos = new ArrayList();
            ArrayList m_unResetItemPairs = new ArrayList();
            int unRestItems = 0;
            for (int i = 0; i < 9; i++)
            {
                for (int j = 0; j < 9; j++)
                {
                    // Cells are nulled here and stay empty until each moveForResetItem writes its
                    // item back.
                    if ((ItemPool[i, j] != null) && (ItemPool[i, j].GetComponent<ItemManager>().ItemType == M_ItemType.Normal) && FloorPool[i, j].CanMove)
                    {
                        m_unUsedPos.Add(new Vector2(i, j));
                        unRestItems++;
                        ArrayList temp = new ArrayList();
                        temp.Add(ItemPool[i, j]);
                        ItemPool[i, j] = null;
                        temp.Add(i);
                        temp.Add(j);
                        m_unResetItemPairs.Add(temp);
                    }
                }
            }
            float moveUpTime = 0.5f;
            float holdTime = 0.4f;
            float moveDownTime = 0.8f;
            Common_Expand.delayCall(this, () =>
            {
                while (unRestItems > 0)
                {
                    float temp = UnityEngine.Random.Range(0.9f, 1.1f);
                    // Drawing a random index from both the free cells and the remaining items, and
                    // removing each, builds a random matching; this needs RandomInt(k) to stay
                    // below k.
                    int uIndex = M_Functions.RandomInt(unRestItems);
                    int mIndex = M_Functions.RandomInt(unRestItems);
                    Vector2 pos = (Vector2)m_unUsedPos[uIndex];
                    m_unUsedPos.RemoveAt(uIndex);
                    ArrayList temp1 = (ArrayList)m_unResetItemPairs[mIndex];
                    m_unResetItemPairs.RemoveAt(mIndex);
                    moveForResetItem((GameObject)temp1[0], (int)temp1[1], (int)temp1[2], temp, moveUpTime, holdTime, moveDownTime, pos);
                    unRestItems--;
                }
                float temp2 = (moveUpTime + holdTime * 1.5f + moveDownTime) * 1.1f;//Converge time
                Common_Expand.delayCall(this, () =>
                {
                    M_GamePlay.Instance.m_gameState = M_GameState.waitToCreateNew;
                    m_gamePlay.waitTime = 0f;
                }, temp2);
            }, holdTime);
        }, 0.05f);
    }
    /**
     * item1 移动失败之后的返回动画
     */
    public void swapFailed(GameObject item1, GameObject item2)
    {
        // Animates a swap that did not match. item1 moves 3/5 of the way in x and 3/4 in y toward
        // item2 and lifts, while item2 moves 1/4 of the way toward item1: from (0, 0) and (160,
        // 0), item1 goes to (96, 40) at scale 1.25 and item2 to (120, 0). Both return after 0.1 s,
        // and 0.1 s later isSwapItem is cleared and the state goes from justWait back to
        // waitToPlay.
        m_gamePlay.m_gameState = M_GameState.justWait;

        m_gamePlay.m_SortExchange.Clear();
        Vector3 Pos1 = item1.transform.localPosition;
        Vector3 Pos2 = item2.transform.localPosition;
        int extraHight = 40;
        float scale = 1.25f;
        // A vertical swap changes the lift: item1 above item2 by more than 50 uses 30 and scale
        // 1.3, item1 below by more than 50 uses 0 and scale 1.3.
        if (Pos1.y - Pos2.y > 50)
        {
            extraHight = 30;
            scale = 1.3f;
        }
        else if (Pos2.y - Pos1.y > 50)
        {
            extraHight = 0;
            scale = 1.3f;
        }
        float time = 0.1f;
        item1.transform.DOLocalMove(new Vector3((Pos1.x * 2 + Pos2.x * 3) / 5, (Pos1.y + Pos2.y * 3) / 4 + extraHight, Pos1.z - 10), time).SetEase(Ease.OutSine);
        item1.transform.DOScale(scale, time).SetEase(Ease.OutSine);
        item2.transform.DOLocalMove(new Vector3((Pos1.x + Pos2.x * 3) / 4, (Pos1.y + Pos2.y * 3) / 4, item2.transform.localPosition.z), time).SetEase(Ease.OutSine);
        Common_Expand.delayCall(this, () =>
        {
            item1.transform.DOLocalMove(new Vector3(Pos1.x, Pos1.y, Pos1.z), time).SetEase(Ease.InSine);
            item1.transform.DOScale(1f, time).SetEase(Ease.InSine);
            item2.transform.DOLocalMove(new Vector3(Pos2.x, Pos2.y, item2.transform.localPosition.z), time).SetEase(Ease.InSine);
            Common_Expand.delayCall(this, () =>
            {
                m_gamePlay.isSwapItem = false;
                m_gamePlay.m_gameState = M_GameState.waitToPlay;
            }, time);
        }, time);


    }
    //瀑布掉落item
    public void entrance(GameObject m_item, Vector2 m_pos, float time)
    {
        // Plays the fall-in bounce without delay logic of its own, as a regular item.
        ItemEntrance(m_item, m_pos, time, false);
    }
    public void entrance(GameObject m_item, Vector2 m_pos, float time, bool isPreItem)
    {
        ItemEntrance(m_item, m_pos, time, isPreItem);
    }
    /// <summary>
    /// A positive time0 delays the entrance by that many seconds; zero or negative runs it now.
    /// </summary>
    private void ItemEntrance(GameObject m_item, Vector2 m_pos, float time0, bool isPreItem)
    {
        if (time0 > 0)
        {
            Common_Expand.delayCall(this, () =>
            {
                doItemEntrance(m_item, m_pos, time0, isPreItem);
            }, time0);
        }
        else
        {
            doItemEntrance(m_item, m_pos, time0, isPreItem);
        }
    }
    /// <summary>
    /// 上面掉落下来，落底之后的发生的效果在此方法中
    /// </summary>
    private void doItemEntrance(GameObject m_item, Vector2 m_pos, float time0, bool isPreItem)
    {
        // Activates the item and fades it in from alpha 0 over 0.15 s while it rises to 80 above
        // its cell (96 for a pre-item) at z -50 and scale 1.5, then drops it onto the cell over
        // 0.18 s back to scale 1. Its landing depth is z = y - 9, so row 0 sits at -9 and row 8 at
        // -1.
        m_item.SetActive(true);
        float time = 0.3f;
        float extrascale = 1;
        if (isPreItem)
        {
            extrascale = 1.2f;
        }
        Vector2 m_position = new Vector2(Mathf.RoundToInt(m_pos.x) - 4, Mathf.RoundToInt(m_pos.y) - 4) * UnitScale;
        MyDotweenAdd.FadeFrom(m_item, 0f, time * 0.5f, Ease.OutSine);
        m_item.transform.DOLocalMove(new Vector3(m_position.x, m_position.y + 80 * extrascale, -50), time * 0.5f).SetEase(Ease.OutSine);
        m_item.transform.DOScale(1.5f, time * 0.5f).SetEase(Ease.OutSine);
        Common_Expand.delayCall(this, () =>
        {
            if (m_item != null)
            {
                m_item.transform.DOLocalMove(new Vector3(m_position.x, m_position.y, -9 + m_pos.y), time * 0.6f).SetEase(Ease.InSine);
                m_item.transform.DOScale(1f, time * 0.6f).SetEase(Ease.InSine).OnComplete(() =>
                 {
                     // On landing, a Lock1..Lock3 square gets a fresh lock overlay from
                     // m_Blocks[1] parented to the square, then the item punches.
                     bool isLock = false;
                     switch (FloorPool[(int)m_pos.x, (int)m_pos.y].SquareState)
                     {
                         case M_SquareState.Lock1:
                             isLock = true;
                             break;
                         case M_SquareState.Lock2:
                             isLock = true;
                             break;
                         case M_SquareState.Lock3:
                             isLock = true;
                             break;
                         default:
                             break;
                     }
                     if (isLock)
                     {
                         GameObject lockItem = Instantiate(m_gamePlay.m_Blocks[1], new Vector2(((int)m_pos.x - 4) * UnitScale, ((int)m_pos.y - 4) * UnitScale), Quaternion.identity) as GameObject;
                         lockItem.GetComponent<LockManager>().SetLock(FloorPool[(int)m_pos.x, (int)m_pos.y].SquareState, true);
                         lockItem.transform.parent = FloorPool[(int)m_pos.x, (int)m_pos.y].transform;
                     }
                     if (m_item != null)
                     {
                         m_item.GetComponent<ItemManager>().Punch(0);
                     }
                 });
            }
        }, time * 0.5f);
    }

    /*龙条收集动画*/
    public void DragonCollect(GameObject m_item, float time)
    {
        // Flies a dragon item along a four-point path to collection slot 1 after time seconds,
        // adds 1 to that slot and destroys the item.
        m_item.GetComponent<ItemManager>().waitFlying(true);
        LevelSounds.Instance.PlayAudio(M_Functions.M_AudioName.SpecialItemDrop_Start);
        int index = 1;
        Common_Expand.delayCall(this, () =>
        {
            Vector3[] paths = new Vector3[4];
            paths[0] = m_item.transform.localPosition;
            Vector2 targetPos = m_levelManager.m_CollectionPos1;
            paths[3] = targetPos;
            int Towards = 1;
            // Items right of world x 0 arc out to the left: the two inner points step 200 and then
            // a further 160 units left with a shared random x jitter, at 1/7 and 1/2 of the height
            // to the target.
            if (m_item.transform.position.x > 0)
            {
                Towards = -1;
            }
            if (Towards == -1)
            {
                float x0 = UnityEngine.Random.Range(-100, 100) * 0.6f;
                float y = UnityEngine.Random.Range(-100, 100) * 0.4f;
                paths[1] = new Vector2(paths[0].x + 200 * Towards + x0, (paths[0].y * 6 + m_levelManager.m_CollectionPos1.y) / 7);
                paths[2] = new Vector2(paths[1].x + 160 * Towards + x0, (paths[0].y + m_levelManager.m_CollectionPos1.y) / 2);
            }
            else
            {
                // Items at or left of x 0 use an angled arc: dev is the travel vector divided by 2
                // + √3 ≈ 3.73, and the first control point is placed by dev's angle relative to 55
                // degrees. From (0, 0) to (373, 373): dev ≈ (100, 100), Radia 45, Angle -10,
                // distance ≈ 141, so P1Y ≈ -0.174 * 141 * 1.414 + 50 ≈ 15 and P1X ≈ 0.985 * 200 ≈
                // 197; scaled by 0.45 that gives paths[1] ≈ (89, 7).
                Vector2 dev = new Vector2((paths[3].x - paths[0].x) / (2 + Mathf.Sqrt(3)), (paths[3].y - paths[0].y) / (2 + Mathf.Sqrt(3)));
                float Radia = Mathf.Atan(dev.y / dev.x) / Mathf.PI * 180;
                float distance = dev.magnitude;
                bool a1 = false;
                if (Radia < 55)
                {
                    a1 = true;
                }
                float Angle = Radia - 55;
                float P1Y = Mathf.Abs(Mathf.Sin(Angle / 180 * Mathf.PI)) * distance * Mathf.Sqrt(2);
                P1Y = a1 ? (-P1Y) : P1Y;
                P1Y += 50;
                float P1X = Mathf.Abs(Mathf.Cos(Angle / 180 * Mathf.PI)) * distance * Mathf.Sqrt(2);
                paths[1] = paths[0] + new Vector3(P1X, P1Y) * (Random.Range(0.4f, 0.5f));
                paths[2] = paths[1] + (Vector3)dev * Random.Range(0.9f, 1.1f);
            }
            // Timeline of the 1 s flight: at 0.25 s it grows to 1.2 over 0.35 s, at 0.40 s its
            // Dragon renderer moves to sortingOrder 300, at 0.70 s it shrinks to 1.0 over 0.3 s,
            // and at 1.0 s slot 1 gets 1 and the item is destroyed.
            float flyTime = 1f;
            m_item.transform.DOPath(paths, flyTime, PathType.CatmullRom, PathMode.Full3D, 10).SetEase(Ease.InQuad);
            Common_Expand.delayCall(this, () =>
            {
                m_item.transform.DOScale(1.2f, flyTime * 0.35f).SetEase(Ease.InCirc);
                Common_Expand.delayCall(this, () =>
                {
                    m_item.transform.FindChild("Item").FindChild("Dragon").GetComponent<MeshRenderer>().sortingOrder = 300;
                    Common_Expand.delayCall(this, () =>
                    {
                        m_item.transform.DOScale(1.0f, flyTime * 0.3f);
                        Common_Expand.delayCall(this, () =>
                        {
                            m_levelManager.AddCollection(index, 1);
                            LevelSounds.Instance.PlayAudio(M_Functions.M_AudioName.SpecialItemDrop_End);
                            Destroy(m_item);
                        }, 0.3f);
                    }, flyTime * 0.3f);
                }, flyTime * 0.15f);
            }, flyTime * 0.25f);

        }, time);
    }
    //特殊道具
    public void SpecialCollect(GameObject m_item, float time)
    {
        // Flies a special item or a magic bottle to its target and applies it on arrival. Color
        // values up to 100 lower the special-item count; larger ones lower the magic-bottle count
        // and mark the item as a bottle.
        Transform m_ItemTransform = m_item.transform;
        m_item.GetComponent<ItemManager>().waitFlying(true);
        LevelSounds.Instance.PlayAudio(M_Functions.M_AudioName.SpecialItemDrop_Start);
        bool isPC = false;
        if (((int)(m_item.GetComponent<ItemManager>().m_Color) <= 100))
        {
            m_levelManager.m_specailItemInGame--;
        }
        else
        {
            m_levelManager.m_MagicBottleInGame--;
            isPC = true;
        }
        int index = 1;
        Common_Expand.delayCall(this, () =>
        {
            Vector3[] paths = new Vector3[4];
            paths[0] = m_ItemTransform.localPosition;
            // The first control point drops 200 below the start and moves a tenth of the way
            // toward x 640, e.g. from (0, 0) to (64, -200), at z -25.
            paths[1] = paths[0] + new Vector3((640 - paths[0].x) / 10, -200, -25);
            Vector2 targetPos = m_levelManager.m_CollectionPos1;
            // Color_specail_Pos2 goes to slot 2, Color_specail_Pos1 to slot 1, and any other color
            // to the refreshed hero position while still counting as slot 1.
            if (m_item.GetComponent<ItemManager>().m_Color == M_ItemColor.Color_specail_Pos2)
            {
                targetPos = m_levelManager.m_CollectionPos2;
                index = 2;
            }
            else if (m_item.GetComponent<ItemManager>().m_Color == M_ItemColor.Color_specail_Pos1)
            {
                targetPos = m_levelManager.m_CollectionPos1;
            }
            else
            {
                m_levelManager.UpdateCollectPos();
                targetPos = m_levelManager.m_HeroCollectPos;
            }
            paths[3] = targetPos;
            // The second control point sits midway in x between the first point and the target,
            // 700 above the first, so the path climbs high before coming down.
            paths[2] = new Vector2(paths[1].x * 0.5f + paths[3].x * 0.5f, paths[1].y + 700f);

            //计算飞行时间
            float flyTime = 0.6f + 0.4f * (1 - (paths[0].y / 160f + 4) / 9);

            //设置层级
            m_ItemTransform.FindChild("Item").GetComponent<MeshRenderer>().sortingOrder = 250 + M_Functions.RandomInt(20);
            //旋转
            int Towards = M_Functions.RandomInt(2) * 2 - 1;
            // The flight time above is 0.6 + 0.4 * (1 - row / 9) with row = y / 160 + 4: y -640
            // gives row 0 and 1.0 s, y 640 gives row 8 and about 0.64 s. The renderer is raised to
            // 250..269, and a punch spin of at least 10 degrees is followed by a turn to 40
            // degrees over the second half.
            m_ItemTransform.DOPunchRotation(new Vector3(0, 0, -(M_Functions.RandomInt(56) + 10) * Towards), flyTime * 0.5f, 1, 1f).OnComplete(() =>
            {
                m_ItemTransform.DORotate(new Vector3(0, 0, 40), flyTime * 0.5f, RotateMode.Fast).SetEase(Ease.OutSine);
            });
            // Same row-to-curve rule as in doCollectItem.
            int curveIndex = 8 - Mathf.RoundToInt(paths[0].y / 160f + 4);
            curveIndex = Mathf.Max(curveIndex, 0);
            curveIndex = Mathf.Min(curveIndex, 8);
            //移动
            m_ItemTransform.DOPath(paths, flyTime, PathType.CatmullRom, PathMode.Full3D, 10).SetEase(m_CocllectCurves[curveIndex]);

            // Halfway through, the sorting order is drawn again from the same range.
            Common_Expand.delayCall(this, () =>
            {
                m_item.transform.FindChild("Item").GetComponent<MeshRenderer>().sortingOrder = 250 + M_Functions.RandomInt(20);
            }, flyTime * 0.5f);
            //目标到达
            Common_Expand.delayCall(this, () =>
            {
                // On arrival a special item adds its power to its slot. For a bottle, its color
                // value minus 100, e.g. 103 giving 3, is the color stored with five target cells
                // found by FindColorTarget, each call excluding the cells already chosen; the pair
                // goes into m_PCLists, and TryDoPC runs at once only while the game is playing.
                if (!isPC)
                {
                    m_levelManager.AddCollection(index, m_item.GetComponent<ItemManager>().m_Power);
                    LevelSounds.Instance.PlayAudio(M_Functions.M_AudioName.SpecialItemDrop_End);
                }
                else//Handle different collection:PointCollect Magic
                {
                    LevelSounds.Instance.PlayAudio(M_Functions.M_AudioName.CollectPCItem);
                    M_ItemColor pcColor = (M_ItemColor)(((int)m_item.GetComponent<ItemManager>().m_Color) - 100);
                    ArrayList temp = new ArrayList();
                    int count = 5;
                    for (int i = 0; i < count; i++)
                    {
                        Vector2 tempPos = MarchManager.Instance.FindColorTarget(pcColor, temp, true);
                        temp.Add(tempPos);
                    }
                    ArrayList m_PCList = new ArrayList();
                    m_PCList.Add(temp);
                    m_PCList.Add((int)pcColor);
                    m_levelManager.m_PCLists.Add(m_PCList);
                    if (m_gamePlay.m_gameState == M_GameState.playing)
                    {
                        m_levelManager.TryDoPC();
                    }
                }
                Destroy(m_item);
            }, flyTime);
        }, time);
    }

    /*特殊道具收集动画*/
    private void m_SpecialCollect(GameObject m_item, float time)
    {
        // Private duplicate of SpecialCollect with the same steps and numbers; a change to one
        // does not carry over to the other.
        Transform m_ItemTransform = m_item.transform;
        m_item.GetComponent<ItemManager>().waitFlying(true);
        LevelSounds.Instance.PlayAudio(M_Functions.M_AudioName.SpecialItemDrop_Start);
        bool isPC = false;
        if (((int)(m_item.GetComponent<ItemManager>().m_Color) <= 100))
        {
            m_levelManager.m_specailItemInGame--;
        }
        else
        {
            m_levelManager.m_MagicBottleInGame--;
            isPC = true;
        }
        int index = 1;
        Common_Expand.delayCall(this, () =>
        {
            Vector3[] paths = new Vector3[4];
            paths[0] = m_ItemTransform.localPosition;
            paths[1] = paths[0] + new Vector3((640 - paths[0].x) / 10, -200, -25);
            Vector2 targetPos = m_levelManager.m_CollectionPos1;
            if (m_item.GetComponent<ItemManager>().m_Color == M_ItemColor.Color_specail_Pos2)
            {
                targetPos = m_levelManager.m_CollectionPos2;
                index = 2;
            }
            else if (m_item.GetComponent<ItemManager>().m_Color == M_ItemColor.Color_specail_Pos1)
            {
                targetPos = m_levelManager.m_CollectionPos1;
            }
            else
            {
                m_levelManager.UpdateCollectPos();
                targetPos = m_levelManager.m_HeroCollectPos;
            }
            paths[3] = targetPos;
            paths[2] = new Vector2(paths[1].x * 0.5f + paths[3].x * 0.5f, paths[1].y + 700f);

            //计算飞行时间
            float flyTime = 0.6f + 0.4f * (1 - (paths[0].y / 160f + 4) / 9);

            //设置层级
            m_ItemTransform.FindChild("Item").GetComponent<MeshRenderer>().sortingOrder = 250 + M_Functions.RandomInt(20);
            //旋转
            int Towards = M_Functions.RandomInt(2) * 2 - 1;
            m_ItemTransform.DOPunchRotation(new Vector3(0, 0, -(M_Functions.RandomInt(56) + 10) * Towards), flyTime * 0.5f, 1, 1f).OnComplete(() =>
            {
                m_ItemTransform.DORotate(new Vector3(0, 0, 40), flyTime * 0.5f, RotateMode.Fast).SetEase(Ease.OutSine);
            });
            int curveIndex = 8 - Mathf.RoundToInt(paths[0].y / 160f + 4);
            curveIndex = Mathf.Max(curveIndex, 0);
            curveIndex = Mathf.Min(curveIndex, 8);
            //移动
            m_ItemTransform.DOPath(paths, flyTime, PathType.CatmullRom, PathMode.Full3D, 10).SetEase(m_CocllectCurves[curveIndex]);

            Common_Expand.delayCall(this, () =>
            {
                m_item.transform.FindChild("Item").GetComponent<MeshRenderer>().sortingOrder = 250 + M_Functions.RandomInt(20);
            }, flyTime * 0.5f);
            //目标到达
            Common_Expand.delayCall(this, () =>
            {
                if (!isPC)
                {
                    m_levelManager.AddCollection(index, m_item.GetComponent<ItemManager>().m_Power);
                    LevelSounds.Instance.PlayAudio(M_Functions.M_AudioName.SpecialItemDrop_End);
                }
                else//Handle different collection:PointCollect Magic
                {
                    LevelSounds.Instance.PlayAudio(M_Functions.M_AudioName.CollectPCItem);
                    M_ItemColor pcColor = (M_ItemColor)(((int)m_item.GetComponent<ItemManager>().m_Color) - 100);
                    ArrayList temp = new ArrayList();
                    int count = 5;
                    for (int i = 0; i < count; i++)
                    {
                        Vector2 tempPos = MarchManager.Instance.FindColorTarget(pcColor, temp, true);
                        temp.Add(tempPos);
                    }
                    ArrayList m_PCList = new ArrayList();
                    m_PCList.Add(temp);
                    m_PCList.Add((int)pcColor);
                    m_levelManager.m_PCLists.Add(m_PCList);
                    if (m_gamePlay.m_gameState == M_GameState.playing)
                    {
                        m_levelManager.TryDoPC();
                    }
                }
                Destroy(m_item);
            }, flyTime);
        }, time);
    }

    //树屋，生成道具
    public void tryPC(ArrayList m_Poses, int color)
    {
        // Spawns the items from Vector2.zero.
        tryPC(m_Poses, color, Vector2.zero);
    }
    /// <summary>
    /// Places new items of one color on the given cells. Each spawns at PCPositon under M_GamePlay
    /// at 1.5x scale, arcs to its cell, and on arrival removes whatever occupies the cell
    /// (removeItem ignores null), takes the cell in ItemPool and plays the fall-in bounce.
    /// </summary>
    public void tryPC(ArrayList m_Poses, int color, Vector2 PCPositon)
    {
        ArrayList temps = new ArrayList();
        float time = 0.5f;
        for (int i = 0; i < m_Poses.Count; i++)
        {
            Vector2 m_pos = (Vector2)m_Poses[i];
            m_levelManager.UpdateCollectPos();
            // color is 1-based here: color 3 uses m_Items[2].
            GameObject m_item = Instantiate(m_levelManager.m_Items[color - 1], PCPositon, Quaternion.identity) as GameObject;
            m_item.transform.localScale *= 1.5f;
            m_item.transform.parent = m_gamePlay.transform;
            m_item.transform.FindChild("Item").GetComponent<SpriteRenderer>().sortingOrder = 200;

            temps.Add(m_item);
            Vector3[] paths = new Vector3[3];
            paths[0] = m_item.transform.localPosition;
            paths[2] = (m_pos - Vector2.one * 4) * UnitScale;
            // The control point lies 70% of the way to the target and 400 higher.
            paths[1] = paths[0] * 0.3f + paths[2] * 0.7f + new Vector3(0, 400, 0);
            // Duration grows with distance: 1000 units gives 0.2 * 2 + 0.1 = 0.5 s.
            time = 0.2f * ((paths[2] - paths[0]).magnitude / 500) + 0.1f;
            m_item.transform.DOPath(paths, time, PathType.CatmullRom, PathMode.Full3D, 10).SetEase(Ease.InSine).OnComplete(() =>
            {
                // m_pos is cast with (int), so positions must be whole numbers.
                removeItem(ItemPool[(int)m_pos.x, (int)m_pos.y], m_pos);
                Vector3 temp = m_item.transform.localPosition;
                m_item.transform.FindChild("Item").GetComponent<SpriteRenderer>().sortingOrder = 100;
                // Sorting drops to 100 and z is set to y - 9, the same row depth other landing
                // code uses.
                temp.z = -9 + m_pos.y;
                m_item.transform.localPosition = temp;
                ItemPool[(int)m_pos.x, (int)m_pos.y] = m_item;
                ItemEntrance(m_item, m_pos, 0, false);
            });

            Transform m_ItemTransform = m_item.transform;
            // From() makes the item start turned by 90..179 degrees either way and rotate back to
            // its prefab rotation; it grows to 2 over the first 40% and shrinks back to 1 from 60%
            // of the flight.
            m_ItemTransform.DORotate(new Vector3(0, 0, UnityEngine.Random.Range(90, 180) * (UnityEngine.Random.Range(0, 2) * 2 - 1)), time, RotateMode.Fast).From();
            m_ItemTransform.DOScale(2f, time * 0.4f);
            Common_Expand.delayCall(this, () =>
            {
                m_ItemTransform.DOScale(1f, time * 0.4f);
            }, time * 0.6f);
        }
    }
}
