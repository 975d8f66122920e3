using UnityEngine;

/// <summary>
/// The map's head bar. Its prize wheel button animates while a spin is free.
/// </summary>
public class HeadInMap : MonoBehaviour
{
    public static HeadInMap Instance;

    public Animation m_TurnRewardButton;

    void Awake()
    {
        Instance = this;
    }

    void Start()
    {
        RefreshTurnRewardButtonAnimation();
    }

    public void RefreshTurnRewardButtonAnimation()
    {
        m_TurnRewardButton.enabled = M_GameData.GetTurnRewardCosts() < 1;
    }
}
