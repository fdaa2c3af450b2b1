using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Keeps the latest log lines in a static list shared by every instance.
/// </summary>
public class TextLog : MonoBehaviour
{
    static List<string> list = new List<string>();
    public static TextLog main;
    // Start is called before the first frame update
    void Start()
    {
        main= this;
    }

    // Update is called once per frame
    void Update()
    {
        // Drops only one line per frame, so a burst of logs can leave more than 15 lines shown for
        // a few frames.
        if (list.Count> 15)
        {
            list.RemoveAt(0);
        }
        string s = "";
        foreach (string str in list)
        {
            s = s+ str+"\n";
        }
        GetComponent<Text>().text = s;
    }

    public static void Log(string str)
    {
        list.Add(str);
    }
}
