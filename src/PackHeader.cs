/*
 * Holds the header and progress text labels.
 */
using UnityEngine;

public class PackHeader : NorvitiaMonoBehaviour
{
	public tk2dTextMesh LabelHeader, LabelProgress;
}
