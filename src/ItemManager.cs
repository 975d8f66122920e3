using UnityEngine;
using DG.Tweening;

/// <summary>
/// On every item of the board: its colour, type, power and state, and the small animations the
/// board scripts play on it. Its "Item" child carries the item's renderer and power badge.
/// </summary>
public class ItemManager : MonoBehaviour
{
    public M_ItemColor m_Color;
    public M_ItemType ItemType = M_ItemType.Normal;
    public int m_Power = 1;
    public M_ItemAnimState AnimState = M_ItemAnimState.stay;

    /// <summary>
    /// The clicked item swells while it stays selected.
    /// </summary>
    public void ClickedStart()
    {
        transform.DOScale(1.15f, 0.15f);
    }

    public void ClickedEnd()
    {
        transform.DOScale(1f, 0.15f);
    }

    /// <summary>
    /// Sets a five-match item upright again.
    /// </summary>
    public void StopFiveMarchDance()
    {
        transform.localRotation = Quaternion.identity;
    }

    /// <summary>
    /// A flying item is listed in M_GamePlay.flyItems until it lands or is destroyed.
    /// </summary>
    public void waitFlying(bool isFlying)
    {
        if (!M_GamePlay.Instance.flyItems.Contains(gameObject))
        {
            M_GamePlay.Instance.flyItems.Add(gameObject);
        }
    }

    void OnDestroy()
    {
        if (M_GamePlay.Instance != null)
        {
            M_GamePlay.Instance.flyItems.Remove(gameObject);
        }
    }

    /// <summary>
    /// Nearer the blast the item swells more; it is back to stay when the wave has passed.
    /// </summary>
    public void explosionWave(int strength)
    {
        transform.DOPunchScale(Vector3.one * 0.05f * strength, 0.3f, 1, 1f).OnComplete(() =>
        {
            if (AnimState == M_ItemAnimState.wave)
            {
                AnimState = M_ItemAnimState.stay;
            }
        });
    }

    /// <summary>
    /// A square-march item flies above the board.
    /// </summary>
    public void startSquareMarchFly()
    {
        SetItemLayer(150);
    }

    /// <summary>
    /// Adds to the power and shows it on the badge.
    /// </summary>
    public void tryChangePower(int n)
    {
        m_Power += n;
        Transform m_text = transform.FindChild("Item/Corner(Clone)/CornerText");
        if (m_text != null)
        {
            m_text.GetComponent<TextMesh>().text = m_Power.ToString();
        }
    }

    /// <summary>
    /// A bomb box shrinks away.
    /// </summary>
    public void BombClearance()
    {
        AnimState = M_ItemAnimState.dead;
        transform.DOScale(0, 0.2f).OnComplete(() =>
        {
            Destroy(gameObject);
        });
    }

    /// <summary>
    /// A squash and stretch that ends at the item's size; vibrato adds bounces.
    /// </summary>
    public void Punch(int vibrato)
    {
        transform.DOPunchScale(new Vector3(0.2f, -0.2f, 0), 0.3f, vibrato, 1f);
    }

    public void SetItemLayer(int order)
    {
        transform.FindChild("Item").GetComponent<Renderer>().sortingOrder = order;
    }

    /// <summary>
    /// While a tool is chosen, a click on the item aims it.
    /// </summary>
    void OnMouseUp()
    {
        if (M_GamePlay.Instance.m_gameState == M_GameState.useTools)
        {
            M_GamePlay.Instance.ClickUp(transform.gameObject);
        }
    }
}
