/*
 * Fills a feature-unlocked popup announcing new cards: Setup sets the title and description from
 * keys ending in the player's island number, then FillCards spawns a card view for each of the
 * first few cards.
 */
using System.Collections.Generic;
using UnityEngine;

public class CardsUnlockedContent : FeatureUnlockedPopupContent
{
    public CardView m_cardPrefab;
    public Transform m_cardsParent;

    public void Setup(List<Card> cards)
    {
        m_title.text = Localization.Instance.GetText("unlocked_title_newCards_"+app.model.IslandsModel.PlayerIsland.IslandNumber);
        m_text.text = Localization.Instance.GetText("unlocked_desc_newCards_" + app.model.IslandsModel.PlayerIsland.IslandNumber);
        FillCards(cards);
    }

    protected void FillCards(List<Card> cards)
    {
        // Caps the display at five, so a list of seven cards shows only the first five.
        int amount = Mathf.Min(5, cards.Count);
        for (int i = 0; i < amount; i++)
        {
            CardView view = Instantiate(m_cardPrefab,m_cardsParent);
            view.GetComponent<UnityEngine.UI.LayoutElement>().ignoreLayout = false;
			app.StartCoroutine(view.AssembleCard(cards[i],()=> { view.gameObject.Activate(); }));
        }
    }
}
