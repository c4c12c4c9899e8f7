/*
 * Holds one island's scene setup as inspector-set fields: owner, buildings, shields, unlock and
 * completion flags, and display objects. Most members simply expose those fields. The rest loop
 * over the building list to build parallel lists of building numbers and built flags, toggle every
 * building's target button, or find buildings. Islands tagged AttackIsland hide themselves when
 * they start.
 */
using System;
using System.Collections.Generic;

using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;

public class Island : MonoBehaviour {

  [SerializeField]
  private string ownerId;
  [SerializeField]
  private List<BuildingBase> buildings;
  [SerializeField]
  private List<Image> buttonPositionGraphics;
  [SerializeField]
  private int shields;
  [SerializeField]
  private int islandNumber;
  [SerializeField]
  private bool isUnlocked;
  [SerializeField]
  private bool isCompleted;
  [SerializeField]
  private SkeletonGraphic islandSpine;
  [SerializeField]
  private Vector3 starPosition;
  [SerializeField]
  private GameObject shieldGO;
  [SerializeField]
  private GameObject islandCeiling;
  [SerializeField]
  private GameObject islandFloor;

  #region Properties

  public string OwnerId
  {
      get { return ownerId; }
      set { ownerId = value; }
  }

  public List<BuildingBase> BuildingBases
  {
      get { return buildings; }
      set { buildings = value; }
  }

  public List<Image> ButtonPositionGraphics
  {
      get { return buttonPositionGraphics; }
      set { buttonPositionGraphics = value; }
  }

  public int Shields
  {
      get { return shields; }
      set { shields = value; }
  }

  public int IslandNumber
  {
      get { return islandNumber; }
      set { islandNumber = value; }
  }

  public bool IsUnlocked {
      get { return isUnlocked; }
      set { isUnlocked = value; }
  }

  public bool IsCompleted {
      get { return isCompleted; }
      set { isCompleted = value; }
  }

  public SkeletonGraphic IslandSpine {
      get { return islandSpine; }
      set { islandSpine = value; }
  }

  public Vector3 StartPostion {
      get { return starPosition; }
      set { starPosition = value; }
  }

  public GameObject ShieldGO {
      get { return shieldGO; }
      set { shieldGO = value; }
  }

  public GameObject IslandCeiling {
      get { return islandCeiling; }
      set { islandCeiling = value; }
  }

  public GameObject IslandFloor {
    get { return islandFloor; }
    set { islandFloor = value; }
  }

  /// <summary>
  /// A new list is built on every read in the same order as BuildingBases, so index i here matches
  /// building i.
  /// </summary>
  public List<int> buildingsCurrentNumbers {
    get {
      var listOfCurrent = new List<int>();
      for (int i = 0; i < buildings.Count; i++) {
        listOfCurrent.Add(buildings[i].CurrentActiveBuildingNumber);
      }
      return listOfCurrent;
    }
  }

  #endregion

  void Awake() {
  }

  /// <summary>
  /// This follows the same pattern, giving a fresh list of IsBuilt flags in building order.
  /// </summary>
  public List<bool> builtBuildings {
    get {
      var listOfBuilt = new List<bool>();
      for (int i = 0; i < buildings.Count; i++) {
        listOfBuilt.Add(buildings[i].IsBuilt);
      }
      return listOfBuilt;
    }
  }

  public void EnableActionButtons() {
    for (int i = 0; i < buildings.Count; i++) {
      buildings[i].EnableTargetButton();
    }
  }

  public void DisableActionButtons() {
    for (int i = 0; i < buildings.Count; i++) {
      buildings[i].DisableTargetButton();
    }
  }

  /// <summary>
  /// Returns the first building holding the mystery treasure, and otherwise the first building.
  /// With an empty building list the fallback throws an index error.
  /// </summary>
  public RectTransform GetBuildingWithChestRect() {
    for (int i = 0; i < buildings.Count; i++) {
      if (buildings[i].HoldsMysteryTreasue) {
        return buildings[i].GetComponent<RectTransform>();
      }
    }
    return buildings[0].GetComponent<RectTransform>();
  }

  void Start() {
    // This runs once before the first frame, so an attack island is shown only when other code
    // activates it later.
    if (this.gameObject.tag == "AttackIsland")
      this.gameObject.SetActive(false);
  }

  public int GetIndexOfBuildingBase(BuildingBase buildingBase) {
    // IndexOf gives -1 when the building is not on this island.
    return BuildingBases.IndexOf(buildingBase);
  }

  /// <summary>
  /// Returns true when no building is built, and also when the island has no buildings at all.
  /// </summary>
  public bool IsIslandEmpty() {
    for (int i = 0; i < buildings.Count; i++) {
      if (buildings[i].IsBuilt) { return false; }
    }
    return true;
  }
}
