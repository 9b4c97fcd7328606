/*
 * Turns left-button input on the world map into clicks, drags and army spreads. Each frame Update
 * first drops input while clicks are disabled or more than one touch is down, then lets GUI-layer
 * hits swallow input, and only then reads the press, hold and release of the button against a
 * plane through this object. A release without a drag sends OnObjectClicked to the hit collider,
 * or fans out overlapping armies. A hold past dragDistance pans panTarget, and its release asks
 * for world tiles at the screen centre after a delay. isDragging, mouseDownPosition and
 * dragStartedSent carry the gesture from frame to frame.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ClickDetection : GameBaseObject
{
    /// <summary>
    /// World point where the current press began. Vector3.zero means no press has been recorded
    /// yet, and the hold branch re-seeds the point from that value.
    /// </summary>
    private Vector3 mouseDownPosition;
    private bool isDragging = false;
    protected float fovOrig;
    protected float prevDistance;
    public float maxZoomOutDistance = 0;
    public float minZoomOutDistance = 0;
    public float dragDistance = 2;
    private bool isEnabled = true;
    private RaycastHit hit;
    public Transform panTarget;
    private bool ignoreNextUp;
    /// <summary>
    /// Set when a drag begins and kept until a frame with no left-button activity, so a release
    /// over the GUI still ends the drag.
    /// </summary>
    private bool dragStartedSent = false;
    /// <summary>
    /// Armies currently fanned out by a multi-army click. The list is emptied on the next press, or
    /// before a single-object click is sent.
    /// </summary>
    private List<ArmyBehaviour> spreaddedArmies = new List<ArmyBehaviour>();
    private Vector2 vec;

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
        isEnabled = false;
    }

    public void EnableClicks()
    {
        isEnabled = true;
    }

    void Update()
    {
        // Disabled clicks or a multi-touch gesture mark the rest of the touch to be ignored, so
        // lifting fingers after a pinch does not register as a click.
        if (!isEnabled || Input.touchCount > 1)
        {
            ignoreNextUp = true;
            return;
        }

        if (ignoreNextUp && Input.touchCount == 1)
        {
            return;
        }

        // The flag is cleared only once every touch has lifted, and that frame is still skipped.
        if (ignoreNextUp && Input.touchCount == 0)
        {
            ignoreNextUp = false;
            return;
        }

        // check mouse down if spread is up
        if (spreaddedArmies.Count > 0 && Input.GetMouseButtonDown(0))
        {
            int spreadId = 0;

            Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
            if (Physics.Raycast(ray, out hit))
            {
                ArmyBehaviour armyBehaviour = hit.collider.GetComponent<ArmyBehaviour>();
                if (armyBehaviour != null)
                {
                    spreadId = armyBehaviour.spreadId;
                }
            }

            // Every spread army is reset and the list emptied, so the press that follows acts on
            // the armies at their normal positions.
            for (int i = 0; i < spreaddedArmies.Count; i++)
            {
                spreaddedArmies[i].ResetSpreadOut();
            }

            spreaddedArmies.Clear();
        }

        if (Input.GetMouseButton(0) || Input.GetMouseButtonUp(0) || Input.GetMouseButtonDown(0))
        {
            
            Camera c = UICamera.mainCamera;

            // Make sure we have a mainCamera otherwize do nothing
            if (c != null)
            {
                Ray ray = c.ScreenPointToRay(Input.mousePosition);
                RaycastHit info;

                // Input over the GUI layer never reaches the map, except the release of a drag
                // already under way: isDragging is forced on so that release ends it instead of clicking.
                if (Physics.Raycast(ray.origin, ray.direction, out info, Mathf.Infinity, 1 << LayerMask.NameToLayer("GUILayer")))
                {
                    if (dragStartedSent)
                    {
                        isDragging = true;
                    }
                    if (!dragStartedSent || !Input.GetMouseButtonUp(0))
                    {
                        return;
                    }
                }
            }
        }


        if (Camera.main == null)
        {
            return;
        }

        Ray ray2 = Camera.main.ScreenPointToRay(Input.mousePosition);
        // Plane facing the z axis through this object's position. Mouse rays are projected onto it
        // to get world points on the map.
        Plane hPlane = new Plane(Vector3.forward, transform.position);
        float distance = 0;

        // A release only counts while no IMGUI control holds the mouse (hotControl 0).
        if (Input.GetMouseButtonUp(0) && GUIUtility.hotControl == 0)
        {

            if (!isDragging)
            {
                // get all armies that are collided right now
                RaycastHit[] hits = Physics.RaycastAll(ray2);
                
                // RaycastAll sees every stacked collider, so armies and cities sharing the clicked
                // spot are counted together and army hits go into the spread list. Two or more
                // cities with no army hit reach neither branch below, so nothing happens.
                int citiesColliding = 0;
                for (int i = 0; i < hits.Length; i++)
                {
                    ArmyBehaviour army = hits[i].collider.GetComponent<ArmyBehaviour>();
                    if (army != null)
                    {
                        // A collider with an Army script attached
                        spreaddedArmies.Add(army);
                    }

                    CityBehaviour cityBehaviour = hits[i].collider.GetComponent<CityBehaviour>();
                    if (cityBehaviour != null)
                    {
                        // A collider with an City script attached
                        citiesColliding++;
                    }
                }
                
                // send onobjectclicked if nothing or only one thing is clicked
                if ((spreaddedArmies.Count + citiesColliding) < 2 && Physics.Raycast(ray2, out hit))
                {
                    Log("OnObjectClicked message sended!!!!");
                    Log("to collider: " + hit.collider.name);
                    // The list is emptied because a single army found above is not to be spread.
                    // The message then goes to the nearest hit and up through its parents.
                    spreaddedArmies.Clear();

                    hit.collider.SendMessageUpwards("OnObjectClicked", SendMessageOptions.DontRequireReceiver);
                }
                else if (spreaddedArmies.Count > 0)
                {
                    // SPREAD!
                    Log("ClickDetection::Update - multiple armies clicked");

                    //get start angle
                    float degreeOffset = spreaddedArmies[0].targetAngle;
                    // The fan starts opposite the first army's targetAngle: 90 becomes 270
                    // degrees, then about 4.712 radians.
                    if(degreeOffset > 360)
                        degreeOffset -= 360;
                    degreeOffset += 180;
                    if (degreeOffset > 360)
                        degreeOffset -= 360;
                    degreeOffset = degreeOffset * Mathf.PI / 180;
                    if (degreeOffset > 360 * System.Math.PI / 180)
                    {
                        // error situation
                        LogError("degreeOffset is too large");
                        degreeOffset -= 360 * Mathf.PI / 180;
                    }

                    //get step length
                    float step = 30;
                    // The angle between neighbours is 30 degrees, shrunk only past 12 armies so
                    // the fan fits a full circle. The division is integer, so 13 armies give 27
                    // degrees.
                    if (360 / step < spreaddedArmies.Count)
                    {
                        step = 360 / spreaddedArmies.Count;
                    }
                    step = step * Mathf.PI / 180; // convert to radians

                    //spread out
                    float distanceOffset = 0.7f + spreaddedArmies.Count * 0.05f;
                    // The radius grows with the count: 3 armies give 0.7 + 0.15 = 0.85. Army 0
                    // sits at the start angle, odd indices turn one way and even ones the other, i
                    // steps each: with 30 degrees, index 1 is at -30, index 2 at +60 and index 3
                    // at -90. spreadId numbers the armies from 1.
                    for (int i = 0; i < spreaddedArmies.Count; i++)
                    {
                        spreaddedArmies[i].spreadId = i + 1;
                        if (i == 0)
                        {
                            // just spread to directions
                            spreaddedArmies[i].SetSpreadOutOffset(distanceOffset * System.Math.Sin(degreeOffset), distanceOffset * System.Math.Cos(degreeOffset));
                        }
                        else if (i % 2 == 0)
                        {
                            spreaddedArmies[i].SetSpreadOutOffset(distanceOffset * System.Math.Sin(degreeOffset + i * step), distanceOffset * System.Math.Cos(degreeOffset + i * step));
                        }
                        else
                        {
                            spreaddedArmies[i].SetSpreadOutOffset(distanceOffset * System.Math.Sin(degreeOffset + i * (step * -1)), distanceOffset * System.Math.Cos(degreeOffset + i * (step * -1)));
                        }
                    }
                }
            }
            else
            {
                // A drag just ended, so the map point under the screen centre is looked up through
                // the WorldMap object.
                ClickObject co = GameObject.Find("WorldMap").GetComponent<ClickObject>();
                vec = co.GetRaycastPosition();
                Log("ClickDetection: should get tile data: " + vec);

                // Cancelling any pending call before scheduling restarts the 0.35 second wait, so
                // quick successive drags ask for tiles once, using the last vec.
                CancelInvoke("DelayedWorldTileGet");
                Invoke("DelayedWorldTileGet", 0.35f);

                UIInput xinput = GameObject.Find("Coordinate_input_x").GetComponent<UIInput>();
                UIInput yinput = GameObject.Find("Coordinate_input_y").GetComponent<UIInput>();
                // The coordinate fields show the centre point truncated to whole UInt16 values.
                xinput.text = ((UInt16)vec.x).ToString();
                yinput.text = ((UInt16)vec.y).ToString();

                // Resetting to zero lets the next press re-seed the start point. Messages disabled
                // when the drag began are turned back on.
                mouseDownPosition = Vector3.zero;
                isDragging = false;
                GameEngine.Instance().EnableMessages();
            }
        }
        else if (Input.GetMouseButton(0))
        {
            // While the button is held, the cursor is projected onto the map plane to get its
            // world position this frame.
            hPlane = new Plane(Vector3.forward, transform.position);
            distance = 0;

            hPlane.Raycast(ray2, out distance);

            Vector3 mousePos = ray2.GetPoint(distance);

            // first time the mouse down -> set mouse down position
            if (Input.GetMouseButton(0) && mouseDownPosition == Vector3.zero)
            {
                // Zero acts as unset, so a hold whose press was not seen still gets a start point.
                mouseDownPosition = mousePos;
            }

            // if clicked this frame
            if (Input.GetMouseButtonDown(0))
            {
                
                // A fresh press always replaces the start point and clears any old drag state.
                mouseDownPosition = mousePos;
                isDragging = false;
            }
            else
            {
                //Added for UI clicks
                if (GUIUtility.hotControl > 0)
                {
                    return;
                }

                if (isDragging)
                {
                    // Pans by the offset from the press point. For example, a press at (100, 100)
                    // with the cursor now at (102, 99) moves panTarget by (-2, 1). x and y stay
                    // within 0 to 999.
                    Vector3 newWPos = panTarget.position + (mouseDownPosition - mousePos);
                    newWPos.x = Mathf.Clamp(newWPos.x, 0, 999);
                    newWPos.y = Mathf.Clamp(newWPos.y, 0, 999);
                    panTarget.position = newWPos;
                }
                else
                {
                    // The hold becomes a drag only once the cursor is more than dragDistance world
                    // units from the press point. From then on messages are disabled and
                    // OnDragStarted goes up from this object's collider.
                    if (Vector3.Distance(mouseDownPosition, mousePos) > dragDistance)
                    {
                        isDragging = true;
                        dragStartedSent = true;
                        GameEngine.Instance().DisableMessages();
                        Log("ClickDetection::Update - OnDragStarted sent");
                        collider.SendMessageUpwards("OnDragStarted", SendMessageOptions.DontRequireReceiver);
                    }
                }
            }
        }
        else
        {
            // No left-button activity this frame, so the drag-started flag is cleared.
            dragStartedSent = false;
        }

        
    }

    /// <summary>
    /// Runs through Invoke by name 0.35 seconds after a drag ends, requesting tiles around the vec
    /// stored at that moment.
    /// </summary>
    private void DelayedWorldTileGet()
    {
        GameEngine.Instance().CheckAndGetWorldTiles(vec,false);
    }

    /// <summary>
    /// Right-button zoom: the field of view follows vertical movement since the drag began, 0.1 per
    /// unit, within 20 to 40. Returns whether a zoom drag is in progress; a release resets it and
    /// stores the current field of view.
    /// </summary>
    private bool ZoomControl()
    {
        if (Input.GetMouseButtonUp(1) && GUIUtility.hotControl == 1)
        {
            Log("Right click released");
            isDragging = false;
            fovOrig = Camera.main.fieldOfView;
            return false;
        }
        else if (Input.GetMouseButton(1))
        {
            Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
            Plane hPlane = new Plane(Vector3.up, transform.position);
            float distance = 0;

            hPlane.Raycast(ray, out distance);

            Vector3 mousePos = ray.GetPoint(distance);

            if (Input.GetMouseButtonDown(1))
            {
                Log("Right click pressed down");
                mouseDownPosition = mousePos;
            }
            else
            {
                Vector3 mouseDownVector = new Vector3(0,mouseDownPosition.y,0);
                Vector3 mouseVector = new Vector3(0, mousePos.y, 0);
                if (isDragging)
                {
                    // Example: a start y of 60 and a current y of 10 add 5 to fovOrig, before the
                    // 20 to 40 clamp.
                    float mouseDistance = mouseDownVector.y - mouseVector.y;
                    float zoomScale = 0.1f;
                    float fovChange = (mouseDistance * zoomScale);
                    float fovTemp = fovOrig + fovChange;

                    Log("fovOrig" + fovOrig);
                    Log("fovTemp" + fovTemp);

                    if(fovTemp < 20)
                    {
                        fovTemp = 20;
                    }
                    else if (fovTemp > 40)
                    {
                        fovTemp = 40;
                    }

                    Camera.main.fieldOfView = fovTemp;
                }
                else if (Vector3.Distance(mouseDownVector, mouseVector) > dragDistance)
                {
                    // Crossing dragDistance in y starts the zoom and snapshots the start point and
                    // the field of view that the change is measured from.
                    isDragging = true;
                    mouseDownPosition = mousePos;
                    fovOrig = Camera.main.fieldOfView;
                }
            }
        }
        return isDragging;
    }
}
