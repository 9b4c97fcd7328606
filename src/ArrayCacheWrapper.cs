/*
 * Splits the world map into a grid of ArrayCache areas and routes each tile operation to them in
 * list order, stopping at the first cache that accepts or finds the tile. RefreshTiles shows or
 * hides each area's tiles by whether the area overlaps the visible rectangle. Clear empties the
 * caches and then drops them, so after it only AddArray adds areas.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ArrayCacheWrapper
{
    List<ArrayCache> cacheList = new List<ArrayCache>();

    ArrayList unIndexed = new ArrayList();


    /// <summary>
    /// With the default division of 4: 1000 % 4 = 0, overflow = 4 - 0 = 4, scale = 1000 / (4 / 2) =
    /// 500, so the loop builds four 500-by-500 areas covering 0 to 1000 on each axis, filling each
    /// row before moving up.
    /// </summary>
    public ArrayCacheWrapper(int division = 4)
	{
        int overflow =1000 % division;
        overflow = division - overflow;
        int scale = 1000 / (overflow/2);

        int vertical = 0;
        int horizontal = 0;

        bool exit = false;
        while (!exit)
        {
            // Each area's max corner is the next area's min corner, and because Contains excludes
            // the max edge, each interior border belongs to exactly one area.
            cacheList.Add(new ArrayCache(new Vector2(scale * horizontal, scale * vertical), new Vector2(scale * (horizontal + 1), scale * (vertical + 1))));
            
            horizontal++;
            if (horizontal * scale >= 1000)
            {
                vertical++;
                horizontal = 0;
                if (vertical * scale >= 1000)
                {
                    exit = true;
                    break;
                }
            }
            

        }
	}

	void Start ()
	{
	}

    public void Clear()
    {
        foreach (ArrayCache cache in cacheList)
        {
            cache.Clear();
        }
        unIndexed.Clear();
        cacheList.Clear();
    }
    public void AddArray(Vector2 min, Vector2 max)
    {
        cacheList.Add(new ArrayCache(min, max));
    }

    /// <summary>
    /// Returns the index inside whichever cache holds vec, not a position across all caches, and
    /// searches unIndexed only when no cache has it.
    /// </summary>
    public int IndexOf(Vector2 vec)
    {
        int retval = -1;
        int offset = 0;
        for (int i = 0; i < cacheList.Count; i++)
        {
            ArrayCache tempCache = cacheList[i];
            retval = tempCache.IndexOf(vec);
            if (retval >= 0)
            {
                break;
            }
            offset++;
        }

        if (retval < 0)
        {
            return unIndexed.IndexOf(vec);
        }
        return retval;
    }

   
    
	/// <summary>
	/// A tile outside every area is not stored anywhere, since each cache's Add refuses it.
	/// </summary>
	public void AddTileInfo(WorldTileData newData, uint timestamp)
	{
		for(int i=0; i<cacheList.Count; i++)
		{
			ArrayCache tempCache = (ArrayCache)cacheList[i]; 
            if (tempCache.Add(newData,timestamp))
            {
                break;
            }
		}
	}

    /// <summary>
    /// Stops at the first cache whose area contains the tile, because UpdateArray returns true
    /// there even when nothing was replaced.
    /// </summary>
    public void UpdateTileInfo(WorldTileData data, uint timestamp)
    {
        for (int i = 0; i < cacheList.Count; i++)
        {

            ArrayCache tempCache = (ArrayCache)cacheList[i];
            if (tempCache.UpdateArray(data, timestamp))
            {
                break;
            }
        }
    }

    public void Remove(ushort x, ushort y)
    {
        foreach (ArrayCache tempCache in cacheList)
        {
            if (tempCache.Remove(x, y))
            {
                break;
            }
        }
    }


    /// <summary>
    /// Only the cache that finds the tile writes time; null means no area contained it or the
    /// owning area had no entry.
    /// </summary>
    public WorldTileData GetTimeStamp(ushort x, ushort y, ref uint time)
    {
        WorldTileData ret = null;
        foreach (ArrayCache tempCache in cacheList)
        {
            ret = tempCache.TimeStamp(x, y, ref time);
            if (ret != null)
            {
                break;
            }
        }
        return ret;
    }

    /// <summary>
    /// Every cache is set on each call, so areas that leave the visible rectangle are hidden while
    /// the others are shown.
    /// </summary>
    public void RefreshTiles(Rect visibleArea)
    {
        foreach (ArrayCache cache in cacheList)
        {
            if (cache.Intersects(visibleArea))
            {
                cache.ChangeTileActivities(true);
            }
            else
            {
                cache.ChangeTileActivities(false);
            }
        }
    }
}
