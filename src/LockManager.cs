/*
 * Animates the lock overlay on a square. The Spine child "Item" plays the enter and exit
 * animations, and the child "Image" shows the still lock in between. state_End swaps to the image
 * after entry and destroys the object after exit. Update also destroys it once the parent square
 * stops being Lock1 to Lock3. SetLock must run before CleanLock, because it fills m_Anim and
 * m_Image.
 */
using UnityEngine;
using Spine;
using DG.Tweening;

public class LockManager : MonoBehaviour {
	
	private SkeletonAnimation m_animation;
	private GameObject m_Anim;
	private GameObject m_Image;

	private int Locks = 0;
	private float checkTime = 0.2f;
	// Use this for initialization
	void Start () {
		m_animation = transform.FindChild ("Item").GetComponent<SkeletonAnimation> ();
		m_animation.state.End += new Spine.AnimationState.StartEndDelegate (state_End);
	}

	/// <summary>
	/// After an entry animation ends, the idle animation is queued on track 1 but Item is hidden,
	/// so only the still image shows.
	/// </summary>
	void state_End (Spine.AnimationState state, int trackIndex) {
		switch (state.GetCurrent(trackIndex).ToString())
		{
		case "shengzi_ruchang":
			m_animation.state.SetAnimation (1, "shengzi_xunhuan", false);
			m_Anim.SetActive(false);
			m_Image.SetActive(true);
			break;
		case "shengzi_ruchang_zhong":
			m_animation.state.SetAnimation (1, "shengzi_xunhuan_zhong", false);
			m_Anim.SetActive(false);
			m_Image.SetActive(true);
			break;
		case "shengzi_ruchang_xiao":
			m_animation.state.SetAnimation (1, "shengzi_xunhuan_xiao", false);
			m_Anim.SetActive(false);
			m_Image.SetActive(true);
			break;
		case "shengzi_tuichang":
			GameObject.Destroy(gameObject);
			break;
		case "shengzi_tuichang_zhong":
			GameObject.Destroy(gameObject);
			break;
		case "shengzi_tuichang_xiao":
			GameObject.Destroy(gameObject);
			break;
		default:
			break;
		}
	}
	
	// Update is called once per frame
	void Update () {
		// The timer is never reset, so time spent in other states adds up. The lock disappears 0.2
		// s after leaving the lock states.
		if (transform.parent.GetComponent<SquareManager>().SquareState != M_SquareState.Lock1 && transform.parent.GetComponent<SquareManager>().SquareState != M_SquareState.Lock2 && transform.parent.GetComponent<SquareManager>().SquareState != M_SquareState.Lock3)
		{ 
			checkTime -= Time.deltaTime;
			if (checkTime < 0) {
				Destroy(gameObject);
			}
		}
	}

	void OnDestroy()
	{
		// Expects Start or SetLock to have set m_animation.
		m_animation.state.End -= new Spine.AnimationState.StartEndDelegate (state_End);
		
	}

	/// <summary>
	/// A positive count only records n. Zero or less shows the animation and plays
	/// shengzi_tuichang, whose end destroys the lock. sizeEX stays empty, so only the unsuffixed
	/// names are used.
	/// </summary>
	public void CleanLock(int n) {
		Locks = n;
		string sizeEX = string.Empty;

		if (Locks > 0) {
		}
		else {
			m_Anim.SetActive(true);
			m_Image.SetActive(false);
			m_animation.state.SetAnimation(2, "shengzi_tuichang" + sizeEX, false);
		}
	}

	/// <summary>
	/// The state argument is not read.
	/// </summary>
	public void SetLock(M_SquareState state, bool isStart) {
		m_animation = transform.FindChild ("Item").GetComponent<SkeletonAnimation> ();
		m_Image = transform.FindChild("Image").gameObject;
		m_Anim = transform.FindChild("Item").gameObject;
		string sizeEX = string.Empty;

		if (isStart) {
			m_animation.state.SetAnimation(0, "shengzi_ruchang" + sizeEX, false);
			m_Anim.SetActive(true);
			m_Image.SetActive(false);
		}
		else {
			m_animation.state.SetAnimation(1, "shengzi_xunhuan" + sizeEX, true);
			m_Image.SetActive(true);
			m_Anim.SetActive(false);
		}
	}


	
}
