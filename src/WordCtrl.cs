/*
 * Shows one word's title and description, refreshed every frame from WordHelper using the current
 * word and turns fields. It tints the background darker for buff or debuff entries. The static
 * main points to the most recently started instance.
 */
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine;
using UnityEngine.SceneManagement;

public class WordCtrl : MonoBehaviour {
    public static WordCtrl main;
    public GameObject goTextTitle;
    public GameObject goTextContent;
    public bool isBuffOrDebuff = false;

    public string word;
    public int turns = -1;

	// Use this for initialization
	void Start () {
        main = this;
        Update();
	}

    void Update()
    {
        WordHelper.WordData wordData = WordHelper.GetWordData(word);
        // A positive turns count appends the remaining turns on a new line. A value of -1 or 0
        // shows the name alone.
        goTextTitle.GetComponent<Text>().text = wordData.name + ((turns > 0) ? "\n("+turns+"回合)" : "");
        goTextContent.GetComponent<Text>().text = wordData.desc;
        // Title and content share the color looked up from the word's color string.
        goTextTitle.GetComponent<Text>().color = goTextContent.GetComponent<Text>().color = ColorHelper.main.GetColorByString(wordData.strColor);
        if(isBuffOrDebuff)
        {
            GetComponent<Image>().color = new Color(0, 0, 0, 0.3f);
        }
        else
        {
            GetComponent<Image>().color = new Color(0, 0, 0, 0.15f);
        }
    }
}
