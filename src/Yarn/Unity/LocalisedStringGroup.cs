/*
 * Serializable pairing of a SystemLanguage value with an array of TextAssets.
 */
using UnityEngine;

using System;

namespace Yarn.Unity {
    [Serializable]
    public class LocalisedStringGroup {
        public SystemLanguage language;
        public TextAsset[] stringFiles;
    }
}
