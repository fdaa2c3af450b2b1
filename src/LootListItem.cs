using UnityEngine;
using UnityEngine.UI;

public class LootListItem : MonoBehaviour
{
	public Sprite[] spriteRares;
	public GameObject goRare;
	public GameObject goRes;
	public GameObject goName;
	public GameObject goNum;

	public string resId;
	public int num = 1;

	/// <summary>
	/// Lives 2 seconds: it is deactivated and destroyed when the timer crosses zero.
	/// </summary>
	private float timer = 2f;

	void Start()
	{
		timer = 2f;
		Update();
	}

	void Update()
	{
		if(timer < 0)
		{
			Destroy(gameObject);
		}

		timer -= Time.deltaTime;

		if(timer < 0)
		{
			// Inactive objects get no Update, so the Destroy above would not be reached.
			gameObject.SetActive(false);
			Destroy(gameObject);
		}

		if (string.IsNullOrEmpty(resId))
			return;

		var rd = ResHelper.GetResData(resId);

		goRare.GetComponent<Image>().sprite = spriteRares[rd.rare - 1];
		goRes.GetComponent<Image>().sprite = SpriteHelper.GetSprite(rd.spriteId);
		goName.GetComponent<Text>().text = rd.name;
		goNum.GetComponent<Text>().text = num.ToString();
	}
}
