using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Pulses the Image alpha between 0.5 and 1, taking half a second per direction.
/// </summary>
public class blink : MonoBehaviour
{
    int d = -1;
    float a = 1f;
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        a += d * 1f * Time.deltaTime;
        // Clamps and reverses at each bound so a large frame delta cannot overshoot.
        if(a < 0.5f)
        {
            d = 1;
            a = 0.5f;
        }
        else if( a > 1f )
        {
            d = -1;
            a = 1f;
        }

        gameObject.GetComponent<Image>().color = new Color(1, 1, 1, a);
    }
}
