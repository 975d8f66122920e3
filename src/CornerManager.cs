using UnityEngine;

/// <summary>
/// An item's power badge. It sits on the item's "Item" child; its "CornerText" child shows the
/// power.
/// </summary>
public class CornerManager : MonoBehaviour
{
    /// <summary>
    /// Puts the badge on the item and adds the power to it.
    /// </summary>
    public void setCorner(GameObject m_item, int power)
    {
        transform.parent = m_item.transform.FindChild("Item");
        transform.localPosition = new Vector3(50, -50, -1);
        transform.localScale = Vector3.one;
        m_item.GetComponent<ItemManager>().tryChangePower(power);
    }
}
