/*
 * Holds one options row's sliced background sprite reference.
 */
using UnityEngine;

public class OptionsItem : MonoBehaviour
{
	public tk2dSlicedSprite SpriteBackground;
}
