/*
 * Animates one collected resource as a tinted icon that flies from a map unit's screen position
 * toward LootList.main. When it gets within 10 units, or after 4 seconds, it plays a pickup sound,
 * adds num of rid to the list and destroys itself.
 */
using UnityEngine;
using UnityEngine.UI;

public class LootItemSprite : MonoBehaviour
{
    public Color[] colors;

    public string rid;
    public int num;
    public MapData.MapUnit mu;

    Vector3 dest;
    Vector3 src;
    Vector3 v;

    void Start()
    {
        var rd = ResHelper.GetResData(rid);

        GetComponent<Image>().color = colors[rd.rare - 1];

        var v2 = Random.insideUnitCircle * 50f;
        dest = LootList.main.gameObject.transform.position - new Vector3(0, 0, 5);
        // Icons start scattered up to 50 pixels around the unit, with a small initial drift that
        // never points left.
        src = Camera.main.WorldToScreenPoint(mu.gameObject.transform.position) + new Vector3(v2.x, v2.y, -5);

        transform.position = src;

        v2 = Random.insideUnitCircle * 0.5f;
        v2.x = Mathf.Max(0, v2.x);
        v = new Vector3(v2.x, v2.y, 0f);

        Update();
    }

    float totalTime;

    void Update()
    {
        totalTime += Time.deltaTime;

        if ((dest - transform.position).magnitude < 10f || totalTime > 4f)
        {
            SoundHelper.PlayAudio("shiquwupin");
            LootList.main.Add(rid, num);
            Destroy(gameObject);
        }

        transform.position += v * Time.deltaTime;
        // Velocity gains 300 units per second squared toward dest with no damping, so an icon can
        // overshoot; the 4-second limit still delivers it.
        v += (dest - transform.position).normalized * 300f * Time.deltaTime;
    }
}
