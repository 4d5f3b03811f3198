/*
 * Header for the progress list. Its edit toggle flips a flag kept on the packs behaviour, which
 * shows the delete button on each item tile of the current group and the delete-all button.
 * Delete-all asks for confirmation, clears saved progress for every item in the group, then
 * redraws the list.
 */
using UnityEngine;

public class PackProgressHeader : NorvitiaMonoBehaviour
{
	public tk2dTextMesh LabelHeader;
	public tk2dTextMesh LabelButtonEdit;
	public GameObject GoButtonDeleteAll;

	public void ButtonEdit()
	{
		// The shared flag is flipped first, so SetEditMode reads the new value.
		SceneMain.Instance.ThePacksBehaviour.progressEditMode = !SceneMain.Instance.ThePacksBehaviour.progressEditMode;
		SetEditMode();
	}

	public void SetEditMode()
	{
		bool e = SceneMain.Instance.ThePacksBehaviour.progressEditMode;
		
		PackDataGroup pdg = SceneMain.Instance.ThePacksBehaviour.CurrentPackDataGroup;
		
		if(pdg != null)
		{
			for(int n=0; n<pdg.ListChildren.Count; n++)
			{
				// Null children and tiles that are not PackItem are skipped.
				if(pdg.ListChildren[n] != null && pdg.ListChildren[n].ThePackBase != null)
				{
					PackItem p = pdg.ListChildren[n].ThePackBase as PackItem;
					if(p != null)
					{
						p.GoButtonDelete.SetActive(e);
					}
				}
			}
		}
		
		// The button label switches to the DONE text in edit mode and to the EDIT text otherwise.
		LabelButtonEdit.text = Globals.TextManager.GetText(e ? "DONE" : "EDIT");
		LabelButtonEdit.maxChars = LabelButtonEdit.text.Length;
		LabelButtonEdit.Commit();
		
		GoButtonDeleteAll.SetActive(e);
	}

	public void ButtonDeleteAll()
	{
		SceneMain.Instance.TheMessageBoxBehaviour.Show(MessageBoxBehaviour.MSGBOX_TYPE.YES_NO, 
		                                               Globals.TextManager.GetText("message delete all progress"),
		                                               Globals.TextManager.GetText("yes"), Globals.TextManager.GetText("no"), string.Empty,
		                                               MessageBoxDeleteReply);
	}

	public void MessageBoxDeleteReply(MessageBoxBehaviour.MSGBOX_RESULT result)
	{	
		if(result == MessageBoxBehaviour.MSGBOX_RESULT.CONFIRM)
		{
			DeleteAll();
			UpdateScreen();
		}
	}

	/// <summary>
	/// Only children that are PackDataItem have progress cleared; the edit-mode flag is not reset
	/// here.
	/// </summary>
	private void DeleteAll()
	{
		PackDataGroup pdg = SceneMain.Instance.ThePacksBehaviour.CurrentPackDataGroup;
		
		if(pdg != null)
		{
			for(int n=0; n<pdg.ListChildren.Count; n++)
			{
				if(pdg.ListChildren[n] != null)
				{
					PackDataItem p = pdg.ListChildren[n] as PackDataItem;
					if(p != null)
					{                        
						SceneMain.Instance.ThePacksBehaviour.ClearPackDataItemSaveProgress(p.ID);
					}
				}
			}
		}
	}

	private void UpdateScreen()
	{
		SceneMain.Instance.ThePacksBehaviour.ShowList(SceneMain.Instance.ThePacksBehaviour.CurrentPackDataGroup);
	}
}
