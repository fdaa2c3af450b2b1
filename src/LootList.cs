/*
 * Adds a child entry showing a resource id and count, reached through the static main instance.
 */
using UnityEngine;

public class LootList: MonoBehaviour
{

	public static LootList main;
	public GameObject prefabLootListItem;

	void Start()
	{
		main = this;
	}

	void Update()
	{
		
	}

	public void Add(string resId, int num = 1) {
		// Zero or negative counts spawn nothing.
		if (num <= 0) {
			return;
		}

		var go = Instantiate(prefabLootListItem, transform);
		var item = go.GetComponent<LootListItem>();
		item.resId = resId;
		item.num = num;
	}

}
