/*
 * Copies text into goText every frame and, on Click, passes id to the handler in cb. While cb is
 * null, a click does nothing.
 */
using UnityEngine;

public class DialogSelectItem : MonoBehaviour
{
    public GameObject goText;
    public string text;
    public int id;

    public IDialogSelectItemHandler cb;

    void Start()
    {
        Update();
    }

    void Update()
    {
        goText.GetComponent<UnityEngine.UI.Text>().text = text;
    }

    public void Click()
    {
        if (cb != null)
        {
            cb.OnSelect(id);
        }
    }

    public interface IDialogSelectItemHandler
    {
        void OnSelect(int id);
    }
}
