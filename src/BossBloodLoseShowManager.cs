using UnityEngine;
using DG.Tweening;

/// <summary>
/// The pooled "-n" shown over the boss when it loses life: it rises, fades, and goes back to the
/// pool.
/// </summary>
public class BossBloodLoseShowManager : MonoBehaviour
{
    private const float ShowTime = 0.8f;

    public void setBloodLose(int n)
    {
        TextMesh m_text = GetComponent<TextMesh>();
        m_text.text = "-" + n;
        m_text.color = Color.white;
        MyDotweenAdd.FadeTo(gameObject, 0f, ShowTime);
        transform.DOMove(transform.position + new Vector3(0, 100, 0), ShowTime);
        Common_Expand.delayCall(this, () =>
        {
            PoolMaster.GetInstance().DespawnItem(transform);
        }, ShowTime);
    }
}
