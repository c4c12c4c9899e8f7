/*
 * Attached to a building GameObject, this holds the building's serialized data and sprites and
 * reads its price from the app model. On Awake it finds the BuildingBase above it in the
 * hierarchy. Prices are looked up by island number, the base's position in its island's list and
 * this building's level number.
 */
using UnityEngine;
using UnityEngine.UI;


public class Building : MonoBehaviour
{

    [SerializeField]
    private Vector3 basePosition;

    [SerializeField]
    private BuildingType buildingType;

    [SerializeField]
    private int currentBuildingNumber;

    [SerializeField]
    private GameObject fxGameObject;

    [SerializeField]
    public Image buildingImage;

    [SerializeField]
    private double price;
    BuildingBase _buildingBase;
    
    [SerializeField]
    public Sprite buildingSprite;

    [SerializeField]
    public Sprite buildingDamagedSprite;

    public Vector3 BasePosition
    {	
    	get
    	{
    		return basePosition;
    	}
    	set
    	{
    		basePosition = value;
    	}
    }

    public BuildingType BuildingType
    {	
    	get
    	{
    		return buildingType;
    	}
    	set
    	{
    		buildingType = value;
    	}
    }

    public int CurrentBuildingNumber
    {	
    	get
    	{
    		return currentBuildingNumber;
    	}
    	set
    	{
    		currentBuildingNumber = value;
    	}
    }

    public GameObject FXGameObject
    {	
    	get
    	{
    		return fxGameObject;
    	}
    	set
    	{
    		fxGameObject = value;
    	}
    }

    public Image BuildingImage
    {
        get
        {
            return buildingImage;
        }
        set
        {
            buildingImage = value;
        }
    }

    public double Price
    {
        // The getter overwrites the stored price with the model value on every read, so a value
        // written through the setter only lasts until the next read.
        get
        {
            //to return the latest price of the building, call the method update
            price = GetBuildingPrice();
            return price;
        }
        set
        {
            price = value;
        }
    }

    /// <summary>
    /// GetComponentInParent also searches this object itself. Prices cannot be read before this
    /// runs, and not before the base's own Start has set its Island.
    /// </summary>
    void Awake()
    {
        if (_buildingBase == null)
            _buildingBase = gameObject.transform.GetComponentInParent<BuildingBase>();
    }

    public double GetBuildingPrice()
    {
        // The base's Island must already be set by BuildingBase.Start, or this line has no island
        // to read.
        var islandNumber = _buildingBase.Island.IslandNumber;
        // Bases are matched by GameObject name, so the first base in the island's list with an
        // equal name gives the index.
        var baseNumber = _buildingBase.Island.BuildingBases.FindIndex(x => x.name == _buildingBase.name);
        // Nested lookup: island, then base slot, then building level; for example island 1, base
        // 2, level 0 reads BuildingsPrices[1][2][0].
        return _buildingBase.app.model.IslandsModel.BuildingsPrices[islandNumber][baseNumber][currentBuildingNumber];
    }
}
