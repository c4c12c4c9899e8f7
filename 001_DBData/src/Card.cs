/// <summary>
/// Base for reward cards, with shared public fields and abstract hooks for the resource, pick
/// rules, effect, dismiss sound and description that each card kind supplies. Clone makes a shallow
/// copy, and the extension below fills the common fields from JSON.
/// </summary>
public abstract class Card : System.ICloneable
{
	public string                   id;
    public string                   title;
    public int                      value;
    public string                   subType;
    public CardRarity               rarity;
    public int                      chance;

    public object Clone() => MemberwiseClone();

    public abstract DBData.UserResourcesKey GetResource();
	public abstract bool CanBePicked();
    public abstract string GetResourceString();
    public abstract string GetEffectName();
    public abstract void PlayDismissSound();
    public abstract string GetDescription();
}

public static class CardExtension {
    /// <summary>
    /// Reads title, value, subType, rarity and chance, but not id. Numbers are cut to int, so 2.9
    /// becomes 2, and rarity is parsed ignoring case.
    /// </summary>
    public static void LoadFromJson<T>( this T card, JSONObject obj ) where T : Card
    {
        card.title = obj.GetField( "title" ).str;
        card.value = (int)obj.GetField( "value" ).n;
        card.subType = obj.GetField( "subType" ).str;
        card.rarity = ( CardRarity )System.Enum.Parse( typeof( CardRarity ), obj.GetField( "rarity" ).str, true );
        card.chance = (int)obj.GetField( "chance" ).n;
    }
}
