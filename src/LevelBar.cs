/*
 * Copies level and title into two Text children every frame.
 */
using UnityEngine;
using UnityEngine.UI;

public class LevelBar : MonoBehaviour
{
    public GameObject goText;
    public GameObject goName;

    public int level;
    public string title;

    void Start()
    {
        Update();
    }

    void Update()
    {
        goText.GetComponent<Text>().text = level.ToString();
        goName.GetComponent<Text>().text = title;
    }
}
