/*
 * Plays the Spine animation of a tool launched in M_GamePlay and reacts to its timeline events and
 * animation ends. Start picks the launch animation from the current tool type unless
 * InitToolAnimation or InitExhangeHand ran first. state_Event and state_End then chain the next
 * animation, call back into M_GamePlay at set points, and destroy the object after a closing
 * animation. For the exchange hand, the Spine hand having finished moving in and the StartExchange
 * call may happen in either order, and the isReadyToExchange, isAllowToExchange and
 * waitExchangeTime flags make sure the move only starts once both have happened.
 */
using UnityEngine;
using System.Collections;
using Spine;
using DG.Tweening;

public class ToolAnimation : MonoBehaviour
{
    /// <summary>
    /// 当前工具的spine动画
    /// </summary>
    private SkeletonAnimation m_animation;

    /// <summary>
    /// 是否被初始化
    /// </summary>
    private bool isInit = false;

    /// <summary>
    /// 道具转移的点
    /// </summary>
    private Transform m_ItemBone;

    /// <summary>
    /// 被转移的物体
    /// </summary>
    private Transform m_FollowItem;

    /// <summary>
    /// Cached from M_GamePlay.Instance in Start; the event and end handlers use it, so they rely on
    /// Start having run.
    /// </summary>
    private M_GamePlay m_gamePlay;

    /// <summary>
    /// 是否准备好交换
    /// </summary>
    private bool isReadyToExchange = false;

    /// <summary>
    /// 是否允许交换
    /// </summary>
    private bool isAllowToExchange = false;

    /// <summary>
    /// Set once by StopExchangeHand and never cleared. It stops the hand from picking the item up
    /// again or restarting its loop.
    /// </summary>
    private bool isExchangeCancle = false;


    /// <summary>
    /// 交换前坐标
    /// </summary>
    [HideInInspector]
    public Vector2 m_ExchangeOrigPos;

    /// <summary>
    /// 交换的目标点坐标
    /// </summary>
    [HideInInspector]
    public Vector2 m_ExchangeTargetPos;

    /// <summary>
    /// 需要缓冲等待的时间
    /// </summary>
    private float waitExchangeTime = 0;

    /// <summary>
    /// Raised after each SetAnimation call, so every new animation is queued on a new, higher track
    /// rather than replacing the current one.
    /// </summary>
    private int index = 1;

    void Start()
    {
        m_gamePlay = M_GamePlay.Instance;
        m_animation = GetComponent<SkeletonAnimation>();
        // An Init method called before Start has already chosen the animation; in that case the
        // switch is skipped, but the event handlers below are still attached.
        if (!isInit)
            switch (m_gamePlay.m_tool_Type)
            {
                case M_Tool_Type.Hammer:
                    m_animation.AnimationName = M_Functions.Tool_Hammer_Launch;
                    break;
                case M_Tool_Type.FlyBroom:
                    m_animation.AnimationName = M_Functions.Tool_FlyBroom_Launch;
                    break;
                case M_Tool_Type.MagicCap:
                    m_animation.state.SetAnimation(index++, M_Functions.Tool_MagicCap_Launch_In, false);
                    LevelSounds.Instance.PlayAudio(M_Functions.M_AudioName.Audio_Tool + "5");
                    break;
                case M_Tool_Type.ResetAllItems:
                    m_animation.state.SetAnimation(index++, M_Functions.Tool_Mirror_Launch_Top, false);
                    LevelSounds.Instance.PlayAudio(M_Functions.M_AudioName.Audio_Tool + "4");
                    break;
                case M_Tool_Type.ExchangeItems:
                    m_animation.AnimationName = M_Functions.Tool_Hand_Launch_In;
                    // The hand is mirrored on the right half of the screen (x > 0) so that it
                    // reaches in from that side.
                    if (transform.position.x > 0)
                        transform.localRotation = Quaternion.Euler(0, 180, 0);
                    transform.DOMove(transform.position + Vector3.down * 50, 0.5f);
                    break;
                default:
                    break;
            }
        m_animation.state.End += new Spine.AnimationState.StartEndDelegate(state_End);
        m_animation.state.Event += new Spine.AnimationState.EventDelegate(state_Event);
    }

    void state_Event(Spine.AnimationState state, int trackIndex, Spine.Event e)
    {
        // Events are matched by name, so these strings must match the event names in the Spine
        // data.
        switch (e.ToString())
        {
            case "yuanjian_baozha":
                // Fires the tool's effect at this point in the animation rather than when the tool
                // is launched.
                m_gamePlay.LaunchTool();
                if (m_gamePlay.m_tool_Type == M_Tool_Type.FlyBroom)
                    LevelSounds.Instance.PlayAudio(M_Functions.M_AudioName.Audio_Tool + "3");
                else
                    LevelSounds.Instance.PlayAudio(M_Functions.M_AudioName.Audio_Tool + "1");
                break;
            case "yuanjian_F":
                break;
            case "yuanjian_Z":
                // After a cancel the item is already held by StopExchangeHand, so this pickup is
                // skipped.
                if (isExchangeCancle)
                    break;
                m_FollowItem.parent = m_ItemBone;
                // Puts the item at the hand's bone with z at -50, which pushes it forward; its
                // layer is raised from 100 to 101 while it is carried.
                m_FollowItem.localPosition = new Vector3(0, 0, -50);
                m_FollowItem.GetComponent<ItemManager>().SetItemLayer(101);
                m_FollowItem.DOScale(Vector2.one* 1.3f, 0.2f);
                break;
            case "yuanjian_DL":
            
               
                if (!Common_Expand.isTimeLock("isExchangeToolAudioPlay", 0.2f))
                    LevelSounds.Instance.PlayAudio(M_Functions.M_AudioName.Audio_Tool + "2");
                m_FollowItem.parent = this.m_gamePlay.transform;
                // Turns the target position into ItemPool indices by dividing by UnitScale,
                // rounding, and adding 4 to both axes. For example, with a UnitScale of 80, x =
                // -160 gives -2 and then index 2.
                Vector2 m_pos = new Vector2(Mathf.RoundToInt(m_ExchangeTargetPos.x * 1.0f / m_gamePlay.UnitScale), Mathf.RoundToInt(m_ExchangeTargetPos.y * 1.0f / m_gamePlay.UnitScale)) + Vector2.one * 4;
                
                // The item is stored in the pool at its new cell before it is shown there, so
                // board code sees it in place at once.
                m_gamePlay.ItemPool[(int)m_pos.x, (int)m_pos.y] = m_FollowItem.gameObject;

                m_FollowItem.localRotation = Quaternion.identity;
                m_FollowItem.localPosition = m_ExchangeTargetPos;
                m_FollowItem.GetComponent<ItemManager>().SetItemLayer(100);
                Common_Expand.delayCall(this, () =>
                {
                    // Delayed by 0.05 s, after the item has been moved back to layer 100 at its
                    // new position.
                    m_FollowItem.GetComponent<ItemManager>().Punch(0);
                }, 0.05f);
                // Tells M_GamePlay that this hand has put its item down.
                m_gamePlay.stopEchangeHand();
                break;
            case "yuanjian_R":
                m_FollowItem.DOScale(Vector2.one, 0.1f);
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// 初始化为雷达动画
    /// </summary>
    /// <param name="m_AnimationName"></param>
    public void InitToolAnimation(string m_AnimationName)
    {
        // Setting isInit makes Start skip its tool-type switch, so this animation name is kept.
        isInit = true;
        m_animation = GetComponent<SkeletonAnimation>();
        m_animation.AnimationName = m_AnimationName;
    }

    /// <summary>
    /// 初始化为交换道具的手
    /// </summary>
    /// <param name="m_item"></param>
    public void InitExhangeHand(GameObject m_item)
    {
        isInit = true;
        // The item's world position is used as both the start and the target until StartExchange
        // sets the real target.
        m_ExchangeOrigPos = m_item.transform.position;
        m_ExchangeTargetPos = m_ExchangeOrigPos;
        m_ItemBone = transform.FindChild("ItemBone");
        m_FollowItem = m_item.transform;
        m_animation = GetComponent<SkeletonAnimation>();
        m_animation.AnimationName = M_Functions.Tool_Hand_Launch_In;
        if (transform.position.x > 0)
            transform.localRotation = Quaternion.Euler(0, 180, 0);
    }

    /// <summary>
    /// 动画结束时处理
    /// </summary>
    /// <param name="state"></param>
    /// <param name="trackIndex"></param>
    private void state_End(Spine.AnimationState state, int trackIndex)
    {
        // Checks the name of the entry that just ended on this track to decide what comes next.
        string m_name = state.GetCurrent(trackIndex).ToString();
        if (m_name == M_Functions.Tool_Hammer_Launch || m_name == M_Functions.Tool_FlyBroom_Launch ||
            m_name == M_Functions.Tool_MagicCap_Launch_Out || m_name == M_Functions.Tool_Mirror_Launch_Bottom ||
            m_name == M_Functions.Tool_Mirror_Launch_Middle || m_name == M_Functions.Tool_Mirror_Launch_Top ||
            m_name == M_Functions.Tool_Hand_Move_Out)
            Destroy(gameObject);
        else if (m_name == M_Functions.Tool_MagicCap_Launch_In)
        {
            m_animation.state.SetAnimation(index++, M_Functions.Tool_MagicCap_Launch_Loop, true);
            // The magic cap's effect starts once its intro ends; its loop then runs until
            // StopMagicCap is called.
            m_gamePlay.LaunchTool();
        }
        else if (m_name == M_Functions.Tool_Hand_Launch_In)
        {
            m_animation.state.SetAnimation(index++, M_Functions.Tool_Hand_Move_In, false);

        }
        else if (m_name == M_Functions.Tool_Hand_Move_In)
        {
            if (isExchangeCancle)
                return;
            // The hand has finished moving in. If StartExchange was already called, the move
            // starts now, after what is left of waitExchangeTime.
            isReadyToExchange = true;
            m_animation.state.SetAnimation(index++, M_Functions.Tool_Hand_Move_Loop, true);
            if (isAllowToExchange)
                StartCoroutine(_ExchangeItem(waitExchangeTime));
        }
    }

    /// <summary>
    /// 停下魔法帽动画
    /// </summary>
    public void StopMagicCap()
    {
        // Playing the out animation leads to the object being destroyed in state_End when it ends.
        m_animation.state.SetAnimation(index++, M_Functions.Tool_MagicCap_Launch_Out, false);
    }

    /// <summary>
    /// 停止交换手的动画
    /// </summary>
    public void StopExchangeHand()
    {
        // Returns at once if already stopped, so the out animation and the pickup happen only
        // once.
        if (isExchangeCancle)
            return;
        isExchangeCancle = true;
        m_animation.state.SetAnimation(index++, M_Functions.Tool_Hand_Move_Out, false);
        // The item rides on the hand's bone while the out animation plays, grows to 1.4 times its
        // size over 0.7 s, and moves to layer 101.
        m_FollowItem.parent = m_ItemBone;
        m_FollowItem.localPosition = new Vector3(0, 0, -50);
        m_FollowItem.GetComponent<ItemManager>().SetItemLayer(101);
        m_FollowItem.DOScale(Vector2.one * 1.4f, 0.7f); 
    }

    /// <summary>
    /// 开始交换动画
    /// </summary>
    public void StartExchange(Vector3 m_pos, bool isFirstHand)
    {
        m_ExchangeTargetPos = m_pos;
        isAllowToExchange = true;
        // If the hand is already looping it waits a fixed 2 s before moving. Otherwise the first
        // hand sets a 2 s countdown, which Update runs down until the hand is ready. For example,
        // a hand that becomes ready 0.5 s later waits 1.5 s.
        if (isReadyToExchange)
            StartCoroutine(_ExchangeItem(2));
        else if(isFirstHand)
            waitExchangeTime = 2f;
    }

    /// <summary>
    /// 延迟交换道具
    /// </summary>
    /// <param name="waitTime"></param>
    /// <returns></returns>
    private IEnumerator _ExchangeItem(float waitTime)
    {
        float m_length = (m_ExchangeTargetPos - m_ExchangeOrigPos).magnitude;
        // If the target is 50 units or less from the start, nothing happens and the hand keeps
        // looping.
        if (m_length > 50f)
        {
            yield return new WaitForSeconds(waitTime);
            Vector3[] m_MovePaths = new Vector3[3];
            m_MovePaths[0] = m_ExchangeOrigPos;
            m_MovePaths[2] = m_ExchangeTargetPos;
            // The middle point lies 30 % of the way from start to target, pushed sideways by 0.2
            // times the start-to-target vector turned 90 degrees. For example, from (0,0) to
            // (200,0) it is (60,0) + (0,40) = (60,40).
            m_MovePaths[1] = new Vector2((m_ExchangeOrigPos.y - m_ExchangeTargetPos.y), (m_ExchangeTargetPos.x - m_ExchangeOrigPos.x)) * 0.2f
                + m_ExchangeOrigPos * 0.7f + m_ExchangeTargetPos * 0.3f;
            // The time grows with distance: 200 units give 1.5 × 200 / 2000 = 0.15 s.
            float moveTime = 1.5f * m_length / 2000f;
            transform.DOPath(m_MovePaths, moveTime, PathType.CatmullRom, PathMode.Full3D, 10).SetEase(Ease.OutSine);
            // The hand stops at 80 % of the path time, so the out animation and the pickup begin
            // just before the hand reaches the target.
            yield return new WaitForSeconds(moveTime * 0.8f);
            StopExchangeHand();
        }
    }

    void Update()
    {
        // Counts down only while the hand is not yet ready and never goes below 0, so state_End
        // gets whatever part of the delay is left.
        if (waitExchangeTime > 0 && !isReadyToExchange)
        {
            waitExchangeTime -= Time.deltaTime;
            if (waitExchangeTime < 0)
                waitExchangeTime = 0;
        }
    }
}
