/*
 * Represents one puzzle piece: sprite, collider, grid cell, lock state, side shapes and a
 * quarter-turn count from 0 to 3. The rotation helpers map that count to a z angle and turn or
 * mirror vectors to match. Tween callbacks clear their reference; after a scatter fly-in ends, the
 * piece may pick a random rotation and queue a RotationItem on the puzzle.
 */
using UnityEngine;
using System.Collections.Generic;

public class PuzzlePiece : NorvitiaMonoBehaviour
{
	public tk2dSprite SpritePiece;
	public BoxCollider TheCollider;
	public bool IsLocked = false;

	[HideInInspector]
	public tk2dSprite SpritePieceShadow;
	[HideInInspector]
	public Transform TransformPieceShadow;
	
	[HideInInspector]
	public Vector3 OriginalPosition;
	[HideInInspector]
	public Vector3 DragStartPosition;	
	[HideInInspector]
	public int Rotation = 0;
	[HideInInspector]
	public int ArrayX = -1;
	[HideInInspector]
	public int ArrayY = -1;
	[HideInInspector]
	public bool IsEdgePiece = false;
	[HideInInspector]
	public bool IsRotating = false;
	
	[HideInInspector]
	public TweenSequence TweenFly = null;
	[HideInInspector]
	public TweenSequence TweenFade = null;
	[HideInInspector]
	public TweenSequence TweenMatch = null;
		
	public SIDE_TYPE SideLeft = SIDE_TYPE.NONE;
	public SIDE_TYPE SideTop = SIDE_TYPE.NONE;
	public SIDE_TYPE SideRight = SIDE_TYPE.NONE;
	public SIDE_TYPE SideBottom = SIDE_TYPE.NONE;

	public enum SIDE_TYPE
	{
		NONE,
		WALL,
		ARM,
		HOLE,
	}

	/// <summary>
	/// Returns state to defaults for reuse; positions and shadow references are left unchanged.
	/// </summary>
	public void Reset()
	{
		ArrayX = -1;
		ArrayY = -1;
		Rotation = 0;
		IsEdgePiece = false;
		IsLocked = false;
		IsRotating = false;
		TweenFly = null;
		TweenFade = null;
		TweenMatch = null;
		SideLeft = SIDE_TYPE.NONE;
		SideTop = SIDE_TYPE.NONE;
		SideRight = SIDE_TYPE.NONE;
		SideBottom = SIDE_TYPE.NONE;
	}

	/// <summary>
	/// Each Rotation step is a 90-degree clockwise turn, z = 360 - 90 * Rotation: 1 gives 270, 3
	/// gives 90; 0 or any other value gives zero.
	/// </summary>
	public Vector3 GetRotationValue()
	{
		if (Rotation == 3)
		{
			return new Vector3(0f, 0f, 90f);
		}
		else if (Rotation == 2)
		{
			return new Vector3(0f, 0f, 180f);
		}
		else if (Rotation == 1)
		{			
			return new Vector3(0f, 0f, 270f);
		}

		return Vector3.zero;
	}

	/// <summary>
	/// Turns the vector clockwise by Rotation quarter turns; with Rotation 1, (1,0) becomes (0,-1).
	/// z is kept.
	/// </summary>
	public Vector3 GetConnectionVector3(Vector3 org)
	{
		Vector3 newVec = org;

		if (Rotation == 1)
		{
			newVec.x = org.y;
			newVec.y = -org.x;
		}
		else if (Rotation == 2)
		{			
			newVec.x = -org.x;
			newVec.y = -org.y;
		}
		else if (Rotation == 3)
		{			
			newVec.x = -org.y;
			newVec.y = org.x;
		}

		return newVec;
	}

	/// <summary>
	/// Combines the quarter turn with a flip of y: with Rotation 0, (1,2) becomes (1,-2); with
	/// Rotation 1, (-2,-1).
	/// </summary>
	public Vector3 GetRotationVector3(Vector3 org)
	{
		Vector3 newVec = org;

		if (Rotation == 0)
		{
			newVec.x = org.x;
			newVec.y = -org.y;
		}
		else if (Rotation == 1)
		{
			newVec.x = -org.y;
			newVec.y = -org.x;
		}
		else if (Rotation == 2)
		{			
			newVec.x = -org.x;
			newVec.y = org.y;
		}
		else if (Rotation == 3)
		{			
			newVec.x = org.y;
			newVec.y = org.x;
		}

		return newVec;
	}

	public void TweenCompletedFly()
	{
		TweenFly = null;
		SceneMain.Instance.ThePuzzle.scatteringPieces = false;

		if (SceneMain.Instance.ThePuzzle.rotationEnabled && !SceneMain.Instance.ThePuzzle.firstTimeRotation)
		{
			Rotation = UnityEngine.Random.Range(0, 4);

			List<PuzzlePiece> list = new List<PuzzlePiece>();
			list.Add(this);
			PieceDrag pd = new PieceDrag(-1, this, list);
			// A one-piece drag at rotation 0 measures the unrotated piece; its centre, scaled back
			// by 1 / MaxZoomOut, becomes the world-space pivot.
			pd.CalculateSize(Vector3.zero, 0, SceneMain.Instance.ThePuzzle.MaxZoomOut);

			Vector3 aroundPoint = SceneMain.Instance.ThePuzzle.TransformPieces.TransformPoint(pd.PieceSize.center * (1f / SceneMain.Instance.ThePuzzle.MaxZoomOut));

			SceneMain.Instance.ThePuzzle.ListRotation.Add(new RotationItem(this.trans, aroundPoint, 0.25f, GetRotationValue().z, this, null));
			IsRotating = true;
		}
	}
	
	public void TweenCompletedFade()
	{
		TweenFade = null;
		this.trans.gameObject.SetActive(false);
	}
	
	public void TweenCompletedMatch()
	{
		TweenMatch = null;
	}

	public string GetPieceTypeString()
	{
		// Letters in left, top, right, bottom order; wall, arm, hole, none gives "wahn".
		return GetSideTypeString(SideLeft) + GetSideTypeString(SideTop) + GetSideTypeString(SideRight) + GetSideTypeString(SideBottom);
	}

	public string GetSideTypeString(SIDE_TYPE type)
	{
		switch (type)
		{
		case SIDE_TYPE.NONE:
			return "n";
		case SIDE_TYPE.WALL:
			return "w";
		case SIDE_TYPE.ARM:
			return "a";
		case SIDE_TYPE.HOLE:
			return "h";
		}

		return "#";
	}
}
