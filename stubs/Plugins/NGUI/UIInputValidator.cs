// Replacement for NGUI 2.x's UIInputValidator, which filters the keys typed into its object's UIInput.
// The host types by setting UIInput.text, with no keys to filter.
using UnityEngine;

public class UIInputValidator : MonoBehaviour
{
}
