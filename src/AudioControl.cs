/*
 * Gives each enabled audio source a random volume and pitch within its ranges, then plays it.
 */
using UnityEngine;
using J;
using FullInspector;

public class AudioControl : BaseBehavior<FullSerializerSerializer> {

	public MinMax volume;
	public MinMax pitch;

	void OnEnable() {
		audio.volume = Random.Range(volume.min, volume.max);
		audio.pitch = Random.Range(pitch.min, pitch.max);
		audio.Play();
	}

}
