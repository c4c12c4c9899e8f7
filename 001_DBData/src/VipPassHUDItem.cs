/*
 * Shows the VIP pass with a countdown to the VIP subscription's expiry, or hides it when the user
 * is not VIP. SetVipPass starts a timer whose callback updates the text and the animator's LastDay
 * flag. When time runs out, the callback cancels the subscription, stops the timer and hides the
 * item.
 */
using DG.Tweening;
using System;
using TMPro;
using UnityEngine;

public class VipPassHUDItem : MVCElement
{
	Animator animator;
	public TimerRoutine timerRoutine;
	public TextMeshProUGUI timerText;

	void OnEnable()
	{
		animator = GetComponent<Animator>();
	}

	public void ClickPass()
	{
		animator.SetTrigger("Expand");
	}

	public void SetVipPass()
	{
		if (animator == null)
		{
			animator = GetComponent<Animator>();
		}

		if (app.controller.subscriptionController.IsVIP)
		{
			this.gameObject.Activate();
			float totalElapsed = 0;
			// Remaining time is read once, then reduced on each tick by that tick's elapsed
			// seconds, converted to whole milliseconds.
			TimeSpan timeRemaining = app.model.UserModel.PurchasesInfo.Subscriptions[DBData.SubscriptionTypes.VIP].ExpirationDate - DateTime.UtcNow;
			timerRoutine.StartTimer(1f, (float elapsed) =>
			{
				totalElapsed += elapsed;
				timeRemaining = timeRemaining.Subtract(new TimeSpan(0, 0, 0, 0, (int)(elapsed * 1000)));
				// Above one day, the ceiling of the remaining days is shown, so 2.3 days displays
				// 3; one day or less shows the red last-day text.
				if (timeRemaining.TotalDays > 1) // still more days
				{
					timerText.text = string.Format(Localization.Instance.GetText("profile_vip_days"), Mathf.Ceil((float)timeRemaining.TotalDays));
					if (animator != null && this.gameObject.activeInHierarchy)
					{
						animator.SetBool("LastDay", false);
					}
					else
					{
						animator = GetComponent<Animator>();
					}
				}
				else
				{
					timerText.text = string.Format("<color=#FF0000FF>{0}</color>", Localization.Instance.GetText("profile_vip_lastDay"));
					if (animator != null)
					{
						animator.SetBool("LastDay", true);
					}
					else
					{
						animator = GetComponent<Animator>();
					}
				}
				if (timeRemaining.TotalSeconds <= 0)
				{
					app.controller.subscriptionController.CancelSubscription(DBData.SubscriptionTypes.VIP);
					timerRoutine.StopTimer();
					this.gameObject.Deactivate();
				}
			});
		}
		else
		{
			this.gameObject.Deactivate();
		}
	}
}
