/*
 * Stores cached world tile data for one rectangle of the world map and owns the scene objects
 * those tiles hang under. Every lookup, add, update and remove first checks with isMine that the
 * tile's x and y lie inside the rectangle, so a caller can try several caches in turn and stop at
 * the first one that accepts or finds the tile. Tile objects are reparented under one parent that
 * is created on first need, and toggling that parent shows or hides the whole area at once. City
 * info panels are spread over holder panels that each take fewer than 50 before a new holder is
 * made.
 */
using UnityEngine;
using System.Collections;
public class ArrayCache : MonoBehaviour
{
	private Vector2 handleMin = new Vector2();
	private Vector2 handleMax = new Vector2();
	
	private Rect myArea; 
	private Vector2 topLeft = new Vector2();
    private Vector2 topRight = new Vector2();
    private Vector2 bottomLeft = new Vector2();
    private Vector2 bottomRight= new Vector2();

    /// <summary>
    /// Unordered WorldTileData entries for this area; lookups are linear scans comparing tile_x and
    /// tile_y.
    /// </summary>
    private ArrayList array = new ArrayList();

    public uint timeStamp;

    /// <summary>
    /// Created by Parent() on first need, so it stays null until a tile object or city panel
    /// arrives, and ChangeTileActivities does nothing while it is null.
    /// </summary>
    GameObject tileParent;

    /// <summary>
    /// Null until the first city panel arrives, then seeded from the CityNamePanelScript components
    /// already under tileParent.
    /// </summary>
    ArrayList cityPanels;

	/// <summary>
	/// Precomputes the four corners once for Intersects.
	/// </summary>
	public ArrayCache(Vector2 min, Vector2 max)
	{
		this.handleMin = min;
		this.handleMax = max;
    	// MinMaxRect takes the min and max corners, so min (0,0) and max (500,500) give an area
    	// from 0 up to, but per Rect.Contains not including, 500 on each axis.
    	this.myArea = Rect.MinMaxRect(min.x, min.y, max.x, max.y);
		this.topLeft = new Vector2(myArea.xMin, myArea.yMin);
        this.topRight = new Vector2(myArea.xMax, myArea.yMin);
        this.bottomLeft = new Vector2(myArea.xMin, myArea.yMax);
        this.bottomRight = new Vector2(myArea.xMax, myArea.yMax);

	}

    /// <summary>
    /// Parent() runs first so tileParent exists; GetComponentsInChildren also returns a
    /// CityNamePanelScript on the UIPanel's own object.
    /// </summary>
    private void InitCityPanels()
    {
        cityPanels = new ArrayList();
        Parent();
        UIPanel parentPanel = tileParent.GetComponent<UIPanel>();
        CityNamePanelScript[] parents = parentPanel.GetComponentsInChildren<CityNamePanelScript>();
        foreach (CityNamePanelScript panel in parents)
        {
            cityPanels.Add(panel);
        }
    }



    public void AddCityPanel(GameObject cityPanel)
    {
        if (cityPanel == null)
        {
            return;
        }

        if (cityPanels == null)
        {
            InitCityPanels();
        }

        bool placed = false;
        
        //Step through all the existing parents, and see if we can add one here
        foreach(CityNamePanelScript panel in cityPanels)
        {
            // Holders are tried in list order, and the first one reporting fewer than 50 panels
            // receives the new one.
            if (panel.PanelCount() < 50)
            {
                placed = true;
                panel.AddCityPanel(cityPanel);
                break;
            }
        }

        //if we found no palce, add a new panel and put in that one
        if (!placed)
        {
            // The new holder comes from the world map engine's prefab as a child of tileParent and
            // is registered with GameEngine as a world map panel.
            GameObject newParent = NGUITools.AddChild(tileParent, WorldMapEngine.Instance().cityPanelPrefab);
            CityNamePanelScript panel = newParent.GetComponent<CityNamePanelScript>();
            panel.AddCityPanel(cityPanel);
            cityPanels.Add(panel);
            GameEngine.Instance().AddWorldMapPanel(panel.gameObject);
        }

    }

	public void Clear()
	{
		array.Clear();
	}
  
  #region index operations
    /// <summary>
    /// The result is a position inside this cache's own list, not across all caches, and is -1 when
    /// vec lies outside the area or no entry has that tile_x and tile_y.
    /// </summary>
    public int IndexOf(Vector2 vec)
	{
        int index = -1;

        if (isMine(vec))
        {
            for (int i = 0; i < array.Count; i++)
            {
                WorldTileData data = (WorldTileData)array[i];
                if (vec.x == data.tile_x && vec.y == data.tile_y)
                {
                    index = i;
                    break;
                }
            }
        }
		return index;
	}



    /// <summary>
    /// Appends without looking for an existing entry, so a second Add for the same tile leaves two
    /// entries and IndexOf and TimeStamp then find the earlier one.
    /// </summary>
    public bool Add(WorldTileData data, uint time)
    {
        if (isMine(new Vector2(data.tile_x, data.tile_y)))
        {
            if (data.tileObject != null)
            {
                data.tileObject.parent = Parent();

                //The relationship between tile and city is handled here.
                CityBehaviour cityBehaviour = data.tileObject.GetComponent<CityBehaviour>();
                if (cityBehaviour !=null && cityBehaviour.cityInfoPanel != null)
                {
                    //Add the new cityInfo panel to a table that aggregates them.
                    GameObject cityPanel = cityBehaviour.cityInfoPanel.gameObject;
                    this.AddCityPanel(cityPanel);
                }
            }
            // The time is kept on the data object itself, which TimeStamp later hands back through
            // its ref parameter.
            data.timeStamp = time;
            array.Add(data);

            return true;
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// Returns true whenever the tile lies inside this area, even when no entry matched and nothing
    /// was replaced. A match is replaced by the passed object rather than copied into.
    /// </summary>
    public bool UpdateArray(WorldTileData data, uint time)
    {
        if (isMine(new Vector2(data.tile_x, data.tile_y)))
        {
            for (int i = 0; i < array.Count; i++)
            {
                WorldTileData temp = (WorldTileData)array[i];
                if (temp.tile_x == data.tile_x && temp.tile_y == data.tile_y)
                {
                    if (data.tileObject != null)
                    {
                        data.tileObject.parent = Parent();
                    }
                    data.timeStamp = time;
                    array[i] = data;
                    break;
                }
            }


            return true;
        }
        else
        {
            return false;
        }
    }

    //Return the tile data and pass out its timeStamp.  Returns null, if not found.
    public WorldTileData TimeStamp(ushort x, ushort y, ref uint time)
    {
        // When no entry matches, time keeps whatever the caller passed in, so the returned data
        // must be checked for null before time is used.
        if (isMine(new Vector2(x,y)))
        {
            WorldTileData data = null;

            foreach (WorldTileData tileData in array)
            {
                if (tileData.tile_x == x && tileData.tile_y == y)
                {
                    time = tileData.timeStamp;
                    data = tileData;
                    break;
                }
            }
            return data;
        }
        else
        {
            return null;
        }
    }

    /// <summary>
    /// The tile's object is deactivated rather than destroyed, only the first matching entry is
    /// dropped, and true is returned for any tile inside the area, found or not.
    /// </summary>
    public bool Remove(ushort x, ushort y)
    {
        if (isMine(new Vector2(x, y)))
        {
            for (int i = 0; i < array.Count; i++)
            {
                WorldTileData data = (WorldTileData)array[i];
                if (data.tile_x == x && data.tile_y == y)
                {
                    if (data.tileObject != null)
                    {
                        data.tileObject.gameObject.SetActive(false);
                    }
                    array.RemoveAt(i);
                    break;
                }
            }


            return true;
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// Toggles the shared parent, so all tiles of this area show or hide together.
    /// </summary>
    public void ChangeTileActivities(bool active)
    {
        if (tileParent != null)
        {
            tileParent.SetActive(active);
        }
    }

    #endregion

    #region checks

    /// <summary>
    /// Rect.Contains includes xMin and yMin but excludes xMax and yMax, so on a shared border the
    /// tile at x = 500 belongs to the area starting at 500, not to the one ending there.
    /// </summary>
    public bool isMine(Vector2 vec)
    {
        return myArea.Contains(vec);
    }

    /// <summary>
    /// Checks whether a corner of this region lies inside area, or whether the two rectangles
    /// overlap at all, so a visible area wholly inside the region also yields true.
    /// </summary>
    public bool Intersects(Rect area)
    {
        // Touching only along an edge yields false: area (0,0)-(100,100) against a region starting
        // at x = 100 fails the corner tests, since Contains excludes xMax, and also fails the
        // strict overlap test, since 100 < 100 is false.
        return area.Contains(topLeft) || area.Contains(topRight) || area.Contains(bottomLeft) || area.Contains(bottomRight) || (area.xMin < myArea.xMax && area.xMax > myArea.xMin && area.yMin < myArea.yMax && area.yMax > myArea.yMin);
    }
    #endregion
    /// <summary>
    /// GameEngine is asked for the parent only once; every later reparenting and city panel lookup
    /// goes through the same transform.
    /// </summary>
    private Transform Parent()
    {
        if (tileParent == null)
        {
            tileParent = GameEngine.Instance().InstantiateTileCacheParent();
        }
        return tileParent.transform;
    }

}
