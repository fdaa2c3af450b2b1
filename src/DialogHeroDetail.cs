/*
 * Pops up one hero's info card with the refresh button hidden, then spends the next three frames
 * re-running the layout so the card fits its content.
 */
using UnityEngine;
using UnityEngine.UI;

public class DialogHeroDetail : Dialog
{
    public static DialogHeroDetail main;
    public GameObject goHeroInfo;

    int refreshCnt;
    // Start is called before the first frame update
    public override void Start()
    {
        base.Start();
        main = this;
    }

    public void Show(Hero hero)
    {
        goHeroInfo.GetComponent<HeroInfoCtrl>().hero = hero;
        goHeroInfo.GetComponent<HeroInfoCtrl>().bShowRefresh = false;
        Show(true);
        refreshCnt = 3;
    }

    public override void Update()
    {
        base.Update();
        // Also guards against goHeroInfo being null before starting the layout coroutine.
        if (refreshCnt > 0 && goHeroInfo != null)
        {
            refreshCnt--;
            StartCoroutine(GameHelper.UpdateLayout(goHeroInfo.GetComponent<RectTransform>()));
        }
    }
}
