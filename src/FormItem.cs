using UnityEngine;
using UnityEngine.UI;

public class FormItem : MonoBehaviour {
    public GameObject goLabel;
    public GameObject goValue;
    public string label;
    public string value;
    // Use this for initialization
    void Start () {
        // Fills the texts once before the first frame so a new row never shows the prefab's text.
        Update();
    }
	
	// Update is called once per frame
	void Update () {
        goLabel.GetComponent<Text>().text = label;
        goValue.GetComponent<Text>().text = value;
    }
}
