/*
 * Holds one generated stage. FromStageData builds a grid map from stage data, scatters monsters,
 * elites, bosses and interactions on random cells, and picks a start cell. The Dec methods lower
 * the remaining counts, never below zero. CheckExit reveals and unlocks every exit interaction
 * once all four counts are at zero. currentStage is a static slot for one stage.
 */
using System.Collections.Generic;
using UnityEngine;

public class Stage
{
	static public Stage currentStage;
	public string stageId;
	public MapData mapData;

	public List<string> listPlayerStageWords;
	public List<string> listMonsterStageWords;
	public int bossCount;
	public int eliteCount;
	public int monsterCount;
	public int interactionCount;

	public StageHelper.StageData GetStageData(){
		return StageHelper.GetStageData (stageId);
	}

	public void CheckExit(){
		// Until all four counts are at zero, this does nothing.
		if (bossCount <= 0 && eliteCount <= 0 && monsterCount <= 0 && interactionCount <= 0) {
			foreach (MapData.MapUnit mu in mapData.listData) {
				if (mu.interaction != null && mu.interaction.interactionId == "出口") {
					mu.detect = true;
					mu.interaction.interactionState = Interaction.InteractionState.afterinter;
				}
			}
		}
	}

	public void DecBossCount(){
		if (bossCount > 0) {
			bossCount--;
		}
	}

	public void DecEliteCount(){
		if (eliteCount > 0) {
			eliteCount--;
		}
	}

	public void DecMonsterCount(){
		if (monsterCount > 0) {
			monsterCount--;
		}
	}

	public void DecInteractionCount(){
		if (interactionCount > 0) {
			interactionCount--;
		}
	}


	public void FromStageData(StageHelper.StageData sd){
		stageId = sd.id;
		// Lists are reference types, so the stage shares these lists with its StageData rather
		// than copying them.
		listPlayerStageWords = sd.listWordsPlayer;
		listMonsterStageWords = sd.listWordsEnemy;
		bossCount = sd.bossCount;
		eliteCount = sd.eliteCount;
		monsterCount = sd.monsterCount;
		interactionCount = sd.interactionCount;
		mapData = new MapData ();
		mapData.width = sd.width;
		mapData.height = sd.height;
		mapData.listData = new List<MapData.MapUnit>();
		// Cells are stored row by row: with width 5, index 7 is x 2, y 1.
		for (int i = 0; i < sd.width * sd.height; i++) {
			MapData.MapUnit mu = new MapData.MapUnit ();
			mu.x = i % sd.width;
			mu.y = i / sd.width;
			mapData.listData.Add (mu);
		}
		Dictionary<string, int> dictMonsters = Util.String2DictInt(sd.strMonsterInfos);
		foreach (string id in dictMonsters.Keys) {
			int count = dictMonsters[id];
			// Placement keeps drawing random cells and skips any that already hold a monster,
			// decrementing count only on a successful placement.
			while (count > 0) {
				int _index = UnityEngine.Random.Range (0, mapData.listData.Count);
				MapData.MapUnit mu = mapData.listData [_index];
				if (mu.monster == null) {
					mu.monster = new Monster ();
					mu.monster.monsterId = id;
					mu.monster.level = sd.level;
					mu.monster.MakeFull ();
					count--;
				}
			}
		}
		Dictionary<string, int> dictElites = Util.String2DictInt (sd.strEliteInfos);
		foreach (string id in dictElites.Keys) {
			int count = dictElites [id];
			while (count > 0) {
				int _index = UnityEngine.Random.Range (0, mapData.listData.Count);
				MapData.MapUnit mu = mapData.listData [_index];
				if (mu.monster == null) {
					mu.monster = new Monster ();
					mu.monster.monsterId = id;
					mu.monster.isElite = true;
					mu.monster.level = sd.level;
					mu.monster.MakeFull ();
					count--;
				}
			}
		}
		Dictionary<string, int> dictBosses = Util.String2DictInt (sd.strBossInfos);
		foreach (string id in dictBosses.Keys) {
			int count = dictBosses [id];
			while (count > 0) {
				int _index = UnityEngine.Random.Range (0, mapData.listData.Count);
				MapData.MapUnit mu = mapData.listData [_index];
				if (mu.monster == null) {
					mu.monster = new Monster ();
					mu.monster.monsterId = id;
					mu.monster.isBoss = true;
					mu.monster.level = sd.level;
					mu.monster.MakeFull ();
					count--;
				}
			}
		}
		Dictionary<string, int> dictInteractions = Util.String2DictInt (sd.strInteractions);
		foreach (string id in dictInteractions.Keys) {
			int count = dictInteractions [id];
			while (count > 0) {
				int _index = UnityEngine.Random.Range (0, mapData.listData.Count);
				MapData.MapUnit mu = mapData.listData [_index];
				// Interactions are placed last and need a cell free of both monsters and
				// interactions, so no cell ends up holding two things.
				if (mu.monster == null && mu.interaction == null) {
					mu.interaction = new Interaction ();
					mu.interaction.interactionId = id;
					count--;
				}
			}
		}
		// Cells within Manhattan distance 2 of a ranged monster count as dangerous; a cell near
		// several such monsters is listed once per monster.
		List<MapData.MapUnit> listDanger = new List<MapData.MapUnit> ();
		foreach (MapData.MapUnit mu in mapData.listData) {
			if (mu.monster != null && mu.monster.GetMonsterData ().majorType == MajorHelper.MajorType.range) {
				foreach (MapData.MapUnit _mu in mapData.listData) {
					if (_mu == mu) {
						continue;
					}
					if (Mathf.Abs (_mu.x - mu.x) + Mathf.Abs (_mu.y - mu.y) <= 2) {
						listDanger.Add (_mu);
					}
				}
			}
		}
		List<MapData.MapUnit> listTotalEmptyStart = new List<MapData.MapUnit> ();
		List<MapData.MapUnit> listEmptyStart = new List<MapData.MapUnit> ();
		// A start candidate is an empty cell whose neighbours are also empty; candidates outside
		// the danger zone are preferred.
		foreach (MapData.MapUnit mu in mapData.listData) {
			if (mu.interaction == null && mu.monster == null) {
				List<MapData.MapUnit> neighbors = mapData.GetNeighborMapUnits (mu);
				bool bNeighborTaken = false;
				foreach (MapData.MapUnit _mu in neighbors) {
					if (_mu.interaction != null || _mu.monster != null) {
						bNeighborTaken = true;
						break;
					}
				}
				if (!bNeighborTaken) {
					listTotalEmptyStart.Add (mu);
					if (listDanger.IndexOf (mu) == -1) {
						listEmptyStart.Add (mu);
					}
				}
			}
		}
		// If no cell has clear neighbours, any empty cell is accepted, whether dangerous or not.
		if (listTotalEmptyStart.Count == 0) {
			Debug.LogWarning ("failed find total empty start point");
			foreach (MapData.MapUnit mu in mapData.listData) {
				if (mu.interaction == null && mu.monster == null) {
					listTotalEmptyStart.Add (mu);
				}
			}
		}
		int x = 0;
		int y = 0;
		int startIndex = 0;
		MapData.MapUnit muStart = null;
		if (listEmptyStart.Count > 0) {
			startIndex = UnityEngine.Random.Range (0, listEmptyStart.Count);
			x = listEmptyStart [startIndex].x;
			y = listEmptyStart [startIndex].y;
			muStart = listEmptyStart [startIndex];
		} else {
			startIndex = UnityEngine.Random.Range (0, listTotalEmptyStart.Count);
			x = listTotalEmptyStart [startIndex].x;
			y = listTotalEmptyStart [startIndex].y;
			muStart = listTotalEmptyStart [startIndex];
		}
		mapData.startX = x;
		mapData.startY = y;
		// The start cell gets fog state 2 and its neighbours fog state 1.
		muStart.fogState = 2;
		foreach (MapData.MapUnit mu in mapData.GetNeighborMapUnits(muStart)) {
			mu.fogState = 1;
		}
	}
}
