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
    /// Indexed by PoolType: every effect made for the type, and those of them free to hand out.
    /// </summary>
    private ArrayList[] m_Made;
    private ArrayList[] m_Free;

    void Awake()
    {
        instance = this;
        int count = System.Enum.GetValues(typeof(PoolType)).Length;
        m_Made = new ArrayList[count];
        m_Free = new ArrayList[count];
        for (int i = 0; i < count; i++)
        {
            m_Made[i] = new ArrayList();
            m_Free[i] = new ArrayList();
        }
    }

    public static PoolMaster GetInstance()
    {
        return instance;
    }

    public Transform SpawnItem(PoolType type, Vector3 pos, Quaternion rot)
    {
        Transform item;
        if (m_Free[(int)type].Count > 0)
        {
            item = (Transform)m_Free[(int)type][0];
            m_Free[(int)type].RemoveAt(0);
        }
        else
        {
            item = ((GameObject)Instantiate(m_Prefabs[(int)type], pos, rot)).transform;
            item.parent = transform;
            m_Made[(int)type].Add(item);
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
        for (int i = 0; i < m_Made.Length; i++)
        {
            if (m_Made[i].Contains(item))
            {
                m_Free[i].Add(item);
            }
        }
    }
}
