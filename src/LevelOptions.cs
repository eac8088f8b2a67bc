/*
 * Reads a level's ID and tileset choice from XML into NameIdentifier and TileSets.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

public class LevelOptions
{
    public int NumDynamicScriptedEvents;
    public ShortGuid UniqueId = ShortGuid.NewGuid();
    public string NameIdentifier = string.Empty;
    public int Difficulty = -1;
    public int SizeOverride = -1;
    public List<TileSetType> TileSets = new List<TileSetType>();

    public LevelOptions()
    {
    }

    public XmlElement ParseOptions(XmlDocument xml)
    {
        // Uses the first level element; if there is none, or if ID or Tileset is missing, a
        // NullReferenceException is thrown.
        XmlElement newChild = (XmlElement)xml.GetElementsByTagName("level")[0];
        NameIdentifier = newChild.Attributes["ID"].Value;
        switch (newChild.Attributes["Tileset"].Value.ToLowerInvariant())
        {
            case "sewer":
                TileSets.Add(TileSetType.SEWER);
                break;

            case "crypt":
                TileSets.Add(TileSetType.CRYPT);
                break;

            case "plains":
                TileSets.Add(TileSetType.PLAINS);
                break;

            case "cave":
                TileSets.Add(TileSetType.CAVE);
                break;

            default:
                // An unrecognised tileset adds the enum values 0 to 8. Entries are appended, so a
                // second call adds to the existing list.
                for (int i = 0; i < 9; i++)
                {
                    TileSets.Add((TileSetType)i);
                }
                break;
        }
        return newChild;
    }
}
