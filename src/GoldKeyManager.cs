/*
 * Implements a collectible key lying under frozen floor cells. setKeyPosition records the floor
 * points the key covers. CheckFree reads their isFrozen flags and moves the key into
 * LevelManager's visible list once any point thaws. When every point has thawed, CollectKey flies
 * the key to its collection slot and adds it to the count. The key stays in M_GamePlay.flyItems
 * until it is destroyed.
 */
using UnityEngine;
using System.Collections;
using System;
using DG.Tweening;

public class GoldKeyManager : MonoBehaviour {

	public Sprite m_smallKey;
	public GameObject m_KeyFind;

	private SquareManager[,] m_floorPool;
	private Transform m_transform;
	private M_GamePlay m_gamePlay;
	private M_ItemColor m_Collections = M_ItemColor.Key_B;
	private bool isCollected = false;
	private float UnitScale = 160.0f;
	private bool isSmall = false;
	private Vector2 m_Pos;
	private LevelManager m_levelManager;
	private GameObject m_GameObject;
	private ArrayList m_checkPositions = new ArrayList();
	
	// Use this for initialization
	void Start () {
		m_gamePlay = M_GamePlay.Instance;
        m_floorPool = m_gamePlay.FloorPool;
        UnitScale = m_gamePlay.UnitScale;
        m_transform = transform;
		m_levelManager = LevelManager.Instance;
		m_GameObject = transform.gameObject;
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	/// <summary>
	/// Small keys switch to the Key_S type and the small sprite.
	/// </summary>
	public void setKeyPosition(bool m_isSmall, Vector2 m_pos) {
		m_Pos = m_pos;
		isSmall = m_isSmall;
		if (isSmall) {
			m_Collections = M_ItemColor.Key_S;
		}
		// This reads the quaternion's z component, not an angle. It is 0 at 0° and 1 at 180°, so
		// both of those count as upright. For example, 90° gives about 0.707 and takes the rotated
		// branch.
		float rotate = transform.localRotation.z;
		if (isSmall == true) {
			GetComponent<SpriteRenderer>().sprite = m_smallKey;
		}
		if (rotate == 0.0f || rotate == 1.0f) {
			if (isSmall == false) {
				// For an upright large key at (3,4) this adds (3.5,3), (2.5,3), (3.5,4), (2.5,4),
				// (3.5,5) and (2.5,5).
				for (int i = -1; i < 2; i++) {
					m_checkPositions.Add(m_pos + new Vector2(0.5f, i));
					m_checkPositions.Add(m_pos + new Vector2(-0.5f, i));
				}
			}
			else {
				// For a small key at (3,4) this adds (3,4.5) and (3,3.5).
				m_checkPositions.Add(m_pos + new Vector2(0, 0.5f));
				m_checkPositions.Add(m_pos + new Vector2(0, -0.5f));
			}
		}
		else {
			if (isSmall == false) {
				for (int i = -1; i < 2; i++) {
					m_checkPositions.Add(m_pos + new Vector2(i, 0.5f));
					m_checkPositions.Add(m_pos + new Vector2(i, -0.5f));
				}
			}
			else {
				m_checkPositions.Add(m_pos + new Vector2(0.5f, 0));
				m_checkPositions.Add(m_pos + new Vector2(-0.5f, 0));
			}
		}
	}
	
	public bool CheckFree() {
		if (isCollected) {
			return false;
		}
		// isFree records that at least one point has thawed, and isFrozening that at least one is
		// still frozen. A partly thawed key is revealed but not collected.
		bool isFree = false;
		bool isFrozening = false;
		for (int i = 0; i < m_checkPositions.Count; i++) {
			Vector2 m_pos = (Vector2)m_checkPositions[i];
			// Check points may sit on half cells, so FloorToInt picks the floor cell; a point outside
			// the pool throws IndexOutOfRange.
			if (m_floorPool[Mathf.FloorToInt(m_pos.x), Mathf.FloorToInt(m_pos.y)].isFrozen == false) {
				isFree = true;
			}
			else {
				isFrozening = true;
			}
		}
		if (isFree) {
			// The Contains checks stop repeated calls from moving the same position twice.
			if (m_levelManager.m_KeyPoses.Contains(m_Pos) && !m_levelManager.m_KeyVisablePoses.Contains(m_Pos)) {
				m_levelManager.m_KeyPoses.Remove(m_Pos);
				m_levelManager.m_KeyVisablePoses.Add(m_Pos);
			}
		}
		if (isFrozening) {
			return false;
		}
		// An empty list leaves both flags false, so the key is collected immediately.
		isCollected = true;
		StartCoroutine(CollectKey());

		return true;

	}

	IEnumerator CollectKey() {
		if (!M_GamePlay.Instance.flyItems.Contains(m_GameObject)) {
			M_GamePlay.Instance.flyItems.Add(m_GameObject);
		}
		// Slot 1 is the default. The key goes to slot 2 only when its type matches LevelManager's
		// second collection entry.
		int index = 1;
		Vector2 m_TargetPos = LevelManager.Instance.m_CollectionPos1;
		if (m_Collections == LevelManager.Instance.m_Collections[1]) {
			index = 2;
			m_TargetPos = LevelManager.Instance.m_CollectionPos2;
		}
		GetComponent<SpriteRenderer>().sortingOrder = 250;
		// This jitter of 0.95 to 1.05 scales every duration. The waits add up to 2.73 s times the
		// jitter before the collection is counted.
		float timeTemp = UnityEngine.Random.Range(0.95f, 1.05f);
		m_transform.DOScale(2, 0.5f * timeTemp).SetEase(Ease.InBack);
		m_transform.DOMove(new Vector2(UnityEngine.Random.Range(-100, 100), UnityEngine.Random.Range(-100, 100)), 0.5f * timeTemp).SetEase(Ease.OutCubic);
		m_transform.DORotate(new Vector3(0, 0, UnityEngine.Random.Range(-10, 10)), 0.7f * timeTemp).SetEase(Ease.OutSine);
		yield return new WaitForSeconds(0.3f * timeTemp);
		GameObject m_lightEffect = GameObject.Instantiate(m_KeyFind, Vector2.zero, Quaternion.identity) as GameObject;
		Transform m_lightTransform = m_lightEffect.transform;
		m_lightTransform.parent = m_transform;
		m_lightTransform.GetComponent<MeshRenderer>().sortingOrder = 240;
		m_lightTransform.localPosition = Vector2.zero;
		yield return new WaitForSeconds(0.23f * timeTemp);
		Animation m_Animation = m_GameObject.GetComponent<Animation>();

		m_Animation.enabled = true;
		m_Animation.Play("Punch_Key");
		yield return new WaitForSeconds(1.3f * timeTemp);
		m_transform.DOScale(0.1f, 0.9f * timeTemp).SetEase(Ease.InBack);
		m_transform.DOMove(m_TargetPos, 0.9f * timeTemp).SetEase(Ease.InBack);
		m_transform.DORotate(new Vector3(0, 0, 0), 0.9f * timeTemp).SetEase(Ease.InBack);
		yield return new WaitForSeconds(0.9f * timeTemp);
		LevelManager.Instance.AddCollection(index, 1);
		LevelSounds.Instance.PlayAudio(M_Functions.M_AudioName.CollectItem);
		GameObject.Destroy(m_GameObject);
	}

    void OnDestroy() {
        // This is set on every destroy, whether or not the key was ever collected.
        M_GamePlay.Instance.gameoverWaitTime = 0.5f;
        if (M_GamePlay.Instance.flyItems.Contains(m_GameObject))
        {
            M_GamePlay.Instance.flyItems.Remove(m_GameObject);
        }
        
    }
}
