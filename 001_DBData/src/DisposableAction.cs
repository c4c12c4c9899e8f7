/*
 * Wraps a callback together with the GameObject it belongs to, so that Run invokes the callback
 * only while that object still exists. Once a Run is skipped, Dispose drops the callback and every
 * later Run does nothing, even if the object comes back. The generic versions also require the
 * object to be active. The extension methods bind a callback to a MonoBehaviour's own GameObject.
 * ErrorCode groups integer error codes in blocks of ten by source.
 */
using System;
using UnityEngine;

public class DisposableAction : IDisposable
{
	private Action m_action;
	private GameObject m_gameObject = null;

	public DisposableAction(GameObject gameObject, Action action)
	{
		m_gameObject = gameObject;
		m_action = action;
	}

	public void Run()
	{
		// Unity's bool conversion on GameObject is false for null or destroyed objects. This
		// version does not check activeSelf, so it still runs on an inactive object.
		if (m_gameObject && m_action != null)
		{
			m_action();
		}
		else
		{
			// Clearing the action here means one failed check disables the wrapper for good.
			Dispose();
		}
	}

	public void Dispose()
	{
		// Only the callback reference is dropped. The GameObject reference stays.
		m_action = null;
	}
}

public class DisposableAction<T, K, Y> : IDisposable
{
	private Action<T, K, Y> m_action;
	private GameObject m_gameObject = null;

	public DisposableAction(GameObject gameObject, Action<T, K, Y> action)
	{
		m_gameObject = gameObject;
		m_action = action;
	}

	public void Run(T obj, K obj2, Y obj3)
	{
		// Also requires activeSelf. An object that is merely deactivated during a Run loses the
		// callback permanently.
		if (m_gameObject && m_gameObject.activeSelf && m_action != null)
		{
			m_action(obj, obj2, obj3);
		}
		else
		{
			Dispose();
		}
	}

	public void Dispose()
	{
		m_action = null;
	}
}

public class DisposableAction<T, K> : IDisposable
{
	private Action<T, K> m_action;
	private GameObject m_gameObject = null;

	public DisposableAction(GameObject gameObject, Action<T, K> action)
	{
		m_gameObject = gameObject;
		m_action = action;
	}

	public void Run(T obj, K obj2)
	{
		if (m_gameObject && m_gameObject.activeSelf && m_action != null)
		{
			m_action(obj, obj2);
		}
		else
		{
			Dispose();
		}
	}

	public void Dispose()
	{
		m_action = null;
	}
}

public class DisposableAction<T> : IDisposable
{
	private Action<T> m_action;
	private GameObject m_gameObject = null;

	public DisposableAction(GameObject gameObject, Action<T> action)
	{
		m_gameObject = gameObject;
		m_action = action;
	}

	public void Run(T obj)
	{
		if (m_gameObject && m_gameObject.activeSelf && m_action != null)
		{
			m_action(obj);
		}
		else
		{
			// Only this single-argument version logs, and it prints the argument that was passed
			// to the skipped call.
			Debug.LogWarning("ACTION DISPOSED FROM: " + obj);
			Dispose();
		}
	}

	public void Dispose()
	{
		m_action = null;
	}
}

public static class DActionExtension
{
	public static DisposableAction<T, K, Y> addAction<T, K, Y>(this MonoBehaviour mb, Action<T, K, Y> action)
	{
		// Binds the wrapper to the calling component's GameObject, so the callback lives only as
		// long as that object.
		return new DisposableAction<T, K, Y>(mb.gameObject, action);
	}

	public static DisposableAction<T, K> addAction<T, K>(this MonoBehaviour mb, Action<T, K> action)
	{
		return new DisposableAction<T, K>(mb.gameObject, action);
	}
	public static DisposableAction<T> addAction<T>(this MonoBehaviour mb, Action<T> action)
	{
		return new DisposableAction<T>(mb.gameObject, action);
	}

	public static DisposableAction addAction(this MonoBehaviour mb, Action action)
	{
		return new DisposableAction(mb.gameObject, action);
	}
}

public class ErrorCode
{
	/// <summary>
	/// 10s are general database errors and timeouts, 20s Facebook, 30s Fyber and 40s Google.
	/// </summary>
	public const int UNKNOWN_DB_ERROR = 10;
	public const int TIMEOUT = 11;

	public const int FACEBOOK_UNKNOWN_ERROR = 20;
	public const int FACEBOOK_NOT_LOGGED = 21;
	public const int FACEBOOK_ALREADY_ASSOCIATED = 22;
	public const int FACEBOOK_USER_INFO_ERROR = 23;
	public const int FACEBOOK_GET_FRIENDS_ERROR = 24;
	public const int FACEBOOK_GET_INVITABLE_FRIENDS_ERROR = 25;

	public const int FYBER_UNKNOWN_ERROR = 30;
	public const int FYBER_AD_NOT_FINISHED = 31;
	public const int FYBER_AD_NOT_AVAILABLE = 32;

	public const int GOOGLE_UNKNOWN_ERROR = 40;
	public const int GOOGLE_NOT_LOGGED = 41;
	public const int GOOGLE_ALREADY_ASSOCIATED = 42;
}
