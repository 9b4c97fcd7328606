// Replacement for NGUI 2.x's UIButton: holds its colours and whether it is enabled. A disabled
// button's collider is switched off, so the pointer does not reach it.
using UnityEngine;

public class UIButton : MonoBehaviour
{
	public GameObject tweenTarget;
	public Color hover = new Color(0.6f, 1f, 0.2f, 1f);
	public Color defaultColor = Color.white;

	bool mEnabled = true;

	public bool isEnabled
	{
		get { return mEnabled; }
		set
		{
			mEnabled = value;
			if (collider != null)
			{
				collider.enabled = value;
			}
		}
	}

	void Awake()
	{
		if (tweenTarget == null)
		{
			tweenTarget = gameObject;
		}
		UIWidget widget = tweenTarget.GetComponent<UIWidget>();
		if (widget != null)
		{
			defaultColor = widget.color;
		}
	}
}
