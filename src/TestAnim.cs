/*
 * Every ten seconds swaps the Spine skeleton's looping animation between two names. Each time a
 * track ends, it restarts track 0 with the current name.
 */
using UnityEngine;
using Spine;

public class TestAnim : MonoBehaviour {
	private SkeletonAnimation m_animation;
	private float waitTime=10f;
	private int i=2;
	private string AniName="shu_"+2+"_XH";
	// Use this for initialization
	void Start () {
		m_animation = GetComponent<SkeletonAnimation> ();
		m_animation.state.End += state_End;
	}
	
	void state_End (Spine.AnimationState state, int trackIndex)
	{
		m_animation.state.SetAnimation (0, AniName, true);
	}

	// Update is called once per frame
	void Update () {
		if (waitTime < 0)
		{
			waitTime = 10f;
			// Names alternate shu_2_XH, shu_3_XH, shu_2_XH, because i wraps from 4 back to 2.
			AniName="shu_"+i+"_XH";
			i++;
			if(i>3){
				i=2;
			}
			m_animation.AnimationName=AniName;
			m_animation.loop=true;
		} 
		else
		{
			waitTime -= Time.deltaTime;
		}
	}
}
