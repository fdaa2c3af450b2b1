/*
 * Shows a reward popup with a text, a money amount and one summary card per item that has a
 * positive count. Show folds the "金币" and "金钱" entries into money, removing them from the caller's
 * dictionary. If the base Show succeeds, it clears the old cards and starts ShowItems, which adds
 * one card per frame. Update only toggles the money display, and OK hides the popup before calling
 * the handler.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class DialogGain : Dialog
{
    public interface IDialogGainHandler
    {
        void OnOk();
    }

    public IDialogGainHandler cb;
 
    public static DialogGain main;//静态实例
    public GameObject goImageMoney;//获得的金钱的图片
    public GameObject goTextMoney;//获得的金钱的文本
    public GameObject goTextInfo;//文本
    public GameObject goContent;//获得物品放的位置
    public GameObject prefabItem;//获得物品概览

    Dictionary<string, int> dict; // 获得的物品
    int money; // 获得的钱


    // Start is called before the first frame update
    public override void Start()
    {
        base.Start();//继承方法
        main = this;
        Update();//刷新界面
    }

    // Update is called once per frame
    public override void Update()
    {
        base.Update();
        // 防止在getDialog还没start前调用show
        if (dict == null)
        {
            return;
        }

        goImageMoney.SetActive(false);//隐藏goImageMoney
        goTextMoney.SetActive(false);//隐藏游戏画面中的金钱文本
        if (money > 0)//如果钱大于0，则显示金钱的文字和图片
        {
            goImageMoney.SetActive(true);
            goTextMoney.SetActive(true);
            goTextMoney.GetComponent<Text>().text = Util.MakeNumberG2(money).ToString();
        }
    }

    IEnumerator ShowItems()
    {
        //遍历字典中内容并显示其中内容（键为物品的id，值为数量）
        foreach (string key in dict.Keys)
        {
            // Entries with a count of 0 or less are skipped and take no frame.
            if (dict[key] > 0)
            {
                var obj = Instantiate(prefabItem, goContent.transform);
                obj.GetComponent<ItemSummaryCtrl>().id = key;
                obj.GetComponent<ItemSummaryCtrl>().num = dict[key];
                // 容器大小跟随内容大小
                StartCoroutine(GameHelper.UpdateLayout(goContent.GetComponent<RectTransform>()));
                yield return null;
            }
        }
    }
    //显示物品
    //输入数据：文本，获得的物品（字典）,金钱
    public void Show(string text, Dictionary<string, int> dict, int money=0, IDialogGainHandler cb=null)
    {
        this.cb = cb;
        //记录输入的数据
        this.dict = dict;
        this.money = money;
        //如果物品中有钱的话，从物品字典中拿出
        if (dict.ContainsKey("金币"))
        {
            // Example: money 100 with dict {"金币":50, "金钱":20} gives 170, and both keys are removed
            // from the dictionary.
            this.money += dict["金币"];
            dict.Remove("金币");
        }
        if (dict.ContainsKey("金钱"))
        {
            this.money += dict["金钱"];
            dict.Remove("金钱");
        }
        //将下面的文本更新为要显示的内容
        goTextInfo.GetComponent<Text>().text = text;

        //显示不成功就结束
        if (!Show(true))
        {
            return;
        }

        //开始显示页面内容
        Util.ClearTransformChildren(goContent.transform);
        StartCoroutine(ShowItems());
    }

    //按下确定按钮，对话框隐藏，回调OnOk
    public void OK()
    {
        // The popup is hidden before the handler runs, so the handler may open it again.
        Hide();
        if (cb != null)
        {
            cb.OnOk();
        }
    }
}
