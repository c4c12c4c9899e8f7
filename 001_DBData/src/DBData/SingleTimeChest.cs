/*
 * Two single-time chest entries in DBData: FirstWooden and FirstSecret.
 */
namespace DBData
{
    public enum SingleTimeChest
    {
        FirstWooden,
        FirstSecret
    }
}
