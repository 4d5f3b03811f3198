/*
 * Buy button for a group header: web builds open a fixed web page with the lower-cased platform
 * type as the query, and other builds buy the group by ID.
 */
using UnityEngine;

public class PackGroupHeader : NorvitiaMonoBehaviour
{
	public tk2dTextMesh LabelHeader;
	public tk2dTextMesh LabelDescription;
	public tk2dTextMesh LabelButtonBuy;
	public GameObject GoButtonBuy;

	[HideInInspector] public PackDataGroup ThePackDataGroup;

	public void ButtonBuy()
	{
		if (Globals.IsWeb())
        {
			Application.OpenURL("http://www.puzzle-publisher.example/jigsawpuzzleepic/?" + NorvitiaPlatform.platformType.ToString().ToLower());
		}
		else if(ThePackDataGroup != null)
		{
			SceneMain.Instance.TheBuyBehaviour.BuyItem(ThePackDataGroup.ID);
		}
	}
}
