/*
 * Fills one cell of the pet list for a single DBData.Pet: name, level, unlock or upgrade hints,
 * frame tint and card image. SetupPet stores the pet and asks InventoryManager for the user's
 * resources. Inside that callback it reads the pet's price table from the server JSON and chooses
 * which hint and notification to show. CheckBadge and SetPetImage are called straight after the
 * request, and only the image load gets the caller's callback. OpenPanel depends on the unlock
 * text's active state that this setup leaves behind.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System;
using System.Collections.Generic;

public class PetListItem : MVCElement
{
	DBData.Pet m_pet;

	public TextMeshProUGUI m_petName;
	public TextMeshProUGUI m_petLevel;
	public TextMeshProUGUI m_unlockInfo;
	public TextMeshProUGUI m_unlockNow;
    public Image m_petImage;
	public Image m_frame;
	public Image m_levelFrame;
	public Image m_titleBox;
	public GameObject m_equippedBadge;
    public GameObject m_notificationIcon;

	public void SetupPet(DBData.Pet pet, Action setupCB)
	{
		m_pet = pet;
		m_petName.text = Localization.Instance.GetText("pet_" + m_pet.PetType.ToString());
		m_petLevel.text = m_pet.Level.ToString();
		// The resource callback may run after SetupPet has returned. "Price" is a list of rows,
		// one per level, and row nextLevel holds the bronze, silver and gold token amounts at
		// indices 0, 1 and 2.
		InventoryManager.instance.GetResources(DActionExtension.addAction<DBData.UserResources>(this, (DBData.UserResources usrResources) => 
		{
			JSONObject measurementsJSON = JSONObject.Create(app.serverJsonManager.GetJSONString("Pets"), -2, false, false);

			JSONObject l_petJSONObject = measurementsJSON.GetField(pet.PetType.ToString());
			List<List<int>> l_priceList = JMng._JMng.GetListOfIntList("Price", l_petJSONObject);

			int nextLevel = pet.Level + 1;

			
			// Level 0 or below counts as locked: the level badge is hidden and CheckUnlockPet
			// decides between the unlock-island hint and the unlockable text. It also drives the
			// notification icon. The island index is shown one-based, so index 2 prints 3.
			if(m_pet.Level <= 0)
			{
				m_petLevel.transform.parent.gameObject.Deactivate();
				m_unlockInfo.text = string.Format(Localization.Instance.GetText("pet_unlockedIsland"), app.controller.petController.GetPetUnlockIsland(pet.PetType)+1);
				m_unlockNow.text = Localization.Instance.GetText("pet_unlockable");
                bool unlockPetCheck = app.controller.petController.CheckUnlockPet(m_pet.PetType);
                m_notificationIcon.SetActive(unlockPetCheck);
                m_unlockNow.gameObject.SetActive(unlockPetCheck);
                m_unlockInfo.gameObject.SetActive(!unlockPetCheck);
            }
            else
			{
                // The upgrade notification shows only if a next price row exists and the user
                // holds enough of each of the pet's three tokens. For example, at level 3 with 4
                // rows nextLevel is 4, which is not below 4, so no icon shows however many tokens
                // there are.
                if (nextLevel < l_priceList.Count && usrResources[ ExtensionDBData.GetToken( pet.PetType, TokenType.Bronze) ]>= l_priceList[nextLevel][0] && 
					usrResources[ ExtensionDBData.GetToken( pet.PetType, TokenType.Silver) ]>= l_priceList[nextLevel][1] && 
					usrResources[ ExtensionDBData.GetToken( pet.PetType, TokenType.Gold) ]>= l_priceList[nextLevel][2] )
                {
                    m_notificationIcon.Activate();
                }
                else
                {
                    m_notificationIcon.Deactivate();
                }
				m_petLevel.transform.parent.gameObject.Activate();
				m_unlockNow.gameObject.Deactivate();
				m_unlockInfo.gameObject.Deactivate();
            }


		}), true, true);

		CheckBadge();
        SetPetImage(setupCB);
	}

	void SetPetImage(Action imageCB)
	{
		// Locked pets load the "_Locked" variant of the card image. imageCB is passed through to
		// AssignImage unchanged.
		string sufix = "";
		if(m_pet.Level <= 0)
			sufix = "_Locked";

        AssetsManager.instance.AssignImage(m_petImage, "cardimages", "PetCard_"+m_pet.PetType.ToString()+sufix, imageCB);
	}

	public void CheckBadge()
	{
		// The equipped badge needs the pet to be unlocked and also the user's active pet. Frame,
		// level frame and title box share one tint: cream when active, brown when unlocked but not
		// active, grey when locked.
		bool unlocked = m_pet.Level > 0;
		bool isActive = app.model.UserModel.activePet == m_pet.PetType;
        Color gridItemColor = new Color(1f, 1f, 1f);

        m_equippedBadge.SetActive(unlocked && isActive);
        
        if(unlocked)
        {
		    if(isActive)
                gridItemColor = new Color(1f, 0.97f, 0.82f);
			else
                gridItemColor = new Color(0.91f, 0.7f, 0.58f);
        }
		else
            gridItemColor = new Color(0.65f, 0.65f, 0.65f);
        
        m_frame.color = gridItemColor;
        m_levelFrame.color = gridItemColor;
        m_titleBox.color = gridItemColor;
	}
	
	public void OpenPanel()
	{
		// The unlock hint is left active only for a locked pet that cannot be unlocked yet, so
		// those cells do not open the pet popup.
		if(m_unlockInfo.isActiveAndEnabled)
            return;
        MVCApplication app = MVCApplication.instance;

        app.hudManager.popUpsHandler.petPopup.OpenPanel(m_pet);
    }
}
