/*
 * Stores an active effect as a word id plus remaining turns, and applies effects through two
 * static hooks keyed on the id part before the dash. Tick runs the per-turn work for each listed
 * id through Fight, Team.main and GameHelper. OnRemove handles the one id with a removal effect.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class Buff
{
    public string wordId;
    public int lastTurns;

    static public void Tick(string wordId, BattleObject bo)
    {
        // "id-level" is split at the dash; with no dash the level is 1, and ids without a case do
        // nothing.
        string realWordId = wordId;
        int level = 1;
        if (realWordId.IndexOf('-') != -1)
        {
            level = Util.C2Int(realWordId.Split('-')[1]);
            realWordId = realWordId.Split('-')[0];
        }

        List<Monster> listMonster = GameHelper.GetAllMonsterShown();
        int damage = 0;
        int resistLevel = 0;
        switch (realWordId)
        {
            // Resist is the higher of the specific and general resist levels, not their sum: level
            // 5 with resists 2 and 3 deals 2. Zero or less deals nothing.
            case "流血":
                damage = level;
                resistLevel = Mathf.Max(0, bo.GetWordLevel("流血抵抗"));
                resistLevel = Mathf.Max(resistLevel, bo.GetWordLevel("异常抵抗"));
                damage -= resistLevel;

                if (damage > 0)
                {
                    Fight.Damage(null, bo, damage, Color.red, false, "o");
                }
                break;
            case "中毒":
                damage = level;
                resistLevel = Mathf.Max(0, bo.GetWordLevel("中毒抵抗"));
                resistLevel = Mathf.Max(resistLevel, bo.GetWordLevel("异常抵抗"));
                damage -= resistLevel;
                if (damage > 0)
                {
                    Fight.Damage(null, bo, damage, Color.red, false, "o");
                }
                break;
            // Unlike the two cases above, both resists are summed totals and both subtract: level
            // 5 with totals 2 and 3 deals 0.
            case "燃烧":
                damage = level;
                damage -= Mathf.Max(0, bo.GetTotalWordLevel("燃烧抵抗"));
                damage -= Mathf.Max(0, bo.GetTotalWordLevel("异常抵抗"));
                if (damage > 0)
                {
                    Fight.Damage(null, bo, damage, Color.red, false, "o");
                }
                break;
            case "恢复":
                damage = level;
                // A hero's heal goes to Team.main rather than to the hero.
                if (bo.IsHero())
                {
                    Fight.Heal(null, Team.main, damage, Color.green, false);
                }else
                {
                    Fight.Heal(null, bo, damage, Color.green, false);
                }
                break;
            case "回血光环":
                damage = level;
                // Both branches pass the holder as the heal source; a monster holder heals every
                // shown monster, and any other heals the team.
                if (bo.IsMonster())
                {
                    foreach (Monster m in listMonster)
                    {
                        Fight.Heal(bo, m, damage, Color.green, false);
                    }
                }
                else
                {
                    Fight.Heal(bo, Team.main, damage, Color.green, false);
                }
                break;
            case "亵渎光环":
                damage = level;
                if(bo.IsMonster())
                {
                    Team.main.ChangeSan(-level);
                }
                break;
            case "回蓝":
                if (bo.IsHero())
                {
                    bo.ChangeMp(level);
                }
                break;
            case "魔光":
                // Fractional gains: level 2 gives 1.5 here.
                Team.main.ChangeLight(level * 0.75f);
                break;
            case "宁神香":
                Team.main.ChangeSan(level * 0.5f);
                break;
            case "野外生存":
                Team.main.ChangeFood(level * 0.5f);
                break;
            case "教谕":
                // Chance is 0.1 + 0.1 × level, so level 4 gives 0.5. The hero with the lowest mp
                // fraction gets 1 mp, with ties going to the first in list order.
                if(Random.Range(0f, 1f) < 0.1f + 0.1f * level)
                {
                    Hero candi = null;
                    float minLeftPer = 2;
                    foreach(Hero hero in Team.main.listHeros)
                    {
                        if((float)hero.mp / hero.GetMpMax() < minLeftPer)
                        {
                            minLeftPer = (float)hero.mp / hero.GetMpMax();
                            candi = hero;
                        }
                    }
                    if(candi != null)
                    {
                        candi.ChangeMp(1);
                    }
                }
                break;
            case "狂暴强化":
                for (int i = 0; i < level; i ++ )
                {
                    // Adds level random words every tick, so they pile up while the buff lasts.
                    bo.listAdditionWords.Add(GameHelper.GetRandomBornBuff());
                }
                break;
            case "提神":
                damage = level;
                Team.main.ChangeSan(damage);
                break;
        }
    }

    static public void OnRemove(string wordId, BattleObject bo)
    {
        string realWordId = wordId;
        int level = 1;
        if (realWordId.IndexOf("-") != -1)
        {
            level = Util.C2Int(realWordId.Split('-')[1]);
            realWordId = realWordId.Split('-')[0];
        }
        // On removal, a living monster holding this id deals level × its max hp to the team. Its
        // hp is then set to -1 and an effect plays on its map unit.
        if (realWordId == "爆炸计时" && bo.IsMonster() && bo.hp > 0)
        {
            int damage = level * bo.GetHpMax();
            Fight.Damage(bo, Team.main, damage, Color.red, false, "m");
            bo.hp = -1;
            (bo as Monster).GetMapUnit().gameObject.GetComponent<MonsterAnimator>().Cover("effect/fireballexploseobj");
        }
    }
}
