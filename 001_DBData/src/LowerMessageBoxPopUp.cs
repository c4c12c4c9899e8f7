/*
 * A bottom message box with one confirm button that works in three modes. Two modes send a
 * gameplay notification (a steal check or an attack check), and the third just closes the box,
 * optionally running a callback. Each Set method writes the text and then binds the button. When
 * the box is hidden, the binding happens inside the entry animation's callback; when it is
 * showing, it happens at once. Every bound listener disables the button and removes itself before
 * acting, so one press triggers one action.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class LowerMessageBoxPopUp : MVCElement
{

	public Button confirmButton;
	public UIMovementAnimator uiMovementAnimator;
	public TextMeshProUGUI messageTxt;
	

	/// <summary>
	/// Clearing the listeners and re-enabling the button here means the next showing starts
	/// interactable and carries no leftover action.
	/// </summary>
	private void OnDisable() {
		confirmButton.onClick.RemoveAllListeners();

		ReactivateButton();
	}
	public void SetToCashKing(string txt)
	{
		messageTxt.text = txt;
		// activeInHierarchy also checks the parents, so a box under an inactive parent is animated
		// in as if it were hidden.
		if(!gameObject.activeInHierarchy) {
			uiMovementAnimator.StartUIMovement(UIAnimationType.EnterScreen,()=> {
				SetToCashKingMesssage();
			});
		} else {
			SetToCashKingMesssage();
		}
	}

	public void SetToAttack(string txt) 
	{			
		messageTxt.text = txt;
		if(!gameObject.activeInHierarchy) {
			uiMovementAnimator.StartUIMovement(UIAnimationType.EnterScreen,()=> {
				SetToAttackMesssage();
			});
		} else {
			SetToAttackMesssage();
		}
	}

	/// <summary>
	/// When the box is already showing, the text and the button's onClose are replaced at once.
	/// </summary>
	public void SetToShow(string txt, Action onClose = null) 
	{
		messageTxt.text = txt;
		if(!gameObject.activeInHierarchy) {
			uiMovementAnimator.StartUIMovement(UIAnimationType.EnterScreen,()=> {
				SetToShowMessage( onClose);
			});
		} else {
			SetToShowMessage(onClose);
		}
	}

	public void UpdateBoxText(string txt)
	{
		messageTxt.text = txt;
	}

	private void SetToCashKingMesssage() 
	{
		confirmButton.onClick.RemoveAllListeners();
		confirmButton.onClick.AddListener(delegate
		{
			DeactivateButton();
			confirmButton.onClick.RemoveAllListeners();
			SendCashKingMessage();			
			SoundManager.instance.PlaySoundEffect("Play_ButtonPressGeneric");
		});
	}

	private void SetToAttackMesssage() 
	{
		confirmButton.onClick.RemoveAllListeners();
		confirmButton.onClick.AddListener(delegate
		{
			DeactivateButton();
			confirmButton.onClick.RemoveAllListeners();
			SendAttackMessage();			
			SoundManager.instance.PlaySoundEffect("Play_ButtonPressGeneric");
		});
	}

	private void SetToShowMessage(Action onClose = null) 
	{
		confirmButton.onClick.RemoveAllListeners();
		confirmButton.onClick.AddListener(delegate
		{
			DeactivateButton();
			confirmButton.onClick.RemoveAllListeners();
			uiMovementAnimator.StartUIMovement(UIAnimationType.ExitScreen);
			SoundManager.instance.PlaySoundEffect("Play_ButtonPressGeneric");
			if(onClose != null) {
				onClose();
			}
		});
	}

	
	private void SendCashKingMessage()
	{
		// Touches stay disabled after this; nothing in this class re-enables them.
		app.hudManager.interactionManager.DisableAllTouches();
		app.InGamePlayNotify("check.steal.process");
		uiMovementAnimator.StartUIMovement(UIAnimationType.ExitScreen);
	}

	private void SendAttackMessage() 
	{
		app.hudManager.interactionManager.DisableAllTouches();
		app.InGamePlayNotify("check.attack.process");
		uiMovementAnimator.StartUIMovement(UIAnimationType.ExitScreen);
	}

	private void ReactivateButton()
	{
		confirmButton.interactable = true;
	}

	private void DeactivateButton()
	{
		confirmButton.interactable = false;
	}
}
