/*
 * Drives the opening scene: loads options, starts the ad SDKs, and runs two coroutines side by
 * side. One is an intro animation over the gos0 objects, and the other loads every data table and
 * sprite in stages. The intro sets state to 1 when it ends, and the loader sets loadDone when it
 * finishes. Only when both are true does a single new touch start the fade-out, which then
 * initializes game data and loads MainScene.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using SocketIO;
using UnityEngine.Advertisements;

public class OpenMain : MonoBehaviour
{

    public static SocketIOComponent instance;
    public static OpenMain main;
    public GameObject[] gos0;
    private int state = 0;
    private bool loadDone = false;

    // Use this for initialization
    void Start()
    {

        if (instance == null) { }

        GameOption.Init();
        GameOption.Load();

        main = this;

        Mintegral.initMTGSDK("YOUR_MINTEGRAL_APP_ID", "YOUR_MINTEGRAL_APP_KEY");
        Mintegral.loadRewardedVideoPluginsForAdUnits(new string[] { "YOUR_MINTEGRAL_UNIT_ID" });
        Mintegral.requestRewardedVideo("YOUR_MINTEGRAL_UNIT_ID");        
        Advertisement.Initialize("YOUR_UNITY_ADS_GAME_ID", false);


        StartCoroutine(this.FirstAnimation());

        StartCoroutine(this.LoadSprites());
    }

    // Update is called once per frame
    void Update()
    {
        // SecondAnimation sets state to 2 on its first step, so later touches during the fade do
        // not start it again.
        if (state == 1 && loadDone && Input.touchCount == 1 && Input.touches[0].phase == TouchPhase.Began)
        {
            StartCoroutine(SecondAnimation());
        }
    }

    public void Go()
    {
        GameData.Init();
        SceneManager.LoadScene("MainScene");
    }

    IEnumerator SecondAnimation()
    {
        state = 2;
        // Alpha goes 1.0, 0.9, down to 0.1 over ten frames, and then the scene switches.
        for (int i = 0; i < 10; i++)
        {
            gos0[17].GetComponent<SpriteRenderer>().color = new Color(1f, 1f, 1f, 1 - 0.1f * i);
            yield return null;
        }
        this.Go();
    }

    /// <summary>
    /// Needs gos0 to hold at least 18 objects. Indices 10 and 11 are not animated here, and each
    /// step starts 0.1 s after the previous one.
    /// </summary>
    IEnumerator FirstAnimation()
    {
        yield return new WaitForSeconds(0.3f);
        gos0[0].GetComponent<OpenSceneItemAnimation>().BeginMoveUp();
        yield return new WaitForSeconds(0.2f);
        for (int i = 1; i <= 9; i++)
        {
            gos0[i].GetComponent<OpenSceneItemAnimation>().BeginDrop();
            yield return new WaitForSeconds(0.1f);
        }
        for (int i = 12; i <= 16; i++)
        {
            gos0[i].GetComponent<OpenSceneItemAnimation>().BeginZoom();
            yield return new WaitForSeconds(0.1f);
        }
        gos0[17].GetComponent<OpenSceneItemAnimation>().BeginZoom();
        yield return new WaitForSeconds(0.1f);
        state = 1;
        yield return null;
    }

    /// <summary>
    /// Loads the tables in a fixed order, yielding one frame after each so the intro keeps
    /// animating. It then gathers the sprite id of every entry, taking two ids per interaction.
    /// </summary>
    IEnumerator LoadSprites()
    {
        PropHelper.Load();
        yield return null;

        ResHelper.Load();
        yield return null;

        EquipmentHelper.Load();
        yield return null;

        SkillHelper.Load();
        yield return null;

        MajorHelper.Load();
        yield return null;

        MonsterHelper.Load();
        yield return null;

        InteractionHelper.Load();
        yield return null;

        BlackMarketHelper.Load();
        yield return null;

        List<string> spriteIds = new List<string>();
        foreach (var i in ResHelper.GetAllDictDataKeys())
        {
            var r = ResHelper.GetResData(i);
            spriteIds.Add(r.spriteId);
        }
        foreach (var i in EquipmentHelper.GetAllDictDataKeys())
        {
            var e = EquipmentHelper.GetEquipmentData(i);
            spriteIds.Add(e.spriteId);
        }
        foreach (var i in SkillHelper.GetAllDictDataKeys())
        {
            var s = SkillHelper.GetSkillData(i);
            spriteIds.Add(s.spriteId);
        }
        foreach (var i in MajorHelper.GetAllDictDataKeys())
        {
            var m = MajorHelper.GetMajorData(i);
            spriteIds.Add(m.spriteId);
        }
        foreach (var i in MonsterHelper.GetAllDictDataKeys())
        {
            var m = MonsterHelper.GetMonsterData(i);
            spriteIds.Add(m.spriteId);
        }
        foreach (var i in InteractionHelper.GetAllDictDataKeys())
        {
            var m = InteractionHelper.GetInteractionData(i);
            spriteIds.Add(m.spriteIdAfter);
            spriteIds.Add(m.spriteIdBefore);
        }
        yield return null;


        int limit = 50;
        for (int i = 0; i < spriteIds.Count; i++)
        {
            // Loads sprites in batches of 50 per frame. At i = 50 the limit moves to 100 and the
            // coroutine yields, so sprites 50 to 99 load on the next frame.
            if (i >= limit) { limit += 50; yield return null; }

            // Skips empty ids and the literal text "null".
            if (spriteIds[i] == "" || spriteIds[i] == "null")
            {
                continue;
            }
            SpriteHelper.Load(spriteIds[i]);
        }
        yield return null;

        loadDone = true;
    }
}
