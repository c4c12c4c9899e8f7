/*
 * Drives the deck view in response to in-gameplay notifications. On "start.one" it wires scene
 * references. It aims the cannon at a damaged building or at a shield, resets the cannon ball when
 * an attack ends, and returns music and audio snapshot to idle on "back.attack". BackFromSteal
 * restores the deck, the pet and the quests panel after a steal sequence. The cannon aiming relies
 * on GetSceneReferences having run first, because the cannon bone is looked up there.
 */
using System;
using UnityEngine;
using Spine.Unity;
using Spine;

public class DeckController : InGamePlayNotifiable
{
    public DeckView deckView;

    public override void MVCStart()
    {
    }

    /// <summary>
    /// FindBone returns null when the skeleton has no bone with that name, leaving cannonBone null.
    /// </summary>
    public void GetSceneReferences()
    {
        deckView.CannonBallSpine = app.hudManager.cannonBallSpine;
        deckView.cannonBone = deckView.deckSpine.Skeleton.FindBone("b_cannon_codeSpin");
    }

    public override void OnInGamePlayNotification(string action, UnityEngine.Object target, params object[] data)
    {
        switch (action)
        {
            case "start.one":
                GetSceneReferences();
                break;
            case "start.two":
                break;
            case "cannon.attack":
                deckView.SetCannonToShoot();
                break;
            case "end.attack.process":
                deckView.ResetCannonBall();
                break;
            case "back.attack":
                SoundManager.instance.CrossFadeMusics("Music_Idle", true);
                SoundManager.instance.TransitionAudioSnapshots("Default", SoundManager.instance.longSnapshotTransitionTime);
                break;
            case "damage.building":
                // This payload carries the building at data[0].
                PrepareCannonForBuldingDamageDamageBuilding((BuildingBase)data[0]);
                break;
            case "hit.shield":
                // This payload carries the building at data[1], not data[0], so the two
                // notifications use different argument layouts.
                PrepareCannonForShieldDamage((BuildingBase)data[1]);
                break;
            case "shoot.to.damage":
                break;
            case "deck.travel":
                app.view.deckView.SetDeckToSpinIdle();
                break;
        }
    }

    public void BackFromSteal()
    {
        deckView.SetDeckBackFromSteal();
        deckView.EnableDeckRenderer(true);
        deckView.ShowDeck(true);
        app.view.petView.ResetPetFromSteal();
        app.view.petView.SetPetAnimation("Steal_Pos", 0, "Greet");
        app.hudManager.popUpsHandler.petQuestsPopup.UnlockPanel();
    }


    /// <summary>
    /// True only when the bottom game screen is Roulette.
    /// </summary>
    bool CanEnableRoulette()
    {
        if (app.hudManager.screenNavigationHandler.currentBottomGameScreen == BottomGameScreens.Roulette)
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// The rotation is -0.6849315 times the building's world x, not its offset from the attack
    /// island. Both the left and right branches produce the same value, and only an exact x match
    /// gives 0. Example: x = 2 gives about -1.36986.
    /// </summary>
    void PrepareCannonForBuldingDamageDamageBuilding(BuildingBase buildingBase)
    {
        Vector3 pos = new Vector3(buildingBase.transform.position.x, buildingBase.transform.position.y, buildingBase.transform.position.z);
        float whole = 0f;
        if (pos.x < app.model.IslandsModel.AttackIsland.transform.position.x)
        {
            whole = 0.6849315f;
            app.view.deckView.SetCannonRotationForDamagingBuilding(-1 * whole * pos.x, pos);
        }
        else if (pos.x > app.model.IslandsModel.AttackIsland.transform.position.x)
        {
            whole = 0.6849315f;
            app.view.deckView.SetCannonRotationForDamagingBuilding(-1 * whole * pos.x, pos);
        }
        else if (pos.x == app.model.IslandsModel.AttackIsland.transform.position.x)
        {
            app.view.deckView.SetCannonRotationForDamagingBuilding(0f, pos);
        }
    }


    /// <summary>
    /// Uses the same rotation rule as the building case, but sends it to the shield-hit rotation on
    /// the deck view.
    /// </summary>
    void PrepareCannonForShieldDamage(BuildingBase buildingBase)
    {
        Vector3 pos = new Vector3(buildingBase.transform.position.x, buildingBase.transform.position.y, buildingBase.transform.position.z);
        float whole = 0f;
        if (pos.x < app.model.IslandsModel.AttackIsland.transform.position.x)
        {
            whole = 0.6849315f;
            app.view.deckView.SetCannonRotationForHittingShield(-1 * whole * pos.x, pos);
        }
        else if (pos.x > app.model.IslandsModel.AttackIsland.transform.position.x)
        {
            whole = 0.6849315f;
            app.view.deckView.SetCannonRotationForHittingShield(-1 * whole * pos.x, pos);
        }
        else if (pos.x == app.model.IslandsModel.AttackIsland.transform.position.x)
        {
            app.view.deckView.SetCannonRotationForHittingShield(0f, pos);
        }
    }

    void CallShootToDamage()
    {
    }


    public void UnregisterInGameplayController(InGamePlayNotifiable inGamePlayController)
    {
    }
}
