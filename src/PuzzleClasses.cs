/*
 * Holds the helper types used while a puzzle is played. PieceDrag tracks one drag and the group of
 * pieces moving with it. CalculateSize builds a box over that group, using RotatePoints to turn
 * each piece's corner and sprite size into min and max corners for its rotation; ClampPosition and
 * GetExtentsArea then measure that box against the game camera's screen extents. PieceSprite keeps
 * texel bounds plus a running total box, RotationItem records one pending turn, and
 * ConnectionsItem groups pieces with an edge-piece count.
 */
using System.Collections.Generic;
using UnityEngine;

public class PieceDrag
{
	public PuzzlePiece ThePuzzlePiece;
	/// <summary>
	/// -1 is used for a drag with no finger, as TweenCompletedFly passes it.
	/// </summary>
	public int FingerID = -1;
	public List<PuzzlePiece> ListMovePieces = new List<PuzzlePiece>();
	/// <summary>
	/// Box of the whole group in scaled local coordinates; it has zero size until CalculateSize
	/// runs.
	/// </summary>
	public Bounds PieceSize = new Bounds(Vector3.zero, Vector3.zero);

	public PieceDrag(int theFingerID, PuzzlePiece thePiece, List<PuzzlePiece> theListMovePieces)
	{
		this.FingerID = theFingerID;
		this.ThePuzzlePiece = thePiece;
		this.ListMovePieces = theListMovePieces;
	}

	public Rect GetExtentsArea()
	{
		// Half of extents is a quarter of the box size: with a 100-wide screen and a 40-wide box,
		// vec.x is 10 and the area runs from -40 to 40, centred on the origin.
		Vector2 vec = new Vector2(PieceSize.extents.x / 2f, PieceSize.extents.y / 2f);
		Rect screenExtents = SceneMain.Instance.tk2dCameraGame.ScreenExtents;
		return new Rect(-(screenExtents.width / 2f - vec.x), -(screenExtents.height / 2f - vec.y), screenExtents.width - vec.x * 2f, screenExtents.height - vec.y * 2f);
	}

	/// <summary>
	/// Trims each edge of PieceSize lying outside the screen extents; the box shrinks rather than
	/// moves, since setting min keeps max and setting max keeps min.
	/// </summary>
	public void ClampPosition()
	{
		Rect screenExtents = SceneMain.Instance.tk2dCameraGame.ScreenExtents;

		if (PieceSize.min.x < screenExtents.xMin)
		{
			PieceSize.min = new Vector3(screenExtents.xMin, PieceSize.min.y, PieceSize.min.z);
		}

		if (PieceSize.max.x > screenExtents.xMax)
		{
			PieceSize.max = new Vector3(screenExtents.xMax, PieceSize.max.y, PieceSize.max.z);
		}

		if (PieceSize.min.y < screenExtents.yMin)
		{
			PieceSize.min = new Vector3(PieceSize.min.x, screenExtents.yMin, PieceSize.min.z);
		}

		if (PieceSize.max.y > screenExtents.yMax)
		{
			PieceSize.max = new Vector3(PieceSize.max.x, screenExtents.yMax, PieceSize.max.z);
		}
	}

	/// <summary>
	/// Positions are scaled by theScale before rotating, so the box is in scaled space; an empty
	/// list leaves a zero box at the origin. The i == 0 tests seed the running minima and maxima
	/// from the first piece.
	/// </summary>
	public void CalculateSize(Vector3 startPos, int currentRotation, float theScale)
	{
		float minX = 0f;
		float maxX = 0f;
		float minY = 0f;
		float maxY = 0f;

		for (int i = 0; i < ListMovePieces.Count; i++)
		{
			PuzzlePiece currentPiece = ListMovePieces[i];

			if (currentPiece != null)
			{
				Vector3 min = new Vector3(currentPiece.trans.localPosition.x * theScale, currentPiece.trans.localPosition.y * theScale, 0f);
				Vector3 max = min;

				RotatePoints(currentRotation, ref min, ref max, currentPiece.SpritePiece.CurrentSprite.boundsData[1].x * theScale, currentPiece.SpritePiece.CurrentSprite.boundsData[1].y * theScale);

				if (i == 0 || min.x < minX)
				{
					minX = min.x;
				}
				if (i == 0 || min.y < minY)
				{
					minY = min.y;
				}

				if (i == 0 || max.x > maxX)
				{
					maxX = max.x;
				}
				if (i == 0 || max.y > maxY)
				{
					maxY = max.y;
				}
			}
		}

		PieceSize.min = new Vector3(minX, minY, 0f);
		PieceSize.max = new Vector3(maxX, maxY, 0f);
	}

	/// <summary>
	/// Treats min as the anchor corner and extends it by width addX and height addY in the
	/// direction of the quarter turn; for rotations 1 and 3, width runs along y. Example, anchor
	/// (10,20), addX 4, addY 6: rotation 0 gives min (10,14), max (14,20); rotation 1 gives min
	/// (4,16), max (10,20). Any other rotation leaves both as passed.
	/// </summary>
	public void RotatePoints(int rotation, ref Vector3 min, ref Vector3 max, float addX, float addY)
	{
		// The copy is needed because min is overwritten before later lines read the anchor.
		Vector3 tempMin = min;

		if (rotation == 0)
		{
			min.x = tempMin.x;
			max.x = tempMin.x + addX;
			
			min.y = tempMin.y - addY;
			max.y = tempMin.y;
		}
		else if (rotation == 1)
		{
			min.y = tempMin.y - addX;
			max.y = tempMin.y;

			min.x = tempMin.x - addY;
			max.x = tempMin.x;
		}
		else if (rotation == 2)
		{			
			min.x = tempMin.x - addX;
			max.x = tempMin.x;
			
			min.y = tempMin.y;
			max.y = tempMin.y + addY;
		}
		else if (rotation == 3)
		{			
			min.y = tempMin.y;
			max.y = tempMin.y + addX;
			
			min.x = tempMin.x;
			max.x = tempMin.x + addY;
		}
	}
}

public class PieceSprite
{
	public tk2dSpriteDefinition sd;
	public int textureWidth = -1;
	public int textureHeight = -1;

	/// <summary>
	/// -1 marks a bound not yet set.
	/// </summary>
	public int minX = -1, maxX = -1, minY = -1, maxY = -1;
	public int totalMinX = -1, totalMaxX = -1, totalMinY = -1, totalMaxY = -1;

	public PieceSprite(tk2dSpriteDefinition theSd, int theTextureWidth, int theTextureHeight)
	{
		sd = theSd;
		textureWidth = theTextureWidth;
		textureHeight = theTextureHeight;
	}

	public void CalculatePosition()
	{
		Puzzle.CalculateUvsPosition(ref sd.uvs, ref minX, ref maxX, ref minY, ref maxY, textureWidth, textureHeight);
	}

	/// <summary>
	/// Widens the total X range to take in the given one; for Y it keeps the larger min and the
	/// smaller max instead. A bound still at -1 simply takes the given value.
	/// </summary>
	public void UpdateTotalSize(int checkMinX, int checkMaxX, int checkMinY, int checkMaxY)
	{
		if (checkMinX < totalMinX || totalMinX == -1)
		{
			totalMinX = checkMinX;
		}
		if (checkMaxX > totalMaxX || totalMaxX == -1)
		{
			totalMaxX = checkMaxX;
		}

		if (checkMinY > totalMinY || totalMinY == -1)
		{
			totalMinY = checkMinY;
		}
		if (checkMaxY < totalMaxY || totalMaxY == -1)
		{
			totalMaxY = checkMaxY;
		}
	}
}

public class RotationItem
{
	public Transform TheTransform;
	public Vector3 StartPoint = Vector3.zero;
	public Vector3 AroundPoint = Vector3.zero;
	public ConnectionsItem ConnectionsItem;
	public float TargetAngle;
	public float TimeLeft;
	public PuzzlePiece Piece;
	public float AngleAmount;

	public RotationItem(Transform theTransform, Vector3 thePoint, float theTimeLeft, float theTargetAngle, PuzzlePiece thePiece, ConnectionsItem theConnectionsItem)
	{
		TheTransform = theTransform;
		ConnectionsItem = theConnectionsItem;
		AroundPoint = thePoint;
		TimeLeft = theTimeLeft;
		TargetAngle = theTargetAngle;
		Piece = thePiece;
		StartPoint = theTransform.position;

		// Angle still to turn: current 180 and target 90 give 90; a current z of 0 counts as 360,
		// so target 90 gives 270.
		AngleAmount = TheTransform.localEulerAngles.z == 0f ? 360f - TargetAngle : TheTransform.localEulerAngles.z - TargetAngle;
	}
}

public class ConnectionsItem
{
	[HideInInspector]
	public int NumberOfEdgePieces = 0;
	[HideInInspector]
	public List<PuzzlePiece> ListPieces = new List<PuzzlePiece>();
}
