// Stand-in for 2D Toolkit: tk2dFontData (a bitmap font; only its line height, which sizes text meshes).
using UnityEngine;

public class tk2dFontData : MonoBehaviour
{
	public float lineHeight = 32f;
}
