using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Refreshes both currency labels from GameData every frame.
/// </summary>
public class UIAdapter : MonoBehaviour
{
    // Start is called before the first frame update
    public GameObject goTextMoney;
    public GameObject goTextMoneyAdv;
    void Start()
    {
        Update();
    }

    // Update is called once per frame
    void Update()
    {
        goTextMoney.GetComponent<Text>().text = Util.FormatNumber(GameData.main.money);
        goTextMoneyAdv.GetComponent<Text>().text = Util.FormatNumber(GameData.main.moneyAdv);
    }
}
