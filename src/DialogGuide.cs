/*
 * Displays a sequence of guide images: Show clears the container and instantiates one prefab item
 * per sprite path, loading each sprite through SpriteHelper.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class DialogGuide : Dialog
{
    public static DialogGuide main;

    public GameObject goContainer;
    public GameObject prefabGuideItem;

    // Start is called before the first frame update
    public override void Start()
    {
        base.Start();
        main = this;
    }

    public void Show(List<string> listGuides)
    {
        // When the base Show reports failure, the existing images are left untouched.
        if (!base.Show(false))
        {
            return;
        }

        Util.ClearTransformChildren(goContainer);
        foreach (var guide in listGuides)
        {
            var go = Instantiate(prefabGuideItem, goContainer.transform);
            go.GetComponent<Image>().sprite = SpriteHelper.GetSprite(guide);
        }
    }
}
