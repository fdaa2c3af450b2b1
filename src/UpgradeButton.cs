/*
 * Drives one upgrade button. Each frame it reads the shared GameData.main clock, money and stage
 * progress, picks one of four looks (affordable, locked, upgrading, finished) and shows either the
 * cost text, a countdown with a progress slider, or a finish label. The owner fills the level,
 * cost and timing fields and sets cb. Clicks and the public SpeedUp and Cancel methods only
 * forward to cb, which is expected to change those fields. The finish moment is startTime +
 * upgradeTime - upgradeReduce, compared against GameData.main.time.
 */
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.Advertisements;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Networking;
public class UpgradeButton : MonoBehaviour, IPointerClickHandler
{
    /// <summary>
    /// Callback set supplied by the owner. OnUpgrade fires both to start an upgrade and to collect
    /// a finished one, because Enabled() is true in both cases.
    /// </summary>
    public interface IUpgradeButtonClickHandler
    {
        void OnUpgrade();
        void OnCancel();
        void OnSpeedUp();
    }
    public IUpgradeButtonClickHandler cb;
    public Sprite spriteEnabled;
    public Color colorEnabled;
    public Sprite spriteDisabled;
    public Color colorDisabled;
    public Sprite spriteFinished;
    public Color colorFinished;
    public Sprite spriteUpgrading;
    public Color colorUpgrading;
    public Color colorSliderGoing;
    public Color colorSliderSpeeding;
    public Color colorSliderFinished;
    public Color colorSpeedUpEnabled;
    public Color colorSpeedUpDisabled;
    public GameObject goTextFromLevel;
    public GameObject goTextToLevel;
    public GameObject goToPanel;
    public GameObject goTextTime;
    public GameObject goMoney;
    public GameObject goImageMoney;
    public GameObject goStageNeed;
    public GameObject goProcessBar;
    public GameObject goTextFinish;
    public GameObject buttonSpeedUp;
    public GameObject textSpeedUp;
    public GameObject buttonSpeedCancel;

    /// <summary>
    /// The labels show level and level + 1. moneyNeed and stageNeed gate starting an upgrade, and
    /// secondNeed is the duration shown before one starts.
    /// </summary>
    public int level;
    public int moneyNeed;
    public int secondNeed;
    public int stageNeed;
    public bool upgrading = false;
    /// <summary>
    /// startTime is on the GameData.main.time clock. upgradeTime minus upgradeReduce is the
    /// effective duration, so a positive upgradeReduce marks a sped-up upgrade.
    /// </summary>
    public double startTime;
    public int upgradeTime;
    public int upgradeReduce;
    /// <summary>
    /// Recomputed each frame only while upgrading, and every read of it is also guarded by
    /// upgrading.
    /// </summary>
    private bool finished;

    void Start()
    {
        // Runs one refresh immediately so the first rendered frame already shows the right state.
        Update();
    }

    void Update()
    {
        // calculate process
        if(upgrading)
        {
            // Example: startTime 100, upgradeTime 60 and upgradeReduce 20 give a finish time of
            // 140. finished turns true once time is strictly greater than 140.
            finished = startTime + upgradeTime - upgradeReduce < GameData.main.time;
        }

        // update picure
        Image image = GetComponent<Image>();
        // The order matters. Enabled() is only true here when not upgrading, so the finished and
        // upgrading looks are checked next, and everything else, including too little money or an
        // unmet stage, falls to the disabled look. A null sprite means the state is shown by tint
        // color alone, and the previous sprite stays in place.
        if(Enabled() && !upgrading)
        {
            if(spriteEnabled == null)
            {
                image.color = colorEnabled;
            }
            else
            {
                image.sprite = spriteEnabled;
            }
        }
        else if(upgrading && finished)
        {
            if(spriteFinished == null)
            {
                image.color = colorFinished;
            }
            else
            {
                image.sprite = spriteFinished;
            }
        }
        else if(upgrading)
        {
            if(spriteUpgrading == null)
            {
                image.color = colorUpgrading;
            }
            else
            {
                image.sprite = spriteUpgrading;
            }
        }
        else
        {
            if(spriteDisabled == null)
            {
                image.color = colorDisabled;
            }
            else
            {
                image.sprite = spriteDisabled;
            }
        }

        // update text
        goTextFromLevel.GetComponent<Text>().text = level.ToString();
        goTextToLevel.GetComponent<Text>().text = (1 + level).ToString();
        // There are three text layouts: idle shows cost, duration and stage requirement; running
        // shows the countdown and slider; finished shows only the finish label.
        if(!upgrading)
        {
            goTextTime.SetActive(true);
            goTextTime.GetComponent<Text>().text = Util.Time2String(secondNeed);
            goMoney.SetActive(true);
            goImageMoney.SetActive(true);
            goMoney.GetComponent<Text>().text = Util.FormatNumber(moneyNeed);
            goStageNeed.GetComponent<Text>().text = "需要通关" + GameHelper.GetStageName(stageNeed);
            // A negative stageNeed hides the requirement line.
            goStageNeed.SetActive(stageNeed >= 0);
            goProcessBar.SetActive(false);
            goTextFinish.SetActive(false);
            buttonSpeedUp.SetActive(false);
            buttonSpeedCancel.SetActive(false);
        }
        else if(!finished)
        {
            goTextTime.SetActive(true);
            // Seconds remaining, truncated to int before formatting.
            int leftTime = (int)(startTime + upgradeTime - upgradeReduce - GameData.main.time);
            // Example: startTime 100, upgradeTime 60 and upgradeReduce 0 at time 130.7 give 29,
            // shown by Time2String as 00:00:29.
            goTextTime.GetComponent<Text>().text = Util.Time2String(leftTime);
            goMoney.SetActive(false);
            goImageMoney.SetActive(false);
            goStageNeed.SetActive(false);
            goProcessBar.SetActive(true);
            ActiveSliderControler sliderScript = goProcessBar.GetComponent<ActiveSliderControler>();
            // Passes the current clock, the start time and the effective finish time, so the
            // slider tracks progress toward the finish.
            sliderScript.InitValue(GameData.main.time, startTime, startTime + upgradeTime - upgradeReduce);
            sliderScript.autoShowText = false;
            sliderScript.borderColor = sliderScript.blockColor = colorSliderGoing;
            // Once sped up, the slider switches color and the speed-up button stays hidden while
            // upgradeReduce is above zero.
            if(upgradeReduce > 0)
            {
                sliderScript.borderColor = sliderScript.blockColor = colorSliderSpeeding;
            }
            goTextFinish.SetActive(false);
            buttonSpeedUp.SetActive(true);
            buttonSpeedCancel.SetActive(false);
            if(upgradeReduce > 0)
            {
                buttonSpeedUp.SetActive(false);
            }
        }
        else
        {
            goTextTime.SetActive(false);
            goMoney.SetActive(false);
            goImageMoney.SetActive(false);
            goStageNeed.SetActive(false);
            goProcessBar.SetActive(false);
            goTextFinish.SetActive(true);
            buttonSpeedUp.SetActive(false);
            buttonSpeedCancel.SetActive(false);
        }
    }

    /// <summary>
    /// When not upgrading, this is true only if money covers moneyNeed and stageDone reaches
    /// stageNeed. While upgrading, it is true only once finished.
    /// </summary>
    bool Enabled()
    {
        if(!upgrading)
        {
            if(GameData.main.money < moneyNeed)
            {
                return false;
            }
            if (GameData.main.stageDone < stageNeed)
            {
                return false;
            }
        }
        else
        {
            return finished;
        }
        return true;
    }

    /// <summary>
    /// Ignored when no handler is set or the button is not enabled.
    /// </summary>
    void IPointerClickHandler.OnPointerClick(PointerEventData eventData)
    {
        // click enabled icon
        if(cb != null && Enabled())
        {
            cb.OnUpgrade();
        }
    }

    public void SpeedUp()
    {
        if(cb != null)
        {
            cb.OnSpeedUp();
        }
    }

    public void Cancel()
    {
        // The sound plays even when no handler is set.
        SoundHelper.PlayAudio("cuowu");
        if(cb != null)
        {
            cb.OnCancel();
        }
    }
}
