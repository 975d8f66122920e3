/*
 * Drives stones, books and Santa gifts placed on squares. The Spine child "Item" plays the
 * animations and the child "Image" shows a still sprite. SetStone or SetBook sets up the object
 * and subscribes it to Spine callbacks, and each ClearBlock hit moves it one stage on.
 * state_Complete shows the matching sprite after entry and destroys the stone after its exit.
 * Index rises before each new book or gift animation, so each one gets a fresh track.
 */
using UnityEngine;
using Spine;
using DG.Tweening;

public class StoneManager : MonoBehaviour {

	private SkeletonAnimation m_animation;
	public ItemManager m_itemManager;
	public Sprite[] m_sprites;
	private bool isBook = false;
	private LevelManager m_levelManager;
	private int Index = 1;
	private bool isEnd = false;
	private bool isBlockChange = false;
	private bool isOpenGift = false;
	/// <summary>
	/// Counts the gift stages 1 to 3 on its own, whatever value is passed to ClearBlock.
	/// </summary>
	private int SantaGiftCollect = 1;
	private GameObject m_item;
	private GameObject m_image;
	private SpriteRenderer m_ImageSprite;
	private int SpriteIndex = 2;

	void Start () {
		m_levelManager = LevelManager.Instance;
	}

	void state_Event (Spine.AnimationState state, int trackIndex, Spine.Event e) {
		switch (e.ToString()) {
		case "CX_yuanjian":
			m_levelManager.PositiveCreate_SantaGift();
			break;
		}
	}

	void Update () {
		// Resetting this every frame allows at most one book or gift stage change per frame.
		isBlockChange = false;
	}

	void OnDestroy() {
		// The try block covers a null m_animation when none of the setup methods ever ran.
		try {
			m_animation.state.Complete -= state_Complete;
			m_animation.state.Event -= state_Event;
		}
		catch {}
	}

	/// <summary>
	/// If the animation is not set up yet, it is fetched and subscribed here. For books, n is the
	/// number of layers left: 2 plays shu_3_TC and then loops shu_2_XH. 1 does the same one layer
	/// down and sets isEnd, so all later calls are ignored.
	/// </summary>
	public void ClearBlock(int n) {
		if (isEnd) {
			return;
		}
		if (m_animation == null) {
			m_animation = transform.FindChild ("Item").GetComponent<SkeletonAnimation> ();
			m_animation.state.Complete += new Spine.AnimationState.CompleteDelegate(state_Complete);
			m_animation.state.Event += state_Event;
		}
		if (isBook || m_itemManager.ItemType == M_ItemType.Book) {
			if (isBlockChange) {
				return;
			}
			isBlockChange = true;
			switch (n) {
			case 2:
				m_animation.state.SetAnimation(++Index, "shu_3_TC", false);
				m_animation.state.AddAnimation(Index, "shu_2_XH", true, 0);
				break;
			case 1:
				isEnd = true;
				m_animation.state.SetAnimation(++Index, "shu_2_TC", false);
				m_animation.state.AddAnimation(Index, "shu_1_XH", true, 0);
				break;
			case 0:
				m_animation.state.SetAnimation(++Index, "shu_1_XH", true);
				break;
			}
		}
		else if (m_itemManager.ItemType == M_ItemType.SantaGift) {
			if (isBlockChange) {
				return;
			}
			isBlockChange = true;
			// Stage 3 loops the open gift and registers this stone with LevelManager. It stays
			// there until SantaGiftPCing sets the stage back to 1.
			switch (SantaGiftCollect) {
			case 1:
				SantaGiftCollect ++;
				m_animation.state.SetAnimation(++Index, "hezi_3_TC", false);
				m_animation.state.AddAnimation(Index, "hezi_2_XH", true, 0);
				break;
			case 2:
				SantaGiftCollect ++;
				m_animation.state.SetAnimation(++Index, "hezi_2_TC", false);
				m_animation.state.AddAnimation(Index, "hezi_1_XH", true, 0);
				break;
			case 3:
				m_animation.state.SetAnimation(++Index, "hezi_1_JH_XH", true);
				m_levelManager.AddPositiveCreate_SantaGift(this);
				break;
			}
		
		}
		else {
			// For stones, n = 1 picks the _zhong exit, n = 0 picks _xiao, and any other value
			// picks the unsuffixed exit. state_Complete destroys the stone when the exit ends.
			m_image.SetActive(false);
			m_item.SetActive(true);
			SpriteIndex --;
			string sizeEX = string.Empty;
			switch (n) {
			case 1:
				
				sizeEX = "_zhong";
				
				break;
			case 0:
				
				sizeEX = "_xiao";
				
				break;
			}
			m_animation.state.SetAnimation(2, "shitou_tuichang" + sizeEX, false);
		}
	}
	
	/// <summary>
	/// Needs m_animation to be set already, because it has no lazy lookup.
	/// </summary>
	public void SantaGiftPCing() {
		SantaGiftCollect = 1;
		isOpenGift = false;
		m_animation.state.SetAnimation(++Index, "hezi_1_TC", false);
		m_animation.state.AddAnimation(Index, "hezi_3_XH", true, 0);
	}

	public void SetStone(M_SquareState state, bool isStart) {
		m_animation = transform.FindChild ("Item").GetComponent<SkeletonAnimation> ();
		m_animation.state.Complete += new Spine.AnimationState.CompleteDelegate(state_Complete);
		m_animation.state.Event += state_Event;
		// Enum values above 20 are treated as book states, and everything else goes down the stone
		// path.
		if ((int)state > 20) {
			m_animation.state.TimeScale = UnityEngine.Random.Range(0.9f, 1.1f);
			switch (state) {
			case M_SquareState.Book1:
				isBook = true;
				m_animation.state.SetAnimation(++Index, "shu_1_XH", true);
				break;
			case M_SquareState.Book2:
				isBook = true;
				m_animation.state.SetAnimation(++Index, "shu_2_XH", true);
				break;
			case M_SquareState.Book3:
				isBook = true;
				m_animation.state.SetAnimation(++Index, "shu_3_XH", true);
				break;
			}
		}
		else {
			m_item = transform.FindChild ("Item").gameObject;
			m_image = transform.FindChild ("Image").gameObject;
			m_image.SetActive(false);
			m_ImageSprite = m_image.GetComponent<SpriteRenderer>();
			string sizeEX = string.Empty;
			// Block1 is the small size and Block2 the medium. Any other state keeps the default
			// SpriteIndex of 2 with unsuffixed names, so m_sprites needs at least three entries.
			switch (state) {
			case M_SquareState.Block1:
				sizeEX = "_xiao";
				SpriteIndex = 0;
				break;
			case M_SquareState.Block2:
				sizeEX = "_zhong";
				SpriteIndex = 1;
				break;
				
			}
			if (isStart) {
				m_animation.state.SetAnimation(0, "shitou_ruchang" + sizeEX, false);
			}
			else {
				m_animation.state.SetAnimation(1, "shitou_xunhuan" + sizeEX, true);
				m_item.SetActive(false);
				m_image.SetActive(true);
				m_ImageSprite.sprite = m_sprites[SpriteIndex];
			}
		}
	}

	void OnMouseUp() {
		if (M_GamePlay.Instance.m_gameState == M_GameState.useTools) {
			M_GamePlay.Instance.ClickUp(transform.gameObject);
		}
	}

	public void SetBook(bool IsBook = true) {
		isBook = IsBook;
		m_animation = transform.FindChild ("Item").GetComponent<SkeletonAnimation> ();
		m_animation.state.Complete += new Spine.AnimationState.CompleteDelegate(state_Complete);
		m_animation.state.Event += state_Event;

	}

	/// <summary>
	/// Each finished entry animation shows the still sprite for its size: the unsuffixed name uses
	/// 2, _zhong uses 1 and _xiao uses 0.
	/// </summary>
	void state_Complete (Spine.AnimationState state, int trackIndex, int loopCount) {
		switch (state.GetCurrent(trackIndex).ToString())
		{
		case "shitou_ruchang":
			m_animation.state.SetAnimation (1, "shitou_xunhuan", false);
			m_item.SetActive(false);
			m_image.SetActive(true);
			m_ImageSprite.sprite = m_sprites[2];
			break;
		case "shitou_ruchang_zhong":
			m_animation.state.SetAnimation (1, "shitou_xunhuan_zhong", false);
			m_item.SetActive(false);
			m_image.SetActive(true);
			m_ImageSprite.sprite = m_sprites[1];
			break;
		case "shitou_ruchang_xiao":
			m_animation.state.SetAnimation (1, "shitou_xunhuan_xiao", false);
			m_item.SetActive(false);
			m_image.SetActive(true);
			m_ImageSprite.sprite = m_sprites[0];
			break;
		case "shitou_tuichang":
			GameObject.Destroy(gameObject);
			break;
		case "shitou_tuichang_zhong":
			GameObject.Destroy(gameObject);
			break;
		case "shitou_tuichang_xiao":
			GameObject.Destroy(gameObject);
			break;
		}
	}
}
