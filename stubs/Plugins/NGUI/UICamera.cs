// Replacement for NGUI 2.x's UICamera, which turns the pointer into messages to the objects under
// it. The host plays the user by sending those messages itself, so nothing is ever hit here. The
// selected object gets OnSelect(false) when it loses the selection and OnSelect(true) when it gains it.
using UnityEngine;

public class UICamera : MonoBehaviour
{
	public static RaycastHit lastHit;
	public static GameObject genericEventHandler;

	static GameObject mSelected;

	public static Camera mainCamera
	{
		get
		{
			UICamera uiCamera = (UICamera)FindObjectOfType(typeof(UICamera));
			return uiCamera == null ? null : uiCamera.camera;
		}
	}

	public static GameObject selectedObject
	{
		get { return mSelected; }
		set
		{
			if (mSelected == value)
			{
				return;
			}
			if (mSelected != null)
			{
				mSelected.SendMessage("OnSelect", false, SendMessageOptions.DontRequireReceiver);
			}
			mSelected = value;
			if (mSelected != null)
			{
				mSelected.SendMessage("OnSelect", true, SendMessageOptions.DontRequireReceiver);
			}
		}
	}
}
