/*
 * Manages one building slot on an island: its ordered list of building levels, its damage and
 * built state, and one on-screen button whose click action and icon change with the game mode.
 * Each Enable method first swaps in a single click handler through SetButtonAction and then shows
 * the button only if the slot's state allows it. Attacking and repairing end in notifications sent
 * to the app. The mystery guess is sent to UserDB, and the reply decides which feedback plays.
 * UpdateCurrentActiveBuilding steps the active level forward, up to a cap that all bases share.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;


public class BuildingBase : MVCElement
{
    [SerializeField]
    private List<Building> buildings;

    [SerializeField]
    private GameObject buttonPosition;

    [SerializeField]
    private Building currentActiveBuilding;

    [SerializeField]
    private int currentActiveBuildingNumber;

    /// <summary>
    /// Static, so every base shares one cap; it starts at 5 building levels.
    /// </summary>
    [SerializeField]
    static int maxBuildingsPerBase = 5;

    [SerializeField]
    private float hp;

    [SerializeField]
    private bool isDamaged;
    
    [SerializeField]
    private bool isRecentlyDamaged;

    [SerializeField]
    private bool isBuilt;

    [SerializeField]
    private Island island;

    [SerializeField]
    private bool holdsMysteryTreasure;

    /// <summary>
    /// The property is spelled HoldsMysteryTreasue while its field is holdsMysteryTreasure; callers
    /// must use the property spelling.
    /// </summary>
    public bool HoldsMysteryTreasue
    {
        get
        {
            return holdsMysteryTreasure;
        }
        set
        {
            holdsMysteryTreasure = value;
        }
    }

    [SerializeField]
    private double buildingProtected;

    public List<Building> Buildings
    {	
    	get
    	{
    		return buildings;
    	}
    	set
    	{
    		buildings = value;
    	}
    }

    public GameObject ButtonPosition
    {	
    	get
    	{
    		return buttonPosition;
    	}
    	set
    	{
    		buttonPosition = value;
    	}
    }

    public Building CurrentActiveBuilding
    {	
    	get
    	{
    		return currentActiveBuilding;
    	}
    	set
    	{
    		currentActiveBuilding = value;
    	}
    }

    public int CurrentActiveBuildingNumber
    {	
    	get
    	{
    		return currentActiveBuildingNumber;
    	}
    	set
    	{
    		currentActiveBuildingNumber = value;
    	}
    }

    public float HP
    {	
    	get
    	{
    		return hp;
    	}
    	set
    	{
    		hp = value;
    	}
    }

    public bool IsDamaged
    {	
    	get
    	{
    		return isDamaged;
    	}
    	set
    	{
    		isDamaged = value;
    	}
    }

    public double BuildingProtected
    {   
        get
        {
            return buildingProtected;
        }
        set
        {
            buildingProtected = value;
        }
    }

    public bool IsRecentlyDamaged
    {   
        get
        {
            return isRecentlyDamaged;
        }
        set
        {
            isRecentlyDamaged = value;
        }
    }

    public bool IsBuilt
    {
        get
        {
            return isBuilt;
        }
        set
        {
            isBuilt = value;
        }
    }

    public Island Island
    {	
    	get
    	{
    		return island;
    	}
    	set
    	{
    		island = value;
    	}
    }

    /// <summary>
    /// The getter returns the count minus one, the highest valid level index, while the setter
    /// stores a raw count: after setting 5, reading gives 4.
    /// </summary>
    public static int MaxBuildingsPerBase
    {   
        get
        {
            return maxBuildingsPerBase - 1;
        }
        set
        {
            maxBuildingsPerBase = value;
        }
    }

    /// <summary>
    /// Building.GetBuildingPrice reads this Island, so prices are only available after this has
    /// run.
    /// </summary>
    void Start()
    {
        island = gameObject.transform.GetComponentInParent<Island>();
    }

    /// <summary>
    /// The attack handler is installed even on an unbuilt base, but the button only appears when
    /// the base is built.
    /// </summary>
    public void EnableTargetButton()
    {
        SetToAttackBuilding();

        if (isBuilt)
        {
            // The icon comes from the first building's type, not from the active building.
            SetButtonSprite(buttonPosition.GetComponent<Image>(), Buildings[0].BuildingType);
            buttonPosition.Activate();
        }
    }

    public void SetToAttackBuilding()
    {
        SetButtonAction(AttackBuilding);
    }

    void AttackBuilding()
    {
        app.InGamePlayNotify("choose.target", null, this);
    }

    /// <summary>
    /// Repair goes through the "try.to.upgrade.building" notification. The button is shown only
    /// when the base is damaged, and the icon is set on its first child Image.
    /// </summary>
    public void EnableRepairButton()
    {
        SetToRepairBuilding();

        if (isDamaged)
        {
            buttonPosition.GetComponent<Image>().transform.GetChild(0).GetComponent<Image>().sprite = app.inGameObjectReferences.repairIcon;
            buttonPosition.Activate();
        }
    }

    public void SetToRepairBuilding()
    {
        SetButtonAction(RepairBuilding);
    }

    public void RepairBuilding()
    {
        app.InGamePlayNotify("try.to.upgrade.building", null, this);
    }

    /// <summary>
    /// SetButtonToChooseMystery already calls Activate; the SetActive(true) that follows turns the
    /// button on again.
    /// </summary>
    public void EnableChooseMysteryButton()
    {
        SetButtonToChooseMystery();
        buttonPosition.SetActive(true);
    }

    void SetButtonToChooseMystery()
    {
        SetButtonAction(ChooseIslandMysteryGuess);

        SetButtonSprite(buttonPosition.GetComponent<Image>(), Buildings[0].BuildingType);
        buttonPosition.Activate();
    }

    /// <summary>
    /// The button is hidden and touches are blocked before the server call; the callback unblocks
    /// touches and stores the returned secret. Only this base's own holdsMysteryTreasure flag
    /// decides between the right-guess and wrong-guess paths. The guess sent is the active
    /// building's type as an int.
    /// </summary>
    void ChooseIslandMysteryGuess()
    {
        buttonPosition.SetActive(false);
        app.hudManager.interactionManager.EnableTouchBlocker();
        UserDB.GuessSecret((int)currentActiveBuilding.BuildingType, (DBData.ActiveIsland island) => { 
            app.hudManager.interactionManager.DisableTouchBlocker();
            app.model.IslandsModel.Secret = island.Secret;
            if (holdsMysteryTreasure)
            {
                Shaker _shaker = new Shaker(gameObject, 0.4f, 1.5f);
                app.hudManager.mysteryGuessHUD.RightGuess();
                app.Notify("disable.mystery");
                app.Notify("mystery.over", null, true);
            }
            else
            {
                Shaker _shaker = new Shaker(gameObject, 1f, 0.5f);
                app.Notify("mystery.wrong");
            }
            
        });
    }

    /// <summary>
    /// Removing all listeners first means repeated Enable calls never stack handlers: the button
    /// runs exactly the last action set.
    /// </summary>
    void SetButtonAction(System.Action action)
    {
        Button button = buttonPosition.GetComponent<Button>();
        button.onClick.RemoveAllListeners();
        button.onClick.AddListener(() =>
        {
            action();
        });
    }

    void SetButtonSprite(Image image, BuildingType buildingType)
    {
        image.transform.GetChild(0).GetComponent<Image>().sprite = GetIconSprite(buildingType);
    }

    /// <summary>
    /// House and any type not listed both fall through to the house icon.
    /// </summary>
    Sprite GetIconSprite (BuildingType buildingType)
    {
        Sprite spr;
        switch (buildingType)
        {
            case BuildingType.Scenery:
            spr = app.inGameObjectReferences.sceneryAttackIcon;
            break;
            case BuildingType.Vehicle:
            spr = app.inGameObjectReferences.vehicleAttackIcon;
            break;
            case BuildingType.Mascot:
            spr = app.inGameObjectReferences.mascotAttackIcon;
            break;
            case BuildingType.Statue:
            spr = app.inGameObjectReferences.statueAttackIcon;
            break;
            case BuildingType.House:
            default:
            spr = app.inGameObjectReferences.houseAttackIcon;
            break;
        }

        return spr;
    }

    public void DisableTargetButton()
    {
        buttonPosition.Deactivate();
    }

    /// <summary>
    /// Raises the level by one, capped at the last index; with the cap of 5, a base at 3 goes to 4
    /// and one at 4 stays at 4.
    /// </summary>
    public void UpdateCurrentActiveBuildingNumber()
    {
        if (currentActiveBuildingNumber < maxBuildingsPerBase - 1)
            currentActiveBuildingNumber += 1;
        
    }

    /// <summary>
    /// The active building is only swapped when the number actually changed, so at the cap nothing
    /// is reassigned. The buildings list needs an entry at every index the counter can reach.
    /// </summary>
    public void UpdateCurrentActiveBuilding()
    {
        int previousActiveBuilding = currentActiveBuildingNumber;

        UpdateCurrentActiveBuildingNumber();

        if (previousActiveBuilding != currentActiveBuildingNumber)
        {
            currentActiveBuilding = buildings[CurrentActiveBuildingNumber];
        }
    }

    /// <summary>
    /// Returns the undamaged sprite of every building, in list order.
    /// </summary>
    public List<Sprite> GetBuildingSprites(int index)
    {
        List<Sprite> buildingSprites = new List<Sprite>();

        for (int i = 0; i < buildings.Count; i++)
        {
            buildingSprites.Add(buildings[i].buildingSprite);
        }

        return buildingSprites;
    }

    /// <summary>
    /// Unity's object-to-bool check skips a missing or destroyed building. The damaged sprite is
    /// shown while IsDamaged is true.
    /// </summary>
    public void UpdateCurrentSprite()
    {
        if (currentActiveBuilding)
            currentActiveBuilding.buildingImage.sprite = IsDamaged ? currentActiveBuilding.buildingDamagedSprite : currentActiveBuilding.buildingSprite;
    }
}
