using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

/// <summary>
/// Swaps the image to a second sprite now and then, as an idle animation.
/// </summary>
public class AlternAnimation : MonoBehaviour {
	public Sprite alternateSprite;
	Sprite defaultSprite;
	Image img;
	// Use this for initialization
	void OnEnable () {
		img = GetComponent<Image>();
		// Captured on each enable, so whatever sprite is showing then becomes the one restored.
		defaultSprite = img.sprite;
		// With no alternate sprite the coroutine never starts and the image stays as it is.
		if (alternateSprite == null) {
			return;
		}
		StartCoroutine("AlternateAnim");
	}

	void OnDisable() {
		StopCoroutine("AlternateAnim");
		// The real sprite goes back, so the next enable does not capture the alternate one.
		img.sprite = defaultSprite;
	}

	public IEnumerator AlternateAnim () {
		while (true) {
			yield return new WaitForSeconds(Util.Rand(8f, 16f));
			img.sprite = alternateSprite;
			yield return new WaitForSeconds(Util.Rand(2f, 6f));
			img.sprite = defaultSprite;
		}
	}
}
