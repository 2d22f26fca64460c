// Stand-in for Yarn Spinner 0.9's Yarn.Unity.VariableStorageBehaviour: where the runner keeps story variables.
using UnityEngine;

namespace Yarn.Unity
{
    public abstract class VariableStorageBehaviour : MonoBehaviour
    {
        public abstract void SetValue(string variableName, Value value);

        public abstract Value GetValue(string variableName);

        public abstract void ResetToDefaults();

        public abstract void Clear();
    }
}
