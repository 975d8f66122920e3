using UnityEngine;

/// <summary>
/// The pooled multi-explosion effect. setAnimation plays one animation; when it ends the effect
/// tells its boss health marker (if any) and goes back to the pool.
/// </summary>
public class MultyExPlosionEffect : MonoBehaviour
{
    private SkeletonAnimation m_animation;
    private BloodManager m_Owner;
    private string m_Playing;

    public void setAnimation(string anim)
    {
        setAnimation(anim, null);
    }

    public void setAnimation(string anim, BloodManager owner)
    {
        if (m_animation == null)
        {
            m_animation = GetComponent<SkeletonAnimation>();
            m_animation.state.End += state_End;
        }
        m_Owner = owner;
        m_Playing = anim;
        m_animation.state.SetAnimation(0, anim, false);
    }

    void state_End(Spine.AnimationState state, int trackIndex)
    {
        string m_name = state.GetCurrent(trackIndex).ToString();
        if (m_name != m_Playing)
        {
            return;
        }
        m_Playing = null;
        M_Functions.AniamtionAction m_actions = new M_Functions.AniamtionAction();
        if (m_Owner != null && m_name == m_actions.Boss_LossBlood)
        {
            m_Owner._DoDamage();
        }
        else if (m_Owner != null && m_name == m_actions.Boss_AddBlood)
        {
            m_Owner._DoFill();
        }
        PoolMaster.GetInstance().DespawnItem(transform);
    }
}
