/*
 * Shows queued messages one at a time, oldest first. When no instance is live, it spawns the
 * prefab, sets it to play once and destroy itself, copies the oldest message in, dequeues it and
 * plays a sound.
 */
using UnityEngine;
using System.Collections.Generic;
using com.belvaro;

public class GuiAnimatedTextPusher : MonoBehaviour {
	
	public GameObject AnimatedTextPrefab;
	GuiAnimatedText mCurrent;
	
	List<AnimatedTextMessage> mMessages = new List<AnimatedTextMessage>();
	
	public void Update()
	{
		// A destroyed instance compares equal to null under Unity's equality, so the next message
		// starts after the current one removes itself.
		if (mCurrent == null && mMessages.Count > 0)
		{
			var o = GameObject.Instantiate(AnimatedTextPrefab) as GameObject;
			mCurrent = o.GetComponent<GuiAnimatedText>();
			mCurrent.destroyOnDone = true;
			mCurrent.repeat = false;
			mCurrent.Text = mMessages[0].message;
			mCurrent.target = mMessages[0].target;
			mCurrent.targetMessage = mMessages[0].targetMessage;
			mCurrent.targetParam = mMessages[0].targetParam;
			mMessages.RemoveAt(0);
			SoundEffectsController.Instance.PlayEffect(SoundEffectName.ElevatorDing, true);
		}
	}
	
	public void PushMessage(AnimatedTextMessage msg)
	{
		mMessages.Add(msg);
	}
	
	/// <summary>
	/// Pushs the test message.
	/// </summary>
	public void PushTestMessage()
	{
		mMessages.Add(new AnimatedTextMessage(){message="Hello World!"});
	}
}
