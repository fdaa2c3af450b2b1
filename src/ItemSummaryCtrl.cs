/*
 * Shows the name, rarity frame, image and count for an id, and refreshes them every frame. It
 * looks the id up as equipment first and falls back to resource data.
 */
using UnityEngine;
using UnityEngine.UI;

public class ItemSummaryCtrl : MonoBehaviour
{
    public Sprite[] spriteRares;
    public Color[] colorRares;

    public GameObject goImageRare;
    public GameObject goImageItem;
    public GameObject goTextName;
    public GameObject goTextNum;

    public string id;
    public int num;

    void Start()
    {
        Update();
    }

    void Update()
    {
        goTextNum.GetComponent<Text>().text = Util.FormatNumber(num);

        // Equipment wins: an id found in both tables shows the equipment entry.
        var ed = EquipmentHelper.GetEquipmentData(id);

        if (ed != null)
        {
            goImageRare.GetComponent<Image>().sprite = spriteRares[ed.rare - 1];
            goImageItem.GetComponent<Image>().sprite = SpriteHelper.GetSprite(ed.spriteId);
            goTextName.GetComponent<Text>().text = ed.name;
            // The name colour comes from colorRares, using the same rare - 1 index as the frame.
            goTextName.GetComponent<Text>().color = colorRares[ed.rare - 1];
        }
        else
        {
            var rd = ResHelper.GetResData(id);

            if(rd == null)
            {
                // An unknown id logs an error every frame and leaves the image and name untouched;
                // the count above has already been updated.
                Debug.LogError("cannot find res or equipment:" + id);
                return;
            }

            goImageRare.GetComponent<Image>().sprite = spriteRares[rd.rare - 1];
            goImageItem.GetComponent<Image>().sprite = SpriteHelper.GetSprite(rd.spriteId);
            goTextName.GetComponent<Text>().text = rd.name;
            goTextName.GetComponent<Text>().color = colorRares[rd.rare - 1];
        }
    }
}
