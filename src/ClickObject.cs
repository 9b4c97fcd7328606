/*
 * Base click handler for map objects. OnObjectClicked, reached by SendMessageUpwards from the
 * click detectors, fetches the UI manager once and runs three overridable steps in order. The
 * default start step reports the clicked world and screen positions to the UI manager.
 * GetRaycastPosition gives the map point under the screen centre.
 */
using UnityEngine;

public class ClickObject : GameBaseObject
{
    private UIManager uiManager;

    // Use this for initialization
    void Start()
    {
    }

    public virtual void OnObjectClicked()
    {
        if (uiManager == null)
        {
            uiManager = GameEngine.Instance().uiManager;
        }

        // ObjectClickedStart uses uiManager, so the manager is fetched before the steps run.
        ObjectClickedStart();

        ObjectClicked();
        
        ObjectClickedEnd();
    }

    public virtual void OnDragStarted()
    {
        GameEngine.Instance().uiManager.ReactPanning();
    }

    protected virtual void ObjectClickedStart()
    {
        Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
        Plane hPlane = new Plane(Vector3.forward, transform.position);

        float distance = 0;

        hPlane.Raycast(ray, out distance);

        Vector3 mousePos = ray.GetPoint(distance);
        Vector3 ClickedPoint = mousePos;

        Log("Clicked at " + ClickedPoint.ToString());

        int x = (int)Input.mousePosition.x;
        int y = (int)Input.mousePosition.y;

        Log("Converted to X: " + x + ", Y: " + y);
        Log("hit to collider: " + collider.name);

        // World coordinates from the z-facing plane and screen pixels are both truncated to
        // integers before being passed along with this collider.
        uiManager.MapObjectSelected((int)ClickedPoint.x, (int)ClickedPoint.y, x, y, collider);

        Log("Mouse clicked an item. Default implementation, implement child function! ");
    }

    public Vector2 GetRaycastPosition()
    {
        Vector3 mousePos = new Vector3(Screen.width / 2, Screen.height / 2, -2);

        Ray ray = Camera.main.ScreenPointToRay(mousePos);
        Plane hPlane = new Plane(Vector3.forward, transform.position);

        float distance = 0;

        hPlane.Raycast(ray, out distance);

        return new Vector2(ray.GetPoint(distance).x, ray.GetPoint(distance).y);
    }

    protected virtual void ObjectClicked()
    {
    }

    protected virtual void ObjectClickedEnd()
    {
    }

}
