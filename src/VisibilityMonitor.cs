/*
 * Forwards Unity's renderer visibility callbacks as visibilityChangedEvent, passing true on
 * becoming visible and false on becoming invisible.
 */
using UnityEngine;

public class VisibilityMonitor : MonoBehaviour
{
    public delegate void VisibilityChanged(bool visible);
    public event VisibilityChanged visibilityChangedEvent;

    void OnBecameVisible()
    {
        // Raising is skipped when no listener is attached.
        if (visibilityChangedEvent != null)
        {
            visibilityChangedEvent(true);
        }
    }

    void OnBecameInvisible()
    {
        if (visibilityChangedEvent != null)
        {
            visibilityChangedEvent(false);
        }
    }
}
