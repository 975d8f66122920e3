using UnityEngine;
using System.Collections.Generic;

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

    private readonly Dictionary<Transform, PoolType> m_Types = new Dictionary<Transform, PoolType>();
    private readonly List<Transform> m_Free = new List<Transform>();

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
        Transform item = m_Free.Find(t => m_Types[t] == type);
        if (item != null)
        {
            m_Free.Remove(item);
        }
        else
        {
            item = ((GameObject)Instantiate(m_Prefabs[(int)type], pos, rot)).transform;
            item.parent = transform;
            m_Types[item] = type;
        }
        item.position = pos;
        item.rotation = rot;
        item.gameObject.SetActive(true);
        return item;
    }

    public void DespawnItem(Transform item)
    {
        if (!item.gameObject.activeSelf)
        {
            return;
        }
        item.gameObject.SetActive(false);
        m_Free.Add(item);
    }
}
