/*
 * Holds scene references to the main view components for lookup through app.view.
 */
using UnityEngine;

public class MVCView : MVCElement {
    public GameObject IngameplayView;
    public RouletteView rouletteView;
    public DeckView deckView;
    public RewardVideoView rewardVideoView;
    public Transform canvas;
    public PetView petView;
}
