/*
 * Builds power-up cards from JSON and maps their resource text to a user resource key, from which
 * the resource name, effect name and dismiss sound are derived. A card can be picked once the
 * player's island number reaches requiredIsland, and its description joins two localized lines.
 */
using UnityEngine;

public class PowerUpCard : Card {
  public string description1, description2;
  public int requiredIsland;
  private string resource;

  public static PowerUpCard FromJson(JSONObject obj) {
    var powerUp = new PowerUpCard();
    powerUp.LoadFromJson<PowerUpCard>(obj);
    powerUp.requiredIsland = (int)obj.GetField("requiredIsland").n;
    powerUp.resource = obj.GetField("resource").str;
    powerUp.description1 = obj.GetField("description1").str;
    powerUp.description2 = obj.GetField("description2").str;
    return powerUp;
  }

  public override bool CanBePicked() {
    MVCApplication app = MVCApplication.instance;

    return app.model.IslandsModel.PlayerIsland.IslandNumber >= requiredIsland;
  }

  public override DBData.UserResourcesKey GetResource() {
    // The checks run in order: the three Cards keys first, then any exact enum name. Text that
    // matches none of them becomes CPowerShot.
    if (resource == Constants.Cards.powerShot) {
    return DBData.UserResourcesKey.CPowerShot;
    } else if (resource == Constants.Cards.easySteal) {
      return DBData.UserResourcesKey.CEasySteal;
    } else if (resource == Constants.Cards.sliceUpgrade) {
      return DBData.UserResourcesKey.CRouletteUpgrade;
    } else if (System.Enum.IsDefined(typeof(DBData.UserResourcesKey), resource)) {
      return (DBData.UserResourcesKey) System.Enum.Parse(typeof(DBData.UserResourcesKey), resource);
    } else {
      return DBData.UserResourcesKey.CPowerShot;
    }
  }

  public override string GetResourceString() {
    string ville = string.Empty;
    // Keys outside these four cases leave the suffix empty, so the result ends in _Powerup_.
    switch (GetResource()) {
      case DBData.UserResourcesKey.CEasySteal: { ville = "Steal"; break; }
      case DBData.UserResourcesKey.CPowerShot: { ville = "Attack"; break; }
      case DBData.UserResourcesKey.CRouletteUpgrade: { ville = "Wheel"; break; }
      case DBData.UserResourcesKey.CRepairAllBuildings: { ville = "Repair"; break; }
    }
    return rarity.ToString() + "_Powerup_" + ville;
  }

  public override string GetEffectName() {
    string resType = string.Empty;

    switch (GetResource()) {
      case DBData.UserResourcesKey.CEasySteal: { resType = "steal"; break; }
      case DBData.UserResourcesKey.CPowerShot: { resType = "attack"; break; }
      case DBData.UserResourcesKey.CRouletteUpgrade: { resType = "wheel"; break; }
      case DBData.UserResourcesKey.CRepairAllBuildings: { resType = "repair"; break; }
    }

    return resType;
  }

  public override void PlayDismissSound() {
    // This uses the raw resource text, not the key, so a power shot card plays
    // Treasure_Earnattack.
    SoundManager.instance.PlaySoundEffect(string.Format("Treasure_Earn{0}", this.resource));
  }

  public override string GetDescription() {
    // Each key gets the cards_ prefix, and the two lines are joined by a newline.
    return Localization.Instance.GetText("cards_" + description1) + "\n" +
           Localization.Instance.GetText("cards_" + description2);
  }
}
