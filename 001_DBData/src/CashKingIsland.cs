/*
 * Drives one selectable island in the cash king guessing round. It wires the island's button for a
 * normal guess or a tutorial guess, hides the island with a shrink after an easy steal, restores
 * it on reset, and shows a player's social info and cash on its HUD. A normal click disables the
 * button and passes this island to the app with "cash.king.guess". The tutorial click first makes
 * the island the current cash king, then sends "cash.king.dummy.guess".
 */
using UnityEngine;
using UnityEngine.UI;
using DBData;
using TMPro;

public class CashKingIsland : MVCElement
{
    public int number;
    public int money;
    public bool isCashKing = false;
    public Button chooseButton;
    public RectTransform islandRect;
    public bool wasNotSelected;
    public bool wasCaughtOnEasySteal = false;
    public SocialHUDHandler socialHudHandler;
    public Animator socialInfoAnimator;

    public void SetActiveButton(bool active)
    {
        chooseButton.gameObject.SetActive(active);
    }

    public void SetInteractiveButton(bool active)
    {
        chooseButton.interactable = active;
    }

    public void SetButtonAction()
    {
        if(!wasCaughtOnEasySteal)
        {
            chooseButton.interactable = true;
            // Listeners are cleared before adding, so re-arming the button each round leaves one
            // handler and one click sends one guess.
            chooseButton.onClick.RemoveAllListeners();
            chooseButton.onClick.AddListener(delegate {
                // The button is disabled before notifying so that a second click cannot send a
                // second guess.
                chooseButton.interactable = false;
                SelectCashKing();
            });
        }
        
    }

    public void DisableButtonAction()
    {
        chooseButton.interactable = false;
    }

    public void DeactivateButton()
    {
        chooseButton.gameObject.Deactivate();
    }

    /// <summary>
    /// An island caught on an easy steal loses its button instead of being re-armed.
    /// </summary>
    public void CheckButtonAction()
    {
         if(!wasCaughtOnEasySteal)
        {
            SetButtonAction();
        }else
        {
            DeactivateButton();
        }
    }

    public void SetButtonActionToTutorial()
    {
        chooseButton.onClick.RemoveAllListeners();
        chooseButton.onClick.AddListener(delegate {
                SelectTutorialCashKing();
            });
    }

    void SelectCashKing()
    {
        app.InGamePlayNotify("cash.king.guess", null, this);
    }

    void SelectTutorialCashKing()
    {
        isCashKing = true;
        // Money is set before UpdateHUD because UpdateHUD writes it into the cash text.
        money = SocialManager.instance.m_currentCashKing.Cash;
        UpdateHUD(SocialManager.instance.m_currentCashKing.SocialInfo, false);
        app.InGamePlayNotify("cash.king.dummy.guess", null, this);
    }

    void CashKingIslandGo(Vector3 position)
    {
        islandRect.localPosition = position;
    }

    Vector3 GetOutPosition()
    {
        switch (number)
        {
            case 1:
                return Vector3.left * 500;
            case 2:
                return Vector3.down * 500;
            default:
                return Vector3.right * 500;
        }
    }

    public void ResetCashKingIsland()
    {
        wasNotSelected = false;
        isCashKing = false;
        ActivateAfterEasySteal();
        wasCaughtOnEasySteal = false;
    }

    public void ActivateAfterEasySteal()
    {
        islandRect.gameObject.Activate();
        // This 0.18 scale is the resting size that ScaleIslandDown shrinks from.
        islandRect.localScale = Vector3.one * 0.18f;
    }

    /// <summary>
    /// Rules this wrong island out after an easy steal: its button goes, the island shrinks away
    /// and is hidden once the shrink ends (1.7 s). ActivateAfterEasySteal undoes it.
    /// </summary>
    public void DeactivateOnEasySteal()
    {
        DeactivateButton();
        ScaleIslandDown();
        // 1.7 s is the tween's 1.2 s delay plus its 0.5 s duration.
        this.ExecuteDelayed(() => islandRect.gameObject.Deactivate(), 1.7f);
    }

    void ScaleIslandDown()
    {
        iTween.ScaleTo(islandRect.gameObject, iTween.Hash("scale", new Vector3(0.001f, 0.001f, 0.001f), "time", 0.5f, "delay", 1.2f, "easeType", iTween.EaseType.easeOutSine));
    }

    public void UpdateHUD(SocialInfo socialInfo, bool isVIP)
    {
        socialHudHandler.StartSocialPanel(socialInfo, isVIP, false);

        // Written after StartSocialPanel, so this island's money replaces whatever cash text the
        // panel set.
        socialHudHandler.userCash.text = NumberFormatter.ToFormattedString(money, false);
    }
}
