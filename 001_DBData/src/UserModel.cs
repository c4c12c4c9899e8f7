/*
 * Holder for the user data taken from the server. MVCMainScene.StartScene fills most of these
 * fields from DBData.User after login, and other code replaces some of them, such as PlayerStatus.
 */
using System.Collections.Generic;

public class UserModel : MVCElement {
    public PetType activePet;
    public List<DBData.Pet> pets;
    public RouletteType RouletteType;
    public List<DBData.SingleTimeChest> SingleTimeChests;
    public DBData.Rewards Rewards;
    public DBData.UserQuests UserQuests;
    public DBData.PlayerStatus PlayerStatus;
    public Dictionary<DBData.Stats, double> Stats;
    public DBData.Analytics Analytics;
    public DBData.PurchasesInfo PurchasesInfo;
    public DBData.InviteInfo InviteInfo;
    public DBData.SocialInfo SocialInfo;
    public DBData.Leaderboards Leaderboards;
}
