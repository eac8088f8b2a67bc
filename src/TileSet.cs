/*
 * Pairs a TileSetType with its TilesetDetails for TileEngineHelper's lookup table.
 */
using UnityEngine;

public class TileSet
{
    public TileSetType TileSetType;
    public TilesetDetails Details;
}
