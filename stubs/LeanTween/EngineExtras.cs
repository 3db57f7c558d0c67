// Stand-in for the extras' per-frame service (LeanTween, A* paths, Unity Ads), hooked into the engine loop: not any library's code.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static partial class Engine
	{
		static List<Action> nextFrame = new List<Action>();

		// stand-in: runs the action at the start of the next frame
		internal static void NextFrame(Action a) { nextFrame.Add(a); }

		static partial void ResetExtras() { nextFrame.Clear(); LeanTween.Clear(); }

		static partial void UpdateExtras()
		{
			List<Action> due = nextFrame;
			nextFrame = new List<Action>();
			foreach (Action a in due) a();
			LeanTween.Tick();
		}
	}
}
