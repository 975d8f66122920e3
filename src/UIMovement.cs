/*
 * Provides screen-transition helpers from a hidden, scene-persistent singleton created on the
 * first GetInstance call. Awake preloads six legacy animation clips, and the helpers fall back to
 * Resources.Load when a slot is null. UIMoveIn and UIMoveOut slide objects with DOTween, using
 * offsets of 1800 on x and 3200 on y per direction unit. The other helpers add or reuse an
 * Animation component, fade with MyDotweenAdd and often destroy the panel after a delay. Most
 * expect the animated object's parent to hold a Curtain child, and the move-outs destroy its
 * parent or grandparent.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;

public class UIMovement : MonoBehaviour {

	private static UIMovement instance = null;
	/// <summary>
	/// Slots: 0 move-in, 1 move-out, 2 shop items, 3 popup in, 4 popup out, 5 paper. The challenge
	/// helpers also use slots 3 and 4.
	/// </summary>
	private AnimationClip[] m_animationChips = new AnimationClip[6];

	/// <summary>
	/// AddComponent runs Awake at once, so the clips are loaded before the instance is returned.
	/// </summary>
	public static UIMovement GetInstance(){	
		if (instance == null) {
			GameObject moveEngine_go = new GameObject("UIMovement");
			moveEngine_go.hideFlags=HideFlags.HideAndDontSave;
			instance = moveEngine_go.AddComponent<UIMovement>();
			DontDestroyOnLoad(moveEngine_go);
		}
		return instance;
	}

	void Awake(){
		m_animationChips [0] = (AnimationClip)Resources.Load ("Animations/UI_MoveIn");
		m_animationChips [1] = (AnimationClip)Resources.Load ("Animations/UI_MoveOut");
		m_animationChips [2] = (AnimationClip)Resources.Load ("Animations/UI_MoveIn_ShopItems");
		m_animationChips [3] = (AnimationClip)Resources.Load ("Animations/UI_MoveIn_Popup");
		m_animationChips [4] = (AnimationClip)Resources.Load ("Animations/UI_MoveOut_Popup");
		m_animationChips [5] = (AnimationClip)Resources.Load ("Animations/UI_MoveIn_Paper");

	}

	public void UIMoveIn(GameObject go,Vector2 FromDirection,float time){
		// Hidden so it is not shown until the coroutine places it off screen.
		go.SetActive (false);
		StartCoroutine (_UIMoveIn (go, FromDirection, time));
	}

	IEnumerator _UIMoveIn(GameObject go,Vector2 Dir,float time){
		yield return new WaitForEndOfFrame();
		go.SetActive (true);
		float X=0f,Y=0f;

		// Dir (0,-1) starts the object at world (0,-3200). The position is set again after one
		// more frame, then tweened to the world origin with the overshooting OutBack ease.
		X = Dir.x * 1800f;
		Y = Dir.y * 3200f;

		go.transform.position = new Vector2 (X, Y);
		
		yield return 0;
		
		go.transform.position = new Vector2 (X, Y);
		go.transform.DOMove (Vector2.zero, time).SetEase (Ease.OutBack);
	}

	public void UIMoveOut(GameObject go,Vector2 ToDirection,float time){
		UIMoveOut (go, ToDirection, time, null, null);
	}
	
	/// <summary>
	/// Go_Destroy needs a direct child named Curtain; otherwise reading gameObject from the null
	/// Find result throws.
	/// </summary>
	public void UIMoveOut(GameObject go,Vector2 ToDirection,float time,GameObject Go_Destroy){
		UIMoveOut(go,ToDirection,time,Go_Destroy,Go_Destroy.transform.Find("Curtain").gameObject);
	}


	public void UIMoveOut(GameObject go,Vector2 ToDirection,float time,GameObject Go_Destroy,GameObject Go_Fade){
		Vector2 m_Pos = go.transform.localPosition;
		float X=0f,Y=0f;
		
		// The target adds the offset to the object's local position, so ToDirection (1,0) adds
		// 1800 on x.
		X = ToDirection.x * 1800f;
		Y = ToDirection.y * 3200f;

		go.transform.DOMove ((m_Pos+new Vector2 (X, Y)), time).SetEase (Ease.InOutBack);

		// With time 0.5, the fade object goes at 0.3 s and Go_Destroy at 0.5 s. A null Go_Destroy
		// destroys nothing.
		if (Go_Destroy != null) {
			Common_Expand.delayCall(this,()=>{
				if(Go_Fade!=null){
					Destroy(Go_Fade);
				}
				
			},time*0.6f);
			Common_Expand.delayCall(this,()=>{
				Destroy (Go_Destroy);
			},time);

		}

	}

	public void UI_MoveIn(GameObject go){
		// The parent stays hidden until the delayed call fades its Curtain in from 0, adds the
		// Animation component, shows the parent again and plays the clip.
		go.transform.parent.gameObject.SetActive (false);

		Common_Expand.delayCall (this, () => {
			MyDotweenAdd.FadeFrom (go.transform.parent.FindChild ("Curtain").gameObject, 0f, 0.5f);
			Animation m_Animation = go.AddComponent<Animation> ();
			AnimationClip m_clip;
			if (m_animationChips [0] != null) {
				m_clip = m_animationChips [0];
			} else {
				m_clip = (AnimationClip)Resources.Load ("Animations/UI_MoveIn");
			}
			go.transform.parent.gameObject.SetActive (true);
			m_Animation.AddClip (m_clip, "UI_MoveIn");
			m_Animation.Play ("UI_MoveIn");
		}, 0.0001f);
		// The pop sound comes from the level's sound player in LevelSence and from the map's
		// everywhere else.
		if (Application.loadedLevelName.Equals ("LevelSence")) {
			LevelSounds.Instance.PlayAudio (M_Functions.M_AudioName.UI_PopShow);
		} else {
			MapSounds.Instance.PlayAudio (M_Functions.M_AudioName.UI_PopShow);
		}
	}
	
	/// <summary>
	/// Relies on the Animation component added by UI_MoveIn. The curtain and the object fade over
	/// 0.9 s, then the grandparent is destroyed with any exception ignored.
	/// </summary>
	public void UI_MoveOut(GameObject go){

		Common_Expand.delayCall (this, () => {
			MyDotweenAdd.FadeTo (go.transform.parent.FindChild ("Curtain").gameObject, 0f, 0.9f,Ease.Linear);
			MyDotweenAdd.FadeTo(go,0f,0.9f,Ease.Linear);
			Common_Expand.delayCall (this, () => {
				try{
					Destroy(go.transform.parent.parent.gameObject);
				}
				catch{
				}
			}, 0.9f);
			
			Animation m_Animation = go.GetComponent<Animation> ();
			AnimationClip m_clip;
			if (m_animationChips [1] != null) {
				m_clip = m_animationChips [1];
			} else {
				m_clip = (AnimationClip)Resources.Load ("Animations/UI_MoveOut");
			}
			m_Animation.AddClip (m_clip, "UI_MoveOut");
			m_Animation.Play ("UI_MoveOut");
		}, 0.0001f);

	}

	public void MoveItems(GameObject[] m_items){
		// Needs at least five items. Their parents are hidden now and revealed one by one after
		// 0.4 s.
		GameObject[] m_Buys = new GameObject[5];
		
		for (int i=0; i<5; i++) {
			m_Buys[i]=m_items[i].transform.parent.gameObject;
			m_Buys[i].SetActive(false);
		}
		StartCoroutine (_MoveItems (m_Buys));
	}

	IEnumerator _MoveItems(GameObject[] m_Buys){
		yield return new WaitForSeconds(0.4f);

		for (int i=0; i<5; i++) {
			m_Buys[i].SetActive(true);
			// Stops running tweens on the transform before fading to full alpha and playing the
			// shop clip. Each item waits 0 to 0.15 s before the next one.
			m_Buys[i].transform.DOKill(false);
			MyDotweenAdd.FadeTo (m_Buys [i], 1f, 0.5f);
			Animation m_Animation=m_Buys[i].AddComponent<Animation>();
			AnimationClip m_clip;
			if(m_animationChips[2]!=null){
				m_clip=m_animationChips[2];
			}
			else{
				m_clip=(AnimationClip)Resources.Load ("Animations/UI_MoveIn_ShopItems");
				// Yielding a plain object resumes the coroutine on the next frame.
				yield return m_clip;
			}
			m_Animation.AddClip (m_clip, "UI_MoveIn_ShopItems");
			m_Animation.Play ("UI_MoveIn_ShopItems");
			yield return new WaitForSeconds(Random.Range (0f, 0.15f));
		}
		
	}

	public void UI_MoveIn_Challenge(GameObject go){
		StartCoroutine (_MoveIn_Challenge (go));
	}

	IEnumerator _MoveIn_Challenge(GameObject go){
		MyDotweenAdd.FadeFrom (go, 0f, 0.5f);
		Animation m_Animation = go.AddComponent<Animation> ();
		AnimationClip m_clip;
		// Slot 3 holds the popup clip, registered here under the challenge name. The named
		// challenge clip loads only if that slot is null.
		if (m_animationChips [3] != null) {
			m_clip = m_animationChips [3];
		} else {
			m_clip = (AnimationClip)Resources.Load ("Animations/UI_MoveIn_Challenge");
			yield return m_clip;
		}
		yield return 0;
		m_Animation.AddClip (m_clip, "UI_MoveIn_Challenge");
		m_Animation.Play ("UI_MoveIn_Challenge");
	}
	
	public void UI_MoveOut_Challenge(GameObject go){
		StartCoroutine (_MoveOut_Challenge (go));
	}
	
	/// <summary>
	/// Waits a frame, fades to 0 over 0.9 s and plays the out clip on the Animation component added
	/// earlier; nothing is destroyed.
	/// </summary>
	IEnumerator _MoveOut_Challenge(GameObject go){
		yield return 0;
		MyDotweenAdd.FadeTo (go,0f,0.9f);
		
		Animation m_Animation = go.GetComponent<Animation> ();
		AnimationClip m_clip;
		if (m_animationChips [4] != null) {
			m_clip = m_animationChips [4];
		} else {
			m_clip = (AnimationClip)Resources.Load ("Animations/UI_MoveOut_Challenge");
			yield return m_clip;
		}
		m_Animation.AddClip (m_clip, "UI_MoveOut_Challenge");
		m_Animation.Play ("UI_MoveOut_Challenge");
	}

	public void UI_MoveIn_Popup(GameObject go){
		StartCoroutine (_MoveIn_Popup (go));
		if (Application.loadedLevelName.Equals ("LevelSence")) {
			LevelSounds.Instance.PlayAudio (M_Functions.M_AudioName.UI_PopShow);
		} else {
			MapSounds.Instance.PlayAudio (M_Functions.M_AudioName.UI_PopShow);
		}
	}
	
	IEnumerator _MoveIn_Popup(GameObject go){
		MyDotweenAdd.FadeFrom (go, 0f, 0.8f,Ease.OutSine);
		Animation m_Animation = go.AddComponent<Animation> ();
		AnimationClip m_clip;
		if (m_animationChips [3] != null) {
			m_clip = m_animationChips [3];
		} else {
			m_clip = (AnimationClip)Resources.Load ("Animations/UI_MoveIn_Popup");
			yield return m_clip;
		}
		m_Animation.AddClip (m_clip, "UI_MoveIn_Popup");
		m_Animation.Play ("UI_MoveIn_Popup");
	}

	public void UI_MoveOut_Popup(GameObject go){
		StartCoroutine (_MoveOut_Popup (go));
	}

	IEnumerator _MoveOut_Popup(GameObject go){
		yield return 0;
		MyDotweenAdd.FadeTo (go,0f,0.9f);

		// Runs alongside the fade so the parent is removed once the fade finishes.
		StartCoroutine(DestroyUIGoSelf(go,0.9f));

		Animation m_Animation = go.GetComponent<Animation> ();
		AnimationClip m_clip;
		if (m_animationChips [4] != null) {
			m_clip = m_animationChips [4];
		} else {
			m_clip = (AnimationClip)Resources.Load ("Animations/UI_MoveOut_Popup");
			yield return m_clip;
		}
		m_Animation.AddClip (m_clip, "UI_MoveOut_Popup");
		m_Animation.Play ("UI_MoveOut_Popup");
	}

	IEnumerator DestroyUIGoSelf(GameObject go,float time){
		
		yield return new WaitForSeconds (time);
		
		// Skips the destroy when go is already gone after the wait.
		if (go != null) {
			Destroy (go.transform.parent.gameObject);
		}

	}

	public void UI_MoveIn_Paper(GameObject go){
		_MoveIn_Paper (go);
	}

	/// <summary>
	/// Runs synchronously, unlike the other move-ins; a missing Curtain is ignored by the empty
	/// catch.
	/// </summary>
	private void _MoveIn_Paper(GameObject go){
		go.transform.parent.gameObject.SetActive (false);
		MyDotweenAdd.FadeFrom (go, 0f, 0.6f);
		try {
			MyDotweenAdd.FadeFrom (go.transform.parent.FindChild ("Curtain").gameObject, 0f, 0.6f);
		} catch {
			
		}
		Animation m_Animation = go.AddComponent<Animation> ();
		AnimationClip m_clip;
		if (m_animationChips [5] != null) {
			m_clip = m_animationChips [5];
		} else {
			m_clip = (AnimationClip)Resources.Load ("Animations/UI_MoveIn_Paper");
		}
		go.transform.parent.gameObject.SetActive (true);
		m_Animation.AddClip (m_clip, "UI_MoveIn_Paper");
		m_Animation.Play ("UI_MoveIn_Paper");
	}

	public void UI_MoveOut_Paper(GameObject go){
		// Fades the curtain over 0.5 s and the object over 0.4 s while shrinking it to 90%, then
		// destroys the grandparent at 0.5 s.
		try{
			MyDotweenAdd.FadeTo (go.transform.parent.FindChild ("Curtain").gameObject, 0f, 0.5f);
		}catch{

		}
		MyDotweenAdd.FadeTo (go, 0f, 0.4f);
		
		go.transform.DOScale (go.transform.localScale * 0.9f, 0.5f);

		Common_Expand.delayCall (this, () => {
			try{
				Destroy(go.transform.parent.parent.gameObject);
			}
			catch{
			}
			
		}, 0.5f);
	}
}
