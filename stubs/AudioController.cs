// Stand-in for the audio device: logs the sound.
using UnityEngine;

public class AudioController {
	public static void Play(string id, float volume) {
		Debug.Log("[audio] " + id);
	}
}
