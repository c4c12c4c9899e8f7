/*
 * Builds pet cards from JSON and answers the card queries for them. A single pet type is held in a
 * static field and so shared by every PetCard. It decides which pet's level gates picking and
 * which token a card grants, and until it is set the user's active pet is used.
 */
using UnityEngine;

public class PetCard : Card {
  public int requiredPetLevel;
  private string resource;
  public bool m_petHasBeenChosen;

  private static PetType? m_petType = null;
  public static PetType PetType {
    // The setter takes a non-null PetType, so once it is assigned the fallback to the active pet
    // no longer applies.
    get { return (m_petType == null) ? MVCApplication.instance.model.UserModel.activePet : m_petType.Value; }
    set { m_petType = value; }
  }

  public static PetCard FromJson(JSONObject obj) {
    var petCard = new PetCard();
    petCard.LoadFromJson<PetCard>(obj);
    petCard.requiredPetLevel = (int)obj.GetField("requiredPetLevel").n;
    petCard.resource = obj.GetField("resource").str;
    return petCard;
  }

  public override bool CanBePicked() {
    int requiredLvl = MVCApplication.instance.model.UserModel.pets.Find(p => {
      return PetType == p.PetType;
    }).Level;

    return requiredLvl >= requiredPetLevel;
  }

  public override DBData.UserResourcesKey GetResource() {
    // subType takes priority when it is an exact, case-sensitive enum name. Otherwise gold and
    // silver map to their tokens, and any other resource text, null included, gives Bronze.
    if (System.Enum.IsDefined(typeof(DBData.UserResourcesKey), subType)) {
      return (DBData.UserResourcesKey) System.Enum.Parse(typeof(DBData.UserResourcesKey), subType);
    } else {
      if (resource == "gold") {
        return PetCard.PetType.GetToken(TokenType.Gold);
      } else if (resource == "silver") {
        return PetCard.PetType.GetToken(TokenType.Silver);
      } else {
        return PetCard.PetType.GetToken(TokenType.Bronze);
      }
    }
  }

  public override string GetResourceString() {
    return "PetCard_" + PetCard.PetType.ToString();
  }

  public override string GetEffectName() {
    return "pet";
  }

  public override void PlayDismissSound() {
    string type;
    if (resource == "gold") {
      type = "Gold";
    } else if (resource == "silver") {
      type = "Silver";
    } else {
      type = "Bronze";
    }

    // For example, a silver card plays Treasure_EarnSilverPet.
    SoundManager.instance.PlaySoundEffect(string.Format("Treasure_Earn{0}Pet", type));
  }

  public override string GetDescription() {
    return Localization.Instance.GetText("cards_" + title);
  }
}
