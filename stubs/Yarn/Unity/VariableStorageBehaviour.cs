// Stand-in for Yarn Spinner's Yarn.Unity.VariableStorageBehaviour (a component that stores the dialogue's $variables).
using UnityEngine;

namespace Yarn.Unity
{
    public abstract class VariableStorageBehaviour : MonoBehaviour, VariableStorage
    {
        public abstract void SetValue(string variableName, Value value);

        public abstract Value GetValue(string variableName);

        public abstract void ResetToDefaults();

        public abstract void Clear();
    }
}
