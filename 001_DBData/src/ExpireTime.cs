/// <summary>
/// Cache lifetimes in minutes, as CachableData.Cache takes them.
/// </summary>
public static class ExpireTime
{
    public const int TenMinutes = 10;
}
