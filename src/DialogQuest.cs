/*
 * Quest list dialog. It keeps one DialogQuestItem per entry in GameData's quest list, recreating
 * the items only when the count differs. Every frame it rebinds each item's quest and callback by
 * index. A click on an item opens the quest detail dialog.
 */
using UnityEngine;
using UnityEngine.UI;

public class DialogQuest : Dialog,DialogQuestItem.IDialogQuestItemHandler
{
	public static DialogQuest main;
	public GameObject goContainer;
	public GameObject prefabQuestItem;

	public override void Start ()
	{
		base.Start ();
		main = this;
		Update ();
	}

	public override void Update ()
	{
		base.Update ();
		
		if (goContainer.transform.childCount != GameData.main.listQuests.Count) {
			Util.ClearTransformChildren (goContainer);
			// Instantiates items until the child count matches the quest count.
			while (goContainer.transform.childCount != GameData.main.listQuests.Count) {
				GameObject.Instantiate<GameObject> (prefabQuestItem, goContainer.transform);
			}
		}
		for(int i=0;i<GameData.main.listQuests.Count;i++){
			// Rebinding by index every frame makes a quest that was replaced in the list show up
			// on its existing row.
			goContainer.transform.GetChild(i).GetComponent<DialogQuestItem>().quest=GameData.main.listQuests[i];
			goContainer.transform.GetChild(i).GetComponent<DialogQuestItem>().cb = this;
		}
	}
	#region DialogQuestItem.IDialogQuestItemHandler implementation

	void DialogQuestItem.IDialogQuestItemHandler.OnClick (Quest quest)
	{
		DialogQuestDetail.main.Show (quest);
	}

	#endregion
}
