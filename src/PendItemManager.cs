/*
 * Controls a Spine sun or cloud item that covers a 2×2 block of floor cells. Its Spine events call
 * LevelManager's StartPending, PendingSpace and PendDropItem. CheckFree collects the item only
 * once all four cells have thawed, which starts the sun's exit. The object is destroyed when an
 * exit animation ends, or by the Update timer once taiyang_tuichang is set.
 */
using UnityEngine;
using System.Collections;
using Spine;
using DG.Tweening;

public class PendItemManager : MonoBehaviour {

	public Sprite m_smallKey;

	private SquareManager[,] m_floorPool;
	private Transform m_transform;
	private M_GamePlay m_gamePlay;
	private M_ItemColor m_Collections = M_ItemColor.Key_B;
	private bool isCollected = false;
	private float UnitScale = 160.0f;
	private bool isSmall = false;
	private SkeletonAnimation m_animation;
	private ArrayList m_checkPositions = new ArrayList();

	/// <summary>
	/// This is the fallback lifetime in seconds, counted by Update after the sun exit starts.
	/// </summary>
	private float time = 2.25f;

	void Start () {
		m_gamePlay = M_GamePlay.Instance;
		m_floorPool = m_gamePlay.FloorPool;
		UnitScale = m_gamePlay.UnitScale;
		m_transform = transform;
		m_animation = GetComponent<SkeletonAnimation> ();
		m_animation.state.End += new Spine.AnimationState.StartEndDelegate (state_End);
		m_animation.state.Event += new Spine.AnimationState.EventDelegate (state_Event);
	}

	void state_Event (Spine.AnimationState state, int trackIndex, Spine.Event e) {
		if (e.ToString () == "yun") {
			LevelManager.Instance.StartPending();
		}
		else if (e.ToString () == "diban_ruchang") {
			LevelManager.Instance.PendingSpace();
		}
		else if (e.ToString () == "DL_yuanjian") {
			LevelManager.Instance.PendDropItem();
		}
	}
	
	void state_End (Spine.AnimationState state, int trackIndex) {
		if (state.GetCurrent (trackIndex).ToString () == "taiyang_tuichang" || state.GetCurrent (trackIndex).ToString () == "yun_tuichang") {
			GameObject.Destroy(gameObject);
		}
	}
	
	/// <summary>
	/// Destroys the object 2.25 s after EndAnimaiton(true), even if the End callback never fires.
	/// </summary>
	void Update () {
		if (m_animation.AnimationName == "taiyang_tuichang") {
			if (time < 0) {
				GameObject.Destroy(gameObject);
			}
			else {
				time -= Time.deltaTime;
			}
		}
	}
	
	/// <summary>
	/// m_pos is the lower-left cell. For example, (2,3) adds (2,3), (3,3), (2,4) and (3,4).
	/// </summary>
	public void setItemPosition(Vector2 m_pos) {
		m_checkPositions.Add(m_pos);
		m_checkPositions.Add(m_pos + Vector2.right);
		m_checkPositions.Add(m_pos + Vector2.up);
		m_checkPositions.Add(m_pos + Vector2.right + Vector2.up);
	}

	public void setCloud() {
		GetComponent<SkeletonAnimation>().state.SetAnimation(0, "yun_xunhuan", true);
		GetComponent<MeshRenderer>().sortingOrder = 200;
		// Random speeds keep neighbouring clouds from moving in sync.
		GetComponent<SkeletonAnimation>().state.TimeScale = UnityEngine.Random.Range (0.95f, 1.0f);
	}

	/// <summary>
	/// The sun path sets AnimationName directly rather than a track, and slides to its parent's
	/// origin over 0.45 s.
	/// </summary>
	public void EndAnimaiton(bool isItem) {
		if (isItem) {
			m_animation.AnimationName = "taiyang_tuichang";
			m_animation.loop = false;
			transform.DOLocalMove (Vector2.zero, 0.45f).SetEase (Ease.InSine);
		}
		else {
			StartCoroutine(endCloud());
		}
	}

	/// <summary>
	/// A random start delay of 0 to 0.15 s staggers the clouds. The sound plays 0.35 s after the
	/// exit begins.
	/// </summary>
	IEnumerator endCloud() {
		yield return new WaitForSeconds(UnityEngine.Random.Range (0, 0.15f));
		m_animation.state.SetAnimation(1, "yun_tuichang", false);
		m_animation.state.TimeScale = UnityEngine.Random.Range (0.85f, 1.15f);
		yield return new WaitForSeconds(0.35f);
		LevelSounds.Instance.PlayAudio(M_Functions.M_AudioName.FoundSun);
	}
	
	/// <summary>
	/// Stops at the first frozen cell. An empty list collects at once. Once collected, later calls
	/// return false.
	/// </summary>
	public bool CheckFree() {
		for (int i = 0; i < m_checkPositions.Count; i ++) {
			if (!CheckFree((Vector2)m_checkPositions[i])) {
				return false;
			}
		}
		isCollected = true;
		EndAnimaiton(true);
		GetComponent<MeshRenderer>().sortingOrder = 201;
		return true;
		
	}
	
	private bool CheckFree(Vector2 m_checkPosition) {
		// RoundToInt is used here, unlike the floor rounding in the key check, so positions are
		// expected on whole cells.
		if (isCollected || m_floorPool[Mathf.RoundToInt(m_checkPosition.x), Mathf.RoundToInt(m_checkPosition.y)].isFrozen) {
			return false;
		}
		
		return true;
	}
	
	
}
