/*
 * Drives one board square in a grid: setState maps an M_SquareState to the visibility of the
 * square and its sprite layers and to the flags isEmpty, isBlocked, CanMove, isFrozen and isLock,
 * which other code reads. The Boss methods, cleanBlock and cleanLock all change the square by
 * calling setState, so those flags stay in step with the displayed state. Start must run before
 * setState or setPositionZ touch the "Upper" and "Lower" renderers, unless those were already
 * assigned in the Inspector. The second lower renderer is never looked up here, so it has to be
 * assigned from outside.
 */
using UnityEngine;

public class SquareManager : MonoBehaviour
{

    /// <summary>
    /// 存储方块的状态所对应的图片
    /// </summary>
    public GameObject[] m_Blocks;

    /// <summary>
    /// Sprites for the "Lower" renderer, indexed by setState: 0 to 3 for Frozen1 to Frozen4 and 5
    /// for MagicGrass, so the array needs at least six entries once MagicGrass is used.
    /// </summary>
    public Sprite[] m_lowerSprites; 

    private Transform m_transform;
    public SpriteRenderer m_upperSpriteRender;
    public SpriteRenderer m_lowerSpriteRender;
    /// <summary>
    /// Only ScorchedPlace turns this renderer on; every other handled state turns it off.
    /// </summary>
    public SpriteRenderer m_lowerSpriteRender2;

    /// <summary>
    /// These flags are rewritten as a set on each setState call, so code elsewhere should read them
    /// and change them only through setState.
    /// </summary>
    public bool isEmpty = false;
    public bool isLock = false;
    public bool isBlocked = false;

    /// <summary>
    /// 是否被寒冰（雪）覆盖
    /// </summary>
    public bool isFrozen = false;

    /// <summary>
    /// Last state passed to setState, with ItemNull already stored as Normal; cleanBlock, cleanLock
    /// and setBossPosition branch on it.
    /// </summary>
    public M_SquareState SquareState = M_SquareState.Normal;

    public bool CanMove = true;

    /// <summary>
    /// Boss flags are kept apart from SquareState, so resetBossPosition can tell a square made into
    /// BossBlock by setBossPosition from one given that state directly.
    /// </summary>
    public bool isBossHurtPosition = false;
    public bool isBossPosition = false;

    public bool isModGrow = false;

    void Start()
    {

        m_transform = transform;
        // Both children must exist under this transform; if either is missing, GetComponent is
        // called on null and Start throws.
        m_upperSpriteRender = m_transform.FindChild("Upper").GetComponent<SpriteRenderer>();
        m_lowerSpriteRender = m_transform.FindChild("Lower").GetComponent<SpriteRenderer>();
    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// 变化方块状态
    /// </summary>
    /// <param name="newState"></param>
    public void setState(M_SquareState newState)
    {
        
      

        // ItemNull is never stored, so later switches on SquareState never see it.
        if (newState == M_SquareState.ItemNull)
        {
            SquareState = M_SquareState.Normal;
        }
        else
        {
            SquareState = newState;
        }

        // Any state whose enum value is 100 or more hides the square and marks it empty and
        // impassable without reaching the switch, so isLock keeps its old value and the renderers
        // are left as they were.
        if ((int)SquareState >= 100)
        {
            gameObject.SetActive(false);
            isEmpty = true;
            isBlocked = true;
            CanMove = false;
            isFrozen = false;
            return;
        }
        else
            gameObject.SetActive(true);

        switch (SquareState)
        {
            case M_SquareState.Normal:
                m_upperSpriteRender.enabled = false;
                m_lowerSpriteRender.enabled = false;
                m_lowerSpriteRender2.enabled = false;

                isEmpty = false;
                isBlocked = false;
                CanMove = true;
                isFrozen = false;

                isLock = false;
                break;
            // The three lock levels look alike here and differ only in how many cleanLock calls
            // clear them.
            case M_SquareState.Lock1:

                m_upperSpriteRender.enabled = false;
                m_lowerSpriteRender.enabled = false;
                m_lowerSpriteRender2.enabled = false;

                isEmpty = false;
                isBlocked = true;
                CanMove = false;
                isFrozen = false;

                isLock = true;
                break;
            case M_SquareState.Lock2:

                m_upperSpriteRender.enabled = false;
                m_lowerSpriteRender.enabled = false;
                m_lowerSpriteRender2.enabled = false;
              

                isEmpty = false;
                isBlocked = true;
                CanMove = false;
                isFrozen = false;

                isLock = true;
                break;
            case M_SquareState.Lock3:

                m_upperSpriteRender.enabled = false;
                m_lowerSpriteRender.enabled = false;
                m_lowerSpriteRender2.enabled = false;

                isEmpty = false;
                isBlocked = true;
                CanMove = false;
                isFrozen = false;

                isLock = true;
                break;
            // The four frozen levels differ only in sprite, taken from m_lowerSprites[0] to [3].
            // They stay passable and movable, with only isFrozen set.
            case M_SquareState.Frozen1:
                m_upperSpriteRender.enabled = false;
                m_lowerSpriteRender.enabled = true;
                m_lowerSpriteRender.sprite = m_lowerSprites[0];
                m_lowerSpriteRender2.enabled = false;

                isEmpty = false;
                isBlocked = false;
                CanMove = true;
                isFrozen = true;

                isLock = false;
                break;
            case M_SquareState.Frozen2:
				
                m_upperSpriteRender.enabled = false;
                m_lowerSpriteRender.enabled = true;
                m_lowerSpriteRender.sprite = m_lowerSprites[1];
                m_lowerSpriteRender2.enabled = false;

                isEmpty = false;
                isBlocked = false;
                CanMove = true;
                isFrozen = true;

                isLock = false;
                break;
            case M_SquareState.Frozen3:
				
                m_upperSpriteRender.enabled = false;
                m_lowerSpriteRender.enabled = true;
                m_lowerSpriteRender.sprite = m_lowerSprites[2];
                m_lowerSpriteRender2.enabled = false;

                isEmpty = false;
                isBlocked = false;
                CanMove = true;
                isFrozen = true;

                isLock = false;
                break;
            case M_SquareState.Frozen4:
				
                m_upperSpriteRender.enabled = false;
                m_lowerSpriteRender.enabled = true;
                m_lowerSpriteRender.sprite = m_lowerSprites[3];
                m_lowerSpriteRender2.enabled = false;

                isEmpty = false;
                isBlocked = false;
                CanMove = true;
                isFrozen = true;

                isLock = false;
                break;
            // Reaches the same result as the 100-or-more branch, but also clears isLock.
            case M_SquareState.Empty:
                gameObject.SetActive(false);
                isEmpty = true;
                isBlocked = true;
                CanMove = false;
                isFrozen = false;

                isLock = false;
                break;
            // The three block levels, like the three book levels below, have no sprite here and
            // stay blocked until cleanBlock steps them down to Normal.
            case M_SquareState.Block1:
				
                m_upperSpriteRender.enabled = false;
                m_lowerSpriteRender.enabled = false;
                m_lowerSpriteRender2.enabled = false;
              


                isEmpty = false;
                isBlocked = true;
                CanMove = false;
                isFrozen = false;

                isLock = false;
                break;
            case M_SquareState.Block2:
				
                m_upperSpriteRender.enabled = false;
                m_lowerSpriteRender.enabled = false;
                m_lowerSpriteRender2.enabled = false;
              

                isEmpty = false;
                isBlocked = true;
                CanMove = false;
                isFrozen = false;

                isLock = false;
                break;
            case M_SquareState.Block3:
				
                m_upperSpriteRender.enabled = false;
                m_lowerSpriteRender.enabled = false;
                m_lowerSpriteRender2.enabled = false;
               

                isEmpty = false;
                isBlocked = true;
                CanMove = false;
                isFrozen = false;

                isLock = false;
                break;
            // The boss's own square stays passable, unlike BossBlock below.
            case M_SquareState.Boss:

                m_upperSpriteRender.enabled = false;
                m_lowerSpriteRender.enabled = false;
                m_lowerSpriteRender2.enabled = false;
	
                isEmpty = false;
                isBlocked = false;
                CanMove = true;
                isFrozen = false;

                isLock = false;
                break;
            case M_SquareState.BossBlock:

                m_upperSpriteRender.enabled = false; 
                m_lowerSpriteRender.enabled = false;
                m_lowerSpriteRender2.enabled = false;

                isEmpty = false;
                isBlocked = true;
                CanMove = false;
                isFrozen = false;

                isLock = false;
                break;
            // Uses the second lower renderer rather than a lower sprite, and sets isFrozen like
            // the frozen states while staying movable.
            case M_SquareState.ScorchedPlace:

                m_upperSpriteRender.enabled = false;
                m_lowerSpriteRender.enabled = false;
                m_lowerSpriteRender2.enabled = true;

                isEmpty = false;
                isBlocked = false;
                CanMove = true;
                isFrozen = true;

                isLock = false;
                break;
            case M_SquareState.Book1:

                m_upperSpriteRender.enabled = false;
                m_lowerSpriteRender.enabled = false;
                m_lowerSpriteRender2.enabled = false;


                isEmpty = false;
                isBlocked = true;
                CanMove = false;
                isFrozen = false;

                isLock = false;
                break;
            case M_SquareState.Book2:

                m_upperSpriteRender.enabled = false;
                m_lowerSpriteRender.enabled = false;
                m_lowerSpriteRender2.enabled = false;


                isEmpty = false;
                isBlocked = true;
                CanMove = false;
                isFrozen = false;

                isLock = false;
                break;
            case M_SquareState.Book3:

                m_upperSpriteRender.enabled = false;
                m_lowerSpriteRender.enabled = false;
                m_lowerSpriteRender2.enabled = false;


                isEmpty = false;
                isBlocked = true;
                CanMove = false;
                isFrozen = false;

                isLock = false;
                break;
            case M_SquareState.SantaGift:

                m_upperSpriteRender.enabled = false;
                m_lowerSpriteRender.enabled = false;
                m_lowerSpriteRender2.enabled = false;


                isEmpty = false;
                isBlocked = true;
                CanMove = false;
                isFrozen = false;

                isLock = false;
                break;
            // Uses m_lowerSprites[5]; index 4 is not used by any case here.
            case M_SquareState.MagicGrass:

                m_upperSpriteRender.enabled = false;
                m_lowerSpriteRender.enabled = true;
	
                m_lowerSpriteRender.sprite = m_lowerSprites[5];
                m_lowerSpriteRender2.enabled = false;

                isEmpty = false;
                isBlocked = false;
                CanMove = true;
                isFrozen = false;

                isLock = false;
                break;

            // States not listed here, such as ItemNull after its remap to Normal, never reach this
            // point. Any other value leaves every flag and renderer as it was.
            default:
                break;
        }



    }

    /// <summary>
    /// 转为BossBlock
    /// </summary>
    public void setBossPosition()
    {
		
        isBossPosition = true;
		
        // Only Lock1 gets its child lock object removed. The empty catch swallows the
        // NullReferenceException thrown when no child named "Lock(Clone)" exists.
        switch (SquareState)
        {
            case M_SquareState.Lock1:
                try
                {
                    Destroy(transform.FindChild("Lock(Clone)").gameObject);
                }
                catch { }
                break;
            default:
                break;
        }
        // Any earlier state, whether lock, block, frozen or other, is replaced by BossBlock and is
        // not saved.
        setState(M_SquareState.BossBlock);
    }
    /// <summary>
    /// 重置BossBlock为正常状态
    /// </summary>
    public void resetBossPosition()
    {
        // Only squares marked by setBossPosition are reset, and they always return to Normal, not
        // to the state they had before.
        if (isBossPosition)
        {
            isBossPosition = false;
            setState(M_SquareState.Normal);
        }
    }

    /// <summary>
    /// 只有可受击的Boss Position，不占位置
    /// </summary>
    public void setBossHurtPosition()
    {
        // Only the flag is set; SquareState and the renderers are left as they are, so the square
        // keeps its current look and passability.
        isBossHurtPosition = true;

    }

    ///<summary>
    ///重置只有可受击的Boss Position
    ///</summary>
    public void resetBossHurtPosition()
    {
        if (isBossHurtPosition)
        {
            isBossHurtPosition = false;
        }
    }

    /// <summary>
    /// 变化Z轴坐标（此处使用localPosition）
    /// ,用于使BossHead遮挡BossPosition
    /// </summary>
    /// <param name="n"></param>
    public void setPositionZ(int n)
    {
        Vector3 m_localPos = m_upperSpriteRender.transform.localPosition;
        // The offset is counted from -9 in local space. For example, n = 3 gives z = -6 and n = 0
        // gives z = -9.
        m_localPos.z = -9 + n;
        m_upperSpriteRender.transform.localPosition = m_localPos;
    }


    /// <summary>
    /// 方块数量减一
    /// </summary>
    public void cleanBlock()
    {
		
        // Each call removes one layer: Block3 needs three calls to reach Normal. Lock, frozen and
        // other states are not changed.
        switch (SquareState)
        {
            case M_SquareState.Block3:
                setState(M_SquareState.Block2);
                break;
            case M_SquareState.Block2:
                setState(M_SquareState.Block1);
                break;
            case M_SquareState.Block1:
                setState(M_SquareState.Normal);
                break;
            case M_SquareState.Book3:
                setState(M_SquareState.Book2);
                break;
            case M_SquareState.Book2:
                setState(M_SquareState.Book1);
                break;
            case M_SquareState.Book1:
                setState(M_SquareState.Normal);
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// 锁格子数量减1
    /// </summary>
    public void cleanLock()
    {
		
        // Works like cleanBlock for the three lock levels; it ignores block and book states.
        switch (SquareState)
        {
            case M_SquareState.Lock3:
                setState(M_SquareState.Lock2);
                break;
            case M_SquareState.Lock2:
                setState(M_SquareState.Lock1);
                break;
            case M_SquareState.Lock1:
                setState(M_SquareState.Normal);
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Marks the square and shows the "Lower" renderer with whatever sprite it last had; setState
    /// is not called, so SquareState and the other flags stay as they were.
    /// </summary>
    public void setModGrow()
    {
        isModGrow = true;
        m_lowerSpriteRender.enabled = true;
    }
}
