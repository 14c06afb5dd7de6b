/*
 * Fades to the named scene through the Fader instance, creating one if none exists.
 */
using UnityEngine;

public static class Initiate {
	public static void Fade(string scene) {
		var fader = Fader.Instance;
		if (fader == null) {
			GameObject obj = new GameObject("Fader");
			fader = obj.AddComponent<Fader>();
		}

		fader.FadeToScene(scene);
	}
}
