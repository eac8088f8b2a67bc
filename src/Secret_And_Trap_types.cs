/*
 * Dungeon secrets: SecretManager holds the pool of secret events per type, each limited to some
 * tilesets, and TioDungeonSecrets is one hidden secret on a tile. DoSearch compares the alive
 * party's average perception with the secret's difficulty and, on success, fixes a random type.
 * ActivateSecret then gives the tile either the secret's own scripted event or a random matching
 * one from the pool.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TIO.Quests;
using UnityEngine;

public class SecretEvent
{
    public SecretTypeEnum Type;
    public string ScriptedEventName = string.Empty;
    public List<TileSetType> TilesetsAllowed = new List<TileSetType>();

    public SecretEvent (string scriptedEvent, List<TileSetType> tilesetList, SecretTypeEnum type)
    {
        this.TilesetsAllowed = tilesetList;
        this.ScriptedEventName = scriptedEvent;
        this.Type = type;
    }
}

public class SecretManager
{
    public Dictionary<SecretTypeEnum, List<SecretEvent>> Secrets = new Dictionary<SecretTypeEnum, List<SecretEvent>> ();

    /// <summary>
    /// Only these four types get lists, so any other key, such as random, is absent from Secrets.
    /// </summary>
    public SecretManager ()
    {
        this.Secrets [SecretTypeEnum.consumables] = new List<SecretEvent> ();
        this.Secrets [SecretTypeEnum.enemyEncounter] = new List<SecretEvent> ();
        this.Secrets [SecretTypeEnum.equipment] = new List<SecretEvent> ();
        this.Secrets [SecretTypeEnum.miscItems] = new List<SecretEvent> ();
    }

    public SecretEvent GetSecretEvent (SecretTypeEnum type, TileSetType tileset)
    {
        if (type == SecretTypeEnum.random) {
            Debug.LogError ("tried to get an event of type random but it should never be looking up the event by type random");
            return null;
        }
        // Filters the type's list to events allowed on the given tileset, then picks one
        // uniformly; Range's upper bound is exclusive.
        List<SecretEvent> secretsFound = this.Secrets [type].Where (s => s.TilesetsAllowed.Contains (tileset)).ToList ();
        if (secretsFound.Count == 0) {
            Debug.LogError ("tried looking for a secret but didnt find any of that type on this tileset");
            return null;
        }
        return secretsFound [UnityEngine.Random.Range (0, secretsFound.Count)];
    }
}

public class TioDungeonSecrets {

    public int DiscoveryDifficulty;
    public SecretTypeEnum SecretType;
    public string ScriptedEvent = string.Empty;
    public bool Discovered {
        get;
        set;
    }

    public bool DoSearch ()
    {
        if (!Discovered) {
            float perAverage = 0f;
            float count = 0f;
            foreach (var item in PartyManager.Instance.GetCurrentAliveParty()) {
                count++;
                perAverage += item.GetCurrentSubStat (CharacterEnums.CharacterSubStats.PER);
            }
            // Example: PER values of 8, 10 and 12 average to 10, which meets a DiscoveryDifficulty
            // of 10.
            perAverage = perAverage / count;
            if (perAverage >= this.DiscoveryDifficulty) {
                this.Discovered = true;
                if (SecretType == SecretTypeEnum.random) {
                    // Integer Range excludes its upper bound, so the type becomes one of enum
                    // values 1 to 4.
                    this.SecretType = (SecretTypeEnum)UnityEngine.Random.Range (1, 5);
                }
            }
        }
        return this.Discovered;
    }

    public void ActivateSecret (TioDungeonTile tile)
    {
        // A fixed scripted event takes priority over the pool and shows no event icon.
        if (ScriptedEvent != string.Empty) {
            tile.TileObject.scriptedEventName = ScriptedEvent;
            return;
        }
        tile.EventIcon.ShowIcon (tile.TileObject);
        // Relies on DoSearch having replaced a random type, since GetSecretEvent rejects random.
        var secret = QuestAndDialogueLoader.Instance.SecretManager.GetSecretEvent (this.SecretType, TioDungeons.Instance.GetCurrentTileSettingsDetails ().Type);
        tile.TileObject.scriptedEventName = secret.ScriptedEventName;    
    }
}
