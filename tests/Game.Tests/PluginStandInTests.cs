/*
 * Checks two things: quest rewards written with ES2Writer to a temporary file and read back with
 * ES2Reader into a fresh object, and I2 translations that fill their placeholders from the game's
 * global parameters while a RegisterGlobalParameters component is present.
 */
using System.Collections.Generic;
using System.IO;
using I2.Loc;
using UnityEngine;
using Xunit;

public class PluginStandInTests
{
    [Fact]
    public void QuestRewardsSavedWithEasySaveReadBack()
    {
        // The random folder name keeps each run's file apart; the whole folder is removed at the
        // end.
        string path = Path.Combine(Path.GetTempPath(), "plugin-test-" + System.Guid.NewGuid().ToString("N"), "rewards.sav");
        QuestRewards saved = new QuestRewards();
        saved.xpReward = 120;
        saved.goldReward = 35;
        saved.Items = new List<string> { "SwordOfTest", "50gold" };

        using (ES2Writer writer = ES2Writer.Create(path))
        {
            saved.SaveData(writer);
            writer.Save();
        }

        QuestRewards loaded = new QuestRewards();
        // The reader opens the path only after the writer's using block has ended and disposed it.
        using (ES2Reader reader = ES2Reader.Create(path))
        {
            loaded.LoadData(reader);
        }

        Assert.Equal(120, loaded.xpReward);
        Assert.Equal(35, loaded.goldReward);
        Assert.Equal(new List<string> { "SwordOfTest", "50gold" }, loaded.Items);
        Directory.Delete(Path.GetDirectoryName(path), true);
    }

    [Fact]
    public void TranslationsTakeTheGameGlobalParameters()
    {
        GameObject go = new GameObject("LocalizationParams");
        go.AddComponent<RegisterGlobalParameters>();
        // The finally destroys the parameter object even when an assert fails.
        try
        {
            Assert.Equal("Confirm", ScriptLocalization.tio_Confirm);
            Assert.Null(LocalizationManager.GetTranslation("tio_NoSuchTerm"));

            GlobalLocParams.PARAM1 = "Renown";
            Assert.Equal("Sort By: Renown", LocalizationManager.GetTranslation("tio_SortBy", applyParameters: true));
            // RegisterGlobalParameters hands each value out once.
            Assert.Equal("Sort By: ", LocalizationManager.GetTranslation("tio_SortBy", applyParameters: true));
            // The three arguments fill the term's slots in order: "6" the chance, then "2" and "2"
            // the lookouts.
            Assert.Equal("Chance of Disruption: 6% (Lookouts: 2/2)", LocalizationManager.GetTranslation("tio_CampDisruptChance", "6", "2", "2"));
        }
        finally
        {
            Object.DestroyImmediate(go);
        }
    }
}
