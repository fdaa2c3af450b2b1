/*
 * Options dialog that redraws the music and sound buttons from GameOption every frame. The toggles
 * flip a flag, save and play a click sound. Delete asks for confirmation, then removes the save
 * file and reinitialises GameData. The guide buttons set or reset guide flags and save.
 */
using UnityEngine;
using UnityEngine.UI;
using System.IO;

public class DialogOption : Dialog, DialogConfirm.IDialogConfirmYesHandler
{
	public static DialogOption main;
	public GameObject goButtonMusic;
	public GameObject goButtonAudio;
	public Color colorOn;
	public Color colorOff;

	public override void Start ()
	{
		main = this;
		base.Start ();
		Update ();
	}

	public override void Update ()
	{
		base.Update ();
		// Each button's colour and label are recomputed every frame, so a toggle shows up on the
		// next frame.
		if (GameOption.main.music) {
			goButtonMusic.GetComponent<Image> ().color = colorOn;
			goButtonMusic.transform.Find ("Text").GetComponent<Text> ().text = "音乐:开";
		} else {
			goButtonMusic.GetComponent<Image> ().color = colorOff;
			goButtonMusic.transform.Find ("Text").GetComponent<Text> ().text = "音乐:关";
		}
		if (GameOption.main.audio) {
			goButtonAudio.GetComponent<Image> ().color = colorOn;
			goButtonAudio.transform.Find ("Text").GetComponent<Text> ().text = "音效:开";
		} else {
			goButtonAudio.GetComponent<Image> ().color = colorOff;
			goButtonAudio.transform.Find ("Text").GetComponent<Text> ().text = "音效:关";
		}
	}

	public void SwitchMusic ()
	{
		GameOption.main.music = !GameOption.main.music;
		GameOption.Save ();
		SoundHelper.PlayAudio ("shubiaodianji");
	}

	public void SwitchAudio ()
	{
		GameOption.main.audio = !GameOption.main.audio;
		GameOption.Save ();
		SoundHelper.PlayAudio ("shubiaodianji");
	}

	public void DeleteSave ()
	{
		// No call id is passed, and OnYes ignores callId, so any confirmation sent to this dialog
		// deletes the save.
		DialogConfirm.main.Show ("确定要删除存档么?",this);
	}

	void DialogConfirm.IDialogConfirmYesHandler.OnYes (string callId)
	{
		// The save lives in the platform's persistent data folder under a fixed file name.
		string fullpath = Application.persistentDataPath + "/gamesave.save";
		if (File.Exists (fullpath)) {
			File.Delete (fullpath);
		}
		// GameData.main is cleared before Init, so Init starts from an empty state.
		GameData.main = null;
		GameData.Init ();
	}

	public void JumpGuide ()
	{
		GameData.SetFlag ("need_guide", 0);
		GameData.Save ();
	}

	public void RestartGuide ()
	{
		GameData.SetFlag ("need_guide", 1);
		// Clears guide_0 through guide_7, eight flags, so every guide step runs again.
		for (int i = 0; i <= 7; i++) {
			GameData.RemoveFlag ("guide_" + i);
		}
		GameData.Save ();
	}
}
