/*
 * Holds the fixed table of tileset settings and answers tile questions from it. A lazily created
 * singleton builds one TileSet per supported TileSetType in its constructor. For the Sewer, Cave
 * and Plains sets it loads a tile prefab through Loader, so the first Instance access depends on
 * Loader being usable. GetTilePrefab builds a layout prefab path, either from a given name or by
 * cycling through a tileset's StagePrefabNames with the CurTileUsedIndex stored in that tileset's
 * details, so the cursor is shared with anyone holding those details. GetRandomTile picks a prefab
 * name by weight.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

internal class TileEngineHelper
{
    private static TileEngineHelper _instance;

    private int debugNum;

    /// <summary>
    /// Keyed by TileSetType; only the eight types added in the constructor are present, and looking
    /// up any other key throws KeyNotFoundException.
    /// </summary>
    private Dictionary<TileSetType, TileSet> mTileSets = new Dictionary<TileSetType, TileSet>();

    /// <summary>
    /// Last result of GetRandomTile, or empty when nothing was picked.
    /// </summary>
    private string mLastPrefab = string.Empty;

    public TileEngineHelper()
    {
        // Each block builds a TileSet and its TilesetDetails and stores them under a TileSetType
        // key; a later entry with the same key would replace an earlier one.
        TileSet ts = new TileSet();
        ts.TileSetType = TileSetType.STONE;
        TilesetDetails td = new TilesetDetails();
        td.Name = "Debug";
        td.FloorLocation = new Vector3(0f, 40f, 0f);
        td.AmbientLightIntensity = 1f;
        td.BackgroundColor = Utility.HexToColor(1183768);
        td.Type = TileSetType.STONE;
        td.CellGridPosition = new Vector3(0f, 0f, 0f);
        td.VignetteIntensity = 0.6f;
        ts.Details = td;
        this.mTileSets[TileSetType.STONE] = ts;

        ts = new TileSet();
        ts.TileSetType = TileSetType.MONASTERY;
        td = new TilesetDetails();
        td.Name = "Monastery";
        td.FloorLocation = new Vector3(0f, 300f, 0f);
        td.AmbientLightIntensity = 1f;
        td.BackgroundColor = Utility.HexToColor(1576984);
        td.Type = TileSetType.MONASTERY;
        td.CellGridPosition = new Vector3(0f, -560f, 0f);
        td.VignetteIntensity = 0.6f;
        ts.Details = td;
        this.mTileSets[TileSetType.MONASTERY] = ts;

        ts = new TileSet();
        ts.TileSetType = TileSetType.MONASTERY;
        td = new TilesetDetails();
        td.Name = "Mountain";
        td.FloorLocation = new Vector3(0f, 150f, 0f);
        td.AmbientLightIntensity = 1f;
        td.BackgroundColor = Utility.HexToColor(1248278);
        td.Type = TileSetType.SNOW_MOUNTAIN;
        td.CellGridPosition = new Vector3(0f, 0f, 0f);
        td.VignetteIntensity = 0.6f;
        td.IsCold = true;
        ts.Details = td;
        this.mTileSets[TileSetType.SNOW_MOUNTAIN] = ts;

        ts = new TileSet();
        ts.TileSetType = TileSetType.PRISON;
        td = new TilesetDetails();
        td.Name = "Prison";
        td.FloorLocation = new Vector3(0f, 250f, 0f);
        td.AmbientLightIntensity = 1f;
        td.BackgroundColor = Utility.HexToColor(460555);
        td.Type = TileSetType.PRISON;
        td.CellGridPosition = new Vector3(0f, -630f, 0f);
        td.VignetteIntensity = 0.6f;
        ts.Details = td;
        this.mTileSets[TileSetType.PRISON] = ts;

        ts = new TileSet();
        ts.TileSetType = TileSetType.CRYPT;
        td = new TilesetDetails();
        td.Name = "Crypt";
        td.FloorLocation = new Vector3(0f, 100f, 0f);
        td.AmbientLightIntensity = 1f;
        td.BackgroundColor = Utility.HexToColor(2367280);
        td.Type = TileSetType.CRYPT;
        td.CellGridPosition = new Vector3(0f, -666f, 0f);
        td.VignetteIntensity = 0.6f;
        ts.Details = td;
        this.mTileSets[TileSetType.CRYPT] = ts;

        ts = new TileSet();
        ts.TileSetType = TileSetType.SEWER;
        td = new TilesetDetails();
        td.Name = "Sewer";
        td.FloorLocation = new Vector3(0f, 250f, 0f);
        td.AmbientLightIntensity = 1f;
        td.BackgroundColor = Utility.HexToColor(1183768);
        td.Type = TileSetType.SEWER;
        td.CellGridPosition = new Vector3(0f, (float)(-559 - CellGrid.HEIGHT_OF_CELL), 0f);
        td.VignetteIntensity = 0.6f;
        td.IsCold = false;
        td.ReflectionsEnabled = true;
        // Only the Sewer, Cave and Plains sets get StagePrefabNames; the others keep the empty
        // default array.
        td.TilePrefabs.Add(Loader.Instance.LoadAsset("Prefabs/Dungeons/Cave/_TILES/Tile0.prefab", BundleEnum.Dungeons));
        td.StagePrefabNames = new string[] { "sewer0_layout0_ThemeBasic.prefab" };
        ts.Details = td;
        this.mTileSets[TileSetType.SEWER] = ts;

        ts = new TileSet();
        ts.TileSetType = TileSetType.CAVE;
        td = new TilesetDetails();
        td.Name = "Cave";
        td.FloorLocation = new Vector3(0f, 250f, 0f);
        td.AmbientLightIntensity = 1f;
        td.BackgroundColor = Utility.HexToColor(1183768);
        td.Type = TileSetType.CAVE;
        td.CellGridPosition = new Vector3(0f, (float)(-559 - CellGrid.HEIGHT_OF_CELL), 0f);
        td.VignetteIntensity = 0.6f;
        td.IsCold = false;
        td.ReflectionsEnabled = true;
        td.TilePrefabs.Add(Loader.Instance.LoadAsset("Prefabs/Dungeons/Cave/_TILES/Tile0.prefab", BundleEnum.Dungeons));
        td.StagePrefabNames = new string[]
        {
            "cave0_layout0_ThemeBasic.prefab",
            "cave0_layout1_ThemeBasic.prefab",
            "cave0_layout2_ThemeBasic.prefab"
        };
        ts.Details = td;
        this.mTileSets[TileSetType.CAVE] = ts;

        ts = new TileSet();
        ts.TileSetType = TileSetType.PLAINS;
        td = new TilesetDetails();
        td.Name = "Plains";
        td.FloorLocation = new Vector3(0f, 50f, 0f);
        td.AmbientLightIntensity = 1f;
        td.BackgroundColor = Utility.HexToColor(1183768);
        td.Type = TileSetType.PLAINS;
        td.CellGridPosition = new Vector3(0f, -640f, 0f);
        td.VignetteIntensity = 0f;
        td.IsProcedurallyGenerated = false;
        td.TilePrefabs.Add(Loader.Instance.LoadAsset("Prefabs/Dungeons/Cave/_TILES/Tile0.prefab", BundleEnum.Dungeons));
        td.StagePrefabNames = new string[]
        {
            "plains0_layout0_ThemeBasic.prefab",
            "plains0_layout1_ThemeBasic.prefab"
        };
        ts.Details = td;
        this.mTileSets[TileSetType.PLAINS] = ts;
    }

    public static TileEngineHelper Instance
    {
        // Created on first access and reused after that; the check and the assignment are not
        // locked.
        get
        {
            if (_instance == null)
            {
                _instance = new TileEngineHelper();
            }
            return _instance;
        }
    }

    public static MissionLocationEnum GetLocationArtTypeFromTileset(TileSetType tileset)
    {
        // Only CAVE maps to MissionLocationEnum.Cave; every other value, listed or not, falls
        // through to Outpost.
        switch (tileset)
        {
            case TileSetType.STONE:
                break;

            case TileSetType.MONASTERY:
                break;

            case TileSetType.SNOW_MOUNTAIN:
                break;

            case TileSetType.PRISON:
                break;

            case TileSetType.CRYPT:
                break;

            case TileSetType.SEWER:
                break;

            case TileSetType.PLAINS:
                break;

            default:
                if (tileset == TileSetType.CAVE)
                {
                    return MissionLocationEnum.Cave;
                }
                break;
        }
        return MissionLocationEnum.Outpost;
    }

    public TilesetDetails GetTilesetDetails(TileSetType type)
    {
        // Returns the stored object, so changes such as CurTileUsedIndex are shared with
        // GetTilePrefab.
        return this.mTileSets[type].Details;
    }

    public string GetTilePrefab(TileVisual visual, TileSetType type, string tileName)
    {
        string folderName = string.Empty;
        // MONASTERY, CAVE and PLAINS have their own folders; every other type, including STONE,
        // PRISON, CRYPT and SNOW_MOUNTAIN, uses the Sewer folder.
        switch (type)
        {
            case TileSetType.MONASTERY:
                folderName = "Monastery";
                break;

            case TileSetType.CAVE:
                folderName = "Cave";
                break;

            case TileSetType.PLAINS:
                folderName = "Plains";
                break;

            default:
                folderName = "Sewer";
                break;
        }
        string prefabPath = string.Empty;
        prefabPath = "Prefabs/Dungeons/" + folderName + "/_SCENES/Layouts/Basic/";
        // With no name, the cursor is advanced before the read and wraps at the array length:
        // Cave's three names give indices 1, 2, 0, 1; Plains gives 1, 0, 1; Sewer's single name
        // always gives 0. This branch needs the type in mTileSets and a non-empty
        // StagePrefabNames.
        if ((tileName == null) || (tileName == string.Empty))
        {
            this.mTileSets[type].Details.CurTileUsedIndex++;
            if (this.mTileSets[type].Details.CurTileUsedIndex >= this.mTileSets[type].Details.StagePrefabNames.Length)
            {
                this.mTileSets[type].Details.CurTileUsedIndex = 0;
            }
            prefabPath = prefabPath + this.mTileSets[type].Details.StagePrefabNames[this.mTileSets[type].Details.CurTileUsedIndex];
        }
        else
        {
            // An explicit name skips the table: CAVE with cave0_layout1_ThemeBasic gives
            // Prefabs/Dungeons/Cave/_SCENES/Layouts/Basic/cave0_layout1_ThemeBasic.prefab.
            prefabPath = prefabPath + tileName + ".prefab";
        }
        Debug.Log("Trying to load " + prefabPath);
        return prefabPath;
    }

    public string GetRandomTile(List<TilePrefab> prefabs)
    {
        List<TilePrefab> list = new List<TilePrefab>(prefabs);
        int totalWeight = 0;
        int count = list.Count;
        for (int i = 0; i < count; i++)
        {
            totalWeight += list[i].weight;
        }
        // Random.Range with ints excludes the upper bound, so the roll lies in 0 to totalWeight -
        // 1.
        int roll = UnityEngine.Random.Range(0, totalWeight);
        // Subtracts each weight until the roll falls inside one entry's band. Weights 3 and 1 give
        // a total of 4, so rolls 0 to 2 pick the first entry and roll 3 picks the second.
        for (int j = 0; j < count; j++)
        {
            if (roll < list[j].weight)
            {
                this.mLastPrefab = list[j].prefab;
                return list[j].prefab;
            }
            roll -= list[j].weight;
        }
        // Reached for an empty list or when every weight is zero, since then no weight exceeds the
        // roll of 0.
        this.mLastPrefab = string.Empty;
        return string.Empty;
    }
}
