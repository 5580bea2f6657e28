// Stand-in for NGUI's UIGrid: lays its children out on a grid of cellWidth by cellHeight cells,
// across (Horizontal) or down (Vertical), maxPerLine to a line (0: one line). Reposition takes the
// children (active ones only when hideInactive; sorted by name when sorted); it repositions on Start
// and when repositionNow is set.
using System.Collections.Generic;
using UnityEngine;

public class UIGrid : MonoBehaviour
{
	public enum Arrangement
	{
		Horizontal,
		Vertical,
	}

	public Arrangement arrangement = Arrangement.Horizontal;
	public int maxPerLine;
	public float cellWidth = 200f;
	public float cellHeight = 200f;
	public bool sorted;
	public bool hideInactive = true;
	public bool repositionNow;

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
		List<Transform> list = NGUITools.lstLaidOutChildren(transform, hideInactive, sorted);

		for (int i = 0; i < list.Count; ++i)
		{
			int nAlong = maxPerLine > 0 ? i % maxPerLine : i;
			int nAcross = maxPerLine > 0 ? i / maxPerLine : 0;
			int col = arrangement == Arrangement.Horizontal ? nAlong : nAcross;
			int row = arrangement == Arrangement.Horizontal ? nAcross : nAlong;
			Transform child = list[i];
			Vector3 pos = child.localPosition;
			pos.x = cellWidth * col;
			pos.y = -cellHeight * row;
			child.localPosition = pos;
		}
	}
}
