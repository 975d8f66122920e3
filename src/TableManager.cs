using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One slot of the prize wheel: turned to its place, showing its reward, marked when rare.
/// </summary>
public class TableManager : MonoBehaviour
{
    public Image m_RewardImage;
    public GameObject m_RareMark;

    public void InitReward(int tablePos, Sprite m_sprite, int rewardId, bool isRare)
    {
        transform.localRotation = Quaternion.Euler(0, 0, -tablePos * 45);
        m_RewardImage.sprite = m_sprite;
        m_RareMark.SetActive(isRare);
    }
}
