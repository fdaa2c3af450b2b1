/*
 * Lets the player choose how many of one equipment item to queue on a production work line. Show
 * rejects work lines that are not of the produce type, then stores the equipment id, work line and
 * handler before opening. SetUI derives the slider range from the work line's limits. Update
 * redraws the count, total time and resource list every frame for the current slider value. AddNum
 * nudges the slider within min and max. Confirm calls the handler only if GameHelper.CheckProduce
 * accepts the count.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.UI;

public class DialogSelectProduceNum : Dialog
{
    public static DialogSelectProduceNum main;

    public GameObject goTextNum;

    public GameObject goTextTime;

    public GameObject goSlider;

    public GameObject goContainer;

    public GameObject prefabResItem;

    public Color colorResBg;

    private WorkLine workLine;
    /// <summary>
    /// While eid is empty, the dialog has not been shown with an item, and both Update and SetUI
    /// return early.
    /// </summary>
    private string eid = "";

    public interface IDialogSelectProduceNumHandler
    {
        void OnSelect(string equipmentId, int num);
    }

    private IDialogSelectProduceNumHandler cb = null;
    /// <summary>
    /// min and max are set in SetUI and used by AddNum to clamp manual steps.
    /// </summary>
    int min;
    int max;

    public override void Start()
    {
        base.Start();
        main = this;
    }

    public override void Update()
    {
        base.Update();
        if (string.IsNullOrEmpty(this.eid))
        {
            return;
        }
        EquipmentHelper.GetEquipmentData("eid");
        int num = (int)this.goSlider.GetComponent<Slider>().value;
        this.goTextNum.GetComponent<Text>().text = num.ToString();
        int time = GameHelper.GetProduceTime(this.eid, num);
        this.goTextTime.GetComponent<Text>().text = Util.Time2String(time);
        Dictionary<string, int> res = GameHelper.GetProduceRes(this.eid, num);
        // The resource items are destroyed and rebuilt on every frame, so the list always matches
        // the current count.
        Util.ClearTransformChildren(this.goContainer.transform);
        foreach (string rid in res.Keys)
        {
            GameObject go = GameObject.Instantiate(prefabResItem, this.goContainer.transform);
            ItemResCtrl c = go.GetComponent<ItemResCtrl>();
            c.rid = rid;
            c.num = res[rid];
            c.colorBg = this.colorResBg;
        }
    }

    public override void SetUI()
    {
        base.SetUI();
        if (string.IsNullOrEmpty(this.eid))
        {
            return;
        }
        EquipmentHelper.GetEquipmentData("eid");
        int time = GameHelper.GetProduceTime(this.eid, 1);
        int worklineMaxTime = GameHelper.GetWorkLineMaxTime(this.workLine.level);
        // Integer division gives how many units fit in the line's time budget; for example, 3600 /
        // 600 = 6, a job cap of 4 lowers that to 4, and when one unit exceeds the budget the
        // result 0 is raised to 1 below.
        this.max = worklineMaxTime / time;
        this.max = Math.Min(this.max, GameHelper.GetWorkLineMaxJobNum(this.workLine.level));
        this.min = 1;
        this.max = Math.Max(1, this.max);
        Slider slider = this.goSlider.GetComponent<Slider>();
        slider.minValue = this.min;
        slider.maxValue = this.max;
        // The slider starts at the minimum of 1.
        slider.value = this.min;
    }

    public void Show(string equipmentId, WorkLine workLine, IDialogSelectProduceNumHandler cb)
    {
        // For a work line of another type, the method logs and returns without storing state or
        // opening the dialog.
        if (workLine.workLineType != WorkLine.WorkLineType.produce)
        {
            Debug.LogError("error workline type:" + workLine.workLineType);
            return;
        }
        this.eid = equipmentId;
        this.workLine = workLine;
        this.cb = cb;
        Show();
    }

    public void AddNum(int offset)
    {
        Slider slider = this.goSlider.GetComponent<Slider>();
        // The result is clamped into [min, max]; for example, value 3 with offset -5 and min 1
        // gives 1.
        int newvalue = (int)slider.value + offset;
        if (newvalue > this.max)
        {
            newvalue = this.max;
        }

        if (newvalue < this.min)
        {
            newvalue = this.min;
        }
        slider.value = newvalue;
        SoundHelper.PlayAudio("shubiaodianji");
    }

    public void Confirm()
    {
        int num = (int)this.goSlider.GetComponent<Slider>().value;
        // When the check fails, the dialog stays open and the handler is not called.
        if (GameHelper.CheckProduce(this.eid, num))
        {
            this.cb.OnSelect(this.eid, num);
            Hide();
        }
    }
}
