/*
 * Asset holding seven string arrays, one per numbered law, each under its own Inspector header.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Scriptable/Laws")]
public class SOLaws : ScriptableObject
{
    [Header("Law 1:")]
    public string[] law1;
    [Header("Law 2:")]
    public string[] law2;
    [Header("Law 3:")]
    public string[] law3;
    [Header("Law 4:")]
    public string[] law4;
    [Header("Law 5:")]
    public string[] law5;
    [Header("Law 6:")]
    public string[] law6;
    [Header("Law 7:")]
    public string[] law7;
}
