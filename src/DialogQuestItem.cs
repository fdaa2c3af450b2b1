/*
 * One row in the quest list. It does nothing until quest is set. Each frame it colours the row by
 * whether the quest can be finished and shows the name, remaining time, reward and needed item
 * with held count. It also draws one star per quest level plus one. A click forwards the quest to
 * the handler.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System;

public class DialogQuestItem : MonoBehaviour,IPointerClickHandler
{

	public interface IDialogQuestItemHandler{
		void OnClick(Quest quest);
	}
	public Quest quest;
	public IDialogQuestItemHandler cb;
	public GameObject goName;
	public GameObject goTime;
	public GameObject goNeed;

	public GameObject goReward;
	public GameObject goStars;
	public GameObject prefabStar;
	public Color colorNormal;
	public Color colorCanFinish;
	public Color[] colorRares;

	// Use this for initialization
	void Start ()
	{
		Update ();
	}
	
	// Update is called once per frame
	void Update ()
	{
		if (quest == null) {
			return;
		}
		// The colour is reset to normal first, so a quest that stops being finishable loses its
		// highlight.
		GetComponent<Image> ().color = colorNormal;
		if (quest.CanFinish ()) {
			GetComponent<Image> ().color = colorCanFinish;
		}
		goName.GetComponent<Text> ().text = quest.name;
		// Remaining seconds are the expiry minus the game clock, cast to int; the value goes
		// negative once expired.
		int remain=(int)(quest.ExpireTime-GameData.main.time);
		goTime.GetComponent<Text> ().text = Util.Time2String(remain);
		string strResId;
		string strName;
		int count;
		strResId=quest.strReward.Split(':')[0];
		count=Util.C2Int(quest.strReward.Split(':')[1]);
		strName=ResHelper.GetResData(strResId).name;
		goReward.GetComponent<Text> ().text = strName+ "x" +Util.FormatNumber(count);
		strResId=quest.strNeed.Split(':')[0];
		count=Util.C2Int(quest.strNeed.Split(':')[1]);
		strName=EquipmentHelper.GetEquipmentData(strResId).name;
		int num=GameHelper.GetEquipmentNum(strResId);
		goNeed.GetComponent<Text> ().text = strName+"   "+Util.FormatNumber(num)+"/"+Util.FormatNumber(count);
		// Need text is tinted by rarity, using the 1-based rare minus one as the index.
		goNeed.GetComponent<Text> ().color= colorRares[EquipmentHelper.GetEquipmentData(strResId).rare-1];
		// Star count is questLevel + 1, so level 0 shows one star; stars are rebuilt only when the
		// count differs.
		if (goStars.transform.childCount != (quest.questLevel + 1)) {
			Util.ClearTransformChildren (goStars);
			for (int i = 0; i < (quest.questLevel + 1); i++) {
				GameObject.Instantiate<GameObject> (prefabStar, goStars.transform);
			}
		}
	}

	#region IPointerClickHandler implementation

	void IPointerClickHandler.OnPointerClick (PointerEventData eventData)
	{
		if (cb != null) {
			cb.OnClick (quest);
		}
	}

	#endregion
}
