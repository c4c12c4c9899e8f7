// Stand-in for the asset store's iTween (global class). Nothing is drawn, so a tween does not
// animate: like iTween it lives as a component on the tweened object, and after its time (plus
// delay) it sets the end value, sends "onupdate" with that value and "oncomplete" with
// "oncompleteparams" by method name (as GameObject.SendMessage does, default target the tweened
// object), then removes itself. A looping tween never ends and changes nothing. Destroying the
// component (or its object) before the end cancels it. Hashtable keys are read ignoring case, as
// the game writes both "easeType" and "easetype" styles; the ease only shapes the motion in
// between, so it does not matter here.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class iTween : MonoBehaviour
{
	public enum EaseType
	{
		easeInSine,
		easeOutSine,
		easeInOutSine,
		easeInBack,
		easeOutBack,
		easeOutBounce,
		easeOutElastic,
		easeInOutExpo
	}

	public enum LoopType
	{
		none,
		loop,
		pingPong
	}

	private enum Kind
	{
		MoveTo,
		MoveBy,
		ScaleTo,
		ValueTo,
		ShakePosition
	}

	// iTween's default length when a call gives no time.
	private const float DefaultTime = 1f;

	private Kind kind;
	private Dictionary<string, object> args;

	/// <summary>
	/// Pairs of key and value into a Hashtable: Hash("time", 1f, "delay", 0.5f).
	/// </summary>
	public static Hashtable Hash(params object[] args)
	{
		if (args.Length % 2 != 0)
		{
			Debug.LogError("iTween.Hash needs an even number of arguments (key, value pairs)");
		}
		Hashtable table = new Hashtable(args.Length / 2);
		for (int i = 0; i + 1 < args.Length; i += 2)
		{
			table[args[i]] = args[i + 1];
		}
		return table;
	}

	/// <summary>
	/// Keys: "position" (Vector3 or Transform) or "x"/"y"/"z", "islocal".
	/// </summary>
	public static void MoveTo(GameObject target, Hashtable args)
	{
		Launch(target, args, Kind.MoveTo);
	}

	/// <summary>
	/// Keys: "amount" (Vector3) or "x"/"y"/"z": a move along the object's own axes.
	/// </summary>
	public static void MoveBy(GameObject target, Hashtable args)
	{
		Launch(target, args, Kind.MoveBy);
	}

	public static void MoveBy(GameObject target, Vector3 amount, float time)
	{
		MoveBy(target, Hash("amount", amount, "time", time));
	}

	/// <summary>
	/// Keys: "scale" (Vector3 or Transform) or "x"/"y"/"z".
	/// </summary>
	public static void ScaleTo(GameObject target, Hashtable args)
	{
		Launch(target, args, Kind.ScaleTo);
	}

	public static void ScaleTo(GameObject target, Vector3 scale, float time)
	{
		ScaleTo(target, Hash("scale", scale, "time", time));
	}

	/// <summary>
	/// Keys: "from", "to" (float, Vector2, Vector3...), "onupdate" gets the value: at the end, "to".
	/// </summary>
	public static void ValueTo(GameObject target, Hashtable args)
	{
		Launch(target, args, Kind.ValueTo);
	}

	/// <summary>
	/// A shake ends where it started, so only the callbacks remain.
	/// </summary>
	public static void ShakePosition(GameObject target, Hashtable args)
	{
		Launch(target, args, Kind.ShakePosition);
	}

	private static void Launch(GameObject target, Hashtable table, Kind kind)
	{
		iTween tween = target.AddComponent<iTween>();
		tween.kind = kind;
		tween.args = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
		foreach (DictionaryEntry entry in table)
		{
			tween.args[entry.Key.ToString()] = entry.Value;
		}
		if (tween.Loops())
		{
			return;
		}
		Engine.After(tween.GetFloat("delay", 0f) + tween.GetFloat("time", DefaultTime), tween.End);
	}

	private bool Loops()
	{
		object loopType = Get("looptype");
		return loopType != null && !string.Equals(loopType.ToString(), "none", StringComparison.OrdinalIgnoreCase);
	}

	private void End()
	{
		// Destroyed with its object or by the game: cancelled.
		if (this == null)
		{
			return;
		}
		GameObject tweened = gameObject;
		object endValue = SetEndValue(tweened.transform);
		Destroy(this);
		Send(tweened, "onupdatetarget", "onupdate", endValue);
		Send(tweened, "oncompletetarget", "oncomplete", Get("oncompleteparams"));
	}

	// Puts the object where the tween ends; returns the value handed to onupdate (ValueTo's "to",
	// else none).
	private object SetEndValue(Transform transform)
	{
		switch (kind)
		{
		case Kind.MoveTo:
			if (GetBool("islocal"))
			{
				transform.localPosition = EndVector("position", transform.localPosition);
			}
			else
			{
				transform.position = EndVector("position", transform.position);
			}
			return null;

		case Kind.MoveBy:
			transform.position = transform.position + transform.rotation * EndVector("amount", Vector3.zero);
			return null;

		case Kind.ScaleTo:
			transform.localScale = EndVector("scale", transform.localScale);
			return null;

		case Kind.ValueTo:
			return EndValue();

		default:
			return null;
		}
	}

	// The end point of a move or scale (or a MoveBy's amount): the key's Vector3 or Transform,
	// else the current value with each of "x", "y", "z" that is given replaced.
	private Vector3 EndVector(string key, Vector3 current)
	{
		object value = Get(key);
		if (value is Vector3)
		{
			return (Vector3)value;
		}
		if (value is Transform)
		{
			Transform end = (Transform)value;
			return key == "scale" ? end.localScale : end.position;
		}
		return new Vector3(GetFloat("x", current.x), GetFloat("y", current.y), GetFloat("z", current.z));
	}

	// ValueTo tweens floats: a number given as int or double arrives as float.
	private object EndValue()
	{
		object to = Get("to");
		if (to is int || to is double || to is long)
		{
			return Convert.ToSingle(to);
		}
		return to;
	}

	private void Send(GameObject tweened, string targetKey, string methodKey, object value)
	{
		string method = Get(methodKey) as string;
		if (string.IsNullOrEmpty(method))
		{
			return;
		}
		// A target that was given but is destroyed by now gets nothing.
		GameObject target = args.ContainsKey(targetKey) ? Get(targetKey) as GameObject : tweened;
		if (target == null)
		{
			return;
		}
		if (value == null)
		{
			target.SendMessage(method, SendMessageOptions.DontRequireReceiver);
		}
		else
		{
			target.SendMessage(method, value, SendMessageOptions.DontRequireReceiver);
		}
	}

	private object Get(string key)
	{
		object value;
		return args.TryGetValue(key, out value) ? value : null;
	}

	private float GetFloat(string key, float fallback)
	{
		object value = Get(key);
		return value == null ? fallback : Convert.ToSingle(value);
	}

	private bool GetBool(string key)
	{
		object value = Get(key);
		return value != null && Convert.ToBoolean(value);
	}
}
