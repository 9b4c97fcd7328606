using UnityEngine;

/// <summary>
/// The modding dialog's control page: three placeholders that each take one slider. Initialize
/// empties them before a page of sliders is added.
/// </summary>
public class ModControlsScript : MonoBehaviour
{
	public GameObject placeHolder1;
	public GameObject placeHolder2;
	public GameObject placeHolder3;

	public void Initialize()
	{
		Clear(placeHolder1);
		Clear(placeHolder2);
		Clear(placeHolder3);
	}

	private void Clear(GameObject placeHolder)
	{
		for (int i = placeHolder.transform.childCount - 1; i >= 0; i--)
		{
			Destroy(placeHolder.transform.GetChild(i).gameObject);
		}
		// Detached at once, since Destroy takes effect only at the end of the frame.
		placeHolder.transform.DetachChildren();
	}
}
