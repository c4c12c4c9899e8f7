/*
 * Runs the slide-in options menu: it fills the player's picture, name, stars, spins, cash and
 * island progress, slides the panel between its open, closed and hidden places, and switches
 * between the options page and the social page. Movement is done with iTween tweens that call
 * MoveMainGuiElement by name on every update, so that method name must stay as it is. A social
 * switch runs in a set order: MoveSocialMenuHUD turns off gestures and the panel's raycaster,
 * ShowSocialMenu starts the slide, and OnSocialMenuMoveComplete turns input back on when the slide
 * ends. The notification icons follow the canNotify flags of the gameplay model.
 */
using System.Collections.Generic;
using UnityEngine;
using DBData;
using TMPro;
using UnityEngine.UI;

public partial class MainOptionsHUDHandler : MonoBehaviour
{
    public GameObject pnlMain;
    public Button mainButton;
    public RectTransform panelRect;

    public SocialMenuHUDManager socialPanel;
    public UserPictureHUD pictureHud;
    public TextMeshProUGUI userName;
    public TextMeshProUGUI starsTxt;
    public TextMeshProUGUI spinsTxt;
    public TextMeshProUGUI cashTxt;

    public GameObject m_keyNotificationIcon;
    public GameObject m_idleNotificationIcon;
    public GameObject m_dailyNotificationIcon;
    public GameObject genericNotificationIcon;
    public List<GameObject> genericNotificationIcons = new List<GameObject>();

    public Image currentIslandSprite;
    public Slider progressionMap;

    public Animator m_notificationsAnimator;

    /// <summary>
    /// Starts true, so a first ShowNotifications(true) fires no trigger; only a change of value
    /// does.
    /// </summary>
    private bool showingNotifications = true; 
    public List<GameObject> listToDeactivate = new List<GameObject>();

    private bool isEnabled;
    private bool canShow;
    /// <summary>
    /// Set by ShowSocialMenu and cleared only in OnSocialMenuMoveComplete; while it is true,
    /// MoveSocialMenuHUD ignores taps, so a second toggle cannot start during a slide.
    /// </summary>
    private bool isOpening;
    public bool isSocialEnabled;
    public GameObject[] m_notSocialGO;
    public GameObject[] m_socialGO;

    public bool IsEnabled
    {
        get { return isEnabled; }
    }

    /// <summary>
    /// Hides every object in listToDeactivate until FillDataOptionsMenu turns them on again.
    /// </summary>
    private void Start()
    {
        SetPanelsActive(false);
    }

    /// <summary>
    /// Gestures and the panel's GraphicRaycaster stay off until OnSocialMenuMoveComplete runs, and
    /// that method turns only horizontal gestures back on. Opening activates the social panel
    /// before filling it; closing leaves the panel object active and only swaps the page objects
    /// back.
    /// </summary>
    public void MoveSocialMenuHUD()
    {
        if (!isOpening)
        {
            MVCApplication.instance.hudManager.interactionManager.DisableGestures();
            panelRect.GetComponent<GraphicRaycaster>().enabled = false;
            if (!isSocialEnabled)
            {
                socialPanel.gameObject.SetActive(true);
                ShowSocialMenu(true);
                socialPanel.FillData();
                FlowManager.SetScreen(FlowManager.screen.Stats);
            }
            else
            {
                ShowSocialMenu(false);
                FlowManager.BackPreviousScreen();
                MVCApplication.instance.hudManager.screenNavigationHandler.pnlMain.gameObject.Activate();
            }
        }
    }

    /// <summary>
    /// The picture, name and resource texts are written in callbacks when the social and inventory
    /// requests answer, while the island sprite and progress slider are set at once.
    /// </summary>
    public void FillDataOptionsMenu()
    {
        SetPanelsActive(true);
        socialPanel.gameObject.SetActive(false);

        SocialManager.instance.GetSocialInfo(
            this.addAction<SocialInfo>(socialInfo =>
            {
                pictureHud.GetUserPicture(socialInfo, MVCApplication.instance.controller.subscriptionController.IsVIP);
                userName.text = socialInfo.DisplayName.EncodeGS();
            })
        );

        var island = MVCApplication.instance.model.IslandsModel.PlayerIsland;
        // Needs the player's island to have a child named IslandBase that carries an Image.
        currentIslandSprite.sprite = island.transform.Find("IslandBase").GetComponent<Image>().sprite;
        progressionMap.value = IslandUtils.PlayerIslandCompletedPercentage();
        
        InventoryManager.instance.GetResources(
            this.addAction<UserResources>(resources =>
            {
                // Resource values are cast to int before display; cash alone goes through
                // NumberFormatter.
                starsTxt.text = ((int)resources[UserResourcesKey.Exp]).ToString();
                spinsTxt.text = ((int)resources[UserResourcesKey.Spins]).ToString();
                cashTxt.text = NumberFormatter.ToFormattedString((int)resources[UserResourcesKey.Cash]);
            }), true, true
        );
    }

    private void MainGo(Vector2 position)
    {
        RectTransform rectTransform = panelRect.GetComponent<RectTransform>();
        rectTransform.anchoredPosition = position;
    }

    /// <summary>
    /// Worked example with a panel 400 wide: open goes to x 200, closed to x -200, and hide goes to
    /// x -800 whatever goOpen is. The main button is locked for the move, and the listed panels are
    /// turned off only when goOpen is false.
    /// </summary>
    public void MovePanel(bool goOpen, bool goHide, bool instant)
    {
        mainButton.interactable = false;
        int multiplier = goOpen ? 1 : -1;
        float xPos = goHide ? panelRect.rect.width * -2 : panelRect.rect.width * 0.5f * multiplier;

        if (instant)
        {
            panelRect.anchoredPosition = new Vector2(xPos, 0);
            if (!goOpen)
                SetPanelsActive(false);
            mainButton.interactable = true;
        }
        else
        {
            iTween.ValueTo(panelRect.gameObject,
                iTween.Hash("from", panelRect.anchoredPosition,
                    "to", new Vector2(xPos, 0),
                    "time", 0.5f,
                    "easeType", "EaseInSine",
                    "onupdatetarget", gameObject,
                    "onupdate", "MoveMainGuiElement"));

            // The 0.6 s delay runs a little past the 0.5 s tween, so panels are turned off and the
            // button unlocked only after the slide has ended.
            this.ExecuteDelayed(
                () =>
                {
                    if (!goOpen) SetPanelsActive(false);
                    mainButton.interactable = true;
                }, 0.6f);
        }
    }

    /// <summary>
    /// Called by name from the iTween updates with the current tweened position.
    /// </summary>
    public void MoveMainGuiElement(Vector2 position)
    {
        panelRect.anchoredPosition = position;
    }

    public void SetPanelsActive(bool status)
    {
        for (int i = 0; i < listToDeactivate.Count; i++)
        {
            listToDeactivate[i].SetActive(status);
        }
    }

    /// <summary>
    /// The generic icon is turned on along with the key icon; DismissKeyButton hides only the key
    /// icon and leaves the generic icon as it is.
    /// </summary>
    public void ShowKeyButton()
    {
        m_keyNotificationIcon.Activate();

        genericNotificationIcon.Activate();
    }

    public void DismissKeyButton()
    {
        m_keyNotificationIcon.Deactivate();

    }



    public void ShowDailyButton()
    {
        m_dailyNotificationIcon.Activate();

        genericNotificationIcon.Activate();
    }

    public void DismissDailyButton()
    {
        m_dailyNotificationIcon.Deactivate();
    }

    /// <summary>
    /// Turns the generic icon off for each false flag until it reaches the first true one, which
    /// turns it on and ends the loop; for flags false, true the icon ends on. If the list is empty,
    /// the icon is left untouched.
    /// </summary>
    public void TryToShowGenericNotificationIcon()
    {
        for (int i = 0; i<MVCApplication.instance.model.InGameplayModel.canNotify.Count; i++)
        {
            if (MVCApplication.instance.model.InGameplayModel.canNotify[i])
            {
                genericNotificationIcon.Activate();
                break;
            }
            else
            {
                genericNotificationIcon.Deactivate();
            }
        }
        TryToShowSideMenuGenericNotificationIcons();
    }

    /// <summary>
    /// Each flag drives the icon at the same index, so genericNotificationIcons needs at least as
    /// many entries as canNotify.
    /// </summary>
    public void TryToShowSideMenuGenericNotificationIcons()
    {
        for (int i = 0; i<MVCApplication.instance.model.InGameplayModel.canNotify.Count; i++)
        {
            if (MVCApplication.instance.model.InGameplayModel.canNotify[i])
            {
                genericNotificationIcons[i].Activate();
            }
            else
            {
                genericNotificationIcons[i].Deactivate();
            }
        }
    }

    public void ShowNotifications(bool show)
    {
        if (showingNotifications != show)
        {
            showingNotifications = show;
            // Both triggers are cleared first so that a trigger set earlier but not yet consumed
            // cannot fire after the new one.
            m_notificationsAnimator.ResetTrigger("show");
            m_notificationsAnimator.ResetTrigger("hide");
            m_notificationsAnimator.SetTrigger(show ? "show" : "hide");
        }
    }

    /// <summary>
    /// Switches the menu between its options page and its social page: the objects of each page are
    /// swapped, the overlay button is taken away, and the panel slides one width further in to
    /// show the social page (or back to its open place to hide it). OnSocialMenuMoveComplete runs
    /// when the slide ends and clears isOpening.
    /// </summary>
    public void ShowSocialMenu(bool show)
    {
        isOpening = true;
        isSocialEnabled = show;
        MVCApplication.instance.hudManager.screenNavigationHandler.mainOverlay.GetComponent<Button>().interactable = false;

        for (int i = 0; i < m_socialGO.Length; i++)
        {
            m_socialGO[i].SetActive(show);
        }
        for (int i = 0; i < m_notSocialGO.Length; i++)
        {
            m_notSocialGO[i].SetActive(!show);
        }

        // With a width of 400 the social page sits at x 600 and the options page returns to x 200,
        // the same place MovePanel opens to.
        float xPos = panelRect.rect.width * (show ? 1.5f : 0.5f);

        iTween.ValueTo(panelRect.gameObject,
            iTween.Hash("from", panelRect.anchoredPosition,
                "to", new Vector2(xPos, 0),
                "time", 0.5f,
                "easeType", "EaseInSine",
                "onupdatetarget", gameObject,
                "onupdate", "MoveMainGuiElement",
                "oncompletetarget", gameObject,
                "oncomplete", "OnSocialMenuMoveComplete"));
    }

    /// <summary>
    /// Called by name from the iTween oncomplete; it undoes the input locks set in
    /// MoveSocialMenuHUD and ShowSocialMenu.
    /// </summary>
    void OnSocialMenuMoveComplete()
    {
        isOpening = false;
        panelRect.GetComponent<GraphicRaycaster>().enabled = true;
        MVCApplication.instance.hudManager.interactionManager.EnableOnlyHorizontalGesture();
        MVCApplication.instance.hudManager.screenNavigationHandler.mainOverlay.GetComponent<Button>().interactable = true;
    }
}
