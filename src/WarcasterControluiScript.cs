using UnityEngine;

/// <summary>
/// The control dialog shown while the warcaster walks; its background is stretched against the
/// warcaster's own camera, which the wizard tower sets on bgStretch.
/// </summary>
public class WarcasterControluiScript : MonoBehaviour
{
	public UIStretch bgStretch;
}
