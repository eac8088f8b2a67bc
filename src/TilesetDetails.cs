/*
 * Settings for one tileset, plus a parser from a name to TileSetType.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


public class TilesetDetails
{
    public TileSetType Type;
    public float AmbientLightIntensity = 1f;
    public float VignetteIntensity = 1f;
    public Vector3 FloorLocation;
    public Color BackgroundColor = Color.white;
    public List<GameObject> TilePrefabs = new List<GameObject>();
    /// <summary>
    /// Cursor for GetTilePrefab's cycling through StagePrefabNames. It is advanced before each
    /// read, so starting from 0 the first pick is index 1 when there are two or more names.
    /// </summary>
    public int CurTileUsedIndex;
    public Vector3 CellGridPosition;
    public bool LockCameraToTile;
    public bool ReflectionsEnabled;
    public bool IsProcedurallyGenerated = true;
    public string Name;
    /// <summary>
    /// Empty by default; GetTilePrefab appends these names to a folder path.
    /// </summary>
    public string[] StagePrefabNames = new string[0];

    public TilesetDetails()
    {
        this.IsCold = false;
    }

    public bool IsCold { get; set; }
    /// <summary>
    /// Matches lower-cased names, so Cave and CAVE both give CAVE. Snow mountain must be written
    /// snowmountain, and any unmatched name gives NONE.
    /// </summary>
    public static TileSetType GetTilesetFromString(string name)
    {
        name = name.ToLowerInvariant();
        if (name == null)
        {
            return TileSetType.NONE;
        }
        if (name == "monastery")
        {
            return TileSetType.MONASTERY;
        }
        if (name == "crypt")
        {
            return TileSetType.CRYPT;
        }
        if (name == "plains")
        {
            return TileSetType.PLAINS;
        }
        if (name == "prison")
        {
            return TileSetType.PRISON;
        }
        if (name == "sewer")
        {
            return TileSetType.SEWER;
        }
        if (name == "snowmountain")
        {
            return TileSetType.SNOW_MOUNTAIN;
        }
        if (name == "stone")
        {
            return TileSetType.STONE;
        }
        if (name == "none")
        {
            return TileSetType.NONE;
        }
        if (name == "cave")
        {
            return TileSetType.CAVE;
        }
        return TileSetType.NONE;
    }
}
