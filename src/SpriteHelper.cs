/*
 * Caches sprites loaded from Resources by path. A missing sprite is logged and replaced by the
 * cancel icon, which is stored under the requested id.
 */
using System.Collections.Generic;
using UnityEngine;

public class SpriteHelper
{
	static Dictionary<string, Sprite> dict = new Dictionary<string, Sprite>();

	public static Sprite GetSprite(string id){
		if (!dict.ContainsKey (id)) {
			Load (id);
		}
		return dict [id];
	}

	public static void Load(List<string> ids){
		foreach(string id in ids){
			Load (id);
		}
	}

	/// <summary>
	/// Unlike GetSprite, this always reloads and overwrites the cached entry.
	/// </summary>
	public static void Load(string id){
		dict[id] = Resources.Load<Sprite>(id);
		if (dict [id] == null) {
			Debug.LogError ("load sprite failed, id:" + id);
			dict [id] = Resources.Load<Sprite> ("image/cancel_icon");
		}
	}
}
