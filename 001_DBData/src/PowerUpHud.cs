/*
 * Drives a HUD slot for one of three power-ups. It picks the icon and reads the gem price from the
 * server JSON, then fetches the player's inventory through a callback and rewires the button. If
 * the player has stock, the button consumes the power-up for free; if not, it shows the price and
 * opens a purchase offer that consumes the power-up for gems. Show, ForceShow and Use all go
 * through SetupButton and run their own animation step only after the inventory arrives, while
 * Dismiss plays the hide trigger.
 */
using DBData ;
using UnityEngine ;
using UnityEngine.UI ;
using TMPro ;

public class PowerUpHud : MonoBehaviour
{
	[SerializeField]
	private Sprite m_powerShotSprite;
	[SerializeField]
	private Sprite m_easyStealSprite;
	[SerializeField]
	private Sprite m_repairsAllSprite;
	[SerializeField]
	private Image m_powerUpImage;
	[SerializeField]
	private Animator m_pnlAnimator;
	[SerializeField]
	private Animator m_powerUpAnimator;
	[SerializeField]
	private GameObject m_amountText;
	[SerializeField]
	private GameObject m_gemsPriceGroup;
	[SerializeField]
	private TextMeshProUGUI m_gemsPriceText;
	[SerializeField]
	private Button m_button;

	/// <summary>
	/// Tracks whether the panel is shown: Show skips a repeat, and Dismiss acts only while this
	/// flag is set.
	/// </summary>
	private bool showing;

	public Transform ImagePosition
	{
		get { return m_powerUpImage.transform; }
	}

	public void Show(DBData.UserResourcesKey key, bool available, bool top = false)
	{
		SetupButton(key, available, () =>
		{
			// The check sits inside the callback, so two quick Show calls both fetch inventory but
			// only the first one animates.
			if (showing) return;
			showing = true;
			InternShow(top);
		});
	}

	public void ForceShow(DBData.UserResourcesKey key, bool available, bool top = false)
	{
		SetupButton(key, available, () =>
		{
			showing = true;
			InternShow(top);
		});
	}

	private void InternShow(bool top)
	{
		gameObject.Activate();
		// All triggers are reset first so that a trigger left pending from an earlier call cannot
		// fire alongside the new one.
		m_pnlAnimator.ResetTrigger("top");
		m_pnlAnimator.ResetTrigger("bottom");
		m_powerUpAnimator.ResetTrigger("show");
		m_powerUpAnimator.ResetTrigger("hide");
		
		if (top)
		{
			m_pnlAnimator.SetTrigger("top");
		}else
		{
			m_pnlAnimator.SetTrigger("bottom");		
		}
		m_powerUpAnimator.SetTrigger("show");
	}

	public void Use(DBData.UserResourcesKey key, bool available)
	{
		SetupButton(key, available, () =>
		{
			m_powerUpAnimator.Play("use");
		});
	}
	
	private void SetupButton(DBData.UserResourcesKey key, bool available, System.Action onSetupButton)
	{
		int price = 0;
		
		switch (key)
		{
			case UserResourcesKey.CPowerShot:
				// Reads the price field of this key's entry inside the IAI object and truncates it
				// to an int; for any other key the price stays 0.
				price = (int) MVCApplication.instance.serverJsonManager.GetJSONObject("IAI").GetField("UR_CPowerShot_1")
					.GetField("price").n;
				m_powerUpImage.sprite = m_powerShotSprite;
				break;
			
			case UserResourcesKey.CEasySteal:
				price = (int)MVCApplication.instance.serverJsonManager.GetJSONObject("IAI").GetField("UR_CEasySteal_1")
					.GetField("price").n;
				m_powerUpImage.sprite = m_easyStealSprite;
				break;
			
			case UserResourcesKey.CRepairAllBuildings:
				price = (int)MVCApplication.instance.serverJsonManager.GetJSONObject("IAI").GetField("UR_CRepairAllBuildings_1")
					.GetField("price").n;
				m_powerUpImage.sprite = m_repairsAllSprite;
				break;
		}

		// Everything below runs in the inventory callback, so the button state and the caller's
		// action wait until the resources are known.
		InventoryManager.instance.GetResources(this.addAction<UserResources>(usrResources =>
		{
			m_powerUpAnimator.SetBool("canUse", available);
			
			m_button.SetButtonText(usrResources[key].ToString());

			m_button.interactable = available;
			
			// Listeners are cleared before each rewiring so that repeated setups never stack click
			// handlers.
			m_button.onClick.RemoveAllListeners();

			if (available)
			{
				m_amountText.SetActive(true);
				m_gemsPriceGroup.SetActive(false);
				
				// Stock above zero means a click consumes an owned item, passing 0 as the gem
				// cost.
				if (usrResources[key] > 0)
				{	
					switch (key)
					{
						case UserResourcesKey.CPowerShot:
							m_button.onClick.AddListener(() =>
							{
								MVCApplication.instance.controller.IslandController.LoadPowerShot(0);
							});
							break;
						
						case UserResourcesKey.CEasySteal:
							m_button.onClick.AddListener(() =>
							{
								MVCApplication.instance.controller.IslandController.ConsumeEasySteal(0);
							});
							break;
						
						case UserResourcesKey.CRepairAllBuildings:
							m_button.onClick.AddListener(() =>
							{
								MVCApplication.instance.controller.IslandController.RepairAllBuildings(0);
							});
							break;
					}
				}else
				{
					m_amountText.SetActive(false);
					m_gemsPriceGroup.SetActive(true);
					m_gemsPriceText.text = price.ToString();
									
					switch (key)
					{
						case UserResourcesKey.CPowerShot:
							// When the offer popup closes, gestures are disabled; only the power
							// shot and easy steal cases register this handler.
							MVCApplication.instance.hudManager.popUpsHandler.contextualOfferPopup.OnPopupClosedEvent += () =>
							{
								MVCApplication.instance.hudManager.interactionManager.DisableGestures();
							};
							
							m_button.onClick.AddListener(() =>
							{
								// The offer popup receives the price and key, and its callback
								// forwards the int it gets as the gem cost of the consume call.
								MVCApplication.instance.hudManager.popUpsHandler.contextualOfferPopup.Open(price, key, this.addAction<int>(gemsPrice =>
								{
									MVCApplication.instance.controller.IslandController.LoadPowerShot(gemsPrice);
								}));
							});
							break;
						
						case UserResourcesKey.CEasySteal:
							MVCApplication.instance.hudManager.popUpsHandler.contextualOfferPopup.OnPopupClosedEvent += () =>
							{
								MVCApplication.instance.hudManager.interactionManager.DisableGestures();
							};

							m_button.onClick.AddListener(() =>
							{
								MVCApplication.instance.hudManager.popUpsHandler.contextualOfferPopup.Open(price, key, this.addAction<int>(gemsPrice =>
								{
									MVCApplication.instance.controller.IslandController.ConsumeEasySteal(gemsPrice);
								}));
							});
							break;
						
						case UserResourcesKey.CRepairAllBuildings:
							m_button.onClick.AddListener(() =>
							{
								MVCApplication.instance.hudManager.popUpsHandler.contextualOfferPopup.Open(price, key, this.addAction<int>(gemsPrice =>
								{
									MVCApplication.instance.controller.IslandController.RepairAllBuildings(gemsPrice);
								}));
							});
							break;
					}

					// Added after the offer listener, so each click also reruns SetupButton with
					// no completion action, refreshing the button from inventory.
					m_button.onClick.AddListener(() =>
					{
						SetupButton(key, available, null);
					});
				}
			}else
			{
				// An unavailable power-up shows neither its count nor its price, and its button is
				// not interactable.
				m_amountText.SetActive(false);
				m_gemsPriceGroup.SetActive(false);
			}

			if (onSetupButton != null)
				onSetupButton();
		}), true, false);
	}

	public void DeactivateButton()
	{
		m_button.interactable = false;
	}

	public void Dismiss()
	{
		// Acts only while the panel is shown, so a hide trigger is never queued twice.
		if (!showing) return;
		
		m_powerUpAnimator.ResetTrigger("show");
		m_powerUpAnimator.ResetTrigger("hide");
		showing = false;
		m_powerUpAnimator.SetTrigger("hide");	
	}
}
