// Stand-in for Yarn Spinner's Yarn.Unity.DialogueRunner (loads the assigned .yarn sources and runs dialogue through the UI).
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Text;
using UnityEngine;

namespace Yarn.Unity
{
    /// <summary>
    /// Start only loads the assigned sources. Yarn Spinner 1.x's DialogueRunner can also begin
    /// dialogue at its startNode on Start when startAutomatically is set, and this stub has neither
    /// field.
    /// </summary>
    public class DialogueRunner : MonoBehaviour
    {
        // The .yarn files, as assigned in the inspector; loaded on Start.
        public TextAsset[] sourceText;

        public VariableStorageBehaviour variableStorage;

        public DialogueUIBehaviour dialogueUI;

        public bool isDialogueRunning { get; private set; }

        private Dialogue _dialogue;

        public Dialogue dialogue
        {
            get
            {
                if (_dialogue == null)
                {
                    _dialogue = new Dialogue(variableStorage);
                }
                return _dialogue;
            }
        }

        void Start()
        {
            if (sourceText == null)
            {
                return;
            }
            foreach (TextAsset source in sourceText)
            {
                if (source != null)
                {
                    dialogue.LoadString(source.text, source.name);
                }
            }
        }

        public void StartDialogue(string startNode)
        {
            StartCoroutine(RunDialogue(startNode));
        }

        private IEnumerator RunDialogue(string startNode)
        {
            isDialogueRunning = true;
            yield return StartCoroutine(dialogueUI.DialogueStarted());

            // Any step that is not a line, an option set or a command is passed over here. Yarn
            // Spinner 1.x's runner also hands node-complete steps to the UI's NodeComplete, which
            // this stub's UI class does not declare.
            foreach (Dialogue.RunnerResult step in dialogue.Run(startNode))
            {
                if (step is Dialogue.LineResult lineResult)
                {
                    yield return StartCoroutine(dialogueUI.RunLine(lineResult.line));
                }
                else if (step is Dialogue.OptionSetResult optionSetResult)
                {
                    yield return StartCoroutine(dialogueUI.RunOptions(optionSetResult.options, optionSetResult.setSelectedOptionDelegate));
                }
                else if (step is Dialogue.CommandResult commandResult)
                {
                    IEnumerator routine;
                    if (DispatchCommand(commandResult.command.text, out routine))
                    {
                        if (routine != null)
                        {
                            yield return StartCoroutine(routine);
                        }
                    }
                    else
                    {
                        yield return StartCoroutine(dialogueUI.RunCommand(commandResult.command));
                    }
                }
            }

            isDialogueRunning = false;
            yield return StartCoroutine(dialogueUI.DialogueComplete());
        }

        // Words of a command; "double quoted" words may hold spaces.
        private static List<string> SplitCommand(string text)
        {
            var words = new List<string>();
            var word = new StringBuilder();
            bool quoted = false;
            bool any = false;
            foreach (char c in text)
            {
                if (c == '"')
                {
                    quoted = !quoted;
                    any = true;
                }
                else if (!quoted && char.IsWhiteSpace(c))
                {
                    if (any)
                    {
                        words.Add(word.ToString());
                        word.Length = 0;
                        any = false;
                    }
                }
                else
                {
                    word.Append(c);
                    any = true;
                }
            }
            if (any)
            {
                words.Add(word.ToString());
            }
            return words;
        }

        /// <<name objectName args...>>: calls the [YarnCommand("name")] method of a component on the object named
        /// objectName whose string parameters match the arguments in number (or that takes a string[]).
        /// A method that returns IEnumerator is run as a coroutine that the dialogue waits for.
        private bool DispatchCommand(string text, out IEnumerator routine)
        {
            routine = null;
            List<string> words = SplitCommand(text);
            if (words.Count < 2)
            {
                return false;
            }
            GameObject target = GameObject.Find(words[1]);
            if (target == null)
            {
                return false;
            }
            var args = words.GetRange(2, words.Count - 2);

            int found = 0;
            foreach (MonoBehaviour component in target.GetComponents<MonoBehaviour>())
            {
                foreach (MethodInfo method in component.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    bool named = false;
                    foreach (YarnCommandAttribute attribute in method.GetCustomAttributes(typeof(YarnCommandAttribute), true))
                    {
                        named |= attribute.commandString == words[0];
                    }
                    if (!named)
                    {
                        continue;
                    }

                    ParameterInfo[] parameters = method.GetParameters();
                    object[] values;
                    if (parameters.Length == 1 && parameters[0].ParameterType == typeof(string[]))
                    {
                        values = new object[] { args.ToArray() };
                    }
                    else if (parameters.Length == args.Count && System.Array.TrueForAll(parameters, p => p.ParameterType == typeof(string)))
                    {
                        values = args.ToArray();
                    }
                    else
                    {
                        continue;
                    }

                    found++;
                    if (found > 1)
                    {
                        Debug.LogError("The command \"" + text + "\" found more than one method to call on " + words[1]);
                        continue;
                    }
                    routine = method.Invoke(component, values) as IEnumerator;
                }
            }
            return found > 0;
        }
    }
}
