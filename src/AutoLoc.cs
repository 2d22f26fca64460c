/*
 * Sets a TMP_Text, or else a UI Text, on this object to Util.GetLoc of the object's name on Awake.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;
public class AutoLoc : MonoBehaviour {
	public bool upperclass;
	public bool lowerclass;

	TMP_Text tmpText;
	void Awake () {
		tmpText = GetComponent<TMP_Text>();
		if (tmpText == null) {
			Text t = GetComponent<Text>();
			if (t == null) return;
			// If both flags are set, upperclass wins.
			t.text = upperclass ? Util.GetLoc(name).ToUpper() : lowerclass? Util.GetLoc(name).ToLowerInvariant(): Util.GetLoc(name);
			return;
		}
		tmpText.text = upperclass ? Util.GetLoc(name).ToUpper() : lowerclass ? Util.GetLoc(name).ToLowerInvariant() : Util.GetLoc(name);
	}
}
