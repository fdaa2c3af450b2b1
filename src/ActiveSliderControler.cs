/*
 * A Unity UI bar that shows a value within min..max, with a displayed value that moves toward a
 * target value a little each frame. Setting value clamps the target. The first assignment after
 * construction or InitValue makes the displayed value jump straight to the target. Each Update
 * clamps both values and sizes block1 up to the lower of them, with block2 filling the gap between
 * them. It also colours the border and container images, moves the displayed value toward the
 * target and writes "shown/max" text. Pointer enter and exit switch the text on and off when
 * autoShowText is set.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System;

public class ActiveSliderControler : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    // Use this for initialization
    void Start()
    {

    }

    public Color borderColor = Color.red;
    public Color spaceColor = Color.black;
    public Color blockColor = Color.red;
    public Color blockExColor = Color.yellow;
    public Color textColor = new Color(0.8f, 0, 1);
    public bool showText = false;
    public bool autoShowText = false;
    public bool autoAdjustSpaceColor = true;
    public double max = 100;
    public double min = 0;
    /// <summary>
    /// Target the bar moves toward. It is clamped into min..max by the setter and again in every
    /// Update.
    /// </summary>
    private double _targetValue;
    public double value
    {
        get
        {
            return _targetValue;
        }
        set
        {
            _targetValue = value;

            if (_targetValue < min)
                _targetValue = min;

            if (_targetValue > max)
                _targetValue = max;

            // Snapping on the first set keeps the bar from sliding up from 0: InitValue(70, 0,
            // 100) shows 70 at once.
            if (firstTime)
            {
                firstTime = false;
                _currentValue = _targetValue;
            }
        }
    }
    private bool firstTime = true;
    private double _currentValue;//逼近中使用
    public GameObject block1;//攻击
    public GameObject block2;//攻击冷却
    // Update is called once per frame
    void Update()
    {
        if (autoAdjustSpaceColor)
        {
            // Unity divides all four channels, so opaque red (1,0,0,1) becomes (0.167,0,0,0.167)
            // and the space is also translucent.
            spaceColor = blockColor / 6;
        }
        // With an inverted range the whole frame is skipped, so the sizes, colours, text and
        // animation all freeze.
        if (max < min)
        {
            Debug.Log("error  max < min, obj:" + gameObject.name);
            return;
        }
        float barWidth = Math.Abs(GetComponent<RectTransform>().sizeDelta.x) - 4;
        float barHeight = Math.Abs(GetComponent<RectTransform>().sizeDelta.y) - 4;
        // Clamped again because min and max are public fields and may change after value was set.
        _currentValue = Math.Max(min, _currentValue);
        _currentValue = Math.Min(max, _currentValue);
        _targetValue = Math.Max(min, _targetValue);
        _targetValue = Math.Min(max, _targetValue);
        double[] fractions = new double[4];
        fractions[0] = 0;
        fractions[3] = 1;

        // A zero-width range (max == min) gives fraction 0 instead of dividing by zero.
        fractions[1] = max > min ? (_currentValue - min) / (max - min) : 0;
        fractions[2] = max > min ? (_targetValue - min) / (max - min) : 0;
        // block1 fills up to the lower of the shown and target values, and block2 fills the gap.
        // For example, with range 0..100, shown 80, target 50 and barWidth = 196, block1 is 98 wide and
        // block2 is 58.8.
        if (fractions[1] > fractions[2])
        {
            var t = fractions[1];
            fractions[1] = fractions[2];
            fractions[2] = t;
        }
        double w0 = 0, w1;
        w0 = barWidth * fractions[1];
        w1 = barWidth * fractions[2];



        block1.GetComponent<RectTransform>().sizeDelta = new Vector2((float)w0, barHeight);
        block2.GetComponent<RectTransform>().sizeDelta
            = new Vector2((float)(w1 - w0), barHeight);
        // These child paths must exist under this object. Find returns null otherwise, and the
        // GetComponent call then throws.
        transform.Find("border").GetComponent<Image>().color = borderColor;
        transform.Find("border/container").GetComponent<Image>().color
            = spaceColor;
        block1.GetComponent<Image>().color = blockColor;
        block2.GetComponent<Image>().color = blockExColor;

        //“逼近”
        if (_targetValue > _currentValue)
        {
            // The step is at most 2 value units per frame, so the speed depends on frame rate. For
            // example, shown 30 and target 35 go 32, 34, 35.
            _currentValue += Mathf.Min(2, (float)(_targetValue - _currentValue));
        }
        else
        {
            _currentValue -= Mathf.Min(2, (float)(_currentValue - _targetValue));
        }
        //文字部分是：告诉玩家当前值与最大值        
        transform.Find("Text").GetComponent<Text>().text =
            Convert.ToInt32(_currentValue).ToString() +
            "/" +
            Convert.ToInt32(max).ToString();
        transform.Find("Text").gameObject.SetActive(showText);
    }

    public void OnPointerEnter(UnityEngine.EventSystems.PointerEventData eventData)
    {
        if (autoShowText)
            showText = true;
    }

    public void OnPointerExit(UnityEngine.EventSystems.PointerEventData eventData)
    {
        if (autoShowText)
            showText = false;
    }
    public void SetColor(Color color)
    {
        borderColor = blockColor = color;
    }
    /// <summary>
    /// min and max are assigned before value so the setter clamps against the new range.
    /// </summary>
    public void InitValue(double value, double min, double max)
    {
        firstTime= true;
        this.min = min;
        this.max = max;
        this.value = value;
    }
}
