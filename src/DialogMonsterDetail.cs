/*
 * Monster detail dialog: Show hands the monster to the info control, then opens the dialog.
 */
using UnityEngine;
using UnityEngine.UI;

public class DialogMonsterDetail : Dialog
{
	public static DialogMonsterDetail main;
	public MonsterInfoCtrl monsterInfo;

	public override void Start ()
	{
		main = this;
		base.Start ();
	}
	public void Show(Monster monster){
		monsterInfo.GetComponent<MonsterInfoCtrl> ().monster = monster;
		Show (true);
	}
}
