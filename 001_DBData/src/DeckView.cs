/*
 * Drives the deck, balloon and multiplier Spine skeletons through the game's mode changes (spin,
 * build, attack, steal), and animates the cannon and cannon ball during an attack. Each mode
 * method sets a one-shot transition on track 0 and queues a looping idle behind it, using the
 * shared Set and Add helpers at the end of the class. An attack runs two coroutines side by side:
 * one turns the cannon bone and then notifies the game, while the other waits, plays the shot
 * effect and flies the ball along an eased path before notifying that the attack has ended.
 * ResetCannonBall returns the ball and the cannon bone to rest for the next shot.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Spine.Unity;
using Spine;
using UnityEngine;
using UnityEngine.UI;

public class DeckView : MVCElement
{
    public SkeletonAnimation balloonSpine;
    public SkeletonAnimation deckSpine;
    public SkeletonAnimation multiplierSpine;
    public SkeletonGraphic cannonBallSpine;

    /// <summary>
    /// The aim coroutines tween this bone's rotation, and PlayCannonShootFX uses its world position
    /// and rotation to place the shot particle.
    /// </summary>
    [SerializeField]
    public Bone cannonBone;

    public Spine.Unity.SkeletonGraphic CannonBallSpine
    {
        get
        {
            return cannonBallSpine;
        }
        set
        {
            cannonBallSpine = value;
        }
    }

    public FXManager deckFX;
    public Vector3 deckOriginalPosition;
    public List<UnityEngine.Animation> deckAnimations;
    public GameObject petSpot;
    public GameObject holdText;
    public GameObject multiplierWarningContainer;
    /// <summary>
    /// SetCannonToShoot reads this to pick the power-shot cannon animation, and clears it again 2.5
    /// seconds after firing.
    /// </summary>
    public bool isOnPowerShotMode = false;
    public VipPassHUDItem vipPassHUDItem;
    /// <summary>
    /// Holds the live multiplier warnings, at most three. Each warning removes itself through its
    /// destroyer callback when it is destroyed.
    /// </summary>
    List<GameObject> warningPool = new List<GameObject>();

    /// <summary>
    /// Puts the ball back in its idle pose and plays the shoot animation on deck and balloon, then
    /// queues the looping cannon idle behind it.
    /// </summary>
    public void SetCannonToShoot()
    {
        CannonBallSpine.Initialize(false);

        CannonBallSpine.AnimationState.SetAnimation(0, "cannonBall_idle", false);

        if (isOnPowerShotMode)
        {
            SetDeckBaloonAnimation(0, "cannon_shoot_powerShot", false);
            this.ExecuteDelayed(SetPowerShotFalse, 2.5f);
        }
        else
        {
            SetDeckBaloonAnimation(0, "cannon_shoot", false);
        }

        AddDeckBaloonAnimation(0, "cannon_idle", true, 0);
    }

    void SetPowerShotFalse()
    {
        isOnPowerShotMode = false;
    }

    /// <summary>
    /// Moves the CannonShoot particle to the cannon bone's world position and angle before playing
    /// it, so the blast starts where the cannon currently aims. It also stops the PowerShotReady
    /// particles left over from LoadPowerShot.
    /// </summary>
    void PlayCannonShootFX()
    {
        FX fxShoot = deckFX.GetFXByName("CannonShoot");
        RectTransform particleShoot = fxShoot.particleOnScene.GetComponent<RectTransform>();
        particleShoot.position = cannonBone.GetWorldPosition(deckSpine.transform);
        particleShoot.localRotation = Quaternion.Euler(0, 0, cannonBone.Rotation);

        deckFX.PlayFXOnScene("CannonShoot");
        deckFX.StopAllParticles(deckFX.GetFXByName("PowerShotReady").particleReference);
    }

    public void ToggleHoldText(bool setActive)
    {
        // The text is hidden first, so below the AutoSpin island requirement it stays off whatever
        // setActive says. For example, with setActive true and a lower island number, nothing is
        // shown.
        holdText.Deactivate();
        if (app.model.IslandsModel.PlayerIsland.IslandNumber >= Constants.UnlockIslandRequirement.AutoSpin)
        {
            holdText.SetActive(setActive);
        }
    }

    public void ShowMultiplierWarning()
    {
        // Up to three warnings are created. Once three exist, the oldest one (index 0) is
        // restarted instead of adding a fourth.
        if (warningPool.Count < 3)
        {
            GameObject warning = Instantiate(app.inGameObjectReferences.multiplierWarningPrefab, multiplierWarningContainer.transform);
            warning.transform.localPosition = Vector3.zero;
            warning.transform.localScale = Vector3.one;

            // The destroyer callback takes the warning out of the pool, so the count drops and a
            // new warning can be created later.
            warning.GetComponent<GameObjectDestroyer>().destroyCB = () =>
            {
                warningPool.Remove(warning);
            };
            warningPool.Add(warning);
        }
        else
        {
            // Resetting the destroyer and switching the object off and on replays the existing
            // warning through its disable and enable cycle.
            warningPool[0].GetComponent<GameObjectDestroyer>().ResetDestroyer();
            warningPool[0].Deactivate();
            warningPool[0].Activate();
        }
    }

    public void SetDeckToSpinIdle()
    {
        SoundManager.instance.TransitionAudioSnapshots("Default", SoundManager.instance.shortSnapshotTransitionTime, false);
        SetDeckBaloonAnimation(0, "spinButton_appear", false);
        AddDeckBaloonAnimation(0, "spinButton_idle", true, 0);

        SoundManager.instance.PlaySoundEffect("Play_TransitionSpinButtonAppear");
    }

    public void SetDeckToTravelBack()
    {
        SetDeckBaloonAnimation(0, "travel", false);
        AddDeckBaloonAnimation(0, "spinButton_idle", true, 0);
    }

    public void SetDeckToAttackMode()
    {
        cannonBallSpine.Initialize(false);
        LoadCannon();
        app.view.petView.SetPetAnimation("Greet", 2);

        // The animation name is built from the current multiplier, so 3 gives x3_to_disabled.
        // SetDeckBackFromAttack and SetDeckBackFromSteal play the matching disabled_to_x3.
        SetMultiplierAnimation(0, "x" + app.model.RouletteModel.currentMultiplier + "_to_disabled", false);
    }

    void LoadCannon()
    {
        // Shows the ball again and plays its load animation while the cannon appears on deck and
        // balloon.
        SetDeckBaloonAnimation(0, "cannon_appear", false);
        AddDeckBaloonAnimation(0, "cannon_idle", true, 0);
        SoundManager.instance.PlaySoundEffect(AudioNames.Attack_ButtonChangeToCannon.ToString());
        CannonBallSpine.gameObject.SetActive(true);
        CannonBallSpine.AnimationState.SetAnimation(0, "cannonBall_load", false);
    }

    public void LoadPowerShot()
    {
        SetDeckBaloonAnimation(0, "cannon_load_powerShot", false);
        AddDeckBaloonAnimation(0, "cannon_idle_powerShot", true, 0);

        // The effects are staggered, active at 1.2 s and ready at 1.8 s, to follow the load
        // animation. PlayCannonShootFX stops the ready particles when the shot fires.
        this.ExecuteDelayed(deckFX.PlayFX, "PowerShotActive", 1.2f);
        this.ExecuteDelayed(deckFX.PlayFX, "PowerShotReady", 1.8f);

        SoundManager.instance.PlaySoundEffect("Attack_PowerActivate");

        CannonBallSpine.gameObject.SetActive(true);
        CannonBallSpine.AnimationState.SetAnimation(0, "cannonBall_load_powerShot", false);
    }

    public void SetDeckBackFromAttack()
    {
        SoundManager.instance.PlaySoundEffect(AudioNames.Attack_TransitionBackToRoulette.ToString());
        SetDeckBaloonAnimation(0, "cannon_desappear", false);
        AddDeckBaloonAnimation(0, "spinButton_idle", true, 0);
        SetMultiplierAnimation(0, "disabled_to_x" + app.model.RouletteModel.currentMultiplier, false);
    }

    public void SetDeckToSpinMode()
    {
        AddDeckBaloonAnimation(0, "spinButton_idle", true, 0);
    }

    public void SetDeckBackFromSteal()
    {
        SetDeckBaloonAnimation(0, "scope_desappear", false);
        AddDeckBaloonAnimation(0, "spinButton_idle", true, 0);
        SetMultiplierAnimation(0, "disabled_to_x" + app.model.RouletteModel.currentMultiplier, false);
    }

    public void SetDeckToBuildMode()
    {
        SetDeckBaloonAnimation(0, "buildButton_appear", false);
        AddDeckBaloonAnimation(0, "buildButton_idle", true, 0);
        // Animator triggers stay set until something consumes them. The other sky triggers are
        // cleared first so a leftover one cannot fire after moveSkyToBuild.
        app.view.rouletteView.skyAnimator.ResetTrigger("toBuildIdle");
        app.view.rouletteView.skyAnimator.ResetTrigger("moveSkyToIdle");
        app.view.rouletteView.skyAnimator.ResetTrigger("moveSkyToBuild");
        app.view.rouletteView.skyAnimator.SetTrigger("moveSkyToBuild");
    }

    public void SetDeckToSpinFromBuildMode()
    {
        SetDeckBaloonAnimation(0, "buildButton_desappear", false);
        AddDeckBaloonAnimation(0, "spinButton_idle", true, 0);
    }

    public void SetDeckToBuildIdle()
    {
        SetDeckBaloonAnimation(0, "buildButton_idle", true);

        app.view.petView.DeactivatePet();
    }

    public void SetDeckToStealMode()
    {
        SetDeckBaloonAnimation(0, "scope_appear", false);
        app.view.petView.SetPetPreStealAnimation();
        SoundManager.instance.PlaySoundEffect(AudioNames.Steal_ButtonChangeToScope.ToString());
        SetMultiplierAnimation(0, "x" + app.model.RouletteModel.currentMultiplier + "_to_disabled", false);
    }

    /// <summary>
    /// Hides the ball and starts the aim and flight coroutines together. The flight waits 1.76 s,
    /// which is after the roughly one-second aim has finished, before the ball appears.
    /// </summary>
    public void SetCannonRotationForDamagingBuilding(float rotation, Vector3 cannonBallFinalPosition)
    {
        CannonBallSpine.gameObject.SetActive(false);
        StartCoroutine(Co_SetCannonRotationForDamagingBuilding(rotation));
        StartCoroutine(Co_MoveCannonBallForDamagingBuilding(cannonBallFinalPosition));
    }

    /// <summary>
    /// Uses the same coroutine pair as the building shot, but the cannon swings back to angle 0 and
    /// the ball flies toward the attacked island's position, then bounces off the shield.
    /// </summary>
    public void SetCannonRotationForHittingShield(float rotation, Vector3 cannonBallFinalPosition)
    {
        CannonBallSpine.gameObject.SetActive(false);
        StartCoroutine(Co_SetCannonRotationForHittingShield(0));
        StartCoroutine(Co_MoveCannonBallForHittingShield(app.model.IslandsModel.AttackIsland.transform.position));
    }

    /// <summary>
    /// Moves the cannon bone from its current angle to newRotation in about one second. The timer
    /// grows by deltaTime each frame and is clamped at 1, so the last step lands exactly on the
    /// target. After that, the game is told to shoot.
    /// </summary>
    IEnumerator Co_SetCannonRotationForDamagingBuilding(float newRotation)
    {
        float _initalPosition = cannonBone.Rotation;
        float _speed = 1f;
        float _oneSecondTimer = 0;

        SoundManager.instance.PlaySoundEffect(AudioNames.Attack_CannonRotate.ToString());
        while (_oneSecondTimer < 1)
        {
            _oneSecondTimer += Time.deltaTime * _speed;
            if (_oneSecondTimer > 1)
            {
                _oneSecondTimer = 1f;
            }
            cannonBone.Rotation = Mathf.Lerp(_initalPosition, newRotation, _oneSecondTimer);
            yield return new WaitForEndOfFrame();
        }

        ShootToDamage();
    }

    void ShootToDamage()
    {
        app.InGamePlayNotify("shoot.to.damage");
        app.InGamePlayNotify("cannon.attack");
    }

    /// <summary>
    /// Flies the ball from the cannon to finalPosition in about 1.2 seconds, because the timer
    /// grows by deltaTime / 1.2 each frame. At 60 fps that is about 0.0139 per frame, or roughly 72
    /// frames.
    /// </summary>
    IEnumerator Co_MoveCannonBallForDamagingBuilding(Vector3 finalPosition)
    {
        yield return new WaitForSeconds(1.76f);
        PlayCannonShootFX();
        CannonBallSpine.gameObject.Activate();
        float _speed = 1f;
        float _oneSecondTimer = 0;
        // Both ends of the path are shifted down by the ball's rect height, and the target by 1.6
        // times that height, so the path is offset from the raw transform positions.
        Vector3 _currentPosition = new Vector3(CannonBallSpine.transform.position.x, CannonBallSpine.transform.position.y, CannonBallSpine.transform.position.z) + GetCannonBallHeightDiference();
        Vector3 _finalPosition = finalPosition + GetCannonBallHeightDiference() * 1.6f;
        float _xPos = CannonBallSpine.transform.position.x;
        CannonBallSpine.AnimationState.SetAnimation(0, "cannonBall_attack", false);
        while (_oneSecondTimer < 1)
        {
            _oneSecondTimer += Time.deltaTime / (_speed * 1.2f);
            if (_oneSecondTimer > 1)
            {
                _oneSecondTimer = 1f;
            }
            if (_oneSecondTimer > 0.1f)
                CannonBallSpine.enabled = true;

            // Each axis is eased separately with OutCubic over the normalized time. The ball
            // starts at the cannon when the timer is 0 and reaches the target when it is 1.
            float _yPos = OutCubic(_oneSecondTimer, _currentPosition.y, _finalPosition.y - _currentPosition.y, 1f);
            _xPos = OutCubic(_oneSecondTimer, _currentPosition.x, _finalPosition.x - _currentPosition.x, 1f);
            float _zPos = OutCubic(_oneSecondTimer, _currentPosition.z, _finalPosition.z - _currentPosition.z, 1f);
            CannonBallSpine.transform.position = new Vector3(_xPos, _yPos, _zPos);
            yield return new WaitForEndOfFrame();
        }

        // Reaching this point means the timer hit 1 and the ball is at the target. The hit
        // notification follows, then the end-of-attack notification, which carries finalPosition.
        app.view.petView.SetPetAnimation("Jump");
        app.InGamePlayNotify("cannon.ball.hit.builing");
        app.InGamePlayNotify("end.attack.process", null, finalPosition);
    }

    /// <summary>
    /// Works like the building aim, but waits another 0.4 s after the turn before notifying the
    /// shield shot.
    /// </summary>
    IEnumerator Co_SetCannonRotationForHittingShield(float newRotation)
    {
        float _initalPosition = cannonBone.Rotation;
        float _speed = 1;
        float _oneSecondTimer = 0;
        while (_oneSecondTimer < 1)
        {
            _oneSecondTimer += Time.deltaTime * _speed;
            if (_oneSecondTimer > 1)
            {
                _oneSecondTimer = 1;
            }
            cannonBone.Rotation = Mathf.Lerp(_initalPosition, newRotation, _oneSecondTimer);
            yield return new WaitForEndOfFrame();
        }

        yield return new WaitForSeconds(0.4f);

        ShootToDamageShield();
    }

    void ShootToDamageShield()
    {
        app.InGamePlayNotify("shoot.to.damage.shield");
        app.InGamePlayNotify("cannon.attack");
    }

    /// <summary>
    /// Moves the ball in two stages against the shield. After the same 1.76 s wait and a 0.4 s
    /// pause, the ball flies toward a point 20 units above the target but stops at 0.7 of the path,
    /// then falls from there.
    /// </summary>
    IEnumerator Co_MoveCannonBallForHittingShield(Vector3 finalPosition)
    {
        yield return new WaitForSeconds(1.76f);
        float _speed = 1f;
        float _oneSecondTimer = 0;
        Vector3 _currentPosition = new Vector3(CannonBallSpine.transform.position.x, CannonBallSpine.transform.position.y, CannonBallSpine.transform.position.z);
        Vector3 _finalPosition = new Vector3(finalPosition.x, finalPosition.y + 20, finalPosition.z) + GetCannonBallHeightDiference();
        float _xPos = CannonBallSpine.transform.position.x;
        // The shield hit is announced before the ball is shown, during the 0.4 s pause.
        app.InGamePlayNotify("cannon.ball.hit.shield");
        yield return new WaitForSeconds(0.4f);

        PlayCannonShootFX();

        CannonBallSpine.gameObject.Activate();
        CannonBallSpine.AnimationState.SetAnimation(0, "cannonBall_blocked", false);

        // Stopping when the timer reaches 0.7 (about 0.84 s) leaves the ball short of the shield
        // point, which is where the fall begins.
        while (_oneSecondTimer < 0.7)
        {
            _oneSecondTimer += Time.deltaTime / (_speed * 1.2f);
            if (_oneSecondTimer > 1)
            {
                _oneSecondTimer = 1f;
            }
            float _yPos = OutCubic(_oneSecondTimer, _currentPosition.y, _finalPosition.y - _currentPosition.y, 1f);
            _xPos = OutCubic(_oneSecondTimer, _currentPosition.x, _finalPosition.x - _currentPosition.x, 1f);
            float _zPos = OutCubic(_oneSecondTimer, _currentPosition.z, _finalPosition.z - _currentPosition.z, 1f);
            CannonBallSpine.transform.position = new Vector3(_xPos, _yPos, _zPos);
            yield return new WaitForEndOfFrame();
        }

        // The second stage restarts the timer from the ball's current spot. It targets y = -120,
        // scales x by 1.2 and keeps z.
        _oneSecondTimer = 0;
        _currentPosition = CannonBallSpine.transform.position;
        _finalPosition = new Vector3(CannonBallSpine.transform.position.x * 1.2f, -120, CannonBallSpine.transform.position.z);


        if (app.view.deckView.isOnPowerShotMode)
        {
            app.model.IslandsModel.AttackIsland.ShieldGO.GetComponent<ShieldAnimations>().PlaySound();
        }
        else
        {
            app.model.IslandsModel.AttackIsland.ShieldGO.GetComponent<ShieldAnimations>().PlaySound();
        }
        while (_oneSecondTimer < 1)
        {
            _oneSecondTimer += Time.deltaTime / (_speed * 1.2f);
            if (_oneSecondTimer > 1)
            {
                _oneSecondTimer = 1f;
            }
            // InElastic shapes the fall on y, while x moves linearly with NoEasing and z stays
            // fixed.
            float _yPos = InElastic(_oneSecondTimer, _currentPosition.y, _finalPosition.y - _currentPosition.y, 1f);
            _xPos = NoEasing(_oneSecondTimer, _currentPosition.x, _finalPosition.x - _currentPosition.x, 1f);
            CannonBallSpine.transform.position = new Vector3(_xPos, _yPos, CannonBallSpine.transform.position.z);
            yield return new WaitForEndOfFrame();
        }

        // Unlike the building shot, this end-of-attack notification carries no position.
        app.InGamePlayNotify("end.attack.process");
    }

    /// <summary>
    /// Turns the cannon bone back to angle 0 over about one second. ResetCannonBall starts this
    /// coroutine.
    /// </summary>
    IEnumerator Co_MoveCannonToCenter()
    {
        float _initalPosition = cannonBone.Rotation;
        float _speed = 1;
        float _oneSecondTimer = 0;
        while (_oneSecondTimer < 1)
        {
            _oneSecondTimer += Time.deltaTime * _speed;
            if (_oneSecondTimer > 1)
            {
                _oneSecondTimer = 1;
            }
            cannonBone.Rotation = Mathf.Lerp(_initalPosition, 0f, _oneSecondTimer);
            yield return new WaitForEndOfFrame();
        }
    }

    /// <summary>
    /// Easing polynomial in normalized time t/d; the compound assignment divides t by d before it
    /// is squared. It returns b at t = 0 and about b + c at t = d, because the coefficients sum to
    /// 0.9999.
    /// </summary>
    float OutCubic(float t, float b, float c, float d)
    {
        float ts = (t /= d) * t;
        float tc = ts * t;
        return b + c * (2.8975f * tc * ts + -6.7925f * ts * ts + 7.8949f * tc + -9 * ts + 6 * t);
    }

    /// <summary>
    /// Has the same form as OutCubic with different coefficients. They sum to 1.0, so t = d gives b
    /// + c. Intermediate values can leave the range: at t = 0.1 the factor is about -0.08, so the
    /// ball first moves slightly the opposite way.
    /// </summary>
    float InElastic(float t, float b, float c, float d)
    {
        float ts = (t /= d) * t;
        float tc = ts * t;
        return b + c * (8.4f * tc * ts + -23.3f * ts * ts + 20.7f * tc + -4.2f * ts + -0.6f * t);
    }

    /// <summary>
    /// Linear interpolation from b to b + c as t goes from 0 to d.
    /// </summary>
    float NoEasing(float t, float b, float c, float d)
    {
        return b + c * (t /= d);
    }

    /// <summary>
    /// Returns a downward offset equal to the ball rect's height. For example, a rect 50 units tall
    /// gives (0, -50, 0).
    /// </summary>
    Vector3 GetCannonBallHeightDiference()
    {
        return Vector3.up * -CannonBallSpine.GetComponent<RectTransform>().rect.height;
    }

    /// <summary>
    /// Puts the ball back at its local origin, hides it, and starts turning the cannon back to
    /// angle 0.
    /// </summary>
    public void ResetCannonBall()
    {
        CannonBallSpine.Initialize(false);
        CannonBallSpine.GetComponent<RectTransform>().transform.localPosition = Vector3.zero;
        CannonBallSpine.gameObject.Deactivate();
        StartCoroutine(Co_MoveCannonToCenter());
    }

    /// <summary>
    /// iTween MoveBy treats amount as an offset. The deck therefore moves by the camera position
    /// minus 20 along z, not to that position, over 2 s with exponential in-out easing.
    /// </summary>
    void MoveDeckTocCamera()
    {
        Vector3 _toCamera = Camera.main.transform.position - Vector3.forward * 20;

        iTween.MoveBy(deckSpine.gameObject, iTween.Hash("amount", _toCamera, "time", 2f, "easeType", iTween.EaseType.easeInOutExpo));
    }

    /// <summary>
    /// Flips the deck's visibility based on its current state in the hierarchy. The pet follows the
    /// deck, but it is only shown again when the active pet's level is above 0.
    /// </summary>
    public void ToogleDeckActive()
    {
        bool deckIsEnabled = deckSpine.gameObject.activeInHierarchy;
        deckSpine.gameObject.SetActive(!deckIsEnabled);
        if (deckIsEnabled)
        {
            app.view.petView.DeactivatePet();
        }
        else
        {
            if (app.controller.petController.GetPetTypeUserPet(app.model.UserModel.activePet).Level > 0)
            {
                app.view.petView.ActivatePet();
            }
        }

        balloonSpine.gameObject.SetActive(!deckIsEnabled);
        multiplierSpine.gameObject.SetActive(!deckIsEnabled);

        // The idle for the current multiplier (for example idle_x2) is queued whether the deck was
        // just shown or just hidden.
        AddMultiplierAnimation(0, "idle_x" + app.model.RouletteModel.currentMultiplier, false, 0);
    }

    public void ShowDeck(bool show)
    {
        if (show)
        {
            deckSpine.gameObject.Activate();
            balloonSpine.gameObject.Activate();
            multiplierSpine.gameObject.Activate();
        }
        else
        {
            deckSpine.gameObject.Deactivate();
            balloonSpine.gameObject.Deactivate();
            multiplierSpine.gameObject.Deactivate();
        }
    }

    public void EnableDeckRenderer(bool state)
    {
        deckSpine.GetComponent<MeshRenderer>().enabled = state;
    }

    /// <summary>
    /// The Set helpers replace whatever plays on the track and call Update(0) so the new pose is
    /// applied at once. The Add helpers only queue behind the current entry.
    /// </summary>
    public void SetMultiplierAnimation(int index, string name, bool loop)
    {
        multiplierSpine.Initialize(false);
        multiplierSpine.AnimationState.SetAnimation(index, name, loop);
        multiplierSpine.AnimationState.Update(0);
    }

    public void AddMultiplierAnimation(int index, string name, bool loop, float delay)
    {
        multiplierSpine.AnimationState.AddAnimation(index, name, loop, delay);
        multiplierSpine.AnimationState.Update(0);
    }

    /// <summary>
    /// Deck and balloon get the same animation name and track, which keeps the two skeletons in
    /// step. Each skeleton must contain an animation with that name.
    /// </summary>
    public void SetDeckBaloonAnimation(int index, string name, bool loop)
    {
        deckSpine.Initialize(false);
        balloonSpine.Initialize(false);
        deckSpine.AnimationState.SetAnimation(index, name, loop);
        balloonSpine.AnimationState.SetAnimation(index, name, loop);
        deckSpine.Update(0);
        balloonSpine.Update(0);
    }

    public void SetDeckAnimation(int index, string name, bool loop)
    {
        deckSpine.Initialize(false);
        deckSpine.AnimationState.SetAnimation(index, name, loop);
        deckSpine.Update(0);
    }

    public void AddDeckBaloonAnimation(int index, string name, bool loop, float delay)
    {
        deckSpine.AnimationState.AddAnimation(index, name, loop, delay);
        balloonSpine.AnimationState.AddAnimation(index, name, loop, delay);
    }

    public void AddDeckAnimation(int index, string name, bool loop, float delay)
    {
        deckSpine.AnimationState.AddAnimation(index, name, loop, delay);
    }
}
