using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Xunit;
using Yarn;
using Yarn.Unity;

public class YarnStandInTests
{
    const string Script = @"title: Quest.TestQuest
tags: Quest Bounty
position: 10,20
---
// a comment line
<<set $QuestName to ""The \""Test\"" Quest"">>
<<set $XpReward to 10 * 2 + 5 % 3>>
<<set $StartDungeonImmediately to not ($XpReward lt 3) && true>>
<<if $XpReward is 22 and $StartDungeonImmediately>>
    <<set $QuestGoal to ""Reach"" + "" "" + 2>>
<<elseif $XpReward > 1>>
    <<set $QuestGoal to ""wrong"">>
<<else>>
    <<set $QuestGoal to ""wrong too"">>
<<endif>>
<<AssignQuest Global Quest.TestQuest>>
===
title: Talk
tags: ScriptedEvent
---
Hello {Bob} // kept in the text
<<setsprite Portrait happy>>
<<SomethingForTheUi now>>
-> Leave
    You leave.
-> Stay <<if $Brave == true>>
    You stay.
    <<set $Stayed to true>>
[[Go on|Talk.End]]
===
title: Talk.End
---
The end.
<<stop>>
Never shown.
===
title: Broken
---
<<if $x>>
no endif here
===
";

    class TestUi : DialogueUIBehaviour
    {
        public List<string> Seen = new List<string>();
        public int ChooseIndex;

        public override IEnumerator RunLine(Line line)
        {
            Seen.Add("line:" + line.text);
            yield return null;
        }

        public override IEnumerator RunOptions(Options optionsCollection, OptionChooser optionChooser)
        {
            Seen.Add("options:" + string.Join("|", optionsCollection.options));
            yield return null;
            optionChooser(optionsCollection.options.Count - 1);
        }

        public override IEnumerator RunCommand(Command command)
        {
            Seen.Add("command:" + command.text);
            yield break;
        }

        public override IEnumerator DialogueComplete()
        {
            Seen.Add("complete");
            yield break;
        }
    }

    static DialogueRunner MakeRunner(out TIOQuestAndDialogueVariableStorage storage, out TestUi ui)
    {
        PlayerLoop.Reset();
        GameObject global = new GameObject("Global");
        storage = global.AddComponent<TIOQuestAndDialogueVariableStorage>();
        ui = global.AddComponent<TestUi>();
        DialogueRunner runner = global.AddComponent<DialogueRunner>();
        runner.variableStorage = storage;
        runner.dialogueUI = ui;
        runner.sourceText = new TextAsset[] { new TextAsset(Script) };
        PlayerLoop.RunFrame();
        return runner;
    }

    [Fact]
    public void QuestNodeRunLikeTheLoaderLeavesItsVariablesInTheGameStorage()
    {
        TIOQuestAndDialogueVariableStorage storage;
        TestUi ui;
        DialogueRunner runner = MakeRunner(out storage, out ui);

        Yarn.Node node = runner.dialogue.program.AllNodes["Quest.TestQuest"];
        Assert.True(node.isEnabled);
        Assert.Contains("Quest", node.tags);
        Assert.Contains("Bounty", node.tags);

        storage.ResetToDefaults();
        var commands = new List<string>();
        foreach (var result in runner.dialogue.Run(node.name))
        {
            if (result is Dialogue.CommandResult command)
            {
                commands.Add(command.command.text);
            }
        }

        Assert.Equal("The \"Test\" Quest", storage.GetValue("$QuestName").AsString);
        Assert.Equal(22, (int)storage.GetValue("$XpReward").AsNumber);
        Assert.True(storage.GetValue("$StartDungeonImmediately").AsBool);
        Assert.Equal("Reach 2", storage.GetValue("$QuestGoal").AsString);
        // Left out by the node: the storage's default.
        Assert.Equal("nearesttown", storage.GetValue("$TurnInSpot").AsString);
        Assert.Equal(new List<string> { "AssignQuest Global Quest.TestQuest" }, commands);
    }

    [Fact]
    public void RunnerShowsLinesDispatchesCommandsAndFollowsTheChosenOptions()
    {
        TIOQuestAndDialogueVariableStorage storage;
        TestUi ui;
        DialogueRunner runner = MakeRunner(out storage, out ui);

        Sprite happy = Sprite.Create(new Texture2D(4, 4), new Rect(0, 0, 4, 4), Vector2.zero);
        GameObject portrait = new GameObject("Portrait");
        portrait.AddComponent<SpriteRenderer>();
        var switcher = portrait.AddComponent<Yarn.Unity.Example.SpriteSwitcher>();
        switcher.sprites = new[] { new Yarn.Unity.Example.SpriteSwitcher.SpriteInfo { name = "happy", sprite = happy } };

        storage.SetValue("$Brave", new Value(true));
        runner.StartDialogue("Talk");
        Assert.True(runner.isDialogueRunning);
        PlayerLoop.RunFrames(20);

        Assert.False(runner.isDialogueRunning);
        Assert.Same(happy, portrait.GetComponent<SpriteRenderer>().sprite);
        Assert.Equal(new List<string>
        {
            "line:Hello {Bob} // kept in the text",
            "command:SomethingForTheUi now",
            "options:Leave|Stay",
            "line:You stay.",
            "options:Go on",
            "line:The end.",
            "complete",
        }, ui.Seen);
        Assert.True(storage.GetValue("$Stayed").AsBool);
    }

    [Fact]
    public void QuestAndDialogueLoaderBuildsAQuestFromAQuestNode()
    {
        PlayerLoop.Reset();
        GameObject global = null;
        PlayerLoop.Build(() =>
        {
            global = new GameObject("Global", typeof(EventManager), typeof(RealmSimManager), typeof(SystemsManager),
                typeof(TIOQuestAndDialogueVariableStorage), typeof(DialogueRunner));
            DialogueRunner runner = global.GetComponent<DialogueRunner>();
            runner.variableStorage = global.GetComponent<TIOQuestAndDialogueVariableStorage>();
            runner.sourceText = new TextAsset[] { new TextAsset(QuestScript) };
            runner.dialogueUI = global.AddComponent<TIO.Quests.QuestAndDialogueLoader>();
        });

        // The loader starts from Awake (Invoke after 0.1 s) once the runner has loaded its sources.
        Assert.True(PlayerLoop.RunUntil(() => QuestEngine.Instance.GetQuestByNodeName("Quest.LoaderQuest") != null, 200));

        Quest quest = QuestEngine.Instance.GetQuestByNodeName("Quest.LoaderQuest");
        Assert.Equal("Rats in the Cellar", quest.Name);
        Assert.Equal("Clear the cellar of rats.", quest.Description);
        Assert.Equal("Outlaws", quest.EnemyCategoryGroup);
        Assert.True(quest.StartDungeonAutomatically);
    }

    const string QuestScript = @"title: Quest.LoaderQuest
tags: Quest
---
<<set $QuestName to ""Rats in the Cellar"">>
<<set $QuestDescription to ""Clear the cellar of rats."">>
<<set $XpReward to 150>>
<<set $EnemyCategoryGroup to ""Outlaws"">>
<<set $StartDungeonImmediately to true>>
===
";

    [Fact]
    public void NodeThatDoesNotCompileIsDisabled()
    {
        TIOQuestAndDialogueVariableStorage storage;
        TestUi ui;
        DialogueRunner runner = MakeRunner(out storage, out ui);

        Assert.False(runner.dialogue.program.nodes["Broken"].isEnabled);
        Assert.True(runner.dialogue.program.nodes["Talk"].isEnabled);
        Assert.Contains("ScriptedEvent", runner.dialogue.program.nodes["Talk"].tags);
    }
}
