using UnityEngine;

/// <summary>
/// Localizes its text mesh. It registers in the global list on Awake, then in Start and on any
/// later SetLocalizedText call writes the text for TextID, sizing maxChars to fit.
/// </summary>
public class TextBehavior : MonoBehaviour 
{
	public string TextID;
	
	private tk2dTextMesh textMesh;
	
	private void Awake()
	{
		Globals.ListLocalizeText.Add(this);
		textMesh = GetComponent<tk2dTextMesh>();
	}
	
	private void Start()
	{
		 SetLocalizedText();
	}
	
	public void SetLocalizedText()
	{
		string setText = Globals.TextManager.GetText(TextID);
		if ( textMesh != null )
		{
			textMesh.text = setText;
			textMesh.maxChars = textMesh.text.Length;
			textMesh.Commit();
		}
	}
}
