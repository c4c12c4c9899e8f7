/*
 * Drives the construction screen's island panel and its Spine ribbon. The panel moves by iTween
 * value tweens whose onupdate callbacks, IslandGo and BackFromUpgrade, write each interpolated
 * vector into objectRect.localPosition. Hiding and sliding both return to the position captured in
 * Awake. ShowHUDAndButton brings the panel to centerTransform and switches the deck into build
 * mode, while MoveOut and MoveIslandOut slide it sideways and back. The building- and
 * island-complete sequences reuse the one ribbon skeleton, move the shared ribbon text under it
 * and play effects through playerIslandFXManager; the island sequence also spawns a back ribbon
 * clone that EndIslandCompleteAnimation destroys.
 */
using UnityEngine;
using Spine.Unity;
using TMPro;

public class ConstructionHUDHandler : NavigableHUD
{
    /*-------------------- Properties --------------------*/
    public RectTransform centerTransform;
    /// <summary>
    /// Local position of objectRect read in Awake. Hiding and MoveOut(false) return here and
    /// MoveOut(true) offsets from it, so it must be read before any tween has moved the panel.
    /// </summary>
    private Vector3 initialTransform;
    public SkeletonGraphic ribbonAndBuilderSpine;
    public GameObject advanceButton;
    /// <summary>
    /// True after MoveOut(true) has sent the panel to the right; MoveIslandOut reads it to pick the
    /// opposite direction next time.
    /// </summary>
    private bool canMoveOutScreen;
    public FXManager playerIslandFXManager;
    public TextMeshProUGUI ribbonTextMessage;
    public TextMeshProUGUI welcomeToIslandText;
    public GameObject xMarksSpotsPrefab;
    /// <summary>
    /// Clone made by SetupBackRibbon for the island-complete sequence and destroyed by
    /// EndIslandCompleteAnimation.
    /// </summary>
    private GameObject backCompleteRibbon;
    public Spine.Bone ribbonBone;

    /*-------------------- Methods --------------------*/
#region implemented methods

    private void Awake()
    {
        this.initialTransform = this.objectRect.GetComponent<RectTransform>().localPosition;
        // Builds the skeleton so the next line has a Skeleton to search for the bone.
        this.ribbonAndBuilderSpine.Initialize(false);
        this.ribbonBone = this.ribbonAndBuilderSpine.Skeleton.FindBone("b_text");
    }

    public void MoveIslandOut()
    {
        // Works as a toggle: a panel last sent out comes back to initialTransform, otherwise it
        // slides 1200 units to the right of it.
        if (this.canMoveOutScreen)
            this.MoveOut(false, "EaseInSine"); // goes in
        else
            this.MoveOut(true, "EaseOutSine"); // goes out
    }

    /// <summary>
    /// Showing tweens from wherever the panel is to centerTransform and enables the build button
    /// and deck build mode. Hiding always starts from the center, not the current position, and
    /// returns to initialTransform after turning the button off and putting the deck back to spin
    /// mode. The tween waits 0.2 s and runs 0.8 s, while isEnabled changes at once, before the
    /// motion ends.
    /// </summary>
    public override void ShowHUDAndButton(bool canShow, string easeType)
    {
        Vector3 from = new Vector3(objectRect.localPosition.x, objectRect.localPosition.y, objectRect.localPosition.z);
        Vector3 to;
        if (canShow)
        {
            from = new Vector3(objectRect.localPosition.x, objectRect.localPosition.y, objectRect.localPosition.z);
            to = centerTransform.localPosition;

            this.ExecuteDelayed(this.ActivateBuildButton, 0);
        }
        else
        {
            from = centerTransform.localPosition;
            to = initialTransform;

            objectButton.Deactivate();
            app.view.deckView.SetDeckToSpinFromBuildMode();
        }

        isEnabled = canShow;

        // iTween calls the method named by onupdate on onupdatetarget with each interpolated
        // Vector3, so IslandGo must keep its name and its single Vector3 parameter.
        iTween.ValueTo(objectRect.gameObject, iTween.Hash(
            "from", from,
            "to", to,
            "time", 0.8f,
            "delay", 0.2f,
            "easeType", easeType,
            "onupdatetarget", this.gameObject, "onupdate", "IslandGo"));
    }

    public void UpdateRepairButtons()
    {
        // Enables the repair button on every building base of the player's island; reached through
        // ActivateButton each time the panel is shown.
        for (int i = 0; i < app.model.IslandsModel.PlayerIsland.BuildingBases.Count; i++)
        {
            app.model.IslandsModel.PlayerIsland.BuildingBases[i].EnableRepairButton();
        }
    }

    private void ActivateButton()
    {
        objectButton.Activate();
        this.UpdateRepairButtons();
    }

    private void ActivateBuildButton()
    {
        this.ActivateButton();
        app.view.deckView.SetDeckToBuildMode();
    }

    private void IslandGo(Vector3 position)
    {
        this.objectRect.localPosition = position;
    }


    /// <summary>
    /// Sliding out targets initialTransform plus 1200 along x, so a home of (0, 40, 0) gives (1200,
    /// 40, 0); sliding back targets initialTransform. Both start from the current position and take
    /// 0.8 s with no delay, and canMoveOutScreen records the direction before the motion starts.
    /// </summary>
    public void MoveOut(bool canMoveOut, string easeType)
    {
        Vector3 from = new Vector3(objectRect.localPosition.x, objectRect.localPosition.y, objectRect.localPosition.z);
        Vector3 to;
        if (canMoveOut)
        {
            from = new Vector3(objectRect.localPosition.x, objectRect.localPosition.y, objectRect.localPosition.z);
            to = initialTransform + Vector3.right * 1200;
        }
        else
        {
            from = objectRect.localPosition;
            to = initialTransform;
        }

        canMoveOutScreen = canMoveOut;

        iTween.ValueTo(objectRect.gameObject, iTween.Hash(
            "from", from,
            "to", to,
            "time", 0.8f,
            "easeType", easeType,
            "onupdatetarget", this.gameObject, "onupdate", "IslandGo"));
    }

    public void PlayBuilderAnimation(Vector3 position)
    {

        // Spawns a throwaway copy of the ribbon skeleton for the build overlay, leaving the shared
        // ribbon untouched.
        SkeletonGraphic newSkeletonGraphic = Instantiate(this.ribbonAndBuilderSpine, transform, false);

        // The SetRibbonText methods parent the message under the ribbon skeleton, so the copy may
        // carry it; it is removed so the overlay shows no text.
        if (newSkeletonGraphic.GetComponentInChildren<TextMeshProUGUI>())
            Destroy(newSkeletonGraphic.GetComponentInChildren<TextMeshProUGUI>().gameObject);

        newSkeletonGraphic.gameObject.Activate();
        // Position is set in world space before reparenting; SetParent keeps world position by
        // default, so the copy stays at the given point under the ribbon's parent.
        newSkeletonGraphic.transform.position = position;
        newSkeletonGraphic.transform.SetParent(this.ribbonAndBuilderSpine.transform.parent);
        newSkeletonGraphic.Initialize(false);


        newSkeletonGraphic.AnimationState.SetAnimation(0, "buildingOverlay", false);
        // Applies the new animation at time zero right away instead of waiting for the next frame.
        newSkeletonGraphic.Update(0f);


        playerIslandFXManager.PlayFXOnce("BuildOverlay", position, 3, null);

        // The copy is destroyed after 2.5 s, whether or not the overlay clip has finished.
        Destroy(newSkeletonGraphic.gameObject, 2.5f);
    }

    public void PlayIslandCompleteAnimation()
    {
        /**** Advance button ****/
        this.advanceButton.Activate();
        /**** End Advance button ****/

        /**** Ribbon message ****/
        this.ribbonAndBuilderSpine.gameObject.Activate();
        // The island ribbon sits 200 units below its parent's origin; the building ribbon uses 500
        // above.
        this.ribbonAndBuilderSpine.transform.localPosition = Vector3.up * -200;
        this.ribbonAndBuilderSpine.Initialize(false);
        this.ribbonAndBuilderSpine.AnimationState.SetAnimation(0, "island_complete_appear", false);
        // The appear clip plays once and the loop follows it with no extra delay, repeating until
        // EndIslandCompleteAnimation hides the ribbon.
        this.ribbonAndBuilderSpine.AnimationState.AddAnimation(0, "island_complete_loop", true, 0f);
        this.ribbonAndBuilderSpine.AnimationState.Update(0f);

        this.playerIslandFXManager.PlayFXOnce("IslandComplete", Vector3.zero, -1, null);

        // Each island complete overwrites backCompleteRibbon, so EndIslandCompleteAnimation
        // destroys only the latest clone.
        this.SetupBackRibbon(this.ribbonAndBuilderSpine.gameObject);

        // Brings the island in from far along z in 0.5 s instead of the default 2 s.
        this.MoveIslandBackOnComplete(0.5f);
        /**** End Ribbon message ****/

        this.SetRibbonTextToIslandComplete(true);
    }

    /// <summary>
    /// Undoes PlayIslandCompleteAnimation once the advance button is pressed: the button and both
    /// ribbons go away (the back clone is destroyed) and the ribbon text is hidden.
    /// </summary>
    public void EndIslandCompleteAnimation()
    {
        this.advanceButton.Deactivate();

        this.ribbonAndBuilderSpine.gameObject.Deactivate();
        Destroy(this.backCompleteRibbon);

        this.SetRibbonTextToIslandComplete(false);
    }

    private void IslandToCenter()
    {
        // Instant placement at the center, with no tween and no button or deck change.
        this.objectRect.localPosition = this.centerTransform.localPosition;
    }

    private void SetupBackRibbon(GameObject originalRibbon)
    {
        this.backCompleteRibbon = Instantiate(originalRibbon.gameObject);
        this.backCompleteRibbon.transform.SetParent(originalRibbon.transform.parent);
        // Scale and local position are copied after reparenting so the clone lines up over the
        // front ribbon.
        this.backCompleteRibbon.transform.localScale = originalRibbon.transform.localScale;
        this.backCompleteRibbon.transform.localPosition = originalRibbon.transform.localPosition;

        SkeletonGraphic backRibbonScript = this.backCompleteRibbon.GetComponent<SkeletonGraphic>();
        backRibbonScript.AnimationState.SetAnimation(0, "island_complete_appear_back", false);
        backRibbonScript.AnimationState.AddAnimation(0, "island_complete_loop_back", true, 0f);
        backRibbonScript.AnimationState.Update(0f);

        // Needs a Canvas on the ribbon object; order -10 draws the clone behind canvases with a
        // higher order in the same layer, so it reads as the ribbon's back.
        this.backCompleteRibbon.GetComponent<Canvas>().sortingOrder = -10;
    }

    public void PlayBuildingCompleteAnimation()
    {
        /**** Ribbon message ****/
        this.ribbonAndBuilderSpine.gameObject.Activate();
        this.ribbonAndBuilderSpine.transform.localPosition = Vector3.up * 500;
        this.ribbonAndBuilderSpine.Initialize(false);
        this.ribbonAndBuilderSpine.AnimationState.SetAnimation(0, "building_complete_appear", false);
        // Unlike the island loop this one does not repeat, so the ribbon stays on its last frame
        // until EndBuildingCompleteAnimation runs.
        this.ribbonAndBuilderSpine.AnimationState.AddAnimation(0, "building_complete_loop", false, 0f);
        this.ribbonAndBuilderSpine.AnimationState.Update(0f);

        this.playerIslandFXManager.PlayFXOnce("BuildingComplete", this.ribbonAndBuilderSpine.transform.position, 3);

        this.SetRibbonTextToBuildingComplete(true);

        // Start timer to end animation
        this.ExecuteDelayed(this.EndBuildingCompleteAnimation, 2);
        /**** End Ribbon message ****/
    }

    /// <summary>
    /// Plays the disappear clip and hides the text while the ribbon object stays active; runs 2 s
    /// after PlayBuildingCompleteAnimation and may also be called directly.
    /// </summary>
    public void EndBuildingCompleteAnimation()
    {
        this.ribbonAndBuilderSpine.Initialize(false);
        this.ribbonAndBuilderSpine.AnimationState.SetAnimation(0, "building_complete_desapear", false);
        this.ribbonAndBuilderSpine.AnimationState.Update(0f);
        this.SetRibbonTextToBuildingComplete(false);
    }

    public void MoveIslandOnComplete()
    {
        Vector3 from, to;

        from = new Vector3(this.objectRect.localPosition.x, this.objectRect.localPosition.y, this.objectRect.localPosition.z);
        // Relative offset for iTween.MoveBy: 60 down and 60 along z, taken over 0.5 s.
        to = Vector3.up * -60 + Vector3.forward * 60;

        iTween.MoveBy(this.objectRect.gameObject, iTween.Hash(
            "amount", to,
            "time", 0.5f,
            "easeType", iTween.EaseType.easeInOutSine));

        // Delay particle spawn
        this.ExecuteDelayed(() =>
        {
            // Fires after 0.5 s, the length of the move, so the fireworks appear where the island
            // ends up.
            this.playerIslandFXManager.PlayFXOnce("Fireworks", this.objectRect.position, 10);
        }, 0.5f);
    }

    public void MoveIslandBackOnComplete(float time = 2f)
    {
        Vector3 from, to;

        from = new Vector3(this.objectRect.localPosition.x, this.objectRect.localPosition.y, this.objectRect.localPosition.z);
        // Snapping to z 6000 first makes every call start from the same far point, whatever the
        // current position.
        this.objectRect.localPosition = Vector3.forward * 6000;

        from = new Vector3(this.objectRect.localPosition.x, this.objectRect.localPosition.y, this.objectRect.localPosition.z);
        to = this.centerTransform.localPosition;

        SoundManager.instance.PlaySoundEffect("Play_MoveIsland");
        // Eases in from that far point to centerTransform over time seconds, with BackFromUpgrade
        // receiving each step.
        iTween.ValueTo(objectRect.gameObject, iTween.Hash(
            "from", from,
            "to", to,
            "time", time,
            "easeType", iTween.EaseType.easeInSine,
            "onupdatetarget", this.gameObject, "onupdate", "BackFromUpgrade"));
    }

    private void BackFromUpgrade(Vector3 position)
    {
        this.objectRect.localPosition = position;
    }
#endregion

    /*-------------------- Methods --------------------*/
#region particular methods

    private void SetRibbonTextToBuildingComplete(bool canEnable)
    {
        this.ribbonAndBuilderSpine.Initialize(false);

        // Both SetRibbonText methods write the same text object, so the last call decides its
        // text, size and position.
        this.ribbonTextMessage.text = Localization.Instance.GetText("island_completed_building");
        this.ribbonTextMessage.fontSize = 28;
        this.ribbonTextMessage.transform.SetParent(ribbonAndBuilderSpine.transform);
        this.ribbonTextMessage.transform.ResetPosition();
        // canEnable only toggles visibility; text, size and parent are set even when hiding.
        this.ribbonTextMessage.gameObject.SetActive(canEnable);
    }

    private void SetRibbonTextToIslandComplete(bool canEnable)
    {
        this.ribbonAndBuilderSpine.Initialize(false);

        this.ribbonTextMessage.text = Localization.Instance.GetText("island_completed_island");
        this.ribbonTextMessage.fontSize = 48;
        this.ribbonTextMessage.transform.SetParent(ribbonAndBuilderSpine.transform);
        this.ribbonTextMessage.transform.ResetPosition();
        // Placed 150 below the ribbon origin after the reset, at size 48 against 28 for the
        // building message.
        this.ribbonTextMessage.transform.localPosition = Vector2.up * -150;
        this.ribbonTextMessage.gameObject.SetActive(canEnable);
    }
#endregion
}
