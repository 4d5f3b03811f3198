/// <summary>
/// One localized entry: its lookup ID and its text, both empty by default.
/// </summary>
public class TextCoreItem
{
	public string ID = string.Empty;
	public string text = string.Empty;
}
