/*
 * Builds one card's visuals from a Card model. AssembleCard runs as a coroutine: it requests four
 * sprites from the asset manager at once, waits until every load callback has reported, and then
 * fills the localized title and rarity texts. It then shows either a text description or a
 * resource image with an amount. CardImage is the shared loader, and it reports through the same
 * callback whether or not the target Image exists, which lets the wait end. The caller learns the
 * card is ready only through assembleCB, which is invoked last.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System.Collections;
using System;
using System.Collections.Generic;

// This is the view that manages cloning the cards, filling their informations and assembling
// In theory, making the cards be properly shown
// In association with a sequencer
public class CardView : MonoBehaviour
{
    [SerializeField] private Image m_titleBackground;
    [SerializeField] private TextMeshProUGUI m_titleText;

    [SerializeField] private Image m_cardFront;
    [SerializeField] private Image m_cardBack;

    [SerializeField] private Image m_cardResourceImage;
    [SerializeField] private TextMeshProUGUI m_cardBottom;

    [SerializeField] private GameObject m_textDescription;
    [SerializeField] private TextMeshProUGUI m_cardDescription;

    [SerializeField] private GameObject m_imageDescription;
    [SerializeField] private Image m_imgDescImage;
    [SerializeField] private TextMeshProUGUI m_imageDescText;



    public IEnumerator AssembleCard(Card card, Action assembleCB) 
    {
        MVCApplication app = MVCApplication.instance;

        string rarity = card.rarity.ToString();

        // Each of the four requests below decrements this count from its callback. The loop after
        // them yields one frame at a time until the count reaches zero, so a load that never calls
        // back keeps the coroutine waiting.
        int countImages = 4;
        CardImage("Card_Front_" + rarity, m_cardFront, () => countImages--);
        CardImage("Card_Back", m_cardBack, () => countImages--);
        CardImage("Card_TitleBox_" + rarity, m_titleBackground, () => countImages--);
        CardImage(card.GetResourceString(), m_cardResourceImage, () => countImages--);
        while(countImages > 0) 
            yield return null;

        // Keys and sprite names are built from the model. For example, a rarity whose ToString is
        // "Rare" gives "cardsRarity_rare" here and "Card_Front_Rare" above.
        m_titleText.text = Localization.Instance.GetText("cards_" + card.title);
        m_cardBottom.text = Localization.Instance.GetText("cardsRarity_" + rarity.ToLower());

        Color titleColor = app.inGameObjectReferences.GetRarityColor(card.rarity);

        // Pets cards are also image description cards
        if (card is PetCard || card is ResourceCard)
        {  
            ShowImageDescription(card);
        }
        else
        {            
            ShowTextDescription(card);
        }

        assembleCB();
    }

    void ShowTextDescription(Card card)
    {
        m_imageDescription.Deactivate();
        m_textDescription.Activate();

        m_cardDescription.text = card.GetDescription();

    }

    void ShowImageDescription(Card card)
    {
        m_textDescription.Deactivate();
        m_imageDescription.Activate();

		ResourceImgColor resourceImgColor = MVCApplication.instance.inGameObjectReferences.GetImageColor(card.GetResource());
		m_imgDescImage.sprite = resourceImgColor.sprite;
		m_imageDescText.color = resourceImgColor.textColor;
		m_imageDescText.text = "+" + NumberFormatter.ToFormattedString(card.value);
    }

    public void CardImage(string name, Image cardComponent, Action imageCB) 
    {
        // Not every card has images, as the ones starting by island or pet
        // they get their images by another way
        if(cardComponent) {
            AssetsManager.instance.AssignImage(cardComponent, "cardimages", name, imageCB);
        } else {
            imageCB();
        }
    }
}
