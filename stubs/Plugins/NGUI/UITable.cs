// Replacement for NGUI 2.x's UITable: Reposition lays the active children out left to right and then
// downwards, columns to a row (0: one row), each in a cell as big as its widgets plus padding on each
// side, sorted by name when sorted is set. A widget is as big as its scale, as in NGUI 2.x. children
// is the list laid out last, made anew by Reposition or when it has been emptied. Reposition runs at
// Start, and in the next Update when repositionNow is set.
using System.Collections.Generic;
using UnityEngine;

public class UITable : MonoBehaviour
{
	public int columns;
	public Vector2 padding = Vector2.zero;
	public bool sorted;
	public bool repositionNow;

	readonly List<Transform> mChildren = new List<Transform>();

	public List<Transform> children
	{
		get
		{
			if (mChildren.Count == 0)
			{
				for (int i = 0; i < transform.childCount; i++)
				{
					Transform child = transform.GetChild(i);
					if (child.gameObject.activeSelf)
					{
						mChildren.Add(child);
					}
				}
				if (sorted)
				{
					mChildren.Sort((a, b) => string.CompareOrdinal(a.name, b.name));
				}
			}
			return mChildren;
		}
	}

	void Start()
	{
		Reposition();
	}

	void Update()
	{
		if (repositionNow)
		{
			repositionNow = false;
			Reposition();
		}
	}

	public void Reposition()
	{
		mChildren.Clear();
		float x = 0f, y = 0f, rowHeight = 0f;
		int column = 0;
		foreach (Transform t in children)
		{
			Vector2 min, max;
			Measure(t, out min, out max);
			t.localPosition = new Vector3(x - min.x + padding.x, -y - max.y - padding.y, t.localPosition.z);
			x += max.x - min.x + padding.x * 2f;
			rowHeight = Mathf.Max(rowHeight, max.y - min.y + padding.y * 2f);
			if (++column >= columns && columns > 0)
			{
				column = 0;
				x = 0f;
				y += rowHeight;
				rowHeight = 0f;
			}
		}
	}

	// The corners of the box round the child's widgets, in the child's own space.
	static void Measure(Transform child, out Vector2 min, out Vector2 max)
	{
		min = max = Vector2.zero;
		bool first = true;
		Vector3 scale = child.lossyScale;
		foreach (UIWidget w in child.GetComponentsInChildren<UIWidget>())
		{
			Vector3 center = child.InverseTransformPoint(w.transform.position);
			Vector3 size = w.transform.lossyScale;
			float halfX = size.x / scale.x * 0.5f, halfY = size.y / scale.y * 0.5f;
			min.x = first ? center.x - halfX : Mathf.Min(min.x, center.x - halfX);
			min.y = first ? center.y - halfY : Mathf.Min(min.y, center.y - halfY);
			max.x = first ? center.x + halfX : Mathf.Max(max.x, center.x + halfX);
			max.y = first ? center.y + halfY : Mathf.Max(max.y, center.y + halfY);
			first = false;
		}
	}
}
