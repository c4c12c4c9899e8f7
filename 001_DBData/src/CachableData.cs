/*
 * Holds one value together with a UTC expiry time. IsCached is true only when the value is
 * non-null and the expiry is still in the future. Each instance subscribes Dump to
 * GamesparksPlugin.OnDisconnect, so a disconnect expires the cache.
 */
using System;



public class CachableData<T>

{

    T m_obj;

    /// <summary>
    /// Tick 0 is DateTime.MinValue, so a new instance is never cached.
    /// </summary>
    DateTime m_nextCacheTime = new DateTime(0);



    public CachableData()

    {

        GamesparksPlugin.OnDisconnect += Dump;

    }



    public T Item { get { return m_obj; } }



    /// <summary>
    /// Resets only the expiry. Item still returns the old value afterwards.
    /// </summary>
    public void Dump()

    {

        m_nextCacheTime = new DateTime(0);

    }



    public bool IsCached { get { return (m_obj != null && DateTime.UtcNow < m_nextCacheTime); } }



    /// <summary>
    /// With force false, a value that is still cached is kept. For example, Cache(5, x) keeps
    /// IsCached true for five minutes.
    /// </summary>
    public void Cache(int minutesToKeepCached, T cache, bool force = true)

    {

        if (force || !IsCached)

        {

            m_nextCacheTime = DateTime.UtcNow + new TimeSpan(0, minutesToKeepCached, 0);

            m_obj = cache;

        }

    }

}
