/*
 * Keeps this transform's children matched to a BattleObject's buffs, one BuffCtrl child per buff
 * in list order. When the counts differ it clears and re-creates the children, then each frame
 * reassigns buffs by index. With no object set it clears the children.
 */
using UnityEngine;

public class BuffContainer : MonoBehaviour
{
    public BattleObject bo;
    public GameObject prefabBuffCtrl;

    // Start is called before the first frame update
    void Start()
    {
        Update();    
    }

    // Update is called once per frame
    void Update()
    {
        if(bo == null)
        {
            Util.ClearTransformChildren(transform);
            return;
        }
        if(transform.childCount != bo.listBuffs.Count)
        {
            Util.ClearTransformChildren(transform);
            while (transform.childCount < bo.listBuffs.Count)
            {
                Instantiate(prefabBuffCtrl, transform);
            }
        }
        for (int i = 0; i < bo.listBuffs.Count; ++i )
        {
            transform.GetChild(i).gameObject.GetComponent<BuffCtrl>().buff = bo.listBuffs[i];
        }
    }
}
