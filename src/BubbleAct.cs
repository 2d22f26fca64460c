/*
 * Shows one variable's consequence under a magnifier. ShowBubble activates the bubble, picks
 * season sprites from the value named by this object's name, with no background for animals, and
 * starts a bobbing arrow. While shown, Update grows a line toward a height that rises as the
 * magnifier nears. The magnifier's OnHideConsequence triggers HideBubble, which unsubscribes,
 * shrinks the line, then deactivates the object.
 */
using DG.Tweening;
using UnityEngine.UI;
using UnityEngine;

public class BubbleAct : MonoBehaviour {

	public Sprite[] healthSprite;
	public RectTransform lineTrans;
	Image line;
	public Image lollipop, portrait, background;
	public RectTransform arrowTrans;
	Image arrow;
	public RectTransform bubble;
	float refSize;
	int xsize = 24;
	Vector2 targSize;
	MagnifierAct scMa;
	RectTransform trMa;
	bool isAnimal;

	public SOSeasonSet valueSprites;
	public SOSeasonSet backgroundSprites;
	float arrowPos;

	public Sprite greenArrow, redArrow;
	Tweener tweener;
	bool isBubbling;
	void Awake () {
		line = lineTrans.GetComponent<Image>();
		bubble = GetComponent<RectTransform>();
		arrow = arrowTrans.GetComponent<Image>();
		// Half the line's authored height, clamped to 8..50: 60 gives 30, 200 gives 50; the line
		// then starts at zero height.
		refSize = Mathf.Clamp(lineTrans.sizeDelta.y * 0.5f, 8, 50f);
		lineTrans.sizeDelta = new Vector2(xsize, 0);
		// The bubble stays hidden until ShowBubble activates it.
		gameObject.SetActive(false);
		arrowPos = arrowTrans.anchoredPosition.y;
		
	}

	public void ShowBubble(float change, MagnifierAct scMagnify) {
		gameObject.SetActive(true);
		background.enabled = true;
		scMa = scMagnify;
		trMa = scMagnify.GetComponent<RectTransform>();
		scMagnify.OnHideConsequence += HideBubble;
		//Check animal or not
		isAnimal = ControllerAct.diff.individuals.Find(it => it.name == name) != null;
		float result = VariableAct.diff.GetValue(name).AsNumber;
		if (isAnimal) background.enabled = false;
		else {
			Sprite[] sprites = new Sprite[0];
			Season season = ControllerAct.diff.CurrentSeason;
			switch (season) {
				case Season.Autumn:
				sprites = valueSprites.AutumnSprite;
				break;

				case Season.Spring:
				sprites = valueSprites.SpringSprite;
				break;

				case Season.Summer:
				sprites = valueSprites.SummerSprite;
				break;

				case Season.Winter:
				sprites = valueSprites.WinterSprite;
				break;
			}

			// Index 0 is never chosen here; a value of 3.6 rounds to 4, and anything below 1 uses
			// 1.
			int spriteNummer = Mathf.Clamp(Mathf.RoundToInt(result), 1, sprites.Length-1);
			portrait.sprite = sprites[spriteNummer];


			if (backgroundSprites != null) {
				
				switch (season) {
					case Season.Autumn:
					sprites = backgroundSprites.AutumnSprite;
					break;

					case Season.Spring:
					sprites = backgroundSprites.SpringSprite;
					break;

					case Season.Summer:
					sprites = backgroundSprites.SummerSprite;
					break;

					case Season.Winter:
					sprites = backgroundSprites.WinterSprite;
					break;
				}						
				background.sprite = sprites[0];
			} else {
				background.enabled = false;
			}
		}
		
		if (tweener != null) tweener.Kill();
		isBubbling = true;
		arrowTrans.DOKill();
		// A change of zero counts as a drop and gets the red arrow; the arrow moves 6 units over
		// one second and repeats indefinitely.
		if (change > 0) {
			arrow.sprite = greenArrow;
			arrowTrans.anchoredPosition = new Vector2(0, arrowPos - 3);
			arrowTrans.DOAnchorPosY(arrowPos + 3, 1f).SetEase(Ease.OutSine).SetLoops(-1);

		} else {
			arrow.sprite = redArrow;
			arrowTrans.anchoredPosition = new Vector2(0, arrowPos + 3);
			arrowTrans.DOAnchorPosY(arrowPos - 3, 1f).SetEase(Ease.OutSine).SetLoops(-1);

		}
	}


	void Update () {
		if (!isBubbling) return;
		Vector2 magnifierPos = trMa.anchoredPosition;
		float xMagnifierPull = Mathf.Abs(magnifierPos.x - bubble.anchoredPosition.x);
		// Vertical distance is measured from the bubble's y minus the current line height tpos.
		float yMagnifierPull = Mathf.Abs(magnifierPos.y - (bubble.anchoredPosition.y - tpos));
		// yPull is 1 within 5 units and falls off beyond, e.g. 11 units gives 0.5; xPull stays 1
		// up to 99 units.
		float yPull = Mathf.Clamp(6f/(1f + yMagnifierPull), 0f, 1f);
		float xPull = Mathf.Clamp(100f / (1f + xMagnifierPull), 0f, 1f);
		// Target height is refSize plus up to 50 from proximity plus a ±4 sine wobble, clamped
		// 0..120; refSize 30 with the magnifier right over it gives about 80.
		tpos = Mathf.Lerp(tpos, Mathf.Clamp(refSize + 50f * yPull * xPull + Mathf.Sin(Time.realtimeSinceStartup * 2f + refSize * 0.2f) * 4f, 0f, 120f), Time.deltaTime);

		// The line's height follows tpos three times faster than tpos follows its target.
		lineTrans.sizeDelta = Vector2.Lerp(lineTrans.sizeDelta, new Vector2(xsize, tpos), Time.deltaTime * 3);
	}
	/// <summary>
	/// Smoothed line height carried between frames, starting at 0.
	/// </summary>
	float tpos = 0f;
	void HideBubble() {
		scMa.OnHideConsequence -= HideBubble;
		if (tweener != null) tweener.Kill();
		// Deactivation waits until the 0.3 s shrink completes.
		tweener = lineTrans.DOSizeDelta(new Vector2(xsize, 0), 0.3f).OnComplete(()=>{
			gameObject.SetActive(false);
		});
	}
}
