// Stand-in for the store's rating prompt: never asks to prompt; a prompt is logged.
using UnityEngine;

public class iRate {
	public static bool shouldPromptForRating {
		get { return false; }
	}

	public static void PromptForRating() {
		Debug.Log("[rate] prompt");
	}
}
