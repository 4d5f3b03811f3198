/*
 * Holds a featured strip's item container and tk2d scroll area.
 */
using UnityEngine;

public class PackFeatured : NorvitiaMonoBehaviour
{
	public Transform TransformItems;
	public tk2dUIScrollableArea ScrollableArea;
}
