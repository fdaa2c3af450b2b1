using UnityEngine;
using UnityEngine.UI;

public class TextWarning : MonoBehaviour
{
    public static TextWarning main;
    float time  = 0;
    // Start is called before the first frame update
    void Start()
    {
        main = this;
    }

    // Update is called once per frame
    void Update()
    {
        // Hides itself once the timer runs out; Show reactivates it and restarts the timer.
        if (time>0)
        {
            time-=Time.deltaTime;
        }
        else {
            gameObject.SetActive(false);
        }  
    }

    public void Show(string text,float time=1.5f)
    {
        this.time = time;
        GetComponent<Text>().text = text;
        gameObject.SetActive(true);
    }
}
