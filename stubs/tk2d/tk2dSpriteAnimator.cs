// Stand-in for 2D Toolkit's tk2dSpriteAnimator and tk2dSpriteAnimationClip: plays clips by name, raises the attack clip's event.
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class tk2dSpriteAnimationClip
{
	public string name;
	public float fps = 30f;
}

public class tk2dSpriteAnimator : MonoBehaviour
{
	// The "attack" clip raises AnimationEventTriggered once per play, 0.1 s of scaled time after it began.
	const float EventDelay = 0.1f;
	public List<tk2dSpriteAnimationClip> clips = new List<tk2dSpriteAnimationClip>();
	public event Action<tk2dSpriteAnimator, tk2dSpriteAnimationClip, int> AnimationEventTriggered;
	tk2dSpriteAnimationClip mClip;
	float mClipTime;
	float mElapsed;
	bool mEventDone;


	public bool IsPlaying(string name) { return mClip != null && mClip.name == name; }

	// Playing the clip already playing goes on with it.
	public void Play(string name)
	{
		if (!IsPlaying(name)) PlayFrom(name, 0f);
	}

	public void PlayFrom(string name, float clipStartTime)
	{
		mClip = clips.Find(c => c.name == name);
		if (mClip == null)
		{
			mClip = new tk2dSpriteAnimationClip { name = name };
			clips.Add(mClip);
		}
		mClipTime = clipStartTime;
		mElapsed = 0f;
		mEventDone = mClip.name != "attack";
	}

	void Update()
	{
		if (mClip == null) return;
		mClipTime += Time.deltaTime;
		mElapsed += Time.deltaTime;
		if (mEventDone || mElapsed < EventDelay) return;
		mEventDone = true;
		if (AnimationEventTriggered != null) AnimationEventTriggered(this, mClip, (int)(mClipTime * mClip.fps));
	}
}
