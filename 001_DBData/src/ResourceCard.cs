/*
 * Describes a resource card that is built from JSON, can be picked only once the player has
 * reached a given island, and maps its subType string to a user resource key, an asset name, a
 * sound and localized text. FromJson must run the base loader before reading the island threshold.
 */
using UnityEngine;
using System;

public class ResourceCard : Card
{
    public int requiredIsland;

    public ResourceCard()
    {      
    }

    public static new ResourceCard FromJson(JSONObject obj)
    {
        ResourceCard item = new ResourceCard();
        // Base fields such as subType, rarity and title are filled here before the card-specific
        // field is read.
        item.LoadFromJson(obj);
        // The JSON number is cast to int, so a fractional value is truncated.
        item.requiredIsland = (int)obj.GetField("requiredIsland").n;
        
        return item;
    }

    public override bool CanBePicked()
    {
        MVCApplication app = MVCApplication.instance;
        // Pickable when the player's island is at or past the requirement, e.g. island 3 passes a
        // requirement of 3.
        return app.model.IslandsModel.PlayerIsland.IslandNumber >= this.requiredIsland;
    }


    public override DBData.UserResourcesKey GetResource()
    {
        if (this.subType == "Cash")
        {
            return DBData.UserResourcesKey.Cash;
        }
        else if(subType == "spins")
        {
            return DBData.UserResourcesKey.Spins;
        }
        else if(subType == "attack")
        {
            return DBData.UserResourcesKey.CPowerShot;
        }
        else if(subType == "steal")
        {
            return DBData.UserResourcesKey.CEasySteal;
        }
        else if(subType == "wheel")
        {
            return DBData.UserResourcesKey.CRouletteUpgrade;
        }
        else if (Enum.IsDefined(typeof(DBData.UserResourcesKey), subType))
        {
            return (DBData.UserResourcesKey)Enum.Parse(typeof(DBData.UserResourcesKey), subType);
        }
        else
        {
            return DBData.UserResourcesKey.Cash;
        }
    }

    public override string GetResourceString()
    {
        // Rarity Rare with subType "spins" yields "Rare_Resource_spins".
        return this.rarity.ToString() + "_Resource_" + this.subType;
    }

    public override string GetEffectName()
    {
        return this.subType;
    }


    public override void PlayDismissSound()
    {
        string soundType = string.Empty;

        if (subType != "Cash")
        {
            soundType = subType;
        }
        else
        {
            // A rarity outside these four cases leaves soundType empty, so the effect played is
            // just "Treasure_Earn".
            switch (this.rarity)
            {
                case CardRarity.Common:
                    soundType = "SmallCash";
                    break;
                case CardRarity.Rare:
                    soundType = "MidCash";
                    break;
                case CardRarity.Epic:
                    soundType = "BigCash";
                    break;
                case CardRarity.Legendary:
                    soundType = "BigCash";
                    break;
            }
        }

        SoundManager.instance.PlaySoundEffect(string.Format("Treasure_Earn{0}", soundType));
    }

    public override string GetDescription()
    {
        // The localization key is built from the title, e.g. "cards_" plus the title.
        return Localization.Instance.GetText("cards_" + title);
    }
}
