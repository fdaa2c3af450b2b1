/*
 * Rebuilds its children as one FormItem per entry in listValues, giving each item the label at the
 * same index.
 */
using System.Collections.Generic;
using UnityEngine;

public class FormContent : MonoBehaviour {
    public GameObject prefabFormItem;
	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}
    public void SetData(List<string> listLabels,List<string> listValues)
    {
        Util.ClearTransformChildren(transform);
        for (int i = 0; i < listValues.Count; i++)
        {
            FormItem fi = GameObject.Instantiate(prefabFormItem, transform).GetComponent<FormItem>();
            // Labels may be fewer than values. Any extra items keep the prefab's default label.
            if (i < listLabels.Count)
                fi.label = listLabels[i];
            fi.value = listValues[i];
        }
    }
}
