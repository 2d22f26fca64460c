/*
 * Hides the attached Image at start, then, on request, triggers a screen capture, waits briefly,
 * shows the captured sprite fully opaque and fades it out over one second.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System.Collections;

public class CanvasCrossFadeTransition : MonoBehaviour
{

    private Image _image;

    void Awake()
    {
        _image = GetComponent<Image>();
        Color myC = _image.color;
        myC.a = 0.0f;
        _image.color = myC;
    }


    public void CrossFadeTransition()
    {
        _image.preserveAspect = true;
        StartCoroutine(CrossFadeRoutine());
    }

    IEnumerator CrossFadeRoutine() {
        // The 0.1 s wait gives the capture time to finish before ScreenSprite is read.
        CameraRenderTexture.Instance.TakeScreenshot();
        
        yield return new WaitForSeconds(0.1f);
        _image.sprite = CameraRenderTexture.ScreenSprite;

        Color myC = _image.color;
        myC.a = 1.0f;
        _image.color = myC;
        _image.DOFade(0.0f, 1.0f);
    }
}
