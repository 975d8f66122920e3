/*
 * Drives the boss's Spine animation and passes its events on to the level. Start picks a skin from
 * the map index and registers this boss with LevelManager. state_End chains each one-shot
 * animation back into an idle loop, chosen by isBossSkillPartLife. state_Event turns "shifa" into
 * LaunchBossSkill, "zhenpin" into a screen shake and "BOSS" into a skin swap. The isDead flag, set
 * once by BeKilled, blocks most later transitions. Each kind of animation uses its own track: 1
 * idle, 2 hurt, 3 skill, 4 death or exit, 5 after-exit loop, 6 and 7 random, 8 block.
 */
using UnityEngine;
using System.Collections;
using Spine;
using DG.Tweening;

public class BossManager : MonoBehaviour {
	
	private SkeletonAnimation m_fogAnimation;
	private SkeletonAnimation m_animation;
    private LevelManager m_levelManager;
	private bool isDead = false;
    private bool isSkinChange = false;
	private bool isMoveMod = false;
	public GameObject m_BossFog;
    private bool isHurting = false;
    private bool isChangePos = false;
    /// <summary>
    /// Map index 5 maps to skin 5 and 6 maps to 5, in both cases the other way round. Index 8 uses
    /// skin "ZJ_1" and sets isSkinChange, so a later "BOSS" event switches it to "ZJ_8". The check
    /// for 8 runs after the swap, but a swapped value can never be 8.
    /// </summary>
    void Start () {
		int m_index = M_Functions.GetMapIndexFromLevel (M_GameData.getMapLevel ());
		m_animation = GetComponent<SkeletonAnimation> ();
        if (m_index == 5)
        {
            m_index = 6;
        }
        else if (m_index == 6)
        {
            m_index = 5;
        }
        if (m_index == 8)
        {
            isSkinChange = true;
            m_index = 1;
        }
        m_animation.skeleton.SetSkin("ZJ_" + m_index);
		m_animation.skeleton.SetSlotsToSetupPose();
        m_animation.state.Event += new Spine.AnimationState.EventDelegate(state_Event);
        m_animation.state.End += new Spine.AnimationState.StartEndDelegate(state_End);
        m_levelManager = LevelManager.Instance;
        m_levelManager.m_bossManager = this;
    }

    void state_End(Spine.AnimationState state, int trackIndex)
    {
		// The current track entry's string is matched against animation names.
		switch (state.GetCurrent (trackIndex).ToString ()) 
        {
			case "boss_tuichang":
				m_animation.state.SetAnimation (5, "boss_siwang_xunhuan", true);
            	break;
			case "boss_ruchang":
				if (isDead)
					return;
				m_animation.state.SetAnimation (1, "boss_xunhuan", true);
            	break;
			case "boss_beigongji":
				if (isDead)
					return;
                isHurting = false;
                if (m_levelManager.isBossSkillPartLife())
                {
                    m_animation.state.SetAnimation(1, "boss_xunhuan2", true);
                }
                else {
                    m_animation.state.SetAnimation(1, "boss_xunhuan", true);
                }
				break;
            case "boss_jineng":
            case "boss_fangyu":
				if (isDead)
					return;
				// A value below 20 plays boss_suiji and 20 to 39 plays boss_suiji2, both with a
				// sound. Anything else returns straight to idle.
				int a =  M_Functions.RandomInt(100);
				if (a < 20) {
					m_animation.state.SetAnimation(6, "boss_suiji", false);
                    LevelSounds.Instance.PlayAudio(M_Functions.M_AudioName.BOSS_Random);
				}
				else if (a < 40) {
					m_animation.state.SetAnimation(7, "boss_suiji2", false);
                    LevelSounds.Instance.PlayAudio(M_Functions.M_AudioName.BOSS_Random);
				}
				else {
					if (m_levelManager.isBossSkillPartLife()) {
						m_animation.state.SetAnimation(1, "boss_xunhuan2", true);
					}
					else {
						m_animation.state.SetAnimation(1, "boss_xunhuan", true);
					}
				}
				break;
            case "boss_suiji":
            case "boss_suiji2":
                if (isDead)
                    return;
				if (m_levelManager.isBossSkillPartLife()) {
					m_animation.state.SetAnimation(1, "boss_xunhuan2", true);
				}
				else {
					m_animation.state.SetAnimation(1, "boss_xunhuan", true);
				}
				break;
			case "boss_siwang":
				GameObject.Destroy(gameObject);
				break;
            // This end comes from the fog skeleton, which LaunchSkill subscribes to this same
            // handler.
            case "wu":
                if (m_fogAnimation != null)
                {
                    GameObject.Destroy(m_fogAnimation.gameObject);
                }
				break;
		}
	}

    /// <summary>
    /// The fog skeleton's events also arrive here. isChangePos is the value stored by the latest
    /// LaunchSkill.
    /// </summary>
    void state_Event(Spine.AnimationState state, int trackIndex, Spine.Event e)
    {
        if (e.ToString() == "shifa")
        {
            if (isDead)
                return;
            m_levelManager.LaunchBossSkill(isChangePos);
        }
		else if (e.ToString() == "zhenpin")
        {
            M_GamePlay.Instance.setBossPos();
            Debug.Log("震屏");
		}
		else if (e.ToString() == "BOSS") {
			if (isDead)
				return;
			m_animation.skeleton.SetSkin("ZJ_8");
			m_animation.skeleton.SetSlotsToSetupPose();
		}
    }

    public void BeHurt()
    {
        if (isDead)
            return;
        isHurting = true;
        m_animation.state.SetAnimation(2, "boss_beigongji", false);
    }

    /// <summary>
    /// Skipped while the hurt animation runs, so a block cannot cut it short.
    /// </summary>
    public void BlockHurt()
    {
        if (isHurting)
            return;
        if (isDead)
            return;
        m_animation.state.SetAnimation(8, "boss_fangyu", false);
    }

    /// <summary>
    /// Stores isChangePos for the later "shifa" event. For the skin-change boss it also spawns a
    /// fog effect that feeds the same handlers.
    /// </summary>
    public void LaunchSkill(bool isChangePos = false)
    {
        if (isDead)
            return;
        this.isChangePos = isChangePos;
        if (isSkinChange)
        {
            GameObject m_effect = GameObject.Instantiate(m_BossFog, transform.position, Quaternion.identity) as GameObject;
            m_fogAnimation = m_effect.GetComponent<SkeletonAnimation>();
			m_fogAnimation.state.End += new Spine.AnimationState.StartEndDelegate(state_End);
			m_fogAnimation.state.Event += new Spine.AnimationState.EventDelegate(state_Event);
        }
        m_animation.state.SetAnimation(3, "boss_jineng", false);
    }

    /// <summary>
    /// Clears the LevelManager reference at once, while IsBossDead is set by the coroutine 0.6 s
    /// later. The last boss on the map plays boss_siwang and is destroyed when it ends. Any other
    /// boss plays boss_tuichang and then loops boss_siwang_xunhuan.
    /// </summary>
    public void BeKilled(bool isLastBossInMap)
    {
        if (isDead)
            return;
        StartCoroutine(BossDead());
        isDead = true;
        m_levelManager.m_bossManager = null;
        if (isLastBossInMap)
        {
            m_animation.state.SetAnimation(4, "boss_siwang", false);
        }
        else
        {
            m_animation.state.SetAnimation(4, "boss_tuichang", false);
        }
    }

    IEnumerator BossDead()
    {
        yield return new WaitForSeconds(0.6f);
        m_levelManager.IsBossDead = true;
    }

    public void MovePosition(Vector2 m_Pos) {
		isMoveMod = true;
        transform.DOMove(m_Pos, 0.6f);
    }
}
