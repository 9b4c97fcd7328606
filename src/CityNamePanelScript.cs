using UnityEngine;

/// <summary>
/// An NGUI panel of the world map that groups town labels; ArrayCache fills each panel up to a
/// number of labels before it makes another.
/// </summary>
public class CityNamePanelScript : MonoBehaviour
{
	public void AddCityPanel(GameObject go)
	{
		go.transform.parent = transform;
	}

	public int PanelCount()
	{
		return transform.childCount;
	}
}
