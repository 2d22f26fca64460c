/*
 * Serializable character record holding a name, an animal kind, voice clips and side sprites; the
 * constructor leaves vo null but gives side an empty list.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class Individuals
{
    public string name;
    public Animals nature;

    public bool uniqueCharacter;

    public List<AudioClip> vo;
    public List<Sprite> side;

    public Individuals(string na)
    {
        name = na;
        nature = Animals.none;
        uniqueCharacter = false;
        side = new List<Sprite>();
    }
};
