/*
 * Runs one dungeon run in the battle scene. Awake loads the data tables, builds the team from
 * SceneTransfer and starts the first floor. Floors come either from a stage and its nested
 * sub-stages, or, when the stage id is 9999, from random generation with no fixed end. Update
 * turns touches into taps, camera drags and long presses, and taps go to ClickMapUnit, which opens
 * cells, runs interactions or starts fights. A turn then passes through TurnOver, then EnemyAttack
 * when needed, then PlayerTurn, which ticks buffs, cooldowns, food and light. The run ends through
 * Win, GameOver, BackTown or DoInfiniteBack, and each shows DialogGain, whose OnOk stores the
 * take-back and loads MainScene.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public class BattleMain : MonoBehaviour, DialogGain.IDialogGainHandler, DialogConfirm.IDialogConfirmYesHandler
{
    /// <summary>
    /// Static handle to the live instance, assigned in Awake before InitTeam and InitStage so other
    /// code can reach this scene's battle controller.
    /// </summary>
    public static BattleMain main;
    /// <summary>
    /// Ordered floors of a normal run, filled depth-first by AddStageData; it stays empty in
    /// infinite mode, where floors are generated instead.
    /// </summary>
    public List<StageHelper.StageData> listStageDatas = new List<StageHelper.StageData>();
    /// <summary>
    /// Zero-based index of the current floor; it starts one below the first floor because
    /// BeginNextSubStage increments it before building each floor.
    /// </summary>
    public int floorIndex = -1;

    public GameObject prefabFloorBlock;
    public GameObject prefabFlyText;
    public GameObject prefabLootSprite;
    public GameObject goBackground;
    public GameObject goTextFloor;
    /// <summary>
    /// Returns the id of the first stage entry, which is the stage the run was started from, or
    /// 9999 when the list is empty, as it is in infinite mode.
    /// </summary>
    public int GetBigStageId()
    {
        if (listStageDatas.Count > 0)
        {
            return Util.C2Int(listStageDatas[0].id);
        }

        return 9999;
    }






    /// <summary>
    /// Set only by InitStage, to true for the infinite run and false otherwise.
    /// </summary>
    public bool isAutoAdjustMonsterWordLevel = false;
    /// <summary>
    /// True for the generated endless run; it switches floor labels, loot, gold, rewards and the
    /// way the run ends.
    /// </summary>
    public bool isInfiniteStage = false;
    /// <summary>
    /// The helper loads are placed before InitTeam and InitStage, since building heroes, skills and
    /// stages reads their tables. The take-back money and items are reset so each run starts empty.
    /// </summary>
    void Awake()
    {
        ControlManager.Clear();
        Dialog.Init();
        PropHelper.Load();
        GameData.Init();
        GameOption.Init();
        WordHelper.Load();
        ResHelper.Load();
        EquipmentHelper.Load();
        ResHelper.AutoMakeDrawing();


        SkillHelper.Load();
        MajorHelper.Load();
        MonsterHelper.Load();
        StageHelper.Load();
        InteractionHelper.Load();
        BlackMarketHelper.Load();

        SceneTransfer.moneyTakeBack = 0;
        SceneTransfer.dictItemsTakeBack = new Dictionary<string, int>();

        // main must be set before NextSubStage starts its coroutine, because the floor code and
        // other components reach this object through it.
        main = this;
        InitTeam();

        InitStage(); // categoried into moltiple chapters, each chapter has moltiple stages;
        // Starts the coroutine that builds floor 0 (or the first infinite floor), since floorIndex
        // was left one below it.
        NextSubStage();
    }

    /// <summary>
    /// Sets the "battle_guide" flag to 1 only once no dialog is open, so a floor that starts behind
    /// a dialog leaves the flag unset until a later floor.
    /// </summary>
    private void CheckGuide()
    {
        if (GameData.GetFlag("battle_guide") != 1)
        {
            if (Dialog.IsAllHide())
            {
                GameData.SetFlag("battle_guide", 1);
            }
        }
    }

    /// <summary>
    /// Shows the nine guide pages in order; Update calls this the first time the
    /// "show_battle_guide" flag still reads -1.
    /// </summary>
    public void ShowGuide()
    {
        DialogGuide.main.Show(new List<string>()
        {
            "guide/guide2_1",
            "guide/guide2_2",
            "guide/guide2_3",
            "guide/guide2_4",
            "guide/guide2_5",
            "guide/guide2_6",
            "guide/guide2_7",
            "guide/guide2_8",
            "guide/guide2_9"
        });
    }
    /// <summary>
    /// Touch-press state shared across frames: bPressing is true while one finger is down,
    /// goBlockHolding is the floor block touched at the start and is cleared as soon as the touch
    /// drags, vStart and vCameraStart anchor the drag, and pressTime times long presses.
    /// </summary>
    public bool bPressing = false;
    private GameObject goBlockHolding = null;
    private Vector3 vStart;
    private Vector3 vCameraStart;
    private float pressTime;

    /// <summary>
    /// While true, the next tap on a masked monster casts skillHolding from heroHolding instead of
    /// moving or fighting.
    /// </summary>
    public bool bSelectingTarget = false;
    private Hero heroHolding = null;
    public Skill skillHolding = null;
    /// <summary>
    /// Set by Win when the stage had not been cleared before; OnOk adds 3 to the bonus score for
    /// it.
    /// </summary>
    private bool bKaihuangWin = false;

    /// <summary>
    /// Semi-transparent panel behind the skill bar, built lazily in Update and resized every frame.
    /// </summary>
    private GameObject mask = null;

    /// <summary>
    /// Ad readiness is polled while advReady is false: the timer is rechecked when it drops below
    /// zero and then rearmed to 10 seconds if no video is ready.
    /// </summary>
    public bool advReady = false;
    public float timer = -1; //at start we check immediatly

    void Update()
    {
        if (!this.advReady)
        {
            if (timer < 0)
            {
                // Ready if either the Unity Advertisements rewarded video or the Mintegral video
                // reports ready; once true, polling stops while advReady stays true.
                this.advReady = UnityEngine.Advertisements.Advertisement.IsReady("rewardedVideo") || Mintegral.isVideoReadyToPlay("YOUR_MINTEGRAL_UNIT_ID");
                if (this.advReady)
                {
                    timer = -1;
                }
                else
                {
                    timer = 10;
                    Debug.Log("video is not ready waiting for another 10 secs");
                }
            }
            else
            {
                timer -= Time.deltaTime;
            }
        }

        // The -1 check makes the guide show once, on the first frame where the flag reads -1, and
        // never while it holds 1.
        if (GameData.GetFlag("show_battle_guide") == -1)
        {
            GameData.SetFlag("show_battle_guide", 1);
            ShowGuide();
        }


        // Built once with a raycast-target Image, so touches on it are caught by the UI; it is
        // parented to the Canvas found by name.
        if (mask == null)
        {
            mask = new GameObject();
            mask.name = "maskContainer";
            Image image = mask.AddComponent<Image>();
            image.raycastTarget = true;
            image.color = new UnityEngine.Color(0, 0, 0, 0.6f);
            mask.transform.SetParent(GameObject.Find("Canvas").transform);
            mask.transform.localScale = Vector3.one;
        }

        float scale = GameObject.Find("Canvas").transform.localScale.x;

        // Moving the mask to the first sibling makes it draw behind every other child of the
        // Canvas.
        mask.transform.SetAsFirstSibling();

        // The panel height grows with the hero who has the most skills, at three skills per row.
        int maxSkillNum = 0;
        foreach (Hero h in Team.main.listHeros)
        {
            maxSkillNum = Mathf.Max(maxSkillNum, h.listSkills.Count);
        }

        // Rounds up: 4 skills gives 4/3 = 1 plus a remainder, so groupNum is 2.
        int groupNum = maxSkillNum / 3;
        if (maxSkillNum % 3 > 0)
        {
            groupNum++;
        }

        // Canvas units: 50 per skill row plus 280 fixed, so 2 rows gives 380. The width spans the
        // whole screen in canvas units.
        float newHeight = 50 + groupNum * 50 + 230;
        float newWidth = (Screen.width / scale);


        mask.GetComponent<RectTransform>().sizeDelta = new Vector2(newWidth, newHeight);
        // Moves the centre down by half the canvas height minus half the panel height, which sets
        // the panel's lower edge on the bottom of the canvas.
        mask.transform.localPosition = new Vector3(0, -(Screen.height / 2 / scale - newHeight / 2), 0);

        bool touchOnPanel = false;
        // A single touch whose screen y falls below the panel height in pixels (newHeight times
        // the canvas scale) counts as a touch on the panel.
        if (Input.touchCount == 1)
        {
            {
                Vector3 vCur = new Vector3(Input.GetTouch(0).position.x, Input.GetTouch(0).position.y, 0);
                if (vCur.y < newHeight * scale) //hide mask
                {
                    touchOnPanel = true;
                }
            }
        }

        // Touches on the panel drop any map press in progress, so dragging or long-pressing there
        // does not move the camera or open details.
        if (touchOnPanel)
        {
            bPressing = false;
            goBlockHolding = null;
        }










        GameData.Go(Time.deltaTime);




        // Map input is read only while ControlManager allows it; floor transitions and attack
        // animations block it.
        if (ControlManager.controlable)
        {
            // On touch begin, the start position, the camera position and the time are recorded,
            // and the floor block under the finger, if any, becomes goBlockHolding.
            if (Input.touchCount == 1 && Input.touches[0].phase == TouchPhase.Began)
            {
                Ray ray = Camera.main.ScreenPointToRay(Input.GetTouch(0).position);//在手机屏幕触摸n[0]，记录其屏幕坐标，将这个屏幕触摸点转成射线。
                vStart = new Vector3(Input.GetTouch(0).position.x, Input.GetTouch(0).position.y, 0);
                vCameraStart = Camera.main.transform.position;
                bPressing = true;
                pressTime = Time.time;

                RaycastHit hit;
                if (Physics.Raycast(ray, out hit))
                {
                    if (hit.collider.gameObject.GetComponent<FloorBlock>() != null)
                    {
                        goBlockHolding = hit.collider.gameObject;
                    }
                }
            }
            else if (Input.touchCount == 1 && Input.touches[0].phase == TouchPhase.Ended)
            {
                // A tap counts only if it ends on the same block it began on; a drag clears
                // goBlockHolding, so a drag never clicks.
                RaycastHit hit;
                if (Physics.Raycast(Camera.main.ScreenPointToRay(Input.GetTouch(0).position), out hit))//射线判断射线检测是否射到gameobject
                {
                    FloorBlock fb = hit.collider.gameObject.GetComponent<FloorBlock>();
                    if (fb != null)
                    {
                        if (goBlockHolding == fb.gameObject)
                        {
                            MapData.MapUnit mu = fb.mapUnit;
                            ClickMapUnit(mu.x, mu.y);
                        }
                    }
                }

                // Press state is reset on every touch end, whether or not a block was hit.
                goBlockHolding = null;
                bPressing = false;
            }

            // Zero fingers or more than one cancel the press, so pinches and lifted fingers
            // neither drag nor long-press.
            if (Input.touchCount != 1)
            {
                bPressing = false;
                goBlockHolding = null;
            }

            // Reads touch 0 only while exactly one touch exists, because the check above clears
            // bPressing otherwise.
            if (bPressing)
            {
                Vector3 vCur = new Vector3(Input.GetTouch(0).position.x, Input.GetTouch(0).position.y, 0);
                Vector3 vDelta = vCur - vStart;
                // Past 20 pixels the touch counts as a drag: it stops being a tap and cancels any
                // skill selection.
                if (vDelta.magnitude > 20)
                {
                    goBlockHolding = null;
                    // The camera moves against the finger at 100 pixels per world unit, measured
                    // from the start point, so a 300-pixel swipe moves the camera 3 units; it is
                    // then clamped to the map.
                    Camera.main.transform.position = vCameraStart - vDelta / 100;
                    ClearMask();
                    bSelectingTarget = false;
                    heroHolding = null;
                    skillHolding = null;
                    CastSkillHint.main.Close();
                    FixCameraPosition();
                }

                // A press held over 1 second on a revealed block (fogState not 0) opens details,
                // and only when the block has a monster or an interaction whose CanShowDialog is
                // true.
                if (Time.time - pressTime > 1)
                {
                    if (goBlockHolding != null)
                    {
                        MapData.MapUnit mu = goBlockHolding.GetComponent<FloorBlock>().mapUnit;
                        // Fogged blocks (fogState 0) never show details, so holding a press cannot
                        // reveal what is under them.
                        if (mu.fogState != 0)
                        {
                            if (mu.monster != null)
                            {
                                goBlockHolding = null;
                                bPressing = false;
                                ClearMask();
                                bSelectingTarget = false;
                                heroHolding = null;
                                skillHolding = null;
                                CastSkillHint.main.Close();
                                HoldMapUnit(mu.x, mu.y);
                            }
                            else if(mu.interaction != null)
                            {
                                // Each branch clears the press and any skill selection before
                                // HoldMapUnit, so releasing the finger afterwards does not also
                                // count as a tap.
                                if (mu.interaction.CanShowDialog())
                                {
                                    goBlockHolding = null;
                                    bPressing = false;
                                    ClearMask();
                                    bSelectingTarget = false;
                                    heroHolding = null;
                                    skillHolding = null;
                                    CastSkillHint.main.Close();
                                    HoldMapUnit(mu.x, mu.y);
                                }
                            }
                        }
                    }
                }
            }
        }

        // Counts of fly texts per object are kept for one frame only, so texts raised in the same
        // frame for the same object are staggered and later frames start from zero again.
        dictFlyText.Clear();
    }

    /// <summary>
    /// Clamps the camera's x and y into the box spanned by the world positions of the first and
    /// last entries of listData, taken as opposite corners of the map; z is kept.
    /// </summary>
    private void FixCameraPosition()
    {
        Vector3 v1 = Stage.currentStage.mapData.listData[0].gameObject.transform.position;
        Vector3 v2 = Stage.currentStage.mapData.listData[Stage.currentStage.mapData.listData.Count - 1].gameObject.transform.position;

        Vector3 v3 = Camera.main.transform.position;

        // Min and max are used because the first and last tiles can sit on either side of each
        // other on each axis.
        float minX = Mathf.Min(v1.x, v2.x);
        float maxX = Mathf.Max(v1.x, v2.x);
        float minY = Mathf.Min(v1.y, v2.y);
        float maxY = Mathf.Max(v1.y, v2.y);

        float newX = Mathf.Max(minX, v3.x);
        newX = Mathf.Min(maxX, newX);

        float newY = Mathf.Max(minY, v3.y);
        newY = Mathf.Min(maxY, newY);

        Camera.main.transform.position = new Vector3(newX, newY, v3.z);
    }

    /// <summary>
    /// Team.main is replaced with a fresh Team for this run. Heroes come from the list that
    /// SceneTransfer holds; each one gets a cleared buff list, a rebuilt skill list and full stats,
    /// and then the team is filled.
    /// </summary>
    private void InitTeam()
    {
        Team.main = new Team();
        Team.main.listBuffs = new List<Buff>();
        Team.main.listAdditionWords = new List<string>();


        // The team holds the same list object that SceneTransfer holds, not a copy.
        Team.main.listHeros = SceneTransfer.listHerosInTeam;
        foreach (Hero h in Team.main.listHeros)
        {
            h.listBuffs = new List<Buff>();
            h.GenSkillList();
            h.MakeFull();
        }

        Team.main.MakeFull();
    }

    /// <summary>
    /// Fills every monster on the current stage; BeginNextSubStage calls it right after
    /// Stage.currentStage is set.
    /// </summary>
    private void MakeEnemyFull()
    {
        foreach (MapData.MapUnit mu in Stage.currentStage.mapData.listData)
        {
            if (mu.monster != null)
            {
                mu.monster.MakeFull();
            }
        }
    }

    /// <summary>
    /// Stage id 9999 picks the infinite run. Any other id loads that stage and its nested
    /// sub-stages as a fixed sequence of floors.
    /// </summary>
    private void InitStage()
    {
        Stage.currentStage = null;
        listStageDatas.Clear();
        if (SceneTransfer.stageId == 9999)
        {
            totalLeftEnemy = 0;
            isAutoAdjustMonsterWordLevel = true;
            isInfiniteStage = true;
            // Starts four floors below the best recorded infinite floor: a record of 20 gives
            // floorIndex 15, the first build raises it to 16, and the label shows floor 17. A
            // record of 4 or less gives -1, so play starts at floor 0.
            floorIndex = Mathf.Max(-1, GameData.main.stageInfinite - 5 );
        }
        else
        {
            AddStageData(SceneTransfer.stageId.ToString());
            totalLeftEnemy = 0;
            isAutoAdjustMonsterWordLevel = false;
            isInfiniteStage = false;
        }
    }

    /// <summary>
    /// Pre-order walk: the stage is appended, then each sub-stage together with all of its own
    /// sub-stages, in listed order. That order is the floor order.
    /// </summary>
    void AddStageData(string stageId)
    {
        StageHelper.StageData sd = StageHelper.GetStageData(stageId);
        listStageDatas.Add(sd);

        foreach(string ss in sd.subStages)
        {
            AddStageData(ss);
        }
    }

    /// <summary>
    /// True when the current floor is the last entry. In infinite mode the list is empty, so this
    /// compares against -1.
    /// </summary>
    public bool IsFinalFloor()
    {
        return floorIndex == this.listStageDatas.Count - 1;
    }

    public void NextSubStage()
    {
        StartCoroutine(BeginNextSubStage());
    }

    /// <summary>
    /// Coroutine that tears down the current floor, advances floorIndex and builds the next one, or
    /// calls Win when a normal run has no floors left.
    /// </summary>
    IEnumerator BeginNextSubStage()
    {
        // Input is blocked for the whole transition; ControlManager.Release is reached at the end
        // of the build branch.
        ControlManager.Clear();
        ControlManager.Apply();

        // Yields one frame before the teardown starts.
        yield return null;
        // Monsters still alive when a floor is left are added to totalLeftEnemy, which lowers the
        // clear bonus that OnOk computes.
        if (Stage.currentStage != null)
        {
            goBackground.GetComponent<BattleBackground>().BeginHide();
            foreach(MapData.MapUnit mu in Stage.currentStage.mapData.listData)
            {
                if (mu.monster != null)
                {
                    if (mu.monster.hp > 0)
                    {
                        totalLeftEnemy++;
                    }
                }
            }


            // Tiles hide from the outside in, one per frame, then after a 1-second wait their
            // objects and enemy value UIs are destroyed.
            List<MapData.MapUnit> listData = Stage.currentStage.mapData.GetDataOut2In();
            foreach (MapData.MapUnit mu in listData)
            {
                mu.gameObject.GetComponent<FloorShowHide>().BeginHide();
                yield return null;
            }

            yield return new WaitForSeconds(1);

            foreach (MapData.MapUnit mu in listData)
            {
                FloorBlock fb = mu.gameObject.GetComponent<FloorBlock>();
                if (fb.goEnemyValueUI != null)
                {
                    Destroy(fb.goEnemyValueUI);
                }
                Destroy(mu.gameObject);
            }
        }

        // The label shows floorIndex plus 1: only the floor number in infinite mode, and floor
        // number over total floors otherwise.
        floorIndex++;
        if(isInfiniteStage)
        {
            goTextFloor.GetComponent<Text>().text = "第" + (floorIndex + 1) + "层";
        }
        else
        {
            goTextFloor.GetComponent<Text>().text = "第" + (floorIndex + 1) + "/" + listStageDatas.Count + "层";
        }


        // Infinite runs always build another floor; normal runs build one while floors remain and
        // go to Win once the index passes the last.
        if (isInfiniteStage || floorIndex < listStageDatas.Count)
        {
            Stage s = new Stage();
            if (!isInfiniteStage)
            {
                s.FromStageData(listStageDatas[floorIndex]);
            }
            else //generate infinite stage
            {
                // A random floor is built from a StageData that is filled here and then handed to
                // Stage.FromStageData, as a loaded floor is.
                StageHelper.StageData infStageData = new StageHelper.StageData();
                infStageData.id = "9999";
                infStageData.name = "混沌枢纽";
                infStageData.desc = "";
                infStageData.spriteId = "";

                infStageData.listWordsEnemy = new List<string>();
                infStageData.listWordsPlayer = new List<string>();
                infStageData.subStages = new List<string>();
                // Random.Range with integers excludes the maximum, so width is 6 to 9 and height 6
                // to 12.
                infStageData.width = Random.Range(6, 10);
                infStageData.height = Random.Range(6, 13);
                infStageData.level = floorIndex + 1;
                // Per-turn costs rise with depth with a random shift of -5 to 4 floors, and are
                // never negative. At floorIndex 20 with a shift of -2, food and light cost 0.9 and
                // sanity costs 0.576.
                infStageData.foodCostPerTurn = Mathf.Max(0, 0.05f * (floorIndex + Random.Range(-5, 5)));
                infStageData.lightCostPerTurn = Mathf.Max(0, 0.05f * (floorIndex + Random.Range(-5, 5)));
                infStageData.sanCostPerTurn = Mathf.Max(0, 0.032f * (floorIndex + Random.Range(-5, 5)));


                // The generated data is also published through StageHelper.tempStageData.
                StageHelper.tempStageData = infStageData;


                // About 10 to 15 percent of the cells: an 8 by 10 map at 0.12 gives a pool of 9
                // regular monsters. monsterCount is drawn from 0 up to and including that pool
                // size.
                int pickCount = (int)(infStageData.width * infStageData.height * Random.Range(0.1f, 0.15f));
                infStageData.monsterCount = Random.Range(0, pickCount + 1);
                Dictionary<string, int> monsterInfos = new Dictionary<string, int>();
                List<string> monsterIds = MonsterHelper.GetAllDictDataKeys();
                // Big-boss picks are rerolled by stepping i back, so the pool always holds exactly
                // pickCount non-big-boss entries, and repeats raise that id's count.
                for (int i = 0; i < pickCount; i++)
                {
                    string mid = monsterIds[Random.Range(0, monsterIds.Count)];
                    if (MonsterHelper.GetMonsterData(mid).isBigBoss)
                    {
                        i--;
                        continue;
                    }
                    if (monsterInfos.ContainsKey(mid))
                    {
                        monsterInfos[mid]++;
                    }
                    else
                    {
                        monsterInfos[mid] = 1;
                    }
                }
                infStageData.strMonsterInfos = Util.Dict2StringInt(monsterInfos);


                monsterInfos.Clear();
                // Elite pool of 2 to 5 picks; eliteCount is drawn from 0 up to the pool size, and
                // the "地狱炸弹" id and big bosses are rerolled.
                pickCount = Random.Range(2, 6);
                infStageData.eliteCount = Random.Range(0, pickCount + 1);
                for (int i = 0; i < pickCount; i++)
                {
                    string mid = monsterIds[Random.Range(0, monsterIds.Count)];
                    if (mid == "地狱炸弹")
                    {
                        i--;
                        continue;
                    }
                    if (MonsterHelper.GetMonsterData(mid).isBigBoss)
                    {
                        i--;
                        continue;
                    }
                    if (monsterInfos.ContainsKey(mid))
                    {
                        monsterInfos[mid]++;
                    }
                    else
                    {
                        monsterInfos[mid] = 1;
                    }
                }
                infStageData.strEliteInfos = Util.Dict2StringInt(monsterInfos);

                monsterInfos.Clear();
                // Exactly one boss. On every fifth displayed floor ((floorIndex + 1) % 5 == 0) it
                // must be a big boss; on every other floor big bosses are rerolled.
                pickCount = 1;
                infStageData.bossCount = 1;
                for (int i = 0; i < pickCount; i++)
                {
                    string mid = monsterIds[Random.Range(0, monsterIds.Count)];
                    if (mid == "地狱炸弹")
                    {
                        i--;
                        continue;
                    }
                    MonsterHelper.MonsterData md = MonsterHelper.GetMonsterData(mid);
                    if ((floorIndex + 1) % 5 != 0)
                    {
                        if (md.isBigBoss)
                        {
                            i--;
                            continue;
                        }
                    }
                    else if(!md.isBigBoss)
                    {
                        i--;
                        continue;
                    }
                    if (monsterInfos.ContainsKey(mid))
                    {
                        monsterInfos[mid]++;
                    }
                    else
                    {
                        monsterInfos[mid] = 1;
                    }
                }
                infStageData.strBossInfos = Util.Dict2StringInt(monsterInfos);

                monsterInfos.Clear();
                // Every generated floor gets one "出口" interaction; the picks below add to this
                // same dictionary.
                monsterInfos["出口"] = 1;

                // 1 to 4 picks whose id contains "陷阱"; ids that do not match are drawn again
                // without using up a pick.
                pickCount = Random.Range(1, 5);
                monsterIds = InteractionHelper.GetAllDictDataKeys();

                while (pickCount > 0)
                {
                    string mid = monsterIds[Random.Range(0, monsterIds.Count)];
                    if (mid.IndexOf("陷阱", StringComparison.Ordinal) != -1)
                    {
                        pickCount--;
                        if (monsterInfos.ContainsKey(mid))
                        {
                            monsterInfos[mid]++;
                        }
                        else
                        {
                            monsterInfos[mid] = 1;
                        }
                    }
                }

                // 1 to 3 picks whose id contains "箱".
                pickCount = Random.Range(1, 4);
                monsterIds = InteractionHelper.GetAllDictDataKeys();

                while (pickCount > 0)
                {
                    string mid = monsterIds[Random.Range(0, monsterIds.Count)];
                    if (mid.IndexOf("箱", StringComparison.Ordinal) != -1)
                    {
                        pickCount--;
                        if (monsterInfos.ContainsKey(mid))
                        {
                            monsterInfos[mid]++;
                        }
                        else
                        {
                            monsterInfos[mid] = 1;
                        }
                    }
                }

                // 0 to 3 other interactions, leaving out ids that contain "箱", "陷阱", "出口" or "营地".
                pickCount = Random.Range(0, 4);
                monsterIds = InteractionHelper.GetAllDictDataKeys();

                while (pickCount > 0)
                {
                    string mid = monsterIds[Random.Range(0, monsterIds.Count)];
                    if (mid.IndexOf("箱", StringComparison.Ordinal) == -1 && mid.IndexOf("陷阱", StringComparison.Ordinal) == -1 && mid.IndexOf("出口", StringComparison.Ordinal) == -1 && mid.IndexOf("营地", StringComparison.Ordinal) == -1)
                    {
                        pickCount--;
                        if (monsterInfos.ContainsKey(mid))
                        {
                            monsterInfos[mid]++;
                        }
                        else
                        {
                            monsterInfos[mid] = 1;
                        }
                    }
                }
                {
                    // Floors where (floorIndex + 1) % 5 is 4, the displayed floor just before each
                    // big-boss floor, also get "废弃的营地".
                    if ((floorIndex + 1) % 5 == 4)
                    {
                        monsterInfos["废弃的营地"] = 1;
                    }
                }

                infStageData.strInteractions = Util.Dict2StringInt(monsterInfos);




                s.FromStageData(infStageData);
            }

            {
                // The camera is reset for each new floor before the tiles appear.
                Camera.main.transform.position = new Vector3(0, -2, -10);
                Stage.currentStage = s;
                // Monsters are filled and watch marks are computed before any tile is spawned.
                MakeEnemyFull();
                RefreshWatch();
                string strMapType = "";
                if (!isInfiniteStage)
                {
                    strMapType = s.GetStageData().strMapType;
                }
                else
                {
                    // Infinite floors pick one of these seven map types at random; normal floors
                    // read it from their stage data.
                    List<string> types = new List<string>()
                    {
                        "草原",
                        "森林",
                        "城堡",
                        "深渊",
                        "神殿",
                        "沙漠",
                        "地狱"
                    };
                    strMapType = types[Random.Range(0, types.Count)];
                }
                // An unlisted map type leaves spriteBlock null and the background sprite
                // unchanged.
                Sprite spriteBlock = null;
                switch(strMapType)
                {
                    case "草原":
                        spriteBlock = SpriteHelper.GetSprite("ground/ground_forest_0");
                        break;
                    case "森林":
                        spriteBlock = SpriteHelper.GetSprite("ground/forest");
                        break;
                    case "城堡":
                        spriteBlock = SpriteHelper.GetSprite("ground/chengbao");
                        break;
                    case "深渊":
                        spriteBlock = SpriteHelper.GetSprite("ground/shenyuan");
                        break;
                    case "神殿":
                        spriteBlock = SpriteHelper.GetSprite("ground/shendian");
                        break;
                    case "沙漠":
                        spriteBlock = SpriteHelper.GetSprite("ground/shamo");
                        break;
                    case "地狱":
                        spriteBlock = SpriteHelper.GetSprite("ground/diyu");
                        break;
                }

                switch (strMapType)
                {
                    case "草原":
                        goBackground.GetComponent<SpriteRenderer>().sprite = SpriteHelper.GetSprite("stage/caoyuan_cam");
                        break;
                    case "森林":
                        goBackground.GetComponent<SpriteRenderer>().sprite = SpriteHelper.GetSprite("stage/senlin_cam");
                        break;
                    case "城堡":
                        goBackground.GetComponent<SpriteRenderer>().sprite = SpriteHelper.GetSprite("stage/chengbao_cam");
                        break;
                    case "深渊":
                        goBackground.GetComponent<SpriteRenderer>().sprite = SpriteHelper.GetSprite("stage/shenyuan_cam");
                        break;
                    case "神殿":
                        goBackground.GetComponent<SpriteRenderer>().sprite = SpriteHelper.GetSprite("stage/shendian_cam");
                        break;
                    case "沙漠":
                        goBackground.GetComponent<SpriteRenderer>().sprite = SpriteHelper.GetSprite("stage/shamo_cam");
                        break;
                    case "地狱":
                        goBackground.GetComponent<SpriteRenderer>().sprite = SpriteHelper.GetSprite("stage/diyu_cam");
                        break;
                }




                // Tiles appear from the inside out (the reversed outside-to-inside list), one per
                // frame. Each is placed at (x - width/2, height/2 - y), so larger y is lower on
                // screen.
                goBackground.GetComponent<BattleBackground>().BeginShow();
                List<MapData.MapUnit> listData = Stage.currentStage.mapData.GetDataOut2In();
                listData.Reverse();
                foreach (MapData.MapUnit mu in listData)
                {
                    GameObject go = GameObject.Instantiate(prefabFloorBlock, new Vector3(mu.x - Stage.currentStage.mapData.width / 2, Stage.currentStage.mapData.height / 2 - mu.y, 0), Quaternion.Euler(0, 0, 0));
                    go.GetComponent<FloorBlock>().mapUnit = mu;

                    go.transform.Find("SpriteBg").GetComponent<SpriteRenderer>().sprite = spriteBlock;

                    // The unit keeps its tile object; later code reaches the tile, its FloorBlock
                    // and its animators through mu.gameObject.
                    mu.gameObject = go;
                    go.GetComponent<FloorShowHide>().BeginShow();
                    yield return null;
                }

                yield return new WaitForSeconds(0.8f);

                // Reversed back to outside-to-inside order; each tile is set to "normal" and shows
                // its fog, one per frame.
                listData.Reverse();
                foreach (MapData.MapUnit mu in listData)
                {
                    mu.gameObject.GetComponent<FloorBlock>().state = "normal";
                    mu.gameObject.GetComponent<FloorShowHide>().BeginShowFog();
                    yield return null;
                }

                yield return new WaitForSeconds(0.5f);

                // Raises one alert for each interaction whose id contains "营地".
                foreach (MapData.MapUnit mu in Stage.currentStage.mapData.listData)
                {
                    if (mu.interaction != null)
                    {
                        if (mu.interaction.interactionId.IndexOf("营地", StringComparison.Ordinal) >= 0)
                        {
                            DialogAlert.main.Show("附近似乎有其他冒险家活动的痕迹");
                        }
                    }
                }

                // Input comes back only after the whole build and the alerts, then the guide flag
                // is checked.
                ControlManager.Release();

                CheckGuide();
            }
        }
        else
        {
            // Reached in normal runs once floorIndex passes the last stage entry.
            Win();
        }
        yield return null;
    }

    /// <summary>
    /// Handles OK on every DialogGain this class shows. After a loss or a retreat (bWin false) it
    /// stores items and money and returns to MainScene. After a win, the first OK stores them and
    /// opens a bonus DialogGain, and the OK on that bonus dialog returns home.
    /// </summary>
    void DialogGain.IDialogGainHandler.OnOk()
    {
        // SceneManager.LoadScene finishes on a later frame, so GameData.Save still runs after it
        // is called.
        if (!this.bWin)
        {
            GameHelper.StoreRes(SceneTransfer.dictItemsTakeBack);

            GameData.main.money += SceneTransfer.moneyTakeBack;

            SceneManager.LoadScene("MainScene");
            GameData.Save();
        }
        else
        {
            // bHome marks that the bonus dialog has been shown, so the next OK takes the else
            // branch and leaves the scene.
            if (!this.bHome)
            {
                this.bHome = true;

                GameHelper.StoreRes(SceneTransfer.dictItemsTakeBack);

                GameData.main.money += SceneTransfer.moneyTakeBack;

                // Bonus score from monsters left alive on earlier floors: none gives 3, one or two
                // give 2, three to five give 1, more give 0. A first clear adds 3 and the team's
                // "额外奖励" word level is added, counted as at least 0. Four left, a first clear and
                // level 1 gives 1 + 3 + 1 = 5.
                int extraScore = 0;
                if (totalLeftEnemy == 0)
                {
                    extraScore = 3;
                }
                else if (totalLeftEnemy <= 2)
                {
                    extraScore = 2;
                }
                else if (totalLeftEnemy <= 5)
                {
                    extraScore = 1;
                }

                if (bKaihuangWin)
                {
                        extraScore += 3;
                }

                int extraReward = Mathf.Max(0, Team.main.GetWordLevel("额外奖励"));
                extraScore += extraReward;


                if (!this.isInfiniteStage)
                {
                    // Normal runs pass stageId + 2 as the reward level. Infinite runs use a level
                    // derived from the last completed floor and a fixed score of 3 plus the extra
                    // reward.
                    Dictionary<string, int> dictReward = GameHelper.GetStageReward(SceneTransfer.stageId + 2, extraScore);
                    DialogGain.main.Show("额外通关奖励", dictReward, 0, this);
                    GameHelper.StoreEquipment(dictReward);
                }
                else
                {
                    int level = GameHelper.GetLevelByMonsterLevel(this.floorIndex - 1);
                    Dictionary<string, int> dictReward = GameHelper.GetStageReward(level, 3 + extraReward);
                    DialogGain.main.Show("额外通关奖励", dictReward, 0, this);
                    GameHelper.StoreEquipment(dictReward);
                }

                SoundHelper.PlayAudio("gamewin");
            }
            else
            {
                SceneManager.LoadScene("MainScene");

                GameData.Save();
            }
        }
    }

    /// <summary>
    /// Long-press details: a monster opens its detail dialog. An interaction opens its dialog
    /// unless its id contains "陷阱" and it has not reached afterinter, so unsprung traps stay
    /// hidden.
    /// </summary>
    public void HoldMapUnit(int x, int y)
    {
        MapData.MapUnit mu = Stage.currentStage.mapData.GetMapUnit(x, y);
        if (mu.monster != null)
        {
            DialogMonsterDetail.main.Show(mu.monster);
        }
        else if (mu.interaction != null )
        {
            if (mu.interaction.interactionId.IndexOf("陷阱", StringComparison.Ordinal) == -1 || mu.interaction.interactionId.IndexOf("陷阱", StringComparison.Ordinal) != -1 && mu.interaction.interactionState == Interaction.InteractionState.afterinter)
            {
                DialogInteractionDialog.main.Show(mu.interaction);
            }
        }
    }

    /// <summary>
    /// Runs when a unit goes from fogState 0 to 1 and does nothing without a monster. It can arm a
    /// bomb timer, let heroes strike first, and queue an ambush by the revealed monster.
    /// </summary>
    public void ClearFog(MapData.MapUnit mu)
    {
        if (mu.monster == null)
        {
            return;
        }


        // A monster with "易爆炸" gets a 3-turn buff whose id carries its level, for example
        // "爆炸计时-2".
        int bwl = mu.monster.GetWordLevel("易爆炸");
        if (bwl > 0)
        {
            mu.monster.AddBuff(new Buff()
            {
                wordId = "爆炸计时-" + bwl,
                lastTurns = 3,
            });
        }

        // Below half light there is a darkness bonus of (max - light) / (max / 0.6) + 0.2. With a
        // max of 100 and light at 20 it is 80 / 166.7 + 0.2 = 0.68. At half light or above it is
        // 0.
        float darkBonus = 0;
        if (Team.main.light < Team.main.GetLightMax() / 2f)
        {
            darkBonus = (Team.main.GetLightMax() - Team.main.light) / (Team.main.GetLightMax() / 2f / 0.3f);
            darkBonus += 0.2f;
        }


        // The team's "警惕" level lowers the monster's ambush chance, and the highest "警惕" among
        // shown monsters lowers the heroes' first-strike chance.
        int wordLevel = Team.main.GetWordLevel("警惕");
        int maxMonsterWordLevel = 0;

        foreach (Monster m in GameHelper.GetAllMonsterShown())
        {
            maxMonsterWordLevel = Mathf.Max(m.GetTotalWordLevel("警惕"), maxMonsterWordLevel);
        }


        foreach (Hero hero in Team.main.listHeros)
        {
            int wl = hero.GetTotalWordLevel("偷袭");
            if (wl > 0)
            {
                // Chance is 0.05 times (hero level minus the monsters' best "警惕") plus darkness
                // minus 0.2, plus another 0.2 if the unit has detect. A level of 3 against 1 with
                // no darkness gives -0.1, or 0.1 with detect.
                float strikeRate = wl > 0 ? 0.05f * (wl - maxMonsterWordLevel) + darkBonus - 0.2f : -9999;
                if (mu.detect)
                {
                    strikeRate += 0.2f;
                }
                if (Util.RandomRate(strikeRate))
                {
                    mu.gameObject.GetComponent<MonsterAnimator>().Shake();
                    Fight.NormalAttack(hero, mu.monster, true, false);
                }
            }
        }

        // Deaths from first strikes are handled here, before the ambush roll.
        CheckMonsterDead();




        // Only melee monsters on units without detect can ambush; they are queued in
        // listMonsterSneakAttack and strike in EnemyAttack.
        if (!mu.detect)
        {
            if (mu.monster.GetMonsterData().majorType == MajorHelper.MajorType.melee)
            {
                int mwl = mu.monster.GetTotalWordLevel("偷袭");
                mwl = Mathf.Max(0, mwl);
                // Ambush chance is darkness plus 0.05 times (the monster's "偷袭" level, counted as
                // at least 0, minus the team's "警惕").
                if (Util.RandomRate(darkBonus + (mwl - wordLevel) * 0.05f))
                {
                    mu.gameObject.GetComponent<MonsterAnimator>().Attack();
                    listMonsterSneakAttack.Add(mu.monster);
                }
            }
        }
    }
    /// <summary>
    /// Monsters that won their ambush roll in ClearFog; EnemyAttack makes each one attack once and
    /// empties the list.
    /// </summary>
    private List<Monster> listMonsterSneakAttack = new List<Monster>();

    /// <summary>
    /// Count of fly texts raised per object in the current frame, used to stagger their delays;
    /// Update clears it every frame.
    /// </summary>
    private Dictionary<BattleObject, int> dictFlyText = new Dictionary<BattleObject, int>();

    /// <summary>
    /// Handles a tap on a map cell. Without a skill selected it moves, interacts or fights, but
    /// only on revealed cells in the melee reach list. With a skill selected it casts on a masked
    /// monster. In every case the selection and mask are cleared at the end.
    /// </summary>
    public void ClickMapUnit(int x, int y)
    {
        MapData.MapUnit mu = Stage.currentStage.mapData.GetMapUnit(x, y);
        // Opened cells (fogState 2) with nothing on them ignore taps.
        if (mu.fogState == 2 && mu.monster == null && mu.interaction == null)
        {
            return;
        }

        if (!this.bSelectingTarget)
        {
            List<MapData.MapUnit> listMelee = Stage.currentStage.mapData.GetMapUnitMelee();
            if (mu.fogState != 0 && listMelee.IndexOf(mu) != -1)
            {
                // bFirst is always true here, because the condition above already needs fogState
                // other than 0.
                bool bFirst = mu.fogState != 0;
                if (bFirst)
                {
                    // Watched cells, those next to a visible melee monster, cannot be opened or
                    // interacted with; the only action on them is a fight, and only if they hold a
                    // monster.
                    if (!mu.watch)
                    {

                        // An empty cell is walked onto: OpenBlock applies the sanity cost, the
                        // cell becomes opened (2) and fogged neighbours are revealed with
                        // ClearFog. The turn ends here only if there is no interaction, because
                        // interactions decide that below.
                        if (mu.monster == null)
                        {
                            OpenBlock(mu);
                            mu.fogState = 2;
                            foreach (MapData.MapUnit m in Stage.currentStage.mapData.GetNeighborMapUnits(mu))
                            {
                                if (m.fogState == 0)
                                {
                                    m.fogState = 1;
                                    ClearFog(m);
                                }
                            }

                            if (bFirst)
                            {
                                if (mu.interaction == null)
                                {
                                    TurnOver();
                                }
                            }
                        }

                        if (mu.interaction != null)
                        {
                            // The state is read before Interact so the code can tell whether this
                            // tap was the first use of the interaction.
                            Interaction.InteractionState preState = mu.interaction.interactionState;

                            mu.interaction.Interact();
                            foreach (MapData.MapUnit m in Stage.currentStage.mapData.GetNeighborMapUnits(mu))
                            {
                                if (m.fogState == 0)
                                {
                                    m.fogState = 1;
                                    ClearFog(m);
                                }
                            }

                            if (bFirst)
                            {
                                // The turn ends on "出口" every time, and on any other interaction
                                // only when it was still beforeinter, so using an interaction
                                // again costs no turn.
                                if (mu.interaction.interactionId == "出口" || (mu.interaction.interactionId != "出口" && preState == Interaction.InteractionState.beforeinter))
                                {
                                    TurnOver();
                                }
                            }
                        }
                    }
                }

                // Fighting keeps the cell revealed (1) rather than opened.
                if (mu.monster != null)
                {
                    mu.fogState = 1;


                    Fight.DoFight(Team.main, mu.monster);

                    // Team death is checked at once, because the wipe flag decides whether
                    // WaitAnimator calls GameOver or TurnOver.
                    bool wiped = CheckTeamDead();
                    ControlManager.Apply();
                    // Death checks and then the end of the turn or a wipe's GameOver wait 0.6 s, so
                    // the attack animation plays first and this tap's kill is halved with the rest.
                    StartCoroutine(WaitAnimator(true, wiped));
                }
            }
        }
        else
        {
            if (mu.monster != null)
            {
                // Only monsters masked by BeginCastSkill can be targeted, and skills with no
                // target are not cast through a tap.
                if (mu.gameObject.GetComponent<FloorBlock>().showMask)
                {
                    if (skillHolding.GetSkillData().skillTarget != SkillHelper.SkillTarget.none)
                    {
                        Fight.CastSkill(heroHolding, skillHolding, mu.monster);

                        heroHolding = null;
                        skillHolding = null;
                        CastSkillHint.main.Close();

                        ControlManager.Apply();
                        StartCoroutine(WaitAnimator());
                    }
                }
            }
        }
        // Runs after every tap, so a tap that casts nothing still cancels the skill selection.
        ClearMask();
        CastSkillHint.main.Close();
        bSelectingTarget = false;
        heroHolding = null;
        skillHolding = null;
    }

    /// <summary>
    /// Sum of monsters left alive on each floor when leaving it; it sets the clear bonus in OnOk.
    /// </summary>
    private int totalLeftEnemy = 0;

    /// <summary>
    /// bWin makes OnOk take the reward path; Win and DoInfiniteBack set it.
    /// </summary>
    private bool bWin = false;
    /// <summary>
    /// bHome makes the second OK after a win load MainScene instead of showing the bonus again.
    /// </summary>
    private bool bHome = false;

    /// <summary>
    /// Removes every monster whose hp is at or below 0. Each one lowers the stage's counter for its
    /// rank and restores sanity: 15 for a boss, 6 for an elite, 3 otherwise. Then it pays loot and
    /// gold, and Stage.CheckExit runs last.
    /// </summary>
    public void CheckMonsterDead()
    {
        foreach (MapData.MapUnit mu in Stage.currentStage.mapData.listData)
        {
            if (mu.monster != null)
            {
                if (mu.monster.hp <= 0)
                {
                    // A monster flagged as boss counts only as a boss even if it is also an elite.
                    if (mu.monster.isBoss)
                    {
                        Stage.currentStage.DecBossCount();
                        Team.main.ChangeSan(15);
                    }
                    else if (mu.monster.isElite)
                    {
                        Stage.currentStage.DecEliteCount();
                        Team.main.ChangeSan(6);
                    }
                    else
                    {
                        Stage.currentStage.DecMonsterCount();
                        Team.main.ChangeSan(3);
                    }

                    // Item loot drops only in normal runs; gold drops in both kinds of run.
                    if(!this.isInfiniteStage)
                    {
                        Dictionary<string, int> dictLoot = LootHelper.GetMonsterLoot(mu.monster.monsterId, mu.monster.level, Stage.currentStage.stageId, mu.monster.isElite, mu.monster.isBoss);
                        foreach (string resId in dictLoot.Keys)
                        {
                            if (dictLoot[resId] > 0)
                            {
                                LootRes(resId, dictLoot[resId], mu);
                            }
                        }
                    }


                    // Gold is five times higher in infinite runs and goes into the take-back
                    // money, which a wipe in a normal run halves.
                    int goldLoot = GameHelper.GetMonsterDropMoney(mu.monster.level, mu.monster.isElite, mu.monster.isBoss);
                    if (this.isInfiniteStage)
                    {
                        goldLoot *= 5;
                    }
                    SceneTransfer.moneyTakeBack += goldLoot;
                    mu.monster = null;
                    // Watch marks are recomputed right away, so cells the dead monster was
                    // guarding can be opened on the next tap.
                    this.RefreshWatch();

                    // When no monster is left anywhere on the map, 1 to 3 chests are spawned.
                    bool anyMonsterOnField = false;
                    foreach (MapData.MapUnit m in Stage.currentStage.mapData.listData)
                    {
                        if (m.monster != null)
                        {
                            anyMonsterOnField = true;
                            break;
                        }
                    }
                    if (!anyMonsterOnField)//生成1-3个箱子
                    {
                        int i = UnityEngine.Random.Range(1, 4);
                        while (i > 0)
                        {
                            i--;
                            // Chest kind from one roll: below 0.6 is "普通的箱子" (60%), below 0.9 is
                            // "结实的箱子" (30%), and the rest is "华丽的箱子" (10%).
                            float rate = UnityEngine.Random.Range(0, 1f);
                            string cid = "";
                            if (rate < 0.6f)
                            {
                                cid = "普通的箱子";
                            }
                            else if (rate < 0.9f)
                            {
                                cid = "结实的箱子";
                            }
                            else
                            {
                                cid = "华丽的箱子";
                            }

                            // Random cells are redrawn until one has no monster and no
                            // interaction; fog state is not checked.
                            MapData.MapUnit chestUnit = null;
                            do
                            {
                                chestUnit = Stage.currentStage.mapData.listData[UnityEngine.Random.Range(0, Stage.currentStage.mapData.listData.Count)];
                            } while (chestUnit == null || chestUnit.monster != null || chestUnit.interaction != null);

                            chestUnit.interaction = new Interaction() { interactionId = cid };
                        }
                    }
                }
            }
        }

        Stage.currentStage.CheckExit();
    }

    /// <summary>
    /// Waits 0.6 seconds for attack animations, then handles deaths, then GameOver on a wipe or
    /// TurnOver when over is set, and finally releases the input that the caller blocked.
    /// </summary>
    IEnumerator WaitAnimator(bool over = false, bool wiped = false)
    {
        yield return new WaitForSeconds(0.6f);
        CheckMonsterDead();
        if (wiped)
        {
            GameOver();
        }
        else if (over)
        {
            TurnOver();
        }
        ControlManager.Release();
        yield return null;
    }

    /// <summary>
    /// Starts or completes a skill cast. With input blocked it does nothing.
    /// </summary>
    public void BeginCastSkill(Hero hero, Skill skill)
    {
        if (!ControlManager.controlable)
        {
            return;
        }

        // A skill with no target is cast when it is chosen a second time while it is already held
        // by the same hero.
        if (skill.GetSkillData().skillTarget == SkillHelper.SkillTarget.none && bSelectingTarget && hero == heroHolding && skill == skillHolding)
        {
            CastSkillHint.main.Close();
            Fight.CastSkill(hero, skill, null);
            heroHolding = null;
            skillHolding = null;
            ControlManager.Apply();
            StartCoroutine(WaitAnimator());
            return;
        }

        // Any earlier mask is cleared first. Melee skills mask monsters in melee reach, range
        // skills mask every monster on a revealed cell, and other skills show the hint without a
        // mask.
        ClearMask();
        bSelectingTarget = true;
        if (skill.GetSkillData().skillTarget == SkillHelper.SkillTarget.melee)
        {
            ShowMaskMelee();
            CastSkillHint.main.Show(true, skill.GetSkillData().spriteId, skill.GetSkillData().desc, skill.GetSkillData().costMp);
        }
        else if (skill.GetSkillData().skillTarget == SkillHelper.SkillTarget.range)
        {
            ShowMaskRange();
            CastSkillHint.main.Show(true, skill.GetSkillData().spriteId, skill.GetSkillData().desc, skill.GetSkillData().costMp);
        }
        else
        {
            // Skills without a target still set bSelectingTarget, which lets the second press
            // above cast them.
            CastSkillHint.main.Show(false, skill.GetSkillData().spriteId, skill.GetSkillData().desc, skill.GetSkillData().costMp);
        }

        heroHolding = hero;
        skillHolding = skill;
    }

    /// <summary>
    /// Masks monsters in the melee reach list; these are the targets ClickMapUnit accepts for melee
    /// skills.
    /// </summary>
    public void ShowMaskMelee()
    {
        foreach (MapData.MapUnit mu in Stage.currentStage.mapData.GetMapUnitMelee())
        {
            if (mu.monster != null)
            {
                mu.gameObject.GetComponent<FloorBlock>().showMask = true;
            }
        }
    }

    /// <summary>
    /// Masks every monster on a revealed cell (fogState other than 0).
    /// </summary>
    public void ShowMaskRange()
    {
        List<MapData.MapUnit> listShown = new List<MapData.MapUnit>();
        foreach (MapData.MapUnit mu in Stage.currentStage.mapData.listData)
        {
            if (mu.fogState != 0)
            {
                listShown.Add(mu);
            }
        }

        foreach (MapData.MapUnit mu in listShown)
        {
            if (mu.monster != null)
            {
                mu.gameObject.GetComponent<FloorBlock>().showMask = true;
            }
        }
    }

    /// <summary>
    /// Clears the mask on every tile of the current floor.
    /// </summary>
    public void ClearMask()
    {
        foreach (MapData.MapUnit mu in Stage.currentStage.mapData.listData)
        {
            mu.gameObject.GetComponent<FloorBlock>().showMask = false;
        }
    }

    /// <summary>
    /// Spawns floating text for the team or for a monster. Team text starts at the canvas point (0,
    /// -573). Monster text starts at the screen position of its tile, only when the monster is on a
    /// revealed cell; otherwise no text is shown.
    /// </summary>
    public void FlyText(BattleObject bo, string text, Color color, bool crt = false)
    {
        Vector3 vStart = Vector3.zero;

        if (Team.main == bo)
        {
            vStart = GameObject.Find("Canvas").transform.TransformPoint(new Vector3(0, -573, 0));
        }
        else
        {
            bool find = false;
            foreach (MapData.MapUnit mu in Stage.currentStage.mapData.listData)
            {
                if (mu.fogState != 0)
                {
                    if (mu.monster != null)
                    {
                        if (mu.monster == bo)
                        {
                            vStart = Camera.main.WorldToScreenPoint(mu.gameObject.transform.position);
                            find = true;
                            break;
                        }
                    }
                }
            }

            if (!find)
            {
                return;
            }
        }

        // The nth text for the same object within one frame is delayed by n times 0.15 seconds, so
        // the third is delayed 0.3 seconds.
        int n = 0;
        if (dictFlyText.ContainsKey(bo))
        {
            n = dictFlyText[bo];
        }

        StartCoroutine(DoFlyText(vStart, text, color, crt, n * 0.15f));
        dictFlyText[bo] = n + 1;
    }

    /// <summary>
    /// After the delay, creates the fly-text prefab under the Canvas and sets its text, start
    /// point, critical flag and colour.
    /// </summary>
    IEnumerator DoFlyText(Vector3 pos, string text, Color color, bool crt, float delay)
    {
        yield return new WaitForSeconds(delay);


        GameObject go = GameObject.Instantiate(prefabFlyText, GameObject.Find("Canvas").transform);
        FlyText ft = go.GetComponent<FlyText>();


        ft.text = text;
        ft.startPoint = pos;
        ft.crt = crt;
        ft.color = color;
    }

    /// <summary>
    /// Ends the player's step. Visible monsters tick their words and buffs, then deaths are
    /// resolved. Then EnemyAttack runs if any visible ranged monster or queued ambusher exists;
    /// otherwise PlayerTurn runs directly.
    /// </summary>
    void TurnOver()
    {
        foreach (MapData.MapUnit mu in Stage.currentStage.mapData.listData)
        {
            if (mu.fogState != 0)
            {
                if (mu.monster != null)
                {
                    foreach (string w in mu.monster.GetAllWords())
                    {
                        Buff.Tick(w, mu.monster);
                    }

                    // Goes backwards so RemoveAt does not skip the next buff. Expired buffs get
                    // Buff.OnRemove before they are removed.
                    for (int i = mu.monster.listBuffs.Count - 1; i >= 0; i--)
                    {
                        mu.monster.listBuffs[i].lastTurns--;
                        if (mu.monster.listBuffs[i].lastTurns <= 0)
                        {
                            Buff.OnRemove(mu.monster.listBuffs[i].wordId, mu.monster);
                            mu.monster.listBuffs.RemoveAt(i);
                        }
                    }
                }
            }
        }

        CheckMonsterDead();

        bool hasRanger = false;
        foreach (MapData.MapUnit mu in Stage.currentStage.mapData.listData)
        {
            if (mu.fogState != 0)
            {
                if (mu.monster != null)
                {
                    if (mu.monster.GetMonsterData().majorType == MajorHelper.MajorType.range)
                    {
                        hasRanger = true;
                    }
                }
            }
        }

        // Queued ambushers alone are enough to start the enemy phase, even when no ranged monster
        // is visible.
        if (listMonsterSneakAttack.Count != 0)
        {
            hasRanger = true;
        }
        if (hasRanger)
        {
            StartCoroutine(EnemyAttack());
        }
        else
        {
            PlayerTurn();
        }
    }

    /// <summary>
    /// Blocks input, lets each visible ranged monster that IsControlable attack the team, then lets
    /// each queued ambusher strike once. After 0.8 seconds it releases input and starts the player
    /// turn.
    /// </summary>
    IEnumerator EnemyAttack()
    {
        ControlManager.Apply();
        foreach (MapData.MapUnit mu in Stage.currentStage.mapData.listData)
        {
            if (mu.fogState != 0)
            {
                if (mu.monster != null)
                {
                    if (mu.monster.GetMonsterData().majorType == MajorHelper.MajorType.range)
                    {
                        if (mu.monster.IsControlable())
                        {
                            Fight.DoFight(mu.monster, Team.main, true);
                        }
                    }
                }
            }
        }


        // Goes from the end so each RemoveAt leaves the earlier entries in place, and the list
        // ends empty.
        for(int i = listMonsterSneakAttack.Count - 1; i >= 0; i--)
        {
            SoundHelper.PlayAudio("touxi");
            Fight.NormalAttack(listMonsterSneakAttack[i], Team.main, true, false);
            listMonsterSneakAttack.RemoveAt(i);
        }

        yield return new WaitForSeconds(0.8f);
        ControlManager.Release();
        PlayerTurn();
        yield return null;
    }

    /// <summary>
    /// Start of the player's turn: fogged ranged monsters whose range reaches the team become
    /// revealed, then watch marks, words, buffs, cooldowns, food and light are updated, and a wipe
    /// leads to GameOver.
    /// </summary>
    void PlayerTurn()
    {
        List<MapData.MapUnit> listInRange = Stage.currentStage.mapData.GetMapUnitInEnemyRange(); // 远程怪物视野所以必须在enemyturn里重算
        foreach (MapData.MapUnit m in Stage.currentStage.mapData.listData)
        {
            if (m.fogState == 0)
            {
                if (m.monster != null)
                {
                    if (m.monster.GetMonsterData().majorType == MajorHelper.MajorType.range)
                    {
                        if (listInRange.IndexOf(m) != -1)
                        {
                            // Revealed ranged monsters go to fogState 1, but ClearFog, with its
                            // first strikes and ambush, runs only on cells with detect.
                            m.fogState = 1;
                            if (m.detect)
                            {
                                ClearFog(m);
                            }
                        }
                    }
                }
            }
        }

        RefreshWatch();

        foreach (string w in Team.main.GetAllWords())
        {
            Buff.Tick(w, Team.main);
        }

        // Team and hero buffs lose one turn each and are removed when they reach 0, without
        // calling Buff.OnRemove.
        for (int i = Team.main.listBuffs.Count - 1; i >= 0; i--)
        {
            Buff buff = Team.main.listBuffs[i];
            buff.lastTurns--;
            if (buff.lastTurns <= 0)
            {
                Team.main.listBuffs.RemoveAt(i);
            }
        }

        foreach (Hero hero in Team.main.listHeros)
        {
            foreach (string w in hero.GetAllWords())
            {
                Buff.Tick(w, hero);
            }

            for (int i = hero.listBuffs.Count - 1; i >= 0; i--)
            {
                Buff buff = hero.listBuffs[i];
                buff.lastTurns--;
                if (buff.lastTurns <= 0)
                {
                    hero.listBuffs.RemoveAt(i);
                }
            }
        }

        // Cooldowns go down by one per turn and stop at 0.
        foreach (Hero hero in Team.main.listHeros)
        {
            foreach (Skill s in hero.listSkills)
            {
                if (s.leftCoolDown > 0)
                {
                    s.leftCoolDown--;
                }
            }
        }

        // Food is paid before light, and the team is checked for death after both, since food
        // below zero does damage.
        this.DecFood();
        this.DecLight();
        if (CheckTeamDead())
        {
            GameOver();
        }
    }

    /// <summary>
    /// Resolves team hp at or below 0 and returns true when the run is lost. The first rescue, with
    /// "正义防卫者" and no "意志衰竭", sets hp to half of max and adds a 500-turn "意志衰竭" buff. The second,
    /// when "濒死" is absent, costs 40% of max sanity and sets hp to 10% of max.
    /// </summary>
    bool CheckTeamDead()
    {
        if (Team.main.hp <= 0)
        {
            if (Team.main.GetTotalWordLevel("意志衰竭") < 1)
            {
                if (Team.main.GetTotalWordLevel("正义防卫者") > 0)
                {
                    Team.main.hp = (int)(Team.main.GetHpMax() * 0.5f);
                    Team.main.AddBuff(new Buff()
                    {
                        wordId = "意志衰竭",
                        lastTurns = 500,
                    });
                }
            }
        }

        // With a max sanity of 100 and a max hp of 200, this rescue takes 40 sanity and leaves 20
        // hp. The 180-turn "濒死" buff and the dialog follow only if sanity is still at least 1.
        if (Team.main.hp <= 0)
        {
            if (Team.main.GetTotalWordLevel("濒死") < 1)
            {
                Team.main.ChangeSan(Team.main.GetSanMax() * -0.4f);
                Team.main.hp = (int)(Team.main.GetHpMax() * 0.1f);

                if (Team.main.san >= 1)
                {
                    TextWarning.main.Show("再...坚持一下", 3);
                    Team.main.AddBuff(new Buff()
                    {
                        wordId = "濒死",
                        lastTurns = 180,
                    });

                    DialogGameover.main.Show(true);
                }
             
            }
        }

        // Lost when sanity is below 1 or hp is below 1, which includes a rescue that truncates to
        // 0 hp.
        return Team.main.san < 1 || Team.main.hp < 1;
    }

    /// <summary>
    /// Cost of stepping onto an empty cell. "探索回血" heals by its level. Each hero with "探索回蓝" has a
    /// 0.1-per-level chance to gain 1 mp. Then sanity drops because of the watching monsters, and
    /// DecSan applies the stage drain.
    /// </summary>
    private void OpenBlock(MapData.MapUnit u)
    {
        SoundHelper.PlayAudio("zoulu");
        int wl = Team.main.GetTotalWordLevel("探索回血");
        if (wl > 0)
        {
            Fight.Heal(null, Team.main, wl, Color.green, false);
        }
        foreach (Hero h in Team.main.listHeros)
        {
            wl = h.GetTotalWordLevel("探索回蓝");
            if (wl > 0)
            {
                if (Util.RandomRate(0.1f * wl))
                {
                    h.ChangeMp(1);
                }
            }
        }
        // Ranged monsters are removed, so only shown melee monsters add to the pressure.
        List<Monster> l = GameHelper.GetAllMonsterShown();
        for (int i = l.Count - 1; i >= 0; i--)
        {
            if (l[i].GetMonsterData().majorType == MajorHelper.MajorType.range)
            {
                l.RemoveAt(i);
            }
        }


        // Base cost is 0.5 sanity per shown melee monster, doubled while no "出口" is revealed, then
        // multiplied by 5 for each boss and by 2 for each elite. Three monsters with no exit seen
        // and one elite give -1.5, then -3, then -6.
        float n = -l.Count * 0.5f;
        bool exitShown = false;
        foreach (MapData.MapUnit mu in Stage.currentStage.mapData.listData)
        {
            if(mu.fogState != 0)
            {
                if (mu.interaction != null)
                {
                    if (mu.interaction.interactionId == "出口")
                    {
                        exitShown = true; 
                        break;
                    }
                }
            }

         
        }
        if (!exitShown)
        {
            n *= 2;
        }

        // exitShown is reused here to mean that a boss or elite is watching; it triggers a
        // one-time alert kept by the "move_alert_with_monster" flag.
        exitShown = false;
        foreach (Monster m in l)
        {
            if (m.isBoss)
            {
                exitShown = true;
                n *= 5;
            }
            if (m.isElite)
            {
                n *= 2;
                exitShown = true;
            }
        }

        if (GameData.GetFlag("move_alert_with_monster") == -1)
        {
            if (exitShown)
            {
                GameData.SetFlag("move_alert_with_monster", 1);
                DialogAlert.main.Show("在有怪物尤其强力怪物注视的情况下探索 队伍会感到很大的压力 务必小心");
            }
        }
        
        Team.main.ChangeSan(n);
        DecSan();

    }

    /// <summary>
    /// Adds loot to the take-back and spawns a loot sprite under the Canvas with the resource, the
    /// count and the source unit.
    /// </summary>
    public void LootRes(string resId, int num, MapData.MapUnit mu)
    {
        SceneTransfer.Loot(resId, num);

        GameObject go = GameObject.Instantiate(prefabLootSprite, GameObject.Find("Canvas").transform);
        LootItemSprite lis = go.GetComponent<LootItemSprite>();
        lis.rid = resId;
        lis.num = num;
        lis.mu = mu;
    }

    /// <summary>
    /// A wipe or a forced retreat. Infinite runs end through DoInfiniteBack instead. Normal runs
    /// halve money and every item count with integer division, so 5 becomes 2 and 1 becomes 0, and
    /// lose 25 extra fame on a stage not yet cleared.
    /// </summary>
    public void GameOver()
    {
        DialogGameover.main.Hide();
        if (isInfiniteStage)
        {
            DoInfiniteBack();
            return;
        }
        SoundHelper.PlayAudio("gameover1");
        //split the money
        SceneTransfer.moneyTakeBack /= 2;
        // Keys are copied first, so the dictionary is not changed while its Keys collection is
        // being walked.
        List<string> listKeys = new List<string>();
        foreach (string key in SceneTransfer.dictItemsTakeBack.Keys)
        {
            listKeys.Add(key);
        }

        foreach (string key in listKeys)
        {
            SceneTransfer.dictItemsTakeBack[key] /= 2;
        }
        DialogGain.main.Show("团灭", SceneTransfer.dictItemsTakeBack, SceneTransfer.moneyTakeBack, this);


        if (SceneTransfer.stageId > GameData.main.stageDone)
        {
            GameHelper.ChangeFame(SceneTransfer.fameChange - 25);
        }
    }

    /// <summary>
    /// Ends a normal run that reached its last floor. A first clear records stageDone and resets
    /// fame to 0. Replays of the latest cleared stage, the one before it or the one two before it
    /// give 15, 8 or 4 "人气" on top of the fame change, and older stages give only the fame change.
    /// </summary>
    void Win()
    {
        this.bWin = true;
        SoundHelper.PlayAudio("gamewin");
        if (SceneTransfer.stageId > GameData.main.stageDone)
        {
            bKaihuangWin = true;

            GameData.main.stageDone = SceneTransfer.stageId;
            GameData.main.fame = 0;
        }
        else if (SceneTransfer.stageId == GameData.main.stageDone)
        {
            GameHelper.ChangeFame(SceneTransfer.fameChange);
            SceneTransfer.Loot("人气", 15);
        }
        else if (SceneTransfer.stageId == GameData.main.stageDone - 1)
        {
            GameHelper.ChangeFame(SceneTransfer.fameChange);
            SceneTransfer.Loot("人气", 8);
        }
        else if (SceneTransfer.stageId == GameData.main.stageDone - 2)
        {
            GameHelper.ChangeFame(SceneTransfer.fameChange);
            SceneTransfer.Loot("人气", 4);
        }
        else
        {
            GameHelper.ChangeFame(SceneTransfer.fameChange);
        }

        DialogGain.main.Show("获胜", SceneTransfer.dictItemsTakeBack, SceneTransfer.moneyTakeBack, this);
    }

    /// <summary>
    /// Asks whether to go home from an infinite run; yes leads to DoInfiniteBack, and infByScroll
    /// decides whether fame changes there.
    /// </summary>
    public void InfiniteStageDone(bool infByScroll = false)
    {
        this.infByScroll = infByScroll;
        DialogConfirm.main.Show("现在回城么", (DialogConfirm.IDialogConfirmYesHandler)this, "infinite_stage_done");
    }

    /// <summary>
    /// Set by InfiniteStageDone; true when the exit came from a town scroll.
    /// </summary>
    bool infByScroll = false;

    /// <summary>
    /// Normal runs retreat and keep the full take-back, with the fame change applied only on
    /// uncleared stages. Infinite runs go to the home confirmation instead.
    /// </summary>
    public void BackTown(int scrollLevel)
    {
        if (isInfiniteStage)
        {
            InfiniteStageDone(true);
            return;
        }
        SoundHelper.PlayAudio("gameover");
        DialogGain.main.Show("撤退", SceneTransfer.dictItemsTakeBack, SceneTransfer.moneyTakeBack, this);
        if (SceneTransfer.stageId > GameData.main.stageDone)
        {
            GameHelper.ChangeFame(SceneTransfer.fameChange);
        }
    }

    /// <summary>
    /// Chooses how to leave. With a town scroll it asks for "back_town". Without one, leaving is
    /// refused while any monster is shown; otherwise infinite runs go to the home confirmation and
    /// normal runs confirm "force_back_town", which ends through GameOver with halved loot.
    /// </summary>
    public void ForceBackTown()
    {
        if (Team.main.HasTownScroll())
        {
            DialogConfirm.main.Show("使用回城卷轴么？", (DialogConfirm.IDialogConfirmYesHandler)this, "back_town");
        }
        else
        {
            if (GameHelper.GetAllMonsterShown().Count > 0)
            {
                TextWarning.main.Show("无法在怪物的监视下直接回城", 1.5f);
            }
            else
            {
                if (isInfiniteStage)
                {
                    InfiniteStageDone(false);
                }
                else
                {
                    DialogConfirm.main.Show("现在回城只能得到一小部分战利 确定么", (DialogConfirm.IDialogConfirmYesHandler)this, "force_back_town");
                }
            }
        }
    }

    /// <summary>
    /// Pays the stage's food cost. Above 75% food the team heals 2% of max hp, above 50% it heals
    /// 1%, and at negative food it takes damage equal to the deficit, truncated: -3.4 food gives 3
    /// damage. From 0 to 50% nothing happens.
    /// </summary>
    public void DecFood()
    {
        Team.main.ChangeFood(-Stage.currentStage.GetStageData().foodCostPerTurn);
        float n = Team.main.food / Team.main.GetFoodMax();
        if (n > 0.75f)
        {
            Fight.Heal(null, Team.main, (int)(Team.main.GetHpMax() * 0.02f), Color.green);
        }
        else if (n > 0.5f)
        {
            Fight.Heal(null, Team.main, (int)(Team.main.GetHpMax() * 0.01f), Color.green);
        }
        else if (n < 0)
        {
            Fight.Damage(null, Team.main, (int)-Team.main.food, Color.red, false, "o");
        }
    }

    /// <summary>
    /// Pays the stage's light cost for the turn; ClearFog and OpenBlock read lower light as a
    /// darkness bonus.
    /// </summary>
    public void DecLight()
    {
        Team.main.ChangeLight(-Stage.currentStage.GetStageData().lightCostPerTurn);
    }

    /// <summary>
    /// Pays the stage's sanity cost, then rolls for a second payment. Each of sanity, light, food
    /// and hp is turned into its share of max. A share of 0.5 or more is used as is, and one below
    /// 0.5 becomes (0.5 - share) / 2, so 0.2 becomes 0.15. The four results are added to give the
    /// chance.
    /// </summary>
    public void DecSan()
    {
        Team.main.ChangeSan(-Stage.currentStage.GetStageData().sanCostPerTurn);
        float sanTerm = Team.main.san / Team.main.GetSanMax();
        if (sanTerm < 0.5f)
        {
            sanTerm = (0.5f - sanTerm) / 2;
        }

        float lightTerm = Team.main.light / Team.main.GetLightMax();
        if (lightTerm < 0.5f)
        {
            lightTerm = (0.5f - lightTerm) / 2;
        }

        float foodTerm = Team.main.food / Team.main.GetFoodMax();
        if (foodTerm < 0.5f)
        {
            foodTerm = (0.5f - foodTerm) / 2;
        }

        float hpTerm = Team.main.hp / Team.main.GetHpMax();
        if (hpTerm < 0.5f)
        {
            hpTerm = (0.5f - hpTerm) / 2;
        }

        if (Util.RandomRate(sanTerm + lightTerm + foodTerm + hpTerm))
        {
            Team.main.ChangeSan(-Stage.currentStage.GetStageData().sanCostPerTurn);
        }
    }

    /// <summary>
    /// Routes confirmation ids: "force_back_town" to GameOver, "back_town" to BackTown, and
    /// "infinite_stage_done" to DoInfiniteBack.
    /// </summary>
    void DialogConfirm.IDialogConfirmYesHandler.OnYes(string callId)
    {
        if (callId == "force_back_town")
        {
            this.GameOver();
        }
        else if (callId == "back_town")
        {
            this.BackTown(1);
        }
        else if (callId == "infinite_stage_done")
        {
            DoInfiniteBack();
        }
    }

    /// <summary>
    /// Ends an infinite run as a win. For each floor from the stored record up to the floor before
    /// the current one, reward crates are added to the take-back. Then the dialog is shown and the
    /// record is raised to floorIndex - 1 if higher.
    /// </summary>
    private void DoInfiniteBack()
    {
        this.bWin = true;
        SoundHelper.PlayAudio("gamewin");
        // The loop reads the old record, so it has to run before stageInfinite is updated below.
        for (int i = GameData.main.stageInfinite; i < this.floorIndex; i++)
        {
            // Multiplier by floor: 1 up to 80, 2 above 80, 3 above 100, 4 above 120.
            int times = 1;
            if (i > 120)
            {
                times = 4;
            }
            else if  (i > 100)
            {
                times = 3;
            }
            else if (i > 80)
            {
                times = 2;
            }
            // Every floor gives "小人气箱"; above 30 it also gives "黑市券", and "中人气箱" on floors
            // divisible by 4.
            Dictionary<string, int> dictLoot = new Dictionary<string, int>()
            {
                {"小人气箱", times},
            };
            if (i > 30)
            {
                dictLoot["黑市券"] = times;
            }
            if (i > 30 && i % 4 == 0)
            {
                dictLoot["中人气箱"] = times;
            }
            // Remainders 1, 2 and 3 of i % 4 add equipment crates, posters and blueprint crates,
            // ranked by floor: below 30, below 60, or higher. Floor 85 with times 2 gives 2
            // "史诗装备宝箱" on top of 2 "小人气箱" and 2 "黑市券".
            if (i % 4 == 1)
            {
                if (i < 30)
                {
                    dictLoot["优秀装备宝箱"] = times;
                }
                else if (i < 60)
                {
                    dictLoot["精良装备宝箱"] = times;
                }
                else
                {
                    dictLoot["史诗装备宝箱"] = times;
                }
            }
            if (i % 4 == 2)
            {
                if (i < 30)
                {
                    dictLoot["小冒险祭海报"] = times;
                }
                else if (i < 60)
                {
                    dictLoot["中冒险祭海报"] = times;

                }
                else
                {
                    dictLoot["大冒险祭海报"] = times;
                }
            }

            if (i % 4 == 3)
            {
                if (i < 30)
                {
                    dictLoot["优秀图纸宝箱"] = times;
                }
                else if (i < 60)
                {
                    dictLoot["精良图纸宝箱"] = times;

                }
                else
                {
                    dictLoot["史诗图纸宝箱"] = times;
                }
            }

            SceneTransfer.dictItemsTakeBack = Util.DictAddInt(SceneTransfer.dictItemsTakeBack, dictLoot);
        }
        string title = "探险完成";
        // The title changes when the last completed floor beats the stored record.
        if (this.floorIndex - 1 > GameData.main.stageInfinite)
        {
            title = "每日签到奖励已提升";
        }
        DialogGain.main.Show(title, SceneTransfer.dictItemsTakeBack, SceneTransfer.moneyTakeBack, this);
        GameData.main.stageInfinite = Mathf.Max(this.floorIndex - 1, GameData.main.stageInfinite);
        if (infByScroll)
        {
            GameHelper.ChangeFame(SceneTransfer.fameChange);
        }
    }

    /// <summary>
    /// Recomputes which cells are watched: every revealed non-ranged monster marks its eight
    /// neighbours, except opened cells (fogState 2) and revealed cells holding a monster.
    /// ClickMapUnit refuses to open watched cells.
    /// </summary>
    public void RefreshWatch()
    {
        // All marks are cleared first, so cells of dead or moved monsters are freed.
        foreach (MapData.MapUnit mu in Stage.currentStage.mapData.listData)
        {
            mu.watch = false;
        }

        foreach (MapData.MapUnit mu in Stage.currentStage.mapData.listData)
        {
            if (mu.fogState != 0 &&
                mu.monster != null &&
                mu.monster.GetMonsterData().majorType != MajorHelper.MajorType.range)
            {
                // The -1 to 1 offsets cover the 3 by 3 block; GetMapUnit returns null past the
                // edges, and those are skipped.
                for (int x = -1; x < 2; x++)
                {
                    for (int y = -1; y < 2; y++)
                    {
                        MapData.MapUnit neighbor = Stage.currentStage.mapData.GetMapUnit(mu.x + x, mu.y + y);
                        if (neighbor != null)
                        {
                            if (neighbor != mu && !neighbor.watch)
                            {
                                // A fogged neighbour is marked even when it hides a monster; a
                                // revealed one is marked only when it has no monster.
                                if (neighbor.fogState == 0 || neighbor.monster == null)
                                {
                                    if (neighbor.fogState != 2)
                                    {

                                        neighbor.watch = true;
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
    }
}
