// Stand-in for LeanTween's per-frame service, hooked into the engine loop: not LeanTween's code.
namespace UnityEngine
{
	public static partial class Engine
	{
		static partial void ResetTweens() { LeanTween.Clear(); }
		static partial void UpdateTweens() { LeanTween.Tick(); }
	}
}
