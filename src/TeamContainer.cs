/*
 * Mirrors Team.main into the HUD every frame. It shows a warning line, the defence and HP texts,
 * four gauge sliders with percent labels, one hero span per child and the team buff container.
 * Nothing updates while there is no team. Hero spans report clicks back through OnClick, and
 * ShowTeamBuff opens the team detail only when there are words or buffs to show.
 */
using UnityEngine;
using UnityEngine.UI;

public class TeamContainer : MonoBehaviour, HeroSpanCtrl.IHeroSpanHandler
{
    // Start is called before the first frame update
    public GameObject goTextDefp;
    public GameObject goTextDefm;
    public GameObject goTextHp;
    public GameObject goSliderHp;

    public GameObject goSliderFood;
    public GameObject goSliderSan;
    public GameObject goSliderLight;

    public GameObject goHeroContainer;
    public GameObject goTeamBuffContainer;


    public GameObject goImageWarning;
    public GameObject goTextWarning;
    public GameObject goTextSlideHp;
    public GameObject goTextSlideFood;
    public GameObject goTextSlideSan;
    public GameObject goTextSlideLight;

    void Start()
    {
        Update();
    }

    // Update is called once per frame
    void Update()
    {

        if (Team.main == null)
        {
            return;
        }

        // The checks run in order: hp below 20%, then food below 10%, then san below 20%. A later
        // match overwrites the text, so the san message wins. Light never raises a warning.
        goImageWarning.SetActive(false);
        goTextWarning.SetActive(false);
        // The float casts keep the ratio from becoming integer division.
        if (((float)Team.main.hp / (float)Team.main.GetHpMax()) < 0.2f)
        {
            goImageWarning.SetActive(true);
            goTextWarning.SetActive(true);
            goTextWarning.GetComponent<Text>().text = "冒险者们感觉到体力难支";
        }
        if ((Team.main.food / Team.main.GetFoodMax()) < 0.1f)
        {
            goImageWarning.SetActive(true);
            goTextWarning.SetActive(true);
            goTextWarning.GetComponent<Text>().text ="饥饿正在侵袭着冒险者们";
        }
        if ((Team.main.san / Team.main.GetSanMax()) < 0.2f)
        {
            goImageWarning.SetActive(true);
            goTextWarning.SetActive(true);
            goTextWarning.GetComponent<Text>().text ="幻觉正使冒险者们恐惧";
        }


        goTextDefp.GetComponent<Text>().text = Team.main.GetDefp().ToString();
        goTextDefm.GetComponent<Text>().text = Team.main.GetDefm().ToString();
        goTextHp.GetComponent<Text>().text = Team.main.hp.ToString();

        // Each slider runs from 0 to the matching maximum, with the current value.
        ActiveSliderControler slider = goSliderHp.GetComponent<ActiveSliderControler>();
        slider.max = Team.main.GetHpMax();
        slider.min = 0;
        slider.value = Team.main.hp;
        goTextSlideHp.GetComponent<Text>().text = "生命(" + Util.FormatPercent((float)Team.main.hp / (float)Team.main.GetHpMax()) +")";

        ActiveSliderControler sliderFood = goSliderFood.GetComponent<ActiveSliderControler>();
        sliderFood.max = Team.main.GetFoodMax();
        sliderFood.min = 0;
        sliderFood.value = Team.main.food;
        goTextSlideFood.GetComponent<Text>().text = "食物(" + Util.FormatPercent((Team.main.food / Team.main.GetFoodMax())) + ")";


        ActiveSliderControler sliderSan = goSliderSan.GetComponent<ActiveSliderControler>();
        sliderSan.max = Team.main.GetSanMax();
        sliderSan.min = 0;
        sliderSan.value = Team.main.san;
        goTextSlideSan.GetComponent<Text>().text = "心智(" + Util.FormatPercent((Team.main.san / Team.main.GetSanMax())) + ")";

        ActiveSliderControler sliderLight = goSliderLight.GetComponent<ActiveSliderControler>();
        sliderLight.max = Team.main.GetLightMax();
        sliderLight.min = 0;
        sliderLight.value = Team.main.light;
        goTextSlideLight.GetComponent<Text>().text = "亮度(" + Util.FormatPercent((Team.main.light / Team.main.GetLightMax())) + ")";

        // Child i shows hero i, so the container needs at least as many children as the team has
        // heroes. Setting this as the callback sends clicks to OnClick.
        for (int i = 0; i < Team.main.listHeros.Count; i++)
        {
            goHeroContainer.transform.GetChild(i).GetComponent<HeroSpanCtrl>().hero = (Team.main.listHeros[i]);
            goHeroContainer.transform.GetChild(i).GetComponent<HeroSpanCtrl>().cb = (this);
        }
        // The buff container is pointed at Team.main every frame.
        goTeamBuffContainer.GetComponent<BuffContainer>().bo = Team.main;



    }
    public void OnClick(Hero hero)
    {
        DialogHeroDetail.main.Show(hero);
    }

    public void ShowTeamBuff()
    {
        // Reads Stage.currentStage directly and does nothing when there are neither stage words
        // nor buffs.
        if(Stage.currentStage.listPlayerStageWords.Count ==0 && Team.main.listBuffs.Count ==0)
        {
            return;
        }
        DialogTeamDetail.main.Show(true);
    }
}
