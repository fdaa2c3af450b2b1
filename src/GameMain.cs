/*
 * Runs the main town screen: Awake loads every data table, then restores the save on the first
 * scene start in the process and saves on later reloads, since the static flag survives scene
 * loads. Update runs the game clock through GameData.Go each frame and sets which buttons and
 * banners are visible. The reward-ad button is driven by advReady and timer, which are reset to -1
 * after each ad so polling starts again. Button handlers open dialogs, and the dialog callbacks
 * (OnYes, OnOK, OnSelect) route back here by call id. GameOption stores the two sound switches as
 * JSON in its own file.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Advertisements;
using System;
using System.Text;

public class GameMain : MonoBehaviour, DialogConfirm.IDialogConfirmYesHandler, DialogSelect.IDialogSelectHandler, DialogAlert.IDialogAlertOK {
	public static GameMain main;

	public GameObject goButtonAdvertisement;
	public GameObject goImageSell;
	public GameObject goTextSell;
	public GameObject goButtonSalary;
	public GameObject goButtonCaidan;
	public GameObject goButtonSuperInit;
	public bool advReady;
	/// <summary>
	/// Static, so it keeps its value when the scene is loaded again; only the first Awake in the
	/// process reads the save.
	/// </summary>
	private static bool firstStart = true; //是第一次运行，用于load数据

	/// <summary>
	/// Seconds left before readiness is polled again; any negative value means poll on the next
	/// frame.
	/// </summary>
	public float timer = -1f; //计时器，用于广告冷却时间

	public void WSTest() {
		SceneManager.LoadScene("WSTest");
	}

	public void Awake() {
		main = this;

		ControlManager.Clear();

		Dialog.Init();

		// Load or Save below runs only after all of these helper tables are loaded.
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
		if (firstStart) {
			firstStart = false;
			Load();
        } else {
			Save();
        }
	}

	void Start() {
	}

	void Update() {
		// The one-time boost button stays visible until SuperInit sets superInit.
		goButtonSuperInit.SetActive(!GameData.main.superInit);
		GameData.Go(Time.deltaTime);

		// 初始化黑市广告
		// Unity广告
		if (!advReady) {
			// While no ad is ready, readiness is checked once, then 20 seconds of frame time must
			// pass before the next check; once ready, polling stops until an ad result resets
			// advReady and timer.
			if (timer < 0) {
				advReady = Advertisement.IsReady("rewardedVideo") || Mintegral.isVideoReadyToPlay("YOUR_MINTEGRAL_UNIT_ID");
				if (advReady) {
					timer = -1;
				} else {
					timer = 20;
					Debug.Log("video is not ready waiting for another 20 secs");
				}
			} else {
				timer -= Time.deltaTime;
			}
		}
		goButtonAdvertisement.SetActive(advReady);
		goButtonCaidan.SetActive(false);
		// The easter-egg button shows only while the flag is -1; OnOK sets it to 1 after the
		// reward, which hides it.
		if (GameData.GetFlag("caidan0") == -1) {
			goButtonCaidan.SetActive(true);
		}
		// The sale banner is shown while speedUpTime is at or after the current game time; for
		// example, speedUpTime 3700 and time 100 show 3600 seconds remaining, with the fraction
		// truncated by the int cast.
		if (GameData.main.speedUpTime < GameData.main.time) {
			goImageSell.SetActive(false);
			goTextSell.SetActive(false);
		} else {
			goImageSell.SetActive(true);
			goTextSell.SetActive(true);
			goTextSell.GetComponent<Text>().text = "冒险祭 " + Util.Time2String((int)(GameData.main.speedUpTime - GameData.main.time));
		}
		goButtonSalary.SetActive(GameHelper.CanGetSalary());
	}

	public void ClickBuilding(string id) {
		// Building clicks are ignored while ControlManager blocks input.
		if (!ControlManager.controlable) return;
		switch (id) {
			case "juyuan":DialogJuyuan.main.Show(true);break;
			case "lvdian":DialogLvdian.main.Show(true);break;
			case "store":DialogShop.main.Show(false);break;
			case "workshop":DialogWorkshop.main.Show(true);break;
			case "mine":DialogMine.main.Show(false);break;
			case "zhiye":
				if (GameHelper.GetMajorsInStore().Count == 0) {
					DialogAlert.main.Show("目前没有可以开放的职业");
                } else {
					DialogMajorStore.main.Show(false);
				}
				break;
			case "blackmarket":DialogBlackMarket.main.Show(false);break;
			default:
				// Any other id must be the exact name of an EquipmentHelper.StoreType member, or
				// Enum.Parse throws.
				DialogFactory.main.Show((EquipmentHelper.StoreType)Enum.Parse(typeof(EquipmentHelper.StoreType), id));
				break;
        }
	}
	public void ClickUI(string id) {
		// Ignored while the team-forming dialog is open; otherwise every dialog is closed first,
		// so an unknown id just closes them.
		if (DialogFormTeam.main.isShow) return;
		Dialog.HideAllDialogs();
		switch (id) {
			case "town":Camera.main.GetComponent<CameraSwitch>().bOut = false;break;
			case "out":Camera.main.GetComponent<CameraSwitch>().bOut = true;break;
			case "quest":DialogQuest.main.Show(false);break;
			case "storage":DialogStorage.main.Show(false);break;
			case "market":DialogMarket.main.Show(false);break;
			case "stage":
				DialogSelectStage.main.Show(false);
				break;
        }
	}

	// 增加雇员金钱，并存档
	public void AddMoney() {
		GameData.main.money += 1000000;
		GameData.main.moneyAdv += 1000;
		GameData.Save();
	}

	/// <summary>
	/// Thin wrappers so scene objects can trigger GameData persistence.
	/// </summary>
	public void Save() {
		GameData.Save();
	}
	public void Load() {
		GameData.Load();
	}

	public void ShowOption() {
        DialogOption.main.Show(true);
	}

	// 象征性问一下是否需要看广告
	public void AskAdvertisement() {
		if (Advertisement.IsReady("rewardedVideo") || Mintegral.isVideoReadyToPlay("YOUR_MINTEGRAL_UNIT_ID")) {
			// The "askadv" call id brings the Yes answer back to OnYes.
			DialogConfirm.main.Show("看一段广告可以领取2黑市券,要看么?", this, "askadv");
		} else {
			DialogAlert.main.Show("广告还没有准备好");
		}
	}
	// 看广告
	public void OnYes(string callId) {
		if (callId == "askadv") {
			// Unity Ads is tried first; Mintegral is used only when Unity has no rewarded video
			// ready.
			if (Advertisement.IsReady("rewardedVideo")) {
				ShowOptions opts = new ShowOptions ();
				opts.resultCallback = HandleShowResult;
				if (Advertisement.IsReady ("rewardedVideo")) {
					Advertisement.Show ("rewardedVideo", opts);
				} else {
					Debug.Log ("UnityAdsFailed");
				}
            } else if (Mintegral.isVideoReadyToPlay ("YOUR_MINTEGRAL_UNIT_ID")) {
				// All seven Mintegral handlers are attached just before showing and removed again
				// in onRewardedVideoClosedEvent.
				MintegralManager.onRewardedVideoLoadSuccessEvent += onRewardedVideoLoadSuccessEvent;
				MintegralManager.onRewardedVideoLoadedEvent += onRewardedVideoLoadedEvent;
				MintegralManager.onRewardedVideoFailedEvent += onRewardedVideoFailedEvent;
				MintegralManager.onRewardedVideoShownFailedEvent += onRewardedVideoShownFailedEvent;
				MintegralManager.onRewardedVideoShownEvent += onRewardedVideoShownEvent;
				MintegralManager.onRewardedVideoClickedEvent += onRewardedVideoClickedEvent;
				MintegralManager.onRewardedVideoClosedEvent += onRewardedVideoClosedEvent;
				Mintegral.showRewardedVideo("YOUR_MINTEGRAL_UNIT_ID","rewardid","userId");
            }
		}
	}
	void onRewardedVideoLoadSuccessEvent(string adUnitId) {

	}

	void onRewardedVideoLoadedEvent(string adUnitId) {
		
	}
	
	void onRewardedVideoFailedEvent(string errorMsg) {
		
	}
	
	void onRewardedVideoShownFailedEvent(string adUnitId) {
		
	}
	
	void onRewardedVideoShownEvent() {
		
	}
	
	void onRewardedVideoClickedEvent(string errorMsg) {
		
	}
	
	/// <summary>
	/// Grants 2 of the ad currency on close without reading rewardData, saves, detaches every
	/// Mintegral handler and resets advReady and timer so Update polls readiness again.
	/// </summary>
	void onRewardedVideoClosedEvent(MintegralManager.MTGRewardData rewardData) {
		Debug.LogError ("callback start");
		DialogGain.main.Show("您获得了",new Dictionary<string, int> () { {"黑市券",2} });
		GameData.main.moneyAdv +=2;
		GameData.Save();
		MintegralManager.onRewardedVideoLoadSuccessEvent -= onRewardedVideoLoadSuccessEvent;
		MintegralManager.onRewardedVideoLoadedEvent -= onRewardedVideoLoadedEvent;
		MintegralManager.onRewardedVideoFailedEvent -= onRewardedVideoFailedEvent;
		MintegralManager.onRewardedVideoShownFailedEvent -= onRewardedVideoShownFailedEvent;
		MintegralManager.onRewardedVideoShownEvent -= onRewardedVideoShownEvent;
		MintegralManager.onRewardedVideoClickedEvent -= onRewardedVideoClickedEvent;
		MintegralManager.onRewardedVideoClosedEvent -= onRewardedVideoClosedEvent;
        advReady = false;
        timer = -1;
		Debug.LogError ("callback end");
	}

	/// <summary>
	/// Only a Finished result grants the reward; skipped or failed results still save and reset the
	/// polling state.
	/// </summary>
	public void HandleShowResult (ShowResult result) {
		if (result == ShowResult.Finished) {
			DialogGain.main.Show("您获得了",new Dictionary<string, int> () { {"黑市券",2} });
			GameData.main.moneyAdv +=2;
		}
		GameData.Save();
        advReady = false;
		timer = -1;
	}

	// 领取每日薪酬
	public void GetSalary() {
		// Checked again here, so a click while the salary is not available does nothing.
		if (GameHelper.CanGetSalary()) {
			GameHelper.RecieveSalary();
			SoundHelper.PlayAudio("gamewin");
			GameData.Save();
        }
	}

	#region 人气相关
	// 展示如何增加人气
	public void ShowRenqiGuide() {
		DialogGuide.main.Show(new List<string>{
			"guide/renqi_guide1",
			"guide/renqi_guide2",
			"guide/renqi_guide3",
			"guide/renqi_guide4",
			"guide/renqi_guide5",
		});
	}
	#endregion

	#region 彩蛋
	public void Caidan0() {
		DialogAlert.main.Show("这是个很明显的彩蛋对不对",this,"caidan0");
	}
	/// <summary>
	/// For the "caidan0" question, index 0, 1 or 2 counts as correct and opens the alert that pays
	/// out in OnOK.
	/// </summary>
	public void OnSelect(int index, string id) {
		if (id == "caidan0") {
			if (index <= 2) {
				DialogAlert.main.Show("回答正确,很期待奖励对吧", this, "caidan0_1");
			}
		}
	}
	public void OnOK(string id) {
		// First OK of the easter egg opens the three-choice question whose answer comes back
		// through OnSelect.
		if (id == "caidan0") {
			DialogSelect.main.Show(new List<string>{"100200300","100200300","100200300"},"哪个是官方qq群啊","caidan0",this);
		}
		if (id == "caidan0_1") {
			// The reward is stored and the flag set before saving, so it can be collected only
			// once.
			GameHelper.StoreRes(new Dictionary<string, int> () { {"黑市券",500},{"中人气箱",6},{"图纸碎片",100} });
			GameData.SetFlag("caidan0", 1);
			GameData.Save();
			DialogGain.main.Show("欢迎加群100200300讨论游戏哦", new Dictionary<string, int> () { {"黑市券",500},{"中人气箱",6},{"图纸碎片",100} });
		}
	}
	public void SuperInit() {
		// Guarded by superInit, so the boost applies at most once per save.
		if (!GameData.main.superInit) {
			GameData.main.superInit = true;
			GameData.main.money = 20000000;
			GameData.main.moneyAdv = 3500;
			foreach (var b in GameData.main.listBuildings) {
				if (b.id == "juyuan") {
					b.level = 10;
					continue;
				}
				if (b.id == "lvdian") {
					b.level = 36;
					continue;
				}
				// Every building other than the two above gets half its max level by integer
				// division, for example max 25 becomes 12.
				b.level = GameHelper.GetBuildingMaxLevel(b.id) / 2;
			}
			GameData.main.stageDone = 38;
			GameData.main.stageInfinite = 35;
			foreach (var e in EquipmentHelper.GetAllEquipmentId()) {
				// Adds only ids not already invented, so no duplicates appear.
				if (GameData.main.listEquipmentInvented.IndexOf(e) == -1) {
					GameData.main.listEquipmentInvented.Add(e);
				}
			}
			GameHelper.StoreRes("图纸碎片", 2000);
			// Production-line levels are set after CheckAll, so they apply to the lines present
			// once it has run.
			GameData.CheckAll();
			foreach (var pl in GameData.main.listProduceLinesArmor) {
				pl.level = 8;
			}
			foreach (var pl in GameData.main.listProduceLinesWeapon) {
				pl.level = 8;
			}
			foreach (var pl in GameData.main.listProduceLinesGrocery) {
				pl.level = 8;
			}
			foreach (var pl in GameData.main.listProduceLinesJewelry) {
				pl.level = 8;
			}
			GameData.Save();
		}
	}
	#endregion
}

[Serializable]
public class GameOption {
	public static GameOption main;

	public bool audio = true;
	public bool music = true;
	/// <summary>
	/// Creates defaults only once; Load then replaces main with the saved values if the file
	/// exists.
	/// </summary>
	public static void Init() {
		if (main == null) {
			main = new GameOption();
			Load();
		}
	}
	public static void Save() {
		string data = JsonUtility.ToJson(main);
		byte[] bs = Encoding.UTF8.GetBytes(data);
		// File.Create overwrites any earlier options file.
		Stream s = File.Create(Application.persistentDataPath + "/gameoption.save");
		s.Write(bs, 0, bs.Length);
		s.Close();
	}
	public static void Load() {
		string path = Application.persistentDataPath + "/gameoption.save";
		if (!File.Exists(path)) {
			return;
		}
		StreamReader s = new StreamReader(path, Encoding.UTF8);
		string line;
		string data = "";
		// Lines are joined without newlines, which is enough for the single-line JSON that Save
		// writes.
		while ((line = s.ReadLine()) != null) {
			data += line;
		}
		s.Close();

		main = JsonUtility.FromJson<GameOption>(data);
	}
}
