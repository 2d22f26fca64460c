/*
 * Shows the line image joining two battle spots. It is fully opaque while either spot is in the
 * Human state and fully transparent otherwise. Start hides it at first, and Update then sets the
 * alpha again every frame.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SpiderConnectionStateChecl : MonoBehaviour
{
    [SerializeField] private SpiderBattleSpot _firstSpot;
    [SerializeField] private SpiderBattleSpot _secondSpot;

    private Image _connectionImage;

    private IEnumerator _fadeRoutine;

    void Start()
    {
        _connectionImage = GetComponent<Image>();
        var col = _connectionImage.color;
        col.a = 0;
        _connectionImage.color = col;
    }

    void Update()
    {
        // Both values of StrategyState give the same result, so the image depends only on the two
        // spots' states.
        if (SpiderwebBattleBackground.Instance.StrategyState)
        {
            if (_firstSpot.SpotState == SpiderBattleSpotState.Human || _secondSpot.SpotState == SpiderBattleSpotState.Human)
            {
            
                // Completing tweens first stops any running fade from overriding the alpha set
                // here.
                _connectionImage.DOComplete();
                var col = _connectionImage.color;
                col.a = 1;
                _connectionImage.color = col;
                return;
            }
        }
        

        if (SpiderwebBattleBackground.Instance.StrategyState)
        {
            _connectionImage.DOComplete();
            var col = _connectionImage.color;
            col.a = 0;
            _connectionImage.color = col;
            return;
        }


        if (!SpiderwebBattleBackground.Instance.StrategyState)
        {
            if (_firstSpot.SpotState == SpiderBattleSpotState.Human || _secondSpot.SpotState == SpiderBattleSpotState.Human)
            {
           
                _connectionImage.DOComplete();
                var col = _connectionImage.color;
                col.a = 1;
                _connectionImage.color = col;
                return;
            }
        }

        if (!SpiderwebBattleBackground.Instance.StrategyState)
        {
            
      
        // Reached only outside strategy mode when neither spot is Human, so the line is hidden.
        _connectionImage.DOComplete();
        var col = _connectionImage.color;
        col.a = 0;
        _connectionImage.color = col;
        }
        
    }
}
