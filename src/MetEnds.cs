/*
 * Holds a serializable list of names; the second constructor fills a new list with the names of a
 * MetAchievement.
 */
using System.Collections.Generic;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

[System.Serializable]
public class MetEnds
{
    public List<string> name;

    public MetEnds() {
        this.name = new List<string>();
    }

    public MetEnds(MetAchievement list){
        this.name = new List<string>(list.name);
    }
}
