/*
 * Lets Yarn dialogue scripts change this object's sprite by name with the "setsprite" command. The
 * sprite is looked up in a list set in the inspector and written to the SpriteRenderer that this
 * component requires.
 */
using System;
using UnityEngine;

namespace Yarn.Unity.Example
{
    [RequireComponent(typeof(SpriteRenderer))]
    public class SpriteSwitcher : MonoBehaviour
    {

        [Serializable]
        public struct SpriteInfo
        {
            public string name;
            public Sprite sprite;
        }

        public SpriteInfo[] sprites;

        [YarnCommand("setsprite")]
        public void UseSprite(string spriteName)
        {
            Sprite spriteToUse = null;

            // Linear search where the first matching name wins, so later duplicates are never
            // used.
            foreach (var info in sprites)
            {
                if (info.name == spriteName)
                {
                    spriteToUse = info.sprite;
                    break;
                }
            }

            // An unknown name, or a match with no sprite assigned, logs an error and keeps the
            // current sprite.
            if (spriteToUse == null)
            {
                Debug.LogErrorFormat("Can't find sprite named {0}!", spriteName);
                return;
            }

            GetComponent<SpriteRenderer>().sprite = spriteToUse;
        }

    }
}
