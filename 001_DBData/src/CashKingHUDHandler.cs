/*
 * Runs the cash-king guessing screen of the steal flow: a row of islands, one marked isCashKing,
 * and three animators (center, scope, info) that always get the same triggers and parameters.
 * ShowHUDAndButton fills the panel and plays the show animations. SelectCashKingGuess resolves a
 * pick by crediting cash, queuing quest progress, and sequencing the sounds, effects and result
 * message. ResetCashKing restores the islands and the saved position. The easy-steal power-up
 * rules out wrong islands by stepping app.gameStatus to its ONEOFF or TWOOFF values, which
 * GetEliminatedNumber reads back when CheckForEasyStealUse reapplies them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using DBData;

public class CashKingHUDHandler : NavigableHUD
{
    public RectTransform centerTransform;
    /// <summary>
    /// Local position of objectRect, captured in Awake and again each time the HUD is shown with
    /// canShow true; ResetCashKing moves objectRect back to it.
    /// </summary>
    Vector3 initialTransform;

    /// <summary>
    /// Order matters: the tutorial setup indexes the first three entries, and GetWrongIslands keeps
    /// this order, so the easy-steal helpers rule islands out from the front.
    /// </summary>
    public List<CashKingIsland> cashKingIslands;
    public SocialHUDHandler cashKingSocialHUD;
    public TextMeshProUGUI cashKingExtraCashText;

    public GameObject cashKingPnl;
    public Animator centerAnimator;
    public Animator scopeAnimator;
    public Animator infoAnimator;

    private void Awake()
    {
        // Captured here so ResetCashKing has a position to restore even if the HUD is never shown
        // with canShow true.
        initialTransform = objectRect.GetComponent<RectTransform>().localPosition;
    }

    public override void ShowHUDAndButton(bool canShow, string easeType)
    {
        // The social panel and both cash labels come from SocialManager's current cash king; the
        // extra-cash label copies the already formatted text.
        cashKingSocialHUD.StartSocialPanel(SocialManager.instance.m_currentCashKing.SocialInfo, app.controller.subscriptionController.CheckVIPOnPurchasesInfo(SocialManager.instance.m_currentCashKing.PurchasesInfo));
        cashKingSocialHUD.userCash.text = NumberFormatter.ToFormattedString(SocialManager.instance.m_currentCashKing.Cash);
        cashKingExtraCashText.text = cashKingSocialHUD.userCash.text;

        Vector3 finalPosition = new Vector3(objectRect.localPosition.x, objectRect.localPosition.y, objectRect.localPosition.z);
        Vector3 initialPosition = new Vector3(objectRect.localPosition.x, objectRect.localPosition.y, objectRect.localPosition.z);
        if (canShow)
        {
            // Showing re-captures the resting position, so a later ResetCashKing returns
            // objectRect to wherever it was at that moment.
            initialTransform = objectRect.GetComponent<RectTransform>().localPosition;
            initialPosition = new Vector3(objectRect.localPosition.x, objectRect.localPosition.y, objectRect.localPosition.z);
            finalPosition = Vector3.forward * (-300);
        }
        else
        {
            initialPosition = new Vector3(objectRect.localPosition.x, objectRect.localPosition.y, objectRect.localPosition.z);
            finalPosition = initialTransform;
        }

        // The panel, the buttons and the show animations run for both values of canShow; only
        // isEnabled and the saved position depend on it.
        isEnabled = canShow;
        cashKingPnl.Activate();
        SetActiveCashKingButtons(true);
        centerAnimator.SetTrigger("show");
        scopeAnimator.SetTrigger("show");
        infoAnimator.SetTrigger("show");
    }

    public void DismissHUD()
    {
        cashKingPnl.Deactivate();
    }


    /// <summary>
    /// The scope animator gets exitAnother when another island follows and exit otherwise; center,
    /// info and every island's social info always exit, and the roulette sky loop starts alongside.
    /// </summary>
    public void MoveIslandToCamera(bool hasNextIsland)
    {
        if (hasNextIsland)
        {
            scopeAnimator.SetTrigger("exitAnother");
        }
        else
        {
            scopeAnimator.SetTrigger("exit");
        }
        centerAnimator.SetTrigger("exit");
        infoAnimator.SetTrigger("exit");
        for (int i = 0; i < cashKingIslands.Count; i++)
        {
            cashKingIslands[i].socialInfoAnimator.SetTrigger("exit");
        }
        app.view.rouletteView.StartSkyLoopAnimation();
    }


    private void CashKingkGo(Vector3 position)
    {
        objectRect.localPosition = position;
    }

    public void SetActiveCashKingButtons(bool active)
    {
        for (int i = 0; i < cashKingIslands.Count; i++)
        {
            cashKingIslands[i].SetActiveButton(active);
        }
    }
    public void SetInteractiveCashKingButtons(bool active)
    {
        for (int i = 0; i < cashKingIslands.Count; i++)
        {
            cashKingIslands[i].SetInteractiveButton(active);
        }
    }

    /// <summary>
    /// Called again after each easy-steal use and from CheckForEasyStealUse, so the guess buttons
    /// get their normal actions back after a power-up step.
    /// </summary>
    public void SetCashKingActions()
    {
        for (int i = 0; i < cashKingIslands.Count; i++)
        {
            cashKingIslands[i].SetButtonAction();
        }
    }

    public void ActivateTutorialChooseButtons()
    {
        // Binds the first three islands to their tutorial actions one after another, queued with
        // delays of 0.1, 0.2 and 0.2 seconds, so it needs at least three islands.
        MethodSequencer methodSequencer = new MethodSequencer();
        methodSequencer.AddToQueue(cashKingIslands[0].SetButtonActionToTutorial, 0.1f);
        methodSequencer.AddToQueue(cashKingIslands[1].SetButtonActionToTutorial, 0.2f);
        methodSequencer.AddToQueue(cashKingIslands[2].SetButtonActionToTutorial, 0.2f);
        methodSequencer.StartSequence(this);
    }


    /// <summary>
    /// The payout is cashKing.money times the roulette multiplier; for example, money 1000 at
    /// multiplier 3 credits 3000 Cash. The pet-quests panel button is made non-interactable here
    /// and stays so until ResetCashKing.
    /// </summary>
    public void SelectCashKingGuess(CashKingIsland cashKing) {
        app.hudManager.popUpsHandler.petQuestsPopup.m_panelButton.GetComponent<Button>().interactable = false;
        int currentMultiplier = app.model.RouletteModel.currentMultiplier;
        int moneyValue = cashKing.money * currentMultiplier;
        List<QuestProgress> questProgresses = new List<QuestProgress>();
        SoundManager.instance.PlaySoundEffect(AudioNames.Steal_GuessAntecipation.ToString());
        MethodSequencer methodSequencer = new MethodSequencer();
        // Dismissing the power-up HUD is the first queued step, so the power-up can't be used once
        // a guess is in.
        methodSequencer.AddToQueue(() => {
            app.hudManager.powerUpHud.Dismiss();
                },0f);
        for (int i = 0; i < cashKingIslands.Count; i++)
        {
            // Every island except the pick is flagged wasNotSelected, and the true cash king's
            // number goes to the animators. All buttons are disabled so no second guess can be
            // made.
            if (!cashKing.Equals(cashKingIslands[i]))
            {
                cashKingIslands[i].wasNotSelected = true;
            }
            if (cashKingIslands[i].isCashKing)
            {
                SetCashKing(cashKingIslands[i].number);
            }

            cashKingIslands[i].DisableButtonAction();
        }

        // All three animators get the same isWrong, userPick and pickClick so their reveal states
        // stay in step.
        centerAnimator.SetBool("isWrong", !cashKing.isCashKing);
        scopeAnimator.SetBool("isWrong", !cashKing.isCashKing);
        infoAnimator.SetBool("isWrong", !cashKing.isCashKing);

        centerAnimator.SetInteger("userPick", cashKing.number);
        scopeAnimator.SetInteger("userPick", cashKing.number);
        infoAnimator.SetInteger("userPick", cashKing.number);
        centerAnimator.SetTrigger("pickClick");
        scopeAnimator.SetTrigger("pickClick");
        infoAnimator.SetTrigger("pickClick");

        string messageID = string.Empty;

        // Every guess counts one StealAction. A hit adds CashKingHit, plus a CEasySteal
        // SpendResource when the status is not plain STEAL, STEAL2 or STEAL3; a miss adds
        // CashKingMiss.
        questProgresses.Add(new QuestProgress(QuestType.StealAction, QuestSources.Any, "Any", 1));
        if (cashKing.isCashKing)
        {
            messageID = "message_steal_getCashKing";
            questProgresses.Add(new QuestProgress(QuestType.StealAction, QuestSources.CashKingHit, "Any", 1));
            if (app.gameStatus != GameStatus.GAMEPLAY_STEAL &&
                app.gameStatus != GameStatus.GAMEPLAY_STEAL2 &&
                app.gameStatus != GameStatus.GAMEPLAY_STEAL3)
            {
                questProgresses.Add(new QuestProgress(QuestType.SpendResource, QuestSources.CashKingHit, UserResourcesKey.CEasySteal.ToString(), 1));
            }
        }
        else {
            messageID = "message_steal_missCashKing";
            questProgresses.Add(new QuestProgress(QuestType.StealAction, QuestSources.CashKingMiss, "Any", 1));
        }

        // Cash is added locally before any animation plays; the upper HUD gold display is
        // refreshed later in the queue.
        InventoryManager.instance.UpdateLocalResource(UserResourcesKey.Cash, moneyValue, false);

        // Both quest reports fire after 3 seconds; EarnResource reports the unmultiplied
        // cashKing.money, not moneyValue.
        this.ExecuteDelayed(() => app.controller.questController.EventProgress(QuestType.EarnResource, QuestSources.Steal, UserResourcesKey.Cash.ToString(), cashKing.money), 3.0f);
        int position = cashKing.number;
        this.ExecuteDelayed(app.controller.questController.EventProgress, questProgresses, 3.0f);

        // Holds the reveal order: unselected wrong islands first, then the pick if it missed. With
        // islands 0, 1, 2 and king 1, picking 2 gives [0, 2] and island 2 gets showLast; picking 1
        // also gives [0, 2] and island 2 gets showSecond. The indexing below needs at least two
        // entries.
        List<CashKingIsland> islands = new List<CashKingIsland>();

        for (int i = 0; i < cashKingIslands.Count; i++)
        {
            // Each island's social info object is activated so its reveal trigger can play.
            cashKingIslands[i].socialInfoAnimator.gameObject.Activate();

            if (cashKingIslands[i].wasNotSelected && !cashKingIslands[i].isCashKing)
            {
                islands.Add(cashKingIslands[i]);
            }
        }
        if (!cashKing.isCashKing) { 
            islands.Add(cashKing);
        }
        // The value show-up sound is queued only for islands active in the hierarchy; the trigger
        // on the second island is set either way.
        if (islands[0].gameObject.activeInHierarchy)
        {
            islands[0].socialInfoAnimator.SetTrigger("showFirst");
            methodSequencer.AddToQueue<string>(SoundManager.instance.PlaySoundEffect, "Steal_ValueShowUp", 0.5f);
        }

        if (cashKing.isCashKing)
        {
            islands[1].socialInfoAnimator.SetTrigger("showSecond");
        }
        else
        {
            islands[1].socialInfoAnimator.SetTrigger("showLast");
        }
        if (islands[1].gameObject.activeInHierarchy)
        {
            methodSequencer.AddToQueue<string>(SoundManager.instance.PlaySoundEffect, "Steal_ValueShowUp", 1.0f);
        }

        if (cashKing.isCashKing)
        {
            methodSequencer.AddToQueue<string>(SoundManager.instance.PlaySoundEffect, AudioNames.Steal_GuessCorrectly.ToString(), 0.0f);
        }
        else {
            methodSequencer.AddToQueue<string>(SoundManager.instance.PlaySoundEffect, AudioNames.Steal_GuessIncorrectly.ToString(), 0.0f);
        }
        // Stops the anticipation loop that was started at the top of this method.
        methodSequencer.AddToQueue<string>(SoundManager.instance.StopLoopingFX, AudioNames.Steal_GuessAntecipation.ToString(), 2.75f);
        // A hit plays the found-text effects at the picked island; a miss plays the missed-coins
        // effect there.
        if (cashKing.isCashKing)
        {
            methodSequencer.AddToQueue<Transform>(ActivateCashKingFoundText, cashKing.transform, 1.5f);
        }
        else {
            methodSequencer.AddToQueue<Transform>(PlayStealCoinMissFX, cashKing.transform, 1.5f);
        }
        methodSequencer.AddToQueue<string>(SoundManager.instance.PlaySoundEffect, AudioNames.Play_WinCoinsBig.ToString(), 0);

        // With a multiplier above 1, SetFlowMessage counts the message up from the base money to
        // the multiplied total. Otherwise gold is refreshed and the message shows the base money
        // directly.
        if (currentMultiplier > 1)
        {
            methodSequencer.AddToQueue(SetFlowMessage, islands, Localization.Instance.GetText(messageID), cashKing.money);
        }
        else {
            methodSequencer.AddToQueue(app.hudManager.upperHUDHandler.UpdateGold, 0.0, 2.5f);
            methodSequencer.AddToQueue(app.hudManager.popUpsHandler.BottomMessageBox.SetToCashKing, string.Format(Localization.Instance.GetText(messageID), NumberFormatter.ToFormattedString(cashKing.money)), 0);
        }
        methodSequencer.StartSequence(this);

    }

    /// <summary>
    /// Plays the indicator's move trigger, shows the message at the base cash, then plays consume
    /// and starts the count-up to cash times the current multiplier. The confirm button stays
    /// disabled until ResultValueIncreaser ends.
    /// </summary>
    private void SetFlowMessage(List<CashKingIsland> cashKingList,string localizationText, int cash) {
        int multiplier = app.model.RouletteModel.currentMultiplier;
        string messageToDisplay = string.Format(localizationText, NumberFormatter.ToFormattedString(cash));
        app.hudManager.popUpsHandler.BottomMessageBox.confirmButton.interactable = false;
        MethodSequencer methodSequencer = new MethodSequencer();
        methodSequencer.AddToQueue<string>(app.hudManager.multipleActionsIndicator.GetComponent<Animator>().SetTrigger, "move", 0);
        methodSequencer.AddToQueue<string>(app.hudManager.popUpsHandler.BottomMessageBox.SetToCashKing, messageToDisplay);
        methodSequencer.AddToQueue<string>(app.hudManager.multipleActionsIndicator.GetComponent<Animator>().SetTrigger, "consume", 1.3f);
        methodSequencer.AddToQueue(() =>
        {
            StartCoroutine(ResultValueIncreaser(cashKingList, localizationText, cash, cash * multiplier));
            app.hudManager.upperHUDHandler.UpdateGold(0);
        }, 1.3f); //So it wont consider the first increase in cash by multiple actions flow above 

        methodSequencer.StartSequence(this);
    }
    
    /// <summary>
    /// Counts the bottom message and the listed islands' cash labels from initialValue to endValue,
    /// one step per frame. It then re-enables the confirm button and hides the indicator.
    /// </summary>
    private IEnumerator ResultValueIncreaser(List<CashKingIsland> cashKingList, string localizationText, double initialValue, double endValue)
    {
        double _intervalValue = endValue - initialValue;

        // A zero gain skips the tween entirely, but still re-enables the confirm button and
        // hides the actions indicator.
        if (_intervalValue == 0)
        {
            app.hudManager.popUpsHandler.BottomMessageBox.confirmButton.interactable = true;
            app.hudManager.multipleActionsIndicator.gameObject.Deactivate();
            yield break;
        }

        // deltaTime is sampled once and reused for every step, so the count advances by a fixed
        // step rather than the actual frame times.
        float deltaTime = Time.deltaTime;
        float _timer = 0;
        // interval / (1 / deltaTime) equals interval times deltaTime, and Mathf.Lerp clamps that
        // to 0..1, so the duration lies between 0.5 and 2.5 seconds. For example, a gain of 2000
        // at deltaTime 1/60 gives 33.3, which clamps to 1, giving 2.5 seconds.
        double _timeLimit = Mathf.Lerp(0.5f, 2.5f, (float)(_intervalValue / (1 / deltaTime)));
        float _increasingValuePerFrame = Mathf.Floor((float)(_intervalValue / (1 / deltaTime)));
        string totalValueString = NumberFormatter.ToFormattedString(initialValue);
        while(_timer < _timeLimit)
        {
            _timer += deltaTime;
            // The Lerp factor is the elapsed time clamped to 1, so the shown value reaches
            // endValue once _timer reaches one second and holds there. From 1000 to 3000 it shows
            // 2000 at 0.5 seconds. Values pass through float before flooring.
            totalValueString = NumberFormatter.ToFormattedString(Mathf.FloorToInt(Mathf.Lerp((float)initialValue, (float)endValue, _timer)));
            app.hudManager.popUpsHandler.BottomMessageBox.UpdateBoxText(string.Format(localizationText, totalValueString));
            for (int i = 0; i < cashKingList.Count; i++) {
                cashKingList[i].socialHudHandler.userCash.text = totalValueString;
            }
            yield return null;
        }
        // The final text reuses the last value formatted in the loop.
        app.hudManager.popUpsHandler.BottomMessageBox.UpdateBoxText(string.Format(localizationText, totalValueString));
        app.hudManager.popUpsHandler.BottomMessageBox.confirmButton.interactable = true;
        app.hudManager.multipleActionsIndicator.gameObject.Deactivate();
        for (int i = 0; i < cashKingList.Count; i++)
        {
            cashKingList[i].socialHudHandler.userCash.text = totalValueString;
        }
    }


    /// <summary>
    /// Sends the true cash king's number to all three animators for their reveal.
    /// </summary>
    public void SetCashKing(int cashKing)
    {
        centerAnimator.SetInteger("cashKing", cashKing);
        scopeAnimator.SetInteger("cashKing", cashKing);
        infoAnimator.SetInteger("cashKing", cashKing);
    }
    /// <summary>
    /// Resets each island, hides the HUD, returns it to the saved position and re-enables the
    /// pet-quests button that SelectCashKingGuess disabled.
    /// </summary>
    public void ResetCashKing() {
        for (int i = 0; i < cashKingIslands.Count; i++)
        {
            cashKingIslands[i].ResetCashKingIsland();
        }
        objectRect.gameObject.SetActive(false);
        objectRect.localPosition = initialTransform;
        app.hudManager.popUpsHandler.petQuestsPopup.m_panelButton.GetComponent<Button>().interactable = true;
    }
    
    /// <summary>
    /// On a hit, plays the pet steal animation toward the picked island, the coin effect and the
    /// in-game notification.
    /// </summary>
    private void ActivateCashKingFoundText(Transform fxPos)
    {
        app.view.petView.SetPetStealAnimation(fxPos.position);
        PlayStealCoinFX(fxPos);
        app.InGamePlayNotify("cash.king.guess.Right");
    }

    private void PlayStealCoinFX(Transform transform) {
        app.hudManager.sceneFXManager.PlayFXOnce("StealCoins", transform.position, 3);
    }
    private void PlayStealCoinMissFX(Transform transform)
    {
        app.hudManager.sceneFXManager.PlayFXOnce("StealCoinsMissed", transform.position, 3);
    }

    /// <summary>
    /// Rules out one more wrong rival by moving the game status one step (plain to ONEOFF, ONEOFF
    /// to TWOOFF) once the server has taken the power-up; CheckForEasyStealUse applies a stored
    /// status to the islands when the steal screen opens.
    /// </summary>
    public void EliminateWrongIsland(int gemsPrice) {
        List<CashKingIsland> _wrongCashKingIslands = GetWrongIslands();
        // The power-up button is deactivated before the check; if no wrong island is left, nothing
        // else runs and the button stays deactivated.
        app.hudManager.powerUpHud.DeactivateButton();
        if (_wrongCashKingIslands.Count > 0)
        {
            // Statuses outside the switch, such as any TWOOFF value, keep the current status
            // unchanged.
            GameStatus _gameStatus = app.gameStatus;
            switch (app.gameStatus) {
                case GameStatus.GAMEPLAY_STEAL:
                    _gameStatus = GameStatus.GAMEPLAY_STEAL_ONEOFF;
                    break;
                case GameStatus.GAMEPLAY_STEAL_ONEOFF:
                    _gameStatus = GameStatus.GAMEPLAY_STEAL_TWOOFF;
                    break;
                case GameStatus.GAMEPLAY_STEAL2:
                    _gameStatus = GameStatus.GAMEPLAY_STEAL_ONEOFF2;
                    break;
                case GameStatus.GAMEPLAY_STEAL_ONEOFF2:
                    _gameStatus = GameStatus.GAMEPLAY_STEAL_TWOOFF2;
                    break;
                case GameStatus.GAMEPLAY_STEAL3:
                    _gameStatus = GameStatus.GAMEPLAY_STEAL_ONEOFF3;
                    break;
                case GameStatus.GAMEPLAY_STEAL_ONEOFF3:
                    _gameStatus = GameStatus.GAMEPLAY_STEAL_TWOOFF3;
                    break;
                case GameStatus.GAMEPLAY_STEAL5:
                    _gameStatus = GameStatus.GAMEPLAY_STEAL_ONEOFF5;
                    break;
                case GameStatus.GAMEPLAY_STEAL_ONEOFF5:
                    _gameStatus = GameStatus.GAMEPLAY_STEAL_TWOOFF5;
                    break;
            }

            // The power-up resource is charged only when gemsPrice is zero or less; a positive gem
            // price consumes none of it here. On success the status moves on and the first wrong
            // rival left is ruled out; either way the guess buttons come back and the power-up
            // stays offered until two are gone.
            InventoryManager.instance.ConsumeResourcesSetStatus(new UserResources { { UserResourcesKey.CEasySteal, (gemsPrice > 0 ? 0 : 1) } }, _gameStatus, (_success, consumedResources) => {
                if (_success)
                {
                    app.gameStatus = _gameStatus;
                    _wrongCashKingIslands[0].wasCaughtOnEasySteal = true;
                    _wrongCashKingIslands[0].DeactivateOnEasySteal();
                }
                SetCashKingActions();
                app.hudManager.powerUpHud.Use(UserResourcesKey.CEasySteal, GetEliminatedNumber() < 2);
            });
        }
    }
    
    /// <summary>
    /// Returns wrong islands not yet ruled out, in cashKingIslands order; with three islands and
    /// none ruled out, it has two entries.
    /// </summary>
    private List<CashKingIsland> GetWrongIslands() {
        List<CashKingIsland> _wrongCashKingIslands = new List<CashKingIsland>();
        for (int i = 0; i < cashKingIslands.Count; i++) {
            if (!cashKingIslands[i].isCashKing && !cashKingIslands[i].wasCaughtOnEasySteal) {
                _wrongCashKingIslands.Add(cashKingIslands[i]);
            }
        }
        return _wrongCashKingIslands;
    }

    /// <summary>
    /// Reapplies a stored easy-steal status: after restoring the button actions, it rules out as
    /// many leading wrong islands as GetEliminatedNumber reports. For example, a TWOOFF status
    /// rules out the first two.
    /// </summary>
    public void CheckForEasyStealUse() {
        SetCashKingActions();
        int _eliminatedNumber = GetEliminatedNumber();
        if (_eliminatedNumber > 0)
        {
            List<CashKingIsland> _wrongCashKingIslands = GetWrongIslands();
            for (int i = 0; i < _eliminatedNumber; i++) {
                CashKingIsland _cashKingIslandReference = _wrongCashKingIslands[i];
                _cashKingIslandReference.wasCaughtOnEasySteal = true;
                _cashKingIslandReference.DeactivateOnEasySteal();
            }
        }
        InventoryManager.instance.GetResource(UserResourcesKey.CEasySteal, (easySteal) =>
        {
            // The power-up is offered unless two rivals are already gone.
            app.hudManager.powerUpHud.Show(UserResourcesKey.CEasySteal, GetEliminatedNumber() < 2);
        }, true);
    }
    /// <summary>
    /// Maps app.gameStatus to the number of ruled-out islands: any ONEOFF value gives 1, any TWOOFF
    /// value gives 2, and every other status gives 0.
    /// </summary>
    private int GetEliminatedNumber() {
        switch (app.gameStatus) {
            case GameStatus.GAMEPLAY_STEAL_ONEOFF:
            case GameStatus.GAMEPLAY_STEAL_ONEOFF2:
            case GameStatus.GAMEPLAY_STEAL_ONEOFF3:
            case GameStatus.GAMEPLAY_STEAL_ONEOFF5:
                return 1;
            case GameStatus.GAMEPLAY_STEAL_TWOOFF:
            case GameStatus.GAMEPLAY_STEAL_TWOOFF2:
            case GameStatus.GAMEPLAY_STEAL_TWOOFF3:
            case GameStatus.GAMEPLAY_STEAL_TWOOFF5:
                return 2;
        }
        return 0;
    }
}
