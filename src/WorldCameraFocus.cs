using UnityEngine;

/// <summary>
/// The point of the ground the world map camera looks at; CenterTo moves it over a map position,
/// keeping its height.
/// </summary>
public class WorldCameraFocus : MonoBehaviour
{
	public void CenterTo(float x, float y)
	{
		transform.position = new Vector3(x, y, transform.position.z);
	}
}
