/*
 * Social panel entry for attacks, with fields for the user Id, attack count and description,
 * stolen amount, empty-island flag, cannon and island objects, and a choose button. Panel filling
 * is passed on to SocialHUDHandler unchanged.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class AttackSocialHUDHandler : SocialHUDHandler
{
    public string UserId;
    public TextMeshProUGUI numberOfAttacks;
    public TextMeshProUGUI descriptionText;
    public bool hasStoleFromYou;
    public TextMeshProUGUI amountStolenText;
    public bool isIslandEmpty;
    public GameObject cannonObject;
    public GameObject islandObject;
    public Button btnChoose;

    #region Setup UI
    protected override void FillSocialPanelData(bool shortName, bool isVIP)
    {
        base.FillSocialPanelData(shortName, isVIP);
    }

    private void SetNumberOfAttacks()
    {
    }

    private void SetEmptyIsland()
    {
    }

    #endregion
}
