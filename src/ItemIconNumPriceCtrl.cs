/*
 * Shows one item slot: rarity frame, item image, count, price, and an optional slider and question
 * mark. Every frame it copies the public fields onto the child objects, so callers only set fields
 * and never call a refresh. When no item sprite is set, or the slot lies 100 or more units beyond
 * the screen's vertical range, every child is hidden instead. A click is passed to the handler in
 * cb along with this GameObject.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class ItemIconNumPriceCtrl : MonoBehaviour , IPointerClickHandler
{
    /// <summary>
    /// Receiver for clicks on the slot; whoever owns the slot implements it and assigns it to cb.
    /// </summary>
    public interface IItemIconNumPriceCtrlHandler
    {
        void OnItemIconNumPriceCtrlClick(GameObject go);
    }

    public IItemIconNumPriceCtrlHandler cb;

    /// <summary>
    /// Indexed by rare - 1, so rare 1 picks the first sprite; rare must be between 1 and the array
    /// length.
    /// </summary>
    public Sprite[] spriteRares;

    public GameObject goImageRare;
    public GameObject goImageItem;
    public GameObject goTextNum;
    public GameObject goTextPrice;
    public GameObject goSlider;
    public GameObject goQuestMark;

    public Sprite spriteItem;
    public int price;
    public int num;
    public int rare;
    public bool showSlider;
    public float max;
    public float min;
    public float value;
    public string id;
    public bool showQuestMark;
    public bool showPrice = true;

    void Start()
    {
        // Runs one refresh at once so the slot is already correct on its first rendered frame.
        Update();
    }

    void Update()
    {
        // The y test uses screen units. For example, with Screen.height 1080, a slot at y = 1200
        // or y = -150 is hidden, while one at y = 1150 is shown.
        if (spriteItem == null || transform.position.y <= -100 || transform.position.y >= Screen.height + 100)
        {
            goImageRare.SetActive(false);
            goImageItem.SetActive(false);
            goTextNum.SetActive(false);
            goTextPrice.SetActive(false);
            goSlider.SetActive(false);
            goQuestMark.SetActive(false);
            // The Image components are switched off as well as their GameObjects.
            goImageRare.GetComponent<Image>().enabled = false;
            goImageItem.GetComponent<Image>().enabled = false;
            return;
        }

        goImageRare.SetActive(true);
        goImageItem.SetActive(true);
        goTextNum.SetActive(true);
        goTextPrice.SetActive(showPrice);
        goQuestMark.SetActive(showQuestMark);
        goImageRare.GetComponent<Image>().enabled = true;
        goImageItem.GetComponent<Image>().enabled = true;

        if (showSlider)
        {
            goSlider.SetActive(true);
            // While the slider is shown, its value and range are pushed again every frame.
            goSlider.GetComponent<ActiveSliderControler>().InitValue(value, min, max);
        }
        else
        {
            goSlider.SetActive(false);
        }

        goImageRare.GetComponent<Image>().sprite = spriteRares[rare - 1];
        goImageItem.GetComponent<Image>().sprite = spriteItem;
        goTextNum.GetComponent<Text>().text = Util.FormatNumber(num);
        goTextPrice.GetComponent<Text>().text = Util.FormatNumber(price);
    }

    void IPointerClickHandler.OnPointerClick(PointerEventData eventData)
    {
        if (cb != null)
            cb.OnItemIconNumPriceCtrlClick(gameObject);
    }
}
