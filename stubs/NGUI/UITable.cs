// Stand-in for NGUI's UITable: lays its children out in a table. Reposition takes the children
// (active ones only when hideInactive; sorted by name when sorted), measures each by the widgets
// it holds, and places them row by row, `columns` to a row (0: all in one row), each column as
// wide as its widest cell and each row as tall as its tallest, with `padding` around every cell.
// Rows go down from the table's origin (up for Direction.Up). It repositions on Start and when
// repositionNow is set.
using System.Collections.Generic;
using UnityEngine;

public class UITable : MonoBehaviour
{
	public enum Direction
	{
		Down,
		Up,
	}

	public int columns;
	public Direction direction = Direction.Down;
	public Vector2 padding = new Vector2(0f, 0f);
	public bool sorted;
	public bool hideInactive = true;
	public bool repositionNow;

	private List<Transform> mChildren;

	/// The children as the table last gathered them (gathered now if never).
	public List<Transform> children
	{
		get
		{
			if (mChildren == null)
				vGatherChildren();
			return mChildren;
		}
	}

	private void vGatherChildren()
	{
		mChildren = NGUITools.lstLaidOutChildren(transform, hideInactive, sorted);
	}

	private void Start()
	{
		Reposition();
	}

	private void LateUpdate()
	{
		if (repositionNow)
		{
			repositionNow = false;
			Reposition();
		}
	}

	public void Reposition()
	{
		vGatherChildren();
		int nCount = mChildren.Count;
		if (nCount == 0)
			return;
		int nColumns = columns > 0 ? columns : nCount;
		int nRows = (nCount + nColumns - 1) / nColumns;

		// Each cell's bounds, in the table's units (the child's scale applied).
		Vector3[] mins = new Vector3[nCount];
		Vector3[] maxs = new Vector3[nCount];
		float[] widths = new float[nColumns];
		float[] heights = new float[nRows];
		for (int i = 0; i < nCount; ++i)
		{
			Transform child = mChildren[i];
			Vector3 min;
			Vector3 max;
			UIWidget.bCalculateRelativeBounds(child, child, out min, out max);
			Vector3 s = child.localScale;
			mins[i] = new Vector3(min.x * s.x, min.y * s.y, 0f);
			maxs[i] = new Vector3(max.x * s.x, max.y * s.y, 0f);
			int col = i % nColumns;
			int row = i / nColumns;
			widths[col] = Mathf.Max(widths[col], maxs[i].x - mins[i].x);
			heights[row] = Mathf.Max(heights[row], maxs[i].y - mins[i].y);
		}

		for (int i = 0; i < nCount; ++i)
		{
			int col = i % nColumns;
			int row = i / nColumns;
			float x = padding.x;
			for (int c = 0; c < col; ++c)
				x += widths[c] + padding.x * 2f;
			float y = padding.y;
			for (int r = 0; r < row; ++r)
				y += heights[r] + padding.y * 2f;

			Transform child = mChildren[i];
			Vector3 pos = child.localPosition;
			pos.x = x - mins[i].x;
			pos.y = direction == Direction.Down ? -y - maxs[i].y : y - mins[i].y;
			child.localPosition = pos;
		}
	}
}
