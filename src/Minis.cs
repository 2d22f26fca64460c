/*
 * Links an animal type to its special and regular sprite lists.
 */
using System.Collections.Generic;
using UnityEngine;


[System.Serializable]
public class Minis {
    public Animals animal;
    public List<SOSprite> specialSprites;
    public List<SOSprite> sprites;
}
