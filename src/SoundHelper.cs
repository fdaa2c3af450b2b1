/*
 * Plays background music and sound effects from Resources through a shared clip cache. While the
 * music option is on, Update keeps one non-looping source going, picking a random track for the
 * main or battle scene each time one ends. PlayAudio fires one-shot effects at the camera position
 * when the audio option is on.
 */
using System.Collections.Generic;
using UnityEngine;

public class SoundHelper : MonoBehaviour {

	void Start () {
		musicSource = this.gameObject.AddComponent<AudioSource>();
		musicSource.playOnAwake = false;
		musicSource.loop = false;
		musicSource.volume = 0.5f;
	}

	static Dictionary<string, AudioClip> dictData = new Dictionary<string, AudioClip> ();

	public static SoundHelper main;
	public AudioSource musicSource;
	// Update is called once per frame
	void Update () {
		if (GameOption.main.music) {
			if (!musicSource.isPlaying) {
				if (UnityEngine.SceneManagement.SceneManager.GetActiveScene ().name == "MainScene") {
					// Integer Random.Range excludes its upper bound, so this picks track 1, 2 or
					// 3.
					string pathClip = "audio/music/chengzhen" + UnityEngine.Random.Range (1, 4);
					musicSource.clip = GetAudio (pathClip);
					musicSource.Play ();
				} else if (UnityEngine.SceneManagement.SceneManager.GetActiveScene ().name == "BattleScene") {
					string pathClip = "audio/music/zhandou" + UnityEngine.Random.Range (1, 4);
					musicSource.clip = GetAudio (pathClip);
					musicSource.Play ();
				}
			}
		} else {
			if (musicSource.isPlaying) {
				musicSource.Stop ();
			}
		}
	}

	public static void PlayAudio(string id){
		if (!GameOption.main.audio) {
			return;
		}
		if (id.IndexOf ("audio/", System.StringComparison.Ordinal) != 0) {
			// For example, "click" becomes "audio/sound/click"; paths already starting with
			// "audio/" are kept as given.
			id = "audio/sound/" + id;
		}
		AudioSource.PlayClipAtPoint (GetAudio (id), Camera.main.transform.position);
	}

	public static AudioClip GetAudio(string id){
		if (!dictData.ContainsKey (id)) {
			// A failed load is cached as null too, so the error is logged once per id.
			dictData[id] = Resources.Load<AudioClip>(id);
			if (dictData [id] == null) {
				Debug.LogError ("load audio clip failed, id:" + id);
			}
		}
		return dictData [id];
	}

}
