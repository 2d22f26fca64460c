/*
 * Drives a full-screen Image between transparent and opaque. The fade time comes from a serialized
 * SOFloat. One call fades out and back, and another snaps opaque and then fades back in.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System.Collections;

public class CanvasFade : MonoBehaviour
{
    [SerializeField]
    private SOFloat _fadeTime;
    private Image _fadeImage;

    void Awake()
    {
        _fadeImage = GetComponent<Image>();
        // The null check only guards Awake; the fade coroutines assume the Image exists.
        if(_fadeImage != null) {
            Color myC = _fadeImage.color;
            myC.a = 0.0f;
            _fadeImage.color = myC;
        }    
    }

    public void FadeTransition()
    {
        StartCoroutine(Fade());
    }

    /// <summary>
    /// Total length is twice the fade time, e.g. 0.5 gives 0.5 s to opaque then 0.5 s back.
    /// </summary>
    IEnumerator Fade() {
        _fadeImage.DOFade(1.0f, _fadeTime.value);
        yield return new WaitForSeconds(_fadeTime.value);
        _fadeImage.DOFade(0.0f, _fadeTime.value);
    }

    public void FadeInTransition() {
        StartCoroutine(FadeIn());
    }

    /// <summary>
    /// After a 0.7 s delay the image snaps fully opaque, then fades to transparent over the fade
    /// time.
    /// </summary>
    IEnumerator FadeIn() {
        yield return new WaitForSeconds(0.7f);
        Color myC = _fadeImage.color;
        myC.a = 1.0f;
        _fadeImage.color = myC;

        _fadeImage.DOFade(0.0f, _fadeTime.value);
    }
}
