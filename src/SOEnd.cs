/*
 * Asset describing an ending: two node names, a key, title and lead-in text, two images, and two
 * Inspector-hidden flags that start false.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Scriptable/Gameover")]
public class SOEnd : ScriptableObject
{
    public string node;
    public string alternatenode;
    public string lockey;
    public string title;
    public string preExplanation;
    public Sprite deathImg;
    public Sprite deathImgPortrait;

    [HideInInspector]
    public bool playthroughAchieved = false;
    [HideInInspector]
    public bool gameAchieved = false;
}
