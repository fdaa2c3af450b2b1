/*
 * Rebuilds its children as one FormUpgradeItem per entry in listValues, giving each item the
 * label, old value and new value at the same index.
 */
using System.Collections.Generic;
using UnityEngine;

public class FormUpgradeContent : MonoBehaviour {
    public GameObject prefabFormUpgradeItem;
    // Use this for initialization
    void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}
    public void SetData(List<string> listLabels, List<string> listValues, List<string> listNewValues)
    {
        Util.ClearTransformChildren(transform);
        for (int i = 0; i < listValues.Count; i++)
        {
            FormUpgradeItem fi = GameObject.Instantiate(prefabFormUpgradeItem, transform).GetComponent<FormUpgradeItem>();
            if (i < listLabels.Count)
                fi.label = listLabels[i];
            fi.valueOld = listValues[i];
            // listNewValues must have at least as many entries as listValues, or this index throws
            // ArgumentOutOfRangeException.
            fi.valueNew = listNewValues[i];
        }
    }

}
