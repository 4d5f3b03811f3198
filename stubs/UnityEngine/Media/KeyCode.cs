// Stand-in for the Unity engine: KeyCode (the keys the game reads, with Unity's numbers).
namespace UnityEngine
{
	public enum KeyCode
	{
		None = 0,
		Return = 13,
		Escape = 27,
		KeypadEnter = 271,
		Menu = 319
	}
}
