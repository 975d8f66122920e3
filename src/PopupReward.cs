using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The prize wheel's popup: shows the prize and its count. The claim button grants it, the double
/// button grants twice as much; either closes the popup.
/// </summary>
public class PopupReward : MonoBehaviour
{
    public GameObject m_Panel;
    public Image m_RewardImage;
    public Text m_CountText;
    public GameObject m_ClaimButton, m_DoubleButton;

    private TurnTableManager m_Owner;
    private bool isClaimed = false;

    public void InitRewardPopup(TurnTableManager owner, Sprite m_sprite, int count)
    {
        m_Owner = owner;
        m_RewardImage.sprite = m_sprite;
        m_CountText.text = "x" + count;
        EventTriggerListener.Get(m_ClaimButton).onClick = OnButtonClick;
        EventTriggerListener.Get(m_DoubleButton).onClick = OnButtonClick;
        UIMovement.GetInstance().UI_MoveIn_Popup(m_Panel);
    }

    /// <summary>
    /// The prize is granted once, whichever button comes first.
    /// </summary>
    private void OnButtonClick(GameObject go)
    {
        if (isClaimed)
        {
            return;
        }
        isClaimed = true;
        UIMovement.GetInstance().UI_MoveOut_Popup(m_Panel);
        m_Owner.RewardClaimed(go == m_DoubleButton);
    }
}
