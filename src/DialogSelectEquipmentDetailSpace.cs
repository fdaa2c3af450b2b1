/*
 * Holds a row's settings without drawing it, so a full item row can later be rebuilt from it.
 */
using UnityEngine;

public class DialogSelectEquipmentDetailSpace : MonoBehaviour
{
    public string eid;
    public bool showInventInfo = false;
    public bool showProduceInfo = false;
    public bool showQuestMark = false;
    public bool showLeft;
    public bool bShowDetail;
}
