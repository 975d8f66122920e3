/*
 * Shows or hides the boss blood segment held in the child "full" Image. Hiding and refilling each
 * spawn a pooled effect, which is given an animation action and this component. SetSkillBlood
 * swaps the fill sprite for skill segments.
 */
using UnityEngine;
using UnityEngine.UI;

public class BloodManager : MonoBehaviour {
	
	private Image Ring;
	private Image m_Blood;
	public bool isDamaged = false;
	public Sprite m_skillBloodSprite;
	
    /// <summary>
    /// Caches the fill image and shrinks the whole segment to 85% of its authored size.
    /// </summary>
    void Start()
    {
		m_Blood = transform.FindChild("full").GetComponent<Image>();
        transform.localScale = Vector2.one * 0.85f;
    }
	
	/// <summary>
	/// Disabling only hides the root Image. The fill sprite is swapped only when enabling, and is
	/// never restored.
	/// </summary>
	public void SetSkillBlood(bool isSkillBlood) {
		GetComponent<Image>().enabled = isSkillBlood;
		if (isSkillBlood) {
			transform.FindChild("full").GetComponent<Image>().sprite = m_skillBloodSprite;
		} 
	}
	
	public void damageIt() {
		GameObject m_effect = PoolMaster.GetInstance().SpawnItem(PoolType.MultyExplosionEffect, transform.position, Quaternion.identity).gameObject;
		m_effect.GetComponent<MultyExPlosionEffect>().setAnimation(new M_Functions.AniamtionAction().Boss_LossBlood, this);
		m_effect.GetComponent<MeshRenderer>().sortingOrder = 300;
	}

	/// <summary>
	/// Looks up the fill image again when it is null, so this also works if it runs before Start.
	/// </summary>
	public void _DoDamage () {
		if (m_Blood == null) {
			m_Blood = transform.FindChild("full").GetComponent<Image>();
		}
        m_Blood.enabled = false;
    }
	
	public void fillBlood() {
		isDamaged = false;
		GameObject m_effect = PoolMaster.GetInstance().SpawnItem(PoolType.MultyExplosionEffect, transform.position, Quaternion.identity).gameObject;
		m_effect.GetComponent<MultyExPlosionEffect>().setAnimation(new M_Functions.AniamtionAction().Boss_AddBlood, this);
        m_effect.GetComponent<MeshRenderer>().sortingOrder = 300;
	}
	
	/// <summary>
	/// Has no such lookup, so it needs Start or _DoDamage to have cached m_Blood first.
	/// </summary>
	public void _DoFill() {
		m_Blood.enabled = true;
	}
}
