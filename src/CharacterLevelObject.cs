/*
 * Stores a character's level and, when a text field is linked, shows it there as plain digits.
 */
using TMPro;
using UnityEngine;

/// <summary>
/// Shows a character's level.
/// </summary>
public class CharacterLevelObject : MonoBehaviour
{
    [SerializeField]
    private TextMeshProUGUI LevelText;

    public int Level { get; private set; }

    public void SetLevel(int level)
    {
        Level = level;
        // Without a linked text, only Level is stored.
        if (LevelText != null)
        {
            LevelText.SetText(level.ToString());
        }
    }
}
