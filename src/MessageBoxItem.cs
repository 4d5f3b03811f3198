/*
 * Holds one queued message box request: its type, texts, starting input, text size and result
 * callback.
 */
using System;

public class MessageBoxItem
{
	public Action<MessageBoxBehaviour.MSGBOX_RESULT> onComplete;
	public bool smallText;
	public MessageBoxBehaviour.MSGBOX_TYPE msgBoxType = MessageBoxBehaviour.MSGBOX_TYPE.OK;
	public string message = string.Empty;
	public string buttonOkConfirm = string.Empty;
	public string buttonCancel = string.Empty;
	public string textInput = string.Empty;
}
