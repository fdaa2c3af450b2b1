/*
 * Lets the player pick an integer from a slider range and reports it through an interface handler
 * or a delegate. Show sets the range, starts the slider at the maximum and stores one callback.
 * Update redraws the label every frame from the slider value, with an optional storageNum suffix.
 * Confirm passes the truncated value to the stored callback and hides the dialog.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class DialogSelectNumber : Dialog
{
    public interface IDialogSelectNumberHandler
    {
        void OnDialogSelectNumberSelect(int num);
    }

    /// <summary>
    /// Both Show overloads clear cb and acb before setting one of them, so a stale callback from an
    /// earlier call never fires.
    /// </summary>
    private IDialogSelectNumberHandler cb = null;
    private Action<int> acb = null;

    public static DialogSelectNumber main;

    public GameObject goSlider;

    public GameObject goTextNum;

    public Slider slider;

    public override void Start()
    {
        this.slider = this.goSlider.GetComponent<Slider>();
        main = this;
        base.Start();
        // Update reads this.slider, so it can only run once the Slider is cached above; calling it
        // here fills the label at once.
        Update();
    }

    public override void Update()
    {
        base.Update();
        // The float slider value is truncated by the cast; a storageNum below zero, such as the
        // default -1, leaves the suffix off.
        this.goTextNum.GetComponent<Text>().text = ((int)this.slider.value).ToString() + (storageNum < 0 ? "" : $"(库存{storageNum})");
    }

    public override void SetUI()
    {
        base.SetUI();
    }

    private int storageNum = -1;

    public void Show(int min, int max, IDialogSelectNumberHandler cb = null, int storageNum = -1)
    {
        this.cb = null;
        this.acb = null;
        this.storageNum = storageNum; 
        this.slider.minValue = min;
        this.slider.maxValue = max;
        // The slider opens at the top of the range, so Show(1, 5, ...) starts on 5.
        this.slider.value = max;
        this.cb = cb;
        Show();
    }

    public void Show(int min, int max, Action<int> acb = null, int storageNum = -1)
    {
        this.cb = null;
        this.acb = null;
        this.storageNum = storageNum; 
        this.slider.minValue = min;
        this.slider.maxValue = max;
        this.slider.value = max;
        this.acb = acb;
        Show();
    }

    public void Confirm()
    {
        if (this.cb != null)
        {
            this.cb.OnDialogSelectNumberSelect((int)(this.slider.value));
        }
        // Confirm calls both callbacks when they are set, but after either Show overload at most
        // one of them is non-null.
        this.acb?.Invoke((int)this.slider.value);
        Hide();
    }
}
