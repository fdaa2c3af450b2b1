/*
 * Shows one-time tutorial messages on the main screen, using GameData flags to remember what has
 * already been shown. Update checks every frame for stage notices at stageDone 4, 9 and 39 and for
 * a black-market guide. Each of these fires only while its flag is still -1, then sets the flag to
 * 1. A new save is asked whether it wants the tutorial, and the answer goes into need_guide. While
 * need_guide is 1, the eight building steps appear one at a time.
 */
using System.Collections.Generic;
using UnityEngine;

public class PlayerGuide : MonoBehaviour, DialogConfirm.IDialogConfirmNoHandler, DialogConfirm.IDialogConfirmYesHandler
{

    void DialogConfirm.IDialogConfirmNoHandler.OnNo(string callId)
    {
        // Only the callId "confirm_guide" is handled. Storing 0 stops both the prompt and the
        // building steps.
        if (callId == "confirm_guide")
        {
            GameData.SetFlag("need_guide", 0);
        }
    }

    void DialogConfirm.IDialogConfirmYesHandler.OnYes(string callId)
    {
        if (callId == "confirm_guide")
        {
            GameData.SetFlag("need_guide", 1);
        }
    }

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        // stageDone must equal 4 on some frame, and the flag makes the alert show only once.
        if (GameData.main.stageDone == 4 && GameData.GetFlag("show_salary_guide") == -1)
        {
            GameData.SetFlag("show_salary_guide", 1);
            DialogAlert.main.Show("每日签到功能开放了 请在城镇界面寻找");
        }
        // Runs once show_battle_guide has been set to 1 and shows the two guide images in order.
        if (GameData.GetFlag("show_battle_guide") == 1 && GameData.GetFlag("blackshop_guide") == -1)
        {
            GameData.SetFlag("blackshop_guide", 1);

            DialogGuide.main.Show(
                    new List<string>(){
                        "guide/guide3_1",
                        "guide/guide3_2",
                    }
             );
        }
        if (GameData.main.stageDone == 9 && GameData.GetFlag("stage9_finish") == -1)
        {
            DialogAlert.main.Show("混沌枢纽开放了 通关层数越高 签到的奖励越好哦 选关界面左下角的特殊按钮可以进入");
            GameData.SetFlag("stage9_finish", 1);
        }
        if (GameData.main.stageDone == 39 && GameData.GetFlag("stage39_finish") == -1)
        {
            DialogAlert.main.Show("测试版的关卡就到这里了 如果您喜欢这个游戏 务必到应用市场支持下作者哦");
            GameData.SetFlag("stage39_finish", 1);
        }

        // The prompt needs need_guide to still be -1 and Dialog.IsAllHide() to be true. This
        // object is passed as both the yes and the no handler.
        if (GameData.GetFlag("need_guide") == -1 && Dialog.IsAllHide())
        {
            DialogConfirm.main.Show(
                "这是一个新的存档,是否需要花几分钟的时间了解下冒险村各个建筑的功能?\n\n您也可以随时通过右上角的设置按钮跳过或者重启教程",
                this,
                "confirm_guide",
                this

            );
        }
        else if (GameData.GetFlag("need_guide") == 1 && Dialog.IsAllHide())
        {
            // The else-if chain shows at most one step per frame, and every step also needs the
            // outer Dialog.IsAllHide() check. A step whose building is not yet enabled is skipped
            // for now. A later step can then come first: if mine is disabled, step 3 can show
            // before step 2.
            if (GameData.GetFlag("guide_0") == -1 && GameHelper.IsBuildingEnable("lvdian"))
            {
                DialogAlert.main.Show("(1/8)旅店\n影响了村里英雄的等级,并可以提供少量的金币收入,现在请点击下方旅店并升个级");
                GameData.SetFlag("guide_0", 1);
            }
            else if (GameData.GetFlag("guide_1") == -1 && GameHelper.IsBuildingEnable("mine"))
            {
                DialogAlert.main.Show("(2/8)资源建筑\n游戏主要资源有6种,资源的增长是自动的\n请在左上角为任意一种资源升个级");
                GameData.SetFlag("guide_1", 1);
            }
            else if (GameData.GetFlag("guide_2") == -1 && GameHelper.IsBuildingEnable("workshop"))
            {
                DialogAlert.main.Show("(3/8)发明工坊\n研究装备的建筑,只有研究过的装备才可以制造,现在请给村里的发明工坊升级");
                GameData.SetFlag("guide_2", 1);
            }
            else if (GameData.GetFlag("guide_3") == -1 && GameHelper.IsBuildingEnable("weapon"))
            {
                DialogAlert.main.Show("(4/8)制造工坊\n游戏中装备分为武器、护甲、珠宝、杂货4类,其中珠宝会在1-10后开放,现在请给任意制造建筑升个级");
                GameData.SetFlag("guide_3", 1);
            }
            else if (GameData.GetFlag("guide_4") == -1 && GameHelper.IsBuildingEnable("store"))
            {
                DialogAlert.main.Show("(5/8)商店\n是出售装备和够买材料的建筑,制造工坊的产出都可以在这变现,这是游戏收入的主要来源,请给商店来一级.");
                GameData.SetFlag("guide_4", 1);
            }
            else if (GameData.GetFlag("guide_5") == -1 && GameHelper.IsBuildingEnable("zhiye"))
            {
                DialogAlert.main.Show("(6/8)职业工会\n是解锁职业的地方,初级职业是免费的请尽量解锁一下");
                GameData.SetFlag("guide_5", 1);
            }
            else if (GameData.GetFlag("guide_6") == -1 && GameData.main.listMajorBought.Count > 0)
            {
                DialogAlert.main.Show("(7/8)当你解锁足够种类的职业后,就可以点击界面下方看起来是打架的图标去探险了\n请尽量挑战进度以通过扫荡获得更多好材料");
                GameData.SetFlag("guide_6", 1);
            }
            else if (GameData.GetFlag("guide_7") == -1 && GameData.GetFlag("guide_6") == 1)
            {
                DialogAlert.main.Show("(8/8)最后你也一定注意到了,升级完成的建筑会有提示,请到建筑中再次点击升级按钮以确认升级\n\n就啰嗦这么多,更多玩法请自行发掘哦");
                GameData.SetFlag("guide_7", 1);
            }
        }
    }
}
