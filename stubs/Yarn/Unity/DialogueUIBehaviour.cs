// Stand-in for Yarn Spinner's Yarn.Unity.DialogueUIBehaviour (the component that shows what the runner hands it).
using System.Collections;
using UnityEngine;

namespace Yarn.Unity
{
    public abstract class DialogueUIBehaviour : MonoBehaviour
    {
        public virtual IEnumerator DialogueStarted()
        {
            yield break;
        }

        public abstract IEnumerator RunLine(Line line);

        // Shows the options; the dialogue goes on once optionChooser has been called with the picked index.
        public abstract IEnumerator RunOptions(Options optionsCollection, OptionChooser optionChooser);

        // Runs a command that no [YarnCommand] method took.
        public abstract IEnumerator RunCommand(Command command);

        public virtual IEnumerator DialogueComplete()
        {
            yield break;
        }
    }
}
