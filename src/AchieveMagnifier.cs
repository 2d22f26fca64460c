/*
 * Shows an explanation panel that trails the mouse, scales in and slides its text into view.
 * OnEnable resets scale to zero and the text below view, then hooks HideGlass to page switches and
 * UnLoad to the menu hiding. ShowGlass and HideGlass each kill both running tweens before starting
 * new ones, so only one scale and one text animation play at a time. Update eases the panel toward
 * the mouse only while isEnabled is set.
 */
using UnityEngine;
using DG.Tweening;
using TMPro;

public class AchieveMagnifier : MonoBehaviour {

	public static AchieveMagnifier diff;
	public TMP_Text text;
	RectTransform textTrans;
	RectTransform myTrans;
	Tweener sizeTween;
	Sequence textTween;
	bool isShowed;
	string aid;
	public bool isEnabled;

	void OnDisable() {
		isEnabled = false;
		transform.parent.GetComponent<AchievementBook>().OnSwitchPage -= HideGlass;
		HideGlass();
	}

	void OnEnable() {
		
		diff = this;
		if (sizeTween != null) sizeTween.Kill();
		if (textTween != null)textTween.Kill();
		myTrans = GetComponent<RectTransform>();
		textTrans = text.GetComponent<RectTransform>();
		myTrans.localScale = new Vector3(0, 0, 1);
		textTrans.anchoredPosition = new Vector2(0, -250);
		text.text = "";
		isEnabled = true;
		// Subscribed on every enable; UnLoad removes the menu handler, OnDisable the page-switch
		// handler.
		transform.parent.GetComponent<Menu>().OnHideMenu += UnLoad;
		transform.parent.GetComponent<AchievementBook>().OnSwitchPage += HideGlass;
	}

	void UnLoad() {
		transform.parent.GetComponent<Menu>().OnHideMenu -= UnLoad;
		HideGlass();
	}
	public void ShowGlass(string explanation,string id) {

		// Hovering the same id again while shown returns early, so the sound and animation do not
		// restart.
		if (aid == id && isShowed) {
			return;
		}

		// An empty explanation changes nothing, so any panel already shown stays up.
		if  (string.IsNullOrEmpty(explanation)) { 
			return;
		}
		aid = id;
		if (sizeTween != null) sizeTween.Kill();
		if (textTween != null) textTween.Kill();
		isShowed = true;
		AudioController.Instance.PlaySound("hover");
		sizeTween = myTrans.DOScale(new Vector3(0.5f, 0.5f, 1), 0.3f).SetEase(Ease.OutSine);
		textTween = DOTween.Sequence();
		// The text first drops to -250 and the new string is swapped in while hidden, so old and
		// new text never show together.
		textTween.Append(textTrans.DOAnchorPosY(-250, 0.1f).SetEase(Ease.InSine)).AppendCallback(() => {
			text.text = explanation;
		}).Append(textTrans.DOAnchorPosY(0, 0.3f).SetEase(Ease.OutSine));
		textTween.Play();

	}

	public void HideGlass() {
		if (sizeTween != null) sizeTween.Kill();
		if (textTween != null) textTween.Kill();
		isShowed = false;
		sizeTween = myTrans.DOScale(new Vector3(0, 0, 1), 0.2f).SetEase(Ease.InBack);
		textTween = DOTween.Sequence();
		textTween.Append(textTrans.DOAnchorPosY(-250, 0.2f));
		textTween.Play();
		
	}

	void Update() {
		if (!isEnabled) return;
        Vector3 destination = Camera.main.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, 0));
        // The blend factor is Time.deltaTime times 10, so at 60 fps about a sixth of the remaining
        // distance is covered each frame; assigning the Vector2 result sets z to 0.
        myTrans.position = Vector2.Lerp(myTrans.position, destination, Time.deltaTime * 10);
	}
}
