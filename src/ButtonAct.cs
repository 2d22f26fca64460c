/*
 * Holds a Button and a virtual PushButton that does nothing unless overridden.
 */
using UnityEngine;
using UnityEngine.UI;

public class ButtonAct : MonoBehaviour {

	public Button button;

	public virtual void PushButton () {

	}
}
