/*
 * Holds one background per level; level 1 maps to index 0.
 */
using UnityEngine;

public class HeroBg : MonoBehaviour {
	public static HeroBg main;

	public Sprite[] spriteLevels;

	public Sprite GetHeroBgByLevel(int level) {
		return spriteLevels[level - 1];
    }

	private void Awake() {
		main = this;
	}
	private void Update() {
	}
}
