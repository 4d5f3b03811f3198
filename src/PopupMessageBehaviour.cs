/*
 * Queues popup messages and plays them one at a time as a slide-in tween on the shared popup
 * panel. Show only activates the panel and appends an item. Update starts the head item whenever
 * no sequence is running. The completion callback removes that item, clears the state and hides
 * the panel once the queue is empty. A message marked to wait holds on screen until another
 * message is queued or the app pauses, and then ends half a second later.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PopupMessageItem {
	public string Message;
	public string Icon;
	public bool RotateIcon;
	public bool WaitUntilNextMessage;
	public Goal TheGoal;
	public float TimeShow;
	
	public PopupMessageItem(string theMessage, string theIcon, bool theRotateIcon, bool theWaitUntilNextMessage, Goal theGoal, float theTimeShow) {
		Message = theMessage;
		Icon = theIcon;
		RotateIcon = theRotateIcon;
		WaitUntilNextMessage = theWaitUntilNextMessage;
		TheGoal = theGoal;
		TimeShow = theTimeShow;
	}
}

public class PopupMessageBehaviour : NorvitiaMonoBehaviour {
	public tk2dTextMesh LabelMessage;

	public tk2dBaseSprite SpriteIcon;
	public Transform TransformIcon;
	
	public bool rotateIcon = false;
	
	public TweenSequence tweenSequence;
	
	/// <summary>
	/// Stops a second completion coroutine from starting for the same waiting message; it is reset
	/// when a sequence completes.
	/// </summary>
	private bool didResetWaitNextMessage = false;
	public List<PopupMessageItem> ListQueuedMessages = new List<PopupMessageItem>();
	
	void OnApplicationPause(bool paused) {
		if (paused) {
			CheckWaitNextMessage();
		}
	}

	public void Show(string message, string spriteIcon, bool rotateIcon, bool waitUntilNextMessage, Goal goal, float timeShow = 3) {
		SceneMain.Instance.TransformPanelPopupMessage.gameObject.SetActive(true);
		ListQueuedMessages.Add(new PopupMessageItem(message, spriteIcon, rotateIcon, waitUntilNextMessage, goal, timeShow));
	}
	
	IEnumerator ThreadCompleteTween() {
		yield return new WaitForSeconds(0.5f);
		tweenSequence.TweenComplete(null);
	}
	
	void Update() {
		if (ListQueuedMessages.Count > 0) {
			if (tweenSequence == null) {
				PopupMessageItem newItem = ListQueuedMessages[0];
				
				LabelMessage.text = newItem.Message;
				// maxChars is raised to the text length so the whole message is drawn.
				LabelMessage.maxChars = LabelMessage.text.Length;
				LabelMessage.Commit();
				
				SpriteIcon.SetSprite(newItem.Icon);
				TransformIcon.localRotation = Quaternion.identity;
				rotateIcon = newItem.RotateIcon;
				
				Vector3 showPosition = new Vector3(0, 0, SceneMain.Instance.TransformPanelPopupMessage.localPosition.z);
				Vector3 hidePosition = SceneMain.POSITION_TOP_SMALL_PANEL_HIDE;
				hidePosition.z = SceneMain.Instance.TransformPanelPopupMessage.localPosition.z;
				
				trans.SetWithCurrentZ(SceneMain.POSITION_TOP_SMALL_PANEL_HIDE);
				
				tweenSequence = new TweenSequence(SceneMain.Instance.TransformPanelPopupMessage, OnCompleteTweenSequence);
				// Slides in over one second, then either waits or holds. For a non-waiting item,
				// the hold is a 0.1-second step to the same position after a TimeShow minus 0.1
				// delay, so the default 3 gives 2.9 plus 0.1 seconds. It then slides out over one
				// second.
				tweenSequence.Add(1, new GoTweenConfig().localPosition(new Vector3(0, 0, SceneMain.Instance.TransformPanelPopupMessage.localPosition.z), false).setEaseType(GoEaseType.SineOut));
				if (newItem.WaitUntilNextMessage) {
					// A zero-length WAIT item keeps the sequence on this step until
					// ThreadCompleteTween calls TweenComplete.
					TweenItem tweenItemWait = new TweenItem(0f, null);
					tweenItemWait.tweenItemType = TweenItem.TWEENITEM_TYPE.WAIT;
					tweenSequence.AddCustom(tweenItemWait);
				} else {
					tweenSequence.Add(0.1f, new GoTweenConfig().localPosition(showPosition, false).setDelay(newItem.TimeShow - 0.1f));
				}
				tweenSequence.Add(1, new GoTweenConfig().localPosition(hidePosition, false).setEaseType(GoEaseType.SineOut));
				tweenSequence.Play();
				
				if (newItem.TheGoal != null) {
					// Stars for a goal are granted when its message starts, not when it ends.
					SceneMain.Instance.TheStarsBehaviour.AddStars(newItem.TheGoal.StarReward);
				}
			} else {
				// With a later message queued, a waiting message is ended so the queue can move
				// on.
				if (ListQueuedMessages.Count > 1) {
					CheckWaitNextMessage();
				}
			}
			
			// Rotation runs only while messages are queued, at one full turn per second.
			if (rotateIcon && TransformIcon != null) {
				TransformIcon.Rotate(-Vector3.forward * 360 * Time.deltaTime);
			}
		}
	}
	
	void CheckWaitNextMessage() {
		// Acts only while the current step is the WAIT item, and only once per sequence.
		if (!didResetWaitNextMessage && tweenSequence != null && tweenSequence.currentTweenItem != null && tweenSequence.currentTweenItem.tweenItemType == TweenItem.TWEENITEM_TYPE.WAIT) {
			didResetWaitNextMessage = true;
			StartCoroutine(ThreadCompleteTween());
		}
	}
	
	void OnCompleteTweenSequence() {
		// The head item is removed only here, so each message keeps its place and blocks the next
		// one until its own sequence ends.
		ListQueuedMessages.RemoveAt(0);
		tweenSequence = null;
		didResetWaitNextMessage = false;
		
		if (ListQueuedMessages.Count == 0) {
			SceneMain.Instance.TransformPanelPopupMessage.gameObject.SetActive(false);
			
			// Scores are reported only after the last queued message has finished.
			KxGameSocial.Instance.ReportScore();
		}
	}
}
