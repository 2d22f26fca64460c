/*
 * Cycles a background through a sprite list by cross-fading two stacked images with DOTween.
 * Enabling makes the second image opaque and the first transparent, then starts a coroutine that
 * alternates which image gets the next sprite and fades it in while the other fades out.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class BackgroundChange : MonoBehaviour
{
    [SerializeField] Image _firstImage;
    [SerializeField] Image _secondImage;
    [SerializeField] Sprite[] _sprites;
    [SerializeField] float _timeShown;
    [SerializeField] float _fadeTime;

    void OnEnable()
    {
        _secondImage.color = new Color(_secondImage.color.r, _secondImage.color.g, _secondImage.color.b, 1f);
        _firstImage.color = new Color(_firstImage.color.r, _firstImage.color.g, _firstImage.color.b, 0f);
        // A component enabled again keeps its routine running: it is stopped, so only one swaps.
        StopAllCoroutines();
        StartCoroutine(ChangeRoutine());
    }
    IEnumerator ChangeRoutine()
    {
        // Marks which image receives the next sprite; it starts true because the second image is
        // the visible one after OnEnable.
        bool firstImage=true;
        // With no sprites there is nothing to swap, and the loop below would never wait.
        if (_sprites.Length == 0) yield break;

        while (true)
        {
            // After the last sprite the endless while restarts this loop at index 0, so the
            // sprites repeat in order.
            for(int i=0; i< _sprites.Length; i++)
            {

                yield return new WaitForSeconds(_timeShown);              
                if(firstImage){
                    _firstImage.sprite = _sprites[i];
                    _secondImage.DOFade(0f, _fadeTime);
                    _firstImage.DOFade(1f, _fadeTime);
                    firstImage=false;
                                }
                else{
                    _secondImage.sprite = _sprites[i];
                    _firstImage.DOFade(0f, _fadeTime);
                    _secondImage.DOFade(1f, _fadeTime);
                    firstImage=true;
                }
                // Waiting out the fade lets both tweens finish before the next display period
                // begins.
                yield return new WaitForSeconds(_fadeTime);

            }
        }

    }
}
