/*
 * Awake packs the inspector-set minimum and maximum X and Y distances into two vectors with a zero
 * Z, and the maximums default to 500.
 */
using UnityEngine;

public class CameraController : GameBaseObject
{
    public float minXDistance;
    public float minYDistance;
    
    public float maxXDistance = 500;
    public float maxYDistance = 500;

    Vector3 minDistance;
    Vector3 maxDistance;

    void Awake()
    {
        minDistance = new Vector3(minXDistance, minYDistance, 000);
        maxDistance = new Vector3(maxXDistance, maxYDistance, 000);
    }
}
