/*
 * Shows text at startPoint, then drifts it at 90 units per second in a random upward direction
 * until timer runs out, and then destroys its own object. When crt is set, it lasts 2 seconds
 * instead of 1.5, uses a bold 45-point font and grows by 0.1 scale each frame.
 */
using UnityEngine;
using UnityEngine.UI;

public class FlyText : MonoBehaviour {
    public string text;
    public Vector3 startPoint;
    public float timer = 1.5f;
    public bool crt;
    public Color color;


    private Vector3 direction;
    // Use this for initialization
    void Start () {
        // The x part is drawn from -0.5 to 0.5 before normalizing, so the drift stays within about
        // 27 degrees of straight up.
        direction = new Vector3(Random.Range(-0.5f, 0.5f), 1, 0).normalized;
        transform.localScale = new Vector3(1.2f, 1.2f, 1);
        if(crt)
        {
            timer = 2;
        }
        transform.position = startPoint;
        GetComponent<Text>().text = text;
        GetComponent<Text>().color = color;
        if (crt)
        {
            GetComponent<Text>().fontStyle = FontStyle.Bold;
            GetComponent<Text>().fontSize = 45;
        }
        else
        {
            GetComponent<Text>().fontStyle = FontStyle.Normal;
            GetComponent<Text>().fontSize = 25;
        }
            
    }
	
	// Update is called once per frame
	void Update () {
        timer -= Time.deltaTime;
        if(timer < 0)
        {
            GameObject.Destroy(gameObject);
        }
        transform.localPosition += direction * 90 * Time.deltaTime;
        if(crt)
        {
            transform.localScale = transform.localScale + new Vector3(0.1f, 0.1f, 0);
        }
    }
}
