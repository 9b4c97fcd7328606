using UnityEngine;

/// <summary>
/// Marks its label as a link: linkInstance is the link object, shown only while the label acts as
/// a link.
/// </summary>
public class Linkyfier : MonoBehaviour
{
	public GameObject linkInstance;
}
