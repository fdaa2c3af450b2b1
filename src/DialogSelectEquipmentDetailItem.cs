/*
 * Draws one equipment row from eid. Update runs every frame but calls Refresh only when eid
 * differs from the last id drawn; otherwise it updates just the quest mark, stock count and
 * divider lines. Refresh fills two sets of icon, rarity, name and level widgets (the plain ones
 * and the 0-suffixed ones), plus stats, price, description, extra words, skills and the invent and
 * produce cost panels. The owning dialog sets eid and the show flags right after creating the row.
 * A click sends eid to cb, and ShowDetail expands a compact row in place.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class DialogSelectEquipmentDetailItem : MonoBehaviour, IPointerClickHandler
{
    public GameObject goImage;
    public GameObject goImageRare;

    public GameObject goQuestMark;

    public GameObject goImage0;
    public GameObject goImageRare0;

    public GameObject goQuestMark0;


    public GameObject goTextName;
    public GameObject goTextLevel;

    public GameObject goTextName0;
    public GameObject goTextLevel0;

    public GameObject goTextAtkp;
    public GameObject goTextAtkm;
    public GameObject goTextMp;

    public GameObject goTextDefp;
    public GameObject goTextDefm;
    public GameObject goTextHp;

    public GameObject goTextType;
    public GameObject goTextDetailType;

    public GameObject goTextPrice;
    public GameObject goTextDesc;

    public GameObject goWordContainer;
    public GameObject goSkillContainer;

    public GameObject prefabWord;
    public GameObject prefabSkill;
    public GameObject prefabItemCtrl;

    public GameObject goInvent;
    public GameObject goInventCost;
    public GameObject goInventTime;
    public GameObject goInventResContainer;
    /// <summary>
    /// Background given to each invent resource entry. colorProduceResItem does the same for
    /// produce entries.
    /// </summary>
    public Color colorInventResItem;

    public GameObject goProduce;
    public GameObject goProduceTime;
    public GameObject goProduceResContainer;
    public GameObject goTextExp;

    public GameObject goBuildingLevel;
    public Color colorBuildingLevelEnable;
    public Color colorBuildingLevelDisable;

    public Color colorProduceResItem;

    /// <summary>
    /// Both arrays are indexed by rare - 1, so they need one entry per rarity level starting at
    /// rarity 1. An empty eid uses the sprite at index 0.
    /// </summary>
    public Sprite[] spriteRares;
    public Color[] colorRares;

    /// <summary>
    /// The cost text takes colorInvertCostNotEnough when the invent cost is at least the player's
    /// money, so a cost exactly equal to the money also shows as not enough.
    /// </summary>
    public Color colorInvertCostEnough = Color.white;
    public Color colorInvertCostNotEnough = Color.red;

    public string eid;
    /// <summary>
    /// Last eid drawn. Update compares eid against it so it redraws only when eid changes.
    /// </summary>
    string preid = "";

    public bool showInventInfo = false;
    public bool showProduceInfo = false;
    public bool showQuestMark = false;
    /// <summary>
    /// Frames left in which Update rebuilds this row's layout. It is reset to 3 whenever eid
    /// changes.
    /// </summary>
    int refreshCnt = 3;

    /// <summary>
    /// Left null for rows that should not respond to clicks. The selection dialog sets it on each
    /// full row it creates.
    /// </summary>
    public IDialogSelectEquipmentDetailItemHandler cb;

    public GameObject goTextLeft;
    public GameObject goTextLeft0;
    /// <summary>
    /// When true, the stock count from GameHelper.GetEquipmentNum is shown and refreshed every
    /// frame.
    /// </summary>
    public bool showLeft;

    /// <summary>
    /// False gives the compact form: Refresh hides the description, words and skills, and Update
    /// shows goLine0 instead of goLine1. It defaults to true, but the selection dialog sets it to
    /// false.
    /// </summary>
    public bool bShowDetail = true;

    public GameObject goLine0;
    public GameObject goLine1;

    void Start()
    {
        Update();
    }

    void Update()
    {
        // Layout is rebuilt once per frame while the counter lasts.
        if (refreshCnt > 0)
        {
            StartCoroutine(GameHelper.UpdateLayout(this.gameObject.GetComponent<RectTransform>()));
            refreshCnt--;
        }

        // With no eid, every widget is reset to blanks, zeros, Lv.0 and the first rarity sprite.
        // preid is set as well, so a later non-empty eid counts as a change and triggers Refresh.
        if (string.IsNullOrEmpty(eid))
        {
            preid = eid;
            goSkillContainer.SetActive(false);
            goWordContainer.SetActive(false);
            goInvent.SetActive(false);
            goProduce.SetActive(false);

            goImage.SetActive(false);
            goImage.GetComponent<Image>().sprite = null;
            goImageRare.GetComponent<Image>().sprite = spriteRares[0];

            goImage0.SetActive(false);
            goImage0.GetComponent<Image>().sprite = null;
            goImageRare0.GetComponent<Image>().sprite = spriteRares[0];

            goTextName.GetComponent<Text>().text = "";
            goTextName0.GetComponent<Text>().text = "";
            goTextLevel.GetComponent<Text>().text = "Lv.0";
            goTextLevel0.GetComponent<Text>().text = "Lv.0";

            goTextAtkp.GetComponent<Text>().text = (0).ToString();
            goTextAtkm.GetComponent<Text>().text = (0).ToString();
            goTextMp.GetComponent<Text>().text = (0).ToString();

            goTextDefp.GetComponent<Text>().text = (0).ToString();
            goTextDefm.GetComponent<Text>().text = (0).ToString();
            goTextHp.GetComponent<Text>().text = (0).ToString();

            goTextType.GetComponent<Text>().text = "";
            goTextDetailType.GetComponent<Text>().text = "";

            goTextPrice.GetComponent<Text>().text = "0";
            goTextDesc.GetComponent<Text>().text = "";
        }
        else
        {
            goQuestMark.SetActive(showQuestMark);
            goQuestMark0.SetActive(showQuestMark);
            // Refresh runs once per change of eid, not every frame; the stock count below is
            // refreshed every frame.
            if (eid != preid)
            {
                // Resetting the counter gives the redrawn row three more frames of layout
                // rebuilds.
                refreshCnt = 3;

                Refresh();

                preid = eid;
            }

            goTextLeft.SetActive(showLeft);
            // Both stock texts are refreshed every frame, so a changing stock count appears
            // without a full Refresh.
            goTextLeft.GetComponent<Text>().text = Util.FormatNumber(GameHelper.GetEquipmentNum(eid));

            goTextLeft0.SetActive(showLeft);
            goTextLeft0.GetComponent<Text>().text = Util.FormatNumber(GameHelper.GetEquipmentNum(eid));

            goLine0.SetActive(!bShowDetail);
            goLine1.SetActive(bShowDetail);
        }
    }

    /// <summary>
    /// Switches a compact row to full detail. Refresh shows the description, words and skills
    /// again. Then this row, its parent container and, through refreshCnt, the dialog's container
    /// are laid out again, because the row grows taller. DialogSelectEquipmentDetail.main must
    /// already be set.
    /// </summary>
    public void ShowDetail()
    {
        bShowDetail = true;
        Refresh();
        StartCoroutine(GameHelper.UpdateLayout(this.gameObject.GetComponent<RectTransform>()));
        StartCoroutine(GameHelper.UpdateLayout(transform.parent.GetComponent<RectTransform>()));
        DialogSelectEquipmentDetail.main.refreshCnt = 4;
    }

    /// <summary>
    /// Redraws the whole row from EquipmentHelper data for eid. The empty-eid branch repeats the
    /// reset done in Update. The bShowDetail check at the end runs after either branch.
    /// </summary>
    private void Refresh()
    {
        if (string.IsNullOrEmpty(eid))
        {
            goSkillContainer.SetActive(false);
            goWordContainer.SetActive(false);
            goInvent.SetActive(false);
            goProduce.SetActive(false);

            goImage.SetActive(false);
            goImage.GetComponent<Image>().sprite = null;
            goImageRare.GetComponent<Image>().sprite = spriteRares[0];

            goImage0.SetActive(false);
            goImage0.GetComponent<Image>().sprite = null;
            goImageRare0.GetComponent<Image>().sprite = spriteRares[0];

            goTextName.GetComponent<Text>().text = "";
            goTextName0.GetComponent<Text>().text = "";
            goTextLevel.GetComponent<Text>().text = "Lv.0";
            goTextLevel0.GetComponent<Text>().text = "Lv.0";

            goTextAtkp.GetComponent<Text>().text = (0).ToString();
            goTextAtkm.GetComponent<Text>().text = (0).ToString();
            goTextMp.GetComponent<Text>().text = (0).ToString();

            goTextDefp.GetComponent<Text>().text = (0).ToString();
            goTextDefm.GetComponent<Text>().text = (0).ToString();
            goTextHp.GetComponent<Text>().text = (0).ToString();

            goTextType.GetComponent<Text>().text = "";
            goTextDetailType.GetComponent<Text>().text = "";

            goTextPrice.GetComponent<Text>().text = "0";
            goTextDesc.GetComponent<Text>().text = "";
        }
        else
        {
            // The data is fetched once, and its fields feed every widget below. The icon sprite
            // comes from SpriteHelper by spriteId.
            EquipmentHelper.EquipmentData item = EquipmentHelper.GetEquipmentData(eid);
            goImage.SetActive(true);
            goImage.GetComponent<Image>().sprite = SpriteHelper.GetSprite(item.spriteId);
            // rare selects the sprite and the name color at index rare - 1, so rarity 1 uses the
            // first entry. A rare of 0, or one above the array length, is out of range.
            goImageRare.GetComponent<Image>().sprite = spriteRares[item.rare - 1];

            goImage0.SetActive(true);
            goImage0.GetComponent<Image>().sprite = SpriteHelper.GetSprite(item.spriteId);
            goImageRare0.GetComponent<Image>().sprite = spriteRares[item.rare - 1];

            goTextName.GetComponent<Text>().text = item.name;
            goTextName.GetComponent<Text>().color = colorRares[item.rare - 1];

            goTextName0.GetComponent<Text>().text = item.name;
            goTextName0.GetComponent<Text>().color = colorRares[item.rare - 1];

            goTextLevel.GetComponent<Text>().text = "Lv." + item.levelNeed;
            goTextLevel0.GetComponent<Text>().text = "Lv." + item.levelNeed;

            goTextAtkp.GetComponent<Text>().text = item.atkp.ToString();
            goTextAtkm.GetComponent<Text>().text = item.atkm.ToString();
            goTextMp.GetComponent<Text>().text = item.mp.ToString();

            goTextDefp.GetComponent<Text>().text = item.defp.ToString();
            goTextDefm.GetComponent<Text>().text = item.defm.ToString();
            goTextHp.GetComponent<Text>().text = item.hp.ToString();

            goTextType.GetComponent<Text>().text = EquipmentHelper.GetStoreTypeName(item.storeType);
            goTextDetailType.GetComponent<Text>().text = item.equipmentType;

            goTextPrice.GetComponent<Text>().text = Util.FormatNumber(item.price);
            goTextDesc.GetComponent<Text>().text = item.desc;
            goTextDesc.SetActive(true);

            // The container is shown, cleared, and hidden again when the list is empty. Word
            // objects are created from listAdditionWords when the container's child count differs
            // from the list length.
            goWordContainer.SetActive(true);
            Util.ClearTransformChildren(goWordContainer);
            if (item.listAdditionWords.Count == 0)
            {
                goWordContainer.SetActive(false);
            }
            if (goWordContainer.transform.childCount != item.listAdditionWords.Count)
            {
                Util.ClearTransformChildren(goWordContainer.transform);
                foreach (string word in item.listAdditionWords)
                {
                    GameObject go = Instantiate(prefabWord, goWordContainer.transform);
                    go.GetComponent<WordCtrl>().word = word;
                }
            }

            // Skills follow the same steps as words, using listAdditionSkills and SkillCtrl.
            goSkillContainer.SetActive(true);
            Util.ClearTransformChildren(goSkillContainer);
            if (item.listAdditionSkills.Count == 0)
            {
                goSkillContainer.SetActive(false);
            }
            if (goSkillContainer.transform.childCount != item.listAdditionSkills.Count)
            {
                Util.ClearTransformChildren(goSkillContainer.transform);
                foreach (string id in item.listAdditionSkills)
                {
                    GameObject go = Instantiate(prefabSkill, goSkillContainer.transform);
                    go.GetComponent<SkillCtrl>().skillId = id;
                }
            }

            // The invent panel is filled even when showInventInfo keeps it hidden.
            goInvent.SetActive(showInventInfo);
            goInventCost.GetComponent<Text>().text = Util.FormatNumber(GameHelper.GetInventCost(eid));
            // Example: a cost of 500 with 500 money shows the not-enough color, while 499 shows
            // the enough color.
            if (GameHelper.GetInventCost(eid) >= GameData.main.money)
            {
                goInventCost.GetComponent<Text>().color = colorInvertCostNotEnough;
            }
            else
            {
                goInventCost.GetComponent<Text>().color = colorInvertCostEnough;
            }
            goInventTime.GetComponent<Text>().text = Util.Time2String(GameHelper.GetInventTime(eid));
            // Resource entries are laid out in a fixed order. The seven named keys below come
            // first, each shown whenever present, even with a count of 0. Every other key with a
            // count above 0 follows in the dictionary's enumeration order.
            Dictionary<string, int> invertNeeds = GameHelper.GetInventRes(eid);
            Util.ClearTransformChildren(goInventResContainer.transform);
            if (goInventResContainer.transform.childCount != invertNeeds.Keys.Count)
            {
                if (invertNeeds.ContainsKey("灵感"))
                {
                    ItemResCtrl ctrl = Instantiate(prefabItemCtrl, goInventResContainer.transform).GetComponent<ItemResCtrl>();
                    ctrl.rid = "灵感";
                    ctrl.num = invertNeeds["灵感"];
                    ctrl.colorBg = colorInventResItem;
                }
                if (invertNeeds.ContainsKey("金属"))
                {
                    ItemResCtrl ctrl = Instantiate(prefabItemCtrl, goInventResContainer.transform).GetComponent<ItemResCtrl>();
                    ctrl.rid = "金属";
                    ctrl.num = invertNeeds["金属"];
                    ctrl.colorBg = colorInventResItem;
                }
                if (invertNeeds.ContainsKey("木材"))
                {
                    ItemResCtrl ctrl = Instantiate(prefabItemCtrl, goInventResContainer.transform).GetComponent<ItemResCtrl>();
                    ctrl.rid = "木材";
                    ctrl.num = invertNeeds["木材"];
                    ctrl.colorBg = colorInventResItem;
                }
                if (invertNeeds.ContainsKey("布料"))
                {
                    ItemResCtrl ctrl = Instantiate(prefabItemCtrl, goInventResContainer.transform).GetComponent<ItemResCtrl>();
                    ctrl.rid = "布料";
                    ctrl.num = invertNeeds["布料"];
                    ctrl.colorBg = colorInventResItem;
                }
                if (invertNeeds.ContainsKey("皮革"))
                {
                    ItemResCtrl ctrl = Instantiate(prefabItemCtrl, goInventResContainer.transform).GetComponent<ItemResCtrl>();
                    ctrl.rid = "皮革";
                    ctrl.num = invertNeeds["皮革"];
                    ctrl.colorBg = colorInventResItem;
                }
                if (invertNeeds.ContainsKey("药材"))
                {
                    ItemResCtrl ctrl = Instantiate(prefabItemCtrl, goInventResContainer.transform).GetComponent<ItemResCtrl>();
                    ctrl.rid = "药材";
                    ctrl.num = invertNeeds["药材"];
                    ctrl.colorBg = colorInventResItem;
                }
                if (invertNeeds.ContainsKey("食物"))
                {
                    ItemResCtrl ctrl = Instantiate(prefabItemCtrl, goInventResContainer.transform).GetComponent<ItemResCtrl>();
                    ctrl.rid = "食物";
                    ctrl.num = invertNeeds["食物"];
                    ctrl.colorBg = colorInventResItem;
                }
                // Picks up the remaining keys. The seven keys handled above are skipped, so none
                // of them appears twice.
                foreach (string key in invertNeeds.Keys)
                {
                    if (invertNeeds[key] <= 0)
                        continue;
                    if (key == "灵感")
                        continue;
                    if (key == "金属")
                        continue;
                    if (key == "木材")
                        continue;
                    if (key == "布料")
                        continue;
                    if (key == "皮革")
                        continue;
                    if (key == "药材")
                        continue;
                    if (key == "食物")
                        continue;

                    ItemResCtrl ctrl = Instantiate(prefabItemCtrl, goInventResContainer.transform).GetComponent<ItemResCtrl>();
                    ctrl.rid = key;
                    ctrl.num = invertNeeds[key];
                    ctrl.colorBg = colorInventResItem;
                }
            }

            // The produce panel uses GetProduceTime and GetProduceRes for a quantity of 1.
            goProduce.SetActive(showProduceInfo);
            goProduceTime.GetComponent<Text>().text = Util.Time2String(GameHelper.GetProduceTime(eid, 1));
            // The experience value is passed through Util.Round with 2, multiplied by 100 and
            // shown with a % suffix, so it reads as a percentage.
            goTextExp.GetComponent<Text>().text = (Util.Round(GameHelper.GetEquipmentExp(eid), 2) * 100).ToString() + "%";
            goBuildingLevel.GetComponent<Text>().text = GameHelper.GetStoreName(item.storeType) + "Lv." + item.factoryLevel;
            // The building requirement takes the disable color when the equipment's factoryLevel
            // is above the current level of its store type. Equal levels count as met:
            // factoryLevel 3 with a level-2 store is disabled, and with a level-3 store it is
            // enabled.
            if (item.factoryLevel > GameHelper.GetStoreLevel(item.storeType))
            {
                goBuildingLevel.GetComponent<Text>().color = colorBuildingLevelDisable;
            }
            else
            {
                goBuildingLevel.GetComponent<Text>().color = colorBuildingLevelEnable;
            }

            // Produce resources follow the same ordering rules as the invent resources, with
            // colorProduceResItem backgrounds.
            Dictionary<string, int> produceNeeds = GameHelper.GetProduceRes(eid, 1);
            Util.ClearTransformChildren(goProduceResContainer.transform);
            if (goProduceResContainer.transform.childCount != produceNeeds.Keys.Count)
            {
                if (produceNeeds.ContainsKey("灵感"))
                {
                    ItemResCtrl ctrl = Instantiate(prefabItemCtrl, goProduceResContainer.transform).GetComponent<ItemResCtrl>();
                    ctrl.rid = "灵感";
                    ctrl.num = produceNeeds["灵感"];
                    ctrl.colorBg = colorProduceResItem;
                }
                if (produceNeeds.ContainsKey("金属"))
                {
                    ItemResCtrl ctrl = Instantiate(prefabItemCtrl, goProduceResContainer.transform).GetComponent<ItemResCtrl>();
                    ctrl.rid = "金属";
                    ctrl.num = produceNeeds["金属"];
                    ctrl.colorBg = colorProduceResItem;
                }
                if (produceNeeds.ContainsKey("木材"))
                {
                    ItemResCtrl ctrl = Instantiate(prefabItemCtrl, goProduceResContainer.transform).GetComponent<ItemResCtrl>();
                    ctrl.rid = "木材";
                    ctrl.num = produceNeeds["木材"];
                    ctrl.colorBg = colorProduceResItem;
                }
                if (produceNeeds.ContainsKey("布料"))
                {
                    ItemResCtrl ctrl = Instantiate(prefabItemCtrl, goProduceResContainer.transform).GetComponent<ItemResCtrl>();
                    ctrl.rid = "布料";
                    ctrl.num = produceNeeds["布料"];
                    ctrl.colorBg = colorProduceResItem;
                }
                if (produceNeeds.ContainsKey("皮革"))
                {
                    ItemResCtrl ctrl = Instantiate(prefabItemCtrl, goProduceResContainer.transform).GetComponent<ItemResCtrl>();
                    ctrl.rid = "皮革";
                    ctrl.num = produceNeeds["皮革"];
                    ctrl.colorBg = colorProduceResItem;
                }
                if (produceNeeds.ContainsKey("药材"))
                {
                    ItemResCtrl ctrl = Instantiate(prefabItemCtrl, goProduceResContainer.transform).GetComponent<ItemResCtrl>();
                    ctrl.rid = "药材";
                    ctrl.num = produceNeeds["药材"];
                    ctrl.colorBg = colorProduceResItem;
                }
                if (produceNeeds.ContainsKey("食物"))
                {
                    ItemResCtrl ctrl = Instantiate(prefabItemCtrl, goProduceResContainer.transform).GetComponent<ItemResCtrl>();
                    ctrl.rid = "食物";
                    ctrl.num = produceNeeds["食物"];
                    ctrl.colorBg = colorProduceResItem;
                }
                foreach (string key in produceNeeds.Keys)
                {
                    if (produceNeeds[key] <= 0)
                        continue;
                    if (key == "灵感")
                        continue;
                    if (key == "金属")
                        continue;
                    if (key == "木材")
                        continue;
                    if (key == "布料")
                        continue;
                    if (key == "皮革")
                        continue;
                    if (key == "药材")
                        continue;
                    if (key == "食物")
                        continue;

                    ItemResCtrl ctrl = Instantiate(prefabItemCtrl, goProduceResContainer.transform).GetComponent<ItemResCtrl>();
                    ctrl.rid = key;
                    ctrl.num = produceNeeds[key];
                    ctrl.colorBg = colorProduceResItem;
                }
            }
        }

        // Applied last, so a compact row hides these parts even after the branches above showed
        // them.
        if (!bShowDetail)
        {
            goTextDesc.SetActive(false);
            goSkillContainer.SetActive(false);
            goWordContainer.SetActive(false);
        }
    }

    /// <summary>
    /// Rows without a handler ignore clicks. With a handler, eid is sent to it first and then the
    /// audio named in the call plays.
    /// </summary>
    void IPointerClickHandler.OnPointerClick(PointerEventData eventData)
    {
        if (cb != null)
        {
            cb.OnSelect(this.eid);
            SoundHelper.PlayAudio("shubiaodianji");
        }
    }

    /// <summary>
    /// Implemented by DialogSelectEquipmentDetail, which handles the chosen id.
    /// </summary>
    public interface IDialogSelectEquipmentDetailItemHandler
    {
        void OnSelect(string equipmentId);
    }
}
