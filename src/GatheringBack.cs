/*
 * Prepares the gathering background on enable unless its orientation parent is inactive: it
 * unlists animal spots, sets the master and runs setup. On disable it can return every active
 * switch spot to its original state.
 */
using UnityEngine;

public class GatheringBack : BackgroundAct {
  [SerializeField]
  private bool _resetCanvas;

  private void OnEnable() {
    if (_orientationParent != null && !_orientationParent.activeSelf) {
      return;
    }

    ResetCanvas();
    scMagnifier.SetUnactive(true);
    SetMaster();
    BackgroundSetup();
  }


  /// <summary>
  /// Only removes animal spots from allSpots and activeSpots; the spot objects themselves are kept.
  /// </summary>
  private void ResetCanvas() {
    ControllerAct.diff.SetControl(this);
    slaveTrans = slave.transform;

    var spots = GetComponentsInChildren<SpotAct>();
    if (spots.Length > 0) {
      for (int i = 0; i < spots.Length; i++) {

        if (IsAnimal(spots[i].variable)) {
          if (allSpots.Contains(spots[i])) {
            allSpots.Remove(spots[i]);
          }
          if (activeSpots.Contains(spots[i])) {
            activeSpots.Remove(spots[i]);
          }
        }
      }
    }
  }

  void OnDisable () {
    if (_resetCanvas) {
      var allSpotsArray = GetComponentsInChildren<SwitchSpot> ();
      if (allSpotsArray.Length > 0) {
        foreach (var item in allSpotsArray) {
          item.ReturnToOriginalState ();
        }
      }
    }
  }
}
