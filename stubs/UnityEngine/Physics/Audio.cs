// Stand-in for Unity's audio (a silent device): not Unity's code.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class AudioClip : Object
	{
		public float length { get { return samples / (float)frequency; } }
		public int samples { get; private set; }
		public int frequency { get; private set; }
		AudioClip() { }
		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool _3D, bool stream)
		{
			return new AudioClip { name = name, samples = lengthSamples, frequency = frequency };
		}
	}

	public class AudioListener : Behaviour
	{
		public static bool pause;
	}

	public class AudioSource : Behaviour
	{
		public static readonly List<AudioClip> played = new List<AudioClip>(); // stand-in: what the device was asked to play, oldest first
		public AudioClip clip;
		public float volume = 1, pitch = 1;
		public bool loop;
		bool playing;
		float start;

		public bool isPlaying
		{
			get { return playing && clip != null && enabled && gameObject.activeInHierarchy && (loop || (Time.time - start) * Mathf.Abs(pitch) < clip.length); }
		}
		public void Play()
		{
			if (clip == null) return;
			playing = true; start = Time.time;
			played.Add(clip);
		}
		public void Stop() { playing = false; }
		/// <summary>
		/// Only the clip is recorded here and isPlaying is left as it was; in Unity a one-shot
		/// makes isPlaying true while it sounds.
		/// </summary>
		public void PlayOneShot(AudioClip clip, float volumeScale = 1) { if (clip != null) played.Add(clip); }
		public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume = 1)
		{
			GameObject go = new GameObject("One shot audio");
			go.transform.position = position;
			AudioSource s = go.AddComponent<AudioSource>();
			s.clip = clip; s.volume = volume;
			s.Play();
			Destroy(go, clip.length);
		}
	}
}
