/*
 * Generic choice dialog. Show builds one DialogSelectItem per non-empty string, remembering the
 * caller's id and handler. When an item is picked, its list index and that id go back to the
 * handler, and the dialog hides.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class DialogSelect : Dialog,DialogSelectItem.IDialogSelectItemHandler
{
	public interface IDialogSelectHandler{
		void OnSelect(int index,string id);
	}
	public static DialogSelect main;
	public GameObject goTextTitle;
	public GameObject goContainer;
	public GameObject prefabDialogSelectItem;
	private IDialogSelectHandler cb;
	private string id;
	public override void Start ()
	{
		base.Start ();
		main = this;
	}
	public void Show (List<string> list,string title="",string id="",IDialogSelectHandler cb=null)
	{
		this.id = id;
		this.cb = cb;
		Util.ClearTransformChildren (goContainer.transform);
		for(int i=0;i<list.Count;i++){
			// Empty entries are skipped but keep their position, so ["a","","c"] creates items
			// with indexes 0 and 2.
			if (list [i] == "") {
				continue;
			}
			DialogSelectItem item = GameObject.Instantiate<GameObject> (prefabDialogSelectItem, goContainer.transform).GetComponent<DialogSelectItem>();
			item.text = list [i];
			item.id = i;
			item.cb = this;
		}
		goTextTitle.GetComponent<Text> ().text = title;
		base.Show (true);
	}

	#region IDialogSelectItemHandler implementation

	void DialogSelectItem.IDialogSelectItemHandler.OnSelect (int index)
	{
		if (cb != null) {
			// The id passed to Show lets one handler tell apart several selection dialogs.
			cb.OnSelect (index,this.id);
		}
		// Hides even when no handler was given.
		Hide();
	}
	#endregion

}
