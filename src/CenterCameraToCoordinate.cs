/*
 * Moves the world-map camera to a typed x,y coordinate when the linked button is clicked.
 * Selecting either input field clears it, and its UIInputExtender when that is enabled, so a new
 * value is always typed from empty. The click handler parses both fields and only acts when both
 * hold integers: it closes open dialogs, moves the camera and asks the engine for the tiles around
 * that point.
 */
using System;
using UnityEngine;
using Random = UnityEngine.Random;

public class CenterCameraToCoordinate : MonoBehaviour {


    public ButtonInitScript button;
    public GameObject coordinateX, coordinateY;
	// Use this for initialization
	void Start () {
        // The button reports its id, but OnClick ignores it; any click on this button triggers the
        // move.
        button.buttonClickedEvent += OnClick;
        button.buttonLabel.text = Language.Get("%%BTN_GO");

        UIEventListener.Get(coordinateX.gameObject).onSelect += CoordinateXInputSelect;
        UIEventListener.Get(coordinateY.gameObject).onSelect += CoordinateYInputSelect;

	}

    void OnDestroy()
    {
        UIEventListener.Get(coordinateX.gameObject).onSelect -= CoordinateXInputSelect;
        UIEventListener.Get(coordinateY.gameObject).onSelect -= CoordinateYInputSelect;
    }

    /// <summary>
    /// state is true when the field gains selection and false when it loses it; only gaining
    /// selection clears the field.
    /// </summary>
    void CoordinateXInputSelect(GameObject go, bool state)
    {
        if (state)
        {
            UIInput inputField = go.GetComponent<UIInput>();
            if (inputField!=null)
            {
                inputField.selected = true;
                inputField.text = string.Empty;
                UIInputExtender inputExtender = inputField.GetComponent<UIInputExtender>();
                if (inputExtender != null && inputExtender.enabled)
                {
                    inputExtender.SetText(string.Empty);
                }
            }
        }
    }

    void CoordinateYInputSelect(GameObject go, bool state)
    {
        if (state)
        {
            UIInput inputField = go.GetComponent<UIInput>();
            if (inputField != null)
            {
                inputField.selected = true;
                inputField.text = string.Empty;
                UIInputExtender inputExtender = inputField.GetComponent<UIInputExtender>();
                if (inputExtender != null && inputExtender.enabled)
                {
                    inputExtender.SetText(string.Empty);
                }
            }
        }
    }

    //-------------------BUTTON FUNCTIONS----------------------
    void OnClick(int id)
    {
        int xx = 0;
        int yy = 0;

        // The fields are looked up by scene name here rather than through coordinateX and
        // coordinateY, so the objects must keep these exact names.
        UIInput inputField1 = GameObject.Find("Coordinate_input_x").GetComponent<UIInput>();
        UIInput inputField2 = GameObject.Find("Coordinate_input_y").GetComponent<UIInput>();

        // The && short-circuits, so yy is parsed only when x parses; if either field is empty or
        // not a whole number, nothing happens.
        if (Int32.TryParse(inputField1.text, out xx) && Int32.TryParse(inputField2.text, out yy))
        {
            WorldMapEngine worldMap = WorldMapEngine.Instance();
            WorldMapEngine.Instance().GetComponent<WorldUIManager>().CloseAllDialogs();
            worldMap.MoveCameraToLocation((ushort)xx, (ushort)yy);
            // Tile loading is requested for the coordinate after the camera move, with the parsed
            // ints packed into a Vector2.
            GameEngine.Instance().CheckAndGetWorldTiles(new Vector2(xx, yy));
        }
    }
}
