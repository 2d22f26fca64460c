using System;
using UnityEngine;

/// <summary>
/// Shared event asset: listeners subscribe to OnUpdate, Invoke raises it.
/// </summary>
[CreateAssetMenu(menuName = "Scriptable/Event")]
public class SOEvent : ScriptableObject
{
    public event Action OnUpdate;

    public void Invoke()
    {
        OnUpdate?.Invoke();
    }
}
