/*
 * Plays short shake, attack and cover effects on a monster sprite. Each effect sets a 0.5-second
 * timer that Update counts down. When the timer runs out, the sprite's position and scale are
 * restored and the effect object is hidden.
 */
using UnityEngine;


public class MonsterAnimator : MonoBehaviour {

    public GameObject goMonster;
    public GameObject goEffect;
    private float timer = 0.0f;
    private string animate = "";

	// Use this for initialization
	public void Start () {
        goEffect.SetActive(false);
	}

	// Update is called once per frame
	public void Update () {
		if (timer > 0) {
            if(this.animate == "shake"){
                Vector2 v = UnityEngine.Random.insideUnitCircle * 0.3f;
                goMonster.transform.localPosition = new Vector3(v.x, v.y, -2);
            }
            if (this.animate == "attack")
            {
                // grow runs from 0.2 up to about 0.7, so the scale rises from 1.18 toward 1.68
                // before snapping back to 0.98.
                float grow = 0.7f - timer;
                goMonster.transform.localScale = new Vector3(0.98f + grow, 0.98f + grow, 1);
            }
            timer -= Time.deltaTime;
            if (timer <= 0)
            {
                Reset();
                goEffect.SetActive(false);
            }
        }
	}

    void Reset(){
        this.animate = "";
        this.timer = 0;
        goMonster.transform.localPosition = new Vector3(0, 0, -2);
        goMonster.transform.localScale = new Vector3(0.98f, 0.98f, 1);

    }

    /// <summary>
    /// Starting a new animation replaces the running one without calling Reset first, so a shake
    /// offset can carry into an attack.
    /// </summary>
    public void Shake(){
        this.animate = "shake";
        this.timer = 0.5f; 
    }

    public void Attack()
    {
        this.animate = "attack";
        this.timer = 0.50f;
    }

    public void Cover(string SpriteId)
    {
        this.animate = "cover";
        this.timer = 0.50f;
        goEffect.SetActive(true);
        goEffect.GetComponent<SpriteRenderer>().sprite = SpriteHelper.GetSprite(SpriteId);
    }
}
