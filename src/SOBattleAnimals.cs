/*
 * Asset giving an animal a name, three health-state sprites, three injured variants of those
 * sprites and an integer array of damage values.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Scriptable/BattleAnimal")]
public class SOBattleAnimals : ScriptableObject
{
    public string AnimalName;

    public Sprite HealthySprite;
    public Sprite InjuredSprite;
    public Sprite CritialHealthSprite;

    public Sprite HealthyInjuredSprite;
    public Sprite InjuredInjuredSprite;
    public Sprite CriticalInjuredSprite;

    public int[] RowAnimalDamage;
}
