/*
 * A map object the team can use, described by InteractionHelper data under interactionId, with a
 * before/after state. Interact applies the effect chosen by the id. The exit asks for confirmation
 * through DialogConfirm, and OnYes advances the stage. Traps hurt or debuff the team, other
 * objects restore or buff it, and boxes give tiered loot only when their surroundings are clear.
 * Except for the exit and an unopened box, an interaction sets the state to afterinter and calls
 * Stage.currentStage.CheckExit, so it takes effect once.
 */
using System.Collections.Generic;
using UnityEngine;

public class Interaction : DialogConfirm.IDialogConfirmYesHandler {
	/// <summary>
	/// Each instance gets a random GUID written without hyphens.
	/// </summary>
	public string id = System.Guid.NewGuid().ToString("N");
	public string interactionId;
	public InteractionState interactionState;

	public enum InteractionState
	{
		beforeinter,
		afterinter,
	}

	/// <summary>
	/// True only when the data flag matching the current state allows interaction.
	/// </summary>
	public bool CanShowDialog()
	{
		if (this.interactionState == InteractionState.beforeinter && this.GetInteractionData ().interBefore) {
			return true;
		}
		if (this.interactionState == InteractionState.afterinter && this.GetInteractionData ().interAfter) {
			return true;
		}
		return false;
	}

	public InteractionHelper.InteractionData GetInteractionData()
	{
		return InteractionHelper.GetInteractionData (interactionId);
	}

	/// <summary>
	/// Linear search by reference through the current stage's map units; null if none holds this
	/// object.
	/// </summary>
	public MapData.MapUnit GetMapUnit()
	{
		foreach (MapData.MapUnit unit in Stage.currentStage.mapData.listData) {
			if (unit.interaction == this) {
				return unit;
			}
		}
		return null;
	}


	public void Interact()
	{
		// The exit never changes state here. The prompt appears only in afterinter, with different
		// text on the final floor but the same callId, so OnYes advances in both cases.
		if (this.interactionId == "出口") {
			if (this.interactionState == InteractionState.afterinter) {
				if(!BattleMain.main.IsFinalFloor())
				{
					DialogConfirm.main.Show ("要进入下一层么", this, "confirm_next_sub_stage", null);
				}else{
					DialogConfirm.main.Show ("要结束冒险么", this, "confirm_next_sub_stage", null);			
				}
			}
			Stage.currentStage.CheckExit ();
			return;
		}
		if (this.interactionState == InteractionState.afterinter) {
			return;
		}
		int level = Stage.currentStage.GetStageData ().level;
		int dmg = 0;
		switch (interactionId) {
		case "陷阱":
			level = Stage.currentStage.GetStageData ().level;
			// Integer division: at level 9 the trap deals 2 + 3 = 5 damage.
			dmg = 2 + level / 3;
			Fight.Damage (null, Team.main, dmg, Color.red, false, "", false, false);
			Team.main.ChangeSan (-5);
			SoundHelper.PlayAudio ("chuxue");
			break;
		case "剧毒陷阱":
			level = Stage.currentStage.GetStageData ().level;
			// The buff id gets the suffix 2+level/10 and lasts 3+level/10 turns; at level 25 that
			// is suffix 4 for 5 turns.
			Team.main.AddBuff(new Buff(){ wordId = "中毒-"+(2+level/10), lastTurns = 3+level/10});
			Team.main.ChangeSan (-5);
			SoundHelper.PlayAudio ("du");
			break;
		case "爆炸陷阱":
			level = Stage.currentStage.GetStageData ().level;
			Team.main.AddBuff(new Buff(){ wordId = "燃烧-"+(2+level/10), lastTurns = 3+level/10});
			Team.main.ChangeSan (-5);
			SoundHelper.PlayAudio ("chuxue");
			break;
		case "废弃的营地":
			Team.main.MakeFull ();
			foreach (Hero h in Team.main.listHeros) {
				h.MakeFull ();
				foreach (Skill sk in h.listSkills) {
					// Random.Range with ints excludes its upper bound, hence +1. With 1 cast left
					// of 5, the result is 3 to 5.
					sk.leftCastTimes = Random.Range ((sk.leftCastTimes + sk.GetSkillData ().castTimes) / 2, sk.GetSkillData ().castTimes + 1);
				}
			}
			SoundHelper.PlayAudio ("mofaxuanlv");
			break;
		case "泉水":
			foreach (Hero h in Team.main.listHeros) {
				h.MakeFull ();
			}
			SoundHelper.PlayAudio ("chixueping");
			break;
		case "光明祭坛":
			// Restores half of max sanity and 30% of max light.
			Team.main.ChangeSan (Team.main.GetSanMax () * 0.5f);
			Team.main.ChangeLight (Team.main.GetLightMax () * 0.3f);
			SoundHelper.PlayAudio ("mofaxuanlv");
			break;
		case "诅咒祭坛":
			foreach (Hero h in Team.main.listHeros) {
				// Two 20-turn buffs per hero with suffix 1+level/10, traded for 10 sanity.
				h.AddBuff(new Buff(){wordId = "物攻提高-"+(1+level/10), lastTurns = 20});
				h.AddBuff(new Buff(){wordId = "魔攻提高-"+(1+level/10), lastTurns = 20});
			}
			Team.main.ChangeSan (-10);
			SoundHelper.PlayAudio ("chuxue");
			break;
		case "遗弃的灯油":
			Team.main.ChangeLight (Team.main.GetLightMax () * 0.5f);
			SoundHelper.PlayAudio ("chixueping");
			break;
		case "普通的箱子":
			// A box opens only when no neighbor has fogState 0 or a monster. Otherwise it returns
			// without calling CheckExit and can be opened later.
			foreach (MapData.MapUnit mu in Stage.currentStage.mapData.GetNeighborMapUnits (GetMapUnit())) {
				if (mu.fogState == 0) {
					return;
				}
				if (mu.monster != null) {
					return;
				}
			}
			// Box tier 1, 2 or 3 selects the loot table and also the sanity gain.
			Dictionary<string,int> loot1 = LootHelper.GetBoxLoot (Stage.currentStage.GetStageData ().level, 1, Stage.currentStage.stageId);
			if (loot1 == null || loot1.Keys.Count == 0) {
				TextWarning.main.Show ("空箱子 被耍了啊", 1.5f);
			}
			foreach (string id in loot1.Keys) {
				BattleMain.main.LootRes (id, loot1 [id],GetMapUnit());
			}
			Team.main.ChangeSan (1);
			SoundHelper.PlayAudio ("xianjing");
			break;
		case "结实的箱子":
			foreach (MapData.MapUnit mu in Stage.currentStage.mapData.GetNeighborMapUnits (GetMapUnit())) {
				if (mu.fogState == 0) {
					return;
				}
				if (mu.monster != null) {
					return;
				}
			}
			Dictionary<string,int> loot2 = LootHelper.GetBoxLoot (Stage.currentStage.GetStageData ().level, 2, Stage.currentStage.stageId);
			if (loot2 == null || loot2.Keys.Count == 0) {
				TextWarning.main.Show ("空箱子 被耍了啊", 1.5f);
			}
			foreach (string id in loot2.Keys) {
				BattleMain.main.LootRes (id, loot2 [id],GetMapUnit());
			}
			Team.main.ChangeSan (2);
			SoundHelper.PlayAudio ("xianjing");
			break;
		case "华丽的箱子":
			foreach (MapData.MapUnit mu in Stage.currentStage.mapData.GetNeighborMapUnits (GetMapUnit())) {
				if (mu.fogState == 0) {
					return;
				}
				if (mu.monster != null) {
					return;
				}
			}
			Dictionary<string,int> loot3 = LootHelper.GetBoxLoot (Stage.currentStage.GetStageData ().level, 3, Stage.currentStage.stageId);
			if (loot3 == null || loot3.Keys.Count == 0) {
				TextWarning.main.Show ("空箱子 被耍了啊", 1.5f);
			}
			foreach (string id in loot3.Keys) {
				BattleMain.main.LootRes (id, loot3 [id],GetMapUnit());
			}
			Team.main.ChangeSan (3);
			SoundHelper.PlayAudio ("xianjing");
			break;
		default:
			break;
		}
		// The state is set after the effect runs, so a box that returns early below stays unused.
		this.interactionState = InteractionState.afterinter;
		Stage.currentStage.CheckExit ();
	}

	/// <summary>
	/// Only the exit's confirmation id is handled; other ids are ignored.
	/// </summary>
	public void OnYes(string callId)
	{
		if (callId == "confirm_next_sub_stage") {
			BattleMain.main.NextSubStage ();
		}
	}
}
