using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One fight on a dungeon tile. SetBattle spawns the enemies of a BattleEncounter (their cells
/// and places are set when the fight starts, or by a scripted event); ManuallyTriggerCombat
/// starts the fight in the combat engine. A won fight clears the tile's encounter, and the
/// rewards and post-battle event are read by the post-combat screen.
/// </summary>
public class CombatEncounter : MonoBehaviour
{
    /// <summary>
    /// Scripted event run after the victory screen, or empty.
    /// </summary>
    public string PostBattleEvent = string.Empty;

    /// <summary>
    /// The enemies are placed by whoever set up the fight, not by the engine.
    /// </summary>
    public bool CustomEnemyPositions = false;

    /// <summary>
    /// Reward entries shown after a victory: "&lt;number&gt;gold" or an item guid.
    /// </summary>
    public List<string> Rewards = new List<string>();

    public List<BaseEnemy> mEnemies = new List<BaseEnemy>();

    private BattleEncounter mBattle;
    private FModEvents mMusic = FModEvents.MusicBattle;

    /// <summary>
    /// Spawns one enemy of each id of battle. The encounter keeps battle, and empties it once
    /// the fight is won so the tile stays peaceful.
    /// </summary>
    public void SetBattle(ref BattleEncounter battle)
    {
        mBattle = battle;
        mEnemies = new List<BaseEnemy>();
        foreach (EnemyIds id in battle.enemyIds)
        {
            SpawnEnemy(id);
        }
    }

    /// <summary>
    /// Makes an enemy of kind id with its stage object and adds it to this encounter.
    /// </summary>
    public BaseEnemy SpawnEnemy(EnemyIds id)
    {
        BaseEnemy enemy = CreateEnemy(id, GameObject.Find("Floor") != null ? GameObject.Find("Floor").transform : transform);
        mEnemies.Add(enemy);
        return enemy;
    }

    /// <summary>
    /// An enemy of kind id whose stage object is made from its prefab under parent.
    /// </summary>
    public static BaseEnemy CreateEnemy(EnemyIds id, Transform parent)
    {
        BaseEnemy enemy = Utility.AddEnemyToObject(null, id);
        GameObject go = Instantiate(Loader.Instance.LoadAsset(enemy.ResourceObject, BundleEnum.Enemies), Vector3.zero, Quaternion.identity);
        go.transform.SetParent(parent, true);
        BaseUnitStageObject stageObject = go.GetComponent<BaseUnitStageObject>();
        stageObject.SetCharacterClassObject(enemy);
        enemy.SetStageObject(stageObject);
        return enemy;
    }

    public BaseClass GetEnemyByIndex(int index)
    {
        return mEnemies[index];
    }

    public void SetEnemyPosition(int index, Vector3 position)
    {
        mEnemies[index].StageObject.transform.position = position;
    }

    public void SetMusic(FModEvents music)
    {
        mMusic = music;
    }

    /// <summary>
    /// Starts the fight with the party on the left (startOnLeft) or on the right, with the
    /// battle music and a deployment phase.
    /// </summary>
    public void ManuallyTriggerCombat(bool startOnLeft)
    {
        ManuallyTriggerCombat(startOnLeft, true, false, true);
    }

    /// <summary>
    /// Starts the fight. playMusic switches to the encounter's music; ambushed lets the enemies
    /// act first in the first round; useDeployment lets the player place the party first. With
    /// combat turned off (console combatEnabled 0) no fight starts (SkipFight).
    /// </summary>
    public void ManuallyTriggerCombat(bool startOnLeft, bool playMusic, bool ambushed, bool useDeployment)
    {
        if (!ConsoleInitializer.mIsCombatEnabled)
        {
            StartCoroutine(SkipFight());
            return;
        }
        if (playMusic && mMusic != FModEvents.Count)
        {
            FModSounds.Instance.PlayMusic(mMusic);
        }
        if (ambushed)
        {
            CombatEngineTIO.Instance.ForcingAmbush = "WasAmbushed";
        }
        EventManager.Instance.OnCombatEnd += OnCombatEnd;
        CombatEngineTIO.Instance.StartCombat(this, startOnLeft, useDeployment);
    }

    /// <summary>
    /// Once the stage has come up, its enemies go and the tile view comes back, as after a fight
    /// the party ran from; the tile keeps its battle.
    /// </summary>
    private IEnumerator SkipFight()
    {
        while (TIO.Quests.QuestAndDialogueLoader.Instance.WaitOnAnimToFinish)
        {
            yield return null;
        }
        foreach (BaseEnemy enemy in mEnemies)
        {
            enemy.DestroyStageObject();
        }
        TioDungeons.Instance.ShowTileView();
        Destroy(gameObject);
    }

    private void OnCombatEnd(EndOfCombatReason reason)
    {
        EventManager.Instance.OnCombatEnd -= OnCombatEnd;
        if (reason == EndOfCombatReason.VICTORY && mBattle != null)
        {
            mBattle.enemyIds.Clear();
        }
    }
}
