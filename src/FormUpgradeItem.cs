/*
 * Copies the label, old value and new value into its three Text children every frame, so field
 * changes show on the next Update.
 */
using UnityEngine;
using UnityEngine.UI;

public class FormUpgradeItem : MonoBehaviour {
    public GameObject goLabel;
    public GameObject goValueOld;
    public GameObject goValueNew;
    public string label;
    public string valueOld;
    public string valueNew;

    // Use this for initialization
    void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
        goLabel.GetComponent<Text>().text = label;
        goValueOld.GetComponent<Text>().text = valueOld;
        goValueNew.GetComponent<Text>().text = valueNew;
    }
}
