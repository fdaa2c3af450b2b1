/*
 * Keeps one child item per WorkLine in listWorkLines and rebuilds them from prefabWorkLineItem
 * whenever the counts differ.
 */
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine;
using UnityEngine.SceneManagement;
using System;

public class WorkLineGroup : MonoBehaviour {
    public List<WorkLine> listWorkLines = new List<WorkLine>();
    public GameObject prefabWorkLineItem;

	// Use this for initialization
	void Start () {
        Update();
	}

    void Update()
    {
        // Only the count is compared, so replacing lines without changing the count keeps the
        // existing children. The loop below reassigns each child by index every frame to cover
        // that case. Each child must carry a WorkLineItem.
        if (transform.childCount != listWorkLines.Count)
        {
            Util.ClearTransformChildren(transform);
            foreach (WorkLine line in listWorkLines)
            {
                GameObject go = Instantiate(prefabWorkLineItem, transform);
                go.GetComponent<WorkLineItem>().workLine = line;
            }
        }
        for(int i = 0; i < listWorkLines.Count; i++)
        {
            transform.GetChild(i).GetComponent<WorkLineItem>().workLine = listWorkLines[i];
        }
    }
}
