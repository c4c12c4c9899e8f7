/*
 * Tutorial topics in DBData: idle screen, treasure screen, missions and pet room.
 */
namespace DBData
{
    public enum InGamePlayTutorial
    {
        IdleScreen,
        TreasureScreen,
        Missions,
        PetRoom
    }
}
