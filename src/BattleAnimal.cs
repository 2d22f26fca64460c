/*
 * On Start, sets this object's Image to the spec's healthy sprite and copies the spec's animal
 * name into Name.
 */
using UnityEngine;
using UnityEngine.UI;

public class BattleAnimal : MonoBehaviour {
  [SerializeField] private SOBattleAnimals _animalSpec;
  private Image _animalImg;
  public BattleSpot SpotID;
  public string Name;
  public bool ShieldAbility;



  // Start is called before the first frame update
  public void Start() {
    _animalImg = GetComponent<Image>();
    _animalImg.sprite = _animalSpec.HealthySprite;
    Name = _animalSpec.AnimalName;
  }
}
