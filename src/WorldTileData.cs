/*
 * Plain data holder for one world map tile and its scene Transform.
 */
using UnityEngine;

public class WorldTileData
{
    public ushort tile_x;

    public ushort tile_y;

    public ushort type;

    public uint reference;

    public uint timeStamp;

    public Transform tileObject;
}
