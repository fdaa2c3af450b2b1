/*
 * Detail dialog for a single quest. Show stores the quest before opening, and SetUI reads it.
 * Reward and need strings have the form "id:count"; the reward is looked up as a resource and the
 * need as equipment. Update shows the finish button only while the quest can be finished. Finish
 * and give-up go through DialogConfirm with call ids handled in OnYes; extend passes an inline
 * delegate instead.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class DialogQuestDetail : Dialog,DialogConfirm.IDialogConfirmYesHandler{
	public static DialogQuestDetail main;
	/// <summary>
	/// Set by Show; Update guards against null but SetUI reads it directly.
	/// </summary>
	private Quest quest;

	public Sprite[] spriteRares;
	public GameObject goTitle;
	public GameObject goDesc;
	public GameObject goImageRareReward;
	public GameObject goImageReward;
	public GameObject goTextReward;
	public GameObject goImageRareNeed;
	public GameObject goImageNeed;
	public GameObject goTextNeed;
	public GameObject goButtonFinish;

	public override void SetUI ()
	{
		base.SetUI ();
		goTitle.GetComponent<Text> ().text = quest.name;
		goDesc.GetComponent<Text> ().text = quest.desc;
		string strResId;
		string strName;
		int count;
		// Only the first "id:count" pair is read here, e.g. "x:300" gives id x and count 300.
		strResId=quest.strReward.Split(':')[0];
		count=Util.C2Int(quest.strReward.Split(':')[1]);
		ResHelper.ResData reward = ResHelper.GetResData (strResId);
		strName=reward.name;
		// Rarity is 1-based, so rare 1 selects spriteRares[0].
		goImageRareReward.GetComponent<Image> ().sprite = spriteRares [reward.rare-1];
		goImageReward.GetComponent<Image> ().sprite = SpriteHelper.GetSprite (reward.spriteId);
		goTextReward.GetComponent<Text> ().text =strName+" x "+Util.FormatNumber(count);
		strResId=quest.strNeed.Split(':')[0];
		count=Util.C2Int(quest.strNeed.Split(':')[1]);
		EquipmentHelper.EquipmentData needData = EquipmentHelper.GetEquipmentData (strResId);
		strName=needData.name;
		goImageRareNeed.GetComponent<Image> ().sprite = spriteRares [needData.rare-1];
		goImageNeed.GetComponent<Image> ().sprite = SpriteHelper.GetSprite (needData.spriteId);
		int num = GameHelper.GetEquipmentNum (strResId);
		// Shows owned over needed, e.g. 3 held of 5 gives "name 3/5".
		goTextNeed.GetComponent<Text> ().text = strName+" "+num+"/"+Util.FormatNumber(count);
	}
	public override void Start ()
	{
		base.Start ();
		main=this;
	}
	public override void Update ()
	{
		base.Update ();
		if (quest != null) {
			goButtonFinish.SetActive (quest.CanFinish ());
		}
	}
	public void Finish(){
		if (!GameHelper.CanTakeEquipment (Util.String2DictInt (quest.strNeed))) {
			DialogAlert.main.Show ("没有足够的物品");
			return;
		}
		DialogConfirm.main.Show ("确定提交物品以完成任务么?",this, "quest_finish");
	}
	public void GiveUp(){
		// The confirm handler checks again for the 2 premium coupons.
		if (GameData.main.moneyAdv < 2) {
			DialogAlert.main.Show ("更换任务需要2黑市券");
			return;
		}
		DialogConfirm.main.Show ("确定花费2黑市券更换任务么?",this, "quest_giveup");
	}
	public void Extend(){
		DialogConfirm.main.Show ("是否要花费2黑市券延长任务24小时?", delegate {
			SoundHelper.PlayAudio("shubiaodianji");
			if(GameData.main.moneyAdv<2){
				DialogAlert.main.Show("券不够哦");
				return;
			}
			GameData.main.moneyAdv-=2;
			// Pushes the expiry back 86400 seconds, which is 24 hours, after taking 2 coupons.
			quest.ExpireTime+=86400;
		});
	}
	public void Show (Quest quest)
	{
		// Must be set before base.Show, which presumably triggers SetUI reading the quest.
		this.quest = quest;
		base.Show (true);
	}
	#region DialogConfirm.IDialogConfirmYesHandler implementation

	void DialogConfirm.IDialogConfirmYesHandler.OnYes (string callId)
	{
		switch (callId) {
		case "quest_finish":
			SilentHide ();
			SoundHelper.PlayAudio ("renwuwancheng");
			Dictionary<string,int> need = Util.String2DictInt (quest.strNeed);
			GameHelper.TakeEquipment (need);
			Dictionary<string,int> reward = Util.String2DictInt (quest.strReward);
			GameHelper.StoreRes (reward);
			DialogGain.main.Show ("商队支付了",reward, 0, null);
			// Fame gain is 3% of the maximum with a floor of 6: a max of 1000 gives 30, while a
			// max of 100 gives 3, raised to 6.
			GameHelper.ChangeFame(Mathf.Max(6,GameHelper.GetFameMax()*0.03f));
			// The finished quest is replaced at the same index by a new quest of the same level,
			// keeping list order.
			GameData.main.listQuests [GameData.main.listQuests.IndexOf (quest)] = GameHelper.GenQuest (quest.questLevel);
			break;
		case "quest_giveup":
			// An early return here skips the Save below.
			if(GameData.main.moneyAdv<2){
				DialogAlert.main.Show("券不够哦");
				return;
			}
			SilentHide ();
			SoundHelper.PlayAudio ("cuowu1");
			GameData.main.listQuests [GameData.main.listQuests.IndexOf (quest)] = GameHelper.GenQuest (quest.questLevel);
			GameData.main.moneyAdv-=2;
			break;
		}
		// Reached after either call id, so both finishing and giving up are persisted.
		GameData.Save ();
	}

	#endregion
}
