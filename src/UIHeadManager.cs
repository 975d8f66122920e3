using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The level's head: the goal icons that collected items fly to, and the goal counts beside them.
/// </summary>
public class UIHeadManager : MonoBehaviour
{
    public Transform[] m_GoalIcons;
    public Transform m_HeroIcon;
    public Text[] m_GoalTexts;
    /// <summary>
    /// Collected so far for goal slots 1 to 3, never past the slot's target.
    /// </summary>
    public int[] m_Collected = new int[3];

    /// <summary>
    /// The share of a goal slot (1..3) collected.
    /// </summary>
    public float CollectRate(int slot)
    {
        return (float)m_Collected[slot - 1] / LevelManager.Instance.m_CollectionTargets[slot - 1];
    }

    public void AddCollect(int slot, int amount)
    {
        int target = LevelManager.Instance.m_CollectionTargets[slot - 1];
        m_Collected[slot - 1] = Mathf.Min(m_Collected[slot - 1] + amount, target);
        m_GoalTexts[slot - 1].text = m_Collected[slot - 1] + "/" + target;
    }
}
