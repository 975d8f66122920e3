using UnityEngine;
using System.Collections;

/// <summary>
/// One pool of effects per PoolType, filled from the Inspector's prefabs. A despawned effect is
/// switched off and handed out again by the next spawn of its type.
/// </summary>
public class PoolMaster : MonoBehaviour
{
    private static PoolMaster instance;

    /// <summary>
    /// Indexed by PoolType.
    /// </summary>
    public GameObject[] m_Prefabs;

    /// <summary>
    /// Every effect made, and the PoolType of each; a switched-off one is free to hand out.
    /// </summary>
    private ArrayList m_Items = new ArrayList(), m_Types = new ArrayList();

    void Awake()
    {
        instance = this;
    }

    public static PoolMaster GetInstance()
    {
        return instance;
    }

    public Transform SpawnItem(PoolType type, Vector3 pos, Quaternion rot)
    {
        Transform item = null;
        for (int i = 0; i < m_Items.Count && item == null; i++)
        {
            if ((PoolType)m_Types[i] == type && !((Transform)m_Items[i]).gameObject.activeSelf)
            {
                item = (Transform)m_Items[i];
            }
        }
        if (item == null)
        {
            item = ((GameObject)Instantiate(m_Prefabs[(int)type], pos, rot)).transform;
            item.parent = transform;
            m_Items.Add(item);
            m_Types.Add(type);
        }
        item.position = pos;
        item.rotation = rot;
        item.gameObject.SetActive(true);
        return item;
    }

    public void DespawnItem(Transform item)
    {
        item.gameObject.SetActive(false);
    }
}
