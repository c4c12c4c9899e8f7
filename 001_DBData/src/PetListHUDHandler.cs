/*
 * Shows the scrollable pet list popup. Open hides the main menu panel, shows a loading panel and
 * fetches the player's pets, then fills list items before revealing the content. List items are
 * reused by index, and new ones are created only when there are more pets than items. The list
 * waits until every item reports its setup as finished, and an optional onLoad action runs once
 * after the content appears. Back presses close the pet detail popup first, then the list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PetListHUDHandler : MVCElement {
    public GameObject m_petLisItemPrefab;
    public ScrollRect m_scrollRect;
    public GameObject m_pnlContent;
    public GameObject m_pnlLoading;
    private List<PetListItem> m_petList = new List<PetListItem>();
    private Action OnLoad;

    #region Open/Close
    public void OnEnable(){
        app.hudManager.interactionManager.DisableGestures();
        SoundManager.instance.PlaySoundEffect("Play_PopUpOpen");
        app.hudManager.interactionManager.AddBackButtonPriority(BackButton);
    }

    public void OnDisable(){
        app.hudManager.interactionManager.EnableGestures();
        SoundManager.instance.PlaySoundEffect("Play_PopUpClose");
        app.hudManager.interactionManager.RemoveBackButtonPriority(BackButton);
    }

    public void BackButton(){
        if(app.hudManager.popUpsHandler.petPopup.gameObject.activeInHierarchy){
            app.hudManager.popUpsHandler.petPopup.Close();
        }
        else if(gameObject.activeInHierarchy){
            Close();
        }
    }

    public void Open(){ Open(null); }

    /// <summary>
    /// onLoad replaces the stored action only when it is non-null, so a parameterless Open keeps an
    /// action that an earlier call set and that hasn't run yet.
    /// </summary>
    public void Open(Action onLoad){
        if(onLoad != null)
            OnLoad = onLoad;
        SoundManager.instance.PlaySoundEffect("Play_ButtonPressGeneric");
        FlowManager.SetScreen(FlowManager.screen.PetList);
        ShowLoading();

        app.hudManager.screenNavigationHandler.ResetLateralMenus(true);
        app.hudManager.screenNavigationHandler.mainOptionsHUDHandler.pnlMain.Deactivate();
        app.hudManager.interactionManager.DisableAllTouches();

        gameObject.Activate();

        UserDB.GetPets((List<DBData.Pet> pets) => {
            app.StartCoroutine(UpdatePets(pets, ()=>{
                    ShowContent();
                }));
        });
    }

    /// <summary>
    /// Items beyond pets.Count are left untouched. Each item's setup callback raises the counter,
    /// and the coroutine polls once per frame until the counter equals pets.Count. With an empty
    /// list, updateCB runs on the first step.
    /// </summary>
    public System.Collections.IEnumerator UpdatePets(List<DBData.Pet> pets, Action updateCB) {
        int countPets = 0;
        for(int i = 0; i < pets.Count; i++){
            PetListItem petItem;
            if(i < m_petList.Count){
                petItem = m_petList[i];
            }
            else{
                GameObject newPetItem = Instantiate(m_petLisItemPrefab);
                newPetItem.transform.SetParent(m_scrollRect.content, false);
                newPetItem.Activate();
                petItem = newPetItem.GetComponent<PetListItem>();
                m_petList.Add(petItem);
            }

            petItem.SetupPet(pets[i], () => { countPets ++; });
        }

        while(countPets < pets.Count) {
            yield return null;
        }

        if (updateCB != null)
            updateCB();
    }

    public void UpdateBadge(){
        for(int i = 0; i < m_petList.Count; i ++){
            m_petList[i].CheckBadge();
        }
    }

    /// <summary>
    /// Returns to the previous flow screen, restores touches and the main panel, then advances the
    /// app's startup sequence.
    /// </summary>
    public void Close(){
        FlowManager.BackPreviousScreen();

        gameObject.Deactivate();
        app.hudManager.interactionManager.EnableAllTouches();
        app.hudManager.screenNavigationHandler.mainOptionsHUDHandler.pnlMain.Activate();

        app.hudManager.screenNavigationHandler.CheckPowerUp();

        SoundManager.instance.TransitionBackSnapshot(SoundManager.instance.shortSnapshotTransitionTime);
        app.NextStartupStep();
    }

    private void ShowLoading(){
        m_pnlContent.Deactivate();
        m_pnlLoading.Activate();
    }

    private void ShowContent(){
        m_pnlContent.Activate();
        m_pnlLoading.Deactivate();

        // The action is cleared after it runs, so each stored action fires only once.
        if(OnLoad != null){
            OnLoad();
            OnLoad = null;
        }
    }
    #endregion
}
