/*
 * Single pack tile where only vertical movement cancels a tap. Its delete button asks for
 * confirmation, then clears the item's saved progress and redraws the current group's list.
 */
using UnityEngine;

public class PackItem : PackBase
{
	public tk2dSprite SpriteStars;
	public tk2dTextMesh TextProgress, TextProgressShadow, LabelHeader;
	public GameObject GoButtonDelete;

	public override BASE_TYPE GetBaseType()
	{
		return BASE_TYPE.ITEM;
	}

	public override bool GetCheckX()
	{
		return false;
	}

	public override bool GetCheckY()
	{
		return true;
	}

	public void ButtonDelete()
	{
		SceneMain.Instance.TheMessageBoxBehaviour.Show(MessageBoxBehaviour.MSGBOX_TYPE.YES_NO, 
		                                               Globals.TextManager.GetText("message delete progress"),
		                                               Globals.TextManager.GetText("yes"), Globals.TextManager.GetText("no"), string.Empty,
		                                               MessageBoxDeleteReply);
	}

	public void MessageBoxDeleteReply(MessageBoxBehaviour.MSGBOX_RESULT result)
	{	
		// Any result other than confirm leaves the progress untouched.
		if(result == MessageBoxBehaviour.MSGBOX_RESULT.CONFIRM)
		{
			DeleteItem();
			UpdateScreen();
		}
	}

	private void DeleteItem()
	{
		if( ThePackDataBase != null)
		{
			// Data that is not a pack item is skipped without clearing anything.
			PackDataItem i = ThePackDataBase as PackDataItem;
			if(i != null)
			{
				SceneMain.Instance.ThePacksBehaviour.ClearPackDataItemSaveProgress(i.ID);
			}
		}
	}

	private void UpdateScreen()
	{
		SceneMain.Instance.ThePacksBehaviour.ShowList(SceneMain.Instance.ThePacksBehaviour.CurrentPackDataGroup);
	}
}
