/*
 * Pairs a Transform with its PackBase in a small value type.
 */
using UnityEngine;

public struct SpawnedItem {
	public Transform trans;
	public PackBase packBase;

	public SpawnedItem(Transform t, PackBase pb) {
		trans = t;
		packBase = pb;
	}
}
