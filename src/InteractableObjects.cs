/*
 * Serializable object record whose name is what spots are matched against.
 */
using UnityEngine;

[System.Serializable]
public class InteractableObjects
{
    public string name;
}
