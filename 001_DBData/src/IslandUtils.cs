/*
 * Static helpers that fill the scene's existing island objects (the player, attack and steal
 * islands in app.model.IslandsModel) with data from Firebase records, loaded island prefabs or
 * random rolls. Most paths run through CopyIsland. The ActiveIsland overload asks AssetsManager to
 * load the island prefab by id and writes the record's building levels, damage and protection into
 * it. The Island overload then copies that prefab's fields, base sprite and every building base
 * onto the scene object. The steal and tutorial generators count finished copies in a shared
 * counter before invoking their callback, smoke effects are spawned and destroyed alongside damage
 * state, and star and completion values are derived from building levels.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;
using Firebase.Analytics;

public static class IslandUtils
{
  private const string islandResourcesPath = "Islands/";

  /// <summary>
  /// Resolved on every access, so it always reflects whatever MVCApplication.instance currently
  /// holds.
  /// </summary>
  public static MVCApplication app {
    get { return MVCApplication.instance; }
  }

  /// <summary>
  /// Creates an island prefab instance and returns it.
  /// </summary>
  /// <returns>The island.</returns>
  public static GameObject GetRandomIsland ()
  {
    // Always instantiates the same inGameObjectReferences.island prefab at the world origin with
    // no rotation; nothing here is randomized.
    return UnityEngine.Object.Instantiate<GameObject>(app.inGameObjectReferences.island, Vector3.zero, Quaternion.identity);
  }

  /// <summary>
  /// Generates an island to be attacked and replaces all the information of the island prefab on the AttackIsland gameobject to use it on the attack situation.
  /// </summary>
  /// <param name="island">The passed island by the overloaded method, which can be random or on firebase.</param>
  public static void GenerateIslandToAttack (Island island, Action callback) {
    // A null island takes the random path; otherwise the given island is copied onto AttackIsland.
    // In both branches the callback runs when the copy's completion fires.
    if (island == null) {
      GenerteRandomIslandToAttack(() => {
        callback();
      });
    }

    else if (island != null) {
      IslandUtils.CopyIsland(app.model.IslandsModel.AttackIsland, island, () => {
        callback();
      });
    }
  }

  /// <summary>
  /// Generates one island to be stolen from and replaces all the information of the island prefab on each StealIsland gameobject to use it on the attack situation.
  /// </summary>
  /// <param name="stealIslands">Islands fetched from Firebase, one of them being the cash king.</param>
  /// <param name="callback">Invoked once every steal island has been loaded.</param>
  public static void GenerateIslandsToSteal (List<DBData.StealIsland> stealIslands, Action callback) {
    // Index of the steal slot (0, 1 or 2) that receives the real cash king; every other slot gets
    // a fake or bot island.
    int randomCashKingPosition = UnityEngine.Random.Range(0, 3); //Clips to 3 - 1, retrieves int.
    // FindIndex returns the first entry flagged IsCashKing, and that index is used directly below,
    // so the list must contain one.
    int _cashKingIndex = stealIslands.FindIndex(x => x.IsCashKing == true); //Get the index of the cash king
    Stack<DBData.StealIsland> wrongStealIslands = new Stack<DBData.StealIsland>();

    // Only identity fields are kept here; GameplayModel.CashKingIsland is set from this object
    // when the cash king slot is reached.
    Island _cashKingIsland = ConvertStealIslandToIsland(stealIslands[_cashKingIndex]);

    // Build up wrong island stack
    for (int i = 0; i < stealIslands.Count; i++) {
      // Every non cash king entry is pushed, so later slots pop them in reverse list order.
      if (i != _cashKingIndex) {
        DBData.StealIsland _stealIslandTemp = stealIslands[i];
        wrongStealIslands.Push(_stealIslandTemp);
      }
    }

    // _length is both the number of slots filled and the count _loadedCount must reach before the
    // callback runs.
    int _length = 3;
    if (app.model.IslandsModel.StealIslands.Count > 0) _length = app.model.IslandsModel.StealIslands.Count;

    // Parameters needed for callback method
    int _loadedCount = 0;

    for (int i = 0; i < _length; i++) {
      // A per-iteration copy of i, because the lambdas below would otherwise all see the loop
      // variable's final value.
      int _temp = i;

      // 1 Place to be loaded from Firebase
      if (i == randomCashKingPosition) {
        int _tempCashKing = _cashKingIndex;

        // Instantiate real cashking
        app.model.GameplayModel.CashKingIsland = _cashKingIsland;

        // The cash king slot shows the real record: its cash is cast to int for the money, and its
        // social info and VIP status go to the HUD.
        CopyIsland(app.model.IslandsModel.StealIslands[randomCashKingPosition], stealIslands[_tempCashKing], () => {
          CashKingIsland getCashKingIsland = app.model.IslandsModel.StealIslands[_temp].gameObject.GetComponentInChildren<CashKingIsland>();
          getCashKingIsland.isCashKing = true;
          getCashKingIsland.money = (int)stealIslands[_tempCashKing].UserResources[DBData.UserResourcesKey.Cash];
          getCashKingIsland.UpdateHUD(stealIslands[_tempCashKing].SocialInfo, app.controller.subscriptionController.CheckVIPOnPurchasesInfo(stealIslands[_tempCashKing].PurchasesInfo));
          _loadedCount++;
          // Each completion increments the shared counter, so the callback runs once, after the
          // last of the _length copies finishes, in whatever order they complete.
          if (_loadedCount >= _length) callback();
        });

        continue;
      } else {
        // 2 Places to be loaded from pre-existing fake islands
        if (wrongStealIslands.Count > 0) {
          DBData.StealIsland _tempWrongStealIslands = wrongStealIslands.Pop();
          CopyIsland(app.model.IslandsModel.StealIslands[_temp],  _tempWrongStealIslands, () => {
            CashKingIsland getCashKingIsland = app.model.IslandsModel.StealIslands[_temp].gameObject.GetComponentInChildren<CashKingIsland>();
            getCashKingIsland.isCashKing = false;
            getCashKingIsland.money = (int)_tempWrongStealIslands.UserResources[DBData.UserResourcesKey.Cash];
            getCashKingIsland.UpdateHUD(_tempWrongStealIslands.SocialInfo, app.controller.subscriptionController.CheckVIPOnPurchasesInfo(_tempWrongStealIslands.PurchasesInfo));
            _loadedCount++;
            if (_loadedCount >= _length) callback();
            return;
          });
        }

        // 3 Places to be randomly generated
        else if (wrongStealIslands.Count == 0) {
          // Once the stack is empty, remaining slots become bot islands built from random building
          // levels and damage flags.
          List<int> _randomStresB = new List<int>();
          List<bool> _randomStresD = new List<bool>();

          // Generate 5 bases with a 9% chance of being damaged buildings
          for (int s = 0; s < 5; s++) {
            // Yields -1 to 3; -1 is the empty-base value, the same one CopyBuildingBases treats as
            // not built.
            int rnd = UnityEngine.Random.Range(-1, 4);
            _randomStresB.Add(rnd);
            // Range(0, 100) > 90 matches 91 to 99, 9 of 100 values.
            if (rnd >= 0) _randomStresD.Add(UnityEngine.Random.Range(0, 100) > 90 ? true : false); // Prevents adding a damaged state to an inactive building
            else _randomStresD.Add(false);
          }

          // Pick a random island number out of the total islands
          DBData.ActiveIsland _activeIslandBot = new DBData.ActiveIsland();
          // Any island id from 0 up to but excluding the server's TotalIslands value.
          _activeIslandBot.Id = UnityEngine.Random.Range(0, app.serverJsonManager.GetIntField("TotalIslands"));
          _activeIslandBot.Buildings = _randomStresB;
          _activeIslandBot.Damaged = _randomStresD;

          // Bots have no owner id and zero shields.
          CopyIsland(app.model.IslandsModel.StealIslands[_temp], string.Empty, 0, _activeIslandBot, () => {
            CashKingIsland getCashKingIsland = app.model.IslandsModel.StealIslands[_temp].gameObject.GetComponentInChildren<CashKingIsland>();
            getCashKingIsland.isCashKing = false;
            // Bot money is 40% to 60% of the cash king's cash; a cash king with 10000 gives a bot
            // between 4000 and 6000.
            getCashKingIsland.money = Convert.ToInt32(stealIslands[_cashKingIndex].UserResources[DBData.UserResourcesKey.Cash] * UnityEngine.Random.Range(0.4f, 0.6f));
            // Bot HUDs use generated social info and are never shown as VIP.
            getCashKingIsland.UpdateHUD(DBData.SocialInfo.FromBot(), false);
            _loadedCount++;
            if (_loadedCount >= _length) callback();
            return;
          });
        }
      }
    }
  }

  public static void GenerateTutorialIslandsToSteal(Action callback) {
    // Island ids for the tutorial slots, picked by slot index, so at most three slots can be
    // filled.
    int[] islandBases = { 2, 4, 7 };

    // Counter for async method
    int islandCounter = 0;

    // The current cash king and the player are excluded from the random users shown on these
    // islands.
    string[] _excludes = { SocialManager.instance.m_currentCashKing.Id, GamesparksPlugin.Instance.UserID };

    for (int i = 0; i < app.model.IslandsModel.StealIslands.Count; i++) {
      int _temp = i;

      // Each slot makes its own request for 3 users and shows the one at its own index.
      UserDB.GetRandomSocialUsers(_excludes, 3, (List<DBData.SocialUser> socialInfos) => {
        AssetsManager.instance.AssignIsland(islandBases[_temp], (Island _islandLoaded) => {
          // The loaded prefab is given no owner, then random building levels and damage are rolled
          // on it before it is copied into the slot.
          _islandLoaded.OwnerId = string.Empty;
          IslandUtils.SetRandomBuildingsNumber(ref _islandLoaded);
          IslandUtils.SetRandomBuildingsDamaged(ref _islandLoaded);
          IslandUtils.CopyIsland(app.model.IslandsModel.StealIslands[_temp], _islandLoaded, () => {
            CashKingIsland getCashKingIsland = app.model.IslandsModel.StealIslands[_temp].gameObject.GetComponentInChildren<CashKingIsland>();
            getCashKingIsland.isCashKing = false;
            // Integer Range excludes the maximum, so money is 300000 to 399999.
            getCashKingIsland.money = UnityEngine.Random.Range(300000, 400000);
            getCashKingIsland.UpdateHUD(socialInfos[_temp].SocialInfo, false);

            islandCounter++;
            // Same completion counting as the steal generator, bounded by the number of steal
            // slots.
            if (islandCounter >= app.model.IslandsModel.StealIslands.Count) callback();
          });
        });
      });
    }
  }

  /// <summary>
  /// Copies a DBUser island to an existing island in PlayerIsland.
  /// </summary>
  public static void ResetIsland(int islandNumber) {
    // Secret is cleared before the island is reset.
    app.model.IslandsModel.Secret.Clear();
    DBData.ActiveIsland getActiveIslandIsland = new DBData.ActiveIsland();
    getActiveIslandIsland.Id = islandNumber;

    // Owner and shields are kept from the current player island; only the island id comes from the
    // new record. After the copy, every built base is cleared, leaving the island empty.
    IslandUtils.CopyIsland(app.model.IslandsModel.PlayerIsland, app.model.IslandsModel.PlayerIsland.OwnerId,
             app.model.IslandsModel.PlayerIsland.Shields, getActiveIslandIsland, () => {
               IslandUtils.RemoveIslandBuildings(app.model.IslandsModel.PlayerIsland);
             });
  }

  /// <summary>
  /// Makes a Random island values out of (town number) island prefab to be attacked and stored each key value on AttackIsland.
  /// </summary>
  public static void GenerteRandomIslandToAttack(Action callback) {
    DBData.ActiveIsland _activeIsland = new DBData.ActiveIsland();
    // Same id range as the bot islands: 0 up to but excluding TotalIslands.
    _activeIsland.Id = UnityEngine.Random.Range(0, app.serverJsonManager.GetIntField("TotalIslands"));

    // Loads the chosen island with no owner and zero shields, then rerolls levels and damage on
    // AttackIsland itself and resizes buildings to match.
    CopyIsland(app.model.IslandsModel.AttackIsland, string.Empty, 0, _activeIsland, () => {
      Island _island = app.model.IslandsModel.AttackIsland;
      SetRandomBuildingsNumber(ref _island);
      SetRandomBuildingsDamaged(ref _island);
      ScaleUpActiveBuildings(ref _island);
      callback();
    });
  }

  /// <summary>
  /// Returns a random number from 0 to 4.
  /// </summary>
  public static int GetRandomIslandNumber()
  {
    return UnityEngine.Random.Range(0, 5);
  }

  public static void SetRandomBuildingsNumber(ref Island island) {
    bool _noneBuilt = true;

    for (int i = 0; i < island.BuildingBases.Count; i++) {
      // Values 41 to 99 pass, so each base is built with a 59% chance.
      if (UnityEngine.Random.Range(0, 100) > 40) {
        // The modulo keeps the level between 0 and MaxBuildingsPerBase - 2; with a max of 5 it is
        // 0 to 3.
        island.BuildingBases[i].CurrentActiveBuildingNumber =  UnityEngine.Random.Range(0, BuildingBase.MaxBuildingsPerBase*1000)%(BuildingBase.MaxBuildingsPerBase-1);
        island.BuildingBases[i].CurrentActiveBuilding = island.BuildingBases[i].Buildings[island.BuildingBases[i].CurrentActiveBuildingNumber];
        island.BuildingBases[i].IsBuilt = true;
        _noneBuilt = false;
      }

      else {
        island.BuildingBases[i].IsBuilt = false;
        island.BuildingBases[i].CurrentActiveBuildingNumber = -1;
        island.BuildingBases[i].CurrentActiveBuilding = null;
      }
    }

    // Rerolls the whole island until at least one base is built.
    if (_noneBuilt) SetRandomBuildingsNumber(ref island);
  }

  public static void SetRandomBuildingsDamaged(ref Island island) {
    bool _noneDamaged = true;

    // A single roll decides whether the first built base, in list order, is damaged.
    int RndDamage = UnityEngine.Random.Range(0, 100);

    for (int i = 0; i < island.BuildingBases.Count; i++) {
      // After a hit the roll is redrawn from 0 to 9, which can never exceed 90, so at most one
      // base per call is damaged.
      if (island.BuildingBases[i].IsBuilt && RndDamage > 90) {
        island.BuildingBases[i].IsDamaged = true;
        DowngradeBuilding(island.BuildingBases[i]);
        _noneDamaged = false;
        RndDamage = UnityEngine.Random.Range(0, 10);
      } else island.BuildingBases[i].IsDamaged = false;
    }

    // The flag is cleared once a building is damaged, so the building numbers are rerolled only
    // when no building was damaged.
    if (_noneDamaged) SetRandomBuildingsNumber(ref island);
  }

  public static void ScaleUpActiveBuildings(ref Island island) {
    for (int i = 0; i < island.BuildingBases.Count; i++) {
      // A built base shows only its active building at full size; the other buildings of that base
      // keep their current scale.
      if (island.BuildingBases[i].CurrentActiveBuildingNumber > -1 && island.BuildingBases[i].IsBuilt) {
        island.BuildingBases[i].Buildings[island.BuildingBases[i].CurrentActiveBuildingNumber].gameObject.transform.localScale = Vector3.one;
      } else {
        // An empty base has every building collapsed to zero scale.
        for (int j = 0; j < island.BuildingBases[i].Buildings.Count; j++) {
          island.BuildingBases[i].Buildings[j].gameObject.transform.localScale = Vector3.zero;
        }
      }
    }
  }

  #region Copia island

  public static void CopyIsland(Island islandGO, DBData.UserIsland userIsland, Action callback) {
    // The record's Id becomes the owner id and its shield resource, cast to int, becomes the
    // shield count.
    CopyIsland(islandGO, userIsland.Id, (int)userIsland.UserResources[DBData.UserResourcesKey.Shields], userIsland.Island, callback);
  }

  public static void CopyIsland(Island islandGO, string ownerId, int shields, DBData.ActiveIsland activeIsland, Action callback) {
    AssetsManager.instance.AssignIsland(activeIsland.Id, (Island _islandLoaded) => { // WARNING 1 by 1 handling of island loading
        _islandLoaded.OwnerId = ownerId;
        _islandLoaded.Shields = shields;

        // Record lists are indexed by each base's building type, taken from its first building,
        // not by the base's position.
        int _c = _islandLoaded.BuildingBases.Count;
        for (int j = 0; j < _c; j++) {
            int _buildingType = (int)_islandLoaded.BuildingBases[j].Buildings[0].BuildingType;
            _islandLoaded.BuildingBases[j].CurrentActiveBuildingNumber = activeIsland.Buildings[_buildingType];
            _islandLoaded.BuildingBases[j].IsDamaged = activeIsland.Damaged[_buildingType];
            _islandLoaded.BuildingBases[j].BuildingProtected = activeIsland.BuildingProtected[_buildingType];
            // Passing the base as both source and target refreshes its derived state (built flag,
            // active building, scales, damage smoke) from the values just written.
            IslandUtils.CopyBuildingBases(_islandLoaded.BuildingBases[j], _islandLoaded.BuildingBases[j]);
        }

        // The loaded prefab, now holding the record's state, is copied onto the scene island and
        // the callback is passed along.
        CopyIsland(islandGO, _islandLoaded, callback);
    });
  }

  public static void CopyIsland(Island islandGO, Island islandPrefab, Action callback) {
    // Runs synchronously, so the callback fires right after the copy, and is skipped when null.
    LoadCopy(islandGO, islandPrefab);

    if (callback != null) {
      callback();
    }
  }

  static void LoadCopy(Island islandGO, Island islandPrefab) {
    islandGO.OwnerId = islandPrefab.OwnerId;
    islandGO.Shields = islandPrefab.Shields;
    islandGO.IslandNumber = islandPrefab.IslandNumber;
    islandGO.IsUnlocked = islandPrefab.IsUnlocked;
    islandGO.IsCompleted = islandPrefab.IsCompleted;
    islandGO.StartPostion = islandPrefab.StartPostion;

    // Ceiling and floor positions are copied only when the target has a ceiling.
    if (islandGO.IslandCeiling != null) {
      islandGO.IslandCeiling.transform.localPosition = islandPrefab.IslandCeiling.transform.localPosition;
      islandGO.IslandFloor.transform.localPosition = islandPrefab.IslandFloor.transform.localPosition;
    }

    // The prefab is the first argument and the target the second, the reverse of the other copy
    // helpers.
    ReplaceBaseSprite(islandPrefab, islandGO);

    // The prefab's base count drives the loop, so the target must have at least as many bases.
    int _c = islandPrefab.BuildingBases.Count;
    for (int i = 0; i < _c; i++) {
      IslandUtils.CopyBuildingBases(islandGO.BuildingBases[i], islandPrefab.BuildingBases[i]);
    }

    // Runs last so scales follow the copied active building numbers.
    ScaleUpActiveBuildings(ref islandGO);
  }

  public static Island ConvertStealIslandToIsland(DBData.StealIsland stealIsland) {
    // Carries only identity fields; IslandNumber comes from the steal record's island id, and
    // shields are always 0.
    Island island = new Island {
      OwnerId = stealIsland.Id,
      Shields = 0,
      IslandNumber = stealIsland.Island.Id,
      IsUnlocked = true,
      IsCompleted = false,
      StartPostion = Vector3.zero
    };
    return island;
  }

  /// <summary>
  /// Generates an NEW island on the scene. Used when the player has never logged into the game.
  /// </summary>

  public static Island NewIsland() {
    // Default state for a first session: island 0, unlocked, no owner, no shields.
    Island island = new Island {
      OwnerId = string.Empty,
      Shields = 0,
      IslandNumber = 0,
      IsUnlocked = true,
      IsCompleted = false,
      StartPostion = Vector3.zero
    };
    return island;
  }

  static void ReplaceBaseSprite(Island _islandPrefabComponent, Island _islandGOComponent) {
    // Both islands must have a child named IslandBase with Image and RectTransform components.
    Transform goIslandBase = _islandGOComponent.transform.Find("IslandBase");
    Transform prefabIslandBase = _islandPrefabComponent.transform.Find("IslandBase");

    Image goImgCmp = goIslandBase.GetComponent<Image>();
    Image prefabImgCmp = prefabIslandBase.GetComponent<Image>();
    goImgCmp.sprite = prefabImgCmp.sprite;

    RectTransform goRectTransformCmp = goIslandBase.GetComponent<RectTransform>();
    RectTransform prefabRectTransformCmp = prefabIslandBase.GetComponent<RectTransform>();
    goRectTransformCmp.sizeDelta = new Vector2(prefabRectTransformCmp.sizeDelta.x, prefabRectTransformCmp.sizeDelta.y);
    // Size and anchored position are copied as well, so the new sprite sits where the prefab's
    // does.
    goRectTransformCmp.anchoredPosition = new Vector3(prefabRectTransformCmp.anchoredPosition.x, prefabRectTransformCmp.anchoredPosition.y);
  }

  static IEnumerator ReplaceSkeletonGraphic(Island _islandPrefabComponent, Island _islandGOComponent) {
    GameObject islandbaseGo = _islandGOComponent.transform.Find("IslandBase").gameObject;

    UnityEngine.Object.Destroy(islandbaseGo.gameObject.GetComponent<SkeletonGraphic>());
    // Destroy takes effect only at the end of the frame, so waiting lets the old SkeletonGraphic
    // go before a new one is added to the same object.
    yield return new WaitForEndOfFrame();

    _islandGOComponent.IslandSpine = islandbaseGo.AddComponent<SkeletonGraphic>();
    // The prefab's graphic is searched including inactive children.
    _islandPrefabComponent.IslandSpine = _islandPrefabComponent.GetComponentInChildren<SkeletonGraphic>(true);

    _islandGOComponent.IslandSpine.skeletonDataAsset = _islandPrefabComponent.IslandSpine.SkeletonDataAsset;
    _islandGOComponent.IslandSpine.initialSkinName = "default";
    _islandGOComponent.IslandSpine.startingAnimation = "idle";

    // Cached atlas and skeleton data are cleared so the following Initialize(true) rebuilds the
    // skeleton from the asset.
    if (_islandGOComponent.IslandSpine.skeletonDataAsset != null) {
        foreach (AtlasAsset aa in _islandGOComponent.IslandSpine.skeletonDataAsset.atlasAssets) {
            if (aa != null) aa.Clear();
        }
        _islandGOComponent.IslandSpine.skeletonDataAsset.Clear();
    }

    _islandGOComponent.IslandSpine.Initialize(true);

    RectTransform goRect = islandbaseGo.GetComponent<RectTransform>();
    RectTransform prefabRect = _islandPrefabComponent.IslandSpine.GetComponent<RectTransform>() ;

    goRect.sizeDelta = new Vector2(prefabRect.sizeDelta.x, prefabRect.sizeDelta.y);
    goRect.anchoredPosition = new Vector3(prefabRect.anchoredPosition.x, prefabRect.anchoredPosition.y);
  }

  public static void CopyBuildingBases(BuildingBase buildingBaseGO, BuildingBase buildingBasePrefab) {
    // Smoke is removed from the previously active building before the active number changes,
    // because it would otherwise be left on a building that is no longer the damaged one.
    if (buildingBaseGO.CurrentActiveBuildingNumber > -1) {
      KillSmokeFX(buildingBaseGO.Buildings[buildingBaseGO.CurrentActiveBuildingNumber].gameObject);
    }

    buildingBaseGO.ButtonPosition.transform.localPosition = buildingBasePrefab.ButtonPosition.transform.localPosition;
    buildingBaseGO.CurrentActiveBuildingNumber = buildingBasePrefab.CurrentActiveBuildingNumber;

    // -1 marks an empty base; any other value selects the base's own building at that index.
    if (buildingBaseGO.CurrentActiveBuildingNumber == -1) {
      buildingBaseGO.IsBuilt = false;
      buildingBaseGO.CurrentActiveBuilding = null;
    } else {
      buildingBaseGO.CurrentActiveBuilding = buildingBaseGO.Buildings[buildingBaseGO.CurrentActiveBuildingNumber];
      buildingBaseGO.IsBuilt = true;
    }

    buildingBaseGO.IsDamaged = buildingBasePrefab.IsDamaged;
    buildingBaseGO.BuildingProtected= buildingBasePrefab.BuildingProtected;

    buildingBaseGO.transform.localPosition = buildingBasePrefab.transform.localPosition;
    // The target's own Canvas gets the sort order of the prefab's first Canvas, including inactive
    // ones.
    buildingBaseGO.GetComponent<Canvas>().sortingOrder = buildingBasePrefab.GetComponentInChildren<Canvas>(true).sortingOrder;
    buildingBaseGO.HoldsMysteryTreasue = buildingBasePrefab.HoldsMysteryTreasue;
    int _c = buildingBasePrefab.Buildings.Count;
    // Only the building whose CurrentBuildingNumber equals the active number stays visible; the
    // rest are scaled to zero.
    for (int i = 0; i < _c; i++) {
      IslandUtils.CopyBuildingLevels(buildingBaseGO.Buildings[i], buildingBasePrefab.Buildings[i]);

      if (buildingBaseGO.Buildings[i].CurrentBuildingNumber != buildingBaseGO.CurrentActiveBuildingNumber) {
        buildingBaseGO.Buildings[i].gameObject.transform.localScale = Vector3.zero;
      } else {
        buildingBaseGO.Buildings[i].gameObject.transform.localScale = Vector3.one;
      }
    }

    // Damage is shown only on a built base. The smoke is handed to app.ExecuteAfterActive with the
    // base's game object, and the prefab building is passed so its canvas order sets the smoke's
    // sorting.
    if (buildingBaseGO.IsDamaged && buildingBaseGO.IsBuilt) {
      IslandUtils.DowngradeBuilding(buildingBaseGO);
      app.ExecuteAfterActive(buildingBaseGO.gameObject, () => {
        IslandUtils.GenerateSmokeFX(buildingBaseGO.Buildings[buildingBaseGO.CurrentActiveBuildingNumber], buildingBasePrefab.Buildings[buildingBaseGO.CurrentActiveBuildingNumber].gameObject);
      });
    }
    // Runs last so the sprite reflects the copied level and damage.
    buildingBaseGO.UpdateCurrentSprite();
  }

  public static void CopyBuildingLevels(Building buildingGO, Building buildingPrefab) {
    buildingGO.BasePosition = buildingPrefab.BasePosition;
    buildingGO.BuildingType = buildingPrefab.BuildingType;
    buildingGO.CurrentBuildingNumber = buildingPrefab.CurrentBuildingNumber;
    buildingGO.BuildingImage.sprite = buildingPrefab.BuildingImage.sprite;
    buildingGO.buildingSprite = buildingPrefab.buildingSprite;
    buildingGO.buildingDamagedSprite = buildingPrefab.buildingDamagedSprite;

    RectTransform buildingRect = buildingGO.GetComponent<RectTransform>();
    RectTransform buildingPrefabRect = buildingPrefab.GetComponent<RectTransform>();

    // We need to apply this so the pivots sets correctly
    buildingRect.transform.localScale = Vector3.one;
    buildingRect.pivot = buildingPrefabRect.pivot;
    // Then we disable it again as it's disabled by default
    buildingRect.transform.localScale = Vector3.zero;

    buildingRect.sizeDelta = new Vector2(buildingPrefabRect.sizeDelta.x, buildingPrefabRect.sizeDelta.y);
    buildingRect.anchoredPosition = new Vector3(buildingPrefabRect.anchoredPosition.x, buildingPrefabRect.anchoredPosition.y);

    // Takes the first child named Destruction FX on each building, so both buildings must have
    // one.
    RectTransform destructionFxRect = buildingGO.transform.GetChildrenWithName("Destruction FX")[0].GetComponent<RectTransform>();
    RectTransform destructionFxPrefabRect = buildingPrefab.transform.GetChildrenWithName("Destruction FX")[0].GetComponent<RectTransform>();

    destructionFxRect.sizeDelta = new Vector2(destructionFxPrefabRect.sizeDelta.x, destructionFxPrefabRect.sizeDelta.y);
    destructionFxRect.anchoredPosition = new Vector3(destructionFxPrefabRect.anchoredPosition.x, destructionFxPrefabRect.anchoredPosition.y);
  }

  /// <summary>
  /// Downgrades the building to a damaged building sprite (level - 0.5).
  /// </summary>
  public static void DowngradeBuilding(BuildingBase buildingBase) {
    // Requires an active building number of 0 or more, as it indexes Buildings directly.
    Building building = buildingBase.Buildings[buildingBase.CurrentActiveBuildingNumber];
    building.buildingImage.sprite = building.buildingDamagedSprite;

    // Same visibility rule as CopyBuildingBases: only the active building keeps full scale.
    for (int i = 0; i < buildingBase.Buildings.Count; i++) {
      if (buildingBase.Buildings[i].CurrentBuildingNumber != buildingBase.CurrentActiveBuildingNumber) {
        buildingBase.Buildings[i].transform.localScale = Vector3.zero;
      } else {
        buildingBase.Buildings[i].transform.localScale = Vector3.one;
      }
    }
  }

  /// <summary>
  /// Upgrades the building to a normal building sprite (level + 0.5).
  /// </summary>
  public static void SetBuildingSpriteAfterRepair(BuildingBase buildingBase) {
    Building building = buildingBase.Buildings[(int)buildingBase.CurrentActiveBuildingNumber];
    // Restores the normal sprite that DowngradeBuilding replaced.
    building.buildingImage.sprite = building.buildingSprite;
  }

  #endregion

  /// <summary>
  /// Removes all the island buildings on the screen.
  /// </summary>
  public static void RemoveIslandBuildings(Island island) {
    int _c = island.BuildingBases.Count;
    for (int i = 0; i < _c; i++) {
      BuildingBase tempBuildingBase = island.BuildingBases[i];

      // Only built bases are reset; empty ones are already in the reset state.
      if (tempBuildingBase.IsBuilt) RestartBuildingToZero(tempBuildingBase);
    }
  }

  /// <summary>
  /// If the building exists, restarts the building level to (0) to build a new one.
  /// </summary>
  public static void RestartBuildingToZero (BuildingBase buildingBase) {
    // Smoke is removed first, while the active building is still known.
    if (buildingBase.CurrentActiveBuilding != null) KillSmokeFX(buildingBase.CurrentActiveBuilding.gameObject);

    buildingBase.CurrentActiveBuilding.gameObject.transform.localScale = Vector3.zero;
    buildingBase.IsBuilt = false;
    buildingBase.IsDamaged = false;
    buildingBase.BuildingProtected = 0;
    buildingBase.CurrentActiveBuilding = null;
    // Leaves the base in the empty state: not built, undamaged, unprotected, no active building,
    // number -1.
    buildingBase.CurrentActiveBuildingNumber = -1;
  }

  /// <summary>
  /// Generates a smoke particle for each damaged building.
  /// </summary>
  public static void GenerateSmokeFX(Building building, GameObject buildingPrefab = null) {
    string _smokeAssetLocation = "FX/Island/DamageSmoke";

    GameObject _smokeFX = Asset.Load<GameObject>(_smokeAssetLocation);
    // Smoke is parented under the building's first child and centred on it.
    Transform _damageSmoke = building.transform.GetChild(0);
    GameObject _smoke = UnityEngine.Object.Instantiate(_smokeFX, _damageSmoke);
    _smoke.transform.localPosition = Vector3.zero;

    ParticleSystem _smokePS = _smoke.GetComponent<ParticleSystem>();
    Renderer _pr = _smokePS.GetComponent<Renderer>();
    Canvas building_canvas = building.GetComponentInParent<Canvas>();
    // The sorting layer comes from the nearest parent canvas so the particles draw in the same
    // layer as the building.
    _pr.sortingLayerID = building_canvas.sortingLayerID;

    //Order in layer to be always under buildings, both on generation and restore methods
    if (buildingPrefab != null)
      _pr.sortingOrder = buildingPrefab.transform.parent.GetComponentInChildren<Canvas>(true).sortingOrder - 1;
    else
      _pr.sortingOrder = building_canvas.sortingOrder - 1;

    _smokePS.Play();
  }

  /// <summary>
  /// Kills smoke particles on the room whether is destroyed by a Mishap/Trojan or repaired.
  /// </summary>
  public static void KillSmokeFX(GameObject buildingGO) {
    // Targets smoke clones by name, which is how instances of the smoke prefab spawned above are
    // named.
    List<Transform> _smokeParticlesToKill = buildingGO.transform.GetChildrenWithName("DamageSmoke(Clone)");
    int _c = _smokeParticlesToKill.Count;
    for (int i = 0; i < _c; i++) {
      GameObject _smoke = _smokeParticlesToKill[i].gameObject;
      _smokeParticlesToKill[i] = null;
      // DestroyImmediate removes them in this frame, so a name lookup right after finds none.
      UnityEngine.Object.DestroyImmediate(_smoke, true);
    }
  }

  /// <summary>
  /// Getter for the island attribution on the current status to keep updated an user property for Firebase.
  /// </summary>
  public static void UpdatePlayerPropertiesFirebase()
  {
    int _c = app.model.IslandsModel.PlayerIsland.BuildingBases.Count;
    for (int i = 0; i < _c; i++) {
      // Each base is sent as a user property named building_ plus its index. A damaged level 3
      // base sends 2.5, and an empty base sends -1.
      float _activeBuildingNumber = app.model.IslandsModel.PlayerIsland.BuildingBases[i].CurrentActiveBuildingNumber;
      if (app.model.IslandsModel.PlayerIsland.BuildingBases[i].IsDamaged && _activeBuildingNumber > -1) _activeBuildingNumber -= 0.5f;
      FirebaseAnalytics.SetUserProperty ("building_" + i, _activeBuildingNumber.ToString ());
    }
  }

  public static int GetStarsFromIslands(Island island) {
    // Each island above 0 adds 25 stars (n * 25), then each building adds its level + 1. For
    // island 2 with levels 0, 3 and -1 that gives 50 + 1 + 4 + 0 = 55.
    int _stars = island.IslandNumber > 0 ? (island.IslandNumber - 1) * 25 + 25 : 0; // Cumulative islands x25 excludes Tutorial Island 'IslandNumber'
    for (int i = 0; i < island.buildingsCurrentNumbers.Count; i++) _stars += island.buildingsCurrentNumbers[i] + 1;

    return _stars;
  }

  public static int GetStarsFromActiveIsland(DBData.ActiveIsland island) {
    // Same formula as GetStarsFromIslands, using the record's id and building list.
    int _stars = island.Id > 0 ? (island.Id - 1) * 25 + 25 : 0; // Cumulative islands x25 excludes Tutorial Island
    for (int i = 0; i < island.Buildings.Count; i++) _stars += island.Buildings[i] + 1;

    return _stars;
  }

  public static float PlayerIslandCompletedPercentage() {
    int _stars = 0;
    foreach (BuildingBase building in app.model.IslandsModel.PlayerIsland.BuildingBases){
      // Level + 1 per base, so an empty base (-1) adds nothing.
      _stars += building.CurrentActiveBuildingNumber + 1;
    }

    // Returns a fraction where 25 stars gives 1; five bases at level 4 make 25.
    return (float) _stars / 25f;
  }
}
