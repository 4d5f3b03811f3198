/*
 * Shows modal message boxes one at a time from a first-in, first-out queue. Show appends a
 * MessageBoxItem, and if no box is on screen, ProcessNextItem takes the oldest one. It fills the
 * labels, enables the widgets for the box's type and pops the window in over a darkened
 * background. Each closing handler runs the item's callback with CONFIRM or CANCEL, or updates the
 * rating options, then calls ProcessNextItem again; that call hides the panel once the queue is
 * empty. Update adds Enter and Escape handling for OK, KEY and TEXT boxes.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class MessageBoxBehaviour : MonoBehaviour 
{
	/// <summary>
	/// Selects what ProcessNextItem enables: OK shows one button, YES_NO and the two input types
	/// show confirm and cancel, and RATE shows its own group.
	/// </summary>
	public enum MSGBOX_TYPE
	{
		OK = 1,
		YES_NO = 2,
		RATE = 3,
		KEY = 4,
		TEXT = 5,
	}
	
	/// <summary>
	/// Passed to an item's callback: CONFIRM from the OK or confirm button, CANCEL from the cancel
	/// button.
	/// </summary>
	public enum MSGBOX_RESULT
	{
		CONFIRM = 1,
		CANCEL = 2,
	}
	
	public const float RATE_WAIT_TIME = 5f; // seconds before offer
	
	public GameObject GoButtonConfirm;
	public GameObject GoButtonCancel;
	public GameObject GoButtonOK;
	public GameObject GoRate;
	public GameObject GoTextInput;
	public Keytk2dUITextInput TextInput;
	public tk2dTextMesh LabelButtonConfirm;
	public tk2dTextMesh LabelButtonCancel;
	public tk2dTextMesh LabelButtonOK;
	public tk2dTextMesh LabelMessage;
	public tk2dTextMesh LabelMessageSmall;
	public tk2dTextMesh LabelMessageRate;
	public tk2dTextMesh LabelTextCursor;
	public tk2dSlicedSprite SpriteBlackBackground;
	public Transform TransformWindow;
	
	// Variables
	public bool IsActive;
	/// <summary>
	/// Cursor blink sequence for input boxes; replaced on each KEY or TEXT item.
	/// </summary>
	public TweenSequence TweenTextCursor;
	
	/// <summary>
	/// Pending items, oldest first; the item on screen is removed from here and kept in
	/// CurrentItem.
	/// </summary>
	public List<MessageBoxItem> ListItems = new List<MessageBoxItem>();
	/// <summary>
	/// Null while nothing is displayed; Show checks this to decide whether to start processing.
	/// </summary>
	public MessageBoxItem CurrentItem;
	
	public void Show(MSGBOX_TYPE theType, string message, string buttonOKConfirm, string buttonCancel = "", string textInput = "", Action<MSGBOX_RESULT> doOnComplete = null, bool smallText = false)
	{
		IsActive = true;
		
		MessageBoxItem newItem = new MessageBoxItem();
		newItem.msgBoxType = theType;
		newItem.onComplete = doOnComplete;
		newItem.buttonCancel = buttonCancel;
		newItem.buttonOkConfirm = buttonOKConfirm;
		newItem.message = message;
		newItem.textInput = textInput;
		newItem.smallText = smallText;
		
		ListItems.Add(newItem);
		
		// If a box is already open, the new item waits until the current box is closed.
		if(CurrentItem == null)
		{
			ProcessNextItem();
		}
	}
	
	private void ProcessNextItem()
	{
		bool useSmallText = true;
		
		// An empty queue hides the panel and clears CurrentItem, which ends the chain of boxes.
		if(ListItems == null || (ListItems != null && ListItems.Count <= 0))
		{
			Hide();
			return;
		}
		
		CurrentItem = ListItems[0];
		ListItems.RemoveAt(0);
		
		if(CurrentItem == null)
		{
			return;
		}
		
		LabelMessage.text = CurrentItem.message;
		// maxChars is set to the text length so the whole message fits the mesh; both labels
		// receive the text and only one is enabled below.
		LabelMessage.maxChars = CurrentItem.message.Length;
		LabelMessage.Commit();
		
		LabelMessageSmall.text = CurrentItem.message;
		LabelMessageSmall.maxChars = CurrentItem.message.Length;
		LabelMessageSmall.Commit();

		switch(CurrentItem.msgBoxType)
		{
			case MSGBOX_TYPE.OK:
			{
				LabelButtonOK.text = CurrentItem.buttonOkConfirm;
				LabelButtonOK.maxChars = CurrentItem.buttonOkConfirm.Length;
				LabelButtonOK.Commit();
				
				LabelMessage.gameObject.SetActive(!CurrentItem.smallText);
				// useSmallText is always true, so this enables the small label exactly when the
				// item asks for small text, the opposite of the line above.
				LabelMessageSmall.gameObject.SetActive(useSmallText == CurrentItem.smallText);
				
				GoRate.SetActive(false);
				GoButtonConfirm.SetActive(false);
				GoButtonCancel.SetActive(false);
				GoButtonOK.SetActive(true);
				GoTextInput.SetActive(false);
				break;
			}
			case MSGBOX_TYPE.YES_NO:
			{
				LabelButtonConfirm.text = CurrentItem.buttonOkConfirm;
				LabelButtonConfirm.maxChars = CurrentItem.buttonOkConfirm.Length;
				LabelButtonConfirm.Commit();
				
				LabelButtonCancel.text = CurrentItem.buttonCancel;
				LabelButtonCancel.maxChars = CurrentItem.buttonCancel.Length;
				LabelButtonCancel.Commit();
				
				LabelMessage.gameObject.SetActive(!CurrentItem.smallText);
				LabelMessageSmall.gameObject.SetActive(useSmallText == CurrentItem.smallText);
				
				GoRate.SetActive(false);
				GoButtonConfirm.SetActive(true);
				GoButtonCancel.SetActive(true);
				GoButtonOK.SetActive(false);
				GoTextInput.SetActive(false);
				break;
			}
			case MSGBOX_TYPE.RATE:
			{
				// The "#" placeholder is replaced with the rate pack's puzzle count.
				LabelMessageRate.text = Globals.TextManager.GetText(OnlineOptions.showrating == 2 ? "rate message v2" : "rate message", string.Empty).Replace("#", PacksBehaviour.NUM_RATE.ToString());
				LabelMessageRate.maxChars = LabelMessageRate.text.Length;
				LabelMessageRate.Commit();
				
				LabelMessage.gameObject.SetActive(false);
				LabelMessageSmall.gameObject.SetActive(false);
				
				GoRate.SetActive(true);
				GoButtonConfirm.SetActive(false);
				GoButtonCancel.SetActive(false);
				GoButtonOK.SetActive(false);
				GoTextInput.SetActive(false);
				break;
			}
			case MSGBOX_TYPE.KEY:
			{
			#region
				LabelButtonConfirm.text = CurrentItem.buttonOkConfirm;
				LabelButtonConfirm.maxChars = CurrentItem.buttonOkConfirm.Length;
				LabelButtonConfirm.Commit();
				
				LabelButtonCancel.text = CurrentItem.buttonCancel;
				LabelButtonCancel.maxChars = CurrentItem.buttonCancel.Length;
				LabelButtonCancel.Commit();
				
				// KEY and TEXT set isKey and isName the opposite way round; the stored textInput
				// becomes the starting text.
				TextInput.isKey = true;
				TextInput.isName = false;
				TextInput.Text = CurrentItem.textInput;
				
				LabelMessage.gameObject.SetActive(!CurrentItem.smallText);
				LabelMessageSmall.gameObject.SetActive(useSmallText == CurrentItem.smallText);
				
				GoRate.SetActive(false);
				GoButtonConfirm.SetActive(true);
				GoButtonCancel.SetActive(true);
				GoButtonOK.SetActive(false);
				GoTextInput.SetActive(true);
				
				TextInput.isSelected = false;
				TextInput.SetFocus();
				
				// Focus is requested now and again 0.5 seconds later. Invoke looks up
				// InvokeSetTextFocus by name, so renaming that method breaks the second call.
				Invoke("InvokeSetTextFocus", 0.5f);
				
				// Destroying the earlier sequence keeps two blink loops from driving the same
				// label.
				if(TweenTextCursor != null)
				{
					TweenTextCursor.Destroy();
				}
				
				TweenTextCursor = new TweenSequence(LabelTextCursor, OnCompleteTweenCursor);
				// Each step waits 0.5 seconds, then switches colour in 0.01 seconds: yellow, then
				// invisible. One blink cycle takes 1.02 seconds.
				TweenTextCursor.Add(0.01f, new GoTweenConfig().setDelay(0.5f).colorProp("colorCommit", Color.yellow, false));
				TweenTextCursor.Add(0.01f, new GoTweenConfig().setDelay(0.5f).colorProp("colorCommit", Globals.COLOR_INVISIBLE, false));
				TweenTextCursor.Play();
				break;
				#endregion
			}
			case MSGBOX_TYPE.TEXT:
			{
			#region
				LabelButtonConfirm.text = CurrentItem.buttonOkConfirm;
				LabelButtonConfirm.maxChars = CurrentItem.buttonOkConfirm.Length;
				LabelButtonConfirm.Commit();
				
				LabelButtonCancel.text = CurrentItem.buttonCancel;
				LabelButtonCancel.maxChars = CurrentItem.buttonCancel.Length;
				LabelButtonCancel.Commit();
				
				TextInput.isKey = false;
				TextInput.isName = true;
				TextInput.Text = CurrentItem.textInput;
				
				LabelMessage.gameObject.SetActive(!CurrentItem.smallText);
				LabelMessageSmall.gameObject.SetActive(useSmallText == CurrentItem.smallText);
				
				GoRate.SetActive(false);
				GoButtonConfirm.SetActive(true);
				GoButtonCancel.SetActive(true);
				GoButtonOK.SetActive(false);
				GoTextInput.SetActive(true);
				
				TextInput.isSelected = false;
				TextInput.SetFocus();
				
				Invoke("InvokeSetTextFocus", 0.5f);
				
				if(TweenTextCursor != null)
				{
					TweenTextCursor.Destroy();
				}
				
				TweenTextCursor = new TweenSequence(LabelTextCursor, OnCompleteTweenCursor);
				TweenTextCursor.Add(0.01f, new GoTweenConfig().setDelay(0.5f).colorProp("colorCommit", Color.yellow, false));
				TweenTextCursor.Add(0.01f, new GoTweenConfig().setDelay(0.5f).colorProp("colorCommit", Globals.COLOR_INVISIBLE, false));
				TweenTextCursor.Play();
				
				break;
				#endregion
			}
		}
		
		float offsetAppHarbor = 0;
		// With a banner ad showing, the window's y is set to 20 instead of 0.
		if(Globals.TheAdSystem != null && Globals.TheAdSystem.isShowingBannerAd)
		{
			offsetAppHarbor = 20f;
		}
		
		TransformWindow.SetY(offsetAppHarbor);
		
		FadeInBlack();
		
		// The window starts at zero scale and grows to full size over 0.3 seconds, while the
		// background darkens over the same time.
		TransformWindow.localScale = Vector3.zero;
		TransformWindow.scaleTo(0.3f, Vector3.one);
		
		SceneMain.Instance.TransformPanelMessageBox.SetWithCurrentZ(Vector3.zero);
		SceneMain.Instance.TransformPanelMessageBox.gameObject.SetActive(true);
	}
	
	/// <summary>
	/// Deactivates the panel and moves it to the fully hidden position; clearing CurrentItem lets
	/// the next Show display at once.
	/// </summary>
	private void Hide()
	{
		CurrentItem = null;
		
		SceneMain.Instance.TransformPanelMessageBox.gameObject.SetActive(false);
		SceneMain.Instance.TransformPanelMessageBox.SetWithCurrentZ(SceneMain.POSITION_COMPLETELY_HIDDEN);
		IsActive = false;
	}
	
	public void InvokeSetTextFocus()
	{
		TextInput.isSelected = false;
		TextInput.SetFocus();
	}
	
	public void OnCompleteTweenCursor()
	{
		// Replaying on completion makes the cursor blink until the sequence is destroyed.
		TweenTextCursor.Play();
	}
	
	public void FadeInBlack()
	{
		// The background starts fully transparent and tweens to 80 percent black over 0.3 seconds.
		SpriteBlackBackground.color = new Color(0f, 0f, 0f, 0f);
		SpriteBlackBackground.gameObject.SetActive(true);
		Go.to(SpriteBlackBackground, 0.3f, new GoTweenConfig().colorProp("color", new Color(0f, 0f, 0f, 0.8f), false));
	}
	
	public void FadeOutBlack()
	{
		// Once fully transparent, the background object is deactivated by
		// TweenFadeOutBlackCompleted.
		Go.to(SpriteBlackBackground, 0.3f, new GoTweenConfig().colorProp("color", new Color(0f, 0f, 0f, 0f), false).onComplete(TweenFadeOutBlackCompleted));
	}
	
	public void TweenFadeOutBlackCompleted(AbstractGoTween tween)
	{
		SpriteBlackBackground.gameObject.SetActive(false);
	}
	
	/// <summary>
	/// On back, OK boxes confirm, YES_NO boxes cancel and RATE boxes act like ButtonRateMaybe. KEY
	/// and TEXT boxes are left to the Escape handling in Update.
	/// </summary>
	public void ButtonBack()
	{
		if(CurrentItem == null)
		{
			return;
		}
		
		switch(CurrentItem.msgBoxType)
		{
			case MSGBOX_TYPE.OK: ButtonConfirm(); break;
			case MSGBOX_TYPE.YES_NO: ButtonCancel(); break;
			case MSGBOX_TYPE.RATE: ButtonRateMaybe(); break;
		}
	}
	
	/// <summary>
	/// The callback runs before the next item is taken, so a callback that calls Show queues its
	/// box behind any items already pending.
	/// </summary>
	private void ButtonConfirm()
	{
		if(CurrentItem != null && CurrentItem.onComplete != null)
		{
			CurrentItem.onComplete(MSGBOX_RESULT.CONFIRM);
		}
		ProcessNextItem();
	}
	
	private void ButtonCancel()
	{
		if(CurrentItem != null && CurrentItem.onComplete != null)
		{
			CurrentItem.onComplete(MSGBOX_RESULT.CANCEL);
		}
		ProcessNextItem();
	}
	
	/// <summary>
	/// Turns further rate prompts off and resets the ask counter, saving immediately.
	/// </summary>
	private void ButtonRateNo()
	{
		Globals.TheOptions.RateShow = false;
		Globals.TheOptions.RateAskCount = 0;
		Globals.TheSavegame.Save(true);
		
		ProcessNextItem();
	}
	
	/// <summary>
	/// Resets only the ask counter and leaves RateShow unchanged.
	/// </summary>
	private void ButtonRateMaybe()
	{
		Globals.TheOptions.RateAskCount = 0;
		Globals.TheSavegame.Save(true);
		
		ProcessNextItem();
	}
	
	/// <summary>
	/// Marks the game as rated, adds the rate pack, saves the savegame and PlayerPrefs, opens the
	/// review page and closes this box. InvokeRated follows one second later, again called by name.
	/// </summary>
	private void ButtonRateYes()
	{
		Globals.TheOptions.RateShow = false;
		Globals.TheOptions.RateAskCount = 0;
		Globals.TheOptions.DidRate = true;
		
		SceneMain.Instance.ThePacksBehaviour.AddRatePack(true);
		SceneMain.Instance.ThePacksBehaviour.UpdateAvailablePacks();
		Globals.TheSavegame.Save(true);
		PlayerPrefs.Save();
		
		Application.OpenURL(NorvitiaNetwork.Instance.GetUrlRateReview());
		ProcessNextItem();
		
		Invoke("InvokeRated", 1.0f);
	}
	
	private void InvokeRated()
	{
		// A confirmation OK box with no callback follows only when showrating is 1.
		if(OnlineOptions.showrating == 1)
		{
			Show(MSGBOX_TYPE.OK, Globals.TextManager.GetText("rate successfull", string.Empty).Replace("#", Globals.TextManager.GetText("pack rate", string.Empty)), Globals.TextManager.GetText("ok", string.Empty), string.Empty, string.Empty, null);
			return;
		}
	}
	
	private void Update()
	{
		if(CurrentItem != null)
		{
			// Input boxes confirm on Enter and cancel on Escape, while OK boxes confirm on either
			// key. YES_NO and RATE boxes get no keyboard handling here.
			if(CurrentItem.msgBoxType == MSGBOX_TYPE.KEY ||
				CurrentItem.msgBoxType == MSGBOX_TYPE.TEXT)
			{		
				if(Input.GetKeyUp(KeyCode.Return) || Input.GetKeyUp(KeyCode.KeypadEnter))
				{
					ButtonConfirm();
				}
				else if(Input.GetKeyUp(KeyCode.Escape))
				{
					ButtonCancel();
				}
			}
			else if(CurrentItem.msgBoxType == MSGBOX_TYPE.OK)
			{
				if(Input.GetKeyUp(KeyCode.Return) || Input.GetKeyUp(KeyCode.KeypadEnter) || Input.GetKeyUp(KeyCode.Escape))
				{
					ButtonConfirm();
				}
			}
		}
	}
}
