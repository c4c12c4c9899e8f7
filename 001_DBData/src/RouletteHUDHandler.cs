/*
 * Moves the roulette HUD between its shown and hidden poses and drives its first appearance when
 * the game leaves construction. It sets the upgrade button and the objects it replaces to opposite
 * states, and it finishes rewarded-video rewards on the HUD. Position and scale use iTween value
 * tweens whose onupdate callbacks, RouletteGo and ScaleGuiElement, are called by name and write
 * into objectRect.
 */
using UnityEngine;
using UnityEngine.UI;

public class RouletteHUDHandler : NavigableHUD
{
    public GameObject multiplierButton = null;
    public Button islandTouchButton = null;

    public GameObject[] upgradeHideObjects;
    public GameObject upgradeButtonContainer;

    public Animator rouletteAnimator;

    /// <summary>
    /// Hiding sends the wheel two widths left and 1.5 screen heights back in z, squeezed to 0.85 in
    /// x. With a 500 wide rect on a 1920 high screen the target is (-1000, 0, -2880). Showing
    /// returns it to zero at full scale. Buttons and hold text go off first and come back only when
    /// showing, the hold text 1.2 s later.
    /// </summary>
    public override void ShowHUDAndButton(bool canShow, string easeType)
    {
        Vector3 positionOrigin = new Vector3(objectRect.anchoredPosition.x, objectRect.anchoredPosition.y, 0f);
        Vector3 positionDestiny;

        Vector3 scaleDestiny = new Vector3(0.85f, 1f, 1f);

        objectButton.Deactivate();

        app.view.deckView.ToggleHoldText(false);

        multiplierButton.Deactivate();

        SoundManager.instance.TransitionAudioSnapshots("Default", SoundManager.instance.shortSnapshotTransitionTime);

        if (canShow)
        {
            positionOrigin = new Vector3(objectRect.anchoredPosition.x, objectRect.anchoredPosition.y, objectRect.localPosition.z);
            positionDestiny = Vector3.zero;
            scaleDestiny = Vector3.one;

            ScaleRoulette(scaleDestiny);

            objectButton.Activate();

            multiplierButton.Activate();

            app.view.deckView.SetDeckToSpinMode();
            this.ExecuteDelayed(app.view.deckView.ToggleHoldText, true, 1.2f);
        }
        else
        {
            positionOrigin = new Vector3(objectRect.anchoredPosition.x, objectRect.anchoredPosition.y, 0f);
            positionDestiny = new Vector3(-objectRect.rect.width * 2, 0f, - Screen.height * 1.5f);
            scaleDestiny = new Vector3(0.85f, 1f, 1f);
            ScaleRoulette(scaleDestiny);
        }

        // isEnabled changes at once, before the one-second tween ends.
        isEnabled = canShow;

        iTween.ValueTo(objectRect.gameObject, iTween.Hash(
                       "from", positionOrigin,
                       "to", positionDestiny,
                       "time", 1f,
                       "easeType", easeType,
                       "onupdatetarget", gameObject,
                       "onupdate", "RouletteGo"));
    }

    /// <summary>
    /// Scale always eases with EaseInSine over one second, whatever ease the position tween uses.
    /// </summary>
    private void ScaleRoulette(Vector3 target)
    {
        Vector3 originScale = new Vector3(objectRect.localScale.x, objectRect.localScale.y, objectRect.localScale.z);
        iTween.ValueTo(objectRect.gameObject, iTween.Hash(
                       "from", originScale,
                       "to", target,
                       "time", 1f,
                       "easeType", "EaseInSine",
                       "onupdatetarget", gameObject,
                       "onupdate", "ScaleGuiElement"));
    }

    private void ScaleGuiElement(Vector3 position)
    {
        objectRect.localScale = position;
    }

    private void RouletteGo(Vector3 position)
    {
        objectRect.localPosition = position;
    }

    /// <summary>
    /// Upgrade button and the hide objects are set to opposite states.
    /// </summary>
    public void ToggleUpgradeButton(bool activate)
    {
        for (int i = 0; i < upgradeHideObjects.Length; i++)
        {
            upgradeHideObjects[i].SetActive(!activate);
        }
        upgradeButtonContainer.SetActive(activate);
    }

    /// <summary>
    /// Runs only while the bottom screen is Construction. It puts the wheel at the hidden pose
    /// without a tween and copies the slice chances, slice values and upgrade order from server
    /// config into the roulette model. Once the world's wheel sprites are set, it refreshes spins,
    /// fills default roulette data, moves both HUDs, records Roulette as the bottom screen and
    /// turns off touches and island action buttons.
    /// </summary>
    public void FirstShowRoulette()
    {
        if (app.hudManager.screenNavigationHandler.currentBottomGameScreen == BottomGameScreens.Construction)
        {
            SoundManager.instance.TransitionAudioSnapshots("Default", SoundManager.instance.shortSnapshotTransitionTime);

            app.view.deckView.ToggleHoldText(true);

            // Same numbers as the hidden pose in ShowHUDAndButton, applied instantly.
            objectRect.transform.position = new Vector3(-objectRect.rect.width * 2f, 0f, -Screen.height * 1.5f);
            objectRect.transform.localScale = new Vector3(0.85f, 1f, 1f);

            isEnabled = false;

            // RouletteUtils holds app in a static field; it is set here, before the wheel setup
            // below.
            RouletteUtils.app = app;

            app.model.RouletteModel.wheelSliceChances = app.serverJsonManager.GetDictionaryOfIntList("Wheel_SliceChance");
            app.model.RouletteModel.wheelSliceValues = app.serverJsonManager.GetDictionaryOfIntList("Wheel_SliceValues");
            app.model.RouletteModel.wheelUpgradeOrder = app.serverJsonManager.GetIntList("Wheel_UpgradeOrder");

            app.hudManager.screenNavigationHandler.rouletteHUDHandler.HideRoulette();
            app.view.rouletteView.cashKingSocialHUD.HideCashKing();

            app.view.rouletteView.SetRouletteSpritePerWorld(
                () =>
                {
                    app.view.rouletteView.SetUpSpinCounterSlider();
                    app.view.rouletteView.SetTimerBGColor();

                    app.controller.rouletteController.CheckSpinsStatus(false);

                    app.model.RouletteModel.FillRouletteData(RouletteType.Default);

                    app.view.rouletteView.UpdateSpinsValueHUD(false);

                    MoveObject();
                    app.hudManager.screenNavigationHandler.constructionHUDManager.isEnabled = true;
                    app.hudManager.screenNavigationHandler.constructionHUDManager.MoveObject();

                    // Set only inside the callback, so until the sprites are set the bottom screen
                    // still reads Construction and another call would pass the check again.
                    app.hudManager.screenNavigationHandler.currentBottomGameScreen = BottomGameScreens.Roulette;

                    app.hudManager.interactionManager.DisableAllTouches();
                    app.model.IslandsModel.PlayerIsland.DisableActionButtons();

                    SoundManager.instance.PlaySoundEffect(AudioNames.Play_TransitionBuildToRoulette.ToString());
                });
        }
    }

    public void HideRoulette()
    {
        rouletteAnimator.SetTrigger("Hide");
    }

    public void ShowRoulette()
    {
        rouletteAnimator.SetTrigger("Show");
    }

    /// <summary>
    /// Ends a claimed rewarded video: the wallet the server returned becomes the local one, the
    /// HUD counter of the granted resource counts up by amount (spins with their earn effect), the
    /// reward popup closes and the bunny leaves, which restarts the offer loop. WatchAd took the
    /// touches away; they come back here.
    /// </summary>
    public void DisplayRewardedVideo(DBData.UserResourcesKey resource, int amount, DBData.UserResources userResources)
    {
        InventoryManager.instance.UpdateAllLocalResources(userResources, false);

        if (resource == DBData.UserResourcesKey.Cash)
        {
            app.hudManager.upperHUDHandler.UpdateGold(amount);
        }
        else if (resource == DBData.UserResourcesKey.Gems)
        {
            app.hudManager.upperHUDHandler.UpdateGems(amount);
        }
        else if (resource == DBData.UserResourcesKey.Shields)
        {
            // Shields ignore amount and only refresh the shield display; keys other than these
            // four get only the wallet update above.
            app.hudManager.upperHUDHandler.UpdateShield();
        }
        else if (resource == DBData.UserResourcesKey.Spins)
        {
            app.view.rouletteView.ShowEarnSpinsFromRoulette(amount);
            app.view.rouletteView.UpdateSpinsValueHUD(false);
        }

        app.view.rewardVideoView.popUp.gameObject.Deactivate();
        app.view.rewardVideoView.MoveBunnyUp();

        app.hudManager.interactionManager.EnableAllTouches();
    }
}
