/*
 * Builds the farm background. On setup it applies the current season to scenery and particles,
 * turns hidden template children into spawn areas, and spawns one mini character per area on both
 * the master canvas and its slave copy. Sprites are picked per area so that repeats are avoided
 * until a type's regular sprites run out. Non-animal spots are then paired master to slave by
 * child order and registered. Reset, enable and disable destroy the spawned animal spots, so spots
 * do not pile up across rebuilds.
 */
using System.Collections.Generic;
using UnityEngine;
using Yarn;

/// <summary>
/// Serializable spawn region holding a template's name, its anchored position, and its x scale,
/// which serves as the spawn radius.
/// </summary>
[System.Serializable]
public class Area {
  public string name;
  public Vector2 position;
  public float size;

  public Area(string na, Vector2 po, float si) {
    name = na;
    position = po;
    size = si;
  }
}
public class FarmBack : BackgroundAct {
  [SerializeField]
  private string _nonInteractableHook = "_n";
  [SerializeField]
  private Transform _spawnParent;
  [SerializeField]
  private Transform _slaveSpawnParent;
  [SerializeField]
  private ObjectSeasonController[] _seasonObjects;
  [SerializeField]
  private ParticlesSeasonSet _particlesSeasonSet;
  [SerializeField]
  private SOEvent _seasonUpdateEvent;


  public GameObject miniCharacterPrefab;

  public List<Minis> minis;

  [Header("FarmSpots")]
  public Transform defaultSpotsParent;
  public List<Area> areas;

  //Cache of spots on slave, to deactivate
  private List<GameObject> _slaveSpots = new List<GameObject>();

  //Cache of sprites
  private List<SOSprite> _existingSprites = new List<SOSprite>();

  /// <summary>
  /// Skips setup while the orientation parent exists but is inactive; otherwise the whole
  /// background is rebuilt on each enable.
  /// </summary>
  private void OnEnable() {
    if (_orientationParent != null && !_orientationParent.activeSelf) {
      return;
    }
    scMagnifier.SetUnactive(true);
    ResetBackground();
  }

  protected override void BackgroundSetup() {
    ControllerAct.diff.SetControl(this);
    base.BackgroundSetup();

    slaveTrans = slave.transform;
    _existingSprites.Clear();

    // Areas are rebuilt from scratch on each setup; a season outside the four branches leaves the
    // list empty, so no actors spawn.
    areas = new List<Area>();

    Season season = ControllerAct.diff.CurrentSeason;
    if (season == Season.Summer) {
      foreach (ObjectSeasonController o in _seasonObjects) {
        o.SummerSet();
      }
      if (_particlesSeasonSet != null) {
        _particlesSeasonSet.SetSummer();
      }
      DefaultSpotSet();

    }  else if (season == Season.Spring) {
      foreach (ObjectSeasonController o in _seasonObjects) {
        o.SpringSet();
      }
      if (_particlesSeasonSet != null) {
        _particlesSeasonSet.SetSpring();
      }
      DefaultSpotSet();
    }  else if (season == Season.Autumn) {
      foreach (ObjectSeasonController o in _seasonObjects) {
        o.AutumnSet();
      }
      if (_particlesSeasonSet != null) {
        _particlesSeasonSet.SetAutumn();
      }
      DefaultSpotSet();
    } else if (season == Season.Winter) {
      foreach (ObjectSeasonController o in _seasonObjects) {
        o.WinterSet();
      }
      if (_particlesSeasonSet != null) {
        _particlesSeasonSet.SetWinter();
      }
      DefaultSpotSet();

    }

    // Spawns one actor per area; the season objects and areas must already be in place.
    foreach (Area a in areas) {
      AddActor(a);
    }

    if (_seasonUpdateEvent) {
      _seasonUpdateEvent.Invoke();
    }

    // Master and slave spots are matched by index, so both hierarchies must list their SpotAct
    // children in the same order. Names are cut at the first underscore before the animal check,
    // e.g. "well_2" is checked as "well", and SetMaster links only pairs whose full names are
    // equal.
    var masters = GetComponentsInChildren<SpotAct>();
    var slaves = slave.GetComponentsInChildren<SpotAct>();
    for (int i = 0; i < masters.Length; i++) {
      var m = masters[i];
      var s = slaves[i];
      var name = m.name;
      if (name.Contains("_")) {
        name = name.Split('_')[0];

      }
      if (!IsAnimal(name)) {
        if (!allSpots.Contains(m)) {
          allSpots.Add(m);
          if (m.name.Equals(s.name)) {
            m.SetMaster(s);
          }
        }
      }

    }
  }


  void DefaultSpotSet() {
    // The template parent is switched on only while its children are read and is hidden again
    // afterwards, so the templates themselves never show.
    defaultSpotsParent.gameObject.SetActive(true);
    foreach (Transform child in defaultSpotsParent) {
      var val = VariableAct.diff.GetValue(child.name);
      if (val != null && val.AsNumber > -1) {
        areas.Add(new Area(child.name, child.GetComponent<RectTransform>().anchoredPosition, child.localScale.x));
      } else {
        areas.Add(new Area(child.name, child.GetComponent<RectTransform>().anchoredPosition, child.localScale.x));
      }
    }
    defaultSpotsParent.gameObject.SetActive(false);
  }

  private void AddActor(Area area) {
    // Offsets the area centre along a random direction (Vector3.left rotated about the z axis by
    // Util.Rand(0, 360) degrees) by Util.Rand(0, area.size), placing the spawn within a circle
    // around the template.
    var pos = area.position + (Vector2)(Quaternion.AngleAxis(Util.Rand(0, 360), Vector3.forward) * Vector3.left) * Util.Rand(0, area.size);

    var isSpecial = false;
    Animals charAnimal = Animals.none;
    var charName = "";
    string areaName = InteractableStringCheck(area.name);
    // Looks up the individual named like the area, with the marker stripped; when one is found,
    // its name, uniqueness and animal nature drive the sprite choice.
    foreach (var item in ControllerAct.diff.individuals) {
      if (item.name == areaName) {
        charName = item.name;
        isSpecial = item.uniqueCharacter;
        charAnimal = item.nature;
        break;
      }
    }

    // Unique characters pick their Minis entry by their nature; all others pick it by matching the
    // animal enum name to the area name.
    var min = isSpecial ? minis.Find(it => it.animal.ToString() == charAnimal.ToString()) : minis.Find(it => it.animal.ToString() == areaName);
    Sprite spriteToUse = null;
    List<SOSprite> sel = new List<SOSprite>();
    SOSprite selected = null;
    // With no Minis match, no sprite is picked, and both copies are created with a null sprite and
    // no spriteScriptable.
    if (min != null) {
      // Unique characters use only the special sprites named after them; others skip sprites
      // already handed out during this setup.
      if (isSpecial) {
        foreach (var item in min.specialSprites) {
          if (charName == item.name) {
            sel.Add(item);
          }
        }
      } else {
        foreach (var item in min.sprites) {
          if (!_existingSprites.Contains(item)) {
            sel.Add(item);
          }
        }
      }
      // set all if no non-existing sprites
      if (sel.Count == 0) {
        foreach (var item in min.sprites) {
          sel.Add(item);
        }
      }

      // Each pick is recorded so that later areas of the same type get a different sprite while
      // unused ones remain; the displayed sprite is the first injured one.
      selected = sel[Util.RandInt(0, sel.Count)];
      // sprite set
      _existingSprites.Add(selected);
      spriteToUse = selected.injuredSprites[0];

    }
    sel.Clear();

    // The master and slave copies get the same position, name and sprite, and the slave is cached
    // for later cleanup.
    var spot = InstantiateMini(_spawnParent, pos, area.name, spriteToUse);
    var slave = InstantiateMini(_slaveSpawnParent, pos, area.name, spriteToUse);
    _slaveSpots.Add(slave.gameObject);
    if (selected != null) {
      spot.spriteScriptable = selected;
      slave.spriteScriptable = selected;
    }
    AddSpot(spot, slave);
  }

  /// <summary>
  /// Clones the prefab under the parent and names it without the marker, but passes the full area
  /// name to Init so the hook check can still turn off interaction.
  /// </summary>
  private SpotAct InstantiateMini(Transform parent, Vector2 position, string name, Sprite sprite) {
    string n = InteractableStringCheck(name);
    var item = Instantiate(miniCharacterPrefab, parent);
    item.name = n;
    var spot = item.GetComponent<SpotAct>();
    spot.Init(name, position, sprite);

    if (name.Contains(_nonInteractableHook)) {
      spot.isInteractable = false;
    }

    return spot;
  }

  public override void ActivateSpot(
    Individuals individual,
    int id,
    Highlight high,
    SOAudioOption option = null,
    bool hashalo = false) {

    base.ActivateSpot(individual, id, high, option, hashalo);
    foreach (var item in activeSpots) {
      if (item != null) {
        var pos = item.GetComponent<RectTransform>().anchoredPosition;
        foreach (Transform child in defaultSpotsParent) {
          if (item.individual == null) return;
          if (child.name == item.variable || child.name == item.individual.name) {
            var childScale = child.localScale;
            break;
          }
        }

      }
    }
  }

  private void ResetCanvas() {
    ControllerAct.diff.SetControl(this);
    slaveTrans = slave.transform;
    CleanUpCanvas();
  }

  public override void ResetBackground() {
    // Order matters here: old animal spots are destroyed before setup spawns new ones, and only
    // then does the base reset run.
    ResetCanvas();
    BackgroundSetup();
    base.ResetBackground();
  }

  private string InteractableStringCheck(string s) {
    string s2 = "";
    if (s.Contains(_nonInteractableHook)) {
      s2 = s.Split('_')[0];
    } else {
      s2 = s;
    }
    return s2;
  }

  /// <summary>
  /// Includes inactive spots. Each animal spot is dropped from both lists and destroyed along with
  /// the slave spot at the same index, which assumes both canvases hold their spots in matching
  /// order.
  /// </summary>
  private void CleanUpCanvas() {
    SpotAct[] allSpotsArray = GetComponentsInChildren<SpotAct>(true);
    SpotAct[] slaveSpotsArray = slave.GetComponentsInChildren<SpotAct>(true);

    if (allSpotsArray.Length > 0) {
      for (int i = 0; i < allSpotsArray.Length; i++) {
        if (IsAnimal(allSpotsArray[i].variable)) {
          if (allSpots.Contains(allSpotsArray[i])) {
            allSpots.Remove(allSpotsArray[i]);
          }
          if (activeSpots.Contains(allSpotsArray[i])) {
            activeSpots.Remove(allSpotsArray[i]);
          }
          if (_slaveSpots.Contains(slaveSpotsArray[i].gameObject)) {
            _slaveSpots.Remove(slaveSpotsArray[i].gameObject);
          }
          Destroy(allSpotsArray[i].gameObject);
          Destroy(slaveSpotsArray[i].gameObject);
        }
      }
    }
  }

  /// <summary>
  /// Destroys the spawned animals on disable, but only when a slave canvas is assigned.
  /// </summary>
  private void OnDisable() {
    if (slave != null) {
      CleanUpCanvas();
    }
  }
}
