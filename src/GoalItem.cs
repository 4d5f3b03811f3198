/*
 * Holds one goal row's obtained marker and its three text labels.
 */
using UnityEngine;

public class GoalItem : MonoBehaviour
{

	public tk2dBaseSprite SpriteObtained;
	public tk2dTextMesh LabelGoalDescription;
	public tk2dTextMesh LabelGoalReward;
	public tk2dTextMesh LabelGoalProgress;

}
