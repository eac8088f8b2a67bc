/*
 * Lazily created shared lookup from dialogue event names to DialogueEventEnum values. The
 * constructor adds one entry, mapping CommandChangeLoc to CHANGE_LOCATION. The dictionary is
 * public, so callers can add more.
 */
using System.Collections.Generic;
using TIO.Quests;
using UnityEngine;

public class DialogueEventMessages
{

    private static DialogueEventMessages _instance;

    public Dictionary<string, DialogueEventEnum> EventNames = new Dictionary<string, DialogueEventEnum>();

    public DialogueEventMessages()
    {
        EventNames["CommandChangeLoc"] = DialogueEventEnum.CHANGE_LOCATION;
    }

    public static DialogueEventMessages Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new DialogueEventMessages();
            }

            return _instance;
        }
    }
}
