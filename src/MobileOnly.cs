/*
 * Destroys its GameObject unless running on a mobile platform or WebGL.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class MobileOnly : MonoBehaviour
{
    void Awake()
    {
        if (!Application.isMobilePlatform && Application.platform != RuntimePlatform.WebGLPlayer)
            Destroy(gameObject);
    }

}
