/*
 * Runs an eight-slot prize wheel popup. Start lays out the slots from M_GameData and swaps slot 0
 * with the rare-reward position. The spin button either charges gold or opens the shop; on a paid
 * spin it picks a random slot and rotates the table for four seconds while candle lights burn. A
 * coroutine then maps the landed slot to a reward and opens PopupReward with it. RewardClaimed
 * grants the stored reward, raises the spin cost and re-enables clicks, which isRotating blocks
 * from spin start until then.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class TurnTableManager : MonoBehaviour {
	public Sprite[] m_RewardSprites;
	public Transform m_Shop;
	public Transform m_PopupReward;
	public Transform m_CandleLight;
	public Transform m_Table_Reward;
	private GameObject m_Text_Explain,m_Text_Free;
	private GameObject m_CloseButton;
	private GameObject m_tables;
	private GameObject m_SpinButton;
	private int GoldNeed;
	private Text Text_GoldNeed;
	private Transform m_Candle1, m_Candle2;
	private Transform m_transform;
	/// <summary>
	/// Degrees the table lands at: the slot index times 45, plus a jitter.
	/// </summary>
	private int m_RollAngle = 0;
	/// <summary>
	/// Set on spin or close; cleared only in RewardClaimed.
	/// </summary>
	private bool isRotating;
	/// <summary>
	/// Reward id and count chosen by startCandleLight and granted later by RewardClaimed.
	/// </summary>
	private int m_RealRewardID;
	private int m_RealRewardCount;
	private int m_rewardIndex;

	// Use this for initialization
	void Start () {
		// UI_MoveIn and UI_MoveOut act on this inner Scaler's parent, which needs a Curtain child.
		// UI_MoveOut destroys the grandparent, which is this object.
		m_transform = this.transform.FindChild ("Scaler").FindChild ("Scaler");
		UIMovement.GetInstance ().UI_MoveIn (m_transform.gameObject);
		m_SpinButton = m_transform.FindChild ("RewardTable").FindChild ("Button").gameObject;
		addListener (m_SpinButton);
		m_CloseButton = m_transform.FindChild ("Button_Close").gameObject;
		addListener (m_CloseButton);
		m_tables = m_transform.FindChild ("RewardTable").FindChild ("Tables").gameObject;
		m_Candle1 = m_transform.FindChild ("Candle1");
		m_Candle2 = m_transform.FindChild ("Candle2");

		Text_GoldNeed = m_transform.FindChild ("RewardTable").FindChild ("Button").FindChild ("Image_Gold").FindChild ("Text_Gold").GetComponent<Text> ();
		m_Text_Free = m_transform.FindChild ("RewardTable").FindChild ("Button").FindChild ("Text_Free").gameObject;
		m_Text_Explain = m_transform.FindChild ("WoodBoard").FindChild ("Text_Explain").gameObject;
		
		if (M_GameData.getLastLevel() >= 32)
		{
            m_Text_Explain.SetActive (false);
		}
		
		refreshCosts ();
		
		int ShowPos = M_GameData.GetRareRewardPos ();
		
		// Slot 0 and ShowPos trade places. With ShowPos 3, reward 0 is drawn at position 3 and
		// flagged rare, reward 3 sits at position 0, and the rest stay put. With ShowPos 0,
		// nothing moves and slot 0 is rare.
		for (int i = 0; i < 8; i++)
		{
			int TablePos=i;
			bool HasRareReward = false;
			
			if (TablePos == 0)
			{
				TablePos = ShowPos;
				HasRareReward = true;
			}
			else if (TablePos == ShowPos) 
			{
				TablePos = 0;
			}
			
		
		
			int RewardID = M_GameData.GetTurnReward (i);
			Sprite m_RewardSprite;
			
			// Gold (id 9) on the rare slot uses sprite 10; every other case indexes the sprites by
			// reward id.
			if(RewardID==9 && HasRareReward)
			{
				 m_RewardSprite =m_RewardSprites [10];
			}
			else{
				m_RewardSprite =m_RewardSprites [RewardID];
			}
			
			
			
			Transform mReward = (Transform)Instantiate (m_Table_Reward, Vector2.zero, Quaternion.identity);
			mReward.parent = m_tables.transform;
			mReward.localPosition = Vector2.zero;
			mReward.localScale = Vector2.one;
			mReward.GetComponent<TableManager>().InitReward (TablePos, m_RewardSprite,RewardID,HasRareReward);
		}
	}

	private void refreshCosts(){
		GoldNeed = M_GameData.GetTurnRewardCosts ();

		// A cost below 1 shows the free label and hides the gold icon that parents the cost text.
		if (GoldNeed < 1) {
			m_Text_Free.SetActive (true);
			Text_GoldNeed.transform.parent.gameObject.SetActive (false);
		} else {
			Text_GoldNeed.transform.parent.gameObject.SetActive (true);
			Text_GoldNeed.text = "x" + GoldNeed;
			m_Text_Free.SetActive (false);
		}
	}
	private void addListener(GameObject m_obj){
		EventTriggerListener.Get (m_obj).onClick = OnButtonClick;
	}
	private void OnButtonClick(GameObject go){
		if (isRotating) {
			return;
		}

		if (go == m_SpinButton) {
					
			if (M_GameData.GetPlayerGold () >= GoldNeed || M_Functions.IsTestMod)
			{
				if(!M_Functions.IsTestMod){
					M_GameData.AddPlayerGold(-GoldNeed);
				}
				MapSounds.Instance.PlayAudio (M_Functions.M_AudioName.Spin_Start);

				isRotating = true;
				m_rewardIndex=M_GameData.GetARandomReward ();
                // Random.Range with ints excludes 16, so slot 3 gives 135 plus -15 to 15, i.e. 120
                // to 150 degrees.
                m_RollAngle = m_rewardIndex * 45 + UnityEngine.Random.Range(-15, 16);

				float m_dotweenTime=4f;

				// -2160 is six full clockwise turns. The net turn equals m_RollAngle because
				// RewardClaimed resets the rotation to zero before the next spin.
				m_tables.transform.DOBlendableRotateBy (new Vector3 (0, 0, -2160+m_RollAngle), m_dotweenTime,RotateMode.FastBeyond360)
					.OnComplete (() => {
					MapSounds.Instance.PlayAudio (M_Functions.M_AudioName.Spin_Result);
				});

				StartCoroutine(startCandleLight(m_dotweenTime));

			}
			else{
				// Too little gold opens the shop and leaves isRotating false.
				Instantiate(m_Shop, Vector2.zero, Quaternion.identity);
			}
			
			
			
		}
		
		if (go == m_CloseButton) {

			// Blocks further clicks while the panel moves out and is destroyed.
			isRotating = true;
			UIMovement.GetInstance ().UI_MoveOut (m_transform.gameObject);

			Glb<Aux_UnityAndroid>.Inst.showAdInter ("main");
		}
	}


	IEnumerator startCandleLight(float time){
		Transform m_Light1=(Transform)Instantiate (m_CandleLight, Vector2.zero, Quaternion.identity);
		m_Light1.parent = m_Candle1;
		m_Light1.localPosition = new Vector2 (-90f, 150f);
		m_Light1.localRotation = Quaternion.identity;

		Transform m_Light2=(Transform)Instantiate (m_CandleLight, Vector2.zero, Quaternion.identity);
		m_Light2.parent = m_Candle2;
		m_Light2.localPosition = new Vector2 (-90f, 150f);
		m_Light2.localRotation = Quaternion.identity;

		yield return new WaitForSeconds (time);

		Destroy (m_Light1.gameObject);
		Destroy (m_Light2.gameObject);

		// Maps the landed slot back through the same swap as Start, recomputed from
		// GetRareRewardPos. Landing on the rare position yields reward 0; landing on 0 yields the
		// reward at the rare position. When that position is 0, the first branch wins.
		bool isRare = false;
		int index = 0;

		if (m_rewardIndex == M_GameData.GetRareRewardPos ()) {
			index = M_GameData.GetTurnReward (0);
			isRare = true;
		} else if (m_rewardIndex == 0) {
			index = M_GameData.GetTurnReward (M_GameData.GetRareRewardPos ());
		} else {
			index=M_GameData.GetTurnReward (m_rewardIndex);
		}

		m_RealRewardID = index;

		Transform m_Popup = (Transform)Instantiate (m_PopupReward, Vector2.zero, Quaternion.identity);

		// Gold gives 50 and anything else 1; a rare slot triples it, so rare gold is 150.
		int count=1;

		if(index==9){
			count=50;
		}

		if (isRare) {
			count*=3;
		}
		
		m_RealRewardCount=count;
		m_Popup.GetComponent<PopupReward> ().InitRewardPopup (this, m_RewardSprites [index],count);
	}
	

	/// <summary>
	/// Grants the reward stored by startCandleLight. Doubling applies after the rare triple, so
	/// rare gold 150 becomes 300. Ids 0 to 3 add pre-items, 4 to 8 add tools and 9 adds gold; any
	/// other id grants nothing but still raises the cost.
	/// </summary>
	public void RewardClaimed(bool isDouble){
		isRotating = false;
		m_tables.transform.localRotation = Quaternion.Euler(new Vector3(0f,0f,0f));

		if (isDouble) {
			m_RealRewardCount*=2;
		}

		switch (m_RealRewardID) {
		case 0:
			M_GameData.AddPreItem (0, m_RealRewardCount);
			break;
		case 1:
			M_GameData.AddPreItem (1, m_RealRewardCount);
			break;
		case 2:
			M_GameData.AddPreItem (2, m_RealRewardCount);
			break;
		case 3:
			M_GameData.AddPreItem (3, m_RealRewardCount);
			break;
		case 4:
			M_GameData.AddTool (M_Tool_Type.Hammer, m_RealRewardCount);
			break;
		case 5:
			M_GameData.AddTool (M_Tool_Type.ExchangeItems, m_RealRewardCount);
			break;
		case 6:
			M_GameData.AddTool (M_Tool_Type.FlyBroom, m_RealRewardCount);
			break;
		case 7:
			M_GameData.AddTool (M_Tool_Type.ResetAllItems, m_RealRewardCount);
			break;
		case 8:
			M_GameData.AddTool (M_Tool_Type.MagicCap, m_RealRewardCount);
			break;
		case 9:
			M_GameData.AddPlayerGold(m_RealRewardCount);
			break;
		default:
			break;
		}
		
		M_GameData.AddTurnRewardCosts ();
		refreshCosts ();

		HeadInMap.Instance.RefreshTurnRewardButtonAnimation ();

	}

}
