// Stand-in for Unity's Animator, legacy Animation, AnimationCurve and ParticleSystem (no skinning or particles drawn): not Unity's code.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public struct AnimatorStateInfo
	{
		internal string name;
		public float length;
		public bool IsName(string name) { return this.name != null && (name == this.name || name.EndsWith("." + this.name)); }
	}

	public class Animator : Behaviour
	{
		public float speed = 1;
		Dictionary<string, float> floats = new Dictionary<string, float>();
		Dictionary<int, float> weights = new Dictionary<int, float>();
		Dictionary<int, string> states = new Dictionary<int, string>();
		const float Length = 1; // stand-in: every state's clip lasts 1 s

		public void SetFloat(string name, float value) { floats[name] = value; }
		/// <summary>
		/// An unknown parameter gives 0 silently in this stub; Unity also returns 0 but logs a
		/// warning that the parameter does not exist.
		/// </summary>
		public float GetFloat(string name) { float v; floats.TryGetValue(name, out v); return v; }
		public void SetLayerWeight(int layerIndex, float weight) { weights[layerIndex] = weight; }
		public float GetLayerWeight(int layerIndex) { float w; return weights.TryGetValue(layerIndex, out w) ? w : layerIndex == 0 ? 1 : 0; }
		public void Play(string stateName, int layer = -1) { states[Math.Max(layer, 0)] = stateName; }
		/// <summary>
		/// The transition duration is ignored and the state changes at once, unlike Unity, which
		/// blends into the new state over that time.
		/// </summary>
		public void CrossFade(string stateName, float transitionDuration, int layer = -1) { Play(stateName, layer); }

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			string s;
			states.TryGetValue(layerIndex, out s);
			return new AnimatorStateInfo { name = s, length = Length };
		}
	}

	public class AnimationState
	{
		public string name;
		public float speed = 1;
	}

	public class Animation : Behaviour
	{
		Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();
		public AnimationState this[string name]
		{
			get { AnimationState s; if (!states.TryGetValue(name, out s)) states[name] = s = new AnimationState { name = name }; return s; } // stand-in: no clips here, a state exists once named
		}
	}

	public struct Keyframe
	{
		public float time, value, inTangent, outTangent;
		public Keyframe(float time, float value) : this(time, value, 0, 0) { }
		public Keyframe(float time, float value, float inTangent, float outTangent) { this.time = time; this.value = value; this.inTangent = inTangent; this.outTangent = outTangent; }
	}

	[Serializable]
	public class AnimationCurve
	{
		public Keyframe[] keys;
		public AnimationCurve() : this(new Keyframe[0]) { }
		public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }

		public float Evaluate(float time)
		{
			if (keys == null || keys.Length == 0) return 0;
			if (time <= keys[0].time) return keys[0].value;
			for (int i = 1; i < keys.Length; i++)
			{
				Keyframe a = keys[i - 1], b = keys[i];
				if (time > b.time) continue;
				float dt = b.time - a.time, s = (time - a.time) / dt, s2 = s * s, s3 = s2 * s;
				if (float.IsInfinity(a.outTangent) || float.IsInfinity(b.inTangent)) return a.value;
				return (2 * s3 - 3 * s2 + 1) * a.value + (s3 - 2 * s2 + s) * dt * a.outTangent + (3 * s2 - 2 * s3) * b.value + (s3 - s2) * dt * b.inTangent;
			}
			return keys[keys.Length - 1].value;
		}
	}

	public class ParticleSystem : Component
	{
		public float emissionRate = 10;
	}
}
