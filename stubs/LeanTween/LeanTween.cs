// Stand-in for LeanTween's tween engine: not LeanTween's code.
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Only three ease types exist here; LeanTween defines many more.
/// </summary>
public enum LeanTweenType { linear, easeInOutSine, easeOutQuint }

public class LTDescr
{
	internal GameObject go;
	internal float from, to, time, passed;
	internal Func<float> getFrom;
	internal Action<float> set;
	LeanTweenType ease = LeanTweenType.linear;

	public LTDescr setEase(LeanTweenType easeType) { ease = easeType; return this; }

	internal bool Step(float dt)
	{
		if (getFrom != null) { from = getFrom(); getFrom = null; }
		passed += dt;
		float r = time > 0 ? Mathf.Clamp01(passed / time) : 1f;
		float e = ease == LeanTweenType.easeInOutSine ? -0.5f * (Mathf.Cos(Mathf.PI * r) - 1f)
			: ease == LeanTweenType.easeOutQuint ? 1f - Mathf.Pow(1f - r, 5f) : r;
		set(from + (to - from) * e);
		return r >= 1f;
	}
}

public static class LeanTween
{
	static List<LTDescr> tweens = new List<LTDescr>();

	static LTDescr Add(LTDescr d) { tweens.Add(d); return d; }

	public static LTDescr value(GameObject gameObject, Action<float> callOnUpdate, float from, float to, float time)
	{
		return Add(new LTDescr { go = gameObject, set = callOnUpdate, from = from, to = to, time = time });
	}

	public static LTDescr moveLocalX(GameObject gameObject, float to, float time)
	{
		Transform t = gameObject.transform;
		return Add(new LTDescr { go = gameObject, to = to, time = time, getFrom = () => t.localPosition.x,
			set = x => { Vector3 p = t.localPosition; p.x = x; t.localPosition = p; } });
	}

	/// <summary>
	/// Cancel removes every tween of the object at once, and a tween whose object is gone is
	/// dropped at the next tick.
	/// </summary>
	public static void cancel(GameObject gameObject) { tweens.RemoveAll(d => d.go == gameObject); }

	// stand-in: driven by the engine loop each frame, on scaled time
	internal static void Tick()
	{
		foreach (LTDescr d in tweens.ToArray())
			if (tweens.Contains(d) && (d.go == null || d.Step(Time.deltaTime))) tweens.Remove(d);
	}

	internal static void Clear() { tweens.Clear(); }
}
