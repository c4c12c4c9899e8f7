/*
 * Central controller that holds references to the game's feature controllers and passes each
 * notification string to the registered scene controllers in list order. OnNotification also
 * handles the end of gameplay: on "end.two" it empties the registration list, so the scene
 * controllers have to be registered again for the next session.
 */
using UnityEngine;
using System.Collections.Generic;

public class MVCController : MVCElement {
	
	[SerializeField] private InGamePlayController inGameController;
	public RouletteController rouletteController;
	public DeckController deckController;


    [SerializeField]
    private IslandsController islandController;
    public TreasuresController treasureController;
    public PetController petController;
    public QuestController questController;
    public ContextualPopupController contextualPopupController;
    public ShopController shopController;
    public DailyController dailyController;
    public SubscriptionController subscriptionController;

    public List<InGamePlayNotifiable> sceneControllers = new List<InGamePlayNotifiable>();

    

	#region ACCESSORS

	public InGamePlayController InGameController {
		get {
			return inGameController;
		}
		set {
			inGameController = value;
		}
	}

    public IslandsController IslandController
    {
        get
        {
            return islandController;
        }
        set
        {
            islandController = value;
        }
    }
    #endregion
    #region Actions

    /// <summary>
    /// The count is read once before the loop, and null entries are skipped.
    /// </summary>
    public virtual void OnNotification(string action, Object target, params object[] data){

        for (int i = sceneControllers.Count, ii = 0; ii < i; ii++)
        {
            if (sceneControllers[ii] != null)
            {
                sceneControllers[ii].OnInGamePlayNotification(action, target, data);
            }
        }

        switch (action)
        {
			case "start.one":
				break;
            case "start.two":
                break;
            case "end.one":
                break;
            case "end.two":
                // Runs after "end.two" has reached every controller, so they still get the end
                // notification before the list is emptied.
                sceneControllers.Clear();
                break;

            default:
                break;
        }
	}

    public void OrderControllers()
    {

    }

    /// <summary>
    /// Same dispatch as OnNotification, but without the null check and without the "end.two"
    /// clearing.
    /// </summary>
    public void NotifyAllInGamePlayControllers(string action, Object target, params object[] data)
    {
        for (int i = sceneControllers.Count, ii = 0; ii < i; ii++)
        {
            sceneControllers[ii].OnInGamePlayNotification(action, target, data);
        }
    }

    #endregion
}
