/*
 * Shows the image, name and description of an interaction, choosing the before or after variant by
 * the interaction's state. Show stores the interaction and opens the dialog, and SetUI fills in
 * the fields.
 */
using UnityEngine;
using UnityEngine.UI;

public class DialogInteractionDialog : Dialog
{
    public static DialogInteractionDialog main;
    public GameObject goImage;
    public GameObject goTextName;
    public GameObject goTextDetail;
    Interaction interaction;

    // Start is called before the first frame update
    public override void Start()
    {
        main = this;
        base.Start();
    }

    public void Show(Interaction interaction)
    {
        this.interaction = interaction;
        Show(true);
    }

    public override void SetUI()
    {
        // Covers SetUI running before Show has assigned an interaction.
        if (interaction == null)
        {
            return;
        }
        var interData = interaction.GetInteractionData();
        var spriteId = "";
        if (interaction.interactionState == Interaction.InteractionState.beforeinter)
        {
            // If the data defines no dialog for the current phase, the dialog closes itself at
            // once.
            if (!interData.interBefore)
            {
                Hide();
                return;
            }
            spriteId = interData.spriteIdBefore;
        }
        else
        {
            if (!interData.interAfter)
            {
                Hide();
                return;
            }
            spriteId = interData.spriteIdAfter;
        }
        goImage.GetComponent<Image>().sprite = SpriteHelper.GetSprite(spriteId);
        goTextName.GetComponent<Text>().text = interData.name;
        goTextDetail.GetComponent<Text>().text = interData.desc;
    }
}
