// Stand-in for Yarn Spinner 0.9's Yarn.Unity.DialogueUIBehaviour: the UI the DialogueRunner drives, one coroutine per call.
using System.Collections;
using UnityEngine;

namespace Yarn.Unity
{
    public abstract class DialogueUIBehaviour : MonoBehaviour
    {
        public virtual IEnumerator DialogueStarted() { yield break; }

        public abstract IEnumerator RunLine(Line line);

        public abstract IEnumerator RunOptions(Options optionsCollection, OptionChooser optionChooser);

        public abstract IEnumerator RunCommand(Command command);

        /// <summary>nextNode is the node jumped to, or null when the node ended without a jump.</summary>
        public virtual IEnumerator NodeComplete(string nextNode) { yield break; }

        public virtual IEnumerator DialogueComplete() { yield break; }
    }
}
