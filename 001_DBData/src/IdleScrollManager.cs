/*
 * Builds and drives a horizontal snap scroll of island pages. On the first start it loads the
 * idle-island sprites from an asset bundle and creates an image page for every island except the
 * player's current one, whose slot is filled by the island pivot. It greys out later islands and
 * appends the coming-soon page, and later starts reuse these pages. Moving between pages tweens
 * the current and neighbouring pages between an enlarged and a resting size, and further moves are
 * blocked until the transition ends.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;
using System.Collections;

public class IdleScrollManager : MVCElement
{
    [HideInInspector]
    public List<Image> scrollItems;
    public HorizontalScrollSnap horizontalScroll;
    public GameObject idleScrollItemPrefab;
    public Island currentIsland;
    public Transform islandPivot;
    public Transform comingSoonIsland;

    public int currentUnlockedIslandNumber;
    public Material disabledMaterial;


    /// <summary>
    /// Island components gathered from the pages in hierarchy order and indexed by page number
    /// everywhere else.
    /// </summary>
    private IdleIsland[] idleIslands;
    private bool isPopulated;
    /// <summary>
    /// Set during a page transition so that MoveNext and MovePrevious ignore input until
    /// FinishedMovment runs.
    /// </summary>
    private bool scrollMoving;

    /// <summary>
    /// Image pages and the Spine pivot page use separate scale pairs, because the pivot page is
    /// sized on a different scale.
    /// </summary>
    private float scaleUpValue = 2.75f;
    private float scaleDownValue = 0.75f;

    private float scaleUpValueSpine = 0.6f;
    private float scaleDownValueSpine = 0.25f;

    void OnDisable()
    {
        // Returns the current page to the resting image scale so the next initiation enlarges it
        // from there.
        idleIslands[GetCurrentSliderPage()].transform.localScale = Vector3.one * scaleDownValue;
    }

    public void StartScroll(bool resetStartingScreen, Action startCB)
    {
        // Read first because PopulateScroll and InitiateScroll both compare pages against this
        // number.
        currentUnlockedIslandNumber = app.model.IslandsModel.PlayerIsland.IslandNumber;

        if (!isPopulated)
        {
            CreateScroll(resetStartingScreen, startCB);
        }
        else
        {
            InitiateScroll(resetStartingScreen, startCB);
        }
        scrollMoving = false;
    }

    void CreateScroll(bool resetStartingScreen, Action createCB)
    {
        // Population runs as a coroutine, so initiation waits for its callback.
        StartCoroutine(PopulateScroll(() =>
        {
            InitiateScroll(resetStartingScreen, createCB);
        }));
    }


    IEnumerator PopulateScroll(Action populateCB)
    {
        yield return StartCoroutine(AssetsManager.instance.GetAllSpritesFromBundle("idleislands", (Sprite[] idleList) =>
        {
            List<Sprite> idleSprites = new List<Sprite>(idleList);
            int numberOfUnlockedIslands = app.serverJsonManager.GetIntField("TotalIslands");
            scrollItems = new List<Image>();
            // Example: with TotalIslands 5 and current island 2, image pages are made for islands
            // 0, 1, 3 and 4, and islands 3 and 4 are locked.
            for (int i = 0; i < numberOfUnlockedIslands; i++)
            {
                if (i != currentUnlockedIslandNumber)
                {
                    GameObject scrollItem = (GameObject)Instantiate(idleScrollItemPrefab);
                    Image idleIslandImage = scrollItem.GetComponent<Image>();
                    // Sprites are matched by the name island<i>CompleteIdle; if none matches, the
                    // image gets no sprite.
                    idleIslandImage.sprite = idleSprites.Find(x => x.name == ("island" + i + "CompleteIdle"));
                    idleIslandImage.transform.SetParent(horizontalScroll._screensContainer);
                    ResetItemTransform(idleIslandImage.transform);
                    scrollItems.Add(idleIslandImage);
                    if (i > currentUnlockedIslandNumber)
                    {
                        SetIslandLocked(idleIslandImage);
                    }
                }
            }

            Image comingSoonIslandImage = comingSoonIsland.GetComponent<Image>();
            scrollItems.Add(comingSoonIslandImage);
            // Sibling order decides page order: the coming-soon page goes last and the pivot takes
            // the current island's slot, which is 2 in the example above.
            comingSoonIsland.SetSiblingIndex(numberOfUnlockedIslands);
            islandPivot.SetSiblingIndex(currentUnlockedIslandNumber);

            horizontalScroll.StartingScreen = currentUnlockedIslandNumber;
            idleIslands = horizontalScroll._screensContainer.GetComponentsInChildren<IdleIsland>();
            isPopulated = true;
            this.ExecuteDelayed(populateCB, 0.2f);
        }));
    }

    void InitiateScroll(bool resetStartingScreen, Action initiateCB)
    {
        // A reset jumps without animation to the player's island, copies that island into
        // currentIsland, and only then enlarges the pivot and runs the callback. Otherwise the
        // page already shown is enlarged instantly, using the scale for its kind of page.
        if (resetStartingScreen)
        {
            GoToIsland(currentUnlockedIslandNumber);
            horizontalScroll.StartingScreen = currentUnlockedIslandNumber;
            IslandUtils.CopyIsland(currentIsland, app.model.IslandsModel.PlayerIsland, () =>
            {
                ScaleSpineUp(islandPivot.gameObject);
                if (initiateCB != null)
                    initiateCB();

            });
        }
        else if(horizontalScroll.CurrentPage == currentUnlockedIslandNumber)
        {
            ScaleSpineUp(idleIslands[currentUnlockedIslandNumber].gameObject, true);
        }
        else
        {
            ScaleItemUp(idleIslands[horizontalScroll.CurrentPage].gameObject, true);
        }
        
        SetAnchors();
    }

    public void ManageScrollItemsSize(bool isLeft)
    {
        int islandNumber = idleIslands.Length;
        int currentPageIndex = horizontalScroll.CurrentPage;
        int nextPageIndex = currentPageIndex;

        // With isLeft false the neighbour is the page one below the current page, and with true
        // the page one above. The neighbour shrinks while the current page grows.
        if (isLeft)
        {
            nextPageIndex += 1;
        }
        else
        {
            nextPageIndex -= 1;
        }

        // The pivot page uses the Spine scales and every other page uses the image scales,
        // whichever side of the move it is on.
        if(currentPageIndex == currentUnlockedIslandNumber)
        {
            ScaleSpineUp(idleIslands[currentPageIndex].gameObject);
            ScaleItemDown(idleIslands[nextPageIndex].gameObject);
        }
        else
        {
            ScaleItemUp(idleIslands[currentPageIndex].gameObject);
            if (nextPageIndex == currentUnlockedIslandNumber)
            {
                ScaleSpineDown(idleIslands[nextPageIndex].gameObject);
            }
            else
            {
                ScaleItemDown(idleIslands[nextPageIndex].gameObject);
            }
        }
    }

    public bool MoveNext()
    {
        if (!scrollMoving)
        {
            // The size change, the 0.7 lock and the sound run only when a move is accepted, and
            // the return value reports whether it was.
            if (GetCurrentSliderPage() <= scrollItems.Count - 1)
            {
                app.hudManager.screenNavigationHandler.workersHUDHandler.idleWorkersHandler.amountHUD.Deactivate();
                scrollMoving = true;
                horizontalScroll.NextScreen();
                ManageScrollItemsSize(false);
                SoundManager.instance.PlaySoundEffect("Play_TransitionIslands_toRight");
                this.ExecuteDelayed(FinishedMovment, 0.7f);
                return true;
            }
        }
        return false;
    }

    public bool MovePrevious()
    {
        if (!scrollMoving)
        {
            if (GetCurrentSliderPage() > 0)
            {
                app.hudManager.screenNavigationHandler.workersHUDHandler.idleWorkersHandler.amountHUD.Deactivate();
                scrollMoving = true;
                horizontalScroll.PreviousScreen();
                ManageScrollItemsSize(true);
                this.ExecuteDelayed(FinishedMovment, 0.7f);
                return true;
            }
        }
        return false;
    }

    void FinishedMovment()
    {
        scrollMoving = false;
    }

    public void DestroyScroll()
    {
        for (int i = 0; i < scrollItems.Count; i++)
        {
            // The coming-soon page is a scene object that the next PopulateScroll adds again, so
            // it is matched by name and kept. The pivot is never in this list.
            if (scrollItems[i].name != "ComingSoonIsland")
            { 
                Destroy(scrollItems[i].gameObject);
            }
        }
        scrollItems.Clear();
        // Clearing the flag makes the next StartScroll rebuild the pages.
        isPopulated = false;
    }

    public void SetAnchors()
    {
        int islandNumber = idleIslands.Length;
        for (int itemIndex = 0; itemIndex < islandNumber; itemIndex++)
        {
            // Centred pivots make the scale tweens grow and shrink each page about its middle.
            idleIslands[itemIndex].idleIslandRect.pivot = new Vector2(0.5f, 0.5f);
        }
    }

    void ScaleItemDown(GameObject go)
    {
        // Shrinking lifts a page 15 units and enlarging lowers it 15, so a page taken through both
        // ends at its starting height.
        iTween.ScaleTo(go, iTween.Hash("scale", Vector3.one * scaleDownValue, "time", 0.5f, "easeType", iTween.EaseType.easeOutSine));
        iTween.MoveBy(go, Vector3.up * 15, 0.5f);
    }

    void ScaleItemUp(GameObject go, bool instant = false)
    {
        if (!instant)
        {
            iTween.ScaleTo(go, iTween.Hash("scale", Vector3.one * scaleUpValue, "time", 0.5f, "easeType", iTween.EaseType.easeInSine));
            iTween.MoveBy(go, Vector3.up * -15, 0.5f);
        }
        else
        {
            // The instant path sets the same end state at once; initiation uses it.
            go.transform.localScale = Vector3.one * scaleUpValue;
            go.transform.position = go.transform.position + Vector3.up * -15;
        }
    }

    void ScaleSpineDown(GameObject go)
    {
        iTween.ScaleTo(go, iTween.Hash("scale", Vector3.one * (1) * scaleDownValueSpine, "time", 0.5f, "easeType", iTween.EaseType.easeOutSine));
        iTween.MoveBy(go, Vector3.up * 15, 0.5f);
    }

    void ScaleSpineUp(GameObject go, bool instant = false)
    {
        if (!instant)
        {
            iTween.ScaleTo(go, iTween.Hash("scale", Vector3.one * (1) * scaleUpValueSpine, "time", 0.5f, "easeType", iTween.EaseType.easeInSine));
            iTween.MoveBy(go, Vector3.up * -15, 0.5f);
        }
        else
        {
            go.transform.localScale = Vector3.one * scaleUpValueSpine;
            go.transform.position = go.transform.position + Vector3.up * -15;
        }
    }

    private RectTransform GetCurrentScrollItemRect()
    {
        int currentIndex = GetCurrentSliderPage();
        // The child index in the screens container equals the page number, matching the sibling
        // ordering set in PopulateScroll.
        return horizontalScroll._screensContainer.GetChild(currentIndex).GetComponent<RectTransform>();
    }

    public void SetIslandLocked(Image islandImage)
    {
        islandImage.material = disabledMaterial;
        islandImage.color = Color.gray;
        islandImage.GetComponent<IdleIsland>().isLocked = true;
    }

    void SetImageUnlocked()
    {
        Image unlockedImage = GetCurrentScrollItemRect().GetComponent<Image>();
        // Reverses the locked look on whichever page is current when this runs.
        unlockedImage.material = null;
        unlockedImage.color = Color.white;
        SoundManager.instance.PlaySoundEffect("Play_RevealNextIsland");
    }

    private void ResetItemTransform(Transform item)
    {
        item.localPosition = Vector3.zero;
        item.localScale = Vector3.one * scaleDownValue;
    }

    #region GetFunctions

    public int GetCurrentSliderPage()
    {
        return horizontalScroll.CurrentPage;
    }

    #endregion

    void GoToIsland(int island)
    {
        // Writing the page field and then relaying out jumps straight to the page without a scroll
        // animation.
        horizontalScroll._currentPage = island;
        horizontalScroll.UpdateLayout();
    }

    public void ActivateNextIsland()
    {
        // The reveal runs after 1.0, once the 0.7 move has ended. It applies to whichever page is
        // current then, even if MoveNext refused the move.
        MoveNext();
        this.ExecuteDelayed(SetImageUnlocked, 1.0f);
    }

    public IdleIsland GetCurrentIdleIsland()
    {
        int currentIndex = horizontalScroll.CurrentPage;
        return idleIslands[currentIndex];
    }
}
