/*
 * Every frame, looks up the resource named by rid and shows its rarity frame, its sprite and the
 * amount num. When checkEnough is set, the amount turns colorTextNotEnough if the player holds
 * fewer than num of it, and colorTextNormal otherwise.
 */
using UnityEngine;
using UnityEngine.UI;

public class ItemResCtrl : MonoBehaviour
{
    public Sprite[] spriteRares;

    public GameObject goImageRare;
    public GameObject goImage;
    public GameObject goTextNum;

    public Color colorBg;
    public string rid;
    public int num;
    public bool checkEnough = true;
    public Color colorTextNormal;
    public Color colorTextNotEnough;

    void Start()
    {
        Update();
    }

    void Update()
    {
        // Nothing is written until rid is set and resolves to resource data, so the previous
        // display stays as it was.
        if (string.IsNullOrEmpty(rid))
            return;

        var rd = ResHelper.GetResData(rid);

        if (rd == null)
            return;

        goImageRare.GetComponent<Image>().sprite = spriteRares[rd.rare - 1];
        goImage.GetComponent<Image>().sprite = SpriteHelper.GetSprite(rd.spriteId);
        goTextNum.GetComponent<Text>().text = num.ToString();
        GetComponent<Image>().color = colorBg;

        if(checkEnough)
        {
            if(num > GameHelper.GetResNum(rid))
            {
                goTextNum.GetComponent<Text>().color = colorTextNotEnough;
            }
            else
            {
                goTextNum.GetComponent<Text>().color = colorTextNormal;
            }
        }
    }
}
