/*
 * Lists the current stage's player words and each team buff's word as WordCtrl icons, rebuilt in
 * SetUI; buff entries also carry their remaining turns.
 */
using UnityEngine;
using UnityEngine.UI;

public class DialogTeamDetail : Dialog
{
    public static DialogTeamDetail main = null;
    public GameObject prefabWordCtrl;
    public GameObject goContainer;

    /// <summary>
    /// main is assigned before base.Start, so it is already set while base.Start runs.
    /// </summary>
    public override void Start()
    {
        main = this;
        base.Start();
    }
    public override void Update()
    {
        base.Update();
        // A layout coroutine starts every frame, so the container resizes as icons are added or
        // removed.
        StartCoroutine(GameHelper.UpdateLayout(goContainer.GetComponent<RectTransform>()));
    }
    public override void SetUI()
    {
        Util.ClearTransformChildren(goContainer);
        foreach(string wid in Stage.currentStage.listPlayerStageWords)
        {
            GameObject go = GameObject.Instantiate(prefabWordCtrl, goContainer.transform);
            WordCtrl ctrl = go.GetComponent<WordCtrl>();
            ctrl.word = wid;
            
        }
        foreach(Buff buff in Team.main.listBuffs)
        {
            GameObject go = GameObject.Instantiate(prefabWordCtrl, goContainer.transform);
            WordCtrl ctrl = go.GetComponent<WordCtrl>();
            ctrl.word = buff.wordId;
            ctrl.turns = buff.lastTurns;
        }
    }
}
