/*
 * Shows one hero as a card with stats, major, skills, words and equipment slots, and lets the
 * player swap that hero's equipment against a snapshot taken in SetHero. Update rebuilds the whole
 * card from the Hero object every frame, recreating child objects only when counts differ, and
 * also runs the long-press timer that OnPointerDown starts. While bSelected, tapping an equipment
 * slot opens DialogChangeEquipment. Its Select or UnEquip callback returns the slot's tentative
 * item to storage before taking a new one, and RemoveChangedEquipments rolls every slot back to
 * the snapshot. Card clicks and the refresh action go to cb with the card's sibling index.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using System.Collections.Generic;

public class HeroInfoCtrl : MonoBehaviour, EquipmentSlotCtrl.IEquipmentSlotCtrlHandler, IPointerClickHandler, DialogChangeEquipment.IDialogChangeEquipmentHandler, IPointerDownHandler, IPointerUpHandler, IPointerExitHandler {
	/// <summary>
	/// Receives clicks and refresh requests, identified by this card's sibling index in its parent.
	/// </summary>
	public IHeroInfoCtrlHandler cb;
	public GameObject goButtons;
	public GameObject goTextAtkp;
	public GameObject goTextAtkm;
	public GameObject goTextMp;
	public GameObject goTextDefp;
	public GameObject goTextDefm;
	public GameObject goTextHp;
	public GameObject goImageMajor;
	public GameObject goImageMajorBg;
	public GameObject goTextMajorName;
	public GameObject goTextLevel;
	public GameObject goHeroName;
	public GameObject goEquipContainer;
	public GameObject prefabEquipSlot;
	public GameObject goSkillContailer;
	public GameObject prefabSkillCtrl;
	public GameObject goWordContainer;
	public GameObject prefabWordCtrl;
	public GameObject goButtonRefresh;
	public GameObject goButtonDetail;
	public GameObject goMarkBuff;
	public GameObject goMarkDebuff;
	public Color colorDefault;
	public Color colorHighlight;
	/// <summary>
	/// Enables equipment editing in the slot click handler and switches the card background to
	/// colorHighlight.
	/// </summary>
	public bool bSelected;
	public GameObject goMajorType;
	public Sprite spriteTank;
	public Sprite spriteRange;
	public Sprite spriteMelee;
	public Sprite spriteHealer;
	public Hero hero;
	public bool bShowRefresh = true;
	/// <summary>
	/// When true, the skill and word containers stay hidden; SetHero sets it to false.
	/// </summary>
	public bool hideDetail = true;

	/// <summary>
	/// Slot whose change dialog is open; Select and UnEquip act on this index.
	/// </summary>
	int slotIndexSelect;
	bool isPointerDown;
	bool longPressTriggered;
	float timePressStarted;
	Vector3 vStart;
	/// <summary>
	/// Copy of hero.listEquipments made in SetHero; a slot whose current item differs from it holds
	/// an item taken out of storage during this session.
	/// </summary>
	List<string> listOldEquips = new List<string> ();
	/// <summary>
	/// Number of remaining frames in which Update restarts the layout coroutine; SetHero resets it
	/// to 3.
	/// </summary>
	int refCnt = 3;

	/// <summary>
	/// Any slot whose item differs from the snapshot has that item stored back (count 1), and the
	/// snapshot item is restored. For example, with snapshot ["a","x"] and current ["b","x"], "b"
	/// goes to storage and the list becomes ["a","x"]. hero.listEquipments must be at least as long
	/// as the snapshot.
	/// </summary>
	public void RemoveChangedEquipments()
	{
		for (int i = 0; i < this.listOldEquips.Count; i++) {
			if (this.hero.listEquipments [i] != this.listOldEquips [i]) {
				GameHelper.StoreEquipment (this.hero.listEquipments [i], 1);
				this.hero.listEquipments [i] = this.listOldEquips [i];
			}
		}
	}

	void EquipmentSlotCtrl.IEquipmentSlotCtrlHandler.OnClick(int index)
	{
		if (!this.bSelected) {
			return;
		}
		// Candidates are the stored items that fit this slot's type in the hero's major.
		List<string> ls = GameHelper.GetAllEquipmentIdInStorageBySlot (this.hero.GetMajorData ().listEquipmentSlots [index]);
		// The snapshot item and the current item are removed so neither appears twice. The
		// snapshot item is then put first if it has been swapped out: it is not in storage, and
		// choosing it makes Select simply undo the swap without taking anything.
		ls.Remove (this.listOldEquips [index]);
		ls.Remove (this.hero.listEquipments [index]);
		if (this.listOldEquips [index] != "" && this.listOldEquips [index] != this.hero.listEquipments [index]) {
			ls.Insert (0, this.listOldEquips [index]);
		}
		// Only items with levelNeed between hero.level-15 and hero.level survive. At level 20 that
		// is 5..20. The re-inserted snapshot item is filtered too.
		for (int i = ls.Count - 1; i >= 0; i--) {
			if (EquipmentHelper.GetEquipmentData (ls [i]).levelNeed > this.hero.level || EquipmentHelper.GetEquipmentData (ls [i]).levelNeed < this.hero.level - 15) {
				ls.RemoveAt (i);
			}
		}
		DialogChangeEquipment.main.Show (ls, this.hero.listEquipments [index], this);
		this.slotIndexSelect = index;
	}

	/// <summary>
	/// The tentative swap for this slot is undone first, so at most one storage item is held out
	/// per slot. Then eid is taken unless it is empty or equals the restored item. Example:
	/// snapshot "a", current "b", choose "c": "b" is stored, "a" is restored, "c" is equipped and
	/// taken.
	/// </summary>
	void DialogChangeEquipment.IDialogChangeEquipmentHandler.Select(string eid)
	{
		if (this.hero.listEquipments [this.slotIndexSelect] != this.listOldEquips [this.slotIndexSelect]) {
			GameHelper.StoreEquipment (this.hero.listEquipments [this.slotIndexSelect], 1);
			this.hero.listEquipments [this.slotIndexSelect] = this.listOldEquips [this.slotIndexSelect];
		}
		if (eid != "" && eid != this.hero.listEquipments [this.slotIndexSelect]) {
			this.hero.listEquipments [this.slotIndexSelect] = eid;
			GameHelper.TakeEquipment (eid, 1);
		}
		StartCoroutine (GameHelper.UpdateLayout (GetComponent<RectTransform> ()));
		DialogFormTeam.main.refreshCnt = 4;
	}

	/// <summary>
	/// Only reverts the slot to its snapshot item, so unequipping gives back what the hero wore at
	/// SetHero rather than an empty slot.
	/// </summary>
	void DialogChangeEquipment.IDialogChangeEquipmentHandler.UnEquip()
	{
		if (this.hero.listEquipments [this.slotIndexSelect] != this.listOldEquips [this.slotIndexSelect]) {
			GameHelper.StoreEquipment (this.hero.listEquipments [this.slotIndexSelect], 1);
			this.hero.listEquipments [this.slotIndexSelect] = this.listOldEquips [this.slotIndexSelect];
		}
		StartCoroutine (GameHelper.UpdateLayout (GetComponent<RectTransform> ()));
		DialogFormTeam.main.refreshCnt = 4;
	}

	/// <summary>
	/// In MainScene with the team dialog open, every card's button panel is hidden first, so only
	/// this card's panel ends up visible.
	/// </summary>
	void OnHold()
	{
		if (SceneManager.GetActiveScene ().name == "MainScene" && DialogFormTeam.main != null) {
			for (int i = 0; i < DialogFormTeam.main.goContainer.transform.childCount; i++) {
				HeroInfoCtrl ctrl = DialogFormTeam.main.goContainer.transform.GetChild (i).GetComponent<HeroInfoCtrl> ();
				if (ctrl != null) {
					ctrl.goButtons.SetActive (false);
				}
			}
		}
		this.goButtons.SetActive (true);
		SoundHelper.PlayAudio ("shubiaodianji");
	}

	void IPointerExitHandler.OnPointerExit (PointerEventData eventData)
	{
	}

	/// <summary>
	/// Starts a possible long press: hides buttons, records position and time, and clears the
	/// trigger flag that OnPointerClick checks.
	/// </summary>
	void IPointerDownHandler.OnPointerDown (PointerEventData eventData)
	{
		this.goButtons.SetActive (false);
		this.vStart = eventData.position;
		this.timePressStarted = Time.time;
		this.isPointerDown = true;
		this.longPressTriggered = false;
	}

	void IPointerUpHandler.OnPointerUp (PointerEventData eventData)
	{
		this.isPointerDown = false;
	}

	void IPointerClickHandler.OnPointerClick (PointerEventData eventData)
	{
		SoundHelper.PlayAudio ("shubiaodianji");
		// A click that ends a long press is swallowed, so holding does not also select the card.
		if (this.longPressTriggered) {
			return;
		}
		if (this.cb != null) {
			this.cb.OnClick (transform.GetSiblingIndex ());
		}
	}

	public void Refresh()
	{
		this.goButtons.SetActive (false);
		if (this.cb != null) {
			this.cb.OnRefresh (transform.GetSiblingIndex ());
		}
	}

	/// <summary>
	/// The equipment list is copied element by element, so later slot changes leave the snapshot
	/// intact. A null hero leaves the snapshot empty.
	/// </summary>
	public void SetHero(Hero hero)
	{
		this.refCnt = 3;
		this.hideDetail = false;
		this.hero = hero;
		this.listOldEquips.Clear ();
		if (hero != null) {
			foreach (string eid in hero.listEquipments) {
				this.listOldEquips.Add (eid);
			}
		}
	}

	public void ToggleDetail()
	{
		this.hideDetail = !this.hideDetail;
		this.goButtons.SetActive (false);
		DialogFormTeam.main.refreshCnt = 4;
	}

	/// <summary>
	/// Running Update once here fills the card before its first rendered frame.
	/// </summary>
	void Start() {
		Update ();
	}

	void Update() {
		if (this.refCnt > 0) {
			StartCoroutine (GameHelper.UpdateLayout (GetComponent<RectTransform> ()));
			this.refCnt--;
		}
		bool hasTouch = false;
		Vector3 touchPos = Vector3.zero;
		// Long press is tracked only with exactly one touch; with a mouse or no touch, hasTouch
		// stays false and OnHold never fires.
		if (Input.touchCount == 1) {
			hasTouch = true;
			touchPos = Input.GetTouch (0).position;
		}
		// Each press fires OnHold at most once: staying within 10 units of the start for over 1
		// second triggers it.
		if (this.isPointerDown && !this.longPressTriggered && hasTouch) {
			// Moving more than 10 units cancels the press.
			if ((touchPos - this.vStart).magnitude > 10f) {
				this.isPointerDown = false;
			} else if (Time.time - this.timePressStarted > 1f) {
				this.longPressTriggered = true;
				OnHold ();
			}
		}
		this.goButtonRefresh.SetActive (this.bShowRefresh);
		// A missing hero or one without a major shows a blank card with zeroed stats, and no
		// equipment slots.
		if (this.hero == null || this.hero.majorId == "") {
			GetComponent<Image> ().color = this.colorDefault;
			this.goTextAtkp.GetComponent<Text> ().text = "0";
			this.goTextAtkm.GetComponent<Text> ().text = "0";
			this.goTextMp.GetComponent<Text> ().text = "0";
			this.goTextDefp.GetComponent<Text> ().text = "0";
			this.goTextDefm.GetComponent<Text> ().text = "0";
			this.goTextHp.GetComponent<Text> ().text = "0";
			this.goImageMajor.GetComponent<Image> ().sprite = null;
			this.goImageMajorBg.GetComponent<Image> ().sprite = null;
			this.goTextMajorName.SetActive (false);
			this.goTextLevel.GetComponent<Text> ().text = "";
			this.goHeroName.GetComponent<Text> ().text = "";
			Util.ClearTransformChildren (this.goEquipContainer);
			this.goSkillContailer.SetActive (false);
			this.goWordContainer.SetActive (false);
			this.goButtonDetail.SetActive (false);
			this.goMajorType.SetActive (false);
			return;
		}
		GetComponent<Image> ().color = this.bSelected ? this.colorHighlight : this.colorDefault;
		this.goTextAtkp.GetComponent<Text> ().text = this.hero.GetAtkp ().ToString ();
		this.goTextAtkm.GetComponent<Text> ().text = this.hero.GetAtkm ().ToString ();
		this.goTextMp.GetComponent<Text> ().text = this.hero.GetMpMax ().ToString ();
		this.goTextDefp.GetComponent<Text> ().text = this.hero.GetDefp ().ToString ();
		this.goTextDefm.GetComponent<Text> ().text = this.hero.GetDefm ().ToString ();
		this.goTextHp.GetComponent<Text> ().text = this.hero.GetHpMax ().ToString ();
		this.goImageMajor.GetComponent<Image> ().sprite = SpriteHelper.GetSprite (this.hero.GetMajorData ().spriteId);
		this.goImageMajorBg.GetComponent<Image> ().sprite = HeroBg.main.GetHeroBgByLevel (this.hero.GetMajorData ().level);
		this.goTextMajorName.SetActive (true);
		this.goTextMajorName.GetComponent<Text> ().text = this.hero.GetMajorData ().name;
		this.goTextLevel.GetComponent<Text> ().text = "Lv." + this.hero.level.ToString ();
		this.goHeroName.GetComponent<Text> ().text = this.hero.name;
		this.goButtonDetail.SetActive (true);
		this.goMajorType.SetActive (true);
		// Checks run in sequence, so if several types match, the last one wins (healer over range
		// over melee over tank).
		if (this.hero.Is (MajorHelper.MajorType.tank)) {
			this.goMajorType.GetComponent<Image> ().sprite = this.spriteTank;
		}
		if (this.hero.Is (MajorHelper.MajorType.melee)) {
			this.goMajorType.GetComponent<Image> ().sprite = this.spriteMelee;
		}
		if (this.hero.Is (MajorHelper.MajorType.range)) {
			this.goMajorType.GetComponent<Image> ().sprite = this.spriteRange;
		}
		if (this.hero.Is (MajorHelper.MajorType.healer)) {
			this.goMajorType.GetComponent<Image> ().sprite = this.spriteHealer;
		}

		List<string> skills = this.hero.GetAllSkills ();
		this.goSkillContailer.SetActive (skills.Count > 0 && !this.hideDetail);
		// Skill children are rebuilt only when the count changes; their skill ids are reassigned
		// every frame.
		if (this.goSkillContailer.transform.childCount != skills.Count) {
			Util.ClearTransformChildren (this.goSkillContailer);
			while (this.goSkillContailer.transform.childCount != skills.Count) {
				Instantiate (this.prefabSkillCtrl, this.goSkillContailer.transform);
			}
		}
		for (int i = 0; i < skills.Count; i++) {
			this.goSkillContailer.transform.GetChild (i).GetComponent<SkillCtrl> ().skillId = skills [i];
		}

		List<string> words = this.hero.GetWordsWithoutBuff ();
		List<Buff> buffs = this.hero.GetBuffWords ();
		this.goWordContainer.SetActive (words.Count + buffs.Count > 0 && !this.hideDetail);
		// Word children are laid out with plain words first and buffs after, in the same order the
		// two fill loops below use. Reused children get their buff flag rewritten there as well.
		if (this.goWordContainer.transform.childCount != words.Count + buffs.Count) {
			Util.ClearTransformChildren (this.goWordContainer);
			for (int i = 0; i < words.Count; i++) {
				Instantiate (this.prefabWordCtrl, this.goWordContainer.transform);
			}
			for (int i = 0; i < buffs.Count; i++) {
				Instantiate (this.prefabWordCtrl, this.goWordContainer.transform).GetComponent<WordCtrl> ().isBuffOrDebuff = true;
			}
		}
		int childIndex = 0;
		for (int i = 0; i < words.Count; i++) {
			WordCtrl wc = this.goWordContainer.transform.GetChild (childIndex).GetComponent<WordCtrl> ();
			wc.word = words [i];
			wc.isBuffOrDebuff = false;
			childIndex++;
		}
		for (int i = 0; i < buffs.Count; i++) {
			WordCtrl wc = this.goWordContainer.transform.GetChild (childIndex).GetComponent<WordCtrl> ();
			wc.word = buffs [i].wordId;
			wc.isBuffOrDebuff = true;
			wc.turns = buffs [i].lastTurns;
			childIndex++;
		}

		// Slot count comes from the major. Slots beyond the hero's equipment list show an empty
		// id.
		List<string> slots = this.hero.GetMajorData ().listEquipmentSlots;
		if (this.goEquipContainer.transform.childCount != slots.Count) {
			Util.ClearTransformChildren (this.goEquipContainer);
			while (this.goEquipContainer.transform.childCount != slots.Count) {
				Instantiate (this.prefabEquipSlot, this.goEquipContainer.transform);
			}
		}
		for (int i = 0; i < slots.Count; i++) {
			EquipmentSlotCtrl slot = this.goEquipContainer.transform.GetChild (i).GetComponent<EquipmentSlotCtrl> ();
			slot.equipType = slots [i];
			if (i < this.hero.listEquipments.Count) {
				slot.equipId = this.hero.listEquipments [i];
			} else {
				slot.equipId = "";
			}
			// Routes each slot's clicks to the slot handler above.
			slot.cb = this;
		}

		bool hasBuff = false;
		bool hasDebuff = false;
		// "buff" or "hot" colors light the buff mark; "debuff" or "dot" colors light the debuff
		// mark.
		foreach (string wordId in this.hero.listAdditionWords) {
			WordHelper.WordData wd = WordHelper.GetWordData (wordId);
			if (wd.strColor == "buff" || wd.strColor == "hot") {
				hasBuff = true;
			} else if (wd.strColor == "debuff" || wd.strColor == "dot") {
				hasDebuff = true;
			}
		}
		this.goMarkBuff.SetActive (hasBuff);
		this.goMarkDebuff.SetActive (hasDebuff);
	}

	public interface IHeroInfoCtrlHandler
	{
		void OnClick(int index);
		void OnRefresh(int index);
	}
}
