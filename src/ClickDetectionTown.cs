/*
 * Turns left-button input in the player's own town into clicks and camera pans. Update ignores
 * input while disabled, during multi-touch or outside the player's town, and treats any frame over
 * the GUI layer as part of a drag. Presses and holds are projected onto a ground plane through
 * this object. A release without a drag sends OnObjectClicked to the hit collider, while a hold
 * past dragDistance moves the main camera within the x and z bounds. Ending a drag re-enables the
 * messages disabled when it began.
 */
using UnityEngine;

public class ClickDetectionTown : GameBaseObject
{
    private Vector3 mouseDownPosition;
    private bool isDragging = false;
    protected float fovOrig;
    protected float prevDistance;
    public float dragDistance = 2;
    /// <summary>
    /// Bounds for the camera's x and z while panning; every pan clamps to them.
    /// </summary>
    public float xMin = -107.0f;
    public float xMax = 72.0f;
    public float zMin = -200.0f;
    public float zMax = 68.0f;
    public float moveScale = 100.0f;
    public float mouseYScaler = 0.79f;
    public float wobbleLimit = 0.65f;
    /// <summary>
    /// World distance from the camera to the cursor's ground point beyond which panning switches
    /// from world offsets to scaled screen offsets.
    /// </summary>
    public float maxCameraDistance = 400.0f;
    public float cameraMoveSpeed = 40.0f;

    private bool isEnabled = true;
    /// <summary>
    /// Screen-pixel anchor used by far-away panning. It is updated every pan frame so each frame
    /// applies only that frame's movement.
    /// </summary>
    private Vector2 mouseDownPosVec2;
    private bool ignoreNextUp = false;
    private bool startedFromWobble = false;

    void Awake()
    {
        mouseDownPosition = new Vector3(0, 0, 0);
    }

    public Vector3 ClickedPosition()
    {
        return mouseDownPosition;
    }

    public void DisableClicks()
    {
        Log("Clicks disabled");
        isEnabled = false;
    }

    public void EnableClicks()
    {
        Log("Clicks enabled");
        isEnabled = true;
    }

    void Update()
    {
        if(!isEnabled || Input.touchCount > 1)
        {
            ignoreNextUp = true;
            return;
        }

        if(ignoreNextUp && Input.touchCount == 1)
        {
            return;
        }

        if(ignoreNextUp && Input.touchCount == 0)
        {
            ignoreNextUp = false;
            return;
        }

        // Town input applies only while the shown town is the player's own.
        if(GameEngine.Instance().IsMyTown() == false)
        {
            return;
        }

        Camera c = UICamera.mainCamera;
       
        if(c != null)
        {
            Ray ray = c.ScreenPointToRay(Input.mousePosition);
            RaycastHit info;
            
            // Any frame over the GUI layer marks a drag, so the next release on the map ends a
            // drag instead of clicking.
            if( Physics.Raycast(ray.origin, ray.direction, out info, Mathf.Infinity, 1 << LayerMask.NameToLayer("GUILayer")))
            {
                isDragging = true;
                return;
            }
        }


        Vector3 mp = Input.mousePosition;

        if(Camera.main == null)
        {
            return;
        }

        Ray ray2 = Camera.main.ScreenPointToRay(mp);
        
        if (Input.GetMouseButtonUp(0) && GUIUtility.hotControl == 0)
        {
            if (!isDragging)
            {
                RaycastHit hit;
                if (Physics.Raycast(ray2, out hit))
                {
                    hit.collider.SendMessageUpwards("OnObjectClicked", SendMessageOptions.DontRequireReceiver);
                }
            }
            else
            {
                // Ending a drag clears the anchor to the zero unset value and turns messages back
                // on.
                isDragging = false;
                mouseDownPosition = Vector3.zero;

                GameEngine.Instance().EnableMessages();
            }
        }
        else if (Input.GetMouseButton(0))
        {
            // Ground plane with an upward normal through this object. Cursor rays hit it to give x
            // and z world positions.
            Plane hPlane = new Plane(Vector3.up, transform.position);

            float distance = 0;

            hPlane.Raycast(ray2, out distance);

            Vector3 mousePos = ray2.GetPoint(distance);

            if (Input.GetMouseButton(0) && mouseDownPosition == Vector3.zero)
            {
                mouseDownPosition = mousePos;
            }

            if (Input.GetMouseButtonDown(0))
            {
                // A fresh press replaces the anchor and clears the drag state.
                mouseDownPosition = mousePos;
                isDragging = false;
                startedFromWobble = false;
            }
            else
            {
                if(GUIUtility.hotControl > 0)
                {
                    return;
                }

                if(isDragging)
                {
                    // target far away from camera
                    if(Vector3.Distance(Camera.main.transform.position, mousePos) > maxCameraDistance)
                    {
                        Vector3 newCamPos = Camera.main.transform.position;
                        // Far ground points pan by screen pixels times a scale. At 800 units, 800
                        // / 400 * 0.75 = 1.5, so a 10 pixel move left shifts the camera 15 units
                        // in x. The scale never exceeds 3.
                        float scaler = Vector3.Distance(Camera.main.transform.position, mousePos)/maxCameraDistance;
                        // maximum scale = 3
                        scaler *= 0.75f;
                        scaler = scaler > 3 ? 3 : scaler;

                        newCamPos.x += (mouseDownPosVec2.x - Input.mousePosition.x) * scaler;
                        newCamPos.z += (mouseDownPosVec2.y - Input.mousePosition.y) * scaler;

                        if (newCamPos.x < xMin)
                            newCamPos.x = xMin;
                        if (newCamPos.x > xMax)
                            newCamPos.x = xMax;
                        if (newCamPos.z < zMin)
                            newCamPos.z = zMin;
                        if (newCamPos.z > zMax)
                            newCamPos.z = zMax;

                        Camera.main.transform.position = newCamPos;

                        // Both anchors move to the current point so the next frame measures only
                        // new movement.
                        mouseDownPosition = mousePos;
                        mouseDownPosVec2 = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
                    }
                    else
                    {
                        // Near points pan by the world offset from the fixed press point. The
                        // pixel anchor is still refreshed so a switch to far panning starts from
                        // here.
                        mouseDownPosVec2 = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
                        Vector3 newCamPos = Camera.main.transform.position + mouseDownPosition - mousePos;

                        if (newCamPos.x < xMin)
                            newCamPos.x = xMin;
                        if (newCamPos.x > xMax)
                            newCamPos.x = xMax;
                        if (newCamPos.z < zMin)
                            newCamPos.z = zMin;
                        if (newCamPos.z > zMax)
                            newCamPos.z = zMax;

                        Camera.main.transform.position = newCamPos;
                    }
                    
                }
                else
                {
                    // Past dragDistance the hold becomes a drag and messages are disabled. For a
                    // far point the world anchor is also moved to the current point.
                    if (Vector3.Distance(mouseDownPosition, mousePos) > dragDistance)
                    {
                        mouseDownPosVec2 = new Vector2(Input.mousePosition.x, Input.mousePosition.y);

                        if (Vector3.Distance(Camera.main.transform.position, mousePos) > maxCameraDistance)
                        {
                            mouseDownPosition = mousePos;
                        }
                        
                        isDragging = true;
                        GameEngine.Instance().DisableMessages();
                    }
                }
            }
        }
    }

    /// <summary>
    /// Right-button zoom in screen pixels: vertical movement since the drag began changes the field
    /// of view by 0.1 per pixel, within 20 to 100. Returns whether a zoom drag is active; a release
    /// resets it and stores the field of view.
    /// </summary>
    private bool ZoomControl()
    {
        if (Input.GetMouseButtonUp(1) && GUIUtility.hotControl == 0)
        {
            Log("Right click released");
            isDragging = false;
            fovOrig = Camera.main.fieldOfView;
            return false;
        }
        else if (Input.GetMouseButton(1))
        {
            Vector3 mousePos = Input.mousePosition;

            if (Input.GetMouseButtonDown(1))
            {
                Log("Right click pressed down");
            }
            else
            {
                Vector3 mouseDownVector = new Vector3(0, mouseDownPosition.y, 0);
                Vector3 mouseVector = new Vector3(0, mousePos.y, 0);
                if (isDragging)
                {
                    float mouseDistance = mouseDownVector.y - mouseVector.y;
                    float zoomScale = 0.1f;
                    float fovChange = (mouseDistance * zoomScale);
                    float fovTemp = fovOrig + fovChange;

                    Log("fovOrig" + fovOrig);
                    Log("fovTemp" + fovTemp);

                    if (fovTemp < 20)
                    {
                        fovTemp = 20;
                    }
                    else if (fovTemp > 100)
                    {
                        fovTemp = 100;
                    }

                    Camera.main.fieldOfView = fovTemp;
                }
                else if (Vector3.Distance(mouseDownVector, mouseVector) > dragDistance)
                {
                    // Crossing dragDistance starts the zoom and snapshots the start pixel and the
                    // field of view.
                    isDragging = true;
                    mouseDownPosition = mousePos;
                    fovOrig = Camera.main.fieldOfView;
                }
            }
        }
        return isDragging;
    }
}
