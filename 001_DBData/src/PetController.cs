/*
 * Manages the player's pets: turning the active pet on, leveling up, and finding which pets can be
 * upgraded or unlocked. The unlock island and chest level thresholds of each pet type are read
 * from server JSON into static dictionaries the first time they are needed, and all instances
 * share them. Upgrade checks read the wallet without blocking and set canNotify slot 5, which
 * drives the generic notification icon; LevelUpPet and InitializePetChance both run that check
 * again.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Spine.Unity;
using DBData;

public class PetController : InGamePlayNotifiable
{
    private static Dictionary<PetType, List<int>> m_petChestLevel = new Dictionary<PetType, List<int>>();
    /// <summary>
    /// Filling the caches through this getter means lookups work even when nothing loaded them
    /// before.
    /// </summary>
    private Dictionary<PetType, List<int>> PetChestLevels
    {
        get
        {
            if (m_petChestLevel.Count <= 0)
                InitializePetChance();
            return m_petChestLevel;
        }
    }

    private static Dictionary<PetType, int> m_petAvailability = new Dictionary<PetType, int>();
    private Dictionary<PetType, int> PetAvailability
    {
        get
        {
            if (m_petAvailability.Count <= 0)
                InitializePetChance();
            return m_petAvailability;
        }
    }

    public override void MVCStart()
    {
    }

    /// <summary>
    /// Fills both static caches, with only the pet types that have a field in each JSON object,
    /// then runs the upgrade check in preloading mode, which skips the startup tutorials.
    /// </summary>
    void InitializePetChance()
    {
        // If data already initialized, don't do it again
        if (m_petAvailability.Count > 0 && m_petChestLevel.Count > 0)
            return;

        MVCApplication appCopy = MVCApplication.instance;
        JSONObject unlockIslands = appCopy.serverJsonManager.GetJSONObject("Pet_Unlock");
        JSONObject chestLevels = appCopy.serverJsonManager.GetJSONObject("Pet_Chest_Levels");
        foreach (PetType type in Enum.GetValues(typeof(PetType)))
        {
            if (unlockIslands.HasField(type.ToString()))
                m_petAvailability.Add(type, (int)unlockIslands.GetField(type.ToString()).n);
            if (chestLevels.HasField(type.ToString()))
                m_petChestLevel.Add(type, appCopy.serverJsonManager.GetIntList(type.ToString(), chestLevels));
        }

        CheckUpgradablePets(true);

    }

    public override void OnInGamePlayNotification(string action, UnityEngine.Object target, params object[] data)
    {
        switch (action)
        {
            case "start.one":
                break;
            case "start.two":
                // The active pet is shown only if the player owns it at level 1 or above;
                // otherwise the pet view is turned off.
                if (app.model.UserModel.pets.Exists(p => p.PetType.Equals(app.model.UserModel.activePet) && p.Level > 0))
                    SwitchPet(app.model.UserModel.activePet);
                else
                    app.view.petView.DeactivatePet();
                break;
        }
    }

    public void SwitchPet(PetType petType, Action switchCB = null)
    {
        AssetsManager.instance.AssignPet(petType, app.view.petView.petSpine, "Normal", switchCB);
    }

    public void LevelUpPet(PetType petType, Action<List<Pet>, DBData.UserResources, DBData.DivisionPromoted> levelCB = null)
    {
        // The server returns the new pet list, resources and division result; the local model is
        // replaced before the popup coroutine runs, and levelCB is called only after the popup has
        // finished updating.
        UserDB.LevelUpPet(petType, (pets, usrResources, divisionPromoted) =>
        {
            app.model.UserModel.pets = pets;

            InventoryManager.instance.UpdateAllLocalResources(usrResources);

            StartCoroutine(app.hudManager.popUpsHandler.petListPopup.UpdatePets(pets, () =>
            {
                app.hudManager.upperHUDHandler.UpdateStars();
                CheckUpgradablePets();

                //quests
                if (app.model.IslandsModel.PlayerIsland.IslandNumber >= Constants.UnlockIslandRequirement.Missions)
                {
                    app.controller.questController.FillMissingQuests();

                    for (int i = 0; i < pets.Count; i++)
                    {
                        // A pet at level 1 after the call has just been unlocked, which brings up
                        // a new pet quest once the missions island has been reached.
                        if (pets[i].PetType == petType && pets[i].Level == 1)
                        {
                            app.controller.questController.ShuffleNewPetQuest(petType, false);
                        }
                    }

                }

                if (levelCB != null)
                    levelCB(pets, usrResources, divisionPromoted);
            }));
        });
    }

    /// <summary>
    /// The callback gets the list later, once the wallet is read, and not when this method returns.
    /// </summary>
    public void GetUpgradablePets(Action<List<PetType>> upgradeCB)
    {
        List<PetType> upgradablePets = new List<PetType>();
        InventoryManager.instance.GetResources(DActionExtension.addAction<DBData.UserResources>(this, (DBData.UserResources usrResources) =>
        {
            JSONObject jsonPets = JSONObject.Create(app.serverJsonManager.GetJSONString("Pets"), -2, false, false);
            foreach (Pet pet in app.model.UserModel.pets)
            {
                JSONObject petData = jsonPets.GetField(pet.PetType.ToString());
                // Each Price row is indexed by level and holds the bronze, silver and gold token
                // costs for that level: a level 2 pet needs row 3, so a row of [10,5,1] asks for
                // at least 10 bronze, 5 silver and 1 gold token.
                List<List<int>> priceRequirements = JMng._JMng.GetListOfIntList("Price", petData);
                int nextLevel = pet.Level + 1;
                // Pets at their top level (no row for nextLevel) and pets still locked at level 0
                // are left out.
                if (nextLevel < priceRequirements.Count &&
                    usrResources[pet.PetType.GetToken(TokenType.Bronze)] >= priceRequirements[nextLevel][0] &&
                    usrResources[pet.PetType.GetToken(TokenType.Silver)] >= priceRequirements[nextLevel][1] &&
                    usrResources[pet.PetType.GetToken(TokenType.Gold)] >= priceRequirements[nextLevel][2] &&
                    pet.Level > 0)
                {
                    upgradablePets.Add(pet.PetType);
                }
            }

            upgradeCB(upgradablePets);
        }), true, true);
    }

    public List<PetType> GetUnlockablesPets()
    {
        List<PetType> unlockableTypes = new List<PetType>();
        foreach (PetType type in Enum.GetValues(typeof(PetType)))
        {
            if (CheckUnlockPet(type))
                unlockableTypes.Add(type);
        }
        return unlockableTypes;
    }

    public bool CheckUnlockPet(PetType pet)
    {
        // Unlockable means owned at level 0 or below and unlocked on an island no later than the
        // current one: with an unlock island of 3, a player on island 4 qualifies.
        if (app.model.UserModel.pets.Exists(p => p.PetType.Equals(pet) && p.Level <= 0) &&
            PetAvailability.ContainsKey(pet) && PetAvailability[pet] <= app.model.IslandsModel.PlayerIsland.IslandNumber)
            return true;
        return false;
    }

    public int GetPetUnlockIsland(PetType pet)
    {
        // The dictionary indexer throws if the pet type had no "Pet_Unlock" field.
        return PetAvailability[pet];
    }

    public List<int> GetPetChestLevels(PetType pet)
    {
        return PetChestLevels[pet];
    }

    /// <summary>
    /// Thresholds are expected in ascending order; the result is the last index whose threshold is
    /// at or below the pet level, so thresholds [1,5,10] at level 7 give 1, and a level below every
    /// threshold also gives 0.
    /// </summary>
    public int GetPetChestLevel(PetType petType)
    {
        int chestLevel = 0;
        Pet pet = GetPetTypeUserPet(petType);
        for (int i = 0; i < PetChestLevels[petType].Count; i++)
        {
            if (PetChestLevels[petType][i] <= pet.Level)
                chestLevel = i;
            else
                break;
        }
        return chestLevel;
    }

    /// <summary>
    /// True only when the level equals one of the thresholds exactly, such as level 5 with
    /// thresholds [1,5,10].
    /// </summary>
    public bool UnlockedChestLevel(PetType petType)
    {
        Pet pet = GetPetTypeUserPet(petType);
        for (int i = 0; i < PetChestLevels[petType].Count; i++)
        {
            if (PetChestLevels[petType][i] == pet.Level)
                return true;
        }
        return false;
    }

    public Pet GetPetTypeUserPet(PetType pet)
    {
        return app.model.UserModel.pets.Find(userPet => userPet.PetType == pet);
    }

    /// <summary>
    /// Slot 5 of canNotify marks pets that can be upgraded; the startup tutorials are checked only
    /// outside preloading and when no startup is needed, and in every branch checkCB runs once.
    /// </summary>
    public void CheckUpgradablePets(bool isPreloading = false, Action checkCB = null)
    {
        GetUpgradablePets((pets) =>
        {
            if (pets.Count > 0)
            {
                app.model.InGameplayModel.canNotify[5] = true;
                app.hudManager.screenNavigationHandler.mainOptionsHUDHandler.TryToShowGenericNotificationIcon();

                if (!app.NeedStartup() && !isPreloading)
                    app.hudManager.CheckStartupTutorials(false, () =>
                    {
                        if (checkCB != null) checkCB();
                    });
                else if (checkCB != null)
                    checkCB();
            }
            else
            {
                app.model.InGameplayModel.canNotify[5] = false;
                if (checkCB != null) checkCB();
            }
            // Runs after both branches, so the icon also reflects a cleared slot 5.
            app.hudManager.screenNavigationHandler.mainOptionsHUDHandler.TryToShowGenericNotificationIcon();
        });
    }
}
