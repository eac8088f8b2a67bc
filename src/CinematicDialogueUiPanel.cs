/*
 * Shows which character is speaking in a scripted dialogue scene, on top of the choice handling in
 * ScriptedSceneUiPanel. SetSpeaker reads a portrait tag that names a player party slot or an event
 * NPC slot and looks up that character's full name. It shows the name on the left plate for
 * players or the right plate for NPCs and points the inherited Portrait at the matching image.
 */
using System.Collections;
using System.Collections.Generic;
using TIO.Quests;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class CinematicDialogueUiPanel : ScriptedSceneUiPanel
{
    public TextMeshProUGUI SpeakerNameLeft;
    public RectTransform SpeakerContainerLeft;
    public Image PortraitLeft;

    public RectTransform NameBackgroundLeft;

    public TextMeshProUGUI SpeakerNameRight;
    public RectTransform SpeakerContainerRight;
    public Image PortraitRight;

    public RectTransform NameBackgroundRight;

    /// <summary>
    /// Layout values handed to the base panel for the choice list: a fixed width of 900 and an
    /// offset of 110.
    /// </summary>
    protected override float ChoiceWidth
    {
        get
        {
            return 900.0f;
        }
    }

    protected override float SizeOffsetOfChoices
    {
        get
        {
            return 110.0f;
        }
    }

    protected override void Awake()
    {
        base.Awake();
        // Runs after base.Awake, so the inherited mPanelRect ends up as this panel's own
        // RectTransform.
        mPanelRect = this.transform.GetComponent<RectTransform>();
    }

    public void SetSpeaker(string portrait, string name, string side)
    {
        // check is dynamic
        Sprite dynamicSprite = null;
        bool setAlready = false;
        // Only a tag with an empty name selects a speaker. For "[player2]", Remove(0, 7) strips
        // "[player" and Replace drops "]", leaving 2; with three alive members, "[player5]" is
        // clamped to index 2. Unparsable numbers fall back to 0, and the side argument is
        // overwritten in both tag branches.
        if (portrait.Contains("[player") && name == string.Empty)
        {
            setAlready = true;
            side = "L";
            int id = 0;
            string rep = portrait.Remove(0, 7).Replace("]", string.Empty);
            if (!int.TryParse(rep, out id))
            {
                Debug.LogWarning("Tried getting someone to talk but the portrait set was in the wrong format");
                id = 0;
            }

            IList<BaseClass> playerParty = PartyManager.Instance.GetCurrentAliveParty();
            if (id >= playerParty.Count)
            {
                id = playerParty.Count - 1;
            }
            name = playerParty[id].CharacterInfo.FirstLastName;
        }
        else if (portrait.Contains("[npc") && name == string.Empty)
        {
            setAlready = true;
            side = "R";
            int id = 0;
            // Remove(0, 4) strips "[npc", so "[npc1]" selects the second NPC of the current event,
            // with the same clamp to the last entry.
            string rep = portrait.Remove(0, 4).Replace("]", string.Empty);
            if (!int.TryParse(rep, out id))
            {
                Debug.LogWarning("Tried getting someone to talk but the portrait set was in the wrong format");
                id = 0;
            }


            if (id >= ScriptedDialogueSceneManager.Instance.NpcCharactersForCurrentEvent.Count)
            {
                id = ScriptedDialogueSceneManager.Instance.NpcCharactersForCurrentEvent.Count - 1;
            }
            BaseUnitStageObject stageObject = ScriptedDialogueSceneManager.Instance.NpcCharactersForCurrentEvent[id].GetComponent<BaseUnitStageObject>();
            name = stageObject.CharacterClass.CharacterInfo.FirstLastName;
            // When the NPC's class has no portrait, the right image keeps whatever sprite it
            // already had.
            if (stageObject.CharacterClass.PortraitImage != null)
            {
                dynamicSprite = stageObject.CharacterClass.PortraitImage;
            }
        }

        if (setAlready)
        {
            if (side == "L")
            {
                SpeakerContainerRight.gameObject.SetActive(false);
                SpeakerContainerLeft.gameObject.SetActive(true);
                SpeakerNameLeft.SetText(name);
                // The name plate grows with the text plus 60 units of padding; a name 240 wide
                // gives a background 300 wide.
                NameBackgroundLeft.sizeDelta = new Vector2(SpeakerNameLeft.preferredWidth + 60.0f, NameBackgroundLeft.sizeDelta.y);
                Portrait = PortraitLeft;
            }
            else
            {
                SpeakerContainerRight.gameObject.SetActive(true);
                SpeakerContainerLeft.gameObject.SetActive(false);
                SpeakerNameRight.SetText(name);
                NameBackgroundRight.sizeDelta = new Vector2(SpeakerNameRight.preferredWidth + 60.0f, NameBackgroundRight.sizeDelta.y);
                Portrait = PortraitRight;
                if (dynamicSprite != null)
                {
                    PortraitRight.sprite = dynamicSprite;
                }
            }
        }
        else
        {
            // Any other portrait, or any non-empty name, hides both speaker boxes, so no name is
            // shown.
            SpeakerContainerRight.gameObject.SetActive(false);
            SpeakerContainerLeft.gameObject.SetActive(false);
            SpeakerNameRight.SetText(string.Empty);
        }
    }

    public override void SetChoices(Yarn.Options optionsCollection)
    {
        base.SetChoices(optionsCollection);
    }
}
