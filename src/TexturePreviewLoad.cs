/*
 * Holds a single reference to a pack entry and has no behaviour.
 */
using UnityEngine;

public class TexturePreviewLoad {
	public PackDataBase packDataBase;
}
